/*
 * Request reporting quest goal progress: data pairs goal_id with goal_progress, both ints that are
 * zero when unset.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerUpdateQuestGoalRequest : ServerBaseRequest
    {
        public ServerUpdateQuestGoalRequestItem item;
    }

    [Serializable]
    public class ServerUpdateQuestGoalRequestItem : ServerActionBaseRequest
    {
        public ServerUpdateQuestGoalRequestData data;
    }

    [Serializable]
    public class ServerUpdateQuestGoalRequestData
    {
        public int goal_id;
        public int goal_progress;
    }
}
