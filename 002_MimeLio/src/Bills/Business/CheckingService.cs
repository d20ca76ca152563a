/*
 * Manages stock-count sheets stored as a master row in t_im_check_master with item lines in
 * t_im_check_detail, and lists open entries from t_im_check_init, all through hand-written SQL
 * Server statements. The two list queries start from a base SELECT, append an AND clause for each
 * filter that is present and for the user's branch restriction, then pass the finished text to a
 * paging helper along with 1-based row bounds. Add, update and delete run every statement on one
 * command bound to a transaction, so the master and its lines change together or not at all.
 * UpdateSheet, AuditSheet and DeleteSheet first load the master by key and check approve_flag,
 * where "0" means open and "1" approved, before they write. AddSheet stores other4 = 1, which is
 * the value FindData and GetSheetInfo filter on, so only such sheets are listed or loaded.
 */
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Flying;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AlvaTo.Bills.Business;
using AlvaTo.Common;
using AlvaTo.Entities.BaseData;
using AlvaTo.Entities.Order;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Order;
using AlvaTo.Models;

namespace MimeLio.Bills.Business
{
    /// <summary>
    /// Each method reads the signed-in user from EVMETORContext.Current for oper_id, confirm_man or
    /// the branch restriction, so results and stored values depend on who makes the call.
    /// </summary>
    public class CheckingService : ServiceBase,ICheckingService
    {
        /// <summary>
        /// Runs the raw SQL text and the paged queries, and opens the transactions that the write
        /// methods use.
        /// </summary>
        private IDatabaseHelper _helper;
        /// <summary>
        /// Used only for the key lookup of CheckMaster that comes before update, audit and delete.
        /// </summary>
        private IDbContext _context;

        public CheckingService(IDbContext context, IDatabaseHelper helper)
        {
            _context = context;
            _helper = helper;
        }

        /// <summary>
        /// 存货盘点单据查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            // sheetNo, beginDate and endDate each add a clause only when they are not blank, so an
            // empty request lists every sheet the user's branch allows.
            var rules = request.Rules;
            var sheetNo = rules.GetQueryCondiction<string>("sheetNo");
            var beginDate = rules.GetQueryCondiction<string>("beginDate");
            var endDate= rules.GetQueryCondiction<string>("endDate");
             

            #region get filter

            var enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            var actionUrl = rules.GetQueryCondiction<string>("Url");
            var query = rules.GetFilterQuery();

            #endregion

            // Paging stays on when the EnablePagination rule is absent or IsTrue() gives true, and
            // is off for any other value.
            bool doPagination = enablePagination == null || true.Equals(enablePagination.IsTrue());

            var status = rules.GetQueryCondiction<string>("status");

            // nums numbers the rows in sheet_no order. oper_range 0 to 4 maps to the full-store,
            // single-item, category, brand and counter labels, and any other value gives NULL.
            // approve_flag 0 reads as not approved, 1 as approved, and NULL or anything else as
            // deleted. The base clause im.other4 = 1 is the one that each appended filter extends
            // with AND.
            string commandText =@" select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,
                                RTRIM(im.sheet_no) AS sheet_no,RTRIM(im.branch_no) as branch_no,
                                RTRIM(im.check_no) AS check_no,b.branch_name as branch_name,
                                CASE im.oper_range WHEN 0 THEN '全场盘点' WHEN 1 THEN '单品盘点' WHEN 2 THEN '类别盘点' WHEN 3 THEN '品牌盘点' WHEN 4 THEN '柜台盘点' END oper_range_name,
                                im.oper_id,s.oper_name as oper_name,im.confirm_man,c. oper_name as confirm_name,
                                im.oper_date,im.work_date,im.approve_flag,
                                (case isnull(im.approve_flag,'3') when  '0'  then '未审核'
                                when  '1'  then '已审核' when  '3'  then '已删除' else  '已删除'  end) as approve_flagName,
                                im.other1
                            FROM t_im_check_master im
                            LEFT OUTER join t_bd_branch_info AS b ON b.branch_no = im.branch_no
                            LEFT OUTER join t_sys_operator AS s ON s.oper_id = im.oper_id
                            LEFT OUTER join t_sys_operator AS c ON c.oper_id = im.confirm_man
                            WHERE im.other4 = 1 ";

