/*
 * Runs a lookup query through a persistence context and serves the resulting rows as CElement
 * objects by row position, string key, label or value, or by walking them with an enumerator. It
 * also reads and writes single audit-trail rows and defines the component's exception type. CEnum
 * runs its Filter query lazily on first access through Load and keeps the DataTable it gets back.
 * Each lookup builds a fresh CElement, while enumeration reuses one shared CElement that every
 * MoveNext reloads from the next row. Init must run before any access so the context exists.
 * CAuditRecord is marked dirty by its Set methods, filled from a DataRow by Load, and written by
 * Insert as one SQL INSERT inside a transaction on its context.
 */
using System;

using System.Data;
using System.Reflection;
using System.Collections;
using FluentFTP;
using Renrato.Sdk.Base;
using SystemConfiguration = System.Configuration;
namespace renvevex
{
	/// <summary>
	/// Reports Item as the type's default member through reflection, so late-bound callers can
	/// reach Item without naming it.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	public class CEnum: IEntityIterator, dmsHelper.IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
	{
		#region Private fields

		/// <summary>
		/// Set by Init; Load runs the Filter query through it.
		/// </summary>
		private dmsHelper.IPersistContext moPersistCtx;

		private dmsHelper.DependencyTypeEnum meDependencyType;
		private int mlReferenceID;
		private bool mbCacheObject;

		private dmsHelper.IQuery moQuery;
		/// <summary>
		/// The one element that enumeration reloads row by row. Current and CurrentItem always
		/// return this same instance, so a caller that keeps a reference sees its contents change
		/// after each MoveNext.
		/// </summary>
		private dmsHelper.IPersistData moElement;

		/// <summary>
		/// Shared load argument for enumeration: Init sets Cache and ObjectSpaceID once, and
		/// MoveNext swaps Fields for each row.
		/// </summary>
		private CLoadFromDataset moLoadArgument;

		/// <summary>
		/// Row count from the last Load, or 0 when the query gave no table.
		/// </summary>
		private int mObjCount;
		/// <summary>
		/// False until Load gets a table; the Filter setter clears it so the next access runs the
		/// query again.
		/// </summary>
		private bool mbDatasetLoaded;

		/// <summary>
		/// Zero-based index of the next row to load, with -1 meaning finished. The constructor's
		/// value of 0 is set again by Reset, which GetEnumerator and IEntityIterator.Reset both
		/// call.
		/// </summary>
		private int miIndex;
		
		/// <summary>
		/// Table from the last query run; null until a query has returned one.
		/// </summary>
		private System.Data.DataTable mrsEelement;		


		private string msObjectSpaceID = String.Empty;
		#endregion  // Privates

		public CEnum()
		{
			moLoadArgument = new CLoadFromDataset();
			moElement = new CElement();
			mObjCount = 0;
			mbDatasetLoaded = false;

			miIndex = 0;
		}

		public bool Exist(int piIndexKey)
		{
			if(mbDatasetLoaded != true)
				Load();

			// After the lazy load, the key check is handed to moddmsHelper against the cached
			// table, using IgnoreAndContinue as the error mode.
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsEelement, ErrorModeEnum.IgnoreAndContinue);
		}

		public bool Exist(System.String psIndexKey)
		{
			if(mbDatasetLoaded != true)
				Load();

			// Passes a filter template with a %0 placeholder, and the key as a separate argument,
			// to the helper.
			return moddmsHelper.CheckIfObjectExists("StringDataID = %0", psIndexKey, mrsEelement, ErrorModeEnum.IgnoreAndContinue);
		}

