/*
 * WPF value converter between date values and text. Convert formats a DateTime, or a string of
 * milliseconds since 1970, using the ConverterParameter as the format and yyyy-MM-dd HH:mm:ss when
 * it is blank. ConvertBack parses text back into a DateTime. Both directions swallow errors,
 * giving null forward and DBNull.Value backward.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Common.Converters
{
    public class DateTimeConverter : System.Windows.Data.IValueConverter
    {
        private string DefaultFormat = @"yyyy-MM-dd HH:mm:ss";

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null && value != DBNull.Value && value is DateTime)
			{
				DateTime time = (DateTime)value;
				// January 1 of year 1, the default DateTime value, displays as empty instead of as
				// a date.
				if (time.Year == 1 && time.Month == 1 && time.Day == 1)
				{
					return null;
				}
				return time.ToString(string.IsNullOrWhiteSpace(parameter as string) ? DefaultFormat : parameter as string);
			}
			else if (value is string)
			{
				try
				{
					var theTime = long.Parse(value.ToString());

					// The epoch is shifted to local time before the offset is added, so "86400000"
					// shows one day past the local epoch.
					var startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
					var time = startTime.AddMilliseconds(theTime);
					if (time.Year == 1 && time.Month == 1 && time.Day == 1)
					{
						return null;
					}
					return time.ToString(string.IsNullOrWhiteSpace(parameter as string) ? DefaultFormat : parameter as string);
				}
				catch (Exception)
				{
					return null;
				}
			}
			else
			{
				return null;
			}

		}


		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				var dateTimeFormat = new DateTimeFormatInfo();
				dateTimeFormat.FullDateTimePattern = string.IsNullOrWhiteSpace(parameter as string) ? DefaultFormat : parameter as string;
				// A format given as the parameter is parsed exactly, so a day-first pattern keeps its order.
				if (!string.IsNullOrWhiteSpace(parameter as string))
				{
					return DateTime.ParseExact(Convert.ToString(value), dateTimeFormat.FullDateTimePattern, dateTimeFormat);
				}
				// Without a parameter the looser Convert.ToDateTime is used, and a null value
				// yields DateTime.MinValue here instead of DBNull.
				return Convert.ToDateTime(value, dateTimeFormat);
			}
			catch (Exception)
			{
				return DBNull.Value;
			}
		}

	}
}
