/*
 * Runs as an installer custom action. Install writes the license and company entries into the
 * installed dalveRa.exe configuration and registers a COM library through regsvr32. Commit grants
 * the local Users group modify rights on the directory derived from the install target. Uninstall
 * unregisters the library and deletes a fixed list of DLLs from the system folder. The target path
 * passes from Install to Commit through the saved-state dictionary under the key TargetDir.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

namespace dalveRa.Common
{
    [RunInstaller(true)]
    public partial class dalveRaInstaller : Installer
    {
        public dalveRaInstaller()
        {
            InitializeComponent();
        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);

            // Both values come from the setup's custom action parameters and are null when absent.
            // A null target makes Path.Combine throw inside RegisterSettings.
            string target = Context.Parameters["target"];
            stateSaver.Add("TargetDir", target); // Setting this to be accessible in uninstall event
            string companyName = Context.Parameters["company"];


            RegisterSettings(target, new Action<AppSettingsSection>(settings =>
            {
                // Both keys must already exist in the shipped configuration file, because the
                // indexer returns null for a missing key and this assignment would then throw.
                settings.Settings["LICENSE"].Value = string.Empty;
                settings.Settings["COMPANY_NAME"].Value = companyName;
            }));

            RegisterCOMLibraries();
        }
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
            UnRegisterCOMLibraries();
        }

        public override void Commit(System.Collections.IDictionary savedState)     // Commit executes after the setup.exe file is moved to the installed folder
        {
            base.Commit(savedState);

            // GetDirectoryName drops the last path segment. A target of C:\Apps\dalveRa\ yields
            // C:\Apps\dalveRa, while C:\Apps\dalveRa without the trailing backslash yields
            // C:\Apps.
            var parentDir = Path.GetDirectoryName(savedState["TargetDir"].ToString());
            SetFullPermissionToInstalledLocation(parentDir);
        }

        private void RegisterCOMLibraries()
        { 
            try
            {
                var arg = $"/c {"regsvr32 zkemkeeper.dll"}";

                // The runas verb requests elevation, and declining the prompt surfaces as the
                // Win32Exception caught below. WaitForExit keeps the installer blocked until
                // regsvr32 finishes.
                ProcessStartInfo info = new ProcessStartInfo("cmd.exe", arg)
                {
                    Verb = "runas"
                };

                using (Process p = Process.Start(info))
                {
                    p.WaitForExit();
                }
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                MessageBox.Show($"Couldn't register some libraries. Please register them manually. {e.Message}");
            }
        }

        private void UnRegisterCOMLibraries()
        {
            try
            {
                var arg = $"/c {"regsvr32 zkemkeeper.dll -u"}";

                ProcessStartInfo info = new ProcessStartInfo("cmd.exe", arg)
                {
                    Verb = "runas"
                };

                using (Process p = Process.Start(info))
                {
                    p.WaitForExit();
                }

                // Runs only when the unregister process started, since a Win32Exception skips it.
                // An IOException or UnauthorizedAccessException from a delete is not caught here.
                CleanUp();
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                MessageBox.Show($"Couldn't unregister some libraries. Please unregister them manually. {e.Message}");
            }
        }

        private void CleanUp()
        {
            var libFiles = new string[]
            {
                "commpro.dll",
                "comms.dll",
                "rscagent.dll",
                "rscomm.dll",
                "tcpcomm.dll",
                "usbcomm.dll",
                "zkemkeeper.dll",
                "zkemsdk.dll"

            };

            var sysDir = Environment.GetFolderPath(Environment.SpecialFolder.System);

            // Each name is joined to the system directory and deleted only if present, so files
            // that are already missing are skipped.
            foreach (var lib in libFiles)
            {
                var target = $@"{sysDir}\{lib}";
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
            }
        }

        private void RegisterSettings(string exeDirectory, Action<AppSettingsSection> callback)
        {
            var fileName = Path.Combine(exeDirectory, "dalveRa.exe");

            // Opening by executable path loads that program's .config file rather than the
            // installer's own, and Modified mode then writes back only what the callback changed.
            var config = ConfigurationManager.OpenExeConfiguration(fileName);
            callback(config.AppSettings);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
        }

        private void SetFullPermissionToInstalledLocation(string dir)
        {
            DirectorySecurity dirSecurity = Directory.GetAccessControl(dir);
            // The local users may change the program's files (settings, setup files, database)
            // but not its permissions or owner.
            var rule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.Modify,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow
                );

            // ContainerInherit with ObjectInherit carries the rule down to every subfolder and
            // file. The rule is merged into the existing ACL and takes effect only once
            // SetAccessControl writes it back.
            dirSecurity.AddAccessRule(rule);
            Directory.SetAccessControl(dir, dirSecurity);
        }
    }
}
