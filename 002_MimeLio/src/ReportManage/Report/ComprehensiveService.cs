/*
 * Serves four comprehensive reports (daily sales, per-customer price, promotion goods and monthly
 * sales), each as a paged table and as a chart, all fed by one stored-procedure call in
 * QueryReportData. Each table method calls QueryReportData twice in a fixed order. The first call
 * uses the total flag; its first row gives the count in flow_count and the source for the footer.
 * The second call uses the result flag to fetch the current page. Chart methods make one unpaged
 * result query and hand it to Utility.DataTableToChart with a code column and the requested
 * display column. The Url rule picks the procedure name and which date and item parameters are
 * added.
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
    /// 综合报表
    /// </summary>
    public class ComprehensiveService : ServiceBase, IComprehensiveService
    {
        /// <summary>
        /// Database helper created by the base class's InitDbHelper when the service is
        /// constructed; QueryReportData runs every stored procedure through it.
        /// </summary>
        private IDatabaseHelper _dbHelper = InitDbHelper();

        #region 销售日报表

        /// <summary>
        /// Returns one page of daily-sales rows plus the overall row count and a footer; the count
        /// and footer come from a separate summary query, so one request makes two stored-procedure
        /// calls.
        /// </summary>
        public ReportResponseModel GetDailySalesData(ReportQueryModel request)
        {
            // Summary query first: a null result (no procedure registered for the Url) or an empty
            // table skips the page query entirely and yields an empty response.
            var totalData = QueryReportData(request, CommonEnum.ReportFlag.TotalData.ToValue(), CommonEnum.ReportType.Table.ToValue());
            if (totalData != null && totalData.Rows.Count > 0)
            {
                int totalCount = 0;
                // The total comes from the first summary row; "125" gives 125, while an
                // unparseable value such as an empty string or DBNull (whose ToString is empty)
                // leaves totalCount at 0.
                int.TryParse(totalData.Rows[0]["flow_count"].ToString(), out totalCount);
                // The page is fetched only after the summary succeeds, using the request's
                // PageIndex and PageSize unless the EnablePagination rule is "0".
                var resultData = QueryReportData(request, CommonEnum.ReportFlag.ResultData.ToValue(), CommonEnum.ReportType.Table.ToValue());
                // The footer is built from the same summary table, with branch_name passed as its
                // column name.
                return new ReportResponseModel(totalCount, resultData, new object[] { CommonEnum.ToFooter(totalData, "branch_name") });
            }
            // Zero count and empty arrays keep the response in the same shape as the success path.
            return new ReportResponseModel(0, new object[] { }, new object[] { });
        }

        /// <summary>
        /// Builds chart data for the daily report; any exception, including a
        /// NullReferenceException from a null ChartX, is logged and returned as a failed model
        /// instead of propagating.
        /// </summary>
        public ChartResponseModel GetDailySalesDataChart(ChartQueryModel request)
        {
            try
            {
                var chartX = string.Empty;
                var chartDefaultX = request.ChartX.Trim();
                // branch_name maps to branch_no and bigdept_clsname to bigdept_clsno; both the
                // mapped code column and the requested column go to DataTableToChart, and any
                // other column is passed as both.
                switch (chartDefaultX)
                {
                    case "branch_name":
                        chartX = "branch_no";
                        break;
                    case "bigdept_clsname":
                        chartX = "bigdept_clsno";
                        break;
                    default:
                        chartX = chartDefaultX;
                        break;
                }
                // A chart query sends page 1 with int.MaxValue rows, so the chart covers every
                // result row rather than one page; EnablePagination "0" produces the same values.
                var dsSource = QueryReportData(request, CommonEnum.ReportFlag.ResultData.ToValue(), CommonEnum.ReportType.Chart.ToValue());
                var result = Utility.DataTableToChart(dsSource, request.ChartType, chartX, chartDefaultX, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error("获取销售日报(图形)错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        #endregion


        #region 客单价统计

        /// <summary>
        /// Same total-then-page flow as the daily report; only the footer column differs
        /// (pos_price_level).
        /// </summary>
        public ReportResponseModel GetSingleCustomerPriceAnalysisData(ReportQueryModel request)
        {
            var totalData = QueryReportData(request, CommonEnum.ReportFlag.TotalData.ToValue(), CommonEnum.ReportType.Table.ToValue());
            if (totalData != null && totalData.Rows.Count > 0)
            {
                int totalCount = 0;
                int.TryParse(totalData.Rows[0]["flow_count"].ToString(), out totalCount);
                var resultData = QueryReportData(request, CommonEnum.ReportFlag.ResultData.ToValue(), CommonEnum.ReportType.Table.ToValue());
                return new ReportResponseModel(totalCount, resultData, new object[] { CommonEnum.ToFooter(totalData, "pos_price_level") });
            }
            return new ReportResponseModel(0, new object[] { }, new object[] { });
        }

        public ChartResponseModel GetSingleCustomerPriceAnalysisDataChart(ChartQueryModel request)
        {
            try
            {
                var chartX = string.Empty;
                var chartDefaultX = request.ChartX.Trim();

                // This chart has no display-to-code mapping, so the requested column is passed as
                // both the code and the display X column.
                chartX = chartDefaultX;
                var dsSource = QueryReportData(request, CommonEnum.ReportFlag.ResultData.ToValue(), CommonEnum.ReportType.Chart.ToValue());
                var result = Utility.DataTableToChart(dsSource, request.ChartType, chartX, chartDefaultX, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error("获取客单价(图形)错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        #endregion


        #region 促销分析

        /// <summary>
        /// Same total-then-page flow with branch_name as the footer column; for this Url
        /// QueryReportData also sends the item filter.
        /// </summary>
        public ReportResponseModel GetPromotionGoodsAnalysisData(ReportQueryModel request)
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

        public ChartResponseModel GetPromotionGoodsAnalysisDataChart(ChartQueryModel request)
        {
            try
            {
                var chartX = string.Empty;
                var chartDefaultX = request.ChartX.Trim();
                // branch_name, dept_clsname, item_name and supcust_name map to branch_no,
                // dept_clsno, item_no and supcust_no; any other column passes through unchanged.
                switch (chartDefaultX)
                {
                    case "branch_name":
                        chartX = "branch_no";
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
                var dsSource = QueryReportData(request, CommonEnum.ReportFlag.ResultData.ToValue(), CommonEnum.ReportType.Chart.ToValue());
                var result = Utility.DataTableToChart(dsSource, request.ChartType, chartX, chartDefaultX, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error("获取促销分析(图形)错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        #endregion


        #region 销售月报

        public ReportResponseModel GetSalesMonthlyData(ReportQueryModel request)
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
        /// Uses the same two mappings as the daily chart before the unpaged query.
        /// </summary>
        public ChartResponseModel GetSalesMonthlyForChart(ChartQueryModel request)
        {
            try
            {
                var chartX = string.Empty;
                var chartDefaultX = request.ChartX.Trim();
                switch (chartDefaultX)
                {
                    case "branch_name":
                        chartX = "branch_no";
                        break;
                    case "bigdept_clsname":
                        chartX = "bigdept_clsno";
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
                Logger.Error("获取销售月报数据(图形)错误", ex);
                return new ChartResponseModel() { Success = false, Message = ex.Message };
            }
        }

        #endregion


        #region QueryReportData

        private DataTable QueryReportData(ReportQueryModel request, int sum_flag, int is_chart)
        {
            try
            {
                var rules = request.Rules;
                var branch_no = rules.GetQueryCondiction<string>("BranchNo");
                var dept_clsno = rules.GetQueryCondiction<string>("SectionNo");
                var item_no = rules.GetQueryCondiction<string>("GoodsNo");
                var beginDate = rules.GetQueryCondiction<string>("BeginDate");
                var endDate = rules.GetQueryCondiction<string>("EndDate");
                // The operator id comes from the current user in the ambient context, not from the
                // request.
                var oper_id = MimeLio.EVMETORContext.Current.CurrentUser.OperId;
                var enablePagination = rules.GetQueryCondiction<string>("EnablePagination");

                var url = rules.GetQueryCondiction<string>("Url");

                if (enablePagination != null)
                {
                    enablePagination.IsTrue();
                }

                // The procedure name is resolved on each call through the context's container,
                // keyed by the Url rule.
                IReportWebService reportService = MimeLio.EVMETORContext.Current.Container.Get<IReportWebService>();
                var procName = reportService.GetProNameByUrl(url);
                // This null is why the table methods answer with an empty response; the chart
                // methods pass it on to DataTableToChart.
                if (string.IsNullOrWhiteSpace(procName))
                {
                    return null;
                }

                List<SqlParameter> paras = new List<SqlParameter>();
                paras.Add(new SqlParameter("@sum_flag", sum_flag.ToString())
                {
                    SqlDbType = System.Data.SqlDbType.VarChar
                });
                // The remaining filter rules travel as one where-string of up to 8000 characters
                // built by GetFilterQuery.
                paras.Add(new SqlParameter("@as_where", rules.GetFilterQuery())
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 8000
                });
                // The operator id parameter is sized to 4 characters.
                paras.Add(new SqlParameter("@oper_id", oper_id)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 4
                });
                // A blank branch becomes "%" so a branch value is always sent; its size follows
                // the configured BranchLength.
                if (string.IsNullOrWhiteSpace(branch_no))
                {
                    branch_no = "%";
                }
                paras.Add(new SqlParameter("@branch_no", branch_no)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = SystemJoinContext.Current.BranchLength
                });
                // Paging by case: EnablePagination "0" sends page 1 of int.MaxValue rows.
                // Otherwise a table result query sends the request's page, a table summary query
                // sends page_id 0, and a chart query sends page 1, the last two with int.MaxValue
                // rows. A missing rule (null) is not "0" and follows the other cases. Example:
                // PageIndex 3 and PageSize 20 on a table result query send 3 and 20.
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

                // Date and item parameters depend on the Url; a Url not listed here gets only the
                // common parameters.
                switch (url)
                {
                    case "/ReportSys/Reports/Comprehensive/DailySales":
                        //销售日报表
                        if (!string.IsNullOrWhiteSpace(beginDate))
                        {
                            paras.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
                        }
                        break;
                    // Each date is sent only when it is non-blank; a blank date is simply left out
                    // of the parameter list.
                    case "/ReportSys/Reports/Comprehensive/SingleCustomerPriceAnalysis":
                        //客单价统计
                        if (!string.IsNullOrWhiteSpace(beginDate))
                        {
                            paras.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
                        }
                        if (string.IsNullOrWhiteSpace(endDate))
                        {
                        }
                        else
                        {
                            paras.Add(new SqlParameter("@endDate", endDate) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
                        }

                        break;
                    case "/ReportSys/Reports/Comprehensive/PromotionGoodsAnalysis":
                        //促销分析
                        if (!string.IsNullOrWhiteSpace(beginDate))
                        {
                            paras.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
                        }
                        if (!string.IsNullOrWhiteSpace(endDate))
                        {
                            paras.Add(new SqlParameter("@endDate", endDate) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
                        }
                        if (!string.IsNullOrWhiteSpace(item_no))
                        {
                            paras.Add(new SqlParameter("@item_no", item_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 });
                        }
                        else
                        {
                            // A blank item number is sent as the '%' character, the same
                            // placeholder used for a blank branch.
                            paras.Add(new SqlParameter("@item_no", '%') { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 });
                        }
                        break;
                    case "/ReportSys/Reports/Comprehensive/SalesMonthly":
                        //销售月报
                        if (!string.IsNullOrWhiteSpace(beginDate))
                        {
                            paras.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
                        }
                        break;
                }
                // All parameters are sent by name to the stored procedure through the shared
                // helper.
                var resultData = _dbHelper.ExecuteQueryAsDataTable(procName, CommandType.StoredProcedure, paras.ToArray());
                return resultData;
            }
            catch (Exception)
            {

                // Errors are rethrown: the chart methods catch and log them, while the table
                // methods let them reach their caller.
                throw;
            }
        }
        #endregion
    }
}
