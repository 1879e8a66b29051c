/*
 * Satisfied once the player has completed the tutorial with this id (player progress, gameplay.sion).
 */
using Game.Session.Entities;
using Game.Services;

namespace Game.Systems.Requirements {

public class TutorialCompletedRequirement : BaseGameStateRequirement {
	public string id;

	public override bool IsSatisfied(Entity caller) {
		return serv.saveload.player.progress.tutorials.ContainsKey(id);
	}

	public override RequirementExplanation Explain() {
		return Loc.Get("tutorials.locked");
	}
}
}
