// Stand-in for the Play Games / Android platform: the token client of the Play Games client. Signed out,
// so no tokens are ever fetched.
namespace GooglePlayGames
{
	public interface TokenClient
	{
	}
}
