// Stand-in for the Play Games / Android platform: the Google Play services client. Signed out, so
// it is never connected.
namespace Com.Google.Android.Gms.Common.Api
{
	public class GoogleApiClient
	{
	}
}
