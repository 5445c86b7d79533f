using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using dalveRa.Core;
using dalveRa.Core.HikVision;
using Oracle.DataAccess.Client;
using Xunit;

namespace dalveRa.Tests
{
    /// <summary>
    /// What dalveRa.Core does, each part through Core's own public calls.
    /// </summary>
    public class CoreTests : IDisposable
    {
        private const string Postgres = "Server=127.0.0.1; Port=5432; Database=dalvera; User Id=dalvera; Password=dalvera";

        private readonly string dir = Path.Combine(Path.GetTempPath(), "coretests-" + Guid.NewGuid().ToString("N"));

        public CoreTests()
        {
            FormDriver.NoSynchronizationContext();
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Security_DecryptsWhatItEncrypted()
        {
            var security = new Security();
            string cipher = security.Encrypt("secret 1");

            Assert.NotEqual("secret 1", cipher);
            Assert.Equal("secret 1", new Security().Decrypt(cipher));
            Assert.Equal("Café Zürich", security.Decrypt(security.Encrypt("Café Zürich")));
            // Text that is not Base64 decrypts to an empty string rather than throwing.
            Assert.Equal("", security.Decrypt("not base64!"));
        }

        [Fact]
        public void ReadWriteSetup_OfflineFileReadsBackCompanySettingsAndDevices()
        {
            string file = Path.Combine(dir, "DataImportSetup.xml");
            var setup = new ReadWriteSetup(file);
            var db = setup.dbConnector;
            db.Interval = "1 hour";
            db.ComputerName = "pghost";
            db.UserId = "user1";
            db.Password = "pass1";
            db.DatabaseProvider = "Postgre SQL";
            db.DatabasePort = 5432;
            db.Database = "attdb";
            db.IsOnline = "offline";
            db.IpAddress.Add(new DeviceIpAddress { IPAddress = "127.0.0.1", DeviceType = "Hysoon", Port = "5005" });
            db.DeviceType.Add("Hysoon");
            db.BranchId.Add("2");
            db.BranchName.Add("North");
            db.DevicePort.Add("5005");

            // A successful save is reported by returning the text "Setting saved".
            Assert.Equal("Setting saved", setup.WriteSetupToXML(file));

            var read = new ReadWriteSetup(file).dbConnector;
            Assert.Equal(new[] { "1 hour", "pghost", "user1", "pass1", "Postgre SQL", "attdb", "offline" },
                new[] { read.Interval, read.ComputerName, read.UserId, read.Password, read.DatabaseProvider, read.Database, read.IsOnline });
            Assert.Equal(5432, read.DatabasePort);
            // No Location was set on the device, yet it reads back as "North", the first
            // BranchName, so reading fills Location from the branch list.
            Assert.Equal("127.0.0.1|Hysoon|5005|North", string.Join("|", read.IpAddress.Select(d => d.IPAddress + "|" + d.DeviceType + "|" + d.Port + "|" + d.Location)));
            Assert.Equal(new[] { "Hysoon", "2", "North", "5005" }, new[] { read.DeviceType[0], read.BranchId[0], read.BranchName[0], read.DevicePort[0] });

            string codeFile = Path.Combine(dir, "Code.xml");
            setup.dbConnector.IsCodeVerified = "true";
            setup.dbConnector.CompanyName = "Acme Ltd";
            // The same ReadWriteSetup constructor reads the code file back into dbConnector.
            setup.WriteVerifyCodeToXML(codeFile);
            var code = new ReadWriteSetup(codeFile).dbConnector;
            Assert.Equal(new[] { "true", "Acme Ltd" }, new[] { code.IsCodeVerified, code.CompanyName });
        }

        [Fact]
        public void ReadWriteSetupOnline_SetupAndSessionFilesReadBack()
        {
            string file = Path.Combine(dir, "DataImortOnlineSetup.xml");
            var setup = new ReadWriteSetupOnline(file);
            var db = setup.dbConnector;
            db.Interval = "30 min";
            db.DomainName = "acme";
            db.IsOnline = "online";
            db.ImportRecords = "250";
            db.IpAddress.Add(new DeviceIpAddress { IPAddress = "127.0.0.1", DeviceType = "Hikvision", Location = "Gate", Port = "8080", DeviceUsername = "admin", DevicePassword = "pw" });
            db.DeviceType.Add("Hikvision");
            db.BranchId.Add("1");
            db.BranchName.Add("Main");
            db.DevicePort.Add("8080");
            setup.WriteSetupToXML_Online(file);

            var read = new ReadWriteSetupOnline(file).dbConnector;
            Assert.Equal(new[] { "30 min", "acme", "online", "250" }, new[] { read.Interval, read.DomainName, read.IsOnline, read.ImportRecords });
            var device = Assert.Single(read.IpAddress);
            Assert.Equal(new[] { "127.0.0.1", "Hikvision", "Gate", "8080", "admin", "pw" },
                new[] { device.IPAddress, device.DeviceType, device.Location, device.Port, device.DeviceUsername, device.DevicePassword });
            Assert.Equal(new[] { "Hikvision", "1", "Main", "8080" }, new[] { read.DeviceType[0], read.BranchId[0], read.BranchName[0], read.DevicePort[0] });

            // Building a reader on a file that does not exist still works. ReadSetupXML_Session
            // then loads the devices of the given file into the static Session list.
            var reader = new ReadWriteSetupOnline(Path.Combine(dir, "none.xml"));
            reader.ReadSetupXML_Session(file);
            Assert.Equal("admin", Assert.Single(Session._DeviceIpAddressList).DeviceUsername);

            string sessionFile = Path.Combine(dir, "Session.xml");
            Session._IsOnline = "true";
            Session._ConnType = "DBO";
            Session._CompanyTitle = "Acme Ltd";
            Session._Server = "srv";
            Session._Database = "db";
            Session._DatabaseUser = "u";
            Session._DatabasePassword = "p";
            Session._DbConn = "conn";
            Session._Provider = "SQL Server";
            Session._Domain = "acme";
            reader.WriteSetupToXML_Session(sessionFile);
            // Blanking four fields shows that the read restores them from the file. The other
            // fields still hold the values set above.
            Session._CompanyTitle = Session._Server = Session._Domain = Session._DbConn = null;
            reader.ReadLoginSetupXML_Session(sessionFile);
            Assert.Equal(new[] { "true", "DBO", "Acme Ltd", "srv", "db", "u", "p", "conn", "SQL Server", "acme" },
                new[] { Session._IsOnline, Session._ConnType, Session._CompanyTitle, Session._Server, Session._Database, Session._DatabaseUser, Session._DatabasePassword, Session._DbConn, Session._Provider, Session._Domain });
        }

        [Fact]
        public void ReadWriteLoginAndPasswordManager_ReadBackWhatTheyWrote()
        {
            string file = Path.Combine(dir, "Login.xml");
            var login = new ReadWriteLogin(file);
            login.signIn.Username = "clerk";
            login.signIn.Password = "pa55";
            Assert.Equal("Setting saved", login.WriteToXML(file));
            var read = new ReadWriteLogin(file).signIn;
            Assert.Equal("clerk", read.Username);
            Assert.Equal("pa55", read.Password);

            // PasswordManager writes Secret.txt in the test's base directory. Any earlier content
            // is saved here and is restored, or the file is deleted, in finally.
            string secret = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Secret.txt");
            string saved = File.Exists(secret) ? File.ReadAllText(secret) : null;
            try
            {
                Assert.Equal("New Password set successfully", PasswordManager.WritePassword("super 9"));
                Assert.Equal("super 9", PasswordManager.ReadPassword());
            }
            finally
            {
                if (saved == null)
                {
                    File.Delete(secret);
                }
                else
                {
                    File.WriteAllText(secret, saved);
                }
            }
        }

        [Fact]
        public void SetupStaticValues_ReadShippedSetupXml()
        {
            Assert.Equal(new[] { "SQL Server", "Postgre SQL", "Oracle", "Microsoft Access" }, SetupStaticValues.DatabaseProviders());
            var types = SetupStaticValues.DeviceTypes();
            Assert.Equal("Select Device", types[0]);
            // Entry 0 is the "Select Device" placeholder, so the real device types start at index
            // 1.
            Assert.Equal(new[] { "ZKTeko-Black/White Display", "ZKTeko-Color Display", "Hysoon", "Hikvision", "Hikvision Att" }, types.Skip(1));
            var intervals = SetupStaticValues.ImportInterval();
            Assert.Contains("30 min", intervals);
            Assert.Contains("1 hour", intervals);
            // Every shipped interval must come to at least one minute (60000 ms).
            Assert.All(intervals, interval => Assert.True(InternvalWatcher.GetMilliSecond(interval) >= 60000, interval));
        }

        [Fact]
        public void InternvalWatcher_ConvertsIntervalsAndReportsBadOnes()
        {
            Assert.Equal(30000, InternvalWatcher.GetMilliSecond("30 sec"));
            Assert.Equal(5 * 60000, InternvalWatcher.GetMilliSecond("5 min"));
            // The unit is multiplied through: "2 hours" gives 2 × 3600000 = 7200000 ms.
            Assert.Equal(2 * 3600000, InternvalWatcher.GetMilliSecond("2 hours"));
            Assert.Equal(86400000, InternvalWatcher.GetMilliSecond("1 day"));

            // A bad interval gives 1 ms and leaves its reason in AttendanceImporter.Message. An
            // empty value counts as missing. "30min", with no space between number and unit,
            // counts as a bad format.
            Assert.Equal(1, InternvalWatcher.GetMilliSecond(""));
            Assert.Equal("Missing interval for auto schedule import", AttendanceImporter.Message);
            Assert.Equal(1, InternvalWatcher.GetMilliSecond("30min"));
            Assert.Equal("Invalid format of interval for auto schedule import.", AttendanceImporter.Message);
        }

        [Fact]
        public void ListToDataTable_HasOneRowPerDevice()
        {
            var db = new DBConnector();
            db.IpAddress.Add(new DeviceIpAddress { IPAddress = "10.0.0.5", DeviceType = "Hysoon", Port = "5005", Location = "Gate" });
            db.IpAddress.Add(new DeviceIpAddress { IPAddress = "10.0.0.6", DeviceType = "Hikvision", Port = "80", Location = "Hall" });

            DataTable table = ListToDataTable.DeviceList(db);

            Assert.Equal(2, table.Rows.Count);
            // Each row holds the IP, type, port and location, plus a fixed "Delete" cell for the
            // grid's delete column.
            Assert.Equal(new object[] { "10.0.0.6", "Hikvision", "80", "Hall", "Delete" }, table.Rows[1].ItemArray);
        }

        [Fact]
        public void CheckDatabaseCon_OpensPostgreSqlAndReportsFailures()
        {
            // The second argument names the provider. The wrong-password check expects the
            // server's error text, containing "password", to land in AttendanceImporter.Message.
            Assert.True(CheckDatabaseCon.IsOk(Postgres, "postgre"));

            Assert.False(CheckDatabaseCon.IsOk(Postgres.Replace("Password=dalvera", "Password=wrong"), "postgre"));
            Assert.Contains("password", AttendanceImporter.Message);

            // Port 1 on localhost with a 3-second timeout gives a quick SQL Server failure.
            Assert.False(CheckDatabaseCon.IsOk("Data Source=127.0.0.1,1; Initial Catalog=x; User ID=u; Password=p; Connect Timeout=3", "sqlserver"));
            Assert.NotEqual("", AttendanceImporter.Message);

            // A valid PostgreSQL string still fails when the provider is given as Oracle.
            Assert.False(CheckDatabaseCon.IsOk(Postgres, "Oracle"));
        }

        [Fact]
        public void Postgre_ReturnsRowsAndMSSqlShowsItsFailure()
        {
            // Despite its name, ExecuteNonQuery returns the query's rows: generate_series(1, 3)
            // gives 3.
            DataTable rows = Postgre.ExecuteNonQuery(Postgres, "SELECT n FROM generate_series(1, 3) AS n");
            Assert.Equal(3, rows.Rows.Count);

            string shown = null;
            // On failure a message box titled "Database Connectivity" appears and an empty table
            // comes back. CloseDialog closes the box so the call can return.
            DataTable failed = CloseDialog(() => MSSql.ExecuteNonQuery("Data Source=127.0.0.1,1; Initial Catalog=x; User ID=u; Password=p; Connect Timeout=3", "SELECT 1"), text => shown = text);
            Assert.Equal(0, failed.Rows.Count);
            Assert.Equal("Database Connectivity", shown);

            shown = null;
            failed = CloseDialog(() => Postgre.ExecuteNonQuery(Postgres, "SELECT * FROM no_such_table"), text => shown = text);
            Assert.Equal(0, failed.Rows.Count);
            Assert.Equal("Database Connectivity", shown);
        }

        private const string WebData =
            "domain|acme|SQLSRV01|acme_db|sa|pw|Online|Acme Ltd\n" +
            "user|acme|admin|pass123|Ada Admin\n" +
            "device|acme|127.0.0.1|Gate|Hysoon|5005||\n";

        [Fact]
        public void AttendanceImporter_ReadsEveryDeviceTypeAndStartImportWritesOnce()
        {
            // Each device gets punches yesterday at 08:00 and 17:00 and one 40 days back. Two
            // records per device are expected, so the importer leaves out the old one.
            DateTime day = DateTime.Today.AddDays(-1);
            string oracleFile = Path.Combine(dir, "oracle.sqlite");
            // ComputerName is the file that OracleRows later counts, so the imported rows are
            // checked there.
            var db = new DBConnector { DomainName = "acme", IsOnline = "online", DatabaseProvider = "SQL Server", ComputerName = oracleFile, UserId = "", Password = "" };
            var standIns = new List<IDisposable>();
            try
            {
                standIns.Add(StandIns.StartWebService(WebData));
                string[] types = { "ZKTeko-Black/White Display", "ZKTeko-Color Display", "Hysoon", "Hikvision", "Hikvision Att" };
                string[] kinds = { StandIns.Zk, StandIns.Zk, StandIns.Hysoon, StandIns.Hikvision, StandIns.Hikvision };
                for (int i = 0; i < types.Length; i++)
                {
                    int port = StandIns.FreePort();
                    // Hikvision punches use verify mode 75, the other kinds 1.
                    int verify = kinds[i] == StandIns.Hikvision ? 75 : 1;
                    standIns.Add(StandIns.StartDevice(kinds[i], port, "username=admin\npassword=" + (kinds[i] == StandIns.Hikvision ? "Abcd1234" : "") + "\n"
                        + StandIns.Punch(100 + i, day.AddHours(8), verify, 0) + StandIns.Punch(100 + i, day.AddHours(17), verify, 1)
                        + StandIns.Punch(100 + i, DateTime.Today.AddDays(-40), verify, 0)));
                    AddDevice(db, types[i], port.ToString());
                }
                // A sixth device on a port with nothing listening: its connect failure must be
                // reported while the five others are still read.
                AddDevice(db, "ZKTeko-Black/White Display", StandIns.FreePort().ToString());

                var messages = new List<string>();
                var importer = WatchMessages(() => new AttendanceImporter(db), messages);

                // DeviceId follows the order the devices were added, 1 to 5, and the unreachable
                // sixth gives no records.
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, importer.AllAttendanceList.Select(a => a.DeviceId).Distinct());
                Assert.All(importer.AllAttendanceList.GroupBy(a => a.DeviceId), device => Assert.Equal(2, device.Count()));
                // Enroll 102 is index 2, the Hysoon device; its 17:00 punch carries in/out mode 1.
                Assert.Contains(importer.AllAttendanceList, a => a.EnrollNumber == 102 && a.SignInDateTime == day.AddHours(17) && a.InOutMode == 1);
                Assert.Contains(messages, m => m.Contains("2 records read from (127.0.0.1)"));
                Assert.Contains("Could not connect to device(127.0.0.1).", AttendanceImporter.Message);

                importer.StartImport();
                // Five devices with two punches each make 10 rows. The second StartImport leaves
                // 10, so punches already stored are not written again.
                Assert.Equal(10, OracleRows(oracleFile));
                Assert.Contains("Data import completed...", AttendanceImporter.Message);
                importer.StartImport();
                Assert.Equal(10, OracleRows(oracleFile));

                // A customer table that refuses new rows: the error is logged, not completion.
                using (var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + oracleFile))
                {
                    conn.Open();
                    new System.Data.SQLite.SQLiteCommand("CREATE TRIGGER refuse BEFORE INSERT ON EMP_ATT_TEMP BEGIN SELECT RAISE(ABORT, 'no new rows'); END", conn).ExecuteNonQuery();
                }
                // Moving every punch by a minute makes them new rows, which the trigger then
                // refuses. The SQLite error text must reach Message, and the count stays 10.
                importer.AllAttendanceList.ForEach(a => a.SignInDateTime = a.SignInDateTime.AddMinutes(1));
                importer.StartImport();
                Assert.Contains("no new rows", AttendanceImporter.Message);
                Assert.Equal(10, OracleRows(oracleFile));
            }
            finally
            {
                standIns.ForEach(s => s.Dispose());
            }
        }

