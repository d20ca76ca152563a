// Stands in for the maker's framework (EVMETOR.Core.Data.Flying.Drivers.SqlServer): the SQL Server
// implementation of IDbContext, on MsSqlHelper and the entity mappings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using EVMETOR.Core.Data.Mapping;

namespace EVMETOR.Core.Data.Flying.Drivers.SqlServer
{
    public class MsSqlContext : IDbContext
    {
        private readonly MsSqlHelper _helper;

        public MsSqlContext(string connectionString)
        {
            _helper = new MsSqlHelper(connectionString);
        }

        public T QueryByKey<T>(object key, bool option = false)
        {
            var mapping = QueryMapping.Of(typeof(T));
            var pk = SingleKey(mapping);
            var sql = string.Format("{0} WHERE {1} = {2}", mapping.SelectSql, pk.QuotedColumn, pk.ParameterName);
            return _helper.ExecuteQueryAsList<T>(sql, CommandType.Text, KeyParameter(pk, key)).FirstOrDefault();
        }

        public void DeleteByKey<T>(object key)
        {
            var mapping = QueryMapping.Of(typeof(T));
            var pk = SingleKey(mapping);
            var sql = string.Format("DELETE FROM [{0}] WHERE {1} = {2}", mapping.TableName, pk.QuotedColumn, pk.ParameterName);
            _helper.ExecuteNonQuery(sql, CommandType.Text, KeyParameter(pk, key));
        }

        public IQueryable<T> Query<T>()
        {
            return new EntityQuery<T>(new EntityQueryProvider(_helper));
        }

        private static PropertyMapping SingleKey(EntityMapping mapping)
        {
            var keys = mapping.PropertyMappingCollection.Where(p => p.IsPrimaryKey).ToList();
            if (keys.Count != 1)
                throw new NotSupportedException(string.Format("{0} needs a single-column primary key here; it has {1}.", mapping.EntityType.FullName, keys.Count));
            return keys[0];
        }

        private static DbParameter KeyParameter(PropertyMapping pk, object key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            var value = DataReaderConverter.ConvertValue(key, pk.Property.PropertyType, pk.ColumnName);
            return MsSqlHelper.CreateParameter(pk.ParameterName, value, pk.Property.PropertyType);
        }
    }

    internal sealed class EntityQuery<T> : IOrderedQueryable<T>
    {
        internal EntityQuery(EntityQueryProvider provider)
        {
            Provider = provider;
            Expression = Expression.Constant(this);
        }

        internal EntityQuery(EntityQueryProvider provider, Expression expression)
        {
            Provider = provider;
            Expression = expression;
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression { get; }
        public IQueryProvider Provider { get; }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)Provider.Execute(Expression)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Runs a query on an EntityQuery: the Where calls directly on the entity set whose predicates
    /// compare mapped properties with values (==, !=, &lt;, &lt;=, &gt;, &gt;=, &amp;&amp;, ||, !) become the
    /// SQL WHERE; the loaded rows then go through the rest of the query in memory.
    /// </summary>
    internal sealed class EntityQueryProvider : IQueryProvider
    {
        private readonly MsSqlHelper _helper;

        internal EntityQueryProvider(MsSqlHelper helper)
        {
            _helper = helper;
        }

        public IQueryable CreateQuery(Expression expression)
        {
            var elementType = ElementTypeOf(expression.Type);
            return (IQueryable)Activator.CreateInstance(typeof(EntityQuery<>).MakeGenericType(elementType),
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { this, expression }, null);
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new EntityQuery<TElement>(this, expression);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            return (TResult)Execute(expression);
        }

        public object Execute(Expression expression)
        {
            // The calls from the entity set outwards.
            var chain = new List<MethodCallExpression>();
            var node = expression;
            while (node is MethodCallExpression)
            {
                var call = (MethodCallExpression)node;
                chain.Insert(0, call);
                node = call.Arguments[0];
            }
            var root = node as ConstantExpression;
            if (root == null || !(root.Value is IQueryable) || ((IQueryable)root.Value).Provider != this)
                throw new NotSupportedException("The query does not start from an entity set of this context.");

            var entityType = ((IQueryable)root.Value).ElementType;
            var mapping = QueryMapping.Of(entityType);
            var parameters = new List<DbParameter>();
            var conditions = new List<string>();
            int translated = 0;
            foreach (var call in chain)
            {
                var predicate = WherePredicate(call);
                var sql = predicate == null ? null : new PredicateTranslator(mapping, predicate.Parameters[0], parameters).Translate(predicate.Body);
                if (sql == null) break;
                conditions.Add(sql);
                translated++;
            }

            var sqlText = conditions.Count == 0 ? mapping.SelectSql : mapping.SelectSql + " WHERE " + string.Join(" AND ", conditions);
            var rows = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(entityType));
            foreach (var row in _helper.QueryObjects(entityType, sqlText, parameters.ToArray())) rows.Add(row);
            var data = Queryable.AsQueryable(rows);

            Expression replaced = translated == 0 ? (Expression)root : chain[translated - 1];
            var rewritten = new NodeReplacer(replaced, Expression.Constant(data, typeof(IQueryable<>).MakeGenericType(entityType))).Visit(expression);
            // A sequence stays a query over the loaded rows; a single result (First, Count...) is computed.
            return typeof(IQueryable).IsAssignableFrom(expression.Type)
                ? data.Provider.CreateQuery(rewritten)
                : data.Provider.Execute(rewritten);
        }

