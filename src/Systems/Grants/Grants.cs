/*
 * Grants are rewards applied to the session: each IGrant can describe itself as localized text and
 * perform its effect. A Grants list performs or describes all of its entries in order.
 */
using System.Collections.Generic;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Sim;
using Game.Services.Platform;
using Game.Session.Entities;
using Game.Util;
using UnityEngine;

namespace Game.Systems.Grants {
public class GrantPrestige : IGrant {
	public float value;

	public string Describe() {
		return Loc.Get("grants.prestige", "value", value.ToString());
	}

	public void Perform() {
		ctx.sim.prestige.ApplyPrestigeGrant(value);
	}
}

public class GrantTokens : IGrant {
	public TokenType type;
	public int value;

	public string Describe() {
		string name = TokenUtil.GetTokenLoc(type);
		return Loc.Get("grants.tokens", "name", name, "value", value.ToString());
	}

	public void Perform() {
		ctx.sim.player.IncrementTokens(type, value);
	}
}

public class GrantForceQuestStart : IGrant {
	public string questid;

	public string Describe() {
		// Returning null keeps this grant out of the text that Grants.Describe builds.
		return null;
	}

	public void Perform() {
		ctx.quest.StartQuest(questid, false);
	}
}

public class Grants : List<IGrant> {
	public void Perform() {
		foreach(var entry in this) {
			entry.Perform();
		}
	}
	public void Describe(System.Text.StringBuilder sb) {
		foreach(var entry in this) {
			string s = entry.Describe();
			// Entries with null or empty text are skipped, so silent grants add no blank lines.
			if(!string.IsNullOrEmpty(s)) { sb.AppendLine(s); }
		}
	}
}
} // end ns
