// Stand-in for SQL Server: the T-SQL built-in functions the project's SQL calls, registered as SQLite
// functions (Mono.Data.Sqlite). Dates are held as ISO text 'yyyy-MM-dd HH:mm:ss.fff'.
// isnull/left/right cannot carry those names in SQLite (keywords): TSqlRewriter renames the calls to
// ifnull (SQLite's own), tsql_left and tsql_right. The datepart and type arguments arrive quoted.
// tsql_add is the + operator as SQL Server has it (TSqlRewriter rule 7). f_get_supplierType is the
// customer database's user function that the supplier article list calls.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal static class TSqlFunctions
    {
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static bool _registered;
        static readonly object Gate = new object();

        public static void Register()
        {
            lock (Gate)
            {
                if (_registered) return;
                foreach (var type in typeof(TSqlFunctions).GetNestedTypes(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                    if (typeof(SqliteFunction).IsAssignableFrom(type))
                        SqliteFunction.RegisterFunction(type);
                _registered = true;
            }
        }

        static bool IsNull(object v) => v == null || v is DBNull;

        internal static string FormatDate(DateTime d) => d.ToString(DateFormat, Inv);

        internal static bool TryDate(object v, out DateTime d)
        {
            d = default(DateTime);
            if (IsNull(v)) return false;
            if (v is DateTime dt) { d = dt; return true; }
            var s = Convert.ToString(v, Inv).Trim();
            string[] formats = { DateFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd", "yyyy-MM-dd HH:mm:ss.FFFFFFF" };
            return DateTime.TryParseExact(s, formats, Inv, DateTimeStyles.AllowWhiteSpaces, out d)
                || DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d);
        }

        static DateTime Date(object v, string function)
        {
            if (TryDate(v, out var d)) return d;
            throw new InvalidOperationException($"{function}: conversion failed when converting '{v}' to datetime.");
        }

        static string Part(object v) => Convert.ToString(v, Inv).Trim().Trim('\'', '"').ToLowerInvariant();

        static string Str(object v)
        {
            if (v is double dbl) return dbl.ToString("R", Inv);
            return Convert.ToString(v, Inv);
        }

        // ---- dates ----

        /// <summary>
        /// The collation of the schema's datetime columns (declared "collate rtrim", a name the sqlite3 CLI that makes
        /// the database knows; this replaces it). SQL Server compares a datetime column with a text as a datetime, so
        /// '2026-12-14' is that day at midnight: a date or time written short is compared as its full form.
        /// </summary>
        [SqliteFunction(Name = "rtrim", FuncType = FunctionType.Collation)]
        public sealed class DateText : SqliteFunction
        {
            public override int Compare(string x, string y) => string.CompareOrdinal(Full(x), Full(y));

            /// <summary>
            /// Unlike SQLite's built-in rtrim collation, trailing spaces are not ignored and the
            /// comparison is ordinal, so case counts. A short date text gets the rest of the time
            /// appended: '2026-12-14' (length 10) takes all of " 00:00:00.000" and becomes
            /// '2026-12-14 00:00:00.000'. '2026-12-14 08:30' (length 16) takes Substring(6),
            /// ":00.000", and becomes '2026-12-14 08:30:00.000'.
            /// </summary>
            static string Full(string s) => s.Length >= 10 && s.Length < 23 && s[4] == '-' && s[7] == '-' ? s + " 00:00:00.000".Substring(s.Length - 10) : s;
        }

        [SqliteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
        public sealed class GetDate : SqliteFunction
        {
            public override object Invoke(object[] args) => FormatDate(DateTime.Now);
        }

        [SqliteFunction(Name = "dateadd", Arguments = 3, FuncType = FunctionType.Scalar)]
        public sealed class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[1]) || IsNull(args[2])) return DBNull.Value;
                // SQL Server's dateadd takes every datepart, such as year, month and hour. This
                // one takes day alone and throws for any other.
                if (Part(args[0]) != "day") throw new InvalidOperationException("dateadd: datepart " + args[0] + " is not handled by the SQL Server stand-in.");
                return FormatDate(Date(args[2], "dateadd").AddDays((int)Math.Truncate(Convert.ToDouble(args[1], Inv))));
            }
        }

        [SqliteFunction(Name = "datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
        public sealed class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[1]) || IsNull(args[2])) return DBNull.Value;
                // Only month is taken here, where SQL Server's datediff takes every datepart.
                if (Part(args[0]) != "month") throw new InvalidOperationException("datediff: datepart " + args[0] + " is not handled by the SQL Server stand-in.");
                var a = Date(args[1], "datediff");
                var b = Date(args[2], "datediff");
                // SQL Server counts the month boundaries crossed between the two dates
                return (long)((b.Year * 12 + b.Month) - (a.Year * 12 + a.Month));
            }
        }

        [SqliteFunction(Name = "datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
        public sealed class DatePart : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                // A SET DATEFIRST in the session does not change the result here, as it does in
                // SQL Server, so Sunday always gives 1.
                if (IsNull(args[1])) return DBNull.Value;
                if (Part(args[0]) != "weekday") throw new InvalidOperationException("datepart: datepart " + args[0] + " is not handled by the SQL Server stand-in.");
                // SET DATEFIRST 7 (the us_english default): Sunday = 1 ... Saturday = 7
                return (long)Date(args[1], "datepart").DayOfWeek + 1;
            }
        }

        // ---- convert(type, value [, style]) ----

        [SqliteFunction(Name = "convert", Arguments = -1, FuncType = FunctionType.Scalar)]
        public sealed class ConvertFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args.Length < 2 || args.Length > 3) throw new InvalidOperationException("convert takes 2 or 3 arguments.");
                var value = args[1];
                if (IsNull(value)) return DBNull.Value;
                var type = Part(args[0]).Replace(" ", "");
                int? style = args.Length == 3 && !IsNull(args[2]) ? Convert.ToInt32(args[2], Inv) : (int?)null;
                string baseType = type;
                int? length = null;
                int paren = type.IndexOf('(');
                if (paren >= 0)
                {
                    baseType = type.Substring(0, paren);
                    var inner = type.Substring(paren + 1).TrimEnd(')').Split(',')[0];
                    if (int.TryParse(inner, out var len)) length = len;
                }
                switch (baseType)
                {
                    // Without a length, varchar and char keep the whole text here, where SQL
                    // Server's CONVERT gives them 30 characters and cuts a longer value.
                    case "varchar": case "char":
                        {
                            string s = style.HasValue && TryDate(value, out var d) && !(value is long) && !(value is double)
                                ? DateStyle(d, style.Value) : Str(value);
                            if (length.HasValue && s.Length > length.Value) s = s.Substring(0, length.Value);
                            if (length.HasValue && baseType == "char") s = s.PadRight(length.Value);
                            return s;
                        }
                    case "int":
                        {
                            if (value is long) return value;
                            if (value is double dv) return (long)Math.Truncate(dv);
                            var s = Str(value).Trim();
                            if (long.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, Inv, out var l)) return l;
                            throw new InvalidOperationException($"convert: conversion failed when converting '{s}' to {baseType}.");
                        }
                    default:
                        throw new InvalidOperationException("convert: type " + type + " is not handled by the SQL Server stand-in.");
                }
            }
        }

        static string DateStyle(DateTime d, int style)
        {
            switch (style)
            {
                case 120: return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
                case 121: return d.ToString(DateFormat, Inv);
                // SQL Server has many more date styles than 120 and 121; any other style throws
                // here.
                default: throw new InvalidOperationException("convert: date style " + style + " is not handled by the SQL Server stand-in.");
            }
        }

        // ---- strings ----

        [SqliteFunction(Name = "charindex", Arguments = -1, FuncType = FunctionType.Scalar)]
        public sealed class CharIndex : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args.Length < 2 || IsNull(args[0]) || IsNull(args[1])) return DBNull.Value;
                var find = Str(args[0]);
                var s = Str(args[1]);
                int start = args.Length > 2 && !IsNull(args[2]) ? Math.Max(1, Convert.ToInt32(args[2], Inv)) : 1;
                if (start > s.Length) return 0L;
                // the default SQL Server collation compares case-insensitively
                return (long)(s.IndexOf(find, start - 1, StringComparison.OrdinalIgnoreCase) + 1);
            }
        }

        [SqliteFunction(Name = "tsql_left", Arguments = 2, FuncType = FunctionType.Scalar)]
        public sealed class Left : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0]) || IsNull(args[1])) return DBNull.Value;
                var s = Str(args[0]);
                int n = Convert.ToInt32(args[1], Inv);
                if (n < 0) throw new InvalidOperationException("Invalid length parameter passed to the left function.");
                return n >= s.Length ? s : s.Substring(0, n);
            }
        }

        [SqliteFunction(Name = "tsql_right", Arguments = 2, FuncType = FunctionType.Scalar)]
        public sealed class Right : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0]) || IsNull(args[1])) return DBNull.Value;
                var s = Str(args[0]);
                int n = Convert.ToInt32(args[1], Inv);
                if (n < 0) throw new InvalidOperationException("Invalid length parameter passed to the right function.");
                return n >= s.Length ? s : s.Substring(s.Length - n);
            }
        }

        // ---- operators ----

        /// <summary>a + b: two texts are joined; otherwise numbers are added, a text that is a number converted first.</summary>
        [SqliteFunction(Name = "tsql_add", Arguments = 2, FuncType = FunctionType.Scalar)]
        public sealed class Add : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[0]) || IsNull(args[1])) return DBNull.Value;
                if (args[0] is string a && args[1] is string b) return a + b;
                var x = Number(args[0]);
                var y = Number(args[1]);
                // Two integers whose sum passes the long range wrap around here, where SQL Server
                // raises an arithmetic overflow error.
                if (x is long l && y is long m) return l + m;
                return Convert.ToDouble(x, Inv) + Convert.ToDouble(y, Inv);
            }

            static object Number(object v)
            {
                if (!(v is string s)) return v;
                if (long.TryParse(s.Trim(), NumberStyles.AllowLeadingSign, Inv, out var l)) return l;
                // A text that is not a whole number but parses as a real, such as '1.5' + 1, gives
                // 2.5 here, where SQL Server fails converting the varchar '1.5' to int.
                if (double.TryParse(s.Trim(), NumberStyles.Float, Inv, out var d)) return d;
                throw new InvalidOperationException($"Conversion failed when converting the varchar value '{s}' to data type int.");
            }
        }

        // ---- the customer database's functions ----

        /// <summary>
        /// dbo.f_get_supplierType(user_type): the names of the supplier business types (sale_way codes) listed in
        /// user_type, joined with ','; '0' (all suppliers) gives 全部. The names are those the code shows for sale_way.
        /// </summary>
        [SqliteFunction(Name = "f_get_supplierType", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class SupplierType : SqliteFunction
        {
            const string Codes = "ABCDEF";
            static readonly string[] Names = { "购销", "代销", "联营", "租赁", "自产", "扣率代销" };

            public override object Invoke(object[] args)
            {
                if (IsNull(args[0])) return DBNull.Value;
                var types = Str(args[0]).Trim().ToUpperInvariant();
                if (types == "0") return "全部";
                var names = new System.Collections.Generic.List<string>();
                foreach (var c in types)
                {
                    int i = Codes.IndexOf(c);
                    if (i >= 0 && !names.Contains(Names[i])) names.Add(Names[i]);
                }
                return string.Join(",", names);
            }
        }
    }
}
