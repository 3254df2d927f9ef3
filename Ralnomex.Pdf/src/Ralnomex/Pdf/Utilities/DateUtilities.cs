using System;
using System.Globalization;

namespace Ralnomex.Pdf.Utilities
{
  /// <summary>
  /// Converts between PDF date strings and DateTimeOffset.
  /// </summary>
  internal static class DateUtilities
  {
    /// <summary>
    /// Null or empty gives null. Strings without the "D:" prefix go to DateTimeOffset.Parse with
    /// the invariant culture, which throws on bad input.
    /// </summary>
    public static DateTimeOffset? ConvertStringToDateTime(this string str)
    {
      if (string.IsNullOrEmpty(str))
      {
        return null;
      }

      DateTimeOffset dt;
      if (str.StartsWith("D:"))
      {
        int length = str.Length;

        int year = 0;
        int month = 1;
        int day = 1;
        int hour = 0;
        int min = 0;
        int sec = 0;

        int offHour = 0;
        int offMin = 0;
        char offSign = 'Z';

        // Fields are read only when the string is long enough. Month and day may be left out, as
        // in "D:2023", and then stay 1.
        if (length >= 6)
        {
          year = int.Parse(str.Substring(2, 4));
          if (length >= 8)
            month = int.Parse(str.Substring(6, 2));
          if (length >= 10)
            day = int.Parse(str.Substring(8, 2));

          if (length >= 16)
          {
            hour = int.Parse(str.Substring(10, 2));
            min = int.Parse(str.Substring(12, 2));
            sec = int.Parse(str.Substring(14, 2));

            // The offset hour needs 19 characters, e.g. "+05": hour at 17–18. Its minutes, as in
            // "+05'30", follow a separator at 19, at 20–21.
            if (length >= 19)
            {
              offSign = str[16];
              if (offSign != 'Z')
              {
                offHour = int.Parse(str.Substring(17, 2));
                if (length >= 22)
                  offMin = int.Parse(str.Substring(20, 2));
              }
            }
          }
        }

        // Month is clamped to 1–12, but day is not, so a day of 0 still throws.
        month = Math.Min(Math.Max(month, 1), 12);

        var dt2 = new DateTime(year, month, day, hour, min, sec);
        var offset = TimeSpan.Zero;
        if (offSign != 'Z')
        {
          offset = new TimeSpan(offHour, offMin, 0);
          if (offSign == '-')
          {
            offset = -offset;
          }
        }

        dt = new DateTimeOffset(dt2, offset);
      }
      else
      {
        dt = DateTimeOffset.Parse(str, CultureInfo.InvariantCulture);
      }

      return dt;
    }

    public static string ConvertDateTimeToString(this DateTimeOffset? dateTime)
    {
      // Writes "D:" then the digits and an offset such as "+05'30'", in the apostrophe form.
      return dateTime.HasValue ? dateTime.Value.ToString("\\D\\:yyyyMMddHHmmsszz") + dateTime.Value.Offset.ToString("\\'mm\\'") : null;
    }
  }
}
