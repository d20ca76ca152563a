/*
 * Serves four combined sales reports: daily sales, single-customer price analysis, promotion goods
 * analysis and monthly sales. Each has a page action plus a table action and a chart action that
 * return JSON strings. Table actions convert a new WebRequestModel with the inherited
 * WebRequestToQueryModel, and chart actions use WebRequestToChartQueryModel. Both pass the result
 * to the injected IComprehensiveService and serialize its reply with Utility.ToJson. Several chart
 * action names differ from the service methods they call, so match them by the code rather than by
 * the name.
 */
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;
using WebBuss.Filters;

namespace WebBuss.Areas.ReportSys.Controllers.Reports
{
    [EVMETORAuthorize]
    public class ComprehensiveController : App_Start.BaseController
    {
        /// <summary>
        /// Assigned once in the constructor; the only state the data actions read.
        /// </summary>
        IComprehensiveService _comprehensiveService;
        public ComprehensiveController(IComprehensiveService comprehensiveService)
        {
            this._comprehensiveService = comprehensiveService;
        }

        /// <summary>
        /// Page actions pass no model; each page loads its data through the Get...Data and
        /// Get...ForChart actions below.
        /// </summary>
        public ActionResult DailySales()
        {
            return View();
        }

        public ActionResult SingleCustomerPriceAnalysis()
        {
            return View();
        }

        public ActionResult PromotionGoodsAnalysis()
        {
            return View();
        }

        public ActionResult SalesMonthly()
        {
            return View();
        }

        /// <summary>
        /// Table query for the daily sales page, sent to GetDailySalesData on the service.
        /// </summary>
        public string GetDailySalesData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._comprehensiveService.GetDailySalesData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Action GetDailySalesForChart calls the service method GetDailySalesDataChart, so the two
        /// names differ by more than the suffix.
        /// </summary>
        public string GetDailySalesForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._comprehensiveService.GetDailySalesDataChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Single-customer price analysis table, built from a fresh query so it does not depend on
        /// any earlier request.
        /// </summary>
        public string GetSingleCustomerPriceAnalysisData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._comprehensiveService.GetSingleCustomerPriceAnalysisData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Calls GetSingleCustomerPriceAnalysisDataChart, again a service name that does not match
        /// the action name.
        /// </summary>
        public string GetSingleCustomerPriceAnalysisForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._comprehensiveService.GetSingleCustomerPriceAnalysisDataChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Promotion goods table; the service receives the query produced by
        /// WebRequestToQueryModel.
        /// </summary>
        public string GetPromotionGoodsAnalysisData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._comprehensiveService.GetPromotionGoodsAnalysisData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// The action is named ...DataForChart while the service method is ...DataChart; a client
        /// URL must use the action name.
        /// </summary>
        public string GetPromotionGoodsAnalysisDataForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._comprehensiveService.GetPromotionGoodsAnalysisDataChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Monthly sales table, routed to GetSalesMonthlyData.
        /// </summary>
        public string GetSalesMonthlyData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._comprehensiveService.GetSalesMonthlyData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Here the action and the service method share the name GetSalesMonthlyForChart, unlike
        /// the other three chart actions.
        /// </summary>
        public string GetSalesMonthlyForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._comprehensiveService.GetSalesMonthlyForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
    }
}
