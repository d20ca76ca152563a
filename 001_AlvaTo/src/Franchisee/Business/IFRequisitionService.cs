using System;
using System.Collections.Generic;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Order;

namespace AlvaTo.Franchisee.Business
{
    /// <summary>
    /// Franchisee stock request sheets: a master record keyed by sheet number, plus detail rows
    /// that are read separately through GetDetails.
    /// </summary>
    public interface IFRequisitionService
    {
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
        /// <summary>
        /// 首页列表数据
        /// </summary>
        /// <returns></returns>
        ReportResponseModel GetIndexTopData();
        /// <summary>
        /// 获取单据信息(主表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        SheetMasterModel GetSheetInfo(String sheetNo);
        /// <summary>
        /// 获取明细数据(从表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        IList<SheetDetailModel> GetDetails(String sheetNo);
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel AddSheet(SheetMasterModel model);
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel UpdateSheet(SheetMasterModel model);
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel DeleteSheet(SheetMasterModel model);
        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel AuditSheet(SheetMasterModel model);
        /// <summary>
        /// 切换门店
        /// </summary>
        /// <param name="branchNo"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        ReportResponseModel ChangeBranch(String branchNo, String items);
    }
}
