// Stand-in for System.Data.SqlClient.SqlConnection/SqlTransaction on a SQLite file (see StandIn.cs).
// Commands created here accept the SqlParameter objects the project builds and run its T-SQL.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class StandInConnection : DbConnection
    {
        readonly SqliteConnection _inner;
        readonly string _file;

        internal StandInConnection(string file)
        {
            TSqlFunctions.Register();
            _file = file;
            // SQL Server waits for locks; SQLite gives up at once unless told to wait (seconds)
            _inner = new SqliteConnection("Data Source=" + file + ";Default Timeout=30");
        }

        internal SqliteConnection Inner => _inner;
        internal StandInTransaction CurrentTransaction { get; set; }

        public override string ConnectionString
        {
            get => "Data Source=" + _file;
            set => throw new NotSupportedException("The stand-in connection is made by StandIn.CreateConnection.");
        }
        public override string Database => System.IO.Path.GetFileNameWithoutExtension(_file);
        public override string DataSource => _file;
        public override string ServerVersion => "SQLite " + _inner.ServerVersion;
        public override ConnectionState State => _inner.State;
        public override int ConnectionTimeout => 30;

        public override void ChangeDatabase(string databaseName) =>
            throw new NotSupportedException("The SQL Server stand-in holds one database per file.");

        public override void Open()
        {
            if (!System.IO.File.Exists(_file))
                throw new InvalidOperationException("The SQL Server stand-in database file does not exist: " + _file + " (create it with stubs/SqlServer/make-db.sh).");
            _inner.Open();
            using (var cmd = _inner.CreateCommand())
            {
                cmd.CommandText = "PRAGMA busy_timeout = 30000";
                cmd.ExecuteNonQuery();
            }
        }

        public override void Close()
        {
            CurrentTransaction = null;
            _inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (CurrentTransaction != null)
                throw new InvalidOperationException("SqlConnection does not support parallel transactions.");
            // SQLite takes Serializable and ReadCommitted; SQL Server's default is ReadCommitted
            var level = isolationLevel == IsolationLevel.Serializable ? IsolationLevel.Serializable : IsolationLevel.ReadCommitted;
            CurrentTransaction = new StandInTransaction(this, _inner.BeginTransaction(level), isolationLevel);
            return CurrentTransaction;
        }

        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    internal sealed class StandInTransaction : DbTransaction
    {
        readonly StandInConnection _connection;
        readonly IsolationLevel _level;
        internal SqliteTransaction Inner { get; private set; }

        internal StandInTransaction(StandInConnection connection, SqliteTransaction inner, IsolationLevel level)
        {
            _connection = connection;
            Inner = inner;
            _level = level;
        }

        protected override DbConnection DbConnection => Inner == null ? null : _connection;
        public override IsolationLevel IsolationLevel => _level;

        public override void Commit()
        {
            if (Inner == null) throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
            Inner.Commit();
            Done();
        }

        public override void Rollback()
        {
            if (Inner == null) throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
            Inner.Rollback();
            Done();
        }

        void Done()
        {
            Inner.Dispose();
            Inner = null;
            if (_connection.CurrentTransaction == this) _connection.CurrentTransaction = null;
        }

        protected override void Dispose(bool disposing)
        {
            // like SqlTransaction: disposing an open transaction rolls it back
            if (disposing && Inner != null && _connection.State == ConnectionState.Open) Rollback();
            base.Dispose(disposing);
        }
    }
}
