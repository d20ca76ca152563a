/*
 * Lists, loads, creates, edits, submits, confirms and deletes sheets stored in
 * t_web_chopgoods_info, along with the supplier replies stored in t_web_supplier_reply. Reads go
 * through the injected database helper using parameterized SQL. Writes either open a ReadCommitted
 * transaction from that helper and run commands on its connection, or go through the key-based
 * context. A sheet's approve_flag is set to '0' by AddSheet and to '1' by SubmitSheet; once it is
 * '1', UpdateSheet and DeleteSheet refuse the sheet. ConfirmSheet marks one reply as confirmed and
 * copies its supplier onto the sheet, and FindData and FindConfirmData read that state back. The
 * current operator and supplier come from the ambient EVMETORContext, not from parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using AlvaTo.Entities.Merchant;
using AlvaTo.Utils;
using AlvaTo.Models.Supplier;
using AlvaTo.Models;
using EVMETOR.Core.Data;
using AlvaTo.Models.Sys;
using AlvaTo.Models.BaseData;
using System.Data.Common;
using EVMETOR.Core;
using AlvaTo.Supplier.BaseData;
using AlvaTo.Common;
using AlvaTo.Supplier.Merchant;
namespace MimeLio.Supplier.Merchant
{
    /// <summary>
    /// Holds no state of its own beyond the two injected data-access objects, so every method reads
    /// the current user from EVMETORContext at call time.
    /// </summary>
    public class CutgoodsService : ServiceBase, ICutgoodsService
    {
        /// <summary>
        /// Key-based access to CutgoodsInfo rows, used by UpdateSheet and DeleteSheet for the
        /// approve_flag check and by DeleteSheet for the delete itself.
        /// </summary>
        private EVMETOR.Core.Data.Flying.IDbContext _context;
        /// <summary>
        /// Runs the raw SQL queries and supplies the transactions whose connection AddSheet,
        /// UpdateSheet and ConfirmSheet use for their commands.
        /// </summary>
        private EVMETOR.Core.Data.IDatabaseHelper _helper;
        public CutgoodsService(EVMETOR.Core.Data.Flying.IDbContext context, EVMETOR.Core.Data.IDatabaseHelper helper)
        {
            this._context = context;
            this._helper = helper;
        }

        /// <summary>
        /// 查找未回复砍货单数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            // Every filter is read from the request's rule set by name; a missing rule comes back
            // through GetQueryCondiction, and each value then goes into a SQL parameter rather
            // than into the SQL text.
            var queryRules = request.Rules;
            var itemno = queryRules.GetQueryCondiction<string>("itemno");
            var beginDateString = queryRules.GetQueryCondiction<string>("beginDate");
            var endDateString = queryRules.GetQueryCondiction<string>("endDate");
            var isPaged = queryRules.GetQueryCondiction<string>("EnablePagination"); //是否分页查询
            queryRules.GetFilterQuery();

            // Paging stays on when the EnablePagination rule is absent; it is turned off only when
            // the rule is present and IsTrue reports false for it.
            var disablePagination = isPaged != null && !isPaged.IsTrue(); //是否 不分页查询
            // Numbers the rows newest first by oper_date. It turns approve_flag and confirm_status
            // into display text and counts every reply for the sheet as CommentNum, whether or not
            // the reply is confirmed.
            var sql = @"SELECT ROW_NUMBER() OVER(ORDER BY info.oper_date desc) AS nums,
	                            info.sheet_no,
	                            info.item_no,
	                            (select item_name from t_bd_item_info where info.item_no = t_bd_item_info.item_no) item_name,
	                            info.item_size,
                                info.oper_date,
                                info.approve_flag,
                                (case when approve_flag = '1' then '已提交' else '未提交'end) as web_status,
                                (case when confirm_status = '1' then '已确认' else '未确认'end) as confirm_status,
                                (select sup_name from t_bd_supcust_info where supcust_no = info.main_sup ) as sup_name,
                            (SELECT COUNT(1) FROM t_web_supplier_reply WHERE sheet_no = info.sheet_no) AS CommentNum
                        from t_web_chopgoods_info info
                        where info.item_no like @Cutitemno
	                            and info.oper_date >= @beginDate and info.oper_date<=@endDate";

            // Only the exact value "1" selects the supplier view; null, blank or any other value
            // leaves the merchant view, which sees every sheet in range.
            var enableSupp = request.Rules.GetQueryCondiction<string>("EnableSupp"); //1 供应商查询 0 商家查询
            var saleWay = "%";

            // In the supplier view a sheet is visible when UserType is '0' or contains the
            // supplier's name type, for example a type X gives the pattern %X%.
            if (string.IsNullOrWhiteSpace(enableSupp) == false && enableSupp.Equals("1"))//供应商查询 0 商家查询
            {
                var supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
                var supcustService = EVMETORContext.Current.Container.Get<ISupcustInfoService>();
                saleWay = supcustService.GetSupNameType(supplierId);
                saleWay = "%" + saleWay + "%";
                // Only a constant clause is appended here; the supplier-derived text reaches the
                // query solely through @saleWay.
                sql += " AND (UserType = '0' OR UserType LIKE @saleWay )";
            }

            // @begin and @end are derived from page and row. For example, page 3 with 20 rows
            // gives @begin 41 and @end 60. With paging off, page 1 and int.MaxValue give 1 and
            // int.MaxValue, so every row falls in range.
            var page = request.PageIndex;
            var row = request.PageSize;
            if (disablePagination)
            {
                page = 1;
                row = int.MaxValue;
            }

            // The item number feeds the LIKE comparison on @Cutitemno, so it is passed through
            // Utility.LikeQueryDefault before binding.
            itemno = Utility.LikeQueryDefault(itemno);

            // QueryDate turns the two date strings into the values bound to @beginDate and
            // @endDate; both bounds are inclusive in the WHERE clause.
            var dt = new QueryDate(beginDateString, endDateString);
            // @saleWay is always bound. When the supplier branch was not taken, it keeps the value
            // "%" and the SQL text does not reference it.
            SqlParameter[] saleWayParams = new SqlParameter[] {
                new SqlParameter("@Cutitemno",itemno) { SqlDbType=SqlDbType.VarChar,Size=50},
                new SqlParameter("@beginDate",dt.BeginDate) { SqlDbType=SqlDbType.DateTime },
                new SqlParameter("@endDate",dt.EndDate) { SqlDbType=SqlDbType.DateTime },
                new SqlParameter("@saleWay",saleWay) { SqlDbType=SqlDbType.VarChar,Size=10},
                new SqlParameter("@begin",(page - 1)*row + 1) { SqlDbType=SqlDbType.Int },
                new SqlParameter("@end",page * row) { SqlDbType=SqlDbType.Int },
            };

            var sqlParams = new List<SqlParameter>(saleWayParams);

            sql = Utility.StringToPagedDataSql(sql);

            var totalCount = 0;

            // The helper fills totalCount through the out parameter, and that count is returned
            // with the page of rows so the caller can size its pager.
            var item = _helper.GetPagedDataTable(sql, System.Data.CommandType.Text, out totalCount, Utility.CreateParameter(sqlParams.ToArray()));

            return new ReportResponseModel(totalCount, item);
        }

        /// <summary>
        /// 查找已回复砍货单数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindConfirmData(ReportQueryModel request)
        {
            // Takes the same filters as FindData plus an optional sheet number, but lists only
            // replies that ConfirmSheet has marked as confirmed, so a sheet can appear once for
            // each confirmed reply.
            var queryRules = request.Rules;
            var itemno = queryRules.GetQueryCondiction<string>("itemno");
            var sheetNo = queryRules.GetQueryCondiction<string>("sheetNo");
            var beginDateString = queryRules.GetQueryCondiction<string>("beginDate");
            var endDateString = queryRules.GetQueryCondiction<string>("endDate");
            var isPaged = queryRules.GetQueryCondiction<string>("EnablePagination"); //是否分页查询
            queryRules.GetFilterQuery();

            // Same rule as FindData: paging is turned off only when EnablePagination is present
            // and not true.
            var disablePagination = isPaged != null && !isPaged.IsTrue(); //是否 不分页查询
            // Inner-joins each sheet to its replies with confirm = '1'. Supplier columns come from
            // the reply, not from the sheet. A blank @sheetNo disables the sheet filter through
            // the @sheetNo = '' test.
            var sql = @"SELECT ROW_NUMBER() OVER(ORDER BY info.oper_date desc) AS nums,
	                            info.sheet_no,
	                            info.item_no,
	                            (select item_name from t_bd_item_info where info.item_no = t_bd_item_info.item_no) item_name,
	                            info.item_size,
                                reply.main_sup,
                                (select sup_name from t_bd_supcust_info where supcust_no = reply.main_sup ) as sup_name,
                                info.oper_date,
                                reply.flag,
                                (case reply.flag when 0 then '否' else '是' end)as flag_name,
                                reply.promotion_flag,
                                reply.purchase_price,
                                reply.memo as other1
                        from t_web_chopgoods_info info,t_web_supplier_reply reply
                        where   info.sheet_no = reply.sheet_no
                                and reply.confirm = '1'
                                and info.item_no like @Cutitemno
                                and (@sheetNo = '' or info.sheet_no = @sheetNo)
	                            and info.oper_date >= @beginDate 
                                and info.oper_date<=@endDate";


            request.Rules.GetQueryCondiction<string>("EnableSupp"); //1 供应商查询 0 商家查询


            // With paging off, page 1 and int.MaxValue give @begin 1 and @end int.MaxValue, as in
            // FindData.
            var page = request.PageIndex;
            var row = request.PageSize;
            if (disablePagination)
            {
                page = 1;
                row = int.MaxValue;
            }

            itemno = Utility.LikeQueryDefault(itemno);

            var dt = new QueryDate(beginDateString, endDateString);
            SqlParameter[] saleWayParams = new SqlParameter[] {
                new SqlParameter("@Cutitemno",itemno) { SqlDbType=SqlDbType.VarChar,Size=50},
                new SqlParameter("@sheetNo",string.IsNullOrWhiteSpace(sheetNo) ? "" : sheetNo) { SqlDbType=SqlDbType.VarChar,Size=20},
                new SqlParameter("@beginDate",dt.BeginDate) { SqlDbType=SqlDbType.DateTime },
                new SqlParameter("@endDate",dt.EndDate) { SqlDbType=SqlDbType.DateTime },
                new SqlParameter("@begin",(page - 1)*row + 1) { SqlDbType=SqlDbType.Int },
                new SqlParameter("@end",page * row) { SqlDbType=SqlDbType.Int },
            };
            var sqlParams = new List<SqlParameter>(saleWayParams);

            sql = Utility.StringToPagedDataSql(sql);

            var totalCount = 0;

            var item = _helper.GetPagedDataTable(sql, System.Data.CommandType.Text, out totalCount, Utility.CreateParameter(sqlParams.ToArray()));

            return new ReportResponseModel(totalCount, item);
        }

        /// <summary>
        /// 获取砍货单信息
        /// </summary>
        /// <param name="sheetNo"></param>
        public CutgoodsModel GetSheetInfo(string sheetNo)
        {
            // A blank sheet number means a new sheet. Nothing is read from the database, and a
            // model is pre-filled with the current operator, the current time and an end date ten
            // days later.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                // 新建
                OperatorModel user = EVMETORContext.Current.CurrentUser;

                CutgoodsModel model = new CutgoodsModel();
                {
                    model.oper_id = user.OperId;
                    model.oper_name = user.OperName;
                    model.oper_date = DateTime.Now;
                    // This end date is only a default for the form; AddSheet later pushes whatever
                    // end date comes back to one second before the following midnight.
                    model.end_date = DateTime.Now.AddDays(10);
                }
                    
                return model;
            }

            // The header row carries approve_flag and UserType, so callers can tell whether the
            // sheet is still editable. The operator name is looked up from t_sys_operator through
            // oper_id.
            string sql = @"select sheet_no,
                        item_no,
                        (select item_name from t_bd_item_info where t_web_chopgoods_info.item_no = item_no) as item_name,
		                item_size,
		                purchase_qty,
                        delivery_cycle,
		                end_date,
                        oper_date,
                        approve_flag,
		                (select oper_name from t_sys_operator where  t_sys_operator.oper_id = t_web_chopgoods_info.oper_id) as oper_name,
                        UserType,
		                memo 
                from t_web_chopgoods_info
                where sheet_no = @sheetNo";

            SqlParameter[] sqlParam = new SqlParameter[] { new SqlParameter("@sheetNo", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 20 } };
            // SingleOrDefault yields null when no row matches and throws if the sheet number
            // matches more than one row.
            var sheet = _helper.ExecuteQueryAsList<CutgoodsModel>(sql, CommandType.Text, sqlParam).SingleOrDefault();
            if (sheet == null)
            {
                return null;
            }

            return sheet;
        }

        /// <summary>
        /// 获取砍货单供货商信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public IList<CutRevertModel> GetDetails(string sheetNo)
        {
            // A blank sheet number returns null rather than an empty list, so callers must check
            // for null before iterating.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            // Returns every reply for the sheet, cheapest purchase price first, whatever its
            // confirm state. Unlike GetSheetAndDetails, it leaves out the confirm column.
            string sql = @"select reply.main_sup,
                                (select sup_name from t_bd_supcust_info where supcust_no = reply.main_sup ) as sup_name,
                                reply.purchase_price,
                                (case reply.flag when 0 then '否' else '是' end)as flag_name,
                                reply.promotion_flag,
                                reply.memo as other1
                                from t_web_supplier_reply reply
                                where sheet_no = @sheet_no
                                order by purchase_price ASC ";
            var resultList = _helper.ExecuteQueryAsList<CutRevertModel>(sql, CommandType.Text, new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 });

            return resultList;
        }

        /// <summary>
        /// 获取砍货单详情
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public CutgoodsModel GetSheetAndDetails(string sheetNo)
        {
            // Combines the header query from GetSheetInfo with the reply list. It returns null for
            // a blank sheet number or an unknown sheet, and never returns a model with null
            // Details for a found sheet.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            string sql = @"select sheet_no,
                        item_no,
                        (select item_name from t_bd_item_info where t_web_chopgoods_info.item_no = item_no) as item_name,
		                item_size,
		                purchase_qty,
                        delivery_cycle,
		                end_date,
                        oper_date,
                        approve_flag,
		                (select oper_name from t_sys_operator where  t_sys_operator.oper_id = t_web_chopgoods_info.oper_id) as oper_name,
                        UserType,
		                memo 
                from t_web_chopgoods_info
                where sheet_no = @sheet_no";

            var model = _helper.ExecuteQueryAsList<CutgoodsModel>(sql, CommandType.Text, new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 }).SingleOrDefault();
            if (model == null)
            {
                return null;
            }

            // Includes reply.confirm, so each detail carries its confirm flag; ConfirmSheet later
            // picks the supplier from details whose confirm is "1".
            string detailsSql = @"select reply.main_sup,
                                (select sup_name from t_bd_supcust_info where supcust_no = reply.main_sup ) as sup_name,
                                reply.purchase_price,
                                (case reply.flag when 0 then '否' else '是' end)as flag_name,
                                reply.promotion_flag,
                                reply.confirm,
                                reply.memo as other1
                                from t_web_supplier_reply reply
                                where sheet_no = @sheet_no
                                order by purchase_price ASC ";
            var detailsResultList = _helper.ExecuteQueryAsList<CutRevertModel>(detailsSql, CommandType.Text, new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 });

            model.Details = detailsResultList;
            return model;
        }

        /// <summary>
        /// 添加采购单信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel AddSheet(CutgoodsModel model)
        {
            // The operator is read before the transaction starts and overrides whatever oper_id
            // the caller put on the model.
            var operId = EVMETORContext.Current.CurrentUser.OperId;

            // The transaction is disposed by the using block on every exit path, including the
            // early return when no sheet number could be created.
            using (var tran = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as System.Data.SqlClient.SqlTransaction)
            {
                string sheetNo = "";
                try
                {
                    #region Add SheetInfo
                    ICommonService com = EVMETORContext.Current.Container.Get<ICommonService>();
                    // The sheet number comes from the common service with the "WK" prefix and the
                    // default branch. It is created inside the try so that a failure there is
                    // logged and rolled back like any other error.
                    sheetNo = com.CreateSheetNo("WK", SystemJoinContext.Current.DefaultBranch);//订单号

                    if (String.IsNullOrWhiteSpace(sheetNo))
                    {
                        return new WebResponseModel { Success = false, Message = "订单号获取失败!" };
                    }

                    model.oper_id = model.oper_id = operId;
                    // Moves the end date to the last second of its day. For example, midnight plus
                    // one day minus one second gives 23:59:59 of the same day. A date that already
                    // carries a time moves by the same 23:59:59.
                    model.end_date = model.end_date.AddDays(1.0).AddSeconds(-1.0);//采购最后则为最后日期23：59：59

                    // The command must be bound to this transaction's connection and to the
                    // transaction itself, or the commit and rollback below would not cover the
                    // insert.
                    var comm = tran.Connection.CreateCommand();
                    comm.Transaction = tran;
                    comm.CommandType = System.Data.CommandType.Text;
                    comm.CommandText = @"INSERT INTO t_web_chopgoods_info ( sheet_no, item_no, item_size,purchase_qty, begin_date, end_date,oper_date,delivery_cycle ,approve_flag,oper_id,UserType,read_flag,confirm_status,memo )
                                            VALUES ( @sheet_no, @item_no, @item_size, @purchase_qty, @begin_date,@end_date, @oper_date, @delivery_cycle, @approve_flag, @oper_id, @UserType,@read_flag,@confirm_status,@memo)";

                    comm.Parameters.Clear();
                    // New sheets always start with approve_flag, read_flag and confirm_status at
                    // "0". begin_date and oper_date both take the current time from separate
                    // DateTime.Now calls.
                    comm.Parameters.AddRange(new SqlParameter[] {
                         new SqlParameter("@sheet_no", sheetNo)         { SqlDbType = SqlDbType.VarChar ,  Size = 20},
                         new SqlParameter("@item_no",  model.item_no)   { SqlDbType = SqlDbType.VarChar ,  Size = 20 },
                         new SqlParameter("@item_size",model.item_size) { SqlDbType = SqlDbType.VarChar ,  Size = 20 },
                         new SqlParameter("@purchase_qty",model.purchase_qty)  { SqlDbType = SqlDbType.Decimal ,Size =20},
                         new SqlParameter("@begin_date", DateTime.Now ) { SqlDbType = SqlDbType.DateTime },
                         new SqlParameter("@end_date",model.end_date) { SqlDbType = SqlDbType.DateTime },
                         new SqlParameter("@oper_date", DateTime.Now)  { SqlDbType = SqlDbType.DateTime},
                         new SqlParameter("@delivery_cycle",model.delivery_cycle) { SqlDbType=SqlDbType.Int,Size=20},
                         new SqlParameter("@approve_flag","0") {SqlDbType = SqlDbType.VarChar ,  Size = 1},
                         new SqlParameter("@oper_id",operId) { SqlDbType = SqlDbType.VarChar ,  Size = 4},
                         new SqlParameter("@UserType",model.UserType) { SqlDbType = SqlDbType.VarChar ,  Size = 10},
                         new SqlParameter("@read_flag","0") { SqlDbType = SqlDbType.VarChar ,  Size = 1},
                         new SqlParameter("@confirm_status","0") { SqlDbType = SqlDbType.VarChar ,  Size = 1},
                         new SqlParameter("@memo",model.memo) { SqlDbType=SqlDbType.VarChar,Size=255}
                    });


                    // The boxed row count from ExecuteNonQuery decides between commit and
                    // rollback. The new sheet number is returned as Data only after the commit.
                    object objectResult = comm.ExecuteNonQuery();
                    int result = 0;
                    if (objectResult != null && int.TryParse(objectResult.ToString(), out result)) //写入成功
                    {
                        // 成功
                        tran.Commit();
                    }
                    else
                    {
                        tran.Rollback();
                        Logger.Error("砍货信息添加失败!", null);
                        return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                    }
                    #endregion

                    return new WebResponseModel { Success = true, Data = sheetNo };

                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    Logger.Error(ex,"");
                    return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                }
            }
        }

        /// <summary>
        ///  修改砍货单信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel UpdateSheet(CutgoodsModel model)
        {
            // The stored row is loaded first, so the approval check does not rely only on the flag
            // sent by the caller. A missing row is not rejected here, and the update then matches
            // nothing.
            var stored = this._context.QueryByKey<CutgoodsInfo>(model.sheet_no, false);
            // Editing is allowed only while the sheet is unapproved; once SubmitSheet has set
            // approve_flag to "1", both the incoming model and the stored row block the change.
            if (model.approve_flag == "1" || (stored != null && stored.approve_flag == "1"))
            {
                return new WebResponseModel { Success = false, Message = "砍货信息修改失败，单据已审核!" };
            }

            var operId = EVMETORContext.Current.CurrentUser.OperId;
            // The same last-second-of-day adjustment as AddSheet. It mutates the caller's model
            // before the transaction, so the caller sees the adjusted end date even if the update
            // later fails.
            model.end_date = model.end_date.AddDays(1.0).AddSeconds(-1.0);

            using (var tran = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as System.Data.SqlClient.SqlTransaction)
            {
                try
                {
                    var comm = tran.Connection.CreateCommand();
                    comm.Transaction = tran;
                    comm.CommandType = System.Data.CommandType.Text;

                    // Only the editable header columns and the operator are rewritten;
                    // approve_flag, oper_date, begin_date and confirm_status keep their stored
                    // values.
                    comm.CommandText = @"update t_web_chopgoods_info 
                                            set item_no = @item_no, 
                                                item_size = @item_size,
                                                purchase_qty = @purchase_qty,
                                                delivery_cycle = @delivery_cycle,
                                                end_date = @end_date,
                                                UserType = @UserType,
                                                oper_id = @operId,
                                                memo=@memo 
                                            WHERE sheet_no = @sheet_no";

                    comm.Parameters.AddRange(new SqlParameter[] {
                         new SqlParameter("@sheet_no", model.sheet_no)         { SqlDbType=SqlDbType.VarChar ,Size=20},
                         new SqlParameter("@item_no",  model.item_no)          { SqlDbType=SqlDbType.VarChar ,Size=20},
                         new SqlParameter("@item_size",model.item_size)        { SqlDbType=SqlDbType.VarChar ,Size=20},
                         new SqlParameter("@purchase_qty",model.purchase_qty)  { SqlDbType=SqlDbType.Decimal ,Size=32},
                         new SqlParameter("@delivery_cycle",model.delivery_cycle) { SqlDbType=SqlDbType.Int},
                         new SqlParameter("@end_date",model.end_date)             { SqlDbType = SqlDbType.DateTime ,Size=10},
                         new SqlParameter("@UserType",model.UserType)          { SqlDbType=SqlDbType.VarChar ,Size=10},
                         new SqlParameter("@operId",operId)                    { SqlDbType=SqlDbType.VarChar ,Size=4},
                         new SqlParameter("@memo",model.memo)                  { SqlDbType=SqlDbType.VarChar,Size=255}
                    });
                    // The update is committed whatever its affected-row count, and the sheet
                    // number from the model is echoed back as Data.
                    comm.ExecuteNonQuery();
                    tran.Commit();

                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.sheet_no };
                }
                catch(Exception ex)
                {

                    tran.Rollback();
                    Logger.Error("砍货信息修改出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
                finally
                {
                    tran.Dispose();
                }

            }

        }

        /// <summary>
        ///  提交砍货单信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel SubmitSheet(CutgoodsModel model)
        {
            try
            {
                // The repository is resolved from the container on each call. The existence check
                // uses an entity carrying only the key.
                var _repository = EVMETORContext.Current.Container.Get<IRepository<CutgoodsInfo>>();
                CutgoodsInfo exist = _repository.GetById(new CutgoodsInfo { sheet_no = model.sheet_no });
                if (exist == null)
                {
                    return new WebResponseModel { Success = false, Message = "提交失败，指定的数据不存在!" };
                }

                // Setting the flag on the caller's model as well as in the table means the
                // caller's copy reflects the submitted state after the call.
                model.approve_flag = "1";
                string sql = @" UPDATE t_web_chopgoods_info SET approve_flag = @approve_flag WHERE sheet_no = @sheetNo ";
                SqlParameter[] para = new SqlParameter[] 
                {
                    new SqlParameter("@sheetNo",model.sheet_no) { SqlDbType=SqlDbType.VarChar,Size=20 },
                    new SqlParameter("@approve_flag",model.approve_flag) { SqlDbType=SqlDbType.Char,Size=1 },
                    
                };
                // The returned value is ignored; success is reported whenever no exception is
                // thrown. Submitting an already submitted sheet simply writes "1" again.
                _repository.DatabaseHelper.ExecuteQueryAsSingle(sql, CommandType.Text, para);

                return new WebResponseModel { Success = true, Message = "提交成功!" };
            }
            catch (System.Exception ex)
            {
                Logger.Error("砍货信息提交出错：", ex);
                return new WebResponseModel { Success = false, Message = "提交失败!" };
            }
        }

        /// <summary>
        /// 确认砍货信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel ConfirmSheet(string sheetNo,CutgoodsModel model)
        {
            // The operator id is read but not used by either statement below.
            var operId = EVMETORContext.Current.CurrentUser.OperId;

            // The confirmed supplier is the first detail whose confirm is "1". This runs before
            // the try block, so a null Details list throws to the caller instead of returning a
            // failure response.
            var main_sup = model.Details.Where(a => a.confirm == "1").Select(a => a.main_sup).FirstOrDefault();

            using (var tran = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as System.Data.SqlClient.SqlTransaction)
            {

                try
                {

                    // Both updates share one command on the transaction's connection, so marking
                    // the reply and stamping the sheet commit or roll back together.
                    var comm = tran.Connection.CreateCommand();
                    comm.Transaction = tran;
                    comm.CommandType = System.Data.CommandType.Text;
                    // Marks only the chosen supplier's reply as confirmed. Any other reply that is
                    // already confirmed is left as it is.
                    comm.CommandText = "update t_web_supplier_reply set confirm = '1' WHERE sheet_no = @sheet_no and main_sup = @main_sup ";
                    comm.Parameters.Clear();
                    comm.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no", sheetNo)   {SqlDbType = SqlDbType.VarChar ,  Size = 20},
                        new SqlParameter("@main_sup",  main_sup)  { SqlDbType = SqlDbType.VarChar ,  Size = 10}
                   });
                    comm.ExecuteNonQuery();

                    // Stamps the sheet as confirmed and records the chosen supplier as its
                    // main_sup, which FindData then shows through confirm_status and sup_name.
                    comm.CommandText = "update t_web_chopgoods_info set confirm_status = '1',main_sup=@main_sup WHERE sheet_no = @sheet_no";
                    // Parameters are cleared before reuse because the second statement rebinds the
                    // same names with its own sizes.
                    comm.Parameters.Clear();
                    comm.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no", sheetNo)   {SqlDbType = SqlDbType.VarChar ,  Size = 20},
                        new SqlParameter("@main_sup",  main_sup)  { SqlDbType = SqlDbType.VarChar ,  Size = 8}
                   });
                    comm.ExecuteNonQuery();

                    tran.Commit();

                    return new WebResponseModel { Success = true, Message = "确认成功!", Data = sheetNo };
                }
                catch(Exception ex)
                {
                    tran.Rollback();
                    Logger.Error("确认供货商信息修改出错", ex);
                    return new WebResponseModel { Success = false, Message = "确认失败!" };
                }
                finally
                {
                    tran.Dispose();
                }
            }
        }

        /// <summary>
        /// 删除砍货单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel DeleteSheet(CutgoodsModel model)
        {
            // Deletion needs the stored row for both an existence check and an approval check; a
            // missing sheet and an approved sheet get different failure messages.
            var exist = this._context.QueryByKey<CutgoodsInfo>(model.sheet_no, false);
            if (exist == null)
            {
                return new WebResponseModel { Success = false, Message = "删除失败，指定的数据不存在!" };
            }
            if (exist.approve_flag == "1")
            {
                return new WebResponseModel { Success = false, Message = "删除失败，单据已审核!" };
            }

            try
            {
                // The delete runs without an explicit transaction. Only the sheet row is removed
                // by key through the context, and any exception is logged and reported as a
                // failure.
                this._context.DeleteByKey<CutgoodsInfo>(model.sheet_no);
                return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.sheet_no };

            }
            catch (Exception ex)
            {
                Logger.Error("单据业务--砍货单删除出错", ex);
                return new WebResponseModel { Success = false, Message = "保存失败!" };
            }

        }
    }
}
