// DeviceStub stands in for the attendance devices that the importers read (AttendanceImporter,
// frmImport, ZKDevice). It serves one device on a loopback address until it is killed:
//   mono DeviceStub.exe 127.0.0.1:PORT zk|hysoon|hikvision DATAFILE
// zk: a ZKTeco device for the zkemkeeper.dll replacement (stubs/zkemkeeper), TCP line protocol;
// hysoon: a Hysoon device for the FK623Attend replacement (stubs/FK623Attend), TCP line protocol;
// hikvision: a Hikvision device speaking ISAPI over HTTP to the project's own HikVision client code.
// The data file's format is described in DeviceData.cs.
using System;
using System.Net;

namespace DeviceStub
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: DeviceStub.exe 127.0.0.1:PORT zk|hysoon|hikvision DATAFILE");
                return 2;
            }
            int colon = args[0].LastIndexOf(':');
            var address = IPAddress.Parse(args[0].Substring(0, colon));
            int port = int.Parse(args[0].Substring(colon + 1));
            var data = DeviceData.Read(args[2]);
            switch (args[1].ToLowerInvariant())
            {
                case "zk":
                case "hysoon":
                    new LineDevice(args[1].ToLowerInvariant(), data).Serve(address, port);
                    break;
                case "hikvision":
                    new HikvisionDevice(data).Serve(args[0].Substring(0, colon), port);
                    break;
                default:
                    Console.Error.WriteLine("unknown device kind " + args[1]);
                    return 2;
            }
            return 0;
        }
    }
}
