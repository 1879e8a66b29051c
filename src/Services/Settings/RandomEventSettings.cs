/*
 * Describes random events, each with a probability, start time, duration, descriptions and
 * requirements, plus a base probability modifier.
 */
using System.Collections.Generic;
using Game.Systems.Requirements;
using Game.Systems.Values;

namespace Game.Services.Settings
{
	public class RandomEventDefinition
	{
		public string id;
		public float probability;

		public float starttime;
		public float durationhours;

		public string startdescription;
		public string enddescription;

		public GameStateRequirements reqs = new GameStateRequirements();
	}

	public class RandomEventSettings
	{
		public List<RandomEventDefinition> items;
		public GameStateModifierConfig baseprobability;
	}
}
