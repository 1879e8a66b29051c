/*
 * A hotel or event step of a person's script: a guest checks in at the front desk, checks out, pays
 * for the stay (leaving the room for housekeeping); a performer starts the event; an attendee joins
 * the event (paying its ticket) and leaves it. Fails when the hotel does not accept the step.
 */
using Game.Session.Sim;

namespace Game.AI.Actions
{
    public class ActionHotel : GameAction
    {
        public enum Step
        {
            CheckIn,
            CheckOut,
            PayAndDirty,
            Perform,
            AttendEvent,
            LeaveEvent
        }

        public Step step;

        public ActionHotel()
        {
        }

        public override GameAction Clone()
        {
            return new ActionHotel
            {
                step = step
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            var peep = context.agent;
            bool ok = true;
            switch (step) {
                case Step.CheckIn:
                    ok = Game.ctx.sim.hotel.GuestCheckIn(peep) != null;
                    break;
                case Step.CheckOut:
                    ok = Game.ctx.sim.hotel.GuestTryCheckOut(peep);
                    break;
                case Step.PayAndDirty:
                    Game.ctx.sim.hotel.GuestDailyPayAndDirtyRoom(peep);
                    break;
                case Step.Perform:
                    Game.ctx.sim.eventspaces.OnNotifiedByPerformer(peep);
                    break;
                case Step.AttendEvent:
                    var rec = Game.ctx.sim.eventspaces.data.FindPerformer(peep.data.peep.eventstate.eventid);
                    ok = rec != null && rec.eventroom == context.targetid;
                    if (ok && !peep.data.peep.eventstate.atevent) {
                        peep.data.peep.eventstate.atevent = true;
                        rec.attendeespaid++;
                        Game.ctx.sim.player.DoAdd(rec.GetPeepTicketRev(), Reason.EventRevenues, Game.ctx.entityman.Find(rec.eventroom));
                    }
                    break;
                case Step.LeaveEvent:
                    peep.data.peep.eventstate.atevent = false;
                    break;
            }

            Stop(ok);
        }
    }
}
