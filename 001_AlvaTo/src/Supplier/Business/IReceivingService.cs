/*
 * Declares a single supplier receiving report query that turns ReportQueryModel criteria into a
 * ReportResponseModel.
 */
using AlvaTo.Models.BaseData;
using AlvaTo.Models;
namespace AlvaTo.Supplier.Business
{
    public interface IReceivingService
    {
        /// <summary>
        /// 供应商商品总数默认降序排行前8
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
    }
}
