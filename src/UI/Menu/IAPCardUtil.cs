/*
 * Builds and refreshes purchase cards for in-app purchase definitions and sends every purchase
 * click through one gate. MakeCard instantiates a card, stores its definition in an
 * IAPCardContext, wires both the card and its button to StartPurchaseFlow, then calls RefreshCard.
 * RefreshCard reads ownership and the core-game lock to set texts, icon and interactability.
 * IAPHolder lists the cards that ShouldShowCard allows in a scroll view and refreshes them all
 * after a successful purchase; it subscribes to the purchase event on init and removes the
 * subscription on release.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Game.Services;
using Game.Services.Platform;
using Game.Services.Settings;
using Game.UI.Popups;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;
using static global::Game.Game;

namespace Game.UI.Menu
{
	public static class IAPCardUtil
	{
		public static GameObject MakeCard(IAPDefinition iap, GameObject container)
		{
			var entry = UIUtil.MakeUIPrefab(UIPrefab.PurchaseCard, container);
			// The context lets RefreshCard find the definition later from the GameObject alone.
			var context = entry.AddComponent<IAPCardContext>();
			context.def = iap;

			var card = UIUtil.GetChild(entry, "Card");

			var image = card.GetComponent<Image>();
			var sprite = serv.dialogs.multisprites.FindOrTryResourceLoad(iap.banner);
			// The prefab's banner is kept when no sprite is found for iap.banner.
			if(sprite != null)
			{
				image.sprite = sprite;
			}

			// The inner button and the card itself both start the same purchase flow.
			var button = UIUtil.GetButton(card, "Button");
			button.onClick.SetListener(()=>
			{
				StartPurchaseFlow(iap);
			});

			var cardButton = card.GetComponent<Button>();
			cardButton.onClick.SetListener(()=>
			{
				StartPurchaseFlow(iap);
			});

			var bundle = UIUtil.GetChild(card, "Bundle");
			bundle.SetActive(iap.IsAnyBundle);

			RefreshCard(entry);
			return entry;
		}

		public static void StartPurchaseFlow(PackID pack)
		{
			// Resolves the pack to its definition from the platform settings, then uses the
			// overload below.
			StartPurchaseFlow(serv.globals.settings.platform.FindIAP(pack));
		}

		public static void StartPurchaseFlow(IAPDefinition iap)
		{
			// This will be an interesting state to reach since the UI likely is disabled.
			// But just in case, blow up nicely this way.
			if(serv.iap.IsCoreGameLocked() && iap.pack != PackID.Demo)
			{
				// While the core game is locked, every pack except Demo is refused with a popup.
				// CP packs and CP bundles get the iap-locked text, and all other packs get the
				// map-locked text.
				string locKey = iap.IsCPOrCPBundle ? "iap.demo.iaplocked" : "iap.demo.maplocked";
				OkPopup.Show(Loc.Get(locKey), null);
				return;
			}

			serv.dialogs.AddPopup(new PurchasePopup(iap));
		}

		public static void RefreshCard(GameObject entry)
		{
			var context = entry.GetComponent<IAPCardContext>();
			// Children without a context are skipped, which lets RefreshAllCards run over any
			// container.
			if(context == null) return;
			bool owned = serv.iap.handler.IsOwned(context.def.pack);
			// The Demo pack is never treated as locked.
			bool locked = context.def.pack != PackID.Demo && serv.iap.IsCoreGameLocked();

			var card = UIUtil.GetChild(entry, "Card");

			var title = UIUtil.GetTextMesh(card, "Title");
			title.text = Loc.Get(context.def.locname);

			var desc = UIUtil.GetTextMesh(card, "Description");
			string shortDesc = Loc.Get(context.def.locshort);
			string cText = Loc.Get(owned ? "iap.packowned.desc" : "iap.packbuy.desc", "desc", shortDesc);
			desc.text = cText;

			var button = UIUtil.GetButton(card, "Button");
			// The inner button blocks only owned packs, while the card also blocks locked ones. A
			// locked pack's button therefore still clicks through to the refusal popup in
			// StartPurchaseFlow.
			button.interactable = !owned;

			Button cardButton = card.GetComponent<Button>();
			cardButton.interactable = !owned && !locked;

			// Label priority is owned first, then locked, then shop.
			var text = owned ? "iap.button.icondone" : (locked ? "ui.icon.lock" : "iap.button.iconshop");
			var label = Loc.Get(text);
			UIUtil.GetButtonText(button).text = label;
			// Forces the layout to rebuild now, because the text lengths may have changed.
			UIUtil.ForceRebuildLayoutImmediate(entry);
		}

		public static void RefreshAllCards(GameObject container)
		{
			// Visits direct children only.
			foreach(Transform child in container.transform)
			{
				RefreshCard(child.gameObject);
			}
		}

		[SuppressMessage("ReSharper", "SuggestBaseTypeForParameter")]
		internal static bool ShouldShowCard(IAPDefinition iap, bool cponly)
		{
			// CP types always show, and EP types show only when cponly is false. Special shows
			// unless it is the Demo pack while the core game is unlocked. Unknown types log a
			// warning and stay hidden.
			switch(iap.type)
			{
			case IAPDefinition.Type.CP:
			case IAPDefinition.Type.CPBundle:
				return true;
			case IAPDefinition.Type.EP:
			case IAPDefinition.Type.EPBundle:
				return !cponly;
			case IAPDefinition.Type.Special:
				return (iap.pack != PackID.Demo) || serv.iap.IsCoreGameLocked();
			default:
				Logger.Warning("Unknown card type " + iap.pack);
				return false;
			}
		}
	}

	public class IAPCardContext: MonoBehaviour
	{
		/// <summary>
		/// The definition the card was built from; MakeCard sets it.
		/// </summary>
		public IAPDefinition def;
	}


	public class IAPHolder: MainMenuHolder
	{
		public IAPHolder(MainMenuDialog menu): base(UIPrefab.MenuIAP, menu) {}

		/// <summary>
		/// Top level, so pushing this holder moves the main menu panels out.
		/// </summary>
		protected override bool _toplevel => true;

		protected override void InitializeGameObject()
		{
			base.InitializeGameObject();

			var scroll = UIUtil.GetUIComp<ScrollRect>(_go, "Container/Scroll View");
			var grad = UIUtil.GetUIComp<ScrollGradient>(_go, "Container/Scroll View");
			// The gradient is bound to the scroll view before the cards are added.
			grad.Initialize(scroll);

			var iaps = serv.globals.settings.platform.iaps;
			foreach(var iap in iaps)
			{
				// Passing false admits EP and EP bundle packs as well as CP ones.
				if(IAPCardUtil.ShouldShowCard(iap, false))
					IAPCardUtil.MakeCard(iap, _cards);
			}

			serv.iap.OnHandlerPurchase.Add(OnPurchaseResult);
		}

		protected override void ReleaseGameObject()
		{
			// Unsubscribes before the base release, mirroring InitializeGameObject.
			serv.iap.OnHandlerPurchase.Remove(OnPurchaseResult);

			base.ReleaseGameObject();
		}

		private void OnPurchaseResult(bool success)
		{
			// A failed purchase changes nothing, so the cards refresh only on success.
			if(success)
			{
				IAPCardUtil.RefreshAllCards(_cards);
			}
		}

	}
}
