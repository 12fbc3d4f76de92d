/*
 * Holds one record series in memory and persists it to tblRecordSeries through the IPersistData
 * contract. An object is either built new and filled through Name, SetEntityTypeCode, SetStatus
 * and BindToRetentionLabel, or filled from a CLoadFromDataset row by Load, which marks it Fetched.
 * Every setter ORs the dirty bit into meEditFlag; Insert and Update return at once while that bit
 * is clear and clear it after a successful write. The persist context must be assigned before
 * Insert, Update, Delete or Validate, because all of them open transactions, build SQL and read
 * the session and schema through it.
 */
using System;
using System.Data;

using dmsHelper;

#pragma warning disable CS1591

namespace renvevex
{
	public class CRecordSeries : IPersistData, IEntity
	{
		/// <summary>
		/// Bit flags ORed into meEditFlag. IsDirty tests the dirty bit with a mask, so its answer
		/// stays correct when other bits are set.
		/// </summary>
		[Flags()]
		private enum RecordSeriesObjEditFlags
		{
			efNoChange = 0,
			efIsDirty = 1
		}
		
		/// <summary>
		/// Supplies transactions, SQL execution, literal formatting and the current user's IDs. It
		/// is also cast to IDB to reach the session and schema, so the object assigned here must
		/// implement that interface too.
		/// </summary>
		private IPersistContext moPersistCtx;
		private bool mbCacheInfo;
		/// <summary>
		/// Insert and BindToRetentionLabel do nothing unless this equals New. Load and a successful
		/// Insert set it to Fetched, and a successful Delete sets it to Deleted.
		/// </summary>
		private ObjectStatus meObjectStatus;
		private RecordSeriesObjEditFlags meEditFlag;

		private string msObjectSpaceID = string.Empty;
		private int mlOID;
		private string msName = string.Empty;
		private CEnumValue moEntityTypeCode;
		private CEnumValue moStatus;
		/// <summary>
		/// Null means the series has no retention label. Insert then writes NULL, and Load sets it
		/// back to null when the column is DBNull.
		/// </summary>
		private CEntityProxy moRetentionLabel;
		private DateTime mtCreatedDate;
		private DateTime mtModifiedDate;
		private CSecurityObjectProxy moModifiedBy;
		private CSecurityObjectProxy moCreator;
		private CSecurityObjectProxy moOwner;
		private CSecurityObjectProxy moOwningGroup;

		/// <summary>
		/// The three interval pairs are filled only by Load. Each count is 0, with type value 0 and
		/// an empty label, when its interval column is DBNull. Insert and Update never write them.
		/// </summary>
		private int mlRetentionInterval;
		private CEnumValue moRetentionIntervalType;
		private int mlArchiveInterval;
		private CEnumValue moArchiveIntervalType;
		private int mlDeleteInterval;
		private CEnumValue moDeleteIntervalType;

		/// <summary>
		/// Starts at the OLE Automation base date from FromOADate(0). Only Load, or SetStatus when
		/// the status changes to rsMarkedAsArchived, replaces it.
		/// </summary>
		private DateTime mtArchivedOn;
		private bool mbIsInWorkflow;
		private CEntityProxy moSecurityLabel = null;

		/// <summary>
		/// Each principal proxy gets the same principal type that Load assigns later: owner as
		/// user, owning group as group, and creator and modifier as audit users. Both dates start
		/// at the current UTC time, and Insert replaces them.
		/// </summary>
		public CRecordSeries()
		{
			mlOID = 0;
			moCreator = new CSecurityObjectProxy();
			moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
			moOwner = new CSecurityObjectProxy();
			moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
			moOwningGroup = new CSecurityObjectProxy();
			moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
			moModifiedBy = new CSecurityObjectProxy();
			moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
			mtCreatedDate = modDateTime.UTCNow();
			mtModifiedDate = modDateTime.UTCNow();

			moEntityTypeCode = new CEnumValue();
			moEntityTypeCode.Value = 0;
			moStatus = new CEnumValue();
			moStatus.Value = 0;
			moRetentionIntervalType = new CEnumValue();
			moRetentionIntervalType.Value = 0;
			moArchiveIntervalType = new CEnumValue();
			moArchiveIntervalType.Value = 0;
			moDeleteIntervalType = new CEnumValue();
			moDeleteIntervalType.Value = 0;
			mtArchivedOn = DateTime.FromOADate(0);

			mbIsInWorkflow = false;
		}

