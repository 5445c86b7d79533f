/*
 * Exercises dalveRa.exe's windows and helpers in-process, as a user would reach them. Each test
 * gets a fresh instance: the constructor moves the program's files aside and clears the static
 * login state. Dispose disposes every window shown through Show, together with its timers, before
 * putting the files back, so tests do not see each other's setup. OpenMain logs in as super admin
 * for acme and opens frmMain with no message box allowed. The tests then reach private handlers
 * and controls through FormDriver's reflection helpers and collect message-box texts with
 * Answering. Imports run against a local web service and devices on local ports, and write into an
 * SQLite file that ImportedEmployees reads back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using dalveRa.BusinessAccess;
using dalveRa.Controls;
using dalveRa.Core;
using dalveRa.Entities;
using dalveRa.UserControls;
using Xunit;
using static dalveRa.Tests.FormDriver;

namespace dalveRa.Tests
{
    /// <summary>
    /// What dalveRa.exe does, started where a user starts it: the main window's import,
    /// scheduled import, DLL registration, Ctrl+Shift+S, activation code and database panels, and
    /// FrmAddDevice, BALDevice, FrmBackup and the controls.
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// Points at a PostgreSQL server on the local host's default port. FillCompanySettings
        /// types the same database, user and password into the panel, and SetUpOffline prepares the
        /// branch table through this string.
        /// </summary>
        private const string Postgres = "Server=127.0.0.1; Port=5432; Database=dalvera; User Id=dalvera; Password=dalvera";

        // The program's folder: frmMain's setup files and dalveRa.sqlite are found through
        // Application.StartupPath, COM.txt, Secret.txt and Oracle's files through the base directory.
        private static readonly string AppFolder = Application.StartupPath;
        private static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Every file a test can create or change. The constructor moves existing ones aside, and
        /// Dispose deletes the test's copies and restores the originals. The entry named after the
        /// local address is the database the import writes to when the saved server is 127.0.0.1.
        /// </summary>
        private static readonly string[] ProgramFiles =
        {
            Path.Combine(AppFolder, "DataImportSetup.xml"),
            Path.Combine(AppFolder, "DataImortOnlineSetup.xml"),
            Path.Combine(AppFolder, "dalveRa.sqlite"),
            Path.Combine(BinFolder, "COM.txt"),
            Path.Combine(BinFolder, "Secret.txt"),
            Path.Combine(BinFolder, "oracle.sqlite"),
            Path.Combine(BinFolder, "127.0.0.1")
        };

        /// <summary>
        /// A fresh folder per test instance holds the kept files, the backup, the USB file and
        /// WithWindows' Windows folder; PutBack deletes it with everything in it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "maintests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every window shown through Show is collected here so that Dispose can dispose it
        /// together with its timers.
        /// </summary>
        private readonly List<Form> forms = new List<Form>();

        public MainWindowTests()
        {
            NoSynchronizationContext();
            // The program's files of other tests are kept aside and put back afterwards.
            KeepAside(ProgramFiles, dir);
            // LoginHelper's and AttendanceImporter's state is static and outlives each test
            // instance, so it is reset here before every test.
            LoginHelper.IsLogIn = false;
            LoginHelper.IsSuperAdmin = false;
            LoginHelper.IsAdmin_OnlineCustomer = false;
            LoginHelper.LoggedIn_DomainName = string.Empty;
            LoginHelper.IsAutoImportStarted = false;
            LoginHelper.Connection_String = string.Empty;
            AttendanceImporter.Message = "";
        }

        public void Dispose()
        {
            // The windows go first, taking their timers with them, so no scheduled import opens
            // while their files are being restored.
            DisposeAll(forms);
            PutBack(ProgramFiles, dir);
        }

        // ---- driving the windows -------------------------------------------------------------

        private T Show<T>(T form) where T : Form
        {
            // The window is added before it is shown, so it is disposed even when Show or the test
            // fails. The 100 ms pump lets the load-time handlers run.
            forms.Add(form);
            form.Show();
            Pump(100);
            return form;
        }

        /// <summary>
        /// The main window after a super admin login for the domain "acme", with the driver marked
        /// as registered so that its first start does not run COMRegister.exe.
        /// </summary>
        private frmMain OpenMain(bool registered = true)
        {
            if (registered)
            {
                // COM.txt holding the encrypted "1" is what RegisteredState reads as registered.
                // Without this file, the first start registers the driver, as
                // FirstStart_RegistersTheDriverOnce shows.
                File.WriteAllText(Path.Combine(BinFolder, "COM.txt"), new Security().Encrypt("1"));
            }
            LoginHelper.IsLogIn = true;
            LoginHelper.IsSuperAdmin = true;
            LoginHelper.LoggedIn_DomainName = "acme";
            frmMain main = null;
            // Answering returns the text of every message box shown while the window opens, and
            // the start must show none.
            Assert.Empty(Answering(() => main = Show(new frmMain(null))));
            return main;
        }

        // ---- 1.-3. imports ---------------------------------------------------------------------

        private static DeviceIpAddress Device(string type, int port, string user = "", string password = "")
        {
            return new DeviceIpAddress { IPAddress = "127.0.0.1", DeviceType = type, Port = port.ToString(), Location = "Head Office", DeviceUsername = user, DevicePassword = password };
        }

        /// <summary>
        /// The online setup as frmMain saves it for the domain "acme", with these devices.
        /// </summary>
        private static void SaveOnlineSetup(params DeviceIpAddress[] devices)
        {
            // The interval "30 min" and ImportRecords "500" are fixed. Passing no devices writes a
            // setup that has the domain but an empty device list.
            FormDriver.SaveOnlineSetup(Path.Combine(AppFolder, "DataImortOnlineSetup.xml"), "acme", "30 min", "500", devices);
        }

        /// <summary>
        /// The Oracle replacement's database file (Data Source), removed so that the import
        /// creates it with the shipped schema.
        /// </summary>
        private static string OracleDatabase(string dataSource = "oracle.sqlite")
        {
            // The file is deleted so the import starts with no file; ImportedEmployees later opens
            // the same path.
            var file = Path.Combine(BinFolder, dataSource);
            File.Delete(file);
            return file;
        }

        private static List<string> ImportedEmployees(string file)
        {
            var employees = new List<string>();
            using (var connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                // Ordered by EMP_CD, so the assertions compare against a sorted list whatever
                // order the devices were read in.
                using (var reader = new SQLiteCommand("SELECT EMP_CD FROM EMP_ATT_TEMP ORDER BY EMP_CD", connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        employees.Add(reader.GetString(0));
                    }
                }
            }
            return employees;
        }

        /// <summary>
        /// Clicks Start import and waits until the import gives the button back.
        /// </summary>
        private static List<string> StartImport(frmMain main, int seconds = 240)
        {
            // The import hands the window back by enabling both the button and the tab control
            // again. The helper waits for both, up to the given number of seconds, and returns the
            // texts of all message boxes shown meanwhile.
            var button = Get<Button>(main, "btnStartImport");
            return Answering(() =>
            {
                Click(main, "StartImportingAttendance");
                Assert.True(WaitUntil(() => button.Enabled && Get<TabControl>(main, "tabControl1").Enabled, seconds));
            });
        }

        [Fact]
        public void StartImport_Online_ReadsEachDeviceTypeAndWritesTheRecords()
        {
            // The punches are dated today at 8:00, 9:00 and 10:00, one on each reachable device.
            var day = DateTime.Today.AddHours(8);
            int zk = StandIns.FreePort(), hysoon = StandIns.FreePort(), hikvision = StandIns.FreePort();
            using (StandIns.StartWebService("domain|acme|SQLSRV01|acme_db|sa|pw|Online|Acme Ltd\n"))
            using (StandIns.StartDevice(StandIns.Zk, zk, StandIns.Punch(1001, day, 1, 0)))
            using (StandIns.StartDevice(StandIns.Hysoon, hysoon, StandIns.Punch(1002, day.AddHours(1), 1, 0)))
            using (StandIns.StartDevice(StandIns.Hikvision, hikvision, "username=admin\npassword=Abcd1234\n" + StandIns.Punch(1003, day.AddHours(2), 75, 0)))
            {
                // No listener is started on the fourth entry's port, so three devices must each
                // log one record read and the fourth must log a connection failure.
                SaveOnlineSetup(Device("ZKTeko-Black/White Display", zk), Device("Hysoon", hysoon),
                    Device("Hikvision", hikvision, "admin", "Abcd1234"), Device("ZKTeko-Color Display", StandIns.FreePort()));
                var oracle = OracleDatabase();
                var main = OpenMain();

                Assert.Empty(StartImport(main));

                var log = Get<RichTextBox>(main, "rtbLog").Text;
                // The regular expression escapes the bracket, the parentheses and the dots, and
                // must match exactly three times, once per readable device.
                Assert.True(System.Text.RegularExpressions.Regex.Matches(log, @"\] 1 records read from \(127\.0\.0\.1\)").Count == 3, log);
                Assert.Contains("Could not connect to device(127.0.0.1).", log);
                // One employee per device reaches the SQLite file, listed in EMP_CD order.
                Assert.Equal(new[] { "1001", "1002", "1003" }, ImportedEmployees(oracle));
                Assert.True(Get<TabControl>(main, "tabControl1").Enabled);
            }
        }

        [Fact]
        public void StartImport_WithoutSavedDevices_SendsTheUserToTheSetupTab()
        {
            // The setup has the domain but no devices, so the import must stop with the IP message
            // and select the setup tab.
            SaveOnlineSetup();
            var main = OpenMain();
            Get<TabControl>(main, "tabControl1").SelectedIndex = 1;

            Assert.Equal(new[] { "No IP Setting Found. " }, StartImport(main));
            Assert.Same(Get<TabPage>(main, "tabSetup"), Get<TabControl>(main, "tabControl1").SelectedTab);
        }

        [Fact]
        public void StartImport_WithNothingSaved_GivesTheWindowBack()
        {
            var main = OpenMain();

            // With no setup file at all the import stops at once, so five seconds are enough for
            // the window to be handed back.
            Assert.Equal(new[] { "No Company Setting Found. " }, StartImport(main, 5));
            Assert.Same(Get<TabPage>(main, "tabSetup"), Get<TabControl>(main, "tabControl1").SelectedTab);
        }

        [Fact]
        public void ScheduledImport_OpensFrmAutoImportWhichImportsThenClosesAndManualImportWaits()
        {
            int zk = StandIns.FreePort();
            using (StandIns.StartWebService("domain|acme|SQLSRV01|acme_db|sa|pw|Online|Acme Ltd\n"))
            using (StandIns.StartDevice(StandIns.Zk, zk, StandIns.Punch(1001, DateTime.Today.AddHours(8), 1, 0)))
            {
                SaveOnlineSetup(Device("ZKTeko-Black/White Display", zk));
                var oracle = OracleDatabase();
                var main = OpenMain();

                // Calls the timer's tick handler directly instead of waiting for the interval;
                // Click passes a null sender and EventArgs.Empty.
                Click(main, "autoAttendanceImport_Tick");
                // Single fails unless exactly one frmAutoImport is open after the tick.
                var auto = Application.OpenForms.OfType<frmAutoImport>().Single();
                Assert.True(LoginHelper.IsAutoImportStarted);
                // While IsAutoImportStarted is set, a manual start only shows the wait message.
                Assert.Equal(new[] { "Automatic schedule is importing attendance. Please wait auto schedule to complete." },
                    Answering(() => Click(main, "StartImportingAttendance")));

                var shown = "";
                // The window closes itself when its import ends. Its log is therefore copied on
                // each poll while the window still exists, and the last copy is checked.
                Assert.True(WaitUntil(() =>
                {
                    if (!auto.IsDisposed)
                    {
                        shown = Get<RichTextBox>(auto, "rtbLog").Text;
                    }
                    return auto.IsDisposed;
                }, 120));
                Assert.Contains("1 records read from (127.0.0.1)", shown);
                Assert.False(LoginHelper.IsAutoImportStarted);
                Assert.Equal(new[] { "1001" }, ImportedEmployees(oracle));

                // The next tick opens it again; without devices it closes at once.
                SaveOnlineSetup();
                Click(main, "autoAttendanceImport_Tick");
                var again = Application.OpenForms.OfType<frmAutoImport>().Single();
                Assert.True(WaitUntil(() => again.IsDisposed, 30));
            }
        }

        [Fact]
        public void ScheduledImport_OpensAgainOnceAManualImportHasEnded()
        {
            // There are no devices, so the manual import ends quickly with its message, which is
            // ignored here.
            SaveOnlineSetup();
            var main = OpenMain();
            StartImport(main);

            // The tick must open frmAutoImport again, which requires that the manual import left
            // IsAutoImportStarted clear. Without devices, that window must close by itself within
            // 30 seconds.
            Click(main, "autoAttendanceImport_Tick");

            var auto = Application.OpenForms.OfType<frmAutoImport>().SingleOrDefault();
            Assert.NotNull(auto);
            Assert.True(WaitUntil(() => auto.IsDisposed, 30));
        }

        /// <summary>
        /// Switches frmMain offline, saves PostgreSQL company settings through the panel and adds
        /// a ZK device on the given port through the setup tab.
        /// </summary>
        private static void SetUpOffline(frmMain main, int port)
        {
            // Checking chkIsOffline switches to the database panels, and choosing the provider
            // then puts the PostgreSQL panel into pnlDatabaseControl.
            Get<CheckBox>(main, "chkIsOffline").Checked = true;
            var postgre = ChooseProvider(main, "Postgre SQL");
            FillCompanySettings(postgre, "127.0.0.1");
            Assert.Equal(new[] { "Setting saved" }, Answering(() => Click(postgre, "btnSave_Click")));

            // The company database's branches are loaded when the device type is chosen.
            using (var connection = new Npgsql.NpgsqlConnection(Postgres))
            {
                connection.Open();
                // The table is created if absent, emptied and given one row, so exactly one
                // branch, Head Office with id 1, is offered whatever earlier runs left.
                new Npgsql.NpgsqlCommand("CREATE TABLE IF NOT EXISTS branch (BRANCH_ID int, BRANCH_NAME text); DELETE FROM branch; INSERT INTO branch VALUES (1, 'Head Office')", connection).ExecuteNonQuery();
            }
            // Choosing the device type must load the branches without opening any message box.
            Assert.Empty(Answering(() => Get<ComboBox>(main, "ddlDeviceType").SelectedItem = "ZKTeko-Black/White Display"));
            Assert.Equal("Head Office", Get<ComboBox>(main, "ddlBranch").Text);
            SetText(main, "txtIPAddres", "127.0.0.1");
            SetText(main, "txtDevicePort", port.ToString());
            // Saving stores the device at the local address and the given port.
            Assert.Equal(new[] { "Setting saved" }, Answering(() => Click(main, "saveSetting")));
        }

        [Fact]
        public void StartImport_Offline_ImportsWithTheCompanySettingsSavedThroughThePanel()
        {
            int zk = StandIns.FreePort();
            using (StandIns.StartDevice(StandIns.Zk, zk, StandIns.Punch(2001, DateTime.Today.AddHours(8), 1, 0)))
            {
                var main = OpenMain();
                SetUpOffline(main, zk);
                // The import writes through the Oracle replacement, whose Data Source is the saved
                // server.
                var oracle = OracleDatabase("127.0.0.1");

                Assert.Empty(StartImport(main));

                Assert.Contains("1 records read from (127.0.0.1)", Get<RichTextBox>(main, "rtbLog").Text);
                // The punch of employee 2001 from the offline device is the only row in the file.
                Assert.Equal(new[] { "2001" }, ImportedEmployees(oracle));
            }
        }

        [Fact]
        public void StartImport_Offline_WithoutCompanySettingsSendsTheUserToTheSetupTab()
        {
            var main = OpenMain();
            SetUpOffline(main, StandIns.FreePort());
            // The company settings file that SetUpOffline saved is removed, leaving the device
            // saved but no company settings.
            File.Delete(Path.Combine(AppFolder, "DataImportSetup.xml"));

            Assert.Equal(new[] { "No Company Setting Found. " }, StartImport(main));
            Assert.Same(Get<TabPage>(main, "tabSetup"), Get<TabControl>(main, "tabControl1").SelectedTab);
        }

        // ---- 4. the DLL Registration tab -----------------------------------------------------

        /// <summary>
        /// COMRegister.exe and COMUnregister.exe run regsvr32 through the cmd.exe stand-in
        /// (bin/stubs on PATH), which records registrations in %windir%\regsvr32.txt; the device
        /// SDK's zkemkeeper.dll is in place in both system folders.
        /// </summary>
        private string[] WithWindows(Action action)
        {
            // The Windows folder lives inside the test's folder, so repeated calls within one test
            // share the same registration record; the SDK file is written again on every call.
            var windir = Path.Combine(dir, "Windows");
            foreach (var system in new[] { "System32", "SysWOW64" })
            {
                Directory.CreateDirectory(Path.Combine(windir, system));
                File.WriteAllText(Path.Combine(windir, system, "zkemkeeper.dll"), "device SDK");
            }
            // The old windir and PATH are restored in finally, even when the action throws, so
            // later tests run with the process's own environment.
            var oldWindir = Environment.GetEnvironmentVariable("windir");
            var oldPath = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("windir", windir);
            // The stubs folder is placed first on PATH, so its programs are found before any
            // others of the same name.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(BinFolder, "stubs") + Path.PathSeparator + oldPath);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("windir", oldWindir);
                Environment.SetEnvironmentVariable("PATH", oldPath);
            }
            var record = Path.Combine(windir, "regsvr32.txt");
            // When no record file exists, an empty array is returned.
            return File.Exists(record) ? File.ReadAllLines(record) : new string[0];
        }

        private static string RegisteredState()
        {
            // Decrypts COM.txt with the same Security class that OpenMain used to write it; "1"
            // and "0" are the two states the tests expect.
            return new Security().Decrypt(File.ReadAllText(Path.Combine(BinFolder, "COM.txt")));
        }

        [Fact]
        public void DllRegistrationTab_RegisterAndUnregisterRunTheirProgramsAndKeepTheState()
        {
            var registered = WithWindows(() =>
            {
                var main = OpenMain();
                // The handler sets the state at once. The registration program then writes two
                // record lines, one per system folder, and the test waits up to 30 seconds for
                // them.
                Click(main, "btnRegister_Click");
                Assert.Equal("1", RegisteredState());
                Assert.True(WaitUntil(() => File.Exists(Path.Combine(dir, "Windows", "regsvr32.txt")) && File.ReadAllLines(Path.Combine(dir, "Windows", "regsvr32.txt")).Length == 2, 30));
            });
            Assert.Equal(2, registered.Length);
            Assert.All(registered, line => Assert.EndsWith("zkemkeeper.dll", line));

            var left = WithWindows(() =>
            {
                // The window from the first call is reused, since it is still in forms and still
                // open.
                var main = forms.OfType<frmMain>().Single();
                Click(main, "btnUnregister_Click");
                Assert.Equal("0", RegisteredState());
                // COMUnregister deletes each folder's SDK files only after its regsvr32 -u has returned.
                Assert.True(WaitUntil(() => new[] { "System32", "SysWOW64" }.All(system => !File.Exists(Path.Combine(dir, "Windows", system, "zkemkeeper.dll"))), 30));
            });
            // After unregistering, no registration line may remain in the record.
            Assert.Empty(left);
        }

        [Fact]
        public void FirstStart_RegistersTheDriverOnce()
        {
            // The first start finds no COM.txt, registers the driver and writes "1". The record is
            // then deleted. The second start passes registered false, but COM.txt still holds "1",
            // so it must register nothing: three seconds later no record file may have reappeared.
            var record = Path.Combine(dir, "Windows", "regsvr32.txt");
            WithWindows(() =>
            {
                OpenMain(registered: false);
                Assert.Equal("1", RegisteredState());
                Assert.True(WaitUntil(() => File.Exists(record) && File.ReadAllLines(record).Length == 2, 30));
            });
            File.Delete(record);

            WithWindows(() => OpenMain(registered: false));
            System.Threading.Thread.Sleep(3000);
            Assert.False(File.Exists(record));
        }

        // ---- 5. Ctrl+Shift+S and the super admin password -------------------------------------

        [Fact]
        public void CtrlShiftS_SetsTheSuperAdminPasswordThatThenLogsIn()
        {
            var main = OpenMain();
            // A default Message is enough here. ProcessCmdKey returns true when it handles
            // Ctrl+Shift+S, and it shows the window kept in the field fs.
            var key = new Message();
            Assert.True((bool)Call(main, "ProcessCmdKey", key, Keys.Control | Keys.Shift | Keys.S));
            var secure = Get<frmSecure>(main, "fs");
            Assert.True(secure.Visible);

            SetText(secure, "txtPassword", "N3w-secret");
            Assert.Equal(new[] { "New Password set successfully" }, Answering(() => Click(secure, "btnSave_Click")));
            // A successful save hides the window rather than closing it.
            Assert.False(secure.Visible);

            var login = Show(new FrmLogin());
            Get<CheckBox>(login, "chkSuperAdmin").Checked = true;
            SetText(login, "txtUserName", "admin");
            SetText(login, "txtPassword", "N3w-secret");
            // The login flag is cleared so that the click on btnLogin_Click must log in by itself.
            // No message box may open, and the dialog result must be OK.
            LoginHelper.IsLogIn = false;
            Assert.Empty(Answering(() => Click(login, "btnLogin_Click")));
            Assert.Equal(DialogResult.OK, login.DialogResult);
            Assert.True(LoginHelper.IsSuperAdmin);
        }

        // ---- 6. the activation-code window ---------------------------------------------------

        [Fact]
        public void ActivationCodeButton_ShowsTheWebServiceRefusalForTheDomain()
        {
            // The service is given a domain row for acme, yet the window must show the refusal
            // text that names that domain.
            using (StandIns.StartWebService("domain|acme|SQLSRV01|acme_db|sa|pw|Online|Acme Ltd\n"))
            {
                var main = OpenMain();
                // Message boxes opened by the click are answered but not checked.
                Answering(() => Click(main, "btnActivationCode_Click"));
                var window = Get<frmActivationCode>(main, "fac");
                Assert.True(window.Visible);
                Assert.Equal("No activation code found for acme. Please contact your product vendor.", Get<Label>(window, "lblMessage").Text);
            }
        }

        // ---- 7. the database panels ----------------------------------------------------------

        private static void FillCompanySettings(Control panel, string server)
        {
            // Types the same server, database, user and password as the Postgres string, with a
            // 30-minute interval.
            SetText(panel, "txtServer", server);
            SetText(panel, "txtDatabase", "dalvera");
            SetText(panel, "txtUserId", "dalvera");
            SetText(panel, "txtPassword", "dalvera");
            Get<ComboBox>(panel, "ddlInterval").SelectedItem = "30 min";
        }

        private static Control ChooseProvider(frmMain main, string provider)
        {
            // Selecting a provider puts one control into pnlDatabaseControl; Single fails if there
            // is none or more than one.
            Get<ComboBox>(main, "ddlDatabaseProviders").SelectedItem = provider;
            return Get<Panel>(main, "pnlDatabaseControl").Controls.Cast<Control>().Single();
        }

        [Fact]
        public void DatabasePanels_PostgreSavesTheCompanySettingsAndSqlServerShowsTheFailure()
        {
            var main = OpenMain();
            // The shipped design keeps the company settings group hidden; it is shown here so
            // that the panels' visibility can be seen switching.
            Get<GroupBox>(main, "groupBox1").Visible = true;
            Get<CheckBox>(main, "chkIsOffline").Checked = true;
            Assert.True(Get<Panel>(main, "pnlDatabaseControl").Visible);
            Assert.False(Get<Panel>(main, "pnlOnlineSetup").Visible);

            var postgre = Assert.IsType<PostgreControl>(ChooseProvider(main, "Postgre SQL"));
            FillCompanySettings(postgre, "127.0.0.1");
            // The connection test reaches the local PostgreSQL server before the save writes the
            // settings.
            Assert.Equal(new[] { "Connection successful." }, Answering(() => Click(postgre, "btnTestConnection_Click")));
            Assert.Equal(new[] { "Setting saved" }, Answering(() => Click(postgre, "btnSave_Click")));

            // The file is read back through ReadWriteSetup and compared field by field; IsOnline
            // reads "offline" because chkIsOffline is checked.
            var saved = new ReadWriteSetup(Path.Combine(AppFolder, "DataImportSetup.xml")).dbConnector;
            Assert.Equal(new[] { "127.0.0.1", "dalvera", "dalvera", "dalvera", "Postgre SQL", "30 min", "offline" },
                new[] { saved.ComputerName, saved.Database, saved.UserId, saved.Password, saved.DatabaseProvider, saved.Interval, saved.IsOnline });
            // The save must also leave a working PostgreSQL connection string in LoginHelper.
            Assert.True(CheckDatabaseCon.IsOk(LoginHelper.Connection_String, "postgre"));

            var sqlServer = Assert.IsType<SQLServerControl>(ChooseProvider(main, "SQL Server"));
            FillCompanySettings(sqlServer, "127.0.0.1");
            // The save against SQL Server on the local host must fail with a single message and
            // leave the saved provider as PostgreSQL.
            var failure = Answering(() => Click(sqlServer, "btnSave_Click"));
            Assert.StartsWith("Couldn't connect to database.", Assert.Single(failure));
            Assert.Equal("Postgre SQL", new ReadWriteSetup(Path.Combine(AppFolder, "DataImportSetup.xml")).dbConnector.DatabaseProvider);

            // Choosing Oracle must put the NotAvailable control into the panel.
            Assert.IsType<NotAvailable>(ChooseProvider(main, "Oracle"));
            // Unchecking returns to the online panel and clears the connection string.
            Get<CheckBox>(main, "chkIsOffline").Checked = false;
            Assert.False(Get<Panel>(main, "pnlDatabaseControl").Visible);
            Assert.True(Get<Panel>(main, "pnlOnlineSetup").Visible);
            Assert.Equal("", LoginHelper.Connection_String);
        }

        // ---- 8. FrmAddDevice -----------------------------------------------------------------

        [Fact]
        public void FrmAddDevice_ChecksItsFieldsReadsTheSerialThenShowsTheLicenceServerRefusal()
        {
            int port = StandIns.FreePort();
            using (StandIns.StartDevice(StandIns.Zk, port, "serial=ZK2026A0001\nplatform=ZMM220_TFT\n"))
            using (StandIns.StartLicenseServer())
            {
                // The form is given a user with an authorization key and an empty Device. The
                // license server runs beside the device for the final save.
                var form = Show(new FrmAddDevice(new AppUser { AuthorizationKey = "AUTH-KEY-1", SalesUserID = 7 }, new Device()));
                // Each call types an address and a port, clicks save and returns the texts of the
                // message boxes shown.
                Func<string, string, List<string>> save = (ip, portNo) =>
                {
                    SetText(form, "txtIP", ip);
                    SetText(form, "txtPort", portNo);
                    return Answering(() => Click(form, "btnSave_Click"));
                };

                // The checks run in this order: a blank address, an address with only three parts,
                // a missing port, a non-numeric port, and then a port with no listener.
                Assert.Equal(new[] { "Please enter IP Address." }, save(" ", "4370"));
                Assert.Equal(new[] { "Please enter valid IP Address." }, save("127.0.1", "4370"));
                Assert.Equal(new[] { "Please enter Port No." }, save("127.0.0.1", ""));
                Assert.Equal(new[] { "Please enter numeric value in Port No." }, save("127.0.0.1", "43a"));
                Assert.Equal(new[] { "Couldn't connect to device." }, save("127.0.0.1", StandIns.FreePort().ToString()));

                // With the device reachable, its serial number is read into txtSerialNo before the
                // license server refuses. The refusal leaves the dialog result short of OK and no
                // device in the table.
                Assert.Equal(new[] { "The license server refused the request." }, save("127.0.0.1", port.ToString()));
                Assert.Equal("ZK2026A0001", Get<TextBox>(form, "txtSerialNo").Text);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
                using (var devices = new BALDevice())
                {
                    Assert.Empty(devices.GetDevices());
                }
            }
        }

        // ---- 8. BALDevice on dalveRa.sqlite --------------------------------------------------

        [Fact]
        public void BALDevice_SavesListsUpdatesFindsAndDeletesDevices()
        {
            // BALDevice works on dalveRa.sqlite, which the constructor moved aside, so devices
            // from earlier tests are not present.
            using (var devices = new BALDevice())
            {
                devices.Save(new Device { IPAddress = "127.0.0.1", Port = 4370, ModelNo = "ZMM220_TFT", Name = "Gate", SerialNo = "ZK1" });
                devices.Save(new Device { IPAddress = "127.0.0.2", Port = 4371, ModelNo = "ZMM100", Name = "Back door", SerialNo = "ZK2" });

                var list = devices.GetDevices().ToList();
                // GetDevices lists the devices by name, so Back door comes before Gate, and every
                // saved device has Status 1.
                Assert.Equal(new[] { "Back door", "Gate" }, list.Select(d => d.Name));
                Assert.All(list, d => Assert.Equal(1, d.Status));

                var gate = devices.FindDeviceByIP("127.0.0.1");
                Assert.Equal("ZK1", gate.SerialNo);
                gate.Port = 5005;
                gate.Name = "Front gate";
                // Update changes the port and the name but must leave ModelNo as it was saved.
                devices.Update(gate);
                Assert.Equal(5005, devices.FindDeviceByIP("127.0.0.1").Port);
                Assert.Equal("ZMM220_TFT", devices.FindDeviceByIP("127.0.0.1").ModelNo);

                // After deleting by DeviceID, the address is no longer found and one device
                // remains.
                devices.Delete(gate.DeviceID);
                Assert.Null(devices.FindDeviceByIP("127.0.0.1"));
                Assert.Single(devices.GetDevices());
            }
        }

        [Fact]
        public void BALDevice_ReadsTheAttendanceLogOfAUsbDatFile()
        {
            var file = Path.Combine(dir, "1_attlog.dat");
            // The lines are tab-separated, end in CRLF and start with spaces before the enrollment
            // number. In the second line, 1002 and the time are parsed from the first two fields
            // and VerifyMode 15 from the fourth.
            File.WriteAllText(file, "  1001\t2026-12-01 08:00:00\t1\t1\t0\t0\r\n  1002\t2026-12-01 17:30:05\t1\t15\t1\t0\r\n");
            using (var devices = new BALDevice())
            {
                var logs = devices.GetAttLogFromUSBData(file);

                Assert.Equal(2, logs.Count);
                Assert.Equal(1002, logs[1].EnrollmentNo);
                Assert.Equal(15, logs[1].VerifyMode);
                Assert.Equal(1, logs[1].InOutMode);
                Assert.Equal(new DateTime(2026, 12, 1, 17, 30, 5), logs[1].AttDateTime);
            }
        }

        // ---- 9. FrmBackup --------------------------------------------------------------------

        [Fact]
        public void FrmBackup_BacksUpAndRestoresTheDatabaseAndLogsAnEmptyPath()
        {
            using (var devices = new BALDevice())
            {
                // One device is saved so the backup holds it. It is deleted after the backup and
                // must come back with the restore.
                devices.Save(new Device { IPAddress = "127.0.0.1", Port = 4370, Name = "Gate" });
            }
            var backupFile = Path.Combine(dir, "backup.sqlite");
            var backup = Show(new FrmBackup());

            SetText(backup, "txtBackupLocation", backupFile);
            Assert.Equal(new[] { "Backup completed successfully." }, Answering(() => Click(backup, "btnBackup_Click")));
            using (var devices = new BALDevice())
            {
                devices.Delete(devices.FindDeviceByIP("127.0.0.1").DeviceID);
            }

            SetText(backup, "txtRestoreLocation", backupFile);
            Assert.Equal(new[] { "Restore completed successfully." }, Answering(() => Click(backup, "btnRestore_Click")));
            using (var devices = new BALDevice())
            {
                Assert.Equal("Gate", devices.FindDeviceByIP("127.0.0.1").Name);
            }

            // MemoryAppender keeps logged events in memory so the test can read them back.
            var log = new log4net.Appender.MemoryAppender();
            // Log4NET's static constructor is forced to run now, so any configuration it does
            // happens before the memory appender is attached rather than after.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Log4NET).TypeHandle);
            log4net.Config.BasicConfigurator.Configure(log);
            SetText(backup, "txtBackupLocation", "");
            var texts = Answering(() => Click(backup, "btnBackup_Click"));

            // An empty backup location must show one message that is not the success text. It must
            // also log exactly one event under FrmBackup's logger, carrying the exception whose
            // message was shown.
            Assert.Single(texts);
            Assert.NotEqual("Backup completed successfully.", texts[0]);
            var logged = log.GetEvents().Single();
            Assert.Equal(typeof(FrmBackup).FullName, logged.LoggerName);
            Assert.Equal(texts[0], logged.ExceptionObject.Message);
        }

        // ---- 10. the controls ----------------------------------------------------------------

        [Fact]
        public void DataGridViewEx_NumbersItsRowHeaders()
        {
            var form = new Form();
            // The type is looked up by name in the program's assembly and created with nonPublic
            // set to true, which allows a non-public constructor.
            var grid = (DataGridView)Activator.CreateInstance(typeof(FrmBackup).Assembly.GetType("dalveRa.Controls.DataGridViewEx"), true);
            grid.GetType().GetProperty("ShowRowHeaderSerialNo").SetValue(grid, true);
            grid.Dock = DockStyle.Fill;
            // The header starts at 4 pixels, so any widening can be seen.
            grid.RowHeadersWidth = 4;
            grid.Columns.Add("Name", "Name");
            for (int i = 0; i < 12; i++)
            {
                grid.Rows.Add("row " + i);
            }
            form.Controls.Add(grid);
            Show(form);
            // Refresh and the pump let the grid paint on screen before its header width is read.
            grid.Refresh();
            Pump(100);

            // Twelve rows need two digits ("01".."12"), so the header was widened to hold them.
            Assert.True(grid.RowHeadersWidth > 20);
        }

        [Fact]
        public void GridHelper_HeaderCheckBoxChecksEveryRow()
        {
            var form = new Form();
            // AllowUserToAddRows set to false keeps exactly the two added rows, with no new-row
            // line.
            var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
            grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Select" });
            grid.Columns.Add("Name", "Name");
            grid.Rows.Add(false, "a");
            grid.Rows.Add(false, "b");
            form.Controls.Add(grid);
            Show(form);

            // Checking the header box must set the Select cell of every row to true.
            var box = GridHelper.CreateCheckBoxInHeader(grid.Columns["Select"]);
            box.Checked = true;

            Assert.All(grid.Rows.Cast<DataGridViewRow>(), row => Assert.Equal(true, row.Cells["Select"].Value));

            // A second header checkbox sits on its own column and leaves the first one's rows alone.
            grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Export" });
            var export = GridHelper.CreateCheckBoxInHeader(grid.Columns["Export"]);
            // The second box must sit at or to the right of the Export column's header cell, which
            // is column 2 at row -1, the header row.
            Assert.True(export.Left >= grid.GetCellDisplayRectangle(2, -1, true).Left);
            box.Checked = false;
            Assert.All(grid.Rows.Cast<DataGridViewRow>(), row => Assert.Equal(false, row.Cells["Select"].Value));
            // Unchecking the first box clears only Select; the Export cells keep their null value.
            Assert.All(grid.Rows.Cast<DataGridViewRow>(), row => Assert.Null(row.Cells["Export"].Value));
        }

        [Fact]
        public void TextBoxEx_ShowsItsMessageWhenTheTextDoesNotMatch()
        {
            // The box is never placed on a form. Setting Text alone must check it against
            // Expression: "123" passes silently and "12a" shows ValidationMessage.
            var box = new TextBoxEx { Expression = "^[0-9]*$", ValidationMessage = "Only digits, please." };

            Assert.Empty(Answering(() => box.Text = "123"));
            Assert.Equal(new[] { "Only digits, please." }, Answering(() => box.Text = "12a"));
        }
    }
}
