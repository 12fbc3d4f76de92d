/*
 * Represents one queued job row and moves it between memory and the tblJobQueue table through an
 * IPersistContext that the caller supplies. A job starts pending with default enum values. Its job
 * metadata, schedule and creator are then bound as lightweight entity proxies. Insert writes it
 * and assigns the ID, and Load reads it back from a joined data row. Setters and bind methods
 * raise a dirty flag that Insert and Update check before doing any work, and ResetDirty clears
 * that flag together with the flag of every parameter entry. Delete removes the row and also
 * removes the job's metadata row when no retention label, callout subscription or schedule refers
 * to it, all inside one transaction.
 */
using System;
using dmsHelper;

namespace renvevex
{
	
	/// <summary>
	/// Status moves from pending to persistent on a successful Insert or a dataset Load, and from
	/// persistent to deleted on Delete; several members act only in one of these states.
	/// </summary>
	public class CJob : IPersistData, IEntity
	{
		
		/// <summary>
		/// Bit flags for unsaved changes; members only ever OR in efIsDirty, and ResetDirty puts
		/// the value back to efNoChange.
		/// </summary>
		[Flags()]
		private enum EditObjFlags
		{
			
			efNoChange = 0,
			
			efIsDirty = 1
		}
		
		
		/// <summary>
		/// Must be set through IPersistData.PersistContext before Insert, Update, Delete or
		/// Validate, because all of them run their SQL and transactions through it.
		/// </summary>
		private IPersistContext moPersistCtx;
		
		/// <summary>
		/// Copied from the CLoadFromDataset argument in Load.
		/// </summary>
		private bool mbCacheInfo;
		
		private string msObjectSpaceID = string.Empty;
		
		private ObjectStatus meObjectStatus;
		
		private EditObjFlags meEditFlag;
		
		/// <summary>
		/// Database key from the JobQueueID column; it stays 0 until Insert writes a row or Load
		/// runs.
		/// </summary>
		private int miOID;
		
		private CEnumValue moJobType;
		
		private CEnumValue moJobStatus;
		
		private CEnumValue moJobState;
		
		private CEnumValue moPriority;
		
		private CEnumValue moCreatorType;
		
		private DateTime mtCreatedDate = DateTime.FromOADate(0);
		
		private DateTime mtModifiedDate = DateTime.FromOADate(0);
		
		private DateTime mtStartDate = DateTime.FromOADate(0);
		
		private DateTime mtEndDate = DateTime.FromOADate(0);
		
		/// <summary>
		/// Schedule reference stored in ScheduleIDMask; null is allowed and is written as NULL.
		/// </summary>
		private CEntityProxy moSchedule;
		
		/// <summary>
		/// Reference to the job metadata row; it must be bound before Insert, since Insert always
		/// writes its EntityID and Delete reads it.
		/// </summary>
		private CEntityProxy moJobMetadata;
		
		/// <summary>
		/// Read from FailureCount on Load; Insert writes the current value and Update never touches
		/// the column.
		/// </summary>
		private int mlFailureCount;
		
		private string msLastErrorDetails = string.Empty;
		
		/// <summary>
		/// Job parameters, saved as XML in JobParameterXML; each entry must implement IPersistData
		/// because IsDirty and ResetDirty cast every entry to it.
		/// </summary>
		private CPropertyBag mobjJobParameter;
		
		/// <summary>
		/// Creator reference; when it is null, Insert and Update write NULL to all four creator
		/// columns, DBGuid included.
		/// </summary>
		private CEntityProxy moCreatorObject;
		
		/// <summary>
		/// Written only together with a creator object; with no creator bound the DBGuid column is
		/// set to NULL whatever this holds.
		/// </summary>
		private string msDBGUID = string.Empty;
		
