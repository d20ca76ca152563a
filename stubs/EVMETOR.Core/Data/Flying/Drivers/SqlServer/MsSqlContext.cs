// Stands in for the maker's framework (EVMETOR.Core.Data.Flying.Drivers.SqlServer): the SQL Server
// implementation of IDbContext, on MsSqlHelper and the entity mappings.
using System.Data;
using System.Data.Common;
using System.Linq;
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
            return _helper.ExecuteQueryAsList<T>(mapping.SelectUniqueSql, CommandType.Text, KeyParameter(mapping, key)).FirstOrDefault();
        }

        public void DeleteByKey<T>(object key)
        {
            var mapping = QueryMapping.Of(typeof(T));
            _helper.ExecuteNonQuery(mapping.DeleteSql, CommandType.Text, KeyParameter(mapping, key));
        }

        public IQueryable<T> Query<T>()
        {
            return _helper.ExecuteQueryAsList<T>(QueryMapping.Of(typeof(T)).SelectSql, CommandType.Text).AsQueryable();
        }

        /// <summary>key as the parameter of the mapping's one primary key column.</summary>
        private static DbParameter KeyParameter(EntityMapping mapping, object key)
        {
            var pk = mapping.PropertyMappingCollection.Single(p => p.IsPrimaryKey);
            return MsSqlHelper.CreateParameter(pk.ParameterName, key, pk.Property.PropertyType);
        }
    }
}
