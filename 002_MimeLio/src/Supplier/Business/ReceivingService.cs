/*
 * Lists approved purchase receiving lines (trans_no 'PI', approve_flag '1') for the current
 * supplier, one row per sheet detail, filtered by sheet number, item number and work date. The SQL
 * is built for three SystemJoinType values and then handed, with its parameters and the request's
 * filter rules, to the shared grouped-pagination helper, which groups rows by sheet_no under the
 * supplier name and subtotals quantities and amounts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

using EVMETOR.Core.Data;

using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Supplier.BaseData;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;
using AlvaTo;

namespace MimeLio.Supplier.Business
{
    public class ReceivingService : ServiceBase, IReceivingService
    {
        private IDatabaseHelper _helper = ServiceBase.InitDbHelper();

        #region 收货单查询
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            var rules = request.Rules;
            var sheetNo = rules.GetQueryCondiction<string>("sheetNo");
            var itemNo = rules.GetQueryCondiction<string>("itemNo");
            var beginDate = rules.GetQueryCondiction<string>("beginDate");
            var endDate = rules.GetQueryCondiction<string>("endDate");
            string EnablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            rules.GetQueryCondiction<string>("Url");
            var filterQuery = rules.GetFilterQuery();
            // Inverted sense: true only when the EnablePagination rule is present and not true,
            // and a true value turns paging off below; a missing rule keeps paging on.
            bool enablePagination = EnablePagination != null ? !(EnablePagination.IsTrue()) : false; 
            string selectSql = "";
            // Only these three systems get a query; for any other system selectSql stays an empty
            // string.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // The comma join with the WHERE equality yields one row per detail line; send_qty
                // is aliased num2, the name the subtotal list below expects.
                selectSql = @" select ROW_NUMBER() OVER(ORDER BY t_pm_sheet_master.sheet_no) AS nums,
                    (select sup_name from t_bd_supcust_info a where a.supcust_no = t_pm_sheet_master.supcust_no) as  sup_name ,
                        t_pm_sheet_master.sheet_no,
                    (select branch_name from t_bd_branch_info where branch_no = t_pm_sheet_master.branch_no ) as branch_name,
	                    t_pm_sheet_master.work_date,
                        (Select oper_name from t_sys_operator where oper_id=t_pm_sheet_master.order_man) as order_man,
                        t_pm_sheet_master.voucher_no,
                        t_pm_sheet_detail.item_no,
                        t_bd_item_info.item_name,
                        t_pm_sheet_detail.valid_price,
                        t_pm_sheet_detail.real_qty,
                        t_pm_sheet_detail.send_qty as num2,
                        t_pm_sheet_detail.sub_amt
                    from t_pm_sheet_master,t_pm_sheet_detail
                    LEFT OUTER JOIN t_bd_item_info  ON  t_pm_sheet_detail.item_no = t_bd_item_info.item_no 
                    where t_pm_sheet_master.sheet_no = t_pm_sheet_detail.sheet_no
                      and t_pm_sheet_master.supcust_no = @supcustNo
                      and t_pm_sheet_master.trans_no = 'PI'
                      and t_pm_sheet_master.approve_flag = '1' 
                      and t_pm_sheet_master.sheet_no LIKE @sheetNo
                      and t_pm_sheet_detail.item_no LIKE @itemNo
                      and t_pm_sheet_master.work_date BETWEEN @beginDate AND @endDate ";
            }
            string supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
            // Both inputs become LIKE patterns bound to @sheetNo and @itemNo.
            sheetNo = Utility.LikeQueryDefault(sheetNo);
            itemNo = Utility.LikeQueryDefault(itemNo);
            var date = new QueryDate(beginDate, endDate);
            var sp = new[] { 
                new SqlParameter("@supcustNo", supcustNo){SqlDbType = SqlDbType.VarChar,Size = 8},
                new SqlParameter("@itemNo", itemNo){SqlDbType = SqlDbType.VarChar,Size = 40},
                new SqlParameter("@sheetNo", sheetNo){SqlDbType = SqlDbType.VarChar,Size = 40},
                new SqlParameter("@beginDate", date.BeginDate){SqlDbType = SqlDbType.DateTime},
                new SqlParameter("@endDate", date.EndDate){SqlDbType = SqlDbType.DateTime}
            };
            var lstParameters = sp.ToList();
            // MergeFilterQuery gets the parameter list and the rules, so filters it adds can bring
            // their own parameters; it must run before the list goes into the pagination model.
            selectSql = selectSql.MergeFilterQuery(lstParameters, rules);
            var pageindex = request.PageIndex;
            var pagesize = request.PageSize;
            // With paging off, page 1 of size Int32.MaxValue returns every matching row in one
            // page.
            if (enablePagination)
            {
                pageindex = 1;
                pagesize = Int32.MaxValue;
            }
            // EnablePagination = !enablePagination restores the positive sense: paging stays on
            // unless the rule said otherwise.
            var paginationModel = new PaginationQueryModel
            {
                EnablePagination = !enablePagination,
                SelectSql = selectSql,
                Parameters = lstParameters,
                PageIndex = pageindex,
                PageSize = pagesize,
                OrderByField = "sheet_no",
                SubtotalFields = new List<string>(new[] { "real_qty", "num2","sub_amt" }),
                GroupField = "sheet_no",
                GroupTitleField = "sup_name"
            };
            // The helper fills TotalRowCount, PageData and Subtotal on the model, which are read
            // back on the next line.
            _helper.GroupedPaginationQuery(paginationModel, false);
            // The subtotals become a footer row keyed on sheet_no, returned alongside the page
            // rows and total count.
            return new ReportResponseModel(paginationModel.TotalRowCount, paginationModel.PageData, new object[]{ CommonEnum.ToFooter(paginationModel.Subtotal,"sheet_no")});
        }
        #endregion
    }
}
