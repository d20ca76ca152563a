/*
 * Lets the logged-in wholesale customer list, read, create, edit, submit, receive and return web
 * order sheets, stored as header rows in t_wm_sheet_master and line rows in t_wm_sheet_detail.
 * Reads and multi-row writes run as raw SQL through the database helper; the state-changing
 * methods first load the header through the data context. Each of them, and each read, is limited
 * to sheets whose supcust_no equals the current user's OperId. The other2 column holds the order
 * state, and each write checks it before acting, so a sheet moves through the methods in a fixed
 * order: created at '0', submitted to '1', received at '3', then a return request sets '7'.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Flying;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Utils;
using System.Linq;
using System.Linq.Expressions;
using AlvaTo.Entities.Order;
using AlvaTo.Models.Order;
using AlvaTo.Common;

namespace MimeLio.Wholesale.Order
{
    /// <summary>
    /// Implements the wholesale order service interface on top of ServiceBase, which supplies the
    /// Logger used in every catch block below.
    /// </summary>
    public class WOrderService : ServiceBase, AlvaTo.Wholesale.Order.IWOrderService
    {
        /// <summary>
        /// 定义数据访问对上下文
        /// </summary>
        private IDbContext _context;

        /// <summary>
        /// 定义数据库辅助对象
        /// </summary>
        private IDatabaseHelper _helper;

        /// <summary>
        /// 批发订单基础构造方法
        /// </summary>
        /// <param name="context"></param>
        /// <param name="helper"></param>
        public WOrderService(IDbContext context, IDatabaseHelper helper)
        {
            // The data context is used only for entity reads (QueryByKey and Query) that check a
            // sheet's existence, owner and state.
            this._context = context;
            // The helper runs all raw SQL here and opens the transactions that AddSheet,
            // UpdateSheet and RefundSheet write through.
            this._helper = helper;
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            // Every filter comes from the request's rule list by key; a key that is absent yields
            // null, and the matching filter is then skipped below.
            IList<CondictionRule> rules = request.Rules;

            string sheetNo = rules.GetQueryCondiction<string>("sheetNo");
            string beginDate = rules.GetQueryCondiction<string>("beginDate");
            string endDate = rules.GetQueryCondiction<string>("endDate");
            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            string url = rules.GetQueryCondiction<string>("Url");
            string filterQuery = rules.GetFilterQuery();
            //判断是否需要分页
            bool EnablePagination = enablePagination != null && !enablePagination.IsTrue();

            string status = rules.GetQueryCondiction<string>("status");
            // A blank status falls back to "-1", which means "no state filter": the other2
            // condition is appended only for any other value.
            if (string.IsNullOrWhiteSpace(status))
            {
                status = "-1";
            }

            // 拼接 SQL
            string sql = @" select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,
                                   RTRIM(sheet_no) as sheet_no,oper_date,other1,other2,other3,sheet_amt,
                                   CASE ISNULL(other2,'') WHEN '0' THEN '未提交' WHEN '1' THEN '待发货' WHEN '2' THEN '待收货' WHEN '3' THEN '已收货' 
					                                      WHEN '4' THEN '已完成'  WHEN '7' THEN '已申请退货' WHEN '8' THEN '拒绝退货'  WHEN '9' THEN '已退货'
                                          WHEN 'D' THEN '已作废'
					                                      else '未定义' END AS sheet_status
                               from t_wm_sheet_master  
                               where trans_no = 'SS' and other3 = 'WEB' and supcust_no = @supcustNo";

            // "FK0" is not an other2 value. It swaps in a query for unpaid orders: the inner union
            // follows voucher_no links from payment-flow rows whose already_amt is 0, on 'SO'
            // sheets or on 'RI' sheets, back to the 'SS' order numbers, and the outer join lists
            // those orders.
            if (status.Equals("FK0"))
            { //待付款
                sql = @"select ROW_NUMBER() OVER(ORDER BY b.sheet_no) AS nums,
                               RTRIM(b.sheet_no) as sheet_no,b.oper_date,b.other1,'FK0' as other2,'待付款' as sheet_status,b.other3,b.sheet_amt
                                 from (select wm.voucher_no from t_fm_recpay_flow fm,t_wm_sheet_master wm
		                                where fm.voucher_no = wm.sheet_no and fm.trans_no = 'SO' and fm.already_amt = 0 
		                                union
		                               select wm.voucher_no
		                               from t_wm_sheet_master wm 
		                                where exists(select 1 from t_fm_recpay_flow a,t_wm_sheet_master b
			                                          where a.voucher_no = b.sheet_no and a.trans_no = 'RI'
				                                        and a.already_amt = 0 and b.voucher_no = wm.sheet_no)
                               ) a,t_wm_sheet_master b 
                               where a.voucher_no = b.sheet_no  and trans_no = 'SS' and other3 = 'WEB' 
                               and supcust_no = @supcustNo ";
                // Resetting status to "-1" keeps the other2 filter from being added, because the
                // payment state has already been applied inside the replacement query.
                status = "-1";
            }
            else if (status.Equals("FK1"))
            { //已付款
                // "FK1" is the paid counterpart of "FK0": the same two-hop lookup, but it keeps
                // payment-flow rows whose already_amt is not 0.
                sql = @"select ROW_NUMBER() OVER(ORDER BY b.sheet_no) AS nums,
                               RTRIM(b.sheet_no) as sheet_no,b.oper_date,b.other1,'FK0' as other2,'已付款' as sheet_status,b.other3,b.sheet_amt
                                 from (select wm.voucher_no from t_fm_recpay_flow fm,t_wm_sheet_master wm
		                                where fm.voucher_no = wm.sheet_no and fm.trans_no = 'SO' and fm.already_amt <> 0 
		                                union
		                               select wm.voucher_no from t_wm_sheet_master wm 
		                                where exists(select 1 from t_fm_recpay_flow a,t_wm_sheet_master b
			                                          where a.voucher_no = b.sheet_no and a.trans_no = 'RI'
				                                        and a.already_amt<> 0 and b.voucher_no = wm.sheet_no)
                               ) a,t_wm_sheet_master b 
                               where a.voucher_no = b.sheet_no and trans_no = 'SS' and other3 = 'WEB' 
                               and supcust_no = @supcustNo ";
                // Reset to "-1" for the same reason as the FK0 branch: no other2 condition may be
                // appended to this query.
                status = "-1";
            }

            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;
            if (EnablePagination)
            {
                // One page that is int.MaxValue rows long returns the whole result. The range
                // stays in range: begin = 0 * MaxValue + 1 = 1 and end = 1 * MaxValue, so neither
                // product overflows.
                pageIndex = 1;
                pageSize = int.MaxValue;
            }

            // OperId serves as the customer number, so the list only ever contains the current
            // user's own sheets.
            string operId = EVMETORContext.Current.CurrentUser.OperId;
            // @begin and @end hold the 1-based row range of the requested page; for example, page
            // 3 of size 20 gives begin (3 - 1) * 20 + 1 = 41 and end 3 * 20 = 60.
            List<SqlParameter> ps = new[] {
                                        new SqlParameter("@supcustNo",operId) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 8 },
                                        new SqlParameter("@begin", (pageIndex - 1) * pageSize + 1){ SqlDbType = System.Data.SqlDbType.Int},
                                        new SqlParameter("@end",pageIndex * pageSize){ SqlDbType = System.Data.SqlDbType.Int}
                                    }.ToList();
            // Appending with "and" is valid because every query variant above ends in a WHERE
            // clause; the status parameter is one character, matching the single-character other2
            // codes.
            if (!status.Equals("-1"))
            {
                sql += " and other2=@status ";
                ps.Add(new SqlParameter("@status", status) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 1 });
            }
            if (!string.IsNullOrWhiteSpace(sheetNo))
            {
                // The sheet number is matched with LIKE, after Utility.LikeQueryDefault has
                // reshaped the raw input that gets bound to @sheetNo.
                sql += " and sheet_no like @sheetNo  ";
                sheetNo = Utility.LikeQueryDefault(sheetNo);
                ps.Add(new SqlParameter("@sheetNo", sheetNo) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 40 });
            }
            // A single supplied date is enough to add the BETWEEN clause, so QueryDate always
            // supplies both @beginDate and @endDate for it to bind.
            if (!string.IsNullOrWhiteSpace(beginDate) || !string.IsNullOrWhiteSpace(endDate))
            {
                sql += " and oper_date BETWEEN @beginDate AND @endDate  ";
                var dt = new QueryDate(beginDate, endDate);
                ps.Add(new SqlParameter("@beginDate", dt.BeginDate) { SqlDbType = System.Data.SqlDbType.DateTime });
                ps.Add(new SqlParameter("@endDate", dt.EndDate) { SqlDbType = System.Data.SqlDbType.DateTime });
            }
            // The filtered statement is turned into its paged form only after every condition has
            // been appended, so the paging covers the fully filtered result.
            sql = Utility.StringToPagedDataSql(sql);
            int total;
            // total comes back through the out parameter and becomes the response count, next to
            // the rows of the current page.
            var data = _helper.GetPagedDataTable(sql, CommandType.Text, out total, Utility.CreateParameter(ps.ToArray()));
            return new ReportResponseModel(total, data);
        }

        /// <summary>
        /// 获取PC首页单据记录
        /// </summary>
        /// <returns></returns>
        public ReportResponseModel GetIndexTopData()
        {
            // Returns the ten most recent non-draft web orders of the current customer: sheets
            // with other2 '0' are excluded, each order's amount is summed from its detail lines,
            // and any state code the CASE does not list is shown as its raw value.
            string sql = @"SELECT TOP 10
                            wm.sheet_no,  --单号
                            (select SUM(b.sub_amt)
                            from t_wm_sheet_detail b 
                                 where wm.sheet_no = b.sheet_no
                            ) as sub_amt,--订单金额 
                            wm.oper_date,  --订单日期
                            wm.valid_date,--交货期限
                            (CASE wm.other2 
                           WHEN '1' THEN '待发货'
                           WHEN '2' THEN '待收货'
                           WHEN '3' THEN '已收货'
                           WHEN '7' THEN '申请退货'
                           WHEN '8' THEN '拒绝退货'
                           WHEN '9' THEN '已退货'
                           else wm.other2
                            END) as order_status,  --订单状态
                            wm.other1 --备注
                          FROM t_wm_sheet_master wm
                         WHERE wm.other3 = 'WEB'
                           AND wm.trans_no = 'SS' 
                           AND wm.supcust_no = @operId
                           AND wm.other2 <> '0'
                         ORDER BY oper_date DESC ";

            // The customer filter again comes from the current user's OperId, bound as an
            // 8-character varchar.
            SqlParameter[] para = { new SqlParameter("@operId", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = 8 } };
            DataTable data = _helper.ExecuteQueryAsDataTable(sql, CommandType.Text, para);
            // The count is just the number of rows returned, so it is at most 10 and never a grand
            // total.
            return new ReportResponseModel(data.Rows.Count, data);
        }

        /// <summary>
        /// 获取批发订单-主表
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public WmSheetMasterModel GetSheetInfo(string sheetNo)
        {
            //如果是新增单据
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                // For a new sheet, this SELECT has no FROM clause, so it yields exactly one row of
                // defaults. The parameters are echoed back, and the subqueries look up the
                // salesperson's name, the customer's price type, name and address, and the
                // warehouse name.
                string sql = @"select @order_man as order_man,  --业务员编号,默认值1001
                                (select oper_name from t_sys_operator where oper_id =@order_man) as order_name,   --业务员名称
                                @supcust_no as supcust_no,  --客户编号
                                (select price_type from t_bd_supcust_info,t_bd_cust_type where cust_clsno = type_id and supcust_flag = 'C' AND supcust_no = @supcust_no) as price_type, --价格类型
                                (select sup_name from t_bd_supcust_info where supcust_flag = 'C' AND supcust_no = @supcust_no ) as supcust_name,     --客户名称
                                (select sup_addr from t_bd_supcust_info where supcust_flag = 'C' AND supcust_no = @supcust_no ) as other4,     --客户地址
                                @branch_no AS branch_no,--仓库编号,默认值 总部仓库(000001)
                                (select branch_name from t_bd_branch_info where branch_no = @branch_no) as branch_name,    --仓库名称
                                @oper_id AS oper_id --制单人,默认值1001";
                // The fixed "1001" fills both order_man and oper_id, the customer is the current
                // user, and the warehouse is the configured default, with its parameter size taken
                // from the configured branch length.
                WmSheetMasterModel model = (_helper.ExecuteQueryAsList<WmSheetMasterModel>(sql, CommandType.Text,
                    new SqlParameter("@order_man", "1001") { SqlDbType = SqlDbType.VarChar, Size = 4 },
                    new SqlParameter("@supcust_no", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                    new SqlParameter("@branch_no", SystemJoinContext.Current.DefaultWarehouse) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                    new SqlParameter("@oper_id", "1001") { SqlDbType = SqlDbType.VarChar, Size = 4 })).SingleOrDefault();
                // sheet_new marks an unsaved sheet and oper_date is set to now; nothing is written
                // to the database on this path.
                model.sheet_new = true;
                model.oper_date = DateTime.Now;
                return model;
            }

            //单据编号不为空，是继续操作之前的单据
            string sql1 = @"select RTRIM(sheet_no) as sheet_no,oper_date,wm.order_man,(select oper_name from t_sys_operator where oper_id = wm.order_man) as order_name,
                            wm.supcust_no,(select sup_name from t_bd_supcust_info where supcust_flag = 'C' AND supcust_no = wm.supcust_no) as supcust_name,
                            (select price_type from t_bd_supcust_info,t_bd_cust_type where cust_clsno = type_id and supcust_flag = 'C' AND supcust_no = wm.supcust_no) as price_type,
                            wm.branch_no,RTRIM(bi.branch_name) as branch_name,wm.oper_id,(select RTRIM(oper_name) from t_sys_operator where oper_id = wm.order_man) as oper_name,
                            wm.other1,wm.other2,wm.other3,wm.other4,wm.valid_date
                            from t_wm_sheet_master wm 
                            left join t_bd_branch_info bi on wm.branch_no = bi.branch_no
                            where (wm.sheet_no = @sheet_no and wm.trans_no = 'SS' and wm.other3 = 'WEB' and wm.supcust_no = @supcust_no)  ";
            WmSheetMasterModel model1 = _helper.ExecuteQueryAsList<WmSheetMasterModel>(sql1, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@supcust_no", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = 8 }).SingleOrDefault();

            // A missing sheet and a sheet owned by someone else both end here as null.
            if (model1 == null)
            {
                return null;
            }
            model1.sheet_new = false;
            return model1;
        }

        /// <summary>
        /// 获取批发订单-子表
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public IList<WmSheetDetailModel> GetDetails(string sheetNo)
        {
            // A blank sheet number returns null, not an empty list; a new sheet has no lines yet.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            // The EXISTS clause returns lines only when their header belongs to the current
            // customer. The left join keeps a line even when its item has no entry in
            // t_bd_item_info, leaving those item columns null.
            string sql = @"select wm.item_no,i.item_subno,i.item_name,i.item_size,wm.real_qty,i.unit_no,wm.valid_price,wm.sub_amt,wm.other1,i.purchase_spec 
                                from t_wm_sheet_detail wm
                                left join t_bd_item_info i on i.item_no = wm.item_no
                                WHERE wm.sheet_no = @sheet_no 
                                  AND exists(select 1 from t_wm_sheet_master m where m.sheet_no = wm.sheet_no and m.supcust_no = @supcust_no) ";
            IList<WmSheetDetailModel> details = _helper.ExecuteQueryAsList<WmSheetDetailModel>(sql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@supcust_no", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = 8 });
            return details;
        }

        /// <summary>
        /// 新增批发订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel AddSheet(WmSheetMasterModel model)
        {
            // The header insert and all the line inserts share one ReadCommitted transaction, so a
            // failure on any line also leaves no header behind.
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    ICommonService service = EVMETORContext.Current.Container.Get<ICommonService>();
                    // The new sheet number comes from the common service, keyed by the 'SS' type
                    // and the branch the caller sent; the header itself is later stored with the
                    // default warehouse as its branch_no.
                    model.sheet_no = service.CreateSheetNo("SS",model.branch_no);
                    model.supcust_no = EVMETORContext.Current.CurrentUser.OperId;
                    // The header total is always recomputed from the line amounts, never taken
                    // from the client; with no lines it is 0, and only the header is inserted.
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);
                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    // The header starts at other2 '0' and order_status '0', the state UpdateSheet
                    // and SubmitSheet require. trans_no 'SS' and other3 'WEB' are the same markers
                    // the queries above filter on.
                    cmd.CommandText = @"INSERT INTO t_wm_sheet_master ( sheet_no, branch_no, trans_no,db_no,order_man,valid_date, oper_date, oper_id, supcust_no,sheet_amt, other1, other2, other3,other4,order_status ) VALUES ( @sheet_no, @branch_no, @trans_no,@db_no,@order_man, @valid_date,@oper_date, @oper_id, @supcust_no,@sheet_amt, @other1, @other2, @other3,@other4,@order_status)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new[]{
                            new SqlParameter("@sheet_no",model.sheet_no){ SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@branch_no",SystemJoinContext.Current.DefaultWarehouse){ SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                            new SqlParameter("@trans_no","SS"){ SqlDbType = SqlDbType.VarChar, Size = 2 },
                            new SqlParameter("@db_no","-"){ SqlDbType = SqlDbType.VarChar, Size = 1 },
                            new SqlParameter("@order_man","1001"){ SqlDbType = SqlDbType.VarChar, Size = 4 },//默认值1001
                            new SqlParameter("@valid_date",model.valid_date){ SqlDbType = SqlDbType.DateTime },
                            new SqlParameter("@oper_date", DateTime.Now){ SqlDbType = SqlDbType.DateTime },
                            new SqlParameter("@oper_id","1001"){ SqlDbType = SqlDbType.VarChar, Size = 4 },
                            new SqlParameter("@supcust_no" ,model.supcust_no){ SqlDbType = SqlDbType.VarChar, Size = 8 },
                            new SqlParameter("@sheet_amt", model.sheet_amt){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@other1", model.other1){ SqlDbType = SqlDbType.VarChar, Size = 60 },
                            new SqlParameter("@other2","0"){ SqlDbType = SqlDbType.VarChar, Size = 1 },
                            new SqlParameter("@other3","WEB"){ SqlDbType = SqlDbType.VarChar, Size = 3 },
                            new SqlParameter("@other4",model.other4 == null ? "" : model.other4){ SqlDbType = SqlDbType.VarChar, Size = 255 },
                            new SqlParameter("@order_status","0"){ SqlDbType = SqlDbType.VarChar, Size = 1 }
                            });
                    cmd.ExecuteNonQuery();
                    // One command object is reused for every line. Clearing its parameters before
                    // each row keeps the previous row's same-named parameters from piling up.
                    foreach (WmSheetDetailModel item in model.Details)
                    {
                        cmd.CommandText = @"INSERT INTO t_wm_sheet_detail ( sheet_no, item_no, real_qty, large_qty, num2, valid_price, sub_amt, other1) 
                                        VALUES ( @sheet_no, @item_no, @real_qty, @large_qty, @num2, @valid_price, @sub_amt, @other1 )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new[]{
                            new SqlParameter("@sheet_no",model.sheet_no){ SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@item_no", item.item_no){ SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@real_qty",item.real_qty){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@large_qty",item.real_qty/item.purchase_spec){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@num2",item.valid_price*item.purchase_spec){ SqlDbType = SqlDbType.Decimal, Size = 20 },                            
                            new SqlParameter("@valid_price",item.valid_price){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@sub_amt",item.sub_amt){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@other1",item.other1){ SqlDbType = SqlDbType.VarChar, Size = 20 }
                            });
                        cmd.ExecuteNonQuery();
                    }
                    // Commit happens only after every line has been inserted; the new sheet number
                    // is returned so the caller can open the saved sheet.
                    trans.Commit();
                    return new WebResponseModel { Success = true, Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    // Any failure, including a null Details list hitting Sum, rolls back
                    // everything and hands the client a generic server-error message, while the
                    // exception is logged.
                    trans.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                }
            }
        }

        /// <summary>
        /// 更新批发订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel UpdateSheet(WmSheetMasterModel model)
        {
            // The ownership and state checks run before any transaction opens, so a rejected
            // request writes nothing.
            var sheet = _context.QueryByKey<WmSheetMaster>(model.sheet_no, false);
            if (sheet == null || !IsOwnSheet(sheet))
            {
                return new WebResponseModel { Success = false, Message = "批发订单修改失败，指定的数据不存在!" };
            }
            // Only a sheet at '0' or 'D' may be edited; every other state is reported as already
            // submitted.
            if (sheet.other2 != "0" && sheet.other2 != "D")
            {
                return new WebResponseModel { Success = false, Message = "批发订单修改失败，单据已提交!" };
            }

            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    // The customer number is forced to the current user and the total is
                    // recomputed from the lines, overriding whatever the client sent.
                    model.supcust_no = EVMETORContext.Current.CurrentUser.OperId;
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);
                    // 使用 SqlCommand 更新主表
                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    // The header update leaves other2 as it is, so a 'D' sheet stays 'D' after
                    // editing; only customer, total, remarks, address and due date change.
                    cmd.CommandText = "UPDATE t_wm_sheet_master SET supcust_no = @supcust_no,sheet_amt = @sheet_amt, other1 = @other1,other4 = @other4,valid_date=@valid_date WHERE sheet_no = @sheet_no";
                    cmd.Parameters.AddRange(new[]{
                            new SqlParameter("@sheet_no",model.sheet_no){ SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@sheet_amt", model.sheet_amt){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@supcust_no" ,model.supcust_no){ SqlDbType = SqlDbType.VarChar, Size = 8 },
                            new SqlParameter("@other1", model.other1){ SqlDbType = SqlDbType.VarChar, Size = 60 },
                            new SqlParameter("@other4",model.other4 == null ? "" : model.other4){ SqlDbType = SqlDbType.VarChar, Size = 255 },
                            new SqlParameter("@valid_date",model.valid_date){ SqlDbType = SqlDbType.DateTime }
                            });
                    cmd.ExecuteNonQuery();

                    //删除子表
                    cmd.CommandText = "DELETE FROM t_wm_sheet_detail WHERE sheet_no = @sheet_no ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new[]{
                            new SqlParameter("@sheet_no",model.sheet_no){ SqlDbType = SqlDbType.VarChar, Size = 20 }
                            });
                    cmd.ExecuteNonQuery();

                    //保存子表
                    foreach (WmSheetDetailModel item in model.Details)
                    {
                        // Each reinserted line gets the same derived large_qty and num2 values as
                        // in AddSheet.
                        cmd.CommandText = @"INSERT INTO t_wm_sheet_detail ( sheet_no, item_no, real_qty, large_qty, num2, valid_price, sub_amt, other1) 
                                        VALUES ( @sheet_no, @item_no, @real_qty, @large_qty, @num2 , @valid_price, @sub_amt, @other1 )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new[]{
                            new SqlParameter("@sheet_no",model.sheet_no){ SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@item_no", item.item_no){ SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@real_qty",item.real_qty){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@large_qty",item.real_qty/item.purchase_spec){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@valid_price",item.valid_price){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@sub_amt",item.sub_amt){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@num2",item.valid_price*item.purchase_spec){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@other1",item.other1){ SqlDbType = SqlDbType.VarChar, Size = 20 }
                            });
                        cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    // On failure the rollback undoes the header update and the deletion, and the
                    // caller gets a generic save-failed message.
                    trans.Rollback();
                    Logger.Error("批发订单修改出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    trans.Dispose();
                }
            }
        }

        /// <summary>
        /// 提交批发订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel SubmitSheet(WmSheetMasterModel model)
        {
            try
            {
                // Submission needs an existing sheet owned by the current customer.
                var sheet = _context.QueryByKey<WmSheetMaster>(model.sheet_no, false);
                if (sheet == null || !IsOwnSheet(sheet))
                {
                    return new WebResponseModel { Success = false, Message = "单据提交失败，指定的数据不存在!" };
                }
                // Only a sheet at '0' or 'D' can be submitted; it then moves to '1', the state the
                // list labels as awaiting shipment.
                if (sheet.other2 != "0" && sheet.other2 != "D")
                {
                    return new WebResponseModel { Success = false, Message = "单据提交失败，单据已提交!" };
                }
                string sql = " UPDATE t_wm_sheet_master SET other2 = @other2 WHERE sheet_no = @sheet_no ";
                SqlParameter[] para = {
                                        new SqlParameter("@sheet_no",model.sheet_no){ SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 },
                                        new SqlParameter("@other2","1"){ SqlDbType = System.Data.SqlDbType.VarChar, Size = 1 }
                                        };
                // The UPDATE runs through ExecuteQueryAsSingle with no transaction, as one
                // statement separate from the state check above it.
                _helper.ExecuteQueryAsSingle(sql, CommandType.Text, para);
                return new WebResponseModel { Success = true, Message = "单据提交成功!" };
            }
            catch (Exception ex)
            {
                Logger.Error("批发订单提交出错：", ex);
                return new WebResponseModel { Success = false, Message = "单据提交失败!" };
            }
        }

        /// <summary>
        /// 收货
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel ReceivingSheet(WmSheetMasterModel model)
        {
            try
            {
                // Receipt requires an existing sheet owned by the current customer, just as
                // submission does.
                var sheet = _context.QueryByKey<WmSheetMaster>(model.sheet_no, false);
                if (sheet == null || !IsOwnSheet(sheet))
                {
                    return new WebResponseModel { Success = false, Message = "收货失败，指定的数据不存在!" };
                }
                // Only state '2' gets through: '3' falls to its own already-received message, and
                // every other state is reported as not yet shipped.
                if (sheet.other2 != "2" && sheet.other2 != "3")
                {
                    return new WebResponseModel { Success = false, Message = "收货失败，单据未发货!" };
                }
                if (sheet.other2 == "3")
                {
                    return new WebResponseModel { Success = false, Message = "收货失败，单据已收货!" };
                }
                string sql = " UPDATE t_wm_sheet_master SET other2 = @other2 WHERE sheet_no = @sheet_no ";
                SqlParameter[] para = {
                                        new SqlParameter("@sheet_no",model.sheet_no){ SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 },
                                        new SqlParameter("@other2","3"){ SqlDbType = System.Data.SqlDbType.VarChar, Size = 1 }
                                        };
                // The state moves to '3' in a single untransacted UPDATE; that is the state
                // RefundSheet requires.
                _helper.ExecuteQueryAsSingle(sql, CommandType.Text, para);
                return new WebResponseModel { Success = true, Message = "收货成功!" };
            }
            catch (Exception ex)
            {
                Logger.Error("批发订单收货出错：", ex);
                return new WebResponseModel { Success = false, Message = "收货失败!" };
            }
        }

        /// <summary>
        /// 退货
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel RefundSheet(WmSheetMasterModel model)
        {
            try
            {
                // A return request needs the order header to exist and to belong to the current
                // customer.
                var entity = _context.QueryByKey<WmSheetMaster>(model.sheet_no, false);
                if (entity == null || !IsOwnSheet(entity))
                {
                    return new WebResponseModel { Success = false, Message = "申请退货失败，指定的数据不存在!" };
                }
                // A return may be requested from '3' (received) or '8' (return refused), so a
                // refused return can be requested again. '9' gets its own message. A null other2
                // throws here, and the outer catch reports it.
                if (!(entity.other2.Equals("3")) && !(entity.other2.Equals("8")) && !(entity.other2.Equals("9")))
                {
                    return new WebResponseModel { Success = false, Message = "申请退货失败，单据未收货!" };
                }
                if (entity.other2.Equals("9"))
                {
                    return new WebResponseModel { Success = false, Message = "申请退货失败，单据已退货!" };
                }
                //发货单 
                WmSheetMaster wmMaster = _context.Query<WmSheetMaster>().Where(a => a.voucher_no == entity.sheet_no && a.trans_no == "SO").FirstOrDefault();
                if (wmMaster == null)
                {
                    return new WebResponseModel { Success = false, Message = "申请退货失败，发货单不存在!" };
                }
                // Creating the 'RI' sheet, copying its lines and flagging the order all happen in
                // one transaction, so an order never ends up at '7' without its return sheet.
                using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
                {
                    try
                    {
                        ICommonService service = EVMETORContext.Current.Container.Get<ICommonService>();
                        // The new number replaces model.sheet_no, so from here on model.sheet_no
                        // names the return sheet, not the order.
                        model.sheet_no = service.CreateSheetNo("RI", entity.branch_no);
                        SqlCommand cmd = trans.Connection.CreateCommand();
                        cmd.Transaction = trans;
                        cmd.CommandType = CommandType.Text;
                        // The return header points its voucher_no at the 'SO' sheet. It copies
                        // branch, salesperson, due date, customer, total and address from the
                        // order, takes the remark from the request, and starts at other2 '0'.
                        cmd.CommandText = @"INSERT INTO t_wm_sheet_master ( sheet_no,voucher_no, branch_no, trans_no,db_no,order_man,valid_date, oper_date, oper_id, supcust_no,sheet_amt, other1, other2, other3,other4,order_status ) VALUES ( @sheet_no, @voucher_no,@branch_no, @trans_no,@db_no,@order_man, @valid_date,@oper_date, @oper_id, @supcust_no,@sheet_amt, @other1, @other2, @other3,@other4,@order_status)";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new[]{
                            new SqlParameter("@sheet_no",model.sheet_no){ SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@voucher_no",wmMaster.sheet_no){ SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@branch_no",entity.branch_no){ SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                            new SqlParameter("@trans_no","RI"){ SqlDbType = SqlDbType.VarChar, Size = 2 },
                            new SqlParameter("@db_no","-"){ SqlDbType = SqlDbType.VarChar, Size = 1 },
                            new SqlParameter("@order_man",entity.order_man){ SqlDbType = SqlDbType.VarChar, Size = 4 },
                            new SqlParameter("@valid_date",entity.valid_date){ SqlDbType = SqlDbType.DateTime },
                            new SqlParameter("@oper_date", DateTime.Now){ SqlDbType = SqlDbType.DateTime },
                            new SqlParameter("@oper_id","1001"){ SqlDbType = SqlDbType.VarChar, Size = 4 },
                            new SqlParameter("@supcust_no" ,entity.supcust_no){ SqlDbType = SqlDbType.VarChar, Size = 8 },
                            new SqlParameter("@sheet_amt", entity.sheet_amt){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@other1", model.other1){ SqlDbType = SqlDbType.VarChar, Size = 60 },
                            new SqlParameter("@other2","0"){ SqlDbType = SqlDbType.VarChar, Size = 1 },
                            new SqlParameter("@other3","WEB"){ SqlDbType = SqlDbType.VarChar, Size = 3 },
                            new SqlParameter("@other4",entity.other4 == null ? "" : entity.other4){ SqlDbType = SqlDbType.VarChar, Size = 255 },
                            new SqlParameter("@order_status","0"){ SqlDbType = SqlDbType.VarChar, Size = 1 }
                            });
                        cmd.ExecuteNonQuery();
                        // The lines are copied from the order's own detail rows (@voucher_no is
                        // bound to the order number, not the 'SO' sheet); large_qty and num2 are
                        // not carried over.
                        cmd.CommandText = @"INSERT INTO t_wm_sheet_detail ( sheet_no, item_no, real_qty, valid_price, sub_amt, other1) 
                                                SELECT @sheet_no, item_no, real_qty, valid_price, sub_amt, other1 FROM t_wm_sheet_detail WHERE sheet_no = @voucher_no";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new[]{
                            new SqlParameter("@sheet_no",model.sheet_no){ SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@voucher_no",entity.sheet_no){ SqlDbType = SqlDbType.VarChar, Size = 20 }
                            });
                        cmd.ExecuteNonQuery();

                        // The original order moves to '7', return requested, which RefundSheet
                        // itself then rejects because '7' is not '3' or '8'.
                        cmd.CommandText = "UPDATE t_wm_sheet_master SET other2 = @other2 WHERE sheet_no = @sheet_no";
                        cmd.Parameters.Clear();

                        cmd.Parameters.AddRange(new[]{
                            new SqlParameter("@sheet_no",entity.sheet_no){ SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@other2","7"){ SqlDbType = SqlDbType.VarChar, Size = 1 }
                            });
                        cmd.ExecuteNonQuery();

                        trans.Commit();
                        // The response carries the new return sheet's number, not the order's.
                        return new WebResponseModel { Success = true, Message = "申请退货成功!", Data = model.sheet_no };
                    }
                    catch (Exception ex)
                    {
                        // A failure inside the transaction rolls back all three writes and returns
                        // a generic server error; the outer catch below handles only failures in
                        // the lookups before it.
                        trans.Rollback();
                        Logger.Error(ex, "");
                        return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                    }
                    finally
                    {
                        trans.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when loading the order or the 'SO' sheet throws, before any write has
                // begun.
                Logger.Error("批发订单退货出错：", ex);
                return new WebResponseModel { Success = false, Message = "申请退货失败!" };
            }
        }

        /// <summary>
        /// 判断单据是否属于当前客户
        /// </summary>
        /// <param name="sheet"></param>
        /// <returns></returns>
        private static bool IsOwnSheet(WmSheetMaster sheet)
        {
            // Both sides are trimmed, so a padded fixed-width value such as "C001    " still
            // matches "C001". A null supcust_no or a null OperId counts as not owned.
            string operId = EVMETORContext.Current.CurrentUser.OperId;
            return sheet.supcust_no != null && operId != null && sheet.supcust_no.Trim() == operId.Trim();
        }
    }
}
