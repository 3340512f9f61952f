/*
 * Request for a zone's revenue, sent as request, item, data; zone_id is the only parameter and is
 * zero when never set.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerGetZoneRevenueRequest : ServerBaseRequest
    {
        public ServerGetZoneRevenueRequestItem item;
    }

    [Serializable]
    public class ServerGetZoneRevenueRequestItem : ServerActionBaseRequest
    {
        public ServerGetZoneRevenueRequestData data;
    }

    [Serializable]
    public class ServerGetZoneRevenueRequestData
    {
        public int zone_id;
    }
}
