/*
 * Request claiming an affection reward; data holds only the affection_id, wrapped in item like the
 * other requests.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerTakeAffectionRewardRequest : ServerBaseRequest
    {
        public ServerTakeAffectionRewardRequestItem item;
    }

    [Serializable]
    public class ServerTakeAffectionRewardRequestItem : ServerActionBaseRequest
    {
        public ServerTakeAffectionRewardRequestData data;
    }

    [Serializable]
    public class ServerTakeAffectionRewardRequestData
    {
        public int affection_id;
    }
}
