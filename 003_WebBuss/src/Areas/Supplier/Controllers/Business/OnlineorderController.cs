/*
 * Serves a supplier's online purchase-order pages and their AJAX endpoints, handing reads and
 * writes to the injected OnorderService. Page actions load an OrderModel by id and pass it to a
 * view. Edit also stamps other2 with the current supplier's id. AJAX actions read the request
 * through WebRequestModel, call the service and return JSON strings. Save dispatches on the form
 * action to add, update or submit a sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using WebBuss.App_Start;
using AlvaTo.Supplier.Business;
using Newtonsoft.Json.Linq;
using AlvaTo.Models.Supplier;
using AlvaTo.Utils;
using MimeLio;

namespace WebBuss.Areas.Supplier.Controllers.Business
{
    [EVMETORAuthorize]
    public class OnlineorderController : BaseController
    {
        #region 初始化

        private OnorderService _orderService;

        /// <summary>
        /// The service comes in through the constructor and is not null-checked, so every action
        /// depends on it being supplied.
        /// </summary>
        public OnlineorderController(OnorderService orderService)
        {
            _orderService = orderService;
        }

        #endregion
        #region route

        [WebLog("线上采购订单", EnumOption.报表打开)]
        public ActionResult Index()
        {
            return View();
        }

        [WebLog("线上采购订单", EnumOption.单据新增)]
        public ActionResult Edit(string id)
        {
            OrderModel sheetInfo = _orderService.GetSheetInfo(id);
            string vender_id = EVMETORContext.Current.CurrentUser.SupplierId;
            // This overwrites whatever the loaded sheet held in other2 with a note naming the
            // supplier. For example, supplier 1001 gives "供应商[1001]自助制单".
            sheetInfo.other2 = string.Format("供应商[{0}]自助制单", vender_id);
            return View(sheetInfo);
        }
        [WebLog("线上采购订单", EnumOption.报表明细)]
        public ActionResult Detail(string id)
        {
            OrderModel sheetInfo = _orderService.GetSheetInfo(id);
            return View(sheetInfo);
        }
        public ActionResult Print(string id)
        {
            OrderModel sheetInfo = _orderService.GetSheetInfo(id);
            return View(sheetInfo);
        }
        #endregion

        #region ajax

        #region list
        public string GetList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            // The base controller turns the request model into a query model, and the service
            // result is serialized unchanged.
            var result = _orderService.FindData(WebRequestToQueryModel(requestModel));
            var jsonString = result.ToJson();
            return jsonString;
        }
        public string GetSheet(string sheetNo)
        {
            var sheetData = _orderService.GetSheetAndDetails(sheetNo);
            WebResponseModel result = new WebResponseModel()
            {
                Success = sheetData != null,
                Data = sheetData
            };
            return result.ToString();
        }

        public string GetDetailList(string sheetNo)
        {
            var detailList = _orderService.GetDetails(sheetNo);
            ReportResponseModel rm = new ReportResponseModel();
            if (detailList == null)
            {
                // An unknown or empty sheet yields a zero-count report with empty row and footer
                // arrays, so the grid still receives a well-formed response.
                rm = new ReportResponseModel(0, new List<object>().ToArray(), new List<object>().ToArray());
 
            }
            else
            {
                // The footer totals are built from the detail rows over the listed columns and
                // sent as a single-element footer array.
                JObject M_Footer = detailList.ToFooter<OrderDetailModel>("item_no", "large_qty", "confirm_largeqty", "real_qty", "confirm_qty", "num2", "sub_amt","confirm_amt");
                rm = new ReportResponseModel(detailList.Count(), detailList, new object[] { M_Footer });
 
            }
            string jsonString = rm.ToJson();
            return jsonString;
        }
        /// <summary>
        /// top falls back to 10 when the request omits it.
        /// </summary>
        public string TopList(int top=10)
        {
            WebRequestModel requestModel = new WebRequestModel();
            ReportResponseModel rm = _orderService.TopList(top);
            string jsonString = rm.ToJson();
            return jsonString;
        }
        #endregion

        #region save
        public string Save()
        {
            WebResponseModel result = null;
            WebRequestModel requestModel = new WebRequestModel();
            var model = requestModel.GetFormModel<OrderModel>();
            var p_service = EVMETORContext.Current.Container.Get<IProductService>();
            switch (requestModel.Action)
            {
                case FormAction.Add:
                    result = _orderService.AddSheet(model);
                    break;
                case FormAction.Update:
                    result = _orderService.UpdateSheet(model);
                    break;
                case FormAction.Submit:
                    // Submit uses only the trimmed key id from the request, not the posted form
                    // model, so edited fields sent with it are ignored here.
                    result = _orderService.SubmitSheet(new OrderModel() { sheet_no = requestModel.KeyId.ToString().Trim() });
                    break;
                default:
                    // Any other action returns a failure message instead of throwing, so result is
                    // never null at the return.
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

        #endregion
    }
}
