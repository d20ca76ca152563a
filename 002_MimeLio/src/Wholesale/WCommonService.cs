/*
 * Serves product and product-class data for the wholesale side. GetProductData reads its filters
 * from the request's condition rules and builds one large SQL statement whose price column depends
 * on the current user's customer price type. It turns that statement into a paged query and
 * returns the total row count together with the table. The current user's operator id also serves
 * as the customer number in the price and appointed-price lookups. GetProductClsTreeData returns
 * every product class row as a flat list, with each row's parent code.
 */
using System.Collections.Generic;
using System.Linq;
using AlvaTo.Wholesale;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using System.Data;
using AlvaTo.Utils;
using System.Data.SqlClient;
using EVMETOR.Core.Data;
using AlvaTo.Models.Sys;

namespace MimeLio.Wholesale
{
    /// <summary>
    /// 内部方法服务
    /// </summary>
    public class WCommonService : IWCommonService
    {
        private IDatabaseHelper _helper;
        public WCommonService(IDatabaseHelper dbHelper)
        {
            this._helper = dbHelper;
        }

        /// <summary>
        /// 获取商品数据
        /// </summary>
        /// <param name="request">过滤模型</param>
        /// <returns></returns>
        public ReportResponseModel GetProductData(WebRequestModel request)
        {
            IList<CondictionRule> lst = request.GetCondictionRules();
            string keyCode = lst.GetQueryCondiction<string>("keyCode");
            string itemSubNo = lst.GetQueryCondiction<string>("itemSubNo");
            string branchNo = lst.GetQueryCondiction<string>("branchNo");
            string clsno = lst.GetQueryCondiction<string>("cls");

            // When the EnablePagination condition is present and not true, enablePagination
            // becomes true, and below that returns everything as one page; when the condition is
            // absent or true, the request's own page is used.
            string isPaging = lst.GetQueryCondiction<string>("EnablePagination");
            var enablePagination = isPaging != null && !isPaging.IsTrue();

            // Joins items to their branch prices for the branch given by the first three
            // characters of @branchNo, excludes statuses 4, 5 and 6, and matches @KeyWord against
            // item number, sub-number or name. pf_price is the lowest special-type 'C' price
            // linked through price-flow sheets to the row's supplier, or 0 if there is none, and
            // stock_qty sums stock for the item and branch. Sales quantities add so_qty and
            // pos_qty over all branches whose code starts with the branch number. The week bounds
            // come from DATEPART(weekday), which follows the server's DATEFIRST setting, and the
            // month bounds from a DATEDIFF of 0 or 1.
            string strsql = @" select ROW_NUMBER() OVER(ORDER BY t1.item_no) AS nums,
                            RTRIM((select branch_name from t_bd_branch_info where branch_no = t2.branch_no)) branch_name,
                            RTRIM(t1.item_no) as item_no,RTRIM(t1.item_subno) as item_subno,RTRIM(t1.item_name) as item_name,RTRIM(t1.item_subname) as item_subname,RTRIM(t1.item_clsno) as item_clsno,RTRIM(t1.item_brand) as item_brand,
                            RTRIM(t1.item_brandname) as item_brandname,RTRIM(t1.unit_no) as unit_no,t1.item_size,
                            t2.status,t1.purchase_tax,
                            (case t2.status when '0' then '建档' when '1' then '新品' when '2' then '正常' when '3' then '停购' when '4' then '停售' when '5' then '淘汰' when '6' then '已删除' end) status_name,
                            t2.price,(case when isnull((select count(1) from t_rm_spec_price where branch_no = t2.branch_no and item_no = t2.item_no and getdate() between start_date and end_date),0) > 0 then '是' else '否' end) is_spec,
                            isnull(t1.purchase_spec,1) as purchase_spec,
                            (case (select price_type from t_bd_supcust_info,t_bd_cust_type where cust_clsno = type_id and supcust_flag = 'C' AND supcust_no = @supcustNo) 
                            when '0' then case when isnull(t2.base_price,0) <= 0 then t2.sale_price else t2.base_price end
                            when '1' then case when isnull(t2.base_price1,0) <= 0 then t2.sale_price else t2.base_price1 end
                            when '2' then case when isnull(t2.base_price2,0) <= 0 then t2.sale_price else t2.base_price2 end
                            when '3' then case when isnull(t2.base_price3,0) <= 0 then t2.sale_price else t2.base_price3 end 
                            when '4' then case when isnull(t2.base_price4,0) <= 0 then t2.sale_price else t2.base_price4 end
                            when '6' then case when isnull((select appointed_price from t_bd_supcust_item where t_bd_supcust_item.supcust_no = @supcustNo and t_bd_supcust_item.item_no = t1.item_no and t_bd_supcust_item.branch_no = t2.branch_no),0) <= 0
					                       then t2.sale_price else (select appointed_price from t_bd_supcust_item where t_bd_supcust_item.supcust_no = @supcustNo and t_bd_supcust_item.item_no = t1.item_no and t_bd_supcust_item.branch_no = t2.branch_no) end
                            when '7' then case when isnull((select last_price from t_bd_supcust_item where t_bd_supcust_item.supcust_no = @supcustNo and t_bd_supcust_item.item_no = t1.item_no and t_bd_supcust_item.branch_no = t2.branch_no),0) <= 0
					                           then t2.sale_price else (select last_price from t_bd_supcust_item where t_bd_supcust_item.supcust_no = @supcustNo and t_bd_supcust_item.item_no = t1.item_no and t_bd_supcust_item.branch_no = t2.branch_no) end  
                            when '8' then case when isnull(t1.sale_min_price,0) <= 0 then t2.sale_price else t1.sale_min_price end
                            when '9' then case when isnull(t2.vip_price,0) <= 0 then t2.sale_price else t2.vip_price end
                            else t2.sale_price end) sale_price,
                            pf_price = (select isnull(min(spe_price),0) from t_rm_spec_price price,t_pc_price_flow_master master
					        where price.other3 = master.sheet_no
						        and special_type = 'C'
						        and price.item_no = t2.item_no
						        and master.supcust_no = t2.supcust_no),
                            isnull((select SUM(stock.stock_qty) 
							             from t_im_branch_stock stock
							             where t2.item_no = stock.item_no 
							               and t2.branch_no = stock.branch_no
							             group by stock.item_no,stock.branch_no
							             ),0) as stock_qty,
                            prev_week_saleqty=isnull((select sum(so_qty + pos_qty) from t_da_jxc_daysum 
							                          where (oper_date between convert(char(10),dateadd(day, -6,DATEADD(day, -DATEPART ( weekday, getdate()), getdate())),121)  
								                        and convert(char(10),(DATEADD(day, -DATEPART ( weekday, getdate()), getdate())),121))
								                        and item_no=t1.item_no
								                        and (left(branch_no,3)=t2.branch_no)), 0),
                            cur_week_saleqty=isnull((select sum(so_qty + pos_qty) from t_da_jxc_daysum 
							                        where (oper_date between convert(char(10),DATEADD(day, -DATEPART ( weekday, getdate())+1, getdate()),121)
								                       and  convert(char(10),getdate() ,121))
								                       and item_no = t1.item_no
								                       and (left(branch_no,3)=t2.branch_no )), 0),
                            cur_month_saleqty=isnull((select sum(so_qty + pos_qty) from t_da_jxc_daysum 
				                                      where DATEDIFF(month, oper_date, getdate())=0
					                                    and item_no = t1.item_no
					                                    and  (left(branch_no,3) = t2.branch_no ) ),0),
			                last_month_saleqty=isnull((select sum(so_qty + pos_qty) from t_da_jxc_daysum 
				                                      where DATEDIFF(month, oper_date, getdate())=1
					                                  and item_no = t1.item_no
					                                  and  (left(branch_no,3) = t2.branch_no)),0)
                            from t_bd_item_info t1,t_pc_branch_price t2 
                            where t1.item_no = t2.item_no                            
                            AND t2.branch_no = left(@branchNo,3)                             
                            and t1.item_subno like @itemSubNo and t2.status <> '4' and t2.status <> '5' and t2.status <> '6'
                            and (t1.item_no like @KeyWord or t1.item_subno like @KeyWord or t1.item_name like @KeyWord ) ";

            // The class filter is appended only for a non-blank class, and the base text ends in a
            // space so the added clause stays separate. @cls is bound either way.
            if (!string.IsNullOrWhiteSpace(clsno))
            {
                strsql += @"and (t1.item_clsno like @cls) ";
            }

            // The operator id is bound as @supcustNo, which selects the customer's price type:
            // types 0–4 use base_price to base_price4, 6 uses the appointed price and 7 the last
            // price from the customer-item table, 8 uses the item's minimum sale price, and 9 the
            // VIP price. Any other type, or a chosen price that is null or not above zero, falls
            // back to sale_price; for example, type 2 with base_price2 = 0 gives sale_price.
            var operId = EVMETORContext.Current.CurrentUser.OperId;
            var pageindex = request.PageIndex; var pagesize = request.PageSize;
            // The result is one page of int.MaxValue rows: @begin = (1 - 1) * int.MaxValue + 1 = 1
            // and @end = 1 * int.MaxValue, which stays within the int range.
            if (enablePagination)
            {
                pageindex = 1;
                pagesize = int.MaxValue;
            }

            // LikeQueryDefault runs after the blank check on clsno, so that check sees the raw
            // value.
            itemSubNo = itemSubNo.LikeQueryDefault();
            keyCode = keyCode.LikeQueryDefault();
            branchNo = branchNo.LikeQueryDefault();


            clsno = clsno.LikeQueryDefault();

            // @begin and @end are the first and last row numbers of the page; page 3 with a size
            // of 20 gives 41 and 60.
            var parms = new[] { 
                    new SqlParameter("@KeyWord", keyCode) { SqlDbType = SqlDbType.VarChar, Size = 30} ,
                    new SqlParameter("@branchNo", branchNo) { SqlDbType = SqlDbType.VarChar, Size = 6},
                    new SqlParameter("@itemSubNo", itemSubNo) {SqlDbType = SqlDbType.VarChar, Size = 40},
                    new SqlParameter("@begin", (pageindex - 1) * pagesize + 1) {SqlDbType = SqlDbType.Int},
                    new SqlParameter("@end", pageindex * pagesize) { SqlDbType = SqlDbType.Int},
                    new SqlParameter("@supcustNo", operId){ SqlDbType = SqlDbType.VarChar,Size = 30},
                    new SqlParameter("@cls", clsno){ SqlDbType = SqlDbType.VarChar,Size=20} };

            // The statement goes through StringToPagedDataSql before it runs, and
            // GetPagedDataTable reports the total row count through recordCount, which is returned
            // with the table.
            int recordCount = 0;
            strsql = strsql.StringToPagedDataSql();
            DataTable dt = _helper.GetPagedDataTable(
                strsql, CommandType.Text, out recordCount, parms.CreateParameter());

            return new ReportResponseModel(recordCount, dt);
        }

        /// <summary>
        /// 获取商品类型数据
        /// </summary>
        /// <returns></returns>
        public IList<ItemClsModel> GetProductClsTreeData()
        {
            // Reads all class rows with no filter or ordering; the hierarchy is expressed only
            // through ClsParent on each row.
            string strsql = @"SELECT item_clsno as ItemClsno,item_clsname as ItemClsname,item_flag as ItemFlag,cls_parent as ClsParent,display_flag as DisplayFlag,profit_rate as ProfitRate,comp_rate as CompRate,trans_flag as TransFlag FROM t_bd_item_cls";

            var classList = _helper.ExecuteQueryAsList<ItemClsModel>(strsql.ToString(), CommandType.Text);
            return classList;
        }
    }
}
