using System.Collections.Generic;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Order;

namespace AlvaTo.Bills.Business
{
    /// <summary>
    /// 盘点单
    /// </summary>
    public interface ICheckingService
    {
        /// <summary>
        /// 查询单据列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);

        /// <summary>
        /// 获取单据主表
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        CheckMasterModel GetSheetInfo(string sheetNo);

        /// <summary>
        /// 获取单据明细
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        IList<CheckDetailModel> GetDetails(string sheetNo);

        /// <summary>
        /// 新增单据
        /// </summary>
        WebResponseModel AddSheet(CheckMasterModel model);

        /// <summary>
        /// 修改单据
        /// </summary>
        WebResponseModel UpdateSheet(CheckMasterModel model);

        /// <summary>
        /// 审核单据
        /// </summary>
        WebResponseModel AuditSheet(CheckMasterModel model);

        /// <summary>
        /// 删除单据
        /// </summary>
        WebResponseModel DeleteSheet(CheckMasterModel model);

        /// <summary>
        /// 盘点确认查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindCheck(ReportQueryModel request);
    }
}
