/*
 * Two disposal-policy classes and a security role, each loading, validating and saving itself
 * through an IPersistContext. The two disposal classes hold no rows of their own. They pair a
 * CJobMetadata job, whose Dispature is a CDispatureRecordSeries, with a CSchedule trigger, and
 * pass every persistence call to those two objects in a set order. CRlPerdefinedDisposal builds a
 * fixed daily, hourly-repeating schedule. CRLScheduleBasedDisposal leaves the schedule to the
 * caller and requires a filter expression. CRole writes tblRoles directly with SQL and removes its
 * link rows before its own row.
 */
#undef TRACE_VERBOSE

using System;
using System.Data;
using dmsHelper;
using Renrato.Dms.CalloutBase;

namespace renvevex
{
	/// <summary>
	/// Disposal policy whose schedule is set in the constructor, and whose entity details are read
	/// from the record-series dispature of its job.
	/// </summary>
	public class CRLPerdefinedDisposal : IDisposalPolicy, IPersistData
	{
		// member variables
		IPersistContext moPersistCtx;
		ObjectStatus meObjectStatus;
		EditObjFlags meEditFlag;
		/// <summary>
		/// The job and the trigger are the only state that gets persisted; the status and edit flag
		/// here only summarise what the last persistence call did.
		/// </summary>
		CJobMetadata moJobMetadata;
		CSchedule moTrigger;
		string msObjectSpaceID = string.Empty;
		// class initializer
		public CRLPerdefinedDisposal()
		{
			moJobMetadata = new CJobMetadata();
			moJobMetadata.JobTypeMask = JobTypeMaskEnum.jtmItemFilter;
			// Every DBGUID, EntityType and EntityTypeCode getter below casts Dispature to
			// CDispatureRecordSeries, so replacing it with another dispature type makes those
			// casts throw InvalidCastException.
			moJobMetadata.Dispature = new CDispatureRecordSeries();
			// Created scheduling information object
			moTrigger = new CSchedule();
			// The trigger starts inactive, so a freshly built policy is not scheduled until
			// something activates it.
			moTrigger.IsActive = false;
			// daily schedule
			moTrigger.SetScheduleType(ScheduleTypeEnum.stDaily);
			// The start is taken from modDateTime.UTCNow at construction, not at insert, so an
			// object kept for a while starts in the past.
			moTrigger.ScheduleStartDate = modDateTime.UTCNow();
			moTrigger.OccurenceInterval = 1;
			moTrigger.ScheduleExpires = false;
			// set repetition to 1 hour
			moTrigger.RepetationStartTime = DateTime.FromOADate(0);
			moTrigger.RepetationInterval = 1;
			moTrigger.SetRepetationIntervalType(IntervalTypeEnum.ritHours);
			// Duration is computed as 60 * 60 * 24 = 86400, in whatever unit CSchedule uses for
			// RepetationDuration.
			moTrigger.RepetationDuration = 60 * 60 * 24;
			meEditFlag = EditObjFlags.efNoChange;
			// Stays stInvalid until a dataset Load or a successful Insert sets stValid.
			meObjectStatus = ObjectStatus.stInvalid;
		}

		public CSchedule Schedule { get { return moTrigger; } }

		public CJobMetadata JobMetadata { get { return moJobMetadata; } }

		#region IDisposalPolicy interface implementation

		CJobMetadata IDisposalPolicy.JobMetadata { get { return moJobMetadata; } }

		ITrigger IDisposalPolicy.Trigger { get { return moTrigger; } }

		// always return a predefined disposal for this class.
		DisposalTypeEnum IDisposalPolicy.DisposalType { get { return DisposalTypeEnum.dtPredifenedDisposal; } }

		/// <summary>
		/// Entity details come from the job's dispature, unlike the schedule-based class, whose
		/// interface getters return empty values.
		/// </summary>
		string IDisposalPolicy.DBGUID { get { return ((CDispatureRecordSeries)moJobMetadata.Dispature).DBGUID; } }

		CalloutEntityTypeEnum IDisposalPolicy.EntityType { get { return ((CDispatureRecordSeries)moJobMetadata.Dispature).EntityType; } }

