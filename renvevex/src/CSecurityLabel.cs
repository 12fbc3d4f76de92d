/*
 * Holds one security label and persists it to tblSecurityLabel through the IPersistData contract.
 * Load fills it from a data row or a replica, or, given a reactivation argument, clears the
 * deactivated mark on an already populated label and flags it dirty for the next Update. Delete
 * never removes the row; it only sets Deactivated and the modified date. Local inserts, updates
 * and deletes each add a replication log entry under type code 30, while writes for a replica skip
 * the log and clear the replica mark instead. Validate requires a name that no other label uses.
 */
using System;
using dmsHelper;

namespace renvevex
{

public class CSecurityLabel : IPersistData, IEntity
{
    IPersistContext moPersistCtx;
    /// <summary>
    /// The constructor does not assign this, so it starts at the enum's zero value. Every Load
    /// branch, Insert and Update set osPersisted, and Delete sets osDestroyed.
    /// </summary>
    ObjectStatus meObjectStatus;
    EditObjFlags meEditFlag;

	/// <summary>
	/// True only from a replica Load until the next Insert, Update or Delete. While it is set,
	/// writes reuse the loaded ID and dates and skip the replication log.
	/// </summary>
	bool mbIsReplica;

	int mlOID;
	string msName = string.Empty;
	string msDescription = string.Empty;
	string msObjectSpaceID = string.Empty;
	LabelTypeEnum meLabelType;
	/// <summary>
	/// Delete sets this instead of removing the row, and a reactivation load clears it. Update
	/// writes its current value either way.
	/// </summary>
	bool mbDeactivated;
	bool mbIsSystemDefined;
	System.DateTime mtCreatedDate = System.DateTime.FromOADate(0);
	System.DateTime mtModifiedDate = System.DateTime.FromOADate(0);



	#region Constructor & Destructor
	/// <summary>
	/// Creates a new, unsaved document security label.
	/// </summary>
	public CSecurityLabel()
	{
		mlOID = 0;
		// New labels default to document labels. The type can change only while the status is
		// osCreated.
		meLabelType = LabelTypeEnum.ltDocument;
	}

	#endregion

	#region Properties and indexer

	/// <summary>
	/// Only the dirty bit is named here. A replica load casts the incoming mask to this type
	/// unchanged.
	/// </summary>
	[Flags]
    enum EditObjFlags
	{
		efNoChange = 0,
		efIsDirty = 1
	}

	/// <summary>
	/// Gets the unique ID of the security label.
	/// </summary>
	/// <value>The unique ID of the security label.</value>
	public int OID 
	{
		get 
		{
			return mlOID;
		}
	}

	/// <summary>
	/// Gets and sets the name of the security label.
	/// </summary>
	/// <value>The name of the security label.</value>
	public string Name 
	{
		get 
		{
			return msName;
		}
		// The Name and Description setters do not touch the edit flags.
		set 
		{
			msName = value;
		}
	}

	/// <summary>
	/// Gets and sets the description of the security label.
	/// </summary>
	/// <value>The description of the security label.</value>
	public string Description 
	{
		get 
		{
			return msDescription;
		}
		set 
		{
			msDescription = value;
		}
	}

