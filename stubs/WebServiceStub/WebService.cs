// Stand-in for the vendor's SOAP web service (WebService.asmx): the operations of IWebServiceSoap,
// answered from the Store. An unknown domain (or a connection that names none) gets an empty
// answer; GetActivationCode belongs to licensing and always refuses with an empty code.
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.ServiceModel;
using Newtonsoft.Json;

namespace WebServiceStub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true)]
    public class WebService : IWebServiceSoap
    {
        private readonly Store _store;

        public WebService(Store store)
        {
            _store = store;
        }

        public string ExecuteQuery_IsValidDomain(string validationcode, string url)
        {
            var domain = _store.Domain(url);
            if (domain == null)
            {
                return "";
            }
            return "Data Source=" + domain["ComputerName"] + "; Initial Catalog=" + domain["DatabaseName"] + "; User ID=" + domain["UserId"] + "; Password='" + domain["Password"] + "'";
        }

        public DataTable GetBranches(string url)
        {
            var branches = new DataTable("Branches");
            branches.Columns.Add("BRANCH_ID", typeof(int));
            branches.Columns.Add("BRANCH_NAME", typeof(string));
            foreach (DataRow row in _store.Query("SELECT BranchId, BranchName FROM Branches WHERE Domain = @p1 ORDER BY BranchId", url ?? "").Rows)
            {
                branches.Rows.Add(Convert.ToInt32(row[0]), row[1]);
            }
            return branches;
        }

        public bool ExecuteQuery(string validationcode, string url, string sql)
        {
            var domain = _store.FindDomain(url);
            if (domain == null)
            {
                return false;
            }
            try
            {
                _store.ExecuteDomain(domain, TSqlBatch.ToSQLite(sql ?? ""));
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
            return true;
        }

        public string GetMaxAttendanceDateByDeviceIp(string url, string IpAddress)
        {
            var domain = _store.FindDomain(url);
            return domain == null ? "" : _store.MaxSignIn(domain, "IpAddress = @p1", IpAddress ?? "");
        }

        public string GetMagicplusMaximumDateCompanyWise(string url)
        {
            var domain = _store.FindDomain(url);
            return domain == null ? "" : _store.MaxSignIn(domain, "1 = 1");
        }

        public string GetMagicplusMaximumDateBranchWiseWise(string url, int BranchId)
        {
            var domain = _store.FindDomain(url);
            return domain == null ? "" : _store.MaxSignIn(domain, "BranchID = @p1", BranchId);
        }

        public string CheckServerStatus()
        {
            return "true";
        }

        public string GetMaxAttendanceDateByDeviceIpNew(string url, string ip)
        {
            return GetMaxAttendanceDateByDeviceIp(url, ip);
        }

        public string[] GetConnectionString(string domain)
        {
            var row = _store.Domain(domain);
            if (row == null)
            {
                return new string[0];
            }
            return new[] { "ComputerName", "DatabaseName", "UserId", "Password", "Status" }.Select(column => (string)row[column]).ToArray();
        }

        public string Login(string conn, string user, string pass)
        {
            var domain = DomainOfConnection(conn);
            if (domain == null)
            {
                return "";
            }
            var users = _store.Query("SELECT Name FROM Users WHERE Domain = @p1 AND UserName = @p2 AND Password = @p3", domain, user ?? "", pass ?? "");
            return users.Rows.Count > 0 ? (string)users.Rows[0][0] : "";
        }

        public string GetCompanyDetail(string conn)
        {
            var domain = DomainOfConnection(conn);
            return domain == null ? "" : (string)_store.Domain(domain)["CompanyName"];
        }

        public string GetIpAddress(string domain)
        {
            var name = _store.FindDomain(domain);
            if (name == null)
            {
                return "";
            }
            var devices = _store.Query("SELECT IPAddress, Location, DeviceType, Port, DeviceUsername, DevicePassword FROM Devices WHERE Domain = @p1", name);
            return JsonConvert.SerializeObject(devices);
        }

        public string GetActivationCode(string domain)
        {
            return "";
        }

        /// <summary>
        /// The domain named by a connection string: its Data Source and Initial Catalog (and its
        /// User ID and Password when given) match the domain's; a bare domain name names itself.
        /// </summary>
        private string DomainOfConnection(string conn)
        {
            if (string.IsNullOrWhiteSpace(conn))
            {
                return null;
            }
            if (!conn.Contains("="))
            {
                return _store.FindDomain(conn.Trim());
            }

            var builder = new DbConnectionStringBuilder();
            try
            {
                builder.ConnectionString = conn;
            }
            catch (ArgumentException)
            {
                return null;
            }

            string server = Value(builder, "Data Source", "Server");
            string database = Value(builder, "Initial Catalog", "Database");
            string userId = Value(builder, "User ID", "User Id");
            string password = Value(builder, "Password");
            foreach (DataRow row in _store.Query("SELECT * FROM Domains").Rows)
            {
                if (Same(server, row["ComputerName"]) && Same(database, row["DatabaseName"])
                    && (userId == null || Same(userId, row["UserId"]))
                    && (password == null || password == (string)row["Password"]))
                {
                    return (string)row["Name"];
                }
            }
            return null;
        }

        private static string Value(DbConnectionStringBuilder builder, params string[] keys)
        {
            foreach (var key in keys)
            {
                object value;
                if (builder.TryGetValue(key, out value))
                {
                    return Convert.ToString(value).Trim();
                }
            }
            return null;
        }

        private static bool Same(string value, object stored)
        {
            return value != null && string.Equals(value, (string)stored, StringComparison.OrdinalIgnoreCase);
        }
    }
}
