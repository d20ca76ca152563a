// Stands in for the maker's framework (EVMETOR.Core.Data.Attributes): marks a query method with the
// table alias its data permission applies to. Nothing in the project reads it.
using System;

namespace EVMETOR.Core.Data.Attributes
{
    public enum DataQueryType
    {
        Author
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class DataAuthorizationAttribute : Attribute
    {
        public DataAuthorizationAttribute(string tableAlias, DataQueryType queryType)
        {
            TableAlias = tableAlias;
            QueryType = queryType;
        }

        public string TableAlias { get; }
        public DataQueryType QueryType { get; }
    }
}
