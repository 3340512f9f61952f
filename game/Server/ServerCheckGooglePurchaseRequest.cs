/*
 * Request asking the server to check a Google Play purchase. Its data object carries the bundle
 * id, an API key, the purchase receipt and its signature, all as strings, nested under item as in
 * the other requests.
 */
using System;
using JetBrains.Annotations;
namespace Server
{
    [System.Serializable]
    public class ServerCheckGooglePurchaseRequest : ServerBaseRequest
    {
        public ServerCheckGooglePurchaseRequestItem item;
    }

    [System.Serializable]
    public class ServerCheckGooglePurchaseRequestItem : ServerActionBaseRequest
    {
        public ServerCheckGooglePurchaseRequestData data;
    }

    [System.Serializable]
    public class ServerCheckGooglePurchaseRequestData
    {
        public string bundle_id;
        public string api_key;
        public string receipt;
        public string signature;
    }
}
