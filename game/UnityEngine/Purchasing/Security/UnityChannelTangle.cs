/*
 * Keeps its own Base64 payload, index table and key, decoded at class initialization, and yields
 * the helper's result for them from Data.
 */
using System;

namespace UnityEngine.Purchasing.Security {
    public class UnityChannelTangle
    {
        private static byte[] data = System.Convert.FromBase64String("g/RnaKSQg+i8IKyiStTcQC2i0h2Dc7W0gb1ie9BXOabr+I5eNe7PjWxEpgKwhX/9FGHKT8gDI2fTpihu5KCdf/qfpzI0cxWQVqyF9jxFY+hmzh5d08vLMJ2QelYv7rmIrkVH9sWWr88W51pvuMfEEUtkzcMEZx0lLJ4dPiwRGhU2mlSa6xEdHR0ZHB+eHRMcLJ4dFh6eHR0ciDejbH6X29YilA7vD/k5iQZw8mB6jVQfhp4VQrZTAGeTMKZg7TozhPbY1EtHnYt6HYHQY9DogB3EVVp0EpcvMixLXtzmqak80DXI4uBDZjgF0F+a/lIzhv/gkIABvz2/R1NfhJB/xV9EPELwCNm2jgMDU1cWasIKDjurkacqJeKSSgUjIme+CR4fHRwd");
        private static int[] order = new int[] { 7,2,6,5,13,9,7,7,9,11,12,13,12,13,14 };
        private static int key = 28;

        public static readonly bool IsPopulated = true;

	/// <summary>
	/// Each call runs the helper again with the same three static fields; a false IsPopulated would
	/// make it return null instead.
	/// </summary>
	public static byte[] Data() {
		if (IsPopulated == false)
			return null;
		return Obfuscator.DeObfuscate(data, order, key);
	}
    }
}
