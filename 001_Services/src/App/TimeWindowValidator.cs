using System;
using System.Collections.Generic;
using System.Globalization;

namespace App
{
    /// <summary>
    /// Checks the time windows an entry or a data source may be used in.
    /// </summary>
    /// <remarks>
    /// A window is written "days;from-to": days as a comma-separated list of day names or numbers (0 = Sunday)
    /// or ranges ("Mon-Fri"), hours as "HH:mm-HH:mm" (a "to" before "from" crosses midnight). Several windows
    /// are separated by '|'. An empty text allows any time.
    /// </remarks>
    public static class TimeWindowValidator
    {
        /// <summary>
        /// True when <paramref name="now"/> falls inside both the entry's and the data source's windows.
        /// </summary>
        /// <param name="entryWindows">Windows of the entry (empty: any time).</param>
        /// <param name="dataSourceWindows">Windows of the data source (empty: any time).</param>
        /// <param name="now">The time to check.</param>
        /// <param name="isUtc">True when <paramref name="now"/> is UTC and must be brought to local time first.</param>
        public static bool IsCurrentTimeInside(string entryWindows, string dataSourceWindows, DateTime now, bool isUtc)
        {
            DateTime local = isUtc || now.Kind == DateTimeKind.Utc ? now.ToLocalTime() : now;
            return IsInside(entryWindows, local) && IsInside(dataSourceWindows, local);
        }

        private static bool IsInside(string windows, DateTime time)
        {
            if (string.IsNullOrWhiteSpace(windows))
            {
                return true;
            }
            foreach (string window in windows.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (IsInsideWindow(window.Trim(), time))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsInsideWindow(string window, DateTime time)
        {
            string[] parts = window.Split(';');
            string days = parts.Length > 1 ? parts[0] : string.Empty;
            string hours = parts.Length > 1 ? parts[1] : parts[0];
            if (parts.Length == 1 && hours.IndexOf(':') < 0)
            {
                days = hours;
                hours = string.Empty;
            }
            if (!string.IsNullOrWhiteSpace(days) && !ParseDays(days).Contains(time.DayOfWeek))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(hours))
            {
                return true;
            }
            string[] range = hours.Split('-');
            TimeSpan from;
            TimeSpan to;
            if (range.Length != 2 || !TimeSpan.TryParse(range[0].Trim(), CultureInfo.InvariantCulture, out from) || !TimeSpan.TryParse(range[1].Trim(), CultureInfo.InvariantCulture, out to))
            {
                return false;
            }
            TimeSpan current = time.TimeOfDay;
            return from <= to ? current >= from && current <= to : current >= from || current <= to;
        }

        private static HashSet<DayOfWeek> ParseDays(string text)
        {
            HashSet<DayOfWeek> result = new HashSet<DayOfWeek>();
            foreach (string item in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] range = item.Split('-');
                DayOfWeek first;
                DayOfWeek last;
                if (!ParseDay(range[0], out first))
                {
                    continue;
                }
                last = first;
                if (range.Length == 2 && !ParseDay(range[1], out last))
                {
                    continue;
                }
                for (int day = (int)first; ; day = (day + 1) % 7)
                {
                    result.Add((DayOfWeek)day);
                    if (day == (int)last)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        private static bool ParseDay(string text, out DayOfWeek day)
        {
            text = text.Trim();
            int number;
            if (int.TryParse(text, out number) && number >= 0 && number <= 6)
            {
                day = (DayOfWeek)number;
                return true;
            }
            foreach (DayOfWeek value in Enum.GetValues(typeof(DayOfWeek)))
            {
                if (text.Length >= 2 && value.ToString().StartsWith(text, StringComparison.OrdinalIgnoreCase))
                {
                    day = value;
                    return true;
                }
            }
            day = DayOfWeek.Sunday;
            return false;
        }
    }
}