		/// <summary>
		/// The index is a zero-based row position, not a key. With 3 rows, an index of 3 fails the
		/// check 3 &lt; 4 and returns null, while an index of 2 returns the last row.
		/// </summary>
		public CElement Item(int piIndexKey)
		{
			if(mbDatasetLoaded != true)
				Load();

			if(mrsEelement == null)
			{
				return null;
			}
		
			if(mrsEelement.Rows.Count < piIndexKey + 1)
			{  
				return null;
			}

			DataRow rsElement = mrsEelement.Rows[piIndexKey];

			CLoadFromDataset mLoadArgument = new CLoadFromDataset();
			// Builds a new CElement on each call, so the item returned is separate from the shared
			// element that the enumerator reloads.
			CElement item = new CElement();
			((dmsHelper.IPersistData)item).PersistContext = this.moPersistCtx;
			mLoadArgument.Cache = this.mbCacheObject;
			mLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
			mLoadArgument.Fields = rsElement;
			((dmsHelper.IPersistData)item).Load(mLoadArgument);				
			return item;
		}


		public CElement Item(System.String psIndexKey)
		{
			if(mbDatasetLoaded != true)
				Load();
		
			dmsHelper.IPersistData item = null;
			if(mrsEelement != null)
			{
				if(mrsEelement.Rows.Count > 0)
				{
					// Takes the first row that matches the filter; the method returns null when
					// the table is empty or nothing matches.
					System.Data.DataRow[] rsElement = mrsEelement.Select("StringDataID = '" + psIndexKey.Replace("'", "''") + "'");
					if(rsElement != null && rsElement.Length > 0)
					{
						CLoadFromDataset mLoadArgument = new CLoadFromDataset();
						item = new CElement();
						item.PersistContext = this.moPersistCtx;
						mLoadArgument.Cache = this.mbCacheObject;
						mLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
						mLoadArgument.Fields = rsElement[0];
						item.Load(mLoadArgument);				
					}
				}
			}
			return (CElement)item;
		}

		public int GetValue(System.String psLabel)
		{
			if(mbDatasetLoaded != true)
				Load();
		
			dmsHelper.IPersistData item = null;
			if(mrsEelement != null)
			{
				if(mrsEelement.Rows.Count > 0)
				{
					// Doubles single quotes so the label stays inside the filter's string literal,
					// for example O'Neil becomes 'O''Neil'. A null label makes the concatenation
					// empty, giving DataLabel = ''.
					System.Data.DataRow[] rsElement = mrsEelement.Select("DataLabel = '" + psLabel?.Replace("'", "''") + "'");
					if(rsElement != null && rsElement.Length > 0)
					{
						CLoadFromDataset mLoadArgument = new CLoadFromDataset();
						item = new CElement();
						item.PersistContext = this.moPersistCtx;
						mLoadArgument.Cache = this.mbCacheObject;
						mLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
						mLoadArgument.Fields = rsElement[0];
						item.Load(mLoadArgument);				
					}
				}
			}
			return ((CElement)item)?.Value ?? 0;
		}

		public string GetLabel(int plValue)
		{
			if(mbDatasetLoaded != true)
				Load();
			
			dmsHelper.IPersistData item = null;
			if(mrsEelement != null)
			{
				if(mrsEelement.Rows.Count > 0)
				{
					// The integer is written into the filter as a number; the method returns the
					// label of the first matching row.
					System.Data.DataRow[] rsElement = mrsEelement.Select("DataValue = " + plValue);
					if(rsElement != null && rsElement.Length > 0)
					{
						CLoadFromDataset mLoadArgument = new CLoadFromDataset();
						item = new CElement();
						item.PersistContext = this.moPersistCtx;
						mLoadArgument.Cache = this.mbCacheObject;
						mLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
						mLoadArgument.Fields = rsElement[0];
						item.Load(mLoadArgument);				
					}
				}
			}
			return ((CElement)item)?.Label;
			
		}

		public int Count
		{
			get
			{
				// Reading Count runs the query if it has not run yet.
				if(mbDatasetLoaded != true)
					Load();
				return this.mObjCount;	
			}
		}
		
