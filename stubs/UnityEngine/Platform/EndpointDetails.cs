// Stand-in for the Play Games / Android platform: a nearby endpoint. Signed out, so none are found.
namespace GooglePlayGames.BasicApi.Nearby
{
	public struct EndpointDetails
	{
	}
}
