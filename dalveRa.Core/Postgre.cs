/*
 * Runs a SQL statement on PostgreSQL through Npgsql and loads the reader's rows into a DataTable,
 * mirroring MSSql. Any exception is shown in a message box instead of thrown.
 */
using System;
using System.Data;
using Npgsql;
using System.Windows.Forms;

namespace dalveRa.Core
{
    public class Postgre
    {
        public static DataTable ExecuteNonQuery(string connectionString, string sql)
        {
            DataTable dt = new DataTable();
            NpgsqlCommand cmd = new NpgsqlCommand();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText=sql;
            cmd.Connection = new NpgsqlConnection(connectionString);
            try
            {
                cmd.Connection.Open();
                NpgsqlDataReader dr = cmd.ExecuteReader();
                dt.Load(dr);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "Database Connectivity", MessageBoxButtons.OK, MessageBoxIcon.Error);
              
            }
            finally
            {
                // Runs whether or not Open succeeded, so the connection is closed on every path.
                cmd.Connection.Close();
            }
            return dt;
        }
    }
}
