/*
 * Handles receiving sheets in the Bills area through IBReceivingService. Edit also reads the
 * bi_profit_price system parameter for its view through ISysParameterService. The page actions
 * render views, with Edit, Detail and Print given the sheet master. The string actions return JSON
 * for the list, the purchase picker, a sheet's details and branch changes. Save dispatches add,
 * update, audit or delete by the form's action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using AlvaTo.Bills.Business;
using AlvaTo.Common;
using AlvaTo.Models.BaseData;
using AlvaTo.Models;
using AlvaTo.Models.Order;
using AlvaTo.Utils;

using WebBuss.App_Start;

namespace WebBuss.Areas.Bills.Controllers.Business
{
    [EVMETORAuthorize]
    public class ReceivingController : BaseController
    {
        /// <summary>
        /// The sheet service does the queries and changes; the parameter service supplies system
        /// settings to Edit.
        /// </summary>
        private IBReceivingService _service;
        private ISysParameterService _parService;

        public ReceivingController(IBReceivingService service, ISysParameterService parService)
        {
            this._service = service;
            this._parService = parService;
        }

        /// <summary>
        /// 查看入库单列表
        /// </summary>
        /// <returns></returns>
        public ActionResult List()
        {

            return View();
        }


        /// <summary>
        /// 编辑入库单信息
        /// </summary>
        /// <returns></returns>
        public ActionResult Edit(string id)
        {
            var master = _service.GetSheetInfo(id);
            // The view reads this value under the key bi_profit_price, so the key here and in the
            // view must match; "0" is the second argument passed to GetSysValue.
            this.ViewData["bi_profit_price"] = _parService.GetSysValue("bi_profit_price", "0");
            return View(master);
        }

        /// <summary>
        /// 查看入库单明细
        /// </summary>
        /// <returns></returns>
        public ActionResult Detail(string id)
        {
            var master = _service.GetSheetInfo(id);
            return View(master);
        }
        /// <summary>
        /// 打印 
        /// </summary>
        /// <returns></returns>
        public ActionResult Print(string id)
        {
            var master = _service.GetSheetInfo(id);

            return View(master);
        }

        /// <summary>
        /// 显示采购订单选择页面 
        /// </summary>
        /// <returns></returns>
        public ActionResult SelectPurchase(string id)
        {
            return View();
        }

        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <returns></returns>
        public string GetList()
        {
            WebRequestModel request = new WebRequestModel();
            // Paging, sort and filter come from the WebRequestModel built here and pass to
            // FindData through WebRequestToQueryModel.
            var reportResponse = _service.FindData(this.WebRequestToQueryModel(request));
            string strResponse = Utility.ToJson(reportResponse);

            return strResponse;
        }

        /// <summary>
        /// 获取选择采购单数据
        /// </summary>
        /// <returns></returns>
        public string GetPurchases()
        {
            WebRequestModel request = new WebRequestModel();
            // The purchase picker uses FindPurchase with the same query mapping as GetList.
            var reportResponse = _service.FindPurchase(this.WebRequestToQueryModel(request));
            string strResponse = Utility.ToJson(reportResponse);

            return strResponse;
        }

        /// <summary>
        /// 获取入库单详细
        /// </summary>
        /// <returns></returns>
        public string GetDetailList(string sheetNo)
        {
            var details = _service.GetDetails(sheetNo);
            var response = new ReportResponseModel();

            // A null detail list is answered with count 0 and empty row and footer arrays.
            if (details == null)
                response = new ReportResponseModel(0, new object[0], new object[0]);
            else
            {
                // This sheet's footer covers the most columns here: besides large_qty and real_qty
                // it adds num2, sub_amt, total_tax and sale_amount.
                JObject sumCaculate = Utility.ToFooter(details, "item_no", "large_qty", "real_qty","num2", 
                                                                "sub_amt", "total_tax", "sale_amount");

                response = new ReportResponseModel(details.Count, details, new object[] { sumCaculate });
            }

            string strResponse = Utility.ToJson(response);

            return strResponse;
        }

        /// <summary>
        /// 保存入库单
        /// </summary>
        /// <returns></returns>
        public string Save()
        {
            WebResponseModel result = null;
            WebRequestModel request = new WebRequestModel();
            // The form model is used only by Add and Edit; Verify and Delete replace it with a
            // model built from KeyId.
            SheetMasterModel master = request.GetFormModel<SheetMasterModel>();

            switch (request.Action)
            {
                case FormAction.Add:
                    result = _service.AddSheet(master);
                    break;
                case FormAction.Edit:
                    result = _service.UpdateSheet(master);
                    break;
                case FormAction.Verify:
                    // For audit and delete, the sheet number is KeyId converted to text and
                    // trimmed.
                    result = _service.AuditSheet(new SheetMasterModel { sheet_no = request.KeyId.ToString().Trim() });
                    break;
                case FormAction.Delete:
                    result = _service.DeleteSheet(new SheetMasterModel { sheet_no = request.KeyId.ToString().Trim() });
                    break;
                default:
                    // An unmatched action returns a failure response with an unknown-operation
                    // message.
                    result = new WebResponseModel { Success = false, Message = "未知操作!" };
                    break;

            }
            // Save answers with the response model's ToString output, not with Utility.ToJson as
            // ChangeBranch does.
            return result.ToString();
        }

        /// <summary>
        /// The branch number and the items string are handed to the service unchanged, and its
        /// result is serialized with Utility.ToJson.
        /// </summary>
        public string ChangeBranch(string branchNo, string items)
        {
            WebRequestModel request = new WebRequestModel();
            var result = _service.ChangeBranch(branchNo, items);

            return Utility.ToJson(result);
        }
    }
}
