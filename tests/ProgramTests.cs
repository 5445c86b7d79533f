/*
 * Drives the program's forms and installer in process, from licence checks through login, the main
 * window, adding, deleting and saving devices and settings, to install and uninstall. Most tests
 * show a form through Show, which records it and lets it load, then fill its controls by name and
 * invoke handlers by name, with Answering capturing the texts of the message boxes a handler
 * raises. The constructor sets aside the program's own setup, licence and login files and clears
 * the static LoginHelper state, and Dispose disposes every shown form before putting those files
 * back. The web service and licence server live only inside each test's using block, and OpenMain
 * and SaveOnlineSetup build the login state and saved setup the main window reads while it loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using dalveRa.Common;
using dalveRa.Core;
using Xunit;
using static dalveRa.Tests.FormDriver;

namespace dalveRa.Tests
{
    /// <summary>
    /// dalveRa.exe from its start: the licence and activation dialog, the login, the main window
    /// after login, adding and deleting a device, saving the online settings, and the installer.
    /// The tests start behind the licence (FrmActivation, FrmLogin or frmMain built directly).
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Pipe-separated records handed to StartWebService: one domain, two of its branches with
        /// ids 1 and 2, and one user with a password and display name. Tests depend on the branch
        /// order and ids, for example selecting index 1 of the branch list picks Warehouse and
        /// saves branch id "2".
        /// </summary>
        private const string Acme =
            "domain|acme|SQLSRV01|acme_db|sa|pw|Online|Acme Ltd\n" +
            "branch|acme|1|Head Office\n" +
            "branch|acme|2|Warehouse\n" +
            "user|acme|alice|right-pass|Alice Admin\n";

        // The program's folder: frmMain's setup files are found through Application.StartupPath,
        // COM.txt, Secret.txt and Login.xml through the base directory.
        private static readonly string AppFolder = Application.StartupPath;
        private static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The main window test writes a device here and expects frmMain to list it, so this must
        /// be the path frmMain reads.
        /// </summary>
        private static readonly string OnlineFile = Path.Combine(AppFolder, "DataImortOnlineSetup.xml");
        private static readonly string OfflineFile = Path.Combine(AppFolder, "DataImportSetup.xml");
        // frmMain's own expression.
        private static readonly string ComFile = AppDomain.CurrentDomain.BaseDirectory + "COM.txt";
        /// <summary>
        /// Everything the tests may create or overwrite; the constructor moves these into dir and
        /// Dispose restores them, so a test never sees another test's leftovers.
        /// </summary>
        private static readonly string[] ProgramFiles =
        {
            OnlineFile,
            OfflineFile,
            ComFile,
            Path.Combine(BinFolder, "Secret.txt"),
            Path.Combine(BinFolder, "Login.xml")
        };

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder, used for
        /// the kept-aside files and the installer's target and windir folders.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "programtests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every form shown through Show, so Dispose can dispose them even when an assertion fails
        /// midway.
        /// </summary>
        private readonly List<Form> forms = new List<Form>();

        /// <summary>
        /// Runs before each test; the order matters, because COM.txt is written only after the real
        /// one has been set aside.
        /// </summary>
        public ProgramTests()
        {
            NoSynchronizationContext();
            // The program's files of other runs are kept aside and put back afterwards.
            KeepAside(ProgramFiles, dir);
            // The driver counts as registered, so frmMain's first start does not run COMRegister.exe.
            File.WriteAllText(ComFile, new Security().Encrypt("1"));
            // LoginHelper is static and survives between tests in the process, so a login made by
            // one test would otherwise leak into the next.
            LoginHelper.IsLogIn = false;
            LoginHelper.IsSuperAdmin = false;
            LoginHelper.IsAdmin_OnlineCustomer = false;
            LoginHelper.LoggedIn_DomainName = string.Empty;
            LoginHelper.Connection_String = string.Empty;
        }

        public void Dispose()
        {
            // Dispose, not Close: closing frmMain ends the application (Application.Exit).
            DisposeAll(forms);
            // Runs after the forms are gone, restoring the files kept aside in the constructor.
            PutBack(ProgramFiles, dir);
        }

        // ---- 1. licence and activation ---------------------------------------------------------

        [Fact]
        public void Activation_ChecksItsFieldsThenShowsTheLicenceServersRefusal()
        {
            // The licence server answers every request with a refusal, which lets the last click
            // reach it.
            using (StandIns.StartLicenseServer())
            {
                var activation = Show(new FrmActivation(Hardware.GetThumbPrint()));
                // With every field blank, only the first missing field is reported: one message
                // per click, checks stopping at the first failure.
                Assert.Equal(new[] { "Please enter authorization key." }, Answering(() => Click(activation, "btnActivate_Click")));

                SetText(activation, "txtAuthorizationKey", "AUTH-1");
                SetText(activation, "txtUserName", "admin");
                SetText(activation, "txtPassword", "secret");
                SetText(activation, "txtCustomerName", "Acme Ltd");
                // Key, user name, password and customer name now filled, so the email is the next
                // missing field.
                Assert.Equal(new[] { "Please enter customer's email." }, Answering(() => Click(activation, "btnActivate_Click")));

                SetText(activation, "txtCustomerEmail", "ops-at-acme");
                // An address without an @ fails the format check before any request is sent.
                Assert.Equal(new[] { "Please enter valid email." }, Answering(() => Click(activation, "btnActivate_Click")));

                SetText(activation, "txtCustomerEmail", "ops@acme.example");
                Assert.Equal(new[] { "The license server refused the request." }, Answering(() => Click(activation, "btnActivate_Click")));
                // The refusal leaves the dialog open instead of closing with OK.
                Assert.NotEqual(DialogResult.OK, activation.DialogResult);
            }
        }

        [Fact]
        public void LicenceKey_ThatDoesNotParse_GivesItsError()
        {
            string error;
            // TryParse gives null on failure and reports the reason through error.
            Assert.Null(LicenseHelper.TryParse(Hardware.GetThumbPrint(), "not-a-licence", out error));
            Assert.Equal("License key is invalid.", error);
            // An empty key is told apart from a malformed one.
            Assert.Null(LicenseHelper.TryParse(Hardware.GetThumbPrint(), "", out error));
            Assert.Equal("License key is missing.", error);
        }

        /// <summary>
        /// Only the signing key differs from a valid licence, so the refusal proves the signature
        /// is checked against one fixed public key.
        /// </summary>
        [Fact]
        public void LicenceKey_SignedWithAnyKeyButTheVendors_IsRefused()
        {
            // A well-formed licence for this very machine, signed with a fresh key of the same kind.
            var payload = Encoding.UTF8.GetBytes("{\"ActivationKey\":\"" + Hardware.GetThumbPrint() +
                "\",\"ExpiryDate\":\"2099-12-31\",\"AuthorizationKey\":\"AUTH-1\",\"SalesUserID\":7}");
            byte[] signature;
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                // Signs a SHA-256 hash of the payload bytes with a new 2048-bit RSA key.
                signature = rsa.SignData(payload, CryptoConfig.MapNameToOID("SHA256"));
            }

            string error;
            // The licence format as built here: Base64 of the JSON payload, a dot, then Base64 of
            // the signature.
            var licence = Convert.ToBase64String(payload) + "." + Convert.ToBase64String(signature);
            Assert.Null(LicenseHelper.TryParse(Hardware.GetThumbPrint(), licence, out error));
            Assert.Equal("License key is invalid.", error);
        }

        // ---- 2. login --------------------------------------------------------------------------

        [Fact]
        public void Login_OnlineCustomer_IsCheckedThroughTheWebServiceAndRemembered()
        {
            using (StandIns.StartWebService(Acme))
            {
                var login = Show(new FrmLogin());
                // Empty fields are reported in the order domain, user name, password.
                Assert.Equal(new[] { "Please enter domain name." }, Answering(() => Click(login, "btnLogin_Click")));
                SetText(login, "txtDomainName", "acme");
                Assert.Equal(new[] { "Please enter user name." }, Answering(() => Click(login, "btnLogin_Click")));
                SetText(login, "txtUserName", "alice");
                Assert.Equal(new[] { "Please enter password." }, Answering(() => Click(login, "btnLogin_Click")));

                SetText(login, "txtDomainName", "nowhere");
                SetText(login, "txtPassword", "right-pass");
                // With the right password, the unknown domain is still refused, so the domain is
                // checked first.
                Assert.Equal(new[] { "Invalid Domain Name" }, Answering(() => Click(login, "btnLogin_Click")));

                SetText(login, "txtDomainName", "acme");
                SetText(login, "txtPassword", "wrong");
                Assert.Equal(new[] { "Invalid user name or password." }, Answering(() => Click(login, "btnLogin_Click")));
                // A refused login leaves the static state logged out.
                Assert.False(LoginHelper.IsLogIn);

                SetText(login, "txtPassword", "right-pass");
                // Success raises no message box and closes the dialog with OK.
                Assert.Empty(Answering(() => Click(login, "btnLogin_Click")));
                Assert.Equal(DialogResult.OK, login.DialogResult);
                Assert.Equal("alice", login.CurrentUser.UserName);
                Assert.True(LoginHelper.IsLogIn);
                // A web service login marks an online customer, never a super admin.
                Assert.True(LoginHelper.IsAdmin_OnlineCustomer);
                Assert.False(LoginHelper.IsSuperAdmin);
                Assert.Equal("acme", LoginHelper.LoggedIn_DomainName);
                Assert.Equal("Alice Admin", LoginHelper.Name);

                // The next start offers the last user name.
                Assert.Equal("alice", Get<TextBox>(Show(new FrmLogin()), "txtUserName").Text);
            }
        }

        [Fact]
        public void Login_SuperAdmin_NeedsThePasswordManagersPassword()
        {
            // No web service runs here, so the super admin check must not depend on it.
            var login = Show(new FrmLogin());
            Get<CheckBox>(login, "chkSuperAdmin").Checked = true;
            SetText(login, "txtUserName", "admin");
            SetText(login, "txtPassword", "anything");
            // No password set yet: nothing logs in.
            Assert.Equal(new[] { "Invalid user name or password." }, Answering(() => Click(login, "btnLogin_Click")));

            // The refusal before this call shows that without a stored password no password, even
            // a blank one, logs in.
            PasswordManager.WritePassword("S3cret!");
            // The field still holds "anything", which does not match the stored password.
            Assert.Equal(new[] { "Invalid user name or password." }, Answering(() => Click(login, "btnLogin_Click")));
            SetText(login, "txtPassword", "S3cret!");
            Assert.Empty(Answering(() => Click(login, "btnLogin_Click")));
            Assert.Equal(DialogResult.OK, login.DialogResult);
            Assert.True(LoginHelper.IsSuperAdmin);
            Assert.False(LoginHelper.IsAdmin_OnlineCustomer);
        }

        // ---- 3. the main window after login ----------------------------------------------------

        [Fact]
        public void MainWindow_LoadsBranchesTheSavedDevicesAndSetupLists()
        {
            // The file exists before the window opens, so frmMain's load reads it.
            SaveOnlineSetup("1 hour", new[] { "127.0.0.1", "ZKTeko-Color Display", "14370", "Warehouse", "1" });
            using (StandIns.StartWebService(Acme))
            {
                var main = OpenMain(superAdmin: false, domain: "acme");
                Assert.Equal("http://acme", Get<GroupBox>(main, "groupBox2").Text);
                // Branches come from the web service for the domain, in id order.
                Assert.Equal(new[] { "Head Office", "Warehouse" }, BranchNames(main));

                var grid = Get<DataGridView>(main, "grdSetupList");
                Assert.Equal(1, grid.Rows.Count);
                // Column 0 holds the IP address and column 2 the port.
                Assert.Equal("127.0.0.1", grid.Rows[0].Cells[0].Value);
                Assert.Equal("14370", grid.Rows[0].Cells[2].Value);

                Assert.Contains("Hysoon", Items(Get<ComboBox>(main, "ddlDeviceType")));
                Assert.Contains("Postgre SQL", Items(Get<ComboBox>(main, "ddlDatabaseProviders")));
                // The interval saved in the file is selected on load.
                Assert.Equal("1 hour", Get<ComboBox>(main, "ddlOnlineImportInterval").SelectedItem);
            }
        }

        // ---- 4. add a device -------------------------------------------------------------------

        [Fact]
        public void AddDevice_ChecksTypeAndIpThenSavesToTheOnlineSetup()
        {
            using (StandIns.StartWebService(Acme))
            {
                var main = OpenMain(superAdmin: false, domain: "acme");
                var deviceType = Get<ComboBox>(main, "ddlDeviceType");
                // Nothing chosen yet: the device type is checked before anything else.
                Assert.Equal(new[] { "Please select Device." }, Answering(() => Click(main, "saveSetting")));

                deviceType.SelectedItem = "Hysoon";
                // Choosing a device type fills in its default port: 5005 for one type, 4370 for
                // the other.
                Assert.Equal("5005", Get<TextBox>(main, "txtDevicePort").Text);
                deviceType.SelectedItem = "ZKTeko-Color Display";
                Assert.Equal("4370", Get<TextBox>(main, "txtDevicePort").Text);
                // With a type chosen, the empty IP address is the next refusal.
                Assert.Equal(new[] { "Provide IP Setting to save." }, Answering(() => Click(main, "saveSetting")));

                // Index 1 is Warehouse, whose id in the web service data is 2, as asserted below.
                Get<ComboBox>(main, "ddlBranch").SelectedIndex = 1;
                SetText(main, "txtIPAddres", "127.0.0.1");
                Assert.Equal(new[] { "Setting saved" }, Answering(() => Click(main, "saveSetting")));
                Assert.Equal(1, Get<DataGridView>(main, "grdSetupList").Rows.Count);

                // A fresh reader proves the device reached the file, not only the window's memory.
                var saved = new ReadWriteSetupOnline(OnlineFile).dbConnector;
                Assert.Equal("acme", saved.DomainName);
                var device = Assert.Single(saved.IpAddress);
                Assert.Equal("127.0.0.1", device.IPAddress);
                Assert.Equal("ZKTeko-Color Display", device.DeviceType);
                Assert.Equal("4370", device.Port);
                Assert.Equal("Warehouse", device.Location);
                Assert.Equal("2", Assert.Single(saved.BranchId));
                var scheduled = Get<System.Windows.Forms.Timer>(main, "autoAttendanceImport");
                Assert.True(scheduled.Enabled);
                // No interval was saved for this domain, and the timer still runs every 30
                // minutes: 30 × 60000 ms = 1,800,000 ms.
                Assert.Equal(30 * 60000, scheduled.Interval);
            }
        }

        [Fact]
        public void AddDevice_Offline_NeedsCompanySettingsThenSavesToTheOfflineSetup()
        {
            // A super admin with no domain, and no web service running.
            var main = OpenMain(superAdmin: true, domain: "");
            Get<CheckBox>(main, "chkIsOffline").Checked = true;
            Get<ComboBox>(main, "ddlDeviceType").SelectedItem = "Hysoon";
            SetText(main, "txtIPAddres", "127.0.0.1");
            // Offline devices are refused until the offline setup file exists.
            Assert.Equal(new[] { "First save company settings to save IP details." }, Answering(() => Click(main, "saveSetting")));

            // Writes the company settings with the program's own writer, as the settings screen
            // would leave them.
            var company = new ReadWriteSetup(OfflineFile);
            company.dbConnector.Interval = "1 hour";
            company.dbConnector.ComputerName = "127.0.0.1";
            company.dbConnector.Database = "dalvera";
            company.dbConnector.UserId = "dalvera";
            company.dbConnector.Password = "dalvera";
            company.dbConnector.DatabaseProvider = "Postgre SQL";
            company.dbConnector.DatabasePort = 5432;
            company.dbConnector.IsOnline = "offline";
            company.WriteSetupToXML(OfflineFile);

            Assert.Equal(new[] { "Setting saved" }, Answering(() => Click(main, "saveSetting")));
            var saved = new ReadWriteSetup(OfflineFile).dbConnector;
            // Adding a device keeps the company settings already in the file.
            Assert.Equal("127.0.0.1", saved.ComputerName);
            Assert.Equal("127.0.0.1", Assert.Single(saved.IpAddress).IPAddress);
            // The port saved is the default the chosen type filled in.
            Assert.Equal("5005", Assert.Single(saved.DevicePort));
            Assert.True(Get<System.Windows.Forms.Timer>(main, "autoAttendanceImport").Enabled);
            // An offline save touches only the offline file.
            Assert.False(File.Exists(OnlineFile));
        }

        // ---- 5. delete a device ----------------------------------------------------------------

        [Fact]
        public void DeleteDevice_RemovesItFromAllListsAndRewritesTheFile()
        {
            // Two devices, so deleting the first leaves a known second one.
            SaveOnlineSetup("30 min",
                new[] { "127.0.0.1", "Hysoon", "5005", "Head Office", "0" },
                new[] { "127.0.0.2", "ZKTeko-Color Display", "4370", "Warehouse", "1" });
            using (StandIns.StartWebService(Acme))
            {
                var main = OpenMain(superAdmin: false, domain: "acme");
                var grid = Get<DataGridView>(main, "grdSetupList");
                Assert.Equal(2, grid.Rows.Count);

                // Column 4 of row 0 is the cell the window treats as delete, so this removes the
                // first device, 127.0.0.1.
                Assert.Equal(new[] { "IP address details removed" }, Answering(() => Call(main, "grdSetupList_CellClick", grid, new DataGridViewCellEventArgs(4, 0))));
                Assert.Equal(1, grid.Rows.Count);
                var inMemory = Get<ReadWriteSetupOnline>(main, "Online_readWriteSetup").dbConnector;
                // The setup keeps five lists index-aligned, one entry per device, and a delete has
                // to shrink all of them.
                Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { inMemory.IpAddress.Count, inMemory.DeviceType.Count, inMemory.DevicePort.Count, inMemory.BranchId.Count, inMemory.BranchName.Count });

                // The file is rewritten at once; the remaining device and its branch name are read
                // back.
                var saved = new ReadWriteSetupOnline(OnlineFile).dbConnector;
                Assert.Equal("127.0.0.2", Assert.Single(saved.IpAddress).IPAddress);
                Assert.Equal("Warehouse", Assert.Single(saved.BranchName));
            }
        }

        // ---- 6. save the online settings -------------------------------------------------------

        [Fact]
        public void SaveOnlineSettings_ChecksDomainAndNumberAndReadsBackAfterARestart()
        {
            using (StandIns.StartWebService(Acme))
            {
                // A super admin enters the domain by hand; this test runs the web service, so the
                // domain can be checked.
                var main = OpenMain(superAdmin: true, domain: "");
                SetText(main, "txtDomainName", "nowhere");
                // The typed domain is checked with the web service before it is saved.
                Assert.Equal(new[] { "Invalid Domain Name" }, Answering(() => Click(main, "btnSaveOnline_Click")));

                SetText(main, "txtDomainName", "acme");
                SetText(main, "txtImportRecords", "many");
                // The import record count must parse as a number.
                Assert.Equal(new[] { "Please type a number" }, Answering(() => Click(main, "btnSaveOnline_Click")));

                SetText(main, "txtImportRecords", "250");
                Get<ComboBox>(main, "ddlOnlineImportInterval").SelectedItem = "2 hour";
                Assert.Equal(new[] { "Setting saved" }, Answering(() => Click(main, "btnSaveOnline_Click")));
                // After a save, the branch list is loaded for the new domain.
                Assert.Equal(new[] { "Head Office", "Warehouse" }, BranchNames(main));

                // As in Dispose, disposing rather than closing keeps the application from exiting
                // before the restart.
                main.Dispose();
                // A second window stands in for a restart: all it knows comes from the saved file.
                var again = OpenMain(superAdmin: true, domain: "");
                Assert.Equal("2 hour", Get<ComboBox>(again, "ddlOnlineImportInterval").SelectedItem);
                Assert.Equal("250", Get<TextBox>(again, "txtImportRecords").Text);
                Assert.Equal("acme", Get<ReadWriteSetupOnline>(again, "Online_readWriteSetup").dbConnector.DomainName);

                // A device added afterwards keeps the saved interval and record count.
                SetText(again, "txtDomainName", "acme");
                Get<ComboBox>(again, "ddlDeviceType").SelectedItem = "Hysoon";
                SetText(again, "txtIPAddres", "127.0.0.1");
                Assert.Equal(new[] { "Setting saved" }, Answering(() => Click(again, "saveSetting")));
                var saved = new ReadWriteSetupOnline(OnlineFile).dbConnector;
                // Saving a device rewrites the whole file, and the interval and record count from
                // the settings save survive it.
                Assert.Equal(new[] { "2 hour", "250" }, new[] { saved.Interval, saved.ImportRecords });
            }
        }

        [Fact]
        public void SaveOnlineSettings_WithNoIntervalChosen_StillSavesTheFile()
        {
            // First start: no saved setup, so no interval is selected.
            using (StandIns.StartWebService(Acme))
            {
                var main = OpenMain(superAdmin: true, domain: "");
                // With no saved setup, the interval list starts with nothing selected.
                Assert.Null(Get<ComboBox>(main, "ddlOnlineImportInterval").SelectedItem);
                SetText(main, "txtDomainName", "acme");
                SetText(main, "txtImportRecords", "250");
                Assert.Equal(new[] { "Setting saved" }, Answering(() => Click(main, "btnSaveOnline_Click")));
                // The save still goes through and creates the file.
                Assert.True(File.Exists(OnlineFile));
            }
        }

        // ---- 7. the installer ------------------------------------------------------------------

        [Fact]
        public void Installer_EmptiesTheLicenceWritesTheCompanyAndRegistersZkemkeeper()
        {
            // A copy of the built program; the cmd.exe stand-in on PATH records regsvr32 in %windir%.
            var target = Path.Combine(dir, "program");
            // Receives the record of regsvr32 calls, read back after Install and Uninstall.
            var windir = Path.Combine(dir, "win");
            Directory.CreateDirectory(target);
            Directory.CreateDirectory(windir);
            File.Copy(Path.Combine(BinFolder, "dalveRa.exe"), Path.Combine(target, "dalveRa.exe"));
            var config = File.ReadAllText(Path.Combine(BinFolder, "dalveRa.exe.config"));
            // Gives LICENSE an old value, so the assertion after Install shows that Install
            // empties it.
            File.WriteAllText(Path.Combine(target, "dalveRa.exe.config"), config.Replace("key=\"LICENSE\" value=\"\"", "key=\"LICENSE\" value=\"an old licence\""));

            var path = Environment.GetEnvironmentVariable("PATH");
            var oldWindir = Environment.GetEnvironmentVariable("windir");
            // The stubs folder comes first on PATH, so it is found before any system copy.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(BinFolder, "stubs") + Path.PathSeparator + path);
            Environment.SetEnvironmentVariable("windir", windir);
            // Environment variables are process-wide, so finally restores them even when an
            // assertion fails.
            try
            {
                // Mono's InstallContext keeps a leading '/' in the name and lower-cases the value,
                // so the parameters are given as installutil would hand them over on Windows.
                var installer = new dalveRaInstaller { Context = new InstallContext(null, new[] { "target=" + target, "company=acme" }) };
                // The same state table goes to Install and then to Uninstall, as the Installer
                // contract expects.
                var state = new Hashtable();
                // A successful install shows no message box.
                Assert.Empty(Answering(() => installer.Install(state)));

                var settings = new XmlDocument();
                settings.Load(Path.Combine(target, "dalveRa.exe.config"));
                Assert.Equal("", settings.SelectSingleNode("//appSettings/add[@key='LICENSE']/@value").Value);
                Assert.Equal("acme", settings.SelectSingleNode("//appSettings/add[@key='COMPANY_NAME']/@value").Value);
                var registered = File.ReadAllLines(Path.Combine(windir, "regsvr32.txt"));
                // Exactly one registration was recorded, for zkemkeeper.dll.
                Assert.EndsWith("zkemkeeper.dll", Assert.Single(registered));

                Assert.Empty(Answering(() => installer.Uninstall(state)));
                // After Uninstall the record holds no lines.
                Assert.Empty(File.ReadAllLines(Path.Combine(windir, "regsvr32.txt")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("windir", oldWindir);
            }
        }

        // ---- driving the windows ---------------------------------------------------------------

        /// <summary>
        /// The main window after a login: super admin or online customer of the domain.
        /// </summary>
        private frmMain OpenMain(bool superAdmin, string domain)
        {
            // Sets the static state as a successful login would leave it; frmMain reads it while
            // loading.
            LoginHelper.IsLogIn = true;
            LoginHelper.IsSuperAdmin = superAdmin;
            // The two roles exclude each other: a super admin is never an online customer.
            LoginHelper.IsAdmin_OnlineCustomer = !superAdmin;
            LoginHelper.LoggedIn_DomainName = domain;
            // A default ActivationResult suffices, since tests start past the licence.
            return Show(new frmMain(new ActivationResult()));
        }

        /// <summary>
        /// Writes the online setup file through the program's own writer; each device is
        /// { ip, type, port, branch name, branch id }.
        /// </summary>
        private static void SaveOnlineSetup(string interval, params string[][] devices)
        {
            // Builds on whatever the reader loads from the path; tests call this after the
            // constructor has set any earlier file aside.
            var setup = new ReadWriteSetupOnline(OnlineFile);
            setup.dbConnector.Interval = interval;
            setup.dbConnector.DomainName = "acme";
            setup.dbConnector.IsOnline = "online";
            setup.dbConnector.ImportRecords = "500";
            // Each device is added to the address list and to the four parallel lists, keeping
            // their indexes aligned as the delete test expects.
            foreach (var d in devices)
            {
                // User name and password are left empty for every device.
                setup.dbConnector.IpAddress.Add(new DeviceIpAddress { IPAddress = d[0], DeviceType = d[1], Port = d[2], Location = d[3], DeviceUsername = "", DevicePassword = "" });
                setup.dbConnector.DeviceType.Add(d[1]);
                setup.dbConnector.DevicePort.Add(d[2]);
                setup.dbConnector.BranchName.Add(d[3]);
                setup.dbConnector.BranchId.Add(d[4]);
            }
            // Written before any window opens, so the window loads it at start.
            setup.WriteSetupToXML_Online(OnlineFile);
        }

        private static string[] BranchNames(frmMain main)
        {
            var branches = Get<ComboBox>(main, "ddlBranch");
            // Reads the bound DataTable's BRANCH_NAME column rather than the displayed items,
            // which gives the web service's rows in their order.
            return ((DataTable)branches.DataSource).Rows.Cast<DataRow>().Select(r => (string)r["BRANCH_NAME"]).ToArray();
        }

        private static string[] Items(ComboBox box)
        {
            // Items as text, so they compare with plain string arrays.
            return box.Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        private T Show<T>(T form) where T : Form
        {
            // Recorded before showing, so Dispose cleans it up even if showing or loading throws.
            forms.Add(form);
            form.Show();
            // Lets queued window messages be handled, so Load and other start-up handlers have run
            // before the test reads any control.
            Pump(100);
            return form;
        }
    }
}
