/*
 * Looks up operator data through the operator repository. GetOperatorById returns an OperatorModel
 * through the cache manager under a key built from the operator id, loading and mapping the
 * operator with AutoMapper inside a delegate. GetOperatorMenus runs a fixed menu query.
 * GetOperIdByWebRepflag reads an operator id for a flag and report pair and deletes the matching
 * rows in the same batch.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using AlvaTo.Entities.Sys;
using AlvaTo.Models.Sys;
using AlvaTo.ReportManage.Sys;

namespace MimeLio.ReportManage.Sys
{
    public class ROperatorService : ServiceBase, IROperatorService
    {
        /// <summary>
        /// {0} is replaced by the operator id; for example, id "A01" gives the key
        /// "user_model_A01".
        /// </summary>
        public const string USER_MODEL_CACHE_KEY = "user_model_{0}";
        public const string USER_MENU_CACHE_KEY = "user_Menu_{0}";
        IRepository<Operator> _operatorRepository;
        public ROperatorService(IRepository<Operator> operatorRepository)
        {
            _operatorRepository = operatorRepository;
        }
       /// <summary>
       /// 根据操作员ID获取操作员对象
       /// </summary>
       /// <param name="operId"></param>
       /// <returns></returns>
        public OperatorModel GetOperatorById(string operId)
        {
            // A null or empty id returns null without touching the cache or the database.
            if (string.IsNullOrEmpty(operId))
            {
                return null;
            }
            var key = string.Format(USER_MODEL_CACHE_KEY, operId);
            return EVMETORContext.Current.CacheManager.TryGet<OperatorModel>(key, () =>
            {
                // The delegate looks the operator up by OperId and maps it to OperatorModel,
                // returning null when no row is found.
                var model = _operatorRepository.GetById(new Operator {OperId=operId });
                if (model != null)
                {

                    var operModel = AutoMapper.Mapper.Map<OperatorModel>(model);
                   return operModel;
                }
                return null;
            });
        }

        /// <summary>
        /// 获取操作员菜单项
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        public IList<RoleMenuModel> GetOperatorMenus(string operId)
        {
            if (string.IsNullOrEmpty(operId))
            {
                return null;
            }
            // The query returns only the menu with id 'M000', mapped into RoleMenuModel through
            // the column aliases. ISNULL turns a missing URL into an empty string.
            var strSql = @"SELECT menu_id AS Id,menu_name as NAME,menu_type as [Type], ISNULL(menu_url,'') as Url,sort_no as [Order],menu_icon as IconCls,parent_id AS ParentId 
                    FROM t_web_menu WHERE menu_id = 'M000'";
            SqlParameter[] parms ={
                                      new SqlParameter("@operId", operId)
                              {
                                  SqlDbType=SqlDbType.VarChar,
                                  Size=6
                              }
                              };
            var result = _operatorRepository.DatabaseHelper.ExecuteQueryAsList<RoleMenuModel>(strSql, CommandType.Text, parms);
            return result;
        }

        /// <summary>
        /// 根据web_repflag获取操作员ID
        /// </summary>
        /// <param name="web_repflag"></param>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public string GetOperIdByWebRepflag(string web_repflag, int reportId)
        {
            // The batch selects and then deletes every row for the pair, so an id is returned once
            // per pair unless new rows are added. TOP 1 picks one id when several rows match.
            string sql = @"select TOP 1 oper_id from t_sys_oper_web WHERE web_repflag = @web_repflag and Report_flowid = @reportId
                            ;DELETE FROM t_sys_oper_web WHERE web_repflag = @web_repflag and Report_flowid = @reportId ";
            var result = _operatorRepository.DatabaseHelper.ExecuteQueryAsSingle(sql, CommandType.Text
                , new SqlParameter("@web_repflag", web_repflag) { SqlDbType = SqlDbType.VarChar, Size = 20 }
                 , new SqlParameter("@reportId", reportId) { SqlDbType = SqlDbType.Decimal });
            // When no row matches, the result is null, and it is returned as an empty string
            // rather than null.
            if (result != null)
            {
                return result.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
