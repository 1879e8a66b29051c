/*
 * Shows one in-app purchase offer, taken either from a pack lookup in platform settings or from a
 * definition passed in. Setup fills the banner, title and description and sets up the Ok button.
 * The Ok button is disabled for an owned pack. Otherwise it starts the purchase and shows a
 * working label. Success closes the popup, while failure shows a failed label.
 */
using Game.Services;
using Game.Services.Platform;
using Game.Services.Settings;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Popups {
public class PurchasePopup : BasePopup {
	private IAPDefinition _iap;

	public PurchasePopup(PackID pack) : base(false, RibbonBehavior.Default) {
		_iap = serv.globals.settings.platform.FindIAP(pack);
	}

	public PurchasePopup(IAPDefinition iap) : base(false, RibbonBehavior.Default) {
		_iap = iap;
	}

	protected override GameObject CreateAndAttachGameObject() {
		return UIUtil.MakeUIPrefab(UIPrefab.PurchasePopup, UIUtil.FindCanvas());
	}

	protected override void InitializeGameObject() {
		var owned = serv.iap.handler.IsOwned(_iap.pack);

		// set banner sprite
		var image = UIUtil.GetUIComp<Image>(_go, "Panel/BG/Image");
		var spr = serv.dialogs.multisprites.FindOrTryResourceLoad(_iap.banner);
		// If no sprite is found, the prefab's own image stays.
		if (spr != null) image.sprite = spr;

		// set text
		UIUtil.GetTextMesh(_go, "Panel/Title").text = Loc.Get(_iap.locname);
		UIUtil.GetTextMesh(_go, "Panel/Text").text = Loc.Get(_iap.locdesc);

		// back button behavior - just close popup
		UIUtil.GetButton(_go, "Panel/Back Button").onClick.SetListener(() => serv.dialogs.RemovePopup(this));

		// Ok button behavior - act on button
		var okButton = UIUtil.GetButton(_go, "Panel/Ok Button");
		UIUtil.GetButtonText(okButton).text = Loc.Get(owned ? "iap.packowned.button" : "iap.button.getitnow");
		okButton.interactable = !owned;
		okButton.onClick.SetListener(() => {
			UIUtil.GetButtonText(okButton).text = Loc.Get("iap.button.working");
			okButton.interactable = false;
			serv.iap.handler.Purchase(_iap.pack, success => {
				// On failure the button keeps the non-interactable state set just before the
				// purchase, now with the failed label.
				if (!success) UIUtil.GetButtonText(okButton).text = Loc.Get("iap.button.failed");
				else serv.dialogs.RemovePopup(this);
			});
		});
	}
	
	protected override void ReleaseGameObject() {}
}
}
