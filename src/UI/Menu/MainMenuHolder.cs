/*
 * Base for the panels that stack over the main menu; each is built from its own prefab on the
 * canvas and tracked in the menu's holders stack. The stack callbacks drive visibility: activation
 * shows the panel and slides its container in, and deactivation slides it out and hides it.
 * Pushing or popping a top-level holder moves the main menu's own panels out or back in.
 * Subclasses call base.InitializeGameObject first so _cards and the back button are wired before
 * they fill in cards, and they navigate deeper with PushToMenu.
 */
using Game.UI.Popups;
using Game.Util;
using MideTra.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Code.Music;

namespace Game.UI.Menu
{
	public class MainMenuHolder: BaseDialog, ISmartStackElement
	{
		private UIPrefab _prefab;
		protected MainMenuDialog _menu;
		/// <summary>
		/// Card container under Container/Scroll View; it is set in InitializeGameObject and null
		/// before that.
		/// </summary>
		protected GameObject _cards;

		/// <summary>
		/// Seconds for the container to tween in or out.
		/// </summary>
		private const float TWEEN_TIME = 0.4f;

		public MainMenuHolder(UIPrefab prefab, MainMenuDialog menu): base(false)
		{
			_prefab = prefab;
			_menu = menu;
		}

		/// <summary>
		/// Holders that should push the main menu panels aside override this to return true.
		/// </summary>
		protected virtual bool _toplevel => false;

		protected override GameObject CreateGameObject()
		{
			var canvas = UIUtil.FindCanvas();
			var go = UIUtil.MakeUIPrefab(_prefab, canvas);
			return go;
		}

		protected override void InitializeGameObject()
		{
			_cards = UIUtil.GetChild(_go, "Container/Scroll View/Cards");
			UIUtil.GetButton(_go, "Back Button").onClick.SetListener(OnBack);
		}

		protected override void ReleaseGameObject()
		{
		}

		protected override UIEffectType GetDialogSound(bool open)
		{
			// Holders open and close without a sound.
			return UIEffectType.None;
		}

		protected void OnBack()
		{
			// Pops the top holder from the menu's stack.
			_menu.holders.Pop();
		}

		public virtual void TweenIn()
		{
			Show();

			var group = UIUtil.GetChild(_go, "Container");
			// The back button appears only once the slide-in has finished.
			group.MoveAndTweenBack(MoveDirection.Up, () => ToggleBack(true), TWEEN_TIME);
		}

		public virtual void TweenOut()
		{
			// The back button stays visible only while more than one holder is stacked, and the
			// panel hides when the slide-out ends.
			ToggleBack(_menu.holders.Count > 1);

			var group = UIUtil.GetChild(_go, "Container");
			group.TweenAway(MoveDirection.Up, Hide, TWEEN_TIME);
		}

		private void ToggleBack(bool active)
		{
			UIUtil.GetChild(_go, "Back Button").SetActive(active);
		}

		public virtual void OnPushed(object stack)
		{
			if(_toplevel)
				_menu.TransitionElementsOut();
		}
		public virtual void OnPopped()
		{
			if(_toplevel)
				_menu.TransitionElementsIn();
		}

		public void OnActivated()
		{
			TweenIn();
		}

		public void OnDeactivated()
		{
			TweenOut();
		}

		protected void PushToMenu(MainMenuHolder holder)
		{
			_menu.holders.Push(holder);
		}
	}
}
