/*
 * Declares supplier lookups keyed by supcustNo that return the full SupcustInfoModel, the name
 * alone, or name and type combined in one string.
 */
using System;
using AlvaTo.Models.BaseData;

namespace AlvaTo.Supplier.BaseData
{
    public interface ISupcustInfoService
    {

        SupcustInfoModel GetModelById(string supcustNo);
        String GetSupName(string supcustNo);
        /// <summary>
        /// 获取供应商名称和类型
        /// </summary>
        /// <param name="supcustNo"></param>
        /// <returns></returns>
        String GetSupNameType(string supcustNo);
    }
}
