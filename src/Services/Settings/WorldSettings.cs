/*
 * Holds world weather, as a daily rain probability, and the backdrop building set: floor templates
 * per backdrop style, plus width, depth and height settings.
 */
using System.Collections.Generic;

namespace Game.Services.Settings
{
	public class WeatherDefinition
	{
		public float				dailyrainprobability;
	}

	public class BuildingsDefinition
	{
		public List<BuildingDefinition>		templates;
		public int							buildingwidth;
		/// <summary>
		/// When not configured, depths default to 150 and 500, and depthperheight defaults to 0.
		/// </summary>
		public float						mindepth = 150f;
		public float						maxdepth = 500f;
		public int							boundingbuildingdepth;
		public int							heightvariation;
		public int							depthperheight = 0;
	}

	public class BuildingDefinition
	{
		public ScenarioDefinition.BackdropStyle	backdrop;

		public string		 groundfloor;
		public string		 secondfloor;
		public string		 repeatfloor;
		public string		 roof;
		public string		 rooflayers;
	}

	public class WorldSettings
	{
		public WeatherDefinition		weather;
		public BuildingsDefinition		buildings;
	}
}
