// Stand-in for the Windows command shell (cmd.exe), which Mono on Linux does not have.
// It carries out only what the project's programs ask of it: "/c regsvr32 [-u] [/s] <path>".
// %NAME% in the command is expanded from the environment, as cmd does. Registering adds the
// path to the registration record %windir%\regsvr32.txt (one path a line); -u removes it. As
// regsvr32 fails for a module it cannot load, registering a file that is not there fails (exit
// code 3), and so does unregistering a path that is not recorded; neither changes the record.
// Any other command: it says that it is a stand-in and exits 1.
// Mono splits a started program's arguments as a POSIX shell does, so the single backslashes of
// an unquoted "%windir%\System32\x.dll" are lost on the way: the stand-in puts the folder
// separator back where the text after %windir% starts with the name of a folder under it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace CmdStandIn
{
    class Program
    {
        static int Main(string[] args)
        {
            var command = Regex.Replace(string.Join(" ", args), "%([^%]+)%",
                m => Environment.GetEnvironmentVariable(m.Groups[1].Value) ?? m.Value);
            var words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count < 3 || words[0].ToLower() != "/c" || words[1].ToLower() != "regsvr32")
            {
                Console.Error.WriteLine("cmd.exe stand-in: only \"/c regsvr32 [-u] <path>\" is carried out.");
                return 1;
            }

            var options = new[] { "-u", "/u", "-s", "/s" };
            var unregister = words.Any(w => w.ToLower() == "-u" || w.ToLower() == "/u");
            var path = words.Skip(2).FirstOrDefault(w => !options.Contains(w.ToLower()));
            if (path == null)
            {
                Console.Error.WriteLine("regsvr32: no file given.");
                return 1;
            }
            var windir = Environment.GetEnvironmentVariable("windir") ?? ".";
            foreach (var folder in Directory.Exists(windir) ? Directory.GetDirectories(windir) : new string[0])
            {
                var name = Path.GetFileName(folder);
                if (path.StartsWith(windir + name) && !path.StartsWith(folder + "/"))
                {
                    path = Path.Combine(folder, path.Substring(windir.Length + name.Length));
                }
            }
            path = path.Replace('\\', '/');
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(Environment.CurrentDirectory, path);
            }
            if (!unregister && !File.Exists(path))
            {
                Console.Error.WriteLine("regsvr32: the module \"{0}\" failed to load.", path);
                return 3;
            }

            // A lock file, made only when it does not exist yet, keeps two regsvr32 started at the
            // same time from writing the record at once: the second one waits.
            var record = Path.Combine(windir, "regsvr32.txt");
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    new FileStream(record + ".lock", FileMode.CreateNew).Dispose();
                    break;
                }
                catch (IOException) when (attempt < 100)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
            try
            {
                var registered = File.Exists(record) ? File.ReadAllLines(record).ToList() : new List<string>();
                var recorded = registered.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase)) > 0;
                if (unregister && !recorded)
                {
                    Console.Error.WriteLine("regsvr32: the module \"{0}\" is not registered.", path);
                    return 3;
                }
                if (!unregister)
                {
                    registered.Add(path);
                }
                File.WriteAllLines(record, registered);
            }
            finally
            {
                File.Delete(record + ".lock");
            }
            Console.WriteLine("regsvr32: {0} {1}.", path, unregister ? "unregistered" : "registered");
            return 0;
        }
    }
}