		int IDisposalPolicy.EntityTypeCode { get { return ((CDispatureRecordSeries)moJobMetadata.Dispature).EntityTypeCode; } }

		/// <summary>
		/// The trigger's OID also serves as this policy's persistence ID, so it is 0 until the
		/// trigger has been stored.
		/// </summary>
		int IDisposalPolicy.OID { get { return moTrigger.OID; } }
		#endregion
		#region IPersistData interface implementation

		string IPersistData.ID
		{
			// Gives "0" when there is no trigger; otherwise the trigger OID as text.
			get { string sID = string.Empty; if (moTrigger == null) { sID = 0.ToString(); } else { sID = moTrigger.OID.ToString(); } return sID; }
		}

		int IPersistData.IsDirty
		{
			get
			{
				int iDirty = 0;
				iDirty = ((IPersistData)moTrigger).IsDirty;
				if (iDirty == 0 && moJobMetadata != null)
				{
					iDirty = ((IPersistData)moJobMetadata).IsDirty;
				}
				// The trigger is asked first and the job only when the trigger reports 0. Any
				// nonzero child value survives the bitwise OR with 0 or -1, and Insert and Update
				// return early only when the result is 0.
				return (((meEditFlag & EditObjFlags.efIsDirty) == EditObjFlags.efIsDirty) ? -1 : 0) | iDirty;
			}
		}

		IPersistContext IPersistData.PersistContext { get { return moPersistCtx; } set { moPersistCtx = value; } }

		ObjectStatus IPersistData.Status { get { return meObjectStatus; } }

		void IPersistData.Delete()
		{
			// The job is deleted first. The trigger is deleted, and this object marked
			// stObjectDeleted, only when the job reports stObjectDeleted, so a failed job delete
			// leaves both parts in place.
			IPersistData poPersist = moJobMetadata;
			poPersist.PersistContext = moPersistCtx;
			poPersist.Delete();
			// if the job metadata is deleted then delete the trigger.
			if (poPersist.Status == ObjectStatus.stObjectDeleted)
			{
				((IPersistData)moTrigger).PersistContext = moPersistCtx;
				((IPersistData)moTrigger).Delete();
				meObjectStatus = ObjectStatus.stObjectDeleted;
				meEditFlag = EditObjFlags.efNoChange;
			}
		}

		void IPersistData.Insert(bool pbValidate)
		{
			int itID;
			// Nothing is written unless the job or trigger reports a change; validation runs once
			// here and the children are then called with false.
			if (((IPersistData)this).IsDirty == 0) return;

			// validate what are there to insert or can be inserted.
			if (pbValidate && !((IPersistData)this).Validate())
				return;
			// Insert / persists job metadata object
			IPersistData jobMetadata = moJobMetadata;

			jobMetadata.PersistContext = moPersistCtx;
			// The job must be inserted before the trigger because the trigger is loaded by the
			// job's ID.
			jobMetadata.Insert(false);

			// take the ProcessJobID instead of itBatchID because if it is a new Job
			// then itBatchID always be equal to 0
			itID = Convert.ToInt32(jobMetadata.ID);

			// Insert Trigger (schedule) object
			IPersistData po = moTrigger;
			po.PersistContext = moPersistCtx;
			// load the trigger object.
			CLoadIDArg poArg = new CLoadIDArg();
			// The new job ID is handed to the trigger through a CLoadIDArg Load just before the
			// trigger's own Insert; with a job ID of 42, for example, the trigger loads with ID
			// "42" and is then inserted.
			poArg.ID = itID.ToString();
			po.Load(poArg);
			po.Insert(false);
			// Marked valid and clean only after both inserts have been called.
			meObjectStatus = ObjectStatus.stValid;
			meEditFlag = EditObjFlags.efNoChange;
		}

