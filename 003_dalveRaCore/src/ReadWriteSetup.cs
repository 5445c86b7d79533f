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
        public dalveRa.Core.DBConnector dbConnector = new dalveRa.Core.DBConnector();
        Security security = new Security();

        //This Constructor will read  the XML file And pass it to All property defined in this Class
        public ReadWriteSetup(String xmlLocation)
        {
            ReadSetupXML(xmlLocation);
        }

        #region XML Write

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
                    xmlDoc.Load(xmlLocation);
                    dbConnector.IsCodeVerified = security.Decrypt(xmlDoc["Company"].Attributes["IsCodeVerified"].Value);
                    dbConnector.CompanyName = security.Decrypt((xmlDoc["Company"].Attributes["CompanyName"].Value));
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
            dalveRa.Core.DBConnector obj = new dalveRa.Core.DBConnector();

 

            return obj;
        }
    }
}
