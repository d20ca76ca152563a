// Stand-in for SQL Server: the T-SQL built-in functions the project's SQL calls, registered as SQLite
// functions (Mono.Data.Sqlite). Dates are held as ISO text 'yyyy-MM-dd HH:mm:ss.fff'.
// isnull/left/right cannot carry those names in SQLite (keywords): TSqlRewriter renames the calls to
// ifnull (SQLite's own), tsql_left and tsql_right. The datepart and type arguments arrive quoted.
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
                var d = Date(args[2], "dateadd");
                int n = (int)Math.Truncate(Convert.ToDouble(args[1], Inv));
                switch (Part(args[0]))
                {
                    case "year": case "yy": case "yyyy": d = d.AddYears(n); break;
                    case "quarter": case "qq": case "q": d = d.AddMonths(3 * n); break;
                    case "month": case "mm": case "m": d = d.AddMonths(n); break;
                    case "dayofyear": case "dy": case "y":
                    case "day": case "dd": case "d":
                    case "weekday": case "dw": case "w": d = d.AddDays(n); break;
                    case "week": case "wk": case "ww": d = d.AddDays(7 * n); break;
                    case "hour": case "hh": d = d.AddHours(n); break;
                    case "minute": case "mi": case "n": d = d.AddMinutes(n); break;
                    case "second": case "ss": case "s": d = d.AddSeconds(n); break;
                    case "millisecond": case "ms": d = d.AddMilliseconds(n); break;
                    default: throw new InvalidOperationException("dateadd: unknown datepart " + args[0]);
                }
                return FormatDate(d);
            }
        }

        [SqliteFunction(Name = "datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
        public sealed class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[1]) || IsNull(args[2])) return DBNull.Value;
                var a = Date(args[1], "datediff");
                var b = Date(args[2], "datediff");
                // SQL Server counts the datepart boundaries crossed between the two dates
                switch (Part(args[0]))
                {
                    case "year": case "yy": case "yyyy": return (long)(b.Year - a.Year);
                    case "quarter": case "qq": case "q": return (long)((b.Year * 4 + (b.Month - 1) / 3) - (a.Year * 4 + (a.Month - 1) / 3));
                    case "month": case "mm": case "m": return (long)((b.Year * 12 + b.Month) - (a.Year * 12 + a.Month));
                    case "dayofyear": case "dy": case "y":
                    case "day": case "dd": case "d": return (long)(b.Date - a.Date).TotalDays;
                    case "week": case "wk": case "ww": return (long)(WeekIndex(b) - WeekIndex(a));
                    case "hour": case "hh": return Ticks(b, TimeSpan.TicksPerHour) - Ticks(a, TimeSpan.TicksPerHour);
                    case "minute": case "mi": case "n": return Ticks(b, TimeSpan.TicksPerMinute) - Ticks(a, TimeSpan.TicksPerMinute);
                    case "second": case "ss": case "s": return Ticks(b, TimeSpan.TicksPerSecond) - Ticks(a, TimeSpan.TicksPerSecond);
                    case "millisecond": case "ms": return Ticks(b, TimeSpan.TicksPerMillisecond) - Ticks(a, TimeSpan.TicksPerMillisecond);
                    default: throw new InvalidOperationException("datediff: unknown datepart " + args[0]);
                }
            }

            static long Ticks(DateTime d, long unit) => d.Ticks / unit;
            // weeks start on Sunday (DATEFIRST 7); 0001-01-07 is a Sunday
            static long WeekIndex(DateTime d) => (long)Math.Floor((d.Date - new DateTime(1, 1, 7)).TotalDays / 7);
        }

        [SqliteFunction(Name = "datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
        public sealed class DatePart : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[1])) return DBNull.Value;
                return (long)PartOf(Part(args[0]), Date(args[1], "datepart"));
            }
        }

        internal static int PartOf(string part, DateTime d)
        {
            switch (part)
            {
                case "year": case "yy": case "yyyy": return d.Year;
                case "quarter": case "qq": case "q": return (d.Month - 1) / 3 + 1;
                case "month": case "mm": case "m": return d.Month;
                case "dayofyear": case "dy": case "y": return d.DayOfYear;
                case "day": case "dd": case "d": return d.Day;
                // SET DATEFIRST 7 (the us_english default): Sunday = 1 ... Saturday = 7
                case "weekday": case "dw": case "w": return (int)d.DayOfWeek + 1;
                // week 1 holds January 1st, weeks start on Sunday
                case "week": case "wk": case "ww": return (d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1;
                case "hour": case "hh": return d.Hour;
                case "minute": case "mi": case "n": return d.Minute;
                case "second": case "ss": case "s": return d.Second;
                case "millisecond": case "ms": return d.Millisecond;
                default: throw new InvalidOperationException("datepart: unknown datepart " + part);
            }
        }

        [SqliteFunction(Name = "year", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class Year : SqliteFunction
        {
            public override object Invoke(object[] args) => IsNull(args[0]) ? (object)DBNull.Value : (long)Date(args[0], "year").Year;
        }

        [SqliteFunction(Name = "month", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class Month : SqliteFunction
        {
            public override object Invoke(object[] args) => IsNull(args[0]) ? (object)DBNull.Value : (long)Date(args[0], "month").Month;
        }

        [SqliteFunction(Name = "day", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class Day : SqliteFunction
        {
            public override object Invoke(object[] args) => IsNull(args[0]) ? (object)DBNull.Value : (long)Date(args[0], "day").Day;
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
                    case "varchar": case "nvarchar": case "char": case "nchar": case "text": case "ntext":
                        {
                            string s = style.HasValue && TryDate(value, out var d) && !(value is long) && !(value is double)
                                ? DateStyle(d, style.Value) : Str(value);
                            if (length.HasValue && s.Length > length.Value) s = s.Substring(0, length.Value);
                            if (length.HasValue && (baseType == "char" || baseType == "nchar")) s = s.PadRight(length.Value);
                            return s;
                        }
                    case "int": case "bigint": case "smallint": case "tinyint":
                        {
                            if (value is long) return value;
                            if (value is double dv) return (long)Math.Truncate(dv);
                            var s = Str(value).Trim();
                            if (long.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, Inv, out var l)) return l;
                            throw new InvalidOperationException($"convert: conversion failed when converting '{s}' to {baseType}.");
                        }
                    case "decimal": case "numeric": case "money": case "float": case "real":
                        {
                            var dv = Convert.ToDouble(value is string s ? s.Trim() : value, Inv);
                            var parts = type.Contains("(") ? type.Substring(paren + 1).TrimEnd(')').Split(',') : new string[0];
                            if ((baseType == "decimal" || baseType == "numeric")) dv = Math.Round(dv, parts.Length > 1 ? int.Parse(parts[1], Inv) : 0, MidpointRounding.AwayFromZero);
                            if (baseType == "money") dv = Math.Round(dv, 4, MidpointRounding.AwayFromZero);
                            return dv;
                        }
                    case "datetime": case "smalldatetime": case "datetime2":
                        return FormatDate(Date(value, "convert"));
                    case "date":
                        return Date(value, "convert").ToString("yyyy-MM-dd", Inv);
                    case "bit":
                        return Convert.ToDouble(value, Inv) != 0 ? 1L : 0L;
                    default:
                        throw new InvalidOperationException("convert: type " + type + " is not handled by the SQL Server stand-in.");
                }
            }
        }

        internal static string DateStyle(DateTime d, int style)
        {
            switch (style)
            {
                case 20: case 120: return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
                case 21: case 25: case 121: return d.ToString(DateFormat, Inv);
                case 23: return d.ToString("yyyy-MM-dd", Inv);
                case 101: return d.ToString("MM/dd/yyyy", Inv);
                case 102: return d.ToString("yyyy.MM.dd", Inv);
                case 103: return d.ToString("dd/MM/yyyy", Inv);
                case 104: return d.ToString("dd.MM.yyyy", Inv);
                case 105: return d.ToString("dd-MM-yyyy", Inv);
                case 108: case 8: return d.ToString("HH:mm:ss", Inv);
                case 111: return d.ToString("yyyy/MM/dd", Inv);
                case 112: return d.ToString("yyyyMMdd", Inv);
                case 126: return d.ToString("yyyy-MM-ddTHH:mm:ss.fff", Inv);
                default: throw new InvalidOperationException("convert: date style " + style + " is not handled by the SQL Server stand-in.");
            }
        }

        // ---- strings ----

        [SqliteFunction(Name = "len", Arguments = 1, FuncType = FunctionType.Scalar)]
        public sealed class Len : SqliteFunction
        {
            // LEN ignores trailing spaces
            public override object Invoke(object[] args) => IsNull(args[0]) ? (object)DBNull.Value : (long)Str(args[0]).TrimEnd(' ').Length;
        }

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

        [SqliteFunction(Name = "newid", Arguments = 0, FuncType = FunctionType.Scalar)]
        public sealed class NewId : SqliteFunction
        {
            public override object Invoke(object[] args) => Guid.NewGuid().ToString().ToUpperInvariant();
        }
    }
}
