/*
 * Script step that walks the agent to the target set by ActionSetTarget: asks the board's navigator
 * for a path over the nav ranges, then walks it at the path's speed, taking stairs, escalators and
 * elevators between floors; at an elevator it waits for the car to open before getting in and
 * before getting out (ActionWaitForElevator). Without a path it shows the peep's path failure and fails.
 */
using System.Collections.Generic;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using MideTra.AI;
using UnityEngine;

namespace Game.AI.Actions
{
    public class ActionNavigate : GameAction
    {
        private struct Leg
        {
            public GridPosF to;
            public float speed;     // cells per sim second
            public PathModType? via; // the connector's kind, or null when walking along a floor
        }

        private List<Leg> _legs;
        private int _next;
        private GridPosF _pos;
        private int _waitedAt;  // the leg before which the elevator was last waited for

        public ActionNavigate()
        {
        }

        public override GameAction Clone()
        {
            return new ActionNavigate();
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            _legs = null;
            _next = 0;
            _waitedAt = -1;
            if (context.targetpos == null) {
                Stop(false);
                return;
            }
            var placement = agent.data.placement;
            _pos = Game.ctx.board.grid.WorldPosToGridPosFNotSnapping(placement.worldpos);
            var goal = context.targetpos.Value;
            var target = new GridPos(Mathf.FloorToInt(goal.x), Mathf.RoundToInt(goal.y));
            Game.ctx.board.nav.AddSearch(placement.gridpos, target, agent.id, OnPathFound);
        }

        // the result's links go back to the navigator's pool after this call: copy what we need
        private void OnPathFound(NavResult result)
        {
            if (!IsActive) {
                return;
            }
            var goal = context.targetpos.Value;
            if (result.status != NavResult.Status.SUCCESS) {
                var target = new GridPos(Mathf.FloorToInt(goal.x), Mathf.RoundToInt(goal.y));
                agent.components.peep.OnNavigationFail(Game.ctx.board.grid.FindGridCellOrNull(target), goal);
                Stop(false);
                return;
            }
            _legs = new List<Leg>();
            float y = _pos.y;
            for (int i = 1, count = result.path.Count; i < count; i++) {
                var link = result.path[i];
                PathModType? via = null;
                if (link.conn != null) {
                    var e = SearchLink.GetPathingEntityOrNull(link.conn);
                    via = e != null && e.config.path != null ? e.config.path.type : PathModType.Stairs;
                }
                y = link.target.y;
                _legs.Add(new Leg { to = new GridPosF(link.target.x + 0.5f, y), speed = link.GetSpeed(), via = via });
            }
            _legs.Add(new Leg { to = new GridPosF(goal.x, y), speed = SearchLink.DefaultSpeed });
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();
            if (_legs == null) {
                return; // still searching
            }
            float step = Game.ctx.clock.deltaTimeSim;
            while (step > 0 && _next < _legs.Count) {
                var leg = _legs[_next];
                bool prevElevator = _next > 0 && IsElevator(_legs[_next - 1].via);
                if (IsElevator(leg.via) != prevElevator && _waitedAt != _next) {
                    // getting in or out of an elevator: wait for its car at this floor
                    _waitedAt = _next;
                    gamescript.InterruptWithActions(new List<Action> { new ActionWaitForElevator(!prevElevator) });
                    return;
                }
                float dx = leg.to.x - _pos.x, dy = leg.to.y - _pos.y;
                float dist = Mathf.Sqrt(dx * dx + dy * dy);
                float reach = step * leg.speed;
                if (reach >= dist) {
                    _pos = leg.to;
                    step -= leg.speed > 0 ? dist / leg.speed : step;
                    _next++;
                } else {
                    _pos = new GridPosF(_pos.x + dx / dist * reach, _pos.y + dy / dist * reach);
                    step = 0;
                }
                agent.components.peep.UpdateWalkingPosition(Game.ctx.board.grid.GridPosFToWorldPos(_pos), FindAnim(leg.via, dx >= 0));
            }
            if (_next >= _legs.Count) {
                agent.components.peep.PlayAnimation(PeepAnim.PeepStandR);
                Stop(true);
            }
        }

        private static bool IsElevator(PathModType? via)
        {
            return via == PathModType.Elevator || via == PathModType.ElevatorWide;
        }

        private static PeepAnim FindAnim(PathModType? via, bool right)
        {
            if (via == null) {
                return right ? PeepAnim.PeepWalkR : PeepAnim.PeepWalkL;
            }
            switch (via.Value) {
                case PathModType.Stairs: return right ? PeepAnim.PeepStairsR : PeepAnim.PeepStairsL;
                case PathModType.Escalator: return right ? PeepAnim.PeepEscalatorR : PeepAnim.PeepEscalatorL;
                default: return PeepAnim.PeepStandR;
            }
        }
    }
}
