/*
 * Quest tickers slide in from the left edge. They are ordered with non-mandatory quests first,
 * then by quest id, and otherwise follow the base panel's add-then-relayout flow.
 */
using Game.Util;
using UnityEngine;

namespace Game.UI.Session.HUD
{
	public class QuestPanel : TickerPanel
	{
		public QuestPanel ()
		{
		}

		protected override GameObject CreateGameObject ()
		{
			return UIUtil.MakeUIPrefab (UIPrefab.QuestPanel, UIUtil.FindCanvas());
		}

		public override Vector2 GetTickerStartingOffset (TickerEntry entry, float yposition)
		{
			var panelsize = UIUtil.GetUIElementRect (_go);
			var entrysize = UIUtil.GetUIElementRect (entry.go);
			// Places the entry a full panel width plus its own width to the left, so it starts off
			// screen.
			return new Vector2 (-(panelsize.x + entrysize.width), yposition);
		}

		public override void Add (TickerEntry ticker)
		{
			_entries.Add (ticker);
			ticker.BeforeTweeningIn (this);
			_entries.Sort (SortTickers);

			// calculate starting position
			float ypos = 0;
			// Sums the height plus spacing of every entry sorted above the new one to find its
			// slot. For example, two 50-high entries with spacing 10 give -120.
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
			t2.localPosition = this.GetTickerStartingOffset (ticker, ypos);
			UnityKluges.KlugeGoddamnUnity2017LocalPositionBug (ticker.go);
			t2.SetAsLastSibling ();
			this.RefreshEntries ();
		}

		/// <summary>
		/// Casts both entries to TickerEntryQuest, so this panel expects to hold only quest
		/// entries.
		/// </summary>
		private static int SortTickers(TickerEntry a, TickerEntry b)
		{
			// Non-mandatory sorts before mandatory, then lexicographical
			var aquest = a as TickerEntryQuest;
			var bquest = b as TickerEntryQuest;
			if ( aquest.mandatory && !bquest.mandatory ){
				return 1;
			} else if ( bquest.mandatory && !aquest.mandatory ){
				return -1;
			} else {
				return aquest.def.id.CompareTo(bquest.def.id);
			}
		}
	}
}
