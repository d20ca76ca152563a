/*
 * Serves the franchisee requisition sheet pages and their JSON endpoints, handing every read and
 * write to the injected IFRequisitionService. Edit, Detail and Print all load the same
 * SheetMasterModel by id and differ only in the view they render. Grid data comes from GetList and
 * GetDetailList, which serialize service results with Utility.ToJson. Save routes one form post to
 * add, update, delete or audit according to the requested action.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AlvaTo.Franchisee.Business;
using WbResHepler = AlvaTo.Utils.Utility;
using WbResModel = AlvaTo.Models.BaseData.ReportResponseModel;
using AlvaTo.Models.Order;
using AlvaTo.Models.BaseData;
using AlvaTo.Models;
using WebBuss.App_Start;

namespace WebBuss.Areas.Franchisee.Controllers.Business
{
    /// <summary>
    /// 门店领货单相关
    /// </summary>
    [EVMETORAuthorize]
    public class RequisitionController : BaseController
    {
        private IFRequisitionService _service;

        public RequisitionController(IFRequisitionService service)
        {
            this._service = service;
        }

        public ActionResult List()
        {
            return View();
        }

        /// <summary>
        /// 单据修改页面
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Edit(string id)
        {
            // Edit, Detail and Print share this lookup; the id goes to the service as received,
            // with no check here.
            SheetMasterModel model = _service.GetSheetInfo(id);
            return View(model);
        }

        /// <summary>
        /// 单据审核页面
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Detail(string id)
        {
            SheetMasterModel model = _service.GetSheetInfo(id);
            return View(model);
        }

        /// <summary>
        /// 单据打印页面
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Print(string id)
        {
            SheetMasterModel model = _service.GetSheetInfo(id);
            return View(model);
        }

        public string GetList()
        {
            // The request model is built with no arguments, then mapped by the inherited
            // WebRequestToQueryModel before the service runs the query.
            WebRequestModel requestModel = new WebRequestModel();
            AlvaTo.Models.BaseData.ReportResponseModel responseModel = this._service.FindData(this.WebRequestToQueryModel(requestModel));
            var jsonStr = AlvaTo.Utils.Utility.ToJson(responseModel);
            return jsonStr;
        }

        public string GetIndexTop()
        {
            var result = _service.GetIndexTopData();
            var jsonStr = AlvaTo.Utils.Utility.ToJson(result);
            return jsonStr;
        }

        public string GetDetailList(string sheetNo)
        {
            IList<SheetDetailModel> models = _service.GetDetails(sheetNo);
            WbResModel responseModel = new WbResModel();

            // A null detail list becomes a response with zero total and two empty arrays, so the
            // grid still gets well-formed JSON.
            if (models == null)
                responseModel = new WbResModel(0, new object[] { }, new object[] { });
            else
            {
                // ToFooter gets the detail rows, the item_no column and the columns large_qty,
                // real_qty and sub_amt; the JObject it returns is sent as the only element of the
                // third array, next to the rows and their count.
                JObject jobj = WbResHepler.ToFooter<SheetDetailModel>(models, "item_no", new string[] { 
                //实收数量
                     "large_qty", 
                     "real_qty",
                     "sub_amt"
                });
                responseModel = new WbResModel(models.Count, models, new object[] { jobj });
            }

            string jsonStr = WbResHepler.ToJson(responseModel);

            return jsonStr;
        }

        public string Save()
        {
            WebResponseModel response = null;
            WebRequestModel requestModel = new WebRequestModel();
            // Action and form model come from the same request; the form model is parsed even for
            // Delete and Audit, which do not use it.
            FormAction action = requestModel.Action;
            SheetMasterModel model = requestModel.GetFormModel<SheetMasterModel>();

            switch (action)
            {
                case FormAction.Insert:
                    response = _service.AddSheet(model);
                    break;

                case FormAction.Update:
                    response = _service.UpdateSheet(model);
                    break;

                case FormAction.Delete:
                    // Delete and Audit need only the sheet number, taken from KeyId and trimmed,
                    // so a key of ' ABC1 ' reaches the service as 'ABC1'.
                    response = _service.DeleteSheet(new SheetMasterModel() { sheet_no = requestModel.KeyId.ToString().Trim() });
                    break;

                case FormAction.Audit:
                    response = _service.AuditSheet(new SheetMasterModel() { sheet_no = requestModel.KeyId.ToString().Trim() });
                    break;

                default:
                    // Any action other than the four handled ones yields a failed response with a
                    // message rather than an exception.
                    response = new WebResponseModel() { Success = false, Message = "未知操作!" };
                    break;
            }

            return response.ToString();
        }


        /// <summary>
        /// 更改配送中心
        /// </summary>
        /// <param name="branchNo"></param>
        /// <returns></returns>
        public string ChangeBranch(string branchNo, string items)
        {
            WebRequestModel requestModel = new WebRequestModel();
            // branchNo and items reach the service unchanged, and its report response is
            // serialized as returned.
            AlvaTo.Models.BaseData.ReportResponseModel responseModel = this._service.ChangeBranch(branchNo, items);
            var jsonStr = AlvaTo.Utils.Utility.ToJson(responseModel);
            return jsonStr;
        }

    }
}
