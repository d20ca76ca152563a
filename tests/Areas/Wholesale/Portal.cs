using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Backend.Tests.Web;
using Newtonsoft.Json.Linq;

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

        public HttpResponseMessage Get(string path) => _client.GetAsync(path).Result;

        public string Page(string path)
        {
            var response = Get(path);
            if (response.StatusCode != HttpStatusCode.OK) throw new InvalidOperationException(path + ": " + response.StatusCode);
            return Body(response);
        }

        public HttpResponseMessage Send(string path, IDictionary<string, string> form) =>
            _client.PostAsync(path, new FormUrlEncodedContent(form)).Result;

        public string Text(string path, IDictionary<string, string> form) => Body(Send(path, form));

        public static string Body(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        public JObject Post(string path, IDictionary<string, string> form) => JObject.Parse(Text(path, form));

        /// <summary>A grid's data endpoint with its query form's fields as filter rules, as web.grid sends them.</summary>
        public JObject Grid(string path, params string[] fieldValues)
        {
            var rules = new JArray();
            for (int i = 0; i < fieldValues.Length; i += 2)
                rules.Add(new JObject { ["Field"] = fieldValues[i], ["Value"] = fieldValues[i + 1], ["Operator"] = "eq", ["Group"] = 0, ["Index"] = rules.Count });
            return Post(path, new Dictionary<string, string> { ["page"] = "1", ["rows"] = "20", ["filter"] = rules.ToString() });
        }

        /// <summary>json={"jsonEntity": model, "action", "keyid"}, as web.save posts it (WebRequestModel).</summary>
        public HttpResponseMessage Save(string path, object model, string action = null, string keyId = null)
        {
            var json = new JObject { ["jsonEntity"] = JObject.FromObject(model).ToString() };
            if (action != null) json["action"] = action;
            if (keyId != null) json["keyid"] = keyId;
            return Send(path, new Dictionary<string, string> { ["json"] = json.ToString() });
        }

        public JObject SaveJson(string path, object model, string action = null, string keyId = null) =>
            JObject.Parse(Body(Save(path, model, action, keyId)));

        public static IEnumerable<string> Column(JObject grid, string field) => grid["rows"].Select(r => (string)r[field]);

        /// <summary>The site's error log (log4net, App_Data/Logs/error.log).</summary>
        public string ErrorLog()
        {
            var file = Path.Combine(_site.SiteRoot, "App_Data", "Logs", "error.log");
            if (!File.Exists(file)) return "";
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        public string Query(string sql) => _site.Query(sql);
    }
}
