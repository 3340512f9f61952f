/*
 * Request updating the player's nickname; data carries one string, which stays null if never
 * assigned.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerUpdateNicknameRequest : ServerBaseRequest
    {
        public ServerUpdateNicknameRequestItem item;
    }

    [Serializable]
    public class ServerUpdateNicknameRequestItem : ServerActionBaseRequest
    {
        public ServerUpdateNicknameRequestData data;
    }

    [Serializable]
    public class ServerUpdateNicknameRequestData
    {
        public string nickname;
    }
}
