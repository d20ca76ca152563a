/*
 * Declares the branch sales report contract. For each report, one method takes a ReportQueryModel
 * and returns table rows in a ReportResponseModel. A companion method takes a ChartQueryModel and
 * returns a ChartResponseModel for the matching chart. The ten reports cover historical years,
 * annual business overall, by display class and by branch, monthly and weekly sales, item
 * promotions, monthly promotions, and the current month's categories. The contract implies no call
 * order and no state shared between the pairs.
 */
using AlvaTo.Models.BaseData;

namespace AlvaTo.ReportManage.Report
{
    /// <summary>
    /// Each report name appears twice, once with a Data suffix and once with a ForChart suffix, so
    /// a caller holding the table call can find the chart call. The table half and the chart half
    /// take different query model types, ReportQueryModel and ChartQueryModel.
    /// </summary>
    public interface IBranchQueryService
    {
        #region 历史年度销售
        //历史年度销售报表（表一 历史年度销售 ）
        ReportResponseModel GetHistoryYearData(ReportQueryModel request);

        //图表查询
        ChartResponseModel GetHistoryYearForChart(ChartQueryModel request);
        #endregion

        #region 年度经营表
        //年度经营表（表二 年度经营）
        ReportResponseModel GetAnnualBusinessData(ReportQueryModel request);

        //图表查询
        ChartResponseModel GetAnnualBusinessForChart(ChartQueryModel request);
        #endregion
         
        #region 年度经营(按出样分类)表
        //年度经营(按出样分类)表（表三 年度销售品类 ）
        ReportResponseModel GetAnnualClsData(ReportQueryModel request);

        //图表查询
        ChartResponseModel GetAnnualClsForChart(ChartQueryModel request);
        #endregion

        #region 年度经营(按门店)表
        //年度经营(按门店)表
        ReportResponseModel GetYearBusinessData(ReportQueryModel request);

        //图表查询
        ChartResponseModel GetYearBusinessForChart(ChartQueryModel request);
        #endregion
         
        #region 月销售
                                            
        //月销售表  日月销售
        ReportResponseModel GetSaleMonthData(ReportQueryModel request);

        //图表查询
        ChartResponseModel GetSaleMonthForChart(ChartQueryModel request);

        #endregion

        #region 商品促销
        //商品促销
        ReportResponseModel GetItemPromotionData(ReportQueryModel request);

        //图表查询
        ChartResponseModel GetItemPromotionForChart(ChartQueryModel request);

        #endregion

        #region 本月销售品类
        //本月销售品类
        ReportResponseModel GetMonthBusinessData(ReportQueryModel request);
         
        //图表查询
        ChartResponseModel GetMonthBusinessForChart(ChartQueryModel request);
        #endregion

        #region 本月销售品类(按出样分类)
        //本月销售品类(按出样分类)
        ReportResponseModel GetMonthClsData(ReportQueryModel request);

        //图表查询
        ChartResponseModel GetMonthClsForChart(ChartQueryModel request);
        #endregion

        #region 周销售
        //周销售
        ReportResponseModel GetSaleWeekData(ReportQueryModel request);

        //周销售图表查询
        ChartResponseModel GetSaleWeekForChart(ChartQueryModel request);
        #endregion

        #region 月销售促销
        //月销售促销（日月销售）
        ReportResponseModel GetMonthPromotionData(ReportQueryModel request);

        //月销售促销图表查询
        ChartResponseModel GetMonthPromotionForChart(ChartQueryModel request);
        #endregion
    }
}
