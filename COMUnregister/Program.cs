/*
 * Unregisters the zkemkeeper COM DLL and deletes a fixed set of DLLs from the Windows System32 and
 * SysWOW64 folders. Main starts two threads, one per folder. Each runs regsvr32 -u through
 * cmd.exe, waits for it to finish, then starts another thread that deletes the listed DLLs from
 * that folder. The folder paths and the DLL list are static fields that all threads only read.
 * Main joins no thread, so its closing messages can print before the work ends.
 */
using System; 
using System.Diagnostics; 
using System.IO;

namespace COMUnregister
{
    class Program
    {
        private static string installationDirectory=AppDomain.CurrentDomain.BaseDirectory;
        private static string dll32="Protocol\\32\\sdk\\";
        private static string dll64="Protocol\\64\\sdk\\";
        /// <summary>
        /// Ends in a backslash so a file name can be appended directly; if windir is unset, the
        /// null concatenates as empty and leaves just \SysWOW64\.
        /// </summary>
        private static string sysWow = Environment.GetEnvironmentVariable("windir") + @"\SysWOW64\";
        private static string system32 = Environment.GetEnvironmentVariable("windir") + @"\System32\";
        /// <summary>
        /// Both Delete32 and Delete64 walk this list, skipping names not present in their folder.
        /// </summary>
        private static string[] dllNames ={"zkemkeeper.dll", "commpro.dll", "comms.dll", "plcommpro.dll",
    "plcomms.dll", "plrscagent.dll", "plrscomm.dll", "pltcpcomm.dll", "rscagent.dll", "rscomm.dll",
    "tcpcomm.dll", "usbcomm.dll", "zkemsdk.dll"};
        static void Main(string[] args)
        {
            Console.Title = "COM Un-Register";
            Console.WriteLine("Unregistering COM Components....");
            // This catch only sees failures creating or starting the threads; exceptions inside a
            // thread are not caught here.
            try
            {
                System.Threading.ThreadStart u64 = new System.Threading.ThreadStart(UnRegister64);
                System.Threading.Thread t_unregister64 = new System.Threading.Thread(u64);
                t_unregister64.Start();

                System.Threading.ThreadStart u32 = new System.Threading.ThreadStart(UnRegister32);
                System.Threading.Thread t_unregister32 = new System.Threading.Thread(u32);
                t_unregister32.Start();
            }

            catch (Exception e)
            {
                Console.WriteLine(e.Message.ToString());
            }
            Console.WriteLine("Deleting COM Components....");
            
            Console.WriteLine("File copied to respective location\nRegistering zkemkeeper....");
        }
        private static void ExecuteCommand(String command)
    {
        int ExitCode;
        ProcessStartInfo ProcessInfo;
        Process process;

        // /c makes cmd run the command and exit, so WaitForExit returns once regsvr32 ends; cmd
        // expands %windir% itself.
        ProcessInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
        ProcessInfo.CreateNoWindow = true;
        // Must be false for the standard streams to be redirected.
        ProcessInfo.UseShellExecute = false;
        // *** Redirect the output ***
        ProcessInfo.RedirectStandardError = true;
        ProcessInfo.RedirectStandardOutput = true;

        process = Process.Start(ProcessInfo);
        process.WaitForExit();

        // *** Read the streams ***
        string output = process.StandardOutput.ReadToEnd();
        string error = process.StandardError.ReadToEnd();

        ExitCode = process.ExitCode;

        process.Close();
        

    }
        private static void UnRegister32()
        {
            // Runs before the delete thread starts, because regsvr32 must load the DLL file to
            // unregister it.
            ExecuteCommand("regsvr32 -u %windir%\\SysWOW64\\zkemkeeper.dll");
            Console.WriteLine("Unregistered zkemkeeper in SysWow64");
            System.Threading.ThreadStart delete = new System.Threading.ThreadStart(Delete32);
            System.Threading.Thread t_delete = new System.Threading.Thread(delete);
            t_delete.Start();
        }
        private static void UnRegister64()
        {
            ExecuteCommand("regsvr32 -u %windir%\\System32\\zkemkeeper.dll");
            Console.WriteLine("Unregistered zkemkeeper in System32");
            System.Threading.ThreadStart delete = new System.Threading.ThreadStart(Delete64);
            System.Threading.Thread t_delete = new System.Threading.Thread(delete);
            t_delete.Start();
        }
        private static void Delete32()
        {
            try
            {
                // One try wraps the whole loop, so the first delete that throws, such as a file in
                // use, skips the remaining names in this folder.
                foreach (string name in dllNames)
                {
                    if (System.IO.File.Exists(sysWow + name))
                    {
                        System.IO.File.Delete(sysWow + name);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message.ToString());
            }
        }
        private static void Delete64()
        {
            try
            {
                // Same pattern as Delete32, applied to System32.
                foreach (string name in dllNames)
                {
                    if (System.IO.File.Exists(system32 + name))
                    {
                        System.IO.File.Delete(system32 + name);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message.ToString());
            }
        }
    }
}
