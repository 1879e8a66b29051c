/*
 * Plays an animation chosen from the agent's situation rather than a fixed name, then finishes at
 * once. Workstation is the only kind. FindAnimationName resolves it and falls back to PeepDefault
 * when nothing is found.
 */
using Game.Services.Settings;
using Game.Session.Entities;
using Game.Session.Entities.Config;

namespace Game.AI.Actions
{
    public class ActionSetContextualAnimation : GameAction
    {
        public enum Type
        {
            Workstation
        }

        public Type type;
        public bool forcerestart;

        public ActionSetContextualAnimation()
        {
        }

        public override GameAction Clone()
        {
            return new ActionSetContextualAnimation() {
                type = type,
                forcerestart = forcerestart
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            var animName = FindAnimationName();
            context.agent.components.peep.PlayAnimation(animName, forcerestart);
            Stop(true);
        }

        private PeepAnim FindAnimationName()
        {
            switch (type) {
                case Type.Workstation:
                    // An agent without a workstation breaks out here and gets PeepDefault from the
                    // end of the method.
                    var wsWP = agent.components.peep.FindWorkstation();
                    if (wsWP != null) {
                        return wsWP.Value.anim;
                    }

                    break;
                default:
                    // Any other type value logs an error and also falls back to PeepDefault.
                    Logger.Error($"Unexpected contextual animation type: {type}");
                    break;
            }

            return PeepAnim.PeepDefault;
        }
    };
}
