/*
 * Where the peeps on the board are: which grid cell each peep stands in (peeps are not inserted
 * into grid cells like units), with head counts by kind and picking a peep under the cursor.
 */
using System.Collections.Generic;
using Game.Services;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Sim;
using MideTra.Util;

namespace Game.Session.Board
{
    /// <summary>
    /// Keeps two indexes of peep ids in step: a map from each peep id to the flat grid index of its
    /// cell (-1 when its position lies off the grid), and a per-cell array of id lists. MovePeep is
    /// the only method that adds to them, updating both at once and firing OnPeepCountChange with
    /// the new total only when a peep goes on or off the board. The counting methods walk the map's
    /// keys and look each entity up, so they include peeps stored at -1. OnAfterLoad rebuilds both
    /// indexes from the saved placements, and Initialize must run first because it sizes the cell
    /// array to the grid.
    /// </summary>
    public class PeepPositions : SubManager<BoardManager>, ISaveLoadObserver
    {
        public Listeners<int> OnPeepCountChange { get; private set; }

        private BoardManager _board;
        // peep id -> grid index of its cell, or -1 when it is off the grid
        private Dictionary<int, int> _cellof;
        /// <summary>
        /// Per grid index, the ids of the peeps in that cell; an entry stays null until a peep
        /// first enters it, and only Clear sets it back to null.
        /// </summary>
        private List<int>[] _cells;

        public void Initialize(BoardManager board)
        {
            _board = board;
            OnPeepCountChange = new Listeners<int>();
            _cellof = new Dictionary<int, int>();
            _cells = new List<int>[board.grid.mapcellcount];
        }

        public void Release()
        {
            OnPeepCountChange.Clear();
            OnPeepCountChange = null;
            _cellof = null;
            _cells = null;
            _board = null;
        }

        public void Clear()
        {
            _cellof.Clear();
            for (int i = 0; i < _cells.Length; i++)
            {
                _cells[i] = null;
            }
        }

        // Moves the peep between cells; a null newpos takes it off the board
        public void MovePeep(Entity peep, GridPosF? oldpos, GridPosF? newpos)
        {
            // The old cell is read from _cellof, not from oldpos; a peep stored at -1 counts as on
            // the board but has no list to leave.
            bool wason = _cellof.TryGetValue(peep.id, out int oldindex);
            if (wason && oldindex >= 0 && _cells[oldindex] != null)
            {
                _cells[oldindex].Remove(peep.id);
            }

            if (newpos.HasValue)
            {
                var grid = _board.grid;
                GridPos pos = (GridPos)newpos.Value;
                // A position outside the grid gets -1, so the peep stays in the total but sits in
                // no cell list and cannot be picked under the cursor.
                int index = grid.IsGridPosValid(pos) ? grid.GridPosToGridIndex(pos) : -1;
                if (index >= 0)
                {
                    if (_cells[index] == null)
                    {
                        _cells[index] = new List<int>(4);
                    }
                    _cells[index].Add(peep.id);
                }
                _cellof[peep.id] = index;
            }
            else
            {
                _cellof.Remove(peep.id);
            }

            bool ison = newpos.HasValue;
            // Only on/off changes fire; a first placement of a peep (not yet in the map, newpos
            // set) fires with the count including it, while moves between cells or onto -1 fire
            // nothing.
            if (wason != ison)
            {
                OnPeepCountChange.Invoke(_cellof.Count);
            }
        }

        public Entity FindPeepUnderCursor(GridPosF gridposf, WorldPos worldpos)
        {
            var grid = _board.grid;
            GridPos pos = (GridPos)gridposf;
            if (!grid.IsGridPosValid(pos))
                return null;

            var ids = _cells[grid.GridPosToGridIndex(pos)];
            if (ids == null)
                return null;

            // Walks back to front, so the peep most recently added to the cell is tested first and
            // wins when sprites overlap.
            for (int i = ids.Count - 1; i >= 0; i--)
            {
                Entity e = Game.ctx.entityman.Find(ids[i]);
                if (e == null || e.config.selection == null || !e.config.selection.selectable)
                    continue;
                if (e.components.sprite != null && e.components.sprite.IsPointInsideAnimation(worldpos))
                    return e;
            }
            return null;
        }

        #region counts

        public int GetCountTotal()
        {
            return _cellof.Count;
        }

        public int GetCountByType(PeepType type)
        {
            return Count(e => e.components.peep.FindPeepType() == type);
        }

        public int GetCountLocals()
        {
            return Count(e => IsLocal(e.components.peep.FindPeepType()));
        }

        public int GetCountNonLocals()
        {
            return Count(e => IsNonLocal(e.components.peep.FindPeepType()));
        }

        public int GetCountHotelGuestsOnly()
        {
            return Count(e => IsHotelGuest(e.components.peep.FindPeepType()));
        }

        public int GetSupportPeepCounts(SupportTaskType tasktype)
        {
            return Count(e => e.config.peep.tasktypes != null && e.config.peep.tasktypes.Contains(tasktype));
        }

        private static bool IsHotelGuest(PeepType type)
        {
            return type == PeepType.HotelGuestTourist || type == PeepType.HotelGuestBusiness;
        }

        private static bool IsNonLocal(PeepType type)
        {
            return type == PeepType.Visitor || IsHotelGuest(type);
        }

        private static bool IsLocal(PeepType type)
        {
            // NotYetComputed peeps are neither local nor non-local, so locals plus non-locals can
            // be less than GetCountTotal.
            return type != PeepType.NotYetComputed && !IsNonLocal(type);
        }

        private int Count(System.Predicate<Entity> test)
        {
            int count = 0;
            foreach (var id in _cellof.Keys)
            {
                Entity e = Game.ctx.entityman.Find(id);
                // Ids whose entity is gone or has no peep component are skipped, so these counts
                // can be lower than _cellof.Count.
                if (e != null && e.components.peep != null && test(e))
                {
                    count++;
                }
            }
            return count;
        }

        #endregion

        #region save/load

        public void OnBeforeSave()
        {
        }

        // peeps come back from the save with their placement; put them back on the map
        public void OnAfterLoad()
        {
            // After Clear the map is empty, so each peep re-added below fires OnPeepCountChange
            // once.
            Clear();
            var grid = _board.grid;
            foreach (var e in Game.ctx.entityman.GetAllEntities())
            {
                if (e.config.placement == null || !e.config.placement.usepeepmap || e.data.placement.invalidpos)
                    continue;
                MovePeep(e, null, grid.WorldPosToGridPosFSnapping(e.data.placement.worldpos));
            }
        }

        #endregion
    }
}
