using System;
using System.Collections.Generic;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Models;

namespace AlvaTo.Supplier.Business
{
    /// <summary>
    /// Purchase price change sheets: add, update, then submit.
    /// </summary>
    public interface IPurcPriceService
    {
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
        /// <summary>
        /// 获取单据信息(主表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        PriceFlowModel GetSheetInfo(String sheetNo);
        /// <summary>
        /// 获取明细数据(从表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        IList<PriceFlowDetailModel> GetDetails(String sheetNo);
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel AddSheet(PriceFlowModel model);
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel UpdateSheet(PriceFlowModel model);
        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel SubmitSheet(PriceFlowModel model);
    }
}
