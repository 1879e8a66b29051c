using Com.Google.Android.Gms.Common.Api;
using Com.Google.Android.Gms.Games.Achievement;
using Com.Google.Android.Gms.Games.Stats;
using UnityEngine;
using UnityEngine.SocialPlatforms;

#if UNITY_ANDROID
public static class GPGSIds
{
    public const string achievement_artfully_done = "ACHIEVEMENT_ID_PLACEHOLDER";

}
#endif
