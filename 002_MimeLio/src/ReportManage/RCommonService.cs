/*
 * Serves paged code-and-name lookup lists for branches, operators, suppliers, item classes,
 * departments, items and two kinds of sheets, plus home-page sales totals and hourly chart data.
 * GetCommonData reads the type, sub and keyCode conditions from a WebRequestModel and routes to
 * one Common*Data method. That method builds a SELECT with a ROW_NUMBER column named nums, binds a
 * keyword and a row window, and passes the text through StringToPagedDataSql before the injected
 * helper runs it. The helper's total count is copied back onto the request. The dashboard methods
 * call stored procedures with the current user's operator id and map the returned DataTable into
 * response models.
 */
using EVMETOR.Core.Data;
using EVMETOR.SR9.Middleware;
using System.Linq;
using System.Collections.Generic;
using System;
using AlvaTo.Models;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using AlvaTo.Utils;
using AlvaTo.Models.BaseData;
using static AlvaTo.CommonEnum;

namespace MimeLio.ReportManage
{
    /// <summary>
    /// Every query in this class goes through the IDatabaseHelper given to the constructor, so the
    /// class holds no state of its own beyond that helper.
    /// </summary>
    public class RCommonService : EVMETOR.SR9.Middleware.ReportManage.IRCommonService
    {
        /// <summary>
        /// Set once in the constructor and used by every query method, so a null helper only fails
        /// at the first query.
        /// </summary>
        private IDatabaseHelper _helper;

        
        public RCommonService(IDatabaseHelper dbHelper)
        {
            this._helper = dbHelper;
        }

