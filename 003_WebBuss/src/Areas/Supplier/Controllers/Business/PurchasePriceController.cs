/*
 * Handles supplier purchase price-change sheets through IPurcPriceService. Edit loads the sheet
 * and redirects to the read-only Detail page when its other2 flag is "1", so only sheets without
 * that flag stay editable. Edit also passes the current user's operator type to the view. GetList
 * and GetDetailList feed the grids, the latter with a footer row. Save dispatches on the form
 * action to add, update or submit a sheet; submit needs only the sheet number taken from the
 * request key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using WebBuss.App_Start;
using AlvaTo.Supplier.Business;
using Newtonsoft.Json.Linq;
using AlvaTo.Utils;
using MimeLio;

namespace WebBuss.Areas.Supplier.Controllers.Business
{
    [EVMETORAuthorize]
    public class PurchasePriceController : BaseController
    {
        /// <summary>
        /// Price service injected through the constructor and used by every action.
        /// </summary>
        private IPurcPriceService _service;

        public PurchasePriceController(IPurcPriceService service)
        {
            _service = service;
        }
        #region route

        [WebLog("采购调价单", EnumOption.报表打开)]
        public ActionResult Index()
        {
            return View();
        }


        [WebLog("采购调价单", EnumOption.单据新增)]
        public ActionResult Edit(string id)
        {
            // Set before the redirect check, though it only reaches a view when Edit renders its
            // own page.
            ViewData["operType"] = EVMETORContext.Current.CurrentUser.OperType;
            PriceFlowModel sheetInfo = _service.GetSheetInfo(id);
            // other2 is compared as text: "1" sends the user to Detail, while null, empty or any
            // other value keeps the edit view.
            if (sheetInfo.other2 == "1")
            {
                return Redirect("/Supplier/Business/PurchasePrice/Detail?id=" + id);
            }
            return View(sheetInfo);
        }
        [WebLog("采购调价单", EnumOption.报表明细)]
        public ActionResult Detail(string id)
        {
            PriceFlowModel sheetInfo = _service.GetSheetInfo(id);
            return View(sheetInfo);
        }
        #endregion
        public string GetList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            var result = _service.FindData(WebRequestToQueryModel(requestModel));
            var jsonString = result.ToJson();
            return jsonString;
        }
        #region 明细
        public string GetDetailList(string sheetNo)
        {
            var detailList = _service.GetDetails(sheetNo);
            ReportResponseModel rm = new ReportResponseModel();
            if (detailList == null)
            {
                // A null list becomes an empty report with zero total, so the grid shows no rows.
                rm = new ReportResponseModel(0, new List<object>().ToArray(), new List<object>().ToArray());
            }
            else
            {
                // The footer is built from item_no and stock_qty only.
                JObject M_Footer = detailList.ToFooter<PriceFlowDetailModel>("item_no", "stock_qty");
                rm = new ReportResponseModel(detailList.Count(), detailList, new object[] { M_Footer });
            }
            string jsonString = rm.ToJson();
            return jsonString;
        }
        #endregion
        #region save
        public string Save()
        {
            WebResponseModel result = null;
            WebRequestModel requestModel = new WebRequestModel();
            var model = requestModel.GetFormModel<PriceFlowModel>();
            var p_service = EVMETORContext.Current.Container.Get<IProductService>();
            switch (requestModel.Action)
            {
                case FormAction.Add:
                    result = _service.AddSheet(model);
                    break;
                case FormAction.Update:
                    result = _service.UpdateSheet(model);
                    break;
                case FormAction.Submit:
                    // Submit builds a model holding only sheet_no, taken from KeyId with
                    // surrounding spaces trimmed, so the parsed form model is not used for this
                    // action.
                    result = _service.SubmitSheet(new PriceFlowModel() { sheet_no = requestModel.KeyId.ToString().Trim() });
                    break;
                // Any action other than add, update or submit returns a failure response.
                default:
                    result = new WebResponseModel()
                    {
                        Success = false,
                        Message = "未知操作!"
                    };
                    break;
            }
            return result.ToString();
        }
        #endregion
    }
}
