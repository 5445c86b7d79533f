/*
 * Wraps calls to a WebService client in static helpers used around sign-in. They fetch server
 * connection details for a domain, log in, read the company name, load the device list and read
 * the activation code. They also build connection strings for local database providers and turn
 * license day counts into user messages. Each helper makes its own WebService instance, and the
 * class keeps no state between calls.
 */
using dalveRa.Core.Webservice;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace dalveRa.Core
{
    public static class Service
    {
        /// <summary>
        /// Will get the connection string for server connection
        /// </summary>
        /// <returns></returns>
        public static DBConnector GetConnectionString(string domainname)
        {
            try
            {
                WebService service = new WebService();
                // The reply is read by position: server, database, user, password, then online
                // status.
                string[] retArr = service.GetConnectionString(domainname);

                DBConnector db = new DBConnector();
                db.ComputerName = retArr[0];
                db.Database = retArr[1];
                db.UserId = retArr[2];
                db.Password = retArr[3];
                // Only the exact, case-sensitive text "Online" gives "true". Any other value, such
                // as "online", gives "false".
                db.IsOnline = retArr[4] == "Online" ? "true" : "false";

                return db;
            }

            catch
            {
                // Any failure lands here and yields a new DBConnector with none of these fields
                // set. That includes a service error, a null reply or a reply with fewer than five
                // items.
                return new DBConnector();
            }

        }

        /// <summary>
        /// Will generate connection string upon opening the form
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="ipAddress"></param>
        /// <param name="db"></param>
        /// <param name="dbusername"></param>
        /// <param name="dbpassword"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string GenerateConnStringForLocalDbs(string provider, string ipAddress, string db, string dbusername, string dbpassword, string username, string password)
        {
            string conn = string.Empty;

            // An empty provider is treated as SQL Server.
            if (provider == "SQL Server" || provider == "")
            {
                // Only the SQL Server form wraps the password in single quotes.
                conn = "Data Source=" + ipAddress + "; Initial Catalog=" + db + "; User ID=" + dbusername + "; Password='" + dbpassword + "'";
            }
            else if (provider == "Postgre SQL")
            {
                // The PostgreSQL port is fixed at 5432 whatever the address holds.
                conn = "Server =" + ipAddress + "; Port = 5432; Database = " + db + "; User Id = " + dbusername + "; Password = " + dbpassword + "";
            }
            else if (provider == "Oracle")
            {
                conn = "Data Source=" + ipAddress + "; User ID=" + dbusername + " ; Password=" + dbpassword + "";
            }
            else if (provider == "Microsoft Access")
            {
                // Microsoft Access and any provider not listed above both return an empty string.
                conn = "";
            }

            return conn;
        }

        /// <summary>
        /// Will get the user detail upon signin
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string GetUserDetail(string conn, string username, string password)
        {
            WebService service = new WebService();
            return service.Login(conn, username, password);
        }

        /// <summary>
        /// Will get the company name of the customer upon signin
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public static string GetCompanyDetails(string conn)
        {
            WebService service = new WebService();
            return service.GetCompanyDetail(conn);
        }


        public static List<DeviceIpAddress> GetIpAddress(string domainName)
        {
            WebService service = new WebService();
            // The service reply is parsed as a JSON array of devices, and a JSON "null" reply
            // gives null.
            var devices = JsonConvert.DeserializeObject<List<DeviceIpAddress>>(service.GetIpAddress(domainName));
            return devices;
        }

        public static string GetUserDetailLocalSql()
        {
            return "";
        }

        /// <summary>
        /// Will Get License of the Customer
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static string GetActivationCode(string domain)
        {
            WebService service = new WebService();
            return service.GetActivationCode(domain);
        }

        /// <summary>
        /// Will build the license message from the activation code
        /// </summary>
        /// <param name="activationCode"></param>
        /// <returns></returns>
        public static string GetActivationMessage(string activationCode)
        {
            // An empty code means no message, so the caller gets an empty string back.
            if (activationCode == "")
            {
                return "";
            }
            else
            {

                if (activationCode.Contains("##"))
                {

                    // The text before "##" is a signed day count, and the text after it is shown
                    // as-is. For "-3##x" the result is "License has expired 3day(s) ago. Please
                    // renew." A non-numeric first part throws FormatException, which is not caught
                    // here.
                    var items = activationCode.Split(new string[] { "##" }, StringSplitOptions.None);
                    if (Convert.ToInt32(items[0]) < 0)
                    {
                        return "License has expired " + Math.Abs(Convert.ToInt32(items[0])) + "day(s) ago. Please renew.";
                    }
                    else
                    {
                        return "your license is going to expire on " + items[1] + "";
                    }

                }
                else
                {

                    // A plain code is a signed day count, the same form GetExpiryDate returns when
                    // 60 days or fewer remain. For "-5" the result is "License has expired 5day(s)
                    // ago. Please renew."
                    if (Convert.ToInt32(activationCode) < 0)
                    {
                        return "License has expired " + Math.Abs(Convert.ToInt32(activationCode)) + "day(s) ago. Please renew.";
                    }
                    else
                    {
                        // Zero or a positive count, such as "10", adds that many days to today.
                        // The result is formatted with the current culture's default date-and-time
                        // text.
                        return "your license is going to expire on " + DateTime.Today.AddDays(Convert.ToInt32(activationCode)) + "";
                    }
                }
            }



        }

        public static string GetExpiryDate(string activationCode)
        {
            Security crypto = new Security();
            var decryptedString = crypto.Decrypt(activationCode);

            // The second '~'-separated piece of the decrypted text is parsed as the expiry date.
            // Fewer than two pieces throws.
            var stringArray = decryptedString.Split('~');

            var days = Convert.ToDateTime(stringArray[1]).Subtract(DateTime.Today).Days;

            // Whole days are counted from today's midnight, so 30 days left gives "30" and 61
            // gives "valid". An expiry in the past gives a negative count, which is also returned
            // as text.
            if (days <= 60)
            {
                return days.ToString();
            }
            else
            {
                return "valid";
            }

        }
    }
}
