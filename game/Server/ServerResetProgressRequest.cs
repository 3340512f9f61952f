/*
 * Progress reset request with no parameters, using ServerActionVoidRequestItem.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerResetProgressRequest : ServerBaseRequest
    {
        public ServerActionVoidRequestItem item;
    }
}
