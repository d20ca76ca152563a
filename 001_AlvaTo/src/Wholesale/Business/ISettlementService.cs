using System.Collections.Generic;
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models.Supplier;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;

namespace AlvaTo.Wholesale.Business
{
    /// <summary>
    /// Wholesale settlement contract. It reuses the supplier StatementModel and
    /// StatementDetailModel types. GetIndexTopData takes no count argument, unlike the supplier
    /// TopList.
    /// </summary>
    public interface ISettlementService
    {
        /// <summary>
        /// 根据条件查询数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);

        /// <summary>
        /// 获得前5单
        /// </summary>
        /// <returns></returns>
        ReportResponseModel GetIndexTopData();

        /// <summary>
        /// 根据单号获得对账单数据
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        StatementModel GetSheetInfo(string sheetNo);


        /// <summary>
        /// 根据单号获得详细的数据
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        IList<StatementDetailModel> GetDetails(string sheetNo);


        /// <summary>
        /// 保存评论
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        WebResponseModel SaveComments(WebRequestModel request);
    }
}
