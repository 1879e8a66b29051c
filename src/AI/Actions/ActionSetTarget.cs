/*
 * Picks where the agent should go next and writes it into the script context as a target position
 * and, for unit targets, a target id. OnStarted clears both, then dispatches on type to a lookup
 * helper. A helper that finds nothing leaves both cleared, but the action still ends with success,
 * so later steps must check the result. Unit targets go through PopulateContextHelper, which uses
 * an anchor if one is found and otherwise a randomized point on the unit's footprint.
 */
using Game.Services.Settings;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using MideTra.Math;

namespace Game.AI.Actions
{
    public class ActionSetTarget : GameAction
    {
        public enum TargetType
        {
            LobbyEntrance,
            BoardExit,
            Workplace,
            Home,
            CurrentUnit,
            POI,
            Task,
            Vending,
            HotelFrontDesk,
            EventSpacePrep,
            EventSpacePerform,
            EventSpaceAttend,
            Casino
        }

        /// <summary>
        /// Selects which kind of anchor PopulateContextWithPOIAnchor asks the peep for on the
        /// context's poi unit.
        /// </summary>
        public enum POIContext
        {
            Vending,
            Service,
            Visitor,
            Performer,
            Casino
        }

        public TargetType type;
        /// <summary>
        /// This offset is added to the footprint center's x whenever no anchor is used. The default
        /// range of 0 to 0 is the default offset range.
        /// </summary>
        public RandomRangeF xoffset = new RandomRangeF(0, 0);
        public bool sleep;

        public ActionSetTarget()
        {
        }

