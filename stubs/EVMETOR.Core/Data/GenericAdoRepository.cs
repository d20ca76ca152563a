// Stands in for the maker's framework (EVMETOR.Core.Data): the ADO.NET repository of a mapped entity.
using System.Data;
using System.Linq;

namespace EVMETOR.Core.Data
{
    /// <summary>Reads entities of T through its registered EntityMapping, on an MsSqlHelper.</summary>
    public class GenericAdoRepository<T> : IRepository<T>
    {
        private readonly MsSqlHelper _helper;

        public GenericAdoRepository(string connectionString)
        {
            _helper = new MsSqlHelper(connectionString);
        }

        public IDatabaseHelper DatabaseHelper
        {
            get { return _helper; }
        }

        public T GetById(T keyEntity)
        {
            var sql = QueryMapping.Of(typeof(T)).SelectUniqueSql;
            return _helper.ExecuteQueryAsList<T>(sql, CommandType.Text, _helper.GetParametersFromEntity(keyEntity, sql)).FirstOrDefault();
        }
    }
}
