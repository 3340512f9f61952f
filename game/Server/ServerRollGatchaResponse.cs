/*
 * Roll result: item lists rewards, each with a reward_id, photo_id and message_id. The item class
 * derives from ServerActionBaseRequest, so it also inherits whatever that base declares.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerRollGatchaResponse : ServerBaseResponse
    {
        public ServerRollGatchaResponseItem item;
    }

    public class ServerRollGatchaResponseItem : ServerActionBaseRequest
    {
        public List<ServerRollGatchaResponseReward> rewards;
    }

    public class ServerRollGatchaResponseReward
    {
        public int reward_id;
        public int photo_id;
        public int message_id;
    }
}
