// Stand-in for the vendor's web service (WebService.asmx), part of ExecuteQuery: the real service
// runs the batch on the customer's SQL Server; the stand-in runs it on SQLite. This turns the
// T-SQL form that the importers send,
//     IF NOT EXISTS (SELECT ...) INSERT INTO T(cols) VALUES (vals);
// into SQLite's own,
//     INSERT INTO T(cols) SELECT vals WHERE NOT EXISTS (SELECT ...);
// Other statements are passed on as they are.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WebServiceStub
{
    public static class TSqlBatch
    {
        private static readonly Regex IfNotExists = new Regex(@"^\s*IF\s+NOT\s+EXISTS\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex InsertValues = new Regex(@"^\s*(INSERT\s+INTO\s+[\w\.\[\]]+\s*\([^)]*\))\s*VALUES\s*\(", RegexOptions.IgnoreCase);

        /// <summary>
        /// The batch split into statements (on ';' outside quotes), each in SQLite's form.
        /// </summary>
        public static List<string> ToSQLite(string batch)
        {
            var statements = new List<string>();
            foreach (var statement in Split(batch))
            {
                statements.Add(Translate(statement));
            }
            return statements;
        }

        private static string Translate(string statement)
        {
            var ifMatch = IfNotExists.Match(statement);
            if (!ifMatch.Success)
            {
                return statement;
            }

            int open = ifMatch.Length - 1;
            int close = MatchingParen(statement, open);
            string condition = statement.Substring(open + 1, close - open - 1);
            string rest = statement.Substring(close + 1);

            var insertMatch = InsertValues.Match(rest);
            if (!insertMatch.Success)
            {
                throw new FormatException("Only IF NOT EXISTS (...) INSERT INTO ... VALUES (...) is understood: " + statement);
            }

            int valuesOpen = insertMatch.Length - 1;
            int valuesClose = MatchingParen(rest, valuesOpen);
            if (rest.Substring(valuesClose + 1).Trim().Length > 0)
            {
                throw new FormatException("Unexpected text after VALUES (...): " + statement);
            }
            string values = rest.Substring(valuesOpen + 1, valuesClose - valuesOpen - 1);

            return insertMatch.Groups[1].Value + " SELECT " + values + " WHERE NOT EXISTS (" + condition + ")";
        }

        private static int MatchingParen(string text, int open)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = open; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '(')
                {
                    depth++;
                }
                else if (!quoted && c == ')')
                {
                    depth--;
                    if (depth == 0)
                    {
                        return i;
                    }
                }
            }
            throw new FormatException("Unbalanced parentheses: " + text);
        }

        private static IEnumerable<string> Split(string batch)
        {
            int start = 0;
            bool quoted = false;
            for (int i = 0; i < batch.Length; i++)
            {
                char c = batch[i];
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == ';')
                {
                    string statement = batch.Substring(start, i - start);
                    if (statement.Trim().Length > 0)
                    {
                        yield return statement;
                    }
                    start = i + 1;
                }
            }
            string last = batch.Substring(start);
            if (last.Trim().Length > 0)
            {
                yield return last;
            }
        }
    }
}
