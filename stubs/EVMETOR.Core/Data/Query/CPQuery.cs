// Stands in for the maker's framework (EVMETOR.Core.Data.Query): a parameterised SQL text built by
// appending strings ("sql".AsCPQuery(...) + "more sql").
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace EVMETOR.Core.Data.Query
{
    public sealed class CPQuery
    {
        private readonly StringBuilder _sql;
        private readonly bool _autoDiscoverParameters;

        internal CPQuery(string sql, IEnumerable<DbParameter> parameters, bool autoDiscoverParameters)
        {
            _sql = new StringBuilder(sql ?? string.Empty);
            QueryParameters = parameters == null ? new List<DbParameter>() : parameters.ToList();
            _autoDiscoverParameters = autoDiscoverParameters;
        }

        /// <summary>The parameters the query carries (handed on to a query built around this one).</summary>
        public IList<DbParameter> QueryParameters { get; }

        /// <summary>Appends SQL text to the query.</summary>
        public static CPQuery operator +(CPQuery query, string sql)
        {
            if (query == null) throw new ArgumentNullException(nameof(query));
            query._sql.Append(sql);
            return query;
        }

        /// <summary>The parameters to send: with auto-discovery only those whose @name occurs in the SQL text, otherwise all.</summary>
        public IEnumerable<DbParameter> GetQueryParamters()
        {
            if (!_autoDiscoverParameters) return QueryParameters.ToList();
            var names = new HashSet<string>(MsSqlHelper.FindQueryParmeters(_sql.ToString()), StringComparer.OrdinalIgnoreCase);
            return QueryParameters.Where(p => p != null && names.Contains(p.ParameterName)).ToList();
        }

        public override string ToString()
        {
            return _sql.ToString();
        }
    }

    public static class CPQueryExtensions
    {
        public static CPQuery AsCPQuery(this string sql, bool autoDiscoverParameters)
        {
            return new CPQuery(sql, null, autoDiscoverParameters);
        }

        /// <summary>A query on sql carrying a copy of parameters.</summary>
        public static CPQuery AsCPQuery(this string sql, IList<DbParameter> parameters, bool autoDiscoverParameters)
        {
            return new CPQuery(sql, parameters, autoDiscoverParameters);
        }
    }
}
