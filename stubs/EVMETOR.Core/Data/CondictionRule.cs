// Stands in for the maker's framework (EVMETOR.Core.Data): the grid filter rule sent by the client
// as JSON, and the flag test the services apply to rule values.
using System;

namespace EVMETOR.Core.Data
{
    public class CondictionRule
    {
        public string Field { get; set; }

        /// <summary>Comparison code: eq, ne, lt, le, gt, ge, bw (begins with), li (contains), ni (does not contain).</summary>
        public string Operator { get; set; }

        public string Value { get; set; }
        public int Index { get; set; }
        public int Group { get; set; }

        /// <summary>"and" / "or" joining this rule to the one before it.</summary>
        public string Connector { get; set; }

        /// <summary>The SQL comparison operator for Operator. An unknown code throws, as the text goes into SQL.</summary>
        public string GetCompareOperator()
        {
            switch ((Operator ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "eq": return "=";
                case "ne": return "<>";
                case "lt": return "<";
                case "le": return "<=";
                case "gt": return ">";
                case "ge": return ">=";
                case "bw":
                case "li": return "like";
                case "ni": return "not like";
                default: throw new ArgumentException(string.Format("Unknown comparison operator '{0}'.", Operator));
            }
        }
    }

    public static class StringExtensions
    {
        /// <summary>True for "true", "1", "y", "yes" and "on" (any case, surrounding blanks ignored).</summary>
        public static bool IsTrue(this string value)
        {
            if (value == null) return false;
            switch (value.Trim().ToLowerInvariant())
            {
                case "true":
                case "1":
                case "y":
                case "yes":
                case "on":
                    return true;
                default:
                    return false;
            }
        }
    }
}
