// Stand-in for a rewarded-video ad network SDK (namespace AdsNetwork): after Initialize a video is
// ready; Show plays it for a short simulated time (no real wait, frames only) and then reports that
// it was watched to the end. No ad server is reached.
using System;
using SdkStandIns;
using UnityEngine;

namespace AdsNetwork
{
    public static class RewardedVideo
    {
        /// <summary>Simulated length of one video, in seconds of game time.</summary>
        public const float VideoSeconds = 0.5f;

        private static bool hooked;
        private static bool showing;

        public static bool IsInitialized { get; private set; }

        /// <summary>Raised when a video starts playing.</summary>
        public static event Action OnOpened;

        /// <summary>Raised when a video ends: true if it was watched to the end (reward earned).</summary>
        public static event Action<bool> OnFinished;

        public static void Initialize(string appKey)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.OnReset += () =>
                {
                    IsInitialized = false;
                    showing = false;
                };
            }
            IsInitialized = true;
            Debug.Log("[Ads stand-in] initialized");
        }

        /// <summary>A video can be shown: the network is initialised and no video is playing.</summary>
        public static bool IsReady()
        {
            return IsInitialized && !showing;
        }

        /// <summary>
        /// Plays a video. When ready, it finishes after VideoSeconds of simulated time and calls
        /// onFinished(true); when not ready, onFinished(false) comes on the next frame.
        /// </summary>
        public static void Show(Action<bool> onFinished)
        {
            if (!IsReady())
            {
                Debug.Log("[Ads stand-in] no video ready");
                Later.NextFrame(() => onFinished?.Invoke(false));
                return;
            }

            showing = true;
            Debug.Log("[Ads stand-in] video started");
            OnOpened?.Invoke();
            Later.Seconds(VideoSeconds, () =>
            {
                showing = false;
                Debug.Log("[Ads stand-in] video watched to the end");
                OnFinished?.Invoke(true);
                onFinished?.Invoke(true);
            });
        }
    }
}
