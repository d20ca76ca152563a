/*
 * Serves a supplier's purchase orders: it lists and pages them, returns the newest open ones for a
 * home page, loads one order's header and item lines, and inserts a new order with its lines in
 * one transaction. Each query is scoped to the current user's SupplierId, read from the shared
 * context on every call, so only rows whose supcust_no matches are returned. SQL text is set only
 * when the current system join type is one of three listed values; otherwise the empty text is
 * still passed to the database helper. GetSheetAndDetails composes GetSheetInfo and GetDetails,
 * and AddSheet writes the master row before the detail rows.
 */
using EVMETOR.Core;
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
using AlvaTo.Supplier.BaseData;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;

namespace MimeLio.Supplier.Business
{
    /// <summary>
    /// 订单管理服务
    /// </summary>
    public class OrderService : ServiceBase, IOrderService
    {
        /// <summary>
        /// Created once per service instance by InitDbHelper and shared by every query in this
        /// class and by the transaction in AddSheet.
        /// </summary>
        private IDatabaseHelper _helper = InitDbHelper();

        /// <summary>
        /// 该操作为带合计行示例，不可使用，请使用FindData获取数据
        /// </summary>
        [Obsolete("该操作为带合计行示例，不可使用，请使用FindData获取数据")]
        public ReportResponseModel FindList1(ReportQueryModel request)
        {
            // Conditions are read from the request rules by name; a condition absent from the
            // request comes back as null.
            var rules = request.Rules;
            var orderNo = rules.GetQueryCondiction<string>("orderNo", false);
            var beginDate = rules.GetQueryCondiction<string>("beginDate", false);
            var endDate = rules.GetQueryCondiction<string>("endDate", false);
            var enablePagination = rules.GetQueryCondiction<string>("EnablePagination", false);
            var sUrl = rules.GetQueryCondiction<string>("Url", false);
            var filterQuery = rules.GetFilterQuery();

            // Export mode is on only when an EnablePagination condition is present and IsTrue
            // rejects it, e.g. "false"; a missing condition (null) keeps normal paging.
            bool isExportExcel = enablePagination != null && !enablePagination.IsTrue();

            string selectSql = "";
            // Only these three system types get query text; for any other the text stays empty.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
                SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
                SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // The CASE turns order_status into a display label, treats a null status as '0',
                // and falls back to the not-received label for any unknown code.
                selectSql = @"select t_pm_sheet_master.sheet_no,
                    t_pm_sheet_master.sheet_amt,
                    t_pm_sheet_master.valid_date,
                    t_pm_sheet_master.work_date,
                    (case isnull(t_pm_sheet_master.order_status,'0')
                    when '0' then '未进货'
                    when '1' then '部分进货'
                    when '2' then '全部进货'
                    when '3' then '已终止'
                    else '未进货' end) order_sta
                from t_pm_sheet_master";
            }

            string supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            var dbParams = new SqlParameter[] {
                new SqlParameter("@SupplierId", supplierId) { SqlDbType = SqlDbType.VarChar, Size = 4 },
            };
            var queryParameters = dbParams.ToList();
            // The parameter array is turned into a List before MergeFilterQuery receives it with
            // the rules; the returned text replaces selectSql.
            selectSql = selectSql.MergeFilterQuery(queryParameters, rules);

            //导出Excel不要分页，降低执行效率
            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;
            // For export all rows are returned as one page: page 1 with int.MaxValue rows.
            if (isExportExcel)
            {
                pageIndex = 1;
                pageSize = int.MaxValue;
            }

            // Ordering by sheet_no gives the pager a fixed row order; no subtotal fields are
            // requested here and rows are grouped on "No".
            var data = new PaginationQueryModel
            {
                EnablePagination = !isExportExcel,
                SelectSql = selectSql,
                Parameters = queryParameters,
                PageIndex = pageIndex,
                PageSize = pageSize,

                OrderByField = "sheet_no",
                SubtotalFields = new string[] { }.ToList(),

                GroupField = "No",
                GroupTitleField = "No"
            };
            // GroupedPaginationQuery writes TotalRowCount, PageData and Subtotal back onto the
            // same model, so they can only be read after this call.
            _helper.GroupedPaginationQuery(data);

