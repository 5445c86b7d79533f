/*
 * Copies the SDK files for each bitness from folders under the program's base directory into the
 * Windows system folders, then registers zkemkeeper.dll there by running regsvr32 through cmd.exe.
 * Main starts one thread for the 64-bit copy into System32 and one for the 32-bit copy into
 * SysWOW64. The two threads run side by side and share only the path fields, which they read but
 * never change. Main prints its last message without waiting for either thread, so that message
 * can appear before any file is copied.
 */
using System; 
using System.Diagnostics; 
using System.IO;

namespace COMRegister
{
    class Program
    {
        /// <summary>
        /// BaseDirectory ends with a directory separator, so appending dll32 or dll64 gives a full
        /// path such as "...\Protocol\32\sdk\".
        /// </summary>
        private static string installationDirectory=AppDomain.CurrentDomain.BaseDirectory;
        private static string dll32="Protocol\\32\\sdk\\";
        private static string dll64="Protocol\\64\\sdk\\";
        /// <summary>
        /// Both system paths end with a backslash because Copy appends bare file names to them.
        /// </summary>
        private static string sysWow = Environment.GetEnvironmentVariable("windir") + @"\SysWOW64\";
        private static string system32 = Environment.GetEnvironmentVariable("windir") + @"\System32\";
        static void Main(string[] args)
        {
            Console.Title = "COM Register";
            Console.WriteLine("Copying COM Components....");
            try
            {
                // As in COMUnregister, both threads are foreground threads, so the process keeps
                // running after Main returns until they finish.
                System.Threading.Thread t_register64 = new System.Threading.Thread(Register64);
                t_register64.Start();

                System.Threading.Thread t_register32 = new System.Threading.Thread(Register32);
                t_register32.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message.ToString());
            }
            // This line runs as soon as both threads have started, not after they finish.
            Console.WriteLine("File copied to respective location\nRegistering zkemkeeper....");
        }
        private static void ExecuteCommand(String command)
        {
            // With "/c", cmd runs the command and then exits, and cmd expands %windir% in it.
            ProcessStartInfo ProcessInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
            ProcessInfo.CreateNoWindow = true;
            ProcessInfo.UseShellExecute = false;
            ProcessInfo.RedirectStandardError = true;
            ProcessInfo.RedirectStandardOutput = true;

            Process process = Process.Start(ProcessInfo);
            // This blocks the calling thread until cmd exits, so each Register method prints its
            // message only after regsvr32 has returned.
            process.WaitForExit();
            process.Close();
        }
        /// <summary>
        /// Copies every file of the SDK folder into the system folder, replacing older copies.
        /// </summary>
        private static void Copy(string sdkFolder, string systemFolder)
        {
            try
            {
                // The try sits outside the loop, so the first file that fails stops the remaining
                // copies; the caller still goes on to run regsvr32.
                foreach (string file in Directory.GetFiles(installationDirectory + sdkFolder))
                {
                    File.Copy(file, systemFolder + Path.GetFileName(file), true);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message.ToString());
            }
        }
        private static void Register32()
        {
            // The copy must come first, because regsvr32 registers the file at the SysWOW64 path.
            Copy(dll32, sysWow);
            ExecuteCommand("regsvr32 %windir%\\SysWOW64\\zkemkeeper.dll");
            Console.WriteLine("Registered zkemkeeper in SysWow64");
        }
        private static void Register64()
        {
            Copy(dll64, system32);
            ExecuteCommand("regsvr32 %windir%\\System32\\zkemkeeper.dll");
            Console.WriteLine("Registered zkemkeeper in System32");
        }
    }
}
