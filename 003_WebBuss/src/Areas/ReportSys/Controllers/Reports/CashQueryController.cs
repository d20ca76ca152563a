/*
 * Serves the cash detail report. List returns the page, and GetData converts a new WebRequestModel
 * through the inherited WebRequestToQueryModel, runs CashDetailQuery on the service and returns
 * the result as JSON. A second pair, List2 and GetDemoData, passes the chart type and axis strings
 * from the request straight to the service.
 */
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;
using WebBuss.Filters;

namespace WebBuss.Areas.ReportSys.Controllers.Reports
{
    [EVMETORAuthorize]
    public class CashQueryController : App_Start.BaseController
    {
        /// <summary>
        /// Set in the injecting constructor, either directly by the caller or through the
        /// parameterless constructor.
        /// </summary>
        ICashQueryService _cashQueryService;
        /// <summary>
        /// Without a container constructor call, this resolves the service from the current
        /// EVMETORContext container and passes it to the other constructor.
        /// </summary>
        public CashQueryController()
            : this(MimeLio.EVMETORContext.Current.Container.Get<ICashQueryService>())
        { }

        public CashQueryController(ICashQueryService cashQueryService)
        {
            this._cashQueryService = cashQueryService;
        }

        public ActionResult List()
        {
            return View();
        }

        public string GetData()
        {
            var queryModel = new WebRequestModel();
            var respModel = _cashQueryService.CashDetailQuery(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        #region ==== Demo ====
        public ActionResult List2()
        {
            return View();
        }

        /// <summary>
        /// chartType is lower-cased before it reaches the service, so "Bar" arrives as "bar"; a
        /// null chartType throws a NullReferenceException here, while x and y are passed through
        /// unchanged.
        /// </summary>
        public string GetDemoData(string chartType, string x, string y)
        {
            var queryModel = new WebRequestModel();
            var respModel = _cashQueryService.GetDemoData(chartType.ToLower(),x,y);
            var result = Utility.ToJson(respModel);
            return result;
        }
        #endregion
    }
}
