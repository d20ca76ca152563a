/*
 * Handles new-item introduction sheets kept in t_web_release_item_info, tracked through
 * item_status. The paged listing shows approved sheets not yet at status '2', filtered by sheet
 * number, item name and date. Reading a sheet sets its status to '1', as long as it is not already
 * at '1' or '2'. Accepting a sheet inserts the item into t_bd_item_info and sets the sheet to '2'
 * in one transaction, after which it drops out of the listing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Models.Supplier;
using AlvaTo.Supplier.Merchant;
using AlvaTo.Utils;

namespace MimeLio.Supplier.Merchant
{
    /// <summary>
    /// 新品引入
    /// </summary>
    public class IntroduceService : ServiceBase, IIntroduceService
    {
        /// <summary>
        /// Created by InitDbHelper when the service is constructed; all queries and the accept
        /// transaction use it.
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
            IList<CondictionRule> rules = request.Rules;

            string sheetNo = rules.GetQueryCondiction<string>("sheetNo");

            string itemName = rules.GetQueryCondiction<string>("itemName");

            string beginDate = rules.GetQueryCondiction<string>("beginDate");

            string endDate = rules.GetQueryCondiction<string>("endDate");

            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination");

            string url = rules.GetQueryCondiction<string>("Url");

            string fqd = rules.GetFilterQuery();

            // Paging is switched off only when EnablePagination is present and IsTrue rejects it;
            // without the key, normal paging applies.
            bool isReportExport = enablePagination != null && !enablePagination.IsTrue();

            // BETWEEN includes both date bounds. item_status <> '2' hides sheets already
            // introduced, and it also drops rows whose item_status is NULL, since that comparison
            // is unknown in SQL. nums numbers rows by sheet_no for paging.
            StringBuilder sbSql = new StringBuilder(@" select ROW_NUMBER() OVER(ORDER BY sheet_no) AS nums,
                            sheet_no,
	                       item_no,
	                       item_name,
	                       memo
                    from t_web_release_item_info 
                    where t_web_release_item_info.sheet_no LIKE @sheetNo
                      and t_web_release_item_info.item_name LIKE @itemName
                      and t_web_release_item_info.oper_date BETWEEN @beginDate AND @endDate 
                      and t_web_release_item_info.approve_flag = '1'
                      and t_web_release_item_info.item_status <> '2'");

            int pageIndex = request.PageIndex;

            int pageSize = request.PageSize;

            if (isReportExport)
            {
                pageIndex = 1;

                // Export returns all rows as page 1: @begin = 1 and @end = int.MaxValue, with no
                // overflow because the index is 1.
                pageSize = int.MaxValue;
            }

            // Both values are bound to parameters that the query compares with LIKE.
            sheetNo = Utility.LikeQueryDefault(sheetNo);

            itemName = Utility.LikeQueryDefault(itemName);

            var queryDate = new QueryDate(beginDate, endDate);

            // Worked bounds: pageIndex 2 and pageSize 50 give @begin = 51 and @end = 100.
            SqlParameter[] arrParameter = new[]
            {
                new SqlParameter("@sheetNo", sheetNo) { SqlDbType = SqlDbType.VarChar, Size = 40 },
                new SqlParameter("@itemName", itemName) { SqlDbType = SqlDbType.VarChar, Size = 40 },
                new SqlParameter("@beginDate", queryDate.BeginDate) { SqlDbType = SqlDbType.DateTime },
                new SqlParameter("@endDate", queryDate.EndDate) { SqlDbType = SqlDbType.DateTime },
                new SqlParameter("@begin", ((pageIndex -1 ) * pageSize + 1)) {SqlDbType =  SqlDbType.Int},
                new SqlParameter("@end", ((pageIndex) * pageSize) ) {SqlDbType =  SqlDbType.Int}
            };


            List<SqlParameter> sqlListParameter = arrParameter.ToList();

            string strSql = sbSql.ToString();

            strSql = Utility.StringToPagedDataSql(strSql);

            int totalCount = 0;

            // totalCount comes back from the helper as the full match count, not the size of the
            // returned page.
            DataTable dr = _helper.GetPagedDataTable(strSql, CommandType.Text, out totalCount
                                                     , Utility.CreateParameter(sqlListParameter.ToArray()));

            return new ReportResponseModel(totalCount, dr);
        }
        #endregion

        /// <summary>
        /// Loads one sheet with the supplier name and the supply-flag name, which is looked up in
        /// t_bd_base_code rows of type 'SW' by item_sup_flag. There is no blank check, so an empty
        /// number just finds no row and returns null.
        /// </summary>
        public ReleaseModel GetSheetInfo(string sheetNo)
        {

            string strSql = @"SELECT t_web_release_item_info.sheet_no,
                            t_web_release_item_info.sup_no,   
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
                            t_web_release_item_info.item_picture,
                            t_web_release_item_info.item_sup_flag,
                            t_web_release_item_info.delivery_mode,t_web_release_item_info.contact_mode,
                            (SELECT t_bd_base_code.code_name FROM t_bd_base_code WHERE t_bd_base_code.type_no = 'SW' and t_bd_base_code.code_id = t_web_release_item_info.item_sup_flag) as sup_flag_name,
                            t_web_release_item_info.memo 
                            FROM t_web_release_item_info  
                            WHERE t_web_release_item_info.sheet_no = @sheet_no ";

            SqlParameter[] sqlParameter = new[]
            {
                new SqlParameter("@sheet_no", sheetNo) {SqlDbType = SqlDbType.VarChar, Size = 20}
            };

            // SingleOrDefault yields null for no match and throws if the sheet number occurs on
            // more than one row.
            ReleaseModel data = _helper.ExecuteQueryAsList<ReleaseModel>(strSql, CommandType.Text, sqlParameter).SingleOrDefault();

            if (data == null)
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// 已读
        /// </summary>
        /// <param name="sheetNo"></param>
        public void ReadNote(string sheetNo)
        {
            // Item status is set to '1' only when no row of the sheet already has status '1' or
            // '2', so a sheet already at '2' keeps that status on a read.
            string strSql = @"IF NOT EXISTS(SELECT 1 FROM t_web_release_item_info WHERE sheet_no = @sheet_no and item_status in ('1', '2'))
                            BEGIN
                                update t_web_release_item_info set item_status = @item_status WHERE sheet_no = @sheet_no
                            END";

            SqlParameter[] sqlParameter = new[]
            {
                new SqlParameter("@sheet_no", sheetNo) {SqlDbType = SqlDbType.VarChar, Size = 20},
                new SqlParameter("@item_status", '1') {SqlDbType = SqlDbType.VarChar, Size = 1 }
            };

            // The batch is run only for its effect; if no row has this sheet number, nothing is
            // updated and no error results.
            _helper.ExecuteQueryAsSingle(strSql, CommandType.Text, sqlParameter);
        }

        /// <summary>
        /// 回复引入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public WebResponseModel SubmitSheet(ReleaseModel model)
        {
            // The operator id is written as build_man on the new item row.
            string strOperId = EVMETORContext.Current.CurrentUser.OperId;
            // 添加信息

            using (var tran = _helper.BeginTransaction(IsolationLevel.ReadCommitted) as SqlTransaction)
            {
                #region 写入头信息

                try
                {
                    // One command, bound to the transaction, runs both the item insert and the
                    // sheet status update.
                    var comm2 = tran.Connection.CreateCommand();

                    comm2.Transaction = tran;

                    comm2.CommandType = CommandType.Text;

                    // The new item reuses item_no as item_subno and item_name as item_subname. It
                    // gets the fixed brand "PP", status "1" and the "WEB线上引入" marker in other1.
                    // popularize_price goes into price and shelf_life into num2.
                    comm2.CommandText = @"INSERT INTO t_bd_item_info ( item_no, item_subno, item_name, item_subname, item_size, item_brand, 
                                            product_area, price, sale_price, main_supcust, item_sup_flag,status,build_man,other1,num2) 
                                            VALUES ( @item_no,@item_subno, @item_name, @item_subname ,@item_size, @item_brand,
                                                @product_area, @price, @sale_price, @main_supcust, @item_sup_flag,@status,@build_man,@other1,@shelf_life)";

                    comm2.Parameters.Clear();

                    comm2.Parameters.AddRange(new[]
                    {
                        new SqlParameter("@item_no", model.item_no) {SqlDbType = SqlDbType.VarChar, Size = 20},
                        new SqlParameter("@item_subno", model.item_no) {SqlDbType = SqlDbType.VarChar, Size = 20},
                        new SqlParameter("@item_name", model.item_name){SqlDbType = SqlDbType.VarChar,Size =40},
                        new SqlParameter("@item_subname", model.item_name){SqlDbType = SqlDbType.VarChar,Size =10},
                        new SqlParameter("@item_size", model.item_size){SqlDbType = SqlDbType.VarChar,Size =20},
                        new SqlParameter("@item_brand", "PP"){SqlDbType = SqlDbType.VarChar,Size =6},
                        new SqlParameter("@product_area", model.product_area) {SqlDbType = SqlDbType.VarChar, Size = 100},
                        new SqlParameter("@price", model.popularize_price) {SqlDbType = SqlDbType.Decimal, Size = 20},
                        new SqlParameter("@sale_price", model.sale_price) {SqlDbType =SqlDbType.Decimal ,Size =20 },

                        new SqlParameter("@main_supcust", model.sup_no) {SqlDbType = SqlDbType.VarChar,Size = 6},
                        new SqlParameter("@item_sup_flag", model.item_sup_flag){SqlDbType = SqlDbType.VarChar,Size =1},
                        new SqlParameter("@status", "1") {SqlDbType = SqlDbType.VarChar, Size = 1},
                        new SqlParameter("@build_man", strOperId){SqlDbType = SqlDbType.VarChar,Size =4},
                        new SqlParameter("@other1", "WEB线上引入"){SqlDbType = SqlDbType.VarChar,Size =255},
                        new SqlParameter("@shelf_life", model.shelf_life){SqlDbType = SqlDbType.Decimal,Size =20}
                    });

                    // If the insert fails, for example because the item number already exists, the
                    // exception skips the status update and ends in rollback.
                    comm2.ExecuteNonQuery();

                    // Parameters are not cleared, so the insert's parameters stay on the command
                    // next to the two added here; the update text refers only to @sheet_no and
                    // @item_status.
                    comm2.CommandText = @"update t_web_release_item_info set item_status = @item_status WHERE sheet_no = @sheet_no";

                    comm2.Parameters.AddRange(new[]
                    {
                        new SqlParameter("@sheet_no", model.sheet_no) {SqlDbType = SqlDbType.VarChar, Size = 20},
                        new SqlParameter("@item_status", "2") {SqlDbType = SqlDbType.VarChar, Size = 1}
                    });

                    // Setting status '2' removes the sheet from FindData and blocks ReadNote from
                    // resetting it to '1'.
                    comm2.ExecuteNonQuery();
                    // The commit makes the new item and the sheet's status change visible
                    // together.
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
                    // Rolling back undoes the item insert as well as the status update, and the
                    // caller gets a message suggesting the item may already exist.
                    tran.Rollback();
                    Logger.Error("新品引入核出错", ex);
                    return new WebResponseModel()
                    {
                        Success = false,
                        Message = "引入失败!可能存在该商品!"
                    };
                }
                finally
                {
                    tran.Dispose();
                }

                #endregion
            }
        }
    }
}
