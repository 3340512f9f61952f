using System;
namespace Server
{
    [Serializable]
    public class ServerGetClientVersionResponse : ServerBaseResponse
    {
        public ServerGetClientVersionResponseItem item;
    }

    /// <summary>
    /// client_version is the lowest client version the server accepts, as "major.minor.patch".
    /// </summary>
    [Serializable]
    public class ServerGetClientVersionResponseItem
    {
        public string client_version;
    }
}
