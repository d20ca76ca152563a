/*
 * Serves supplier-side reports on sheets in t_pm_sheet_master and t_pm_sheet_detail whose trans_no
 * is 'RO'. FindData reads filter values from the request and binds them as typed SqlParameters,
 * scoping the list to the signed-in user's SupplierId. It then merges any remaining grid filters
 * into the SQL and hands everything to the helper's grouped pagination, which fills the totals,
 * page rows and subtotals back into the same model. GetSheetInfo and GetDetails look up one
 * sheet's header and its line items by sheet number. FindData and GetSheetInfo set their SQL text
 * only for three SystemJoinType values taken from SystemJoinContext.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AlvaTo;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;

namespace MimeLio.Supplier.Business
{
    public class ReturnService : ServiceBase, IReturnService
    {
        private IDatabaseHelper _helper = InitDbHelper();
        /// <summary>
        /// Builds the report of approved 'RO' sheets for the current supplier. It returns one row
        /// per detail line, numbered in sheet_no order and grouped by voucher_no, with sup_name as
        /// the group title and subtotals for the quantities and the amount.
        /// </summary>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            var filters = request.Rules;
            var sheetNo = filters.GetQueryCondiction<string>("sheetNo");
            var itemNo = filters.GetQueryCondiction<string>("itemNo");
            var beginDateString = filters.GetQueryCondiction<string>("beginDate");
            var endDateString = filters.GetQueryCondiction<string>("endDate");

            var enablePagination = filters.GetQueryCondiction<string>("EnablePagination");
            var UrlString = filters.GetQueryCondiction<string>("Url");

            var filtersString = filters.GetFilterQuery();

            // 是否启用分页
            bool enablePaginationValue = enablePagination != null && !enablePagination.IsTrue();

            string selectBuilder = "";
           
            // The SQL text is set only for these three system types. sup_name, branch_name and
            // order_man come from correlated subqueries. The left outer join to t_bd_item_info
            // keeps detail lines that have no item record.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
               SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
               SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                selectBuilder = @" select ROW_NUMBER() OVER(ORDER BY t_pm_sheet_master.sheet_no) AS nums,
                    (select sup_name from t_bd_supcust_info a where a.supcust_no = t_pm_sheet_master.supcust_no) as  sup_name ,
                        t_pm_sheet_master.sheet_no,
                    (select branch_name from t_bd_branch_info where branch_no = t_pm_sheet_master.branch_no ) as branch_name,
	                    t_pm_sheet_master.work_date,
                    (select oper_name from t_sys_operator where oper_id = t_pm_sheet_master.order_man) as order_man,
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
                      and t_pm_sheet_master.trans_no = 'RO'
                      and t_pm_sheet_master.approve_flag = '1' 
                      and t_pm_sheet_master.sheet_no LIKE @sheetNo
                      and t_pm_sheet_detail.item_no LIKE @itemNo
                      and t_pm_sheet_master.work_date BETWEEN @beginDate AND @endDate ";
            }
            

            // @supcustNo is bound from the signed-in user's SupplierId rather than from the
            // request filters.
            var supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            // Both sheetNo and itemNo are passed through LikeQueryDefault because the SQL compares
            // them with LIKE.
            sheetNo = sheetNo.LikeQueryDefault();
            itemNo = itemNo.LikeQueryDefault();

            // QueryDate turns the two date strings into the BeginDate and EndDate values bound to
            // the BETWEEN range on work_date.
            var queryDate = new QueryDate(beginDateString, endDateString);

            // Parameter types and sizes are fixed here: supplier code as VarChar(8), sheet and
            // item patterns as VarChar(40), and both dates as DateTime.
            var queryCondition = new[]{
                    new SqlParameter("@supcustNo", supplierId){ SqlDbType = System.Data.SqlDbType.VarChar, Size = 8 },
                    new SqlParameter("@itemNo", itemNo){SqlDbType = System.Data.SqlDbType.VarChar,Size=40},
                    new SqlParameter("@sheetNo", sheetNo){SqlDbType = System.Data.SqlDbType.VarChar,Size=40},
                    new SqlParameter("@beginDate", queryDate.BeginDate){ SqlDbType = System.Data.SqlDbType.DateTime },
                    new SqlParameter("@endDate", queryDate.EndDate){ SqlDbType = System.Data.SqlDbType.DateTime }
                };

            List<SqlParameter> querylist = queryCondition.ToList();

            // The list, not the array, is handed to MergeFilterQuery, and that same list later
            // becomes the query's Parameters, so the merged SQL and its parameters travel
            // together.
            selectBuilder = selectBuilder.MergeFilterQuery(querylist, filters);
          
            int _PageIndex = request.PageIndex;
            int _PageSize = request.PageSize;
            // A non-null EnablePagination value that IsTrue rejects makes enablePaginationValue
            // true. The report then asks for every row at once, with paging turned off. Example: a
            // request for PageIndex 3 and PageSize 50 becomes PageIndex 1 and PageSize 2147483647,
            // with EnablePagination false. When the value is absent or accepted by IsTrue, the
            // request's page settings are used with paging on.
            if (enablePaginationValue)
            {
                _PageIndex = 1;
                _PageSize = int.MaxValue;
            }
            // num2 is the alias the SQL gives to send_qty, so the subtotals cover real_qty,
            // send_qty and sub_amt for each voucher_no group.
            var queryClause = new PaginationQueryModel
            {
                EnablePagination = !enablePaginationValue,
                SelectSql = selectBuilder,
                Parameters = querylist,
                PageIndex = _PageIndex,
                PageSize = _PageSize,
                OrderByField = "sheet_no",
                SubtotalFields = new[] { "real_qty","num2", "sub_amt" }.ToList(),
                GroupField = "voucher_no",
                GroupTitleField = "sup_name"

            };
            // The helper's results are read from queryClause afterwards: TotalRowCount, PageData
            // and Subtotal.
            _helper.GroupedPaginationQuery(queryClause);

            // Subtotal is turned into a single footer row keyed on voucher_no, passed as the only
            // element of the footer array.
            return new ReportResponseModel(queryClause.TotalRowCount, queryClause.PageData,
                new object[]{
                     queryClause.Subtotal.ToFooter("voucher_no")
               });
        }


        /// <summary>
        /// Returns the header of one 'RO' sheet matched by exact sheet number. The result is null
        /// for a blank number or when no row matches. Unlike FindData, the query has no supplier or
        /// approve_flag condition.
        /// </summary>
        public OrderModel GetSheetInfo(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            string selectBuilder = "";
           
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
              SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
              SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // memo is selected twice, once as memo and once as other2, so both OrderModel
                // fields receive the same text.
                selectBuilder = @"SELECT t_pm_sheet_master.sheet_no,   
                            (select sup_name from t_bd_supcust_Info where t_bd_supcust_Info.supcust_no = t_pm_sheet_master.supcust_no) as sup_name,
                            (select oper_name from t_sys_operator where oper_id = t_pm_sheet_master.order_man) as order_man,    
                            t_pm_sheet_master.valid_date,   
                            t_pm_sheet_master.oper_date,
                            t_pm_sheet_master.pay_date,
                            t_pm_sheet_master.branch_no,
                            (select branch_name from t_bd_branch_info where t_bd_branch_info.branch_no = t_pm_sheet_master.branch_no) as branch_name,   
                            t_pm_sheet_master.memo  as memo ,   
                            t_pm_sheet_master.sheet_amt,
                            t_pm_sheet_master.memo as other2
                            FROM t_pm_sheet_master  
                            WHERE t_pm_sheet_master.trans_no = 'RO'
                            and t_pm_sheet_master.sheet_no = @sheet_no ";
            }

            // 主表信息
            var masterInfo = _helper.ExecuteQueryAsList<OrderModel>(selectBuilder,
                System.Data.CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 }
                ).SingleOrDefault();
            // SingleOrDefault above yields null when no header row exists and throws if the sheet
            // number matches more than one header row.
            if (masterInfo == null)
            {
                return null;
            }

            return masterInfo;
        }

        /// <summary>
        /// Lists the detail lines of one sheet by exact sheet number, with no trans_no or supplier
        /// condition, and returns null for a blank number. The left join keeps lines whose item_no
        /// has no t_bd_item_info row; their item columns come back null.
        /// </summary>
        public IList<OrderDetailModel> GetDetails(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }
           
            string selectBuilder = @"SELECT    
                                t_pm_sheet_detail.item_no,  
                                t_bd_item_info.item_subno,  
                                t_pm_sheet_detail.valid_price,   
                                t_pm_sheet_detail.real_qty,
                                t_pm_sheet_detail.sub_amt, 
                                t_pm_sheet_detail.large_qty,
                                t_pm_sheet_detail.send_qty as num2,
                                t_bd_item_info.item_name,   
                                t_bd_item_info.unit_no,     
                                t_bd_item_info.item_size,
                                t_pm_sheet_detail.other3
                                FROM t_pm_sheet_detail left join t_bd_item_info 
                                on ( t_pm_sheet_detail.item_no = t_bd_item_info.item_no )   
                                WHERE (t_pm_sheet_detail.sheet_no = @sheet_no) ";

            // @sheet_no is bound as VarChar(30), matching GetSheetInfo.
            var infos = _helper.ExecuteQueryAsList<OrderDetailModel>(selectBuilder,
                System.Data.CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 30 });
            return infos;
        }
    }
}
