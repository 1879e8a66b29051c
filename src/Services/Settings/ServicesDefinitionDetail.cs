/*
 * One service unit of the services popup: the template it places, its text, and the requirements
 * to see it and to build it.
 */
using Game.Systems.Requirements;

namespace Game.Services.Settings
{
	public class ServicesDefinitionDetail
	{
		public string template;
		public string locname;
		public GameStateRequirements reqs = new GameStateRequirements();
		public GameStateRequirements visreqs;
	}
}
