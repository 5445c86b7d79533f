/*
 * Loads and saves two encrypted XML files. One is a Company file with online settings and a device
 * list. The other is a Session file whose attributes mirror static Session fields. The constructor
 * reads the Company file into dbConnector, and WriteSetupToXML_Online saves it back. The Session
 * methods copy connection fields to and from disk, ReadSetupXML_Session loads devices into
 * Session._DeviceIpAddressList, and setSetup then copies those Session values into dbConnector.
 * Device entries are read back by child position, so the writer's element order is part of the
 * file format.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
using System.IO;

namespace dalveRa.Core
{
    public class ReadWriteSetupOnline
    {
        //Creat a XMLDocument Class
        public XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };
        public dalveRa.Core.DBConnector dbConnector = new dalveRa.Core.DBConnector();
        Security security = new Security();

        //This Constructor will read  the XML file And pass it to All property defined in this Class
        public ReadWriteSetupOnline(String xmlLocation)
        {
            ReadSetupXML(xmlLocation);
        }

        //Writes Setup Details into XML
        public String WriteSetupToXML_Online(String xmlLocation)
        {

            using (XmlWriter writer = XmlWriter.Create(xmlLocation))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Company");

                // Interval is omitted when empty, so a later ReadSetupXML puts in "1 hour" rather
                // than reading back "".
                if (!string.IsNullOrEmpty(dbConnector.Interval))
                {
                    writer.WriteAttributeString("Interval", security.Encrypt(dbConnector.Interval.ToString()));
                }
                // The ?? "" keeps null out of Encrypt, which would throw. The device fields below
                // have no such guard, so each DeviceIpAddress needs all six strings set, and
                // BranchId and BranchName need at least IpAddress.Count entries.
                writer.WriteAttributeString("DomainName", security.Encrypt(dbConnector.DomainName ?? ""));
                writer.WriteAttributeString("IsOnline", security.Encrypt(dbConnector.IsOnline ?? ""));
                writer.WriteAttributeString("ImportRecords", security.Encrypt(dbConnector.ImportRecords ?? ""));

                for (int i = 0; i < dbConnector.IpAddress.Count; i++)
                {
                    // This element order sets the positions ReadSetupXML reads: 0 IPAddress, 1
                    // DeviceType, 2 Location, 3 Username, 4 Password, 5 Port, 6 BranchId, 7
                    // BranchName. Reordering or inserting an element here shifts every later read.
                    writer.WriteStartElement("IPAddressDetails");
                    writer.WriteElementString("IPAddress", security.Encrypt(dbConnector.IpAddress[i].IPAddress));
                    writer.WriteElementString("DeviceType", security.Encrypt(dbConnector.IpAddress[i].DeviceType));
                    writer.WriteElementString("Location", security.Encrypt(dbConnector.IpAddress[i].Location));
                    writer.WriteElementString("Username", security.Encrypt(dbConnector.IpAddress[i].DeviceUsername));
                    writer.WriteElementString("Password", security.Encrypt(dbConnector.IpAddress[i].DevicePassword));
                    writer.WriteElementString("Port", security.Encrypt(dbConnector.IpAddress[i].Port));
                    writer.WriteElementString("BranchId", security.Encrypt(dbConnector.BranchId[i]));
                    writer.WriteElementString("BranchName", security.Encrypt(dbConnector.BranchName[i]));

                    writer.WriteEndElement();
                }


                return "Setting saved";
            }
        }

        //Writes Setup Details into XML
        public String WriteSetupToXML_Session(String xmlLocation)
        {

            // Writes a Session root with attributes only and no devices. Each Session value must
            // be non-null, because ToString and Encrypt throw on null.
            using (XmlWriter writer = XmlWriter.Create(xmlLocation))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Session");
                writer.WriteAttributeString("IsOnline", security.Encrypt(Session._IsOnline));
                writer.WriteAttributeString("ConnType", security.Encrypt(Session._ConnType.ToString()));
                writer.WriteAttributeString("CompanyTitle", security.Encrypt(Session._CompanyTitle.ToString()));
                writer.WriteAttributeString("Server", security.Encrypt(Session._Server));
                writer.WriteAttributeString("Database", security.Encrypt(Session._Database.ToString()));
                writer.WriteAttributeString("DbUser", security.Encrypt(Session._DatabaseUser.ToString()));
                writer.WriteAttributeString("DbPassword", security.Encrypt(Session._DatabasePassword.ToString()));
                writer.WriteAttributeString("DbConn", security.Encrypt(Session._DbConn.ToString()));
                writer.WriteAttributeString("DatabaseProvider",security.Encrypt(Session._Provider.ToString()));
                writer.WriteAttributeString("DomainName", security.Encrypt(Session._Domain.ToString()));

                return "Setting saved";
            }
        }


        //Reads the XML settings and map to class
        public void ReadSetupXML(String xmlLocation)
        {
            if (File.Exists(xmlLocation))
            {
                try
                {
                    xmlDoc.Load(xmlLocation);

                    // Attributes absent from the file give "". DataSource, UserId, Password and
                    // DatabaseProvider are not among those WriteSetupToXML_Online writes, so files
                    // from that writer yield "" for them.
                    dbConnector.ComputerName = xmlDoc["Company"].HasAttribute("DataSource") ? security.Decrypt(xmlDoc["Company"].Attributes["DataSource"].Value) : "";
                    dbConnector.UserId = xmlDoc["Company"].HasAttribute("UserId") ? security.Decrypt(xmlDoc["Company"].Attributes["UserId"].Value) : "";
                    dbConnector.Password = xmlDoc["Company"].HasAttribute("Password") ? security.Decrypt(xmlDoc["Company"].Attributes["Password"].Value) : "";
                    // Only Interval has a non-empty default: "1 hour", which GetMilliSecond turns
                    // into 60 * 60 * 1000 = 3600000 ms.
                    dbConnector.Interval = xmlDoc["Company"].HasAttribute("Interval") ? security.Decrypt(xmlDoc["Company"].Attributes["Interval"].Value) : "1 hour";
                    dbConnector.IsOnline = xmlDoc["Company"].HasAttribute("IsOnline") ? security.Decrypt(xmlDoc["Company"].Attributes["IsOnline"].Value) : "";
                    dbConnector.DatabaseProvider = xmlDoc["Company"].HasAttribute("DatabaseProvider") ? security.Decrypt(xmlDoc["Company"].Attributes["DatabaseProvider"].Value) : "";
                    dbConnector.DomainName = xmlDoc["Company"].HasAttribute("DomainName") ? security.Decrypt(xmlDoc["Company"].Attributes["DomainName"].Value) : "";
                    dbConnector.ImportRecords = xmlDoc["Company"].HasAttribute("ImportRecords") ? security.Decrypt(xmlDoc["Company"].Attributes["ImportRecords"].Value) : "";
                    // IpAddress is emptied before devices are added. DeviceType, DevicePort,
                    // BranchId and BranchName are appended to as they stand.
                    dbConnector.IpAddress.Clear();

                    // Only direct children named IPAddressDetails count. Load drops
                    // whitespace-only nodes by default because PreserveWhitespace is false, so
                    // position k matches the k-th element the writer produced.
                    // ChildNodes[k].ChildNodes[0].Value is the text inside that element.
                    for (int i = 0; i < xmlDoc["Company"].ChildNodes.Count; i++)
                    {
                        if (xmlDoc["Company"].ChildNodes[i].Name == "IPAddressDetails")
                        {
                            dbConnector.IpAddress.Add(
                                new DeviceIpAddress
                                {
                                    IPAddress = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[0].ChildNodes[0].Value),
                                    Port = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[5].ChildNodes[0].Value),
                                    DeviceType = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[1].ChildNodes[0].Value),
                                    Location = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[2].ChildNodes[0].Value),
                                    DeviceUsername = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[3].ChildNodes[0].Value),
                                    DevicePassword = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[4].ChildNodes[0].Value)
                                }
                                    );
                            // Type and port are copied from the entry just added. Branch id and
                            // name come from positions 6 and 7.
                            dbConnector.DeviceType.Add(dbConnector.IpAddress[dbConnector.IpAddress.Count - 1].DeviceType);
                            dbConnector.DevicePort.Add(dbConnector.IpAddress[dbConnector.IpAddress.Count - 1].Port);
                            dbConnector.BranchId.Add(security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[6].ChildNodes[0].Value));
                            dbConnector.BranchName.Add(security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[7].ChildNodes[0].Value));
                        }
                    }




                }
                catch (Exception ex)
                {
                }
                finally
                { }
            }

        }

        //Reads the XML settings and map to class
        public void ReadLoginSetupXML_Session(String xmlLocation)
        {
            // Fills static Session fields in order. If one throws, the catch ignores it: earlier
            // fields keep their new values and later ones keep their old values.
            if (File.Exists(xmlLocation))
            {
                try
                {
                    xmlDoc.Load(xmlLocation);

                    Session._CompanyTitle = xmlDoc["Session"].HasAttribute("CompanyTitle") ? security.Decrypt(xmlDoc["Session"].Attributes["CompanyTitle"].Value) : "";
                    Session._IsOnline = xmlDoc["Session"].HasAttribute("IsOnline") ? security.Decrypt(xmlDoc["Session"].Attributes["IsOnline"].Value) : "";
                    Session._ConnType = xmlDoc["Session"].HasAttribute("ConnType") ? security.Decrypt(xmlDoc["Session"].Attributes["ConnType"].Value) : "";
                    Session._Server = xmlDoc["Session"].HasAttribute("Server") ? security.Decrypt(xmlDoc["Session"].Attributes["Server"].Value) : "";
                    Session._Database = xmlDoc["Session"].HasAttribute("Database") ? security.Decrypt(xmlDoc["Session"].Attributes["Database"].Value) : "";
                    Session._DatabaseUser = xmlDoc["Session"].HasAttribute("DbUser") ? security.Decrypt(xmlDoc["Session"].Attributes["DbUser"].Value) : "";
                    Session._DatabasePassword = xmlDoc["Session"].HasAttribute("DbPassword") ? security.Decrypt(xmlDoc["Session"].Attributes["DbPassword"].Value) : "";
                    Session._DbConn = xmlDoc["Session"].HasAttribute("DbConn") ? security.Decrypt(xmlDoc["Session"].Attributes["DbConn"].Value) : "";
                    Session._Provider = xmlDoc["Session"].HasAttribute("DatabaseProvider") ? security.Decrypt(xmlDoc["Session"].Attributes["DatabaseProvider"].Value) : "";
                    Session._Domain = xmlDoc["Session"].HasAttribute("DomainName") ? security.Decrypt(xmlDoc["Session"].Attributes["DomainName"].Value) : "";
                }
                catch (Exception ex)
                {
                }
                finally
                { }
            }
        }

        /// <summary>
        /// Builds the device list locally and assigns Session._DeviceIpAddressList only after the
        /// whole loop succeeds, so one unreadable device leaves the previous list in place. Branch
        /// id and name at positions 6 and 7 are not read.
        /// </summary>
        public void ReadSetupXML_Session(String xmlLocation)
        {
            if (File.Exists(xmlLocation))
            {
                try
                {
                    xmlDoc.Load(xmlLocation);

                    List<DeviceIpAddress> list = new List<DeviceIpAddress>();

                    for (int i = 0; i < xmlDoc["Company"].ChildNodes.Count; i++)
                    {
                        if (xmlDoc["Company"].ChildNodes[i].Name == "IPAddressDetails")
                        {
                            list.Add(
                                new DeviceIpAddress
                                {
                                    IPAddress = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[0].ChildNodes[0].Value),
                                    Port = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[5].ChildNodes[0].Value),
                                    DeviceType = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[1].ChildNodes[0].Value),
                                    Location = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[2].ChildNodes[0].Value),
                                    DeviceUsername = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[3].ChildNodes[0].Value),
                                    DevicePassword = security.Decrypt(xmlDoc["Company"].ChildNodes[i].ChildNodes[4].ChildNodes[0].Value)
                                }
                                    );

                        }
                    }

                    Session._DeviceIpAddressList = list;


                }
                catch (Exception ex)
                {
                }
                finally
                { }
            }
        }

        /// <summary>
        /// Expects ReadLoginSetupXML_Session and ReadSetupXML_Session to have filled Session first.
        /// Interval becomes "1", which has no space, so GetMilliSecond sets the invalid-format
        /// message and returns 1.
        /// </summary>
        public void setSetup()
        { 
            try{
                dbConnector.ComputerName = Session._Server;
                dbConnector.UserId = Session._DatabaseUser;
                dbConnector.Password = Session._DatabasePassword;
                dbConnector.Interval = "1";
                dbConnector.IsOnline = Session._IsOnline;
                dbConnector.DatabaseProvider = Session._Provider;
                // Assigns the same list object, so changes made through dbConnector.IpAddress or
                // Session._DeviceIpAddressList appear in both.
                dbConnector.IpAddress = Session._DeviceIpAddressList;


            }catch(Exception ex){}
            finally { }
        }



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
