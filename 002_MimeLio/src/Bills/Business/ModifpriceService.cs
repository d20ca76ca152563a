/*
 * Stores and reads price-change sheets with transaction type 'IT' in SQL Server, each made of one
 * header row in t_pc_price_flow_master and item rows in t_pc_price_flow_detail. FindData lists the
 * current operator's sheets page by page, GetSheetInfo and GetDetails load one sheet for editing,
 * and AddSheet, UpdateSheet, DeleteSheet and AuditSheet change it. A sheet can be changed only
 * while approve_flag is not '1'; AuditSheet sets it to '1', after which UpdateSheet and
 * DeleteSheet turn the sheet away. Multi-row writes run in one ReadCommitted transaction, and
 * errors caught in a try block are logged and returned as a failed WebResponseModel.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Flying;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using AlvaTo.Common;
using AlvaTo.Common.BaseData;
using AlvaTo.Entities.Supplier;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Bills.Business;
using AlvaTo.Utils;
using Castle.Windsor;

namespace MimeLio.Bills.Business
{
    public class ModifpriceService : ServiceBase, IModifpriceService
    {
        private IDbContext _context;
        /// <summary>
        /// Runs the queries and opens the transactions for FindData, GetSheetInfo, GetDetails,
        /// AddSheet and DeleteSheet; UpdateSheet and AuditSheet use the repository's own
        /// DatabaseHelper instead.
        /// </summary>
        private IDatabaseHelper _helper;

        public ModifpriceService(IDbContext context, IDatabaseHelper helper)
        {
            _context = context;
            _helper = helper;
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <returns></returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            var rules = request.Rules;
            #region 取查询条件
            // Every condition is read with the false flag, so any of them may be absent; sheetNo
            // then goes through LikeQueryDefault and the dates through QueryDate before they reach
            // the SQL.
            string sheetNo = rules.GetQueryCondiction<string>("sheetNo", false);//单据
            string beginDate = rules.GetQueryCondiction<string>("beginDate", false);//开始时间（业务时间）
            string endDate = rules.GetQueryCondiction<string>("endDate", false);//结束时间
            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination", false);//分页
            string urlName = rules.GetQueryCondiction<string>("Url", false); //离开页面名
            // filter is read here but is not appended to querySql below.
            string filter = rules.GetFilterQuery();
            #endregion

            // Paging stays on when EnablePagination is absent (null); it is turned off only when
            // the value is present and IsTrue() reports false.
            bool notPaging = enablePagination != null && !enablePagination.IsTrue();
            // sheet_status is derived from two flags: approve_flag (null read as '0') other than
            // '1' gives 'not submitted'; with approve_flag '1', other2 '1' gives 'passed', '2'
            // gives 'not passed', and anything else, including null, gives 'submitted'. Only the
            // current operator's 'IT' sheets within the date range are listed.
            string querySql = @" select ROW_NUMBER() OVER(ORDER BY a.sheet_no) AS nums,
                            RTRIM(sheet_no) as sheet_no,oper_date,a.branch_no,work_date,valid_date,a.other1,b.branch_name,ISNULL(a.approve_flag,'0') AS web_status,ISNULL(a.other2,'') AS client_status,
                            (CASE ISNULL(a.approve_flag,'0') WHEN '1' THEN (CASE ISNULL(a.other2,'') WHEN '1' THEN '通过' WHEN '2' THEN '不通过' else '已提交' END) else '未提交'END) AS sheet_status
                            from t_pc_price_flow_master as a
                            left join t_bd_branch_info as b on a.branch_no = b.branch_no 
                            where trans_no = 'IT' and oper_id = @operId
                            and sheet_no like @sheetNo 
                            and oper_date BETWEEN @beginDate AND @endDate";

            #region 附加查询
            // Binding the operator id from the signed-in user limits the list to sheets that user
            // created.
            string operId = EVMETORContext.Current.CurrentUser.OperId;
            int page = request.PageIndex;
            int rows = request.PageSize;
            //分页
            if (notPaging)
            {
                page = 1;
                // With page 1 and int.MaxValue rows, @begin is 0 * rows + 1 = 1 and @end is 1 *
                // int.MaxValue, so the range covers every row and the product does not overflow.
                rows = int.MaxValue;
            }

            sheetNo = sheetNo.LikeQueryDefault();
            var dt = new QueryDate(beginDate, endDate);

            // @begin and @end are not used in querySql itself; they hold the inclusive row range
            // for the SQL produced by StringToPagedDataSql. For page 2 of 20 rows, @begin = (2 -
            // 1) * 20 + 1 = 21 and @end = 2 * 20 = 40, matched against the nums ROW_NUMBER column.
            SqlParameter[] @params = new  SqlParameter[] {
                new SqlParameter("@operId", operId){ SqlDbType= SqlDbType.VarChar, Size = 8 },
                new SqlParameter("@sheetNo", sheetNo){ SqlDbType= SqlDbType.VarChar, Size = 40 },
                new SqlParameter("@beginDate", dt.BeginDate){ SqlDbType= SqlDbType.DateTime},
                new SqlParameter("@endDate",dt.EndDate){ SqlDbType= SqlDbType.DateTime} ,
                new SqlParameter("@begin", (page - 1) * rows + 1 ){ SqlDbType= SqlDbType.Int } ,
                new SqlParameter("@end", page * rows ){ SqlDbType= SqlDbType.Int }
              };
            List<SqlParameter> paramList = @params.ToList();

            // Must come after querySql is fully built, because the paging wrapper is applied to
            // the finished text.
            querySql = querySql.StringToPagedDataSql();
            #endregion 
            int total = 0;
            // total comes back through the out argument and is passed with the row set, so the
            // caller gets the full match count and not just this page's size.
            var dr = _helper.GetPagedDataTable(querySql, System.Data.CommandType.Text, out total, paramList.ToArray().CreateParameter());
            return new ReportResponseModel(total, dr);
        }

        //获取单据信息
        public PriceFlowModel GetSheetInfo(string sheetNo)
        {
            // A blank number means a new sheet is being started: its defaults come from the
            // signed-in user (sheet branch and operator) and the current time, and nothing is read
            // from the database.
            if (string.IsNullOrWhiteSpace(sheetNo))//为空时创建一个新的单据对象
            {
                var _sheet = new PriceFlowModel();
                _sheet.branch_no = EVMETORContext.Current.CurrentUser.SheetBranch;
                // The branch service is taken from the container on each call, so the branch name
                // shown for a new sheet is looked up now and not cached.
                IBranchInfoService _branchService = EVMETORContext.Current.Container.Get<IBranchInfoService>();
                _sheet.branch_name = _branchService.GetBranchName(_sheet.branch_no);
                _sheet.oper_id = EVMETORContext.Current.CurrentUser.OperId;
                _sheet.oper_date = DateTime.Now;
                _sheet.valid_date = DateTime.Now;
                return _sheet;
            }
            string sql = @"select RTRIM(sheet_no) as sheet_no,oper_date,a.branch_no,valid_date,a.other1,a.memo,
                            b.branch_name,ISNULL(a.approve_flag,'0') AS web_status,chgtype,ISNULL(a.other2,'0') as other2,
                            (CASE ISNULL(a.approve_flag,'0') WHEN '1' THEN (CASE ISNULL(a.other2,'') WHEN '1' THEN '通过' WHEN '2' THEN '不通过' else '已提交' END) else '未提交'END) AS sheet_status
                            from t_pc_price_flow_master as a
                            left join t_bd_branch_info as b on a.branch_no = b.branch_no 
                            WHERE trans_no = 'IT' and sheet_no = @sheet_no ";
            // SingleOrDefault returns null when no 'IT' sheet has this number and throws if more
            // than one row matches, so sheet_no must be unique for that transaction type.
            var model = _helper.ExecuteQueryAsList<PriceFlowModel>(sql, CommandType.Text, new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 }).SingleOrDefault();
            if (model == null)
                return null;
            return model;
        }

        /// <summary>
        /// 获取明细信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public IList<PriceFlowDetailModel> GetDetails(string sheetNo)
        {
            // A blank number returns null rather than an empty list, so callers must check for
            // null.
            if (string.IsNullOrWhiteSpace(sheetNo))
                return null;
            // profit_rate follows the bi_profit_price system setting. When it is '0', the rate is
            // sale_price/price - 1, or 1 when price is 0; otherwise it is (sale_price -
            // price)/sale_price, which is NULL when sale_price is 0. With price 8 and sale_price
            // 10 this gives 10/8 - 1 = 0.25 in the first mode and (10 - 8)/10 = 0.2 in the other.
            // price_diff and saleprice_diff are new minus old for the base price and for price 1.
            string sql = @"select sheet_no,a.item_no,b.item_subno,b.item_name,b.base_price,b.unit_no,
		                        stock_qty,old_price,new_price,old_price1,new_price1,old_price2,new_price2,
		                        old_price3,new_price3,old_price4,new_price4,(new_price - old_price) as price_diff,
		                        (new_price1 - old_price1) as saleprice_diff,
		                        (case (select sys_var_value from t_sys_system where sys_var_id = 'bi_profit_price') 
			                        when '0' then case price when 0 then 1 else sale_price/price - 1  end
			                        else (sale_price - price)/NULLIF(sale_price, 0) end ) as profit_rate 
		                        from t_pc_price_flow_detail AS a
		                        LEFT JOIN t_bd_item_info AS b ON a.item_no = b.item_no   
                                WHERE (sheet_no = @sheet_no) ";
            var ds = _helper.ExecuteQueryAsList<PriceFlowDetailModel>(sql, CommandType.Text, new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 });
            return ds;
        }



        /// <summary>
        /// 新增价格提价单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel AddSheet(PriceFlowModel model)
        {
            var oper_id = EVMETORContext.Current.CurrentUser.OperId;
            using (var tran = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    //创建表头单号
                    ICommonService _common = EVMETORContext.Current.Container.Get<ICommonService>();
                    // The sheet number is made from the 'IT' prefix and the sheet's branch before
                    // any row is written; an empty result ends the call and nothing is inserted.
                    string sheetNo = _common.CreateSheetNo("IT", model.branch_no);
                    if (string.IsNullOrWhiteSpace(sheetNo))
                    {
                        // Returning inside the using block without Commit lets the transaction be
                        // disposed uncommitted, which rolls it back, so no partial sheet is left
                        // behind.
                        return new WebResponseModel { Success = false, Message = "订单号获取失败!" };
                    }
                    // A single command is bound to the transaction and reused for the header and
                    // every detail row, so all inserts commit or roll back together.
                    var command = tran.Connection.CreateCommand();
                    command.Transaction = tran;
                    command.CommandType = CommandType.Text;

                    //插入表头
                    #region 插入表头
                    command.CommandText = @"INSERT INTO t_pc_price_flow_master ( sheet_no, branch_no, trans_no, oper_date, oper_id, valid_date, approve_flag,chgtype, other1 ) VALUES ( @sheet_no, @branch_no, @trans_no, @oper_date, @oper_id, @valid_date, @approve_flag,@chgtype, @other1)";
                    command.Parameters.Clear();
                    // The new header always starts with approve_flag '0' and oper_date set to now,
                    // whatever the incoming model holds, so a new sheet is never already
                    // submitted.
                    command.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no",sheetNo)  {SqlDbType=SqlDbType.VarChar,Size = 20},
                        new SqlParameter("@branch_no",model.branch_no)  {SqlDbType=SqlDbType.VarChar,Size =SystemJoinContext.Current.BranchLength},
                        new SqlParameter("@trans_no","IT")  {SqlDbType=SqlDbType.VarChar,Size =2},
                        new SqlParameter("@oper_id",oper_id)  {SqlDbType=SqlDbType.VarChar,Size =4},
                        new SqlParameter("@oper_date",DateTime.Now)  {SqlDbType=SqlDbType.DateTime},
                        new SqlParameter("@valid_date",model.valid_date)  {SqlDbType=SqlDbType.DateTime},
                        new SqlParameter("@approve_flag","0")  {SqlDbType=SqlDbType.VarChar,Size = 1},
                        new SqlParameter("@chgtype",model.chgtype)  {SqlDbType=SqlDbType.VarChar,Size = 10},
                        new SqlParameter("@other1",model.other1)  {SqlDbType=SqlDbType.VarChar,Size = 20},
                    });
                    command.ExecuteNonQuery();
                    #endregion
                    //插入明细数据
                    foreach (var item in model.Details)
                    {
                        #region 插入明细
                        command.CommandText = @"INSERT INTO t_pc_price_flow_detail ( sheet_no, item_no, stock_qty, old_price, new_price, old_price1, new_price1, old_price2, new_price2, old_price3, new_price3, old_price4, new_price4 ) 
                                        VALUES ( @sheet_no, @item_no, @stock_qty, @old_price, @new_price, @old_price1, @new_price1, @old_price2, @new_price2, @old_price3, @new_price3, @old_price4, @new_price4 )";
                        command.Parameters.Clear();
                        command.Parameters.AddRange(new SqlParameter[] {
                            new SqlParameter("@sheet_no",sheetNo)  {SqlDbType=SqlDbType.VarChar,Size = 20},
                            new SqlParameter("@item_no",item.item_no)  {SqlDbType=SqlDbType.VarChar,Size =20},
                            new SqlParameter("@stock_qty",item.stock_qty)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@old_price",item.old_price)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@new_price",item.new_price)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@old_price1",item.old_price1)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@new_price1",item.new_price1)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@old_price2",item.old_price2)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@new_price2",item.new_price2)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@old_price3",item.old_price3)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@new_price3",item.new_price3)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@old_price4",item.old_price4)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@new_price4",item.new_price4)  {SqlDbType=SqlDbType.Decimal,Size =20},
                        });
                        command.ExecuteNonQuery();
                        #endregion
                    }

                    // Commit only after the header and all details are inserted; the new sheet
                    // number is returned in Data for the caller to reload the sheet.
                    tran.Commit();

                    return new WebResponseModel { Success = true, Data = sheetNo };
                }
                catch (Exception ex)
                {
                    // Any failure in the header or detail inserts undoes the whole sheet, and the
                    // caller sees only a generic error message while the exception goes to the
                    // log.
                    tran.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel { Success = false, Message = "服务器内部错误!" };
                }
            }
        }

        /// <summary>
        /// 修改调价申请单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel UpdateSheet(PriceFlowModel model)
        {
            var masRepository= EVMETORContext.Current.Container.Get<IRepository<PriceFlowMaster>>();
            // The existence and approve_flag checks read the header before the transaction is
            // opened, so they reflect the state at that moment.
            var curMas = masRepository.GetById(new PriceFlowMaster() { sheet_no = model.sheet_no });
            if (curMas == null)
            {
                return new WebResponseModel() { Success = false, Message = "调价申请单修改失败，指定的数据不存在!" };
            }
            // A submitted sheet (approve_flag '1') may not be edited; the same guard appears in
            // DeleteSheet and AuditSheet.
            if (curMas.approve_flag == "1")
            {
                return new WebResponseModel() { Success = false, Message = "调价申请单修改失败，单据已提交!" };
            }
            using (var tran = masRepository.DatabaseHelper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    var command = tran.Connection.CreateCommand();
                    command.Transaction = tran;
                    command.CommandType = CommandType.Text;
                    // Only branch, valid date, chgtype and other1 are updated in the header;
                    // sheet_no, operator, oper_date and approve_flag keep their stored values.
                    command.CommandText = "UPDATE t_pc_price_flow_master SET branch_no = @branch_no, valid_date = @valid_date,chgtype = @chgtype,other1=@other1 WHERE sheet_no = @sheet_no";
                    command.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no",model.sheet_no)  {SqlDbType=SqlDbType.VarChar,Size = 20},
                        new SqlParameter("@branch_no",model.branch_no)  {SqlDbType=SqlDbType.VarChar,Size =SystemJoinContext.Current.BranchLength},
                        new SqlParameter("@valid_date",model.valid_date)  {SqlDbType=SqlDbType.DateTime},
                        new SqlParameter("@chgtype",model.chgtype)  {SqlDbType=SqlDbType.VarChar,Size = 10},
                        new SqlParameter("@other1",model.other1)  {SqlDbType=SqlDbType.VarChar,Size = 20},
                    });
                    command.ExecuteNonQuery();

                    //处理原始报价明细信息
                    command.CommandText = "DELETE FROM t_pc_price_flow_detail WHERE sheet_no = @sheet_no ";
                    command.Parameters.Clear();
                    command.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no",model.sheet_no)  {SqlDbType=SqlDbType.VarChar,Size = 20},
                    });
                    command.ExecuteNonQuery();
                    //新增新的报价明细信息
                    foreach (var item in model.Details)
                    {
                        command.CommandText = @"INSERT INTO t_pc_price_flow_detail ( sheet_no, item_no, stock_qty, old_price, new_price, old_price1, new_price1, old_price2, new_price2, old_price3, new_price3, old_price4, new_price4 ) 
                                        VALUES ( @sheet_no, @item_no, @stock_qty, @old_price, @new_price, @old_price1, @new_price1, @old_price2, @new_price2, @old_price3, @new_price3, @old_price4, @new_price4 )";
                        command.Parameters.Clear();
                        command.Parameters.AddRange(new SqlParameter[] {
                            new SqlParameter("@sheet_no",model.sheet_no)  {SqlDbType=SqlDbType.VarChar,Size = 20},
                            new SqlParameter("@item_no",item.item_no)  {SqlDbType=SqlDbType.VarChar,Size =20},
                            new SqlParameter("@stock_qty",item.stock_qty)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@old_price",item.old_price)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@new_price",item.new_price)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@old_price1",item.old_price1)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@new_price1",item.new_price1)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@old_price2",item.old_price2)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@new_price2",item.new_price2)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@old_price3",item.old_price3)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@new_price3",item.new_price3)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@old_price4",item.old_price4)  {SqlDbType=SqlDbType.Decimal,Size =20},
                            new SqlParameter("@new_price4",item.new_price4)  {SqlDbType=SqlDbType.Decimal,Size =20},
                        });
                        command.ExecuteNonQuery();
                    }
                    // The header update, the delete and every insert commit together, and on
                    // success the sheet number is returned in Data.
                    tran.Commit();
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    Logger.Error("调价申请单修改出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
            }
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel DeleteSheet(PriceFlowModel model)
        {
            //处理原始报价删除主单一行记录，明细行自动
            var masRepository = EVMETORContext.Current.Container.Get<IRepository<PriceFlowMaster>>();
            // The lookup returns a failure message for a missing sheet and for one already
            // submitted before any delete is attempted.
            var curMas = masRepository.GetById(new PriceFlowMaster() { sheet_no = model.sheet_no });
            if (curMas == null)
            {
                return new WebResponseModel() { Success = false, Message = "删除失败，指定的数据不存在!" };
            }
            if (curMas.approve_flag == "1")
            {
                return new WebResponseModel() { Success = false, Message = "删除失败，单据已审核!" };
            }
            using (var tran = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    var command = tran.Connection.CreateCommand();
                    command.Transaction = tran;
                    command.CommandType = CommandType.Text;
                    // The SQL repeats the approve_flag check, so a sheet submitted after the
                    // earlier read is left in place instead of being deleted.
                    command.CommandText = "delete from t_pc_price_flow_master WHERE sheet_no = @sheet_no and (approve_flag IS NULL OR approve_flag <> '1')";
                    command.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no",model.sheet_no)  {SqlDbType=SqlDbType.VarChar,Size = 20},
                    });
                    command.ExecuteNonQuery();
                    command.CommandText = "DELETE FROM t_pc_price_flow_master WHERE sheet_no = @sheet_no ";
                    command.Parameters.Clear();
                    command.Parameters.AddRange(new SqlParameter[] {
                        new SqlParameter("@sheet_no",model.sheet_no)  {SqlDbType=SqlDbType.VarChar,Size = 20},
                    });
                    command.ExecuteNonQuery();

                    // Both statements commit together; the reply uses the same "saved" messages as
                    // UpdateSheet.
                    tran.Commit();
                    return new WebResponseModel { Success = true, Message = "保存成功!", Data = model.sheet_no };
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    Logger.Error("单据业务--要货单删除出错", ex);
                    return new WebResponseModel { Success = false, Message = "保存失败!" };
                }
            }
        }

        /// <summary>
        /// 提交调价申请单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel AuditSheet(PriceFlowModel model)
        {
            try
            {
                //查询当前单据状态
                var masRepository = EVMETORContext.Current.Container.Get<IRepository<PriceFlowMaster>>();
                // The current header is read first so a missing or already submitted sheet returns
                // a failure message without any update.
                var curMas = masRepository.GetById(new PriceFlowMaster() { sheet_no = model.sheet_no });
                if (curMas == null)
                {
                    return new WebResponseModel() { Success = false, Message = "单据提交失败，指定的数据不存在!" };
                }
                if (curMas.approve_flag == "1")
                {
                    return new WebResponseModel() { Success = false, Message = "单据提交失败，单据已提交!" };
                }
                // The flag is also written back into the caller's model, so the passed-in object
                // shows the sheet as submitted after this call.
                model.approve_flag = "1";
                string sql = " UPDATE t_pc_price_flow_master SET approve_flag = @approve_flag WHERE sheet_no = @sheet_no ";
                SqlParameter[] @params = new SqlParameter[] {
                    new SqlParameter("@sheet_no",model.sheet_no)  {SqlDbType=SqlDbType.VarChar,Size = 20},
                    new SqlParameter("@approve_flag",model.approve_flag)  {SqlDbType=SqlDbType.VarChar,Size =1},
                };
                // A single-row update runs without an explicit transaction; the whole method sits
                // in one try block, so a failure in the lookup or in this update is logged and
                // reported as a failed submission.
                masRepository.DatabaseHelper.ExecuteQueryAsSingle(sql, System.Data.CommandType.Text, @params);
                return new WebResponseModel { Success = true, Message = "单据提交成功!" };
            }
            catch (Exception ex)
            {
                Logger.Error("调价申请单提交出错：", ex);
                return new WebResponseModel { Success = false, Message = "单据提交失败!" };
            }
        }
    }
}
