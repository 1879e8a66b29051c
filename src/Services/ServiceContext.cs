/*
 * Holds every game-wide service (Game.serv). Initialize creates them and starts them in order:
 * first the serializer and the player's files (preferences, progress), then the data services
 * that load from StreamingAssets over the next frames (localization, the Entities / Settings /
 * Layouts files, the tutorial definitions). When all three have sent that they are ready, the
 * services that need their data start (dialogs, camera, audio, input, keyboard, store, platform,
 * stats, scenarios, achievements) and the callback runs. Update drives the services each frame;
 * Release stops them in reverse order.
 */
using System;
using System.Collections.Generic;
using Game.Services.Input;
using Game.Services.Platform;
using Game.Services.Screens;
using MideTra.Services;

namespace Game.Services
{
	public class ServiceContext : IReceiver
	{
		public MideTra.Serializer.Serializer serializer { get; private set; }

		public GameScreenService screens { get; private set; }
		public DialogService dialogs { get; private set; }
		public GlobalSettingsService globals { get; private set; }
		public LocalizationService loc { get; private set; }
		public SaveLoadService saveload { get; private set; }
		public AudioService audio { get; private set; }
		public CameraService camera { get; private set; }
		public TutorialService tutorial { get; private set; }
		public AchievementsService achievements { get; private set; }
		public ScenarioService scenarios { get; private set; }
		public IAPService iap { get; private set; }
		public PlatformService platform { get; private set; }
		public StatsService stats { get; private set; }
		public InputService input { get; private set; }
		public KeyboardService keyboard { get; private set; }
		public ResourceService resources { get; private set; }
		public ActionSequencer sequencer { get; private set; }

		/// <summary>
		/// True once every service has started and the callback of Initialize has run.
		/// </summary>
		public bool initialized { get; private set; }

		private Action _onInitialized;
		private List<IAsyncService> _loading;
		// started after the data has arrived, released before it, in this order
		private List<IService> _dependents;

		public ServiceContext()
		{
			serializer = new MideTra.Serializer.Serializer();
			screens = new GameScreenService();
			dialogs = new DialogService();
			globals = new GlobalSettingsService();
			loc = new LocalizationService();
			saveload = new SaveLoadService();
			audio = new AudioService();
			camera = new CameraService();
			tutorial = new TutorialService();
			achievements = new AchievementsService();
			scenarios = new ScenarioService();
			iap = new IAPService();
			platform = new PlatformService();
			stats = new StatsService();
			input = new InputService();
			keyboard = new KeyboardService();
			resources = new ResourceService();
			sequencer = new ActionSequencer();
		}

		public void Initialize(Action onInitialized)
		{
			_onInitialized = onInitialized;
			initialized = false;

			// type names in settings, tutorial scripts and saves are looked up in these
			serializer.AddImplicitNamespace("Game.Services.Settings", true);
			serializer.AddImplicitNamespace("Game.Session.Quests", true);
			serializer.AddImplicitNamespace("Game.AI.Actions", true);
			serializer.AddImplicitNamespace("Game.AI", true);

			sequencer.Initialize();
			resources.Initialize();
			saveload.Initialize();

			// the data services send when their files have been loaded (on later frames)
			_loading = new List<IAsyncService> { loc, globals, tutorial };
			foreach (var service in _loading.ToArray())
			{
				service.AddReceiver(this);
			}
			foreach (var service in _loading.ToArray())
			{
				service.Initialize();
			}
		}

		public void OnReceive(ISender sender)
		{
			var service = sender as IAsyncService;
			if (service == null || _loading == null || !_loading.Remove(service))
			{
				return;
			}
			service.RemoveReceiver(this);
			if (_loading.Count == 0)
			{
				_loading = null;
				FinishInitialize();
			}
		}

		private void FinishInitialize()
		{
			_dependents = new List<IService> {
				dialogs, camera, audio, input, keyboard, iap, platform, stats, scenarios, achievements
			};
			foreach (var service in _dependents)
			{
				service.Initialize();
			}

			initialized = true;
			var callback = _onInitialized;
			_onInitialized = null;
			if (callback != null)
			{
				callback();
			}
		}

		public void Update()
		{
			if (!initialized)
			{
				return;
			}
			sequencer.Update();
			keyboard.Update();
			input.Update();
			tutorial.Update();
			camera.Update();
			audio.Update();
		}

		public void Release()
		{
			if (_dependents != null)
			{
				for (int i = _dependents.Count - 1; i >= 0; i--)
				{
					_dependents[i].Release();
				}
				_dependents = null;
			}
			initialized = false;

			tutorial.Release();
			globals.Release();
			loc.Release();
			saveload.Release();
			resources.Release();
			sequencer.Release();
		}
	}
}
