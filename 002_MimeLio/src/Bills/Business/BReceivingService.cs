/*
 * Handles receiving sheets, which are trans_no 'PI' rows in t_pm_sheet_master with their item
 * lines in t_pm_sheet_detail: search, load, create, edit, approve and delete, plus lookups for
 * branch prices and open purchase orders ('PO'). Reads build parameterized SQL, set the query text
 * only for the ISSYYTPROV3, ISSYYTV3 and ISSZMV10 system types, and pass it to the IDatabaseHelper
 * for paged or plain results. Writes that touch both tables use one SqlCommand inside a
 * ReadCommitted transaction and clear its parameters between statements; any exception becomes a
 * rollback and a failed WebResponseModel. Edit, approve and delete first load the master through
 * the IDbContext and refuse to act on a missing or already approved sheet. A sheet is created with
 * approve_flag '0', and approval sets it to '1', after which it can no longer be edited or
 * deleted. The detail fields num2 and num3 map to send_qty and sale_price both when lines are
 * written and when they are read back.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Collections.Generic;

using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo;
using AlvaTo.Models;
using AlvaTo.Entities;
using AlvaTo.Entities.Order;
using AlvaTo.Utils;
using AlvaTo.Common;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Order;
using AlvaTo.Models.Sys;
using AlvaTo.Common.BaseData;
using AlvaTo.Bills.Business;
using EVMETOR.Core.Data.Flying;

namespace MimeLio.Bills.Business
{
    /// <summary>
    /// 收货单业务
    /// </summary>
    public class BReceivingService : ServiceBase, IBReceivingService
    {
        /// <summary>
        /// Used only for key lookups of the SheetMaster row before update, approve and delete.
        /// </summary>
        private IDbContext _context;
        /// <summary>
        /// Runs all raw SQL here: paged and plain queries and the approval update; it also opens
        /// the transactions whose connection the write methods reuse.
        /// </summary>
        private IDatabaseHelper _helper;

        public BReceivingService(IDbContext context, IDatabaseHelper helper)
        {
            this._context = context;
            this._helper = helper;
        }
        /// <summary> 
        /// 按条件查询单据
        /// </summary>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            // Search rules are read by name; sheetNo and the dates narrow the query only when they
            // are not blank.
            IList<CondictionRule> rules = request.Rules;
            //单号
            string sheetNo = rules.GetQueryCondiction<string>("sheetNo");
            //开始日期
            string beginDate = rules.GetQueryCondiction<string>("beginDate");
            //结束日期
            string endDate = rules.GetQueryCondiction<string>("endDate");
            //分页启用状态
            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            string url = rules.GetQueryCondiction<string>("Url");
            string filters = rules.GetFilterQuery();
            // If EnablePagination is supplied and is not true, isEnablePagination becomes true and
            // the block below fetches every row as one page. If the rule is absent, the value
            // stays false and the request's page index and size apply.
            bool isEnablePagination = enablePagination != null && !enablePagination.IsTrue();
            //订单状态
            string status = rules.GetQueryCondiction<string>("status");

            string sql = "";
            // The sale_way code is mapped to a display name, and operator and branch names come
            // from correlated subqueries. A null approve_flag is shown as 已删除, and relate_sheet_no
            // is returned as an empty string in the list. The branch LIKE limits the rows to the
            // current user's sheet branch range.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3
                || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3
                || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                sql = @" select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,
                        RTRIM(sheet_no) AS sheet_no,RTRIM(pm.supcust_no) as supcust_no,
                                s.sup_name as supcust_name,
                                s.sale_way,case s.sale_way when 'A' then '购销' when 'B' then '代销' when 'C' then '联营' 
                                when 'D' then '租赁' when 'E' then '自产' when 'F' then '扣率代销' end as sale_way_name,
                                pm.oper_id,(select oper_name from t_sys_operator o where o.oper_id = pm.oper_id) as oper_name,
                                pm.confirm_man,(select oper_name from t_sys_operator o where o.oper_id = pm.confirm_man ) as confirm_name,
                                pm.valid_date,pm.oper_date,pm.work_date,pm.branch_no,
                                (select branch_name from t_bd_branch_info b where b.branch_no = pm.branch_no ) as branch_name,
                                pm.approve_flag,(case isnull(pm.approve_flag,'3') when  '0'  then '未审核'
                                when  '1'  then '已审核' 
                                when  '3'  then '已删除' 
                                else  '已删除'  end) as approve_flagName,
                                pm.other1 ,pm.voucher_no,pm.sheet_amt,'' as relate_sheet_no
                            FROM  t_pm_sheet_master pm 
                            LEFT OUTER JOIN t_bd_supcust_info AS s ON s.supcust_no = pm.supcust_no           
                            WHERE pm.trans_no = 'PI' and pm.branch_no like @branch_no ";
            }

            //分页查询
            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;
            // Worked case: pageIndex 3 and pageSize 20 give @begin 41 and @end 60. With pagination
            // switched off, pageIndex 1 and int.MaxValue give @begin 1 and @end int.MaxValue, and
            // 1 * int.MaxValue stays within int range.
            if (isEnablePagination)
            {
                pageIndex = 1;
                pageSize = int.MaxValue;
            }
            // The user's SheetBranch goes through Utility.LikeQueryDefault because it is compared
            // with LIKE, and the parameter size follows the configured branch length.
            string branchNo =  Utility.LikeQueryDefault(EVMETORContext.Current.CurrentUser.SheetBranch);
            SqlParameter[] parms ={
                                      new SqlParameter("@branch_no",branchNo) { SqlDbType = SqlDbType.VarChar,Size= SystemJoinContext.Current.BranchLength},
                                      new SqlParameter("@begin", (pageIndex-1)*pageSize + 1)  { SqlDbType = SqlDbType.Int},
                                      new SqlParameter("@end", pageIndex*pageSize)  { SqlDbType = SqlDbType.Int}
                                  };
            var plist = parms.ToList();


            //查询单据
            if (!string.IsNullOrWhiteSpace(sheetNo))
            {
                // Filters are appended after the base WHERE and joined with and. The sheet number
                // also goes through LikeQueryDefault for a LIKE match.
                sql += " and sheet_no like @sheetNo  ";
                sheetNo = Utility.LikeQueryDefault(sheetNo);
                plist.Add(new SqlParameter("@sheetNo", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 40 });
            }

            //查询订单日期
            if (!string.IsNullOrWhiteSpace(beginDate) || !string.IsNullOrWhiteSpace(endDate))
            {
                // Either date on its own adds the range; QueryDate turns the two strings into the
                // DateTime values that BETWEEN uses.
                sql += " and oper_date BETWEEN @beginDate AND @endDate  ";
                QueryDate date = new QueryDate(beginDate, endDate);
                plist.Add(new SqlParameter("@beginDate", date.BeginDate) { SqlDbType = SqlDbType.DateTime });
                plist.Add(new SqlParameter("@endDate", date.EndDate) { SqlDbType = SqlDbType.DateTime });
            }
            // Paging is applied only after every filter has been appended, so the nums row numbers
            // are assigned over the filtered rows.
            sql = Utility.StringToPagedDataSql(sql);
            int total = 0;
            // The total comes back through the out parameter and is returned together with the
            // page's rows.
            DataTable dr = _helper.GetPagedDataTable(sql, CommandType.Text,out total, Utility.CreateParameter(plist.ToArray()));
            return new ReportResponseModel(total, dr);
        }
        /// <summary>
        /// 获取收货单信息
        /// </summary>
        public SheetMasterModel GetSheetInfo(string sheetNo)
        {
            // A blank number means a new sheet. The method returns a model holding the current
            // operator's id and name, the current time as oper_date and sheet_new true, without
            // reading the sheet tables.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                SheetMasterModel sheet = new SheetMasterModel();
                sheet.oper_id = EVMETORContext.Current.CurrentUser.OperId;
                //获取操作员名称
                IOperatorService ioperatorService = EVMETORContext.Current.Container.Get<IOperatorService>();
                sheet.oper_name = ioperatorService.GetOperatorName(sheet.oper_id);

                sheet.sheet_new = true;
                DateTime oper_date = DateTime.Now;
                sheet.oper_date = oper_date;//操作日期
                return sheet;
            }

            string sql = "";
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3
                || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3
                || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Only sheets with other4 = 'WEB', the marker AddSheet writes, are found, so a
                // number whose row has any other other4 value returns null.
                sql = @"SELECT RTRIM(sheet_no) AS sheet_no,RTRIM(pm.supcust_no) as supcust_no,
                                s.sup_name as supcust_name,
                                s.sale_way,case s.sale_way when 'A' then '购销' when 'B' then '代销' when 'C' then '联营' 
                                when 'D' then '租赁' when 'E' then '自产' when 'F' then '扣率代销' end as sale_way_name,
                                pm.oper_id,(select oper_name from t_sys_operator o where o.oper_id = pm.oper_id) as oper_name,
                                pm.confirm_man,(select oper_name from t_sys_operator o where o.oper_id = pm.confirm_man ) as confirm_name,
                                pm.valid_date,pm.oper_date,pm.work_date,pm.branch_no,
                                (select branch_name from t_bd_branch_info b where b.branch_no = pm.branch_no ) as branch_name,
                                pm.approve_flag,pm.other1 ,pm.voucher_no,pm.sheet_amt,pm.relate_sheet_no
                            FROM  t_pm_sheet_master pm 
                            LEFT OUTER JOIN t_bd_supcust_info AS s ON s.supcust_no = pm.supcust_no
                            WHERE ( pm.trans_no = 'PI' and pm.other4 = 'WEB' and pm.sheet_no = @sheet_no ) ";
            }
            // SingleOrDefault gives null when no row matches and throws if more than one row
            // matches the number.
            SheetMasterModel m = _helper.ExecuteQueryAsList<SheetMasterModel>(sql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 }).SingleOrDefault();
            if (m == null)
            {
                return null;
            }
            // sheet_new false marks a sheet loaded from the database, as opposed to the blank
            // model above.
            m.sheet_new = false;
            return m;
        }

        /// <summary>
        /// 获取收货单商品明细
        /// </summary>
        public IList<SheetDetailModel> GetDetails(string sheetNo)
        {
            // Blank input returns null rather than an empty list.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            string sql = "";
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3
                || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3
                || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // num2 is send_qty and num3 is the line's sale_price. sale_amount is (real_qty +
                // send_qty) times that price. total_tax backs the tax out of a tax-inclusive
                // sub_amt: sub_amt 113 with tax 0.13 gives 13. profit_rate is 0 when valid_price
                // is 0 and otherwise uses the item's sale_price from t_bd_item_info. If the
                // bi_profit_price setting is '0', the rate is sale_price / valid_price - 1. Any
                // other setting gives (sale_price - valid_price) / sale_price, or 0 when the item
                // price is 0. With item price 12 and valid_price 10 these are 0.2 and about 0.167.
                sql = @"SELECT RTRIM(pm.item_no) AS item_no,i.item_subno,i.item_name, i.item_size,i.unit_no,pm.large_qty,pm.real_qty,pm.send_qty as num2,
                                pm.valid_price,pm.sub_amt,pm.sale_price as num3, (pm.real_qty+pm.send_qty)*pm.sale_price as sale_amount,
                                pm.tax,(pm.sub_amt*pm.tax/(1+pm.tax)) as total_tax,
                                case pm.valid_price when 0 then 0 
	                                else case (select sys_var_value from t_sys_system where sys_var_id = 'bi_profit_price') 
			                                when '0' then case pm.valid_price when 0 then 1 else i.sale_price/pm.valid_price - 1 end
		                                else case i.sale_price when 0 then 0 else (i.sale_price - pm.valid_price)/i.sale_price end end 
                                end as profit_rate
                                FROM  t_pm_sheet_detail pm 
                                left join t_bd_item_info i on  pm.item_no = i.item_no 
                                where pm.sheet_no = @sheet_no ";
            }

            // The left join keeps lines whose item_no has no row in t_bd_item_info; their item
            // columns come back null.
            IList<SheetDetailModel> m = _helper.ExecuteQueryAsList<SheetDetailModel>(sql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 });
            return m;
        }

        /// <summary>
        /// 新增单据
        /// </summary>
        public WebResponseModel AddSheet(SheetMasterModel model)
        {
            //开启事务
            using (SqlTransaction tran = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    // The sheet number is generated from the 'PI' type and the model's branch
                    // before any insert. sheet_amt is recomputed as the sum of the lines' sub_amt,
                    // replacing any value the caller sent. A null Details list makes Sum throw,
                    // which ends in the catch below.
                    ICommonService commonService = EVMETORContext.Current.Container.Get<ICommonService>();
                    model.sheet_no = commonService.CreateSheetNo("PI", model.branch_no);
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);

                    // The command is bound to the transaction, so the master insert and all detail
                    // inserts commit or roll back together.
                    SqlCommand cmd = tran.Connection.CreateCommand();
                    cmd.Transaction = tran;
                    cmd.CommandType = CommandType.Text;
                    // A new sheet starts unapproved, with approve_flag '0' and order_status '0'.
                    // oper_date and oper_id come from the current time and user, not from the
                    // model. The row is tagged other4 'WEB', which GetSheetInfo filters on.
                    cmd.CommandText =
                        @"INSERT INTO t_pm_sheet_master ( sheet_no, branch_no,trans_no,db_no, oper_date, oper_id, supcust_no,sheet_amt, approve_flag,other1,voucher_no,order_status,other4 ) VALUES ( @sheet_no, @branch_no, @trans_no,@db_no, @oper_date, @oper_id, @supcust_no,@sheet_amt, @approve_flag, @other1,@voucher_no,@order_status,@other4)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[] {                    
                            new SqlParameter("@sheet_no",model.sheet_no){SqlDbType = SqlDbType.VarChar,Size=20},
                            new SqlParameter("@branch_no",model.branch_no){SqlDbType = SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                            new SqlParameter("@trans_no","PI"){SqlDbType = SqlDbType.VarChar,Size=2},   
                            new SqlParameter("@db_no","+"){SqlDbType = SqlDbType.VarChar,Size=1},                        
                            new SqlParameter("@oper_date",DateTime.Now){SqlDbType = SqlDbType.DateTime},
                            new SqlParameter("@oper_id",EVMETORContext.Current.CurrentUser.OperId){SqlDbType = SqlDbType.VarChar,Size=4},
                            new SqlParameter("@supcust_no",model.supcust_no){SqlDbType = SqlDbType.VarChar,Size=8},
                            new SqlParameter("@sheet_amt",model.sheet_amt){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@approve_flag","0"){SqlDbType = SqlDbType.Char,Size=1},
                            new SqlParameter("@other1",model.other1){SqlDbType = SqlDbType.VarChar,Size=255},
							new SqlParameter("@voucher_no",model.voucher_no){SqlDbType = SqlDbType.VarChar,Size=20},
                            new SqlParameter("@order_status","0"){SqlDbType = SqlDbType.VarChar,Size=1},
                            new SqlParameter("@other4","WEB"){SqlDbType = SqlDbType.VarChar,Size=3}
                        });
                    cmd.ExecuteNonQuery();
                    // The same command is reused for each line, and clearing the parameters leaves
                    // exactly one set of the line's values per execution. An empty Details list
                    // inserts only the master row, with sheet_amt 0.
                    foreach (var t in model.Details)
                    {
                        cmd.CommandText =
                        @"INSERT INTO t_pm_sheet_detail ( sheet_no, item_no, large_qty,real_qty, send_qty,valid_price, sub_amt,sale_price,tax) 
                                        VALUES ( @sheet_no, @item_no, @large_qty, @real_qty, @num2, @valid_price, @sub_amt, @num3, @tax )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new SqlParameter[] {
                            new SqlParameter("@sheet_no",model.sheet_no){SqlDbType = SqlDbType.VarChar,Size=20},
                            new SqlParameter("@item_no",t.item_no){SqlDbType = SqlDbType.VarChar,Size=20},
                            new SqlParameter("@large_qty",t.large_qty){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@real_qty",t.real_qty){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@num2",t.num2){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@valid_price",t.valid_price){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@sub_amt",t.sub_amt){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@num3",t.num3){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@tax",t.tax){SqlDbType = SqlDbType.Decimal,Size=20}
                        });
                        cmd.ExecuteNonQuery();
                    }
                    // Commit runs only after every line has been inserted, and the generated sheet
                    // number is returned as Data.
                    tran.Commit();

                    return new WebResponseModel()
                    {
                        Success = true,
                        Data = model.sheet_no
                    };
                }
                catch (Exception ex)
                {
                    // Any failure, including in sheet-number generation, is rolled back and
                    // logged; the caller gets only a generic message.
                    tran.Rollback();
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
        public WebResponseModel UpdateSheet(SheetMasterModel model)
        {
            // The lookup and checks run before the transaction opens. Only an approve_flag of
            // exactly "0" may be edited; null or any other value is refused as approved.
            SheetMaster sheetMaster = _context.QueryByKey<SheetMaster>(model.sheet_no, false);
            if (sheetMaster == null)
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "修改失败，指定的数据不存在!"
                };
            }
            if (sheetMaster.approve_flag != "0")
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "修改失败，单据已审核!"
                };
            }
            //开启事务
            using (SqlTransaction tran = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {

                try
                {
                    // sheet_amt is recomputed from the lines in the same way as in AddSheet.
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);
                    SqlCommand cmd = tran.Connection.CreateCommand();
                    cmd.Transaction = tran;
                    cmd.CommandType = CommandType.Text;
                    // Only branch_no, sheet_amt and other1 change on the master; the supplier,
                    // voucher and dates keep their stored values. The command is new, so its
                    // parameter list is empty before this AddRange.
                    cmd.CommandText = @"UPDATE t_pm_sheet_master SET branch_no = @branch_no,sheet_amt = @sheet_amt, other1 = @other1 WHERE sheet_no = @sheet_no";
                    cmd.Parameters.AddRange(new SqlParameter[] {
                            new SqlParameter("@sheet_no",model.sheet_no){SqlDbType = SqlDbType.VarChar,Size=20},
                            new SqlParameter("@sheet_amt",model.sheet_amt){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@branch_no",model.branch_no){SqlDbType = SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                            new SqlParameter("@other1",model.other1){SqlDbType = SqlDbType.VarChar,Size=255}
                    });
                    cmd.ExecuteNonQuery();
                    //清空收货单子表
                    cmd.CommandText = @"DELETE FROM t_pm_sheet_detail WHERE sheet_no = @sheet_no ";
                    // Lines are replaced as a whole: every detail row of the sheet is deleted,
                    // then each model line is inserted again. A line left out of the model is
                    // therefore removed.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[] {new SqlParameter("@sheet_no",model.sheet_no){SqlDbType = SqlDbType.VarChar,Size=20}});
                    cmd.ExecuteNonQuery();


                    foreach (var t in model.Details)
                    {
                        cmd.CommandText = @"INSERT INTO t_pm_sheet_detail ( sheet_no, item_no, large_qty,real_qty, send_qty,valid_price, sub_amt,sale_price,tax) 
                                        VALUES ( @sheet_no, @item_no, @large_qty, @real_qty, @num2, @valid_price, @sub_amt, @num3, @tax )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new SqlParameter[] {
                            new SqlParameter("@sheet_no",model.sheet_no){SqlDbType = SqlDbType.VarChar,Size=20},
                             new SqlParameter("@item_no",t.item_no){SqlDbType = SqlDbType.VarChar,Size=20},
                            new SqlParameter("@large_qty",t.large_qty){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@real_qty",t.real_qty){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@num2",t.num2){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@valid_price",t.valid_price){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@sub_amt",t.sub_amt){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@num3",t.num3){SqlDbType = SqlDbType.Decimal,Size=20},
                            new SqlParameter("@tax",t.tax){SqlDbType = SqlDbType.Decimal,Size=20}
                        });
                        cmd.ExecuteNonQuery();
                    }
                    // The sheet number is returned unchanged, because editing never renumbers a
                    // sheet.
                    tran.Commit();

                    return new WebResponseModel()
                    {
                        Success = true,
                        Message = "保存成功!",
                        Data = model.sheet_no
                    };
                }
                catch (Exception ex)
                {
                    // The rollback undoes the master update, the removal of the old lines and any
                    // new lines already inserted.
                    tran.Rollback();
                    Logger.Error("单据业务--收货单修改出错", ex);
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
        public WebResponseModel AuditSheet(SheetMasterModel model)
        {
            try
            {
                // Unlike UpdateSheet, only a flag of exactly "1" blocks approval, so "0", null or
                // any other value goes on to the check.
                SheetMaster sheetMaster = _context.QueryByKey<SheetMaster>(model.sheet_no, false);
                if (sheetMaster == null)
                {
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "单据审核失败，指定的数据不存在!"
                    };
                }
                if (sheetMaster.approve_flag == "1")
                {
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "单据审核失败，单据已审核!"
                    };
                }
                ICommonService commonService = EVMETORContext.Current.Container.Get<ICommonService>();
                //校验单据是否能保存
                SheetApproveCheckModel approveModel = commonService.SheetCheck("PI", model.sheet_no);
                if (approveModel.result == "N")
                {
                    return new WebResponseModel { Success = false, Message = approveModel.message };
                }
                // Approval sets the flag to '1', records the current operator as confirm_man and
                // the current time as work_date. It is a single statement keyed on sheet_no and
                // runs without an explicit transaction.
                string sql = " UPDATE t_pm_sheet_master SET approve_flag = @approve_flag,confirm_man=@confirm_man,work_date=@work_date WHERE sheet_no = @sheet_no ";
                {
                    SqlParameter[] parms = new SqlParameter[]{
                        new SqlParameter("@sheet_no",model.sheet_no){SqlDbType = SqlDbType.VarChar,Size=20},
                        new SqlParameter("@approve_flag","1"){SqlDbType = SqlDbType.VarChar,Size=1},
                        new SqlParameter("@confirm_man",EVMETORContext.Current.CurrentUser.OperId){SqlDbType = SqlDbType.VarChar,Size=4},
                        new SqlParameter("@work_date", DateTime.Now) {SqlDbType = SqlDbType.DateTime}
                    };
                    // The returned value of ExecuteQueryAsSingle is not used.
                    _helper.ExecuteQueryAsSingle(sql, CommandType.Text, parms);
                }
                return new WebResponseModel()
                {
                    Success = true,
                    Message = "单据审核成功!"
                };
            }
            catch (Exception ex)
            {
                // Exceptions from the lookup, SheetCheck or the update all end here as a logged,
                // generic failure.
                Logger.Error("单据业务--收货单审核出错：", ex);
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "单据审核失败!"
                };
            }
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        public WebResponseModel DeleteSheet(SheetMasterModel model)
        {
            // Deletion is refused up front when the sheet is missing or its flag is "1"; any other
            // flag, null included, gets through.
            SheetMaster sheetMaster = _context.QueryByKey<SheetMaster>(model.sheet_no, false);
            if (sheetMaster == null)
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "删除失败，指定的数据不存在!"
                };
            }
            if (sheetMaster.approve_flag == "1")
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "删除失败，单据已审核!"
                };
            }
            //开启事务
            using (SqlTransaction tran = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    SqlCommand cmd = tran.Connection.CreateCommand();
                    cmd.Transaction = tran;
                    cmd.CommandType = CommandType.Text;
                    // The delete repeats the approval test in its WHERE clause, so a sheet
                    // approved after the check above matches no row.
                    cmd.CommandText = @"delete from t_pm_sheet_master WHERE sheet_no = @sheet_no and (approve_flag <> '1' or approve_flag is null)";
                    cmd.Parameters.AddRange(new SqlParameter[] {
                            new SqlParameter("@sheet_no",model.sheet_no){SqlDbType = SqlDbType.VarChar,Size=20}
                        });
                    // Zero affected rows is reported as already approved; the transaction is
                    // rolled back and the detail rows stay in place.
                    if (cmd.ExecuteNonQuery() == 0)
                    {
                        tran.Rollback();
                        return new WebResponseModel()
                        {
                            Success = false,
                            Message = "删除失败，单据已审核!"
                        };
                    }

                    // Detail rows are deleted only after the master row is gone, inside the same
                    // transaction.
                    cmd.CommandText = @"DELETE FROM t_pm_sheet_detail WHERE sheet_no = @sheet_no ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[] {new SqlParameter("@sheet_no",model.sheet_no){SqlDbType = SqlDbType.VarChar,Size=20}});
                    cmd.ExecuteNonQuery();
                    tran.Commit();

                    return new WebResponseModel()
                    {
                        Success = true,
                        Message = "保存成功!",
                        Data = model.sheet_no
                    };
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    Logger.Error("单据业务--收货单删除出错", ex);
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "保存失败!"
                    };
                }
            }
        }

        /// <summary>
        /// 切换门店的时候，重新获取商品信息和价格信息
        /// </summary>
        public ReportResponseModel ChangeBranch(string branchNo, string items)
        {
            // {0} receives the item filter built below. Branch prices are matched on the first
            // three characters of branchNo.
            string sql = @"SELECT RTRIM(t1.item_no) as item_no,RTRIM(t1.item_subno) as item_subno,t2.price,t2.sale_price FROM t_bd_item_info t1,t_pc_branch_price t2 
                        where t1.item_no = t2.item_no AND t2.branch_no = left(@branchNo,3) {0}";
            // items is a comma-separated list of item numbers. Each becomes its own parameter, and
            // the conditions are ORed: "A,B" yields AND (t1.item_no = @item0 OR t1.item_no =
            // @item1). Spaces are not trimmed, an empty string still yields one condition that
            // matches an empty item number, and null items throws a NullReferenceException.
            List<string> itemList = items.Split(new char[] { ',' }).ToList();
            List<SqlParameter> plist = new List<SqlParameter> {
                                      new SqlParameter("@branchNo",branchNo) { SqlDbType = SqlDbType.VarChar,Size=6}
                                  };
            List<string> conditions = new List<string>();
            for (int i = 0; i < itemList.Count; i++)
            {
                conditions.Add("t1.item_no = @item" + i);
                plist.Add(new SqlParameter("@item" + i, itemList[i]) { SqlDbType = SqlDbType.VarChar, Size = 20 });
            }
            sql = string.Format(sql, " AND (" + string.Join(" OR ", conditions) + ")");
            SqlParameter[] parms = plist.ToArray();
            DataTable dt = _helper.ExecuteQueryAsDataTable(sql, CommandType.Text, parms);
            // The returned table's row count serves as the total; a null table becomes a count of
            // 0 with no data.
            if (dt != null)
            {
                return new ReportResponseModel(dt.Rows.Count, dt);
            }
            else
            {
                return new ReportResponseModel(0, null);
            }
        }

        /// <summary>
        /// 按条件查询采购订单单据
        /// </summary>
        public ReportResponseModel FindPurchase(ReportQueryModel request)
        {
            IList<CondictionRule> rules = request.Rules;
            //单号
            string sheetNo = rules.GetQueryCondiction<string>("sheetNo");


            //默认查询一个月的单，显示 单据号，供应商，经营方式，单据日期，订单状态(未进货，部分进货，全部进货)
            string beginDate = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
            string endDate = DateTime.Now.ToString("yyyy-MM-dd");
            string sql = "";
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3
                || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3
                || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                //采购订单中包含门店订货和调拨订单的单据
                sql = @" select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,
                         RTRIM(sheet_no) AS sheet_no, order_status,( CASE order_status WHEN '2' THEN '全部进货' WHEN '1' THEN '部分进货' WHEN '3' THEN '已终止' ELSE '未进货' END ) as order_status_name,
	                         pm.supcust_no ,s.sup_name as supcust_name,s.sale_way,case s.sale_way when 'A' then '购销' when 'B' then '代销' when 'C' then '联营' 
                                when 'D' then '租赁' when 'E' then '自产' when 'F' then '扣率代销' end as sale_way_name,
                            pm.oper_date ,pm.oper_id ,pm.valid_date,
                            pm.branch_no,(select branch_name from t_bd_branch_info b where b.branch_no = pm.branch_no ) as branch_name
                         FROM   t_pm_sheet_master AS pm
                         LEFT OUTER JOIN t_bd_supcust_info AS s ON s.supcust_no = pm.supcust_no                                                   
                         WHERE  ( approve_flag = '1' )
                                AND trans_no = 'PO' and pm.branch_no like @branch_no
                                AND ( order_status <> '2' OR order_status IS NULL)
                                AND ( order_status <> '3' OR order_status IS NULL)       
                                AND ( oper_date BETWEEN @beginDate AND @endDate )";


            }

            //分页查询
            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;
            OperatorModel user = EVMETORContext.Current.CurrentUser;
            string branchNo = Utility.LikeQueryDefault(user.SheetBranch);
            QueryDate date = new QueryDate(beginDate, endDate);
            // @begin and @end are computed as in FindData, so page 2 of size 10 gives 11 and 20.
            // There is no override here that returns all rows on one page.
            SqlParameter[] parms ={
                                      new SqlParameter("@oper_id",user.OperId) { SqlDbType = SqlDbType.VarChar,Size=8},
                                      new SqlParameter("@branch_no",branchNo) { SqlDbType = SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                                      new SqlParameter("@beginDate", date.BeginDate) { SqlDbType = SqlDbType.DateTime },
                                      new SqlParameter("@endDate", date.EndDate) { SqlDbType = SqlDbType.DateTime },
                                      new SqlParameter("@begin", (pageIndex-1)*pageSize + 1)  { SqlDbType = SqlDbType.Int},
                                      new SqlParameter("@end", pageIndex*pageSize)  { SqlDbType = SqlDbType.Int}
                                  };
            var plist = parms.ToList();


            //查询单据
            if (!string.IsNullOrWhiteSpace(sheetNo))
            {
                // The sheet-number filter is appended before paging is applied, as in FindData.
                sql += " and sheet_no like @sheetNo  ";
                sheetNo = Utility.LikeQueryDefault(sheetNo);
                plist.Add(new SqlParameter("@sheetNo", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 40 });
            }
            sql = Utility.StringToPagedDataSql(sql);

            int total = 0;
            DataTable dr = _helper.GetPagedDataTable(sql, CommandType.Text, out total, Utility.CreateParameter(plist.ToArray()));
            return new ReportResponseModel(total, dr);
        }
    }
}
