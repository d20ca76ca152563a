/*
 * Holds static helpers for the web layer: JSON output, SQL text for LIKE and paging, column sums
 * turned into footer rows and chart series, and the request path and cookies of
 * HttpContext.Current. The chart and footer methods build on GetColumnValue and
 * GetColumnValueToString, which give 0 or empty text for a missing column instead of throwing. The
 * HttpContext helpers return Default or null outside a request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlvaTo.Models.BaseData;

namespace AlvaTo.Utils
{
    /// <summary>
    /// 网站公共方法：json输出、查询参数、分页语句、合计行、图表数据、登录系统与cookie
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// 对象序列化为json字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJson(this object obj)
        {
            // Uses Json.NET default settings; a null object becomes the text "null".
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 查询参数转换为执行查询所用的参数数组
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        public static DbParameter[] CreateParameter(this IEnumerable<DbParameter> paras)
        {
            // ToArray copies the parameters into a new array. A null sequence throws
            // ArgumentNullException.
            return paras.ToArray();
        }

        /// <summary>
        /// 模糊查询条件：空值匹配全部(%)，否则按前缀匹配(值%)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string LikeQueryDefault(this string value)
        {
            // Whitespace-only input counts as empty. For example, "  ab " trims to "ab%", which is
            // a prefix match.
            if (string.IsNullOrWhiteSpace(value))
            {
                return "%";
            }
            return value.Trim() + "%";
        }

        /// <summary>
        /// 分页语句：sql须含ROW_NUMBER()生成的nums列，参数@begin/@end为行号范围(含两端)；
        /// 第一个结果集为当前页，第二个结果集为总行数
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static string StringToPagedDataSql(this string sql)
        {
            // The inner sql is inserted twice, once per statement. With @begin=11 and @end=20,
            // rows 11 to 20 come back, which is page 2 at 10 rows a page. The count ignores @begin
            // and @end.
            return string.Format(@"SELECT * FROM ({0}) AS paged_data WHERE nums BETWEEN @begin AND @end ORDER BY nums;
SELECT COUNT(1) FROM ({0}) AS paged_count;", sql);
        }

        /// <summary>
        /// 各行指定列的数值合计，列不存在或无行时为0
        /// </summary>
        public static object GetColumnValue(DataRow[] rows, string columnName)
        {
            // Each row's own table is checked for the column. For example, values 3 and 4.5 give
            // 7.5, and an empty array gives 0. The result is a boxed decimal.
            decimal total = 0;
            foreach (var row in rows)
            {
                if (row.Table.Columns.Contains(columnName))
                {
                    total += Extensions.TryDec(row[columnName]);
                }
            }
            return total;
        }

        /// <summary>
        /// 行指定列的数值，列不存在时为0
        /// </summary>
        public static object GetColumnValue(DataRow row, string columnName)
        {
            return GetColumnValue(new[] { row }, columnName);
        }

        /// <summary>
        /// 第一行指定列的文本，无行或列不存在时为空串
        /// </summary>
        public static string GetColumnValueToString(DataRow[] rows, string columnName)
        {
            // Only the first row is read, so a group of three rows yields the first row's text.
            return rows.Length == 0 ? string.Empty : GetColumnValueToString(rows[0], columnName);
        }

        /// <summary>
        /// 行指定列的文本，列不存在时为空串
        /// </summary>
        public static string GetColumnValueToString(DataRow row, string columnName)
        {
            return row.Table.Columns.Contains(columnName) ? Extensions.TryStr(row[columnName]) : string.Empty;
        }

        /// <summary>
        /// 表格数据转换为图表数据：按key列分组(名称取x列)，y列可为逗号分隔的多列，每列一个系列，
        /// 系列名取yTitle中对应位置的标题；小计行(ISSUBTOTALROW)不参与。
        /// pie/pie3d的数据为[名称,值]，其余图形的名称放在Categories中。
        /// </summary>
        public static ChartResponseModel DataTableToChart(this DataTable dt, string chartType, string key, string x, string y, string yTitle)
        {
            var chart = new ChartResponseModel();
            // A null or empty table, or an empty y, returns an empty chart before any grouping.
            if (dt == null || dt.Rows.Count == 0 || string.IsNullOrWhiteSpace(y))
            {
                return chart;
            }
            // With no key, rows are grouped by x, so each distinct x value becomes one point.
            if (string.IsNullOrWhiteSpace(key))
            {
                key = x;
            }

            // Subtotal rows are dropped before grouping. GroupBy keeps the order in which keys
            // first appear, so points follow the table's row order.
            var groups = dt.Rows.Cast<DataRow>()
                .Where(r => !IsSubtotalRow(r))
                .GroupBy(r => GetColumnValueToString(r, key))
                .ToList();
            // For example, "qty, amt" becomes ["qty","amt"], which produces two series.
            var yColumns = y.Split(',').Select(c => c.Trim()).ToArray();
            // Titles are not trimmed. A null yTitle becomes one empty title, so series 0 gets an
            // empty name and later series fall back to their column names.
            var yTitles = (yTitle ?? string.Empty).Split(',');
            var isPie = "pie".Equals(chartType, StringComparison.OrdinalIgnoreCase) || "pie3d".Equals(chartType, StringComparison.OrdinalIgnoreCase);

            // Categories are filled in the same group order as each series' Data, so Categories[i]
            // labels Data[i].
            if (!isPie)
            {
                foreach (var g in groups)
                {
                    chart.Categories.Add(GetColumnValueToString(g.ToArray(), x));
                }
            }
            for (int i = 0; i < yColumns.Length; i++)
            {
                var data = new List<object>();
                foreach (var g in groups)
                {
                    var value = GetColumnValue(g.ToArray(), yColumns[i]);
                    // For example, a group named "A" that sums to 12 adds ["A", 12] for pie and
                    // pie3d, and just 12 otherwise.
                    data.Add(isPie ? new object[] { GetColumnValueToString(g.ToArray(), x), value } : value);
                }
                chart.Series.Add(new { Name = i < yTitles.Length ? yTitles[i] : yColumns[i], Data = data });
            }
            return chart;
        }

        /// <summary>
        /// A row counts as a subtotal when ISSUBTOTALROW is "1" or "true" in any case. A missing
        /// column reads as empty text, which is not a subtotal.
        /// </summary>
        private static bool IsSubtotalRow(DataRow row)
        {
            var flag = GetColumnValueToString(row, "ISSUBTOTALROW");
            return flag == "1" || flag.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 明细列表的合计行：titleField列显示"合计："，sumFields各列为合计值
        /// </summary>
        public static JObject ToFooter<T>(this IList<T> rows, string titleField, params string[] sumFields)
        {
            var footer = new JObject();
            if (!string.IsNullOrEmpty(titleField))
            {
                // The label is set before the sums, so a titleField that also appears in sumFields
                // is overwritten by its total.
                footer[titleField] = "合计：";
            }
            foreach (var field in sumFields)
            {
                // GetProperty is case-sensitive and finds only public properties; field names that
                // match none are skipped without error.
                var property = typeof(T).GetProperty(field);
                if (property == null)
                {
                    continue;
                }
                // Summing an empty list gives 0. For example, two rows with Qty 2 and 3 give 5.
                footer[field] = rows.Sum(r => Extensions.TryDec(property.GetValue(r, null)));
            }
            return footer;
        }

        /// <summary>
        /// 由汇总数据生成合计行：取titleField列为"合计"的行，没有则取第一行；titleField列显示"合计："
        /// </summary>
        public static JObject ToFooter(this DataTable dt, string titleField)
        {
            var footer = new JObject();
            if (dt != null && dt.Rows.Count > 0)
            {
                // For example, rows [A, 合计] pick the second row. If no row's titleField text is
                // exactly "合计", row 0 is used.
                var row = dt.Rows.Cast<DataRow>().FirstOrDefault(r => GetColumnValueToString(r, titleField) == "合计") ?? dt.Rows[0];
                foreach (DataColumn column in dt.Columns)
                {
                    // Every column is copied. DBNull becomes a null token, and other values go
                    // through JToken.FromObject.
                    footer[column.ColumnName] = row[column] == DBNull.Value ? null : JToken.FromObject(row[column]);
                }
            }
            // The label is set even for a null or empty table, so the footer then holds only
            // "合计：".
            if (!string.IsNullOrEmpty(titleField))
            {
                footer[titleField] = "合计：";
            }
            return footer;
        }

        /// <summary>
        /// 当前请求所属的业务系统，由地址中的区域名决定：
        /// Supplier、ReportSys(Report)、Wholesale、Bills(Sheet)、Franchisee(Branch)，其余为Default
        /// </summary>
        public static CommonEnum.SystemType GetLoginSystem()
        {
            var context = HttpContext.Current;
            if (context == null)
            {
                return CommonEnum.SystemType.Default;
            }
            // "~/Supplier/Business/Order/Index" -> "Supplier"
            var path = context.Request.AppRelativeCurrentExecutionFilePath ?? string.Empty;
            // For example, "~/ReportSys/Home" gives "ReportSys", which maps to Report. An empty
            // path gives "", which maps to Default.
            var area = path.TrimStart('~', '/').Split('/')[0];
            switch (area.ToLower())
            {
                case "supplier":
                    return CommonEnum.SystemType.Supplier;
                case "reportsys":
                    return CommonEnum.SystemType.Report;
                case "wholesale":
                    return CommonEnum.SystemType.Wholesale;
                case "bills":
                    return CommonEnum.SystemType.Sheet;
                case "franchisee":
                    return CommonEnum.SystemType.Branch;
                default:
                    return CommonEnum.SystemType.Default;
            }
        }

        /// <summary>
        /// 读取cookie的值，不存在时为null
        /// </summary>
        public static string GetCookies(string name)
        {
            var cookie = GetCookie(name);
            return cookie == null ? null : cookie.Value;
        }

        /// <summary>
        /// 读取cookie中的子键值，不存在时为null
        /// </summary>
        public static string GetCookies(string name, string key)
        {
            var cookie = GetCookie(name);
            // A missing sub-key in Values returns null, the same as a missing cookie.
            return cookie == null ? null : cookie.Values[key];
        }

        private static HttpCookie GetCookie(string name)
        {
            // Outside an HTTP request there are no cookies, so this returns null and both
            // GetCookies overloads return null.
            return HttpContext.Current == null ? null : HttpContext.Current.Request.Cookies[name];
        }
    }
}
