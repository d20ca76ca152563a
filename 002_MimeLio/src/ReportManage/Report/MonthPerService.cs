/*
 * Builds the monthly performance report by store, by category and by section, as paged grid data
 * or as chart series. Each report runs a stored procedure whose name is looked up from the
 * request's Url rule through IReportWebService. Grid methods call the procedure twice: first with
 * sum_flag 0 to get the total in flow_count and the footer, then with sum_flag 2 to get the rows.
 * The store methods build their parameters inline, while the category and section methods share
 * QueryReportByTypeData, which adds extra filter parameters based on the Url text. Chart methods
 * fetch all rows in one call, turn oper_date into yyyy-MM text, and return failures as an
 * unsuccessful ChartResponseModel instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo;
using AlvaTo.Models.BaseData;
using AlvaTo.Models;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;

namespace MimeLio.ReportManage.Report
{
    /// <summary>
    /// 本月业绩考核服务
    /// </summary>
    public class MonthPerService : ServiceBase, IMonthPerService
    {
        /// <summary>
        /// One database helper per service instance, used for every stored procedure call in this
        /// class.
        /// </summary>
        private IDatabaseHelper _dbHelper = InitDbHelper();

        #region 门店

        /// <summary>
        /// 按门店统计查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel GetReportByBranch(ReportQueryModel request)
        {
            // Query rules supply the store filter, the month, the pagination switch and the report
            // Url; the Url decides which stored procedure runs.
            var rules = request.Rules;
            string branchNo = rules.GetQueryCondiction<string>("BranchNo");
            string month = rules.GetQueryCondiction<string>("Month");
            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            string reportUrl = rules.GetQueryCondiction<string>("Url");

            string where = rules.GetFilterQuery();
            // Pagination is on only when EnablePagination is present and IsTrue reports it false;
            // when it is on, the data call's page_count is replaced with the total row count.
            bool isPagi = enablePagination != null && !enablePagination.IsTrue();

            var reportWebSer = EVMETORContext.Current.Container.Get<IReportWebService>();
            string procName = reportWebSer.GetProNameByUrl(reportUrl);
            // When no procedure is mapped to the Url, the result is an empty response with a zero
            // total, and the database is not queried.
            if (string.IsNullOrWhiteSpace(procName)) return new ReportResponseModel(0, new object[0], new object[0]);

            // An empty store filter becomes "%", which is sent as @branch_no in place of a single
            // store number.
            if (string.IsNullOrWhiteSpace(branchNo))
                branchNo = "%";
            if (!string.IsNullOrWhiteSpace(month))
            {
                // Month text in yyyy-MM form gets "-01" appended so Convert.ToDateTime can parse a
                // full date, and is then reformatted as six-digit yyyyMM; unparsable text throws
                // FormatException, which this method does not catch.
                var monthDate = Convert.ToDateTime(month + "-01");
                month = monthDate.ToString("yyyyMM");
            }

            // The count call asks for page 0. The same array is reused for the data call, which
            // overwrites entries by index, so the order @oper_id, @sum_flag, @page_id, @page_count
            // must stay as declared.
            int page_id = 0; //页数传 0 页
            SqlParameter[] parameters =
            {
                new SqlParameter("@oper_id", EVMETORContext.Current.CurrentUser.OperId) {SqlDbType = SqlDbType.VarChar, Size = 4},
                new SqlParameter("@sum_flag", "0") {SqlDbType = SqlDbType.VarChar}, // 判断是为掩码表还是为总计表 0为掩码表
              
                new SqlParameter("@page_id", page_id) {SqlDbType = SqlDbType.Int},
                new SqlParameter("@page_count", request.PageSize) {SqlDbType = SqlDbType.Int},
                new SqlParameter("@as_where", where) {SqlDbType = SqlDbType.VarChar, Size = 8000},
                new SqlParameter("@branch_no", branchNo) {SqlDbType = SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                new SqlParameter("@oper_nm", month) {SqlDbType = SqlDbType.VarChar, Size = 30},              
            };
            //取门店记录数
            DataTable dt = _dbHelper.ExecuteQueryAsDataTable(procName, CommandType.StoredProcedure, parameters) ;
            // Only a non-empty count result leads to the data call; a null or empty result returns
            // the zero-total response.
            if (dt != null && dt.Rows.Count > 0)
            {
                //记录数
                int vcount = 0;
                // The first row's flow_count is the total; if it is not an integer, TryParse
                // leaves vcount at 0.
                int.TryParse(dt.Rows[0]["flow_count"].ToString(), out vcount);

                //取门店数据列表
                parameters[1].Value = "2"; // 判断是为掩码表还是为总计表 2为实体表
                parameters[2].Value = request.PageIndex;
                // For example, with a total of 57, page_count becomes 57 instead of PageSize when
                // isPagi is true.
                if (isPagi)
                    parameters[3].Value = vcount;

                DataTable gmTable = _dbHelper.ExecuteQueryAsDataTable(procName, CommandType.StoredProcedure, parameters);
                // The total comes from the count call and the rows from the data call; the footer
                // is built from the count table with the oper_date column name passed in.
                return new ReportResponseModel(vcount, gmTable,
                    new object[] { CommonEnum.ToFooter(dt, "oper_date") });
            }
            return new ReportResponseModel(0, new object[0], new object[0]);
        }

        /// <summary>
        /// 按门店统计图形
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ChartResponseModel GetDataByBranchForChart(ChartQueryModel request)
        {
            // Any exception, such as an unparsable month or a database error, is logged and
            // returned as Success false with the exception message.
            try
            {
                var rules = request.Rules;
                string branchNo = rules.GetQueryCondiction<string>("BranchNo");
                string month = rules.GetQueryCondiction<string>("Month");
                string enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
                string reportUrl = rules.GetQueryCondiction<string>("Url");
                string where = rules.GetFilterQuery();

                var reportWebSer = EVMETORContext.Current.Container.Get<IReportWebService>();
                string procName = reportWebSer.GetProNameByUrl(reportUrl);

                if (string.IsNullOrWhiteSpace(branchNo))
                    branchNo = "%";

                if (!string.IsNullOrWhiteSpace(month))
                {
                    var monthDate = Convert.ToDateTime(month + "-01");
                    month = monthDate.ToString("yyyyMM");
                }

                // Charts take every row in one call: sum_flag 2, page 1 and page_count
                // int.MaxValue.
                SqlParameter[] parameters =
                {
                    new SqlParameter("@oper_id", EVMETORContext.Current.CurrentUser.OperId) {SqlDbType = SqlDbType.VarChar, Size = 4},
                    new SqlParameter("@sum_flag", "2") {SqlDbType = SqlDbType.VarChar}, // 判断是为掩码表还是为总计表 2为实体表
              
                    new SqlParameter("@page_id", 1) {SqlDbType = SqlDbType.Int},
                    new SqlParameter("@page_count", int.MaxValue) {SqlDbType = SqlDbType.Int},
                    new SqlParameter("@as_where", where) {SqlDbType = SqlDbType.VarChar, Size = 8000},
                    new SqlParameter("@branch_no", branchNo) {SqlDbType = SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                    new SqlParameter("@oper_nm", month) {SqlDbType = SqlDbType.VarChar, Size = 30},              
                };

                string selectWhere = string.Empty;
                // ChartX names the X-axis display column. For branch_name, the key column passed
                // as selectWhere is branch_no; any other column is its own key. A null ChartX
                // makes Trim throw, which the catch below turns into a failed response.
                var chartX = request.ChartX.Trim();
                switch (chartX)
                {
                    case "branch_name":
                        selectWhere = "branch_no";
                        break;
                    default:
                        selectWhere = chartX;
                        break;
                }
                //取门店记录数
                DataTable dt = _dbHelper.ExecuteQueryAsDataTable(procName, CommandType.StoredProcedure, parameters);
                // oper_date values become yyyy-MM strings so chart points are labelled by month
                // only.
                this.DataTableDateColumnFormat(dt,"oper_date", "yyyy-MM");
                var result = Utility.DataTableToChart(dt, request.ChartType, selectWhere
                    , chartX, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception ex)
            {
                // The message and exception go to the log; the caller gets only ex.Message.
                Logger.Error("获取本月业绩－门店(图形)错误", ex);
                return new ChartResponseModel()
                {
                    Success = false,
                    Message = ex.Message
                };
            }
        }

        /// <summary>
        /// DATATABLE日期类型数据格式化
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="columns"></param>
        /// <param name="format"></param>
        private void DataTableDateColumnFormat(DataTable dt, string columns, string format)
        {
            // A null table is left alone. In each row, the named column is rewritten only when it
            // is not DBNull and parses as a date; other values stay unchanged. The column must
            // exist, or the row indexer throws.
            if (dt == null) return;
            DateTime tmp = DateTime.Now;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string dateStr = dt.Rows[i][columns].ToString();
                if (dt.Rows[i][columns] != DBNull.Value && DateTime.TryParse(dateStr, out tmp))
                {
                    // The formatted text is stored back into the same cell, so a full date-time
                    // value becomes just its year and month in yyyy-MM form.
                    dt.Rows[i][columns] = tmp.ToString(format);
                }
            }
        }
        #endregion

        #region 类别
        /// <summary>
        /// 按类别统计查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel GetReportByType(ReportQueryModel request)
        {
            // sum_flag 判断是为掩码表还是为总计表 0为掩码表 1为总计 2为实体表
            DataTable dt = QueryReportByTypeData(request, CommonEnum.ReportFlag.ReportFlagMask.ToValue(), CommonEnum.ReportType.ReportTypeGrid.ToValue());

            // The first call uses the mask flag and supplies the total and the footer. A null
            // result, which QueryReportByTypeData returns when the Url has no procedure, gives the
            // empty response.
            if (dt != null && dt.Rows.Count > 0)
            {
                //记录数
                int vcount = 0;
                // A missing or non-integer flow_count leaves the total at 0, though the data call
                // below still runs.
                int.TryParse(dt.Rows[0]["flow_count"].ToString(), out vcount);
                //取门店数据列表
                DataTable gmTable = QueryReportByTypeData(request, CommonEnum.ReportFlag.ReportFlagEntity.ToValue(), CommonEnum.ReportType.ReportTypeGrid.ToValue());
                // The data call uses the entity flag; QueryReportByTypeData uses PageIndex and
                // PageSize only for this combination and only when pagination is on.
                return new ReportResponseModel(vcount, gmTable,
                    new object[] { CommonEnum.ToFooter(dt, "oper_date") });
            }
            return new ReportResponseModel(0, new object[0], new object[0]);
        }

        /// <summary>
        /// 按类别统计图形
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ChartResponseModel GetDataByTypeForChart(ChartQueryModel request)
        {
            try
            {
                string selectWhere = string.Empty;
                var chartX = request.ChartX.Trim();
                // For bigcls_name, the key column is bigcls_no; other X columns key on themselves.
                switch (chartX)
                {
                    case "bigcls_name":
                        selectWhere = "bigcls_no";
                        break;
                    default:
                        selectWhere = chartX;
                        break;
                }

                //取门店记录数
                DataTable dt = QueryReportByTypeData(request
                    , CommonEnum.ReportFlag.ReportFlagEntity.ToValue()
                    , CommonEnum.ReportType.ReportTypeChart.ToValue());
                // A null table from QueryReportByTypeData passes through this formatting step
                // untouched.
                this.DataTableDateColumnFormat(dt, "oper_date", "yyyy-MM");
                //取门店数据列表
                var result = Utility.DataTableToChart(dt, request.ChartType, selectWhere
                    , chartX, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception ex)
            {
                // Logged under a category-chart message and returned as a failed response with the
                // exception text.
                Logger.Error("获取本月业绩－类别(图形)错误", ex);
                return new ChartResponseModel()
                {
                    Success = false,
                    Message = ex.Message
                };
            }
        }
        #endregion

        #region 课组
        /// <summary>
        /// 按课组统计查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel GetReportBySection(ReportQueryModel request)
        {
            // sum_flag 判断是为掩码表还是为总计表 0为掩码表 1为总计 2为实体表
            DataTable dt = QueryReportByTypeData(request, CommonEnum.ReportFlag.ReportFlagMask.ToValue(), CommonEnum.ReportType.ReportTypeGrid.ToValue());

            // Same two-call flow as GetReportByType. The section filter is not chosen here;
            // QueryReportByTypeData adds it when it finds BySection in the Url.
            if (dt != null && dt.Rows.Count > 0)
            {
                //记录数
                int vcount = 0;
                int.TryParse(dt.Rows[0]["flow_count"].ToString(), out vcount);
                //取门店数据列表
                DataTable gmTable = QueryReportByTypeData(request, CommonEnum.ReportFlag.ReportFlagEntity.ToValue(), CommonEnum.ReportType.ReportTypeGrid.ToValue());
                return new ReportResponseModel(vcount, gmTable,
                    new object[] { CommonEnum.ToFooter(dt, "oper_date") });
            }
            return new ReportResponseModel(0, new object[0], new object[0]);
        }

        /// <summary>
        /// 按课组统计图形
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ChartResponseModel GetDataBySectionForChart(ChartQueryModel request)
        {
            try
            {
                string selectWhere = string.Empty;
                var chartX = request.ChartX.Trim();
                switch (chartX)
                {
                    // For bigdept_clsname, the key column is bigdept_clsno.
                    case "bigdept_clsname":
                        selectWhere = "bigdept_clsno";
                        break;
                    default:
                        selectWhere = chartX;
                        break;
                }

                //取门店记录数
                DataTable dt = QueryReportByTypeData(request
                    , CommonEnum.ReportFlag.ReportFlagEntity.ToValue()
                    , CommonEnum.ReportType.ReportTypeChart.ToValue());
                this.DataTableDateColumnFormat(dt, "oper_date", "yyyy-MM");
                //取门店数据列表
                var result = Utility.DataTableToChart(dt, request.ChartType, selectWhere
                    , chartX, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception ex)
            {
                // Logged under a section-chart message and returned as a failed response with the
                // exception text.
                Logger.Error("获取本月业绩－课组(图形)错误", ex);
                return new ChartResponseModel()
                {
                    Success = false,
                    Message = ex.Message
                };
            }
        }
        #endregion
        #region 辅助方法
        /// <summary>
        /// 查询报表数据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="sum_flag"> 0掩码; 2实体</param>
        /// <param name="is_chart">0表格; 1 图表</param>
        /// <returns></returns>
        private DataTable QueryReportByTypeData(ReportQueryModel request, int sum_flag, int is_chart)
        {
            try
            {
                var rules = request.Rules;
                string typeNo = rules.GetQueryCondiction<string>("TypeNo");
                string branchNo = rules.GetQueryCondiction<string>("BranchNo");
                string month = rules.GetQueryCondiction<string>("Month");
                string operId = EVMETORContext.Current.CurrentUser.OperId;
                string sectionNo = rules.GetQueryCondiction<string>("SectionNo");
                string enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
                string reportUrl = rules.GetQueryCondiction<string>("Url");
                // Here pagination counts as on unless EnablePagination is exactly "0", so a
                // missing value means paginate.
                bool isPagi = enablePagination != "0";
                if (string.IsNullOrWhiteSpace(branchNo))
                    branchNo = "%";

                var reportWebSer = EVMETORContext.Current.Container.Get<IReportWebService>();
                string procName = reportWebSer.GetProNameByUrl(reportUrl);
                // A null return tells the grid callers to send back the empty response.
                if (string.IsNullOrWhiteSpace(procName)) return null;

                List<SqlParameter> parameters = new List<SqlParameter>();

                //sum_flag 
                parameters.Add(new SqlParameter("@sum_flag", sum_flag.ToString()) { SqlDbType = SqlDbType.VarChar });
                //门店编号
                parameters.Add(new SqlParameter("@branch_no", branchNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });
                parameters.Add(new SqlParameter("@as_where", rules.GetFilterQuery()) { SqlDbType = SqlDbType.VarChar, Size = 8000 });
                //page
                if (!isPagi)
                {
                    // With pagination off, every call (mask or entity, grid or chart) asks for
                    // page 1 with no row limit.
                    parameters.Add(new SqlParameter("@page_id", "1") { SqlDbType = SqlDbType.Int });
                    parameters.Add(new SqlParameter("@page_count", int.MaxValue) { SqlDbType = SqlDbType.Int });
                }
                else if (sum_flag == CommonEnum.ReportFlag.ReportFlagEntity.ToValue()
                    && is_chart == CommonEnum.ReportType.ReportTypeGrid.ToValue())
                {
                    // Only the entity grid call with pagination on is paged; for example,
                    // PageIndex 3 and PageSize 20 request the third page of 20 rows.
                    parameters.Add(new SqlParameter("@page_id", request.PageIndex) { SqlDbType = SqlDbType.Int });
                    parameters.Add(new SqlParameter("@page_count", request.PageSize) { SqlDbType = SqlDbType.Int });
                }
                else
                {
                    // The remaining cases are the mask count call, which asks for page 0, and the
                    // chart call, which asks for page 1; both have no row limit.
                    if (is_chart == CommonEnum.ReportType.ReportTypeGrid.ToValue()) //表格 列表数据不分页
                    {
                        parameters.Add(new SqlParameter("@page_id", "0") { SqlDbType = SqlDbType.Int });
                    }
                    else
                    {
                        parameters.Add(new SqlParameter("@page_id", "1") { SqlDbType = SqlDbType.Int });
                    }

                    parameters.Add(new SqlParameter("@page_count", int.MaxValue) { SqlDbType = SqlDbType.Int });
                }

                //月份
                if (!string.IsNullOrWhiteSpace(month))
                {
                    // @oper_nm is added only when a month is given, and is converted to yyyyMM the
                    // same way as in the store method.
                    month = Convert.ToDateTime(month + "-01").ToString("yyyyMM");
                    parameters.Add(new SqlParameter("@oper_nm", month) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                }

                //按类别查询保存过程传“@bigcls_no”默认为“%”
                if (reportUrl.LastIndexOf("ByType") > 0)
                {
                    if (!string.IsNullOrEmpty(typeNo))
                    {
                        parameters.Add(new SqlParameter("@bigcls_no", typeNo) { SqlDbType = SqlDbType.VarChar, Size = 4 });
                    }
                    else
                    {
                        parameters.Add(new SqlParameter("@bigcls_no", "%") { SqlDbType = SqlDbType.VarChar, Size = 4 });
                    }
                }
                //按课组bigdept_no
                if (reportUrl.LastIndexOf("BySection") > 0)
                {
                    // Like the category filter, the section filter is added only for Urls
                    // containing BySection after position 0, and an empty SectionNo sends "%".
                    if (!string.IsNullOrEmpty(sectionNo))
                    {
                        parameters.Add(new SqlParameter("@bigdept_clsno", sectionNo) { SqlDbType = SqlDbType.VarChar, Size = 4 });
                    }
                    else
                    {
                        parameters.Add(new SqlParameter("@bigdept_clsno", "%") { SqlDbType = SqlDbType.VarChar, Size = 4 });
                    }
                }

                //操作员
                parameters.Add(new SqlParameter("@oper_id", operId) { SqlDbType = SqlDbType.VarChar, Size = 4 });
                // SqlClient binds stored procedure parameters by name, so the order in which they
                // were added does not matter.
                var dt = _dbHelper.ExecuteQueryAsDataTable(procName, CommandType.StoredProcedure, parameters.ToArray());
               
                return dt;
            }
            catch (Exception)
            {

                // The exception is rethrown unchanged: the chart callers' catch blocks log it, and
                // the grid callers let it propagate.
                throw;
            }

        }
        #endregion
    }
}
