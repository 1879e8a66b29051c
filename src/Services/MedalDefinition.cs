/*
 * A medal of a scenario: level 0, 1 or 2 (2 is gold), its texts, and the goals that earn it.
 */
using System.Collections.Generic;
using Game.Session.Quests;

namespace Game.Services
{
	public class MedalDefinition
	{
		public string id;
		public int level;
		public string locname;
		public string locdesc;
		public List<BaseGoal> goals = new List<BaseGoal>();
	}
}
