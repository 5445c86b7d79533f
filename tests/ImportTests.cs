/*
 * Runs Import.exe's frmImport inside the test process against a local web service and devices
 * listening on local ports, then checks its log, the rows the service holds, and how the window
 * minimises and restores. Each test starts its servers first. WithSetup then writes the online
 * setup file beside the executable, shows the form, hands it to the test's check and, in a finally
 * block, disposes the form's static timer and restores any earlier setup file. Every wait goes
 * through PumpUntil, which keeps the message loop turning so that timers on the test thread can
 * run. The window-state checks need openbox on the X display and call Xlib directly to minimise
 * the form the way its title bar would.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using dalveRa.Core;
using Import;
using Xunit;

namespace dalveRa.Tests
{
    /// <summary>
    /// Import.exe's frmImport, driven in-process as Program.Main starts it, with a setup file that
    /// dalveRa.Core's writer wrote beside it (Application.StartupPath).
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// Static is included so that the same flags reach frmImport's static timer field as well
        /// as its private instance methods.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// The file name is used exactly as written; WithSetup writes this path beside the running
        /// executable and deletes it afterwards.
        /// </summary>
        private static readonly string SetupFile = Path.Combine(Application.StartupPath, "DataImortOnlineSetup.xml");

        /// <summary>
        /// The service starts with one punch row for the domain, and the first import must leave
        /// five rows; running Loop a second time must leave the count at five.
        /// </summary>
        [Fact]
        public void ImportsOnlyNewPunchesInGroupsAndTheTrayIconTogglesTheWindow()
        {
            int zkPort = StandIns.FreePort();
            using (var service = StandIns.StartWebService("domain|acme|SQLSRV01|acme_db|sa|pw|Online|Acme Ltd\n" +
                "punch|acme|1|1001|1|0|12/01/2026|08:00:00|0|0|127.0.0.1\n"))
            using (StandIns.StartDevice(StandIns.Zk, zkPort, "serial=ZK1\n" +
                StandIns.Punch(1001, new DateTime(2026, 11, 30, 17, 0, 0), 1, 1) +
                StandIns.Punch(1001, new DateTime(2026, 12, 1, 8, 0, 0), 1, 0) +
                StandIns.Punch(1001, new DateTime(2026, 12, 1, 17, 5, 0), 1, 1) +
                StandIns.Punch(1002, new DateTime(2026, 12, 2, 8, 10, 0), 1, 0)))
            {
                int hysoonPort = StandIns.FreePort();
                using (StandIns.StartDevice(StandIns.Hysoon, hysoonPort, "serial=HY1\n" +
                    StandIns.Punch(2001, new DateTime(2026, 12, 1, 16, 30, 15), 1, 1) +
                    StandIns.Punch(2002, new DateTime(2026, 12, 2, 9, 0, 0), 1, 0)))
                {
                    // Started before the form because the tray and minimise checks below need a
                    // window manager on the display.
                    var windowManager = StartWindowManager();
                    try
                    {
                        // The third device's port gets no listener, so its connection failure must
                        // appear in the log alongside the imports from the two readable devices.
                        WithSetup("acme", "1 day", "2", form =>
                        {
                            var log = form.Controls["txtLog"];
                            Assert.True(PumpUntil(() => log.Text.Contains("Data import completed")), log.Text);
                            Assert.True(log.Text.Contains("Could not connect to device(127.0.0.1)") && log.Text.Contains("2 of 4 records imported") &&
                                log.Text.Contains("4 of 4 records imported"), log.Text);
                            Assert.Equal(5, service.AttendanceRows("acme"));

                            var loop = typeof(frmImport).GetMethod("Loop", Private);
                            // Loop is run on a pool thread with a null argument, so the test
                            // thread stays free to pump messages until the task completes.
                            var tick = Task.Run(() => loop.Invoke(form, new object[] { null }));
                            Assert.True(PumpUntil(() => tick.IsCompleted), log.Text);
                            // The repeat run must log a second start line, but it may not add a
                            // second "Starting data import" line or any row.
                            Assert.Equal(2, Count(log.Text, "Data Import started"));
                            Assert.Equal(1, Count(log.Text, "Starting data import"));
                            Assert.Equal(5, service.AttendanceRows("acme"));

                            // Started minimised and out of the taskbar; the tray icon restores the window and
                            // minimises it again, and after a minimise from the window manager (the title bar's
                            // button) it restores it once more.
                            Assert.True(PumpUntil(() => form.WindowState == FormWindowState.Minimized, 5), "started minimised");
                            // ShowInTaskbar is checked again at the end, so restoring through the
                            // tray must not bring the window back into the taskbar.
                            Assert.False(form.ShowInTaskbar);
                            var trayClick = typeof(frmImport).GetMethod("notifyIcon1_MouseClick", Private);
                            // Calls the private tray handler directly, with a null sender and a
                            // single left click at 0,0.
                            Action click = () => trayClick.Invoke(form, new object[] { null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                            click();
                            Assert.True(PumpUntil(() => form.WindowState == FormWindowState.Normal), "restored");
                            click();
                            Assert.True(PumpUntil(() => form.WindowState == FormWindowState.Minimized), "minimised again");
                            click();
                            Assert.True(PumpUntil(() => form.WindowState == FormWindowState.Normal), "restored again");
                            // This minimise goes through the window manager rather than through
                            // the form, so the tray click that follows must restore a window that
                            // Mono only learned was minimised from the X server.
                            IconifyFromWindowManager(form);
                            Assert.True(PumpUntil(() => form.WindowState == FormWindowState.Minimized), "minimised by the window manager");
                            click();
                            Assert.True(PumpUntil(() => form.WindowState == FormWindowState.Normal), "restored after the window manager's minimise");
                            Assert.False(form.ShowInTaskbar);
                        },
                        new DeviceIpAddress { IPAddress = "127.0.0.1", DeviceType = "ZKTeko-Color Display", Port = zkPort.ToString(), Location = "Head Office" },
                        new DeviceIpAddress { IPAddress = "127.0.0.1", DeviceType = "Hysoon", Port = hysoonPort.ToString(), Location = "Head Office" },
                        new DeviceIpAddress { IPAddress = "127.0.0.1", DeviceType = "ZKTeko-Black/White Display", Port = StandIns.FreePort().ToString(), Location = "Head Office" });
                    }
                    finally
                    {
                        // Killed and waited for in finally, so openbox does not outlive the test
                        // even when an assertion fails.
                        windowManager.Kill();
                        windowManager.WaitForExit();
                    }
                }
            }
        }

        /// <summary>
        /// The setup names the domain nosuch while the service is given only acme, so the upload is
        /// refused and the completion line must not appear.
        /// </summary>
        [Fact]
        public void AnImportThatTheWebServiceRefusesIsLoggedAsAnError()
        {
            int zkPort = StandIns.FreePort();
            using (StandIns.StartWebService("domain|acme|SQLSRV01|acme_db|sa|pw|Online|Acme Ltd\n"))
            using (StandIns.StartDevice(StandIns.Zk, zkPort, StandIns.Punch(1001, new DateTime(2026, 12, 1, 8, 0, 0), 1, 0)))
            {
                WithSetup("nosuch", "1 day", "500", form =>
                {
                    var log = form.Controls["txtLog"];
                    Assert.True(PumpUntil(() => log.Text.Contains("The web service did not import the records.")), log.Text);
                    Assert.DoesNotContain("Data import completed", log.Text);
                },
                new DeviceIpAddress { IPAddress = "127.0.0.1", DeviceType = "ZKTeko-Color Display", Port = zkPort.ToString(), Location = "Head Office" });
            }
        }

        [Fact]
        public void ASetupWithoutDomainShowsNoCompanySetupFound()
        {
            // The closer is started before WithSetup and runs across the whole of it, because the
            // message may open while frmImport is being built or shown, before check gets control.
            // The check only pumps until a text has been caught.
            var texts = new List<string>();
            // Mono's MessageBox shows a private nested MessageBoxForm whose text is kept in the
            // private msgbox_text field. That field is read through reflection before each box is
            // closed.
            var textField = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", Private);
            using (var closer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                closer.Tick += (sender, e) =>
                {
                    // ToList copies the matches first, because closing a box changes
                    // Application.OpenForms while it is being walked.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
                    {
                        texts.Add((string)textField.GetValue(box));
                        box.Close();
                    }
                };
                closer.Start();
                WithSetup("", "1 day", "500", form => PumpUntil(() => texts.Count > 0));
            }
            // Exactly one message is expected. The result of PumpUntil is not checked, and this
            // comparison fails on zero texts as well as on several.
            Assert.Equal(new[] { "No Company setup found.Please setup the company details....." }, texts);
        }

        /// <summary>
        /// Writes the setup file with ReadWriteSetupOnline as frmMain does, shows frmImport as
        /// Program.Main does, runs the check, then stops its timer and puts back any earlier file.
        /// </summary>
        private static void WithSetup(string domain, string interval, string importRecords, Action<frmImport> check, params DeviceIpAddress[] devices)
        {
            // Null records that no setup file existed, so the finally block only deletes the
            // test's file; otherwise the earlier text is written back.
            string saved = File.Exists(SetupFile) ? File.ReadAllText(SetupFile) : null;
            File.Delete(SetupFile);
            foreach (var device in devices)
            {
                // The credentials are blanked on the caller's objects themselves before writing,
                // so every device in the file carries an empty user name and password.
                device.DeviceUsername = device.DevicePassword = "";
            }
            FormDriver.SaveOnlineSetup(SetupFile, domain, interval, importRecords, devices);
            try
            {
                // The using block disposes the form after check returns or throws, before the
                // finally block stops the timer.
                using (var form = new frmImport { Tag = "" })
                {
                    form.Show();
                    check(form);
                }
            }
            finally
            {
                // The timer sits in a static field of frmImport, so it is read with a null target.
                // Disposing it keeps its callback from running after the form is gone; a null
                // value means no timer was started.
                var timer = (System.Threading.Timer)typeof(frmImport).GetField("timer", Private).GetValue(null);
                if (timer != null)
                {
                    timer.Dispose();
                }
                File.Delete(SetupFile);
                if (saved != null)
                {
                    File.WriteAllText(SetupFile, saved);
                }
            }
        }

        /// <summary>
        /// Minimising needs a window manager on the test display: Mono asks it to iconify the window.
        /// </summary>
        private static Process StartWindowManager()
        {
            // The Guid formatted as 32 hex digits gives each run a marker name of its own.
            string ready = Path.Combine(Path.GetTempPath(), "openbox-" + Guid.NewGuid().ToString("N"));
            // openbox runs the --startup command once it has started, so the marker file appearing
            // signals that the window manager is ready. The output is redirected to keep openbox's
            // messages out of the test output.
            var process = Process.Start(new ProcessStartInfo("openbox", "--startup \"touch " + ready + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // PumpUntil also returns true if openbox exits early. Only the 60-second timeout leads
            // to the kill, and either way the assertion below fails when no marker exists.
            if (!PumpUntil(() => File.Exists(ready) || process.HasExited))
            {
                process.Kill();
            }
            Assert.True(File.Exists(ready), "openbox did not start");
            File.Delete(ready);
            return process;
        }

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11")]
        private static extern int XDefaultScreen(IntPtr display);

        [DllImport("libX11")]
        private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

        [DllImport("libX11")]
        private static extern int XFree(IntPtr data);

        [DllImport("libX11")]
        private static extern int XIconifyWindow(IntPtr display, IntPtr window, int screen);

        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// Asks the window manager, over a connection of its own, to minimise the form's top-level
        /// window, as the title bar's minimise button does: Mono learns of it only from the window
        /// manager. Mono's form handle is the client window inside that top-level window.
        /// </summary>
        private static void IconifyFromWindowManager(Form form)
        {
            // A null name makes Xlib open the display given by the DISPLAY environment variable,
            // on a connection separate from Mono's own.
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            Assert.NotEqual(IntPtr.Zero, display);
            try
            {
                IntPtr root, parent, children;
                int count;
                // XQueryTree returns zero on failure. Only the parent is needed here, and the
                // child list that Xlib allocated is freed at once.
                Assert.NotEqual(0, XQueryTree(display, form.Handle, out root, out parent, out children, out count));
                if (children != IntPtr.Zero)
                {
                    XFree(children);
                }
                // XIconifyWindow sends the iconify request for that parent window on the default
                // screen, and returns zero if the request could not be sent.
                Assert.NotEqual(0, XIconifyWindow(display, parent, XDefaultScreen(display)));
            }
            finally
            {
                // The display connection is closed in finally, including when an assertion throws.
                XCloseDisplay(display);
            }
        }

        /// <summary>
        /// The condition is checked before the deadline, so a condition that is already true
        /// returns at once. DoEvents lets timers such as the message-box closer run on this thread
        /// between 20 ms sleeps. The default wait is 60 seconds.
        /// </summary>
        private static bool PumpUntil(Func<bool> condition, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Counts occurrences by splitting the text. For "xAyAz" and "A" the split gives three
        /// pieces, so 2 is returned; a text without the part gives one piece and 0.
        /// </summary>
        private static int Count(string text, string part)
        {
            return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
        }
    }
}
