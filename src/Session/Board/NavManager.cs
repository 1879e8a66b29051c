/*
 * Keeps the Nav ranges in the shared RangeTracker in step with floors and player-placed entities,
 * and runs queued path searches in small batches. Floor changes add supporting cells to Nav ranges
 * or remove cells from them, impassable entities take their footprint out of Nav ranges while they
 * exist, and other path entities add or remove connections between ranges at their path origin.
 * AddSearch takes a NavTask from _pool and queues it, and Update runs up to ten queued tasks per
 * call. Every SearchLink those tasks build comes from linkpool and is freed back to it.
 */
namespace Game.Session.Board {
using System;
using System.Collections.Generic;
using global::Game.Services;
using global::Game.Session.Entities;
using global::Game.Systems.Events;
using global::Game.Session.Entities.Components;
using MideTra.Utils;

public class NavManager : SubManager<BoardManager>, ISaveLoadObserver {
	
	BoardManager _board;
	/// <summary>
	/// Copied from the board manager in Initialize, so this class reads and changes the same
	/// tracker the board holds; Release only drops the reference.
	/// </summary>
	RangeTracker _ranges;
	// Process tasks
	ObjectPool<NavTask> _pool;
	/// <summary>
	/// Tasks run in the order they were added, and each is dequeued once; this class never
	/// re-queues a task.
	/// </summary>
	Queue<NavTask> _pending;
	// Links between nodes
	internal ObjectPool<SearchLink> linkpool;

	public RangeTracker ranges { get { return _ranges; } }

	/// <summary>
	/// The pools must be initialized here before any AddSearch call, and each listener added here
	/// is removed again in Release.
	/// </summary>
	public void Initialize(BoardManager manager) {
		        _board = manager;
		        _ranges = manager.ranges;
		        linkpool = new ObjectPool<SearchLink>();
		        linkpool.Initialize();
		        _pool = new ObjectPool<NavTask>();
		        _pool.Initialize();
		        _pending = new Queue<NavTask>();
		        _board.grid.onFloorChanged.Add(OnFloorChanged);
		        Game.ctx.events.AddListener(GameEventType.EntityAfterCreatedByPlayer, OnAfterEntityCreated);
		        Game.ctx.events.AddListener(GameEventType.EntityBeforeDestroyedByPlayer, OnBeforeEntityDestroyed);
		        Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, OnStartedWithoutLoading);
		    }

