/*
 * Record of a finished medal: the vcid copied from its active record, plus the finished value the
 * caller passes in.
 */
namespace Game.Session.Quests
{
	public class MedalCompletedRecord
	{
		public string vcid;
		public float finished;

		public MedalCompletedRecord()
		{ }

		public MedalCompletedRecord(MedalActiveRecord source, float finished)
		{
			vcid = source.vcid;
			this.finished = finished;
		}
	}
}
