/*
 * Runs one attendance import on a background thread while a 100 ms UI timer copies
 * AttendanceImporter's shared static Message into the log box. The worker uses the online setup
 * when it names a domain and the offline setup otherwise. An exception from either setup or the
 * import goes to AttendanceImporter.WriteLog rather than to a dialog. The timer is the only code
 * here that notices the worker has ended, so the timer clears the auto-import flag and closes the
 * form.
 */
using dalveRa.Controls;
using dalveRa.Core;
using System;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace dalveRa
{
    /// <summary>
    /// The scheduled import, opened by frmMain's autoAttendanceImport timer. It imports from the
    /// saved setup the way frmMain.AttendanceThread does, shows AttendanceImporter's progress, and
    /// when the import ends clears LoginHelper.IsAutoImportStarted and closes, so the next tick
    /// can open it again.
    /// </summary>
    public class frmAutoImport : FrmBase
    {
        private RichTextBox rtbLog;
        private Label label1;
        private Timer pollTimer;
        private Thread importThread;
        /// <summary>
        /// The last status appended to the log. It starts empty, so the first non-empty status is
        /// always written.
        /// </summary>
        private string oldMessage = "";
        private System.ComponentModel.IContainer components = null;

        public frmAutoImport()
        {
            InitializeComponent();
        }

        private void frmAutoImport_Load(object sender, EventArgs e)
        {
            // Cleared before the worker starts, so a status left over from an earlier import is
            // not shown as this run's first line.
            AttendanceImporter.Message = "";
            importThread = new Thread(ImportAttendance);
            // As a background thread, the worker does not keep the process alive if the
            // application exits during an import.
            importThread.IsBackground = true;
            importThread.Start();
            pollTimer.Start();
        }

        private void ImportAttendance()
        {
            try
            {
                // The setup files are read again, so the import uses what is saved now.
                var onlineSetup = new ReadWriteSetupOnline($"{Application.StartupPath}\\DataImortOnlineSetup.xml");
                var offlineSetup = new ReadWriteSetup($"{Application.StartupPath}\\DataImportSetup.xml");
                AttendanceImporter.ImportRecords = onlineSetup.dbConnector.ImportRecords;

                AttendanceImporter ai;
                if (!string.IsNullOrEmpty(onlineSetup.dbConnector.DomainName))
                {
                    ai = new AttendanceImporter(onlineSetup.dbConnector);
                }
                else
                {
                    ai = new AttendanceImporter(offlineSetup.dbConnector);
                }
                // When no attendance is loaded, the worker returns at once and the next tick
                // closes the form.
                if (ai.AllAttendanceList.Count > 0)
                {
                    ai.StartImport();
                }
            }
            catch (Exception ex)
            {
                AttendanceImporter.WriteLog(string.Format("[{1}] {0}\r\n", ex.Message, DateTime.Now));
            }
        }

        private void pollTimer_Tick(object sender, EventArgs e)
        {
            var status = AttendanceImporter.Message;
            // The same status is polled many times; it is written once.
            if (status.Length > 0 && status != oldMessage)
            {
                oldMessage = status;
                rtbLog.AppendText(status);
            }

            // This runs after the status check on the same tick, so the import's last status is
            // appended before the form closes.
            if (!importThread.IsAlive)
            {
                pollTimer.Stop();
                LoginHelper.IsAutoImportStarted = false;
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            label1 = new Label();
            rtbLog = new RichTextBox();
            pollTimer = new Timer(components);
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(280, 18);
            label1.TabIndex = 0;
            label1.Text = "Scheduled import of attendance is running.";
            // 
            // rtbLog
            // 
            rtbLog.Location = new System.Drawing.Point(12, 34);
            rtbLog.Name = "rtbLog";
            rtbLog.ReadOnly = true;
            rtbLog.Size = new System.Drawing.Size(470, 220);
            rtbLog.TabIndex = 1;
            rtbLog.Text = "";
            // 
            // pollTimer
            // 
            pollTimer.Interval = 100;
            pollTimer.Tick += new EventHandler(pollTimer_Tick);
            // 
            // frmAutoImport
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(494, 266);
            ControlBox = false;
            Controls.Add(rtbLog);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmAutoImport";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Automatic Attendance Import";
            Load += new EventHandler(frmAutoImport_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
