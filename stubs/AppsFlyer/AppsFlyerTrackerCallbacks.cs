// Stand-in for the AppsFlyer SDK's AppsFlyerTrackerCallbacks component (global namespace): the object
// the SDK reports install conversion data and app-open attribution to. The conversion data it gets
// (JSON) is kept in the static `data`, which the game reads for its referrer; each report is printed.
using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>An install's conversion data as the SDK reports it; af_status is "Organic" or "Non-organic".</summary>
public class AppsFlyerConversionData
{
    public string af_status;
    public string af_message;
    public string media_source;
    public string campaign;
    public string af_sub1;
    public string af_sub2;
    public string af_sub3;
    public string af_sub4;
    public string af_sub5;
    public bool is_first_launch;
}

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
    /// <summary>The last conversion data received; null until the SDK has reported it.</summary>
    public static AppsFlyerConversionData data;

    static AppsFlyerTrackerCallbacks()
    {
        Engine.OnReset += () => data = null;
    }

    public void didReceiveConversionData(string conversionData)
    {
        Debug.Log("[AppsFlyer] conversion data: " + conversionData);
        try
        {
            data = JsonConvert.DeserializeObject<AppsFlyerConversionData>(conversionData);
        }
        catch (JsonException e)
        {
            Debug.LogWarning("[AppsFlyer] unreadable conversion data: " + e.Message);
        }
    }

    public void didReceiveConversionDataWithError(string error)
    {
        Debug.Log("[AppsFlyer] conversion data error: " + error);
    }

    public void onAppOpenAttribution(string attributionData)
    {
        Debug.Log("[AppsFlyer] app open attribution: " + attributionData);
    }

    public void onAppOpenAttributionFailure(string error)
    {
        Debug.Log("[AppsFlyer] app open attribution error: " + error);
    }
}
