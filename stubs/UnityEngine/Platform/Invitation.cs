// Stand-in for the Play Games / Android platform: an invitation to a match. Signed out, so none arrive.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}
}
