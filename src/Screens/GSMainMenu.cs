using Game.Services.Input;
using Game.Services.Platform;
using Game.UI;
using Game.UI.Popups;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Screens
{
	public class GSMainMenu : GSBase, IKeyboardHandler
	{
		private BasicKeyboardHandler _keyhandler;

		public MainMenuDialog dialog;

		public GSMainMenu() : base()
		{
		}

		public KeyboardHandler GetKeyHandler()
		{
			return _keyhandler;
		}

		public override void 	OnActivated ()
		{
			base.OnActivated ();
			dialog = new MainMenuDialog();
			dialog.Show();
			Game.instance.ReclaimMemoryAsync(true, 0);

			List<KeyInput> keyBindings = new List<KeyInput> {
				new KeyInput (KeyCode.Escape, DoRemoveTopPopup, KeyInput.PressType.Pressed)
			};
			_keyhandler = new BasicKeyboardHandler(KeyboardHandler.Priority.Lowest, keyBindings, KeyboardHandler.Fallthrough.Never);
			Game.serv.keyboard.PushHandler (this);

			Game.serv.input.Replace (new GSMainMenuInputMode(DoRemoveTopPopup));

			var stats = Game.serv.stats;

			// holds the logging of installation until the player has viewed the policy in case that hasn't happened already
			stats.waitingForPolicy = Game.serv.saveload.player.ShouldShowPolicy();
			if (stats.waitingForPolicy)
			{
				Game.serv.dialogs.AddPopup(new PrivacyPolicyPopup(() =>
				{
					Game.serv.saveload.player.MarkPolicyAsSeen(true);
                    stats.LogInstall();
					stats.waitingForPolicy = false;
				}));
			}

            if (!stats.waitingForPolicy && Game.serv.saveload.player.prefs.stats.IsFirstSession)
            {
                stats.LogInstall(); // first installation, just log right here.
            }
		}

		public override void 	OnDeactivated ()
		{
			while(Game.serv.input.Peek() is GSMainMenuInputMode)
				Game.serv.input.Pop();

			Game.serv.keyboard.RemoveHandler (this);
			_keyhandler.Reset ();
			_keyhandler = null;

			dialog.Hide();
			dialog = null;

			base.OnDeactivated ();
		}

		private void DoRemoveTopPopup()
		{
			bool result = Game.serv.dialogs.TryCancelTopPopup();
			if(result) return;

			// else
			if (!dialog.holders.IsEmpty) {
				dialog.holders.Pop ();
			} else if (Game.serv.dialogs.TopDialogUnsafe is MainMenuDialog) {
				// send the app to the background on Android
				#if UNITY_ANDROID && !UNITY_EDITOR
				try {
					var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					var unityActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");

					unityActivity.Call<bool>("moveTaskToBack", true);
				} catch(Exception) {
					// nothing we can do...
				}
				#endif
			}
		}

		private class GSMainMenuInputMode : IInputHandler{

			private Action _callback;

			public GSMainMenuInputMode(Action callback)
			{
				_callback = callback;
			}

			public void OnHandlerActivated ()
			{}

			public void OnHandlerDeactivated ()
			{
				_callback = null;
			}

			public bool OnTouch (Vector2 pos, InputPhase phase)
			{
				return false;
			}

			public bool OnZoom (Vector2? pos, float zoom, bool tween)
			{
				return false;
			}

			public bool OnPan (Vector2 delta, bool tween)
			{
				return false;
			}

			public bool OnCancel()
			{
				if (_callback != null){
					_callback();
					return true;
				}
				return false;
			}
		}
	}
}
