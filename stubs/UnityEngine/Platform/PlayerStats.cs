// Stand-in for the Play Games / Android platform: the player statistics of Play Games. Signed
// out, so none are ever loaded.
namespace GooglePlayGames.BasicApi
{
	public class PlayerStats
	{
	}
}
