/*
 * Wraps every call the game makes to its backend. Each public request method first waits until the
 * device reports network reachability, then starts a coroutine that sends an HTTP request with
 * UnityWebRequest and parses the JSON reply with Newtonsoft.Json. The parsed object goes to a
 * private handler that updates local game state, and only after that does the caller's optional
 * callback run, so callers always see the updated state. Init must run first to pick the base URL
 * and bind the shared ServerData, and Connect must finish before any method that reads
 * serverData.Token, because almost every request carries the token that login stores. After login,
 * one handler chains static data, profile update, profile and dynamic data loads in a fixed order
 * and raises OnServerDataLoaded when the last one returns.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;
using System.Linq;

using Core;
using Data;
using Data.StaticData;
using Scenario;
using UI;
using Game.Match3;
using Map;
using DevToDev;
using StaticData = Data.StaticData.Data;

namespace Server
{
    /// <summary>
    /// Singleton component that runs every request as a coroutine through StartCoroutine, so it
    /// must stay alive in the scene while requests are pending. Its handlers reach other singletons
    /// (MainInterface, QuestManager, UIManager, TutorialManager, MapGameplayManager) to apply the
    /// results, so those must exist whenever a reply arrives.
    /// </summary>
    public class ServerManager : Singleton<ServerManager>
    {
        #region Constants
        /// <summary>
        /// Base address used when localHost is off. Endpoint paths are appended to it directly, so
        /// it keeps its trailing slash.
        /// </summary>
        private const string PROD_URL = "https://203.0.113.10:8081/";
        /// <summary>
        /// Base address used when localHost is on, with the same trailing-slash rule as PROD_URL.
        /// </summary>
        private const string LOCAL_URL = "http://192.168.119.165:8885/";
        #endregion

        #region Private fields
        /// <summary>
        /// Base address for every request. It is serialized, but Init always overwrites it from
        /// localHost, so a value typed in the inspector is replaced as soon as Init runs.
        /// </summary>
        [SerializeField] private string URL;
        /// <summary>
        /// Inspector switch read only by Init: true selects LOCAL_URL, false selects PROD_URL.
        /// Changing it later has no effect until Init is called again.
        /// </summary>
        [SerializeField] private bool localHost;
        /// <summary>
        /// Shared ServerData taken from the player's data in Init. Connect replaces its Token, and
        /// every token-based request reads Token.data when its reachability check passes. It is
        /// null before Init, so any request issued earlier throws when it reads the token.
        /// </summary>
        private ServerData serverData;
        #endregion

        #region Public fields
        /// <summary>
        /// Login progress. Init sets Inited, Connect sets Connecting, the login handler sets
        /// Connected and then LoadingStaticData, and the load chain moves it to LoadingDynamicData
        /// and finally DataLoaded. Nothing in this class moves it back after a failure, so a
        /// stalled load leaves the last stage showing.
        /// </summary>
        public ServerManagerStatus Status;
        /// <summary>
        /// Filled only when a login reply is handled, not when Connect is called. Login is also
        /// sent as the nickname parameter of the local registration and login analytics events.
        /// </summary>
        public string Login;
        public string Password;
        #endregion

        #region Events
        /// <summary>
        /// Raised once the post-login chain receives its dynamic-data reply, right after Status
        /// becomes DataLoaded. A listener must subscribe before Connect is called to see it. It is
        /// the only signal that the whole login load has finished.
        /// </summary>
        public event Action OnServerDataLoaded;
        #endregion

        #region Balance methods

        /// <summary>
        /// Must run before any request. It binds serverData to the player's ServerData and picks
        /// the base URL. Calling it again re-reads PlayerData.ServerData and resets Status to
        /// Inited, without touching a token that is already stored.
        /// </summary>
        public void Init()
        {
            serverData = MainInterface.Instance.PlayerData.ServerData;

            if (localHost)
            {
                URL = LOCAL_URL;
            }
            else
            {
                URL = PROD_URL;
            }
            
            Status = ServerManagerStatus.Inited;
        }

        /// <summary>
        /// Wraps a typed analytic payload in AnalyticEventData and posts it in the background. The
        /// payload is serialized to a JSON string stored in parameters, so the posted body is JSON
        /// that contains a JSON string. The cast to T throws InvalidCastException when data is not
        /// a T. A T that none of the checks below matches leaves action_name at its default. The
        /// method reads serverData.Token, so it is only usable after Connect.
        /// </summary>
        public void SendEvent<T>(object data) where T:BaseAnalyticEvent
        {
            string evntJson = string.Empty;

            AnalyticEventData analyticData = new AnalyticEventData();

            T eventData = (T)data;
            analyticData.parameters = JsonConvert.SerializeObject(eventData);

            // Each check compares exact types rather than using "is", so a subclass of one of
            // these payload types gets no action name. The checks are independent ifs; because the
            // listed types differ, at most one of them matches for a given T.
            if (typeof(T) == typeof(AnalyticLoginData)) analyticData.action_name = AnalyticEventType.login;
            if (typeof(T) == typeof(AnalyticRegisterData)) analyticData.action_name = AnalyticEventType.register;
            if (typeof(T) == typeof(AnalyticPayStartData)) analyticData.action_name = AnalyticEventType.pay_start;
            if (typeof(T) == typeof(AnalyticPayCompleteData)) analyticData.action_name = AnalyticEventType.pay_complete;
            if (typeof(T) == typeof(AnalyticTutorCompleteData)) analyticData.action_name = AnalyticEventType.tutor_complete;
            if (typeof(T) == typeof(AnalyticStartMatchData)) analyticData.action_name = AnalyticEventType.start_match;
            if (typeof(T) == typeof(AnalyticCompleteMatchData)) analyticData.action_name = AnalyticEventType.complete_match;
            if (typeof(T) == typeof(AnalyticOpenGirlFactData)) analyticData.action_name = AnalyticEventType.open_girl_fact;
            if (typeof(T) == typeof(AnalyticUpgradeUserSkillData)) analyticData.action_name = AnalyticEventType.upgrade_user_skill;
            if (typeof(T) == typeof(AnalyticUpgradeGirlSkillData)) analyticData.action_name = AnalyticEventType.upgrade_girl_skill;
            if (typeof(T) == typeof(AnalyticShowUIScreenData)) analyticData.action_name = AnalyticEventType.show_ui_screen;
            if (typeof(T) == typeof(AnalyticTalkGirlData)) analyticData.action_name = AnalyticEventType.talk_girl;
            if (typeof(T) == typeof(AnalyticGetZoneRevenueData)) analyticData.action_name = AnalyticEventType.get_zone_revenue;
            if (typeof(T) == typeof(AnalyticPurchaseExtraTurnsData)) analyticData.action_name = AnalyticEventType.purchase_extra_turns;
            if (typeof(T) == typeof(AnalyticPurchaseItemData)) analyticData.action_name = AnalyticEventType.purchase_item;
            if (typeof(T) == typeof(AnalyticGalleryResizeData)) analyticData.action_name = AnalyticEventType.gallery_resize;
            if (typeof(T) == typeof(AnalyticUnlockSuperDateData)) analyticData.action_name = AnalyticEventType.unlock_super_date;
            if (typeof(T) == typeof(AnalyticResetData)) analyticData.action_name = AnalyticEventType.reset;
            if (typeof(T) == typeof(AnalyticUnlockZoneData)) analyticData.action_name = AnalyticEventType.unlock_zone;
            if (typeof(T) == typeof(AnalyticBuyEnergyData)) analyticData.action_name = AnalyticEventType.buy_energy;
            if (typeof(T) == typeof(AnalyticUnlockGirldData)) analyticData.action_name = AnalyticEventType.unlock_girl;
            if (typeof(T) == typeof(AnalyticNewQuestData)) analyticData.action_name = AnalyticEventType.new_quest;
            if (typeof(T) == typeof(AnalyticTakeQuestRewardData)) analyticData.action_name = AnalyticEventType.take_quest_reward;
            if (typeof(T) == typeof(AnalyticBuyGiftData)) analyticData.action_name = AnalyticEventType.buy_gift;

            // The outer object is serialized only after action_name is set, because the name
            // travels inside it next to the nested parameters string.
            evntJson = JsonConvert.SerializeObject(analyticData);
            
            // Fire-and-forget: the caller gets nothing back, and the token is read now, at call
            // time, rather than when the coroutine runs.
            StartCoroutine(SendAnalyticEventCoroutine(serverData.Token.data, evntJson));
        }
        #endregion

        #region Coroutines

        /// <summary>
        /// Posts the event JSON with the token in the query string. The reply is only checked for a
        /// non-zero errcode, which is logged together with the JSON that was sent so the failing
        /// event can be identified.
        /// </summary>
        private IEnumerator SendAnalyticEventCoroutine(ServerToken token, string json)
        {
            var www = new UnityWebRequest(URL + "events?token=" + token.token, "POST");
            var bytes = System.Text.Encoding.UTF8.GetBytes(json);
            UploadHandlerRaw uH = new UploadHandlerRaw(bytes);
            www.SetRequestHeader("Content-Type", "application/json");
            www.uploadHandler = uH;
            www.downloadHandler = new DownloadHandlerBuffer();
            // SendWebRequest returns an async operation, and yielding it suspends the coroutine
            // until the transfer finishes or fails.
            yield return www.SendWebRequest();

            // isDone is a plain bool here. Unity treats any yielded value that is not a yield
            // instruction as a one-frame wait, so this only adds a frame. Every coroutine below
            // repeats this pair of yields.
            yield return www.isDone;

            // The reply body is read from the download handler before the request is disposed,
            // because disposing frees the buffer that the text comes from.
            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            www.Dispose();

            if (data.errcode != 0)
            {
                Debug.LogErrorFormat("Server error in SendAnalyticEventCoroutine with code {0} and json {1}", data.errcode, json);
            }
        }
        #endregion

        #region Server methods
        /// <summary>
        /// Gate in front of every request. While Application.internetReachability reports
        /// NotReachable, match-3 input is switched off and a warning popup is shown. Either popup
        /// action switches input back on and runs the check again. As a result, callback runs only
        /// after the device reports a network, possibly after several popups, and never more than
        /// once per call.
        /// </summary>
        private void CheckInternetConnection(Action callback)
        {
            try
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    // Match3Data.Interactable stays false for as long as the popup is open; both
                    // popup actions restore it before rechecking.
                    MainInterface.Instance.PlayerData.Match3Data.Interactable = false;

                    UIManager.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo()
                    {
                        TitleKey = "warning",
                        DescriptionKey = "check_internet_connection"
                    }, 1, (confirmP) =>
                    {
                        MainInterface.Instance.PlayerData.Match3Data.Interactable = true;
                        // Recursive recheck: each dismissal either runs the callback or shows the
                        // popup again. No count limits the retries.
                        CheckInternetConnection(callback);
                    }, (cancelP) =>
                    {
                        MainInterface.Instance.PlayerData.Match3Data.Interactable = true;
                        CheckInternetConnection(callback);
                    });
                }
                else
                {
                    if (callback != null) callback();
                }
            }
            catch (Exception)
            {
                // Any exception from the reachability check, the popup or the callback itself ends
                // here. That includes a callback that reads serverData.Token before Init or
                // Connect, because those callbacks start their coroutines synchronously. A plain
                // connection popup with no actions is shown and the request is dropped without
                // calling back.
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo()
                {
                    TitleKey = "warning",
                    DescriptionKey = "server_connection_problem"
                }, 1, null, null);
            }
        }

        /// <summary>
        /// Sends the login request, which needs no token. Status becomes Connecting only once
        /// reachability passes. The reply goes to ConnectEventHandler even when its errcode is
        /// non-zero; that handler stores the token and starts the data-loading chain. The caller's
        /// callback runs right after that handler returns, so it fires before the chain has
        /// finished loading. Use OnServerDataLoaded to wait for the data.
        /// </summary>
        public void Connect(string login, string pass, string googleId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                Status = ServerManagerStatus.Connecting;
                // The login and pass arguments are captured here and passed to the handler, which
                // stores them in Login and Password only after the reply arrives.
                StartCoroutine(ConnectCoroutine(login, pass, googleId, l =>
                    {
                        ConnectEventHandler(l, login, pass);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Fetches the player profile. GetProfileEventHandler parses it into the static Data store
        /// and notifies MainData listeners before the caller's callback runs. The coroutine retries
        /// through a popup when the reply is empty, so the callback may come late but does come.
        /// </summary>
        public void GetProfile(Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(GetProfileCoroutine(serverData.Token.data, s =>
                    {
                        GetProfileEventHandler(s);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Fetches static game data. It is the first step of the post-login chain, so nothing else
        /// in that chain starts before this reply has been parsed.
        /// </summary>
        public void GetStaticData(Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(GetStaticDataCoroutine(serverData.Token.data, s =>
                    {
                        GetStaticDataEventhandler(s);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Posts a match result for a zone and girl. The handler changes nothing locally, so the
        /// reward object reaches the caller as parsed, even when its errcode is non-zero.
        /// </summary>
        public void GetZoneReward(int zoneId, int girlId, bool isWin, Action<ServerMatchReward> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(GetZoneRewardCoroutine(serverData.Token.data, zoneId, girlId, isWin, l =>
                    {
                        GetZoneRewardEventHandler(l);
                        if (callback != null) { callback(l); }
                    }));
            });
        }

        /// <summary>
        /// mode is not sent to the server. It is used only by StartGameEventHandler to fill the
        /// start-match analytics, and the caller then receives the server's reply.
        /// </summary>
        public void StartGame(MatchGameMode mode, Action<ServerStartGame> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(StartGameCoroutine(serverData.Token.data, l =>
                    {
                        StartGameEventHandler(l, mode);
                        if (callback != null) { callback(l); }
                    }));
            });
        }

        /// <summary>
        /// Refreshes dynamic data and notifies MainData listeners. Several handlers call it with no
        /// callback after the server applies a change, so local state catches up later. The
        /// callback can receive null when the reply fails to parse.
        /// </summary>
        public void GetDynamicData(Action<ServerDynamic> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(GetDynamicDataCoroutine(serverData.Token.data, l =>
                    {
                        GetDynamicDataEventHandler(l);
                        if (callback != null) { callback(l); }
                    }));
            });
        }

        /// <summary>
        /// Collects a zone's revenue. The handler overwrites the local soft currency balance with
        /// the total the server returns instead of adding the revenue to it.
        /// </summary>
        public void GetZoneRevenue(int zoneId, Action<ServerZoneRevenue> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(GetZoneRevenueCoroutine(serverData.Token.data, zoneId, l =>
                    {
                        GetZoneRevenueEventHandler(l);
                        if (callback != null) { callback(l); }
                    }));
            });
        }

        /// <summary>
        /// Reports a finished match for girlId. The handler reloads dynamic data and increments the
        /// local date count, and the caller gets the reply right away without waiting for that
        /// reload.
        /// </summary>
        public void CompleteGame(int girlId, Action<ServerCompleteGame> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(CompleteGameCoroutine(serverData.Token.data, girlId, l =>
                    {
                        CompleteGameEventHandler(l);
                        if (callback != null) { callback(l); }
                    }));
            });
        }

        /// <summary>
        /// Sends a profile update that carries only the token. Nothing from the reply is applied
        /// locally. In the login chain it sits between the static data and profile loads.
        /// </summary>
        public void UpdateProfile(Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpdateProfileCoroutine(serverData.Token.data, l =>
                        {
                            UpdateProfileEventHandler(l);
                            if (callback != null) { callback(); }
                        }));
            });
        }

        /// <summary>
        /// skillId goes into the request path. After any parsed reply, dynamic data is reloaded and
        /// one UpgradeUserSkill quest step is counted.
        /// </summary>
        public void UpgradeUserSkill(int skillId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpgradeUserSkillCoroutine(serverData.Token.data, skillId, l =>
                    {
                        UpgradeUserSkillEventHandler(l);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Tells the server a dialog with girlId started. Nothing changes locally before the
        /// caller's callback runs.
        /// </summary>
        public void StartDialog(int girlId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(StartDialogCoroutine(serverData.Token.data, girlId, l =>
                    {
                        StartDialogEventHandler(l);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// count is a signed delta, not a new balance: 100 adds 100 and -50 spends 50. The
        /// coroutine skips its callback on a non-zero errcode, so a refused change touches neither
        /// the local balance nor the caller. In that case the caller's callback never runs.
        /// </summary>
        public void UpdateSoftCurrency(int count, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpdateSoftCurrencyCoroutine(serverData.Token.data, count, l =>
                    {
                        UpdateSoftCurrencyEventHandler(l, count);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Reports how a dialog ended. Both girlId and correct go into the path, and correct also
        /// decides whether a quest step is counted locally.
        /// </summary>
        public void CompleteDialog(int girlId, bool correct, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(CompleteDialogCoroutine(serverData.Token.data, girlId, correct, l =>
                    {
                        CompleteDialogEventHandler(l, girlId, correct);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Opens a girl fact on the server. The handler then sends fact analytics and counts an
        /// OpenFact quest step.
        /// </summary>
        public void OpenGirlFact(int girlId, int factId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(OpenGirlFactCoroutine(serverData.Token.data, girlId, factId, l =>
                    {
                        OpenGirlFactEventHandler(l, girlId, factId);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Upgrades a girl's skill for one gem type, both given in the path. The result is not
        /// applied directly; a dynamic data reload follows.
        /// </summary>
        public void UpgradeGirlSkill(int girlId, int gemType, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpgradeGirlSkillCoroutine(serverData.Token.data, girlId, gemType, l =>
                    {
                        UpgradeGirlSkillEventHandler(l);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// count is a signed delta that is added to the item's local Count after the reply,
        /// whatever its errcode.
        /// </summary>
        public void UpdateItemCount(int itemId, int count, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpdateItemCountCoroutine(serverData.Token.data, itemId, count, l =>
                    {
                        UpdateItemCountEventhandler(l, itemId, count);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// itemId is sent in the path alongside girlId. Nothing changes locally before the
        /// callback.
        /// </summary>
        public void OpenGirlSuperGame(int girlId, int itemId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(OpenGirlSuperGameCoroutine(serverData.Token.data, girlId, itemId, l =>
                    {
                        OpenGirlSuperGameEventHandler(l, girlId);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Works like UpdateSoftCurrency for hard currency. The delta is signed, and the callback
        /// and local change happen only when the server returns errcode 0.
        /// </summary>
        public void UpdateHardCurrency(int count, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpdateHardCurrencyCoroutine(serverData.Token.data, count, l =>
                    {
                        UpdateHardCurrencyEventHandler(l, count);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// The server replies with an int that becomes the opened message's GettingOrder. The
        /// caller also receives the raw reply.
        /// </summary>
        public void OpenMessage(int messageId, Action<ServerIntValueData> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(OpenMessageCoroutine(serverData.Token.data, messageId, l =>
                    {
                        OpenMessageEventHandler(l, messageId);
                        if (callback != null) { callback(l); }
                    }));
            });
        }

        /// <summary>
        /// photoId may be null. In that case the reachability check still runs, but no request is
        /// sent and callback is never called.
        /// </summary>
        public void OpenPhoto(int? photoId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                if (photoId != null)
                {
                    StartCoroutine(OpenPhotoCoroutine(serverData.Token.data, photoId.Value, l =>
                        {
                            OpenPhotoEventHandler(l, photoId.Value);
                            if (callback != null) { callback(); }
                        }));
                }
            });
        }

        /// <summary>
        /// count is added to the local gallery limit: 10 with a current limit of 50 gives 60.
        /// </summary>
        public void UpdateGallerySize(int count, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpdateGallerySizeCoroutine(serverData.Token.data, count, l =>
                    {
                        UpdateGallerySizeEventHandler(l, count);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Marks a girl's first dialog as finished, on the server and then in the girl's static
        /// data.
        /// </summary>
        public void CompleteGirlStartDialog(int girlId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(CompleteGirlStartDialogCoroutine(serverData.Token.data, girlId, l =>
                    {
                        CompleteGirlStartDialogEventHandler(l, girlId);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Asks the server to refill energy. Locally, energy is then set to the profile maximum
        /// rather than raised by a fixed amount.
        /// </summary>
        public void RefillEnergy(Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(RefillEnergyCoroutine(serverData.Token.data, l =>
                    {
                        RefillEnergyEventHandler(l);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// The coroutine escapes the nickname into the path, and the handler stores it as
        /// MainData.Nickname after the reply.
        /// </summary>
        public void UpdateNickName(string nickName, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpdateNickNameCoroutine(serverData.Token.data, nickName, l =>
                    {
                        UpdateNickNameEventHandler(l, nickName);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Asks the server to verify a store purchase. The warning log is written before the
        /// request and includes the package and product but not the purchase token. The callback
        /// receives true only when the reply has errcode 0 and non-null data.
        /// </summary>
        public void CheckPurchase(string package, string productId, string purchaseToken, Action<bool> callback = null)
        {
            CheckInternetConnection(() =>
            {
                Debug.LogWarningFormat("ServerManager.CheckPurchase - package={0} productId={1}", package, productId);
                StartCoroutine(CheckPurchaseCoroutine(serverData.Token.data, package, productId, purchaseToken, l =>
                {
                    CheckPurchaseEventHandler(l);
                    // A reply with errcode 0 but null data still counts as a failed check.
                    if (callback != null) { callback((l.errcode == 0) && (l.data != null)); }
                }));
            });
        }

        /// <summary>
        /// Moves a girl to another zone. The zone enum is sent as its int value, and the handler
        /// stores the enum on the girl.
        /// </summary>
        public void UpdateGirlZone(int girlId, ZoneType zoneId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpdateGirlZoneCoroutine(serverData.Token.data, girlId, zoneId, l =>
                    {
                        UpdateGirlZoneEventHandler(l, girlId, zoneId);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Reports a completed tutorial step. The handler marks it in TutorialManager and sends it
        /// to both analytics paths.
        /// </summary>
        public void CompleteTutorialStep(int tutorialStep, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(CompleteTutorialStepCoroutine(serverData.Token.data, tutorialStep, l =>
                    {
                        CompleteTutorialStepEventHandler(l, tutorialStep);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Sends Application.version in the path. The login chain calls it with no callback and
        /// does not wait for it.
        /// </summary>
        public void UpdateProfileVersion(Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpdateProfileVersionCoroutine(serverData.Token.data, Application.version, l =>
                        {
                            UpdateProfileVersionEventHandler(l);
                            if (callback != null) { callback(); }
                        }));
            });
        }

        /// <summary>
        /// The ZoneType is cast to int for the request. The handler receives the original enum so
        /// it can look the zone up locally.
        /// </summary>
        public void UnlockZone(ZoneType zoneId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UnlockZoneCoroutine(serverData.Token.data, (int)zoneId, l =>
                    {
                        UnlockZoneEventHandler(l, zoneId);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Unlocks a girl on the server. TakeQuestRewardEventHandler also calls it for girl
        /// rewards, chaining a dynamic reload after it.
        /// </summary>
        public void UnlockGirl(int girlId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UnlockGirlCoroutine(serverData.Token.data, girlId, l =>
                    {
                        UnlockGirlEventHandler(l, girlId);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Buys or unlocks one gift of a girl. Ownership, quest progress and analytics are applied
        /// by the handler only when both ids are found locally.
        /// </summary>
        public void UnlockGirlGift(int girlId, int giftId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UnlockGirlGiftCoroutine(serverData.Token.data, girlId, giftId, l =>
                    {
                        UnlockGirlGiftEventHandler(l, girlId, giftId);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Needs no token, so it can run before Connect. The server's value is prefixed: data 42
        /// gives "Guest42". callback has no default value, but null is accepted, in which case the
        /// result is dropped.
        /// </summary>
        public void GetGuestId(Action<string> callback)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(GetGuestIdCoroutine(l =>
                {
                    GetGuestIdEventHandler(l);
                    if (callback != null)
                    {
                        string guestId = "Guest" + l.data;
                        callback(guestId);
                    }
                }));
            });
        }

        /// <summary>
        /// Needs no token. It passes the server's version string to the callback. A reply that
        /// fails to parse shows a popup and never calls back.
        /// </summary>
        public void GetClientVersion(Action<string> callback)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(GetClientVersionCoroutine(l =>
                {
                    GetClientVersionEventHandler(l);
                    if (callback != null)
                    {
                        callback(l.data);
                    }
                }));
            });
        }

        /// <summary>
        /// Links a Google Play id to the current account. The handler ignores the reply, and its
        /// int data goes to the callback.
        /// </summary>
        public void LinkGP(string googleId, Action<int> callback)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(LinkGPCoroutine(serverData.Token.data, googleId, l =>
                {
                    LinkGPEventHandler(l);
                    if (callback != null)
                    {
                        callback(l.data);
                    }
                }));
            });
        }

        /// <summary>
        /// The handler leaves local state unchanged, and the callback runs straight after the reply
        /// arrives.
        /// </summary>
        public void ResetProgress(Action callback)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(ResetProgressCoroutine(serverData.Token.data, l =>
                {
                    ResetProgressEventHandler(l);
                    if (callback != null)
                    {
                        callback();
                    }
                }));
            });
        }

        /// <summary>
        /// The handler applies the rewards listed in local quest data, not values from the reply.
        /// The callback receives the reply's int data.
        /// </summary>
        public void TakeQuestReward(int questId, Action<int> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(TakeQuestRewardCoroutine(serverData.Token.data, questId, l =>
                    {
                        TakeQuestRewardEventHandler(l, questId);
                        if (callback != null) { callback(l.data); }
                    }));
            });
        }

        /// <summary>
        /// Posts one goal's progress value as JSON. Nothing is applied locally.
        /// </summary>
        public void UpdateQuest(int questId, int goalId, int value, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpdateQuestCoroutine(serverData.Token.data, questId, goalId, value, l =>
                    {
                        UpdateQuestEventHandler(l, questId, goalId, value);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Registers a newly opened quest goal. Locally, only analytics is sent, and only for a
        /// quest id known to StaticData.Quests.
        /// </summary>
        public void OpenNewQuest(int questId, int goalId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(OpenNewQuestCoroutine(serverData.Token.data, questId, goalId, l =>
                    {
                        OpenNewQuestEventHandler(l, questId, goalId);
                        if (callback != null) { callback(); }
                    }));
            });
        }

        /// <summary>
        /// Requests a daily quest update. The reply is handed unchanged to the caller, who is
        /// responsible for applying it.
        /// </summary>
        public void UpdateDailyQuests(Action<ServerDailyQuests> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(UpdateDailyQuestsCoroutine(serverData.Token.data, l =>
                    {
                        UpdateDailyQuestsEventHandler(l);
                        if (callback != null) { callback(l); }
                    }));
            });
        }

        /// <summary>
        /// Requests an idle message for a girl. The caller receives the reply's int value, and no
        /// local state changes here.
        /// </summary>
        public void OpenIdleMessage(int girlId, Action<ServerIntValueData> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(OpenIdleMessageCoroutine(serverData.Token.data, girlId, l =>
                    {
                        OpenIdleMessageEventHandler(l);
                        if (callback != null) { callback(l); }
                    }));
            });
        }
        
        /// <summary>
        /// Sets or clears the favorite flag of a photo. Locally the flag changes after any parsed
        /// reply, and the caller gets the reply too.
        /// </summary>
        public void SetFavoritePhoto(int photoId, bool isFavorite, Action<ServerVoidData> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(SetFavoritePhotoCoroutine(serverData.Token.data, photoId, isFavorite, l =>
                   {
                       SetFavoritePhotoEventHandler(l, photoId, isFavorite);
                       if (callback != null) { callback(l); }
                   }));
            });
        }

        /// <summary>
        /// Clears the daily quests. The callback receives the reply's bool data.
        /// </summary>
        public void ClearDailyQuests(Action<bool> callback = null)
        {
            CheckInternetConnection(() =>
            {
                StartCoroutine(ClearDailyQuestsCoroutine(serverData.Token.data, l =>
                    {
                        ClearDailyQuestsEventHandler(l);
                        if (callback != null) { callback(l.data); }
                    }));
            });
        }

        #endregion

        #region Server events handlers

        /// <summary>
        /// Runs for every parsed login reply, whatever its errcode. It stores the token and
        /// credentials, starts DevToDev with the user id, sends registration or login analytics
        /// depending on is_new_user, and then runs the load chain. It runs inside
        /// ConnectCoroutine's try block, so if the reply carries no data, reading token.data throws
        /// there and the player sees the connection popup. Status then stays Connected.
        /// </summary>
        private void ConnectEventHandler(ServerLoginData token, string login, string password)
        {
            Status = ServerManagerStatus.Connected;
            serverData.Token = token;
            this.Login = login;
            this.Password = password;

            MainInterface.Instance.DevToDevInit(token.data.user_id.ToString());

            if (token.data.is_new_user)
            {
                // PlayerPrefs.GetString returns an empty string when no referrer was stored, so
                // the value sent is empty rather than null in that case.
                string referrer = PlayerPrefs.GetString("referrer");
                
                if (!string.IsNullOrEmpty(referrer))
                {
                    Debug.Log("AnalyticRegisterData Referrer = " + referrer);
                }
                
                // Server-side registration event. Its nickname is the Google Play user name only
                // when GooglePlayManager reports an authenticated user, and empty otherwise.
                SendEvent<AnalyticRegisterData>(new AnalyticRegisterData
                {
                    platform = SystemInfo.operatingSystem,
                    ref_link = referrer,
                    ip = Network.player.externalIP,
                    client_version = Application.version,
                    device = SystemInfo.deviceModel,
                    nickname = GooglePlayManager.Instance.IsAuth ? UnityEngine.Social.localUser.userName : string.Empty
                });

                // The same facts go to the local analytics SDK under different keys. Here the
                // nickname is the login passed to Connect, not the Google name, and the social
                // platform is "google" or empty.
                CustomEventParams registerParams = new CustomEventParams();
                registerParams.AddParam("platform", SystemInfo.operatingSystem);
                registerParams.AddParam("referrer", referrer ?? string.Empty);
                registerParams.AddParam("ip", Network.player.externalIP);
                registerParams.AddParam("clientVersion", Application.version);
                registerParams.AddParam("device", SystemInfo.deviceModel);
                registerParams.AddParam("socialPlatform", GooglePlayManager.Instance.IsAuth ? "google" : "");
                registerParams.AddParam("nickname", ServerManager.Instance.Login);

                Analytics.CustomEvent("registration", registerParams);
            }
            else
            {
                var referrer = PlayerPrefs.GetString("referrer");
                
                if (!string.IsNullOrEmpty(referrer))
                {
                    Debug.Log("AnalyticLoginData Referrer = " + referrer);
                }
                
                // Same payload as the registration branch, sent under the login action name for a
                // returning user.
                SendEvent<AnalyticLoginData>(new AnalyticLoginData
                {
                    platform = SystemInfo.operatingSystem,
                    ref_link = referrer,
                    ip = Network.player.externalIP,
                    client_version = Application.version,
                    device = SystemInfo.deviceModel,
                    nickname = GooglePlayManager.Instance.IsAuth ? UnityEngine.Social.localUser.userName : string.Empty
                });

                // Local-analytics login event, built exactly like the registration one except for
                // its name.
                CustomEventParams loginParams = new CustomEventParams();
                loginParams.AddParam("platform", SystemInfo.operatingSystem);
                loginParams.AddParam("referrer", referrer ?? string.Empty);
                loginParams.AddParam("ip", Network.player.externalIP);
                loginParams.AddParam("clientVersion", Application.version);
                loginParams.AddParam("device", SystemInfo.deviceModel);
                loginParams.AddParam("socialPlatform", GooglePlayManager.Instance.IsAuth ? "google" : "");
                loginParams.AddParam("nickname", ServerManager.Instance.Login);

                Analytics.CustomEvent("login", loginParams);
            }

            // The loads run strictly one after another, each started from the previous callback:
            // static data, profile update, profile, then dynamic data. The profile is therefore
            // parsed after the static data it is read alongside. UpdateProfileVersion starts
            // without waiting and runs next to the dynamic load. If any step never calls back, the
            // chain stops and OnServerDataLoaded is not raised.
            Status = ServerManagerStatus.LoadingStaticData;
            GetStaticData(() =>
            {
                UpdateProfile(() =>
                {
                    GetProfile(() =>
                    {
                        Status = ServerManagerStatus.LoadingDynamicData;
                        UpdateProfileVersion(null);

                        GetDynamicData((l) =>
                        {
                            Status = ServerManagerStatus.DataLoaded;
                            // Checked for null so a login with no subscribers does not throw.
                            if (OnServerDataLoaded != null) { OnServerDataLoaded(); }
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Parses the reply into the static Data store first, then notifies MainData listeners so
        /// UI reading that store updates.
        /// </summary>
        private void GetProfileEventHandler(ServerProfile profile)
        {
            StaticData.ParseProfileData(profile);
            MainInterface.Instance.PlayerData.MainData.InvokeDataChanged();
        }

        /// <summary>
        /// Parses static data into the shared Data store. Nothing is notified here, because the
        /// login chain goes on to load the profile and dynamic data.
        /// </summary>
        private void GetStaticDataEventhandler(ServerStatic data)
        {
            StaticData.ParseServerStaticData(data);
        }

        /// <summary>
        /// Builds start-match analytics from the currently selected girl and zone, so both must be
        /// set before StartGame is called. For SuperGame the date level is the girl's
        /// CurrentSuperDate, and for every other mode it is CurrentDate.
        /// </summary>
        private void StartGameEventHandler(ServerStartGame data, MatchGameMode mode)
        {
            SendEvent<AnalyticStartMatchData>(new AnalyticStartMatchData()
            {
                girl_id = MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id,
                game_type = (int)mode,
                current_date_count = StaticData.Profile.CurrentDateCount,
                date_level = mode == MatchGameMode.SuperGame ? MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentSuperDate : MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentDate,
                zone_id = (int)MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.Id
            });

            // Local-analytics copy of the same start-match values under camel-case keys.
            CustomEventParams startMatchParams = new CustomEventParams();
            startMatchParams.AddParam("girlId", MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id);
            startMatchParams.AddParam("gameType", (int)mode);
            startMatchParams.AddParam("currentDateCount", StaticData.Profile.CurrentDateCount);
            startMatchParams.AddParam("dateLevel", mode == MatchGameMode.SuperGame ? 
                                                            MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentSuperDate : 
                                                            MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentDate);
            startMatchParams.AddParam("zoneId", (int)MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.Id);

            Analytics.CustomEvent("startMatch", startMatchParams);
        }

        /// <summary>
        /// Parses dynamic data and notifies MainData listeners. When the coroutine's parse failed,
        /// data is null and is passed on as is.
        /// </summary>
        private void GetDynamicDataEventHandler(ServerDynamic data)
        {
            StaticData.ParseServerDynamicData(data);
            MainInterface.Instance.PlayerData.MainData.InvokeDataChanged();
        }

        private void GetZoneRevenueEventHandler(ServerZoneRevenue data)
        {
            // First() takes the first entry of zone_revenue and throws when the list is empty. Its
            // soft currency count replaces the local balance instead of being added to it.
            MainInterface.Instance.PlayerData.MainData.SoftCurrency = data.data.data.zone_revenue.First().n_soft_currency_cnt;
            MainInterface.Instance.PlayerData.MainData.InvokeDataChanged();
        }

        private void GetZoneRewardEventHandler(ServerMatchReward data)
        {
            
        }

        /// <summary>
        /// Starts a dynamic reload without waiting, then increments the local date count, so the
        /// count changes before the reload arrives. IsFirstScenarioComplete is set on the first
        /// completed match and stays true afterwards.
        /// </summary>
        private void CompleteGameEventHandler(ServerCompleteGame data)
        {
            GetDynamicData();

            StaticData.Profile.CurrentDateCount++;

            if (!StaticData.Profile.IsFirstScenarioComplete)
            {
                StaticData.Profile.IsFirstScenarioComplete = true;
            }
        }

        private void UpdateProfileEventHandler(ServerUpdateProfile data)
        {
            
        }

        /// <summary>
        /// Reloads dynamic data to pick up the new skill level, and counts one UpgradeUserSkill
        /// step without waiting for that reload.
        /// </summary>
        private void UpgradeUserSkillEventHandler(ServerVoidData data)
        {
            GetDynamicData();
            QuestManager.Instance.UpdateQuestProgress(QuestGoalType.UpgradeUserSkill, 1);
        }

        private void StartDialogEventHandler(ServerVoidData data)
        {
            
        }

        /// <summary>
        /// Applied only after a reply with errcode 0. A negative delta also counts as spending: -50
        /// lowers the balance by 50 and moves SpendSoftCurrency progress by 50.
        /// </summary>
        private void UpdateSoftCurrencyEventHandler(ServerVoidData data, int count)
        {
            MainInterface.Instance.PlayerData.MainData.SoftCurrency += count;

            if (count < 0)
            {
                QuestManager.Instance.UpdateQuestProgress(QuestGoalType.SpendSoftCurrency, -count);
            }
        }

        /// <summary>
        /// girlId is not used here. Only correct answers count toward the Dialog quest goal, while
        /// the dynamic reload happens either way.
        /// </summary>
        private void CompleteDialogEventHandler(ServerVoidData data, int girlId, bool correct)
        {
            GetDynamicData();

            if (correct)
            {
                QuestManager.Instance.UpdateQuestProgress(QuestGoalType.Dialog, 1);
            }
        }

        /// <summary>
        /// Sends fact analytics and counts one OpenFact step for every parsed reply, whatever its
        /// errcode.
        /// </summary>
        private void OpenGirlFactEventHandler(ServerVoidData data, int girlId, int factId)
        {
            SendEvent<AnalyticOpenGirlFactData>(new AnalyticOpenGirlFactData()
            {
                girl_id = girlId,
                fact_id = factId
            });

            QuestManager.Instance.UpdateQuestProgress(QuestGoalType.OpenFact, 1);
        }

        private void UpgradeGirlSkillEventHandler(ServerVoidData data)
        {
            GetDynamicData();
        }

        /// <summary>
        /// Looks the item up by id, and an unknown id changes nothing. Only spending of Collectable
        /// items counts for quests: a delta of -3 on a collectable adds 3 to SpendItems, while the
        /// same delta on another item type adds nothing.
        /// </summary>
        private void UpdateItemCountEventhandler(ServerVoidData data, int itemId, int count)
        {
            ItemStaticData currentItem = StaticData.Items.FirstOrDefault(x => x.Id == itemId);

            if (currentItem != null)
            {
                currentItem.Count += count;
            }

            if (count < 0 && currentItem != null && currentItem.Type == ItemType.Collectable)
            {
                QuestManager.Instance.UpdateQuestProgress(QuestGoalType.SpendItems, -count);
            }
        }

        private void OpenGirlSuperGameEventHandler(ServerVoidData data, int girlId)
        {
            
        }

        /// <summary>
        /// Same rule as soft currency: a delta of -5 lowers the balance by 5 and adds 5 to
        /// SpendHardCurrency progress.
        /// </summary>
        private void UpdateHardCurrencyEventHandler(ServerVoidData data, int count)
        {
            MainInterface.Instance.PlayerData.MainData.HardCurrency += count;

            if (count < 0)
            {
                QuestManager.Instance.UpdateQuestProgress(QuestGoalType.SpendHardCurrency, -count);
            }
        }

        /// <summary>
        /// The static message is copied, so its entry in StaticData.Messages keeps its own state.
        /// The copy takes the server's int as GettingOrder, is marked open and is appended to
        /// PlayerData.Messages. An unknown id adds nothing, and opening the same id twice appends
        /// two copies.
        /// </summary>
        private void OpenMessageEventHandler(ServerIntValueData data, int messageId)
        {
            MessageStaticData currentMessage = StaticData.Messages.FirstOrDefault(x => x.Id == messageId);

            if (currentMessage != null)
            {
                MessageStaticData newMessage = currentMessage.Copy();
                newMessage.GettingOrder = data.data;
                newMessage.IsOpen = true;

                MainInterface.Instance.PlayerData.Messages.Add(newMessage);
            }
        }

        /// <summary>
        /// Marks the static photo as open. An unknown id is ignored.
        /// </summary>
        private void OpenPhotoEventHandler(ServerVoidData data, int photoId)
        {
            PhotoStaticData currentPhoto = StaticData.Photos.FirstOrDefault(x => x.Id == photoId);

            if (currentPhoto != null)
            {
                currentPhoto.IsOpen = true;
            }
        }

        /// <summary>
        /// Raises the gallery limit by count and sends the resize value to analytics. Exactly one
        /// ResizeGallery step is counted per call, whatever the count.
        /// </summary>
        private void UpdateGallerySizeEventHandler(ServerVoidData data, int count)
        {
            MainInterface.Instance.PlayerData.MainData.PhotoMaxCount += count;

            SendEvent<AnalyticGalleryResizeData>(new AnalyticGalleryResizeData
            {
                resize_value = count
            });

            QuestManager.Instance.UpdateQuestProgress(QuestGoalType.ResizeGallery, 1);
        }

        /// <summary>
        /// Sets IsFirstDialogFinished on the girl's static data. An unknown girl id changes
        /// nothing.
        /// </summary>
        private void CompleteGirlStartDialogEventHandler(ServerVoidData data, int girlId)
        {
            GirlStaticData currentGirl = StaticData.Girls.FirstOrDefault(x => x.Id == girlId);

            if (currentGirl != null)
            {
                currentGirl.IsFirstDialogFinished = true;
            }
        }

        private void RefillEnergyEventHandler(ServerVoidData data)
        {
            // Energy is set to the profile's MaxEnergy, and one RechargeEnergy step is counted
            // after any parsed reply.
            MainInterface.Instance.PlayerData.MainData.EnergyCount = StaticData.Profile.MaxEnergy;

            QuestManager.Instance.UpdateQuestProgress(QuestGoalType.RechargeEnergy, 1);
        }

        private void UpdateNickNameEventHandler(ServerVoidData data, string nickName)
        {
            // Stored after any parsed reply, whatever its errcode.
            MainInterface.Instance.PlayerData.MainData.Nickname = nickName;
        }

        private void CheckPurchaseEventHandler(ServerVoidData data)
        {
            
        }

        /// <summary>
        /// Marks the zone available in both the static zone list and PlayerData.ZonesData. Each one
        /// is updated only if it holds the zone, so one can change without the other.
        /// </summary>
        private void UnlockZoneEventHandler(ServerVoidData data, ZoneType zoneId)
        {
            ZoneStaticData currentZone = StaticData.Zones.FirstOrDefault(x => x.Id == zoneId);

            if (currentZone != null)
            {
                currentZone.IsAvaliable = true;
            }

            if (MainInterface.Instance.PlayerData.ZonesData.ContainsKey(zoneId))
            {
                MainInterface.Instance.PlayerData.ZonesData[zoneId].IsAvaliable = true;
            }
        }

        private void UpdateGirlZoneEventHandler(ServerVoidData data, int girlId, ZoneType zoneId)
        {
            GirlStaticData currentGirl = StaticData.Girls.FirstOrDefault(x => x.Id == girlId);

            if (currentGirl != null)
            {
                // The girl's zone is stored as the enum, while the server received its int value.
                currentGirl.CurrentZone = zoneId;
            }
        }

        private void CompleteTutorialStepEventHandler(ServerVoidData data, int tutorialStep)
        {
            // Marks the step complete in TutorialManager, passing true, before reporting it.
            TutorialManager.Instance.CompleteTutorialStep(tutorialStep, true);

            // The step is reported twice: as a server-side event and through the local
            // Analytics.Tutorial call below.
            SendEvent<AnalyticTutorCompleteData>(new AnalyticTutorCompleteData
            {
                tutorial_step = tutorialStep
            });

            Analytics.Tutorial(tutorialStep);
        }
        private void UpdateProfileVersionEventHandler(ServerVoidData data)
        {
            
        }

        private void UnlockGirlEventHandler(ServerVoidData data, int girlId)
        {
            // Sets the girl's State to Avaliable when the id is known.
            GirlStaticData currentGirl = StaticData.Girls.FirstOrDefault(x => x.Id == girlId);

            if (currentGirl != null)
            {
                currentGirl.State = GirlState.Avaliable;
            }

            // The analytics event is sent even when the girl id is unknown locally.
            ServerManager.Instance.SendEvent<AnalyticUnlockGirldData>(new AnalyticUnlockGirldData()
            {
                girl_id = girlId
            });
        }

        /// <summary>
        /// Ownership and the BuyGirlGift quest step apply only when both the girl and the gift are
        /// found. Listeners are notified either way. The gift is looked up a second time only to
        /// send purchase analytics with its price and girl, so unknown ids send nothing.
        /// </summary>
        private void UnlockGirlGiftEventHandler(ServerVoidData data, int girlId, int giftId)
        {
            GirlStaticData currentGirl = StaticData.Girls.FirstOrDefault(x => x.Id == girlId);

            if (currentGirl != null)
            {
                GiftStaticData currentGift = currentGirl.Gifts.FirstOrDefault(x => x.Id == giftId);

                if (currentGift != null)
                {
                    currentGift.Owned = true;

                    QuestManager.Instance.UpdateQuestProgress(QuestGoalType.BuyGirlGift, 1);
                }
            }

            MainInterface.Instance.PlayerData.MainData.InvokeDataChanged();

            GiftStaticData newGift = currentGirl != null ? currentGirl.Gifts.FirstOrDefault(x => x.Id == giftId) : null;

            if (newGift != null)
            {
                ServerManager.Instance.SendEvent<AnalyticBuyGiftData>(new AnalyticBuyGiftData
                {
                    gift_id = newGift.Id,
                    price = newGift.CurrencyCostValue,
                    girl_id = newGift.GirlId
                });
            }
        }

        private void GetGuestIdEventHandler(ServerGuestData data)
        {
            
        }

        private void LinkGPEventHandler(ServerLinkGooglePlayData data)
        {
            
        }

        private void ResetProgressEventHandler(ServerVoidData data)
        {
            
        }

        private void GetClientVersionEventHandler(ServerClientVersionData data)
        {

        }
        
        /// <summary>
        /// Applies every reward listed in the local quest data. Currency and item rewards change
        /// local values at once. A girl reward starts UnlockGirl, and once that replies, a dynamic
        /// reload whose callback rebuilds the map and notifies listeners. Those steps finish later,
        /// so CompleteState is set and analytics sent before the girl is unlocked locally. An
        /// unknown questId does nothing.
        /// </summary>
        private void TakeQuestRewardEventHandler(ServerQuestData data, int questId)
        {
            QuestInfo quest = StaticData.Quests.FirstOrDefault(x => x.Id == questId);

            if (quest != null)
            {
                foreach (var rew in quest.Rewards)
                {
                    switch (rew.Type)
                    {
                        case QuestRewardType.HardCurrency:
                            // Currency rewards are added to the current balances by their Count,
                            // for example 20 hard currency on a balance of 100 gives 120.
                            MainInterface.Instance.PlayerData.MainData.HardCurrency += rew.Count;
                            break;
                        case QuestRewardType.SoftCurrency:
                            MainInterface.Instance.PlayerData.MainData.SoftCurrency += rew.Count;
                            break;
                        case QuestRewardType.Item:
                            // Item rewards carry the item id in Parameters, converted to int here.
                            // Count is then added to that item, and an id with no matching item is
                            // skipped.
                            int itemId = Convert.ToInt32(rew.Parameters);
                            ItemStaticData item = StaticData.Items.FirstOrDefault(x => x.Id == itemId);
                            if (item != null)
                            {
                                item.Count += rew.Count;
                            }
                            break;
                        case QuestRewardType.Girl:
                            // Girl rewards take the girl id from IntParameter, unlike item
                            // rewards, which read Parameters.
                            UnlockGirl(rew.IntParameter, () =>
                            {
                                GetDynamicData((dd) =>
                                {
                                    // The map is rebuilt only after the dynamic reload, so it sees
                                    // the newly unlocked girl.
                                    MapGameplayManager.Instance.PrepareMap();
                                    MainInterface.Instance.PlayerData.MainData.InvokeDataChanged();
                                });
                            });
                            break;
                    }
                }

                ServerManager.Instance.SendEvent<AnalyticTakeQuestRewardData>(new AnalyticTakeQuestRewardData()
                {
                    quest_id = quest.Id,
                    n_group = (int)quest.Group,
                    b_is_daily = quest.IsDaily
                });

                // Set after the reward loop and analytics, whatever the girl unlock later returns.
                quest.CompleteState = QuestCompleteState.CompleteAndTakeReward;
            }
        }

        private void UpdateQuestEventHandler(ServerVoidData data, int questId, int goalId, int value)
        {
            
        }

        private void OpenNewQuestEventHandler(ServerVoidData data, int questId, int goalId)
        {
            QuestInfo quest = StaticData.Quests.FirstOrDefault(x => x.Id == questId);

            if (quest != null)
            {
                // goalId is not used locally. The analytics event is sent only for a quest found
                // in StaticData.Quests.
                SendEvent<AnalyticNewQuestData>(new AnalyticNewQuestData()
                {
                    quest_id = quest.Id,
                    n_group = (int)quest.Group,
                    b_is_daily = quest.IsDaily
                });
            }
        }

        private void UpdateDailyQuestsEventHandler(ServerDailyQuests data)
        {
            
        }

        private void OpenIdleMessageEventHandler(ServerIntValueData data)
        {
            
        }

        private void SetFavoritePhotoEventHandler(ServerVoidData data, int photoId, bool isFavorite)
        {
            PhotoStaticData currentPhoto = StaticData.Photos.FirstOrDefault(x => x.Id == photoId);

            if (currentPhoto != null)
            {
                // The flag is set from the argument, not from the reply, after any parsed reply.
                // An unknown photo id is ignored.
                currentPhoto.IsFavorite = isFavorite;
            }
        }

        private void ClearDailyQuestsEventHandler(ServerBoolValueData data)
        {
            
        }

        #endregion

        #region Coroutines
        
        /// <summary>
        /// Posts login, password and Google id as JSON. Parsing, the errcode check and the callback
        /// all run inside one try, so an exception thrown while ConnectEventHandler runs also ends
        /// here and shows the connection popup.
        /// </summary>
        private IEnumerator ConnectCoroutine(string login, string pass, string googleId, Action<ServerLoginData> callback)
        {
            UnityWebRequest www = new UnityWebRequest(URL + "login", "POST");

            ServerLoginRequestData loginData = new ServerLoginRequestData();
            
            loginData.login = login;
            loginData.password = pass;
            loginData.google_id = googleId;

            string postData = JsonConvert.SerializeObject(loginData);

            var bytes = System.Text.Encoding.UTF8.GetBytes(postData);

            UploadHandlerRaw uH = new UploadHandlerRaw(bytes);

            www.SetRequestHeader("Content-Type", "application/json");
            www.uploadHandler = uH;

            www.downloadHandler = new DownloadHandlerBuffer();
            // Waits for the login transfer; the reply is read only after it completes.
            yield return www.SendWebRequest();

            yield return www.isDone;
            try
            {
                ServerLoginData data = JsonConvert.DeserializeObject<ServerLoginData>(www.downloadHandler.text);

                // A non-zero errcode is only logged. The reply still goes to the callback, which
                // stores whatever token it holds.
                if (data.errcode != 0)
                {
                    Debug.LogError("Server error in ConnectCoroutine with code " + data.errcode);
                }

                if (callback != null)
                {
                    callback(data);
                }
            }
            catch (Exception)
            {
                Debug.Log("Problems with connect to server");
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo()
                {
                    TitleKey = "warning",
                    DescriptionKey = "server_connection_problem"
                }, 1, null, null);
            }
        }


        /// <summary>
        /// Same retry pattern as the static data load. Both popup actions restart this coroutine
        /// with the token and callback captured on the first call, so every retry uses that token,
        /// even if a new login has replaced it meanwhile.
        /// </summary>
        private IEnumerator GetProfileCoroutine(ServerToken token, Action<ServerProfile> callback)
        {
            UnityWebRequest www = UnityWebRequest.Get(URL + "/profile?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            // The whole profile body is logged on every call, including retries.
            Debug.LogFormat("Get profile data: {0}", www.downloadHandler.text);

            ServerProfile data = JsonConvert.DeserializeObject<ServerProfile>(www.downloadHandler.text);

            // A request that failed or timed out leaves no body: the player is told, and the
            // request is sent again when the popup closes, so the loading goes on.
            if (data == null)
            {
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo()
                {
                    TitleKey = "warning",
                    DescriptionKey = "server_connection_problem"
                }, 1, (confirmP) => StartCoroutine(GetProfileCoroutine(token, callback)), (cancelP) => StartCoroutine(GetProfileCoroutine(token, callback)));
                yield break;
            }

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in GetProfileCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        /// <summary>
        /// First step of the login chain. Its empty-reply retry keeps the chain from stopping at a
        /// dropped request.
        /// </summary>
        private IEnumerator GetStaticDataCoroutine(ServerToken token, Action<ServerStatic> callback)
        {
            UnityWebRequest www = UnityWebRequest.Get(URL + "static?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerStatic data = JsonConvert.DeserializeObject<ServerStatic>(www.downloadHandler.text);

            // A request that failed or timed out leaves no body: the player is told, and the
            // request is sent again when the popup closes, so the loading goes on.
            if (data == null)
            {
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo()
                {
                    TitleKey = "warning",
                    DescriptionKey = "server_connection_problem"
                }, 1, (confirmP) => StartCoroutine(GetStaticDataCoroutine(token, callback)), (cancelP) => StartCoroutine(GetStaticDataCoroutine(token, callback)));
                yield break;
            }

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in GetStaticDataCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        /// <summary>
        /// Posts zone, girl and win flag as a JSON body. The token goes in the query string.
        /// </summary>
        private IEnumerator GetZoneRewardCoroutine(ServerToken token, int zoneId, int girlId, bool isWin, Action<ServerMatchReward> callback)
        {
            UnityWebRequest www = new UnityWebRequest(URL + "reward?token=" + token.token, "POST");

            ServerZoneRewardPostData rewardData = new ServerZoneRewardPostData();
            rewardData.zone = zoneId;
            rewardData.girl = girlId;
            rewardData.win = isWin;

            string postData = JsonConvert.SerializeObject(rewardData);

            var bytes = System.Text.Encoding.UTF8.GetBytes(postData);

            UploadHandlerRaw uH = new UploadHandlerRaw(bytes);

            www.SetRequestHeader("Content-Type", "application/json");
            www.uploadHandler = uH;

            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            yield return www.isDone;

            // The errcode is only logged, and the parsed reward still reaches the callback, as in
            // most coroutines below.
            ServerMatchReward data = JsonConvert.DeserializeObject<ServerMatchReward>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in GetZoneRewardCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        /// <summary>
        /// A plain GET that carries only the token, so the server receives no match details.
        /// </summary>
        private IEnumerator StartGameCoroutine(ServerToken token, Action<ServerStartGame> callback)
        {
            UnityWebRequest www = UnityWebRequest.Get(URL + "start?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerStartGame data = JsonConvert.DeserializeObject<ServerStartGame>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in StartGameCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        /// <summary>
        /// The PUT body repeats the token that is already in the query string. Retries on an empty
        /// reply reuse the first token and callback.
        /// </summary>
        private IEnumerator UpdateProfileCoroutine(ServerToken token, Action<ServerUpdateProfile> callback)
        {
            UnityWebRequest www = UnityWebRequest.Put(URL + "profile/update?token=" + token.token, "token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerUpdateProfile data = JsonConvert.DeserializeObject<ServerUpdateProfile>(www.downloadHandler.text);
            
            // A request that failed or timed out leaves no body: the player is told, and the
            // request is sent again when the popup closes, so the loading goes on.
            if (data == null)
            {
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo()
                {
                    TitleKey = "warning",
                    DescriptionKey = "server_connection_problem"
                }, 1, (confirmP) => StartCoroutine(UpdateProfileCoroutine(token, callback)), (cancelP) => StartCoroutine(UpdateProfileCoroutine(token, callback)));
                yield break;
            }

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpdateProfileCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UpgradeUserSkillCoroutine(ServerToken token, int skillId, Action<ServerVoidData> callback)
        {
            // skillId is the only data sent; it becomes a path segment before the query string.
            UnityWebRequest www = UnityWebRequest.Put(URL + "skill/upgrade/" + skillId + "?token=" + token.token, "token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpgradeUserSkillCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator GetZoneRevenueCoroutine(ServerToken token, int zoneId, Action<ServerZoneRevenue> callback)
        {
            // The zone id goes into the path. The reply's zone_revenue list is what the handler
            // reads.
            UnityWebRequest www = UnityWebRequest.Get(URL + "revenue/" + zoneId + "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerZoneRevenue data = JsonConvert.DeserializeObject<ServerZoneRevenue>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in GetZoneRevenueCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        /// <summary>
        /// Unlike most coroutines, a parse failure does not stop the caller: the exception message
        /// is logged and the callback gets null. The callback is invoked inside the try, so an
        /// exception it throws is caught too, after which the callback is called again with null.
        /// </summary>
        private IEnumerator GetDynamicDataCoroutine(ServerToken token, Action<ServerDynamic> callback)
        {
            UnityWebRequest www = UnityWebRequest.Get(URL + "dynamic?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            try
            {
                ServerDynamic data = JsonConvert.DeserializeObject<ServerDynamic>(www.downloadHandler.text);

                if (data.errcode != 0)
                {
                    Debug.LogError("Server error in GetDynamicDataCoroutine with code " + data.errcode);
                }

                if (callback != null)
                {
                    callback(data);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);

                if (callback != null)
                {
                    callback(null);
                }
            }
        }

        private IEnumerator CompleteGameCoroutine(ServerToken token, int girlId, Action<ServerCompleteGame> callback)
        {
            // The girl id appears in the path and also at the start of the PUT body, ahead of the
            // token text.
            UnityWebRequest www = UnityWebRequest.Put(URL + "game/complete/" + girlId + "?token=" + token.token, girlId + "token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerCompleteGame data = JsonConvert.DeserializeObject<ServerCompleteGame>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in CompleteGameCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator StartDialogCoroutine(ServerToken token, int girlId, Action<ServerVoidData> callback)
        {
            // Only the girl id and token are sent. The handler does nothing with the reply.
            UnityWebRequest www = UnityWebRequest.Put(URL + "dialog/start/" + girlId + "?token=" + token.token, "token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in StartDialogCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UpdateSoftCurrencyCoroutine(ServerToken token, int count, Action<ServerVoidData> callback)
        {
            UnityWebRequest www = UnityWebRequest.Put(URL + "currency/soft/update/" + count + "?token=" + token.token, "token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            // The callback is skipped on a non-zero errcode. That is what keeps
            // UpdateSoftCurrencyEventHandler from changing the local balance when the server
            // refuses.
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpdateSoftCurrencyCoroutine with code " + data.errcode);
            }
            else if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator CompleteDialogCoroutine(ServerToken token, int girlId, bool correct, Action<ServerVoidData> callback)
        {
            // correct is appended with bool.ToString, so the path carries True or False.
            UnityWebRequest www = UnityWebRequest.Put(URL + "dialog/complete/" + girlId + "/" + correct + "?token=" + token.token, "token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in CompleteDialogCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator OpenGirlFactCoroutine(ServerToken token, int girlId, int factId, Action<ServerVoidData> callback)
        {
            // Both girl and fact ids are path segments. The PUT body is the token text with a
            // leading question mark.
            UnityWebRequest www = UnityWebRequest.Put(URL + "girl/fact/open/" + girlId + "/" + factId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in OpenGirlFactCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UpgradeGirlSkillCoroutine(ServerToken token, int girlId, int gemType, Action<ServerVoidData> callback)
        {
            // gemType is sent as an int path segment after the girl id.
            UnityWebRequest www = UnityWebRequest.Put(URL + "girl/skill/upgrade/" + girlId + "/" + gemType + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpgradeGirlSkillCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UpdateItemCountCoroutine(ServerToken token, int itemId, int count, Action<ServerVoidData> callback)
        {
            // A negative count is written into the path with its minus sign, for example
            // item/update/7/-3.
            UnityWebRequest www = UnityWebRequest.Put(URL + "item/update/" + itemId + "/" + count + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpdateItemCountCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator OpenGirlSuperGameCoroutine(ServerToken token, int girlId, int itemId, Action<ServerVoidData> callback)
        {
            // Girl id and item id are the only data sent. The reply is passed on whatever its
            // errcode.
            UnityWebRequest www = UnityWebRequest.Put(URL + "girl/supergame/" + girlId + "/" + itemId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in OpenGirlSuperGameCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UpdateHardCurrencyCoroutine(ServerToken token, int count, Action<ServerVoidData> callback)
        {
            UnityWebRequest www = UnityWebRequest.Put(URL + "currency/hard/update/" + count + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);

            // As with soft currency, the callback, and with it the local balance change, happens
            // only on errcode 0.
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpdateHardCurrencyCoroutine with code " + data.errcode);
            }
            else if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator OpenMessageCoroutine(ServerToken token, int messageId, Action<ServerIntValueData> callback)
        {
            UnityWebRequest www = UnityWebRequest.Put(URL + "message/open/" + messageId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            // The reply's int data becomes GettingOrder in the handler, so it must be parsed even
            // when errcode is non-zero.
            ServerIntValueData data = JsonConvert.DeserializeObject<ServerIntValueData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in OpenMessageCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator OpenPhotoCoroutine(ServerToken token, int photoId, Action<ServerVoidData> callback)
        {
            // Only the photo id is sent. OpenPhoto never starts this coroutine with a null id.
            UnityWebRequest www = UnityWebRequest.Put(URL + "photo/open/" + photoId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in OpenPhotoCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UpdateGallerySizeCoroutine(ServerToken token, int count, Action<ServerVoidData> callback)
        {
            // count goes into the path; the server applies it as the gallery resize amount.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/profile/update/gallerysize/" + count + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpdateGallerySizeCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator CompleteGirlStartDialogCoroutine(ServerToken token, int girlId, Action<ServerVoidData> callback)
        {
            // The girl id is the last path segment before the token query.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/girl/startdialog/complete/" + girlId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in CompleteGirlStartDialogCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator RefillEnergyCoroutine(ServerToken token, Action<ServerVoidData> callback)
        {
            // No data besides the token. The local refill target comes from the profile's
            // MaxEnergy.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/energy/refill?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in RefillEnergyCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }
        
        private IEnumerator UpdateNickNameCoroutine(ServerToken token, string nickName, Action<ServerVoidData> callback)
        {
            // The nickname is escaped with Uri.EscapeDataString, so spaces, slashes and other
            // reserved characters stay inside one path segment.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/profile/update/nickname/" + Uri.EscapeDataString(nickName) + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpdateNickNameCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        /// <summary>
        /// Posts package, product id and purchase token as JSON under the field names package,
        /// productid and ptoken.
        /// </summary>
        private IEnumerator CheckPurchaseCoroutine(ServerToken token, string package, string productId, string purchaseToken, Action<ServerVoidData> callback)
        {
            UnityWebRequest www = new UnityWebRequest(URL + "/purchase/check?token=" + token.token, "POST");

            ServerCheckPurchaseRequestData purchaseData = new ServerCheckPurchaseRequestData();
            purchaseData.package = package;
            purchaseData.productid = productId;
            purchaseData.ptoken = purchaseToken;

            string postData = JsonConvert.SerializeObject(purchaseData);

            var bytes = System.Text.Encoding.UTF8.GetBytes(postData);

            UploadHandlerRaw uH = new UploadHandlerRaw(bytes);

            www.SetRequestHeader("Content-Type", "application/json");
            www.uploadHandler = uH;

            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in CheckPurchaseCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UpdateGirlZoneCoroutine(ServerToken token, int girlId, ZoneType zoneId, Action<ServerVoidData> callback)
        {
            // (int)zoneId sends the numeric enum value rather than its name.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/girl/update/zone/" + girlId + "/" + (int)zoneId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpdateNickNameCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator CompleteTutorialStepCoroutine(ServerToken token, int tutorialStep, Action<ServerVoidData> callback)
        {
            // The step number is the only data sent. The handler runs even on a non-zero errcode.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/tutorial/complete/" + tutorialStep + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in CompleteTutorialStepCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UpdateProfileVersionCoroutine(ServerToken token, string version, Action<ServerVoidData> callback)
        {
            // Application.version is placed in the path as is.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/profile/update/version/" + version + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpdateProfileVersionCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UnlockZoneCoroutine(ServerToken token, int zoneId, Action<ServerVoidData> callback)
        {
            // Receives the zone already cast to int by UnlockZone.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/zone/unlock/" + zoneId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UnlockZoneCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UnlockGirlCoroutine(ServerToken token, int girlId, Action<ServerVoidData> callback)
        {
            // Used both for direct unlocks and for girl quest rewards; its reply is passed on
            // whatever its errcode.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/girl/unlock/" + girlId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UnlockGirlCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator UnlockGirlGiftCoroutine(ServerToken token, int girlId, int giftId, Action<ServerVoidData> callback)
        {
            // Girl id then gift id, matching the lookup order used by UnlockGirlGiftEventHandler.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/gift/unlock/" + girlId + "/" + giftId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UnlockGirlGiftCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator GetGuestIdCoroutine(Action<ServerGuestData> callback)
        {
            // The request carries no token, so it works before Connect. The reply's data is what
            // GetGuestId prefixes.
            UnityWebRequest www = UnityWebRequest.Get(URL + "/profile/guest");

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerGuestData data = JsonConvert.DeserializeObject<ServerGuestData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in GetGuestIdCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        /// <summary>
        /// A parse failure shows the connection popup and never calls back. An exception thrown by
        /// the callback also ends in that popup.
        /// </summary>
        private IEnumerator GetClientVersionCoroutine(Action<ServerClientVersionData> callback)
        {
            UnityWebRequest www = UnityWebRequest.Get(URL + "/client/version");

            yield return www.SendWebRequest();

            yield return www.isDone;

            try
            {
                ServerClientVersionData data = JsonConvert.DeserializeObject<ServerClientVersionData>(www.downloadHandler.text);

                if (data.errcode != 0)
                {
                    Debug.LogError("Server error in GetClientVersionCoroutine with code " + data.errcode);
                }

                if (callback != null)
                {
                    callback(data);
                }
            }
            catch (Exception)
            {
                Debug.Log("Problems with connect to server");
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo()
                {
                    TitleKey = "warning",
                    DescriptionKey = "server_connection_problem"
                }, 1, null, null);
            }
        }
        
        private IEnumerator LinkGPCoroutine(ServerToken token, string googleId, Action<ServerLinkGooglePlayData> callback)
        {
            // The Google id is placed in the path. The reply's int data goes back through LinkGP
            // to the caller.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/googleplay/link/" + googleId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerLinkGooglePlayData data = JsonConvert.DeserializeObject<ServerLinkGooglePlayData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in LinkGPCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator ResetProgressCoroutine(ServerToken token, Action<ServerVoidData> callback)
        {
            // Sends only the token. Local data is left unchanged by the empty handler.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/progress/reset?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in ResetProgressCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }
        
        private IEnumerator TakeQuestRewardCoroutine(ServerToken token, int questId, Action<ServerQuestData> callback)
        {
            // The reply type carries the int that TakeQuestReward passes to its caller.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/quest/reward/take/" + questId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerQuestData data = JsonConvert.DeserializeObject<ServerQuestData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in TakeQuestRewardCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }
        
        /// <summary>
        /// Posts quest id, goal id and progress value as JSON, with the token in the query string.
        /// </summary>
        private IEnumerator UpdateQuestCoroutine(ServerToken token, int questId, int goalId, int value, Action<ServerVoidData> callback)
        {
            UnityWebRequest www = new UnityWebRequest(URL + "/quest/update?token=" + token.token, "POST");

            ServerQuestUpdateRequestData questData = new ServerQuestUpdateRequestData();
            questData.quest_id = questId;
            questData.goal_id = goalId;
            questData.progress_value = value;

            string postData = JsonConvert.SerializeObject(questData);

            var bytes = System.Text.Encoding.UTF8.GetBytes(postData);

            UploadHandlerRaw uH = new UploadHandlerRaw(bytes);

            www.SetRequestHeader("Content-Type", "application/json");
            www.uploadHandler = uH;

            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpdateQuestCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }
        
        private IEnumerator OpenNewQuestCoroutine(ServerToken token, int questId, int goalId, Action<ServerVoidData> callback)
        {
            // Quest id and goal id are both path segments.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/quest/new/" + questId + "/" + goalId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in OpenNewQuestCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }
        
        private IEnumerator UpdateDailyQuestsCoroutine(ServerToken token, Action<ServerDailyQuests> callback)
        {
            // The whole ServerDailyQuests reply reaches the caller unchanged, even with a non-zero
            // errcode.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/quest/daily/update?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerDailyQuests data = JsonConvert.DeserializeObject<ServerDailyQuests>(www.downloadHandler.text);
            
            if (data.errcode != 0)
            {
                Debug.LogError("Server error in UpdateDailyQuestsCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator OpenIdleMessageCoroutine(ServerToken token, int girlId, Action<ServerIntValueData> callback)
        {
            // The girl id selects the idle message. The int reply is returned to the caller as is.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/message/idle/" + girlId + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerIntValueData data = JsonConvert.DeserializeObject<ServerIntValueData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in OpenIdleMessageCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator SetFavoritePhotoCoroutine(ServerToken token, int photoId, bool isFavorite, Action<ServerVoidData> callback)
        {
            // isFavorite is appended with bool.ToString, so the path carries True or False.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/photo/favorite/" + photoId + "/" + isFavorite + "?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerVoidData data = JsonConvert.DeserializeObject<ServerVoidData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in SetFavoritePhotoCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        private IEnumerator ClearDailyQuestsCoroutine(ServerToken token, Action<ServerBoolValueData> callback)
        {
            // The reply's bool data is what ClearDailyQuests hands to its caller.
            UnityWebRequest www = UnityWebRequest.Put(URL + "/quest/daily/clear?token=" + token.token, "?token=" + token.token);

            yield return www.SendWebRequest();

            yield return www.isDone;

            ServerBoolValueData data = JsonConvert.DeserializeObject<ServerBoolValueData>(www.downloadHandler.text);

            if (data.errcode != 0)
            {
                Debug.LogError("Server error in ClearDailyQuestsCoroutine with code " + data.errcode);
            }

            if (callback != null)
            {
                callback(data);
            }
        }

        #endregion
    }
}
