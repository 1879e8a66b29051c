/*
 * Runs one best-first search over Nav range nodes for a pooled task. Set fills in the request, and
 * Run resets the nav state of every node, finds the range holding target, seeds the open set with
 * a link at source, then expands until a popped link lands in that range or the open set empties.
 * The callback is called once per Run, even when an exception occurs, and then it carries a
 * FAILURE result. Links come from the manager's linkpool and are handed back by Reset through the
 * result and the open set.
 */
namespace Game.Session.Board {
using System;
using global::Game.Session.Entities;
using MideTra.Utils;


public class NavTask : IObjectPoolElement {
	
	public static readonly float DEFAULT_SPEED = 1.0f;
	public static readonly float DEFAULT_COST_MULTI = 1.0f;
	/// <summary>
	/// A route whose g would reach this cost is not added to the search.
	/// </summary>
	public static readonly float MAXPATHCOST = 4000f;
	/// <summary>
	/// Marks reset tasks and links; SearchLink.IsReset tests a link's source against it.
	/// </summary>
	public static readonly GridPos INVALID_POS = new GridPos(-1000, -1000);
	/// <summary>
	/// Sizes each task's openset array; when it is full, new links are dropped with an error.
	/// </summary>
	public static int OPENSET_CAP = 512;

	public NavManager manager;

	// Where are we going
	public GridPos source;
	public GridPos target;
	/// <summary>
	/// Filled in by InitializeSearch; the search ends at the first popped link whose target lies in
	/// this range.
	/// </summary>
	public Range targetrange;
	// Who is looking for the path? Ahem
	public int agentid;

	// Dispose method / callback
	public Action<NavResult> callback;

	// Set of open links we plan to visit
	public SearchLink[] openset;
	// Index of the next available space
	public int opensetidx = -1;

	// The format we should return results in
	public NavResult result;
	
	/// <summary>
	/// The open set array and the result lists are allocated once here and reused every time the
	/// pool hands out this task.
	/// </summary>
	public NavTask() {
		        openset = new SearchLink[OPENSET_CAP];
		        result = new NavResult(512);
		    }

	public void Set(NavManager manager, GridPos source, GridPos target, int agentid, Action<NavResult> callback) {
		        this.manager = manager;
		        this.source = source;
		        this.target = target;
		        this.agentid = agentid;
		        this.callback = callback;
		    }

	public void Reset() {
		        // result.Reset frees visited links, and this loop frees links still in the open
		        // set, which were never visited, so each link goes back to linkpool once; both
		        // need manager, which is cleared afterward.
		        result.Reset(manager.linkpool);
		        targetrange = null;
		        while (opensetidx >= 0) {
			            var link = openset[opensetidx];
			            manager.linkpool.Free(link);
			            openset[opensetidx] = null;
			            opensetidx--;
			        }
		        manager = null;
		        source = INVALID_POS;
		        target = INVALID_POS;
		        agentid = 0;
		        callback = null;
		    }

	/// <summary>
	/// If no Nav range holds target, InitializeSearch sets FAILURE, RunSearch skips its loop and
	/// GeneratePath(null) leaves the path empty.
	/// </summary>
	public void Run() {
		        // Make sure every exception passes through here
		        try {
			            InitializeSearch();
			            RunSearch();
			        } catch(Exception e) {
			            Logger.Error("NavTask error: " + e);
			            result.GeneratePath(null);
			        }
		        callback(result);
		    }

	float DistanceToGoal(GridPos from, GridPos goal) {
		        // The estimate doubles the grid distance, set against edge costs of distance times
		        // vcost plus a small vertical term.
		        return from.DistanceTo(goal) * 2;
		    }

	void InitializeSearch() {
		        // Reset costs for all nav ranges, and all path connectors
		        var floors = manager.ranges.GetAllFloorsUnsafe();
		        // Node nav values are stored on the shared range nodes, so each run resets every
		        // node before searching.
		        for (int i = 0, imax = floors.Count; i < imax; i++) {
			            var floor = floors[i];
			            var ranges = floor.GetRangesUnsafe(RangeType.Nav);
			            for (int j = 0, jmax = ranges.Count; j < jmax; j++) {
				                var range = ranges[j];
				                var nodes = range.nodes;
				                for (int k = 0, kmax = nodes.Count; k < kmax; k++) {
					                    var node = nodes[k];
					                    node.ResetNav();
					                }
				            }
			        }
		        // Find the range of the end state
		        targetrange = manager.ranges.FindRangeThatContains(RangeType.Nav, target);
		        if (targetrange == null) {
			            result.status = NavResult.Status.FAILURE;
			            return;
			        }
		        // Starting state
		        AddToOpenSet(MakeLink(source, source, null, null, null));
		    }

	SearchLink MakeLink(GridPos source, GridPos target, RangeNode targetnode, RangeConnector conn, SearchLink previous) {
		        var link = manager.linkpool.Allocate();
		        link.Set(source, target, targetnode, conn, previous);
		        return link;
		    }

