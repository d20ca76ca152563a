/*
 * Maps Web API requests of the form api/{controller}/{id} to controllers by name, with the id
 * segment optional, so both api/client and api/client/5 match.
 */
using System.Web.Http;

namespace WebBuss
{
    /// <summary>
    /// Web API route for ClientController (api/client).
    /// </summary>
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
