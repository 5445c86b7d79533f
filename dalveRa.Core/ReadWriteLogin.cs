/*
 * Keeps one username and password pair as encrypted attributes of a Login element in an XML file.
 * The constructor loads the file into signIn at once. Callers then change signIn and call
 * WriteToXML to save it. Values pass through Security.Encrypt on write and Security.Decrypt on
 * read.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using System.IO;

namespace dalveRa.Core
{
    public class ReadWriteLogin
    {
        //Creat a XMLDocument Class
        public XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
        /// <summary>
        /// Holds the decrypted values. It stays a fresh SignIn when the file is missing or reading
        /// fails.
        /// </summary>
        public SignIn signIn = new SignIn();
        Security security = new Security();

        //This Constructor will read  the XML file And pass it to All property defined in this Class
        public ReadWriteLogin(String xmlLocation)
        {
            ReadSetupXML(xmlLocation);
        }

        //Writes Setup Details into XML
        public String WriteToXML(String xmlLocation)
        {

            try
            {
                using (XmlWriter writer = XmlWriter.Create(xmlLocation))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("Login");
                    // Username and Password must not be null, because ToString is called on them
                    // and Encrypt rethrows on null input.
                    writer.WriteAttributeString("Username", security.Encrypt(signIn.Username.ToString()));
                    writer.WriteAttributeString("Password", security.Encrypt(signIn.Password.ToString()));
                  
                    

                    // The return runs inside the using block, so disposing the writer completes
                    // the open element and flushes the file before the caller gets the text.
                    return "Setting saved";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //Reads the XML settings and map to class
        public void ReadSetupXML(String xmlLocation)
        {
            // A missing file leaves signIn untouched. A missing attribute throws inside the try
            // and is ignored, so Username may be set while Password is not. An empty attribute
            // becomes "" without being decrypted.
            if (File.Exists(xmlLocation))
            {
                try
                {
                    xmlDoc.Load(xmlLocation);

                    signIn.Username = String.IsNullOrEmpty(xmlDoc["Login"].Attributes["Username"].Value) ? "" : security.Decrypt(xmlDoc["Login"].Attributes["Username"].Value);
                    signIn.Password = String.IsNullOrEmpty(xmlDoc["Login"].Attributes["Password"].Value) ? "" : security.Decrypt(xmlDoc["Login"].Attributes["Password"].Value);
                   
                }
                catch (Exception ex)
                {
                }
                finally
                { }
            }

        }
    }
}
