/*
 * Resets the script context's poi id to 0 and finishes at once with success.
 */
using Game.Session.Entities;
using Game.Session.Entities.Config;

namespace Game.AI.Actions
{
    public class ActionClearPoi : GameAction
    {
        public ActionClearPoi()
        {
        }

        public override GameAction Clone()
        {
            return new ActionClearPoi();
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            gamescript.ctx.poi = 0;
            Stop(true);
        }
    }
}
