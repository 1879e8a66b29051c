/*
 * Keeps the popups and the dialogs on screen. Popups form a stack: adding one deactivates the
 * one below it (which may stay visible, see BasePopup) and removing the top one activates the
 * next; any popup may be removed, not only the top. Dialogs shown through here are kept in the
 * order they were shown. The multi-sprite cache serves the UI's sprites.
 */
using System.Collections.Generic;
using Game.UI;
using Game.UI.Popups;
using MideTra.Util;

namespace Game.Services
{
	public class DialogService : MideTra.Services.IService
	{
		private List<BasePopup> _popups;
		private List<BaseDialog> _dialogs;

		public MultiSpriteCache multisprites { get; private set; }

		/// <summary>
		/// Called after a popup has been added and activated; TopPopupUnsafe is that popup.
		/// </summary>
		public Listeners OnPopupAdded { get; private set; }

		public void Initialize()
		{
			_popups = new List<BasePopup>();
			_dialogs = new List<BaseDialog>();
			OnPopupAdded = new Listeners();
			multisprites = new MultiSpriteCache();
			multisprites.Initialize();
		}

		public void Release()
		{
			while (_popups.Count > 0)
			{
				RemoveTopPopup();
			}
			while (_dialogs.Count > 0)
			{
				HideDialog(_dialogs[_dialogs.Count - 1]);
			}
			OnPopupAdded.Clear();
			multisprites.Release();
			multisprites = null;
		}

		// popups ..................................

		/// <summary>
		/// The top popup, or null; "unsafe" because it may be any kind of popup.
		/// </summary>
		public BasePopup TopPopupUnsafe
		{
			get { return _popups.Count > 0 ? _popups[_popups.Count - 1] : null; }
		}

		public int PopupCount
		{
			get { return _popups.Count; }
		}

		public void AddPopup(BasePopup popup)
		{
			var below = TopPopupUnsafe;
			if (below != null)
			{
				below.OnDeactivated();
			}
			_popups.Add(popup);
			popup.OnPushed(this);
			popup.OnActivated();
			OnPopupAdded.Invoke();
		}

		public void AddPopup<T>() where T : BasePopup, new()
		{
			AddPopup(new T());
		}

		public void RemovePopup(BasePopup popup)
		{
			int index = _popups.IndexOf(popup);
			if (index < 0)
			{
				return;
			}
			bool wastop = index == _popups.Count - 1;
			_popups.RemoveAt(index);
			if (wastop)
			{
				popup.OnDeactivated();
			}
			popup.OnPopped();
			if (wastop && _popups.Count > 0)
			{
				TopPopupUnsafe.OnActivated();
			}
		}

		public void RemoveTopPopup()
		{
			var top = TopPopupUnsafe;
			if (top != null)
			{
				RemovePopup(top);
			}
		}

		/// <summary>
		/// Closes the top popup if it may be cancelled. True when there was a popup, so the cancel
		/// goes no further even if the popup refused it.
		/// </summary>
		public bool TryCancelTopPopup()
		{
			var top = TopPopupUnsafe;
			if (top == null)
			{
				return false;
			}
			if (top.canBeCanceled)
			{
				top.Close();
			}
			return true;
		}

		/// <summary>
		/// Brings the top popup in front of UI made after it (e.g. a HUD built while it showed).
		/// </summary>
		public void RefreshTopPopup()
		{
			var top = TopPopupUnsafe;
			if (top != null && top.go != null)
			{
				top.go.transform.SetAsLastSibling();
			}
		}

		// dialogs .................................

		/// <summary>
		/// The dialog shown last through ShowDialog and not yet hidden, or null.
		/// </summary>
		public BaseDialog TopDialogUnsafe
		{
			get { return _dialogs.Count > 0 ? _dialogs[_dialogs.Count - 1] : null; }
		}

		public void ShowDialog(BaseDialog dialog)
		{
			_dialogs.Remove(dialog);
			_dialogs.Add(dialog);
			dialog.Show();
		}

		public void HideDialog(BaseDialog dialog)
		{
			_dialogs.Remove(dialog);
			dialog.Hide();
		}
	}
}
