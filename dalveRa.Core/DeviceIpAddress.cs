/*
 * DeviceIpAddress is one device entry in DBConnector.IpAddress. ListToDataTable flattens that list
 * into a DataTable with one row per device, plus a last column that holds the fixed text "Delete"
 * on every row.
 */
using System;
using System.Data;

namespace dalveRa.Core
{
    public class DeviceIpAddress
    {
        public string IPAddress { get; set; }
        public string Location { get; set; }
        public string DeviceType { get; set; }
        public string Port { get; set; }
        public string DeviceUsername { get; set; }
        public string DevicePassword { get; set; }
    }

    public class ListToDataTable
    {
        public static DataTable DeviceList(dalveRa.Core.DBConnector dbConnector)
        {
            DataTable myDataTable = new DataTable();

            myDataTable.Columns.Add("IP");
            myDataTable.Columns.Add("Device Type");
            myDataTable.Columns.Add("Port");
            myDataTable.Columns.Add("Location");
            // The column name is used as spelled; every row gets the constant "Delete" here.
            myDataTable.Columns.Add("Opton");

            // Rows follow IpAddress order, so row i maps back to IpAddress[i]. An empty list gives
            // a table that has columns but no rows.
            for (int i = 0; i < dbConnector.IpAddress.Count; i++)
            {
                myDataTable.Rows.Add(dbConnector.IpAddress[i].IPAddress, dbConnector.IpAddress[i].DeviceType,
                    dbConnector.IpAddress[i].Port, dbConnector.IpAddress[i].Location, "Delete");
            }

            return myDataTable;
        }
    }


}