		#region Public Properties

		public int OID
		{
			get
			{
				return mlOID;
			}
		}

		
		/// <summary>
		/// Any assignment marks the object dirty, even one that repeats the current value.
		/// </summary>
		public string Name
		{
			set
			{
				msName = value;
				this.meEditFlag |= RecordSeriesObjEditFlags.efIsDirty;
			}
			get
			{
				return msName;
			}
		}

		
		public CEnumValue EntityTypeCode
		{
			get
			{
				return moEntityTypeCode;
			}
		}

		public CEnumValue Status
		{
			get
			{
				return moStatus; 
			}
		}

		public CEntityProxy RetentioLabel
		{
			get 
			{
				return moRetentionLabel;
			}
		}
	
		public int RetentionInterval
		{
			get
			{
				return mlRetentionInterval; 
			}
		}

		public CEnumValue RetentionIntervalType
		{
			get
			{
				return moRetentionIntervalType; 
			}
		}

		public int	ArchiveInterval
		{
			get
			{
				return mlArchiveInterval; 
			}
		}

		public CEnumValue ArchiveIntervalType
		{
			get
			{
				return moArchiveIntervalType; 
			}
		}

		public int DeleteInterval
		{
			get
			{
				return mlDeleteInterval;
			}
		}
		
		public CEnumValue DeleteIntervalType
		{
			get
			{
				return moDeleteIntervalType;
			}
		}
		
		public bool IsInWorkflow
		{
			get
			{
				return mbIsInWorkflow;
			}
		}
		public CEntityProxy SecurityLabel
		{
			get
			{
				return moSecurityLabel;
			}
		}

		
		public DateTime CreatedDate
		{
			get
			{
				return mtCreatedDate;
			}
		}
		
		public DateTime ModifiedDate
		{
			get
			{
				return mtModifiedDate;
			}
		}
		
		public DateTime ArchivedOn
		{
			get
			{
				return mtArchivedOn;
			}
		}
		
		public CSecurityObjectProxy ModifiedBy
		{
			get
			{
				return moModifiedBy;
			}
		}
		
		public CSecurityObjectProxy Owner
		{
			get
			{
				return moOwner;
			}
		}

		public CSecurityObjectProxy Creator
		{
			get
			{
				return moCreator;
			}
		}

		public CSecurityObjectProxy OwningGroup
		{
			get
			{
				return moOwningGroup;
			}
		}
		#endregion
        #region Public Methods

