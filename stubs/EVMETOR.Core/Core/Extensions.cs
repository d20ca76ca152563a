// Stands in for the maker's framework (EVMETOR.Core): the static class EVMETOR.Core.Extensions
// (value conversions and exception logging used by the project).
using System;
using System.Diagnostics;
using System.Globalization;

namespace EVMETOR.Core
{
    public static class Extensions
    {
        /// <summary>The value as decimal; null, DBNull and values that are not numbers give defaultValue.</summary>
        public static decimal TryDecimal(this object value, decimal defaultValue)
        {
            if (value is decimal) return (decimal)value;
            decimal parsed;
            return decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out parsed)
                ? parsed : defaultValue;
        }

        /// <summary>Converts text (a setting read from XML) to targetType; text that does not convert gives the type's default value.</summary>
        public static object TryConvert(this string value, Type targetType)
        {
            if (targetType == typeof(string)) return value;
            try
            {
                return Convert.ChangeType(value.Trim(), targetType, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
            }
        }

        /// <summary>Writes the exception, with message, to the trace log.</summary>
        public static void Error(this Exception ex, string message)
        {
            Trace.TraceError("{0}{1}", string.IsNullOrEmpty(message) ? string.Empty : message + Environment.NewLine, ex);
        }
    }
}
