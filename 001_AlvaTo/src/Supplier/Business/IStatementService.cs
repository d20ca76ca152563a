using System.Collections.Generic;
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models.Supplier;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;

namespace AlvaTo.Supplier.Business
{
    /// <summary>
    /// Statement contract for suppliers. Each settlement kind has its own lookup that returns a
    /// different master model: FG and PB return ChargeMasterModel, KB returns KBMasterModel, PI and
    /// RO return PIROMasterModel, and CP, DX, KL, LY and ZL return AllMasterModel. Callers must
    /// choose the method matching the kind of the sheet number they hold. GetSheetInfo and
    /// GetDetails return the header and lines separately, while GetSheetAndDetails returns both in
    /// one StatementModel. TopList takes the count of top sheets to return.
    /// </summary>
    public interface IStatementService
    {
        /// <summary>
        /// 根据条件查询数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);

        /// <summary>
        /// 根据报表类型给予获得排名前几单
        /// </summary>
        /// <returns></returns>
        ReportResponseModel TopList(int top);

        /// <summary>
        /// 根据单号查询对账单单据信息
        /// </summary>
        /// <param name="sheetNo">单据编号</param>
        /// <returns></returns>
        StatementModel GetSheetInfo(string sheetNo);

        /// <summary>
        /// 根据单号查询对账单单据明细
        /// </summary>
        /// <param name="sheetNo">单据编号</param>
        /// <returns></returns>
        IList<StatementDetailModel> GetDetails(string sheetNo);

        /// <summary>
        /// 根据单号查询对账单结算单
        /// </summary>
        /// <param name="sheetNo">单号</param>
        /// <returns></returns>
        StatementModel GetSheetAndDetails(string sheetNo);

        /// <summary>
        /// 保存评论
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        WebResponseModel SaveComments(WebRequestModel request);

        /// <summary>
        /// 根据单号查询联营进货结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        ChargeMasterModel GetFGSheetAndDetails(string sheetNo);
        /// <summary>
        /// 根据单号查询分摊费用结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        ChargeMasterModel GetPBSheetAndDetails(string sheetNo);
        /// <summary>
        /// 根据单号查询扣补款结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        KBMasterModel GetKBSheetAndDetails(string sheetNo);
        /// <summary>
        /// 根据单号查询自营进退货结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        PIROMasterModel GetPIMasterAndDetails(string sheetNo);

        /// <summary>
        /// 根据单号查询联营进退货结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        PIROMasterModel GetROMasterAndDetails(string sheetNo);
        /// <summary>
        /// 根据单号查询联营厂促结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        AllMasterModel GetCPMasterAndDetails(string sheetNo);

        /// <summary>
        /// 根据单号查询联营调价结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        AllMasterModel GetDXMasterAndDetails(string sheetNo);

        /// <summary>
        /// 根据单号查询联营扣量结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        AllMasterModel GetKLMasterAndDetails(string sheetNo);


        /// <summary>
        /// 根据单号查询联营拦佣结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        AllMasterModel GetLYMasterAndDetails(string sheetNo);


        /// <summary>
        /// 根据单号查询联营返利结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        AllMasterModel GetZLMasterAndDetails(string sheetNo);




    }
}
