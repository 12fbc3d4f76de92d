/*
 * Decrypts a service ticket, checks that the config file it names exists, then mounts a master
 * database context and answers password, logon, age and versioning policy questions against it.
 * StartService must succeed before any check or PolicyValue does real work; until then every check
 * returns 0 and PolicyValue returns "0". Policy values are loaded through CPolicyManager on the
 * first PolicyValue call and kept in moPolicies until StopService clears them and unmounts the
 * database. Most checks return 1 for pass, 0 for fail, and LIMIT_NOT_SET when the policy is off.
 */
using System;
using renvevex;
using dmsHelper;

namespace renvevex
{
    public class CPolicyManagementService
    {
        /// <summary>
        /// Gate for every public check; set only after the config file check passes and the master
        /// database is mounted.
        /// </summary>
        bool mbServiceStarted;
        private string msServiceTicket = String.Empty;
        private IPersistContext moPersistCtx;
        private CPolicies moPolicies;

        /// <summary>
        /// Returned by checks when their policy is off, and also the sentinel
        /// EnforceVersioningPolicy reads as "this object type has no limit of its own".
        /// </summary>
        const int LIMIT_NOT_SET = -1;
        /// <summary>
        /// Policy numbers at or below this are read as "no limit", so a missing policy, which
        /// PolicyValue turns into "0", switches the rule off.
        /// </summary>
        const int UNLIMITED = 0;