		/// <summary>
		/// Leaves the edit flag at efNoChange, so a job that still holds only its defaults is not
		/// dirty and Insert skips it until a setter or bind call runs. Priority starts at 1 and the
		/// other enum values start at 0.
		/// </summary>
		public CJob()
		{
			miOID = 0;
			msLastErrorDetails = string.Empty;
			mlFailureCount = 0;
			mtCreatedDate = modDateTime.UTCNow();
			mtModifiedDate = modDateTime.UTCNow();
			// A time-only string parses to noon on the current date, and EndDate lies 100 years
			// later. This is why a fresh job passes Validate's two date checks: start is at noon
			// today and end is a century ahead.
			mtStartDate = DateTime.Parse("12:00:00 PM");
			mtEndDate = mtStartDate.AddYears(100);
			moJobType = new CEnumValue();
			moJobType.Value = 0;
			moJobStatus = new CEnumValue();
			moJobStatus.Value = 0;
			moJobState = new CEnumValue();
			moJobState.Value = 0;
			moPriority = new CEnumValue();
			moPriority.Value = 1;
			moCreatorType = new CEnumValue();
			moCreatorType.Value = 0;
			moJobMetadata = null;
			moSchedule = null;
			moCreatorObject = null;
			mobjJobParameter = new CPropertyBag();
			meEditFlag = EditObjFlags.efNoChange;
			meObjectStatus = ObjectStatus.osPending;
		}
		
		/// <summary>
		/// Setting marks the job dirty; Update writes both StartDate and EndDate back.
		/// </summary>
		public DateTime StartDate
		{
			get
			{
				return mtStartDate;
			}
			set
			{
				mtStartDate = value;
				meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
			}
		}
		
		public DateTime EndDate
		{
			get
			{
				return mtEndDate;
			}
			set
			{
				mtEndDate = value;
				meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
			}
		}
		
		/// <summary>
		/// Read-only; it changes only through BindToCreatorObject or Load.
		/// </summary>
		public CEntityProxy CreatorObject
		{
			get
			{
				return moCreatorObject;
			}
		}
		
		/// <summary>
		/// Read-only; it changes only through BindToSchedule or Load.
		/// </summary>
		public CEntityProxy Schedule
		{
			get
			{
				return moSchedule;
			}
		}
		
		public int FailureCount
		{
			get
			{
				return mlFailureCount;
			}
		}
		
		public string ErrorDetails
		{
			get
			{
				return msLastErrorDetails;
			}
		}
		
		public CEntityProxy JobMetadata
		{
			get
			{
				return moJobMetadata;
			}
		}
		
		/// <summary>
		/// Returns the live enum object; only SetCreatorType marks the job dirty and clears the
		/// label.
		/// </summary>
		public CEnumValue CreatorType
		{
			get
			{
				return moCreatorType;
			}
		}
		
		/// <summary>
		/// Returns the live enum object; changing its Value directly does not mark the job dirty,
		/// whereas SetPriority does.
		/// </summary>
		public CEnumValue Priority
		{
			get
			{
				return moPriority;
			}
		}
		
		/// <summary>
		/// Setting marks the job dirty, but the value reaches the database only while a creator
		/// object is bound.
		/// </summary>
		public string DBGUID
		{
			get
			{
				return msDBGUID;
			}
			set
			{
				msDBGUID = value;
				meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
			}
		}
		
		/// <summary>
		/// Returns the live enum object; changing its Value directly does not mark the job dirty,
		/// whereas SetJobType does and also clears the stale label.
		/// </summary>
		public CEnumValue JobType
		{
			get
			{
				return moJobType;
			}
		}
		
		public CEnumValue JobStatus
		{
			get
			{
				return moJobStatus;
			}
		}
		
		public CEnumValue JobState
		{
			get
			{
				return moJobState;
			}
		}
		
