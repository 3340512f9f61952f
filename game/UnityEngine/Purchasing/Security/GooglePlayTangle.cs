/*
 * Same layout as the other payload classes in this namespace: a byte array decoded from Base64 at
 * class initialization, an index table and a key, combined only by the helper call in Data.
 */
using System;

namespace UnityEngine.Purchasing.Security {
    public class GooglePlayTangle
    {
        private static byte[] data = System.Convert.FromBase64String("CnNsHAyNM7Ezy9/TCBzzSdPIsM5JGiNDmmvW4zRLSJ3H6EFPiOuRqeDIKo48CfNxmO1Gw0SPr+tfKqTizjrfjOsfvCrsYba/CHpUWMfLEQegEpGyoJ2WmboW2BZnnZGRkZWQkw//OTgNMe73XNu1Kmd0AtK5YkMBWq4YgmODdbUFivx+7PYB2JMKEplQaiUlsFy5RG5sz+q0iVzTFnLev+pCktFfR0e8ERz22qNiNQQiyct6D3jr5CgcD2QwrCAuxlhQzKEuXpF8hFU6Ao+P39ua5k6GgrcnHSumqRKRn5CgEpGakhKRkZAEuy/g8htX9pENXO9cZAyRSNnW+J4bo76gx9JoLBHzdhMrvrj/mRzaIAl6sMnvZG4exomvrusyhZKTkZCR");
        private static int[] order = new int[] { 10,9,6,11,10,6,11,10,13,10,13,13,12,13,14 };
        private static int key = 144;

        public static readonly bool IsPopulated = true;

	/// <summary>
	/// Returns null only when IsPopulated is false, which it is not as initialized.
	/// </summary>
	public static byte[] Data() {
		if (IsPopulated == false)
			return null;
		return Obfuscator.DeObfuscate(data, order, key);
	}
    }
}
