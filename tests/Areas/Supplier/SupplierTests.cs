/*
 * Drives the Supplier area of the running site over HTTP as the signed-in user S00001. It checks
 * pages, grids, saves and exports against the JSON or HTML replies, and against direct reads of
 * the same database through the fixture's Query, which returns a row's columns joined by '|'. The
 * private wrappers bind the shared SiteRequests helpers to this client, so each test reads as a
 * sequence of requests. All tests share one site and database through the "Web site" collection.
 * Several of them change seeded sheets, such as submitting CG0002 or approving WP001S0001, so some
 * expected lists depend on that shared state.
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

namespace Backend.Tests.Areas.Supplier
{
    /// <summary>
    /// The supplier portal (Supplier area) over HTTP against the started site, signed in as the
    /// seeded supplier user S00001 (supplier S001; rows in stubs/SqlServer/seed_supplier.sql, and the daily
    /// sales of its goods that the dashboard totals in stubs/SqlServer/seed_report_a.sql).
    /// </summary>
    [Collection("Web site")]
    public class SupplierTests
    {
        /// <summary>
        /// Prefixes for the area's Business and Sys controllers; tests append Controller/Action.
        /// </summary>
        private const string Biz = "/Supplier/Business/";
        private const string Sys = "/Supplier/Sys/";
        /// <summary>
        /// Kept for Query, which lets tests read the rows a request wrote or the sums a report
        /// should match.
        /// </summary>
        private readonly SiteFixture _site;
        /// <summary>
        /// Signed in once per test instance; every request below carries that user's session.
        /// </summary>
        private readonly HttpClient _client;

        public SupplierTests(SiteFixture site)
        {
            _site = site;
            _client = site.SignedIn("S00001");
        }

        private HttpResponseMessage Get(string path) => SiteRequests.Get(_client, path);

        private HttpResponseMessage Post(string path, IDictionary<string, string> form) => PostForm(_client, path, form);

        /// <summary>
        /// fieldValues alternate name and value, and page and rows choose the slice of the grid.
        /// </summary>
        private HttpResponseMessage GridResponse(string path, int page, int rows, params string[] fieldValues) =>
            SiteRequests.GridResponse(_client, path, page, rows, fieldValues);

        private JObject Grid(string path, params string[] fieldValues) => SiteRequests.Grid(_client, path, fieldValues);

        /// <summary>
        /// Static, so the dates are fixed once per run and a run that crosses midnight keeps the
        /// old day. On the 31st of a 31-day month, the range starts on the 1st.
        /// </summary>
        private static readonly string[] Month = { "beginDate", DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd"), "endDate", DateTime.Today.ToString("yyyy-MM-dd") };

        private HttpResponseMessage SaveResponse(string path, string action, object keyId, object model) =>
            SiteRequests.SaveResponse(_client, path, action, keyId, model);

        /// <summary>
        /// Parses the reply body as JSON, so a non-JSON answer such as an error page throws here
        /// instead of failing an assertion.
        /// </summary>
        private JObject Save(string path, string action, object keyId, object model) => JObject.Parse(Text(SaveResponse(path, action, keyId, model)));

        // ---- the pages, each opened from the menu, and the lists that run on the stand-in ----

        [Theory]
        [InlineData("Business/Onlineorder", "sheetNo", "WP001S0001,WP001S0002")]
        [InlineData("Business/PurchasePrice", "sheetNo", "IP001S0001,IP001S0002")]
        [InlineData("Business/Stock", "itemNo", "690001,690001,690002,690003")]
        [InlineData("Business/Product", "itemNo", "690001,690001,690002,690003")]
        [InlineData("Business/Statement", "sheetNo", "CP001S0001,CP001S0002")]
        [InlineData("Business/Release", "sheetNo", "RL0001,RL0002")]
        [InlineData("Business/CutRevert", "itemno", "CG0001,CG0003")] // and CG0002 once the chop-goods request test has submitted it
        [InlineData("Sys/Cutgoods", "itemno", "CG0001,CG0002,CG0003")]
        [InlineData("Sys/Introduce", "sheetNo", "RL0002")]
        public void ListPage_OpensFromTheMenuAndListsTheSuppliersSheets(string page, string field, string expected)
        {
            var url = "/Supplier/" + page + "/Index";
            // The menu for this user must link the page, which proves the page is reachable from
            // the menu and not only by URL.
            Assert.Contains(url, Text(Post("/Account/GetMenu", new Dictionary<string, string>())));
            var html = Text(Get(url));
            // The page's search form must hold an input named after the field the grid filters on.
            Assert.Contains("name=\"" + field + "\"", html);
            // Month supplies the date range, and EnableSupp=1 is appended to it.
            var grid = Grid("/Supplier/" + page + "/GetList", Month.Concat(new[] { "EnableSupp", "1" }).ToArray());
            // Goods codes in these rows start with 69 and are read from item_no; sheet codes,
            // including the CG numbers under itemno, are read from sheet_no.
            var keys = Column(grid, expected.StartsWith("69") ? "item_no" : "sheet_no");
            // Only the expected keys are kept and then sorted, so extra rows from other tests are
            // ignored. Each listed key must still appear as many times as it is listed; for
            // example, 690001 must appear twice. The expected list must be written in sorted
            // order.
            Assert.Equal(expected.Split(','), keys.Where(expected.Split(',').Contains).OrderBy(k => k));
        }

        // ---- one test a job ----

        [Fact]
        public void PortalShowsTheUserAndTheDashboardTotalsTheSuppliersSales()
        {
            Assert.Contains("经营方式：A", Text(Get("/Supplier/Home/PortalIndex")));
            // pr_rep_sale_total_query: the sales of S001's goods (t_da_jxc_daysum) from the first day of the period
            // (type 1 today, 2 this week from Monday, 3 this month), the goods at purchase price, the profit between,
            // and the store's share of the supplier's sales in all stores
            decimal R(decimal v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);
            var today = DateTime.Today;
            // Returns the sales amount and the same quantities priced at purchase price, summed
            // over S001's goods since the given day in the branches the LIKE pattern matches.
            decimal[] Sales(DateTime since, string branch) => _site.Query("select sum(j.pos_amt + j.so_amt + j.pos_ret_amt), sum((j.pos_qty + j.so_qty + j.pos_ret_qty) * i.price) " +
                "from t_da_jxc_daysum j join t_bd_item_info i on i.item_no = j.item_no where j.main_sup = 'S001' and j.oper_date >= '" + since.ToString("yyyy-MM-dd") + "' and j.branch_no like '" + branch + "'")
                .Split('|').Select(v => decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            // Day of week plus 6, mod 7, gives the days since Monday: Sunday (0) gives 6 and
            // Wednesday (3) gives 2. Adding 1 minus the day steps back to the 1st, so the 15th
            // goes back 14 days. An empty branch means all stores.
            foreach (var (type, since, branch) in new[] { ("1", today, "002"), ("2", today.AddDays(-(((int)today.DayOfWeek + 6) % 7)), ""), ("3", today.AddDays(1 - today.Day), "001") })
            {
                var mine = Sales(since, branch == "" ? "%" : branch);
                var data = JObject.Parse(Text(Post("/Supplier/Common/GetIndexTotal", new Dictionary<string, string> { ["branch"] = branch, ["type"] = type })))["Data"];
                // Without seeded sales in the period, every expected value would be zero and the
                // comparison would prove nothing.
                Assert.True(mine[0] > 0, "no sales of S001 seeded since " + since);
                // Counts the receipt lines of S001's goods in the same period and stores, which
                // the endpoint reports as pos_sum.
                var receipts = decimal.Parse(_site.Query("select count(*) from t_standin_pos_flow f join t_bd_item_info i on i.item_no = f.item_no where i.main_supcust = 'S001' " +
                    "and f.oper_date >= '" + since.ToString("yyyy-MM-dd") + "' and f.branch_no like '" + (branch == "" ? "%" : branch) + "'"));
                // Expected values in order: sales, profit as sales minus cost, cost, the store's
                // percentage of S001's sales in all stores, and the receipt count. Sales of 30 out
                // of 120 give a rate of 25. For type 2 the branch is all stores, so the rate is
                // 100.
                Assert.Equal(new[] { R(mine[0]), R(mine[0] - mine[1]), R(mine[1]), R(100 * mine[0] / Sales(since, "%")[0]), receipts },
                    new[] { "pos_amt", "porfit_amt", "ys_amt", "pos_amt_rate", "pos_sum" }.Select(f => (decimal)data[f]));
            }
            // pr_rep_sale_num_query: yesterday's and today's receipts holding the supplier's goods, hour by hour
            var chart = JObject.Parse(Text(Post("/Supplier/Common/GetIndexChart", new Dictionary<string, string> { ["branch"] = "001" })));
            // The yesterday series comes first and the today series second, which the hourly
            // comparison below relies on.
            Assert.Equal(new[] { "昨日客单量", "今日客单量" }, chart["Series"].Select(x => (string)x["name"]));
            // Matches oper_date as a text prefix of the day plus a two-digit hour, so a receipt at
            // 09:41 counts in hour 9 of that day.
            int[] Hours(int daysAgo) => Enumerable.Range(0, 24).Select(h => int.Parse(_site.Query("select count(*) from t_standin_pos_flow f join t_bd_item_info i on i.item_no = f.item_no " +
                "where i.main_supcust = 'S001' and f.branch_no = '001' and f.oper_date like '" + today.AddDays(-daysAgo).ToString("yyyy-MM-dd") + " " + h.ToString("00") + "%'"))).ToArray();
            Assert.Equal(new[] { Hours(1), Hours(0) }, chart["Series"].Select(x => x["data"].Select(v => (int)v).ToArray()));
            // Guards against both series being all zeros, which would match trivially.
            Assert.True(Hours(0).Sum() > 0);
        }

        [Fact]
        public void PickersAndParameters()
        {
            Assert.Equal(2, (int)JObject.Parse(Text(Post("/Supplier/Common/GetSysCommon", new Dictionary<string, string>())))["Data"]["store_pricebit"]);
            // The current id is the supplier code S001, not the user code S00001 that signed in.
            Assert.Equal("S001", (string)JObject.Parse(Text(Get("/Supplier/Common/GetCurrentId")))["operId"]);
            // keyCode is a LIKE pattern, and exactly these three goods must match, in this order.
            var goods = Grid("/Supplier/Common/GetCommonData", "type", "Goods", "sub", "all", "keyCode", "6900%");
            Assert.Equal(new[] { "690001", "690002", "690003" }, goods["rows"].Select(r => (string)r["No"]));
            var products = Grid("/Supplier/Common/GetProductData", "branchNo", "001", "keyCode", "690001");
            // Only one batch row is expected for 690001 at store 001.
            Assert.Equal(new[] { "60" }, Column(products, "stock_qty")); // the batches of the supplier at the store
            Assert.Contains("\"S10101\"", Text(Get("/Supplier/Common/GetProductTreeData")));
        }

        [Fact]
        public void ColumnSettingsAreSavedReadAndCleared()
        {
            // One header row with two columns; read sends it each time so the settings are applied
            // to these columns.
            var columns = "[[{\"field\":\"item_no\",\"title\":\"商品编码\"},{\"field\":\"stock_qty\",\"title\":\"库存\"}]]";
            // Renames the item_no header and hides stock_qty, while keeping both printable.
            var settings = "[{\"Columncode\":\"item_no\",\"Titlelabel\":\"商品编码\",\"Headname\":\"编码\",\"Displayflag\":\"1\",\"IsDisplay\":true,\"Printflag\":\"1\",\"IsPrint\":true}," +
                           "{\"Columncode\":\"stock_qty\",\"Titlelabel\":\"库存\",\"Headname\":\"库存\",\"Displayflag\":\"0\",\"IsDisplay\":false,\"Printflag\":\"1\",\"IsPrint\":true}]";
            Func<JObject> read = () => JObject.Parse(Text(Post("/Supplier/Common/GetColSettingList", new Dictionary<string, string> { ["ReportName"] = "列设置测试", ["GridColumns"] = columns })));
            Assert.True((bool)JObject.Parse(Text(Post("/Supplier/Common/SaveColSetting", new Dictionary<string, string> { ["ReportName"] = "列设置测试", ["GridID"] = "list", ["ColSettings"] = settings })))["Success"]);
            var saved = read()["rows"];
            // The saved header names come back in column order.
            Assert.Equal(new[] { "编码", "库存" }, saved.Select(c => (string)c["Headname"]));
            Assert.Equal(new[] { true, false }, saved.Select(c => (bool)c["IsDisplay"]));
            Assert.True((bool)JObject.Parse(Text(Post("/Supplier/Common/ClearColSetting", new Dictionary<string, string> { ["ReportName"] = "列设置测试", ["ColSettings"] = settings })))["Success"]);
            // After clearing, every column shows again, so the hidden flag on stock_qty is gone.
            Assert.All(read()["rows"], c => Assert.True((bool)c["IsDisplay"]));
        }

        [Fact]
        public void ExportOfAServiceTheContainerMakesAndPrint()
        {
            // ReleaseService takes its helpers in its constructor: the export resolves it from the container
            var xls = Export("Business/Release/FindData", "[[{\"field\":\"sheet_no\",\"title\":\"单号\"},{\"field\":\"item_name\",\"title\":\"名称\"}]]");
            // The export resolves the service and writes the seeded release row in the chosen
            // column order.
            Assert.Contains("<td align='left' >RL0001</td><td align='left' >葡萄汁</td>", xls);
            // The cache returns a key in Data. The print page later reads the title, columns and
            // the itemNo filter back through that key.
            var key = (string)JObject.Parse(Text(Post("/Supplier/Report/SaveReportPrintCache", new Dictionary<string, string>
            {
                ["PrintTitle"] = "商品库存", ["ShowTitle"] = "库存", ["QueryAddress"] = "Business/Stock/FindData", ["Filter"] = Rules("itemNo", "690002"),
                ["GridColumns"] = "[[{\"field\":\"item_no\",\"title\":\"商品编码\"},{\"field\":\"stock_qty\",\"title\":\"库存\",\"formatter\":\"utils.formatQty\",\"align\":\"right\"}]]"
            })))["Data"];
            var print = JObject.Parse(Text(Post("/Supplier/Report/GetReportPrintCache", new Dictionary<string, string> { ["Key"] = key })));
            Assert.Equal("库存", (string)print["Data"]["TABLEHEADTITLE"]);
            // formatQty writes 36 as 36.00, and the column's right alignment becomes the cell
            // style.
            Assert.Contains("<td style='text-align:left;'>690002</td><td style='text-align:right;'>36.00</td>", (string)print["Data"]["TABLEHTML"]);
        }

        [Fact]
        public void Orders()
        {
            Assert.Contains("首批补货", Text(Get(Biz + "Order/Detail/PO001S0001")));
            Assert.Contains("供应商[S001]自助制单", Text(Get(Biz + "Order/Edit")));
            Assert.Contains("PO001S0004", Column(Grid(Biz + "Order/TopList"), "sheet_no"));
            // what the page posts with its optional fields (note, the line's note) left empty
            var add = Save(Biz + "Order/Save", "Add", null, new { branch_no = "001", valid_date = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd"), memo = "", web_status = "", order_amt = 66,
                Details = new[] { new { item_no = "690001", large_qty = 1, real_qty = 12, valid_price = 5.5, sub_amt = 66, other3 = "" } } });
            Assert.True((bool)add["Success"], (string)add["Message"]);
            var list = Grid(Biz + "Order/GetList", Month.Concat(new[] { "branchNo", "001", "sheetNo", (string)add["Data"] }).ToArray());
            // Rows without a sheet number are dropped, so the new sheet must be the only real row
            // for its own number.
            Assert.Equal(new[] { (string)add["Data"] }, Column(list, "sheet_no").Where(n => !string.IsNullOrEmpty(n)));
            // quote(memo) shows an empty memo as '', so the saved note is an empty string rather
            // than NULL.
            Assert.Equal("''|66|供应商[S001]自助制单", _site.Query("select quote(memo), sheet_amt, other2 from t_pm_sheet_master where sheet_no = '" + (string)add["Data"] + "'"));
        }

        [Fact]
        public void OnlineOrders()
        {
            Assert.Equal(new[] { "690001" }, Column(Grid(Biz + "Onlineorder/GetDetailList?sheetNo=WP001S0001"), "item_no"));
            var update = Save(Biz + "Onlineorder/Save", "Update", null, new { sheet_no = "WP001S0001", branch_no = "001", valid_date = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd"), memo = "改为两箱", web_status = "0", order_amt = 110,
                Details = new[] { new { item_no = "690001", large_qty = 0, real_qty = 20, valid_price = 5.5, sub_amt = 110, other3 = "" } } });
            Assert.True((bool)update["Success"], (string)update["Message"]);
            var detail = Text(Get(Biz + "Onlineorder/Detail/WP001S0001"));
            Assert.Contains("改为两箱", detail);
            Assert.Equal("110|110", _site.Query("select order_amt, sheet_amt from t_pm_sheet_master where sheet_no = 'WP001S0001'"));
            // WP001S0002 is already approved in the seed, so only WP001S0001 can be approved.
            Assert.Equal("单据审核失败，单据已审核!", (string)Save(Biz + "Onlineorder/Save", "Submit", "WP001S0002", new { sheet_no = "WP001S0002" })["Message"]);
            Assert.Equal("单据审核成功!", (string)Save(Biz + "Onlineorder/Save", "Submit", "WP001S0001", new { sheet_no = "WP001S0001" })["Message"]);
            Assert.Equal("1", _site.Query("select approve_flag from t_pm_sheet_master where sheet_no = 'WP001S0001'"));
            // Approving an online order creates a PO sheet whose voucher_no is the online order's
            // number, carrying its amount and memo.
            Assert.Equal("110|改为两箱", _site.Query("select order_amt, memo from t_pm_sheet_master where voucher_no = 'WP001S0001' and trans_no = 'PO'"));
        }

        [Fact]
        public void PriceAdjustmentIsSubmittedOnce()
        {
            Assert.Contains("name=\"valid_date\"", Text(Get(Biz + "PurchasePrice/Edit/IP001S0001")));
            // Submitting sets approve_flag to 1. IP001S0002 is already submitted in the seed, and
            // its page shows that state.
            Assert.Equal("单据提交成功!", (string)Save(Biz + "PurchasePrice/Save", "Submit", "IP001S0001", new { sheet_no = "IP001S0001" })["Message"]);
            Assert.Equal("1", _site.Query("select approve_flag from t_pc_price_flow_master where sheet_no = 'IP001S0001'"));
            Assert.Contains("状态：已提交", Text(Get(Biz + "PurchasePrice/Edit/IP001S0002")));
        }

        [Theory]
        [InlineData("Receiving", "sheet_no", "PI001S0001")]
        [InlineData("ReturnOrder", "sheet_no", "RO001S0001")]
        [InlineData("Sale", "item_no", "690001")]
        [InlineData("SaleSum", "item_no", "690001")]
        public void GroupedListsShowTheirRows(string controller, string field, string value)
        {
            Assert.Contains("name=\"beginDate\"", Text(Get(Biz + controller + "/Index")));
            // The Month range plus itemNo 690001 must still return the seeded row for each list.
            var list = Grid(Biz + controller + "/GetList", Month.Concat(new[] { "itemNo", "690001" }).ToArray());
            Assert.Contains(value, Column(list, field));
        }

        [Fact]
        public void ReturnDetailShowsTheReturnAndIsLoggedAsOne()
        {
            Assert.Contains("破损退货", Text(Get(Biz + "ReturnOrder/Detail/RO001S0001")));
            // Opening the detail writes a log row for S001, and the newest row must carry this
            // memo.
            Assert.Equal("采购退货单 报表明细", _site.Query("select memo from t_fm_supcust_weblog where userid = 'S001' order by oper_date desc limit 1"));
        }

        [Fact]
        public void SalePageShowsTheAccountingSettings()
        {
            Assert.Contains("经营方式：A　核算方式：0", Text(Get(Biz + "Sale/Index")));
            // the page's default range (Month) ends today: today's sales, dated at midnight, are listed
            var today = JObject.Parse(Text(GridResponse(Biz + "Sale/GetList", 1, 1000, new[] { "tabIndex", "0", "branchNo", "" }.Concat(Month).ToArray())))["rows"]
                .Where(r => (DateTime?)r["oper_date"] == DateTime.Today).ToArray();
            // SQL joins the quantity and amount sums with '|', the same shape that Query returns
            // for two columns.
            var seeded = _site.Query("select sum(pos_qty + pos_ret_qty) || '|' || sum(pos_amt + pos_ret_amt) from t_da_jxc_daysum where main_sup = 'S001' and oper_date like '" + DateTime.Today.ToString("yyyy-MM-dd") + "%'");
            Assert.Equal(seeded.Split('|').Select(v => decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture)), new[] { today.Sum(r => (decimal)r["pos_qty"]), today.Sum(r => (decimal)r["pos_amt"]) });
        }

        [Fact]
        public void StockOfOneStore()
        {
            // itemNo 6900 matches several goods at store 001; the stocks must come in this order.
            var grid = Grid(Biz + "Stock/GetList", "branchNo", "001", "itemNo", "6900");
            Assert.Equal(new[] { "120", "36" }, Column(grid, "stock_qty"));
        }

        [Fact]
        public void ProductFileOfOneStore()
        {
            var grid = Grid(Biz + "Product/GetList", "branchNo", "000", "itemNo", "6900");
            Assert.Equal(new[] { "停售", "正常" }, Column(grid, "status_name"));
        }

        [Fact]
        public void StatementIsAnsweredOnceAndItsVouchersOpen()
        {
            Assert.Contains("本月对账", Text(Get(Biz + "Statement/Detail/CP001S0001")));
            // confirm_flag 2 with a comment is stored in approve_acc and approve_acc_desc.
            // CP001S0002 is already answered in the seed and is refused in the rule tests.
            Assert.Equal("操作成功!", (string)Save(Biz + "Statement/Save", "Add", null, new { sheet_no = "CP001S0001", confirm_flag = "2", comments = "同意" })["Message"]);
            Assert.Equal("2|同意", _site.Query("select approve_acc || '|' || approve_acc_desc from t_fm_recpay_master where sheet_no = 'CP001S0001'"));
            Assert.Contains("DP001S0001", Column(Grid(Biz + "Statement/TopList"), "sheet_no"));
            // Each voucher kind opens through the same Statement Detail action.
            foreach (var voucher in new[] { "FG001S0001", "PB001S0001", "KB001S0001", "DX001S0001", "KL001S0001", "LY001S0001", "ZL001S0001", "PI001S0001" })
                Assert.Contains(voucher, Text(Get(Biz + "Statement/Detail/" + voucher)));
        }

        [Fact]
        public void ReleaseRefusesAKnownItemAndABadPicture()
        {
            Assert.Contains("葡萄汁", Text(Get(Biz + "Release/Edit/RL0001")));
            // 690101 is already a known item, so adding a release under it is refused.
            Assert.Equal("添加失败，商品货号已存在!", (string)Save(Biz + "Release/Save", "Add", null, new { item_no = "690101", item_name = "葡萄汁" })["Message"]);
            var upload = new MultipartFormDataContent();
            // Three bytes sent as text/plain; the upload answers with the body 2 instead of a
            // stored picture.
            upload.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }) { Headers = { { "Content-Type", "text/plain" } } }, "file", "a.txt");
            Assert.Equal("2", Text(_client.PostAsync(Biz + "Release/UpLoad", upload).Result));
            Assert.Equal("保存成功!", (string)Save(Biz + "Release/Save", "Submit", "RL0001", new { sheet_no = "RL0001" })["Message"]);
            Assert.Equal("1", _site.Query("select approve_flag from t_web_release_item_info where sheet_no = 'RL0001'"));
        }

        [Fact]
        public void ChopGoodsReply()
        {
            // Reading Location works only because the response returned is the redirect itself,
            // not the page it points to.
            Assert.Equal("/Supplier/Business/CutRevert/Detail?id=CG0003", Get(Biz + "CutRevert/Edit/CG0003").Headers.Location?.OriginalString);
            Assert.Contains("节日备货", Text(Get(Biz + "CutRevert/Edit/CG0001")));
            // Both sheets must be listed, and other sheets may appear as well.
            Assert.Subset(new HashSet<string>(Column(Grid(Biz + "CutRevert/TopList"), "sheet_no")), new HashSet<string> { "CG0001", "CG0003" });
            var submit = Save(Biz + "CutRevert/Save", "Submit", null, new { sheet_no = "CG0001", Details = new[] { new { purchase_price = 5.2, flag = 0, promotion_flag = "", other1 = "" } } });
            Assert.True((bool)submit["Success"], (string)submit["Message"]);
            Assert.Equal("5.2", _site.Query("select purchase_price from t_web_supplier_reply where sheet_no = 'CG0001' and main_sup = 'S001'"));
        }

        [Fact]
        public void ChopGoodsRequestIsSubmittedThenCannotBeDeleted()
        {
            Assert.Equal("提交成功!", (string)Save(Sys + "Cutgoods/Save", "Submit", "CG0002", new { sheet_no = "CG0002" })["Message"]);
            // Once submitted, CG0002 counts as approved, so deleting it is refused.
            Assert.Equal("删除失败，单据已审核!", (string)Save(Sys + "Cutgoods/Save", "Delete", "CG0002", new { sheet_no = "CG0002" })["Message"]);
            // CG0003 has exactly one reply, from S001, carrying its note.
            var replies = Grid(Sys + "Cutgoods/GetDetailList?sheetNo=CG0003");
            Assert.Equal(new[] { "S001" }, Column(replies, "main_sup"));
            Assert.Equal(new[] { "三天到货" }, Column(replies, "other1"));
            Assert.Contains("CG0003", Text(Get(Sys + "Cutgoods/List/CG0003")));
        }

        [Fact]
        public void NoticeIsMarkedReadWhenOpened()
        {
            var page = Text(Get(Sys + "Introduce/Edit/RL0002"));
            Assert.Contains("芒果汁", page);
            // Opening the edit page alone has already set item_status to 1.
            Assert.Equal("1", _site.Query("select item_status from t_web_release_item_info where sheet_no = 'RL0002'"));
            // Takes the JSON object that the page's own script posts with Submit, greedily within
            // one line. Posting it moves item_status to 2.
            var submit = Save(Sys + "Introduce/Save", "Submit", null, JObject.Parse(Regex.Match(page, @"Introduce/Save"", (\{.*\}), ""Submit""").Groups[1].Value)); // the notice the page posts
            Assert.True((bool)submit["Success"], (string)submit["Message"]);
            Assert.Equal("2", _site.Query("select item_status from t_web_release_item_info where sheet_no = 'RL0002'"));
        }

        [Fact]
        public void Articles()
        {
            var articles = Grid(Sys + "Article/GetList", Month);
            // Within the Month range, the distinct user-type names must be exactly these two, in
            // ordinal order.
            Assert.Equal(new[] { "全部", "购销" }, Column(articles, "UserTypeName").Distinct().OrderBy(n => n, StringComparer.Ordinal));
            Assert.Contains("下月召开供应商大会", Text(Get(Sys + "Article/Detail/1")));
            // Opening the detail records exactly one read row for S001, and the unread list then
            // drops that article.
            Assert.Equal("1", _site.Query("select count(*) from t_web_article_read where article_id = 1 and userid = 'S001'"));
            Assert.DoesNotContain("供应商大会通知", Text(Get(Sys + "Article/GetNoReadList")));
            Assert.Equal("提交成功!", (string)Save(Sys + "Article/Save", "Submit", 2, new { ArticleId = 2 })["Message"]);
            // After submitting, editing article 2 redirects to its detail page.
            Assert.Equal("/Supplier/Sys/Article/Detail?id=2", Get(Sys + "Article/Edit/2").Headers.Location?.OriginalString);
        }

        [Fact]
        public void Comments()
        {
            // This grid answers with totalCount and items, not total and rows.
            var list = JObject.Parse(Text(GridResponse(Sys + "Comment/GetCommentList", 1, 20, "articleId", "1")));
            Assert.Equal(2, (int)list["totalCount"]);
            // The two seeded comments must come in this order, before the added one.
            Assert.Equal(new[] { "请提前发议程", "会准时参加" }, list["items"].Select(c => (string)c["Comment"]));
            var add = Save(Sys + "Comment/Save", "Add", null, new { ArticleId = 1, Comment = "好", CommentLevel = 5 });
            Assert.True((bool)add["Success"], (string)add["Message"]);
            Assert.Contains("好", JObject.Parse(Text(GridResponse(Sys + "Comment/GetCommentList", 1, 20, "articleId", "1")))["items"].Select(c => (string)c["Comment"]));
        }

        // ---- the rules the jobs rest on ----

        [Theory]
        [InlineData("Business/Onlineorder/GetList", 2)]
        [InlineData("Business/Statement/GetList", 2)]
        [InlineData("Sys/Cutgoods/GetList", 3)]
        public void Paging_GivesTheAskedPageAndTheWholeTotal(string path, int total)
        {
            // Asks for page 2 with one row per page. total must still count every row in the
            // range. nums 2 shows that row numbering continues across pages.
            var page2 = JObject.Parse(Text(GridResponse("/Supplier/" + path, 2, 1, Month)));
            Assert.Equal(total, (int)page2["total"]);
            Assert.Single(page2["rows"]);
            Assert.Equal(2, (int)page2["rows"][0]["nums"]);
        }

        [Theory]
        [InlineData("Business/Order/GetDetailList?sheetNo=PO001S0001", "item_no", "real_qty", "24")]
        [InlineData("Business/Order/GetDetailList?sheetNo=PO001S0001", "item_no", "sub_amt", "138")]
        [InlineData("Business/Onlineorder/GetDetailList?sheetNo=WP001S0002", "item_no", "confirm_amt", "66")]
        [InlineData("Business/PurchasePrice/GetDetailList?sheetNo=IP001S0001", "item_no", "stock_qty", "156")]
        [InlineData("Business/Statement/GetDetailList?sheetNo=CP001S0001", "branch_name", "should_amt", "89")]
        public void Footer_SumsTheLinesUnderTheLabel(string path, string label, string field, string sum)
        {
            // The first footer row puts the total label in the label column and the sum, as text,
            // under the summed field.
            var footer = Grid("/Supplier/" + path)["footer"][0];
            Assert.Equal("合计：", (string)footer[label]);
            Assert.Equal(sum, (string)footer[field]);
        }

        /// <summary>
        /// Without a filter, the range from 2000 to 2099 lets every dated row through. The reply
        /// must be marked as an Excel sheet, and its body is returned as HTML.
        /// </summary>
        private string Export(string address, string columns, string filter = null)
        {
            var response = Post("/Supplier/Report/ExportExcel", new Dictionary<string, string>
            {
                ["GridTitle"] = "导出", ["GridColumns"] = columns, ["QueryAddress"] = address, ["Filter"] = filter ?? Rules("beginDate", "2000-01-01", "endDate", "2099-12-31")
            });
            Assert.Equal("application/vnd.ms-excel", response.Content.Headers.ContentType.MediaType);
            return Text(response);
        }

        /// <summary>
        /// The mso-number-format "@" style makes Excel keep the cell as text, so the formatted date
        /// or time is not reparsed.
        /// </summary>
        [Theory]
        [InlineData("utils.formatTime", "<td align='left' style='mso-number-format:\"@\"'>2020-06-01 15:30:00</td>")]
        [InlineData("utils.formatTimeSimp", "<td align='left' style='mso-number-format:\"@\"'>2020-06-01 15:30</td>")]
        [InlineData("utils.formatOnlyTime", "<td align='left' style='mso-number-format:\"@\"'>15:30:00</td>")]
        [InlineData("utils.formatDate", "<td align='left' style='mso-number-format:\"@\"'>2020-06-01</td>")]
        public void Export_WritesEachFormatterAsItsCellFormat(string formatter, string cell)
        {
            // CG0004 was made at 15:30
            var columns = "[[{\"field\":\"sheet_no\",\"title\":\"单号\"},{\"field\":\"oper_date\",\"title\":\"日期\",\"formatter\":\"" + formatter + "\"}]]";
            // QueryAddress points into the Merchant area, although the request goes through the
            // Supplier report controller. The filter narrows the export to CG0004's day and item.
            var xls = Export("Merchant/Cutgoods/FindData", columns, Rules("itemno", "690003", "beginDate", "2020-06-01", "endDate", "2020-06-01"));
            Assert.Contains("<td align='left' >CG0004</td>" + cell, xls);
        }

        [Fact]
        public void Export_GroupedHeaderChildrenKeepTheirOwnFormat()
        {
            // sheet_no spans both header rows, and the group spans two children in the second row.
            // Cells follow the leaf columns, each with its own formatter and alignment.
            var columns = "[[{\"field\":\"sheet_no\",\"title\":\"单号\",\"rowspan\":2},{\"title\":\"金额与状态\",\"colspan\":2}]," +
                          "[{\"field\":\"sheet_amt\",\"title\":\"金额\",\"formatter\":\"utils.formatAmount\",\"align\":\"right\"},{\"field\":\"order_sta\",\"title\":\"状态\"}]]";
            var xls = Export("Business/Onlineorder/FindData", columns);
            // formatAmount gives the cell an Excel number format and right alignment, while the
            // value 55 is written unformatted.
            Assert.Contains("<td align='left' >WP001S0001</td><td align='right' style='vnd.ms-excel.numberformat: #,##0.00'>55</td><td align='left' >未审核</td>", xls);
        }

        /// <summary>
        /// A Detail request that redirects to List means the sheet is treated as confirmed.
        /// </summary>
        [Fact]
        public void SheetState_AChopGoodsSheetWithAnyConfirmedReplyIsShownAsConfirmed()
        {
            // CG0005: the cheaper reply (listed first) is not the confirmed one
            Assert.Equal("/Supplier/Sys/Cutgoods/List?id=CG0005", Get(Sys + "Cutgoods/Detail/CG0005").Headers.Location?.OriginalString);
        }

        /// <summary>
        /// Each row gives a path, an action, an optional key, the posted model, and the exact
        /// refusal message. The refusal comes either from the sheet's state or, in the last two
        /// rows, from a missing sheet number and an action the controller does not know.
        /// </summary>
        [Theory]
        [InlineData("Business/Onlineorder/Save", "Update", null, "{\"sheet_no\":\"WP001S0002\",\"web_status\":\"1\",\"Details\":[]}", "采购订单修改失败，单据已审核!")]
        [InlineData("Business/PurchasePrice/Save", "Update", null, "{\"sheet_no\":\"IP001S0002\",\"Details\":[]}", "调价申请单修改失败，单据已提交!")]
        [InlineData("Business/PurchasePrice/Save", "Submit", "IP001S0002", "{\"sheet_no\":\"IP001S0002\"}", "单据提交失败，单据已提交!")]
        [InlineData("Business/Release/Save", "Update", null, "{\"sheet_no\":\"RL0002\",\"item_no\":\"690102\"}", "采购订单修改失败，单据已审核!")]
        [InlineData("Business/Release/Save", "Submit", "RL0002", "{\"sheet_no\":\"RL0002\"}", "采购订单提交失败，单据已审核!")]
        [InlineData("Sys/Cutgoods/Save", "Modify", null, "{\"sheet_no\":\"CG0001\"}", "砍货信息修改失败，单据已审核!")]
        [InlineData("Sys/Article/Save", "Update", null, "{\"ArticleId\":1,\"ArticleTitle\":\"t\"}", "提交失败，数据已提交!")]
        [InlineData("Sys/Article/Save", "Submit", 1, "{\"ArticleId\":1}", "提交失败，数据已提交!")]
        [InlineData("Business/Statement/Save", "Add", null, "{\"sheet_no\":\"CP001S0002\",\"confirm_flag\":\"3\"}", "单据已批注，不能重复操作!")]
        [InlineData("Business/Statement/Save", "Add", null, "{\"confirm_flag\":\"3\"}", "单据编号不正确!")]
        [InlineData("Business/Order/Save", "Update", null, "{\"sheet_no\":\"PO001S0001\"}", "未知操作!")]
        public void SheetState_RefusesWhatTheSheetStateOrTheActionForbids(string path, string action, object keyId, string model, string message)
        {
            // The model is parsed to a JObject, so it is posted exactly as written in the row.
            var answer = Save("/Supplier/" + path, action, keyId, JObject.Parse(model));
            Assert.False((bool)answer["Success"]);
            Assert.Equal(message, (string)answer["Message"]);
        }
    }
}
