/*
 * Represents one saved search stored in tblQueries and writes it through an IPersistContext. Load
 * fills the fields from a DataRow and clears the edit flags, and the property setters mark the
 * object dirty again. Insert and Update serialize the CQuery to XML, write the row with SQL built
 * through the context's adaptor, and reset the flags when a row was written. The query object is
 * built lazily, from the XML of the loaded row or from a separate SELECT. Making a search the
 * default clears the default flag on every other saved search with the same entity type code.
 */
using dmsHelper;
using System;
using System.Data;

namespace renvevex
{
	public class CQueryListItem : IPersistData, IEntity
	{

		/// <summary>
		/// Bit flags that combine with OR: efIsDirty drives IPersistData.IsDirty, and
		/// efDefaultChanged tells Update whether other defaults must be cleared.
		/// </summary>
		[Flags]
		private enum QueryObjEditFlags
		{
			efNoChange = 0,
			efIsDirty = 1,
			efQueryChanged = 2,
			efDefaultChanged = 4
		}

		/// <summary>
		/// Set by the QueryName setter and cleared by ResetDirty.
		/// </summary>
		[Flags]
		private enum QueryObjValidateFlags
		{
			vfNotSet = 0,
			vfValidateName = 1
		}

		/// <summary>
		/// Supplied through IPersistData.PersistContext; it must be set before Insert, Update,
		/// Delete or Validate runs, and before the Query getter needs to fetch XML.
		/// </summary>
		private IPersistContext moPersistCtx;

		private bool mbCacheInfo;

		/// <summary>
		/// Load and a successful Insert set OS_Normal, and Delete sets OS_Deleted; the Query getter
		/// only builds a query lazily in OS_Normal.
		/// </summary>
		private ObjectStatus meObjectStatus;

		private QueryObjEditFlags meEditFlag;

		private QueryObjValidateFlags meValidateFlag;

		private int mlOID;

		private string msObjectSpaceID = string.Empty;

		private string msQueryName = string.Empty;

		private bool mbIsParameterized;

		private int mlPosition;

		private CSecurityObjectProxy moCreator;

		private CSecurityObjectProxy moOwner;

		private CSecurityObjectProxy moModifiedBy;

		private CSecurityObjectProxy moOwningGroup;

		private CEntityProxy moSecurityLabel;

		/// <summary>
		/// Both dates start at the OLE Automation zero date until Load or Insert sets them.
		/// </summary>
		private DateTime mdtCreatedDate = DateTime.FromOADate(0.0);

		private DateTime mdtModifiedDate = DateTime.FromOADate(0.0);

		private bool mbIsSystemDefined;

		private int mlEntityTypeCode;

		private string msEntityTypeCodeName = string.Empty;

		private bool mbIsDefault;

		private CQuery moQuery;

		/// <summary>
		/// Cached query XML, filled by Load, by the lazy SELECT in the Query getter, or by
		/// SerializeQuery just before a write.
		/// </summary>
		private string msQueryXML = string.Empty;

		/// <summary>
		/// Every principal proxy starts at ID 1 with its principal type; Load and a successful
		/// Insert overwrite the IDs.
		/// </summary>
		public CQueryListItem()
		{
			moOwner = new CSecurityObjectProxy();
			moOwningGroup = new CSecurityObjectProxy();
			moCreator = new CSecurityObjectProxy();
			moModifiedBy = new CSecurityObjectProxy();
			moOwner.ID = 1;
			moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
			moOwningGroup.ID = 1;
			moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
			moCreator.ID = 1;
			moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
			moModifiedBy.ID = 1;
			moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
		}

		public int OID => mlOID;

		public string QueryName
		{
			get
			{
				return msQueryName;
			}
			set
			{
				// The name is trimmed before it is stored, so a null value throws
				// NullReferenceException.
				msQueryName = value.Trim();
				meEditFlag |= QueryObjEditFlags.efIsDirty;
				meValidateFlag |= QueryObjValidateFlags.vfValidateName;
			}
		}

		public bool IsParameterized
		{
			get
			{
				// Once a query object exists, its live parameter count wins over the flag read
				// from the row, so a change to the query shows before it is saved.
				bool result = false;
				if (moQuery == null)
				{
					result = mbIsParameterized;
				}
				else
				{
					result = moQuery.Parameters.Count > 0;
				}
				return result;
			}
		}

