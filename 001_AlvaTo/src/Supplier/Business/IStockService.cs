/*
 * Declares a stock reporting contract whose only member turns report query conditions into a
 * report response.
 */
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models.BaseData;

namespace AlvaTo.Supplier.Business
{
    public interface IStockService
    {
        /// <summary>
        /// 根据条件查询数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
    }
}
