/*
 * Read-only list of purchase receiving sheets for suppliers: Index renders the page and GetList
 * returns rows from IReceivingService as JSON.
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

namespace WebBuss.Areas.Supplier.Controllers.Business
{
    [EVMETORAuthorize]
    public class ReceivingController : BaseController
    {
        #region 初始化

        /// <summary>
        /// Injected service; GetList is its only caller here.
        /// </summary>
        private IReceivingService _receivingService;

        public ReceivingController(IReceivingService receivingService)
        {
            _receivingService = receivingService;
        }

        #endregion
        #region route

        [WebLog("采购收货单", EnumOption.报表打开)]
        public ActionResult Index()
        {
            return View();
        }
        #endregion
        #region ajax

        #region list
        public string GetList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            // The base class helper builds the query from the request wrapper, and the result is
            // serialized as-is.
            var result = _receivingService.FindData(WebRequestToQueryModel(requestModel));
            var jsonString = result.ToJson();
            return jsonString;
        }

        #endregion

        #endregion
    }
}
