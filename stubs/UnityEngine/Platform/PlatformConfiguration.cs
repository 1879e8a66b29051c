// Stand-in for the Play Games / Android platform: the native platform configuration made from a
// client configuration.
namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration
	{
	}
}
