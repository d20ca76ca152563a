/*
 * Declares the same single lookup as IFOperatorService: an operator model for a given operator id.
 */
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models.Sys;

namespace AlvaTo.Wholesale.Sys
{
    public interface IWOperatorService
    {
         /// <summary>
        /// 根据提供的操作员编号获得指定的操作员信息
        /// </summary>
        /// <param name="operId">操作员编号</param>
        /// <returns></returns>
        OperatorModel GetOperatorById(string operId);
    }
}