		/// <summary>
		/// Loads, rewinds and returns this same object, so the enumerable and its enumerator share
		/// one position; two loops running over the same CEnum at once move each other.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			if(mbDatasetLoaded != true)
				Load();
			((System.Collections.IEnumerator)this).Reset();
			return this;
		}

		/// <summary>
		/// Runs the Filter query again on every call. With no query set, the table already held,
		/// which may be null, is kept and counted. The result is always true.
		/// </summary>
		private bool Load()
		{			
			if(moQuery != null)
			{			
				// Needs the context from Init; without it this call has nothing to run on.
				mrsEelement = moPersistCtx.Execute(moQuery);
			}
			
			if(mrsEelement != null)
			{
				mObjCount = mrsEelement.Rows.Count;				
				mbDatasetLoaded = true;
			}
			else
			{
				mbDatasetLoaded = false;
				this.mObjCount = 0;
			}
	
			return true;
		}

		#region IObjectRepository Implementation


		dmsHelper.IQuery dmsHelper.IObjectRepository.Filter
		{
			set
			{
				// Setting the filter clears the loaded flag but keeps the old table until the next
				// access reloads it.
				if (moQuery != null)
				{
					moQuery = null;
				}
				moQuery = value;
				mbDatasetLoaded = false;
			}
			get
			{
				return moQuery;
			}
		}


		/// <summary>
		/// Must run before any lookup or enumeration. It stores the context and settings, copies
		/// the cache flag and object space ID into the shared enumeration argument, and gives the
		/// shared element the context.
		/// </summary>
		void dmsHelper.IObjectRepository.Init(dmsHelper.IPersistContext poPersistContext, dmsHelper.DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, String psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;
			moElement.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			
			moLoadArgument.Cache = this.mbCacheObject;
			moLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
			moElement.PersistContext = poPersistContext;
		}
		#endregion

		#region IEnumerator Implementation

		object System.Collections.IEnumerator.Current
		{
			get
			{
				// Returns null once enumeration has finished; otherwise it returns the shared
				// element as filled by the last MoveNext.
				if(miIndex == -1)
				{
					return null;
				}
				else
				{
					return moElement;
				}
			}
		}

		/// <summary>
		/// Loads row miIndex into the shared element and advances. With 2 rows, after Reset: the
		/// first call loads row 0 and sets the index to 1; the second loads row 1 and sets it to 2;
		/// the third finds 2 &lt; 3, sets -1 and returns false. It never calls Load itself.
		/// </summary>
		bool System.Collections.IEnumerator.MoveNext()
		{		
			if(miIndex == -1)
			{
				return false;
			}
			
			if(mrsEelement != null)
			{
				if (mrsEelement.Rows.Count >= miIndex + 1)
				{
					dmsHelper.IPersistData item = moElement;
					this.moLoadArgument.Fields = mrsEelement.Rows[miIndex];
					item.Load(moLoadArgument);
					miIndex++;
				}
				else
				{
					miIndex = -1;
				}
			}
			else
			{
				miIndex = -1;
			}	
			if(miIndex == -1)
			{
				return false;
			}
			else
			{
				return true;
			}			
		}

		/// <summary>
		/// Loads if needed, then sets the index to 0 when there are rows, or to -1 for an empty or
		/// missing table, so MoveNext returns false at once.
		/// </summary>
		void System.Collections.IEnumerator.Reset()
		{
			if(mbDatasetLoaded != true)
				Load();

			if(mrsEelement != null)
			{
				if (mrsEelement.Rows.Count > 0)
				{
					miIndex = 0;								
				}
				else
				{
					miIndex = -1;
				}
			}
			else
			{
				miIndex = -1;
			}
		}

		#endregion

		#region IEntityIterator Implementation

		int IEntityIterator.Count
		{
			get { return Count; }
		}

		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity)this.moElement;
		}

		bool IEntityIterator.IsDone()
		{
			if (miIndex == -1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rewinds and then moves once, so CurrentItem already holds the first row. IEnumerator
		/// callers, by contrast, call MoveNext themselves before reading Current.
		/// </summary>
		void IEntityIterator.Reset()
		{
			((System.Collections.IEnumerator)this).Reset();
			((System.Collections.IEnumerator)this).MoveNext();
		}

		void IEntityIterator.GetNext()
		{
			((System.Collections.IEnumerator)this).MoveNext();
		}

		
		/// <summary>
		/// Advances by piSkipCount rows; zero or negative counts do nothing. After
		/// IEntityIterator.Reset the index is 1 with row 0 current. Skip(2) sets it to 1+2-1=2, and
		/// MoveNext then loads row 2 and leaves the index at 3.
		/// </summary>
		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && miIndex != -1)
			{
				miIndex = miIndex + piSkipCount - 1;
				((System.Collections.IEnumerator)this).MoveNext();
			}
		}

		#endregion
	}


	/// <summary>
	/// Pairs a stored integer with its display label. CAuditRecord's Set methods null the label,
	/// and its Load fills it from the row's name column.
	/// </summary>
	public class CEnumValue
	{
		private System.String msLabel = String.Empty;
		private int miValue = 0;
				
		public string Label
		{
			get
			{
				return msLabel;
			}
			set
			{
				msLabel = value;
			}
		}

		public int Value
		{
			get
			{
				return miValue;
			}
			set
			{
				miValue = value;
			}
		}

	}
}

