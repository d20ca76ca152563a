using Newtonsoft.Json.Linq;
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

        public object GetData(HttpContext context)
        {
            return null;
        }
    }

}
