using System;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Models;

namespace AlvaTo.Supplier.Business
{
    /// <summary>
    /// Goods release sheets: add, update, then submit.
    /// </summary>
    public interface IReleaseService
    {
        /// <summary>
        /// 获取商品发放单据列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
        /// <summary>
        /// 获取单据信息(主表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        ReleaseModel GetSheetInfo(String sheetNo);
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel AddSheet(ReleaseModel model);
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel UpdateSheet(ReleaseModel model);
        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel SubmitSheet(ReleaseModel model);
    }
}
