/*
 * Serves franchisee statement pages and JSON endpoints over the injected IFStatementService.
 * Detail picks one of three lookups and views by the prefix of the sheet id. The list endpoints
 * map the request through WebRequestToQueryModel, GetDetailList adds a row built by ToFooter, and
 * Save hands the whole request to SaveComments.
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
using AlvaTo.Models.Supplier;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using WebBuss.App_Start;

namespace WebBuss.Areas.Franchisee.Controllers.Business
{
    [EVMETORAuthorize]
    public class StatementController : BaseController
    {
        private IFStatementService _statementService;
        public StatementController(IFStatementService statementService)
        {
            this._statementService = statementService;
        }
        public ActionResult List()
        {
            return View();
        }

        public ActionResult Detail(string id)
        {
            // The first two letters of the id, in any case, pick the view: NG and MO sheets get
            // their own models and views.
            if (!string.IsNullOrWhiteSpace(id) && id.ToUpper().StartsWith("NG"))
            {
                ChargeMasterModel model = _statementService.GetNGSheetAndDetails(id);
                return View("Detail_NG", model);
            }
            else if (!string.IsNullOrWhiteSpace(id) && id.ToUpper().StartsWith("MO"))
            {
                var model2 = _statementService.GetMOSheetAndDetails(id);
                return View("Detail_Mo", model2);
            }
            // Any other id, including a null, empty or blank one, falls through to the standard
            // statement lookup and the default Detail view.
            StatementModel model1 = _statementService.GetSheetInfo(id);
            return View(model1);
        }

        public string GetList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            ReportResponseModel responseModel = this._statementService.FindData(this.WebRequestToQueryModel(requestModel));
            var jsonStr = AlvaTo.Utils.Utility.ToJson(responseModel);
            return jsonStr;
        }

        public string GetIndexList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            // Built the same way as GetList; the only difference is calling FindIndexData instead
            // of FindData.
            ReportResponseModel responseModel = this._statementService.FindIndexData(this.WebRequestToQueryModel(requestModel));
            var jsonStr = AlvaTo.Utils.Utility.ToJson(responseModel);
            return jsonStr;
        }

        public string GetDetailList(string sheetNo)
        {
            IList<StatementDetailModel> models = _statementService.GetDetails(sheetNo);
            WbResModel responseModel = new WbResModel();

            // A null detail list yields a response with zero total and empty arrays instead of a
            // null, so the JSON shape stays the same.
            if (models == null)
                responseModel = new WbResModel(0, new object[] { }, new object[] { });
            else
            {
                // The JObject is keyed on voucher_no and covers should_amt, already_amt and
                // sheet_amt; it is sent as the only element of the third array.
                JObject jobj = WbResHepler.ToFooter<StatementDetailModel>(models, "voucher_no", new string[] { 
                        "should_amt", 
                        "already_amt",
                        "sheet_amt"
                });
                responseModel = new WbResModel(models.Count, models, new object[] { jobj });
            }

            string jsonStr = WbResHepler.ToJson(responseModel);

            return jsonStr;
        }

        /// <summary>
        /// 对帐单审核
        /// </summary>
        /// <returns></returns>
        public string Save()
        {
            WebResponseModel response = null;
            WebRequestModel requestModel = new WebRequestModel();
            // No form parsing happens here: the raw request model goes to SaveComments, and the
            // text of its response is returned to the client.
            response = _statementService.SaveComments(requestModel);
            return response.ToString();
        }
    }
}
