/*
 * Reads attendance logs from a list of time-clock devices on a timer and pushes the new entries,
 * as batched SQL text, to a remote import service. frmImport_Load decrypts the company settings
 * and device list from an XML file into static fields, then starts a System.Threading.Timer whose
 * callback, Loop, runs on a pool thread. Loop stops the timer and visits each device in turn,
 * through FK623Attend.dll or the zkemkeeper CZKEM object depending on its type. It keeps only
 * records newer than the server's latest time for that device, sorts all of them by time, sends
 * them in batches of ImportRecords statements and re-arms the timer. WriteLog moves log text onto
 * the UI thread, and the window starts minimised with no taskbar button and no close button.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Import
{
    public partial class frmImport : Form
    {
        /// <summary>
        /// Decrypted domain; sent with every batch and used to look up the last imported time for
        /// each device.
        /// </summary>
        private static string Url = string.Empty;
        /// <summary>
        /// Period in milliseconds produced by GetMilliSecond; used both to start the timer and to
        /// re-arm it after each run.
        /// </summary>
        private static int Interval = 0;
        /// <summary>
        /// Created in Load and shared with Loop, which disables it on entry and re-arms it when
        /// done, so the next run is timed from the end of the previous one.
        /// </summary>
        private static System.Threading.Timer timer;
        /// <summary>
        /// Load always takes the online branch, so this stays false and the SQL Server credential
        /// paths that test it are not entered.
        /// </summary>
        private static bool IsOffline = false;
        /// <summary>
        /// Batch size kept as text; overwritten from the XML and parsed with Convert.ToInt32 for
        /// every record in Loop.
        /// </summary>
        private static string ImportRecords = "500";
        /// <summary>
        /// These four are read from the XML only when IsOffline is true, and feed the connection
        /// string built in Loop.
        /// </summary>
        private static string ComputerName = string.Empty;
        private static string DataBase = string.Empty;
        private static string UserId = string.Empty;
        private static string Password = string.Empty;
        /// <summary>
        /// Load sets this to true, so batches go through the web service client rather than
        /// SqlHelper.
        /// </summary>
        private static bool UseWebService = false;

        /// <summary>
        /// IpAdress, DeviceType, BranchId and Port each get one entry per device node in Load, so
        /// index j in Loop refers to the same device in all four.
        /// </summary>
        private static List<string> IpAdress = new List<string>();
        private static List<string> DeviceType = new List<string>();
        private static List<int> BranchId = new List<int>();
        private static List<int> BranchName = new List<int>();
        private static List<string> Port = new List<string>();

        private const string dllPath = @"C:\Windows\System32\FK623Attend.dll";
        /// <summary>
        /// Class style bit ORed into CreateParams; Windows treats it as CS_NOCLOSE, which disables
        /// the window's close button.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;

        /// <summary>
        /// Loop treats only a return of 1 as connected, then passes that same value as the handle
        /// to the other FK_ calls.
        /// </summary>
        [DllImport(@"C:\Windows\System32\FK623Attend.dll", EntryPoint = "FK_ConnectNet")]
        public static extern int FK_ConnectNet(int nMachineNo, StringBuilder pstrIpAddress, int nNetPort, int nTimeOut, int nProtocolType, int nNetPassword, int nLicense);

        /// <summary>
        /// Loop passes read mark 0; a return of 1 means the log is loaded and can be read record by
        /// record.
        /// </summary>
        [DllImport(@"C:\Windows\System32\FK623Attend.dll", EntryPoint = "FK_LoadGeneralLogData")]
        public static extern int FK_LoadGeneralLogData(int nHandleIndex, long nReadMark);

        /// <summary>
        /// Returns 1 for each record it fills in; Loop stops reading at the first other value.
        /// </summary>
        [DllImport(@"C:\Windows\System32\FK623Attend.dll", EntryPoint = "FK_GetGeneralLogData")]
        public static extern int FK_GetGeneralLogData(int nHandleIndex,ref int pnEnrollNumber, ref int pnVerifyMode, ref int pnInOutMode, out System.DateTime pnDateTime);

        /// <summary>
        /// Loop calls this after reading a connected device, whether or not the log load succeeded.
        /// </summary>
        [DllImport(@"C:\Windows\System32\FK623Attend.dll", EntryPoint = "FK_DisConnect")]
        public static extern void FK_DisConnect(long nHandleIndex);

        /// <summary>
        /// One SDK object per form, reused for every non-FK device in turn; each connected device
        /// is disconnected before the next one is tried.
        /// </summary>
        zkemkeeper.CZKEM _CZKEM = new zkemkeeper.CZKEM(); 
        
        public frmImport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any exception here, such as a missing XML file or a Company attribute that is not there,
        /// is shown in a message box, and the timer is never started.
        /// </summary>
        private void frmImport_Load(object sender, EventArgs e)
        {
            try
            {
                // Main shows the form normally; it is minimised here and stays hidden until the
                // tray icon is clicked.
                WindowState = FormWindowState.Minimized;
                
                dalveRa.Core.Security ed = new dalveRa.Core.Security();

                string importType = this.Tag.ToString();

                var doc = new XmlDocument();
                // The file is read from the executable's folder, and every read below goes through
                // doc["Company"], so the root element must be named Company.
                doc.Load(Application.StartupPath + @"\DataImortOnlineSetup.xml");

                string type = "online";

                if (type == "online")
                {
                    IsOffline = false;
                }
                else
                {
                    IsOffline = true;
                }
              
                // Every setting in the file is stored encrypted and is decrypted with the same
                // Security instance.
                Url = IsOffline ? string.Empty : ed.Decrypt(doc["Company"].Attributes["DomainName"].Value);

                // Interval text such as "5 min" becomes 5 * 60 * 1000 = 300000 milliseconds.
                string intervalDec = ed.Decrypt(doc["Company"].Attributes["Interval"].Value);
                Interval = GetMilliSecond(intervalDec);
                ImportRecords = ed.Decrypt(doc["Company"].Attributes["ImportRecords"].Value);
                UseWebService = true;
                // Helper keeps its own copy of the flag, so it is set here, before the first run.
                Helper.UseWebService = UseWebService;

                if (IsOffline)
                {
                    ComputerName = ed.Decrypt(doc["Company"].Attributes["ComputerName"].Value);
                    DataBase = ed.Decrypt(doc["Company"].Attributes["DataBase"].Value);
                    UserId = ed.Decrypt(doc["Company"].Attributes["UserId"].Value);
                    Password = ed.Decrypt(doc["Company"].Attributes["Password"].Value);
                }

                // Each child of Company describes one device, and its children are read by
                // position: 0 is the IP address, 1 the device type, 5 the port and 6 the branch
                // id. A device node with fewer than seven children makes these reads throw, which
                // aborts Load.
                for (int i = 0; i < doc["Company"].ChildNodes.Count; i++)
                {
                    IpAdress.Add(ed.Decrypt(doc["Company"].ChildNodes[i].ChildNodes[0].InnerText));
                    DeviceType.Add(ed.Decrypt(doc["Company"].ChildNodes[i].ChildNodes[1].InnerText));
                    BranchId.Add(Convert.ToInt32(ed.Decrypt(doc["Company"].ChildNodes[i].ChildNodes[6].InnerText)));
                    Port.Add(ed.Decrypt(doc["Company"].ChildNodes[i].ChildNodes[5].InnerText.ToString()));
                }                

                // && binds tighter than ||, so this accepts either an online setup with a domain
                // or an offline setup with all four SQL Server settings.
                if (!IsOffline && Url != string.Empty || IsOffline && ComputerName != string.Empty && DataBase != string.Empty && UserId != string.Empty && Password != string.Empty)
                {
                    // The timer starts only once it is assigned, since Loop's first step uses it.
                    timer = new System.Threading.Timer(new TimerCallback(Loop), null, Timeout.Infinite, Interval);
                    timer.Change(0, Interval);
                }
                else
                    MessageBox.Show("No Company setup found.Please setup the company details.....");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread on each timer tick, so every UI update goes through
        /// WriteLog.
        /// </summary>
        private void Loop(Object state)
        {
            // Stops further ticks while this run works; both the normal end and the outer catch
            // re-arm the timer with Interval.
            timer.Change(Timeout.Infinite, Timeout.Infinite);

            try
            {
                // The thread culture is fixed to month/day/year with a '.' decimal separator.
                // Dates below are formatted as text and parsed back with Convert.ToDateTime, which
                // uses the current culture, and the server's latest time is parsed the same way.
                CultureInfo ci = (CultureInfo)Application.CurrentCulture.Clone();
                ci.DateTimeFormat.ShortDatePattern = "M/d/yyyy";
                ci.DateTimeFormat.LongDatePattern = "dddd, MMMM dd, yyyy";
                ci.DateTimeFormat.DateSeparator = "/";
                ci.NumberFormat.NumberDecimalSeparator = ".";
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                System.Threading.Thread.CurrentThread.CurrentUICulture = ci;

                WriteLog(string.Format("[{0}] Data Import started..(" + Url + ")...\r\n", DateTime.Now));

                string errorMessage = string.Empty;

                if(IsOffline)
                    Helper.connectionstring = "Data Source=" + ComputerName + " ; Initial Catalog=" + DataBase + " ; User ID=" + UserId + " ; Password=" + Password + "";

                // Gathers the new records from every device before anything is sent.
                List<Attendance> attendanceTotal = new List<Attendance>();
                int totalCount = 0; 

                for (int j = 0; j < IpAdress.Count; j++)
                {
                    totalCount = 0;
                    List<Attendance> attendance = new List<Attendance>();
                    bool bIsConnected = false;
                    int count = 0;

                    WriteLog(string.Format("[{1}] Connecting to device({0}).....\r\n", IpAdress[j], DateTime.Now));

                    string err = string.Empty;
                    int iMachineNumber = 0;
                    int machineNumber = 1;
                    StringBuilder ipAddress = new StringBuilder(@IpAdress[j]);
                    int timeOut = 6000;
                    int protocolType = 0;
                    int password = 0;
                    int iLicense = 1261;

                    // Up to 10 attempts per device, but only an exception leads to another
                    // attempt: any call that returns breaks out. For example, FK_ConnectNet
                    // returning 0 ends the loop with bIsConnected false and err still empty.
                    while (count<10)
                    {
                        if (DeviceType[j] == "Hysoon")
                        {
                            try
                            {
                                iMachineNumber = FK_ConnectNet(machineNumber, ipAddress, Convert.ToInt32(Port[j].ToString()), timeOut, protocolType, password, iLicense);
                                if (iMachineNumber == 1)
                                {
                                    bIsConnected = true;
                                }
                                break;
                            }
                            catch (Exception ex)
                            {
                                err = ex.Message;
                            }
                        }
                        else
                        {
                            try
                            {
                                bIsConnected = _CZKEM.Connect_Net(IpAdress[j], Convert.ToInt32(Port[j].ToString()));                                
                                break;
                            }
                            catch (Exception ex)
                            {
                                err = ex.Message;
                            }
                        }
                        count++;
                    }
                    
                    if (bIsConnected == true)
                    {
                        int idwVerifyMode = 0;
                        string sdwEnrollNumber = string.Empty;

                        int idwInOutMode = 0;
                        int idwYear = 0;
                        int idwMonth = 0;
                        int idwDay = 0;
                        int idwHour = 0;
                        int idwMinute = 0;

                        int idwSecond = 0;
                        int idwWorkcode = 0;
                        string attendanceDate = string.Empty;


                        WriteLog(string.Format("[{0}] Gathering data from device.....\r\n", DateTime.Now));
                        
                        if (DeviceType[j] == "Hysoon")
                        {
                            int nRetLoad = FK_LoadGeneralLogData(iMachineNumber, 0L);
                            if (nRetLoad == 1)
                            {
                                int pnEnrollNumber = 0;
                                int pnVerifyMode = 0;
                                int pnInOutMode = 0;
                                DateTime pnDateTime = System.DateTime.Now.Date;
                                while (FK_GetGeneralLogData(iMachineNumber, ref pnEnrollNumber, ref pnVerifyMode, ref pnInOutMode, out pnDateTime) == 1)
                                {
                                    try
                                    {
                                            Attendance att = new Attendance();
                                            // DeviceId is the device's 1-based position in the XML
                                            // list and is written as the REORDID column, so
                                            // reordering the devices changes it.
                                            att.DeviceId = (j + 1);                                            
                                            att.EnrollNumber = pnEnrollNumber;
                                            att.VerifyMode = pnVerifyMode;
                                            att.InOutMode = pnInOutMode;
                                            // Date and time text follow the culture set at the top
                                            // of Loop; SignInDateTime keeps the full value used
                                            // for filtering and sorting.
                                            att.SignInDate = pnDateTime.ToShortDateString();
                                            att.SignInTime = pnDateTime.ToShortTimeString();
                                            att.SignInDateTime = pnDateTime;
                                            att.IpAddress = IpAdress[j];
                                            att.BranchId = BranchId[j];

                                                attendance.Add(att);
                                                totalCount++;
                                        
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(string.Format("[{1}] Error: {0}\r\n", ex.Message, DateTime.Now));
                                    }

                                }
                            }
                            FK_DisConnect(iMachineNumber);
                        }
                        else
                        {
                            // Reads with machine number 1; if this returns false nothing is read,
                            // but the device is still disconnected below.
                            if (_CZKEM.ReadGeneralLogData(machineNumber))
                            {
                                    // Only these two type strings read records; any other non-FK
                                    // type connects and disconnects but adds nothing.
                                    if (DeviceType[j] == "ZKTeko-Color Display" || DeviceType[j] == "ZKTeko-Black/White Display")
                                    {
                                        int tMachineNumber = 0;
                                        
                                        // Each true return fills the out values with the next
                                        // record from device memory; false ends the loop.
                                        while (_CZKEM.SSR_GetGeneralLogData(machineNumber, out sdwEnrollNumber, out idwVerifyMode, out idwInOutMode, out idwYear, out idwMonth, out idwDay, out idwHour, out idwMinute, out idwSecond, ref tMachineNumber))//get records from the memory
                                        {
                                            try
                                            {

                                                int year = idwYear;
                                                int day = idwDay;
                                                int month = idwMonth;
                                                int hour = idwHour;
                                                int minute = idwMinute;

                                                Attendance att = new Attendance();
                                                att.DeviceId = (j + 1);
                                                // The enroll number arrives as text; a non-numeric
                                                // value throws, and only that record is logged and
                                                // skipped.
                                                att.EnrollNumber = Convert.ToInt32(sdwEnrollNumber);
                                                att.VerifyMode = idwVerifyMode;
                                                att.InOutMode = idwInOutMode;
                                                // Seconds are not kept, and parts are not
                                                // zero-padded: month 3, day 7, hour 9 and minute 5
                                                // give "3/7/" plus the year, and "9:5:00", which is
                                                // then parsed under the M/d/yyyy culture.
                                                att.SignInDate = month + "/" + day + "/" + year;
                                                att.SignInTime = hour + ":" + minute + ":" + "00";
                                                att.SignInDateTime = Convert.ToDateTime(att.SignInDate + " " + att.SignInTime);
                                                att.IpAddress = IpAdress[j];
                                                att.BranchId = BranchId[j];

                                                    attendance.Add(att);
                                                    totalCount++;

                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(string.Format("[{1}] Error: {0}\r\n", ex.InnerException != null ? ex.InnerException.Message : ex.Message, DateTime.Now));
                                            }
                                        }
                                    }
                            }

                            _CZKEM.Disconnect();
                        }


                        try
                        {
                            // The server's latest stored time for this device's IP address; an
                            // empty string means none is stored, so every record is kept.
                            string MaxAttendaceDateTime = Helper.GetMaxAttendanceDateByDeviceIp(Url, IpAdress[j]);

                            if (MaxAttendaceDateTime != string.Empty)
                                attendance = attendance.Where(p => p.SignInDateTime > Convert.ToDateTime(MaxAttendaceDateTime)).ToList();

                            attendanceTotal = attendanceTotal.Concat(attendance).ToList();

                        }
                        catch (Exception ex)
                        {
                            // If the lookup throws, this device's records are left out of this
                            // run.
                            WriteLog(string.Format("[{1}] Error: {0}\r\n", ex.Message, DateTime.Now));
                        }
                    }
                    else
                    {
                        WriteLog(string.Format("[{1}] Could not connect to device({0}). Error:{2}.....\r\n", IpAdress[j], DateTime.Now, err));
                    }
                }

                // Records from all devices are merged into one time order before batching.
                attendanceTotal = attendanceTotal.OrderBy(p => p.SignInDateTime).ToList();

                if (attendanceTotal.Count > 0)
                {
                    WriteLog(string.Format("[{0}] Starting data import.....\r\n", DateTime.Now));
                }

                try
                {
                    if(IsOffline)
                        Helper.connectionstring = "Data Source=" + ComputerName + " ; Initial Catalog=" + DataBase + " ; User ID=" + UserId + " ; Password=" + Password + "";

                    // One statement per record: {0} DeviceId, {1} enroll number, {2} verify mode,
                    // {3} in/out mode, {4} MM/dd/yyyy date, {5} HH:mm:ss time, {6} branch, {7} IP
                    // address with quotes doubled. The IF NOT EXISTS guard skips a row already
                    // stored with the same values and UPDATESTATUS 0.
                    string sql = @"IF NOT EXISTS (SELECT DISTINCT REORDID FROM TBLMAGICPLUSDATA WHERE EMPLOYEEENROLLNUMBER={1} and COMMNUMBER={2} and COMMMODE={3} and SIGNINDATE = '{4}' and SIGNINTIME= '{5}' and UPDATESTATUS=0 and ReordID='{0}') INSERT INTO TBLMAGICPLUSDATA(REORDID,EMPLOYEEENROLLNUMBER,COMMNUMBER,COMMMODE,SIGNINDATE,SIGNINTIME,UPDATESTATUS,BranchID,IpAddress) VALUES ({0},'{1}','{2}','{3}','{4}','{5}','0',{6},'{7}');";
                    string sqls = string.Empty;
                    int count = 0;
                    int idx = 0;
                    int timeoutRetries = 0;
                    // Statements are appended into sqls; count tracks the statements in the
                    // current batch and idx the position in attendanceTotal.
                    foreach(Attendance m in attendanceTotal)
                    {
                        sqls += string.Format(sql, m.DeviceId, m.EnrollNumber, m.VerifyMode, m.InOutMode, m.SignInDateTime.ToString("MM/dd/yyyy"), 
                            m.SignInDateTime.ToString("HH:mm:ss"), m.BranchId, (m.IpAddress ?? string.Empty).Replace("'", "''"));

                        // A batch is sent when it reaches ImportRecords statements. With 500 and
                        // 1200 records, batches go after the 500th and 1000th records, and the
                        // last 200 are sent after the loop; a value of 0 or less never matches, so
                        // everything goes in the final send.
                        if (count + 1 == Convert.ToInt32(ImportRecords))
                        {
                            // The same batch is retried only when the message contains "Timeout
                            // expired". The sixth consecutive timeout (timeoutRetries 6) records
                            // the error and stops; any other error stops at once.
                            while (true)
                            {
                                try
                                {
                                    if(UseWebService)
                                    {
                                        // A fresh client is built for each attempt and each batch.
                                        Import.ServiceReference1.WebServiceSoapClient client = new ServiceReference1.WebServiceSoapClient();
                                        if (!client.ExecuteQuery("VALIDATION_CODE_PLACEHOLDER", Url, sqls))
                                            throw new Exception("The web service did not import the records.");
                                    }
                                    else
                                        SqlHelper.ExecuteNonQuery(Helper.GetDatabaseInformation(Url), CommandType.Text, sqls);                                    
                                    // idx is the position of the record that closed the batch, so
                                    // idx + 1 is the number of records sent so far.
                                    WriteLog(string.Format("[{2}] {0} of {1} records imported...\r\n", idx + 1, attendanceTotal.Count, DateTime.Now));
                                    timeoutRetries = 0;
                                    break;
                                }
                                catch (Exception ex)
                                {
                                        if (ex.Message.Contains("Timeout expired"))
                                        {
                                            timeoutRetries++;
                                            if (timeoutRetries > 5)                                             
                                            {
                                                errorMessage = string.Format("[{1}] Error: {0}\r\n{2}\r\n{3}\r\n", ex.Message, DateTime.Now, ex.StackTrace, ex.TargetSite);
                                                break;
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            errorMessage = string.Format("[{1}] Error: {0}\r\n{2}\r\n{3}\r\n", ex.Message, DateTime.Now, ex.StackTrace, ex.TargetSite);
                                            break;
                                        }
                                }
                            }

                            // Once an error is recorded, no further batches are built.
                            if (errorMessage != string.Empty)
                                break;

                            count = 0;
                            sqls = string.Empty;
                        }
                        else
                            count += 1;

                        idx += 1;                        
                    }

                    // Sends the statements left over after the last full batch.
                    if (sqls != string.Empty)
                    {
                        try
                        {
                            if (UseWebService)
                            {
                                Import.ServiceReference1.WebServiceSoapClient client = new ServiceReference1.WebServiceSoapClient();
                                if (!client.ExecuteQuery("VALIDATION_CODE_PLACEHOLDER", Url, sqls))
                                    throw new Exception("The web service did not import the records.");
                            }
                            else
                            {
                                SqlHelper.ExecuteNonQuery(Helper.GetDatabaseInformation(Url), CommandType.Text, sqls);
                            }

                            WriteLog(string.Format("[{1}] {0} of {0} records imported...\r\n", attendanceTotal.Count, DateTime.Now));
                        }
                        catch (Exception ex)
                        {
                            errorMessage = string.Format("[{1}] Error: {0}\r\n{2}\r\n{3}\r\n", ex.Message, DateTime.Now, ex.StackTrace, ex.TargetSite);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside the per-batch handling are turned into log text by case; an
                    // empty Helper.connectionstring is reported as the domain not being found.
                    if(IsOffline == true)
                        WriteLog(string.Format("[{1}] Error: {0}\r\n", ex.Message, DateTime.Now));
                    else if (ex.Message.Contains("error: 40 - Could not open a connection to SQL Server"))
                        WriteLog(string.Format("[{1}] Error: Could not connect to server. Check your internet connection.\r\n", Url, DateTime.Now));
                    else if (Helper.connectionstring == string.Empty)
                        WriteLog(string.Format("[{1}] Error: Could not find {0}. Make sure it is registered to timeclock-portal.example\r\n", Url, DateTime.Now));
                    else
                        WriteLog(string.Format("[{1}] Error: {0} {2}\r\n", ex.Message, DateTime.Now, ex.StackTrace));
                }

                // Re-armed before the final log lines, so the next run is due Interval
                // milliseconds from here.
                timer.Change(Interval, Interval);

                // When there is no error and no records, errorMessage is empty, so an empty string
                // is written followed by a line break.
                if (errorMessage == string.Empty && attendanceTotal.Count > 0)
                    WriteLog(string.Format("[{0}] Data import completed.....\r\n", DateTime.Now));
                else
                    WriteLog(errorMessage);
                WriteLog("\r\n");
            }
            catch (Exception ex)
            {
                WriteLog(string.Format("[{1}] Error: {0}\r\n{2}\r\n{3}\r\n", ex.Message, DateTime.Now, ex.StackTrace, ex.TargetSite));
                // The next import is still scheduled after a failed one.
                timer.Change(Interval, Interval);
            }

        }

        /// <summary>
        /// Called from the timer thread; Invoke blocks that thread until the UI thread has appended
        /// the text.
        /// </summary>
        public void WriteLog(string value)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<string>(WriteLog), new object[] { value });
                return;
            }
            else
            {
                // When the text nears the box's MaxLength, the five oldest lines are dropped; only
                // one such cut happens per call.
                if (((txtLog.Text + value).Length) >= (txtLog.MaxLength - 20))
                {
                    int linesToCut = 5;
                    var lines = txtLog.Lines;
                    var newLines = lines.Skip(linesToCut);
                    txtLog.Lines = newLines.ToArray();
                }

                txtLog.Text += value;                
                // Moves the caret to the end and scrolls, so the newest entry stays in view.
                txtLog.SelectionStart = txtLog.Text.Length;
                txtLog.ScrollToCaret();
            }
        }

        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            // The tray icon is the only way to bring the window up, because it has no taskbar
            // button and no close button.
            this.WindowState = this.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : FormWindowState.Minimized;
        }

        private void frmImport_Resize(object sender, EventArgs e)
        {
            // ShowInTaskbar starts false (designer) and is not turned back on when the window is
            // restored: under Mono that re-creates the window (see InitializeComponent).
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.ShowInTaskbar = false;
            }
        }

        /// <summary>
        /// Parses "&lt;number&gt; &lt;unit&gt;", matching the unit by its first three letters in
        /// any case: "10 Minutes" gives 10 * 60 * 1000 = 600000. Text without a space, or with an
        /// unrecognised unit, gives 1. The number goes through short.Parse, which throws on
        /// non-numeric or out-of-range text.
        /// </summary>
        public static int GetMilliSecond(string interval)
        {            
            if (interval.Length > 0 && interval.Contains(' '))
            {
                string[] intervalArray = new string[0];
                intervalArray = interval.Split(' ');

                int val = short.Parse(intervalArray[0]);

                string unit = intervalArray[1];

                if (unit.Length >= 3)
                {
                    // Longer unit names are cut to three letters, so "sec", "secs" and "seconds"
                    // all match; a unit shorter than three letters matches none of the cases.
                    unit = unit.Substring(0, 3);
                }

                if (unit.ToLower() == "sec")
                {
                    return val * 1000;
                }
                else if (unit.ToLower() == "min")
                {
                    return val * 60 * 1000;
                }
                else if (unit.ToLower() == "hou")
                {
                    return val * 60 * 60 * 1000;
                }
                else if (unit.ToLower() == "day")
                {
                    return val * 24 * 60 * 60 * 1000;
                }                
            }
            return 1;
        }

        /// <summary>
        /// Adds the no-close class style to the window that Windows creates, which disables the
        /// title bar's close button.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CP_NOCLOSE_BUTTON;
                return cp;
            }
        }
    }
}
