/*
 * Serves the achieving-sales-rate report in three cuts: by branch, by class and by department.
 * Each cut has an action that returns its page and two string actions that return JSON, one for
 * the table and one for the chart. Every data action builds a new WebRequestModel and converts it
 * with a helper inherited from BaseController. It then calls the matching method on the injected
 * service and serializes the reply with Utility.ToJson. The only state is the service reference,
 * so the page, table and chart requests can arrive in any order.
 */
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;
using WebBuss.Filters;

namespace WebBuss.Areas.ReportSys.Controllers.Reports
{
    [EVMETORAuthorize]
    public class AchievingSalesRateController : App_Start.BaseController
    {
        /// <summary>
        /// Assigned once by the constructor and read by all six data actions; nothing else writes
        /// it.
        /// </summary>
        IAchievingSalesRateService _achievingSalesRateService;
        public AchievingSalesRateController(IAchievingSalesRateService achievingSalesRateService)
        {
            this._achievingSalesRateService = achievingSalesRateService;
        }

        /// <summary>
        /// Returns only the page; its rows and chart come from the separate GetDataByBranch and
        /// GetDataByBranchForChart requests, since no model is passed to the view.
        /// </summary>
        public ActionResult ByBranch()
        {
            return View();
        }
        
        public ActionResult ByClass()
        {
            return View();
        }
        
        public ActionResult ByDept()
        {
            return View();
        }

        /// <summary>
        /// Table data goes through WebRequestToQueryModel, while each ForChart action uses
        /// WebRequestToChartQueryModel, so the same kind of request yields two differently shaped
        /// queries for the service.
        /// </summary>
        public string GetDataByBranch()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._achievingSalesRateService.GetReportByBranch(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// The chart reply is returned exactly as the service built it, only turned into a JSON
        /// string.
        /// </summary>
        public string GetDataByBranchForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._achievingSalesRateService.GetDataByBranchForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        public string GetDataByClass()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._achievingSalesRateService.GetReportByClass(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        public string GetDataByClassForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._achievingSalesRateService.GetDataByClassForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Same table path as the branch and class cuts, differing only in the service method
        /// called, GetReportByDept.
        /// </summary>
        public string GetDataByDept()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._achievingSalesRateService.GetReportByDept(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        public string GetDataByDeptForChart(string chartType,string x,string y)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._achievingSalesRateService.GetDataByDeptForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
    }
}
