/*
 * Manages the connector records kept in the master database's tblDBList table. MasterDB must be
 * set before any other member is used, because its setter also caches the entity metadata that
 * every permission check reads. Read members build a new CDBConnectors repository bound to the
 * master database and give it a query filter. Write members first check the session user's
 * privilege through CAuthorizationManager, then persist through IPersistData or a raw UPDATE, and
 * record each outcome in the audit trail. The master connector is written to the session's
 * configuration folder instead of the database.
 */
using System;
using dmsHelper;
using Renrato.Sdk.Base;

namespace renvevex
{
    public class CDBManager
    {
	/// <summary>
	/// Master database context used by every member; it is null until MasterDB is assigned.
	/// </summary>
	private CMasterDB moMasterDB;
	/// <summary>
	/// Metadata for entity type code 35, filled by the MasterDB setter and passed to every
	/// AllowAccessEx call and to the privilege lookups in the hold methods.
	/// </summary>
	private CEntity moEntityMetadata;
	public CMasterDB MasterDB {
		get { return moMasterDB; }
		// Assigning null throws here because Schema is read from the new value; the metadata is
		// refreshed on every assignment, so it always belongs to the current master database.
		set {
			moMasterDB = value;
			moEntityMetadata = moMasterDB.Schema.Entities.GetEntityByTypeCode(35);
		}
	}

	/// <summary>
	/// Each read builds a fresh repository with an all-columns query on tblDBList, so callers never
	/// share a collection from an earlier read.
	/// </summary>
	public CDBConnectors DBConnectors {
		get {
			CQuery loQuery = new CQuery();
			loQuery.EntityName = "tblDBList";
			loQuery.ColumnSet = ColumnSetEnum.csAll;
			loQuery.MaxRows = -1;

			CDBConnectors colDBConnectors = new CDBConnectors();
            ((IObjectRepository)colDBConnectors).Init(moMasterDB);
            ((IObjectRepository)colDBConnectors).Filter = loQuery;
			return colDBConnectors;
		}
	}

	/// <summary>
	/// Works like DBConnectors, but the caller's query is used as the filter unchanged.
	/// </summary>
	public CDBConnectors BulkRetriveDBConnector(IQuery poQuery)
    {
        CDBConnectors colDBConnectors = new CDBConnectors();
        ((IObjectRepository)colDBConnectors).Init(moMasterDB);
        ((IObjectRepository)colDBConnectors).Filter = poQuery;
        return colDBConnectors;
    }

	/// <summary>
	/// Returns true only when the delete leaves the status at osDeleted. It returns false when
	/// access is denied, when the connector is on hold, or when the status never reaches osDeleted,
	/// and it throws for an argument that is neither a proxy nor a CDBConnector.
	/// </summary>
	public bool DeleteConnector(IEntity poConnector, string psReason)
	{
		bool functionReturnValue = false;
		IPersistData loPersistData = null;
		CAuthorizationManager loAuthMgr = new CAuthorizationManager();

		// A result of 0 from AllowAccessEx means denied: the attempt is audited as
		// erPermissionDenied before RaiseError 4126, and false is returned if execution continues.
		if (loAuthMgr.AllowAccessEx(moMasterDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pDelete) == 0) {
			modAuditTrail.AuditEvent(moMasterDB, 1008.ToString(), EventGroupEnum.egDelete, 35, poConnector.EntityID, EventResultEnum.erPermissionDenied);
            modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_CONNECTOR, "CDBManager:DeleteConnector");
			return functionReturnValue;
		}

		// A proxy is resolved through the master database into the full entity, so its OnHold flag
		// and persistence methods become available.
		if (poConnector is CEntityProxy) {
			loPersistData = (IPersistData)((CEntityProxy)poConnector).GetEntity(moMasterDB);
		} else if (poConnector is CDBConnector) {
			loPersistData = (IPersistData)poConnector;
		} else {
			throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
		}

