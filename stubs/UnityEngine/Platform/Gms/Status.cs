// Stand-in for the Play Games / Android platform: the status of a Google Play services call.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}
}
