using System.Web;
using System.Web.Mvc;
using WebBuss.App_Start;


namespace WebBuss.Areas.Wholesale.Controllers
{
    /// <summary>
    /// This controller has no EVMETORAuthorize attribute, so the portal home page is reachable without
    /// the authorization the other controllers require.
    /// </summary>
    public class HomeController : Controller
    {
        /// <summary>
        /// 供应商门户首页
        /// </summary>
        /// <returns></returns>
        public ActionResult PortalIndex()
        {
            return View();
        }
    }
}
