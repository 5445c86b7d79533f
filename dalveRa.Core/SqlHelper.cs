/*
 * Runs SQL on a new connection for each call, which is opened and then closed before the method
 * returns. Stored-procedure calls ask the server for the procedure's parameter list through
 * DeriveParameters, which costs one extra round trip per call, and then fill the values by
 * position. The CommandType overloads run commandText with no parameters.
 */
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Data-access helper on System.Data.SqlClient. Stored procedure calls take their parameter
/// values in the procedure's own order; the names and types are read from the server.
/// </summary>
public static class SqlHelper
{
    public static DataSet ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
    {
        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            connection.Open();
            SqlCommand command = PrepareProcedure(connection, spName, parameterValues);
            DataSet ds = new DataSet();
            // The connection is already open, so Fill leaves it alone. The filled DataSet keeps
            // its rows in memory after the connection is disposed.
            new SqlDataAdapter(command).Fill(ds);
            return ds;
        }
    }

    public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
    {
        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            connection.Open();
            return PrepareProcedure(connection, spName, parameterValues).ExecuteScalar();
        }
    }

    public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText)
    {
        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            connection.Open();
            return new SqlCommand(commandText, connection) { CommandType = commandType }.ExecuteScalar();
        }
    }

    public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText)
    {
        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            connection.Open();
            return new SqlCommand(commandText, connection) { CommandType = commandType }.ExecuteNonQuery();
        }
    }

    private static SqlCommand PrepareProcedure(SqlConnection connection, string spName, object[] parameterValues)
    {
        SqlCommand command = new SqlCommand(spName, connection) { CommandType = CommandType.StoredProcedure };
        // DeriveParameters queries the server for the procedure's parameters, including its return
        // value and any output parameters.
        SqlCommandBuilder.DeriveParameters(command);
        int i = 0;
        foreach (SqlParameter parameter in command.Parameters)
        {
            // The return value takes no input, so it is skipped without using up one of the
            // supplied values.
            if (parameter.Direction == ParameterDirection.ReturnValue)
            {
                continue;
            }
            // Values are matched in order, with null and missing values becoming DBNull and extra
            // values ignored. For example, (5, null) for @id, @name gives @id = 5 and @name =
            // DBNull.
            parameter.Value = i < parameterValues.Length ? parameterValues[i] ?? System.DBNull.Value : System.DBNull.Value;
            i++;
        }
        return command;
    }
}