        public override GameAction Clone()
        {
            return new ActionSetTarget()
            {
                type = type,
                xoffset = new RandomRangeF(xoffset.from, xoffset.to),
                sleep = sleep
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            // Clearing both fields first means a failed lookup below leaves no stale target from
            // an earlier step.
            context.targetid = 0;
            context.targetpos = null;

            switch (type) {
                case TargetType.CurrentUnit:
                    var currentunit = Game.ctx.board.grid.FindEntityOrNull(context.agent.data.placement.gridpos);
                    if (currentunit != null) {
                        context.targetid = currentunit.id;
                    }

                    break;
                // The lobby entrance, board exit and workplace cases set only a position, and
                // targetid stays 0.
                case TargetType.LobbyEntrance:
                    context.targetpos = Game.ctx.board.grid.FindEntrance().pos;
                    break;
                case TargetType.BoardExit:
                    context.targetpos = FindSpawner();
                    break;
                case TargetType.Workplace:
                    context.targetpos = FindWorkplaceTarget(context.agent.data.peep.workid);
                    break;
                case TargetType.Home:
                    PopulateContextWithHomeTarget();
                    break;
                case TargetType.POI:
                    PopulateContextWithPOITarget();
                    break;
                case TargetType.Task:
                    PopulateContextWithTaskTarget();
                    break;
                case TargetType.Vending:
                    PopulateContextWithPOIAnchor(POIContext.Vending);
                    break;
                case TargetType.HotelFrontDesk:
                    PopulateContextWithPOIAnchor(POIContext.Visitor);
                    break;
                case TargetType.EventSpacePrep:
                    PopulateContextWithPOIAnchor(POIContext.Service);
                    break;
                case TargetType.EventSpacePerform:
                    PopulateContextWithPOIAnchor(POIContext.Performer);
                    break;
                case TargetType.EventSpaceAttend:
                    PopulateContextWithPOIAnchor(POIContext.Visitor);
                    break;
                case TargetType.Casino:
                    PopulateContextWithPOIAnchor(POIContext.Casino);
                    break;
                default:
                    Logger.Error($"Can't find action target of type: {type}");
                    break;
            }

            Stop(true);
        }

        /// <summary>
        /// Returns null for id 0 or for an id with no entity; otherwise returns a randomized
        /// footprint point.
        /// </summary>
        private GridPosF? FindTarget(int id)
        {
            if (id == 0) {
                return null;
            }

            var target = Game.ctx.entityman.Find(id);
            if (target == null) {
                return null;
            }

            return GetRandomizedFootprint(target);
        }

        /// <summary>
        /// Takes the footprint center and shifts only its x by a roll from xoffset using the
        /// agent's generator. For a center x of 10.5 and a roll of 0.3, the result has x 10.8.
        /// </summary>
        private GridPosF GetRandomizedFootprint(Entity target)
        {
            var rng = context.agent.data.ident.rng;
            target.components.placement.GetFootprintCenter(out var targetpos);
            targetpos.x += rng.Generate(xoffset);
            return targetpos;
        }

        private GridPosF? FindWorkplaceTarget(int id)
        {
            var agent = context.agent;
            var target = Game.ctx.entityman.Find(id);
            if (target == null) {
                return null;
            }

            // With no workstation, the agent heads for a randomized point on the workplace
            // footprint.
            var wsWP = agent.components.peep.FindWorkstation();
            if (wsWP == null) {
                return GetRandomizedFootprint(target);
            }

            // The workplace's grid position is converted to world space and offset by a position
            // the workstation picks with the agent's generator. The result is then converted back
            // to a fractional grid position without snapping.
            var pos = target.components.placement.GetGridPosition();
            var wppos = Game.ctx.board.grid.GridPosToWorldPos(pos);
            var target2 = wppos.Add(wsWP.Value.GetPos(agent.data.ident.rng));
            return Game.ctx.board.grid.WorldPosToGridPosFNotSnapping(target2);
        }

        private GridPosF FindSpawner()
        {
            // Falls back to the simulation's default spawn point when the agent has no spawner
            // position of its own.
            var spawner = context.agent.components.peep.FindSpawnerPos();
            if (spawner != null) {
                return spawner.Value;
            }

            var fallbackSp = Game.ctx.sim.spawners.GetDefaultSpawnPoint();
            return fallbackSp;
        }

        /// <summary>
        /// An anchor is treated as a world-space offset. It is converted to a fractional grid
        /// offset without snapping and added to the target's grid position. With no anchor, the
        /// randomized footprint point is used instead.
        /// </summary>
        private void PopulateContextHelper(Entity target, WorldPos? anchor)
        {
            GridPosF pos;
            if (anchor != null) {
                var pos2 = Game.ctx.board.grid.WorldPosToGridPosFNotSnapping(anchor.Value);
                pos = target.components.placement.GetGridPosition().Add(pos2);
            }
            else {
                pos = GetRandomizedFootprint(target);
            }

            context.targetid = target.id;
            context.targetpos = pos;
        }

        private void PopulateContextWithTaskTarget()
        {
            var task = context.agent.components.peep.GetTaskUnsafe();
            if (task == null) {
                return;
            }

            var target = Game.ctx.entityman.Find(task.targetid);
            if (target == null) {
                return;
            }

            // Task targets use the service anchor the peep finds on the task's target unit.
            var anchor = context.agent.components.peep.FindServiceAnchor(target);
            PopulateContextHelper(target, anchor);
        }

        private void PopulateContextWithPOITarget()
        {
            // Without a poi in the script context there is nothing to target, and both fields stay
            // cleared.
            if (!gamescript.ctx.IsPoiSet) {
                return;
            }

            var target = Game.ctx.entityman.Find(gamescript.ctx.poi);
            if (target == null) {
                return;
            }

            var anchor = context.agent.components.peep.FindVisitorAnchor(target, context.agent.data.ident.rng);
            PopulateContextHelper(target, anchor);
        }

        private void PopulateContextWithHomeTarget()
        {
            var peep = context.agent.data.peep;
            var target = Game.ctx.entityman.Find(peep.homeid);
            if (target == null) {
                Logger.Warning($"My home is suddenly gone: {context.agent.GetUniqueName()}");
                return;
            }

            // The sleep field is passed on to the reserved-anchor lookup in the home.
            var anchor = context.agent.components.peep.FindReservedAnchor(target, sleep);
            PopulateContextHelper(target, anchor);
        }

        private void PopulateContextWithPOIAnchor(POIContext poictx)
        {
            if (!gamescript.ctx.IsPoiSet) {
                return;
            }

            var target = Game.ctx.entityman.Find(gamescript.ctx.poi);
            if (target == null) {
                return;
            }

            WorldPos? anchor = null;
            // Vending, performer and casino contexts use the agent's reserved anchor as a
            // non-sleeping lookup. Service uses the service anchor. Visitor, which serves both the
            // hotel front desk and event attendance, picks a visitor anchor with the agent's
            // generator.
            switch (poictx) {
                case POIContext.Vending:
                case POIContext.Performer:
                case POIContext.Casino:
                    anchor = context.agent.components.peep.FindReservedAnchor(target, false);
                    break;
                case POIContext.Service:
                    anchor = context.agent.components.peep.FindServiceAnchor(target);
                    break;
                case POIContext.Visitor:
                    anchor = context.agent.components.peep.FindVisitorAnchor(target, context.agent.data.ident.rng);
                    break;
                // Any unhandled context logs a warning and falls back to a visitor anchor, so the
                // agent still gets a target.
                default:
                    Logger.Warning($"Missing handler for context {poictx}");
                    anchor = context.agent.components.peep.FindVisitorAnchor(target, context.agent.data.ident.rng);
                    break;
            }

            PopulateContextHelper(target, anchor);
        }
    }
}
