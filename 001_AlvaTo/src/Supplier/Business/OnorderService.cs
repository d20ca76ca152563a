using EVMETOR.Core;
using EVMETOR.Core.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;

namespace AlvaTo.Supplier.Business
{
    /// <summary>
    /// Supplier purchase order contract. The name has no leading I, unlike the other service
    /// interfaces here. Orders go from AddSheet to UpdateSheet to SubmitSheet, and each step passes
    /// the whole OrderModel. Reads are split into header only, lines only, or both together.
    /// </summary>
    public interface OnorderService
    {
        /// <summary>
        /// 根据条件查询数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
       ReportResponseModel FindData(ReportQueryModel request); //Return data that matches the request parameters

        /// <summary>
        /// 根据报表类型给予获得排名前几单
        /// </summary>
        /// <returns></returns>
       ReportResponseModel TopList(int top);

        /// <summary>
        /// 根据单据编号查询订单单据信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
       OrderModel GetSheetInfo(string sheetNo);

        /// <summary>
        /// 根据单据编号查询订单单据明细
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
       IList<OrderDetailModel> GetDetails(string sheetNo); //根据单号获得详细的数据

        /// <summary>
        /// 根据单号查询订单单据及单据明细信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
       OrderModel GetSheetAndDetails(string sheetNo);
      

        /// <summary>
        /// 添加保存订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
       WebResponseModel AddSheet(OrderModel model);

        /// <summary>
        /// 更新订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
       WebResponseModel UpdateSheet(OrderModel model);

        /// <summary>
        /// 提交单据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
       WebResponseModel SubmitSheet(OrderModel model);
    }
}
