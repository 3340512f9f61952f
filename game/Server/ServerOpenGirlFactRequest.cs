/*
 * Request opening one fact for a girl; data pairs girl_id with fact_id, and both travel nested
 * under item as in the other requests.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerOpenGirlFactRequest : ServerBaseRequest
    {
        public ServerOpenGirlFactRequestItem item;
    }

    [Serializable]
    public class ServerOpenGirlFactRequestItem : ServerActionBaseRequest
    {
        public ServerOpenGirlFactRequestData data;
    }

    [Serializable]
    public class ServerOpenGirlFactRequestData
    {
        public int girl_id;
        public int fact_id;
    }
}
