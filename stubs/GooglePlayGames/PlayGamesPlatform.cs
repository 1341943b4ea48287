// Stand-in for Google Play Games for Unity (GooglePlayGames, GooglePlayGames.BasicApi): sign-in succeeds; scores, achievement progress and the UIs shown are recorded in PlayGamesStandIn.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();
        public InvitationReceivedDelegate InvitationDelegate { get; private set; }

        public class Builder
        {
            InvitationReceivedDelegate invitationDelegate;
            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate) { this.invitationDelegate = invitationDelegate; return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { InvitationDelegate = invitationDelegate }; }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesUserProfile : IUserProfile
    {
        public string userName { get; internal set; }
        public string id { get; internal set; }
    }

    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        readonly PlayGamesPlatform platform;
        /// <summary>
        /// Name and id are fixed PlayGamesStandIn constants here, set even before sign-in, not
        /// those of a signed-in account as in the plugin.
        /// </summary>
        internal PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; userName = PlayGamesStandIn.LocalUserName; id = PlayGamesStandIn.LocalUserId; }
        public bool authenticated { get { return platform.IsAuthenticated(); } }
        public void Authenticate(Action<bool> callback) { platform.Authenticate(callback, false); }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        internal static PlayGamesClientConfiguration configuration = PlayGamesClientConfiguration.DefaultConfiguration;
        internal bool signedIn;
        readonly PlayGamesLocalUser user;

        PlayGamesPlatform() { user = new PlayGamesLocalUser(this); }

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { PlayGamesPlatform.configuration = configuration; }
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        public ILocalUser localUser { get { return user; } }
        public IRealTimeMultiplayerClient RealTime { get { return RealTimeStandIn.Client; } }

        /// <summary>
        /// Unlike the plugin, which runs a sign-in flow and may report failure later, this stub
        /// signs in at once and always passes true to the callback, silent or not.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent = false)
        {
            PlayGamesStandIn.Calls.Add(silent ? "Authenticate silent" : "Authenticate");
            signedIn = true;
            callback?.Invoke(true);
        }
        public bool IsAuthenticated() { return signedIn; }
        public void SignOut() { PlayGamesStandIn.Calls.Add("SignOut"); signedIn = false; }

        /// <summary>
        /// Scores are only appended to PlayGamesStandIn.Scores and the callback runs synchronously,
        /// with no network call as in the plugin.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!signedIn) { Debug.LogError("ReportScore can only be called after authentication."); callback?.Invoke(false); return; }
            PlayGamesStandIn.Scores.Add(new PlayGamesStandIn.ScoreReport { Board = board, Score = score });
            callback?.Invoke(true);
        }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!signedIn) { Debug.LogError("ReportProgress can only be called after authentication."); callback?.Invoke(false); return; }
            PlayGamesStandIn.Progress.Add(new PlayGamesStandIn.ProgressReport { Achievement = achievementID, Progress = progress });
            callback?.Invoke(true);
        }
        public void ShowLeaderboardUI() { if (signedIn) PlayGamesStandIn.UIsShown.Add("leaderboard"); else Debug.LogError("ShowLeaderboardUI can only be called after authentication."); }
        public void ShowAchievementsUI() { if (signedIn) PlayGamesStandIn.UIsShown.Add("achievements"); else Debug.LogError("ShowAchievementsUI can only be called after authentication."); }
    }

    // Test hooks and records of the stand-in (not part of the SDK).
    public static class PlayGamesStandIn
    {
        public class ScoreReport { public string Board; public long Score; }
        public class ProgressReport { public string Achievement; public double Progress; }
        public const string LocalUserName = "Local Player", LocalUserId = "g_local_player";
        public static readonly List<ScoreReport> Scores = new List<ScoreReport>();
        public static readonly List<ProgressReport> Progress = new List<ProgressReport>();
        public static readonly List<string> UIsShown = new List<string>();
        public static readonly List<string> Calls = new List<string>();

        public static void Reset()
        {
            PlayGamesPlatform.Instance.signedIn = false;
            PlayGamesPlatform.configuration = PlayGamesClientConfiguration.DefaultConfiguration;
            Scores.Clear(); Progress.Clear(); UIsShown.Clear(); Calls.Clear();
            RealTimeStandIn.Reset();
        }
    }
}
