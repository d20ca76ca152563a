using System.Web.Mvc;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;
using WebBuss.Filters;

namespace WebBuss.Areas.Test.Controllers
{
    /// <summary>
    /// This controller has no EVMETORAuthorize attribute, unlike the others.
    /// </summary>
    public class StateController : App_Start.BaseController
    {
        /// <summary>
        /// The injected service is stored but never used by Index.
        /// </summary>
        IStateSercice _saleService;
        public StateController(IStateSercice saleService)
        {
            this._saleService = saleService;
        }

        public ActionResult Index()
        {
            return View();
        }

    }
}
