/*
 * Reserves or releases an anchor in the agent's own home. It is the concrete form of the shared
 * reservation action, and its sleep flag and hour count come straight from the two public fields,
 * which Clone copies along with the action.
 */
using Game.Session.Entities;

namespace Game.AI.Actions
{
    public class ActionChangeApartmentReservation : ActionChangeReservation
    {
        public bool sleep;
        public float gamehours;

        public ActionChangeApartmentReservation()
        {
        }

        protected override bool getSleep => sleep;
        protected override float getHours => gamehours;

        public override GameAction Clone()
        {
            return new ActionChangeApartmentReservation
            {
                action = action,
                sleep = sleep,
                gamehours = gamehours
            };
        }

        protected override Entity FindTarget()
        {
            return Game.ctx.entityman.Find(context.agent.data.peep.homeid);
        }
    }
}
