// Stands in for ODP.NET's OracleParameter and OracleParameterCollection (see OracleConnection.cs).
using System.Collections.Generic;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// Only a name and value; ODP.NET's also has type, direction and size.
    /// </summary>
    public class OracleParameter
    {
        internal OracleParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; private set; }

        public object Value { get; set; }
    }

    public class OracleParameterCollection
    {
        internal readonly List<OracleParameter> Items = new List<OracleParameter>();

        public OracleParameter Add(string name, object val)
        {
            var parameter = new OracleParameter(name.TrimStart(':'), val);
            Items.Add(parameter);
            return parameter;
        }
    }
}
