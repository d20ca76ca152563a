/*
 * Serves stocktaking sheets in the Bills area through ICheckingService. Edit, Detail and Print
 * load the sheet master by id and render it; the other page actions render views without a model.
 * The string actions return JSON for the list grid, the check picker and a sheet's detail rows.
 * Save reads the posted form and dispatches on its action to add, update, audit or delete a sheet.
 */
using System;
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
    public class CheckingController : BaseController
    {
        /// <summary>
        /// Every sheet query and change goes through this service; both fields are set once by the
        /// constructor.
        /// </summary>
        private ICheckingService _service;
        private ISysParameterService _parService;

        public CheckingController(ICheckingService service, ISysParameterService parService)
        {
            this._service = service;
            this._parService = parService;
        }

        /// <summary>
        /// 盘点列表
        /// </summary>
        /// <returns></returns>
        public ActionResult Stocktaking()
        {
            return View();
        }

        /// <summary>
        /// 编辑盘点信息
        /// </summary>
        /// <returns></returns>
        public ActionResult Edit(string id)
        {
            // Edit, Detail and Print make the same GetSheetInfo call; only the rendered view
            // differs.
            var master = _service.GetSheetInfo(id);
            return View(master);
        }

        /// <summary>
        /// 盘点单详细
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult Detail(string id)
        {
            var master = _service.GetSheetInfo(id);
            return View(master);
        }

        /// <summary>
        /// 盘点详细打印
        /// </summary>
        /// <returns></returns>
        public ActionResult Print(string id)
        {
            var master = _service.GetSheetInfo(id);
            return View(master);
        }

        /// <summary>
        /// 选择盘点
        /// </summary>
        /// <returns></returns>
        public ActionResult SelectCheck(string id)
        {
            return View();
        }

        /// <summary>
        ///获取盘点列表数据
        /// </summary>
        /// <returns></returns>
        public string GetList()
        {
            // The action takes no parameters. The paging, sorting and filter values come from the
            // WebRequestModel built here and reach FindData through WebRequestToQueryModel.
            WebRequestModel request = new WebRequestModel();
            var reportResponse = _service.FindData(this.WebRequestToQueryModel(request));
            string strResponse = Utility.ToJson(reportResponse);

            return strResponse;
        }
        /// <summary>
        ///获取盘点列表数据
        /// </summary>
        /// <returns></returns>
        public string GetChecks()
        {
            WebRequestModel request = new WebRequestModel();
            // The picker page is fed from FindCheck rather than FindData, with the same request
            // mapping as GetList.
            var reportResponse = _service.FindCheck(this.WebRequestToQueryModel(request));
            string strResponse = Utility.ToJson(reportResponse);

            return strResponse;
        }
        /// <summary>
        /// 获取盘点单详细
        /// </summary>
        /// <returns></returns>
        public string GetDetailList(string sheetNo)
        {
            var details = _service.GetDetails(sheetNo);
            var response = new ReportResponseModel();

            // A null detail list becomes a response with count 0, no rows and no footer, so the
            // grid still gets a reply.
            if (details == null)
                response = new ReportResponseModel(0, new object[0], new object[0]);
            else
            {
                // The footer is built from the details with item_no and the recheck_qty and
                // real_qty columns, and is sent as the response's single footer row.
                JObject sumCaculate = Utility.ToFooter(details, "item_no", "recheck_qty", "real_qty");

                response = new ReportResponseModel(details.Count, details, new object[] { sumCaculate });
            }

            string strResponse = Utility.ToJson(response);

            return strResponse;
        }

        /// <summary>
        /// 保存盘点信息
        /// </summary>
        /// <returns></returns>
        public string Save()
        {
            WebResponseModel result = null;
            WebRequestModel request = new WebRequestModel();
            // The form is read before the action is known. Verify and Delete ignore it and build a
            // model holding only KeyId as sheet_no.
            CheckMasterModel master = request.GetFormModel<CheckMasterModel>();

            switch (request.Action)
            {
                case FormAction.Add:
                    result = _service.AddSheet(master);
                    break;
                case FormAction.Edit:
                    result = _service.UpdateSheet(master);
                    break;
                case FormAction.Verify:
                    // Auditing needs only the sheet number, which is KeyId with surrounding
                    // whitespace trimmed.
                    result = _service.AuditSheet(new CheckMasterModel { sheet_no = request.KeyId.ToString().Trim() });
                    break;
                case FormAction.Delete:
                    result = _service.DeleteSheet(new CheckMasterModel { sheet_no = request.KeyId.ToString().Trim() });
                    break;
                default:
                    // Any other action yields a failure response with an unknown-operation message
                    // instead of an exception.
                    result = new WebResponseModel { Success = false, Message = "未知操作!" };
                    break;

            }
            // The reply is the response model's ToString output, while the list actions use
            // Utility.ToJson.
            return result.ToString();
        }
    }
}
