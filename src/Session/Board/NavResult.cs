/*
 * Holds one search's outcome: its status, the ordered path from the start link to the last link,
 * and every link the search visited. Reset hands the visited links back to the link pool so the
 * lists can be reused by the same task.
 */
namespace Game.Session.Board {
using System.Collections.Generic;
using global::Game.Util;
using MideTra.Utils;

public class NavResult {
	
	public enum Status { NOTSTARTED, SUCCESS, FAILURE }

	public Status status;
	public List<SearchLink> path;
	public List<SearchLink> visited;

	public NavResult(int capacity) {
		        path = new List<SearchLink>(capacity);
		        visited = new List<SearchLink>(capacity);
		    }

	// Reset everything but the capacity, so we can use this instance in the future
	public void Reset(ObjectPool<SearchLink> pool) {
		        // Every path link is also in visited, so only visited links are freed; links
		        // already reset are skipped.
		        while (visited.Count > 0) {
			            var last = visited[visited.Count - 1];
			            if (!last.IsReset) {
				                pool.Free(last);
				            }
			            visited.RemoveAt(visited.Count - 1);
			        }
		        status = Status.NOTSTARTED;
		        path.Clear();
		    }

	public void GeneratePath(SearchLink lastlink) {
		        // A null lastlink gives FAILURE with an empty path; otherwise the previous chain
		        // is walked back and reversed, so C→B→A becomes A, B, C.
		        status = lastlink == null ? Status.FAILURE : Status.SUCCESS;
		        while (lastlink != null) {
			            path.Add(lastlink);
			            lastlink = lastlink.previous;
			        }
		        path.ReverseInPlace();
		    }

}
}
