/*
 * Request claiming a quest reward: data names quest_id and an is_force flag that is false unless
 * set, nested under item.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
namespace Server
{
    [Serializable]
    public class ServerTakeQuestRewardRequest : ServerBaseRequest
    {
        public ServerTakeQuestRewardRequestItem item;
    }

    [Serializable]
    public class ServerTakeQuestRewardRequestItem : ServerActionBaseRequest
    {
        public ServerTakeQuestRewardRequestData data;
    }

    [Serializable]
    public class ServerTakeQuestRewardRequestData
    {
        public int quest_id;
        public bool is_force;
    }
}