	bool AddToOpenSet(SearchLink link) {
		        // A full array returns false, and the caller then frees the link itself.
		        if (opensetidx >= OPENSET_CAP - 1) {
			            return false;
			        }
		        openset[++opensetidx] = link;
		        var targetnode = link.targetnode;
		        // Keeps f descending toward index 0 so the lowest f sits at opensetidx for
		        // RunSearch to pop. Example: f values [9, 5] plus a new 7 gives [9, 5, 7], then
		        // one swap gives [9, 7, 5]. A link without a targetnode on either side stops the
		        // move.
		        for (var i = opensetidx; i > 0; i--) {
			            var leftlink = openset[i - 1];
			            var leftnode = leftlink.targetnode;
			            if (targetnode == null || leftnode == null || leftnode.nav.f >= targetnode.nav.f) {
				                break;
				            }
			            openset[i] = leftlink;
			            openset[i - 1] = link;
			        }
		        if (targetnode != null) {
			            targetnode.nav.status = RangeNode.Status.InOpenSet;
			        }
		        return true;
		    }

	void RunSearch() {
		        // Ends when the open set is empty or when InitializeSearch has already set
		        // FAILURE.
		        while (opensetidx >= 0 && result.status != NavResult.Status.FAILURE) {
			            var current = openset[opensetidx--];
			            result.visited.Add(current);
			            // This is one of the target links or nodes
			            var range = manager.ranges.FindRangeThatContains(RangeType.Nav, current.target);
			            // A link whose target is anywhere in targetrange counts as reached, so a
			            // source inside that range finishes on the first pop.
			            if (range == targetrange) {
				                result.GeneratePath(current);
				                return;
				            }
			            // Same-range neighbors are easy
			            var targetnode = current.targetnode;
			            if (targetnode != null) {
				                targetnode.nav.status = RangeNode.Status.InClosedSet;
				            }
			            // Every other node of the current range is a candidate; a position that
			            // lies in no Nav range has no same-range neighbors.
			            for (int i = 0, imax = range == null ? 0 : range.nodes.Count; i < imax; i++) {
				                var neighbornode = range.nodes[i];
				                if (neighbornode != targetnode) {
					                    AddToSearch(current, neighbornode, null);
					                }
				            }
			            // Neighbors via connections
			            if (targetnode != null) {
				                for (int i = 0, imax = targetnode.connectors.Count; i < imax; i++) {
					                    var conn = targetnode.connectors[i];
					                    var neighbornode = conn.GetOtherEndpointOrNull(targetnode);
					                    if (neighbornode != null) {
						                        AddToSearch(current, neighbornode, conn);
						                    }
					                }
				            }
			        }
		        // We couldn't find a path to the target
		        result.GeneratePath(null);
		    }

	void AddToSearch(SearchLink current, RangeNode neighbor, RangeConnector conn) {
		        float costmulti = DEFAULT_COST_MULTI;
		        // Only moves through a connector can carry an entity's cost multiplier; moves
		        // within a range use DEFAULT_COST_MULTI.
		        var pathentity = (conn == null) ? null : SearchLink.GetPathingEntityOrNull(conn);
		        if (pathentity != null) {
			            // Entities provide a cost multiplier to help pick routes
			            costmulti = pathentity.config.path.vcost;
			            if (pathentity.config.path.usePathFiltering) {
				                var agent = Game.ctx.entityman.Find(agentid);
				                // Do not allow use of this connector, this is an impassable connector due to pathfiltering on the entity itself
				                var canUseThisPath = pathentity.components.path.CanUseThisPath(agent);
				                if (!canUseThisPath) {
				                    return;
				                }
				            }
			        }
		        var edgedist = current.target.DistanceTo(neighbor.pos); // Edge length
		        // Each row of height change adds 0.1: an edge of distance 4 with vcost 2 that
		        // climbs 3 rows costs 8 + 0.3 = 8.3.
		        var up = Math.Abs(neighbor.pos.y - current.target.y) * 0.1f;
		        var edgecost = edgedist * costmulti + up;
		        var knowng = (current.targetnode != null) ? current.targetnode.nav.g : 0f;
		        var tentative_g = knowng + edgecost;
		        // Only a g strictly below the neighbor's recorded value is kept.
		        if (tentative_g >= neighbor.nav.g) {
			            return; // We're not actually getting any better at it
			        }
		        if (tentative_g >= MAXPATHCOST) {
			            return; // We've gone too far, stopit
			        }
		        if (neighbor.nav.status != RangeNode.Status.InOpenSet || tentative_g < neighbor.nav.g) { // if a better approach
			            neighbor.SetNavFGHValues(tentative_g, DistanceToGoal(neighbor.pos, target));
			            neighbor.nav.previous = current.targetnode;
			            // A node already in the open set only has its values and nav.previous
			            // updated; its existing link keeps its place in openset.
			            if (neighbor.nav.status != RangeNode.Status.InOpenSet) {
				                var link = MakeLink(current.target, neighbor.pos, neighbor, conn, current);
				                var success = AddToOpenSet(link);
				                if (!success) {
					                    // The dropped link is in neither openset nor visited, so
					                    // it has to be freed here.
					                    Logger.Error("Ran out of open set space");
					                    manager.linkpool.Free(link);
					                }
				            }
			        }
		    }
	
}
}
