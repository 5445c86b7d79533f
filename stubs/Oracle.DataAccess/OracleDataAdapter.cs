// Stands in for ODP.NET's OracleDataAdapter (see OracleConnection.cs): fills a DataSet from the
// command's SELECT, run on the SQLite file.
using System.Data;
using System.Data.SQLite;

namespace Oracle.DataAccess.Client
{
    public class OracleDataAdapter
    {
        private readonly OracleCommand selectCommand;

        public OracleDataAdapter(OracleCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        public int Fill(DataSet dataSet)
        {
            using (var command = selectCommand.CreateQuery())
            using (var adapter = new SQLiteDataAdapter(command))
            {
                return adapter.Fill(dataSet);
            }
        }
    }
}