		// Held connectors are refused, and the failure is audited with the fixed text "DB put
		// onhold" instead of the caller's reason.
		if (((CDBConnector)loPersistData).OnHold) {
			modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_UNREGISTER_DB_ONHOLD, "CDBManager:DeleteConnector");
			modAuditTrail.AuditEvent(moMasterDB, 1008.ToString(), EventGroupEnum.egDelete, 35, poConnector.EntityID, EventResultEnum.erFailure, "DB put onhold");
			return functionReturnValue;
		}
		// The context is set just before Delete, so the record is removed from the master database
		// whatever context the object carried before.
		loPersistData.PersistContext = moMasterDB;
		loPersistData.Delete();

		// The caller's reason reaches the audit trail only on success.
		if (loPersistData.Status == ObjectStatus.osDeleted) {
			modAuditTrail.AuditEvent(moMasterDB, 1008.ToString(), EventGroupEnum.egDelete, 35, poConnector.EntityID, EventResultEnum.erSuccess, psReason);
			functionReturnValue = true;
		}
		return functionReturnValue;
	}

	/// <summary>
    /// Saves the master database connection details to the session's configuration folder
    /// </summary>
    /// <param name="poConnector">CDBConnector</param>
    public int SaveMasterDBConnector(CSessionContext poSessionCtx, CDBConnector poConnector)
    {
        // No permission check or audit entry is made here, unlike SaveConnector; the configuration
        // folder path is passed through modSecurity.EncryptDecrypt before it is mounted.
        IPersistData persistData = poConnector as IPersistData;
        CLocationDXSWriter loWriter = new CLocationDXSWriter();
        string encryptedConfigFolder = modSecurity.EncryptDecrypt(poSessionCtx.ConfigFolder, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER");
        loWriter.Mount(encryptedConfigFolder);

        // Persisting through the writer sends the record to the mounted folder rather than to the
        // master database.
        persistData.PersistContext = loWriter;

        // A status of osUnknown is treated as a record that was never saved, so it is inserted;
        // any other status updates the existing record.
        if (persistData.Status == ObjectStatus.osUnknown) {
            persistData.Insert(true);
        } else {
            persistData.Update(true);
        }
        return Convert.ToInt32(persistData.ID);
    }

    /// <summary>
    /// New connectors (osUnknown) need the Add privilege; existing ones need Modify and must not be
    /// on hold. Returns the record ID after the insert or update, or 0 when the save is refused.
    /// </summary>
    public int SaveConnector(CDBConnector poConnector)
	{
		CAuthorizationManager loAuthMgr = null;
        IPersistData loPersistData = null;

        loAuthMgr = new CAuthorizationManager();
        loPersistData = poConnector as IPersistData;
        if (loPersistData.Status == ObjectStatus.osUnknown)
        {
            // A denied add raises error 4127 without an audit entry, whereas a denied modify is
            // audited.
            if (loAuthMgr.AllowAccessEx(moMasterDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pAdd) == 0)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_CONNECTOR, "CDBManager:SaveConnector");
                return 0;
            }
            // The context is set only for inserts; updates use whatever context the connector
            // already holds.
            loPersistData.PersistContext = moMasterDB;
            loPersistData.Insert(true);
            // The audit is written after Insert, so it records the newly assigned ID.
            modAuditTrail.AuditEvent(moMasterDB, 1006.ToString(), EventGroupEnum.egAdd, 35, Convert.ToInt32(loPersistData.ID), EventResultEnum.erSuccess, poConnector.DisplayName);
        }
        else
        {
            if (loAuthMgr.AllowAccessEx(moMasterDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pModify) == 0)
            {
                modAuditTrail.AuditEvent(moMasterDB, 1007.ToString(), EventGroupEnum.egModify, 35, Convert.ToInt32(loPersistData.ID), EventResultEnum.erPermissionDenied, poConnector.DisplayName);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_CONNECTOR, "CDBManager:SaveConnector");
                return 0;
            }
            // The hold check runs after the permission check, so a held connector saved without
            // the Modify privilege is reported as denied rather than held.
            if (poConnector.OnHold)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_DB_ONHOLD, "CDBManager:SaveConnector");
                modAuditTrail.AuditEvent(moMasterDB, 1007.ToString(), EventGroupEnum.egModify, 35, Convert.ToInt32(loPersistData.ID), EventResultEnum.erFailure, "DB put onhold");
                return 0;
            }

            loPersistData.Update(true);
            modAuditTrail.AuditEvent(moMasterDB, 1007.ToString(), EventGroupEnum.egModify, 35, Convert.ToInt32(loPersistData.ID), EventResultEnum.erSuccess, poConnector.DisplayName);
        }
        return Convert.ToInt32(loPersistData.ID);

	}

	/// <summary>
	/// Returns null when no row matches the ID on DBListID; otherwise it returns only the first
	/// item.
	/// </summary>
	public CDBConnector Retrive(int plDBConnectorID)
	{
		CDBConnector functionReturnValue = null;
		CDBConnectors colDBConnectors = new CDBConnectors();
        ((IObjectRepository)colDBConnectors).Init(moMasterDB);
        ((IObjectRepository)colDBConnectors).Filter = moddmsHelper.QueryByIDEx(moMasterDB, plDBConnectorID.ToString(), "tblDBList", "DBListID");
		if (colDBConnectors.Count > 0) {
			functionReturnValue = colDBConnectors.Item(0);
		}
		return functionReturnValue;
	}

	/// <summary>
	/// The hold is a conditional UPDATE that changes the row only while OnHold is false, so holding
	/// an already-held connector changes no rows and takes the else branch. Privilege is checked
	/// twice: through AllowAccessEx and through a row-level access clause appended to the WHERE.
	/// </summary>
	public bool DBPutOnHold(IEntity poDBConnector, string psReason)
	{
		string sAccessClause = string.Empty;
		CAuthorizationManager loAuthMgr = new CAuthorizationManager();


		if (loAuthMgr.AllowAccessEx(moMasterDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pPutOnHold) == 0) {
			modAuditTrail.AuditEvent(moMasterDB, 5137.ToString(), EventGroupEnum.egModify, 35, poDBConnector.EntityID, EventResultEnum.erPermissionDenied, "", poDBConnector.MajorVersion, poDBConnector.MinorVersion);
			modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ONHOLD_DB, "CDBManager:DBPutOnHold");
			return false;
		}

		CPassThroughQuery loPassThroughQuery = new CPassThroughQuery();
		IPersistContext loContext = moMasterDB;

		// Literals are formatted by the adaptor's DBBool and DBDateTime so they match the
		// database's SQL dialect; ModifiedDate is stored in UTC.
		loPassThroughQuery.SQL = " UPDATE tblDBList SET OnHold = " + loContext.Adaptor().DBBool(true) + ",ModifiedDate = " + loContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",ModifiedByUserID = " + loContext.UserAuditID + " WHERE DBListID = " + poDBConnector.EntityID + " AND OnHold = "+ loContext.Adaptor().DBBool(false);

		// The clause is built from the user ID, primary group, OU and user groups, and the access
		// level of privilege group 73; an empty clause adds no restriction.
		sAccessClause = loContext.Adaptor().AccessCheckCondition(moMasterDB.Session.WhoAmI.UserID, moMasterDB.Session.WhoAmI.PrimaryGroup.ID, moMasterDB.Session.WhoAmI.OUGroups.GetString(), moMasterDB.Session.WhoAmI.UserGroups.GetString(), (int)(moEntityMetadata.UserPrivileges.GetPrivilegeByGroup(73).AccessLevel), 131072, "tblDBList", "DBListID", 35);


		// The clause is wrapped in parentheses, so an OR inside it cannot widen the conditions
		// joined by AND.
		if (sAccessClause.Length != 0) {
			loPassThroughQuery.SQL = loPassThroughQuery.SQL + " AND (" + sAccessClause + ")";
		}

		// A positive row count means the hold took effect. A CDBConnector is then reloaded with
		// CLoadPutOnHoldArgs so its in-memory state follows the table; proxies are not reloaded.
		if (loContext.ExecuteNonQuery(loPassThroughQuery) > 0) {
			modAuditTrail.AuditEvent(moMasterDB, 5137.ToString(), EventGroupEnum.egModify, 35, poDBConnector.EntityID, EventResultEnum.erSuccess, psReason, poDBConnector.MajorVersion, poDBConnector.MinorVersion);
			if (poDBConnector is CDBConnector) {
				IPersistData iFilterData = (IPersistData)poDBConnector;
				CLoadPutOnHoldArgs loLoadArgs = new CLoadPutOnHoldArgs();
                iFilterData.Load(loLoadArgs);
			}
		} else {
			// A zero row count covers an already-held connector, an unknown ID and a row excluded
			// by the access clause, and all of these are audited as erPermissionDenied with error
			// 4239.
			modAuditTrail.AuditEvent(moMasterDB, 5137.ToString(), EventGroupEnum.egModify, 35, poDBConnector.EntityID, EventResultEnum.erPermissionDenied, psReason, poDBConnector.MajorVersion, poDBConnector.MinorVersion);
			modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ONHOLD_DB, "CDBManager:DBPutOnHold");
		}

		// Reached after both the success and the zero-row branches; false comes only from the
		// failed privilege check.
		return true;

	}

	/// <summary>
	/// Mirrors DBPutOnHold: it uses the ResetOnHold privilege, event 5138 and error 4240, and its
	/// WHERE requires OnHold to be true.
	/// </summary>
	public bool ReleaseDBOnHold(IEntity poDBConnector, string psReason)
	{
		string sAccessClause = string.Empty;
        CAuthorizationManager loAuthMgr = new CAuthorizationManager();

		if (loAuthMgr.AllowAccessEx(moMasterDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pResetOnHold) == 0) {
			modAuditTrail.AuditEvent(moMasterDB, 5138.ToString(), EventGroupEnum.egModify, 35, poDBConnector.EntityID, EventResultEnum.erPermissionDenied, "", poDBConnector.MajorVersion, poDBConnector.MinorVersion);
            modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_RELEASEONHOLD_DB, "CDocumentManager:ReleaseDBOnHold");
			return false;
		}

		CPassThroughQuery loPassThroughQuery = new CPassThroughQuery();
		IPersistContext loContext = moMasterDB;

		loPassThroughQuery.SQL = " UPDATE tblDBList SET OnHold = " + loContext.Adaptor().DBBool(false) + ",ModifiedDate = " + loContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",ModifiedByUserID = " + loContext.UserAuditID + " WHERE DBListID = " + poDBConnector.EntityID + " AND OnHold = " + loContext.Adaptor().DBBool(true);

		// Uses the access level of privilege group 74 and the value 262144 where DBPutOnHold uses
		// 73 and 131072.
		sAccessClause = loContext.Adaptor().AccessCheckCondition(moMasterDB.Session.WhoAmI.UserID, moMasterDB.Session.WhoAmI.PrimaryGroup.ID, moMasterDB.Session.WhoAmI.OUGroups.GetString(), moMasterDB.Session.WhoAmI.UserGroups.GetString(), (int)(moEntityMetadata.UserPrivileges.GetPrivilegeByGroup(74).AccessLevel), 262144, "tblDBList", "DBListID", 35);

		if (sAccessClause.Length != 0) {
			loPassThroughQuery.SQL = loPassThroughQuery.SQL + " AND (" + sAccessClause + ")";
		}

		// On success a CDBConnector is reloaded with CLoadReleaseOnHoldArgs; a zero row count is
		// audited as denied.
		if (loContext.ExecuteNonQuery(loPassThroughQuery) > 0) {
			modAuditTrail.AuditEvent(moMasterDB, 5138.ToString(), EventGroupEnum.egModify, 35, poDBConnector.EntityID, EventResultEnum.erSuccess, psReason, poDBConnector.MajorVersion, poDBConnector.MinorVersion);
			if (poDBConnector is CDBConnector) {
				IPersistData iFilterData = (IPersistData)poDBConnector;
				CLoadReleaseOnHoldArgs loLoadArgs = new CLoadReleaseOnHoldArgs();
                iFilterData.Load(loLoadArgs);
			}
		} else {
			modAuditTrail.AuditEvent(moMasterDB, 5138.ToString(), EventGroupEnum.egModify, 35, poDBConnector.EntityID, EventResultEnum.erPermissionDenied, psReason, poDBConnector.MajorVersion, poDBConnector.MinorVersion);
			modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_RELEASEONHOLD_DB, "CDocumentManager:ReleaseDBOnHold");
		}
		return true;
	}
    }
}
