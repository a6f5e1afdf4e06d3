/*
 * Checks a code against the comma-separated Permission application property by exact,
 * case-sensitive match. Spaces are not trimmed, and a missing property makes Regex.Split throw.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace Common
{
	public class UserPermition
	{
		public static Boolean HasPermition(String permitionCode)
		{
			var permissionText = System.Windows.Application.Current.Properties["Permission"] as String;

			var permissions = Regex.Split(permissionText, ",", RegexOptions.IgnoreCase).ToList();
			foreach(String permission in permissions)
			{
				if (permitionCode.Equals(permission))
				{
					return true;
				}
			}
			return false;
		}
	}
}
