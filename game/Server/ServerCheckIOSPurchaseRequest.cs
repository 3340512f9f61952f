/*
 * Request asking the server to check an iOS purchase receipt; is_sandbox travels with the receipt
 * and bundle id and is false if never set.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [System.Serializable]
    public class ServerCheckIOSPurchaseRequest : ServerBaseRequest
    {
        public ServerCheckIOSPurchaseRequestItem item;
    }

    [System.Serializable]
    public class ServerCheckIOSPurchaseRequestItem : ServerActionBaseRequest
    {
        public ServerCheckIOSPurchaseRequestData data;
    }

    [System.Serializable]
    public class ServerCheckIOSPurchaseRequestData
    {
        public string bundle_id;
        public string receipt;
        public bool is_sandbox;
    }
}
