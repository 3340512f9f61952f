/*
 * Request claiming a reward after a video; data names the reward_group as an integer, wrapped in
 * item like the other requests.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerGetVideoRewardRequest : ServerBaseRequest
    {
        public ServerGetVideoRewardRequestItem item;
    }

    [Serializable]
    public class ServerGetVideoRewardRequestItem : ServerActionBaseRequest
    {
        public ServerGetVideoRewardRequestData data;
    }

    [Serializable]
    public class ServerGetVideoRewardRequestData
    {
        public int reward_group;
    }
}
