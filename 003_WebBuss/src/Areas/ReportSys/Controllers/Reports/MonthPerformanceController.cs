/*
 * Serves the monthly performance report in three cuts: by branch, by type and by section. Each cut
 * has a page action and a table and chart endpoint, both returning JSON strings. Table endpoints
 * convert a new WebRequestModel with the inherited WebRequestToQueryModel, and chart endpoints use
 * WebRequestToChartQueryModel. Both pass the query to the injected IMonthPerService and serialize
 * the reply with Utility.ToJson.
 */
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;
using WebBuss.Filters;

namespace WebBuss.Areas.ReportSys.Controllers.Reports
{
    [EVMETORAuthorize]
    public class MonthPerformanceController : App_Start.BaseController
    {
        /// <summary>
        /// Assigned once in the constructor and used by all six data endpoints.
        /// </summary>
        IMonthPerService _monthPerformanceService;
        public MonthPerformanceController(IMonthPerService monthPerformanceService)
        {
            this._monthPerformanceService = monthPerformanceService;
        }
        
        /// <summary>
        /// Index has no data endpoints of its own here; only ByBranch, ByType and BySection are
        /// backed by table and chart actions.
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }
        
        public ActionResult ByBranch()
        {
            return View();
        }
        
        public ActionResult ByType()
        {
            return View();
        }
        
        public ActionResult BySection()
        {
            return View();
        }

        /// <summary>
        /// Branch table data, routed to GetReportByBranch on the service.
        /// </summary>
        public string GetDataByBranch()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._monthPerformanceService.GetReportByBranch(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Branch chart data, routed to GetDataByBranchForChart with the chart-shaped query.
        /// </summary>
        public string GetDataByBranchForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._monthPerformanceService.GetDataByBranchForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Type cut: the table goes to GetReportByType and the chart, below, goes to
        /// GetDataByTypeForChart.
        /// </summary>
        public string GetDataByType()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._monthPerformanceService.GetReportByType(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        public string GetDataByTypeForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._monthPerformanceService.GetDataByTypeForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Section cut, built the same way as the branch and type cuts.
        /// </summary>
        public string GetDataBySection()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._monthPerformanceService.GetReportBySection(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        public string GetDataBySectionForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._monthPerformanceService.GetDataBySectionForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }


    }
}
