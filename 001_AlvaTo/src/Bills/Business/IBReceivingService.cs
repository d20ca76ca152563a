using System.Collections.Generic;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Order;

namespace AlvaTo.Bills.Business
{
    /// <summary>
    /// 收货单
    /// </summary>
    public interface IBReceivingService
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
        SheetMasterModel GetSheetInfo(string sheetNo);

        /// <summary>
        /// 获取单据明细
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        IList<SheetDetailModel> GetDetails(string sheetNo);

        /// <summary>
        /// 新增单据
        /// </summary>
        WebResponseModel AddSheet(SheetMasterModel model);

        /// <summary>
        /// 修改单据
        /// </summary>
        WebResponseModel UpdateSheet(SheetMasterModel model);

        /// <summary>
        /// 审核单据
        /// </summary>
        WebResponseModel AuditSheet(SheetMasterModel model);

        /// <summary>
        /// 删除单据
        /// </summary>
        WebResponseModel DeleteSheet(SheetMasterModel model);

        /// <summary>
        /// 切换机构后获取新的价格
        /// </summary>
        /// <param name="branchNo"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        ReportResponseModel ChangeBranch(string branchNo, string items);

        /// <summary>
        /// 查询订货数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindPurchase(ReportQueryModel request);
    }
}
