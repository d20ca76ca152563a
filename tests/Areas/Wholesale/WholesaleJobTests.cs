/*
 * Drives the Wholesale area over HTTP as one signed-in customer, checking pages, grid and JSON
 * replies and, after writes, the rows Portal.Query reads back. xUnit creates a new class instance
 * per test, so each test gets a fresh Portal from the shared SiteFixture. Saves post a model with
 * an action such as Add, Modify, Submit, Receive or Refund through Portal.SaveJson, and the Order
 * helper builds the model Order/Edit would post. The seeded orders and settlements that get
 * changed, SS0000000003, SS0000000006, SS0000000007 and RP0000000001, are each touched by one test
 * only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Backend.Tests.Web;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.Web.SiteRequests;

namespace Backend.Tests.Areas.Wholesale
{
    /// <summary>
    /// The jobs of the Wholesale portal, run over HTTP as the seeded wholesale
    /// customer W00001 (C001) on the started site and the seed of stubs/SqlServer/seed_wholesale.sql.
    /// </summary>
    [Collection("Web site")]
    public class WholesaleJobTests
    {
        private readonly Portal _user;

        public WholesaleJobTests(SiteFixture site)
        {
            _user = new Portal(site, "W00001");
        }

        [Fact]
        public void Portal_IsTheStartPageAndListsTheCustomersLatestOrdersAndOpenStatements()
        {
            // The shared start page sends this user into the Wholesale area, and the Location
            // header is compared as returned.
            Assert.Equal("/Wholesale/Home/PortalIndex", _user.Get("/Home/PortalIndex").Headers.Location.OriginalString);
            var page = _user.Page("/Wholesale/Home/PortalIndex");
            Assert.Contains("href=\"/Wholesale/Business/Order/List\"", page);
            Assert.Contains("href=\"/Wholesale/Business/Settlement/List\"", page);

            var orders = Column(_user.Post("/Wholesale/Business/Order/GetIndexTop", new Dictionary<string, string>()), "sheet_no").ToList();
            Assert.Contains("SS0000000002", orders);
            Assert.DoesNotContain("SS0000000001", orders);   // not submitted
            Assert.DoesNotContain("SS0000000009", orders);   // another customer's
            var statements = Column(_user.Post("/Wholesale/Business/Settlement/GetIndexTop", new Dictionary<string, string>()), "sheet_no").ToList();
            Assert.Contains("RP0000000002", statements);
            Assert.DoesNotContain("RP0000000003", statements); // approved
        }

        [Fact]
        public void Pickers_FindProductsAtTheCustomersPriceAndTheClassTree()
        {
            Assert.Contains("name=\"keyCode\"", _user.Page("/Wholesale/Common/SelectProduct?branchNo=000001"));
            // With only branchNo set, at least three products are expected; using >= keeps the
            // check true if more products are seeded.
            var all = _user.Grid("/Wholesale/Common/GetProductData", "branchNo", "000001");
            Assert.True((int)all["total"] >= 3);
            // keyCode 1000 together with class 0301 narrows the list to 10001 and 10002. The first
            // row's price and stock are the values for C001 at branch 000001.
            var juice = _user.Grid("/Wholesale/Common/GetProductData", "branchNo", "000001", "keyCode", "1000", "cls", "0301");
            Assert.Equal(new[] { "10001", "10002" }, Column(juice, "item_no"));
            Assert.Equal(7.5m, (decimal)juice["rows"][0]["sale_price"]);  // price type 1 of C001: base_price1
            Assert.Equal(120m, (decimal)juice["rows"][0]["stock_qty"]);

            // The class tree is a JSON array of nodes with id, children and leaf. Node 03 nests
            // two levels down to 030101, and node 04 is marked as a leaf.
            var tree = JArray.Parse(_user.Text("/Wholesale/Common/GetProductClsTreeData", new Dictionary<string, string>()));
            var drinks = tree.Single(n => (string)n["id"] == "03");
            Assert.Equal("030101", (string)drinks["children"][0]["children"][0]["id"]);
            Assert.True((bool)tree.Single(n => (string)n["id"] == "04")["leaf"]);
            Assert.Equal(2, (int)JObject.Parse(_user.Text("/Wholesale/Common/GetSysCommon", new Dictionary<string, string>()))["Data"]["store_amtbit"]);
        }

        [Fact]
        public void ColumnSettings_AreSavedPerReportAndClearedBackToTheGridsColumns()
        {
            const string columns = "[[{\"field\":\"sheet_no\",\"title\":\"单号\"},{\"field\":\"sheet_amt\",\"title\":\"金额\"}]]";
            var form = new Dictionary<string, string> { ["ReportName"] = "批发订单W", ["GridColumns"] = columns };
            Assert.Contains("name=\"GridColumns\"", _user.Page("/Wholesale/Common/ColumnSetting?ReportName=x"));
            var defaults = _user.Post("/Wholesale/Common/GetColSettingList", form);
            // This area's reply uses totals/result, where the Franchisee area uses total/rows. The
            // two grid columns give two default settings.
            Assert.Equal(2, (int)defaults["totals"]);

            var settings = (JArray)defaults["result"];
            // This hides the second column and renames its head. After saving, the next read
            // returns both changes instead of the defaults.
            settings[1]["IsDisplay"] = false;
            settings[1]["Headname"] = "订单金额";
            var saved = _user.Post("/Wholesale/Common/SaveColSetting", new Dictionary<string, string> { ["ReportName"] = "批发订单W", ["GridID"] = "list", ["ColSettings"] = settings.ToString() });
            Assert.True((bool)saved["Success"]);
            var amount = _user.Post("/Wholesale/Common/GetColSettingList", form)["result"][1];
            Assert.False((bool)amount["IsDisplay"]);
            Assert.Equal("订单金额", (string)amount["Headname"]);

            // Clearing replies with the rebuilt defaults in Data, so the head is back to the grid
            // title 金额, and the next list shows the column as displayed again.
            var cleared = _user.Post("/Wholesale/Common/ClearColSetting", new Dictionary<string, string> { ["ReportName"] = "批发订单W", ["ColSettings"] = settings.ToString() });
            Assert.Equal("金额", (string)cleared["Data"][1]["Headname"]);
            Assert.True((bool)_user.Post("/Wholesale/Common/GetColSettingList", form)["result"][1]["IsDisplay"]);
        }

        [Fact]
        public void ExportAndPrint_RunTheListsQueryForTheSignedInCustomer()
        {
            // GridColumns, QueryAddress and Filter tell the exporter which list query to run and
            // how to lay out its columns; Filter status 0 selects orders that are not yet
            // submitted.
            var report = new Dictionary<string, string>
            {
                ["GridTitle"] = "批发订单",
                ["GridColumns"] = "[[{\"field\":\"sheet_no\",\"title\":\"单号\"},{\"field\":\"sheet_amt\",\"title\":\"金额\",\"formatter\":\"utils.formatAmount\"}]]",
                ["QueryAddress"] = "Order/WOrder/FindData",
                ["Filter"] = "[{\"Field\":\"status\",\"Value\":\"0\"}]"
            };
            var excel = _user.Send("/Wholesale/Report/ExportExcel", report);
            Assert.Equal("application/vnd.ms-excel", excel.Content.Headers.ContentType.MediaType);
            // The Excel reply is an HTML table. SS0000000001 matches status 0, while another
            // customer's SS0000000009 and the submitted SS0000000002 are absent.
            var table = Text(excel);
            Assert.Contains(">SS0000000001</td>", table);
            Assert.DoesNotContain("SS0000000009", table);
            Assert.DoesNotContain("SS0000000002", table);   // submitted: not status 0

            var key = (string)_user.Post("/Wholesale/Report/SaveReportPrintCache", new Dictionary<string, string>
            {
                ["PrintTitle"] = "批发订单", ["ShowTitle"] = "批发订单", ["GridColumns"] = report["GridColumns"],
                ["QueryAddress"] = report["QueryAddress"], ["Filter"] = report["Filter"]
            })["Data"];
            // This area's print cache returns a pair: Item1 is the title and Item2 the HTML with
            // left-aligned cells, unlike the Franchisee area's printContent.
            var print = _user.Post("/Wholesale/Report/GetReportPrintCache", new Dictionary<string, string> { ["Key"] = key });
            Assert.Equal("批发订单", (string)print["Data"]["Item1"]);
            Assert.Contains("<td style='text-align:left;'>SS0000000001</td>", (string)print["Data"]["Item2"]);
            // The report page is given the key and is expected to fetch the cached print through
            // GetReportPrintCache.
            Assert.Contains("/Wholesale/Report/GetReportPrintCache", _user.Page("/Wholesale/Report/CommonReportList?key=" + key));
        }

        [Fact]
        public void Orders_AreListedOpenedSubmittedAndReceived()
        {
            Assert.Contains("name=\"status\"", _user.Page("/Wholesale/Business/Order/List"));
            var list = _user.Grid("/Wholesale/Business/Order/GetList", "beginDate", Portal.MonthStart, "endDate", Portal.Today);
            // Assert.Subset lets the month's list hold further orders, such as ones the write
            // tests add for today, while still requiring these three.
            Assert.Subset(new HashSet<string>(Column(list, "sheet_no")), new HashSet<string> { "SS0000000001", "SS0000000002", "SS0000000005" });
            Assert.DoesNotContain("SS0000000009", Column(list, "sheet_no"));
            // The status filter alone, without any dates, returns only SS0000000004.
            Assert.Equal(new[] { "SS0000000004" }, Column(_user.Grid("/Wholesale/Business/Order/GetList", "status", "FK0"), "sheet_no"));
            Assert.Contains("name=\"valid_date\"", _user.Page("/Wholesale/Business/Order/Edit/SS0000000001"));
            Assert.Contains("批发路1号", _user.Page("/Wholesale/Business/Order/Edit"));   // a new order: the customer's address

            var submitted = _user.SaveJson("/Wholesale/Business/Order/Save", new { sheet_no = "SS0000000006" }, "Submit", "SS0000000006");
            Assert.Equal("单据提交成功!", (string)submitted["Message"]);
            var received = _user.SaveJson("/Wholesale/Business/Order/Save", new { sheet_no = "SS0000000003" }, "Receive", "SS0000000003");
            Assert.Equal("收货成功!", (string)received["Message"]);
            // other2 is read for SS0000000006 and SS0000000003, ordered by sheet_no descending so
            // that group_concat gives SS0000000006 first. "1|3" therefore means Submit set 1 and
            // Receive set 3.
            Assert.Equal("1|3", _user.Query("select group_concat(other2, '|') from (select other2 from t_wm_sheet_master where sheet_no in ('SS0000000006', 'SS0000000003') order by sheet_no desc)"));
            Assert.Contains("已收货", _user.Page("/Wholesale/Business/Order/Detail/SS0000000003"));
        }

        [Fact]
        public void OrderWrites_AddModifyAndRefundAreWrittenAndListed()
        {
            // Add (pr_getsheetno, then inserts), Modify (update and inserts) and Refund (pr_getsheetno, then
            // inserts) write through their SqlTransaction; what they write reads back in the list
            var line = new { item_no = "10001", real_qty = 12, valid_price = 7.5, sub_amt = 90, other1 = "", purchase_spec = 12 };
            // An empty sheet_no with Add has the server number the order and return it in Data.
            // Success is asserted with Message as the failure text.
            var add = _user.SaveJson("/Wholesale/Business/Order/Save", Order("", "新", line), "Add");
            var sheetNo = (string)add["Data"];
            Assert.True((bool)add["Success"], (string)add["Message"]);
            Assert.Contains(sheetNo, Column(_user.Grid("/Wholesale/Business/Order/GetList", "beginDate", Portal.MonthStart, "endDate", Portal.Today), "sheet_no"));
            // Modify sends the same line twice with a new note, so 90 + 90 gives sheet_amt 180,
            // which is read back with the note and the detail count as "改|180|2".
            var modify = _user.SaveJson("/Wholesale/Business/Order/Save", Order(sheetNo, "改", line, line), "Modify");
            Assert.Equal("保存成功!", (string)modify["Message"]);
            var refund = _user.SaveJson("/Wholesale/Business/Order/Save", new { sheet_no = "SS0000000007", other1 = "破损" }, "Refund", "SS0000000007");
            Assert.Equal("申请退货成功!", (string)refund["Message"]);

            Assert.Equal("改|180|2", _user.Query("select other1 || '|' || cast(sheet_amt as int) || '|' || (select count(*) from t_wm_sheet_detail where sheet_no = '" + sheetNo + "') from t_wm_sheet_master where sheet_no = '" + sheetNo + "'"));
            // The refund creates a new sheet, returned in Data and found by trans_no RI and
            // voucher_no SO0000000007, while SS0000000007 itself gets other2 7.
            Assert.Equal("7|" + (string)refund["Data"], _user.Query("select (select other2 from t_wm_sheet_master where sheet_no = 'SS0000000007') || '|' || sheet_no from t_wm_sheet_master where trans_no = 'RI' and voucher_no = 'SO0000000007'"));
        }

        [Fact]
        public void OrderAdd_TwoNewOrdersGetTwoNumbersAndAFailingLineLeavesNoRow()
        {
            var line = new { item_no = "10001", real_qty = 12, valid_price = 7.5, sub_amt = 90, other1 = "", purchase_spec = 12 };
            var first = (string)_user.SaveJson("/Wholesale/Business/Order/Save", Order("", "一", line), "Add")["Data"];
            var second = (string)_user.SaveJson("/Wholesale/Business/Order/Save", Order("", "二", line), "Add")["Data"];
            // Two Adds in a row must draw different numbers.
            Assert.NotEqual(first, second);
            // Ordering by other1 = '二' sorts the false (0) row first, so group_concat yields "一|二"
            // whatever the sheet numbers are.
            Assert.Equal("一|二", _user.Query("select group_concat(other1, '|') from (select other1 from t_wm_sheet_master where sheet_no in ('" + first + "', '" + second + "') order by other1 = '二')"));

            // the second line's pack size 0 fails its line after the header and the first line are written
            var broken = _user.SaveJson("/Wholesale/Business/Order/Save", Order("", "坏", line, new { item_no = "10002", real_qty = 1, valid_price = 1.0, sub_amt = 1, other1 = "", purchase_spec = 0 }), "Add");
            Assert.False((bool)broken["Success"]);
            // A count of 0 shows that the header and first line, already written when the second
            // line failed, were rolled back with it.
            Assert.Equal("0", _user.Query("select count(*) from t_wm_sheet_master where other1 = '坏'"));
        }

        /// <summary>What Order/Edit posts: its fields (the address and the lines' notes left empty) and its lines.</summary>
        private static object Order(string sheetNo, string note, params object[] lines) =>
            new { sheet_no = sheetNo, branch_no = "000001", valid_date = Portal.Today, other1 = note, other4 = "", Details = lines };

        [Fact]
        public void Settlements_AreListedOpenedAndConfirmed()
        {
            Assert.Contains("name=\"beginDate\"", _user.Page("/Wholesale/Business/Settlement/List"));
            var list = _user.Grid("/Wholesale/Business/Settlement/GetList", "beginDate", Portal.MonthStart, "endDate", Portal.Today);
            // For the month, the settlement list holds exactly these three, in this order, open
            // and approved alike.
            Assert.Equal(new[] { "RP0000000001", "RP0000000002", "RP0000000003" }, Column(list, "sheet_no"));
            Assert.Contains("部分付款", _user.Page("/Wholesale/Business/Settlement/Detail/RP0000000001"));

            // Confirming with flag 3 and a comment stores both, and records C001 as confirm_man:
            // the customer number, not the web user W00001.
            var confirmed = _user.SaveJson("/Wholesale/Business/Settlement/Save", new { sheet_no = "RP0000000001", confirm_flag = "3", comments = "金额不符" });
            Assert.Equal("操作成功!", (string)confirmed["Message"]);
            Assert.Equal("3|金额不符|C001", _user.Query("select confirm_flag || '|' || comments || '|' || confirm_man from t_fm_supcust_dp where sheet_no = 'RP0000000001'"));
        }
    }
}
