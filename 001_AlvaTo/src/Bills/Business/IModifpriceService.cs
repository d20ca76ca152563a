using System.Collections.Generic;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;

namespace AlvaTo.Bills.Business
{
    /// <summary>
    /// 调价单
    /// </summary>
    public interface IModifpriceService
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
        PriceFlowModel GetSheetInfo(string sheetNo);

        /// <summary>
        /// 获取单据明细
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        IList<PriceFlowDetailModel> GetDetails(string sheetNo);

        /// <summary>
        /// 新增单据
        /// </summary>
        WebResponseModel AddSheet(PriceFlowModel model);

        /// <summary>
        /// 修改单据
        /// </summary>
        WebResponseModel UpdateSheet(PriceFlowModel model);

        /// <summary>
        /// 审核单据
        /// </summary>
        WebResponseModel AuditSheet(PriceFlowModel model);

        /// <summary>
        /// 删除单据
        /// </summary>
        WebResponseModel DeleteSheet(PriceFlowModel model);
    }
}
