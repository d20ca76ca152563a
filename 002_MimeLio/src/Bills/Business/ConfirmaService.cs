/*
 * Serves the 'IQ' sheets kept in t_im_sheet_master (header) and t_im_sheet_detail (lines). It
 * provides paged search, loading a header and its lines, create, edit, delete and approval, plus a
 * listing of approved 'IO' sheets that no approved IQ sheet yet references through voucher_no.
 * Reads go straight through the injected database helper. Writes open a ReadCommitted transaction
 * from that helper and run every statement on one SqlCommand bound to it, so header and line
 * changes commit or roll back together. The current operator and branch come from
 * EVMETORContext.Current. Edit and delete first read approve_flag outside the transaction and
 * refuse sheets that are already approved.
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
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Order;
using AlvaTo.Utils;
using static AlvaTo.Utils.Utility;

namespace MimeLio.Bills.Business
{
    /// <summary>
    ///  实现确认业务的操作
    /// </summary>
    public class ConfirmaService : ServiceBase, IConfirmaService
    {
        #region 私有变量

        private IDbContext _context;
        /// <summary>
        /// Every query and every transaction in this service goes through this helper.
        /// </summary>
        private IDatabaseHelper _helper;

        #endregion

        #region 构造函数

        /// <summary>
        /// Both dependencies are supplied by the caller and stored as given; nothing is checked or
        /// opened here.
        /// </summary>
        public ConfirmaService(IDbContext context, IDatabaseHelper helper)
        {
            _context = context;
            _helper = helper;

        }

        #endregion

        /// <summary>
        /// 查询确认单数据
        /// </summary>
        /// <param name="request">Request为查询请求</param>
        /// <returns>ReportResponseModel为数据集</returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            // Each named condition is pulled from the request rules as a string; a condition that
            // was not sent is expected to come back null or blank, and its filter is then skipped.
            var rules = request.Rules;
            var sheetNo = rules.GetQueryCondiction<string>("sheetNo");
            var beginDate = rules.GetQueryCondiction<string>("beginDate");
            var endDate = rules.GetQueryCondiction<string>("endDate");
            var EnablePag = rules.GetQueryCondiction<string>("EnablePagination");
            var status = rules.GetQueryCondiction<string>("status");
            var url = rules.GetQueryCondiction<string>("Url");
            var filterQuery = rules.GetFilterQuery();
            // Paging is on when the EnablePagination condition is absent. It is turned off only
            // when the value is present and IsTrue does not accept it.
            var EnablePagination = EnablePag == null || EnablePag.IsTrue();
            // Base query with only trans_no 'IQ' and the branch_flag LIKE filter. Operator names
            // come from t_sys_operator, and branch names are matched on the first three characters
            // of the branch number. A null approve_flag is shown as unapproved, and real_qty is
            // the sum of the sheet's detail quantities. Each optional filter below is appended
            // with a leading space, so clause order does not matter.
            var sql = @"select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,RTRIM(sheet_no) AS sheet_no,im.order_man,
                                   (select s.oper_name from t_sys_operator s where s.oper_id = im.order_man) as order_name,im.oper_id,
                                   (select s.oper_name from t_sys_operator s where s.oper_id = im.oper_id) as oper_name,im.confirm_man,
                                   (select s.oper_name from t_sys_operator s where s.oper_id = im.confirm_man) as confirm_name,im.oper_date,im.work_date,
                                   im.trans_no,im.db_no,im.coin_no,im.branch_no,
                                   (select b.branch_name from t_bd_branch_info b where b.branch_no = LEFT(im.branch_no,3) ) as branch_name,im.d_branch_no,
                                   (select b.branch_name from t_bd_branch_info b where b.branch_no = LEFT(im.d_branch_no,3)) as d_branch_name,im.approve_flag,
                                    (case isnull(im.approve_flag,'0')
                                        when  '0'  then '未审核'
                                        when  '1'  then '已审核' 
                                    end) as approve_flagName,im.sheet_amt,real_qty = (select SUM(d.real_qty) from t_im_sheet_detail d where d.sheet_no = im.sheet_no)
                            FROM t_im_sheet_master im
                            WHERE im.trans_no = 'IQ'  
                              and im.branch_flag like @branch_no ";

            // A blank status or "-1" means all statuses, so no approve_flag clause is added.
            if(!string.IsNullOrWhiteSpace(status) && status != "-1")
            {
                sql += "and im.approve_flag = @status ";
            }

            var pageIndex = request.PageIndex;
            var pageSize = request.PageSize;
            // With paging off, a single page of int.MaxValue rows is requested. The bounds below
            // then become 1 and int.MaxValue, so the whole result is returned.
            if (!EnablePagination)
            {
                pageIndex = 1;
                pageSize = int.MaxValue;
            }
            var operId = EVMETORContext.Current.CurrentUser.OperId;
            var branch = EVMETORContext.Current.CurrentUser.SheetBranch.LikeQueryDefault();
            // @begin and @end do not appear in the base text; they are bound for the paged form of
            // the query. For example, pageIndex 3 and pageSize 20 give @begin 41 and @end 60, the
            // 1-based row numbers from the nums column. The branch pattern is the operator's sheet
            // branch passed through LikeQueryDefault.
            var param = new SqlParameter[]
            {
                new SqlParameter("@branch_no", branch) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                new SqlParameter("@oper_id", operId) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                new SqlParameter("@begin", (pageIndex - 1) * pageSize + 1) { SqlDbType = SqlDbType.Int },
                new SqlParameter("@end", pageIndex * pageSize) { SqlDbType = SqlDbType.Int },
                new SqlParameter("@status", status) { SqlDbType = SqlDbType.Char, Size = 1 },
            };
            var paramList = param.ToList();
            // The sheet number filter is a LIKE match. The raw text is passed through
            // LikeQueryDefault before it is bound.
            if (!string.IsNullOrWhiteSpace(sheetNo))
            {
                sql += " and sheet_no like @sheetNo  ";
                sheetNo = sheetNo.LikeQueryDefault();
                paramList.Add(new SqlParameter("@sheetNo", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 40 });
            }
            // The date clause is added when either bound is given. QueryDate produces both
            // BeginDate and EndDate from the two strings, so one missing side still yields a full
            // BETWEEN range.
            if (!string.IsNullOrWhiteSpace(beginDate) || !string.IsNullOrWhiteSpace(endDate))
            {
                sql += " and oper_date BETWEEN @beginDate AND @endDate  ";
                var datetime = new QueryDate(beginDate, endDate);
                paramList.Add(new SqlParameter("@beginDate", datetime.BeginDate) { SqlDbType = SqlDbType.DateTime });
                paramList.Add(new SqlParameter("@endDate", datetime.EndDate) { SqlDbType = SqlDbType.DateTime });
            }
            // The conversion runs only after every filter clause has been appended, so the paged
            // query contains them all.
            sql = sql.StringToPagedDataSql();
            int total = 0;
            // The helper returns the requested page as a DataTable and reports the total matching
            // row count through total. Both go back to the caller in the response.
            var dt = _helper.GetPagedDataTable(sql, CommandType.Text, out total, paramList.ToArray().CreateParameter());
            return new ReportResponseModel(total, dt);

        }
        /// <summary>
        /// 获得要货单或订单
        /// </summary>
        /// <param name="sheetNo">单号</param>
        /// <returns></returns>
        public SheetMasterModel GetSheetInfo(string sheetNo)
        {
            // The 'web_confirma' system value is read on every call, before the sheet number is
            // examined, so both new and existing sheets carry it in sysvalue.
            string sysvalue = "select sys_var_value from t_sys_system where sys_var_id = 'web_confirma' ";
            var sysval = _helper.ExecuteQueryAsSingle(sysvalue, CommandType.Text);
            var sql = "";
            // A blank sheet number means a new sheet. It gets a template stamped with the current
            // time and operator, and nothing is read from the sheet tables.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                //当单号为空时，为新单据
                var query = new SheetMasterModel();
                query.sheet_new = true;
                var oper_date = DateTime.Now;
                query.oper_date = oper_date;
                query.oper_id = EVMETORContext.Current.CurrentUser.OperId;
                query.oper_name = EVMETORContext.Current.CurrentUser.OperName;
                query.sysvalue = Convert.ToString(sysval);
                return query;
            }
            else
            {
                // The lookup is restricted to trans_no 'IQ', so a sheet number belonging to
                // another kind of sheet returns null here.
                sql = @"SELECT RTRIM(sheet_no) AS sheet_no,oper_id,(select oper_name from t_sys_operator o where o.oper_id = im.oper_id) as oper_name,
                                im.confirm_man,(select oper_name from t_sys_operator o where o.oper_id = im.confirm_man ) as confirm_name,im.oper_date,
                                im.work_date,im.branch_no,(select branch_name from t_bd_branch_info b where b.branch_no = im.branch_no ) as branch_name,
                                im.d_branch_no,(select branch_name from t_bd_branch_info b where b.branch_no = im.d_branch_no ) as d_branch_name,
                                im.approve_flag,im.other1 ,RTRIM(im.voucher_no) as voucher_no,im.sheet_amt
                            FROM  t_im_sheet_master im
                            WHERE ( im.trans_no = 'IQ' and im.sheet_no = @sheet_no ) ";

                // SingleOrDefault yields null when no row matches and throws if more than one row
                // does.
                var query = _helper.ExecuteQueryAsList<SheetMasterModel>(sql, CommandType.Text,
                    new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 }).SingleOrDefault();
                // An unknown number returns null rather than an empty model; callers must check
                // for it.
                if (query == null)
                {
                    return null;
                }
                query.sheet_new = false;
                query.sysvalue = Convert.ToString(sysval);
                return query;

            }
        }
        /// <summary>
        /// 获得要货单或订单明细
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public IList<SheetDetailModel> GetDetails(string sheetNo)
        {
            // A blank sheet number returns null, not an empty list.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }
            // The left join keeps lines whose item is missing from t_bd_item_info, with null name,
            // size and unit. sub_amt is computed here as real_qty * valid_price, and a null
            // order_qty becomes 0.
            var sql = @"SELECT RTRIM(im.item_no) AS item_no,i.item_name, i.item_size,i.unit_no,im.large_qty,im.real_qty,im.valid_price,
                                 (im.real_qty*im.valid_price) as sub_amt,isnull(order_qty,0) as order_qty,im.other1 FROM t_im_sheet_detail im left join t_bd_item_info i on 
                                 im.item_no = i.item_no where im.sheet_no = @sheet_no";
            var querey = _helper.ExecuteQueryAsList<SheetDetailModel>(sql, CommandType.Text,
                                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 });
            return querey;
        }
        /// <summary>
        /// 添加确认单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel AddSheet(SheetMasterModel model)
        {
            // The helper's transaction is cast to SqlTransaction so its connection can create
            // commands. Every statement below must set cmd.Transaction to it.
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    var service = EVMETORContext.Current.Container.Get<ICommonService>();
                    // The new sheet number is generated for trans "IQ" and the sheet's branch. It
                    // becomes both the header key and the sheet_no of every line.
                    model.sheet_no = service.CreateSheetNo("IQ", model.branch_no);
                    model.supcust_no = EVMETORContext.Current.CurrentUser.OperId;
                    // The header total is the sum of the sub_amt values sent with the lines, not
                    // recomputed from quantity and price. For example, lines of 10.5 and 4.5 give
                    // sheet_amt 15. A null Details collection makes Sum throw, which the catch
                    // turns into a rollback and a failure response.
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);
                    var branch_flag = EVMETORContext.Current.CurrentUser.SheetBranch;
                    // One command object is reused for the header and for every line. Its text and
                    // parameters are replaced before each execution.
                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    // New sheets always start with approve_flag "0", an empty db_no, the current
                    // time as oper_date and the current operator as oper_id. branch_flag stores
                    // the operator's sheet branch, which FindData later matches with LIKE.
                    cmd.CommandText = @"INSERT INTO t_im_sheet_master ( sheet_no, branch_no,d_branch_no, trans_no,db_no, oper_date, oper_id, sheet_amt, 
                                            approve_flag, other1, voucher_no, branch_flag) VALUES ( @sheet_no, @branch_no,@d_branch_no, @trans_no,@db_no, 
                                            @oper_date, @oper_id, @sheet_amt, @approve_flag, @other1, @voucher_no, @branch_flag)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@branch_no",model.branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                        new SqlParameter("@d_branch_no",model.d_branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                        new SqlParameter("@trans_no","IQ") { SqlDbType = SqlDbType.VarChar, Size = 2 },
                        new SqlParameter("@db_no","") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@oper_date",DateTime.Now) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@oper_id",EVMETORContext.Current.CurrentUser.OperId) { SqlDbType = SqlDbType.VarChar,Size = 4 },
                        new SqlParameter("@sheet_amt",model.sheet_amt) { SqlDbType = SqlDbType.Decimal,Size = 20 },
                        new SqlParameter("@approve_flag","0") { SqlDbType = SqlDbType.Char, Size = 1 },
                        new SqlParameter("@other1",model.other1) { SqlDbType = SqlDbType.VarChar, Size = 255 },
                        new SqlParameter("@voucher_no",model.voucher_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@branch_flag",branch_flag) { SqlDbType = SqlDbType.VarChar, Size = 6 },

                    });
                    cmd.ExecuteNonQuery();
                    // Each line is inserted with the header's sheet number. Parameters are cleared
                    // first so the previous statement's values do not carry over.
                    foreach (var x in model.Details)
                    {
                        cmd.CommandText = @"INSERT INTO t_im_sheet_detail ( sheet_no, item_no, large_qty,real_qty, valid_price, sub_amt, order_qty, other1) 
                                        VALUES ( @sheet_no, @item_no, @large_qty,@real_qty, @valid_price, @sub_amt, @order_qty, @other1 )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new SqlParameter[]
                        {
                             new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@item_no",x.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@large_qty",x.large_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@real_qty",x.real_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@valid_price",x.valid_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@sub_amt",x.sub_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@order_qty",x.order_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                             new SqlParameter("@other1",x.other1) { SqlDbType = SqlDbType.VarChar,Size = 20 },
                        });
                        cmd.ExecuteNonQuery();
                    }
                    // Nothing is visible to other connections until this commit, after the header
                    // and all lines have been written.
                    trans.Commit();
                    return new WebResponseModel()
                    {
                        Success = true,
                        Data = model.sheet_no,
                    };
                }
                catch (Exception e)
                {
                    // Any failure from number generation through the last line insert is rolled
                    // back and logged. The caller gets only a generic message, with no exception
                    // details.
                    trans.Rollback();
                    Logger.Error(e, "");
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "服务器内部错误!"
                    };
                }
            }
        }
        /// <summary>
        /// 修改确认单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel UpdateSheet(SheetMasterModel model)
        {
            var sheetNo = model.sheet_no;
            // This check matches the sheet number without a trans_no filter, and it runs before
            // and outside the transaction.
            var checkSql = @"select sheet_no,approve_flag from t_im_sheet_master where sheet_no = @sheet_no";
            var checkQuery = _helper.ExecuteQueryAsList<SheetMasterModel>(checkSql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 }).SingleOrDefault();

            if (checkQuery == null)
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "修改失败，指定的数据不存在!"
                };
            }
            // Only a flag of exactly "0" may be edited. A null flag or any other value is refused.
            if (checkQuery.approve_flag != "0")
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "修改失败，单据已确认!"
                };
            }
            // The same transaction pattern as AddSheet, but only other1 and sheet_amt of the
            // header change. Branches, dates and the operator keep their stored values.
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    model.supcust_no = EVMETORContext.Current.CurrentUser.OperId;
                    // The total is re-derived from the submitted lines' sub_amt, just as it is on
                    // creation.
                    model.sheet_amt = model.Details.Sum(t => t.sub_amt);
                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;

                    // The command is new, so its parameter collection starts empty and needs no
                    // Clear before this first statement.
                    cmd.CommandText = "UPDATE t_im_sheet_master SET other1 = @other1, sheet_amt = @sheet_amt WHERE sheet_no = @sheet_no";
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@sheet_amt",model.sheet_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@other1",model.other1) { SqlDbType = SqlDbType.VarChar, Size = 60 },
                    });
                    cmd.ExecuteNonQuery();
                    // The lines are replaced rather than merged. All existing lines are deleted,
                    // then every submitted line is inserted. An empty Details list therefore
                    // leaves the sheet with no lines and a total of 0.
                    cmd.CommandText = "DELETE FROM t_im_sheet_detail WHERE sheet_no = @sheet_no ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 }
                    });
                    cmd.ExecuteNonQuery();
                    // The parameters are cleared per line for the same reason as in AddSheet.
                    foreach (var x in model.Details)
                    {
                        cmd.CommandText = @"INSERT INTO t_im_sheet_detail ( sheet_no, item_no, large_qty,real_qty, valid_price, sub_amt, order_qty, other1) 
                                        VALUES ( @sheet_no, @item_no, @large_qty,@real_qty, @valid_price, @sub_amt, @order_qty, @other1 )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new SqlParameter[]
                        {
                             new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@item_no",x.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                            new SqlParameter("@large_qty",x.large_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@real_qty",x.real_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@valid_price",x.valid_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@sub_amt",x.sub_amt) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@order_qty",x.order_qty) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                             new SqlParameter("@other1",x.other1) { SqlDbType = SqlDbType.VarChar,Size = 20 },
                        });

                        cmd.ExecuteNonQuery();
                    }

                    // The header update, line delete and re-insert become visible together only
                    // here.
                    trans.Commit();

                    return new WebResponseModel()
                    {
                        Success = true,
                        Message = "保存成功!",
                        Data = model.sheet_no
                    };
                }
                catch (Exception e)
                {
                    // Any failure undoes the header update and the line replacement, so the sheet
                    // keeps its previous contents.
                    trans.Rollback();
                    Logger.Error("单据业务--要货单修改出错", e);
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "保存失败!"
                    };
                }
                finally
                {
                    trans.Dispose();
                }
            }
        }
        /// <summary>
        /// 删除确认单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel DeleteSheet(SheetMasterModel model)
        {
            var sheetNo = model.sheet_no;
            // As in UpdateSheet, this pre-check has no trans_no filter and runs outside the
            // transaction.
            var checkSql = @"select sheet_no,approve_flag from t_im_sheet_master where sheet_no = @sheet_no";
            var checkQuery = _helper.ExecuteQueryAsList<SheetMasterModel>(checkSql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 }).SingleOrDefault();

            if (checkQuery == null)
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "删除失败，指定的数据不存在!"
                };
            }
            // Deletion is looser than editing: only a flag of exactly "1" blocks it, so null or
            // other values may be deleted.
            if (checkQuery.approve_flag == "1")
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "删除失败，单据已审核!"
                };
            }
            using (SqlTransaction trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;

                    // The WHERE clause repeats the approval rule inside the transaction, so the
                    // header is removed only if it is still not approved when the statement runs.
                    cmd.CommandText = "delete from t_im_sheet_master WHERE sheet_no = @sheet_no and (approve_flag IS NULL OR approve_flag <> '1')";
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                    });
                    cmd.ExecuteNonQuery();
                    // The lines are deleted by sheet number alone, after the header statement and
                    // in the same transaction.
                    cmd.CommandText = "DELETE FROM t_im_sheet_detail WHERE sheet_no = @sheet_no ";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[]
                    {
                        new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 }
                    });
                    cmd.ExecuteNonQuery();
                    // The header and line deletes are committed together. Any exception before
                    // this point rolls both back.
                    trans.Commit();

                    return new WebResponseModel()
                    {
                        Success = true,
                        Message = "保存成功!",
                        Data = model.sheet_no
                    };
                }
                catch (Exception e)
                {
                    trans.Rollback();
                    Logger.Error("单据业务--要货单删除出错", e);
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "保存失败!"
                    };
                }
                finally
                {
                    trans.Dispose();
                }

            }
        }

        /// <summary>
        /// 查询订货数据
        /// </summary>
        /// <param name="request">Request为查询请求</param>
        /// <returns>ReportResponseModel为数据集</returns>
        public ReportResponseModel FindPurchase(ReportQueryModel request)
        {
            var rules = request.Rules;
            var sheetNo = rules.GetQueryCondiction<string>("sheetNo");
            // Lists approved 'IO' sheets whose d_branch_no matches the operator's branch pattern
            // and whose voucher_no does not begin with 'IQ'. It excludes any sheet already named
            // as voucher_no by an approved IQ sheet, so an IO sheet drops out of this list once an
            // IQ sheet pointing to it is approved.
            var sql = @"select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,sheet_no, branch_no, 
                           (select branch_name from t_bd_branch_info where branch_no=t_im_sheet_master.branch_no) branch_name,
                           d_branch_no, (select branch_name from t_bd_branch_info where branch_no=t_im_sheet_master.d_branch_no) d_branch_name, oper_id,
                           (select oper_name from t_sys_operator where oper_id = t_im_sheet_master.oper_id) oper_name,oper_date,sheet_amt 
                           from t_im_sheet_master where (trans_no = 'IO') and approve_flag = '1' and d_branch_no like @branch_no 
                           and left(isnull(voucher_no,''),2) <> 'IQ' and not exists(select 1 from t_im_sheet_master b where b.voucher_no = t_im_sheet_master.sheet_no 
                           and b.trans_no = 'IQ' and b.approve_flag = '1') ";
            // Unlike FindData, paging here cannot be turned off. The request's page index and size
            // always set the @begin/@end window, with the same arithmetic (page 2 of 50 gives rows
            // 51 to 100).
            var pageIndex = request.PageIndex;
            var pageSize = request.PageSize;
            var branch = EVMETORContext.Current.CurrentUser.SheetBranch.LikeQueryDefault();
            var param = new SqlParameter[]
            {
                new SqlParameter("@branch_no", branch) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                new SqlParameter("@begin", (pageIndex - 1) * pageSize + 1) { SqlDbType = SqlDbType.Int },
                new SqlParameter("@end", pageIndex * pageSize) { SqlDbType = SqlDbType.Int }
            };
            var paramList = param.ToList();
            // The optional sheet number filter works as in FindData: a LIKE match on the value
            // after LikeQueryDefault.
            if (!string.IsNullOrWhiteSpace(sheetNo))
            {
                sql += " and sheet_no like @sheetNo  ";
                sheetNo = sheetNo.LikeQueryDefault();
                paramList.Add(new SqlParameter("@sheetNo", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 40 });
            }
            // The query is converted to its paged form only after the optional filter has been
            // appended, so the filter is included.
            sql = sql.StringToPagedDataSql();
            int total = 0;
            var dt = _helper.GetPagedDataTable(sql, CommandType.Text, out total, paramList.ToArray().CreateParameter());
            return new ReportResponseModel(total, dt);
        }

        /// <summary>
        /// 要货单审核
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel AuditSheet(SheetMasterModel model)
        {
            var sheetNo = model.sheet_no;
            var service = EVMETORContext.Current.Container.Get<ICommonService>();
            // Approval is delegated entirely to the common service's BackSheet for this sheet
            // number. This method performs no checks or writes of its own.
            var result = service.BackSheet(sheetNo);
            // Only a result of "N" counts as failure, and its message is passed through. Any other
            // result value is reported as a successful approval.
            if (result.result == "N")
            {
                return new WebResponseModel()
                {
                    Success = false,
                    Message = result.message
                };
            }
            return new WebResponseModel()
            {
                Success = true,
                Message = "单据审核成功!"
            };
        }
    }
}
