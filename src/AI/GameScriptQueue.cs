/*
 * Script queue for one agent entity. Initialize must run before use, because it creates the stop
 * listeners and the shared action context. Release stops all scripts, then drops the agent, the
 * context and the listeners. Both stop overrides notify OnScriptStopped with the script that was
 * at the head.
 */
using MideTra.AI;
using MideTra.Util;
using Game.Session.Entities;
using Game.Util;

namespace Game.AI {
	public class GameScriptQueue : ScriptQueue {
		public Listeners<GameScript, bool, object> OnScriptStopped;
		public GameActionContext context;

		public GameScriptQueue() : base() { }
		public void Initialize(Entity agent) {
			this.OnScriptStopped = new Listeners<GameScript, bool, object>();
			this.context = new GameActionContext();
			this.context.agent = agent;
		}
		public void Release() {
			// This runs first, while the listeners are still registered, so they hear about the
			// final stop before Clear.
			this.StopAllScripts(true, null);
			context.agent = null;
			context = null;
			OnScriptStopped.Clear();
		}

		public override void StopCurrentScript (bool success, object context) {
			var current = Head as GameScript;
			// A failed script with a name aborts the whole queue. A success, or a failed unnamed
			// script, ends only the head script.
			if (!success && current.Name != null) {
				base.StopAllScripts(false, context);
			}else {
				base.StopCurrentScript(success, context);
			}
			OnScriptStopped.Invoke(current, success, context);
		}

		public override void StopAllScripts (bool success, object context) {
			// Head is read before the base call so that listeners receive the script that was
			// running.
			var wasHead = Head;
			base.StopAllScripts(success, context);
			OnScriptStopped.Invoke(wasHead as GameScript, success, context);
		}
	}
}
