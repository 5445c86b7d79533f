using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace dalveRa.Core
{
    public static class Utility
    {
        /// <summary>
        /// True only for a dotted four-part address such as 192.168.1.10 (each part 0-255).
        /// </summary>
        public static bool IsIPv4(string value)
        {
            IPAddress address;
            return !string.IsNullOrEmpty(value) && value.Split('.').Length == 4
                && IPAddress.TryParse(value, out address) && address.AddressFamily == AddressFamily.InterNetwork;
        }

        public static List<T> ToList<T>(IEnumerable<T> items)
        {
            return new List<T>(items);
        }
    }
}
