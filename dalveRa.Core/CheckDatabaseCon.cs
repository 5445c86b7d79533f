/*
 * Checks whether a database is reachable by opening a connection with the provider named by
 * dbProvider: "sqlserver" or "postgre". Each check also writes shared static state.
 * LoginHelper.IsDatabaseOk follows the outcome. A failure also clears
 * LoginHelper.IsAutoImportStarted and stores the exception text in AttendanceImporter.Message.
 */
using System;
using System.Data.SqlClient;
using Npgsql;

namespace dalveRa.Core
{
    public class CheckDatabaseCon
    {
        public static Boolean IsOk(string connectionString, string dbProvider)
        {
            // Stays false unless Open returns without throwing. A provider string that matches
            // neither value returns false and leaves the shared flags untouched; the comparison is
            // case-sensitive.
            Boolean IsOk = false;
            if (dbProvider == "sqlserver")
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = "Select 'a'";
                cmd.CommandType = System.Data.CommandType.Text;
                try
                {
                    cmd.Connection = new SqlConnection(connectionString);

                    cmd.Connection.Open();
                    IsOk = true;
                    // The shared flag follows the latest check: set here, cleared on failure.
                    LoginHelper.IsDatabaseOk = true;
                }
                catch (Exception ex)
                {
                    // A failed check resets the auto-import flag as well as the database flag.
                    LoginHelper.IsAutoImportStarted = false;
                    LoginHelper.IsDatabaseOk = false;
                    AttendanceImporter.Message = ex.Message.ToString();
                }
                finally
                {
                    // Connection is assigned inside try, so it is still null if the constructor
                    // throws, for example on a malformed connection string.
                    if (cmd.Connection != null)
                        cmd.Connection.Close();
                }
            }
            else if (dbProvider == "postgre")
            {
                NpgsqlCommand cmd = new NpgsqlCommand();
                cmd.CommandText = "Select 'a'";
                cmd.CommandType = System.Data.CommandType.Text;
                try
                {
                    cmd.Connection = new NpgsqlConnection(connectionString);
                    cmd.Connection.Open();
                    IsOk = true;
                    LoginHelper.IsDatabaseOk = true;
                }
                catch (Exception ex)
                {
                    LoginHelper.IsAutoImportStarted = false;
                    LoginHelper.IsDatabaseOk = false;
                    AttendanceImporter.Message = ex.Message.ToString();
                }
                finally
                {
                    if (cmd.Connection != null)
                        cmd.Connection.Close();
                }
            }
            
            return IsOk;
        }
    }
}
