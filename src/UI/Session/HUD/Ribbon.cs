/*
 * Shows one ribbon definition as a shelf of build buttons and takes part in a smart stack of
 * ribbons through its push, activate, deactivate and pop callbacks. Initialization builds the
 * buttons and subscribes to prestige, token and upgrade changes, each of which refreshes every
 * button's ButtonContext. Deactivation and release flush each button's record, turning pending
 * dirty flags into seen state. While active, a ribbon whose config asks for it overrides the pipe
 * display with its utility type.
 */
using System.Linq;
using Game.Services;
using Game.Services.Platform;
using Game.Services.Settings;
using Game.Session.Board;
using Game.Session.Sim;
using Game.UI.Popups;
using Game.Util;
using MideTra.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Session.HUD
{
	public class Ribbon : BaseDialog, ISmartStackElement
	{
		private UIRibbonDef _config;
		private GameObject _header;
		private GameObject _shelf;

		public Ribbon(UIRibbonDef config) : base(true)
		{
			_config = config;
		}

		public UIRibbonDef config
		{
			get { return _config; }
		}

		protected override GameObject CreateGameObject()
		{
			return UIUtil.MakeUIPrefab(UIPrefab.Ribbon, UIUtil.FindCanvas());
		}

		protected override void InitializeGameObject()
		{
			var scroll = UIUtil.GetChild(_go, "Scroll View");
			_shelf = UIUtil.GetChild(scroll, "Contents");
			_header = UIUtil.GetChild(_go, "Header");
			_header.SetActive(false);

			// Without a config, no buttons are built and no change events are subscribed.
			if (_config == null) return;

			Repopulate(_config);

			var scrollrect = scroll.GetComponent<ScrollRect>();
			var scrollGradient = scroll.GetComponent<ScrollGradient>();
			scrollGradient.Initialize(scrollrect);

			Game.ctx.sim.prestige.OnPrestigeUpdated.Add(OnPrestigeChange);
			Game.ctx.sim.player.OnTokenChange.Add(OnTokenChange);
			Game.ctx.sim.consultants.onUpgradesChanged.Add(OnUpgradesChange);
		}

		protected override void ReleaseGameObject()
		{
			FlushAll();

			Game.ctx.sim.prestige.OnPrestigeUpdated.Remove(OnPrestigeChange);
			Game.ctx.sim.player.OnTokenChange.Remove(OnTokenChange);
			Game.ctx.sim.consultants.onUpgradesChanged.Remove(OnUpgradesChange);

			// Remove listeners on given Click event.
			UIUtil.WalkChildren(_shelf, tr =>
			{
				var button = tr.GetComponent<Button>();
				if (button != null) { button.onClick.RemoveAllListeners(); }
			}, true);

			_config = null;
			_shelf = null;
		}

		public void Repopulate(UIRibbonDef config)
		{
			// The shelf is cleared first so repeated calls replace the buttons instead of adding
			// to them.
			UIUtil.DestroyAllChildren(_shelf.transform);

			_config = config;
			foreach (var button in _config.buttons)
			{
				var showPack = CheckPack(button.packid);
				if (!showPack) { continue; }

				// Visibility requirements only decide whether a button exists; a shown button can
				// still be inactive and greyed out by its ButtonContext.
				if (!button.visreqs.AllSatisfied(null)) { continue; }

				MakeButton(button);
			}
		}

		private bool CheckPack(PackID packid)
		{
			return packid == PackID.Base || Game.serv.iap.handler.IsOwned(packid);
		}

		public void OnPushed(object stack)
		{
			var ribbons = stack as SmartStack<Ribbon>;
			// The ribbon just pushed is the last element, so its layer is Count minus one.
			var index = ribbons.Count - 1;
			Show();
			ResetPosition(ribbons, index);
			UIUtil.TweenAway(_go, MoveDirection.Up, null, 0.2f);
		}

		public void OnActivated()
		{
			_go.SetActive(true);

			// The header starts visible only when the config has a description.
			_header.SetActive(_config.locdesc != null);
			if (_config.locdesc != null)
			{
				SetHeader(Loc.Get(_config.locdesc));
			}

			RefreshAllButtons();

			var scroll = UIUtil.GetChild(_go, "Scroll View");
			var scrollrect = scroll.GetComponent<ScrollRect>();
			// Scrolling resets to the left edge each time the ribbon becomes active.
			scrollrect.horizontalNormalizedPosition = 0;

			if (_config.showutil.show)
			{
				// The override is keyed by this ribbon, and OnDeactivated clears it with the same
				// key.
				Game.ctx.sim.infra.display.SetPipeOverride(this, new[] { _config.showutil.type });
			}
		}

		/// <summary>
		/// The ribbon is placed at minus its own height before the upward tween. Any layer above
		/// the first takes the first ribbon's x plus 10 per layer; layer 2 sits 20 units right of
		/// the first.
		/// </summary>
		private void ResetPosition(SmartStack<Ribbon> ribbons, int layer)
		{
			var rect = _go.GetComponent<RectTransform>();

			var current = rect.anchoredPosition.x;
			if (layer > 0)
			{
				var first = ribbons.First();
				var prev = first._go.GetComponent<RectTransform>();
				current = prev.anchoredPosition.x;
				current += layer * 10;
			}

			rect.anchoredPosition = new Vector2(current, -rect.rect.height);
		}

		public bool IsTweening()
		{
			return LeanTween.isTweening(_go);
		}

		public void OnDeactivated()
		{
			if (_config.showutil.show)
			{
				Game.ctx.sim.infra.display.ClearPipeOverride(this);
			}
			_header.SetActive(false);
			Game.ctx.hud.build.SelectButton(null);
			if (Game.ctx.hud.placing != null) { Game.ctx.hud.placing.HideByRibbon(); }

			// Flushing on leave marks refreshed, unlocked buttons as seen, so their highlight
			// clears after the player leaves.
			FlushAll();
		}

		public void OnPopped()
		{
			UIUtil.TweenAway(_go, MoveDirection.Down, () => { _go.SetActive(false); }, 0.2f);
		}

		public void ToggleHeader(bool state)
		{
			_header.SetActive(state);
		}

		public void SetHeader(string text)
		{
			var child = UIUtil.GetTextMesh(_header, "Text");
			child.text = text;
		}

		private void MakeButton(UIButtonDef def)
		{
			var go = UIUtil.MakeUIPrefab(UIPrefab.BuildRibbonButton, _shelf);

			var button = go.GetComponent<Button>();
			// The button name matches the record id taken from the same definition.
			button.name = def.name;

			var context = go.gameObject.AddComponent<ButtonContext>();
			context.Initialize(def, button, this);
			// Refresh sets the click listener, colour, selected marker and star.
			context.Refresh();
		}

		private void RefreshAllButtons()
		{
			UIUtil.WalkChildren(_shelf, tr =>
            {
                var data = tr.GetComponent<ButtonContext>();
                if (data != null) { data.Refresh(); }
            }, true);
        }

		private void OnPrestigeChange()
		{
			RefreshAllButtons();
		}

		private void OnUpgradesChange()
		{
			RefreshAllButtons();
		}

		private void OnTokenChange(TokenType type, int previous, int current)
		{
			RefreshAllButtons();
		}

		public void FlushAll()
		{
			UIUtil.WalkChildren(_shelf, tr => {
				var data = tr.GetComponent<ButtonContext>();
				if (data != null) {data.record.Flush();}
			}, true);
		}

		public void ForceRefresh()
		{
			// Flushing first lets the refresh compute highlights from the updated seen state.
			FlushAll();
			RefreshAllButtons();
		}
	}
}
