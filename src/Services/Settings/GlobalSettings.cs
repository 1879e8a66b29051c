/*
 * Root of the Settings data file: each field is one top-level section of that file, filled by the
 * serializer (Game.serv.globals.settings).
 */
using System.Collections.Generic;
using Game.Session.Entities.Config;

namespace Game.Services.Settings
{
	public class GlobalSettings
	{
		public AudioSettings audio;
		public CheatSettings cheats = new CheatSettings();
		public CurrenciesSettings currencies;
		public EconomySettings economy;
		public List<HeatmapSettingsEntry> heatmaps;
		public HotelSettings hotels;
		public InfoDialogSettings infodialog;
		public InfraSettings infra;
		public NewGameDefinitions newgame;
		public NotifSettings notifs;
		public PlatformSettings platform;
		public PrestigeSettings prestige;
		public QuestSettings quests;
		public RandomEventSettings randomevents;
		public ResidentsSettings residents;
		public ScenarioSettings scenarios;
		public ScheduleSettings schedules;
		public TagSettings tags;
		public UISettings ui;
		public List<WallpaperConfig> wallpapers;
		public WorldSettings world;
	}
}
