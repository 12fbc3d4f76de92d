/*
 * Reads the product's license key file and turns it into a typed set of registration options. Read
 * first picks the key file, either the registered key or an evaluation key, then SetLICStructValue
 * decrypts it, loads it as key/value pairs and fills RegOps. The properties and methods below only
 * read RegOps or the loaded pair list. Until Read runs they return the evaluation defaults that
 * InitializeVariable set in the constructor.
 */
using System;
using System.IO;
using System.Reflection;


namespace renvevex
{
	public class CRegInfo
	{
		/// <summary>
		/// Holds every parsed license option in one value. CreateInstance gives the string fields
		/// an empty value instead of null.
		/// </summary>
		private struct RegistrationOptionsType
		{
			//License/Registration information
			public bool RegisteredCopy;
			public int KeyVersion;
			public bool FixedUsers;
			public int FullAccessLicenses;
			public int ViewOnlyLicenses;
			public RegUserModeEnum RegUserMode;
			public int EditionType;
			public string EditionText;
			public string RegistrationText;
			public DatabaseChoiceEnum DatabaseChoice;
			public SecurityFrameworkEnum SecurityFramework;
			public bool StorageFolders;
			public bool UseADF;
			public bool BatchAddition;
			public bool BatchImport;
			public bool AuditEvents;
			public bool DocumentCheckInOut;
			public bool DocumentVersioning;
			public bool DocumentEncryption;
			public bool WebScanModule;
			
			public string Language;
			public string ProductType;
			public DateTime KeyDate;

			public bool ShowLicenseDetails;
			public string SubscriptionTitle;
			public int SubscriptionType;
			public DateTime SubscriptionStartDate;
			public DateTime SubscriptionEndDate;
			public int SubscriptionPeriod;

			public int KeyValidityPeriod;
			public DateTime KeyExpiryDate;
			public bool TimeLimitedKey;


			public static RegistrationOptionsType CreateInstance()
			{
				RegistrationOptionsType result = new RegistrationOptionsType();
				result.EditionText = string.Empty;
				result.RegistrationText = string.Empty;
				result.Language = string.Empty;
				result.ProductType = string.Empty;
				result.SubscriptionTitle = string.Empty;
				return result;
			}

		}

		/// <summary>
		/// Upper bound, in days, on key validity and subscription period for an unregistered
		/// (evaluation) key.
		/// </summary>
		private const int MAX_ALLOWED_TRIAL_PERIOD = 60;
		/// <summary>
		/// Keys at or above this version carry keyvalidityperiod and keyexpirydate. Older keys have
		/// their time limit derived from the subscription fields.
		/// </summary>
		private const int SDK_CURRENT_LIC_KEY_VERSION_2800 = 2800;
		private const int SDK_CURRENT_LIC_KEY_VERSION = 2800;
		/// <summary>
		/// Keys with a lower keyver are rejected in SetLICStructValue.
		/// </summary>
		private const string SDK_COMPATABLE_LIC_KEY_VERSION = "2700"; 
		private const string TRIAL_VERSION = "Evaluation Version";

		private enum RegKeyType
		{
			Registry = 0,
			RegKeyFile = 1,
			DefaultKeyFile = 2
		}

		private enum RegUserModeEnum
		{
			umNone = 0,
			umSingleUser = 1,
			umMultiUser = 2
		}

		private enum DatabaseChoiceEnum
		{
			dcNone = 0,
			dcAccess = 1,
			dcAll = 2
		}

		private enum SecurityFrameworkEnum
		{
			sfWithoutFramework = 0,
			sfWithFramework = 1
		}

		/// <summary>
		/// Shared state. It is filled by InitializeVariable, overwritten by SetLICStructValue, and
		/// read by all public members.
		/// </summary>
		private RegistrationOptionsType RegOps = RegistrationOptionsType.CreateInstance();
		private string CmdLineLanguage = string.Empty;
		private string LanguagePrefix = string.Empty;
		private string mEvaluationKeyFileName = string.Empty;

