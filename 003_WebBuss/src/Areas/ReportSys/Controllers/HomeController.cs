/*
 * Serves the report system's home page and portal page as plain views, and sets one ViewData entry
 * for the home page.
 */
using System.Web.Mvc;

namespace WebBuss.Areas.ReportSys.Controllers
{
    /// <summary>
    /// 首页
    /// </summary>
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewData["111"] = "null";
            return View();
        }

        public ActionResult PortalIndex()
        {
            return View();
        }
    }
}
