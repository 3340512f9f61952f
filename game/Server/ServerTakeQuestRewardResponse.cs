/*
 * Quest reward response; new_quest_id is nullable, so it stays null when the response gives no new
 * quest.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerTakeQuestRewardResponse : ServerBaseResponse
    {
        public ServerTakeQuestRewardResponseItem item;
    }

    [Serializable]
    public class ServerTakeQuestRewardResponseItem
    {
        public int? new_quest_id;
    }
}
