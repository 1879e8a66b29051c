/*
 * Logs the player's milestones (install, levels, tutorials, achievements) as analytics events.
 * There is no analytics backend: each event is written to the log as "[stats] name key=value".
 * waitingForPolicy is set by the main menu while it holds back the install event until the
 * privacy policy is accepted.
 */
using System.Text;

namespace Game.Services
{
	public class StatsService : MideTra.Services.IService
	{
		public bool waitingForPolicy;

		public void Initialize()
		{
			waitingForPolicy = false;
		}

		public void Release()
		{
		}

		private void LogEvent(string name, params object[] keyvalues)
		{
			var sb = new StringBuilder("[stats] ").Append(name);
			for (int i = 0; i + 1 < keyvalues.Length; i += 2)
			{
				sb.Append(' ').Append(keyvalues[i]).Append('=').Append(keyvalues[i + 1]);
			}
			Logger.Log(sb.ToString());
		}

		public void LogInstall()
		{
			LogEvent("install", "version", Game.settings.GetVersionAndBuildString());
		}

		public void LogLevelStart(string levelid)
		{
			LogEvent("level_start", "level", levelid);
		}

		public void LogLevelStart(string levelid, string key, object value)
		{
			LogEvent("level_start", "level", levelid, key, value);
		}

		public void LogLevelEnd(string levelid)
		{
			LogEvent("level_end", "level", levelid);
		}

		public void LogTutorialStart(string id)
		{
			LogEvent("tutorial_start", "tutorial", id);
		}

		public void LogTutorialStep(string id, int step)
		{
			LogEvent("tutorial_step", "tutorial", id, "step", step);
		}

		public void LogTutorialEnd(string id)
		{
			LogEvent("tutorial_end", "tutorial", id);
		}

		public void LogAchievement(string id)
		{
			LogEvent("achievement", "id", id);
		}
	}
}
