namespace Game.Session.Board {
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using global::Game.Services;
using global::Game.Services.Settings;
using global::Game.Session.Entities;
using global::Game.Session.Entities.Config;
using global::Game.Session.Entities.Components;
using global::Game.Systems.Events;
using global::Game.Session.Sim;
using global::Game.Util;

public class Heatmaps : SubManager<BoardManager>, ISaveLoadProvider {
	internal BoardManager board;
	List<Heatmap> _heatmaps;
	float[] _temp;
	float[] _mask;
	// Maps that we need to spread within
	List<HeatmapType> _heatmapsToUpdate;

	// The simulated length of a single really-long tick
	public static readonly float updatePeriodGameSeconds = GameClock.SIM_SECONDS_PER_CALENDAR_HOUR / 6f;
	public static readonly int countHeatmaps = Enum.GetValues(typeof(HeatmapType)).Length - 1;

	public void Initialize(BoardManager manager) {
		        board = manager;
		        _heatmaps = new List<Heatmap>(countHeatmaps);
		        for (var i = 0; i < countHeatmaps; i++) {
			            // Create the map
			            var heatmap = new Heatmap();
			            heatmap.Initialize(this, (HeatmapType) i, board.grid.mapcellcount, 0f);
			            _heatmaps.Add(heatmap);
			        }

		        _temp = new float[board.grid.mapcellcount];
		        _mask = new float[board.grid.mapcellcount];
		        _heatmapsToUpdate = new List<HeatmapType>(countHeatmaps);

		        // Listen for entities being added or removed
		        Game.ctx.events.AddListener(GameEventType.EntityAfterCreatedByPlayer, OnCreateDestroy);
		        Game.ctx.events.AddListener(GameEventType.EntityAfterDestroyedByPlayer, OnCreateDestroy);
		        // Initialize the mask after the game sets the initial floor tiles
		        Game.ctx.events.AddListener(GameEventType.GameStartedFinishedLoading, InitializeMask);
		        Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, InitializeMask);
		        Game.ctx.board.grid.onFloorChanged.Add(OnFloorChange);
		        // Make sure we are updated - Note other SubManagers rely on the heatmaps, and they may be called before this
		        Game.ctx.clock.onClockTick.Add(OnClockTick);
		    }

	public void Release() {
		        Game.ctx.clock.onClockTick.Remove(OnClockTick);
		        Game.ctx.board.grid.onFloorChanged.Remove(OnFloorChange);
		        Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, InitializeMask);
		        Game.ctx.events.RemoveListener(GameEventType.GameStartedFinishedLoading, InitializeMask);
		        Game.ctx.events.RemoveListener(GameEventType.EntityAfterDestroyedByPlayer, OnCreateDestroy);
		        Game.ctx.events.RemoveListener(GameEventType.EntityAfterCreatedByPlayer, OnCreateDestroy);

