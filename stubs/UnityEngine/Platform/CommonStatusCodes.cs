// Stand-in for the Play Games / Android platform: the status codes of Play Games calls.
namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
		SuccessCacheStale = -1,
		Success = 0,
		ServiceMissing = 1,
		ServiceVersionUpdateRequired = 2,
		ServiceDisabled = 3,
		SignInRequired = 4,
		InvalidAccount = 5,
		ResolutionRequired = 6,
		NetworkError = 7,
		InternalError = 8,
		DeveloperError = 10,
		Error = 13,
		Interrupted = 14,
		Timeout = 15,
		Canceled = 16,
		ApiNotConnected = 17
	}
}
