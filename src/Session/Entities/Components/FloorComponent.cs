/*
 * Chooses the animation a floor entity shows for its grid cell and whether it is culled behind a
 * unit. UpdateWallpaper picks a piece name in a fixed order: endcap pieces first, then the
 * wallpaper piece, then a piece chosen by floor type. It then maps that name through a static
 * per-backdrop-style cache of prefixed animation names and applies it to the sprite, with
 * SpritePicker choosing among variants by grid position. The cache is built on first use from the
 * sprite config of whichever floor entity asks first, and all floor components share it.
 */
using System.Collections.Generic;
using Game.Components;
using Game.Entities.Config;
using static global::Game.Services.ScenarioDefinition;
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Util;

namespace Game.Session.Entities.Components
{
    public class FloorComponent : BaseComponent
    {
        public FloorComponent()
        {
            // The picker delegate is stored once, so the same instance is handed to SetAnimation
            // on every update.
            _defaultSpritePicker = SpritePicker;
        }

        public FloorConfig config { get { return _baseConfig as FloorConfig; } }

        /// <summary>
        /// With no wallpaper id, the next UpdateWallpaper falls through to the type-based piece,
        /// unless the cell has an endcap.
        /// </summary>
        public void ClearWallpaper() { _entity.data.floor.wallpaperid = null; }

        public void UpdateWallpaper(GridCell cell)
        {
            // A null result comes from PickPieceForType meeting an unhandled floor type; the
            // "default" animation name covers that case.
            var animpick = GetPieceForFloorOrNull(cell);
            if (animpick == null) { animpick = "default"; }

            // A name with no entry for the current backdrop style comes back unchanged.
            animpick = GetAnimForStyle(_entity, animpick, Game.ctx.scenario.backdrop);
            // SetAnimation reports whether the animation actually changed, and only then is the
            // backdrop color refreshed for this cell.
            bool changed = _entity.components.sprite.SetAnimation(animpick, false, _defaultSpritePicker);

            if (changed)
            {
                Game.ctx.backdrop.UpdateFloorSpriteColor(cell);
            }

            // Culling is re-evaluated on every update, even when the animation did not change,
            // because the occupant may have changed.
            MaybeHideFloorTilesBehindUnits(cell);
        }

        private void MaybeHideFloorTilesBehindUnits(GridCell cell)
        {
            Entity occupant = Game.ctx.entityman.Find(cell.unitId);
            // The value passed is visibility, so a true result from ShouldHideFloor turns this
            // floor's sprite off under the FloorCulling constraint.
            bool hideFloor = !ShouldHideFloor(cell, occupant);
            _entity.components.sprite.SetVisibility(VisibilityConstraint.FloorCulling, hideFloor);
        }

        /*
            Don't show the floor tiles behind units that are built.
        */
        private bool ShouldHideFloor(GridCell cell, Entity occupant)
        {
            if (occupant == null) { return false; } // don't hide standalone floors
            // A unit that still needs to be built keeps its floor visible.
            if (occupant.components.placement != null && occupant.components.placement.NeedsToBeBuilt()) { return false; } // keep the floor under build placers

            /* Only default floors are culled */
            if (cell.floorType != FloorType.Default) { return false; }
            // The floor is culled only when the occupant has at least one of these components.
            return (occupant.components.path != null
                || occupant.components.residence != null
                || occupant.components.office != null
                || occupant.components.service != null
                || occupant.components.closet != null
                || occupant.components.dock != null
                || occupant.components.eventspace != null
                || occupant.components.hotelroom != null
                || occupant.components.vending != null);
        }

        private AnimationEntry SpritePicker(List<AnimationEntry> list)
        {
            var pos = _entity.components.placement.GetGridPosition();

            // Below ground the variant depends on x alone, above it on x + y. For example, (3, 2)
            // gives n = 5, and with 4 entries that picks index 1; (3, -2) gives n = 3.
            int n = (pos.y < 0) ? pos.x : pos.x + pos.y;
            return list[MathUtil.Modulus(n, list.Count)];
        }

        private string GetPieceForFloorOrNull(GridCell cell)
        {
            // Endcaps take precedence over wallpaper, and the wallpaper id is passed along but not
            // read by GetEndcapPiece.
            if (cell.hasEndcapAny)
            {
                return GetEndcapPiece(cell, _entity.data.floor.wallpaperid);
            }
            if (_entity.data.floor.wallpaperid != null)
            {
                return GetWallpaperPiece(_entity.data.floor.wallpaperid, cell);
            }

            var piece = PickPieceForType(cell.floorType, cell.pos, _entity.data.placement.isbuilt);
            return piece;
        }

