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

            // the dashboard (pr_rep_sale_total_query): the stores' sales (t_rm_daysum) from the first day of the period
            // (type 1 today, 2 this week from Monday, 3 this month), their profit over the purchase price, the till
            // receipts (t_standin_pos_flow) and the store's share of all stores' sales
            decimal R(decimal v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);
            var today = DateTime.Today;
            foreach (var (type, since, branch) in new[] { ("1", today, "%"), ("2", today.AddDays(-(((int)today.DayOfWeek + 6) % 7)), "001"), ("3", today.AddDays(1 - today.Day), "002") })
            {
                var from = since.ToString("yyyy-MM-dd");
                var seed = _site.Query("select sum(d.sale_amt - d.ret_amt), sum((d.sale_qty - d.ret_qty) * i.price), " +
                    "(select count(*) from t_standin_pos_flow where oper_date >= '" + from + "' and branch_no like '" + branch + "'), " +
                    "(select sum(sale_amt - ret_amt) from t_rm_daysum where oper_date >= '" + from + "') " +
                    "from t_rm_daysum d join t_bd_item_info i on i.item_no = d.item_no where d.oper_date >= '" + from + "' and d.branch_no like '" + branch + "'")
                    .Split('|').Select(v => decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                var data = JObject.Parse(Post("/ReportSys/Common/GetIndexTotal", new Dictionary<string, string> { ["branch"] = branch, ["type"] = type }))["Data"];
                Assert.True(seed[0] > 0 && seed[2] > 0, "no sales seeded since " + from);
                Assert.Equal(new[] { R(seed[0]), R(seed[0] - seed[1]), seed[2], R(seed[1]), R(100 * seed[0] / seed[3]) },
                    new[] { "pos_amt", "porfit_amt", "pos_sum", "ys_amt", "pos_amt_rate" }.Select(f => (decimal)data[f]));
            }
            // the chart (pr_rep_sale_num_query): yesterday's and today's till receipts of the store, hour by hour
            var receipts = _site.Query("select substr(oper_date, 1, 10), substr(oper_date, 12, 2), count(*) from t_standin_pos_flow where branch_no = '002' and oper_date >= '" +
                today.AddDays(-1).ToString("yyyy-MM-dd") + "' group by 1, 2").Split('\n').Select(l => l.Split('|')).ToArray();
            int[] Hours(DateTime day) => Enumerable.Range(0, 24).Select(h => receipts.Where(r => r[0] == day.ToString("yyyy-MM-dd") && int.Parse(r[1]) == h).Sum(r => int.Parse(r[2]))).ToArray();
            var chart = JObject.Parse(Post("/ReportSys/Common/GetIndexChart", new Dictionary<string, string> { ["branch"] = "002" }));
            Assert.Equal(new[] { "昨日客单量", "今日客单量" }, chart["Series"].Select(x => (string)x["name"]));
            Assert.Equal(Hours(today.AddDays(-1)), chart["Series"][0]["data"].Select(v => (int)v));
            Assert.Equal(Hours(today), chart["Series"][1]["data"].Select(v => (int)v));
            Assert.True(Hours(today).Sum() > 0);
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
        public void Job59_CompanySituationDashboardShowsTheSeededSalesOfTheMonth()
        {
            Page(Reports + "CompanySituation/Index");
            decimal Dec(string v) => decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
            decimal R(decimal v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);
            JToken Answer(string action) => JObject.Parse(Post(Reports + "CompanySituation/" + action, new Dictionary<string, string>()));
            string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");
            var month = DateTime.Today.ToString("yyyy-MM-01");
            var halfYear = DateTime.Today.AddMonths(-5).ToString("yyyy-MM-01");

            // 销售概况: yesterday's and today's receipts and sales, today's sales per receipt, this month's sales
            var q = _site.Query("select (select count(*) from t_standin_pos_flow where oper_date like '" + Day(-1) + "%'), (select sum(sale_amt - ret_amt) from t_rm_daysum where oper_date like '" + Day(-1) + "%'), " +
                "(select count(*) from t_standin_pos_flow where oper_date like '" + Day(0) + "%'), (select sum(sale_amt - ret_amt) from t_rm_daysum where oper_date like '" + Day(0) + "%'), " +
                "(select sum(sale_amt - ret_amt) from t_rm_daysum where oper_date >= '" + month + "')").Split('|').Select(Dec).ToArray();
            var sale = Answer("GetSaleInfo")["Data"];
            Assert.Equal(new[] { q[0], q[1], q[2], q[3], R(q[3] / q[2]), q[4] },
                new[] { "before_sale", "before_saleamt", "curr_sale", "curr_saleamt", "curr_avg_price", "month_daleamt" }.Select(f => (decimal)sale[f]));

            // 热销商品排行: the month's goods by quantity sold
            var hot = _site.Query("select item_no, sum(sale_qty - ret_qty) from t_rm_daysum where oper_date >= '" + month + "' group by item_no order by 2 desc, sum(sale_amt - ret_amt) desc, item_no limit 10");
            Assert.Equal(hot.Split('\n').Select(l => (l.Split('|')[0], Dec(l.Split('|')[1]))), Answer("GetHotItem")["Data"].Select(r => ((string)r["item_no"], (decimal)r["sale_qty"])));

            // each chart's [label, value] pairs (a bar's labels in Categories) are the seed's sums grouped as the chart names them
            Dictionary<string, decimal> Pairs(JToken chart, int series) => (chart["Categories"].Any()
                    ? chart["Categories"].Zip(chart["Series"][series]["Data"], (c, v) => new[] { c, v })
                    : chart["Series"][series]["Data"].Select(p => new[] { p[0], p[1] })).ToDictionary(p => (string)p[0], p => R((decimal)p[1]));
            Dictionary<string, decimal> Seed(string sql) => _site.Query(sql).Split('\n').Select(l => l.Split('|')).ToDictionary(r => r[0], r => R(Dec(r[1])));
            string Share(string amount, string table) => "round(100.0 * sum(" + amount + ") / (select sum(" + amount + ") from " + table + " where oper_date >= '" + month + "'), 2)";
            var promoted = "exists (select 1 from t_rm_spec_price s where s.branch_no = d.branch_no and s.item_no = d.item_no and substr(d.oper_date, 1, 10) between substr(s.start_date, 1, 10) and substr(s.end_date, 1, 10))";
            var charts = new (JToken Chart, int Series, string Sql)[]
            {
                (Answer("GetBranchInfoForChart"), 0, "select branch_no, sum(sale_amt - ret_amt) from t_rm_daysum where oper_date >= '" + month + "' group by 1"),
                (Answer("GetHalfyearSaleInfoForChart")["Data"]["2"], 0, "select substr(oper_date, 1, 7), sum(sale_amt - ret_amt) from t_rm_daysum where oper_date >= '" + halfYear + "' group by 1"),
                (Answer("GetHalfyearSaleInfoForChart")["Data"]["5"], 0, "select substr(oper_date, 1, 7), sum(case when " + promoted + " then sale_amt - ret_amt else 0 end) from t_rm_daysum d where oper_date >= '" + halfYear + "' group by 1"),
                (Answer("GetTimesaleInfoForChart"), 0, "select substr(oper_date, 12, 2) || '时', sum(sale_amt) from t_standin_pos_flow where oper_date >= '" + month + "' group by 1"),
                (Answer("GetVipInfoForChart"), 0, "select substr(oper_date, 1, 7), count(*) from t_standin_pos_flow where card_id in (select card_id from t_rm_vip_info) and oper_date >= '" + halfYear + "' group by 1"),
                (Answer("GetClsSaleForChart"), 0, "select c.item_clsname, " + Share("sale_amt - ret_amt", "t_rm_daysum") + " from t_rm_daysum d join t_bd_item_info i on i.item_no = d.item_no " +
                    "join t_bd_item_cls c on c.item_clsno = substr(i.item_clsno, 1, 2) where d.oper_date >= '" + month + "' group by 1"),
                (Answer("GetVipSaleForChart"), 0, "select coalesce(t.type_name, '非会员'), " + Share("sale_amt", "t_standin_pos_flow") + " from t_standin_pos_flow f left join t_rm_vip_info v on v.card_id = f.card_id " +
                    "left join t_rm_vip_type t on t.type_id = v.card_type where f.oper_date >= '" + month + "' group by 1"),
                (Answer("GetPaySaleForChart"), 0, "select p.pay_name, " + Share("sale_amt", "t_standin_pos_flow") + " from t_standin_pos_flow f join t_bd_payment_info p on p.pay_way = f.pay_way where f.oper_date >= '" + month + "' group by 1"),
                (Answer("GetPlanSaleForChart"), 0, "select c.item_clsname, sum(s.plan_amt) from t_standin_sale_plan s join t_bd_item_cls c on c.item_clsno = s.item_clsno where s.plan_month = '" + month.Substring(0, 4) + month.Substring(5, 2) + "' group by 1"),
                (Answer("GetPlanSaleForChart"), 1, "select c.item_clsname, coalesce((select sum(d.sale_amt - d.ret_amt) from t_rm_daysum d join t_bd_item_info i on i.item_no = d.item_no " +
                    "where i.item_clsno like c.item_clsno || '%' and d.oper_date >= '" + month + "'), 0) from t_bd_item_cls c where c.item_clsno in (select item_clsno from t_standin_sale_plan)")
            };
            foreach (var (chart, series, sql) in charts)
            {
                var expected = Seed(sql);
                Assert.True(expected.Values.Sum() > 0, sql);
                Assert.Equal(expected.OrderBy(p => p.Key), Pairs(chart, series).OrderBy(p => p.Key));
            }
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
