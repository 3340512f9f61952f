/*
 * Request upgrading a player skill; data holds only skill_id, wrapped in item like the other
 * requests.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerUpgradeUserSkillRequest : ServerBaseRequest
    {
        public ServerUpgradeUserSkillRequestItem item;
    }

    [Serializable]
    public class ServerUpgradeUserSkillRequestItem : ServerActionBaseRequest
    {
        public ServerUpgradeUserSkillRequestData data;
    }

    [Serializable]
    public class ServerUpgradeUserSkillRequestData
    {
        public int skill_id;
    }
}
