/*
 * Manages a supplier's new-product release sheets stored in t_web_release_item_info. It provides a
 * filtered, paged listing; loading one sheet or a blank entry template; inserting a sheet; editing
 * it; and marking it submitted. Reads and writes are scoped to the signed-in user's supplier id
 * from EVMETORContext; the item_no duplicate checks are the exception and look across the whole
 * table. Writes run in a ReadCommitted transaction from IDatabaseHelper: they commit on success,
 * and an exception inside the transaction rolls it back and returns a failure model. UpdateSheet
 * and SubmitSheet first load the sheet through GetSheetInfo and refuse it when approve_flag is
 * "1". AddSheet writes "0" and SubmitSheet writes "1", so a sheet is created, edited and then
 * submitted, in that order.
 */
using Castle.Windsor;
using EVMETOR.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Flying;
using AlvaTo.Models.BaseData;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;
using System.Data.SqlClient;
using AlvaTo.Common;
using AlvaTo.Supplier.BaseData;
using AlvaTo.Models;

namespace MimeLio.Supplier.Business
{
    /// <summary>
    /// Keeps no per-call state of its own. The supplier id is read from EVMETORContext.Current on
    /// every call, so results depend on who is signed in when each method runs.
    /// </summary>
    public class ReleaseService : ServiceBase, IReleaseService
    {
        IDbContext _context;
        /// <summary>
        /// Runs every query in this class and supplies the transactions the three write methods
        /// use. The `as SqlTransaction` casts below need it to return a SqlTransaction; otherwise
        /// trans is null and trans.Connection throws NullReferenceException.
        /// </summary>
        IDatabaseHelper _helper;
        public ReleaseService(IDbContext context, IDatabaseHelper helper)
        {
            _context = context;
            _helper = helper;
        }

        /// <summary>
        /// Lists the current supplier's release sheets, filtered by sheet number and operation-date
        /// range. It returns the total row count together with one page of rows.
        /// </summary>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            var queryData = request.Rules;
            #region 传入参数处理

            //单号 类型为字符串（可使用like查询）
            var sheetNo = queryData.GetQueryCondiction<string>("sheetNo");
            //开始日期 类型为时间类型
            var beginDate = queryData.GetQueryCondiction<string>("beginDate");
            var endDate = queryData.GetQueryCondiction<string>("endDate");

            var enablePagination = queryData.GetQueryCondiction<string>("EnablePagination");
            var url = queryData.GetQueryCondiction<string>("Url");
            string queryJson = queryData.GetFilterQuery();
            // True only when the EnablePagination rule is present and IsTrue says it is not true.
            // A missing rule leaves it false, so the request's own page index and page size are
            // used.
            bool isPagination = enablePagination != null && !enablePagination.IsTrue();


            #endregion 参数传入后预处理

            #region 查询语句准备

            //取数据的SQL语句
            var selectSql = @" select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,
                            sheet_no,
	                       item_no,
	                       item_name,
	                       item_size,
	                       product_area,
	                       (case item_status when '0' then '未阅' when '1' then '已阅' when '2' then '已引入' end) as item_status,
                           approve_flag,
	                       memo
                    from t_web_release_item_info 
                    where t_web_release_item_info.sup_no = @supcustNo
                      and t_web_release_item_info.sheet_no LIKE @sheetNo
                      and t_web_release_item_info.oper_date BETWEEN @beginDate AND @endDate ";
            string supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
            var pageIndex = request.PageIndex;
            var pageSize = request.PageSize;
            // With paging turned off, the whole result is one page. @begin =
            // (1-1)*Int32.MaxValue+1 = 1 and @end = 1*Int32.MaxValue, which does not overflow.
            // Otherwise, page 3 with a size of 20 gives @begin 41 and @end 60.
            if (isPagination)
            {
                pageIndex = 1;
                pageSize = Int32.MaxValue;
            }
            #endregion 查询语句准备 

            #region 参数准备

            sheetNo = sheetNo.LikeQueryDefault();
            QueryDate qdate = new QueryDate(beginDate, endDate);

            // Parameters bind by name, so their order here does not matter. @begin and @end are
            // not used by the plain select; they are passed along with the paged statement built
            // from it.
            var para = new[] { 
                new SqlParameter("@supcustNo", supcustNo){ SqlDbType=SqlDbType.VarChar, Size = 8 },
                new SqlParameter("@sheetNo", sheetNo){ SqlDbType=SqlDbType.VarChar, Size = 40 },
                new SqlParameter("@beginDate", qdate.BeginDate ){ SqlDbType=SqlDbType.DateTime },//注意，当输入1999-12-31时，数据库保存并处理后的时间为1999-12-31 00:00:00.000
                new SqlParameter("@endDate", qdate.EndDate){ SqlDbType=SqlDbType.DateTime },
                new SqlParameter("@begin", (pageIndex - 1) * pageSize + 1){SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex * pageSize){SqlDbType=SqlDbType.Int}
             };
            var paraList = para.ToList();

