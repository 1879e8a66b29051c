// Stand-in for the Play Games / Android platform: an in-game event of Play Games.
namespace GooglePlayGames.BasicApi.Events
{
	public interface IEvent
	{
	}
}
