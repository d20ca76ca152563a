// Stands in for the maker's framework (EVMETOR.Core.Data): turns rows into objects. A column goes
// to the property mapped to that column (entity mappings) or else to the property of the same name,
// case-insensitively; columns without a property are skipped.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EVMETOR.Core.Data.Mapping;

namespace EVMETOR.Core.Data
{
    public static class DataReaderConverter
    {
        /// <summary>Reads every remaining row of the reader into a new instance of type.</summary>
        public static IEnumerable<object> ToList(IDataReader reader, Type type)
        {
            var targets = MatchColumns(reader, type);
            var list = new List<object>();
            while (reader.Read())
            {
                var item = Activator.CreateInstance(type, true);
                for (int i = 0; i < targets.Length; i++)
                {
                    var property = targets[i];
                    if (property == null) continue;
                    var raw = reader.GetValue(i);
                    if (raw == null || raw is DBNull)
                    {
                        if (!property.PropertyType.IsValueType || Nullable.GetUnderlyingType(property.PropertyType) != null)
                            property.SetValue(item, null, null);
                        continue;
                    }
                    property.SetValue(item, ConvertValue(raw, property.PropertyType, reader.GetName(i)), null);
                }
                list.Add(item);
            }
            return list;
        }

        /// <summary>The writable property for each column of the reader (null: no property).</summary>
        private static PropertyInfo[] MatchColumns(IDataReader reader, Type type)
        {
            var mapping = EntityMappingCollection.Find(type);
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.GetSetMethod(true) != null).ToList();
            var used = new HashSet<string>();
            var targets = new PropertyInfo[reader.FieldCount];

            for (int i = 0; i < targets.Length; i++)
            {
                var column = reader.GetName(i);
                PropertyInfo property = null;
                if (mapping != null)
                {
                    var mapped = mapping.PropertyMappingCollection.FirstOrDefault(m => string.Equals(m.ColumnName, column, StringComparison.OrdinalIgnoreCase));
                    if (mapped != null)
                        property = properties.FirstOrDefault(p => p.Name == mapped.Property.Name);
                }
                if (property == null)
                {
                    property = properties.FirstOrDefault(p => p.Name == column)
                        ?? properties.FirstOrDefault(p => string.Equals(p.Name, column, StringComparison.OrdinalIgnoreCase));
                }
                // A property takes the first column that names it.
                if (property != null && used.Add(property.Name))
                    targets[i] = property;
            }
            return targets;
        }

        private static object ConvertValue(object raw, Type targetType, string column)
        {
            if (targetType.IsInstanceOfType(raw)) return raw;

            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            try
            {
                if (type == typeof(string)) return Convert.ToString(raw, CultureInfo.CurrentCulture);

                var text = raw as string;
                if (text != null)
                {
                    text = text.Trim();
                    if (text.Length == 0)
                        return targetType.IsValueType && targetType == type ? Activator.CreateInstance(type) : null;
                    if (type.IsEnum) return Enum.Parse(type, text, true);
                    if (type == typeof(bool)) return ParseBool(text);
                    return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                return type.IsEnum ? Enum.ToObject(type, raw) : Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                throw new InvalidCastException(string.Format("Column '{0}': the value '{1}' ({2}) cannot be converted to {3}.",
                    column, raw, raw.GetType().Name, targetType.Name), ex);
            }
        }

        private static bool ParseBool(string text)
        {
            switch (text.ToLowerInvariant())
            {
                case "1": case "y": case "yes": case "true": return true;
                case "0": case "n": case "no": case "false": return false;
                default: throw new FormatException("Not a boolean: " + text);
            }
        }
    }

    public static class DataTableExtension
    {
        /// <summary>The rows of the table as T (see DataReaderConverter).</summary>
        public static IList<T> ToList<T>(this DataTable table)
        {
            using (var reader = table.CreateDataReader())
            {
                return DataReaderConverter.ToList(reader, typeof(T)).Cast<T>().ToList();
            }
        }
    }
}
