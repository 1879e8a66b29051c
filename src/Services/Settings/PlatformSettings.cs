/*
 * The platform section of the Settings file: the store's packs and the platform achievements.
 */
using System.Collections.Generic;
using Game.Services.Platform;

namespace Game.Services.Settings
{
	public class PlatformSettings
	{
		public List<IAPDefinition> iaps = new List<IAPDefinition>();
		public List<AchievementDefinition> achievements = new List<AchievementDefinition>();

		public IAPDefinition FindIAP(PackID pack)
		{
			return iaps.Find(iap => iap.pack == pack);
		}
	}
}
