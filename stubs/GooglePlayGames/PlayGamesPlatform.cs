// Stand-in for the Google Play Games plugin for Unity (GooglePlayGames, GooglePlayGames.BasicApi):
// the client configuration builder and PlayGamesPlatform, a Unity social platform whose local
// player signs in at once with a fixed local id and name. Activate makes it Social.Active, so
// Social.localUser reports that player. No Google service is reached.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The builder's flags end up in a static configuration on PlayGamesPlatform, which only
    /// GetIdToken and GetServerAuthCode read. The first use of Instance hooks Engine.OnReset once,
    /// and each reset drops the instance, signs out, restores DeclinesSignIn from the environment
    /// and puts back DefaultConfiguration. Unlike the plugin, sign-in never shows any UI and the
    /// silent flag changes nothing. Achievements, scores and the achievement and leaderboard
    /// screens only write a log line. The player's avatar and friends are never loaded.
    /// </summary>
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public bool EnableSavedGames { get; private set; }
        public bool IsRequestingEmail { get; private set; }
        public bool IsRequestingAuthCode { get; private set; }
        public bool IsForcingRefresh { get; private set; }
        public bool IsRequestingIdToken { get; private set; }
        public bool IsHidingPopups { get; private set; }
        public string AccountName { get; private set; }
        public string[] Scopes { get; private set; }

        public class Builder
        {
            private bool enableSaveGames;
            private bool requestEmail;
            private bool requestAuthCode;
            private bool forceRefresh;
            private bool requestIdToken;
            private bool hidePopups;
            private string accountName;
            private readonly List<string> scopes = new List<string>();

            public Builder EnableSavedGames()
            {
                enableSaveGames = true;
                return this;
            }

            public Builder RequestEmail()
            {
                requestEmail = true;
                return this;
            }

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                requestAuthCode = true;
                this.forceRefresh = forceRefresh;
                return this;
            }

            public Builder RequestIdToken()
            {
                requestIdToken = true;
                return this;
            }

            public Builder SetAccountName(string accountName)
            {
                this.accountName = accountName;
                return this;
            }

            public Builder AddOauthScope(string scope)
            {
                scopes.Add(scope);
                return this;
            }

            public Builder EnableHidePopups()
            {
                hidePopups = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration
                {
                    EnableSavedGames = enableSaveGames,
                    IsRequestingEmail = requestEmail,
                    IsRequestingAuthCode = requestAuthCode,
                    IsForcingRefresh = forceRefresh,
                    IsRequestingIdToken = requestIdToken,
                    IsHidingPopups = hidePopups,
                    AccountName = accountName,
                    Scopes = scopes.ToArray()
                };
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>A multiplayer invitation; the stand-in never receives one.</summary>
    public class Invitation
    {
        public string InvitationId { get; internal set; }
    }

    /// <summary>A turn-based match; the stand-in never receives one.</summary>
    public class TurnBasedMatch
    {
        public string MatchId { get; internal set; }
    }
}

namespace GooglePlayGames
{
    /// <summary>The Play Games player of this device.</summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        /// <summary>The player's name once signed in, empty before.</summary>
        public string userName
        {
            get { return authenticated ? PlayGamesPlatform.LocalPlayerName : string.Empty; }
        }

        /// <summary>The player's Play Games id once signed in, "0" before.</summary>
        public string id
        {
            get { return authenticated ? PlayGamesPlatform.LocalPlayerId : "0"; }
        }

        public bool isFriend
        {
            get { return false; }
        }

        public UserState state
        {
            get { return UserState.Online; }
        }

        /// <summary>
        /// Always null here; the plugin loads the player's avatar image.
        /// </summary>
        public Texture2D image
        {
            get { return null; }
        }

        public bool authenticated
        {
            get { return platform.IsAuthenticated(); }
        }

        public bool underage
        {
            get { return false; }
        }

        /// <summary>
        /// Always empty here, and LoadFriends below only reports the sign-in state without loading
        /// anyone, where the plugin fetches the player's friends.
        /// </summary>
        public IUserProfile[] friends
        {
            get { return new IUserProfile[0]; }
        }

        public void Authenticate(Action<bool> callback)
        {
            platform.Authenticate(callback);
        }

        public void Authenticate(Action<bool, string> callback)
        {
            platform.Authenticate(callback);
        }

