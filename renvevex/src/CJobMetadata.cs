/*
 * Represents a job definition: a name, a description, a type mask, XML, and a dispatcher object
 * whose properties carry its settings. Load fills it from a dataset row or a replica row, or only
 * changes its status for reactivation or a disposal-policy update. Insert, Update and Delete call
 * helper routines inside a transaction. For objects not loaded from a replica, they also add a
 * replication log entry with code 1, 2 or 3 respectively. A replica-loaded object instead reuses
 * its stored ID and dates for the next write, skips the log, and then drops its replica mark.
 */
using System;
using dmsHelper;

namespace renvevex
{
	
	public class CJobMetadata : IEntity, IPersistData
	{
		
		[Flags()]
		private enum JobMetadataObjEditFlags
		{
			
			efNoChange = 0,
			
			efIsDirty = 1
		}
		
		/// <summary>
		/// Must be set through IPersistData.PersistContext before any write, because every write
		/// and transaction runs through it.
		/// </summary>
		private IPersistContext moPersistCtx;
		
		private JobMetadataObjEditFlags meEditFlag;
		
		private ObjectStatus meObjectStatus;
		
		private int mlOID;
		
		private string msName = string.Empty;
		
		private string msDescription = string.Empty;
		
		/// <summary>
		/// Supplies JobID, DispatureID, DispatureXML and the Properties collection. Insert and
		/// Update read it without a null check, so it must be set first. Assigning it does not mark
		/// the object dirty.
		/// </summary>
		private IDispature moDispature;
		
		/// <summary>
		/// Writable only while pending; Update never sends it to the helper.
		/// </summary>
		private JobTypeMaskEnum meJobTypeMask;
		
		private string msJobXML = string.Empty;
		
		private DateTime mtCreatedDate = DateTime.FromOADate(0);
		
		private DateTime mtModifiedDate = DateTime.FromOADate(0);
		
		/// <summary>
		/// True only after a replica Load; the next Insert, Update or Delete clears it.
		/// </summary>
		private bool mbIsReplica;
		
		public CJobMetadata()
		{
			mlOID = 0;
			meEditFlag = JobMetadataObjEditFlags.efNoChange;
			meObjectStatus = ObjectStatus.osPending;
			meJobTypeMask = JobTypeMaskEnum.jtmNotset;
			moDispature = null;
		}
		
		public int OID
		{
			get
			{
				return mlOID;
			}
		}
		
		/// <summary>
		/// The setter silently ignores new values once the object is no longer pending.
		/// </summary>
		public JobTypeMaskEnum JobTypeMask
		{
			get
			{
				return meJobTypeMask;
			}
			set
			{
				if ((meObjectStatus == ObjectStatus.osPending))
				{
					meJobTypeMask = value;
					meEditFlag = (meEditFlag | JobMetadataObjEditFlags.efIsDirty);
				}
			}
		}
		
		public string Name
		{
			get
			{
				return msName;
			}
			set
			{
				msName = value;
				meEditFlag = (meEditFlag | JobMetadataObjEditFlags.efIsDirty);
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
				msDescription = value;
				meEditFlag = (meEditFlag | JobMetadataObjEditFlags.efIsDirty);
			}
		}
		
		public IDispature Dispature
		{
			get
			{
				return moDispature;
			}
			set
			{
				moDispature = value;
			}
		}
		
		public string JobXML
		{
			get
			{
				return msJobXML;
			}
			set
			{
				msJobXML = value;
				meEditFlag = (meEditFlag | JobMetadataObjEditFlags.efIsDirty);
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
				return msName;
			}
		}
		
		int IEntity.EntityTypeCode
		{
			get
			{
				return 58;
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
				return Convert.ToString(mlOID);
			}
		}
		
