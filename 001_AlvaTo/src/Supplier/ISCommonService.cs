using System;
using System.Collections.Generic;
using AlvaTo.Models.BaseData;
using AlvaTo.Models;

namespace AlvaTo.Supplier
{
    /// <summary>
    /// Shared supplier portal lookups for dropdowns and home page totals.
    /// </summary>
    public interface ISCommonService
    {
        /// <summary>
        /// 获取公共数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        IList<CommonDataModel> GetCommonData(WebRequestModel request);
        /// <summary>
        /// 取门店下拉列表
        /// </summary>
        /// <returns></returns>
        IList<CommonDataModel> GetBranchAll();
        /// <summary>
        /// 首页汇总统计
        /// </summary>
        /// <returns></returns>
        WebResponseModel GetIndexTotal(String branch,String type);
        /// <summary>
        /// 首页图表
        /// </summary>
        /// <returns></returns>
        ChartResponseModel GetIndexChart(String branch);
        /// <summary>
        /// Returns the account mode as a raw string.
        /// </summary>
        String GetAccountMode();
        /// <summary>
        /// Returns the display sale amount setting as a raw string.
        /// </summary>
        String Getdisplaysaleamt();
        /// <summary>
        /// 获取商品类型
        /// </summary>
        /// <returns></returns>
        IList<CommonDataModel> GetProductTypeAll();
    }
}
