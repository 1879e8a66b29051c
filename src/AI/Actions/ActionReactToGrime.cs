/*
 * Gives the agent a chance to log a grime complaint about a unit, either the one named by unitid
 * or the one at the agent's grid position. Whatever the outcome, the action finishes at once with
 * success.
 */
using Game.Session.Entities;

namespace Game.AI.Actions
{
    public class ActionReactToGrime : GameAction
    {
        public float grimethreshold;
        public int unitid;
        public float probability = 1.0f;
        public float multiplier = -1;

        public ActionReactToGrime()
        {
        }

        public override GameAction Clone()
        {
            return new ActionReactToGrime
            {
                grimethreshold = grimethreshold,
                probability = probability,
                unitid = unitid,
                multiplier = multiplier
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            float roll = agent.data.ident.rng.GenerateFloat();
            // The reaction happens only when the roll from the agent's generator is below
            // probability.
            if (roll < probability) {
                Entity unit;
                // A unitid of 0 means the unit is looked up at the agent's current grid position
                // instead.
                if (unitid != 0) {
                    unit = Game.ctx.entityman.Find(unitid);
                }
                else {
                    var gridpos = context.agent.data.placement.gridpos;
                    unit = Game.ctx.board.grid.FindEntityOrNull(gridpos);
                }

                if (unit != null) {
                    float unitgrime = unit.data.unit.grime;
                    if (unitgrime > grimethreshold) {
                        // Valence scales with grime: grime 0.6 with the default multiplier of -1
                        // logs -0.6. Grime at or below grimethreshold logs nothing.
                        var valence = unitgrime * multiplier;
                        ActionLogThought.AddThought(context.agent, Session.Entities.Data.PeepThought.TooMuchGrime,
                            valence);
                    }
                }
            }

            Stop(true);
        }
    }
}