            // The subtotal row is returned as a single footer built by ToFooter with sheet_no as
            // its label column.
            return new ReportResponseModel(data.TotalRowCount, data.PageData, new object[] { CommonEnum.ToFooter(data.Subtotal, "sheet_no") });
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            var operType = EVMETORContext.Current.CurrentUser.OperType;

            var rules = request.Rules;
            var branchNo = rules.GetQueryCondiction<string>("branchNo", false);
            var sheetNo = rules.GetQueryCondiction<string>("sheetNo", false);
            var beginDate = rules.GetQueryCondiction<string>("beginDate", false);
            var endDate = rules.GetQueryCondiction<string>("endDate", false);
            var enablePagination = rules.GetQueryCondiction<string>("EnablePagination", false);
            var sUrl = rules.GetQueryCondiction<string>("Url", false);
            var filterQuery = rules.GetFilterQuery();

            bool isExportExcel = enablePagination != null && !enablePagination.IsTrue();
            // Bound to @supcustNo, which filters both halves of the UNION below.
            var supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;

            var selectSql = "";
            if(SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || 
                SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
                SystemJoinContext.Current.System == SystemJoinType.ISSZMV10
                )
            {
                // Approved orders (approve_flag '1') are filtered by branch, sheet number and
                // work_date range; unapproved orders get only the branch and sheet filters, so
                // they show whatever dates are chosen. UNION drops duplicate rows, and the outer
                // select numbers the result by sheet_no as nums. The branch name comes from a
                // subquery, and memo is returned as other2.
                selectSql = @" select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,* FROM (
                               select t_pm_sheet_master.sheet_no,
                                (select branch_name from t_bd_branch_info where branch_no = t_pm_sheet_master.branch_no) branch_name,
                                t_pm_sheet_master.sheet_amt,
                                t_pm_sheet_master.valid_date,
                                t_pm_sheet_master.work_date,
                                (case isnull(t_pm_sheet_master.order_status,'0')
                                when '0' then '未进货'
                                when '1' then '部分进货'
                                when '2' then '全部进货'
                                when '3' then '已终止'
                                else '未进货' end) order_sta,supcust_no,t_pm_sheet_master.memo as other2
                            from t_pm_sheet_master
                            where t_pm_sheet_master.supcust_no = @supcustNo
                                and t_pm_sheet_master.trans_no = 'PO'
                                and t_pm_sheet_master.approve_flag = '1'
                                and branch_no like  @branchNo 
                                and sheet_no LIKE @sheetNo
                                and work_date BETWEEN @beginDate AND @endDate
                            UNION
                                SELECT t_pm_sheet_master.sheet_no,
                                (select branch_name from t_bd_branch_info where branch_no = t_pm_sheet_master.branch_no) branch_name,
                                t_pm_sheet_master.sheet_amt,
                                t_pm_sheet_master.valid_date,
                                t_pm_sheet_master.work_date,
                                (case isnull(t_pm_sheet_master.order_status,'0')
                                when '0' then '未进货'
                                when '1' then '部分进货'
                                when '2' then '全部进货'
                                when '3' then '已终止'
                                else '未进货' end) order_sta,supcust_no,t_pm_sheet_master.memo as other2
                            from t_pm_sheet_master
                            where t_pm_sheet_master.supcust_no = @supcustNo
                                and t_pm_sheet_master.trans_no = 'PO'
                                and t_pm_sheet_master.approve_flag <> '1'
                                and branch_no like  @branchNo 
                                and sheet_no LIKE @sheetNo  ) AS t ";
            }

            // Both conditions pass through LikeQueryDefault before the parameters below are built,
            // so the LIKE filters get the adjusted values.
            sheetNo = Utility.LikeQueryDefault(sheetNo);
            branchNo = Utility.LikeQueryDefault(branchNo);
            // QueryDate turns the two date strings into BeginDate and EndDate; BETWEEN in the SQL
            // includes both bounds.
            var queryDate = new QueryDate(beginDate, endDate);

