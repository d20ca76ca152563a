/*
 * Serves the supplier's Cutgoods sheets: the index, list, edit and detail pages, JSON grid data
 * for sheets, confirmations and sheet lines, and a Save endpoint. Every action except Index and
 * List calls the injected ICutgoodsService. The grid queries turn a new WebRequestModel into a
 * query through the base controller's WebRequestToQueryModel. Save reads the posted form JSON and
 * an action code, makes one service call for that action, and returns the response's string form.
 */
using System.Web.Mvc;
using WebBuss.App_Start;
using AlvaTo;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using WebBuss.Filters;
using AlvaTo.Supplier.Merchant;
using AlvaTo.Models.Supplier;
using AlvaTo.Utils;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using AlvaTo.Supplier.Business;
using MimeLio;
using System;
using System.Linq;

namespace WebBuss.Areas.Supplier.Controllers.Sys
{
    /// <summary>
    /// Every action on this controller is covered by EVMETORAuthorize.
    /// </summary>
    [EVMETORAuthorize]
    public class CutgoodsController : WebBuss.App_Start.BaseController
    {
        private ICutgoodsService _service;
        public CutgoodsController(ICutgoodsService service)
        {
            _service = service;
        }
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult List(string id)
        {
            // The sheet number reaches the view only through ViewData; no service call is made
            // here.
            ViewData["sheetNo"] = id;
            return View();
        }
        public ActionResult Edit(string id)
        {

            // Edit loads only the sheet header through GetSheetInfo, while Detail uses
            // GetSheetAndDetails, because it needs the lines for the confirm check.
            CutgoodsModel entity = _service.GetSheetInfo(id);

            return View(entity);
        }

        public ActionResult Detail(string id)
        {

            CutgoodsModel entity = _service.GetSheetAndDetails(id);
            // A sheet with a confirmed reply is sent to the read-only list. A sheet with no lines
            // stays on this view.
            if (entity.Details.Any(d => d.confirm == "1"))
            {
                return Redirect("/Supplier/Sys/Cutgoods/List?id=" + id);
            }
            return View(entity);
        }

        public string GetDetailList(string sheetNo)
        {
            IList<CutRevertModel> list = _service.GetDetails(sheetNo);
            ReportResponseModel rdata = new ReportResponseModel();
            // A null list still gives valid grid JSON: a count of 0 with empty row and footer
            // arrays.
            if (list == null)
            {
                rdata = new ReportResponseModel(0, new object[0], new object[0]);
                string jsons = rdata.ToJson();
                return jsons;
            }
            // The footer array holds the single object that ToFooter returns, and the count sent
            // is the number of lines.
            JObject totalModel = list.ToFooter(String.Empty, new String[0]);
            rdata = new ReportResponseModel(list.Count, list, new object[] { totalModel });



            string json = rdata.ToJson();
            return json;
        }

        public string GetList()
        {

            WebRequestModel request = new WebRequestModel();
            ReportResponseModel rdata = _service.FindData(WebRequestToQueryModel(request));
            string json = rdata.ToJson();
            return json;
        }
        public string GetConfirmList()
        {

            WebRequestModel request = new WebRequestModel();
            ReportResponseModel rdata = _service.FindConfirmData(WebRequestToQueryModel(request));
            string json = rdata.ToJson();
            return json;
        }
        public string Save()
        {
            WebResponseModel response = null;


            WebRequestModel request = new WebRequestModel();
            /*取出form中的json格式数据*/
            CutgoodsModel formModel = request.GetFormModel<CutgoodsModel>();

            IProductService _checkService = EVMETORContext.Current.Container.Get<IProductService>();


            // Create and Modify pass the posted form model. Submit and Delete build a model that
            // carries only the trimmed KeyId as sheet_no. Confirm passes both the trimmed KeyId
            // and the form model.
            switch (request.Action)
            {
                case FormAction.Create:
                    response = _service.AddSheet(formModel);
                    break;
                case FormAction.Modify:

                    response = _service.UpdateSheet(formModel);
                    break;
                case FormAction.Submit:

                    response = _service.SubmitSheet(new CutgoodsModel { sheet_no = request.KeyId.ToString().Trim() });
                    break;

                case FormAction.Confirm:

                    response = _service.ConfirmSheet(request.KeyId.ToString().Trim(),formModel);
                    break;
                case FormAction.Delete:

                    response = _service.DeleteSheet(new CutgoodsModel { sheet_no = request.KeyId.ToString().Trim() });
                    break;
                // An unknown action code gives a failure response instead of throwing, so every
                // branch sets response before ToString.
                default:
                    response = new WebResponseModel { Success = false, Message = "未知操作!" };
                    break;
            }


            return response.ToString();
        }
    }
}
