// Stand-in for SQL Server: SELECT ... INTO a table (also after WITH), which SQLite does not have. The table is
// made with the declared types of the query's columns as a LIMIT 0 probe of the query reports them (so a
// datetime stays datetime); a column the query computes, which has none, is typed from the values it gives
// (bigint, float or varchar). Then INSERT ... SELECT fills it, and the row count comes back as SQL Server gives
// it. #t and ##t become TEMP tables of the session.
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed partial class Session
    {
        /// <summary>Runs the statement when it is a SELECT ... INTO; false when it is not one.</summary>
        bool TrySelectInto(List<Token> tokens, IList<DbParameter> parameters, List<StatementResult> results)
        {
            int first = tokens.FindIndex(x => !x.Trivia);
            if (first < 0 || !tokens[first].Is("SELECT") && !tokens[first].Is("WITH")) return false;
            // the SELECT of the statement itself (after the common table expressions of WITH), and its INTO
            int select = -1, into = -1, depth = 0;
            for (int j = first; j < tokens.Count && into < 0; j++)
            {
                var x = tokens[j];
                if (x.IsPunct("(")) depth++;
                else if (x.IsPunct(")")) depth--;
                else if (depth != 0 || x.Kind != TokenKind.Word) continue;
                else if (select < 0 && (x.Is("INSERT") || x.Is("UPDATE") || x.Is("DELETE"))) return false;
                else if (select < 0 && x.Is("SELECT")) select = j;
                else if (select >= 0 && x.Is("INTO")) into = j;
                else if (select >= 0 && (x.Is("FROM") || x.Is("WHERE") || x.Is("UNION"))) break;
            }
            int nameEnd = into < 0 ? -1 : TSqlBatch.NextSig(tokens, into);
            if (nameEnd < 0) return false;
            while (nameEnd + 2 < tokens.Count && tokens[nameEnd + 1].IsPunct(".")) nameEnd += 2;
            var name = tokens[nameEnd].Text.Trim('[', ']', '"');
            var table = "\"" + name.Replace("\"", "\"\"") + "\"";
            var query = tokens.Take(into).Concat(tokens.Skip(nameEnd + 1)).ToList();
            var sql = "SELECT * FROM (" + TSqlRewriter.Rewrite(query) + ")";

            var columns = new List<string>();
            var types = new List<string>();
            using (var cmd = Command(sql + " LIMIT 0", parameters))
            using (var reader = cmd.ExecuteReader())
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    columns.Add("\"" + reader.GetName(i).Replace("\"", "\"\"") + "\"");
                    types.Add(reader.GetDataTypeName(i));
                }
            var computed = Enumerable.Range(0, columns.Count).Where(i => string.IsNullOrEmpty(types[i])).ToList();
            if (computed.Count > 0)
                using (var cmd = Command("SELECT " + string.Join(", ", computed.Select(i => "group_concat(DISTINCT typeof(" + columns[i] + "))")) + " FROM (" + sql + ")", parameters))
                using (var reader = cmd.ExecuteReader())
                    if (reader.Read())
                        for (int k = 0; k < computed.Count; k++)
                            types[computed[k]] = TypeOfValues(reader.IsDBNull(k) ? "" : reader.GetString(k));
            try
            {
                var create = "CREATE " + (name.StartsWith("#") ? "TEMP " : "") + "TABLE " + table + " (" + string.Join(", ", columns.Select((c, i) => c + " " + types[i])) + ")";
                using (var cmd = Command(create, null)) cmd.ExecuteNonQuery();
            }
            catch (SqliteException e) when (e.Message.Contains("already exists"))
            {
                throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
            }
            using (var cmd = Command("INSERT INTO " + table + " " + sql, parameters))
                results.Add(new StatementResult { Verb = "SELECT INTO", Count = cmd.ExecuteNonQuery() });
            return true;
        }

        /// <summary>A declared type for a computed column from the storage classes of its values ("integer,real", ...).</summary>
        static string TypeOfValues(string classes)
        {
            var found = classes.Split(',').Where(c => c != "" && c != "null").Distinct().ToList();
            if (found.Count == 0) return "";
            if (found.All(c => c == "integer")) return "bigint";
            if (found.All(c => c == "integer" || c == "real")) return "float";
            return found.Count == 1 && found[0] == "text" ? "varchar" : "";
        }
    }
}
