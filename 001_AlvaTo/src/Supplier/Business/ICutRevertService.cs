using System;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Models;

namespace AlvaTo.Supplier.Business
{
    /// <summary>
    /// Stock markdown notices sent to suppliers.
    /// </summary>
    public interface ICutRevertService
    {
        /// <summary>
        /// Paged list of markdown sheets.
        /// </summary>
        ReportResponseModel FindData(ReportQueryModel request);
        /// <summary>
        /// 获取单据信息(主表)
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        CutgoodsModel GetSheetInfo(String sheetNo);
        /// <summary>
        /// 获取单据主从表信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        CutgoodsModel GetSheetAndDetails(String sheetNo);
        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        WebResponseModel Submit(CutgoodsModel model);

        /// <summary>
        /// 获取库存削价信息
        /// </summary>
        /// <returns></returns>
        ReportResponseModel GetCutInfo();
        /// <summary>
        /// 阅读商品库存削价通知
        /// </summary>
        /// <returns></returns>
        void ReadNote(String sheetNo);
    }
}
