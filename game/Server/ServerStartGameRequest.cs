/*
 * Game start request with no parameters, using ServerActionVoidRequestItem.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerStartGameRequest : ServerBaseRequest
    {
        public ServerActionVoidRequestItem item;
    }
}
