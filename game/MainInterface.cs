/*
 * Boots the game: it sets the frame rate and background running, creates player data, starts UI
 * and localization, and shows a splash screen. Startup then chains an internet check, a client
 * version check, and Google Play init and connect, while AppsFlyer is set up at once. Server
 * events drive the rest. OnConnected loads asset bundles and starts the resource managers.
 * OnServerDataLoaded starts ads, shop, dialogs and quests, opens the map or the first scenario,
 * and begins a 30-second profile poll.
 */
using Core;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Server;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.Networking;
using UI;
using Data.Localization;
using DevToDev;
using Asset;
using UnityEngine.Purchasing;
using Data;
using Dialog;
using Shop;
using System.Linq;
using System;
using UnityEngine.UI;

public class MainInterface : Singleton<MainInterface>
{
    /// <summary>
    /// Created fresh in Init; OnServerDataLoaded writes the selected girl into its MainData.
    /// </summary>
    [HideInInspector]
    public DynamicData PlayerData;

    private Tween sync;

    public void Awake()
    {
        Init();
    }

    public void Init()
    {
        Application.targetFrameRate = 60;
        Application.runInBackground = true;

        PlayerData = new DynamicData();

        UIManager.Instance.Init();

        LocalizationManager.Instance.Init();

        UIManager.Instance.ShowWindow<UISplashScreenController>(new SplashScreenData() { type = SplashScreenType.RealProgress });

        // Each step runs only after the previous one succeeds, so a failed version check leaves
        // the chain stopped at its popup.
        CheckInternet(() =>
        {
            CheckClientVersion(() =>
            {
                GooglePlayManager.Instance.Init(() =>
                {
                    GooglePlayManager.Instance.Connect();
                });
            });
        });

        Debug.Log("Appsuflyer init");
        AppsFlyerInit();
    }

    private void OnServerConnected(ServerConnectResponse response)
    {
        // Runs only after this login's bundles finish loading, so resources, effects, sound,
        // content loading, tooltips, activity counters and the tutorial all start after them.
        Action onBundlesLoaded = () =>
        {
            UIManager.Instance.RefreshWindow<UISplashScreenController>(new SplashScreenData()
            {
                type = SplashScreenType.Text,
                text = Locale.Get("loading_profile")
            });

            ResourceManager.Instance.Init();
            StartCoroutine(LocalizationManager.Instance.UpdateLocalization());

            VFX.VisualEffectManager.Instance.Init();
            Sound.SoundManager.Instance.Init();
            NewServerManager.Instance.SendEvent(new AnalyticFinishLoadingResourceData());
            NewServerManager.Instance.LoadContent();
            TooltipManager.Instance.Init();
            NewActivityManager.Instance.Init();
            NewActivityManager.Instance.SetActivityItem(ActivityType.NewShopItems);
            TutorialManager.Instance.Init();
        };

        // The bundle manager gets the server's group id before loading. New users load the
        // RegisterNewUser set and returning users the LoginUser set.
        AssetBundleManager.Instance.Init(response.item.ab_group_id);

        AsyncUtil.Execute(
                AssetBundleManager.Instance.LoadBundlesByTrigger(response.item.is_new_user ?
                                                                    AssetBundleDownloadTriggerType.RegisterNewUser :
                                                                    AssetBundleDownloadTriggerType.LoginUser, ""),
                onBundlesLoaded);


        // Sent as soon as the load is started, without waiting for it; the matching finish event
        // is sent from onBundlesLoaded.
        NewServerManager.Instance.SendEvent(new AnalyticStartLoadingResourceData());
    }

