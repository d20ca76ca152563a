using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Models;

namespace AlvaTo.Supplier.Merchant
{
    /// <summary>
    /// Notices are only read and confirmed here, never created. ReadNote marks a notice as read by
    /// its sheet number and returns nothing, so callers cannot tell whether it succeeded.
    /// </summary>
    public interface IIntroduceService
    {
        /// <summary>
        /// 通知书查询列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);

        /// <summary>
        /// 按通知书编号(SheetNo)查询单据信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        ReleaseModel GetSheetInfo(string sheetNo);

        /// <summary>
        /// 供应商企业确认通知书
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel SubmitSheet(ReleaseModel model);

        /// <summary>
        /// 按通知书编号(SheetNo)更新状态为已阅
        /// </summary>
        /// <param name="sheetNo"></param>
        void ReadNote(string sheetNo);
    }
}
