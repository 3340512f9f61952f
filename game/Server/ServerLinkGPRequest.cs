/*
 * Request sending a google_play_id to link, together with an integer rewrite field, nested in item
 * and data.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerLinkGPRequest : ServerBaseRequest
    {
        public ServerLinkGPRequestItem item;
    }

    [Serializable]
    public class ServerLinkGPRequestItem : ServerActionBaseRequest
    {
        public ServerLinkGPRequestData data;
    }

    [Serializable]
    public class ServerLinkGPRequestData
    {
        public int rewrite;
        public string google_play_id;
    }
}
