// Stand-in for the DevToDev analytics SDK (DevToDev): keeps the user id and app version it is given
// and prints each reported event as one line on the console. Nothing is sent anywhere.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace DevToDev
{
    /// <summary>Special tutorial step numbers; real steps are the game's own positive numbers.</summary>
    public static class TutorialState
    {
        public const int Start = -1;
        public const int Finish = -2;
        public const int Skipped = 0;
    }

    /// <summary>Named values sent with a custom event, in the order they were added.</summary>
    public class CustomEventParams
    {
        private readonly List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();

        public void AddParam(string key, int value)
        {
            Set(key, value);
        }

        public void AddParam(string key, long value)
        {
            Set(key, value);
        }

        public void AddParam(string key, double value)
        {
            Set(key, value);
        }

        public void AddParam(string key, string value)
        {
            Set(key, value);
        }

        /// <summary>The values added so far (a key added twice keeps its last value).</summary>
        public IDictionary<string, object> Values
        {
            get { return values.ToDictionary(p => p.Key, p => p.Value); }
        }

        private void Set(string key, object value)
        {
            int index = values.FindIndex(p => p.Key == key);
            var pair = new KeyValuePair<string, object>(key, value);
            if (index >= 0)
                values[index] = pair;
            else
                values.Add(pair);
        }

        public override string ToString()
        {
            return "{" + string.Join(", ", values.Select(p => p.Key + "=" + Format(p.Value))) + "}";
        }

        private static string Format(object value)
        {
            return value is double d ? d.ToString(CultureInfo.InvariantCulture) : (value?.ToString() ?? "");
        }
    }

    public static class Analytics
    {
        public static string UserId { get; set; }
        public static string ApplicationVersion { get; set; }
        public static bool IsInitialized { get; private set; }

        public static void Initialize(string appKey, string appSecret)
        {
            IsInitialized = true;
            Print("initialize user=" + UserId + " version=" + ApplicationVersion);
        }

        public static void CustomEvent(string eventName)
        {
            Print("event " + eventName);
        }

        public static void CustomEvent(string eventName, CustomEventParams eventParams)
        {
            Print("event " + eventName + " " + (eventParams != null ? eventParams.ToString() : "{}"));
        }

        /// <summary>A tutorial step: a positive step number, or TutorialState.Start / Finish / Skipped.</summary>
        public static void Tutorial(int step)
        {
            string name = step == TutorialState.Start ? "start" : step == TutorialState.Finish ? "finish" : step == TutorialState.Skipped ? "skipped" : step.ToString(CultureInfo.InvariantCulture);
            Print("tutorial " + name);
        }

        public static void RealPayment(string transactionId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
        {
            Print("payment " + inAppName + " " + inAppPrice.ToString(CultureInfo.InvariantCulture) + " " + inAppCurrencyISOCode + " transaction=" + transactionId);
        }

        private static void Print(string line)
        {
            Debug.Log("[DevToDev] " + line);
        }
    }
}
