/*
 * Runs a stock report for the logged-in supplier that lists each of its items with the stock held
 * per branch, and returns one page of rows plus the total row count. FindData reads branch and
 * item filters from the request rules and takes the supplier id from the current user. It gets the
 * query text from GetFindSql, which builds it only for three joined system types and returns an
 * empty string otherwise. FindData then converts the text to a paged query and runs it with
 * row-window bounds computed from the page index and page size.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AlvaTo;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;

namespace MimeLio.Supplier.Business
{
    public class StockService : ServiceBase, IStockService
    {
        #region 通用查询

        /// <summary>
        /// Database helper obtained from the base class's InitDbHelper when the instance is created
        /// and used for the paged query.
        /// </summary>
        private IDatabaseHelper _helper = InitDbHelper();  //数据库处理对象

        /// <summary>
        /// 信息查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            var supcustFlag = EVMETORContext.Current.CurrentUser.OperType;
            var rules = request.Rules;
            var branchNo = rules.GetQueryCondiction<string>("branchNo");
            // The "itemNo" rule value, despite the variable name; it is bound to @itemNo below.
            var branchName = rules.GetQueryCondiction<string>("itemNo");
            var tabIndex = rules.GetQueryCondiction<string>("tabIndex");
            var isPag = rules.GetQueryCondiction<string>("EnablePagination");
            isPag = "1";
            var url = rules.GetQueryCondiction<string>("Url");
            var reportFilter = rules.GetFilterQuery();
            var enablePaging = isPag != null && !isPag.IsTrue();
            var sql = GetFindSql(supcustFlag, tabIndex);
            // The supplier id restricts rows to items whose main_supcust is this supplier.
            var supplierId = EVMETORContext.Current.CurrentUser.SupplierId;
            var startRowIndex = request.PageIndex;
            var maximumRows = request.PageSize;
            // When enablePaging is true, the window is widened to start at row 1 with
            // Int32.MaxValue rows, which covers every row.
            if (enablePaging)
            {
                startRowIndex = 1;
                maximumRows = Int32.MaxValue;
            }
            branchNo = Utility.LikeQueryDefault(branchNo);
            branchName = Utility.LikeQueryDefault(branchName);

            // @begin and @end are 1-based bounds on the nums row number, e.g. PageIndex 3 and
            // PageSize 20 give begin 41 and end 60.
            var parameterList = new[] 
            {       
                new SqlParameter("@supcustNo", supplierId){SqlDbType = SqlDbType.VarChar ,Size = 8},
                new SqlParameter("@branchNo", branchNo){SqlDbType = SqlDbType.VarChar ,Size = 40},
                new SqlParameter("@itemNo", branchName){SqlDbType = SqlDbType.VarChar ,Size = 40},
                new SqlParameter("@begin", ((startRowIndex - 1) * maximumRows) + 1){SqlDbType = SqlDbType.Int},
                new SqlParameter("@end", startRowIndex * maximumRows){SqlDbType = SqlDbType.Int},
            }.ToList();
            // The plain query is passed through StringToPagedDataSql before GetPagedDataTable runs
            // it, fills total and returns the page's rows.
            sql = sql.StringToPagedDataSql();
            int total = 0;
            DataTable dataValue = _helper.GetPagedDataTable(sql, CommandType.Text, out total, parameterList.ToArray().CreateParameter());

            return new ReportResponseModel(total, dataValue);
        }


        /// <summary>
        /// 获取SQL信息
        /// </summary>
        /// <param name="operType"></param>
        /// <param name="tabIndex"></param>
        /// <returns></returns>
        private string GetFindSql(string operType, string tabIndex)
        {
            // Stays empty for any system type other than the three checked below.
            var columns = string.Empty;

            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Rows are numbered by item_no and branch_no so the page window stays stable
                // between calls. The query joins each supplier item to its branch stock rows.
                columns = @"select ROW_NUMBER() OVER(ORDER BY i.item_no, im.branch_no) AS nums,
                            i.item_no,
	                        i.item_name,
	                        (select branch_name from t_bd_branch_info where  branch_no = im.branch_no) branch_name,
	                        im.stock_qty
                        from t_im_branch_stock im,t_bd_item_info i
                        where i.main_supcust = @supcustNo 
                        and im.item_no = i.item_no 
                        and im.branch_no like  @branchNo                        
                        and i.item_no like @itemNo  ";
            }
            return columns;
        }




        #endregion
    }
}
