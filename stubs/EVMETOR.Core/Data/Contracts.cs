// Stands in for the maker's framework (EVMETOR.Core.Data): the data-access contracts the project
// codes against (entity base, database helper, command model, repository).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace EVMETOR.Core.Data
{
    /// <summary>Base of the mapped entities.</summary>
    [Serializable]
    public abstract class BaseEntity
    {
    }

    public interface IDatabaseHelper
    {
        string ConnectionString { get; }

        /// <summary>Opens a connection and starts a transaction on it; the caller commits or rolls back.</summary>
        DbTransaction BeginTransaction(IsolationLevel isolationLevel);

        /// <summary>Runs the command; Output/InputOutput parameter values are copied back into paras.</summary>
        int ExecuteNonQuery(string cmdText, CommandType cmdType, params DbParameter[] paras);

        /// <summary>Runs every (SQL, parameters) pair in one transaction; true when it commits, false when it rolled back.</summary>
        bool ExecuteNonQuery(IDictionary<string, DbParameter[]> commands, int commandTimeout);

        /// <summary>Runs every command in one transaction; true when it commits, false when it rolled back.</summary>
        bool ExecuteNonQuery(IList<SqlCommandModel> commands);

        DataTable ExecuteQueryAsDataTable(string cmdText, CommandType cmdType, params DbParameter[] paras);

        /// <summary>One table per result set.</summary>
        DataSet ExecuteQueryAsDataSet(string cmdText, CommandType cmdType, params DbParameter[] paras);

        /// <summary>Rows as T: each column goes to the property of the same name (or mapped column name), case-insensitively.</summary>
        IList<T> ExecuteQueryAsList<T>(string cmdText, CommandType cmdType, params DbParameter[] paras);

        /// <summary>ExecuteScalar: the first column of the first row, DBNull for NULL, null when there is no row.</summary>
        object ExecuteQueryAsSingle(string cmdText, CommandType cmdType, params DbParameter[] paras);

        /// <summary>
        /// Runs SQL wrapped for paging (two result sets: the page rows, then one row holding the total
        /// count); returns the page as T and the total in recordCount.
        /// </summary>
        IList<T> GetPagedData<T>(string cmdText, CommandType cmdType, out int recordCount, params DbParameter[] paras);

        /// <summary>One parameter per @name in cmdText, valued from the entity's property mapped to that column (or of that name).</summary>
        DbParameter[] GetParametersFromEntity(object entity, string cmdText);
    }

    /// <summary>One SQL batch and its parameters, for the transactional ExecuteNonQuery(list).</summary>
    public class SqlCommandModel
    {
        public SqlCommandModel()
        {
        }

        public SqlCommandModel(string sql, params DbParameter[] parameters)
        {
            Sql = sql;
            Parameters = parameters;
        }

        public string Sql { get; set; }
        public DbParameter[] Parameters { get; set; }
    }

    public interface IRepository<T>
    {
        IDatabaseHelper DatabaseHelper { get; }

        /// <summary>The stored entity whose primary key equals the key properties of keyEntity; null when there is none.</summary>
        T GetById(T keyEntity);
    }
}
