using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace App
{
    /// <summary>
    /// Formats dates, durations, sizes and enum values for display.
    /// </summary>
    public static class DateFormats
    {
        /// <summary>
        /// The current culture's date format: long ("dddd, MMMM d, yyyy") or short ("M/d/yyyy").
        /// </summary>
        public static string GetDateFormat(bool longFormat)
        {
            DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
            return longFormat ? info.LongDatePattern : info.ShortDatePattern;
        }

        /// <summary>
        /// The current culture's date and time format (long or short date, with seconds).
        /// </summary>
        public static string GetDateTimeFormat(bool longFormat)
        {
            return GetDateTimeFormat(longFormat, true);
        }

        /// <summary>
        /// The current culture's date and time format; <paramref name="withSeconds"/> chooses the long or short time.
        /// </summary>
        public static string GetDateTimeFormat(bool longFormat, bool withSeconds)
        {
            DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
            return GetDateFormat(longFormat) + " " + (withSeconds ? info.LongTimePattern : info.ShortTimePattern);
        }

        /// <summary>
        /// The current culture's date and time format without seconds (long or short date).
        /// </summary>
        public static string TimeFormat(bool longFormat)
        {
            return GetDateTimeFormat(longFormat, false);
        }

        /// <summary>
        /// A duration as "2d 03:04:05" (days only when there are some).
        /// </summary>
        public static string FormatDuration(TimeSpan duration)
        {
            if (duration < TimeSpan.Zero)
            {
                duration = duration.Negate();
            }
            string time = string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", duration.Hours, duration.Minutes, duration.Seconds);
            return duration.Days > 0 ? string.Format(CultureInfo.InvariantCulture, "{0}d {1}", duration.Days, time) : time;
        }

        /// <summary>
        /// A size in bytes as "12.5 MB" (units of 1024).
        /// </summary>
        public static string FormatFileSize(long bytes)
        {
            return ToUserReadable(bytes, false);
        }

        /// <summary>
        /// A size in bytes as "12.5 MB"; <paramref name="decimalUnits"/> counts in 1000s rather than 1024s.
        /// </summary>
        public static string ToUserReadable(long bytes, bool decimalUnits)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
            double step = decimalUnits ? 1000d : 1024d;
            double size = bytes;
            int unit = 0;
            while (Math.Abs(size) >= step && unit < units.Length - 1)
            {
                size /= step;
                unit++;
            }
            return size.ToString(unit == 0 ? "0" : "0.#", CultureInfo.CurrentCulture) + " " + units[unit];
        }

        /// <summary>
        /// The text shown for an enum value: its [Description] when it has one, else its name split into words.
        /// </summary>
        public static string GetDisplayValue(Enum value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            if (field != null)
            {
                DescriptionAttribute description = field.GetCustomAttribute<DescriptionAttribute>();
                if (description != null && !string.IsNullOrEmpty(description.Description))
                {
                    return description.Description;
                }
            }
            StringBuilder sb = new StringBuilder(name.Length + 4);
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1]))
                {
                    sb.Append(' ');
                    c = char.ToLowerInvariant(c);
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
