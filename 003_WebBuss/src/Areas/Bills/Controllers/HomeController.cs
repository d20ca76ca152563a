/*
 * Bills-area controller that only renders the portal index view.
 */
namespace WebBuss.Areas.Bills.Controllers
{
    using System.Web;
    using System.Web.Mvc;

    public class HomeController : Controller
    {
        public HomeController() { }
        public ActionResult PortalIndex() { return View(); }
    }
}
