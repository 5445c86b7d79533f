/*
 * Process-wide static state for the current sign-in: flags for login, database check and auto
 * import, the connection string, role flags and the signed-in user's details. Nothing in this
 * class resets them, so each keeps its last assigned value until the process ends.
 */
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlClient;


namespace dalveRa.Core
{
    public class LoginHelper
    {


        /// <summary>
        /// Being static, these fields are shared by every caller and thread without locking.
        /// </summary>
        public static bool IsLogIn = false;
        public static bool IsDatabaseOk = false;
        public static bool IsAutoImportStarted = false;

        public static string Connection_String = string.Empty;


        public static bool IsSuperAdmin = false;

        public static bool IsAdmin_OnlineCustomer = false;

        public static string LoggedIn_DomainName = string.Empty;

        public static string Username = string.Empty;

        public static string Password = string.Empty;

        public static string Name = string.Empty;



        public static string EmpId = string.Empty;



    }



}
