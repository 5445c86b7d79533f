using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;

namespace dalveRa.Core
{
    public class SetupStaticValues
    {
        #region Variables

        /// <summary>
        /// Setup.xml is resolved from the application base directory, not the current working
        /// directory.
        /// </summary>
        static string setupFile = AppDomain.CurrentDomain.BaseDirectory.ToString() + "Setup.xml";

        #endregion

        #region Methods

        /// <summary>
        /// Will load the databaseprovider dropdown
        /// </summary>
        /// <returns></returns>
        public static List<string> DatabaseProviders()
        {
            var lstProviders = new List<string>();
            try
            {
                // The file is reloaded on every call, so edits show up without a restart.
                // Each call loads its own document, so calls on several threads do not share one.
                // With no resolver, external DTDs and entities are not fetched during Load.
                var xmlSetup = new XmlDocument { XmlResolver = null };
                xmlSetup.Load(setupFile);

                // Lists are chosen by position under <Setup>: the first child holds providers, the
                // second intervals, the third device types. Reordering the file swaps what each
                // method returns.
                for (int i = 0; i < xmlSetup["Setup"].ChildNodes[0].ChildNodes.Count; i++)
                {
                    lstProviders.Add(xmlSetup["Setup"].ChildNodes[0].ChildNodes[i].InnerText);
                }
                return lstProviders;
            }
            catch (Exception)
            {

                // A missing file, malformed XML or a missing node returns whatever was gathered,
                // usually an empty list.
                return lstProviders;
            }
        }

        /// <summary>
        /// For loading of the Importing interval of attendance logs
        /// </summary>
        /// <returns></returns>
        public static List<string> ImportInterval()
        {
            var importIntervals = new List<string>();
            try
            {
                var xmlSetup = new XmlDocument { XmlResolver = null };
                xmlSetup.Load(setupFile);

                for (int i = 0; i < xmlSetup["Setup"].ChildNodes[1].ChildNodes.Count; i++)
                {
                    importIntervals.Add(xmlSetup["Setup"].ChildNodes[1].ChildNodes[i].InnerText);
                }
                return importIntervals;
            }
            catch (Exception)
            {

                return importIntervals;
            }
        }

        /// <summary>
        /// For loading of the Device type dropdown
        /// </summary>
        /// <returns></returns>
        public static List<string> DeviceTypes()
        {
            var lstDevTypes = new List<string>();

            try
            {
                var xmlSetup = new XmlDocument { XmlResolver = null };
                xmlSetup.Load(setupFile);

                for (int i = 0; i < xmlSetup["Setup"].ChildNodes[2].ChildNodes.Count; i++)
                {
                    lstDevTypes.Add(xmlSetup["Setup"].ChildNodes[2].ChildNodes[i].InnerText);
                }
                return lstDevTypes;
            }
            catch (Exception)
            {

                return lstDevTypes;
            }
        }

        /// <summary>
        /// Always returns an empty list.
        /// </summary>
        public static List<string> Branch()
        {
            var lstBranches = new List<string>();
            return lstBranches;
        }
        #endregion
    }
}