        public IList<AlvaTo.Models.BaseData.CommonDataModel> GetCommonData(WebRequestModel request)
        {
            // The condition values are read by name, and any missing condition comes back as
            // whatever GetQueryCondiction yields for an absent key.
            var queryConditionInfos = request.GetCondictionRules();
            var queryType = queryConditionInfos.GetQueryCondiction<string>("type");
            // Note the mapping in the calls below: "sub" goes into each method's type parameter,
            // which picks a variant, while "keyCode" becomes the keyword bound to @KeyWord.
            var queryWord = queryConditionInfos.GetQueryCondiction<string>("sub");
            var queryKeyCode = queryConditionInfos.GetQueryCondiction<string>("keyCode");
            var pageIndex = request.PageIndex;
            var pageSize = request.PageSize;
            // Stays 0 when queryType matches no case, so an unknown or missing type yields an
            // empty list and a record count of 0.
            var totalCount = 0;

            List<CommonDataModel> dataModels = new List<CommonDataModel>();
            // Matching is exact and case-sensitive, so "branch" or "goods" fall through to the
            // empty result.
            switch (queryType)
            {
                case "Branch":   //门店 , 供应商
                    dataModels = CommonBranchData(queryWord, queryKeyCode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "Oper":
                    dataModels = CommonOperData(queryWord, queryKeyCode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "Supp":
                    dataModels = CommonSuppData(queryWord, queryKeyCode, pageIndex, pageSize, out totalCount).ToList();
                    break;

                case "ProTypes":      //经营类型
                    dataModels = CommonItemClsData(queryWord, queryKeyCode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "Section":      //柜组
                    dataModels = CommonSectionata(queryWord, queryKeyCode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "Goods":        //商品
                    dataModels = CommonItemData(queryWord, queryKeyCode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "Sheet":        //小票
                    dataModels = CommonSheetData(queryWord, queryKeyCode, pageIndex, pageSize, out totalCount).ToList();
                    break;
            }

            // The total comes from the helper's count of all matching rows, not from the size of
            // the returned page.
            request.TotalRecordCount = totalCount;
            return dataModels;
        }

        /// <summary>
        /// 通用小票
        /// </summary>
        public IList<CommonDataModel> CommonSheetData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            // Cleared up front because the early return below still has to assign the out
            // parameter.
            totalCount = 0;
            var sql = string.Empty;
            // type must not be null here, because Equals is called on it directly; only
            // "ReceivingSummary" (trans_no PI) and "BranchTransfer" (trans_no MO or DO) produce a
            // query.
            if (type.Equals("ReceivingSummary"))
            {
                // Name holds oper_date rendered with SQL Server style 120 (yyyy-mm-dd hh:mi:ss),
                // and the row numbers run newest first.
                sql = @"select ROW_NUMBER() OVER(ORDER BY oper_date desc) AS nums,
                            RTRIM(LTRIM(sheet_no)) AS [No],CONVERT(VARCHAR(20),oper_date,120) AS Name from t_pm_sheet_master 
                            where trans_no = 'PI' AND RTRIM(LTRIM(sheet_no)) like @KeyWord ";
            }
            else if (type.Equals("BranchTransfer"))
            {
                sql = @"select ROW_NUMBER() OVER(ORDER BY oper_date desc) AS nums,
                            RTRIM(LTRIM(sheet_no)) AS [No],CONVERT(VARCHAR(20),oper_date,120) AS Name from t_im_sheet_master 
                            where trans_no in ('MO','DO') AND RTRIM(LTRIM(sheet_no)) like @KeyWord ";
            }
            // Any other sub value ends here with an empty list and a count of 0, without a
            // database call.
            if (string.IsNullOrWhiteSpace(sql))
            {
                return new List<CommonDataModel>();
            }

            // @KeyWord is used as-is in LIKE, so no wildcards are added in this method. The window
            // is 1-based and inclusive: pageIndex 3 and pageSize 20 give @begin 41 and @end 60.
            var parms = new SqlParameter[] 
            {
                new SqlParameter("@KeyWord", keyWord) { SqlDbType = SqlDbType.VarChar, Size = 30},
                new SqlParameter("@begin", (pageIndex -1) * pageSize + 1) {SqlDbType = SqlDbType.Int},      
                new SqlParameter("@end", pageIndex * pageSize) { SqlDbType =  SqlDbType.Int},
            };

            // Runs after the WHERE clause is complete, because the conversion works on the
            // finished query text.
            sql = sql.StringToPagedDataSql();

            // 返回的数据集合
            var dataModels = _helper.GetPagedData<CommonDataModel>(sql, CommandType.Text, out  totalCount, Utility.CreateParameter(parms));
            return dataModels;
        }





        /// <summary>
        /// 门店的数据源上下文
        /// </summary>
        /// <returns></returns>
        private string GetGrantWhere(DataGrant grant, string columName)
        {
            // Returns an empty string when grant matches none of the four cases or when the
            // function returns null.
            string execSql = string.Empty;
            string result = string.Empty;
            switch (grant)
            {
                case DataGrant.BranchNo:
                    // Each case calls a different scalar database function with the same two
                    // arguments, so only the function name changes with the grant kind.
                    execSql = "SELECT dbo.f_get_branchgrant(@ColumName,@OperId)";
                    break;
                case DataGrant.SupplierNo:
                    execSql = "SELECT dbo.f_get_supcustgrant(@ColumName,@OperId)";
                    break;
                case DataGrant.ClsNo:
                    execSql = "SELECT dbo.f_get_clsgrant(@ColumName,@OperId)";
                    break;
                case DataGrant.DeptCls:
                    execSql = "SELECT dbo.f_get_deptgrant(@ColumName,@OperId)";
                    break;
            }

            if (!string.IsNullOrWhiteSpace(execSql))
            {
                // The operator id comes from the ambient EVMETORContext, so this needs a current
                // user. A value longer than the declared size of 4 is cut by SqlParameter.
                SqlParameter[] sqlParam = 
            {
                new SqlParameter("@OperId",EVMETORContext.Current.CurrentUser.OperId) {SqlDbType = SqlDbType.VarChar, Size = 4},
                new SqlParameter("@ColumName",columName)  {SqlDbType = SqlDbType.VarChar, Size = 50},
            };
                var executeResult = _helper.ExecuteQueryAsSingle(execSql, CommandType.Text, sqlParam);
                // A non-null scalar is returned as its string form, and that text is handed back
                // unchanged.
                if (executeResult != null)
                {
                    result = executeResult.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// 通用门店数据
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonBranchData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            var sql = string.Empty;
            // The keyword is matched against both the trimmed code and the trimmed name, so one
            // pattern finds either.
            sql = @" SELECT ROW_NUMBER() OVER(ORDER BY branch_no) AS nums,RTRIM(LTRIM(branch_no)) AS [No],RTRIM(LTRIM(branch_name)) AS Name FROM t_bd_branch_info 
                      WHERE (RTRIM(LTRIM(branch_no)) like @KeyWord OR RTRIM(LTRIM(branch_name)) like @KeyWord) ";
            var parms = new SqlParameter[] 
            {
                new SqlParameter("@KeyWord", keyWord) { SqlDbType = SqlDbType.VarChar, Size = 30},
                new SqlParameter("@begin", (pageIndex -1) * pageSize + 1) {SqlDbType = SqlDbType.Int},      
                new SqlParameter("@end", pageIndex * pageSize) { SqlDbType =  SqlDbType.Int},
            };

            //仅展示仓库

            if ("noWarehouse".Equals(type))
            {
                // Appended only for the "noWarehouse" variant. The literal is on the left of
                // Equals, so a null type simply skips the filter. It must be added before the
                // paging conversion below to take effect.
                sql += @" AND (property <> 3 AND property <> 2)";
            }


            // The parameters were built before the filter was appended; this works because the
            // extra condition binds no parameters.
            sql = sql.StringToPagedDataSql();

            // 返回的数据集合
            var dataModels = _helper.GetPagedData<CommonDataModel>(sql, CommandType.Text, out  totalCount, Utility.CreateParameter(parms));

            return dataModels;
        }

        /// <summary>
        /// 通用营运员
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonOperData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            // Only rows whose oper_type is '用户' are listed, whatever the type argument holds.
            var sql = @"SELECT ROW_NUMBER() OVER(ORDER BY oper_id) AS nums,RTRIM(LTRIM(oper_id)) AS [No],RTRIM(LTRIM(oper_name)) AS Name FROM dbo.t_sys_operator 
                        WHERE oper_type ='用户' AND (RTRIM(LTRIM(oper_id)) like @KeyWord OR RTRIM(LTRIM(oper_name)) like @KeyWord ) ";

            var parms = new SqlParameter[] 
            {
                new SqlParameter("@KeyWord", keyWord) { SqlDbType = SqlDbType.VarChar, Size = 30},
                new SqlParameter("@begin", (pageIndex -1) * pageSize + 1) {SqlDbType = SqlDbType.Int},      
                new SqlParameter("@end", pageIndex * pageSize) { SqlDbType =  SqlDbType.Int},
            };

            sql = sql.StringToPagedDataSql();

            // 返回的数据集合
            var dataModels = _helper.GetPagedData<CommonDataModel>(sql, CommandType.Text, out  totalCount, Utility.CreateParameter(parms));

            return dataModels;
        }

        /// <summary>
        /// 通用主管供应商
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonSuppData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            var sql = string.Empty;
            // Same shape as the branch query, with supcust_no as the code and the row ordering.
            sql = @"SELECT ROW_NUMBER() OVER(ORDER BY supcust_no) AS nums,RTRIM(LTRIM(supcust_no)) AS [No],RTRIM(LTRIM(sup_name)) AS Name FROM t_bd_supcust_info
                                   WHERE (RTRIM(LTRIM(supcust_no)) like @KeyWord OR RTRIM(LTRIM(sup_name)) like @KeyWord) ";

            var parms = new SqlParameter[] 
            {
                new SqlParameter("@KeyWord", keyWord) { SqlDbType = SqlDbType.VarChar, Size = 30},
                new SqlParameter("@begin", (pageIndex -1) * pageSize + 1) {SqlDbType = SqlDbType.Int},      
                new SqlParameter("@end", pageIndex * pageSize) { SqlDbType =  SqlDbType.Int},
            };

            sql = sql.StringToPagedDataSql();

            // 返回的数据集合
            var dataModels = _helper.GetPagedData<CommonDataModel>(sql, CommandType.Text, out  totalCount, Utility.CreateParameter(parms));
            return dataModels;
        }

        /// <summary>
        /// 通用经营类型
        /// </summary>
        /// <returns></returns>
        public IList<CommonDataModel> CommonItemClsData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            var sql = string.Empty;
            // Numbered by item_clsno, so each page follows class code order.
            sql = @"SELECT ROW_NUMBER() OVER(ORDER BY item_clsno) AS nums,RTRIM(LTRIM(item_clsno)) as [No],RTRIM(LTRIM(item_clsname)) as Name FROM t_bd_item_cls 
                        WHERE (RTRIM(LTRIM(item_clsno)) like @KeyWord OR RTRIM(LTRIM(item_clsname)) like @KeyWord) ";

            var parms = new SqlParameter[] 
            {
                new SqlParameter("@KeyWord", keyWord) { SqlDbType = SqlDbType.VarChar, Size = 30},
                new SqlParameter("@begin", (pageIndex -1) * pageSize + 1) {SqlDbType = SqlDbType.Int},      
                new SqlParameter("@end", pageIndex * pageSize) { SqlDbType =  SqlDbType.Int},
            };

            sql = sql.StringToPagedDataSql();


            // 返回的数据集合
            var dataModels = _helper.GetPagedData<CommonDataModel>(sql, CommandType.Text, out  totalCount, Utility.CreateParameter(parms));

            return dataModels;
        }

        /// <summary>
        /// 通用柜组数据
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonSectionata(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            var sql = string.Empty;
            // Reads item_deptclsno and item_deptclsname, so the section list comes from the
            // department class table.
            sql = @"SELECT ROW_NUMBER() OVER(ORDER BY item_deptclsno) AS nums,RTRIM(LTRIM(item_deptclsno)) AS [No],RTRIM(LTRIM(item_deptclsname)) AS Name FROM t_bd_item_deptcls 
                        WHERE (RTRIM(LTRIM(item_deptclsno)) like @KeyWord OR RTRIM(LTRIM(item_deptclsname)) like @KeyWord) ";

            var parms = new SqlParameter[] 
            {
                new SqlParameter("@KeyWord", keyWord) { SqlDbType = SqlDbType.VarChar, Size = 30},
                new SqlParameter("@begin", (pageIndex -1) * pageSize + 1) {SqlDbType = SqlDbType.Int},      
                new SqlParameter("@end", pageIndex * pageSize) { SqlDbType =  SqlDbType.Int},
            };

            sql = sql.StringToPagedDataSql();

            // 返回的数据集合
            var dataModels = _helper.GetPagedData<CommonDataModel>(sql, CommandType.Text, out  totalCount, Utility.CreateParameter(parms));
            return dataModels;
        }

        /// <summary>
        /// 通用商品数据
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonItemData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            // The alias a is not referenced elsewhere in the statement, so the query behaves the
            // same without it.
            var sql = @"SELECT ROW_NUMBER() OVER(ORDER BY item_no) AS nums,RTRIM(LTRIM(item_no)) as [No],RTRIM(LTRIM(item_name)) as Name FROM t_bd_item_info  AS a
                        WHERE (RTRIM(LTRIM(item_no)) like @KeyWord OR RTRIM(LTRIM(item_name)) like @KeyWord) ";
            var parms = new SqlParameter[] 
            {
                new SqlParameter("@KeyWord", keyWord) { SqlDbType = SqlDbType.VarChar, Size = 30},
                new SqlParameter("@begin", (pageIndex -1) * pageSize + 1) {SqlDbType = SqlDbType.Int},      
                new SqlParameter("@end", pageIndex * pageSize) { SqlDbType =  SqlDbType.Int},
            };

            sql = sql.StringToPagedDataSql();

            // 返回的数据集合
            var dataModels = _helper.GetPagedData<CommonDataModel>(sql, CommandType.Text, out  totalCount, Utility.CreateParameter(parms));

            return dataModels;
        }

        //仓库数据
        public IList<CommonDataModel> GetBranchAll()
        {
            // Unpaged, returning every matching row in one list. The "1=1" lets the condition
            // below be appended with a plain AND.
            var sql = @"select RTRIM(LTRIM(branch_no)) AS [No],RTRIM(LTRIM(branch_name)) AS Name from t_bd_branch_info where 1=1 ";

            // The same property filter the "noWarehouse" variant of CommonBranchData applies.
            sql += @" AND (property <> 3 AND property <> 2)";
            var dataModels = _helper.ExecuteQueryAsList<CommonDataModel>(sql, CommandType.Text);
            return dataModels;
        }

        /// <summary>
        /// 首页获取数据
        /// </summary>
        /// <param name="branch"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public WebResponseModel GetIndexTotal(string branch, string type)
        {
            #region 获取参数
            // The branch parameter is sized from SystemJoinContext.Current.BranchLength, so a
            // longer branch code is cut to that length before the procedure sees it.
            SqlParameter[] sqlParams =
            {
                new SqlParameter("@oper_id",EVMETORContext.Current.CurrentUser.OperId) {SqlDbType = SqlDbType.VarChar,Size=4},
                new SqlParameter("@query_type",type) { SqlDbType = SqlDbType.Int},
                new SqlParameter("@branch_no",branch) {SqlDbType = SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
            };
            #endregion

            IndexTotalModel result = new IndexTotalModel();
            // A null table is treated as a failed database call; an empty table still counts as
            // success.
            DataTable dt = _helper.ExecuteQueryAsDataTable("pr_rep_sale_total_query", System.Data.CommandType.StoredProcedure, sqlParams);
            if (dt == null)
            {
                return new WebResponseModel
                {
                    Success = false,
                    Message = "数据访问失败"
                };
            }
            else
            {
                // With no rows, the response succeeds with a default IndexTotalModel, whose fields
                // keep their default values.
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is read. Each field is parsed from its string form, so a
                    // DBNull column becomes an empty string and makes Parse throw.
                    result.pos_amt = decimal.Parse(dt.Rows[0]["pos_amt"].ToString());
                    result.porfit_amt = decimal.Parse(dt.Rows[0]["porfit_amt"].ToString());
                    result.pos_sum = int.Parse(dt.Rows[0]["pos_sum"].ToString());
                    result.ys_amt = decimal.Parse(dt.Rows[0]["ys_amt"].ToString());
                    result.pos_amt_rate = decimal.Parse(dt.Rows[0]["pos_amt_rate"].ToString());
                }
            }

            return new WebResponseModel
            {
                Success = true,
                Data = result
            };
        }


        /// <summary>
        /// 获取连锁今日今日数据及昨日数据
        /// </summary>
        /// <param name="branch"></param>
        /// <returns></returns>
        public ChartResponseModel GetIndexChart(string branch)
        {
            #region 获取参数
            SqlParameter[] sqlParams =
            {
                new SqlParameter("@oper_id",EVMETORContext.Current.CurrentUser.OperId) {SqlDbType = SqlDbType.VarChar,Size=4},
                new SqlParameter("@branch_no",branch) {SqlDbType = SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
            };
            #endregion

            // The procedure is expected to return at most one row per day, each flagged by
            // today_flag and carrying the hourly columns read by GetSeriesData.
            DataTable dt = _helper.ExecuteQueryAsDataTable("pr_rep_sale_num_query", System.Data.CommandType.StoredProcedure, sqlParams);
            if (dt == null)
            {
                return new ChartResponseModel
                {
                    Success = false,
                    Message = "数据访问失败"
                };
            }
            else
            {
                ChartResponseModel response = new ChartResponseModel();
                // Rows are added as series in the order the procedure returns them, so the chart's
                // legend order follows the result set.
                foreach (DataRow item in dt.Rows)
                {
                    // Flag "0" becomes the yesterday series and "1" the today series. Rows with
                    // any other flag are skipped without error.
                    if (item["today_flag"].ToString() == "0")
                    {
                        response.Series.Add(new
                        {
                            name = "昨日客单量",
                            color = "#BBBA9B",
                            data = GetSeriesData(item)
                        });
                    }
                    else if (item["today_flag"].ToString() == "1")
                    {
                        response.Series.Add(new
                        {
                            name = "今日客单量",
                            color = "#9C6970",
                            data = GetSeriesData(item)
                        });
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// 拼出今天及昨天的24小时的数据
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public List<Object> GetSeriesData(DataRow dr)
        {
            // Always returns exactly 24 values, in hour order h1 through h24.
            List<Object> list = new List<Object>();
            for (int i = 1; i <= 24; i++)
            {
                // A row lacking any of these columns makes the DataRow indexer throw. Database
                // nulls stay as DBNull in the list, since values are added as raw objects.
                list.Add(dr["h" + i.ToString()]);
            }
            return list;
        }


    }
}
