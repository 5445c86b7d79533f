using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace dalveRa.Common
{
    /// <summary>
    /// Fingerprint of this machine, sent as the activation key and bound into the licence.
    /// </summary>
    public static class Hardware
    {
        /// <summary>
        /// SHA-256 of the machine name, the processor count and the sorted MAC addresses of the
        /// network adapters (loopback and tunnels left out), shown as five groups of four hex
        /// digits. The same machine always gives the same text.
        /// </summary>
        public static string GetThumbPrint()
        {
            var macs = NetworkInterface.GetAllNetworkInterfaces()
                .Where(o => o.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && o.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .Select(o => o.GetPhysicalAddress().ToString())
                .Where(o => !string.IsNullOrEmpty(o) && o.Trim('0').Length > 0)
                .Distinct()
                .OrderBy(o => o, StringComparer.Ordinal);

            var source = string.Join("|", new[] { Environment.MachineName, Environment.ProcessorCount.ToString() }.Concat(macs));

            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(source));
                var hex = BitConverter.ToString(hash).Replace("-", string.Empty).Substring(0, 20);
                return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 4, 4)));
            }
        }
    }
}
