/*
 * Result of a Google Play purchase check; is_test stays false unless the response sets it.
 */
using System;
namespace Server
{
    [System.Serializable]
    public class ServerCheckGooglePurchaseResponse : ServerBaseResponse
    {
        public ServerCheckGooglePurchaseResponseItem item;
    }

    [Serializable]
    public class ServerCheckGooglePurchaseResponseItem
    {
        public bool is_test;
    }
}
