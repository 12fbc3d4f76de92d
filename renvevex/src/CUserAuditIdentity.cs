/*
 * Represents one tblUserAudit row, an audit identity for a user, and persists it through the
 * IPersistData contract. A new object is filled through its setters. Insert then allocates an
 * AuditID, writes the row, marks the user's other audit rows inactive when this one was set
 * active, and logs the insert for replication. A loaded object comes from a dataset row, or from a
 * replica row that brings its own ID, dates and edit mask. Edit flags track changes since the last
 * ResetDirty, and the status moves from empty to persistent on load or insert.
 */
using System;
using dmsHelper;
using System.Data;

namespace renvevex
{
	internal class CUserAuditIdentity : IPersistData
	{
		public CUserAuditIdentity()
		{
			mlOID = 0;
			mlUserID = 0;
			meObjectStatus = ObjectStatus.osEmpty;
		}

		/// <summary>
		/// Bit set of pending changes; efIsActiveFlagChanged drives the deactivation of other rows
		/// in Insert, and the whole value is passed as the edit mask to the replication log.
		/// </summary>
		[Flags]
			private enum AuditIdentityObjEditFlags
		{
			efNoChange = 0,
			efIsDirty = 0x0001,
			efIsActiveFlagChanged = 0x0002,
		};

		[Flags]
			private enum AuditIdentityObjValidateFlags
		{
			vfNotSet = 0,
		}
		
		private IPersistContext moPersistCtx;
		private bool mbCacheInfo;
		private ObjectStatus meObjectStatus;

		private AuditIdentityObjEditFlags meEditFlag;

		private int mlOID;
		private int mlUserID;
		private string msUserFullName = String.Empty;
		private bool mbIsActive;
		
		private DateTime mtCreatedDate = DateTime.FromOADate(0);
		private DateTime mtModifiedDate = DateTime.FromOADate(0);

		/// <summary>
		/// True after a replica load: Insert then reuses mlOID and mtCreatedDate instead of
		/// generating them and skips the replication log, and a successful insert clears the flag.
		/// </summary>
		private bool mbIsReplica;

		private string msObjectSpaceID = String.Empty;

		public int	OID
		{
			get
			{
				return mlOID;
			}
		}

		public int UserID
		{
			get
			{
				return mlUserID;
			}
			// Takes effect only while the object is still empty; after a load or insert the
			// assignment is silently ignored.
			set
			{
				if (meObjectStatus == ObjectStatus.osEmpty)
				{
					mlUserID = value;
					meEditFlag |= AuditIdentityObjEditFlags.efIsDirty;
				}
			}
		}

		public string UserFullName
		{
			get
			{
				return msUserFullName;
			}
			set
			{
				msUserFullName = value;
				meEditFlag |= AuditIdentityObjEditFlags.efIsDirty;
			}
		}

		public bool IsActive
		{
			get
			{
				return mbIsActive;
			}
			// Setting the flag, even to its current value, marks it as changed, which is what lets
			// Insert deactivate the user's other rows.
			set
			{
				mbIsActive = value;
				meEditFlag |= AuditIdentityObjEditFlags.efIsDirty | AuditIdentityObjEditFlags.efIsActiveFlagChanged;
			}
		}

		#region IPersistData Members

		string IPersistData.ID
		{
			get
			{
				return mlOID.ToString();
			}
		}

		/// <summary>
		/// Returns -1 when dirty and 0 otherwise.
		/// </summary>
		int IPersistData.IsDirty
		{
			get
			{
				if ((meEditFlag & AuditIdentityObjEditFlags.efIsDirty) == AuditIdentityObjEditFlags.efIsDirty)
					return -1;
				return 0;
			}
		}

		dmsHelper.IPersistContext IPersistData.PersistContext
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

		dmsHelper.ObjectStatus IPersistData.Status
		{
			get
			{
				return meObjectStatus;
			}
		}

		void IPersistData.ResetDirty()
		{
			meEditFlag = AuditIdentityObjEditFlags.efNoChange;
		}

