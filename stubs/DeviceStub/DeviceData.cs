// Part of DeviceStub (see Program.cs): the device's data file. Plain text, one "key=value" a line,
// '#' starts a comment line:
//   serial=ZK2026A0001                 the device's serial number
//   platform=ZMM220_TFT                its platform name
//   username=admin                     hikvision: the user that logs in
//   password=Abcd1234                  zk / hysoon: the communication password (a number, 0 or empty = none);
//                                      hikvision: the user's password (empty = device not yet activated)
//   punch=1001,2026-12-01 08:00:00,1,0 a punch: enroll number, date-time, verify mode, in/out mode
//                                      (hikvision: the verify mode is the event's minor code, e.g. 75 face, 38 fingerprint)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DeviceStub
{
    internal class Punch
    {
        internal int EnrollNumber;
        internal DateTime Time;
        internal int VerifyMode;
        internal int InOutMode;
    }

    internal class DeviceData
    {
        internal const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        internal string Serial = string.Empty;
        internal string Platform = string.Empty;
        internal string Username = "admin";
        internal string Password = string.Empty;
        internal readonly List<Punch> Punches = new List<Punch>();

        internal static DeviceData Read(string path)
        {
            var data = new DeviceData();
            int number = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                number++;
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals < 0)
                {
                    throw new FormatException(path + ":" + number + ": expected key=value");
                }
                var key = line.Substring(0, equals).Trim().ToLowerInvariant();
                var value = line.Substring(equals + 1).Trim();
                switch (key)
                {
                    case "serial":
                        data.Serial = value;
                        break;
                    case "platform":
                        data.Platform = value;
                        break;
                    case "username":
                        data.Username = value;
                        break;
                    case "password":
                        data.Password = value;
                        break;
                    case "punch":
                        var parts = value.Split(',');
                        if (parts.Length != 4)
                        {
                            throw new FormatException(path + ":" + number + ": punch=enroll,yyyy-MM-dd HH:mm:ss,verify,inout");
                        }
                        data.Punches.Add(new Punch
                        {
                            EnrollNumber = int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
                            Time = DateTime.ParseExact(parts[1].Trim(), TimeFormat, CultureInfo.InvariantCulture),
                            VerifyMode = int.Parse(parts[2].Trim(), CultureInfo.InvariantCulture),
                            InOutMode = int.Parse(parts[3].Trim(), CultureInfo.InvariantCulture),
                        });
                        break;
                    default:
                        throw new FormatException(path + ":" + number + ": unknown key " + key);
                }
            }
            return data;
        }

        // The communication password of a ZK or Hysoon device; 0 when there is none.
        internal int CommPassword()
        {
            return Password.Length == 0 ? 0 : int.Parse(Password, CultureInfo.InvariantCulture);
        }
    }
}
