using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace dalveRa.Tests
{
    /// <summary>
    /// Starts the attendance-device stand-in (bin/DeviceStub.exe) as a process on loopback, on a
    /// port the test gives, with a data file holding the text the test gives. Dispose kills it.
    /// The process start and port wait are StartStandIn in StandIns.Web.cs.
    /// </summary>
    public static partial class StandIns
    {
        public const string Zk = "zk";
        public const string Hysoon = "hysoon";
        public const string Hikvision = "hikvision";

        /// <summary>
        /// Starts a device of the given kind (Zk, Hysoon, Hikvision) on 127.0.0.1:port and returns
        /// once the port answers. The data (format: stubs/DeviceStub/DeviceData.cs), e.g.
        ///     serial=ZK2026A0001
        ///     platform=ZMM220_TFT
        ///     username=admin
        ///     password=Abcd1234
        ///     punch=1001,2026-12-01 08:00:00,1,0
        /// zk/hysoon: password is the communication password (empty or 0 = none, which the importers use);
        /// hikvision: the user's password (empty = device not yet activated), a punch's verify mode is
        /// its event minor code (75 face, 38 fingerprint, ...).
        /// </summary>
        public static IDisposable StartDevice(string kind, int port, string data)
        {
            var dir = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var dataFile = Path.Combine(dir, "device.txt");
            File.WriteAllText(dataFile, data);
            try
            {
                var process = StartStandIn("DeviceStub.exe", "127.0.0.1:" + port + " " + kind + " \"" + dataFile + "\"", port);
                return new DeviceStandIn(process, dir);
            }
            catch
            {
                Directory.Delete(dir, true);
                throw;
            }
        }

        /// <summary>
        /// A "punch=" line of a device data file.
        /// </summary>
        public static string Punch(int enrollNumber, DateTime time, int verifyMode, int inOutMode)
        {
            return string.Format(CultureInfo.InvariantCulture, "punch={0},{1:yyyy-MM-dd HH:mm:ss},{2},{3}\n", enrollNumber, time, verifyMode, inOutMode);
        }

        /// <summary>
        /// A loopback port that nothing listens on just now (also good as a closed port).
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private class DeviceStandIn : StandInProcess
        {
            private readonly string _dir;

            public DeviceStandIn(System.Diagnostics.Process process, string dir)
                : base(process)
            {
                _dir = dir;
            }

            public override void Dispose()
            {
                base.Dispose();
                try
                {
                    Directory.Delete(_dir, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
