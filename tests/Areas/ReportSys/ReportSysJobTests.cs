using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Backend.Tests.Web;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.Web.SiteRequests;

namespace Backend.Tests.Areas.ReportSys
{
    /// <summary>
    /// The report system (ReportSys area, jobs 51-63) over HTTP against the started site, signed in as the
    /// seeded report user R00001 (operator 1001; t_sys_report_web rows and picker data in
    /// stubs/SqlServer/seed_report.sql). The report data comes from the customer's stored procedures,
    /// which the stand-in does not hold (error 2812): those tests read the call in the stand-in's console,
    /// which names the procedure looked up for the page's Url and the parameters the service computed from the request.
    /// </summary>
    [Collection("Web site")]
    public class ReportSysJobTests
    {
        private const string Reports = "/ReportSys/Reports/";
        private readonly SiteFixture _site;
        private readonly HttpClient _client;

        public ReportSysJobTests(SiteFixture site)
        {
            _site = site;
            _client = site.SignedIn("R00001");
        }

        private string Page(string path)
        {
            var response = Get(_client, path);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return Text(response);
        }

        private HttpResponseMessage PostForm(string path, IDictionary<string, string> form) => SiteRequests.PostForm(_client, path, form);

        private string Post(string path, IDictionary<string, string> form) => Text(PostForm(path, form));

        /// <summary>The filter rules a report page sends: its fields ("Field=Value", group 0) and the advanced
        /// rule branch_no begins with 00 (group -9999).</summary>
        private static string Filter(string url, params string[] fields)
        {
            var rules = new JArray(new JObject { ["Field"] = "Url", ["Value"] = url, ["Operator"] = "eq" });
            foreach (var f in fields)
                rules.Add(new JObject { ["Field"] = f.Split('=')[0], ["Value"] = f.Substring(f.IndexOf('=') + 1), ["Operator"] = "eq" });
            rules.Add(new JObject { ["Field"] = "branch_no", ["Value"] = "00", ["Operator"] = "bw", ["Group"] = -9999, ["Index"] = 1, ["Connector"] = "and" });
            return rules.ToString();
        }

        private static Dictionary<string, string> Grid(string filter) =>
            new Dictionary<string, string> { ["page"] = "2", ["rows"] = "15", ["filter"] = filter };

        private static Dictionary<string, string> Chart(string filter) =>
            new Dictionary<string, string> { ["filter"] = filter, ["chartType"] = "column", ["x"] = "branch_name", ["y"] = "1_pos_amt", ["yTitle"] = "金额" };

        /// <summary>The stored procedure call the stand-in refused while the request ran: its name and parameters.</summary>
        private Call Refused(string path, IDictionary<string, string> form)
        {
            var before = _site.ServerLog().Length;
            PostForm(path, form);
            var match = Regex.Matches(_site.ServerLog().Substring(before), @"Msg 2812: Could not find stored procedure '[^']*'\. Call: (\S+)([^\r\n]*)")
                .Cast<Match>().LastOrDefault();
            Assert.True(match != null, "no stored procedure reached the database for " + path);
            return new Call(match.Groups[1].Value, match.Groups[2].Value);
        }

        private sealed class Call
        {
            public readonly string Procedure;
            private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

            public Call(string procedure, string parameters)
            {
                Procedure = procedure;
                foreach (Match p in Regex.Matches(parameters, @"(@\w+)=('(?:[^']|'')*'|[^\s,]+)"))
                {
                    var v = p.Groups[2].Value;
                    _parameters[p.Groups[1].Value] = v == "NULL" ? null : v.StartsWith("'") ? v.Substring(1, v.Length - 2).Replace("''", "'") : v;
                }
            }

            public string this[string name] => _parameters.TryGetValue(name, out var v) ? v : throw new KeyNotFoundException(Procedure + " has no " + name);
            public bool Has(string name) => _parameters.ContainsKey(name);
        }

        private const string AsWhere = "(branch_no like '00%' )";

        // ---- jobs ----

        [Fact]
        public void Job51_ReportCenterOpensFromTheMenuWithItsPortal()
        {
            Assert.Contains("/ReportSys/Home/Index", Post("/Account/GetMenu", new Dictionary<string, string>()));
            var center = Page("/ReportSys/Home/Index");
            Assert.Contains("href=\"/ReportSys/Reports/BranchQuery/HistoryYear\"", center);
            Assert.Contains("id=\"view-data-111\" value=\"null\"", center);
            Assert.Contains("/ReportSys/Common/GetIndexTotal", Page("/ReportSys/Home/PortalIndex"));

            var total = Refused("/ReportSys/Common/GetIndexTotal", new Dictionary<string, string> { ["branch"] = "001", ["type"] = "2" });
            Assert.Equal("pr_rep_sale_total_query", total.Procedure);
            Assert.Equal(new[] { "1001", "2", "001" }, new[] { total["@oper_id"], total["@query_type"], total["@branch_no"] });
            Assert.Equal("pr_rep_sale_num_query", Refused("/ReportSys/Common/GetIndexChart", new Dictionary<string, string> { ["branch"] = "001" }).Procedure);
        }

