// Stand-in for SQL Server: plain stand-ins for the customer's reporting procedures (the dashboards, the company
// situation charts and the report pages of t_sys_report_web). Each is one query in Reports/<name>.sql (embedded),
// computed from the seeded tables and the parameters its caller sends; a parameter the caller leaves out is NULL,
// as a procedure's default. A header line "-- total by: a, b" or "-- page by: c" in the file sets the wrapping below.
// The common protocol of the report callers (SHParameterModel.GetParameters and the services in
// MimeLio.ReportManage.Report), written once here for every procedure called with @sum_flag:
//  @as_where  the grid's filter text (GetFilterQuery): a condition on the query's columns (Where);
//  @sum_flag '0'  the totals: one row (or one per "total by" group) with flow_count, the number of rows (or of
//      "page by" keys), and the sum of each number column; text columns and rates (*rate*, *ratio*) stay empty;
//  otherwise  page @page_id of @page_count rows (or of "page by" keys, each with all its rows).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal static class Reports
    {
        sealed class Report
        {
            public string Sql;
            public string[] TotalBy = new string[0];
            public string PageBy;
        }

        static readonly Dictionary<string, Report> All = Load();

        static Dictionary<string, Report> Load()
        {
            var all = new Dictionary<string, Report>(StringComparer.OrdinalIgnoreCase);
            var assembly = Assembly.GetExecutingAssembly();
            foreach (var resource in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".sql")))
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
                {
                    var report = new Report { Sql = reader.ReadToEnd() };
                    var total = Regex.Match(report.Sql, @"^-- total by:(.*)$", RegexOptions.Multiline);
                    if (total.Success) report.TotalBy = total.Groups[1].Value.Split(',').Select(c => c.Trim()).ToArray();
                    var page = Regex.Match(report.Sql, @"^-- page by:(.*)$", RegexOptions.Multiline);
                    if (page.Success) report.PageBy = page.Groups[1].Value.Trim();
                    all[Path.GetFileNameWithoutExtension(resource)] = report;
                }
            return all;
        }

        /// <summary>Runs the reporting procedure name; false when the stand-in does not hold it.</summary>
        internal static bool TryRun(Session session, string name, IList<SqlParameter> parameters, List<StatementResult> results)
        {
            if (!All.TryGetValue(name, out var report)) return false;
            var arguments = parameters.Cast<DbParameter>().ToList();
            foreach (Match m in Regex.Matches(Regex.Replace(report.Sql, "--.*", ""), @"@\w+"))
                if (!arguments.Any(p => string.Equals(p.ParameterName, m.Value, StringComparison.OrdinalIgnoreCase)))
                    arguments.Add(new SqlParameter(m.Value, DBNull.Value));
            var asWhere = Value(parameters, "as_where");
            var rows = session.Execute(report.Sql, arguments).Last(r => r.Rows != null).Rows;
            if (!string.IsNullOrWhiteSpace(asWhere)) rows = Where(session, rows, asWhere);
            var sumFlag = Value(parameters, "sum_flag");
            if (sumFlag == "0") rows = Totals(rows, report);
            else if (sumFlag != null) rows = Page(rows, report, Convert.ToInt64(Value(parameters, "page_id") ?? "1"), Convert.ToInt64(Value(parameters, "page_count") ?? int.MaxValue.ToString()));
            results.Add(new StatementResult { Verb = "SELECT", Rows = rows });
            return true;
        }

        /// <summary>
        /// The rows that meet the grid's filter, held in a table typed as the procedure's result: a number column is
        /// compared with a quoted value as a number (pos_amt >= '1900'), as SQL Server converts the text.
        /// </summary>
        static ResultSet Where(Session session, ResultSet rows, string asWhere)
        {
            var columns = rows.Names.Select((n, i) => ", \"" + n + "\" " + (rows.Rows.Any(r => IsNumber(r[i])) ? "numeric" : "varchar"));
            session.Execute("CREATE TABLE #as_where (row_index int" + string.Concat(columns) + ")", null);
            try
            {
                var insert = "INSERT INTO #as_where VALUES (@c" + string.Join(", @c", Enumerable.Range(0, rows.Names.Length + 1)) + ")";
                for (int i = 0; i < rows.Rows.Count; i++)
                    session.Execute(insert, new object[] { i }.Concat(rows.Rows[i]).Select((v, c) => (DbParameter)new SqlParameter("@c" + c, v ?? DBNull.Value)).ToList());
                var kept = session.Execute("SELECT row_index FROM #as_where WHERE " + asWhere, null).Last().Rows.Rows;
                return new ResultSet { Names = rows.Names, DeclaredTypes = rows.DeclaredTypes, Rows = kept.Select(k => rows.Rows[Convert.ToInt32(k[0])]).ToList() };
            }
            finally { session.Execute("DROP TABLE #as_where", null); }
        }

        static ResultSet Totals(ResultSet rows, Report report)
        {
            var groupBy = report.TotalBy.Select(c => Array.IndexOf(rows.Names, c)).ToArray();
            var totals = new ResultSet { Names = rows.Names.Concat(new[] { "flow_count" }).ToArray(), DeclaredTypes = rows.DeclaredTypes.Concat(new[] { "int" }).ToArray() };
            var count = Keys(rows, report).Count;
            foreach (var group in rows.Rows.GroupBy(r => string.Join("\u0001", groupBy.Select(i => r[i]))))
            {
                var total = new object[totals.Names.Length];
                for (int i = 0; i < rows.Names.Length; i++)
                {
                    if (groupBy.Contains(i)) total[i] = group.First()[i];
                    else if (!Regex.IsMatch(rows.Names[i], "rate|ratio", RegexOptions.IgnoreCase) && group.Any(r => IsNumber(r[i])))
                        total[i] = group.Sum(r => IsNumber(r[i]) ? Math.Round(Convert.ToDecimal(r[i]), 4) : 0m);
                }
                total[rows.Names.Length] = count;
                totals.Rows.Add(total);
            }
            if (totals.Rows.Count == 0) totals.Rows.Add(new object[totals.Names.Length - 1].Concat(new object[] { 0 }).ToArray());
            return totals;
        }

        static ResultSet Page(ResultSet rows, Report report, long pageId, long pageCount)
        {
            var keys = Keys(rows, report);
            var page = new HashSet<object>(keys.Skip((int)Math.Min(int.MaxValue, (Math.Max(pageId, 1) - 1) * pageCount)).Take((int)Math.Min(int.MaxValue, pageCount)));
            var key = KeyOf(rows, report);
            return new ResultSet { Names = rows.Names, DeclaredTypes = rows.DeclaredTypes, Rows = rows.Rows.Where(r => page.Contains(key(r))).ToList() };
        }

        /// <summary>The rows' keys in order: their "page by" values, or the rows themselves.</summary>
        static List<object> Keys(ResultSet rows, Report report) => rows.Rows.Select(KeyOf(rows, report)).Distinct().ToList();

        static Func<object[], object> KeyOf(ResultSet rows, Report report)
        {
            var i = report.PageBy == null ? -1 : Array.IndexOf(rows.Names, report.PageBy);
            return r => i < 0 ? r : r[i];
        }

        static bool IsNumber(object v) => v is long || v is int || v is double || v is decimal;

        static string Value(IList<SqlParameter> parameters, string name)
        {
            var v = parameters.FirstOrDefault(p => string.Equals((p.ParameterName ?? "").TrimStart('@'), name, StringComparison.OrdinalIgnoreCase))?.Value;
            return v == null || v is DBNull ? null : Convert.ToString(v).Trim();
        }
    }
}
