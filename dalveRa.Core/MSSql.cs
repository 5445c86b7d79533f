/*
 * Runs a SQL statement against SQL Server and returns its result rows as a DataTable. Errors are
 * shown in a message box instead of being thrown.
 */
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace dalveRa.Core
{
    public class MSSql
    {
        public static DataTable ExecuteNonQuery(string connectionString, string sql)
        {
            DataTable dt = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;
            cmd.Connection = new SqlConnection(connectionString);
            try
            {
                cmd.Connection.Open();
                SqlDataReader dr = cmd.ExecuteReader();
                dt.Load(dr);
            }
            catch (System.Exception ex) 
            {
                // The caller still gets a table after a failure, so an empty result cannot be told
                // apart from an error.
                MessageBox.Show(ex.Message.ToString(), "Database Connectivity", MessageBoxButtons.OK, MessageBoxIcon.Error);
              
            }
            finally
            {
                cmd.Connection.Close();
            }
            return dt;
        }
    }
}
