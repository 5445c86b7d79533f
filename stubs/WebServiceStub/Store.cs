// Stand-in for the vendor's web service (WebService.asmx), its data: the service's own database
// (domains with the connection and company they answer, branches, users, devices) and each
// customer's database (the attendance table TBLMAGICPLUSDATA). Here they are SQLite files beside
// the data file: DATAFILE.sqlite and DATAFILE.<domain>.sqlite, made afresh from the data file at
// start. Data file: one record a line, fields separated by '|', blank lines and '#' lines skipped:
//     domain|NAME|COMPUTER|DATABASE|USERID|PASSWORD|STATUS|COMPANY       (STATUS "Online" or other)
//     branch|DOMAIN|BRANCH_ID|BRANCH_NAME
//     user|DOMAIN|USERNAME|PASSWORD|NAME
//     device|DOMAIN|IPAddress|Location|DeviceType|Port|DeviceUsername|DevicePassword
//     punch|DOMAIN|REORDID|EMPLOYEEENROLLNUMBER|COMMNUMBER|COMMMODE|SIGNINDATE|SIGNINTIME|UPDATESTATUS|BranchID|IpAddress
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WebServiceStub
{
    public class Store
    {
        private const string AttendanceTable =
            "CREATE TABLE TBLMAGICPLUSDATA (REORDID INTEGER, EMPLOYEEENROLLNUMBER INTEGER, COMMNUMBER INTEGER, COMMMODE INTEGER, " +
            "SIGNINDATE TEXT, SIGNINTIME TEXT, UPDATESTATUS INTEGER, BranchID INTEGER, IpAddress TEXT)";

        private static readonly string[] DateFormats = { "MM/dd/yyyy", "M/d/yyyy", "yyyy-MM-dd", "yyyy/MM/dd", "MM/dd/yyyy HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
        private static readonly string[] TimeFormats = { "HH:mm:ss", "H:mm:ss", "HH:mm" };

        private readonly string _dataFile;

        public Store(string dataFile)
        {
            _dataFile = Path.GetFullPath(dataFile);
            string mainFile = _dataFile + ".sqlite";
            if (File.Exists(mainFile))
            {
                File.Delete(mainFile);
            }

            using (var conn = Open(mainFile))
            {
                Execute(conn, "CREATE TABLE Domains (Name TEXT PRIMARY KEY COLLATE NOCASE, ComputerName TEXT, DatabaseName TEXT, UserId TEXT, Password TEXT, Status TEXT, CompanyName TEXT)");
                Execute(conn, "CREATE TABLE Branches (Domain TEXT COLLATE NOCASE, BranchId INTEGER, BranchName TEXT)");
                Execute(conn, "CREATE TABLE Users (Domain TEXT COLLATE NOCASE, UserName TEXT COLLATE NOCASE, Password TEXT, Name TEXT)");
                Execute(conn, "CREATE TABLE Devices (Domain TEXT COLLATE NOCASE, IPAddress TEXT, Location TEXT, DeviceType TEXT, Port TEXT, DeviceUsername TEXT, DevicePassword TEXT)");

                var records = File.ReadAllLines(dataFile)
                    .Select(line => line.Trim())
                    .Where(line => line.Length > 0 && !line.StartsWith("#"))
                    .Select(line => line.Split('|').Select(field => field.Trim()).ToArray())
                    .ToList();

                foreach (var f in records.Where(r => r[0] == "domain"))
                {
                    Execute(conn, "INSERT INTO Domains VALUES (@p1, @p2, @p3, @p4, @p5, @p6, @p7)", Fields(f, 7));
                    string domainFile = DomainFile(f[1]);
                    if (File.Exists(domainFile))
                    {
                        File.Delete(domainFile);
                    }
                    using (var domainConn = Open(domainFile))
                    {
                        Execute(domainConn, AttendanceTable);
                    }
                }
                foreach (var f in records.Where(r => r[0] == "branch"))
                {
                    Execute(conn, "INSERT INTO Branches VALUES (@p1, @p2, @p3)", Fields(f, 3));
                }
                foreach (var f in records.Where(r => r[0] == "user"))
                {
                    Execute(conn, "INSERT INTO Users VALUES (@p1, @p2, @p3, @p4)", Fields(f, 4));
                }
                foreach (var f in records.Where(r => r[0] == "device"))
                {
                    Execute(conn, "INSERT INTO Devices VALUES (@p1, @p2, @p3, @p4, @p5, @p6, @p7)", Fields(f, 7));
                }
                foreach (var f in records.Where(r => r[0] == "punch"))
                {
                    string domain = FindDomain(f[1]);
                    if (domain == null)
                    {
                        throw new InvalidDataException("punch for unknown domain " + f[1]);
                    }
                    using (var domainConn = Open(DomainFile(domain)))
                    {
                        Execute(domainConn, "INSERT INTO TBLMAGICPLUSDATA VALUES (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)", Fields(f, 10).Skip(1).ToArray());
                    }
                }
                foreach (var f in records.Where(r => !new[] { "domain", "branch", "user", "device", "punch" }.Contains(r[0])))
                {
                    throw new InvalidDataException("unknown record: " + string.Join("|", f));
                }
            }
        }

        /// <summary>
        /// The domain's row (Name, ComputerName, DatabaseName, UserId, Password, Status, CompanyName)
        /// or null when it is unknown.
        /// </summary>
        public DataRow Domain(string name)
        {
            var rows = Query("SELECT * FROM Domains WHERE Name = @p1", name ?? "");
            return rows.Rows.Count > 0 ? rows.Rows[0] : null;
        }

        /// <summary>
        /// Name of the domain, or null when it is unknown.
        /// </summary>
        public string FindDomain(string name)
        {
            var row = Domain(name);
            return row == null ? null : (string)row["Name"];
        }

        public DataTable Query(string sql, params object[] values)
        {
            using (var conn = Open(_dataFile + ".sqlite"))
            {
                return Query(conn, sql, values);
            }
        }

        /// <summary>
        /// Runs a query on the domain's own database.
        /// </summary>
        public DataTable QueryDomain(string domain, string sql, params object[] values)
        {
            using (var conn = Open(DomainFile(domain)))
            {
                return Query(conn, sql, values);
            }
        }

        /// <summary>
        /// Runs the statements on the domain's own database, all or none.
        /// </summary>
        public void ExecuteDomain(string domain, IEnumerable<string> statements)
        {
            using (var conn = Open(DomainFile(domain)))
            using (var transaction = conn.BeginTransaction())
            {
                foreach (var statement in statements)
                {
                    using (var cmd = new SQLiteCommand(statement, conn, transaction))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// The latest SIGNINDATE and SIGNINTIME of the domain's rows that pass the filter, as
        /// "yyyy/MM/dd HH:mm:ss"; empty when there are none.
        /// </summary>
        public string MaxSignIn(string domain, string filter, params object[] values)
        {
            var rows = QueryDomain(domain, "SELECT SIGNINDATE, SIGNINTIME FROM TBLMAGICPLUSDATA WHERE " + filter, values);
            DateTime? max = null;
            foreach (DataRow row in rows.Rows)
            {
                DateTime date;
                if (!DateTime.TryParseExact(Convert.ToString(row[0], CultureInfo.InvariantCulture), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    continue;
                }
                DateTime time;
                if (DateTime.TryParseExact(Convert.ToString(row[1], CultureInfo.InvariantCulture), TimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                {
                    date = date.Date + time.TimeOfDay;
                }
                if (max == null || date > max)
                {
                    max = date;
                }
            }
            return max == null ? "" : max.Value.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private string DomainFile(string domain)
        {
            var safe = new string(domain.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) || c == '.' || c == '-' ? c : '_').ToArray());
            return _dataFile + "." + safe + ".sqlite";
        }

        private static SQLiteConnection Open(string file)
        {
            var conn = new SQLiteConnection("Data Source=" + file);
            conn.Open();
            return conn;
        }

        private static object[] Fields(string[] record, int count)
        {
            return Enumerable.Range(1, count).Select(i => (object)(i < record.Length ? record[i] : "")).ToArray();
        }

        private static void Execute(SQLiteConnection conn, string sql, params object[] values)
        {
            using (var cmd = Command(conn, sql, values))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private static DataTable Query(SQLiteConnection conn, string sql, object[] values)
        {
            using (var cmd = Command(conn, sql, values))
            using (var reader = cmd.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        private static SQLiteCommand Command(SQLiteConnection conn, string sql, object[] values)
        {
            var cmd = new SQLiteCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + (i + 1), values[i]);
            }
            return cmd;
        }
    }
}
