/*
 * Serves the VIP member type list for a report grid. FindData reads filter values from the request
 * rules, builds a SELECT over t_rm_vip_type with an optional type_id match, and turns the page
 * index and size into a 1-based row range. It then has the SQL rewritten for paging and runs it
 * through the injected IDatabaseHelper, returning the rows together with the total count.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo.Models.BaseData;
using AlvaTo.VipMember.Business;
using System.Linq;
using System.Data;
using EVMETOR.Core.Data.Flying;
using AlvaTo.Utils;
using System.Data.SqlClient;
using System.Collections.Generic;
using AlvaTo.Models;

namespace MimeLio.VipMember.Business
{
    public class MemberTypeService : ServiceBase, IMemberTypeService
    {
        private IDatabaseHelper _helper;
        private IDbContext _context;
        public MemberTypeService(IDbContext context, IDatabaseHelper helper) 
        {

            this._context = context;
            this._helper = helper;
        }


        public ReportResponseModel FindData(ReportQueryModel request)
        {

            var rules = request.Rules;
            string typeid = WebRequestModelExtensions.GetQueryCondiction<string>(rules, "type_id");
            string Enablepagination = WebRequestModelExtensions.GetQueryCondiction<string>(rules, "EnablePagination");
            string url = WebRequestModelExtensions.GetQueryCondiction<string>(rules, "Url");
            string filterQuery = WebRequestModelExtensions.GetFilterQuery(rules);
            // True only when an "EnablePagination" condition is present and not true; a missing
            // condition keeps normal paging.
            var enablepagination = Enablepagination != null && !Enablepagination.IsTrue();
            string status = WebRequestModelExtensions.GetQueryCondiction<string>(rules, "status");

            // WHERE 1=1 lets optional filters be appended as " and ..." without checking whether a
            // condition already exists.
            string sql = $@"
                SELECT ROW_NUMBER() OVER(ORDER BY type_id) AS nums,RTRIM(type_id) AS TypeNo,type_name AS TypeName,'' AS ParentId FROM t_rm_vip_type WHERE 1=1 
            ";
          
            var pageIndex = request.PageIndex;
            var pageSize = request.PageSize;
            // Forces one page holding every row: begin is 0*int.MaxValue+1=1 and end is
            // 1*int.MaxValue, so neither value overflows.
            if (enablepagination) 
            {
                pageIndex = 1;
                pageSize = int.MaxValue;
            }
            // Inclusive 1-based row range, e.g. page 3 of size 20 gives @begin 41 and @end 60.
            SqlParameter[] parameters =
                new SqlParameter[] {
                    new SqlParameter("@begin", (pageIndex - 1) * pageSize + 1){ SqlDbType = SqlDbType.Int},
                    new SqlParameter("@end", pageIndex * pageSize ){ SqlDbType = SqlDbType.Int} };

            List<SqlParameter> earns = parameters.ToList();


            // The type_id value is passed as a parameter after LikeQueryDefault, never
            // concatenated into the SQL text.
            if (!string.IsNullOrWhiteSpace(typeid))
            {
                sql += " and type_id like @type_id  ";
                typeid = Utility.LikeQueryDefault(typeid);
                earns.Add(new SqlParameter("@type_id", typeid) { SqlDbType = SqlDbType.VarChar, Size = 40 });
            }
            sql = Utility.StringToPagedDataSql(sql);
            int totalCount = 0;
            // totalCount is filled by the helper and returned with the page so the grid can show
            // the full count.
            var dt = _helper.GetPagedDataTable(sql, CommandType.Text, out totalCount, Utility.CreateParameter(earns.ToArray()));
            
         
            return new ReportResponseModel(totalCount, dt);
        }
    }
}
