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

        public JoinClause<T> MakeJoin()
        {
            return new JoinClause<T>(_mapping);
        }
    }

    /// <summary>The join step of the chain; the project joins no other table.</summary>
    public class JoinClause<T>
    {
        private readonly EntityMapping _mapping;

        internal JoinClause(EntityMapping mapping)
        {
            _mapping = mapping;
        }

        public SelectClause<T> MakeSelect()
        {
            return new SelectClause<T>(_mapping, new List<string>());
        }
    }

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
            var mapping = QueryMapping.SameTable(_mapping, typeof(TE));
            _columns.AddRange(mapping.PropertyMappingCollection.Select(p => string.Format("[{0}] AS [{1}]", p.ColumnName, p.Property.Name)));
            return new SelectClause<TE>(mapping, _columns);
        }

        /// <summary>The column of one property, named alias.</summary>
        public SelectClause<TE> Select<TE, TP>(string alias, Expression<Func<TE, TP>> column)
        {
            var mapping = QueryMapping.SameTable(_mapping, typeof(TE));
            _columns.Add(string.Format("[{0}] AS [{1}]", QueryMapping.Column(mapping, column).ColumnName, alias));
            return new SelectClause<TE>(mapping, _columns);
        }

        /// <summary>The column of one property of T, named alias.</summary>
        public SelectClause<T> Select<TP>(Expression<Func<T, TP>> column, string alias)
        {
            _columns.Add(string.Format("[{0}] AS [{1}]", QueryMapping.Column(_mapping, column).ColumnName, alias));
            return this;
        }

        /// <summary>Ends the select list (all mapped columns when nothing was selected); the parameters are made for helper's database.</summary>
        public WhereClause<T> MakeWhere(IDatabaseHelper helper)
        {
            if (helper == null) throw new ArgumentNullException(nameof(helper));
            var columns = _columns.Count > 0
                ? _columns
                : _mapping.PropertyMappingCollection.Select(p => string.Format("[{0}] AS [{1}]", p.ColumnName, p.Property.Name)).ToList();
            return new WhereClause<T>(_mapping, string.Format("SELECT {0} FROM [{1}]", string.Join(", ", columns), _mapping.TableName));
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
            var text = (condition ?? string.Empty).Trim();
            if (text.Length == 0) return this;

            var connector = LeadingConnector(text);
            if (_conditions.Length == 0)
            {
                _conditions.Append(connector == null ? text : text.Substring(connector.Length).TrimStart());
            }
            else
            {
                _conditions.Append(connector == null ? " AND " : " ").Append(text);
            }
            return this;
        }

        private static string LeadingConnector(string text)
        {
            foreach (var connector in new[] { "and", "or" })
            {
                if (text.Length > connector.Length
                    && text.StartsWith(connector, StringComparison.OrdinalIgnoreCase)
                    && (char.IsWhiteSpace(text[connector.Length]) || text[connector.Length] == '('))
                    return text.Substring(0, connector.Length);
            }
            return null;
        }

        /// <summary>Adds "column op @pN" with the value as parameter @pN (N = the parameter count); a null value compares with IS NULL.</summary>
        internal void AddComparison(PropertyMapping column, WhereOperator op, object value)
        {
            if (op != WhereOperator.Equal) throw new NotSupportedException("Operator " + op + " is not supported.");
            if (value == null)
            {
                Where(string.Format("[{0}] IS NULL", column.ColumnName));
                return;
            }
            var name = string.Format("@p{0}", Parameters.Count);
            Parameters.Add(MsSqlHelper.CreateParameter(name, value, column.Property.PropertyType));
            Where(string.Format("[{0}] = {1}", column.ColumnName, name));
        }

        public override string ToString()
        {
            return _conditions.Length == 0 ? _selectSql : _selectSql + " WHERE " + _conditions;
        }
    }

    public class WhereClause<T> : WhereClause
    {
        private readonly EntityMapping _mapping;

        internal WhereClause(EntityMapping mapping, string selectSql)
            : base(selectSql)
        {
            _mapping = mapping;
        }

        /// <summary>column = the value of the same property of sample.</summary>
        public WhereClause<T> Where<TP>(Expression<Func<T, TP>> column, T sample)
        {
            return Where(WhereOperator.Equal, sample, column);
        }

        /// <summary>column (op) the value of the same property of sample.</summary>
        public WhereClause<T> Where<TE, TP>(WhereOperator op, TE sample, Expression<Func<TE, TP>> column)
        {
            if (sample == null) throw new ArgumentNullException(nameof(sample));
            var mapping = QueryMapping.SameTable(_mapping, typeof(TE));
            var property = QueryMapping.Column(mapping, column);
            AddComparison(property, op, property.Property.GetValue(sample, null));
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

        /// <summary>The mapping of type, which must be on the table of the FROM clause (no join is made).</summary>
        internal static EntityMapping SameTable(EntityMapping from, Type type)
        {
            var mapping = Of(type);
            if (!string.Equals(mapping.TableName, from.TableName, StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException(string.Format("{0} is not on table {1} of the FROM clause.", type.FullName, from.TableName));
            return mapping;
        }

        internal static PropertyMapping Column(EntityMapping mapping, LambdaExpression column)
        {
            var body = column.Body;
            while (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked)
                body = ((UnaryExpression)body).Operand;
            var member = body as MemberExpression;
            var property = member == null ? null
                : mapping.PropertyMappingCollection.FirstOrDefault(p => p.Property.Name == member.Member.Name);
            if (property == null)
                throw new ArgumentException(string.Format("{0} does not name a mapped property of {1}.", column, mapping.EntityType.FullName));
            return property;
        }
    }
}
