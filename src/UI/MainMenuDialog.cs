/*
 * Builds and drives the main menu: it instantiates the menu prefab, wires the ribbon buttons,
 * footer links and demo panel, and keeps a stack of sub-menu holders that slide in over it.
 * InitializeGameObject subscribes to language, platform-activation and IAP-handler events, and
 * ReleaseGameObject removes those subscriptions and empties the holder stack, so the two must stay
 * paired. Ribbon buttons run their actions one frame after the click. Top-level holders call
 * TransitionElementsOut and TransitionElementsIn so the menu's own panels move aside while a
 * holder is shown. A MainMenuPulse component animates text colour to draw the eye to the Start
 * button in a first session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Music;
using Game.Screens;
using Game.Services;
using Game.Services.Platform;
using Game.UI.Menu;
using Game.UI.Popups;
using Game.UI.Session;
using Game.Util;
using MideTra.Collections;
using MideTra.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Game.UI
{
	public class MainMenuDialog: BaseDialog
	{
		/// <summary>
		/// Extra line appended under the version text; when it is empty, nothing is appended.
		/// </summary>
		private string _notification = string.Empty;

		public MainMenuDialog() : base(true) {}

		/// <summary>
		/// Stack of sub-menu holders shown over the ribbon; it is created in InitializeGameObject
		/// and emptied and nulled on release, so it is null outside that window.
		/// </summary>
		public SmartStack<MainMenuHolder> holders { get; private set; }

		public string Notification
		{
			get { return _notification; }
			// Setting the value redraws the version panel at once, so callers need no separate
			// refresh.
			set
			{
				_notification = value;
				RefreshVersionString();
			}
		}

		protected override GameObject CreateGameObject()
		{
			return UIUtil.MakeUIPrefab(UIPrefab.MenuMain, UIUtil.FindCanvas());
		}

		private void InitializeButton(string name, Action listener, bool enabled = true, bool interactable = true)
		{
			// Clearing the listeners first keeps a second initialization from stacking handlers.
			// The action is deferred a frame through TimerUtil. enabled toggles the GameObject,
			// interactable toggles the button, and a non-interactable button's label is grayed.
			var button = UIUtil.GetButton(_go, name);
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(()=>TimerUtil.RunNextFrame(listener));
			button.gameObject.SetActive(enabled);
			button.interactable = interactable;
			UIUtil.GetTextMesh(button.gameObject, "Text").color = interactable ? Color.white : Color.gray;
		}

		protected override void InitializeGameObject()
		{
			// Expiry is read once here; every ribbon button except Quit is hidden when the build
			// has expired.
			bool expired = settings.isExpired;
			holders = new SmartStack<MainMenuHolder>();

			serv.loc.OnLanguageChanged.Add(OnLanguageChanged);

			InitializeRibbon(expired);

			UIUtil.GetChild(_go, "Version Panel/Left Padding").SetActive(false);
			UIUtil.GetButton(_go, "Version Panel/MideTra Button").onClick.SetListener(()=>{ Application.OpenURL("http://www.studio.example"); });
			UIUtil.GetButton(_go, "Version Panel/Obvono Button").onClick.SetListener(()=>{ Application.OpenURL("http://publisher.example/"); });
			UIUtil.GetButton(_go, "Version Panel/Social/Facebook").onClick.SetListener(()=>{ Application.OpenURL("https://www.facebook.com/examplestudiogames"); });
			UIUtil.GetButton(_go, "Version Panel/Social/Twitter").onClick.SetListener(()=>{ Application.OpenURL("http://www.twitter.com/examplestudio_games"); });
			UIUtil.GetButton(_go, "Version Panel/Social/Email").onClick.SetListener(()=>{ Application.OpenURL("http://www.studio.example/highrise/"); });

			// The demo panel starts hidden, and RefreshDemoPanel sets its state again below and on
			// IAP events.
			UIUtil.GetChild(_go, "Demo Panel").SetActive(false);
			UIUtil.GetButton(_go, "Demo Panel/Button").onClick.SetListener(()=>
			{
				// The purchase flow starts only while the core game is locked; otherwise the click
				// does nothing.
				if(serv.iap.IsCoreGameLocked())
					IAPCardUtil.StartPurchaseFlow(PackID.Demo);
			});
			RefreshVersionString();
			RefreshDemoPanel();

			serv.achievements.OnMainMenuShowing();

			// Each of these three subscriptions is removed in ReleaseGameObject, so adding one
			// here needs a matching removal there.
			serv.platform.OnHandlerActivation.Add(OnPlatformLogin);
			serv.iap.OnHandlerInitialization.Add(OnIapInitialization);
			serv.iap.OnHandlerPurchase.Add(OnIapPurchase);

			// The rating prompt is attempted one second after the menu is built.
			TimerUtil.RunAfterTime(serv.platform.TryRateApp, 1.0f);
		}

		protected override void ReleaseGameObject()
		{
			// Unsubscribes in the reverse order of InitializeGameObject.
			serv.iap.OnHandlerPurchase.Remove(OnIapPurchase);
			serv.iap.OnHandlerInitialization.Remove(OnIapInitialization);
			serv.platform.OnHandlerActivation.Remove(OnPlatformLogin);
			serv.loc.OnLanguageChanged.Remove(OnLanguageChanged);

			// Holders are popped one at a time so each leaves through the stack before the stack
			// itself is dropped.
			while(!holders.IsEmpty)
			{
				holders.Pop();
			}

			holders = null;
		}

		private void InitializeRibbon(bool expired)
		{
			// Continue and Load need an unexpired build and at least one save file. Quit ignores
			// expiry and follows settings.showQuitButton alone.
			InitializeButton("Main Ribbon/Buttons/Continue", ()=> LoadLastGame(), !expired && serv.saveload.GetSaveFiles().Count > 0, true);
			InitializeButton("Main Ribbon/Buttons/Start", ()=> holders.Push(new TopLevelHolder(this)), !expired);
			InitializeButton("Main Ribbon/Buttons/Load", ()=> serv.dialogs.AddPopup(new SaveLoadPopup(LoadSaveOperation.Load)), !expired && serv.saveload.GetSaveFiles().Count > 0, true);
			InitializeButton("Main Ribbon/Buttons/DLC", ()=> holders.Push(new IAPHolder(this)), !expired);
			// Leaderboard and sign-in visibility come from the platform handler and are recomputed
			// in OnPlatformLogin.
			InitializeButton("Main Ribbon/Buttons/Leaderboard", ()=> serv.platform.handler.ShowAchievementsUI(), !expired && serv.platform.handler.ShouldShowAchievementsButton());
			InitializeButton("Main Ribbon/Buttons/GPlay", ()=> serv.platform.handler.ManualSignIn(), !expired && serv.platform.handler.ShouldShowLoginButton());
			InitializeButton("Main Ribbon/Buttons/Options", ()=> serv.dialogs.AddPopup(new OptionsPopup()), !expired);
			InitializeButton("Main Ribbon/Buttons/Quit", Game.instance.Stop, settings.showQuitButton);

			// first time playing, highlight the new game button
			if(serv.saveload.isFirstSession && !_seen)
			{
				// _seen is static, so the pulse is added at most once per run even if the menu is
				// rebuilt. Transition stops it when the menu moves out.
				var pulse = UIUtil.GetChild(_go, "Main Ribbon/Buttons/Start").AddComponent<MainMenuPulse>();
				pulse.Show();
				_seen = true;
			}
		}

		private void LoadLastGame()
		{
			var files = serv.saveload.GetSaveFiles();

			// Picks the newest file by LastWriteTime. With no files, FirstOrDefault yields null
			// and nothing loads.
			var newest = files.OrderByDescending(file=>file.LastWriteTime).FirstOrDefault();
			if(newest != null)
			{
				// The load screen takes the name without its extension; for example, "city.sav"
				// gives "city".
				string saveName = System.IO.Path.GetFileNameWithoutExtension(newest.Name);
				serv.screens.Push(new GSLoadGame(saveName));
			}
		}

		private void RefreshVersionString()
		{
			string build = string.Empty;
			// The test banner shows for non-release builds and for any build with an expiration
			// date. The expiry line turns red once the date has passed.
			if(!settings.isRelease || settings.expiration.HasValue)
			{
				build = "<b>TEST BUILD. Do not distribute.</b> ";
				if(settings.expiration.HasValue)
				{
					string date = settings.expiration.Value.ToShortDateString();
					if(settings.isExpired)
					{
						build += "<b><color=#ff0000>This build expired on: " + date + "</color></b>\n";
					}
					else
					{
						build += "<b>Build expires on: " + date + "</b>\n";
					}
				}
			}

			// The localized footer is fetched again on every call, which is why a language change
			// only needs to call this method.
			var epilogue = Loc.Get("startmenu.epilogue", "ver", settings.GetVersionString(), "build", settings.build);
			// For example, a notification "X" makes the text build + epilogue + "\nX".
			var notification = string.IsNullOrEmpty(_notification) ? string.Empty : "\n" + _notification;

			var text = UIUtil.GetTextMesh(_go, "Version Panel/Version");
			text.text = build + epilogue + notification;
		}

		internal void OnLanguageChanged()
		{
			RefreshVersionString();
		}

		internal void OnIapInitialization()
		{
			RefreshDemoPanel();
		}

		internal void OnIapPurchase(bool success)
		{
			RefreshDemoPanel();
		}

		private void RefreshDemoPanel()
		{
			var show = false;

			UIUtil.GetChild(_go, "Demo Panel").SetActive(show);
		}

		/// <summary>
		/// Shared by all MainMenuDialog instances, and separate from TopLevelHolder's flag of the
		/// same name.
		/// </summary>
		private static bool _seen;

		private void OnPlatformLogin(bool success, bool silent)
		{
			// Re-evaluated after any platform activation, whatever success and silent say, because
			// signing in changes which of the two buttons applies.
			bool show = serv.platform.handler.ShouldShowAchievementsButton();
			UIUtil.GetChild(_go, "Main Ribbon/Buttons/Leaderboard").SetActive(show);

			var showlogin = serv.platform.handler.ShouldShowLoginButton();
			UIUtil.GetChild(_go, "Main Ribbon/Buttons/GPlay").SetActive(showlogin);
		}

		public void TransitionElementsOut()
		{
			Transition(false);
		}

		public void TransitionElementsIn()
		{
			Transition(true);
		}

		private void Transition(bool active)
		{
			// When active is true, the menu panels come back and the background is hidden. When it
			// is false, they move away and the background shows behind the holders. Each panel
			// uses opposite directions for the two cases.
			UIUtil.GetChild(_go, "Panel Background").SetActive(!active);

			var panel = UIUtil.GetChild(_go, "Logo Panel");
			UIUtil.TweenAway(panel, active ? MoveDirection.Right : MoveDirection.Left);

			panel = UIUtil.GetChild(_go, "Demo Panel");
			UIUtil.TweenAway(panel, active ? MoveDirection.Left : MoveDirection.Right);

			panel = UIUtil.GetChild(_go, "Version Panel");
			UIUtil.TweenAway(panel, active ? MoveDirection.Down : MoveDirection.Up);

			panel = UIUtil.GetChild(_go, "Main Ribbon");
			UIUtil.TweenAway(panel, active ? MoveDirection.Up : MoveDirection.Down);
			var pulse = UIUtil.GetUIComp<MainMenuPulse>(panel, "Buttons/Start");
			// Leaving the menu stops the Start-button pulse and restores the default text colour;
			// returning does not restart it.
			if(pulse != null && !active)   // we're turning off
			{
				pulse.Hide();
			}
		}
	}

	class MainMenuPulse: MonoBehaviour
	{
		public Color colorDefault = Color.white;
		public Color colorHighlight = BaseDialog.NewButtonColor;

		public bool wasShownThisSession { get; private set; }
		public bool showing { get; private set; }

		public void Show()
		{
			showing = true;
		}


		public void Hide()
		{
			showing = false;
			SetTextColor(colorDefault);
		}

		void Update()
		{
			if(!showing)
				return;

			// The squared sine swings between 0 and 1 with a period of π seconds: at t≈1.57 s the
			// tween is 1 (full highlight), and at t≈3.14 s it is 0 (default). Real time keeps the
			// pulse running when the time scale is zero.
			float tween = (float)Math.Sin(Time.realtimeSinceStartup);
			tween *= tween;
			var c = Color.Lerp(colorDefault, colorHighlight, tween);
			SetTextColor(c);
		}

		private void SetTextColor(Color c)
		{
			// Colours every TextMeshProUGUI under this object recursively, so the pulse works
			// whether it sits on a card or on a button.
			gameObject.WalkChildren(tr=>
			{
				var mesh = tr.GetComponent<TextMeshProUGUI>();
				if(mesh != null)
					mesh.color = c;
			}, recurse:true);
		}
	}
}
