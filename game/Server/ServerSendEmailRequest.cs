/*
 * Request sending an email: data carries subject and body strings, which stay null if not set.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [Serializable]
    public class ServerSendEmailRequest : ServerBaseRequest
    {
        public ServerSendEmailRequestItem item;
    }

    [Serializable]
    public class ServerSendEmailRequestItem : ServerActionBaseRequest
    {
        public ServerSendEmailRequestData data;
    }

    [Serializable]
    public class ServerSendEmailRequestData
    {
        public string subject;
        public string body;
    }
}