        public void LoadFriends(Action<bool> callback)
        {
            callback?.Invoke(authenticated);
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>The id and name the local player signs in with.</summary>
        public const string LocalPlayerId = "g-local-player-1";
        public const string LocalPlayerName = "Player";

        /// <summary>
        /// While true the player declines the sign-in, so it fails. Starts from the environment variable
        /// GAME_SIGN_IN=declined; a test may change it, a reset restores it.
        /// </summary>
        public static bool DeclinesSignIn = EnvironmentDeclines();

        private static bool EnvironmentDeclines() => string.Equals(Environment.GetEnvironmentVariable("GAME_SIGN_IN"), "declined", StringComparison.OrdinalIgnoreCase);

        private static PlayGamesPlatform instance;
        private static PlayGamesClientConfiguration configuration = PlayGamesClientConfiguration.DefaultConfiguration;
        private static bool hooked;

        private readonly PlayGamesLocalUser user;
        private bool signedIn;

        private PlayGamesPlatform()
        {
            user = new PlayGamesLocalUser(this);
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                    if (!hooked)
                    {
                        hooked = true;
                        Engine.OnReset += () =>
                        {
                            // A fresh start: nobody signed in, and Social falls back to the engine's own platform.
                            if (instance != null)
                                instance.signedIn = false;
                            if (Social.Active is PlayGamesPlatform)
                                Social.Active = null;
                            instance = null;
                            DeclinesSignIn = EnvironmentDeclines();
                            configuration = PlayGamesClientConfiguration.DefaultConfiguration;
                        };
                    }
                }
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
        }

        /// <summary>Makes Play Games the active social platform (Social.Active, so Social.localUser is its player).</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Log("activated");
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>Signs the local player in, at once; the callback gets true.</summary>
        public void Authenticate(Action<bool> callback)
        {
            Authenticate(callback, false);
        }

        /// <summary>
        /// The silent flag is ignored: an interactive and a silent sign-in behave the same way
        /// here.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            Authenticate((success, message) => callback?.Invoke(success), silent);
        }

        public void Authenticate(Action<bool, string> callback)
        {
            Authenticate(callback, false);
        }

        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            if (DeclinesSignIn)
            {
                Log("sign-in declined");
                callback?.Invoke(false, "declined");
                return;
            }
            signedIn = true;
            Log("signed in as " + LocalPlayerName + " (" + LocalPlayerId + ")");
            callback?.Invoke(true, null);
        }

        public void Authenticate(ILocalUser unused, Action<bool> callback)
        {
            Authenticate(callback);
        }

        public void Authenticate(ILocalUser unused, Action<bool, string> callback)
        {
            Authenticate(callback);
        }

        public bool IsAuthenticated()
        {
            return signedIn;
        }

        public void SignOut()
        {
            signedIn = false;
            Log("signed out");
        }

        public string GetUserId()
        {
            return user.id;
        }

        public string GetUserDisplayName()
        {
            return user.userName;
        }

        /// <summary>
        /// Always null here; the plugin gives the signed-in player's avatar address.
        /// </summary>
        public string GetUserImageUrl()
        {
            return null;
        }

        /// <summary>An id token only when the configuration asked for one and the player is signed in.</summary>
        public string GetIdToken()
        {
            // The token here is fixed text built from LocalPlayerId, not a JWT as a real ID token
            // is, so nothing can verify it.
            return signedIn && configuration.IsRequestingIdToken ? "stand-in-id-token-" + LocalPlayerId : null;
        }

        public string GetServerAuthCode()
        {
            return signedIn && configuration.IsRequestingAuthCode ? "stand-in-auth-code-" + LocalPlayerId : null;
        }

        /// <summary>
        /// Only logs here: nothing is recorded, and the callback gets the sign-in state rather than
        /// the service's answer.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Log("achievement " + achievementID + " " + progress);
            callback?.Invoke(signedIn);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Log("score " + score + " on " + board);
            callback?.Invoke(signedIn);
        }

        /// <summary>
        /// Only logs here; no achievements screen is shown.
        /// </summary>
        public void ShowAchievementsUI()
        {
            Log("achievements UI");
        }

        public void ShowLeaderboardUI()
        {
            Log("leaderboard UI");
        }

        private static void Log(string line)
        {
            Debug.Log("[Play Games stand-in] " + line);
        }
    }
}
