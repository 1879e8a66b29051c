using System;
using Game.Services;
using Game.Services.Filesystem;
using Game.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Popups {
public class PrivacyPolicyPopup : BasePopup {
	public override bool canBeCanceled { get { return false; } }

	private Action _onaccept;

	public PrivacyPolicyPopup(Action onaccept = null) : base(false, RibbonBehavior.Default) {
		_onaccept = onaccept;
	}

	protected override GameObject CreateAndAttachGameObject() {
		return UIUtil.MakeUIPrefab(UIPrefab.PrivacyPolicyPopup, UIUtil.FindCanvas());
	}

	protected override void InitializeGameObject() {
		UIUtil.GetButton(_go, "Panel/Ok Button").onClick.AddListener(OnAccept);

		// for this popup - we do not want to hardcode in unity editor; load raw text files a the same time
		// NOTE: just noting that this is NOT localized text, do not add to resx
		Refresh("Text EN", "\n<align=center>" + Loc.Get("hud.loading", "percent", string.Empty) + "</align>");
		Refresh("Text DE", string.Empty);
		SteamingAssetsUtil.Load("Intro/privacy.en", ResourceType.Text, message => Refresh("Text EN", message));
		SteamingAssetsUtil.Load("Intro/privacy.de", ResourceType.Text, message => Refresh("Text DE", message));
	}

	protected override void ReleaseGameObject() {
		UIUtil.GetButton(_go, "Panel/Ok Button").onClick.RemoveAllListeners();
	}

	protected override void OnTapToClose() {}

	private void Refresh(string field, string message) {
		var comp = UIUtil.GetTextMesh(_go, "Panel/Scroll View/Contents/" + field);
		if (comp != null) comp.SetText(message);
	}

	private void OnAccept() {
		if (_onaccept != null) _onaccept();
		Close();
	}
}
}
