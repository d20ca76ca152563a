/*
 * Looks up a single operator by reading a customer record, flagged 'C', from the supplier/customer
 * table and mapping it onto an operator model. The constructor stores a database context and a
 * helper, and only the helper is used for the query.
 */
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Flying;
using System.Linq;
using System.Data;
using AlvaTo.Models;
using AlvaTo.Utils;
using AlvaTo.Wholesale;
using AlvaTo.Wholesale.Sys;
using AlvaTo.Models.Sys;
using System.Data.SqlClient;

namespace MimeLio.Wholesale.Sys
{
    public class WOperatorService : ServiceBase, IWOperatorService
    {

        private IDbContext _context;
        private IDatabaseHelper _helper;
        public WOperatorService(IDbContext context, IDatabaseHelper helper)
        {
            _context = context;
            _helper = helper;
        }

        /// <summary>
        /// 根据id获取单个实体
        /// </summary>
        /// <param name="operId">用户ID</param>
        /// <returns></returns>
        public OperatorModel GetOperatorById(string operId)
        {
            if (string.IsNullOrEmpty(operId))
                return null;
            // Both names are trimmed on each side, and the password column is a constant empty
            // string, so no stored password is read from the table.
            string sql = @"SELECT RTRIM(LTRIM(supcust_no)) AS OperId,RTRIM(LTRIM(sup_name)) AS OperName,'' as [Password] 
                            FROM t_bd_supcust_info WHERE supcust_flag = 'C' AND supcust_no = @OperId ";
            var operatorList = _helper.ExecuteQueryAsList<OperatorModel>(sql, CommandType.Text,
               new SqlParameter("@OperId", operId) { SqlDbType = SqlDbType.VarChar, Size = 8 }
                );

            // A null or empty result gives null, and if several rows match, the first one is used.
            if (operatorList != null && operatorList.Count > 0)
            {
                var operatorModel = operatorList.FirstOrDefault();
                operatorModel.OperName = string.IsNullOrWhiteSpace(operatorModel.OperName) ? operatorModel.OperId : operatorModel.OperName;
                return operatorModel;
            }

            return null;

        }

    }
}
