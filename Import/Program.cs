using System;
using System.Linq;
using System.Windows.Forms;

namespace Import
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string importType = string.Empty;

            if(args.Length > 0)
                importType = string.Join(" ", args);
            
            var frmImport = new frmImport();
            frmImport.Tag = importType;

            // Mono's Application.Run(form) activates the form, which restores a minimised window:
            // the form is shown without that, and the loop ends when the form closes.
            frmImport.FormClosed += (s, e) => Application.ExitThread();
            frmImport.Show();
            Application.Run();
        }
    }
}
