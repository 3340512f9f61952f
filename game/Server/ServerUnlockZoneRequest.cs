/*
 * Request unlocking a zone; data holds only zone_id, which is zero if never set.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerUnlockZoneRequest : ServerBaseRequest
    {
        public ServerUnlockZoneRequestItem item;
    }

    [Serializable]
    public class ServerUnlockZoneRequestItem : ServerActionBaseRequest
    {
        public ServerUnlockZoneRequestData data;
    }

    [Serializable]
    public class ServerUnlockZoneRequestData
    {
        public int zone_id;
    }
}
