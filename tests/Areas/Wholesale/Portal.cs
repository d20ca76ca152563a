using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Backend.Tests.Web;
using Newtonsoft.Json.Linq;
using static Backend.Tests.Web.SiteRequests;

namespace Backend.Tests.Areas.Wholesale
{
    /// <summary>
    /// A seeded portal user (W00001: customer C001 of the Wholesale area; F00001: branch 001 of the
    /// Franchisee area) on the started site, signed in with the forms cookie Login writes.
    /// </summary>
    public class Portal
    {
        private readonly SiteFixture _site;
        private readonly HttpClient _client;

        public Portal(SiteFixture site, string webUser)
        {
            _site = site;
            _client = site.SignedIn(webUser);
        }

        public static readonly string MonthStart = DateTime.Today.AddMonths(-1).ToString("yyyy-MM-01");
        public static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        public HttpResponseMessage Get(string path) => SiteRequests.Get(_client, path);

        public string Page(string path)
        {
            var response = Get(path);
            if (response.StatusCode != HttpStatusCode.OK) throw new InvalidOperationException(path + ": " + response.StatusCode);
            return SiteRequests.Text(response);
        }

        public HttpResponseMessage Send(string path, IDictionary<string, string> form) => PostForm(_client, path, form);

        public string Text(string path, IDictionary<string, string> form) => SiteRequests.Text(Send(path, form));

        public JObject Post(string path, IDictionary<string, string> form) => JObject.Parse(Text(path, form));

        /// <summary>A grid's data endpoint with its query form's fields as filter rules, as web.grid sends them.</summary>
        public JObject Grid(string path, params string[] fieldValues) => SiteRequests.Grid(_client, path, fieldValues);

        /// <summary>json={"jsonEntity": model, "action", "keyid"}, as web.save posts it (WebRequestModel).</summary>
        public HttpResponseMessage Save(string path, object model, string action = null, string keyId = null) =>
            SaveResponse(_client, path, action, keyId, model);

        public JObject SaveJson(string path, object model, string action = null, string keyId = null) =>
            JObject.Parse(SiteRequests.Text(Save(path, model, action, keyId)));

        public string ErrorLog() => _site.ErrorLog();

        public string Query(string sql) => _site.Query(sql);
    }
}
