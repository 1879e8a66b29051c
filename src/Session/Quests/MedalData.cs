/*
 * Medal state is kept in two dictionaries, one for active records and one for completed records.
 * Both are keyed by string and start empty.
 */
using System.Collections.Generic;

namespace Game.Session.Quests
{
	public class MedalData
	{
		public Dictionary<string,MedalActiveRecord> active = new Dictionary<string, MedalActiveRecord>();
		public Dictionary<string,MedalCompletedRecord> completed = new Dictionary<string, MedalCompletedRecord>();
	}
}