		void IPersistData.Load(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset loArg = (CLoadFromDataset)poArgument;
				DataRow loFields = loArg.Fields;
				mlOID = System.Convert.ToInt32(loFields["AuditID"]);
				mlUserID = System.Convert.ToInt32(loFields["UserID"]);
				msUserFullName = System.Convert.ToString(loFields["UserFullName"]);
				mbIsActive = System.Convert.ToBoolean(loFields["IsActive"]);
				mtCreatedDate = System.Convert.ToDateTime(loFields["CreatedDate"]);
				mtModifiedDate = System.Convert.ToDateTime(loFields["ModifiedDate"]);

				mbCacheInfo = loArg.Cache;
				msObjectSpaceID = loArg.ObjectSpaceID;

				meObjectStatus = ObjectStatus.osPersistent;
				mbIsReplica = false;
			}
			else if (poArgument is CLoadFromReplica)
			{
				CLoadFromReplica loArg = (CLoadFromReplica)poArgument;
				DataRow loFields = loArg.Fields;
				mlOID = System.Convert.ToInt32(loFields["AuditID"]);
				mlUserID = System.Convert.ToInt32(loFields["UserID"]);
				msUserFullName = System.Convert.ToString(loFields["UserFullName"]);
				mbIsActive = System.Convert.ToBoolean(loFields["IsActive"]);
				mtCreatedDate = System.Convert.ToDateTime(loFields["CreatedDate"]);
				mtModifiedDate = System.Convert.ToDateTime(loFields["ModifiedDate"]);
				// The replica's mask becomes the edit flags, so a mask holding
				// efIsActiveFlagChanged on an active row makes Insert deactivate the user's other
				// rows.
				meEditFlag = (AuditIdentityObjEditFlags)loArg.EditMask;
				meObjectStatus = ObjectStatus.osPersistent;
				mbIsReplica = true;
			}

		}

		void IPersistData.Delete()
		{
		}

		/// <summary>
		/// Runs inside one transaction on moPersistCtx, so PersistContext must be set before the
		/// call.
		/// </summary>
		void IPersistData.Insert(bool pbValidate)
		{
			string 		lsAuditID = String.Empty;
			DateTime	ltTime = System.DateTime.FromOADate(0);
			
			moPersistCtx.BeginTrans();

			// A failed validation rolls back and returns, leaving the status and dirty flags
			// unchanged.
			if ((pbValidate) && (!((IPersistData)this).Validate()))
			{
				moPersistCtx.EndTrans(TransactionEnum.teTransRollback);
				return;
			}

			CPassThroughQuery loQuery = new CPassThroughQuery();

			if (!mbIsReplica)
			{
				CAutoValueGenerator loAutoValueGenerator = new CAutoValueGenerator();

				// Draws the next ID from CAutoValueGenerator under 46, the same number later
				// passed to the replication log.
				lsAuditID = loAutoValueGenerator.GetNextID(moPersistCtx, 46);
				ltTime = modDateTime.UTCNow();
			}
			else
			{
				lsAuditID = mlOID.ToString();
				ltTime = mtCreatedDate;
			}


			loQuery.SQL = " INSERT INTO tblUserAudit (AuditID,UserID,UserFullName,IsActive,CreatedDate,ModifiedDate) VALUES (";
			loQuery.SQL += lsAuditID ;
			loQuery.SQL += "," + mlUserID.ToString();
			// The full name goes through the adaptor's DBStringW with a length of 50, and the
			// created and modified dates get the same timestamp.
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(msUserFullName, false, 50);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBBool(mbIsActive);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ltTime);
			loQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ltTime);
			loQuery.SQL += ")";

		
			// The follow-up steps run only if the insert reported affected rows; the transaction
			// is committed either way.
			if (moPersistCtx.ExecuteNonQuery(loQuery) != 0)
			{
				// Example: an identity for user 7, set active and inserted as AuditID 12, runs the
				// UPDATE with UserID = 7 AND AuditID <> 12, leaving row 12 the user's only active
				// row.
				if (((meEditFlag & AuditIdentityObjEditFlags.efIsActiveFlagChanged) == AuditIdentityObjEditFlags.efIsActiveFlagChanged) &&
					(mbIsActive))
				{
					loQuery.SQL = " UPDATE tblUserAudit SET IsActive = " + moPersistCtx.Adaptor().DBBool(false) + ",ModifiedDate = "
						+ moPersistCtx.Adaptor().DBDateTime(ltTime) + " WHERE UserID = " + mlUserID.ToString() + " AND AuditID <> " + lsAuditID;
					moPersistCtx.ExecuteNonQuery(loQuery);
				}			
				// Only locally created rows take the new ID and dates and are logged for
				// replication; a replayed replica row just loses its replica mark.
				if (!mbIsReplica)
				{
					mlOID = Convert.ToInt32(lsAuditID) ;
					mtCreatedDate = ltTime;
					mtModifiedDate = ltTime;
					modAuditTrail.UpdateReplicationLog(moPersistCtx, 46, lsAuditID, 1, ltTime, (int)meEditFlag);
				}
				else
				{
					mbIsReplica = false;
				}
			}
			moPersistCtx.EndTrans(TransactionEnum.teTransCommit);

			((IPersistData)this).ResetDirty();
			meObjectStatus = ObjectStatus.osPersistent;
		}

		void IPersistData.Update(bool pbValidate)
		{
		}

		/// <summary>
		/// Always returns true, so the validation branch in Insert never rolls back.
		/// </summary>
		bool IPersistData.Validate()
		{
			return true;
		}

		#endregion
		
	}

}
