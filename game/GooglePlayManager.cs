using System;
using Core;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Server;
using UnityEngine;

/// <summary>
/// Google Play Games sign-in and the game-server session that follows it. The server account is a
/// login and password made on the first start and kept in PlayerPrefs; the Google id goes with
/// it when the player is signed in. A failed sign-in still connects, without a Google id.
/// </summary>
public class GooglePlayManager : Singleton<GooglePlayManager>
{
    private const string LOGIN_PREFS_KEY = "ServerLogin";
    private const string PASSWORD_PREFS_KEY = "ServerPassword";

    private bool isInited;

    private bool isSigningIn;

    private Action<bool> signInCallbacks;

    /// <summary>
    /// True once the player is signed in to Google Play Games.
    /// </summary>
    public bool IsAuth { get; private set; }

    /// <summary>
    /// Makes Google Play Games the social platform (once), so Social.localUser is its player;
    /// `callback` runs when that is done.
    /// </summary>
    public void Init(Action callback)
    {
        if (!isInited)
        {
            PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
            PlayGamesPlatform.Activate();
            isInited = true;
        }

        callback?.Invoke();
    }

    /// <summary>
    /// Signs in, then opens the server session with the saved account.
    /// </summary>
    public void Connect()
    {
        SignIn(success =>
        {
            string login;
            string password;
            GetAccount(out login, out password);

            Singleton<NewServerManager>.Instance.Connect(login, password, GetGoogleId(), () =>
            {
                if (Singleton<NewServerManager>.Instance.Status != ServerManagerStatus.Connected)
                {
                    Debug.LogError("Server connection failed");
                }
            });
        });
    }

    /// <summary>
    /// Links the Google Play account to the player's server profile, signing in first when
    /// needed. Nothing is linked when the sign-in fails. The link does not overwrite (rewrite 0).
    /// </summary>
    public void Link()
    {
        if (IsAuth)
        {
            Singleton<NewServerManager>.Instance.LinkGP(0, GetGoogleId());
            return;
        }

        SignIn(success =>
        {
            if (success)
            {
                Singleton<NewServerManager>.Instance.LinkGP(0, GetGoogleId());
            }
        });
    }

    /// <summary>
    /// One sign-in at a time; callers that come while it runs get the same result.
    /// </summary>
    private void SignIn(Action<bool> callback)
    {
        if (!isInited)
        {
            Debug.LogError("GooglePlayManager is used before Init");
        }

        signInCallbacks += callback;
        if (isSigningIn)
        {
            return;
        }

        isSigningIn = true;
        Social.localUser.Authenticate(success =>
        {
            IsAuth = success;
            isSigningIn = false;
            Debug.Log("Google Play sign-in: " + (success ? "signed in" : "failed"));

            Action<bool> callbacks = signInCallbacks;
            signInCallbacks = null;
            callbacks?.Invoke(success);
        });
    }

    private string GetGoogleId()
    {
        return IsAuth ? Social.localUser.id : string.Empty;
    }

    /// <summary>
    /// The account of this device; made and saved on the first call.
    /// </summary>
    private static void GetAccount(out string login, out string password)
    {
        login = PlayerPrefs.GetString(LOGIN_PREFS_KEY);
        password = PlayerPrefs.GetString(PASSWORD_PREFS_KEY);

        if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
        {
            login = "player_" + Guid.NewGuid().ToString("N");
            password = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(LOGIN_PREFS_KEY, login);
            PlayerPrefs.SetString(PASSWORD_PREFS_KEY, password);
            PlayerPrefs.Save();
        }
    }
}
