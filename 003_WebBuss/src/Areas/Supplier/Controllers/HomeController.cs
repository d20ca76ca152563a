/*
 * Renders the supplier portal home page and hands the current user's OperType to the view through
 * ViewData["operType"].
 */
using System.Web.Mvc;
using WebBuss.Filters;

namespace WebBuss.Areas.Supplier.Controllers
{
    [EVMETORAuthorize]
    [Log4NetExceptionFilter]
    public class HomeController : Controller
    {

        public ActionResult PortalIndex()
        {
            ViewData["operType"] = MimeLio.EVMETORContext.Current.CurrentUser.OperType;
            return View();
        }

    }
}
