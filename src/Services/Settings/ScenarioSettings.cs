/*
 * The scenario settings: every scenario and every page of the scenario maps popup.
 */
using System.Collections.Generic;

namespace Game.Services.Settings
{
	public class ScenarioSettings
	{
		public List<ScenarioDefinition> scenarios = new List<ScenarioDefinition>();
		public List<ScenarioMapDef> mapdefs = new List<ScenarioMapDef>();

		public ScenarioDefinition FindScenario(string id)
		{
			return scenarios.Find(def => def.id == id);
		}

		public ScenarioMapDef FindMap(string id)
		{
			return mapdefs.Find(def => def.id == id);
		}
	}
}