		public int Position
		{
			get
			{
				return mlPosition;
			}
			set
			{
				mlPosition = value;
				meEditFlag |= QueryObjEditFlags.efIsDirty;
			}
		}

		public CSecurityObjectProxy Creator => moCreator;

		public CSecurityObjectProxy Owner => moOwner;

		public CSecurityObjectProxy OwningGroup => moOwningGroup;

		public CEntityProxy SecurityLabel => moSecurityLabel;

		public DateTime CreatedDate => mdtCreatedDate;

		public DateTime ModifiedDate => mdtModifiedDate;

		public CSecurityObjectProxy ModifiedBy => moModifiedBy;

		public bool IsSystemDefined
		{
			get
			{
				return mbIsSystemDefined;
			}
			set
			{
				mbIsSystemDefined = value;
				meEditFlag |= QueryObjEditFlags.efIsDirty;
			}
		}

		public int EntityTypeCode => mlEntityTypeCode;

		public bool IsDefault
		{
			get
			{
				return mbIsDefault;
			}
			set
			{
				mbIsDefault = value;
				// efDefaultChanged is what lets Update clear the other defaults only when this
				// flag was actually set.
				meEditFlag = ((meEditFlag | QueryObjEditFlags.efIsDirty) | QueryObjEditFlags.efDefaultChanged);
			}
		}

		public CQuery Query
		{
			get
			{
				// A new object returns null here until a query is assigned; a loaded one builds
				// the query once and keeps it until the next Load.
				if (moQuery == null && meObjectStatus == ObjectStatus.OS_Normal)
				{
					// Load normally supplies the XML; the SELECT by QueryID runs only when that
					// column was empty.
					if (string.IsNullOrEmpty(msQueryXML))
					{
						CPassThroughQuery loSelect = new CPassThroughQuery();
						loSelect.SQL = "SELECT QueryXML FROM tblQueries WHERE QueryID = " + mlOID;
						msQueryXML = moPersistCtx.ExecuteScalar((IQuery)loSelect, "");
					}
					// The query is deserialized through its IXMLSerializer interface and then cast
					// back to CQuery.
					IXMLSerializer loSerializer = new CQuery();
					loSerializer.Deserialize(msQueryXML);
					moQuery = (CQuery)(object)loSerializer;
				}
				return moQuery;
			}
			set
			{
				moQuery = value;
				meEditFlag = ((meEditFlag | QueryObjEditFlags.efIsDirty) | QueryObjEditFlags.efQueryChanged);
			}
		}

		int IEntity.EntityID => mlOID;

		string IEntity.EntityIDName => msQueryName;

		/// <summary>
		/// Code 11 is the same value used for the ID generator, the access checks, the audit events
		/// and the tblExtLabelAce cleanup.
		/// </summary>
		int IEntity.EntityTypeCode => 11;

		string IEntity.EntityTypeName => string.Empty;

		int IEntity.MajorVersion => 0;

		int IEntity.MinorVersion => 0;

		string IPersistData.ID => mlOID.ToString();

		int IPersistData.IsDirty
		{
			get
			{
				// Returns -1 for dirty and 0 for clean; for example, flags
				// efIsDirty|efDefaultChanged = 5 gives 5 & 1 = 1, which yields -1.
				return ((meEditFlag & QueryObjEditFlags.efIsDirty) != QueryObjEditFlags.efIsDirty) ? 0 : (-1);
			}
		}

		IPersistContext IPersistData.PersistContext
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

		ObjectStatus IPersistData.Status => meObjectStatus;

		void IPersistData.ResetDirty()
		{
			meEditFlag = QueryObjEditFlags.efNoChange;
			meValidateFlag = QueryObjValidateFlags.vfNotSet;
		}

