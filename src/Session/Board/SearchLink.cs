namespace Game.Session.Board {
using System.Diagnostics;
using global::Game.Session.Entities;
using global::Game.Session.Entities.Components;
using MideTra.Utils;


// All pooled classes must implement IObjectPoolElement
[DebuggerDisplay("SearchLink: {ToString()}")]
public class SearchLink : IObjectPoolElement {
	
	public GridPos source;
	public GridPos target;
	// Point at which we let's you access range stuff, but may be null
	public RangeNode targetnode;
	// How did we get from last link to this one?
	public RangeConnector conn;
	// Link to next thing in the chain
	public SearchLink previous;

	public static float DefaultSpeed {
		get { return NavTask.DEFAULT_SPEED; }
	}

	public bool IsReset {
		        get { return source.Equals(NavTask.INVALID_POS); }
		    }

	public void Set(GridPos source, GridPos target, RangeNode targetnode, RangeConnector conn, SearchLink previous) {
		        this.source = source;
		        this.target = target;
		        this.targetnode = targetnode;
		        this.conn = conn;
		        this.previous = previous;
		    }

	public void Reset() {
		        this.source = NavTask.INVALID_POS;
		        this.target = NavTask.INVALID_POS;
		        this.targetnode = null;
		        this.conn = null;
		        this.previous = null;
		    }

	public float GetSpeed() {
		        if (conn != null) {
			            var entity = GetPathingEntityOrNull(conn);
			            if (entity != null && entity.components.path != null) {
				                return entity.config.path.vspeed;
				            }
			        }
		        return DefaultSpeed;
		    }

	public static Entity GetPathingEntityOrNull(RangeConnector conn) {
		        return Game.ctx.entityman.Find(conn.eid);
		    }

	// Return true if the targetnode is currently in our open set
	public bool InOpenSet {
		        get {
			            return targetnode != null && targetnode.nav.status == RangeNode.Status.InOpenSet;
			        }
		    }

	override public string ToString() {
		        return "["+source+"=>"+target+"]";
		    }
	
}
}
