/*
 * Starts the application by configuring logging and WinForms, then checks a machine-bound license
 * before showing login and the main window. A hardware thumbprint and the stored license key are
 * parsed into an ActivationResult. If no key is stored, the activation form runs first and the key
 * is read again from settings. A key that fails to parse shows its error, reopens activation, and
 * then ends startup without reaching login. After login, the user takes the thumbprint and the
 * license's authorization key and sales user ID into the main form.
 */
using System;
using System.Windows.Forms;
using dalveRa.Common;
using dalveRa.Common.Extensions;
using dalveRa.Core;
using dalveRa.Properties;

namespace dalveRa
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            log4net.Config.XmlConfigurator.Configure();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Mono's web requests post some of their continuations to the WinForms synchronization
            // context, so a web service call made from a window's thread would wait for itself.
            WindowsFormsSynchronizationContext.AutoInstall = false;

            // Every path that reaches the login block has set this from a successful parse,
            // because every failure returns first.
            ActivationResult result = null;
            var thumb = string.Empty;
            string error;

            try
            {
                thumb = Hardware.GetThumbPrint();

                var licenseKey = AppSettings.Get<string>("LICENSE");
                // With no key stored, activation must succeed; cancelling it ends the program
                // before any parsing.
                if (string.IsNullOrEmpty(licenseKey))
                {
                    using (var frm = new FrmActivation(thumb))
                        if (frm.ShowDialog() != DialogResult.OK)
                        {
                            Application.Exit();
                            return;
                        }
                }

                //Successful if arrived here
                //refresh license key
                if (string.IsNullOrEmpty(licenseKey))
                    licenseKey = AppSettings.Get<string>("LICENSE");

                // A null result means the key did not match this thumbprint or could not be read,
                // with the reason in error.
                result = LicenseHelper.TryParse(thumb, licenseKey, out error);
                if (result == null)
                {
                    MessageBox.Show(error);

                    //request for activation again, to re-activate
                    using (var frm = new FrmActivation(thumb))
                        if (frm.ShowDialog() != DialogResult.OK)
                        {
                            Application.Exit();
                            return;
                        }

                    // Startup stops here even after a successful re-activation, so the new key is
                    // only used on the next run.
                    return;
                }

                //check license validity
                int days = (result.ExpiryDate - DateTime.Today).Days;
                if (days <= 7)
                {
                    var date = result.ExpiryDate.ToDateString();
                    var msg = string.Format("Your license is going to be expired on {0}.", date);
                    MessageBox.Show(msg);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }

            using (var frmLogin = new FrmLogin())
            {
                // Cancelling login exits without opening the main form.
                if (frmLogin.ShowDialog() == DialogResult.OK)
                {
                    var user = frmLogin.CurrentUser;
                    user.ActivationKey = thumb;
                    user.AuthorizationKey = result.AuthorizationKey;
                    user.SalesUserID = result.SalesUserID;

                    Application.Run(new frmMain(result)
                    {
                        UserContext = user
                    });
                }
                else
                {
                    Application.Exit();
                }
            }
        }
    }
}
