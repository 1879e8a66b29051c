/*
 * The economy section of the Settings file: the day's starting hour, city economy pacing, loans,
 * consultants and favors, ratings, relocation, vending machines, services and move-ins.
 */
using System.Collections.Generic;
using Game.Systems.Values;

namespace Game.Services.Settings
{
	public class EconomySettings
	{
		public int startingHour;
		public GameStateModifierConfig econCheckDelayDays = new GameStateModifierConfig();
		public GameStateModifierConfig econMaxChangePerDay = new GameStateModifierConfig();
		public GameStateModifierConfig maxactiveloans = new GameStateModifierConfig();
		public List<LoanDefinition> loans = new List<LoanDefinition>();
		public FavorsSettings favors = new FavorsSettings();
		public List<ConsultantDefinition> consultants = new List<ConsultantDefinition>();
		public List<RatingDefinition> ratings = new List<RatingDefinition>();
		public RelocationSettings relocation = new RelocationSettings();
		public List<VendingDefinition> vending = new List<VendingDefinition>();
		public List<ServicesDefinition> services = new List<ServicesDefinition>();
		public List<MoveInsDefinition> moveins = new List<MoveInsDefinition>();

		public RatingDefinition FindRatingOrNull(string id)
		{
			return ratings.Find(def => def.id == id);
		}
	}
}
