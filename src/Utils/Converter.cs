using System;

namespace Common.Utils
{
	/// <summary>
	/// Converts the cells of the data server's answer to the types that DataRequest asks for.
	/// </summary>
	public class Converter
	{
		/// <summary>
		/// null and DBNull give DBNull for a non-nullable value type and null otherwise. A DateTime
		/// is read from epoch milliseconds (a number, or a string of digits), as the server sends a
		/// java.sql.Timestamp.
		/// </summary>
		public static object Convert(object value, Type type)
		{
			var underlyingType = Nullable.GetUnderlyingType(type);
			if (value == null || value == DBNull.Value)
			{
				return type.IsValueType && underlyingType == null ? DBNull.Value : null;
			}
			type = underlyingType ?? type;
			if (type.Equals(typeof(DateTime)) && (value is long || value is double || value is string text && long.TryParse(text, out _)))
			{
				var startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
				return startTime.AddMilliseconds(System.Convert.ToDouble(value));
			}
			return System.Convert.ChangeType(value, type);
		}

		public static T Convert<T>(object value)
		{
			var result = Convert(value, typeof(T));
			return result == DBNull.Value ? default(T) : (T)result;
		}
	}
}
