/*
 * Serves the sales achievement-rate reports, by branch, by major class and by section, each as a
 * paged table with a totals row or as chart data. Every method reads filters from the request
 * rules and resolves the stored procedure name from the request's Url condition. Each method then
 * runs that procedure with the same leading parameters: operator, @sum_flag, @page_id,
 * @page_count, the filter text, branch and year. The table methods call the procedure twice on one
 * shared parameter array, first for the count and totals and then for the requested page. The
 * chart methods call it once for all rows and turn them into a chart response.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;

namespace MimeLio.ReportManage.Report
{
    /// <summary>
    /// 销售达成率
    /// </summary>
    public class AchievingSalesRateService : ServiceBase, IAchievingSalesRateService
    {
        /// <summary>
        /// Database helper used for every stored-procedure call in this class; each call returns a
        /// DataTable that the methods read by row and column name.
        /// </summary>
        private IDatabaseHelper _dbHelper = InitDbHelper();

        /// <summary>
        /// 获取销售达成率-门店报表数据
        /// </summary>
        /// <param name="request">ReportQueryModel</param>
        public ReportResponseModel GetReportByBranch(ReportQueryModel request)
        {
            // The rules carry all query conditions; GetQueryCondiction reads a named condition,
            // and GetFilterQuery gives the filter text that is later sent as @as_where.
            var rules = request.Rules;
            //操作员
            var operId = EVMETORContext.Current.CurrentUser.OperId;
            //门店
            var branchNo = rules.GetQueryCondiction<string>("BranchNo");
            //年份
            var year = rules.GetQueryCondiction<string>("Year");
            //是否分页
            var enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            //来自WebService的查询条件
            var filterQuery = rules.GetFilterQuery();
            //URL
            var url = rules.GetQueryCondiction<string>("Url");
            //不分页
            bool isNotPagination = enablePagination != null && !enablePagination.IsTrue();
            // The procedure name is not fixed here but looked up from the report URL, so the same
            // method runs whichever procedure the URL is mapped to.
            IReportWebService reportWebService = EVMETORContext.Current.Container.Get<IReportWebService>();
            string proName = reportWebService.GetProNameByUrl(url);
            // With no procedure name, nothing is sent to the database and an empty response with a
            // count of zero is returned.
            if (string.IsNullOrWhiteSpace(proName))
            {
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
            // A blank branch is sent as "%" rather than as an empty value, so the branch filter
            // still has a pattern; in a SQL LIKE comparison "%" matches any text.
            if (string.IsNullOrWhiteSpace(branchNo))
            {
                branchNo = "%";
            }
            //把查询条件封装为数据库的参数
            var pageId = 0;
            // The positions in this array matter: the second call below changes entries 1, 2 and 3
            // by index (@sum_flag, @page_id, @page_count), so inserting a parameter ahead of them
            // would change the wrong values. SqlClient cuts input strings to the given Size, so an
            // operator id longer than 4 characters or a year longer than 6 reaches the procedure
            // shortened.
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@oper_id", operId){ SqlDbType=SqlDbType.VarChar,Size=4},
                new SqlParameter("@sum_flag", "0"){ SqlDbType=SqlDbType.VarChar},
                new SqlParameter("@page_id", pageId){ SqlDbType=SqlDbType.Int},
                new SqlParameter("@page_count", request.PageSize){ SqlDbType=SqlDbType.Int},
                new SqlParameter("@as_where", filterQuery){ SqlDbType=SqlDbType.VarChar,Size=8000},
                new SqlParameter("@branch_no", branchNo){ SqlDbType=SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                new SqlParameter("@oper_nm", year){ SqlDbType=SqlDbType.VarChar,Size=6}

            };
            // First call, with @sum_flag "0" and @page_id 0: its first row is read as the summary,
            // giving the record count in flow_count and the totals for every other column.
            DataTable retDataTable = _dbHelper.ExecuteQueryAsDataTable(proName, CommandType.StoredProcedure, parameters);
            // A null table or a table with no rows falls through to the empty response at the end,
            // and the detail query is not run.
            if (retDataTable != null && retDataTable.Rows.Count > 0)
            {
                //获取总记录数
                var count = 0;
                // If flow_count is missing from the text or is not an integer, TryParse leaves
                // count at 0, and that 0 is returned as the total.
                int.TryParse(retDataTable.Rows[0]["flow_count"].ToString(), out count);
                //查询明细并分页
                parameters[1].Value = "2";
                // Second call, with @sum_flag "2": this fetches detail rows for the requested page
                // index, using the same parameter objects with only these values changed.
                parameters[2].Value = request.PageIndex;
                // Pagination is turned off only when EnablePagination is present and not true; a
                // missing condition keeps paging. For example, with "false" and a first-call
                // flow_count of 57, @page_count becomes 57, so the whole list comes back as one
                // page.
                if (isNotPagination)
                {
                    parameters[3].Value = count;
                }
                // These detail rows are returned as they are; only the totals row is built here.
                var rows = _dbHelper.ExecuteQueryAsDataTable(proName, CommandType.StoredProcedure, parameters);
                //返回合计
                string firstCol = "branch_name";
                // The totals row is a JSON object built from the first row of the summary table,
                // not from the detail rows.
                Newtonsoft.Json.Linq.JObject total = new Newtonsoft.Json.Linq.JObject();
                // The label column gets the fixed caption in place of any value the summary row
                // has for it.
                total[firstCol] = "合计：";
                // Every other column is copied, including flow_count, so the totals object has the
                // same column names as the summary table.
                foreach (DataColumn column in retDataTable.Columns)
                {
                    //过滤掉第一列，从第二列开始设置。
                    if (column.ColumnName != firstCol)
                    {
                        // Blank values become an empty string. Any other value is parsed as JSON
                        // text, so numbers keep a numeric type; for example "1234.5" becomes a
                        // float token. A value that is not valid JSON text makes JToken.Parse
                        // throw, and this method does not catch it.
                        total[column.ColumnName] = string.IsNullOrWhiteSpace(retDataTable.Rows[0][column.ColumnName].ToString())
                             ? "" : Newtonsoft.Json.Linq.JToken.Parse(retDataTable.Rows[0][column.ColumnName].ToString());

                    }
                }
                // The response carries the total record count, the current page of detail rows and
                // a one-element array holding the totals row.
                return new ReportResponseModel(count, rows, new[] { total });
            }


            // Reached when the summary query returns no rows.
            return new ReportResponseModel(0, new object[] { }, new object[] { });
        }
        /// <summary>
        /// 获取销售达成率-门店报表数据（分组）
        /// </summary>
        /// <param name="request">ChartQueryModel</param>
        public ChartResponseModel GetDataByBranchForChart(ChartQueryModel request)
        {
            // Any exception, from the lookup, the query or the chart conversion, is caught below
            // and returned as a failed chart response instead of being thrown.
            try
            {
                var rules = request.Rules;
                //操作员
                var operId = EVMETORContext.Current.CurrentUser.OperId;
                //门店
                var branchNo = rules.GetQueryCondiction<string>("BranchNo");
                //年份
                var year = rules.GetQueryCondiction<string>("Year");
                //是否分页
                var enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
                //URL
                var url = rules.GetQueryCondiction<string>("Url");
                //来自WebService的查询条件
                var filterQuery = rules.GetFilterQuery();

                // The chart query below always asks for every row, whatever this flag holds.
                bool isNotPagination = enablePagination != null && !enablePagination.IsTrue();
                IReportWebService reportWebService = EVMETORContext.Current.Container.Get<IReportWebService>();
                // The name is used as is for the query; an empty name only fails when the database
                // call is made, and that failure ends in the catch block.
                string proName = reportWebService.GetProNameByUrl(url);
                // Same "%" match-all substitution as in the table report.
                if (string.IsNullOrWhiteSpace(branchNo))
                {
                    branchNo = "%";
                }
                //把查询条件封装为数据库的参数
                var pageId = 1;
                // @sum_flag "2" with page 1 and a page size of int.MaxValue asks for all detail
                // rows in a single page, so the chart covers the full result without a separate
                // count query.
                var pageSize = int.MaxValue;
                SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@oper_id", operId){ SqlDbType=SqlDbType.VarChar,Size=4},
                    new SqlParameter("@sum_flag", "2"){ SqlDbType=SqlDbType.VarChar},
                    new SqlParameter("@page_id", pageId){ SqlDbType=SqlDbType.Int},
                    new SqlParameter("@page_count", pageSize){ SqlDbType=SqlDbType.Int},
                    new SqlParameter("@as_where", filterQuery){ SqlDbType=SqlDbType.VarChar,Size=8000},
                    new SqlParameter("@branch_no", branchNo){ SqlDbType=SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                    new SqlParameter("@oper_nm", year){ SqlDbType=SqlDbType.VarChar,Size=6}
                };
                // The chart needs two column names: the key column used for grouping and the
                // column whose text is shown.
                string chartXCol = string.Empty;
                //纠正下X轴参数名称
                var chartX = request.ChartX.Trim();
                // When the X axis is the branch name, the key column becomes branch_no while the
                // name column is still passed as the label. Any other axis name is used for both.
                // For example, "branch_name" yields key "branch_no" and label "branch_name". A
                // null ChartX makes Trim throw, which ends in the catch block.
                switch (chartX)
                {
                    case "branch_name":
                        chartXCol = "branch_no";
                        break;
                    default:
                        chartXCol = chartX;
                        break;
                }

                // A single procedure call; there is no totals row or count in the chart result.
                var rows = _dbHelper.ExecuteQueryAsDataTable(proName, CommandType.StoredProcedure, parameters);
                // The table, chart type, key column, label column, Y columns and Y title all go to
                // DataTableToChart, whose result is returned directly.
                var data = rows.DataTableToChart(request.ChartType, chartXCol, chartX, request.ChartY, request.ChartYTitle);
                return data;
            }
            catch (Exception ex)
            {
                // The error is logged with its exception before the message is handed back to the
                // caller.
                Logger.Error("获取销售达成率-门店(图形)错误", ex);
                // The caller sees Success false and the exception's message, with no chart data.
                return new ChartResponseModel { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 获取销售达成率-类别报表数据
        /// </summary>
        /// <param name="request">ReportQueryModel</param>
        public ReportResponseModel GetReportByClass(ReportQueryModel request)
        {
            // Same two-call flow as the branch table report, with a major-class filter added from
            // the TypeNo condition.
            var rules = request.Rules;
            //操作员
            var operId = EVMETORContext.Current.CurrentUser.OperId;
            //门店
            var branchNo = rules.GetQueryCondiction<string>("BranchNo");
            //年份
            var year = rules.GetQueryCondiction<string>("Year");
            //是否分页
            var enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            //URL
            var url = rules.GetQueryCondiction<string>("Url");
            //来自WebService的查询条件
            var filterQuery = rules.GetFilterQuery();
            //不分页
            bool isNotPagination = enablePagination != null && !enablePagination.IsTrue();
            //类型
            var typeNo = rules.GetQueryCondiction<string>("TypeNo");
            IReportWebService reportWebService = EVMETORContext.Current.Container.Get<IReportWebService>();
            // An empty procedure name again short-circuits to an empty response before any
            // database call.
            string proName = reportWebService.GetProNameByUrl(url);
            if (string.IsNullOrWhiteSpace(proName))
            {
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
            if (string.IsNullOrWhiteSpace(branchNo))
            {
                branchNo = "%";
            }
            // A blank class is sent as "%", like a blank branch.
            if (string.IsNullOrWhiteSpace(typeNo))
            {
                typeNo = "%";
            }
            //把查询条件封装为数据库的参数
            var pageId = 0;
            // @bigcls_no is added at the end, so entries 1 to 3 keep the indexes that the second
            // call updates. SqlClient cuts a class number longer than 12 characters to 12.
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@oper_id", operId){ SqlDbType=SqlDbType.VarChar,Size=4},
                new SqlParameter("@sum_flag", "0"){ SqlDbType=SqlDbType.VarChar},
                new SqlParameter("@page_id", pageId){ SqlDbType=SqlDbType.Int},
                new SqlParameter("@page_count", request.PageSize){ SqlDbType=SqlDbType.Int},
                new SqlParameter("@as_where", filterQuery){ SqlDbType=SqlDbType.VarChar,Size=8000},
                new SqlParameter("@branch_no", branchNo){ SqlDbType=SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                new SqlParameter("@oper_nm", year){ SqlDbType=SqlDbType.VarChar,Size=6},
                new SqlParameter("@bigcls_no", typeNo){ SqlDbType=SqlDbType.VarChar,Size=12}
            };
            // Summary call; its first row gives the count and totals, as in the branch report.
            DataTable retDataTable = _dbHelper.ExecuteQueryAsDataTable(proName, CommandType.StoredProcedure, parameters);
            if (retDataTable != null && retDataTable.Rows.Count > 0)
            {
                //获取总记录数
                var count = 0;
                // An unparsable flow_count leaves the count at 0.
                int.TryParse(retDataTable.Rows[0]["flow_count"].ToString(), out count);
                //查询明细并分页
                parameters[1].Value = "2";
                // Detail call for the requested page, on the same parameter array.
                parameters[2].Value = request.PageIndex;
                if (isNotPagination)
                {
                    // With pagination off, the page size equals the record count, so one page
                    // holds every row.
                    parameters[3].Value = count;
                }
                var rows = _dbHelper.ExecuteQueryAsDataTable(proName, CommandType.StoredProcedure, parameters);
                //返回合计
                string firstCol = "bigcls_name";
                Newtonsoft.Json.Linq.JObject total = new Newtonsoft.Json.Linq.JObject();
                total[firstCol] = "合计：";
                foreach (DataColumn column in retDataTable.Columns)
                {
                    //过滤掉第一列，从第二列开始设置。
                    if (column.ColumnName != firstCol)
                    {
                        // Blank values become "", and other values are parsed as JSON text.
                        total[column.ColumnName] = string.IsNullOrWhiteSpace(retDataTable.Rows[0][column.ColumnName].ToString())
                             ? "" : Newtonsoft.Json.Linq.JToken.Parse(retDataTable.Rows[0][column.ColumnName].ToString());

                    }
                }
                // Count, page rows and totals row, in the same shape as the branch report.
                return new ReportResponseModel(count, rows, new[] { total });
            }


            return new ReportResponseModel(0, new object[] { }, new object[] { });
        }
        /// <summary>
        /// 获取销售达成率-类别报表数据（分组）
        /// </summary>
        /// <param name="request">ChartQueryModel</param>
        public ChartResponseModel GetDataByClassForChart(ChartQueryModel request)
        {
            // Failures anywhere in the chart path are logged and returned as an unsuccessful
            // response.
            try
            {
                var rules = request.Rules;
                //操作员
                var operId = EVMETORContext.Current.CurrentUser.OperId;
                //门店
                var branchNo = rules.GetQueryCondiction<string>("BranchNo");
                //年份
                var year = rules.GetQueryCondiction<string>("Year");
                //是否分页
                var enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
                //大类
                var typeNo = rules.GetQueryCondiction<string>("TypeNo");
                //URL
                var url = rules.GetQueryCondiction<string>("Url");
                //来自WebService的查询条件
                var filterQuery = rules.GetFilterQuery();

                bool isNotPagination = enablePagination != null && !enablePagination.IsTrue();
                IReportWebService reportWebService = EVMETORContext.Current.Container.Get<IReportWebService>();
                string proName = reportWebService.GetProNameByUrl(url);
                if (string.IsNullOrWhiteSpace(branchNo))
                {
                    branchNo = "%";
                }
                // A blank class becomes "%", like a blank branch.
                if (string.IsNullOrWhiteSpace(typeNo))
                {
                    typeNo = "%";
                }
                //把查询条件封装为数据库的参数
                var pageId = 1;
                // Page 1 with int.MaxValue rows returns the whole detail set for the chart.
                var pageSize = int.MaxValue;
                SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@oper_id", operId){ SqlDbType=SqlDbType.VarChar,Size=4},
                    new SqlParameter("@sum_flag", "2"){ SqlDbType=SqlDbType.VarChar},
                    new SqlParameter("@page_id", pageId){ SqlDbType=SqlDbType.Int},
                    new SqlParameter("@page_count", pageSize){ SqlDbType=SqlDbType.Int},
                    new SqlParameter("@as_where", filterQuery){ SqlDbType=SqlDbType.VarChar,Size=8000},
                    new SqlParameter("@branch_no", branchNo){ SqlDbType=SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                    new SqlParameter("@oper_nm", year){ SqlDbType=SqlDbType.VarChar,Size=6},
                    new SqlParameter("@bigcls_no", typeNo){ SqlDbType=SqlDbType.VarChar,Size=12}
                };
                string chartXCol = string.Empty;
                //纠正下X轴参数名称
                var chartX = request.ChartX.Trim();
                // The class name axis is grouped by class number; any other axis uses the same
                // column for key and label.
                switch (chartX)
                {
                    case "bigcls_name":
                        chartXCol = "bigcls_no";
                        break;
                    default:
                        chartXCol = chartX;
                        break;
                }

                // One detail call with @sum_flag "2"; no count or totals are read.
                var rows = _dbHelper.ExecuteQueryAsDataTable(proName, CommandType.StoredProcedure, parameters);
                var data = rows.DataTableToChart(request.ChartType, chartXCol, chartX, request.ChartY, request.ChartYTitle);
                return data;
            }
            catch (Exception ex)
            {
                // The class chart has its own log message, separate from the branch and section
                // charts.
                Logger.Error("获取销售达成率-类别(图形)错误", ex);
                return new ChartResponseModel { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 获取销售达成率-课组报表数据
        /// </summary>
        /// <param name="request">ReportQueryModel</param>
        public ReportResponseModel GetReportByDept(ReportQueryModel request)
        {
            // Same two-call flow as the branch table report, with a section filter taken from the
            // SectionNo condition.
            var rules = request.Rules;
            //操作员
            var operId = EVMETORContext.Current.CurrentUser.OperId;
            //门店
            var branchNo = rules.GetQueryCondiction<string>("BranchNo");
            //年份
            var year = rules.GetQueryCondiction<string>("Year");
            //是否分页
            var enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            //课组
            var sectionNo = rules.GetQueryCondiction<string>("SectionNo");
            //URL
            var url = rules.GetQueryCondiction<string>("Url");
            //来自WebService的查询条件
            var filterQuery = rules.GetFilterQuery();
            //不分页
            bool isNotPagination = enablePagination != null && !enablePagination.IsTrue();
            IReportWebService reportWebService = EVMETORContext.Current.Container.Get<IReportWebService>();
            // A blank procedure name returns an empty response before any query.
            string proName = reportWebService.GetProNameByUrl(url);
            if (string.IsNullOrWhiteSpace(proName))
            {
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
            if (string.IsNullOrWhiteSpace(branchNo))
            {
                branchNo = "%";
            }
            // A blank section is sent as "%".
            if (string.IsNullOrWhiteSpace(sectionNo))
            {
                sectionNo = "%";
            }
            //把查询条件封装为数据库的参数
            var pageId = 0;
            // @bigdept_clsno sits before @oper_nm here, but entries 1 to 3 keep their places for
            // the index updates below. SqlClient cuts a section number longer than 4 characters to
            // 4.
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@oper_id", operId){ SqlDbType=SqlDbType.VarChar,Size=4},
                new SqlParameter("@sum_flag", "0"){ SqlDbType=SqlDbType.VarChar},
                new SqlParameter("@page_id", pageId){ SqlDbType=SqlDbType.Int},
                new SqlParameter("@page_count", request.PageSize){ SqlDbType=SqlDbType.Int},
                new SqlParameter("@as_where", filterQuery){ SqlDbType=SqlDbType.VarChar,Size=8000},
                new SqlParameter("@branch_no", branchNo){ SqlDbType=SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                new SqlParameter("@bigdept_clsno", sectionNo){ SqlDbType=SqlDbType.VarChar,Size=4},
                new SqlParameter("@oper_nm", year){ SqlDbType=SqlDbType.VarChar,Size=6}
            };
            // Summary call, whose first row holds the count and totals.
            DataTable retDataTable = _dbHelper.ExecuteQueryAsDataTable(proName, CommandType.StoredProcedure, parameters);
            if (retDataTable != null && retDataTable.Rows.Count > 0)
            {
                //获取总记录数
                var count = 0;
                // The count stays 0 when flow_count cannot be parsed.
                int.TryParse(retDataTable.Rows[0]["flow_count"].ToString(), out count);
                //查询明细并分页
                parameters[1].Value = "2";
                // The detail page is requested with the caller's page index, on the same
                // parameters.
                parameters[2].Value = request.PageIndex;
                if (isNotPagination)
                {
                    // Turning pagination off sets the page size to the full record count.
                    parameters[3].Value = count;
                }
                var rows = _dbHelper.ExecuteQueryAsDataTable(proName, CommandType.StoredProcedure, parameters);
                //返回合计
                string firstCol = "bigdept_clsname";
                Newtonsoft.Json.Linq.JObject total = new Newtonsoft.Json.Linq.JObject();
                total[firstCol] = "合计：";
                foreach (DataColumn column in retDataTable.Columns)
                {
                    //过滤掉第一列，从第二列开始设置。
                    if (column.ColumnName != firstCol)
                    {
                        // Blank summary values become "", and others must be valid JSON text to
                        // parse.
                        total[column.ColumnName] = string.IsNullOrWhiteSpace(retDataTable.Rows[0][column.ColumnName].ToString())
                             ? "" : Newtonsoft.Json.Linq.JToken.Parse(retDataTable.Rows[0][column.ColumnName].ToString());

                    }
                }
                // Count, page rows and totals row, as in the other table reports.
                return new ReportResponseModel(count, rows, new[] { total });
            }


            // Empty response when the summary query returns no rows.
            return new ReportResponseModel(0, new object[] { }, new object[] { });
        }
        /// <summary>
        /// 获取销售达成率-课组报表数据（分组）
        /// </summary>
        /// <param name="request">ChartQueryModel</param>
        public ChartResponseModel GetDataByDeptForChart(ChartQueryModel request)
        {
            // Exceptions in the section chart path turn into a failed response with the exception
            // message.
            try
            {
                var rules = request.Rules;
                //操作员
                var operId = EVMETORContext.Current.CurrentUser.OperId;
                //门店
                var branchNo = rules.GetQueryCondiction<string>("BranchNo");
                //年份
                var year = rules.GetQueryCondiction<string>("Year");
                //是否分页
                var enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
                //课组
                var sectionNo = rules.GetQueryCondiction<string>("SectionNo");
                //URL
                var url = rules.GetQueryCondiction<string>("Url");
                //来自WebService的查询条件
                var filterQuery = rules.GetFilterQuery();

                bool isNotPagination = enablePagination != null && !enablePagination.IsTrue();
                IReportWebService reportWebService = EVMETORContext.Current.Container.Get<IReportWebService>();
                string proName = reportWebService.GetProNameByUrl(url);
                if (string.IsNullOrWhiteSpace(branchNo))
                {
                    branchNo = "%";
                }
                // A blank section becomes "%", like a blank branch.
                if (string.IsNullOrWhiteSpace(sectionNo))
                {
                    sectionNo = "%";
                }
                //把查询条件封装为数据库的参数
                var pageId = 1;
                // The page size of int.MaxValue returns every row in one page.
                var pageSize = int.MaxValue;
                SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@oper_id", operId){ SqlDbType=SqlDbType.VarChar,Size=4},
                    new SqlParameter("@sum_flag", "2"){ SqlDbType=SqlDbType.VarChar},
                    new SqlParameter("@page_id", pageId){ SqlDbType=SqlDbType.Int},
                    new SqlParameter("@page_count", pageSize){ SqlDbType=SqlDbType.Int},
                    new SqlParameter("@as_where", filterQuery){ SqlDbType=SqlDbType.VarChar,Size=8000},
                    new SqlParameter("@branch_no", branchNo){ SqlDbType=SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                    new SqlParameter("@bigdept_clsno", sectionNo){ SqlDbType=SqlDbType.VarChar,Size=4},
                    new SqlParameter("@oper_nm", year){ SqlDbType=SqlDbType.VarChar,Size=6}
                };
                string chartXCol = string.Empty;
                //纠正下X轴参数名称
                var chartX = request.ChartX.Trim();
                // The section name axis is keyed by section number; any other axis keeps the same
                // name for both.
                switch (chartX)
                {
                    case "bigdept_clsname":
                        chartXCol = "bigdept_clsno";
                        break;
                    default:
                        chartXCol = chartX;
                        break;
                }

                // A single detail query; its rows go straight to the chart conversion.
                var rows = _dbHelper.ExecuteQueryAsDataTable(proName, CommandType.StoredProcedure, parameters);
                var data = rows.DataTableToChart(request.ChartType, chartXCol, chartX, request.ChartY, request.ChartYTitle);
                return data;
            }
            catch (Exception ex)
            {
                // The error is logged with the section chart's own message before the failure is
                // returned.
                Logger.Error("获取销售达成率-课组(图形)错误", ex);
                return new ChartResponseModel { Success = false, Message = ex.Message };
            }
        }
    }
}
