/*
 * Reads and writes rows of the Device table through DbContext, and turns an attendance .dat file
 * into AttendanceLog objects. Each database method builds one SQL statement, binds its values as
 * named parameters, and maps result columns to Device fields by their position in the SELECT list.
 * The file import splits the raw bytes into CR LF lines and hands each line to UDisk to pull out
 * its fields.
 */
using dalveRa.ZKSDK;
using System.Collections.Generic;
using dalveRa.Core;
using dalveRa.DataAccess;
using dalveRa.Entities;
using System.Linq;
using System;
using dalveRa.Core.ZKUDisk;
using System.IO;
using System.Globalization;
namespace dalveRa.BusinessAccess
{
    public class BALDevice :BusinessAccessBase
    {
        public IEnumerable<Device> GetDevices()
        {
           // The reader lambda reads columns by ordinal, so its indexes must stay in the same
           // order as the SELECT list.
           var result= DbContext.ExecuteList(
                "SELECT DeviceID, IPAddress, Port, ModelNo, Name, Status, SerialNo FROM Device ORDER BY Name",
                reader => new Device
                {
                    DeviceID = reader.Get<long>(0),
                    IPAddress = reader.Get<string>(1),
                    Port = reader.Get<int>(2),
                    ModelNo = reader.Get<string>(3),
                    Name = reader.Get<string>(4),
                    Status=reader.Get<int>(5),
                    SerialNo=reader.Get<string>(6)
                });
            return Utility.ToList(result);
        }

        public void Save(Device device)
        {
            // Status is always written as the literal 1, whatever device.Status holds, and
            // DeviceID is not supplied.
            DbContext.ExecuteNonQuery("INSERT INTO Device(IPAddress, Port, ModelNo, Name, Status, SerialNo) VALUES(@IPAddress, @Port, @ModelNo, @Name, 1, @SerialNo)",
                args =>
                {
                    args.Add("@IPAddress", device.IPAddress);
                    args.Add("@Port", device.Port);
                    args.Add("@ModelNo", device.ModelNo);
                    args.Add("@Name", device.Name);
                    args.Add("@SerialNo", device.SerialNo);
                });
        }
        public void Update(Device device)
        {
            // ModelNo and Status are left unchanged here, and a DeviceID that matches no row
            // updates nothing.
            DbContext.ExecuteNonQuery(@"UPDATE Device SET IPAddress = @IPAddress, Port = @Port, Name = @Name, SerialNo = @SerialNo WHERE DeviceID = @DeviceID",
                args =>
                {
                    args.Add("@DeviceID", device.DeviceID);
                    args.Add("@IPAddress", device.IPAddress);
                    args.Add("@Port", device.Port);
                    args.Add("@Name", device.Name);
                    args.Add("@SerialNo", device.SerialNo);
                });
        }
        public void Delete(long deviceID)
        {
            DbContext.ExecuteNonQuery("DELETE FROM Device WHERE DeviceID = @DeviceID", args=>args.Add("@DeviceID", deviceID));
        }
        public Device FindDeviceByIP(string ipAddress)
        {
            // FirstOrDefault gives null when no device has this IP; if several do, the query has
            // no ORDER BY, so which one comes back is not fixed.
            return DbContext.ExecuteList("SELECT DeviceID, IPAddress, Port, ModelNo, Name, Status, SerialNo FROM Device WHERE IPAddress = @IPAddress", args => args.Add("@IPAddress", ipAddress),
                reader => new Device
                {
                    DeviceID = reader.Get<long>(0),
                    IPAddress = reader.Get<string>(1),
                    Port = reader.Get<int>(2),
                    ModelNo = reader.Get<string>(3),
                    Name = reader.Get<string>(4),
                    Status = reader.Get<int>(5),
                    SerialNo = reader.Get<string>(6)
                }).FirstOrDefault();
        }
        /// <summary>
        /// Lấy attendance log từ file .dat export ra từ fle upload.
        /// </summary>
        public List<AttendanceLog> GetAttLogFromUSBData(string fileName)
        {
            List<AttendanceLog> atts = new List<AttendanceLog>();
            UDisk uDisk = new UDisk();
            // The whole file is read into memory at once.
            byte[] bytes = File.ReadAllBytes(fileName);
            int length =  bytes.Length;
            // These locals are passed by ref and refilled from each line before the log is built.
            string userId = null, inOutMode = null;
            string verifyTime = null;
            string verifyMode = null;
            string deviceId = null, datetime = null;
            // DateTime.Parse uses this format so that verifyTime dates in yyyy/MM/dd order are
            // read correctly.
            DateTimeFormatInfo dateTimeFormat = new DateTimeFormatInfo
            {
                ShortDatePattern = "yyyy/MM/dd"
            };
            int start = 0;
            // Stopping at length - 1 keeps bytes[i + 1] in range, and bytes after the last CR LF
            // are never parsed.
            for (int i = start; i < length - 1; i++)
            {
                if (bytes[i] == 13 && bytes[i + 1] == 10)
                {
                    // Each line includes its CR LF. For "AB\r\nCD\r\n", i = 2 gives 3 + 1 - 0 = 4
                    // bytes, and start becomes 4.
                    int lineLength = (i + 1) + 1 - start;
                    byte[] line = new byte[lineLength];
                    Array.Copy(bytes, start, line, 0, lineLength);
                    uDisk.GetAttLogFromDat(line, lineLength, ref userId, ref verifyTime, ref deviceId, ref inOutMode, ref verifyMode, ref datetime);
                    // A field that is not numeric, or a bad date, throws and stops the whole
                    // import without returning any logs.
                    AttendanceLog log = new AttendanceLog(){DeviceID = Convert.ToInt32(deviceId), EnrollmentNo = Convert.ToInt32(userId), VerifyMode = Convert.ToInt32(verifyMode), InOutMode = Convert.ToInt32(inOutMode), AttDateTime = DateTime.Parse(verifyTime, dateTimeFormat)};
                    atts.Add(log);
                    start = start + lineLength;
                }
            }
            return atts;
        }
    }
}
