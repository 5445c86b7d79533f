// Part of the Oracle.DataAccess.dll stand-in (see OracleConnection.cs): turns an Oracle statement
// into SQLite statements. ":name" bind variables become SQLite parameters (bound by name or by
// position, as OracleCommand.BindByName says); the multi-table insert
// "INSERT ALL INTO t(cols) VALUES (...) INTO ... <subquery>" becomes one
// "INSERT INTO t(cols) SELECT ... FROM (<subquery>)" per INTO clause. DUAL is a view made on Open.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Text.RegularExpressions;

namespace Oracle.DataAccess.Client
{
    internal class OracleStatement
    {
        internal string Text;
        internal readonly List<KeyValuePair<string, object>> Values = new List<KeyValuePair<string, object>>();

        internal SQLiteCommand Create(SQLiteConnection connection)
        {
            var command = new SQLiteCommand(Text, connection);
            foreach (var value in Values)
            {
                command.Parameters.AddWithValue(value.Key, value.Value ?? DBNull.Value);
            }
            return command;
        }
    }

    internal static class OracleSql
    {
        /// <summary>
        /// Only INSERT ALL is rewritten; Oracle's INSERT FIRST reaches SQLite unchanged, and
        /// conditional WHEN clauses get no special handling here.
        /// </summary>
        private static readonly Regex InsertAll = new Regex(@"^\s*INSERT\s+ALL\b", RegexOptions.IgnoreCase);

        internal static List<OracleStatement> Translate(string sql, OracleParameterCollection parameters, bool bindByName)
        {
            var pieces = new List<string>();
            var match = InsertAll.Match(sql);
            if (match.Success)
            {
                pieces.AddRange(SplitInsertAll(sql.Substring(match.Length)));
            }
            else
            {
                pieces.Add(sql);
            }
            var statements = new List<OracleStatement>();
            int position = 0;
            foreach (var piece in pieces)
            {
                statements.Add(Bind(piece, parameters, bindByName, ref position));
            }
            return statements;
        }

        private static List<string> SplitInsertAll(string body)
        {
            var intos = FindKeywords(body, "INTO");
            var selects = FindKeywords(body, "SELECT");
            if (intos.Count == 0 || selects.Count == 0 || selects[0] < intos[0])
            {
                // ODP.NET reports ORA errors as OracleException; this stub throws
                // InvalidOperationException carrying the ORA code and message instead.
                throw new InvalidOperationException("ORA-00926: missing VALUES keyword");
            }
            int subqueryStart = selects[0];
            string subquery = body.Substring(subqueryStart).Trim();
            var result = new List<string>();
            for (int i = 0; i < intos.Count && intos[i] < subqueryStart; i++)
            {
                int end = i + 1 < intos.Count && intos[i + 1] < subqueryStart ? intos[i + 1] : subqueryStart;
                string clause = body.Substring(intos[i] + 4, end - intos[i] - 4);
                var values = FindKeywords(clause, "VALUES");
                string target = (values.Count > 0 ? clause.Substring(0, values[0]) : clause).Trim();
                string columns = "*";
                if (values.Count > 0)
                {
                    columns = clause.Substring(values[0] + 6).Trim();
                    if (!columns.StartsWith("(") || !columns.EndsWith(")"))
                    {
                        throw new InvalidOperationException("ORA-00917: missing comma");
                    }
                    columns = columns.Substring(1, columns.Length - 2);
                }
                // Each INTO clause gets its own copy of the subquery, so SQLite evaluates it once
                // per clause, whereas Oracle evaluates an INSERT ALL subquery once for all its
                // INTO clauses.
                result.Add("INSERT INTO " + target + " SELECT " + columns + " FROM (" + subquery + ")");
            }
            return result;
        }

        // Replaces each ":name" outside literals and comments by a SQLite parameter.
        private static OracleStatement Bind(string sql, OracleParameterCollection parameters, bool bindByName, ref int position)
        {
            var statement = new OracleStatement();
            var text = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                int skip = SkipQuoted(sql, i);
                if (skip > i)
                {
                    text.Append(sql, i, skip - i);
                    i = skip;
                    continue;
                }
                char c = sql[i];
                if (c == ':' && i + 1 < sql.Length && IsNameStart(sql[i + 1]) && (i == 0 || sql[i - 1] != ':'))
                {
                    int start = i + 1;
                    int end = start;
                    while (end < sql.Length && IsNamePart(sql[end]))
                    {
                        end++;
                    }
                    string name = sql.Substring(start, end - start);
                    OracleParameter parameter = bindByName ? Find(parameters, name) :
                        position < parameters.Items.Count ? parameters.Items[position] : null;
                    if (parameter == null)
                    {
                        throw new InvalidOperationException("ORA-01008: not all variables bound");
                    }
                    string key = "@p" + position;
                    position++;
                    statement.Values.Add(new KeyValuePair<string, object>(key, parameter.Value));
                    text.Append(key);
                    i = end;
                    continue;
                }
                text.Append(c);
                i++;
            }
            statement.Text = text.ToString();
            return statement;
        }

        private static OracleParameter Find(OracleParameterCollection parameters, string name)
        {
            foreach (var parameter in parameters.Items)
            {
                if (string.Equals(parameter.ParameterName, name, StringComparison.OrdinalIgnoreCase))
                {
                    return parameter;
                }
            }
            return null;
        }

        // Positions of a keyword at the top level (outside brackets, literals and comments).
        private static List<int> FindKeywords(string sql, string keyword)
        {
            var found = new List<int>();
            int depth = 0;
            int i = 0;
            while (i < sql.Length)
            {
                int skip = SkipQuoted(sql, i);
                if (skip > i)
                {
                    i = skip;
                    continue;
                }
                char c = sql[i];
                if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if (depth == 0 && (i == 0 || !IsNamePart(sql[i - 1]))
                    && string.Compare(sql, i, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) == 0
                    && (i + keyword.Length == sql.Length || !IsNamePart(sql[i + keyword.Length])))
                {
                    found.Add(i);
                    i += keyword.Length;
                    continue;
                }
                i++;
            }
            return found;
        }

        // The index after a literal, quoted name or comment starting at i; i when there is none.
        private static int SkipQuoted(string sql, int i)
        {
            char c = sql[i];
            if (c == '\'' || c == '"')
            {
                int j = i + 1;
                while (j < sql.Length)
                {
                    if (sql[j] == c)
                    {
                        if (j + 1 < sql.Length && sql[j + 1] == c)
                        {
                            j += 2;
                            continue;
                        }
                        return j + 1;
                    }
                    j++;
                }
                return sql.Length;
            }
            if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
            {
                int end = sql.IndexOf('\n', i);
                return end < 0 ? sql.Length : end;
            }
            if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
            {
                int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                return end < 0 ? sql.Length : end + 2;
            }
            return i;
        }

        private static bool IsNameStart(char c)
        {
            return char.IsLetter(c) || c == '_';
        }

        private static bool IsNamePart(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';
        }
    }
}
