/*
 * Request that sends an analytics record; unlike most requests here, its item carries type and
 * data strings directly instead of a nested data object.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerAnalyticRequest : ServerBaseRequest
    {
        public ServerAnalyticRequestItem item;
    }

    [Serializable]
    public class ServerAnalyticRequestItem : ServerActionBaseRequest
    {
        public string type;
        public string data;
    }
}
