/*
 * One scenario of the scenario settings: its texts, preview file, starting money and economy,
 * the requirements to start it, its tags and backdrop, and its medals.
 */
using System.Collections.Generic;
using Game.Services.Settings;
using Game.Systems.Requirements;

namespace Game.Services
{
	public class ScenarioDefinition
	{
		public enum BackdropStyle
		{
			Default = 0,
			EP1 = 1
		}

		/// <summary>
		/// Compares BackdropStyle keys without boxing.
		/// </summary>
		public class BackdropStyleEqualityComparer : IEqualityComparer<BackdropStyle>
		{
			public bool Equals(BackdropStyle x, BackdropStyle y)
			{
				return x == y;
			}

			public int GetHashCode(BackdropStyle obj)
			{
				return (int)obj;
			}
		}

		public string id;
		public string locname;
		public string locdesc;
		public string filename;
		public List<string> tags = new List<string>();
		public BackdropStyle backdrop = BackdropStyle.Default;
		public StartupSettings starting = new StartupSettings();
		public GameStateRequirements reqs;
		public List<MedalDefinition> medals = new List<MedalDefinition>();
	}
}
