/*
 * Turns a placed unit into a link between grid cells and shows whether the link is open.
 * ForEachPathEndpoint reports the unit's neighbour cells from its origin, by path type.
 * CanUseThisPath uses the config filter to decide whether a given peep may take the link.
 * RequestOpen and Update drive the open state, and UpdateOpen mirrors it in the sprite's Closed
 * layout. The open flag and the pending request live in the entity's path data, and the open flag
 * is reapplied whenever the entity is added.
 */
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.UI.Session;
using Game.Session.Assets;
using Game.Session.Sim;
using UnityEngine;
using Game;
using Game.Services;
using Game.Session.Board;
using System;
using Game.Session.Entities;
using Game.Session.Entities.Components;

namespace Game.Session.Entities.Components {

    public class PathComponent : BaseComponent {

        public PathConfig config { get { return _baseConfig as PathConfig; } }
        
        public override void OnAfterEntityAdded(bool loaded) {
            base.OnAfterEntityAdded(loaded);
            // Reapplies the stored open flag so the sprite matches the loaded or default data; as
            // with every UpdateOpen call, this also clears any pending request.
            UpdateOpen(_entity.data.path.open);
        }

        public void Update() {
            var data = _entity.data.path;
            // True during the first second of every two-second window of sim time: 4.7 gives 0.7,
            // int 0, true; 5.3 gives 1.3, int 1, false.
            var flashtogl = (int)(Game.ctx.clock.elapsedSimSeconds % 2.0f) == 0;
            // A requested opening waits for an even second, and an open path closes on the next
            // odd second, so a request shows the path open for at most about one second; closing
            // also clears any request made while the path was already open.
            if (data.openrequested && !data.open && flashtogl) {
                UpdateOpen(true);
            }
            else if (data.open && !flashtogl) {
                UpdateOpen(false);
            }
        }

        public bool IsPathOrigin(GridPos pos) {
            var origin = FindPathOrigin();
            return origin.Equals(pos);
        }

        public GridPos FindPathOrigin() {
            // The origin is the placement cell shifted by the configured offset; a unit placed at
            // (10, 2) with offset (1, 0) has its origin at (11, 2).
            return _entity.data.placement.gridpos.Add(config.origin);
        }

        /// <summary>
        /// Calls proc(origin, target) once for each neighbour that passes CallIfValidTarget:
        /// elevators try one row up and one row down, stairs and escalators try three columns left
        /// and one row up, and residential tries one row up. Blockers report nothing, and an
        /// unknown type logs an error.
        /// </summary>
        public void ForEachPathEndpoint(GridPos origin, Action<GridPos, GridPos> proc) {
            switch (config.type) {
                case PathModType.Blocker:
                    return; // noop

                case PathModType.ElevatorWide:
                case PathModType.Elevator:
                    CallIfValidTarget(origin, new GridPos(0, 1), proc);
                    CallIfValidTarget(origin, new GridPos(0, -1), proc);
                    return;

                case PathModType.Stairs:
                case PathModType.Escalator:
                    CallIfValidTarget(origin, new GridPos(-3, 1), proc);
                    return;

                case PathModType.Residential:
                    CallIfValidTarget(origin, new GridPos(0, 1), proc);
                    return;

                default:
                    Logger.Error("Invalid path type: " + config.type);
                    break;
            }
        }

        private void CallIfValidTarget(GridPos origin, GridPos offset, Action<GridPos, GridPos> proc) {
            var target = origin.Add(offset);
            var grid = Game.ctx.board.grid;
            // Bounds are checked first, so IsValidTarget only looks up cells inside the grid.
            if (grid.IsGridPosValid(target) && IsValidTarget(origin, target)) {
                proc(origin, target);
            }
        }

        private bool IsValidTarget(GridPos source, GridPos target) {
            switch (config.type) {
                case PathModType.Elevator:
                case PathModType.ElevatorWide:
                    // An elevator segment only links to a cell whose unit has a path component of
                    // exactly the same type with its origin on that cell, so Elevator and
                    // ElevatorWide never join each other and a shaft joins only stacked segments.
                    var gc = Game.ctx.board.grid.FindGridCellOrNull(target);
                    var tu = gc == null ? null : Game.ctx.entityman.Find(gc.unitId);
                    return tu != null && tu.components.path != null &&
                        tu.config.path.type == config.type &&
                        tu.components.path.IsPathOrigin(target);
                case PathModType.Stairs:
                case PathModType.Escalator:
                // These types accept any in-bounds target.
                case PathModType.Residential:
                    return true;
                default:
                    return false;
            }
        }

        public bool CanUseThisPath(Entity agent) {
            if (agent == null) {
                Logger.Error("CanUseThisPath: agent is null");
                return false;
            }
            if (agent.components == null || agent.components.peep == null) {
                Logger.Error("CanUseThisPath: agent missing component");
                return false;
            }

            // The config filter decides; an unhandled filter value logs a warning and lets the
            // agent through.
            switch (config.pathfilter) {
                case PathConfig.Filter.HomeOnly: return CheckIfPeepHome(agent);
                case PathConfig.Filter.WalkersOnly: return !agent.components.peep.isUsingCart;
                case PathConfig.Filter.ServiceOnly: return agent.config.peep.hasSupportTasks;
                default:
                    Logger.Warning("Missing path test for path " + _entity.GetUniqueName());
                    return true;
            }
        }

        private bool CheckIfPeepHome(Entity peep) {
            if (peep == null || peep.data.peep == null) return false;
            var peepdata = peep.data.peep;
            var peephomeid = peepdata.homeid;
            // A home-only path admits a peep only when the peep's home id equals this unit's
            // entity id.
            return peephomeid == _entity.id;
        }

        public void RequestOpen() {
            // Only marks the request; Update performs the opening during the next even second.
            _entity.data.path.openrequested = true;
        }

        void UpdateOpen(bool open) {
            var data = _entity.data.path;

            // reset
            data.openrequested = false;
            data.open = open;

            // update sprite visibility
            bool showclosedsprite = !open;
            // The Closed layout is active exactly while the path is closed.
            if (showclosedsprite) {
                _entity.components.sprite.ActivateLayout(LayoutType.Closed);
            } else {
                _entity.components.sprite.DeactivateLayout(LayoutType.Closed);
            }
        }

    } // end class

} // end namespace
