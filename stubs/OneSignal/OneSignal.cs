// Stand-in for the OneSignal push SDK for Unity (global OneSignal class): the init builder keeps the
// app id and the notification-opened handler; no push service is reached, so there is no
// subscription yet and the user id is null.
using System;
using UnityEngine;

public class OSNotification
{
    public bool shown;
    public string title;
    public string body;
}

public class OSNotificationAction
{
    public string actionID;
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
    public OSNotificationAction action;
}

public class OSSubscriptionState
{
    public bool subscribed;
    public bool userSubscriptionSetting;
    /// <summary>The OneSignal player id; null until the device is registered.</summary>
    public string userId;
    public string pushToken;
}

public class OSPermissionSubscriptionState
{
    public OSSubscriptionState subscriptionStatus;
}

public static class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public class UnityBuilder
    {
        internal string appId;
        internal NotificationOpened notificationOpenedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            builder = this;
            Debug.Log("[OneSignal] initialized for app " + appId);
        }
    }

    private static UnityBuilder builder;

    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder { appId = appID };
    }

    /// <summary>No push service answers here: the device is not subscribed and has no user id.</summary>
    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        return new OSPermissionSubscriptionState
        {
            subscriptionStatus = new OSSubscriptionState { subscribed = false, userSubscriptionSetting = true, userId = null, pushToken = null }
        };
    }
}
