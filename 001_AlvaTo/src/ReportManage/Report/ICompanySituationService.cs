using AlvaTo.Models.BaseData;
using AlvaTo.Models;

namespace AlvaTo.ReportManage.Report
{
    /// <summary>
    /// Home page figures. Most methods take no arguments, so the scope must come from somewhere
    /// other than a parameter.
    /// </summary>
    public interface ICompanySituationService
    {
        /// <summary>
        /// 首页菜单列表
        /// </summary>
        /// <returns></returns>
        WebResponseModel GetSaleInfo();

        /// <summary>
        /// 近一周各门店销售概况
        /// </summary>
        /// <returns></returns>
        ChartResponseModel GetBranchInfoForChart();

        /// <summary>
        /// 首页半年销售基本信息图表
        /// </summary>
        /// <returns></returns>
        WebResponseModel GetHalfyearSaleInfoForChart();

        /// <summary>
        /// 首页分时段销售基本信息图表
        /// </summary>
        /// <returns></returns>
        ChartResponseModel GetTimesaleInfoForChart();

        /// <summary>
        /// 首页会员数量基本信息图表
        /// </summary>
        /// <returns></returns>
        ChartResponseModel GetVipInfoForChart();

        /// <summary>
        /// 入口-分类销售 图表
        /// </summary>
        /// <returns></returns>
        ChartResponseModel GetClsSaleForChart();

        /// <summary>
        /// 入口-分类会员销售 图表
        /// </summary>
        /// <returns></returns>
        ChartResponseModel GetVipSaleForChart();

        /// <summary>
        /// 入口-分类计划销售 图表
        /// </summary>
        /// <returns></returns>
        ChartResponseModel GetPlanSaleForChart();

        /// <summary>
        /// 入口-付款销售 图表
        /// </summary>
        /// <returns></returns>
        ChartResponseModel GetPaySaleForChart();

        /// <summary>
        /// 获取公司销售热销排行菜品
        /// </summary>
        /// <returns></returns>
        WebResponseModel GetHotItem();
    }
}
