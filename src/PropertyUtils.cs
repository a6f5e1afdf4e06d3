/*
 * Turns a name into capitalized words using the current culture: "USER_NAME" becomes "User Name"
 * and then "UserName", while "userName" without underscores becomes "Username".
 */
using System;
using System.Linq;
using System.Globalization;

namespace Common
{
	public class PropertyUtils
	{
		/// <summary>
		/// 转驼峰命名
		/// </summary>
		/// <param name="name">需要转化的名称</param>
		public static String ToCamelCase(String name)
		{
			if (name.Contains("_"))
			{
				return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name.Replace("_", " ").ToLower()).Replace(" ", "");
			}
			else
			{
				return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name.ToLower());
			}
		}
	}
}
