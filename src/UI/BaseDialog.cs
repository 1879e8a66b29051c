/*
 * Base of the HUD dialogs, drawers and menu holders. Show makes the dialog's object from its prefab
 * (CreateGameObject, InitializeGameObject); Hide releases and destroys it again (ReleaseGameObject),
 * so a hidden dialog has no object. Initialize and Release bracket the dialog's whole lifetime.
 */
using Assets.Code.Music;
using UnityEngine;

namespace Game.UI
{
	public abstract class BaseDialog
	{
		/// <summary>
		/// Highlight colour of buttons that the player has not tried yet (ribbon orange).
		/// </summary>
		public static readonly Color NewButtonColor = new Color(1f, 0.647f, 0f, 1f);

		protected GameObject _go;
		protected bool _silent;
		protected bool _shuttingDown;
		private bool _releasing;

		public bool showing { get; private set; }

		public BaseDialog(bool silent)
		{
			_silent = silent;
		}

		protected abstract GameObject CreateGameObject();
		protected abstract void InitializeGameObject();
		protected abstract void ReleaseGameObject();

		internal virtual void Initialize()
		{
		}

		internal virtual void Release()
		{
			showing = false;
			DestroyGameObject();
		}

		/// <summary>
		/// From now on the dialog is closing for good: hiding skips any animation.
		/// </summary>
		public void MarkShutdown()
		{
			_shuttingDown = true;
		}

		public void Show()
		{
			if (showing)
			{
				return;
			}

			showing = true;
			if (_go == null)
			{
				_go = CreateGameObject();
				InitializeGameObject();
			}
			else
			{
				// shown again while still tweening away
				LeanTween.cancel(_go);
			}

			_go.SetActive(true);
			PlayDialogSound(true);
			OnShow();
		}

		public void Hide()
		{
			if (!showing)
			{
				return;
			}

			showing = false;
			if (!_shuttingDown)
			{
				PlayDialogSound(false);
			}
			OnHide();
		}

		public virtual void OnShow()
		{
		}

		/// <summary>
		/// Called by Hide; the base version takes the object down, overrides may do so later (after a tween).
		/// </summary>
		public virtual void OnHide()
		{
			if (!showing)
			{
				DestroyGameObject();
			}
		}

		protected virtual UIEffectType GetDialogSound(bool open)
		{
			return open ? UIEffectType.DialogOpen : UIEffectType.DialogClose;
		}

		private void PlayDialogSound(bool open)
		{
			if (_silent)
			{
				return;
			}

			var effect = GetDialogSound(open);
			if (effect != UIEffectType.None)
			{
				Game.serv.audio.PlayUISFX(effect);
			}
		}

		private void DestroyGameObject()
		{
			if (_go == null || _releasing)
			{
				return;
			}

			_releasing = true;
			ReleaseGameObject();
			Object.Destroy(_go);
			_go = null;
			_releasing = false;
		}
	}
}
