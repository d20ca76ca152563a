/*
 * Builds the table and chart data for the branch and market sales reports. Each public method
 * first looks up a stored procedure name from the request's Url rule. It then binds the period and
 * branch rules as SqlParameters on an SHParameterModel and runs the procedure through the shared
 * _dbHelper. Simpler reports hand the result to SHParameterModel.GetTableData, or pass the raw
 * result to Utility.DataTableToChart. The history, full-year and item promotion reports instead
 * pivot the rows into one row per branch or item, with prefixed columns and a JSON footer, and
 * their charts rebuild one measure picked from the ChartY name. Every public method catches all
 * exceptions, logs them, and returns an empty report or a failed chart rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using EVMETOR.Core.Data;
using AlvaTo.Models.BaseData;
using AlvaTo.Utils;
using static AlvaTo.CommonEnum;
using AlvaTo.Models;
using System.Data.SqlClient;
using AlvaTo.ReportManage.Report;
using Newtonsoft.Json.Linq;
using AutoMapper;

namespace MimeLio.ReportManage.Report
{
    /// <summary>
    /// All public methods keep the same order: resolve the procedure name, stop early when it is
    /// blank, add the parameters to s.Parameters, then call s.GetParameters() for the query. The
    /// table methods that pivot run the same procedure twice and switch ReportFlag to 分页 between
    /// the two calls. In this code that switch is the only change to the model between the two
    /// passes.
    /// </summary>
    public class BranchQueryService : ServiceBase, IBranchQueryService
    {
        #region 公共方法
        /// <summary>
        /// Created by InitDbHelper when a service instance is built. A field initializer can only
        /// call static members, so InitDbHelper is static. The helper is then shared by every
        /// method of that instance for all of its procedure calls.
        /// </summary>
        private IDatabaseHelper _dbHelper = InitDbHelper();

        /// <summary>  
        /// (门店&市场)历年销售汇总表
        /// </summary>
        public ReportResponseModel GetHistoryYearData(ReportQueryModel request)
        {
            // Anything thrown while querying or pivoting is logged in the catch and turned into a
            // response with count 0 and empty arrays, so a caller sees a failure the same way as a
            // report with no data.
            try
            {
                // The two-argument constructor takes the request and the current operator's id. It
                // leaves ReportFlag as the constructor sets it, and the first query below runs
                // with that value.
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId);
                s.ProName = GetProName(request);
                // A blank name means no procedure is mapped to the request's Url. The method then
                // returns the empty response before any parameter is added or any query is run.
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ReportResponseModel(0, new object[] { }, new object[] { });

                //开始时间
                var rules = request.Rules;
                // The Year rule is read as a string. Its value is bound as-is; nothing here checks
                // its format or whether it is present.
                var beginDate = rules.GetQueryCondiction<string>("Year", false);
                // Size 4 limits the value sent to four characters. A four-digit year passes whole,
                // while a longer string is cut to its first four characters. The chart method for
                // this report binds the same rule with Size 30.
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 4 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                // The BranchNo rule is bound under the name @bigcls_no here and in
                // GetHistoryYearForChart, while the other reports use @branch_no. The procedure
                // behind this report must therefore declare @bigcls_no. Size 12 caps the value at
                // twelve characters.
                s.Parameters.Add(new SqlParameter("@bigcls_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = 12 });


                // First pass. Below, only the first row's flow_count and the month-filtered rows
                // used for the footer are read from this result.
                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                // A null or empty first result skips the second query and the whole pivot, and
                // falls through to the empty response at the end of the try block.
                if (dtRes != null && dtRes.Rows.Count > 0)
                {
                    int count = 0;
                    // flow_count is read from the first row only. TryParse leaves count at 0 when
                    // the value is DBNull or not an integer, so the response then reports zero in
                    // total even if the table below holds rows.
                    int.TryParse(dtRes.Rows[0]["flow_count"].ToString(), out count);
                    // Second pass after ReportFlag is switched to 分页. Its rows feed the pivoted
                    // table, while the footer keeps reading the first result, so the body and the
                    // footer come from different row sets.
                    s.ReportFlag = ReportFlag.分页;
                    DataTable dtRes_S = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                    //创建列表头
                    DataTable dt = new DataTable();
                    // Fixed key columns come first. branch_no and branch_name are filled per
                    // branch below, and year_no is filled from the month rows.
                    dt.Columns.Add("branch_no", typeof(string));
                    dt.Columns.Add("branch_name", typeof(string));
                    dt.Columns.Add("year_no", typeof(string));
                    dt.Columns.Add("month_no", typeof(string));
                    // Twelve months times eight measures gives 96 decimal columns. They are named
                    // with the unpadded month number: month 1 yields 1_pos_amt through
                    // 1_pos_sum_ratio, and month 12 yields 12_pos_amt through 12_pos_sum_ratio.
                    for (int d = 1; d < 13; d++)
                    {
                        dt.Columns.Add(d + "_pos_amt", typeof(decimal));
                        dt.Columns.Add(d + "_pos_amt_ratio", typeof(decimal));
                        dt.Columns.Add(d + "_pos_profit", typeof(decimal));
                        dt.Columns.Add(d + "_pos_profit_ratio", typeof(decimal));
                        dt.Columns.Add(d + "_pos_profit_rate", typeof(decimal));
                        dt.Columns.Add(d + "_pos_profit_rate_ratio", typeof(decimal));
                        dt.Columns.Add(d + "_pos_sum", typeof(decimal));
                        dt.Columns.Add(d + "_pos_sum_ratio", typeof(decimal));
                    }

                    // The pivot produces one output row per distinct branch_no. LINQ GroupBy keeps
                    // groups in the order their first row appears in dtRes_S, so branch order
                    // follows the procedure's row order.
                    var result = from r in dtRes_S.Rows.Cast<DataRow>() group r by r["branch_no"] into g select g;
                    foreach (var gitem in result)
                    {
                        DataRow dr = dt.NewRow();
                        dr["branch_no"] = gitem.Key;
                        for (int d = 1; d < 13; d++)
                        {
                            // Rows for each month are looked up again by filter expression over
                            // dtRes_S rather than taken from the group. The procedure's month_no
                            // is two characters, so d is padded: d = 3 becomes '03', while d = 11
                            // stays '11'. The column names, by contrast, use the unpadded d.
                            DataRow[] drs = dtRes_S.Select("branch_no='" + gitem.Key.ToString() + "' and month_no='" + d.ToString().PadLeft(2, '0') + "'");
                            if (drs.Length > 0)
                            {
                                // branch_name is copied only when non-blank, so a month with a
                                // blank name does not erase a name set by an earlier month. The
                                // last month with a non-blank name wins.
                                if (!String.IsNullOrWhiteSpace(Utility.GetColumnValueToString(drs, "branch_name")))
                                    dr["branch_name"] = drs[0]["branch_name"].ToString();
                                // year_no is overwritten by each month that has rows, so the value
                                // from the last such month, in month order, is the one that
                                // remains.
                                dr["year_no"] = Utility.GetColumnValueToString(drs, "year_no");
                            }
                            // The measure cells are assigned even when drs is empty, so a month
                            // without rows gets whatever Utility.GetColumnValue returns for an
                            // empty array. All eight measures for month d are taken from the same
                            // drs.
                            dr[d + "_pos_amt"] = Utility.GetColumnValue(drs, "pos_amt");
                            dr[d + "_pos_amt_ratio"] = Utility.GetColumnValue(drs, "pos_amt_ratio");
                            dr[d + "_pos_profit"] = Utility.GetColumnValue(drs, "pos_profit");
                            dr[d + "_pos_profit_ratio"] = Utility.GetColumnValue(drs, "pos_profit_ratio");
                            dr[d + "_pos_profit_rate"] = Utility.GetColumnValue(drs, "pos_profit_rate");
                            dr[d + "_pos_profit_rate_ratio"] = Utility.GetColumnValue(drs, "pos_profit_rate_ratio");
                            dr[d + "_pos_sum"] = Utility.GetColumnValue(drs, "pos_sum");
                            dr[d + "_pos_sum_ratio"] = Utility.GetColumnValue(drs, "pos_sum_ratio");
                        }
                        // The row is added only after all twelve months are filled, so each branch
                        // appears once in dt.
                        dt.Rows.Add(dr);
                    }

                    // The footer is a JSON object rather than a DataRow. It is sent as the
                    // response's third argument, with isFooter marking it and branch_name holding
                    // the total label.
                    JObject jFooter = new JObject();
                    jFooter["branch_name"] = "合计：";
                    jFooter["isFooter"] = true;

                    for (int d = 1; d < 13; d++)
                    {
                        // Unlike the body lookup, this filter has no branch condition, so drb
                        // holds every first-pass row for the month across all branches. Only the
                        // pos_amt, pos_profit and pos_sum measures get footer values; the ratio
                        // and rate columns are left out of the footer.
                        DataRow[] drb = dtRes.Select(" month_no='" + d.ToString().PadLeft(2, '0') + "'");
                        // The value is turned into text and re-parsed by JToken.Parse, so that
                        // text must be a JSON literal such as 1520.75. Text that is not valid JSON
                        // throws, and the whole report then ends in the catch as an empty
                        // response.
                        jFooter[d + "_pos_amt"] = JToken.Parse(Utility.GetColumnValue(drb, "pos_amt").ToString());
                        jFooter[d + "_pos_profit"] = JToken.Parse(Utility.GetColumnValue(drb, "pos_profit").ToString());
                        jFooter[d + "_pos_sum"] = JToken.Parse(Utility.GetColumnValue(drb, "pos_sum").ToString());
                    }
                    // count comes from the first pass's flow_count, while dt comes from the second
                    // pass.
                    return new ReportResponseModel(count, dt, new object[] { jFooter });
                }

                // Reached when the first pass returned null or no rows.
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店历年销售汇总表数据（表格）错误", ex);
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
        }

        /// <summary>
        /// (门店&市场)历年销售汇总表图表
        /// </summary>
        public ChartResponseModel GetHistoryYearForChart(ChartQueryModel request)
        {
            // Failures in this method are logged and returned as Success = false, with the
            // exception's message in Message.
            try
            {
                string branch_no = string.Empty;
                // Trim runs before the switch, so ' branch_name ' with surrounding spaces still
                // matches. A null ChartX throws here and ends in the catch.
                string chartX = request.ChartX.Trim();
                // When the X axis is branch_name, branch_no is passed to DataTableToChart as the
                // key column alongside chartX. Any other axis name is passed in both positions.
                switch (chartX)
                {
                    case "branch_name":
                        branch_no = "branch_no";
                        break;
                    default:
                        branch_no = chartX;
                        break;
                }

                // Unlike the table method, this model is built with ReportFlag.分页 and
                // ReportType.图形 from the start, and the procedure runs only once.
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId, ReportFlag.分页, ReportType.图形);

                // GetProName takes a ReportQueryModel, so ChartQueryModel must be convertible to
                // that type for this call to compile.
                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ChartResponseModel() { Success = false, Message = "过程不存在！" };

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Year", false);
                // Size 30 here, against 4 in GetHistoryYearData, so a Year value longer than four
                // characters reaches the procedure uncut only from the chart.
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                // Bound as @bigcls_no, matching the table method of this report.
                s.Parameters.Add(new SqlParameter("@bigcls_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = 12 });

                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                // Only a null result is rejected. An empty table still runs through the loop and
                // is handed to DataTableToChart with no rows.
                if (dtRes != null)
                {

                    DataTable dt = new DataTable();
                    // The chart table keeps the subtotal flag and both branch keys, plus one value
                    // column added below.
                    dt.Columns.Add("ISSUBTOTALROW", typeof(string));
                    dt.Columns.Add("branch_no", typeof(string));
                    dt.Columns.Add("branch_name", typeof(string));

                    // ChartY names one pivoted column such as 3_pos_amt. IndexOf('_') is 1, so
                    // strmonth_no is '3' and col_name is 'pos_amt'. A ChartY without '_' makes
                    // IndexOf return -1 and Substring throw, which the catch turns into a failed
                    // chart.
                    string strmonth_no = request.ChartY.Substring(0, request.ChartY.IndexOf('_'));
                    string col_name = request.ChartY.Substring(request.ChartY.IndexOf('_') + 1);
                    // The chart table carries only that one measure, named without the month
                    // prefix. For that reason DataTableToChart below receives col_name rather than
                    // ChartY.
                    dt.Columns.Add(col_name, typeof(decimal));
                    // '3' is padded to '03' to match the procedure's two-character month_no. A
                    // two-digit month such as '12' is left unchanged.
                    var rs = dtRes.Select(" month_no='" + strmonth_no.PadLeft(2, '0') + "'");
                    var result = from r in rs.Cast<DataRow>() group r by r["branch_no"] into g select g;

                    foreach (var gitem in result)
                    {
                        DataRow dr = dt.NewRow();
                        dr["branch_no"] = gitem.Key;
                        // Re-selecting by branch and month returns the same rows as the group
                        // itself, because rs was already limited to that month.
                        DataRow[] drs = dtRes.Select("branch_no='" + gitem.Key.ToString() + "' and month_no='" + strmonth_no.PadLeft(2, '0') + "'");
                        if (drs.Length > 0)
                        {
                            if (!String.IsNullOrWhiteSpace(Utility.GetColumnValueToString(drs, "branch_name")))
                                dr["branch_name"] = drs[0]["branch_name"].ToString();

                            // ISSUBTOTALROW is copied through from the procedure's rows, so the
                            // chart table carries the same flag value the procedure returned for
                            // that branch.
                            dr["ISSUBTOTALROW"] = Utility.GetColumnValueToString(drs, "ISSUBTOTALROW");
                        }
                        // Set even when drs is empty, using whatever GetColumnValue returns for no
                        // rows.
                        dr[col_name] = Utility.GetColumnValue(drs, col_name);
                        dt.Rows.Add(dr);
                    }

                    // branch_no holds the key column chosen in the switch above and chartX the
                    // axis column. col_name is the single value column of dt.
                    ChartResponseModel resultModel = Utility.DataTableToChart(dt, request.ChartType, branch_no, chartX, col_name, request.ChartYTitle);
                    return resultModel;
                }
                // Reached only when dtRes is null. This default model is returned as constructed,
                // without setting Success or Message.
                return new ChartResponseModel();
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店历年销售汇总表数据（图形）错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// (门店&市场)年度经营情况
        /// </summary>
        public ReportResponseModel GetAnnualBusinessData(ReportQueryModel request)
        {
            // Same catch behaviour as the other table methods: the error is logged, and the
            // response is empty with count 0.
            try
            {
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId);
                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ReportResponseModel(0, new object[] { }, new object[] { });

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Year", false);
                // Year is bound as @beginDate with Size 30, so a value of up to thirty characters
                // is sent whole.
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                // The branch parameter length follows SystemJoinContext.Current.BranchLength, so a
                // BranchNo longer than the configured branch code length is cut to that length
                // when sent.
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // Querying, counting and shaping are all left to SHParameterModel.GetTableData,
                // which is given the helper and a column name. The branch reports pass branch_name
                // here, while the class reports pass cls_name.
                return s.GetTableData(_dbHelper, "branch_name");
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店年度经营情况表数据（表格）错误", ex);
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
        }

        /// <summary>
        /// (门店&市场)年度经营情况图表
        /// </summary>
        public ChartResponseModel GetAnnualBusinessForChart(ChartQueryModel request)
        {
            try
            {
                string branch_no = string.Empty;
                string chartX = request.ChartX.Trim();
                // Same axis mapping as the history chart: branch_name maps to branch_no, and
                // anything else passes through.
                switch (chartX)
                {
                    case "branch_name":
                        branch_no = "branch_no";
                        break;
                    default:
                        branch_no = chartX;
                        break;
                }

                // Built with 分页 and 图形 directly; this chart runs the procedure once with no pivot.
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId, ReportFlag.分页, ReportType.图形);

                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ChartResponseModel() { Success = false, Message = "过程不存在！" };

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Year", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // The raw procedure result and the full ChartY name go straight to
                // DataTableToChart. No table is rebuilt here, so ChartY must name a column that
                // the procedure itself returns.
                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                ChartResponseModel resultModel = Utility.DataTableToChart(dtRes, request.ChartType, branch_no, chartX, request.ChartY, request.ChartYTitle);
                return resultModel;
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店年度经营情况表数据（图形）错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// (门店&市场)年度类别销售汇总表
        /// </summary>
        public ReportResponseModel GetAnnualClsData(ReportQueryModel request)
        {
            try
            {
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId);
                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ReportResponseModel(0, new object[] { }, new object[] { });

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Year", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                // Binding is identical to GetAnnualBusinessData. Only the procedure found through
                // the Url rule and the column name handed on below differ.
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // This class report passes cls_name rather than the branch_name used by the branch
                // reports.
                return s.GetTableData(_dbHelper, "cls_name");
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店年度类别销售汇总表数据（表格）错误", ex);
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
        }

        /// <summary>
        /// (门店&市场)年度类别销售汇总表图表
        /// </summary>
        public ChartResponseModel GetAnnualClsForChart(ChartQueryModel request)
        {
            try
            {
                string cls_name = string.Empty;
                string chartX = request.ChartX.Trim();
                // For the class chart, the name axis cls_name maps to the key column cls_code.
                // Other axes pass through unchanged.
                switch (chartX)
                {
                    case "cls_name":
                        cls_name = "cls_code";
                        break;
                    default:
                        cls_name = chartX;
                        break;
                }

                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId, ReportFlag.分页, ReportType.图形);

                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ChartResponseModel() { Success = false, Message = "过程不存在！" };

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Year", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // As in GetAnnualBusinessForChart, the unmodified result goes to DataTableToChart
                // along with the full ChartY name.
                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                ChartResponseModel resultModel = Utility.DataTableToChart(dtRes, request.ChartType, cls_name, chartX, request.ChartY, request.ChartYTitle);
                return resultModel;
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店年度类别销售汇总表数据（图形）错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// (门店&市场)全年经营情况表
        /// </summary>
        public ReportResponseModel GetYearBusinessData(ReportQueryModel request)
        {
            try
            {
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId);
                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ReportResponseModel(0, new object[] { }, new object[] { });

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Year", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // Same two-pass layout as GetHistoryYearData: the first pass supplies flow_count
                // and the footer, and the second pass, run after the switch to 分页, supplies the
                // pivoted rows.
                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                if (dtRes != null && dtRes.Rows.Count > 0)
                {
                    int count = 0;
                    // Falls back to 0 when flow_count does not parse, exactly as in
                    // GetHistoryYearData.
                    int.TryParse(dtRes.Rows[0]["flow_count"].ToString(), out count);
                    s.ReportFlag = ReportFlag.分页;
                    DataTable dtRes_S = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                    //创建列表头
                    DataTable dt = new DataTable();
                    dt.Columns.Add("branch_no", typeof(string));
                    dt.Columns.Add("branch_name", typeof(string));
                    dt.Columns.Add("year_no", typeof(string));
                    dt.Columns.Add("month_no", typeof(string));
                    // Five measures per month gives 60 decimal columns, from 1_pos_amt up to
                    // 12_profit_rate, with the same unpadded month numbers in the names.
                    for (int d = 1; d < 13; d++)
                    {
                        dt.Columns.Add(d + "_pos_amt", typeof(decimal));
                        dt.Columns.Add(d + "_amt_percentage", typeof(decimal));
                        dt.Columns.Add(d + "_pos_profit", typeof(decimal));
                        dt.Columns.Add(d + "_profit_percentage", typeof(decimal));
                        dt.Columns.Add(d + "_profit_rate", typeof(decimal));
                    }

                    var result = from r in dtRes_S.Rows.Cast<DataRow>() group r by r["branch_no"] into g select g;
                    foreach (var gitem in result)
                    {
                        DataRow dr = dt.NewRow();
                        dr["branch_no"] = gitem.Key;
                        for (int d = 1; d < 13; d++)
                        {
                            // The lookup is padded the same way: d = 7 looks for month_no '07'.
                            DataRow[] drs = dtRes_S.Select("branch_no='" + gitem.Key.ToString() + "' and month_no='" + d.ToString().PadLeft(2, '0') + "'");
                            if (drs.Length > 0)
                            {
                                // Only branch_name is taken from the month rows in this report,
                                // and only when it is non-blank.
                                if (!String.IsNullOrWhiteSpace(Utility.GetColumnValueToString(drs, "branch_name")))
                                    dr["branch_name"] = drs[0]["branch_name"].ToString();
                            }
                            // The source column names here have no pos_ prefix for the percentage
                            // and rate measures. The target column is d plus '_' plus the source
                            // name, for example 4_amt_percentage.
                            dr[d + "_pos_amt"] = Utility.GetColumnValue(drs, "pos_amt");
                            dr[d + "_amt_percentage"] = Utility.GetColumnValue(drs, "amt_percentage");
                            dr[d + "_pos_profit"] = Utility.GetColumnValue(drs, "pos_profit");
                            dr[d + "_profit_percentage"] = Utility.GetColumnValue(drs, "profit_percentage");
                            dr[d + "_profit_rate"] = Utility.GetColumnValue(drs, "profit_rate");
                        }
                        dt.Rows.Add(dr);
                    }

                    JObject jFooter = new JObject();
                    jFooter["branch_name"] = "合计：";
                    jFooter["isFooter"] = true;

                    for (int d = 1; d < 13; d++)
                    {
                        // Footer totals cover only pos_amt and pos_profit. The percentage and rate
                        // columns get no footer value. Each value must again parse as JSON, or the
                        // method ends in the catch.
                        DataRow[] drb = dtRes.Select(" month_no='" + d.ToString().PadLeft(2, '0') + "'");
                        jFooter[d + "_pos_amt"] = JToken.Parse(Utility.GetColumnValue(drb, "pos_amt").ToString());
                        jFooter[d + "_pos_profit"] = JToken.Parse(Utility.GetColumnValue(drb, "pos_profit").ToString());
                    }
                    // The count again comes from the first pass, and the table from the second.
                    return new ReportResponseModel(count, dt, new object[] { jFooter });
                }

                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店全年经营情况表数据（表格）错误", ex);
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
        }

        /// <summary>
        /// (门店&市场)全年经营情况图表
        /// </summary>
        public ChartResponseModel GetYearBusinessForChart(ChartQueryModel request)
        {
            try
            {
                string branch_no = string.Empty;
                string chartX = request.ChartX.Trim();
                // Axis mapping is the same as for the other branch charts.
                switch (chartX)
                {
                    case "branch_name":
                        branch_no = "branch_no";
                        break;
                    default:
                        branch_no = chartX;
                        break;
                }

                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId, ReportFlag.分页, ReportType.图形);

                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ChartResponseModel() { Success = false, Message = "过程不存在！" };

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Year", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // A single pass with the chart flags set by the constructor. The ChartY split
                // below picks one month and one measure from this result.
                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                if (dtRes != null)
                {
                    DataTable dt = new DataTable();
                    dt.Columns.Add("ISSUBTOTALROW", typeof(string));
                    dt.Columns.Add("branch_no", typeof(string));
                    dt.Columns.Add("branch_name", typeof(string));

                    // Same ChartY split as the history chart: 12_profit_rate gives month '12' and
                    // column 'profit_rate', and '12' needs no padding.
                    string strmonth_no = request.ChartY.Substring(0, request.ChartY.IndexOf('_'));
                    string col_name = request.ChartY.Substring(request.ChartY.IndexOf('_') + 1);
                    dt.Columns.Add(col_name, typeof(decimal));
                    // Only that month's rows are grouped, so each branch becomes at most one chart
                    // point.
                    var rs = dtRes.Select(" month_no='" + strmonth_no.PadLeft(2, '0') + "'");
                    var result = from r in rs.Cast<DataRow>() group r by r["branch_no"] into g select g;

                    foreach (var gitem in result)
                    {
                        DataRow dr = dt.NewRow();
                        dr["branch_no"] = gitem.Key;
                        DataRow[] drs = dtRes.Select("branch_no='" + gitem.Key.ToString() + "' and month_no='" + strmonth_no.PadLeft(2, '0') + "'");
                        if (drs.Length > 0)
                        {
                            if (!String.IsNullOrWhiteSpace(Utility.GetColumnValueToString(drs, "branch_name")))
                                dr["branch_name"] = drs[0]["branch_name"].ToString();

                            dr["ISSUBTOTALROW"] = Utility.GetColumnValueToString(drs, "ISSUBTOTALROW");
                        }
                        dr[col_name] = Utility.GetColumnValue(drs, col_name);
                        dt.Rows.Add(dr);
                    }

                    // DataTableToChart receives the measure name without its month prefix, because
                    // that is the only value column in dt.
                    ChartResponseModel resultModel = Utility.DataTableToChart(dt, request.ChartType, branch_no, chartX, col_name, request.ChartYTitle);
                    return resultModel;
                }
                return new ChartResponseModel();
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店全年经营情况表数据（图形）错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// (门店&市场)成交流水表（月）
        /// </summary>
        public ReportResponseModel GetSaleMonthData(ReportQueryModel request)
        {
            try
            {
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId);
                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ReportResponseModel(0, new object[] { }, new object[] { });

                //开始时间
                var rules = request.Rules;
                // This report filters by the Month rule and binds it as @yearmonth rather than
                // @beginDate.
                var beginDate = rules.GetQueryCondiction<string>("Month", false);
                s.Parameters.Add(new SqlParameter("@yearmonth", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // Shaping is delegated to GetTableData with branch_name, as in the other branch
                // reports.
                return s.GetTableData(_dbHelper, "branch_name");
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店全年经营情况表数据（表格）错误", ex);
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
        }

        /// <summary>
        /// (门店&市场)成交流水表（月）图表
        /// </summary>
        public ChartResponseModel GetSaleMonthForChart(ChartQueryModel request)
        {
            try
            {
                string branch_no = string.Empty;
                string chartX = request.ChartX.Trim();
                switch (chartX)
                {
                    case "branch_name":
                        branch_no = "branch_no";
                        break;
                    default:
                        branch_no = chartX;
                        break;
                }

                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId, ReportFlag.分页, ReportType.图形);

                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ChartResponseModel() { Success = false, Message = "过程不存在！" };

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Month", false);
                // Bound as @yearmonth, the same as the table method of this report.
                s.Parameters.Add(new SqlParameter("@yearmonth", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // No pivot: the result and the full ChartY name are passed through unchanged.
                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                ChartResponseModel resultModel = Utility.DataTableToChart(dtRes, request.ChartType, branch_no, chartX, request.ChartY, request.ChartYTitle);
                return resultModel;
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店全年经营情况表数据（图形）错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// (门店&市场)月度促销商品销售统计表
        /// </summary>
        public ReportResponseModel GetItemPromotionData(ReportQueryModel request)
        {
            try
            {
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId);
                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ReportResponseModel(0, new object[] { }, new object[] { });

                //开始日期
                var rules = request.Rules;
                // The promotion report takes both a beginDate and an endDate rule, each bound as
                // VarChar with Size 30.
                var beginDate = rules.GetQueryCondiction<string>("beginDate", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //结束日期
                var endDate = rules.GetQueryCondiction<string>("endDate", false);
                s.Parameters.Add(new SqlParameter("@endDate", endDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                // Collects the trimmed branch codes in group order and returns them as the
                // response's fourth argument. Only this report's response carries that list.
                List<string> listBranch = new List<string>();
                if (dtRes != null && dtRes.Rows.Count > 0)
                {
                    int count = 0;
                    // The total count comes from the first pass, with 0 when flow_count does not
                    // parse.
                    int.TryParse(dtRes.Rows[0]["flow_count"].ToString(), out count);
                    //返回表格数据，数据表还需要转置
                    s.ReportFlag = ReportFlag.分页;
                    // The second pass feeds a transposed table: items become rows, and each branch
                    // becomes a pair of columns.
                    DataTable dtRes_S = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                    //创建列表头
                    DataTable dt = new DataTable();
                    dt.Columns.Add("item_name", typeof(string));
                    dt.Columns.Add("item_no", typeof(string));

                    //分组门店
                    var branchGroup = from r in dtRes_S.Rows.Cast<DataRow>() group r by r["branch_no"] into g select g;
                    foreach (var itemBranch in branchGroup)
                    {
                        listBranch.Add(itemBranch.Key.ToString().Trim());
                        // Column names use the trimmed key, so branch '0012' gives 0012_pos_amt
                        // and 0012_pos_stock. Two keys that trim to the same text would add the
                        // same column name twice, which DataTable rejects with a
                        // DuplicateNameException that lands in the catch.
                        dt.Columns.Add(itemBranch.Key.ToString().Trim() + "_pos_amt", typeof(decimal));
                        dt.Columns.Add(itemBranch.Key.ToString().Trim() + "_pos_stock", typeof(decimal));
                    }

                    // One row per distinct item_no, in the order each item first appears in
                    // dtRes_S.
                    var result = from r in dtRes_S.Rows.Cast<DataRow>() group r by r["item_no"] into g select g;
                    foreach (var gitem in result)
                    {
                        DataRow dr = dt.NewRow();
                        dr["item_no"] = gitem.Key;
                        foreach (var itemBranch in branchGroup)
                        {
                            // The filter uses the untrimmed group key so it matches the raw
                            // branch_no values, while the column names below use the trimmed key.
                            DataRow[] drs = dtRes_S.Select("branch_no='" + itemBranch.Key.ToString() + "' and item_no='" + gitem.Key.ToString() + "'");
                            if (drs.Length > 0)
                            {
                                // item_name is taken from any branch that has a non-blank name.
                                // When several branches have one, the last branch in group order
                                // wins.
                                if (!String.IsNullOrWhiteSpace(Utility.GetColumnValueToString(drs, "item_name")))
                                    dr["item_name"] = drs[0]["item_name"].ToString();
                            }
                            // A branch with no row for this item still has both of its cells
                            // assigned, from GetColumnValue on an empty array.
                            dr[itemBranch.Key.ToString().Trim() + "_pos_amt"] = Utility.GetColumnValue(drs, "pos_amt");
                            dr[itemBranch.Key.ToString().Trim() + "_pos_stock"] = Utility.GetColumnValue(drs, "pos_stock");
                        }
                        dt.Rows.Add(dr);
                    }

                    JObject jFooter = new JObject();
                    jFooter["item_name"] = "合计：";
                    jFooter["isFooter"] = true;

                    // The footer gets one pair of values per branch, keyed by the same trimmed
                    // column names as the table.
                    foreach (var itemBranch in branchGroup)
                    {
                        // drb holds all first-pass rows of that branch across every item, with no
                        // item condition.
                        DataRow[] drb = dtRes.Select(" branch_no='" + itemBranch.Key.ToString() + "'");
                        // As in the other footers, each value must read as a JSON literal, or
                        // JToken.Parse throws and the report ends in the catch.
                        jFooter[itemBranch.Key.ToString().Trim() + "_pos_amt"] = JToken.Parse(Utility.GetColumnValue(drb, "pos_amt").ToString());
                        jFooter[itemBranch.Key.ToString().Trim() + "_pos_stock"] = JToken.Parse(Utility.GetColumnValue(drb, "pos_stock").ToString());
                    }

                    // Same order as the other pivoted responses: the count, the table, the footer,
                    // then the branch list that names the column pairs.
                    return new ReportResponseModel(count, dt, new object[] { jFooter }, listBranch);
                }

                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店月度促销商品销售统计表数据（表格）错误", ex);
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
        }

        /// <summary>
        /// (门店&市场)月度促销商品销售统计表图表
        /// </summary>
        public ChartResponseModel GetItemPromotionForChart(ChartQueryModel request)
        {
            try
            {
                string branch_no = string.Empty;
                string chartX = request.ChartX.Trim();
                switch (chartX)
                {
                    // For the item name axis, the key column becomes item_no. Other axes are used
                    // as they are.
                    case "item_name":
                        branch_no = "item_no";
                        break;
                    default:
                        branch_no = chartX;
                        break;
                }

                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId, ReportFlag.分页, ReportType.图形);

                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ChartResponseModel() { Success = false, Message = "过程不存在！" };

                //开始日期
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("beginDate", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //结束日期
                var endDate = rules.GetQueryCondiction<string>("endDate", false);
                s.Parameters.Add(new SqlParameter("@endDate", endDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                // A single pass with the chart flags. A null result returns a default
                // ChartResponseModel.
                if (dtRes != null)
                {
                    DataTable dt = new DataTable();
                    dt.Columns.Add("ISSUBTOTALROW", typeof(string));
                    dt.Columns.Add("item_no", typeof(string));
                    dt.Columns.Add("item_name", typeof(string));

                    // Here the ChartY prefix is a branch code rather than a month: 0012_pos_stock
                    // gives branch '0012' and column 'pos_stock'. The split is at the first
                    // underscore, so the prefix is recovered whole only for branch codes without
                    // '_'.
                    string branch_no_paramater = request.ChartY.Substring(0, request.ChartY.IndexOf('_'));
                    string col_name = request.ChartY.Substring(request.ChartY.IndexOf('_') + 1);
                    dt.Columns.Add(col_name, typeof(decimal));
                    // The branch prefix is used as given, without padding, and the rows of that
                    // branch are grouped into one chart point per item.
                    var result = from r in dtRes.Select(" branch_no='" + branch_no_paramater + "'").Cast<DataRow>() group r by r["item_no"] into g select g;

                    foreach (var gitem in result)
                    {
                        DataRow dr = dt.NewRow();
                        dr["item_no"] = gitem.Key;
                        // Re-selecting by item and branch returns the same rows as the group.
                        DataRow[] drs = dtRes.Select("item_no='" + gitem.Key.ToString() + "' and branch_no='" + branch_no_paramater + "'");
                        if (drs.Length > 0)
                        {
                            if (!String.IsNullOrWhiteSpace(Utility.GetColumnValueToString(drs, "item_name")))
                                dr["item_name"] = drs[0]["item_name"].ToString();

                            // The subtotal flag is copied through from the first matching row set,
                            // as in the branch charts.
                            dr["ISSUBTOTALROW"] = Utility.GetColumnValueToString(drs, "ISSUBTOTALROW");
                        }
                        dr[col_name] = Utility.GetColumnValue(drs, col_name);
                        dt.Rows.Add(dr);
                    }

                    // branch_no here holds the item key column chosen in the switch, despite its
                    // name, and col_name is the single measure column.
                    ChartResponseModel resultModel = Utility.DataTableToChart(dt, request.ChartType, branch_no, chartX, col_name, request.ChartYTitle);
                    return resultModel;
                }
                return new ChartResponseModel();
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店月度促销商品销售统计表数据（图形）错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// (门店&市场)月度经营情况表
        /// </summary>
        public ReportResponseModel GetMonthBusinessData(ReportQueryModel request)
        {
            try
            {
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId);
                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ReportResponseModel(0, new object[] { }, new object[] { });

                //开始时间
                var rules = request.Rules;
                // The monthly business report binds the Month rule as @yearmonth, like
                // GetSaleMonthData.
                var beginDate = rules.GetQueryCondiction<string>("Month", false);
                s.Parameters.Add(new SqlParameter("@yearmonth", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // Delegates to GetTableData with branch_name.
                return s.GetTableData(_dbHelper, "branch_name");
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店月度经营情况表数据（表格）错误", ex);
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
        }

        /// <summary>
        /// (门店&市场)月度经营情况图表
        /// </summary>
        public ChartResponseModel GetMonthBusinessForChart(ChartQueryModel request)
        {
            try
            {
                string branch_no = string.Empty;
                string chartX = request.ChartX.Trim();
                switch (chartX)
                {
                    case "branch_name":
                        branch_no = "branch_no";
                        break;
                    default:
                        branch_no = chartX;
                        break;
                }

                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId, ReportFlag.分页, ReportType.图形);

                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ChartResponseModel() { Success = false, Message = "过程不存在！" };

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Month", false);
                // The chart binds the same parameter names as the table method, @yearmonth and
                // @branch_no.
                s.Parameters.Add(new SqlParameter("@yearmonth", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                // The raw result and the full ChartY go to DataTableToChart with no pivot.
                ChartResponseModel resultModel = Utility.DataTableToChart(dtRes, request.ChartType, branch_no, chartX, request.ChartY, request.ChartYTitle);
                return resultModel;
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店月度经营情况表数据（图形）错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// (门店&市场)月度类别销售汇总表
        /// </summary>
        public ReportResponseModel GetMonthClsData(ReportQueryModel request)
        {
            try
            {
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId);
                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ReportResponseModel(0, new object[] { }, new object[] { });

                //开始时间
                var rules = request.Rules;
                // The Month rule is bound as @beginDate here, unlike the @yearmonth of the monthly
                // business and monthly sale reports.
                var beginDate = rules.GetQueryCondiction<string>("Month", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // As in the annual class report, cls_name is handed to GetTableData.
                return s.GetTableData(_dbHelper, "cls_name");
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店月度类别销售汇总表数据（表格）错误", ex);
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
        }

        /// <summary>
        /// (门店&市场)月度类别销售汇总表图表
        /// </summary>
        public ChartResponseModel GetMonthClsForChart(ChartQueryModel request)
        {
            try
            {
                string cls_name = string.Empty;
                string chartX = request.ChartX.Trim();
                switch (chartX)
                {
                    // Same class-axis mapping as GetAnnualClsForChart: cls_name maps to cls_code.
                    case "cls_name":
                        cls_name = "cls_code";
                        break;
                    default:
                        cls_name = chartX;
                        break;
                }

                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId, ReportFlag.分页, ReportType.图形);

                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ChartResponseModel() { Success = false, Message = "过程不存在！" };

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Month", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                ChartResponseModel resultModel = Utility.DataTableToChart(dtRes, request.ChartType, cls_name, chartX, request.ChartY, request.ChartYTitle);
                return resultModel;
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店月度类别销售汇总表数据（图形）错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// (门店&市场)周度销售汇总表
        /// </summary>
        public ReportResponseModel GetSaleWeekData(ReportQueryModel request)
        {
            try
            {
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId);
                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ReportResponseModel(0, new object[] { }, new object[] { });

                //开始时间
                var rules = request.Rules;
                // The weekly report also takes its period from the Month rule, bound as
                // @beginDate.
                var beginDate = rules.GetQueryCondiction<string>("Month", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // Delegates to GetTableData with branch_name.
                return s.GetTableData(_dbHelper, "branch_name");
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店周度销售汇总表数据（表格）错误", ex);
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
        }

        /// <summary>
        /// (门店&市场)周度销售汇总表图表
        /// </summary>
        public ChartResponseModel GetSaleWeekForChart(ChartQueryModel request)
        {
            try
            {
                string branch_no = string.Empty;
                string chartX = request.ChartX.Trim();
                switch (chartX)
                {
                    case "branch_name":
                        branch_no = "branch_no";
                        break;
                    default:
                        branch_no = chartX;
                        break;
                }

                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId, ReportFlag.分页, ReportType.图形);

                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ChartResponseModel() { Success = false, Message = "过程不存在！" };

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Month", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                // Passed through to DataTableToChart without rebuilding a table.
                ChartResponseModel resultModel = Utility.DataTableToChart(dtRes, request.ChartType, branch_no, chartX, request.ChartY, request.ChartYTitle);
                return resultModel;
            }
            catch (Exception ex)
            {
                Logger.Error("获取门店周度销售汇总表数据（图形）错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// (门店&市场)月度促销门店情况表
        /// </summary>
        public ReportResponseModel GetMonthPromotionData(ReportQueryModel request)
        {
            try
            {
                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId);
                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ReportResponseModel(0, new object[] { }, new object[] { });

                //开始时间
                var rules = request.Rules;
                // The monthly promotion branch report reads the Month rule and binds it as
                // @beginDate.
                var beginDate = rules.GetQueryCondiction<string>("Month", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // Delegates to GetTableData with branch_name.
                return s.GetTableData(_dbHelper, "branch_name");
            }
            catch (Exception ex)
            {
                Logger.Error("获取月度促销门店情况表数据（表格）错误", ex);
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
        }

        /// <summary>
        /// (门店&市场)月度促销门店情况表图表
        /// </summary>
        public ChartResponseModel GetMonthPromotionForChart(ChartQueryModel request)
        {
            try
            {
                string branch_no = string.Empty;
                string chartX = request.ChartX.Trim();
                switch (chartX)
                {
                    case "branch_name":
                        branch_no = "branch_no";
                        break;
                    default:
                        branch_no = chartX;
                        break;
                }

                SHParameterModel s = new SHParameterModel(request, EVMETORContext.Current.CurrentUser.OperId, ReportFlag.分页, ReportType.图形);

                s.ProName = GetProName(request);
                if (string.IsNullOrWhiteSpace(s.ProName))
                    return new ChartResponseModel() { Success = false, Message = "过程不存在！" };

                //开始时间
                var rules = request.Rules;
                var beginDate = rules.GetQueryCondiction<string>("Month", false);
                s.Parameters.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                //门店
                var bigclsNo = rules.GetQueryCondiction<string>("BranchNo", false);
                s.Parameters.Add(new SqlParameter("@branch_no", bigclsNo) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                DataTable dtRes = _dbHelper.ExecuteQueryAsDataTable(s.ProName, System.Data.CommandType.StoredProcedure, s.GetParameters().ToArray());
                // The raw result and the full ChartY are passed on, as in the other unpivoted
                // charts.
                ChartResponseModel resultModel = Utility.DataTableToChart(dtRes, request.ChartType, branch_no, chartX, request.ChartY, request.ChartYTitle);
                return resultModel;
            }
            catch (Exception ex)
            {
                Logger.Error("获取月度促销门店情况表数据（图形）错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// Maps the request's Url rule to a stored procedure name through IReportWebService. Every
        /// public method calls it first, and a null or whitespace result makes the caller return
        /// before any query runs.
        /// </summary>
        private string GetProName(ReportQueryModel request)
        {
            var rules = request.Rules;
            var url = rules.GetQueryCondiction<string>("Url", false);
            // The service is taken from EVMETORContext.Current.Container on each call rather than
            // being held in a field.
            var reportService = EVMETORContext.Current.Container.Get<IReportWebService>();
            // The name is returned as the service gives it, with no trimming or check here; the
            // callers' IsNullOrWhiteSpace tests are the only guard.
            var proNameForKey = reportService.GetProNameByUrl(url);
            return proNameForKey;
        }
        #endregion
    }
}
