using System;
using System.Runtime.InteropServices;

namespace DevToDev
{
    public class MacOSHelperNative
    {
#if UNITY_IPHONE
        [DllImport("__Internal")]
        [return: MarshalAs(UnmanagedType.LPTStr)]
        public extern static String dtd_g();

        [DllImport("__Internal")]
        [return: MarshalAs(UnmanagedType.LPTStr)]
        public extern static string dtd_o();

        [DllImport("__Internal")]
        [return: MarshalAs(UnmanagedType.LPTStr)]
        public extern static string dtd_p();

        [DllImport("__Internal")]
        [return: MarshalAs(UnmanagedType.LPTStr)]
        public extern static string dtd_a();

        [DllImport("__Internal")]
        [return: MarshalAs(UnmanagedType.LPTStr)]
        public extern static string dtd_e();

        [DllImport("__Internal")]
        [return: MarshalAs(UnmanagedType.LPTStr)]
        public extern static string dtd_f();

        [DllImport("__Internal")]
        [return: MarshalAs(UnmanagedType.LPTStr)]
        public extern static string dtd_d();

        [DllImport("__Internal")]
        public extern static void dtd_z();

        [DllImport("__Internal")]
        [return: MarshalAs(UnmanagedType.LPTStr)]
        public extern static string dtd_i(string a);

        [DllImport("__Internal")]
        public extern static void dtd_j(string a);
#endif
    }

	public class MacOSHelper
	{
        public static String dtd_g()
        {
#if UNITY_IPHONE
            return MacOSHelperNative.dtd_g();
#else
            return null;
#endif
        }

        public static String dtd_o()
        {
#if UNITY_IPHONE
            return MacOSHelperNative.dtd_o();
#else
            return null;
#endif
        }

        public static String dtd_p()
        {
#if UNITY_IPHONE
            return MacOSHelperNative.dtd_p();
#else
            return null;
#endif
        }

        public static String dtd_a()
        {
#if UNITY_IPHONE
            return MacOSHelperNative.dtd_a();
#else
            return null;
#endif
        }

        public static String dtd_e()
        {
#if UNITY_IPHONE
            return MacOSHelperNative.dtd_e();
#else
            return null;
#endif
        }

        public static String dtd_f()
        {
#if UNITY_IPHONE
            return MacOSHelperNative.dtd_f();
#else
            return null;
#endif
        }

        public static String dtd_d()
        {
#if UNITY_IPHONE
            return MacOSHelperNative.dtd_d();
#else
            return null;
#endif
        }

        public static void dtd_z()
        {
#if UNITY_IPHONE
            MacOSHelperNative.dtd_z();
#else
            return;
#endif
        }

        public static string dtd_i(String a)
        {
#if UNITY_IPHONE
            return MacOSHelperNative.dtd_i(a);
#else
            return null;
#endif
        }

        public static void dtd_j(String a)
        {  
#if UNITY_IPHONE
            MacOSHelperNative.dtd_j(a);
#else
            return;
#endif 
        }
	}
}
