using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;

namespace dalveRa.DataAccess
{
    /// <summary>
    /// One open connection to dalveRa.sqlite in the application folder (the file FrmBackup copies).
    /// Opening creates the file and its schema when they do not exist yet.
    /// </summary>
    public class DbContext : IDisposable
    {
        private const string Schema = @"CREATE TABLE IF NOT EXISTS Device
(
    DeviceID INTEGER PRIMARY KEY AUTOINCREMENT,
    IPAddress TEXT NOT NULL,
    Port INTEGER NOT NULL,
    ModelNo TEXT,
    Name TEXT,
    Status INTEGER NOT NULL DEFAULT 1,
    SerialNo TEXT
)";

        private readonly SQLiteConnection connection;

        public DbContext()
        {
            connection = new SQLiteConnection("Data Source=" + Path.Combine(Application.StartupPath, "dalveRa.sqlite"));
            connection.Open();
            using (var command = new SQLiteCommand(Schema, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        public List<T> ExecuteList<T>(string sql, Func<IDataRecord, T> map)
        {
            return ExecuteList(sql, args => { }, map);
        }

        /// <summary>
        /// Runs the query with the parameters that setArgs adds and maps every row with map.
        /// </summary>
        public List<T> ExecuteList<T>(string sql, Action<DbArgs> setArgs, Func<IDataRecord, T> map)
        {
            var list = new List<T>();
            using (var command = new SQLiteCommand(sql, connection))
            {
                setArgs(new DbArgs(command));
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(map(reader));
                    }
                }
            }
            return list;
        }

        public int ExecuteNonQuery(string sql, Action<DbArgs> setArgs)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                setArgs(new DbArgs(command));
                return command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }

    /// <summary>
    /// The parameters of one command: Add binds a value to a name used in the SQL.
    /// </summary>
    public class DbArgs
    {
        private readonly SQLiteCommand command;

        public DbArgs(SQLiteCommand command)
        {
            this.command = command;
        }

        public void Add(string name, object value)
        {
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }
    }

    public static class DataRecordExtensions
    {
        /// <summary>
        /// SQLite hands INTEGER columns back as Int64, so the value is converted to the type asked
        /// for; a NULL column gives the type's default.
        /// </summary>
        public static T Get<T>(this IDataRecord record, int ordinal)
        {
            if (record.IsDBNull(ordinal))
            {
                return default(T);
            }
            return (T)Convert.ChangeType(record.GetValue(ordinal), typeof(T));
        }
    }
}
