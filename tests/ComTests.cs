/*
 * Runs the COMRegister.exe and COMUnregister.exe programs under mono against a throwaway Windows
 * folder, then checks their output, the files left in that folder and the regsvr32 record. The
 * constructor builds the temp tree: the copied executables, plus 32-bit and 64-bit SDK folders
 * whose DLLs hold only their bitness as text. Run starts one program with windir and PATH
 * redirected. Registered reads back the record of registrations. Dispose deletes the whole tree,
 * so each test instance starts from an empty folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace dalveRa.Tests
{
    /// <summary>
    /// COMRegister.exe and COMUnregister.exe, started as frmMain starts them, from a copy of the
    /// program folder, with the cmd.exe stand-in on PATH and windir pointing at a folder of the
    /// test's own.
    /// </summary>
    public class ComTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps parallel or repeated runs from sharing a folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "comtest-" + Guid.NewGuid().ToString("N"));
        private readonly string windir;

        public ComTests()
        {
            // System32 and SysWOW64 must exist beforehand, because the programs copy into them.
            windir = Path.Combine(root, "Windows");
            Directory.CreateDirectory(Path.Combine(windir, "System32"));
            Directory.CreateDirectory(Path.Combine(windir, "SysWOW64"));
            foreach (var exe in new[] { "COMRegister.exe", "COMUnregister.exe" })
            {
                // The programs run from root, so they find the Protocol folders created below
                // beside themselves.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe), Path.Combine(root, exe));
            }
            foreach (var bits in new[] { "32", "64" })
            {
                var sdk = Path.Combine(root, "Protocol", bits, "sdk");
                Directory.CreateDirectory(sdk);
                // Each DLL's text is its bitness, so after registration a test can tell which copy
                // landed where.
                File.WriteAllText(Path.Combine(sdk, "zkemkeeper.dll"), bits);
                File.WriteAllText(Path.Combine(sdk, "tcpcomm.dll"), bits);
            }
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string Run(string exe)
        {
            var info = new ProcessStartInfo("mono", Path.Combine(root, exe))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = root
            };
            info.EnvironmentVariables["windir"] = windir;
            info.EnvironmentVariables["PATH"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
            using (var process = Process.Start(info))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private string[] Registered()
        {
            var record = Path.Combine(windir, "regsvr32.txt");
            // A missing record file counts as nothing registered.
            return File.Exists(record) ? File.ReadAllLines(record) : new string[0];
        }

        [Fact]
        public void RegisterCopiesTheSdkAndRegistersZkemkeeperThenUnregisterUndoesIt()
        {
            var output = Run("COMRegister.exe");

            Assert.Contains("Registered zkemkeeper in System32", output);
            Assert.Contains("Registered zkemkeeper in SysWow64", output);
            // The 64-bit files are expected in System32 and the 32-bit ones in SysWOW64.
            Assert.Equal("64", File.ReadAllText(Path.Combine(windir, "System32", "tcpcomm.dll")));
            Assert.Equal("32", File.ReadAllText(Path.Combine(windir, "SysWOW64", "zkemkeeper.dll")));
            Assert.Contains(Path.Combine(windir, "System32", "zkemkeeper.dll"), Registered());
            Assert.Contains(Path.Combine(windir, "SysWOW64", "zkemkeeper.dll"), Registered());

            // usbcomm.dll is one of the names the unregister step deletes, while other.dll is not,
            // so the test checks that only listed files are removed.
            File.WriteAllText(Path.Combine(windir, "System32", "usbcomm.dll"), "listed");
            File.WriteAllText(Path.Combine(windir, "System32", "other.dll"), "not listed");
            output = Run("COMUnregister.exe");

            Assert.Contains("Unregistered zkemkeeper in System32", output);
            Assert.Contains("Unregistered zkemkeeper in SysWow64", output);
            Assert.Empty(Registered());
            Assert.Equal(new[] { Path.Combine(windir, "System32", "other.dll") }, Directory.GetFiles(Path.Combine(windir, "System32")));
            Assert.Empty(Directory.GetFiles(Path.Combine(windir, "SysWOW64")));
        }
    }
}
