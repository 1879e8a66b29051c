// Stand-in for the Play Games / Android platform: a turn-based match. Signed out, so there are none.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class TurnBasedMatch
	{
	}
}
