/*
 * Lists, loads, creates, edits, deletes and audits sheets whose trans_no is 'YH' in
 * t_pm_sheet_master and t_pm_sheet_detail, and looks up branch prices for items. The current
 * user's OperId serves as the branch number for every query and ownership check. All SQL runs
 * through _helper, and writes run inside one of its transactions. _context only loads the header
 * entity so that UpdateSheet, DeleteSheet and AuditSheet can check owner and approval state first.
 * A blank sheet number in GetSheetInfo yields an unsaved model marked sheet_new, which AddSheet
 * later numbers and inserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EVMETOR.Core;
using AlvaTo;
using AlvaTo.Common;
using AlvaTo.Common.BaseData;
using AlvaTo.Entities.Order;
using AlvaTo.Franchisee.Business;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Order;
using AlvaTo.Utils;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Flying;



namespace MimeLio.Bills.Business
{
    /// <summary>
    /// Each method builds parameterized SQL text and returns either a report model or a
    /// WebResponseModel. Errors inside the write methods are logged and turned into a failure
    /// response rather than rethrown.
    /// </summary>
    public class FRequisitionService : ServiceBase, IFRequisitionService
    {
        /// <summary>
        /// Used only to load the SheetMaster entity by key, before the update, delete and audit
        /// checks.
        /// </summary>
        private IDbContext _context;
        /// <summary>
        /// Runs every raw SQL statement in this class and supplies the transactions used by
        /// AddSheet, UpdateSheet and DeleteSheet.
        /// </summary>
        IDatabaseHelper _helper;

        public FRequisitionService(IDbContext context, IDatabaseHelper helper)
        {
            this._context = context;
            this._helper = helper;
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            // Conditions are read from the rules by name; each one is a string and may be null
            // when absent.
            var filter = request.Rules;

            var sheetNo = filter.GetQueryCondiction<string>("sheetNo");
            var beginDate = filter.GetQueryCondiction<string>("beginDate");
            var endDate = filter.GetQueryCondiction<string>("endDate");
            var enablePagination = filter.GetQueryCondiction<string>("EnablePagination");
            var url = filter.GetQueryCondiction<string>("Url");
            var complexFilter = filter.GetFilterQuery();
            // True only when EnablePagination is given and is not a true value; in that case the
            // page window below is widened to cover every row.
            var isPaging = (enablePagination != null) && !enablePagination.IsTrue();
            var status = filter.GetQueryCondiction<string>("status");

            #region SQL子语句
            // 通过SQL前置，实现无模型实体。
            var sSql = "";
            // The SELECT text is assigned only for these three system types; for any other type
            // the base text stays empty and only the appended filter clauses remain.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Subqueries turn the operator and branch codes into names. A null approve_flag is
                // read as '3', so it gets the same label as '3' and every value other than '0' and
                // '1'. A null order_status is read as '0'. nums numbers the rows by sheet_no. The
                // branch is matched with LIKE against the raw OperId value.
                sSql = @" select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,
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
                                 and pm.branch_no like @branch_no";
            }

            int currentPageIndex = request.PageIndex;
            int pageSize = request.PageSize;

            // With page 1 and size int.MaxValue, @begin becomes 0 * int.MaxValue + 1 = 1 and @end
            // becomes int.MaxValue, so the window takes every row.
            if (isPaging)
            {
                currentPageIndex = 1;
                pageSize = int.MaxValue;
            }

            // The logged-in user's OperId is used directly as the branch number, so a user only
            // sees sheets of their own branch.
            string branch = EVMETORContext.Current.CurrentUser.OperId;
            // Row window for the page. For example, PageIndex 3 with PageSize 20 gives @begin = 2
            // * 20 + 1 = 41 and @end = 3 * 20 = 60.
            var parameters = new SqlParameter[] {
               new SqlParameter("@branch_no", branch) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength},
               new SqlParameter("@begin", (currentPageIndex - 1) * pageSize + 1) { SqlDbType = SqlDbType.Int},
               new SqlParameter("@end", currentPageIndex * pageSize) { SqlDbType = SqlDbType.Int}
            };

            // Copied to a list so the optional filters below can append their parameters.
            var list = parameters.ToList();

            // The sheet number filter is added only when text is given; the value passes through
            // LikeQueryDefault before it is bound to the LIKE.
            if (!string.IsNullOrWhiteSpace(sheetNo))
            {
                sSql += " and sheet_no like @sheetNo  ";
                sheetNo = Utility.LikeQueryDefault(sheetNo);
                list.Add(new SqlParameter("@sheetNo", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 40 });
            }

            #endregion
            #region 因为只有日期 所以就直接字符串使用了
            // A date range is applied when either bound is non-blank. Both @beginDate and @endDate
            // always come from QueryDate, even when the caller gave only one of them.
            if (!string.IsNullOrWhiteSpace(beginDate) || !string.IsNullOrWhiteSpace(endDate))
            {
                sSql += " and oper_date BETWEEN @beginDate AND @endDate  ";
                var queryDate = new QueryDate(beginDate, endDate);
                list.Add(new SqlParameter("@beginDate", queryDate.BeginDate) { SqlDbType = SqlDbType.DateTime });
                list.Add(new SqlParameter("@endDate", queryDate.EndDate) { SqlDbType = SqlDbType.DateTime });
            }
            #endregion

            // Every WHERE clause must be appended before this call, because the text is converted
            // into its paged form here.
            sSql = sSql.StringToPagedDataSql();

            #region 执行SQL
            int total = 0;
            // The total row count comes back through the out parameter, alongside the rows of the
            // requested window.
            var rs = _helper.GetPagedDataTable(sSql, System.Data.CommandType.Text, out total, list.ToArray().CreateParameter());
            #endregion

            // total is the count of all matching rows, while rs holds only the current page.
            return new ReportResponseModel(total, rs);
        }

        /// <summary>
        /// 首页查询单子列表
        /// </summary>
        /// <returns></returns>
        public ReportResponseModel GetIndexTopData()
        {
            // 通过SQL前置，实现无模型实体。
            var sSql = "";
            // As in FindData, the query text is only set for these three system types.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Returns the ten newest sheets by oper_date for the user's branch. The branch is
                // matched with '=' rather than the LIKE used in FindData. order_status has no
                // isnull here, so a null status falls to the ELSE label.
                sSql = @"select TOP 10
                            pm.sheet_no,  --单号
                            pm.branch_no, --要货分部
                            (select branch_name 
                               from t_bd_branch_info bd where bd.branch_no = pm.branch_no
                            ) as branch_name,--名称
                            pm.d_branch_no, --配送中心
                            (select branch_name 
                               from t_bd_branch_info bd where bd.branch_no = pm.d_branch_no
                            ) as d_branch_name,--名称
                            pm.sheet_amt, --订单金额
                            CASE pm.order_status
                          WHEN '0' THEN '未配送'
                          WHEN '2' THEN '已配送'
                          ELSE '未知状态'
                            END as order_status, --订单状态
                            pm.oper_date,  --订单时间
                            pm.valid_date,  --订单有效期
                            pm.other2
                          from t_pm_sheet_master pm 
                         where pm.trans_no = 'YH' 
                           AND pm.branch_no = @branch_no
                         ORDER BY pm.oper_date desc ";
            }

            // Binds only the current user's branch; the TOP 10 limit is fixed in the SQL.
            var parameters = new SqlParameter[] {
               new SqlParameter("@branch_no", EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength}
            };

            var dt = _helper.ExecuteQueryAsDataTable(sSql, System.Data.CommandType.Text, parameters);
            // The reported total is just the number of returned rows, so it is at most 10.
            return new ReportResponseModel(dt.Rows.Count, dt);
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public SheetMasterModel GetSheetInfo(string sheetNo)
        {
            //如果单据号为空，则创建新单据
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                // A blank sheet number returns an unsaved template for the user's own branch
                // rather than querying the database.
                var model = new SheetMasterModel();
                model.branch_no = EVMETORContext.Current.CurrentUser.OperId;
                var branchService = EVMETORContext.Current.Container.Get<IBranchInfoService>();
                // The branch name is resolved through the container's IBranchInfoService so the
                // new form can show it.
                model.branch_name = branchService.GetBranchName(model.branch_no);
                // sheet_new lets the caller tell this template apart from a loaded sheet, which
                // gets false below.
                model.sheet_new = true;

                #region 订单信息初始化

                DateTime now = DateTime.Now;
                model.oper_date = now;
                // The validity date defaults to one month ahead. AddMonths clamps to the end of
                // the month, so January 31 gives the last day of February.
                model.valid_date = now.AddMonths(1);

                #endregion

                return model;
            }

            // 通过SQL前置，实现无模型实体。
            var sSql = "";
            // The lookup is limited to 'YH' sheets but, unlike the list queries, it is not
            // filtered by the user's branch.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                sSql = @"SELECT RTRIM(sheet_no) AS sheet_no,pm.order_man,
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

            var parameters = new SqlParameter[] {
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30} };

            // SingleOrDefault yields null when no row matches and throws when more than one row
            // comes back.
            var sheet = _helper.ExecuteQueryAsList<SheetMasterModel>(sSql, System.Data.CommandType.Text, parameters).SingleOrDefault();
            if (sheet == null)
            {
                // A non-blank number that matches no 'YH' sheet gives null rather than a new
                // template.
                return null;
            }

            // Marks the model as loaded, in contrast to the template branch above.
            sheet.sheet_new = false;
            return sheet;
        }

        /// <summary>
        /// 获取单据明细
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public IList<SheetDetailModel> GetDetails(string sheetNo)
        {
            // A blank sheet number returns null, not an empty list.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;

            // 通过SQL前置，实现无模型实体。
            var sSql = @"select pm.item_no,i.item_name as item_name,i.item_size as item_size,i.unit_no as unit_no,
                                pm.large_qty,pm.real_qty,pm.valid_price,sub_amt,pm.other3
                                from t_pm_sheet_detail pm
                                LEFT OUTER JOIN t_bd_item_info i ON i.item_no = pm.item_no
                                where pm.sheet_no = @sheet_no ";

            // The LEFT OUTER JOIN keeps detail rows whose item is missing from t_bd_item_info;
            // their item_name, item_size and unit_no are then null.
            var parameters = new SqlParameter[] {
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30} };

            var list = _helper.ExecuteQueryAsList<SheetDetailModel>(sSql, System.Data.CommandType.Text, parameters);
            return list;
        }

        /// <summary>
        /// 新增单据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel AddSheet(SheetMasterModel model)
        {
            // 开启事务.
            using (var tran = _helper.BeginTransaction(System.Data.IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                // Everything in this block runs inside the transaction. That includes summing
                // Details, so a null Details collection also ends in rollback and a failure
                // response.
                try
                {
                    //获取单据号
                    var commonService = EVMETORContext.Current.Container.Get<ICommonService>();
                    // The sheet number is obtained before any insert, from the 'YH' type and the
                    // branch supplied on the model. sheet_amt is then the sum of the detail
                    // sub_amt values, so no details give 0.
                    model.sheet_no = commonService.CreateSheetNo("YH", model.branch_no);
                    //合计金额
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);

                    // 创建空命令.
                    var command = tran.Connection.CreateCommand();
                    // Every command must be tied to the transaction, or it would run outside it on
                    // the same connection.
                    command.Transaction = tran;
                    command.CommandType = System.Data.CommandType.Text;

                    #region 保存订单主表

                    // 创建命令....
                    command.CommandText = @"INSERT INTO t_pm_sheet_master ( sheet_no, branch_no,d_branch_no, trans_no,db_no,order_man, oper_date,valid_date, oper_id, supcust_no,sheet_amt, approve_flag,other2,order_status,other4 ) VALUES ( @sheet_no, @branch_no,@d_branch_no, @trans_no,@db_no,@order_man, @oper_date,@valid_date, @oper_id, @supcust_no,@sheet_amt, @approve_flag,@other2,@order_status,@other4)";
                    // Parameters are cleared before each statement because the same command object
                    // is reused for the master and every detail row.
                    command.Parameters.Clear();
                    // Apart from the model fields, values are fixed: trans_no 'YH' and
                    // order_status '0' match what the list queries read, approve_flag '0' makes
                    // the sheet editable by UpdateSheet, and oper_date is the current time rather
                    // than model.oper_date.
                    command.Parameters.AddRange(new[] {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@branch_no", model.branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                        new SqlParameter("@d_branch_no", model.d_branch_no){ SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                        new SqlParameter("@trans_no", "YH") { SqlDbType = SqlDbType.VarChar, Size = 2 },
                        new SqlParameter("@db_no", "+") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@order_man", "1001") { SqlDbType = SqlDbType.VarChar, Size = 4 },
                        new SqlParameter("@oper_date", DateTime.Now) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@valid_date", model.valid_date) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@oper_id", "1001") { SqlDbType = SqlDbType.VarChar, Size = 4 },
                        new SqlParameter("@supcust_no", "") { SqlDbType = SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@sheet_amt", model.sheet_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@approve_flag","0") { SqlDbType = SqlDbType.Char, Size = 1 },
                        new SqlParameter("@other2", (object)model.other2 ?? DBNull.Value) { SqlDbType = SqlDbType.VarChar, Size = 255 },
                        new SqlParameter("@order_status","0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@other4","WEB") { SqlDbType = SqlDbType.VarChar, Size = 3 }
                    });

                    // 执行命令.
                    command.ExecuteNonQuery();
                    #endregion

                    #region 保存订单明细
                    // One INSERT runs per detail, each with the new sheet number; duplicate item
                    // numbers are inserted as separate rows.
                    foreach (var detail in model.Details)
                    {
                        command.CommandText = @"INSERT INTO t_pm_sheet_detail ( sheet_no, item_no, large_qty,real_qty, valid_price, sub_amt, other3) 
                                        VALUES ( @sheet_no, @item_no, @large_qty,@real_qty, @valid_price, @sub_amt, @other3 )";
                        command.Parameters.Clear();
                        command.Parameters.AddRange(new[] {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@item_no", detail.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@large_qty", detail.large_qty){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@real_qty", detail.real_qty){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@valid_price", detail.valid_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@sub_amt", detail.sub_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@other3", detail.other3){ SqlDbType = SqlDbType.VarChar, Size = 20 }
                    });

                        // 执行命令.
                        command.ExecuteNonQuery();
                    }
                    #endregion

                    // 提交事务.
                    tran.Commit();
                    // The caller receives the generated sheet number in Data after the commit.
                    return new WebResponseModel { Success = true, Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    // 发生异常业务回退.
                    tran.Rollback();
                    // The exception is logged with an empty message, and the caller gets only a
                    // generic error text.
                    Logger.Error(ex, "");
                    return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                }
            }
        }

        /// <summary>
        /// 修改单据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel UpdateSheet(SheetMasterModel model)
        {
            // The stored header, not the submitted model, decides whether the edit is allowed.
            var hwmaster = _context.QueryByKey<SheetMaster>(model.sheet_no, false);
            // Ownership check: a null stored branch_no counts as empty, and the trimmed value must
            // equal the user's OperId; a mismatch is reported the same way as a missing sheet.
            if (hwmaster == null || (hwmaster.branch_no ?? "").Trim() != EVMETORContext.Current.CurrentUser.OperId)
            {
                return new WebResponseModel { Success = false, Message = "修改失败，指定的数据不存在!" };
            }
            // Only sheets with approve_flag exactly '0' can be edited. This is stricter than
            // DeleteSheet, which blocks only '1'.
            if (hwmaster.approve_flag != "0")
            {
                return new WebResponseModel { Success = false, Message = "修改失败，单据已审核!" };
            }
            // The header update, the detail delete and the reinserts commit or roll back together.
            using (var tran = _helper.BeginTransaction(System.Data.IsolationLevel.ReadCommitted) as SqlTransaction)
            {

                try
                {
                    //合计金额
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);

                    // 创建空命令.
                    var command = tran.Connection.CreateCommand();
                    command.Transaction = tran;
                    command.CommandType = System.Data.CommandType.Text;

                    #region 修改头部
                    // 创建命令....
                    command.CommandText = @"UPDATE t_pm_sheet_master SET valid_date=@valid_date,sheet_amt = @sheet_amt, d_branch_no=@d_branch_no, other2=@other2 WHERE sheet_no = @sheet_no";

                    // Only valid_date, the recomputed sheet_amt, d_branch_no and other2 change;
                    // owner, dates and status in the header stay as stored.
                    command.Parameters.AddRange(new[] {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@sheet_amt",model.sheet_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@valid_date", model.valid_date) { SqlDbType = SqlDbType.DateTime },   
                        new SqlParameter("@d_branch_no",model.d_branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },                     
                        new SqlParameter("@other2", (object)model.other2 ?? DBNull.Value) { SqlDbType = SqlDbType.VarChar, Size = 60 }
                    });
                    // 执行命令.
                    command.ExecuteNonQuery();
                    #endregion

                    #region 修改明细
                    // All existing detail rows are deleted and the submitted ones reinserted, so
                    // Details must hold the full new list. An empty list leaves the sheet with no
                    // details and an amount of 0.
                    command.CommandText = @"DELETE FROM t_pm_sheet_detail WHERE sheet_no = @sheet_no ";
                    command.Parameters.Clear();
                    command.Parameters.AddRange(new[] {
                        new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 }
                    });
                    // 执行命令.
                    command.ExecuteNonQuery();

                    // Same per-row insert as in AddSheet, reusing the command with cleared
                    // parameters.
                    foreach (var detail in model.Details)
                    {
                        command.CommandText = @"INSERT INTO t_pm_sheet_detail ( sheet_no, item_no, large_qty,real_qty, valid_price, sub_amt, other3) 
                                        VALUES ( @sheet_no, @item_no, @large_qty,@real_qty, @valid_price, @sub_amt, @other3 )";
                        command.Parameters.Clear();
                        command.Parameters.AddRange(new[] {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@item_no", detail.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@large_qty", detail.large_qty){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@real_qty", detail.real_qty){ SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@valid_price", detail.valid_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@sub_amt", detail.sub_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@other3", detail.other3){ SqlDbType = SqlDbType.VarChar, Size = 20 }
                    });

                        // 执行命令.
                        command.ExecuteNonQuery();
                    }
                    #endregion

                    // 提交事务.
                    tran.Commit();
                    // The sheet number is returned in Data, as in AddSheet.
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.sheet_no };
                    
                }
                catch (Exception ex)
                {
                    // 发生异常业务回退.
                    tran.Rollback();
                    // Any failure in the block, including a null Details, rolls back all three
                    // steps before this failure response.
                    Logger.Error("单据业务--要货单修改出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    tran.Dispose();
                }
            }


        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel DeleteSheet(SheetMasterModel model)
        {
            // The header is loaded first so that ownership and approval can be checked before
            // deleting.
            var hwmaster = _context.QueryByKey<SheetMaster>(model.sheet_no, false);
            if (hwmaster == null || (hwmaster.branch_no ?? "").Trim() != EVMETORContext.Current.CurrentUser.OperId)
            {
                return new WebResponseModel { Success = false, Message = "删除失败，指定的数据不存在!" };
            }
            // Only approve_flag '1' blocks deletion, so '0', '3' and any other value may be
            // deleted.
            if (hwmaster.approve_flag == "1")
            {
                return new WebResponseModel { Success = false, Message = "删除失败，单据已审核!" };
            }
            using (var tran = _helper.BeginTransaction(System.Data.IsolationLevel.ReadCommitted) as SqlTransaction)
            {

                try
                {
                    // 创建空命令.
                    var command = tran.Connection.CreateCommand();
                    command.Transaction = tran;
                    command.CommandType = System.Data.CommandType.Text;

                    #region 删除头部
                    // 创建命令....
                    command.CommandText = @"delete from t_pm_sheet_master WHERE sheet_no = @sheet_no and approve_flag <> '1'";

                    // The DELETE repeats the approve_flag <> '1' guard in SQL, so a sheet approved
                    // after the check above keeps its header row.
                    command.Parameters.AddRange(new[] {
                        new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 }});
                    // 执行命令.
                    command.ExecuteNonQuery();
                    #endregion

                    #region 删除明细
                    // Detail rows are deleted in the same transaction after the header, so both
                    // deletions commit or roll back together.
                    command.CommandText = @"DELETE FROM t_pm_sheet_detail WHERE sheet_no = @sheet_no ";
                    command.Parameters.Clear();
                    command.Parameters.AddRange(new[] {
                        new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 }
                    });
                    // 执行命令.
                    command.ExecuteNonQuery();
                    #endregion

                    // 提交事务.
                    tran.Commit();
                    // On success the deleted sheet number is returned in Data.
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.sheet_no };

                }
                catch (Exception ex)
                {
                    // 发生异常业务回退.
                    tran.Rollback();
                    Logger.Error("单据业务--要货单删除出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    tran.Dispose();
                }
            }
        }

        /// <summary>
        /// 审核单据.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel AuditSheet(SheetMasterModel model)
        {
            // The whole audit, checks included, is inside one try, so any exception becomes a
            // failure response. The update itself runs without a transaction.
            try
            {
                var hwmaster = _context.QueryByKey<SheetMaster>(model.sheet_no, false);
                // The same ownership rule as UpdateSheet: the trimmed stored branch must equal the
                // user's OperId.
                if (hwmaster == null || (hwmaster.branch_no ?? "").Trim() != EVMETORContext.Current.CurrentUser.OperId)
                {
                    return new WebResponseModel { Success = false, Message = "审核失败，指定的数据不存在!" };
                }
                // A sheet already at '1' is rejected; any other flag value may be audited.
                if (hwmaster.approve_flag == "1")
                {
                    return new WebResponseModel { Success = false, Message = "审核失败，单据已审核!" };
                }
                var commonService = EVMETORContext.Current.Container.Get<ICommonService>();
                // The shared sheet check for type 'YH' runs before approval; a result of "N" stops
                // the audit and passes its message back to the caller.
                var checkResult = commonService.SheetCheck("YH", model.sheet_no);
                if (checkResult.result == "N")
                {
                    return new WebResponseModel { Success = false, Message = checkResult.message };
                }
                var sSql = " UPDATE t_pm_sheet_master SET approve_flag = @approve_flag,confirm_man=@confirm_man,work_date=@work_date WHERE sheet_no = @sheet_no ";
                // Approval sets the flag to '1', records the fixed confirm_man '1001' and stamps
                // work_date with the current time.
                var parameters = new SqlParameter[] {
               new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
               new SqlParameter("@approve_flag", "1") { SqlDbType = SqlDbType.VarChar, Size = 1 },
               new SqlParameter("@confirm_man", "1001") { SqlDbType = SqlDbType.VarChar, Size = 4 },
               new SqlParameter("@work_date", DateTime.Now) { SqlDbType = SqlDbType.DateTime }
            };
                // The UPDATE runs through ExecuteQueryAsSingle, and its result is not used.
                _helper.ExecuteQueryAsSingle(sSql, System.Data.CommandType.Text, parameters);
                return new WebResponseModel { Success = true, Message = "单据审核成功!" };
            }
            catch (Exception ex)
            {
                // Errors are logged with context and reported with a generic failure message.
                Logger.Error("单据业务--要货单审核出错：", ex);
                return new WebResponseModel { Success = false, Message = "单据审核失败!" };
            }
        }

        /// <summary>
        /// Returns item numbers, sub numbers, purchase spec and the branch prices for the given
        /// comma-separated items in one branch.
        /// </summary>
        public ReportResponseModel ChangeBranch(string branchNo, string items)
        {
            // Only the first three characters of branchNo are compared with
            // t_pc_branch_price.branch_no. The {0} placeholder receives the IN clause built below.
            var sSql = @"SELECT RTRIM(t1.item_no) as item_no,RTRIM(t1.item_subno) as item_subno,t2.price,t2.sale_price,t1.purchase_spec FROM t_bd_item_info t1,t_pc_branch_price t2 
                        where t1.item_no = t2.item_no AND t2.branch_no = left(@branchNo,3) {0}";
            // A null items string throws here, outside any try. An empty string splits into one
            // empty entry, which yields IN (@item0) bound to ''.
            var itemList = items.Split(',').ToList();
            var parameters = new List<SqlParameter> {
               new SqlParameter("@branchNo", branchNo) { SqlDbType = SqlDbType.VarChar, Size = 6}
            };
            var itemNames = new List<string>();
            // Each item gets its own parameter, named by index, so no item text is placed in the
            // SQL. For example, "A,B" binds @item0 = 'A' and @item1 = 'B'.
            for (int i = 0; i < itemList.Count; i++)
            {
                var name = "@item" + i;
                itemNames.Add(name);
                parameters.Add(new SqlParameter(name, itemList[i]) { SqlDbType = SqlDbType.VarChar, Size = 20 });
            }
            // For two items the clause is " and t1.item_no in (@item0,@item1)". Duplicate items
            // only repeat a value in the list and do not duplicate result rows.
            sSql = string.Format(sSql, " and t1.item_no in (" + string.Join(",", itemNames) + ")");


            var dt = _helper.ExecuteQueryAsDataTable(sSql, System.Data.CommandType.Text, parameters.ToArray());
            // A null table is reported as a zero count with no data, rather than being
            // dereferenced.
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
