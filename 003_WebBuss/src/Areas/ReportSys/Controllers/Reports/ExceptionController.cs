/*
 * Serves two exception reports, goods with no sales and goods with negative margin. Each has a
 * page action plus a table and a chart endpoint returning JSON strings. Table endpoints build
 * their query with the inherited WebRequestToQueryModel, and chart endpoints use
 * WebRequestToChartQueryModel. The injected IExceptionService produces the data, and
 * Utility.ToJson serializes it.
 */
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;
using WebBuss.Filters;

namespace WebBuss.Areas.ReportSys.Controllers.Reports
{
    [EVMETORAuthorize]
    public class ExceptionController : App_Start.BaseController
    {
        /// <summary>
        /// Assigned once in the constructor and shared by all four data endpoints.
        /// </summary>
        IExceptionService _exceptionService;
        public ExceptionController(IExceptionService exceptionService)
        {
            this._exceptionService = exceptionService;
        }

        public ActionResult NoSaleGoods()
        {
            return View();
        }

        public ActionResult NegativeMargin()
        {
            return View();
        }

        /// <summary>
        /// No-sale goods table; the query comes from a new WebRequestModel on every call.
        /// </summary>
        public string GetNoSaleGoodsData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._exceptionService.GetNoSaleGoodsData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// The chart variant feeds the chart-shaped query to GetNoSaleGoodsForChart.
        /// </summary>
        public string GetNoSaleGoodsForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._exceptionService.GetNoSaleGoodsForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Negative-margin table, same conversion and serialization path as GetNoSaleGoodsData.
        /// </summary>
        public string GetNegativeMarginData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._exceptionService.GetNegativeMarginData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        public string GetNegativeMarginForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._exceptionService.GetNegativeMarginForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
    }
}
