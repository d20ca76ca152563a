/*
 * Shows supplier product sales. Index reads three values and passes them to the view through
 * ViewData: the user's operator type, plus the account mode and the sales-amount display flag from
 * ISCommonService. GetList returns the grid rows from ISaleService as JSON. The common service is
 * resolved from the container on each call rather than injected.
 */
using System;
using System.Web;
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.Models.Supplier;
using WebBuss.App_Start;
using AlvaTo.Supplier.Business;
using Newtonsoft.Json.Linq;
using AlvaTo.Utils;
using MimeLio;
using AlvaTo.Supplier;

namespace WebBuss.Areas.Supplier.Controllers.Business
{
    [EVMETORAuthorize]
    public class SaleController : BaseController
    {
        #region 初始化

        private ISaleService _saleService;

        public SaleController(ISaleService saleService)
        {
            _saleService = saleService;

        }
        #endregion

        [WebLog("商品销售", EnumOption.报表打开)]
        public ActionResult Index()
        {
            ViewData["operType"] = EVMETORContext.Current.CurrentUser.OperType;
            ISCommonService t_service = EVMETORContext.Current.Container.Get<ISCommonService>();
            ViewData["accountMode"] = t_service.GetAccountMode();
            // Views read these ViewData keys by name, so a renamed key must be matched in the
            // view.
            ViewData["displayflag"] = t_service.Getdisplaysaleamt();
            return View();
        }

        public string GetList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            var result = _saleService.FindData(WebRequestToQueryModel(requestModel));
            var jsonString = result.ToJson();
            return jsonString;
        }
    }
}
