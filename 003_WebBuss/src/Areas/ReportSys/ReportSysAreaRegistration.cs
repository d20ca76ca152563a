/*
 * Registers the ReportSys area with two routes: one for controllers in the Reports sub-namespace
 * under a "Reports" URL segment, and a default one for the area's root controllers.
 */
using System.Web.Mvc;

namespace WebBuss.Areas.ReportSys
{
    public class ReportSysAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "ReportSys";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Must stay before the default route because routes are tried in order.
            // "ReportSys/Reports/CashQuery/List" matches here as controller CashQuery, action
            // List; the default pattern would instead read it as controller Reports, action
            // CashQuery, id List. The namespace list limits controller lookup to the Reports
            // namespace.
            context.MapRoute(
                "ReportSys_Reports",
                "ReportSys/Reports/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new string[] { "WebBuss.Areas.ReportSys.Controllers.Reports" }
            );

            // A URL without an action falls back to Index, so "ReportSys/X" maps to X.Index;
            // lookup is limited to the root Controllers namespace.
            context.MapRoute(
                "ReportSys_default",
                "ReportSys/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional },
                new string[] { "WebBuss.Areas.ReportSys.Controllers" }
            );
        }
    }
}
