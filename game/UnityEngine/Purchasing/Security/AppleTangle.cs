/*
 * Holds a fixed byte payload together with an index table and an integer key, and exposes them
 * only through Data, which passes all three to a helper in the same namespace and returns its
 * result.
 */
using System;

namespace UnityEngine.Purchasing.Security {
    public class AppleTangle
    {
        /// <summary>
        /// Decoded from Base64 once, when the class is first initialized; text that is not valid
        /// Base64 would throw a FormatException there, which surfaces as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("dviydy45gmyENxDtRIJfyz4lPIVkb2BD7yHvnmRoaGxsaWrraGhpNU2LgrjeGbZmLIhOo5gEEYSO3H5+E1nraB9ZZ29qPHRmaGiWbW1qa2gwzmxgFX4pP3h3Hbre4kpSLsq8BlRPDknjWgOeZOumt4LKRpA6AzINYUJvaGxsbmtof3cBHR0ZGlNGRh4LBQxJGh0IBw0IGw1JHQwbBBpJCCwXdiUCOf8o4K0dC2J56ijuWuPowbUXS1yjTLywZr8CvctNSnieyMVhN1nraHhvajx0SW3raGFZ62htWUcpz54uJBZhN1l2b2o8dEptcVl/T1lNb2o8bWJ6dCgZGQUMSSoMGx3cU8SdZmdp+2LYSH9HHbxVZLILfw7mYd1JnqLFRUkGGd9WaFnl3iqmZvRUmkIgQXOhl6fc0GewN3W/olSpCloenlNuRT+Cs2ZIZ7PTGnAm3BsICh0ACgxJGh0IHQwEDAcdGkdZGQUMSTsGBh1JKihZd35kWV9ZXVtuhRRQ6uI6SbpRrdjW8yZjApZClUkqKFnraEtZZG9gQ+8h755kaGho3nLU+itNe0OuZnTfJPU3CqEi6X4NXEp8InwwdNr9np/196Y506gxOaBwG5w0Z7wWNvKbTGrTPOYkNGSYILEf9lp9DMge/aBEa2poaWjK62h/WX1vajxtanpkKBkZBQxJOwYGHQUMSSAHCkdYT1lNb2o8bWJ6dCgZ5hroCa9yMmBG+9uRLSGZCVH3fJzicOC3kCIFnG7CS1lrgXFXkTlguh0BBhsAHRBYf1l9b2o8bWp6ZCgZb2o8dGdtf219QrkALv0fYJedAuSwXxao7jywzvDQWyuSsbwY9xfIOxYowfGQuKMP9U0CeLnK0o1yQ6p2Q+8h755kaGhsbGlZC1hiWWBvajwHDUkKBgcNAB0ABgcaSQYPSRwaDG9ZZm9qPHR6aGiWbWxZamholll0/PcTZc0u4jK9f15aoq1mJKd9ALhFSQoMGx0ADwAKCB0MSRkGBQAKEB4eRwgZGQUMRwoGBEYIGRkFDAoI62hpb2BD7yHvngoNbGhZ6JtZQ2927OrscvBULl6bwPIp50W92Pl7sUkGD0kdAQxJHQEMB0kIGRkFAAoIWett0lnrasrJamtoa2toa1lkb2DpfUK5AC79H2CXnQLkRynPni4kFtedGvKHuw1mohAmXbHLV5ARlgKhHQAPAAoIHQxJCxBJCAcQSRkIGx1aXzNZC1hiWWBvajxtb3prPDpYesLKGPsuOjyoxkYo2pGSihmkj8olWXhvajxtY3pjKBkZBQxJIAcKR1gZBQxJKgwbHQAPAAoIHQAGB0koHF/wJUQR3oTl8rWaHvKbH7seWSaoEEkIGhocBAwaSQgKCgwZHQgHCgxtb3prPDpYell4b2o8bWN6YygZGUkIBw1JCgwbHQAPAAoIHQAGB0kZOwwFAAgHCgxJBgdJHQEAGkkKDBtGWeiqb2FCb2hsbG5ra1no33Po2thZMYUzbVvlAdrmdLcMGpYONwzVXFtYXVlaXzN+ZFpcWVtZUFtYXVkADwAKCB0ABgdJKBwdAQYbAB0QWGxpautoZmlZ62hja+toaGmN+MBgOcPjvLONlblgbl7ZHBxI");
        /// <summary>
        /// Given unchanged to the helper in Data, paired with key.
        /// </summary>
        private static int[] order = new int[] { 15,47,53,28,52,56,35,42,25,54,33,31,33,23,21,22,57,46,35,51,23,59,23,51,27,33,28,55,57,56,30,58,46,47,43,56,56,44,56,43,49,41,51,46,50,46,47,55,54,52,54,52,53,55,56,56,57,57,58,59,60 };
        private static int key = 105;

        /// <summary>
        /// Public so callers can test for a payload before calling Data; it is initialized to true,
        /// so the null branch in Data is not taken.
        /// </summary>
        public static readonly bool IsPopulated = true;

	public static byte[] Data() {
		if (IsPopulated == false)
			return null;
		return Obfuscator.DeObfuscate(data, order, key);
	}
    }
}
