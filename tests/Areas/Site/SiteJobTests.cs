/*
 * Exercises the running site over HTTP through a shared fixture, with both anonymous and signed-in
 * clients. Every request goes through Send, which issues a GET or a form POST. BranchDownload and
 * MemberReport build the form fields for the export endpoints, and the tests open the returned
 * bytes, HTML or JSON to check the rows. The member-report test chains its calls: the key returned
 * when the print cache is saved is what the list page and the cache read must then receive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Backend.Tests.Web;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;
using static Backend.Tests.Web.SiteRequests;

namespace Backend.Tests.Areas.Site
{
    /// <summary>
    /// The remaining site jobs over HTTP on the started site: lock state, file download, client jump, Web API
    /// api/client, member report export and print (seed_vip.sql), service state page.
    /// </summary>
    [Collection("Web site")]
    public class SiteJobTests
    {
        /// <summary>
        /// The fixture is supplied through the constructor and holds the site's base URL and the
        /// factories for anonymous and signed-in clients.
        /// </summary>
        private readonly SiteFixture _site;

        public SiteJobTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// A null form means GET; any non-null form, even an empty one, is sent as a form POST.
        /// </summary>
        private static HttpResponseMessage Send(HttpClient client, string path, IDictionary<string, string> form = null) =>
            form == null ? Get(client, path) : PostForm(client, path, form);

        [Fact]
        public void LockState_PagesShowTheStateComputedFromTheContextsLockData()
        {
            var anonymous = _site.Client();
            // nothing loads lock data, so the state is empty: no serial, no registration
            Assert.Equal("", Text(Send(anonymous, "/Home/GetLockerState")));
            Assert.Contains("/Home/GetLockerState", Text(Send(anonymous, "/Home/Register")));
            // Without a sign-in, the lock information page does not render: it redirects to
            // /account/quit, and the test reads the target from the Location header.
            Assert.Equal("/account/quit", Send(anonymous, "/Home/LockerInfo").Headers.Location.OriginalString);
            var page = Send(_site.SignedIn("R00001"), "/Home/LockerInfo");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Contains("序列号不存在", Text(page));
        }

        /// <summary>
        /// The filter array is serialized to a string before it goes into dataParams, so the server
        /// receives a JSON string inside JSON, not a nested array. Passing null for dataAction or
        /// fileType leaves that key out of the form entirely, which is different from sending an
        /// empty value.
        /// </summary>
        private static Dictionary<string, string> BranchDownload(string fileType, string dataAction = "/Bills/Common/GetCommonData")
        {
            var filter = new JArray(new JObject { ["Field"] = "type", ["Value"] = "Branch" }, new JObject { ["Field"] = "sub", ["Value"] = "" },
                new JObject { ["Field"] = "keyCode", ["Value"] = "%" });
            var form = new Dictionary<string, string>
            {
                ["dataParams"] = new JObject { ["filter"] = filter.ToString(), ["page"] = 1, ["rows"] = 50 }.ToString(),
                ["titles"] = "[[{\"field\":\"No\",\"title\":\"编号\"},{\"field\":\"Name\",\"title\":\"名称\"}]]",
                ["fileName"] = "门店"
            };
            if (dataAction != null) form["dataAction"] = dataAction;
            // With fileType absent, the server picks its default format, which the first test case
            // expects to be xls.
            if (fileType != null) form["fileType"] = fileType;
            return form;
        }

        [Theory]
        [InlineData(null, "xls", typeof(HSSFWorkbook))]
        [InlineData("xlsx", "xlsx", typeof(XSSFWorkbook))]
        public void Download_SendsTheRowsOfTheDataActionAsTheWorkbookAskedFor(string fileType, string suffix, Type workbookType)
        {
            var response = Send(_site.SignedIn("B00001"), "/Home/Download", BranchDownload(fileType));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // FileNameStar carries the percent-encoded UTF-8 name, so it must be unescaped before
            // it can be compared with the Chinese file name.
            Assert.Equal("门店." + suffix, Uri.UnescapeDataString(response.Content.Headers.ContentDisposition.FileNameStar));
            // WorkbookFactory detects the format from the bytes themselves, so IsType checks the
            // real file format rather than the suffix of the name.
            var sheet = WorkbookFactory.Create(new MemoryStream(response.Content.ReadAsByteArrayAsync().Result));
            Assert.IsType(workbookType, sheet);
            // LastRowNum is the zero-based index of the last row, hence the +1 to include it. Each
            // row becomes its first two cells joined by a space, and row 0 holds the titles taken
            // from the posted titles field.
            var rows = Enumerable.Range(0, sheet.GetSheetAt(0).LastRowNum + 1).Select(i => sheet.GetSheetAt(0).GetRow(i))
                .Select(r => r.GetCell(0).StringCellValue + " " + r.GetCell(1).StringCellValue).ToList();
            Assert.Equal("编号 名称", rows[0]);
            Assert.Contains("000 总部", rows);
            Assert.Contains("001 一号门店", rows);
        }

        [Theory]
        [InlineData("http://example.com/Bills/Common/GetCommonData")]   // not this site
        [InlineData("/Account/LogOn")]                                  // GET only: the post fails
        [InlineData(null)]
        public void Download_SendsNothingWithoutDataFromAnActionOfThisSite(string dataAction)
        {
            // All three cases (another host, an action that only accepts GET, and no dataAction at
            // all) produce 204 with no workbook.
            Assert.Equal(HttpStatusCode.NoContent, Send(_site.SignedIn("B00001"), "/Home/Download", BranchDownload("xls", dataAction)).StatusCode);
        }

        [Fact]
        public void ClientJump_SendsTheBrowserToFlag1ResolvedAgainstTheRequestedUrl()
        {
            var client = _site.Client();
            var response = Send(client, "/Report/Client?web_repflag=abc");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            // "&flag=1" resolved as a browser resolves it: it replaces the last path segment and the query
            var landing = new Uri(new Uri(_site.BaseUrl + "/Report/Client?web_repflag=abc"), response.Headers.Location);
            Assert.Equal(_site.BaseUrl + "/Report/&flag=1", landing.ToString());
            // That resolved landing path matches no route, so following the redirect ends in 404.
            Assert.Equal(HttpStatusCode.NotFound, Send(client, landing.PathAndQuery).StatusCode);
        }

        [Theory]
        [InlineData("GET", "/api/client", HttpStatusCode.OK, "[\"value1\",\"value2\"]")]
        [InlineData("GET", "/api/client/5", HttpStatusCode.OK, "\"value\"")]
        [InlineData("POST", "/api/client", HttpStatusCode.NoContent, "")]
        [InlineData("PUT", "/api/client/5", HttpStatusCode.NoContent, "")]
        [InlineData("DELETE", "/api/client/5", HttpStatusCode.NoContent, "")]
        public void ClientApi_AnswersEveryAction(string method, string path, HttpStatusCode status, string body)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), path);
            // Only POST and PUT carry a body: the JSON string "x".
            if (method == "POST" || method == "PUT") request.Content = new StringContent("\"x\"", System.Text.Encoding.UTF8, "application/json");
            var response = _site.Client().SendAsync(request).Result;
            Assert.Equal(status, response.StatusCode);
            // The POST, PUT and DELETE actions return nothing, which shows up as 204 with an empty
            // body.
            Assert.Equal(body, Text(response));
        }

        /// <summary>
        /// Filter defaults to an empty JSON array, meaning no restriction. The formatter on Acc_num
        /// is what the printed HTML later reflects.
        /// </summary>
        private static Dictionary<string, string> MemberReport(string queryAddress, string filter = "[]") => new Dictionary<string, string>
        {
            ["GridTitle"] = "会员列表", ["PrintTitle"] = "会员列表", ["ShowTitle"] = "会员列表", ["QueryAddress"] = queryAddress, ["Filter"] = filter,
            ["GridColumns"] = "[[{\"field\":\"card_id\",\"title\":\"卡号\"},{\"field\":\"vip_name\",\"title\":\"姓名\"},{\"field\":\"TypeName\",\"title\":\"类型\"}," +
                              "{\"field\":\"Acc_num\",\"title\":\"积分\",\"formatter\":\"utils.formatQty\"}]]"
        };

        [Fact]
        public void MemberReport_ExportsAndPrintsTheMemberList()
        {
            var client = _site.SignedIn("R00001");
            Assert.Contains("Business/MemberList/FindData", Text(Send(client, "/VipManage/Report/Index")));
            var file = Send(client, "/VipManage/Report/ExportExcel",
                MemberReport("Business/MemberList/FindData", "[{\"Field\":\"card_id\",\"Value\":\"V000\"}]"));
            Assert.Equal("application/vnd.ms-excel", file.Content.Headers.ContentType.MediaType);
            var excel = Text(file);
            // The filter value V000 keeps cards V0001 and V0002 and drops V1001.
            Assert.Contains(">V0001<", excel);
            Assert.Contains(">V0002<", excel);
            Assert.DoesNotContain("V1001", excel);

            // Saving returns the cache key in Data; the key is escaped because it travels in a
            // query string to the list page.
            var key = (string)JObject.Parse(Text(Send(client, "/VipManage/Report/SaveReportPrintCache", MemberReport("Business/MemberList/FindData"))))["Data"];
            Assert.Contains("/VipManage/Report/GetReportPrintCache", Text(Send(client, "/VipManage/Report/CommonReportList?key=" + Uri.EscapeDataString(key))));
            var print = JObject.Parse(Text(Send(client, "/VipManage/Report/GetReportPrintCache", new Dictionary<string, string> { ["key"] = key })));
            Assert.True((bool)print["Success"], (string)print["Message"]);
            Assert.Equal("会员列表", (string)print["Data"]["rpttitle"]);
            // The unfiltered print includes V1001, and Acc_num appears rendered as 860.50 in a
            // left-aligned cell.
            Assert.Contains("<td style='text-align:left;'>860.50</td>", (string)print["Data"]["rpthtml"]);
            Assert.Contains("V1001", (string)print["Data"]["rpthtml"]);
            // A key that was never saved returns a failure whose Message is the timeout-or-lost
            // text.
            var lost = JObject.Parse(Text(Send(client, "/VipManage/Report/GetReportPrintCache", new Dictionary<string, string> { ["key"] = "PrintReportCH_0" })));
            Assert.Equal("打印数据超时或丢失。", (string)lost["Message"]);
        }

        [Theory]
        [InlineData("Business/MemberType/FindData", ">金卡<")]
        [InlineData("Business/MemberList/SearchCardById", null)]   // not a report query: nothing is exported
        [InlineData("Business/MemberCard/FindData", null)]         // no such service
        public void MemberReport_ExportsWhatTheQueryAddressNamesInMimeLioVipMember(string queryAddress, string expected)
        {
            var excel = Text(Send(_site.SignedIn("R00001"), "/VipManage/Report/ExportExcel", MemberReport(queryAddress)));
            // When the query address names no usable report query, the export body is an empty
            // string rather than an error page.
            if (expected == null) Assert.Equal("", excel);
            else Assert.Contains(expected, excel);
        }

        [Fact]
        public void ServiceState_PageOpensInTheTestArea()
        {
            // This page is requested with an anonymous client, so it must open without a sign-in.
            var response = Send(_site.Client(), "/Test/State/Index");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("服务状态", Text(response));
        }
    }
}
