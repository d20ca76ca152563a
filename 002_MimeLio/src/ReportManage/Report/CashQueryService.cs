/*
 * Runs cash-sale report queries against SQL Server and shapes the rows for the web layer. Each
 * query reads its filters from the request rules and binds them to a fixed array of SqlParameters.
 * It then calls a stored procedure or inline SQL through the IDatabaseHelper chosen at
 * construction. CashDetailQuery runs one procedure twice on the same parameter array, changing
 * only the sum flag and possibly the page size between calls; the first call supplies the row
 * count and a footer row, and the second supplies the rows returned. GetDemoData turns a grouped
 * sales query into category and series lists for a chart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Newtonsoft.Json.Linq;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo;
using AlvaTo.Models.BaseData;
using AlvaTo.ReportManage.Report;
using AlvaTo.Models;


namespace MimeLio.ReportManage.Report
{
    public class CashQueryService : ServiceBase, ICashQueryService
    {
        /// <summary>
        /// Database access used by every query here; it is set only by one of the two constructors.
        /// </summary>
        IDatabaseHelper _dbHelper;
        /// <summary>
        /// Builds a SQL Server helper from the connection string in the global Config instance.
        /// </summary>
        public CashQueryService() {
             _dbHelper = new MsSqlHelper(Config.Instance.DbConnectionString);   
        }

        /// <summary>
        /// Uses the given helper as is, so a different helper can be supplied for the queries.
        /// </summary>
        public CashQueryService(IDatabaseHelper dbHelper)
        {
            _dbHelper = dbHelper;
        }

        /// <summary>
        /// Reads the same filters as CashDetailQuery and calls pr_rep_sale_branch twice on one
        /// parameter array, first with sum flag 2 and then with 0; both results stay local and the
        /// method returns null.
        /// </summary>
        public object CashDetailQuery1(WebRequestModel request) {
            var condictions = new { };
            var rules = request.GetCondictionRules();
            var operno = rules.GetQueryCondiction<String>("OperNo");
            var branchno = rules.GetQueryCondiction<String>("BranchNo");
            var month = rules.GetQueryCondiction<String>("Month");
            var saveQuery = ((rules.GetQueryCondiction<String>("saveQuery"))).IsTrue();
            // The @sum_flag parameter is created with BigInt, and its initializer then resets the
            // type to Int; its value is assigned separately before each call.
            SqlParameter[] parameters = { new SqlParameter("@OperId", operno) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 4 },
                                            new SqlParameter("@sum_flag", System.Data.SqlDbType.BigInt) {SqlDbType = System.Data.SqlDbType.Int},
                                            new SqlParameter("@page_id", request.PageIndex) {SqlDbType = System.Data.SqlDbType.Int},
                                            new SqlParameter("@page_count", request.PageSize) {SqlDbType = System.Data.SqlDbType.Int},
                                            new SqlParameter("@branch_no", branchno){SqlDbType = System.Data.SqlDbType.VarChar,Size = SystemJoinContext.Current.BranchLength},
                                            new SqlParameter("@oper_nm", month){SqlDbType = System.Data.SqlDbType.VarChar,Size = 30},
                                         };
            // The second call sees only this value change, because the same array object is passed
            // both times.
            parameters[1].Value = 2;
            
            var result = _dbHelper.ExecuteQueryAsDataTable("pr_rep_sale_branch", CommandType.StoredProcedure, parameters);        
            
            parameters[1].Value = 0;
            var total = _dbHelper.ExecuteQueryAsDataTable("pr_rep_sale_branch", CommandType.StoredProcedure, parameters);

            

            return null;
        }
        /// <summary>
        /// 现金销售明细查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel CashDetailQuery(ReportQueryModel request)
        {
            var rules = request.Rules;
            var operno = rules.GetQueryCondiction<String>("OperNo");
            var branchno = rules.GetQueryCondiction<String>("BranchNo");
            var month = rules.GetQueryCondiction<String>("Month");
            var enablePagination = ((rules.GetQueryCondiction<String>("EnablePagination")));
            // True only when EnablePagination is present and not true. A missing value therefore
            // keeps normal paging.
            var enable = enablePagination != null && !enablePagination.IsTrue();

            if (!string.IsNullOrWhiteSpace(month))
            {
                // The month arrives as year-month text. Adding "-01" makes it a full date so that
                // it can be reformatted to the compact yyyyMM form; text that cannot be parsed
                // makes Convert.ToDateTime throw a FormatException.
                var _month = Convert.ToDateTime(month + "-01");
                month = _month.ToString("yyyyMM");
            }

            // The order of this array matters, because later code changes the elements at index 1
            // (sum flag) and index 3 (page size).
            SqlParameter[] parameters = {   new SqlParameter("@oper_id", operno) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 4 },
                                            new SqlParameter("@sum_flag", "0"){SqlDbType = System.Data.SqlDbType.VarChar},                                         
                                            new SqlParameter("@page_id", request.PageIndex) {SqlDbType = System.Data.SqlDbType.Int},
                                            new SqlParameter("@page_count", request.PageSize) {SqlDbType = System.Data.SqlDbType.Int},
                                            new SqlParameter("@branch_no", branchno){SqlDbType = System.Data.SqlDbType.VarChar,Size = SystemJoinContext.Current.BranchLength},
                                            new SqlParameter("@oper_nm", month){SqlDbType = System.Data.SqlDbType.VarChar,Size = 30},
                                         };

            var result = _dbHelper.ExecuteQueryAsDataTable("pr_zendalio_test1", CommandType.StoredProcedure, parameters);
            // When the first call returns no table or no rows, the response has a count of zero
            // and empty row and footer arrays, and the second call is skipped.
            if (result != null && result.Rows.Count > 0) { 
                int totalQty = 0;
                // If flow_count is not numeric, totalQty stays 0. A missing column makes the
                // DataRow indexer throw.
                int.TryParse(result.Rows[0]["flow_count"].ToString(), out totalQty);
                parameters[1].Value = "2";
                if (enable)
                {
                    // With pagination switched off, the page size is raised to the full row count
                    // so that one page holds every row. For example, a flow_count of 250 makes
                    // page_count 250.
                    parameters[3].Value = totalQty;
                }
                var total = _dbHelper.ExecuteQueryAsDataTable("pr_zendalio_test1", CommandType.StoredProcedure, parameters);
                var percloumn = "column1";
                var totalJson = new JObject();
                // The label is set before the loop, so a result column named column1 would
                // overwrite it.
                totalJson[percloumn] = "合计：";
                foreach (DataColumn columns in result.Columns)
                {
                    // Blank cells become empty strings, and any other cell is parsed as JSON, so
                    // 12.5 becomes a numeric token. Text that is not valid JSON makes JToken.Parse
                    // throw.
                    totalJson[columns.ColumnName] = string.IsNullOrWhiteSpace(result.Rows[0][columns.ColumnName].ToString()) ? "" : JToken.Parse(result.Rows[0][columns.ColumnName].ToString());
                }
                return new ReportResponseModel(totalQty, total, new object[] { totalJson });
            }
            else return new ReportResponseModel(0, new object[] { }, new object[] { });
            
        }

        /// <summary>
        /// Builds chart data from the grouped query below. x and y name result columns; a pie chart
        /// pairs the class name with the y value, and any other chart type splits the x values into
        /// categories and the y values into series data.
        /// </summary>
        public object GetDemoData(string chartType, string x, string y)
        {
            // Cuts each item class code to twice the length stored under gl_itm_cls_nolen in
            // t_sys_system, then sums the day totals per shortened class over a fixed date range.
            // If that setting is 2, the first 4 characters form the group.
            var sql = @"  SELECT    c.item_midclsno AS item_clsno_second ,
                                    ( SELECT    item_clsname
                                      FROM      t_bd_item_cls
                                      WHERE     item_clsno = c.item_midclsno
                                    ) AS item_clsname ,
                                    SUM(a.sale_qty) as sale_qty ,
                                    SUM(a.sale_amt) as sale_amt ,
                                    SUM(a.ret_qty) ,
                                    SUM(a.ret_amt) ,
                                    SUM(a.giv_qty) ,
                                    SUM(a.giv_amt)
                          FROM      t_rm_daysum a ,
                                    t_bd_item_cls b ,
                                    ( SELECT    SUBSTRING(item_clsno, 1,
                                                          2
                                                          * CONVERT(INT, ( SELECT   sys_var_value
                                                                           FROM     t_sys_system
                                                                           WHERE    sys_var_id = 'gl_itm_cls_nolen'
                                                                         ))) AS item_midclsno ,
                                                *
                                      FROM      t_bd_item_info
                                    ) c
                          WHERE     b.item_clsno = c.item_midclsno
                                    AND ( a.item_no = c.item_no )
                                    AND ( a.oper_date BETWEEN '2017-02-01' AND '2017-04-30' )
                                    AND ( c.item_clsno LIKE '%' )
                                    AND ( a.branch_no LIKE '%' )
                                    AND ( a.supcust_no LIKE '%' )
                                    AND ( b.item_flag = '0' )
                          GROUP BY  item_midclsno;";

            // The SQL is complete text, so no parameters are passed.
            var demo = _dbHelper.ExecuteQueryAsDataTable(sql, CommandType.Text, null);
            var chart = new { Categories = new List<object>(), Series = new { Data = new List<object>() } };
            foreach (DataRow dr in demo.Rows)
            {
                // Evaluated per row, so a null chartType throws only when the query returns rows.
                // The pie branch ignores x and always labels with item_clsname.
                if (chartType.Equals("pie"))
                {
                    chart.Series.Data.Add(new object[] { dr["item_clsname"].ToString(), EVMETOR.Core.Extensions.TryDecimal(dr[y], 0) });
                }
                else {
                    chart.Categories.Add(dr[x].ToString());
                    // Non-numeric cells go through TryDecimal with 0 as the fallback argument.
                    chart.Series.Data.Add(EVMETOR.Core.Extensions.TryDecimal(dr[y], 0));
                }
            }
            return chart;
        }
        

        
    }
}
