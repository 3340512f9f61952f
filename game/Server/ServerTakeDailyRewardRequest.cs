/*
 * Daily reward claim with no parameters, using ServerActionVoidRequestItem.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerTakeDailyRewardRequest : ServerBaseRequest
    {
        public ServerActionVoidRequestItem item;
    }
}
