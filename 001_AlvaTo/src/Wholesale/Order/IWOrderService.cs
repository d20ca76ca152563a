using System.Collections.Generic;
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models.Order;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;


namespace AlvaTo.Wholesale.Order
{
    /// <summary>
    /// Wholesale order lifecycle. An order is added, then updated, then submitted, then received,
    /// and may be returned for after-sale service. Every step takes the whole WmSheetMasterModel.
    /// There is no combined header and lines read, so callers fetch the header and lines
    /// separately.
    /// </summary>
    public interface IWOrderService
    {
        /// <summary>
        /// 根据条件查询数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request); //该方法用来根据查询参数显示订单信息

        /// <summary>
        /// 获得前5单
        /// </summary>
        /// <returns></returns>
        ReportResponseModel GetIndexTopData(); //该方法用来显示订单首页的前5单统计信息

        /// <summary>
        /// 根据单号查询单据信息
        /// </summary>
        /// <param name="sheetNo">单号</param>
        /// <returns></returns>
        WmSheetMasterModel GetSheetInfo(string sheetNo);


        /// <summary>
        /// 根据单号获得详细的数据
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        IList<WmSheetDetailModel> GetDetails(string sheetNo);


        /// <summary>
        /// 添加保存订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel AddSheet(WmSheetMasterModel model);

        /// <summary>
        /// 更新订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel UpdateSheet(WmSheetMasterModel model);

        /// <summary>
        /// 提交单据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel SubmitSheet(WmSheetMasterModel model);


        /// <summary>
        /// 订单收货
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel ReceivingSheet(WmSheetMasterModel model);


        /// <summary>
        /// 订单售后
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel RefundSheet(WmSheetMasterModel model);

    }
}
