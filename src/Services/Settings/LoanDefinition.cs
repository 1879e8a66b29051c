/*
 * One loan offered in the loans popup: amount, daily payment and length, its texts and banner
 * image, and the requirements to see it and to take it.
 */
using Game.Systems.Requirements;
using Game.Systems.Values;

namespace Game.Services.Settings
{
	public class LoanDefinition
	{
		public string id;
		public string locname;
		public string locmouseover;
		public int imageindex;
		public GameStateModifierConfig loanamt = new GameStateModifierConfig();
		public GameStateModifierConfig paymentamt = new GameStateModifierConfig();
		public GameStateModifierConfig days = new GameStateModifierConfig();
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
