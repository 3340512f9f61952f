// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init succeeds at once,
// ActivateApp prints a line, and FB.Mobile.FetchDeferredAppLinkData answers that there is no
// deferred app link. Nothing is sent anywhere.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// IsLoggedIn is always false here, where the SDK reports whether an access token is held. A
    /// reset through Engine.OnReset, hooked only on the first Init, clears IsInitialized, so
    /// ActivateApp throws again until Init runs once more.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
        string TargetUrl { get; }
        string Ref { get; }
        IDictionary<string, object> Extras { get; }
    }

    internal sealed class AppLinkResult : IAppLinkResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public string Url { get; set; }
        public string TargetUrl { get; set; }
        public string Ref { get; set; }
        public IDictionary<string, object> Extras { get; set; } = new Dictionary<string, object>();
    }

    public static class FB
    {
        private static bool hooked;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        /// <summary>Initialises the SDK at once: IsInitialized becomes true, then the callback runs.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.OnReset += () => IsInitialized = false;
            }
            IsInitialized = true;
            Debug.Log("[Facebook stand-in] initialized");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            if (!IsInitialized)
                throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
            Debug.Log("[Facebook stand-in] app activated");
        }

        public static class Mobile
        {
            /// <summary>Answers at once that the install came with no deferred app link.</summary>
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                if (callback == null)
                    return;
                callback(new AppLinkResult
                {
                    RawResult = "{}",
                    Url = string.Empty,
                    TargetUrl = string.Empty,
                    Ref = string.Empty
                });
            }
        }
    }
}
