// Stand-in for the Play Games / Android platform: a result that a Google Play services call will
// deliver. Signed out, so no result ever arrives.
namespace Com.Google.Android.Gms.Common.Api
{
	public class PendingResult<R>
	{
	}
}