	public void Release() {
		        Game.ctx.events.RemoveListener(GameEventType.EntityAfterCreatedByPlayer, OnAfterEntityCreated);
		        Game.ctx.events.RemoveListener(GameEventType.EntityBeforeDestroyedByPlayer, OnBeforeEntityDestroyed);
		        Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, OnStartedWithoutLoading);
		        _board.grid.onFloorChanged.Remove(OnFloorChanged);
		        // These tasks never ran, so no callback has returned them to _pool; Reset frees
		        // their links into manager.linkpool, which is why this happens before
		        // linkpool.Release below.
		        foreach (var task in _pending) {
			            task.Reset();
			        }
		        _pending.Clear();
		        _pending = null;
		        _pool.Release();
		        _pool = null;
		        linkpool.Release();
		        linkpool = null;
		        _ranges = null;
		        _board = null;
		    }

	void OnStartedWithoutLoading(GameEvent gev) {
		        // Gives a new game its first Nav range on floor 0, with bounds passed one column
		        // beyond mapleft and mapright.
		        _ranges.GetFloor(0).AddRange(RangeType.Nav,  0, _board.grid.mapleft - 1, _board.grid.mapright  + 1);
		    }

	/// <summary>
	/// Capping the work at ten tasks limits how much searching one update does; the rest wait for
	/// later calls.
	/// </summary>
	public void Update() {
		        // Do some pending work
		        RunNextPendingJobs(10);
		    }

	/// <summary>
	/// The NavResult handed to callback is the task's own instance, and the task goes back to _pool
	/// as soon as callback returns.
	/// </summary>
	public void AddSearch(GridPos source, GridPos target, int agentid, Action<NavResult> callback) {
		        var task = _pool.Allocate();
		        task.Set(this, source, target, agentid, result =>  {
			            callback(result);
			            _pool.Free(task);
			        });
		        _pending.Enqueue(task);
		    }

	public void RunNextPendingJobs(int max) {
		        // max is only decremented while work remains, so with max 10 and 3 pending, 3
		        // tasks run; with max 0 or less nothing runs.
		        while (_pending.Count > 0 && max-- > 0) {
			            var task = _pending.Dequeue();
			            task.Run();
			        }
		    }

	void OnFloorChanged(GridCell cell) {
		        if (cell.hasFloor) {
			            OnFloorAddedOrUpdated(cell);
			        } else {
			            OnFloorRemoved(cell);
			        }
		    }

	void OnFloorAddedOrUpdated(GridCell cell) {
		        // Make sure supporting floor is part of a nav range
		        if (cell.supporting) {
			            _ranges.EnsureInARange(RangeType.Nav, cell.pos);
			        }
		    }

	void OnFloorRemoved(GridCell cell) {
		        // Cells on row 0 are never taken out of a Nav range here.
		        if (!cell.hasFloor && cell.pos.y != 0) {
			            var range = _ranges.FindRangeThatContains(RangeType.Nav, cell.pos);
			            if (range != null) {
				                // Do we need to remove the entire range?
				                var below = _board.grid.FindGridCellOrNull(cell.pos.Add(0, -1));
				                // The cell stays in its range only if the cell below still has
				                // floor, the range is one cell wide and it has at least one node;
				                // in every other case its position is removed from the Nav range.
				                var isholeinboth = below != null && below.hasFloor && range.width == 1 && range.nodes.Count > 0;
				                if (!isholeinboth) {
					                    // This removes the node and all its edges
					                    _ranges.RemoveFromARange(RangeType.Nav, cell.pos);
					                }
				            }
			        }
		    }

	void UpdatePathBlocking(Entity entity, bool removeFromNav) {
		        if (removeFromNav) {
			            // Impassable entities remove every footprint cell from the Nav ranges when
			            // created and put each one back when destroyed.
			            entity.components.placement.ForEachFootprintPosition(pos => {
				                _ranges.RemoveFromARange(RangeType.Nav, pos);
				            }, false);
			        } else {
			            entity.components.placement.ForEachFootprintPosition(pos => {
				                _ranges.EnsureInARange(RangeType.Nav, pos);
				            }, false);
			        }
		    }

	void OnAfterEntityCreated(GameEvent gev) {
		        var entity = Game.ctx.entityman.Find(gev.eid);
		        if (entity == null || entity.config.path == null) {
			            return; // This entity doesn't have a motion interface
			        }
		        if (entity.config.path.impassable) {
			            UpdatePathBlocking(entity, true);
			            return;
			        }
		        var eid = entity.id;
		        var origin = entity.components.path.FindPathOrigin(); // Only the singular source position (residences have 1)
		        // The origin must already lie in a Nav range; if not, the error is logged and no
		        // connection is made.
		        var range = _ranges.FindRangeThatContains(RangeType.Nav, origin);
		        if (range == null) {
			            Logger.Error("Failed to add connector from a missing range, at " + origin);
			            return;
			        }
		        // Each neighbor gets a Nav range on demand, and at most one connection from
		        // originpos to that neighbor's range exists, tagged with the id of the first
		        // entity that made it.
		        entity.components.path.ForEachPathEndpoint(origin, (originpos, neighbor) => {
			            var toRange = _ranges.FindRangeThatContains(RangeType.Nav, neighbor);
			            if (toRange == null) {
				                _ranges.EnsureInARange(RangeType.Nav, neighbor);
				                toRange = _ranges.FindRangeThatContains(RangeType.Nav, neighbor);
				            }
			            // Check if connection exists (aka another worker used this) - multiple connectors, wat
			            var existing = range.FindConnection(originpos, toRange);
			            if (existing != null) { // Conn exists, connection added by another entity
				                return;
				            }
			            range.MakeConnection(originpos, toRange, neighbor, eid);
			        });
		    }

	void OnBeforeEntityDestroyed(GameEvent gev) {
		        var entity = Game.ctx.entityman.Find(gev.eid);
		        if (entity == null || entity.config.path == null) {
			            return; // This entity doesn't have any relevance here
			        }
		        if (entity.config.path.impassable) {
			            UpdatePathBlocking(entity, false);
			            return;
			        }
		        var origin = entity.components.path.FindPathOrigin(); // Only the singular source position (residences have 1)
		        var range = _ranges.FindRangeThatContains(RangeType.Nav, origin);
		        if (range == null) {
			            Logger.Error("Failed to remove connection because missing range at " + origin);
			            return;
			        }
		        var node = range.FindNodeAt(origin);
		        if (node == null) {
			            return; // Might be a different kind of range, ignore
			        }
		        // With more than one connector on the node, only the connections from this
		        // entity's endpoints are removed so the rest survive; otherwise the node and all
		        // its connections are removed.
		        if (node.connectors != null && node.connectors.Count > 1) {
			            entity.components.path.ForEachPathEndpoint(origin, (originpos, neighbor) => {
				                var toRange = _ranges.FindRangeThatContains(RangeType.Nav, neighbor);
				                var conn = range.FindConnection(originpos, toRange);
				                if (conn != null) {
					                    range.RemoveConnection(conn);
					                }
				            });
			        } else {
			            _ranges.GetFloor(range).RemoveNodeAndAllItsConnections(node);
			        }
		    }
	
	public  void OnBeforeSave() {}
	         
	public  void OnAfterLoad() {}
	
}
}
