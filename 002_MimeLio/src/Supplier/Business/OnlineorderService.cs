/*
 * Lists, reads, creates, edits and approves a supplier's purchase order sheets, which are stored
 * in t_pm_sheet_master and t_pm_sheet_detail and filtered by the signed-in user's SupplierId. A
 * sheet the supplier makes carries trans_no 'WP' and starts with approve_flag '0'. SubmitSheet
 * approves it by copying it into a new 'PO' sheet whose voucher_no holds the WP number, and then
 * sets the WP sheet's approve_flag to '1'. FindData, TopList and GetDetails use that link, joining
 * PO rows back to WP rows on voucher_no to show confirmed quantities, amounts and receipt status.
 * Every read query is built only when SystemJoinContext reports ISSYYTPROV3, ISSYYTV3 or ISSZMV10.
 * The three writers run all their statements on one command inside one ReadCommitted transaction
 * taken from _helper.
 */
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AlvaTo;
using AlvaTo.Common;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Supplier;
using AlvaTo.Supplier.BaseData;
using AlvaTo.Utils;

namespace MimeLio.Supplier.Business
{
    /// <summary>
    /// Implements the supplier order-service contract on top of ServiceBase. It keeps no
    /// per-request state besides _helper, so each call takes its sheet number from its arguments
    /// and its supplier from the current user.
    /// </summary>
    public class OnlineorderService : ServiceBase, AlvaTo.Supplier.Business.OnorderService
    {
        /// <summary>
        /// One database helper is created with the service and shared by every method. The read
        /// methods query through it directly, and AddSheet, UpdateSheet and SubmitSheet open their
        /// transactions from it.
        /// </summary>
        private IDatabaseHelper _helper = InitDbHelper();
        /// <summary>
        /// Builds a flat list of master rows with a status label and hands it to
        /// GroupedPaginationQuery, which produces both the page and a subtotal footer. FindData
        /// below produces the order list through its own union query and paging path instead.
        /// </summary>
        [Obsolete("该操作为带合计行示例，不可使用，请使用FindData获取数据")]
        public ReportResponseModel FindList1(ReportQueryModel request)
        {
            var rules = request.Rules;
            var billNo = rules.GetQueryCondiction<string>("orderNo");
            var beginDate = rules.GetQueryCondiction<string>("beginDate");
            var endDate = rules.GetQueryCondiction<string>("endDate");
            var isPage = rules.GetQueryCondiction<string>("EnablePagination");
            var url = rules.GetQueryCondiction<string>("Url");

            var filterQuery = rules.GetFilterQuery();
            // Paging is switched off only when an EnablePagination condition is present and IsTrue
            // reports it false. When the condition is absent, isPage is null and paging stays on.
            var disablePager = isPage != null && !isPage.IsTrue();
            string sql = "";
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // The CASE treats a NULL order_status as '0'. Codes 0 to 3 map to not received,
                // partly received, fully received and terminated, and any other code falls back to
                // the same label as 0.
                sql = @"select t_pm_sheet_master.sheet_no,
                    t_pm_sheet_master.sheet_amt,
                    t_pm_sheet_master.valid_date,
                    t_pm_sheet_master.work_date,
                    (case isnull(t_pm_sheet_master.order_status,'0')
                    when '0' then '未进货'
                    when '1' then '部分进货'
                    when '2' then '全部进货'
                    when '3' then '订单终止'
                    else '未进货' end) order_sta
                from t_pm_sheet_master";
            }
            string supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            var parameter = new System.Data.SqlClient.SqlParameter("@SupplierId", supplierId)
            {
                SqlDbType = System.Data.SqlDbType.VarChar,
                Size = 4,
            };
            var parameters = new List<System.Data.SqlClient.SqlParameter> { parameter };
            // The supplier id goes in as @SupplierId. MergeFilterQuery is given the SQL, this
            // parameter list and the rules, and the SQL it returns replaces the original text.
            sql = sql.MergeFilterQuery(parameters, rules);
            //带合计行，所有数据都要传回来，所以避免二次查询设置为全数据
            var pageIndex = request.PageIndex;
            var pageSize = request.PageSize;
            if (disablePager)
            {
                pageIndex = 1;
                // For example, a request for page 4 of 25 rows becomes page 1 of int.MaxValue rows
                // when paging is off, so a single page carries every row.
                pageSize = int.MaxValue;
            }

            // GroupedPaginationQuery receives this model and fills in TotalRowCount, PageData and
            // Subtotal, which are read back on the next line. Rows are ordered by sheet_no,
            // grouping uses the field named "No", and the empty SubtotalFields list names no
            // column for subtotalling.
            var paginationQuery = new PaginationQueryModel
            {
                EnablePagination = !disablePager,
                SelectSql = sql,
                Parameters = parameters,
                PageIndex = pageIndex,
                PageSize = pageSize,
                OrderByField = "sheet_no",
                SubtotalFields = new string[] {  }.ToList(),
                GroupField = "No",
                GroupTitleField = "No",
            };
            DatabaseHelperExtension.GroupedPaginationQuery(_helper, paginationQuery);
            // Subtotal is turned into one footer row keyed on sheet_no and returned as the only
            // footer entry, next to the page data and the overall row count.
            return new ReportResponseModel(paginationQuery.TotalRowCount, paginationQuery.PageData, new object[] { paginationQuery.Subtotal.ToFooter("sheet_no") });
        }
        
