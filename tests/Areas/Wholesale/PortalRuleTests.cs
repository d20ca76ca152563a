/*
 * Checks the portal's business rules over HTTP against the site that SiteFixture starts once for
 * the "Web site" collection. Each test picks a seeded user from the path's area, then gets a page
 * or posts a form or save model through Portal. It asserts on the redirect target, the page text,
 * or the JSON fields Success, Message, total and footer the site answers with. The expected texts
 * and numbers are exactly what the site and its seed produce, so a changed message or seed row
 * fails the matching case.
 */
using System.Collections.Generic;
using System.Linq;
using Backend.Tests.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.Areas.Wholesale
{
    /// <summary>
    /// The rules the Wholesale and Franchisee jobs rest on: which login system a page belongs to, the state
    /// checks of orders and requisitions, the settlement confirmation checks, the detail grids' footers and
    /// the print cache key, on the seed of stubs/SqlServer/seed_wholesale.sql.
    /// </summary>
    [Collection("Web site")]
    public class PortalRuleTests
    {
        /// <summary>
        /// One fixture serves the whole collection, so every test here talks to the same running
        /// site and database.
        /// </summary>
        private readonly SiteFixture _site;

        public PortalRuleTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Any path starting with "/Wholesale" signs in W00001 and every other path signs in
        /// F00001; "/Franchisee/Business/Statement/Save", for example, runs as F00001.
        /// </summary>
        private Portal User(string path) => new Portal(_site, path.StartsWith("/Wholesale") ? "W00001" : "F00001");

        [Theory]
        [InlineData("F00001", "/Wholesale/Business/Order/List")]
        [InlineData("W00001", "/Franchisee/Business/Requisition/List")]
        public void APortalPage_SendsAUserOfTheOtherLoginSystemToQuit(string user, string path)
        {
            // The client does not follow redirects, so the Location header holds the redirect
            // target; a page that answered without redirecting would leave Location null and fail
            // on the dereference.
            Assert.Equal("/account/quit", new Portal(_site, user).Get(path).Headers.Location.OriginalString);
        }

        [Theory]
        [InlineData("/Wholesale/Business/Order/Detail/SS0000000009")]          // another customer's order
        [InlineData("/Wholesale/Business/Settlement/Detail/RP0000000009")]     // another customer's statement
        [InlineData("/Franchisee/Business/Statement/Detail/ZP0000000009")]     // another store's statement
        [InlineData("/Franchisee/Business/Statement/Detail/NG0000000009")]     // a charge sheet of another store's statement
        [InlineData("/Franchisee/Business/Statement/Detail/MO002R170001")]     // a transfer in no statement of the store's
        [InlineData("/Franchisee/Business/Statement/Detail/N")]                // too short to name a sheet kind
        public void ASheetOutsideTheUsersOwn_IsNotShown(string path)
        {
            // Page throws unless the status is 200, so a foreign or malformed sheet number must
            // come back as an ordinary page carrying the not-found text, not as an error status.
            Assert.Contains("单据不存在。", User(path).Page(path));
        }

        [Theory]
        [InlineData("Submit", "SS0000000002", "单据提交失败，单据已提交!")]
        [InlineData("Submit", "SS0000000009", "单据提交失败，指定的数据不存在!")]
        [InlineData("Modify", "SS0000000002", "批发订单修改失败，单据已提交!")]
        [InlineData("Receive", "SS0000000002", "收货失败，单据未发货!")]
        [InlineData("Receive", "SS0000000004", "收货失败，单据已收货!")]
        [InlineData("Refund", "SS0000000002", "申请退货失败，单据未收货!")]
        [InlineData("Refund", "SS0000000005", "申请退货失败，单据已退货!")]
        [InlineData("Audit", "SS0000000001", "未知操作!")]
        public void AnOrderAction_IsRefusedInTheWrongState(string action, string sheetNo, string message)
        {
            // The action and the keyId are both set to the sheet number's action and the sheet
            // number itself, and the model carries only sheet_no; the "Audit" row uses an action
            // the order save does not handle.
            var result = User("/Wholesale").SaveJson("/Wholesale/Business/Order/Save", new { sheet_no = sheetNo }, action, sheetNo);
            Assert.False((bool)result["Success"]);
            Assert.Equal(message, (string)result["Message"]);
        }

        [Theory]
        [InlineData("Update", "YH0000000002", "修改失败，单据已审核!")]
        [InlineData("Delete", "YH0000000002", "删除失败，单据已审核!")]
        [InlineData("Audit", "YH0000000002", "审核失败，单据已审核!")]
        [InlineData("Audit", "YH0000000099", "审核失败，指定的数据不存在!")]
        [InlineData("Audit", "YH0000000009", "审核失败，指定的数据不存在!")]      // another store's
        [InlineData("Update", "YH0000000009", "修改失败，指定的数据不存在!")]
        [InlineData("Delete", "YH0000000009", "删除失败，指定的数据不存在!")]
        [InlineData("Add", "YH0000000001", "未知操作!")]
        public void ARequisitionAction_IsRefusedInTheWrongState(string action, string sheetNo, string message)
        {
            // YH0000000009 belongs to another store, and it is answered with the same not-found
            // text as the absent YH0000000099.
            var result = User("/Franchisee").SaveJson("/Franchisee/Business/Requisition/Save", new { sheet_no = sheetNo }, action, sheetNo);
            Assert.False((bool)result["Success"]);
            Assert.Equal(message, (string)result["Message"]);
        }

        [Theory]
        [InlineData("/Wholesale/Business/Settlement/Save", "RP0000000002", "单据已批注，不能重复操作!")]
        [InlineData("/Wholesale/Business/Settlement/Save", "RP0000000003", "单据已审核，不能批注!")]
        [InlineData("/Wholesale/Business/Settlement/Save", "RP0000000009", "找不到编号:RP0000000009的结账单")]
        [InlineData("/Wholesale/Business/Settlement/Save", "", "单据编号不正确!")]
        [InlineData("/Franchisee/Business/Statement/Save", "ZP0000000002", "单据已批注，不能重复操作!")]
        [InlineData("/Franchisee/Business/Statement/Save", "ZP0000000003", "单据已审核，不能批注!")]
        [InlineData("/Franchisee/Business/Statement/Save", "ZP0000000009", "找不到编号:ZP0000000009的结账单")]
        public void AStatement_IsConfirmedOnlyOnceBeforeItsApproval(string path, string sheetNo, string message)
        {
            // No action or keyId is sent; confirm_flag "2" with a comment is the confirmation, and
            // the empty sheet number gets its own message before any lookup.
            var result = User(path).SaveJson(path, new { sheet_no = sheetNo, confirm_flag = "2", comments = "x" });
            Assert.False((bool)result["Success"]);
            Assert.Equal(message, (string)result["Message"]);
        }

        /// <summary>
        /// Each row gives the grid address, the expected line count, the column that carries the
        /// footer title and the expected sums as "field=value" pairs; a sheet with no lines still
        /// gets a zero footer, but an empty sheetNo gets none.
        /// </summary>
        [Theory]
        [InlineData("/Wholesale/Business/Order/GetDetailList?sheetNo=SS0000000001", 2, "item_no", "real_qty=24,sub_amt=150")]
        [InlineData("/Wholesale/Business/Settlement/GetDetailList?sheetNo=RP0000000001", 2, "voucher_no", "should_amt=198")]
        [InlineData("/Franchisee/Business/Requisition/GetDetailList?sheetNo=YH0000000001", 2, "item_no", "large_qty=2,real_qty=24,sub_amt=144")]
        [InlineData("/Franchisee/Business/Statement/GetDetailList?sheetNo=ZP0000000001", 2, "voucher_no", "should_amt=200,already_amt=44,sheet_amt=156")]
        [InlineData("/Wholesale/Business/Order/GetDetailList?sheetNo=SS0000000009", 0, "item_no", "real_qty=0,sub_amt=0")]
        [InlineData("/Franchisee/Business/Statement/GetDetailList?sheetNo=", 0, null, "")]
        public void ADetailGrid_SumsItsLinesInOneFooterRow(string path, int lines, string titleField, string sums)
        {
            // The sheet number travels in the query string, so the posted form is empty.
            var grid = User(path).Post(path, new Dictionary<string, string>());
            Assert.Equal(lines, (int)grid["total"]);
            var footer = (JArray)grid["footer"];
            // A null title field marks the case where the footer array must be empty.
            if (titleField == null)
            {
                Assert.Empty(footer);
                return;
            }
            // Single also asserts that there is exactly one footer row.
            Assert.Equal("合计：", (string)footer.Single()[titleField]);
            // "real_qty=24,sub_amt=150" yields real_qty compared with 24 and sub_amt compared with
            // 150, both as decimals.
            foreach (var sum in sums.Split(','))
                Assert.Equal(decimal.Parse(sum.Split('=')[1]), (decimal)footer[0][sum.Split('=')[0]]);
        }

        [Theory]
        [InlineData("/Wholesale")]
        [InlineData("/Franchisee")]
        public void AGroupedHeader_LeavesEachChildColumnItsOwnFormat(string area)
        {
            // 单据 spans 金额 (an amount, right-aligned) and 单号 (plain text)
            var columns = "[[{\"title\":\"单据\",\"colspan\":2},{\"field\":\"other1\",\"title\":\"备注\",\"rowspan\":2}],"
                        + "[{\"field\":\"sheet_amt\",\"title\":\"金额\",\"formatter\":\"utils.formatAmount\",\"align\":\"right\"},{\"field\":\"sheet_no\",\"title\":\"单号\"}]]";
            // The Franchisee export reads its rows from Business/FStatement/FindData, while the
            // Wholesale export reads from Business/Settlement/FindData.
            var address = area == "/Wholesale" ? "Business/Settlement/FindData" : "Business/FStatement/FindData";
            var sheet = area == "/Wholesale" ? "RP0000000002" : "ZP0000000002";
            // The filter is a JSON array of Field/Value rules: the sheet number plus a date range
            // from the first day of the previous month to today.
            var filter = "[{\"Field\":\"sheetNo\",\"Value\":\"" + sheet + "\"},{\"Field\":\"beginDate\",\"Value\":\"" + Portal.MonthStart + "\"},{\"Field\":\"endDate\",\"Value\":\"" + Portal.Today + "\"}]";
            // The export takes the title, a two-row column definition, the query address and the
            // filter, and it answers with an HTML table as text.
            var table = User(area).Text(area + "/Report/ExportExcel", new Dictionary<string, string>
            { ["GridTitle"] = "t", ["GridColumns"] = columns, ["QueryAddress"] = address, ["Filter"] = filter });
            // The amount column under the grouped header keeps its right alignment and the number
            // format from its formatter, while the sheet number column falls back to left
            // alignment.
            Assert.Contains("<td align='right' style='vnd.ms-excel.numberformat: #,##0.00'>", table);
            Assert.Contains("<td align='left' >" + sheet + "</td>", table);
        }

        [Theory]
        [InlineData("/Wholesale")]
        [InlineData("/Franchisee")]
        public void ThePrintCache_AnswersAMissingKeyWithItsTimeoutMessage(string area)
        {
            // An empty form sends no cache key at all.
            var result = User(area).Post(area + "/Report/GetReportPrintCache", new Dictionary<string, string>());
            Assert.False((bool)result["Success"]);
            Assert.Equal("打印数据超时或丢失。", (string)result["Message"]);
        }
    }
}
