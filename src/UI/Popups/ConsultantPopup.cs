using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using System;
using System.Collections.Generic;
using System.Text;

using Game.UI.Popups;
using Game.UI.Session;
using Game.Util;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Sim;

namespace Game.UI.Popups
{
	public class ConsultantPopup : BasePopup 
	{
		protected override GameObject CreateAndAttachGameObject()
		{
			return UIUtil.MakeUIPrefab(UIPrefab.ConsultantPopup, UIUtil.FindCanvas());
		}

		protected override void InitializeGameObject()
		{
			_scrollview = _go.GetChild ("Panel/Scroll View");
			_sb = new StringBuilder();

			Button closeButton = _go.GetButton("Panel/Close Button");
			closeButton.onClick.SetListener(Close);

			_go.GetTextMesh("Panel/Title").text = Loc.Get("cons.title");
			_go.GetTextMesh("Panel/Description").text = Loc.Get("cons.description");

			// Uses a sequncer to do the card builds across frames (delta time).
			// To do the whole thing at once is not recognized that well for some reason on some platforms (even Editor)
			// Use delta time so that it will scale across frame rate / performance.
			_sequencer = new ActionSequencer ();
			_sequencer.Initialize ();
			GenerateContents ();
			RefreshContents();

			manager.onUpgradesChanged.Add (OnUpgradesChange);
			Game.ctx.sim.player.OnCashChange.Add(OnCashChange);
			Game.ctx.sim.player.OnTokenChange.Add(OnTokenChange);

			ScrollGradient gradient = _scrollview.GetComponent< ScrollGradient> ();
			gradient.Initialize ( _scrollview.GetComponent<ScrollRect>() );
		}

		protected override void ReleaseGameObject()
		{
			RemoveAllEntries (_scrollview);
			Game.ctx.sim.player.OnTokenChange.Remove(OnTokenChange);
			Game.ctx.sim.player.OnCashChange.Remove(OnCashChange);
			manager.onUpgradesChanged.Remove (OnUpgradesChange);
			_go.GetButton("Panel/Close Button").onClick.RemoveAllListeners();
			_sb = null;
			_scrollview = null;
		}

		private void RemoveAllEntries(GameObject scrollview)
		{
			// Popup:Card:Description handles and manages the show/hide and banner icons
			GameObject contentslist = scrollview.GetChild ("Contents");
			foreach(Transform card in contentslist.transform)
			{
				CollapsingPanelLayout panel = card.gameObject.GetUIComp<CollapsingPanelLayout>( "Card/Description");
				panel.OnShow.Remove (CollapseUtils.ToggleBanners);
				panel.OnShow.Remove (CollapseUtils.ToggleStatus);
				panel.OnHide.Remove (CollapseUtils.ToggleBanners);
				panel.OnHide.Remove (CollapseUtils.ToggleStatus);
				UnityEngine.Object.Destroy(card.gameObject);
			}
		}

		private class UpgradeContext : MonoBehaviour
		{
			public ConsultantUpgradeDefinition up;
		}

		private ConsultantManager manager { get { return Game.ctx.sim.consultants; } }

		private GameObject _scrollview;
		private static StringBuilder _sb;
		private ActionSequencer _sequencer;

		private void GenerateContents()
		{
			GameObject contents = _scrollview.GetChild ("Contents");

			// Generate cards for visible + available upgrades, sorted by cost
			// To do so, we must generate card-contexts
			var consultantDefs = Game.serv.globals.settings.economy.consultants;
			var consultantUpgrades = new List<ConsultantUpgradeDefinition>();
			foreach (var upgradeGroup in consultantDefs)
			{
				// skip an upgrade group if we can't see it
				if (! upgradeGroup.visreqs.AllSatisfied())
					continue;

				// Collect visible upgrades for later sort
				foreach (var upgrade in upgradeGroup.upgrades)
				{
					// skip an upgrade if we can't see it
					if (! upgrade.visreqs.AllSatisfied())
						continue;

					// Assign image
					upgrade.imagename = upgradeGroup.imagename;

					// Collect
					consultantUpgrades.Add(upgrade);
				}
			}
			consultantUpgrades.Sort();
			// Build the first cards right away and queue the rest across frames
			for (int x = 0; x < 4 && x < consultantUpgrades.Count; x++)
				MakeCard (contents, consultantUpgrades [x]);
			
			for( int x = 4, len = consultantUpgrades.Count; x < len; x++ )
				QueueMakeCard (contents, consultantUpgrades [x]);

			_sequencer.Add (RefreshContents);
			go.AttachSFXToAllButtons ();
		}

		private void QueueMakeCard(GameObject container, ConsultantUpgradeDefinition def)
		{
			_sequencer.Add( () => 
				{  // MakeCard could take frames to deal with, need to check while showing between within an event or frame
					if( !showing )
						return;
					MakeCard (container, def);
				});
		}
			
