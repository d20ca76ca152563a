/*
 * Gives a supplier read access to its settlement sheets and related bills in SQL Server, and lets
 * it write a reply on a settlement sheet. Each method builds SQL text plus a SqlParameter array
 * and runs it through the shared _helper. FindData, TopList, GetSheetInfo and GetDetails filter by
 * the current user's supplier id, while the readers from GetFGSheetAndDetails onward match on
 * sheet number alone. Several queries are only assigned for the ISSYYTPROV3, ISSYYTV3 and ISSZMV10
 * system types. The master-and-details readers run a head query, then a detail query with the same
 * parameters, and attach the details to the head model.
 */
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Order;
using AlvaTo.Models.Supplier;
using System.Data;
using System.Data.SqlClient;
using AlvaTo.Models;
using EVMETOR.Core;
using AlvaTo.Utils;

namespace MimeLio.Supplier.Business
{
    /// <summary>
    /// Implements IStatementService on top of ServiceBase. Apart from the database helper it keeps
    /// no state between calls: every method rebuilds its SQL text and parameters from its arguments
    /// and from the current user context.
    /// </summary>
    public class StatementService : ServiceBase, AlvaTo.Supplier.Business.IStatementService
    {
        /// <summary>
        /// Created by InitDbHelper when the service instance is constructed. Every query and the
        /// single update in this class go through this one helper, so all of them use whatever
        /// connection setup it carries.
        /// </summary>
        private IDatabaseHelper _helper = InitDbHelper();

        #region 查询条件

        /// <summary>
        /// Paged search over CP settlement sheets of the current supplier. It reads the conditions
        /// from request.Rules, turns them into typed SqlParameters, converts the query text into
        /// its paged form and asks the helper for one page plus the total row count. Paging can be
        /// switched off through the EnablePagination rule, in which case a single page holding
        /// every match is requested.
        /// </summary>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            // All search conditions come from this rule set; a condition that is absent comes back
            // from GetQueryCondiction as null or its default rather than stopping the search.
            var rules = request.Rules;
            //查询条件
            string sheetNo = rules.GetQueryCondiction<string>("sheetNo");
            // The two date strings are not parsed here; they are handed as they stand to QueryDate
            // below, which produces the DateTime values bound to the range filter.
            string beginDate = rules.GetQueryCondiction<string>("beginDate");
            string endDate = rules.GetQueryCondiction<string>("endDate");

            // Read as a string so that "missing" can be told apart from an explicit value; only an
            // explicit value that IsTrue rejects turns pagination off.
            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            string Url = rules.GetQueryCondiction<string>("Url");
            string filter = rules.GetFilterQuery();

            // Truth table: null gives true (paged by default); a value IsTrue accepts gives true;
            // any other value gives false. So a request that never sends EnablePagination is still
            // paged with PageIndex and PageSize.
            bool pagination = !(enablePagination != null && !enablePagination.IsTrue());
            string sql = "";

            // The search query is only assigned for these three system types. The same three-way
            // check guards the query text in GetSheetInfo, GetPIMasterAndDetails and
            // GetROMasterAndDetails.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                #region sql
                // One row per CP sheet of this supplier. nums is a running number ordered by
                // sheet_no. A branch_no of ALL gets a fixed label instead of a branch lookup. The
                // approve_acc CASE maps codes 1, 2 and 3 to status labels and anything else,
                // including NULL, to the fallback label. The date range is inclusive at both ends,
                // and ISNULL makes a missing approve_flag count as 0, so only sheets whose
                // approve_flag is exactly 1 are left out.
                sql = @"SELECT Row_number()
                                     OVER(
                                       ORDER BY t_fm_recpay_master.sheet_no)                         AS nums,
                                   ( CASE
                                       WHEN t_fm_recpay_master.branch_no = 'ALL' THEN '所有机构'
                                       ELSE (SELECT branch_name
                                             FROM   t_bd_branch_info
                                             WHERE  t_fm_recpay_master.branch_no = t_bd_branch_info.branch_no)
                                     END )                                                              AS branch_name,
                                   t_fm_recpay_master.sheet_no,
                                   (SELECT sup_name
                                    FROM   t_bd_supcust_Info
                                    WHERE  t_bd_supcust_Info.supcust_no = t_fm_recpay_master.supcust_no) AS sup_name,
                                   t_fm_recpay_master.oper_date,
                                   t_fm_recpay_master.sheet_amt                                      AS sum_amount,
                                   ( case approve_acc when '1' then '待对账' 
                                     when   '2' then '已同意' when '3' then '不同意' else  '待商家处理' END ) AS confirm_flag,
                                    t_fm_recpay_master.approve_acc_desc     AS comments,
                                    t_fm_recpay_master.memo     AS other1
                                     FROM   t_fm_recpay_master
                                     WHERE  t_fm_recpay_master.supcust_no = @supcustNo
                                   AND t_fm_recpay_master.sheet_no LIKE @sheetNo
                                   AND t_fm_recpay_master.trans_no = 'CP'
                                   AND oper_date >= @beginDate
                                   AND oper_date <= @endDate and isnull(approve_flag,'0') <> '1' ";
                #endregion
            }

            // The supplier id always comes from the signed-in user, never from the request rules,
            // so the search cannot be pointed at another supplier's sheets. It is bound as VarChar
            // of size 8.
            var supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;

            // page and size feed the @begin and @end row bounds built below.
            var page = request.PageIndex;
            var size = request.PageSize;
            // With pagination off, page 1 with size Int32.MaxValue gives @begin = (1 - 1) *
            // MaxValue + 1 = 1 and @end = 1 * MaxValue, so the whole result falls inside the
            // single page.
            if (!pagination)
            {
                page = 1;
                size = Int32.MaxValue;
            }

            #region adjust parameter
            // The sheet number is rewritten by LikeQueryDefault before binding, because it is
            // matched with LIKE rather than equality; the resulting pattern is whatever that
            // helper returns.
            sheetNo = Utility.LikeQueryDefault(sheetNo);
            // QueryDate converts the two strings into the BeginDate and EndDate values bound as
            // SqlDbType.DateTime for the inclusive oper_date range.
            var date = new QueryDate(beginDate, endDate);
            #endregion

            #region parameters
            // The row bounds are 1-based and inclusive. Example: PageIndex 3 and PageSize 20 give
            // @begin = (3 - 1) * 20 + 1 = 41 and @end = 3 * 20 = 60, the 41st through 60th rows.
            // The VarChar sizes cap the supplier id at 8 and the sheet pattern at 40 characters.
            var parameters = new SqlParameter[]{
                new SqlParameter("@supcustNo", supcustNo) { SqlDbType= SqlDbType.VarChar, Size = 8 },
                new SqlParameter("@sheetNo", sheetNo){ SqlDbType= SqlDbType.VarChar, Size= 40 },
                new SqlParameter("@beginDate", date.BeginDate) { SqlDbType= SqlDbType.DateTime, },
                new SqlParameter("@endDate",  date.EndDate) { SqlDbType= SqlDbType.DateTime },
                new SqlParameter("@begin", ((page - 1)*size + 1)){ SqlDbType = SqlDbType.Int},
                new SqlParameter("@end", page * size){ SqlDbType = SqlDbType.Int}
            };
            // The array goes through a List and back to an array before CreateParameter builds the
            // form the helper's paged call accepts.
            var parameterList = parameters.ToList<System.Data.SqlClient.SqlParameter>();
            #endregion

