// Stands in for zkemkeeper.dll, the ZKTeco SDK's COM object CZKEM: the members the project calls
// (AttendanceImporter, frmImport, ZKDevice). It talks to the ZK device stand-in
// (stubs/DeviceStub, kind "zk") over TCP with a plain line protocol:
//   "CONNECT zk <comm key>" -> "OK" | "ERR ...";  "SERIAL" / "PLATFORM" -> "OK <text>";
//   "LOGS" -> "OK <count>" and one line per punch: enroll \t yyyy-MM-dd HH:mm:ss \t verify \t in/out;  "BYE".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace zkemkeeper
{
    public class CZKEM
    {
        private const int ConnectTimeout = 3000;

        private TcpClient client;
        private StreamReader reader;
        private StreamWriter writer;
        private readonly List<string[]> logs = new List<string[]>();
        private int logIndex;

        public bool Connect_Net(string IPAdd, int Portl)
        {
            Disconnect();
            var tcp = new TcpClient();
            try
            {
                var result = tcp.BeginConnect(IPAdd, Portl, null, null);
                if (!result.AsyncWaitHandle.WaitOne(ConnectTimeout) || !tcp.Connected)
                {
                    tcp.Close();
                    return false;
                }
                tcp.EndConnect(result);
                tcp.ReceiveTimeout = ConnectTimeout;
                tcp.SendTimeout = ConnectTimeout;
                var stream = tcp.GetStream();
                reader = new StreamReader(stream, Encoding.UTF8);
                writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                client = tcp;
                // This stub always sends comm key 0, whereas the real CZKEM sends the key set
                // earlier through SetCommPassword.
                if (Ask("CONNECT zk 0") == null)
                {
                    Disconnect();
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                tcp.Close();
                client = null;
                return false;
            }
        }

        public void Disconnect()
        {
            if (client == null)
            {
                return;
            }
            try
            {
                writer.WriteLine("BYE");
            }
            catch (Exception)
            {
            }
            client.Close();
            client = null;
            reader = null;
            writer = null;
        }

        public bool GetSerialNumber(int dwMachineNumber, out string dwSerialNumber)
        {
            dwSerialNumber = Ask("SERIAL");
            return dwSerialNumber != null;
        }

        public bool GetPlatform(int dwMachineNumber, ref string Platform)
        {
            var answer = Ask("PLATFORM");
            if (answer == null)
            {
                return false;
            }
            Platform = answer;
            return true;
        }

        public bool ReadAllGLogData(int dwMachineNumber)
        {
            return ReadGeneralLogData(dwMachineNumber);
        }

        // As the SDK does, false when the device holds no punches.
        public bool ReadGeneralLogData(int dwMachineNumber)
        {
            logs.Clear();
            logIndex = 0;
            var answer = Ask("LOGS");
            if (answer == null)
            {
                return false;
            }
            int count = int.Parse(answer, CultureInfo.InvariantCulture);
            for (int i = 0; i < count; i++)
            {
                var line = reader.ReadLine();
                if (line == null)
                {
                    logs.Clear();
                    return false;
                }
                logs.Add(line.Split('\t'));
            }
            return logs.Count > 0;
        }

        public bool GetGeneralLogDataStr(int dwMachineNumber, ref int dwEnrollNumber, ref int dwVerifyMode, ref int dwInOutMode, ref string TimeStr)
        {
            if (logIndex >= logs.Count)
            {
                return false;
            }
            var log = logs[logIndex++];
            dwEnrollNumber = int.Parse(log[0], CultureInfo.InvariantCulture);
            TimeStr = log[1];
            dwVerifyMode = int.Parse(log[2], CultureInfo.InvariantCulture);
            dwInOutMode = int.Parse(log[3], CultureInfo.InvariantCulture);
            return true;
        }

        public bool SSR_GetGeneralLogData(int dwMachineNumber, out string dwEnrollNumber, out int dwVerifyMode, out int dwInOutMode, out int dwYear, out int dwMonth, out int dwDay, out int dwHour, out int dwMinute, out int dwSecond, ref int dwWorkCode)
        {
            dwEnrollNumber = string.Empty;
            dwVerifyMode = dwInOutMode = dwYear = dwMonth = dwDay = dwHour = dwMinute = dwSecond = 0;
            if (logIndex >= logs.Count)
            {
                return false;
            }
            var log = logs[logIndex++];
            var time = DateTime.ParseExact(log[1], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            dwEnrollNumber = log[0];
            dwVerifyMode = int.Parse(log[2], CultureInfo.InvariantCulture);
            dwInOutMode = int.Parse(log[3], CultureInfo.InvariantCulture);
            dwYear = time.Year;
            dwMonth = time.Month;
            dwDay = time.Day;
            dwHour = time.Hour;
            dwMinute = time.Minute;
            dwSecond = time.Second;
            // The work code is always 0 here, whereas the real SDK returns the work code stored
            // with each punch.
            dwWorkCode = 0;
            return true;
        }

        // Sends one command; the text after "OK " or null when the device refuses or is gone.
        private string Ask(string command)
        {
            if (client == null)
            {
                return null;
            }
            try
            {
                writer.WriteLine(command);
                var line = reader.ReadLine();
                if (line == null || !(line == "OK" || line.StartsWith("OK ", StringComparison.Ordinal)))
                {
                    return null;
                }
                return line.Length > 3 ? line.Substring(3) : string.Empty;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
