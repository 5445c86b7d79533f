/*
 * Runs the main window of a desktop tool that keeps a list of attendance devices (IP, port, device
 * type, branch) and imports their records, either on demand or on a timer. The devices live in one
 * of two XML setup files: an offline one tied to a company database, and an online one tied to a
 * domain. Adding a device and clicking a grid "delete" cell change parallel lists in one setup and
 * rewrite its file. Start Import runs AttendanceImporter on a worker thread, while the t1 timer
 * copies its static Message into the log. The isMainImporterStarted and
 * LoginHelper.IsAutoImportStarted flags keep the manual import and the scheduled frmAutoImport
 * window apart. At load the window also fetches branches from a web service and runs
 * COMRegister.exe once, tracked by an encrypted flag file.
 */
using dalveRa.Common;
using dalveRa.Controls;
using dalveRa.Core;
using dalveRa.Core.ServiceReference1;
using dalveRa.UserControls;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace dalveRa
{
    public partial class frmMain : FrmBase
    {
        /// <summary>
        /// The three provider panels are created once and swapped in and out of pnlDatabaseControl
        /// by LoadServerControl, so switching providers back and forth reuses the same instance and
        /// keeps what was typed into it.
        /// </summary>
        SQLServerControl sqlServerControl = new SQLServerControl();
        PostgreControl postgreControl = new PostgreControl();
        NotAvailable notAvailable = new NotAvailable();
        /// <summary>
        /// Polls LoginHelper.IsLogIn every 200 ms after the login link is clicked; see Login and
        /// t_Tick.
        /// </summary>
        Timer t = new Timer();
        FrmLogin frmLogin = new FrmLogin();
        /// <summary>
        /// Offline setup, bound to DataImportSetup.xml; saveSetting and StartImportingAttendance
        /// reload it from the file before using it.
        /// </summary>
        ReadWriteSetup readWriteSetup = new ReadWriteSetup($"{Application.StartupPath}\\DataImportSetup.xml");
        DBConnector dbConnector = new DBConnector();
        /// <summary>
        /// Flag file holding an encrypted "1" after registration or "0" after unregistration;
        /// FirstRunCOMRegister reads it at startup.
        /// </summary>
        private string filePath = $@"{AppDomain.CurrentDomain.BaseDirectory}COM.txt";
        /// <summary>
        /// Schedule timer: each tick may open frmAutoImport; its interval is set to one minute at
        /// load and replaced by the saved interval whenever a device is added.
        /// </summary>
        Timer autoAttendanceImport = new Timer(); 
        /// <summary>
        /// Online setup, bound to DataImortOnlineSetup.xml; it holds the domain, interval, record
        /// count and the online device list.
        /// </summary>
        ReadWriteSetupOnline Online_readWriteSetup = new ReadWriteSetupOnline($"{Application.StartupPath}\\DataImortOnlineSetup.xml");
        /// <summary>
        /// Polls AttendanceImporter.Message while a manual import runs and appends new text to
        /// rtbLog.
        /// </summary>
        Timer t1 = new Timer();
        /// <summary>
        /// Last message piece written to the log, used by t1_Tick to skip repeats; cleared at each
        /// manual start.
        /// </summary>
        string oldMessage = "";
        /// <summary>
        /// True while a manual import runs; autoAttendanceImport_Tick opens no scheduled import
        /// while it is set.
        /// </summary>
        bool isMainImporterStarted = false;
        bool IsOnline = false;
        AttendanceImporter ai = null;
        /// <summary>
        /// Single instances, shown again on each request rather than created anew.
        /// </summary>
        frmSecure fs = new frmSecure();
        frmActivationCode fac = new frmActivationCode();
        // Program has already checked the licence when it passes the result here.
        public frmMain(ActivationResult result)
        {
            InitializeComponent();
            // Both settings groups stay disabled until LoginHelper reports a login, either already
            // here or later through t_Tick.
            groupBox1.Enabled = false;
            groupBox2.Enabled = false;
            ddlDatabaseProviders.DataSource = SetupStaticValues.DatabaseProviders();
            ddlBranch.DataSource = SetupStaticValues.Branch();
            ddlDeviceType.DataSource = SetupStaticValues.DeviceTypes();

            if (LoginHelper.IsLogIn)
            {
                lnkSetupLogin.Text = "Log out";
                groupBox1.Enabled = true;
                groupBox2.Enabled = true;
                t.Stop();

                // Shows the saved online record count; this is the value StartImportingAttendance
                // passes to the importer.
                txtImportRecords.Text = Online_readWriteSetup.dbConnector.ImportRecords;
                
            }
        }

        private void LoadServerControl(object sender, EventArgs e)
        {
            // The panel holds at most one provider control at a time, so the old one is removed
            // before the new one is added.
            pnlDatabaseControl.Controls.Clear();
            // The match ignores case, so an item such as "sql server" also picks the SQL Server
            // panel; any other item shows the NotAvailable panel.
            if (ddlDatabaseProviders.SelectedItem.ToString().ToLower() == "SQL Server".ToLower())
            {

                pnlDatabaseControl.Controls.Add(sqlServerControl);


            }
            else if (ddlDatabaseProviders.SelectedItem.ToString().ToLower() == "Postgre SQL".ToLower())
            {
                pnlDatabaseControl.Controls.Add(postgreControl);
            }
            else
            {
                pnlDatabaseControl.Controls.Add(notAvailable);
            }
        }
        private void saveSetting(object sender, EventArgs e)
        {
            // Rereads the offline setup from disk, so the offline list written below starts from
            // the saved file and not from earlier in-memory changes.
            readWriteSetup = new ReadWriteSetup(Application.StartupPath + "\\DataImportSetup.xml");
            // "Select Device" is the placeholder entry of the device list, and no device may be
            // saved with it.
            if (ddlDeviceType.SelectedItem.ToString() == "Select Device")
            {
                System.Windows.Forms.MessageBox.Show("Please select Device.", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            else
            {



                // With no domain the device can only go to the offline setup, which needs a saved
                // server name first; with a domain this check is skipped.
                if (string.IsNullOrEmpty(txtDomainName.Text))
                {
                    if (string.IsNullOrEmpty(readWriteSetup.dbConnector.ComputerName))
                    {
                        System.Windows.Forms.MessageBox.Show("First save company settings to save IP details.", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        return;
                    }
                }
                // IP and port are trimmed before the empty check, so a box holding only spaces
                // counts as empty.
                if (!string.IsNullOrEmpty(txtIPAddres.Text.Trim()) && !string.IsNullOrEmpty(ddlDeviceType.SelectedItem.ToString()) && !string.IsNullOrEmpty(txtDevicePort.Text.Trim()))
                {
                    string result = "";


                    if (chkIsOffline.Checked)
                    {
                        // The five lists IpAddress, DeviceType, DevicePort, BranchId and
                        // BranchName are appended together, one entry each, so that one index
                        // names one device; grdSetupList_CellClick removes by that same index.
                        readWriteSetup.dbConnector.IpAddress.Add(new DeviceIpAddress { IPAddress = txtIPAddres.Text.Trim(), DeviceType = ddlDeviceType.SelectedItem.ToString().Trim(), Port = txtDevicePort.Text.Trim(), Location = ddlBranch.Text, DeviceUsername = "", DevicePassword = "" });
                        readWriteSetup.dbConnector.DeviceType.Add(ddlDeviceType.SelectedItem.ToString().Trim());
                        readWriteSetup.dbConnector.DevicePort.Add(txtDevicePort.Text.Trim());
                        // The branch is stored by its ValueMember (BRANCH_ID), or by its position
                        // when the drop-down has no bound branches.
                        readWriteSetup.dbConnector.BranchId.Add((ddlBranch.SelectedValue ?? ddlBranch.SelectedIndex).ToString().Trim());
                        readWriteSetup.dbConnector.BranchName.Add(ddlBranch.Text);
                        // The returned text is the message shown to the user once either branch
                        // has finished.
                        result = readWriteSetup.WriteSetupToXML($"{Application.StartupPath}\\DataImportSetup.xml");
                        // The grid is rebuilt from the list, so its row order matches the list
                        // index used for deletion.
                        grdSetupList.DataSource = ListToDataTable.DeviceList(readWriteSetup.dbConnector);
                        txtIPAddres.Text = "";
                        autoAttendanceImport.Stop();
                        // The scheduled import is stopped, its interval recalculated from the
                        // saved interval text, and started again.
                        autoAttendanceImport.Interval = InternvalWatcher.GetMilliSecond(readWriteSetup.dbConnector.Interval);
                        autoAttendanceImport.Start();
                    }
                    else
                    {
                        // Online devices go to the online setup file. Each add also resets the
                        // provider, and sets interval and record count when none are saved yet.
                        Online_readWriteSetup.dbConnector.IpAddress.Add(new DeviceIpAddress { IPAddress = txtIPAddres.Text.Trim(), DeviceType = ddlDeviceType.SelectedItem.ToString().Trim(), Port = txtDevicePort.Text.Trim(), Location = ddlBranch.Text, DeviceUsername = "", DevicePassword = "" });
                        Online_readWriteSetup.dbConnector.DeviceType.Add(ddlDeviceType.SelectedItem.ToString().Trim());
                        Online_readWriteSetup.dbConnector.DevicePort.Add(txtDevicePort.Text.Trim());
                        // Unlike the offline branch, this branch does not trim the stored branch
                        // id.
                        Online_readWriteSetup.dbConnector.BranchId.Add((ddlBranch.SelectedValue ?? ddlBranch.SelectedIndex).ToString());
                        Online_readWriteSetup.dbConnector.BranchName.Add(ddlBranch.Text);
                        // What btnSaveOnline_Click saved is kept; otherwise 30 minutes and 500
                        // records. The provider is always SQL Server.
                        if (string.IsNullOrEmpty(Online_readWriteSetup.dbConnector.Interval))
                            Online_readWriteSetup.dbConnector.Interval = "30 min";
                        Online_readWriteSetup.dbConnector.DomainName = txtDomainName.Text.Trim();
                        Online_readWriteSetup.dbConnector.IsOnline = "online";
                        Online_readWriteSetup.dbConnector.DatabaseProvider = "SQL Server";
                        if (string.IsNullOrEmpty(Online_readWriteSetup.dbConnector.ImportRecords))
                            Online_readWriteSetup.dbConnector.ImportRecords = "500";
                        // Written to the online file, whose name is spelled differently from the
                        // offline one; both spellings must stay as they are to find existing
                        // files.
                        result = Online_readWriteSetup.WriteSetupToXML_Online($"{Application.StartupPath}\\DataImortOnlineSetup.xml");
                        grdSetupList.DataSource = ListToDataTable.DeviceList(Online_readWriteSetup.dbConnector);
                        txtIPAddres.Text = "";
                        autoAttendanceImport.Stop();
                        autoAttendanceImport.Interval = InternvalWatcher.GetMilliSecond(Online_readWriteSetup.dbConnector.Interval);
                        autoAttendanceImport.Start();
                    }
                    // Shown for both branches; it is the text returned by the XML write.
                    System.Windows.Forms.MessageBox.Show(result, "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Provide IP Setting to save.", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }


        }

        private void Login(object sender, EventArgs e)
        {
            // Starts polling for the login state at 200 ms; t_Tick stops the timer as soon as a
            // login is seen.
            t.Interval = 200;
            t.Start();
            t.Tick += t_Tick;
        }

        private void t_Tick(object sender, EventArgs e)
        {
            // Nothing changes until a login has happened; then both settings groups open and the
            // link is disabled so that the login cannot be started again.
            if (LoginHelper.IsLogIn)
            {
                groupBox1.Enabled = true;
                groupBox2.Enabled = true;
                t.Stop();
                lnkSetupLogin.Enabled = false;

            }
        }

        private void frmMain_Load(object sender, EventArgs e)
        {

            // Help texts for the Import and DLL Registration tabs, built with line breaks so that
            // they wrap inside the fixed-width labels.
            lblInformation.Text = "The attendance data is retrieved in interval of every 30 minute. " + Environment.NewLine + " You can use this button to import data from device manually if scheduled data import " + Environment.NewLine + " from device is not working.";
            lblDLLInformation.Text = "DLL connects the device with the attendance database. To import data from " + Environment.NewLine + " attendance  device, DLL should be registered.You can use this feature if " + Environment.NewLine + " DLL is  not registered  during installation process due to some reason.";
            try
            {

                // The domain box stays read-only unless the user is a super admin.
                txtDomainName.Enabled = false;
                // A super admin may switch to offline and edit the domain; an online customer
                // admin gets the domain fixed and the database panel hidden. Both see the online
                // device list in the grid.
                if (LoginHelper.IsSuperAdmin)
                {
                    chkIsOffline.Enabled = true;
                    pnlDatabaseControl.Hide();
                    txtDomainName.Text = LoginHelper.LoggedIn_DomainName;
                    txtDomainName.Enabled = true;

                    grdSetupList.DataSource = ListToDataTable.DeviceList(Online_readWriteSetup.dbConnector);
                }
                if (LoginHelper.IsAdmin_OnlineCustomer)
                {
                    chkIsOffline.Enabled = false;
                    pnlDatabaseControl.Hide();
                    txtDomainName.Text = LoginHelper.LoggedIn_DomainName;
                    pnlDatabase.Hide();
                    grdSetupList.DataSource = ListToDataTable.DeviceList(Online_readWriteSetup.dbConnector);
                }


                ddlOnlineImportInterval.DataSource = SetupStaticValues.ImportInterval();

                // The interval drop-down shows the interval of whichever setup is marked active,
                // the online one taking priority.
                if (Online_readWriteSetup.dbConnector.IsOnline == "online")
                {
                    ddlOnlineImportInterval.SelectedItem = Online_readWriteSetup.dbConnector.Interval;
                }
                else
                {
                    ddlOnlineImportInterval.SelectedItem = readWriteSetup.dbConnector.Interval;
                }


                groupBox2.Text = $"http://{LoginHelper.LoggedIn_DomainName}";

                string DomainName = txtDomainName.Text.Trim().ToLower();

                WebServiceSoapClient ws = new WebServiceSoapClient();
                // The domain check and the branch query below go to the web service with the
                // lowercased, trimmed domain; if the service cannot be reached, the catch below
                // swallows the error and the branch list keeps its earlier data source.
                string Connstr = ws.ExecuteQuery_IsValidDomain("SERVICE_KEY_PLACEHOLDER", DomainName);
                DataTable dt = ws.GetBranches(DomainName);

                // A non-empty table replaces the static branch list and shows BRANCH_NAME while
                // storing BRANCH_ID; an empty table leaves the drop-down unbound.
                if (dt.Rows.Count > 0)
                {
                    ddlBranch.DataSource = dt;
                    ddlBranch.DisplayMember = "BRANCH_NAME";
                    ddlBranch.ValueMember = "BRANCH_ID";
                }
                else
                {
                    ddlBranch.DataSource = null;
                }
                


            }
            catch (Exception)
            {

            }
            finally
            {

            }

            // The scheduled import and the first-run driver registration start with the window.
            LoadAtStartUp();
            // Errors from registration get their own message, so a failure here does not stop the
            // scheduler that has just started.
            try
            {
                FirstRunCOMRegister();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Couldn't register some libraries. Please register them manually. {ex.Message}");
            }
        }

        private void StartImportingAttendance(object sender, EventArgs e)
        {
            // Button and tabs are locked at once; each early exit below unlocks them, and a
            // started import unlocks them from AttendanceThread.
            btnStartImport.Enabled = false;
            tabControl1.Enabled = false;

            if (!string.IsNullOrEmpty(txtDomainName.Text))
            {
                IsOnline = true;
            }
            else
                IsOnline = false;


            // The record count is handed over through a static property before any worker thread
            // starts.
            AttendanceImporter.ImportRecords = Online_readWriteSetup.dbConnector.ImportRecords;

            // The online setup is checked first; a running scheduled import, a missing domain or
            // an empty device list each ends the online path with a message.
            if (Online_readWriteSetup.dbConnector.IsOnline == "online")
            {
                if (LoginHelper.IsAutoImportStarted)
                {
                    MessageBox.Show("Automatic schedule is importing attendance. Please wait auto schedule to complete.", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    btnStartImport.Enabled = true;
                    tabControl1.Enabled = true;
                    return;
                }
                if (string.IsNullOrEmpty(Online_readWriteSetup.dbConnector.DomainName))
                {
                    MessageBox.Show("Domain Setting Not Found. ", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    btnStartImport.Enabled = true;
                    tabControl1.Enabled = true;
                }
                else
                {
                    if (Online_readWriteSetup.dbConnector.IpAddress.Count > 0)
                    {
                        // The flag is set here on the window thread before the worker starts, so a
                        // schedule tick in between already sees the manual import.
                        isMainImporterStarted = true;
                        rtbLog.Text = "";
                        oldMessage = "";
                        ThreadStart ts = new ThreadStart(AttendanceThread);
                        Thread t = new Thread(ts);
                        t.Start();
                        // A 1 ms interval makes the log poll as fast as the timer can; t1_Tick
                        // slows it to one second after a batch.
                        t1.Interval = 1;
                        t1.Enabled = true;
                        t1.Tick += t1_Tick;

                    }
                    else
                    {
                        MessageBox.Show("No IP Setting Found. ", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                        tabControl1.SelectTab(tabSetup);
                        tabSetup.Focus();
                        btnStartImport.Enabled = true;
                        tabControl1.Enabled = true;
                        return;
                    }
                }

            }
            if (readWriteSetup.dbConnector.IsOnline == "offline")
            {
                if (LoginHelper.IsAutoImportStarted)
                {
                    MessageBox.Show("Automatic schedule is importing attendance. Please wait auto schedule to complete.", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    btnStartImport.Enabled = true;
                    tabControl1.Enabled = true;
                    return;
                }
                // Reloads the offline file so the credential check uses what was saved, not values
                // edited in memory.
                readWriteSetup = new ReadWriteSetup(Application.StartupPath + "\\DataImportSetup.xml");


                // All four of server name, database, user id and password must be saved, or the
                // import is refused and the setup tab is shown.
                if (string.IsNullOrEmpty(readWriteSetup.dbConnector.ComputerName) || string.IsNullOrEmpty(readWriteSetup.dbConnector.Database) || string.IsNullOrEmpty(readWriteSetup.dbConnector.UserId) || string.IsNullOrEmpty(readWriteSetup.dbConnector.Password))
                {
                    MessageBox.Show("No Company Setting Found. ", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                    tabControl1.SelectTab(tabSetup);
                    tabSetup.Focus();
                    btnStartImport.Enabled = true;
                    tabControl1.Enabled = true;
                    return;
                }
                else
                {
                    if (readWriteSetup.dbConnector.IpAddress.Count > 0)
                    {
                        isMainImporterStarted = true;
                        rtbLog.Text = "";
                        oldMessage = "";
                        ThreadStart ts = new ThreadStart(AttendanceThread);
                        Thread t = new Thread(ts);
                        t.Start();
                        t1.Interval = 1;
                        t1.Enabled = true;
                        t1.Tick += t1_Tick;

                    }
                    else
                    {
                        MessageBox.Show("No IP Setting Found. ", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                        tabControl1.SelectTab(tabSetup);
                        tabSetup.Focus();
                        btnStartImport.Enabled = true;
                        tabControl1.Enabled = true;
                        return;
                    }
                }
            }
            // With neither setup saved there is nothing to import from, and the window is given
            // back.
            if (Online_readWriteSetup.dbConnector.IsOnline != "online" && readWriteSetup.dbConnector.IsOnline != "offline")
            {
                MessageBox.Show("No Company Setting Found. ", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                tabControl1.SelectTab(tabSetup);
                btnStartImport.Enabled = true;
                tabControl1.Enabled = true;
            }
        }

        private void AttendanceThread()
        {
            try
            {
                // Set again on the worker thread, so the flag also holds if this method is started
                // from elsewhere.
                isMainImporterStarted = true;

                // A saved domain picks the online setup; without one the offline setup is used.
                if (!string.IsNullOrEmpty(Online_readWriteSetup.dbConnector.DomainName))
                {
                    ai = new AttendanceImporter(Online_readWriteSetup.dbConnector);
                }
                else
                {
                    ai = new AttendanceImporter(readWriteSetup.dbConnector);
                }
                Thread.Sleep(15);
                // StartImport runs only when the importer has collected at least one attendance
                // record; an empty list ends the thread quietly.
                if (ai.AllAttendanceList.Count > 0)
                {
                    ai.StartImport();

                }
            }
            catch (Exception ex)
            {
                // Errors are logged with a time stamp, for example "[time] message", and the
                // window is unlocked in finally in any case.
                AttendanceImporter.WriteLog(string.Format("[{1}] {0}\r\n", ex.Message, DateTime.Now));
            }
            finally
            {
                // The five-second wait gives t1_Tick time to show the last messages before the
                // poll is stopped.
                Thread.Sleep(5000);
                // The timer and the controls belong to the window's thread; a window closed
                // meanwhile has none left to give back.
                if (IsHandleCreated)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        t1.Stop();
                        // The scheduled import may open again once the manual import has ended.
                        isMainImporterStarted = false;

                        btnStartImport.Enabled = true;
                        tabControl1.Enabled = true;
                    });
                }

            }



        }

        private void t1_Tick(object sender, EventArgs e)
        {
            // AttendanceImporter.Message is static and written by the worker thread; this tick
            // only reads it on the window thread.
            string status = AttendanceImporter.Message;
            if (status.Length > 0)
            {
                try
                {
                    //VALIDATE NEW MESSAGE WITH OLD MESSAGE BECAUSE IF BELOW MESSAGE GENERATES AT A TIME THEN EVENT IS FIRING THREE TIMES
                    // [27%][3]Connecting with device : 172.16.1.40 --> is similar for all 3 events.. so 
                    string msgValidate = status.Split(']')[1];
                    if (oldMessage != msgValidate)
                    {
                        oldMessage = msgValidate;
                        // When the log would come within 20 characters of MaxLength, its first
                        // five lines are dropped before appending.
                        if (((rtbLog.Text + status).Length) >= (rtbLog.MaxLength - 20))
                        {
                            rtbLog.Lines = rtbLog.Lines.Skip(5).ToArray();
                        }
                        rtbLog.Text += status;

                        // Moving the caret to the end and scrolling keeps the newest message in
                        // view.
                        rtbLog.SelectionStart = rtbLog.Text.Length;
                        rtbLog.ScrollToCaret();

                        if (msgValidate.Contains("records imported"))
                        {
                            //AFTER ONE BATCH COMPLETED, SLOW DOWN TIMER

                            t1.Interval = 1000;
                        }
                        else
                        {
                            //INITIALIZE FASTEST TIMER..1 MILLI SECOND
                            t1.Interval = 1;
                        }
                    }


                }
                catch (Exception ex)
                {
                    rtbLog.Text += ex.Message + "\r\n";
                }

            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            // Ctrl+Shift+S opens the frmSecure window from anywhere in the form; returning true
            // consumes the keystroke so no control receives it.
            if (keyData == (Keys.Shift | Keys.Control | Keys.S))
            {
                fs.Show();
                fs.BringToFront();
                return true;
            }
            else
                return base.ProcessCmdKey(ref msg, keyData);
        }
        private void grdSetupList_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row or column index means a header was clicked, which is ignored.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            string value = grdSetupList.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            string deviceId = grdSetupList.Rows[e.RowIndex].Cells[0].Value.ToString();
            int rowIndex = e.RowIndex;
            // Only a cell whose text is "delete" removes anything; the grid row index is used as
            // the index into all five device lists.
            if (value.ToLower() == "delete")
            {
                var IsOnline = Online_readWriteSetup.dbConnector.IsOnline;
                // The file edited is chosen by the online setup's marker, so the grid must be
                // showing that same setup's list for the index to name the right device.
                if (IsOnline.ToLower() == "online")
                {
                    try
                    {
                        // All five lists lose the same index before the file is rewritten, keeping
                        // them aligned; an index out of range is caught and shown as a message.
                        Online_readWriteSetup.dbConnector.IpAddress.RemoveAt(rowIndex);
                        Online_readWriteSetup.dbConnector.DeviceType.RemoveAt(rowIndex);
                        Online_readWriteSetup.dbConnector.BranchId.RemoveAt(rowIndex);
                        Online_readWriteSetup.dbConnector.BranchName.RemoveAt(rowIndex);
                        Online_readWriteSetup.dbConnector.DevicePort.RemoveAt(rowIndex);
                        Online_readWriteSetup.WriteSetupToXML_Online($"{Application.StartupPath}\\DataImortOnlineSetup.xml");
                        MessageBox.Show("IP address details removed", "Message", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        grdSetupList.DataSource = ListToDataTable.DeviceList(Online_readWriteSetup.dbConnector);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }

                }
                else
                {
                    try
                    {
                        readWriteSetup.dbConnector.IpAddress.RemoveAt(rowIndex);
                        readWriteSetup.dbConnector.DeviceType.RemoveAt(rowIndex);
                        readWriteSetup.dbConnector.BranchId.RemoveAt(rowIndex);
                        readWriteSetup.dbConnector.BranchName.RemoveAt(rowIndex);
                        readWriteSetup.dbConnector.DevicePort.RemoveAt(rowIndex);
                        readWriteSetup.WriteSetupToXML($"{Application.StartupPath}\\DataImportSetup.xml");
                        MessageBox.Show("IP address details removed", "Message", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        grdSetupList.DataSource = ListToDataTable.DeviceList(readWriteSetup.dbConnector);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }

        }
        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {

        }
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Both timers are stopped first so that no schedule tick or log poll runs while the
            // window closes.
            autoAttendanceImport.Stop();
            t1.Stop();
            // Application.Exit raises FormClosing again (Mono does not guard that), so it is
            // called only when the close did not come from it.
            if (e.CloseReason != CloseReason.ApplicationExitCall)
                Application.Exit();
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            System.Diagnostics.ProcessStartInfo startInfo;
            startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.FileName = $@"{AppDomain.CurrentDomain.BaseDirectory}COMRegister.exe";

            // Process.Start returns without waiting, so the flag is written as "1" whether or not
            // the registration succeeds.
            System.Diagnostics.Process.Start(startInfo);
            File.WriteAllText(filePath, new Security().Encrypt("1"));

        }

        private void btnUnregister_Click(object sender, EventArgs e)
        {
            System.Diagnostics.ProcessStartInfo startInfo;
            startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.FileName = $@"{AppDomain.CurrentDomain.BaseDirectory}COMUnregister.exe";
            System.Diagnostics.Process.Start(startInfo);
            // Writing "0" makes FirstRunCOMRegister run the registration again at the next start.
            File.WriteAllText(filePath, new Security().Encrypt("0"));
        }

        private void grdSetupList_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Every cell of the fourth column (index 3) gets the removal hint as its tooltip.
            if (e.ColumnIndex == grdSetupList.Columns[3].Index)
            {
                DataGridViewCell cell = grdSetupList.Rows[e.RowIndex].Cells[e.ColumnIndex];
                cell.ToolTipText = "  Click here to remove this device from list.  ";
            }
        }
        private void FirstRunCOMRegister()
        {
            // A missing flag file is created empty, and an empty file counts as never registered.
            if (!File.Exists(filePath))
            {
                // Create a file to write to.
                FileStream file = File.Create(filePath);
                file.Close();
            }

            string file_text = File.ReadAllText(filePath);
            // Cases: empty file or a file decrypting to "0" runs COMRegister.exe and stores "1";
            // any other decrypted value, such as "1", does nothing.
            if (file_text.Length > 0)
            {
                file_text = new Security().Decrypt(file_text);
                if (file_text == "0")
                {
                    System.Diagnostics.ProcessStartInfo startInfo;
                    startInfo = new System.Diagnostics.ProcessStartInfo();
                    startInfo.FileName = $@"{AppDomain.CurrentDomain.BaseDirectory}COMRegister.exe";
                    System.Diagnostics.Process.Start(startInfo);
                    File.WriteAllText(filePath, new Security().Encrypt("1"));
                }
            }
            else
            {
                System.Diagnostics.ProcessStartInfo startInfo;
                startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.FileName = $@"{AppDomain.CurrentDomain.BaseDirectory}COMRegister.exe";
                System.Diagnostics.Process.Start(startInfo);
                File.WriteAllText(filePath, new Security().Encrypt("1"));
            }


        }

        private void LoadAtStartUp()
        {
            // The first scheduled tick comes one minute after load; saveSetting later replaces
            // this with the saved interval.
            autoAttendanceImport.Interval = 60000;
            autoAttendanceImport.Enabled = true;
            autoAttendanceImport.Tick += autoAttendanceImport_Tick;
        }

        private void autoAttendanceImport_Tick(object sender, EventArgs e)
        {
            frmAutoImport fai = null;
            if (!isMainImporterStarted)
            {
                // Setting IsAutoImportStarted before the window opens makes later ticks and the
                // Start Import button refuse to run while it stays set.
                if (fai == null && LoginHelper.IsAutoImportStarted == false)
                {
                    LoginHelper.IsAutoImportStarted = true;
                    fai = new frmAutoImport();
                    fai.Show();
                    fai.BringToFront();

                    // The import window is kept on top while focus is returned to the main window.
                    fai.TopMost = true;
                    this.Focus();
                }

            }
        }

        private void groupBox2_Enter(object sender, EventArgs e)
        {
            // While focus is inside the IP settings group, the Enter key clicks Add.
            this.AcceptButton = btnSave;
        }

        private void btnActivationCode_Click(object sender, EventArgs e)
        {
            fac.Show();
            fac.BringToFront();
        }

        private void ddlDeviceType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Default ports: "Hysoon" gets 5005; every other entry, including "Select Device",
            // gets 4370.
            if (ddlDeviceType.SelectedItem.ToString() == "Hysoon")
            {
                txtDevicePort.Text = "5005";
            }
            else
                txtDevicePort.Text = "4370";

            try
            {
                if (ddlDeviceType.SelectedItem.ToString() != "Select Device")
                {
                    // Branches are read from the company database only once a connection string
                    // has been set; otherwise the current branch list stays.
                    if (LoginHelper.Connection_String != string.Empty)
                    {
                        // The connection string is the company database's, set by its provider panel.
                        DataTable dtab = ddlDatabaseProviders.Text == "Postgre SQL" ? Postgre.ExecuteNonQuery(LoginHelper.Connection_String, $@"select BRANCH_ID ,BRANCH_NAME from branch") : MSSql.ExecuteNonQuery(LoginHelper.Connection_String, $@"select BRANCH_ID ,BRANCH_NAME from branch");
                        if (dtab.Rows.Count > 0)
                        {
                            ddlBranch.DataSource = dtab;
                            ddlBranch.DisplayMember = "BRANCH_NAME";
                            ddlBranch.ValueMember = "BRANCH_ID";
                        }
                        else
                        {
                            ddlBranch.DataSource = null;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure of the branch query is reported with this same text.
                MessageBox.Show("Invalid Domain Name", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }


        }

        private void pnlDatabaseControl_Paint(object sender, PaintEventArgs e)
        {

        }

        private void btnSaveOnline_Click(object sender, EventArgs e)
        {
            // In online mode the domain is checked with the web service first; an empty answer or
            // an exception unbinds the branches and stops the save.
            if (!chkIsOffline.Checked)
            {
                try
                {
                    string DomainName = txtDomainName.Text.Trim().ToLower();

                    WebServiceSoapClient ws = new WebServiceSoapClient();
                    string Connstr = ws.ExecuteQuery_IsValidDomain("SERVICE_KEY_PLACEHOLDER", DomainName);
                    if (!string.IsNullOrEmpty(Connstr))
                    {
                        DataTable dt = ws.GetBranches(DomainName);
                        if (dt.Rows.Count > 0)
                        {
                            ddlBranch.DataSource = dt;
                            ddlBranch.DisplayMember = "BRANCH_NAME";
                            ddlBranch.ValueMember = "BRANCH_ID";
                        }
                        else
                        {
                            ddlBranch.DataSource = null;
                        }
                    }
                    else
                    {
                        UnBindBranch();
                        MessageBox.Show("Invalid Domain Name", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        return;
                    }
                }
                catch (Exception)
                {
                    UnBindBranch();
                    MessageBox.Show("Invalid Domain Name", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    return;
                }
            }



            // Offline mode skips the service check, but a domain is still required to save here.
            if (string.IsNullOrEmpty(txtDomainName.Text))
            {
                UnBindBranch();
                MessageBox.Show("Invalid Domain Name", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }
            else
            {
                int nValue;
                // int.TryParse accepts surrounding spaces and a sign, so " 500 " passes and is
                // saved trimmed as "500", while "5OO" or an empty box is refused.
                bool isNumeric = int.TryParse(txtImportRecords.Text, out nValue);
                if (!isNumeric)
                {
                    MessageBox.Show("Please type a number", "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    return;
                }
                else
                {
                    // The interval, domain, marker, provider and record count are copied only when
                    // an interval is selected; the port is set to -1 and the file is written in
                    // either case.
                    if (!string.IsNullOrEmpty(ddlOnlineImportInterval.SelectedItem?.ToString()) && !string.IsNullOrEmpty(txtDomainName.Text))
                    {
                        Online_readWriteSetup.dbConnector.Interval = ddlOnlineImportInterval.SelectedItem.ToString();
                        Online_readWriteSetup.dbConnector.DomainName = txtDomainName.Text.Trim();
                        Online_readWriteSetup.dbConnector.IsOnline = "online";
                        Online_readWriteSetup.dbConnector.DatabaseProvider = "SQL Server";
                        Online_readWriteSetup.dbConnector.ImportRecords = txtImportRecords.Text.Trim();
                    }
                    Online_readWriteSetup.dbConnector.DatabasePort = -1;
                    var result = Online_readWriteSetup.WriteSetupToXML_Online($@"{Application.StartupPath}\DataImortOnlineSetup.xml");
                    System.Windows.Forms.MessageBox.Show(result, "Message", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }

            }
        }

        public void UnBindBranch()
        {
            // Clearing the display and value members as well as the source keeps the columns of an
            // earlier branch table from applying to the next binding.
            ddlBranch.DataSource = null;
            ddlBranch.DisplayMember = "";
            ddlBranch.ValueMember = "";
        }

        private void chkIsOffline_CheckedChanged(object sender, EventArgs e)
        {
            UnBindBranch();
            // Offline shows the database provider panel, online shows the domain panel; each
            // switch clears the in-memory marker that StartImportingAttendance tests, for the
            // setup of the mode being switched to.
            if (chkIsOffline.Checked)
            {
                pnlDatabaseControl.Show();
                pnlOnlineSetup.Hide();
                readWriteSetup.dbConnector.IsOnline = string.Empty;

            }
            else
            {
                pnlDatabaseControl.Hide();
                pnlOnlineSetup.Show();
                Online_readWriteSetup.dbConnector.IsOnline = string.Empty;
            }

            // Clearing the connection string stops ddlDeviceType_SelectedIndexChanged from
            // querying the previous company database.
            LoginHelper.Connection_String = string.Empty;
        }

        private void lnkSetupLogin_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The main window is hidden while a new login window runs modally, then shown again
            // after it closes.
            this.Hide();
            FrmLogin frm = new FrmLogin();
            frm.ShowDialog();
            this.Show();

        }
        private void grdSetupList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }
    }
}
