using AlvaTo.Models.BaseData;

namespace AlvaTo.ReportManage.Report
{
    /// <summary>
    /// Overall sales reports. Each table method has a matching chart method that takes a
    /// ChartQueryModel.
    /// </summary>
    public interface IComprehensiveService
    {
        #region 每日销售状况
        /// <summary>
        ///每日销售状况表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetDailySalesData(ReportQueryModel request);

        /// <summary>
        /// 图表查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ChartResponseModel GetDailySalesDataChart(ChartQueryModel request);
        #endregion

        #region 单客价格段分析表
        /// <summary>
        ///单客价格段分析表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetSingleCustomerPriceAnalysisData(ReportQueryModel request);

        /// <summary>
        /// 图表查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ChartResponseModel GetSingleCustomerPriceAnalysisDataChart(ChartQueryModel request);
        #endregion

        #region 促销商品明细表
        /// <summary>
        ///促销商品明细表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetPromotionGoodsAnalysisData(ReportQueryModel request);

        /// <summary>
        /// 图表查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ChartResponseModel GetPromotionGoodsAnalysisDataChart(ChartQueryModel request);
        #endregion

        #region 每月销售状况
        /// <summary>
        ///每月销售状况表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetSalesMonthlyData(ReportQueryModel request);

        /// <summary>
        /// 图表查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ChartResponseModel GetSalesMonthlyForChart(ChartQueryModel request);
        #endregion
    }
}