        /// <summary>
        /// Returns the current supplier's WP sheets, each paired with the PO sheet that approval
        /// created from it, paged by row number. Unapproved sheets are listed whatever their date,
        /// approved sheets only within the requested work_date range, and both must match the
        /// sheet-number filter.
        /// </summary>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            var rules = request.Rules;
            // sheetNo ends up in a LIKE match against sheet_no. beginDate and endDate bound only
            // the approved half of the union below.
            var sheetNo = rules.GetQueryCondiction<string>("sheetNo");
            var beginDate = rules.GetQueryCondiction<string>("beginDate");
            var endDate = rules.GetQueryCondiction<string>("endDate");
            var isPage = rules.GetQueryCondiction<string>("EnablePagination");
            var url = rules.GetQueryCondiction<string>("Url");

            var filterQuery = rules.GetFilterQuery();
            var disablePager = isPage != null && !isPage.IsTrue();
            // The approve_flag column returned to the caller describes the linked PO sheet, not
            // the WP sheet. It is blank for unapproved WP rows. Otherwise PO flag 0 gives
            // unapproved and 1 gives approved, while 3, any other value, or a missing PO row (NULL
            // turned into '3' by isnull) gives deleted. The WP sheet's own flag is returned
            // separately as web_status.
            string sql = "";

            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Derived table a unions two sets of this supplier's WP sheets: those with
                // approve_flag '0', labelled unapproved with no date limit, and those with
                // approve_flag '1', labelled approved and limited to work_date BETWEEN the two
                // dates (inclusive). Each row is left-joined to the supplier's PO sheet whose
                // voucher_no equals the WP sheet_no, so unapproved sheets normally show NULL PO
                // columns. The outer ROW_NUMBER numbers the combined rows as nums in sheet_no
                // order.
                sql = @" select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,* FROM (
                                        select a.sheet_no,
                                               b.relate_sheet_no,
                                               a.sheet_amt,
                                               b.sheet_amt1,
                                               a.work_date,
                                               a.valid_date,
                                               a.order_sta,
                                               (case a.order_sta
                                                    when '未审核' then ''
                                                    else
	                                               (case isnull(b.approve_flag,'3')
                                                            when  '0'  then '未审核'
                                                            when  '1'  then '已审核' 
                                                            when  '3'  then '已删除' 
                                                            else  '已删除'  end)end) as approve_flag,
                                               b.order_status,
                                               a.other2,
                                               a.web_status 
                                from (select t_pm_sheet_master.sheet_no,
                                            t_pm_sheet_master.sheet_amt,
                                            t_pm_sheet_master.valid_date,
                                            t_pm_sheet_master.work_date,
                                            t_pm_sheet_master.approve_flag AS web_status,
	                                        '未审核' as order_sta,
	                                        supcust_no,
	                                        other2
                                        from t_pm_sheet_master
                                        where t_pm_sheet_master.supcust_no = @supcustNo
                                            and t_pm_sheet_master.trans_no = 'WP'
                                            and t_pm_sheet_master.approve_flag = '0'
                                            and sheet_no LIKE @sheetNo
                                        UNION
                                        SELECT t_pm_sheet_master.sheet_no,
                                                t_pm_sheet_master.sheet_amt,
                                                t_pm_sheet_master.valid_date,
                                                t_pm_sheet_master.work_date,
                                                t_pm_sheet_master.approve_flag AS web_status,
                                                '已审核' as order_sta,
                                                supcust_no,
                                                other2
                                         from t_pm_sheet_master
                                         where t_pm_sheet_master.supcust_no  = @supcustNo
                                            and t_pm_sheet_master.trans_no = 'WP'
                                            and t_pm_sheet_master.approve_flag = '1'
                                            and sheet_no LIKE @sheetNo 
                                            and work_date BETWEEN @beginDate AND @endDate       
                                    ) a
                                left join (select sheet_no as relate_sheet_no,
                                                   voucher_no,
                                                   sheet_amt as sheet_amt1,
                                                   approve_flag,
                                                   (case isnull(order_status,'0')
                                                                    when '0' then '未进货'
                                                                    when '1' then '部分进货'
                                                                    when '2' then '全部进货'
                                                                    when '3' then '已终止'
                                                                    else '未进货' end) order_status 
                                            from t_pm_sheet_master 
			                                where t_pm_sheet_master.supcust_no = @supcustNo
				                                    and t_pm_sheet_master.trans_no = 'PO') b on a.sheet_no = b.voucher_no
                                                                                        )AS t";
            }
            // The supplier comes from the signed-in user, not from the request rules, and every
            // subquery above filters on @supcustNo with it.
            string supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            var pageIndex = request.PageIndex;
            var pageSize = request.PageSize;
            // Same switch as in FindList1: with paging off the whole result is requested as page 1
            // of int.MaxValue rows.
            if (disablePager)
            {
                pageIndex = 1;
                pageSize = int.MaxValue;
            }
            // The converted value is bound to @sheetNo, which both halves of the union compare
            // with LIKE.
            sheetNo = Utility.LikeQueryDefault(sheetNo);//传的必须是String
            // Only the BeginDate and EndDate of this object are used. They bind the two DateTime
            // parameters that limit the approved half of the union.
            var date = new QueryDate(beginDate, endDate);
            // @begin and @end are 1-based inclusive row bounds. For example, pageIndex 3 and
            // pageSize 20 give 41 and 60. With paging off they become 1 and int.MaxValue, since
            // (1-1)*MaxValue+1 is 1 and 1*MaxValue stays in range. Neither name appears in the
            // literal query, so any use of them comes from the text StringToPagedDataSql returns.
            var parameter = new System.Data.SqlClient.SqlParameter[]
            {
                new System.Data.SqlClient.SqlParameter("@supcustNo", supplierId)
                {
                    // For a VarChar parameter, Size limits how many characters are sent to the
                    // server, so a supplier id longer than 8 characters would be cut to 8 before
                    // it is compared with supcust_no.
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 8,
                },
                new System.Data.SqlClient.SqlParameter("@sheetNo", sheetNo)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 40,
                },
                new System.Data.SqlClient.SqlParameter("@beginDate", date.BeginDate)
                {
                    SqlDbType = System.Data.SqlDbType.DateTime
                },
                new System.Data.SqlClient.SqlParameter("@endDate", date.EndDate)
                {
                    SqlDbType = System.Data.SqlDbType.DateTime
                },
                new System.Data.SqlClient.SqlParameter("@begin", (pageIndex - 1) * pageSize+1)
                {
                    SqlDbType = System.Data.SqlDbType.Int
                },
                new System.Data.SqlClient.SqlParameter("@end", pageIndex * pageSize)
                {
                    SqlDbType = System.Data.SqlDbType.Int
                }
            };
            var parameters = parameter.ToList();

            // The query is rewritten by StringToPagedDataSql before it runs. GetPagedDataTable
            // then reports the overall row count through its out argument, and that count is
            // returned with the page's DataTable.
            sql = sql.StringToPagedDataSql();
            int total = 0;
            var dt = _helper.GetPagedDataTable(sql, System.Data.CommandType.Text, out total, Utility.CreateParameter(parameters.ToArray()));
            return new ReportResponseModel(total, dt);
        }

        /// <summary>
        /// Returns up to top of the supplier's WP sheets, latest work_date first. It uses the same
        /// columns and PO join as FindData but applies no sheet-number or date filter and no
        /// paging. The count returned is the number of rows actually fetched, not a grand total.
        /// </summary>
        public ReportResponseModel TopList(int top)
        {
            string sql = "";

            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // top is an int placed into the text by string.Format, so only a number can reach
                // the TOP clause, and 0 gives an empty table. Unlike FindData, a PO approve_flag
                // other than 0, 1 or 3 gives a blank label here rather than deleted, while a
                // missing PO row still maps to deleted through isnull.
                sql = string.Format(@" select top {0} * FROM (
                                        select a.sheet_no,
                                               b.relate_sheet_no,
                                               a.sheet_amt,
                                               b.sheet_amt1,
                                               a.work_date,
                                               a.valid_date,
                                               a.order_sta,
	                                           (case a.order_sta
                                                    when '未审核' then ''
                                                    else
	                                               (case isnull(b.approve_flag,'3')
                                                            when  '0'  then '未审核'
                                                            when  '1'  then '已审核' 
                                                            when  '3'  then '已删除' 
                                                            else  ''  end) end) as approve_flag,
                                               b.order_status,
                                               a.other2,
                                               a.web_status 
                                from (select t_pm_sheet_master.sheet_no,
                                            t_pm_sheet_master.sheet_amt,
                                            t_pm_sheet_master.valid_date,
                                            t_pm_sheet_master.work_date,
                                            t_pm_sheet_master.approve_flag AS web_status,
	                                        '未审核' as order_sta,
	                                        supcust_no,
	                                        other2
                                        from t_pm_sheet_master
                                        where t_pm_sheet_master.supcust_no = @supcustNo
                                            and t_pm_sheet_master.trans_no = 'WP'
                                            and t_pm_sheet_master.approve_flag = '0'
                                        UNION
                                        SELECT t_pm_sheet_master.sheet_no,
                                                t_pm_sheet_master.sheet_amt,
                                                t_pm_sheet_master.valid_date,
                                                t_pm_sheet_master.work_date,
                                                t_pm_sheet_master.approve_flag AS web_status,
                                                '已审核' as order_sta,
                                                supcust_no,
                                                other2
                                         from t_pm_sheet_master
                                         where t_pm_sheet_master.supcust_no  = @supcustNo
                                            and t_pm_sheet_master.trans_no = 'WP'
                                            and t_pm_sheet_master.approve_flag = '1'  
                                    ) a
                                left join (select sheet_no as relate_sheet_no,
                                                   voucher_no,
                                                   sheet_amt as sheet_amt1,
                                                   approve_flag,
                                                   (case isnull(order_status,'0')
                                                                    when '0' then '未进货'
                                                                    when '1' then '部分进货'
                                                                    when '2' then '全部进货'
                                                                    when '3' then '已终止'
                                                                    else '未进货' end) order_status 
                                            from t_pm_sheet_master 
			                                where t_pm_sheet_master.supcust_no = @supcustNo
				                                    and t_pm_sheet_master.trans_no = 'PO') b on a.sheet_no = b.voucher_no
                                                                                        )AS t order by work_date desc ",top);
            }
            string supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            var parameter = new System.Data.SqlClient.SqlParameter[]
            {
                new System.Data.SqlClient.SqlParameter("@supcustNo", supplierId)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 8,
                },
            };
            // The query has only one placeholder, so @supcustNo is the only parameter bound.
            var dt = _helper.ExecuteQueryAsDataTable(sql, System.Data.CommandType.Text, parameter);
            return new ReportResponseModel(dt.Rows.Count, dt);
        }
        /// <summary>
        /// Loads one WP sheet header owned by the current supplier. When sheetNo is blank it
        /// instead returns a template for a new order without touching the database. It returns
        /// null when no WP sheet with that number belongs to this supplier.
        /// </summary>
        public OrderModel GetSheetInfo(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                // The template is dated now, with valid_date one month later by
                // DateTime.AddMonths. It carries the supplier number and the name that
                // ISupcustInfoService returns for it, and has no sheet number or lines.
                var supNo = EVMETORContext.Current.CurrentUser.SupplierId;
                var supService = EVMETORContext.Current.Container.Get<ISupcustInfoService>();
                var supName = supService.GetSupName(supNo);
                var data = new OrderModel
                {
                    oper_date = DateTime.Now,
                    valid_date = DateTime.Now.AddMonths(1),
                    supcust_no = supNo,
                    sup_name = supName,
                };
                return data;
            }
            string sql = "";
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Supplier and branch names come from correlated subqueries, so a missing lookup
                // row gives a NULL name instead of dropping the sheet. memo is returned twice, as
                // memo and as other2. A NULL approve_flag reads as web_status '0', which
                // SubmitSheet treats as not yet approved.
                sql = @"SELECT t_pm_sheet_master.sheet_no,   
                            (select sup_name from t_bd_supcust_Info where t_bd_supcust_Info.supcust_no = t_pm_sheet_master.supcust_no) as sup_name,
                            t_pm_sheet_master.order_man,    
                            t_pm_sheet_master.valid_date,   
                            t_pm_sheet_master.oper_date,  
                            t_pm_sheet_master.branch_no,
                            (select branch_name from t_bd_branch_info where t_bd_branch_info.branch_no = t_pm_sheet_master.branch_no) as branch_name,   
                            t_pm_sheet_master.memo  as memo ,   
                            t_pm_sheet_master.order_amt,
                            t_pm_sheet_master.memo as other2,
                            ISNULL(t_pm_sheet_master.approve_flag,'0') AS web_status
                            FROM t_pm_sheet_master  
                            WHERE t_pm_sheet_master.trans_no = 'WP'
                            and t_pm_sheet_master.sheet_no = @sheet_no
                            and t_pm_sheet_master.supcust_no = @supcust_no ";
            }

            // SingleOrDefault returns null when no row matches the sheet number and supplier, and
            // throws InvalidOperationException if more than one row does.
            var model = _helper.ExecuteQueryAsList<OrderModel>(sql, System.Data.CommandType.Text,
                new System.Data.SqlClient.SqlParameter("@sheet_no", sheetNo)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 30
                },
                new System.Data.SqlClient.SqlParameter("@supcust_no", EVMETORContext.Current.CurrentUser.SupplierId)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 8
                }).SingleOrDefault();
            if (model == null)
            {
                return null;
            }
            return model;
        }
        /// <summary>
        /// Returns the lines of one sheet with item details, confirmed figures from the approved PO
        /// sheet linked to it, and a stock quantity. A blank sheetNo returns null without any
        /// query. A sheet owned by another supplier fails the EXISTS test, so the result is an
        /// empty list rather than null.
        /// </summary>
        public IList<OrderDetailModel> GetDetails(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }
            string sql = "";
            string accountMode = "";
            // OperType 'A' uses batch stock. For 'B', the account mode is fetched from
            // ISCommonService and batch stock is used only when that mode is "0". For example, 'B'
            // with mode "1", or any other operator type, takes the branch-stock query in the else
            // branch.
            string OperType = EVMETORContext.Current.CurrentUser.OperType;
            if (OperType.Equals("B"))
            {
                var service = EVMETORContext.Current.Container.Get<ISCommonService>();
                accountMode = service.GetAccountMode();
            }
            if (OperType.Equals("A") || (OperType.Equals("B") && accountMode == "0"))
            {
                if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
                {
                    // Stock here is settle_qty from t_im_batch, summed per item over batches whose
                    // supplier and branch match this sheet's master row. confirm_qty, confirm_amt
                    // and confirm_largeqty come from lines of approved (approve_flag '1') PO
                    // sheets whose voucher_no is this sheet, and isnull turns a missing PO line
                    // into 0. send_qty is returned under the name num2.
                    sql = @"SELECT    
                                t_pm_sheet_detail.item_no,  
                                t_bd_item_info.item_subno,  
                                t_pm_sheet_detail.valid_price,   
                                t_pm_sheet_detail.real_qty,
                                isnull(a.confirm_qty,0) as confirm_qty,
                                t_pm_sheet_detail.sub_amt,
                                isnull(a.confirm_amt,0.00) as confirm_amt, 
                                t_pm_sheet_detail.large_qty,
                                isnull(a.confirm_largeqty,0) as confirm_largeqty,
                                t_pm_sheet_detail.send_qty as num2,
                                t_bd_item_info.item_name,   
                                t_bd_item_info.unit_no,     
                                t_bd_item_info.item_size,
                                t_bd_item_info.purchase_spec,
                                t_pm_sheet_detail.other3,
                                b.stock_qty  
                                FROM t_pm_sheet_detail
                                left join t_bd_item_info on ( t_pm_sheet_detail.item_no = t_bd_item_info.item_no )
                                left join (select voucher_no,
                                                  item_no,
                                                  large_qty as confirm_largeqty,
                                                  real_qty as confirm_qty,
                                                  sub_amt as confirm_amt 
                                           from t_pm_sheet_master
                                           inner join  t_pm_sheet_detail on t_pm_sheet_master.sheet_no = t_pm_sheet_detail.sheet_no
                                           where trans_no = 'PO' and t_pm_sheet_master.approve_flag = '1') a on ( a.voucher_no = t_pm_sheet_detail.sheet_no and a.item_no = t_pm_sheet_detail.item_no )
                                left join (select sum(settle_qty) stock_qty,t_im_batch.item_no 
                                            from t_im_batch
                                            inner join t_pm_sheet_master on t_pm_sheet_master.supcust_no = t_im_batch.supcust_no and t_pm_sheet_master.branch_no = t_im_batch.branch_no
                                            inner join t_pm_sheet_detail on t_pm_sheet_master.sheet_no = t_pm_sheet_detail.sheet_no 
                                            where t_pm_sheet_master.sheet_no = @sheet_no
                                                and t_im_batch.item_no = t_pm_sheet_detail.item_no
                                            group by t_im_batch.item_no 
                                            ) b on b.item_no = t_pm_sheet_detail.item_no
                                WHERE (t_pm_sheet_detail.sheet_no = @sheet_no)
                                    and exists (select 1 from t_pm_sheet_master m where m.sheet_no = @sheet_no and m.supcust_no = @supcust_no) ";
                }
            }
            else
            {
                if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
                {
                    // Here stock is t_im_branch_stock.stock_qty summed per item over every branch,
                    // with no filter on the sheet's branch or supplier. The item columns,
                    // confirmed columns and ownership test are the same as in the batch-stock
                    // query.
                    sql = @"SELECT    
                                t_pm_sheet_detail.item_no,  
                                t_bd_item_info.item_subno,  
                                t_pm_sheet_detail.valid_price,   
                                t_pm_sheet_detail.real_qty,
                                isnull(a.confirm_qty,0) as confirm_qty,
                                t_pm_sheet_detail.sub_amt,
                                isnull(a.confirm_amt,0.00) as confirm_amt, 
                                t_pm_sheet_detail.large_qty,
                                isnull(a.confirm_largeqty,0) as confirm_largeqty,
                                t_pm_sheet_detail.send_qty as num2,
                                t_bd_item_info.item_name,   
                                t_bd_item_info.unit_no,     
                                t_bd_item_info.item_size,
                                t_bd_item_info.purchase_spec,
                                t_pm_sheet_detail.other3,
                                b.stock_qty   
                                FROM t_pm_sheet_detail 
                                left join t_bd_item_info on ( t_pm_sheet_detail.item_no = t_bd_item_info.item_no )
                                left join (select voucher_no,
                                                  item_no,
                                                  large_qty as confirm_largeqty,
                                                  real_qty as confirm_qty,
                                                  sub_amt as confirm_amt 
                                           from t_pm_sheet_master
                                           inner join  t_pm_sheet_detail on t_pm_sheet_master.sheet_no = t_pm_sheet_detail.sheet_no
                                           where trans_no = 'PO' and t_pm_sheet_master.approve_flag = '1'
                                           ) a on ( a.voucher_no = t_pm_sheet_detail.sheet_no and a.item_no = t_pm_sheet_detail.item_no )
                                left join (select SUM(t_im_branch_stock.stock_qty) as stock_qty, t_im_branch_stock.item_no
                                           from t_im_branch_stock
                                           inner join t_pm_sheet_detail on t_pm_sheet_detail.item_no = t_im_branch_stock.item_no
                                           where t_pm_sheet_detail.sheet_no = @sheet_no
                                           group by t_im_branch_stock.item_no
                                          )b on ( b.item_no = t_pm_sheet_detail.item_no )
                                WHERE (t_pm_sheet_detail.sheet_no = @sheet_no)
                                    and exists (select 1 from t_pm_sheet_master m where m.sheet_no = @sheet_no and m.supcust_no = @supcust_no) ";
                }
            }
            // Both query variants use the same two placeholders, so one parameter pair serves
            // whichever SQL text was chosen.
            var details = _helper.ExecuteQueryAsList<OrderDetailModel>(sql, System.Data.CommandType.Text,
                new System.Data.SqlClient.SqlParameter("@sheet_no", sheetNo)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 30
                },
                new System.Data.SqlClient.SqlParameter("@supcust_no", EVMETORContext.Current.CurrentUser.SupplierId)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 8
                });
            return details;
        }

        /// <summary>
        /// Combines GetSheetInfo and GetDetails. It returns null for a blank number, or when the
        /// header is not found for this supplier, so lines are fetched only for a sheet that
        /// exists. SubmitSheet uses it to reload a sheet from the database before approving it.
        /// </summary>
        public OrderModel GetSheetAndDetails(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }
            var model = GetSheetInfo(sheetNo);
            if (model == null)
            {
                return null;
            }

            model.Details = GetDetails(sheetNo);
            return model;
        }

        /// <summary>
        /// Creates a new WP sheet for the current supplier from the posted model: one master row
        /// and one detail row per entry in Details, written in a single transaction. On success,
        /// Data carries the new sheet number.
        /// </summary>
        public WebResponseModel AddSheet(OrderModel model)
        {
            string supNo = EVMETORContext.Current.CurrentUser.SupplierId;

            using (var transaction = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    var service = EVMETORContext.Current.Container.Get<ICommonService>();
                    // The sheet number comes from CreateSheetNo with prefix "WP" and the sheet's
                    // branch. An empty result ends the call with a failure before any row is
                    // written, and leaving the using block disposes the uncommitted transaction.
                    var sheetNo = service.CreateSheetNo("WP", model.branch_no);
                    if (string.IsNullOrWhiteSpace(sheetNo))
                    {
                        return new WebResponseModel { Success = false, Message = "订单号获取失败!" };
                    }

                    // sheet_amt is recomputed from the posted lines rather than taken from the
                    // client; for example, lines of 10.50 and 4.50 give 15.00. An empty Details
                    // list gives 0 and a master with no lines. A null Details list throws, and the
                    // catch turns that into a rollback.
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);
                    string memo = $"供应商[{supNo}]自助制单";

                    // One command bound to the transaction runs every statement, so the master and
                    // all its lines commit or roll back together.
                    var cmd = transaction.Connection.CreateCommand();
                    cmd.Transaction = transaction;
                    cmd.CommandType = CommandType.Text;
                    // A new sheet starts unapproved (approve_flag '0') with order_status '0' and
                    // oper_id '1001', and its voucher_no is its own number. The model's memo is
                    // bound as @other1 and written to the memo column.
                    cmd.CommandText = @"INSERT INTO t_pm_sheet_master ( sheet_no, supcust_no, order_man, oper_id, valid_date, oper_date, trans_no, db_no, order_status, branch_no, sale_way, approve_flag, sheet_amt, order_amt, first_cx, rebate_flag,memo,voucher_no ) VALUES ( @sheet_no, @supcust_no, @order_man, @oper_id, @valid_date, @oper_date, @trans_no, @db_no, @order_status, @branch_no, @sale_way, @approve_flag, @sheet_amt, @order_amt, @first_cx, @rebate_flag,@other1,@voucher_no )";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@supcust_no", supNo) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@order_man", "") { SqlDbType = SqlDbType.VarChar, Size = 4 },
                        new SqlParameter("@oper_id", "1001") { SqlDbType = SqlDbType.VarChar, Size = 4 },
                        new SqlParameter("@valid_date", model.valid_date) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@oper_date", DateTime.Now) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@trans_no", "WP") { SqlDbType = SqlDbType.VarChar, Size = 2 },
                        new SqlParameter("@db_no", "+") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@order_status", "0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@branch_no", model.branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                        new SqlParameter("@sale_way", "A") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@approve_flag", "0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@sheet_amt", model.sheet_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@order_amt", model.order_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@first_cx", "1") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@rebate_flag", "0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@other1", model.memo) { SqlDbType = SqlDbType.VarChar, Size = 255 },
                        new SqlParameter("@other2", memo) { SqlDbType = SqlDbType.VarChar, Size = 255 },
                        new SqlParameter("@voucher_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                    });
                    cmd.ExecuteNonQuery();
                    int line = 1;
                    // Each line is stored with order_qty, yh_qty and route_qty set to 0. The
                    // prices, quantities, sub_amt, tax, num2, num3 and other3 come from the posted
                    // line.
                    foreach (var item in model.Details)
                    {
                        cmd.CommandText = @"INSERT INTO t_pm_sheet_detail ( sheet_no, item_no, orgi_price, valid_price, order_qty, real_qty, sub_amt, tax, large_qty, num3, num2, yh_qty, route_qty, other3 ) 
                                        VALUES ( @sheet_no, @item_no, @orgi_price, @valid_price, @order_qty, @real_qty, @sub_amt, @tax, @large_qty, @num3, @num2, @yh_qty, @route_qty, @other3 )";
                        // Clearing the parameters on each pass keeps the previous statement's
                        // parameters from being sent along with this one.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new SqlParameter[]
                        {
                            new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@item_no",item.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@orgi_price",item.orgi_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@valid_price",item.valid_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@order_qty","0") { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@real_qty",item.real_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@sub_amt",item.sub_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@tax",item.tax) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@large_qty",item.large_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@num3",item.num3) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@num2",item.num2) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@yh_qty","0") { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@route_qty","0") { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@other3",item.other3) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        });
                        cmd.ExecuteNonQuery();
                        line++;
                    }
                    transaction.Commit();
                    // Data returns the number generated above, because the client has no other way
                    // to learn it.
                    return new WebResponseModel { Success = true, Data = sheetNo };
                }
                catch (Exception ex)
                {
                    // Any exception after the transaction opens, such as a null Details list or a
                    // failed insert, rolls back every row written so far. The exception is logged,
                    // and the client gets only a generic message.
                    transaction.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                }
            }
        }

        /// <summary>
        /// Rewrites an unapproved WP sheet of the current supplier. It updates the header, deletes
        /// every detail row and inserts the posted lines, all in one transaction, and returns the
        /// sheet number in Data.
        /// </summary>
        public WebResponseModel UpdateSheet(OrderModel model)
        {
            // The client's web_status is checked first as a quick reject. The stored flag is read
            // again inside the transaction because the client's copy can be out of date.
            if(model.web_status == "1"){
                return new WebResponseModel { Success = false, Message = "采购订单修改失败，单据已审核!" };
            }
            var supNo = EVMETORContext.Current.CurrentUser.SupplierId;
            using (var transaction = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);

                    var cmd = transaction.Connection.CreateCommand();
                    cmd.Transaction = transaction;
                    cmd.CommandType = CommandType.Text;
                    // Reading the flag by sheet number, trans_no 'WP' and this supplier also
                    // proves ownership. No row, as for another supplier's sheet or a wrong number,
                    // gives null and the save fails. A NULL flag reads as '0'.
                    cmd.CommandText = "SELECT ISNULL(approve_flag,'0') FROM t_pm_sheet_master WHERE sheet_no = @sheet_no AND trans_no = 'WP' AND supcust_no = @supcust_no";
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@supcust_no", supNo) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                    });
                    var status = cmd.ExecuteScalar();
                    if (status == null || status == DBNull.Value)
                    {
                        return new WebResponseModel { Success = false, Message = "保存失败!" };
                    }
                    // Trim lets a padded value such as '1 ' still count as approved.
                    if (Convert.ToString(status).Trim() == "1")
                    {
                        return new WebResponseModel { Success = false, Message = "采购订单修改失败，单据已审核!" };
                    }
                    cmd.Parameters.Clear();
                    // The update is filtered by the same supplier it writes into supcust_no, so a
                    // sheet cannot move to another supplier. Branch, valid date, amounts and memo
                    // take the posted values.
                    cmd.CommandText = "update t_pm_sheet_master set branch_no = @branch_no, valid_date = @valid_date,supcust_no = @supcust_no,sheet_amt = @sheet_amt,order_amt = @order_amt,memo=@other1 WHERE sheet_no = @sheet_no AND trans_no = 'WP' AND supcust_no = @supcust_no";
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@branch_no", model.branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                        new SqlParameter("@valid_date", model.valid_date) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@supcust_no", supNo) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@sheet_amt", model.sheet_amt) { SqlDbType = SqlDbType.VarChar, Size = 10 },
                        new SqlParameter("@order_amt", model.order_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@other1", model.memo) { SqlDbType = SqlDbType.VarChar, Size = 255 },
                    });
                    cmd.ExecuteNonQuery();
                    // Lines are replaced, not merged: every detail row of the sheet is deleted and
                    // the loop re-inserts the posted lines, so a line left out of Details is
                    // dropped. The delete is keyed only on sheet_no and relies on the supplier
                    // check above having passed.
                    cmd.CommandText = "DELETE FROM t_pm_sheet_detail WHERE sheet_no = @sheet_no ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                    });
                    cmd.ExecuteNonQuery();
                    int line = 1;
                    foreach (var item in model.Details)
                    {
                        // The line insert matches AddSheet's, except that it writes under the
                        // existing sheet number instead of a new one.
                        cmd.CommandText = @"INSERT INTO t_pm_sheet_detail ( sheet_no, item_no, orgi_price, valid_price, order_qty, real_qty, sub_amt, tax, large_qty, num3, num2, yh_qty, route_qty, other3 ) 
                                        VALUES ( @sheet_no, @item_no, @orgi_price, @valid_price, @order_qty, @real_qty, @sub_amt, @tax, @large_qty, @num3, @num2, @yh_qty, @route_qty,@other3 )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new SqlParameter[]
                        {
                            new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@item_no",item.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@orgi_price",item.orgi_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@valid_price",item.valid_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@order_qty","0") { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@real_qty",item.real_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@sub_amt",item.sub_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@tax",item.tax) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@large_qty",item.large_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@num3",item.num3) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@num2",item.num2) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@yh_qty","0") { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@route_qty","0") { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@other3",item.other3) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        });
                        cmd.ExecuteNonQuery();
                        line++;
                    }
                    transaction.Commit();
                    // Unlike AddSheet, which returns a fresh number, this returns the sheet number
                    // the caller sent.
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    // A failure in the header update, the delete or any line insert rolls back the
                    // whole edit, so the sheet keeps its previous header and lines.
                    transaction.Rollback();
                    Logger.Error("采购单修改出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    // The finally runs on every exit, including the early returns for a missing or
                    // approved sheet, which happen before any write.
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Approves a WP sheet by turning it into a new PO sheet. It reloads the stored sheet and
        /// lines, locks and re-checks the WP row, inserts a PO master and a copy of each line, then
        /// marks the WP sheet approved, all in one transaction.
        /// </summary>
        public WebResponseModel SubmitSheet(OrderModel model)
        {
            string voucheNo = model.sheet_no;
            // Only sheet_no is taken from the caller; the model is replaced with what
            // GetSheetAndDetails reads, so the PO sheet copies the stored values, not the posted
            // ones. A sheet not found for this supplier returns null instead of a
            // WebResponseModel.
            model = GetSheetAndDetails(model.sheet_no);
            if (model == null)
            {
                return null;
            }

            // This check uses the reload, which ran outside the transaction. The locked read below
            // is the check that decides.
            if (model.web_status == "1")
            {
                return new WebResponseModel { Success = false, Message = "单据审核失败，单据已审核!" };
            }

            using (var transaction = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    var supNo = EVMETORContext.Current.CurrentUser.SupplierId;

                    var cmd = transaction.Connection.CreateCommand();
                    cmd.Transaction = transaction;
                    cmd.CommandType = CommandType.Text;
                    // UPDLOCK with HOLDLOCK keeps an update lock on the WP row until commit or
                    // rollback. Two concurrent submits of one sheet therefore run one after the
                    // other: the second waits, then reads '1' and fails instead of creating a
                    // second PO sheet.
                    cmd.CommandText = "SELECT ISNULL(approve_flag,'0') FROM t_pm_sheet_master WITH (UPDLOCK, HOLDLOCK) WHERE sheet_no = @vouche_no AND trans_no = 'WP' AND supcust_no = @supcust_no";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@vouche_no", voucheNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@supcust_no", supNo) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                    });
                    var status = cmd.ExecuteScalar();
                    if (status == null || status == DBNull.Value)
                    {
                        return new WebResponseModel { Success = false, Message = "保存失败!" };
                    }
                    if (Convert.ToString(status).Trim() == "1")
                    {
                        return new WebResponseModel { Success = false, Message = "单据审核失败，单据已审核!" };
                    }

                    //获取企业单据号
                    var service = EVMETORContext.Current.Container.Get<ICommonService>();
                    // The PO number is drawn only after the status check passes, with prefix "PO"
                    // and the sheet's branch.
                    var sheetNo = service.CreateSheetNo("PO", model.branch_no);
                    if (string.IsNullOrWhiteSpace(sheetNo))
                    {
                        return new WebResponseModel { Success = false, Message = "订单号获取失败!" };
                    }

                    // The amount is summed from the reloaded lines, so it matches the lines copied
                    // below.
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);
                    string memo = $"供应商[{supNo}]自助制单";

                    // The PO master copies the WP header, starts unapproved with order_status '0',
                    // and stores the WP number in voucher_no, the column FindData, TopList and
                    // GetDetails join on. Null memo and other2 values are sent as DBNull.
                    cmd.CommandText = @"INSERT INTO t_pm_sheet_master ( sheet_no, supcust_no, order_man, oper_id, valid_date, oper_date, trans_no, db_no, order_status, branch_no, sale_way, approve_flag, sheet_amt, order_amt, first_cx, rebate_flag,memo,voucher_no ) 
                                            VALUES ( @sheet_no, @supcust_no, @order_man, @oper_id, @valid_date, @oper_date, @trans_no, @db_no, @order_status, @branch_no, @sale_way, @approve_flag, @sheet_amt, @order_amt, @first_cx, @rebate_flag,@other1,@voucher_no )";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@supcust_no", supNo) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@order_man", "") { SqlDbType = SqlDbType.VarChar, Size = 4 },
                        new SqlParameter("@oper_id", "1001") { SqlDbType = SqlDbType.VarChar, Size = 4 },
                        new SqlParameter("@valid_date", model.valid_date) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@oper_date", DateTime.Now) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@trans_no", "PO") { SqlDbType = SqlDbType.VarChar, Size = 2 },
                        new SqlParameter("@db_no", "+") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@order_status", "0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@branch_no", model.branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                        new SqlParameter("@sale_way", "A") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@approve_flag", "0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@sheet_amt", model.sheet_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@order_amt", model.order_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@first_cx", "1") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@rebate_flag", "0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@other1", (object)model.memo ?? DBNull.Value) { SqlDbType = SqlDbType.VarChar, Size = 255 },
                        new SqlParameter("@other2", (object)model.other2 ?? DBNull.Value) { SqlDbType = SqlDbType.VarChar, Size = 255 },
                        new SqlParameter("@voucher_no", voucheNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                    });
                    cmd.ExecuteNonQuery();
                    int line = 1;
                    // Lines are copied from the reloaded details under the new PO number. A null
                    // other3 is sent as DBNull, and order_qty, yh_qty and route_qty are 0.
                    foreach (var item in model.Details)
                    {
                        cmd.CommandText = @"INSERT INTO t_pm_sheet_detail ( sheet_no, item_no, orgi_price, valid_price, order_qty, real_qty, sub_amt, tax, large_qty, num3, num2, yh_qty, route_qty, other3 ) 
                                        VALUES ( @sheet_no, @item_no, @orgi_price, @valid_price, @order_qty, @real_qty, @sub_amt, @tax, @large_qty, @num3, @num2, @yh_qty, @route_qty, @other3 )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new SqlParameter[]
                        {
                            new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@item_no",item.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@orgi_price",item.orgi_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@valid_price",item.valid_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@order_qty","0") { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@real_qty",item.real_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@sub_amt",item.sub_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@tax",item.tax) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@large_qty",item.large_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@num3",item.num3) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@num2",item.num2) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@yh_qty","0") { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@route_qty","0") { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@other3",(object)item.other3 ?? DBNull.Value) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        });
                        cmd.ExecuteNonQuery();
                        line++;
                    }
                    // web_status is set first so the same value feeds @approve_flag. The WP row
                    // also gets confirm_man '1001' and work_date set to now, the date FindData's
                    // range filter applies to approved sheets.
                    model.web_status = "1";
                    cmd.CommandText = "UPDATE t_pm_sheet_master SET confirm_man=@confirm_man,approve_flag = @approve_flag,work_date = @work_date WHERE sheet_no = @vouche_no AND trans_no = 'WP' AND supcust_no = @supcust_no ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@confirm_man", "1001") { SqlDbType = SqlDbType.VarChar, Size = 4 },
                        new SqlParameter("@vouche_no", voucheNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@supcust_no", supNo) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@approve_flag", model.web_status) { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@work_date", DateTime.Now) { SqlDbType = SqlDbType.DateTime },
                    });
                    cmd.ExecuteNonQuery();
                    // Committing makes the PO sheet, its lines and the WP approval visible
                    // together, and releases the lock taken by the status read.
                    transaction.Commit();
                    return new WebResponseModel { Success = true, Message = "单据审核成功!" };
                }
                catch (Exception ex)
                {
                    // A failure at any step removes the PO master, its lines and the flag change
                    // together, so the WP sheet stays unapproved and can be submitted again.
                    transaction.Rollback();
                    Logger.Error("采购订单审核出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    transaction.Dispose();
                }
            }
        }
    }
}
