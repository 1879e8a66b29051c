/*
 * Base class for game AI actions. It requires Clone and adds null-tolerant accessors that walk
 * from the running Script to its queue, then to the queue's shared context and its agent entity.
 */
using Game.Session.Board;
using Game.Session.Entities;
using MideTra.AI;

namespace Game.AI {
	public abstract class GameAction : Action {
		public abstract GameAction Clone();
		protected GameAction() : base () { }

		/// <summary>
		/// This is null when the action has no script or when the script's queue is not a
		/// GameScriptQueue. In those cases context and agent are null too.
		/// </summary>
		public GameScriptQueue queue { get { return Script != null ? Script.Queue as GameScriptQueue : null; } }
		public GameActionContext context { get { var q = queue; return q != null ? q.context : null; } }
		public Entity agent { get { var q = context; return q != null ? q.agent : null; } }

		public GameScript gamescript { get { return Script as GameScript; } }
		public string taskname { get { var s = gamescript; return s != null ? s.task : null; } }
	}
}