namespace renvevex
{
	/// <summary>
	/// One audit-trail row: Load fills it from a DataRow, Insert writes it as a new row and Delete
	/// removes it by OID. Update has no body and Validate always returns true.
	/// </summary>
	public class CAuditRecord : dmsHelper.IPersistData, IEntity
	{
		#region Private fields

		private dmsHelper.IPersistContext moPersistCtx;
		private bool mbCacheInfo;
		/// <summary>
		/// Starts as osNew; becomes osLoaded after Load or after an insert that affects rows, and
		/// osDeleted after Delete.
		/// </summary>
		private dmsHelper.ObjectStatus meObjectStatus;

		[Flags]
		enum EventObjEditFlags
		{
			efNoChange = 0x00000000,
			efIsDirty = 0x00000001
		}

		/// <summary>
		/// Each Set method sets the dirty bit; ResetDirty clears it and IsDirty reads it.
		/// </summary>
		private EventObjEditFlags meEditFlag;
		private int mlOID = 0;
		private CEnumValue moAppType;
		private System.String msAppName = String.Empty;
		private CEnumValue moEventGroup;
		private CEnumValue moEventCode;
		private CEnumValue moEntityTypeCode;
		private int mlEntityObjectID = 0;
		/// <summary>
		/// Starts at the OLE Automation zero date until it is set or loaded.
		/// </summary>
		private System.DateTime mtEventDate = System.DateTime.FromOADate(0);
		private CEnumValue moEventResult;
		private CSecurityObjectProxy moAuditUser;
		private System.String msComment = String.Empty;
		private int mlMajorVersion = 0;
		private int mlMinorVersion = 0;

		private System.String msObjectSpaceID = String.Empty;
		#endregion  // Privates

		#region Constructor

		/// <summary>
		/// Creates every value object up front, so the getters never return null and the Set
		/// methods can write into them directly.
		/// </summary>
		public CAuditRecord()
		{
			moAppType = new CEnumValue();
			moEventGroup = new CEnumValue();
			moEventCode = new CEnumValue();
			moEntityTypeCode = new CEnumValue();
			moEventResult = new CEnumValue();

			moAuditUser = new CSecurityObjectProxy();
			// The principal type is fixed to AuditUser here and set again in Load.
			moAuditUser.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

			meObjectStatus = dmsHelper.ObjectStatus.osNew;
			mlOID = 0;
			mlMajorVersion = 0;
			mlMinorVersion = 0;
		}
		#endregion  // Constructor

		#region Public Read-Only Properties
		// Description: Get for the Read Only attribute OID.

		public int OID
		{
			get
			{
				return mlOID;
			}
		}

		public CEnumValue AppType
		{
			get
			{
				return moAppType;
			}
		}

		public System.String AppName
		{
			get
			{
				return msAppName;
			}
		}

		public CEnumValue EventGroup
		{
			get
			{
				return moEventGroup;
			}
		}

		public CEnumValue EventCode
		{
			get
			{
				return moEventCode;
			}
		}

		public CEnumValue EntityTypeCode
		{
			get
			{
				return moEntityTypeCode;
			}
		}

		public int EntityObjectID
		{
			get
			{
				return mlEntityObjectID;
			}
		}

