/*
 * Copies a list of GameAction templates into a new Action list by calling Clone on each one.
 */
using System.Collections.Generic;
using Game.Util;
using MideTra.AI;

namespace Game.AI {
	public static class GameActionUtil {
		/// <summary>
		/// A null list yields null instead of an empty list.
		/// </summary>
		public static List<Action> CloneActions(List<GameAction> list) { return list == null ? null : list.SelectIntoNewList(Clone); }
		static Action Clone(GameAction action) { return action.Clone(); }
	}
}
