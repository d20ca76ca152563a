/*
 * Drives the report pages and their data actions over HTTP with a client signed in as R00001, and
 * checks the answers against figures recomputed from the seeded database through
 * SiteFixture.Query. The query text is split on newlines into rows and on '|' into columns. Filter
 * and the local rule builders write the JSON rule list the pages post: the Url rule, the page
 * fields, then an advanced rule on a column of the result. The grids come back as rows, a total
 * and a footer row labelled 合计：. All tests of the "Web site" collection share one running site and
 * database, so the tests that save a query or column settings change state the others can see.
 */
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
    /// The report system (ReportSys area) over HTTP against the started site, signed in as the
    /// seeded report user R00001 (operator 1001; t_sys_report_web rows and picker data in
    /// stubs/SqlServer/seed_report.sql). The report data comes from the customer's stored procedures, which the
    /// stand-in holds as plain stand-ins (stubs/SqlServer/Reports): the tests check the rows, footers and charts
    /// against the seeded tables (stubs/SqlServer/seed_report*.sql).
    /// </summary>
    [Collection("Web site")]
    public class ReportSysJobTests
    {
        /// <summary>
        /// Prefix of every report controller route; actions are reached as Reports + controller +
        /// "/" + action.
        /// </summary>
        private const string Reports = "/ReportSys/Reports/";
        private readonly SiteFixture _site;
        private readonly HttpClient _client;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own signed-in client
        /// while the fixture, and with it the site, is shared.
        /// </summary>
        public ReportSysJobTests(SiteFixture site)
        {
            _site = site;
            _client = site.SignedIn("R00001");
        }

        /// <summary>
        /// Fails the test unless the GET answers 200 OK, then returns the body; several tests call
        /// it only to prove that a view renders.
        /// </summary>
        private string Page(string path)
        {
            var response = Get(_client, path);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return Text(response);
        }

        /// <summary>
        /// Returns the response whatever its status, for the tests that check a failing answer.
        /// </summary>
        private HttpResponseMessage PostForm(string path, IDictionary<string, string> form) => SiteRequests.PostForm(_client, path, form);

        /// <summary>
        /// Reads the body without checking the status, so an error page surfaces as a JSON parse
        /// failure in the caller.
        /// </summary>
        private string Post(string path, IDictionary<string, string> form) => Text(PostForm(path, form));

        /// <summary>The filter rules a report page sends: its fields ("Field=Value", group 0) and the advanced
        /// rule branch_no begins with 00 (group -9999).</summary>
        private static string Filter(string url, params string[] fields)
        {
            // The Url rule comes first. Each field is split at its first '=', so "Year=2024" gives
            // Field Year with Value 2024, and "BranchNo=" gives an empty value.
            var rules = new JArray(new JObject { ["Field"] = "Url", ["Value"] = url, ["Operator"] = "eq" });
            foreach (var f in fields)
                rules.Add(new JObject { ["Field"] = f.Split('=')[0], ["Value"] = f.Substring(f.IndexOf('=') + 1), ["Operator"] = "eq" });
            // The advanced rule is always appended last. Callers drop it with rules.Last or
            // RemoveAt(Count - 1) where the rows have no branch_no column.
            rules.Add(new JObject { ["Field"] = "branch_no", ["Value"] = "00", ["Operator"] = "bw", ["Group"] = -9999, ["Index"] = 1, ["Connector"] = "and" });
            return rules.ToString();
        }

        /// <summary>
        /// Page 2 of 15 rows; used only where the request is expected to fail before paging
        /// matters.
        /// </summary>
        private static Dictionary<string, string> Grid(string filter) =>
            new Dictionary<string, string> { ["page"] = "2", ["rows"] = "15", ["filter"] = filter };

        /// <summary>The rows of a query on the site's database, each split into its columns.</summary>
        private string[][] Seed(string sql) => _site.Query(sql).Split('\n').Where(l => l != "").Select(l => l.Split('|')).ToArray();

        /// <summary>
        /// Parses invariant text, exponents allowed, and rounds to 2 places with Math.Round's
        /// default banker's rounding (2.345 gives 2.34, 2.355 gives 2.36). Cell rounds the JSON
        /// side the same way, so both sides compare at equal precision.
        /// </summary>
        private static decimal Num(string s) => Math.Round(decimal.Parse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture), 2);

        private static decimal Cell(JToken t) => Math.Round((decimal)t, 2);

        /// <summary>
        /// A report of sales against plan (sales achievement of a year, month performance of a month), on its pages by
        /// store, big class (Class/Type) and section (Dept/Section), each with its own fields and the one key it keeps
        /// (only, "" for all): the grid's rows against the seed's sales, profit, receipts and plans of the period, the
        /// footer (labelled in footerLabel, or the page's name column) the rows' sums, and the chart the rows' amounts.
        /// </summary>
        private void AssertSalesAgainstPlan(string controller, string periodField, string period, string branch, string footerLabel,
            params (string Name, string Only, string[] Fields)[] pages)
        {
            // An empty branch means every store, so LIKE gets "%".
            var store = branch == "" ? "%" : branch;
            // Joins each sale to its item and the item's class, giving the big class (cls_parent)
            // and the section (item_deptclsno) the pages group by.
            const string goods = " join t_bd_item_info i on i.item_no = d.item_no join t_bd_item_cls c on c.item_clsno = i.item_clsno";
            // by store, big class and section: sales net of returns and gross profit (t_rm_daysum), receipts
            // (t_standin_pos_flow); the plans by store and big class (t_standin_sale_plan), a section's those of its goods' classes
            var sales = Seed("select d.branch_no, c.cls_parent, i.item_deptclsno, sum(d.sale_amt - d.ret_amt), sum(d.sale_amt - d.ret_amt - (d.sale_qty - d.ret_qty) * i.price)"
                + $" from t_rm_daysum d{goods} where d.oper_date like '{period}%' and d.branch_no like '{store}' group by 1, 2, 3");
            // Each sales and receipts row is branch, big class, section, then the figures, so
            // column index by picks the grouping column of page by.
            var receipts = Seed($"select d.branch_no, c.cls_parent, i.item_deptclsno, count(*) from t_standin_pos_flow d{goods} where d.oper_date like '{period}%' and d.branch_no like '{store}' group by 1, 2, 3");
            // Plan months are stored without a dash: "2024-05" becomes the prefix "202405", and a
            // year such as "2024" matches every month of it by LIKE.
            var plans = Seed($"select branch_no, item_clsno, sum(plan_amt) from t_standin_sale_plan where plan_month like '{period.Replace("-", "")}%' and branch_no like '{store}' group by 1, 2");
            // Maps each section to the big classes of its goods; a section's plan is the sum of
            // those classes' plans.
            var sectionClasses = Seed("select distinct i.item_deptclsno, c.cls_parent from t_bd_item_info i join t_bd_item_cls c on c.item_clsno = i.item_clsno");
            // by is 0, 1 and 2 for the store, class and section pages, and it indexes the key and
            // title arrays as well as the sales columns.
            for (int by = 0; by < pages.Length; by++)
            {
                var p = pages[by];
                string key = new[] { "branch_no", "bigcls_no", "bigdept_clsno" }[by], title = new[] { "branch_name", "bigcls_name", "bigdept_clsname" }[by];
                // A plan row is branch, class, amount. On the store and class pages a plan matches
                // when its column by equals the key. On the section page column 2 is the amount,
                // so the plan's class is looked up among the section's classes instead.
                Func<string[], string, bool> planned = by == 2 ? (x, k) => sectionClasses.Any(m => m[0] == k && m[1] == x[1]) : (Func<string[], string, bool>)((x, k) => x[by] == k);
                // The page's own fields follow the period and branch, so a class page also sends
                // TypeNo and a section page SectionNo.
                var rules = JArray.Parse(Filter(Reports + controller + "/By" + p.Name, new[] { periodField + "=" + period, "BranchNo=" + branch }.Concat(p.Fields).ToArray()));
                if (by != 0) rules.Last.Remove(); // the grid filter on branch_no only where the rows have it
                // One page of 15 rows must hold every key, since the assert below compares all
                // keys with this page's rows.
                var grid = JObject.Parse(Post(Reports + controller + "/GetDataBy" + p.Name,
                    new Dictionary<string, string> { ["page"] = "1", ["rows"] = "15", ["filter"] = rules.ToString() }));
                // Expected keys come from the sales rows, narrowed to Only when it is set, in
                // ordinal order. A class or section with a plan but no sales is not expected as a
                // row.
                var keys = sales.Select(s => s[by]).Where(k => p.Only == "" || k == p.Only).Distinct().OrderBy(k => k, StringComparer.Ordinal).ToArray();
                // Guards against an empty seed, which would let the comparisons below pass
                // vacuously.
                Assert.NotEmpty(keys);
                Assert.Equal(keys, grid["rows"].Select(r => (string)r[key]));
                Assert.Equal(keys.Length, (int)grid["total"]);
                foreach (var row in grid["rows"])
                {
                    var k = (string)row[key];
                    // Sales, profit and receipts sum every seed row of the key, so a store page
                    // adds up all of its classes and sections.
                    var amount = sales.Where(s => s[by] == k).Sum(s => Num(s[3]));
                    var plan = plans.Where(x => planned(x, k)).Sum(x => Num(x[2]));
                    Assert.Equal(amount, Cell(row["pos_amt"]));
                    Assert.Equal(sales.Where(s => s[by] == k).Sum(s => Num(s[4])), Cell(row["pos_profit"]));
                    Assert.Equal(receipts.Where(s => s[by] == k).Sum(s => Num(s[3])), Cell(row["pos_sum"]));
                    Assert.Equal(plan, Cell(row["plan_amt"]));
                    // The rate is rounded to 4 places away from zero: 1234.5 against a plan of
                    // 2000 is 0.61725, giving 0.6173. A key with sales but a plan of 0 throws
                    // DivideByZeroException here, so the seed must plan every such key.
                    Assert.Equal(Math.Round(amount / plan, 4, MidpointRounding.AwayFromZero), (decimal)row["achieve_rate"]);
                }
                // the footer is the totals row: the rows' sums, no rate, and the row count
                var footer = grid["footer"][0];
                // The month performance pages put the label in oper_date; the others put it in the
                // page's name column.
                Assert.Equal("合计：", (string)footer[footerLabel ?? title]);
                foreach (var c in new[] { "pos_amt", "pos_profit", "pos_sum", "plan_amt" })
                    Assert.Equal(grid["rows"].Sum(r => Cell(r[c])), Cell(footer[c]));
                // The footer carries no rate; both null and empty text pass.
                Assert.True(string.IsNullOrEmpty((string)footer["achieve_rate"]));
                // The footer's flow_count carries the number of rows, which equals the grid's
                // total.
                Assert.Equal(keys.Length, (int)footer["flow_count"]);

                // The chart action takes the grid's rules, with the page's name column as x and
                // pos_amt as y.
                var chart = JObject.Parse(Post(Reports + controller + "/GetDataBy" + p.Name + "ForChart",
                    new Dictionary<string, string> { ["filter"] = rules.ToString(), ["chartType"] = "column", ["x"] = title, ["y"] = "pos_amt", ["yTitle"] = "金额" }));
                // One category per grid row, in the grid's order, and the series values are those
                // rows' amounts.
                Assert.Equal(grid["rows"].Select(r => (string)r[title]), chart["Categories"].Select(c => (string)c));
                Assert.Equal(grid["rows"].Select(r => Cell(r["pos_amt"])), chart["Series"][0]["Data"].Select(Cell));
            }
        }

        // ---- jobs ----

        [Fact]
        public void ReportCenterOpensFromTheMenuWithItsPortal()
        {
            // The menu of user R00001 must link to the report center.
            Assert.Contains("/ReportSys/Home/Index", Post("/Account/GetMenu", new Dictionary<string, string>()));
            var center = Page("/ReportSys/Home/Index");
            // The center page links the first BranchQuery report.
            Assert.Contains("href=\"/ReportSys/Reports/BranchQuery/HistoryYear\"", center);
            Assert.Contains("id=\"view-data-111\" value=\"null\"", center);
            // The portal page calls the dashboard totals action.
            Assert.Contains("/ReportSys/Common/GetIndexTotal", Page("/ReportSys/Home/PortalIndex"));

            // the dashboard (pr_rep_sale_total_query): the stores' sales (t_rm_daysum) from the first day of the period
            // (type 1 today, 2 this week from Monday, 3 this month), their profit over the purchase price, the till
            // receipts (t_standin_pos_flow) and the store's share of all stores' sales
            decimal R(decimal v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);
            var today = DateTime.Today;
            // Three periods, each with a store pattern: type 1 from today for every store, type 2
            // from this week's Monday for 001, and type 3 from the first of the month for 002.
            // ((int)DayOfWeek + 6) % 7 counts the days since Monday: Sunday (0) gives 6, Monday 0,
            // Wednesday 2. AddDays(1 - Day) on the 17th goes back 16 days.
            foreach (var (type, since, branch) in new[] { ("1", today, "%"), ("2", today.AddDays(-(((int)today.DayOfWeek + 6) % 7)), "001"), ("3", today.AddDays(1 - today.Day), "002") })
            {
                var from = since.ToString("yyyy-MM-dd");
                // One row of four values in this order: the store's net sales, their cost at item
                // price, its receipt count, and every store's net sales, all since from.
                var seed = _site.Query("select sum(d.sale_amt - d.ret_amt), sum((d.sale_qty - d.ret_qty) * i.price), " +
                    "(select count(*) from t_standin_pos_flow where oper_date >= '" + from + "' and branch_no like '" + branch + "'), " +
                    "(select sum(sale_amt - ret_amt) from t_rm_daysum where oper_date >= '" + from + "') " +
                    "from t_rm_daysum d join t_bd_item_info i on i.item_no = d.item_no where d.oper_date >= '" + from + "' and d.branch_no like '" + branch + "'")
                    .Split('|').Select(v => decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                // The branch goes as a store number or as the pattern %.
                var data = JObject.Parse(Post("/ReportSys/Common/GetIndexTotal", new Dictionary<string, string> { ["branch"] = branch, ["type"] = type }))["Data"];
                // The period must hold both sales and receipts, or the comparison would prove
                // little.
                Assert.True(seed[0] > 0 && seed[2] > 0, "no sales seeded since " + from);
                // pos_amt is sales, porfit_amt is sales less cost, pos_sum is the receipt count
                // (unrounded), ys_amt is the cost, and pos_amt_rate is the store's percentage of
                // all sales. Each is rounded to 2 places away from zero: sales 300, cost 200 and
                // all sales 1200 give 300, 100, the count, 200 and 25.
                Assert.Equal(new[] { R(seed[0]), R(seed[0] - seed[1]), seed[2], R(seed[1]), R(100 * seed[0] / seed[3]) },
                    new[] { "pos_amt", "porfit_amt", "pos_sum", "ys_amt", "pos_amt_rate" }.Select(f => (decimal)data[f]));
            }
            // the chart (pr_rep_sale_num_query): yesterday's and today's till receipts of the store, hour by hour
            var receipts = _site.Query("select substr(oper_date, 1, 10), substr(oper_date, 12, 2), count(*) from t_standin_pos_flow where branch_no = '002' and oper_date >= '" +
                today.AddDays(-1).ToString("yyyy-MM-dd") + "' group by 1, 2").Split('\n').Select(l => l.Split('|')).ToArray();
            // For each hour 0 to 23, sums the query's counts for that day and hour. An hour with
            // no receipts gives 0, so the list always has 24 values.
            int[] Hours(DateTime day) => Enumerable.Range(0, 24).Select(h => receipts.Where(r => r[0] == day.ToString("yyyy-MM-dd") && int.Parse(r[1]) == h).Sum(r => int.Parse(r[2]))).ToArray();
            // The chart is of store 002 only, matching the query above.
            var chart = JObject.Parse(Post("/ReportSys/Common/GetIndexChart", new Dictionary<string, string> { ["branch"] = "002" }));
            // Series 0 is yesterday and series 1 today, in that order.
            Assert.Equal(new[] { "昨日客单量", "今日客单量" }, chart["Series"].Select(x => (string)x["name"]));
            Assert.Equal(Hours(today.AddDays(-1)), chart["Series"][0]["data"].Select(v => (int)v));
            Assert.Equal(Hours(today), chart["Series"][1]["data"].Select(v => (int)v));
            // Today must have receipts, or both series could be all zero and match trivially.
            Assert.True(Hours(today).Sum() > 0);
        }

        [Fact]
        public void PickersFindStoresGoodsAndSheets()
        {
            // Each picker view must render with status 200.
            foreach (var view in new[] { "SelectCommon", "GridFilter", "SelectChart" }) Page("/ReportSys/Common/" + view);
            // Posts the picker's type, sub and keyCode as rules, with rows as the page size.
            // keyCode works as a LIKE pattern, as the "690100%" and "PI0001%" cases show.
            JObject Pick(string type, string sub, string keyCode, int rows = 20)
            {
                var rules = new JArray(new JObject { ["Field"] = "type", ["Value"] = type }, new JObject { ["Field"] = "sub", ["Value"] = sub },
                                       new JObject { ["Field"] = "keyCode", ["Value"] = keyCode });
                return JObject.Parse(Post("/ReportSys/Common/GetCommonData", new Dictionary<string, string> { ["page"] = "1", ["rows"] = rows.ToString(), ["filter"] = rules.ToString() }));
            }
            // stores only (no warehouse, property 2 or 3), paged by branch_no
            const string stores = "from t_bd_branch_info where property <> '2' and property <> '3'";
            // A page of 2: the total still counts every store, while data holds only the first two
            // by branch_no.
            var page = Pick("Branch", "noWarehouse", "%", 2);
            Assert.Equal(int.Parse(_site.Query("select count(*) " + stores)), (int)page["TotalRecordCount"]);
            // The page must be the two lowest store numbers, in order.
            Assert.Equal(_site.Query("select branch_no " + stores + " order by branch_no limit 2").Split('\n'), page["data"].Select(d => (string)d["No"]));
            // The all sub is not limited by property, and 009 must appear in it.
            Assert.Contains("009", Pick("Branch", "all", "%")["data"].Select(d => (string)d["No"]));
            // Exactly two goods match the prefix, listed by item number.
            Assert.Equal(new[] { "6901001", "6901002" }, Pick("Goods", "all", "690100%")["data"].Select(d => (string)d["No"]));
            // Sheets come in descending number order: PI00010002 before PI00010001.
            Assert.Equal(new[] { "PI00010002", "PI00010001" }, Pick("Sheet", "ReceivingSummary", "PI0001%")["data"].Select(d => (string)d["No"]));
            // An unknown type yields an empty result rather than an error.
            Assert.Equal(0, (int)Pick("Unknown", "all", "%")["TotalRecordCount"]);

            // GetBranchAll uses the same store set. Its order is not checked, so the numbers are
            // sorted before comparing.
            var all = JObject.Parse(Post("/ReportSys/Common/GetBranchAll", new Dictionary<string, string>()));
            Assert.Equal(_site.Query("select branch_no " + stores + " order by branch_no").Split('\n'), all["Data"].Select(d => (string)d["No"]).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void QueryConditionsAreSavedForTheReportUrl()
        {
            // The target is the negative margin report's row in t_sys_report_web.
            const string url = Reports + "Exception/NegativeMargin";
            var saved = "[{\"Field\":\"BranchNo\",\"Value\":\"002\",\"Operator\":\"eq\"}]";
            // Saving stores the filter text for the URL; this changes the shared database for
            // later tests.
            Assert.True((bool)JObject.Parse(Post("/ReportSys/Common/SaveReportQuery", new Dictionary<string, string> { ["QueryAddress"] = url, ["Filter"] = saved }))["Success"]);

            // Loading the URL returns the report's row with the saved filter text unchanged.
            var report = JObject.Parse(Post("/ReportSys/Common/LoadReportWeb", new Dictionary<string, string> { ["url"] = url }))["Data"];
            Assert.Equal("负毛利统计", (string)report["ReportShowName"]);
            Assert.Equal("pr_rpt_negative_margin", (string)report["ExeProcedure"]);
            Assert.Equal(saved, (string)report["QueryCondition"]);
            // A URL with no report row answers with a message instead of data.
            var unknown = JObject.Parse(Post("/ReportSys/Common/LoadReportWeb", new Dictionary<string, string> { ["url"] = Reports + "Nothing/Here" }));
            Assert.Equal("未找到对象", (string)unknown["Message"]);
        }

        [Fact]
        public void ColumnSettingsAreKeptPerOperatorAndCleared()
        {
            // The settings dialog must render.
            Page("/ReportSys/Common/ColumnSetting");
            // Grid columns as the page sends them: an array of header rows, each an array of
            // field/title pairs.
            var columns = "[[{\"field\":\"sheet_no\",\"title\":\"单号\"},{\"field\":\"sheet_amt\",\"title\":\"金额\"}]]";
            // Asks for the operator's settings of report 收货汇总表, with the grid's columns as the
            // default.
            JArray Settings() => (JArray)JObject.Parse(Post("/ReportSys/Common/GetColSettingList",
                new Dictionary<string, string> { ["ReportName"] = "收货汇总表", ["GridColumns"] = columns }))["rows"];
            // Before saving, every column is displayed. This holds only while nothing is saved for
            // the report, which the clear at the end restores.
            Assert.All(Settings(), s => Assert.True((bool)s["IsDisplay"]));

            // The first column is renamed; the second is hidden and unprinted.
            var changed = "[{\"Titlelabel\":\"单号\",\"Columncode\":\"sheet_no\",\"Headname\":\"收货单号\",\"IsDisplay\":true,\"IsPrint\":true}," +
                          "{\"Titlelabel\":\"金额\",\"Columncode\":\"sheet_amt\",\"Headname\":\"金额\",\"IsDisplay\":false,\"IsPrint\":false}]";
            var save = JObject.Parse(Post("/ReportSys/Common/SaveColSetting", new Dictionary<string, string> { ["ReportName"] = "收货汇总表", ["GridID"] = "grid", ["ColSettings"] = changed }));
            Assert.Equal("保存成功!", (string)save["Message"]);
            // The settings are stored under operator 1001, the signed-in user, and under no other.
            Assert.Equal("1001", _site.Query("select distinct oper_id from t_sys_sheet_detail_info where main_name = '收货汇总表'"));
            var kept = Settings();
            // Reading back returns the saved heading and the hidden flag, in column order.
            Assert.Equal("收货单号", (string)kept[0]["Headname"]);
            Assert.False((bool)kept[1]["IsDisplay"]);

            // Clearing answers with defaults built from the titles, so the heading reverts to 单号,
            // and afterwards every column shows again.
            var clear = JObject.Parse(Post("/ReportSys/Common/ClearColSetting", new Dictionary<string, string> { ["ReportName"] = "收货汇总表", ["ColSettings"] = changed }));
            Assert.Equal("单号", (string)clear["Data"][0]["Headname"]);
            Assert.All(Settings(), s => Assert.True((bool)s["IsDisplay"]));
        }

        [Fact]
        public void ExportAndPrintCarryEveryRowOfTheReportWithItsFooter()
        {
            // The common report list view must render.
            Page("/ReportSys/Report/CommonReportList");
            // Year taken from the client's clock; the seed must have sales in it at exactly three
            // stores.
            var year = DateTime.Now.ToString("yyyy");
            var columns = "[[{\"field\":\"branch_name\",\"title\":\"门店\"},{\"field\":\"pos_amt\",\"title\":\"销售金额\",\"formatter\":\"utils.formatAmount\"}]]";
            // QueryAddress is the service route through which the export and the print cache run
            // the query. Filter adds the branch_no begins-with 00 rule.
            var form = new Dictionary<string, string>
            {
                ["GridTitle"] = "年度经营", ["PrintTitle"] = "年度经营", ["ShowTitle"] = "年度经营", ["GridColumns"] = columns,
                ["QueryAddress"] = "Report/BranchQuery/GetAnnualBusinessData", ["Filter"] = Filter(Reports + "BranchQuery/AnnualBusiness", "Year=" + year)
            };
            // the seed's stores and amounts of this year (pr_rpt_annual_business), as "name|amount" lines
            var stores = _site.Query("select b.branch_name, sum(d.sale_amt - d.ret_amt) from t_rm_daysum d join t_bd_branch_info b on b.branch_no = d.branch_no" +
                                     " where substr(d.oper_date, 1, 4) = '" + year + "' group by d.branch_no order by d.branch_no").Split('\n');
            // Three stores with sales this year.
            Assert.Equal(3, stores.Length);
            decimal Amount(string text) => decimal.Parse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture);
            // Joins a name with its amount at two decimals: "A" and "1234.5" give "A|1234.50".
            string Line(string name, string amount) => name + "|" + Amount(amount).ToString("0.00");
            // a table's rows (number in the first cell) and footer (empty first cell), each as "cell|cell"
            string[] Cells(string row) => Regex.Matches(row, @"<td[^>]*>(.*?)</td>").Cast<Match>().Skip(1).Select(m => m.Groups[1].Value).ToArray();
            // Finds each <tr> whose first cell matches numbered and keeps the rest. An empty cell
            // is prepended so that Cells' Skip(1) drops it, leaving c[0] and c[1] as name and
            // amount: "<tr><td align='center'>1</td><td>A</td><td>1234.5</td></tr>" gives
            // "A|1234.50". Without RegexOptions.Singleline, each row must sit on one line of the
            // output.
            string[] Rows(string html, string numbered) => Regex.Matches(html, "<tr>" + numbered + "(.*?)</tr>").Cast<Match>()
                .Select(m => Cells("<td></td>" + m.Groups[1].Value)).Select(c => Line(c[0], c[1])).ToArray();
            // Rows are expected in the query's branch order, and the footer amount is their sum.
            var expected = stores.Select(s => Line(s.Split('|')[0], s.Split('|')[1])).ToArray();
            var sum = stores.Sum(s => Amount(s.Split('|')[1])).ToString("0.00");

            var export = PostForm("/ReportSys/Report/ExportExcel", form);
            // The export is labelled as an Excel sheet, but its body is read as HTML text.
            Assert.Equal("application/vnd.ms-excel", export.Content.Headers.ContentType.MediaType);
            var sheet = Text(export);
            Assert.Contains("<th >门店</th><th >销售金额</th>", sheet);
            // Row cells are numbered and centered; only the first two cells after the number are
            // compared.
            Assert.Equal(expected, Rows(sheet, @"<td align='center'>\d+</td>"));
            // The footer row has an empty first cell, then the label 合计： and the total.
            Assert.Equal(new[] { "合计：|" + sum }, Rows(sheet, "<td></td>"));

            // The print cache stores the same form and answers with its key in Data.
            var key = (string)JObject.Parse(Post("/ReportSys/Report/SaveReportPrintCache", form))["Data"];
            // The print page for the key must fetch the cached print.
            Assert.Contains("/ReportSys/Report/GetReportPrintCache", Page("/ReportSys/Report/Index?Key=" + key));
            var print = JObject.Parse(Post("/ReportSys/Report/GetReportPrintCache", new Dictionary<string, string> { ["Key"] = key }))["Data"];
            Assert.Equal("年度经营", (string)print["title"]);
            var printed = (string)print["value"];
            Assert.Contains("<th >销售金额</th>", printed);
            // Printed rows have plain numbered cells, without alignment.
            Assert.Equal(expected, Rows(printed, @"<td>\d+</td>"));
            // The printed footer is the FooterTR row; Cells skips its first cell.
            Assert.Equal(new[] { "合计：|" + sum }, Regex.Matches(printed, "<tr class='FooterTR'>(.*?)</tr>").Cast<Match>().Select(m => Cells(m.Groups[1].Value)).Select(c => Line(c[0], c[1])));
            // Without a key, the cache answers with the timeout message.
            Assert.Equal("打印数据超时或丢失。", (string)JObject.Parse(Post("/ReportSys/Report/GetReportPrintCache", new Dictionary<string, string>()))["Message"]);

            // the export asks the service for every row, not a page: the weeks of each store last month (pr_rpt_sale_week)
            var lastMonth = DateTime.Now.AddMonths(-1).ToString("yyyy-MM");
            // The second export runs a weekly report whose rows span last month; every row must
            // appear, not a single page.
            form["QueryAddress"] = "Report/BranchQuery/GetSaleWeekData";
            form["Filter"] = Filter(Reports + "BranchQuery/SaleWeek", "Month=" + lastMonth);
            // Weeks are (day - 1) / 7: days 1-7 are week 0, 8-14 week 1, 29-31 week 4, grouped per
            // store in branch and week order.
            var weeks = _site.Query("select b.branch_name, sum(d.sale_amt - d.ret_amt) from t_rm_daysum d join t_bd_branch_info b on b.branch_no = d.branch_no" +
                                    " where substr(d.oper_date, 1, 7) = '" + lastMonth + "' group by d.branch_no, (cast(substr(d.oper_date, 9, 2) as int) - 1) / 7" +
                                    " order by d.branch_no, (cast(substr(d.oper_date, 9, 2) as int) - 1) / 7").Split('\n');
            // At least four weeks at each of the three stores.
            Assert.True(weeks.Length >= 12, "a month has four weeks or more at each of three stores");
            var weekly = Text(PostForm("/ReportSys/Report/ExportExcel", form));
            // Every week row in order, followed by one footer with the grand total.
            Assert.Equal(weeks.Select(s => Line(s.Split('|')[0], s.Split('|')[1])), Rows(weekly, @"<td align='center'>\d+</td>"));
            Assert.Equal(new[] { "合计：|" + weeks.Sum(s => Amount(s.Split('|')[1])).ToString("0.00") }, Rows(weekly, "<td></td>"));
        }

        [Fact]
        public void SalesAchievementRateSumsTheYearOfEachStoreClassAndSectionAgainstItsPlan()
        {
            // The class page has the year and class inputs and carries its own URL, which the
            // filter's Url rule repeats.
            var page = Page(Reports + "AchievingSalesRate/ByClass");
            Assert.Contains("name=\"Year\"", page);
            Assert.Contains("name=\"TypeNo\"", page);
            Assert.Contains("value=\"/ReportSys/Reports/AchievingSalesRate/ByClass\"", page);
            // the default filter (this year, every store) and last year's figures of store 002 (class 02 on the class page,
            // section 10 on the section page)
            foreach (var (year, branch, type, section) in new[] { (DateTime.Now.Year.ToString(), "", "", ""), ((DateTime.Now.Year - 1).ToString(), "002", "02", "10") })
                AssertSalesAgainstPlan("AchievingSalesRate", "Year", year, branch, null,
                    ("Branch", "", new string[0]), ("Class", type, new[] { "TypeNo=" + type }), ("Dept", section, new[] { "SectionNo=" + section }));
        }

        [Fact]
        public void BranchQueryReportsListTheSeededSalesWithFooterAndChart()
        {
            // Dates from the client's clock decide which seeded year and month each case reads.
            var now = DateTime.Now;
            string year = now.ToString("yyyy"), lastYear = now.AddYears(-1).ToString("yyyy");
            string month = now.ToString("yyyy-MM"), lastMonth = now.AddMonths(-1).ToString("yyyy-MM");
            // Only stores 001 to 003 count; the text ends with "and " so a period condition can
            // follow.
            const string sales = " from t_rm_daysum d join t_bd_item_info i on i.item_no = d.item_no where d.branch_no in ('001', '002', '003') and ";
            // A sale counts as promoted when a special price of the same store and item covers its
            // day, comparing only the date part of the times.
            const string promoted = " and exists (select 1 from t_rm_spec_price p where p.branch_no = d.branch_no and p.item_no = d.item_no" +
                                    " and substr(d.oper_date, 1, 10) between substr(p.start_date, 1, 10) and substr(p.end_date, 1, 10))";
            // the grid's filter: the page's fields, and one advanced rule on a column of the result (group -9999)
            string Rules(string page, string column, string begins, params string[] fields)
            {
                // Like Filter, but the advanced rule is on the given column and value, as column
                // begins-with value.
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
            // Sorts entries ordinally and writes each as key=value with "0.####", so 1234.5000 and
            // 1234.5 both read 1234.5 and the decimal's scale does not matter.
            string Listed(IEnumerable<KeyValuePair<string, decimal>> a) =>
                string.Join("; ", a.OrderBy(e => e.Key, StringComparer.Ordinal).Select(e => e.Key + "=" + e.Value.ToString("0.####")));
            // Each SQL selects a key in the form Amounts builds, then the amount. Month pivots use
            // "branch/month" with the month cast to int ("05" gives 5, matching 5_pos_amt); store
            // pivots use "item/branch"; weeks use "branch,week" with week (day - 1) / 7 + 1. Y is
            // the pivot column of the current month, of March, or of store 002 where the page
            // pivots.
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
                // Label for failure messages.
                var what = c.Page + " " + string.Join(" ", c.Fields);
                // The page must render and carry its own URL.
                Assert.Contains("value=\"/ReportSys/Reports/BranchQuery/" + c.Page + "\"", Page(Reports + "BranchQuery/" + c.Page));
                var filter = Rules(c.Page, c.Rule.Split('|')[0], c.Rule.Split('|')[1], c.Fields);
                // Page 1 of 50 rows must hold every expected row.
                var grid = JObject.Parse(Post(Reports + "BranchQuery/Get" + c.Page + "Data", new Dictionary<string, string> { ["page"] = "1", ["rows"] = "50", ["filter"] = filter }));
                var rows = (JArray)grid["rows"];
                // The seed's amounts per key, grouped and ordered by key. Blank lines are dropped,
                // so an empty result gives no entries.
                var expected = _site.Query("select " + c.Sql + " group by 1 order by 1").Split('\n').Where(l => l != "")
                    .Select(l => l.Split('|')).ToDictionary(l => l[0], l => decimal.Parse(l[1], System.Globalization.CultureInfo.InvariantCulture));
                // A case with no seeded sales would compare two empty lists.
                Assert.True(expected.Count > 0, "the seed has no sales for " + what);
                // Amounts reads each pos_amt or <n>_pos_amt property of a row. A row 001 with
                // 1_pos_amt 10 and 2_pos_amt 0 gives "001/1"=10 and drops the empty pivot cell. A
                // plain pos_amt gives "001", and the key "branch_no,week_no" joins both columns,
                // as in "001,2".
                var amounts = rows.SelectMany(r => Amounts(r, c.Key)).ToList();
                Assert.Equal(Listed(expected), Listed(amounts));
                // total: the rows (stores, classes, store weeks, items) of the page; the footer adds up the rows
                Assert.Equal(rows.Count, (int)grid["total"]);
                // One row per key before any '/': "001/1" and "001/2" make one row 001, while week
                // keys such as "001,2" each make a row.
                Assert.Equal(expected.Keys.Select(k => k.Split('/')[0]).Distinct().Count(), rows.Count);
                var footer = (JObject)grid["footer"][0];
                // The label goes in the chart's x column.
                Assert.Equal("合计：", (string)footer[c.X]);
                // The footer's pos_amt columns, pivots included, sum to all the row amounts; the
                // zero pivot cells dropped above add nothing.
                Assert.Equal(amounts.Sum(a => a.Value), footer.Properties().Where(p => Regex.IsMatch(p.Name, @"^(\d+_)?pos_amt$")).Sum(p => (decimal)p.Value));
                // the stores that other1 names, whose columns the page adds (ItemPromotion): those with promoted sales, each
                // with its sales and stock in every row, the footer its sales and its stock of the goods it sold on promotion
                if (grid["other1"] is JArray stores)
                {
                    // Pages that answer other1 also hold a script that adds the stores' columns.
                    Assert.Contains("columnsOf: function (stores)", Page(Reports + "BranchQuery/" + c.Page));
                    // Stock keyed by "item/branch", the same key form as the ItemPromotion case.
                    var stock = Seed("select item_no || '/' || branch_no, stock_qty from t_im_branch_stock").ToDictionary(s => s[0], s => Num(s[1]));
                    // Stores with promoted sales, in ordinal order, which other1 must list the
                    // same way.
                    var branches = expected.Keys.Select(k => k.Split('/')[1]).Distinct().OrderBy(b => b, StringComparer.Ordinal).ToArray();
                    Assert.Equal(branches, stores.Select(b => (string)b));
                    // Every row has a stock column for each listed store, even where that store
                    // sold none of the item.
                    Assert.All(branches, b => Assert.All(rows, r => Assert.NotNull(r[b + "_pos_stock"])));
                    // The footer's sales for a store are its promoted sales.
                    Assert.Equal(branches.Select(b => expected.Where(e => e.Key.EndsWith("/" + b)).Sum(e => e.Value)), branches.Select(b => (decimal)footer[b + "_pos_amt"]));
                    // The footer's stock for a store sums only the items it sold on promotion; a
                    // key missing from t_im_branch_stock throws KeyNotFoundException here.
                    Assert.Equal(branches.Select(b => expected.Keys.Where(k => k.EndsWith("/" + b)).Sum(k => stock[k])), branches.Select(b => (decimal)footer[b + "_pos_stock"]));
                }

                // the chart, of the asked y and of the page's default axes (t_sys_report_web): a category per row (store,
                // class, item), its value the rows' y
                var axes = JObject.Parse(Post("/ReportSys/Common/LoadReportWeb", new Dictionary<string, string> { ["url"] = Reports + "BranchQuery/" + c.Page }))["Data"];
                // The report's default x axis must be the case's name column.
                Assert.Equal(c.X, (string)axes["GrXcolumn"]);
                // Checks both the case's y and the report's default y; Distinct posts only once
                // when they are the same.
                foreach (var y in new[] { c.Y, (string)axes["GrYcolumn"] }.Distinct())
                {
                    var chart = JObject.Parse(Post(Reports + "BranchQuery/Get" + c.Page + "ForChart",
                        new Dictionary<string, string> { ["filter"] = filter, ["chartType"] = "column", ["x"] = c.X, ["y"] = y, ["yTitle"] = "金额" }));
                    // Rows whose y is 0 are left out. The rest are grouped by x in the order they
                    // first appear, which is the order the categories must have.
                    var named = rows.Where(r => (decimal?)r[y] != 0m).GroupBy(r => (string)r[c.X]).ToList();
                    // Each case needs at least one nonzero value to draw.
                    Assert.True(named.Count > 0, "no chart data for " + what + " " + y);
                    Assert.Equal(named.Select(g => g.Key), chart["Categories"].Select(n => (string)n));
                    // Each category's value is the sum of y over its rows, so two rows with the
                    // same name merge into one bar.
                    Assert.Equal(named.Select(g => g.Sum(r => (decimal)r[y])), chart["Series"][0]["Data"].Select(v => (decimal)v));
                }
            }

            // a rule on a number column compares it as a number (pos_amt >= '<amount>'): the stores of the year above the
            // amount half way between the second and the third store's
            var yearly = Seed("select d.branch_no, sum(d.sale_amt - d.ret_amt)" + sales + "substr(d.oper_date, 1, 4) = '" + year + "' group by 1 order by 2 desc");
            // Half way between the second and third largest store of the year: 900 and 700 give
            // 800, so with distinct amounts exactly the top two stores are kept. This needs three
            // stores with sales.
            var least = (Num(yearly[1][1]) + Num(yearly[2][1])) / 2;
            // The threshold is written with a '.' decimal point whatever the test machine's
            // culture.
            var atLeast = JArray.Parse(Rules("AnnualBusiness", "pos_amt", least.ToString(System.Globalization.CultureInfo.InvariantCulture), "Year=" + year));
            // The generated rule is bw; switching it to ge makes the rule a comparison, as in
            // pos_amt >= '800'.
            atLeast.Last["Operator"] = "ge";
            var kept = JObject.Parse(Post(Reports + "BranchQuery/GetAnnualBusinessData", new Dictionary<string, string> { ["page"] = "1", ["rows"] = "50", ["filter"] = atLeast.ToString() }))["rows"];
            // The kept rows are compared in branch order.
            Assert.Equal(yearly.Where(b => Num(b[1]) >= least).Select(b => b[0]).OrderBy(b => b), kept.Select(r => (string)r["branch_no"]));
        }

        [Fact]
        public void CashQuerySumsTheMonthsTillReceiptsByDayStoreCashierAndPayment()
        {
            // The cash query page has the cashier input.
            Assert.Contains("name=\"OperNo\"", Page(Reports + "CashQuery/List"));
            // the receipts name no cashier: the stand-in's t_standin_pos_cashier gives each store's cashier by hour
            var cashiers = Seed("select branch_no, oper_id, begin_hour, end_hour from t_standin_pos_cashier");
            // Payment names by pay_way; a receipt with an unlisted pay_way throws
            // KeyNotFoundException below.
            var payments = Seed("select pay_way, pay_name from t_bd_payment_info").ToDictionary(r => r[0], r => r[1]);
            // the default filter (this month, every cashier and store) and cashier 1003 of store 001 last month
            var lastMonth = DateTime.Now.AddMonths(-1).ToString("yyyy-MM");
            // The default filter, then cashier 1003 of store 001 last month.
            foreach (var (month, oper, branch) in new[] { (DateTime.Now.ToString("yyyy-MM"), "", ""), (lastMonth, "1003", "001") })
            {
                // Each receipt becomes day, store, cashier, payment and an amount rounded by Num;
                // Single requires exactly one shift per store covering each hour. Groups are
                // ordered ordinally by day, store, cashier and payment, and written as
                // "day|store|cashier|payment name|count|sum". For example, two 9 o'clock receipts
                // of 10 and 5.5 at 001 on one day, under cashier 1003's 8-13 shift with the same
                // payment, give one line with count 2 and sum 15.50.
                var expected = Seed($"select substr(oper_date, 1, 10), branch_no, cast(substr(oper_date, 12, 2) as int), pay_way, sale_amt from t_standin_pos_flow where oper_date like '{month}%' and branch_no like '{(branch == "" ? "%" : branch)}'")
                    .Select(f => (Day: f[0], Branch: f[1], Oper: cashiers.Single(c => c[0] == f[1] && int.Parse(c[2]) <= int.Parse(f[2]) && int.Parse(f[2]) <= int.Parse(c[3]))[1], Pay: f[3], Amount: Num(f[4])))
                    .Where(f => oper == "" || f.Oper == oper)
                    .GroupBy(f => (f.Day, f.Branch, f.Oper, f.Pay))
                    .OrderBy(g => g.Key.Day, StringComparer.Ordinal).ThenBy(g => g.Key.Branch, StringComparer.Ordinal).ThenBy(g => g.Key.Oper, StringComparer.Ordinal).ThenBy(g => g.Key.Pay, StringComparer.Ordinal)
                    .Select(g => string.Join("|", g.Key.Day, g.Key.Branch, g.Key.Oper, payments[g.Key.Pay], g.Count(), g.Sum(f => f.Amount).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)))
                    .ToArray();
                Assert.NotEmpty(expected);
                // Fields with empty values are still sent, as the default filter does.
                var filter = Filter(Reports + "CashQuery/List", "OperNo=" + oper, "BranchNo=" + branch, "Month=" + month);
                JObject Take(int page, int rows) => JObject.Parse(Post(Reports + "CashQuery/GetData",
                    new Dictionary<string, string> { ["page"] = page.ToString(), ["rows"] = rows.ToString(), ["filter"] = filter }));
                // One page of 1000 rows, to read every group at once.
                var all = Take(1, 1000);
                // column1 carries the payment name and pos_sum the group's receipt count.
                Assert.Equal(expected, all["rows"].Select(r => string.Join("|", (string)r["oper_date"], (string)r["branch_no"], (string)r["oper_id"], (string)r["column1"], (int)r["pos_sum"], Cell(r["pos_amt"]).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))));
                // total counts groups, not receipts.
                Assert.Equal(expected.Length, (int)all["total"]);
                // page 2 of 15 rows
                Assert.Equal(expected.Skip(15).Take(15).Select(e => e.Split('|')[0] + e.Split('|')[1] + e.Split('|')[2]),
                    Take(2, 15)["rows"].Select(r => (string)r["oper_date"] + (string)r["branch_no"] + (string)r["oper_id"]));
                // the footer copies the totals row: the sums, the row count and its empty texts (column1 too)
                var footer = all["footer"][0];
                // The footer copies the totals row, so its sums match the full result read above.
                Assert.Equal(all["rows"].Sum(r => Cell(r["pos_amt"])), Cell(footer["pos_amt"]));
                Assert.Equal(all["rows"].Sum(r => (int)r["pos_sum"]), (int)footer["pos_sum"]);
                // flow_count holds the number of groups.
                Assert.Equal(expected.Length, (int)footer["flow_count"]);
                // The footer's payment name is present as empty text, not missing.
                Assert.Equal("", (string)footer["column1"]);
            }

            // Month 13 fails the date parse on the server, which answers 500 with the .NET message
            // in the body.
            var wrongMonth = PostForm(Reports + "CashQuery/GetData", Grid(Filter(Reports + "CashQuery/List", "Month=2019-13")));
            Assert.Equal(HttpStatusCode.InternalServerError, wrongMonth.StatusCode);
            Assert.Contains("String was not recognized as a valid DateTime.", Text(wrongMonth));

            // The second cash view points at the demo chart action used by the theory at the end.
            Assert.Contains("/ReportSys/Reports/CashQuery/GetDemoData", Page(Reports + "CashQuery/List2"));
        }

        [Fact]
        public void CompanySituationDashboardShowsTheSeededSalesOfTheMonth()
        {
            // The dashboard page must render.
            Page(Reports + "CompanySituation/Index");
            decimal Dec(string v) => decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
            decimal R(decimal v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);
            JToken Answer(string action) => JObject.Parse(Post(Reports + "CompanySituation/" + action, new Dictionary<string, string>()));
            string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");
            // First of this month as date text; with >= it admits every time of the month.
            var month = DateTime.Today.ToString("yyyy-MM-01");
            // First of the month five months back, so the half-year charts span six months
            // including this one.
            var halfYear = DateTime.Today.AddMonths(-5).ToString("yyyy-MM-01");

            // 销售概况: yesterday's and today's receipts and sales, today's sales per receipt, this month's sales
            var q = _site.Query("select (select count(*) from t_standin_pos_flow where oper_date like '" + Day(-1) + "%'), (select sum(sale_amt - ret_amt) from t_rm_daysum where oper_date like '" + Day(-1) + "%'), " +
                "(select count(*) from t_standin_pos_flow where oper_date like '" + Day(0) + "%'), (select sum(sale_amt - ret_amt) from t_rm_daysum where oper_date like '" + Day(0) + "%'), " +
                "(select sum(sale_amt - ret_amt) from t_rm_daysum where oper_date >= '" + month + "')").Split('|').Select(Dec).ToArray();
            // Expected in order: yesterday's receipts and sales, today's receipts and sales,
            // today's sales per receipt, and the month's sales.
            var sale = Answer("GetSaleInfo")["Data"];
            // Sales per receipt are rounded to 2 places away from zero, so 1000 over 3 receipts
            // gives 333.33; with no receipts today the division throws.
            Assert.Equal(new[] { q[0], q[1], q[2], q[3], R(q[3] / q[2]), q[4] },
                new[] { "before_sale", "before_saleamt", "curr_sale", "curr_saleamt", "curr_avg_price", "month_daleamt" }.Select(f => (decimal)sale[f]));

            // 热销商品排行: the month's goods by quantity sold
            var hot = _site.Query("select item_no, sum(sale_qty - ret_qty) from t_rm_daysum where oper_date >= '" + month + "' group by item_no order by 2 desc, sum(sale_amt - ret_amt) desc, item_no limit 10");
            // The top 10 by quantity, ties broken by amount and then item number, compared in
            // order.
            Assert.Equal(hot.Split('\n').Select(l => (l.Split('|')[0], Dec(l.Split('|')[1]))), Answer("GetHotItem")["Data"].Select(r => ((string)r["item_no"], (decimal)r["sale_qty"])));

            // each chart's [label, value] pairs (a bar's labels in Categories) are the seed's sums grouped as the chart names them
            Dictionary<string, decimal> Pairs(JToken chart, int series) => (chart["Categories"].Any()
                    ? chart["Categories"].Zip(chart["Series"][series]["Data"], (c, v) => new[] { c, v })
                    : chart["Series"][series]["Data"].Select(p => new[] { p[0], p[1] })).ToDictionary(p => (string)p[0], p => R((decimal)p[1]));
            // Maps the first column to the second, rounded to 2 places; a repeated label makes
            // ToDictionary throw.
            Dictionary<string, decimal> Totals(string sql) => _site.Query(sql).Split('\n').Select(l => l.Split('|')).ToDictionary(r => r[0], r => R(Dec(r[1])));
            // Builds the percentage of the month's total, rounded in SQL: 250 of 1000 gives 25.0.
            string Share(string amount, string table) => "round(100.0 * sum(" + amount + ") / (select sum(" + amount + ") from " + table + " where oper_date >= '" + month + "'), 2)";
            // The same special-price test as in the branch query reports, on t_rm_daysum aliased
            // d.
            var promoted = "exists (select 1 from t_rm_spec_price s where s.branch_no = d.branch_no and s.item_no = d.item_no and substr(d.oper_date, 1, 10) between substr(s.start_date, 1, 10) and substr(s.end_date, 1, 10))";
            // Each chart with the series it is read from and the SQL giving its labels and values.
            // Pairs takes labels from Categories when the chart has them, and otherwise reads
            // [label, value] pairs from the series data. The plan chart is read twice: series 0
            // against plans by class, and series 1 against sales of goods whose class starts with
            // each planned class, 0 where none sold.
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
            // Each chart is compared as a set of pairs sorted by label, so the chart's own order
            // is not checked.
            foreach (var (chart, series, sql) in charts)
            {
                var expected = Totals(sql);
                // A chart whose expected values sum to 0 would prove nothing.
                Assert.True(expected.Values.Sum() > 0, sql);
                Assert.Equal(expected.OrderBy(p => p.Key), Pairs(chart, series).OrderBy(p => p.Key));
            }
        }

        [Fact]
        public void ComprehensiveReportsListTheSeededSalesReceiptsAndPromotionsOfTheirFilter()
        {
            string Day(DateTime d) => d.ToString("yyyy-MM-dd");
            var month = DateTime.Today.AddDays(1 - DateTime.Today.Day);
            // The checks' dates: the first of this month, today, the first of last month and its
            // last day.
            string begin = Day(month), today = Day(DateTime.Today), last = Day(month.AddMonths(-1)), lastEnd = Day(month.AddDays(-1));
            // the grid (page 1) lists the rows the seed gives for the filter, its total is their count and its footer their
            // sums; the chart takes the same rows, a category per x key
            void Check(string report, string data, string chart, string x, string key, string y, string[] columns, string expected, bool storeRule, params string[] fields)
            {
                // Normalizes numeric text to "0.####" on both sides: "12.50" and "12.5000" give
                // "12.5" and "1e3" gives "1000"; other text stays as it is, and null becomes
                // empty.
                string Norm(string v) => decimal.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n) ? n.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture) : v ?? "";
                var rules = JArray.Parse(Filter(Reports + "Comprehensive/" + report, fields));
                // Without a store column, the branch_no rule is dropped.
                if (!storeRule) rules.RemoveAt(rules.Count - 1);
                // Page 1 of 50 rows must hold every expected row.
                var grid = JObject.Parse(Post(Reports + "Comprehensive/" + data, new Dictionary<string, string> { ["page"] = "1", ["rows"] = "50", ["filter"] = rules.ToString() }));
                var rows = (JArray)grid["rows"];
                // Each query row with its columns normalized; an empty result comes back as a
                // single empty line.
                var want = _site.Query(expected).Split('\n').Select(l => string.Join("|", l.Split('|').Select(Norm))).ToArray();
                // An empty first line therefore counts as no data.
                Assert.True(want.Length > 0 && want[0] != "", report + " has no seeded rows for " + string.Join(", ", fields));
                // Rows come in the query's ORDER BY order, with columns in the given order.
                Assert.Equal(want, rows.Select(r => string.Join("|", columns.Select(c => Norm((string)r[c])))));
                Assert.Equal(want.Length, (int)grid["total"]);
                // Only columns whose first-row JSON value is a number are summed into the footer;
                // text columns and the label are skipped.
                foreach (var c in columns.Where(c => rows[0][c].Type == JTokenType.Integer || rows[0][c].Type == JTokenType.Float))
                    Assert.Equal(rows.Sum(r => (decimal)r[c]), (decimal)grid["footer"][0][c]);
                // The chart gets the same rules, with x as category and y as value.
                var drawn = JObject.Parse(Post(Reports + "Comprehensive/" + chart, new Dictionary<string, string>
                    { ["filter"] = rules.ToString(), ["chartType"] = "column", ["x"] = x, ["y"] = y, ["yTitle"] = "值" }));
                // Rows are grouped by key in first-appearance order. Each category is the x of its
                // group's first row, and its value is the group's sum of y.
                var groups = rows.GroupBy(r => (string)r[key]).ToList();
                Assert.Equal(groups.Select(g => (string)g.First()[x]), drawn["Categories"].Select(c => (string)c));
                Assert.Equal(groups.Select(g => g.Sum(r => (decimal)r[y])), drawn["Series"][0]["Data"].Select(d => (decimal)d));
            }
            // Sales joined to item and store; the text ends with a space so more joins and a where
            // can follow.
            const string sales = " from t_rm_daysum d join t_bd_item_info i on i.item_no = d.item_no join t_bd_branch_info b on b.branch_no = d.branch_no ";
            // Net sales, then gross profit: net sales less net quantity times the item's price.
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
            // The promotion analysis page must render.
            Page(Reports + "Comprehensive/PromotionGoodsAnalysis");
        }

        [Fact]
        public void ExceptionReportsListStockWithoutSalesAndGoodsSoldBelowCost()
        {
            string Day(DateTime d) => d.ToString("yyyy-MM-dd");
            var month = DateTime.Today.AddDays(1 - DateTime.Today.Day);
            string begin = Day(month), today = Day(DateTime.Today), last = Day(month.AddMonths(-1)), lastEnd = Day(month.AddDays(-1));
            // as in the comprehensive reports test: grid rows, total and footer sums from the seed, and the chart from the rows
            void Check(string report, string data, string chart, string x, string key, string y, string[] columns, string expected, params string[] fields)
            {
                // Same normalization as in the comprehensive reports test.
                string Norm(string v) => decimal.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n) ? n.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture) : v ?? "";
                // The branch_no begins-with 00 rule stays in every case here.
                var filter = Filter(Reports + "Exception/" + report, fields);
                var grid = JObject.Parse(Post(Reports + "Exception/" + data, new Dictionary<string, string> { ["page"] = "1", ["rows"] = "50", ["filter"] = filter }));
                var rows = (JArray)grid["rows"];
                var want = _site.Query(expected).Split('\n').Select(l => string.Join("|", l.Split('|').Select(Norm))).ToArray();
                Assert.True(want.Length > 0 && want[0] != "", report + " has no seeded rows for " + string.Join(", ", fields));
                Assert.Equal(want, rows.Select(r => string.Join("|", columns.Select(c => Norm((string)r[c])))));
                Assert.Equal(want.Length, (int)grid["total"]);
                // Only the y column's sum is checked in the footer.
                Assert.Equal(rows.Sum(r => (decimal)r[y]), (decimal)grid["footer"][0][y]);
                var drawn = JObject.Parse(Post(Reports + "Exception/" + chart, new Dictionary<string, string>
                    { ["filter"] = filter, ["chartType"] = "column", ["x"] = x, ["y"] = y, ["yTitle"] = "值" }));
                var groups = rows.GroupBy(r => (string)r[key]).ToList();
                // A row with no name in x gives null here, which the chart sends as empty text.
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
            // The negative margin page must render.
            Page(Reports + "Exception/NegativeMargin");
        }

        [Fact]
        public void PurchasingSalesAndDistributionReportsListTheSeededSheetsSalesAndStocktakes()
        {
            // the seed's days (stubs/SqlServer/seed_report_e.sql): this month to today, last month and its last day
            var day = _site.Query("select date('now', 'localtime', 'start of month') || '|' || date('now', 'localtime') || '|' || " +
                                  "date('now', 'localtime', 'start of month', '-1 month') || '|' || date('now', 'localtime', 'start of month', '-1 day')").Split('|');
            // The dates come from the database clock in local time, so seed and expectations agree
            // on today; month and lastMonth are the yyyy-MM prefixes.
            string first = day[0], today = day[1], lastFirst = day[2], lastEnd = day[3], month = first.Substring(0, 7), lastMonth = lastFirst.Substring(0, 7);
            // Compares only the date part of a sheet's time, both ends inclusive.
            string Dates(string from, string to) => $"substr(m.oper_date, 1, 10) between '{from}' and '{to}'";
            // Approved PI sheets with their lines and items; the text ends in "and " for a further
            // condition.
            const string receipts = "from t_pm_sheet_master m join t_pm_sheet_detail pd on pd.sheet_no = m.sheet_no join t_bd_item_info i on i.item_no = pd.item_no " +
                                    "where m.trans_no = 'PI' and m.approve_flag = '1' and ";
            // Approved MO and DO sheets; a line without sub_amt is valued at real_qty times
            // valid_price.
            const string transfers = "select m.branch_no, m.d_branch_no, d.item_no, sum(ifnull(d.sub_amt, d.real_qty * d.valid_price)) from t_im_sheet_master m " +
                                     "join t_im_sheet_detail d on d.sheet_no = m.sheet_no where m.trans_no in ('MO', 'DO') and m.approve_flag = '1' and ";
            // A month's sales and receipts per store and big class. The union puts sales in one
            // column and receipt amounts in the other. The store and class filters apply after the
            // union, so 002 and 02 narrow both parts.
            string Invoicing(string m, string branch, string cls) =>
                $"select branch_no, bigcls_no, sum(sale), sum(received) from (select d.branch_no, substr(i.item_clsno, 1, 2) as bigcls_no, d.sale_amt - d.ret_amt as sale, 0 as received " +
                $"from t_rm_daysum d join t_bd_item_info i on i.item_no = d.item_no where substr(d.oper_date, 1, 7) = '{m}' " +
                $"union all select m.branch_no, substr(i.item_clsno, 1, 2), 0, pd.sub_amt {receipts} substr(m.oper_date, 1, 7) = '{m}') " +
                $"where branch_no like '{branch}' and bigcls_no like '{cls}%' group by branch_no, bigcls_no";
            // Approved CR stocktakes, valued at recheck_qty (or real_qty where there is none)
            // times in_price.
            const string stocktakes = "select m.branch_no, d.item_no, sum(ifnull(d.recheck_qty, d.real_qty) * d.in_price) from t_im_check_master m " +
                                      "join t_im_check_detail d on d.sheet_no = m.sheet_no where m.trans_no = 'CR' and m.approve_flag = '1' and ";
            // Per page: Label is the footer's label column; X and Key are the chart's name and
            // grouping columns, and Y is its value. Keys and Values are the columns compared, and
            // Filters and Expected pair up by index, the default period first.
            var pages = new[]
            {
                new { Page = "SupplierDeliveryStatus", Data = "GetSupplierDeliveryStatusData", Chart = "GetSupplierDeliveryStatusForChart",
                      Label = "supcust_no", X = "supcust_name", Key = "supcust_no", Y = "order_amt", Keys = new[] { "supcust_no" }, Values = new[] { "order_amt", "sheet_amt" },
                      Filters = new[] { new[] { "BeginDate=" + first, "EndDate=" + today }, new[] { "BeginDate=" + lastFirst, "EndDate=" + lastEnd, "BranchNo=002" } },
                      Expected = new[] { "", " and m.branch_no = '002'" }.Select((branch, f) =>
                          "select supcust_no, sum(case when trans_no = 'PO' then sheet_amt else 0 end), sum(case when trans_no = 'PI' then sheet_amt else 0 end) " +
                          "from t_pm_sheet_master m where trans_no in ('PO', 'PI') and approve_flag = '1' and " + (f == 0 ? Dates(first, today) : Dates(lastFirst, lastEnd)) + branch + " group by supcust_no").ToArray() },
                new { Page = "ReceivingSummary", Data = "GetReceivingSummaryData", Chart = "GetReceivingSummaryForChart",
                      Label = "sheet_no", X = "supcust_name", Key = "supcust_no", Y = "sheet_amt", Keys = new[] { "sheet_no", "supcust_no", "item_no" }, Values = new[] { "sheet_amt" },
                      Filters = new[] { new[] { "BeginDate=" + first, "EndDate=" + today }, new[] { "BeginDate=" + first, "EndDate=" + today, "OrderNo=PI002R170001", "SupcustNo=S002" } },
                      Expected = new[] { "", " and m.sheet_no = 'PI002R170001' and m.supcust_no = 'S002'" }.Select(more =>
                          "select m.sheet_no, m.supcust_no, pd.item_no, sum(pd.sub_amt) " + receipts + Dates(first, today) + more + " group by m.sheet_no, m.supcust_no, pd.item_no").ToArray() },
                new { Page = "MonthlyBranchTransferSum", Data = "GetMonthlyBranchTransferSumData", Chart = "GetMonthlyBranchTransferSumForChart",
                      Label = "branch_name", X = "branch_name", Key = "branch_no", Y = "sheet_amt", Keys = new[] { "branch_no", "d_branch_no", "item_no" }, Values = new[] { "sheet_amt" },
                      Filters = new[] { new[] { "BeginDate=" + first, "EndDate=" + today }, new[] { "BeginDate=" + lastFirst, "EndDate=" + lastEnd, "OtherBranchNo=003" } },
                      Expected = new[] { transfers + Dates(first, today), transfers + Dates(lastFirst, lastEnd) + " and m.d_branch_no = '003'" }
                          .Select(q => q + " group by m.branch_no, m.d_branch_no, d.item_no").ToArray() },
                new { Page = "MonthInvoicingStatements", Data = "GetMonthInvoicingStatementsData", Chart = "GetMonthInvoicingStatementsForData",
                      Label = "bigcls_name", X = "branch_name", Key = "branch_no", Y = "sale_amt", Keys = new[] { "branch_no", "bigcls_no" }, Values = new[] { "sale_amt", "in_amt" },
                      Filters = new[] { new[] { "Month=" + month }, new[] { "Month=" + lastMonth, "BranchNo=002", "TypeNo=02" } },
                      Expected = new[] { Invoicing(month, "%", ""), Invoicing(lastMonth, "002", "02") } },
                new { Page = "InventoryCorrectionsDaily", Data = "GetInventoryCorrectionsDailyData", Chart = "GetInventoryCorrectionsDailyForChart",
                      Label = "cls_no", X = "branch_name", Key = "branch_no", Y = "sheet_amt", Keys = new[] { "branch_no", "item_no" }, Values = new[] { "sheet_amt" },
                      Filters = new[] { new[] { "BeginDate=" + first }, new[] { "BeginDate=" + lastEnd, "BranchNo=001" } },
                      Expected = new[] { $"substr(m.oper_date, 1, 10) = '{first}'", $"substr(m.oper_date, 1, 10) = '{lastEnd}' and m.branch_no = '001'" }
                          .Select(q => stocktakes + q + " group by m.branch_no, d.item_no").ToArray() }
            };
            // Rounds to 2 places with banker's rounding and writes two decimals, so 12.5 reads
            // 12.50.
            string Amount(decimal v) => Math.Round(v, 2).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            foreach (var p in pages)
            {
                var url = Reports + "InvoicingAndDistribution/" + p.Page;
                // The page must render and carry its URL.
                Assert.Contains("value=\"" + url + "\"", Page(url));
                for (int f = 0; f < 2; f++)
                {
                    // the page's rules with the advanced rule branch_no begins with 00 (@as_where) where its rows have a store
                    var rules = JArray.Parse(Filter(url, p.Filters[f]));
                    // Where the rows' first key is not branch_no (the supplier and receiving
                    // pages), the advanced store rule is dropped.
                    if (p.Keys[0] != "branch_no") rules.Last.Remove();
                    // Keys stay as text and values go through Amount, so with two keys
                    // "001|02|1234.5|300" gives "001|02|1234.50|300.00". Lines are sorted
                    // ordinally, so the grid's row order does not matter.
                    var expected = _site.Query(p.Expected[f]).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(r => r.Split('|')).Select(r => string.Join("|", r.Take(p.Keys.Length).Concat(r.Skip(p.Keys.Length).Select(v => Amount(decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture))))))
                        .OrderBy(r => r, StringComparer.Ordinal).ToList();
                    // Each filter must have seeded rows.
                    Assert.NotEmpty(expected);
                    // url.Replace swaps the page name for the data action; 100 rows hold
                    // everything.
                    var data = JObject.Parse(Post(url.Replace(p.Page, p.Data), new Dictionary<string, string> { ["page"] = "1", ["rows"] = "100", ["filter"] = rules.ToString() }));
                    var rows = ((JArray)data["rows"]).Cast<JObject>().ToList();
                    Assert.Equal(expected, rows.Select(r => string.Join("|", p.Keys.Select(k => (string)r[k]).Concat(p.Values.Select(v => Amount((decimal)r[v])))))
                        .OrderBy(r => r, StringComparer.Ordinal));
                    // total equals the number of rows shown.
                    Assert.Equal(rows.Count, (int)data["total"]);
                    var footer = data["footer"][0];
                    // The label goes in the page's Label column.
                    Assert.Equal("合计：", (string)footer[p.Label]);
                    // Each value column of the footer is the rows' sum, compared at two places.
                    foreach (var v in p.Values) Assert.Equal(Amount(rows.Sum(r => (decimal)r[v])), Amount((decimal)footer[v]));

                    // the chart sums the rows' y by its key, named by x, in the rows' order
                    var chart = JObject.Parse(Post(url.Replace(p.Page, p.Chart), new Dictionary<string, string>
                        { ["filter"] = rules.ToString(), ["chartType"] = "column", ["x"] = p.X, ["y"] = p.Y, ["yTitle"] = "金额" }));
                    // Chart groups follow the rows' first-appearance order of Key, unlike the
                    // sorted grid comparison above.
                    var groups = rows.GroupBy(r => (string)r[p.Key]).ToList();
                    Assert.Equal(groups.Select(g => (string)g.First()[p.X]), chart["Categories"].Select(c => (string)c));
                    Assert.Equal(groups.Select(g => Amount(g.Sum(r => (decimal)r[p.Y]))), chart["Series"][0]["Data"].Select(v => Amount((decimal)v)));
                }
            }
        }

        [Fact]
        public void MonthPerformanceSumsTheMonthOfEachStoreClassOrSectionByItsUrl()
        {
            // The index page links the class page.
            Assert.Contains("/ReportSys/Reports/MonthPerformance/ByType", Page(Reports + "MonthPerformance/Index"));
            // the default filter (this month, every store, class or section) and June of last year in store 003 for
            // class 02 or section 10: the Url tells the service to send the class (ByType) or the section (BySection)
            foreach (var (month, branch, type, section) in new[] { (DateTime.Now.ToString("yyyy-MM"), "", "", ""), ((DateTime.Now.Year - 1) + "-06", "003", "02", "10") })
                AssertSalesAgainstPlan("MonthPerformance", "Month", month, branch, "oper_date",
                    ("Branch", "", new string[0]), ("Type", type, new[] { "TypeNo=" + type }), ("Section", section, new[] { "SectionNo=" + section }));

            // A month without a dash fails the server's date parse; only the message is checked,
            // not the status.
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
            // pie gives [name, value] pairs and no categories; column gives bare values and the
            // names as categories. Both are compared as compact JSON, so the values must serialize
            // as 80.0, not 80.
            Assert.Equal(data, chart["Series"]["Data"].ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal(categories, chart["Categories"].ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
