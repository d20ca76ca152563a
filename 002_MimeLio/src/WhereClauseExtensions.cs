/*
 * Appends an EXISTS ( … ) condition, built from another WhereClause, to an outer clause. The
 * sub-query's parameters are moved into the outer clause under new @pN names so they cannot clash
 * with the outer ones. Renaming and moving happen only when the sub-query has parameters and their
 * count equals the parameter names found in its SQL; otherwise the text is embedded unchanged and
 * no parameters are moved.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using EVMETOR.Core.Data;

namespace MimeLio
{
    public static class WhereClauseExtensions
    {
        public static WhereClause Exists(this WhereClause where, WhereClause subQuery)
        {
            string subSql = subQuery.ToString();
            IList<string> subQueryParmeterNames = MsSqlHelper.FindQueryParmeters(subSql);
            if (subQueryParmeterNames.Count > 0 && subQuery.Parameters.Count == subQueryParmeterNames.Count)
            {
                // The replacement below renames each parameter by its own name, wherever it
                // appears in the sub-query text.
                Dictionary<string, string> renames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (DbParameter subDbParam in subQuery.Parameters)
                {
                    // The name uses the outer count before each Add: with two outer parameters,
                    // the sub-query's first becomes @p2 and its second @p3.
                    string paramName = string.Format(@"@p{0}", where.Parameters.Count.ToString());
                    string oldName = subDbParam.ParameterName.StartsWith("@") ? subDbParam.ParameterName : "@" + subDbParam.ParameterName;
                    renames[oldName] = paramName;
                    subDbParam.ParameterName = paramName;
                    where.Parameters.Add(subDbParam);
                }
                // The pattern skips @@ system variables, because the lookbehind rejects an @
                // preceded by another @. Names not in the map stay as written, and a single pass
                // keeps a new name such as @p2 from being renamed again.
                subSql = Regex.Replace(subSql, @"(?<!@)@\w+", m =>
                {
                    string newName;
                    return renames.TryGetValue(m.Value, out newName) ? newName : m.Value;
                });

            }
            subSql = string.Format("EXISTS ( {0} )", subSql);
            where.Where(subSql);

            return where;
        }
    }
}
