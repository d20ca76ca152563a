/*
 * Serves the supplier's Introduce sheets, which are held as ReleaseModel: an index page, an edit
 * view, JSON grid data through WebRequestToQueryModel, and a Save endpoint. Edit calls the
 * service's ReadNote for the id before it loads the sheet. Save handles only the Submit action,
 * and any other code gets a failure response.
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
using AlvaTo.Supplier.Business;
using MimeLio;
using System;

namespace WebBuss.Areas.Supplier.Controllers.Sys
{
    [EVMETORAuthorize]
    public class IntroduceController : WebBuss.App_Start.BaseController
    {
        private IIntroduceService _service;
        public IntroduceController(IIntroduceService service)
        {
            _service = service;
        }
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult Edit(string id)
        {
            // ReadNote runs before GetSheetInfo, so whatever it changes is already in place when
            // the entity is loaded for the view.
            _service.ReadNote(id);
            ReleaseModel entity = _service.GetSheetInfo(id);
            
            return View(entity);
        }
        public string GetList()
        {

            WebRequestModel request = new WebRequestModel();
            ReportResponseModel rdata = _service.FindData(WebRequestToQueryModel(request));
            string json = rdata.ToJson();
            return json;
        }
        
        public string Save()
        {
            WebResponseModel response = null;


            WebRequestModel request = new WebRequestModel();
            /*取出form中的json格式数据*/
            ReleaseModel formModel = request.GetFormModel<ReleaseModel>();

            IProductService _checkService = EVMETORContext.Current.Container.Get<IProductService>();


            switch (request.Action)
            {
               // Submit passes the whole posted form model, not just a key, to SubmitSheet.
               case FormAction.Submit:
                    response = _service.SubmitSheet(formModel);
                    break;
                default:
                    response = new WebResponseModel { Success = false, Message = "未知操作!" };
                    break;
            }


            return response.ToString();
        }
    }
}
