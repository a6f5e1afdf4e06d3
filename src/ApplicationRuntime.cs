/*
 * Keeps session values in one static dictionary that every caller shares, with string properties
 * for the Account, Password, Token and Permission keys. Each setter adds or overwrites its key, so
 * code writing through Environment changes what these properties return.
 */
using System.Collections.Generic;

namespace Common
{
	public class ApplicationRuntime
	{
		public static Dictionary<string,object> _environment = new Dictionary<string, object>();

		public static Dictionary<string, object> Environment { get { return _environment; } }

		public static string Account
		{
			get
			{
				object account;
				// TryGetValue leaves account null when the key is absent, and the as cast also
				// gives null when a non-string value was stored under the key.
				Environment.TryGetValue("Account", out account);
				return account as string;
			}
			set
			{
				Environment["Account"] = value;
			}
		}

		public static string Password
		{
			get
			{
				object password;
				Environment.TryGetValue("Password", out password);
				return password as string;
			}
			set
			{
				Environment["Password"] = value;
			}
		}
		public static string Token
		{
			get
			{
				object token;
				Environment.TryGetValue("Token", out token);
				return token as string;
			}
			set
			{
				Environment["Token"] = value;
			}
		}
		public static string Permission
		{
			get
			{
				object permission;
				Environment.TryGetValue("Permission", out permission);
				return permission as string;
			}
			set
			{
				Environment["Permission"] = value;
			}
		}
	}
}
