/*
 * Looks up an operator in the branch table by branch number, using the injected database helper,
 * and returns it as an OperatorModel. Id and name are trimmed, a blank name falls back to the id,
 * and null comes back for an empty id or no match.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Flying;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AlvaTo.Models.Sys;
using AlvaTo.Wholesale.Sys;

namespace MimeLio.Wholesale.Sys
{
    /// <summary>
    /// 操作员服务
    /// </summary>
    public class FOperatorService : ServiceBase, IFOperatorService
    {
        private IDbContext _context = null;
        private IDatabaseHelper _helper;

        public FOperatorService(IDbContext context, IDatabaseHelper helper)
        {
            this._context = context;
            this._helper = helper;
        }

        /// <summary>
        /// 获取操作员信息
        /// </summary>
        /// <param name="operId"></param>
        public OperatorModel GetOperatorById(string operId)
        {
            // Null and "" both return null before any query is sent.
            if (string.IsNullOrEmpty(operId))
            {
                return null;
            }

            // Password is always returned as an empty string, so the stored password never comes
            // back through this model.
            const string sql = @"SELECT RTRIM(LTRIM(branch_no)) AS OperId,RTRIM(LTRIM(branch_name)) AS OperName,'' as [Password] 
                            FROM t_bd_branch_info WHERE branch_no = @branch_no ";
            var oper = _helper.ExecuteQueryAsList<OperatorModel>(sql, CommandType.Text, new SqlParameter("@branch_no", operId) { SqlDbType = SqlDbType.VarChar, Size = SystemJoinContext.Current.BranchLength });
            if (oper != null && oper.Count > 0)
            {
                // If several rows share the branch number, only the first one returned is used.
                var item = oper.FirstOrDefault();
                // For example, branch "001" with a name of "   " is trimmed to "" and then gets
                // "001" as its name.
                item.OperName = string.IsNullOrWhiteSpace(item.OperName) ? item.OperId : item.OperName;

                return item;
            }
            return null;
        }
    }
}
