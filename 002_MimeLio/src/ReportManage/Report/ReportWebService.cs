/*
 * Reads and updates rows of the ReportWeb report registry, keyed by a report's Url or numeric id,
 * through the injected repository's database helper. Lookups build a parameterised SELECT with the
 * FromClause builder and map the rows to ReportWebModel. GetProNameByUrl turns a request Url into
 * the stored procedure name that report services such as MonthPerService then execute.
 * ModifyQueryCondition writes a report's query condition back by Url with a plain UPDATE.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using AlvaTo;
using AlvaTo.Entities.Report;
using AlvaTo.Models;
using AlvaTo.Models.Report;
using AlvaTo.ReportManage.Report;
using AlvaTo.Utils;

namespace MimeLio.ReportManage.Report
{
    public class ReportWebService : IReportWebService
    {
        /// <summary>
        /// Only its DatabaseHelper is used; every method runs its SQL through it.
        /// </summary>
        private IRepository<ReportWeb> _reportWebRepository;

        public ReportWebService(IRepository<ReportWeb> reportWebRepository)
        {
            _reportWebRepository = reportWebRepository;
        }

        /// <summary>
        /// 根据URL获取报表相关信息
        /// </summary>
        /// <param name="url">报表URL</param>
        /// <returns>报表信息</returns>
        public ReportWebModel GetModelByUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return null;

            // Selects every ReportWeb column plus ReportName a second time under the alias
            // ReportShowName, filtered to rows whose ExeUrl equals url.
            var query = new FromClause()
                .From<ReportWeb>(c => c).MakeJoin()
                .MakeSelect()
                .Select<ReportWeb>(c => c)
                .Select(c => c.ReportName, "ReportShowName")
                .MakeWhere(_reportWebRepository.DatabaseHelper)
                .Where(c => c.ExeUrl, new ReportWeb { ExeUrl = url })
                ;
            var resultList = _reportWebRepository.DatabaseHelper.ExecuteQueryAsList<ReportWebModel>(query.ToString()
                , CommandType.Text, query.Parameters.ToArray());
            // If several rows match, the first is used; if none match, the result is null.
            var reportWebModel = resultList.FirstOrDefault();
            return reportWebModel;
        }

        /// <summary>
        /// 根据ID获取报表相关
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ReportWebModel GetModelById(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return null;
            decimal targetId = 0;
            // An unparsable id leaves targetId at 0, so such input and any non-positive id return
            // null without a query, for example "abc" or "-5".
            decimal.TryParse(id, out targetId);
            if (targetId <= 0) return null;

            var query = new FromClause()
                .From<ReportWeb>(c => c).MakeJoin()
                .MakeSelect()
                .Select<ReportWeb>(c => c)
                .Select(c => c.ReportName, "ReportShowName")
                .MakeWhere(_reportWebRepository.DatabaseHelper)
                .Where(c => c.FlowId, new ReportWeb { FlowId = targetId })
                ;
            var resultList = _reportWebRepository.DatabaseHelper.ExecuteQueryAsList<ReportWebModel>(query.ToString()
                , CommandType.Text, query.Parameters.ToArray());
            var reportWebModel = resultList.FirstOrDefault();
            return reportWebModel;
        }


        /// <summary>
        /// 根据URL获取报表存储过程相关信息
        /// </summary>
        /// <param name="url">报表URL</param>
        /// <returns>报表存储过程名称</returns>
        public string GetProNameByUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;

            var query = new FromClause()
                .From<ReportWeb>(c => c).MakeJoin()
                .MakeSelect()
                .Select<ReportWeb>(c => c)
                .MakeWhere(_reportWebRepository.DatabaseHelper)
                .Where(c => c.ExeUrl, new ReportWeb { ExeUrl = url })
                ;
            var resultList = _reportWebRepository.DatabaseHelper.ExecuteQueryAsList<ReportWebModel>(query.ToString(),
                CommandType.Text, query.Parameters.ToArray());
            // SingleOrDefault throws InvalidOperationException when more than one row has this
            // Url, so each Url must map to at most one report. When no row matches, the result is
            // null, which MonthPerService treats as no procedure.
            var reportWebModel = resultList.SingleOrDefault();
            if (null != reportWebModel) return reportWebModel.ExeProcedure;
            return null;
        }

        /// <summary>
        /// 更改报表查询条件
        /// </summary>
        /// <param name="model">报表相关信息</param>
        /// <returns>成功为true，失败为false</returns>
        public WebResponseModel ModifyQueryCondition(ReportWebModel model)
        {
            try
            {
                // Every row with this exe_url is updated. The affected row count is not checked,
                // so Success is true even when no row matched.
                string sql = "UPDATE [t_sys_report_web] SET [query_condition] = @query_condition WHERE [exe_url] = @exe_url ";

                SqlParameter[] parameters =
                {
                    new SqlParameter("@exe_url",model.ExeUrl){SqlDbType = SqlDbType.VarChar,Size=255},
                    new SqlParameter("@query_condition",model.QueryCondition){SqlDbType = SqlDbType.VarChar,Size=512}
                };
                _reportWebRepository.DatabaseHelper.ExecuteNonQuery(sql, CommandType.Text,
                    Utility.CreateParameter(parameters));
                return new WebResponseModel()
                {
                    Success = true
                };
            }
            catch (Exception ex)
            {
                // The caller receives a generic message; the exception detail goes only to the
                // log.
                Logger.Error(ex, "");
                return new WebResponseModel()
                {
                    Success = false,
                    Message = "服务器内部错误!"
                };
            }
        }
    }
}
