/*
 * Analytics response whose item is typed object, so a payload of any shape is accepted.
 */
using System;
namespace Server
{
    [Serializable]
    public class ServerAnalyticResponse : ServerBaseResponse
    {
        public object item;
    }
}