	/// <summary>
	/// Gets and sets the type of label this security label is for.
	/// </summary>
	/// <value>The type of label this security label is for.</value>
	public LabelTypeEnum LabelType 
	{
		get 
		{
			return meLabelType;
		}
		set
		{
			// Assignments made after the status leaves osCreated are ignored without an error.
			// Update never writes LabelTypeMask either, so the stored type stays fixed.
			if (meObjectStatus == ObjectStatus.osCreated) 
			{
				meLabelType = value;
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether the security label is a system defined security label.
	/// </summary>
	/// <value><c>true</c> if the security label is a system defined security label; otherwise, <c>false</c>.</value>
	public bool SystemDefined 
	{
		get 
		{
			return mbIsSystemDefined;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="CSecurityLabel"/> is deactivated.
	/// </summary>
	/// <value><c>true</c> if deactivated; otherwise, <c>false</c>.</value>
	public bool Deactivated 
	{
		get 
		{
			return mbDeactivated;
		}
	}

	/// <summary>
	/// Gets the create date of the security label.
	/// </summary>
	/// <value>The create date of the security label.</value>
	public DateTime CreatedDate 
	{
		get 
		{
			return this.mtCreatedDate;
		}
	}

	/// <summary>
	/// Gets the modify date of the security label.
	/// </summary>
	/// <value>The modify date of the security label.</value>
	public DateTime ModifiedDate 
	{
		get 
		{
			return this.mtModifiedDate;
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
			return this.msName;
		}
	}

	int IEntity.EntityTypeCode
	{
		get
		{
			// Constant type code, shared with the ID generator in Insert and with every
			// replication log entry.
			return 30;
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
	/// Returns -1 if the edit flags hold nothing but the dirty flag. Otherwise returns 0.
	/// </summary>
	/// <value></value>
	int IPersistData.IsDirty
	{
		get
		{
			return ((int) meEditFlag | (int) EditObjFlags.efIsDirty) == (int) EditObjFlags.efIsDirty ? -1 : 0;
		}
	}

	/// <summary>
	/// Gets the status of the populating of the entity.
	/// </summary>
	/// <value></value>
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
	/// Resets the editing flags
	/// </summary>
	void IPersistData.ResetDirty()
	{
		meEditFlag = EditObjFlags.efNoChange;
	}

	/// <summary>
	/// Load the entity.
	/// </summary>
	/// <param name="argument">The argument.</param>
	/// <remarks>
	/// You will have to add all the data required to load you entity here.
	/// </remarks>
    void IPersistData.Load(IArguments argument)
	{
		// Reads the row as stored. The replica branch below does not read Deactivated or
		// IsSystemDefined, so those keep whatever values the object already had.
		if (argument is CLoadFromDataset)
		{
			System.Data.DataRow loDataRow = ((CLoadFromDataset) argument).Fields;
            mlOID = Convert.ToInt32(loDataRow["SecurityLabelID"]);
            msName = loDataRow["Name"]?.ToString() ?? "";
            msDescription = loDataRow["Description"]?.ToString() ?? "";
            // The integer is cast straight to LabelTypeEnum, so a value with no named member still
            // loads.
            meLabelType = (LabelTypeEnum)Convert.ToInt32(loDataRow["LabelTypeMask"]);
			mbDeactivated = Convert.ToBoolean(loDataRow["Deactivated"]);
			mbIsSystemDefined = Convert.ToBoolean(loDataRow["IsSystemDefined"]);
			mtCreatedDate = Convert.ToDateTime(loDataRow["CreatedDate"]);
			mtModifiedDate = Convert.ToDateTime(loDataRow["ModifiedDate"]);

			meObjectStatus = ObjectStatus.osPersisted;
			mbIsReplica = false;

        }
        else if (argument is CLoadFromReplica)
		{
			var loLoadFromReplica = (CLoadFromReplica) argument;
			System.Data.DataRow loDataRow = loLoadFromReplica.Fields;


			mlOID = Convert.ToInt32(loDataRow["SecurityLabelID"]);
            msName = loDataRow["Name"]?.ToString() ?? "";
            msDescription = loDataRow["Description"]?.ToString() ?? "";
            meLabelType = (LabelTypeEnum)Convert.ToInt32(loDataRow["LabelTypeMask"]);
			mtCreatedDate = Convert.ToDateTime(loDataRow["CreatedDate"]);
			mtModifiedDate = Convert.ToDateTime(loDataRow["ModifiedDate"]);

			// The replica's mask decides whether the following Insert or Update writes anything.
			meEditFlag = (EditObjFlags) loLoadFromReplica.EditMask;

			meObjectStatus = ObjectStatus.osPersisted;
			mbIsReplica = true;
        }
        else if (argument is CLoadReactivateArgs)
        {
	        // Reactivation reads no columns and relies on fields loaded earlier. It only sets the
	        // dirty bit, so that Update rewrites the row with Deactivated false.
	        meObjectStatus = ObjectStatus.osPersisted;
	        mbDeactivated = false;
	        meEditFlag |= EditObjFlags.efIsDirty;
        }
	}

	/// <summary>
	/// Deletes the entity.
	/// </summary>
    void IPersistData.Delete()
	{
		// System-defined labels raise 8461 before any transaction starts.
		if (mbIsSystemDefined) 
		{
			modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_SYSTEM_DEFINED_SECURITY_LABEL, "CSecurityLabel:IPersistData_Delete");
			return;
		}

		CPassThroughQuery loPTQ = new CPassThroughQuery();
		moPersistCtx.BeginTrans();

		// This is a soft delete: the row and its ID stay in the table, marked deactivated with a
		// fresh UTC modified date.
		loPTQ.SQL = "UPDATE tblSecurityLabel SET Deactivated = " + moPersistCtx.Adaptor().DBBool(true) + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE SecurityLabelID = " + mlOID;
		moPersistCtx.ExecuteNonQuery(loPTQ);

		// The in-memory flag changes only after the statement has run without throwing.
		this.mbDeactivated = true;

		// Only a local delete is logged, with action code 4. Insert logs action code 1 and Update
		// logs 2 under the same type code 30.
		if (mbIsReplica) 
		{
			mbIsReplica = false;
		}
		else 
		{
			// Add this transaction into an audit trial
			modAuditTrail.UpdateReplicationLog(moPersistCtx, 30, mlOID.ToString(), 4, modDateTime.UTCNow(), (int) meEditFlag);
		}

		moPersistCtx.EndTrans();

		// Set even though the row remains, so callers treat the label as deleted.
		meObjectStatus = ObjectStatus.osDestroyed;
	}

	/// <summary>
	/// Inserts the entity.
	/// </summary>
	/// <param name="pbValidate">if set to <c>true</c> [pb validate].</param>
    void IPersistData.Insert(bool pbValidate)
    {
		// The dirty check and validation both run before the transaction opens, so a failed
		// validation has nothing to abort.
		if (((IPersistData) this).IsDirty == 0) 
		{
			return;
		}

		if (pbValidate && !((IPersistData) this).Validate()) 
		{
			return;
		}

		string lsID = string.Empty;
		DateTime ltCreatedDate = DateTime.FromOADate(0);

		CPassThroughQuery loPTQ = new CPassThroughQuery();
		moPersistCtx.BeginTrans();

		// Local labels take the next ID keyed by 30 and the current UTC time. Replicas keep their
		// loaded ID and created date.
		if (!mbIsReplica) 
		{
			CAutoValueGenerator loAVG = new CAutoValueGenerator();
			lsID = loAVG.GetNextID(moPersistCtx, 30);
			ltCreatedDate = modDateTime.UTCNow();
		}
		else 
		{
			lsID = this.mlOID.ToString();
			ltCreatedDate = this.mtCreatedDate;
		}

		// The created date fills both date columns. Deactivated and IsSystemDefined are written
		// from the current fields, which a new label leaves false.
		loPTQ.SQL = "INSERT INTO tblSecurityLabel (SecurityLabelID,Name,Description,LabelTypeMask,Deactivated,IsSystemDefined,CreatedDate,ModifiedDate) VALUES (";
		loPTQ.SQL += lsID;
		loPTQ.SQL += "," + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
		loPTQ.SQL += "," + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);
		loPTQ.SQL += "," + ((int)meLabelType).ToString();
		loPTQ.SQL += "," + moPersistCtx.Adaptor().DBBool(mbDeactivated);
		loPTQ.SQL += "," + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined);
		loPTQ.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ltCreatedDate);
		loPTQ.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ltCreatedDate);
		loPTQ.SQL += ")";

		moPersistCtx.ExecuteNonQuery(loPTQ);

		// The log entry is written inside the same transaction as the INSERT, with action code 1
		// and the edit mask as it stands before ResetDirty clears it.
		if (!mbIsReplica) 
		{
			mlOID = Convert.ToInt32(lsID);
			mtCreatedDate = ltCreatedDate;
			mtModifiedDate = ltCreatedDate;

			// Add this transaction into an audit trial
			modAuditTrail.UpdateReplicationLog(moPersistCtx, 30, mlOID.ToString(), 1, ltCreatedDate, (int) meEditFlag);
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
		if (((IPersistData) this).IsDirty == 0) 
		{
			return;
		}

		DateTime ltModifiedDate = DateTime.FromOADate(0);

		// Here validation runs inside the transaction and aborts it on failure, whereas Insert
		// validates before opening one.
		moPersistCtx.BeginTrans();

		if (pbValidate && !((IPersistData) this).Validate()) 
		{
			moPersistCtx.EndTrans(TransactionEnum.teAbort);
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

		// Only the name, description and deactivated state are rewritten. LabelTypeMask,
		// IsSystemDefined and CreatedDate never change through an update.
		loPTQ.SQL = "UPDATE tblSecurityLabel SET ";
		loPTQ.SQL += "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ltModifiedDate);
		loPTQ.SQL += ",Name = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
		loPTQ.SQL += ",Description = " + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);
		loPTQ.SQL += ",Deactivated = " + moPersistCtx.Adaptor().DBBool(mbDeactivated);
		loPTQ.SQL += " WHERE tblSecurityLabel.SecurityLabelID = " + mlOID;

		moPersistCtx.ExecuteNonQuery(loPTQ);

		// A local update records the new modified date and logs action code 2 inside the
		// transaction. A replica keeps its loaded date and drops its replica mark.
		if (!mbIsReplica) 
		{
			this.mtModifiedDate = ltModifiedDate;

			// Add this transaction into an audit trial
			modAuditTrail.UpdateReplicationLog(moPersistCtx, 30, mlOID.ToString(), 2, ltModifiedDate, (int) meEditFlag);
		}
		else 
		{
			mbIsReplica = false;
		}

		moPersistCtx.EndTrans();
		((IPersistData) this).ResetDirty();
		meObjectStatus = ObjectStatus.osPersisted;
    }

    bool IPersistData.Validate()
	{
		// An empty name raises 8405 before any query runs, so the duplicate check never compares
		// an empty name.
		if (string.IsNullOrEmpty(msName)) 
		{
			modErrorHandling.RaiseError(modErrorNumbers.ERR_SL_NAME_NOTSET, "CSecurityLabel:IPersistData_Validate");
			return false;
		}
		
		CPassThroughQuery loPTQ = new CPassThroughQuery();
		// Any other row with the same name clashes, whether active or deactivated. Excluding the
		// label's own ID lets an update keep its unchanged name, and for a new label mlOID is
		// still 0.
		loPTQ.SQL = "SELECT 1 ";
		loPTQ.SQL += "FROM tblSecurityLabel ";
		loPTQ.SQL += "WHERE SecurityLabelID <> " + mlOID ;
		loPTQ.SQL += " AND Name = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255) ;

		// Any result above zero, such as the 1 selected for a matching row, raises 8406 with the
		// clashing name.
		if (Convert.ToInt32(moPersistCtx.ExecuteScalar(loPTQ, "0")) > 0) 
		{
			modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_SL, "CSecurityLabel:IPersistData_Validate", msName);
			return false;
		}

		return true;
	}
	#endregion
}
}