		/// <summary>
		/// Marks the object dirty whatever the value. Validate later rejects a code for which the
		/// schema has no entity.
		/// </summary>
		public void SetEntityTypeCode(int eEntityTypeCode)
		{
			moEntityTypeCode.Value = eEntityTypeCode;
			this.meEditFlag |= RecordSeriesObjEditFlags.efIsDirty;
		}
        /// <summary>
        /// Returns without marking the object dirty when the status is unchanged. Because of that,
        /// setting rsMarkedAsArchived a second time keeps the first ArchivedOn stamp.
        /// </summary>
        public void SetStatus(RecordSeriesStatusEnum eStatus)
        {
            if (moStatus.Value == (int)eStatus)
            {
                return;
            }
            moStatus.Value = (int)eStatus;
            if (eStatus == RecordSeriesStatusEnum.rsMarkedAsArchived)
            {
                mtArchivedOn = modDateTime.UTCNow();
            }
            this.meEditFlag |= RecordSeriesObjEditFlags.efIsDirty;
        }
		/// <summary>
		/// Acts only on a New object and returns silently on any other status, leaving the label as
		/// it was. A null argument clears the label. A CRetentionLabel is copied into a proxy
		/// through Deserialize with a CLoadFromIEntity, reusing any existing proxy. A CEntityProxy
		/// is kept by reference when its type code is 57. Any other input throws, so the dirty bit
		/// is set only when the bind succeeds.
		/// </summary>
		public void BindToRetentionLabel(IEntity poRetentionLabel)
		{
			CLoadFromIEntity loadArg;

			if (meObjectStatus != ObjectStatus.New)
				return;

			if (poRetentionLabel == null)
			{
				moRetentionLabel = null;
			}
			else if (poRetentionLabel is CRetentionLabel)
			{
				if (moRetentionLabel == null)
					moRetentionLabel = new CEntityProxy();
				loadArg = new CLoadFromIEntity();
				loadArg.Entity = poRetentionLabel;
				((ISerializable)moRetentionLabel).Deserialize(loadArg);
			}
			else if (poRetentionLabel is CEntityProxy )
			{	
				if (poRetentionLabel.EntityTypeCode == 57) //Entity Type for RetentionLabel
				{
					moRetentionLabel = (CEntityProxy)poRetentionLabel;
				}
				else
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}
			}
			else
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}

