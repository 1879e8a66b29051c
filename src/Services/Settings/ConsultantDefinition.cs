/*
 * A consultant: a group of upgrades that share an image and the requirements to be seen.
 */
using System.Collections.Generic;
using Game.Systems.Requirements;

namespace Game.Services.Settings
{
	public class ConsultantDefinition
	{
		public string id;
		public string imagename;
		public GameStateRequirements visreqs = new GameStateRequirements();
		public List<ConsultantUpgradeDefinition> upgrades = new List<ConsultantUpgradeDefinition>();
	}
}
