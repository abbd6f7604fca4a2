using System;
using System.Net;
using System.Net.Sockets;

namespace ErmClassLibrary
{
    public class NetworkHelper
    {
        /// <summary>
        /// Gets the local IP version4 address.
        /// </summary>
        /// <returns></returns>
        public string GetLocalIPv4Address()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return "localhost";
        }

        /// <summary>
        /// Determines whether the endpoint is local.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <returns></returns>
        public bool IsLocalIpAddress(string endpoint)
        {
            // The port after ':' is ignored; an endpoint without a port is used whole.
            var hostAddress = endpoint.Split(':')[0];
            // Only the first IPv4 address of this host is compared, besides the two loopback
            // names.
            return hostAddress == "localhost" || hostAddress == "127.0.0.1" || hostAddress == GetLocalIPv4Address();
        }
    }
}