        [Fact]
        public void Job52_PickersFindStoresGoodsAndSheets()
        {
            foreach (var view in new[] { "SelectCommon", "GridFilter", "SelectChart" }) Page("/ReportSys/Common/" + view);
            JObject Pick(string type, string sub, string keyCode, int rows = 20)
            {
                var rules = new JArray(new JObject { ["Field"] = "type", ["Value"] = type }, new JObject { ["Field"] = "sub", ["Value"] = sub },
                                       new JObject { ["Field"] = "keyCode", ["Value"] = keyCode });
                return JObject.Parse(Post("/ReportSys/Common/GetCommonData", new Dictionary<string, string> { ["page"] = "1", ["rows"] = rows.ToString(), ["filter"] = rules.ToString() }));
            }
            // stores only (no warehouse, property 2 or 3), paged by branch_no
            const string stores = "from t_bd_branch_info where property <> '2' and property <> '3'";
            var page = Pick("Branch", "noWarehouse", "%", 2);
            Assert.Equal(int.Parse(_site.Query("select count(*) " + stores)), (int)page["TotalRecordCount"]);
            Assert.Equal(_site.Query("select branch_no " + stores + " order by branch_no limit 2").Split('\n'), page["data"].Select(d => (string)d["No"]));
            Assert.Contains("009", Pick("Branch", "all", "%")["data"].Select(d => (string)d["No"]));
            Assert.Equal(new[] { "6901001", "6901002" }, Pick("Goods", "all", "690100%")["data"].Select(d => (string)d["No"]));
            Assert.Equal(new[] { "PI00010002", "PI00010001" }, Pick("Sheet", "ReceivingSummary", "PI0001%")["data"].Select(d => (string)d["No"]));
            Assert.Equal(0, (int)Pick("Unknown", "all", "%")["TotalRecordCount"]);

            var all = JObject.Parse(Post("/ReportSys/Common/GetBranchAll", new Dictionary<string, string>()));
            Assert.Equal(_site.Query("select branch_no " + stores + " order by branch_no").Split('\n'), all["Data"].Select(d => (string)d["No"]).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void Job53_QueryConditionsAreSavedForTheReportUrl()
        {
            const string url = Reports + "Exception/NegativeMargin";
            var saved = "[{\"Field\":\"BranchNo\",\"Value\":\"002\",\"Operator\":\"eq\"}]";
            Assert.True((bool)JObject.Parse(Post("/ReportSys/Common/SaveReportQuery", new Dictionary<string, string> { ["QueryAddress"] = url, ["Filter"] = saved }))["Success"]);

            var report = JObject.Parse(Post("/ReportSys/Common/LoadReportWeb", new Dictionary<string, string> { ["url"] = url }))["Data"];
            Assert.Equal("负毛利统计", (string)report["ReportShowName"]);
            Assert.Equal("pr_rpt_negative_margin", (string)report["ExeProcedure"]);
            Assert.Equal(saved, (string)report["QueryCondition"]);
            var unknown = JObject.Parse(Post("/ReportSys/Common/LoadReportWeb", new Dictionary<string, string> { ["url"] = Reports + "Nothing/Here" }));
            Assert.Equal("未找到对象", (string)unknown["Message"]);
        }

        [Fact]
        public void Job54_ColumnSettingsAreKeptPerOperatorAndCleared()
        {
            Page("/ReportSys/Common/ColumnSetting");
            var columns = "[[{\"field\":\"sheet_no\",\"title\":\"单号\"},{\"field\":\"sheet_amt\",\"title\":\"金额\"}]]";
            JArray Settings() => (JArray)JObject.Parse(Post("/ReportSys/Common/GetColSettingList",
                new Dictionary<string, string> { ["ReportName"] = "收货汇总表", ["GridColumns"] = columns }))["rows"];
            Assert.All(Settings(), s => Assert.True((bool)s["IsDisplay"]));

            var changed = "[{\"Titlelabel\":\"单号\",\"Columncode\":\"sheet_no\",\"Headname\":\"收货单号\",\"IsDisplay\":true,\"IsPrint\":true}," +
                          "{\"Titlelabel\":\"金额\",\"Columncode\":\"sheet_amt\",\"Headname\":\"金额\",\"IsDisplay\":false,\"IsPrint\":false}]";
            var save = JObject.Parse(Post("/ReportSys/Common/SaveColSetting", new Dictionary<string, string> { ["ReportName"] = "收货汇总表", ["GridID"] = "grid", ["ColSettings"] = changed }));
            Assert.Equal("保存成功!", (string)save["Message"]);
            Assert.Equal("1001", _site.Query("select distinct oper_id from t_sys_sheet_detail_info where main_name = '收货汇总表'"));
            var kept = Settings();
            Assert.Equal("收货单号", (string)kept[0]["Headname"]);
            Assert.False((bool)kept[1]["IsDisplay"]);

            var clear = JObject.Parse(Post("/ReportSys/Common/ClearColSetting", new Dictionary<string, string> { ["ReportName"] = "收货汇总表", ["ColSettings"] = changed }));
            Assert.Equal("单号", (string)clear["Data"][0]["Headname"]);
            Assert.All(Settings(), s => Assert.True((bool)s["IsDisplay"]));
        }

        [Fact]
        public void Job55_ExportAndPrintCarryEveryRowOfTheReportWithItsFooter()
        {
            Page("/ReportSys/Report/CommonReportList");
            var year = DateTime.Now.ToString("yyyy");
            var columns = "[[{\"field\":\"branch_name\",\"title\":\"门店\"},{\"field\":\"pos_amt\",\"title\":\"销售金额\",\"formatter\":\"utils.formatAmount\"}]]";
            var form = new Dictionary<string, string>
            {
                ["GridTitle"] = "年度经营", ["PrintTitle"] = "年度经营", ["ShowTitle"] = "年度经营", ["GridColumns"] = columns,
                ["QueryAddress"] = "Report/BranchQuery/GetAnnualBusinessData", ["Filter"] = Filter(Reports + "BranchQuery/AnnualBusiness", "Year=" + year)
            };
            // the seed's stores and amounts of this year (pr_rpt_annual_business), as "name|amount" lines
            var stores = _site.Query("select b.branch_name, sum(d.sale_amt - d.ret_amt) from t_rm_daysum d join t_bd_branch_info b on b.branch_no = d.branch_no" +
                                     " where substr(d.oper_date, 1, 4) = '" + year + "' group by d.branch_no order by d.branch_no").Split('\n');
            Assert.Equal(3, stores.Length);
            decimal Amount(string text) => decimal.Parse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
            string Line(string name, string amount) => name + "|" + Amount(amount).ToString("0.00");
            // a table's rows (number in the first cell) and footer (empty first cell), each as "cell|cell"
            string[] Cells(string row) => Regex.Matches(row, @"<td[^>]*>(.*?)</td>").Cast<Match>().Skip(1).Select(m => m.Groups[1].Value).ToArray();
            string[] Rows(string html, string numbered) => Regex.Matches(html, "<tr>" + numbered + "(.*?)</tr>").Cast<Match>()
                .Select(m => Cells("<td></td>" + m.Groups[1].Value)).Select(c => Line(c[0], c[1])).ToArray();
            var expected = stores.Select(s => Line(s.Split('|')[0], s.Split('|')[1])).ToArray();
            var sum = stores.Sum(s => Amount(s.Split('|')[1])).ToString("0.00");

            var export = PostForm("/ReportSys/Report/ExportExcel", form);
            Assert.Equal("application/vnd.ms-excel", export.Content.Headers.ContentType.MediaType);
            var sheet = Text(export);
            Assert.Contains("<th >门店</th><th >销售金额</th>", sheet);
            Assert.Equal(expected, Rows(sheet, @"<td align='center'>\d+</td>"));
            Assert.Equal(new[] { "合计：|" + sum }, Rows(sheet, "<td></td>"));

            var key = (string)JObject.Parse(Post("/ReportSys/Report/SaveReportPrintCache", form))["Data"];
            Assert.Contains("/ReportSys/Report/GetReportPrintCache", Page("/ReportSys/Report/Index?Key=" + key));
            var print = JObject.Parse(Post("/ReportSys/Report/GetReportPrintCache", new Dictionary<string, string> { ["Key"] = key }))["Data"];
            Assert.Equal("年度经营", (string)print["title"]);
            var printed = (string)print["value"];
            Assert.Contains("<th >销售金额</th>", printed);
            Assert.Equal(expected, Rows(printed, @"<td>\d+</td>"));
            Assert.Equal(new[] { "合计：|" + sum }, Regex.Matches(printed, "<tr class='FooterTR'>(.*?)</tr>").Cast<Match>().Select(m => Cells(m.Groups[1].Value)).Select(c => Line(c[0], c[1])));
            Assert.Equal("打印数据超时或丢失。", (string)JObject.Parse(Post("/ReportSys/Report/GetReportPrintCache", new Dictionary<string, string>()))["Message"]);

            // the export asks the service for every row, not a page: the weeks of each store last month (pr_rpt_sale_week)
            var lastMonth = DateTime.Now.AddMonths(-1).ToString("yyyy-MM");
            form["QueryAddress"] = "Report/BranchQuery/GetSaleWeekData";
            form["Filter"] = Filter(Reports + "BranchQuery/SaleWeek", "Month=" + lastMonth);
            var weeks = _site.Query("select b.branch_name, sum(d.sale_amt - d.ret_amt) from t_rm_daysum d join t_bd_branch_info b on b.branch_no = d.branch_no" +
                                    " where substr(d.oper_date, 1, 7) = '" + lastMonth + "' group by d.branch_no, (cast(substr(d.oper_date, 9, 2) as int) - 1) / 7" +
                                    " order by d.branch_no, (cast(substr(d.oper_date, 9, 2) as int) - 1) / 7").Split('\n');
            Assert.True(weeks.Length >= 12, "a month has four weeks or more at each of three stores");
            var weekly = Text(PostForm("/ReportSys/Report/ExportExcel", form));
            Assert.Equal(weeks.Select(s => Line(s.Split('|')[0], s.Split('|')[1])), Rows(weekly, @"<td align='center'>\d+</td>"));
            Assert.Equal(new[] { "合计：|" + weeks.Sum(s => Amount(s.Split('|')[1])).ToString("0.00") }, Rows(weekly, "<td></td>"));
        }

        [Fact]
        public void Job56_SalesAchievementRateReachesItsProcedures()
        {
            var page = Page(Reports + "AchievingSalesRate/ByClass");
            Assert.Contains("name=\"Year\"", page);
            Assert.Contains("name=\"TypeNo\"", page);
            Assert.Contains("value=\"/ReportSys/Reports/AchievingSalesRate/ByClass\"", page);

            // an empty branch is sent as % (all stores)
            var filter = Filter(Reports + "AchievingSalesRate/ByClass", "Year=2019", "BranchNo=", "TypeNo=01");
            var data = Refused(Reports + "AchievingSalesRate/GetDataByClass", Grid(filter));
            Assert.Equal("pr_rpt_achieve_cls", data.Procedure);
            Assert.Equal(new[] { "1001", "0", "0", "15", AsWhere, "%", "2019", "01" },
                new[] { "@oper_id", "@sum_flag", "@page_id", "@page_count", "@as_where", "@branch_no", "@oper_nm", "@bigcls_no" }.Select(n => data[n]));
            var chart = Refused(Reports + "AchievingSalesRate/GetDataByClassForChart", Chart(filter));
            Assert.Equal(new[] { "2", "1", int.MaxValue.ToString() }, new[] { chart["@sum_flag"], chart["@page_id"], chart["@page_count"] });

            Assert.Equal("pr_rpt_achieve_branch", Refused(Reports + "AchievingSalesRate/GetDataByBranchForChart", Chart(Filter(Reports + "AchievingSalesRate/ByBranch"))).Procedure);
            Assert.Equal("pr_rpt_achieve_dept", Refused(Reports + "AchievingSalesRate/GetDataByDeptForChart", Chart(Filter(Reports + "AchievingSalesRate/ByDept"))).Procedure);
        }

        [Fact]
        public void Job57_BranchQueryReportsListTheSeededSalesWithFooterAndChart()
        {
            var now = DateTime.Now;
            string year = now.ToString("yyyy"), lastYear = now.AddYears(-1).ToString("yyyy");
            string month = now.ToString("yyyy-MM"), lastMonth = now.AddMonths(-1).ToString("yyyy-MM");
            const string sales = " from t_rm_daysum d join t_bd_item_info i on i.item_no = d.item_no where d.branch_no in ('001', '002', '003') and ";
            const string promoted = " and exists (select 1 from t_rm_spec_price p where p.branch_no = d.branch_no and p.item_no = d.item_no" +
                                    " and substr(d.oper_date, 1, 10) between substr(p.start_date, 1, 10) and substr(p.end_date, 1, 10))";
            // the grid's filter: the page's fields, and one advanced rule on a column of the result (group -9999)
            string Rules(string page, string column, string begins, params string[] fields)
            {
                var rules = new JArray(new JObject { ["Field"] = "Url", ["Value"] = Reports + "BranchQuery/" + page, ["Operator"] = "eq" });
                foreach (var f in fields) rules.Add(new JObject { ["Field"] = f.Split('=')[0], ["Value"] = f.Substring(f.IndexOf('=') + 1), ["Operator"] = "eq" });
                rules.Add(new JObject { ["Field"] = column, ["Value"] = begins, ["Operator"] = "bw", ["Group"] = -9999, ["Index"] = 1, ["Connector"] = "and" });
                return rules.ToString();
            }
            // the amounts of a grid row: "<key>" => pos_amt, or "<key>/<prefix>" => <prefix>_pos_amt for the pages that
            // pivot months (1_pos_amt ...) or stores (001_pos_amt ...) into columns; empty cells of a pivot are left out
            IEnumerable<KeyValuePair<string, decimal>> Amounts(JToken row, string key) =>
                ((JObject)row).Properties().Select(p => Regex.Match(p.Name, @"^(?:(\d+)_)?pos_amt$")).Where(m => m.Success)
                    .Select(m => new KeyValuePair<string, decimal>(string.Join(",", key.Split(',').Select(k => (string)row[k])) + (m.Groups[1].Success ? "/" + m.Groups[1].Value : ""), (decimal)row[m.Value]))
                    .Where(a => !a.Key.Contains("/") || a.Value != 0);
            string Listed(IEnumerable<KeyValuePair<string, decimal>> a) =>
                string.Join("; ", a.OrderBy(e => e.Key, StringComparer.Ordinal).Select(e => e.Key + "=" + e.Value.ToString("0.####")));
            var cases = new[]
            {
                // page, fields, grid rule (column begins with), row key, chart x/y, the seed's amounts per key
                new { Page = "HistoryYear", Fields = new[] { "Year=" + year, "BranchNo=" }, Rule = "branch_no|00", Key = "branch_no", X = "branch_name", Y = now.Month + "_pos_amt",
                      Sql = "d.branch_no || '/' || cast(substr(d.oper_date, 6, 2) as int), sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 4) = '" + year + "'" },
                new { Page = "HistoryYear", Fields = new[] { "Year=" + lastYear, "BranchNo=002" }, Rule = "branch_no|00", Key = "branch_no", X = "branch_name", Y = "3_pos_amt",
                      Sql = "d.branch_no || '/' || cast(substr(d.oper_date, 6, 2) as int), sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 4) = '" + lastYear + "' and d.branch_no = '002'" },
                new { Page = "AnnualBusiness", Fields = new[] { "Year=" + year }, Rule = "branch_no|00", Key = "branch_no", X = "branch_name", Y = "pos_amt",
                      Sql = "d.branch_no, sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 4) = '" + year + "'" },
                new { Page = "AnnualCls", Fields = new[] { "Year=" + year }, Rule = "cls_code|0", Key = "cls_code", X = "cls_name", Y = "pos_amt",
                      Sql = "substr(i.item_clsno, 1, 2), sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 4) = '" + year + "'" },
                new { Page = "YearBusiness", Fields = new[] { "Year=" + year }, Rule = "branch_no|00", Key = "branch_no", X = "branch_name", Y = now.Month + "_pos_amt",
                      Sql = "d.branch_no || '/' || cast(substr(d.oper_date, 6, 2) as int), sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 4) = '" + year + "'" },
                new { Page = "SaleMonth", Fields = new[] { "Month=" + month }, Rule = "branch_no|00", Key = "branch_no", X = "branch_name", Y = "pos_amt",
                      Sql = "d.branch_no, sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 7) = '" + month + "'" },
                new { Page = "MonthBusiness", Fields = new[] { "Month=" + month }, Rule = "branch_no|00", Key = "branch_no", X = "branch_name", Y = "pos_amt",
                      Sql = "d.branch_no, sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 7) = '" + month + "'" },
                new { Page = "MonthCls", Fields = new[] { "Month=" + month }, Rule = "cls_code|0", Key = "cls_code", X = "cls_name", Y = "pos_amt",
                      Sql = "substr(i.item_clsno, 1, 2), sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 7) = '" + month + "'" },
                new { Page = "MonthCls", Fields = new[] { "Month=" + lastMonth, "BranchNo=003" }, Rule = "cls_code|02", Key = "cls_code", X = "cls_name", Y = "pos_amt",
                      Sql = "substr(i.item_clsno, 1, 2), sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 7) = '" + lastMonth + "' and d.branch_no = '003' and i.item_clsno like '02%'" },
                new { Page = "SaleWeek", Fields = new[] { "Month=" + month }, Rule = "branch_no|00", Key = "branch_no,week_no", X = "branch_name", Y = "pos_amt",
                      Sql = "d.branch_no || ',' || ((cast(substr(d.oper_date, 9, 2) as int) - 1) / 7 + 1), sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 7) = '" + month + "'" },
                new { Page = "MonthPromotion", Fields = new[] { "Month=" + month }, Rule = "branch_no|00", Key = "branch_no", X = "branch_name", Y = "pos_amt",
                      Sql = "d.branch_no, sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 7) = '" + month + "'" + promoted },
                new { Page = "MonthPromotion", Fields = new[] { "Month=" + lastMonth }, Rule = "branch_no|00", Key = "branch_no", X = "branch_name", Y = "pos_amt",
                      Sql = "d.branch_no, sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 7) = '" + lastMonth + "'" + promoted },
                new { Page = "ItemPromotion", Fields = new[] { "beginDate=" + now.ToString("yyyy-MM-01"), "endDate=" + now.ToString("yyyy-MM-dd") }, Rule = "branch_no|00", Key = "item_no", X = "item_name", Y = "002_pos_amt",
                      Sql = "d.item_no || '/' || d.branch_no, sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 10) between '" + now.ToString("yyyy-MM-01") + "' and '" + now.ToString("yyyy-MM-dd") + "'" + promoted },
            };
            foreach (var c in cases)
            {
                var what = c.Page + " " + string.Join(" ", c.Fields);
                Assert.Contains("value=\"/ReportSys/Reports/BranchQuery/" + c.Page + "\"", Page(Reports + "BranchQuery/" + c.Page));
                var filter = Rules(c.Page, c.Rule.Split('|')[0], c.Rule.Split('|')[1], c.Fields);
                var grid = JObject.Parse(Post(Reports + "BranchQuery/Get" + c.Page + "Data", new Dictionary<string, string> { ["page"] = "1", ["rows"] = "50", ["filter"] = filter }));
                var rows = (JArray)grid["rows"];
                var expected = _site.Query("select " + c.Sql + " group by 1 order by 1").Split('\n').Where(l => l != "")
                    .Select(l => l.Split('|')).ToDictionary(l => l[0], l => decimal.Parse(l[1], System.Globalization.CultureInfo.InvariantCulture));
                Assert.True(expected.Count > 0, "the seed has no sales for " + what);
                var amounts = rows.SelectMany(r => Amounts(r, c.Key)).ToList();
                Assert.Equal(Listed(expected), Listed(amounts));
                // total: the rows (stores, classes, store weeks, items) of the page; the footer adds up the rows
                Assert.Equal(rows.Count, (int)grid["total"]);
                Assert.Equal(expected.Keys.Select(k => k.Split('/')[0]).Distinct().Count(), rows.Count);
                var footer = (JObject)grid["footer"][0];
                Assert.Equal("合计：", (string)footer[c.X]);
                Assert.Equal(amounts.Sum(a => a.Value), footer.Properties().Where(p => Regex.IsMatch(p.Name, @"^(\d+_)?pos_amt$")).Sum(p => (decimal)p.Value));

                // the chart: a category per row (store, class, item), its value the rows' y
                var chart = JObject.Parse(Post(Reports + "BranchQuery/Get" + c.Page + "ForChart",
                    new Dictionary<string, string> { ["filter"] = filter, ["chartType"] = "column", ["x"] = c.X, ["y"] = c.Y, ["yTitle"] = "金额" }));
                var named = rows.Where(r => (decimal?)r[c.Y] != 0m).GroupBy(r => (string)r[c.X]).ToList();
                Assert.True(named.Count > 0, "no chart data for " + what);
                Assert.Equal(named.Select(g => g.Key), chart["Categories"].Select(n => (string)n));
                Assert.Equal(named.Select(g => g.Sum(r => (decimal)r[c.Y])), chart["Series"][0]["Data"].Select(v => (decimal)v));
            }
        }

        [Fact]
        public void Job58_CashQueryTakesTheMonthAsYearAndMonth()
        {
            Assert.Contains("name=\"OperNo\"", Page(Reports + "CashQuery/List"));
            var call = Refused(Reports + "CashQuery/GetData", Grid(Filter(Reports + "CashQuery/List", "OperNo=1003", "BranchNo=001", "Month=2019-03")));
            Assert.Equal("pr_zendalio_test1", call.Procedure);
            Assert.Equal(new[] { "1003", "001", "201903", "2", "15" }, new[] { "@oper_id", "@branch_no", "@oper_nm", "@page_id", "@page_count" }.Select(n => call[n]));

            var wrongMonth = PostForm(Reports + "CashQuery/GetData", Grid(Filter(Reports + "CashQuery/List", "Month=2019-13")));
            Assert.Equal(HttpStatusCode.InternalServerError, wrongMonth.StatusCode);
            Assert.Contains("String was not recognized as a valid DateTime.", Text(wrongMonth));

            Assert.Contains("/ReportSys/Reports/CashQuery/GetDemoData", Page(Reports + "CashQuery/List2"));
        }

        [Fact]
        public void Job59_CompanySituationDashboardReachesItsProcedures()
        {
            Page(Reports + "CompanySituation/Index");
            var sale = Refused(Reports + "CompanySituation/GetSaleInfo", new Dictionary<string, string>());
            Assert.Equal("pr_rep_sale_info", sale.Procedure);
            Assert.Equal("1", sale["@flag_no"]);
            var charts = new Dictionary<string, string>
            {
                ["GetHotItem"] = "pr_rpt_hot_item", ["GetBranchInfoForChart"] = "pr_rep_sale_branch_info", ["GetHalfyearSaleInfoForChart"] = "pr_rep_halfyear_sale_info",
                ["GetTimesaleInfoForChart"] = "pr_rep_timesale_info", ["GetVipInfoForChart"] = "pr_rep_vip_info", ["GetClsSaleForChart"] = "pr_rpt_cls_sale",
                ["GetVipSaleForChart"] = "pr_rpt_vip_sale", ["GetPlanSaleForChart"] = "pr_rpt_plan_sale", ["GetPaySaleForChart"] = "pr_rpt_pay_sale"
            };
            foreach (var c in charts)
                Assert.Equal(c.Value, Refused(Reports + "CompanySituation/" + c.Key, new Dictionary<string, string>()).Procedure);
        }

        [Fact]
        public void Job60_ComprehensiveAnalysisSendsEachReportsDates()
        {
            var promotion = Refused(Reports + "Comprehensive/GetPromotionGoodsAnalysisData",
                Grid(Filter(Reports + "Comprehensive/PromotionGoodsAnalysis", "BeginDate=2019-03-01", "EndDate=2019-03-31", "BranchNo=")));
            Assert.Equal("pr_rpt_promotion_goods", promotion.Procedure);
            Assert.Equal(new[] { "2019-03-01", "2019-03-31", "%", "%", AsWhere, "1001", "0", int.MaxValue.ToString() },
                new[] { "@beginDate", "@endDate", "@item_no", "@branch_no", "@as_where", "@oper_id", "@page_id", "@page_count" }.Select(n => promotion[n]));

            var pages = new Dictionary<string, string[]>
            {
                ["DailySales"] = new[] { "GetDailySalesForChart", "pr_rpt_daily_sales" },
                ["SingleCustomerPriceAnalysis"] = new[] { "GetSingleCustomerPriceAnalysisForChart", "pr_rpt_customer_price" },
                ["PromotionGoodsAnalysis"] = new[] { "GetPromotionGoodsAnalysisDataForChart", "pr_rpt_promotion_goods" },
                ["SalesMonthly"] = new[] { "GetSalesMonthlyForChart", "pr_rpt_sales_monthly" }
            };
            foreach (var p in pages)
            {
                Page(Reports + "Comprehensive/" + p.Key);
                var chart = Refused(Reports + "Comprehensive/" + p.Value[0], Chart(Filter(Reports + "Comprehensive/" + p.Key, "BeginDate=2019-03-02")));
                Assert.Equal(p.Value[1], chart.Procedure);
                Assert.Equal("2019-03-02", chart["@beginDate"]);
            }
        }

        [Fact]
        public void Job61_ExceptionAnalysisSendsItsFilters()
        {
            var noSale = Refused(Reports + "Exception/GetNoSaleGoodsData",
                Grid(Filter(Reports + "Exception/NoSaleGoods", "BeginDate=2019-03-01", "SupcustNo=S001", "SectionNo=10")));
            Assert.Equal("pr_rpt_no_sale_goods", noSale.Procedure);
            Assert.Equal(new[] { "2019-03-01", "S001", "10", "%", "%" },
                new[] { "@beginDate", "@supcust_no", "@dept_clsno", "@bigcls_no", "@item_no" }.Select(n => noSale[n]));
            Assert.False(noSale.Has("@endDate"));

            Page(Reports + "Exception/NegativeMargin");
            var margin = Refused(Reports + "Exception/GetNegativeMarginForChart", Chart(Filter(Reports + "Exception/NegativeMargin", "GoodsNo=6901001")));
            Assert.Equal("pr_rpt_negative_margin", margin.Procedure);
            Assert.Equal("6901001", margin["@item_no"]);
            Assert.False(margin.Has("@supcust_no"));
        }

        [Fact]
        public void Job62_PurchasingSalesAndDistributionReportsReachTheirProcedures()
        {
            var transfer = Refused(Reports + "InvoicingAndDistribution/GetMonthlyBranchTransferSumData",
                Grid(Filter(Reports + "InvoicingAndDistribution/MonthlyBranchTransferSum", "OtherBranchNo=002", "OrderNo=MO00010001")));
            Assert.Equal("pr_rpt_branch_transfer", transfer.Procedure);
            Assert.Equal(new[] { "002", "MO00010001", "%" }, new[] { "@d_branch_no", "@orderNo", "@item_no" }.Select(n => transfer[n]));
            var month = Refused(Reports + "InvoicingAndDistribution/GetMonthInvoicingStatementsData",
                Grid(Filter(Reports + "InvoicingAndDistribution/MonthInvoicingStatements", "Month=2019-03", "TypeNo=01")));
            Assert.Equal(new[] { "201903", "01" }, new[] { month["@oper_nm"], month["@bigcls_no"] });

            var pages = new Dictionary<string, string[]>
            {
                ["SupplierDeliveryStatus"] = new[] { "GetSupplierDeliveryStatusForChart", "pr_rpt_supplier_delivery" },
                ["MonthlyBranchTransferSum"] = new[] { "GetMonthlyBranchTransferSumForChart", "pr_rpt_branch_transfer" },
                ["ReceivingSummary"] = new[] { "GetReceivingSummaryForChart", "pr_rpt_receiving_summary" },
                ["MonthInvoicingStatements"] = new[] { "GetMonthInvoicingStatementsForData", "pr_rpt_month_invoicing" },
                ["InventoryCorrectionsDaily"] = new[] { "GetInventoryCorrectionsDailyForChart", "pr_rpt_stock_correct" }
            };
            foreach (var p in pages)
            {
                Page(Reports + "InvoicingAndDistribution/" + p.Key);
                Assert.Equal(p.Value[1], Refused(Reports + "InvoicingAndDistribution/" + p.Value[0], Chart(Filter(Reports + "InvoicingAndDistribution/" + p.Key))).Procedure);
            }
        }

        [Fact]
        public void Job63_MonthPerformanceTellsTypeFromSectionByItsUrl()
        {
            Assert.Contains("/ReportSys/Reports/MonthPerformance/ByType", Page(Reports + "MonthPerformance/Index"));
            var branch = Refused(Reports + "MonthPerformance/GetDataByBranch", Grid(Filter(Reports + "MonthPerformance/ByBranch", "Month=2019-03")));
            Assert.Equal("pr_rpt_month_per_branch", branch.Procedure);
            Assert.Equal(new[] { "201903", "%", "0" }, new[] { branch["@oper_nm"], branch["@branch_no"], branch["@sum_flag"] });

            Page(Reports + "MonthPerformance/ByType");
            var type = Refused(Reports + "MonthPerformance/GetDataByType", Grid(Filter(Reports + "MonthPerformance/ByType", "Month=2019-03", "TypeNo=01")));
            Assert.Equal("pr_rpt_month_per_type", type.Procedure);
            Assert.Equal("01", type["@bigcls_no"]);
            Assert.False(type.Has("@bigdept_clsno"));
            Page(Reports + "MonthPerformance/BySection");
            var section = Refused(Reports + "MonthPerformance/GetDataBySectionForChart", Chart(Filter(Reports + "MonthPerformance/BySection", "SectionNo=")));
            Assert.Equal("pr_rpt_month_per_section", section.Procedure);
            Assert.Equal("%", section["@bigdept_clsno"]);
            Assert.False(section.Has("@bigcls_no"));

            var wrongMonth = PostForm(Reports + "MonthPerformance/GetDataByBranch", Grid(Filter(Reports + "MonthPerformance/ByBranch", "Month=201903")));
            Assert.Contains("String was not recognized as a valid DateTime.", Text(wrongMonth));
        }

        // ---- rules ----

        [Theory]
        [InlineData("pie", "[[\"饼干\",80.0],[\"洗涤\",50.0]]", "[]")]
        [InlineData("column", "[80.0,50.0]", "[\"饼干\",\"洗涤\"]")]
        public void ChartSeriesComeFromTheTable(string chartType, string data, string categories)
        {
            // CashQuery's demo chart sums t_rm_daysum of 2017-02..04 by second-level class (the May row is left out)
            var chart = JObject.Parse(Post(Reports + "CashQuery/GetDemoData",
                new Dictionary<string, string> { ["chartType"] = chartType, ["x"] = "item_clsname", ["y"] = "sale_amt" }));
            Assert.Equal(data, chart["Series"]["Data"].ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal(categories, chart["Categories"].ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
