/*
 * Tracks a hotel room's pending check-in and its dirty state. On add it looks up the room
 * definition and subscribes to the hotel's reservation-loaded event; OnReservationChanged turns
 * the guest's check-in setting into a target hour, and Update polls the clock until that hour
 * passes, then reports check-in once. Dirty state is not a field: it is the layout type, Closed
 * meaning dirty and Open meaning clean. Removal unsubscribes and clears the pending hour.
 */
using Game.Session.Entities.Config;
using Game.Services.Settings;
using System;

namespace Game.Session.Entities.Components
{
    public class HotelRoomComponent : BaseComponent
    {
        public HotelRoomComponent()
        {
        }

        public HotelRoomConfig config { get { return _baseConfig as HotelRoomConfig; } }

        public HotelRoomDef roomdef { get; private set; }

        public override void OnAfterEntityAdded(bool loaded)
        {
            base.OnAfterEntityAdded(loaded);
            this.roomdef = Game.serv.globals.settings.hotels.FindRoomDefByTemplate(_entity.config.template);

            Game.ctx.sim.hotel.OnReservationLoadingFinished.Add(OnReservationChanged);
            // Reapplies the saved layout type to the sprite without changing the saved value.
            _entity.components.layoutswitcher.ForceRefresh(_entity.data.layoutswitcher.currenttype);
        }

        public override void OnBeforeEntityRemoved(bool shutdown)
        { 
            Game.ctx.sim.hotel.OnReservationLoadingFinished.Remove(OnReservationChanged);
            // A value of -1 means no check-in is pending, so Update stops polling.
            _checkinHour = -1;
            this.roomdef = null;
            base.OnBeforeEntityRemoved(shutdown);
        }

        public void Update()
        {
            if (_checkinHour >= 0)    //check for checkin.. we need to do this every frame because the clock is typically way faster than every frame and there is no callback for that
            {
                float clock = Game.ctx.clock.currentHourOfDayF;
                if (clock > _checkinHour)
                {
                    // The hour is cleared before processing, so ProcessCheckInTime runs only once
                    // per reservation.
                    _checkinHour = -1;
                    Game.ctx.sim.hotel.ProcessCheckInTime(_entity);
                }
            }
        }

        internal void OnReservationChanged()
        {
            _checkinHour = -1;
            var entry = Game.ctx.sim.hotel.data.FindEntryForRoom(_entity);
            // Without a reservation or a guest def, the hour stays -1 and nothing is polled.
            if (entry == null || !entry.hasReservation) { return; }

            var gdef = entry.FindGuestDef();
            if (gdef == null) { return; }

            // The guest's checkinhour is used as the salt for the entity-id hash, so the target
            // hour is a deterministic value per room and guest definition.
            _checkinHour = _entity.components.ident.ConvertIdToHashFloat(gdef.checkinhour);
        }

        internal bool isDirty { get { return _entity.data.layoutswitcher.currenttype == Assets.LayoutType.Closed; } }
        internal void SetDirty(bool setdirty)
        {
            // Each branch only switches when the state differs, and ReplaceAndPersist updates both
            // the sprite and the saved layout type.
            if ( setdirty && !isDirty) { _entity.components.layoutswitcher.ReplaceAndPersist(Assets.LayoutType.Closed); }
            if (!setdirty && isDirty) { _entity.components.layoutswitcher.ReplaceAndPersist(Assets.LayoutType.Open); }
        }

        public void InterceptRemove(Action OkCallback)
        {
            // When the room houses an event-space performer, removal waits for confirmation. OK
            // cancels the performer, then continues; cancel never calls OkCallback.
            var rec = Game.ctx.sim.eventspaces.FindRecordForPerformerHotelRoom(_entity);
            if (rec != null) { UI.Popups.OkCancelPopup.Show(Services.Loc.Get("ui.info.specialhotelrooms.performer", "name", rec.name), 
                                                            () => { Game.ctx.sim.eventspaces.CancelPerformer(rec); OkCallback.Invoke();}); }
            else { OkCallback.Invoke(); }
        }

        float _checkinHour = -1;
    }
}
