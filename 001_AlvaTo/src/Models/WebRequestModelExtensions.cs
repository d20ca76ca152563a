/*
 * Turns lists of CondictionRule into query pieces. It reads one typed value from the rules, or
 * turns the rules whose Group is -9999 into filter conditions. Those conditions are added as
 * inline SQL text, as a wrapped subquery, or as parameters on a WhereClause. Every builder treats
 * Operator values bw, li and ni the same way, and passes each field and connector through
 * CheckField and CheckConnector, which throw ArgumentException on bad input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Query;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Data.Common;

namespace AlvaTo.Models
{
    public static class WebRequestModelExtensions
    {
        /// <summary>
        /// Returns the Value of the first rule whose Field equals key (case-sensitive), converted
        /// to T; a null list or no match gives default(T). Strings are returned as they are and
        /// DateTime goes through JavaScriptSerializer. Any other type is parsed as JSON, so for int
        /// the Value "5" gives 5, while text that is not valid JSON throws.
        /// </summary>
        public static T GetQueryCondiction<T>(this IList<CondictionRule> rules, string key, bool exceptZeroIndex = false)
        {
            if (rules == null) return default(T);

            if (exceptZeroIndex)
            {
                // With exceptZeroIndex, only rules with a negative Index are searched; this
                // replaces the local reference, not the caller's list.
                rules = rules.Where(r => r.Index < 0).ToList();
            }

            var rule = rules.Where(r => r.Field.Equals(key)).FirstOrDefault();
            if (rule == null) return default(T);

            if (typeof(T) == typeof(string))
            {
                return (T)Convert.ChangeType(rule.Value,typeof(T));
            }

            if (typeof(T) == typeof(DateTime))
            {
                var serializer = new JavaScriptSerializer();
                T st = serializer.ConvertToType<T>(rule.Value);

                return st;
            }

            T result = JsonConvert.DeserializeObject<T>(rule.Value);
            return result;
        }

        /// <summary>
        /// True when any rule carries Group -9999, the same test every builder below uses to pick
        /// its rules.
        /// </summary>
        public static bool IsFilter(this IList<CondictionRule> rules)
        {
            return rules.Any(r => r.Group == -9999);
        }

        /// <summary>
        /// Builds a condition string with values inlined as quoted literals. Rules are grouped by
        /// Index, and each group is put in parentheses. Groups are joined by the connector of the
        /// group's first rule, so the first group's connector is never written. Example: {Name, li,
        /// a'b, Index 0} and {Code, bw, 01, or, Index 1} give "(Name &lt;op&gt; '%a''b%' ) or (Code
        /// &lt;op&gt; '01%' )". Null rules, or no filter rules, give an empty string.
        /// </summary>
        public static string GetFilterQuery(this IList<CondictionRule> rules)
        {
            var sb = new StringBuilder();
            if (rules == null) return sb.ToString();

            rules = rules.Where(r => r.Group == -9999).OrderBy(r => r.Index).ToList();
            if (rules.Count == 0)
            {
                return sb.ToString();
            }

            var bFirst = false;
            var groups = rules.GroupBy(r => r.Index).OrderBy(g => g.Key);
            foreach (var r in groups)
            {
                var stmt = MakeGroup(r);
                if (!stmt.Equals(""))
                {
                    if (bFirst)
                    {
                        sb.AppendFormat(" {0} ", CheckConnector(r.First().Connector));
                    }
                    sb.AppendFormat("({0})", stmt);
                    bFirst = true;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Joins one Index group, with a connector before every rule but the first. The wildcard
        /// form is built in the local f, so here the rules' own Values stay unchanged.
        /// </summary>
        private static string MakeGroup(IGrouping<int, CondictionRule> g)
        {
            var stmt = string.Empty;
            var rs = g.OrderBy(r => r.Index).ToList();


            var i = 0;
            var f = string.Empty;

            foreach (var r in rs)
            {
                if(i>0)
                    stmt = stmt + CheckConnector(r.Connector) + " ";

                f = r.Value;
                var op = r.GetCompareOperator();
                // bw appends %, li wraps the value in %, and ni wraps it in % and also replaces
                // the operator with not like; any other operator uses the value as it is.
                if (r.Operator.ToLower() == "bw")
                    f = f + "%";
                else if (r.Operator.ToLower() == "li")
                {
                    f = "%" + f + "%";
                }
                else if (r.Operator.ToLower() == "ni")
                {
                    op = "not like";
                    f = "%" + f + "%";
                }

                stmt = stmt + CheckField(r.Field) + " " + op + " " + string.Format("'{0}'", (f ?? string.Empty).Replace("'", "''")) + " ";
                i++;
            }

            return stmt;
        }

        /// <summary>
        /// Wraps the SQL as a subquery aliased T, so filter fields name its output columns, then
        /// appends the conditions and adds the query's parameters to paras. Blank SQL gives an
        /// empty string. Null rules or no filter rules return the SQL unchanged and leave paras
        /// untouched.
        /// </summary>
        public static string MergeFilterQuery(this string querySql,List<SqlParameter> paras, IList<CondictionRule> rules)
        {
            if (string.IsNullOrWhiteSpace(querySql)) return string.Empty;
            if (rules == null) return querySql;

            rules = rules.Where(r => r.Group == -9999).OrderBy(r => r.Index).ToList();
            if (rules.Count == 0) return querySql;

            var query = string.Format("SELECT * FROM ({0}) AS T WHERE ", querySql).AsCPQuery(true);
            query = query.MergeFilterQueryWhere(rules);
            foreach (var item in query.GetQueryParamters())
            {
                paras.Add((SqlParameter)item);
            }

            return query.ToString();
        }

        /// <summary>
        /// In every path the query's parameters go into paras as new SqlParameter objects that keep
        /// name, value and SqlDbType. With no filter rules the original query is returned;
        /// otherwise a new query wraps it as subquery T and keeps its parameters.
        /// </summary>
        public static CPQuery MergeFilterQuery(this CPQuery query, List<SqlParameter> paras, IList<CondictionRule> rules)
        {
            if (rules == null)
            {
                foreach (var item in query.GetQueryParamters())
                {
                    // When an entry's Value is itself a SqlParameter, its inner Value and
                    // SqlDbType are copied rather than the wrapper.
                    if (item.Value.GetType() == typeof(SqlParameter))
                    {
                        paras.Add(new SqlParameter(item.ParameterName, ((SqlParameter)item.Value).Value) { SqlDbType=((SqlParameter)item.Value).SqlDbType});
                    }
                    else
                    {
                        paras.Add(new SqlParameter(item.ParameterName, item.Value) { SqlDbType = ((SqlParameter)item).SqlDbType });
                    }

                }
                
                return query;
            }
            rules = rules.Where(r => r.Group == -9999).OrderBy(r => r.Index).ToList();
            if (rules.Count == 0)
            {
                foreach (var item in query.GetQueryParamters())
                {
                    if (item.Value.GetType() == typeof(SqlParameter))
                    {
                        paras.Add(new SqlParameter(item.ParameterName, ((SqlParameter)item.Value).Value) { SqlDbType = ((SqlParameter)item.Value).SqlDbType });
                    }
                    else
                    {
                        paras.Add(new SqlParameter(item.ParameterName, item.Value) { SqlDbType = ((SqlParameter)item).SqlDbType });
                    }
                }

                return query;
            }


            var newQ = string.Format("SELECT * FROM ({0}) AS T WHERE ", query.ToString()).AsCPQuery(query.QueryParameters,true);


            newQ = newQ.MergeFilterQueryWhere(rules);
           
            foreach (var item in newQ.GetQueryParamters())
            {
                if (item.Value.GetType() == typeof(SqlParameter))
                {
                    paras.Add(new SqlParameter(item.ParameterName, ((SqlParameter)item.Value).Value) { SqlDbType = ((SqlParameter)item.Value).SqlDbType });
                }
                else
                {
                    paras.Add(new SqlParameter(item.ParameterName, item.Value) { SqlDbType = ((SqlParameter)item).SqlDbType });
                }
            }

            return newQ;
        }


        /// <summary>
        /// Same subquery wrapping as above, without collecting parameters into a list.
        /// </summary>
        public static CPQuery MergeFilterQuery(this CPQuery query, IList<CondictionRule> rules)
        {
            if (rules == null) return query;
            rules = rules.Where(r => r.Group == -9999).OrderBy(r => r.Index).ToList();
            if (rules.Count == 0) return query;

            var newQ = string.Format("SELECT * FROM ({0}) AS T WHERE ", query.ToString()).AsCPQuery(query.QueryParameters, true);

            return newQ.MergeFilterQueryWhere(rules);
        }


        /// <summary>
        /// Appends " and (...)" to the clause and passes each value as a parameter, not as a
        /// literal. The rules form one flat list joined by their connectors and are not grouped by
        /// Index. This also overwrites each rule's Value with its wildcard form.
        /// </summary>
        public static WhereClause MergeFilterQuery(this WhereClause query, IList<CondictionRule> rules)
        {
            if (query == null) return query;
            if (rules == null) return query;
            rules = rules.Where(r => r.Group == -9999).OrderBy(r => r.Index).ToList();
            if (rules.Count == 0) return query;

            var newQ = new StringBuilder();
            var bFirst = false;
            newQ.Append(" and (");

            foreach (var r in rules)
            {
                var op = r.GetCompareOperator();
                if (r.Operator.ToLower() == "bw")
                    r.Value = r.Value + "%";
                else if (r.Operator.ToLower() == "li")
                {
                    r.Value = "%" + r.Value + "%";
                }
                else if (r.Operator.ToLower() == "ni")
                {
                    op = "not like";
                    r.Value = "%" + r.Value + "%";
                }

                if (bFirst)
                {
                    newQ.AppendFormat(" {0} ", CheckConnector(r.Connector));
                }

                // The name comes from the current parameter count, read before each Add, so a
                // clause that already holds two parameters gets @p2, then @p3.
                var pName = string.Format("@p{0}", query.Parameters.Count.ToString());
                var p = new System.Data.SqlClient.SqlParameter(pName, r.Value);
                newQ.AppendFormat(CheckField(r.Field) + " " + op + " " + pName + " ");
                query.Parameters.Add(p);
                bFirst = true;
            }

            newQ.Append(")");
            query.Where(newQ.ToString());

            return query;
        }

        /// <summary>
        /// Appends conditions in Index order as quoted literals, with single quotes doubled, and
        /// writes the wildcard form back into each rule's Value.
        /// </summary>
        private static CPQuery MergeFilterQueryWhere(this CPQuery query, IList<CondictionRule> filterRules)
        {
            var i = 0;

            foreach (var r in filterRules)
            {
                if (i > 0)
                    query = query + CheckConnector(r.Connector) + " ";

                var op = r.GetCompareOperator();
                if (r.Operator.ToLower() == "bw")
                    r.Value = r.Value + "%";
                else if (r.Operator.ToLower() == "li")
                {
                    r.Value = "%" + r.Value + "%";
                }
                else if (r.Operator.ToLower() == "ni")
                {
                    op = "not like";
                    r.Value = "%" + r.Value + "%";
                }

                query = query + CheckField(r.Field) + " " + op + " " + string.Format("'{0}'", (r.Value ?? string.Empty).Replace("'", "''")) + " ";
                i++;
            }

            return query;
        }

        /// <summary>
        /// Allows only letters, digits and _ . [ ] @ # $, so T.Name or [Code] pass; a space, quote
        /// or parenthesis throws, and so does an empty or whitespace name.
        /// </summary>
        private static string CheckField(string field)
        {
            if (string.IsNullOrWhiteSpace(field) ||
                !field.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '[' || c == ']' || c == '@' || c == '#' || c == '$'))
            {
                throw new ArgumentException("无效的字段名");
            }
            return field;
        }

        /// <summary>
        /// Accepts and/or in any case after trimming and throws otherwise; the untrimmed original
        /// is returned, so " OR " is written as given.
        /// </summary>
        private static string CheckConnector(string connector)
        {
            var c = (connector ?? string.Empty).Trim();
            if (!c.Equals("and", StringComparison.OrdinalIgnoreCase) && !c.Equals("or", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("无效的连接符");
            }
            return connector;
        }
    }
}
