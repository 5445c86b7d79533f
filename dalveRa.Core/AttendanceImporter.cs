/*
 * Reads attendance punches from a list of clock devices and writes them into a database. The
 * constructor copies its settings from the DBConnector and at once calls ReadAttendance. That
 * method connects to each configured device through the library that matches its device type
 * string, keeps records after a start date and appends them to AllAttendanceList. A caller then
 * sends that list with StartImport (Oracle INSERT ALL batches) or SQLServerImport (batched
 * statements sent to a web service or run through SqlHelper); PostgreImport inserts one record at
 * a time. Progress and errors go through WriteLog, which keeps only the latest line in the static
 * Message.
 */
using dalveRa.Core.HikVision;
using dalveRa.Core.Webservice;
using Newtonsoft.Json;
using Npgsql;
using Oracle.DataAccess.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Configuration;
using System.Windows.Forms;
using System.Data;
using zkemkeeper;

namespace dalveRa.Core
{
    /// <summary>
    /// Holds the state of one import run: the settings copied from the connector and the records
    /// gathered from the devices. The devices are read in the constructor itself, so the import
    /// methods only send what construction already collected.
    /// </summary>
    public class AttendanceImporter
    {

        #region FK623

        /// <summary>
        /// Native entry points used for the device type "Hysoon". ReadAttendance keeps the return
        /// value of FK_ConnectNet in iRes, treats 1 as connected, and then passes that same value
        /// as the handle to the log calls and to FK_DisConnect.
        /// </summary>
        [DllImport("C:\\Windows\\System32\\FK623Attend.dll")]
        public static extern int FK_ConnectNet(int nMachineNo, StringBuilder pstrIpAddress, int nNetPort, int nTimeOut, int nProtocolType, int nNetPassword, int nLicense);

        /// <summary>
        /// Loads the device's general log into the library's buffer. ReadAttendance calls it with
        /// read mark 0 and goes on to read records only when it returns 1.
        /// </summary>
        [DllImport("C:\\Windows\\System32\\FK623Attend.dll")]
        public static extern int FK_LoadGeneralLogData(int nHandleIndex, long nReadMark);

        /// <summary>
        /// Hands back one buffered record per call through the ref and out parameters.
        /// ReadAttendance loops while the return value is 1, so any other value ends the read.
        /// </summary>
        [DllImport("C:\\Windows\\System32\\FK623Attend.dll")]
        public static extern int FK_GetGeneralLogData(int nHandleIndex, ref int pnEnrollNumber, ref int pnVerifyMode, ref int pnInOutMode, out DateTime pnDateTime);

        /// <summary>
        /// Called after the loaded log has been read through, with the value FK_ConnectNet
        /// returned.
        /// </summary>
        [DllImport("C:\\Windows\\System32\\FK623Attend.dll")]
        public static extern void FK_DisConnect(long nHandleIndex);

        #endregion

        #region FK920


