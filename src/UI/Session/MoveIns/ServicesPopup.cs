/*
 * Lists the services of one service type, showing only entries whose visibility requirements are
 * met, in a scrollable panel. Each row is a reusable prefab that carries a ServicesEntryContext
 * component; the row's click handlers read that context, so reused rows act on whichever entry
 * they were last filled with. Clicking a row expands its explanation, and its Select button closes
 * the popup and starts moving in that service. Explanation text is built in a shared
 * StringBuilder, requirement list and comment list, one row at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Util;
using Game.UI.Popups;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Session.MoveIns
{
	// ==================================================
	public class ServicesPopup : BasePopup
	{

		private ServiceType _type;
		private ServicesDefinition _def;
		/// <summary>
		/// Shared across rows; GetExplanation empties it with ToStringAndReset after each row.
		/// </summary>
		private StringBuilder _sb = new StringBuilder();
		private FeedbackRequirementList _reqs = new FeedbackRequirementList();
		private CommentList _comments = new CommentList();

		//.............................................
		public ServicesPopup(ServiceType type) : base(true, RibbonBehavior.LeaveOpen)
		{
			_type = type;
			// Find yields null when no service definition has this type, and Refresh then logs an
			// error and leaves the popup unfilled.
			_def = Game.serv.globals.settings.economy.services.Find((def) => { return def.servicetype == _type; });
		}

		//.............................................
		protected override GameObject CreateAndAttachGameObject()
		{
			return UIUtil.MakeUIPrefab(UIPrefab.MoveInsServicesDialog, UIUtil.FindCanvas());
		}

		//.............................................
		protected override void InitializeGameObject()
		{
			// Close

			UIUtil.GetButton(_go, "Panel/Close Button").onClick.AddListener(this.Close);

			// Scroll

			UIUtil.SetScrollRectElasticity(_go, "Panel/Scroll View");
			// Starts hidden; Refresh decides afterwards whether the scrollbar is needed.
			UIUtil.GetChild(_go, "Panel/Scroll View/Scrollbar").SetActive(false);

			// Refresh

			Refresh();
		}

		//.............................................
		protected override void ReleaseGameObject()
		{
			// Resets the type to None, while the shared builders stay allocated.
			_def = null;
			_type = ServiceType.None;
		}

		//.............................................
		private void Refresh()
		{
			// Body

			if (_def == null || _def.entries == null)
			{
				Logger.Error("Cannot display services of type: " + _type);
				return;
			}
			UIUtil.GetTextMesh(_go, "Panel/Body").text = Loc.Get(_def.locname);

			// Items

			List<ServicesDefinitionDetail> rows = _def.entries.Where((def) => { return def.visreqs == null || def.visreqs.AllSatisfied(); }).ToList();

			// The loop below indexes rows by child position, so it relies on EnsureEntryCount
			// leaving exactly rows.Count children.
			GameObject content = UIUtil.GetChild(_go, "Panel/Scroll View/Contents");
			Transform contentTransform = content.transform;
			UIUtil.EnsureEntryCount(content, rows.Count, MakeEntry);
			for (int i = 0, count = contentTransform.childCount; i < count; i++)
			{
				Transform tloc = contentTransform.GetChild(i);
				ServicesDefinitionDetail entry = rows[i];
				UpdateEntry(i, tloc.gameObject, entry);
			}

			UIUtil.ShowOrHideScrollbar(content, UIUtil.GetChild(_go, "Panel/Scroll View/Scrollbar"), true);
		}

		//.............................................
		private GameObject MakeEntry(GameObject parent)
		{
			// The context component is added once per prefab, and both listeners capture it, so
			// UpdateEntry only has to rewrite its fields.
			GameObject itemgo = UIUtil.MakeUIPrefab(UIPrefab.MoveInsServicesDialogEntry, parent);
			ServicesEntryContext ctx = itemgo.AddComponent<ServicesEntryContext>();

			itemgo.GetComponent<Button>().onClick.SetListener(() => { OnExplainClick(ctx); });

			Button button = UIUtil.GetButton(itemgo, "Explanation/Contents/Select");
			button.onClick.SetListener(() => { OnBuildClick(ctx); });

			UIUtil.GetTextMesh(itemgo, "Text").text = string.Empty;

			return itemgo;
		}

		//.............................................
		private void UpdateEntry(int i, GameObject go, ServicesDefinitionDetail entry)
		{
			// Stores the entry, its index and the resolved template on the row for the click
			// handlers and GetExplanation.
			ServicesEntryContext ctx = go.GetComponent<ServicesEntryContext>();
			ctx.entry = entry;
			ctx.index = i;
			ctx.template = Game.ctx.entityman.FindTemplate(entry.template);

			// Entry reqs

			bool matchesReqs = entry.reqs.AllSatisfied();

			// Unit reqs

			string unitreqslocKey = null;

			// A status line appears only when the service template provides a single support task
			// type, and it has four outcomes: unit on site and needed gives statusneeded, on site
			// and not needed gives statusok, not on site and needed gives statusbuild, and
			// otherwise statusnone.
			SupportTaskType supportTaskType = Game.ctx.sim.support.FindSingleSupportTaskProvidedByService(ctx.template);
			if (supportTaskType != SupportTaskType.None)
			{
				bool onsite = Game.ctx.sim.support.IsServiceUnitAvailable(supportTaskType);
				if (onsite)
				{
					unitreqslocKey = (Game.ctx.sim.support.IsServiceNeededAndTimedOut(supportTaskType, withWorkingCheck: true, withRelevanceCheck: true, feedbackTraitType: 3)) ? "ui.services.statusneeded" : "ui.services.statusok";
				}
				else
				{
					unitreqslocKey = (Game.ctx.sim.support.IsServiceNeededAndTimedOut(supportTaskType, withWorkingCheck: true, withRelevanceCheck: true, feedbackTraitType: 3)) ? "ui.services.statusbuild" : "ui.services.statusnone";
				}
			}

			// Content

			string loc = Loc.Get(entry.locname);
			// When the entry's requirements are met, the row shows its icon, name and build cost.
			if (matchesReqs)
			{
				Money cost = new Money(ctx.template.unit.buildcost.EvaluateGameStateOnly());
				UIUtil.GetTextMesh(go, "Icon").text = Loc.Get("ui.services.icon");
				UIUtil.GetTextMesh(go, "Text").text = loc;
				UIUtil.GetTextMesh(go, "Cost").text = Loc.Get("ui.services.place", "cost", Loc.Money(cost));
			}
			else
			{
				// Otherwise the row shows a grey lock icon and grey name, and the cost text is
				// cleared.
				UIUtil.GetTextMesh(go, "Icon").text = TextUtil.ColorifyTextMesh(Loc.Get("ui.icon.lock"), "B0B0B0FF", true);
				UIUtil.GetTextMesh(go, "Text").text = TextUtil.ColorifyTextMesh(loc, "B0B0B0FF", true);
				UIUtil.GetTextMesh(go, "Cost").text = string.Empty;
			}
			UIUtil.GetTextMesh(go, "Description").text = (unitreqslocKey != null) ? Loc.Get(unitreqslocKey) : string.Empty;

			// Explanation

			TextMeshProUGUI explain = UIUtil.GetTextMesh(go, "Explanation/Contents/Text");
			explain.text = GetExplanation(ctx);

			Button select = UIUtil.GetButton(go, "Explanation/Contents/Select");
			// The Select button is both disabled and hidden unless the requirements are met, so a
			// locked entry cannot be built.
			select.enabled = matchesReqs;
			select.gameObject.SetActive(matchesReqs);
		}

		//.............................................
		private void OnExplainClick(ServicesEntryContext ctx)
		{
			CollapsingPanelLayout layout = UIUtil.GetUIComp<CollapsingPanelLayout>(ctx.gameObject, "Explanation");
			layout.Toggle();
		}

		//.............................................
		private void OnBuildClick(ServicesEntryContext ctx)
		{
			// Closes the popup first, then hands the template to the move-in flow.
			this.Close();
			Game.ctx.sim.moveins.StartMovingInService(ctx.template);
		}

		//.............................................
		private string GetExplanation(ServicesEntryContext ctx)
		{
			// The unit's description, when present, comes first, followed by either the valid or
			// the invalid details.
			UnitConfig unit = ctx.template.unit;

			if (unit.locdesc != null)
			{
				_sb.AppendLine(Loc.Get(unit.locdesc));
			}

			bool matches = ctx.entry.reqs.AllSatisfied();
			if (matches)
			{
				RefreshValid(ctx);
			}
			else
			{
				RefreshInvalid(ctx);
			}

			// Returns the text and empties the shared builder, ready for the next row.
			return _sb.ToStringAndReset();
		}

		//.............................................
		private void RefreshValid(ServicesEntryContext ctx)
		{
			var t = ctx.template;
			var u = ctx.template.unit;

			// Money

			Money buildcost = new Money(u.buildcost.EvaluateGameStateOnly());
			Money opx = new Money(u.opx.EvaluateGameStateOnly());
			_sb.AppendLine();
			_sb.Append(FeedbackUtil.MakeCostFeedbackString(buildcost));
			// The operating cost line appears only when the operating cost is nonzero.
			if (opx != Money.zero)
			{
				_sb.AppendLine();
				_sb.Append(FeedbackUtil.MakeOpxCostFeedbackString(opx));
			}

			// Rent awareness
			_sb.AppendLine();
			// Always states a rent of zero.
			_sb.AppendLine(Loc.Get("ui.moveins.mo.norent", "amt", Loc.Money(Money.zero)));

			// Reqs + terrain help

			if (FeedbackUtil.PopulatePlacementRequirements(ctx.template, _reqs))
			{
				_reqs.PopulateString(_sb, 1);
			}

			// Additional comments

			if (MoveInUtil.PopulateSatisfactionMods(u, _comments))
			{
				_comments.PopulateString(_sb, true);
			}

			if (MoveInUtil.PopulateNeedTrash(u, _comments))
			{
				_comments.PopulateString(_sb, true);
			}

			if (MoveInUtil.PopulateNeedServices(t, _comments))
			{
				_comments.PopulateString(_sb, true);
			}
		}

		//.............................................
		private void RefreshInvalid(ServicesEntryContext ctx)
		{
			// Shows the invalid message followed by the game-state requirements that apply to this
			// entry.
			_sb.AppendLine();
			_sb.Append(Loc.Get("ui.services.mo.invalid"));
			FeedbackUtil.PopulateGameStateRequirements(ctx.entry.reqs, _sb, 2);
		}


		// ==================================================
		public class ServicesEntryContext : MonoBehaviour
		{
			/// <summary>
			/// Written by UpdateEntry each time the row is refreshed.
			/// </summary>
			public int index;
			public ServicesDefinitionDetail entry;
			public EntityTemplate template;
		}
	}
}
