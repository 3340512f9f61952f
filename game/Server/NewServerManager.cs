/*
 * Routes every backend call of the game client. Each public action first passes
 * CheckInternetConnection, then builds a typed request whose item carries an action type string
 * and its data, and hands it to a coroutine that either adds it to the QueueResolver or sends it
 * at once with UnityWebRequest. A response with error_code 0 goes to a private handler. Most
 * handlers reload the profile with GetProfile(false, ...) and only then update quests, send
 * analytics and run the caller's callback. Init must run first, and authenticated calls need the
 * token that ConnectEventHandler stores.
 */
using Core;
using Data;
using Data.Localization;
using Facebook.Unity;
using Game.Match3;
using Map;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Server
{
    /// <summary>
    /// Single entry point for every backend call. Player actions, content and profile loads go
    /// through the request queue; analytics events are posted straight away. Most action handlers
    /// reload the profile before they update quests, analytics or run the caller's callback.
    /// </summary>
    public class NewServerManager : Singleton<NewServerManager>
    {
        /// <summary>
        /// The chosen base is joined to each path by plain string concatenation, with no separator
        /// added or removed. For example, an analytics post with a token goes to PROD_SERVER_URL +
        /// "api/log/" + "?key=" + token. Paths such as "/api/action/" are appended the same way.
        /// </summary>
        const string PROD_SERVER_URL = "https://api.example/";
        const string TEST_SERVER_URL = "https://test-api.example/";
        
        /// <summary>
        /// Backing field for Status. Every write in this class goes through the property setter, so
        /// OnStatusChanged sees each transition that this class makes, from Inited through
        /// Connecting and Connected to the three LoadContent steps.
        /// </summary>
        private ServerManagerStatus status;
        /// <summary>
        /// The setter does not compare the old and new values before raising OnStatusChanged.
        /// Assigning the current value again still notifies every listener with that same value, so
        /// listeners should tolerate repeats.
        /// </summary>
        public ServerManagerStatus Status { get { return status; } set { status = value; OnStatusChanged?.Invoke(value); } }
        /// <summary>
        /// Read only by Init in this class. Changing it after Init leaves URL as it was, so
        /// requests keep going to the base chosen when Init ran until Init is called again.
        /// </summary>
        public ServerURL ServerType;

        /// <summary>
        /// Base address that every request path is appended to. It is null until Init runs, and
        /// Init leaves it null for a ServerType it does not list. String concatenation with null
        /// gives just the path.
        /// </summary>
        private string URL;
        /// <summary>
        /// Created and started in Init. ServerPostCoroutine and ServerGetCoroutine only add items
        /// to it, so a queued request needs Init to have run first, while the direct coroutines do
        /// not touch it.
        /// </summary>
        private QueueResolver queueResolver;

        /// <summary>
        /// Session state shared by all requests. Token is read each time a request is built,
        /// ConnectEventHandler fills the credentials, the new-user flag and the id, and
        /// GetProfileEventHandler updates CurrentProfileHash.
        /// </summary>
        public Data.ServerData serverData;

        /// <summary>
        /// Raised at the end of a successful ConnectEventHandler with the session response. By then
        /// Token is stored and Status is already Connected, so listeners can send authenticated
        /// requests straight away.
        /// </summary>
        public event Action<ServerConnectResponse> OnConnected;
        /// <summary>
        /// Raised by LoadContent in the innermost profile callback, right after Status becomes
        /// DataLoaded. A server error in either load does not stop it, because both loads run their
        /// callback on any error code.
        /// </summary>
        public event Action OnServerDataLoaded;
        /// <summary>
        /// Raised by the direct coroutines ServerPostCoroutineNew and ServerGetCoroutineNew once
        /// the web request completes, before the body is parsed. It therefore fires even when
        /// parsing then fails and no callback runs.
        /// </summary>
        public event Action OnServerResponse;
        /// <summary>
        /// Raised by the direct coroutines just before their web request is sent. Together with
        /// OnServerResponse it brackets each direct send. Queued requests do not raise it from this
        /// class.
        /// </summary>
        public event Action OnServerRequest;
        /// <summary>
        /// Receives the new value on every Status assignment, so a listener can follow the whole
        /// connect and load sequence from Inited to DataLoaded.
        /// </summary>
        public event Action<ServerManagerStatus> OnStatusChanged;

        /// <summary>
        /// Must be called before any request. The queue resolver is created here, and URL is chosen
        /// from ServerType. A ServerType other than the two listed cases leaves URL unset, and
        /// every path is appended to it.
        /// </summary>
        public void Init()
        {
            // Taken before the switch, so serverData is set even when URL is not. All later token
            // reads and profile hash writes go through this object.
            serverData = MainInterface.Instance.PlayerData.ServerData;
            switch (ServerType)
            {
                case ServerURL.Production:
                    URL = PROD_SERVER_URL;
                    break;
                case ServerURL.Test:
                    URL = TEST_SERVER_URL;
                    break;
            }
            // Status reaches Inited before queueResolver is created. A status listener must not
            // queue a request from inside this notification, because AddToQueue would then have no
            // resolver to add to.
            Status = ServerManagerStatus.Inited;

            // A new resolver on each Init call. It receives this manager through its Init, and the
            // object returned is started with Run. From here on, queued requests have a target.
            queueResolver = new QueueResolver();
            queueResolver.Init(this).Run();
        }

        /// <summary>
        /// Builds one analytics record and posts it at once through ServerPostCoroutineNew, so it
        /// does not wait behind queued actions. The event type comes from an exact match on T. A
        /// subclass of a listed type, or any unlisted type, leaves `type` at its default and is
        /// still sent. T is inferred from the argument's static type.
        /// </summary>
        public void SendEvent<T>(T data) where T : BaseAnalyticEvent
        { 
            // A new item is built for every call. The data field holds the event already
            // serialized to a JSON string, so the outer request carries that JSON as a string
            // value rather than as a nested object.
            var analyticManagerRequestItem = new ServerAnalyticRequestItem();
            analyticManagerRequestItem.data = JsonConvert.SerializeObject(data);
            // These are independent checks with no else. Every listed type is distinct and each
            // comparison is exact, so at most one branch sets type. A new event needs both its
            // class and a matching AnalyticEventType value added here.
            if (typeof(T) == typeof(AnalyticLoginData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.login.ToString();
            }
            if (typeof(T) == typeof(AnalyticRegisterData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.register.ToString();
            }
            if (typeof(T) == typeof(AnalyticPayStartData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.pay_start.ToString();
            }
            if (typeof(T) == typeof(AnalyticSkipQuestData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.skip_quest.ToString();
            }
            if (typeof(T) == typeof(AnalyticTakeDailyRewardData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.take_daily_reward.ToString();
            }
            if (typeof(T) == typeof(AnalyticPayCompleteData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.pay_complete.ToString();
            }
            if (typeof(T) == typeof(AnalyticTutorCompleteData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.tutor_complete.ToString();
            }
            if (typeof(T) == typeof(AnalyticStartMatchData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.start_match.ToString();
            }
            if (typeof(T) == typeof(AnalyticCompleteMatchData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.complete_match.ToString();
            }
            if (typeof(T) == typeof(AnalyticOpenGirlFactData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.open_girl_fact.ToString();
            }
            if (typeof(T) == typeof(AnalyticUpgradeUserSkillData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.upgrade_user_skill.ToString();
            }
            if (typeof(T) == typeof(AnalyticUpgradeGirlSkillData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.upgrade_girl_skill.ToString();
            }
            if (typeof(T) == typeof(AnalyticShowUIScreenData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.show_ui_screen.ToString();
            }
            if (typeof(T) == typeof(AnalyticTalkGirlData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.talk_girl.ToString();
            }
            if (typeof(T) == typeof(AnalyticGetZoneRevenueData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.get_zone_revenue.ToString();
            }
            if (typeof(T) == typeof(AnalyticPurchaseExtraTurnsData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.purchase_extra_turns.ToString();
            }
            if (typeof(T) == typeof(AnalyticPurchaseItemData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.purchase_item.ToString();
            }
            if (typeof(T) == typeof(AnalyticGalleryResizeData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.gallery_resize.ToString();
            }
            if (typeof(T) == typeof(AnalyticUnlockSuperDateData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.unlock_super_date.ToString();
            }
            if (typeof(T) == typeof(AnalyticResetData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.reset.ToString();
            }
            if (typeof(T) == typeof(AnalyticUnlockZoneData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.unlock_zone.ToString();
            }
            if (typeof(T) == typeof(AnalyticBuyEnergyData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.buy_energy.ToString();
            }
            if (typeof(T) == typeof(AnalyticUnlockGirldData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.unlock_girl.ToString();
            }
            if (typeof(T) == typeof(AnalyticNewQuestData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.new_quest.ToString();
            }
            if (typeof(T) == typeof(AnalyticTakeQuestRewardData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.take_quest_reward.ToString();
            }
            if (typeof(T) == typeof(AnalyticBuyGiftData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.buy_gift.ToString();
            }
            if (typeof(T) == typeof(AnalyticShowAdsData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.show_ads.ToString();
            }
            if (typeof(T) == typeof(AnalyticGetAdsRewardData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.get_ads_reward.ToString();
            }
            if (typeof(T) == typeof(AnalyticUnlockPartOfSuperDateData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.unlock_part_of_super_date.ToString();
            }
            if (typeof(T) == typeof(AnalyticShowRateMeData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.show_rate_me.ToString();
            }
            if (typeof(T) == typeof(AnalyticSendRateMeData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.send_rate_me.ToString();
            }
            if (typeof(T) == typeof(AnalyticUsePromoData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.use_promo.ToString();
            }
            if (typeof(T) == typeof(AnalyticCancelPromoData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.cancel_promo.ToString();
            }
            if (typeof(T) == typeof(AnalyticAffectionRewardData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.affection_reward.ToString();
            }
            if (typeof(T) == typeof(AnalyticRefillGirlEnergyData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.refill_girl_energy.ToString();
            }
            if (typeof(T) == typeof(AnalyticRollGachaData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.roll_gacha.ToString();
            }
            if (typeof(T) == typeof(AnalyticFinishLoadingResourceData))
            {
                // The two loading events map to the wire names start_loading and finish_loading,
                // which do not follow their class names. A search by class name will not find
                // these values.
                analyticManagerRequestItem.type = AnalyticEventType.finish_loading.ToString();
            }
            if (typeof(T) == typeof(AnalyticStartLoadingResourceData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.start_loading.ToString();
            }
            if (typeof(T) == typeof(AnalyticFinishAdsData))
            {
                analyticManagerRequestItem.type = AnalyticEventType.finish_ads.ToString();
            }

            // The analytics item is the only field set on the wrapper, which is the request type
            // ServerPostCoroutineNew serializes as the body.
            var analyticManagerRequest = new ServerAnalyticRequest
            {
                item = analyticManagerRequestItem
            };
            // Started directly rather than queued, so an event can reach the server before an
            // action queued earlier. An empty or null token posts to the bare path.
            // SendEventEventHandler has an empty body, so a parsed response leads nowhere.
            StartCoroutine(ServerPostCoroutineNew<ServerAnalyticRequest, ServerAnalyticResponse>(serverData.Token, analyticManagerRequest, "api/log/", SendEventEventHandler));
        }

        #region Pulic 

        /// <summary>
        /// Gates every request on device reachability. While offline it disables match-3 input and
        /// shows a popup. Confirming or cancelling the popup runs the check again, so the request
        /// is retried until the network is back or the app stops. `callback` runs exactly once, and
        /// only when reachable.
        /// </summary>
        private void CheckInternetConnection(Action callback)
        {
            // Only the device's reachability flag is read. A network that is reachable but cannot
            // reach this server passes the check, and the request goes ahead.
            try
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    // Input stays disabled for as long as the popup is open. Both buttons
                    // re-enable it before checking again, so a second offline check disables it
                    // again.
                    MainInterface.Instance.PlayerData.Match3Data.Interactable = false;
                    // Each button handler calls this method again with the same callback. Every
                    // retry that is still offline shows a fresh popup, and the request body is
                    // built only when a check finally passes.
                    Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo()
                    {
                        TitleKey = "warning",
                        DescriptionKey = "check_internet_connection",
                    }, 1, confirmP =>
                    {
                        MainInterface.Instance.PlayerData.Match3Data.Interactable = true;
                        CheckInternetConnection(callback);
                    }, cancelP =>
                    {
                        MainInterface.Instance.PlayerData.Match3Data.Interactable = true;
                        CheckInternetConnection(callback);
                    });
                }
                else
                {
                    // The callback runs inside the try. An exception thrown while building or
                    // starting the request is therefore caught below as well, together with one
                    // from the reachability check or the popup.
                    callback?.Invoke();
                }
            }
            catch (Exception)
            {
                // Shown for any exception in the try block, including one thrown by callback. No
                // retry is scheduled and callback is not run again, so the pending action does not
                // happen and its caller gets no callback.
                Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.InformPopup, new InformPopupInfo()
                {
                    TitleKey = "warning",
                    DescriptionKey = "server_connection_problem",
                }, 1);
            }
        }

        /// <summary>
        /// Fetched without a token, so it works before Connect. The handler always runs; `callback`
        /// gets the version only when error_code is 0.
        /// </summary>
        public void GetClientVersion(Action<string> callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Queued GET with an empty token, so no key is added to the path. This lets the
                // version check run before Connect has stored a session.
                StartCoroutine(ServerGetCoroutine<ServerGetClientVersionResponse>(string.Empty, $"/api/version/",
                    response =>
                    {
                        // The handler body is empty. Calling it before the error check has no
                        // effect on what callback receives.
                        GetClientVersionEventHandler(response);
                        if (response.error_code == 0)
                        {
                            // item is read only when error_code is 0, so a failure response that
                            // has no item never reaches this member access.
                            callback?.Invoke(response.item.client_version);
                        }
                    }));
            });
        }

        /// <summary>
        /// Sets Status to Connecting once reachability passes, before the request is queued. On
        /// failure the session fields and Status are left untouched, but `callback` still runs, so
        /// callers must check the connection state themselves.
        /// </summary>
        public void Connect(string login, string password, string userId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                Status = ServerManagerStatus.Connecting;
                // userId is sent as google_id next to login and password. All three go in a single
                // request item under the session path rather than the action path.
                var connectRequest = new ServerConnectRequest
                {
                    item = new ServerConnectRequestGoogleData
                    {
                        login = login,
                        password = password,
                        google_id = userId
                    },
                };
                // Queued with an empty token, because the session key is what this response
                // returns. Any token stored from an earlier session is not sent here.
                StartCoroutine(ServerPostCoroutine<ServerConnectRequest, ServerConnectResponse>(string.Empty, connectRequest, $"/api/session/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // login and password are passed along so the handler can store them
                            // next to the new token. A non-zero error_code skips the handler and
                            // leaves the previous session values in place.
                            ConnectEventHandler(response, login, password);
                        }

                        callback?.Invoke();
                    }));
            });
        }

        /// <summary>
        /// Content must load before the full profile, and Status steps through LoadingStaticData,
        /// then LoadingDynamicData, then DataLoaded. Both inner calls run their callback even on a
        /// server error code, so DataLoaded and OnServerDataLoaded are raised even when a load
        /// failed. Only a dropped request, such as a parse failure, stops the chain.
        /// </summary>
        public void LoadContent()
        {
            // Set before GetStaticData's reachability check. Status therefore reads
            // LoadingStaticData while any offline popup is open.
            Status = ServerManagerStatus.LoadingStaticData;
            // The nesting fixes the order. The profile request is created only inside the content
            // callback, so the profile parser runs after the content has been parsed.
            GetStaticData(() =>
            {
                Status = ServerManagerStatus.LoadingDynamicData;
                // true asks the profile parser for a full update, the same value
                // ResetProgressEventHandler passes after a reset.
                GetProfile(true, () =>
                {
                    Status = ServerManagerStatus.DataLoaded;
                    // Listeners run right after Status becomes DataLoaded. By then both handlers
                    // have run, if their responses succeeded.
                    OnServerDataLoaded?.Invoke();
                });
            });
        }

        /// <summary>
        /// Reloads the player profile. `fullUpdate` is passed to the profile parser and decides how
        /// much local state it replaces. Action handlers pass false; LoadContent and ResetProgress
        /// pass true. `callback` runs whatever the error code, but not if the request is lost.
        /// </summary>
        public void GetProfile(bool fullUpdate = true, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // The empty start value is replaced at once. The profile path is fixed, and the
                // token is added afterwards by the GET coroutine.
                string path = string.Empty;
                path = $"/api/profile/";
                // Uses the direct GET, not the queue. A reload started by an action handler
                // therefore runs at once instead of waiting behind later queued actions.
                // fullUpdate is not passed to the coroutine, so the coroutine's own default picks
                // the "?key=" form of the URL.
                StartCoroutine(ServerGetCoroutineNew<ServerProfileResponse>(serverData.Token, path,
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // Parsing and the hash update happen only on success. On a failure
                            // code the previous local profile stays as it was.
                            GetProfileEventHandler(response, fullUpdate);
                        }

                        // This runs on error too. Every action handler chained on GetProfile
                        // therefore still updates quests, sends analytics and calls its caller
                        // back when the reload fails, working from the previous profile.
                        callback?.Invoke();
                    }));
            });
        }

        /// <summary>
        /// Static content is requested with the current token, which may be empty before Connect.
        /// `callback` runs on error as well as on success.
        /// </summary>
        public void GetStaticData(Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Unlike GetProfile, this goes through the queue, so the content load waits behind
                // any requests queued earlier.
                StartCoroutine(ServerGetCoroutine<ServerStaticDataResponse>(serverData.Token, $"/api/content/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // On a failure code the previously parsed content stays. The callback
                            // below still runs, so LoadContent or ResetProgressEventHandler moves
                            // on to the profile.
                            GetStaticDataEventHandler(response);
                        }

                        callback?.Invoke();
                    }));
            });
        }

        /// <summary>
        /// `callback` runs only when error_code is 0. On failure the caller gets no signal.
        /// </summary>
        public void UpdateOneSignalId(string userId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // As with every action, the type string selects the operation on the shared
                // /api/action/ endpoint. Here data carries only the OneSignal id.
                var updateOneSignalId = new ServerUpdateOnesignalIdRequest
                {
                    item = new ServerUpdateOneSignalIdRequestItem
                    {
                        type = "update_one_signal_id",
                        data = new ServerUpdateOneSignalIdRequestData
                        {
                            one_signal_id = userId,
                        }
                    }
                };
                // No handler runs. A success only invokes callback, and no profile reload follows.
                StartCoroutine(ServerPostCoroutine<ServerUpdateOnesignalIdRequest, ServerBaseResponse>(serverData.Token, updateOneSignalId, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            callback?.Invoke();
                        }
                    }));
            });
        }


        /// <summary>
        /// Requested without a token. The handler always runs; the content string reaches
        /// `callback` only on success.
        /// </summary>
        public void GetLocalization(Action<string> callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Queued GET with an empty token, like GetClientVersion, so it can run before a
                // session exists.
                StartCoroutine(ServerGetCoroutine<ServerGetLocalizationResponse>(string.Empty, $"/api/localization/",
                    response =>
                    {
                        GetLocalizationEventHandler(response);
                        if (response.error_code == 0)
                        {
                            // item.content is read only after the error check, so a failure
                            // response that has no item is never dereferenced here.
                            callback?.Invoke(response.item.content);
                        }
                    }));
            });
        }

        /// <summary>
        /// `mode` is not sent to the server. It is used only locally, after the profile reload, for
        /// analytics. Nothing is called back when the server returns an error.
        /// </summary>
        public void StartGame(MatchGameMode mode, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Void request item with data null. The server receives only the start_game type
                // and no arguments.
                var startGameRequest = new ServerStartGameRequest
                {
                    item = new ServerActionVoidRequestItem
                    {
                        type = "start_game",
                        data = null,
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerStartGameRequest, ServerActionResponse>(serverData.Token, startGameRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // mode travels only to the handler. After the reload it picks the date
                            // level for analytics and is sent as the game type.
                            StartGameEventHandler(response, mode, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// `isWin` and `isSuperDating` are passed back to `callback` with the response, so the
        /// caller does not have to keep them.
        /// </summary>
        public void CompleteGame(int girlId, int zoneId, bool isWin, bool isSuperDating, Action<ServerCompleteGameResponse, bool, bool> callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Four values make up the payload. The win and super-dating flags are also kept in
                // the closure for the caller's callback.
                var completeGameRequest = new ServerCompleteGameRequest
                {
                    item = new ServerCompleteGameRequestItem
                    {
                        type = "complete_game",
                        data = new ServerCompleteGameRequestData
                        {
                            girl_id = girlId,
                            zone_id = zoneId,
                            is_win = isWin,
                            is_super_dating = isSuperDating,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerCompleteGameRequest, ServerCompleteGameResponse>(serverData.Token, completeGameRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // All four inputs go to the handler. Quest updates and the girl
                            // position refresh run there before this inner lambda.
                            CompleteGameEventHandler(response, girlId, zoneId, isWin, isSuperDating, () =>
                            {
                                // response is the action reply captured by the closure, not the
                                // reloaded profile. The caller can read reward details from it
                                // while local data is already refreshed.
                                callback?.Invoke(response, isWin, isSuperDating);
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// `softWalue` is sent as `count`. The server decides the actual amount.
        /// </summary>
        public void AddAdditionalCurrencyForWinAndAds(int softWalue, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                var request = new ServerAddAdditionalCurrencyForWinAndAdsRequest
                {
                    item = new ServerAddAdditionalCurrencyForWinAndAdsRequestItem
                    {
                        type = "add_additional_currency_for_win_and_ads",
                        data = new ServerAddAdditionalCurrencyForWinAndAdsRequesData
                        {
                            count = softWalue,
                        }
                    },
                };
                // The handler only reloads the profile before calling back. No quest or analytics
                // update follows this currency grant.
                StartCoroutine(ServerPostCoroutine<ServerAddAdditionalCurrencyForWinAndAdsRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            AddAdditionalCurrencyForWinAndAdsEventHandler(response, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void StartDialog(int gilrId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // The girl id is the whole payload.
                var startDialogRequest = new ServerStartDialogRequest
                {
                    item = new ServerStartDialogRequestItem
                    {
                        type = "start_dialog",
                        data = new ServerStartDialogRequestData
                        {
                            girl_id = gilrId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerStartDialogRequest, ServerActionResponse>(serverData.Token, startDialogRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler counts the dialog toward SpendEnergy after the reload,
                            // then runs this lambda, which forwards to the caller.
                            StartDialogEventHandler(response, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// `softCurrencyReward` is not sent to the server; it only feeds the talk_girl analytics
        /// event.
        /// </summary>
        public void CompleteDialog(int gilrId, bool isCorrect, int softCurrencyReward, System.Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // girl_id and is_correct make up the payload. The soft reward stays on the client.
                var completeDialogRequest = new ServerCompleteDialogRequest
                {
                    item = new ServerCompleteDialogRequestItem
                    {
                        type = "complete_dialog",
                        data = new ServerCompleteDialogRequestData
                        {
                            girl_id = gilrId,
                            is_correct = isCorrect,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerCompleteDialogRequest, ServerCompleteDialogResponse>(serverData.Token, completeDialogRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // isCorrect goes to the handler for the Dialog quest and the analytics
                            // record, and softCurrencyReward for the analytics record.
                            CompleteDialogEventHandler(response, isCorrect, softCurrencyReward, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void OpenGirlFact(int girlId, int factId, System.Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Both ids are sent, and both are passed on to the handler.
                var openGirlFact = new ServerOpenGirlFactRequest
                {
                    item = new ServerOpenGirlFactRequestItem
                    {
                        type = "open_girl_fact",
                        data = new ServerOpenGirlFactRequestData
                        {
                            girl_id = girlId,
                            fact_id = factId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerOpenGirlFactRequest, ServerActionResponse>(serverData.Token, openGirlFact, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // girlId and factId are passed on, so the handler can report and count
                            // the fact without reading anything from the response.
                            OpenGirlFactEventHandler(response, girlId, factId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void CompleteGirlStartDialog(int gilrId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // The girl id is the only data, and the handler just reloads the profile before
                // calling back.
                var completeStartDialogRequst = new ServerCompleteGirlStartDialogRequest
                {
                    item = new ServerCompleteGirlStartDialogRequestItem
                    {
                        type = "complete_girl_start_dialog",
                        data = new ServerCompleteGirlStartDialogRequestData
                        {
                            girl_id = gilrId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerCompleteGirlStartDialogRequest, ServerActionResponse>(serverData.Token, completeStartDialogRequst, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            CompleteGirlStartDialogEventHandler(response, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// Only `girl_id` goes to the server; `zoneId` is carried through to the handler.
        /// </summary>
        public void UpdateGirlZone(int girlId, int zoneId, System.Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                var updateZoneRequest = new ServerUpdateGirlZoneRequest
                {
                    item = new ServerUpdateGirlZoneRequestItem
                    {
                        type = "update_girl_zone",
                        data = new ServerUpdateGirlZoneRequestData
                        {
                            girl_id = girlId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerUpdateGirlZoneRequest, ServerActionResponse>(serverData.Token, updateZoneRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler only reloads the profile; no local zone change or quest
                            // update is made for this action.
                            UpdateGirlZoneEventHandler(response, girlId, zoneId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void GetZoneRevenue(int zoneId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Collects the revenue of one zone, with the zone id as the only data.
                var request = new ServerGetZoneRevenueRequest
                {
                    item = new ServerGetZoneRevenueRequestItem
                    {
                        type = "get_zone_revenue",
                        data = new ServerGetZoneRevenueRequestData
                        {
                            zone_id = zoneId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerGetZoneRevenueRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // After the reload, the handler counts one GetZoneRevenue for zoneId
                            // and then runs this lambda.
                            GetZoneRevenueEventHander(response, zoneId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void UnlockZone(int zoneId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // One zone id per request. The local availability flag is set by the handler, and
                // only after the server accepts the unlock.
                var unlockZoneRequest = new ServerUnlockZoneRequest
                {
                    item = new ServerUnlockZoneRequestItem
                    {
                        type = "unlock_zone",
                        data = new ServerUnlockZoneRequestData
                        {
                            zone_id = zoneId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerUnlockZoneRequest, ServerActionResponse>(serverData.Token, unlockZoneRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // zoneId lets the handler find the zone in content, mark it available
                            // and rebuild the zones before this lambda runs.
                            UnlockZoneEventHandler(response, zoneId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void CompleteTutorialStep(int stepId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // The step id is the only data.
                var completeTutorialStepRequest = new ServerCompleteTutorialStepRequest
                {
                    item = new ServerCompleteTutorialStepRequestItem
                    {
                        type = "complete_tutorial_step",
                        data = new ServerCompleteTutorialStepRequestData
                        {
                            tutorial_step_id = stepId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerCompleteTutorialStepRequest, ServerActionResponse>(serverData.Token, completeTutorialStepRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The same stepId goes to the tutorial manager and to both analytics
                            // sinks, so local and reported progress match the step that was sent.
                            CompleteTutorialStepEventHandler(response, stepId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// The handler stores the nickname locally, without a profile reload, then invokes
        /// `callback`.
        /// </summary>
        public void UpdateNickname(string nickname, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                var updateNicknameRequest = new ServerUpdateNicknameRequest
                {
                    item = new ServerUpdateNicknameRequestItem
                    {
                        type = "update_nickname",
                        data = new ServerUpdateNicknameRequestData
                        {
                            nickname = nickname,
                        }
                    },
                };

                // The nickname is sent unchanged. Nothing here trims or validates it.
                StartCoroutine(ServerPostCoroutine<ServerUpdateNicknameRequest, ServerActionResponse>(serverData.Token, updateNicknameRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler sets the local nickname without a reload, so callback
                            // runs as soon as the response has been parsed.
                            UpdateNicknameEventHandler(response, nickname, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void RefillEnergy(Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Void item with data null. The energy analytics and quest updates are made by the
                // handler after the reload.
                var refillEnergyRequest = new ServerRefillEnergyRequest
                {
                    item = new ServerActionVoidRequestItem
                    {
                        type = "refill_energy",
                        data = null,
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerRefillEnergyRequest, ServerActionResponse>(serverData.Token, refillEnergyRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            RefillEnergyEventHandler(response, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void AddEnergy(int value, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // value is sent as given. The parsed ServerAddEnergyResponse is not read by the
                // handler, which only reloads.
                var addEnergyReques = new ServerAddEnergyRequest
                {
                    item = new ServerAddEnergyRequestItem
                    {
                        type = "add_energy",
                        data = new ServerAddEnergyRequestData
                        {
                            value = value,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerAddEnergyRequest, ServerAddEnergyResponse>(serverData.Token, addEnergyReques, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The caller is called back only after the profile reload, so it sees
                            // the new energy in local data.
                            AddEnergyEventHandler(response, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void RefillGirlEnergy(int girlId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // The girl id is the only data.
                var request = new ServerRefillGirlEnergyRequest
                {
                    item = new ServerRefillGirlEnergyRequestItem
                    {
                        type = "refill_girl_energy",
                        data = new ServerRefillGirlEnergyRequestData
                        {
                            girl_id = girlId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerRefillGirlEnergyRequest, ServerRefillGirlEnergyResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler hands the caller's callback straight to GetProfile.
                            RefillGirlEnergyEventHandler(response, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// The enum's integer value is what the server receives as `reward_group`. Reordering
        /// VideoRewardGroup changes the request.
        /// </summary>
        public void GetVideoReward(VideoRewardGroup group, Action<ServerGetVideoRewardResponse> callback = null)
        {
            CheckInternetConnection(() =>
            {
                var getRewardRequest = new ServerGetVideoRewardRequest
                {
                    item = new ServerGetVideoRewardRequestItem
                    {
                        type = "take_video_reward",
                        data = new ServerGetVideoRewardRequestData
                        {
                            reward_group = (int)group,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerGetVideoRewardRequest, ServerGetVideoRewardResponse>(serverData.Token, getRewardRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // group reaches the handler, which only reloads the profile.
                            GetVideoRewardEventHandler(response, group, () =>
                            {
                                // The caller gets the action response after the profile reload, so
                                // it can show the reward while local data already includes it.
                                callback?.Invoke(response);
                            });
                        }
                    }));
            });
        }

        public void SetFavoritePhoto(int photoId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // photoId is the only data.
                var request = new ServerSetPhavoritePhotoRequest
                {
                    item = new ServerSetPhavoritePhotoRequestItem
                    {
                        type = "set_favorite_photo",
                        data = new ServerSetPhavoritePhotoRequestData
                        {
                            photo_id = photoId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerSetPhavoritePhotoRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler reloads the profile, so the new favourite reaches local
                            // data from the server rather than from photoId.
                            SetFavoritePhotoEventHandler(response, photoId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// `rewrite` is passed through as an int.
        /// </summary>
        public void LinkGP(int rewrite, string googleId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // rewrite and google_play_id are both sent.
                var request = new ServerLinkGPRequest
                {
                    item = new ServerLinkGPRequestItem
                    {
                        type = "link_google_play",
                        data = new ServerLinkGPRequestData
                        {
                            rewrite = rewrite,
                            google_play_id = googleId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerLinkGPRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler only reloads the profile, so the link shows up locally
                            // through the parsed profile.
                            LinkGPEventHandler(response, rewrite, googleId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void BuyExtraTurns(int power, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // power is the caller's current purchase level, sent as is.
                var request = new ServerBuyExtraTurnsRequest
                {
                    item = new ServerBuyExtraTurnsRequestItem
                    {
                        type = "buy_extra_turns",
                        data = new ServerBuyExtraTurnsRequestData
                        {
                            power = power,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerBuyExtraTurnsRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // power comes first, matching the handler's parameter order. The
                            // handler stores power + 1 and prices the purchase from it.
                            BuyExtraTurnsEventHandler(power, response, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void ResetProgress(Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Void item with data null. A reset takes no arguments.
                var request = new ServerResetProgressRequest
                {
                    item = new ServerActionVoidRequestItem
                    {
                        type = "reset_progress",
                        data = null,
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerResetProgressRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler reloads content and the full profile before calling
                            // back, so the caller sees reset data.
                            ResetProgressEventHandler(response, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// The UI is locked before queuing and unlocked as soon as any response arrives, before the
        /// error check. A request lost to a parse failure leaves the UI locked.
        /// </summary>
        public void UpdateGallerySize(UIBuyGalleryElement.BuyGalleryData buyGalleryData, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Locked after the reachability check passes, so the offline popup that may come
                // before it is not under this lock.
                Singleton<UIManager>.Instance.LockUI(true);
                var request = new ServerUpdateGallerySizeRequest
                {
                    item = new ServerUpdateGallerySizeRequestItem
                    {
                        type = "update_gallery_size",
                        data = new ServerUpdateGallerySizeRequestData
                        {
                            size = buyGalleryData.size,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerUpdateGallerySizeRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        // Unlocked before the error check, so a rejected resize also releases the
                        // UI. On success the quests and callback run after the unlock.
                        Singleton<UIManager>.Instance.LockUI(false);
                        if (response.error_code == 0)
                        {
                            // buyGalleryData goes to the handler for its price and currency type,
                            // which the response does not supply.
                            UpdateGallerySizeEventHandler(buyGalleryData, response, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void PurchaseItem(int itemId, int count, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Both item id and count are sent.
                var request = new ServerPurchaseItemRequest
                {
                    item = new ServerPurchaseItemRequestItem
                    {
                        type = "purchase_item",
                        data = new ServerPurchaseItemRequestData
                        {
                            item_id = itemId,
                            count = count,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerPurchaseItemRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // itemId and count let the handler look up the content price after the
                            // reload and multiply it by the count.
                            PurchaseItemEventHandler(response, itemId, count, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void UseItem(int itemId, int count, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Both item id and count are sent.
                var request = new ServerUseItemRequest
                {
                    item = new ServerUseItemRequestItem
                    {
                        type = "use_item",
                        data = new ServerUseItemRequestData
                        {
                            item_id = itemId,
                            count = count,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerUseItemRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler counts count toward SpendItems for itemId after the
                            // reload.
                            UseItemEventHandler(response, itemId, count, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// `callback` runs only on success, with no profile reload.
        /// </summary>
        public void SendEmail(string subject, string body, System.Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // subject and body are sent exactly as given.
                var request = new ServerSendEmailRequest
                {
                    item = new ServerSendEmailRequestItem
                    {
                        type = "send_email",
                        data = new ServerSendEmailRequestData
                        {
                            subject = subject,
                            body = body,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerSendEmailRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            callback?.Invoke();
                        }
                    }));
            });
        }

        public void UpgradeUserSkill(int skillId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // The skill id is the only data.
                var upgradeSkillRequest = new ServerUpgradeUserSkillRequest
                {
                    item = new ServerUpgradeUserSkillRequestItem
                    {
                        type = "upgrade_user_skill",
                        data = new ServerUpgradeUserSkillRequestData
                        {
                            skill_id = skillId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerUpgradeUserSkillRequest, ServerActionResponse>(serverData.Token, upgradeSkillRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler counts the upgrade, then reads its cost from content
                            // after the reload.
                            UpgradeUserSkillEventHandler(response, skillId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void UpgradeGirlSkill(int girlId, int gemId, bool isForce, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // girl_id, gem_id and is_force are sent together.
                var request = new ServerUpgradeGirlSkillRequest
                {
                    item = new ServerUpgradeGirlSkillRequestItem
                    {
                        type = "upgrade_girl_skill",
                        data = new ServerUpgradeGirlSkillRequestData
                        {
                            girl_id = girlId,
                            gem_id = gemId,
                            is_force = isForce,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerUpgradeGirlSkillRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // Only girlId and gemId reach the handler, which finds the cost of the
                            // next gem level before starting the reload.
                            UpgradeGirlSkillEventHandler(response, girlId, gemId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        public void UnlockGirl(int girlId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // The girl id is the only data.
                var unlockGirlRequest = new ServerUnlockGirlRequest
                {
                    item = new ServerUnlockGirlRequestItem
                    {
                        type = "unlock_girl",
                        data = new ServerUnlockGirlRequestData
                        {
                            girl_id = girlId,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerUnlockGirlRequest, ServerActionResponse>(serverData.Token, unlockGirlRequest, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler sends the unlock analytics after the reload, then calls
                            // back.
                            UnlockGirlEventHandler(response, girlId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// `is_owned` is always sent as true.
        /// </summary>
        public void UnlockGirlGift(int girlId, int giftId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // The girl id and gift id are sent with is_owned.
                var request = new ServerUnlockGirlGiftRequest
                {
                    item = new ServerUnlockGirlGiftRequestItem
                    {
                        type = "unlock_girl_gift",
                        data = new ServerUnlockGirlGiftRequestData
                        {
                            girl_id = girlId,
                            gift_id = giftId,
                            is_owned = true,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerUnlockGirlGiftRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // girlId and giftId let the handler find the gift's price in content
                            // for analytics and spend progress.
                            UnlockGirlGiftEventHandler(response, girlId, giftId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// The item id comes from `itemToUnlock`; the full object, including its Count, is kept for
        /// the handler.
        /// </summary>
        public void OpenGirlSuperGame(int girlId, ItemToUnlock itemToUnlock, bool isForce, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // isForce goes both to the server and to the handler.
                var request = new ServerOpenGirlSuperGameRequest
                {
                    item = new ServerOpenGirlSuperGameRequestItem
                    {
                        type = "open_girl_super_game",
                        data = new ServerOpenGirlSuperGameRequestData
                        {
                            girl_id = girlId,
                            item_id = itemToUnlock.ItemsId,
                            is_force = isForce,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerOpenGirlSuperGameRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler needs isForce and the required Count to split the spend
                            // between items and hard currency.
                            OpenGirlSuperGameEventHandler(response, girlId, itemToUnlock, isForce, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// The handler only reloads the profile; no local quest state is changed here.
        /// </summary>
        public void UpdateQuestGoal(int goalId, int goalProgress, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // The goal id and its progress are sent as given.
                var request = new ServerUpdateQuestGoalRequest
                {
                    item = new ServerUpdateQuestGoalRequestItem
                    {
                        type = "update_quest_goal",
                        data = new ServerUpdateQuestGoalRequestData
                        {
                            goal_id = goalId,
                            goal_progress = goalProgress,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerUpdateQuestGoalRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            UpdateQuestGoalEventHandler(response, goalId, goalProgress, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// On success the lock is released only after the profile reload, just before the
        /// callback; on an error code at once, with no callback. The callback receives the new
        /// quest id the server returned, which may be null.
        /// </summary>
        public void TakeQuestReward(int questId, bool isForce, System.Action<int?> callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Locked after the reachability check. The lock then stays in place while the
                // handler's profile reload runs, including any offline popup that the reload
                // shows.
                Singleton<UIManager>.Instance.LockUI(true);
                var request = new ServerTakeQuestRewardRequest
                {
                    item = new ServerTakeQuestRewardRequestItem
                    {
                        type = "take_quest_reward",
                        data = new ServerTakeQuestRewardRequestData
                        {
                            quest_id = questId,
                            is_force = isForce,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerTakeQuestRewardRequest, ServerTakeQuestRewardResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        // On success, the unlock is deferred into the handler's callback, after
                        // the reward and new-quest analytics have been sent.
                        if (response.error_code == 0)
                        {
                            TakeQuestRewardEventHandler(response, questId, () =>
                            {
                                Singleton<UIManager>.Instance.LockUI(false);
                                // new_quest_id from the action response is passed on. If that
                                // quest exists in content, the handler has already sent its
                                // new_quest record.
                                callback?.Invoke(response.item.new_quest_id);
                            });
                        }
                        else
                        {
                            // An error response does not go through the handler path, so the lock
                            // is released here.
                            Singleton<UIManager>.Instance.LockUI(false);
                        }
                    }));
            });
        }

        /// <summary>
        /// The UI is locked only after reachability passes. The handler and callback run on any
        /// error code. `callback` gets success as error_code == 0 plus the server's is_test flag,
        /// which is read from `response.item` even on failure.
        /// </summary>
        public void CheckGooglePurchase(string bundleId, string apiKey, string receipt, string signature, System.Action<bool, bool> callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Locked only once reachability passes. The lock stays through the handler's
                // profile reload and is released just before the callback.
                Singleton<UIManager>.Instance.LockUI(true);
                var request = new ServerCheckGooglePurchaseRequest
                {
                    item = new ServerCheckGooglePurchaseRequestItem
                    {
                        type = "check_google_purchase",
                        data = new ServerCheckGooglePurchaseRequestData
                        {
                            bundle_id = bundleId,
                            api_key = apiKey,
                            receipt = receipt,
                            signature = signature,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerCheckGooglePurchaseRequest, ServerCheckGooglePurchaseResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        // There is no error check before the handler, so a rejected validation
                        // still reloads the profile before the UI unlocks.
                        CheckGooglePurchaseEventHandler(response, bundleId, apiKey, receipt, signature, () =>
                        {
                            Singleton<UIManager>.Instance.LockUI(false);
                            // Both flags are read after the reload. Callers learn whether
                            // validation passed only from the first flag.
                            callback?.Invoke(response.error_code == 0, response.item.is_test);
                        });
                    }));
            });
        }

        /// <summary>
        /// The UI is locked before the reachability check, so it stays locked while the offline
        /// popup is shown. Otherwise this follows CheckGooglePurchase: the handler runs on any
        /// error code, and success is reported through the callback flag.
        /// </summary>
        public void CheckIOSPurchase(string bundleId, string receipt, bool isSandbox, System.Action<bool, bool> callback = null)
        {
            // Locked before the reachability check, so the lock also covers the time an offline
            // popup is open.
            Singleton<UIManager>.Instance.LockUI(true);
            CheckInternetConnection(() =>
            {
                var request = new ServerCheckIOSPurchaseRequest
                {
                    item = new ServerCheckIOSPurchaseRequestItem
                    {
                        type = "check_ios_purchase",
                        data = new ServerCheckIOSPurchaseRequestData
                        {
                            bundle_id = bundleId,
                            receipt = receipt,
                            is_sandbox = isSandbox,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerCheckIOSPurchaseRequest, ServerCheckIOSPurchaseResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        // Same flow as the Google check: the handler runs on any error code and
                        // reloads the profile before the UI unlocks.
                        CheckIOSPurchaseEventHandler(response, bundleId, receipt, () =>
                        {
                            Singleton<UIManager>.Instance.LockUI(false);
                            callback?.Invoke(response.error_code == 0, response.item.is_test);
                        });
                    }));
            });
        }

        public void UpdatePromo(int promoId, bool hide, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // promoId is sent as current_promo_id, together with the hide flag.
                var request = new ServerUpdatePromoRequest
                {
                    item = new ServerUpdatePromoRequestItem
                    {
                        type = "update_promo",
                        data = new ServerUpdatePromoRequestData
                        {
                            current_promo_id = promoId,
                            hide = hide,
                        }
                    },
                };
                StartCoroutine(ServerPostCoroutine<ServerUpdatePromoRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler only reloads the profile before calling back.
                            UpdatePromoEventHandler(response, promoId, hide, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// On success the lock is released inside the handler, after the profile reload; on an
        /// error code at once, with no callback.
        /// </summary>
        public void TakeAffectionReward(int affectionId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Locked after reachability passes. It is released either inside the handler's
                // callback or in the error branch below.
                Singleton<UIManager>.Instance.LockUI(true);
                var request = new ServerTakeAffectionRewardRequest
                {
                    item = new ServerTakeAffectionRewardRequestItem
                    {
                        type = "take_affection_reward",
                        data = new ServerTakeAffectionRewardRequestData
                        {
                            affection_id = affectionId,
                        }
                    }
                };
                StartCoroutine(ServerPostCoroutine<ServerTakeAffectionRewardRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The lambda passed here is never null. The handler's null check
                            // therefore always passes from this call, and its affection analytics
                            // run on every successful take.
                            TakeAffectionRewardEventHandler(response, affectionId, () =>
                            {
                                Singleton<UIManager>.Instance.LockUI(false);
                                callback?.Invoke();
                            });
                        }
                        else
                        {
                            Singleton<UIManager>.Instance.LockUI(false);
                        }
                    }));
            });
        }

        public void SaveOutfit(int girlId, int outfitId, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // outfitId is sent in the item_id field, next to the girl id.
                var request = new ServerSaveOutfitRequest
                {
                    item = new ServerSaveOutfitRequestItem
                    {
                        type = "save_outfit",
                        data = new ServerSaveOutfitRequestData
                        {
                            girl_id = girlId,
                            item_id = outfitId,
                        }
                    }
                };
                StartCoroutine(ServerPostCoroutine<ServerSaveOutfitRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // The handler reloads the profile, then calls back through an explicit
                            // null check.
                            SaveOutfitEventHandler(response, girlId, outfitId, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// Only the action type is sent. `rewardType` and `day` are used solely for analytics.
        /// </summary>
        public void TakeDailyReward(string rewardType, int day, Action callback = null)
        {
            CheckInternetConnection(() =>
            {
                // Void item with data null. No reward type or day is sent, so the server chooses
                // the reward itself.
                var request = new ServerTakeDailyRewardRequest
                {
                    item = new ServerActionVoidRequestItem
                    {
                        type= "take_daily_reward",
                        data = null
                    }
                };
                StartCoroutine(ServerPostCoroutine<ServerTakeDailyRewardRequest, ServerActionResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // rewardType and day come first in the handler's parameters. They feed
                            // the daily reward analytics record only.
                            TakeDailyRewardEventHandler(rewardType, day, response, () =>
                            {
                                callback?.Invoke();
                            });
                        }
                    }));
            });
        }

        /// <summary>
        /// `is_test` is always false from here.
        /// </summary>
        public void RollGatcha(int rollCount, bool isForce, System.Action<List<ServerRollGatchaResponseReward>> callback = null)
        {
            CheckInternetConnection(() =>
            {
                // rollCount is sent as times, together with is_force.
                var request = new ServerRollGatchaRequest
                {
                    item = new ServerRollGatchaRequestItem 
                    { 
                        type = "roll_gacha",
                        data = new ServerRollGatchaRequestData
                        {
                            times = rollCount,
                            is_force = isForce,
                            is_test = false,
                        } 
                    }
                };
                StartCoroutine(ServerPostCoroutine<ServerRollGatchaRequest, ServerRollGatchaResponse>(serverData.Token, request, $"/api/action/",
                    response =>
                    {
                        if (response.error_code == 0)
                        {
                            // rollCount and isForce reach the handler for the analytics record,
                            // which also picks the reported price from the count.
                            RollGatchaEventHandler(response, rollCount, isForce, () =>
                            {
                                // The reward list comes from the action response and reaches the
                                // caller only after the profile reload.
                                callback?.Invoke(response.item.rewards);
                            });
                        }
                    }));
            });
        }
        #endregion

        #region Private

       /// <summary>
       /// The profile hash is kept only when the server sends one. A null profile_version leaves
       /// the previous hash in place.
       /// </summary>
       private void GetProfileEventHandler(ServerProfileResponse profile, bool fullUpdate)
        {
            // Parsing writes into the shared StaticData. Later handlers read that data for their
            // quest and analytics lookups, so they must run after this call.
            StaticData.Data.ParseServerProfileData(profile, fullUpdate);
            // Listeners are notified after parsing, so they read the new profile.
            MainInterface.Instance.PlayerData.MainData.InvokeDataChanged();
            if (profile.profile_version != null)
            {
                serverData.CurrentProfileHash = profile.profile_version;
            }
        }

        /// <summary>
        /// Stores the session credentials and flags first, then sets Status to Connected. It then
        /// resolves a referrer and sends the register or login analytics. OnConnected fires last in
        /// this method. When the Facebook lookup is still pending, the analytics events are sent
        /// after OnConnected.
        /// </summary>
        private void ConnectEventHandler(ServerConnectResponse session, string login, string password)
        {
            // Every later request takes its `key` from this token, so nothing authenticated may be
            // sent before a successful connect.
            serverData.Token = session.item.key;
            // The credentials are stored next to the token, so serverData holds the values of the
            // last successful connect.
            serverData.Login = login;
            serverData.Password = password;
            // IsNewUser and Id are stored before the analytics below, which read both from
            // serverData rather than from the response.
            serverData.IsNewUser = session.item.is_new_user;
            serverData.Id = session.item.player_id;

            // The promo popup flag is reset on every connect. New users get the calendar popup and
            // icon turned off; returning users get them turned on.
            PlayerPrefs.SetInt("ShowPromoPopup", 1);
            if (session.item.is_new_user)
            {
                PlayerPrefs.SetInt("ShowCalendarPopup", 0);
                PlayerPrefs.SetInt("ShowCalendarIcon", 0);
            }
            else
            {
                PlayerPrefs.SetInt("ShowCalendarPopup", 1);
                PlayerPrefs.SetInt("ShowCalendarIcon", 1);
            }

            // Connected is set before the referrer lookup starts. Status listeners therefore run
            // before any login or register analytics are sent.
            Status = ServerManagerStatus.Connected;
            // Shared by both referrer paths so the register or login event is sent exactly once
            // per connect, with whichever referrer won.
            Action<string> sendEvents = refLink =>
            {
                // Logs whichever referrer was chosen, including an empty one.
                Debug.Log($"Send events reflink: {refLink}");
                Action<bool> analyticAction = isNewUser =>
                {
                    if (isNewUser)
                    {
                        // The register and login records carry the same fields. nickname is the
                        // Google Play user name when GooglePlayManager reports IsAuth, and empty
                        // otherwise.
                        SendEvent<AnalyticRegisterData>(new AnalyticRegisterData
                        {
                            platform = SystemInfo.operatingSystem,
                            ref_link = refLink,
                            ip = IPManager.GetIP(ADDRESSFAM.IPv4),
                            client_version = Application.version,
                            device = SystemInfo.deviceModel,
                            nickname = Singleton<GooglePlayManager>.Instance.IsAuth ? Social.localUser.userName : string.Empty,
                        });
                    }
                    else
                    {
                        SendEvent<AnalyticLoginData>(new AnalyticLoginData
                        {
                            platform = SystemInfo.operatingSystem,
                            ref_link = refLink,
                            ip = IPManager.GetIP(ADDRESSFAM.IPv4),
                            client_version = Application.version,
                            device = SystemInfo.deviceModel,
                            nickname = Singleton<GooglePlayManager>.Instance.IsAuth ? Social.localUser.userName : string.Empty,
                        });
                    }

                    // DevToDev is initialised with the server player id here. Its custom events
                    // below therefore come after login or register and after serverData.Id is set.
                    Singleton<MainInterface>.Instance.DevToDevInit(serverData.Id.ToString());

                    // A new parameter set for each connect. It holds the client version and,
                    // through socialPlatform, "google" or an empty string depending on IsAuth.
                    var customEventParams = new DevToDev.CustomEventParams();
                    customEventParams.AddParam("clientVersion", Application.version);
                    customEventParams.AddParam("socialPlatform", Singleton<GooglePlayManager>.Instance.IsAuth ? "google" : "");
                    // The event name follows the same new-user flag as the backend record, so both
                    // sinks agree on registration versus login.
                    DevToDev.Analytics.CustomEvent(isNewUser ? "registration" : "login", customEventParams);
                };
                // Reads IsNewUser from serverData, which ConnectEventHandler set from this
                // session's response.
                analyticAction.Invoke(serverData.IsNewUser);
            };
            // Declared outside both branches, so the Facebook callback can still overwrite it
            // after this method has returned.
            string referrer = "";
            // Referrer precedence. A non-organic AppsFlyer install is turned into UTM fields and
            // sent immediately. Otherwise a stored "referrer" pref is used, or
            // "utm_medium=organic" for an organic install. A non-empty Facebook deep link then
            // replaces either of those. With no source at all the referrer is an empty string.
            var conversionData = AppsFlyerTrackerCallbacks.data;
            // af_status is compared with the exact strings "Non-organic" and "Organic". Null data,
            // or any other status, falls through to the stored pref and then to an empty referrer.
            if (conversionData != null && conversionData.af_status != null && conversionData.af_status == "Non-organic")
            {
                // Example: campaign "c1", af_sub1 "m", af_sub2 "s", af_sub3 "x" gives
                // utm_campaign=c1&utm_medium=m&utm_source=s&utm_content=x.
                referrer =
                    $"utm_campaign={conversionData.campaign}&utm_medium={conversionData.af_sub1}&utm_source={conversionData.af_sub2}&utm_content={conversionData.af_sub3}";
                // Invoked synchronously. On this path the analytics go out before OnConnected, and
                // the Facebook lookup is never made.
                sendEvents.Invoke(referrer);
            }
            else
            {
                // PlayerPrefs.GetString returns an empty string when the key is missing, which
                // lets the organic fallback below apply.
                referrer = PlayerPrefs.GetString("referrer");
                // A stored referrer wins over the organic marker. "utm_medium=organic" is used
                // only when no referrer is stored.
                if (!string.IsNullOrEmpty(referrer))
                    Debug.Log($"AnalyticRegisterData Referrer = {referrer}");
                else if (conversionData != null && conversionData.af_status == "Organic")
                    referrer = $"utm_medium=organic";
                // The event is sent only from inside this callback. If GetFacebookReferrer never
                // calls back, no register or login analytics are sent on this path.
                Singleton<FacebookManager>.Instance.GetFacebookReferrer(deep =>
                {
                    if (!string.IsNullOrEmpty(deep))
                    {
                        // An empty or null deep link keeps the referrer chosen above. Example: a
                        // stored referrer with an empty deep link is sent unchanged.
                        referrer = deep;
                    }
                    sendEvents.Invoke(referrer);
                });
            }

            // Listeners receive the same response the handler read. Token, Login, Password,
            // IsNewUser and Id are already stored when they run.
            OnConnected?.Invoke(session);
        }

        private void GetStaticDataEventHandler(ServerStaticDataResponse staticData)
        {
            // Called only for a successful content response. It fills the shared StaticData that
            // the profile parser and all later lookups use.
            StaticData.Data.ParseServerStaticData(staticData);
        }

        private void GetClientVersionEventHandler(ServerGetClientVersionResponse response)
        {
        }

        private void SendEventEventHandler(ServerAnalyticResponse response)
        {
        }

        private void GetLocalizationEventHandler(ServerGetLocalizationResponse response)
        {
        }

        /// <summary>
        /// The order matters. The profile reload runs first, so the analytics read the selected
        /// girl and date levels from fresh data. Then the quest progress is counted and the map is
        /// prepared, and the caller's callback runs last.
        /// </summary>
        private void StartGameEventHandler(ServerActionResponse response, MatchGameMode mode, Action callback = null)
        {
            // A partial reload runs before any analytics, so SelectedGirl, SelectedZone and
            // CurrentDateCount reflect the match that was just started.
            GetProfile(false, () =>
            {
                // date_level depends on mode: SuperGame reports CurrentSuperDate, and every other
                // mode reports CurrentDate. game_type is the enum's integer value.
                SendEvent<AnalyticStartMatchData>(new AnalyticStartMatchData
                {
                    girl_id = MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id,
                    game_type = (int)mode,
                    current_date_count = Data.StaticData.Data.Profile.CurrentDateCount,
                    date_level = mode == MatchGameMode.SuperGame ? MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentSuperDate : MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentDate,
                    zone_id = (int)MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.Id,
                });

                // These levels are sent 1-based. Example: CurrentDate 0 is sent as dateLevel 1,
                // while the backend record above sends the raw 0.
                var eventParams = D2D.CreateCustom()
                    .Add("zone", MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.TitleKey.GetDefault())
                    .Add("girl", MainInterface.Instance.PlayerData.MainData.SelectedGirl.Name.GetDefault())
                    .Add("dateLevel", MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentDate + 1)
                    .Add("superDateLevel", MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentSuperDate + 1)
                    .Add("gameType", mode.ToString())
                    .Add("item", MainInterface.Instance.PlayerData.MainData.SelectedPowerUp.ToString());
                // The "item" param starts as the enum name and is overwritten with the item's
                // localized title when a matching power-up item exists.
                if (MainInterface.Instance.PlayerData.MainData.SelectedPowerUp != PowerUpType.None)
                {
                    // Takes the first content item of type PowerUp whose PowerUpType matches the
                    // selection. With no match, the enum name stays as the "item" value.
                    var itemData = StaticData.Data.Items.FirstOrDefault(x => x.Type == ItemType.PowerUp && x.PowerUpType == MainInterface.Instance.PlayerData.MainData.SelectedPowerUp);
                    if (itemData != null)
                    {
                        eventParams.Add("item", itemData.TitleKey.GetDefault());
                    }
                }
                // Sent only after the "item" value is settled.
                eventParams.Send("startMatch");

                // A match start counts as 4 energy toward SpendEnergy quests.
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendEnergy, StaticConsts.MATCH_ENERGY_COST);

                // The map is prepared after the quest update and before the callback, so the
                // caller sees a prepared map.
                Singleton<MapGameplayManager>.Instance.PrepareMap();

                callback?.Invoke();
            });
        }

        /// <summary>
        /// Rewards are counted toward quests only after the profile reload, and only when the
        /// response lists items or photos. A null or empty list adds no progress.
        /// </summary>
        private void CompleteGameEventHandler(ServerCompleteGameResponse response, int girlId, int zoneId, bool isWin, bool isSuperDating, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // Each null check guards the next access. A missing item or items list, or an
                // empty one, skips the loop.
                if (response.item != null && response.item.items != null && response.item.items.Count > 0)
                {
                    int rewardsCount = 0;
                    foreach (var reward in response.item.items)
                    {
                        // Every reward item advances two goals: GetItemFromDate and CollectItem.
                        // Both use the item's count and id.
                        rewardsCount += reward.count;
                        // Example: a reward with count 2 and item_id 7 passes 2 and id 7 to
                        // GetItemFromDate and then to CollectItem.
                        Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.GetItemFromDate, reward.count, reward.item_id);
                        Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.CollectItem, reward.count, reward.item_id);
                    }
                }

                if (response.item != null && response.item.photos != null && response.item.photos.Count > 0)
                {
                    // The progress passed is the number of photos. Example: three photos in the
                    // response pass 3 to OpenPhoto.
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.OpenPhoto, response.item.photos.Count);
                }

                // Girl positions are refreshed after every completed game, whether or not there
                // were rewards.
                Singleton<MapGameplayManager>.Instance.GetNewGirlPositions();

                // Runs after the girl positions are requested, so the caller sees the refreshed
                // map state.
                callback?.Invoke();
            });
        }

        private void AddAdditionalCurrencyForWinAndAdsEventHandler(ServerActionResponse response, Action callback = null)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Starting a dialog counts as 1 energy toward SpendEnergy.
        /// </summary>
        private void StartDialogEventHandler(ServerActionResponse response, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // Counted after the reload. A failed start never gets here, because the caller
                // checks error_code before calling this handler.
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendEnergy, StaticConsts.DIALOG_ENERGY_COST);
                callback?.Invoke();
            });
        }

        /// <summary>
        /// The analytics event is sent immediately, not after the reload. It can therefore leave
        /// before the profile refresh finishes, and it is sent even if the reload request is lost.
        /// </summary>
        private void CompleteDialogEventHandler(ServerCompleteDialogResponse response, bool isCorrect, int softCurrencyReward, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // Only correct answers advance Dialog quests, keyed to the currently selected girl
                // rather than the id sent to the server.
                if (isCorrect)
                {
                    // Progress is 1 per correct answer, keyed by the selected girl's Id when the
                    // reload finishes.
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.Dialog, 1, MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id);
                }
                callback?.Invoke();
            });

            // zone_id and girl_id come from the current selection when this line runs, before the
            // reload has finished.
            Singleton<NewServerManager>.Instance.SendEvent<AnalyticTalkGirlData>(new AnalyticTalkGirlData
            {
                girl_id = MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id,
                zone_id = (int)MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.Id,
                is_correct = isCorrect,
                g_soft = softCurrencyReward,
            });
        }

        /// <summary>
        /// Analytics and OpenFact quest progress are keyed by the ids the caller passed, not by
        /// values from the response.
        /// </summary>
        private void OpenGirlFactEventHandler(ServerActionResponse response, int girlId, int factId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                SendEvent<AnalyticOpenGirlFactData>(new AnalyticOpenGirlFactData
                {
                    girl_id = girlId,
                    fact_id = factId,
                });
                // One fact counts as 1 toward OpenFact for that girl id.
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.OpenFact, 1, girlId);
                callback?.Invoke();
            });
        }

        private void CompleteGirlStartDialogEventHandler(ServerActionResponse response, Action callback = null)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        private void UpdateGirlZoneEventHandler(ServerActionResponse response, int girlId, int zoneId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        private void GetZoneRevenueEventHander(ServerActionResponse response, int zoneId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // One collection counts as 1 for that zone id, whatever amount was collected.
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.GetZoneRevenue, 1, zoneId);
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Marks the zone available locally and rebuilds the zones after the profile reload. Only
        /// Hotel, NightClub and Beach have an unlock quest. An id missing from the content skips
        /// everything but the callback.
        /// </summary>
        private void UnlockZoneEventHandler(ServerActionResponse response, int zoneId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // zoneId is compared with the integer value of each zone's Id enum.
                var zoneInfo = StaticData.Data.Zones.FirstOrDefault(x => (int)x.Id == zoneId);
                if (zoneInfo != null)
                {
                    switch (zoneInfo.Id)
                    {
                        case ZoneType.Hotel:
                            Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.UnlockHotel, 1);
                            break;
                        case ZoneType.NightClub:
                            Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.UnlockNighClub, 1);
                            break;
                        case ZoneType.Beach:
                            Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.UnlockBeach, 1);
                            break;
                    }
                    // Set locally before PrepareZones, so the rebuild shows the zone as available
                    // whatever the reload parsed.
                    zoneInfo.IsAvaliable = true;
                    Singleton<MapGameplayManager>.Instance.PrepareZones();
                }
                callback?.Invoke();
            });
        }

        /// <summary>
        /// The local tutorial step is completed only after the server accepts it and the profile
        /// reload finishes. The step is then reported to both backend and DevToDev analytics.
        /// </summary>
        private void CompleteTutorialStepEventHandler(ServerActionResponse response, int stepId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // Runs after the reload and before analytics, so the local tutorial advances only
                // once the server has stored the step.
                Singleton<TutorialManager>.Instance.CompleteTutorialStep(stepId, true);
                SendEvent<AnalyticTutorCompleteData>(new AnalyticTutorCompleteData
                {
                    tutorial_step = stepId
                });
                // The same step id goes to DevToDev's tutorial call after the backend record.
                DevToDev.Analytics.Tutorial(stepId);
                callback?.Invoke();
            });
        }

        private void UpdateNicknameEventHandler(ServerActionResponse response, string nickname, Action callback = null)
        {
            // Set only on success and without a reload, so the local name is exactly the string
            // that was sent.
            MainInterface.Instance.PlayerData.MainData.Nickname = nickname;
            callback?.Invoke();
        }

        private void AddEnergyEventHandler(ServerAddEnergyResponse response, Action callback = null)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Unlike the other handlers, the caller's callback is passed straight to the profile
        /// reload.
        /// </summary>
        private void RefillGirlEnergyEventHandler(ServerRefillGirlEnergyResponse response, Action callback = null)
        {
            // callback may be null. GetProfile invokes it with ?.Invoke, so no check is needed
            // here.
            GetProfile(false, callback);
        }

        /// <summary>
        /// The analytics event reports a fixed crystal cost of 20. The SpendHardCurrency quest uses
        /// the content value EnergyRefillCost. The two may differ if the content changes.
        /// </summary>
        private void RefillEnergyEventHandler(ServerActionResponse response, Action callback = null)
        {
            GetProfile(false, () =>
            {
                SendEvent<AnalyticBuyEnergyData>(new AnalyticBuyEnergyData
                {
                    s_crystals = StaticConsts.REFILL_ENERGY_PRICE
                });
                // Each refill counts 1 toward RechargeEnergy, and the content refill cost counts
                // toward hard-currency spend.
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.RechargeEnergy, 1);
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendHardCurrency, StaticData.Data.Consts.EnergyRefillCost);
                callback?.Invoke();
            });
        }

        private void GetVideoRewardEventHandler(ServerGetVideoRewardResponse response, VideoRewardGroup videoRewardGroup, Action callback = null)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        private void SetFavoritePhotoEventHandler(ServerActionResponse response, int photoId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        private void LinkGPEventHandler(ServerActionResponse response, int rewrite, string googleId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        /// <summary>
        /// The purchased power level is advanced before the reload. Buying at power 0 sets
        /// BuyTurnsPower to 1, which the next purchase sends as its power.
        /// </summary>
        private void BuyExtraTurnsEventHandler(int power, ServerActionResponse response, Action callback = null)
        {
            // Set before the reload starts, so the new level holds even if the reload fails or
            // waits for reachability.
            MainInterface.Instance.PlayerData.Match3Data.BuyTurnsPower = power + 1;
            GetProfile(false, () =>
            {
                // The cost grows by a factor of 1.5 per power level and is truncated to an int.
                // Example: ExtraMovesCost 10 and power 2 give 10 × 2.25 = 22.5, counted as 22.
                int cost = (int)(StaticData.Data.Consts.ExtraMovesCost * Math.Pow(1.5, power));
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendHardCurrency, cost);
                callback?.Invoke();
            });
        }

        /// <summary>
        /// A reset reloads content and then the full profile, like LoadContent, but without
        /// changing Status. It then hides the calendar popup and icon, as for a new user.
        /// </summary>
        private void ResetProgressEventHandler(ServerActionResponse response, Action callback = null)
        {
            // Content is reloaded first and then the full profile, so the profile parser works
            // against the reset content.
            GetStaticData(() =>
            {
                GetProfile(true, () =>
                {
                    // Both prefs are set after the reload, just before the caller's callback.
                    PlayerPrefs.SetInt("ShowCalendarPopup", 0);
                    PlayerPrefs.SetInt("ShowCalendarIcon", 0);

                    callback?.Invoke();
                });
            });
        }

        /// <summary>
        /// The price is reported to analytics as soft or crystals depending on the currency type;
        /// the other field is 0. It is counted toward the matching spend quest. ResizeGallery
        /// advances by 1 regardless of currency.
        /// </summary>
        private void UpdateGallerySizeEventHandler(UIBuyGalleryElement.BuyGalleryData buyGalleryData, ServerActionResponse response, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // The size, currency type and price come from the caller's data, not from the
                // response.
                SendEvent<AnalyticGalleryResizeData>(new AnalyticGalleryResizeData()
                {
                    resize_value = buyGalleryData.size,
                    currencies = buyGalleryData.type.ToString(),
                    s_soft = buyGalleryData.type == CurrencyType.Soft ? buyGalleryData.price : 0,
                    s_crystals = buyGalleryData.type == CurrencyType.Hard ? buyGalleryData.price : 0
                });
                if (buyGalleryData.type == CurrencyType.Hard)
                {
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendHardCurrency, buyGalleryData.price);
                }
                if (buyGalleryData.type == CurrencyType.Soft)
                {
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendSoftCurrency, buyGalleryData.price);
                }
                // Each resize counts 1, whatever its size or price.
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.ResizeGallery, 1);
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Spend progress is derived from the content price, not from the response. Example: cost
        /// 50 in soft currency, count 3 gives 150 SpendSoftCurrency. A currency type other than
        /// Soft or Hard adds no spend progress.
        /// </summary>
        private void PurchaseItemEventHandler(ServerActionResponse reponse, int itemId, int count, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // Looked up after the reload. An id missing from content adds no spend progress,
                // but callback still runs.
                var itemStaticData = StaticData.Data.Items.FirstOrDefault(x => x.Id == itemId);
                if (itemStaticData != null)
                {
                    switch (itemStaticData.CostCurrencyType)
                    {
                        case CurrencyType.Soft:
                            Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendSoftCurrency, itemStaticData.Cost * count);
                            break;
                        case CurrencyType.Hard:
                            Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendHardCurrency, itemStaticData.Cost * count);
                            break;
                    }
                }
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Used items advance SpendItems by `count` for that item id.
        /// </summary>
        private void UseItemEventHandler(ServerActionResponse response, int itemId, int count, Action callback = null)
        {
            GetProfile(false, () =>
            {
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendItems, count, itemId);
                callback?.Invoke();
            });
        }

        /// <summary>
        /// The cost is read after the reload, from the upgrade whose level equals the skill's
        /// CurrentUpgrade. The reloaded profile is expected to point at the level just bought.
        /// </summary>
        private void UpgradeUserSkillEventHandler(ServerActionResponse response, int skillId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // Counted before the lookup, so UpgradeUserSkill advances even when the skill is
                // not in content.
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.UpgradeUserSkill, 1, skillId);
                var skill = StaticData.Data.UserSkills.FirstOrDefault(x => x.Id == skillId);
                if (skill != null)
                {
                    // Level is matched against the reloaded CurrentUpgrade. If no level matches,
                    // the soft-currency spend is skipped.
                    var skillUpgradeLevel = skill.Upgrades.FirstOrDefault(x => x.Level == skill.CurrentUpgrade);
                    if (skillUpgradeLevel != null)
                    {
                        Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendSoftCurrency, skillUpgradeLevel.UpgradeCost);
                    }
                }
                callback?.Invoke();
            });
        }

        /// <summary>
        /// The next gem level is found before the reload, as CurrentUpgradeLevel + 1 in the
        /// pre-upgrade data, so its item cost is known. Quest progress uses that captured level
        /// after the reload. If nothing is found, no progress is added.
        /// </summary>
        private void UpgradeGirlSkillEventHandler(ServerActionResponse response, int girlId, int gemId, Action callback = null)
        {
            // Read before the reload, so the lookup sees the girl's pre-upgrade gem levels.
            var girlStaticData = StaticData.Data.Girls.FirstOrDefault(x => x.Id == girlId);
            Data.Upgrade currentUpgradeLevel = null;
            if (girlStaticData != null)
            {
                // gemId is matched against the integer value of each gem upgrade's UpgradeType.
                var gemUpgradeLevel = girlStaticData.GemUpgrades.FirstOrDefault(x => (int)x.UpgradeType == gemId);
                if (gemUpgradeLevel != null)
                {
                    // Example: CurrentUpgradeLevel 2 selects the upgrade with UpgradeLevel 3. Its
                    // ItemCounts and ItemId are later counted as spent.
                    currentUpgradeLevel = gemUpgradeLevel.Upgrades.FirstOrDefault(x => x.UpgradeLevel == gemUpgradeLevel.CurrentUpgradeLevel + 1);
                }
            }

            GetProfile(false, () =>
            {
                if (currentUpgradeLevel != null)
                {
                    // The captured level is used as found before the reload, whatever the reload
                    // changed in the girl's data.
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendItems, currentUpgradeLevel.ItemCounts, currentUpgradeLevel.ItemId);
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.UpgradeGirlSkill, 1, girlId);
                }
                callback?.Invoke();
            });
        }

        private void UnlockGirlEventHandler(ServerActionResponse response, int girlId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                Singleton<NewServerManager>.Instance.SendEvent<AnalyticUnlockGirldData>(new AnalyticUnlockGirldData
                {
                    girl_id = girlId,
                });
                callback?.Invoke();
            });
        }

        /// <summary>
        /// BuyGirlGift advances even when the gift is not found in content. The analytics event and
        /// hard-currency spend need both the girl and the gift to be found.
        /// </summary>
        private void UnlockGirlGiftEventHandler(ServerActionResponse response, int girlId, int giftId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // Counted before the lookups, so every successful unlock adds 1 even when the girl
                // or the gift is not in content.
                Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.BuyGirlGift, 1);
                var girlData = StaticData.Data.Girls.FirstOrDefault(x => x.Id == girlId);
                if (girlData != null)
                {
                    var giftData = girlData.Gifts.FirstOrDefault(x => x.Id == giftId);
                    if (giftData != null)
                    {
                        // s_crystals and the hard-currency spend below both use the gift's
                        // CurrencyCostValue.
                        SendEvent<AnalyticBuyGiftData>(new AnalyticBuyGiftData
                        {
                            gift_id = giftId,
                            s_crystals = giftData.CurrencyCostValue,
                            girl_id = girlId
                        });
                        Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendHardCurrency, giftData.CurrencyCostValue);
                    }
                }
                callback?.Invoke();
            });
        }

        /// <summary>
        /// With force, the owned items are counted as spent, and the shortfall is priced at 3 hard
        /// currency per item. Example: 5 needed, 2 owned gives 2 items spent and 9 hard currency.
        /// Without force, the full required count is spent.
        /// </summary>
        private void OpenGirlSuperGameEventHandler(ServerActionResponse response, int girlId, ItemToUnlock itemToUnlock, bool isForce, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // The content item is looked up by the same id that was sent. An id missing from
                // content adds no spend progress.
                var itemStaticData = StaticData.Data.Items.FirstOrDefault(x => x.Id == itemToUnlock.ItemsId);
                if (itemStaticData != null)
                {
                    if (isForce)
                    {
                        // Example: 4 required and 4 owned give a shortfall of 0, so SpendItems
                        // gets 4 and SpendHardCurrency gets 0.
                        int deficientCount = itemToUnlock.Count - itemStaticData.Count;
                        Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendItems, itemStaticData.Count, itemStaticData.Id);
                        Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendHardCurrency, deficientCount * StaticConsts.COLLECTABLE_ITEM_COST);
                    }
                    else
                    {
                        // Without force, the required Count and ItemsId from itemToUnlock are used
                        // directly, not the content values.
                        Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SpendItems, itemToUnlock.Count, itemToUnlock.ItemsId);
                    }
                }
                callback?.Invoke();
            });
        }

        private void UpdateQuestGoalEventHandler(ServerActionResponse response, int goalId, int goalProgress, Action callback = null)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Sends take_quest_reward for the completed quest, with its rewards copied from content.
        /// It then sends new_quest if the server assigned one that exists in content. Either event
        /// is skipped when its quest id is not in content.
        /// </summary>
        private void TakeQuestRewardEventHandler(ServerTakeQuestRewardResponse response, int questId, Action callback = null)
        {
            GetProfile(false, () =>
            {
                // Looked up by the quest id that was sent, after the reload.
                var questInfo = StaticData.Data.Quests.FirstOrDefault(x => x.Id == questId);
                if (questInfo != null)
                {
                    var eventData = new AnalyticTakeQuestRewardData
                    {
                        quest_id = questInfo.Id,
                        n_group = (int)questInfo.Group,
                        b_is_daily = questInfo.IsDaily,
                        rewards = new List<AnalyticTakeQuestRewardItemData>(),
                    };
                    // Each content reward is copied into the record, with its Type converted to
                    // the enum name.
                    foreach (var reward in questInfo.Rewards)
                    {
                        eventData.rewards.Add(new AnalyticTakeQuestRewardItemData
                        {
                            count = reward.Count,
                            int_parameter = reward.IntParameter,
                            parameters = reward.Parameters,
                            type = reward.Type.ToString(),
                        });
                    }
                    Singleton<NewServerManager>.Instance.SendEvent<AnalyticTakeQuestRewardData>(eventData);
                }

                // Both checks guard the nullable new_quest_id. With no new quest, only the reward
                // record is sent.
                if (response.item != null && response.item.new_quest_id != null)
                {
                    var newQuestInfo = StaticData.Data.Quests.FirstOrDefault(x => x.Id == response.item.new_quest_id);
                    if (newQuestInfo != null)
                    {
                        SendEvent<AnalyticNewQuestData>(new AnalyticNewQuestData()
                        {
                            quest_id = newQuestInfo.Id,
                            n_group = (int)newQuestInfo.Group,
                            b_is_daily = newQuestInfo.IsDaily,
                        });
                    }
                }

                callback?.Invoke();
            });
        }

        private void CheckGooglePurchaseEventHandler(ServerCheckGooglePurchaseResponse response, string bundleId, string apiKey, string receipt, string signature, System.Action callback)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        private void CheckIOSPurchaseEventHandler(ServerCheckIOSPurchaseResponse response, string bundleId, string receipt, System.Action callback)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        private void UpdatePromoEventHandler(ServerActionResponse response, int promoId, bool hide, Action callback)
        {
            GetProfile(false, () =>
            {
                callback?.Invoke();
            });
        }

        /// <summary>
        /// The callback body runs only when the caller supplied a callback; with none, the
        /// analytics event is skipped too. The first girl whose affections contain the id wins. The
        /// 99 initial value is never sent, because the event requires a match.
        /// </summary>
        private void TakeAffectionRewardEventHandler(ServerActionResponse response, int affectionId, Action callback)
        {
            GetProfile(false, () =>
            {
                if (callback != null)
                {
                    // Start value for the search. It is replaced by the matching girl's id.
                    int girlId = 99;
                    AffectionInfo affectionData = null;
                    // Girls are searched in content order, and the loop stops at the first girl
                    // whose Affections contain the id. If none matches, affectionData ends up
                    // null.
                    foreach (var girlData in StaticData.Data.Girls)
                    {
                        affectionData = girlData.Affections.FirstOrDefault(x => x.Id == affectionId);
                        if (affectionData != null)
                        {
                            girlId = girlData.Id;
                            break;
                        }
                    }

                    if (affectionData != null)
                    {
                        Singleton<NewServerManager>.Instance.SendEvent<AnalyticAffectionRewardData>(new AnalyticAffectionRewardData
                        {
                            girl_id = girlId,
                            affection_id = affectionId,
                            affection_type = affectionData.Type.ToString(),
                        });
                    }

                    callback();
                }
            });
        }

        private void SaveOutfitEventHandler(ServerActionResponse response, int girlId, int outfitId, Action callback)
        {
            GetProfile(false, () =>
            {
                // The explicit null check does the same job as ?.Invoke.
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// The analytics event is sent immediately rather than after the profile reload.
        /// </summary>
        private void TakeDailyRewardEventHandler(string rewardType, int day, ServerActionResponse response, Action callback)
        {
            GetProfile(false, () =>
            {
                if (callback != null)
                {
                    callback();
                }
            });

            SendEvent<AnalyticTakeDailyRewardData>(new AnalyticTakeDailyRewardData
            {
                reward_type = rewardType,
                day = day,
            });
        }

        /// <summary>
        /// The crystals reported are fixed by roll count: 10 rolls report 69, any other count
        /// reports 9.
        /// </summary>
        private void RollGatchaEventHandler(ServerRollGatchaResponse response, int times, bool isForce, Action callback)
        {
            GetProfile(false, () =>
            { 
                // times and isForce are the caller's values, and rewards is the list from the
                // action response.
                SendEvent<AnalyticRollGachaData>(new AnalyticRollGachaData
                {
                    times = times,
                    is_force = isForce,
                    rewards = response.item.rewards,
                    s_crystals = times == 10 ? StaticConsts.TEN_TIME_GATCHA_ROLL_COST : StaticConsts.ONE_TIME_GATCHA_ROLL_COST,
                });

                if (callback != null)
                {
                    callback();
                }
            });
        }
        #endregion

        #region Servers
        /// <summary>
        /// This only enqueues the request and yields once. The HTTP call and the callback happen
        /// later, when the queue resolver processes the item. Callers must not assume the response
        /// has arrived when StartCoroutine returns.
        /// </summary>
        private IEnumerator ServerPostCoroutine<Request, Response>(string token, Request request, string path, Action<Response> callback) 
            where Request : ServerBaseRequest
            where Response : ServerBaseResponse
        {
            // The queue item keeps the token that was read when the request was built, not one
            // read when the resolver sends it.
            var data = new ProcessQueueDataPost<Request, Response>
            {
                token = token,
                request = request,
                path = path,
                callback = callback,
            };
            // StartCoroutine runs this body synchronously up to the first yield. The item is
            // therefore queued before StartCoroutine returns, and queue order matches call order.
            queueResolver.AddToQueue(data);  
            
            yield return null;
        }

        /// <summary>
        /// Queue counterpart of ServerPostCoroutine for GET requests. `fullUpdate` is stored on the
        /// queue item and does not change the URL here.
        /// </summary>
        private IEnumerator ServerGetCoroutine<Response>(string token, string path, Action<Response> callback, bool fullUpdate = true) where Response : ServerBaseResponse
        {
            // isFullUpdate is stored on the queue item for the resolver to use.
            var data = new ProcessQueueDataGet<Response>
            {
                token = token,
                path = path,
                callback = callback,
                isFullUpdate = fullUpdate,
            };
            // Added in call order, alongside POST items, so GETs and actions share one ordered
            // queue.
            queueResolver.AddToQueue(data);
            
            yield return null;
        }

        /// <summary>
        /// Sends a POST directly, outside the queue. The token goes in the query string as `key`
        /// when present; with an empty token the bare path is used. Example: URL + "api/log/" +
        /// "?key=" + token.
        /// </summary>
        public IEnumerator ServerPostCoroutineNew<Request, Response>(string token, Request request, string path, Action<Response> callback)
            where Request : ServerBaseRequest
            where Response : ServerBaseResponse
        {
            UnityWebRequest www = string.IsNullOrEmpty(token) ? new UnityWebRequest(URL + path, "POST") : new UnityWebRequest(URL + path + "?key=" + token, "POST");
            // The whole request wrapper, including its item, is serialized with default Json.NET
            // settings.
            var json = JsonConvert.SerializeObject(request);
            // The body is the UTF-8 encoding of the JSON text.
            UploadHandlerRaw uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
            www.SetRequestHeader("Content-Type", "application/json");
            www.uploadHandler = uploadHandler;
            // A buffer download handler keeps the body, so downloadHandler.text can be read after
            // completion.
            www.downloadHandler = new DownloadHandlerBuffer();

            // The response body is parsed whatever the HTTP status or network error. Only a body
            // that deserializes to a non-null object reaches the callback.
            OnServerRequest?.Invoke();
            // Yielding the send operation suspends the coroutine until the request finishes or
            // fails.
            yield return www.SendWebRequest();

            // Yields a bool, which Unity treats as a wait of one frame. The response is handled
            // one frame after completion.
            yield return www.isDone;
            OnServerResponse?.Invoke();

            // For this reference type it stays null when parsing throws. Json.NET also returns
            // null for an empty body.
            Response response = default(Response);
            // A malformed body is logged and swallowed. The callback is then skipped, so the
            // caller never learns that the request finished.
            try
            {
                response = JsonConvert.DeserializeObject<Response>(www.downloadHandler.text);
            }
            catch (Exception)
            {
                Debug.LogError("Json parsing error " + path + " : " + www.downloadHandler.text);
            }
            // Disposed after the text is read and before the callback, so callbacks work only with
            // the parsed object.
            www.Dispose();

            // Both null checks end the coroutine quietly, whether the parse produced nothing or no
            // callback was given.
            if (response != null && callback != null)
            {
                callback(response);
            }
        }

        /// <summary>
        /// Sends a GET directly, outside the queue, used for the profile load. `fullUpdate` only
        /// picks which separator is put in front of `key`. GetProfile calls this without that
        /// argument, so the default `true` applies.
        /// </summary>
        public IEnumerator ServerGetCoroutineNew<Response>(string token, string path, Action<Response> callback, bool fullUpdate = true) where Response : ServerBaseResponse
        {
            UnityWebRequest www;
            // Example: fullUpdate true with token t gives URL + path + "?key=t". An empty or null
            // token drops the key in both branches.
            if (!fullUpdate)
            {
                www = string.IsNullOrEmpty(token) ? UnityWebRequest.Get(URL + path) : UnityWebRequest.Get(URL + path + "&key=" + token);
            }
            else
            {
                www = string.IsNullOrEmpty(token) ? UnityWebRequest.Get(URL + path) : UnityWebRequest.Get(URL + path + "?key=" + token);
            }

            // Raised around the direct GET, just as in the POST variant.
            OnServerRequest?.Invoke();
            yield return www.SendWebRequest();

            yield return www.isDone;
            OnServerResponse?.Invoke();

            Response response = default(Response);
            // Unlike the POST variant, a parse failure here is not caught. It ends the coroutine
            // with an exception, and the callback does not run.
            response = JsonConvert.DeserializeObject<Response>(www.downloadHandler.text);
            // Reached only when parsing succeeds. An exception from the line above leaves this
            // line unrun.
            www.Dispose();

            if (response != null && callback != null)
            {
                // The profile callback from GetProfile runs here, on every parsed response
                // whatever its error_code.
                callback(response);
            }
        }

        #endregion
    }
}
