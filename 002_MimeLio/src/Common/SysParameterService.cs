/*
 * Reads and writes settings in the t_sys_system key/value table, where sys_var_id names a setting
 * and sys_var_value holds it. All access goes through the parameter repository's database helper.
 * The read methods do not throw to the caller. They return a default when the row is missing, when
 * its value is blank, or when the query fails, and failures are logged. The custom site name and
 * logo settings are the exception to plain reads: GetMySysConfig keeps them in the cache under
 * MY_SYS_CONFIG_CACHE, and UpdateLogo removes that entry after its transaction commits, so the
 * next read loads the saved values again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AlvaTo;
using AlvaTo.Entities;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using EVMETOR.Core.Data;
using AlvaTo.Common;
using AlvaTo.Models.Sys;
using AlvaTo.Entities.Sys;
using EVMETOR.Core;
using EVMETOR.Core.Caching;
using AlvaTo.Supplier;

namespace MimeLio.Common
{
    public class SysParameterService : ServiceBase, ISysParameterService
    {
        /// <summary>
        /// Cache key for the site name/logo list; GetMySysConfig stores under it and UpdateLogo
        /// removes it, so both must use this same constant.
        /// </summary>
        public const string MY_SYS_CONFIG_CACHE = "My_Sys_Config";


        /// <summary>
        /// 基础数据表仓储类
        /// </summary>
        private IRepository<SysParameter> _parameterRepository;

        private ISCommonService _comSer;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parameterRepository"></param>
        public SysParameterService(IRepository<SysParameter> parameterRepository)
        {
            _parameterRepository = parameterRepository;
            // Resolved from the current context's container rather than passed in, so this
            // constructor needs that context to be set up before the service is created.
            _comSer = EVMETORContext.Current.Container.Get<ISCommonService>();
        }

        /// <summary>
        /// 获取最后更新的网站版本号
        /// </summary>
        /// <returns></returns>
        public AppVersion GetLastWebVersion()
        {
            // Every path returns the result of AppVersion.TryParse: the stored value when it is
            // present, otherwise the fixed default string, which is also used after a logged
            // error.
            try
            {
                var sql = string.Format("SELECT sys_var_value FROM t_sys_system WHERE sys_var_id = '{0}' ", AlvaTo.Constant.Version_Name);
                object objValue = _parameterRepository.DatabaseHelper.ExecuteQueryAsSingle(sql, CommandType.Text);
                if (objValue == null || string.IsNullOrWhiteSpace(objValue.ToString()))
                {
                    return AppVersion.TryParse("1.05.01.1", true);
                }
                return AppVersion.TryParse(objValue.ToString(), true);
            }
            catch (Exception ex)
            {
                Logger.Error("获取用户最后更新版本号出错，已返回默认值", ex);
                return AppVersion.TryParse("1.05.01.1", true);
            }
        }

        /// <summary>
        /// 获取最后更新的数据库版本号
        /// </summary>
        /// <returns></returns>
        public string GetLastBaseVersion()
        {
            try
            {
                // RIGHT(...,8) keeps only the last 8 characters, e.g. a stored value ending in
                // "20.05.01" gives "20.05.01"; the LIKE pattern matches any id containing
                // DataBase_Version, and the query has no ORDER BY.
                var sql = @"select RIGHT(sys_var_value,8) from t_sys_system where sys_var_id like '%DataBase_Version%' ";
                object objValue = _parameterRepository.DatabaseHelper.ExecuteQueryAsSingle(sql, CommandType.Text);
                if (objValue == null || string.IsNullOrWhiteSpace(objValue.ToString()))
                {
                    // An empty string means "no version known" both here and in the error branch
                    // below, so callers must treat empty as unknown.
                    return string.Empty;
                }
                return objValue.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error("获取用户最后更新版本号出错，已返回默认值", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds decimal-place counts for prices, amounts and quantities from the MoneyMask and
        /// NumberMask settings, keeping 2 for any count whose mask is missing or blank.
        /// </summary>
        public SysCommonModel GetSysCommonModel()
        {
            var enity = new SysCommonModel();
            enity.store_pricebit = 2;
            enity.store_numbit = 2;
            enity.store_amtbit = 2;
            var loadSql = @"Select sys_var_id,sys_var_value From dbo.t_sys_system Where sys_var_id ='MoneyMask' Or sys_var_id='NumberMask' ";
            var enList = _parameterRepository.DatabaseHelper.ExecuteQueryAsList<SysParameter>(loadSql, CommandType.Text);
            // The lookups below compare the mapped Parameter with the two id strings used in the
            // query, and read the mapped Value as the mask.
            var modelList = AutoMapper.Mapper.Map<IList<SysParameterModel>>(enList);

            if (modelList != null)
            {
                // FirstOrDefault gives null when MoneyMask is absent, which leaves the defaults of
                // 2 in place.
                var value = modelList.Where(t => t.Parameter.Equals("MoneyMask")).Select(t => t.Value).FirstOrDefault();
                if (!String.IsNullOrWhiteSpace(value))
                {
                    // Digits after the last '.' become the count, e.g. "#,##0.000" has '.' at
                    // index 5 and length 9, so 9-5-1 = 3; a mask with no '.' gives 2, and a mask
                    // ending in '.' gives 0.
                    int ponit = value.LastIndexOf('.');
                    enity.store_pricebit = ponit > -1 ? value.Length - ponit - 1 : 2;
                    // Amounts have no mask of their own and always follow the price precision.
                    enity.store_amtbit = enity.store_pricebit;
                }
                value = modelList.Where(t => t.Parameter.Equals("NumberMask")).Select(t => t.Value).FirstOrDefault();
                if (!String.IsNullOrWhiteSpace(value))
                {
                    int ponit = value.LastIndexOf('.');
                    enity.store_numbit = ponit > -1 ? value.Length - ponit - 1 : 2;
                }
            }

            return enity;
        }

        /// <summary>
        /// 获取指定系统设置的值，如果获取不到则使用defalutValue替代
        /// </summary>
        /// <param name="sysId"></param>
        /// <param name="defalutValue"></param>
        /// <returns></returns>
        public string GetSysValue(string sysId, string defalutValue)
        {
            try
            {
                var sql = "SELECT sys_var_value FROM t_sys_system WHERE sys_var_id = @sys_var_id ";
                // The id is bound as a parameter; with Size 20, an id longer than 20 characters is
                // cut to 20 when sent.
                SqlParameter[] para = { new SqlParameter("@sys_var_id", sysId) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 } };
                object objValue = _parameterRepository.DatabaseHelper.ExecuteQueryAsSingle(sql, CommandType.Text, para);
                // A whitespace-only stored value counts as missing and yields defalutValue.
                if (objValue == null || string.IsNullOrWhiteSpace(objValue.ToString()))
                {
                    return defalutValue;
                }
                return objValue.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("获取系统参数[{0}]出错，已返回默认值", sysId), ex);
                return defalutValue;
            }
        }


        /// <summary>
        /// 获取个性化网站配置
        /// </summary>
        /// <returns></returns>
        public IList<SysParameterModel> GetMySysConfig()
        {
            // Hands the cache manager a loader for the three site settings under
            // MY_SYS_CONFIG_CACHE; the list is rebuilt from the table once UpdateLogo has removed
            // the key.
            return EVMETORContext.Current.CacheManager.TryGet<IList<SysParameterModel>>(MY_SYS_CONFIG_CACHE, () =>
            {
                // The same three ids that UpdateLogo writes; any other setting added to the page
                // needs adding both here and there.
                var strSql = @"SELECT * FROM t_sys_system WHERE sys_var_id = 'iss_web_name' or sys_var_id = 'iss_web_logo' or sys_var_id='iss_web_logo_flag' ";
                var sysParaList = _parameterRepository.DatabaseHelper.ExecuteQueryAsList<SysParameter>(strSql, CommandType.Text);
                var sysModelList = AutoMapper.Mapper.Map<IList<SysParameterModel>>(sysParaList);
                return sysModelList;
            });

        }

        /// <summary>
        /// 更新logo
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel UpdateLogo(SysConfigModel model)
        {
            // All three upserts share one ReadCommitted transaction, so the name, logo and logo
            // flag are saved together or not at all.
            using (var transaction = _parameterRepository.DatabaseHelper.BeginTransaction(IsolationLevel.ReadCommitted))
            {
                try
                {
                    var command = transaction.Connection.CreateCommand();
                    command.Transaction = transaction;
                    command.CommandType = CommandType.Text;
                    // This is an upsert: sys_var_name is written only when the row is inserted,
                    // and an existing row keeps its name and gets only the new value.
                    command.CommandText = @"IF EXISTS(SELECT 1 FROM t_sys_system WHERE sys_var_id = @id)                                           
                                             UPDATE dbo.t_sys_system SET sys_var_value=@value WHERE sys_var_id=@id
                                            ELSE                                            
                                             INSERT INTO dbo.t_sys_system(sys_var_id ,sys_var_value ,sys_var_name) VALUES (@id,@value,@name)
                                            ";
                    // The same command object is reused for each setting, so its parameters are
                    // cleared before each new id/value/name set is bound.
                    command.Parameters.Clear();
                    // Values are sent as VarChar(80); a longer system name or logo path is cut to
                    // 80 characters.
                    command.Parameters.AddRange(new[] { new SqlParameter("@id", "iss_web_name") { SqlDbType = SqlDbType.VarChar, Size = 20 }
                                                      ,new SqlParameter("@value",model.SystemName) { SqlDbType = SqlDbType.VarChar, Size = 80 }
                                                      ,new SqlParameter("@name","BS自定义系统名称") { SqlDbType = SqlDbType.VarChar, Size = 40 }
                    });
                    command.ExecuteNonQuery();

                    command.Parameters.Clear();
                    command.Parameters.AddRange(new[] { new SqlParameter("@id", "iss_web_logo") { SqlDbType = SqlDbType.VarChar, Size = 20 }
                                                      ,new SqlParameter("@value",model.WebLogo) { SqlDbType = SqlDbType.VarChar, Size = 80 }
                                                      ,new SqlParameter("@name","BS自定义Logo") { SqlDbType = SqlDbType.VarChar, Size = 40 }
                    });
                    command.ExecuteNonQuery();

                    command.Parameters.Clear();
                    command.Parameters.AddRange(new[] { new SqlParameter("@id", "iss_web_logo_flag") { SqlDbType = SqlDbType.VarChar, Size = 20 }
                                                      ,new SqlParameter("@value",model.WebLogoFlag) { SqlDbType = SqlDbType.VarChar, Size = 80 }
                                                      ,new SqlParameter("@name","BS选择的Logo") { SqlDbType = SqlDbType.VarChar, Size = 40 }
                    });
                    command.ExecuteNonQuery();


                    // Commit comes before removing the cache entry so that a reload triggered
                    // afterwards reads the committed values.
                    transaction.Commit();

                    EVMETORContext.Current.CacheManager.Remove(MY_SYS_CONFIG_CACHE);
                    return new WebResponseModel()
                    {
                        Success = true,
                        Message = "保存成功！"
                    };
                }
                catch (Exception ex)
                {
                    // The error is rolled back and logged, and the caller gets a failure response
                    // instead of an exception.
                    transaction.Rollback();
                    transaction.Dispose();
                    Logger.Error("保存个性化设置出错", ex);
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "服务器内部错误！"
                    };
                }
                finally
                {
                    transaction.Dispose();
                }
            }


        }
    }
}
