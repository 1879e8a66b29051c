/*
 * The game's side of the platform's social API (UnityEngine.Social): signs the player in, keeps
 * which achievements the platform reports as unlocked, unlocks achievements (by their id in the
 * settings) and opens the platform's achievements screen. While signed out, nothing is unlocked,
 * the login button shows and the achievements button does not.
 */
using System.Collections.Generic;
using Game.Services.Settings;
using UnityEngine;

namespace Game.Services.Platform
{
    public class PlatformHandler
    {
        private PlatformService _service;
        private HashSet<string> _unlocked = new HashSet<string>();

        public PlatformHandler(PlatformService service)
        {
            _service = service;
        }

        public bool IsSignedIn
        {
            get { return Social.localUser != null && Social.localUser.authenticated; }
        }

        public void Initialize()
        {
            SignIn(true);
        }

        public void Release()
        {
            _service = null;
            _unlocked.Clear();
        }

        private void SignIn(bool silent)
        {
            Social.localUser.Authenticate(success =>
            {
                Logger.Log("Platform sign-in " + (success ? "succeeded" : "failed"));
                if (success)
                {
                    LoadAchievements();
                }
                if (_service != null)
                {
                    _service.OnHandlerActivation.Invoke(success, silent);
                }
            });
        }

        private void LoadAchievements()
        {
            Social.LoadAchievements(achievements =>
            {
                if (achievements == null)
                {
                    return;
                }
                foreach (var a in achievements)
                {
                    if (a.completed)
                    {
                        _unlocked.Add(a.id);
                    }
                }
            });
        }

        public void ManualSignIn()
        {
            SignIn(false);
        }

        public bool ShouldShowLoginButton()
        {
            return !IsSignedIn;
        }

        public bool ShouldShowAchievementsButton()
        {
            return IsSignedIn;
        }

        public void ShowAchievementsUI()
        {
            if (IsSignedIn)
            {
                Social.ShowAchievementsUI();
            }
        }

        /// <summary>
        /// Whether the platform reports the achievement as unlocked.
        /// </summary>
        public bool GetAchievement(AchievementDefinition def)
        {
            return _unlocked.Contains(def.id);
        }

        public void SetAchievement(AchievementDefinition def)
        {
            if (!IsSignedIn)
            {
                return;
            }
            Social.ReportProgress(def.id, 100.0, success =>
            {
                if (success)
                {
                    _unlocked.Add(def.id);
                }
                else
                {
                    Logger.Warning("Failed to report achievement " + def.id);
                }
            });
        }
    }
}
