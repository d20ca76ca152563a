/*
 * Serves the supplier's side of cut-revert sheets through the injected ICutRevertService. Edit
 * marks the sheet's note as read and loads the sheet with its details. Once any detail row exists,
 * Edit redirects to the read-only Detail page; otherwise it shows the editable view. GetList and
 * TopList return JSON for the list grid and a summary. Save takes the posted form and accepts only
 * the Submit action.
 */
using System;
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
    public class CutRevertController : BaseController
    {
        /// <summary>
        /// Service supplied through the constructor; every action reads or writes through it.
        /// </summary>
        private ICutRevertService _service;

        public CutRevertController(ICutRevertService service)
        {
            _service = service;
        }
        #region route

        [WebLog("供应商回复", EnumOption.单据新增)]
        public ActionResult Edit(string id)
        {
            // Runs on every Edit visit, including the ones that end in a redirect, because it
            // comes before the detail check.
            _service.ReadNote(id);
            var rtn= _service.GetSheetAndDetails(id);
            
                // A sheet with at least one detail row counts as answered, so a sheet with 2 rows
                // is sent to Detail instead of being reopened for editing.
                if (rtn.Details.Count > 0)
                {
                    return Redirect("/Supplier/Business/CutRevert/Detail?id=" + id);
                }
            return View(rtn);
            
        }
        
        public ActionResult Detail(string id)
        {
            CutgoodsModel sheetInfo = _service.GetSheetAndDetails(id);
            return View(sheetInfo);
        }
        
        
        #endregion
        public ActionResult Index()
        {
            return View();
        }
        public string GetList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            // The base class's WebRequestToQueryModel converts the request wrapper before FindData
            // runs, and the result is serialized straight to JSON for the grid.
            var result = _service.FindData(WebRequestToQueryModel(requestModel));
            var jsonString = result.ToJson();
            return jsonString;
        }
        public string TopList()
        {
            WebRequestModel requestModel = new WebRequestModel();
            ReportResponseModel rm = _service.GetCutInfo();
            string jsonString = rm.ToJson();
            return jsonString;
        }
        #region save
        /// <summary>
        /// Only POST requests reach this action.
        /// </summary>
        [HttpPost]
        public string Save()
        {
            WebResponseModel result = null;
            WebRequestModel requestModel = new WebRequestModel();
            var model = requestModel.GetFormModel<CutgoodsModel>();
            // Only FormAction.Submit is handled. Any other action, including add or update, gets a
            // failure response with an unknown-operation message instead of an exception.
            switch (requestModel.Action)
            {
                case FormAction.Submit:
                    result = _service.Submit(model);
                    break;
                default:
                    result = new WebResponseModel()
                    {
                        Success = false,
                        Message = "未知操作!"
                    };
                    break;
            }
            // WebResponseModel.ToString produces the reply text, whereas the list actions use
            // ToJson.
            return result.ToString();
        } 
        #endregion
    }
}
