/*
 * Builds a supplier's sales report from the daily summary table t_da_jxc_daysum joined to item
 * data. FindData first checks the operator type, then turns the request's filters into SQL
 * parameters and a PaginationQueryModel. GetQueryModel fills in that model's SQL, sort field,
 * group field and subtotal fields. GroupedPaginationQuery then runs the query, and FindData reads
 * the total, page rows and subtotals back from the same model to build the response and its
 * footer. SQL is produced only for three system types; for any other the select text stays empty.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using System;
using System.Data;
using System.Linq;
using AlvaTo;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Supplier;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;
using System.Data.SqlClient;
using EVMETOR.Core.Data.Flying;
using System.Web;

//供应商2.0销售查询
namespace MimeLio.Supplier.Business
{
    public class SaleService : ServiceBase, ISaleService
    {
        //取数据库信息
        private IDatabaseHelper _helper = ServiceBase.InitDbHelper();

        /// <summary>
        /// Returns the current supplier's sales rows for the filters, with a footer built from the
        /// per-item subtotals.
        /// </summary>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            #region 供应商权限校验
            var operType = EVMETORContext.Current.CurrentUser.OperType;
            // Passes when operType occurs anywhere in "A/B/C/D/F": "C" gives 2 and passes, while
            // "E" gives -1 and gets the empty result. An empty operType gives 0 and passes, and a
            // null one makes IndexOf throw ArgumentNullException.
            if ("A/B/C/D/F".IndexOf(operType) <= -1)
            {
                // Operator types that fail the check get zero rows and an empty footer instead of
                // an error.
                return new ReportResponseModel(0, new object[] { }, new object[] { });
            }
            #endregion

            var queryData = request.Rules;

            #region 传入参数处理

            //操作类型 类型为字符串（可固定使用=查询）
            var tabIndex = queryData.GetQueryCondiction<string>("tabIndex");
            //分店编码 类型为字符串（可使用like查询）
            var branchNo = queryData.GetQueryCondiction<string>("branchNo");//分店
            //商品编码 类型为字符串（可使用like查询）
            var itemNo = queryData.GetQueryCondiction<string>("itemNo");
            //商品名称 类型为字符串（可使用like查询）
            var itemName = queryData.GetQueryCondiction<string>("itemName"); ;
            //品牌编码 类型为字符串（可使用like查询）
            var itembrand = queryData.GetQueryCondiction<string>("itembrand"); ;
            //开始日期 类型为时间类型
            var beginDate = queryData.GetQueryCondiction<string>("beginDate"); ;
            var endDate = queryData.GetQueryCondiction<string>("endDate"); ;
            var enablePagination = queryData.GetQueryCondiction<string>("EnablePagination");
            // The request's own EnablePagination value is overwritten, so every request takes the
            // same paging branch below whatever the client sent.
            enablePagination = "1";
            var url = queryData.GetQueryCondiction<string>("Url");
            string queryJson = queryData.GetFilterQuery();
            bool isPagination = enablePagination != null && !enablePagination.IsTrue();
            #endregion 参数传入后预处理

            #region 查询语句准备

            //供应商ID
            var supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;

            var pageIndex = request.PageIndex;
            var pageSize = request.PageSize;
            if (isPagination)
            {
                pageIndex = 1;
                pageSize = Int32.MaxValue;
            }
            #endregion 查询语句准备

            #region 参数准备
            // Only the four text filters go through LikeQueryDefault. The supplier id and the
            // dates are bound as they are.
            branchNo = branchNo.LikeQueryDefault();
            itemNo = itemNo.LikeQueryDefault();
            itemName = itemName.LikeQueryDefault();
            itembrand = itembrand.LikeQueryDefault();
            QueryDate qdate = new QueryDate(beginDate, endDate);

            var para = new[] { 
                new SqlParameter("@supcustNo", supcustNo){ SqlDbType=SqlDbType.VarChar, Size = 8 },
                new SqlParameter("@branchNo", branchNo){ SqlDbType=SqlDbType.VarChar, Size = 8 },
                new SqlParameter("@itemNo", itemNo){ SqlDbType=SqlDbType.VarChar, Size = 40 },
                new SqlParameter("@itemName", itemName){ SqlDbType=SqlDbType.VarChar, Size = 40 },
                new SqlParameter("@itembrand", itembrand){ SqlDbType=SqlDbType.VarChar, Size = 40 },
                new SqlParameter("@beginDate", qdate.BeginDate.ToString("yyyy-MM-dd") ){ SqlDbType=SqlDbType.VarChar},//注意，当输入1999-12-31时，数据库保存并处理后的时间为1999-12-31 00:00:00.000
                new SqlParameter("@endDate", qdate.EndDate.ToString("yyyy-MM-dd")){ SqlDbType=SqlDbType.VarChar},
                new SqlParameter("@begin", (pageIndex - 1) * pageSize + 1){SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex * pageSize){SqlDbType=SqlDbType.Int}
             };
            var paraList = para.ToList();

            // EnablePagination is the inverse of isPagination. SelectSql, OrderByField,
            // SubtotalFields and GroupField are placeholders that GetQueryModel replaces, so it
            // must run before GroupedPaginationQuery.
            PaginationQueryModel query = new PaginationQueryModel
            {
                EnablePagination = !isPagination,
                SelectSql = string.Empty,
                Parameters = paraList,
                PageIndex = pageIndex,
                PageSize = pageSize,
                OrderByField = "",
                SubtotalFields = new[] { "" }.ToList(),
                GroupField = "",
                GroupTitleField = ""
            };

            GetQueryModel(operType, tabIndex, query);
            // query is read back after this call for TotalRowCount, PageData and Subtotal, which
            // become the response and its footer.
            _helper.GroupedPaginationQuery(query, false);

            #endregion
            return new ReportResponseModel(query.TotalRowCount, query.PageData, new object[] { CommonEnum.ToFooter(query.Subtotal, query.GroupField) });
        }

        /// <summary>
        /// Fills in the model's SQL, sort, grouping and subtotal fields. SelectSql stays empty
        /// unless the current system matches one of the three types checked below.
        /// </summary>
        private void GetQueryModel(string operType, string tabIndex, PaginationQueryModel model)
        {
            var selectSql = string.Empty;
            ISCommonService service = EVMETORContext.Current.Container.Get<ISCommonService>();
            var typepriceAmt = service.Getdisplaysaleamt();
            #region 商业3.0
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
                SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
                SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Produces one row per item, day, branch and sale price. Quantity sums four
                // columns and amount sums three; rows where both totals are zero are dropped.
                // sale_price is shown as settle_price, and because it is grouped on, a price
                // change within a day splits that item into separate rows.
                selectSql =
                      @"select 
                                t_da_jxc_daysum.item_no,
                                t_da_jxc_daysum.oper_date,
	                            t_bd_item_info.item_name,
	                            (select branch_name from t_bd_branch_info where branch_no = t_da_jxc_daysum.branch_no) as branch_name,
	                            t_bd_item_info.item_brand,
                                (select item_brandname from t_bd_item_brand where t_bd_item_info.item_brand = t_bd_item_brand.item_brandno) brand_name,
                                sum(t_da_jxc_daysum.pos_qty + t_da_jxc_daysum.so_qty + pos_ret_qty + pos_send_qty) as pos_qty,--销售数量
	                            t_da_jxc_daysum.sale_price as settle_price,
	                            sum(t_da_jxc_daysum.pos_amt + t_da_jxc_daysum.so_amt + pos_ret_amt) as pos_amt--应结金额
                            from t_da_jxc_daysum,t_bd_item_info
                            where t_da_jxc_daysum.item_no = t_bd_item_info.item_no
                              and t_da_jxc_daysum.main_sup = @supcustNo
                              and t_da_jxc_daysum.oper_date between @beginDate and @endDate
                              and t_da_jxc_daysum.branch_no like @branchNo
                              AND t_da_jxc_daysum.item_no like @itemNo
                              and t_bd_item_info.item_name like @itemName
                              and t_bd_item_info.item_brand like @itembrand and
                              ((t_da_jxc_daysum.pos_qty + t_da_jxc_daysum.so_qty + pos_ret_qty + pos_send_qty) <>0 or 
                              (t_da_jxc_daysum.pos_amt + t_da_jxc_daysum.so_amt + pos_ret_amt) <> 0 )
                            group by t_da_jxc_daysum.item_no,
                            t_da_jxc_daysum.oper_date,
                            t_bd_item_info.item_name,
                            t_bd_item_info.item_brand,
                            t_da_jxc_daysum.branch_no,
                            t_da_jxc_daysum.sale_price ";
            }

            // These names must match the select's item_no, pos_qty and pos_amt aliases. They are
            // set even when SelectSql is left empty.
            model.OrderByField = "item_no";

            model.GroupField = "item_no";
            model.SubtotalFields = new[] { "pos_qty", "pos_amt" }.ToList();
            model.SelectSql = selectSql;
            #endregion
        }

    }
}
