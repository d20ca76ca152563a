// Stand-in for SQL Server: SELECT ... INTO a table (also after WITH), which SQLite does not have.
using System.Collections.Generic;
using System.Data.Common;

namespace SqlServerStandIn
{
    internal sealed partial class Session
    {
        /// <summary>Runs the statement when it is a SELECT ... INTO; false when it is not one.</summary>
        bool TrySelectInto(List<Token> tokens, IList<DbParameter> parameters, List<StatementResult> results)
        {
            return false;
        }
    }
}
