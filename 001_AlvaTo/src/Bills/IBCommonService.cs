using AlvaTo.Models;
using AlvaTo.Models.BaseData;

namespace AlvaTo.Bills
{
    /// <summary>
    /// 门店单据公共资料(商品、门店、供应商等选择数据)
    /// </summary>
    public interface IBCommonService
    {
        /// <summary>
        /// 商品资料
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetProductData(WebRequestModel request);

        /// <summary>
        /// 通用资料
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetCommonData(WebRequestModel request);
    }
}
