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
        public void Job55_ExportAndPrintTakeTheReportsColumnsAndEveryRow()
        {
            Page("/ReportSys/Report/CommonReportList");
            var columns = "[[{\"field\":\"branch_name\",\"title\":\"门店\"},{\"field\":\"pos_amt\",\"title\":\"销售金额\",\"formatter\":\"utils.formatAmount\"}]]";
            var form = new Dictionary<string, string>
            {
                ["GridTitle"] = "门店达成", ["PrintTitle"] = "门店达成", ["ShowTitle"] = "门店达成", ["GridColumns"] = columns,
                ["QueryAddress"] = "Report/BranchQuery/GetAnnualBusinessData", ["Filter"] = Filter(Reports + "BranchQuery/AnnualBusiness", "Year=2019")
            };
            var export = PostForm("/ReportSys/Report/ExportExcel", form);
            Assert.Equal("application/vnd.ms-excel", export.Content.Headers.ContentType.MediaType);
            Assert.Contains("<th >门店</th><th >销售金额</th>", Text(export));

            var key = (string)JObject.Parse(Post("/ReportSys/Report/SaveReportPrintCache", form))["Data"];
            Assert.Contains("/ReportSys/Report/GetReportPrintCache", Page("/ReportSys/Report/Index?Key=" + key));
            var print = JObject.Parse(Post("/ReportSys/Report/GetReportPrintCache", new Dictionary<string, string> { ["Key"] = key }))["Data"];
            Assert.Equal("门店达成", (string)print["title"]);
            Assert.Contains("<th >销售金额</th>", (string)print["value"]);
            Assert.Equal("打印数据超时或丢失。", (string)JObject.Parse(Post("/ReportSys/Report/GetReportPrintCache", new Dictionary<string, string>()))["Message"]);

            // the export asks the service for every row (it took 100 before)
            form["QueryAddress"] = "Report/AchievingSalesRate/GetReportByBranch";
            form["Filter"] = Filter(Reports + "AchievingSalesRate/ByBranch", "Year=2019");
            var call = Refused("/ReportSys/Report/ExportExcel", form);
            Assert.Equal("pr_rpt_achieve_branch", call.Procedure);
            Assert.Equal(int.MaxValue.ToString(), call["@page_count"]);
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
        public void Job57_BranchQueryReportsReachTheirProcedures()
        {
            var history = Refused(Reports + "BranchQuery/GetHistoryYearData", Grid(Filter(Reports + "BranchQuery/HistoryYear", "Year=2019", "BranchNo=001")));
            Assert.Equal("pr_rpt_history_year", history.Procedure);
            Assert.Equal(new[] { "2019", "001", AsWhere, "1001", "0", int.MaxValue.ToString() },
                new[] { "@beginDate", "@bigcls_no", "@as_where", "@oper_id", "@page_id", "@page_count" }.Select(n => history[n]));
            var promotion = Refused(Reports + "BranchQuery/GetItemPromotionData", Grid(Filter(Reports + "BranchQuery/ItemPromotion", "beginDate=2019-03-01", "endDate=2019-03-31")));
            Assert.Equal(new[] { "2019-03-01", "2019-03-31" }, new[] { promotion["@beginDate"], promotion["@endDate"] });

            var pages = new Dictionary<string, string>
            {
                ["HistoryYear"] = "pr_rpt_history_year", ["AnnualBusiness"] = "pr_rpt_annual_business", ["AnnualCls"] = "pr_rpt_annual_cls",
                ["YearBusiness"] = "pr_rpt_year_business", ["SaleMonth"] = "pr_rpt_sale_month", ["MonthBusiness"] = "pr_rpt_month_business",
                ["MonthCls"] = "pr_rpt_month_cls", ["SaleWeek"] = "pr_rpt_sale_week", ["MonthPromotion"] = "pr_rpt_month_promotion",
                ["ItemPromotion"] = "pr_rpt_item_promotion"
            };
            foreach (var p in pages)
            {
                Assert.Contains("value=\"/ReportSys/Reports/BranchQuery/" + p.Key + "\"", Page(Reports + "BranchQuery/" + p.Key));
                var chart = Refused(Reports + "BranchQuery/Get" + p.Key + "ForChart", Chart(Filter(Reports + "BranchQuery/" + p.Key, "Month=2019-03", "BranchNo=002")));
                Assert.Equal(p.Value, chart.Procedure);
                Assert.Equal(new[] { "1", int.MaxValue.ToString() }, new[] { chart["@page_id"], chart["@page_count"] });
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
        public void Job60_ComprehensiveReportsListTheSeededSalesReceiptsAndPromotionsOfTheirFilter()
        {
            string Day(DateTime d) => d.ToString("yyyy-MM-dd");
            var month = DateTime.Today.AddDays(1 - DateTime.Today.Day);
            string begin = Day(month), today = Day(DateTime.Today), last = Day(month.AddMonths(-1)), lastEnd = Day(month.AddDays(-1));
            // the grid (page 1) lists the rows the seed gives for the filter, its total is their count and its footer their
            // sums; the chart takes the same rows, a category per x key
            void Check(string report, string data, string chart, string x, string key, string y, string[] columns, string expected, bool storeRule, params string[] fields)
            {
                string Norm(string v) => decimal.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n) ? n.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture) : v ?? "";
                var rules = JArray.Parse(Filter(Reports + "Comprehensive/" + report, fields));
                if (!storeRule) rules.RemoveAt(rules.Count - 1);
                var grid = JObject.Parse(Post(Reports + "Comprehensive/" + data, new Dictionary<string, string> { ["page"] = "1", ["rows"] = "50", ["filter"] = rules.ToString() }));
                var rows = (JArray)grid["rows"];
                var want = _site.Query(expected).Split('\n').Select(l => string.Join("|", l.Split('|').Select(Norm))).ToArray();
                Assert.True(want.Length > 0 && want[0] != "", report + " has no seeded rows for " + string.Join(", ", fields));
                Assert.Equal(want, rows.Select(r => string.Join("|", columns.Select(c => Norm((string)r[c])))));
                Assert.Equal(want.Length, (int)grid["total"]);
                foreach (var c in columns.Where(c => rows[0][c].Type == JTokenType.Integer || rows[0][c].Type == JTokenType.Float))
                    Assert.Equal(rows.Sum(r => (decimal)r[c]), (decimal)grid["footer"][0][c]);
                var drawn = JObject.Parse(Post(Reports + "Comprehensive/" + chart, new Dictionary<string, string>
                    { ["filter"] = rules.ToString(), ["chartType"] = "column", ["x"] = x, ["y"] = y, ["yTitle"] = "值" }));
                var groups = rows.GroupBy(r => (string)r[key]).ToList();
                Assert.Equal(groups.Select(g => (string)g.First()[x]), drawn["Categories"].Select(c => (string)c));
                Assert.Equal(groups.Select(g => g.Sum(r => (decimal)r[y])), drawn["Series"][0]["Data"].Select(d => (decimal)d));
            }
            const string sales = " from t_rm_daysum d join t_bd_item_info i on i.item_no = d.item_no join t_bd_branch_info b on b.branch_no = d.branch_no ";
            const string amounts = "sum(d.sale_amt - d.ret_amt), sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price)";

            // daily sales: each store's sections on the day, with their receipts
            foreach (var (day, store) in new[] { (begin, "%"), (today, "002") })
                Check("DailySales", "GetDailySalesData", "GetDailySalesForChart", "branch_name", "branch_no", "pos_amt",
                    new[] { "branch_no", "branch_name", "bigdept_clsno", "bigdept_clsname", "pos_amt", "pos_profit", "pos_sum" },
                    "select d.branch_no, b.branch_name, i.item_deptclsno, c.item_deptclsname, " + amounts + ", (select count(*) from t_standin_pos_flow f " +
                    "join t_bd_item_info fi on fi.item_no = f.item_no where f.branch_no = d.branch_no and fi.item_deptclsno = i.item_deptclsno and f.oper_date like '" + day + "%')" +
                    sales + "join t_bd_item_deptcls c on c.item_deptclsno = i.item_deptclsno where d.oper_date like '" + day + "%' and d.branch_no like '" + store + "' " +
                    "group by d.branch_no, i.item_deptclsno order by d.branch_no, i.item_deptclsno", true, "BeginDate=" + day, "BranchNo=" + (store == "%" ? "" : store));
            // monthly sales: each store's month of the date sent
            foreach (var (day, store) in new[] { (begin, "%"), (last, "003") })
                Check("SalesMonthly", "GetSalesMonthlyData", "GetSalesMonthlyForChart", "branch_name", "branch_no", "pos_profit",
                    new[] { "branch_no", "branch_name", "pos_amt", "pos_profit", "pos_sum" },
                    "select d.branch_no, b.branch_name, " + amounts + ", (select count(*) from t_standin_pos_flow f where f.branch_no = d.branch_no and f.oper_date like '" + day.Substring(0, 7) + "%')" +
                    sales + "where d.oper_date like '" + day.Substring(0, 7) + "%' and d.branch_no like '" + store + "' group by d.branch_no order by d.branch_no",
                    true, "BeginDate=" + day, "BranchNo=" + (store == "%" ? "" : store));
            // customer price bands: the receipts of the dates by amount (no store column for the grid's store rule)
            foreach (var (from, to, store) in new[] { (begin, today, "%"), (last, lastEnd, "001") })
                Check("SingleCustomerPriceAnalysis", "GetSingleCustomerPriceAnalysisData", "GetSingleCustomerPriceAnalysisForChart", "pos_price_level", "pos_price_level", "pos_sum",
                    new[] { "pos_price_level", "pos_sum", "pos_amt" },
                    "select case when sale_amt < 20 then '0-20' when sale_amt < 50 then '20-50' when sale_amt < 100 then '50-100' else '100以上' end as band, count(*), sum(sale_amt) " +
                    "from t_standin_pos_flow where substr(oper_date, 1, 10) between '" + from + "' and '" + to + "' and branch_no like '" + store + "' group by band order by min(sale_amt)",
                    false, "BeginDate=" + from, "EndDate=" + to, "BranchNo=" + (store == "%" ? "" : store));
            // promotions: the sales of goods on a current special price (seed_report_d.sql) within the dates
            foreach (var (from, item) in new[] { (begin, "%"), (Day(DateTime.Today.AddDays(-30)), "6902001") })
                Check("PromotionGoodsAnalysis", "GetPromotionGoodsAnalysisData", "GetPromotionGoodsAnalysisDataForChart", "branch_name", "branch_no", "pos_amt",
                    new[] { "branch_no", "branch_name", "item_no", "item_name", "supcust_name", "pos_amt", "pos_profit" },
                    "select d.branch_no, b.branch_name, d.item_no, i.item_name, s.sup_name, " + amounts + sales + "join t_bd_supcust_info s on s.supcust_no = d.supcust_no " +
                    "where exists (select 1 from t_rm_spec_price p where p.branch_no = d.branch_no and p.item_no = d.item_no and d.oper_date between p.start_date and p.end_date) " +
                    "and substr(d.oper_date, 1, 10) between '" + from + "' and '" + today + "' and d.item_no like '" + item + "' group by d.branch_no, d.item_no order by d.branch_no, d.item_no",
                    true, "BeginDate=" + from, "EndDate=" + today, "GoodsNo=" + (item == "%" ? "" : item));
            Page(Reports + "Comprehensive/PromotionGoodsAnalysis");
        }

        [Fact]
        public void Job61_ExceptionReportsListStockWithoutSalesAndGoodsSoldBelowCost()
        {
            string Day(DateTime d) => d.ToString("yyyy-MM-dd");
            var month = DateTime.Today.AddDays(1 - DateTime.Today.Day);
            string begin = Day(month), today = Day(DateTime.Today), last = Day(month.AddMonths(-1)), lastEnd = Day(month.AddDays(-1));
            // as in job 60: grid rows, total and footer sums from the seed, and the chart from the rows
            void Check(string report, string data, string chart, string x, string key, string y, string[] columns, string expected, params string[] fields)
            {
                string Norm(string v) => decimal.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n) ? n.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture) : v ?? "";
                var filter = Filter(Reports + "Exception/" + report, fields);
                var grid = JObject.Parse(Post(Reports + "Exception/" + data, new Dictionary<string, string> { ["page"] = "1", ["rows"] = "50", ["filter"] = filter }));
                var rows = (JArray)grid["rows"];
                var want = _site.Query(expected).Split('\n').Select(l => string.Join("|", l.Split('|').Select(Norm))).ToArray();
                Assert.True(want.Length > 0 && want[0] != "", report + " has no seeded rows for " + string.Join(", ", fields));
                Assert.Equal(want, rows.Select(r => string.Join("|", columns.Select(c => Norm((string)r[c])))));
                Assert.Equal(want.Length, (int)grid["total"]);
                Assert.Equal(rows.Sum(r => (decimal)r[y]), (decimal)grid["footer"][0][y]);
                var drawn = JObject.Parse(Post(Reports + "Exception/" + chart, new Dictionary<string, string>
                    { ["filter"] = filter, ["chartType"] = "column", ["x"] = x, ["y"] = y, ["yTitle"] = "值" }));
                var groups = rows.GroupBy(r => (string)r[key]).ToList();
                Assert.Equal(groups.Select(g => (string)g.First()[x] ?? ""), drawn["Categories"].Select(c => (string)c));
                Assert.Equal(groups.Select(g => g.Sum(r => (decimal)r[y])), drawn["Series"][0]["Data"].Select(d => (decimal)d));
            }

            // goods in stock at a store (00%, the grid's store rule) that it did not sell within the dates
            foreach (var (end, supplier, section, big) in new[] { (today, "%", "%", ""), ("", "S002", "20", "02") })
                Check("NoSaleGoods", "GetNoSaleGoodsData", "GetNoSaleGoodsForChart", "branch_name", "branch_no", "stock_qty",
                    new[] { "branch_no", "dept_clsname", "bigcls_name", "item_no", "item_name", "supcust_name", "stock_qty" },
                    "select k.branch_no, dc.item_deptclsname, c.item_clsname, k.item_no, i.item_name, s.sup_name, sum(k.stock_qty) from t_im_branch_stock k " +
                    "join t_bd_item_info i on i.item_no = k.item_no left join t_bd_item_deptcls dc on dc.item_deptclsno = i.item_deptclsno " +
                    "left join t_bd_item_cls c on c.item_clsno = substr(i.item_clsno, 1, 2) left join t_bd_supcust_info s on s.supcust_no = i.main_supcust " +
                    "where k.item_no not in (select d.item_no from t_rm_daysum d where d.branch_no = k.branch_no and d.sale_qty > 0 and substr(d.oper_date, 1, 10) between '" + begin + "' and '" + (end == "" ? "9999" : end) + "') " +
                    "and k.branch_no like '00%' and ifnull(i.main_supcust, '') like '" + supplier + "' and ifnull(i.item_deptclsno, '') like '" + section + "' and i.item_clsno like '" + big + "%' " +
                    "group by k.branch_no, k.item_no having sum(k.stock_qty) > 0 order by k.branch_no, k.item_no",
                    "BeginDate=" + begin, "EndDate=" + end, "SupcustNo=" + supplier.Trim('%'), "SectionNo=" + section.Trim('%'), "BigclsNo=" + big);
            // goods a store sold below cost (seed_report_d.sql: 6909001 at 001 and 002) within the dates
            foreach (var (from, to, store, big, item) in new[] { (begin, today, "%", "", "%"), (last, lastEnd, "002", "01", "6909001") })
                Check("NegativeMargin", "GetNegativeMarginData", "GetNegativeMarginForChart", "item_name", "item_no", "pos_profit",
                    new[] { "branch_no", "branch_name", "item_clsname", "item_no", "item_name", "pos_amt", "pos_profit" },
                    "select d.branch_no, b.branch_name, c.item_clsname, d.item_no, i.item_name, sum(d.sale_amt - d.ret_amt), sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) " +
                    "from t_rm_daysum d join t_bd_item_info i on i.item_no = d.item_no join t_bd_branch_info b on b.branch_no = d.branch_no left join t_bd_item_cls c on c.item_clsno = i.item_clsno " +
                    "where substr(d.oper_date, 1, 10) between '" + from + "' and '" + to + "' and d.branch_no like '" + store + "' and d.item_no like '" + item + "' and i.item_clsno like '" + big + "%' " +
                    "group by d.branch_no, d.item_no having sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price) < 0 order by d.branch_no, d.item_no",
                    "BeginDate=" + from, "EndDate=" + to, "BranchNo=" + store.Trim('%'), "BigclsNo=" + big, "GoodsNo=" + item.Trim('%'));
            Page(Reports + "Exception/NegativeMargin");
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