		void IPersistData.Load(IArguments poArgument)
		{
			// note: this object relies on job object and its trigger object to store
			// its correct state. However due to technical reason, IPersistData interface
			// is implemented to provide necessary completion.
			// 1. IPersistData.Load(
			//		Loads 1 job object and 1 trigger object (actually they it's doing it
			//		simultaneously 
			// 2. IPersistData.Save,
			//		used this object as proxy by saving the job metadata and the trigger metadata
			//		
			((IPersistData)moTrigger).Load(poArgument);
			// Only a dataset argument replaces the job with a fresh item-filter CJobMetadata and
			// marks this object valid; with any other argument the existing job is loaded in place
			// and the status is unchanged. The trigger has already loaded from the same argument.
			switch (poArgument)
			{
				case CLoadFromDataset _:
					moJobMetadata = new CJobMetadata();
					moJobMetadata.JobTypeMask = JobTypeMaskEnum.jtmItemFilter;
					meObjectStatus = ObjectStatus.stValid;
					break;
			}
			((IPersistData)moJobMetadata).Load(poArgument);
		}

		void IPersistData.ResetDirty()
		{
			((IPersistData)moTrigger).ResetDirty();
			// The job is checked for null here although Delete and Update use it without a check.
			if (moJobMetadata != null)
			{
				((IPersistData)moJobMetadata).ResetDirty();
			}
			meEditFlag = EditObjFlags.efNoChange;
		}

		void IPersistData.Update(bool pbValidate)
		{
			if (((IPersistData)this).IsDirty == 0) return;

			// validate what are there to Update or can be updated.
			if (pbValidate && !((IPersistData)this).Validate())
				return;

			// Update Trigger object
			IPersistData poPersist = moTrigger;
			poPersist.PersistContext = moPersistCtx;
			// A trigger with OID 0 has never been stored, so it is inserted rather than updated;
			// the job is always updated afterwards.
			if (moTrigger.OID == 0)
			{
				poPersist.Insert(false);
			}
			else
			{
				poPersist.Update(false);
			}
			// Update Job object
			poPersist = moJobMetadata;
			// The job gets the same persistence context as the trigger, so both writes go through
			// one context.
			poPersist.PersistContext = moPersistCtx;
			poPersist.Update(false);

			meEditFlag = EditObjFlags.efNoChange;
		}

		bool IPersistData.Validate()
		{
			bool pbValid;
			pbValid = false;
			// A missing job raises error 8518 through modErrorHandling and reports the policy
			// invalid.
			if (moJobMetadata == null)
			{
				modErrorHandling.RaiseError(
					modErrorNumbers.ERR_JOBMETADATA_NOTSET,
					"CRLPerdefinedDisposal:IPersistData_Validate"
					);
				return pbValid;
			}
			// validate JobMetadata object.
			IPersistData job = moJobMetadata;
			job.PersistContext = moPersistCtx;
			// When the job fails, the trigger is never validated.
			pbValid = job.Validate();

			// not valid then no need to continue checking because job needs JobID.
			if (!pbValid) return pbValid;
			// validate schedule object
			IPersistData trg = moTrigger;

			trg.PersistContext = moPersistCtx;
			pbValid = trg.Validate();

			return pbValid;
		}
		#endregion

		/// <summary>
		/// Private flag set for this class; only efIsDirty is defined apart from efNoChange.
		/// </summary>
		[Flags()]
		enum EditObjFlags
		{
			efNoChange = 0,
			efIsDirty = 1
		}
	}

	/// <summary>
	/// Disposal policy whose schedule and record filter are set by the caller through the Schedule
	/// and JobMetadata properties.
	/// </summary>
	public class CRLScheduleBasedDisposal : IDisposalPolicy, IPersistData
	{
		// member variables
		IPersistContext moPersistCtx;
		ObjectStatus meObjectStatus;
		EditObjFlags meEditFlag;
		CJobMetadata moJobMetadata;
		CSchedule moTrigger;
		string msObjectSpaceID = string.Empty;
		// class initializer
		public CRLScheduleBasedDisposal()
		{
			moJobMetadata = new CJobMetadata();
			moJobMetadata.JobTypeMask = JobTypeMaskEnum.jtmItemFilter;
			moJobMetadata.Dispature = new CDispatureRecordSeries();
			// Created scheduling information object
			moTrigger = new CSchedule();
			// Unlike the predefined policy, no schedule type, start or repetition is set here; the
			// caller has to fill in the CSchedule.
			moTrigger.IsActive = false;
			meEditFlag = EditObjFlags.efNoChange;
			meObjectStatus = ObjectStatus.stInvalid;
		}

