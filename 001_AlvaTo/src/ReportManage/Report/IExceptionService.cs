/*
 * Declares two exception reports, goods with no sales and goods with negative margin, each as a
 * table query plus a matching chart query.
 */
using AlvaTo.Models.BaseData;

namespace AlvaTo.ReportManage.Report
{
    public interface IExceptionService
    {
        #region 无销售商品
        /// <summary>
        /// 无销售商品
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetNoSaleGoodsData(ReportQueryModel request);

        ChartResponseModel GetNoSaleGoodsForChart(ChartQueryModel request);
        #endregion

        #region 负毛利商品
        /// <summary>
        /// The negative-margin report follows the same table-and-chart pairing as the no-sale
        /// report.
        /// </summary>
        ReportResponseModel GetNegativeMarginData(ReportQueryModel request);

        ChartResponseModel GetNegativeMarginForChart(ChartQueryModel request);
        #endregion
    }
}
