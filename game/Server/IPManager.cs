using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Server
{
    /// <summary>
    /// The device's own address, for the register and login analytics. Read from the network
    /// interfaces; nothing is sent anywhere.
    /// </summary>
    public static class IPManager
    {
        /// <summary>
        /// The first address of the family on an active interface other than loopback, or an empty
        /// string when there is none.
        /// </summary>
        public static string GetIP(ADDRESSFAM family)
        {
            AddressFamily addressFamily = family == ADDRESSFAM.IPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;

            try
            {
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.OperationalStatus != OperationalStatus.Up ||
                        networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }

                    foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (address.Address.AddressFamily == addressFamily)
                        {
                            return address.Address.ToString();
                        }
                    }
                }
            }
            catch (NetworkInformationException)
            {
            }

            return string.Empty;
        }
    }
}
