/*
 * Holds login details: a user name that is trimmed and ignored when blank, a password stored
 * exactly as given, flags that record whether each was ever assigned, and a service-login switch.
 */
using System;

namespace LibDmsSvr20
{
	public class CCredentials
	{
        #region AUTO-GENERATED CLASS PROPERTIES
        private string msUserName = string.Empty;
		public string UserName
		{
			get
			{
				return msUserName;
			}
			set
			{
				// Blank or whitespace-only input is ignored and keeps the old name and flag; "
				// admin " is stored as "admin".
				if (value.Trim().Length != 0)
				{
					msUserName = value.Trim();
					mbUserNameSet = true;
				}
			}
		}
		private string msPassword = string.Empty;
		public string Password
		{
			get
			{
				return msPassword;
			}
			set
			{
				msPassword = value;
				mbPasswordSet = true;
			}
		}
		
		private bool mbUserNameSet;
		public bool IsPasswordSet
		{
			get
			{
				return mbPasswordSet;
			}
		}
		
		private bool mbPasswordSet;
		public bool IsUserNameSet
		{
			get
			{
				return mbUserNameSet;
			}
		}
		
		private bool mbServiceLogin;
		public bool ServiceLogin
		{
			get
			{
				return mbServiceLogin;
			}
			set
			{
				mbServiceLogin = value;
			}
		}
        #endregion
	}
}
