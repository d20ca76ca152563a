/*
 * Declares product lookups for wholesale pages: a filtered product report and the product class
 * list used for a tree.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;


namespace AlvaTo.Wholesale
{
    /// <summary>
    /// Product search takes a web request model rather than a report query model.
    /// </summary>
    public interface IWCommonService
    {
        /// <summary>
        /// 根据条件查询商品信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ReportResponseModel GetProductData(WebRequestModel request);

        /// <summary>
        /// 获取商品类型列表树
        /// </summary>
        /// <returns></returns>
        IList<ItemClsModel> GetProductClsTreeData(); //该方法用来显示所有的商品类型
    }
}
