/*
 * Builds and keeps current a scrolling popup of golden-age options that the player can buy with
 * buzz tokens. On open it gathers the visible options from settings, sorts them and builds one
 * collapsible card per option. The first few cards are built at once and the rest are queued on a
 * sequencer. Each card carries a context component that holds its option, and the refresh pass
 * reads that option to set the card's title, cost, status, band and button. Pressing an enabled
 * button closes the popup and starts the chosen age.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Game.Session.Sim;
using Game.Services;
using Game.Services.Settings;
using Game.UI.Popups;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Session.GoldenAge
{
	/// <summary>
	/// Attached to each generated card so that the refresh and click paths can recover which option
	/// the card shows.
	/// </summary>
	public class GoldenAgeButtonContext : MonoBehaviour
	{
		public GoldenAgeOption option;
	}

	public class GoldenAgePopup : BasePopup
	{
		private GameObject _scrollview;
		private ActionSequencer _sequencer;

		/// <summary>
		/// Read on every access, so it always reflects the sim's current golden-age state.
		/// </summary>
		private GoldenAgeManager manager { get { return Game.ctx.sim.goldenage; } }

		protected override GameObject CreateAndAttachGameObject()
		{
			return UIUtil.MakeUIPrefab(UIPrefab.GoldenAgePopup, UIUtil.FindCanvas());
		}

		protected override void InitializeGameObject()
		{
			_scrollview = _go.GetChild("Panel/Scroll View");
			_go.GetButton("Panel/Close Button").onClick.AddListener(Close);

			int tokens = Game.ctx.sim.player.GetTokens(TokenType.Buzz);
			int hours = manager.GetNextAgeDurationInGameHours();
			_go.GetTextMesh("Panel/Title").text = Loc.Get("ui.goldenage.title");
			_go.GetTextMesh("Panel/Description").text = Loc.Get("ui.goldenage.description", "current", Loc.FormatNumber(tokens), "hours", hours);

			_sequencer = new ActionSequencer();
			// Must exist before GenerateContents, which queues card builds and a refresh on it.
			_sequencer.Initialize();

			GenerateContents();
			// Fills in the cards built so far; the queued cards are refreshed later by the
			// RefreshContents call that GenerateContents queues after them.
			RefreshContents();

			Game.ctx.hud.hudclock.ForceRefreshHud();

			ScrollGradient panel = _scrollview.GetComponent<ScrollGradient>();
			panel.Initialize(_scrollview.GetComponent<ScrollRect>());
		}

		protected override void ReleaseGameObject()
		{
			// Unhooks the collapse callbacks and destroys the cards before the scroll view
			// reference is dropped.
			RemoveAllEntries(_scrollview);
			_go.GetButton("Panel/Close Button").onClick.RemoveAllListeners();
			_scrollview = null;
		}

		private void RemoveAllEntries(GameObject scrollview)
		{
			GameObject contents = scrollview.GetChild("Contents");
			foreach (Transform child in contents.transform)
			{
				// Removes exactly the four callbacks that GenerateEntry added, before the card is
				// destroyed.
				CollapsingPanelLayout cpl = child.gameObject.GetUIComp<CollapsingPanelLayout>("Card/Description");
				cpl.OnShow.Remove(CollapseUtils.ToggleBanners);
				cpl.OnShow.Remove(CollapseUtils.ToggleStatus);
				cpl.OnHide.Remove(CollapseUtils.ToggleBanners);
				cpl.OnHide.Remove(CollapseUtils.ToggleStatus);
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}

		private void GenerateContents()
		{
			GameObject contents = _scrollview.GetChild("Contents");
			RemoveAllEntries(_scrollview);

			// Flattens every option list from the buzz currency settings into one list, skipping
			// options whose visibility requirements fail; a null visreqs counts as visible.
			List<GoldenAgeOptionList> buzzOptionsList = Game.serv.globals.settings.currencies.buzz.options;
			List<GoldenAgeOption> options = new List<GoldenAgeOption>();
			foreach (var age in buzzOptionsList)
			{
				for (int i = 0, ilen = age.list.Count; i < ilen; i++)
				{
					GoldenAgeOption option = age.list[i];
					if (option.visreqs != null && !option.visreqs.AllSatisfied(null))
					{
						continue;
					}
					// Copies the owning list's image name and category onto the option object
					// itself.
					option.imagename = age.imagename;
					option.category = age.category;
					options.Add(option);
				}
			}
			// Uses GoldenAgeOption's own ordering.
			options.Sort();

			// Builds at most four cards immediately and queues the rest; for example, 10 options
			// give 4 built now and 6 queued.
			int prerender = Math.Min(4, options.Count);
			for (int i = 0; i < prerender; i++)
			{
				GenerateEntry(contents, options[i]);
			}
			for (int i = prerender, ilen = options.Count; i < ilen; i++)
			{
				QueueGenerateEntry(contents, options[i]);
			}
			// Added after every queued build, so one refresh follows the last queued card.
			_sequencer.Add(RefreshContents);

			contents.AttachSFXToAllButtons();
		}

		private void QueueGenerateEntry(GameObject container, GoldenAgeOption option)
		{
			_sequencer.Add(delegate
			{
				// Skips the build if the popup has closed before this queued action runs.
				if (!showing)
				{
					return;
				}
				GenerateEntry(container, option);
			});
		}

		private void GenerateEntry(GameObject container, GoldenAgeOption option)
		{
			GameObject card = UIUtil.MakeUIPrefab(UIPrefab.CollapsingCard, container);

			var ctx = card.AddComponent<GoldenAgeButtonContext>();
			ctx.option = option;

			GameObject images = card.GetChild("Card");
			CollapsingPanelLayout collapse = card.GetUIComp<CollapsingPanelLayout>("Card/Description");
			// Clicking the card body only expands or collapses its description; buying goes
			// through the separate button set in RefreshButton.
			card.GetButton("Card").onClick.SetListener(delegate
			{
				collapse.Toggle();
			});

			CollapseUtils.SetImages(images, UIPrefab.CollapsingCardSpriteHolder);
			CollapseUtils.CreateImageSprites(images, option.imagename, option.overlayname, null);
			collapse.OnShow.Add(CollapseUtils.ToggleBanners);
			collapse.OnShow.Add(CollapseUtils.ToggleStatus);
			collapse.OnHide.Add(CollapseUtils.ToggleBanners);
			collapse.OnHide.Add(CollapseUtils.ToggleStatus);
		}

		private void RefreshContents()
		{
			// Also guards the queued refresh against running after the popup closes.
			if (!showing) { return; }

			GameObject contents = _scrollview.GetChild("Contents");
			foreach (Transform child in contents.transform)
			{
				UpdateEntry(child.gameObject);
			}
		}

		private void UpdateEntry(GameObject entry)
		{
			GoldenAgeButtonContext ctx = entry.GetComponent<GoldenAgeButtonContext>();
			// Children without a context component are left untouched.
			if (ctx == null) { return; }

			GameObject card = entry.GetChild("Card");
			bool canPay = manager.CanPay(ctx.option);
			bool reqs = ctx.option.reqs == null || ctx.option.reqs.AllSatisfied(null);
			// The title is recoloured with the fixed colour code unless the option is both
			// affordable and has its requirements met.
			bool clickable = canPay && reqs;

			string title = Loc.Get(ctx.option.locname);
			title = clickable ? title : TextUtil.ColorifyTextMesh(title, "808080FF", true);
			CollapseUtils.SetTitle(card, title);

			CollapseUtils.SetDescription(card, GetCardText(ctx));

			string status;
			// An active age shows an "active" label in place of its price, which is passed to the
			// formatter negated.
			if (manager.IsAgeActive(ctx.option.id))
			{
				status = Loc.Get("ui.goldenage.active");
			}
			else
			{
				int cost = manager.GetAgeCost(ctx.option);
				status = FeedbackUtil.MakeCostFeedbackString(TokenType.Buzz, -cost);
			}
			CollapseUtils.SetStatus(card, status);

			RefreshButton(card, ctx, entry);
			SetBands(card, ctx, clickable);
		}

		private void SetBands(GameObject card, GoldenAgeButtonContext ctx, bool interactable)
		{
			if (manager.IsAgeActive(ctx.option.id))
			{
				CollapseUtils.SetBand(card, CollapseUtils.CardIcon.GoldenAge);
				CollapseUtils.SetBandIcon(card, CollapseUtils.CardIcon.None);
				// Converts the remaining sim seconds into calendar minutes for the time label.
				float timeLeftMinutes = manager.SimSecondsLeftUntilEndOfAge() / GameClock.SIM_SECONDS_PER_CALENDAR_MINUTE;
				card.GetTextMesh("Band/Golden Age/Time").text = Loc.TimeSpanMinutes(timeLeftMinutes);
			}
			else
			{
				CollapseUtils.SetBand(card, CollapseUtils.CardIcon.None);
				// Not clickable gives a lock; clickable while some other age is running gives no
				// icon; otherwise the golden-age icon.
				CollapseUtils.CardIcon icon = 
					!interactable ? CollapseUtils.CardIcon.Lock :
					manager.IsAnyAgeActive() ? CollapseUtils.CardIcon.None :
					CollapseUtils.CardIcon.GoldenAge;
				CollapseUtils.SetBandIcon(card, icon);
			}
		}

		private void RefreshButton(GameObject card, GoldenAgeButtonContext ctx, GameObject entry)
		{
			bool canPay = manager.CanPay(ctx.option);
			bool reqs = ctx.option.reqs == null || ctx.option.reqs.AllSatisfied(null);
			// The button also needs no age to be running, so only one age can be started from here
			// at a time.
			bool active = canPay && reqs && !manager.IsAnyAgeActive();

			string text = active ? Loc.Get("ui.goldenage.activate") : TextUtil.ColorifyTextMesh(Loc.Get("ui.goldenage.unavailable"), "808080FF", true);
			CollapseUtils.SetButton(card, text, active, delegate
			{
				OnEntryClick(entry);
			});
		}

		private string GetCardText(GoldenAgeButtonContext ctx)
		{
			// Fills the shared static builder with name, description, cost and any requirement
			// lines; ToStringAndReset empties it so the next card starts clean.
			_sb.AppendLine(Loc.Get(ctx.option.locname));
			_sb.AppendLine();
			_sb.AppendLine(Loc.Get(ctx.option.locdesc));
			_sb.AppendLine();
			int cost = manager.GetAgeCost(ctx.option);
			_sb.AppendLine(FeedbackUtil.MakeCostFeedbackString(TokenType.Buzz, -cost));

			if (ctx.option.reqs != null)
			{
				FeedbackUtil.PopulateGameStateRequirements(ctx.option.reqs, _sb, 1);
			}
			return _sb.ToStringAndReset();
		}

		private void OnEntryClick(GameObject entry)
		{
			GoldenAgeButtonContext ctx = entry.GetComponent<GoldenAgeButtonContext>();
			if (ctx == null)
			{
				Logger.Error("Invalid entry: " + entry);
				return;
			}
			
			// Closes the popup before starting the age.
			Close();
			manager.StartGoldenAge(ctx.option);
		}

		//reuse allocs
		private static StringBuilder _sb = new StringBuilder();
	}
}
