/*
 * Serves lookup lists and a product index for report screens by building SQL Server query text and
 * running it through the injected database helper. GetCommonData reads the type, sub and keyCode
 * conditions from the request and dispatches to the branch, operator-branch or supplier lookup.
 * Each lookup assembles a base query, appends filters and parameters, passes the text through
 * Utility.StringToPagedDataSql, and fetches one page plus a total count. GetProductData follows
 * the same path and adds optional comma-separated list filters, whose parameter names
 * AddListParameters produces. The branch, operator-branch and product queries get their base text
 * only when SystemJoinContext reports one of three system types.
 */
using EVMETOR.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using AlvaTo.Bills;
using AlvaTo.Models.BaseData;
using AlvaTo.Utils;
using System.Data.SqlClient;
using System.Data;
using EVMETOR.Core;
using AlvaTo.Models;

namespace MimeLio.Bills
{
    public class BCommonService : IBCommonService
    {
        /// <summary>
        /// 数据库访问
        /// </summary>
        private IDatabaseHelper _helper;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dbHelper"></param>
        public BCommonService(IDatabaseHelper dbHelper)
        {
            _helper = dbHelper;
        }

        /// <summary>
        /// 成员经营分析通用资料
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel GetCommonData(AlvaTo.Models.WebRequestModel request)
        {
            // Conditions come from the request's rule set. keyCode is handed on as the LIKE
            // pattern without further wrapping in these lookups, so any wildcards must already be
            // in it.
            var rules = request.GetCondictionRules();

            string type = rules.GetQueryCondiction<string>("type");
            string subType = rules.GetQueryCondiction<string>("sub");
            string keyWord = rules.GetQueryCondiction<string>("keyCode");
            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;
            int totalCount = 0;

            object data = null;
            // Only these three exact, case-sensitive values select a lookup. Any other type,
            // including null, leaves data null and totalCount 0, so the response carries no rows.
            switch (type)
            {
                case "Branch":
                    // sub is passed as the type argument, and only the branch lookup reads it.
                    data = this.CommonBranchData(subType, keyWord, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "OperBranch":
                    data = this.CommonOperBranchData(subType, keyWord, pageIndex, pageSize, out totalCount).ToList();
                    break;
                case "Supp":
                    data = this.CommonSuppData(subType, keyWord, pageIndex, pageSize, out totalCount).ToList();
                    break;
            }
            // The total is written back onto the request as well as into the response model.
            request.TotalRecordCount = totalCount;
            return new ReportResponseModel(totalCount, data);
        }

        /// <summary>
        /// 门店查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonBranchData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            string sql = string.Empty;
            // The base SELECT is set only for these three system types. Filters below are appended
            // to whatever text sql holds, relying on the base ending in a WHERE clause so that
            // each fragment can start with AND.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
                    SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
                    SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                sql = @" SELECT ROW_NUMBER() OVER(ORDER BY a.branch_no) AS nums,RTRIM(LTRIM(a.branch_no)) AS [No],RTRIM(LTRIM(a.branch_name)) AS Name FROM t_bd_branch_info  AS a
                            WHERE (RTRIM(LTRIM(a.branch_no)) like @KeyWord OR RTRIM(LTRIM(a.branch_name)) like @KeyWord) ";
            }

            // A null type is treated as empty; "dcRequisition" is turned into "dc" or
            // "dcNoadmin" before filtering.
            type = type ?? string.Empty;
            if (type.Equals("dcRequisition"))
            {
                string branchNo = EVMETORContext.Current.CurrentUser.SheetBranch;
                // A SheetBranch equal to "000" on the three systems, or "0000" on others, gets
                // dcNoadmin; any other branch code gets dc.
                if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
                    SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
                    SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
                {
                    type = branchNo.Equals("000") ? "dcNoadmin" : "dc";
                }
                else
                {
                    type = branchNo.Equals("0000") ? "dcNoadmin" : "dc";
                }
            }

