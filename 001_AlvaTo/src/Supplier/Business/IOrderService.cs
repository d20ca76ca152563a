using System;
using System.Collections.Generic;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Models;
namespace AlvaTo.Supplier.Business
{
    /// <summary>
    /// Supplier purchase orders. TopList takes the number of rows to return.
    /// </summary>
    public interface IOrderService
    {
        /// <summary>
        /// 获取采购订单单据列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
        /// <summary>
        /// SC订单排行数据
        /// </summary>
        /// <param name="top"></param>
        /// <returns></returns>
        ReportResponseModel TopList(int top);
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
        /// <summary>
        /// 获取单据主从表信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        OrderModel GetSheetAndDetails(String sheetNo);
        /// <summary>
        /// 增加订单
        /// </summary>
        /// <returns></returns>
        WebResponseModel AddSheet(OrderModel model);
    }
}
