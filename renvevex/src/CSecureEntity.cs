/*
 * Holds one secure entity record in memory and persists it to tblSecureEntity through the
 * IPersistData contract. Load fills the fields from a data row, either as a local read or as a
 * replica that also carries its edit mask. Property setters raise edit flags, and Insert and
 * Update test those flags before writing anything. Insert draws a fresh ID for local objects but
 * reuses the loaded ID and dates for replicas. Delete removes role links, then privileges, then
 * the entity row inside one transaction, and a persist context must be assigned before any call
 * that touches the database.
 */
using System;
using dmsHelper;

namespace renvevex
{

public class CSecureEntity : IPersistData, IEntity
{
    /// <summary>
    /// Supplied by the caller through IPersistData.PersistContext. Every transaction, query and SQL
    /// literal goes through it, so Insert, Update and Delete need it set first.
    /// </summary>
    IPersistContext moPersistCtx;
    /// <summary>
    /// Starts as osCreated in the constructor, becomes osPersisted after Load, Insert or Update,
    /// and osDestroyed after Delete. Validate demands an entity type code only while the status is
    /// still osCreated.
    /// </summary>
    ObjectStatus meObjectStatus;
    /// <summary>
    /// A bit set of EditObjFlags. A replica load replaces it wholesale with the replica's mask, and
    /// ResetDirty clears it after a successful write.
    /// </summary>
    EditObjFlags meEditFlag;

	int mlOID;
	int mlEntityTypeCode;
	string msEntityTypeCodeName = string.Empty;
	string msDBGUID = string.Empty;
	string msDBName = string.Empty;
	string msObjectSpaceID = string.Empty;
	bool mbIsSystemDefined;
	/// <summary>
	/// The OLE Automation base date stands for a date not yet read or written. Load, Insert and
	/// Update replace it.
	/// </summary>
	DateTime mtCreatedDate = DateTime.FromOADate(0);
	DateTime mtModifiedDate = DateTime.FromOADate(0);
	/// <summary>
	/// True only from a replica Load until the next Insert, Update or Delete. While it is set,
	/// writes reuse the loaded ID and dates instead of generating new ones.
	/// </summary>
	bool mbIsReplica;

	#region Constructor & Destructor

	/// <summary>
	/// Creates a new, unsaved secure entity.
	/// </summary>
	public CSecureEntity()
	{
		mlOID = 0;
		// A new entity counts as osCreated, which makes Validate insist that EntityTypeCode was
		// assigned at least once.
		meObjectStatus = ObjectStatus.osCreated;
	}

	#endregion

	#region Properties and indexer

	/// <summary>
	/// efEntityTypeCodeSet records that the type code was assigned, because the field's default of
	/// 0 cannot be told apart from a deliberate 0.
	/// </summary>
	[Flags]
    enum EditObjFlags
	{
		efNoChange = 0, 
		efIsDirty = 1, 
		efEntityTypeCodeSet = 2
	}

	/// <summary>
	/// Gets the unique ID of the secure entity.
	/// </summary>
	/// <value>The unique ID of the secure entity.</value>
	public int OID 
	{
		get 
		{
			return mlOID;
		}
	}

	/// <summary>
	/// Gets or sets the entity type code of the secure entity.
	/// </summary>
	/// <value>The entity type code of the secure entity.</value>
	public int EntityTypeCode 
	{
        get 
		{
			return mlEntityTypeCode;
		}
		set 
		{
			mlEntityTypeCode = value;
			// Sets both bits, so the object reports dirty and also passes the new-entity check in
			// Validate. The other setters raise only efIsDirty.
			meEditFlag |= EditObjFlags.efIsDirty|EditObjFlags.efEntityTypeCodeSet;
		}
	}

	/// <summary>
	/// Gets and sets the name of the entity type code.
	/// </summary>
	/// <value>The name of the entity type code.</value>
	public string EntityTypeCodeName 
	{
		get 
		{
			return msEntityTypeCodeName;
		}
		set 
		{
			msEntityTypeCodeName = value;
			meEditFlag |= EditObjFlags.efIsDirty;
		}
	}

	/// <summary>
	/// Gets the name of the database.
	/// </summary>
	/// <value>The name of the database.</value>
	public string DBName 
	{
		get 
		{
			return this.msDBName;
		}
	}

