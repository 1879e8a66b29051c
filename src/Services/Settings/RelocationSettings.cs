/*
 * Global rule for moving units: the requirements that unlock relocation at all.
 */
using Game.Systems.Requirements;

namespace Game.Services.Settings
{
	public class RelocationSettings
	{
		public GameStateRequirements reqs = new GameStateRequirements();
	}
}