            // With paging off, the request becomes page 1 of size int.MaxValue. That gives @begin
            // = 1 and @end = int.MaxValue, and 1 * int.MaxValue does not overflow, so the whole
            // result falls in one page.
            int pageIndex = request.PageIndex, pageSize = request.PageSize;
            if (!doPagination)
            {
                pageIndex = 1;
                pageSize = int.MaxValue;
            }
            var userId = EVMETORContext.Current.CurrentUser.OperId;

            // @begin and @end are the 1-based first and last row numbers of the page. For example,
            // page 3 of size 20 gives (3-1)*20+1 = 41 and 3*20 = 60.
            SqlParameter[] parameters = new SqlParameter[]{new SqlParameter("@oper_id", userId)
                                                            { SqlDbType = System.Data.SqlDbType.VarChar, Size = 8 },
                                                           new SqlParameter("@begin", ((pageIndex - 1) * pageSize + 1))
                                                            { SqlDbType = System.Data.SqlDbType.Int },
                                                           new SqlParameter("@end", pageIndex * pageSize)
                                                            { SqlDbType = System.Data.SqlDbType.Int }};

            // The fixed parameters go into a list so that each optional filter below can append
            // its own.
            var list = parameters.ToList();

            // The sheet number is matched with LIKE, not equality. The pattern comes from
            // LikeQueryDefault and is bound as a parameter, so the user's text never becomes part
            // of the SQL string.
            if (!String.IsNullOrWhiteSpace(sheetNo))
            {
                commandText += " and sheet_no like @sheetNo  ";
                sheetNo = AlvaTo.Utils.Utility.LikeQueryDefault(sheetNo);
                list.Add(new SqlParameter("@sheetNo", sheetNo)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 40
                });
            }
            // One present date is enough to add the BETWEEN. The pair is then handed to QueryDate
            // as is, and both of its bounds are always bound.
            if (!String.IsNullOrWhiteSpace(beginDate)|| !String.IsNullOrWhiteSpace(endDate))
            {
                commandText += " and oper_date BETWEEN @beginDate AND @endDate  ";
                var dateRange = new QueryDate(beginDate, endDate);
                list.Add(new SqlParameter("@beginDate", dateRange.BeginDate) { SqlDbType = SqlDbType.DateTime });
                list.Add(new SqlParameter("@endDate", dateRange.EndDate) { SqlDbType = SqlDbType.DateTime });
            }
            #region 门店权限

            // A user whose SheetBranch is blank or equals the default branch sees every branch.
            // Any other user sees only rows whose branch_no matches the LIKE pattern built from
            // SheetBranch.
            var branch = MimeLio.EVMETORContext.Current.CurrentUser.SheetBranch;
            if (!string.IsNullOrWhiteSpace(branch) && !branch.Equals(SystemJoinContext.Current.DefaultBranch))
            {
                commandText += " and im.branch_no like @branch_no  ";
                branch = AlvaTo.Utils.Utility.LikeQueryDefault(branch);
                // The parameter size follows the configured branch number length, not a fixed
                // width.
                list.Add(new SqlParameter("@branch_no", branch) { SqlDbType = System.Data.SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });
            }
            #endregion

            // This call must come after every AND clause has been appended, because it takes the
            // finished filter text. The row bounds travel in the same parameter list.
            commandText = AlvaTo.Utils.Utility.StringToPagedDataSql(commandText);

