/*
 * Request for a gatcha roll: data gives times as a count plus two flags, is_force and is_test,
 * both false unless set.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerRollGatchaRequest : ServerBaseRequest
    {
        public ServerRollGatchaRequestItem item;
    }

    [Serializable]
    public class ServerRollGatchaRequestItem : ServerActionBaseRequest
    {
        public ServerRollGatchaRequestData data;
    }

    [Serializable]
    public class ServerRollGatchaRequestData
    {
        public int times;
        public bool is_force;
        public bool is_test;
    }
}
