// Stand-in for the Play Games / Android platform: the result of loading player stats.
namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
