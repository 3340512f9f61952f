/*
 * Request updating a girl's zone: data pairs girl_id with zone_id, nested under item like the
 * other requests.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerUpdateGirlZoneRequest : ServerBaseRequest
    {
        public ServerUpdateGirlZoneRequestItem item;
    }

    [Serializable]
    public class ServerUpdateGirlZoneRequestItem : ServerActionBaseRequest
    {
        public ServerUpdateGirlZoneRequestData data;
    }

    [Serializable]
    public class ServerUpdateGirlZoneRequestData
    {
        public int girl_id;
        public int zone_id;
    }
}
