/*
 * Declares the inventory and distribution report contract: supplier delivery status, receiving and
 * returns, monthly branch transfer totals, the monthly purchase-sale-stock statement, and daily
 * stock adjustments. Each report has a table method on ReportQueryModel and a chart method on
 * ChartQueryModel.
 */
using AlvaTo.Models.BaseData;

namespace AlvaTo.ReportManage.Report
{
    public interface IInvoicingAndDistributionService
    {
        #region 供应商配货情况hzb.供应商配货情况表(配货情况)
        /// <summary>
        /// 供应商配货情况表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetSupplierDeliveryStatusData(ReportQueryModel request);

        /// <summary>
        /// This is the chart half of the supplier delivery status report and takes chart-specific
        /// query criteria.
        /// </summary>
        ChartResponseModel GetSupplierDeliveryStatusForChart(ChartQueryModel request);
        #endregion

        #region 收退货情况hzb.天收退货情况表(收退货表)
        /// <summary>
        /// 获取收退货情况表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetReceivingSummaryData(ReportQueryModel request);

        ChartResponseModel GetReceivingSummaryForChart(ChartQueryModel request);
        #endregion

        #region 门店调拨汇总表hzb.门店调拨汇总表(调拨情况)
        /// <summary>
        /// 获取门店调拨汇总表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetMonthlyBranchTransferSumData(ReportQueryModel request);

        ChartResponseModel GetMonthlyBranchTransferSumForChart(ChartQueryModel request);
        #endregion

        #region 月进销存报表hzb.月进销存报表(门店月进销存)
        /// <summary>
        /// 获取月进销存报表数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetMonthInvoicingStatementsData(ReportQueryModel request);

        /// <summary>
        /// Despite its ForData suffix, this takes a ChartQueryModel and returns a
        /// ChartResponseModel. That makes it the chart half of the monthly statement pair, not a
        /// second table query.
        /// </summary>
        ChartResponseModel GetMonthInvoicingStatementsForData(ChartQueryModel request);
        #endregion

        #region 库存日调整统计表hzb.库存日调整统计表(日调整统计)
        /// <summary>
        /// 获取日库存调整统计报表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetInventoryCorrectionsDailyData(ReportQueryModel request);

        /// <summary>
        /// This is the chart half of the daily stock adjustment report.
        /// </summary>
        ChartResponseModel GetInventoryCorrectionsDailyForChart(ChartQueryModel request);
        #endregion
    }
}
