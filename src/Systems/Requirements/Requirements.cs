/*
 * Defines the conditions that gate actions in the game: game-state checks, placement checks on a
 * grid cell, and the localized explanations shown for them. GameStateRequirements and
 * PlacementRequirements hold lists of checks, and a list passes only when every check in it
 * passes, unless a cheat setting forces success. Most checks derive from BaseGameStateRequirement,
 * which also answers the placement and unit-adding interfaces through a single IsSatisfied(caller)
 * test. FloorRequirement and FloorNumberRequirement look at the target cell's floor instead. Each
 * Explain returns text plus a visibility flag, so the interface can hide lines that need not be
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Session.Entities;
using Game.Session.Board;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Services;
using Game.Services.Settings;
using Game.Services.Platform;
using Game.Util;
using UnityEngine;

namespace Game.Systems.Requirements {

public class GameStateRequirements : List<IGameStateRequirement> {
	public bool AllSatisfied(Entity caller=null) {
		var cheats = serv.globals.settings.cheats;
		// Either cheat skips every check. An empty list also passes, because the loop then finds
		// nothing that fails.
		if(cheats.allowplacementanywhere || cheats.ignoreallrequirements) { return true; }
		for(int i =0, num=Count; i < num; i++) {
			// Stops at the first failing requirement, so later ones are not evaluated.
			if(!this[i].IsSatisfied(caller)) { return false; }
		}
		return true;
	}
}

public class PlacementRequirements : List<IPlacementRequirement> {
	public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root) {
		var cheats = serv.globals.settings.cheats;
		// Same cheat bypass as in AllSatisfied, so placement checks are skipped as well.
		if(cheats.allowplacementanywhere || cheats.ignoreallrequirements) { return true; }
		for(int i =0, num=Count; i < num; i++) {
			if(!this[i].CanPlace(template, cell, root)) { return false; }
		}
		return true;
	}
}

public struct RequirementExplanation {
	public string text;
	public bool visible;

	public RequirementExplanation(string text, bool visible = true) {
		this.text = text;
		this.visible = visible;
	}

	/// <summary>
	/// Lets Explain methods return a plain localized string, which then becomes visible text.
	/// </summary>
	public static implicit operator RequirementExplanation(string s) {
		return new RequirementExplanation(s, visible: true);
	}
}

public abstract class BaseGameStateRequirement : IPlacementRequirement, IUnitRequirement, IGameStateRequirement {
	/// <summary>
	/// Value returned by SatisfactionOffsetOnFailure; it stays zero unless set.
	/// </summary>
	public float sathit = 0f;
	/// <summary>
	/// Shortcut to the current session context, used by the subclass checks.
	/// </summary>
	protected static global::Game.Session.SessionContext G => Game.ctx;

	// entity based, not placer based
	public abstract bool IsSatisfied(Entity caller);

	public abstract RequirementExplanation Explain();

	#region R
	/// <summary>
	/// Placement and unit checks ignore their arguments and pass a null caller, so subclasses that
	/// branch on the caller take their null path here.
	/// </summary>
	public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root) {
		return IsSatisfied(null);
	}

	public bool CanAddUnit(EntityTemplate template) {
		return IsSatisfied(null);
	}

	public float SatisfactionOffsetOnFailure() {
		return sathit;
	}
	#endregion
}

public class PeepCountRequirement : BaseGameStateRequirement {
	public PeepType type;
	public bool total = false;
	public int count = 0;

	public override bool IsSatisfied(Entity caller) {
		// When total is set, the peep type is ignored and all peeps are counted.
		int actual = total ? G.board.peeppos.GetCountTotal() : G.board.peeppos.GetCountByType(type);
		return actual >= count;
	}

	public override RequirementExplanation Explain()  {
		return total ? Loc.Get("reqs.peepcount.total", "total", count.ToString())
			: Loc.Get("reqs.peepcount.bytype", "total", count.ToString(), "type", Loc.Peep(type, count));
	}
}

// Ex: Prestige 20 needed for this resort, please.
public class PrestigeRequirement : BaseGameStateRequirement {
	public float value = 0f;

	public override bool IsSatisfied(Entity caller) {
		// A null caller, as sent by the placement and unit checks, is compared against the
		// prestige watermark; when a caller is given, current prestige is used instead.
		float prestige = caller == null ? G.sim.prestige.GetPrestigeWatermark() : G.sim.prestige.GetPrestigeCurrent();
		return prestige >= value;
	}

	public override RequirementExplanation Explain()  {
		return Loc.Get("reqs.prestige", "value", value.ToString());
	}
}

// Ex: You need to BE CONSULTANT LEVEL 3 for this.
public class TokenRequirement : BaseGameStateRequirement {
	public TokenType type;
	public int value = 0;

	public override bool IsSatisfied(Entity caller) {
		int tokens = G.sim.player.GetTokens(type);
		return tokens >= value;
	}

	public override RequirementExplanation Explain()  {
		return Loc.Get("reqs.tokens", "tokenstring", TokenUtil.GetTokenNumLoc(type, value, false));
	}
}

public class CashRequirement : BaseGameStateRequirement {
	public int value = 0;

	public override bool IsSatisfied(Entity caller) {
		int cash = (int)G.sim.player.cash;
		return cash >= value;
	}

	public override RequirementExplanation Explain()  {
		return Loc.Get("reqs.cash", "amount", Loc.Money((Money)value));
	}
}

public class FloorCountRequirement : BaseGameStateRequirement {
	public int atleast;

	public override bool IsSatisfied(Entity caller) {
		// A non-negative atleast needs the top floor to reach that number. A negative one needs
		// the lowest floor to go at least that deep; for example, atleast -2 passes when minFloor
		// is -2 or -3.
		if(atleast >= 0) { return G.board.space.stats.maxFloor >= atleast; }
		return G.board.space.stats.minFloor <= atleast;
	}

	public override RequirementExplanation Explain()  {
		// A negative atleast is shown as a positive depth, so -2 reads as 2.
		return atleast >= 0 ? Loc.Get("reqs.floorcount.above", "floors", atleast.ToString())
			: Loc.Get("reqs.floorcount.below", "total", (-atleast).ToString());
	}
}

public class FloorTilesRequirement : BaseGameStateRequirement {
	public int atleast;

	public override bool IsSatisfied(Entity caller) {
		return G.board.space.stats.floorTiles >= atleast;
	}

	public override RequirementExplanation Explain()  {
		return Loc.Get("reqs.floortiles", "area", Loc.Area(atleast));
	}
}

public class ConsultantUpgradeRequirement : BaseGameStateRequirement {
	public string id;

	public override bool IsSatisfied(Entity caller) {
		return G.sim.consultants.IsUpgradeActive(id);
	}

	public override RequirementExplanation Explain() {
		var def = G.sim.consultants.FindUpgradeById(id);
		string name = Loc.Get(def.locname);
		return Loc.Get("reqs.consultant", "name", name);
	}
}

public class GoldenAgeActiveRequirement : BaseGameStateRequirement {
	public string id;

	public override bool IsSatisfied(Entity caller) {
		// Passes only while the named age is the active one, by string equality; a null id
		// therefore matches when no age is active.
		return id == G.sim.goldenage.GetActiveAgeIdOrNull();
	}

	public override RequirementExplanation Explain() {
		var def = serv.globals.settings.currencies.buzz.FindOptionById(id);
		string name = Loc.Get(def.locname);
		return Loc.Get("reqs.goldenageactive", "name", name);
	}
}

public class ScoreRequirement : BaseGameStateRequirement {
	public string name;
	public float minscore;

	public override bool IsSatisfied(Entity caller) {
		float score = G.sim.biz.score.GetScore(name);
		return score >= minscore;
	}

	public override RequirementExplanation Explain() {
		// The explanation is hidden once the score is met and shown while it is not.
		bool shown = IsSatisfied(null);
		var it = serv.globals.settings.economy.FindRatingOrNull(name);
		if(it != null) {
			return new RequirementExplanation(Loc.Get(it.reqkey), !shown);
		} else {
			Logger.Error("Unknown name in score-requirement: " + name);
			// Falls back to a visible question mark when no rating matches the name.
			return "?";
		}
	}
}

// Ex: You can't have a horse without paying money to the horse sellers
public class PackRequirement : BaseGameStateRequirement {
	public PackID id;
	public override bool IsSatisfied(Entity caller) {
		// PackID.None never counts as owned.
		return id != PackID.None && serv.iap.handler.IsOwned(id);
	}
	public override RequirementExplanation Explain()  {
		// Empty and hidden, so a missing pack adds no line of text.
		return new RequirementExplanation(string.Empty, false);
	}
}

public class EventSpaceRelocationRequirement : BaseGameStateRequirement {
	public override bool IsSatisfied(Entity caller) {
		// Needs a caller that has an event-space component; a null caller, as sent by CanPlace and
		// CanAddUnit, always fails.
		if(caller == null || caller.components.eventspace == null) { return false; }
		// If in anything but ready, we might need to move the attractions
		if(caller.components.eventspace.GetCurrentState() != EventSpaceComponent.State.Ready) {
			return false;
		}
		var rec = G.sim.eventspaces.FindRecordForEventSpace(caller);
        // Should we move the attractions?
		return rec == null;
	}
	public override RequirementExplanation Explain()  {
		return Loc.Get("ui.hotelrooms.relocevents");
	}
}

// Counts entities based on template and tags
// Ex: Keep the number of apples to 6, because players are obscenely greedy.
public abstract class AbstractEntityCountRequirement : BaseGameStateRequirement {
	public TagList tags = new TagList();
	public string template;
	public string lockey;
	public bool onlyenabled;  // only count units in enabled entities

	/// <summary>
	/// Adds the number of entities made from the template to the number of units found under each
	/// tag. When onlyenabled is set, disabled ones are left out of every count.
	/// </summary>
	protected int CountCurrent() {
		int cur = 0;
		if(template != null) {
			var set = G.entityman.GetCachedEntitiesByTemplateUnsafe(template);
			if(set != null) {
				cur += onlyenabled ? set.Where(e => e.enabled).Count() : set.Count;
			}
		}
		for(int i=0; i < tags.Count; i++) {
			var set = G.entityman.GetCachedUnitsByTagUnsafe(tags[i]);
			if(set != null) {
				cur += onlyenabled ? set.Where(e => e.enabled).Count() : set.Count;
			}
		}
		return cur;
	}

	protected string FigureOutName() {
		string name = string.Empty;
		// Tags take precedence: when any tags are set, the name comes from lockey rather than from
		// the template.
		if(tags.Count > 0) {
			name = Loc.Get(lockey);
		} else if(template != null) {
			var tpl = G.entityman.FindTemplate(template);
			if(tpl != null) { name = tpl.unit.GetLocalizedCategoryOrName(); }
		} else {
			Logger.Warning("This should be unreachable");
			name = "???";
		}
		return name;
	}	
}

public class EntityCountRequirement : AbstractEntityCountRequirement {
	public enum Type {
		Exactly,  // must be exactly this number of units
		LessThan, // can't have more units than this number
		AtLeast,  // needs at least this many units
	}

	/// <summary>
	/// Compared with the current count according to type. For example, count 3 with LessThan passes
	/// for 0 to 2 units, and with AtLeast for 3 or more.
	/// </summary>
	public int count = 0;  // Count based on type
	public Type type = Type.Exactly;

	public override bool IsSatisfied(Entity caller) {
		int cur = CountCurrent();
		switch(type) {
			case Type.Exactly: return cur == count;
			case Type.LessThan: return cur < count;
			case Type.AtLeast: return cur >= count;
			default:
				Logger.Error("Unknown comparison type: " + type);
				return false;
		}
	}

	public override RequirementExplanation Explain() {
		string name = FigureOutName();
		switch(type) {
			case Type.AtLeast:
				return Loc.GetPluralized("reqs.count.atleast", count, "name", name, "num", count);
			case Type.LessThan:
				return Loc.GetPluralized("reqs.count.lessthan", count, "name", name, "num", count);
			case Type.Exactly:
				// The exact variant passes no num argument, unlike the other two.
				return Loc.GetPluralized("reqs.count.exactly", count, "name", name);
			default:
				Logger.Error("Unknown type: " + type);
				return string.Empty;
		}
	}
}

public class EntityCountPerPrestigeLevelRequirement : AbstractEntityCountRequirement {

	public int prestigestart = 0;
	public int prestigestep = 1;
	public int countperstep = 1;

	private struct PrestigeAllowance {
		public int maxCount;
		public int currentPrestige;
		public int nextPrestige;
	}

	/// <summary>
	/// The allowance grows by countperstep for every prestigestep reached from prestigestart. For
	/// example, start 10, step 5, countperstep 2 and prestige 17 give steps 1 + floor(7/5) = 2, so
	/// maxCount is 4, currentPrestige is 15 and nextPrestige is 20.
	/// </summary>
	private PrestigeAllowance FindAllowance() {
		float p = G.sim.prestige.GetPrestigeCurrent();
		if(p < prestigestart) {
			// Below the starting prestige nothing is allowed, and the next threshold is
			// prestigestart itself.
			return new PrestigeAllowance {
				maxCount = 0,
				currentPrestige = 0,
				nextPrestige = prestigestart
			};
		} else {
			int steps = 1 + (int)Math.Floor((p - prestigestart) / prestigestep);
			return new PrestigeAllowance {
				maxCount = steps * countperstep,
				currentPrestige = prestigestart + (steps-1)*prestigestep,
				nextPrestige = prestigestart + (steps)*prestigestep
			};
		}
	}

	public override bool IsSatisfied(Entity caller) {
		var allowance = FindAllowance();
		int current = CountCurrent();
		// The comparison is strictly less than, so the check passes only while there is room for
		// one more unit. Below prestigestart the allowance is zero, so it fails.
		return current < allowance.maxCount;
	}

	public override RequirementExplanation Explain() {
		string name = FigureOutName();
		var allowance = FindAllowance();
		// The text names the current cap and the prestige at which the next step is reached.
		return Loc.GetPluralized("reqs.prescount.lessthan", allowance.maxCount, 
			"name", name, "num", allowance.maxCount,
			"pres", allowance.nextPrestige);
	}
}

public class DockBayRequirement : BaseGameStateRequirement {
	public DockConfig.Type type;

	public override bool IsSatisfied(Entity caller) {
		bool canchecksrc = caller != null;
		bool issrcdock = caller != null && caller.config.dock != null;
		
		// Without a dock caller, the check falls back to whether any bay of this type is free.
		if(!canchecksrc || !issrcdock) { return G.sim.biz.docks.AreBaysAvailable(type); }

		// We have a src that is a dock. If we're a consumer then check if this consumer has stuff
		// If we're a store, just say ok, pass
		var dock = caller.components.dock;
		if(dock.config.action == DockConfig.Action.Consumes) {
			// A consuming dock needs its own assigned bay; any other dock action passes.
			return dock.consumerHasBayAssigned;
		}
		return true;  // storage bay
	}

	public override RequirementExplanation Explain() {
		switch(type) {
			case DockConfig.Type.Storage: return Loc.Get("reqs.dock.storage");
			// The custodian text is also the fallback for any other dock type.
			case DockConfig.Type.Custodian: default: return Loc.Get("reqs.dock.custodian");
		}
	}
}

// Implies that the plaza must be upgraded to the level of this requirement to use it.
public class PlazaUpgradeRequirement : BaseGameStateRequirement {

	public override bool IsSatisfied(Entity caller) {
		int cur = G.board.space.plazaCurrentTiles;
		int upg = G.board.space.plazaUpgradeTiles;
		// Passes once the plaza has at least as many tiles as its upgrade target.
		return cur >= upg;
	}

	public override RequirementExplanation Explain() {
		int upg = G.board.space.plazaUpgradeTiles;
		return Loc.Get("reqs.plaza", "area", Loc.Area(upg));
	}
}

// Require golden ages to have been completed
public class GoldenAges : BaseGameStateRequirement {
	public string id;
	public int mincount = 1;

	public override bool IsSatisfied(Entity caller) {
		// Counts how many times the named golden age has been activated; for example, mincount 2
		// needs two or more activations.
		return G.sim.goldenage.GetTotalActivations(id) >= mincount;
	}

	public override RequirementExplanation Explain() {
		var it = serv.globals.settings.currencies.buzz.FindOptionById(id);
		if(it == null) {
			Logger.Error("Unknown golden age id: " + id);
			return string.Empty;
		}
		return Loc.GetPluralized("reqs.goldenage", mincount, "num", mincount, "name", Loc.Get(it.locname));
	}
}

public class QuestCompleteRequirement : BaseGameStateRequirement {
	public string id;

	public override bool IsSatisfied(Entity caller) {
		return G.quest.IsQuestCompleted(id);
	}

	public override RequirementExplanation Explain() {
		var quest = G.quest.settings.FindItem(id);
		// Unknown quest ids show a question mark in place of the name.
		return Loc.Get("reqs.questcompleted", "name", quest != null ? Loc.Get(quest.locname) : "?");
	}
}

public class TutorialDoneRequirement : BaseGameStateRequirement {
	public List<string> except;

	public override bool IsSatisfied(Entity caller) {
		var tut = serv.tutorial;
		// With no tutorial running, the requirement passes.
		if(!tut.IsAnyRunning) { return true; }
		// okay, there is one running
		if(except != null) {
			for(int i =0, num=except.Count; i < num; i++) {
				// While a tutorial runs, the requirement passes only if one of the except
				// tutorials is running.
				if(serv.tutorial.IsRunning(except[i])) { return true; }
			}
		}
		return false;
	}

	public override RequirementExplanation Explain() {
		bool shown = serv.tutorial.IsAnyRunning;
		// The text shows only while some tutorial is running.
		return new RequirementExplanation(Loc.Get("reqs.tutorialdone"), shown);
	}
}

public class PlacableModsInstalledRequirement : BaseGameStateRequirement {
	public override bool IsSatisfied(Entity caller) {
		return false;
	}
	public override RequirementExplanation Explain()  {
		return new RequirementExplanation(string.Empty, false);
	}
}

public class ScenarioRequirement : BaseGameStateRequirement {
	public enum ResultType { Fail, Pass }
	public ResultType result;
	public TagList tags;

	public override bool IsSatisfied(Entity caller) {
		bool matches = serv.scenarios.DoesCurrentScenarioMatchTags(tags);
		// Pass means the current scenario must match the tags; Fail means it must not.
		return result == ResultType.Pass ? matches : !matches;
	}

	public override RequirementExplanation Explain() {
		// Shown only while the requirement is unsatisfied.
		return new RequirementExplanation(Loc.Get("reqs.notinscenario"), !IsSatisfied(null));
	}
}

public class ScenarioMetaRequirement : BaseGameStateRequirement {
	public enum ResultType { Fail, Pass }
	public TagList tags;
	public ResultType otherwise;
	public GameStateRequirements reqs = new GameStateRequirements();

	public override bool IsSatisfied(Entity caller) {
		bool matches = serv.scenarios.DoesCurrentScenarioMatchTags(tags);
		// Nested requirements apply only in matching scenarios; elsewhere, otherwise alone decides
		// the result.
		if(matches) {
			// AllSatisfied is called without a caller, so nested checks see null, and the cheat
			// bypass applies to them too.
			return reqs.AllSatisfied();
		} else {
			return otherwise == ResultType.Pass;
		}
	}

	public override RequirementExplanation Explain() {
		bool shown = IsSatisfied(null);
		if(shown) { return new RequirementExplanation("?", false); }
		for(int i =0, num=reqs.Count; i < num; i++) {
			var req = reqs[i];
			// Explains the first nested requirement that fails, so at most one reason is shown.
			if(!req.IsSatisfied(null)) { return req.Explain(); }
		}
		return new RequirementExplanation(Loc.Get("reqs.notinscenario"), visible: true);
	}
}

public class MedalsAchievedRequirement : BaseGameStateRequirement {
	public string scenarioid = null;  // fetch from global medals

	public override bool IsSatisfied(Entity caller) {
		var def = serv.scenarios.GetScenarioDefinition(scenarioid);
		// Passes if any medal of the scenario was achieved globally; an unknown scenario fails.
		return WasAnyMedalAchieved(def);
	}

	public override RequirementExplanation Explain() {
		var def = serv.scenarios.GetScenarioDefinition(scenarioid);
		string name = def != null ? Loc.Get(def.locname) : "?";
		return new RequirementExplanation(Loc.Get("reqs.needmedals", "name", name), visible: true);
	}

	private bool WasAnyMedalAchieved(ScenarioDefinition def) {
		if(def != null) {
			var medals = def.medals;
			for(int i=0, num = medals.Count; i < num; i++) {
				var medal = medals[i];
				if(serv.scenarios.GetGlobalMedalAchieved(medal)) {
					return true;
				}
			}
		}
		return false;
	}
}

// Placement variant
public class ScenarioMetaPlacementRequirement : IPlacementRequirement {
	public enum ResultType { Fail, Pass }
	public TagList tags;
	public ResultType otherwise;
	public PlacementRequirements reqs = new PlacementRequirements();

	public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root) {
		bool matches = serv.scenarios.DoesCurrentScenarioMatchTags(tags);
		if(matches) {
			return reqs.CanPlace(template, cell, root);
		} else {
			return otherwise == ResultType.Pass;
		}
	}

	public RequirementExplanation Explain()  {
		bool matches = serv.scenarios.DoesCurrentScenarioMatchTags(tags);
		// Outside matching scenarios, the notice is hidden when otherwise is Pass, since placement
		// then succeeds.
		if(!matches) { return new RequirementExplanation(Loc.Get("reqs.notinscenario"), otherwise != ResultType.Pass); }
		// Only the first nested requirement is explained, whether it fails or not.
		return reqs.Count >= 1 ? reqs[0].Explain() : new RequirementExplanation(string.Empty, false);
	}
}

public class FloorRequirement : IPlacementRequirement {
	public bool parterre = true;
	public bool aboveground = true;
	public bool belowground = true;

	public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root) {
		// The parterre flag admits floor 0, aboveground admits positive y and belowground admits
		// negative y. For example, with only belowground set, y -1 is allowed but 0 is not.
		return (parterre && cell.pos.y == 0) ||
			(aboveground && cell.pos.y > 0) ||
			(belowground && cell.pos.y < 0);
	}

	public RequirementExplanation Explain() {
		// Builds the list in a shared static buffer, in the order above, below, parterre, and
		// clears it after joining so the next call starts empty.
		if(aboveground) { s_reqs.Add(Loc.Get("reqs.floor.above")); }
		if(belowground) { s_reqs.Add(Loc.Get("reqs.floor.below")); }
		if(parterre)    { s_reqs.Add(Loc.Get("reqs.floor.parterre")); }
		string reqs = string.Join(", ", s_reqs.ToArray());
		s_reqs.Clear();
		return Loc.Get("reqs.floor", "details", reqs);
	}

	static List<string> s_reqs = new List<string>();
}

public class FloorNumberRequirement : IPlacementRequirement {
	public IntRange range = new IntRange();  // inclusive

	public bool CanPlace(EntityTemplate template, GridCell cell, GridPos root) {
		// Both ends are inclusive: a range of 1 to 3 accepts floors 1, 2 and 3.
		return cell.pos.y >= range.from && cell.pos.y <= range.to;
	}

	public RequirementExplanation Explain() {
		// A range covering one floor uses the single-floor text.
		if(range.from == range.to) {
			return Loc.Get("reqs.floornumber.single", "num", range.from);
		} else {
			return Loc.Get("reqs.floornumber.range", "from", range.from, "to", range.to);
		}
	}
}

} // end ns