        [DllImport("C:\\Windows\\System32\\CH375DLL.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OpenCommPort(long dwMachineNumber);

        [DllImport("C:\\Windows\\System32\\CH375DLL.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CH375OpenDevice(StringBuilder pstrIpAddress, int nNetPort);


        #endregion

        private const string dllPath = "C:\\Windows\\System32\\FK623Attend.dll";
        private const string dllPathForRealTime1 = "C:\\Windows\\System32\\TMPCCOMM.dll";
        private const string dllPathForRealTime2 = "C:\\Windows\\System32\\odbctool.dll";
        private const string dllPathForRealTime3 = "C:\\Windows\\System32\\CH375DLL.DLL";
        /// <summary>
        /// Source of every setting. Some values (connectionstring, IsOnline, DomainName) are also
        /// read straight from it later instead of from the copied fields.
        /// </summary>
        private DBConnector _dbConnector = null;
        private string Inteval = string.Empty;
        public string Host = string.Empty;
        public string Database = string.Empty;
        public string UserId = string.Empty;
        public string Password = string.Empty;
        public string Provider = string.Empty;
        public string ConnStr = string.Empty;
        private int DatabasePort = 5432;
        private string DomainName = string.Empty;
        /// <summary>
        /// Per-device settings: address, port, device type string and credentials. ReadAttendance
        /// visits them in list order and numbers their records DeviceId = index + 1.
        /// </summary>
        private List<DeviceIpAddress> IpAddress = new List<DeviceIpAddress>();
        private List<string> DeviceType = new List<string>();
        private List<string> BranchId = new List<string>();
        private List<string> Port = new List<string>();
        /// <summary>
        /// Records from all devices, filled by ReadAttendance and walked by the import methods. It
        /// is public, so a caller can inspect or replace it before importing.
        /// </summary>
        public List<Attendance> AllAttendanceList = new List<Attendance>();

        /// <summary>
        /// Event names sent one at a time to GetLogs for devices of type "hikvision att". Each name
        /// is a separate request over the same date window.
        /// </summary>
        private List<string> minor;

        /// <summary>
        /// Static, so it is shared by all instances. ReadAttendance overwrites it for each
        /// hikvision device and hands it to GetEvent, so it holds only one device's session at a
        /// time.
        /// </summary>
        public static HikVision.DeviceInfo struDeviceInfo;

        /// <summary>
        /// Result of FK_ConnectNet for the current "Hysoon" device, reused as the handle for
        /// loading and reading that device's log.
        /// </summary>
        private int iRes = 0;


        /// <summary>
        /// Last text passed to WriteLog. Each call replaces the previous text, so a UI must read it
        /// between calls to follow progress.
        /// </summary>
        public static string Message = "";

        public static string ImportRecords = string.Empty;

        /// <summary>
        /// Copies the settings and then reads every device synchronously, so construction takes as
        /// long as all device connections and log transfers together. Any exception is logged and
        /// kept from the caller. The fields assigned before it keep their values, and
        /// AllAttendanceList may be partly filled.
        /// </summary>
        public AttendanceImporter(DBConnector dbConnector)
        {
            // The order of this list sets the order of the GetLogs requests for "hikvision att"
            // devices.
            minor = new List<string>() { "CARD_AND_PSW_PASS", "CARD_FINGERPRINT_PASSWD_VERIFY_PASS", "CARD_FINGERPRINT_VERIFY_PASS", "COMBINED_VERIFY_PASS", "FINGERPRINT_COMPARE_PASS", "FINGERPRINT_PASSWD_VERIFY_PASS", "Face_Match", };

            try
            {

                this._dbConnector = dbConnector;
                this.Host = this._dbConnector.ComputerName;
                this.Database = this._dbConnector.Database;
                this.UserId = this._dbConnector.UserId;
                this.Password = this._dbConnector.Password;
                this.Inteval = this._dbConnector.Interval;
                this.IpAddress = this._dbConnector.IpAddress;
                this.DeviceType = this._dbConnector.DeviceType;
                this.BranchId = this._dbConnector.BranchId;
                this.Port = this._dbConnector.DevicePort;
                this.Provider = this._dbConnector.DatabaseProvider;
                this.ConnStr = this._dbConnector.connectionstring;
                // ReadAttendance runs before DomainName is copied. It takes the domain from
                // _dbConnector directly, so this order does not affect it, but the DomainName
                // field stays empty while the read runs.
                this.AllAttendanceList = this.ReadAttendance();
                this.DomainName = this._dbConnector.DomainName;
            }
            catch (Exception e)
            {
                WriteLog(string.Format("[{1}] {0}\r\n", e.Message.ToString(), DateTime.Now));
            }
            finally { }
        }

        /// <summary>
        /// Writes AllAttendanceList to EMP_ATT_TEMP in Oracle. It checks each record against the
        /// table first and inserts only the new ones, in multi-row INSERT ALL statements of 29
        /// rows. It always returns an empty string; the outcome is reported only through WriteLog.
        /// </summary>
        public string StartImport()
        {
            WriteLog(string.Format("[{0}] Checking database connection...\r\n", DateTime.Now));
            Thread.Sleep(5);


            // Host is used as the Oracle data source. The connection is opened before the try, so
            // a failed open throws to the caller instead of being logged.
            string OracleConnectionString = "Data Source=" + this.Host + "; User ID=" + this.UserId + " ; Password=" + this.Password;
            OracleConnection conn = new OracleConnection(OracleConnectionString);
            conn.Open();
            try
            {
                // With an empty list no query runs, but the connection has already been opened and
                // is still closed in finally.
                if (this.AllAttendanceList.Count > 0)
                {

                    Thread.Sleep(5);
                    int counter = 0;
                    try
                    {
                        Thread.Sleep(1000);

                        // One INTO clause per new record. Clauses pile up in INSERTALL and are
                        // wrapped in INSERT ALL ... select * from dual when a batch is sent.
                        string bulkInsertCommandString = "INTO EMP_ATT_TEMP(EMP_CD,ATT_DATE,ATT_TIME,IpAddress,ATT_FLAG) VALUES ('{0}','{1}','{2}','{3}','{4}')";

                        string INSERTALL = string.Empty;
                        // counterLimitation counts rows in the pending batch. Starvation counts
                        // consecutive timeouts while one batch is being sent. stopImport ends the
                        // whole run after a failure.
                        int counterLimitation = 0;
                        int Starvation = 0;
                        bool stopImport = false;

                        foreach (var item in this.AllAttendanceList)
                        {
                            // Pauses 50 ms per record, so a list of 1,000 records adds about 50
                            // seconds to the run before any database time.
                            Thread.Sleep(50);
                            // Maps the pair (VerifyMode, InOutMode) to ATT_FLAG: (1,0) and (0,1)
                            // give "I", (1,1) gives "O", and any other pair leaves an empty flag
                            // that is still inserted. Records from the hikvision paths are built
                            // with both values set to 1, so they always get "O".
                            int type = item.VerifyMode;
                            int wstype = item.InOutMode;
                            string attFlag = "";

                            if (type == 1 && wstype == 0)
                            {
                                attFlag = "I";
                            }
                            else if (type == 0 && wstype == 1)
                            {
                                attFlag = "I";
                            }
                            else if (type == 1 && wstype == 1)
                            {
                                attFlag = "O";
                            }

                            // Looks for a row already in the table with the same employee, date
                            // text, time text and flag. Only rows already written are matched, not
                            // clauses still waiting in the current batch.
                            string Checkdata = @"SELECT DISTINCT EMP_CD FROM EMP_ATT_TEMP WHERE EMP_CD= :empCd and ATT_DATE = :attDate and ATT_TIME= :attTime AND ATT_FLAG= :attFlag";
                            OracleCommand cmd = new OracleCommand(Checkdata, conn);
                            cmd.BindByName = true;
                            cmd.Parameters.Add("empCd", item.EnrollNumber.ToString());
                            // Date and time are compared as text in the yyyy-MM-dd and HH:mm:ss
                            // forms used when inserting, so a record written by an earlier run
                            // matches exactly.
                            cmd.Parameters.Add("attDate", item.SignInDateTime.ToString("yyyy-MM-dd"));
                            cmd.Parameters.Add("attTime", item.SignInDateTime.ToString("HH:mm:ss"));
                            cmd.Parameters.Add("attFlag", attFlag);
                            OracleDataAdapter da = new OracleDataAdapter(cmd);
                            System.Data.DataSet ds = new DataSet();
                            da.Fill(ds);


                            // An existing row means the record is skipped: nothing is queued and
                            // counterLimitation does not change.
                            if (ds.Tables[0].Rows.Count > 0)
                            {

                            }
                            else
                            {
                                INSERTALL += string.Format(bulkInsertCommandString, item.EnrollNumber, item.SignInDateTime.ToString("yyyy-MM-dd"),
                             item.SignInDateTime.ToString("HH:mm:ss"), item.IpAddress, attFlag);

                                counterLimitation++;


                            }
                            // This check runs after every record but fires only right after the
                            // 29th new row is queued, because the counter is reset to zero after
                            // each flush.
                            if (counterLimitation == 29 && INSERTALL != "")
                            {
                                string insertCommand = "INSERT ALL " + INSERTALL + " select * from dual";
                                bool imported = false;
                                // Retries the same batch until it succeeds or stopImport is set. A
                                // message containing "Timeout expired" is retried at once; six
                                // consecutive timeouts push Starvation past 5 and stop the run.
                                // Any other error is logged and stops the run on the first
                                // attempt.
                                while (!imported && !stopImport)
                                {
                                    try
                                    {
                                        using (OracleCommand command = new OracleCommand(insertCommand, conn))
                                        {
                                            command.ExecuteNonQuery();
                                        }


                                        // counter is the index of the current record, so counter +
                                        // 1 counts list entries processed so far, skipped
                                        // duplicates included, not rows inserted.
                                        WriteLog(string.Format("[{2}] {0} of {1} records imported...\r\n", counter + 1, this.AllAttendanceList.Count, DateTime.Now));
                                        // Reset after each success, so the allowance of timeouts
                                        // applies to each batch separately.
                                        Starvation = 0;
                                        imported = true;
                                    }
                                    catch (Exception ex)
                                    {

                                        if (ex.Message.Contains("Timeout expired"))
                                        {

                                            Starvation++;
                                            if (Starvation > 5)
                                            {
                                                stopImport = true;
                                            }

                                        }
                                        else
                                        {
                                            WriteLog(string.Format("[{1}] {0}\r\n", ex.Message.ToString(), DateTime.Now));
                                            stopImport = true;
                                        }
                                    }
                                }

                                if (stopImport)
                                {
                                    // Leaves the record loop. The remainder block below is skipped
                                    // as well, because it checks stopImport.
                                    break;
                                }

                                // Starts an empty batch for the records that follow.
                                counterLimitation = 0;
                                INSERTALL = string.Empty;

                            }

                            counter++;
                        }
                        Thread.Sleep(1000);
                        // Sends the last, partial batch of fewer than 29 rows in a single attempt,
                        // with no timeout retry.
                        if (INSERTALL != string.Empty && !stopImport)
                        {
                            try
                            {
                                INSERTALL = "INSERT ALL " + INSERTALL + " select * from dual";
                                using (OracleCommand command = new OracleCommand(INSERTALL, conn))
                                {
                                    command.ExecuteNonQuery();
                                }

                                // After the loop, counter equals the number of list entries
                                // processed.
                                WriteLog(string.Format("[{2}] {0} of {1} records imported...\r\n", counter, this.AllAttendanceList.Count, DateTime.Now));
                            }
                            catch (Exception ex)
                            {
                                WriteLog(string.Format("[{1}] {0}\r\n", ex.Message.ToString(), DateTime.Now));
                                stopImport = true;
                            }
                        }
                        Thread.Sleep(1000);
                        // A stopped import has logged its error and is not reported as complete.
                        if (counter > 0 && !stopImport)
                        {
                            WriteLog(string.Format("[{0}] Data import completed...\r\n", DateTime.Now));
                        }
                        else if (!stopImport)
                        {
                            WriteLog(string.Format("[{0}] No attendance records found to import...\r\n", DateTime.Now));
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLog(string.Format("[{1}] {0}\r\n", ex.Message.ToString(), DateTime.Now));
                    }
                }
                else
                {
                    WriteLog(string.Format("[{0}] No attendance records found to import\r\n", DateTime.Now));
                }
            }
            catch { }
            finally
            {
                // Runs on every path after a successful open, including when the outer catch
                // discards an exception.
                conn.Close();
            }

            return "";
        }

        /// <summary>
        /// Writes AllAttendanceList to TBLMAGICPLUSDATA with SQL Server statements. Each statement
        /// inserts a record only if no matching pending row (UPDATESTATUS 0) exists, so duplicates
        /// are filtered on the server one statement at a time. Statements go out 30 at a time: to
        /// the web service when IsOnline is "true", otherwise through SqlHelper with the
        /// connector's connection string.
        /// </summary>
        public void SQLServerImport()
        {
            WebService ws = new WebService();

            int counter = 0;
            try
            {
                Thread.Sleep(1000);

                // Each record becomes one IF NOT EXISTS ... INSERT statement ending in a
                // semicolon, with REORDID always 1 and UPDATESTATUS 0. SIGNINDATE is written as
                // MM/dd/yyyy text and SIGNINTIME as HH:mm:ss.
                string bulkInsertCommandString = "IF NOT EXISTS (SELECT DISTINCT REORDID FROM TBLMAGICPLUSDATA WHERE EMPLOYEEENROLLNUMBER={0} and COMMNUMBER={1} and COMMMODE={2} and SIGNINDATE = '{3}' and SIGNINTIME= '{4}' and UPDATESTATUS=0 ) " +
                    "INSERT INTO TBLMAGICPLUSDATA(REORDID,EMPLOYEEENROLLNUMBER,COMMNUMBER,COMMMODE,SIGNINDATE,SIGNINTIME,UPDATESTATUS,BranchID,IpAddress) VALUES (1,'{0}','{1}','{2}','{3}','{4}','0',{5},'{6}');";

                string INSERTALL = string.Empty;
                int counterLimitation = 0;
                int Starvation = 0;
                bool stopImport = false;

                // Sorts by the SignInDate text and then the SignInTime text, so the order follows
                // string comparison of those fields. Their format depends on which device path
                // built the record. The sorted list replaces AllAttendanceList.
                AllAttendanceList = AllAttendanceList.OrderBy(att => att.SignInDate).ThenBy(att => att.SignInTime).ToList();

                foreach (var item in this.AllAttendanceList)
                {
                    Thread.Sleep(50);
                    // Every record is queued before the counter check, unlike StartImport, where
                    // only records not found in the table are counted.
                    INSERTALL += string.Format(bulkInsertCommandString, item.EnrollNumber, item.VerifyMode, item.InOutMode, item.SignInDateTime.ToString("MM/dd/yyyy"),
                           item.SignInDateTime.ToString("HH:mm:ss"), item.BranchId, item.IpAddress);

                    // counterLimitation holds the count before this record, so the flush fires
                    // when it equals 29 with the 30th statement just queued. Trace: record 1 is
                    // queued while the counter is 0, which then rises to 1; record 30 is queued
                    // while it is 29, and the batch of 30 is sent.
                    if (counterLimitation == 29)
                    {
                        bool imported = false;
                        while (!imported && !stopImport)
                        {
                            try
                            {
                                // IsOnline is compared with the string "true"; any other value
                                // takes the direct database path.
                                if (_dbConnector.IsOnline == "true")
                                {
                                    string result;
                                    // Polls until CheckServerStatus returns "true", waiting 30
                                    // seconds between checks and logging each wait. The loop has
                                    // no upper limit on how long it waits.
                                    while (true)
                                    {
                                        result = ws.CheckServerStatus();
                                        if (result == "true")
                                        {
                                            // A false result becomes an exception whose message
                                            // lacks "Timeout expired". It is therefore logged and
                                            // stops the run instead of being retried.
                                            bool retVal = ws.ExecuteQuery("YOUR_SERVICE_KEY", this.DomainName, INSERTALL);
                                            if (!retVal)
                                                throw new Exception("The web service did not import the records.");
                                            break;
                                        }
                                        else
                                        {
                                            WriteLog(string.Format("[{2}] Server is busy, import will continue once server is free.\r\n", counter + 1, this.AllAttendanceList.Count, DateTime.Now));
                                            Thread.Sleep(30000);
                                        }
                                    }
                                }
                                else
                                {
                                    // The offline path runs the whole batch text in one call; its
                                    // return value is not used.
                                    SqlHelper.ExecuteScalar(_dbConnector.connectionstring, CommandType.Text, INSERTALL);
                                }


                                WriteLog(string.Format("[{2}] {0} of {1} records imported...\r\n", counter + 1, this.AllAttendanceList.Count, DateTime.Now));
                                Starvation = 0;
                                imported = true;
                            }
                            catch (Exception ex)
                            {
                                // Same retry rule as StartImport: up to six consecutive timeouts
                                // on one batch before the run stops, while any other error stops
                                // it at once.
                                if (ex.Message.Contains("Timeout expired"))
                                {

                                    Starvation++;
                                    if (Starvation > 5)
                                    {
                                        stopImport = true;
                                    }

                                }
                                else
                                {
                                    WriteLog(string.Format("[{1}] {0}\r\n", ex.Message.ToString(), DateTime.Now));
                                    stopImport = true;
                                }
                            }
                        }

                        if (stopImport)
                        {
                            break;
                        }

                        // Clears the batch so the next 30 statements start fresh.
                        counterLimitation = 0;
                        INSERTALL = string.Empty;
                    }
                    else
                    {
                        counterLimitation++;
                    }


                    counter++;
                }

                Thread.Sleep(1000);
                // Sends the remaining fewer than 30 statements once. In online mode this skips the
                // CheckServerStatus wait used for full batches.
                if (INSERTALL != string.Empty && !stopImport)
                {
                    try
                    {
                        if (_dbConnector.IsOnline == "true")
                        {
                            bool retVal = ws.ExecuteQuery("YOUR_SERVICE_KEY", this.DomainName, INSERTALL);
                            if (!retVal)
                                throw new Exception("The web service did not import the records.");
                        }
                        else
                            SqlHelper.ExecuteScalar(_dbConnector.connectionstring, CommandType.Text, INSERTALL);
                        WriteLog(string.Format("[{2}] {0} of {1} records imported...\r\n", counter, this.AllAttendanceList.Count, DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        WriteLog(string.Format("[{1}] {0}\r\n", ex.Message.ToString(), DateTime.Now));
                        stopImport = true;
                    }
                }
                Thread.Sleep(1000);
                // A stopped import has logged its error and is not reported as complete.
                if (counter > 0 && !stopImport)
                {
                    WriteLog(string.Format("[{0}] Data import completed...\r\n", DateTime.Now));
                }
                else if (!stopImport)
                {
                    WriteLog(string.Format("[{0}] No attendance records found to import...\r\n", DateTime.Now));
                }
            }
            catch (Exception ex)
            {
                // Errors outside the batch handling, such as while sorting or formatting, are
                // logged and end the method.
                WriteLog(string.Format("[{1}] {0}\r\n", ex.Message.ToString(), DateTime.Now));
            }
        }

        /// <summary>
        /// Writes AllAttendanceList to TBLMAGICPLUSDATA one record at a time. An EXISTS query looks
        /// for a matching pending row, and the insert runs only when none is found. A failure on
        /// one record is logged and the loop moves on to the next.
        /// </summary>
        private void PostgreImport()
        {
            string connstr = _dbConnector.connectionstring;
            int counter = 0;
            try
            {
                foreach (var item in this.AllAttendanceList)
                {
                    // Only the first five format arguments appear in this query. BranchId and
                    // IpAddress are passed but take no part in the match.
                    string isexitsCommandString = "SELECT EXISTS (SELECT DISTINCT REORDID FROM TBLMAGICPLUSDATA WHERE EMPLOYEEENROLLNUMBER={0} and COMMNUMBER={1} and COMMMODE={2} and SIGNINDATE = '{3}' and SIGNINTIME= '{4}' and UPDATESTATUS=0 ) ";

                    string bulkInsertCommandString = "INSERT INTO TBLMAGICPLUSDATA(EMPLOYEEENROLLNUMBER,COMMNUMBER,COMMMODE,SIGNINDATE,SIGNINTIME,UPDATESTATUS,BranchID,IpAddress) VALUES ('{0}','{1}','{2}','{3}','{4}',0,'{5}','{6}');";
                    string INSERTALL = string.Empty;
                    string isexitsCommand = string.Empty;
                    isexitsCommand = string.Format(isexitsCommandString, item.EnrollNumber, item.VerifyMode, item.InOutMode, item.SignInDateTime.ToString("MM/dd/yyyy"),
                            item.SignInDateTime.ToString("HH:mm:ss"), item.BranchId, item.IpAddress);

                    INSERTALL = string.Format(bulkInsertCommandString, item.EnrollNumber, item.VerifyMode, item.InOutMode, item.SignInDateTime.ToString("MM/dd/yyyy"),
                            item.SignInDateTime.ToString("HH:mm:ss"), item.BranchId, item.IpAddress);

                    try
                    {
                        // The first cell of the result is read as text and converted with
                        // Convert.ToBoolean, so it must come back as text that method accepts,
                        // such as True or False.
                        bool result = Convert.ToBoolean(Postgre.ExecuteNonQuery(connstr, isexitsCommand).Rows[0][0].ToString());
                        if (!result)
                        {
                            Postgre.ExecuteNonQuery(connstr, INSERTALL);
                        }
                        // counter grows for existing and newly inserted records alike, so this log
                        // counts records checked, not rows written.
                        WriteLog(string.Format("[{2}] {0} of {1} records imported...\r\n", counter + 1, this.AllAttendanceList.Count, DateTime.Now));
                        counter++;
                    }
                    catch (Exception ex)
                    {
                        WriteLog(string.Format("[{1}] {0}\r\n", ex.Message.ToString(), DateTime.Now));
                    }
                }
                Thread.Sleep(2000);
                // Written after the loop whatever happened to single records; any per-record
                // errors appear only in the earlier messages.
                WriteLog(string.Format("[{0}] All attendance records imported successfully...\r\n", DateTime.Now));
            }
            catch (Exception ex)
            {
                WriteLog(string.Format("[{1}] {0}\r\n", ex.Message.ToString(), DateTime.Now));
            }
        }

        /// <summary>
        /// Stores the message in the static Message field and returns it. Nothing else is written,
        /// so only the latest message is visible at any time.
        /// </summary>
        public static string WriteLog(string message)
        {
            AttendanceImporter.Message = message;
            return message;
        }

        /// <summary>
        /// Connection result for the device being read. ReadAttendance sets it during the connect
        /// attempts, checks it before reading, and checks it again in its finally block.
        /// </summary>
        public bool bconn = false;

        /// <summary>
        /// Visits each configured device in turn. It works out a start date from data already
        /// stored, connects with the library that matches the device type and reads the log. It
        /// then filters the records by date and appends them to AllAttendanceList. An exception
        /// outside the inner handlers ends the loop: devices already read stay in the list and the
        /// rest are not read.
        /// </summary>
        private List<Attendance> ReadAttendance()
        {
            int idwErrorCode = -1;
            List<Attendance> data = new List<Attendance>();
            int counter = 0;
            CZKEM axCZKEM1 = null;
            WebService ws = new WebService();
            try
            {
                for (int i = 0; i < IpAddress.Count; i++)
                {

                    // A fresh CZKEM object for each device. It is used only on the fallback path
                    // for device types not matched by name.
                    axCZKEM1 = new CZKEM();
                    System.Windows.Forms.Timer AlarmTimer = new System.Windows.Forms.Timer();
                    HikVision.Device dev = new HikVision.Device();
                    counter = 0;
                    int attempt = 0;
                    WriteLog(string.Format("[{1}] Connecting to device ({0}).....\r\n", IpAddress[i].IPAddress, DateTime.Now));
                    Thread.Sleep(20);
                    string err = string.Empty;
                    int nMachineNo = 1;
                    StringBuilder strIpAddress = new StringBuilder(IpAddress[i].IPAddress);
                    // An empty Port falls back to 4370. A non-numeric value throws and, through
                    // the outer catch, ends the device loop.
                    int nTCPPort = Convert.ToInt32(string.IsNullOrEmpty(IpAddress[i].Port) ? "4370" : IpAddress[i].Port);
                    // This value and the ones after it down to nLicense go unchanged to
                    // FK_ConnectNet for "Hysoon" devices. nTCPPort is used by every path.
                    int nTimeOut = 6000;
                    int nProtocolType = 0;
                    int nNetPassword = 0;
                    int nLicense = 1261;
                    // Stays empty when no start date is known. For the hikvision paths that means
                    // fetching from five days back, and afterwards no date filter is applied to
                    // the records read.
                    string MaxAttendaceDateTimeStr = "";
                    string query = "SELECT * FROM tblMagicPlusData WHERE IpAddress=:ipAddress";
                    // Latest stored SignInDate for this device, capped at tomorrow, with a fixed
                    // fallback date when the column is empty.
                    string Maxquery = @"SELECT DISTINCT isnull(Max(SignInDate),'01/01/2022') MaxAttendaceDateTime FROM tblmagicplusdata WHERE (IpAddress=:ipAddress) and SignInDate<='" + DateTime.Today.AddDays(1).ToString("MM/dd/yyyy") + "'";

                    // Oracle: the start date is the latest stored sign-in date minus two days, so
                    // the two most recent stored days are read again and left to the import's
                    // duplicate checks. A device with no stored rows gets no start date.
                    if (Provider == "Oracle")
                    {
                        // The connection string comes from the OracleDbContext entry in the
                        // application configuration, not from the connector fields that
                        // StartImport uses.
                        string OracleConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["OracleDbContext"].ConnectionString;
                        OracleConnection conn = new OracleConnection(OracleConnectionString);
                        conn.Open();

                        OracleCommand cmd = new OracleCommand(query, conn);
                        cmd.Parameters.Add("ipAddress", IpAddress[i].IPAddress);
                        OracleDataAdapter da = new OracleDataAdapter(cmd);
                        DataSet ds = new DataSet();
                        da.Fill(ds);

                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            cmd = new OracleCommand(Maxquery, conn);
                            cmd.Parameters.Add("ipAddress", IpAddress[i].IPAddress);
                            da = new OracleDataAdapter(cmd);
                            ds = new DataSet();
                            da.Fill(ds);
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // Parsed with the current culture, moved back two days and
                                // formatted as yyyy/MM/dd, the only form the later ParseExact
                                // calls accept.
                                var MaxAttendaceDateTime = Convert.ToDateTime(ds.Tables[0].Rows[0]["MaxAttendaceDateTime"].ToString());
                                MaxAttendaceDateTime = MaxAttendaceDateTime.AddDays(-2);
                                MaxAttendaceDateTimeStr = MaxAttendaceDateTime.ToString("yyyy/MM/dd");
                            }
                        }
                        else
                        {

                            MaxAttendaceDateTimeStr = "";
                        }
                    }
                    else if (Provider == "Postgre SQL")
                    {


                    }
                    else
                    {
                        // Other providers ask the web service for this device's latest date. The
                        // domain is taken from _dbConnector because the DomainName field is not
                        // yet assigned during construction.
                        MaxAttendaceDateTimeStr = ws.GetMaxAttendanceDateByDeviceIpNew(_dbConnector.DomainName, IpAddress[i].IPAddress);
                        if (string.IsNullOrEmpty(MaxAttendaceDateTimeStr))
                        {
                            // With no date from the service, the start is five days before today.
                            var MaxAttendaceDateTime = DateTime.Today;
                            MaxAttendaceDateTime = MaxAttendaceDateTime.AddDays(-5);
                            MaxAttendaceDateTimeStr = MaxAttendaceDateTime.ToString("yyyy/MM/dd");
                        }
                        else
                        {

                            // Only the text before the first space is kept, and it must be in
                            // yyyy/MM/dd form. Otherwise ParseExact throws and the remaining
                            // devices are not read.
                            DateTime dateParsed = DateTime.ParseExact(MaxAttendaceDateTimeStr.Split(' ')[0], "yyyy/MM/dd", null);
                            MaxAttendaceDateTimeStr = dateParsed.ToString("yyyy/MM/dd");
                        }
                        WriteLog(string.Format("[{1}] Import from date ({0}).....\r\n", MaxAttendaceDateTimeStr, DateTime.Now));
                    }

                // Allows at most two connect attempts, but the loop breaks after the first attempt
                // that does not throw, even if that attempt did not connect. A second attempt
                // happens only after an exception.
                while (attempt < 2)
                {

                    try
                    {
                        attempt++;
                        Thread.Sleep(15);
                        // Device type strings are matched as written: "Hysoon" case-sensitively,
                        // the hikvision types case-insensitively through ToLower, and every other
                        // value falls through to CZKEM.
                        if (IpAddress[i].DeviceType == "Hysoon")
                        {

                            // bconn is set to true only when the call returns 1; any other result
                            // leaves bconn as it was.
                            iRes = FK_ConnectNet(nMachineNo, strIpAddress, nTCPPort, nTimeOut, nProtocolType, nNetPassword, nLicense);
                            if (iRes == 1)
                            {
                                this.bconn = true;
                            }
                        }
                        else if (IpAddress[i].DeviceType.ToLower() == "hikvision")
                        {
                            // Fills the shared static device info and logs in through
                            // Security.Login; the Status of that login decides bconn.
                            struDeviceInfo = new HikVision.DeviceInfo();
                            struDeviceInfo.strUsername = IpAddress[i].DeviceUsername;
                            struDeviceInfo.strPassword = IpAddress[i].DevicePassword;
                            struDeviceInfo.strDeviceIP = IpAddress[i].IPAddress;
                            struDeviceInfo.strHttpPort = nTCPPort.ToString();
                            this.bconn = Security.Login(struDeviceInfo).Status;
                        }
                        else if (IpAddress[i].DeviceType.ToLower() == "hikvision att")
                        {
                            struDeviceInfo = new HikVision.DeviceInfo();
                            struDeviceInfo.strUsername = IpAddress[i].DeviceUsername;
                            struDeviceInfo.strPassword = IpAddress[i].DevicePassword;
                            struDeviceInfo.strDeviceIP = IpAddress[i].IPAddress;
                            struDeviceInfo.strHttpPort = nTCPPort.ToString();
                            // The "hikvision att" path fills struDeviceInfo the same way but logs
                            // in through Device.Login. GetEvent is built from struDeviceInfo
                            // later.
                            this.bconn = dev.Login(IpAddress[i].IPAddress, IpAddress[i].DeviceUsername, IpAddress[i].DevicePassword, nTCPPort.ToString()).Status;
                        }
                        else
                        {
                            try
                            {
                                // Errors thrown by Connect_Net count as not connected instead of
                                // reaching the retry catch, so they are not retried.
                                this.bconn = axCZKEM1.Connect_Net(IpAddress[i].IPAddress, nTCPPort);
                            }
                            catch
                            {
                                this.bconn = false;
                            }
                        }
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Reached only when an attempt throws: the device is marked as not
                        // connected and one more attempt is allowed.
                        this.bconn = false;
                        err = ex.Message;
                        WriteLog(string.Format("[{1}] Error : {0}\r\n", ex.Message.ToString(), DateTime.Now));

                    }

                }
                if (this.bconn)
                {
                    if (IpAddress[i].DeviceType.ToLower() == "hikvision" || IpAddress[i].DeviceType.ToLower() == "hikvision att")
                    {
                        // Marks the shared info as logged in before GetEvent is built from it.
                        struDeviceInfo.bIsLogin = true;
                    }

                    WriteLog(string.Format("[{1}] Connected to device ({0}).....\r\n", IpAddress[i].IPAddress, DateTime.Now));
                    int dwEnrollNumber = 0;
                    string NewdwEnrollNumber = string.Empty;
                    int dwVerifyMode = 0;
                    int dwInOutMode = 0;
                    int dwYear = 0;
                    int dwMonth = 0;
                    int dwDay = 0;
                    int dwHour = 0;
                    int dwMinute = 0;
                    int dwSecond = 0;
                    int dwWorkCode = 0;
                    string Emp_Time = string.Empty;
                    bool bresult = false;
                    int year = 0;
                    int month = 0;
                    WriteLog(string.Format("[{0}] Gathering data from device.....\r\n", DateTime.Now));
                    // data is reused across devices, so it is emptied before each connected device
                    // is read.
                    data.Clear();
                    if (IpAddress[i].DeviceType == "Hysoon")
                    {

                        // Passes read mark 0 and walks the whole loaded log; filtering by start
                        // date happens after the read.
                        int iRet2 = FK_LoadGeneralLogData(iRes, 0);
                        if (iRet2 == 1)
                        {
                            int nEnrollNumber = 0;
                            int nVerifyMode = 0;                            
                            int nInOutMode = 0;
                            DateTime pnDateTime = DateTime.Now.Date;
                            while (FK_GetGeneralLogData(iRes, ref nEnrollNumber, ref nVerifyMode, ref nInOutMode,out pnDateTime) == 1)
                            {
                                try
                                {
                                    Attendance attendance = new Attendance();
                                    // DeviceId is the one-based position in the IpAddress list,
                                    // not an id reported by the device.
                                    attendance.DeviceId = i + 1;
                                    attendance.EnrollNumber = nEnrollNumber;
                                    attendance.VerifyMode = nVerifyMode;
                                    attendance.InOutMode = nInOutMode;
                                    // SignInDate and SignInTime use the current culture's short
                                    // formats here, while the ZK paths build MM/dd/yyyy text.
                                    // SignInDateTime holds the full value either way.
                                    attendance.SignInDate = pnDateTime.ToShortDateString();
                                    attendance.SignInTime = pnDateTime.ToShortTimeString();
                                    attendance.SignInDateTime = pnDateTime;
                                    attendance.IpAddress = this.IpAddress[i].IPAddress;
                                    data.Add(attendance);
                                    ++counter;
                                }
                                catch (Exception)
                                {
                                }
                            }
                            // The handle is closed only inside the branch where the log load
                            // returned 1.
                            FK_DisConnect(iRes);
                        } 
                    }
                    else if (IpAddress[i].DeviceType.ToLower() == "hikvision")
                    {
                        
                        GetEvent events = new GetEvent(struDeviceInfo);
                        // The window runs from the start date, or from five days ago when none is
                        // known, up to midnight at the start of tomorrow.
                        DateTime fetchStartDateTime = string.IsNullOrEmpty(MaxAttendaceDateTimeStr) ? DateTime.Today.AddDays(-5) : DateTime.ParseExact(MaxAttendaceDateTimeStr, "yyyy/MM/dd", null);
                        DateTime fetchEndDateTime = DateTime.Today.AddDays(1);

                        List<HikVision.attendanceLog> att = new List<attendanceLog>();
                        // This local list hides the minor field. Each value is sent as a separate
                        // PullAttendance request over the same window, and all results are added
                        // to data.
                        List<uint> minor = new List<uint>() { 75, 49, 46, 43, 40, 38, 153 , 1, 2};
                        string error = string.Empty;
                        foreach(uint item in minor)
                        { 

                        AttendanceResponse response = events.PullAttendance(fetchStartDateTime, fetchEndDateTime,5,item );
          
                            if (response.Status && response.attendancelog != null)
                        {
                            
                            foreach (HikVision.attendanceLog attlog in response.attendancelog)
                            {
                                    // Entries whose UserId converts to zero or less are dropped. A
                                    // UserId that does not convert throws and ends the device loop
                                    // through the outer catch.
                                    if (Convert.ToInt32(attlog.UserId) > 0)
                                {
                                    Attendance attendance = new Attendance();
                                    attendance.DeviceId = i + 1;
                                    attendance.EnrollNumber = Convert.ToInt32(attlog.UserId);
                                    // These records carry no mode from the device, so both modes
                                    // are set to 1, which StartImport maps to flag "O".
                                    attendance.VerifyMode = 1;
                                    attendance.InOutMode = 1;
                                    attendance.SignInDate = Convert.ToDateTime(attlog.Time).ToShortDateString();
                                    attendance.SignInTime = Convert.ToDateTime(attlog.Time).ToShortTimeString();
                                    attendance.SignInDateTime = Convert.ToDateTime(attlog.Time);
                                    attendance.IpAddress = IpAddress[i].IPAddress;
                                    data.Add(attendance);
                                    counter++;
                                }

                            }
                        }
                        else
                        {
                                // A failed or empty response reads the SDK's last error code and
                                // logs it only when it is not zero.
                                error= CHCNetSDK.NET_DVR_GetLastError().ToString();
                            if (error != "0")
                                WriteLog(string.Format("[{0}] Error {1} on {2}\r\n", DateTime.Now, error, IpAddress[i].IPAddress));
                        }
                        }
                    }
                    else if (IpAddress[i].DeviceType.ToLower() == "hikvision att")
                    {

                        GetEvent events = new GetEvent(struDeviceInfo);
                        DateTime fetchStartDateTime = string.IsNullOrEmpty(MaxAttendaceDateTimeStr) ? DateTime.Today.AddDays(-5) : DateTime.ParseExact(MaxAttendaceDateTimeStr, "yyyy/MM/dd", null);
                        DateTime fetchEndDateTime = DateTime.Today.AddDays(1);

                        List<HikVision.attendanceLog> att = new List<attendanceLog>();

                        string error = string.Empty;
                        // Uses the minor field of event names, not the numeric list used by the
                        // "hikvision" path.
                        foreach (string item in minor)
                        {

                            AttendanceResponse response = events.GetLogs(fetchStartDateTime, fetchEndDateTime, 5, item, 0);

                            if (response.Status && response.attendancelog != null)
                            {

                                foreach (HikVision.attendanceLog attlog in response.attendancelog)
                                {
                                    if (Convert.ToInt32(attlog.UserId) > 0)
                                    {
                                        Attendance attendance = new Attendance();
                                        attendance.DeviceId = i + 1;
                                        attendance.EnrollNumber = Convert.ToInt32(attlog.UserId);
                                        attendance.VerifyMode = 1;
                                        attendance.InOutMode = 1;
                                        attendance.SignInDate = Convert.ToDateTime(attlog.Time).ToShortDateString();
                                        attendance.SignInTime = Convert.ToDateTime(attlog.Time).ToShortTimeString();
                                        attendance.SignInDateTime = Convert.ToDateTime(attlog.Time);
                                        attendance.IpAddress = IpAddress[i].IPAddress;
                                        data.Add(attendance);
                                        counter++;
                                    }

                                }
                            }
                            else
                            {
                                error = CHCNetSDK.NET_DVR_GetLastError().ToString();
                                if (error != "0")
                                    WriteLog(string.Format("[{0}] Error {1} on {2}\r\n", DateTime.Now, error, IpAddress[i].IPAddress));
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            // Loads the device's whole general log into CZKEM. A thrown error is
                            // treated as no data.
                            bresult = axCZKEM1.ReadAllGLogData(1);
                        }
                        catch
                        {
                            bresult = false;
                        }
                        if (bresult)
                        {
                            string tempdata = "";
                            // The two ZK device type strings differ in how records come back. Any
                            // other device type string that reaches this branch reads no records.
                            if (IpAddress[i].DeviceType == "ZKTeko-Black/White Display")
                            {
                                while (axCZKEM1.GetGeneralLogDataStr(1, ref dwEnrollNumber, ref dwVerifyMode, ref dwInOutMode, ref tempdata) == true)
                                {
                                    try
                                    {
                                        // tempdata holds a date and a time separated by a space.
                                        // The date part is reformatted to MM/dd/yyyy and the time
                                        // part is kept as given. A record that fails to parse is
                                        // logged and skipped without ending the read.
                                        string[] dateAndTime = tempdata.Split(' ');
                                        Attendance attendance = new Attendance();
                                        attendance.DeviceId = i + 1;
                                        attendance.EnrollNumber = dwEnrollNumber;
                                        attendance.VerifyMode = dwVerifyMode;
                                        attendance.InOutMode = dwInOutMode;
                                        attendance.SignInDate = Convert.ToDateTime(dateAndTime[0]).ToString("MM/dd/yyyy");
                                        attendance.SignInTime = dateAndTime[1];
                                        attendance.SignInDateTime = Convert.ToDateTime(attendance.SignInDate + " " + attendance.SignInTime);
                                        attendance.IpAddress = this.IpAddress[i].IPAddress;
                                        data.Add(attendance);
                                        ++counter;
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(string.Format("[{1}] Error: {0}\r\n", ex.Message, DateTime.Now));
                                    }
                                }
                                axCZKEM1.Disconnect();
                            }
                            else if (IpAddress[i].DeviceType == "ZKTeko-Color Display")
                            {
                                int vTimezone = 0;
                                // Returns the enroll number as a string and the timestamp as
                                // separate integers, one record per call, until the call returns
                                // false.
                                while (axCZKEM1.SSR_GetGeneralLogData(1, out NewdwEnrollNumber, out dwVerifyMode, out dwInOutMode, out dwYear, out dwMonth, out dwDay, out dwHour, out dwMinute, out dwSecond, ref vTimezone))
                                {
                                    try
                                    {
                                        Attendance attendance = new Attendance();
                                        attendance.DeviceId = i + 1;
                                        attendance.EnrollNumber = Convert.ToInt32(NewdwEnrollNumber);
                                        attendance.VerifyMode = dwVerifyMode;
                                        attendance.InOutMode = dwInOutMode;
                                        // Builds zero-padded text: hour 9 and minute 5 give
                                        // "09:05:00". The device's seconds are not used, so every
                                        // time ends in :00.
                                        attendance.SignInDate = (dwMonth < 10 ? "0" + dwMonth.ToString() : dwMonth.ToString()) + "/" + (dwDay < 10 ? "0" + dwDay.ToString() : dwDay.ToString()) + "/" + dwYear.ToString();
                                        attendance.SignInTime = (dwHour < 10 ? "0" + dwHour.ToString() : dwHour.ToString()) + ":" + (dwMinute < 10 ? "0" + dwMinute.ToString() : dwMinute.ToString()) + ":" + "00";
                                        // ParseExact with M/d/yyyy also accepts the zero-padded
                                        // text just built. The result passes through the culture's
                                        // short date string before Convert.ToDateTime.
                                        attendance.SignInDateTime = Convert.ToDateTime(DateTime.ParseExact(attendance.SignInDate, "M/d/yyyy", null).ToShortDateString() + " " + attendance.SignInTime);
                                        attendance.IpAddress = this.IpAddress[i].IPAddress;
                                        data.Add(attendance);
                                        ++counter;
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(string.Format("[{1}] Error: {0}\r\n", ex.InnerException != null ? ex.InnerException.Message : ex.Message, DateTime.Now));
                                    }
                                }
                                axCZKEM1.Disconnect();
                            }

                        }

                    }

                    Thread.Sleep(3000);

                    // With a start date, only records after midnight of that date and no later
                    // than midnight at the start of tomorrow are kept. Example: a stored maximum
                    // of day D gives start D-2, so a punch at 08:00 on D-2 is kept and one at
                    // 23:00 on D-3 is dropped. Without a start date, every record read is kept.
                    if (MaxAttendaceDateTimeStr != string.Empty)
                    {
                        DateTime maxdate = DateTime.ParseExact(MaxAttendaceDateTimeStr, "yyyy/MM/dd", null);
                        data = (from p in data
                                where p.SignInDateTime > maxdate && p.SignInDateTime <= DateTime.Today.AddDays(1)
                                select p).ToList<Attendance>();
                    }
                    // Appends this device's filtered records to the list the import methods read.
                    this.AllAttendanceList = AllAttendanceList.Concat(data).ToList();


                    // counter is the number of records read from the device before the date
                    // filter, so it can exceed the number added.
                    WriteLog(string.Format("[{0}] {1} records read from ({2})..\r\n", DateTime.Now, counter, this.IpAddress[i].IPAddress));
                    Thread.Sleep(1000);

                    Thread.Sleep(1000);
                }
                else
                {
                    // A device that did not connect is logged and skipped; the loop continues with
                    // the next device.
                    WriteLog(string.Format("[{1}] Could not connect to device({0}).\r\n", IpAddress[i].IPAddress, DateTime.Now, err));

                    Thread.Sleep(500);
                }
                }
            }
            catch (Exception exception)
            {
                WriteLog(string.Format("[{1}] {0}\r\n", exception.Message.ToString(), DateTime.Now));
            }
                finally
            {
                if (bconn)
                {
                    for (int i = 0; i < IpAddress.Count; i++)
                    {
                        if (IpAddress[i].DeviceType == "Hysoon")
                        {
                        }
                    }
                }
            }
            // Returns the list already stored in AllAttendanceList; the constructor assigns it
            // back to that same field.
            return AllAttendanceList;
        }

    }
}