            int totalCount = 0;
            // totalCount is filled by the helper through the out argument and returned with the
            // table of the requested page.
            var result = _helper.GetPagedDataTable(commandText, CommandType.Text, out totalCount, AlvaTo.Utils.Utility.CreateParameter(list.ToArray()));
            return new ReportResponseModel(totalCount, result);
        }
         
        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public CheckMasterModel GetSheetInfo(string sheetNo)
        {
            // A blank sheet number returns a new, unsaved model with the current user's oper_id and
            // the current time. Nothing is read from the database in that case.
            if (String.IsNullOrWhiteSpace(sheetNo))
            {
                CheckMasterModel cm = new CheckMasterModel();
                cm.oper_id = EVMETORContext.Current.CurrentUser.OperId;
                DateTime dt = DateTime.Now;
                cm.oper_date = dt;
                return cm;
            }
            // Uses the same joins and labels as FindData and adds the editable columns (other2,
            // oper_range, dup_process, check_cls, dept_id, sheet_amt, shelf_no). Only sheets with
            // other4 = 1 can be found.
            string commandText = @"SELECT RTRIM(im.sheet_no) AS sheet_no,RTRIM(im.branch_no) as branch_no,
                                im.check_no,im.sheet_no,im.branch_no,b.branch_name as branch_name,
                                CASE im.oper_range WHEN 0 THEN '全场盘点' WHEN 1 THEN '单品盘点' WHEN 2 THEN '类别盘点' WHEN 3 THEN '品牌盘点' WHEN 4 THEN '柜台盘点' END oper_range_name,
                                im.oper_id,s.oper_name as oper_name,im.confirm_man,c. oper_name as confirm_name,
                                im.oper_date,im.work_date,im.approve_flag,im.other1,im.other2,im.oper_range,
                                im.dup_process,im.check_cls,im.dept_id,im.sheet_amt,RTRIM(im.shelf_no) AS shelf_no
                                FROM t_im_check_master im
                                LEFT OUTER join t_bd_branch_info AS b ON b.branch_no = im.branch_no
                                LEFT OUTER join t_sys_operator AS s ON s.oper_id = im.oper_id
                                LEFT OUTER join t_sys_operator AS c ON c.oper_id = im.confirm_man
                            WHERE ( im.other4 = 1 and im.sheet_no = @sheet_no ) ";

            // SingleOrDefault gives null when no row matches and throws if the sheet number
            // matches more than one row.
            var data = _helper.ExecuteQueryAsList<CheckMasterModel>(commandText, CommandType.Text
                , new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 }).SingleOrDefault(); ;


            if (data == null) return null;

            return data;
        }

        /// <summary>
        /// 获取单据明细
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public IList<CheckDetailModel> GetDetails(string sheetNo)
        {
            // A blank number returns null, not an empty list, so callers have to handle both null
            // and an empty list for a sheet with no lines.
            if (String.IsNullOrWhiteSpace(sheetNo))
                return null;

            // The left joins keep every stored line even when its item, class or brand row is
            // missing, and those columns then come back null. There is no ORDER BY, so the line
            // order is whatever the server returns.
            string commandText = @"SELECT RTRIM(im.item_no) AS item_no,
                                    i.item_name,i.item_size,i.unit_no,im.real_qty,im.recheck_qty,
	                                im.in_price,im.sale_price,i.item_clsno,ic.item_clsname as item_clsname,
	                                i.item_brand,ib.item_brandname AS item_brand_name,i.purchase_spec
                                FROM t_im_check_detail im 
	                            LEFT OUTER join t_bd_item_info i ON ( im.item_no = i.item_no )  
	                            LEFT OUTER JOIN t_bd_item_cls ic ON ic.item_clsno = i.item_clsno
	                            LEFT OUTER JOIN t_bd_item_brand ib on ib.item_brandno  = i.item_brand
                                where im.sheet_no = @sheet_no ";

            var data = _helper.ExecuteQueryAsList<CheckDetailModel>(commandText, CommandType.Text
                     , new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 });

            return data;
        }

        public WebResponseModel AddSheet(CheckMasterModel model)
        {
            // Every statement below runs on this transaction's connection, and the using block
            // disposes the transaction on every exit.
            using (var trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    var cs = EVMETORContext.Current.Container.Get<ICommonService>();

                    // A number is requested with prefix CR for the sheet's branch and written onto
                    // the passed model. The caller's model therefore keeps that number even when
                    // the save later fails.
                    model.sheet_no = cs.CreateSheetNo("CR", model.branch_no);

                    // The stored amount is always zero, whatever the model held, and nothing here
                    // sums the lines.
                    model.sheet_amt = 0.00M;

                    // One command object serves the master insert and every line insert. Its
                    // parameters are cleared before each reuse.
                    var cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;

                    // approve_flag is fixed to 0 (open), trans_no to CR, oper_date to now and
                    // oper_id to the current user, whatever the model carries. other4 = 1 is what
                    // makes the sheet visible to FindData and GetSheetInfo.
                    cmd.CommandText = "INSERT INTO t_im_check_master ( sheet_no,check_no, branch_no,trans_no,oper_range, oper_date, oper_id, approve_flag,other1,check_cls,shelf_no,sheet_amt,other4 ) VALUES ( @sheet_no,@check_no, @branch_no,@trans_no,@oper_range, @oper_date, @oper_id, @approve_flag,@other1,@check_cls,@shelf_no,@sheet_amt,@other4)";

                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new[] { new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                     new SqlParameter("@check_no", model.check_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                     new SqlParameter("@branch_no", model.branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                     new SqlParameter("@trans_no", "CR") { SqlDbType = SqlDbType.VarChar, Size = 2 },
                     new SqlParameter("@oper_range", model.oper_range) { SqlDbType = SqlDbType.VarChar, Size = 1 },
                     new SqlParameter("@oper_date", DateTime.Now) { SqlDbType = SqlDbType.DateTime },
                     new SqlParameter("@oper_id", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = 4 },                   
                     new SqlParameter("@approve_flag", "0") { SqlDbType = SqlDbType.Char, Size = 1 },
                      new SqlParameter("@other1", model.other1) { SqlDbType = SqlDbType.VarChar, Size = 40 },
                     new SqlParameter("@check_cls", model.check_cls) { SqlDbType = SqlDbType.VarChar, Size = 256 },
                     new SqlParameter("@shelf_no", model.shelf_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                     new SqlParameter("@sheet_amt", model.sheet_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                     new SqlParameter("@other4", 1) { SqlDbType = SqlDbType.Decimal, Size = 20} });

                    cmd.ExecuteNonQuery();

                    // Details must not be null, because a foreach over null throws, which lands in
                    // the catch and rolls back the master insert. An empty list saves a master
                    // with no lines.
                    foreach (var item in model.Details)
                    {
                        cmd.CommandText = @"INSERT INTO t_im_check_detail ( sheet_no, item_no, recheck_qty,real_qty, in_price,sale_price) 
                                        VALUES ( @sheet_no, @item_no, @recheck_qty,@real_qty, @in_price,@sale_price )";
                        // Clear is needed because the previous statement's parameters are still
                        // attached to the shared command.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new[] { new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@item_no", item.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                         new SqlParameter("@recheck_qty", item.recheck_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                         new SqlParameter("@real_qty", item.real_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                         new SqlParameter("@in_price", item.in_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                         new SqlParameter("@sale_price", item.sale_price) { SqlDbType = SqlDbType.Decimal, Size = 20 }});

                        cmd.ExecuteNonQuery();

                    }
                    // The commit happens only after the master and every line are inserted, and
                    // the new sheet number goes back in Data.
                    trans.Commit();
                    return new WebResponseModel() { Success = true, Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    // The rollback undoes the master and any lines already inserted. The caller
                    // gets a generic server-error message, and the exception itself goes only to
                    // the log.
                    trans.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel() { Success = false, Message = "服务器内部错误!" };

                }

            }
        }

        public WebResponseModel UpdateSheet(CheckMasterModel model)
        {
            // The lookup runs before and outside the transaction and its try, so an exception from
            // it is not caught here and reaches the caller.
            var entity = _context.QueryByKey<CheckMaster>(model.sheet_no);

            if (entity == null)
                return new WebResponseModel() { Success = false, Message = "修改失败，指定的数据不存在!" };

            // Only open sheets, with a flag of exactly "0", may change. A NULL flag is rejected as
            // well.
            if (entity.approve_flag != "0")
                return new WebResponseModel() { Success = false, Message = "修改失败，单据已审核!" };

            using (var trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    model.sheet_amt = 0.00M;
                    var cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;

                    // Only other1 and shelf_no change on the master. Branch, range, check number,
                    // operator and amount stay as first saved.
                    cmd.CommandText = "UPDATE t_im_check_master SET other1 = @other1,shelf_no = @shelf_no WHERE sheet_no = @sheet_no";

                    // The command was just created, so no Clear is needed before this first
                    // AddRange.
                    cmd.Parameters.AddRange(new[] { new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 },
                                        new SqlParameter("@other1", model.other1) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 40 },
                                         new SqlParameter("@shelf_no", model.shelf_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 } });

                    cmd.ExecuteNonQuery();

                    // Lines are replaced, not merged: every stored line of the sheet is deleted,
                    // then each line in the model is inserted. Deleting first keeps old and new
                    // lines from both remaining. An empty Details list leaves the sheet with no
                    // lines.
                    cmd.CommandText = "DELETE FROM t_im_check_detail WHERE sheet_no = @sheet_no ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new[] { new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 } });
                    cmd.ExecuteNonQuery();

                    // As in AddSheet, a null Details list throws into the catch. The rollback then
                    // restores both the master edit and the deleted lines.
                    foreach (var item in model.Details)
                    {
                        cmd.CommandText = @"INSERT INTO t_im_check_detail ( sheet_no, item_no, recheck_qty,real_qty, in_price,sale_price) 
                                        VALUES ( @sheet_no, @item_no, @recheck_qty,@real_qty, @in_price,@sale_price )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new[] { new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@item_no", item.item_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 },
                         new SqlParameter("@recheck_qty", item.recheck_qty) { SqlDbType = System.Data.SqlDbType.Decimal, Size = 20 },
                         new SqlParameter("@real_qty", item.real_qty) { SqlDbType = System.Data.SqlDbType.Decimal, Size = 20 },
                         new SqlParameter("@in_price", item.in_price) { SqlDbType = System.Data.SqlDbType.Decimal, Size = 20 },
                         new SqlParameter("@sale_price", item.sale_price) { SqlDbType = System.Data.SqlDbType.Decimal, Size = 20 }});
                        cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                    return new WebResponseModel() { Success = true, Message = "保存成功!", Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    // The rollback puts back the master columns and every deleted line. Only the
                    // generic failure text reaches the caller.
                    trans.Rollback();
                    Logger.Error("单据业务--存货盘点单修改出错", ex);
                    return new WebResponseModel() { Success = false, Message = "保存失败!" };
                }
                finally {
                    trans.Dispose();       
                }
            }
        }

        public WebResponseModel AuditSheet(CheckMasterModel model)
        {
            try
            {
                // Unlike UpdateSheet, the lookup sits inside the try, so a failing lookup is
                // logged and reported as an audit failure.
                var entity = _context.QueryByKey<CheckMaster>(model.sheet_no);
                if (entity == null)
                    return new WebResponseModel() { Success = false, Message = "审核失败，指定的数据不存在!" };

                // An already approved sheet gets its own message. Any other flag that is not "0",
                // NULL included, is reported as a wrong state, and the user is asked to reopen the
                // sheet.
                if (entity.approve_flag == "1")
                    return new WebResponseModel() { Success = false, Message = "审核失败，单据已审核!" };

                if (entity.approve_flag != "0")
                    return new WebResponseModel() { Success = false, Message = "审核失败，单据状态不正确，请重新打开单据!" };

                // Approval sets approve_flag to "1" and records the confirming operator as the
                // current user and work_date as the current time. This is a single statement with
                // no transaction.
                string commandText = " UPDATE t_im_check_master SET approve_flag = @approve_flag,confirm_man=@confirm_man,work_date=@work_date WHERE sheet_no = @sheet_no ";
                 
                // confirm_man takes the current user's oper_id, and work_date takes DateTime.Now
                // of the application process, not the database clock.
                SqlParameter[] parameters = new[] { new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 },
                                                 new SqlParameter("@approve_flag", "1") { SqlDbType = System.Data.SqlDbType.VarChar, Size = 1 },
                                                  new SqlParameter("@confirm_man", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 4 },
                                                 new SqlParameter("@work_date", DateTime.Now) { SqlDbType = System.Data.SqlDbType.DateTime }};
                                                 
                _helper.ExecuteQueryAsSingle(commandText, CommandType.Text, parameters);                 

                return new WebResponseModel() { Success = true, Message = "单据审核成功!" };

            }
            catch (Exception ex)
            {
                // Any failure, from the lookup or the update, is logged and returned as a plain
                // failure result, and no exception leaves the method.
                Logger.Error("单据业务--存货盘点单审核出错：", ex);
                return new WebResponseModel() { Success = false, Message = "单据审核失败!" };

            }
        }



        public WebResponseModel DeleteSheet(CheckMasterModel model)
        {
            // As in UpdateSheet, this lookup is outside the try, so its exceptions reach the
            // caller.
            var entity = _context.QueryByKey<CheckMaster>(model.sheet_no);

            if (entity == null)
                return new WebResponseModel() { Success = false, Message = "删除失败，指定的数据不存在!" };

            // Delete is looser than update: only a flag of exactly "1" blocks it, so sheets with
            // NULL or any other flag may be removed.
            if (entity.approve_flag == "1")
                return new WebResponseModel() { Success = false, Message = "删除失败，单据已审核!" };

            using (var trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {

             
                    var cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;

                    // The WHERE repeats the approval rule inside the transaction, so a sheet
                    // approved after the check above is not removed by this statement.
                    cmd.CommandText = "delete from t_im_check_master WHERE sheet_no = @sheet_no and (approve_flag IS NULL OR approve_flag <> '1')";

                    cmd.Parameters.AddRange(new[] { new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 } });

                    cmd.ExecuteNonQuery();

                    // The lines are removed on the same transaction, so the master and its lines
                    // are deleted together or not at all.
                    cmd.CommandText = "DELETE FROM t_im_check_detail WHERE sheet_no = @sheet_no ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new[] { new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = System.Data.SqlDbType.VarChar, Size = 20 } });
                    cmd.ExecuteNonQuery();

                  
                    trans.Commit();
                    return new WebResponseModel() { Success = true, Message = "保存成功!", Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    // The rollback leaves the master and its lines as they were before the call.
                    trans.Rollback();
                    Logger.Error("单据业务--存货盘点单删除出错", ex);
                    return new WebResponseModel() { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    trans.Dispose();
                }
            }
        }

        /// <summary>
        /// 盘点确认查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindCheck(ReportQueryModel request)
        {
            var rules = request.Rules;
            // Only sheetNo is read from the rules. The date window is fixed, and paging cannot be
            // turned off in this query.
            var sheetNo = rules.GetQueryCondiction<string>("sheetNo");
           
            // The window runs from one month back to today as yyyy-MM-dd text. AddMonths clamps to
            // the last day of a shorter month, so a run on a 31st starts from the 30th when the
            // previous month has 30 days.
            var beginDate = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
            var endDate = DateTime.Now.ToString("yyyy-MM-dd");

            // Lists open entries (approve_flag '0') from t_im_check_init, not t_im_check_master.
            // When oper_range is 0, the column named check_cls returns m.other1 in place of
            // check_cls.
            string commandText = @"select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,
                             RTRIM(sheet_no) AS sheet_no, m.branch_no,b.branch_name, oper_date,case oper_range when 0 then m.other1 else check_cls end as check_cls,oper_range,
                            CASE oper_range WHEN 0 THEN '全场盘点' WHEN 1 THEN '单品盘点' WHEN 2 THEN '类别盘点' WHEN 3 THEN '品牌盘点' WHEN 4 THEN '柜台盘点' END oper_range_name,
                            memo "
                    + " FROM t_im_check_init m "
                    + " LEFT OUTER JOIN t_bd_branch_info AS b ON b.branch_no = m.branch_no "
                    + " WHERE (approve_flag = '0') "
                    + "  AND ( oper_date BETWEEN @beginDate AND @endDate )";

            // PageIndex and PageSize are used as sent, with no fallback for disabled paging. For
            // example, page 2 of size 50 gives rows 51 to 100.
            int pageIndex = request.PageIndex, pageSize = request.PageSize;
           
            var dateRange = new QueryDate(beginDate, endDate);

            SqlParameter[] parameters = new SqlParameter[]{new SqlParameter("@beginDate", dateRange.BeginDate)
                                                            { SqlDbType = SqlDbType.DateTime },
                                                           new SqlParameter("@endDate", dateRange.EndDate)
                                                            { SqlDbType = SqlDbType.DateTime },
                                                           new SqlParameter("@begin", ((pageIndex - 1) * pageSize + 1))
                                                            { SqlDbType = System.Data.SqlDbType.Int },
                                                           new SqlParameter("@end", pageIndex * pageSize)
                                                            { SqlDbType = System.Data.SqlDbType.Int }};
            var list = parameters.ToList();

            #region 门店权限

            // Applies the same branch restriction as FindData, here to m.branch_no.
            var branch = MimeLio.EVMETORContext.Current.CurrentUser.SheetBranch;
            if (!string.IsNullOrWhiteSpace(branch) && !branch.Equals(SystemJoinContext.Current.DefaultBranch))
            {
                commandText += " and m.branch_no like @branch_no  ";
                branch = AlvaTo.Utils.Utility.LikeQueryDefault(branch);
                list.Add(new SqlParameter("@branch_no", branch) { SqlDbType = System.Data.SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });
            }
            #endregion

            // This clause is appended after the branch clause. The order does not matter, because
            // every clause is joined with AND and each parameter is bound by name.
            if (!String.IsNullOrWhiteSpace(sheetNo))
            {
                commandText += " and sheet_no like @sheetNo  ";
                sheetNo = AlvaTo.Utils.Utility.LikeQueryDefault(sheetNo);
                list.Add(new SqlParameter("@sheetNo", sheetNo)
                {
                    SqlDbType = System.Data.SqlDbType.VarChar,
                    Size = 40
                });
            }
            // Paging is applied only once the date, branch and sheet clauses are all in the text.
            commandText = AlvaTo.Utils.Utility.StringToPagedDataSql(commandText);

            int totalCount = 0;
            // Returns the requested page together with totalCount as filled by the helper.
            var result = _helper.GetPagedDataTable(commandText, CommandType.Text, out totalCount, AlvaTo.Utils.Utility.CreateParameter(list.ToArray()));
            return new ReportResponseModel(totalCount, result);



        }
    }
}
