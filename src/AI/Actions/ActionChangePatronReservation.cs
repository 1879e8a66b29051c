/*
 * Reserves or releases an anchor at the unit whose id is in the context's targetid. The claim is
 * never a sleeping one, and its length is chosen from the unit's configuration.
 */
using Game.Session.Entities;

namespace Game.AI.Actions
{
    // called Patron because it looks up from the context targetid
    public class ActionChangePatronReservation : ActionChangeReservation
    {
        public ActionChangePatronReservation()
        {
        }

        protected override bool getSleep => false;

        /// <summary>
        /// The target is resolved again on every read. A service unit gives its configured service
        /// hours, and an event space or vending unit gives half an hour. A missing unit, or a unit
        /// of any other kind, gives 0.
        /// </summary>
        protected override float getHours
        {
            get
            {
                var unit = FindTarget();
                if (unit == null) {
                    return 0;
                }

                if (unit.config.service != null) {
                    return unit.config.service.servicehours;
                }
                else if (unit.config.eventspace != null)
                {
                    return 0.5f;
                }
                else if (unit.config.vending != null)
                {
                    return 0.5f;
                }

                return 0;
            }
        }

        public override GameAction Clone()
        {
            return new ActionChangePatronReservation
            {
                action = action
            };
        }

        protected override Entity FindTarget()
        {
            return Game.ctx.entityman.Find(context.targetid);
        }
    }
}
