/*
 * Drives the Franchisee area over HTTP as one signed-in store user, checking what pages and
 * endpoints return and, after writes, what Portal.Query reads from the database. xUnit creates a
 * new class instance per test, so each test gets its own Portal from the shared SiteFixture. List
 * endpoints receive filter fields through Portal.Grid, and saves go through Portal.SaveJson with
 * an action name and key. Replies are read for their sheet_no column, Success and Message. Some
 * tests change seeded sheets, such as the audit of YH0000000001 and the confirmation of
 * ZP0000000004.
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
    /// The jobs of the Franchisee portal, run over HTTP as the seeded franchise
    /// store user F00001 (branch 001) on the started site and the seed of stubs/SqlServer/seed_wholesale.sql.
    /// </summary>
    [Collection("Web site")]
    public class FranchiseeJobTests
    {
        /// <summary>
        /// Every request in a test goes through this user, which is why other stores' sheets are
        /// expected to be missing from the lists.
        /// </summary>
        private readonly Portal _user;

        public FranchiseeJobTests(SiteFixture site)
        {
            _user = new Portal(site, "F00001");
        }

        [Fact]
        public void Portal_IsTheStartPageAndListsTheStoresRequisitionsAndOpenStatements()
        {
            // The shared /Home/PortalIndex answers with a Location header that points into the
            // Franchisee area for this user.
            Assert.Equal("/Franchisee/Home/PortalIndex", _user.Get("/Home/PortalIndex").Headers.Location.OriginalString);
            Assert.Contains("href=\"/Franchisee/Business/Requisition/List\"", _user.Page("/Franchisee/Home/PortalIndex"));

            var requisitions = Column(_user.Post("/Franchisee/Business/Requisition/GetIndexTop", new Dictionary<string, string>()), "sheet_no").ToList();
            Assert.Contains("YH0000000001", requisitions);
            Assert.DoesNotContain("YH0000000009", requisitions);   // store 002's
            // Unlike Statement/GetList with confirmFlag 0, this index list also leaves out the
            // approved ZP0000000003.
            var statements = Column(_user.Post("/Franchisee/Business/Statement/GetIndexList", new Dictionary<string, string>()), "sheet_no").ToList();
            Assert.Contains("ZP0000000001", statements);
            Assert.DoesNotContain("ZP0000000002", statements);     // confirmed
            Assert.DoesNotContain("ZP0000000003", statements);     // approved
        }

        [Fact]
        public void Pickers_ListTheDistributionCentresAndSuppliers()
        {
            Assert.Contains("name=\"keyCode\"", _user.Page("/Franchisee/Common/SelectCommon"));
            // Grid sends each name/value pair as a filter rule. With type Branch and sub dc,
            // distribution centre 000001 is listed and branch 002 is not.
            var centres = _user.Grid("/Franchisee/Common/GetCommonData", "type", "Branch", "sub", "dc", "keyCode", "%");
            Assert.Contains("000001", Column(centres, "No"));
            Assert.DoesNotContain("002", Column(centres, "No"));
            var suppliers = _user.Grid("/Franchisee/Common/GetCommonData", "type", "Supp", "keyCode", "C00%");
            Assert.Equal(new[] { "C001", "C002" }, Column(suppliers, "No"));
            Assert.Equal(2, (int)_user.Post("/Franchisee/Common/GetSysCommon", new Dictionary<string, string>())["Data"]["store_pricebit"]);
        }

        [Fact]
        public void ColumnSettings_AreSavedPerReportAndClearedBackToTheGridsColumns()
        {
            // There is one head row with two columns, so GetColSettingList derives two settings,
            // one per field, before anything is saved.
            const string columns = "[[{\"field\":\"sheet_no\",\"title\":\"单号\"},{\"field\":\"sheet_amt\",\"title\":\"金额\"}]]";
            var form = new Dictionary<string, string> { ["ReportName"] = "要货申请F", ["GridColumns"] = columns };
            var settings = (JArray)_user.Post("/Franchisee/Common/GetColSettingList", form)["rows"];
            Assert.Equal(2, settings.Count);
            // IsPrint is turned off on the first setting and saved under ReportName and GridID, so
            // the next read returns the saved value instead of the derived default.
            settings[0]["IsPrint"] = false;
            Assert.True((bool)_user.Post("/Franchisee/Common/SaveColSetting", new Dictionary<string, string> { ["ReportName"] = "要货申请F", ["GridID"] = "list", ["ColSettings"] = settings.ToString() })["Success"]);
            Assert.False((bool)_user.Post("/Franchisee/Common/GetColSettingList", form)["rows"][0]["IsPrint"]);
            // After the clear, the list is derived from GridColumns again: the same two rows, with
            // IsPrint back to true. This area replies with rows/total, while the Wholesale area
            // uses result/totals.
            _user.Post("/Franchisee/Common/ClearColSetting", new Dictionary<string, string> { ["ReportName"] = "要货申请F", ["ColSettings"] = settings.ToString() });
            Assert.Equal(2, (int)_user.Post("/Franchisee/Common/GetColSettingList", form)["total"]);
            Assert.True((bool)_user.Post("/Franchisee/Common/GetColSettingList", form)["rows"][0]["IsPrint"]);
        }

        [Fact]
        public void ExportAndPrint_ShowTimesOnTheTwentyFourHourClockAndEncodeTheCells()
        {
            // oper_date carries the utils.formatTime formatter, and the export is expected to
            // render it as a 24-hour time such as 15:30:00.
            var columns = "[[{\"field\":\"sheet_no\",\"title\":\"单号\"},{\"field\":\"oper_date\",\"title\":\"时间\",\"formatter\":\"utils.formatTime\"},{\"field\":\"other1\",\"title\":\"备注\"}]]";
            // Filter rules are Field/Value pairs. The dates run from the first day of last month
            // (Portal.MonthStart) to today.
            var filter = "[{\"Field\":\"sheetNo\",\"Value\":\"ZP0000000001\"},{\"Field\":\"beginDate\",\"Value\":\"" + Portal.MonthStart + "\"},{\"Field\":\"endDate\",\"Value\":\"" + Portal.Today + "\"}]";
            var excel = _user.Send("/Franchisee/Report/ExportExcel", new Dictionary<string, string>
            { ["GridTitle"] = "对账单", ["GridColumns"] = columns, ["QueryAddress"] = "Business/FStatement/FindData", ["Filter"] = filter });
            // The reply is labelled as Excel, but its body is read as HTML text: cells are <td>
            // elements, and an ampersand in the data is encoded as &amp;.
            Assert.Equal("application/vnd.ms-excel", excel.Content.Headers.ContentType.MediaType);
            var table = Text(excel);
            Assert.Contains(" 15:30:00</td>", table);
            Assert.Contains(">配送&amp;结算</td>", table);

            // Print runs the same query. Saving returns a cache key in Data, and
            // GetReportPrintCache with that key returns the HTML as Data.printContent, with the
            // same time and encoded cell.
            var key = (string)_user.Post("/Franchisee/Report/SaveReportPrintCache", new Dictionary<string, string>
            { ["PrintTitle"] = "对账单", ["ShowTitle"] = "对账单", ["GridColumns"] = columns, ["QueryAddress"] = "Business/FStatement/FindData", ["Filter"] = filter })["Data"];
            var print = (string)_user.Post("/Franchisee/Report/GetReportPrintCache", new Dictionary<string, string> { ["Key"] = key })["Data"]["printContent"];
            Assert.Contains(" 15:30:00</td>", print);
            Assert.Contains(">配送&amp;结算</td>", print);
        }

        [Fact]
        public void Requisitions_AreListedOpenedRepricedAndSentForAudit()
        {
            Assert.Contains("name=\"sheetNo\"", _user.Page("/Franchisee/Business/Requisition/List"));
            var list = Column(_user.Grid("/Franchisee/Business/Requisition/GetList", "beginDate", Portal.MonthStart, "endDate", Portal.Today), "sheet_no").ToList();
            Assert.Contains("YH0000000001", list);
            Assert.Contains("YH0000000002", list);
            Assert.DoesNotContain("YH0000000009", list);
            Assert.Contains("一号门店 (001)", _user.Page("/Franchisee/Business/Requisition/Edit"));
            Assert.Contains("总部仓库", _user.Page("/Franchisee/Business/Requisition/Print/YH0000000001"));

            var prices = _user.Post("/Franchisee/Business/Requisition/ChangeBranch", new Dictionary<string, string> { ["branchNo"] = "000001", ["items"] = "10001,20001" });
            // The prices for the two items at centre 000001 are formatted with "0.0#", which keeps
            // at least one decimal: 6.5 stays "6.5" and 3 becomes "3.0".
            Assert.Equal(new[] { "6.5", "3.0" }, prices["rows"].Select(r => ((decimal)r["price"]).ToString("0.0#")));

            // audit first asks pr_sheet_approve_check about the sheet (CommonService.SheetCheck), then approves it
            var audit = _user.SaveJson("/Franchisee/Business/Requisition/Save", new { sheet_no = "YH0000000001" }, "Audit", "YH0000000001");
            Assert.Equal("单据审核成功!", (string)audit["Message"]);
            // approve_flag 1 on the master row shows that the approval reached the database, not
            // only the reply message.
            Assert.Equal("1", _user.Query("select approve_flag from t_pm_sheet_master where sheet_no = 'YH0000000001'"));
        }

        [Fact]
        public void RequisitionWrites_InsertUpdateAndDeleteAreWrittenAndListed()
        {
            // what Requisition/Edit posts: its fields (other2 as loaded, empty) and its lines, their notes left empty
            var line = new { item_no = "10001", large_qty = 1, real_qty = 12, valid_price = 6.5, sub_amt = 78, other3 = "" };
            // An empty sheet_no with action Insert has the server number the sheet and return the
            // new number in Data. Success is asserted with Message as the failure text.
            var insert = _user.SaveJson("/Franchisee/Business/Requisition/Save", new { sheet_no = "", branch_no = "001", d_branch_no = "000001", valid_date = Portal.Today, other2 = "", Details = new[] { line } }, "Insert");
            var sheetNo = (string)insert["Data"];
            Assert.True((bool)insert["Success"], (string)insert["Message"]);
            Assert.Contains(sheetNo, Column(_user.Grid("/Franchisee/Business/Requisition/GetList", "beginDate", Portal.MonthStart, "endDate", Portal.Today), "sheet_no"));
            // Update sends the same line twice, so 78 + 78 gives sheet_amt 156 and two detail
            // rows, which one concatenating query reads back as "156|2".
            var update = _user.SaveJson("/Franchisee/Business/Requisition/Save", new { sheet_no = sheetNo, branch_no = "001", d_branch_no = "000001", valid_date = Portal.Today, other2 = "", Details = new[] { line, line } }, "Update");
            Assert.Equal("保存成功!", (string)update["Message"]);
            Assert.Equal("156|2", _user.Query("select cast(sheet_amt as int) || '|' || (select count(*) from t_pm_sheet_detail where sheet_no = '" + sheetNo + "') from t_pm_sheet_master where sheet_no = '" + sheetNo + "'"));

            // Delete takes the sheet number as its key, and the sheet then drops out of the
            // month's list.
            var delete = _user.SaveJson("/Franchisee/Business/Requisition/Save", new { sheet_no = sheetNo }, "Delete", sheetNo);
            Assert.Equal("保存成功!", (string)delete["Message"]);
            Assert.DoesNotContain(sheetNo, Column(_user.Grid("/Franchisee/Business/Requisition/GetList", "beginDate", Portal.MonthStart, "endDate", Portal.Today), "sheet_no"));
        }

        [Fact]
        public void Statements_AreListedOpenedWithTheirVouchersAndConfirmed()
        {
            // With confirmFlag 0, GetList still returns the approved ZP0000000003 that the portal
            // index leaves out; with 1 it returns only ZP0000000002.
            var open = _user.Grid("/Franchisee/Business/Statement/GetList", "beginDate", Portal.MonthStart, "endDate", Portal.Today, "confirmFlag", "0");
            Assert.Equal(new[] { "ZP0000000001", "ZP0000000003", "ZP0000000004" }, Column(open, "sheet_no"));
            Assert.Equal(new[] { "ZP0000000002" }, Column(_user.Grid("/Franchisee/Business/Statement/GetList", "beginDate", Portal.MonthStart, "endDate", Portal.Today, "confirmFlag", "1"), "sheet_no"));
            // The same Detail action opens sheet numbers with ZP, NG and MO prefixes, and each
            // page shows text that only its kind carries.
            Assert.Contains("部分付款", _user.Page("/Franchisee/Business/Statement/Detail/ZP0000000001"));
            Assert.Contains("物流费", _user.Page("/Franchisee/Business/Statement/Detail/NG0000000001"));
            Assert.Contains("调入机构：一号门店 (001)", _user.Page("/Franchisee/Business/Statement/Detail/MO0000000001"));

            // Confirming with flag 1 stores the flag, keeps trans_no ZP, and records 001 as
            // confirm_man: the store's branch, not the web user F00001.
            var confirmed = _user.SaveJson("/Franchisee/Business/Statement/Save", new { sheet_no = "ZP0000000004", confirm_flag = "1", comments = "已核对" });
            Assert.Equal("操作成功!", (string)confirmed["Message"]);
            Assert.Equal("1|ZP|001", _user.Query("select confirm_flag || '|' || trans_no || '|' || confirm_man from t_fm_supcust_dp where sheet_no = 'ZP0000000004'"));
        }
    }
}
