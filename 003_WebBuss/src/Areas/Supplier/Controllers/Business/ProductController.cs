/*
 * Read-only product catalogue for suppliers: Index renders the page and GetList returns grid data
 * as JSON from IProductService.FindData, with the query built from the current request.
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
    public class ProductController : BaseController
    {
        #region 初始化

        private IProductService _service;

        public ProductController(IProductService service)
        {
            _service = service;
        }

        #endregion
        #region route

        [WebLog("商品档案", EnumOption.报表打开)]
        public ActionResult Index()
        {
            return View();
        }
        #endregion
        /// <summary>
        /// Builds a WebRequestModel for this request and converts it with the base class helper
        /// before querying.
        /// </summary>
        public string GetList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            var result = _service.FindData(WebRequestToQueryModel(requestModel));
            var jsonString = result.ToJson();
            return jsonString;
        }
    }
}
