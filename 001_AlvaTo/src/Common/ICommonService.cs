using AlvaTo.Models.Order;

namespace AlvaTo.Common
{
    /// <summary>
    /// 单据公共服务：单号生成与审核校验
    /// </summary>
    public interface ICommonService
    {
        /// <summary>
        /// 生成单据号
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="branchNo">门店编号</param>
        /// <returns></returns>
        string CreateSheetNo(string sheetType, string branchNo);

        /// <summary>
        /// 单据审核前校验
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="sheetNo">单据号</param>
        /// <returns></returns>
        SheetApproveCheckModel SheetCheck(string sheetType, string sheetNo);

        /// <summary>
        /// 单据退回
        /// </summary>
        /// <param name="sheet_no">单据号</param>
        /// <returns></returns>
        SheetApproveCheckModel BackSheet(string sheet_no);
    }
}
