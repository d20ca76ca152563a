using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Text;
using System.Web.Security;
using System.Web;
using System.Collections.Specialized; 
using System.Web.SessionState;
using System.Web.Mvc;
using AlvaTo;
namespace AlvaTo.Exporter
{
    public class MvcData : IDataGetter
    {
        public NameValueCollection SetRequestData(JToken values)
        {
            // When values is null, an empty collection is returned, never null.
            NameValueCollection nv = new NameValueCollection();
            if (values != null)
            { 
                var props = values.Children();
                foreach (var prop in props)
                {
                    // values must be a JSON object, because every child is cast directly to
                    // JProperty. A child that is not a property throws.
                    JProperty propa = (JProperty)prop;
                    if (propa != null)
                    {
                        // A repeated name overwrites the earlier value. Nested objects and arrays
                        // are stored as their JSON text.
                        nv[propa.Name] = propa.Value.ToString();
                    }
                }
            }
            return nv;
        }

        /// <summary>
        /// The answer (JSON) of this site's data action dataAction, posted with the fields of the JSON object
        /// dataParams and the caller's sign-in cookie, as the page's grid posts them. Null without an action of
        /// this site, when the action fails or when its answer is not JSON.
        /// </summary>
        public object GetData(HttpContext context)
        {
            var request = context.Request;
            if (string.IsNullOrEmpty(request["dataAction"]))
            {
                return null;
            }
            var url = new Uri(request.Url, request["dataAction"]);
            if (url.Authority != request.Url.Authority)
            {
                return null;
            }
            var dataParams = request["dataParams"];
            var values = SetRequestData(string.IsNullOrEmpty(dataParams) ? null : JToken.Parse(dataParams));
            using (var client = new WebClient())
            {
                var signIn = request.Cookies[FormsAuthentication.FormsCookieName];
                if (signIn != null)
                {
                    client.Headers.Add(HttpRequestHeader.Cookie, signIn.Name + "=" + signIn.Value);
                }
                try
                {
                    return JToken.Parse(Encoding.UTF8.GetString(client.UploadValues(url, values)));
                }
                catch (WebException)
                {
                    return null;
                }
                catch (JsonReaderException)
                {
                    return null;
                }
            }
        }
    }

}
