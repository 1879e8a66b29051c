/*
 * One vending machine offered in the vending popup: the template it places, its texts and banner
 * image, and the requirements to see it and to buy it.
 */
using Game.Systems.Requirements;

namespace Game.Services.Settings
{
	public class VendingDefinition
	{
		public string template;
		public string locname;
		public string locmouseover;
		public int imageindex;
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
