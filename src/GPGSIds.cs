using Com.Google.Android.Gms.Common.Api;
using Com.Google.Android.Gms.Games.Stats;
using UnityEngine;

#if UNITY_ANDROID
public static class GPGSIds
{
    public const string achievement_artfully_done = "ACHIEVEMENT_ID_PLACEHOLDER";

}
#endif
