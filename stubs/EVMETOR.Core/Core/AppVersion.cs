// Stands in for the maker's framework (EVMETOR.Core): the product version "M.MM.DD.R".
using System;
using System.Globalization;
using System.Linq;

namespace EVMETOR.Core
{
    /// <summary>
    /// A product version written "M.MM.DD.R" (e.g. "2.05.14.1"), also taken from assembly versions
    /// ("2.9.6.1"). The text carries the publish date: year 2016 + M, month MM, day DD (the 2.x
    /// upgrade packages sit in folder _2018). Versions order by (M, MM, DD, R), i.e. by publish
    /// date and then by release number.
    /// </summary>
    public class AppVersion : IComparable<AppVersion>
    {
        private const int BaseYear = 2016;
        private readonly int[] _parts;
        private readonly string _text;

        private AppVersion(string text, int[] parts)
        {
            _text = text;
            _parts = parts;
            PublishDate = ToPublishDate(parts);
        }

        public DateTime PublishDate { get; }

        /// <summary>
        /// The version written in text, or null when the text is not a version. With allowPartial,
        /// fewer than four parts are accepted and the missing ones count as 0; without it exactly
        /// four numeric parts are required.
        /// </summary>
        public static AppVersion TryParse(string version, bool allowPartial)
        {
            if (string.IsNullOrWhiteSpace(version)) return null;

            var text = version.Trim();
            var pieces = text.Split('.');
            if (pieces.Length > 4 || (!allowPartial && pieces.Length != 4)) return null;

            var parts = new int[4];
            for (int i = 0; i < pieces.Length; i++)
            {
                if (!int.TryParse(pieces[i], NumberStyles.None, CultureInfo.InvariantCulture, out parts[i])) return null;
            }
            return new AppVersion(text, parts);
        }

        private static DateTime ToPublishDate(int[] parts)
        {
            int year = BaseYear + parts[0];
            if (year > DateTime.MaxValue.Year) return DateTime.MaxValue.Date;
            // Month/day 0 (e.g. "1.0.0.0") count from the start of the year.
            var date = new DateTime(year, 1, 1);
            date = date.AddMonths(Math.Min(Math.Max(parts[1], 1), 12) - 1);
            int day = Math.Min(Math.Max(parts[2], 1), DateTime.DaysInMonth(date.Year, date.Month));
            return date.AddDays(day - 1);
        }

        public int CompareTo(AppVersion other)
        {
            if (other == null) return 1;
            for (int i = 0; i < 4; i++)
            {
                int c = _parts[i].CompareTo(other._parts[i]);
                if (c != 0) return c;
            }
            return 0;
        }

        private static int Compare(AppVersion a, AppVersion b)
        {
            if (ReferenceEquals(a, b)) return 0;
            if (a == (object)null) return -1;
            return a.CompareTo(b);
        }

        public static bool operator <(AppVersion a, AppVersion b) { return Compare(a, b) < 0; }
        public static bool operator >(AppVersion a, AppVersion b) { return Compare(a, b) > 0; }
        public static bool operator <=(AppVersion a, AppVersion b) { return Compare(a, b) <= 0; }
        public static bool operator >=(AppVersion a, AppVersion b) { return Compare(a, b) >= 0; }
        public static bool operator ==(AppVersion a, AppVersion b) { return Compare(a, b) == 0; }
        public static bool operator !=(AppVersion a, AppVersion b) { return Compare(a, b) != 0; }

        public override bool Equals(object obj)
        {
            var other = obj as AppVersion;
            return other != (object)null && CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            return _parts.Aggregate(17, (h, p) => h * 31 + p);
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