		/// <summary>
		/// Returns -1 for dirty and 0 for clean. The object's own flag is checked first, then each
		/// dispatcher property; with no dispatcher, only the flag counts.
		/// </summary>
		int IPersistData.IsDirty
		{
			get
			{
				int liValue = 0;
				if (((meEditFlag & JobMetadataObjEditFlags.efIsDirty) == JobMetadataObjEditFlags.efIsDirty))
				{
					liValue = -1;
				}
				else if ((moDispature != null))
				{
					// Checks if any of the properties is dirty
					foreach (object loEntry in moDispature.Properties)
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
		
		ObjectStatus IPersistData.Status
		{
			get
			{
				return meObjectStatus;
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
		
		/// <summary>
		/// Clears the dispatcher properties as well, so IsDirty returns 0 after a save.
		/// </summary>
		void IPersistData.ResetDirty()
		{
			meEditFlag = JobMetadataObjEditFlags.efNoChange;
			if ((moDispature != null))
			{
				foreach (object loEntry in moDispature.Properties)
				{
					((IPersistData)(loEntry)).ResetDirty();
				}
			}
		}
		
		/// <summary>
		/// Four argument types are handled, and each path returns right after it; any other type
		/// changes nothing.
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{
			if ((poArgument is CLoadFromDataset))
			{
				CLoadFromDataset loLoadArg = ((CLoadFromDataset)(poArgument));
				System.Data.DataRow loRow = loLoadArg.Fields;
				mlOID = Convert.ToInt32(loRow["JobMetadataID"]);
				msName = Convert.ToString(loRow["JobDisplayName"]);
				msDescription = Convert.ToString(loRow["JobDescription"]);
				string lsDispatureId = Convert.ToString(loRow["DispatureID"]);
				moDispature = null;
				moDispature = moddmsHelper.CreateDispatureObject(lsDispatureId);
				moDispature.JobID = Convert.ToString(loRow["JobID"]);
				// Blank or whitespace-only XML leaves the newly created dispatcher's properties
				// untouched.
				if ((Convert.ToString(loRow["DispatureMetadataXML"]).Trim().Length > 0))
				{
					((IXMLSerializer)(moDispature.Properties)).Deserialize(Convert.ToString(loRow["DispatureMetadataXML"]).Trim());
				}
				mtCreatedDate = Convert.ToDateTime(loRow["JobCreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(loRow["JobModifiedDate"]);
				msJobXML = Convert.ToString(loRow["JobMetadataXML"]);
				meJobTypeMask = ((JobTypeMaskEnum)(Convert.ToInt32(loRow["JobTypeMask"])));
				meObjectStatus = ObjectStatus.osPersistent;
				mbIsReplica = false;
				return;
			}
			// Reads no dispatcher XML. It takes the edit flag from EditMask, so the replicated
			// change mask is what IsDirty reports and what the replication log later receives.
			if ((poArgument is CLoadFromReplica))
			{
				CLoadFromReplica aLoadArg = ((CLoadFromReplica)(poArgument));
				System.Data.DataRow aoRow = aLoadArg.Fields;
				mlOID = Convert.ToInt32(aoRow["JobMetadataID"]);
				msName = Convert.ToString(aoRow["JobDisplayName"]);
				msDescription = Convert.ToString(aoRow["JobDescription"]);
				string asDispatureId = Convert.ToString(aoRow["DispatureID"]);
				moDispature = null;
				moDispature = moddmsHelper.CreateDispatureObject(asDispatureId);
				moDispature.JobID = Convert.ToString(aoRow["JobID"]);
				mtCreatedDate = Convert.ToDateTime(aoRow["JobCreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(aoRow["JobModifiedDate"]);
				msJobXML = Convert.ToString(aoRow["JobMetadataXML"]);
				meJobTypeMask = ((JobTypeMaskEnum)(Convert.ToInt32(aoRow["JobTypeMask"])));
				meEditFlag = ((JobMetadataObjEditFlags)(aLoadArg.EditMask));
				meObjectStatus = ObjectStatus.osPersistent;
				mbIsReplica = true;
				return;
			}
			// Changes only the status and marks the object dirty, so the next Update writes the
			// current field values.
			if ((poArgument is CLoadReactivateArgs))
			{
				meObjectStatus = ObjectStatus.osPersistent;
				meEditFlag = (meEditFlag | JobMetadataObjEditFlags.efIsDirty);
				return;
			}
			// Sets only the OID and status, which is enough for Delete, since Delete uses just
			// mlOID.
			if ((poArgument is CLoadUpdateDisposalPolicyObj))
			{
				CLoadUpdateDisposalPolicyObj loLoadArg = ((CLoadUpdateDisposalPolicyObj)(poArgument));
				mlOID = loLoadArg.JobMetadataID;
				meObjectStatus = ObjectStatus.osPersistent;
			}
		}
		
		/// <summary>
		/// Has no status check and always ends with the object marked deleted, whether or not a row
		/// matched. The log entry records the current edit flag.
		/// </summary>
		void IPersistData.Delete()
		{
			CPassThroughQuery loQuery = new CPassThroughQuery();
			moPersistCtx.BeginTrans();
			try
			{
			loQuery.SQL = ("DELETE FROM tblJobMetadata WHERE JobMetadataID = " + mlOID);
			moPersistCtx.ExecuteNonQuery(loQuery);
			if (mbIsReplica)
			{
				mbIsReplica = false;
			}
			else
			{
				modAuditTrail.UpdateReplicationLog(moPersistCtx, 58, mlOID.ToString(), 3, modDateTime.UTCNow(), ((int)(meEditFlag)));
			}
			}
			catch
			{
				moPersistCtx.EndTrans(TransactionEnum.teAbort);
				throw;
			}
			moPersistCtx.EndTrans();
			meObjectStatus = ObjectStatus.osDeleted;
		}
		
		/// <summary>
		/// Validation runs before the transaction starts, so a failure simply returns. For a
		/// replica, the existing OID and created date are handed to the helper. Otherwise the
		/// helper's returned ID becomes mlOID, and one UTC reading sets both the created and the
		/// modified date.
		/// </summary>
		void IPersistData.Insert(bool pbValidate)
		{
			if ((((IPersistData)(this)).IsDirty == 0))
			{
				return;
			}
			if ((pbValidate && !((IPersistData)(this)).Validate()))
			{
				return;
			}
			string lsJobMetadataID = string.Empty;
			System.DateTime ltUTCDate = System.DateTime.FromOADate(0);
			if ((mbIsReplica == false))
			{
				ltUTCDate = modDateTime.UTCNow();
			}
			else
			{
				lsJobMetadataID = Convert.ToString(mlOID);
				ltUTCDate = mtCreatedDate;
			}
			moPersistCtx.BeginTrans();
			try
			{
			string lsJobID = "";
			// An empty string is passed as the second job identifier.
			lsJobMetadataID = moddmsHelper.InsertJobMetadata(moPersistCtx, msName, ((int)(meJobTypeMask)), msDescription, moDispature.JobID, lsJobID, moDispature.DispatureID, moDispature.DispatureXML, ltUTCDate, mbIsReplica, lsJobMetadataID);
			if ((mbIsReplica == false))
			{
				mlOID = Convert.ToInt32(lsJobMetadataID);
				mtCreatedDate = ltUTCDate;
				mtModifiedDate = ltUTCDate;
				modAuditTrail.UpdateReplicationLog(moPersistCtx, 58, Convert.ToString(mlOID), 1, ltUTCDate, ((int)(meEditFlag)));
			}
			else
			{
				mbIsReplica = false;
			}
			}
			catch
			{
				moPersistCtx.EndTrans(TransactionEnum.teAbort);
				throw;
			}
			moPersistCtx.EndTrans();
			((IPersistData)(this)).ResetDirty();
			meObjectStatus = ObjectStatus.osPersistent;
		}
		
		/// <summary>
		/// For a replica, the stored modified date is reused instead of the clock. The type mask is
		/// not passed, in line with its setter accepting changes only while pending.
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
			System.DateTime ltUTCDate = System.DateTime.FromOADate(0);
			if ((mbIsReplica == false))
			{
				ltUTCDate = modDateTime.UTCNow();
			}
			else
			{
				ltUTCDate = mtModifiedDate;
			}
			string lsJobID = "";
			moddmsHelper.UpdateJobMetadata(moPersistCtx, mlOID, msName, msDescription, moDispature.JobID, lsJobID, moDispature.DispatureID, moDispature.DispatureXML, ltUTCDate);
			if ((mbIsReplica == false))
			{
				mtModifiedDate = ltUTCDate;
				modAuditTrail.UpdateReplicationLog(moPersistCtx, 58, Convert.ToString(mlOID), 2, mtModifiedDate, ((int)(meEditFlag)));
			}
			else
			{
				mbIsReplica = false;
			}
			}
			catch
			{
				moPersistCtx.EndTrans(TransactionEnum.teAbort);
				throw;
			}
			moPersistCtx.EndTrans();
			((IPersistData)(this)).ResetDirty();
			meObjectStatus = ObjectStatus.osPersistent;
		}
		
		/// <summary>
		/// Always returns true, so pbValidate never stops a write of this class.
		/// </summary>
		bool IPersistData.Validate()
		{
			return true;
		}
	}
}
