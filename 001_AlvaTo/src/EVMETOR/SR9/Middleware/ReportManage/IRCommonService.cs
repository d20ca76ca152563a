using System.Collections.Generic;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;

namespace EVMETOR.SR9.Middleware.ReportManage
{
    /// <summary>
    /// 报表系统公共资料
    /// </summary>
    public interface IRCommonService
    {
        /// <summary>
        /// 通用资料(单据、门店、操作员、供应商、类别等)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        IList<CommonDataModel> GetCommonData(WebRequestModel request);

        /// <summary>
        /// 全部门店
        /// </summary>
        /// <returns></returns>
        IList<CommonDataModel> GetBranchAll();

        /// <summary>
        /// 首页汇总数据
        /// </summary>
        /// <param name="branch"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        WebResponseModel GetIndexTotal(string branch, string type);

        /// <summary>
        /// 首页图表
        /// </summary>
        /// <param name="branch"></param>
        /// <returns></returns>
        ChartResponseModel GetIndexChart(string branch);
    }
}
