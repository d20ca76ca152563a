/*
 * Declares a contract for writing one operation log entry from a log model, with a boolean result.
 */
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Models.Sys;

namespace AlvaTo.Supplier.Business
{
    public interface IWeblogService
    {
        /// <summary>
        /// 写入操作日志
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool WriteOptionLog(WeblogModel model);
    }




}