            // Must run after the query text is chosen and before execution: GetPagedDataTable
            // receives the transformed text, not the plain SELECT above.
            sql = sql.StringToPagedDataSql();

            // Set to 0 and an empty table up front so that the catch branch below still has values
            // to return.
            int total = 0;
            DataTable table = new DataTable();
            try
            {
                // The helper reports the full match count through the out argument, separately
                // from the rows of the requested page, so total can exceed table.Rows.Count.
                table = _helper.GetPagedDataTable(sql, CommandType.Text, out total, parameterList.ToArray().CreateParameter());
                return new ReportResponseModel(total, table);
            }
            catch (Exception ex)
            {
                // The exception is absorbed here. table is still the empty table created above,
                // because the assignment in the try never completed, and the caller receives a
                // normal response built from it.
                return new ReportResponseModel(total, table);
            }
        }
        #endregion


        /// <summary>
        /// 顶部菜单对账单
        /// </summary>
        /// <param name="top"></param>
        /// <returns></returns>
        public ReportResponseModel TopList(int top)
        {
            // Returns at most top DP sheets of the current supplier, newest oper_date first. top
            // is an int, so string.Format can only place a number after TOP. The left join keeps
            // sheets with no row in t_fm_supcust_dp. approve_flag is compared without ISNULL, so a
            // sheet whose approve_flag is NULL drops out, since a comparison with NULL is not
            // true. A NULL confirm_flag counts as 0 and stays in. The status CASE matches the one
            // in FindData.
            var sql = string.Format(@" select top {0} 
                            t_fm_recpay_master.sheet_no,
                            t_fm_recpay_master.sum_amount,
                            t_fm_recpay_master.work_date,
                            (case approve_acc when '1' then '待对账' 
                                     when   '2' then '已同意' when '3' then '不同意' else  '待商家处理' END) as confirm_flag,
                            t_fm_supcust_dp.comments
                        from t_fm_recpay_master 
                        left join t_fm_supcust_dp on t_fm_recpay_master.sheet_no = t_fm_supcust_dp.sheet_no                        
                        where t_fm_recpay_master.supcust_no = @supcustNo
                            and t_fm_recpay_master.trans_no = 'DP' 
                            and t_fm_recpay_master.approve_flag <> '1'
                            and ISNULL(t_fm_supcust_dp.confirm_flag,0) <> '1'                           
                        order by oper_date desc ", top);

            // Same supplier scoping as in FindData: the id comes from the signed-in user and is
            // bound as VarChar of size 8.
            var supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
            var parameters = new SqlParameter[]{
                new SqlParameter("@supcustNo", supcustNo) { SqlDbType= SqlDbType.VarChar, Size = 8 }
            };

            // Not paged: the row limit comes from TOP alone.
            var table = this._helper.ExecuteQueryAsDataTable(sql, CommandType.Text, parameters);
            // The count reported is just the number of rows returned, so it never exceeds top.
            return new ReportResponseModel(table.Rows.Count, table);

        }

        /// <summary>
        /// 获取结账单基本信息
        /// </summary>
        public StatementModel GetSheetInfo(string sheetNo)
        {
            // A null, empty or whitespace sheet number returns null without touching the database.
            // GetSheetAndDetails and SaveComments treat that null the same as a sheet that was not
            // found.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            var sql = "";
            // The head query is only assigned for these three system types, the same check
            // FindData uses.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                #region sql
                // Fetches one settlement sheet's head. Both sheet_no and supcust_no must match, so
                // a sheet that belongs to another supplier yields no row, and callers see null
                // just as for an unknown number. confirm_flag carries the raw approve_acc code
                // with NULL defaulted to 0, while confirm_flagName carries its label. SaveComments
                // tests the raw code, so the two columns must stay separate. check_out_flag is the
                // name of the payment entry whose pay_flag is 2 and whose pay_way matches the
                // sheet.
                sql = @"SELECT Rtrim(Ltrim(t_fm_recpay_master.supcust_no))                           AS sup_no,
                                   Rtrim(Ltrim(t_fm_recpay_master.trans_no))                         AS trans_no,
                                   Isnull(t_fm_recpay_master.approve_flag, '0')                        AS approve_flag,
                                   (SELECT sup_name
                                    FROM   t_bd_supcust_Info
                                    WHERE  t_bd_supcust_Info.supcust_no = t_fm_recpay_master.supcust_no) AS sup_name,
                                   ( CASE
                                       WHEN t_fm_recpay_master.branch_no = 'ALL' THEN '所有机构'
                                       ELSE (SELECT branch_name
                                             FROM   t_bd_branch_info
                                             WHERE  t_fm_recpay_master.branch_no = t_bd_branch_info.branch_no)
                                     END )                                                              AS branch_name,
                                   t_fm_recpay_master.settle_date,
                                   Isnull(t_fm_recpay_master.sheet_amt, 0.0)                        AS sub_amt,
                                   t_fm_recpay_master.confirm_man,
                                   t_fm_recpay_master.oper_id,
                                   t_fm_recpay_master.work_date,
                                   t_fm_recpay_master.oper_date,
                                   Rtrim(Ltrim(t_fm_recpay_master.sheet_no))                         AS sheet_no,
                                   t_fm_recpay_master.memo as other1,
                                   t_fm_recpay_master.branch_no,
                                   (SELECT sup_acct_no
                                    FROM   t_bd_supcust_info
                                    WHERE  supcust_no = t_fm_recpay_master.supcust_no)                   AS sup_acct_no,
                                   ( select t_bd_payment_info.pay_name from t_bd_payment_info where 
                                    t_bd_payment_info.pay_flag = '2' AND t_bd_payment_info.pay_way = t_fm_recpay_master.pay_way)     
                                                                                                        AS check_out_flag,
                                   isnull(t_fm_recpay_master.approve_acc,'0')	 AS confirm_flag,
                                   ( case approve_acc when '1' then '待对账' 
                                     when   '2' then '已同意' when '3' then '不同意' else  '待商家处理' END)           AS confirm_flagName,
                                   t_fm_recpay_master.approve_acc_desc     AS comments,
                                   t_bd_supcust_info.sup_addr
                            FROM   t_fm_recpay_master
                                   LEFT JOIN t_bd_supcust_info
                                          ON t_fm_recpay_master.supcust_no = t_bd_supcust_info.supcust_no
                            WHERE  t_fm_recpay_master.sheet_no = @sheet_no
                                   AND t_fm_recpay_master.supcust_no = @supcustNo ";

                #endregion
            }

            // The sheet number is bound as VarChar of size 30 and the supplier id from the
            // signed-in user as VarChar of size 8.
            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 },
              new SqlParameter("@supcustNo", EVMETORContext.Current.CurrentUser.SupplierId) { SqlDbType= SqlDbType.VarChar, Size = 8 }
            };

            // SingleOrDefault yields null for zero rows and throws InvalidOperationException if
            // the query ever returns more than one row.
            var headModel = _helper.ExecuteQueryAsList<StatementModel>(sql, CommandType.Text, parameters).SingleOrDefault();
            if (headModel == null)
            {
                return null;
            }

            return headModel;
        }

        /// <summary>
        /// 获取结账单子表信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public IList<StatementDetailModel> GetDetails(string sheetNo)
        {
            // A null or whitespace sheet number yields null, not an empty list, so callers must
            // allow for a null detail collection.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;


            // Lists the selected lines of a settlement sheet. Detail rows join their flow rows on
            // voucher_no, and lines without a matching flow row are dropped. Only rows whose
            // chr_selected is 1 are kept. The EXISTS clause returns nothing unless the sheet's
            // master row belongs to the current supplier, which gives the same scoping as
            // GetSheetInfo. branch_name is looked up with only the first three characters of the
            // flow's branch_no. Rows come back ordered by voucher_no.
            var sql = @"SELECT 
                                t_fm_recpay_detail.sheet_no,  
                                t_fm_recpay_detail.voucher_no, 
                                (t_fm_recpay_detail.sheet_amt_native) AS should_amt,   
                                t_fm_recpay_flow.already_amt, 
                                t_fm_recpay_detail.other_amt,
                                oper_date=t_fm_recpay_flow.oper_date,
                                pay_date=t_fm_recpay_flow.acc_date,
                                other1 = t_fm_recpay_detail.memo2,
                                branch_no=t_fm_recpay_flow.branch_no,
                                branch_name=(select branch_name from t_bd_branch_info where branch_no = Left(t_fm_recpay_flow.branch_no,3) )
                                FROM t_fm_recpay_detail,   
                                t_fm_recpay_flow
                                WHERE ( t_fm_recpay_detail.voucher_no = t_fm_recpay_flow.voucher_no ) and 
                                ( t_fm_recpay_detail.sheet_no = @sheet_no ) and
                                ( t_fm_recpay_detail.chr_selected = '1' )  
                                and exists (select 1 from t_fm_recpay_master m where m.sheet_no = @sheet_no and m.supcust_no = @supcustNo)
                                order by t_fm_recpay_detail.voucher_no ASC ";
            // @sheet_no is used twice in the query text, once for the detail rows and once inside
            // EXISTS, and this single parameter serves both.
            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 },
              new SqlParameter("@supcustNo", EVMETORContext.Current.CurrentUser.SupplierId) { SqlDbType= SqlDbType.VarChar, Size = 8 }
            };

            var details = _helper.ExecuteQueryAsList<StatementDetailModel>(sql, CommandType.Text, parameters);


            return details;
        }

        /// <summary>
        /// 获取结账单及明细信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public StatementModel GetSheetAndDetails(string sheetNo)
        {
            // Rejects a blank sheet number before any query runs, as each reader in this class
            // does.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;
            // The head is read first because it carries the supplier check: when GetSheetInfo
            // returns null, no detail query is run.
            var model = GetSheetInfo(sheetNo);
            if (model == null)
            {
                return null;
            }
            // By this point the sheet is known to belong to the current supplier, so the EXISTS
            // check inside GetDetails will pass for it.
            model.Details = GetDetails(sheetNo);
            return model;
        }

        /// <summary>
        /// Records the supplier's reply on a settlement sheet: a status code plus a comment written
        /// to approve_acc and approve_acc_desc. The posted model only supplies the sheet number and
        /// the new values; the sheet is read again from the database through GetSheetInfo to
        /// confirm it exists for this supplier and has not been answered yet. Every failure,
        /// whether validation, a false result or an exception, is returned as a WebResponseModel
        /// with Success false instead of being thrown.
        /// </summary>
        public WebResponseModel SaveComments(WebRequestModel request)
        {
            // Binds the posted form into a StatementModel. A null model and a blank sheet number
            // get the same message back.
            var model = request.GetFormModel<StatementModel>();
            if (model == null)
                return new WebResponseModel { Success = false, Message = "单据编号不正确!" };
            if (string.IsNullOrEmpty(model.sheet_no))
                return new WebResponseModel { Success = false, Message = "单据编号不正确!" };
            // Reloaded from the database, not taken from the posted form: this is where the
            // supplier scoping of GetSheetInfo applies to the update, and it gives the stored
            // status rather than whatever the client sent.
            var originModel = GetSheetInfo(model.sheet_no);
            if (originModel == null)
                return new WebResponseModel { Success = false, Message = string.Format("找不到编号:{0}的结账单", model.sheet_no) };
            // Only status code 1 may be answered. The head query turns a NULL approve_acc into 0,
            // so a sheet with no status yet is refused here too. Once a reply has stored any other
            // code, a second call is refused with the already-annotated message.
            if (!originModel.confirm_flag.Equals("1", StringComparison.CurrentCultureIgnoreCase))
                return new WebResponseModel { Success = false, Message = "单据已批注，不能重复操作!" };

            // ExecuteNonQuery takes a list of commands; this call holds exactly one.
            var command = new List<SqlCommandModel>();

            var confirmMan = EVMETORContext.Current.CurrentUser.OperId;
            // The WHERE clause matches on sheet_no alone, using the value reloaded from the
            // database; the check against the supplier has already been made through GetSheetInfo
            // above. confirm_flag and comments come from the posted model and are bound as VarChar
            // with sizes 1 and 255.
            command.Add(new SqlCommandModel("UPDATE dbo.t_fm_recpay_master SET approve_acc = @confirm_flag, approve_acc_desc = @comments WHERE sheet_no = @sheet_no ",
                new SqlParameter[]{
                    new SqlParameter("@sheet_no", originModel.sheet_no){SqlDbType= SqlDbType.VarChar, Size = 20},
                    new SqlParameter("@confirm_flag", model.confirm_flag){SqlDbType = SqlDbType.VarChar, Size = 1},
                    new SqlParameter("@comments", model.comments){SqlDbType = SqlDbType.VarChar, Size = 255}
                }));

            try
            {
                // The helper reports success as a bool, and false is turned into a failure message
                // rather than an exception.
                var result = this._helper.ExecuteNonQuery(command);
                if (result)
                    return new WebResponseModel { Success = true, Message = "操作成功!" };
                else
                    return new WebResponseModel { Success = false, Message = "操作失败!" };
            }
            catch (Exception ex)
            {
                // The exception's own message is appended to the failure text shown to the caller.
                return new WebResponseModel { Success = false, Message = "操作失败，" + ex.Message };
            }


        }

        /// <summary>
        /// 获取计费单及明细信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public ChargeMasterModel GetFGSheetAndDetails(string sheetNo)
        {
            // Reads an FG charge sheet and its lines by sheet number alone; unlike the settlement
            // methods above, there is no supplier filter here.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            #region sql分毛表
            // inout_flag 1 and -1 map to two direction labels; any other value, NULL included,
            // leaves inout_flags NULL because the CASE has no ELSE. A branch_no of ALL gets the
            // fixed label, as in the settlement queries.
            var sql = @"select supcust_no,
                        (select sup_name from t_bd_supcust_info where supcust_no = t_fm_charge_master.supcust_no) supcust_name,
                        sheet_no,branch_no,
                        (case when branch_no = 'ALL' then '所有机构' else
                            (select branch_name from t_bd_branch_info where t_fm_charge_master.branch_no =t_bd_branch_info.branch_no) end ) as  branch_name,
                        oper_date,(case inout_flag when '1' then '应收款' when '-1' then '应付款' end) inout_flags,
                        pay_date,memo
                        from t_fm_charge_master
                        where trans_no = 'FG'
                        and sheet_no = @sheet_no ";
            #endregion

            // The same array serves both the head query and the detail query below, since both
            // filter only on @sheet_no.
            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 }
            };

            // SingleOrDefault gives null when no FG sheet has this number and throws if more than
            // one row matches.
            var model = _helper.ExecuteQueryAsList<ChargeMasterModel>(sql, CommandType.Text, parameters).SingleOrDefault();
            // Detail lines take their charge_name from payment entries whose pay_flag is 4. The
            // derived table t is joined with an inner join, so a line whose charge_no has no such
            // entry is left out of the result.
            var detailSql = @" SELECT t_fm_charge_detail.flow_id,   
         t_fm_charge_detail.sheet_no,   
         t_fm_charge_detail.charge_no,   
         t.charge_name as charge_name,   
         t_fm_charge_detail.sub_amt,   
         t_fm_charge_detail.remark   
    FROM t_fm_charge_detail,   
         (select pay_way charge_no,pay_name charge_name from t_bd_payment_info where t_bd_payment_info.pay_flag='4') t  
   WHERE ( t_fm_charge_detail.charge_no = t.charge_no ) And
			( t_fm_charge_detail.sheet_no = @sheet_no ) ";

            var details = _helper.ExecuteQueryAsList<ChargeDetailModel>(detailSql, CommandType.Text, parameters);
            model.Details = details;
            return model;
        }

        /// <summary>
        /// 获取计费单及明细信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public ChargeMasterModel GetPBSheetAndDetails(string sheetNo)
        {
            // Same flow as GetFGSheetAndDetails, reading the sheet with trans_no PB from the same
            // charge tables.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            #region sql分毛表
            // Apart from the PB trans_no this is the FG head query: the same direction labels, the
            // same ALL branch label and the same NULL result for any other inout_flag.
            var sql = @"select supcust_no,
                        (select sup_name from t_bd_supcust_info where supcust_no = t_fm_charge_master.supcust_no) supcust_name,
                        sheet_no,branch_no,
                        (case when branch_no = 'ALL' then '所有机构' else
                            (select branch_name from t_bd_branch_info where t_fm_charge_master.branch_no =t_bd_branch_info.branch_no) end ) as  branch_name,
                        oper_date,(case inout_flag when '1' then '应收款' when '-1' then '应付款' end) inout_flags,
                        pay_date,memo
                        from t_fm_charge_master
                        where trans_no = 'PB'
                        and sheet_no = @sheet_no ";
            #endregion

            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 }
            };
            // The parameter array is built once above and shared with the detail query.
            var model = _helper.ExecuteQueryAsList<ChargeMasterModel>(sql, CommandType.Text, parameters).SingleOrDefault();
            // The detail query is the same as for FG: it does not filter on trans_no, so the lines
            // come from t_fm_charge_detail by sheet number alone.
            var detailSql = @" SELECT t_fm_charge_detail.flow_id,   
         t_fm_charge_detail.sheet_no,   
         t_fm_charge_detail.charge_no,   
         t.charge_name as charge_name,   
         t_fm_charge_detail.sub_amt,   
         t_fm_charge_detail.remark   
    FROM t_fm_charge_detail,   
         (select pay_way charge_no,pay_name charge_name from t_bd_payment_info where t_bd_payment_info.pay_flag='4') t  
   WHERE ( t_fm_charge_detail.charge_no = t.charge_no ) And
			( t_fm_charge_detail.sheet_no = @sheet_no ) ";
            var details = _helper.ExecuteQueryAsList<ChargeDetailModel>(detailSql, CommandType.Text, parameters);
            model.Details = details;
            return model;
        }

        /// <summary>
        /// 获取计费单及明细信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public KBMasterModel GetKBSheetAndDetails(string sheetNo)
        {
            // Reads a KB sheet from the stock sheet tables, t_im_sheet_master and
            // t_im_sheet_detail, by sheet number alone.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            #region kb
            // kb_type 0, 1 and 2 map to three type labels; any other value gives a NULL kb_types
            // because the CASE has no ELSE.
            var sql = @"select supcust_no,
                        (select sup_name from t_bd_supcust_info where supcust_no = t_im_sheet_master.supcust_no) supcust_name,
                        sheet_no,
                        branch_no,
                        (case when branch_no = 'ALL' then '所有机构' else
                            (select branch_name from t_bd_branch_info where t_im_sheet_master.branch_no =t_bd_branch_info.branch_no) end ) as  branch_name,
                        oper_date,
                        other2,
                        pay_date,
                        other1,
                        (case kb_type when '0' then '库存扣补' when '1' then '销量扣补' when '2' then '批次库存扣补' end) kb_types
                        from t_im_sheet_master
                        where trans_no = 'KB' 
                        and sheet_no = @sheet_no ";
            #endregion
            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 }
            };
            var model = _helper.ExecuteQueryAsList<KBMasterModel>(sql, CommandType.Text, parameters).SingleOrDefault();

            // Each line's item_subno and item_name come from separate lookups in t_bd_item_info.
            // sub_amt is derived here rather than read: valid_price 2.5 with real_qty 4 gives 10.
            // Lines are ordered by item_no.
            var detailSql = @"select item_no,
                                (select item_subno from t_bd_item_info where item_no = t_im_sheet_detail.item_no) item_subno,
                                (select item_name from t_bd_item_info where item_no = t_im_sheet_detail.item_no) item_name,
                                num1,num2,valid_price,valid_price*real_qty as sub_amt,other1
                                from t_im_sheet_detail
                                where sheet_no = @sheet_no
                                order by item_no ASC ";

            var details = _helper.ExecuteQueryAsList<SheetDetailModel>(detailSql, CommandType.Text, parameters);
            model.Details = details;

            return model;
        }

        /// <summary>
        /// 获取采购/退货申请单及明细信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public PIROMasterModel GetPIMasterAndDetails(string sheetNo)
        {
            // Reads a PI purchase sheet and its lines by sheet number alone. Both queries are only
            // assigned for the three system types checked below.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            #region sql分毛表
            var sql = "";
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Operator ids for order_man, oper_id and confirm_man are resolved to names
                // through t_sys_operator; a subquery that finds no operator gives NULL. The
                // supplier and branch names are looked up the same way.
                sql = @"  SELECT (select b.sup_name from t_bd_supcust_info b where b.supcust_no = a.supcust_no) as supcust_name,
                               a.sheet_no, 
                               (select b.branch_name from t_bd_branch_info b where b.branch_no = a.branch_no) as branch_name,
                               a.oper_date, 
                               a.order_man,  
                               (select b.oper_name from t_sys_operator b where b.oper_id = a.order_man) as order_man, 
                               a.voucher_no, 
                               a.oper_id,  
                               (select b.oper_name from t_sys_operator b where b.oper_id = a.oper_id) as oper_id,  
                                (select b.oper_name from t_sys_operator b where b.oper_id = a.confirm_man) as confirm_man,
                                a.memo as other1
                            FROM t_pm_sheet_master  a
                           WHERE (a.trans_no = 'PI' 
                             AND a.sheet_no = @sheet_no) ";
            }
            #endregion
            // Shared by the head query and the detail query.
            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 }
            };
            var model = _helper.ExecuteQueryAsList<PIROMasterModel>(sql, CommandType.Text, parameters).SingleOrDefault();
            var detailSql = "";
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Derived columns, worked through: with tax 0.13 and valid_price 11.3,
                // valid_price_nottax is 11.3 / 1.13 = 10, and the CASE returns 0 only when 1 + tax
                // is 0, which avoids a division by zero. sale_amount with real_qty 10, send_qty 2
                // and sale_price 5 is 12 * 5 = 60. profit_rate with sale_price 5 and valid_price 4
                // is (5 - 4) / 5 = 0.2, and 0 when sale_price is 0. The left join keeps lines
                // whose item is missing from t_bd_item_info, with NULL item columns.
                detailSql = "SELECT t_pm_sheet_detail.flow_id,  "+
                        "t_pm_sheet_detail.sheet_no,    " +
                        "t_pm_sheet_detail.item_no,     " +
                        "t_pm_sheet_detail.orgi_price,     " +
                        "t_pm_sheet_detail.valid_price,"+
                       "valid_price_nottax =  (case 1+t_pm_sheet_detail.tax when 0 then 0 else t_pm_sheet_detail.valid_price/(1+t_pm_sheet_detail.tax) end),     " +
                        "t_pm_sheet_detail.order_qty,     " +
                        "t_pm_sheet_detail.real_qty,     " +
                        "t_pm_sheet_detail.tax,     " +
                        "t_pm_sheet_detail.large_qty, 	" +
                "t_pm_sheet_detail.sale_price as num3,"+
                        "sale_amount = (t_pm_sheet_detail.real_qty + t_pm_sheet_detail.send_qty) * t_pm_sheet_detail.sale_price,"+
                        "profit_rate = (case when  t_pm_sheet_detail.sale_price = 0 then 0 else (t_pm_sheet_detail.sale_price - valid_price ) /t_pm_sheet_detail.sale_price end),"+
			"t_pm_sheet_detail.send_qty as num2,"+
			"t_pm_sheet_detail.come_num,"+
                        "t_pm_sheet_detail.memo as other3,  " +
                        "t_bd_item_info.item_name, " +
                        "t_bd_item_info.item_subno,  " +
                        "t_bd_item_info.unit_no as unit_no,     " +
                        "t_bd_item_info.item_size,   " +
                        "t_bd_item_info.item_subname as item_subname,   " +
                        "t_bd_item_info.purchase_tax," +
                       "t_bd_item_info.purchase_spec," +
		 "t_bd_item_info.product_area," +
			"t_bd_item_info.item_clsno," +
                        "item_clsname = (select item_clsname from t_bd_item_cls where t_bd_item_cls.item_clsno = t_bd_item_info.item_clsno)," +
			"t_pm_sheet_detail.sub_amt," +
                        "sub_amt_nottax = (case 1+t_pm_sheet_detail.tax when 0 then 0 else t_pm_sheet_detail.sub_amt/(1+t_pm_sheet_detail.tax) end)," +
                       "place_name = (select place_name from t_bd_storeplace_info where t_bd_storeplace_info.place_no = t_bd_item_info.storeplace_no)" +
                  "FROM t_pm_sheet_detail left join   " +
                        "t_bd_item_info  " +
                  "on ( t_pm_sheet_detail.item_no = t_bd_item_info.item_no ) WHERE  " +
                        "(t_pm_sheet_detail.sheet_no = @sheet_no)";

            }

            // The list of detail lines replaces model.Details; the head row itself is not read
            // again.
            var details = _helper.ExecuteQueryAsList<PIRODetailModel>(detailSql, CommandType.Text, parameters);
            model.Details = details;

            return model;
        }

        /// <summary>
        /// 获取批发退货及明细信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public PIROMasterModel GetROMasterAndDetails(string sheetNo)
        {
            // Same structure as GetPIMasterAndDetails for RO return sheets, reading the same t_pm
            // tables with trans_no RO.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            #region sql分毛表
            var sql = "";
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Mirrors the PI head query except that order_man is returned only as the operator
                // name, not also as the raw id.
                sql = @"SELECT (select b.sup_name from t_bd_supcust_info b where b.supcust_no = a.supcust_no) as supcust_name,
                         a.sheet_no,     
                         (select b.branch_name from t_bd_branch_info b where b.branch_no = a.branch_no) as branch_name,
                         a.oper_date,   
                         (select b.oper_name from t_sys_operator b where b.oper_id = a.order_man) as order_man,
                         a.voucher_no,          
                         (select b.oper_name from t_sys_operator b where b.oper_id = a.oper_id) as oper_id,
                         (select b.oper_name from t_sys_operator b where b.oper_id = a.confirm_man) as confirm_man,
                         a.memo as other1      --备注
                    FROM t_pm_sheet_master  a
                   WHERE ( a.trans_no = 'RO' AND  
                         a.sheet_no = @sheet_no) ";
            }
            #endregion
            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 }
            };
            var model = _helper.ExecuteQueryAsList<PIROMasterModel>(sql, CommandType.Text, parameters).SingleOrDefault();
            var detailSql = "";
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Uses the same valid_price_nottax, sale_amount and sub_amt_nottax formulas as the
                // PI detail query, including the guard when 1 + tax is 0; this query has no
                // profit_rate column.
                detailSql = "SELECT t_pm_sheet_detail.flow_id,   "+
			"t_pm_sheet_detail.sheet_no,   " +
         "t_pm_sheet_detail.item_no,   " +
         "t_pm_sheet_detail.orgi_price,   " +
                        "t_pm_sheet_detail.valid_price,  " +
                        "valid_price_nottax =  (case 1+t_pm_sheet_detail.tax when 0 then 0 else t_pm_sheet_detail.valid_price/(1+t_pm_sheet_detail.tax) end)," +
                         "t_pm_sheet_detail.order_qty,   " +
                         "t_pm_sheet_detail.real_qty,   " +
                         "t_pm_sheet_detail.tax,   " +
                         "t_pm_sheet_detail.large_qty, 	" +
			"t_pm_sheet_detail.sale_price as num3," +
                        "sale_amount = (t_pm_sheet_detail.real_qty + t_pm_sheet_detail.send_qty) * t_pm_sheet_detail.sale_price," +
			"t_pm_sheet_detail.send_qty as num2," +
			"t_pm_sheet_detail.come_num," +
                        "t_pm_sheet_detail.memo as other3,  " +
                       "t_bd_item_info.item_name, " +
                       "t_bd_item_info.item_subno,  " +
                       "t_bd_item_info.unit_no as unit_no,     " +
                       "t_bd_item_info.item_size,   " +
                       "t_bd_item_info.item_subname as item_subname,   " +
                       "t_bd_item_info.purchase_tax," +
                        "t_bd_item_info.purchase_spec," +
                        "t_bd_item_info.product_area," +
			"t_bd_item_info.item_clsno," +
                       "item_clsname = (select item_clsname from t_bd_item_cls where t_bd_item_cls.item_clsno = t_bd_item_info.item_clsno)," +
			"t_pm_sheet_detail.sub_amt," +
                        "sub_amt_nottax = (case 1+t_pm_sheet_detail.tax when 0 then 0 else t_pm_sheet_detail.sub_amt/(1+t_pm_sheet_detail.tax) end)," +
			 "place_name = (select place_name from t_bd_storeplace_info where t_bd_storeplace_info.place_no = t_bd_item_info.storeplace_no)" +
                    "FROM t_pm_sheet_detail left join   " +
                         "t_bd_item_info  " +
                   "on ( t_pm_sheet_detail.item_no = t_bd_item_info.item_no ) WHERE  " +
                         "(t_pm_sheet_detail.sheet_no = @sheet_no)";
            }

            var details = _helper.ExecuteQueryAsList<PIRODetailModel>(detailSql, CommandType.Text, parameters);
            model.Details = details;

            return model;
        }

        /// <summary>
        /// 获取扣补类对账单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public AllMasterModel GetCPMasterAndDetails(string sheetNo)
        {
            // Reads a settlement sheet in full for printing, by sheet number only, with a head
            // from t_fm_recpay_master and lines joined to their flow rows.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            #region sql主表
            // check_out_flag codes 0 through 7 map to settlement-method labels and anything else
            // gives NULL. Address, tax number and bank details are each fetched by a separate
            // subquery on t_bd_supcust_info keyed by sup_no. A branch_no of ALL gets the fixed
            // label.
            string sql = @"SELECT (select b.sup_name 
                                  from t_bd_supcust_info b
                                 where b.supcust_no = a.sup_no
                               ) as sup_name,      
                               a.sheet_no,     
                               case 
                               when a.branch_no = 'ALL' then '所有机构'
                               else (select b.branch_name
                                 from t_bd_branch_info b
                                   where b.branch_no = a.branch_no)
                               end as branch_name,
                               (select b.oper_name
                               from t_sys_operator b
                                 where b.oper_id = a.oper_id
                               ) as oper_name,    
                               a.oper_date,     
                                     a.start_date,        
                                     a.end_date,     
                                     (select b.oper_name 
                                        from t_sys_operator b 
                                       where b.oper_id = a.confirm_man
                                     ) as confirm_man,     
                                     a.work_date,      
                                     case 
                                when a.check_out_flag = '0' then '临时指定'
                                when a.check_out_flag = '1' then '指定帐期'
                                when a.check_out_flag = '2' then '指定日期'
                                when a.check_out_flag = '3' then '货到付款'
                                when a.check_out_flag = '4' then 'N天一结'
                                when a.check_out_flag = '5' then '半月一结'
                                when a.check_out_flag = '6' then 'N日月结'
                                when a.check_out_flag = '7' then '月结N日'
                               end as check_out_flag,   
                               a.check_out_day,         
                               (select b.sup_addr 
                                  from t_bd_supcust_info b
                                 where b.supcust_no = a.sup_no
                               ) as sup_addr,     
                               (select b.sup_tax_no 
                                  from t_bd_supcust_info b
                                 where b.supcust_no = a.sup_no
                               ) as sup_tax_no,     
                               (select b.sup_acct_back 
                                  from t_bd_supcust_info b
                                 where b.supcust_no = a.sup_no
                               ) as sup_acct_back,    
                               (select b.sup_acct_no 
                                  from t_bd_supcust_info b
                                 where b.supcust_no = a.sup_no
                               ) as sup_acct_no,     
                               a.num1 + a.ro_amt as num1,  
                               a.ro_amt,       
                               a.num1,       
                               a.tax_amt,       
                               a.dct_amount,     
                               a.sum_amount,      
                               a.other1      
                                FROM t_fm_recpay_master a
                               WHERE a.sheet_no = @sheet_no";
            #endregion

            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 }
            };
            // SingleOrDefault gives null for an unknown sheet number and throws if more than one
            // head row matches.
            var model = _helper.ExecuteQueryAsList<AllMasterModel>(sql, CommandType.Text, parameters).SingleOrDefault();

            #region sql明细表
            // not_pait is what is still open: should_amt 100, already_amt 30 and already_amt2 20
            // give round(50, 4) = 50. The join is a left join, so a line with no flow row still
            // appears, but with NULL amounts and a NULL not_pait. branch_no shows the branch
            // number and name joined with a slash, and is NULL when no branch matches.
            var detailSql = @"SELECT 
                               (select c.branch_no +'/' + c.branch_name
                                  from t_bd_branch_info c 
                                 where c.branch_no = b.branch_no
                               ) as branch_no,      
                               a.voucher_no,       
                               b.should_amt,       
                               b.already_amt,       
                               round(b.should_amt -  b.already_amt  -  b.already_amt2 ,4) as not_pait,
                                     a.other3
                                FROM t_fm_recpay_detail a left join t_fm_recpay_flow b on (a.voucher_no = b.voucher_no)
                               WHERE a.sheet_no = @sheet_no";
            #endregion
            var details = _helper.ExecuteQueryAsList<AllDetailModel>(detailSql, CommandType.Text, parameters);
            model.Details = details;
            return model;
        }

        /// <summary>
        /// 获取代销类对账单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public AllMasterModel GetDXMasterAndDetails(string sheetNo)
        {
            // Reads a DX sheet from the _v6 master and detail tables by sheet number alone.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            #region sql主表
            // company_name repeats the supplier name lookup used for sup_name. pay_way is replaced
            // by the matching payment entry's name. The check_out_flag labels follow the same 0
            // through 7 mapping as in GetCPMasterAndDetails.
            var sql = @"SELECT (select b.sup_name 
                                   from t_bd_supcust_info b 
                                     where b.supcust_no = a.sup_no
                                   ) as sup_name,     
                                   a.sheet_no,      
                                   case 
                                   when a.branch_no = 'ALL' then '所有机构'
                                   else (select b.branch_name 
                                     from t_bd_branch_info b 
                                       where b.branch_no = a.branch_no
                                      ) end as branch_name,     
                                   (select b.oper_name 
                                      from t_sys_operator b 
                                     where b.oper_id = a.oper_id
                                   ) as oper_name,     
                                         a.start_date,     
                                         a.end_date,      
                                         a.oper_date,     
                                   (select b.oper_name 
                                   from t_sys_operator b 
                                     where b.oper_id = a.confirm_man
                                   )as confirm_man,    
                                   a.work_date,      
                                   (select b.sup_name 
                                   from t_bd_supcust_info b 
                                     where b.supcust_no = a.sup_no
                                   ) as company_name,     
                                   (select b.sup_addr 
                                   from t_bd_supcust_info b 
                                     where b.supcust_no = a.sup_no
                                   ) as sup_addr,      
                                   (select b.sup_acct_back 
                                   from t_bd_supcust_info b 
                                     where b.supcust_no = a.sup_no
                                   ) as sup_acct_back,    
                                   (select b.sup_acct_no 
                                   from t_bd_supcust_info b 
                                     where b.supcust_no = a.sup_no
                                   ) as sup_acct_no,     
                                   (select b.pay_name
                                   from t_bd_payment_info b 
                                     where b.pay_way = a.pay_way
                                   ) as pay_way,      
                                   (select b.sup_tax_no 
                                   from t_bd_supcust_info b 
                                     where b.supcust_no = a.sup_no
                                   ) as sup_tax_no,     
                                   case 
                                   when a.check_out_flag = '0' then '临时指定'
                                   when a.check_out_flag = '1' then '指定帐期'
                                   when a.check_out_flag = '2' then '指定日期'
                                   when a.check_out_flag = '3' then '货到付款'
                                   when a.check_out_flag = '4' then 'N天一结'
                                   when a.check_out_flag = '5' then '半月一结'
                                   when a.check_out_flag = '6' then 'N日月结'
                                   when a.check_out_flag = '7' then '月结N日'
                                   end as check_out_flag,   
                                   a.check_out_day,     
                                   a.sum_amount,      
                                   a.dct_amount,      
                                   a.withtax_amt,     
                                   a.notax_amt,      
                                   a.tax_amt,       
                                   a.get_amt_sub1,     
                                   a.num1,       
                                   a.get_amt,       
                                   a.get_amt_sub3,     
                                   a.get_amt_sub2,    
                                   a.sub_amt,      
                                   a.other1       
                            FROM t_fm_recpay_dx_master_v6  a
                           WHERE a.sheet_no = @sheet_no";
            #endregion

            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 }
            };

            var model = _helper.ExecuteQueryAsList<AllMasterModel>(sql, CommandType.Text, parameters).SingleOrDefault();

            #region sql明细表
            // Derived columns: cur_yj = dx_qty - al_qty, so 50 and 20 give 30. ac_amount = cur_qty
            // * in_price. tax_amt takes the tax share out of that tax-inclusive amount: an amount
            // of 113 at tax 0.13 gives 113 * 0.13 / 1.13 = 13. oper_date is returned under the
            // name oper_date_v6.
            var detailSql = @" SELECT a.branch_no,     
                                        b.item_no,      
                                        b.item_name,    
                                        a.num2,     
                                        a.dx_qty,     
                                        a.al_qty,     
                                        a.dx_qty - a.al_qty as cur_yj, 
                                        a.cur_qty,      
                                        a.in_price,     
                                        a.cur_qty * a.in_price as ac_amount,
                                        a.tax,       
                                        ( cur_qty  *  in_price ) *  tax  / (1+tax) as tax_amt,
                                        (a.oper_date) as oper_date_v6,    
                                        a.trans_no,     
                                        a.voucher_no,     
                                        a.out_qty,     
                                        a.out_price,    
                                        a.out_amt,      
                                        a.batch_no  
                                    FROM t_fm_recpay_dx_detail_v6 a 
                                    left join t_bd_item_info b on (a.item_no = b.item_no)
                                    WHERE a.sheet_no = @sheet_no";
            #endregion

            var details = _helper.ExecuteQueryAsList<AllDetailModel>(detailSql, CommandType.Text, parameters);
            model.Details = details;

            return model;
        }

        /// <summary>
        /// 获取扣率类对账单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public AllMasterModel GetKLMasterAndDetails(string sheetNo)
        {
            // Reads a KL sheet from t_fm_recpay_kldx_master and t_fm_recpay_kldx_detail by sheet
            // number alone.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            #region sql主表
            // fixed_amt = fixed_rent * num2, so a rent of 500 with num2 of 3 gives 1500.
            // rebate_amt_all adds the month, season, half-year and year rebates; plain addition in
            // SQL gives NULL when any one of the four is NULL. supname repeats the sup_name
            // lookup.
            var sql = @"SELECT (select b.sup_name
                                    from t_bd_supcust_info b
                                    where b.supcust_no = a.sup_no
                                ) as sup_name,      
                                a.sheet_no,      
                                case 
                                when a.branch_no = 'ALL' then '所有机构'
                                else (select b.branch_name
                                        from t_bd_branch_info b
                                        where b.branch_no = a.branch_no)
                                end as branch_name,     
                                a.start_date,     
                                a.end_date,      
                                (select b.oper_name 
                                from t_sys_operator b
                                where b.oper_id = a.oper_id
                                ) as oper_name,
                                a.oper_date, 
                                (select b.sup_name
                                from t_bd_supcust_info b
                                where b.supcust_no = a.sup_no
                                ) as supname,      
                                (select b.sup_addr
                                    from t_bd_supcust_info b
                                    where b.supcust_no = a.sup_no
                                ) as sup_addr,   
                                (select b.sup_tax_no
                                    from t_bd_supcust_info b
                                    where b.supcust_no = a.sup_no
                                ) as sup_tax_no,     
                                (select b.sup_acct_back
                                    from t_bd_supcust_info b
                                    where b.supcust_no = a.sup_no
                                ) as sup_acct_back,   
                                (select b.sup_acct_no
                                    from t_bd_supcust_info b
                                    where b.supcust_no = a.sup_no
                                ) as sup_acct_no,     
                            case 
                            when a.check_out_flag = '0' then '临时指定'
                            when a.check_out_flag = '1' then '指定帐期'
                            when a.check_out_flag = '2' then '指定日期'
                            when a.check_out_flag = '3' then '货到付款'
                            when a.check_out_flag = '4' then 'N天一结'
                            when a.check_out_flag = '5' then '半月一结'
                            when a.check_out_flag = '6' then 'N日月结'
                            when a.check_out_flag = '7' then '月结N日'
                            end as check_out_flag,    --结算方式
                            a.check_out_day,    
                            (select b.oper_name 
                                from t_sys_operator b
                                where b.oper_id = a.confirm_man
                                ) as confirm_man,    
                                a.work_date,     
                                a.sum_amount,      
                                a.fixed_rent,      
                                a.dct_amount,   
                                a.num2,       
                                a.fixed_rent * a.num2 as fixed_amt,
                                a.num1,       
                                a.withtax_amt,     
                                a.notax_amt,      
                                a.tax_amt,       
                                a.get_amt_sub3,     
                                a.get_amt_sub2,    
                                a.month_rebate_amt + a.season_rebate_amt + a.halfyear_rebate_amt + a.year_rebate_amt as rebate_amt_all,
                                a.sub_amt,       
                                a.other1,      
                                a.other2      
                        FROM t_fm_recpay_kldx_master  a
                        WHERE a.sheet_no = @sheet_no";
            #endregion
            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 }
            };

            var model = _helper.ExecuteQueryAsList<AllMasterModel>(sql, CommandType.Text, parameters).SingleOrDefault();

            #region sql明细表
            // tax_amt is the tax share of a tax-inclusive sale_amount: 226 at tax 0.13 gives 226 *
            // 0.13 / 1.13 = 26. The left join keeps lines whose item is missing from
            // t_bd_item_info, with a NULL item_subno and item_name.
            var detailSql = @"SELECT a.item_no,     
                                        b.item_subno,   
                                        b.item_name,   
                                        a.branch_no,   
                                        a.oper_date,   
                                        a.sale_qty,   
                                        a.sale_amount,    
                                        a.tax,      
                                        (a.sale_amount  * a.tax)/ (1+ a.tax) as tax_amt,
                                        a.sup_kldx_rate   
                                    FROM t_fm_recpay_kldx_detail a left join t_bd_item_info b on (a.item_no = b.item_no)
                           WHERE a.sheet_no = @sheet_no";
            #endregion
            var details = _helper.ExecuteQueryAsList<AllDetailModel>(detailSql, CommandType.Text, parameters);
            model.Details = details;

            return model;
        }

        /// <summary>
        /// 获取联营类对账单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public AllMasterModel GetLYMasterAndDetails(string sheetNo)
        {
            // Reads an LY sheet from t_fm_recpay_ly_master and t_fm_recpay_ly_detail by sheet
            // number alone.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            #region sql主表
            // Same derived fields as the KL head query: fixed_amt is fixed_rent times num2, and
            // rebate_amt_all is the sum of the four rebate columns, NULL if any of them is NULL.
            var sql = @"SELECT (select b.sup_name 
                                    from t_bd_supcust_info b 
                                    where b.supcust_no = a.sup_no
                                   ) as sup_name,
                                 a.sheet_no,          
                                 case 
                               when a.branch_no = 'ALL' then '所有机构'
                               else (select b.branch_name
                                 from t_bd_branch_info b 
                                   where b.branch_no = a.branch_no)
                              end as branch_name,        
                              a.start_date,          
                              a.end_date,          
                              (select b.oper_name 
                                 from t_sys_operator b
                                where b.oper_id = a.oper_id
                              ) as oper_name,        
                              a.oper_date,          
                              (select b.oper_name 
                                 from t_sys_operator b
                                where b.oper_id = a.confirm_man
                                 ) as confirm_man,        
                                 a.work_date,          
                                 (select b.sup_addr 
                                    from t_bd_supcust_info b 
                                where b.supcust_no = a.sup_no
                                 ) as sup_addr,          
                                 (select b.sup_tax_no
                                    from t_bd_supcust_info b 
                                where b.supcust_no = a.sup_no
                                 ) as sup_tax_no,         
                                 (select b.sup_acct_back
                                    from t_bd_supcust_info b 
                                where b.supcust_no = a.sup_no
                                 ) as sup_acct_back,         
                                 (select b.sup_acct_no
                                    from t_bd_supcust_info b 
                                where b.supcust_no = a.sup_no
                                 ) as sup_acct_no,        
                                 (select b.pay_name
                                from t_bd_payment_info b 
                               where b.pay_way = a.pay_way
                                 ) as pay_way,          
                              case 
                               when a.check_out_flag = '0' then '临时指定'
                               when a.check_out_flag = '1' then '指定帐期'
                               when a.check_out_flag = '2' then '指定日期'
                               when a.check_out_flag = '3' then '货到付款'
                               when a.check_out_flag = '4' then 'N天一结'
                               when a.check_out_flag = '5' then '半月一结'
                               when a.check_out_flag = '6' then 'N日月结'
                               when a.check_out_flag = '7' then '月结N日'
                              end as check_out_flag,        
                                 a.check_out_day,         
                                 a.sum_amount,          
                                 a.fixed_rent,         
                                 a.num2,           
                                 a.fixed_rent * a.num2 as fixed_amt,
                                 a.num1,           
                                 a.withtax_amt,         
                                 a.notax_amt,          
                                 a.tax_amt,           
                                 a.get_amt_sub3,          
                                 a.get_amt_sub2,
                                 a.month_rebate_amt + a.season_rebate_amt + a.halfyear_rebate_amt + a.year_rebate_amt as rebate_amt_all,          
                                 a.sub_amt,           
                                 a.other1,           
                                 a.other2           
                                FROM t_fm_recpay_ly_master a
                               WHERE a.sheet_no = @sheet_no";
            #endregion
            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 }
            };

            var model = _helper.ExecuteQueryAsList<AllMasterModel>(sql, CommandType.Text, parameters).SingleOrDefault();

            #region sql明细表
            // tax_amt uses the same tax-inclusive formula as the KL lines, and sup_ly_rate is
            // returned under the column name rate.
            var detailSql = @"  SELECT a.item_no,    
                                          b.item_subno,   
                                          b.item_name,    
                                          a.branch_no,    
                                          a.oper_date,    
                                          a.sale_qty,  
                                          a.sale_amount,    
                                          a.tax,      
                                          (a.sale_amount  * a.tax)/ (1+ a.tax) as tax_amt,
                                          a.sup_ly_rate as rate    
                                     FROM t_fm_recpay_ly_detail a 
                                     left join t_bd_item_info b on (a.item_no = b.item_no)
                                     WHERE a.sheet_no = @sheet_no";
            #endregion
            var details = _helper.ExecuteQueryAsList<AllDetailModel>(detailSql, CommandType.Text, parameters);
            model.Details = details;

            return model;
        }

        /// <summary>
        /// 获取租流类对账单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public AllMasterModel GetZLMasterAndDetails(string sheetNo)
        {
            // Reads a ZL sheet from t_fm_recpay_zl_master and t_fm_recpay_zl_detail by sheet
            // number alone.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            #region sql主表
            // The head leads with the counter name looked up in t_rm_counter and carries
            // contract_no. rebate_amt_all here adds only the half-year and year rebates, and is
            // NULL when either of them is NULL.
            var sql = @"SELECT (select b.counter_name
                                      from t_rm_counter b
                                     where b.counter_id = a.counter_id
                                   ) as counter_name,     
                                   a.sheet_no,       
                                   case 
                                   when a.branch_no = 'ALL' then '所有机构'
                                   else (select b.branch_name
                                           from t_bd_branch_info b
                                          where b.branch_no = a.branch_no)
                                   end as branch_name, 
                                   a.contract_no,             
                                   (select b.oper_name
                                      from t_sys_operator b 
                                     where b.oper_id = a.oper_id
                                   ) as oper_name,    
                                   a.oper_date,
                                  (select b.oper_name 
                                     from t_sys_operator b
                                    where b.oper_id = a.confirm_man
                                     ) as confirm_man, 
                                   a.work_date,        
                                   a.start_date,       
                                   a.end_date,       
                                   (select b.sup_name
                                    from t_bd_supcust_info b
                                     where b.supcust_no = a.sup_no
                                   ) as sup_name,       
                                   (select b.sup_addr
                                      from t_bd_supcust_info b
                                     where b.supcust_no = a.sup_no
                                   ) as sup_addr,       
                                      (select b.sup_tax_no
                                      from t_bd_supcust_info b
                                     where b.supcust_no = a.sup_no
                                      ) as sup_tax_no,      
                                      (select b.sup_acct_back
                                    from t_bd_supcust_info b
                                     where b.supcust_no = a.sup_no
                                      ) as sup_acct_back,     
                                   (select b.sup_acct_no
                                   from t_bd_supcust_info b
                                     where b.supcust_no = a.sup_no
                                   ) as sup_acct_no,      
                                    a.other2,        
                                   a.sum_amount,      
                                   a.fixed_rent,       
                                   a.halfyear_rebate_amt + a.year_rebate_amt as rebate_amt_all,
                                   a.sum_amount,      
                                   a.other1        
                            FROM t_fm_recpay_zl_master a
                            WHERE a.sheet_no = @sheet_no";
            #endregion
            var parameters = new SqlParameter[]{
              new SqlParameter("@sheet_no", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 30 }
            };

            var model = _helper.ExecuteQueryAsList<AllMasterModel>(sql, CommandType.Text, parameters).SingleOrDefault();

            #region sql明细表
            // Lines carry only sale quantity and amount per item, branch and date, with no tax
            // columns; the left join keeps lines whose item is missing from t_bd_item_info.
            var detailSql = @"  SELECT a.item_no,      
                                          b.item_subno,     
                                          b.item_name,     
                                          a.oper_date,    
                                          a.branch_no,     
                                          a.sale_qty,   
                                          a.sale_amount
                                     FROM t_fm_recpay_zl_detail a 
                                     left join t_bd_item_info b on (a.item_no = b.item_no)
                                     WHERE a.sheet_no = @sheet_no";
            #endregion
            var details = _helper.ExecuteQueryAsList<AllDetailModel>(detailSql, CommandType.Text, parameters);
            model.Details = details;

            return model;
        }
    }
}
