/*
 * Declares the supplier sales report contract: one FindData call maps ReportQueryModel criteria to
 * a ReportResponseModel.
 */
using AlvaTo.Models.BaseData;
using AlvaTo.Models;

namespace AlvaTo.Supplier.Business
{
    public interface ISaleService
    {
        /// <summary>
        /// 获取供应商商品主从表数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
    }
}