        [Fact]
        public void SQLServerImport_Online_SendsTheBatchToTheWebService()
        {
            using (var service = StandIns.StartWebService(WebData))
            {
                var importer = new AttendanceImporter(new DBConnector { DomainName = "acme", IsOnline = "true" });
                DateTime time = DateTime.Today.AddHours(-3);
                importer.AllAttendanceList = new List<Attendance>
                {
                    new Attendance { EnrollNumber = 7, VerifyMode = 1, InOutMode = 0, SignInDateTime = time, IpAddress = "127.0.0.1" },
                    new Attendance { EnrollNumber = 8, VerifyMode = 1, InOutMode = 1, SignInDateTime = time.AddMinutes(5), IpAddress = "127.0.0.1" },
                };

                importer.SQLServerImport();

                Assert.Equal(2, service.AttendanceRows("acme"));
                Assert.Contains("Data import completed...", AttendanceImporter.Message);

                // A domain that the web service does not know: it refuses the last batch, and then
                // a full batch of 30, and neither is reported as imported.
                var refused = new AttendanceImporter(new DBConnector { DomainName = "nosuch", IsOnline = "true" }) { AllAttendanceList = importer.AllAttendanceList };
                refused.SQLServerImport();
                Assert.Contains("The web service did not import the records.", AttendanceImporter.Message);
                // 31 punches make one full batch of 30 plus one more, so the full-batch path is
                // refused as well.
                refused.AllAttendanceList = Enumerable.Range(0, 31).Select(i => new Attendance { EnrollNumber = 100 + i, VerifyMode = 1, SignInDateTime = time.AddMinutes(i), IpAddress = "127.0.0.1" }).ToList();
                var messages = new List<string>();
                // Every message is sampled, so a success message shown at any moment would be
                // caught, not only the last one.
                WatchMessages(() => { refused.SQLServerImport(); return refused; }, messages);
                Assert.Contains(messages, m => m.Contains("The web service did not import the records."));
                Assert.DoesNotContain(messages, m => m.Contains("records imported") || m.Contains("Data import completed"));
            }
        }

