using AlvaTo.Models.BaseData;

namespace AlvaTo.ReportManage.Report
{
    /// <summary>
    /// Each report comes as a paged table and a trend chart query, for branch, display class and
    /// department.
    /// </summary>
    public interface IAchievingSalesRateService
    {

        #region 门店完成销售率
        /// <summary>
        /// 获取门店完成销售率报表数据
        /// </summary>
        /// <returns></returns>
        ReportResponseModel GetReportByBranch(ReportQueryModel request);
        /// <summary>
        /// 门店完成销售率趋势图
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ChartResponseModel GetDataByBranchForChart(ChartQueryModel request);
        #endregion

        #region 出样分类完成销售率
        /// <summary>
        /// 获取出样分类完成销售率报表数据
        /// </summary>
        /// <returns></returns>
        ReportResponseModel GetReportByClass(ReportQueryModel request);
        /// <summary>
        /// 出样分类完成销售率趋势图
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ChartResponseModel GetDataByClassForChart(ChartQueryModel request);
        #endregion

        #region 部门完成销售率
        /// <summary>
        /// 部门完成销售率分析
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetReportByDept(ReportQueryModel request);
        /// <summary>
        /// 部门完成销售率分析趋势图
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ChartResponseModel GetDataByDeptForChart(ChartQueryModel request);
        #endregion

    }
}
