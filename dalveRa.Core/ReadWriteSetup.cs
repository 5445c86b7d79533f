/*
 * Loads and saves the device and database setup held in dbConnector as an XML file with a Company
 * root, with every value encrypted by Security. The constructor reads the file first. Callers then
 * edit dbConnector and call a writer, and each writer replaces the whole file with only its own
 * subset. WriteVerifyCodeToXML stores the verification flag and company name. WriteSetupToXML
 * stores database settings and full device entries. WriteSetupToXML_Online stores domain settings
 * and reduced device entries. ReadSetupXML maps whatever attributes are present, using "" or 0 for
 * absent ones.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using System.IO;

namespace dalveRa.Core
{
    public class ReadWriteSetup
    {
        //Creat a XMLDocument Class
        public XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
        /// <summary>
        /// ReadSetupXML appends to this object's lists without clearing them, so it should run once
        /// per instance or devices repeat.
        /// </summary>
        public dalveRa.Core.DBConnector dbConnector = new dalveRa.Core.DBConnector();
        Security security = new Security();

        //This Constructor will read  the XML file And pass it to All property defined in this Class
        public ReadWriteSetup(String xmlLocation)
        {
            ReadSetupXML(xmlLocation);
        }

        #region XML Write

        /// <summary>
        /// Overwrites the file with only IsCodeVerified and CompanyName, so interval, database and
        /// device data previously at that path are gone afterwards. Both values must be non-null,
        /// since ToString and Encrypt throw on null.
        /// </summary>
        public String WriteVerifyCodeToXML(String xmlLocation)
        {

            try
            {
                using (XmlWriter writer = XmlWriter.Create(xmlLocation))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("Company");
                    writer.WriteAttributeString("IsCodeVerified", security.Encrypt(dbConnector.IsCodeVerified.ToString()));
                    writer.WriteAttributeString("CompanyName", security.Encrypt(dbConnector.CompanyName.ToString()));


                    return "Setting saved";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //Writes Setup Details into XML
        public String WriteSetupToXML(String xmlLocation)
        {

           
 
             // There is no try here, so writer or encryption exceptions go straight to the caller.
             // Each dbConnector string must be non-null.
             using (XmlWriter writer = XmlWriter.Create(xmlLocation))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("Company");
                    writer.WriteAttributeString("Interval", security.Encrypt(dbConnector.Interval.ToString()));
                    writer.WriteAttributeString("ComputerName", security.Encrypt(dbConnector.ComputerName.ToString()));
                    writer.WriteAttributeString("UserId", security.Encrypt(dbConnector.UserId.ToString()));
                    writer.WriteAttributeString("Password", security.Encrypt(dbConnector.Password.ToString()));
                    writer.WriteAttributeString("DatabaseProvider",security.Encrypt( dbConnector.DatabaseProvider.ToString()));
                    writer.WriteAttributeString("DatabasePort", security.Encrypt(dbConnector.DatabasePort.ToString()));
                    writer.WriteAttributeString("Database", security.Encrypt(dbConnector.Database.ToString()));
                    writer.WriteAttributeString("IsOnline", security.Encrypt(dbConnector.IsOnline.ToString()));




                    // The loop runs IpAddress.Count times but reads DeviceType, BranchId,
                    // DevicePort and BranchName at the same index. If any of those is shorter,
                    // ArgumentOutOfRangeException is thrown with the file half written. The
                    // address comes from IpAddress while type and port come from the parallel
                    // lists, so both must describe the same device at index i.
                    for (int i = 0; i < dbConnector.IpAddress.Count; i++)
                    {
                        // Each device becomes a child element whose values are named sub-elements,
                        // which ReadSetupXML looks up by name.
                        writer.WriteStartElement("IPAddressDetails");
                        writer.WriteElementString("IPAddress", security.Encrypt(dbConnector.IpAddress[i].IPAddress));
                        writer.WriteElementString("DeviceType", security.Encrypt(dbConnector.DeviceType[i]));
                        writer.WriteElementString("BranchId", security.Encrypt(dbConnector.BranchId[i].ToString()));
                        writer.WriteElementString("Port", security.Encrypt(dbConnector.DevicePort[i].ToString()));
                        writer.WriteElementString("BranchName", security.Encrypt(dbConnector.BranchName[i]));
                        writer.WriteEndElement();
                    }


                    return "Setting saved";
                }
        }

        /// <summary>
        /// Device entries here carry only DeviceType, BranchId and Port. ReadSetupXML reads
        /// IPAddress and BranchName by name in each entry, so on a file in this shape it stops at
        /// the first device and keeps the attributes already read.
        /// </summary>
        public String WriteSetupToXML_Online(String xmlLocation)
        {

            using (XmlWriter writer = XmlWriter.Create(xmlLocation))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Company");
                writer.WriteAttributeString("Interval", security.Encrypt(dbConnector.Interval.ToString()));
                writer.WriteAttributeString("DomainName", security.Encrypt(dbConnector.DomainName.ToString()));
                writer.WriteAttributeString("DatabaseProvider", security.Encrypt(dbConnector.DatabaseProvider.ToString()));
                writer.WriteAttributeString("DatabasePort", security.Encrypt(dbConnector.DatabasePort.ToString()));



                for (int i = 0; i < dbConnector.IpAddress.Count; i++)
                {
                    writer.WriteStartElement("IPAddressDetails");
                    writer.WriteElementString("DeviceType", security.Encrypt(dbConnector.DeviceType[i]));
                    writer.WriteElementString("BranchId", security.Encrypt(dbConnector.BranchId[i].ToString()));
                    writer.WriteElementString("Port", security.Encrypt(dbConnector.DevicePort[i].ToString()));
                    writer.WriteEndElement();
                }


                return "Setting saved";
            }
        }

        #endregion

        #region XML Read

        //Reads the XML settings and map to class
        public void ReadSetupXML(String xmlLocation)
        {
            if (File.Exists(xmlLocation))
            {
                try
                {
                    // Load throws on malformed XML and the catch ignores it, leaving dbConnector
                    // at its defaults. Attributes missing from Company become "" or, for the port,
                    // 0.
                    xmlDoc.Load(xmlLocation);
                    XmlElement company = xmlDoc["Company"];
                    dbConnector.IsCodeVerified = company.HasAttribute("IsCodeVerified") ? security.Decrypt(company.Attributes["IsCodeVerified"].Value) : "";
                    dbConnector.CompanyName = company.HasAttribute("CompanyName") ? security.Decrypt(company.Attributes["CompanyName"].Value) : "";
                    dbConnector.Interval = company.HasAttribute("Interval") ? security.Decrypt(company.Attributes["Interval"].Value) : "";
                    dbConnector.ComputerName = company.HasAttribute("ComputerName") ? security.Decrypt(company.Attributes["ComputerName"].Value) : "";
                    dbConnector.UserId = company.HasAttribute("UserId") ? security.Decrypt(company.Attributes["UserId"].Value) : "";
                    dbConnector.Password = company.HasAttribute("Password") ? security.Decrypt(company.Attributes["Password"].Value) : "";
                    dbConnector.DatabaseProvider = company.HasAttribute("DatabaseProvider") ? security.Decrypt(company.Attributes["DatabaseProvider"].Value) : "";
                    // The port is stored as decrypted text. Convert.ToInt32 throws FormatException
                    // on "", which Decrypt returns for bad ciphertext, and the catch then skips
                    // every later field and all devices.
                    dbConnector.DatabasePort = company.HasAttribute("DatabasePort") ? Convert.ToInt32(security.Decrypt(company.Attributes["DatabasePort"].Value)) : 0;
                    dbConnector.Database = company.HasAttribute("Database") ? security.Decrypt(company.Attributes["Database"].Value) : "";
                    dbConnector.IsOnline = company.HasAttribute("IsOnline") ? security.Decrypt(company.Attributes["IsOnline"].Value) : "";
                    // GetElementsByTagName matches descendants at any depth. Each device is stored
                    // twice: once as a DeviceIpAddress and once spread over the four parallel
                    // lists. This keeps index i lined up for the writers.
                    foreach (XmlNode device in company.GetElementsByTagName("IPAddressDetails"))
                    {
                        // BranchName fills Location, so the DataTable's Location column shows the
                        // branch name.
                        dbConnector.IpAddress.Add(new DeviceIpAddress { IPAddress = security.Decrypt(device["IPAddress"].InnerText), DeviceType = security.Decrypt(device["DeviceType"].InnerText), Port = security.Decrypt(device["Port"].InnerText), Location = security.Decrypt(device["BranchName"].InnerText) });
                        dbConnector.DeviceType.Add(security.Decrypt(device["DeviceType"].InnerText));
                        dbConnector.BranchId.Add(security.Decrypt(device["BranchId"].InnerText));
                        dbConnector.DevicePort.Add(security.Decrypt(device["Port"].InnerText));
                        dbConnector.BranchName.Add(security.Decrypt(device["BranchName"].InnerText));
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                { }
            }

        }

        #endregion





        public string DeleteIPDetails(string ip)
        {
            return "";
        }

        public dalveRa.Core.DBConnector GetByIndex(int index)
        {
            return new dalveRa.Core.DBConnector();
        }
    }
}
