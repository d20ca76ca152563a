/*
 * Manages a supplier's price-adjustment request sheets, stored with trans_no 'IP' as one master
 * row in t_pc_price_flow_master and item rows in t_pc_price_flow_detail. FindData lists the
 * current supplier's sheets as a paged report, GetSheetInfo and GetDetails load one sheet's header
 * and lines for editing, and AddSheet, UpdateSheet and SubmitSheet write them. Every query and
 * write is scoped by the logged-in user's SupplierId, read from EVMETORContext on each call. A
 * sheet stays editable while approve_flag is not "1"; SubmitSheet sets it to "1", after which
 * UpdateSheet and SubmitSheet both refuse the sheet. Master and detail writes share one
 * transaction, so a failed line insert is rolled back together with its header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;
using AlvaTo.Models.BaseData;
using AlvaTo.Models;
using AlvaTo.Supplier.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Entities.Supplier;
using AlvaTo;
using AlvaTo.Common;

namespace MimeLio.Supplier.Business
{
    public class PurcPriceService :ServiceBase, IPurcPriceService
    {
        /// <summary>
        /// Used by FindData, GetSheetInfo, GetDetails and AddSheet; UpdateSheet and SubmitSheet
        /// instead go through the DatabaseHelper of the injected PriceFlowMaster repository.
        /// </summary>
        private IDatabaseHelper _helper = ServiceBase.InitDbHelper();

        #region 调价申请单
        /// <summary>
        /// 查询所有数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            var rules = request.Rules;
            var sheetNo = rules.GetQueryCondiction<string>("sheetNo");
            var beginDate = rules.GetQueryCondiction<string>("beginDate");
            var endDate = rules.GetQueryCondiction<string>("endDate");
            string EnablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            rules.GetQueryCondiction<string>("Url");
            var filterQuery = rules.GetFilterQuery();
            // The sense is inverted: enablePagination is true only when the EnablePagination rule
            // is supplied and is not true, and a true value turns paging off below; a missing rule
            // keeps normal paging.
            bool enablePagination = EnablePagination != null ? !(EnablePagination.IsTrue()) : false; 
            
             // nums numbers rows by sheet_no for paging. Status text: approve_flag '1' (null
             // counts as '0') with other2 '1' gives 通过, with '2' gives 不通过, with anything else
             // 已提交; any other approve_flag gives 未提交.
             string selectSql = @" select ROW_NUMBER() OVER(ORDER BY a.sheet_no) AS nums,
                            RTRIM(sheet_no) as sheet_no,oper_date,a.branch_no,work_date,valid_date,a.other1,b.branch_name,ISNULL(a.approve_flag,'0') AS web_status,ISNULL(a.other2,'') AS client_status,
                            (CASE ISNULL(a.approve_flag,'0') WHEN '1' THEN (CASE ISNULL(a.other2,'') WHEN '1' THEN '通过' WHEN '2' THEN '不通过' else '已提交' END) else '未提交'END) AS sheet_status
                            from t_pc_price_flow_master as a
                            left join t_bd_branch_info as b on a.branch_no = b.branch_no 
                            where trans_no = 'IP' and supcust_no = @supcustNo
                            and sheet_no like @sheetNo 
                            and oper_date BETWEEN @beginDate AND @endDate";

            string supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
            var pageindex = request.PageIndex;
            var pagesize = request.PageSize;
            // With paging off, page 1 of size Int32.MaxValue gives @begin 1 and @end
            // Int32.MaxValue, so every row comes back; with paging on, page 3 of size 20 gives
            // @begin 41 and @end 60.
            if (enablePagination)
            {
                pageindex = 1;
                pagesize = Int32.MaxValue;
            }
            // LikeQueryDefault turns the typed sheet number into the LIKE pattern bound to
            // @sheetNo.
            sheetNo = Utility.LikeQueryDefault(sheetNo);
            // QueryDate converts the begin and end strings into the DateTime bounds of the BETWEEN
            // filter.
            var date = new QueryDate(beginDate, endDate);
            var sp = new[] { 
                new SqlParameter("@supcustNo", supcustNo){SqlDbType = SqlDbType.VarChar,Size = 8},
                new SqlParameter("@sheetNo", sheetNo){SqlDbType = SqlDbType.VarChar,Size = 40},
                new SqlParameter("@beginDate", date.BeginDate){SqlDbType = SqlDbType.DateTime},
                new SqlParameter("@endDate", date.EndDate){SqlDbType = SqlDbType.DateTime},
                new SqlParameter("@begin", (pageindex - 1) * pagesize + 1){SqlDbType = SqlDbType.Int},
                new SqlParameter("@end", pageindex * pagesize){SqlDbType = SqlDbType.Int}};
            var lstParameters = sp.ToList();
            // The base SQL never references @begin or @end, so those two parameters only matter to
            // the paged text this produces.
            selectSql = selectSql.StringToPagedDataSql();
            int totalCount = 0;
            // GetPagedDataTable returns the rows of the requested page and sets totalCount through
            // the out parameter; both go into the response.
            var dt = _helper.GetPagedDataTable(selectSql, CommandType.Text, out totalCount,Utility.CreateParameter(lstParameters.ToArray()));
            return new ReportResponseModel(totalCount, dt);
        }

        /// <summary>
        /// 申请单表头详细
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public PriceFlowModel GetSheetInfo(string sheetNo) 
        {
            //如果未传入sheetNo 则新增
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                // With no sheet number, no query runs: an unsaved template is returned with both
                // dates set to now and chgtype defaulting to "100000".
                string supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
                string operType = EVMETORContext.Current.CurrentUser.OperType;
                var service = EVMETORContext.Current.Container.Get<ISupcustInfoService>();
                string supName = service.GetSupName(supcustNo);
                string chgType = "100000";
                if (operType.Equals("C") || operType.Equals("D"))
                {
                    // Operators of type "C" or "D" get "001000" as the default change type
                    // instead.
                    chgType = "001000";
                }
                return new PriceFlowModel { 
                    oper_date = DateTime.Now,
                    supcust_no = supcustNo,
                    sup_name = supName,
                    chgtype = chgType,
                    valid_date = DateTime.Now
                };
            }
            else //查询数据
            {
                // Filtering on supcust_no as well as sheet_no means another supplier's sheet comes
                // back as null, exactly like a missing one. Unlike FindData, a null other2 is
                // returned as '0' here.
                string selectSql = @"select RTRIM(sheet_no) as sheet_no,oper_date,a.branch_no,valid_date,a.other1,a.memo,
                            b.branch_name,ISNULL(a.approve_flag,'0') AS web_status,chgtype,ISNULL(a.other2,'0') as other2,
                            (CASE ISNULL(a.approve_flag,'0') WHEN '1' THEN (CASE ISNULL(a.other2,'') WHEN '1' THEN '通过' WHEN '2' THEN '不通过' else '已提交' END) else '未提交'END) AS sheet_status
                            from t_pc_price_flow_master as a
                            left join t_bd_branch_info as b on a.branch_no = b.branch_no 
                            WHERE trans_no = 'IP' and sheet_no = @sheet_no and supcust_no = @supcust_no ";
                var sp = new[] {
                    new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                    new SqlParameter("@supcust_no", EVMETORContext.Current.CurrentUser.SupplierId) { SqlDbType = SqlDbType.VarChar, Size = 8 }
                };
                // SingleOrDefault returns null for no match and throws if more than one master row
                // matches.
                var priceFlow = _helper.ExecuteQueryAsList<PriceFlowModel>(selectSql, CommandType.Text, sp).SingleOrDefault();
                if (priceFlow == null)
                {
                    return null;
                }
                return priceFlow;
            }
        }

        /// <summary>
        /// 申请单表体详细
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public IList<PriceFlowDetailModel> GetDetails(string sheetNo)
        {
            //未传入sheetNo 返回null
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                // Callers get null, not an empty list, for a blank sheet number and must check for
                // it.
                return null;
            }
            // The EXISTS clause returns lines only for sheets owned by the current supplier, so
            // another supplier's sheet yields an empty list. The LEFT JOIN keeps lines whose item
            // is missing from t_bd_item_info, with null item_subno and item_name.
            string selectSql = @"select sheet_no,a.item_no,b.item_subno,b.item_name,
                                stock_qty,old_price,new_price,old_price1,new_price1,old_price2,new_price2
                                from t_pc_price_flow_detail AS a
                                LEFT JOIN t_bd_item_info AS b ON a.item_no = b.item_no  
                                WHERE (sheet_no = @sheet_no) 
                                AND EXISTS (SELECT 1 FROM t_pc_price_flow_master AS m WHERE m.sheet_no = a.sheet_no AND m.supcust_no = @supcust_no) ";
            var sp = new[] {
                new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 30 },
                new SqlParameter("@supcust_no", EVMETORContext.Current.CurrentUser.SupplierId) { SqlDbType = SqlDbType.VarChar, Size = 8 }
            };
            var details = _helper.ExecuteQueryAsList<PriceFlowDetailModel>(selectSql, CommandType.Text, sp);
            return details;
        }

        /// <summary>
        /// 新建申请单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel AddSheet(PriceFlowModel model)
        {
            string supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
            var service = EVMETORContext.Current.Container.Get<ISupcustInfoService>();
            // The supplier's sale way from its record is stored as sale_way on the new master row.
            string saleWay = service.GetSupNameType(supcustNo);
            // The transaction is opened before the sheet number exists; the early return below
            // leaves it uncommitted, and disposing it at the end of the using rolls it back.
            using (var conn = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                try
                {
                    var commonService = EVMETORContext.Current.Container.Get<ICommonService>();
                    // The number is generated from the "IP" prefix and the chosen branch; a blank
                    // result aborts before anything is inserted.
                    string sheetNo = commonService.CreateSheetNo("IP", model.branch_no);
                    if (string.IsNullOrWhiteSpace(sheetNo))
                    {
                        return new WebResponseModel { Success = false, Message = "订单号获取失败!" };
                    }
                    // One command bound to the transaction is reused for the master and every
                    // line, so its parameters are cleared before each statement because the names
                    // repeat.
                    var cmd = conn.Connection.CreateCommand();
                    cmd.Transaction = conn;
                    cmd.CommandType = System.Data.CommandType.Text;
                    //插入表头
                    cmd.CommandText = @"INSERT INTO t_pc_price_flow_master ( sheet_no, branch_no, trans_no, oper_date, oper_id, valid_date, sale_way, supcust_no, approve_flag,chgtype, other1 ) VALUES ( @sheet_no, @branch_no, @trans_no, @oper_date, @oper_id, @valid_date, @sale_way, @supcust_no, @approve_flag,@chgtype, @other1)";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new[] { 
                        new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                        new SqlParameter("@branch_no", model.branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                        new SqlParameter("@trans_no", "IP") { SqlDbType = SqlDbType.VarChar, Size = 2 },
                        new SqlParameter("@oper_id", ""){ SqlDbType = SqlDbType.VarChar, Size = 4},
                        new SqlParameter("@oper_date", DateTime.Now) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@valid_date", model.valid_date) { SqlDbType = SqlDbType.DateTime },
                        new SqlParameter("@sale_way", saleWay) { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@supcust_no", supcustNo) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                        new SqlParameter("@approve_flag", "0") { SqlDbType = SqlDbType.VarChar, Size = 1 },
                        new SqlParameter("@chgtype", model.chgtype) { SqlDbType = SqlDbType.VarChar, Size = 10 },
                        new SqlParameter("@other1", model.other1) { SqlDbType = SqlDbType.VarChar, Size = 20 }
                    });
                    // The master goes in first with approve_flag "0" so the sheet stays editable;
                    // oper_date is the server clock, not model.oper_date, and oper_id is an empty
                    // string.
                    cmd.ExecuteNonQuery();
                    //插入表体
                    foreach (var detail in model.Details)
                    {
                        // Each line is inserted under the newly generated sheet number; any
                        // sheet_no sent in the lines is ignored. A null Details throws, which
                        // lands in the catch and rolls everything back.
                        cmd.CommandText = @"INSERT INTO t_pc_price_flow_detail ( sheet_no, item_no, stock_qty, old_price, new_price, old_price1, new_price1, old_price2, new_price2 ) 
                                        VALUES ( @sheet_no, @item_no, @stock_qty, @old_price, @new_price, @old_price1, @new_price1, @old_price2, @new_price2 )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new[] {
                            new SqlParameter("@sheet_no", sheetNo) { SqlDbType = SqlDbType.VarChar,Size = 20 },
                            new SqlParameter("@item_no", detail.item_no) { SqlDbType = SqlDbType.VarChar ,Size = 20},
                            new SqlParameter("@stock_qty", detail.stock_qty ) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@old_price", detail.old_price ) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@new_price", detail.new_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@old_price1", detail.old_price1) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@new_price1", detail.new_price1) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@old_price2", detail.old_price2) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@new_price2", detail.new_price2) { SqlDbType = SqlDbType.Decimal, Size = 20 }
                        });
                        cmd.ExecuteNonQuery();
                    }
                    // Committing only after every line is in makes the sheet appear whole or not
                    // at all; Data carries the generated number the caller needs for later updates
                    // and submission.
                    conn.Commit();
                    return new WebResponseModel { Success = true, Data = sheetNo };
                }
                catch (Exception ie)
                {
                    // Any failure, including one inside sheet number generation, undoes the master
                    // and all lines together; the caller sees a generic message and the exception
                    // goes only to the log.
                    conn.Rollback();
                    Logger.Error(ie, "");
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
            var repository = EVMETORContext.Current.Container.Get<IRepository<PriceFlowMaster>>();
            // This lookup is by sheet_no alone and does not check ownership; ownership is enforced
            // by the WHERE clause of the UPDATE below.
            var priceFlow = repository.GetById(new PriceFlowMaster { sheet_no = model.sheet_no });
            if (priceFlow == null)
            {
                return new WebResponseModel { Success = false, Message = "调价申请单修改失败，指定的数据不存在!" };
            }
            // Sheets already submitted are locked against editing.
            if (priceFlow.approve_flag == "1")
            {
                return new WebResponseModel { Success = false, Message = "调价申请单修改失败，单据已提交!" };
            }
            string supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
            // The existence and status checks above run outside this transaction.
            using (var conn = repository.DatabaseHelper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                 
                try
                {
                    var cmd = conn.Connection.CreateCommand();
                    cmd.Transaction = conn;
                    cmd.CommandType = System.Data.CommandType.Text;
                    //修改表头
                    cmd.CommandText = "UPDATE t_pc_price_flow_master SET branch_no = @branch_no, valid_date = @valid_date,supcust_no = @supcust_no,chgtype = @chgtype,other1=@other1 WHERE sheet_no = @sheet_no AND supcust_no = @supcust_no";
                    // supcust_no is set to the same value it is filtered by, so the owner of the
                    // sheet never changes here.
                    cmd.Parameters.AddRange(new[] { 
                        new SqlParameter("@sheet_no", model.sheet_no){SqlDbType = SqlDbType.VarChar,Size = 20},
                        new SqlParameter("@branch_no",model.branch_no) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength },
                        new SqlParameter("@valid_date",model.valid_date) { SqlDbType = SqlDbType.DateTime },
                       new SqlParameter("@supcust_no",supcustNo) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                       new SqlParameter("@chgtype",model.chgtype) { SqlDbType = SqlDbType.VarChar, Size = 10 },
                         new SqlParameter("@other1",model.other1) { SqlDbType = SqlDbType.VarChar, Size = 20 }
                    });
                    // Zero affected rows means the sheet is missing or belongs to another
                    // supplier; rolling back here happens before any line is touched.
                    if (cmd.ExecuteNonQuery() == 0)
                    {
                        conn.Rollback();
                        return new WebResponseModel { Success = false, Message = "调价申请单修改失败，指定的数据不存在!" };
                    }
                    //删除表体
                    cmd.CommandText = "DELETE FROM t_pc_price_flow_detail WHERE sheet_no = @sheet_no ";
                    // Lines are replaced wholesale: all existing detail rows are deleted and
                    // model.Details reinserted, so Details must hold the complete set, and an
                    // empty list leaves the sheet with no lines.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddRange(new[] { new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 } });
                    cmd.ExecuteNonQuery();
                    //插入表体
                    foreach (var detail in model.Details)
                    {
                        // Lines are written under model.sheet_no, the sheet being edited.
                        cmd.CommandText = @"INSERT INTO t_pc_price_flow_detail ( sheet_no, item_no, stock_qty, old_price, new_price, old_price1, new_price1, old_price2, new_price2 ) 
                                        VALUES ( @sheet_no, @item_no, @stock_qty, @old_price, @new_price, @old_price1, @new_price1, @old_price2, @new_price2 )";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddRange(new[] {
                            new SqlParameter("@sheet_no",model.sheet_no) { SqlDbType = SqlDbType.VarChar,Size = 20 },
                            new SqlParameter("@item_no", detail.item_no) { SqlDbType = SqlDbType.VarChar ,Size = 20},
                            new SqlParameter("@stock_qty", detail.stock_qty ) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@old_price", detail.old_price ) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@new_price", detail.new_price) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@old_price1", detail.old_price1) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@new_price1", detail.new_price1) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@old_price2", detail.old_price2) { SqlDbType = SqlDbType.Decimal, Size = 20 },
                            new SqlParameter("@new_price2", detail.new_price2) { SqlDbType = SqlDbType.Decimal, Size = 20 }
                        });
                        cmd.ExecuteNonQuery();
                    }
                    // Commit only after the delete and every insert succeed, so the old lines
                    // survive any failure in between.
                    conn.Commit();
                    return new WebResponseModel { Success = true,Message ="保存成功!",Data=model.sheet_no};
                }
                catch (Exception ie)
                {
                    // Rolling back restores both the previous header values and the deleted lines.
                    conn.Rollback();
                    Logger.Error("调价申请单修改出错",ie);
                    return new WebResponseModel { Success = false,Message = "保存失败!"};
                }
                finally
                {
                    if (conn != null)
                    {
                        conn.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// 提交申请单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel SubmitSheet(PriceFlowModel model)
        {
            try
            {
                var repository = EVMETORContext.Current.Container.Get<IRepository<PriceFlowMaster>>();
                // Same checks as UpdateSheet: the sheet must exist and must not already be
                // submitted.
                var priceFlow = repository.GetById(new PriceFlowMaster { sheet_no = model.sheet_no });
                if (priceFlow == null)
                {
                    return new WebResponseModel { Success = false, Message = "单据提交失败，指定的数据不存在!" };
                }
                if (priceFlow.approve_flag == "1")
                {
                    return new WebResponseModel { Success = false, Message = "单据提交失败，单据已提交!" };
                }
                // The flag is also written onto the caller's model object, not only to the
                // database.
                model.approve_flag = "1";
                // Only approve_flag is changed; other fields of the model are not written, and the
                // WHERE clause limits the change to the current supplier's sheet.
                string updateMaster = " UPDATE t_pc_price_flow_master SET approve_flag = @approve_flag WHERE sheet_no = @sheet_no AND supcust_no = @supcust_no ";
                var sp = new[]{
                    new SqlParameter("@sheet_no", model.sheet_no) { SqlDbType = SqlDbType.VarChar, Size = 20 },
                    new SqlParameter("@supcust_no", EVMETORContext.Current.CurrentUser.SupplierId) { SqlDbType = SqlDbType.VarChar, Size = 8 },
                    new SqlParameter("@approve_flag", model.approve_flag) { SqlDbType = SqlDbType.VarChar, Size = 1 }
                };
                // The UPDATE runs through ExecuteQueryAsSingle and its result is discarded.
                repository.DatabaseHelper.ExecuteQueryAsSingle(updateMaster, CommandType.Text, sp);
                return new WebResponseModel { Success = true,Message="单据提交成功!" };
            }
            catch (Exception ex)
            {
                // Errors are logged with the exception and reported to the caller only as a
                // generic failure.
                Logger.Error("调价申请单提交出错：", ex);
                return new WebResponseModel { Success = false ,Message ="单据提交失败!"};
            }
        }
        #endregion
    }
}
