using System.Linq;
using static Logger;
using UnityEngine;

using Game.Session.Quests;
using Game.Systems.Events;

namespace Game.Session.Quests {

	// Goal is completed when the player has completed the target quest
	// This is useful for story lines
	public class GoalHaveCompletedQuest : BaseGoal {

		// Target quest id, to condition the goal to
		public string questid;

		public GoalHaveCompletedQuest() {
			
		}

		public override void OnAdded() {
			Game.ctx.quest.onQuestComplete.Add(OnQuestComplete);
			RecheckQuest(true); // incase the quest already completed from a previous save
		}

		public override void OnRemoved() {
			Game.ctx.quest.onQuestComplete.Remove(OnQuestComplete);
		}

		// core ............................

		private void OnQuestComplete(QuestCompletedRecord rec) {
			RecheckQuest(false);
		}

		private void RecheckQuest(bool startup) {
			bool value = Game.ctx.quest.IsQuestCompleted(questid);
			RegisterProgress(value ? 1 : 0, startup);
		}

	}

}