            // Parameter names must match the placeholders in the SQL exactly; an unmatched
            // placeholder makes the statement fail when it runs.
            var dbParams = new SqlParameter[] {
                new SqlParameter("@branchNo",branchNo) { SqlDbType = SqlDbType.VarChar, Size = 40 },
                new SqlParameter("@supcustNo",supcustNo) { SqlDbType = SqlDbType.VarChar, Size = 8 },               
                new SqlParameter("@sheetNo",sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 40 },
                new SqlParameter("@beginDate", queryDate.BeginDate) { SqlDbType = SqlDbType.DateTime },
                new SqlParameter("@endDate", queryDate.EndDate) { SqlDbType = SqlDbType.DateTime },
            };
            var queryParameters = dbParams.ToList();
            // Filter rules from the request are merged into the unioned query text after the fixed
            // parameters are listed.
            selectSql = selectSql.MergeFilterQuery(queryParameters, rules);

            //导出Excel不要分页，降低执行效率
            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;
            // Export mode asks for every row as one page, as in the paged listing above.
            if (isExportExcel)
            {
                pageIndex = 1;
                pageSize = int.MaxValue;
            }

            // sheet_amt is the only column subtotalled; rows are ordered and grouped by sheet_no.
            var data = new PaginationQueryModel
            {
                EnablePagination = !isExportExcel,
                SelectSql = selectSql,
                Parameters = queryParameters,
                PageIndex = pageIndex,
                PageSize = pageSize,

                OrderByField = "sheet_no",
                SubtotalFields = new string[] { "sheet_amt" }.ToList(),

                GroupField = "sheet_no",
                GroupTitleField = "sheet_no"
            };
            _helper.GroupedPaginationQuery(data);

