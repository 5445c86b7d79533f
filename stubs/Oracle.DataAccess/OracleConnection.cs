// Stands in for Oracle.DataAccess.dll (ODP.NET), the members that AttendanceImporter calls.
// There is no Oracle server here: the connection hands on to a SQLite file. The connection
// string's Data Source names that file (relative to the application's base directory); an empty
// Data Source is Oracle's default local instance, the file "oracle.sqlite" in that directory.
// User ID and Password are accepted and not checked (SQLite has no users). A database file that
// does not exist yet is created with the schema "OracleSchema.sql" from that directory (the
// customer's database set up for the program); an existing file is left as it is.
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace Oracle.DataAccess.Client
{
    public class OracleConnection : IDisposable
    {
        private const string DefaultInstance = "oracle.sqlite";
        private const string Schema = "OracleSchema.sql";

        private readonly string file;

        internal SQLiteConnection Inner { get; private set; }

        public OracleConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString ?? string.Empty;
            object dataSource;
            var name = builder.TryGetValue("Data Source", out dataSource) ? Convert.ToString(dataSource).Trim() : string.Empty;
            if (name.Length == 0)
            {
                name = DefaultInstance;
            }
            file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        public void Open()
        {
            var builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = file;
            var connection = new SQLiteConnection(builder.ConnectionString);
            bool created = !File.Exists(file);
            connection.Open();
            var schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Schema);
            if (created && File.Exists(schema))
            {
                using (var command = new SQLiteCommand(File.ReadAllText(schema), connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            // Oracle's one-row table DUAL, which SELECT ... FROM dual statements read.
            using (var command = new SQLiteCommand("CREATE TEMP VIEW IF NOT EXISTS dual AS SELECT 'X' AS DUMMY", connection))
            {
                command.ExecuteNonQuery();
            }
            Inner = connection;
        }

        public void Close()
        {
            if (Inner != null)
            {
                Inner.Close();
                Inner = null;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