        public bool StartService(string psServiceTicket)
        {
            CKeyValueList oTicket = new CKeyValueList();

            // The decrypted text is a list of key=value pairs separated by "|", which the next
            // line parses.
            string lsTicketInfo = modSecurity.EncryptDecrypt(psServiceTicket, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER");

            oTicket.Load(lsTicketInfo, "|", "=");
            // A missing "configfile" key yields an empty path, so this fails too; on failure the
            // error is raised and the method returns false with nothing mounted and the started
            // flag still false.
            if (!basFileManagement.CheckIfFileExists(oTicket.GetValue("configfile", ""), FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_SERVICE_TICKET, "CPolicyManagementService:StartService");
                return false;
            }
            // The ticket must be stored before MountMasterDB, which passes msServiceTicket to
            // NullSession.
            msServiceTicket = psServiceTicket;
            MountMasterDB();
            mbServiceStarted = true;

            return true;
        }

        public bool StopService()
        {
            // Dropping the cache makes the next PolicyValue after a restart reload the policy
            // rows.
            moPolicies = null;
            UnmountMasterDB();
            mbServiceStarted = false;

            return false;
        }

        private void CacheSystemPolicyValues()
        {
            // Needs moPersistCtx to be mounted already; the Policies getter returns a new
            // collection over every row of tblPolicy.
            CPolicyManager oPolicyMgr = new CPolicyManager();
            oPolicyMgr.MasterDB = (CMasterDB)moPersistCtx;
            moPolicies = oPolicyMgr.Policies;
        }

        private void MountMasterDB()
        {
            // Mounting only when no context is held lets repeated StartService calls reuse the
            // same master database.
            if (moPersistCtx == null)
            {
                CSessionContext oContext = moddmsHelper.NullSession(msServiceTicket);
                moPersistCtx = oContext.MasterDB;
            }
        }

        private void UnmountMasterDB()
        {
            // The reference is cleared after unmounting so a later MountMasterDB builds a new
            // session instead of reusing an unmounted one.
            if (moPersistCtx != null)
            {
                ((CMasterDB)moPersistCtx).Unmount();
                moPersistCtx = null;
            }
        }

        public int EnforceMinPswLengthPolicy(string psNewPassword)
        {
            if (mbServiceStarted == false)
            {
                return 0;
            }

            int lOK = 0;
            // Example: with a minimum of 8, "abc123" (6 chars) gives 0 and "abcd1234" gives 1; a
            // policy of 0 or below gives -1.
            int lMinLength = System.Convert.ToInt32(PolicyValue(PolicyEnum.pMinPasswordLength));

            if (lMinLength <= UNLIMITED)
                lOK = LIMIT_NOT_SET;
            else if (psNewPassword.Length >= lMinLength)
                lOK = 1;
            else
                lOK = 0;

            return lOK;
        }

        public int EnforceMaxPswLengthPolicy(string psNewPassword)
        {
            if (mbServiceStarted == false)
            {
                return 0;
            }

            int lOK = 0;
            // Example: with a maximum of 16, a 20-char password gives 0 and a 12-char one gives 1.
            int lMaxLength = System.Convert.ToInt32(PolicyValue(PolicyEnum.pMaxPasswordLength));

            if (lMaxLength <= UNLIMITED)
                lOK = LIMIT_NOT_SET;
            else if (psNewPassword.Length <= lMaxLength)
                lOK = 1;
            else
                lOK = 0;

            return lOK;
        }

        public int EnforcePasswordRequiresNumberPolicy(string psNewPasword)
        {
            if (mbServiceStarted == false)
            {
                return 0;
            }

            int lOK = 0;
            // The stored value is parsed as an integer; any nonzero number turns the rule on.
            bool lbIsRequiresNumber = System.Convert.ToInt32(PolicyValue(PolicyEnum.pPasswordRequiresNumber)) == 0 ? false : true;
            // With the rule on, a null or empty password skips the loop and leaves lOK at 0, a
            // failure.
            if (lbIsRequiresNumber == false)
                lOK = LIMIT_NOT_SET;
            else if (!String.IsNullOrEmpty(psNewPasword))
            {
                foreach (char c in psNewPasword)
                {
                    // Char.IsDigit accepts any Unicode decimal digit, not only 0-9.
                    if (Char.IsDigit(c))
                    {
                        lOK = 1;
                        break;
                    }
                }
            }

            return lOK;
        }

        public int EnforcePasswordRequiresUpperCasePolicy(string psNewPasword)
        {
            if (mbServiceStarted == false)
            {
                return 0;
            }

            int lOK = 0;
            bool lbIsRequiresUpperCase = System.Convert.ToInt32(PolicyValue(PolicyEnum.pPasswordRequiresUpperCase)) == 0 ? false : true;
            if (lbIsRequiresUpperCase == false)
                lOK = LIMIT_NOT_SET;
            else if (!String.IsNullOrEmpty(psNewPasword))
            {
                foreach (char c in psNewPasword)
                {
                    // Char.IsUpper is Unicode-aware, so accented capitals such as "É" also count.
                    if (Char.IsUpper(c))
                    {
                        lOK = 1;
                        break;
                    }
                }
            }

            return lOK;
        }

        public int EnforcePasswordRequiresSymbolPolicy(string psNewPasword)
        {
            if (mbServiceStarted == false)
            {
                return 0;
            }

            int lOK = 0;
            bool lbIsRequiresSymbol = System.Convert.ToInt32(PolicyValue(PolicyEnum.pPasswordRequiresSymbol)) == 0 ? false : true;
            if (lbIsRequiresSymbol == false)
                lOK = LIMIT_NOT_SET;
            else
            {
                bool lbPasswordRequiresSymbol = false;
                if (!String.IsNullOrEmpty(psNewPasword))
                {
                    foreach (char c in psNewPasword)
                    {
                        // Anything that is neither a letter nor a digit counts as a symbol, so a
                        // space or "_" satisfies the rule: "abc def" passes.
                        if (Char.IsLetterOrDigit(c) == false)
                        {
                            lbPasswordRequiresSymbol = true;
                            break;
                        }
                    }
                }

                if (lbPasswordRequiresSymbol == false)
                    lOK = 0;
                else
                    lOK = 1;
            }

            return lOK;
        }

        public int EnforcePasswordRequiresAlphabetPolicy(string psNewPasword)
        {
            if (mbServiceStarted == false)
            {
                return 0;
            }

            int lOK = 0;
            bool lbIsRequiresAlphabet = System.Convert.ToInt32(PolicyValue(PolicyEnum.pPasswordRequiresAlphabet)) == 0 ? false : true;
            if (lbIsRequiresAlphabet == false)
                lOK = LIMIT_NOT_SET;
            else if (!String.IsNullOrEmpty(psNewPasword))
            {
                foreach (char c in psNewPasword)
                {
                    // Char.IsLetter accepts letters of any script, so one letter in any alphabet
                    // satisfies the rule.
                    if (Char.IsLetter(c))
                    {
                        lOK = 1;
                        break;
                    }
                }
            }

            return lOK;
        }

        /// <summary>
        /// Check if current authentication attempt is the last attempt before account is locked, comparing logonattempt + 1 with policy value - in which current attemtp t2 being considered
        /// </summary>
        public int EnforceMaxLogonAttempPolicy(Boolean pbAuthenticationFailed, int pilLogonAttempts, Boolean pbIsInSuperAdminRole)
        {
            if (mbServiceStarted == false)
            {
                return 0;
            }

            int lOK = 0;
            // Super admins and a policy of 0 or less give -1; a successful logon gives 2; a failed
            // one gives 0 while attempts+1 is under the limit and 1 when it equals it. Example
            // with a limit of 3: 1 prior attempt gives 2<3 and so 0, 2 prior attempts give 3==3
            // and so 1, and 3 prior attempts match neither branch and leave 0.
            int lMaxRetry = System.Convert.ToInt32(PolicyValue(PolicyEnum.pMaxLogonAttempts));
            if (lMaxRetry <= UNLIMITED || pbIsInSuperAdminRole)
                //no policy for max retry is set
                lOK = LIMIT_NOT_SET;
            else if (pbAuthenticationFailed == true)
            {
                if (pilLogonAttempts + 1 < lMaxRetry)
                    //not reach yet
                    lOK = 0;
                else if (pilLogonAttempts + 1 == lMaxRetry)
                    //user is locked after next retry
                    lOK = 1;
            }
            else
                lOK = 2;

            return lOK;
        }
        public int EnforcePasswordAgePolicy(DateTime pdPasswordLastModified, Boolean pbIsInSuperAdminRole)
        {
            if (mbServiceStarted == false)
            {
                return 0;
            }

            int lOK = 0;
            // Age is whole days since the change, truncated, plus one, measured against local
            // DateTime.Now. Example with a limit of 30: 29.5 days gives 29+1=30, not over 30, so 1
            // (still valid); 30.2 days gives 31, so 0 (expired).
            int lMaxPasswordAge = System.Convert.ToInt32(PolicyValue(PolicyEnum.pMaxPasswordAge));
            if (lMaxPasswordAge <= UNLIMITED || pbIsInSuperAdminRole)
                lOK = LIMIT_NOT_SET;
            else if (((int)(DateTime.Now - pdPasswordLastModified).TotalDays + 1) > lMaxPasswordAge)
                lOK = 0;
            else
                lOK = 1;

            return lOK;
        }

        public int EnforceFullAccessLICAsViewOnlyPolicy()
        {
            if (mbServiceStarted == false)
            {
                return 0;
            }

            int lOK = 0;
            // The stored value may be "True"/"False" in any case or an integer string, where
            // nonzero means on; a missing policy reads as "0" and gives 0, and text that is
            // neither makes Int32.Parse throw FormatException.
            string lValue = PolicyValue(PolicyEnum.pAllowNormalLICAsViewOnly);
            Boolean lbValue;
            if( Boolean.TryParse(lValue, out lbValue ))
                lOK = lbValue ? 1 : 0;
            else
                lOK = System.Convert.ToBoolean(Int32.Parse(lValue)) ? 1 : 0;

            return lOK;
        }

        public int EnforceVersioningPolicy(CDB poDB, int plObjVersionLimit)
        {
            //return 0--no version comtrol
            //return 1--global version control
            //return 2--object type specific version control
            //return 3--version limit not set or unlimited

            int lOK = 0;
            // When the object type has no limit (LIMIT_NOT_SET) the database-wide registry limit
            // applies and the result is 1, otherwise the type's own limit applies and the result
            // is 2; either limit being -1 or 0 then turns the result into 3. Examples: a type
            // limit of 5 gives 2, a type limit of 0 gives 3, and -1 with a registry value of 10
            // gives 1.
            int lVersionLimit = 0;

            // Checked first so no limit is read at all when versioning is off for this database.
            if (!poDB.IsFeatureEnabled(FeatureTypeEnum.Versioning))
            {
                //no version control
                lOK = 0;
                return lOK;
            }

            //check if versioning policy is set
            if (plObjVersionLimit == LIMIT_NOT_SET)
            {
                lVersionLimit = System.Convert.ToInt32(poDB.Registry.GetDBRegistryKey(DBRegKeysEnum.dbrkDBDocVersionLimit));
                lOK = 1;
            }
            else
            {
                lVersionLimit = plObjVersionLimit;
                lOK = 2;
            }

            if ((lVersionLimit == LIMIT_NOT_SET) || (lVersionLimit == UNLIMITED))
            {
                lOK = 3;
            }
            
            return lOK;
        }

        public string PolicyValue(PolicyEnum peSystemDefinedPolicy)
        {
            string lsPolicyValue = String.Empty;
            
            if (mbServiceStarted)
            {
                if (moPolicies == null)
                {
                    CacheSystemPolicyValues();
                }

                // Policies are keyed by the enum's integer value as text; a missing policy or an
                // empty value becomes "0", which every check reads as off, unlimited or false.
                if (moPolicies.Exist(((int)peSystemDefinedPolicy).ToString()))
                {
                    lsPolicyValue = moPolicies.Item(((int)peSystemDefinedPolicy).ToString()).PolicyValue.ToString;
                }

                lsPolicyValue = String.IsNullOrEmpty(lsPolicyValue) ? "0" : lsPolicyValue;
            }
            else
            {
                lsPolicyValue = "0";
            }

            return lsPolicyValue;
        }
    }
}
