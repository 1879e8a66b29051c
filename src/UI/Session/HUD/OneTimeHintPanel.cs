using System;
using System.Collections;
using System.Collections.Generic;
using Game.Services;
using Game.Services.Filesystem;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Session.HUD
{
	/// <summary>
	/// Panel to display information ticker messages. This panel pauses the game and gives
	/// informational hints on gameplay, where the player also has the ability to jump the camera
	/// to the associated tile or bin.
	/// </summary>
	public class OneTimeHintPanel : BaseDialog, ICancelableHudDialog, ISaveLoadProvider
	{
		public struct Context
		{
			public string hintid;
			public int eid;
			public GridPosF? pos;
			public Action callback;

			public Context(string hintid, int eid, GridPosF? pos, Action callback = null)
			{
				this.hintid = hintid;
				this.eid = eid;
				this.pos = pos;
				this.callback = callback;
			}

			public bool HasTarget()
			{
				return ( eid != 0 || pos.HasValue || callback != null);
			}
		}

		private Context _ctx = new Context();
		private GameObject _panel;
		private TickerEntryText _ticker;

		private Dictionary<string, bool> _hintHistory = new Dictionary<string, bool>();

		public OneTimeHintPanel() : base(true)
		{
		}

		public void ClearHistory()
		{
			_hintHistory.Clear();
		}

		protected override GameObject CreateGameObject()
		{
			return UIUtil.MakeUIPrefab(UIPrefab.OneTimeHintPanel, UIUtil.FindCanvas());
		}

		protected override void InitializeGameObject()
		{
			_panel = UIUtil.GetChild(_go, "Panel");
			UIUtil.GetTextMesh(_panel, "Text").text = "...";

			UIUtil.GetButton(_panel, "Buttons/Goto").onClick.AddListener(OnGoto);
			UIUtil.GetTextMesh(_panel, "Buttons/Goto/Text").text = Loc.Get("button.examine");
			UIUtil.GetButton(_panel, "Buttons/Close").onClick.AddListener(OnCancel);
			UIUtil.GetTextMesh(_panel, "Buttons/Close/Text").text = Loc.Get("button.close");

			UIUtil.GetChild(_panel, "Toggle").GetComponent<Toggle>().isOn = false;
			UIUtil.GetTextMesh(_panel, "Toggle/Label").text = Loc.Get("hud.dontshow");
		}

		public override void OnShow()
		{
			base.OnShow();
			Game.ctx.clock.Pause(this);
		}
		public override void OnHide()
		{
			Game.ctx.clock.Unpause(this);
			base.OnHide();
		}

		protected override void ReleaseGameObject()
		{
			UIUtil.GetButton(_panel, "Buttons/Goto").onClick.RemoveAllListeners();
			UIUtil.GetButton(_panel, "Buttons/Close").onClick.RemoveAllListeners();
		}

		/// <summary>
		/// This bypasses several of the more normal ways of manipulating hint state, to
		/// synchronize the state from a loaded outside save file.
		/// </summary>
		public void SetHintShownForSession(string hintid, bool shown)
		{
			if (shown) {
				_hintHistory[hintid] = true;
			} else if (_hintHistory.ContainsKey(hintid)) {
				_hintHistory.Remove(hintid);
			}
		}

		public bool WasHintShownAlready(string hintid)
		{
			// Hint was already shown before in this session?
			if ( _hintHistory.ContainsKey(hintid) ){
				return true;
			}

			// Hint was already shown in previously played session?
			return Game.serv.saveload.player.progress.onetimehints.ContainsKey(hintid);
		}

		public bool MaybeShowHintLoc(string lockey, int eid = 0, GridPosF? pos = null, Action callback = null)
		{
			// Hint was already shown in this or previous sessions?
			if ( WasHintShownAlready(lockey) ){
				return false;
			}

			// Show!
			return MaybeShowHint(lockey, Loc.Get(lockey), eid, pos, callback);
		}

		private bool MaybeShowHint(string hintid, string message, int eid = 0, GridPosF? pos = null, Action callback = null)
		{
			// Hint panel is already displayed, or its ticker is still pending
			if (_ctx.hintid != null && (showing || _ticker.timeleft > 0f)) {
				return false;
			}

			// Do not display hint if a tutorial is running
			if (Game.serv.tutorial.IsAnyRunning) {
				return false;
			}

			// Set up context and history
			_ctx = new Context(hintid, eid, pos, callback);
			_hintHistory[hintid] = true;

			// Generate ticker object
			string prompt = Loc.Get("ui.hints.prompttext");
			Game.ctx.hud.tickers.Add(_ticker = new TickerEntryText(
				TickerEntryText.ICON_INFO,
				prompt,
				delegate ()
				{
					OnTickerClick(message);
				},
				60f
			));
			return true;
		}

		private void OnTickerClick(string message)
		{
			Show();

			UIUtil.GetTextMesh(_panel, "Text").text = message;
			UIUtil.GetChild(_panel, "Buttons/Goto").SetActive(_ctx.HasTarget());
		}

		public void OnGoto()
		{
			// Pan to move to a gridpos (preferred)
			if ( _ctx.pos.HasValue ) {
				PanTo(_ctx.pos.Value);
				return;
			}

			// Call custom callback action, for navigating tabs or such
			if ( _ctx.callback != null ) {
				_ctx.callback();
				return;
			}

			// Pan to move to an entity
			var entity = Game.ctx.entityman.Find(_ctx.eid);
			if (entity == null) {
				return;
			}

			GridPosF pos;
			entity.components.placement.GetFootprintCenter(out pos);
			PanTo(pos);
		}

		private void PanTo(GridPosF pos)
		{
			Game.serv.camera.SetPosition(pos.ToWorldPos(), true, 1.0f);
		}

		public bool CanCancel()
		{
			return true; // alerts us to the possibility of OnCancel
		}

		public void OnCancel()
		{
			// Remember that the user wants to suppress this in the player's progress
			if (UIUtil.GetChild(_panel, "Toggle").GetComponent<Toggle>().isOn && _ctx.hintid != null) {
				var prefs = Game.serv.saveload.player;
				prefs.progress.onetimehints[_ctx.hintid] = true;
				prefs.SaveProgress();
			}

			// Clear context
			_ctx = new Context();

			// Hide panel
			Hide();
		}

		public Hashtable Save()
		{
			var data = new Hashtable {
				["hintHistory"] = Game.serv.serializer.Serialize(_hintHistory)
			};
			return data;
		}

		public void Load(Hashtable data)
		{
			_hintHistory = Game.serv.serializer.Deserialize<Dictionary<string, bool>>(data["hintHistory"]);
		}
	}
}
