/*
 * Turns game rules into player-facing feedback text: check or cross lines for costs and
 * requirements, satisfaction reasons for a unit, and the description block for an entity template.
 * The requirement helpers evaluate each requirement, pair its result with it in a
 * FeedbackRequirementList, and render only the explanations marked visible. FeedbackUtil reuses
 * static scratch lists, a builder and a set across calls; each method clears what it uses, so a
 * call must finish before another call uses the same scratch object. OneTimeHintUtil forwards hint
 * requests to the HUD only when a game context and HUD exist.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Game.Services;
using Game.Session;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using Game.Services.Settings;
using Game.Util;
using Game.Session.Entities.Config;
using Game.Systems.Requirements;
using Game.Systems.Values;
using MideTra.Utils;
using Game.UI.Session.HUD;

namespace Game.UI.Session
{
	public class FeedbackRequirementList : List<FeedbackRequirementEntry>
	{
		public FeedbackRequirementList() { }

		/// <summary>
		/// Either cheat flag makes the whole list valid; an empty list is also valid.
		/// </summary>
		public bool AllValid()
		{
			CheatSettings st = Game.serv.globals.settings.cheats;
			if (st.allowplacementanywhere || st.ignoreallrequirements)
				return true;
			for (int i = 0, ilen = Count; i < ilen; i++)
			{
				if (!this[i].valid)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Renders into a pooled builder first so that the leading newlines are added only when
		/// some line was produced; if every requirement is hidden, nothing at all is appended.
		/// </summary>
		public void PopulateString(StringBuilder sb, int prependNewlines)
		{
			StringBuilder tmpsb = StringBuilderPool.Instance.Allocate();
			for (int i = 0, ilen = Count; i < ilen; i++)
			{
				FeedbackRequirementEntry e = this[i];
				FeedbackUtil.AddRequirementFeedbackString(tmpsb, e.req, e.valid);
			}
			string s = StringBuilderPool.Instance.ProduceValueAndFree(tmpsb);
			if (s.Length > 0)
			{
				for (int i = 0; i < prependNewlines; i++)
					sb.AppendLine();
				sb.Append(s);
			}
		}
	}

	public class CommentList : List<string>
	{
		public CommentList() { }

		/// <summary>
		/// Writes one line per comment, after an optional blank line.
		/// </summary>
		public void PopulateString(StringBuilder sb, bool prependNewline)
		{
			if (prependNewline)
				sb.AppendLine();
			for (int i = 0, ilen = Count; i < ilen; i++)
				sb.AppendLine(this[i]);
		}
	}

	public static class FeedbackUtil
	{
		/// <summary>
		/// Shared scratch lists: _gsreqs serves PopulateGameStateRequirements and _canreqs serves
		/// CanPlace; each is cleared after use.
		/// </summary>
		private static FeedbackRequirementList _gsreqs = new FeedbackRequirementList();
		private static FeedbackRequirementList _canreqs = new FeedbackRequirementList();
		private static StringBuilder tmp_sb = new StringBuilder();
		/// <summary>
		/// Built with a custom comparer so that each timed-out task type appears once.
		/// </summary>
		private static HashSet<SupportTaskType> tmp_taskset = new HashSet<SupportTaskType>(new SupportTaskTypeEqualityComparer());

		public static string MakeIconString(bool pass)
		{
			return Loc.Get(pass ? "ui.icon.check" : "ui.icon.cross");
		}

		public static string MakeIconFeedbackString(bool pass, string message)
		{
			return Loc.Get("ui.iconline", "icon", MakeIconString(pass), "text", message);
		}

		public static string MakeCostFeedbackString(Money cost)
		{
			bool pass = Game.ctx.sim.player.CanSpend(cost);
			// A zero cost uses the "free" label; other costs are shown as whole numbers through
			// the int cast.
			string costWithIcon = (cost == 0) ? Loc.Get("ui.withicon.free") : Loc.Get("ui.withicon.cashcost", "x", Loc.FormatNumber((int)cost));
			return Loc.Get("ui.iconline", "icon", MakeIconString(pass), "text", costWithIcon);
		}

		public static string MakeCostFeedbackString(TokenType token, int amount)
		{
			// The affordability check and the displayed amount both use the amount exactly as
			// passed.
			bool pass = Game.ctx.sim.player.CanSpendTokens(token, amount);
			string costWithIcon = TokenUtil.GetTokenNumLoc(token, amount, false);
			return Loc.Get("ui.iconcostline", "icon", MakeIconString(pass), "text", costWithIcon);
		}

		public static string MakeOpxCostFeedbackString(Money cost)
		{
			bool pass = Game.ctx.sim.player.CanSpend(cost);
			return Loc.Get("ui.iconopxcost", "icon", MakeIconString(pass), "x", Loc.FormatNumber((int)cost));
		}

		public static string MakeBuildCostFeedbackString(Money cost)
		{
			bool pass = Game.ctx.sim.player.CanSpend(cost);
			// Zero picks the "free" build-cost key instead of the numbered one.
			string loc = (cost == 0) ? "ui.iconbuildcostfree" : "ui.iconbuildcost";
			return Loc.Get(loc, "icon", MakeIconString(pass), "x", Loc.FormatNumber((int)cost));
		}

		public static void AddRequirementFeedbackString(StringBuilder sb, IRequirement req, bool pass)
		{
			RequirementExplanation rx = req.Explain();
			// Requirements whose explanation is not visible add no line, even when they fail.
			if (rx.visible)
			{
				sb.AppendLine(Loc.Get("ui.iconline", "icon", MakeIconString(pass), "text", rx.text));
			}
		}

		public static void AppendRequirementsFeedback(StringBuilder sb, GameStateRequirements reqs, bool prependNewline = true, Entity caller = null)
		{
			// Null or empty requirements append nothing, not even the leading newline.
			if (reqs != null && reqs.Count > 0)
			{
				if (prependNewline)
					sb.AppendLine();

				for (int i = 0; i < reqs.Count; i++)
				{
					IGameStateRequirement req = reqs[i];
					bool pass = req.IsSatisfied(caller);
					AddRequirementFeedbackString(sb, req, pass);
				}
			}
		}

		public static void AppendRequirementsFeedback(StringBuilder sb, PlacementRequirements reqs, EntityTemplate template, GridPos pos, bool prependNewline = true)
		{
			if (reqs != null && reqs.Count > 0)
			{
				// Here the leading newline is added only when the builder already holds text.
				if (prependNewline && sb.Length > 0)
					sb.AppendLine();

				// The cell may be null for an empty position; it is passed on to each requirement
				// as found.
				GridCell gridCell = Game.ctx.board.grid.FindGridCellOrNull(pos);
				for (int i = 0; i < reqs.Count; i++)
				{
					IPlacementRequirement req = reqs[i];
					bool pass = req.CanPlace(template, gridCell, pos);
					AddRequirementFeedbackString(sb, req, pass);
				}
			}
		}

		public static string MakeTokenCostFeedbackString(TokenType type, int cost)
		{
			Player player = Game.ctx.sim.player;
			// The check uses the positive cost while the displayed amount is negated.
			bool pass = player.CanSpendTokens(type, cost);
			string icon = Loc.Get(pass ? "ui.icon.check" : "ui.icon.cross");

			return Loc.Get("ui.iconcostline", "icon", icon, "text", TokenUtil.GetTokenNumLoc(type, -cost, false));
		}

		/// <summary>
		/// Expects non-null reqs; it returns true whenever there was at least one requirement, even
		/// if no line was visible.
		/// </summary>
		public static bool PopulateGameStateRequirements(GameStateRequirements reqs, StringBuilder sb, int newlines, Entity caller = null)
		{
			_gsreqs.Clear();
			for (int i = 0; i < reqs.Count; i++)
			{
				bool pass = reqs[i].IsSatisfied(caller);
				_gsreqs.Add(new FeedbackRequirementEntry(pass, reqs[i]));
			}

			if (_gsreqs.Count > 0)
			{
				_gsreqs.PopulateString(sb, newlines);
				_gsreqs.Clear();
				return true;
			}
			return false;
		}

		public static bool PopulatePlacementRequirements(EntityTemplate candidate, FeedbackRequirementList results)
		{
			results.Clear();
			PlacementRequirements reqs = candidate.placement.reqs;
			if (reqs != null)
			{
				for (int i = 0; i < reqs.Count; i++)
				{
					// Each entry starts as passing: a unit requirement must also allow the unit, a
					// game-state requirement must also hold, and a requirement that is neither
					// stays passing.
					bool pass = true;
					IPlacementRequirement r = reqs[i];
					IUnitRequirement unitReq = r as IUnitRequirement;
					if (unitReq != null)
					{
						pass = pass && unitReq.CanAddUnit(candidate);
					}
					IGameStateRequirement gsReq = r as IGameStateRequirement;
					if (gsReq != null)
					{
						pass = pass && gsReq.IsSatisfied(null);
					}

					FeedbackRequirementEntry e = new FeedbackRequirementEntry(pass, r);
					results.Add(e);
				}
			}
			return results.Count > 0;
		}

		/// <summary>
		/// Unknown templates and units the player cannot afford fail. Otherwise only unit and
		/// game-state placement checks apply, with no particular grid position.
		/// </summary>
		public static bool CanTemplateBePlacedSomewhere(string template)
		{
			EntityTemplate tmpl = Game.ctx.entityman.FindTemplate(template);
			if (tmpl == null)
			{
				return false;
			}
			if (tmpl.unit != null)
			{
				Money cost = (Money)tmpl.unit.buildcost.EvaluateGameStateOnly();
				if (!Game.ctx.sim.player.CanSpend(cost))
				{
					return false;
				}
			}
			return CanPlace(tmpl);
		}

		public static bool CanPlace(EntityTemplate tmpl)
		{
			// A template with no placement requirements can always be placed.
			if (PopulatePlacementRequirements(tmpl, _canreqs))
			{
				bool pass = _canreqs.AllValid();
				_canreqs.Clear();
				if (!pass)
				{
					return false;
				}
			}
			return true;
		}

		private static readonly FeedbackRequirementList _poptmpreqs = new FeedbackRequirementList();

		public static List<string> PopulateSatisfactionReasons(Entity e, bool warnOnMoveOut, List<string> reasons = null)
		{
			// Reasons whose value magnitude is at most 0.01 are ignored; for example, 0.005 is
			// skipped, while -0.2 is reported as a negative reason.
			float thresh = 0.01f;

			if (reasons == null)
				reasons = new List<string>();
			if (warnOnMoveOut && e.components.unit.IsInDangerOfMovingOut())
			{
				// Units with a hotel room or event-space config get their own move-out warning
				// key.
				bool vegas = e.config.hotelroom != null || e.config.eventspace != null;
				string k = vegas ? "ui.details.moveoutdangervegas" : "ui.details.moveoutdanger";
				reasons.Add(Loc.Get(k));
			}

			UnitData unitData = e.data.unit;
			for (int i = 0, ilen = unitData.satreasons.Count; i < ilen; i++)
			{
				float val = unitData.satreasons[i];
				if (val > thresh || val < -thresh)
				{
					// The index into satreasons is the SatisfactionReason value itself, and the
					// sign of the value chooses the positive or negative text.
					SatisfactionReason reason = (SatisfactionReason)i;
					switch (reason)
					{
						case SatisfactionReason.ReasonPlacementReq:
							e.components.unit.GetFailedRequirementsStrings(e, reasons, Loc.Get("ui.face.neutral") + " ");
							break;
						case SatisfactionReason.ReasonUtilsPower:
						case SatisfactionReason.ReasonUtilsWater:
						case SatisfactionReason.ReasonUtilsGas:
						case SatisfactionReason.ReasonUtilsPhone:
						case SatisfactionReason.ReasonUtilsCable:
						case SatisfactionReason.ReasonUtilsHVAC:
							reasons.Add(FindUtilityReason(e, reason, val > 0));
							break;
						case SatisfactionReason.ReasonGoldenAge:
							ApplyCurrentGoldenAgeReason(reason, val > 0, reasons);
							break;
						default:
							reasons.Add(SatisfactionUtil.GetUIReasonString(reason, val > 0));
							break;
					}
				}
			}
			// Timed-out support requests are always appended after the satisfaction reasons.
			PopulateFailedRequests(e, reasons);
			return reasons;
		}

		private static string GetTaskFailureString(SupportTaskType type)
		{
			// Builds the key from the lowercased enum name; for example, a value named Foo gives
			// "ui.taskfail.foo".
			string lower = Enum.GetName(typeof(SupportTaskType), type).ToLowerInvariant();
			tmp_sb.Append("ui.taskfail.");
			tmp_sb.Append(lower);
			string s = Loc.Get(tmp_sb.ToString());
			// Resets the shared builder for the next key.
			tmp_sb.Length = 0;
			return s;
		}

		private static void PopulateFailedRequests(Entity e, List<string> reasons)
		{
			tmp_taskset.Clear();
			// The set de-duplicates, so each timed-out task type adds one reason line.
			e.components.unit.FindTimedOutRequests(ref tmp_taskset);
			if (tmp_taskset.Count > 0)
			{
				var it = tmp_taskset.GetEnumerator();
				while (it.MoveNext())
				{
					reasons.Add(GetTaskFailureString(it.Current));
				}
			}
			tmp_taskset.Clear();
		}

		private static string FindUtilityReason(Entity e, SatisfactionReason reason, bool positive)
		{
			RangeType utilType = ReasonToRangeType(reason);
			string key = SatisfactionUtil.GetUIReasonKey(reason, positive);
			bool connected = e.components.unit.IsConnectedToUtilities(utilType);
			// When connected, the "cap" suffix is added to the key; for example, key K becomes
			// "Kcap".
			if (connected)
			{
				key += "cap";
			}
			return Loc.Get(key);
		}

		private static void ApplyCurrentGoldenAgeReason(SatisfactionReason reason, bool positive, List<string> reasons)
		{
			GoldenAgeOption currentAge = Game.ctx.sim.goldenage.GetActiveAgeOrNull();
			// With no active age, this reason adds nothing even though its value passed the
			// threshold.
			if (currentAge != null)
			{
				string key = SatisfactionUtil.GetUIReasonKey(reason, positive);
				reasons.Add(Loc.Get(key, "name", Loc.Get(currentAge.locname)));
			}
		}

		private static RangeType ReasonToRangeType(SatisfactionReason reason)
		{
			switch (reason)
			{
				case SatisfactionReason.ReasonUtilsCable: return RangeType.UtilCable;
				case SatisfactionReason.ReasonUtilsGas: return RangeType.UtilGas;
				case SatisfactionReason.ReasonUtilsPhone: return RangeType.UtilPhone;
				case SatisfactionReason.ReasonUtilsPower: return RangeType.UtilPower;
				case SatisfactionReason.ReasonUtilsWater: return RangeType.UtilWater;
				case SatisfactionReason.ReasonUtilsHVAC: return RangeType.UtilHVAC;
			}
			// Reasons that are not utilities map to Nav.
			return RangeType.Nav;
		}

		public static void PopulateFromTemplate(StringBuilder sb, EntityTemplate template)
		{
			sb.AppendLinesIfNotEmpty(2);
			// The description sections below run only while the builder is still empty: the closet
			// meter description comes first, then the unit's locdesc, falling back to locname.
			if (sb.Length == 0 && template.closet != null && template.unit != null)
			{
				string desc = ClosetComponent.GetMeterDescription(template);
				if (desc != null)
				{
					sb.AppendLine(desc, 2);
				}
			}
			if (sb.Length == 0 && template.unit != null)
			{
				string k = template.unit.locdesc ?? template.unit.locname;
				sb.AppendLine(Loc.Get(k), 2);
			}
			// Unit build cost is always shown, as "free" when zero; operating costs are shown only
			// when nonzero.
			if (template.unit != null)
			{
				Money money = (Money)template.unit.buildcost.EvaluateGameStateOnly();
				sb.AppendLine(MakeBuildCostFeedbackString(money));
			}

			if (template.unit != null && template.unit.opx != null)
			{
				Money money = (Money)template.unit.opx.EvaluateGameStateOnly();
				if (money != 0)
				{
					sb.AppendLine(MakeOpxCostFeedbackString(money));
				}
			}

			if (template.closet != null && template.closet.opx != null)
			{
				Money money = (Money)template.closet.opx.EvaluateGameStateOnly();
				if (money != 0)
				{
					sb.AppendLine(MakeOpxCostFeedbackString(money));
				}
			}

			// Uses its own scratch list and clears it whether or not any entries were produced.
			if (template.placement.reqs != null)
			{
				if (PopulatePlacementRequirements(template, _poptmpreqs))
				{
					_poptmpreqs.PopulateString(sb, 1);
				}
				_poptmpreqs.Clear();
			}

			if (template.unit != null && template.unit.satisfaction != null && template.unit.satisfaction.mods != null)
			{
				sb.AppendLinesIfNotEmpty(1);
				foreach (var mod in template.unit.satisfaction.mods)
				{
					// Only satisfaction mods that can explain themselves add a line.
					IMoveInExplanationProvider explainer = mod as IMoveInExplanationProvider;
					if (explainer != null)
					{
						string key = SatisfactionUtil.GetExplanationStringKey(explainer);
						sb.AppendLine(Loc.Get(key));
					}
				}
				sb.AppendLinesIfNotEmpty(1);
			}
		}
	}

	public static class OneTimeHintUtil
	{
		public static void ShowHint(string lockey)
		{
			// Every overload does nothing without a game context and HUD. Overloads without an
			// entity pass id 0, and a null entity or callback suppresses the hint.
			if (Game.ctx != null && Game.ctx.hud != null)
			{
				Game.ctx.hud.onetimehints.MaybeShowHintLoc(lockey, 0, null, null);
			}
		}

		public static void ShowHint(string lockey, Entity e)
		{
			if (Game.ctx != null && Game.ctx.hud != null && e != null)
			{
				Game.ctx.hud.onetimehints.MaybeShowHintLoc(lockey, e.id, null, null);
			}
		}

		public static void ShowHint(string lockey, Action callback)
		{
			if (Game.ctx != null && Game.ctx.hud != null && callback != null)
			{
				Game.ctx.hud.onetimehints.MaybeShowHintLoc(lockey, 0, null, callback);
			}
		}

		public static void ShowHint(string lockey, GridPosF pos)
		{
			if (Game.ctx != null && Game.ctx.hud != null)
			{
				Game.ctx.hud.onetimehints.MaybeShowHintLoc(lockey, 0, (GridPosF?)pos, null);
			}
		}
	}
}
