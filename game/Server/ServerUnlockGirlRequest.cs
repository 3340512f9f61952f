/*
 * Request unlocking a girl; data holds only girl_id, nested under item as in the other requests.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerUnlockGirlRequest : ServerBaseRequest
    {
        public ServerUnlockGirlRequestItem item;
    }

    [Serializable]
    public class ServerUnlockGirlRequestItem : ServerActionBaseRequest
    {
        public ServerUnlockGirlRequestData data;
    }

    [Serializable]
    public class ServerUnlockGirlRequestData
    {
        public int girl_id;
    }
}