		public CSchedule Schedule { get { return moTrigger; } }

		public CJobMetadata JobMetadata { get { return moJobMetadata; } }

		public CalloutEntityTypeEnum EntityType
		{
			// These public properties read and write through the job's dispature, so they throw
			// InvalidCastException if Dispature is not a CDispatureRecordSeries.
			get { return ((CDispatureRecordSeries)moJobMetadata.Dispature).EntityType; }
			set { ((CDispatureRecordSeries)moJobMetadata.Dispature).EntityType = value; }
		}

		public string DBGUID
		{
			get { return ((CDispatureRecordSeries)moJobMetadata.Dispature).DBGUID; }
			set { ((CDispatureRecordSeries)moJobMetadata.Dispature).DBGUID = value; }
		}

		public int EntityTypeCode
		{
			get { return ((CDispatureRecordSeries)moJobMetadata.Dispature).EntityTypeCode; }
			set { ((CDispatureRecordSeries)moJobMetadata.Dispature).EntityTypeCode = value; }
		}

		#region IDisposalPolicy interface implementation

		CJobMetadata IDisposalPolicy.JobMetadata { get { return moJobMetadata; } }

		ITrigger IDisposalPolicy.Trigger { get { return moTrigger; } }

		// always return a schedule based disposal for this class.
		DisposalTypeEnum IDisposalPolicy.DisposalType { get { return DisposalTypeEnum.dtScheduleBasedDisposal; } }

		/// <summary>
		/// Through IDisposalPolicy this policy reports no database GUID, DmsTypeNA and code 0,
		/// whatever the public properties hold.
		/// </summary>
		string IDisposalPolicy.DBGUID { get { return string.Empty; } }

		CalloutEntityTypeEnum IDisposalPolicy.EntityType { get { return CalloutEntityTypeEnum.DmsTypeNA; } }

		int IDisposalPolicy.EntityTypeCode { get { return 0; } }

		int IDisposalPolicy.OID { get { return moTrigger.OID; } }

		#endregion

		#region IPersistData interface implementation

		string IPersistData.ID
		{
			get
			{
				// Falls back to "0" when there is no trigger, matching the predefined policy.
				if (moTrigger != null)
					return moTrigger.OID.ToString();
				else
					return 0.ToString();
			}
		}

		int IPersistData.IsDirty
		{
			get
			{
				int iDirty = 0;
				iDirty = ((IPersistData)moTrigger).IsDirty;
				if (iDirty == 0 && moJobMetadata != null)
				{
					iDirty = ((IPersistData)moJobMetadata).IsDirty;
				}
				return (((meEditFlag & EditObjFlags.efIsDirty) == EditObjFlags.efIsDirty) ? -1 : 0) | iDirty;
			}
		}

		IPersistContext IPersistData.PersistContext { get { return moPersistCtx; } set { moPersistCtx = value; } }

		ObjectStatus IPersistData.Status { get { return meObjectStatus; } }

		void IPersistData.Delete()
		{
			IPersistData poPersist = moJobMetadata;
			poPersist.PersistContext = moPersistCtx;
			poPersist.Delete();

			// if the job metadata is deleted then delete the trigger.
			if (poPersist.Status == ObjectStatus.stObjectDeleted)
			{
				((IPersistData)moTrigger).PersistContext = moPersistCtx;
				((IPersistData)moTrigger).Delete();
				meObjectStatus = ObjectStatus.stObjectDeleted;
				meEditFlag = EditObjFlags.efNoChange;
			}
		}

		void IPersistData.Insert(bool pbValidate)
		{
			// Same order as the predefined policy: job insert, then trigger load by the new job
			// ID, then trigger insert.
			if (((IPersistData)this).IsDirty == 0) return;

			// validate what are there to insert or can be inserted.
			if (pbValidate && !((IPersistData)this).Validate())
				return;

			// Insert / persists job metadata object
			IPersistData poPersist = moJobMetadata;
			poPersist.PersistContext = moPersistCtx;
			poPersist.Insert(false);
			// take the ProcessJobID instead of itBatchID because if it is a new Job
			// then itBatchID always be equal to 0
			int itID = Convert.ToInt32(poPersist.ID);

			// Insert Trigger (schedule) object
			IPersistData po = moTrigger;
			po.PersistContext = moPersistCtx;
			// load the trigger object.
			CLoadIDArg poArg = new CLoadIDArg();
			poArg.ID = itID.ToString();
			// The trigger must be loaded with the new job's ID before its own Insert.
			po.Load(poArg);
			po.Insert(false);

			meObjectStatus = ObjectStatus.stValid;
			meEditFlag = EditObjFlags.efNoChange;
		}

