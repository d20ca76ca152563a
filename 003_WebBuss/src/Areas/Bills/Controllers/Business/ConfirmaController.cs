/*
 * Handles confirmation sheets in the Bills area through IConfirmaService. Edit, Detail and Print
 * load a sheet master by its id for their views; List and SelectPurchase render views without a
 * model. GetList, GetPurchases and GetDetailList answer grid requests with JSON strings. Save
 * reads a SheetMasterModel from the form and routes it by the request's action to add, update,
 * delete or audit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using AlvaTo.Bills.Business;

using AlvaTo.Models.BaseData;
using AlvaTo.Models;
using AlvaTo.Models.Order;
using AlvaTo.Utils;

using WebBuss.App_Start;

namespace WebBuss.Areas.Bills.Controllers.Business
{
    [EVMETORAuthorize]
    public class ConfirmaController : BaseController
    {
        private IConfirmaService _service;

        public ConfirmaController(IConfirmaService service)
        {
            this._service = service;
        }

        /// <summary>
        /// 查看确认单列表
        /// </summary>
        /// <returns></returns>
        public ActionResult List()
        {

            return View();
        }

        /// <summary>
        /// 编辑确认单信息
        /// </summary>
        /// <returns></returns>
        public ActionResult Edit(string id)
        {
            // The route id is passed to GetSheetInfo as the sheet number; Detail and Print repeat
            // the same lookup.
            var master = _service.GetSheetInfo(id);
 
            return View(master);
        }

        /// <summary>
        /// 查看确认单明细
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
        ///获取列表数据
        /// </summary>
        /// <returns></returns>
        public string GetList()
        {
            WebRequestModel request = new WebRequestModel();
            // The query settings all come from the WebRequestModel built here, because the action
            // has no parameters to carry them.
            var reportResponse = _service.FindData(this.WebRequestToQueryModel(request));
            string strResponse = Utility.ToJson(reportResponse);

            return strResponse;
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
        /// 获取选择采购单数据
        /// </summary>
        /// <returns></returns>
        public string GetPurchases()
        {
            WebRequestModel request = new WebRequestModel();
            // Purchase orders for the picker come from FindPurchase, using the same paging and
            // filter mapping as the sheet list.
            var reportResponse = _service.FindPurchase(this.WebRequestToQueryModel(request));
            string strResponse = Utility.ToJson(reportResponse);

            return strResponse;
        }
        /// <summary>
        /// 获取确认单详细
        /// </summary>
        /// <returns></returns>
        public string GetDetailList(string sheetNo)
        {
            var details = _service.GetDetails(sheetNo);
            var response = new ReportResponseModel();

            // If the service returns null, the grid receives count 0 with empty row and footer
            // arrays rather than a missing body.
            if (details == null)
                response = new ReportResponseModel(0, new object[0], new object[0]);
            else
            {
                // This footer also passes the sub_amt amount column besides large_qty and
                // real_qty, keyed with item_no like the other sheet types.
                JObject sumCaculate = Utility.ToFooter(details, "item_no", "large_qty", "real_qty", "sub_amt");

                response = new ReportResponseModel(details.Count, details, new object[] { sumCaculate });
            }

            string strResponse = Utility.ToJson(response);

            return strResponse;
        }

        /// <summary>
        /// 保存信息
        /// </summary>
        /// <returns></returns>
        public string Save()
        {
            WebResponseModel result = null;
            WebRequestModel request = new WebRequestModel();
            // Add and Edit use this form model. Delete and Verify build their own model below from
            // KeyId alone.
            SheetMasterModel master = request.GetFormModel<SheetMasterModel>();

            switch (request.Action)
            {
                case FormAction.Add:
                    result = _service.AddSheet(master);
                    break;
                case FormAction.Edit:
                    result = _service.UpdateSheet(master);
                    break;
                case FormAction.Delete:
                    // Only the trimmed sheet number is sent, so other form fields have no effect
                    // on delete or audit.
                    result = _service.DeleteSheet(new SheetMasterModel { sheet_no = request.KeyId.ToString().Trim() });
                    break;
                case FormAction.Verify:
                    result = _service.AuditSheet(new SheetMasterModel { sheet_no = request.KeyId.ToString().Trim() });
                    break;
                default:
                    // An action outside the four handled cases returns a failure response with an
                    // unknown-operation message.
                    result = new WebResponseModel { Success = false, Message = "未知操作!" };
                    break;

            }
            // Every switch branch assigns result, and its ToString output is what the client
            // receives.
            return result.ToString();
        }

    }
}
