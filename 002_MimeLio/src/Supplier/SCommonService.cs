/*
 * Serves lookup lists and dashboard figures for the supplier web pages. It runs SQL against the
 * branch, operator, supplier, category, department, item and brand tables through the injected
 * database helper. GetCommonData reads type, sub and keyCode from the request's condition rules,
 * picks one paged lookup by type, and writes the total row count back onto the request. Each paged
 * lookup numbers rows with ROW_NUMBER as nums, trims codes and names into No and Name, wraps the
 * query with Utility.StringToPagedDataSql and binds @begin and @end for the page. Several queries
 * read the current operator from EVMETORContext, and operator 1001 bypasses the grant tables that
 * limit other operators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;

using EVMETOR.Core.Data;
using EVMETOR.Core;
using AlvaTo.Utils;
using AlvaTo.Supplier;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;

namespace MimeLio.Supplier
{
    /// <summary>
    /// Holds no state besides the helper, so every method reads the current user or system from the
    /// ambient contexts at call time.
    /// </summary>
    public class SCommonService : ISCommonService
    {
        /// <summary>
        /// Every query in this class goes through this helper: the paged lookups use GetPagedData,
        /// and the rest use ExecuteQueryAsList, ExecuteQueryAsDataTable or ExecuteQueryAsSingle.
        /// </summary>
        private IDatabaseHelper _helper;

        public SCommonService(IDatabaseHelper dbHelper)
        {
            // The helper is stored as given, with no null check, so a null argument only fails at
            // the first query.
            this._helper = dbHelper;
        }

        public IList<CommonDataModel> GetCommonData(WebRequestModel request)
        {
            var rules = request.GetCondictionRules();

            // "type" chooses the lookup below; "sub" is passed on as the lookup's type argument
            // and "keyCode" as its LIKE pattern.
            var queryType = rules.GetQueryCondiction<string>("type", false);
            var sub = rules.GetQueryCondiction<string>("sub", false);
            var keycode = rules.GetQueryCondiction<string>("keyCode", false);

            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;
            // Stays 0 when type matches no case, so an unknown or missing type returns an empty
            // list and sets TotalRecordCount to 0.
            int totalCount = 0;
            var list = new List<CommonDataModel>();
            // String switch matching is exact and case-sensitive, so "branch" or "goods" would
            // match no case.
            switch (queryType)
            {
                case "Branch":
                    // ToList builds a new List from the helper's IList so it fits the
                    // List<CommonDataModel> local.
                    list = CommonBranchData(sub, keycode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "Oper":
                    list = CommonOperData(sub, keycode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "Supp":
                    list = CommonSuppData(sub, keycode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "ProTypes":
                    list = CommonItemClsData(sub, keycode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "Section":
                    list = CommonSectionata(sub, keycode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "Goods":
                    list = CommonItemData(sub, keycode, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "ProBrand":
                    list = CommonItembrandData(sub, keycode, pageIndex, pageSize, out totalCount).ToList();
                    break;
            }
            // The count goes back on the request object, because the returned list holds only the
            // current page.
            request.TotalRecordCount = totalCount;
            return list;
        }

        #region 公共类
        /// <summary>
        /// 门店信息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonBranchData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            // sql stays string.Empty unless the current system is one of the three listed types,
            // and for any other system that empty text is what reaches the paging wrapper.
            string sql = string.Empty;

            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // The WHERE clause compares untrimmed columns, unlike most lookups here. LIKE uses
                // @KeyWord exactly as given, and no % is added in this method, so partial matching
                // depends on the caller including wildcards.
                sql = @" SELECT ROW_NUMBER() OVER(ORDER BY a.branch_no) AS nums,RTRIM(LTRIM(a.branch_no)) AS [No],RTRIM(LTRIM(a.branch_name)) AS Name FROM t_bd_branch_info  AS a
                            WHERE (a.branch_no like @KeyWord OR a.branch_name like @KeyWord) ";
            }

            // Size 30 truncates a longer keyword to its first 30 characters. @begin and @end are
            // the first and last row numbers of the page: pageIndex 3 with pageSize 10 gives 21
            // and 30.
            SqlParameter[] sqlParam = new SqlParameter[]
             {   
                new SqlParameter("@KeyWord",keyWord){SqlDbType=SqlDbType.VarChar,Size=30},
                new SqlParameter("@begin",(pageIndex-1)*pageSize+1){SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){SqlDbType=SqlDbType.Int}
             };

            // The wrapper receives the SELECT with its nums column, and the @begin and @end values
            // above are passed with it in the same parameter set.
            sql = Utility.StringToPagedDataSql(sql);

            // totalCount comes back from the helper as an out value, which GetCommonData then
            // copies onto the request.
            System.Collections.Generic.IList<CommonDataModel> model = this._helper.GetPagedData<CommonDataModel>
                (sql, CommandType.Text, out totalCount, Utility.CreateParameter(sqlParam));
            return model;
        }

        /// <summary>
        /// 经营员
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonOperData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            // Only rows whose oper_type equals the literal '用户' are listed. Both id and name are
            // trimmed before LIKE, so padding in stored values does not affect matching.
            string sql = @"SELECT ROW_NUMBER() OVER(ORDER BY oper_id) AS nums,RTRIM(LTRIM(oper_id)) AS [No],RTRIM(LTRIM(oper_name)) AS Name FROM dbo.t_sys_operator 
                        WHERE oper_type ='用户' AND (RTRIM(LTRIM(oper_id)) like @KeyWord OR RTRIM(LTRIM(oper_name)) like @KeyWord ) ";


            SqlParameter[] sqlParam = new SqlParameter[]
             {   
                new SqlParameter("@KeyWord",keyWord){SqlDbType=SqlDbType.VarChar,Size=30},      
                new SqlParameter("@begin",(pageIndex-1)*pageSize+1){SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){SqlDbType=SqlDbType.Int}
             };

            sql = Utility.StringToPagedDataSql(sql);

            System.Collections.Generic.IList<CommonDataModel> model = this._helper.GetPagedData<CommonDataModel>
                (sql, CommandType.Text, out totalCount, Utility.CreateParameter(sqlParam));
            return model;
        }

        /// <summary>
        /// 供应商
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonSuppData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            string sql = string.Empty;

            // The operator id is compared to "1001" with an exact, case-sensitive match, and a
            // null OperId would throw here.
            string operId = EVMETORContext.Current.CurrentUser.OperId;
            if (operId.Equals("1001"))
            {
                // Operator 1001 gets every supplier, ordered by supplier code, with no grant
                // check.
                sql = @"SELECT ROW_NUMBER() OVER(ORDER BY b.supcust_no) AS nums,RTRIM(LTRIM(b.supcust_no)) AS [No],RTRIM(LTRIM(b.sup_name)) AS Name FROM t_bd_supcust_info  AS b
                        WHERE (RTRIM(LTRIM(b.supcust_no)) like @KeyWord OR RTRIM(LTRIM(b.sup_name)) like @KeyWord) ";
            }
            else
            {
                // Other operators see only suppliers granted to them: grant rows with data_grant
                // '1' and data_type 'S' for their id, joined to supplier info. Rows are numbered
                // by data_no, which equals supcust_no through the join.
                sql = @"SELECT ROW_NUMBER() OVER(ORDER BY a.data_no) AS nums,RTRIM(LTRIM(b.supcust_no)) AS [No],RTRIM(LTRIM(b.sup_name)) AS Name FROM t_sys_grant_other  AS a
                        INNER JOIN t_bd_supcust_info AS b ON a.data_no = b.supcust_no
                        WHERE data_grant = '1' AND a.oper_id =@OperId AND data_type ='S' AND (RTRIM(LTRIM(b.supcust_no)) like @KeyWord OR RTRIM(LTRIM(b.sup_name)) like @KeyWord) ";

            }

            // @OperId is bound in both branches, and the 1001 query simply does not reference it.
            // Size 4 truncates longer ids.
            SqlParameter[] sqlParam = new SqlParameter[]
             {
                new SqlParameter("@OperId",operId){SqlDbType=SqlDbType.VarChar,Size=4},
                new SqlParameter("@KeyWord",keyWord){SqlDbType=SqlDbType.VarChar,Size=30},                
                new SqlParameter("@begin",(pageIndex-1)*pageSize+1){SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){SqlDbType=SqlDbType.Int}
             };

            sql = Utility.StringToPagedDataSql(sql);

            System.Collections.Generic.IList<CommonDataModel> model = this._helper.GetPagedData<CommonDataModel>
                (sql, CommandType.Text, out totalCount, Utility.CreateParameter(sqlParam));
            return model;
        }

        /// <summary>
        /// 商品类别
        /// </summary>
        /// <param name="type">warehouse:普通老进销存类别</param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonItemClsData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            string sql = string.Empty;
            string operId = EVMETORContext.Current.CurrentUser.OperId;

            sql = @"SELECT ROW_NUMBER() OVER(ORDER BY b.item_clsno) AS nums,RTRIM(LTRIM(b.item_clsno)) as [No],RTRIM(LTRIM(b.item_clsname)) as Name FROM t_bd_item_cls  AS b
                        WHERE (RTRIM(LTRIM(b.item_clsno)) like @KeyWord OR RTRIM(LTRIM(b.item_clsname)) like @KeyWord) ";
            // A sub value of exactly "warehouse" keeps only categories with no parent, the top
            // level. Any other value, including null, lists every level.
            if ("warehouse".Equals(type))
            {
                // Appended after the closing parenthesis of the keyword filter, so it is ANDed
                // with the whole OR condition.
                sql += " AND cls_parent is null";
            }
            SqlParameter[] sqlParam = new SqlParameter[]
             {
                new SqlParameter("@OperId",operId){SqlDbType=SqlDbType.VarChar,Size=4},
                new SqlParameter("@KeyWord",keyWord){SqlDbType=SqlDbType.VarChar,Size=30},                
                new SqlParameter("@begin",(pageIndex-1)*pageSize+1){SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){SqlDbType=SqlDbType.Int}
             };

            sql = Utility.StringToPagedDataSql(sql);

            System.Collections.Generic.IList<CommonDataModel> model = this._helper.GetPagedData<CommonDataModel>
                (sql, CommandType.Text, out totalCount, Utility.CreateParameter(sqlParam));
            return model;
        }

        /// <summary>
        /// 分部门类
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonSectionata(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            string sql = string.Empty;

            string operId = EVMETORContext.Current.CurrentUser.OperId;
            // Uses the same split as the supplier lookup: operator 1001 sees every department
            // category.
            if (operId.Equals("1001"))
            {
                sql = @"SELECT ROW_NUMBER() OVER(ORDER BY b.item_deptclsno) AS nums,RTRIM(LTRIM(b.item_deptclsno)) AS [No],RTRIM(LTRIM(b.item_deptclsname)) AS Name FROM t_bd_item_deptcls  AS b
                        WHERE (RTRIM(LTRIM(b.item_deptclsno)) like @KeyWord OR RTRIM(LTRIM(b.item_deptclsname)) like @KeyWord) ";
            }
            else
            {
                // Department grants live in the same grant table the supplier lookup reads, told
                // apart by data_type 'D' instead of 'S'.
                sql = @"SELECT ROW_NUMBER() OVER(ORDER BY a.data_no) AS nums,RTRIM(LTRIM(b.item_deptclsno)) AS [No],RTRIM(LTRIM(b.item_deptclsname)) AS Name FROM t_sys_grant_other  AS a
                        INNER JOIN t_bd_item_deptcls AS b ON a.data_no = b.item_deptclsno
                        WHERE data_grant = '1' AND a.oper_id =@OperId AND data_type ='D' AND (RTRIM(LTRIM(b.item_deptclsno)) like @KeyWord OR RTRIM(LTRIM(b.item_deptclsname)) like @KeyWord) ";
            }

            SqlParameter[] sqlParam = new SqlParameter[]
             {
                new SqlParameter("@OperId",operId){SqlDbType=SqlDbType.VarChar,Size=4},
                new SqlParameter("@KeyWord",keyWord){SqlDbType=SqlDbType.VarChar,Size=30},                
                new SqlParameter("@begin",(pageIndex-1)*pageSize+1){SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){SqlDbType=SqlDbType.Int}
             };

            sql = Utility.StringToPagedDataSql(sql);

            System.Collections.Generic.IList<CommonDataModel> model = this._helper.GetPagedData<CommonDataModel>
                (sql, CommandType.Text, out totalCount, Utility.CreateParameter(sqlParam));
            return model;
        }

        /// <summary>
        /// 商品信息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonItemData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            // Besides No and Name, this fills Other1 with the trimmed item_size, so item rows
            // carry a third display column.
            string sql = @"SELECT ROW_NUMBER() OVER(ORDER BY item_no) AS nums,RTRIM(LTRIM(item_no)) as [No],RTRIM(LTRIM(item_name)) as Name,RTRIM(LTRIM(item_size)) as Other1 FROM t_bd_item_info  AS a
                        WHERE (RTRIM(LTRIM(item_no)) like @KeyWord OR RTRIM(LTRIM(item_name)) like @KeyWord) ";

            SqlParameter[] sqlParam = new SqlParameter[]
             {                
                new SqlParameter("@KeyWord",keyWord){SqlDbType=SqlDbType.VarChar,Size=30},                
                new SqlParameter("@begin",(pageIndex-1)*pageSize+1){SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){SqlDbType=SqlDbType.Int}
             };

            sql = Utility.StringToPagedDataSql(sql);

            System.Collections.Generic.IList<CommonDataModel> model = this._helper.GetPagedData<CommonDataModel>
                (sql, CommandType.Text, out totalCount, Utility.CreateParameter(sqlParam));
            return model;
        }

        /// <summary>
        /// 商品品牌
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonItembrandData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            // As in the branch lookup, matching runs on untrimmed columns.
            string sql = @"SELECT ROW_NUMBER() OVER(ORDER BY item_brandno) AS nums, RTRIM(LTRIM(item_brandno)) as [No],RTRIM(LTRIM(item_brandname)) as Name FROM t_bd_item_brand  AS a
                        WHERE (item_brandno like @KeyWord OR item_brandname like @KeyWord)";

            SqlParameter[] sqlParam = new SqlParameter[]
             {                
                new SqlParameter("@KeyWord",keyWord){SqlDbType=SqlDbType.VarChar,Size=30},                
                new SqlParameter("@begin",(pageIndex-1)*pageSize+1){SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){SqlDbType=SqlDbType.Int}
             };

            sql = Utility.StringToPagedDataSql(sql);

            System.Collections.Generic.IList<CommonDataModel> model = this._helper.GetPagedData<CommonDataModel>
                (sql, CommandType.Text, out totalCount, Utility.CreateParameter(sqlParam));
            return model;
        }


        public IList<CommonDataModel> GetBranchAll()
        {
            // Not paged: returns every branch granted to the current operator with data_grant '1'.
            // The LEFT OUTER JOIN keeps a grant whose branch_no has no row in t_bd_branch_info,
            // giving it null No and Name. nums follows the grant table's branch_no.
            string sql = @" SELECT ROW_NUMBER() OVER(ORDER BY a.branch_no) AS nums,RTRIM(LTRIM(b.branch_no)) AS [No],RTRIM(LTRIM(b.branch_name)) AS Name FROM t_sys_branch_grant  AS a
                            LEFT OUTER JOIN t_bd_branch_info AS b ON a.branch_no = b.branch_no
                            WHERE data_grant = '1' AND oper_id =@OperId ";

            SqlParameter[] sqlParam = new SqlParameter[]
             {                
                new SqlParameter("@OperId",EVMETORContext.Current.CurrentUser.OperId){SqlDbType=SqlDbType.VarChar,Size=4}
             };


            System.Collections.Generic.IList<CommonDataModel> model = this._helper.ExecuteQueryAsList<CommonDataModel>(sql, CommandType.Text, Utility.CreateParameter(sqlParam));
            return model;
        }

        public IList<CommonDataModel> GetProductTypeAll()
        {
            // Returns the whole category table in one unpaged list, with ParentId from cls_parent,
            // which lets a caller build the category tree. Top-level categories come back with a
            // null ParentId.
            string sql = @" SELECT RTRIM(LTRIM(item_clsno)) AS [No],RTRIM(LTRIM(item_clsname)) AS [Name],RTRIM(LTRIM(cls_parent)) AS ParentId FROM t_bd_item_cls ORDER BY item_clsno ";

            System.Collections.Generic.IList<CommonDataModel> model = this._helper.ExecuteQueryAsList<CommonDataModel>(sql, CommandType.Text);
            return model;
        }
        #endregion

        #region 首页小功能

        public WebResponseModel GetIndexTotal(string branch, string type)
        {
            // @query_type is typed Int but given the string type, so the conversion happens when
            // the command runs, and a non-numeric value fails there. The branch parameter's size
            // comes from SystemJoinContext.BranchLength, so longer codes are truncated.
            var sqlParameters = new SqlParameter[]
            {
                new SqlParameter("@oper_id"  , EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = 4 },
                new SqlParameter("@query_type"  , type)   { SqlDbType = SqlDbType.Int},
                new SqlParameter("@branch_no"  , branch) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength }
            };

            var model = new IndexTotalModel();
            DataTable dt = this._helper.ExecuteQueryAsDataTable("pr_rep_sale_total_query", CommandType.StoredProcedure, sqlParameters);
            // A null table is returned to the caller as a failed response with the message
            // "数据访问失败", not as an exception.
            if (dt == null)
            {
                return new WebResponseModel
                {
                    Success = false,
                    Message = "数据访问失败"
                };
            }
            // With no rows the response still reports success and carries a model holding default
            // field values.
            if (dt.Rows.Count > 0)
            {
                // Only the first row is read. Each value goes through ToString and then Parse, so
                // a DBNull becomes an empty string and Parse throws FormatException. Parsing
                // follows the current culture's number format.
                model.pos_amt = decimal.Parse(dt.Rows[0]["pos_amt"].ToString());
                model.porfit_amt = decimal.Parse(dt.Rows[0]["porfit_amt"].ToString());
                model.pos_sum = int.Parse(dt.Rows[0]["pos_sum"].ToString());
                model.ys_amt = decimal.Parse(dt.Rows[0]["ys_amt"].ToString());
                model.pos_amt_rate = decimal.Parse(dt.Rows[0]["pos_amt_rate"].ToString());
            }
            return new WebResponseModel
            {
                Success = true,
                Data = model
            };
        }

        public ChartResponseModel GetIndexChart(string branch)
        {
            var sqlParameters = new SqlParameter[]
            {
                new SqlParameter("@oper_id"  , EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = 4 },
                new SqlParameter("@branch_no"  , branch) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength }
            };

            // A null table gives a failed response, the same pattern as GetIndexTotal.
            DataTable dt = this._helper.ExecuteQueryAsDataTable("pr_rep_sale_num_query", CommandType.StoredProcedure, sqlParameters);
            if (dt == null)
            {
                return new ChartResponseModel
                {
                    Success = false,
                    Message = "数据访问失败"
                };
            }

            var res = new ChartResponseModel();

            // Each row becomes one series: today_flag "0" is the yesterday series and "1" the
            // today series. Rows with any other flag are skipped, and two rows with the same flag
            // add two series with the same name.
            foreach (DataRow row in dt.Rows)
            {
                if (row["today_flag"].ToString() == "0")
                {
                    // Each series is an anonymous object with name, a fixed hex color and the 24
                    // hourly values from GetSeriesData.
                    res.Series.Add(new
                    {
                        name = "昨日客单量",
                        color = "#BBBA9B",
                        data = this.GetSeriesData(row)
                    });
                }
                else if (row["today_flag"].ToString() == "1")
                {
                    res.Series.Add(new
                    {
                        name = "今日客单量",
                        color = "#9C6970",
                        data = this.GetSeriesData(row)
                    });
                }
            }

            return res;
        }

        /// <summary>
        /// Reads columns h1 through h24 in order, so index 0 holds h1 and index 23 holds h24. A
        /// missing column makes the DataRow indexer throw ArgumentException. Values are added as
        /// raw objects, so DBNull cells stay DBNull.
        /// </summary>
        public List<object> GetSeriesData(DataRow dr)
        {
            List<object> list = new List<object>();
            for (int i = 1; i <= 24; i++)
            {
                list.Add(dr["h" + i.ToString()]);
            }
            return list;
        }
        #endregion

        public string GetAccountMode()
        {
            // Reads one setting value from t_sys_system by its variable id.
            var sql= @" select sys_var_value FROM t_sys_system WHERE sys_var_id ='sys_dx_account_mode' ";
            var rs = this._helper.ExecuteQueryAsSingle(sql, CommandType.Text);
            string res = "0";
            // A null result returns the default "0"; any other result is returned through
            // ToString.
            if (rs != null)
            {
                return rs.ToString();
            }
            return res;
        }
        /// <summary>
        /// Always returns "1" without touching the database.
        /// </summary>
        public string Getdisplaysaleamt()
        {
            return "1";
        }
    }
}
