// Stands in for Oracle.DataAccess.dll (ODP.NET), the members that 003 AttendanceImporter calls.
// There is no Oracle server here: the connection hands on to a SQLite file. The connection
// string's Data Source names that file (relative to the application's base directory); an empty
// Data Source is Oracle's default local instance, the file "oracle.sqlite" in that directory.
// User ID and Password are accepted and not checked (SQLite has no users).
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace Oracle.DataAccess.Client
{
    public class OracleConnection : IDisposable
    {
        private const string DefaultInstance = "oracle.sqlite";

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
            connection.Open();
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
