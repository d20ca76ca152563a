/*
 * Declares lookup of report metadata as a ReportWebModel by URL or by id, a string from
 * GetProNameByUrl for a URL, and saving of modified query conditions.
 */
using System;
using AlvaTo.Models.Report;
using AlvaTo.Models;

namespace AlvaTo.ReportManage.Report
{
    public interface IReportWebService
    {
        /// <summary>
        /// 通过路径获取报表信息
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        ReportWebModel GetModelByUrl(String url);
        ReportWebModel GetModelById(String id);
        String GetProNameByUrl(String url);
        /// <summary>
        /// 修改高级查询和自定义查询
        /// </summary>
        /// <returns></returns>
        WebResponseModel ModifyQueryCondition(ReportWebModel model);
    }
}
