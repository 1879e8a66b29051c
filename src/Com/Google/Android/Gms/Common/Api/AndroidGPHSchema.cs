/*
 * Declares C# interfaces that match the Google Play services result-callback and player-stats
 * types. A stats load returns a pending result, and a result exposes a status and player stats.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Common.Api
{
    /**
    * A Result is the container for a response made to a PendingResult.
    */
    public interface Result
    {
        Status getStatus();
    }

    /// <summary>
    /// The constraint accepts only types that implement Result, so every value passed to onResult
    /// exposes getStatus.
    /// </summary>
    public interface ResultCallback<R> where R : Result
    {
        void onResult(R arg_Result_1);
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats
    {
        PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(/* GoogleApiClient */ GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);

    }

    /** Stats object containing information about the players stats based on past experiences. */
    public interface Stats_LoadPlayerStatsResult : Result
    {
        PlayerStats getPlayerStats();
    }
}
