/*
 * Carries the inputs for a report stored procedure and runs it. The constructors copy the page,
 * filter, operator and pagination settings from a ReportQueryModel request. GetParameters turns
 * ReportFlag and ReportType into @page_id and @page_count, then adds the flag, filter and
 * operator. GetTableData calls the procedure twice on the same instance. The first call reads the
 * total row count and footer from a summary result. The second call comes after ReportFlag has
 * been changed to Detaile, and it returns the rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using System.Data;

namespace AlvaTo.Models.BaseData
{
    /// <summary>
    /// 报表存储过程参数实体
    /// </summary>
    public class SHParameterModel
    {
        /// <summary>
        /// 存储过程名
        /// </summary>
        public string ProName { get; set; }
        /// <summary>
        /// 页码
        /// </summary>
        public int PageIndex { get; set; }
        /// <summary>
        /// 行数
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// 查询类型
        /// </summary>
        public CommonEnum.ReportFlag ReportFlag { get; set; }

        /// <summary>
        /// Works together with ReportFlag to decide which page parameters GetParameters emits.
        /// </summary>
        public CommonEnum.ReportType ReportType { get; set; }
        /// <summary>
        /// 查询表达式
        /// </summary>
        public string Filter { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string OperID { get; set; }
        /// <summary>
        /// 是否启动分页
        /// </summary>
        public bool EnablePagination { get; set; }
        /// <summary>
        /// 其他参数
        /// </summary>
        public List<SqlParameter> Parameters { get; set; }

        /// <summary>
        /// Leaves Parameters null and the numbers at zero. GetParameters still works in that state
        /// and simply adds no extra parameters.
        /// </summary>
        public SHParameterModel()
        { }
        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="request">请求的对象</param>
        /// <param name="OperID">操作员ID</param>
        public SHParameterModel(ReportQueryModel request, string OperID)
        {
            // Unlike the four-argument constructor, this one fixes the query as a Total over a
            // Table.
            this.OperID = OperID;
            this.ReportFlag = CommonEnum.ReportFlag.Total;
            this.ReportType = CommonEnum.ReportType.Table;
            this.PageIndex = request.PageIndex;
            this.PageSize = request.PageSize;
            var rules = request.Rules;
            // The filter text is later sent as @as_where, which is limited to 8000 characters.
            this.Filter = rules.GetFilterQuery();
            var enablePagination = rules.GetQueryCondiction<string>("EnablePagination", false);
            // If the request carries no EnablePagination rule the value is null, and pagination
            // stays on. Otherwise pagination is on only when IsTrue accepts the text.
            this.EnablePagination = enablePagination == null || enablePagination.IsTrue();
            // Starts with an empty list, so callers can add their own SqlParameter objects before
            // GetParameters runs.
            this.Parameters = new List<SqlParameter>();
        }
        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="request">请求的对象</param>
        /// <param name="OperID">操作员ID</param>
        /// <param name="ReportFlag">查询类型</param>
        public SHParameterModel(ReportQueryModel request, string OperID, CommonEnum.ReportFlag ReportFlag, CommonEnum.ReportType ReportType)
        {
            this.OperID = OperID;
            this.ReportFlag = ReportFlag;
            this.ReportType = ReportType;
            this.PageIndex = request.PageIndex;
            this.PageSize = request.PageSize;
            var rules = request.Rules;
            this.Filter = rules.GetFilterQuery();
            var enablePagination = rules.GetQueryCondiction<string>("EnablePagination", false);
            this.EnablePagination = enablePagination == null || enablePagination.IsTrue();
            this.Parameters = new List<SqlParameter>();
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <returns></returns>
        public List<SqlParameter> GetParameters()
        {
            // A new list is built on each call, so the procedure-specific parameters below are
            // never added to Parameters itself.
            List<SqlParameter> prms = new List<SqlParameter>();
            if (Parameters != null)
            {
                foreach (SqlParameter item in Parameters)
                {
                    prms.Add(item);
                }
            }
            #region page_id/page_count规则
            //1、报表汇总数值
            //2、报表明细统计
            //3、报表明细分页
            //4、报表图表统计

            //【0】取汇总条数            
            //【int.MaxValue】返回全部
            #endregion
            #region 定义page_id / page_count              
            //1 取汇总数据-page_id=0
            if (ReportFlag == CommonEnum.ReportFlag.Total)
            {
                // The Total case gets page 0 and an int.MaxValue page size, so every summary row
                // comes back. The "0" is sent as a string but typed Int.
                prms.Add(new SqlParameter("@page_id", "0") { SqlDbType = SqlDbType.Int });
                prms.Add(new SqlParameter("@page_count", int.MaxValue) { SqlDbType = SqlDbType.Int });
            }
            //2 取明细数据-明细、分页
            else if (ReportFlag == CommonEnum.ReportFlag.Detaile && ReportType == CommonEnum.ReportType.Table)
            {
                // With pagination enabled, PageIndex 3 and PageSize 20 give @page_id 3 and
                // @page_count 20. With pagination disabled, the page size becomes 2147483647.
                prms.Add(new SqlParameter("@page_id", PageIndex) { SqlDbType = SqlDbType.Int });
                prms.Add(new SqlParameter("@page_count", EnablePagination ? PageSize : int.MaxValue) { SqlDbType = SqlDbType.Int });
            }
            //3 取图表-查全部
            else if (ReportType == CommonEnum.ReportType.Chart)
            {
                // Charts always ask for page 1 with no row limit. If no branch matches, such as
                // Detaile with a type that is neither Table nor Chart, no page parameters are sent
                // at all.
                prms.Add(new SqlParameter("@page_id", "1") { SqlDbType = SqlDbType.Int });
                prms.Add(new SqlParameter("@page_count", int.MaxValue) { SqlDbType = SqlDbType.Int });
            }
            #endregion
            // This and the next two parameters are added in every case, whatever branch ran above.
            prms.Add(new SqlParameter("@sum_flag", CommonEnum.ToValue(ReportFlag).ToString()) { SqlDbType = SqlDbType.VarChar });
            prms.Add(new SqlParameter("@as_where", Filter) { SqlDbType = SqlDbType.VarChar, Size = 8000 });
            prms.Add(new SqlParameter("@oper_id", OperID) { SqlDbType = SqlDbType.VarChar, Size = 4 });
            return prms;
        }

        /// <summary>
        /// 加载数据-datatable形式
        /// </summary>
        /// <param name="_dbHelper"></param>
        /// <param name="footerName"></param>
        /// <returns></returns>
        public ReportResponseModel GetTableData(IDatabaseHelper _dbHelper, string footerName)
        {
            // The first call uses the current ReportFlag, which the two-argument constructor sets
            // to Total.
            var record = _dbHelper.ExecuteQueryAsDataTable(ProName, CommandType.StoredProcedure, GetParameters().ToArray());
            if (record != null && record.Rows.Count > 0)
            {
                int total = 0;
                // Only the first row's flow_count is read. If it cannot be parsed, total stays 0.
                int.TryParse(record.Rows[0]["flow_count"].ToString(), out total);
                // Switching the flag changes the page parameters for the next call, and it leaves
                // this instance in Detaile afterwards.
                this.ReportFlag = CommonEnum.ReportFlag.Detaile;
                var data = _dbHelper.ExecuteQueryAsDataTable(ProName, CommandType.StoredProcedure, GetParameters().ToArray());
                // The footer is built from the first result, and the rows come from the second.
                return new ReportResponseModel(total, data, new object[] { CommonEnum.ToFooter(record, footerName) });
            }
            // A null or empty first result returns a zero total with no rows and no footer, and
            // the second query is skipped.
            return new ReportResponseModel(0, new object[0], new object[0]);
        }
    }
}
