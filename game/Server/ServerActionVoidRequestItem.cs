using System;
namespace Server
{
    /// <summary>
    /// An action item with no payload: only type is meaningful, and data is sent as null.
    /// </summary>
    [Serializable]
    public class ServerActionVoidRequestItem : ServerActionBaseRequest
    {
        public object data;
    }
}
