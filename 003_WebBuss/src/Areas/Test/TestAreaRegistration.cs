/*
 * Registers the Test MVC area, whose URLs start with Test/ and go to controllers in the area's own
 * Controllers namespace.
 */
using System.Web.Mvc;

namespace WebBuss.Areas.Test
{
    public class TestAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "Test";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // There is no default controller, so the URL must name one; the action defaults to
            // Index and the id is optional. The namespace list makes only controllers in
            // WebBuss.Areas.Test.Controllers match this route.
            context.MapRoute(
                "Test_default",
                "Test/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new[] { "WebBuss.Areas.Test.Controllers" }
            );
        }
    }
}