		public int OID
		{
			get
			{
				return miOID;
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
		
		/// <summary>
		/// Edits to entries need no setter, because IsDirty scans each entry's own dirty state.
		/// </summary>
		public CPropertyBag Parameters
		{
			get
			{
				return mobjJobParameter;
			}
		}
		
		/// <summary>
		/// Null clears the creator. Any other entity is copied into a proxy, reusing the existing
		/// proxy if there is one, and the job is marked dirty in both cases.
		/// </summary>
		public void BindToCreatorObject(IEntity poCreatorObject)
		{
			if ((poCreatorObject == null))
			{
				moCreatorObject = null;
			}
			else if ((poCreatorObject != null))
			{
				if ((moCreatorObject == null))
				{
					moCreatorObject = new CEntityProxy();
				}
				CLoadFromIEntity loArg = new CLoadFromIEntity();
				loArg.Entity = poCreatorObject;
				((ISerializable)(moCreatorObject)).Deserialize(loArg);
			}
			else
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			meEditFlag = (meEditFlag | EditObjFlags.efIsDirty);
		}
		
		/// <summary>
		/// Null clears the schedule. A CSchedule is copied into a reused or new proxy. A proxy
		/// passed in is kept as given only when its type code is 60, the code Load gives schedule
		/// proxies. Anything else throws before the dirty flag is set.
		/// </summary>
		public void BindToSchedule(IEntity poSchedule)
		{
			if ((poSchedule == null))
			{
				moSchedule = null;
			}
			else if ((poSchedule is CSchedule))
			{
				if ((moSchedule == null))
				{
					moSchedule = new CEntityProxy();
				}
				CLoadFromIEntity loArg = new CLoadFromIEntity();
				loArg.Entity = poSchedule;
				((ISerializable)(moSchedule)).Deserialize(loArg);
			}
			else if ((poSchedule is CEntityProxy))
			{
				if ((poSchedule.EntityTypeCode == 60))
				{
					moSchedule = ((CEntityProxy)(poSchedule));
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
			meEditFlag = (meEditFlag | EditObjFlags.efIsDirty);
		}
		
		/// <summary>
		/// Acts only while no metadata is bound or the job is still pending; otherwise the call
		/// returns silently and the old binding stays. A CJobMetadata is copied into a proxy, and a
		/// proxy is adopted only when its type code is 58, which CJobMetadata reports for itself.
		/// Null throws, because it matches neither type test.
		/// </summary>
		public void BindToJobMetadata(IEntity poJobMetadata)
		{
			if (((moJobMetadata == null) || (meObjectStatus == ObjectStatus.osPending)))
			{
				if ((poJobMetadata is CJobMetadata))
				{
					if ((moJobMetadata == null))
					{
						moJobMetadata = new CEntityProxy();
					}
					CLoadFromIEntity loArg = new CLoadFromIEntity();
					loArg.Entity = poJobMetadata;
					((ISerializable)(moJobMetadata)).Deserialize(loArg);
				}
				else if ((poJobMetadata is CEntityProxy))
				{
					if ((poJobMetadata.EntityTypeCode == 58))
					{
						moJobMetadata = ((CEntityProxy)(poJobMetadata));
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
				meEditFlag = (meEditFlag | EditObjFlags.efIsDirty);
			}
		}
		
		/// <summary>
		/// Ignored once the job is no longer pending, since Update never writes CreatorType. Label
		/// is cleared so a name read by Load cannot sit beside a different value.
		/// </summary>
		public void SetCreatorType(JobCreatorTypeEnum peCreatorType)
		{
			if ((meObjectStatus == ObjectStatus.osPending))
			{
				moCreatorType.Value = Convert.ToInt32(peCreatorType);
				moCreatorType.Label = null;
				meEditFlag = (meEditFlag | EditObjFlags.efIsDirty);
			}
		}
		
		/// <summary>
		/// Allowed in any state, because Update writes Priority back; the label is cleared so it
		/// cannot disagree with the new value.
		/// </summary>
		public void SetPriority(JobPriorityEnum pePriority)
		{
			moPriority.Value = Convert.ToInt32(pePriority);
			moPriority.Label = null;
			meEditFlag = (meEditFlag | EditObjFlags.efIsDirty);
		}
		
		/// <summary>
		/// Allowed in any state, because Update writes JobType back; the label is cleared for the
		/// same reason as in SetPriority.
		/// </summary>
		public void SetJobType(JobTypeEnum peJobType)
		{
			moJobType.Value = Convert.ToInt32(peJobType);
			moJobType.Label = null;
			meEditFlag = (meEditFlag | EditObjFlags.efIsDirty);
		}
		
		int IEntity.EntityID
		{
			get
			{
				return miOID;
			}
		}
		
		string IEntity.EntityIDName
		{
			get
			{
				return string.Empty;
			}
		}
		
		/// <summary>
		/// 61 is also the code that Insert passes to CAutoValueGenerator when it draws the next
		/// JobQueueID.
		/// </summary>
		int IEntity.EntityTypeCode
		{
			get
			{
				return 61;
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

		string IPersistData.ID
		{
			get
			{
				return Convert.ToString(miOID);
			}
		}
		
		/// <summary>
		/// Returns -1 for dirty and 0 for clean. The job's own flag is checked first; otherwise the
		/// first parameter entry reporting -1 makes the whole job dirty. For example, a job that
		/// was just inserted and then has one parameter edited returns -1 while meEditFlag is still
		/// efNoChange.
		/// </summary>
		int IPersistData.IsDirty
		{
			get
			{
				int liValue = 0;
				if (((meEditFlag & EditObjFlags.efIsDirty) == EditObjFlags.efIsDirty))
				{
					liValue = -1;
				}
				else
				{
					// checks if any of the contained objects are dirty
					foreach (object loEntry in mobjJobParameter)
					{
						if (((IPersistData)(loEntry)).IsDirty == -1)
						{
							liValue = -1;
							break;
						}
					}
				}
				return liValue;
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
		
		ObjectStatus IPersistData.Status
		{
			get
			{
				return meObjectStatus;
			}
		}
		
		/// <summary>
		/// Acts only on a persistent job. The queue row is deleted first, and the metadata row is
		/// deleted only when all three lookups find no referencing row. Metadata must be bound,
		/// because its EntityID is read here.
		/// </summary>
		void IPersistData.Delete()
		{
			if ((meObjectStatus != ObjectStatus.osPersistent))
			{
				return;
			}
			bool bDeleteMetadata = false;
			moPersistCtx.BeginTrans();
			try
			{
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = (" DELETE FROM tblJobQueue WHERE JobQueueID = " + miOID);
			// If no row is affected, the status stays persistent and metadata cleanup is skipped,
			// but the transaction is still ended.
			if ((moPersistCtx.ExecuteNonQuery(loQuery) > 0))
			{
				bDeleteMetadata = false;
				loQuery.SQL = ("SELECT 1 FROM tblRetentionLabel WHERE JobMetadataID = " + moJobMetadata.EntityID);
				// A lookup counts as "no match" when the scalar equals the "0" default passed in;
				// the checks are nested, so a later lookup runs only when the earlier ones found
				// nothing.
				if ((moPersistCtx.ExecuteScalar(loQuery, "0") == "0"))
				{
					loQuery.SQL = ("SELECT 1 FROM tblCalloutSubscription WHERE JobMetadataID = " + moJobMetadata.EntityID);
					if ((moPersistCtx.ExecuteScalar(loQuery, "0") == "0"))
					{
						loQuery.SQL = ("SELECT 1 FROM tblSchedule WHERE JobMetadataID = " + moJobMetadata.EntityID);
						if ((moPersistCtx.ExecuteScalar(loQuery, "0") == "0"))
						{
							bDeleteMetadata = true;
						}
					}
				}
				if (bDeleteMetadata)
				{
					loQuery.SQL = (" DELETE FROM tblJobMetadata WHERE JobMetadataID = " + moJobMetadata.EntityID);
					moPersistCtx.ExecuteNonQuery(loQuery);
				}
				meObjectStatus = ObjectStatus.osDeleted;
			}
			}
			catch
			{
				moPersistCtx.EndTrans(TransactionEnum.teAbort);
				throw;
			}
			moPersistCtx.EndTrans();
		}
		
		/// <summary>
		/// Acts only on a pending, dirty job. Validation runs inside the transaction so that a
		/// failed check aborts it.
		/// </summary>
		void IPersistData.Insert(bool pbValidate)
		{
			if ((meObjectStatus != ObjectStatus.osPending))
			{
				return;
			}
			if ((((IPersistData)(this)).IsDirty == 0))
			{
				return;
			}
			moPersistCtx.BeginTrans();
			try
			{
			if ((pbValidate && !((IPersistData)(this)).Validate()))
			{
				moPersistCtx.EndTrans(TransactionEnum.teAbort);
				return;
			}
			// Kept as text because it goes straight into the SQL; it is converted to int only
			// after the insert affects a row, so a failed insert leaves the job pending with OID
			// 0.
			string msJobQueueID = string.Empty;
			CAutoValueGenerator loNextID = new CAutoValueGenerator();
			msJobQueueID = loNextID.GetNextID(moPersistCtx, 61);
			DateTime loLocalTime = modDateTime.UTCNow();
			CPassThroughQuery loQuery = new CPassThroughQuery();
			string loSQLString = string.Empty;
			// The column order here must match the values appended below one by one; the creator
			// block supplies DBGuid and the three object columns as a group of four.
			loSQLString = (" INSERT INTO tblJobQueue (JobQueueID,JobType,JobStatus,JobState,JobStateName,Priority,CreatorType,DBGuid," +
					"ObjectEntityTypeCode,ObjectEntityIDName, ObjectEntityID,StartDate,EndDate,JobParameterXML,FailureCount,LastErrorDetails,S" +
					"cheduleIDMask,JobMetadataID,CreatedDate,ModifiedDate) VALUES (");
			loSQLString = (loSQLString + msJobQueueID);
			loSQLString = (loSQLString + ("," + Convert.ToString(moJobType.Value)));
			loSQLString = (loSQLString + ("," + Convert.ToString(moJobStatus.Value)));
			loSQLString = (loSQLString + ("," + Convert.ToString(moJobState.Value)));
			// The state's label is written as text next to its numeric value.
			loSQLString = (loSQLString + ("," + moPersistCtx.Adaptor().DBStringW(moJobState.Label, false, 255)));
			loSQLString = (loSQLString + ("," + Convert.ToString(moPriority.Value)));
			loSQLString = (loSQLString + ("," + Convert.ToString(moCreatorType.Value)));
			if ((moCreatorObject == null))
			{
				loSQLString = (loSQLString + ",NULL,NULL,NULL,NULL");
			}
			else
			{
				loSQLString = (loSQLString + ("," + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 32)));
				loSQLString = (loSQLString + ("," + Convert.ToString(moCreatorObject.EntityTypeCode)));
				loSQLString = (loSQLString + ("," + moPersistCtx.Adaptor().DBStringW(moCreatorObject.EntityIDName, false, 255)));
				loSQLString = (loSQLString + ("," + Convert.ToString(moCreatorObject.EntityID)));
			}
			loSQLString = (loSQLString + ("," + moPersistCtx.Adaptor().DBDateTime(mtStartDate)));
			loSQLString = (loSQLString + ("," + moPersistCtx.Adaptor().DBDate(mtEndDate)));
			IXMLSerializer loParamNameValue = mobjJobParameter;
			loSQLString = (loSQLString + ("," + moPersistCtx.Adaptor().DBStringW(loParamNameValue.Serialize(), true, 255)));
			loSQLString = (loSQLString + ("," + mlFailureCount));
			// LastErrorDetails is always NULL on a newly inserted row.
			loSQLString = (loSQLString + ",NULL");
			if ((moSchedule == null))
			{
				loSQLString = (loSQLString + ",NULL");
			}
			else
			{
				loSQLString = (loSQLString + ("," + moSchedule.EntityID));
			}
			// Read without a null check, so metadata must be bound; Validate enforces this only
			// when pbValidate is true.
			loSQLString = (loSQLString + ("," + moJobMetadata.EntityID));
			// Created and modified dates both get the same UTC instant, which is copied into the
			// fields once the row is written.
			loSQLString = (loSQLString + ("," + moPersistCtx.Adaptor().DBDateTime(loLocalTime)));
			loSQLString = (loSQLString + ("," + moPersistCtx.Adaptor().DBDateTime(loLocalTime)));
			loSQLString = (loSQLString + ")");
			loQuery.SQL = loSQLString;
			if ((moPersistCtx.ExecuteNonQuery(loQuery) > 0))
			{
				miOID = Convert.ToInt32(msJobQueueID);
				mtCreatedDate = loLocalTime;
				mtModifiedDate = loLocalTime;
				meObjectStatus = ObjectStatus.osPersistent;
				((IPersistData)(this)).ResetDirty();
			}
			}
			catch
			{
				moPersistCtx.EndTrans(TransactionEnum.teAbort);
				throw;
			}
			moPersistCtx.EndTrans();
		}
		
		/// <summary>
		/// Only a CLoadFromDataset argument does anything; other argument types leave the object as
		/// it was. The row must carry the joined name columns, such as JobMetadataIDName,
		/// ScheduleIDMaskName and the label columns, besides the queue columns. The proxies are
		/// cleared first, so a DBNull creator or schedule leaves that reference null instead of
		/// keeping one from an earlier load.
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{
			if ((poArgument is CLoadFromDataset))
			{
				CLoadFromDataset loArg = ((CLoadFromDataset)(poArgument));
				moSchedule = null;
				moJobMetadata = null;
				moCreatorObject = null;
				System.Data.DataRow loRow = loArg.Fields;
				miOID = Convert.ToInt32(loRow["JobQueueID"]);
				mtCreatedDate = Convert.ToDateTime(loRow["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(loRow["ModifiedDate"]);
				msDBGUID = Convert.ToString(loRow["DBGuid"]);
				moJobMetadata = new CEntityProxy();
				moJobMetadata.EntityID = Convert.ToInt32(loRow["JobMetadataID"]);
				moJobMetadata.EntityIDName = Convert.ToString(loRow["JobMetadataIDName"]);
				// The type codes set here, 58 for metadata and 60 for schedule, match what the
				// bind methods demand of proxies passed in.
				moJobMetadata.EntityTypeCode = 58;
				if ((loRow["ObjectEntityID"] != System.DBNull.Value))
				{
					moCreatorObject = new CEntityProxy();
					moCreatorObject.EntityID = Convert.ToInt32(loRow["ObjectEntityID"]);
					moCreatorObject.EntityTypeCode = Convert.ToInt32(loRow["ObjectEntityTypeCode"]);
					moCreatorObject.EntityIDName = Convert.ToString(loRow["ObjectEntityIDName"]);
				}
				if ((loRow["ScheduleIDMask"] != System.DBNull.Value))
				{
					moSchedule = new CEntityProxy();
					moSchedule.EntityID = Convert.ToInt32(loRow["ScheduleIDMask"]);
					moSchedule.EntityIDName = Convert.ToString(loRow["ScheduleIDMaskName"]);
					moSchedule.EntityTypeCode = 60;
				}
				moJobType.Value = Convert.ToInt32(loRow["JobType"]);
				moJobType.Label = Convert.ToString(loRow["JobTypeName"]);
				moJobStatus.Value = Convert.ToInt32(loRow["JobStatus"]);
				moJobStatus.Label = Convert.ToString(loRow["JobStatusName"]);
				moJobState.Value = Convert.ToInt32(loRow["JobState"]);
				moJobState.Label = Convert.ToString(loRow["JobStateName"]);
				moPriority.Value = Convert.ToInt32(loRow["Priority"]);
				moPriority.Label = Convert.ToString(loRow["PriorityName"]);
				moCreatorType.Value = Convert.ToInt32(loRow["CreatorType"]);
				moCreatorType.Label = Convert.ToString(loRow["CreatorTypeName"]);
				mtStartDate = Convert.ToDateTime(loRow["StartDate"]);
				mtEndDate = Convert.ToDateTime(loRow["EndDate"]);
				mlFailureCount = Convert.ToInt32(loRow["FailureCount"]);
				msLastErrorDetails = Convert.ToString(loRow["LastErrorDetails"]);
				((IXMLSerializer)(mobjJobParameter)).Deserialize(Convert.ToString(loRow["JobParameterXML"]).Trim());
				mbCacheInfo = loArg.Cache;
				msObjectSpaceID = loArg.ObjectSpaceID;
				meObjectStatus = ObjectStatus.osPersistent;
			}
		}
		
		/// <summary>
		/// The parameter entries must be cleared too; otherwise IsDirty would still report -1
		/// through the bag after a save.
		/// </summary>
		void IPersistData.ResetDirty()
		{
			meEditFlag = EditObjFlags.efNoChange;
			foreach (object loEntry in mobjJobParameter)
			{
				((IPersistData)(loEntry)).ResetDirty();
			}
		}
		
		/// <summary>
		/// Runs whenever the job is dirty, without checking status. Only the columns set here
		/// change; JobStatus, JobState, CreatorType, JobMetadataID, FailureCount and
		/// LastErrorDetails keep their stored values.
		/// </summary>
		void IPersistData.Update(bool pbValidate)
		{
			if ((((IPersistData)(this)).IsDirty == 0))
			{
				return;
			}	
			moPersistCtx.BeginTrans();
			if ((pbValidate && !((IPersistData)(this)).Validate()))
			{
				moPersistCtx.EndTrans(TransactionEnum.teAbort);
				return;
			}
			try
			{
			// One UTC reading feeds both the SQL and the field, so the two agree.
			DateTime loLocalTime = modDateTime.UTCNow();
			CPassThroughQuery loQuery = new CPassThroughQuery();
			string loSQLString = (" UPDATE tblJobQueue SET  ModifiedDate = " + (moPersistCtx.Adaptor().DBDateTime(loLocalTime) + (" ,JobType = " + (Convert.ToString(moJobType.Value) + (" ,Priority = " + (Convert.ToString(moPriority.Value) + (" ,StartDate = " + (moPersistCtx.Adaptor().DBDateTime(mtStartDate) + (" ,EndDate = " + moPersistCtx.Adaptor().DBDate(mtEndDate))))))))));
			if ((moCreatorObject == null))
			{
				loSQLString = (loSQLString + ",DBGuid = NULL,ObjectEntityTypeCode = NULL,ObjectEntityIDName = NULL,ObjectEntityID = NULL");
			}
			else
			{
				loSQLString = (loSQLString + (",DBGuid = " + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 32)));
				loSQLString = (loSQLString + (",ObjectEntityTypeCode = " + Convert.ToString(moCreatorObject.EntityTypeCode)));
				loSQLString = (loSQLString + (",ObjectEntityIDName = " + moPersistCtx.Adaptor().DBStringW(moCreatorObject.EntityIDName, false, 255)));
				loSQLString = (loSQLString + (",ObjectEntityID = " + Convert.ToString(moCreatorObject.EntityID)));
			}
			if ((moSchedule == null))
			{
				loSQLString = (loSQLString + " ,ScheduleIDMask = NULL");
			}
			else
			{
				loSQLString = (loSQLString + (" ,ScheduleIDMask = " + moSchedule.EntityID));
			}
			IXMLSerializer loParamNameValue = mobjJobParameter;
			loSQLString = (loSQLString + (",JobParameterXML = " + moPersistCtx.Adaptor().DBStringW(loParamNameValue.Serialize(), true, 255)));
			loSQLString = (loSQLString + (" WHERE JobQueueID = " + miOID));
			loQuery.SQL = loSQLString;
			// If no row is affected, ModifiedDate and the dirty state stay as they were, so a
			// later Update can try again.
			if ((moPersistCtx.ExecuteNonQuery(loQuery) > 0))
			{
				mtModifiedDate = loLocalTime;
				((IPersistData)(this)).ResetDirty();
			}
			}
			catch
			{
				moPersistCtx.EndTrans(TransactionEnum.teAbort);
				throw;
			}
			moPersistCtx.EndTrans();
		}
		
		/// <summary>
		/// Checks run in order and stop at the first failure, which raises its own error code and
		/// returns false: metadata bound, metadata row exists, schedule row exists if a schedule is
		/// bound, start not after end, and end still ahead. For example, a start of last week with
		/// an end of yesterday fails only the last check.
		/// </summary>
		bool IPersistData.Validate()
		{
			bool functionReturnValue = false;
			functionReturnValue = false;
			if ((moJobMetadata == null))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_JOBMETADATA_NOTSET, "CJob:IPersistData_Validate");
				return functionReturnValue;
			}
			if ((!moddmsHelper.CheckIfEntityExists(((IDB)(moPersistCtx)), moJobMetadata.EntityID.ToString(), 58)))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_JOBMETADATA_DOES_NOT_EXIST, "CJob:IPersistData_Validate");
				return functionReturnValue;
			}
			if ((moSchedule != null))
			{
				if ((!moddmsHelper.CheckIfEntityExists(((IDB)(moPersistCtx)), moSchedule.EntityID.ToString(), 60)))
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_SCHEDULE_DOES_NOT_EXIST, "CJob:IPersistData_Validate");
					return functionReturnValue;
				}
			}
			if ((mtStartDate > mtEndDate))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_STARTDATE_CANNOT_BE_GREATERTHAN_ENDDATE, "CJob:IPersistData_Validate");
				return functionReturnValue;
			}
			// EndDate is compared directly with the UTC clock.
			if ((modDateTime.UTCNow() >= mtEndDate))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ENDDATE_CANNOT_BE_LESSTHAN_TODAYS_DATE, "CJob:IPersistData_Validate");
				return functionReturnValue;
			}
			return true;
		}
	}
}
