/*
 * Response to a video reward claim: item wraps a reward holding its reward_type and count, both
 * integers that are zero when absent.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerGetVideoRewardResponse : ServerBaseResponse
    {
        public ServerGetVideoRewardResponseItem item;
    }

    [Serializable]
    public class ServerGetVideoRewardResponseItem
    {
        public ServerGetVideoRewardResponseData reward;
    }

    [Serializable]
    public class ServerGetVideoRewardResponseData
    {
        public int reward_type;
        public int count;
    }
}
