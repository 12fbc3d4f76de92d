/*
 * Holds one user's session state. Activate resolves a logon ticket to a logon-session row, loads
 * the user account through the account service, stamps its licence access type, builds a ticket
 * from the inactivity-timeout policy, and hands all of it to its own Deserialize to fill the
 * fields. Deserialize is the single place that changes state: the argument type picks a full load,
 * impersonation, reverting to self or invalidation. Activate must run before MasterDB, Ticket or
 * WhoAmI hold anything useful, and Deactivate clears everything, the cache included. A
 * case-insensitive ordered cache is kept per session for objects reused across calls.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using dmsHelper;

namespace renvevex
{
	/// <summary>
	/// The SessionContext object model.
	/// </summary>
	/// <remarks>
	///   This sessioncontext object models the user session on IDMS.
	///   It provides the caller with the Session information.
	/// </remarks>
	public class CSessionContext : ISerializable, ICache
	{
		#region Private variables
		private const int BLOCK_SIZE = 500;

		/// <summary>The locale id of the installed operating system</summary>
		private int mlLcid;
		/// <summary>Locale string of the user</summary>
		private string msLocale = String.Empty;

		/// <summary>Sessioncontext information timezoneid</summary>
		private string msTZID = String.Empty;
		/// <summary>Sessioncontext information timezone</summary>
		private tzTimezone moTimeZone;

		/// <summary>The configFolder</summary>
		private string msConfigFolder = String.Empty;
		/// <summary>The current status of the session</summary>
		private SessionstateEnum meSessionState = SessionstateEnum.Invalid;

		/// <summary>The ApplicationName</summary>
		private string msAppName = String.Empty;
		/// <summary>The ApplicationType</summary>
		private AppTypeEnum meAppType;

		/// <summary>The MasterDB object patched during the init() call</summary>
		private CMasterDB moMasterDB = null;

		/// <summary>The license ticket</summary>
		/// <remarks>This ticket object represents the license of the user</remarks>
		private CTicket moTicket;

		/// <summary>The inpersonated user</summary>
		private CUserAccount moWhoAmI;
		/// <summary>The original user</summary>
		private CUserAccount moSelf = null;

		/// <summary>First day of the week</summary>
		private WeekDayEnum meFirstDayOfWeek;

		/// <summary>Sessioncontext log file parameters</summary>
		private LogOptions moLogOptions;

		/// <summary>The sessioncontext-specific ordered dictionary cache</summary>
		private OrderedDictionary moCache;

		/// <summary>The master database used</summary>
		private CDBConnector moMasterDBConnector;

		/// <summary>The name of the tenant to which the contents pertain (Applies to MFM only)</summary>
		private string msTenantName = String.Empty;
		#endregion

		#region constructors
		/// <summary>Instantiate the instance on CSessionContext</summary>
		/// <remarks>Other than firing up the ordered dictionary cache pool and the default log options, there are no other details that are of importance.</remarks>
		public CSessionContext()
		{
			// A new context starts with an empty cache, no saved original user and the Invalid
			// state; only a later load through Deserialize makes it usable.
			moCache = new OrderedDictionary();
			moSelf = null;
			meSessionState = SessionstateEnum.Invalid;
			moLogOptions = new LogOptions(false);
			msTenantName = String.Empty;
		}
		#endregion

		#region Properties
		/// <summary>Get and set the day of the week, Sunday being the first day of the week</summary>
		/// <value>%WeekDayEnum is one of the %Weekday enumeration.</value>
		public WeekDayEnum firstdayofweek
		{
			get { return (meFirstDayOfWeek); }
			set { meFirstDayOfWeek = value; }
		}

		/// <summary>Get timezone of the user</summary>
		/// <value>%tzTimezone</value>
		public tzTimezone TZ
		{
			get
			{
				return moTimeZone;
			}
		}
			
		/// <summary>Gets or sets timezone id of the user</summary>
		/// <value>A string containing the name of the timezone id of the user.</value>
		/// <remarks>The timezoneID defines the timezone that the user is in.</remarks>
		public string TZID
		{
			get { return (msTZID); }
			// Setting a new id drops the stored timezone object, so TZ doesn't hand back an object
			// that belongs to the old id.
			set { msTZID = value; moTimeZone = null;}
		}

		/// <summary>Get the entirety of the IDMS system installed on the domain</summary>
		/// <value>
		///    <para>A <see cref="T:AppTypeEnum">AppTypeEnum</see> that
		///     defines the application server setting.</para>
		///    <para> One of<see cref="T:AppTypeEnum">AppTypeEnum</see> values. System default applies. </para>
		/// </value>
		public AppTypeEnum AppType
		{
			get { return (meAppType); }
		}

		/// <summary>Gets the application settings</summary>
		/// <value>A <c>string</c> value containing the application settings.</value>
		public string AppName
		{
			get { return (msAppName); }
		}

		/// <summary>Get the simplified locale information of the tenant, country, or the operating system</summary>
		/// <value>A <c>string</c> that represents the locale of the user.</value>
		public string Locale
		{
			get
			{
				// Locale is looked up again only when the current instance LCID differs from the
				// one seen last. mlLcid starts at 0, so the first read normally does the lookup.
				// The locale copied from app settings in Deserialize leaves mlLcid untouched, so
				// that value is replaced on the next read whenever the LCID differs from the
				// remembered one.
				int llcid = modErrorHandling.GetCurrentInstanceLCID();
				if (mlLcid != llcid)
				{
					msLocale = modErrorHandling.GetLocaleFromLCID(llcid);
					mlLcid = llcid;
				}
				return(msLocale);
			}
		}

		/// <summary>Get the Configfodler from the AppSetting Class</summary>
		/// <value>A <c>String</c> that represents the path to the config folder</value>
		public string ConfigFolder
		{
			get { return (msConfigFolder); }
		}

		/// <summary>Get the value of the LogOptions class</summary>
		/// <value>The value of the %LogOptions class coming from the AppSetting class.</value>
		public LogOptions LogOptions
		{
			get { return (moLogOptions); }
		}

		/// <summary>Return the IDMS Ticket of the user</summary>
		/// <value>A <c>%CTicket</c> object, which represents the Connectionticket of the user.</value>
		/// <remarks>This will contain all information which are related to the user license</remarks>
		public CTicket Ticket
		{
			get { return (moTicket); }
		}

		/// <summary>Return the account of the user who is currently using the IDMS application</summary>
		/// <value>The value of the process's <c>%CUserAccount</c> object.</value>
		public CUserAccount WhoAmI
		{
			get { return (moWhoAmI); }
		}

		/// <summary>Get the connection information to the Master database of the tenant</summary>
		/// <value>A <c>%CMasterDB</c> class that represents the database context of the Master database.</value>
		/// <remarks>This object contains the information to connect to the DBMS of the tenant being logged into</remarks>
		public CMasterDB MasterDB
		{
			get
			{
				// Built on first read and mounted with the connector stored by the
				// CLoadSessionArgs load, so read this only after Activate has set that connector.
				if (moMasterDB == null)
				{
					moMasterDB = new CMasterDB();
					moMasterDB.Mount(moMasterDBConnector, this);
				}
				return moMasterDB;
			}
		}
		
		/// <summary>Gets the tenant name that applies to the contents of the otherr properties</summary>
		/// <value>A <c>string</c> value that represents the tenant name.</value>
		/// <remarks>
		///		When this object is used in MFM, the other properties contain content that applies to the 
		///		tenant represented by this property.
		/// </remarks>
		public string TenantName
		{
			get { return (msTenantName); }
			set { msTenantName = value; } 
		}
		#endregion Properties

		#region Methods
		/// <summary>Get the Ticket ID of the currently user in a marshalled format</summary>
		/// <returns>Always <c>String.Empty</c>.</returns>
		public string MarshalSessionPtr()
		{
			return(String.Empty);
		}

		/// <summary>Unmarshals the marshalsessionptr string and authenticate whether it is a valid connection.</summary>
		/// <param name="psSessionPtr">Comes from the MarshalSessionPtr method.</param>
		/// <param name="psAppID">Not used.</param>
		/// <param name="poAppSettings">The appsetting object.</param>
		/// <returns><c>False</c>, not yet implemented.</returns>
		public bool UnMarshalSessionPtr(string psSessionPtr, string psAppID, CAppSettings poAppSettings)
		{
			return false;
		}

		/// <summary>Get the session context object after a successfull logon</summary>
		/// <returns>
		///   <para> <c>True</c> = Success  </para>
		///   <para> <c>False</c> = Failure </para>
		/// </returns>
		/// <remarks>
		///		First the method retrieves the ServiceTicket by looking at the appsetting class.
		///		Then connects to the Master database.
		///		Gets the logon session of the ticket from the tblLogonSession table.
		///		Once the ID is gotten, call %AccountManagementService in order to gather the information of the user itself.
		///		After all informations are gotten, it loads the data to the said SessionContextObject.
		/// </remarks>
		public bool Activate(string psTicketID, CAppSettings poAppSettings)
		{
			CLoadAccessTypeArg lozLoadAccessTypeArg;
			CLoadTicketArgs lozLoadTicketArgs;
			CLoadSessionArgs lozLoadSessionArgs;
			CAccountManagementService lozAccountManagementService;
			IPersistContext lozPersistCtx;
			CConnectedUser lozLoginSession;
			string lsServiceTicket;
			ISerializable lozTicket;
			CUserAccount lozUserAccount;
			int liTimeout;
			bool lbRetVal = false;

			//Validate arguments
			if (string.IsNullOrEmpty(psTicketID))
			{
				// An empty or null ticket ID reports error 8484 and returns false before any
				// database work; lbRetVal stays false on every failure path.
				lbRetVal = false;
				modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_SESSION_TOKEN, "CSessionContext:Activate ");
				return lbRetVal;
			}
			// The service ticket opens a session-less master DB context, used here only for the
			// logon-session lookup. The same service ticket later starts the account and policy
			// services.
			lsServiceTicket = moddmsHelper.GetServiceTicket(poAppSettings.ConfigFolder, poAppSettings.SecurityDBConnector);
			lozPersistCtx = moddmsHelper.NullSession(lsServiceTicket).MasterDB;
			lozLoginSession = LogonSessionByID(psTicketID, lsServiceTicket, lozPersistCtx);

			if (lozLoginSession == null)
			{
				//Try again with the reversed ticket ID
				char[] lastChars = psTicketID.ToCharArray();
				Array.Reverse(lastChars);
				lozLoginSession = LogonSessionByID(new string(lastChars), lsServiceTicket, lozPersistCtx);
			}
				
			if(lozLoginSession == null)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_SESSION_TOKEN, "CSessionContext:Activate");
				return lbRetVal;
			}

			lozAccountManagementService = new CAccountManagementService();
			lozAccountManagementService.StartService(lsServiceTicket);
			// The account is fetched by the user ID taken from the logon-session row, and the
			// service is stopped right after this one call.
			lozUserAccount = lozAccountManagementService.GetUserAccountByID(lozLoginSession.LogonUser.ID);
			lozAccountManagementService.StopService();

			//Load the user accesstype
			lozLoadAccessTypeArg = new CLoadAccessTypeArg();
			// The licence type allotted to the session becomes an access type and is pushed into
			// the account before the account is stored in the session.
			lozLoadAccessTypeArg.AccessType = moddmsHelper.GetAllocatedAccessType(lozLoginSession.AllotedLicenseType);
			((ISerializable)lozUserAccount).Deserialize(lozLoadAccessTypeArg);

			//Load the tiem out value
			lozTicket = new CTicket();
			lozLoadTicketArgs = new CLoadTicketArgs();
			CPolicyManagementService lozPolicyService = new CPolicyManagementService();
			lozPolicyService.StartService(lsServiceTicket);
			// The policy value is converted to an int and used unchanged as the ticket validity;
			// only the polling interval is clamped below.
			liTimeout = Convert.ToInt32(lozPolicyService.PolicyValue(PolicyEnum.pInactivityTimeout));
			lozLoadTicketArgs.TicketValidity = liTimeout;
			//The polling interval is the inactivity timeout, limited to 1-5 minutes;
			//any other value falls back to 5 minutes.
			lozLoadTicketArgs.TicketID = psTicketID;

			// Worked values: a timeout of 3 gives 3, while 0, -1 or 20 all give 5.
			if(liTimeout <=0 || liTimeout > 5)
			{
				lozLoadTicketArgs.PollingInterval = 5;
			}
			else
			{
				lozLoadTicketArgs.PollingInterval = liTimeout;
			}
			// Issue and renewal times come from the logon-session row. The access type is derived
			// from the same allotted licence type as for the account, so ticket and account agree.
			lozLoadTicketArgs.TicketIssuedOn = lozLoginSession.SessionStartedOn;
			lozLoadTicketArgs.TicketRenewedOn = lozLoginSession.RenewedOn;
			lozLoadTicketArgs.AccessType = moddmsHelper.GetAllocatedAccessType(lozLoginSession.AllotedLicenseType);
			lozLoadTicketArgs.ServiceTicket = lsServiceTicket;
			lozTicket.Deserialize(lozLoadTicketArgs);
			lozPolicyService.StopService();
			//Load the session context object
			lozLoadSessionArgs = new CLoadSessionArgs();
			lozLoadSessionArgs.AppSettings = poAppSettings;
			//CTicket is the connection ticket of the user
			//CTicket(lozTicket) is loaded from CLoadTicketArgs
			lozLoadSessionArgs.Ticket = (CTicket)lozTicket;
			//Our user has already the complete access type in this step
			lozLoadSessionArgs.UserAccount = lozUserAccount;
			//The data from CLoadSessionArgs is loaded to CSessionContext
			((ISerializable) this).Deserialize(lozLoadSessionArgs);
			// Reaching this point always returns true. The fields were set by the CLoadSessionArgs
			// branch of Deserialize, which also puts the session in RevertToself.
			return true;
		}

		/// <summary>Looks up the logon session of the given ticket ID.</summary>
		/// <param name="psTickectID">The ticket ID to look for.</param>
		/// <param name="psServiceTicket">The service ticket.</param>
		/// <param name="poPersistCtx">The context of the IDMS session.</param>
		/// <returns>The connected user of the ticket, or <c>null</c> if no logon session was found.</returns>
		private CConnectedUser LogonSessionByID(string psTickectID, string psServiceTicket, IPersistContext poPersistCtx)
		{
			CConnectedUser lozConnectedUser = null;
			CPassThroughQuery lozQuery = new CPassThroughQuery();
			char[] chars = psTickectID.ToCharArray();
			// The ticket ID is embedded through the adaptor's DBStringW with a length argument of
			// 255. The join adds the user's name as UserIDName to the session columns.
			lozQuery.SQL = "SELECT tblLogonSession.*,tblUsers.UserName AS UserIDName " +
								"FROM tblLogonSession INNER JOIN tblUsers " +
								"ON tblLogonSession.UserID = tblUsers.UserID " +
								"WHERE TicketID = " +
								poPersistCtx.Adaptor().DBStringW(new string(chars), false, 255);

			DataTable lrs = poPersistCtx.Execute(lozQuery);
			// Only the first matching row is used. No row, or a null table, gives null, which
			// Activate treats as an unknown ticket.
			if (lrs != null && lrs.Rows.Count > 0)
			{
				lozConnectedUser = new CConnectedUser();
				CLoadFromDataset lozArgs = new CLoadFromDataset();
				lozArgs.Fields = lrs.Rows[0];
				((ISerializable)lozConnectedUser).Deserialize(lozArgs);
			}
			return(lozConnectedUser);
		}

		/// <summary>Invalidates the session when the user logs off.</summary>
		/// <returns>The ticket ID of the user</returns>
		public string Deactivate()
		{
			// The ticket ID must be read before the invalid-session load, because that load sets
			// moTicket to null. After this call the cache is null too, so Add, Exist,
			// GetCacheItem, Remove and Reset can't be used on this instance.
			string sTicketID = moTicket.TicketID;

			//Now kill CSessionContext
			CLoadInvalidSessionArg lozArg = new CLoadInvalidSessionArg();
			((ISerializable)this).Deserialize(lozArg);

			return sTicketID;
		}

		/// <summary>Add item to the ordered dictionary cache</summary>
		/// <param name="poCacheItem">The cache item, which also contains the name</param>
		/// <returns>Number of ordered dictionary cache</returns>
		/// <remarks>Cache the data that will be used frequently. (eg. AccountManagementservice.)</remarks>
		public int Add(ICacheItem poCacheItem)
		{
			// Keys are stored lower-cased, so "Users" and "users" share one entry. A repeated key
			// replaces the item in place and keeps its position in the order. The result is the
			// entry count after the add, e.g. 3 when a new key joins two existing entries.
			if (!Exist(poCacheItem.Key))
			{
				moCache.Add(poCacheItem.Key.ToLower(), poCacheItem);
			}
			else
			{
				moCache[poCacheItem.Key.ToLower()] = poCacheItem;
			}
			return moCache.Count;
		}

		/// <summary>Determines if an item exist in the cache.</summary>
		/// <param name="psKey">The instance of the ordered dictionary cache</param>
		/// <returns>
		///   <c>True</c> if already exist, <c>False</c> if doesn't exist</returns>
		public bool Exist(string psKey)
		{
			// Lower-casing matches the way Add stores keys, so lookups ignore case.
			return (moCache.Contains(psKey.ToLower()));
		}

		/// <summary>Get the instance of the cache item from the cache manager</summary>
		/// <param name="psKey">The name of the cacheitem</param>
		/// <returns>The instance of the cacheitem from the cache manager</returns>
		public ICacheItem GetCacheItem(string psKey)
		{
			// A key with no entry gives null, since the OrderedDictionary indexer returns null for
			// a missing key.
			return (ICacheItem)moCache[psKey.ToLower()];
		}

		/// <summary>Remove the cache item</summary>
		/// <param name="psKey">The name of the cacheitem</param>
		public void Remove(string psKey)
		{
			int liIndex = 0;
			int liCount = 0;

			// Walks the items in insertion order, counting positions from 1, and stops at the
			// first item whose own Key equals psKey, compared lower-cased as Add stores keys. If
			// the third item matches, liCount is 3 and RemoveAt(2) drops it; with no match the
			// cache is left unchanged.
			foreach(ICacheItem loCache in moCache.Values)
			{
				liCount++;
				if (loCache.Key.ToLower() == psKey.ToLower())
				{
					liIndex = liCount;
					break;
				}
			}

			if (liIndex > 0)
			{
				moCache.RemoveAt(liCount -1);
			}
		}

		/// <summary>Wipes all cache data</summary>
		public void Reset()
		{
			moCache.Clear();
		}

		/// <summary>Implementation of ISerializable.Deserialize</summary>
		/// <param name="poArgument">The Session Context arguments. Depends on the LoadSessionArgs</param>
		/// <remarks>This method loads itself from the parameter poArgument. And loads SessionState, ImpersonateUser
		///  and InvalidSession in the database context.
		///  On InvalidSession it will destroy all the cached information.
		///  For all if conditions, it is based on the type of poArgument.
		/// </remarks>
		void ISerializable.Deserialize(IArguments poArgument)
		{
			// The argument's runtime type chooses the branch; any other argument type is ignored
			// and leaves the state as it was.
			if (poArgument is CLoadSessionArgs)
			{
				// A full load copies settings, ticket and account in and always ends in
				// RevertToself, with WhoAmI set to the loaded account.
				CLoadSessionArgs lozArgs=(CLoadSessionArgs)poArgument;
				CAppSettings lozAppSettings = lozArgs.AppSettings;
				msConfigFolder = lozAppSettings.ConfigFolder;
				moLogOptions = lozAppSettings.LogOptions;
				msAppName = lozAppSettings.AppName;
				meAppType = lozAppSettings.AppType;
				msLocale = lozAppSettings.Locale;				
				moMasterDBConnector = lozAppSettings.SecurityDBConnector;
				moTicket = lozArgs.Ticket;
				moWhoAmI = lozArgs.UserAccount;
				meSessionState = SessionstateEnum.RevertToself;
				msTenantName = lozAppSettings.TenantName;
			}
			else if (poArgument is CLoadSessionStateArgs)
			{
				// Reverting acts only while impersonating: the saved original account goes back to
				// WhoAmI and the saved copy is cleared. In any other state nothing changes.
				if (meSessionState == SessionstateEnum.Impersonate)
				{
					moWhoAmI = moSelf;
					moSelf = null;
					meSessionState = SessionstateEnum.RevertToself;
				}
			}
			else if (poArgument is CLoadImpersonateArgs)
			{
				CLoadImpersonateArgs lozArgs = (CLoadImpersonateArgs)poArgument;
				// The original user is saved only when coming from RevertToself. Impersonating
				// again while already impersonating replaces WhoAmI but keeps the first original
				// for the revert, and from the Invalid state nothing is saved.
				if (meSessionState == SessionstateEnum.RevertToself)
				{
					moSelf = moWhoAmI;
				}
				moWhoAmI=lozArgs.ImpersonateUser;
				meSessionState = SessionstateEnum.Impersonate;
			}
			else if (poArgument is CLoadInvalidSessionArg)
			{
				// Invalidation unmounts the master DB if it was built; drops ticket, both users,
				// cache, connector and timezone; and returns the state to Invalid.
				msConfigFolder = String.Empty;
				if (moMasterDB != null)
				{
					moMasterDB.Unmount();
					moMasterDB = null;
				}
				moTicket = null;
				moWhoAmI = null;
				moSelf = null;
				this.moCache = null;
				this.moMasterDBConnector = null;
				this.moTimeZone = null;
				meSessionState = SessionstateEnum.Invalid;
			}
		}

		/// <summary>This method is not applicable for this object.</summary>
		/// <returns>ReturnValue = <c>String.Empty</c></returns>
		string ISerializable.Serialize()
		{
			return(String.Empty);
		}

		#endregion
	}
}
