/*
 * Pulls punch records from a device's event search and turns each one into an attendanceLog.
 * PullAttendance takes a numeric minor code and starts at position 0. GetLogs maps a minor name
 * through minorCodes and starts at the caller's position. Both hand off to Search, which repeats
 * the POST under one searchID, advances the position by each page's numOfMatches and gathers every
 * page into one list. Status becomes true only when the loop ends on an answer other than "MORE"
 * or on an empty page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace dalveRa.Core.HikVision
{
    // Reads access-control events (punches) from a device: the ISAPI event search
    // POST /ISAPI/AccessControl/AcsEvent?format=json by time range, major and minor event type,
    // a page at a time until the device answers other than "MORE".
    public class GetEvent
    {
        /// <summary>
        /// This is the most records asked for per page; the device may return fewer.
        /// </summary>
        private const int PageSize = 30;

        // The minor event types that GetLogs names, as their codes.
        private static readonly Dictionary<string, uint> minorCodes = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            { "CARD_AND_PSW_PASS", 2 },
            { "FINGERPRINT_COMPARE_PASS", 38 },
            { "CARD_FINGERPRINT_VERIFY_PASS", 40 },
            { "CARD_FINGERPRINT_PASSWD_VERIFY_PASS", 43 },
            { "FINGERPRINT_PASSWD_VERIFY_PASS", 46 },
            { "COMBINED_VERIFY_PASS", 49 },
            { "Face_Match", 75 },
        };

        private readonly DeviceInfo deviceInfo;

        public GetEvent(DeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
        }

        public AttendanceResponse PullAttendance(DateTime startTime, DateTime endTime, int major, uint minor)
        {
            return Search(startTime, endTime, major, minor, 0);
        }

        public AttendanceResponse GetLogs(DateTime startTime, DateTime endTime, int major, string minor, int searchResultPosition)
        {
            uint code;
            // The lookup ignores case. An unknown name returns Status false with attendancelog
            // left null, not an empty list.
            if (!minorCodes.TryGetValue(minor, out code))
            {
                return new AttendanceResponse { Status = false };
            }
            return Search(startTime, endTime, major, code, searchResultPosition);
        }

        private AttendanceResponse Search(DateTime startTime, DateTime endTime, int major, uint minor, int position)
        {
            // The list is created up front, so a failure on a later page returns the records
            // already gathered, with Status false.
            var result = new AttendanceResponse { Status = false, attendancelog = new List<attendanceLog>() };
            string url = "http://" + deviceInfo.strDeviceIP + ":" + deviceInfo.strHttpPort + "/ISAPI/AccessControl/AcsEvent?format=json";
            // One searchID for every page ties the pages to the same search on the device.
            string searchId = Guid.NewGuid().ToString("N");
            var client = new HttpClient();
            while (true)
            {
                var condition = new JObject
                {
                    ["searchID"] = searchId,
                    ["searchResultPosition"] = position,
                    ["maxResults"] = PageSize,
                    ["major"] = major,
                    ["minor"] = minor,
                    ["startTime"] = FormatTime(startTime),
                    ["endTime"] = FormatTime(endTime),
                };
                string body = new JObject { ["AcsEventCond"] = condition }.ToString();
                string response = string.Empty;
                // A non-zero result means the device answered with an error or could not be
                // reached; CHCNetSDK's last error then holds the reason.
                if (client.Send(deviceInfo.strUsername, deviceInfo.strPassword, url, "POST", body, "application/json", ref response) != 0)
                {
                    return result;
                }
                // An answer that is not JSON makes Parse throw out of Search to the caller.
                var events = JObject.Parse(response)["AcsEvent"];
                if (events == null)
                {
                    return result;
                }
                var infoList = events["InfoList"] as JArray;
                if (infoList != null)
                {
                    foreach (var info in infoList)
                    {
                        result.attendancelog.Add(new attendanceLog
                        {
                            UserId = (string)info["employeeNoString"],
                            Time = ParseTime((string)info["time"]).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                        });
                    }
                }
                // numOfMatches is the number of records on this page. For example, position 0 with
                // 30 matches and "MORE" makes the next request start at 30.
                int found = (int?)events["numOfMatches"] ?? 0;
                // Stopping on zero matches keeps a "MORE" answer with no records from repeating
                // the same position forever.
                if ((string)events["responseStatusStrg"] != "MORE" || found == 0)
                {
                    break;
                }
                position += found;
            }
            result.Status = true;
            return result;
        }

        // ISAPI times carry a UTC offset; the device's clock time is what counts on both sides, so the
        // client sends its times as they are and keeps the device's times as they are.
        private static string FormatTime(DateTime time)
        {
            // The Kind of the time is dropped and a zero offset is attached, so a clock time of
            // 08:30 is sent as "...T08:30:00+00:00".
            return new DateTimeOffset(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), TimeSpan.Zero).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
        }

        private static DateTime ParseTime(string time)
        {
            // .DateTime drops the offset and keeps the clock time, so "...T08:30:00+08:00" becomes
            // 08:30 with Kind Unspecified.
            return DateTimeOffset.Parse(time, CultureInfo.InvariantCulture).DateTime;
        }
    }
}