		void IPersistData.Load(IArguments poArgument)
		{
			// note: this object relies on job object and its trigger object to store
			// its correct state. However due to technical reason, IPersistData interface
			// is implemented to provide necessary completion.
			// 1. IPersistData.Load(
			//		Loads 1 job object and 1 trigger object (actually they it's doing it
			//		simultaneously 
			// 2. IPersistData.Save,
			//		used this object as proxy by saving the job metadata and the trigger metadata
			//		
			((IPersistData)moTrigger).Load(poArgument);
			// A dataset load discards the current job, including the dispature set in the
			// constructor, before the job loads from the same argument.
			switch (poArgument)
			{
				case CLoadFromDataset _:
					moJobMetadata = new CJobMetadata();
					moJobMetadata.JobTypeMask = JobTypeMaskEnum.jtmItemFilter;
					meObjectStatus = ObjectStatus.stValid;
					break;
			}
			// load metadata object
			((IPersistData)moJobMetadata).Load(poArgument);
		}

		void IPersistData.ResetDirty()
		{
			((IPersistData)moTrigger).ResetDirty();
			if (moJobMetadata != null)
			{
				((IPersistData)moJobMetadata).ResetDirty();
			}
			meEditFlag = EditObjFlags.efNoChange;
		}

		void IPersistData.Update(bool pbValidate)
		{
			if (((IPersistData)this).IsDirty == 0) return;

			// validate what are there to Update or can be updated.
			if (pbValidate && !((IPersistData)this).Validate())
				return;

			// Update Trigger object
			IPersistData poPersist = moTrigger;
			poPersist.PersistContext = moPersistCtx;
			// Inserts the trigger when its OID is still 0, otherwise updates it; the job update
			// always follows.
			if (moTrigger.OID == 0)
			{
				poPersist.Insert(false);
			}
			else
			{
				poPersist.Update(false);
			}
			// Update Job object
			poPersist = moJobMetadata;
			poPersist.PersistContext = moPersistCtx;
			poPersist.Update(false);

			meEditFlag = EditObjFlags.efNoChange;
		}

		bool IPersistData.Validate()
		{
			IPersistData poPersist;
			bool pbValid = false;
			if (moJobMetadata == null)
			{
				modErrorHandling.RaiseError(
					modErrorNumbers.ERR_JOBMETADATA_NOTSET,
					"CRLScheduleBasedDisposal:IPersistData_Validate");
				return pbValid;
			}
			// A null FilterExpression raises error 8527 and stops validation before the job or
			// trigger is asked, because this policy needs a record filter.
			if (((CDispatureRecordSeries)moJobMetadata.Dispature).FilterExpression == null)
			{
				modErrorHandling.RaiseError(
					modErrorNumbers.ERR_DISPATURE_FILTER_NOT_SET,
					"CRLScheduleBasedDisposal:IPersistData_Validate");
				return pbValid;
			}

			// validate JobMetadata object.
			poPersist = moJobMetadata;
			poPersist.PersistContext = moPersistCtx;
			pbValid = poPersist.Validate();
			// not valid then no need to continue checking because job needs JobID.
			if (!pbValid)
				return pbValid;

			// validate schedule object
			poPersist = moTrigger;
			poPersist.PersistContext = moPersistCtx;
			pbValid = poPersist.Validate();

			return pbValid;
		}
		#endregion

		[Flags()]
		enum EditObjFlags
		{
			efNoChange = 0,
			efIsDirty = 1
		}
	}

	/// <summary>
	/// Security role stored in tblRoles, linked to privileges through tblRolePrivilegeLink and to
	/// users through tblUserRoleLink.
	/// </summary>
	public class CRole : IPersistData, ISecurityPrincipal, IEntity
	{
		public int OID
		{
			get { return mlOID; }
		}

