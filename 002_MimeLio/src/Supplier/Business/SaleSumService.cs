/*
 * Builds a supplier sales summary report from the current user's supplier id and the request
 * filters. FindData reads the query conditions, picks paged or all-rows mode and fills a
 * PaginationQueryModel with the SQL parameters. GetQueryModel then sets the aggregate SQL, sort
 * order, group field and subtotal columns on that same model. The shared database helper runs it,
 * and FindData reads the totals, page rows and subtotals back off the model into the response,
 * adding one footer row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AlvaTo;
using AlvaTo.Models;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;
using EVMETOR.Core.Data;
using AlvaTo.Supplier;
using EVMETOR.Core;
using System.Data.SqlClient;
using AlvaTo.Models.BaseData;


namespace MimeLio.Supplier.Business
{
    public class SaleSumService : ServiceBase, ISaleSumService
    {
        /// <summary>
        /// Created once per service instance by InitDbHelper and used for the single query each
        /// FindData call runs.
        /// </summary>
        private IDatabaseHelper _helper = InitDbHelper();

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            string operType = EVMETORContext.Current.CurrentUser.OperType;

            // Substring test against the allowed type text: a type not found in it gets an empty
            // report with zero rows, and no query runs.
            if ("A/B/C/D/F".IndexOf(operType) <= -1)
            {
                return new ReportResponseModel(0, new Object[0], new Object[0]);
            }

            var rules = request.Rules;
            string tabIndex = rules.GetQueryCondiction<string>("tabIndex", false);
            string branchNo = rules.GetQueryCondiction<string>("branchNo", false);
            string itemCls = rules.GetQueryCondiction<string>("itemCls", false);
            string itemBrand = rules.GetQueryCondiction<string>("itemBrand", false);
            string beginDate = rules.GetQueryCondiction<string>("beginDate", false);
            string endDate = rules.GetQueryCondiction<string>("endDate", false);
            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination", false);
            // A missing EnablePagination condition is treated as "1" before the paging decision
            // below.
            enablePagination = enablePagination ?? "1";
            string Url = rules.GetQueryCondiction<string>("Url", false);
            string filter = rules.GetFilterQuery();
            // Despite its name, isPage true means paging is off; the model later receives its
            // negation as EnablePagination.
            bool isPage = enablePagination != null && !enablePagination.IsTrue();
            string supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;
            // With paging off, everything comes back as one page: pageIndex 1 and pageSize
            // int.MaxValue give @begin 1 and @end int.MaxValue, so the multiplication cannot
            // overflow.
            if (isPage)
            {
                pageIndex = 1;
                pageSize = int.MaxValue;
            }

            #region 查询条件
            branchNo = branchNo.LikeQueryDefault();
            itemCls = itemCls.LikeQueryDefault();
            itemBrand = itemBrand.LikeQueryDefault();
            QueryDate date = new QueryDate(beginDate, endDate);
            // @begin and @end are the 1-based row bounds of the requested page; for example, page
            // 3 of size 20 gives rows 41 to 60. Dates are sent as yyyy-MM-dd strings and compared
            // in SQL with between.
            SqlParameter[] sqlParams = new SqlParameter[]{ 
               new SqlParameter("@supcustNo", supcustNo){SqlDbType=SqlDbType.VarChar,Size=8},
               new SqlParameter("@branchNo", branchNo){SqlDbType=SqlDbType.VarChar,Size=40},
               new SqlParameter("@itemCls", itemCls){SqlDbType=SqlDbType.VarChar,Size=40},
               new SqlParameter("@itemBrand", itemBrand){SqlDbType=SqlDbType.VarChar,Size=40},
               new SqlParameter("@beginDate", date.BeginDate.ToString("yyyy-MM-dd")){SqlDbType=SqlDbType.VarChar},
               new SqlParameter("@endDate", date.EndDate.ToString("yyyy-MM-dd")){SqlDbType=SqlDbType.VarChar},
               new SqlParameter("@begin",((pageIndex-1)*pageSize+1)){SqlDbType=SqlDbType.Int},
               new SqlParameter("@end",(pageIndex*pageSize)){SqlDbType=SqlDbType.Int}
            };

            List<SqlParameter> parameters = sqlParams.ToList();

            // The empty SQL, sort and subtotal values here are replaced by GetQueryModel before
            // the query runs.
            PaginationQueryModel model = new PaginationQueryModel()
            {
                EnablePagination = !isPage,
                SelectSql = string.Empty,
                Parameters = parameters,
                PageIndex = pageIndex,
                PageSize = pageSize,
                OrderByField = "",
                SubtotalFields = new string[] { "" }.ToList(),
                GroupField = "",
                GroupTitleField = ""
            };
            GetQueryModel(operType, tabIndex, model);
            #endregion

            // The model's TotalRowCount, PageData and Subtotal are read right after this call, so
            // it must run before the response is built.
            _helper.GroupedPaginationQuery(model, false);
            // The footer is a single object built from the subtotals and the group field.
            return new ReportResponseModel(
                model.TotalRowCount,
                model.PageData,
                new object[] { CommonEnum.ToFooter(model.Subtotal, model.GroupField) }
            );
        }


        /// <summary>
        /// Mutates the model passed in by FindData in place rather than returning a new one.
        /// </summary>
        private void GetQueryModel(string operType, string tabIndex, PaginationQueryModel model)
        {
            string selectSql_Min = string.Empty;
            ISCommonService _ICommonService = EVMETORContext.Current.Container.Get<ISCommonService>();
            var _validateIsdrl = _ICommonService.Getdisplaysaleamt();

            // Returns one row per item, branch, sale price, brand and two-character class prefix.
            // Quantity adds POS, sales-order, return and send quantities, while amount adds POS,
            // sales-order and return amounts. Day rows where both combined values are zero are
            // left out. The class name is looked up by the two-character prefix, so deeper classes
            // roll up under it.
            selectSql_Min = @"select 
                                t_da_jxc_daysum.item_no,
                                t_da_jxc_daysum.branch_no,
	                            t_bd_item_info.item_name,
                                left(t_bd_item_info.item_clsno,2) as item_clsno,
                               (select item_clsname from t_bd_item_cls where item_clsno = left(t_bd_item_info.item_clsno,2)) as item_clsname,
	                            (select branch_name from t_bd_branch_info where branch_no = t_da_jxc_daysum.branch_no) as branch_name,
	                            t_bd_item_info.item_brand,
                               (select item_brandname from t_bd_item_brand where t_bd_item_info.item_brand = t_bd_item_brand.item_brandno) brand_name,
                                sum(t_da_jxc_daysum.pos_qty + t_da_jxc_daysum.so_qty + pos_ret_qty + pos_send_qty) as pos_qty,--销售数量
	                            t_da_jxc_daysum.sale_price as settle_price,
	                            sum(t_da_jxc_daysum.pos_amt + t_da_jxc_daysum.so_amt + pos_ret_amt) as pos_amt--应结金额
                            from t_da_jxc_daysum,t_bd_item_info
                            where t_da_jxc_daysum.item_no = t_bd_item_info.item_no
                              and t_da_jxc_daysum.main_sup = @supcustNo
                              and t_da_jxc_daysum.oper_date between @beginDate and @endDate
                              AND t_da_jxc_daysum.branch_no like @branchNo
                              and t_bd_item_info.item_clsno like @itemCls
                              and t_bd_item_info.item_brand like @itemBrand 
                              and ((t_da_jxc_daysum.pos_qty + t_da_jxc_daysum.so_qty + pos_ret_qty + pos_send_qty) <>0 or 
                              (t_da_jxc_daysum.pos_amt + t_da_jxc_daysum.so_amt + pos_ret_amt) <> 0 )
                            group by t_da_jxc_daysum.item_no,
                            t_bd_item_info.item_name,
                            t_da_jxc_daysum.sale_price, 
                            t_bd_item_info.item_brand,
                            left(t_bd_item_info.item_clsno,2),
                            t_da_jxc_daysum.branch_no";
            // These sort columns are aliases from the select list, so they rely on those alias
            // names staying the same.
            model.OrderByField = "branch_name,item_clsno,item_no";
            model.GroupField = "item_no";
            // Subtotals of pos_qty and pos_amt are taken per item_no group, and both names must
            // match the select aliases.
            model.SubtotalFields = new string[] { "pos_qty", "pos_amt" }.ToList();
            model.SelectSql = selectSql_Min;
        }
    }
}
