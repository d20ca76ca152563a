using System;
using System.Collections.Generic;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Models.Order;

namespace AlvaTo.Franchisee.Business
{
    /// <summary>
    /// Franchisee settlement statements. The NG and MO lookups return a different master model than
    /// GetSheetInfo, even though each takes only a sheet number.
    /// </summary>
    public interface IFStatementService
    {
        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
        /// <summary>
        /// 获取首页详细数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindIndexData(ReportQueryModel request);
        /// <summary>
        /// 获取单据信息(主表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        StatementModel GetSheetInfo(String sheetNo);
        /// <summary>
        /// 获取明细数据(从表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        IList<StatementDetailModel> GetDetails(String sheetNo);
        /// <summary>
        /// 获取供应商结算单信息(主表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        ChargeMasterModel GetNGSheetAndDetails(String sheetNo);
        /// <summary>
        /// 获取会员结算单信息(主表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        SheetMasterModel GetMOSheetAndDetails(String sheetNo);
        /// <summary>
        /// 保存备注-催款
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        WebResponseModel SaveComments(WebRequestModel request);
    }
}
