/*
 * Platform hooks for the Play Games client. It creates a token client, turns a client
 * configuration into a platform configuration, passes player stats with a status code to a
 * callback, and sets the gravity for popups.
 */
using System;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		TokenClient CreateTokenClient(bool reset);

		GooglePlayGames.Native.PInvoke.PlatformConfiguration
			CreatePlatformConfiguration(GooglePlayGames.BasicApi.PlayGamesClientConfiguration clientConfig);

		void GetPlayerStats(IntPtr apiClientPtr,
		                    System.Action<GooglePlayGames.BasicApi.CommonStatusCodes,
		                                  GooglePlayGames.BasicApi.PlayerStats> callback);

		void SetGravityForPopups(IntPtr apiClient, GooglePlayGames.BasicApi.Gravity gravity);
	}
}
