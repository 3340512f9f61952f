/*
 * Result of an iOS purchase check, with a single is_test flag that stays false when absent.
 */
using System;
namespace Server
{
    [System.Serializable]
    public class ServerCheckIOSPurchaseResponse : ServerBaseResponse
    {
        public ServerCheckIOSPurchaseResponseItem item;
    }

    [Serializable]
    public class ServerCheckIOSPurchaseResponseItem
    {
        public bool is_test;
    }
}
