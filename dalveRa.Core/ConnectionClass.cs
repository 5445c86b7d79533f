/*
 * Holds the settings that the XML setup readers and writers load and save: database connection
 * values, the auto import interval text, online flags and several per-device lists kept in
 * parallel. InternvalWatcher turns interval text such as "5 min" into milliseconds. On empty or
 * spaceless text it sets AttendanceImporter.Message and returns 1.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using Oracle.DataAccess.Client;
using Npgsql;
using System.Windows.Forms;
using dalveRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace dalveRa.Core
{
    public class DBConnector
    {
        public string EncryptedCode { get; set; }

        public string ComputerName { get; set; }
        public string Database { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public int DatabasePort { get; set; }
        public string DatabaseProvider { get; set; }
        public string Interval { get; set; }

        public string DomainName { get; set; }

        public string IsOnline { get; set; }

        public string ImportRecords { get; set; }

        public string IsCodeVerified { get; set; }

        public string CompanyName { get; set; }
       

        /// <summary>
        /// One DeviceIpAddress per device. The setup writers read DeviceType, BranchId, DevicePort
        /// and BranchName at the same index i, so those lists must hold at least IpAddress.Count
        /// entries, in the same device order.
        /// </summary>
        public List<DeviceIpAddress> IpAddress = new List<DeviceIpAddress>();
        public List<string> DeviceType = new List<string>();
        public List<string> BranchId = new List<string>();
        public List<string> BranchName = new List<string>();
        public List<string> DevicePort = new List<string>();
        public string connectionstring = string.Empty;


        public static String GetDatabaseInformation(String url)
        {
            return "";
        }

       

    }

    public class InternvalWatcher
    {
        /// <summary>
        /// Expects "&lt;number&gt; &lt;unit&gt;" and compares only the unit's first three letters,
        /// ignoring case. For example "5 min" gives 5 * 60 * 1000 = 300000 and "2 Hours" gives 2 *
        /// 3600000 = 7200000. An unknown unit such as "5 weeks" falls through to return 1. A null
        /// interval throws at Length.
        /// </summary>
        public static int GetMilliSecond(string interval)
        {
            if (interval.Length > 0 && interval.Contains(' '))
            {
                string[] broken = new string[0];

                broken = interval.Split(' ');

                // short.Parse throws FormatException on a non-numeric first word and
                // OverflowException outside -32768..32767. Text with a leading space such as " 5
                // min" splits into an empty first word and throws. Words after the second are
                // ignored.
                int value = short.Parse(broken[0]);

                string type = broken[1];

                // Cutting the unit to three letters lets "sec", "second" and "seconds" all match.
                // A unit shorter than three letters stays as it is and matches no case.
                if (type.Length >= 3)
                {
                    type = type.Substring(0, 3);
                }

                //Interval based on seconds
                if (type.ToLower() == "sec")
                {
                    return (value) * 1000; // value * 1000
                }

                //Interval based on minutes
                else if (type.ToLower() == "min")
                {
                    return value * 60 * 1000; // value * 60 * 1000
                }
                //Interval based on hours
                else if (type.ToLower() == "hou")
                {
                    return value * 60 * 60 * 1000; // value * 60 * 60 * 1000
                }

                //Interval based on days
                else if (type.ToLower() == "day")
                {
                    return value * 24 * 60 * 60 * 1000; // value * 24 * 60 * 60 * 1000
                }
            }
            //Missing intrerval
            else if (interval.Length <= 0)
            {
                
               AttendanceImporter.Message= "Missing interval for auto schedule import";
            }
            else if (!interval.Contains(' '))
            { 
             
                  AttendanceImporter.Message= "Invalid format of interval for auto schedule import.";
            }

            // Returned for unknown units as well as for both message cases, so callers get 1 ms
            // instead of an exception.
            return 1;
        }
    }


   

}
