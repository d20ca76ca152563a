using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Backend.Tests.Web
{
    /// <summary>
    /// The requests the site's pages send, for the web and area tests (`using static`): a page, a form, a grid's
    /// data as grid.js asks for it, a save as web.save posts it; the text and grid columns of the answers, and the
    /// site's error log.
    /// </summary>
    public static class SiteRequests
    {
        public static HttpResponseMessage Get(HttpClient client, string path) => client.GetAsync(path).Result;

        public static HttpResponseMessage PostForm(HttpClient client, string path, IDictionary<string, string> form) =>
            client.PostAsync(path, new FormUrlEncodedContent(form)).Result;

        public static string Text(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        /// <summary>The query fields ("field", "value", ...) as the grid's filter rules.</summary>
        public static string Rules(params string[] fieldValues)
        {
            var rules = new JArray();
            for (int i = 0; i < fieldValues.Length; i += 2)
                rules.Add(new JObject { ["Field"] = fieldValues[i], ["Value"] = fieldValues[i + 1], ["Operator"] = "eq" });
            return rules.ToString();
        }

        /// <summary>A grid request as grid.js sends it: the query fields as filter rules, page and rows.</summary>
        public static HttpResponseMessage GridResponse(HttpClient client, string path, int page, int rows, params string[] fieldValues) =>
            PostForm(client, path, new Dictionary<string, string> { ["page"] = page.ToString(), ["rows"] = rows.ToString(), ["filter"] = Rules(fieldValues) });

        public static JObject Grid(HttpClient client, string path, params string[] fieldValues) =>
            JObject.Parse(Text(GridResponse(client, path, 1, 20, fieldValues)));

        /// <summary>Save as web.save posts it: json = {jsonEntity, action, keyid}, action and keyid only when given.</summary>
        public static HttpResponseMessage SaveResponse(HttpClient client, string path, string action, object keyId, object model)
        {
            var json = new JObject { ["jsonEntity"] = JObject.FromObject(model).ToString() };
            if (action != null) json["action"] = action;
            if (keyId != null) json["keyid"] = JToken.FromObject(keyId);
            return PostForm(client, path, new Dictionary<string, string> { ["json"] = json.ToString() });
        }

        public static string[] Column(JObject grid, string field) => grid["rows"].Select(r => (string)r[field]).ToArray();

        /// <summary>The site's error log (log4net, App_Data/Logs/error.log), read while the site writes it; "" before any error.</summary>
        public static string ErrorLog(this SiteFixture site) => ReadShared(Path.Combine(site.SiteRoot, "App_Data", "Logs", "error.log"));

        private static string ReadShared(string file)
        {
            if (!File.Exists(file)) return "";
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