		private void MakeCard(GameObject container, ConsultantUpgradeDefinition upgrade)
		{
			// Create card hierarchy
			GameObject cardContainer = UIUtil.MakeUIPrefab(UIPrefab.CollapsingCard, container);
			// Attach card-context
			UpgradeContext cardContext = cardContainer.AddComponent<UpgradeContext>();
			cardContext.up = upgrade;
			// Convenience
			GameObject card = cardContainer.GetChild("Card");
			CollapsingPanelLayout collapse = cardContainer.GetUIComp<CollapsingPanelLayout>( "Card/Description");

			// Attach card actions
			cardContainer.GetButton("Card").onClick.AddListener(() => 
				{
					collapse.Toggle();
				});

			collapse.OnShow.Add (CollapseUtils.ToggleBanners);
			collapse.OnShow.Add (CollapseUtils.ToggleStatus);
			collapse.OnHide.Add (CollapseUtils.ToggleBanners);
			collapse.OnHide.Add (CollapseUtils.ToggleStatus);

			CollapseUtils.SetImages (card, UIPrefab.CollapsingCardSpriteHolder);
			CollapseUtils.CreateImageSprites (card, upgrade.imagename, null, upgrade.overlayname);
		}


		private void OnCashChange(Money before, Money after) { RefreshContents(); } 
		private void OnTokenChange(TokenType type, int before, int after) { RefreshContents(); }
		private void OnUpgradesChange() { RefreshContents(); }

		private void OnUpgradeClick(UpgradeContext ctx)
		{
			manager.PayAndActivateUpgrade(ctx.up);
			Close();
		}


		public void RefreshContents()
		{
			if (!showing)
				return;
			// Update text for all children
			GameObject contents = _scrollview.GetChild("Contents");
			foreach (Transform entry in contents.transform)
				RefreshCard(entry.gameObject);
		}

		private void RefreshCard(GameObject entry)
		{
			// Get context
			UpgradeContext ctx = entry.GetComponent<UpgradeContext>();
			if (ctx == null)
				return;

			ConsultantUpgradeDefinition def = ctx.up;
			// Convenience
			GameObject card = entry.GetChild("Card");

			// Title
			CollapseUtils.SetTitle(card, Loc.Get(def.locname));

			// Description
			string description = GetCardText(ctx);
			CollapseUtils.SetDescription (card, description);

			// Status text
			string status;
			if (manager.IsUpgradeActive (ctx.up))
				status = Loc.Get ("cons.built.upgrade");
			else if (manager.CanUpgradeBeActivated (ctx.up)) 
			{
				int cost = manager.GetUpgradeCost (ctx.up);
				status = FeedbackUtil.MakeTokenCostFeedbackString (TokenType.Favors, -cost);
			} 
			else 
			{
				status = FeedbackUtil.MakeIconFeedbackString (false, Loc.Get ("cons.built.upgrade.unable"));
			}

			CollapseUtils.SetStatus (card, status);

			// Button
			RefreshButton(card, ctx);

			SetBands (card, ctx);
		}

		private string GetCardText(UpgradeContext ctx)
		{
			if ( Game.ctx.sim.consultants.IsUpgradeActive(ctx.up))
			{
				_sb.AppendLine(Loc.Get("cons.built.upgrade"));
				_sb.AppendLine();
				_sb.AppendLine(manager.GetUpgradeInfo(ctx.up));
			}
			else
			{
				_sb.AppendLine(manager.GetUpgradeInfo(ctx.up));
				_sb.AppendLine();

				// Show upgrade cost
				int cost = manager.GetUpgradeCost(ctx.up);
				_sb.AppendLine( FeedbackUtil.MakeTokenCostFeedbackString(TokenType.Favors, -cost));

				// Show unmet requirements; don't check max count, level req, or things we already own
				// because that's covered in the other status text
				FeedbackUtil.PopulateGameStateRequirements(ctx.up.reqs, _sb, 1);
			}

			return _sb.ToStringAndReset();
		}

		private void RefreshButton(GameObject card, UpgradeContext ctx)
		{
			bool amOwned = manager.IsUpgradeActive(ctx.up);
			if (amOwned)
			{
				// If owned, hide button
				card.GetChild("Description/Contents/Button").SetActive(false);
				return;
			}

			bool canBeActivated = manager.CanUpgradeBeActivated(ctx.up);
			string txt = canBeActivated ? Loc.Get("cons.built.upgrade.activate") : Loc.Get("cons.built.upgrade.unable").ColorifyTextMesh("808080FF");

			CollapseUtils.SetButton(card, txt, canBeActivated, () =>
				{
					OnUpgradeClick(ctx);
				});
		}

		private void SetBands(GameObject card, UpgradeContext ctx) 
		{
			bool amOwned = manager.IsUpgradeActive(ctx.up);
			CollapseUtils.CardIcon icon;
			if (amOwned) {
				icon = CollapseUtils.CardIcon.ConsultantsActive;
			} else if (manager.CanUpgradeBeActivated (ctx.up)) {
				icon = CollapseUtils.CardIcon.ConsultantsAvailable;
			} else {
				icon = CollapseUtils.CardIcon.Lock;
			}

			CollapseUtils.SetBandIcon (card, icon);
		}

	}
}
