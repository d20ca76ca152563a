using System;
using System.Collections.Generic;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Models;
namespace AlvaTo.Supplier.Business
{
    /// <summary>
    /// Purchase return sheets are read-only here and reuse the order models.
    /// </summary>
    public interface IReturnService
    {
        /// <summary>
        /// 获取采购退货单据列表一查询条件
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
        /// <summary>
        /// 获取单据信息(主表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        OrderModel GetSheetInfo(String sheetNo);
        /// <summary>
        /// 获取明细数据(从表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        IList<OrderDetailModel> GetDetails(String sheetNo);
    }
}
