/*
 * Looks up the latest attendance or sign-in date for a company, a branch or a device, either
 * through a SOAP web service client or by running stored procedures directly. The static
 * UseWebService flag picks the path. On the direct path, GetDatabaseInformation first builds the
 * company's connection string from a central database and caches it in the static connectionstring
 * field for later calls.
 */
using System;
using System.Data;

public class Helper
{   
    public static string connectionstring = string.Empty;
    static string SerialNo = string.Empty;
    public static bool UseWebService = true;

    public static string GetDatabaseInformation(string url)
    {
        // Once a connection string has been built, it is returned as is, whatever url is passed.
        if (connectionstring != string.Empty) return connectionstring;
        DataSet ds = SqlHelper.ExecuteDataset(
                                           "Data Source=commonCon.db.hosting.example; Initial Catalog=commonCon; User ID=commonCon; Password='YOUR_PASSWORD';",
                                           "SPS_GETDATABASEINFROMATIONCOMPANYWISE", url);

        if (ds.Tables[0].Rows.Count > 0)
        {
            // Column 1 of the first row gives both the server name prefix and the catalog, column
            // 2 the user and column 3 the password.
            connectionstring = "Data Source=" + ds.Tables[0].Rows[0].ItemArray[1].ToString() + ".db.hosting.example ; Initial Catalog=" + ds.Tables[0].Rows[0].ItemArray[1].ToString()
                                                       + " ; User ID=" + ds.Tables[0].Rows[0].ItemArray[2].ToString()
                                                       + " ; Password=" + ds.Tables[0].Rows[0].ItemArray[3].ToString();
            return connectionstring;
        }
        // An empty result leaves the cache empty, so the next call queries again.
        return String.Empty;
    }

    public static string GetMagicplusMaximumDateCompanyWise(string url)
    {
        // Both paths return the date as text.
        if (UseWebService)
        {
            Import.ServiceReference1.WebServiceSoapClient objIns = new Import.ServiceReference1.WebServiceSoapClient();
            return objIns.GetMagicplusMaximumDateCompanyWise(url);
        }
        else
            return SqlHelper.ExecuteScalar(GetDatabaseInformation(url), "SP_GETMAXSIGNINDATE_TBLMAGICPLUSDATA").ToString();
        
    }

    public static string GetMagicplusMaximumDateBranchWiseWise(string url, int BranchId)
    {
        if (UseWebService)
        {
            Import.ServiceReference1.WebServiceSoapClient objIns = new Import.ServiceReference1.WebServiceSoapClient();
            return objIns.GetMagicplusMaximumDateBranchWiseWise(url, BranchId);
        }
        else
            return SqlHelper.ExecuteScalar(GetDatabaseInformation(url), "GetMaxAttendanceDateByBranchId", BranchId).ToString();
    }

    public static string GetMaxAttendanceDateByDeviceIp(string url, string IpAddress)
    {
        if (UseWebService)
        {
            Import.ServiceReference1.WebServiceSoapClient objIns = new Import.ServiceReference1.WebServiceSoapClient();
            return objIns.GetMaxAttendanceDateByDeviceIp(url, IpAddress);
        }
        else
            return SqlHelper.ExecuteScalar(GetDatabaseInformation(url), "GetMaxAttendanceDateByDeviceIp", IpAddress).ToString();
        
    }
}