		public string Name
		{
			get
			{
				return msName;
			}
			set
			{
				// The name is trimmed, so "  Clerks " is stored as "Clerks". Setting it raises
				// both the dirty flag and the name-changed flag, which make Validate check for
				// duplicates and Update write RoleName.
				msName = value.Trim();
				meEditFlag |= RoleObjEditFlags.efIsDirty | RoleObjEditFlags.efRoleNameChanged;
			}
		}
		public string Description
		{
			get
			{
				return msDescription;
			}
			set
			{
				msDescription = value.Trim();
				// Changing only the description marks the role dirty without causing a
				// duplicate-name check.
				meEditFlag |= RoleObjEditFlags.efIsDirty;
			}
		}

		public bool IsSystemDefined
		{
			get
			{
				return mbIsSystemDefined;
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



		#region IEntity Implementation
		int IEntity.EntityID
		{
			get
			{
				return this.OID;
			}
		}
		string IEntity.EntityIDName
		{
			get
			{
				return this.Name;
			}
		}
		int IEntity.EntityTypeCode
		{
			get
			{
				// Every role reports the SecObjRole code, the same code used when generating new
				// role IDs.
				return (int)SecurityObjectEnum.SecObjRole;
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

		private string msObjectSpaceID = string.Empty;
		private string msName = string.Empty;
		private string msDescription = string.Empty;
		private DateTime mtCreatedDate = DateTime.FromOADate(0);
		private DateTime mtModifiedDate = DateTime.FromOADate(0);

		IPersistContext moPersistCtx;
		/// <summary>
		/// Set from a dataset load.
		/// </summary>
		bool mbCacheInfo;
		ObjectStatus meObjectStatus;
		RoleObjEditFlags meEditFlag;
		int mlOID;
		bool mbIsSystemDefined;
		/// <summary>
		/// True after a replica load; Insert and Update then keep the loaded ID and dates instead
		/// of generating new ones, and clear the flag once written.
		/// </summary>
		bool mbIsReplica;


		string IPersistData.ID { get { return mlOID.ToString(); } }



		IPersistContext IPersistData.PersistContext
		{
			get { return moPersistCtx; }
			set { moPersistCtx = value; }
		}

		ObjectStatus IPersistData.Status { get { return meObjectStatus; } }

		int IPersistData.IsDirty
		{
			get
			{
				// -1 when efIsDirty is set, 0 otherwise; the name-changed flag on its own does not
				// count as dirty.
				return ((meEditFlag & RoleObjEditFlags.efIsDirty) == RoleObjEditFlags.efIsDirty) ? -1 : 0;
			}
		}

		void IPersistData.Load(IArguments poArgument)
		{
			switch (poArgument)
			{
				// The dataset load leaves the edit flag as it was, so a role whose properties were
				// set before loading can still report itself dirty.
				case CLoadFromDataset poDataset:
					{
						DataRow poRow = poDataset.Fields;
						mlOID = Convert.ToInt32(poRow["RoleID"]);
						msName = poRow["RoleName"]?.ToString() ?? "";
						msDescription = poRow["RoleDescription"]?.ToString() ?? "";
						mbIsSystemDefined = Convert.ToBoolean(poRow["IsSystemDefined"]);
						mtCreatedDate = Convert.ToDateTime(poRow["CreatedDate"]);
						mtModifiedDate = Convert.ToDateTime(poRow["ModifiedDate"]);
						mbCacheInfo = poDataset.Cache;
						msObjectSpaceID = poDataset.ObjectSpaceID;
						meObjectStatus = ObjectStatus.stValid;
						mbIsReplica = false;
					}
					break;
				// A replica load restores the edit mask carried by the argument, so the replica's
				// pending changes still decide whether Update writes and whether RoleName is
				// included.
				case CLoadFromReplica poDataset:
					{
						DataRow poRow = poDataset.Fields;
						mlOID = Convert.ToInt32(poRow["RoleID"]);
						msName = poRow["RoleName"]?.ToString() ?? "";
						msDescription = poRow["RoleDescription"]?.ToString() ?? "";
						mbIsSystemDefined = Convert.ToBoolean(poRow["IsSystemDefined"]);
						mtCreatedDate = Convert.ToDateTime(poRow["CreatedDate"]);
						mtModifiedDate = Convert.ToDateTime(poRow["ModifiedDate"]);
						meEditFlag = (RoleObjEditFlags)poDataset.EditMask;
						mbIsReplica = true;
						meObjectStatus = ObjectStatus.stValid;
					}
					break;
			}
		}

		void IPersistData.ResetDirty()
		{
			meEditFlag = RoleObjEditFlags.efNoChange;
		}

		void IPersistData.Delete()
		{
			// System-defined roles cannot be deleted; deDeleteSystemObject is raised and nothing
			// is touched.
			if (mbIsSystemDefined)
			{
				modErrorHandling.RaiseError(
					(int)DBErrorEnum.deDeleteSystemObject,
					"CRole:Delete "
					);
				return;
			}
			// delete privilege link first.
			CPassThroughQuery poQuery = new CPassThroughQuery();
			// All three deletes run inside one transaction on the persistence context, committed
			// only after the role row is gone.
			moPersistCtx.BeginTrans();

			// Link rows go first: privilege links, then user links, then the role row itself.
			poQuery.SQL = "DELETE FROM tblRolePrivilegeLink WHERE RoleID = " + mlOID.ToString();
			moPersistCtx.ExecuteNonQuery(poQuery);

			// delete all the user role link which role id to be deleted.
			poQuery.SQL = "DELETE FROM tblUserRoleLink WHERE RoleID = " + mlOID.ToString();
			moPersistCtx.ExecuteNonQuery(poQuery);

			poQuery.SQL = "DELETE FROM tblRoles WHERE RoleID = " + mlOID.ToString();
			moPersistCtx.ExecuteNonQuery(poQuery);
			if (mbIsReplica)
			{
				mbIsReplica = false;
			}

			moPersistCtx.EndTrans(TransactionEnum.teCommit);
			meObjectStatus = ObjectStatus.stObjectDeleted;
		}

		void IPersistData.Insert(bool pbValidate)
		{
			if (pbValidate && !((IPersistData)this).Validate()) return;

			string sID = string.Empty;
			DateTime dtObjectCreatedModified = DateTime.FromOADate(0);

			CPassThroughQuery poQuery = new CPassThroughQuery();
			// A new role takes its ID from CAutoValueGenerator under the SecObjRole code and the
			// current UTC time; a replica keeps its loaded OID and CreatedDate.
			if (!mbIsReplica)
			{
				CAutoValueGenerator poAutoValGen = new CAutoValueGenerator();
				sID = poAutoValGen.GetNextID(moPersistCtx, (int)SecurityObjectEnum.SecObjRole);
				dtObjectCreatedModified = modDateTime.UTCNow();
			}
			else {
				sID = mlOID.ToString();
				dtObjectCreatedModified = mtCreatedDate;
			}

			poQuery.SQL = "INSERT INTO tblRoles (RoleID,RoleName,RoleDescription,IsSystemDefined,CreatedDate,ModifiedDate) VALUES (";
			poQuery.SQL += sID;
			// Name and description go through the adaptor's DBStringW with a length of 255.
			poQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
			poQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);
			poQuery.SQL += "," + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined);
			// The same timestamp is written to both CreatedDate and ModifiedDate.
			poQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(dtObjectCreatedModified);
			poQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(dtObjectCreatedModified);
			poQuery.SQL += ")";

			moPersistCtx.ExecuteNonQuery(poQuery);

			// In-memory ID and dates are taken from the inserted values only for a non-replica; a
			// replica already holds them.
			if (!mbIsReplica)
			{
				mlOID = Convert.ToInt32(sID);
				mtCreatedDate = dtObjectCreatedModified;
				mtModifiedDate = dtObjectCreatedModified;
			}
			else {
				mbIsReplica = false;
			}

			((IPersistData)this).ResetDirty();
			// Insert always writes, even when nothing is dirty, and ends with a clean, valid role.
			meObjectStatus = ObjectStatus.stValid;
		}

		void IPersistData.Update(bool pbValidate)
		{
			DateTime dtObjectModified = DateTime.FromOADate(0);
			if (((IPersistData)this).IsDirty == 0) return;

			if (pbValidate && !((IPersistData)this).Validate()) return;

			CPassThroughQuery poQuery = new CPassThroughQuery();
			// A replica keeps its loaded ModifiedDate; otherwise the row gets the current UTC
			// time.
			if (!mbIsReplica)
			{
				dtObjectModified = modDateTime.UTCNow();
			}
			else {
				dtObjectModified = mtModifiedDate;
			}
			poQuery.SQL = "UPDATE tblRoles SET ";
			poQuery.SQL += " ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(dtObjectModified);
			poQuery.SQL += ",RoleDescription = " + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);
			// update of rolename require dbstringw to escape them
			if ((meEditFlag & RoleObjEditFlags.efRoleNameChanged) == RoleObjEditFlags.efRoleNameChanged)
			{
				// RoleName is written only when the name-changed flag is set, and ModifiedDate and
				// RoleDescription are written on every update.
				poQuery.SQL += ",RoleName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
			}
			// The row is chosen by the in-memory OID, so an unstored role with OID 0 would target
			// RoleID 0.
			poQuery.SQL += " WHERE RoleID = " + mlOID.ToString();

			moPersistCtx.ExecuteNonQuery(poQuery);

			if (!mbIsReplica)
			{
				mtModifiedDate = dtObjectModified;
			}
			else {
				mbIsReplica = false;
			}

			((IPersistData)this).ResetDirty();
			meObjectStatus = ObjectStatus.stValid;
		}

		bool IPersistData.Validate()
		{
			// An empty name, or one that trims to empty, raises deMissingRequiredProps.
			if (String.IsNullOrEmpty(msName))
			{
				modErrorHandling.RaiseError(
					(int)DBErrorEnum.deMissingRequiredProps,
					"CRole:Validate "
					);
				return false;
			}
			// if the role name has changed then we check whether the name already exist in the database.
			if ((meEditFlag & RoleObjEditFlags.efRoleNameChanged) == RoleObjEditFlags.efRoleNameChanged)
			{
				// The duplicate check runs only after a name change. For an existing role it
				// returns a row only when its own RoleID exists and another role already has the
				// name. For example, renaming role 5 to "Admin" while role 7 is called "Admin"
				// returns 1.
				CPassThroughQuery poQuery = new CPassThroughQuery();
				if (this.meObjectStatus == ObjectStatus.stValid) // existing role then the check must exclude the current role
				{
					poQuery.SQL = " SELECT 1 FROM tblRoles WHERE RoleID = " + mlOID.ToString();
					poQuery.SQL += " AND EXISTS (SELECT 1 FROM tblRoles WHERE RoleName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255) + " AND RoleID <> " + mlOID.ToString() + ")";
				}
				else
				{
					// A role not yet loaded or inserted is a duplicate whenever any row has the
					// name.
					poQuery.SQL = " SELECT 1 FROM tblRoles WHERE RoleName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
				}
				// "0" is passed as the default to ExecuteScalar; any positive result raises
				// deDuplicatedObject with the role name and fails validation.
				int iCount = Convert.ToInt32(moPersistCtx.ExecuteScalar(poQuery, "0"));

				if (iCount > 0)     // role name found.
				{
					modErrorHandling.RaiseError(
						(int)DBErrorEnum.deDuplicatedObject,
						"CRole:Validate ",
						this.msName
						);
					return false;
				}
			}
			return true;
		}

		string ISecurityPrincipal.Name { get { return msName; } }

		int ISecurityPrincipal.ID { get { return mlOID; } }

		SecurityPrincipalTypeEnum ISecurityPrincipal.PrincipalType { get { return SecurityPrincipalTypeEnum.Role; } }

		/// <summary>
		/// Bit flags that can be combined: efIsDirty marks unsaved changes, efRoleNameChanged marks
		/// a renamed role for the duplicate check and the RoleName update.
		/// </summary>
		[Flags()]
		private enum RoleObjEditFlags
		{
			efNoChange = 0,
			efIsDirty = 1,
			efRoleNameChanged = 2
		}
	}
}
