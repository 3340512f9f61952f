/*
 * Request upgrading a girl skill: data carries girl_id, gem_id and an is_force flag that is false
 * unless set.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerUpgradeGirlSkillRequest : ServerBaseRequest
    {
        public ServerUpgradeGirlSkillRequestItem item;
    }

    [Serializable]
    public class ServerUpgradeGirlSkillRequestItem : ServerActionBaseRequest
    {
        public ServerUpgradeGirlSkillRequestData data;
    }

    [Serializable]
    public class ServerUpgradeGirlSkillRequestData
    {
        public int girl_id;
        public int gem_id;
        public bool is_force;
    }
}
