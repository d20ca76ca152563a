/*
 * Serves the company-overview dashboard. Each public method calls one stored procedure with a
 * single @flag_no of '1' through the helper from ServiceBase.InitDbHelper and converts the
 * returned DataTable. GetSaleInfo and GetHotItem wrap their data in a WebResponseModel and set a
 * failure message when no rows return. The chart methods pass their rows through DataTableToChart
 * and return an empty ChartResponseModel on no rows. GetHalfyearSaleInfoForChart and
 * GetPlanSaleForChart each build two charts from one table: the first keys them in a dictionary,
 * and the second merges them into one series list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EVMETOR.Core.Data;
using Newtonsoft.Json.Linq;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;

namespace MimeLio.ReportManage.Report
{
    public class CompanySituationService : ServiceBase, ICompanySituationService
    {
        /// <summary>
        /// Each service instance gets its own helper when the object is constructed.
        /// </summary>
        IDatabaseHelper _dbHelper = ServiceBase.InitDbHelper();

        public WebResponseModel GetSaleInfo()
        {
            // The char '1' is sent as a one-character VarChar. Every procedure in this class
            // receives the same single flag.
            SqlParameter[] parameters = { 
                                             new SqlParameter("@flag_no", '1'){SqlDbType = System.Data.SqlDbType.VarChar,Size = 1}
                                        };
            var dt = _dbHelper.ExecuteQueryAsDataTable("pr_rep_sale_info", CommandType.StoredProcedure, parameters);
            if (dt == null || dt.Rows.Count == 0)
            {
                // The failure message is Chinese for a data-access failure and is returned both
                // for a null table and for an empty one.
                return new WebResponseModel() { Success = false, Message = "数据访问失败" };
            }

            // Only the first row is projected; the earlier row check guarantees it exists, so
            // FirstOrDefault never returns null here. Field<decimal?> throws if a column is
            // missing or not decimal, and TryDec converts each nullable value.
            var enumerable = dt.AsEnumerable().Select(r => new {
                before_sale = AlvaTo.Extensions.TryDec(r.Field<decimal?>("before_sale")),
                before_saleamt = AlvaTo.Extensions.TryDec(r.Field<decimal?>("before_saleamt")), 
                curr_sale = AlvaTo.Extensions.TryDec(r.Field<decimal?>("curr_sale")),
                curr_saleamt = AlvaTo.Extensions.TryDec(r.Field<decimal?>("curr_saleamt")), 
                curr_avg_price = AlvaTo.Extensions.TryDec(r.Field<decimal?>("curr_avg_price")),
                month_daleamt = AlvaTo.Extensions.TryDec(r.Field<decimal?>("month_daleamt"))
            }).FirstOrDefault();
            var result = new WebResponseModel() { Success = true, Data = enumerable };

            return result;


        }
        /// <summary>
        /// 门店销售分析
        /// </summary>
        /// <returns></returns>
        public ChartResponseModel GetBranchInfoForChart()
        {
            SqlParameter[] parameters = { 
                                             new SqlParameter("@flag_no", '1'){SqlDbType = System.Data.SqlDbType.VarChar,Size = 1}
                                        };
            // Bar layout: branch numbers become the categories and sale amounts the single series.
            var dt = _dbHelper.ExecuteQueryAsDataTable("pr_rep_sale_branch_info", CommandType.StoredProcedure, parameters);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new ChartResponseModel();
            }
            var chartResult = DataTableToChart(
                    dt,
                    "bar",
                    "branch_no",
                    "sale_amt");

            return chartResult;

        }

        /// <summary>
        /// 半年销售,半年促销
        /// </summary>
        /// <returns></returns>
        public WebResponseModel GetHalfyearSaleInfoForChart()
        {
            var result = new Dictionary<string, ChartResponseModel>();
            SqlParameter[] parameters = { 
                                             new SqlParameter("@flag_no", '1'){SqlDbType = System.Data.SqlDbType.VarChar,Size = 1}
                                        };
            var dt = _dbHelper.ExecuteQueryAsDataTable("pr_rep_halfyear_sale_info", CommandType.StoredProcedure, parameters);
            if (dt == null || dt.Rows.Count == 0)
            {
                // Both keys are added in either branch, so callers always find "2" and "5", empty
                // when no data came back.
                result.Add("2", new ChartResponseModel());
                result.Add("5", new ChartResponseModel());
            }
            else
            {
                // Both charts read the same rows labelled by month_no: key "2" holds sale_amt and
                // key "5" holds sepc_amt.
                var chartResult = DataTableToChart(
               dt,
               "pie",
                "month_no",
                "sale_amt");

                var chartResult1 = DataTableToChart(
               dt,
               "pie",
                "month_no",
                "sepc_amt");
                result.Add("2", chartResult);
                result.Add("5", chartResult1);
            }

            return new WebResponseModel() { Success = true, Data = result };
        }

        /// <summary>
        /// 分时段销售
        /// </summary>
        /// <returns></returns>
        public ChartResponseModel GetTimesaleInfoForChart()
        {
            SqlParameter[] parameters = { 
                                             new SqlParameter("@flag_no", '1'){SqlDbType = System.Data.SqlDbType.VarChar,Size = 1}
                                        };
            var dt = _dbHelper.ExecuteQueryAsDataTable("pr_rep_timesale_info", CommandType.StoredProcedure, parameters);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new ChartResponseModel();
            }

            // Column layout: each series point is a [time_name, sale_amt] pair.
            var chartResult = DataTableToChart(
                    dt,
                    "column",
                    "time_name",
                    "sale_amt");

            return chartResult;

        }

        /// <summary>
        /// 会员销售月份
        /// </summary>
        /// <returns></returns>
        public ChartResponseModel GetVipInfoForChart()
        {
            SqlParameter[] parameters = { 
                                             new SqlParameter("@flag_no", '1'){SqlDbType = System.Data.SqlDbType.VarChar,Size = 1}
                                        };
            var dt = _dbHelper.ExecuteQueryAsDataTable("pr_rep_vip_info", CommandType.StoredProcedure, parameters);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new ChartResponseModel();
            }

            // Column layout: monthly member counts as [month_no, vip_cnt] pairs.
            var chartResult = DataTableToChart(
                    dt,
                    "column",
                    "month_no",
                    "vip_cnt");

            return chartResult;

        }

        /// <summary>
        /// 类别销售
        /// </summary>
        /// <returns></returns>
        public ChartResponseModel GetClsSaleForChart()
        {
            SqlParameter[] parameters = { 
                                             new SqlParameter("@flag_no", '1'){SqlDbType = System.Data.SqlDbType.VarChar,Size = 1}
                                        };
            var dt = _dbHelper.ExecuteQueryAsDataTable("pr_rpt_cls_sale", CommandType.StoredProcedure, parameters);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new ChartResponseModel();
            }

            // Pie layout: each category name is paired with sale_pret.
            var chartResult = DataTableToChart(
                    dt,
                    "pie",
                    "cls_name",
                    "sale_pret");

            return chartResult;

        }

        /// <summary>
        /// 会员消费构成
        /// </summary>
        /// <returns></returns>
        public ChartResponseModel GetVipSaleForChart()
        {
            SqlParameter[] parameters = { 
                                             new SqlParameter("@flag_no", '1'){SqlDbType = System.Data.SqlDbType.VarChar,Size = 1}
                                        };
            var dt = _dbHelper.ExecuteQueryAsDataTable("pr_rpt_vip_sale", CommandType.StoredProcedure, parameters);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new ChartResponseModel();
            }

            // Pie layout: each member class is paired with vip_pret.
            var chartResult = DataTableToChart(
                    dt,
                    "pie",
                    "vip_cls",
                    "vip_pret");

            return chartResult;

        }

        /// <summary>
        /// 计划销售完成情况
        /// </summary>
        /// <returns></returns>
        public ChartResponseModel GetPlanSaleForChart()
        {
            SqlParameter[] parameters = { 
                                         new SqlParameter("@flag_no", '1'){SqlDbType = System.Data.SqlDbType.VarChar,Size = 1}
                                        };
            var dt = _dbHelper.ExecuteQueryAsDataTable("pr_rpt_plan_sale", CommandType.StoredProcedure, parameters);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new ChartResponseModel();
            }

            // Two pie charts are built over the same plan_cls labels, titled as planned amount and
            // completed amount, so their series can be told apart once merged.
            var chartResult = DataTableToChart(
                    dt,
                    "pie",
                    "plan_cls",
                    "plan_amt",
                    "计划金额");
            var chartResult1 = DataTableToChart(
                    dt,
                    "pie",
                    "plan_cls",
                    "finish_amt",
                    "完成金额");
            // Appending the second chart's series into the first gives one response with two
            // series and the same labels.
            foreach (var item in chartResult1.Series)
            {
                chartResult.Series.Add(item);
            }
            return chartResult;

        }

        /// <summary>
        /// 支付方式销售构成
        /// </summary>
        /// <returns></returns>
        public ChartResponseModel GetPaySaleForChart()
        {
            SqlParameter[] parameters = { 
                                             new SqlParameter("@flag_no", '1'){SqlDbType = System.Data.SqlDbType.VarChar,Size = 1}
                                        };
            var dt = _dbHelper.ExecuteQueryAsDataTable("pr_rpt_pay_sale", CommandType.StoredProcedure, parameters);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new ChartResponseModel();
            }

            // Pie layout: each payment method name, read from the payawy_name column, is paired
            // with pay_pret.
            var chartResult = DataTableToChart(
                    dt,
                    "pie",
                    "payawy_name",
                    "pay_pret");

            return chartResult;

        }
        /// <summary>
        /// 热销商品排行
        /// </summary>
        /// <returns></returns>
        public WebResponseModel GetHotItem()
        {
            SqlParameter[] parameters = { 
                                    new SqlParameter("@flag_no", '1'){SqlDbType = System.Data.SqlDbType.VarChar,Size = 1}
                                        };
            // The hot-item ranking is returned as the raw DataTable, with no column mapping.
            var dt = _dbHelper.ExecuteQueryAsDataTable("pr_rpt_hot_item", CommandType.StoredProcedure, parameters);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new WebResponseModel() { Success = false,Message="数据访问失败" };
            }
            return new WebResponseModel() { Success = true, Data = dt };
        }


        /// <summary>
        /// Converts rows into one chart series named yTitle, which is null when omitted. For rows
        /// (A01, 1200) and (A02, 800), a pie or column chart yields Data
        /// [["A01",1200],["A02",800]], while a bar chart yields Categories ["A01","A02"] and Data
        /// [1200,800].
        /// </summary>
        public ChartResponseModel DataTableToChart(DataTable dt, string chartType, string x, string y, string yTitle = null)
        {
            // These checks make the method usable on its own, since the callers in this class
            // already return before an empty table reaches it.
            if (dt==null){
                return new ChartResponseModel();
            }
            if(dt.Rows.Count==0)
            {
                return new ChartResponseModel();
            }
            ChartResponseModel chart = new ChartResponseModel();
            // The type string is compared case-sensitively. Any value other than pie, pie3d,
            // column or bar leaves the chart with no categories and no series, and a null type
            // throws.
            if (chartType.Equals("pie") || chartType.Equals("pie3d"))
            {
                List<object> objList = new List<object>();
                foreach (DataRow row in dt.Rows)
                {
                    objList.Add(new object[] { Utility.GetColumnValueToString(row, x), Utility.GetColumnValue(row,y)});
                }
                chart.Series.Add(new { Name = yTitle, Data =objList});
            }
            else if(chartType.Equals("column"))
            {
                List<object> objList = new List<object>();

                foreach (DataRow row in dt.Rows)
                {
                    objList.Add(new object[] { Utility.GetColumnValueToString(row, x), Utility.GetColumnValue(row, y) });
                }
                chart.Series.Add(new { Name = yTitle, Data = objList });
            }
            else if (chartType.Equals("bar"))
            {
                List<object> objList = new List<object>();
                foreach (DataRow row in dt.Rows)
                {
                    // Categories and values are added in the same pass, so index i of Categories
                    // matches index i of the series data.
                    chart.Categories.Add(Utility.GetColumnValueToString(row, x));
                    objList.Add(Utility.GetColumnValue(row, y));
                }
                chart.Series.Add(new { Name = yTitle, Data = objList });
            }
           return chart;
        }
    }
}
