/*
 * Request sending a one_signal_id. The outer class spells Onesignal while the item and data
 * classes spell OneSignal, so each name must be written as it stands.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerUpdateOnesignalIdRequest : ServerBaseRequest
    {
        public ServerUpdateOneSignalIdRequestItem item;
    }

    [Serializable]
    public class ServerUpdateOneSignalIdRequestItem : ServerActionBaseRequest
    {
        public ServerUpdateOneSignalIdRequestData data;
    }

    [Serializable]
    public class ServerUpdateOneSignalIdRequestData
    {
        public string one_signal_id;
    }
}
