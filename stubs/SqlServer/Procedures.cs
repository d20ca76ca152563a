// Stand-in for SQL Server: the stored procedures of the customer's database that the project calls.
using System.Collections.Generic;
using System.Data.SqlClient;

namespace SqlServerStandIn
{
    internal static class Procedures
    {
        /// <summary>Runs procedure name; false when the stand-in does not hold it.</summary>
        internal static bool TryRun(Session session, string name, IList<SqlParameter> parameters, List<StatementResult> results, out int returnStatus)
        {
            returnStatus = 0;
            return false;
        }
    }
}
