/*
 * Writes one row per call into t_fm_supcust_weblog, holding the access time, supplier, user,
 * computer name and memo from the model.
 */
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using AlvaTo.Models.Sys;
using AlvaTo.Supplier.Business;

namespace MimeLio.Supplier.Business
{
    public class WeblogService : ServiceBase, IWeblogService
    {
        #region 记录登录日志
        private IDatabaseHelper _helper = InitDbHelper();  //数据库处理对象

        public bool WriteOptionLog(WeblogModel model)
        {
            // The single insert goes through the helper as a command list, and the helper's
            // boolean result is returned unchanged.
            List<SqlCommandModel> sqlList = new List<SqlCommandModel>();
            // Values longer than the declared sizes are cut on send: 8 characters for the ids, 20
            // for the computer name and 255 for the memo.
            sqlList.Add(new SqlCommandModel(@"INSERT INTO dbo.t_fm_supcust_weblog( oper_date ,supcust_no ,userid ,computer_name ,memo)
                                          VALUES (@oper_date ,@supcust_no,@userid ,@computer_name,@memo)",
                new SqlParameter[]{
                                    new SqlParameter("@oper_date",model.AccessDate){ SqlDbType = SqlDbType.DateTime} ,
                                    new SqlParameter("@supcust_no",model.SupcustNo) { SqlDbType = SqlDbType.VarChar,Size = 8},
                                    new SqlParameter("@userid",model.OperId) { SqlDbType = SqlDbType.VarChar,Size = 8} ,
                                    new SqlParameter("@computer_name",model.ComputerInfo) { SqlDbType = SqlDbType.VarChar,Size = 20},
                                    new SqlParameter("@memo",model.Remark) { SqlDbType = SqlDbType.VarChar,Size = 255},
                }));
            return _helper.ExecuteNonQuery(sqlList);
        }

        #endregion
    }
}
