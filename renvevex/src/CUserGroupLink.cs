/*
 * Creates, validates and deletes one user-to-group membership row in tblGroupUserLink and records
 * each normal insert or delete in the replication log. IPersistData.Load fills the object from a
 * dataset row or from a replica row, and the replica path keeps the incoming ID, dates and edit
 * mask. Insert and Delete each run inside one transaction on the shared persist context. They
 * write the log only for non-replica objects, and a replica's flag is cleared once its row is
 * written. The edit flags gather changes until Insert ends and resets them.
 */
#region  Imports
using dmsHelper;
using System;
using System.Data;
#endregion
namespace renvevex
{
	internal class CUserGroupLink : IPersistData
	{
		/// <summary>
		/// Bit flags that are OR-ed together. After GroupID and PrimaryGroupLink are set, the value
		/// is 0x3, and that value is passed as an int to the replication log.
		/// </summary>
		[Flags()]
		private enum UserGroupObjEditFlags
		{
			efNoChange = 0x0,
			efIsDirty = 0x1,
			etPrimaryGroupLinkChanged = 0x2
		}
		[Flags()]
		private enum UserGroupObjValidateFlags
		{
			vfNotSet = 0,
			vfValidateValue = 0x1,
			vfValidateLabel = 0x2
		}
		private IPersistContext moPersistCtx;
		private bool mbCacheInfo;
		private ObjectStatus meObjectStatus;
		/// <summary>
		/// Edit state that the property setters add to, that Load from a replica overwrites, and
		/// that ResetDirty clears back to efNoChange.
		/// </summary>
		private UserGroupObjEditFlags meEditFlag;
		private int mlOID;
		private int mlGroupID;
		private int mlUserID;
		private bool mbPrimaryGroupLink;
		/// <summary>
		/// True only after a replica load, until the next Insert or Delete on it, so that those
		/// calls neither generate an ID nor write to the log.
		/// </summary>
		private bool mbIsReplica;
		private string msObjectSpaceID = string.Empty;
		private DateTime mtCreatedDate = DateTime.FromOADate(0.0);
		private DateTime mtModifiedDate = DateTime.FromOADate(0.0);
		public CUserGroupLink()
		{
			mlOID = 0;
			mlUserID = 0;
			mlGroupID = 0;
			meObjectStatus = ObjectStatus.ObjectCreated;
		}
		public int OID
		{
			get
			{
				return mlOID;
			}
		}
		public int GroupID
		{
			get
			{
				return mlGroupID;
			}
			set
			{
				// Writes only land while the object is still ObjectCreated; once it is loaded or
				// inserted, assignments are ignored without notice.
				if (meObjectStatus == ObjectStatus.ObjectCreated)
				{
					mlGroupID = value;
					meEditFlag |= UserGroupObjEditFlags.efIsDirty;
				}
			}
		}
		public int UserID
		{
			get
			{
				return mlUserID;
			}
			set
			{
				if (meObjectStatus == ObjectStatus.ObjectCreated)
				{
					mlUserID = value;
					meEditFlag |= UserGroupObjEditFlags.efIsDirty;
				}
			}
		}
		public bool PrimaryGroupLink
		{
			get
			{
				return mbPrimaryGroupLink;
			}
			set
			{
				// No status check here, so the primary flag can change on a loaded link, and every
				// assignment marks it changed even if the value is the same.
				mbPrimaryGroupLink = value;
				meEditFlag = meEditFlag | UserGroupObjEditFlags.efIsDirty | UserGroupObjEditFlags.etPrimaryGroupLinkChanged;
			}
		}
		string IPersistData.ID
		{
			get
			{
				return mlOID.ToString();
			}
		}
		int IPersistData.IsDirty
		{
			get
			{
				// Returns -1 when dirty and 0 otherwise, so callers must test for non-zero rather
				// than for 1.
				if ((meEditFlag & UserGroupObjEditFlags.efIsDirty) != UserGroupObjEditFlags.efIsDirty)
				{
					return 0;
				}
				return -1;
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
		void IPersistData.ResetDirty()
		{
			meEditFlag = UserGroupObjEditFlags.efNoChange;
		}
		void IPersistData.Load(IArguments poArgument)
		{
			// Only the dataset argument carries Cache and ObjectSpaceID, and only the replica
			// argument carries an edit mask, so each branch fills a different set of fields.
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset CLFA = (CLoadFromDataset)poArgument;
				DataRow rsUserGroupLink = CLFA.Fields;
				// OID
				mlOID = Convert.ToInt32(rsUserGroupLink["GroupUserLinkID"]);
				// User Code
				mlUserID = Convert.ToInt32(rsUserGroupLink["UserID"]);
				// Group ID
				mlGroupID = Convert.ToInt32(rsUserGroupLink["GroupID"]);
				// Primary Group Link
				mbPrimaryGroupLink = Convert.ToBoolean(rsUserGroupLink["PrimaryGroupLink"]);
				// Created date 
				mtCreatedDate = Convert.ToDateTime(rsUserGroupLink["CreatedDate"]);
				// Modified date 
				mtModifiedDate = Convert.ToDateTime(rsUserGroupLink["ModifiedDate"]);
				// Get object attributes
				mbCacheInfo = CLFA.Cache;
				// Get the Object Space ID settings.
				msObjectSpaceID = CLFA.ObjectSpaceID;
				meObjectStatus = ObjectStatus.ObjectLoaded;
				mbIsReplica = false;
			}
			else if (poArgument is CLoadFromReplica)
			{
				CLoadFromReplica CLFR = (CLoadFromReplica)poArgument;
				DataRow rsUserGroupLink = CLFR.Fields;
				// OID
				mlOID = Convert.ToInt32(rsUserGroupLink["GroupUserLinkID"]);
				// User Code
				mlUserID = Convert.ToInt32(rsUserGroupLink["UserID"]);
				// Group ID
				mlGroupID = Convert.ToInt32(rsUserGroupLink["GroupID"]);
				// Primary Group Link
				mbPrimaryGroupLink = Convert.ToBoolean(rsUserGroupLink["PrimaryGroupLink"]);
				// Created date 
				mtCreatedDate = Convert.ToDateTime(rsUserGroupLink["CreatedDate"]);
				// Modified date 
				mtModifiedDate = Convert.ToDateTime(rsUserGroupLink["ModifiedDate"]);
				// Set the Edit Mask.
				meEditFlag = (UserGroupObjEditFlags)CLFR.EditMask;
				meObjectStatus = ObjectStatus.ObjectLoaded;
				// This is a replica.
				mbIsReplica = true;
			}
		}
		void IPersistData.Delete()
		{
			moPersistCtx.BeginTrans();
			// Handle the primary group link. Fail out if it is true!!!
			if (mbPrimaryGroupLink && !mbIsReplica)
			{
				moPersistCtx.EndTrans(TransactionEnum.RollBack);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_REMOVE_A_PRIMARY_GROUP_LINK, "CUserGroupLink:IPersistData_Delete");
				return;
			}
			CPassThroughQuery ptSQLQuery = new CPassThroughQuery();
			ptSQLQuery.SQL = "DELETE FROM tblGroupUserLink WHERE GroupUserLinkID = " + Convert.ToString(mlOID);
			moPersistCtx.ExecuteNonQuery(ptSQLQuery);
			// Log changes.
			if (mbIsReplica)
			{
				// This is a replica.
				mbIsReplica = false;
			}
			else
			{
				// Normal save.
				modAuditTrail.UpdateReplicationLog(moPersistCtx, 32, Convert.ToString(mlOID), 3, modDateTime.UTCNow()
				, (int)meEditFlag);
			}
			moPersistCtx.EndTrans();
			meObjectStatus = ObjectStatus.ObjectDeleted;
		}
		void IPersistData.Insert(bool pbValidate)
		{
			// Save the OID into string format.
			IPersistData oPD = this;
			string sOID = string.Empty;
			DateTime tDateTime = DateTime.FromOADate(0.0);
			moPersistCtx.BeginTrans();
			// Validate before save if required.
			if (pbValidate && !oPD.Validate())
			{
				moPersistCtx.EndTrans(TransactionEnum.RollBack);
				return;
			}
			// The actual save.
			if (!mbIsReplica)
			{
				// Normal save.
				CAutoValueGenerator oAutoValueGenerator = new CAutoValueGenerator();
				// A normal save takes a new ID from the generator and stamps both dates with the
				// current local time. A replica keeps its own ID and created date.
				sOID = oAutoValueGenerator.GetNextID(moPersistCtx, 32);
				// Get current date.
				tDateTime = DateTime.Now;
			}
			else
			{
				// This is a replica.
				sOID = Convert.ToString(mlOID);
				tDateTime = mtCreatedDate;
			}
			CPassThroughQuery ptSQLQuery = new CPassThroughQuery();
			ptSQLQuery.SQL = "INSERT INTO tblGroupUserLink (GroupUserLinkID,GroupID,UserID,PrimaryGroupLink,CreatedDate,ModifiedDate) VALUES (";
			ptSQLQuery.SQL += sOID;
			ptSQLQuery.SQL += "," + Convert.ToString(mlGroupID);
			ptSQLQuery.SQL += "," + Convert.ToString(mlUserID);
			ptSQLQuery.SQL += "," + moPersistCtx.Adaptor().DBBool(mbPrimaryGroupLink);
			ptSQLQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(tDateTime);
			// Created and modified dates get the same value, so a new row starts with the two
			// equal.
			ptSQLQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(tDateTime);
			ptSQLQuery.SQL += ")";
			// A zero affected-row count skips the primary-flag update, the OID and date update and
			// the log, but the transaction still ends and the flags are still reset below.
			if (moPersistCtx.ExecuteNonQuery(ptSQLQuery) != 0)
			{
				// If the primary group link has changed , need to clear the primary link flag of the orginal link.
				// otherwise there will be trouble in CUserGroup_insert.
				if ((meEditFlag & UserGroupObjEditFlags.etPrimaryGroupLinkChanged) == UserGroupObjEditFlags.etPrimaryGroupLinkChanged && mbPrimaryGroupLink)
				{
					// Handle the primary group link.
					ptSQLQuery.SQL = " UPDATE tblGroupUserLink SET PrimaryGroupLink = " + moPersistCtx.Adaptor().DBBool(false) + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(tDateTime) + " WHERE UserID = " + Convert.ToString(mlUserID) + " AND GroupUserLinkID <> " + sOID;
					moPersistCtx.ExecuteNonQuery(ptSQLQuery);
				}
				// Log changes.
				if (!mbIsReplica)
				{
					// The in-memory OID is only replaced for normal saves, because a replica
					// already carries its ID.
					mlOID = Convert.ToInt32(sOID);
					// update the created & modified dates.
					mtCreatedDate = tDateTime;
					mtModifiedDate = tDateTime;
					// Normal save.
					modAuditTrail.UpdateReplicationLog(moPersistCtx, 32, sOID, 1, tDateTime, (int)meEditFlag);
				}
				else
				{
					// This is a replica.
					mbIsReplica = false;
				}
			}
			moPersistCtx.EndTrans();
			// Resetting the flags and switching to ObjectLoaded here means later GroupID and
			// UserID assignments are ignored.
			oPD.ResetDirty();
			meObjectStatus = ObjectStatus.ObjectLoaded;
		}
		void IPersistData.Update(bool pbValidate)
		{
		}
		bool IPersistData.Validate()
		{
			// Three lookups must all pass, in order: the user exists, the group exists, and no
			// link yet joins the two. The first one that fails raises its error and returns false.
			CPassThroughQuery ptSQLQuery = new CPassThroughQuery();
			// Check if the user is valid.
			ptSQLQuery.SQL = "SELECT UserName FROM tblUsers WHERE UserID = " + Convert.ToString(mlUserID);
			string sUserName = moPersistCtx.ExecuteScalar(ptSQLQuery, "");
			if (string.IsNullOrEmpty(sUserName))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_USER_DOES_NOT_EXIST, "CUserGroupLink:IPersistData_Validate");
				return false;
			}
			// Check if the group is valid.
			ptSQLQuery.SQL = "SELECT GroupName FROM tblGroups WHERE GroupID = " + Convert.ToString(mlGroupID);
			string sGroupName = moPersistCtx.ExecuteScalar(ptSQLQuery, "");
			if (string.IsNullOrEmpty(sGroupName))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_GROUP_DOES_NOT_EXIST, "CUserGroupLink:IPersistData_Validate");
				return false;
			}
			// Check that the link does not already exist.
			ptSQLQuery.SQL = "SELECT GroupUserLinkID FROM tblGroupUserLink WHERE UserID = " + Convert.ToString(mlUserID) + " AND GroupID = " + Convert.ToString(mlGroupID);
			// The default of "0" makes a missing row convert to 0, so only an existing link ID
			// counts as a duplicate.
			if (Convert.ToInt32(moPersistCtx.ExecuteScalar(ptSQLQuery, Convert.ToString(0))) != 0)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_USER_ALREADY_MEMBER_OF_THE_GROUP, "CUserGroupLink:IPersistData_Validate", new string[] { sUserName, sGroupName });
				return false;
			}
			return true;
		}
	}
}
