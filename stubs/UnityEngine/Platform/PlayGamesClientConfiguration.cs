// Stand-in for the Play Games / Android platform: the client configuration of Play Games.
namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
	}
}
