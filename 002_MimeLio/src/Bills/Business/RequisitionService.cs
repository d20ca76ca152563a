/*
 * Serves requisition sheets with trans_no 'YH', stored in t_pm_sheet_master and t_pm_sheet_detail,
 * for the logged-in user, whose OperId is written and matched as supcust_no. FindData,
 * GetSheetInfo and GetDetails read lists, headers and lines. AddSheet, UpdateSheet and DeleteSheet
 * write master and detail rows together inside one SqlTransaction from _helper. AuditSheet sets
 * approve_flag to '1' after an ownership check and the common service's SheetCheck. UpdateSheet,
 * DeleteSheet and AuditSheet first load the stored master through _context and refuse to act on
 * missing or already approved sheets, while ChangeBranch looks up branch prices for a
 * comma-separated item list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using AlvaTo.Entities.Order;
using AlvaTo.Models;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Flying;
using EVMETOR.Core.Data.Attributes;
using AlvaTo.Bills.Business;
using AlvaTo.Models.Order;
using AlvaTo.Models.BaseData;
using AlvaTo.Utils;

namespace MimeLio.Bills.Business
{
    /// <summary>
    /// 要货申请单业务服务
    /// </summary>
    public class RequisitionService : ServiceBase, IRequisitionService
    {

        /// <summary>
        /// 当前操作的数据库上下文
        /// </summary>
        private IDbContext _context;

        /// <summary>
        /// 当前数据库操作帮助器
        /// </summary>
        private IDatabaseHelper _helper;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="context">当前操作的数据库上下文</param>
        /// <param name="helper">当前数据库操作帮助器</param>
        public RequisitionService(IDbContext context, IDatabaseHelper helper)
        {
            // _context only serves the QueryByKey lookups that UpdateSheet, DeleteSheet and
            // AuditSheet run before writing; every SQL statement and transaction goes through
            // _helper.
            this._context = context;
            this._helper = helper;
        }

        /// <summary>
        /// 查询符合条件的要货申请单
        /// </summary>
        /// <param name="request">提交的请求参数</param>
        /// <returns>返回符合条件的要货申请单</returns>
        [DataAuthorization("sheetMaster", DataQueryType.Author)]
        public ReportResponseModel FindData(ReportQueryModel request)
        {

            var rules = request.Rules;

            // Each filter is read as a string from the request rules; sheetNo and the dates only
            // add SQL when they are not blank.
            var sheetNo = rules.GetQueryCondiction<string>("sheetNo");
            var beginDate = rules.GetQueryCondiction<string>("beginDate");
            var endDate = rules.GetQueryCondiction<string>("endDate");

            var enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            var url = rules.GetQueryCondiction<string>("Url");
            var filterStatus = rules.GetFilterQuery();

            // Paging is switched off only when EnablePagination is supplied and IsTrue rejects it;
            // a missing value keeps paging on.
            var noPagination = enablePagination != null && !enablePagination.IsTrue();
            var status = rules.GetQueryCondiction<string>("status");
            var whereCondiction = "";
            // The base query text is assigned only for these three SystemJoinType values.
            if(SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Names for the order man, operator, confirming man and both branches come from
                // correlated subqueries, so a code with no matching row gives a NULL name and the
                // sheet is still listed. A NULL approve_flag is shown as deleted and a NULL
                // order_status as not delivered. The text ends inside the WHERE clause so later
                // filters can be appended with 'and'; nums numbers rows from 1 in sheet_no order.
                whereCondiction = @" select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,
                        RTRIM(sheet_no) AS sheet_no,pm.order_man,
                            (select s.oper_name from t_sys_operator s where s.oper_id = pm.order_man) as order_name,
                            pm.oper_id,(select s.oper_name from t_sys_operator s where s.oper_id = pm.oper_id) as oper_name,
                            pm.confirm_man,(select s.oper_name from t_sys_operator s where s.oper_id = pm.confirm_man) as confirm_name,
                            pm.valid_date,pm.oper_date,pm.work_date,pm.trans_no,pm.db_no,pm.coin_no,pm.branch_no,
                            (select b.branch_name from t_bd_branch_info b where b.branch_no = pm.branch_no ) as branch_name,
                            pm.d_branch_no,(select b.branch_name from t_bd_branch_info b where b.branch_no = pm.d_branch_no) as d_branch_name,  --配送机构名称
                            pm.sale_way,pm.approve_flag,
                            (case isnull(pm.approve_flag,'3') when  '0'  then '未审核'
                                when  '1'  then '已审核' 
                                when  '3'  then '已删除' 
                                else  '已删除'  end) as approve_flagName,
                            pm.order_status,
                            (case isnull(pm.order_status,'0') when  '0'  then '未配送'
                                when  '2'  then '已配送' else  '未定义' end) as order_statusName,
                            pm.other2,pm.sheet_amt
                            FROM t_pm_sheet_master pm
                            WHERE pm.trans_no = 'YH'
                                  and supcust_no = @supcustNo and pm.branch_no like @branch_no";
            }


            // @begin and @end are inclusive 1-based row bounds: PageIndex 3 with PageSize 20 gives
            // rows 41 to 60. With paging off, index 1 and size int.MaxValue give 1 to
            // int.MaxValue, and 1 * int.MaxValue does not overflow.
            int PageIndex = request.PageIndex;
            int PageSize = request.PageSize;
            if (noPagination)
            {
                PageIndex = 1;
                PageSize = int.MaxValue;
            }

            // Rows are restricted to the current user's OperId as supcust_no and to a LIKE pattern
            // built from the user's SheetBranch; @supcustNo has the same 8-character size used
            // when sheets are inserted and updated.
            string supcustNo = EVMETORContext.Current.CurrentUser.OperId;
            string branch_no = EVMETORContext.Current.CurrentUser.SheetBranch.LikeQueryDefault();

            var baseParameters = new SqlParameter[] {
                new SqlParameter("@supcustNo",supcustNo){SqlDbType = SqlDbType.VarChar,Size = 8 },
                new SqlParameter("@branch_no",branch_no){SqlDbType = SqlDbType.VarChar,Size = SystemJoinContext.Current.BranchLength },
                new SqlParameter("@begin",((PageIndex - 1) * PageSize) + 1){SqlDbType = SqlDbType.Int },
                new SqlParameter("@end",PageIndex * PageSize){SqlDbType = SqlDbType.Int },
            };

            // Copied into a list so the optional filters below can add their own parameters.
            var parameters = baseParameters.ToList();

            if (!string.IsNullOrWhiteSpace(sheetNo))
            {
                // Appended after the base WHERE clause; the typed sheet number becomes a LIKE
                // pattern through LikeQueryDefault, the same helper used for the branch.
                whereCondiction += " and sheet_no like @sheetNo  ";
                sheetNo = sheetNo.LikeQueryDefault();
                parameters.Add(new SqlParameter("@sheetNo",sheetNo) {SqlDbType = SqlDbType.VarChar, Size = 40 });
            }

            // Either date alone turns on the range filter; QueryDate receives both strings, a
            // blank one included, and supplies both bounds.
            if (!string.IsNullOrWhiteSpace(beginDate) || !string.IsNullOrWhiteSpace(endDate))
            {
                whereCondiction += " and oper_date BETWEEN @beginDate AND @endDate  ";
                var queryDate = new QueryDate(beginDate, endDate);

                parameters.Add(new SqlParameter("@beginDate",queryDate.BeginDate){ SqlDbType = SqlDbType.DateTime});
                parameters.Add(new SqlParameter("@endDate",queryDate.EndDate){SqlDbType = SqlDbType.DateTime});
            }


            // The assembled SELECT goes through StringToPagedDataSql and is run by
            // GetPagedDataTable, which returns the page as a DataTable and the total row count
            // through sheetCount.
            whereCondiction = whereCondiction.StringToPagedDataSql();
            int sheetCount = 0;
            var dt = _helper.GetPagedDataTable(whereCondiction, CommandType.Text, out sheetCount, parameters.ToArray().CreateParameter());

            return new ReportResponseModel(sheetCount, dt);
        }

        /// <summary>
        /// 获得单据信息
        /// </summary>
        /// <param name="sheetNo">单据号</param>
        /// <returns>返回单据信息</returns>
        public SheetMasterModel GetSheetInfo(string sheetNo)
        {
            // A blank number returns an unsaved template instead of querying: the user's sheet
            // branch and its name, sheet_new true, oper_date now and valid_date one calendar month
            // later. For example, 31 January becomes the last day of February because AddMonths
            // clamps to the month's length.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                var newModel = new SheetMasterModel();
                newModel.branch_no = EVMETORContext.Current.CurrentUser.SheetBranch;

                var branchInfoService = EVMETORContext.Current.Container.Get<AlvaTo.Common.BaseData.IBranchInfoService>();
                newModel.branch_name = branchInfoService.GetBranchName(newModel.branch_no);

                newModel.sheet_new = true;

                var now = DateTime.Now;
                newModel.oper_date = now;
                newModel.valid_date = now.AddMonths(1);

                return newModel;
            }
            string whereCondiction = "";

            if(SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
 // Same joins as the list query but without paging or status labels, matched exactly on sheet_no
 // and the 'YH' transaction type.
 whereCondiction = @"SELECT RTRIM(sheet_no) AS sheet_no,pm.order_man,
                            (select s.oper_name from t_sys_operator s where s.oper_id = pm.order_man) as order_name,
                            pm.oper_id,(select s.oper_name from t_sys_operator s where s.oper_id = pm.oper_id) as oper_name,
                            pm.confirm_man,(select s.oper_name from t_sys_operator s where s.oper_id = pm.confirm_man) as confirm_name,
                            pm.valid_date,pm.oper_date,pm.work_date,pm.trans_no,pm.db_no,pm.order_status,pm.coin_no,pm.branch_no,
                            (select b.branch_name from t_bd_branch_info b where b.branch_no = pm.branch_no ) as branch_name,
                            pm.d_branch_no,(select b.branch_name from t_bd_branch_info b where b.branch_no = pm.d_branch_no) as d_branch_name,  --配送机构名称
                            pm.sale_way,pm.approve_flag,pm.other2,pm.sheet_amt
                            FROM t_pm_sheet_master pm
                            WHERE ( pm.trans_no = 'YH' and pm.sheet_no = @sheet_no ) ";
            }

            var param3 = new SqlParameter("@sheet_no",sheetNo) {SqlDbType = SqlDbType.VarChar,Size = 30 };
            // SingleOrDefault gives null when no row matches and throws if the query returns more
            // than one row.
            var model = _helper.ExecuteQueryAsList<SheetMasterModel>(whereCondiction,CommandType.Text,param3).SingleOrDefault();

            // An unknown number returns null rather than a template, so callers can tell it apart
            // from a new sheet, which comes back with sheet_new true.
            if (model == null)
            {
                return null;
            }

            model.sheet_new = false;

            return model;
        }

        /// <summary>
        /// 获得单据明细表
        /// </summary>
        /// <param name="sheetNo">单据号</param>
        /// <returns>返回单据详细</returns>
        public IList<SheetDetailModel> GetDetails(string sheetNo)
        {
            // A blank number returns null, not an empty list.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            // The LEFT OUTER JOIN keeps detail lines whose item_no has no row in t_bd_item_info;
            // their name, size, unit and purchase_spec come back NULL.
            string whereCondiction =@"select pm.item_no,i.item_name as item_name,i.item_size as item_size,i.unit_no as unit_no,
                                pm.large_qty,pm.real_qty,pm.valid_price,sub_amt,pm.other3,i.purchase_spec
                                from t_pm_sheet_detail pm
                                LEFT OUTER JOIN t_bd_item_info i ON i.item_no = pm.item_no
                                where pm.sheet_no = @sheet_no ";
            var param = new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 };
            var model = _helper.ExecuteQueryAsList<SheetDetailModel>(whereCondiction, CommandType.Text, param);
            return model;
        }

        /// <summary>
        /// 新建单据
        /// </summary>
        /// <param name="model">要新建的单据信息</param>
        /// <returns>返回操作结果，包括执行状态和执行消息</returns>
        public WebResponseModel AddSheet(SheetMasterModel model)
        {
            
            // The master row and every detail row are written through one command bound to this
            // transaction, so a failure at any step rolls all of them back.
            using (SqlTransaction tra = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    var commonService = EVMETORContext.Current.Container.Get<AlvaTo.Common.ICommonService>();

                    //获得流水号指针
                    model.sheet_no = commonService.CreateSheetNo("YH",model.branch_no);
                    // supcust_no is set to the current user's OperId, which later updates, deletes
                    // and audits compare against.
                    model.supcust_no = EVMETORContext.Current.CurrentUser.OperId;
                    // The header total is recomputed from the lines rather than taken from the
                    // client: sub_amt values 12.5 and 7.5 give sheet_amt 20. A null Details makes
                    // Sum throw, which lands in the catch and rolls back.
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);
                    SqlCommand cmd2 = tra.Connection.CreateCommand();
                    cmd2.Transaction = tra;
                    cmd2.CommandType = CommandType.Text;


                    // New sheets start with approve_flag '0' and order_status '0', which the list
                    // query shows as unapproved and not delivered; UpdateSheet only accepts sheets
                    // whose flag is still '0'.
                    cmd2.CommandText = @"INSERT INTO t_pm_sheet_master ( sheet_no, branch_no,d_branch_no, trans_no,db_no,order_man, oper_date,valid_date, oper_id, supcust_no,sheet_amt, approve_flag,other2,order_status,other4 ) VALUES ( @sheet_no, @branch_no,@d_branch_no, @trans_no,@db_no,@order_man, @oper_date,@valid_date, @oper_id, @supcust_no,@sheet_amt, @approve_flag,@other2,@order_status,@other4)";
                    cmd2.Parameters.Clear();

                    // @oper_date is the server time at insert, not the oper_date carried by the
                    // submitted model.
                    SqlParameter[] param = new SqlParameter[] {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar,Size = 20 },
                        new SqlParameter("@branch_no",model.branch_no){ SqlDbType = SqlDbType.VarChar,Size = SystemJoinContext.Current.BranchLength},
                        new SqlParameter("@d_branch_no",model.d_branch_no){ SqlDbType = SqlDbType.VarChar,Size = SystemJoinContext.Current.BranchLength},
                        new SqlParameter("@trans_no", "YH") { SqlDbType = SqlDbType.VarChar, Size = 2 },
                        new SqlParameter("@db_no", "+") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@order_man", "1001"){ SqlDbType = SqlDbType.VarChar,Size = 4},
                        new SqlParameter("@oper_date", DateTime.Now) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@valid_date", model.valid_date) { SqlDbType = System.Data.SqlDbType.DateTime },
                        new SqlParameter("@oper_id","1001") { SqlDbType = SqlDbType.VarChar, Size = 4 },
                        new SqlParameter("@supcust_no", model.supcust_no) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@sheet_amt",model.sheet_amt){Size = 20,SqlDbType = SqlDbType.Decimal},
                        new SqlParameter("@approve_flag","0") { SqlDbType = SqlDbType.Char, Size = 1},
                        new SqlParameter("@other2",model.other2) { SqlDbType = SqlDbType.VarChar, Size = 255 },
                        new SqlParameter("@order_status","0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@other4","WEB") { SqlDbType = SqlDbType.VarChar, Size = 3 }                        
                    };

                    cmd2.Parameters.AddRange(param);
                    // The master row is inserted before the details, and all of them share the
                    // generated sheet_no.
                    cmd2.ExecuteNonQuery();

                    foreach (var item in model.Details)
                    {
                        cmd2.CommandText = @"INSERT INTO t_pm_sheet_detail ( sheet_no, item_no, large_qty,real_qty, valid_price, sub_amt, other3) 
                                        VALUES ( @sheet_no, @item_no, @large_qty,@real_qty, @valid_price, @sub_amt, @other3 )";
                        // Clearing drops the previous statement's parameters, so only this line's
                        // values are bound to the reused command.
                        cmd2.Parameters.Clear();
                        var p = new SqlParameter[]{
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@item_no", item.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@large_qty", item.large_qty) { Size = 20, SqlDbType = SqlDbType.Decimal },
                        new SqlParameter("@real_qty", item.real_qty) { Size = 20, SqlDbType = SqlDbType.Decimal },
                        new SqlParameter("@valid_price", item.valid_price) { Size = 20, SqlDbType = SqlDbType.Decimal },
                        new SqlParameter("@sub_amt", item.sub_amt) { Size = 20, SqlDbType = SqlDbType.Decimal },
                        new SqlParameter("@other3", item.other3) { SqlDbType = SqlDbType.VarChar, Size = 20 }};
                        cmd2.Parameters.AddRange(p);
                        cmd2.ExecuteNonQuery();
                    }

                    //提交事务
                    tra.Commit();

                    // On success Data carries the generated sheet number.
                    return new WebResponseModel()
                    {
                        Success = true,
                        Data = model.sheet_no
                    };
                }
                catch (Exception ex)
                {
                    //回滚事务
                    tra.Rollback();

                    // Exceptions are logged and turned into a generic failure response; nothing is
                    // rethrown to the caller.
                    Logger.Error(ex, "");

                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "服务器内部错误!"
                    };
                }
            }
        }

        /// <summary>
        /// 修改单据
        /// </summary>
        /// <param name="model">要修改的单据信息</param>
        /// <returns>返回操作结果，包括执行状态和执行消息</returns>
        public WebResponseModel UpdateSheet(SheetMasterModel model)
        {
            // The stored header is loaded outside the transaction; only sheets whose approve_flag
            // is exactly '0' may be edited, so NULL or any other flag is refused.
            var oldModel = this._context.QueryByKey<SheetMaster>(model.sheet_no);

            if (oldModel == null)
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "修改失败，指定的数据不存在!"
                };
            }

            if (oldModel.approve_flag != "0")
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "修改失败，单据已审核!"
                };
            }
            
            using (SqlTransaction tra = this._helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    // The owner and total are reset from the current user and the submitted lines,
                    // as in AddSheet.
                    model.supcust_no = EVMETORContext.Current.CurrentUser.OperId;
                    model.sheet_amt = model.Details.Sum(t =>t.sub_amt);

                    SqlCommand cmd2 = tra.Connection.CreateCommand();
                    cmd2.Transaction = tra;
                    cmd2.CommandType = CommandType.Text;
                    // Filtering on supcust_no as well as sheet_no means a sheet owned by another
                    // user matches no row; the zero count below then rolls back and reports the
                    // sheet as missing.
                    cmd2.CommandText = "UPDATE t_pm_sheet_master SET supcust_no = @supcust_no,valid_date=@valid_date,sheet_amt = @sheet_amt, d_branch_no=@d_branch_no, other2=@other2 WHERE sheet_no = @sheet_no AND supcust_no = @supcust_no";
                    cmd2.Parameters.AddRange(new SqlParameter[] {                        
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@sheet_amt", model.sheet_amt) { Size = 20, SqlDbType = SqlDbType.Decimal },
                        new SqlParameter("@valid_date", model.valid_date) { SqlDbType = System.Data.SqlDbType.DateTime },
                        new SqlParameter("@supcust_no", model.supcust_no) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@d_branch_no",model.d_branch_no){SqlDbType = SqlDbType.VarChar, Size =SystemJoinContext.Current.BranchLength },
                        new SqlParameter("@other2",model.other2) { SqlDbType = SqlDbType.VarChar, Size = 60 },
                        });
                    if (cmd2.ExecuteNonQuery() == 0)
                    {
                        tra.Rollback();
                        return new WebResponseModel()
                        {
                            Success = false,
                            Message = "修改失败，指定的数据不存在!"
                        };
                    }


                    // Lines are replaced wholesale: all stored lines are deleted and the submitted
                    // ones inserted, so three old lines and two new ones leave exactly two. An
                    // empty Details leaves the sheet with no lines and sheet_amt 0.
                    cmd2.CommandText = "DELETE FROM t_pm_sheet_detail WHERE sheet_no = @sheet_no ";
                    cmd2.Parameters.Clear();
                    cmd2.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no", model.sheet_no) {SqlDbType = SqlDbType.VarChar, Size = 20 }
                        });
                    cmd2.ExecuteNonQuery();

                    foreach (var detail in model.Details)
                    {
                        cmd2.CommandText = @"INSERT INTO t_pm_sheet_detail ( sheet_no, item_no, large_qty,real_qty, valid_price, sub_amt, other3) 
                                        VALUES ( @sheet_no, @item_no, @large_qty,@real_qty, @valid_price, @sub_amt, @other3 )";
                        cmd2.Parameters.Clear();
                        cmd2.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@item_no", detail.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@large_qty", detail.large_qty) { Size = 20, SqlDbType = SqlDbType.Decimal },
                        new SqlParameter("@real_qty", detail.real_qty) { Size = 20, SqlDbType = SqlDbType.Decimal },
                        new SqlParameter("@valid_price", detail.valid_price) { Size = 20, SqlDbType = SqlDbType.Decimal },
                        new SqlParameter("@sub_amt", detail.sub_amt) { Size = 20, SqlDbType = SqlDbType.Decimal },
                        new SqlParameter("@other3", detail.other3) { SqlDbType = SqlDbType.VarChar, Size = 20 }
                        });
                        cmd2.ExecuteNonQuery();
                    }

                    //提交事务
                    tra.Commit();

                    // Success reports the sheet number in Data.
                    return new WebResponseModel()
                    {
                        Success = true,
                        Message = "保存成功!",
                        Data = model.sheet_no
                    };
                }
                catch (Exception ex)
                {
                    //回滚事务
                    tra.Rollback();

                    Logger.Error("单据业务--要货单修改出错", ex);

                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "保存失败!"
                    };
                }
            }
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="model">要删除的单据信息</param>
        /// <returns>返回操作结果，包括执行状态和执行消息</returns>
        public WebResponseModel DeleteSheet(SheetMasterModel model)
        {
            // Only a flag of '1' blocks deletion here; unapproved and other states pass this
            // check.
            var oldModel = this._context.QueryByKey<SheetMaster>(model.sheet_no);

            if (oldModel == null)
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "删除失败，指定的数据不存在!"
                };
            }

            if (oldModel.approve_flag == "1")
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "删除失败，单据已审核!"
                };
            }

            using (SqlTransaction tra = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    SqlCommand cmd2 = tra.Connection.CreateCommand();
                    cmd2.Transaction = tra;
                    cmd2.CommandType = CommandType.Text;
                    // The statement repeats the approval and owner tests, so a sheet that is
                    // approved or owned by someone else when it runs matches no row. A NULL
                    // approve_flag also fails the <> '1' test in SQL, so that row stays and is
                    // reported as missing.
                    cmd2.CommandText = "delete from t_pm_sheet_master WHERE sheet_no = @sheet_no and approve_flag <> '1' and supcust_no = @supcust_no";
                    cmd2.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@supcust_no", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = 8 }
                        });
                    if (cmd2.ExecuteNonQuery() == 0)
                    {
                        tra.Rollback();
                        return new WebResponseModel()
                        {
                            Success = false,
                            Message = "删除失败，指定的数据不存在!"
                        };
                    }


                    // Details are removed only after the master delete has matched a row, inside
                    // the same transaction.
                    cmd2.CommandText = "DELETE FROM t_pm_sheet_detail WHERE sheet_no = @sheet_no ";
                    cmd2.Parameters.Clear();
                    cmd2.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no", model.sheet_no) {SqlDbType = SqlDbType.VarChar, Size = 20 }
                        });
                    cmd2.ExecuteNonQuery();

                    //提交事务
                    tra.Commit();

                    return new WebResponseModel()
                    {
                        Success = true,
                        Message = "保存成功!",
                        Data = model.sheet_no
                    };
                }
                catch (Exception ex)
                {
                    //回滚事务
                    tra.Rollback();

                    Logger.Error("单据业务--要货单删除出错", ex);

                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "保存失败!"
                    };
                }
            }
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="model">要审核的单据信息</param>
        /// <returns>返回操作结果，包括执行状态和执行消息</returns>
        public WebResponseModel AuditSheet(SheetMasterModel model)
        {
            // No transaction is opened here: the checks and the single UPDATE run separately, and
            // any exception along the way becomes a failure response.
            try
            {
                var oldModel = this._context.QueryByKey<SheetMaster>(model.sheet_no);

                // The stored supcust_no is trimmed before comparing, so trailing padding does not
                // fail the match, and a null value becomes an empty string that never equals a
                // non-empty OperId. Another user's sheet is reported as missing rather than
                // refused.
                if (oldModel == null || (oldModel.supcust_no ?? "").Trim() != EVMETORContext.Current.CurrentUser.OperId)
                {
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "审核失败，指定的数据不存在!"
                    };
                }

                if (oldModel.approve_flag == "1")
                {
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "审核失败，单据已审核!"
                    };
                }

                var commonService = EVMETORContext.Current.Container.Get<AlvaTo.Common.ICommonService>();
                // SheetCheck is consulted before approval; a result of 'N' stops the audit and its
                // message is returned as is.
                var checkResult = commonService.SheetCheck("YH",model.sheet_no);

                if(checkResult.result == "N")
                {
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = checkResult.message
                    };
                }

                // The UPDATE filters only on sheet_no and relies on the ownership and approval
                // checks above; work_date records the audit time.
                string whereCondiction = " UPDATE t_pm_sheet_master SET approve_flag = @approve_flag,confirm_man=@confirm_man,work_date=@work_date WHERE sheet_no = @sheet_no ";

                var param = new SqlParameter[]{
                    new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                    new SqlParameter("@approve_flag","1") { SqlDbType = SqlDbType.VarChar,Size = 1 },
                    new SqlParameter("@confirm_man","1001") { SqlDbType = SqlDbType.VarChar,Size = 4 },
                    new SqlParameter("@work_date",DateTime.Now) { SqlDbType = SqlDbType.DateTime }
                };

                // The result of ExecuteQueryAsSingle is not used; success is reported whenever the
                // call does not throw.
                _helper.ExecuteQueryAsSingle(whereCondiction, CommandType.Text, param);


                return new WebResponseModel()
                {
                    Success = true,
                    Message = "单据审核成功!"
                };
            }
            catch (Exception ex)
            {
                Logger.Error("单据业务--要货单审核出错：", ex);

                return new WebResponseModel()
                {
                    Success = false,
                    Message = "单据审核失败!"
                };
            }
        }



        /// <summary>
        /// 切换机构后获取新的价格
        /// </summary>
        /// <param name="branchNo">机构编码</param>
        /// <param name="items">商品编码字符串</param>
        /// <returns>返回商品列表</returns>
        public ReportResponseModel ChangeBranch(string branchNo, string items)
        {
            // Prices are read for the branch given by the first three characters of branchNo, so
            // '001002' uses '001'; {0} receives the item condition built below.
            string whereCondiction = @"SELECT RTRIM(t1.item_no) as item_no,RTRIM(t1.item_subno) as item_subno,t2.price,t2.sale_price,t1.purchase_spec FROM t_bd_item_info t1,t_pc_branch_price t2 
                        where t1.item_no = t2.item_no AND t2.branch_no = left(@branchNo,3) {0}";

            var param1 = new SqlParameter("@branchNo", branchNo) { SqlDbType = SqlDbType.VarChar, Size = 6 };
            var parameters = new List<SqlParameter> { param1 };

            // Each comma-separated code becomes its own parameter, so 'A,B' yields (t1.item_no =
            // @item0 or t1.item_no = @item1). An empty items string still yields one @item0
            // holding an empty string. Codes are not trimmed, so a space after a comma stays part
            // of the code.
            var itemList = items.Split(',').ToList();
            var itemConditions = new List<string>();
            for (int i = 0; i < itemList.Count; i++)
            {
                itemConditions.Add("t1.item_no = @item" + i);
                parameters.Add(new SqlParameter("@item" + i, itemList[i]) { SqlDbType = SqlDbType.VarChar, Size = 20 });
            }

            // Only parameter names are formatted into the SQL text; the item values themselves
            // stay in parameters.
            whereCondiction = string.Format(whereCondiction, itemConditions.Count > 0 ? " and (" + string.Join(" or ", itemConditions) + ")" : "");

            var dt = _helper.ExecuteQueryAsDataTable(whereCondiction, CommandType.Text, parameters.ToArray());

            // A null table maps to a count of 0 and no rows; otherwise the count is the number of
            // rows returned.
            if (dt != null)
            {
                return new ReportResponseModel(dt.Rows.Count, dt);
            }
            else
            {
                return new ReportResponseModel(0, null);
            }
        }

    }
}
