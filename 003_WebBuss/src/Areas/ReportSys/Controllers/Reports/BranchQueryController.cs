/*
 * Backs ten branch report pages, each as a trio of actions. X returns the page, GetXData returns
 * table JSON and GetXForChart returns chart JSON. Every data action creates a new WebRequestModel
 * and turns it into a query with the inherited WebRequestToQueryModel for tables or
 * WebRequestToChartQueryModel for charts. It hands that query to the same-named method of the
 * injected IBranchQueryService. The reply is serialized with Utility.ToJson and sent back as a raw
 * string. Nothing is cached between calls, so a page's table and chart requests are independent of
 * each other.
 */
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;
using WebBuss.Filters;

namespace WebBuss.Areas.ReportSys.Controllers.Reports
{
    [EVMETORAuthorize]
    public class BranchQueryController : App_Start.BaseController
    {
        /// <summary>
        /// The only field, assigned once in the constructor and used by all twenty data actions.
        /// </summary>
        IBranchQueryService _branchQueryService;
        public BranchQueryController(IBranchQueryService branchQueryService)
        {
            this._branchQueryService = branchQueryService;
        }

        /// <summary>
        /// Returns the page with no model; the report rows arrive later through GetHistoryYearData
        /// and GetHistoryYearForChart.
        /// </summary>
        public ActionResult HistoryYear()
        {
            return View();
        }

        /// <summary>
        /// Each call builds its query from a fresh WebRequestModel, so two requests from the same
        /// page share no filter state on the server.
        /// </summary>
        public string GetHistoryYearData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetHistoryYearData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Uses the chart converter instead of WebRequestToQueryModel; the service receives the
        /// chart-shaped query, and its reply is returned unchanged apart from JSON serialization.
        /// </summary>
        public string GetHistoryYearForChart(string chartType)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetHistoryYearForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Second trio, AnnualBusiness, with GetAnnualBusinessData and GetAnnualBusinessForChart
        /// below following the same naming pattern as HistoryYear.
        /// </summary>
        public ActionResult AnnualBusiness()
        {
            return View();
        }
        public string GetAnnualBusinessData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetAnnualBusinessData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetAnnualBusinessForChart(string chartType)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetAnnualBusinessForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        /// <summary>
        /// AnnualCls trio: table data via GetAnnualClsData on the service, chart data via
        /// GetAnnualClsForChart, both returned as JSON strings.
        /// </summary>
        public ActionResult AnnualCls()
        {
            return View();
        }
        public string GetAnnualClsData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetAnnualClsData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetAnnualClsForChart(string chartType)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetAnnualClsForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// YearBusiness trio. The action names match the service method names one to one, so a new
        /// report is added by repeating this shape with a new name.
        /// </summary>
        public ActionResult YearBusiness()
        {
            return View();
        }
        public string GetYearBusinessData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetYearBusinessData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetYearBusinessForChart(string chartType)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetYearBusinessForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        /// <summary>
        /// SaleMonth trio; the service methods GetSaleMonthData and GetSaleMonthForChart receive
        /// the table and chart queries respectively.
        /// </summary>
        public ActionResult SaleMonth()
        {
            return View();
        }
        public string GetSaleMonthData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetSaleMonthData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetSaleMonthForChart(string chartType)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetSaleMonthForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }


        /// <summary>
        /// ItemPromotion trio, built the same way: a page action plus table and chart JSON
        /// endpoints.
        /// </summary>
        public ActionResult ItemPromotion()
        {
            return View();
        }
        public string GetItemPromotionData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetItemPromotionData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetItemPromotionForChart(string chartType)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetItemPromotionForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        /// <summary>
        /// MonthBusiness trio; its table and chart endpoints each convert their own new
        /// WebRequestModel rather than reusing one.
        /// </summary>
        public ActionResult MonthBusiness()
        {
            return View();
        }
        public string GetMonthBusinessData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetMonthBusinessData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetMonthBusinessForChart(string chartType)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetMonthBusinessForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        /// <summary>
        /// MonthCls trio, routed to GetMonthClsData and GetMonthClsForChart on the service.
        /// </summary>
        public ActionResult MonthCls()
        {
            return View();
        }
        public string GetMonthClsData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetMonthClsData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetMonthClsForChart(string chartType)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetMonthClsForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        /// <summary>
        /// SaleWeek trio; same conversion and serialization steps as the monthly SaleMonth pair
        /// above.
        /// </summary>
        public ActionResult SaleWeek()
        {
            return View();
        }
        public string GetSaleWeekData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetSaleWeekData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetSaleWeekForChart(string chartType)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetSaleWeekForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        /// <summary>
        /// MonthPromotion trio, the last of the ten; its chart endpoint goes through
        /// WebRequestToChartQueryModel like all the others.
        /// </summary>
        public ActionResult MonthPromotion()
        {
            return View();
        }
        public string GetMonthPromotionData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetMonthPromotionData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        public string GetMonthPromotionForChart(string chartType)
        {
            var queryModel = new WebRequestModel();
            var respModel = this._branchQueryService.GetMonthPromotionForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
    }
}