		private string mConfigFolder = string.Empty;

		/// <summary>
		/// Set by GetLicFileName, and chooses the decryption routine in SetLICStructValue.
		/// </summary>
		private RegKeyType mRegKeyType;
		/// <summary>
		/// True only when the registered key file was found. Copied into RegOps.RegisteredCopy and
		/// used to decide whether the trial caps apply.
		/// </summary>
		private bool mRegistered;

		/// <summary>
		/// Raw pairs from the last parsed key, replaced on each parse. ExtendedInfo looks up names
		/// here that have no typed field.
		/// </summary>
		private CKeyValueList moKVList;

		public CRegInfo()
		{

			InitializeVariable();

			moKVList = new CKeyValueList();
		}
		/// <summary>
		/// The folder is stored before GetLicFileName runs, because that method builds its
		/// candidate paths from mConfigFolder.
		/// </summary>
		public void Read(string psConfigFolderPath)
		{
			mConfigFolder = psConfigFolderPath;

			//Get the proper key file reference
			string sLICKeyFileName = GetLicFileName();
			if (!(string.IsNullOrEmpty(sLICKeyFileName)) && (sLICKeyFileName.Trim().Length == 0) )
				return;

			//Pass the proper key file to be decrypted
			SetLICStructValue(sLICKeyFileName);
		}

