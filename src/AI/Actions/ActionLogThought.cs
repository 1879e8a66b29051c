/*
 * Script step that makes the person note a thought (a complaint or a compliment, with its weight
 * as valence) in its thought log; hotel guests' thoughts also count toward the hotel's ratings.
 */
using Game.Session.Entities;
using Game.Session.Entities.Data;

namespace Game.AI.Actions
{
    public class ActionLogThought : GameAction
    {
        public PeepThought thought;
        public float valence;

        public ActionLogThought()
        {
        }

        public override GameAction Clone()
        {
            return new ActionLogThought { thought = thought, valence = valence };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            AddThought(context.agent, thought, valence);
            Stop(true);
        }

        public static void AddThought(Entity peep, PeepThought thought, float valence)
        {
            if (peep == null || peep.data.peep == null)
                return;
            peep.data.peep.AddThought(thought, valence, Game.ctx.clock.elapsedSimSeconds);
            // step 1 of the happiness adjustment: the thought moves the goal (step 2 is PeepComponent's daily one)
            peep.data.peep.happiness.SetGoal(peep.data.peep.happiness.goal + valence);
            if (peep.config.peep != null && peep.config.peep.isHotelGuest)
                Game.ctx.sim.hotel.OnHotelGuestLoggedThought(peep, thought, valence);
        }
    }
}
