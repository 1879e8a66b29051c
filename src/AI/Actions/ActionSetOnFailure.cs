/*
 * Writes the handler name into the script context's onfail field and finishes at once, so the
 * steps that follow run with that handler set.
 */
using Game.Session.Entities;
using Game.Session.Entities.Data;
using Game.Session.Sim;

namespace Game.AI.Actions
{
    public class ActionSetOnFailure : GameAction
    {
        public string handler;

        public ActionSetOnFailure()
        {
        }

        public override GameAction Clone()
        {
            return new ActionSetOnFailure
            {
                handler = handler
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            context.onfail = handler;
            Stop(true);
        }
    }
}
