/*
 * Serves five invoicing and distribution reports: supplier delivery status, monthly branch
 * transfer sums, receiving summary, monthly invoicing statements and daily inventory corrections.
 * Each report has a page action with no model and two JSON string endpoints, one for table data
 * and one for chart data. Table endpoints convert a new WebRequestModel with the inherited
 * WebRequestToQueryModel, and chart endpoints use WebRequestToChartQueryModel. Both hand the
 * result to the injected IInvoicingAndDistributionService and serialize the reply with
 * Utility.ToJson. The data endpoints are listed in a different order from the pages, so pair them
 * by name.
 */
using System.Web.Mvc;
using AlvaTo.Models;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;
using WebBuss.Filters;

namespace WebBuss.Areas.ReportSys.Controllers.Reports
{
    [EVMETORAuthorize]
    public class InvoicingAndDistributionController : App_Start.BaseController
    {
        /// <summary>
        /// Assigned once in the constructor; the only state the ten data endpoints use.
        /// </summary>
        IInvoicingAndDistributionService _invoicingAndDistributionService;
        public InvoicingAndDistributionController(IInvoicingAndDistributionService invoicingAndDistributionService)
        {
            this._invoicingAndDistributionService = invoicingAndDistributionService;
        }

        /// <summary>
        /// Page actions only return views; the data for each arrives through its own pair of
        /// endpoints below.
        /// </summary>
        public ActionResult SupplierDeliveryStatus()
        {
            return View();
        }

        public ActionResult MonthlyBranchTransferSum()
        {
            return View();
        }

        public ActionResult ReceivingSummary()
        {
            return View();
        }

        public ActionResult MonthInvoicingStatements()
        {
            return View();
        }

        public ActionResult InventoryCorrectionsDaily()
        {
            return View();
        }

        /// <summary>
        /// Receiving summary table, sent to GetReceivingSummaryData.
        /// </summary>
        public string GetReceivingSummaryData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._invoicingAndDistributionService.GetReceivingSummaryData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Chart counterpart of GetReceivingSummaryData, built from the chart-shaped query.
        /// </summary>
        public string GetReceivingSummaryForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._invoicingAndDistributionService.GetReceivingSummaryForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Monthly branch transfer sums, table form.
        /// </summary>
        public string GetMonthlyBranchTransferSumData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._invoicingAndDistributionService.GetMonthlyBranchTransferSumData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Chart form of the monthly branch transfer sums, using WebRequestToChartQueryModel.
        /// </summary>
        public string GetMonthlyBranchTransferSumForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._invoicingAndDistributionService.GetMonthlyBranchTransferSumForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Supplier delivery status table, the data behind the SupplierDeliveryStatus page.
        /// </summary>
        public string GetSupplierDeliveryStatusData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._invoicingAndDistributionService.GetSupplierDeliveryStatusData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Chart data for supplier delivery status.
        /// </summary>
        public string GetSupplierDeliveryStatusForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._invoicingAndDistributionService.GetSupplierDeliveryStatusForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Monthly invoicing statements table.
        /// </summary>
        public string GetMonthInvoicingStatementsData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._invoicingAndDistributionService.GetMonthInvoicingStatementsData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Despite the ...ForData name, this is the chart endpoint of the monthly invoicing
        /// statements: it uses WebRequestToChartQueryModel and the service method
        /// GetMonthInvoicingStatementsForData.
        /// </summary>
        public string GetMonthInvoicingStatementsForData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._invoicingAndDistributionService.GetMonthInvoicingStatementsForData(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
        
        /// <summary>
        /// Daily inventory corrections table, behind the InventoryCorrectionsDaily page.
        /// </summary>
        public string GetInventoryCorrectionsDailyData()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._invoicingAndDistributionService.GetInventoryCorrectionsDailyData(WebRequestToQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }

        /// <summary>
        /// Chart data for daily inventory corrections.
        /// </summary>
        public string GetInventoryCorrectionsDailyForChart()
        {
            var queryModel = new WebRequestModel();
            var respModel = this._invoicingAndDistributionService.GetInventoryCorrectionsDailyForChart(WebRequestToChartQueryModel(queryModel));
            var result = Utility.ToJson(respModel);
            return result;
        }
    }
}
