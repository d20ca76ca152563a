using AlvaTo.Models.BaseData;
using AlvaTo.Models;

namespace AlvaTo.Supplier.Business
{
    /// <summary>
    /// Supplier product lists, through either a report query or a web request.
    /// </summary>
    public interface IProductService
    {
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel FindData(ReportQueryModel request);
        /// <summary>
        /// 获取列表分页
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetProductData(WebRequestModel request);
    }
}