    /// <summary>
    /// Both popup buttons re-run the check, so startup cannot continue until the device reports a
    /// network; success is invoked only from the reachable branch.
    /// </summary>
    private void CheckInternet(Action success)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIManager.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo()
            {
                TitleKey = "warning",
                DescriptionKey = "check_internet_connection",
            },
            1,
            (UIBasePopup confirmP) =>
            {
                CheckInternet(success);
            },
            (UIBasePopup cancelP) =>
            {
                CheckInternet(success);
            });
            return;
        }

        success?.Invoke();
    }

    private void CheckClientVersion(Action success)
    {
        // The server manager is initialized and both handlers are attached before the version
        // request, so they are in place for any events it raises afterwards.
        NewServerManager.Instance.Init();
        NewServerManager.Instance.OnServerDataLoaded += OnServerDataLoaded;

        NewServerManager.Instance.OnConnected += OnServerConnected;

        NewServerManager.Instance.GetClientVersion((version) =>
        {
            try
            {
                string[] versions = version.Split('.');
                string[] clientVersions = Application.version.Split('.');

                bool clientVersionHigher = true;
                // Compares the first three dot-separated parts as numbers and stops at the first
                // difference; equal versions pass. Server 1.3.0 against client 1.2.9 fails at the
                // second part, while server 1.2.3 against client 1.2.4 passes.
                for (int i = 0; i < 3; i++)
                {
                    int serverPart = Convert.ToInt32(versions[i]);
                    int clientPart = Convert.ToInt32(clientVersions[i]);
                    if (serverPart != clientPart)
                    {
                        clientVersionHigher = serverPart < clientPart;
                        break;
                    }
                }

                // For an older client, the popup either opens the store page or quits the app;
                // success is not called on either path.
                if (!clientVersionHigher)
                {
                    UIManager.Instance.PopupManager.ShowPopup(
                        UIpopupType.InformPopup,
                        new InformPopupInfo()
                        {
                            TitleKey = "warning",
                            DescriptionKey = "update_version",
                        },
                        1,
                        (UIBasePopup confirmP) =>
                        {
                            Application.OpenURL("https://play.google.com/store/apps/details?id=com.torbenia.passionpuzzle");
                        },
                        (UIBasePopup cancelP) =>
                        {
                            Application.Quit();
                        });
                }
                else
                {
                    success?.Invoke();
                }
            }
            catch (Exception)
            {
                // Reached when either version has fewer than three parts or a non-numeric part.
                // The error is only logged and success is not called.
                Debug.LogErrorFormat("Can't parse and check client version, client version = {0}, actual version = {1}", Application.version, version);
            }
        });
    }

    /// <summary>
    /// Sets the user id and app version before Initialize, so both are set when analytics starts.
    /// </summary>
    public void DevToDevInit(string userId)
    {
        Debug.Log("Start DevToDev init");
        Analytics.UserId = userId;
        Analytics.ApplicationVersion = Application.version;
        Analytics.Initialize("YOUR_DEVTODEV_APP_ID", "YOUR_DEVTODEV_SECRET_KEY");
    }

    /// <summary>
    /// The callbacks object and the name passed to init are the same string, so the two must match.
    /// DontDestroyOnLoad keeps the object across scene loads.
    /// </summary>
    private void AppsFlyerInit()
    {
        string appsFlyerDevKey = "YOUR_APPSFLYER_DEV_KEY";
        AppsFlyer.setAppsFlyerKey(appsFlyerDevKey);
        GameObject appsFlyerObject = new GameObject("AppsFlyerTrackerCallbacks");
        appsFlyerObject.AddComponent<AppsFlyerTrackerCallbacks>();
        DontDestroyOnLoad(appsFlyerObject);
        AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
        AppsFlyer.init(appsFlyerDevKey, "AppsFlyerTrackerCallbacks");
        AppsFlyer.setIsDebug(true);
    }

    /// <summary>
    /// Called from OnServerDataLoaded. The opened-notification handler is empty, and the
    /// subscription id is sent to the server through TrySendOneSignalId with five retries.
    /// </summary>
    private void OneSignalInit()
    {
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null)
                    .HandleNotificationOpened((OSNotificationOpenedResult result) =>
                    {

                    })
                    .EndInit();
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
        TrySendOneSignalId(5);
    }

    /// <summary>
    /// The id can be empty right after init, so this retries every 5 seconds. Because of the
    /// post-decrement, a start of 5 makes six attempts (5, 4, 3, 2, 1, 0) over 25 seconds, and
    /// nothing is sent if all of them come back empty.
    /// </summary>
    private void TrySendOneSignalId(int tryCounter)
    {
        string userId = OneSignal.GetPermissionSubscriptionState().subscriptionStatus.userId ?? "";

        if (string.IsNullOrEmpty(userId) && tryCounter-- > 0)
        {
            DOVirtual.DelayedCall(5.0f, () =>
            {
                TrySendOneSignalId(tryCounter);
            });
            return;
        }

        if (!string.IsNullOrEmpty(userId))
        {
            Debug.Log("Send onesignal userId: " + userId);
            NewServerManager.Instance.UpdateOneSignalId(userId);
        }
    }

    private void OnServerDataLoaded()
    {
        OneSignalInit();
        Ads.AdsManager.Instance.Init();
        ShopManager.Instance.Init();
        DialogGameplayManager.Instance.Init();

        // Players who finished the first scenario go to the map. Others get the first-scenario
        // bundles loading in the background, the girl with Id 3 selected (null if she is absent),
        // and the scenario_start dialog.
        if (StaticData.Data.Profile.IsFirstScenarioComplete)
        {
            UIManager.Instance.HideAllWindows();
            UIManager.Instance.ShowWindow<UIMainMenuController>(UIMainMenuButtonType.Map);
        }
        else
        {
            AsyncUtil.Execute(AssetBundleManager.Instance.LoadBundlesByTrigger(AssetBundleDownloadTriggerType.FirstScenarioStart, ""), null);
            PlayerData.MainData.SelectedGirl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == 3);
            UIManager.Instance.HideAllWindows();
            UIManager.Instance.ShowWindow<UIDialogController>("scenario_start");
        }

        // Player settings are parsed after the window is chosen; then quests start and the
        // periodic sync begins.
        StaticData.Data.ParsePlayerSettings();

        QuestManager.Instance.Init();

        StartCoroutine(ServerSync());
    }

    /// <summary>
    /// Requests the profile immediately and then every 30 seconds. It stops only when Unity stops
    /// the coroutine, for example when the object is destroyed or deactivated.
    /// </summary>
    private IEnumerator ServerSync()
    {
        while (true)
        {
            NewServerManager.Instance.GetProfile(false);
            yield return new WaitForSeconds(30.0f);
        }
    }
}
