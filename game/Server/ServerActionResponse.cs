using System;
namespace Server
{
    /// <summary>
    /// The reply to an action whose result the client does not read: only error_code matters, and
    /// the new state is fetched afterwards with a profile reload.
    /// </summary>
    [Serializable]
    public class ServerActionResponse : ServerBaseResponse
    {
    }
}
