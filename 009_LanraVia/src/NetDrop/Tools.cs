/*
 * Finds this machine's host name and IPv4 address, and derives a broadcast address from them. On
 * iOS the address comes from the interface named en0, elsewhere from a DNS lookup of the host
 * name. In both cases the first IPv4 entry wins, and any exception or empty result yields
 * IPAddress.None. IpValid rejects the special addresses so that callers can tell a usable address
 * from these fallbacks.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace LanraVia.NetDrop
{
    public class Tools
    {
        public static string GeOwnName()
        {
            // A fixed local-domain suffix is removed. A name of localhost, in any letter case,
            // gets the short app name prefixed.
            var result = Dns.GetHostName().Replace(".fritz.box","");

            if (result.EqualCaseInvariant("localhost"))
                return PlatformDependant.AppNameShort + "-localhost"; 

            return result;
        }

        public static IPAddress GetOwnIp()
        {
            try
            {
                if (PlatformDependant.IsIOS)
                {
                    foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (netInterface.Name.Equals("en0"))
                        {
                            foreach (UnicastIPAddressInformation addrInfo in netInterface.GetIPProperties().UnicastAddresses)
                            {
                                // IPv6 entries are skipped. The address is re-parsed from its text
                                // form before it is returned.
                                if (addrInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                                    return IPAddress.Parse(addrInfo.Address.ToString());
                            }
                        }
                    }
                }
                else
                {
                    IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                    foreach (IPAddress ip in host.AddressList)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            return ip;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Also reached when no IPv4 address was found, not only after an exception.
            return IPAddress.None;
        }

        public static IPAddress GetOwnBroadcastIp()
        {
            var IPAddressBytes = GetOwnIp().GetAddressBytes();
            return new IPAddress(new byte[] { IPAddressBytes[0], IPAddressBytes[1], IPAddressBytes[2], 255 });
        }

        public static bool IpValid(IPAddress ip)
        {
            if (ip.Equals(IPAddress.None) || ip.Equals(IPAddress.Any) || ip.Equals(IPAddress.Loopback) || ip.Equals(IPAddress.Broadcast))
                return false;

            if (ip.ToString() == "127.0.0.1")
                return false;

            return true;
        }

        public static string GetOwnIpAndName()
        {
            return GeOwnName() + " " + GetOwnIp().ToString();
        }
    }
}
