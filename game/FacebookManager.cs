/*
 * Starts the Facebook SDK and turns a deferred app link into a query-style referrer string. InitFB
 * initializes the SDK once, or only calls ActivateApp if it is already initialized, and reports
 * the outcome through an optional callback. GetFacebookReferrer runs InitFB first and fetches link
 * data only after that succeeds. Resuming from pause activates again.
 */
using Core;
using Facebook.Unity;
using System;
using UnityEngine;

public class FacebookManager : Singleton<FacebookManager>
{
	public void Init()
	{
		InitFB();
	}

	private void Auth()
	{
	}

	public void GetFacebookReferrer(Action<string> callback)
	{
		InitFB(result =>
		{
			Debug.Log("fb initialise result: " + result);
			if (!result)
			{
				callback("");
				return;
			}
			Debug.Log("start fb deeplinking");
			FB.Mobile.FetchDeferredAppLinkData(appLink =>
			{
				Debug.Log("url: " + appLink.Url + "ref: " + appLink.Ref);
				Debug.Log("rawResult: " + appLink.RawResult + "targerUrl: " + appLink.TargetUrl);
				string url = appLink.Url;
				// Url is preferred and TargetUrl is the fallback; if both are empty, the callback
				// gets an empty string.
				if (string.IsNullOrEmpty(url))
					url = appLink.TargetUrl;

				if (string.IsNullOrEmpty(url))
				{
					callback?.Invoke("");
					return;
				}

				Debug.Log("facebook deeplink is: " + url);
				string[] segments = url.Split('/');
				string[] keys = new string[3] { "utm_campaign", "utm_content", "bnid" };

				string referrer = "";

				for (int j = (segments.Length - 1), i = (keys.Length - 1); j >= 0;)
				{
					referrer = string.Format("{0}={1}", keys[i], segments[j]) + referrer;
					if (i == 0 || j == 0)
						break;
					referrer = "&" + referrer;
					j--;
					i--;
				}
				Debug.Log("facebook deeplink result is: " + referrer);
				callback(referrer);
			});
		});
	}

	private void InitFB(Action<bool> callback = null)
	{
		Debug.Log("start fb initialize");
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
			callback?.Invoke(true);
		}
		else
		{
			FB.Init(()=>
			{
				if (FB.IsInitialized)
				{
					FB.ActivateApp();
					callback?.Invoke(true);
				}
				else
				{
					callback?.Invoke(false);
				}
			});
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
			return;
		
		InitFB();
	}
}
