/*
 * Login reply payload; GetToken reads only its token field after deserializing.
 */
using System;

namespace Common
{
	class User
	{
		public String account;
		public String password;
		public String organizationName;
		public String token;
	}
}