		/// <summary>
		/// Sets the evaluation defaults used when no key has been parsed or parsing stops early.
		/// SubscriptionPeriod -1 makes the end date one day before the start.
		/// </summary>
		private void InitializeVariable()
		{
			RegOps.RegisteredCopy = false;
			RegOps.KeyVersion = SDK_CURRENT_LIC_KEY_VERSION;
			RegOps.FullAccessLicenses = 0; //Initialize to Zero
			RegOps.FixedUsers = false;
			RegOps.ViewOnlyLicenses = 0; //Initialize to Zero
			RegOps.RegUserMode = RegUserModeEnum.umMultiUser;
			RegOps.EditionType = 0;
			RegOps.EditionText = TRIAL_VERSION;
			RegOps.RegistrationText = TRIAL_VERSION;
			RegOps.SecurityFramework = SecurityFrameworkEnum.sfWithoutFramework;
			RegOps.DatabaseChoice = DatabaseChoiceEnum.dcAccess;
			RegOps.StorageFolders = false;
			RegOps.UseADF = false;
			RegOps.BatchAddition = false;
			RegOps.BatchImport = false;
			RegOps.DocumentEncryption = false;
			RegOps.DocumentCheckInOut = false;
			RegOps.DocumentVersioning = false;
			RegOps.AuditEvents = false;
			RegOps.WebScanModule = false;


			RegOps.KeyDate = DateTime.Today;

			RegOps.ShowLicenseDetails = true;
			RegOps.SubscriptionTitle = null;
			RegOps.SubscriptionType = 0;
			RegOps.SubscriptionStartDate = modDateTime.UTCNow();
			RegOps.SubscriptionPeriod = -1;
			RegOps.SubscriptionEndDate = modDateTime.UTCNow().AddDays(RegOps.SubscriptionPeriod);

			RegOps.KeyValidityPeriod = -1;
			RegOps.KeyExpiryDate = DateTime.Parse("12:00:00 AM"); 
			RegOps.TimeLimitedKey = false;


			RegOps.Language = Language;

			LanguagePrefix = RegOps.Language;

            mEvaluationKeyFileName = "sys.gxs";
		}
		/// <summary>
		/// Search order: the registered key in the config folder, then the evaluation key in the
		/// config folder, then the evaluation key beside the running assembly. Error 61441 is
		/// raised when none exists. Both fallback cases are marked DefaultKeyFile and leave
		/// mRegistered false.
		/// </summary>
		private string GetLicFileName()
		{
			string sConfigFile = string.Empty;
			mRegistered = false;

			//if Key File is Present
			sConfigFile = mConfigFolder + "\\" + "reg.lc2";
			if (!(basFileManagement.CheckIfFileExists(sConfigFile))) //New Key i.e. reg.lc2
			{
				sConfigFile = mConfigFolder + "\\" + mEvaluationKeyFileName; //sys.gxs
					
				if (!(basFileManagement.CheckIfFileExists(sConfigFile))) //Default Eval Key i.e. sys.gxs
				{
					sConfigFile = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + mEvaluationKeyFileName; //sys.gxs
						
					if (!(basFileManagement.CheckIfFileExists(sConfigFile)))
					{
						modErrorHandling.RaiseError(61441, "CRegInfo:GetLicFileName ");
					}
				}
				mRegKeyType = RegKeyType.DefaultKeyFile;
			}
			else
			{
				mRegistered = true;
				mRegKeyType = RegKeyType.RegKeyFile;
			}
			return sConfigFile;
		}
		private void SetLICStructValue(string psLICKeyFileName)
		{
			string sLIC = string.Empty;

			if (string.IsNullOrEmpty(psLICKeyFileName))
			{
				mRegistered = false;
				return;
			}

			// Evaluation keys and registered keys use different decryption routines. The
			// registered key is RSA-decrypted with the embedded public key XML.
			if (mRegKeyType == RegKeyType.DefaultKeyFile)
			{
				sLIC = basRegEncrypt.DecryptSysDLL(psLICKeyFileName);
			}
			else if (mRegKeyType == RegKeyType.RegKeyFile)
			{
				sLIC = basRegEncrypt.DecryptRSA(psLICKeyFileName, "<RSAKeyValue><Modulus>LICENSE_PUBLIC_KEY_MODULUS_PLACEHOLDER</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
			}
			else if (mRegKeyType == RegKeyType.Registry)
			{
                sLIC = string.Empty;
			}

			RegOps.RegisteredCopy = mRegistered;

			// Prefixing "keyver=" puts the text before the first ';' of the decrypted key under
			// the name keyver, with ';' separating pairs and '=' splitting name from value.
			// Convert.ToInt32 throws FormatException if a numeric field holds non-numeric text.
			moKVList = new CKeyValueList();
			moKVList.Load("keyver=" + sLIC, ";", "=");
			RegOps.KeyVersion = Convert.ToInt32(moKVList.GetValue("keyver", "0"));

			//Do Not process if the key file is older than compatable version
			if (RegOps.KeyVersion < Convert.ToInt32(SDK_COMPATABLE_LIC_KEY_VERSION))
			{
				// On this early return everything except RegisteredCopy and KeyVersion keeps its
				// default.
				modErrorHandling.RaiseError(61444, "CRegInfo:SetLICStructValue");
				return;
			}

			RegOps.KeyDate = DecodeRegKeyDate(moKVList.GetValue("keydate", "00000000"));
			RegOps.ProductType = moKVList.GetValue("producttype", "0");
			RegOps.FixedUsers = Convert.ToInt32(moKVList.GetValue("fixedusers", "0")) != 0;
			RegOps.FullAccessLicenses = Convert.ToInt32(moKVList.GetValue("fullaccess", "0"));
			RegOps.ViewOnlyLicenses = Convert.ToInt32(moKVList.GetValue("viewonly", "0"));
			RegOps.EditionType = Convert.ToInt32(moKVList.GetValue("edition", 0.ToString()));
			RegOps.EditionText = moKVList.GetValue("editiontext", TRIAL_VERSION);
			RegOps.Language = moKVList.GetValue("language", "0");
			RegOps.RegistrationText = moKVList.GetValue("regname", "");

            RegOps.SubscriptionTitle = moKVList.GetValue("subscriptiontext", "");
			RegOps.SubscriptionType = Convert.ToInt32(moKVList.GetValue("subscriptiontype", 0.ToString()));
			RegOps.SubscriptionStartDate = DecodeRegKeyDate(moKVList.GetValue("subscriptionstartdate", "00000000"));
			RegOps.SubscriptionEndDate = DecodeRegKeyDate(moKVList.GetValue("subscriptionenddate", "00000000"));
			RegOps.SubscriptionPeriod = Convert.ToInt32(moKVList.GetValue("subscriptionperiod", "0"));

			if (RegOps.KeyVersion >= SDK_CURRENT_LIC_KEY_VERSION_2800)
			{
				RegOps.KeyValidityPeriod = Convert.ToInt32(moKVList.GetValue("keyvalidityperiod", (-1).ToString()));
				RegOps.KeyExpiryDate = DecodeRegKeyDate(moKVList.GetValue("keyexpirydate", "00000000"));

				// The key counts as time limited if it gives either a validity period or an expiry
				// date. An absent date decodes to OLE date 0, which is what the ToOADate checks
				// test. Whichever value is missing is derived from the other and KeyDate; for
				// example, an expiry 45 days after KeyDate gives a period of 45.
				if ((RegOps.KeyValidityPeriod != -1) || (RegOps.KeyExpiryDate.ToOADate() != 0))
				{
					RegOps.TimeLimitedKey = true;

					if (RegOps.KeyExpiryDate.ToOADate() == 0)
					{
						RegOps.KeyExpiryDate = RegOps.KeyDate.AddDays(RegOps.KeyValidityPeriod);
					}
					else
					{
						RegOps.KeyValidityPeriod = Convert.ToInt32((RegOps.KeyExpiryDate - RegOps.KeyDate).TotalDays);
					}

					// Unregistered keys are capped: a 90-day validity becomes 60, and the expiry
					// moves to KeyDate plus 60. The subscription is then aligned to the key limit.
					if (!mRegistered)
					{
						if (RegOps.KeyValidityPeriod > MAX_ALLOWED_TRIAL_PERIOD)
						{
							RegOps.KeyValidityPeriod = MAX_ALLOWED_TRIAL_PERIOD;
							RegOps.KeyExpiryDate = RegOps.KeyDate.AddDays(RegOps.KeyValidityPeriod);
						}

						RegOps.SubscriptionPeriod = RegOps.KeyValidityPeriod;
						RegOps.SubscriptionEndDate = RegOps.KeyExpiryDate;
					}
				}
				else
				{
					RegOps.TimeLimitedKey = false;
					RegOps.KeyValidityPeriod = -1;
					RegOps.KeyExpiryDate = DecodeRegKeyDate("00000000");
				}
			}
			else
			{
				RegOps.TimeLimitedKey = false;
				RegOps.KeyValidityPeriod = -1;
				RegOps.KeyExpiryDate = DecodeRegKeyDate("00000000");

				//The license key is time limited, if the subscription type is TRIAL
				if (RegOps.SubscriptionType == 0)
				{
					RegOps.TimeLimitedKey = true;

					if (!mRegistered)
					{
						if (RegOps.SubscriptionPeriod > MAX_ALLOWED_TRIAL_PERIOD)
						{
							RegOps.SubscriptionPeriod = MAX_ALLOWED_TRIAL_PERIOD;
						}

						if (RegOps.SubscriptionPeriod <= 0)
						{
							RegOps.SubscriptionPeriod = Convert.ToInt32((RegOps.SubscriptionEndDate - RegOps.SubscriptionStartDate).TotalDays);

							if (RegOps.SubscriptionPeriod > MAX_ALLOWED_TRIAL_PERIOD)
							{
								RegOps.SubscriptionPeriod = MAX_ALLOWED_TRIAL_PERIOD;
							}
						}
						else
						{
							RegOps.SubscriptionEndDate = RegOps.SubscriptionStartDate.AddDays(RegOps.SubscriptionPeriod);
						}

						RegOps.KeyValidityPeriod = RegOps.SubscriptionPeriod;
						RegOps.KeyExpiryDate = RegOps.SubscriptionEndDate;
					}
					else
					{
						// For registered keys only one of the two limit values is set here.
						// KeyExpiryDate stays at the zero date when the period is not positive.
						if (RegOps.SubscriptionPeriod <= 0)
						{
							RegOps.KeyValidityPeriod = Convert.ToInt32((RegOps.SubscriptionEndDate - RegOps.SubscriptionStartDate).TotalDays);
						}
						else
						{
							RegOps.KeyExpiryDate = RegOps.SubscriptionStartDate.AddDays(RegOps.SubscriptionPeriod);
						}
					}
				}
			}

			// A final step on every path. A positive period overrides the end date (start + 30
			// days for a period of 30), and otherwise the period is derived from the two dates.
			if (RegOps.SubscriptionPeriod <= 0)
			{
				RegOps.SubscriptionPeriod = Convert.ToInt32((RegOps.SubscriptionEndDate - RegOps.SubscriptionStartDate).TotalDays);
			}
			else
			{
				RegOps.SubscriptionEndDate = RegOps.SubscriptionStartDate.AddDays(RegOps.SubscriptionPeriod);
			}

			RegOps.RegUserMode = RegUserModeEnum.umMultiUser;

			// Single-user mode needs exactly one full-access license together with view-only -1.
			// Any other counts mean multi-user.
			if (RegOps.FullAccessLicenses == 1 && RegOps.ViewOnlyLicenses == -1)
			{
				RegOps.RegUserMode = RegUserModeEnum.umSingleUser;
			}
			RegOps.ShowLicenseDetails = Convert.ToInt32(moKVList.GetValue("showlicensedetails", "0")) != 0;
            RegOps.SecurityFramework = ((Convert.ToInt32(moKVList.GetValue("security", "0")) == 0) ? SecurityFrameworkEnum.sfWithoutFramework : SecurityFrameworkEnum.sfWithFramework);
            
            RegOps.StorageFolders = Convert.ToInt32(moKVList.GetValue("storagefolders", "0")) != 0;
			RegOps.UseADF = Convert.ToInt32(moKVList.GetValue("adf", "0")) != 0;
			RegOps.BatchAddition = Convert.ToInt32(moKVList.GetValue("batchaddition", "0")) != 0;
			RegOps.BatchImport = Convert.ToInt32(moKVList.GetValue("batchimport", "0")) != 0;
			RegOps.AuditEvents = Convert.ToInt32(moKVList.GetValue("auditevents", "0")) != 0;
			RegOps.DocumentCheckInOut = Convert.ToInt32(moKVList.GetValue("doccheckinout", "0")) != 0;
			RegOps.DocumentVersioning = Convert.ToInt32(moKVList.GetValue("docversioning", "0")) != 0;
			RegOps.DocumentEncryption = Convert.ToInt32(moKVList.GetValue("docencryption", "0")) != 0;
			RegOps.WebScanModule = Convert.ToInt32(moKVList.GetValue("webscan", "0")) != 0;
			LanguagePrefix = RegOps.Language;

		}

		public bool ShowLICCount
		{
			get { return RegOps.ShowLicenseDetails; }
		}

		public DateTime KeyDate
		{
			get { return RegOps.KeyDate; }
		}

		public int FullAccessUserCount
		{
			get { return RegOps.FullAccessLicenses; }
		}

		/// <summary>
		/// Returns full-access plus view-only counts (5 + 3 = 8) only when the key sets fixedusers.
		/// Otherwise it returns 0.
		/// </summary>
		public int FixedUserCount
		{
			get
			{
				int iUserCount = 0;
				if (RegOps.FixedUsers)
				{
					iUserCount = RegOps.FullAccessLicenses + RegOps.ViewOnlyLicenses;
				}
				else
				{
					iUserCount = 0;
				}
				return iUserCount;
			}
		}

		public int ViewOnlyUserCount
		{
			get { return RegOps.ViewOnlyLicenses; }
		}

		public string LicenceTo
		{
			get { return RegOps.RegistrationText; }
		}

		public string ProductEdition
		{
			get { return RegOps.EditionText; }
		}

		public string Language
		{
			get { return RegOps.Language; }
		}

		public string ProductName
		{
			get { return "globodox"; }
		}

		public string DBExtension
		{
			get { return "gxdb"; }
		}

		public int EditionType
		{
			get { return RegOps.EditionType; }
		}
		public string EditionTitle
		{
			get { return RegOps.EditionText; }
		}

		public int SubscriptionType
		{
			get { return RegOps.SubscriptionType; }
		}

		public int SubscriptionTitle
		{
			get { return Convert.ToInt32(RegOps.SubscriptionTitle); }
		}

		public DateTime SubscriptionStartDate
		{
			get { return RegOps.SubscriptionStartDate; }
		}

		public DateTime SubscriptionEndDate
		{
			get { return RegOps.SubscriptionEndDate; }
		}

		/// <summary>
		/// The cast truncates the elapsed days. With a period of 30, 10 elapsed days leave 20,
		/// while 31 elapsed days give -1 and the method returns 0. A start date in the future makes
		/// the result exceed the period, which is also reported as 0.
		/// </summary>
		public int SubscriptionDaysLeft()
		{
			int iSubscriptionDaysLeft = 0;

			int iSubPeriod = RegOps.SubscriptionPeriod - (int)(modDateTime.UTCNow() - RegOps.SubscriptionStartDate).TotalDays;

			if (iSubPeriod > 0 && iSubPeriod <= RegOps.SubscriptionPeriod)
			{
				iSubscriptionDaysLeft = iSubPeriod;
			}

			return iSubscriptionDaysLeft;
		}

		public int SubscriptionPeriod()
		{
			return RegOps.SubscriptionPeriod;
		}
		/// <summary>
		/// Checks the days-left value, which SubscriptionDaysLeft already limits to the range 1 to
		/// the period, so any value outside that range counts as expired.
		/// </summary>
		public bool SubscriptionExpired()
		{
			int iDaysLeft = SubscriptionDaysLeft();
			return (iDaysLeft <= 0 || iDaysLeft > RegOps.SubscriptionPeriod);
		}

		public bool IsRegisteredCopy()
		{
			return (RegOps.RegisteredCopy);
		}

		/// <summary>
		/// Two names are answered from RegOps: timelimitedkey as "-1" or "0", and expirydate as
		/// text. Any other name is looked up in the loaded pairs. If activedirectory, draftmode,
		/// webclient or workflow are absent, they give "1" only when EditionType is 2.
		/// </summary>
		public string ExtendedInfo(string psName)
		{
			string result = string.Empty;
			if (psName.ToLower() == "timelimitedkey")
			{
				result = (RegOps.TimeLimitedKey == true ? -1 : 0).ToString();
			}
			else if (psName.ToLower() == "expirydate")
			{
				result = RegOps.KeyExpiryDate.ToString();
			}
			else
			{
				result = moKVList.GetValue(psName, "");

				if (string.IsNullOrEmpty(result))
				{
					if (psName.ToLower() == "activedirectory" || psName.ToLower() == "draftmode" || psName.ToLower() == "webclient" || psName.ToLower() == "workflow")
					{
						result = ((RegOps.EditionType == 2) ? "1" : "0");
					}
				}
			}
			return result;

		}

		/// <summary>
		/// Expects eight digits: four for the year, two for the month and two for the day. The
		/// sentinel "00000000" maps to OLE date 0, which callers test as "no date". Other input
		/// that is too short or out of range throws from Substring or the DateTime constructor.
		/// </summary>
		private DateTime DecodeRegKeyDate(string psEncodedDate)
		{
			DateTime result = DateTime.FromOADate(0);
			if (psEncodedDate == "00000000")
			{
				result = DateTime.FromOADate(0);
			}
			else
			{
				result = new DateTime(Convert.ToInt32(psEncodedDate.Substring(0, 4)),
									   Convert.ToInt32(psEncodedDate.Substring(4, 2)),
									   Convert.ToInt32(psEncodedDate.Substring(6, 2)));
			}
			return result;
		}
	}
}
