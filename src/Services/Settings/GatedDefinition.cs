/*
 * An offer of a settings list (a loan, a vending machine): shown while its visibility requirements
 * hold, usable while its requirements hold.
 */
using Game.Systems.Requirements;

namespace Game.Services.Settings
{
	public abstract class GatedDefinition
	{
		public GameStateRequirements reqs = new GameStateRequirements();
		public GameStateRequirements visreqs = new GameStateRequirements();

		public bool IsVisible()
		{
			return visreqs == null || visreqs.AllSatisfied();
		}

		public bool IsRunnable()
		{
			return reqs == null || reqs.AllSatisfied();
		}
	}
}
