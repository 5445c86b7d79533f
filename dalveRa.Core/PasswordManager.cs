/*
 * Keeps one password in Secret.txt in the application base directory. It is passed through
 * Security.Encrypt before writing and Security.Decrypt after reading.
 */
using System.IO;

namespace dalveRa.Core
{
    public class PasswordManager
    {
        private static string filePath = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\Secret.txt";

        public static string ReadPassword()
        {
            // A missing file yields an empty string rather than an error.
            if (File.Exists(filePath))
            {
                string password = new Security().Decrypt(File.ReadAllText(filePath));
                return password;
            }
            else
                return "";
        }

        public static string WritePassword(string password)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    FileStream fs = File.Create(filePath);
                    fs.Close();
                }
                File.WriteAllText(filePath, new Security().Encrypt(password));
                return "New Password set successfully";
            }
            catch(IOException ex)
            {
                // Only IOException becomes a returned message; other exceptions, such as access
                // denied, reach the caller.
                return ex.Message.ToString();
            }
        }
    }
}
