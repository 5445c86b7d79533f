// Part of DeviceStub (see Program.cs): a ZK or Hysoon device, served over TCP with the line
// protocol that the zkemkeeper and FK623Attend replacements speak:
//   "CONNECT <kind> <password>" -> "OK", or "ERR ..." for another kind of device or a wrong
//   communication password (then the device hangs up);
//   "SERIAL" / "PLATFORM" -> "OK <text>";
//   "LOGS" -> "OK <count>" and one line per punch: enroll \t yyyy-MM-dd HH:mm:ss \t verify \t in/out;
//   "BYE" -> the device hangs up.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStub
{
    internal class LineDevice
    {
        private readonly string kind;
        private readonly DeviceData data;

        internal LineDevice(string kind, DeviceData data)
        {
            this.kind = kind;
            this.data = data;
        }

        internal void Serve(IPAddress address, int port)
        {
            var listener = new TcpListener(address, port);
            listener.Start();
            Console.WriteLine("DeviceStub " + kind + " listening on " + address + ":" + port);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Talk(client)) { IsBackground = true }.Start();
            }
        }

        private void Talk(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.UTF8);
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    bool connected = false;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var words = line.Trim().Split(' ');
                        var command = words[0].ToUpperInvariant();
                        if (command == "BYE")
                        {
                            return;
                        }
                        if (command == "CONNECT")
                        {
                            int password;
                            if (words.Length != 3 || words[1] != kind)
                            {
                                writer.WriteLine("ERR not a " + (words.Length > 1 ? words[1] : "known") + " device");
                                return;
                            }
                            if (!int.TryParse(words[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out password) || password != data.CommPassword())
                            {
                                writer.WriteLine("ERR wrong communication password");
                                return;
                            }
                            connected = true;
                            writer.WriteLine("OK");
                        }
                        else if (!connected)
                        {
                            writer.WriteLine("ERR not connected");
                            return;
                        }
                        else if (command == "SERIAL")
                        {
                            writer.WriteLine("OK " + data.Serial);
                        }
                        else if (command == "PLATFORM")
                        {
                            writer.WriteLine("OK " + data.Platform);
                        }
                        else if (command == "LOGS")
                        {
                            writer.WriteLine("OK " + data.Punches.Count.ToString(CultureInfo.InvariantCulture));
                            foreach (var punch in data.Punches)
                            {
                                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}\t{3}", punch.EnrollNumber,
                                    punch.Time.ToString(DeviceData.TimeFormat, CultureInfo.InvariantCulture), punch.VerifyMode, punch.InOutMode));
                            }
                        }
                        else
                        {
                            writer.WriteLine("ERR unknown command");
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
