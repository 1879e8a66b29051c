/*
 * Record of a medal in progress: its vcid and the goal ids tied to it. The parameterless
 * constructor leaves vcid null.
 */
using System.Collections.Generic;

namespace Game.Session.Quests
{
	public class MedalActiveRecord
	{
		public string vcid;
		public List<string> goalids = new List<string>();

		public MedalActiveRecord()
		{ }

		public MedalActiveRecord(string id)
		{ vcid = id; }
	}
}
