using System;
using System.Globalization;

namespace cyleLio.Core.Extensions
{
    /// <summary>
    /// Date and time text for case files: sortable ISO 8601 in the invariant culture, which
    /// DateTime.Parse reads back under any culture.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static string ToStandardTimeString(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string ToStandardDateString(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