		public System.DateTime EventDate
		{
			get
			{
				return mtEventDate;
			}
		}

		public CEnumValue EventResult
		{
			get
			{
				return moEventResult;
			}
		}

		public CSecurityObjectProxy AuditUser
		{
			get
			{
				return moAuditUser;
			}
		}

		public System.String Comment
		{
			get
			{
				return msComment;
			}
		}

		public int EntityMajorVersion
		{
			get
			{
				return mlMajorVersion;
			}
		}

		public int EntityMinorVersion
		{
			get
			{
				return mlMinorVersion;
			}
		}
		#endregion // Public Read-Only Properties

		#region Public Write-Only Properties

		public void SetAppType(AppTypeEnum peAppType)
		{
			moAppType.Value = (int)peAppType;
			// Clears the label so a name read earlier by Load does not stay paired with the new
			// value.
			moAppType.Label = null;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}

		public void SetAppName(string sAppName)
		{
			msAppName = sAppName;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}

		public void SetEventGroup(EventGroupEnum peEventGroup)
		{
			moEventGroup.Value = (int)peEventGroup;
			moEventGroup.Label = null;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}

		public void SetEventCode(int plEventCode)
		{
			moEventCode.Value = plEventCode;
			moEventCode.Label = null;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}

		public void SetEntityTypeCode(int peEntityTypeCode)
		{
			moEntityTypeCode.Value = peEntityTypeCode;
			moEntityTypeCode.Label = null;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}

		public void SetEntityObjectID(int lEntityObjectID)
		{
			mlEntityObjectID = lEntityObjectID;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}

		public void SetEventDate(System.DateTime tEventDate)
		{
			mtEventDate = tEventDate;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}

		public void SetEventResult(EventResultEnum peEventResult)
		{
			moEventResult.Value = (int)peEventResult;
			moEventResult.Label = null;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}

		public void SetComment(string sComment)
		{
			msComment = sComment;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}

		public void SetEntityMajorVersion(int lMajorVersion)
		{
			mlMajorVersion = lMajorVersion;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}

		public void SetEntityMinorVersion(int lMinorVersion)
		{
			mlMinorVersion = lMinorVersion;
			meEditFlag |= EventObjEditFlags.efIsDirty;
		}
		#endregion // Public Write-Only Properties

		#region IEntity Implementation

		int IEntity.EntityID
		{
			get { return mlOID; }
		}

		string IEntity.EntityIDName
		{
			get { return mlOID.ToString(); }
		}

		int IEntity.EntityTypeCode
		{
			// Always 12, the same number Insert passes to GetNextID.
			get { return 12; }
		}

		string IEntity.EntityTypeName
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// The record itself reports version 0; the audited item's versions are EntityMajorVersion
		/// and EntityMinorVersion.
		/// </summary>
		int IEntity.MajorVersion
		{
			get { return 0; }
		}

		int IEntity.MinorVersion
		{
			get { return 0; }
		}

		#endregion

		#region IPersistData Implementation

		string dmsHelper.IPersistData.ID
		{
			get
			{
				return mlOID.ToString();
			}
		}

		int dmsHelper.IPersistData.IsDirty
		{
			get
			{
				// Returns -1 for dirty and 0 for clean, following the VB-style convention where
				// true is -1.
				if ((meEditFlag & EventObjEditFlags.efIsDirty) == EventObjEditFlags.efIsDirty)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			}
		}

		dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext
		{
			get
			{
				return moPersistCtx;
			}
			set
			{
				moPersistCtx = value;
			}
		}

		dmsHelper.ObjectStatus dmsHelper.IPersistData.Status
		{
			get
			{
				return meObjectStatus;
			}
		}

