using System.Collections.Generic;
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models.Sys;

namespace AlvaTo.Supplier.Sys
{
    /// <summary>
    /// Operator lookups come in two variants, GetOperatorById and GetCSOperatorById, which take the
    /// same ID and return the same model type. GetOperIdByWebRepflag resolves an operator ID from a
    /// web_repflag value together with a report ID.
    /// </summary>
    public interface ISOperatorService
    {
        /// <summary>
        /// 根据提供的操作员编号获得指定的操作员信息
        /// </summary>
        /// <param name="operId">操作员编号</param>
        /// <returns></returns>
        OperatorModel GetOperatorById(string operId);

        /// <summary>
        /// 根据提供的操作员编号获得指定的操作员信息
        /// </summary>
        /// <param name="operId">操作员编号</param>
        /// <returns></returns>
        OperatorModel GetCSOperatorById(string operId);



        /// <summary>
        /// 根据提供的OPERID获得往来系统树
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        IList<RoleMenuModel> GetOperatorMenus(string operId);



        /// <summary>
        /// 根据提供的WEBREPFLAG获得操作员
        /// </summary>
        /// <param name="web_repflag"></param>
        /// <param name="reportId"></param>
        /// <returns></returns>
        string GetOperIdByWebRepflag(string web_repflag,int reportId);
    }
}
