using System;

namespace Daldevel.Utils
{
    /// <summary>
    /// Date helpers.
    /// </summary>
    public static class DateUtils
    {
        /// <summary>
        /// Midnight at the start of the day of <paramref name="date"/>.
        /// </summary>
        public static DateTime GetStartOfDay(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, 0, date.Kind);
        }

        /// <summary>
        /// The last instant (23:59:59.999) of the day of <paramref name="date"/>.
        /// </summary>
        public static DateTime GetEndOfDay(DateTime date)
        {
            return GetStartOfDay(date).AddDays(1).AddMilliseconds(-1);
        }
    }
}
