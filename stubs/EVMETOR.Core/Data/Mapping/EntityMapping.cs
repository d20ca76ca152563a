// Stands in for the maker's framework (EVMETOR.Core.Data.Mapping): the registered entity mappings
// and the SQL they generate. Column names are written [column]; values are @column parameters
// that IDatabaseHelper.GetParametersFromEntity binds from the entity.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EVMETOR.Core.Data.Mapping
{
    /// <summary>The mappings by entity type full name.</summary>
    public static class EntityMappingCollection
    {
        private static readonly EntityMappingDictionary _mappings = new EntityMappingDictionary();

        public static EntityMappingDictionary Mappings
        {
            get { return _mappings; }
        }

        /// <summary>The mapping of type or of its nearest mapped base type (e.g. for a proxy); null if none.</summary>
        internal static EntityMapping Find(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var mapping = _mappings[t.FullName];
                if (mapping != null) return mapping;
            }
            return null;
        }
    }

    /// <summary>Entity mappings by type full name; reading an unknown key gives null.</summary>
    public sealed class EntityMappingDictionary
    {
        private readonly ConcurrentDictionary<string, EntityMapping> _items = new ConcurrentDictionary<string, EntityMapping>();

        public EntityMapping this[string typeFullName]
        {
            get
            {
                EntityMapping mapping;
                return typeFullName != null && _items.TryGetValue(typeFullName, out mapping) ? mapping : null;
            }
            set
            {
                if (typeFullName == null) throw new ArgumentNullException(nameof(typeFullName));
                _items[typeFullName] = value;
            }
        }

        public bool ContainsKey(string typeFullName)
        {
            return typeFullName != null && _items.ContainsKey(typeFullName);
        }
    }

    public class PropertyMapping
    {
        internal PropertyMapping(PropertyInfo property)
        {
            Property = property;
            ColumnName = property.Name;
        }

        public PropertyInfo Property { get; }
        public string ColumnName { get; internal set; }
        public bool IsPrimaryKey { get; internal set; }
        internal bool HasValueOnEmptyString { get; set; }
        internal object EmptyStringValue { get; set; }

        internal string QuotedColumn
        {
            get { return "[" + ColumnName + "]"; }
        }

        internal string ParameterName
        {
            get { return "@" + ColumnName; }
        }

        /// <summary>The value to store for this column: ValueOnEmptyString replaces "", null becomes DBNull.</summary>
        internal object GetDbValue(object entity)
        {
            var value = Property.GetValue(entity, null);
            if (HasValueOnEmptyString && value is string && ((string)value).Length == 0) value = EmptyStringValue;
            return value ?? DBNull.Value;
        }
    }

    public class EntityMapping
    {
        private readonly List<PropertyMapping> _properties;

        internal EntityMapping(Type entityType, string tableName, List<PropertyMapping> properties)
        {
            EntityType = entityType;
            TableName = tableName;
            _properties = properties;
        }

        internal Type EntityType { get; }
        public string TableName { get; }

        public IEnumerable<PropertyMapping> PropertyMappingCollection
        {
            get { return _properties; }
        }

        private string QuotedTable
        {
            get { return "[" + TableName + "]"; }
        }

        private IEnumerable<PropertyMapping> Keys
        {
            get { return _properties.Where(p => p.IsPrimaryKey); }
        }

        /// <summary>SELECT of every mapped column of the table.</summary>
        public string SelectSql
        {
            get { return string.Format("SELECT {0} FROM {1}", ColumnList(), QuotedTable); }
        }

        /// <summary>SELECT of the one row whose primary key equals the entity's key values.</summary>
        public string SelectUniqueSql
        {
            get { return string.Format("{0} WHERE {1}", SelectSql, CreatePrimaryKeyWhereClause()); }
        }

        public string InsertSql
        {
            get
            {
                return string.Format("INSERT INTO {0} ({1}) VALUES ({2})", QuotedTable, ColumnList(),
                    string.Join(", ", _properties.Select(p => p.ParameterName)));
            }
        }

        public string DeleteSql
        {
            get { return string.Format("DELETE FROM {0} WHERE {1}", QuotedTable, CreatePrimaryKeyWhereClause()); }
        }

        /// <summary>UPDATE of every mapped column that is not part of the primary key, by primary key.</summary>
        public string GetUpdateSql()
        {
            var sets = _properties.Where(p => !p.IsPrimaryKey).Select(p => p.QuotedColumn + " = " + p.ParameterName).ToList();
            if (sets.Count == 0)
                throw new InvalidOperationException(string.Format("The mapping of {0} has no column to update.", EntityType.FullName));
            return string.Format("UPDATE {0} SET {1} WHERE {2}", QuotedTable, string.Join(", ", sets), CreatePrimaryKeyWhereClause());
        }

        /// <summary>"[key1] = @key1 AND [key2] = @key2" over the primary key columns.</summary>
        public string CreatePrimaryKeyWhereClause()
        {
            var keys = Keys.ToList();
            if (keys.Count == 0)
                throw new InvalidOperationException(string.Format("The mapping of {0} has no primary key.", EntityType.FullName));
            return string.Join(" AND ", keys.Select(p => p.QuotedColumn + " = " + p.ParameterName));
        }

        private string ColumnList()
        {
            if (_properties.Count == 0)
                throw new InvalidOperationException(string.Format("The mapping of {0} has no column.", EntityType.FullName));
            return string.Join(", ", _properties.Select(p => p.QuotedColumn));
        }

        /// <summary>The mapped property for a column or @parameter name (column name first, then property name; case-insensitive).</summary>
        internal PropertyMapping FindByName(string name)
        {
            return _properties.FirstOrDefault(p => string.Equals(p.ColumnName, name, StringComparison.OrdinalIgnoreCase))
                ?? _properties.FirstOrDefault(p => string.Equals(p.Property.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
