using System;
namespace Server
{
    /// <summary>
    /// Base of every request body the client sends. It holds nothing itself: each subclass adds
    /// its own item, and the whole object is serialized as the JSON body.
    /// </summary>
    [Serializable]
    public class ServerBaseRequest
    {
    }
}
