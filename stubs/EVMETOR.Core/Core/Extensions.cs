// Stands in for the maker's framework (EVMETOR.Core): the static class EVMETOR.Core.Extensions
// (value conversions and exception logging used by the project).
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

namespace EVMETOR.Core
{
    public static class Extensions
    {
        /// <summary>The value as decimal; null, DBNull and values that are not numbers give defaultValue.</summary>
        public static decimal TryDecimal(this object value, decimal defaultValue)
        {
            if (value == null || value is DBNull) return defaultValue;
            if (value is decimal) return (decimal)value;

            var text = value as string;
            if (text != null)
            {
                decimal parsed;
                if (decimal.TryParse(text.Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out parsed)) return parsed;
                if (decimal.TryParse(text.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out parsed)) return parsed;
                return defaultValue;
            }
            if (value is bool) return (bool)value ? 1m : 0m;
            try
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts text (e.g. a setting read from XML) to targetType: enums by name or number,
        /// "1"/"0" for bool, nullable types (blank text gives null). Text that does not convert gives
        /// the type's default value.
        /// </summary>
        public static object TryConvert(this string value, Type targetType)
        {
            if (targetType == null) throw new ArgumentNullException(nameof(targetType));
            if (targetType == typeof(string) || targetType == typeof(object)) return value;

            var underlying = Nullable.GetUnderlyingType(targetType);
            var defaultValue = underlying != null || !targetType.IsValueType ? null : Activator.CreateInstance(targetType);
            var type = underlying ?? targetType;
            if (string.IsNullOrWhiteSpace(value)) return defaultValue;

            var text = value.Trim();
            try
            {
                if (type.IsEnum) return Enum.Parse(type, text, true);
                if (type == typeof(bool))
                {
                    if (text == "1") return true;
                    if (text == "0") return false;
                    return bool.Parse(text);
                }
                if (type == typeof(Guid)) return Guid.Parse(text);
                if (type == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                if (typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

                var converter = TypeDescriptor.GetConverter(type);
                if (converter.CanConvertFrom(typeof(string))) return converter.ConvertFromInvariantString(text);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException
                                      || ex is ArgumentException || ex is NotSupportedException)
            {
            }
            return defaultValue;
        }

        /// <summary>Writes the exception, with message, to the trace log.</summary>
        public static void Error(this Exception ex, string message)
        {
            if (ex == null) return;
            Trace.TraceError("{0}{1}{2}", string.IsNullOrEmpty(message) ? string.Empty : message, string.IsNullOrEmpty(message) ? string.Empty : Environment.NewLine, ex);
        }
    }
}
