// Stand-in for Google Play Games plug-in for Unity (GooglePlayGames): no Google service; sign-in refuses unless a test allows it; not Google's code.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The Play Games social platform. Activate() makes it Social.Active. Authenticate answers false (signed out) unless a test
    /// set TestAllowSignIn; then the user is TestUserId/TestUserName/TestUserEmail and GetIdToken gives TestIdToken.
    /// Scores and achievement progress are accepted (callback true) and recorded in Reports.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        // ---- test switches (nothing in the game or its config sets them) ----
        public static bool TestAllowSignIn;
        public static string TestUserId = "g-tester-0001", TestUserName = "Tester", TestUserEmail = "tester@example.com", TestIdToken = "test-id-token";

        public static bool DebugLogEnabled;
        static PlayGamesPlatform s_Instance;
        public static PlayGamesPlatform Instance { get { return s_Instance ?? (s_Instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration)); } }
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { s_Instance = new PlayGamesPlatform(configuration); }
        public static PlayGamesPlatform Activate() { Social.Active = Instance; Log("Activated PlayGamesPlatform."); return Instance; }

        /// <summary>What was reported: "score:board=value" and "achievement:id=progress".</summary>
        public readonly List<string> Reports = new List<string>();
        public PlayGamesClientConfiguration Configuration { get; private set; }
        readonly PlayGamesLocalUser m_User;

        PlayGamesPlatform(PlayGamesClientConfiguration configuration) { Configuration = configuration; m_User = new PlayGamesLocalUser(this); }

        public ILocalUser localUser { get { return m_User; } }
        public bool IsAuthenticated() { return m_User.authenticated; }
        public void Authenticate(Action<bool> callback) { Authenticate(m_User, callback); }
        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            // No Google service is contacted: the result is only TestAllowSignIn, and the callback
            // runs at once, where the plug-in answers later.
            m_User.authenticated = TestAllowSignIn;
            Log("Authenticate: " + (m_User.authenticated ? "signed in" : "refused (no Google service)"));
            if (callback != null) callback(m_User.authenticated);
        }
        public void SignOut() { m_User.authenticated = false; }
        public string GetUserEmail() { return m_User.authenticated ? TestUserEmail : null; }
        public string GetUserId() { return m_User.authenticated ? TestUserId : "0"; }
        public void GetIdToken(Action<string> idTokenCallback) { if (idTokenCallback != null) idTokenCallback(m_User.authenticated ? TestIdToken : null); }

        /// <summary>
        /// Scores and progress are accepted with true even when signed out, unlike the plug-in,
        /// which answers false before sign-in.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback) { Reports.Add("score:" + board + "=" + score); if (callback != null) callback(true); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Reports.Add("achievement:" + achievementID + "=" + progress); if (callback != null) callback(true); }
        /// <summary>
        /// Both screens are empty here, while the plug-in opens Google's achievements and
        /// leaderboard screens.
        /// </summary>
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }

        static void Log(string msg) { if (DebugLogEnabled) Debug.Log(" *** [Play Games Plugin] " + msg); }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        readonly PlayGamesPlatform m_Platform;
        internal PlayGamesLocalUser(PlayGamesPlatform platform) { m_Platform = platform; }
        public void Authenticate(Action<bool> callback) { m_Platform.Authenticate(this, callback); }
        public bool authenticated { get; internal set; }
        public bool underage { get { return false; } }
        public string userName { get { return authenticated ? PlayGamesPlatform.TestUserName : ""; } }
        public string id { get { return authenticated ? PlayGamesPlatform.TestUserId : ""; } }
        public bool isFriend { get { return false; } }
        public UserState state { get { return authenticated ? UserState.Online : UserState.Offline; } }
        public Texture2D image { get { return null; } }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();
        public bool EnableSavedGames { get; private set; }
        public bool IsRequiringGooglePlus { get; private set; }
        PlayGamesClientConfiguration(Builder b) { EnableSavedGames = b.m_SavedGames; IsRequiringGooglePlus = b.m_GooglePlus; }

        public class Builder
        {
            internal bool m_SavedGames, m_GooglePlus;
            public Builder EnableSavedGames() { m_SavedGames = true; return this; }
            public Builder RequireGooglePlus() { m_GooglePlus = true; return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(this); }
        }
    }
}
