// Stand-in for the Play Games / Android platform: the player stats of Google Play services.
namespace Com.Google.Android.Gms.Games.Stats
{
	public class PlayerStats
	{
	}
}