		        _heatmapsToUpdate.Clear();
		        _heatmapsToUpdate = null;
		        _temp = null;
		        _mask = null;
		        _heatmaps.ForEach(map => map.Release());
		        _heatmaps.Clear();
		        _heatmaps = null;
		        board = null;
		    }

	// Handle game time tick
	void OnClockTick(float previousGameSeconds, float currentGameSeconds) {
		        // Prefer to update just one heatmap per frame
		        if (_heatmapsToUpdate.Count > 0) {
			            ActuallyUpdateHeatmap(_heatmapsToUpdate[0]);
			            _heatmapsToUpdate.RemoveAt(0);
			        }
		        // Update at regular intervals
		        var updates = MathUtil.CountIntervals(previousGameSeconds, currentGameSeconds, updatePeriodGameSeconds);
		        for (var i = 0; i < updates; i++) {
			            UpdateAllHeatmaps();
			        }
		        // Copy each heatmap
		        if (Game.ctx.clock.DidDayChangeOnLastFrame()) {
			            DoDailyCopies();
			        }
		    }

	// When entities are created or destroyed, we need to check if they contribute to some heatmaps
	void OnCreateDestroy(GameEvent gev) {
		        if (!gev.pos.HasValue) {
			            Logger.Error("Invalid heatmap game event: " + gev);
			            return;
			        }
		        var grid = Game.ctx.board.grid;
		        var gridcell = grid.FindGridCellOrNull(gev.pos.Value);
		        if (gridcell == null) {
			            Logger.Error("Invalid position for create/destroy event: " + gev.pos.Value);
			            return;
			        }
		        OnGridCellChanged(gridcell);
		    }

	// GridCell changed, so we need to invalidate heatmaps based on the contents of the grid cell
	void OnGridCellChanged(GridCell cell) {
		        var entity = Game.ctx.entityman.Find(cell.unitId);
		        if (entity == null || entity.components.heatmap == null) {
			            return; // This isn't one that affects the heatmap
			        }
		        for (var i = 0; i < countHeatmaps; i++) {
			            var heatmap = GetHeatmap((HeatmapType) i);
			            AddEntityContributionToHeatmap(entity, heatmap);
			            // After placement, we want to refresh the heatmap so the deltas are shown
			            var settings = heatmap.FindSettings();
			            for (int j = 0, jmax = settings.placementrefresh; j < jmax; j++) {
				                _heatmapsToUpdate.Add(heatmap.type);
				            }
			        }
		    }

	// Floor changes affect which cell are masked in our map
	void InitializeMask(GameEvent gev) {
		        for (int i = 0, max = board.grid.mapcellcount; i < max; i++) {
			            if (board.grid.FindGridCell(i).hasFloor) {
				                _mask[i] = 1;
				            } else {
				                _mask[i] = 0;
				            }
			        }
		    }

	// As floors are added / removed, we need to chante the current mask as well
	void OnFloorChange(GridCell cell) {
		        // Mask out any cell that does not have a floor
		        var index = board.grid.GridPosToGridIndex(cell.pos);
		        if (cell.hasFloor) {
			            _mask[index] = 1;
			        } else {
			            _mask[index] = 0;
			        }
		    }

	// Reset all the heatmaps based on config settings and content
	void UpdateAllHeatmaps() {
		        _heatmapsToUpdate.Clear();
		        for (var i = 0; i < countHeatmaps; i++) {
			            _heatmapsToUpdate.Add((HeatmapType) i);
			        }
		    }

	// Get the requested heatmap
	public Heatmap GetHeatmap(HeatmapType type) {
		        return _heatmaps[(int) type];
		    }

	// Update the requested type - think Profitable heatmap, for example
	void ActuallyUpdateHeatmap(HeatmapType type) {
		        var heatmap = GetHeatmap(type);
		        var settings = heatmap.FindSettings();
		        if (settings == null) {
			            Logger.Error("Missing heatmap definition for " + type);
			            return;
			        }
		        switch (settings.update) {
			            case HeatmapSettingsUpdateType.Default:
				                // First, spread from existing map
				                SpreadActivation(heatmap.data.values, settings);
				                // Then add from the entities
				                foreach (var entity in Game.ctx.entityman.GetCachedHeatmapEntitiesUnsafe()) {
					                    AddEntityContributionToHeatmap(entity, heatmap);
					                }
				                break;

			            case HeatmapSettingsUpdateType.Special:
				                DoSpecialHeatmapUpdate(heatmap);
				                break;

			            // NONE means that we do nothing when it comes to the current tick of the heatmap
			            case HeatmapSettingsUpdateType.None:
				                break;

			            default:
				                Logger.Warning("Unknown update type: " + settings.update);
				                break;
			        }

		        if (!settings.spreads) {
			            for (int i = 0, max = board.grid.mapcellcount; i < max; i++) {
				                heatmap.data.values[i] *= _mask[i];
				            }
			        }
		    }

	// Nearest neighbor contributions based on the effect of contributor entities
	void AddEntityContributionToHeatmap(Entity e, Heatmap map) {
		        if (e.components.heatmap != null && e.components.placement != null && e.enabled) {
			            // Normal production
			            var definition = e.config.heatmap.FindProductionByType(map.type);
			            if (definition != null) {
				                var value = definition.value;
				                GridPos source = e.data.placement.gridpos;
				                GridPos s = e.config.placement.size;
				                for (int y = source.y, ymax = source.y + s.y; y < ymax; y++) {
					                    for (int x = source.x, xmax = source.x + s.x; x < xmax; x++) {
						                        // Only update if contribution is higher than current
						                        var pos = new GridPos(x, y);
						                        if (value > map.GetValue(pos)) {
							                            map.SetValue(pos, value);
							                        }
						                    }
					                }
				            }
			            // Special, dynamic per-entity, per-tile computed effects as needed
			            var specials = e.config.heatmap.special;
			            for (int i = 0, imax = specials.Count; i < imax; i++) {
				                var type = specials[i];
				                if (type == map.type) {
					                    DoSpecialEntityUpdate(e, map);
					                }
				            }
			        }
		    }

	// This version assumes no changes will be made to the floor range while this is running
	void SpreadActivation(float[] values, HeatmapSettingsEntry settings) {
		        Grid grid = board.grid;
		        int mapW = grid.mapwidth;
		        // Spreads - lame copy paste, ya, but faster
		        var addx = settings.addx;
		        var addy = settings.addy;
		        var mulx = settings.mulx;
		        var muly = settings.muly;
		        var mulself = settings.mulself;
		        var addself = settings.addself;
		        for (int y = grid.mapbottom + 1, ymax = grid.maptop - 1; y < ymax; y++) {
			            // Add to axis bonus
			            var axis = Math.Max(0f, (y + settings.floorbonusoffset) * settings.floorbonus);
			            for (int x = grid.mapleft + 1, xmax = grid.mapright - 1; x < xmax; x++) {
				                int index = board.grid.GridPosToGridIndex(x, y);
				                var current = values[index] * mulself + addself;
				                var n = values[index - mapW] * muly + addy;
				                var s = values[index + mapW] * muly + addy;
				                current = n > current ? n : current;
				                current = s > current ? s : current;
				                var w = values[index - 1] * mulx + addx;
				                var e = values[index + 1] * mulx + addx;
				                current = w > current ? w : current;
				                current = e > current ? e : current;
				                current += axis; // Add bonus
				                current = current < 0 ? 0 : (current > 1f ? 1f : current);
				                // Over multiple iterations, how quickly does this heatmap spread?
				                var delta = (current - values[index]) / 2f;
				                var final = values[index] + delta;
				                _temp[index] = final;
				            }
			        }
		        // Copy it on over
		        Array.Copy(_temp, values, _temp.Length);
		    }

	void DoDailyCopies() {
		        for (var i = 0; i < countHeatmaps; i++) {
			            var type = (HeatmapType) i;
			            var heatmap = GetHeatmap(type);
			            var settings = heatmap.FindSettings();
			            if (settings.dailycopyto != HeatmapType.DISABLED) {
				                var copyto = GetHeatmap(settings.dailycopyto);
				                copyto.SetFrom(heatmap);
				                heatmap.SetToDefault();
				            }
			        }
		    }

	// Handle a special per-entity, per-tile case for a given heatmap
	void DoSpecialEntityUpdate(Entity e, Heatmap map) {
		        GridPos source = e.data.placement.gridpos;
		        GridPos s = e.config.placement.size;
		        float? special = null;
		        switch (map.type) {
			            case HeatmapType.satisfactionHeatmap:
				                // Based on the satisfaction value
				                special = e.data.unit.satvalue.current;
				                break;

			            case HeatmapType.profitabilityHeatmap:
				                if (e.components.service != null){
					                   special = MathUtil.Clamp(e.components.service.CalculateProfitabilityFraction(), -1f, 1f);
					                }
				                break;
			            case HeatmapType.grimeHeatmap:
				                // Based on the grime value
				                special = -1 * ((float)e.data.unit.grime);
				                break;

			            case HeatmapType.trashHeatmap:
				                if (e.components.collector) {
					                   var fractionOcc = e.components.collector.fractionOccupied;
					                   special = (fractionOcc < 0.5) ? 0 : -1 * fractionOcc * 2;
					                }
				                break;
			            case HeatmapType.hotelCleanHeatmap:
				                if (e.config.hotelroom != null) {
					                   var dirty = Game.ctx.sim.hotel.IsRoomDirty(e);
					                   special = 0.7f * (dirty ? -1 : 1);
					                }
				                break;
			            case HeatmapType.hotelOccHeatmap:
				                if (e.config.hotelroom != null) {
					                   var reservation = Game.ctx.sim.hotel.GetRoomReservationUnsafe(e);
					                   var occupied = (reservation != null) && reservation.IsReservedOnDay(Game.ctx.clock.currentDayNumber);
					                   special = 0.7f * (occupied ? 1 : 0);
					                }
				                break;
			        }
		        if (special.HasValue) {
			            var value = special.Value;
			            for (int y = source.y, ymax = source.y + s.y; y < ymax; y++) {
				                for (int x = source.x, xmax = source.x + s.x; x < xmax; x++) {
					                    map.SetValue(new GridPos(x, y), value);
					                }
				            }
			        }
		    }

	void DoSpecialHeatmapUpdate(Heatmap map) {
		        var type = map.type;
		        switch (type) {
			            // Handle aesthetics, which combines prettinessHeatmap and uglinessHeatmap
			            case HeatmapType.aestheticsHeatmap:
				                var ugly = GetHeatmap(HeatmapType.uglinessHeatmap);
				                var pretty = GetHeatmap(HeatmapType.prettinessHeatmap);
				                map.SetToDefault();
				                map.AddFrom(pretty, 1f);
				                map.AddFrom(ugly, -1f);
				                break;
			        }
		    }
	
	public Hashtable Save() {
		        var datas = new ArrayList(_heatmaps.Select(map => Game.serv.serializer.Serialize(map.data, false)).ToList());
		        return new Hashtable { {  "data",  datas } };
		    }
	         
	public  void Load(Hashtable data) {
		        if (!data.ContainsKey("data")) {
			            return;
			        }
		        var list = data["data"] as ArrayList;
		        if (list == null) {
			            return;
			        }
		        foreach (var entry in list) {
			            var loadedData = (HeatmapData) Game.serv.serializer.Deserialize(entry, typeof(HeatmapData));
			            var heatmap = GetHeatmap(loadedData.type);
			            if (heatmap != null) {
				                heatmap.data = loadedData;
				            }
			        }
		    }
	
}
}
