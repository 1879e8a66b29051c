/*
 * Makes the agent complain about each missing utility in the unit it stands in. OnStarted checks
 * that unit once the infrastructure is initialized and passes each unsatisfied utility type that
 * the unit reports to LogThought. LogThought maps the type to a matching thought, and the action
 * then finishes with success whatever was found.
 */
using Game.Session.Entities;
using Game.Session.Entities.Data;

namespace Game.AI.Actions
{
    public class ActionReactToHotelRoomUtilities : GameAction
    {
        /// <summary>
        /// The default valence is -1, and every thought this action logs uses this single value.
        /// </summary>
        public float valence = -1f;

        public ActionReactToHotelRoomUtilities()
        {
        }

        public override GameAction Clone()
        {
            return new ActionReactToHotelRoomUtilities
            {
                valence = valence
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            var pos = context.agent.data.placement.gridpos;
            var unit = Game.ctx.board.grid.FindEntityOrNull(pos);
            // Nothing is logged while the infrastructure is not initialized, when no unit is
            // found, or when all utility needs are met.
            if (unit != null && Game.ctx.sim.infra.IsInfrastructureInitialized && !unit.components.unit.AreAllUtilityNeedsSatisfied()) {
                unit.components.unit.ForEachUtilityNotSatisfied(LogThought);
            }

            Stop(true);
        }

        private void LogThought(Session.Board.RangeType type)
        {
            // Noop stands for an unmapped type. It fails the check below, so an unknown type
            // produces only a warning and no thought.
            PeepThought thought = PeepThought.Noop;
            switch (type) {
                case Session.Board.RangeType.UtilPower:
                    thought = PeepThought.HotelRoomMissingPower;
                    break;
                case Session.Board.RangeType.UtilPhone:
                    thought = PeepThought.HotelRoomMissingPhone;
                    break;
                case Session.Board.RangeType.UtilCable:
                    thought = PeepThought.HotelRoomMissingCable;
                    break;
                case Session.Board.RangeType.UtilWater:
                    thought = PeepThought.HotelRoomMissingWater;
                    break;
                case Session.Board.RangeType.UtilGas:
                    thought = PeepThought.HotelRoomMissingGas;
                    break;
                case Session.Board.RangeType.UtilHVAC:
                    thought = PeepThought.HotelRoomMissingHVAC;
                    break;
                default:
                    Logger.Warning($"Unexpected range type: {type}");
                    break;
            }

            if (thought != PeepThought.Noop) {
                // A thought the agent already has is not added again, so repeated runs do not
                // stack the same valence.
                var alreadyLogged = context.agent.data.peep.HasThought(thought);
                if (!alreadyLogged) {
                    ActionLogThought.AddThought(context.agent, thought, valence);
                }
            }
        }
    }
}