        private string PickPieceForType(FloorType ft, GridPos pos, bool built)
        {
            switch (ft)
            {
                case FloorType.Default:
                    // Four lists, split by built state and by row, where y = 0 counts as above
                    // ground. A built cell at y = -1 uses piecesbelow, and an unbuilt cell at y =
                    // 2 uses ucabove.
                    var pieces = built
                        ? (pos.y >= 0 ? config.piecesabove : config.piecesbelow)
                        : (pos.y >= 0 ? config.ucabove : config.ucbelow);
                    return PickForPosition(pieces, pos);
                case FloorType.Skybridge:
                    return PickPieceForSkybridge(pos, built);
                case FloorType.RooftopUnit:
                    return PickPieceForRooftopUnit(pos);
            }
            // The null return makes UpdateWallpaper fall back to "default".
            Logger.Warning("you invented a new type?");
            return null;
        }

        private string PickForPosition(List<string> list, GridPos pos, int offset = 0, int trim = 0)
        {
            // The index is Modulus(x + y, Count - trim) + offset, so the list must have more than
            // trim entries. The skybridge call (offset 2, trim 3) on a 6-entry list with x + y = 7
            // gives 7 mod 3 = 1, so index 3. That call only reaches indices 2 through Count - 2.
            return list[MathUtil.Modulus(pos.x + pos.y, list.Count - trim) + offset];
        }

        private string PickPieceForSkybridge(GridPos pos, bool built)
        {
            Grid grid = Game.ctx.board.grid;
            GridCell rc = grid.FindGridCellOrNull(pos.Add(1, 0));
            GridCell lc = grid.FindGridCellOrNull(pos.Add(-1, 0));

            // A neighbor counts as adjacent when it has a normal floor or no floor at all; a
            // missing cell never counts.
            bool hasRightAdjecent = rc != null && (rc.hasFloorNormal || !rc.hasFloor);
            bool hasLeftAdjecent = lc != null && (lc.hasFloorNormal || !lc.hasFloor);
            bool hasConnectorLeft = lc != null && lc.skybridgeLeftEnd;

            var pieces = (built) ? config.skybridge : config.ucskybridge;
            if (hasRightAdjecent || hasLeftAdjecent || hasConnectorLeft)
            {
                // Priority order is left adjacent (index 0), then a left connector end (index 1),
                // then right adjacent only (last index).
                var idx = (hasLeftAdjecent) ? 0 : ((hasConnectorLeft) ? 1 : (pieces.Count - 1));
                return pieces[idx];
            }

            // With no adjacent or connector neighbor, a middle piece is chosen by position,
            // skipping the first two entries and the last.
            return PickForPosition(pieces, pos, 2, 3);
        }

        private string PickPieceForRooftopUnit(GridPos pos)
        {
            Grid grid = Game.ctx.board.grid;
            GridCell rc = grid.FindGridCellOrNull(pos.Add(1, 0));
            GridCell lc = grid.FindGridCellOrNull(pos.Add(-1, 0));

            bool rcOccupied = (rc != null && rc.hasFloor) ? true : false;
            bool lcOccupied = (lc != null && lc.hasFloor) ? true : false;
            bool hasRCNeighborhood = (rc != null && rc.floorType == FloorType.RooftopUnit) ? true : false;
            bool hasLCNeighborhood = (lc != null && lc.floorType == FloorType.RooftopUnit) ? true : false;

            // Checks run in order. With a rooftop unit on the left and a non-rooftop floor on the
            // right, the result is "roofunit-right-tall"; with rooftop units on both sides it is
            // "roofunit-middle".
            if (hasLCNeighborhood && hasRCNeighborhood) { return "roofunit-middle"; }
            if (hasLCNeighborhood && rcOccupied) { return "roofunit-right-tall"; }
            if (hasRCNeighborhood && lcOccupied) { return "roofunit-left-tall"; }
            if (hasLCNeighborhood) { return "roofunit-right-short"; }
            if (hasRCNeighborhood) { return "roofunit-left-short"; }

            // With no rooftop neighbor on either side, the piece is the middle one.
            return "roofunit-middle";
        }

