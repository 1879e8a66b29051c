/*
 * Decides whether a template's decoration type may be placed on a cell given that cell's floor
 * type, and turns placement failures into localized hint lines. Grid.CanInsertIntoCell calls
 * ValidateFloorPlacement after its bounds check and before the cell's own unit checks.
 * HandleFailureModes appends the matching hint text for a failure result.
 */
using Game.Services;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.UI.Session;

namespace Game.Session.Board
{
    public static class GridUtil
    {
        #region validations

        /// <summary>
        /// Unknown floor types log an error and return Unknown; rooftop units always report an
        /// existing unit.
        /// </summary>
        public static GridCell.GridAddResult ValidateFloorPlacement(GridCell cell, EntityTemplate et)
        {
            switch (cell.floorType)
            {
                case FloorType.Default:
                    return ValidateDefault(et.placement.decotype);
                case FloorType.Skybridge:
                    return ValidateSkybridge(et.placement.decotype);
                case FloorType.TallLobbyBottom:
                case FloorType.TallLobbyMiddle:
                case FloorType.TallLobbyTop:
                    return ValidateLobby(cell, et);
                case FloorType.RooftopUnit:
                    return GridCell.GridAddResult.FailUnitExists;
                default:
                    Logger.Error("Unknown floor type: " + cell.floorType);
                    return GridCell.GridAddResult.Unknown;
            }
        }

        /// <summary>
        /// On ordinary floors only big hanging decorations are refused, and they get the lobby
        /// failure code.
        /// </summary>
        private static GridCell.GridAddResult ValidateDefault(DecoType dt)
        {
            switch (dt)
            {
                case DecoType.HangingBig:
                    return GridCell.GridAddResult.FailCantBuildInLobby;
            }

            return GridCell.GridAddResult.Success;
        }

        /// <summary>
        /// Skybridges accept floor-only and small hanging decorations; everything else fails.
        /// </summary>
        private static GridCell.GridAddResult ValidateSkybridge(DecoType dt)
        {
            switch (dt)
            {
                case DecoType.FloorOnly:
                case DecoType.HangingSmall:
                    return GridCell.GridAddResult.Success;
            }

            return GridCell.GridAddResult.FailCantBuildInSkybridge;
        }

        /// <summary>
        /// Templates with no decoration type are refused on every lobby level.
        /// </summary>
        private static GridCell.GridAddResult ValidateLobby(GridCell cell, EntityTemplate et)
        {
            DecoType dt = et.placement.decotype;
            if (dt == DecoType.None)
                return GridCell.GridAddResult.FailCantBuildInLobby;
            switch (cell.floorType)
            {
                case FloorType.TallLobbyBottom:
                    // The lobby bottom accepts lobby candidates and floor-only decorations; others
                    // are told they need a lobby ceiling.
                    return ((et.placement.lobbycandidate || dt == DecoType.FloorOnly) ? GridCell.GridAddResult.Success : GridCell.GridAddResult.FailRequireLobbyCeiling);
                case FloorType.TallLobbyMiddle:
                    // The middle level refuses everything: floor-only items are told they need a
                    // floor to stand on, and others that they need a ceiling.
                    return (dt == DecoType.FloorOnly) ? GridCell.GridAddResult.FailRequireFloorToStand : GridCell.GridAddResult.FailRequireLobbyCeiling;  // others need ceilings
                case FloorType.TallLobbyTop:
                    return (dt == DecoType.HangingBig || dt == DecoType.HangingSmall) ? GridCell.GridAddResult.Success : GridCell.GridAddResult.FailRequireFloorToStand;  // lobby top only allows ceilings
            }

            Logger.Warning("Unexpected lobby floor type: " + cell.floorType);
            return GridCell.GridAddResult.Unknown;
        }
        #endregion

        #region feedback

        /// <summary>
        /// Appends one line per known failure; results without a case, such as Success, Unknown or
        /// FailOutOfBounds, add nothing.
        /// </summary>
        public static void HandleFailureModes(GridCell.GridAddResult result, System.Text.StringBuilder sb, Entity cursor, GridPos pos)
        {
            switch (result)
            {
                case GridCell.GridAddResult.FailAnyFloorNeeded:
                    sb.AppendLine(Loc.Get("ui.mohint.floorneeded"));
                    break;
                case GridCell.GridAddResult.FailFinishedFloorNeeded:
                    sb.AppendLine(Loc.Get("ui.mohint.floorfinished"));
                    break;
                case GridCell.GridAddResult.FailUnitExists:
                    sb.AppendLine(Loc.Get("ui.mohint.unitexists"));
                    break;
                case GridCell.GridAddResult.FailCantBuildInSkybridge:
                    sb.AppendLine(Loc.Get("ui.mohint.buildablefloorneeded"));
                    break;
                case GridCell.GridAddResult.FailCantBuildInLobby:
                    sb.AppendLine(Loc.Get("ui.mohint.buildinlobby"));
                    break;
                case GridCell.GridAddResult.FailRequireLobbyCeiling:
                    sb.AppendLine(Loc.Get("ui.mohint.lobbyceiling"));
                    break;
                case GridCell.GridAddResult.FailRequireCeilingToHang:
                    sb.AppendLine(Loc.Get("ui.mohint.musthang"));
                    break;
                case GridCell.GridAddResult.FailRequireFloorToStand:
                    sb.AppendLine(Loc.Get("ui.mohint.muststand"));
                    break;
                case GridCell.GridAddResult.FailRequirements:
                    // Only this case reads the cursor entity, so cursor must be non-null when the
                    // result is FailRequirements.
                    FeedbackUtil.AppendRequirementsFeedback(sb, cursor.config.placement.reqs, cursor.config, pos, true);
                    break;
            }
        }
        #endregion
    }

}
