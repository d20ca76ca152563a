/*
 * Serves a supplier's view of cut-goods sheets in t_web_chopgoods_info and the replies they
 * collect in t_web_supplier_reply. Every method reads the current user from
 * EVMETORContext.Current, and the supplier id scopes which replies and confirmed sheets that user
 * sees. The list queries narrow sheets by the supplier's sale type, which
 * ISupcustInfoService.GetSupNameType provides, matched against UserType with LIKE. Single-sheet
 * loads return a header model, optionally with this supplier's reply rows as Details. Reply rows
 * are written in one ReadCommitted transaction, so a failed batch leaves no partial reply.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Castle.Core.Logging;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Models.Sys;
using AlvaTo.Supplier.BaseData;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;
using System.Collections;

namespace MimeLio.Supplier.Business
{
    /// <summary>
    /// 切货回复服务层
    /// </summary>
    public class CutRevertService : ServiceBase, ICutRevertService
    {
        /// <summary>
        /// Created by InitDbHelper when the service is constructed; every query and transaction in
        /// this class goes through this one helper.
        /// </summary>
        private IDatabaseHelper _helper = InitDbHelper();

        #region 查询
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            // Each filter value below is looked up by name in this rule list, so the names must
            // match what the caller sends.
            IList<CondictionRule> rules = request.Rules;

            string itemNo = rules.GetQueryCondiction<string>("itemno");

            string beginDate = rules.GetQueryCondiction<string>("beginDate");

            string endDate = rules.GetQueryCondiction<string>("endDate");

            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination");

            string fqd = rules.GetFilterQuery();

            // Paging is switched off only when EnablePagination is present and IsTrue rejects it;
            // a missing key (null) keeps normal paging.
            bool isReportExport = enablePagination != null && (!enablePagination.IsTrue());

            // Two branches are joined with UNION ALL: sheets whose confirm_status is not '1' are
            // visible to every supplier passing the sale-type filter, while confirmed sheets
            // appear only to their main_sup. reply_status becomes 1 when the current supplier has
            // any reply to the sheet, and '0' otherwise. sup_confirm_status becomes 1 when any
            // supplier's reply has confirm='1'. Both branches also require approve_flag = '1'.
            // nums numbers rows newest first. @begin and @end do not appear in this text; they are
            // passed alongside it once StringToPagedDataSql has transformed it.
            StringBuilder sbSql = new StringBuilder(@"SELECT ROW_NUMBER() OVER(ORDER BY a.oper_date desc) AS nums, a.*,
                        (CASE reply_status WHEN '0' THEN '未处理' else '已回复' end) as approve_name,
                        (CASE sup_confirm_status when '0' then '未确认供货' else '已确认供货' end) as sup_confirm_name
                        from
		                (select
                                    info.sheet_no,
                                    info.item_no,
                                    (select item_name from t_bd_item_info where info.item_no = t_bd_item_info.item_no) item_name,
                                    info.item_size,
                                    info.oper_date,
                                    ISNULL((SELECT TOP 1 1 FROM t_web_supplier_reply WHERE main_sup = @main_sup AND sheet_no = info.sheet_no),'0') AS reply_status,
                                    ISNULL((SELECT TOP 1 1 FROM t_web_supplier_reply WHERE sheet_no = info.sheet_no AND confirm='1'),'0') AS sup_confirm_status 
                            from t_web_chopgoods_info info                           
                            where info.item_no like @Cutitemno
                                    and info.oper_date >= @beginDate and info.oper_date<=@endDate
                                    and confirm_status <> '1'
                                    AND (UserType = '0' OR UserType LIKE @saleWay ) AND approve_flag = '1'
                            union all
                            select
                                    info.sheet_no,
                                    info.item_no,
                                    (select item_name from t_bd_item_info where info.item_no = t_bd_item_info.item_no) item_name,
                                    info.item_size,
                                    info.oper_date,
                                    ISNULL((SELECT TOP 1 1 FROM t_web_supplier_reply WHERE main_sup = @main_sup AND sheet_no = info.sheet_no),'0') AS reply_status,
                                    ISNULL((SELECT TOP 1 1 FROM t_web_supplier_reply WHERE sheet_no = info.sheet_no AND confirm='1'),'0') AS sup_confirm_status 
                            from t_web_chopgoods_info info                            
                            where info.item_no like @Cutitemno
                                    and info.oper_date >= @beginDate and info.oper_date<=@endDate
                                    and confirm_status = '1'
                                    and main_sup = @main_sup
                                    AND (UserType = '0' OR UserType LIKE @saleWay ) AND approve_flag = '1'
                            ) a");

            // Only an EnableSupp value of exactly "1" turns on the sale-type filter; any other
            // value leaves saleWay as "%".
            string enableSupp = rules.GetQueryCondiction<string>("EnableSupp");

            // The supplier id feeds @main_sup whether or not the sale-type filter is on, so reply
            // status and confirmed sheets are always judged for this supplier.
            string supId = EVMETORContext.Current.CurrentUser.SupplierId;

            // With "%", UserType LIKE '%' matches any non-null UserType, so the sale-type test
            // passes for every row except those with a NULL UserType.
            string saleWay = "%";

            if (!string.IsNullOrWhiteSpace(enableSupp) && enableSupp.Equals("1"))
            {
                ISupcustInfoService supcustInfoService = EVMETORContext.Current.Container.Get<ISupcustInfoService>();

                saleWay = supcustInfoService.GetSupNameType(supId);

                // Example: a sale type of "2" becomes "%2%", which matches any UserType containing
                // 2; rows with UserType '0' pass through the other half of the OR.
                saleWay = "%" + saleWay + "%";
            }

            int pageIndex = request.PageIndex;

            int pageSize = request.PageSize;

            // Export fetches everything as one page: pageIndex 1 and int.MaxValue give @begin =
            // (1-1)*MaxValue+1 = 1 and @end = 1*MaxValue, with no overflow because the index is 1.
            if (isReportExport)
            {
                pageIndex = 1;

                pageSize = int.MaxValue;
            }

            // The result is bound to @Cutitemno, which both branches compare with LIKE.
            itemNo = Utility.LikeQueryDefault(itemNo);

            var queryDate = new QueryDate(beginDate, endDate);

            // Worked page bounds: pageIndex 3 and pageSize 20 give @begin = 41 and @end = 60.
            SqlParameter[] arrParameter = new[]
            {
                new SqlParameter("@Cutitemno", itemNo) { SqlDbType = SqlDbType.VarChar, Size = 50 },
                new SqlParameter("@beginDate", queryDate.BeginDate) { SqlDbType = SqlDbType.DateTime },
                new SqlParameter("@endDate", queryDate.EndDate) { SqlDbType = SqlDbType.DateTime },
                new SqlParameter("@saleWay", saleWay) { SqlDbType = SqlDbType.VarChar,Size = 10 },
                new SqlParameter("@main_sup", supId) { SqlDbType = SqlDbType.VarChar,Size = 10 },
                new SqlParameter("@begin", ((pageIndex -1 ) * pageSize + 1)) {SqlDbType =  SqlDbType.Int},
                new SqlParameter("@end", ((pageIndex) * pageSize) ) {SqlDbType =  SqlDbType.Int}
            };

            List<SqlParameter> sqlListParameter = arrParameter.ToList();

            string strSql = sbSql.ToString();

            strSql = Utility.StringToPagedDataSql(strSql);

            int totalCount = 0;

            // The helper returns one page of rows and reports the full match count through
            // totalCount, so the count is not the size of dr.
            DataTable dr = _helper.GetPagedDataTable(strSql, CommandType.Text, out totalCount
                                                     , Utility.CreateParameter(sqlListParameter.ToArray()));

            return new ReportResponseModel(totalCount, dr);
        }
        #endregion

        /// <summary>
        /// 查询出头信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public CutgoodsModel GetSheetInfo(string sheetNo)
        {
            // A blank sheet number returns an unsaved template without touching the database: it
            // carries the current operator, oper_date now and end_date ten days later.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                OperatorModel op = EVMETORContext.Current.CurrentUser;
                return new CutgoodsModel
                {
                    oper_id = op.OperId,
                    oper_name = op.OperName,
                    oper_date = DateTime.Now,
                    end_date = DateTime.Now.AddDays(10)
                };
            }

            // Item name and operator name come from correlated subqueries, so a sheet whose item
            // or operator is missing still returns, with those columns NULL.
            string strSql = @"select sheet_no,
                        item_no,
                        (select item_name from t_bd_item_info where t_web_chopgoods_info.item_no = item_no) as item_name,
		                item_size,
		                purchase_qty,
                        delivery_cycle,
		                end_date,
                        oper_date,
		                (select oper_name from t_sys_operator where  t_sys_operator.oper_id = t_web_chopgoods_info.oper_id) as oper_name,
                        UserType,
		                memo 
                from t_web_chopgoods_info
                where sheet_no = @sheetNo";

            SqlParameter[] sqlParameter = new[]
            {
                new SqlParameter("@sheetNo", sheetNo) {SqlDbType = SqlDbType.VarChar, Size = 20}
            };

            // SingleOrDefault yields null when no sheet matches, and throws if more than one row
            // shares the sheet number.
            CutgoodsModel data = _helper.ExecuteQueryAsList<CutgoodsModel>(strSql, CommandType.Text, sqlParameter).SingleOrDefault();

            // An unknown sheet number reaches the caller as null.
            if (data == null)
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// Lists every approved sheet that passes the current supplier's sale-type filter, with no
        /// date, status or paging limits; the reported total is simply the number of rows returned.
        /// </summary>
        public ReportResponseModel GetCutInfo()
        {
            string supId = EVMETORContext.Current.CurrentUser.SupplierId;

            ISupcustInfoService supcustInfoService = EVMETORContext.Current.Container.Get<ISupcustInfoService>();

            // The sale-type filter is always applied here, unlike FindData, where it depends on
            // EnableSupp.
            string saleWay = supcustInfoService.GetSupNameType(supId);

            string strSql = @"SELECT info.sheet_no,
	                            info.item_no,
	                            (select item_name from t_bd_item_info where info.item_no = t_bd_item_info.item_no) item_name,
	                            info.item_size,
                                info.oper_date
                        from t_web_chopgoods_info info
                        where approve_flag = '1' ";

            saleWay = "%" + saleWay + "%";

            // The clause is appended after the approve_flag test. UserType '0' rows are shown to
            // every supplier, and other rows only when their UserType contains the supplier's sale
            // type.
            strSql += " AND (UserType = '0' OR UserType LIKE @saleWay )";

            SqlParameter[] sqlListParameter = new[]
            {
                new SqlParameter("@saleWay", saleWay) { SqlDbType = SqlDbType.VarChar,Size = 10 }
            };

            DataTable dt = _helper.ExecuteQueryAsDataTable(strSql, CommandType.Text, sqlListParameter);

            // No paging is done, so the row count of the table doubles as the total.
            return new ReportResponseModel(dt.Rows.Count, dt);
        }

        /// <summary>
        /// 已读
        /// </summary>
        /// <param name="sheetNo"></param>
        public void ReadNote(string sheetNo)
        {
            string operId = EVMETORContext.Current.CurrentUser.OperId;

            DateTime opeDate = DateTime.Now;

            // When this operator has no read record for the sheet and the sheet's confirm_status
            // is '0', a read record is inserted. In every other case (already read by this
            // operator, or the sheet not at '0'), read_flag is set to '2' on the sheet. The
            // exception is a sheet already confirmed with read_flag '2', which is left as it is.
            string strSql = @"IF NOT EXISTS(SELECT 1 FROM t_web_cutgoods_read a 
                                            WHERE a.read_sheet = @read_sheet 
                                                 and a.read_use = @read_use)
                                AND EXISTS(SELECT 1 FROM t_web_chopgoods_info b WHERE b.sheet_no = @read_sheet and b.confirm_status = '0')
                            BEGIN
                                INSERT INTO dbo.t_web_cutgoods_read( read_sheet, read_use ,read_date)VALUES  ( @read_sheet, @read_use, @read_date )
                            END
                            ELSE IF NOT EXISTS(select 1 from t_web_chopgoods_info a where a.confirm_status = '1' and a.read_flag = '2' and a.sheet_no = @read_sheet)
                            begin
	                            update t_web_chopgoods_info set read_flag = '2' WHERE sheet_no = @read_sheet
                            end";

            SqlParameter[] sqlParameter = new[]
            {
                new SqlParameter("@read_sheet", sheetNo) {SqlDbType = SqlDbType.VarChar, Size = 20},
                new SqlParameter("@read_use", operId) {SqlDbType = SqlDbType.VarChar, Size = 30},
                new SqlParameter("@read_date", opeDate){SqlDbType = SqlDbType.DateTime}
            };

            // The batch is run only for its side effects; whatever the helper returns is
            // discarded.
            _helper.ExecuteQueryAsSingle(strSql, CommandType.Text, sqlParameter);
        }

        /// <summary>
        /// 查询出头、体信息
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public CutgoodsModel GetSheetAndDetails(string sheetNo)
        {
            // Unlike GetSheetInfo, a blank sheet number gives null here instead of a template.
            if (string.IsNullOrWhiteSpace(sheetNo))
            {
                return null;
            }

            // The supplier id limits the detail rows to this supplier's own replies; other
            // suppliers' replies to the same sheet are not loaded.
            string supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
            // 头信息
            string strSql = @"select sheet_no,
                        item_no,
                        (select item_name from t_bd_item_info where t_web_chopgoods_info.item_no = item_no) as item_name,
		                item_size,
		                purchase_qty,
                        delivery_cycle,
		                end_date,
                        oper_date,
		                (select oper_name from t_sys_operator where  t_sys_operator.oper_id = t_web_chopgoods_info.oper_id) as oper_name,
                        UserType,
                        confirm_status,
		                memo 
                from t_web_chopgoods_info
                where sheet_no = @sheet_no";

            // This header query matches GetSheetInfo's, plus confirm_status; SingleOrDefault again
            // throws on duplicate sheet numbers.
            CutgoodsModel data = _helper.ExecuteQueryAsList<CutgoodsModel>(strSql, CommandType.Text, new[]{
                new SqlParameter("@sheet_no", sheetNo) {SqlDbType = SqlDbType.VarChar, Size = 30}
            }).SingleOrDefault();

            // Without a header the reply query is skipped entirely.
            if (data == null)
            {
                return null;
            }

            // 体信息
            strSql = @"select (select sup_name from t_bd_supcust_info where supcust_no = reply.main_sup ) as sup_name,
                                reply.purchase_price,
                                (case reply.flag when 0 then '否' else '是' end)as flag_name,
                                reply.promotion_flag,
                                reply.memo as other1
                                from t_web_supplier_reply reply
                                where sheet_no = @sheet_no 
                                and main_sup = @supcustNo
                                order by purchase_price ASC ";

            // Details is assigned whatever list the helper returns, including an empty one when
            // this supplier has not replied.
            data.Details = _helper.ExecuteQueryAsList<CutRevertModel>(strSql, CommandType.Text, new[]{
                new SqlParameter("@sheet_no", sheetNo) {SqlDbType = SqlDbType.VarChar, Size = 30},
                new SqlParameter("@supcustNo", supcustNo){SqlDbType = SqlDbType.VarChar,Size = 30}
            });

            return data;
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel Submit(CutgoodsModel model)
        {
            // Reply rows are stamped with the logged-in supplier's id; the model carries no
            // supplier of its own.
            string supId = EVMETORContext.Current.CurrentUser.SupplierId;

            // All detail rows are inserted inside this one transaction, so either every reply row
            // is committed or none is.
            using (var tran = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                #region 写入头信息

                try
                {
                    // One reply row is inserted per detail. An empty Details list commits nothing
                    // and still reports success, while a null list throws inside the try and ends
                    // in rollback.
                    foreach (var details in model.Details)
                    {
                        // A fresh command is created for each row and bound to the transaction,
                        // which the connection requires for commands run while the transaction is
                        // open.
                        var comm2 = tran.Connection.CreateCommand();

                        comm2.Transaction = tran;

                        comm2.CommandType = CommandType.Text;

                        comm2.CommandText = @"INSERT INTO dbo.t_web_supplier_reply(sheet_no ,main_sup ,purchase_price ,flag ,promotion_flag ,confirm ,memo ) 
                                            VALUES(@sheet_no ,@main_sup ,@purchase_price ,@flag ,@promotion_flag ,@confirm ,@memo) ";

                        comm2.Parameters.Clear();

                        // Sheet number and supplier come from the model header and the current
                        // user, and price, flags and memo come from each detail.
                        comm2.Parameters.AddRange(new[]
                        {
                            new SqlParameter("@sheet_no", model.sheet_no) {SqlDbType = SqlDbType.VarChar, Size = 20},
                            new SqlParameter("@main_sup", supId){SqlDbType = SqlDbType.VarChar,Size =8},
                            new SqlParameter("@purchase_price", details.purchase_price){SqlDbType = SqlDbType.Decimal,Size =20},
                            new SqlParameter("@flag", details.flag){SqlDbType = SqlDbType.Int,Size =30},
                            new SqlParameter("@promotion_flag", details.promotion_flag){SqlDbType = SqlDbType.VarChar,Size =100},
                            new SqlParameter("@confirm", '0'){SqlDbType = SqlDbType.Char,Size =1},
                            new SqlParameter("@memo", details.other1){SqlDbType = SqlDbType.VarChar,Size =100}
                        });

                        object recNum = comm2.ExecuteNonQuery();

                        int intRowsAffected = 0;

                        if (recNum == null || !int.TryParse(recNum.ToString(), out intRowsAffected))
                        {
                            tran.Rollback();
                            Logger.Error("供应商回复添加失败!");
                            return new WebResponseModel
                            {
                                Success = false,
                                Message = "服务器内部错误!"
                            };
                        }
                    }

                    // Commit happens only after every detail row has been inserted.
                    tran.Commit();
                    return new WebResponseModel
                    {
                        Success = true
                    };
                }
                catch (Exception ex)
                {
                    // Any exception, such as a SQL error on one row, rolls back the rows already
                    // inserted, logs the exception and returns a generic failure message.
                    tran.Rollback();
                    Logger.Error(ex, "");
                    return new WebResponseModel
                    {
                        Success = false,
                        Message = "服务器内部错误!"
                    };
                }

                #endregion
            }
        }
    }
}
