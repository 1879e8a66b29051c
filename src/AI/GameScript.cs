/*
 * Defines GameScript, a Script that carries a task string and a GameScriptContext holding a poi
 * id. InterruptWithActions pushes a new script onto the head of the same queue, so the new actions
 * run before the rest of the current script.
 */
using MideTra.AI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.AI {
	public struct GameScriptContext {
		public int poi;
		/// <summary>
		/// Zero means unset, so a real poi id of 0 would read as no poi.
		/// </summary>
		public bool IsPoiSet { get { return this.poi != 0; } }
		public static GameScriptContext Make(int poi) { return new GameScriptContext{ poi = poi, }; }
	}

	public class GameScript : Script {
		public string task;
		public GameScriptContext ctx;

		/// <summary>
		/// This constructor passes a null name and leaves task null. The poi stays 0, which reads
		/// as unset.
		/// </summary>
		public GameScript (List<Action> actions) : base(null, actions) { }
		public GameScript (string name, string task, List<Action> actions) : base(name, actions) {
			this.task = task;
			this.ctx = GameScriptContext.Make(0);
		}
		public GameScript (string name, string task, List<Action> actions, GameScriptContext ctx) : base(name, actions) {
			this.task = task;
			this.ctx = ctx;
		}

		public void InterruptWithActions(List<Action> actions){
			// The interrupting script copies Name and task but gets a fresh, unset ctx rather than
			// this script's ctx.
			var newscript = new GameScript(Name, task, actions);
			this.Queue.PushHead(newscript);
		}
	}
}
