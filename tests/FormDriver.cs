using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using dalveRa.Core;

namespace dalveRa.Tests
{
    /// <summary>
    /// Drives the program's windows as a user would: pumps the message loop, answers the message
    /// boxes that a step opens, and reaches the windows' own handlers and controls.
    /// </summary>
    public static class FormDriver
    {
        /// <summary>
        /// The test thread keeps no WinForms synchronization context (as dalveRa.exe installs
        /// none): Mono's web request code posts some of its continuations to it, and a thread that
        /// waits for a web answer (frmMain's web service calls, the Hikvision client's requests)
        /// would then wait until the call times out.
        /// </summary>
        public static void NoSynchronizationContext()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
        }

        /// <summary>
        /// The program's files left by other tests are moved into the test's own folder.
        /// </summary>
        public static void KeepAside(string[] files, string dir)
        {
            Directory.CreateDirectory(dir);
            foreach (var file in files.Where(File.Exists))
            {
                File.Move(file, Path.Combine(dir, Path.GetFileName(file) + ".kept"));
            }
        }

        /// <summary>
        /// The test's own program files go; those kept aside are put back.
        /// </summary>
        public static void PutBack(string[] files, string dir)
        {
            foreach (var file in files)
            {
                File.Delete(file);
                var kept = Path.Combine(dir, Path.GetFileName(file) + ".kept");
                if (File.Exists(kept))
                {
                    File.Move(kept, file);
                }
            }
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes the online setup file with ReadWriteSetupOnline as frmMain does, every device in
        /// branch 0.
        /// </summary>
        public static void SaveOnlineSetup(string file, string domain, string interval, string importRecords, params DeviceIpAddress[] devices)
        {
            var setup = new ReadWriteSetupOnline(file);
            setup.dbConnector.Interval = interval;
            setup.dbConnector.DomainName = domain;
            setup.dbConnector.IsOnline = "online";
            setup.dbConnector.DatabaseProvider = "SQL Server";
            setup.dbConnector.ImportRecords = importRecords;
            foreach (var device in devices)
            {
                setup.dbConnector.IpAddress.Add(device);
                setup.dbConnector.DeviceType.Add(device.DeviceType);
                setup.dbConnector.DevicePort.Add(device.Port);
                setup.dbConnector.BranchId.Add("0");
                setup.dbConnector.BranchName.Add(device.Location);
            }
            setup.WriteSetupToXML_Online(file);
        }

        public static void Pump(int milliseconds)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            while (DateTime.Now < end);
        }

        public static bool WaitUntil(Func<bool> condition, int seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Runs the action while a timer answers every message box it opens; returns their texts.
        /// </summary>
        public static List<string> Answering(Action action)
        {
            var texts = new List<string>();
            var textField = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
                    {
                        texts.Add((string)textField.GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                action();
                Pump(100);
            }
            return texts;
        }

        public static FieldInfo FindField(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    return field;
                }
            }
            throw new MissingFieldException(name);
        }

        public static T Get<T>(object target, string name)
        {
            return (T)FindField(target.GetType(), name).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info.Invoke(target, args);
                }
            }
            throw new MissingMethodException(method);
        }

        public static void Click(object target, string handler)
        {
            Call(target, handler, null, EventArgs.Empty);
        }

        public static void SetText(object target, string textBox, string text)
        {
            Get<Control>(target, textBox).Text = text;
        }

        /// <summary>
        /// frmMain's timers are no components of the window: they are disposed with it here, or a
        /// disposed window's scheduled import would open during a later test.
        /// </summary>
        public static void DisposeAll(IEnumerable<Form> forms)
        {
            foreach (var form in forms)
            {
                foreach (var timer in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(Timer)))
                {
                    ((Timer)timer.GetValue(form)).Dispose();
                }
                form.Dispose();
            }
        }
    }
}