        [Fact]
        public void Service_AnswersFromTheWebService()
        {
            using (StandIns.StartWebService(WebData))
            {
                DBConnector db = Service.GetConnectionString("acme");
                // "Online" in the domain line comes back as IsOnline "true".
                Assert.Equal(new[] { "SQLSRV01", "acme_db", "sa", "pw", "true" }, new[] { db.ComputerName, db.Database, db.UserId, db.Password, db.IsOnline });
                // An unknown domain gives a DBConnector with empty fields, not null.
                Assert.Null(Service.GetConnectionString("nobody").ComputerName);

                string conn = Service.GenerateConnStringForLocalDbs("SQL Server", db.ComputerName, db.Database, db.UserId, db.Password, "", "");
                Assert.Equal("Ada Admin", Service.GetUserDetail(conn, "admin", "pass123"));
                Assert.Equal("", Service.GetUserDetail(conn, "admin", "wrong"));
                Assert.Equal("Acme Ltd", Service.GetCompanyDetails(conn));
                DeviceIpAddress device = Assert.Single(Service.GetIpAddress("acme"));
                Assert.Equal(new[] { "127.0.0.1", "Hysoon", "5005", "Gate" }, new[] { device.IPAddress, device.DeviceType, device.Port, device.Location });
                // The domain line carries no activation code, so an empty string comes back.
                Assert.Equal("", Service.GetActivationCode("acme"));
            }

            Assert.Equal("", Service.GetActivationMessage(""));
            // A negative day count means expired: "-3" becomes "3day(s) ago".
            Assert.Equal("License has expired 3day(s) ago. Please renew.", Service.GetActivationMessage("-3"));
            // The "days##date" form makes the message use the part after "##".
            Assert.Equal("your license is going to expire on 2027-01-31", Service.GetActivationMessage("10##2027-01-31"));
            var security = new Security();
            Assert.Equal("30", Service.GetExpiryDate(security.Encrypt("acme~" + DateTime.Today.AddDays(30).ToString("yyyy-MM-dd"))));
            // The encrypted text is "domain~yyyy-MM-dd". An expiry 30 days ahead gives the day
            // count, 90 days ahead gives "valid", so the cutoff lies between the two.
            Assert.Equal("valid", Service.GetExpiryDate(security.Encrypt("acme~" + DateTime.Today.AddDays(90).ToString("yyyy-MM-dd"))));
            Assert.Equal("Server =pg; Port = 5432; Database = d; User Id = u; Password = p", Service.GenerateConnStringForLocalDbs("Postgre SQL", "pg", "d", "u", "p", "", ""));
            // Microsoft Access gives an empty connection string.
            Assert.Equal("", Service.GenerateConnStringForLocalDbs("Microsoft Access", "pg", "d", "u", "p", "", ""));
        }

