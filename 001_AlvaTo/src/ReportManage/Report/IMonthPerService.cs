using AlvaTo.Models.BaseData;

namespace AlvaTo.ReportManage.Report
{
    /// <summary>
    /// Monthly target completion, reported by branch, branch type and section. Each has a table and
    /// a trend chart.
    /// </summary>
    public interface IMonthPerService
    {

        #region 门店月度指标完成统计
        /// <summary>
        /// 获取门店月度指标完成统计报表数据
        /// </summary>
        /// <returns></returns>
        ReportResponseModel GetReportByBranch(ReportQueryModel request);
        /// <summary>
        /// 门店月度指标完成统计趋势图
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ChartResponseModel GetDataByBranchForChart(ChartQueryModel request);
        #endregion

        #region 门店类型完成统计
        /// <summary>
        /// 获取门店类型完成统计报表数据
        /// </summary>
        /// <returns></returns>
        ReportResponseModel GetReportByType(ReportQueryModel request);
        /// <summary>
        /// 门店类型完成统计趋势图
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ChartResponseModel GetDataByTypeForChart(ChartQueryModel request);
        #endregion

        #region 部门月度指标完成统计
        /// <summary>
        /// 获取部门月度指标完成统计报表数据
        /// </summary>
        /// <returns></returns>
        ReportResponseModel GetReportBySection(ReportQueryModel request);
        /// <summary>
        /// 部门月度指标完成统计趋势图
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ChartResponseModel GetDataBySectionForChart(ChartQueryModel request);
        #endregion

    }
}
