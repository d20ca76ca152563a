/*
 * Feeds the company-overview dashboard. Index returns the page, and every other action asks the
 * injected ICompanySituationService for one block of data, passing no arguments. The eight chart
 * blocks are serialized with Utility.ToJson, while GetSaleInfo and GetHotItem return the service
 * result's ToString() instead. Unlike the other report controllers, it derives from Controller
 * rather than BaseController, so it has no request-to-query conversion helpers.
 */
using System;
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;
using WebBuss.Filters;

namespace WebBuss.Areas.ReportSys.Controllers.Reports
{
    /// <summary>
    /// 公司概况
    /// </summary>
    [EVMETORAuthorize]
    public class CompanySituationController : Controller
    {

        /// <summary>
        /// Single dependency, assigned once in the constructor.
        /// </summary>
        ICompanySituationService _service;
        public CompanySituationController(ICompanySituationService companySituationService)
        {
            this._service = companySituationService;
        }

        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Returns whatever the service object's ToString produces rather than Utility.ToJson
        /// output, so the page must accept that format as-is.
        /// </summary>
        public string GetSaleInfo()
        {
            var respModel = this._service.GetSaleInfo();
            return respModel.ToString();
        }

        /// <summary>
        /// The service call takes no arguments, so this chart depends on nothing in the request;
        /// the reply goes back as Utility.ToJson output.
        /// </summary>
        public string GetBranchInfoForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._service.GetBranchInfoForChart();
            var result = Utility.ToJson(respModel);
            return result;
        }

        public string GetHalfyearSaleInfoForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._service.GetHalfyearSaleInfoForChart();
            var result = Utility.ToJson(respModel);
            return result;
        }

        public string GetTimesaleInfoForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._service.GetTimesaleInfoForChart();
            var result = Utility.ToJson(respModel);
            return result;
        }
        /// <summary>
        /// Like the other chart blocks, each call asks the service again; the controller keeps no
        /// cached copy between requests.
        /// </summary>
        public string GetVipInfoForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._service.GetVipInfoForChart();
            var result = Utility.ToJson(respModel);
            return result;
        }

        public string GetClsSaleForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._service.GetClsSaleForChart();
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetVipSaleForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._service.GetVipSaleForChart();
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetPlanSaleForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._service.GetPlanSaleForChart();
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetPaySaleForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._service.GetPaySaleForChart();
            var result = Utility.ToJson(respModel);
            return result;
        }
        /// <summary>
        /// Uses the same ToString path as GetSaleInfo, so its output format is whatever the
        /// returned object renders, not JSON from Utility.ToJson.
        /// </summary>
        public string GetHotItem()
        {
            var respModel = this._service.GetHotItem();
            return respModel.ToString();

        }
    }
}
