/*
 * Timed HUD ticker entries and the panel that stacks them vertically. An entry's GameObject exists
 * only from BeforeTweeningIn, when the panel adds it, until AfterTweeningOut, after it slides off
 * or at shutdown. On each real clock tick the panel counts down every entry's timeleft and removes
 * one expired entry. Add and removal mark the panel dirty, so the next OnGUI pass re-sorts the
 * list and tweens each entry to its stacked position.
 */
using System;
using System.Collections.Generic;
using Game.Services;
using Game.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI.Session.HUD
{
	public abstract class TickerEntry : IComparable<TickerEntry>
	{
		public GameObject go;
		public TickerPanel panel;
		public float enqtime;
		public float deqtime;
		/// <summary>
		/// Seconds left before the panel expires this entry; positive infinity never reaches zero.
		/// </summary>
		public float timeleft;
		public bool ispersistent;

		protected abstract GameObject CreateGameObject (GameObject container);
		protected abstract void InitializeGameObject ();
		protected abstract void ReleaseGameObject ();

		public TickerEntry (float maxageseconds)
		{
			timeleft = maxageseconds;
		}

		public virtual MoveDirection TweenOutDirection
		{
			get {
				return MoveDirection.Right;
			}
		}

		protected virtual GameObject DestroyGameObject ()
		{
			go.transform.SetParent(null);
			UnityEngine.Object.Destroy(go);
			return null;
		}

		public virtual void BeforeTweeningIn (TickerPanel panel)
		{
			this.panel = panel;
			this.go = this.CreateGameObject (panel.container);
			// The tiny random offset makes equal enqueue times unlikely, so CompareTo seldom
			// returns 0 for two different entries.
			this.enqtime = Time.timeSinceLevelLoad + UnityEngine.Random.Range (0, 0.001f);
			this.InitializeGameObject ();
		}

		public virtual void AfterTweeningOut ()
		{
			this.ReleaseGameObject ();
			// DestroyGameObject returns null, which clears the reference to the destroyed object.
			this.go = this.DestroyGameObject ();
			this.panel = null;
			this.deqtime = Time.timeSinceLevelLoad;
		}

		public bool OnScreen
		{
			get { return (this.panel != null); }
		}

		/// <summary>
		/// Orders entries with infinite lifetimes first, then by ascending timeleft, so an entry
		/// with 5 seconds left sorts above one with 30.
		/// </summary>
		public int CompareTo (TickerEntry other)
		{
			// Equal times, including two infinite ones, fall back to enqueue order, earliest
			// first.
			if (this.timeleft == other.timeleft)
			{
				if (this.enqtime < other.enqtime)
				{
					return -1;
				}
				else if (this.enqtime > other.enqtime)
				{
					return 1;
				}
				return 0;
			}

			if (float.IsPositiveInfinity (this.timeleft))
			{
				return -1;
			}
			if (float.IsPositiveInfinity (other.timeleft))
			{
				return 1;
			}

			if (this.timeleft < other.timeleft)
			{
				return -1;
			}
			else if (this.timeleft > other.timeleft)
			{
				return 1;
			}
			return 0;
		}
	}

	public class TickerEntryText : TickerEntry
	{
		public static readonly string ICON_INFO = "ticker.icon.info";
		public static readonly string ICON_CONTRACT = "ticker.icon.contract";
		public static readonly string ICON_BULLDOZER = "ticker.icon.bulldozer";
		public static readonly string ICON_PRESTIGE = "ticker.icon.prestige";

		public string iconkey { get; protected set; }
		public string text { get; protected set; }
		public Action callback { get; protected set; }

		/// <summary>
		/// A plain info ticker with no callback, so its examine button stays hidden.
		/// </summary>
		public TickerEntryText (string text, float seconds) : this (
				iconkey: ICON_INFO,
				text: text,
				callback: null,
				seconds: seconds)
		{
		}

		public TickerEntryText (string iconkey, string text, Action callback, float seconds) : base (seconds)
		{
			this.iconkey = iconkey;
			this.text = text;
			this.callback = callback;
		}

		protected override GameObject CreateGameObject (GameObject container)
		{
			return UIUtil.MakeUIPrefab (UIPrefab.TickerEntryText, container);
		}

		protected override void InitializeGameObject ()
		{
			UIUtil.GetTextMesh (go, "Icon/Text").text = Loc.Get (iconkey);
			UIUtil.GetTextMesh (go, "VPanel/Text").text = text;

			var button = UIUtil.GetUIComp<Button>(go, "VPanel/Button");
			// The examine button appears only when a callback exists; the whole entry is clickable
			// either way.
			button.gameObject.SetActive (callback != null); // unless someone cares later, registers the button click on the whole go
			UIUtil.GetButtonTextMesh (button).text = Loc.Get ("button.examine");

			// Both the button and the entry body run this: they invoke the callback if one is set,
			// then tween the entry off.
			var listener = new UnityAction(() => {
				if ( callback != null ){
					callback();
				}
				this.OnClose();
			});

			if ( callback != null ) {
				button.onClick.SetListener(listener);
			}

			go.GetComponent<Button>().onClick.SetListener(listener);
		}

		protected override void ReleaseGameObject ()
		{
			UIUtil.GetButton (this.go, "VPanel/Button").onClick.RemoveAllListeners ();
			this.go.GetComponent<Button>().onClick.RemoveAllListeners ();
			// Dropping the callback stops a released entry from holding on to it.
			callback = null;
		}

		private void OnClose()
		{
			// Removes the entry through the HUD's ticker panel rather than through the panel
			// field.
			Game.ctx.hud.tickers.Remove(this, false);
		}
	}

	public class TickerEntryQuest : TickerEntry
	{
		public global::Game.Services.Settings.QuestDefinition def { get; protected set; }
		public bool mandatory { get; private set; }

		private ProgressBar _progress;

		/// <summary>
		/// An infinite lifetime keeps the entry until its quest completes or is cancelled.
		/// </summary>
		public TickerEntryQuest (global::Game.Services.Settings.QuestDefinition def) : base (float.PositiveInfinity)
		{
			this.def = def;
			this.mandatory = def.mandatory;
		}

		protected override GameObject CreateGameObject (GameObject container)
		{
			return UIUtil.MakeUIPrefab (UIPrefab.TickerEntryQuest, container);
		}

		protected override void InitializeGameObject ()
		{
			go.GetComponent<Button> ().onClick.SetListener(delegate {
				Game.serv.dialogs.AddPopup (new global::Game.UI.Session.Quests.QuestPopup (this.def));
			});
			_progress = new ProgressBar (UIUtil.GetChild(go, "Progress Bar").GetComponent<Slider>());

			// These handlers are removed in ReleaseGameObject, so they live exactly as long as the
			// GameObject.
			Game.ctx.quest.onQuestComplete.Add (OnQuestComplete);
			Game.ctx.quest.onQuestCancel.Add (OnQuestCancel);
			Game.ctx.quest.onQuestProgress.Add (OnQuestProgress);

			// Fills the progress bar once from the active quest record; later updates arrive
			// through OnQuestProgress.
			this.RefreshContents (Game.ctx.quest.FindActiveQuestUnsafe (def.id));

			string locicon = Game.ctx.quest.settings.FindItem (def.id).locicon;
			if (locicon != null)
			{
				UIUtil.GetTextMesh (go, "Icon").text = Loc.Get(locicon);
			}
			else {
				UIUtil.GetTextMesh (go, "Icon").text = "?";
				Logger.Warning ("Missing quest icon for quest: " + this.def);
			}
		}

		protected override void ReleaseGameObject ()
		{
			Game.ctx.quest.onQuestComplete.Remove (OnQuestComplete);
			Game.ctx.quest.onQuestCancel.Remove (OnQuestCancel);
			Game.ctx.quest.onQuestProgress.Remove (OnQuestProgress);

			this.go.GetComponent<Button> ().onClick.RemoveAllListeners ();
		}

		public override MoveDirection TweenOutDirection
		{
			get { return MoveDirection.Left; }
		}

		private void OnQuestComplete (global::Game.Session.Quests.QuestCompletedRecord record)
		{
			if (record.id == this.def.id)
			{
				// Tweens the entry off; AfterTweeningOut then unsubscribes these handlers.
				Game.ctx.hud.questpanel.Remove (this, false);
			}
		}

		private void OnQuestCancel (global::Game.Session.Quests.QuestActiveRecord record)
		{
			if (record.id == this.def.id)
			{
				Game.ctx.hud.questpanel.Remove (this, false);
			}
		}

		private void OnQuestProgress (global::Game.Session.Quests.QuestActiveRecord record)
		{
			if (record.id == this.def.id)
			{
				this.RefreshContents (record);
			}
		}

		private void RefreshContents (global::Game.Session.Quests.QuestActiveRecord record)
		{
			// Progress is looked up by quest id rather than read from the record's fields.
			_progress.percentage = Game.ctx.quest.ProduceActiveQuestProgress (record.id);
		}
	}

	public class TickerPanel : BaseDialog
	{
		protected List<TickerEntry> _entries;
		public int spacing = 10;

		public TickerPanel () : base(true)
		{
		}

		protected override GameObject CreateGameObject ()
		{
			return UIUtil.MakeUIPrefab (UIPrefab.TickerPanel, UIUtil.FindCanvas());
		}

		protected override void InitializeGameObject ()
		{
			Game.ctx.clock.onRealTick.Add (this.OnClockTick);
			TickerUpdateComponent updater = _go.AddComponent<TickerUpdateComponent> ();
			updater.onGuiCallback = this.RepositionDirtyEntries;
			_entries = new List<TickerEntry> ();
		}

		protected override void ReleaseGameObject ()
		{
			// Removes entries from the end with shutdown set, which destroys each one at once
			// without tweening. Each Remove shrinks the list until it is empty.
			while (_entries.Count > 0)
			{
				this.Remove (_entries [_entries.Count - 1], shutdown: true);
			}
			_entries = null;
			Game.ctx.clock.onRealTick.Remove (this.OnClockTick);
		}

		public GameObject container { get { return _go; } }
		public int count { get { return _entries.Count; } }
		public List<TickerEntry> GetTickersUnsafe () { return _entries; }

		public virtual Vector2 GetTickerStartingOffset (TickerEntry entry, float yposition)
		{
			return new Vector2 (UIUtil.GetUIElementRect (_go).width, yposition);
		}

		public virtual void Add (TickerEntry ticker)
		{
			_entries.Add (ticker);
			ticker.BeforeTweeningIn (this);
			// Sorts before finding the new entry so its starting y matches the slot that the
			// relayout will tween it to.
			_entries.Sort ();

			// calculate starting position
			float ypos = 0;
			foreach (TickerEntry t in _entries)
			{
				if (t == ticker)
				{
					break;
				}
				var size = UIUtil.GetUIElementRect (t.go);
				ypos -= (size.height + this.spacing);
			}

			// resume layout
			Transform t2 = ticker.go.transform;
			// The base panel starts entries one panel width to the right. RefreshEntries then
			// tweens them in to x = 0.
			t2.localPosition = GetTickerStartingOffset (ticker, ypos);
			UnityKluges.KlugeGoddamnUnity2017LocalPositionBug (ticker.go);
			t2.SetAsLastSibling ();
			this.RefreshEntries ();
		}

		/// <summary>
		/// With shutdown set, the slide-out animation is skipped and the object is destroyed
		/// immediately.
		/// </summary>
		public void Remove (TickerEntry ticker, bool shutdown=false)
		{
			_entries.Remove (ticker);
			if (shutdown)
			{
				ticker.AfterTweeningOut ();
			}
			else {
				this.TweenTickerOffScreen (ticker);
			}
		}

		internal void OnClockTick ()
		{
			// Uses unscaled delta time, so the time scale does not affect how fast entries expire.
			float deltaTime = Time.unscaledDeltaTime;
			TickerEntry anyExpired = null;
			for (int i = 0; i < _entries.Count; i++)
			{
				var ticker = _entries [i];
				ticker.timeleft -= deltaTime;

				// Every entry's timer keeps decreasing, but only the first expired entry in list
				// order is picked.
				if (ticker.timeleft <= 0 && anyExpired == null)
				{
					anyExpired = ticker;
				}
			}

			// Only expire one ticker per frame, to limit animation slop
			if ( anyExpired != null ) {
				// Any other expired entries are removed on later ticks, one per tick.
				this.Remove (anyExpired);
			}
		}

		internal void RepositionDirtyEntries ()
		{
			float ypos = 0;
			_entries.Sort ();
			foreach (TickerEntry t in _entries)
			{
				this.TweenTickerToListPosition (t, ypos);
				var size = UIUtil.GetUIElementRect (t.go);
				ypos -= (size.height + this.spacing);
			}
		}

		protected void RefreshEntries ()
		{
			_go.GetComponent<TickerUpdateComponent>().dirty = true;
		}

		private void TweenTickerToListPosition (TickerEntry ticker, float y)
		{
			// Cancels any running tween first so two moves don't fight over the position.
			LeanTween.cancel (ticker.go);
			LeanTween.moveLocal (ticker.go, new Vector3(0, y, 0), 0.2f)
				.setEase (LeanTweenType.easeOutQuad);
		}

		private void TweenTickerOffScreen (TickerEntry ticker)
		{
			// Moving the entry to the first sibling draws it behind the others while it slides
			// away.
			ticker.go.transform.SetAsFirstSibling ();

			LeanTween.cancel (ticker.go);
			UIUtil.TweenAway (ticker.go, ticker.TweenOutDirection, delegate {
				ticker.AfterTweeningOut ();
				// Relays out only after the entry is gone, so the remaining entries close the gap.
				this.RefreshEntries ();
			}, 0.2f);
		}

		private class TickerUpdateComponent : MonoBehaviour
		{
			public Action onGuiCallback;
			public bool dirty;
			public void OnGUI ()
			{
				// The dirty flag merges many Add or Remove calls into a single reposition per
				// OnGUI call.
				if (this.dirty)
				{
					this.dirty = false;
					this.onGuiCallback ();
				}
			}
		}
	}
}