        [Fact]
        public void Security_LogsInToAndActivatesAHikvisionDevice()
        {
            int port = StandIns.FreePort();
            using (StandIns.StartDevice(StandIns.Hikvision, port, "username=admin\npassword=\n"))
            {
                Assert.False(Security.Login(Hikvision(port, "Abcd1234")).Status);

                Response activated = Security.fnActive(port.ToString(), "127.0.0.1", "Abcd1234");
                Assert.True(activated.Status, activated.Message);
                Assert.Equal("127.0.0.1 Active device success!", activated.Message);
                Assert.False(Security.fnActive(port.ToString(), "127.0.0.1", "Other999").Status);

                Assert.True(Security.Login(Hikvision(port, "Abcd1234")).Status);
                Response refused = Security.Login(Hikvision(port, "wrong"));
                Assert.False(refused.Status);
                Assert.Contains("Login failed", refused.Message);
            }
        }

        private static DeviceInfo Hikvision(int port, string password)
        {
            return new DeviceInfo { strUsername = "admin", strPassword = password, strDeviceIP = "127.0.0.1", strHttpPort = port.ToString() };
        }

        private static void AddDevice(DBConnector db, string type, string port)
        {
            // The five lists are parallel, so each device must add one entry to every list to keep
            // their indexes aligned.
            db.IpAddress.Add(new DeviceIpAddress { IPAddress = "127.0.0.1", DeviceType = type, Port = port, Location = "", DeviceUsername = "admin", DevicePassword = "Abcd1234" });
            db.DeviceType.Add(type);
            db.DevicePort.Add(port);
            db.BranchId.Add("0");
            db.BranchName.Add("");
        }

