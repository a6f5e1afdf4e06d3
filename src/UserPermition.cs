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
			var ss = System.Windows.Application.Current.Properties["Permission"] as String;

			var Permission = Regex.Split(ss, ",", RegexOptions.IgnoreCase).ToList();
			foreach(String gene in Permission)
			{
				if (permitionCode.Equals(gene))
				{
					return true;
				}
			}
			return false;
		}
	}
}
