// Stands in for the maker's framework (EVMETOR.Core.Data): the fluent SELECT builder over one mapped
// table, new FromClause().From<T>(x => x).MakeJoin().MakeSelect().Select...().MakeWhere(helper).Where...(),
// giving a WhereClause whose ToString() is the SQL and whose Parameters hold the values (@p0, @p1, ...).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using EVMETOR.Core.Data.Mapping;

namespace EVMETOR.Core.Data
{
    public enum WhereOperator
    {
        Equal
    }

    public class FromClause
    {
        /// <summary>FROM the table mapped for T.</summary>
        public FromClause<T> From<T>(Expression<Func<T, T>> table)
        {
            return new FromClause<T>(QueryMapping.Of(typeof(T)));
        }
    }

    public class FromClause<T>
    {
        private readonly EntityMapping _mapping;

        internal FromClause(EntityMapping mapping)
        {
            _mapping = mapping;
        }

        /// <summary>The join step of the chain; the project joins no other table.</summary>
        public FromClause<T> MakeJoin()
        {
            return this;
        }

        public SelectClause<T> MakeSelect()
        {
            return new SelectClause<T>(_mapping, new List<string>());
        }
    }

    /// <summary>The select list; the entity types named in it are all mapped on the table of the FROM clause.</summary>
    public class SelectClause<T>
    {
        private readonly EntityMapping _mapping;
        private readonly List<string> _columns;

        internal SelectClause(EntityMapping mapping, List<string> columns)
        {
            _mapping = mapping;
            _columns = columns;
        }

        /// <summary>Every mapped column of TE, each named after its property.</summary>
        public SelectClause<TE> Select<TE>(Expression<Func<TE, TE>> allColumns)
        {
            var mapping = QueryMapping.Of(typeof(TE));
            _columns.AddRange(mapping.PropertyMappingCollection.Select(p => string.Format("[{0}] AS [{1}]", p.ColumnName, p.Property.Name)));
            return new SelectClause<TE>(mapping, _columns);
        }

        /// <summary>The column of one property, named alias.</summary>
        public SelectClause<TE> Select<TE, TP>(string alias, Expression<Func<TE, TP>> column)
        {
            var mapping = QueryMapping.Of(typeof(TE));
            _columns.Add(string.Format("[{0}] AS [{1}]", QueryMapping.Column(mapping, column).ColumnName, alias));
            return new SelectClause<TE>(mapping, _columns);
        }

        /// <summary>The column of one property of T, named alias.</summary>
        public SelectClause<T> Select<TP>(Expression<Func<T, TP>> column, string alias)
        {
            _columns.Add(string.Format("[{0}] AS [{1}]", QueryMapping.Column(_mapping, column).ColumnName, alias));
            return this;
        }

        /// <summary>Ends the select list.</summary>
        public WhereClause<T> MakeWhere(IDatabaseHelper helper)
        {
            return new WhereClause<T>(string.Format("SELECT {0} FROM [{1}]", string.Join(", ", _columns), _mapping.TableName));
        }
    }

    public class WhereClause
    {
        private readonly string _selectSql;
        private readonly StringBuilder _conditions = new StringBuilder();

        internal WhereClause(string selectSql)
        {
            _selectSql = selectSql;
            Parameters = new List<DbParameter>();
        }

        public List<DbParameter> Parameters { get; }

        /// <summary>
        /// Appends a condition in SQL. It is joined with AND unless it starts with its own
        /// connector ("and ..."/"or ..."); a leading connector is dropped on the first condition.
        /// </summary>
        public WhereClause Where(string condition)
        {
            var text = condition.Trim();
            var connector = new[] { "and", "or" }.FirstOrDefault(c => text.Length > c.Length
                && text.StartsWith(c, StringComparison.OrdinalIgnoreCase) && (char.IsWhiteSpace(text[c.Length]) || text[c.Length] == '('));
            if (_conditions.Length == 0)
                _conditions.Append(connector == null ? text : text.Substring(connector.Length).TrimStart());
            else
                _conditions.Append(connector == null ? " AND " : " ").Append(text);
            return this;
        }

        public override string ToString()
        {
            return _conditions.Length == 0 ? _selectSql : _selectSql + " WHERE " + _conditions;
        }
    }

    public class WhereClause<T> : WhereClause
    {
        internal WhereClause(string selectSql)
            : base(selectSql)
        {
        }

        /// <summary>column = the value of the same property of sample.</summary>
        public WhereClause<T> Where<TP>(Expression<Func<T, TP>> column, T sample)
        {
            return Where(WhereOperator.Equal, sample, column);
        }

        /// <summary>"column = @pN" with the value of the same property of sample as parameter @pN (N = the parameter count).</summary>
        public WhereClause<T> Where<TE, TP>(WhereOperator op, TE sample, Expression<Func<TE, TP>> column)
        {
            var property = QueryMapping.Column(QueryMapping.Of(typeof(TE)), column);
            var name = string.Format("@p{0}", Parameters.Count);
            Parameters.Add(MsSqlHelper.CreateParameter(name, property.Property.GetValue(sample, null), property.Property.PropertyType));
            Where(string.Format("[{0}] = {1}", property.ColumnName, name));
            return this;
        }
    }

    internal static class QueryMapping
    {
        internal static EntityMapping Of(Type type)
        {
            var mapping = EntityMappingCollection.Find(type);
            if (mapping == null)
                throw new InvalidOperationException(string.Format("No entity mapping is registered for {0}.", type.FullName));
            return mapping;
        }

        /// <summary>The mapped property that column (x => x.Property) names.</summary>
        internal static PropertyMapping Column(EntityMapping mapping, LambdaExpression column)
        {
            var name = ((MemberExpression)column.Body).Member.Name;
            return mapping.PropertyMappingCollection.First(p => p.Property.Name == name);
        }
    }
}
