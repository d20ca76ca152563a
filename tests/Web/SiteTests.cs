/*
 * Runs the site's root jobs over HTTP against the shared started site and checks the results
 * through redirects, JSON answers and database rows read with _site.Query. Each test takes either
 * an anonymous client from _site.Client() or a signed-in one from _site.SignedIn. It then sends
 * requests through the statically imported SiteRequests helpers. Location reports a redirect only
 * for 302 Found, so an expected null means the page answered directly.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using AlvaTo.Utils;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.Web.SiteRequests;

namespace Backend.Tests.Web
{
    /// <summary>
    /// The site's root jobs over HTTP against the started site. A signed-in user carries the forms
    /// cookie that AccountController.Login writes (made with the site's machineKey): the login captcha
    /// cannot be read from outside.
    /// </summary>
    [Collection("Web site")]
    public class SiteTests
    {
        private readonly SiteFixture _site;

        public SiteTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// Each property of the anonymous object becomes a form field with the same name. The value
        /// is cast to string, so a property that is not a string throws InvalidCastException. The
        /// answer body is parsed as a JSON object, so the path must answer with JSON.
        /// </summary>
        private static JObject Post(HttpClient client, string path, object form) =>
            JObject.Parse(Text(PostForm(client, path, form.GetType().GetProperties().ToDictionary(p => p.Name, p => (string)p.GetValue(form)))));

        /// <summary>
        /// Passing null for both action and keyid means the posted json carries only jsonEntity.
        /// </summary>
        private static JObject Save(HttpClient client, string path, object model) => JObject.Parse(Text(SaveResponse(client, path, null, null, model)));

        /// <summary>
        /// OriginalString keeps the target as the site wrote it, for example "/Home/Index", rather
        /// than resolving it against the client's base address. Any status other than 302 gives
        /// null.
        /// </summary>
        private static string Location(HttpResponseMessage response) =>
            response.StatusCode == HttpStatusCode.Found ? response.Headers.Location.OriginalString : null;

        [Fact]
        public void SignIn_ShowsTheFormRefusesAWrongCaptchaAndEntersTheMainFrame()
        {
            var anonymous = _site.Client();
            var page = Text(Get(anonymous, "/"));
            Assert.Contains("name=\"UserName\"", page);
            Assert.Contains("/VerificationCode.axd", page);
            Assert.Equal("image/png", Get(anonymous, "/VerificationCode.axd").Content.Headers.ContentType.MediaType);
            // A fixed code is posted. Code 3 with this message is the refusal the test expects for
            // a wrong captcha.
            var refused = Post(anonymous, "/Account/Login",
                new { UserName = "S00001", Password = "123456", verificationCode = "0000", RememberMe = "false", IsscyMsCode = "t" });
            Assert.Equal(3, (int)refused["Code"]);
            Assert.Equal("验证码不正确!", (string)refused["Message"]);

            // The cookie skips the login form. Both "/Account/Logined" and "/" must then redirect
            // a signed-in user to the main frame.
            var signedIn = _site.SignedIn("S00001");
            Assert.Equal("/Home/Index", Location(Get(signedIn, "/Account/Logined")));
            Assert.Equal("/Home/Index", Location(Get(signedIn, "/")));
            // The sign-in must leave a memo in the user's web log rows. The query result only has
            // to contain the text.
            Assert.Contains("用户 登录系统", _site.Query("select memo from t_fm_supcust_weblog where userid = 'S00001'"));
        }

        [Fact]
        public void SignOut_EndsTheSignInAndLogsIt()
        {
            var client = _site.SignedIn("R00001");
            Assert.Equal(HttpStatusCode.OK, Get(client, "/Home/Index").StatusCode);
            // After LogOut redirects to "/", the same client is no longer let into /Home/Index.
            // Instead it is sent to /account/quit, and that quit page is then fetched.
            Assert.Equal("/", Location(Get(client, "/Account/LogOut")));
            var quit = Location(Get(client, "/Home/Index"));
            Assert.Equal("/account/quit", quit);
            Assert.Contains("您已退出系统", Text(Get(client, quit)));
            Assert.Contains("用户 退出系统", _site.Query("select memo from t_fm_supcust_weblog where userid = 'R00001'"));
        }

        [Fact]
        public void ChangePassword_ChecksTheOldOneAndStoresTheNewOne()
        {
            var client = _site.SignedIn("W00001");
            Assert.Contains("W00001", Text(Get(client, "/Account/UpdatePassword")));
            // The wrong old password is tried first, so the stored password is still "123456" when
            // the second save checks it.
            var wrong = Save(client, "/Account/SetPassword", new { OldPassword = "111111", NewPassword = "654321", ConfirmPassword = "654321" });
            Assert.False((bool)wrong["Success"]);
            Assert.Equal("原密码不正确!", (string)wrong["Message"]);
            var changed = Save(client, "/Account/SetPassword", new { OldPassword = "123456", NewPassword = "654321", ConfirmPassword = "654321" });
            Assert.True((bool)changed["Success"]);
            // The column is compared with SIEncrypt.Encrypt of the new password, so it holds the
            // encrypted form, not plain text.
            Assert.Equal(SIEncrypt.Encrypt("654321"), _site.Query("select web_pwd from t_sys_webuser where web_id = 'W00001'"));
        }

        [Fact]
        public void Branding_UploadsTheLogoAndSavesItWithTheSiteName()
        {
            var client = _site.SignedIn("F00001");
            Assert.Contains("name=\"SystemName\"", Text(Get(client, "/Account/SysConfig")));
            // Both calls upload the same bytes, the site's own login-logo-2.png, under different
            // file names. The ".jpg" refusal therefore comes from the name's extension, not from
            // the content.
            JObject Upload(string name)
            {
                var form = new MultipartFormDataContent();
                form.Add(new ByteArrayContent(System.IO.File.ReadAllBytes(System.IO.Path.Combine(_site.SiteRoot, "Content/login/login-logo-2.png"))), "file", name);
                return JObject.Parse(Text(client.PostAsync("/Account/UpLoad", form).Result));
            }
            Assert.Equal("上传失败，登录Logo只能上传(.png)格式", (string)Upload("logo.jpg")["Message"]);
            // Data holds the path of the stored logo. After the save, the anonymous logon page
            // must show the new name, use that path as an img src, and serve the path with 200.
            var logo = (string)Upload("logo.png")["Data"];
            Assert.True((bool)Save(client, "/Account/SaveLogo", new { SystemName = "测试门户", WebLogo = logo, WebLogoFlag = "1" })["Success"]);

            var anonymous = _site.Client();
            var page = Text(Get(anonymous, "/Account/LogOn"));
            Assert.Contains("测试门户", page);
            Assert.Contains("src=\"" + logo + "\"", page);
            Assert.Equal(HttpStatusCode.OK, Get(anonymous, logo).StatusCode);
        }

        [Theory]
        [InlineData("S00001", "S101")]
        [InlineData("R00001", "M000")]
        [InlineData("B00001", "B101")]
        [InlineData("W00001", "W101")]
        [InlineData("F00001", "F101")]
        public void Menu_ListsTheEntriesOfTheUsersLoginSystems(string user, string menuId)
        {
            var menus = JArray.Parse(Text(Get(_site.SignedIn(user), "/Account/GetMenu")));
            // "$..ID" searches recursively, so an entry nested under a parent menu still counts.
            var ids = menus.SelectTokens("$..ID").Select(t => (string)t);
            Assert.Contains(menuId, ids);
        }

        [Theory]
        [InlineData("S00001", "/Supplier/Home/PortalIndex")]
        [InlineData("F00001", "/Franchisee/Home/PortalIndex")]
        [InlineData("B00001", null)]
        public void MainFrame_LoadsTheMenuAndOpensTheStartPageOfTheUsersSystem(string user, string startPage)
        {
            var client = _site.SignedIn(user);
            var frame = Text(Get(client, "/Home/Index"));
            Assert.Contains("/Account/GetMenu", frame);
            Assert.Contains("<iframe name=\"main\"", frame);
            var portal = Get(client, "/Home/PortalIndex");
            Assert.Equal(startPage, Location(portal));
            // A null start page means PortalIndex must answer directly with 200 instead of
            // redirecting.
            if (startPage == null) Assert.Equal(HttpStatusCode.OK, portal.StatusCode);
        }

        [Theory]
        [InlineData(null, 1)]
        [InlineData("S00001", -1)]
        [InlineData("CS0000", 1)]
        [InlineData("X00009", 1)]
        public void MainFrame_SendsToQuitWithoutAValidUser(string user, int days)
        {
            // A null user gets no cookie at all. The other cases pass user and days to SignedIn,
            // including a negative days value for S00001, which signs in normally in other tests.
            var client = user == null ? _site.Client() : _site.SignedIn(user, days);
            Assert.Equal("/account/quit", Location(Get(client, "/Home/Index")));
        }

        [Theory]
        [InlineData("/Bills/Report/ExportExcel?QueryAddress=Business/Requisition/FindData")]
        [InlineData("/Supplier/Business/Onlineorder/GetList")]
        public void AnAreaRequest_SendsAnAnonymousUserToQuit(string path)
        {
            // Area pages, not only root pages, send an anonymous client to the quit page.
            Assert.Equal("/account/quit", Location(Get(_site.Client(), path)));
        }

        [Theory]
        [InlineData("/Supplier/Common/GetCurrentId", "S00001", "S001")]
        [InlineData("/Wholesale/Common/GetCurrentId", "W00001", "C001")]
        [InlineData("/Bills/Common/GetCurrentId", "B00001", "1002")]
        [InlineData("/Franchisee/Common/GetCurrentId", "F00001", "001")]
        [InlineData("/ReportSys/Common/GetBranchAll", "R00001", null)]
        [InlineData("/ReportSys/Common/GetBranchAll", "S00001", "/account/quit")]
        public void CurrentUser_IsTheOperatorOfTheAreasLoginSystem(string path, string user, string expected)
        {
            var response = Get(_site.SignedIn(user), path);
            // The expected value has three meanings. A value starting with "/" is a redirect
            // target; for example, S00001 asking ReportSys is sent to /account/quit. A null value
            // means a plain 200, as R00001 gets there. Any other value is compared with the value
            // of the answer's only JSON property.
            if (expected != null && expected.StartsWith("/"))
            {
                Assert.Equal(expected, Location(response));
                return;
            }
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            if (expected != null)
                Assert.Equal(expected, (string)JObject.Parse(Text(response)).Properties().Single().Value);
        }
    }
}
