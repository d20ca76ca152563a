using System;
using System.Collections.Generic;
using AlvaTo.Models.Sys;
using AlvaTo.Models;

namespace AlvaTo.ReportManage.Sys
{
    /// <summary>
    /// Per-operator column layouts, keyed by report name and operator id.
    /// </summary>
    public interface IRColumnSettingService
    {
        /// <summary>
        /// 获取用户更改默认列
        /// </summary>
        /// <param name="reportName">表名称</param>
        /// <param name="operID">操作员</param>
        /// <returns></returns>
         IList<SheetDetailInfoModel> GetColSettingList(String reportName, String operID);
        /// <summary>
         /// 保存列设置
        /// </summary>
        /// <param name="reportName">表名称</param>
        /// <param name="gridID">列表ID</param>
        /// <param name="operID">操作员</param>
        /// <param name="list">列设置</param>
        /// <returns></returns>
         WebResponseModel SaveColSetting(String reportName, String gridID, String operID, List<SheetDetailInfoModel> list);
        /// <summary>
        /// 清除默认设置
        /// </summary>
        /// <param name="reportName">表名称</param>
        /// <param name="operID">操作员</param>
        /// <returns></returns>
         WebResponseModel ClearColSetting(String reportName, String operID);
    }
}