		void dmsHelper.IPersistData.Load(dmsHelper.IArguments poArgument)
		{
			// Acts only on a CLoadFromDataset argument; any other argument leaves the record
			// unchanged.
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset loCriteria = (CLoadFromDataset)poArgument;
				System.Data.DataRow rsAuditTrail = loCriteria.Fields;
				mlOID = Convert.ToInt32(rsAuditTrail["AuditTrailID"]);
				moAppType.Value = Convert.ToInt32(rsAuditTrail["AppType"]);
				// DBNull.ToString() gives an empty string, so a null name column loads as ""
				// rather than null.
				moAppType.Label = rsAuditTrail["AppTypeName"]?.ToString() ?? "";
				msAppName = rsAuditTrail["AppName"]?.ToString() ?? "";
				moEventGroup.Value = Convert.ToInt32(rsAuditTrail["EventGroupType"]);
				moEventGroup.Label = rsAuditTrail["EventGroupTypeName"]?.ToString() ?? "";
				moEventCode.Value = Convert.ToInt32(rsAuditTrail["EventCodeMask"]);
				moEventCode.Label = rsAuditTrail["EventCodeMaskName"]?.ToString() ?? "";
				// Entity type and entity object ID are the nullable columns; a null type gives
				// value 0 and a null label, the same state Insert treats as no entity.
				if (rsAuditTrail["EntityTypeCode"] != DBNull.Value)
				{
					moEntityTypeCode.Value = Convert.ToInt32(rsAuditTrail["EntityTypeCode"]);
					moEntityTypeCode.Label = rsAuditTrail["EntityTypeCodeName"]?.ToString() ?? "";
				}
				else
				{
					moEntityTypeCode.Value = 0;
					moEntityTypeCode.Label = null;
				}
				if (rsAuditTrail["EntityObjectID"] != DBNull.Value)
				{
					mlEntityObjectID = Convert.ToInt32(rsAuditTrail["EntityObjectID"]);
				}
				else
				{
					mlEntityObjectID = 0;
				}
				mtEventDate = Convert.ToDateTime(rsAuditTrail["EventDate"]);
				moEventResult.Value = Convert.ToInt32(rsAuditTrail["EventResult"]);
				moEventResult.Label = rsAuditTrail["EventResultName"]?.ToString() ?? "";
				moAuditUser.ID = Convert.ToInt32(rsAuditTrail["UserAuditID"]);
				moAuditUser.Name = rsAuditTrail["UserAuditIDName"]?.ToString() ?? "";
				moAuditUser.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
				msComment = rsAuditTrail["Comment"]?.ToString() ?? "";
				mlMajorVersion = Convert.ToInt32(rsAuditTrail["EntityObjectMajorVersion"]);
				mlMinorVersion = Convert.ToInt32(rsAuditTrail["EntityObjectMinorVersion"]);
				mbCacheInfo = loCriteria.Cache;
				msObjectSpaceID = loCriteria.ObjectSpaceID;
				meObjectStatus = dmsHelper.ObjectStatus.osLoaded;
			}
		}

		void dmsHelper.IPersistData.ResetDirty()
		{
			meEditFlag = EventObjEditFlags.efNoChange;
		}

		void dmsHelper.IPersistData.Delete()
		{
			CPassThroughQuery loQuery = new CPassThroughQuery();
			// Deletes by OID with no transaction and sets osDeleted whatever the row count.
			loQuery.SQL = " DELETE FROM tblAuditTrail WHERE AuditTrailID = " + mlOID.ToString();
			moPersistCtx.ExecuteNonQuery(loQuery);
			meObjectStatus = dmsHelper.ObjectStatus.osDeleted;
		}