        private static LambdaExpression WherePredicate(MethodCallExpression call)
        {
            if (call.Method.DeclaringType != typeof(Queryable) || call.Method.Name != "Where" || call.Arguments.Count != 2) return null;
            var argument = call.Arguments[1];
            while (argument.NodeType == ExpressionType.Quote) argument = ((UnaryExpression)argument).Operand;
            var lambda = argument as LambdaExpression;
            return lambda != null && lambda.Parameters.Count == 1 ? lambda : null;
        }

        private static Type ElementTypeOf(Type sequenceType)
        {
            var enumerable = sequenceType.IsGenericType && sequenceType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? sequenceType
                : sequenceType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable == null ? sequenceType : enumerable.GetGenericArguments()[0];
        }

        private sealed class NodeReplacer : ExpressionVisitor
        {
            private readonly Expression _from;
            private readonly Expression _to;

            internal NodeReplacer(Expression from, Expression to)
            {
                _from = from;
                _to = to;
            }

            public override Expression Visit(Expression node)
            {
                return node == _from ? _to : base.Visit(node);
            }
        }

        /// <summary>Turns a predicate into SQL, or gives null when a part of it has no SQL form here.</summary>
        private sealed class PredicateTranslator
        {
            private readonly EntityMapping _mapping;
            private readonly ParameterExpression _row;
            private readonly List<DbParameter> _parameters;

            internal PredicateTranslator(EntityMapping mapping, ParameterExpression row, List<DbParameter> parameters)
            {
                _mapping = mapping;
                _row = row;
                _parameters = parameters;
            }

            internal string Translate(Expression node)
            {
                int mark = _parameters.Count;
                var sql = Visit(node);
                if (sql == null) _parameters.RemoveRange(mark, _parameters.Count - mark);
                return sql;
            }

            private string Visit(Expression node)
            {
                switch (node.NodeType)
                {
                    case ExpressionType.AndAlso:
                    case ExpressionType.OrElse:
                    {
                        var binary = (BinaryExpression)node;
                        var left = Visit(binary.Left);
                        var right = left == null ? null : Visit(binary.Right);
                        if (right == null) return null;
                        return string.Format("({0} {1} {2})", left, node.NodeType == ExpressionType.AndAlso ? "AND" : "OR", right);
                    }
                    case ExpressionType.Not:
                    {
                        var operand = Visit(((UnaryExpression)node).Operand);
                        return operand == null ? null : "NOT (" + operand + ")";
                    }
                    case ExpressionType.Equal:
                    case ExpressionType.NotEqual:
                    case ExpressionType.LessThan:
                    case ExpressionType.LessThanOrEqual:
                    case ExpressionType.GreaterThan:
                    case ExpressionType.GreaterThanOrEqual:
                        return Comparison((BinaryExpression)node);
                    default:
                        return null;
                }
            }

            private string Comparison(BinaryExpression node)
            {
                var type = node.NodeType;
                var column = Column(node.Left);
                var other = node.Right;
                if (column == null)
                {
                    column = Column(node.Right);
                    other = node.Left;
                    type = Mirror(type);
                }
                if (column == null || UsesRow(other)) return null;

                var value = Expression.Lambda<Func<object>>(Expression.Convert(other, typeof(object))).Compile()();
                if (value == null)
                {
                    if (type == ExpressionType.Equal) return column.QuotedColumn + " IS NULL";
                    if (type == ExpressionType.NotEqual) return column.QuotedColumn + " IS NOT NULL";
                    return null;
                }

                var name = "@q" + _parameters.Count;
                _parameters.Add(MsSqlHelper.CreateParameter(name, value, column.Property.PropertyType));
                return string.Format("{0} {1} {2}", column.QuotedColumn, SqlOperator(type), name);
            }

            private PropertyMapping Column(Expression node)
            {
                while (node.NodeType == ExpressionType.Convert || node.NodeType == ExpressionType.ConvertChecked)
                    node = ((UnaryExpression)node).Operand;
                var member = node as MemberExpression;
                if (member == null || member.Expression != _row) return null;
                return _mapping.PropertyMappingCollection.FirstOrDefault(p => p.Property.Name == member.Member.Name);
            }

            private bool UsesRow(Expression node)
            {
                var finder = new ParameterFinder(_row);
                finder.Visit(node);
                return finder.Found;
            }

            private static ExpressionType Mirror(ExpressionType type)
            {
                switch (type)
                {
                    case ExpressionType.LessThan: return ExpressionType.GreaterThan;
                    case ExpressionType.LessThanOrEqual: return ExpressionType.GreaterThanOrEqual;
                    case ExpressionType.GreaterThan: return ExpressionType.LessThan;
                    case ExpressionType.GreaterThanOrEqual: return ExpressionType.LessThanOrEqual;
                    default: return type;
                }
            }

            private static string SqlOperator(ExpressionType type)
            {
                switch (type)
                {
                    case ExpressionType.Equal: return "=";
                    case ExpressionType.NotEqual: return "<>";
                    case ExpressionType.LessThan: return "<";
                    case ExpressionType.LessThanOrEqual: return "<=";
                    case ExpressionType.GreaterThan: return ">";
                    default: return ">=";
                }
            }
        }

        private sealed class ParameterFinder : ExpressionVisitor
        {
            private readonly ParameterExpression _parameter;

            internal ParameterFinder(ParameterExpression parameter)
            {
                _parameter = parameter;
            }

            internal bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                if (node == _parameter) Found = true;
                return node;
            }
        }
    }
}
