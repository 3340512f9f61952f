using System;
namespace Server
{
    /// <summary>
    /// Base of every reply. error_code 0 means success (see ServerErrorCode); a reply without the
    /// key also reads as 0. Each subclass adds its own item.
    /// </summary>
    [Serializable]
    public class ServerBaseResponse
    {
        public int error_code;
    }
}