            // @begin and @end form a 1-based row window. For example, pageIndex 3 with pageSize 20
            // gives 41 and 60, and pageIndex 1 gives 1 to pageSize.
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@KeyWord",keyWord){ SqlDbType=SqlDbType.VarChar,Size=30},
                new SqlParameter("@begin",((pageIndex-1)*pageSize+1)){ SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){ SqlDbType=SqlDbType.Int},
            };
            // The parameters are copied to a list because the dcNoadmin case adds a parameter
            // after the array is built.
            List<SqlParameter> tempParameters = parameters.ToList();
            //仓库过滤
            if (type.Equals("warehouse"))
            {
                // Property values 2 and 3 select warehouses, and noWarehouse below is the
                // complement for non-NULL property values. Rows with a NULL property match neither
                // filter.
                sql = sql + " AND (property = 3 or property = 2)";
            }
            //门店过滤
            else if (type.Equals("noWarehouse"))
            {
                sql = sql + " AND (property <> 3 AND property <> 2)";
            }
            //配送门店过滤
            else if (type.Equals("dc"))
            {
                sql = sql + " AND (trade_type = '3' )";
            }
            else if (type.Equals("dcNoadmin"))
            {
                // Besides keeping trade_type '3', this excludes SystemJoinContext's DefaultBranch,
                // bound with a size taken from BranchLength.
                sql = sql + " AND trade_type = '3' and branch_no <> @branch_no ";
                tempParameters.Add(new SqlParameter("@branch_no", SystemJoinContext.Current.DefaultBranch) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });
            }
            // The result replaces sql, so every filter must be appended before this call.
            sql = Utility.StringToPagedDataSql(sql);

            // The helper returns the requested page and fills totalCount through its out argument.
            var rs = _helper.GetPagedData<CommonDataModel>(sql, System.Data.CommandType.Text, out totalCount, Utility.CreateParameter(tempParameters.ToArray()));
            return rs;
        }

        /// <summary>
        /// 成员+操作员查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonDataModel> CommonOperBranchData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            string sql = string.Empty;
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
                    SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
                    SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Unlike the branch lookup, branch_no and branch_name are compared here without
                // trimming.
                sql = @"  SELECT ROW_NUMBER() OVER(ORDER BY a.branch_no) AS nums,RTRIM(LTRIM(a.branch_no)) AS [No],RTRIM(LTRIM(a.branch_name)) AS Name FROM t_bd_branch_info  AS a
                      WHERE  a.branch_no like @branch_no and 
                           (a.branch_no like @KeyWord OR a.branch_name like @KeyWord) ";
            }

            // The current user's SheetBranch, passed through LikeQueryDefault, is matched against
            // branch_no with LIKE, so only branches matching that pattern are returned. The
            // parameter is sized to BranchLength.
            string operBranch = Utility.LikeQueryDefault(EVMETORContext.Current.CurrentUser.SheetBranch);
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@KeyWord",keyWord){ SqlDbType=SqlDbType.VarChar,Size=30},
                new SqlParameter("@branch_no",operBranch){ SqlDbType=SqlDbType.VarChar,Size=SystemJoinContext.Current.BranchLength},
                new SqlParameter("@begin",((pageIndex-1)*pageSize+1)){ SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){ SqlDbType=SqlDbType.Int},
            };

            sql = Utility.StringToPagedDataSql(sql);
            var rs = _helper.GetPagedData<CommonDataModel>(sql, System.Data.CommandType.Text, out totalCount, Utility.CreateParameter(parameters));
            return rs;
        }

        /// <summary>
        /// 供应商查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyWord"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public IList<CommonSuppDataModel> CommonSuppData(string type, string keyWord, int pageIndex, int pageSize, out int totalCount)
        {
            string sql = string.Empty;
            // The CASE gives sale_way codes A through F a display label; any other code, or NULL,
            // yields a NULL sale_way_name. This base query is built for every system type.
            sql = @"SELECT ROW_NUMBER() OVER(ORDER BY supcust_no) AS nums,RTRIM(LTRIM(supcust_no)) AS [No],RTRIM(LTRIM(sup_name)) AS Name,
                    sale_way,case sale_way when 'A' then '购销' when 'B' then '代销' when 'C' then '联营' 
                      when 'D' then '租赁' when 'E' then '自产' when 'F' then '扣率代销' end as sale_way_name FROM t_bd_supcust_info
                   WHERE (RTRIM(LTRIM(supcust_no)) like @KeyWord OR RTRIM(LTRIM(sup_name)) like @KeyWord) ";
            // keyWord is bound as given. The parameter is VarChar(30), so a longer pattern is cut
            // to 30 characters.
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@KeyWord",keyWord){ SqlDbType=SqlDbType.VarChar,Size=30},
                new SqlParameter("@begin",((pageIndex-1)*pageSize+1)){ SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){ SqlDbType=SqlDbType.Int},
            };
            sql = Utility.StringToPagedDataSql(sql);
            var rs = _helper.GetPagedData<CommonSuppDataModel>(sql, System.Data.CommandType.Text, out totalCount, Utility.CreateParameter(parameters));
            return rs;
        }

        /// <summary>
        /// 表索引
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ReportResponseModel GetProductData(WebRequestModel request)
        {
            var rules = request.GetCondictionRules();
            string keyWord = rules.GetQueryCondiction<string>("keyCode");
            string itemSubNo = rules.GetQueryCondiction<string>("itemSubNo");
            string branchNo = rules.GetQueryCondiction<string>("branchNo");
            string enablePagination = rules.GetQueryCondiction<string>("EnablePagination");
            // Pagination is switched off only when EnablePagination is present and IsTrue rejects
            // it; a missing condition keeps paging on.
            bool disableEnablePagination = enablePagination != null && !enablePagination.IsTrue();
            string sql = "";

            // Week bounds use DATEPART(weekday), so they follow the session's DATEFIRST setting.
            // With Sunday as the first day and today a Wednesday (weekday 4), the current week
            // runs from Sunday to today, and the previous week is the seven days ending last
            // Saturday. Month totals use DATEDIFF month values 0 and 1.
            if (SystemJoinContext.Current.System == SystemJoinType.ISSYYTPROV3 ||
                     SystemJoinContext.Current.System == SystemJoinType.ISSYYTV3 ||
            SystemJoinContext.Current.System == SystemJoinType.ISSZMV10)
            {
                // Joins item info to branch prices and excludes price statuses 4, 5 and 6. For
                // each row it derives is_spec when a special price for that branch and item covers
                // the current time. pf_price is the lowest PF new_price from the item's main
                // supplier within a valid window, else 0. stock_qty and the sales totals sum rows
                // whose first three branch_no characters equal the price branch.
                sql = @" select ROW_NUMBER() OVER(ORDER BY t1.item_no) AS nums,
                            RTRIM((select branch_name from t_bd_branch_info where branch_no = t2.branch_no)) branch_name,
                            RTRIM(t1.item_no) as item_no,RTRIM(t1.item_subno) as item_subno,RTRIM(t1.item_name) as item_name,RTRIM(t1.item_subname) as item_subname,
                            RTRIM(t1.item_brandname) as item_brandname,RTRIM(t1.unit_no) as unit_no,t1.item_size,
                            t2.sale_flag,t1.purchase_tax,
                            (case t2.sale_flag when '0' then '正常' when '1' then '停售' when '2' then '淘汰'  end) status_name,
                            t2.price,t2.sale_price,(case when isnull((select count(1) from t_rm_spec_price where branch_no = t2.branch_no and item_no = t2.item_no and getdate() between start_date and end_date),0) > 0 then '是' else '否' end) is_spec,
                            t1.purchase_spec,t2.vip_price,t2.base_price,t2.sup_ly_rate,t2.scheme_price,
                            RTRIM(t1.item_clsno) as item_clsno,( select item_clsname FROM dbo.t_bd_item_cls  WHERE item_clsno = t1.item_clsno) as item_clsname,
                            RTRIM(t1.item_brand) as item_brand,( SELECT item_brandname FROM dbo.t_bd_item_brand where  t_bd_item_brand.item_brandno = t1.item_brand) as item_brand_name,
                             pf_price = (select isnull(min(new_price),0) from t_pc_price_flow_detail price,t_pc_price_flow_master master
					        where price.sheet_no = master.sheet_no
						        and master.trans_no = 'PF'
						        and price.item_no = t2.item_no
						        and master.supcust_no = t1.main_supcust and (master.valid_date <getdate() and master.end_date >getdate())),
                            isnull((select SUM(stock.stock_qty) 
							 from t_im_branch_stock stock
							 where t2.item_no = stock.item_no 
							   and t2.branch_no = LEFT(stock.branch_no,3)
							 group by stock.item_no,LEFT(stock.branch_no,3)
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
                            AND t2.branch_no like @branchNo                           
                            and t1.item_subno like @itemSubNo and t2.status <> '4' and t2.status <> '5' and t2.status <> '6'
                            and (t1.item_no like @KeyWord or t1.item_subno like @KeyWord or t1.item_name like @KeyWord ) ";
            }

            int pageIndex = request.PageIndex;
            int pageSize = request.PageSize;
            if (disableEnablePagination)
            {
                // With pageIndex 1 and pageSize int.MaxValue, @begin is 1 and @end is 1 *
                // int.MaxValue, which fits in an int, so every row falls in the window.
                pageIndex = 1;
                pageSize = int.MaxValue;
            }
            // Each of these three values goes through LikeQueryDefault before binding, unlike the
            // keyCode in the lookups above.
            itemSubNo = Utility.LikeQueryDefault(itemSubNo);
            keyWord = Utility.LikeQueryDefault(keyWord);
            branchNo = Utility.LikeQueryDefault(branchNo);
            // @branchNo is VarChar(6) and @itemSubNo is VarChar(40); longer inputs are cut to
            // those sizes.
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@KeyWord",keyWord){ SqlDbType=SqlDbType.VarChar,Size=30},
                new SqlParameter("@branchNo",branchNo){ SqlDbType=SqlDbType.VarChar,Size=6},
                new SqlParameter("@itemSubNo",itemSubNo){ SqlDbType=SqlDbType.VarChar,Size=40},
                new SqlParameter("@begin",((pageIndex-1)*pageSize+1)){ SqlDbType=SqlDbType.Int},
                new SqlParameter("@end",pageIndex*pageSize){ SqlDbType=SqlDbType.Int}, };
            List<SqlParameter> tempParameters = parameters.ToList();

            
            //供应商-销售方式
            string sale_way = rules.GetQueryCondiction<string>("sale_way");
            if (!string.IsNullOrWhiteSpace(sale_way))
            {
                // sale_way must equal item_sup_flag exactly and is bound as a one-character
                // parameter.
                sql = sql + " and t1.item_sup_flag = @sale_way ";
                tempParameters.Add(new SqlParameter("@sale_way", sale_way) { SqlDbType = SqlDbType.VarChar, Size = 1 });
            }

            //类别
            string clsNo = rules.GetQueryCondiction<string>("clsno");
            if (!string.IsNullOrWhiteSpace(clsNo))
            {
                // For example, clsno "01,02" adds @clsno0 and @clsno1 and the condition " and
                // (t1.item_clsno like @clsno0 + '%' or t1.item_clsno like @clsno1 + '%')", a
                // prefix match on either class.
                var cs = clsNo.Split(',').ToList();
                List<string> clsNames = AddListParameters(tempParameters, "@clsno", cs);
                string chedition = " and (" + string.Join(" or ", clsNames.Select(n => "t1.item_clsno like " + n + " + '%'").ToArray()) + ")";
                sql = sql + string.Format("{0}", chedition);
            }
            string brand = rules.GetQueryCondiction<string>("brand");
            if (!string.IsNullOrWhiteSpace(brand))
            {
                // brand "b1,b2" becomes "and t1.item_brand in (@brand0,@brand1)". The values are
                // bound as parameters and never spliced into the text.
                brand = string.Join(",", AddListParameters(tempParameters, "@brand", brand.Split(',')).ToArray());
                sql = sql + string.Format("and t1.item_brand in ({0})", brand);
            }
            //柜组
            string counter = rules.GetQueryCondiction<string>("counter");
            if (!string.IsNullOrWhiteSpace(counter))
            {
                // Uses the same list pattern as brand, against item_counter with @counter0,
                // @counter1 and so on.
                counter = string.Join(",", AddListParameters(tempParameters, "@counter", counter.Split(',')).ToArray());
                sql = sql + string.Format("and t1.item_counter in ({0})", counter);
            }
            //货架
            string placeno = rules.GetQueryCondiction<string>("placeno");
            if (!string.IsNullOrWhiteSpace(placeno))
            {
                placeno = string.Join(",", AddListParameters(tempParameters, "@placeno", placeno.Split(',')).ToArray());
                // Keeps items listed on any of the given places in t_bd_place_item_info.
                sql = sql + string.Format(" and t1.item_no in ( SELECT item_no FROM t_bd_place_item_info WHERE place_no in({0}))", placeno);
            }
            //停购品
            string stockFlag = rules.GetQueryCondiction<string>("stockFlag");
            if (!string.IsNullOrWhiteSpace(stockFlag))
            {
                // Any non-blank stockFlag applies this filter. Rows with a NULL item_stock are
                // dropped too, because <> yields unknown for NULL.
                sql = sql + "and t2.item_stock <> '1'";
            }
            int totalCount = 0;
            sql = Utility.StringToPagedDataSql(sql);
            // Here the helper returns a table rather than typed models, so the response carries
            // every selected column.
            var rs = _helper.GetPagedDataTable(sql, System.Data.CommandType.Text, out totalCount, Utility.CreateParameter(tempParameters.ToArray()));
            return new ReportResponseModel(totalCount, rs);
        }

        /// <summary>
        /// 为列表值添加参数并返回参数名
        /// </summary>
        private static List<string> AddListParameters(List<SqlParameter> parameters, string prefix, IEnumerable<string> values)
        {
            var names = new List<string>();
            foreach (var value in values)
            {
                // Names restart at 0 on each call and carry the given prefix, so distinct prefixes
                // keep them unique within one command; prefix "@brand" with three values gives
                // @brand0, @brand1 and @brand2. Each value is trimmed and bound as VarChar with no
                // size, and an empty item from "a,,b" becomes an empty-string parameter.
                string name = prefix + names.Count;
                parameters.Add(new SqlParameter(name, value.Trim()) { SqlDbType = SqlDbType.VarChar });
                names.Add(name);
            }
            return names;
        }
    }
}
