/*
 * Returns the default view for the franchisee portal home page. Unlike the other franchisee
 * controllers here, it carries no EVMETORAuthorize attribute and holds no services.
 */
using System.Web;
using System.Web.Mvc;
using WbResHepler = AlvaTo.Utils.Utility;
using WbResModel = AlvaTo.Models.BaseData.ReportResponseModel;
using AlvaTo.Models.Order;
using AlvaTo.Models.BaseData;
using AlvaTo.Models;

namespace WebBuss.Areas.Franchisee.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// 门户首页
        /// </summary>
        /// <returns></returns>
        public ActionResult PortalIndex()
        {
            return View();
        }
    }
}