        private string GetEndcapPiece(GridCell cell, string wallpaper)
        {
            bool hasleft = cell.hasEndcapLeft;
            bool hasright = cell.hasEndcapRight;
            GridPos pos = cell.pos;
            // Side endcaps pick a row band: y = 0 parterre, y = -1 basement, any lower row below,
            // and positive rows above. For example, left only at y = -3 gives "endcap-left-below".
            if (hasleft || hasright)
            {
                bool isboth = hasleft && hasright;
                if (pos.y == 0) { return isboth ? "endcap-both-parterre" : (hasleft ? "endcap-left-parterre" : "endcap-right-parterre"); }
                if (pos.y == -1) { return isboth ? "endcap-both-basement" : (hasleft ? "endcap-left-basement" : "endcap-right-basement"); }
                if (pos.y < 0) { return isboth ? "endcap-both-below" : (hasleft ? "endcap-left-below" : "endcap-right-below"); }
                return isboth ? "endcap-both-above" : (hasleft ? "endcap-left-above" : "endcap-right-above");
            }
            // Without a side endcap the endcap type selects a roof or pylon piece, and any
            // unlisted type falls back to "roof-middle".
            switch(cell.getEndcapType)
            {
                case Endcap.TopLeft: return "roof-left";
                case Endcap.TopMiddle: return "roof-middle";
                case Endcap.TopRight: return "roof-right";
                case Endcap.TopBoth: return "roof-both";
                case Endcap.LTopLeft: return "roof-el-left";
                case Endcap.LTopRight: return "roof-el-right";
                case Endcap.LTopBoth: return "roof-el-both";
                case Endcap.Both: return "endcap-both-above";
                case Endcap.BasementPylon: return "pylon";
            }
            return "roof-middle";
        }

        private string GetWallpaperPiece(string wallpaperid, GridCell cell)
        {
            WallpaperConfig wallpaper = FloorUtil.FindWallpaperConfig(wallpaperid);
            if (cell == null)
            {
                Logger.Error("Null floor cell?");
                return wallpaper.animfront;
            }
            // A cell with a unit always uses the front animation.
            if (cell.hasUnit)
            {
                return wallpaper.animfront;
            }
            GridCell left = Game.ctx.board.grid.FindGridCellOrNull(new GridPos(cell.pos.x - 1, cell.pos.y));
            // The side animation is used at the grid's left edge or next to a left or right
            // endcap.
            if (left == null || left.hasEndcapLeftRight)
            {
                return wallpaper.animside;
            }
            if (left.hasUnit)
            {
                Entity leftunitEnt = Game.ctx.entityman.Find(left.unitId);
                Entity leftWallEnt = Game.ctx.entityman.Find(left.wallId);

                string leftWallpaperId = (leftWallEnt != null && leftWallEnt.data.floor != null) ? leftWallEnt.data.floor.wallpaperid : null;
                // The front animation continues from a left unit cell whose wall carries the same
                // wallpaper id, or whose unit is an in-lobby type; otherwise the side animation
                // starts here.
                bool matchingWallpaper = leftWallpaperId == wallpaperid || leftunitEnt.config.unit.lobbytype == LobbyType.InLobby;

                return matchingWallpaper ? wallpaper.animfront : wallpaper.animside;
            }
            return wallpaper.animfront;
        }

        /// <summary>
        /// Maps each animation name that starts with the prefix to its name without the prefix,
        /// under the given style. For example, "ep1-roof-left" is stored as cache["roof-left"] =
        /// "ep1-roof-left" for EP1. The inner dictionary is only created on a first match, so a
        /// style with no matches gets no entry.
        /// </summary>
        static void PopulateEndcapCache(SpriteConfig config, BackdropStyle style, string animprefix)
        {
            foreach (var kvp in config.animations)
            {
                if (kvp.Key.StartsWith(animprefix))
                {
                    Dictionary<string, string> cache = DictionaryUtil.FindOrNull(_endcapCache, style);
                    if (cache == null)
                    {
                        cache = new Dictionary<string, string>();
                        _endcapCache[style] = cache;
                    }

                    var def = kvp.Key.Substring(animprefix.Length);
                    cache[def] = kvp.Key;
                }
            }
        }

        static void PopulateEndcapCache(SpriteConfig config)
        {
            // Only the EP1 style is filled, so other styles find no cache and keep their plain
            // names.
            _endcapCache.Clear();
            PopulateEndcapCache(config, BackdropStyle.EP1, "ep1-");
        }

        static string GetAnimForStyle(Entity entity, string anim, BackdropStyle style)
        {
            // The cache is built once, from the first calling entity's sprite config, and reused
            // for every later floor.
            if (_endcapCache == null)
            {
                // Backdrop style keys are compared through BackdropStyleEqualityComparer.
                _endcapCache = new Dictionary<BackdropStyle, Dictionary<string, string>>(new BackdropStyleEqualityComparer());
                PopulateEndcapCache(entity.config.sprite);
            }

            Dictionary<string, string> cache = DictionaryUtil.FindOrNull(_endcapCache, style);
            if (cache == null) { return anim; }
            string result = DictionaryUtil.FindOrNull(cache, anim);
            return (result != null) ? result : anim;
        }

        SpriteConfig.SpritePicker _defaultSpritePicker;
        static Dictionary<BackdropStyle, Dictionary<string, string>> _endcapCache;
    }
}
