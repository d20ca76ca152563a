/*
 * Lets suppliers view and confirm account statements through IStatementService. Detail picks the
 * loader and view from the first two letters of the id, ignoring case. FG and PB load a
 * ChargeMasterModel, KB a KBMasterModel, PI and RO a PIROMasterModel, and DX, KL, LY and ZL an
 * AllMasterModel, each into its own Detail_ view; any other id falls back to the plain statement
 * sheet. The ajax actions return the list, a sheet with details, detail rows with a footer, and a
 * top list. Save hands the whole request to SaveComments.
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
    public class StatementController : BaseController
    {
        #region 初始化
        private IStatementService _statementService;
        public StatementController(IStatementService statementService)
        {
            _statementService = statementService;
        }
        #endregion

        #region route

        [WebLog("对账单", EnumOption.报表打开)]
        public ActionResult Index()
        {
            return View();
        }
        [WebLog("对账单", EnumOption.报表明细)]
        public ActionResult Detail(string id)
        {
            // Set first so every branch's view receives the operator type.
            ViewData["operType"] = EVMETORContext.Current.CurrentUser.OperType;
            // PadRight(2) keeps Substring(0, 2) from throwing on a one-character id: "F" becomes
            // "F " and matches no prefix. ToUpper lets "fg123" match FG, and blank ids skip every
            // prefixed branch.
            if(!string.IsNullOrWhiteSpace(id) && id.PadRight(2).Substring(0, 2).ToUpper().Equals("FG"))
            {
                ChargeMasterModel f_model = _statementService.GetFGSheetAndDetails(id);
                // Each prefix renders a named view instead of the action's default Detail view.
                return View("Detail_FG",f_model);
            }
            else if (!string.IsNullOrWhiteSpace(id) && id.PadRight(2).Substring(0, 2).ToUpper().Equals("PB"))
            {
                ChargeMasterModel f_model = _statementService.GetPBSheetAndDetails(id);
                return View("Detail_PB", f_model);
            }
            else if (!string.IsNullOrWhiteSpace(id) && id.PadRight(2).Substring(0, 2).ToUpper().Equals("KB"))
            {
                KBMasterModel f_model = _statementService.GetKBSheetAndDetails(id);
                return View("Detail_KB", f_model);
            }
            else if (!string.IsNullOrWhiteSpace(id) && id.PadRight(2).Substring(0, 2).ToUpper().Equals("PI"))
            {
                PIROMasterModel f_model = _statementService.GetPIMasterAndDetails(id);
                return View("Detail_PI", f_model);
            }
            else if (!string.IsNullOrWhiteSpace(id) && id.PadRight(2).Substring(0, 2).ToUpper().Equals("RO"))
            {
                PIROMasterModel f_model = _statementService.GetROMasterAndDetails(id);
                return View("Detail_RO", f_model);
            }
            else if (!string.IsNullOrWhiteSpace(id) && id.PadRight(2).Substring(0, 2).ToUpper().Equals("DX"))
            {
                AllMasterModel f_model = _statementService.GetDXMasterAndDetails(id);
                return View("Detail_DX", f_model);
            }
            else if (!string.IsNullOrWhiteSpace(id) && id.PadRight(2).Substring(0, 2).ToUpper().Equals("KL"))
            {
                AllMasterModel f_model = _statementService.GetKLMasterAndDetails(id);
                return View("Detail_KL", f_model);
            }
            else if (!string.IsNullOrWhiteSpace(id) && id.PadRight(2).Substring(0, 2).ToUpper().Equals("LY"))
            {
                AllMasterModel f_model = _statementService.GetLYMasterAndDetails(id);
                return View("Detail_LY", f_model);
            }
            else if (!string.IsNullOrWhiteSpace(id) && id.PadRight(2).Substring(0, 2).ToUpper().Equals("ZL"))
            {
                AllMasterModel f_model = _statementService.GetZLMasterAndDetails(id);
                return View("Detail_ZL", f_model);
            }
            else
            {
                // Null or blank ids also land here and go to GetSheetInfo unchanged.
                ViewData["operType"] = EVMETORContext.Current.CurrentUser.OperType;
                StatementModel sheetInfo = _statementService.GetSheetInfo(id);
                return View(sheetInfo);
            }
        }

        #endregion
        #region ajax

        #region list
        public string GetList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            var result = _statementService.FindData(WebRequestToQueryModel(requestModel));
            var jsonString = result.ToJson();
            return jsonString;
        }
        public string GetSheet(string sheetNo)
        {
            var sheetData = _statementService.GetSheetAndDetails(sheetNo);
            // Success only reflects whether a sheet came back.
            WebResponseModel result = new WebResponseModel()
            {
                Success = sheetData != null,
                Data = sheetData
            };
            return result.ToString();
        }

        public string GetDetailList(string sheetNo)
        {
            var detailList = _statementService.GetDetails(sheetNo);
            ReportResponseModel rm = new ReportResponseModel();
            if (detailList == null)
            {
                // A null list becomes an empty report with zero total.
                rm = new ReportResponseModel(0, new List<object>().ToArray(), new List<object>().ToArray());
            }
            else
            {
                // The footer fields are branch_name, should_amt and other_amt.
                JObject M_Footer = detailList.ToFooter<StatementDetailModel>("branch_name", "should_amt", "other_amt");
                rm = new ReportResponseModel(detailList.Count(), detailList, new object[] { M_Footer });
            }
            string jsonString = rm.ToJson();
            return jsonString;
        }

        #endregion
        #region save
        [WebLog("对账单", EnumOption.账单确认)]
        public string Save()
        {
            WebResponseModel result = null;
            WebRequestModel requestModel = new WebRequestModel();
            // The raw request wrapper goes to the service, so SaveComments, not this action, reads
            // the form fields and decides the outcome.
            result = _statementService.SaveComments(requestModel);
            return result.ToString();
        }
        #endregion
        /// <summary>
        /// top defaults to 10 and is passed straight to the service.
        /// </summary>
        public string TopList(int top = 10)
        {
            WebRequestModel requestModel = new WebRequestModel();
            ReportResponseModel rm = _statementService.TopList(top);
            string jsonString = rm.ToJson();
            return jsonString;
        }
        #endregion
    }
}
