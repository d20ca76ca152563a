/*
 * Declares the supplier sales totals contract: a single FindData call from ReportQueryModel
 * criteria to a ReportResponseModel.
 */
using AlvaTo.Models.BaseData;
using AlvaTo.Models;

namespace AlvaTo.Supplier.Business
{
    public interface ISaleSumService
    {
        /// <summary>
        /// 销售统计--不分区
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
    }
}
