// Stands in for ODP.NET's OracleCommand (see OracleConnection.cs): the Oracle statement is
// turned into SQLite's own form by OracleSql and run on the connection's SQLite file.
using System;
using System.Data.SQLite;

namespace Oracle.DataAccess.Client
{
    public class OracleCommand : IDisposable
    {
        private readonly string commandText;
        private readonly OracleConnection connection;

        public OracleCommand(string cmdText, OracleConnection conn)
        {
            commandText = cmdText;
            connection = conn;
            Parameters = new OracleParameterCollection();
        }

        // As in ODP.NET: false binds the parameters by position, true by name.
        public bool BindByName { get; set; }

        public OracleParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            var inner = Connection();
            var statements = OracleSql.Translate(commandText, Parameters, BindByName);
            if (statements.Count == 1)
            {
                using (var command = statements[0].Create(inner))
                {
                    return command.ExecuteNonQuery();
                }
            }
            // INSERT ALL: one statement for Oracle, so all of its rows or none.
            using (var transaction = inner.BeginTransaction())
            {
                int rows = 0;
                foreach (var statement in statements)
                {
                    using (var command = statement.Create(inner))
                    {
                        command.Transaction = transaction;
                        rows += command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
                return rows;
            }
        }

        internal SQLiteCommand CreateQuery()
        {
            var statements = OracleSql.Translate(commandText, Parameters, BindByName);
            if (statements.Count != 1)
            {
                throw new InvalidOperationException("ORA-00933: SQL command not properly ended");
            }
            return statements[0].Create(Connection());
        }

        private SQLiteConnection Connection()
        {
            if (connection == null || connection.Inner == null)
            {
                throw new InvalidOperationException("Connection must be open for this operation");
            }
            return connection.Inner;
        }

        public void Dispose()
        {
        }
    }
}
