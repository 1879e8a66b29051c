using System.Collections.Generic;
using System.Text;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using Game.Session.Board;
using Game.UI.Session.InfoDialogs;
using Game.Util;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Session.MoveIns
{
	/// <summary>
	/// Dialog that appears when you try to populate an empty resi space, or persons in the game
	/// try to populate an empty resi space.  Shows the tenants in the candidate list, and lets
	/// the player pick that (explicitly view the costs, etc) and move that person in.
	/// </summary>
	public class MoveInTenantsDialog : TweeningEntityInfoDialog
	{
		protected string _entryid;
		protected bool _instant;

		private StringBuilder _sb = new StringBuilder();
		private FeedbackRequirementList _reqs = new FeedbackRequirementList();
		private CommentList _comments = new CommentList();

		public MoveInTenantsDialog() : base(true, false)
		{
		}

		protected override GameObject CreateGameObject()
		{
			UIPrefab prefab = (_instant) ? UIPrefab.MoveInsTenantsDialogResidential : UIPrefab.MoveInsTenantsDialog;
			return UIUtil.MakeUIPrefab(prefab, UIUtil.FindCanvas());
		}

		protected override void InitializeGameObject()
		{
			Game.ctx.sim.player.OnCashChange.Add(OnCashChange);

			UIUtil.GetButton(_go, "Close Button").onClick.AddListener(OnCancel);
			UIUtil.GetButton(_go, "Decline Button").onClick.AddListener(OnDecline);
			UIUtil.GetButton(_go, "Back Button").onClick.AddListener(OnBack);
			UIUtil.SetScrollRectElasticity(_go, "Scroll View");
			UIUtil.GetChild(_go, "Scroll View/Scrollbar").SetActive(false);
			RefreshContents();
		}

		protected override void ReleaseGameObject()
		{
			UIUtil.GetButton(_go, "Back Button").onClick.RemoveAllListeners();
			UIUtil.GetButton(_go, "Decline Button").onClick.RemoveAllListeners();
			UIUtil.GetButton(_go, "Close Button").onClick.RemoveAllListeners();
			Game.ctx.sim.player.OnCashChange.Remove(OnCashChange);
		}

		/// <summary>
		/// Opens the dialog for the given advert entry. When not instant, the list
		/// starts scrolled to the top.
		/// </summary>
		public void Show(Entity e, string entryid, bool instant)
		{
			_entryid = entryid;
			_instant = instant;
			Show(e);
			if (!instant)
			{
				UIUtil.GetChild(_go, "Scroll View/Scrollbar").GetComponent<Scrollbar>().value = 1;
			}
		}

		public override void OnShow()
		{
			base.OnShow();
		}

		public override void OnHide()
		{
			base.OnHide();
			_entryid = null;
		}

		public override MoveDirection TweenDirection
		{
			get
			{
				return MoveDirection.Right;
			}
		}

		private void OnCashChange(Money previous, Money current)
		{
			if (showing)
			{
				RefreshContents();
			}
		}

		protected override void RefreshContents()
		{
			Entity e = GetEntity();
			if (e != null && e.initialized && e.components.emptyspace != null)
			{
				RefreshTenantList();
			}
			else
			{
				Game.serv.sequencer.CallNextFrame(() =>
				{
					if (showing)
					{
						OnCancel();
					}
				});
			}
		}

		private void RefreshTenantList()
		{
			MoveInsManager moveins = Game.ctx.sim.moveins;
			if (_entryid == null)
			{
				return;
			}

			Entity e = GetEntity();

			MoveInsEntryStatus status = moveins.FindSavedStatus(_entryid);
			if (status.IsNotAdvertising)
			{
				return;
			}

			List<UnitInstanceData> candidates = status.candidates;
			int count = status.candidates.Count;

			MoveInsDefinition def = moveins.FindDefByEntryId(_entryid);
			if (def.instant == null)
			{
				MoveInsEntry entry = moveins.FindEntry(def, _entryid);
				string whomstr = (entry != null) ? Loc.Get(entry.locname) : string.Empty;
				UIUtil.GetTextMesh(_go, "Title").text = Loc.GetPluralized(
					"ui.moveins.adready", count,
					"name", Loc.Get(e.config.unit.locname),
					"type", whomstr
				);
				UIUtil.GetChild(_go, "Decline Button").SetActive(!Game.serv.tutorial.IsAnyRunning);
			}
			else
			{
				UIUtil.GetTextMesh(_go, "Title").text = Loc.Get(
					def.instant.title,
					"name", Loc.Get(e.config.unit.locname)
				);
				UIUtil.GetChild(_go, "Decline Button").SetActive(false);
			}

			GameObject container = UIUtil.GetChild(_go, "Scroll View/Contents");
			UIUtil.EnsureEntryCount(container, count, MakeEntry);
			for (int i = 0; i < count; ++i)
			{
				UpdateEntry(e, def, container, candidates, i);
			}

			UIUtil.ShowOrHideScrollbar(container, UIUtil.GetChild(_go, "Scroll View/Scrollbar"), true);

			UpdateImages(def);
		}

		private void UpdateImages(MoveInsDefinition def)
		{
			if (def.type == EmptySpaceType.HotelRoom || def.type == EmptySpaceType.Residential)
			{
				string kind = (def.type == EmptySpaceType.HotelRoom) ? "HotelRoom" : "Residential";
				GameObject parent = UIUtil.GetChild(_go, "Images");
				UIUtil.WalkChildren(parent, (Transform tr) => tr.gameObject.SetActive(false), false);
				UIUtil.GetChild(parent, kind).SetActive(true);
			}
		}

		/// <summary>
		/// Makes a potential tenant entry
		/// </summary>
		private GameObject MakeEntry(GameObject parent)
		{
			UIPrefab prefab = (_instant) ? UIPrefab.MoveInsTenantEntryResidential : UIPrefab.MoveInsTenantEntry;
			GameObject ret = UIUtil.MakeUIPrefab(prefab, parent);
			TenantEntryContext ctx = ret.AddComponent<TenantEntryContext>();
			ret.GetComponent<Button>().onClick.SetListener(() => OnExplainClick(ctx));
			Button select = UIUtil.GetButton(ret, "Explanation/Contents/Select");
			select.onClick.SetListener(() => OnMoveInClick(ctx));
			return ret;
		}

		public static string GetRentOrRevsString(UnitInstanceData unit, Entity emptyspace, bool shortForm)
		{
			GridPos location = emptyspace.components.placement.GetGridPosition();

			Money rent = 0;
			string formatString = null;
			if (emptyspace.config.emptyspace.type == EmptySpaceType.HotelRoom)
			{
				formatString = shortForm ? "ui.moveins.hotelroomrate" : "ui.moveins.hotelroomrate.detailed";
				rent = Game.ctx.sim.hotel.ComputeRoomRate(unit.template);
			}
			else
			{
				formatString = shortForm ? "ui.moveins.pays" : "ui.moveins.mo.rent";
				rent = UnitConfig.GetRentMarketRate(location, unit);
			}

			return Loc.Get(formatString, "amt", Loc.Money(rent));
		}

		/// <summary>
		/// Updates one potential tenant entry
		/// </summary>
		private void UpdateEntry(Entity e, MoveInsDefinition def, GameObject container, List<UnitInstanceData> candidates, int i)
		{
			UnitInstanceData unit = candidates[i];
			GameObject entryGo = container.transform.GetChild(i).gameObject;
			bool showicon = unit != null && e != null && Game.ctx.sim.moveins.CanMoveIn(unit, e);

			bool isInstant = (def.instant != null);

			if (showicon)
			{
				string explanation = (!isInstant) ? "ui.moveins.resultyes" : unit.FindTemplate().unit.locdesc;

				UIUtil.GetTextMesh(entryGo, "Name").text = unit.name ?? string.Empty;
				UIUtil.GetTextMesh(entryGo, "Description").text = Loc.Get(explanation);
				UIUtil.GetTextMesh(entryGo, "Cost").text = GetRentOrRevsString(unit, e, true);
			}
			else
			{
				string name_key = isInstant ? "ui.moveins.resultno.res" : "ui.moveins.resultno";

				UIUtil.GetTextMesh(entryGo, "Name").text = TextUtil.ColorifyTextMesh((unit != null && unit.name != null) ? unit.name : string.Empty, "B0B0B0FF", true);
				UIUtil.GetTextMesh(entryGo, "Description").text = TextUtil.ColorifyTextMesh(Loc.Get(name_key), "B0B0B0FF", true);
				UIUtil.GetTextMesh(entryGo, "Cost").text = string.Empty;
			}

			UIUtil.GetChild(entryGo, "Cost").SetActive(showicon);
			UIUtil.GetChild(entryGo, "Cross").SetActive(!showicon);

			TenantEntryContext entryctx = entryGo.GetComponent<TenantEntryContext>();
			entryctx.unitdata = unit;
			entryctx.eid = (e != null) ? e.id : 0;
			entryctx.def = def;

			TextMeshProUGUI text = UIUtil.GetTextMesh(entryGo, "Explanation/Contents/Text");
			text.text = GetExplanation(entryctx);

			Button select = UIUtil.GetButton(entryGo, "Explanation/Contents/Select");
			select.enabled = showicon;
			select.gameObject.SetActive(showicon);
		}

		private void OnExplainClick(TenantEntryContext ctx)
		{
			CollapsingPanelLayout layout = UIUtil.GetUIComp<CollapsingPanelLayout>(ctx.gameObject, "Explanation");
			layout.Toggle();
		}

		private void OnMoveInClick(TenantEntryContext ctx)
		{
			Entity e = GetEntity();
			Entity person = Game.ctx.sim.moveins.PerformMoveIn(ctx.def, _entryid, ctx.unitdata, e);
		}

		private void OnDecline()
		{
			Entity e = GetEntity();
			Game.ctx.sim.moveins.DeclineAllCandidates(e, _entryid);
		}

		private void OnBack()
		{
			Entity e = GetEntity();
			Game.ctx.sim.moveins.OnReturnToAds(e);
		}

		private string GetExplanation(TenantEntryContext ctx)
		{
			UnitInstanceData unit = ctx.unitdata;
			EntityTemplate template = (unit != null) ? unit.FindTemplate() : null;
			if (unit == null || template == null)
			{
				return string.Empty;
			}

			bool isInstant = (ctx.def.instant != null);
			if (!isInstant && template.unit.locdesc != null)
			{
				_sb.AppendLine(Loc.Get(template.unit.locdesc));
				_sb.AppendLine();
			}

			Entity e = Game.ctx.entityman.Find(ctx.eid);
			if (e != null)
			{
				Money cost = Game.ctx.sim.moveins.GetMoveInCost(unit, e);
				_sb.AppendLine(FeedbackUtil.MakeBuildCostFeedbackString(cost));

				if (MoveInUtil.PopulateMoveInRequirements(template, e, _reqs))
				{
					_reqs.PopulateString(_sb, 1);
				}

				if (MoveInUtil.PopulateSatisfactionMods(template.unit, _comments))
				{
					_comments.PopulateString(_sb, true);
				}

				if (MoveInUtil.PopulateNeedTrash(template.unit, _comments))
				{
					_comments.PopulateString(_sb, true);
				}

				if (MoveInUtil.PopulateNeedServices(template, _comments))
				{
					_comments.PopulateString(_sb, true);
				}
			}

			return _sb.ToStringAndReset();
		}

		public class TenantEntryContext : MonoBehaviour
		{
			public int eid;
			public MoveInsDefinition def;
			public UnitInstanceData unitdata;
		}
	}
}
