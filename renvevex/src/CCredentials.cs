/*
 * Carries a user name, password and service-login flag for a login. The user name is trimmed on
 * set unless it is null or empty, and IsServiceLogin is a read-only copy of ServiceLogin.
 */
using System;

namespace renvevex
{
	/// <summary>
	/// Summary description for Credentials.
	/// </summary>
	public class CCredentials : ICredentials
	{
		bool mbServiceLogin = false;
		string msUserName = String.Empty;
		string msPassword = String.Empty;

		public string UserName { get { return msUserName; } set { msUserName = String.IsNullOrEmpty(value) ? value : value.Trim(); } }
		public string Password { get { return msPassword; } set { msPassword = value; } }
		public bool ServiceLogin { get { return mbServiceLogin; } set { mbServiceLogin = value; } }
		public bool IsServiceLogin { get { return mbServiceLogin; } }
	}
}
