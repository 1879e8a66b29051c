/*
 * Starts the named peep animation on the agent, passing forcerestart through to PlayAnimation. It
 * completes in the same step, so the script moves straight on.
 */
using Game.Session.Entities;
using Game.Session.Entities.Config;
using MideTra.AI;

namespace Game.AI.Actions
{
    public class ActionSetAnimation : GameAction
    {
        public PeepAnim name;
        public bool forcerestart;

        public ActionSetAnimation()
        {
        }

        public override GameAction Clone()
        {
            return new ActionSetAnimation() {
                name = name,
                forcerestart = forcerestart
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            context.agent.components.peep.PlayAnimation(name, forcerestart);
            Stop(true);
        }
    }
}
