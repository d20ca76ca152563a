using EVMETOR.Core;
using EVMETOR.Core.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Supplier.Sys;
using AlvaTo.Models;

namespace AlvaTo.Supplier.Merchant
{
    /// <summary>
    /// Cross-selling sheets involve two sides. The supplier adds, updates, submits or deletes a
    /// sheet. The merchant confirms it through ConfirmSheet, which takes the sheet number
    /// separately from the model. Declaration queries and confirmation queries are separate calls.
    /// GetDetails returns CutRevertModel lines rather than CutgoodsModel.
    /// </summary>
    public interface ICutgoodsService
    {
        /// <summary>
        /// 窜货申报查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);

        /// <summary>
        /// 窜货确认查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindConfirmData(ReportQueryModel request);


        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        CutgoodsModel GetSheetInfo(string sheetNo);


        /// <summary>
        /// 新建窜货单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel AddSheet(CutgoodsModel model);

        /// <summary>
        /// 获取窜货单详情
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        IList<CutRevertModel> GetDetails(string sheetNo);

        /// <summary>
        /// 获取单据信息及详情
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        CutgoodsModel GetSheetAndDetails(string sheetNo);

        /// <summary>
        /// 更新窜货单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel UpdateSheet(CutgoodsModel model);

        /// <summary>
        /// 供应商提交窜货单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel SubmitSheet(CutgoodsModel model);

        /// <summary>
        /// 商户确认窜货
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel ConfirmSheet(string sheetNo, CutgoodsModel model);

        /// <summary>
        /// 删除窜货单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel DeleteSheet(CutgoodsModel model);
    }
}