        private static int OracleRows(string file)
        {
            using (var conn = new OracleConnection("Data Source=" + file))
            {
                conn.Open();
                var ds = new DataSet();
                // Counts every row of EMP_ATT_TEMP, the table the import writes to.
                new OracleDataAdapter(new OracleCommand("SELECT * FROM EMP_ATT_TEMP", conn)).Fill(ds);
                return ds.Tables[0].Rows.Count;
            }
        }

        /// <summary>
        /// Runs a call while noting each progress message it leaves in AttendanceImporter.Message,
        /// as frmMain's log timer does.
        /// </summary>
        private static T WatchMessages<T>(Func<T> call, List<string> messages)
        {
            bool done = false;
            var watcher = new Thread(() =>
            {
                // Volatile keeps the loop from caching done, so it sees the write made in finally
                // and stops.
                while (!Volatile.Read(ref done))
                {
                    string message = AttendanceImporter.Message;
                    // Only a change is recorded, so a message that stays unchanged for many polls
                    // appears once.
                    if (messages.Count == 0 || messages[messages.Count - 1] != message)
                    {
                        messages.Add(message);
                    }
                    Thread.Sleep(1);
                }
            });
            watcher.Start();
            try
            {
                return call();
            }
            finally
            {
                Volatile.Write(ref done, true);
                // Joining before returning means the list is not changed after the caller starts
                // reading it.
                watcher.Join();
            }
        }

        /// <summary>
        /// Runs a call that may show a modal message box, closing the box (and noting its title)
        /// from a timer of the same thread.
        /// </summary>
        private static T CloseDialog<T>(Func<T> call, Action<string> shown)
        {
            // A Windows Forms timer ticks through the thread's message loop, which the modal box
            // keeps running, so the tick runs while call() is blocked in the dialog. Every open
            // form is closed and its title reported.
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        shown(form.Text);
                        form.Close();
                    }
                };
                timer.Start();
                return call();
            }
        }
    }
}
