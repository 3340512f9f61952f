using System;
namespace Server
{
    /// <summary>
    /// The reply to /api/session/; item holds the session key and the new-user flag.
    /// </summary>
    [Serializable]
    public class ServerConnectResponse : ServerBaseResponse
    {
        public ServerConnectResponseData item;
    }
}