            // The sheet_amt subtotal goes back as the footer row, labelled under sheet_no.
            return new ReportResponseModel(data.TotalRowCount, data.PageData, new object[] { CommonEnum.ToFooter(data.Subtotal, "sheet_no") });
        }


        /// <summary>
        ///  供应商登录后  首页显示 进货订单
        /// </summary>
        public ReportResponseModel TopList(int top)
        {
            string sql = "";
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
                SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
                SystemJoinContext.Current.System == SystemJoinType.ISSZMV10
                )
            {
                // The count is written into the SQL text as a number. Approved orders whose status
                // is neither '2' nor '3' are joined with all unapproved orders, sorted newest
                // work_date first, and the first rows are kept. A null order_status fails both <>
                // tests in SQL, so an approved row needs a non-null status to appear.
                sql = $@" select top {top} * FROM (
	                        select t_pm_sheet_master.sheet_no,
		                        t_pm_sheet_master.sheet_amt,
		                        t_pm_sheet_master.valid_date,
		                        t_pm_sheet_master.work_date,
		                        (case isnull(t_pm_sheet_master.order_status,'0')
		                        when '0' then '未进货'
		                        when '1' then '部分进货'
		                        when '2' then '全部进货'
		                        when '3' then '已终止'
		                        else '未进货' end) order_sta,supcust_no,t_pm_sheet_master.memo as other2
	                        from t_pm_sheet_master
	                        where t_pm_sheet_master.supcust_no = @supcustNo
		                        and t_pm_sheet_master.trans_no = 'PO'
		                        and t_pm_sheet_master.approve_flag = '1'
		                        and t_pm_sheet_master.order_status <> '2'
		                        and t_pm_sheet_master.order_status <> '3'
	                        UNION
		                        SELECT t_pm_sheet_master.sheet_no,
		                        t_pm_sheet_master.sheet_amt,
		                        t_pm_sheet_master.valid_date,
		                        t_pm_sheet_master.work_date,
		                        (case isnull(t_pm_sheet_master.order_status,'0')
		                        when '0' then '未进货'
		                        when '1' then '部分进货'
		                        when '2' then '全部进货'
                                when '3' then '已终止'
		                        else '未进货' end) order_sta,supcust_no,t_pm_sheet_master.memo as other2
	                        from t_pm_sheet_master
	                        where t_pm_sheet_master.supcust_no = @supcustNo
		                        and t_pm_sheet_master.trans_no = 'PO'
		                        and t_pm_sheet_master.approve_flag <> '1'
                        ) AS t	order by work_date desc ";
            }

            string supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            // The only bound value is the supplier number; no paging or filter rules apply here.
            var dbParams = new SqlParameter[] {
                new SqlParameter("@supcustNo",supplierId) { SqlDbType = SqlDbType.VarChar, Size = 8 },
            };

            var list = _helper.ExecuteQueryAsDataTable(sql, CommandType.Text, dbParams);           
            // The total equals the rows actually returned, so it is never more than top.
            return new ReportResponseModel(list.Rows.Count, list);
        }

        /// <summary>
        /// 查询订单信息
        /// </summary>
        public OrderModel GetSheetInfo(string sheetNo)
        {
            // A blank or whitespace number returns a template for a new order: the current time,
            // the supplier number and its name from ISupcustInfoService, with no order read.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                string supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
                var supcustInfoService = EVMETORContext.Current.Container.Get<ISupcustInfoService>();
                string sup_name = supcustInfoService.GetSupName(supplierId);
                return new OrderModel()
                {
                    oper_date=DateTime.Now,
                    supcust_no = supplierId,
                    sup_name= sup_name
                };
            }
            else
            {
                var sql = "";
                if(SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
                    SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
                    SystemJoinContext.Current.System == SystemJoinType.ISSZMV10
                    )
                {
                    // Both sheet_no and supcust_no must match, so another supplier's sheet number
                    // returns no row. order_man is turned into the operator's name and the branch
                    // name is looked up; memo is returned both as memo and as other2.
                    sql = @"SELECT t_pm_sheet_master.sheet_no,   
                            (select sup_name from t_bd_supcust_Info where t_bd_supcust_Info.supcust_no = t_pm_sheet_master.supcust_no) as sup_name,
                            (Select oper_name from t_sys_operator where oper_id=t_pm_sheet_master.order_man) as order_man,    
                            t_pm_sheet_master.valid_date,   
                            t_pm_sheet_master.oper_date,  
                            t_pm_sheet_master.branch_no,
                            (select branch_name from t_bd_branch_info where t_bd_branch_info.branch_no = t_pm_sheet_master.branch_no) as branch_name,   
                            t_pm_sheet_master.memo  as memo ,   
                            t_pm_sheet_master.order_amt,
                            t_pm_sheet_master.memo as other2
                            FROM t_pm_sheet_master 
                            WHERE t_pm_sheet_master.trans_no = 'PO'
                            and t_pm_sheet_master.sheet_no = @sheet_no 
                            and t_pm_sheet_master.supcust_no = @supcustNo ";
                }

                string currentSupplierId = EVMETORContext.Current.CurrentUser.SupplierId;
                // SingleOrDefault gives null when no row matches and throws if more than one row
                // matches.
                var order = _helper.ExecuteQueryAsList<OrderModel>(sql, CommandType.Text,
                    new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                    new SqlParameter("@supcustNo", currentSupplierId) { SqlDbType = SqlDbType.VarChar, Size = 8 }).SingleOrDefault();
                // A missing or other-supplier order reaches the caller as null.
                if (order == null)
                {
                    return null;
                }

                return order;
            }
        }

        /// <summary>
        /// 查询订单详细
        /// </summary>
        public IList<OrderDetailModel> GetDetails(string sheetNo)
        {
            // A blank number gives null, not an empty list.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }
            // The left join keeps detail lines whose item_no has no item_info row, with the item
            // columns null. EXISTS keeps only sheets whose master row belongs to the current
            // supplier; send_qty is returned as num2 and other3 is a constant.
            var sql = @"SELECT    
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
                                '' as other3
                                FROM t_pm_sheet_detail left join t_bd_item_info 
                                on ( t_pm_sheet_detail.item_no = t_bd_item_info.item_no )   
                                WHERE (t_pm_sheet_detail.sheet_no = @sheet_no) 
                                and exists (select 1 from t_pm_sheet_master 
                                    where t_pm_sheet_master.sheet_no = t_pm_sheet_detail.sheet_no 
                                    and t_pm_sheet_master.supcust_no = @supcustNo) ";

            string supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            var list = _helper.ExecuteQueryAsList<OrderDetailModel>(sql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@supcustNo", supplierId) { SqlDbType = SqlDbType.VarChar, Size = 8 });

            // A sheet that is unknown or owned by another supplier yields an empty list.
            return list;
        }

        /// <summary>
        ///  查询订单详细
        /// </summary>
        public OrderModel GetSheetAndDetails(string sheetNo)
        {
            // Blank input returns null before any query runs.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            // The header is loaded first; its supplier check decides whether lines are loaded at
            // all.
            var order = this.GetSheetInfo(sheetNo);
            if (order == null)
            {
                return null;
            }

            // Once a header is found, Details is always set, possibly to an empty list.
            order.Details = this.GetDetails(sheetNo);

            return order;
        }

        /// <summary>
        /// 新增订单
        /// </summary>
        public WebResponseModel AddSheet(OrderModel model)
        {
            // Written to both the master row and the other2 text, so the new order passes the
            // ownership checks of the read methods.
            string supplierId = EVMETORContext.Current.CurrentUser.SupplierId;

            //创建事务
            using (var transation = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                // Every insert below runs on the transaction opened at ReadCommitted, so the
                // master row and its lines are kept or discarded together.
                try
                {
                    var commonService = EVMETORContext.Current.Container.Get<ICommonService>();
                    // The number is made from the "PO" type and the order's branch before anything
                    // is written; a blank result ends the call with a failure and no rows.
                    string sheetNo = commonService.CreateSheetNo("PO", model.branch_no);
                    if (string.IsNullOrWhiteSpace(sheetNo))
                    {
                        return new WebResponseModel
                        {
                            Success = false,
                            Message = "订单号获取失败!",
                        };
                    }


                    // The header amount is recomputed from the lines rather than taken from the
                    // client, e.g. lines with sub_amt 10.5 and 4.5 give sheet_amt 15. A null
                    // Details throws here and ends in the catch block.
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);

                    // Marks the order as entered by the supplier itself; saved in the other2
                    // column.
                    string other2 = $"供应商[{supplierId}]自助制单";
                    //创建DbCommand
                    using (var command = transation.Connection.CreateCommand())
                    {

                        // SqlClient needs the command tied to the transaction when its connection
                        // has one open; without this ExecuteNonQuery throws.
                        command.Transaction = transation;
                        command.CommandType = CommandType.Text;
                        #region 插入子单据SQL

                        //Oracle 使用:param脚本格式，SQLServer使用@param格式
                        command.CommandText = @"INSERT INTO t_pm_sheet_master ( sheet_no, supcust_no, order_man, oper_id, valid_date, oper_date, trans_no, db_no, order_status, branch_no, sale_way, approve_flag, sheet_amt, order_amt, first_cx, rebate_flag,memo,other2 ) VALUES ( @sheet_no, @supcust_no, @order_man, @oper_id, @valid_date, @oper_date, @trans_no, @db_no, @order_status, @branch_no, @sale_way, @approve_flag, @sheet_amt, @order_amt, @first_cx, @rebate_flag,@other1,@other2 )";
                        // One command object is reused for every statement, so the old parameters
                        // must be cleared first. The header starts with order_status '0' and
                        // approve_flag '0', so the listings treat it as unapproved and not
                        // received; memo is bound through @other1 into the memo column.
                        command.Parameters.Clear();
                        command.Parameters.AddRange(new SqlParameter[]
                         {
                            new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@supcust_no",supplierId) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                            new SqlParameter("@order_man","") { SqlDbType = SqlDbType.VarChar, Size = 4},
                            new SqlParameter("@oper_id","") { SqlDbType = SqlDbType.VarChar, Size = 4},
                            new SqlParameter("@valid_date", model.valid_date) { SqlDbType = SqlDbType.DateTime },
                            new SqlParameter("@oper_date", DateTime.Now) { SqlDbType = SqlDbType.DateTime },
                            new SqlParameter("@trans_no", "PO") { SqlDbType = SqlDbType.VarChar, Size = 2 },
                            new SqlParameter("@db_no", "+") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                            new SqlParameter("@order_status", "0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                            new SqlParameter("@branch_no", model.branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                            new SqlParameter("@sale_way","A") { SqlDbType = SqlDbType.VarChar,Size =1},
                            new SqlParameter("@approve_flag", "0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                            new SqlParameter("@sheet_amt",model.sheet_amt) { SqlDbType = SqlDbType.Decimal,Size =20},
                            new SqlParameter("@order_amt", model.order_amt) { SqlDbType = SqlDbType.Decimal,Size =20},
                            new SqlParameter("@first_cx","1") { SqlDbType = SqlDbType.VarChar,Size =1},
                            new SqlParameter("@rebate_flag","0") { SqlDbType = SqlDbType.VarChar,Size =1},
                            new SqlParameter("@other1", model.memo) { SqlDbType = SqlDbType.VarChar, Size = 255 },
                            new SqlParameter("@other2",other2) { SqlDbType = SqlDbType.VarChar, Size =255},
                         });
                        // The master row is inserted before the lines that refer to its sheet
                        // number.
                        command.ExecuteNonQuery();
                        
                        int num3 = 1;//依次生成
                        // Each line is inserted under the same new sheet number, resetting the
                        // command text and parameters each time.
                        foreach (var detailModel in model.Details)
                        {
                            // order_qty is fixed at 1 and yh_qty and route_qty at 0; the other
                            // values come from the line model.
                            command.CommandText = @"INSERT INTO t_pm_sheet_detail ( sheet_no, item_no, orgi_price, valid_price, order_qty, real_qty, sub_amt, tax, large_qty, num3, num2, yh_qty, route_qty ) 
                                        VALUES ( @sheet_no, @item_no, @orgi_price, @valid_price, @order_qty, @real_qty, @sub_amt, @tax, @large_qty, @num3, @num2, @yh_qty, @route_qty )";
                            command.Parameters.Clear();
                            command.Parameters.AddRange(new SqlParameter[]
                             {
                                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                                new SqlParameter("@item_no",detailModel.item_no) { SqlDbType = SqlDbType.VarChar, Size =20 },
                                new SqlParameter("@orgi_price", detailModel.orgi_price) { SqlDbType = SqlDbType.Decimal,Size =20},
                                new SqlParameter("@valid_price", detailModel.valid_price) { SqlDbType = SqlDbType.Decimal,Size =20},
                                new SqlParameter("@order_qty","1") { SqlDbType = SqlDbType.Decimal,Size =20},
                                new SqlParameter("@real_qty", detailModel.real_qty) { SqlDbType = SqlDbType.Decimal,Size =20},
                                new SqlParameter("@sub_amt",detailModel.sub_amt) { SqlDbType = SqlDbType.Decimal,Size =20},
                                new SqlParameter("@tax",detailModel.tax) { SqlDbType = SqlDbType.Decimal,Size =20},
                                new SqlParameter("@large_qty",detailModel.large_qty) { SqlDbType = SqlDbType.Decimal,Size =20},
                                new SqlParameter("@num3", detailModel.num3) { SqlDbType = SqlDbType.Decimal,Size =20},
                                new SqlParameter("@num2", detailModel.num2) { SqlDbType = SqlDbType.Decimal,Size =20},
                                new SqlParameter("@yh_qty",  "0") { SqlDbType = SqlDbType.Decimal,Size =20},
                                new SqlParameter("@route_qty","0")  { SqlDbType = SqlDbType.Decimal,Size =20},

                             });
                            command.ExecuteNonQuery();

                            num3++;
                        }

                        // Commit runs only after the master and every line were inserted; an
                        // exception before this goes to the rollback below.
                        transation.Commit(); //不必担心会重复提交事务
                        return new WebResponseModel
                        {
                            Success = true,
                            Data = sheetNo,
                        };
                        #endregion

                    }
                }
                catch (Exception ex)
                {

                    // All rows written so far are undone, the exception is logged, and the caller
                    // gets only a generic failure message.
                    transation.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel
                    {
                        Success = false,
                        Message = "服务器内部错误!",
                    };
                }
            }
        }

    }
}
