/*
 * Serves settlement (RP) sheets to the signed-in trading partner, scoping every query to master
 * rows whose supcust_no equals the current user's OperId. FindData pages the sheet list, and
 * GetIndexTopData feeds a short pending list. GetSheetInfo loads one sheet's header with a derived
 * payment status, and GetDetails loads its voucher lines; GetSheetAndDetails runs the header query
 * first and the detail query only if the header exists. SaveComments reuses GetSheetInfo to check
 * the sheet's flags, then inserts one annotation row that records the partner's confirm flag and
 * comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Wholesale.Business;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using AlvaTo.Utils;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo.Models;
using EVMETOR.Core.Data.Flying;

namespace MimeLio.Wholesale.Business
{
    public class SettlementService : ServiceBase, ISettlementService
    {
        IDbContext _context;
        /// <summary>
        /// Every SQL statement in this service is executed through this helper.
        /// </summary>
        IDatabaseHelper _helper;
        public SettlementService(IDbContext context, IDatabaseHelper helper)
        {
            this._context = context;
            this._helper = helper;
        }
        /// <summary>
        /// 主界面查询结算单信息
        /// </summary>
        /// <param name="request">列表查询条件</param>
        /// <returns>流水实体</returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            // 获取列表查询条件
            var condictions = request.Rules;
            string sheetNo = condictions.GetQueryCondiction<string>("sheetNo");//单据编号
            string begindate = condictions.GetQueryCondiction<string>("beginDate");//开始日期
            string enddate = condictions.GetQueryCondiction<string>("endDate");//结束日期 
            string EnablePagination = condictions.GetQueryCondiction<string>("EnablePagination");//分页
            condictions.GetQueryCondiction<string>("Url");
            condictions.GetFilterQuery();
            // Paging is switched off only when EnablePagination is present and not true. A missing
            // value keeps normal paging.
            bool hasDisablePagination = EnablePagination != null && !EnablePagination.IsTrue();
            // confirm_flag comes from a subquery on the annotation table. When no annotation row
            // exists it is NULL, and the CASE falls through to its last label, as it does for '0'.
            // nums numbers the filtered rows by sheet_no.
            string strShowSql = @" SELECT ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,*,(case confirm_flag when '1' then '待对账' 
                    when   '2' then '已同意' when '3' then '不同意' else  '待商家处理' END) as confirm_flagName,
                    (case approve_flag when '1' then'已审核' else '未审核' end ) as approve_flagName FROM (
                    SELECT fm.sheet_no,fm.supcust_no as sup_no,
                    (select si.sup_name from t_bd_supcust_info si where si.supcust_flag = 'C' and si.supcust_no = fm.supcust_no) as sup_name, --客户名称
                    fm.sheet_amt, fm.oper_id,
                    (select oper_name from t_sys_operator s where s.oper_id = fm.oper_id) as oper_name, 
                    fm.confirm_man,(select oper_name from t_sys_operator s where s.oper_id = fm.confirm_man) as confirm_name,
                    fm.oper_date,fm.work_date,fm.approve_flag,fm.other1,
                    (select isnull(dp.confirm_flag,'0') from t_fm_supcust_dp dp where dp.sheet_no = fm.sheet_no and dp.trans_no = 'RP') as confirm_flag,
                    (select comments from t_fm_supcust_dp dp where dp.sheet_no = fm.sheet_no and dp.trans_no = 'RP') as comments
                    FROM t_fm_recpay_master fm 
                    WHERE  fm.trans_no = 'RP' and fm.sheet_no like @sheetNo and fm.supcust_no = @operId
                        and oper_date >= @beginDate and oper_date<=@endDate ) AS a ";

            int pageindex = request.PageIndex;
            int pagesize = request.PageSize;
            // Forcing page 1 with int.MaxValue rows makes @begin 1 and @end int.MaxValue, so every
            // matching row is returned. Because pageindex is 1, the multiplication cannot
            // overflow.
            if (hasDisablePagination)
            {
                pageindex = 1;
                pagesize = int.MaxValue;
            }
            sheetNo = Utility.LikeQueryDefault(sheetNo);//模糊查询条件
            QueryDate queryDate = new QueryDate(begindate, enddate);
            // @begin and @end are 1-based inclusive row bounds for the page. For page 3 of size 20
            // they are (3-1)*20+1 = 41 and 3*20 = 60.
            SqlParameter[] parameters = new SqlParameter[] { 
                new SqlParameter("@sheetNo",sheetNo){SqlDbType=SqlDbType.VarChar,Size=40},
                new SqlParameter("@operId",EVMETORContext.Current.CurrentUser.OperId){SqlDbType=SqlDbType.VarChar,Size=8},
                new SqlParameter("@beginDate",queryDate.BeginDate){SqlDbType=SqlDbType.DateTime},
                new SqlParameter("@endDate",queryDate.EndDate){SqlDbType=SqlDbType.DateTime}, 
                new SqlParameter("@begin",(pageindex-1)*pagesize+1){SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",(pageindex)*pagesize){SqlDbType=SqlDbType.Int}
            };
            var pars = parameters.ToList();
            strShowSql = strShowSql.StringToPagedDataSql();

            int total;
            // total is filled through the out parameter and goes back with the table so the caller
            // can size its pager.
            DataTable dt = _helper.GetPagedDataTable(strShowSql, CommandType.Text, out total, Utility.CreateParameter(pars.ToArray()));
            return new ReportResponseModel(total, dt);
        }
        public ReportResponseModel GetIndexTopData()
        {
            // Returns at most ten of the partner's sheets that are neither approved nor at confirm
            // flag '1', newest first. ISNULL lets sheets with no annotation row through, because a
            // missing flag counts as 0.
            string strShowSql = @"SELECT top 10
                               fm.sheet_no,   --结算单单号
                               fm.sheet_amt,  --对账金额
                               fm.oper_date,  --制单日期
                               ISNULL(confirm_flag,'0') as confirm_flag,
                               (case dp.confirm_flag when '1' then '待对账' 
                                  when   '2' then '已同意' when '3' then '不同意' else  '待商家处理' END) as confirm_flagName,
                               (case approve_flag when '1' then'已审核' else '未审核' end ) as approve_flagName ,
                            dp.comments--批注
                          FROM t_fm_recpay_master fm 
                          left join t_fm_supcust_dp dp on fm.sheet_no = dp.sheet_no
                        WHERE fm.trans_no = 'RP' AND fm.approve_flag <> '1'
                          AND ISNULL(dp.confirm_flag,0) <> '1' and fm.supcust_no = @operId
                        ORDER BY fm.oper_date desc ";
            SqlParameter[] parameters = new SqlParameter[] { 
                new SqlParameter("@operId",EVMETORContext.Current.CurrentUser.OperId){SqlDbType=SqlDbType.VarChar,Size=8}
            };
            DataTable data = _helper.ExecuteQueryAsDataTable(strShowSql, CommandType.Text, parameters);
            // The count reported is the number of rows returned, at most 10, not the number of
            // matching sheets.
            return new ReportResponseModel(data.Rows.Count, data);
        }
        /// <summary>
        /// 获取结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public StatementModel GetSheetInfo(string sheetNo)
        {
            // A null or blank number returns null without touching the database.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;
            // pay_status adds up should minus already-paid minus other amounts, using flow rows
            // that reference the sheet directly, or otherwise those reached through its detail
            // vouchers; a positive remainder with some amount paid is partial, any other nonzero
            // is unpaid, zero is paid, and no rows means unpaid. For example, 100 owed with 30
            // paid leaves 70, which reads as partial.
            const string strShowSql = @"SELECT *,(case confirm_flag when '1' then '待对账' 
                            when   '2' then '已同意' when '3' then '不同意' else  '待商家处理' END) as confirm_flagName FROM (
                            SELECT RTRIM(LTRIM(fm.sheet_no)) as sheet_no,fm.supcust_no as sup_no,fm.trans_no,
                            (select si.sup_name from t_bd_supcust_info si where si.supcust_flag = 'C' and si.supcust_no = fm.supcust_no) as sup_name, --客户名称
                            fm.sheet_amt as Goods_amt, fm.oper_id,
                            (select oper_name from t_sys_operator s where s.oper_id = fm.oper_id) as oper_name, 
                            fm.confirm_man,(select oper_name from t_sys_operator s where s.oper_id = fm.confirm_man) as confirm_name,
                            fm.oper_date,fm.work_date,fm.approve_flag,fm.other1,
                            isnull(dp.confirm_flag,'0') as confirm_flag,
                            (select comments from t_fm_supcust_dp dp where dp.sheet_no = fm.sheet_no and dp.trans_no = 'RP') as comments,
                            CASE
							     WHEN (select count(1) from t_fm_recpay_flow where paid_sheetno = fm.sheet_no) > 0 
								    THEN isnull((select case
														    when SUM(should_amt -  already_amt - other_amt) > 0 and sum(already_amt) > 0 then '部分付款'
														    when SUM(should_amt -  already_amt - other_amt)<>0 then '未付款'else '已付款' end 
												    from t_fm_recpay_flow where paid_sheetno = fm.sheet_no
												    having count(1) > 0 ),'未付款')
							     ELSE isnull((select case
														    when SUM(should_amt -  fr.already_amt - fr.other_amt) > 0 and sum(fr.already_amt) > 0 then '部分付款'
														    when SUM(should_amt -  fr.already_amt - fr.other_amt)<>0 then '未付款'else '已付款' end 
												    from t_fm_recpay_flow fr,t_fm_recpay_detail fd where fr.voucher_no = fd.voucher_no 
												      and fd.sheet_no = fm.sheet_no
												    having count(1) > 0 ),'未付款')
							    END as pay_status
                            FROM t_fm_recpay_master fm 
                            left outer join t_fm_supcust_dp dp on fm.sheet_no = dp.sheet_no and dp.trans_no = 'RP'
                            WHERE  fm.trans_no = 'RP' and fm.sheet_no = @sheet_no and fm.supcust_no = @operId
                        ) as a";
            SqlParameter[] parameters = new SqlParameter[] { 
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@operId", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = 8 }
            };
            // SingleOrDefault gives null when the sheet does not exist or belongs to another
            // partner, and throws if the query yields more than one row.
            StatementModel info = _helper.ExecuteQueryAsList<StatementModel>(strShowSql, CommandType.Text, parameters).SingleOrDefault();
            if (info == null)
                return null;
            return info;

        }
        /// <summary>
        /// 获取结算单明细
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public IList<StatementDetailModel> GetDetails(string sheetNo)
        {
            // Blank input returns null, while a valid number with no lines, or one owned by
            // another partner, returns an empty list from the query.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;
            // Each line joins a detail voucher to its flow row. sheet_amt here is should_amt minus
            // already_amt only: 100 owed with 30 paid shows 70, whatever other_amt holds. The
            // EXISTS clause applies the same partner check as the header query.
            string strShowSql = @"SELECT fd.voucher_no,
                                       fd.sheet_no,
                                       fr.oper_date,
                                       fr.should_amt,
                                       fr.already_amt,
                                       (fr.should_amt - fr.already_amt) as sheet_amt,
                                       fd.other1
                                FROM t_fm_recpay_detail fd,   
                                     t_fm_recpay_flow fr 
                                WHERE fd.voucher_no = fr.voucher_no and fd.sheet_no = @sheet_no
                                  and exists (select 1 from t_fm_recpay_master fm where fm.sheet_no = fd.sheet_no and fm.supcust_no = @operId)
                                order by fd.voucher_no ASC ";

            SqlParameter[] parameters = new SqlParameter[] { 
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@operId", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = 8 }
            };
            IList<StatementDetailModel> details = _helper.ExecuteQueryAsList<StatementDetailModel>(strShowSql, CommandType.Text, parameters);
            return details;
        }
        public StatementModel GetSheetAndDetails(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;
            // The header is loaded first because it carries the ownership check; details are
            // fetched only once a header is found.
            StatementModel detail = GetSheetInfo(sheetNo);
            if (detail == null)
                return null;
            // This runs as a second, separate query, so the lines are read after the header and
            // not in the same statement.
            detail.Details = GetDetails(sheetNo);
            return detail;
        }
        /// <summary>
        /// 保存批注
        /// </summary>
        /// <param name="request"></param>
        public WebResponseModel SaveComments(WebRequestModel request)
        {
            // Both a missing form model and an empty sheet number give the same "wrong sheet
            // number" failure.
            StatementModel model = request.GetFormModel<StatementModel>();
            if (model == null)
                return new WebResponseModel() { Success = false, Message = "单据编号不正确!" };
            if (string.IsNullOrEmpty(model.sheet_no))
                return new WebResponseModel() { Success = false, Message = "单据编号不正确!" };
            // The sheet is re-read from the database so the flags checked and the key values
            // inserted come from stored data, not from the form.
            var info = GetSheetInfo(model.sheet_no);
            if (info == null)
                return new WebResponseModel() { Success = false, Message = string.Format("找不到编号:{0}的结账单", model.sheet_no) };
            // Only a sheet whose confirm flag reads '0' may be annotated. That includes a sheet
            // with no annotation row, which GetSheetInfo reports as '0'.
            if (!info.confirm_flag.Equals("0", StringComparison.CurrentCultureIgnoreCase))
                return new WebResponseModel() { Success = false, Message = "单据已批注，不能重复操作!" };
            // Approved sheets are refused even when they have no annotation yet. This check runs
            // after the confirm-flag check, so an annotated sheet reports the first message.
            if (info.approve_flag.Equals("1", StringComparison.CurrentCultureIgnoreCase))
                return new WebResponseModel() { Success = false, Message = "单据已审核，不能批注!" };
            List<SqlCommandModel> sqlcommands = new List<SqlCommandModel>();
            {
                // The operator stored as confirm_man is the signed-in user, not a value taken from
                // the request.
                string _oper_id = EVMETORContext.Current.CurrentUser.OperId;
                // sheet_no, trans_no and supcust_no are copied from the looked-up sheet, so the
                // client supplies only confirm_flag and comments. confirm_date is the server's
                // local time at insert.
                sqlcommands.Add(new SqlCommandModel(@"INSERT INTO dbo.t_fm_supcust_dp(sheet_no ,trans_no ,supcust_no ,confirm_man ,confirm_date ,confirm_flag ,comments)
                                        VALUES ( @sheet_no ,@trans_no ,@supcust_no ,@confirm_man ,@confirm_date ,@confirm_flag ,@comments) ",
                          new SqlParameter[]{
                              new SqlParameter("@sheet_no", info.sheet_no){SqlDbType=SqlDbType.VarChar,Size=20},
                              new SqlParameter("@trans_no", info.trans_no){SqlDbType=SqlDbType.VarChar,Size=2},
                              new SqlParameter("@supcust_no", info.sup_no){SqlDbType=SqlDbType.VarChar,Size=8}, 
                             new SqlParameter("@confirm_man", _oper_id){SqlDbType=SqlDbType.VarChar,Size=8},
                             new SqlParameter("@confirm_date", DateTime.Now){SqlDbType=SqlDbType.DateTime},
                              new SqlParameter("@confirm_flag", model.confirm_flag){SqlDbType=SqlDbType.VarChar,Size=1},
                              new SqlParameter("@comments", model.comments){SqlDbType=SqlDbType.VarChar,Size=255}
                          }
                          ));
                // The helper runs the command list and reports success as a bool, which is mapped
                // to a success or failure response without further detail.
                bool bl = _helper.ExecuteNonQuery(sqlcommands);
                if (bl)
                    return new WebResponseModel() { Success = true, Message = "操作成功!" };
                else
                    return new WebResponseModel() { Success = false, Message = "操作失败!" };
            }
        }

    }
}
