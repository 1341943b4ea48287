// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): calls go to the active platform; until one is activated (PlayGamesPlatform.Activate) a local platform whose sign-in succeeds.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    // Members have bodies so that a platform implementing only some of them (the game's LorvoroLeaderBoard implements none) still builds.
    public interface ISocialPlatform
    {
        ILocalUser localUser { get { return null; } }
        /// <summary>
        /// In Unity's ISocialPlatform this member and the others have no body, so every platform
        /// supplies its own; in this stub a platform that leaves it out reports failure to the
        /// callback.
        /// </summary>
        void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
        void ShowLeaderboardUI() { }
        void ShowAchievementsUI() { }
    }

    class LocalPlatform : ISocialPlatform
    {
        class User : ILocalUser
        {
            public string userName { get { return "Local User"; } }
            public string id { get { return "0"; } }
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
        }
        readonly User user = new User();
        public ILocalUser localUser { get { return user; } }
        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(user.authenticated); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(user.authenticated); }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter { internal static class Marker { } }

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active;
        public static ISocialPlatform Active { get { return active ?? (active = new LocalPlatform()); } set { active = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}
