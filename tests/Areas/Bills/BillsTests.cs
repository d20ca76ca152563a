/*
 * Drives the Bills area of the running site over HTTP and checks its answers: JSON grids by
 * column, HTML pages by fragment, and database rows read back through the fixture's Query. Each
 * test uses the client signed in as B00001, except the portal page, which is fetched with another
 * client from the fixture. The helpers below only bind that client and the Business prefix to the
 * shared SiteRequests calls. Several tests approve, add, edit or delete seeded sheets, and the
 * tests share the database of the "Web site" collection fixture.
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

namespace Backend.Tests.Areas.Bills
{
    /// <summary>
    /// The store sheets portal (Bills area) over HTTP against the started site, signed in as
    /// the seeded sheet user B00001 (operator 1002 of store 001; rows in stubs/SqlServer/seed_bills.sql).
    /// </summary>
    [Collection("Web site")]
    public class BillsTests
    {
        /// <summary>
        /// Prefix of every controller under the Business folder of the area; Save and the list,
        /// edit and detail addresses are built on it.
        /// </summary>
        private const string Business = "/Bills/Business/";
        private readonly SiteFixture _site;
        private readonly HttpClient _client;

        public BillsTests(SiteFixture site)
        {
            _site = site;
            // Every request below goes out with this user's sign-in unless a test passes another
            // client.
            _client = site.SignedIn("B00001");
        }

        /// <summary>
        /// A null client falls back to the signed-in one, so only the portal test has to pass its
        /// own client.
        /// </summary>
        private HttpResponseMessage Get(string path, HttpClient client = null) => SiteRequests.Get(client ?? _client, path);

        private HttpResponseMessage PostForm(string path, IDictionary<string, string> form) => SiteRequests.PostForm(_client, path, form);

        private JObject Grid(string path, params string[] fieldValues) => SiteRequests.Grid(_client, path, fieldValues);

        /// <summary>
        /// Approve, add, edit and delete all post to the controller's single Save action, told
        /// apart by the action name; a missing model is sent as an empty object.
        /// </summary>
        private HttpResponseMessage Save(string controller, string action, object keyId, object model = null) =>
            SaveResponse(_client, Business + controller + "/Save", action, keyId, model ?? new { });

        // The portal lists the sheet pages, and each opens for the sheet user.
        [Fact]
        public void Portal_LinksTheSheetPages()
        {
            // Fetched with a different client from the fixture than the signed-in one, while the
            // six links are then opened as B00001.
            var portal = Text(Get("/Bills/Home/PortalIndex", _site.Client()));
            // Splitting on double quotes turns every attribute value into a piece, so the pieces
            // starting with /Bills/ are the link targets of the page.
            var links = portal.Split('"').Where(s => s.StartsWith("/Bills/")).ToList();
            Assert.Equal(6, links.Count);
            foreach (var link in links)
                Assert.Equal(HttpStatusCode.OK, Get(link).StatusCode);
        }

        // The pickers of branches, suppliers and goods (with the stock of the store's sub-branches).
        [Fact]
        public void Pickers_FindBranchesSuppliersAndGoodsWithStock()
        {
            Assert.Contains("name=\"branchNo\" value=\"001\"", Text(Get("/Bills/Common/SelectProduct")));
            // The system settings come back as JSON; store_pricebit is expected to be 2 for this
            // store.
            Assert.Equal(2, (int)JObject.Parse(Text(Get("/Bills/Common/GetSysCommon")))["Data"]["store_pricebit"]);

            // With sub dcRequisition the branch picker lists the centres a requisition can go to:
            // 099 is one, and the user's own store 001 is not.
            var centres = Column(Grid("/Bills/Common/GetCommonData", "type", "Branch", "sub", "dcRequisition", "keyCode", "%"), "No");
            Assert.Contains("099", centres);
            Assert.DoesNotContain("001", centres);
            Assert.Contains("S001", Column(Grid("/Bills/Common/GetCommonData", "type", "Supp", "keyCode", "S%"), "No"));
            // A goods search with the "%" pattern is expected to find nothing, while the product
            // picker below does find items.
            Assert.Equal(0, (int)Grid("/Bills/Common/GetCommonData", "type", "Goods", "keyCode", "%")["total"]);

            // Searching on the code prefix 99000 for store 001 returns three items, in this order.
            var goods = Grid("/Bills/Common/GetProductData", "branchNo", "001", "keyCode", "99000");
            Assert.Equal(new[] { "9900000000011", "9900000000028", "9900000000035" }, Column(goods, "item_no"));
            // Stock is reported per item; the third has none.
            Assert.Equal(new[] { "40", "48", "0" }, Column(goods, "stock_qty"));
            // With stockFlag 1 the zero-stock item drops out, so 3 items become 2.
            Assert.Equal(2, (int)Grid("/Bills/Common/GetProductData", "branchNo", "001", "keyCode", "99000", "stockFlag", "1")["total"]);
        }

        // The column settings of a list are stored per operator and cleared back to the defaults.
        [Fact]
        public void ColumnSettings_AreSavedReadAndCleared()
        {
            // The grid's column definitions as a nested array, as the list page posts them; their
            // titles are the defaults the settings start from.
            const string columns = "[[{\"field\":\"sheet_no\",\"title\":\"单号\"},{\"field\":\"sheet_amt\",\"title\":\"金额\"}]]";
            // Each call reads the stored settings again, so the asserts below see what the server
            // kept and not the local copy.
            JArray Read() => (JArray)JObject.Parse(Text(PostForm("/Bills/Common/GetColSettingList",
                new Dictionary<string, string> { ["ReportName"] = "门店收货", ["GridColumns"] = columns })))["arrDisplay"];
            Assert.Equal(HttpStatusCode.OK, Get("/Bills/Common/ColumnSetting").StatusCode);

            // Rename the first column and stop the second from printing, then save the whole array
            // back.
            var settings = Read();
            settings[0]["Headname"] = "收货单号";
            settings[1]["IsPrint"] = false;
            var saved = JObject.Parse(Text(PostForm("/Bills/Common/SaveColSetting",
                new Dictionary<string, string> { ["ReportName"] = "门店收货", ["GridID"] = "list", ["ColSettings"] = settings.ToString() })));
            Assert.True((bool)saved["Success"]);
            Assert.Equal("收货单号", (string)Read()[0]["Headname"]);
            Assert.False((bool)Read()[1]["IsPrint"]);

            // Clearing is given the same columns and answers with the defaults, so the first
            // Headname is again the title from the column definitions.
            var cleared = JObject.Parse(Text(PostForm("/Bills/Common/ClearColSetting",
                new Dictionary<string, string> { ["ReportName"] = "门店收货", ["ColSettings"] = settings.ToString() })));
            Assert.Equal("单号", (string)cleared["Data"][0]["Headname"]);
            // Clearing also deletes the operator's stored rows for this report.
            Assert.Equal("0", _site.Query("select count(*) from t_web_supp_sheet_detail_info where oper_id = '1002' and main_name = '门店收货'"));
        }

        // A sheet list exported as an Excel table and shown for printing, through the service of its address.
        [Fact]
        public void ExportAndPrint_RunTheListOfTheQueryAddress()
        {
            // Columns with formatters, so the export and print tables render dates and amounts
            // formatted rather than raw.
            const string columns = "[[{\"field\":\"sheet_no\",\"title\":\"单号\"},{\"field\":\"oper_date\",\"title\":\"日期\",\"formatter\":\"utils.formatTime\"}," +
                                   "{\"field\":\"sheet_amt\",\"title\":\"金额\",\"formatter\":\"utils.formatAmount\"}]]";
            // QueryAddress names the list action whose rows are exported; the filter narrows it to
            // sheet numbers starting YH00199.
            var export = PostForm("/Bills/Report/ExportExcel", new Dictionary<string, string>
            {
                ["GridTitle"] = "要货申请", ["GridColumns"] = columns, ["QueryAddress"] = "Business/Requisition/FindData",
                ["Filter"] = "[{\"Field\":\"sheetNo\",\"Value\":\"YH00199\"}]"
            });
            // The export is sent as an Excel media type, but its body is checked as an HTML table.
            Assert.Equal("application/vnd.ms-excel", export.Content.Headers.ContentType.MediaType);
            var table = Text(export);
            Assert.Contains(">YH0019900001</td>", table);
            Assert.Contains(">YH0019900003</td>", table);

            // Saving the print data returns a key in Data, which is then the only thing needed to
            // fetch the printable table.
            var key = (string)JObject.Parse(Text(PostForm("/Bills/Report/SaveReportPrintCache", new Dictionary<string, string>
            {
                ["PrintTitle"] = "门店收货", ["ShowTitle"] = "收货单", ["GridColumns"] = columns,
                ["QueryAddress"] = "Business/BReceiving/FindData", ["Filter"] = "[]"
            })))["Data"];
            var print = JObject.Parse(Text(PostForm("/Bills/Report/GetReportPrintCache", new Dictionary<string, string> { ["Key"] = key })));
            // The field name PrintTile is the one the response uses.
            Assert.Equal("收货单", (string)print["Data"]["PrintTile"]);
            Assert.Contains(">PI0019900001</td>", (string)print["Data"]["PrintTable"]);
            // The receiving sheet's amount appears with two decimals in the printed table.
            Assert.Contains(">96.00</td>", (string)print["Data"]["PrintTable"]);

            // An empty key finds no cached print data and gets the timeout-or-lost message.
            var lost = JObject.Parse(Text(PostForm("/Bills/Report/GetReportPrintCache", new Dictionary<string, string> { ["Key"] = "" })));
            Assert.Equal("打印数据超时或丢失。", (string)lost["Message"]);
        }

        // Stocktaking sheets are listed, a batch to count is picked, and an open sheet is approved.
        [Fact]
        public void Stocktaking_ListsPicksAndApproves()
        {
            // The stocktaking page points its grid at GetList.
            Assert.Contains("/Bills/Business/Checking/GetList", Text(Get(Business + "Checking/Stocktaking")));
            Assert.Equal(new[] { "CR0019900001", "CR0019900002", "CR0019900003" }, Column(Grid(Business + "Checking/GetList", "sheetNo", "CR00199"), "sheet_no"));
            // GetChecks lists the count batches that can be picked for a new sheet.
            Assert.Equal(new[] { "PD0019900004", "PD0019900005" }, Column(Grid(Business + "Checking/GetChecks", "sheetNo", "PD00199"), "sheet_no"));
            Assert.Contains("value=\"PD0019900004\"", Text(Get(Business + "Checking/Edit?check_no=PD0019900004&branch_no=001&oper_range=0")));
            Assert.Contains("月末盘点", Text(Get(Business + "Checking/Detail/CR0019900001")));

            // Approval goes through Save with the Verify action and the sheet number as key.
            var approved = JObject.Parse(Text(Save("Checking", "Verify", "CR0019900002")));
            Assert.Equal("单据审核成功!", (string)approved["Message"]);
            // Both columns are read in one query joined by "|": approved (1) and confirmed by
            // operator 1002.
            Assert.Equal("1|1002", _site.Query("select approve_flag || '|' || confirm_man from t_im_check_master where sheet_no = 'CR0019900002'"));
        }

        // Transfer-in confirmations; approving one runs pr_iq_sheet_differ, which approves it.
        [Fact]
        public void Confirmation_ListsPicksAndApproves()
        {
            Assert.Contains("name=\"status\"", Text(Get(Business + "Confirma/List")));
            // Status 0 lists the unconfirmed transfer-in sheets.
            Assert.Equal(new[] { "IQ0019900001", "IQ0019900002" }, Column(Grid(Business + "Confirma/GetList", "status", "0", "sheetNo", "IQ00199"), "sheet_no"));
            Assert.Equal(new[] { "IO0019900002" }, Column(Grid(Business + "Confirma/GetPurchases", "sheetNo", "IO00199"), "sheet_no"));
            Assert.Contains("value=\"IO0019900002\"", Text(Get(Business + "Confirma/Edit/IQ0019900001")));

            var approve = JObject.Parse(Text(Save("Confirma", "Verify", "IQ0019900001")));
            Assert.Equal("单据审核成功!", (string)approve["Message"]);
            // Once approved, IQ0019900001 no longer has status 0, so only IQ0019900002 remains.
            Assert.Equal(new[] { "IQ0019900002" }, Column(Grid(Business + "Confirma/GetList", "status", "0", "sheetNo", "IQ00199"), "sheet_no"));
        }

        // Goods receiving; a purchase order is picked, and approving asks pr_sheet_approve_check first.
        [Fact]
        public void Receiving_ListsPicksAndApproves()
        {
            Assert.Equal(new[] { "PI0019900001", "PI0019900002", "PI0019900003" }, Column(Grid(Business + "Receiving/GetList", "sheetNo", "PI00199"), "sheet_no"));
            Assert.Equal(new[] { "PO0019900001", "PO0019900002" }, Column(Grid(Business + "Receiving/GetPurchases", "sheetNo", "PO00199"), "sheet_no"));
            // The edit page opened from a purchase order and supplier carries that order into the
            // form.
            var edit = Text(Get(Business + "Receiving/Edit?voucher_no=PO0019900001&supcust_no=S001"));
            Assert.Contains("value=\"PO0019900001\"", edit);
            Assert.Contains("bi_profit_price）：0", edit);
            Assert.Contains("name=\"other1\"", edit);

            var approve = JObject.Parse(Text(Save("Receiving", "Verify", "PI0019900001")));
            Assert.Equal("单据审核成功!", (string)approve["Message"]);
            // The receiving sheet is approved in the database, not only in the response message.
            Assert.Equal("1", _site.Query("select approve_flag from t_pm_sheet_master where sheet_no = 'PI0019900001'"));

            // a new sheet as its page posts it (备注 left empty); a line's free quantity (num2) and sale price (num3) read back as written
            var add = JObject.Parse(Text(Save("Receiving", "Add", null, new
            {
                sheet_no = "", branch_no = "001", supcust_no = "S001", voucher_no = "PO0019900001", other1 = "",
                Details = new[] { new { item_no = "9900000000011", large_qty = 1, real_qty = 12, num2 = 1, valid_price = 5, sub_amt = 60, num3 = 8, tax = 0.13 } }
            })));
            // On failure the response's Message becomes the assert's message.
            Assert.True((bool)add["Success"], (string)add["Message"]);
            // The new sheet's number, returned in Data, is used to read back its first line.
            var line = JObject.Parse(Text(PostForm(Business + "Receiving/GetDetailList?sheetNo=" + (string)add["Data"], new Dictionary<string, string>())))["rows"][0];
            // The expected sale amount 104 matches (real_qty 12 + num2 1) × num3 8.
            Assert.Equal(new[] { 1m, 8m, 104m }, new[] { (decimal)line["num2"], (decimal)line["num3"], (decimal)line["sale_amount"] });

            // a sheet whose approve_flag is NULL (unapproved) is deleted with its lines, not only its lines
            var added = (string)add["Data"];
            // Forces the unapproved state as NULL directly in the database before deleting.
            _site.Query("update t_pm_sheet_master set approve_flag = null where sheet_no = '" + added + "'");
            Assert.True((bool)JObject.Parse(Text(Save("Receiving", "Delete", added)))["Success"]);
            // Both counts in one string: "0|0" means the master row and all its lines are gone.
            Assert.Equal("0|0", _site.Query("select (select count(*) from t_pm_sheet_master where sheet_no = '" + added + "') || '|' || (select count(*) from t_pm_sheet_detail where sheet_no = '" + added + "')"));
        }

        // Store requisitions; approving asks pr_sheet_approve_check first, and a new one gets its number
        // from pr_getsheetno and is written through its SqlTransaction.
        [Fact]
        public void Requisition_ListsShowsApprovesAndAdds()
        {
            Assert.Contains("/Bills/Business/Requisition/GetList", Text(Get(Business + "Requisition/List")));
            var list = Grid(Business + "Requisition/GetList", "sheetNo", "YH00199");
            // The approval state is shown as a name per row; only the third sheet is approved.
            Assert.Equal(new[] { "未审核", "未审核", "已审核" }, Column(list, "approve_flagName"));
            Assert.Contains("配送中心", Text(Get(Business + "Requisition/Print/YH0019900001")));

            Assert.Equal("单据审核成功!", (string)JObject.Parse(Text(Save("Requisition", "Verify", "YH0019900001")))["Message"]);
            Assert.Equal("1", _site.Query("select approve_flag from t_pm_sheet_master where sheet_no = 'YH0019900001'"));

            var page = Text(Get(Business + "Requisition/Edit"));
            Assert.Contains("name=\"other2\"", page);
            // The valid_date input must carry the required attribute.
            Assert.Matches("name=\"valid_date\"[^>]* required", page);
            // One line of 12 at 4.6 gives a sub_amt of 55.2.
            var add = JObject.Parse(Text(Save("Requisition", "Add", null, new
            {
                sheet_no = "", branch_no = "001", d_branch_no = "099", valid_date = "2030-01-31", other2 = "",
                Details = new[] { new { item_no = "9900000000011", large_qty = 0, real_qty = 12, valid_price = 4.6, sub_amt = 55.2, other3 = "" } }
            })));
            Assert.True((bool)add["Success"], (string)add["Message"]);
            Assert.Contains((string)add["Data"], Column(Grid(Business + "Requisition/GetList", "sheetNo", (string)add["Data"]), "sheet_no"));
            // The sheet amount stored is the sum of its lines, here the single 55.2.
            Assert.Equal("55.2", _site.Query("select sheet_amt from t_pm_sheet_master where sheet_no = '" + (string)add["Data"] + "'"));

            // an edit keeps the remark (other2) it is sent with
            var edit = JObject.Parse(Text(Save("Requisition", "Edit", null, new
            {
                sheet_no = "YH0019900002", branch_no = "001", d_branch_no = "099", valid_date = "2030-01-31", other2 = "加急", Details = new object[0]
            })));
            // An edit with no lines still succeeds and writes the remark.
            Assert.True((bool)edit["Success"], (string)edit["Message"]);
            Assert.Equal("加急", _site.Query("select other2 from t_pm_sheet_master where sheet_no = 'YH0019900002'"));
        }

        // Approve, edit and delete first look the sheet up and refuse an approved or missing one; an action Save
        // does not know is refused.
        [Theory]
        [InlineData("Requisition", "Verify", "YH0019900003", "审核失败，单据已审核!")]
        [InlineData("Requisition", "Verify", "YH0000000001", "审核失败，指定的数据不存在!")]   // a franchisee's
        [InlineData("Requisition", "Edit", "YH0019900003", "修改失败，单据已审核!")]
        [InlineData("Requisition", "Delete", "YH0019900009", "删除失败，指定的数据不存在!")]
        [InlineData("Receiving", "Verify", "PI0019900003", "单据审核失败，单据已审核!")]
        [InlineData("Receiving", "Delete", "PI0019900003", "删除失败，单据已审核!")]
        [InlineData("Checking", "Verify", "CR0019900003", "审核失败，单据已审核!")]
        [InlineData("Checking", "Edit", "CR0019900003", "修改失败，单据已审核!")]
        [InlineData("Confirma", "Edit", "IQ0019900003", "修改失败，单据已确认!")]
        [InlineData("Confirma", "Delete", "IQ0019900003", "删除失败，单据已审核!")]
        [InlineData("Confirma", "Audit", "IQ0019900001", "未知操作!")]
        public void Save_RefusesApprovedOrMissingSheetsAndUnknownActions(string controller, string action, string sheetNo, string message)
        {
            // Edit takes the sheet number from the model, while the other actions take it as the
            // key.
            var response = action == "Edit"
                ? Save(controller, action, null, new { sheet_no = sheetNo, Details = new object[0] })
                : Save(controller, action, sheetNo);
            Assert.Equal(message, (string)JObject.Parse(Text(response))["Message"]);
        }

        // Each edit page heads its line columns with the titles that its sheet's Detail page gives the
        // same fields (receiving's tax rate, which its Detail page does not show, aside).
        [Theory]
        [InlineData("Checking", "CR0019900001")]
        [InlineData("Confirma", "IQ0019900001")]
        [InlineData("Receiving", "PI0019900001")]
        [InlineData("Requisition", "YH0019900001")]
        public void EditPages_TitleTheLineColumnsAsTheDetailPages(string controller, string sheetNo)
        {
            var edit = Text(Get(Business + controller + "/Edit/" + sheetNo));
            // The edit page lists its line fields in a script assignment; those names are compared
            // with the Detail page.
            var fields = Regex.Match(edit, "fields = \"([^\"]*)\"").Groups[1].Value.Split(',');
            // Only the header cells of the lines table are taken, up to the end of its thead.
            var heads = Regex.Matches(Regex.Match(edit, "<table id=\"lines\".*?</thead>", RegexOptions.Singleline).Value, "<th>([^<]*)</th>")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // The Detail page's grid columns as field-to-title pairs.
            var titles = Regex.Matches(Text(Get(Business + controller + "/Detail/" + sheetNo)), "field: \"(\\w+)\", title: \"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            // The lines table has exactly one header beyond the listed fields.
            Assert.Equal(fields.Length + 1, heads.Count);
            // A field with no title on the Detail page is expected to be headed by the tax-rate
            // title.
            Assert.Equal(fields.Select(f => titles.TryGetValue(f, out var t) ? t : "税率"), heads.Take(fields.Length));
        }

        // ChangeBranch prices the items at the branch of the first three characters of the branch number;
        // items without a price there are left out.
        [Theory]
        [InlineData("Requisition", "099", "9900000000011:4.6:7.6")]
        [InlineData("Receiving", "001", "9900000000011:5.0:8.0,9900000000028:2.5:3.5")]
        [InlineData("Receiving", "00001", "9900000000011:4.8:7.8,9900000000028:2.4:3.4")]
        public void ChangeBranch_PricesTheItemsAtTheBranch(string controller, string branchNo, string expected)
        {
            var prices = JObject.Parse(Text(PostForm(Business + controller + "/ChangeBranch",
                new Dictionary<string, string> { ["branchNo"] = branchNo, ["items"] = "9900000000011,9900000000028" })));
            // Prices print with one decimal, so 5 reads "5.0"; for 099 only the first item has a
            // price and is listed.
            var found = prices["rows"].Select(r => string.Format("{0}:{1:0.0}:{2:0.0}", r["item_no"], (decimal)r["price"], (decimal)r["sale_price"]));
            Assert.Equal(expected, string.Join(",", found));
        }

        // The detail grids sum their quantity and amount columns in one footer row; a sheet without lines
        // sums to 0, and no sheet number gives no footer.
        [Theory]
        [InlineData("Requisition", "YH0019900001", "item_no=合计：,large_qty=1.5,real_qty=24.0,sub_amt=90.0")]
        [InlineData("Requisition", "YH0019900002", "item_no=合计：,large_qty=0.0,real_qty=0.0,sub_amt=0.0")]
        [InlineData("Receiving", "PI0019900001", "item_no=合计：,large_qty=1.5,real_qty=24.0,num2=1.0,sub_amt=96.0,total_tax=11.04,sale_amount=146.0")]
        [InlineData("Checking", "CR0019900001", "item_no=合计：,recheck_qty=83.0,real_qty=83.0")]
        [InlineData("Confirma", "IQ0019900001", "item_no=合计：,large_qty=1.5,real_qty=16.0,sub_amt=55.0")]
        [InlineData("Confirma", "", null)]
        public void DetailFooter_SumsTheLines(string controller, string sheetNo, string footer)
        {
            var grid = JObject.Parse(Text(PostForm(Business + controller + "/GetDetailList?sheetNo=" + sheetNo, new Dictionary<string, string>())));
            // The footer is an array; only its first row is compared, and a missing row gives
            // null.
            var row = (JObject)((JArray)grid["footer"]).FirstOrDefault();
            // Floating values are rounded to two places and printed with at least one decimal, so
            // 24 reads "24.0" and 11.04 stays; other values keep their string form.
            var text = row == null ? null : string.Join(",", row.Properties().Select(p =>
                p.Name + "=" + (p.Value.Type == JTokenType.Float ? Math.Round((double)p.Value, 2).ToString("0.0#") : (string)p.Value)));
            // With no sheet number there is no footer row, so text stays null and equals the null
            // case.
            Assert.Equal(footer, text);
        }
    }
}
