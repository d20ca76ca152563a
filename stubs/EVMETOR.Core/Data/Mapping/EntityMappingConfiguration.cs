// Stands in for the maker's framework (EVMETOR.Core.Data.Mapping): the code-first mapping of an
// entity class to its table, declared in the constructor of an EntityMappingConfiguration<T>
// subclass and registered in EntityMappingCollection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace EVMETOR.Core.Data.Mapping
{
    /// <summary>
    /// Base of the entity mappings. A subclass calls Table(...), then Property(...)....AddToEntityMapping()
    /// per column, then AddToEntityMapping() to register the mapping under typeof(T).FullName.
    /// </summary>
    public abstract class EntityMappingConfiguration<T>
    {
        private readonly List<PropertyMapping> _properties = new List<PropertyMapping>();
        private string _tableName;

        protected void Table(string tableName)
        {
            _tableName = tableName;
        }

        /// <summary>The property that property (x => x.Property) names.</summary>
        protected PropertyMappingConfiguration Property<TProperty>(Expression<Func<T, TProperty>> property)
        {
            var info = (PropertyInfo)((MemberExpression)property.Body).Member;
            return new PropertyMappingConfiguration(new PropertyMapping(info), AddProperty);
        }

        private void AddProperty(PropertyMapping mapping)
        {
            _properties.RemoveAll(p => p.Property.Name == mapping.Property.Name);
            _properties.Add(mapping);
        }

        /// <summary>Builds the EntityMapping from the columns added so far and registers it for T.</summary>
        protected void AddToEntityMapping()
        {
            EntityMappingCollection.Mappings[typeof(T).FullName] = new EntityMapping(typeof(T), _tableName, _properties.ToList());
        }
    }

    /// <summary>The fluent description of one mapped property, returned by Property(...).</summary>
    public class PropertyMappingConfiguration
    {
        private readonly PropertyMapping _mapping;
        private readonly Action<PropertyMapping> _add;

        internal PropertyMappingConfiguration(PropertyMapping mapping, Action<PropertyMapping> add)
        {
            _mapping = mapping;
            _add = add;
        }

        public PropertyMappingConfiguration HasColumnName(string columnName)
        {
            _mapping.ColumnName = columnName;
            return this;
        }

        /// <summary>Nothing here checks values against the declared column: the required flag is not kept.</summary>
        public PropertyMappingConfiguration HasRequired(bool required = true)
        {
            return this;
        }

        /// <summary>Nothing here checks values against the declared column: the length is not kept.</summary>
        public PropertyMappingConfiguration HasMaxLength(int maxLength)
        {
            return this;
        }

        public PropertyMappingConfiguration HasPrimaryKey()
        {
            _mapping.IsPrimaryKey = true;
            return this;
        }

        /// <summary>The value written to the column instead of an empty string.</summary>
        public PropertyMappingConfiguration ValueOnEmptyString(object value)
        {
            _mapping.HasValueOnEmptyString = true;
            _mapping.EmptyStringValue = value;
            return this;
        }

        /// <summary>Adds the column to the owning configuration.</summary>
        public void AddToEntityMapping()
        {
            _add(_mapping);
        }
    }
}
