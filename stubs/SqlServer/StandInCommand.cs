// Stand-in for System.Data.SqlClient.SqlCommand/SqlParameterCollection on SQLite.
// Takes the project's T-SQL and SqlParameter objects (any DbParameter), rewrites the statements that
// SQLite cannot parse (TSqlRewriter), runs IF/ELSE and BEGIN..END itself (TSqlBatch) and binds the
// parameters as SQL Server would convert them (dates as 'yyyy-MM-dd HH:mm:ss.fff', strings cut to Size).
// Stored procedures belong to the customer's database and are not run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class StandInCommand : DbCommand
    {
        readonly StandInParameterCollection _parameters = new StandInParameterCollection();
        StandInConnection _connection;
        StandInTransaction _transaction;

        public override string CommandText { get; set; } = string.Empty;
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get => _connection;
            set
            {
                if (value != null && !(value is StandInConnection))
                    throw new InvalidCastException("The stand-in command runs on a StandInConnection only.");
                _connection = (StandInConnection)value;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get => _transaction;
            set
            {
                if (value != null && !(value is StandInTransaction))
                    throw new InvalidCastException("The stand-in command takes a StandInTransaction only.");
                _transaction = (StandInTransaction)value;
            }
        }

        protected override DbParameterCollection DbParameterCollection => _parameters;
        protected override DbParameter CreateDbParameter() => new System.Data.SqlClient.SqlParameter();
        public override void Cancel() { }
        public override void Prepare() { }

        public override int ExecuteNonQuery()
        {
            var run = Run();
            if (run.Interpreted) return run.Affected;
            using (run.Command) return run.Command.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                object value = null;
                if (reader.Read()) value = reader.GetValue(0);
                // SQL Server runs the whole batch: the statements after the first result run too
                while (reader.NextResult()) { }
                return value;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var run = Run();
            if (run.Interpreted)
            {
                if ((behavior & CommandBehavior.CloseConnection) != 0) _connection.Close();
                return new StandInDataReader(new DataTableReader(run.Results.ToArray()), null, run.Affected);
            }
            var inner = run.Command.ExecuteReader(behavior & CommandBehavior.CloseConnection);
            return new StandInDataReader(inner, run.Command, -1);
        }

        sealed class RunResult
        {
            public bool Interpreted;
            public SqliteCommand Command;
            public List<DataTable> Results = new List<DataTable>();
            public int Affected;
        }

        RunResult Run()
        {
            if (_connection == null) throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
            if (_connection.State != ConnectionState.Open) throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is " + _connection.State + ".");
            if (CommandType == CommandType.StoredProcedure)
                throw new NotSupportedException("The SQL Server stand-in does not run stored procedures (they belong to the customer's database): " + CommandText
                    + string.Concat(_parameters.Cast<DbParameter>().Select(p => " " + p.ParameterName + "=" + (p.Value == null || p.Value is DBNull
                        ? "NULL" : "'" + Convert.ToString(p.Value, CultureInfo.InvariantCulture).Replace("'", "''") + "'"))));
            if (CommandType != CommandType.Text)
                throw new NotSupportedException("The SQL Server stand-in runs CommandType.Text only.");
            if (_connection.CurrentTransaction != null && _transaction == null)
                throw new InvalidOperationException("ExecuteReader requires the command to have a transaction when the connection assigned to the command is in a pending local transaction.  The Transaction property of the command has not been initialized.");
            if (_transaction != null && (_transaction.Inner == null || _transaction.Connection != _connection))
                throw new InvalidOperationException("The transaction is either not associated with the current connection or has been completed.");

            var nodes = TSqlBatch.Parse(CommandText ?? string.Empty);
            var result = new RunResult();
            if (!TSqlBatch.HasControlFlow(nodes))
            {
                var sql = string.Join(";\n", nodes.Cast<StatementNode>().Select(s => TSqlRewriter.Rewrite(s.Tokens)));
                result.Command = Sqlite(sql);
                return result;
            }
            result.Interpreted = true;
            Interpret(nodes, result);
            if (result.Results.Count == 0) result.Results.Add(new DataTable());
            return result;
        }

        void Interpret(List<BatchNode> nodes, RunResult result)
        {
            foreach (var node in nodes)
            {
                if (node is IfNode ifNode)
                {
                    var condition = "SELECT CASE WHEN " + TSqlRewriter.Rewrite(ifNode.Condition) + " THEN 1 ELSE 0 END";
                    bool holds;
                    using (var cmd = Sqlite(condition)) holds = Convert.ToInt64(cmd.ExecuteScalar(), CultureInfo.InvariantCulture) == 1;
                    if (holds) Interpret(ifNode.Then, result);
                    else if (ifNode.Else != null) Interpret(ifNode.Else, result);
                    continue;
                }
                using (var cmd = Sqlite(TSqlRewriter.Rewrite(((StatementNode)node).Tokens)))
                using (var reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0) result.Results.Add(Materialize(reader));
                    } while (reader.NextResult());
                    if (reader.RecordsAffected > 0) result.Affected += reader.RecordsAffected;
                }
            }
        }

        static DataTable Materialize(SqliteDataReader reader)
        {
            var table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                var name = reader.GetName(i);
                var unique = name;
                for (int k = 1; table.Columns.Contains(unique); k++) unique = name + k;
                table.Columns.Add(unique, typeof(object));
            }
            while (reader.Read())
            {
                var values = new object[reader.FieldCount];
                reader.GetValues(values);
                table.Rows.Add(values);
            }
            return table;
        }

        SqliteCommand Sqlite(string sql)
        {
            var cmd = new SqliteCommand(sql, _connection.Inner)
            {
                CommandTimeout = CommandTimeout <= 0 ? 3600 : CommandTimeout
            };
            if (_transaction != null) cmd.Transaction = _transaction.Inner;
            foreach (DbParameter p in _parameters)
            {
                var converted = StandInParameterCollection.ToSqlite(p);
                if (converted != null) cmd.Parameters.Add(converted);
            }
            return cmd;
        }
    }

    /// <summary>Holds any DbParameter (the project adds System.Data.SqlClient.SqlParameter) and converts it for SQLite when the command runs.</summary>
    internal sealed class StandInParameterCollection : DbParameterCollection
    {
        readonly List<DbParameter> _items = new List<DbParameter>();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public override int Count => _items.Count;
        public override object SyncRoot => ((ICollection)_items).SyncRoot;
        public override bool IsFixedSize => false;
        public override bool IsReadOnly => false;
        public override bool IsSynchronized => false;

        static DbParameter Check(object value)
        {
            if (value is DbParameter p) return p;
            throw new InvalidCastException("The parameter collection only accepts DbParameter objects, not " + (value?.GetType().Name ?? "null") + ".");
        }

        public override int Add(object value) { _items.Add(Check(value)); return _items.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() => _items.Clear();
        public override bool Contains(object value) => _items.Contains(value as DbParameter);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => _items.GetEnumerator();
        public override int IndexOf(object value) => _items.IndexOf(value as DbParameter);
        public override int IndexOf(string parameterName) =>
            _items.FindIndex(p => string.Equals(Bare(p.ParameterName), Bare(parameterName), StringComparison.OrdinalIgnoreCase));
        public override void Insert(int index, object value) => _items.Insert(index, Check(value));
        public override void Remove(object value) => _items.Remove(value as DbParameter);
        public override void RemoveAt(int index) => _items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => _items.RemoveAt(Index(parameterName));
        protected override DbParameter GetParameter(int index) => _items[index];
        protected override DbParameter GetParameter(string parameterName) => _items[Index(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => _items[index] = Check(value);
        protected override void SetParameter(string parameterName, DbParameter value) => _items[Index(parameterName)] = Check(value);

        int Index(string name)
        {
            int i = IndexOf(name);
            if (i < 0) throw new IndexOutOfRangeException("An SqlParameter with ParameterName '" + name + "' is not contained by this SqlParameterCollection.");
            return i;
        }

        static string Bare(string name) => (name ?? string.Empty).TrimStart('@');

        /// <summary>The SQLite parameter for p, its value converted as SQL Server converts it to p's type; null for a return value.</summary>
        internal static SqliteParameter ToSqlite(DbParameter p)
        {
            if (p.Direction == ParameterDirection.ReturnValue) return null;
            if (p.Direction != ParameterDirection.Input)
                throw new NotSupportedException("The SQL Server stand-in does not return output parameters (" + p.ParameterName + ").");
            var name = p.ParameterName ?? string.Empty;
            if (!name.StartsWith("@")) name = "@" + name;
            return new SqliteParameter(name, ConvertValue(p));
        }

        internal static object ConvertValue(DbParameter p)
        {
            object v = p.Value;
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is Enum) v = Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()), Inv);
            switch (p.DbType)
            {
                case DbType.DateTime:
                case DbType.DateTime2:
                case DbType.Date:
                    {
                        DateTime d;
                        if (v is DateTime dt) d = dt;
                        else if (v is string s && string.IsNullOrWhiteSpace(s)) d = new DateTime(1900, 1, 1);   // SQL Server reads '' as 1900-01-01
                        else if (!TSqlFunctions.TryDate(v, out d))
                            throw new FormatException("Failed to convert parameter value from a " + v.GetType().Name + " to a DateTime (" + p.ParameterName + ").");
                        return p.DbType == DbType.Date ? d.ToString("yyyy-MM-dd", Inv) : TSqlFunctions.FormatDate(d);
                    }
                case DbType.Byte:
                case DbType.Int16:
                case DbType.Int32:
                case DbType.Int64:
                    if (v is bool b1) return b1 ? 1L : 0L;
                    return Convert.ToInt64(v is string s1 ? s1.Trim() : v, Inv);
                case DbType.Decimal:
                case DbType.Currency:
                case DbType.Double:
                case DbType.Single:
                    {
                        if (v is bool b2) return b2 ? 1L : 0L;
                        if (v is double || v is float) return Convert.ToDouble(v, Inv);
                        var dec = Convert.ToDecimal(v is string s2 ? s2.Trim() : v, Inv);
                        if (dec == decimal.Truncate(dec) && dec >= long.MinValue && dec <= long.MaxValue) return (long)dec;
                        return (double)dec;
                    }
                case DbType.Boolean:
                    return Convert.ToBoolean(v, Inv) ? 1L : 0L;
                case DbType.AnsiString:
                case DbType.AnsiStringFixedLength:
                case DbType.String:
                case DbType.StringFixedLength:
                    {
                        string s3 = v is DateTime dt3 ? TSqlFunctions.FormatDate(dt3) : v is byte[]? Convert.ToBase64String((byte[])v) : Convert.ToString(v, Inv);
                        // SqlClient cuts a string to the parameter's Size
                        if (p.Size > 0 && s3.Length > p.Size) s3 = s3.Substring(0, p.Size);
                        return s3;
                    }
                default:
                    if (v is DateTime dt4) return TSqlFunctions.FormatDate(dt4);
                    if (v is decimal m) return m == decimal.Truncate(m) ? (object)(long)m : (double)m;
                    return v;
            }
        }
    }
}
