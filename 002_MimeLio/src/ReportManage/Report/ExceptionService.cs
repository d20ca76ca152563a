/*
 * Serves two exception reports, goods with no sales and negative margin, each as a paged table and
 * as a chart, through a private QueryReportData that runs the stored procedure registered for the
 * request's Url. Table methods call it twice in order: a summary query whose first row gives the
 * flow_count total and the footer, then the page query. Chart methods map the requested display
 * column to a code column and make one unpaged query for Utility.DataTableToChart. Common
 * parameters and paging rules are shared by both reports. The Url decides which of the bigcls_no,
 * dept_clsno, item_no and supcust_no filters are added, each defaulting to '%' when blank.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo.Models.BaseData;
using AlvaTo.Utils;
using AlvaTo.Models;
using AlvaTo.ReportManage.Report;
using AlvaTo;

namespace MimeLio.ReportManage.Report
{
    /// <summary>
    /// 异常信息统计
    /// </summary>
    public class ExceptionService : ServiceBase, IExceptionService
    {
        /// <summary>
        /// Database helper from the base class's InitDbHelper; every stored procedure in this
        /// service runs through it.
        /// </summary>
        private IDatabaseHelper _dbHelper = InitDbHelper();

        #region 无销售商品统计

        /// <summary>
        /// Returns one page of no-sale goods with the overall count and a footer, using a summary
        /// query followed by a page query.
        /// </summary>
        public ReportResponseModel GetNoSaleGoodsData(ReportQueryModel request)
        {
            // A null summary (no procedure for the Url) or an empty one skips the page query and
            // returns an empty response.
            var totalData = QueryReportData(request, CommonEnum.ReportFlag.TotalData.ToValue(), CommonEnum.ReportType.Table.ToValue());
            if (totalData != null && totalData.Rows.Count > 0)
            {
                int totalCount = 0;
                // An unparseable or empty flow_count leaves the total at 0; "40" gives 40.
                int.TryParse(totalData.Rows[0]["flow_count"].ToString(), out totalCount);
                var resultData = QueryReportData(request, CommonEnum.ReportFlag.ResultData.ToValue(), CommonEnum.ReportType.Table.ToValue());
                // The footer is built from the summary table with dept_clsname passed as its
                // column name.
                return new ReportResponseModel(totalCount, resultData, new object[] { CommonEnum.ToFooter(totalData, "dept_clsname") });
            }
            return new ReportResponseModel(0, new object[] { }, new object[] { });
        }

        /// <summary>
        /// Chart data for the no-sale report; any failure, including a null ChartX, is logged and
        /// returned as a failed model.
        /// </summary>
        public ChartResponseModel GetNoSaleGoodsForChart(ChartQueryModel request)
        {
            try
            {
                var chartX = string.Empty;
                var chartDefaultX = request.ChartX.Trim();
                // bigcls_name, dept_clsname, item_name and supcust_name map to their matching _no
                // columns; other columns are passed as both the code and display column.
                switch (chartDefaultX)
                {
                    case "bigcls_name":
                        chartX = "bigcls_no";
                        break;
                    case "dept_clsname":
                        chartX = "dept_clsno";
                        break;
                    case "item_name":
                        chartX = "item_no";
                        break;
                    case "supcust_name":
                        chartX = "supcust_no";
                        break;
                    default:
                        chartX = chartDefaultX;
                        break;
                }
                // Chart mode sends page 1 with int.MaxValue rows, so every result row reaches the
                // chart.
                var dsSource = QueryReportData(request, CommonEnum.ReportFlag.ResultData.ToValue(), CommonEnum.ReportType.Chart.ToValue());
                var result = Utility.DataTableToChart(dsSource, request.ChartType, chartX, chartDefaultX, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error("获取无销售商品数据(图形)错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        #endregion


        #region 负毛利统计

        /// <summary>
        /// Same summary-then-page flow as the no-sale report, but the footer column is branch_name.
        /// </summary>
        public ReportResponseModel GetNegativeMarginData(ReportQueryModel request)
        {
            var totalData = QueryReportData(request, CommonEnum.ReportFlag.TotalData.ToValue(), CommonEnum.ReportType.Table.ToValue());
            if (totalData != null && totalData.Rows.Count > 0)
            {
                int totalCount = 0;
                int.TryParse(totalData.Rows[0]["flow_count"].ToString(), out totalCount);
                var resultData = QueryReportData(request, CommonEnum.ReportFlag.ResultData.ToValue(), CommonEnum.ReportType.Table.ToValue());
                return new ReportResponseModel(totalCount, resultData, new object[] { CommonEnum.ToFooter(totalData, "branch_name") });
            }
            return new ReportResponseModel(0, new object[] { }, new object[] { });
        }

        /// <summary>
        /// Chart data for the negative-margin report; errors are logged and returned as a failed
        /// model.
        /// </summary>
        public ChartResponseModel GetNegativeMarginForChart(ChartQueryModel request)
        {
            try
            {
                var chartX = string.Empty;
                var chartDefaultX = request.ChartX.Trim();
                // branch_name, item_clsname and item_name map to branch_no, item_clsno and
                // item_no; other columns pass through unchanged.
                switch (chartDefaultX)
                {
                    case "branch_name":
                        chartX = "branch_no";
                        break;
                    case "item_clsname":
                        chartX = "item_clsno";
                        break;
                    case "item_name":
                        chartX = "item_no";
                        break;
                    default:
                        chartX = chartDefaultX;
                        break;
                }
                var dsSource = QueryReportData(request, CommonEnum.ReportFlag.ResultData.ToValue(), CommonEnum.ReportType.Chart.ToValue());
                var result = Utility.DataTableToChart(dsSource, request.ChartType, chartX, chartDefaultX, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error("获取负毛利日报表数据(图形)错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        #endregion


        #region QueryReportData

        /// <summary>
        /// Builds the parameter list and runs the procedure registered for the Url, returning null
        /// when none is found; errors are rethrown to the caller.
        /// </summary>
        private DataTable QueryReportData(ReportQueryModel request, int sum_flag, int is_chart)
        {
            try
            {
                var rules = request.Rules;
                var branch_no = rules.GetQueryCondiction<string>("BranchNo");
                // Rule names differ from parameter names: SectionNo feeds @dept_clsno, GoodsNo
                // feeds @item_no, BigclsNo feeds @bigcls_no and SupcustNo feeds @supcust_no.
                var dept_clsno = rules.GetQueryCondiction<string>("SectionNo");
                var item_no = rules.GetQueryCondiction<string>("GoodsNo");
                var bigcls_no = rules.GetQueryCondiction<string>("BigclsNo");
                var supcust_no = rules.GetQueryCondiction<string>("SupcustNo");

                var beginDate = rules.GetQueryCondiction<string>("BeginDate");
                var endDate = rules.GetQueryCondiction<string>("EndDate");
                // The operator id is taken from the current user, not from the request.
                var oper_id = MimeLio.EVMETORContext.Current.CurrentUser.OperId;
                var enablePagination = rules.GetQueryCondiction<string>("EnablePagination");

                var url = rules.GetQueryCondiction<string>("Url");

                if (enablePagination != null)
                {
                    enablePagination.IsTrue();
                }

                IReportWebService reportService = MimeLio.EVMETORContext.Current.Container.Get<IReportWebService>();
                // The Url rule selects the procedure through the service resolved from the
                // context's container.
                var procName = reportService.GetProNameByUrl(url);
                if (string.IsNullOrWhiteSpace(procName))
                {
                    return null;
                }

                // The common parameters come first; the Url-specific filters are appended in the
                // switch below.
                List<SqlParameter> paras = new List<SqlParameter>();
                paras.Add(new SqlParameter("@sum_flag", sum_flag.ToString())
                {
                    SqlDbType = System.Data.SqlDbType.VarChar
                });
                paras.Add(new SqlParameter("@as_where", rules.GetFilterQuery())
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 8000
                });
                paras.Add(new SqlParameter("@oper_id", oper_id)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 4
                });
                // A blank branch is sent as "%", sized to the configured BranchLength.
                if (string.IsNullOrWhiteSpace(branch_no))
                {
                    branch_no = "%";
                }
                paras.Add(new SqlParameter("@branch_no", branch_no)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = SystemJoinContext.Current.BranchLength
                });
                // EnablePagination "0" sends page 1 of int.MaxValue rows. Otherwise a table result
                // query uses PageIndex and PageSize, a table summary query sends page_id 0, and a
                // chart query sends page 1 of int.MaxValue rows. A null rule falls through to
                // these cases.
                if (enablePagination == "0")
                {
                    //不需要在SP内部分页
                    paras.Add(new SqlParameter("@page_id", "1") { SqlDbType = System.Data.SqlDbType.Int });
                    paras.Add(new SqlParameter("@page_count", int.MaxValue) { SqlDbType = System.Data.SqlDbType.Int });
                }
                else if (sum_flag == CommonEnum.ReportFlag.ResultData.ToValue() && is_chart == CommonEnum.ReportType.Table.ToValue())
                {
                    paras.Add(new SqlParameter("@page_id", request.PageIndex) { SqlDbType = System.Data.SqlDbType.Int });
                    paras.Add(new SqlParameter("@page_count", request.PageSize) { SqlDbType = System.Data.SqlDbType.Int });
                }
                else
                {
                    if (is_chart == CommonEnum.ReportType.Table.ToValue())
                    {
                        //汇总信息
                        paras.Add(new SqlParameter("@page_id", "0") { SqlDbType = System.Data.SqlDbType.Int });
                    }
                    else
                    {
                        paras.Add(new SqlParameter("@page_id", "1") { SqlDbType = System.Data.SqlDbType.Int });
                    }
                    paras.Add(new SqlParameter("@page_count", int.MaxValue) { SqlDbType = System.Data.SqlDbType.Int });

                }

                // Only the two exception Urls add filters; any other Url runs with the common
                // parameters alone.
                switch (url)
                {
                    case "/ReportSys/Reports/Exception/NoSaleGoods":
                        //无销售商品统计
                        if (!string.IsNullOrWhiteSpace(beginDate))
                        {
                            paras.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
                        }
                        if (!string.IsNullOrWhiteSpace(endDate))
                        {
                            paras.Add(new SqlParameter("@endDate", endDate) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
                        }
                        // Each code filter is always sent: the given value when non-blank,
                        // otherwise the '%' character, sized 12 for bigcls_no and dept_clsno, 20
                        // for item_no and 8 for supcust_no.
                        if (!string.IsNullOrWhiteSpace(bigcls_no))
                        {
                            paras.Add(new SqlParameter("@bigcls_no", bigcls_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 12 });
                        }
                        else
                        {
                            paras.Add(new SqlParameter("@bigcls_no", '%') { SqlDbType = System.Data.SqlDbType.VarChar, Size = 12 });
                        }
                        if (!string.IsNullOrWhiteSpace(dept_clsno))
                        {
                            paras.Add(new SqlParameter("@dept_clsno", dept_clsno) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 12 });
                        }
                        else
                        {
                            paras.Add(new SqlParameter("@dept_clsno", '%') { SqlDbType = System.Data.SqlDbType.VarChar, Size = 12 });
                        }
                        if (!string.IsNullOrWhiteSpace(item_no))
                        {
                            paras.Add(new SqlParameter("@item_no", item_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 });
                        }
                        else
                        {
                            paras.Add(new SqlParameter("@item_no", '%') { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 });
                        }
                        if (!string.IsNullOrWhiteSpace(supcust_no))
                        {
                            paras.Add(new SqlParameter("@supcust_no", supcust_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 8 });
                        }
                        else
                        {
                            paras.Add(new SqlParameter("@supcust_no", '%') { SqlDbType = System.Data.SqlDbType.VarChar, Size = 8 });
                        }
                        break;
                    // Negative margin sends the dates, @bigcls_no and @item_no, but no @dept_clsno
                    // or @supcust_no parameter.
                    case "/ReportSys/Reports/Exception/NegativeMargin":
                        //负毛利统计
                        if (!string.IsNullOrWhiteSpace(beginDate))
                        {
                            paras.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
                        }
                        if (!string.IsNullOrWhiteSpace(endDate))
                        {
                            paras.Add(new SqlParameter("@endDate", endDate) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
                        }
                        if (!string.IsNullOrWhiteSpace(bigcls_no))
                        {
                            paras.Add(new SqlParameter("@bigcls_no", bigcls_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 12 });
                        }
                        else
                        {
                            paras.Add(new SqlParameter("@bigcls_no", '%') { SqlDbType = System.Data.SqlDbType.VarChar, Size = 12 });
                        }
                        if (!string.IsNullOrWhiteSpace(item_no))
                        {
                            paras.Add(new SqlParameter("@item_no", item_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 });
                        }
                        else
                        {
                            paras.Add(new SqlParameter("@item_no", '%') { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 });
                        }
                        break;
                }
                // The assembled parameters are passed by name to the stored procedure.
                var resultData = _dbHelper.ExecuteQueryAsDataTable(procName, CommandType.StoredProcedure, paras.ToArray());
                return resultData;
            }
            catch (Exception)
            {

                // Rethrown so chart callers can log the error and table callers receive the
                // exception.
                throw;
            }
        }
        #endregion
    }
}
