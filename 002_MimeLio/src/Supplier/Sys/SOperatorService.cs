/*
 * Looks up supplier operators, their menus, and report session users. GetOperatorById reads a
 * supplier row flagged 'S' from t_bd_supcust_info, using supcust_no as both OperId and SupplierId
 * and sale_way as OperType. GetCSOperatorById instead loads an Operator entity through the
 * repository and maps it with AutoMapper. GetOperatorMenus keeps the class "S" web menus whose
 * Other1 contains the sale way. GetOperIdByWebRepflag reads the operator for a report flag and
 * deletes that mapping in the same batch.
 */
using EVMETOR.Core;
using EVMETOR.Core.Caching;
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AlvaTo;
using AlvaTo.Common;
using AlvaTo.Models;
using AlvaTo.Entities.Sys;
using AlvaTo.Models.Sys;
using AlvaTo.Utils;
using AlvaTo.Supplier.Sys;

namespace MimeLio.Supplier.Sys
{
    public class SOperatorService : ServiceBase, ISOperatorService
    {
        /// <summary>
        /// 用户模型缓存KEY
        /// </summary>
        public const string USER_MODEL_CACHE_KEY = "user_model_{0}";

        /// <summary>
        /// 用户权限缓存
        /// </summary>
        public const string USER_PERMISSION_CACHE_FORMAT = "user_permission_{0}";

        /// <summary>
        /// 操作员仓储类
        /// </summary>
        private IRepository<AlvaTo.Entities.Sys.Operator> _operatorRepository;

        /// <summary>
        /// 系统参数服务
        /// </summary>
        private ISysParameterService _parameterService;

        /// <summary>
        /// 缓存管理
        /// </summary>
        private ICacheManager _cacheManager;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="operatorRepository"></param>
        public SOperatorService(IRepository<AlvaTo.Entities.Sys.Operator> operatorRepository, ISysParameterService parameterService, ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
            _parameterService = parameterService;
            _operatorRepository = operatorRepository;
        }



        /// <summary>
        /// 通过用户名获取操作员对象
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        public OperatorModel GetOperatorById(string operId)
        {
            // A null or empty id returns null without querying.
            if (String.IsNullOrEmpty(operId))
            {
                return null;
            }
            string key = string.Format(USER_MODEL_CACHE_KEY, operId);
            // Password is returned as a literal empty string, so this model never carries a stored
            // password.
            var sql = @"SELECT RTRIM(LTRIM(a.supcust_no)) AS OperId,RTRIM(LTRIM(a.supcust_no)) AS SupplierId,RTRIM(LTRIM(a.sup_name)) AS OperName,'' as [Password]
                            ,RTRIM(LTRIM(a.sale_way)) AS OperType FROM t_bd_supcust_info AS a
                            WHERE a.supcust_flag = 'S' AND  a.supcust_no = @OperId ";
            IList<OperatorModel> enList = _operatorRepository.DatabaseHelper.ExecuteQueryAsList<OperatorModel>(sql, CommandType.Text, new SqlParameter("@OperId", operId) { SqlDbType = SqlDbType.VarChar, Size = 8 });
            if (enList != null && enList.Count > 0)
            {
                var entity = enList.FirstOrDefault();

                // A blank supplier name is replaced by the id, so OperName is never blank for a
                // found row.
                entity.OperName = string.IsNullOrWhiteSpace(entity.OperName) ? entity.OperId : entity.OperName;
                return entity;
            }
            return null;
        }

        /// <summary>
        /// 通过用户名获取操作员对象
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        public OperatorModel GetCSOperatorById(string operId)
        {
            if (String.IsNullOrEmpty(operId))
            {
                return null;
            }
            string key = string.Format(USER_MODEL_CACHE_KEY, operId);
            // GetById gets a new Operator that carries only OperId, as the key to look up.
            var entity = _operatorRepository.GetById(new Operator() { OperId = operId });
            if (entity != null)
            {
                var model = AutoMapper.Mapper.Map<OperatorModel>(entity);
                return model;
            }
            return null;
        }

        /// <summary>
        /// 通过业务类型获取操作员菜单
        /// </summary>
        /// <param name="saleWay"></param>
        /// <returns></returns>
        public IList<RoleMenuModel> GetOperatorMenus(string saleWay)
        {
            var Current = EVMETORContext.Current;
            var menuService = Current.Container.Get<IWebMenuService>();
            // Contains is a substring test, so Other1 "ABC" matches sale way "B"; a null saleWay
            // throws ArgumentNullException.
            var entityList = menuService.GetListByClass("S").Where(t => t.Other1.Contains(saleWay)).Select(r => new RoleMenuModel
            {
                Id = r.MenuId,
                Name = r.MenuName,
                RoleType = r.Other1,
                Url = r.MenuUrl,
                ParentId = r.ParentId,
                IconCls = r.MenuIcon,
                Type = r.MenuType,
                Order = r.SortNo,
                IsShowPage = r.IsShowPage
            }).ToList();
            return entityList;
        }

        /// <summary>
        /// 根据GUID获取报表会话用户
        /// </summary>
        /// <param name="web_repflag"></param>
        /// <returns></returns>
        public string GetOperIdByWebRepflag(string web_repflag, int reportId)
        {
            // The select runs before the delete in one batch, so a flag/report pair yields its
            // oper_id once and a later call finds nothing.
            var sql = @"select TOP 1 oper_id from t_sys_oper_web WHERE web_repflag = @web_repflag and Report_flowid = @reportId
                            ;DELETE FROM t_sys_oper_web WHERE web_repflag = @web_repflag and Report_flowid = @reportId ";
            object objValue = _operatorRepository.DatabaseHelper.ExecuteQueryAsSingle(sql, CommandType.Text
                , new SqlParameter("@web_repflag", web_repflag) { SqlDbType = SqlDbType.VarChar, Size = 20 }
                , new SqlParameter("@reportId", reportId) { SqlDbType = SqlDbType.Decimal, Size = 14 });
            if (objValue != null)
            {
                return objValue.ToString();
            }
            // An empty string means no session row matched.
            return string.Empty;
        }
    }
}
