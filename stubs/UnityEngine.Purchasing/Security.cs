// Stand-in for Unity IAP's receipt security (UnityEngine.Purchasing.Security): the key de-obfuscator
// used by the generated *Tangle classes and the receipt validator. Neither works here: the hidden
// keys are not decoded and no receipt is ever accepted; both throw IAPSecurityException.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException()
        {
        }

        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class InvalidSignatureException : IAPSecurityException
    {
        public InvalidSignatureException() : base("The receipt signature is not valid")
        {
        }
    }

    public static class Obfuscator
    {
        /// <summary>Refuses: the stand-in decodes no hidden key data.</summary>
        public static byte[] DeObfuscate(byte[] data, int[] order, int key)
        {
            throw new IAPSecurityException("Key de-obfuscation is not available in the IAP stand-in");
        }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string googleBundleId, string appleBundleId)
        {
        }

        /// <summary>Refuses every receipt: the stand-in cannot check a store signature.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("Receipt validation is not available in the IAP stand-in");
        }
    }
}