	/// <summary>
	/// Gets and sets the GUID of the database.
	/// </summary>
	/// <value>The GUID of the database.</value>
	public string DBGUID 
	{
		get 
		{
			return msDBGUID;
		}
		set 
		{
			msDBGUID = value;
			meEditFlag |= EditObjFlags.efIsDirty;
		}
	}

	#endregion
	#region IEntity Members
	int IEntity.EntityID
	{
		get
		{
			return mlOID;
		}
	}
	string IEntity.EntityIDName
	{
		get
		{
			return this.msEntityTypeCodeName;
		}
	}
	int IEntity.EntityTypeCode
	{
		get
		{
			// Constant type code for every secure entity. The same 44 keys the ID sequence in
			// Insert.
			return 44;
		}
	}

	string IEntity.EntityTypeName
	{
		get
		{
			return string.Empty;
		}
	}

	int IEntity.MajorVersion
	{
		get
		{
			return 0;
		}
	}
	int IEntity.MinorVersion
	{
		get
		{
			return 0;
		}
	}

	#endregion
	#region IPersistData Members
	/// <summary>
	/// Returns the ID of the object.
	/// </summary>
	/// <value>The ID of the object.</value>
	string IPersistData.ID
	{
		get
		{
			return this.mlOID.ToString();
		}
	}

	/// <summary>
	/// Returns -1 if the object has been changed. Otherwise returns 0.
	/// </summary>
	/// <value></value>
	int IPersistData.IsDirty
	{
		get
		{
			// Only the efIsDirty bit counts. A mask of 3 (dirty plus type code set) gives -1,
			// while a mask of 2 alone gives 0.
			return (((int)meEditFlag & (int)EditObjFlags.efIsDirty) == (int)EditObjFlags.efIsDirty) ? -1 : 0;
		}
	}

	ObjectStatus IPersistData.Status
	{
		get
		{
			return this.meObjectStatus;
		}
	}

	/// <summary>
	/// Gets and sets the context of the object.
	/// </summary>
	/// <value></value>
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

	/// <summary>
	/// Load the entity.
	/// </summary>
	/// <param name="poArgument">The poArgument.</param>
	/// <remarks>
	/// You will have to add all the data required to load you entity here.
	/// </remarks>
    void IPersistData.Load(IArguments poArgument)
	{
		// A dataset load marks the object persisted and not a replica, and it leaves the edit
		// flags as they were. DBName is read here, but Insert and Update never write it.
		if (poArgument is CLoadFromDataset)
		{
			System.Data.DataRow loDataRow = ((CLoadFromDataset) poArgument).Fields;
            // The numeric, boolean and date columns must be non-null, because Convert throws
            // InvalidCastException on DBNull. Only the string columns tolerate nulls.
            mlOID = Convert.ToInt32(loDataRow["SecureEntityID"]);
            mlEntityTypeCode = Convert.ToInt32(loDataRow["EntityTypeCode"]);
            // DBNull.ToString returns an empty string, so a null name is stored as empty. Validate
            // later rejects an empty name with 8403.
            msEntityTypeCodeName = loDataRow["EntityTypeCodeName"]?.ToString() ?? "";
            msDBGUID = loDataRow["DBGuid"]?.ToString() ?? "";
            msDBName = loDataRow["DBName"]?.ToString() ?? "";
            mbIsSystemDefined = Convert.ToBoolean(loDataRow["IsSystemDefined"]);
            mtCreatedDate = Convert.ToDateTime(loDataRow["CreatedDate"]);
            mtModifiedDate = Convert.ToDateTime(loDataRow["ModifiedDate"]);

            meObjectStatus = ObjectStatus.osPersisted;
            mbIsReplica = false;

        }
        else if (poArgument is CLoadFromReplica)
		{
			var loLoadFromReplica = (CLoadFromReplica) poArgument;
			System.Data.DataRow loDataRow = loLoadFromReplica.Fields;
			mlOID = Convert.ToInt32(loDataRow["SecureEntityID"]);
			mlEntityTypeCode = Convert.ToInt32(loDataRow["EntityTypeCode"]);
            msEntityTypeCodeName = loDataRow["EntityTypeCodeName"]?.ToString() ?? "";
            msDBGUID = loDataRow["DBGuid"]?.ToString() ?? "";
            msDBName = loDataRow["DBName"]?.ToString() ?? "";
            mbIsSystemDefined = Convert.ToBoolean(loDataRow["IsSystemDefined"]);
			mtCreatedDate = Convert.ToDateTime(loDataRow["CreatedDate"]);
			mtModifiedDate = Convert.ToDateTime(loDataRow["ModifiedDate"]);

			// Copies the replica's edit mask, so the next Insert or Update sees the dirty state
			// that came with the replica. A mask without efIsDirty makes both writes return
			// without doing anything.
			meEditFlag = (EditObjFlags) loLoadFromReplica.EditMask;

			meObjectStatus = ObjectStatus.osPersisted;
			mbIsReplica = true;
        }
	}