		/// <summary>
		/// Only CLoadFromDataset arguments are handled; any other argument leaves the object
		/// unchanged.
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset loArgs = (CLoadFromDataset)poArgument;
				DataRow loFields = loArgs.Fields;
				mlOID = Convert.ToInt32(loFields["QueryID"]);
				msQueryName = Convert.ToString(loFields["QueryName"]);
				mbIsParameterized = Convert.ToBoolean(loFields["IsParameterized"]);
				mlPosition = Convert.ToInt32(loFields["DisplayPosition"]);
				moCreator.ID = Convert.ToInt32(loFields["CreatorId"]);
				// DBNull.Value.ToString() gives an empty string, so a null name column loads as
				// "".
				moCreator.Name = loFields["CreatorIDName"]?.ToString() ?? "";
				moOwner.ID = Convert.ToInt32(loFields["OwnerID"]);
				moOwner.Name = loFields["OwnerIDName"]?.ToString() ?? "";
				moOwningGroup.ID = Convert.ToInt32(loFields["OwningGroupID"]);
				moOwningGroup.Name = loFields["OwningGroupIDName"]?.ToString() ?? "";
				moModifiedBy.ID = Convert.ToInt32(loFields["ModifiedByUserID"]);
				moModifiedBy.Name = loFields["ModifiedByUserIDName"]?.ToString() ?? "";
				// The label proxy is created once with type code 30 and then reused; a null label
				// column drops it.
				if (loFields["SecurityLabelID"] != DBNull.Value)
				{
					if (moSecurityLabel == null)
					{
						moSecurityLabel = new CEntityProxy();
						moSecurityLabel.EntityTypeCode = 30;
					}
					moSecurityLabel.EntityID = Convert.ToInt32(loFields["SecurityLabelID"]);
					moSecurityLabel.EntityIDName = loFields["SecurityLabelIDName"]?.ToString() ?? "";
				}
				else
				{
					moSecurityLabel = null;
				}
				mdtCreatedDate = Convert.ToDateTime(loFields["CreatedDate"]);
				mdtModifiedDate = Convert.ToDateTime(loFields["ModifiedDate"]);
				moModifiedBy.ID = Convert.ToInt32(loFields["ModifiedByUserID"]);
				mbIsSystemDefined = Convert.ToBoolean(loFields["IsSystemDefined"]);
				mlEntityTypeCode = Convert.ToInt32(loFields["EntityTypeCode"]);
				msEntityTypeCodeName = loFields["EntityTypeCodeName"]?.ToString() ?? "";
				mbIsDefault = Convert.ToBoolean(loFields["IsDefault"]);
				// Clearing the cached query makes the next Query access deserialize the XML just
				// loaded.
				moQuery = null;
				msQueryXML = loFields["QueryXML"]?.ToString() ?? "";
				meObjectStatus = ObjectStatus.OS_Normal;
				mbCacheInfo = loArgs.Cache;
				msObjectSpaceID = loArgs.ObjectSpaceID;
				((IPersistData)this).ResetDirty();
			}
		}

		void IPersistData.Delete()
		{
			string lsCondition = string.Empty;
			// System-defined searches are refused with error 8305 before any transaction begins.
			if (mbIsSystemDefined)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_SYSTEM_SAVED_QUERIES, "CQueryListItem:IPersistData_Delete", Array.Empty<string>());
				return;
			}
			moPersistCtx.BeginTrans();
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = "DELETE FROM tblQueries WHERE QueryID = " + mlOID;
			IDB loDB = (IDB)moPersistCtx;
			CUserAccount whoAmI = loDB.Session.WhoAmI;
			// Builds an extra WHERE condition from the session user's ID, primary group, OU groups
			// and user groups and the access level of privilege group 39 on entity 11; an empty
			// result adds no restriction.
			lsCondition = moPersistCtx.Adaptor().AccessCheckCondition(whoAmI.UserID, whoAmI.PrimaryGroup.ID, whoAmI.OUGroups.GetString(), whoAmI.UserGroups.GetString(), (int)loDB.Schema.Entities.GetEntityByTypeCode(11).UserPrivileges.GetPrivilegeByGroup(39).AccessLevel, 8, "tblQueries", "QueryID", 11);
			if (lsCondition.Length != 0)
			{
				loQuery.SQL = loQuery.SQL + " AND (" + lsCondition + ")";
			}
			// A positive row count means the row existed and passed the access condition; only
			// then are this object's rows in tblExtLabelAce removed.
			if (moPersistCtx.ExecuteNonQuery((IQuery)loQuery) > 0)
			{
				loQuery.SQL = " DELETE FROM tblExtLabelAce WHERE EntityObjectID = " + mlOID + " AND BaseEntityTypeCode = " + 11;
				moPersistCtx.ExecuteNonQuery((IQuery)loQuery);
				meObjectStatus = ObjectStatus.OS_Deleted;
			}
			else
			{
				// Zero rows, whether the ID is missing or filtered out by the access condition,
				// raises error 4175.
				moPersistCtx.EndTrans(TransactionEnum.teTransAbort);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_QUERY, "CQueryListItem:IPersistData_Delete", Array.Empty<string>());
				return;
			}
			meObjectStatus = ObjectStatus.OS_Deleted;
			moPersistCtx.EndTrans();
		}

		void IPersistData.Insert(bool pbValidate)
		{
			moPersistCtx.BeginTrans();
			// Validation runs inside the transaction, so a failure aborts it before anything is
			// written.
			if (pbValidate && !((IPersistData)this).Validate())
			{
				moPersistCtx.EndTrans(TransactionEnum.teTransAbort);
				return;
			}
			IDB loDB = (IDB)moPersistCtx;
			// moQuery must be set here; with pbValidate false a null query throws
			// NullReferenceException.
			SerializeQuery(moQuery);
			// The stored entity type code comes from the schema entity named by the query's
			// EntityName.
			mlEntityTypeCode = loDB.Schema.Entities.GetEntityBySchemaName(moQuery.EntityName).EntityTypeCode;
			DateTime dateTime = modDateTime.UTCNow();
			CAutoValueGenerator loGenerator = new CAutoValueGenerator();
			// The new ID is used as a SQL literal and is copied to mlOID only after the INSERT
			// reports a written row.
			string nextID = loGenerator.GetNextID(moPersistCtx, 11);
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " INSERT INTO tblQueries (QueryID,QueryName,IsParameterized,DisplayPosition,SecurityLabelID,CreatorID,OwnerID,OwningGroupID,CreatedDate,ModifiedDate,ModifiedByUserID,IsSystemDefined,EntityTypeCode,IsDefault,QueryXML) VALUES (";
			loQuery.SQL = loQuery.SQL + nextID + "," + moPersistCtx.Adaptor().DBStringW(msQueryName, false, 255) + ",";
			loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsParameterized) + ",";
			loQuery.SQL = loQuery.SQL + mlPosition + ",";
			// A new search never gets a security label.
			loQuery.SQL += "NULL,";
			// Creator and modifier get the audit user ID, owner the user ID and owning group the
			// primary group, and both dates use the same UTC timestamp.
			loQuery.SQL = loQuery.SQL + moPersistCtx.UserAuditID + ",";
			loQuery.SQL = loQuery.SQL + moPersistCtx.UserID + ",";
			loQuery.SQL = loQuery.SQL + moPersistCtx.PrimaryGroupID + ",";
			loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBDateTime(dateTime) + ",";
			loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBDateTime(dateTime) + ",";
			loQuery.SQL = loQuery.SQL + moPersistCtx.UserAuditID + ",";
			loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined) + ",";
			loQuery.SQL = loQuery.SQL + mlEntityTypeCode + ",";
			loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsDefault) + ",";
			loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBStringW(msQueryXML, true, 255) + ")";
			if (moPersistCtx.ExecuteNonQuery((IQuery)loQuery) > 0)
			{
				mlOID = Convert.ToInt32(nextID);
				moCreator.ID = moPersistCtx.UserAuditID;
				moOwner.ID = moPersistCtx.UserID;
				moOwningGroup.ID = moPersistCtx.PrimaryGroupID;
				moModifiedBy.ID = moPersistCtx.UserAuditID;
				mdtCreatedDate = dateTime;
				mdtModifiedDate = dateTime;
				// This keeps at most one default for each type: inserting query 42 as default for
				// type code 1001 runs UPDATE ... WHERE QueryID <> 42 AND EntityTypeCode = 1001.
				if (mbIsDefault)
				{
					loQuery.SQL = " UPDATE tblQueries SET IsDefault = " + moPersistCtx.Adaptor().DBBool(false);
					loQuery.SQL = loQuery.SQL + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(dateTime);
					loQuery.SQL = loQuery.SQL + " WHERE QueryID <> " + mlOID + " AND EntityTypeCode = " + mlEntityTypeCode;
					moPersistCtx.ExecuteNonQuery((IQuery)loQuery);
				}
				((IPersistData)this).ResetDirty();
				meObjectStatus = ObjectStatus.OS_Normal;
			}
			moPersistCtx.EndTrans();
		}

		void IPersistData.Update(bool pbValidate)
		{
			string lsCondition = string.Empty;
			if (pbValidate)
			{
				if (!((IPersistData)this).Validate())
				{
					return;
				}
			}
			IDB iDB = (IDB)moPersistCtx;
			SerializeQuery(moQuery);
			mlEntityTypeCode = iDB.Schema.Entities.GetEntityBySchemaName(moQuery.EntityName).EntityTypeCode;
			DateTime dateTime = modDateTime.UTCNow();
			CPassThroughQuery loQuery = new CPassThroughQuery();
			// Creator, owner, owning group, created date and security label are not part of the
			// UPDATE.
			loQuery.SQL = " UPDATE tblQueries SET ";
			loQuery.SQL = loQuery.SQL + "QueryName = " + moPersistCtx.Adaptor().DBStringW(msQueryName, false, 255);
			loQuery.SQL = loQuery.SQL + ",DisplayPosition = " + mlPosition;
			loQuery.SQL = loQuery.SQL + ",ModifiedByUserID = " + moPersistCtx.UserAuditID;
			loQuery.SQL = loQuery.SQL + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(dateTime);
			loQuery.SQL = loQuery.SQL + ",IsSystemDefined = " + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined);
			loQuery.SQL = loQuery.SQL + ",IsDefault = " + moPersistCtx.Adaptor().DBBool(mbIsDefault);
			loQuery.SQL = loQuery.SQL + ",EntityTypeCode = " + mlEntityTypeCode;
			loQuery.SQL = loQuery.SQL + ",IsParameterized = " + moPersistCtx.Adaptor().DBBool(mbIsParameterized);
			loQuery.SQL = loQuery.SQL + ",QueryXML = " + moPersistCtx.Adaptor().DBStringW(msQueryXML, true, 255);
			loQuery.SQL = loQuery.SQL + " WHERE QueryID = " + mlOID;
			iDB = (IDB)moPersistCtx;
			CUserAccount whoAmI = iDB.Session.WhoAmI;
			// Same access filter as Delete, but built from privilege group 38 and the value 4.
			lsCondition = moPersistCtx.Adaptor().AccessCheckCondition(whoAmI.UserID, whoAmI.PrimaryGroup.ID, whoAmI.OUGroups.GetString(), whoAmI.UserGroups.GetString(), (int)iDB.Schema.Entities.GetEntityByTypeCode(11).UserPrivileges.GetPrivilegeByGroup(38).AccessLevel, 4, "tblQueries", "QueryID", 11);
			if (lsCondition.Length != 0)
			{
				loQuery.SQL = loQuery.SQL + " AND (" + lsCondition + ")";
			}
			if (moPersistCtx.ExecuteNonQuery((IQuery)loQuery) > 0)
			{
				moModifiedBy.ID = moPersistCtx.UserAuditID;
				mdtModifiedDate = dateTime;
				// Other defaults are cleared only when the default flag is set and was changed
				// since the last reset, so saving a search that is already the default leaves the
				// others alone.
				if (mbIsDefault && (meEditFlag & QueryObjEditFlags.efDefaultChanged) == QueryObjEditFlags.efDefaultChanged)
				{
					loQuery.SQL = " UPDATE tblQueries SET IsDefault = " + moPersistCtx.Adaptor().DBBool(false);
					loQuery.SQL = loQuery.SQL + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(dateTime);
					loQuery.SQL = loQuery.SQL + " WHERE QueryID <> " + mlOID + " AND EntityTypeCode = " + mlEntityTypeCode;
					moPersistCtx.ExecuteNonQuery((IQuery)loQuery);
				}
				((IPersistData)this).ResetDirty();
			}
			else
			{
				// Zero rows raises error 4176 and leaves the edit flags set.
				modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_MODIFY_QUERY, "CQueryListItem:IPersistData_Update", Array.Empty<string>());
			}
		}

		/// <summary>
		/// Checks run in order, query present and then name not empty, and the result is the
		/// query's own Prepare against the database.
		/// </summary>
		bool IPersistData.Validate()
		{
			if (moQuery == null)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_QUERY_NOTSET, "CQueryListItem:Validate", Array.Empty<string>());
				return false;
			}
			if (string.IsNullOrEmpty(msQueryName))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_QUERYNAME_NOTSET, "CQueryListItem:Validate", Array.Empty<string>());
				return false;
			}
			return moQuery.Prepare((IDB)moPersistCtx);
		}

		/// <summary>
		/// Refreshes both the XML and mbIsParameterized, so the two stored columns always describe
		/// the same query.
		/// </summary>
		private void SerializeQuery(CQuery loQuery)
		{
			IXMLSerializer loSerializer = loQuery;
			msQueryXML = loSerializer.Serialize();
			mbIsParameterized = loQuery.Parameters.Count > 0;
		}
	}
}
