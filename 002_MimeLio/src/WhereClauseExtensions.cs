using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using EVMETOR.Core.Data;

namespace MimeLio
{
    public static class WhereClauseExtensions
    {
        /// <summary>
        /// Appends "EXISTS ( subquery )" to this clause and moves the sub-query's parameters into
        /// this clause's parameter list, renaming them so they cannot clash with names already used
        /// here.
        /// </summary>
        public static WhereClause Exists(this WhereClause where, WhereClause subQuery)
        {
            string subSql = subQuery.ToString();
            IList<string> subQueryParmeterNames = MsSqlHelper.FindQueryParmeters(subSql);
            // Renaming happens only when the names found in the SQL match the attached parameters
            // in count. Otherwise the sub-query SQL is wrapped as it stands.
            if (subQueryParmeterNames.Count > 0 && subQuery.Parameters.Count == subQueryParmeterNames.Count)
            {
                // The replacement below matches the whole comma-joined list, such as "@a, @b",
                // exactly as it appears in the sub-query text.
                string param = subQueryParmeterNames.Aggregate((s1, s2) => s1 + ", " + s2);
                List<string> paramNames = new List<string>();
                foreach (DbParameter subDbParam in subQuery.Parameters)
                {
                    // Numbering continues from this clause's count. With two outer parameters, the
                    // sub-query ones become @p2, @p3 and so on.
                    string paramName = string.Format(@"@p{0}", where.Parameters.Count.ToString());
                    paramNames.Add(paramName);
                    subDbParam.ParameterName = paramName;
                    where.Parameters.Add(subDbParam);
                }
                var replaceTo = paramNames.Aggregate((s1, s2) => s1 + ", " + s2);
                subSql = subSql.Replace(param, replaceTo);

            }
            subSql = string.Format("EXISTS ( {0} )", subSql);
            where.Where(subSql);

            return where;
        }
    }
}
