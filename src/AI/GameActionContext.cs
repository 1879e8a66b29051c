/*
 * State that a GameScriptQueue shares with its actions: the agent entity, a target id or optional
 * position, and an onfail string.
 */
using MideTra.AI;
using Game.Session.Entities;
using Game.Session.Board;

namespace Game.AI {
	public class GameActionContext {
		public Entity agent;
		public int targetid;
		public GridPosF? targetpos;
		public string onfail;

		public GameActionContext () : base() { }
	}
}