		void dmsHelper.IPersistData.Insert(bool pbValidate)
		{
			// The whole insert, including fetching the ID, runs inside one transaction on the
			// context.
			moPersistCtx.BeginTrans();

			if (pbValidate == true)
			{
				if ((!((dmsHelper.IPersistData)this).Validate()))
				{
					moPersistCtx.EndTrans(dmsHelper.TransactionEnum.teRollback);
					moPersistCtx.EndTrans(dmsHelper.TransactionEnum.teCommit);
					return;
				}
			}

			try
			{
			System.DateTime tEventDate = modDateTime.UTCNow();

			CAutoValueGenerator loAutoValueGenerator = new CAutoValueGenerator();
			// The ID is taken as a string, inserted into the SQL as it is, and converted to the
			// OID only after the insert succeeds.
			String sAuditTrailID = loAutoValueGenerator.GetNextID(moPersistCtx, 12);

			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " INSERT INTO tblAuditTrail (" +
				"AuditTrailID," +
				"AppType," +
				"AppName," +
				"EventGroupType," +
				"EventCodeMask," +
				"EntityTypeCode," +
				"EntityObjectID," +
				"EventDate," +
				"EventResult," +
				"UserAuditID," +
				"Comment," +
				"DBMask," +
				"EntityObjectMajorVersion," +
				"EntityObjectMinorVersion" +
				") VALUES (";

			loQuery.SQL += sAuditTrailID;
			loQuery.SQL += "," + moAppType.Value.ToString();
			// Text values go through the context's adaptor DBStringW rather than straight
			// concatenation.
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msAppName, false, 255);
			loQuery.SQL += "," + moEventGroup.Value.ToString();
			loQuery.SQL += "," + moEventCode.Value.ToString();
			// Entity columns are written only for a positive type, -2, or a type of -2000 or
			// below. For example -2001 writes its value and the object ID, while -5 or 0 writes 0
			// and NULL.
			if (moEntityTypeCode.Value > 0 || (moEntityTypeCode.Value < 0 && (moEntityTypeCode.Value == -2 || moEntityTypeCode.Value <= -2000)))
			{
				loQuery.SQL += "," + moEntityTypeCode.Value.ToString();
				loQuery.SQL += "," + mlEntityObjectID.ToString();
			}
			else
			{
				loQuery.SQL += "," + "0";
				loQuery.SQL += "," + "NULL";
			}
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(mtEventDate);
			loQuery.SQL += "," + moEventResult.Value.ToString();
			// The user column comes from the context, not from AuditUser; AuditUser.ID is brought
			// into line after the row is written.
			loQuery.SQL += "," + moPersistCtx.UserAuditID.ToString();
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(this.Comment, true, 255);

			// DBMask is 1 when the context is a CMasterDB, otherwise 0.
			if (moPersistCtx is CMasterDB)
			{
				loQuery.SQL += "," + 1.ToString();
			}
			else
			{
				loQuery.SQL += "," + 0.ToString();
			}
			loQuery.SQL += "," + mlMajorVersion.ToString();
			loQuery.SQL += "," + mlMinorVersion.ToString();
			loQuery.SQL += ")";

			int iNumAffected = moPersistCtx.ExecuteNonQuery(loQuery);

			// When no row is affected, the OID stays 0 and the status and dirty flag stay as they
			// were, but the transaction is still committed.
			if (iNumAffected > 0)
			{
				mlOID = System.Convert.ToInt32(sAuditTrailID);
				moAuditUser.ID = moPersistCtx.UserAuditID;
				((dmsHelper.IPersistData)this).ResetDirty();
				meObjectStatus = dmsHelper.ObjectStatus.osLoaded;			
			}

			}
			catch
			{
				moPersistCtx.EndTrans(dmsHelper.TransactionEnum.teRollback);
				throw;
			}

			moPersistCtx.EndTrans(dmsHelper.TransactionEnum.teCommit);
		}

		/// <summary>
		/// Has no body, so Set calls made after a record is saved are never written through Update.
		/// </summary>
		void dmsHelper.IPersistData.Update(bool pbValidate)
		{
		}

		bool dmsHelper.IPersistData.Validate()
		{
			return true;
		}

		#endregion
	}
}


namespace renvevex
{

	/// <summary>
	/// The exception source always starts with "idms"; the three-argument constructor adds a
	/// newline and then the caller's source.
	/// </summary>
	public class idmsException : SDKException
	{
		private const string IDMS_EXCEPTION_SOURCE = "idms";

		public idmsException(int plErrorNumber, string psMessage) : base (plErrorNumber, IDMS_EXCEPTION_SOURCE, psMessage)
		{
		}

		public idmsException(int plErrorNumber, string psSource, string psMessage) : 
			base (plErrorNumber, IDMS_EXCEPTION_SOURCE + Environment.NewLine + psSource, psMessage)
		{
		}
	}
}
