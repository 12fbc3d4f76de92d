/*
 * Resolves a Windows or impersonated login to a user account from the account management service;
 * no Windows logon call is made here, and RequiresUserCredentials reports false. Init must supply
 * the account service before AuthenticateUser is called. Credentials arrive either directly or
 * wrapped in CImpersonateUser. The login name comes from the credentials or the process's Windows
 * identity, and the account is looked up in Active Directory mode. Impersonation and service
 * logins are settled by comparing names with the RSA-decrypted password field. Helper methods call
 * Windows APIs to look up an account's SID string or the signed-in user's domain.
 */
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DmsAdminTests")]

namespace renvevex
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class CWindowsAuthentication : IAuthenticationAdaptor
    {
        private const string SAMUSERNAME_SEPERATOR = @"\";
        private const int NO_ERROR = 0;
        /// <summary>
        /// Win32 error codes that GetAccountSid compares against.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 0x7a;
        private const int ERROR_INVALID_FLAGS = 0x3ec;
        private CAccountManagementService moAccountMgrSrv;

        /// <summary>
        /// Returns the account, or null when the lookup finds nothing, a check refuses, or an error
        /// has been raised.
        /// </summary>
        public CUserAccount AuthenticateUser(ICredentials poCredentials)
        {
            CUserAccount account = null;
            string userName = string.Empty;
            CCredentials credentials = null;
            CImpersonateUser impersonateUser = null;
            // For an impersonation, the wrapped credentials supply the name, password and service
            // flag.
            if (poCredentials is CImpersonateUser)
            {
                impersonateUser = (CImpersonateUser) poCredentials;
                credentials = (CCredentials) impersonateUser.Impersonate;
            }
            else
            {
                credentials = (CCredentials) poCredentials;
            }
            if (string.IsNullOrEmpty(credentials.UserName))
            {
                userName = string.Concat(new string[] { System.Environment.UserDomainName, @"\", System.Environment.UserName });
                if ((string.Compare(userName, credentials.UserName, true) != 0) && ((impersonateUser != null) && (impersonateUser.ImpersonatedBy == basRegEncrypt.DecryptRSAEx(credentials.Password, "<RSAKeyValue><Modulus>rxeZE2ieJYN/OtauR7u2D1xmSwcwt/AC7tQwHt4QXErk2g464DpEfpxVnqHeJRhyO/LtSAeyL4Iua5QVwWOVKrueHCWcrrB+lEsUISERItXygLRm4pdTsgezHX/qK/0GpyQeeqee/5HZc4Vb9y1aubZRqCiqTT0j9iMeDYShL6U=</Modulus><Exponent>Iw==</Exponent></RSAKeyValue>"))))
                {
                    userName = credentials.UserName;
                }
                // The process identity is looked up by its bare name when Windows resolves the
                // account (LookupAccountName gives its SID); an account it cannot map is looked
                // up as null.
                userName = (this.GetAccountSid(userName).Length == 0) ? null : this.ExtractUserName(userName);
            }
            else
            {
                // A supplied name is used as it is, or for an impersonation only when the
                // lowercased ImpersonatedBy equals the decrypted password. Otherwise the lookup is
                // given null.
                userName = null;
                if ((impersonateUser == null) || (impersonateUser.ImpersonatedBy.ToLower() == basRegEncrypt.DecryptRSAEx(credentials.Password, "<RSAKeyValue><Modulus>rxeZE2ieJYN/OtauR7u2D1xmSwcwt/AC7tQwHt4QXErk2g464DpEfpxVnqHeJRhyO/LtSAeyL4Iua5QVwWOVKrueHCWcrrB+lEsUISERItXygLRm4pdTsgezHX/qK/0GpyQeeqee/5HZc4Vb9y1aubZRqCiqTT0j9iMeDYShL6U=</Modulus><Exponent>Iw==</Exponent></RSAKeyValue>")))
                {
                    userName = credentials.UserName;
                }
            }
            CUserAccount userAccount = this.moAccountMgrSrv.GetUserAccount(userName, UserAuthenticationModeEnum.uaActiveDirectory);
            if (userAccount == null)
            {
                return account;
            }
            // Ordinary logins succeed unless the account is locked, in which case an error is
            // raised.
            if (!credentials.ServiceLogin)
            {
                if (userAccount.Locked)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.SYS_ERR_ACCOUNT_LOCKED, "CDmsEnterpriseAuthentication:AuthenticateUser ", new string[0]);
                    return account;
                }
                return userAccount;
            }
            // Service logins require UserType 1, require the account to be flagged Locked, and
            // require the decrypted password to equal the account's user name. Each failing rule
            // ends the method with null.
            if (userAccount.UserType != 1)
            {
                return null;
            }
            if (!userAccount.Locked)
            {
                modErrorHandling.RaiseError(modErrorNumbers.SYS_ERR_SERVICE_ACCOUNT_NOT_LOCKED, "CWindowsAuthentication:AuthenticateUser ", new string[0]);
                return account;
            }
            if (userAccount.UserName == basRegEncrypt.DecryptRSAEx(credentials.Password, "<RSAKeyValue><Modulus>rxeZE2ieJYN/OtauR7u2D1xmSwcwt/AC7tQwHt4QXErk2g464DpEfpxVnqHeJRhyO/LtSAeyL4Iua5QVwWOVKrueHCWcrrB+lEsUISERItXygLRm4pdTsgezHX/qK/0GpyQeeqee/5HZc4Vb9y1aubZRqCiqTT0j9iMeDYShL6U=</Modulus><Exponent>Iw==</Exponent></RSAKeyValue>"))
            {
                return userAccount;
            }
            modErrorHandling.RaiseError(modErrorNumbers.SYS_ERR_INVALID_USERNAME_OR_PASSWORD, "CWindowsAuthentication:AuthenticateUser ", new string[0]);
            return account;
        }

        public string AuthenticationType
        {
            get
            {
                return "Active Directory";
            }
        }

        /// <summary>
        /// Only the account service is kept; the policy service is not used.
        /// </summary>
        public void Init(CAccountManagementService poAccountMgrSrv, CPolicyManagementService poPolicyMgrSrv)
        {
            this.moAccountMgrSrv = poAccountMgrSrv;
        }

        [DllImport("advapi32.dll", CharSet=CharSet.None, ExactSpelling=false, SetLastError=true)]
        private static extern bool LookupAccountName([In] string lpSystemName, [In] string lpAccountName, [In, MarshalAs(UnmanagedType.LPArray)] byte[] Sid, [In, Out] ref uint cbSid, StringBuilder ReferencedDomainName, [In, Out] ref uint cchReferencedDomainName, [Out] out SID_NAME_USE peUse);
        [DllImport("advapi32", CharSet=CharSet.Auto, SetLastError=true)]
        private static extern bool ConvertSidToStringSid([MarshalAs(UnmanagedType.LPArray)] byte[] pSID, out IntPtr ptrSid);
        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);
        /// <summary>
        /// Returns the account's SID as a string, or an empty string when a lookup fails. The first
        /// LookupAccountName call passes empty buffers, so it fails with insufficient buffer or
        /// invalid flags and reports the sizes it needs. The second call then fills buffers of
        /// those sizes.
        /// </summary>
        private string GetAccountSid(string psUserName)
        {
            string sidString = string.Empty;
            byte[] sid = null;
            uint cbSid = 0;
            StringBuilder stringBuilder = new StringBuilder();
            uint capacity = (uint) stringBuilder.Capacity;
            SID_NAME_USE peUse;
            int lastWin32Error = NO_ERROR;
            if (!LookupAccountName(null, psUserName, sid, ref cbSid, stringBuilder, ref capacity, out peUse))
            {
                lastWin32Error = Marshal.GetLastWin32Error();
                if ((lastWin32Error == ERROR_INSUFFICIENT_BUFFER) || (lastWin32Error == ERROR_INVALID_FLAGS))
                {
                    sid = new byte[cbSid];
                    stringBuilder.EnsureCapacity((int) capacity);
                    lastWin32Error = NO_ERROR;
                    if (!LookupAccountName(null, psUserName, sid, ref cbSid, stringBuilder, ref capacity, out peUse))
                    {
                        lastWin32Error = Marshal.GetLastWin32Error();
                    }
                }
            }
            // A SID exists only if the lookup succeeded; the string that ConvertSidToStringSid
            // allocates is copied and then released with LocalFree.
            if (lastWin32Error == NO_ERROR)
            {
                IntPtr ptr;
                if (!ConvertSidToStringSid(sid, out ptr))
                {
                    lastWin32Error = Marshal.GetLastWin32Error();
                }
                else
                {
                    sidString = Marshal.PtrToStringAuto(ptr);
                    LocalFree(ptr);
                }
            }
            return sidString.Trim();
        }

        [DllImport("secur32.dll", CharSet=CharSet.Auto, SetLastError=true, ExactSpelling=false)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern int GetUserNameEx(int nameFormat, StringBuilder userName, ref uint userNameSize);
        public string GetUserDomain()
        {
            if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return string.Empty;
            }
            StringBuilder userName = new StringBuilder(0x400);
            uint userNameSize = (uint) userName.Capacity;
            if (GetUserNameEx((int) EXTENDED_NAME_FORMAT.NameSamCompatible, userName, ref userNameSize) != 0)
            {
                return userName.ToString().Split(@"\".ToCharArray())[0];
            }
            return userName.ToString().Trim();
        }

        private string ExtractUserName(string psSamUserName)
        {
            if (!psSamUserName.Contains(@"\"))
            {
                return psSamUserName;
            }
            return psSamUserName.Substring(psSamUserName.LastIndexOf(@"\") + 1);
        }

        public bool RequiresUserCredentials
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Name formats for GetUserNameEx; GetUserDomain passes NameSamCompatible.
        /// </summary>
        private enum EXTENDED_NAME_FORMAT
        {
            NameCanonical = 7,
            NameCanonicalEx = 9,
            NameDisplay = 3,
            NameFullyQualifiedDN = 1,
            NameSamCompatible = 2,
            NameServicePrincipal = 10,
            NameUniqueId = 6,
            NameUnknown = 0,
            NameUserPrincipal = 8
        }

        /// <summary>
        /// Receives the account kind from LookupAccountName; GetAccountSid does not inspect it.
        /// </summary>
        private enum SID_NAME_USE
        {
            SidTypeAlias = 4,
            SidTypeComputer = 9,
            SidTypeDeletedAccount = 6,
            SidTypeDomain = 3,
            SidTypeInvalid = 7,
            SidTypeUnknown = 8,
            SidTypeUser = 1,
            SidTypeWellKnownGroup = 5,
            SidTypeGroup = 2
        }
    }
}
