using System.Collections.Generic;

namespace Game.Session.Quests {

	// Data of the quest that is active right now, before completion
	public class QuestActiveRecord {

		// Quest id
		public string id;
		
		// When the quest was activated
		public float started;
		
		// List of cloned goal instance ids
		public List<string> goalids = new List<string>();

		public QuestActiveRecord() {

		}

		public QuestActiveRecord(string id, float started) {
			this.id = id;
			this.started = started;
		}

	}

	// Data of the quest that was sucessfuly completed
	public class QuestCompletedRecord {

		// id of the quest
		public string id;
		
		// When the mission was started
		public float started;
		
		// When the mission was completed
		public float finished;
		
		// Indicates if the quest was failed or completed
		// This is useful when OR goals are implemented
		public bool successful;

		public QuestCompletedRecord() {
			
		}

		public QuestCompletedRecord(QuestActiveRecord source, float finished, bool successful) {
			this.id = source.id;
			this.started = source.started;
			this.finished = finished;
			this.successful = successful;
		}
	}

	// Collections of data about quests active for a certain faciltiy and scenario
	// Note that the data included in this class is loaded and unloaded with each scenario
	public class QuestData {

		// List of all currently active quests and their tracking
		public Dictionary<string, QuestActiveRecord> active = new Dictionary<string, QuestActiveRecord>();

		// List of all quests that were completed
		public Dictionary<string, QuestCompletedRecord> completed = new Dictionary<string, QuestCompletedRecord>();

		public QuestData() {

		}

	}

}