	/// <summary>
	/// Resets the editing flags
	/// </summary>
    void IPersistData.ResetDirty()
	{
		meEditFlag = EditObjFlags.efNoChange;
	}

	/// <summary>
	/// Deletes the entity.
	/// </summary>
    void IPersistData.Delete()
	{
		// System-defined entities are refused before any transaction starts, so this path has
		// nothing to roll back.
		if (mbIsSystemDefined) 
		{
			modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_SYSTEMDEFINED_SECUREENTITY, "CSecureEntity:IPersistData_Delete ");
			return;
		}

		CPassThroughQuery loPTQ = new CPassThroughQuery();
		// Role links are found through a subquery on tblPrivileges, so they must be deleted before
		// the privileges are. In the other order the subquery would match nothing and the links
		// would remain.
		moPersistCtx.BeginTrans();
		try
		{

		// remove this secure entity from the roles
		loPTQ.SQL = "DELETE FROM tblRolePrivilegeLink WHERE PrivilegeID IN (" +
			"SELECT tblPrivileges.PrivilegeID " +
			"FROM tblPrivileges " +
			"INNER JOIN tblSecureEntity ON (tblPrivileges.SecureEntityID = tblSecureEntity.SecureEntityID) " +
			"WHERE tblSecureEntity.SecureEntityID = " + this.mlOID + ") ";
		moPersistCtx.ExecuteNonQuery(loPTQ);

		// remove the privileges
		loPTQ.SQL = "DELETE FROM tblPrivileges WHERE SecureEntityID = " + this.mlOID;
		moPersistCtx.ExecuteNonQuery(loPTQ);

		// remove the security entity
		loPTQ.SQL = "DELETE FROM tblSecureEntity WHERE SecureEntityID = " + this.mlOID;
		moPersistCtx.ExecuteNonQuery(loPTQ);
		}
		catch
		{
			moPersistCtx.EndTrans(TransactionEnum.teAbort);
			throw;
		}

		if (mbIsReplica) 
		{
			mbIsReplica = false;
		}
		moPersistCtx.EndTrans();

		meObjectStatus = ObjectStatus.osDestroyed;
	}

