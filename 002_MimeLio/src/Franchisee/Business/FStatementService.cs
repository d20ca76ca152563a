/*
 * Lets the logged-in user list, open and annotate "ZP" statements in t_fm_recpay_master whose
 * supcust_no equals that user's OperId. FindData returns a filtered, paged list and FindIndexData
 * returns up to ten unconfirmed, unapproved statements. GetSheetInfo loads one statement header
 * with its derived confirmation and payment status. GetDetails, GetNGSheetAndDetails and
 * GetMOSheetAndDetails load linked vouchers, charge sheets and stock sheets, and their first query
 * goes back through an EXISTS or filter to a ZP statement owned by the user. SaveComments reuses
 * GetSheetInfo to check that the statement is still unconfirmed and unapproved, then inserts one
 * t_fm_supcust_dp row whose confirm_flag later drives the confirmation label in the listings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Flying;
using AlvaTo.Franchisee.Business;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Order;
using AlvaTo.Models.Supplier;
using AlvaTo.Utils;

namespace MimeLio.Franchisee.Business
{
    public class FStatementService : ServiceBase, IFStatementService
    {
        private IDbContext _context;
        /// <summary>
        /// Runs every SQL statement in this class, including the paged query, the list and table
        /// queries and the annotation insert.
        /// </summary>
        private IDatabaseHelper _helper;

        public FStatementService(IDbContext context, IDatabaseHelper helper)
        {
            this._context = context;
            this._helper = helper;
        }

        /// <summary>
        /// Reads its filters from request.Rules, builds one query and returns the total row count
        /// together with the current page.
        /// </summary>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            IList<CondictionRule> rules = request.Rules;
            string sheetNo = rules.GetQueryCondiction<string>("sheetNo", false);
            string beginDate = rules.GetQueryCondiction<string>("beginDate", false);
            string endDate = rules.GetQueryCondiction<string>("endDate", false);
            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination", false);
            string url = rules.GetQueryCondiction<string>("Url", false);
            string filterQuery = rules.GetFilterQuery();
            // Paging is turned off only when EnablePagination is supplied and is not true. If the
            // rule is absent, enablePagination is null and the request's page settings are used.
            bool flag = ((enablePagination != null) && !enablePagination.IsTrue());
            string status = rules.GetQueryCondiction<string>("confirmFlag", false);
            // "-1" marks "no confirmation filter", so an empty confirmFlag rule skips the extra
            // condition appended further down.
            if (string.IsNullOrWhiteSpace(status))
            {
                status = "-1";
            }
            // The outer select numbers the rows by sheet_no for paging and turns the flags into
            // labels: confirm_flag '1' is confirmed, '2' is disagreed and anything else is
            // unconfirmed; approve_flag '1' is approved and anything else is unapproved. A
            // statement without a ZP row in t_fm_supcust_dp gets confirm_flag '0'. The trailing
            // "where 1=1" lets later conditions be appended as " and ...".
            string sql = @" SELECT ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,*,(case confirm_flag when '1' then '已确认' 
                    when   '2' then '不同意' else '未确认' END) as confirm_flagName,
                    (case approve_flag when '1' then'已审核' else '未审核' end ) as approve_flagName 
                    FROM (
                        SELECT  fm.supcust_no ,
                            ( SELECT branch_name FROM t_bd_branch_info b WHERE b.branch_no = fm.supcust_no) AS branch_name ,
                            fm.sheet_no ,fm.oper_date ,fm.oper_id ,
                            ( SELECT oper_name FROM t_sys_operator s WHERE s.oper_id = fm.oper_id) AS oper_name ,
                            fm.approve_flag ,fm.work_date , fm.confirm_man ,
                            ( SELECT oper_name FROM t_sys_operator s WHERE s.oper_id = fm.confirm_man) AS confirm_name ,
                            fm.sheet_amt ,fm.pay_way ,
                            ( SELECT p.pay_name FROM t_bd_payment_info p WHERE p.pay_way = fm.pay_way AND p.pay_flag = '0') AS pay_name ,
                            fm.other1 ,
                            ISNULL(( SELECT dp.confirm_flag FROM t_fm_supcust_dp dp WHERE  dp.sheet_no = fm.sheet_no AND dp.trans_no = 'ZP'), '0') AS confirm_flag ,
                            ( SELECT comments FROM t_fm_supcust_dp dp WHERE dp.sheet_no = fm.sheet_no AND dp.trans_no = 'ZP') AS comments
                    FROM    t_fm_recpay_master fm
                    WHERE   fm.trans_no = 'ZP'  and fm.sheet_no like @sheetNo and oper_date >= @beginDate and oper_date<=@endDate 
                       and fm.supcust_no = @branch_no
                     ) AS a where 1=1 ";

            int pageIndex = request.PageIndex;
            int PageSize = request.PageSize;
            // With paging off, the whole result becomes page one: @begin = (1-1)*MaxValue+1 = 1
            // and @end = 1*MaxValue, so the product cannot overflow. With paging on, page 3 at 20
            // rows gives @begin 41 and @end 60.
            if (flag)
            {
                pageIndex = 1;
                PageSize = Int32.MaxValue;
            }

            // The result is bound to "sheet_no like @sheetNo", so the value passes through
            // Utility.LikeQueryDefault before binding.
            sheetNo = Utility.LikeQueryDefault(sheetNo);

            // QueryDate turns the two date strings into the BeginDate and EndDate values that are
            // bound as DateTime bounds on oper_date.
            QueryDate newDate = new QueryDate(beginDate, endDate);
            var parameterList = new[] {
                    new SqlParameter("@sheetNo", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 40 },
                    new SqlParameter("@branch_no", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                    new SqlParameter("@beginDate", newDate.BeginDate) { SqlDbType = SqlDbType.DateTime },
                    new SqlParameter("@endDate", newDate.EndDate) { SqlDbType = SqlDbType.DateTime },
                    new SqlParameter("@begin", (((pageIndex - 1) * PageSize) + 1)) { SqlDbType = SqlDbType.Int },
                    new SqlParameter("@end", (pageIndex * PageSize)) { SqlDbType = SqlDbType.Int }
                }.ToList();

            // The condition is added to the outer query, so it tests the derived confirm_flag.
            // Status "0" therefore also matches statements that have no annotation row at all.
            if (!status.Equals("-1"))
            {
                sql += " and confirm_flag=@status ";
                parameterList.Add(new SqlParameter("@status", status) { SqlDbType = SqlDbType.VarChar, Size = 1 });
            }

            // The query is passed through Utility.StringToPagedDataSql only after every condition
            // has been appended, so any new filter must be added above this line.
            sql = Utility.StringToPagedDataSql(sql);
            int totalRecord = 0;
            // GetPagedDataTable fills totalRecord through its out parameter, and that count
            // becomes the response total.
            var dt = _helper.GetPagedDataTable(sql, CommandType.Text, out totalRecord, Utility.CreateParameter(parameterList.ToArray()));

            return new ReportResponseModel(totalRecord, dt);
        }
        /// <summary>
        /// 首页显示数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindIndexData(ReportQueryModel request)
        {
            // Uses the same projection as FindData, but with no date, sheet-number or paging
            // parameters. It keeps only statements whose derived confirm_flag is '0' and whose
            // approve_flag is null or '0', and caps the result at ten rows.
            string sql = @" SELECT top 10 *,(case confirm_flag when '1' then '已确认' 
                    when   '2' then '不同意' else '未确认' END) as confirm_flagName,
                    (case approve_flag when '1' then'已审核' else '未审核' end ) as approve_flagName 
                    FROM (
                        SELECT  fm.supcust_no ,
                            ( SELECT branch_name FROM t_bd_branch_info b WHERE b.branch_no = fm.supcust_no) AS branch_name ,
                            fm.sheet_no ,fm.oper_date ,fm.oper_id ,
                            ( SELECT oper_name FROM t_sys_operator s WHERE s.oper_id = fm.oper_id) AS oper_name ,
                            fm.approve_flag ,fm.work_date , fm.confirm_man ,
                            ( SELECT oper_name FROM t_sys_operator s WHERE s.oper_id = fm.confirm_man) AS confirm_name ,
                            fm.sheet_amt ,fm.pay_way ,
                            ( SELECT p.pay_name FROM t_bd_payment_info p WHERE p.pay_way = fm.pay_way AND p.pay_flag = '0') AS pay_name ,
                            fm.other1 ,
                            ISNULL(( SELECT dp.confirm_flag FROM t_fm_supcust_dp dp WHERE  dp.sheet_no = fm.sheet_no AND dp.trans_no = 'ZP'), '0') AS confirm_flag ,
                            ( SELECT comments FROM t_fm_supcust_dp dp WHERE dp.sheet_no = fm.sheet_no AND dp.trans_no = 'ZP') AS comments
                    FROM    t_fm_recpay_master fm
                    WHERE   fm.trans_no = 'ZP' and fm.supcust_no = @branch_no
                     ) AS a where confirm_flag = '0' and isnull(approve_flag,0) = '0' ";

            var paramterList = new[] {
                    new SqlParameter("@branch_no",EVMETORContext.Current.CurrentUser.OperId){ SqlDbType=SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                };

            var dt = _helper.ExecuteQueryAsDataTable(sql, CommandType.Text, Utility.CreateParameter(paramterList));

            // The reported total is the number of rows returned, so it never exceeds 10, even when
            // more statements match.
            return new ReportResponseModel(dt.Rows.Count, dt);

        }

        /// <summary>
        /// Returns null for a blank number, for an unknown number and for a statement that belongs
        /// to another supcust_no.
        /// </summary>
        public StatementModel GetSheetInfo(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            // Labels "ZP" statements by confirmation state. When t_fm_internal_flow rows point at
            // the sheet through paid_sheetno, pay_status is partial for a positive outstanding
            // sum, unpaid for any other nonzero sum and paid for zero. Otherwise it sums the flows
            // reached through the statement's detail vouchers. There, should 100 and already 40 is
            // partial, and should 100 and already 0 is unpaid because nothing has been paid yet.
            // No flow rows at all also gives unpaid.
            string masterSql = @"SELECT *,(case confirm_flag when '1' then '已确认' when '2' then '不同意'else  '未确认' END) as confirm_flagName FROM (
                            SELECT RTRIM(LTRIM(fm.sheet_no)) as sheet_no,fm.supcust_no as sup_no,fm.trans_no,
                            ( SELECT branch_name FROM t_bd_branch_info b WHERE b.branch_no = fm.supcust_no) AS branch_name ,
                            fm.sheet_amt as Goods_amt, fm.oper_id,
                            (select oper_name from t_sys_operator s where s.oper_id = fm.oper_id) as oper_name, 
                            fm.confirm_man,(select oper_name from t_sys_operator s where s.oper_id = fm.confirm_man) as confirm_name,
                            fm.oper_date,fm.work_date,fm.approve_flag,fm.other1,
                            isnull(dp.confirm_flag,'0') as confirm_flag,
                            (select comments from t_fm_supcust_dp dp where dp.sheet_no = fm.sheet_no and dp.trans_no = 'ZP') as comments,
                            CASE
							     WHEN (select count(1) from t_fm_internal_flow where paid_sheetno = fm.sheet_no) > 0 
								    THEN isnull((select case
														    when SUM(should_amt -  already_amt) > 0 then '部分付款'
														    when SUM(should_amt -  already_amt)<>0 then '未付款'else '已付款' end 
									    from t_fm_internal_flow where paid_sheetno = fm.sheet_no
									    group by other3 ),'未付款')
							     ELSE isnull((select case
														    when SUM(should_amt -  fr.already_amt ) > 0 and sum(fr.already_amt) > 0 then '部分付款'
														    when SUM(should_amt -  fr.already_amt )<>0 then '未付款'else '已付款' end 
									    from t_fm_internal_flow fr,t_fm_recpay_detail fd where fr.voucher_no = fd.voucher_no 
									      and fd.sheet_no = fm.sheet_no
									    group by fr.other3 ),'未付款')
						    END as pay_status
                            FROM t_fm_recpay_master fm 
                            left outer join t_fm_supcust_dp dp on fm.sheet_no = dp.sheet_no and dp.trans_no = 'ZP'
                            WHERE  fm.trans_no = 'ZP' and fm.sheet_no = @sheet_no
                              and fm.supcust_no = @branch_no
                        ) as a";
            // SingleOrDefault returns null when no row matches and throws when more than one row
            // comes back. The left join to t_fm_supcust_dp must therefore yield at most one ZP row
            // per sheet.
            var result = _helper.ExecuteQueryAsList<StatementModel>(masterSql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@branch_no", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength }).SingleOrDefault();

            if (result == null)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Returns null for a blank number and an empty list when the statement is unknown or owned
        /// by someone else.
        /// </summary>
        public IList<StatementDetailModel> GetDetails(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            // Lists the internal-flow vouchers that the statement's detail rows refer to, in
            // voucher_no order. sheet_amt is the amount still open: should_amt 100 with
            // already_amt 40 gives 60. Only matching rows from both tables survive the join.
            string detailSql = @"select RTRIM(LTRIM(fm.voucher_no)) as voucher_no,  --单号 
                                   fi.should_amt,  --应付金额
                                   fi.oper_date,  --单据日期
	                               fi.already_amt,
                                   (fi.should_amt - fi.already_amt) as sheet_amt,
                                   fi.memo    --备注
                              FROM t_fm_recpay_detail fm,   
                                   t_fm_internal_flow fi 
                             WHERE fi.voucher_no = fm.voucher_no 
                               and fm.sheet_no = @sheet_no
                               and exists (select 1 from t_fm_recpay_master rm 
                                            where rm.sheet_no = fm.sheet_no and rm.trans_no = 'ZP' 
                                              and rm.supcust_no = @branch_no)
                                order by fm.voucher_no ASC ";

            var result = _helper.ExecuteQueryAsList<StatementDetailModel>(detailSql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@branch_no", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });

            return result;
        }

        /// <summary>
        /// Loads an "NG" charge sheet together with its charge lines, but only when it is listed as
        /// a voucher of one of the user's ZP statements.
        /// </summary>
        public ChargeMasterModel GetNGSheetAndDetails(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            // A branch_no of 'ALL' is shown as "all organisations" instead of being looked up.
            // inout_flag 1 maps to receivable, -1 maps to payable and any other value maps to
            // null. The EXISTS clause restricts the result to charge sheets that appear as
            // voucher_no in the details of a ZP statement whose supcust_no is the current user.
            string masterSql = @"select supcust_no,
                        (select sup_name from t_bd_supcust_info where supcust_no = t_fm_charge_master.supcust_no) supcust_name,
                        sheet_no,branch_no,
                        (case when branch_no = 'ALL' then '所有机构' else
                            (select branch_name from t_bd_branch_info where t_fm_charge_master.branch_no =t_bd_branch_info.branch_no) end ) as  branch_name,
                        oper_date,(case inout_flag when '1' then '应收款' when '-1' then '应付款' end) inout_flags,
                        pay_date,memo
                        from t_fm_charge_master
                        where trans_no = 'NG'
                        and sheet_no = @sheet_no
                        and exists (select 1 from t_fm_recpay_detail fd, t_fm_recpay_master rm
                                     where fd.voucher_no = t_fm_charge_master.sheet_no and rm.sheet_no = fd.sheet_no
                                       and rm.trans_no = 'ZP' and rm.supcust_no = @branch_no) ";
            var result = _helper.ExecuteQueryAsList<ChargeMasterModel>(masterSql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@branch_no", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength }).SingleOrDefault();

            // Returning here keeps the detail query, which filters only by sheet number, from
            // running for a sheet the user cannot see.
            if (result == null)
            {
                return null;
            }

            // The inner join with t_bd_charge_info drops any charge line whose charge_no has no
            // matching charge record.
            string detailSql = @"SELECT RTRIM(LTRIM(fm.sheet_no)) as sheet_no, --单号   
                                 fm.charge_no, --费用编码
                                 ci.charge_name as charge_name,   --费用名称
                                 fm.sub_amt,  --金额
                                 fm.remark  --备注
                                FROM t_fm_charge_detail fm,   
                                         t_bd_charge_info ci 
                                WHERE ( fm.charge_no = ci.charge_no )
                                  and fm.sheet_no = @sheet_no order by fm.charge_no ASC ";
            result.Details = _helper.ExecuteQueryAsList<ChargeDetailModel>(detailSql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 });
            return result;
        }

        /// <summary>
        /// Loads an "MO" stock sheet together with its item lines, using the same ownership check
        /// through a ZP statement's detail vouchers as the charge-sheet method.
        /// </summary>
        public SheetMasterModel GetMOSheetAndDetails(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            // Both the source branch_no and the destination d_branch_no are resolved to names, and
            // 'ALL' becomes the "all organisations" label for either of them.
            string masterSql = @"select RTRIM(LTRIM(sheet_no)) as sheet_no,oper_id,oper_date,confirm_man,work_date,
                        trans_no,
                        branch_no,
                        (case when branch_no = 'ALL' then '所有机构' else
                            (select branch_name from t_bd_branch_info where t_im_sheet_master.branch_no =t_bd_branch_info.branch_no) end ) as  branch_name,
                        d_branch_no,
                        (case when d_branch_no = 'ALL' then '所有机构' else
                            (select branch_name from t_bd_branch_info where t_im_sheet_master.d_branch_no =t_bd_branch_info.branch_no) end ) as  d_branch_name,
                        approve_flag,other3
                        from t_im_sheet_master
                        where trans_no = 'MO' and sheet_no = @sheet_no
                        and exists (select 1 from t_fm_recpay_detail fd, t_fm_recpay_master rm
                                     where fd.voucher_no = t_im_sheet_master.sheet_no and rm.sheet_no = fd.sheet_no
                                       and rm.trans_no = 'ZP' and rm.supcust_no = @branch_no) ";
            var result = _helper.ExecuteQueryAsList<SheetMasterModel>(masterSql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@branch_no", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength }).SingleOrDefault();

            // As with charge sheets, the unscoped detail query runs only after the master row has
            // passed the ownership check.
            if (result == null)
            {
                return null;
            }

            // Item name, size and unit come from correlated subqueries, so a line whose item is
            // missing from t_bd_item_info is kept with nulls. sub_amt is valid_price times
            // real_qty, so 2.5 times 4 gives 10.
            string detailSql = @"SELECT RTRIM(LTRIM(im.sheet_no)) as sheet_no,im.item_no ,
                                        ( SELECT i.item_name FROM t_bd_item_info i WHERE i.item_no = im.item_no) AS item_name ,
                                        ( SELECT i.item_size FROM t_bd_item_info i WHERE i.item_no = im.item_no) AS item_size ,
                                        im.large_qty , im.real_qty ,
		                                ( SELECT i.unit_no FROM t_bd_item_info i WHERE i.item_no = im.item_no) AS unit_no ,
                                        im.valid_price ,( im.valid_price * im.real_qty ) AS sub_amt
                                FROM    t_im_sheet_detail im
                                WHERE   im.sheet_no = @sheet_no
                                order by im.item_no ASC ";

            result.Details = _helper.ExecuteQueryAsList<SheetDetailModel>(detailSql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 });
            return result;
        }

        /// <summary>
        /// Records the user's confirmation flag and comment for one statement. Checks run in order:
        /// form model, sheet number, existence and ownership, not yet annotated, not approved. The
        /// first failing check sets the message returned.
        /// </summary>
        public WebResponseModel SaveComments(WebRequestModel request)
        {
            StatementModel question = request.GetFormModel<StatementModel>();

            if (question == null)
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "单据编号不正确!"
                };
            }

            if (string.IsNullOrEmpty(question.sheet_no))
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "单据编号不正确!"
                };
            }

            // Reloading through GetSheetInfo applies the same owner filter, so a sheet number from
            // another supcust_no is reported as not found.
            var currStatement = this.GetSheetInfo(question.sheet_no);

            if (currStatement == null)
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = string.Format("找不到编号:{0}的结账单", question.sheet_no)
                };
            }

            // confirm_flag is read through ISNULL as '0' when no annotation row exists. A
            // statement already confirmed ('1') or disagreed ('2') is therefore rejected here and
            // never gets a second row.
            if (!currStatement.confirm_flag.Equals("0", StringComparison.CurrentCultureIgnoreCase))
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "单据已批注，不能重复操作!"
                };
            }

            // A null approve_flag counts as not approved, so only an explicit '1' blocks the
            // annotation.
            if (currStatement.approve_flag != null && currStatement.approve_flag.Equals("1", StringComparison.CurrentCultureIgnoreCase))
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "单据已审核，不能批注!"
                };
            }

            List<SqlCommandModel> cmdList = new List<SqlCommandModel>();
            string operer = EVMETORContext.Current.CurrentUser.OperId;
            // The sheet number, trans_no and supcust_no come from the database row that was just
            // loaded. Only confirm_flag and comments come from the submitted form.
            string sql = @"INSERT INTO dbo.t_fm_supcust_dp(sheet_no ,trans_no ,supcust_no ,confirm_man ,confirm_date ,confirm_flag ,comments)
                                        VALUES ( @sheet_no ,@trans_no ,@supcust_no ,@confirm_man ,@confirm_date ,@confirm_flag ,@comments) ";

            var paramterList = new[] {
                    new SqlParameter("@sheet_no", currStatement.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                    new SqlParameter("@trans_no", currStatement.trans_no) { SqlDbType = SqlDbType.VarChar, Size = 2 },
                    new SqlParameter("@supcust_no", currStatement.sup_no) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                    new SqlParameter("@confirm_man", operer) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                    new SqlParameter("@confirm_date", DateTime.Now) { SqlDbType = SqlDbType.DateTime },
                    new SqlParameter("@confirm_flag", question.confirm_flag) { SqlDbType = SqlDbType.VarChar, Size = 1 },
                    new SqlParameter("@comments", question.comments) { SqlDbType = SqlDbType.VarChar, Size = 255 }
                };
            cmdList.Add(new SqlCommandModel(sql, paramterList));

            // The command list holds this single insert. The boolean result from ExecuteNonQuery
            // selects between the success and failure responses.
            var result = _helper.ExecuteNonQuery(cmdList);

            if (result)
            {
                return new WebResponseModel()
                {
                    Success = true,
                    Message = "操作成功!"
                };
            }

            return new WebResponseModel()
            {
                Success = false,
                Message = "操作失败!"
            };
        }
    }
}
