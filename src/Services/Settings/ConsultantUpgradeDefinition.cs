/*
 * One consultant upgrade bought with favors: its texts and images, its cost multiplier, an
 * optional action it runs, and the requirements to see and to buy it. Sorts by cost.
 */
using System;
using Game.Systems.Requirements;
using Game.Systems.Values;

namespace Game.Services.Settings
{
	public class ConsultantUpgradeDefinition : IComparable<ConsultantUpgradeDefinition>
	{
		public string id;
		public string locname;
		public string locdesc;
		public string mouseover;
		public string action;
		public string imagename;
		public string overlayname;
		public GameStateModifierConfig costmultiplier = new GameStateModifierConfig();
		public GameStateRequirements reqs = new GameStateRequirements();
		public GameStateRequirements visreqs = new GameStateRequirements();

		public int CompareTo(ConsultantUpgradeDefinition other)
		{
			return costmultiplier.Evaluate().CompareTo(other.costmultiplier.Evaluate());
		}
	}
}
