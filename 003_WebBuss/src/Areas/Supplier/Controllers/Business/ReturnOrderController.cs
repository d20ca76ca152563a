/*
 * Handles supplier-side purchase return orders. Index shows the list page, and GetList returns the
 * list rows as JSON via the inherited query converter and IReturnService.FindData. Detail loads
 * one sheet by id into its view. Opening the page and opening a detail are each logged by the
 * WebLog attribute with different EnumOption values.
 */
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;
using WebBuss.Filters;

namespace WebBuss.Areas.Supplier.Controllers.Business
{
    [EVMETORAuthorize]
    public class ReturnOrderController : App_Start.BaseController
    {
        IReturnService _returnService;
        public ReturnOrderController(IReturnService returnService)
        {
            this._returnService = returnService;
        }

        /// <summary>
        /// WebLog records the page opening with EnumOption.报表打开 under the same title Detail uses,
        /// so both kinds of visit are logged under one report name.
        /// </summary>
        [WebLog("采购退货单", EnumOption.报表打开, "")]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <returns></returns>
        public string GetList()
        {
            var queryModel = new WebRequestModel();
            // Whatever FindData returns is serialized with Utility.ToJson and sent back as a raw
            // string.
            var respModel=this._returnService.FindData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Shows one return sheet; logged as a report detail of the return orders.
        /// </summary>
        [WebLog("采购退货单", EnumOption.报表明细, "")]
        public ActionResult Detail(string id)
        {
            // The id comes from the optional {id} route segment or the request values and is
            // passed on without any check, so a URL without an id reaches GetSheetInfo as null.
            var model = this._returnService.GetSheetInfo(id);
            return View(model);
        }
    }
}
