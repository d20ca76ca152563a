using System.Collections.Generic;
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models.Sys;
using AlvaTo.Models;

namespace AlvaTo.Supplier.Sys
{
    /// <summary>
    /// Custom grid columns are stored per report name and operator ID. Saving also takes a grid ID,
    /// but reading and clearing do not. This means every grid under one report shares the same
    /// clear call.
    /// </summary>
    public interface ISColumnSettingService
    {
        /// <summary>
        /// 返回表格自定义列信息
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="operID"></param>
        /// <returns></returns>
        IList<SheetDetailInfoModel> GetColSettingList(string reportName, string operID);


        /// <summary>
        /// 保存表格自定义列
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="gridID"></param>
        /// <param name="operID"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        WebResponseModel SaveColSetting(string reportName, string gridID, string operID, List<SheetDetailInfoModel> list);

        /// <summary>
        /// 清除表格自定义列信息
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="operID"></param>
        /// <returns></returns>
        WebResponseModel ClearColSetting(string reportName, string operID);
    }
}
