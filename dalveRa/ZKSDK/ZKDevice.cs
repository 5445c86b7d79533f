using System;
using zkemkeeper;

namespace dalveRa.ZKSDK
{
    /// <summary>
    /// A ZK attendance device reached over TCP through zkemkeeper's CZKEM. Set IPAddress and Port,
    /// then Connect before reading from it.
    /// </summary>
    public class ZKDevice : IDisposable
    {
        // The SDK addresses a device on a TCP connection as machine number 1.
        private const int MachineNumber = 1;
        private CZKEM czkem = new CZKEM();
        private bool connected;

        public string IPAddress { get; set; }
        public int Port { get; set; }

        public bool Connect()
        {
            connected = czkem.Connect_Net(IPAddress, Port);
            return connected;
        }

        /// <summary>
        /// Returns the serial number the device reports, or an empty string when it cannot be read.
        /// </summary>
        public string GetSerialNumber()
        {
            string serialNumber;
            if (czkem.GetSerialNumber(MachineNumber, out serialNumber))
            {
                return serialNumber;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the platform (model) name the device reports, or an empty string when it cannot
        /// be read.
        /// </summary>
        public string GetPlatform()
        {
            string platform = string.Empty;
            if (czkem.GetPlatform(MachineNumber, ref platform))
            {
                return platform;
            }
            return string.Empty;
        }

        public void Disconnect()
        {
            if (connected)
            {
                czkem.Disconnect();
                connected = false;
            }
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
