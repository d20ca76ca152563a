// Stands in for the maker's framework (EVMETOR.Core.Data): the ADO.NET helper for SQL Server.
// Every connection is a SqlConnection on the connection string (on this machine the SQL Server stand-in,
// stubs/SqlServer, serves it). The callers' parameters (SqlParameter) are copied into the command, and
// output values are copied back.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using EVMETOR.Core.Data.Mapping;

namespace EVMETOR.Core.Data
{
    public class MsSqlHelper : IDatabaseHelper
    {
        public MsSqlHelper(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString)) throw new ArgumentException("A connection string is required.", nameof(connectionString));
            ConnectionString = connectionString;
            CommandTimeout = 30;
        }

        public string ConnectionString { get; }

        /// <summary>Seconds a command may run (ADO.NET default 30).</summary>
        public int CommandTimeout { get; set; }

        private DbConnection OpenConnection()
        {
            var connection = new SqlConnection(ConnectionString);
            try
            {
                connection.Open();
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public DbTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            var connection = OpenConnection();
            try
            {
                return connection.BeginTransaction(isolationLevel);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public int ExecuteNonQuery(string cmdText, CommandType cmdType, params DbParameter[] paras)
        {
            return Execute(cmdText, cmdType, paras, cmd => cmd.ExecuteNonQuery());
        }

        public bool ExecuteNonQuery(IDictionary<string, DbParameter[]> commands, int commandTimeout)
        {
            if (commands == null) throw new ArgumentNullException(nameof(commands));
            return ExecuteInTransaction(commands.Select(c => new SqlCommandModel(c.Key, c.Value)), commandTimeout);
        }

        public bool ExecuteNonQuery(IList<SqlCommandModel> commands)
        {
            if (commands == null) throw new ArgumentNullException(nameof(commands));
            return ExecuteInTransaction(commands, CommandTimeout);
        }

        public DataTable ExecuteQueryAsDataTable(string cmdText, CommandType cmdType, params DbParameter[] paras)
        {
            return Execute(cmdText, cmdType, paras, cmd =>
            {
                using (var reader = cmd.ExecuteReader())
                {
                    return ReadTable(reader, "Table");
                }
            });
        }

        public DataSet ExecuteQueryAsDataSet(string cmdText, CommandType cmdType, params DbParameter[] paras)
        {
            return Execute(cmdText, cmdType, paras, cmd =>
            {
                var set = new DataSet();
                using (var reader = cmd.ExecuteReader())
                {
                    do
                    {
                        // Statements that return no rows (FieldCount 0) make no table, as with DbDataAdapter.Fill.
                        if (reader.FieldCount > 0)
                            set.Tables.Add(ReadTable(reader, set.Tables.Count == 0 ? "Table" : "Table" + set.Tables.Count));
                    } while (reader.NextResult());
                }
                return set;
            });
        }

        public IList<T> ExecuteQueryAsList<T>(string cmdText, CommandType cmdType, params DbParameter[] paras)
        {
            return Execute(cmdText, cmdType, paras, cmd =>
            {
                using (var reader = cmd.ExecuteReader())
                {
                    return (IList<T>)DataReaderConverter.ToList(reader, typeof(T)).Cast<T>().ToList();
                }
            });
        }

        /// <summary>A parameter holding value, typed after the property it is compared with or written to.</summary>
        internal static DbParameter CreateParameter(string name, object value, Type propertyType)
        {
            var parameter = new SqlParameter(name, value ?? DBNull.Value);
            var dbType = DbTypeOf(propertyType);
            if (dbType.HasValue) parameter.DbType = dbType.Value;
            return parameter;
        }

        public object ExecuteQueryAsSingle(string cmdText, CommandType cmdType, params DbParameter[] paras)
        {
            return Execute(cmdText, cmdType, paras, cmd => cmd.ExecuteScalar());
        }

        public IList<T> GetPagedData<T>(string cmdText, CommandType cmdType, out int recordCount, params DbParameter[] paras)
        {
            var set = ExecuteQueryAsDataSet(cmdText, cmdType, paras);
            if (set.Tables.Count == 0)
            {
                recordCount = 0;
                return new List<T>();
            }

            var page = set.Tables[0];
            recordCount = set.Tables.Count > 1 && set.Tables[1].Rows.Count > 0 && !(set.Tables[1].Rows[0][0] is DBNull)
                ? Convert.ToInt32(set.Tables[1].Rows[0][0])
                : page.Rows.Count;
            return page.ToList<T>();
        }

        public DbParameter[] GetParametersFromEntity(object entity, string cmdText)
        {
            if (entity == null) throw new ArgumentNullException(nameof(entity));

            var mapping = EntityMappingCollection.Find(entity.GetType());
            var result = new List<DbParameter>();
            foreach (var token in FindQueryParmeters(cmdText))
            {
                var name = token.Substring(1);
                object value;
                Type valueType;
                var mapped = mapping == null ? null : mapping.FindByName(name);
                if (mapped != null)
                {
                    value = mapped.GetDbValue(entity);
                    valueType = mapped.Property.PropertyType;
                }
                else
                {
                    var property = entity.GetType().GetProperties()
                        .FirstOrDefault(p => p.GetIndexParameters().Length == 0 && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                    // A token the entity has no value for is left out; the database then reports it as undeclared.
                    if (property == null) continue;
                    value = property.GetValue(entity, null) ?? DBNull.Value;
                    valueType = property.PropertyType;
                }

                result.Add(CreateParameter(token, value, valueType));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The @name parameter tokens of the SQL, each once, in order of first appearance (spelling
        /// kept, compared case-insensitively). Text in quotes, [brackets] and comments and the
        /// @@ system functions are not tokens.
        /// </summary>
        public static IList<string> FindQueryParmeters(string cmdText)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(cmdText)) return result;

            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int i = 0, n = cmdText.Length;
            while (i < n)
            {
                char c = cmdText[i];
                if (c == '\'' || c == '"' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    i++;
                    while (i < n)
                    {
                        if (cmdText[i] == close)
                        {
                            if (i + 1 < n && cmdText[i + 1] == close) { i += 2; continue; }
                            break;
                        }
                        i++;
                    }
                    i++;
                }
                else if (c == '-' && i + 1 < n && cmdText[i + 1] == '-')
                {
                    while (i < n && cmdText[i] != '\n') i++;
                }
                else if (c == '/' && i + 1 < n && cmdText[i + 1] == '*')
                {
                    int end = cmdText.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? n : end + 2;
                }
                else if (c == '@')
                {
                    if (i + 1 < n && cmdText[i + 1] == '@')
                    {
                        i += 2;
                        while (i < n && IsNameChar(cmdText[i])) i++;
                        continue;
                    }
                    int start = i++;
                    while (i < n && IsNameChar(cmdText[i])) i++;
                    if (i - start > 1)
                    {
                        var token = cmdText.Substring(start, i - start);
                        if (seen.Add(token)) result.Add(token);
                    }
                }
                else
                {
                    i++;
                }
            }
            return result;
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';
        }

        private static DbType? DbTypeOf(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string)) return DbType.String;
            if (type == typeof(decimal)) return DbType.Decimal;
            if (type == typeof(int)) return DbType.Int32;
            if (type == typeof(bool)) return DbType.Boolean;
            if (type == typeof(DateTime)) return DbType.DateTime;
            return null;
        }

        private T Execute<T>(string cmdText, CommandType cmdType, DbParameter[] paras, Func<DbCommand, T> run)
        {
            using (var connection = OpenConnection())
            using (var command = CreateCommand(connection, null, cmdText, cmdType, paras, CommandTimeout))
            {
                var result = run(command);
                CopyOutputValues(command, paras);
                return result;
            }
        }

        private bool ExecuteInTransaction(IEnumerable<SqlCommandModel> commands, int commandTimeout)
        {
            using (var connection = OpenConnection())
            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    foreach (var model in commands)
                    {
                        if (model == null || string.IsNullOrWhiteSpace(model.Sql)) continue;
                        using (var command = CreateCommand(connection, transaction, model.Sql, CommandType.Text, model.Parameters, commandTimeout))
                        {
                            command.ExecuteNonQuery();
                            CopyOutputValues(command, model.Parameters);
                        }
                    }
                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("EVMETOR.Core.Data.MsSqlHelper: the batch was rolled back.{0}{1}", Environment.NewLine, ex);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception rollbackError)
                    {
                        Trace.TraceError("EVMETOR.Core.Data.MsSqlHelper: rollback failed.{0}{1}", Environment.NewLine, rollbackError);
                    }
                    return false;
                }
            }
        }

        private static DbCommand CreateCommand(DbConnection connection, DbTransaction transaction, string cmdText, CommandType cmdType, DbParameter[] paras, int commandTimeout)
        {
            if (string.IsNullOrWhiteSpace(cmdText)) throw new ArgumentException("The command text is empty.", nameof(cmdText));

            var command = connection.CreateCommand();
            command.CommandText = cmdText;
            command.CommandType = cmdType;
            command.CommandTimeout = commandTimeout;
            command.Transaction = transaction;
            if (paras != null)
            {
                foreach (var parameter in paras.Where(p => p != null))
                {
                    command.Parameters.Add(CopyParameter(command, parameter));
                }
            }
            return command;
        }

        /// <summary>A copy of the caller's parameter for this command (input null is sent as DBNull).</summary>
        private static DbParameter CopyParameter(DbCommand command, DbParameter source)
        {
            DbParameter copy;
            var sqlSource = source as SqlParameter;
            if (sqlSource != null)
            {
                copy = (DbParameter)((ICloneable)sqlSource).Clone();
            }
            else
            {
                copy = command.CreateParameter();
                copy.ParameterName = source.ParameterName;
                copy.Direction = source.Direction;
                copy.DbType = source.DbType;
                copy.Size = source.Size;
                copy.IsNullable = source.IsNullable;
                ((IDbDataParameter)copy).Precision = ((IDbDataParameter)source).Precision;
                ((IDbDataParameter)copy).Scale = ((IDbDataParameter)source).Scale;
                copy.Value = source.Value;
            }
            if (copy.Value == null && (copy.Direction == ParameterDirection.Input || copy.Direction == ParameterDirection.InputOutput))
                copy.Value = DBNull.Value;
            return copy;
        }

        private static void CopyOutputValues(DbCommand command, DbParameter[] paras)
        {
            if (paras == null) return;
            int index = 0;
            // CreateCommand added the non-null entries in order, so the positions match.
            foreach (var parameter in paras.Where(p => p != null))
            {
                var used = command.Parameters[index++];
                if (parameter.Direction != ParameterDirection.Input) parameter.Value = used.Value;
            }
        }

        /// <summary>
        /// The current result set as a table. A column takes the reader's field type; when the values
        /// do not all have that type (the database does not type every value the same) it holds
        /// them as they are (object).
        /// </summary>
        private static DataTable ReadTable(DbDataReader reader, string tableName)
        {
            int count = reader.FieldCount;
            var names = new string[count];
            var types = new Type[count];
            var taken = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < count; i++)
            {
                var name = reader.GetName(i);
                if (string.IsNullOrEmpty(name)) name = "Column" + (i + 1);
                var unique = name;
                for (int k = 1; !taken.Add(unique); k++) unique = name + k;
                names[i] = unique;
                types[i] = reader.GetFieldType(i) ?? typeof(object);
            }

            var rows = new List<object[]>();
            while (reader.Read())
            {
                var values = new object[count];
                reader.GetValues(values);
                for (int i = 0; i < count; i++)
                {
                    var v = values[i];
                    if (v != null && !(v is DBNull) && types[i] != typeof(object) && !types[i].IsInstanceOfType(v)) types[i] = typeof(object);
                }
                rows.Add(values);
            }

            var table = new DataTable(tableName);
            for (int i = 0; i < count; i++) table.Columns.Add(names[i], types[i]);
            table.BeginLoadData();
            foreach (var values in rows) table.Rows.Add(values);
            table.EndLoadData();
            table.AcceptChanges();
            return table;
        }
    }
}
