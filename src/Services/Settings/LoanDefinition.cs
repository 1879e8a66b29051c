/*
 * One loan offered in the loans popup: amount, daily payment and length, its texts and banner
 * image, and the requirements to see it and to take it.
 */
using Game.Systems.Values;

namespace Game.Services.Settings
{
	public class LoanDefinition : GatedDefinition
	{
		public string id;
		public string locname;
		public string locmouseover;
		public int imageindex;
		public GameStateModifierConfig loanamt = new GameStateModifierConfig();
		public GameStateModifierConfig paymentamt = new GameStateModifierConfig();
		public GameStateModifierConfig days = new GameStateModifierConfig();
	}
}
