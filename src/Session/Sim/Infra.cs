/*
 * Builds and maintains the pipe overlay drawn over the board, and tallies utility supply and
 * demand. InfraDisplay records which callers ("showers") want the overlay and which utility types
 * each wants, plus a list of overrides whose newest entry replaces those per-caller choices. Every
 * visibility change ends in SetOverlayDisplay or SetPipeDisplay, which toggle pooled pipe objects
 * and move closet buildings forward. Pipes are built from the board's ranges and connectors and
 * colored by whether their range is infrastructure-active and whether InfraStats reports any
 * supply. InfraStats sums what built closets provide, then grants each unit its full demand or
 * nothing, starting with units closest to grid row zero.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using MideTra.Utils;

using Game.Session.Board;
using Game.Util;
using Game.Services.Settings;
using Game.Session.Entities;
using Game.Entities.Config;




namespace Game.Session.Sim
{
	/// <summary>
	/// Pairs a utility range type with an amount; TryClaimUtility reads each entry of a unit's
	/// needed utilities as one of these.
	/// </summary>
	[DebuggerDisplay("Utility: {type} => {value}")]
	public struct UtilityValuePair : IEquatable<UtilityValuePair>
	{
		public RangeType type;
		public float value;

		public bool Equals(UtilityValuePair other)
		{
			// Exact float comparison, so values 1.0 and 1.0000001 count as different pairs.
			return other.type == type && other.value == value;
		}

		public override bool Equals(System.Object obj)
		{
			if (obj == null || !(obj is UtilityValuePair)) 
				return false;
			UtilityValuePair valuePair = (UtilityValuePair)obj;
			return Equals(valuePair);
		}

		public override int GetHashCode()
		{
			// Shift binds tighter than XOR; for a type whose integer value is 3 and value 1.5 this
			// gives 768 ^ 96 ^ 1 = 865.
			return (int)type << 8 ^ (int)(value * 64.0f) ^ (int)value;
		}
	}

	public static class UtilityValuePairExtensionMethods
	{
		/// <summary>
		/// Only the type is compared; returns the first match, or -1 when no entry has that type.
		/// </summary>
		public static int IndexOfUtilityValuePair(this List<UtilityValuePair> list, RangeType type)
		{
			for (int i = 0, count = list.Count; i < count; i++)
			{
				if (list[i].type == type)
					return i;
			}

			return -1;
		}
	}

	// This class manages the display of infrastructure overlays.
	public class InfraDisplay
	{
		/// <summary>
		/// No-op defaults let SetPipeOverride and ClearPipeOverride invoke these without a null
		/// check until Release nulls them.
		/// </summary>
		private System.Action _setoverridecallback = () => {};
		private System.Action _clearoverridecallback = () => {};

		/// <summary>
		/// Keyed by prefab name, so pipe definitions that share a prefab also share one pool.
		/// </summary>
		private Dictionary<string, ObjectPoolResettable<UnityEngine.GameObject>> _pipepools;
		/// <summary>
		/// Live pipe objects for each type; showing or hiding a type just activates or deactivates
		/// this list.
		/// </summary>
		private Dictionary<RangeType, List<UnityEngine.GameObject>> _pipetypes;
		/// <summary>
		/// For each type, the callers currently asking to see it; each EnablePipe call adds one
		/// entry and each DisablePipe call removes one.
		/// </summary>
		private Dictionary<RangeType, List<object>> _pipeshowers;
		private UnityEngine.GameObject _pipelayer;
		private UnityEngine.GameObject _bg;
		private RangeTracker _ranges;
		private Grid _grid;
		private List<PipeOverride> _overrides;
		/// <summary>
		/// Overlay callers; ShowOverlay does not check for duplicates, and each HideOverlay removes
		/// only one occurrence.
		/// </summary>
		private List<object> _showers;

		// center line thickness as a percentage
		private const float PENSIZE = 5f;
		/// <summary>
		/// Reused per pipe so that assigning vertex colors needs no new array each time.
		/// </summary>
		private UnityEngine.Color[] tmp_colors = new UnityEngine.Color[4];

		public bool ShowingPipe(RangeType pipeType, object shower)
		{
			// Indexes the dictionary directly, so a type outside the six keys built in Initialize
			// throws KeyNotFoundException.
			return _pipeshowers[pipeType].Contains(shower);
		}
	
		private bool _hasoverride { get { return _overrides.Count > 0; } }

		public bool ShowingOverlay(object shower) { return _showers.Contains(shower); }
		/// <summary>
		/// The overlay stays visible while any caller or any override remains.
		/// </summary>
		public bool showing { get { return _showers.Count > 0 || _hasoverride; } }
		
		public bool ShowingAllPipes(object shower)
		{
			return
			(
				ShowingPipe(RangeType.UtilPower, shower) &&
				ShowingPipe(RangeType.UtilPhone, shower) &&
				ShowingPipe(RangeType.UtilCable, shower) &&
				ShowingPipe(RangeType.UtilWater, shower) &&
				ShowingPipe(RangeType.UtilGas, shower) &&
				ShowingPipe(RangeType.UtilHVAC, shower)
			);
		}

		/// <summary>
		/// Any override suppresses the per-caller choices completely: if a caller enabled power and
		/// an override names only water, power is hidden and water is shown.
		/// </summary>
		public bool PipeHasShowersOrIsOverride(RangeType pipetype)
		{
			// if there's at least one shower OR ( we have an override && that override is pipetype)
			bool normal = !_hasoverride && _pipeshowers[pipetype].Count > 0;
			bool overridden = _hasoverride && _overrides.Last()._pipeoverrides.Contains(pipetype);
			return (normal || overridden);
		}

		/// <summary>
		/// The factory loads and instantiates the prefab on demand; the second delegate deactivates
		/// an object.
		/// </summary>
		private ObjectPoolResettable<UnityEngine.GameObject> MakePipePool(string prefabname)
		{
			var pool = new ObjectPoolResettable<UnityEngine.GameObject>();
			pool.Initialize(
				() => UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(prefabname)) as UnityEngine.GameObject,
				(obj) => obj.SetActive(false)
			);
			return pool;
		}

		public void Initialize()
		{
			_pipepools = new Dictionary<string, ObjectPoolResettable<UnityEngine.GameObject>>();
			// One pool per pipe definition; a prefab name that repeats replaces the pool made
			// earlier for it.
			foreach (var def in Game.serv.globals.settings.infra.pipes)
			{
				_pipepools[def.prefabname] = MakePipePool(def.prefabname);
			}
			_ranges = Game.ctx.board.ranges;
			_grid = Game.ctx.board.grid;
			_showers = new List<object>();
			// RemovePipes looks up the configured pipe types in this dictionary, so every
			// configured type must be one of these six keys.
			_pipetypes = new Dictionary<RangeType, List<UnityEngine.GameObject>>(new RangeTypeComparer())
			{
				{RangeType.UtilCable, new List<UnityEngine.GameObject>()},
				{RangeType.UtilGas, new List<UnityEngine.GameObject>()},
				{RangeType.UtilPhone, new List<UnityEngine.GameObject>()},
				{RangeType.UtilPower, new List<UnityEngine.GameObject>()},
				{RangeType.UtilWater, new List<UnityEngine.GameObject>()},
				{RangeType.UtilHVAC, new List<UnityEngine.GameObject>()},
			};

			_pipeshowers = new Dictionary<RangeType, List<object>>(new RangeTypeComparer())
			{
				{RangeType.UtilCable, new List<object>()},
				{RangeType.UtilGas, new List<object>()},
				{RangeType.UtilPhone, new List<object>()},
				{RangeType.UtilPower, new List<object>()},
				{RangeType.UtilWater, new List<object>()},
				{RangeType.UtilHVAC, new List<object>()},
			};

			_overrides = new List<PipeOverride>();

			// The layer and the dictionaries must exist before GenerateAllPipes parents objects to
			// the layer and records them, and _bg must exist before SetOverlayDisplay activates
			// it.
			_pipelayer = new UnityEngine.GameObject("Pipe Layer");
			GenerateAllPipes();
			
			// Starts hidden; freshly generated pipes of types nobody has asked for are already
			// inactive.
			SetOverlayDisplay(false);
		}

		/// <summary>
		/// Pipes go back to their pools before the pools themselves are released.
		/// </summary>
		public void Release()
		{
			RemoveAllPipes();

			UnityEngine.Object.Destroy(_pipelayer);
			_pipelayer = null;
			_pipetypes = null;
			_grid = null;
			_ranges = null;
			foreach (var pool in _pipepools.Values)
				pool.Release();
			_pipepools = null;
			_showers = null;
			_pipeshowers = null;
			_setoverridecallback = null;
			_clearoverridecallback = null;
		}

		public void ShowOverlay(object shower)
		{
			_showers.Add(shower);
			SetOverlayDisplay(true);
		}

		public void ShowOverlayAndAllPipes(object shower)
		{
			_showers.Add(shower);
			SetOverlayDisplay(true);
			// The caller is recorded in _showers first, so the overlay is already up when its
			// pipes switch on.
			EnableAllPipes(shower);
		}

		public void HideOverlay(object shower)
		{
			_showers.Remove(shower);
			if (!showing)
			{
				SetOverlayDisplay(false);
			}
		}

		public void HideOverlayAndAllPipes(object shower)
		{
			// Pipes are dropped while the caller is still listed, and showing is checked only
			// after it has been removed.
			DisableAllPipes(shower);
			_showers.Remove(shower);
			if (!showing)
			{
				SetOverlayDisplay(false);
			}
		}


		public void ToggleOverlay(object shower)
		{
			if (_showers.Contains(shower))
				HideOverlay(shower);
			else
				ShowOverlay(shower);
		}
		
		public void ToggleOverlayAndAllPipes(object shower)
		{
			if (_showers.Contains(shower))
				HideOverlayAndAllPipes(shower);
			else
				ShowOverlayAndAllPipes(shower);
		}

		public void EnablePipe(RangeType pipetype, object shower)
		{
			// The pipes switch on only when no override is active; with an override the caller is
			// recorded but only the override decides visibility.
			_pipeshowers[pipetype].Add(shower);
			if (PipeHasShowersOrIsOverride(pipetype))
				SetPipeDisplay(true, pipetype);			
		}

		public void EnableAllPipes(object shower)
		{
			// Skips types this caller already shows, so calling this twice does not add duplicate
			// entries.
			foreach (var pipetype in _pipeshowers.Keys.ToArray())
			{
				if (!ShowingPipe(pipetype, shower))
					EnablePipe(pipetype, shower);
			}
		}

		public void DisablePipe(RangeType pipetype, object shower)
		{
			// Pipes hide only when no other caller still wants this type and no override names it.
			_pipeshowers[pipetype].Remove(shower);
			if (!PipeHasShowersOrIsOverride(pipetype))
			{
				SetPipeDisplay(false, pipetype);
			}
		}

		public void DisableAllPipes(object shower)
		{
			foreach (var pipetype in _pipeshowers.Keys.ToArray())
			{
				if (ShowingPipe(pipetype, shower))
					DisablePipe(pipetype, shower);
			}
		}

		public void TogglePipe(RangeType pipeType, object shower)
		{
			if (ShowingPipe(pipeType, shower))
				DisablePipe(pipeType, shower);
			else
				EnablePipe(pipeType, shower);
		}
		
		public void ToggleAllPipes(object shower)
		{
			if (ShowingAllPipes(shower))
				DisableAllPipes(shower);
			else
				EnableAllPipes(shower);
		}
		
		public void SetPipeOverride(object overrider, params RangeType[] pipetypes)
		{
			// Overrides are appended, and PipeHasShowersOrIsOverride reads only the last one, so
			// the newest override wins.
			_overrides.Add(new PipeOverride { _overrider = overrider, _pipeoverrides = pipetypes });
			SetOverlayDisplay(true);
			_setoverridecallback();
		}
		
		public void ClearPipeOverride(object overrider)
		{
			// Removes every override this object added; earlier overrides from other objects
			// become current again.
			_overrides.RemoveAll((PipeOverride pipeoverride) => pipeoverride._overrider == overrider);
			// Redraws from the remaining state, hiding everything if no caller and no override is
			// left.
			SetOverlayDisplay(showing);
			if (!_hasoverride)
				_clearoverridecallback();
		}

		public void RegisterSetOverrideCallback(Action callback)
		{
			// Multicast: each registration adds one more invocation, and deregistering removes
			// one.
			_setoverridecallback += callback;
		}

		public void DeregisterSetOverrideCallback(Action callback)
		{
			_setoverridecallback -= callback;
		}

		public void RegisterClearOverrideCallback(Action callback)
		{
			_clearoverridecallback += callback;
		}

		public void DeregisterClearOverrideCallback(Action callback)
		{
			_clearoverridecallback -= callback;
		}

		/// <summary>
		/// Hiding turns off every pipe type; showing asks each type whether a caller or override
		/// wants it.
		/// </summary>
		private void SetOverlayDisplay(bool showpipes)
		{
			if (!showpipes)
			{
				SetAllPipesDisplay(false);
			}
			else
			{
				foreach (var pipetype in _pipetypes.Keys.ToArray())
				{
					SetPipeDisplay(PipeHasShowersOrIsOverride(pipetype), pipetype);
				}
			}

			// The background follows the overlay as a whole, not any single pipe type.
			_bg.SetActive(showpipes);
		}

		private void SetPipeDisplay(bool showpipes, RangeType pipeType)
		{
			// The object list must have been generated already; this only toggles existing
			// objects.
			var list = _pipetypes[pipeType];
			for (int i = 0, count = list.Count; i < count; i++)
			{
				list[i].SetActive(showpipes);
			}

			// push all infra buildings providing this utility to the front if we are showing their pipes
			var buildings = Game.ctx.entityman.GetAllEntities().Where((Entity entity) => entity.components.closet != null);
			// Only entities with a closet that provides this type are pushed; each stays in front
			// if any type it provides is still wanted, even when this type is being hidden.
			foreach (var building in buildings.Where((Entity entity) => entity.components.closet.ProvidesUtilityOfType(pipeType)))
			{
				var show = showpipes;
				foreach (var pair in building.components.closet.config.provides)
				{
					// keep the building in front if any of the utility types it provides is being shown
					if (PipeHasShowersOrIsOverride(pair.type))
						show = true;
				}

				building.components.closet.PushToFront(show);
			}
		}

		private void SetAllPipesDisplay(bool showpipes)
		{
			foreach (var t in InfrastructureManager.ALL_PIPE_TYPES)
				SetPipeDisplay(showpipes, t);
		}

		// delete and re-generate pipes of one type
		// NOTE: this should NOT be called from within an entity plan since it may cause/it could be a re-entrancy issue
		// use sim.AddRunnerRequest() for this instead.
		internal void RegeneratePipes(RangeType type)
		{
			// Freed objects return to the pool, and GeneratePipes then allocates from it again.
			RemovePipes(type);
			GeneratePipes(type);
		}

		// LEGACY delete and re-generate all pipes
		// NOTE: this should NOT be called from within an entity plan since it may cause/it could be a re-entrancy issue
		// use sim.AddRunnerRequest() for this instead.
		internal void RegenerateAllPipes()
		{
			// Removal is driven by the configured pipe list, matching what GenerateAllPipes
			// recreates.
			var pipedefs = Game.serv.globals.settings.infra.pipes;

			foreach (var def in pipedefs)
			{
				RemovePipes(def.type);
			}

			GenerateAllPipes();
		}	

		// Instantiate pipes
		private void GenerateAllPipes()
		{
			var infra = Game.serv.globals.settings.infra;
			// The background is created only once and survives RegenerateAllPipes; RemoveAllPipes
			// is what destroys it.
			if (_bg == null)
			{
				_bg = GenerateBackground(infra.overlayprefab);
				_bg.transform.SetParent(_pipelayer.transform);
			}

			var pipedata = Game.serv.globals.settings.infra.pipes;
			foreach (var pipedatum in pipedata)
			{
				GeneratePipes(pipedatum.type);
			}
		}

		// Instantiate pipes of one specific type for the entire board
		private void GeneratePipes(RangeType type)
		{
			var hasSupply = false;


		    // Before the sim's infrastructure exists, every pipe is colored as unsupplied.
		    if (Game.ctx.sim.infra != null)
		    {
		        hasSupply = Game.ctx.sim.infra.stats.alldata[type].available > 0;
		    }

			// Each new pipe starts active or inactive to match the current caller and override
			// state.
			var show = PipeHasShowersOrIsOverride(type);
			var def = Game.serv.globals.settings.infra.FindPipeDef(type);
			var floors = _ranges.GetAllFloorsUnsafe();

			for (int i = 0, count = floors.Count; i < count; i++)
			{
				var ranges = floors[i].GetRangesUnsafe(type);
				for (int j = 0, count2 = ranges.Count; j < count2; j++)
				{
					// Generate range
					GeneratePipeForRange(def, ranges[j], hasSupply, show);

					// Generate nodes
					var nodes = ranges[j].nodes;
					for (int k = 0, count3 = nodes.Count; k < count3; k++)
					{
						var connectors = nodes[k].connectors;

						for (int g = 0, count4 = connectors.Count; g < count4; g++)
						{
							GeneratePipeForConnector(def, connectors[g], hasSupply, show);
						}
					}
				}
			}
		}

		// range is a x-y range,
		private void GeneratePipeForRange(InfraPipeDefinition def, Range range, bool hassupply, bool show)
		{
			// Both ends of a range lie on row y, so the result is a horizontal strip.
			var start = _grid.GridPosToWorldPos(new GridPos(range.left, range.y));
			var end = _grid.GridPosToWorldPos(new GridPos(range.right, range.y));
			// Extends PENSIZE past each end: start.x 100, end.x 140, dx 0 gives x 95 and width 50,
			// at PENSIZE height.
			var rect = new UnityEngine.Rect(start.x + def.dx - PENSIZE, start.y + def.dy, end.x - start.x + PENSIZE * 2, PENSIZE);

			GeneratePipe(def, rect, range.infraactive, hassupply, show);
		}

		// connector is a vertical link between two ranges
		private void GeneratePipeForConnector(InfraPipeDefinition def, RangeConnector conn, bool hassupply, bool show)
		{
			var upper = _grid.GridPosToWorldPos(conn.upper.pos);
			var lower = _grid.GridPosToWorldPos(conn.lower.pos);
			// The lower node's range supplies the connected flag when it sits at or above
			// PIPE_FLOOR; otherwise the upper node's range does.
			var range = conn.lower.pos.y >= InfrastructureManager.PIPE_FLOOR ? conn.lower.range : conn.upper.range;
			// Width is PENSIZE and height spans from the lower node up to the upper node.
			var rect = new UnityEngine.Rect(lower.x + def.dx, lower.y + def.dy, PENSIZE, upper.y - lower.y);
			
			GeneratePipe(def, rect, range.infraactive, hassupply, show);
		}

		private UnityEngine.Color[] SetTmpColors(UnityEngine.Color c)
		{
			for (int i = 0, count = tmp_colors.Length; i < count; i++)
			{
				tmp_colors[i] = c;
			}
			return tmp_colors;
		}

		private UnityEngine.GameObject GenerateBackground(string prefabname)
		{
			var prefab = UnityEngine.Resources.Load(prefabname);
			var newobj = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
			BackdropManager.ResizeGameObjectToMatchRect(newobj, BoardManager.GenerateBackdropBounds());
			newobj.SetActive(false);
			return newobj;
		}

		private void GeneratePipe(InfraPipeDefinition def, UnityEngine.Rect size, bool connected, bool hasSupply, bool show)
		{

			// Assumes a pool exists for this prefab name; Initialize made one for each configured
			// pipe definition.
			var objectpool = DictionaryUtil.FindOrNull(_pipepools, def.prefabname);
			var newobj = objectpool.Allocate();

			// Horizontal strips are PENSIZE (5) high, so a height above 15 marks a connector.
			bool vertical = size.height > 15;

			UnityEngine.Vector3 pos;
			UnityEngine.Vector3 scale;

			if (vertical)
			{
				// Thicker pipes are widened and shifted back to stay centered: thickness 3 gives
				// margin 5 and width 5 * 3 = 15.
				var margin = (def.thickness - 1) * (PENSIZE / 2);
				pos = new UnityEngine.Vector3(size.center.x - margin, size.center.y - margin, AnimationEntry.FindDepth(AnimationLayer.Pipes));
				scale = new UnityEngine.Vector3(size.width * def.thickness, size.height, 1);
			}
			else
			{
				pos = new UnityEngine.Vector3(size.center.x, size.center.y, AnimationEntry.FindDepth(AnimationLayer.Pipes));
				scale = new UnityEngine.Vector3(size.width, size.height * def.thickness, 1);
			}

			newobj.transform.position = pos;
			newobj.transform.localScale = scale;
			newobj.transform.SetParent(_pipelayer.transform);

			// Red means supplied and connected, green marks vertical pipes, and blue is always 1.
			var color = new UnityEngine.Color(hasSupply && connected ? (float)1.0 : (float)0.0, vertical ? 1f : 0f, 1);
			newobj.GetComponent<PipeContext>().infraconnected = connected;
			newobj.GetComponent<MeshFilter>().mesh.colors = SetTmpColors(color);
			newobj.SetActive(show);
			// Recorded under its type so SetPipeDisplay and RemovePipes can find it later.
			DictionaryUtil.Add(_pipetypes, def.type, newobj);
		}

		private void RemoveAllPipes()
		{
			var allkeys = new List<RangeType>(_pipetypes.Keys);
			foreach (var key in allkeys)
			{
				RemovePipes(key);
			}

			// Detached from the pipe layer before destruction.
			_bg.transform.SetParent(null);
			UnityEngine.Object.Destroy(_bg);
			_bg = null;
		}
		private void RemovePipes(RangeType type)
		{
			var def = Game.serv.globals.settings.infra.FindPipeDef(type);
			var objectpool = DictionaryUtil.FindOrNull(_pipepools, def.prefabname);
			var list = DictionaryUtil.FindOrNull(_pipetypes, type);
			
			// Each object goes back to its own type's pool; the list is cleared afterwards so no
			// object is freed twice.
			for (int i = 0, count = list.Count; i < count; i++)
			{
				var obj = list[i];
				objectpool.Free(obj);
			}

			list.Clear();
		}

		/// <summary>
		/// One override entry, holding the object that set it and the pipe types it forces on.
		/// </summary>
		private class PipeOverride
		{
			// which object registered the OVERRIDE?
			// at the moment, workbench is the sole user of overrides
			public object _overrider;
			
			// which pipes are being overridden
			// uses the LAST ADDED as the current state!
			public RangeType[] _pipeoverrides = new RangeType[0];
		}

	}

	/// <summary>
	/// Per-type totals: available is what built closets provide, needed is the demand of all units,
	/// claimed is the share actually granted.
	/// </summary>
	public class InfraStats
	{
		public class Data
		{
			public RangeType type;
			public float available;
			public float needed;
			public float claimed;

			public Data(RangeType type)
			{
				this.type = type;
				Reset();
			}

			public void Reset()
			{
				// Also used by the constructor, so a new Data starts with all three totals at
				// zero.
				this.available = this.needed = this.claimed = 0;
			}
		}

		public Dictionary<RangeType, Data> alldata;

		public InfraStats()
		{
			
		}

		public void Initialize()
		{
			// One entry per pipe type, so lookups by those types never miss.
			alldata = new Dictionary<RangeType, Data>(new RangeTypeComparer());
			foreach (RangeType type in InfrastructureManager.ALL_PIPE_TYPES)
				alldata.Add(type, new Data(type));
		}

		public void Release()
		{
			alldata.Clear();
			alldata = null;
		}

		public float GetAvailable(RangeType type)
		{
			return alldata[type].available;
		}

		public float GetNeeded(RangeType type)
		{
			return alldata[type].needed;
		}

		public float GetClaimed(RangeType type)
		{
			return alldata[type].claimed;
		}

		/// <summary>
		/// Any change to supply requires redistributing claims, which is why this ends by
		/// recomputing them.
		/// </summary>
		public void RecomputeAvailable()
		{
			// reset available
			foreach (var stat in alldata.Values)
			{
				stat.available = 0;
			}

			// recompute available
			foreach (Entity entity in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
			{
				if (entity.config.closet != null && entity.config.closet.provides != null)
				{
					// Closets still waiting to be built contribute nothing.
					if (!entity.components.placement.NeedsToBeBuilt())
					{
						foreach (var data in entity.config.closet.provides)
						{
							var value = data.ComputeProvides(entity);
							alldata[data.type].available += value;
						}
					}
				}
			}

			RecomputeNeededAndClaimed();
		}

		/// <summary>
		/// Static buffer shared by every instance and cleared after each use.
		/// </summary>
		private static List<Entity> tmp_entities = new List<Entity>(1024);
		// recompute needed and claimed
		public void RecomputeNeededAndClaimed()
		{
			// Units are sorted so that lower units claim first when supply is short.
			tmp_entities = FindUnitsSortedByDistanceFromGround(tmp_entities);
			RecomputeNeededAndClaimed(tmp_entities);
			tmp_entities.Clear();
		}

		private void RecomputeNeededAndClaimed(List<Entity> list)
		{
			// reset needed/claimed
			foreach (var stat in alldata.Values)
			{
				stat.needed = 0;
				stat.claimed = 0;
			}
			
			foreach(Entity entity in list)
			{
				// Each unit's claims are cleared first, so TryClaimUnclaimedUtilities tries every
				// need afresh.
				entity.components.unit.ResetClaimedUtilities();
				TryClaimUnclaimedUtilities(entity);
			}
		}

		// try claim all utilities a unit has
		public void TryClaimUnclaimedUtilities(Entity entity)
		{
			foreach (var need in entity.config.unit.needutilities)
			{
				var currentlyclaimed = entity.components.unit.GetUtilityClaimed(need.type);
				// Needs already granted are skipped; called outside a full recompute, only the
				// ungranted needs add to needed again.
				if (currentlyclaimed == 0)
				{
					var claimed = TryClaimUtility(entity, need);
					entity.components.unit.SetUtilityClaimed(need.type, claimed);
				}
			}
		}

		// Try to claim utility for a single unit
		// returns the amount of utility that was claimed.
		private float TryClaimUtility(Entity entity, UtilityValuePair entry)
		{
			// Demand counts toward needed even when the unit is unbuilt, unconnected or refused.
			var stat = alldata[entry.type];
			var demand = entry.value;

			// increment demand
			stat.needed += demand;

			if (entity.components.placement.NeedsToBeBuilt())
			{
				return 0;
			}
			else
			{
				// make sure it is actually connected.
				if (!entity.components.unit.IsConnectedToUtilities(entry.type))
				{
					return 0;
				}

				// see if it is available
				var slack = stat.available - stat.claimed;
				// All or nothing: available 10, claimed 7, demand 4 gives slack 3, so nothing is
				// claimed and claimed stays at 7.
				if (slack >= demand)
				{
					// this is a CLAIM
					stat.claimed += demand;
					return demand;
				}
				else
				{
					// NO utilities, hence no claim
					return 0;
				}
			}
		}

		// this is used to claim utilities properly
		private List<Entity> FindUnitsSortedByDistanceFromGround(List<Entity> list)
		{
			// The buffer passed in is reused and emptied first.
			list.Clear();
			
			foreach(Entity entity in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
			{
				// Units with no needs list are left out and never claim.
				if (entity.config.unit.needutilities != null)
					list.Add(entity);
			}

			// List.Sort is not stable, so units at equal distance have no fixed order between
			// them.
			list.Sort(DistanceFromGroundComparison);
			return list;
		}

		private int DistanceFromGroundComparison(Entity a, Entity b)
		{
			// Ordered by absolute row: a unit at row 0 comes before one at row -2, since 0 - 2 is
			// negative.
			var ay = a.data.placement.gridpos.y;
			var by = b.data.placement.gridpos.y;
			// Otherwise, go by y coordinate,
			// if the y coordinate is 0, that should come first
			return Math.Abs(ay) - Math.Abs(by);
		}
	}
}
