/*
 * Adds or removes the context's poi unit as one of the agent's favorites for the current taskname,
 * gated by a probability roll. The action always ends with success.
 */
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;

namespace Game.AI.Actions
{
    public class ActionUpdateFavorites : GameAction
    {
        public enum Order
        {
            TrySet,
            Reset
        }

        public Order action;
        public float prob = 1;

        public ActionUpdateFavorites()
        {
        }

        public override GameAction Clone()
        {
            return new ActionUpdateFavorites()
            {
                action = action,
                prob = prob
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            var roll = agent.data.ident.rng.GenerateFloat();
            // The chosen order runs only when the roll is below prob.
            if (roll < prob) {
                switch (action) {
                    case Order.TrySet:
                        TrySet();
                        break;
                    case Order.Reset:
                        Reset();
                        break;
                }
            }

            Stop(true);
        }

        private void Reset()
        {
            // Reset passes the poi id through unchanged, even when it is 0, and leaves it to
            // TryRemoveSpecificFavorite to decide whether anything is removed.
            var id = gamescript.ctx.poi;
            agent.components.peep.TryRemoveSpecificFavorite(taskname, id);
        }

        private void TrySet()
        {
            var id = gamescript.ctx.poi;
            var entity = (id != 0) ? Game.ctx.entityman.Find(id) : null;
            // Only an existing entity with unit configuration is offered as a favorite. Whether it
            // is actually added is decided by the peep component.
            if (entity == null || entity.config.unit == null) {
                return;
            }

            agent.components.peep.TryAddAsFavoriteIfAppropriate(taskname, entity);
        }
    }
}
