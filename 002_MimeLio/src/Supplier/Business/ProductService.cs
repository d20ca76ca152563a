/*
 * Runs supplier-scoped product reports against SQL Server and returns each result as a total row
 * count plus a DataTable. Both methods follow the same path: read filter values from the request
 * rules, choose a fixed SQL text, turn the page index and size into a 1-based row window, wrap the
 * SQL for paging and run it through the shared database helper. The supplier filter comes from the
 * logged-in user, not from the request. FindData has a query only for certain connected system
 * types. GetProductData picks between two stock sources according to the user's operator type and
 * account mode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Supplier;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;

namespace MimeLio.Supplier.Business
{
    public class ProductService : ServiceBase, IProductService
    {
        /// <summary>
        /// Created once per service instance by InitDbHelper and shared by both query methods to
        /// run their paged SQL.
        /// </summary>
        private IDatabaseHelper _helper = InitDbHelper();

        /// <summary>
        /// Item and branch price listing; it yields count 0 and an empty table when the current
        /// system type has no query defined.
        /// </summary>
        public ReportResponseModel FindData(ReportQueryModel request)
        {
            #region
            var Rules = request.Rules;
            var itemNo = Rules.GetQueryCondiction<string>("itemNo");
            var branchNo = Rules.GetQueryCondiction<string>("branchNo");
            var enablePagination = Rules.GetQueryCondiction<string>("EnablePagination");
            // Pagination is turned off only when EnablePagination is present and not true; a
            // missing value keeps paging on.
            bool isQueryAll = enablePagination != null && !enablePagination.IsTrue();
            string strSql = "";
            // Only the three listed system types get a query; every other system leaves strSql
            // empty and takes the early return below.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 || SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 || SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // One row per item and branch price. new_price is the newest approved PF price
                // flow, by work_date, that is in force now, belongs to the item's main supplier
                // and whose branch_list contains the branch number as a substring, so it is null
                // when none matches.
                strSql = @"select ROW_NUMBER() OVER(ORDER BY t1.item_no) AS nums,
                            (select branch_name from t_bd_branch_info where branch_no = t2.branch_no) branch_name,
                            t1.item_no,t1.item_subno,t1.item_name,t1.item_subname,t1.item_clsno,t1.item_brand,
                            (SELECT item_brandname FROM dbo.t_bd_item_brand where  t_bd_item_brand.item_brandno = t1.item_brand) as item_brandname,
                            t1.unit_no,t1.item_size,
                            t2.sale_flag,
                            (case t2.sale_flag when '0' then '正常' when '1' then '停售' when '2' then '淘汰' else '正常' end) status_name,
                            t2.price,t2.sale_price,
                            (select top 1  b.new_price
                                   from t_pc_price_flow_detail b ,t_pc_price_flow_master a 
                                    where a.sheet_no = b.sheet_no
                                    and a.approve_flag = '1'
                                    and a.trans_no = 'PF'
                                    and  GETDATE()>=a.valid_date 
                                    and a.end_date >=GETDATE()
                                    and b.item_no = t1.item_no 
                                    and t1.main_supcust =a.supcust_no 
                                    and charindex(t2.branch_no,a.branch_list) > 0 
                                    order by  a.work_date desc ) as  new_price            
                            from t_bd_item_info t1,t_pc_branch_price t2       
                            where t1.item_no = t2.item_no
                            and t1.main_supcust = @supcustNo
                            and t2.branch_no like @branchNo
                            and t1.item_no like @itemNo ";
            }
            // Returns before any parameter building or database call, so unsupported systems never
            // reach the database.
            if (string.IsNullOrEmpty(strSql))
            {
                return new ReportResponseModel(0, new DataTable());
            }

            // The supplier scope comes from the logged-in user, so the request rules cannot widen
            // the query to another supplier's items.
            var supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
            //分页
            var start = request.PageIndex;
            var limit = request.PageSize;

            // Forcing page 1 with int.MaxValue rows gives @begin 1 and @end int.MaxValue, a window
            // that covers every row without overflowing.
            if (isQueryAll)
            {
                start = 1;
                limit = int.MaxValue;
            }

            // Both filters pass through LikeQueryDefault before binding because the SQL matches
            // them with LIKE.
            itemNo= Utility.LikeQueryDefault(itemNo);
            branchNo= Utility.LikeQueryDefault(branchNo);
            // @begin and @end do not appear in the base SQL; they carry the 1-based ROW_NUMBER
            // window for the paged form, e.g. PageIndex 3 and PageSize 20 give (3-1)*20+1 = 41 and
            // 3*20 = 60, so rows 41 to 60.
            var paramers = new List<SqlParameter>
            {
                new SqlParameter("@supcustNo", supcustNo){ SqlDbType=SqlDbType.VarChar,Size=8},
                new SqlParameter("@itemNo",itemNo){ SqlDbType=SqlDbType.VarChar,Size=15},                
                new SqlParameter("@branchNo", branchNo){ SqlDbType=SqlDbType.VarChar,Size=6},
                new SqlParameter("@begin", ((start - 1) * limit + 1)){SqlDbType = SqlDbType.Int },
                new SqlParameter("@end", start * limit){SqlDbType = SqlDbType.Int },
            };
            // The wrapping has to happen after the base SQL is chosen and before execution,
            // because only the wrapped query refers to @begin and @end.
            strSql = strSql.StringToPagedDataSql(); //分页sql
            var count = 0;
            // The total count comes back through the out parameter together with the page of rows,
            // and both go into the response.
            var dt = _helper.GetPagedDataTable(strSql, CommandType.Text, out count,
                Utility.CreateParameter(paramers.ToArray()));
            return new ReportResponseModel(count, dt);
            #endregion
        }

        /// <summary>
        /// 商品查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel GetProductData(WebRequestModel request)
        {
            #region
            var Rules = request.GetCondictionRules();
            var keyCode = Rules.GetQueryCondiction<string>("keyCode");
            var itemSubNo=Rules.GetQueryCondiction<string>("itemSubNo");
            var branchNo = Rules.GetQueryCondiction<string>("branchNo");
            var enablePagination = Rules.GetQueryCondiction<string>("EnablePagination");
            // The same rule as in FindData applies: paging stays on unless EnablePagination is
            // given and is not true.
            bool isQueryAll = enablePagination != null && !enablePagination.IsTrue();
            string strSql = "";

            string is_num_isClassMoref = "";
            #region 是否启用了一品多码
             // OperType must be non-null, because Equals is called on it directly.
             string OperType = EVMETORContext.Current.CurrentUser.OperType;
             // The account mode is looked up only for type B users; for everyone else
             // is_num_isClassMoref stays empty, and that matters because the check below compares
             // it with "0".
             if (OperType.Equals("B"))
                    {
                        AlvaTo.Supplier.ISCommonService commonService = EVMETORContext.Current.Container.Get<AlvaTo.Supplier.ISCommonService>();
                        is_num_isClassMoref = commonService.GetAccountMode();
                    }
                    #endregion

             // Type A users, and type B users whose account mode is "0", get the batch-based stock
             // query; everyone else, including any other operator type, gets the branch-stock
             // query in the else block.
             if (OperType.Equals("A") || (OperType.Equals("B") && is_num_isClassMoref == "0"))
            {
                // Items whose t1.status is 3 to 6 are left out, and status_name labels t2.status.
                // stock_qty sums settle_qty from t_im_batch rows whose branch number starts with
                // the three-character price branch. pf_price is the lowest special_type C price
                // tied to a price flow sheet of the same supplier, with no branch condition, or 0
                // when there is none. is_spec is set when any special price for this branch and
                // item covers the current time.
                strSql = @" select ROW_NUMBER() OVER(ORDER BY t1.item_no) AS nums,
                            RTRIM((select branch_name from t_bd_branch_info where branch_no = t2.branch_no)) branch_name,
                            RTRIM(t1.item_no) as item_no,RTRIM(t1.item_subno) as item_subno,RTRIM(t1.item_name) as item_name,RTRIM(t1.item_subname) as item_subname,RTRIM(t1.item_clsno) as item_clsno,RTRIM(t1.item_brand) as item_brand,
                            RTRIM(t1.item_brandname) as item_brandname,RTRIM(t1.unit_no) as unit_no,t1.item_size,
                            t2.status,t1.purchase_tax,
                            (case t2.status when '0' then '建档' when '1' then '新品' when '2' then '正常' when '3' then '停购' when '4' then '停售' when '5' then '淘汰' when '6' then '已删除' end) status_name,
                            t2.price,t2.sale_price,(case when isnull((select count(1) from t_rm_spec_price where branch_no = t2.branch_no and item_no = t2.item_no and getdate() between start_date and end_date),0) > 0 then '是' else '否' end) is_spec,
                            t1.purchase_spec,t2.vip_price,
                            pf_price = (select isnull(min(spe_price),0) from t_rm_spec_price price,t_pc_price_flow_master master
					                    where price.other3 = master.sheet_no
						                    and special_type = 'C'
						                    and price.item_no = t2.item_no
						                    and master.supcust_no = t2.supcust_no),
                            isnull((select sum(settle_qty) from t_im_batch as batch
                             where t2.item_no = batch.item_no 
							   and t2.branch_no = left(batch.branch_no,3)
							   and t2.supcust_no = batch.supcust_no 
							 group by left(batch.branch_no,3),batch.item_no,batch.supcust_no 
							 ),0)as stock_qty,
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
                            and t1.status not in ('3','4','5','6') 
                            and t2.supcust_no = @supcustNo
                            AND t2.branch_no = left(@branchNo,3) 
                            --and t2.branch_no like @branchNo
                            and t1.item_subno like @itemSubNo
                            and (t1.item_no like @KeyWord or t1.item_subno like @KeyWord or t1.item_name like @KeyWord )";
            }
            else {
                // This differs from the query above only in stock_qty, which sums
                // t_im_branch_stock on an exact branch match. In both queries, DATEADD(day,
                // -DATEPART(weekday, now)) lands on the last day of the previous week. With
                // DATEFIRST 7 on a Wednesday (weekday 4), the previous week therefore runs Sunday
                // to Saturday and the current week runs Sunday to today. The month columns use
                // DATEDIFF month 0 and 1 for this and last calendar month. Every sales sum adds
                // so_qty and pos_qty over branches sharing the three-character prefix.
                strSql = @" select ROW_NUMBER() OVER(ORDER BY t1.item_no) AS nums,
                            RTRIM((select branch_name from t_bd_branch_info where branch_no = t2.branch_no)) branch_name,
                            RTRIM(t1.item_no) as item_no,RTRIM(t1.item_subno) as item_subno,RTRIM(t1.item_name) as item_name,RTRIM(t1.item_subname) as item_subname,RTRIM(t1.item_clsno) as item_clsno,RTRIM(t1.item_brand) as item_brand,
                            RTRIM(t1.item_brandname) as item_brandname,RTRIM(t1.unit_no) as unit_no,t1.item_size,
                            t2.status,t1.purchase_tax,
                            (case t2.status when '0' then '建档' when '1' then '新品' when '2' then '正常' when '3' then '停购' when '4' then '停售' when '5' then '淘汰' when '6' then '已删除' end) status_name,
                            t2.price,t2.sale_price,(case when isnull((select count(1) from t_rm_spec_price where branch_no = t2.branch_no and item_no = t2.item_no and getdate() between start_date and end_date),0) > 0 then '是' else '否' end) is_spec,
                            t1.purchase_spec,t2.vip_price, 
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
                            and t1.status not in ('3','4','5','6') 
                            and t2.supcust_no = @supcustNo
                            AND t2.branch_no = left(@branchNo,3) 
                            --and t2.branch_no like @branchNo
                            and t1.item_subno like @itemSubNo
                            and (t1.item_no like @KeyWord or t1.item_subno like @KeyWord or t1.item_name like @KeyWord ) ";
            }

            // As in FindData, the supplier comes from the current user, and both queries filter
            // t2.supcust_no with it.
            var supcustNo = EVMETORContext.Current.CurrentUser.SupplierId;
            //分页
            var start = request.PageIndex;
            var limit = request.PageSize;

            // This gives the same all-rows window as FindData: begin 1 and end int.MaxValue.
            if (isQueryAll)
            {
                start = 1;
                limit = int.MaxValue;
            }

            itemSubNo = Utility.LikeQueryDefault(itemSubNo);
            keyCode = Utility.LikeQueryDefault(keyCode);
            // Only the first three characters of this value reach the branch filter, because the
            // SQL compares t2.branch_no with left(@branchNo,3) instead of using LIKE.
            branchNo = Utility.LikeQueryDefault(branchNo);

            // @KeyWord is matched against item number, sub number and name alike, so one search
            // value can hit any of the three columns.
            var paramers = new List<SqlParameter>
            {
                new SqlParameter("@KeyWord",keyCode){ SqlDbType=SqlDbType.VarChar,Size=30},   
                new SqlParameter("@supcustNo", supcustNo){ SqlDbType=SqlDbType.VarChar,Size=8},              
                new SqlParameter("@branchNo", branchNo){ SqlDbType=SqlDbType.VarChar,Size=6},
                new SqlParameter("@itemSubNo", itemSubNo){ SqlDbType=SqlDbType.VarChar,Size=40},
                new SqlParameter("@begin", ((start - 1) * limit + 1)){SqlDbType = SqlDbType.Int },
                new SqlParameter("@end", start * limit){SqlDbType = SqlDbType.Int },
            };
            // This has to run after one of the two queries has been chosen, because the paging
            // wrapper applies to whichever text strSql holds.
            strSql = strSql.StringToPagedDataSql(); //分页sql
            var count = 0;
            // The count returned through the out parameter is the total across all pages, not the
            // number of rows in dt.
            var dt = _helper.GetPagedDataTable(strSql, CommandType.Text, out count,
                Utility.CreateParameter(paramers.ToArray()));
            return new ReportResponseModel(count, dt);
            #endregion
        }
    }
}
