/*
 * Serves several tabular reports and their chart views by turning the page URL in each request
 * into a stored-procedure name and running that procedure. Each table method calls QueryReportData
 * up to twice. The first call gets the summary, whose first row gives the total row count and
 * whose table becomes the footer. The second call gets one page of detail rows and runs only when
 * the summary came back non-empty. Each chart method maps a name column to its code column, runs
 * one chart-mode query and converts the table with DataTableToChart. QueryReportData builds paging
 * parameters from the summary/detail and chart flags, then adds filters picked by the same URL
 * that chose the procedure.
 */
using AutoMapper;
using Newtonsoft.Json;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AlvaTo.Utils;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.ReportManage.Report;
using static AlvaTo.CommonEnum;


namespace MimeLio.ReportManage.Report
{
    /// <summary>
    /// 进销调报表接口的实现类
    /// </summary>
    public class InvoicingAndDistributionService : ServiceBase, IInvoicingAndDistributionService
    {
        /// <summary>
        /// Database helper created by InitDbHelper when the service is constructed; QueryReportData
        /// uses it for every stored-procedure call this instance makes.
        /// </summary>
        private IDatabaseHelper _dbHelper = InitDbHelper();
        /// <summary>
        /// 供应商送货状况
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <returns>返回报表数据</returns>
        public ReportResponseModel GetSupplierDeliveryStatusData(ReportQueryModel request)
        {
            //加载数据的汇总信息部分
            DataTable dt = QueryReportData(
                    request,
                    ReportFlag.SUM.ToValue(),
                    ReportType.General.ToValue()
                );

            // The summary query runs first. A null table (no procedure found for the URL) or an
            // empty one goes straight to the empty response, so the detail procedure is never
            // called.
            if (dt != null && dt.Rows.Count > 0)
            {
                //取数据的总行数
                int total = 0;
                // flow_count on the first summary row is the total detail row count used for
                // paging. A DBNull or non-numeric value leaves total at 0 through TryParse. A
                // missing column throws, and the exception leaves this method because it has no
                // catch.
                int.TryParse(dt.Rows[0]["flow_count"].ToString(), out total);

                //加载数据的明细部分
                DataTable detail = QueryReportData(
                    request,
                    ReportFlag.Master.ToValue(),
                    ReportType.General.ToValue()
                );

                // The detail table holds only the requested page. The whole summary table goes to
                // ToFooter with "supcust_no" as the column argument, and the result is the single
                // footer entry.
                return new ReportResponseModel(total, detail, new object[] { dt.ToFooter("supcust_no") });
            }

            // Empty-report shape: total 0 with empty row and footer arrays, so the caller gets the
            // same response type either way.
            return new ReportResponseModel(0, new object[0], new object[0]); 
        }
        /// <summary>
        /// 供应商送货状况明细综合图形
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <returns>返回图形数据</returns>
        public ChartResponseModel GetSupplierDeliveryStatusForChart(ChartQueryModel request)
        {
            // Any failure becomes a response with Success = false and the exception message
            // instead of an exception. This covers a null ChartX, a bad month value or a failing
            // procedure.
            try
            {
                string key = string.Empty;
                // Trimming first lets a value with stray spaces, such as " supcust_name ", still
                // match the switch.
                string x = request.ChartX.Trim();
                // For a display column, the key is its code column. "supcust_name" sends key
                // "supcust_no" and label "supcust_name" to DataTableToChart. Any other column is
                // passed as both key and label.
                switch (x)
                {
                    case "supcust_name": key = "supcust_no"; break;
                    default: key = x; break;
                }

                //加载数据的明细部分
                var dt = QueryReportData(
                    request,
                    ReportFlag.Master.ToValue(),
                    ReportType.Chart.ToValue()
                    );

                // Chart mode loads the whole result in one call (page 1 with int.MaxValue rows, as
                // set in QueryReportData). It then converts it using the requested chart type, Y
                // column and Y title.
                var result = dt.DataTableToChart(request.ChartType, key, x, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception e)
            {
                // The full exception is logged here because the client only receives its message
                // text.
                Logger.Error("获取供应商送货状况数据(图形)错误", e);
                return new ChartResponseModel
                {
                    Success = false,
                    Message = e.Message
                };
            }
        }
        /// <summary>
        /// 收货汇总表
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <returns>返回报表数据</returns>
        public ReportResponseModel GetReceivingSummaryData(ReportQueryModel request)
        {
            //加载数据的汇总信息部分
            DataTable dt = QueryReportData(
                    request,
                    ReportFlag.SUM.ToValue(),
                    ReportType.General.ToValue()
                );

            // Same two-step order as the supplier report, so an empty or unresolved summary also
            // skips the detail query here.
            if (dt != null && dt.Rows.Count > 0)
            {
                //取数据的总行数
                int total = 0;
                // A non-numeric flow_count leaves total at 0, which gives the client zero pages
                // even if detail rows exist.
                int.TryParse(dt.Rows[0]["flow_count"].ToString(), out total);

                //加载数据的明细部分
                DataTable detail = QueryReportData(
                    request,
                    ReportFlag.Master.ToValue(),
                    ReportType.General.ToValue()
                );

                // For this report, the column argument given to ToFooter is "sheet_no".
                return new ReportResponseModel(total, detail, new object[] { dt.ToFooter("sheet_no") });
            }

            return new ReportResponseModel(0, new object[0], new object[0]); 
        }
        /// <summary>
        /// 收货汇总表明细综合图形
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <returns>返回图形数据</returns>
        public ChartResponseModel GetReceivingSummaryForChart(ChartQueryModel request)
        {
            try
            {
                string key = string.Empty;
                string x = request.ChartX.Trim();
                switch (x)
                {
                    // Both supplier and item names map to their codes. For example, ChartX
                    // "item_name" gives key "item_no" with label "item_name".
                    case "supcust_name": key = "supcust_no"; break;
                    case "item_name": key = "item_no"; break;
                    default: key = x; break;
                }

                //加载数据的明细部分
                var dt = QueryReportData(
                    request,
                    ReportFlag.Master.ToValue(),
                    ReportType.Chart.ToValue()
                    );

                // Same conversion as the supplier chart; only the key mapping above differs.
                var result = dt.DataTableToChart(request.ChartType, key, x, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception e)
            {
                // Logged with this report's own message so chart failures can be told apart in the
                // log.
                Logger.Error("获取收货汇总表数据(图形)错误", e);
                return new ChartResponseModel
                {
                    Success = false,
                    Message = e.Message
                };
            }
        }
        /// <summary>
        /// 每月店际调拨汇总表
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <returns>返回报表数据</returns>
        public ReportResponseModel GetMonthlyBranchTransferSumData(ReportQueryModel request)
        {
            //加载数据的汇总信息部分
            DataTable dt = QueryReportData(
                    request,
                    ReportFlag.SUM.ToValue(),
                    ReportType.General.ToValue()
                );

            // An empty summary returns before any detail query runs.
            if (dt != null && dt.Rows.Count > 0)
            {
                //取数据的总行数
                int total = 0;
                int.TryParse(dt.Rows[0]["flow_count"].ToString(), out total);

                //加载数据的明细部分
                DataTable detail = QueryReportData(
                    request,
                    ReportFlag.Master.ToValue(),
                    ReportType.General.ToValue()
                );

                // Unlike the other reports, a name column, "branch_name", is the argument to
                // ToFooter here.
                return new ReportResponseModel(total, detail, new object[] { dt.ToFooter("branch_name") });
            }

            return new ReportResponseModel(0, new object[0], new object[0]); 
        }
        /// <summary>
        /// 每月店际调拨汇总表明细综合图形
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <returns>返回图形数据</returns>
        public ChartResponseModel GetMonthlyBranchTransferSumForChart(ChartQueryModel request)
        {
            try
            {
                string key = string.Empty;
                string x = request.ChartX.Trim();
                switch (x)
                {
                    // Three name columns are mapped to codes here. "d_branch_name" maps to
                    // "d_branch_no", the same name as the @d_branch_no parameter this report
                    // sends.
                    case "branch_name": key = "branch_no"; break;
                    case "item_name": key = "item_no"; break;
                    case "d_branch_name": key = "d_branch_no"; break;
                    default: key = x; break;
                }

                //加载数据的明细部分
                var dt = QueryReportData(
                    request,
                    ReportFlag.Master.ToValue(),
                    ReportType.Chart.ToValue()
                    );

                // Any ChartX outside the three mapped names is used for both key and label.
                var result = dt.DataTableToChart(request.ChartType, key, x, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception e)
            {
                Logger.Error("获取每月店际调拨汇总表数据(图形)错误", e);
                return new ChartResponseModel
                {
                    Success = false,
                    Message = e.Message
                };
            }
        }
        /// <summary>
        /// 本月至今进销存报表（不含税）
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <returns>返回报表数据</returns>
        public ReportResponseModel GetMonthInvoicingStatementsData(ReportQueryModel request)
        {
            //加载数据的汇总信息部分
            DataTable dt = QueryReportData(
                    request,
                    ReportFlag.SUM.ToValue(),
                    ReportType.General.ToValue()
                );

            // Summary first; the month and category filters built in QueryReportData apply equally
            // to both calls.
            if (dt != null && dt.Rows.Count > 0)
            {
                //取数据的总行数
                int total = 0;
                int.TryParse(dt.Rows[0]["flow_count"].ToString(), out total);

                //加载数据的明细部分
                DataTable detail = QueryReportData(
                    request,
                    ReportFlag.Master.ToValue(),
                    ReportType.General.ToValue()
                );

                // "bigcls_name" is the ToFooter column for this report.
                return new ReportResponseModel(total, detail, new object[] { dt.ToFooter("bigcls_name") });
            }

            return new ReportResponseModel(0, new object[0], new object[0]); 
        }
        /// <summary>
        /// 本月至今进销存报表（不含税）明细综合图形
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <returns>返回图形数据</returns>
        public ChartResponseModel GetMonthInvoicingStatementsForData(ChartQueryModel request)
        {
            try
            {
                string key = string.Empty;
                string x = request.ChartX.Trim();
                switch (x)
                {
                    // Each of the three category levels maps to its own code column. For example,
                    // "midcls_name" gives key "midcls_no".
                    case "bigcls_name": key = "bigcls_no"; break;
                    case "midcls_name": key = "midcls_no"; break;
                    case "cls_name": key = "cls_no"; break;
                    default: key = x; break;
                }

                //加载数据的明细部分
                var dt = QueryReportData(
                    request,
                    ReportFlag.Master.ToValue(),
                    ReportType.Chart.ToValue()
                    );

                // A malformed Month filter throws inside QueryReportData before this line, and the
                // catch below reports it.
                var result = dt.DataTableToChart(request.ChartType, key, x, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception e)
            {
                Logger.Error("获取本月至今进销存报表（不含税）数据(图形)错误", e);
                return new ChartResponseModel
                {
                    Success = false,
                    Message = e.Message
                };
            }
        }
        /// <summary>
        /// 库存更正／盘点日报
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <returns>返回报表数据</returns>
        public ReportResponseModel GetInventoryCorrectionsDailyData(ReportQueryModel request)
        {
            //加载数据的汇总信息部分
            DataTable dt = QueryReportData(
                    request,
                    ReportFlag.SUM.ToValue(),
                    ReportType.General.ToValue()
                );

            // Summary first, then the paged detail query only when the summary has rows.
            if (dt != null && dt.Rows.Count > 0)
            {
                //取数据的总行数
                int total = 0;
                int.TryParse(dt.Rows[0]["flow_count"].ToString(), out total);

                //加载数据的明细部分
                DataTable detail = QueryReportData(
                    request,
                    ReportFlag.Master.ToValue(),
                    ReportType.General.ToValue()
                );

                // "cls_no" is the ToFooter column for this report.
                return new ReportResponseModel(total, detail, new object[] { dt.ToFooter("cls_no") });
            }

            return new ReportResponseModel(0, new object[0], new object[0]); 
        }
        /// <summary>
        /// 库存更正／盘点日报明细综合图形
        /// </summary>
        /// <param name="request">查询条件</param>
        /// <returns>返回图形数据</returns>
        public ChartResponseModel GetInventoryCorrectionsDailyForChart(ChartQueryModel request)
        {
            try
            {
                string key = string.Empty;
                string x = request.ChartX.Trim();
                switch (x)
                {
                    // Class and item names map to their codes. Any other ChartX, including a code
                    // column itself, is used unchanged.
                    case "cls_name": key = "cls_no"; break;
                    case "item_name": key = "item_no"; break;
                    default: key = x; break;
                }

                //加载数据的明细部分
                var dt = QueryReportData(
                    request,
                    ReportFlag.Master.ToValue(),
                    ReportType.Chart.ToValue()
                    );

                // The procedure gets only the begin date as a report filter (see the
                // InventoryCorrectionsDaily case below).
                var result = dt.DataTableToChart(request.ChartType, key, x, request.ChartY, request.ChartYTitle);
                return result;
            }
            catch (Exception e)
            {
                Logger.Error("获取库存更正／盘点日报(图形)错误", e);
                return new ChartResponseModel
                {
                    Success = false,
                    Message = e.Message
                };
            }
        }
        /// <summary>
        /// 根据报表主题名字查询出报表数据
        /// </summary>
        /// <param name="request">查询条件参数</param>
        /// <param name="sum_flag">明细与汇总标志</param>
        /// <param name="is_chart">图形综合图形</param>
        /// <returns>返回报表数据</returns>
        private DataTable QueryReportData(ReportQueryModel request, int sum_flag, int is_chart)
        {
            try
            {
                //取类型
                var rules = request.Rules;
                // Every filter is read as a string. Blank values are detected later with
                // IsNullOrWhiteSpace, so a missing or whitespace-only rule counts as "not set".
                var branch_no = rules.GetQueryCondiction<string>("BranchNo");
                var other_branch_no = rules.GetQueryCondiction<string>("OtherBranchNo");
                var supcust_no = rules.GetQueryCondiction<string>("SupcustNo");
                var goods_no = rules.GetQueryCondiction<string>("GoodsNo");
                var order_no = rules.GetQueryCondiction<string>("OrderNo");
                var type_no = rules.GetQueryCondiction<string>("TypeNo"); //大类编号
                var month = rules.GetQueryCondiction<string>("Month"); //月份
                var beginDate = rules.GetQueryCondiction<string>("BeginDate"); //开始日期
                var endDate = rules.GetQueryCondiction<string>("EndDate"); //结束日期
                // The operator id comes from the current user context, not from the request, so a
                // client cannot choose it.
                var oper_id = EVMETORContext.Current.CurrentUser.OperId;
                var enablePagination = rules.GetQueryCondiction<string>("EnablePagination"); //分页状态
                var url = rules.GetQueryCondiction<string>("Url"); //Url链接

                // The Url rule does two jobs. It chooses the stored procedure here, and it chooses
                // the extra parameters in the switch below. A URL that resolves here but is absent
                // from the switch runs with the common parameters only.
                var reportWebService = EVMETORContext.Current.Container.Get<IReportWebService>();
                var proc_name = reportWebService.GetProNameByUrl(url);
                if (string.IsNullOrWhiteSpace(proc_name))
                {
                    // Table callers turn this null into an empty report.
                    return null;
                }

                List<SqlParameter> parms = new List<SqlParameter>();
                // The flag is sent as the text of the enum's integer value, under the same
                // parameter name for summary and detail calls.
                parms.Add(new SqlParameter("@sum_flag", sum_flag.ToString()) { SqlDbType = SqlDbType.VarChar });
                // The whole filter expression built by GetFilterQuery goes as one string of up to
                // 8000 characters.
                parms.Add(new SqlParameter("@as_where", rules.GetFilterQuery()) { SqlDbType = SqlDbType.VarChar, Size = 8000 });
                parms.Add(new SqlParameter("@oper_id", oper_id) { SqlDbType = SqlDbType.VarChar, Size = 4 });

                // A blank branch becomes "%", the same fallback used for the other code filters,
                // so @branch_no is always sent.
                if (string.IsNullOrWhiteSpace(branch_no)) { branch_no = "%"; }
                parms.Add(new SqlParameter("@branch_no", branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

                // "0" turns off paging for every call, whether summary, detail or chart: page 1
                // with int.MaxValue rows. Any other value, including blank, falls through to the
                // branches below.
                if (enablePagination == "0")
                {
                    parms.Add(new SqlParameter("@page_id", "1") { SqlDbType = SqlDbType.Int });
                    parms.Add(new SqlParameter("@page_count", int.MaxValue) { SqlDbType = SqlDbType.Int });
                }
                //当 sum_flag=2 且 is_chart=0 是明细数据
                else if (sum_flag == ReportFlag.Master.ToValue() && is_chart == ReportType.General.ToValue())
                {
                    // Only detail queries for the table view use the client's page index and page
                    // size.
                    parms.Add(new SqlParameter("@page_id",request.PageIndex) { SqlDbType = SqlDbType.Int });
                    parms.Add(new SqlParameter("@page_count",request.PageSize) { SqlDbType = SqlDbType.Int });
                }
                else
                {
                    // The remaining cases are summary queries and chart queries. General
                    // (non-chart) calls get page 0 and charts get page 1, both with int.MaxValue
                    // rows.
                    if (is_chart == ReportType.General.ToValue())
                    {
                        parms.Add(new SqlParameter("@page_id", "0") { SqlDbType = SqlDbType.Int });
                    }
                    else
                    {
                        parms.Add(new SqlParameter("@page_id", "1") { SqlDbType = SqlDbType.Int });
                    }
                    parms.Add(new SqlParameter("@page_count", int.MaxValue) { SqlDbType = SqlDbType.Int });
                }

                // The case labels must match the Url rule exactly, including case and leading
                // slash.
                switch (url)
                {
                    //供应商送货状况
                    case "/ReportSys/Reports/InvoicingAndDistribution/SupplierDeliveryStatus":
                        // Dates are optional and are left out when blank. Code filters, by
                        // contrast, always fall back to "%".
                        if (!string.IsNullOrWhiteSpace(beginDate))
                        {
                            parms.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar,Size=30});
                        }
                        if (!string.IsNullOrWhiteSpace(endDate))
                        {
                            parms.Add(new SqlParameter("@endDate", endDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                        }

                        // A blank supplier gets the "%" fallback, so @supcust_no is always sent
                        // for this report.
                        if (!string.IsNullOrWhiteSpace(supcust_no))
                        {
                            parms.Add(new SqlParameter("@supcust_no", supcust_no) { SqlDbType = SqlDbType.VarChar,Size=8});
                        }
                        else
                        {
                            parms.Add(new SqlParameter("@supcust_no", '%') { SqlDbType = SqlDbType.VarChar, Size = 8 });
                        }
                        break;
                    //每月店际调拨汇总表
                    case "/ReportSys/Reports/InvoicingAndDistribution/MonthlyBranchTransferSum":
                        if (!string.IsNullOrWhiteSpace(beginDate))
                        {
                            parms.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                        }
                        if (!string.IsNullOrWhiteSpace(endDate))
                        {
                            parms.Add(new SqlParameter("@endDate", endDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                        }
                        // The GoodsNo rule is sent as @item_no, with "%" when blank.
                        if (!string.IsNullOrWhiteSpace(goods_no))
                        {
                            parms.Add(new SqlParameter("@item_no", goods_no) { SqlDbType = SqlDbType.VarChar,Size=20});
                        }
                        else
                        {
                            parms.Add(new SqlParameter("@item_no", "%") { SqlDbType = SqlDbType.VarChar, Size = 20 });
                        }
                        // The other-branch filter is sized by BranchLength, the same as
                        // @branch_no.
                        if (!string.IsNullOrWhiteSpace(other_branch_no))
                        {
                            parms.Add(new SqlParameter("@d_branch_no", other_branch_no) { SqlDbType = SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength});
                        }
                        else
                        {
                            parms.Add(new SqlParameter("@d_branch_no", "%") { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });
                        }

                        // OrderNo is sent as @orderNo for both this report and the receiving
                        // summary.
                        if (!string.IsNullOrWhiteSpace(order_no))
                        {
                            parms.Add(new SqlParameter("@orderNo", order_no) { SqlDbType = SqlDbType.VarChar,Size=20});
                        }
                        else
                        {
                            parms.Add(new SqlParameter("@orderNo", "%") { SqlDbType = SqlDbType.VarChar, Size = 20 });
                        }
                        break;
                    //收货汇总表
                    case "/ReportSys/Reports/InvoicingAndDistribution/ReceivingSummary":
                        // This report has the widest filter set: the optional dates plus order,
                        // item and supplier codes, each with the "%" fallback.
                        if (!string.IsNullOrWhiteSpace(beginDate))
                        {
                            parms.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                        }
                        if (!string.IsNullOrWhiteSpace(endDate))
                        {
                            parms.Add(new SqlParameter("@endDate", endDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                        }
                        if (!string.IsNullOrWhiteSpace(order_no))
                        {
                            parms.Add(new SqlParameter("@orderNo", order_no) { SqlDbType = SqlDbType.VarChar,Size=20});
                        }
                        else
                        {
                            parms.Add(new SqlParameter("@orderNo", "%") { SqlDbType = SqlDbType.VarChar, Size = 20 });
                        }
                        if (!string.IsNullOrWhiteSpace(goods_no))
                        {
                            parms.Add(new SqlParameter("@item_no", goods_no) { SqlDbType = SqlDbType.VarChar,Size=20});
                        }
                        else
                        {
                            parms.Add(new SqlParameter("@item_no", "%") { SqlDbType = SqlDbType.VarChar, Size = 20 });
                        }
                        if (!string.IsNullOrWhiteSpace(supcust_no))
                        {
                            parms.Add(new SqlParameter("@supcust_no", supcust_no) { SqlDbType = SqlDbType.VarChar,Size=8});
                        }
                        else
                        {
                            parms.Add(new SqlParameter("@supcust_no", '%') { SqlDbType = SqlDbType.VarChar, Size = 8 });
                        }
                        break;
                    //本月至今进销存报表（不含税）
                    case "/ReportSys/Reports/InvoicingAndDistribution/MonthInvoicingStatements":
                        // This report uses a month instead of a date range, and sends no item,
                        // supplier or branch-pair filter of its own.
                        if (!string.IsNullOrWhiteSpace(month))
                        {
                            // A "yyyy-MM" value gets "-01" appended so it parses as the first day
                            // of that month, then is reformatted to six digits "yyyyMM". A value
                            // that does not parse as a date throws here.
                            month = Convert.ToDateTime(month + "-01").ToString("yyyyMM");
                            parms.Add(new SqlParameter("@oper_nm", month) { SqlDbType = SqlDbType.VarChar,Size=30});
                        }
                        if (!string.IsNullOrWhiteSpace(type_no))
                        {
                            // TypeNo is the top-level category code, sent as @bigcls_no with "%"
                            // when blank.
                            parms.Add(new SqlParameter("@bigcls_no", type_no) { SqlDbType = SqlDbType.VarChar,Size=12});
                        }
                        else
                        {
                            parms.Add(new SqlParameter("@bigcls_no", '%') { SqlDbType = SqlDbType.VarChar, Size = 12 });
                        }
                        break;
                    //库存更正／盘点日报
                    case "/ReportSys/Reports/InvoicingAndDistribution/InventoryCorrectionsDaily":
                        // Only the begin date is sent for this report; EndDate is read but not
                        // used by this case.
                        if (!string.IsNullOrWhiteSpace(beginDate))
                        {
                            parms.Add(new SqlParameter("@beginDate", beginDate) { SqlDbType = SqlDbType.VarChar, Size = 30 });
                        }
                        break;
                }
                //执行sql
                DataTable dt = _dbHelper.ExecuteQueryAsDataTable(proc_name, CommandType.StoredProcedure, parms.ToArray());
                // Returned as-is. Callers tell summary from detail by the sum_flag they passed,
                // not by anything in the table.
                return dt;
            }
            catch (Exception)
            {
                // Rethrows with the original stack. Chart callers catch it and return a failed
                // response; table callers let it propagate.
                throw;
            }
        }
    }
}
