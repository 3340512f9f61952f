// Stand-in for the AppsFlyer attribution SDK for Unity (global AppsFlyer class): keeps the keys it is
// given; when started it reports, on the next frame, an organic install's conversion data to the
// named callback object (as the SDK does through SendMessage). Nothing is sent anywhere.
using SdkStandIns;
using UnityEngine;

public static class AppsFlyer
{
    /// <summary>What the stand-in reports: no campaign brought this install.</summary>
    public const string OrganicConversionData = "{\"af_status\":\"Organic\",\"af_message\":\"organic install\",\"is_first_launch\":true}";

    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }
    public static bool IsDebug { get; private set; }
    public static bool IsStarted { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setAppID(string appId)
    {
        AppId = appId;
    }

    public static void setIsDebug(bool isDebug)
    {
        IsDebug = isDebug;
    }

    /// <summary>Starts tracking; callbackObject names the GameObject that gets the SDK's callbacks.</summary>
    public static void init(string devKey, string callbackObject)
    {
        DevKey = devKey;
        IsStarted = true;
        Debug.Log("[AppsFlyer] started (callbacks to " + callbackObject + ")");
        Later.NextFrame(() =>
        {
            GameObject target = string.IsNullOrEmpty(callbackObject) ? null : GameObject.Find(callbackObject);
            if (target != null)
                target.SendMessage("didReceiveConversionData", OrganicConversionData, SendMessageOptions.DontRequireReceiver);
        });
    }
}