			this.meEditFlag |= RecordSeriesObjEditFlags.efIsDirty;
		}
		#endregion

		#region IEntity Members
		/// <summary>
		/// The database ID. It is 0 until Insert or Load sets it.
		/// </summary>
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

		/// <summary>
		/// The same fixed code is passed as the entity type to GetNextID, GetEntityByTypeCode and
		/// AccessCheckCondition below.
		/// </summary>
		int IEntity.EntityTypeCode
		{
			get
			{
				return 62;  //Entity Type for RecordSeries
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

		//Return the ID of the CPersistData Object
		string IPersistData.ID
		{
			get
			{
				return mlOID.ToString();
			}
		}

		/// <summary>
		/// Returns -1 for dirty and 0 for clean, not a bool. The callers here compare it with 0, so
		/// any nonzero value reads as dirty.
		/// </summary>
		int IPersistData.IsDirty
		{
			get
			{
				if ((meEditFlag & RecordSeriesObjEditFlags.efIsDirty) == RecordSeriesObjEditFlags.efIsDirty)
				{
					return -1;
				}
				return 0;
			}
		}

		IPersistContext IPersistData.PersistContext
		{
			set
			{
				moPersistCtx = value;
			}
			get
			{
				return moPersistCtx;
			}
		}

		ObjectStatus IPersistData.Status
		{
			get
			{
				return meObjectStatus;
			}
		}

		/// <summary>
		/// Clears every edit bit at once. Insert and Update call it after a successful write.
		/// </summary>
		void IPersistData.ResetDirty()
		{
			this.meEditFlag = RecordSeriesObjEditFlags.efNoChange;
		}

		/// <summary>
		/// Handles only a CLoadFromDataset argument; any other argument leaves the object and its
		/// status untouched. The row must hold every column read below, because the DataRow indexer
		/// throws for a missing column.
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{

			DataRow rsRecordSeries;

			if (poArgument is CLoadFromDataset)
			{
				rsRecordSeries = ((CLoadFromDataset)poArgument).Fields;

                // This ID and the EntityTypeCode, Status, IsInWorkflow, date and principal ID
                // columns are converted without a DBNull check. A null in any of them makes
                // Convert throw InvalidCastException.
                mlOID = Convert.ToInt32(rsRecordSeries["RecordSeriesID"]);
				// Database nulls arrive as DBNull.Value, not null, and Convert.ToString turns
				// DBNull into an empty string, so either way the name ends up empty.
				msName = Convert.ToString((rsRecordSeries["Name"] == null) ? "": rsRecordSeries["Name"]);
				moEntityTypeCode.Value = Convert.ToInt32(rsRecordSeries["EntityTypeCode"]);
				moEntityTypeCode.Label = Convert.ToString((rsRecordSeries["EntityTypeCodeName"] == null) ? "" : rsRecordSeries["EntityTypeCodeName"]);
				
				// When the row has a label ID, an existing proxy is reused and only its ID and
				// name are overwritten. A proxy created here gets type code 57 first.
				if (!(rsRecordSeries["RetentionLabelID"] == System.DBNull.Value))
				{
					if (moRetentionLabel == null)
					{
						moRetentionLabel = new CEntityProxy();
						moRetentionLabel.EntityTypeCode = 57; //Entity Type for RetentionLabel
					}

                    moRetentionLabel.EntityID = Convert.ToInt32(rsRecordSeries["RetentionLabelID"]);
					moRetentionLabel.EntityIDName = Convert.ToString((rsRecordSeries["RetentionLabelIDName"] == null) ? "" : rsRecordSeries["RetentionLabelIDName"]);
				}
				else
				{
					moRetentionLabel = null;
				}

				moStatus.Value = Convert.ToInt32(rsRecordSeries["Status"]);
				moStatus.Label = Convert.ToString((rsRecordSeries["StatusName"] == null) ? "" : rsRecordSeries["StatusName"]);

				mbIsInWorkflow = Convert.ToBoolean(rsRecordSeries["IsInWorkflow"]);

				mtCreatedDate = Convert.ToDateTime(rsRecordSeries["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(rsRecordSeries["ModifiedDate"]);
				mtArchivedOn = Convert.ToDateTime(rsRecordSeries["ArchivedOn"]);
				
				// Only the count column is tested for DBNull. When it has a value, the matching
				// type column is converted as well and must then be non-null.
				if (!(rsRecordSeries["RetentionInterval"] == System.DBNull.Value))
				{
                    mlRetentionInterval = Convert.ToInt32(rsRecordSeries["RetentionInterval"]);
                    moRetentionIntervalType.Value = Convert.ToInt32(rsRecordSeries["RetentionIntervalType"]);
					moRetentionIntervalType.Label = Convert.ToString((rsRecordSeries["RetentionIntervalTypeName"] == null) ? "" : rsRecordSeries["RetentionIntervalTypeName"]);
				}
				else
				{
					mlRetentionInterval = 0;
					moRetentionIntervalType.Value = 0;
					moRetentionIntervalType.Label = "";
				}


				if (!(rsRecordSeries["ArchiveInterval"] == System.DBNull.Value))
				{
					mlArchiveInterval = Convert.ToInt32(rsRecordSeries["ArchiveInterval"]);
					moArchiveIntervalType.Value = Convert.ToInt32(rsRecordSeries["ArchiveIntervalType"]);
					moArchiveIntervalType.Label = Convert.ToString((rsRecordSeries["ArchiveIntervalTypeName"] == null) ? "" : rsRecordSeries["ArchiveIntervalTypeName"]);
				}
				else
				{
					mlArchiveInterval = 0;
					moArchiveIntervalType.Value = 0;
					moArchiveIntervalType.Label = "";
				}

				if (!(rsRecordSeries["DeleteInterval"] == System.DBNull.Value))
				{
					mlDeleteInterval = Convert.ToInt32(rsRecordSeries["DeleteInterval"]);
					moDeleteIntervalType.Value = Convert.ToInt32(rsRecordSeries["DeleteIntervalType"]);
					moDeleteIntervalType.Label = Convert.ToString((rsRecordSeries["DeleteIntervalTypeName"] == null) ? "" : rsRecordSeries["DeleteIntervalTypeName"]);
				}
				else
				{
					mlDeleteInterval = 0;
					moDeleteIntervalType.Value = 0;
					moDeleteIntervalType.Label = "";
				}

                // Principal types are set again here, so a loaded object carries the same types
                // the constructor gives, whatever the proxies held before.
                moOwner.ID = Convert.ToInt32(rsRecordSeries["OwnerID"]);
				moOwner.Name = Convert.ToString((rsRecordSeries["OwnerIDName"] == null) ? "" : rsRecordSeries["OwnerIDName"]);
				moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
				moOwningGroup.ID = Convert.ToInt32(rsRecordSeries["OwningGroupID"]);
				moOwningGroup.Name = Convert.ToString((rsRecordSeries["OwningGroupIDName"] == null) ? "" : rsRecordSeries["OwningGroupIDName"]);
				moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
				moCreator.ID = Convert.ToInt32(rsRecordSeries["CreatorId"]);
				moCreator.Name = Convert.ToString((rsRecordSeries["CreatorIDName"] == null) ? "" : rsRecordSeries["CreatorIDName"]);
				moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
				moModifiedBy.ID = Convert.ToInt32(rsRecordSeries["ModifiedByUserID"]);
				moModifiedBy.Name = Convert.ToString((rsRecordSeries["ModifiedByUserIDName"] == null) ? "" : rsRecordSeries["ModifiedByUserIDName"]);
				moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

				// Same pattern as the retention label: an existing proxy is reused, a new one gets
				// type code 30, and a DBNull ID clears the field.
				if (!(rsRecordSeries["SecurityLabelID"] == System.DBNull.Value))
				{
					if (moSecurityLabel == null)
					{
						moSecurityLabel = new CEntityProxy();
						moSecurityLabel.EntityTypeCode = 30; //Entity Type for SecurityLabel
					}

                    moSecurityLabel.EntityID = Convert.ToInt32(rsRecordSeries["SecurityLabelID"]);
					moSecurityLabel.EntityIDName = Convert.ToString((rsRecordSeries["SecurityLabelIDName"] == null) ? "" : rsRecordSeries["SecurityLabelIDName"]);
				}
				else
				{
					moSecurityLabel = null;
				}

				// Fetched is set only after every column has been read. A throw partway through
				// leaves the previous status with some fields already overwritten.
				meObjectStatus = ObjectStatus.Fetched;
			}

		}

		/// <summary>
		/// Deletes by ID inside a transaction. The WHERE clause is narrowed by an access condition
		/// built from the session user's ID, primary group, OU groups and user groups, so a row the
		/// user may not delete matches nothing. Zero affected rows, whether the row is missing or
		/// access is denied, raises error 4232 and returns before the commit.
		/// </summary>
		void IPersistData.Delete()
		{

			string loConditions = string.Empty;
			CPassThroughQuery loQuery = new CPassThroughQuery();
			moPersistCtx.BeginTrans();

			// mlOID is an int, so concatenating it puts only digits into the SQL.
			loQuery.SQL = "DELETE FROM tblRecordSeries WHERE RecordSeriesID = " + this.mlOID;
			
			//Delete permission must be present to allow for deletion
			CUserAccount loUserAccount = ((IDB)this.moPersistCtx).Session.WhoAmI;

                loConditions = moPersistCtx.Adaptor().AccessCheckCondition
                                                           (loUserAccount.UserID,
															loUserAccount.PrimaryGroup.ID,
															loUserAccount.OUGroups.GetString(),
															loUserAccount.UserGroups.GetString(),
                                                           (int)((IDB)moPersistCtx).Schema.Entities.GetEntityByTypeCode(62).UserPrivileges.GetPrivilegeByGroup(39).AccessLevel, // delete access
															8,
															"tblRecordSeries",
															"RecordSeriesID",
															62);

                // An empty condition leaves the plain ID match. A non-empty one is wrapped in
                // parentheses so that any OR inside it cannot widen the ID match.
                if (loConditions.Length > 0)
				{
                    loQuery.SQL = loQuery.SQL + " AND (" + loConditions + ")";
				}

			if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				meObjectStatus = ObjectStatus.Deleted;
			}
			else
			{
				moPersistCtx.EndTrans(TransactionEnum.teRollback);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_RECORDSERIES, "CRecordSeries:Delete");
				return;
			}
			moPersistCtx.EndTrans(TransactionEnum.teCommit);
		}

		/// <summary>
		/// Returns without touching the database unless the object is New and dirty. When
		/// requested, validation runs inside the transaction, and a failure rolls back and returns.
		/// The new ID comes from CAutoValueGenerator for type 62, not from the database. The
		/// creator, owner, owning group and modifier columns are filled from the persist context,
		/// not from this object's proxies.
		/// </summary>
		void IPersistData.Insert(bool pbValidate)
		{
			CPassThroughQuery loQuery;
			string loNextID;
			DateTime ltCreatedDateOnSave;

			if (meObjectStatus != ObjectStatus.New)
			{
				return;	
			}
				
				
			if (((IPersistData)this).IsDirty == 0)
			{
				return;
			}

			moPersistCtx.BeginTrans();

			if (pbValidate)
			{
				if (((IPersistData)this).Validate() == false)
				{
					moPersistCtx.EndTrans(TransactionEnum.teRollback);
					return;
				}
			}

			loQuery = new CPassThroughQuery();
			// One timestamp is used for both CreatedDate and ModifiedDate, so a newly inserted row
			// holds equal values in the two columns.
			ltCreatedDateOnSave = modDateTime.UTCNow();

			CAutoValueGenerator loAutoValGen = new CAutoValueGenerator();
			loNextID = loAutoValGen.GetNextID(moPersistCtx, 62);

            string lsSQL = " INSERT INTO tblRecordSeries (RecordSeriesID,Name,EntityTypeCode,RetentionLabelID,Status,CreatedDate,ModifiedDate,ArchivedOn,CreatorID,OwnerID,OwningGroupID,ModifiedByUserID,IsInWorkflow,SecurityLabelID) VALUES (";

            lsSQL += loNextID;
			// The adaptor formats every literal: DBStringW for text, DBDateTime for dates and
			// DBBool for the flag.
			lsSQL = lsSQL + "," + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
			lsSQL = lsSQL + "," + (moEntityTypeCode.Value).ToString();
			if (moRetentionLabel == null)
			{
				lsSQL += ",NULL";
			}
			else
			{
				lsSQL = lsSQL + "," + (moRetentionLabel.EntityID).ToString();
			}
			lsSQL = lsSQL + "," + (Status.Value).ToString();
			lsSQL = lsSQL + "," + moPersistCtx.Adaptor().DBDateTime(ltCreatedDateOnSave);
			lsSQL = lsSQL + "," + moPersistCtx.Adaptor().DBDateTime(ltCreatedDateOnSave);
			lsSQL = lsSQL + "," + moPersistCtx.Adaptor().DBDateTime(mtArchivedOn);
			lsSQL = lsSQL + "," + (moPersistCtx.UserAuditID).ToString();
			lsSQL = lsSQL + "," + (moPersistCtx.UserID).ToString();
			lsSQL = lsSQL + "," + (moPersistCtx.PrimaryGroupID).ToString();
			lsSQL = lsSQL + "," + (moPersistCtx.UserAuditID).ToString();
			lsSQL = lsSQL + "," + moPersistCtx.Adaptor().DBBool(mbIsInWorkflow);
            lsSQL += ",NULL";
            lsSQL += ")";

            loQuery.SQL = lsSQL;

			// The generated ID, timestamps and principals are copied into the object, and the
			// status set to Fetched, only when a row was written. With zero rows the object stays
			// New and dirty, and the commit below runs in both cases.
			if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				// loNextID is the text returned by GetNextID. Parsing it gives the same number
				// that went into the SQL.
				mlOID = Convert.ToInt32(loNextID);
				mtCreatedDate = ltCreatedDateOnSave;
				mtModifiedDate = ltCreatedDateOnSave;
				moCreator.ID = moPersistCtx.UserAuditID;
				moCreator.Name = moPersistCtx.UserName;
				moOwner.ID = moPersistCtx.UserID;
				moOwner.Name = moPersistCtx.UserName;
				moOwningGroup.ID = moPersistCtx.PrimaryGroupID;
				moOwningGroup.Name = moPersistCtx.PrimaryGroupName;
				moModifiedBy.ID = moPersistCtx.UserAuditID;
				moModifiedBy.Name = moPersistCtx.UserName;
				meObjectStatus = ObjectStatus.Fetched;

				((IPersistData)this).ResetDirty();
			}

			moPersistCtx.EndTrans(TransactionEnum.teCommit);
		}

		/// <summary>
		/// Writes only ModifiedDate, ModifiedByUserID, Name, Status and ArchivedOn; the entity
		/// type, labels, owners and intervals stay as stored. As in Delete, an access condition for
		/// the session user is appended, and zero affected rows raises error 4231. There is no
		/// status check, so it runs whenever the object is dirty.
		/// </summary>
		void IPersistData.Update(bool pbValidate)
		{

			string loConditions = string.Empty;
			DateTime ltModifiedDateOnSave;
			CPassThroughQuery loQuery;

			if (((IPersistData)this).IsDirty == 0)
			{
				return;
			}

			moPersistCtx.BeginTrans();
			if (pbValidate)
			{
				if (((IPersistData)this).Validate() == false)
				{
					moPersistCtx.EndTrans(TransactionEnum.teRollback);
					return;
				}
			}

			// The save time is captured before the SQL is built, so the same value goes into the
			// row and, on success, into mtModifiedDate.
			ltModifiedDateOnSave = modDateTime.UTCNow();
			loQuery = new CPassThroughQuery();
            string lsSQL = " UPDATE tblRecordSeries SET ModifiedDate = " + (moPersistCtx.Adaptor().DBDateTime(ltModifiedDateOnSave)) + ",ModifiedByUserID = " + moPersistCtx.UserAuditID + ",Name = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255) + ",Status = " + (Status.Value).ToString()
                + ",ArchivedOn = " + moPersistCtx.Adaptor().DBDateTime(mtArchivedOn);

            lsSQL = lsSQL + " WHERE RecordSeriesID = " + mlOID;
			

			//Update permission must be present to allow for update
			CUserAccount loUserAccount = ((IDB)this.moPersistCtx).Session.WhoAmI;
			
            loConditions = moPersistCtx.Adaptor().AccessCheckCondition
                ( loUserAccount.UserID,
				loUserAccount.PrimaryGroup.ID,
				loUserAccount.OUGroups.GetString(),
				loUserAccount.UserGroups.GetString(),
                (int)((IDB)moPersistCtx).Schema.Entities.GetEntityByTypeCode(62).UserPrivileges.GetPrivilegeByGroup(38).AccessLevel, // update access
				4,
				"tblRecordSeries",
				"RecordSeriesID",
				62);

			if (loConditions.Length > 0)
			{
				lsSQL = lsSQL + " AND (" + loConditions + ")";
			}

			loQuery.SQL = lsSQL;

			if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				mtModifiedDate = ltModifiedDateOnSave;
				moModifiedBy.ID = moPersistCtx.UserAuditID;
				moModifiedBy.Name = moPersistCtx.UserName;
			

				((IPersistData)this).ResetDirty();
			}
			else
			{
				moPersistCtx.EndTrans(TransactionEnum.teRollback);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_MODIFY_RECORDSERIES, "CRecordSeries:IPersistData_Update");
				return;
			}

			moPersistCtx.EndTrans(TransactionEnum.teCommit);
		}
		
		/// <summary>
		/// Fails when the name is null or empty, or when the schema has no entity for the entity
		/// type code. Each failure calls RaiseError with its own code and then returns false; that
		/// false reaches the caller only if RaiseError returns.
		/// </summary>
		bool IPersistData.Validate()
		{
			bool functionReturnValue = false;
			if (string.IsNullOrEmpty(msName))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_RS_NAME_NOTSET, "CRecordSeries:IPersistData_Validate");
				return functionReturnValue;
			}
			
			if (((IDB)moPersistCtx).Schema.Entities.GetEntityByTypeCode(moEntityTypeCode.Value) == null)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_RS_BINDING_ENTITY_TYPE_NOTSET, "CRecordSeries:IPersistData_Validate");
				return functionReturnValue;
			}

			functionReturnValue = true;
			return functionReturnValue;
		}

		#endregion
	}
}
