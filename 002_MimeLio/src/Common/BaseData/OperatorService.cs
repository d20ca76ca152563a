/*
 * Reads an operator's name from t_sys_operator by oper_id with a single-value query.
 */
using AutoMapper;
using EVMETOR.Core.Data.Flying;
using AlvaTo.Entities.BaseData;
using AlvaTo.Common.BaseData;
using AlvaTo.Models.BaseData;
using EVMETOR.Core.Data;
using System.Data.SqlClient;
using System.Data;

namespace MimeLio.Common.BaseData
{
    /// <summary>
    /// 操作员信息
    /// </summary> 
    public class OperatorService : ServiceBase, IOperatorService
    {
        private IDbContext _context;
        private IDatabaseHelper _helper;

        public OperatorService(IDbContext context, IDatabaseHelper helper)
        {
            _context = context;
            _helper = helper;
        }

        /// <summary>
        /// 获取操作员简写信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetOperatorName(string id)
        {
            // A blank id returns null, while an id with no matching row returns an empty string,
            // so the two cases can be told apart.
            if (string.IsNullOrWhiteSpace(id))
                return null;

            string sql = "SELECT oper_name FROM t_sys_operator WHERE oper_id = @oper_id";
            // oper_id is bound as VarChar(6), so a longer id is cut to six characters before
            // matching.
            var result = _helper.ExecuteQueryAsSingle(sql, CommandType.Text, new SqlParameter[] { new SqlParameter("@oper_id", id) { SqlDbType = SqlDbType.VarChar, Size = 6 } });
            if (result != null) return result.ToString();
            return string.Empty;
        }
    }
}
