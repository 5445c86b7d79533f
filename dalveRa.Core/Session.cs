using System.Collections.Generic;

namespace dalveRa.Core
{
    /// <summary>
    /// Process-wide values shared by every form. Each one is null until assigned and keeps its
    /// value until overwritten. Most are held as text, so flags such as _IsOnline and
    /// _ImportIfAllOnline are compared as strings rather than bools.
    /// </summary>
    public static class Session
    {
        /// <summary>
        /// Used for database connection.
        /// </summary>
        public static string _DbConn { get; set; }

        /// <summary>
        /// For Full name of the user
        /// Will be set upon Signin
        /// </summary>
        public static string _Name { get; set; }

        /// <summary>
        /// Kept as text like the other session values, with no parsing done here.
        /// </summary>
        public static string _StartTime { get; set; }

        /// <summary>
        /// For checking if the connection is online or not
        /// </summary>
        public static string _IsOnline { get; set; }

        /// <summary>
        /// Compnay of the User
        /// </summary>
        public static string _CompanyName { get; set; }

        /// <summary>
        /// Server name of the Computer
        /// </summary>
        public static string _Server { get; set; }

        /// <summary>
        /// Database name of server
        /// </summary>
        public static string _Database { get; set; }

        /// <summary>
        /// Database Username of the server
        /// </summary>
        public static string _DatabaseUser { get; set; }

        /// <summary>
        /// Database password of the server
        /// </summary>
        public static string _DatabasePassword { get; set; }

        /// <summary>
        /// For Title of the project
        /// </summary>
        public static string _CompanyTitle { get; set; }

        /// <summary>
        /// For database provider selected by the user
        /// </summary>
        public static string _Provider { get; set; }

        /// <summary>
        /// For source of attendance records if host or device.
        /// </summary>
        public static string _ImportFrom { get; set; }

        /// <summary>
        /// Contains DBE, DBO, DBI
        /// </summary>
        public static string _ConnType { get; set; }

        /// <summary>
        /// Interval of import attendance
        /// </summary>
        public static string _Interval { get; set; }

        /// <summary>
        /// For Activation Message
        /// </summary>
        public static string _ActivationMessage { get; set; }

        /// <summary>
        /// For multilple Branches
        /// </summary>
        public static string _Domain { get; set; }

        /// <summary>
        /// If the value of this key is yes then import attendance logs only when all the devices are online
        /// </summary>
        public static string _ImportIfAllOnline { get; set; }

        /// <summary>
        /// Stores all Ip Address and their Description
        /// </summary>
        public static List<DeviceIpAddress> _DeviceIpAddressList { get; set; }
    }
}
