/*
 * Stock report for suppliers: Index passes the operator type and the account mode from
 * ISCommonService to the view, and GetList returns IStockService rows as JSON for the query built
 * from the request.
 */
using System;
using System.Web;
using System.Web.Mvc;
using AlvaTo.Models;
using WebBuss.App_Start;
using AlvaTo.Supplier.Business;
using Newtonsoft.Json.Linq;
using AlvaTo.Models.Supplier;
using AlvaTo.Utils;
using MimeLio;
using AlvaTo.Supplier;

namespace WebBuss.Areas.Supplier.Controllers.Business
{
    [EVMETORAuthorize]
    public class StockController : BaseController
    {
        #region 初始化

        private IStockService _stockService;

        public StockController(IStockService stockService)
        {
            _stockService = stockService;

        }
        #endregion

        [WebLog("商品库存", EnumOption.报表打开)]
        public ActionResult Index()
        {
            ViewData["operType"] = EVMETORContext.Current.CurrentUser.OperType;
            // Only the account mode is loaded here, not the sales-amount display flag that the
            // sales pages also set.
            ISCommonService t_service = EVMETORContext.Current.Container.Get<ISCommonService>();
            ViewData["accountMode"] = t_service.GetAccountMode();

            return View();
        }

        public string GetList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            // The base class helper turns the request into the query model before FindData runs.
            var result = _stockService.FindData(WebRequestToQueryModel(requestModel));
            var jsonString = result.ToJson();
            return jsonString;
        }
    }
}
