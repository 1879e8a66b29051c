/*
 * Tenants moving in and out. Empty spaces advertise for a kind of tenant (an advert entry of the
 * move-ins settings); each hour an advert may get a new candidate, a unit template tagged with the
 * entry id. Moving a candidate in replaces the empty space with the tenant's unit, paying its cost.
 * Services move in through a placement mode. Moving out (deleted, evicted, left unhappy) removes
 * the unit, may leave trash for the support staff, and is recorded in the move-out stats.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Input;
using Game.Systems.Events;
using MideTra.Math;

namespace Game.Session.Sim
{
    /// <summary>
    /// Advert statuses keyed by advert entry id; together with stats, this is all the state that is
    /// saved.
    /// </summary>
    public class MoveInsManagerData
    {
        public Dictionary<string, MoveInsEntryStatus> statuses = new Dictionary<string, MoveInsEntryStatus>();
    }

    public class MoveInsManager : SubManager<SimManager>, ISaveLoadProvider
    {
        /// <summary>
        /// The hourly roll stops adding candidates at this count; StartAdvertising adds its first
        /// candidate without checking it.
        /// </summary>
        public static readonly int MAX_CANDIDATES = 3;
        /// <summary>
        /// With chance 0.5, a running advert below the cap gains one candidate about every two
        /// hours on average.
        /// </summary>
        public static readonly float CANDIDATE_CHANCE_PER_HOUR = 0.5f;
        /// <summary>
        /// Passed as the time of each trash collection task.
        /// </summary>
        public static readonly float TRASH_HOURS = 1f;

        public MoveInOutStats stats { get; private set; }

        private MoveInsManagerData _data;
        private SimManager _manager;

        private List<MoveInsDefinition> defs { get { return Game.serv.globals.settings.economy.moveins; } }

        public void Initialize(SimManager manager)
        {
            _manager = manager;
            _data = new MoveInsManagerData();
            stats = new MoveInOutStats();
        }

        public void Release()
        {
            _data = null;
            stats = null;
            _manager = null;
        }

        /// <summary>
        /// Every random draw here, including candidate picks and names, comes from this one named
        /// stream.
        /// </summary>
        private IRandom GetRng() { return _manager.player.GetRng("moveins"); }

        #region adverts

        public MoveInsDefinition FindDefByEntryId(string entryid)
        {
            // Linear search: the first definition that contains the entry id wins.
            foreach (var def in defs)
            {
                if (FindEntry(def, entryid) != null)
                    return def;
            }
            return null;
        }

        public MoveInsEntry FindEntry(MoveInsDefinition def, string entryid)
        {
            return def != null ? def.entries.Find(entry => entry.id == entryid) : null;
        }

        // never null: an advert that never ran reads as not advertising
        public MoveInsEntryStatus FindSavedStatus(string entryid)
        {
            MoveInsEntryStatus status;
            if (entryid != null && _data.statuses.TryGetValue(entryid, out status))
                return status;
            // The fallback object is not stored, so changes made to it are lost.
            return new MoveInsEntryStatus();
        }

        public void StartAdvertising(Entity e, string entryid)
        {
            // Replaces any existing status for this entry, which drops its candidates and resets
            // its start time.
            var status = new MoveInsEntryStatus { advertising = true, started = Game.ctx.clock.elapsedSimSeconds };
            _data.statuses[entryid] = status;
            // The first candidate arrives at once, with no chance roll, unless no template carries
            // the entry id.
            AddCandidate(entryid, status);
        }

        // Sends away the current candidates; the advert keeps running
        public void DeclineAllCandidates(Entity e, string entryid)
        {
            // For an entry with no saved status, this clears a throwaway list.
            FindSavedStatus(entryid).candidates.Clear();
            if (Game.ctx.hud.tenantsdialog.showing)
                Game.ctx.hud.tenantsdialog.Hide();
        }

        public void OnReturnToAds(Entity e)
        {
            Game.ctx.hud.tenantsdialog.Hide();
            if (e != null)
                Game.ctx.hud.addialog.Show(e);
        }

        internal void DoHourlyUpdate()
        {
            var rng = GetRng();
            // AddCandidate changes only the status's candidate list and never the dictionary, so
            // this loop over the dictionary stays valid.
            foreach (var pair in _data.statuses)
            {
                var status = pair.Value;
                if (status.advertising && status.candidates.Count < MAX_CANDIDATES && rng.GenerateFloat() < CANDIDATE_CHANCE_PER_HOUR)
                    AddCandidate(pair.Key, status);
            }
            // Move-out records that have expired are removed once an hour.
            stats.records.RemoveAll(rec => rec.IsReadyForExpiration());
        }

        // A random unit template tagged with the entry id, with a fresh tenant name
        private void AddCandidate(string entryid, MoveInsEntryStatus status)
        {
            var units = new List<EntityTemplate>();
            foreach (var template in Game.ctx.entityman.GetAllTemplates())
            {
                if (template.unit != null && template.unit.tags != null && template.unit.tags.Contains(entryid))
                    units.Add(template);
            }
            if (units.Count == 0)
                return;
            var rng = GetRng();
            // The draw is scaled and truncated, so with 3 templates a draw of 0.7 gives 2.1, which
            // picks index 2; the modulo keeps a draw of exactly 1 in range.
            var pick = units[(int)(rng.GenerateFloat() * units.Count) % units.Count];
            var candidate = new UnitInstanceData { template = pick.template };
            candidate.ForceRandomizeName(pick.unit, rng);
            status.candidates.Add(candidate);
        }

        #endregion

        #region moving in

        // The tenant's unit (build cost, a negative delta) for the empty space it would replace
        public Money GetMoveInCost(UnitInstanceData unit, Entity space)
        {
            var template = unit != null ? unit.FindTemplate() : null;
            // With no template or no build cost the move-in is free.
            if (template == null || template.unit == null || template.unit.buildcost == null)
                return Money.zero;
            return new Money(template.unit.buildcost.Evaluate(space));
        }

        public bool CanMoveIn(UnitInstanceData unit, Entity space)
        {
            var template = unit != null ? unit.FindTemplate() : null;
            if (template == null || template.placement == null || space == null || space.config.placement == null)
                return false;
            GridPos size = template.placement.size, room = space.config.placement.size;
            // Only width and height are compared, so a 3x1 unit fits a 4x1 space but not a 2x2
            // one.
            if (size.x > room.x || size.y > room.y)
                return false;
            return _manager.player.CanSpend(GetMoveInCost(unit, space));
        }

        public Entity PerformMoveIn(MoveInsDefinition def, string entryid, UnitInstanceData unit, Entity space)
        {
            if (!CanMoveIn(unit, space))
                return null;
            Money cost = GetMoveInCost(unit, space);
            // The position is read before the space is destroyed so the tenant takes the same grid
            // position.
            GridPos pos = space.data.placement.gridpos;

            Game.ctx.hud.tenantsdialog.Hide();
            // The space goes first so the new unit can take its cells; if creation then fails,
            // null is returned and nothing is charged.
            Game.ctx.board.DestroyEntity(space, false, null);
            Entity placed = Game.ctx.board.CreateEntity(unit.template, pos, true,
                e => { if (e.components.unit != null) e.components.unit.PopulateFromRecipe(unit); });
            if (placed == null)
                return null;

            _manager.player.DoAdd(cost, Reason.BuildCost, placed);
            placed.components.placement.StartBuilding(false);
            if (placed.components.unit != null)
                placed.components.unit.SaveStatsOnMoveIn();

            // the advert is answered
            if (entryid != null)
                _data.statuses.Remove(entryid);

            Game.ctx.events.Send(GameEventType.EntityAfterCreatedByPlayer, placed.id, pos);
            return placed;
        }

        // A service unit is placed by the player like a purchase
        public void StartMovingInService(EntityTemplate template)
        {
            var unit = new UnitInstanceData { template = template.template };
            if (template.unit != null)
                unit.ForceRandomizeName(template.unit, GetRng());
            // Placement and payment happen in the input mode, not here.
            Game.serv.input.Replace(new MoveInUnitInputMode(unit));
        }

        #endregion

        #region moving out

        public void MoveOutAndReplaceWithTrash(Entity e, MoveOutType type)
        {
            if (e == null)
                return;
            float now = Game.ctx.clock.elapsedSimSeconds;
            // The record is made before the entity is destroyed, because it reads from the entity.
            var record = MoveOutUnitRecord.Make(e, now, type);

            bool evicted = type == MoveOutType.Evicted;
            if ((evicted || type == MoveOutType.LeftUnhappy) && e.components.prestige != null)
                e.components.prestige.ApplyMoveOutPenalty(evicted);

            GridPos root = record.pos;
            GridPos size = e.config.placement != null ? e.config.placement.size : new GridPos(1, 1);
            // Evictions count as player-initiated, like deletions; leaving unhappy does not.
            bool playerInitiated = type == MoveOutType.DeletedNoTrash || type == MoveOutType.DeletedWithTrash || evicted;
            Game.ctx.board.DestroyEntity(e, playerInitiated, type.ToString());

            if (type != MoveOutType.DeletedNoTrash)
            {
                // One trash entity is placed per column along row root.y: a 3-wide unit at (10,5)
                // leaves trash at (10,5), (11,5) and (12,5). Placement stops at the first cell
                // where creation fails.
                for (int x = 0; x < size.x; x++)
                {
                    var pos = new GridPos(root.x + x, root.y);
                    var trash = Game.ctx.board.CreateEntity(EntityConstants.TRASH_MOVEOUT, pos, true);
                    if (trash == null)
                        break;
                    record.rubbleIds.Add(trash.id);
                    _manager.support.AddNewTask(SupportTaskType.TaskTrashCollect, trash.id, TRASH_HOURS);
                    Game.ctx.events.Send(GameEventType.TrashAdded, trash.id, pos);
                }
            }

            // Deletions do not update the last move-out time, but they are still recorded below.
            if (type != MoveOutType.DeletedNoTrash && type != MoveOutType.DeletedWithTrash)
                stats.lastMoveOutTime = now;
            // Records of every type are kept until the hourly update finds them ready to expire.
            stats.records.Add(record);
        }

        #endregion

        public Hashtable Save()
        {
            return new Hashtable {
                { "data", Game.serv.serializer.Serialize(_data, false) },
                { "stats", Game.serv.serializer.Serialize(stats, false) },
            };
        }

        public void Load(Hashtable table)
        {
            // Each key is read on its own, so the data and the stats are restored independently.
            SaveLoadUtils.DeserializeSingleKey<MoveInsManagerData>(table, "data", d => { _data = d; });
            SaveLoadUtils.DeserializeSingleKey<MoveInOutStats>(table, "stats", s => { stats = s; });
        }
    }
}