            // The plain select is rewritten into its paged form before it runs. GetPagedDataTable
            // fills totalRows through its out parameter, and that value becomes the response's
            // total.
            selectSql = selectSql.StringToPagedDataSql();
            var totalRows = 0;
            var dr = _helper.GetPagedDataTable(selectSql, CommandType.Text, out totalRows,
                Utility.CreateParameter(paraList.ToArray()));

            #endregion 取数

            return new ReportResponseModel(totalRows, dr);
        }

        /// <summary>
        /// Returns one sheet of the current supplier, or null when none matches. A null, empty or
        /// whitespace sheetNo instead yields a new, unsaved template for the entry form.
        /// </summary>
        public AlvaTo.Models.Supplier.ReleaseModel GetSheetInfo(string sheetNo)
        {
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                // The template sets oper_date and promotion_begin to now, promotion_end to one
                // month later, and the supplier number and name from the signed-in user. sheet_no
                // is not set here.
                var supNo = EVMETORContext.Current.CurrentUser.SupplierId;
                ISupcustInfoService service = EVMETORContext.Current.Container.Get<ISupcustInfoService>();
                var supName = service.GetSupName(supNo);//业务全局变量有供应商，直接读取
                return new AlvaTo.Models.Supplier.ReleaseModel
                {
                    oper_date = DateTime.Now,
                    promotion_begin = DateTime.Now,
                    promotion_end = DateTime.Now.AddMonths(1),
                    sup_no = supNo,
                    sup_name = supName
                };
            }
            //取数据的SQL语句
            var sql =
               @"SELECT t_web_release_item_info.sheet_no,   
                            (select sup_name from t_bd_supcust_Info where t_bd_supcust_Info.supcust_no = t_web_release_item_info.sup_no) as sup_name,
                            t_web_release_item_info.item_name,    
                            t_web_release_item_info.item_no,
                            t_web_release_item_info.product_area,
                            t_web_release_item_info.shelf_life,
                            t_web_release_item_info.popularize_price,
                            t_web_release_item_info.sale_price,
                            t_web_release_item_info.promotion_begin,
                            t_web_release_item_info.promotion_end,    
                            t_web_release_item_info.oper_date,  
                            t_web_release_item_info.item_size,
                            t_web_release_item_info.approve_flag,
                            t_web_release_item_info.delivery_mode,
                            t_web_release_item_info.contact_mode,
                            t_web_release_item_info.item_picture,
                            t_web_release_item_info.item_status,
                            t_web_release_item_info.memo 
                            FROM t_web_release_item_info  
                            WHERE t_web_release_item_info.sheet_no = @sheet_no
                              AND t_web_release_item_info.sup_no = @sup_no ";
            // Matching on both sheet_no and sup_no stops one supplier from reading another's
            // sheet. SingleOrDefault gives null when no row matches and throws
            // InvalidOperationException when the pair matches more than one row.
            var data = _helper.ExecuteQueryAsList<AlvaTo.Models.Supplier.ReleaseModel>(sql, CommandType.Text,
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                new SqlParameter("@sup_no", EVMETORContext.Current.CurrentUser.SupplierId) { SqlDbType = SqlDbType.VarChar, Size = 8 }).SingleOrDefault();
            if (data == null) return null;
            return data;
        }

        /// <summary>
        /// Inserts a new sheet for the current supplier under a freshly generated sheet number and
        /// returns that number in Data on success.
        /// </summary>
        public WebResponseModel AddSheet(AlvaTo.Models.Supplier.ReleaseModel model)
        {
            var supNo = EVMETORContext.Current.CurrentUser.SupplierId;
            var operType = EVMETORContext.Current.CurrentUser.OperType;

            //判定商品货号是否录入过，录入过则终止保存
            var sql = @"select 1 from t_web_release_item_info where item_no = @item_no";
            var value = _helper.ExecuteQueryAsSingle(sql, CommandType.Text, new SqlParameter("@item_no", model.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 });
            if (value != null)
            {
                return new WebResponseModel { Success = false, Message = "添加失败，商品货号已存在!" };
            }

            // Every return inside this using block, including the blank-sheet-number case,
            // disposes the transaction without committing it.
            using (var trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    var common = EVMETORContext.Current.Container.Get<ICommonService>
                                       ();
                    // The sheet number comes from CreateSheetNo with the "WX" prefix and the
                    // default branch. A null or blank result stops the method before any insert.
                    var sheetNo = common.CreateSheetNo("WX", SystemJoinContext.Current.DefaultBranch);
                    if (string.IsNullOrWhiteSpace(sheetNo))
                    {
                        return new WebResponseModel { Success = false, Message = "订单号获取失败!" };
                    }
                    // Makes the chosen end day inclusive: an end value at midnight becomes
                    // 23:59:59 of that same day. This changes the caller's model. An end value
                    // within a day of DateTime.MaxValue throws here, and the catch below turns
                    // that into the generic failure.
                    model.promotion_end = model.promotion_end.AddDays(1).AddSeconds(-1);

                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    // New sheets start with approve_flag "0", which UpdateSheet and SubmitSheet
                    // accept, and item_status "0", which FindData shows as 未阅. item_sup_flag
                    // stores the operator type, and oper_date stores the server's current time.
                    cmd.CommandText = @"INSERT INTO t_web_release_item_info ( sheet_no, sup_no, item_name, item_no, item_size, product_area, shelf_life, popularize_price, sale_price, promotion_begin,promotion_end, delivery_mode, oper_date,approve_flag, item_picture,item_status, contact_mode, memo,item_sup_flag)
                                            VALUES ( @sheet_no, @sup_no, @item_name, @item_no, @item_size, @product_area, @shelf_life, @popularize_price, @sale_price, @promotion_begin,@promotion_end, @delivery_mode, @oper_date, @approve_flag, @item_picture, @item_status, @contact_mode, @memo,@item_sup_flag)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no",sheetNo) { SqlDbType=SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@sup_no",supNo) { SqlDbType=SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@item_name",model.item_name) { SqlDbType=SqlDbType.VarChar, Size = 40 },
                        new SqlParameter("@item_no",model.item_no) { SqlDbType=SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@item_size",model.item_size) { SqlDbType=SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@product_area",model.product_area) { SqlDbType=SqlDbType.VarChar, Size = 18 },
                        new SqlParameter("@shelf_life",model.shelf_life) { SqlDbType=SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@popularize_price",model.popularize_price) { SqlDbType=SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@sale_price",model.sale_price) { SqlDbType=SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@promotion_begin", model.promotion_begin){ SqlDbType=SqlDbType.DateTime },
                        new SqlParameter("@promotion_end", model.promotion_end){ SqlDbType=SqlDbType.DateTime },
                        new SqlParameter("@delivery_mode",model.delivery_mode) { SqlDbType=SqlDbType.VarChar, Size = 50 },
                        new SqlParameter("@oper_date", DateTime.Now){ SqlDbType=SqlDbType.DateTime },
                        new SqlParameter("@approve_flag", "0"){ SqlDbType=SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@item_picture",model.item_picture) { SqlDbType=SqlDbType.VarChar, Size = 200 },
                        new SqlParameter("@item_status", "0"){ SqlDbType=SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@contact_mode",model.contact_mode) { SqlDbType=SqlDbType.VarChar, Size = 50 },
                        new SqlParameter("@memo",model.memo) { SqlDbType=SqlDbType.VarChar, Size = 255 },
                        new SqlParameter("@item_sup_flag", operType){ SqlDbType=SqlDbType.VarChar, Size = 1 }});
                    cmd.ExecuteNonQuery();
                    trans.Commit();
                    return new WebResponseModel { Success = true, Data = sheetNo };
                }
                catch (Exception ex)
                {
                    // A failure while creating the sheet number, inserting or committing is rolled
                    // back and logged with the exception. The caller sees only a generic
                    // server-error message.
                    trans.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                }
            }
        }

        /// <summary>
        /// Overwrites the editable fields of an existing, unsubmitted sheet of the current supplier
        /// and returns its sheet number in Data.
        /// </summary>
        public WebResponseModel UpdateSheet(AlvaTo.Models.Supplier.ReleaseModel model)
        {
            //判定指定的数据是否存在，不存在则终止保存
            var data = GetSheetInfo(model.sheet_no);
            // GetSheetInfo also filters by sup_no, so another supplier's sheet number is treated
            // as missing here.
            if (data == null)
            {
                return new WebResponseModel { Success = false, Message = "修改失败，指定的数据不存在!" };
            }
            // "1" is the value SubmitSheet writes, so a submitted sheet can no longer be edited
            // here.
            if (data.approve_flag == "1")
            {
                return new WebResponseModel { Success = false, Message = "采购订单修改失败，单据已审核!" };
            }
            // Excluding the sheet's own number lets an edit keep its current item_no, while an
            // item_no used by any other sheet of any supplier is still rejected.
            var dupSql = @"select 1 from t_web_release_item_info where item_no = @item_no and sheet_no <> @sheet_no";
            var dupValue = _helper.ExecuteQueryAsSingle(dupSql, CommandType.Text,
                new SqlParameter("@item_no", model.item_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 });
            if (dupValue != null)
            {
                return new WebResponseModel { Success = false, Message = "修改失败，商品货号已存在!" };
            }
            // This runs before the try block, so an overflow from a promotion_end near
            // DateTime.MaxValue surfaces as an exception rather than a failure response. As in
            // AddSheet, it changes the caller's model.
            model.promotion_end = model.promotion_end.AddDays(1).AddSeconds(-1);//加天，再减1秒
            using (var trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    // The item_no duplicate check above runs outside this transaction, as in
                    // AddSheet. approve_flag and item_status are left unchanged.
                    cmd.CommandText = @"update t_web_release_item_info set item_name = @item_name, 
                                                item_no = @item_no,
                                                item_size = @item_size,
                                                product_area = @product_area,
                                                shelf_life = @shelf_life,
                                                popularize_price = @popularize_price,
                                                sale_price = @sale_price,
                                                promotion_begin = @promotion_begin,
                                                promotion_end = @promotion_end,
                                                delivery_mode = @delivery_mode,
                                                contact_mode = @contact_mode,
                                                item_picture = @item_picture,
                                                memo=@memo 
                                                WHERE sheet_no = @sheet_no AND sup_no = @sup_no";
                    // sheet_no and sup_no are used only in the WHERE clause, so an edit can never
                    // change a sheet's number or its supplier.
                    cmd.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType=SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@sup_no",EVMETORContext.Current.CurrentUser.SupplierId) { SqlDbType=SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@item_name",model.item_name) { SqlDbType=SqlDbType.VarChar, Size = 40 },
                        new SqlParameter("@item_no",model.item_no) { SqlDbType=SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@item_size",model.item_size) { SqlDbType=SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@product_area",model.product_area) { SqlDbType=SqlDbType.VarChar, Size = 18 },
                        new SqlParameter("@shelf_life",model.shelf_life) { SqlDbType=SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@popularize_price",model.popularize_price) { SqlDbType=SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@sale_price",model.sale_price) { SqlDbType=SqlDbType.Decimal, Size = 20 },
                        new SqlParameter("@promotion_begin",model.promotion_begin) { SqlDbType=SqlDbType.DateTime },
                        new SqlParameter("@promotion_end",model.promotion_end) { SqlDbType=SqlDbType.DateTime },
                        new SqlParameter("@delivery_mode",model.delivery_mode) { SqlDbType=SqlDbType.VarChar, Size = 50 },
                        new SqlParameter("@contact_mode",model.contact_mode) { SqlDbType=SqlDbType.VarChar, Size = 50 },
                        new SqlParameter("@item_picture",model.item_picture) { SqlDbType=SqlDbType.VarChar, Size = 200 },
                        new SqlParameter("@memo",model.memo) { SqlDbType=SqlDbType.VarChar, Size = 255 }});
                    // The affected row count is not read; the response depends only on whether an
                    // exception occurred.
                    cmd.ExecuteNonQuery();
                    trans.Commit();
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    // Any exception from the update or the commit is rolled back, logged with its
                    // exception, and reported as a plain save failure.
                    trans.Rollback();
                    Logger.Error("新品发布修改出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    trans.Dispose();
                }
            }
        }

        /// <summary>
        /// Marks an existing sheet of the current supplier as submitted by setting approve_flag to
        /// "1". Only model.sheet_no is read from the model.
        /// </summary>
        public WebResponseModel SubmitSheet(AlvaTo.Models.Supplier.ReleaseModel model)
        {
            //判定指定的数据是否存在，不存在则终止保存
            var data = GetSheetInfo(model.sheet_no);
            if (data == null)
            {
                return new WebResponseModel { Success = false, Message = "修改失败，指定的数据不存在!" };
            }
            // A sheet already at "1" is refused, so submitting it a second time reports failure
            // rather than rewriting the flag.
            if (data.approve_flag == "1")
            {
                return new WebResponseModel { Success = false, Message = "采购订单提交失败，单据已审核!" };
            }
            using (var trans = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    SqlCommand cmd = trans.Connection.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandType = CommandType.Text;
                    // Once this update commits, UpdateSheet and SubmitSheet both refuse the sheet;
                    // nothing in this class sets the flag back.
                    cmd.CommandText = @"update t_web_release_item_info set approve_flag = @approve_flag WHERE sheet_no = @sheet_no AND sup_no = @sup_no";
                    cmd.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType=SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@sup_no",EVMETORContext.Current.CurrentUser.SupplierId) { SqlDbType=SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@approve_flag","1") { SqlDbType=SqlDbType.VarChar, Size = 1 },
                    });
                    cmd.ExecuteNonQuery();
                    trans.Commit();
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    // Any exception here rolls back, is logged with its exception, and returns the
                    // same plain failure message that UpdateSheet uses.
                    trans.Rollback();
                    Logger.Error("新品发布审核出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    trans.Dispose();
                }
            }
        }
    }
}
