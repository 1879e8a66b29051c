// Stand-in for the Unity engine: Social, the platform's sign-in and achievements. There is no platform
// here: the local user stays signed out, sign-in and reports fail, and no achievement is loaded.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }

        public static void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }

        public static void ShowAchievementsUI() { }

        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public string id { get { return "0"; } }
            public string userName { get { return ""; } }
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        }
    }
}