	/// <summary>
	/// Inserts the entity.
	/// </summary>
	/// <param name="pbValidate">if set to <c>true</c> [pb validate].</param>
    void IPersistData.Insert(bool pbValidate)
	{
		// Returns silently when efIsDirty is clear. For example, a new entity whose setters were
		// never called is never written.
		if (((IPersistData) this).IsDirty==0) 
		{
			return;
		}

		string lsID = string.Empty;
		DateTime ltCreatedDate = DateTime.FromOADate(0);

		moPersistCtx.BeginTrans();

		// Validation runs inside the open transaction and aborts it on failure, whereas Update
		// validates without a transaction.
		if (pbValidate && !((IPersistData) this).Validate()) 
		{
			moPersistCtx.EndTrans(TransactionEnum.teAbort);

			return;
		}

		try
		{
		CPassThroughQuery loPTQ = new CPassThroughQuery();
		// Local objects take the next ID keyed by 44 and stamp the current UTC time. Replicas keep
		// the ID and created date they were loaded with, so the row is stored under that ID.
		if (!mbIsReplica) 
		{
			CAutoValueGenerator loAVG = new CAutoValueGenerator();
			lsID = loAVG.GetNextID(moPersistCtx, 44);
			ltCreatedDate = modDateTime.UTCNow();
		}
		else 
		{
			lsID = this.mlOID.ToString();
			ltCreatedDate = this.mtCreatedDate;
		}

         // The created date fills both date columns, so a new row has equal created and modified
         // dates. The adaptor renders strings (capped at 255), the flag and the dates as SQL
         // literals, while the ID and type code are appended as plain text.
         loPTQ.SQL = "INSERT INTO tblSecureEntity (SecureEntityID,EntityTypeCode,EntityTypeCodeName,DBGUID,IsSystemDefined,CreatedDate,ModifiedDate) VALUES (";
         loPTQ.SQL += lsID;
         loPTQ.SQL += "," + mlEntityTypeCode.ToString();
         loPTQ.SQL += "," + moPersistCtx.Adaptor().DBStringW(msEntityTypeCodeName, false, 255);
         loPTQ.SQL += "," + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 255);
         loPTQ.SQL += "," + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined);
         loPTQ.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ltCreatedDate);
         loPTQ.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ltCreatedDate);
         loPTQ.SQL += ")";

         moPersistCtx.ExecuteNonQuery(loPTQ);
		}
		catch
		{
			moPersistCtx.EndTrans(TransactionEnum.teAbort);
			throw;
		}

		// A local object adopts the generated ID and dates only after the INSERT has run. A
		// replica already holds them and just loses its replica mark.
		if (!mbIsReplica) 
		{
			mlOID = Convert.ToInt32(lsID);
			mtCreatedDate = ltCreatedDate;
			mtModifiedDate = ltCreatedDate;
		}
		else 
		{
			mbIsReplica = false;
		}

		moPersistCtx.EndTrans();
		((IPersistData) this).ResetDirty();
		meObjectStatus = ObjectStatus.osPersisted;
	}

	/// <summary>
	/// Updates the entity.
	/// </summary>
	/// <param name="pbValidate">if set to <c>true</c> [pb validate].</param>
    void IPersistData.Update(bool pbValidate)
	{
		// A clean object returns before the system-defined check, so only a dirty system entity
		// raises 8400.
		if (((IPersistData) this).IsDirty==0) 
		{
			return;
		}

		DateTime ltModifiedDate = DateTime.FromOADate(0);

		if (mbIsSystemDefined) 
		{
			modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_UPDATE_SYSTEMDEFINED_SECUREENTITY, "CSecureEntity:IPersistData_Update ");
			return;
		}

		if (pbValidate && !((IPersistData) this).Validate()) 
		{
			return;
		}

		CPassThroughQuery loPTQ = new CPassThroughQuery();
		// Local updates stamp the current UTC time. A replica keeps the modified date it was
		// loaded with.
		if (!mbIsReplica) 
		{
			ltModifiedDate = modDateTime.UTCNow();
		}
		else 
		{
			ltModifiedDate = this.mtModifiedDate;
		}

        // Every editable column is rewritten regardless of which setter ran. IsSystemDefined and
        // CreatedDate are left untouched.
        loPTQ.SQL = "UPDATE tblSecureEntity SET ";
        loPTQ.SQL += "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ltModifiedDate); 
         loPTQ.SQL += ",EntityTypeCode = " + mlEntityTypeCode.ToString();
         loPTQ.SQL += ",EntityTypeCodeName = " + moPersistCtx.Adaptor().DBStringW(msEntityTypeCodeName, false, 255);
         loPTQ.SQL += ",DBGUID = " + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 255);
         loPTQ.SQL += " WHERE SecureEntityID = " + mlOID.ToString();

         moPersistCtx.ExecuteNonQuery(loPTQ);

		if (!mbIsReplica) 
		{
			this.mtModifiedDate = ltModifiedDate;
		}
		else 
		{
			mbIsReplica = false;
		}
		((IPersistData) this).ResetDirty();
		meObjectStatus = ObjectStatus.osPersisted;
	}

	/// <summary>
	/// Validates this entity.
	/// </summary>
    bool IPersistData.Validate()
	{
		// The checks run in order and stop at the first failure: 8402 for an empty GUID, 8403 for
		// an empty type name, and 8404 for a new entity whose type code was never set.
		if (string.IsNullOrEmpty(msDBGUID)) 
		{
			modErrorHandling.RaiseError(modErrorNumbers.ERR_DATABASE_GUID_NOTSET, "CSecureEntity:IPersistData_Validate");
			return false;
		}

		if (string.IsNullOrEmpty(msEntityTypeCodeName)) 
		{
			modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITYTYPECODENAME_NOTSET, "CSecureEntity:IPersistData_Validate");
			return false;
		}

		// Loaded entities skip this check. For example, a replica with mask 1 and status
		// osPersisted passes even though bit 2 is clear.
		if (meObjectStatus == ObjectStatus.osCreated && (meEditFlag & EditObjFlags.efEntityTypeCodeSet)==0) 
		{
			modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITYTYPECODE_NOTSET, "CSecureEntity:IPersistData_Validate");
			return false;
		}

		return true;
	}
	#endregion




}
}
