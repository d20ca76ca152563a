// Stand-in for SQL Server: one client session of the stand-in server (TdsServer.cs). It has its own SQLite
// connection on the database file, so its transaction and its # and ## temp tables belong to it alone.
// A batch runs statement by statement (TSqlBatch), each rewritten only where SQLite cannot parse it
// (TSqlRewriter); IF/ELSE and BEGIN..END are run here. Each statement gives back its rows or its row count.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>What one statement gave back: a result set, or the rows it changed (Count, -1 when it changes none).</summary>
    internal sealed class StatementResult
    {
        public string Verb;
        public ResultSet Rows;
        public int Count = -1;
    }

    internal sealed class ResultSet
    {
        public string[] Names;
        public string[] DeclaredTypes;
        public List<object[]> Rows = new List<object[]>();
    }

    internal sealed partial class Session : IDisposable
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly SqliteConnection _db;
        SqliteTransaction _transaction;
        bool _inTransaction;

        public Session(string file)
        {
            TSqlFunctions.Register();
            // SQL Server waits for locks; SQLite gives up at once unless told to wait (seconds)
            _db = new SqliteConnection("Data Source=" + file + ";Default Timeout=30;Journal Mode=WAL");
            _db.Open();
            using (var cmd = _db.CreateCommand())
            {
                cmd.CommandText = "PRAGMA busy_timeout = 30000";
                cmd.ExecuteNonQuery();
            }
        }

        public bool InTransaction => _inTransaction;

        /// <summary>
        /// A transaction as READ COMMITTED has it: its reads take no lasting lock, so the SQLite transaction
        /// (which locks the whole file) starts only at its first write (Command), and holds until commit or rollback.
        /// </summary>
        public void Begin()
        {
            if (_inTransaction) throw new SqlError(266, "Transaction count after EXECUTE indicates a mismatching number of BEGIN and COMMIT statements.");
            _inTransaction = true;
        }

        public void Commit()
        {
            if (!_inTransaction) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            End(t => t.Commit());
        }

        public void Rollback()
        {
            if (!_inTransaction) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            End(t => t.Rollback());
        }

        void End(Action<SqliteTransaction> end)
        {
            _inTransaction = false;
            if (_transaction == null) return;
            try { end(_transaction); }
            finally
            {
                _transaction.Dispose();
                _transaction = null;
            }
        }

        /// <summary>A pooled connection taken again: its transaction is rolled back (unless kept) and its temp tables go.</summary>
        public void Reset(bool keepTransaction)
        {
            if (!keepTransaction && _inTransaction) Rollback();
            var temps = new List<string>();
            using (var cmd = Command("SELECT name FROM sqlite_temp_master WHERE type = 'table'", null))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read()) temps.Add(reader.GetString(0));
            foreach (var name in temps)
                using (var cmd = Command("DROP TABLE temp.\"" + name.Replace("\"", "\"\"") + "\"", null)) cmd.ExecuteNonQuery();
        }

        /// <summary>Runs a T-SQL batch with its parameters; the results of its statements, in order.</summary>
        public List<StatementResult> Execute(string sql, IList<DbParameter> parameters)
        {
            var results = new List<StatementResult>();
            Interpret(TSqlBatch.Parse(sql ?? string.Empty), parameters, results);
            return results;
        }

        void Interpret(List<BatchNode> nodes, IList<DbParameter> parameters, List<StatementResult> results)
        {
            foreach (var node in nodes)
            {
                if (node is IfNode ifNode)
                {
                    var condition = "SELECT CASE WHEN " + TSqlRewriter.Rewrite(ifNode.Condition) + " THEN 1 ELSE 0 END";
                    bool holds;
                    using (var cmd = Command(condition, parameters)) holds = Convert.ToInt64(cmd.ExecuteScalar(), Inv) == 1;
                    if (holds) Interpret(ifNode.Then, parameters, results);
                    else if (ifNode.Else != null) Interpret(ifNode.Else, parameters, results);
                    continue;
                }
                var tokens = ((StatementNode)node).Tokens;
                var verb = tokens.FirstOrDefault(t => !t.Trivia)?.Text.ToUpperInvariant();
                if (verb == null) continue;
                if (TrySelectInto(tokens, parameters, results)) continue;
                using (var cmd = Command(TSqlRewriter.Rewrite(tokens), parameters))
                using (var reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0) results.Add(new StatementResult { Verb = "SELECT", Rows = Read(reader) });
                    } while (reader.NextResult());
                    if (verb == "INSERT" || verb == "UPDATE" || verb == "DELETE")
                        results.Add(new StatementResult { Verb = verb, Count = Math.Max(reader.RecordsAffected, 0) });
                }
            }
        }

        static ResultSet Read(SqliteDataReader reader)
        {
            var set = new ResultSet { Names = new string[reader.FieldCount], DeclaredTypes = new string[reader.FieldCount] };
            for (int i = 0; i < reader.FieldCount; i++)
            {
                set.Names[i] = reader.GetName(i);
                set.DeclaredTypes[i] = reader.GetDataTypeName(i);
            }
            while (reader.Read())
            {
                var values = new object[reader.FieldCount];
                for (int i = 0; i < values.Length; i++)
                {
                    // a value SQLite holds in another type than the column declares comes back as it is held
                    try { values[i] = reader.GetValue(i); }
                    catch (FormatException) { values[i] = reader.GetString(i); }
                    catch (InvalidCastException) { values[i] = reader.GetString(i); }
                }
                set.Rows.Add(values);
            }
            return set;
        }

        internal SqliteCommand Command(string sql, IList<DbParameter> parameters)
        {
            var verb = sql.TrimStart().Split(' ', '\n', '\r', '\t')[0].ToUpperInvariant();
            if (_inTransaction && _transaction == null && verb != "SELECT" && verb != "PRAGMA") _transaction = _db.BeginTransaction();
            var cmd = new SqliteCommand(sql, _db) { CommandTimeout = 3600, Transaction = _transaction };
            if (parameters != null)
                foreach (var p in parameters)
                {
                    if (p.Direction == ParameterDirection.ReturnValue) continue;
                    var name = p.ParameterName ?? string.Empty;
                    cmd.Parameters.Add(new SqliteParameter(name.StartsWith("@") ? name : "@" + name, ConvertValue(p)));
                }
            return cmd;
        }

        /// <summary>The value of p for SQLite, as the stand-in keeps it: dates as text, decimals as integer or real, bits as 0/1.</summary>
        internal static object ConvertValue(DbParameter p)
        {
            object v = p.Value;
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is DateTime d) return TSqlFunctions.FormatDate(d);
            if (v is decimal m) return m == decimal.Truncate(m) ? (object)(long)m : (double)m;
            if (v is bool b) return b ? 1L : 0L;
            return v;
        }

        public void Dispose()
        {
            _transaction?.Dispose();
            _db.Dispose();
        }
    }

    /// <summary>An error as SQL Server reports it: its number and message (sent back as an ERROR token).</summary>
    internal sealed class SqlError : Exception
    {
        public int Number { get; }
        public byte Class { get; }
        public SqlError(int number, string message, byte @class = 16) : base(message)
        {
            Number = number;
            Class = @class;
        }
    }
}
