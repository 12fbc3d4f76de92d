/*
 * Represents one stamp, a label plus an image blob, and moves it between memory and the tblStamp
 * and tblSystemDirectory tables through an assigned persist context. Property setters record what
 * changed in two flag sets. Insert, Update and Validate read those flags to decide whether to
 * write a new image row, whether to rewrite the label and which checks to run, and ResetDirty then
 * clears them. Load fills the fields from a dataset row and marks the object active, which Delete
 * and the lazy Image getter both require. The persist context must be assigned before any database
 * work.
 */
using System;
using System.Data;
using dmsHelper;
namespace renvevex
{
	public class CStamp : IPersistData, IEntity, IDisposable
	{
		/// <summary>
		/// Assigned through IPersistData.PersistContext. Every query, blob transfer, user ID and
		/// group ID this object uses comes from it, so it must be set before Insert, Update,
		/// Delete, Validate or the first Image read on a persisted stamp.
		/// </summary>
		private IPersistContext moPersistCtx;
		private bool mbCacheInfo;
		/// <summary>
		/// Stays eUnknown until a successful Insert or Load sets eActive, and Delete moves it to
		/// eDeleted. Insert runs only while the status is eUnknown, and Delete only while it is
		/// eActive.
		/// </summary>
		private ObjectStatus meObjectStatus;
		/// <summary>
		/// Bit set of StampObjEditFlags. Every setter adds efIsDirty, and the label and image
		/// setters also add their own bit so Insert and Update know which extra SQL to run.
		/// </summary>
		private StampObjEditFlags meEditFlag;
		/// <summary>
		/// Tells Validate which optional checks to run: the duplicate-label query and the image
		/// presence check.
		/// </summary>
		private StampObjValidateFlags meValidateFlag;
		
		private int miOID;
		private bool mbIsSystemDefined;
		private int mlEditMask;
		private CSecurityObjectProxy moOwner;
		private CSecurityObjectProxy moOwningGroup;
		private CSecurityObjectProxy moCreator;
		private CSecurityObjectProxy moModifiedBy;
		private CEntityProxy moSecurityLabel;
		private CImage moImage;
		/// <summary>
		/// FileID of the image row in tblSystemDirectory. It is written to tblStamp.SDID, and the
		/// Image getter uses it to fetch the blob.
		/// </summary>
		private int miSDID;
		private string msObjectSpaceID = String.Empty;
		private string msStampLabel = String.Empty;
		/// <summary>
		/// OLE Automation date zero marks a date that is not yet persisted; Insert or Load replaces
		/// it.
		/// </summary>
		private DateTime mdtCreatedDate = DateTime.FromOADate(0);
		private DateTime mdtModifiedDate = DateTime.FromOADate(0);
		private StampTypeEnum meStampType;
		
		
		/// <summary>
		/// Each security proxy starts with ID 1 and a fixed principal type. Insert and Load later
		/// overwrite the IDs, but the principal types set here are kept.
		/// </summary>
		public CStamp()
		{
			
				miOID = 0;
				miSDID = 0;
				meObjectStatus = ObjectStatus.eUnknown;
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
		public int OID
		{
			get
			{
				return miOID;
			}
		}
		public string StampLabel
		{
			get
			{
				return msStampLabel;
			}
			set
			{
				// A label made only of spaces trims to empty, which Validate rejects. Setting the
				// label also turns on the uniqueness check and makes Update rewrite StampLabel and
				// the annotation text.
				msStampLabel = value.Trim();
				meEditFlag = meEditFlag | (StampObjEditFlags.efIsDirty | StampObjEditFlags.efLabelChanged);
				meValidateFlag = meValidateFlag | StampObjValidateFlags.vfValidateLabel;
			}
		}
		public bool IsSystemDefined
		{
			get
			{
				return mbIsSystemDefined;
			}
			set
			{
				mbIsSystemDefined = value;
				// Marks the stamp dirty but adds no validation, so Update writes the column along
				// with the other always-written columns.
				meEditFlag = meEditFlag | StampObjEditFlags.efIsDirty;
			}
		}
		public int EditMask
		{
			get
			{
				return mlEditMask;
			}
			set
			{
				mlEditMask = value;
				meEditFlag = meEditFlag | StampObjEditFlags.efIsDirty;
			}
		}
		public CSecurityObjectProxy Owner
		{
			get
			{
				return moOwner;
			}
		}
		public CSecurityObjectProxy OwningGroup
		{
			get
			{
				return moOwningGroup;
			}
		}
		public CSecurityObjectProxy Creator
		{
			get
			{
				return moCreator;
			}
		}
		public CSecurityObjectProxy ModifiedBy
		{
			get
			{
				return moModifiedBy;
			}
		}
		public CEntityProxy SecurityLabel
		{
			get
			{
				return moSecurityLabel;
			}
		}
		public StampTypeEnum StampType
		{
			get
			{
				return meStampType;
			}
			set
			{
				meStampType = value;
				meEditFlag = meEditFlag | StampObjEditFlags.efIsDirty;
			}
		}
		public DateTime CreatedDate
		{
			get
			{
				return mdtCreatedDate;
			}
		}
		public DateTime ModifiedDate
		{
			get
			{
				return mdtModifiedDate;
			}
		}
		public int SDID
		{
			get
			{
				return miSDID;
			}
		}
		public CImage Image
		{
			get
			{
				// Loads the image lazily. A stamp that was inserted or loaded and has no image in
				// memory fetches the blob for miSDID on the first read. A new stamp (eUnknown)
				// returns null until an image is assigned.
				if (moImage == null && meObjectStatus != ObjectStatus.eUnknown)
				{
					CPassThroughQuery loQuery = new CPassThroughQuery();
					moImage = new CImage();
					loQuery.SQL = "SELECT Data FROM tblSystemDirectory WHERE FileID = " + miSDID.ToString();
					moPersistCtx.RetriveBlob(loQuery, moImage, BlobTypeEnum.eBlob);
				}
				
				return moImage;
			}
			set
			{
				moImage = value;
				// Flags the image as changed. The next Insert or Update then writes a new
				// tblSystemDirectory row and points SDID at it, and Validate checks that the image
				// is not null.
				meEditFlag = meEditFlag | StampObjEditFlags.efIsDirty | StampObjEditFlags.efImageChanged;
				meValidateFlag = meValidateFlag | StampObjValidateFlags.vfValidateImage;
			}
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
				return msStampLabel;
			}
		}
		int IEntity.EntityTypeCode
		{
			get
			{
				return Convert.ToInt32(SchemaEntityTypeEnum.etStamp);
			}
		}
		string IEntity.EntityTypeName
		{
			get
			{
				return String.Empty;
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
				return miOID.ToString();
			}
		}
		int IPersistData.IsDirty
		{
			get
			{
				// Uses the integer convention 0 for clean and -1 for dirty. Insert and Update
				// compare the result with 0.
				if ((meEditFlag & StampObjEditFlags.efIsDirty) != StampObjEditFlags.efIsDirty)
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
		dmsHelper.ObjectStatus IPersistData.Status
		{
			get
			{
				return meObjectStatus;
			}
		}
		void IPersistData.ResetDirty()
		{
			// Clearing both flag sets makes later Insert and Update calls treat the object as
			// clean and return without writing.
			meEditFlag = StampObjEditFlags.efNoChange;
			meValidateFlag = StampObjValidateFlags.vfNotSet;
		}
		/// <summary>
		/// Writes a new stamp only when the object is new (eUnknown), dirty and, if pbValidate is
		/// set, valid; otherwise it returns without writing. If the image changed, it first creates
		/// a tblSystemDirectory row with a freshly generated FileID and stores the blob in it. That
		/// ID goes into miSDID so the stamp row refers to it. The stamp row gets its key from
		/// CAutoValueGenerator and takes its owner, group, creator and modifier from the context.
		/// </summary>
		void IPersistData.Insert(bool pbValidate)
		{
			string lsSQL = String.Empty;
			string lsNewKeyValue = String.Empty;
			if (meObjectStatus != ObjectStatus.eUnknown)
			{
				return;
			}
			if (((IPersistData) this).IsDirty == 0)
			{
				return;
			}
			if (pbValidate)
			{
				if (!((IPersistData) this).Validate())
				{
					return;
				}
			}
			// One timestamp is used as both the created and the modified date in every row this
			// call writes.
			DateTime ldtArg = modDateTime.UTCNow();
			CPassThroughQuery loQuery = new CPassThroughQuery();
			CAutoValueGenerator loQueryIDGen = new CAutoValueGenerator();
			if ((meEditFlag & StampObjEditFlags.efImageChanged) == StampObjEditFlags.efImageChanged)
			{
				lsNewKeyValue = loQueryIDGen.GetNextID(moPersistCtx, Convert.ToInt32(BlobTypeEnum.eSystemDirectory));
				lsSQL = " INSERT INTO tblSystemDirectory (FileID,FileName,MimeType,CreatedDate,ModifiedDate) VALUES (";
				lsSQL = lsSQL + lsNewKeyValue;
				// The image row is inserted with a NULL FileName and no data. Only the MIME type,
				// capped at 255 characters, and the two dates are set here.
				lsSQL = lsSQL + (",NULL" + "," + moPersistCtx.Adaptor().DBStringW(moImage.MimeType, false, 255) + "," + moPersistCtx.Adaptor().DBDateTime(ldtArg) + "," + moPersistCtx.Adaptor().DBDateTime(ldtArg) + ")");
				loQuery.SQL = lsSQL;
				moPersistCtx.ExecuteNonQuery(loQuery);
				miSDID = Convert.ToInt32(lsNewKeyValue);
				// The blob goes in through a second statement. SaveBlob fills its ? parameter from
				// moImage, and that row must already exist for the UPDATE to match it.
				loQuery.SQL = "UPDATE tblSystemDirectory SET Data = ? WHERE FileID = " + lsNewKeyValue;
				moPersistCtx.SaveBlob(loQuery, moImage, BlobTypeEnum.eBlob);
			}
			int plID = Convert.ToInt32(loQueryIDGen.GetNextID(moPersistCtx, Convert.ToInt32(SchemaEntityTypeEnum.etStamp)));
			// The values appended below must follow this column order. SecurityLabelID is always
			// NULL on insert.
			lsSQL = " INSERT INTO tblStamp (StampID,StampLabel,IsSystemDefined,EditMask,SDID,OwnerID,OwningGroupID,CreatorID,CreatedDate,ModifiedDate,StampTypeMask,ModifiedByUserID,SecurityLabelID) VALUES (";
			lsSQL = lsSQL + plID.ToString();
			lsSQL = lsSQL + ("," + moPersistCtx.Adaptor().DBStringW(msStampLabel, false, 255) + "," + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined) + "," + mlEditMask.ToString() + "," + miSDID.ToString() + "," + moPersistCtx.UserID.ToString() + "," + moPersistCtx.PrimaryGroupID.ToString() + "," + moPersistCtx.UserAuditID.ToString() + "," + moPersistCtx.Adaptor().DBDateTime(ldtArg) + "," + moPersistCtx.Adaptor().DBDateTime(ldtArg) + "," + ((int) meStampType).ToString() + "," + moPersistCtx.UserAuditID.ToString());
			lsSQL = lsSQL + (",NULL" + ")");
			loQuery.SQL = lsSQL;
			// ExecuteNonQuery returns the number of affected rows. Only when a row was inserted do
			// the in-memory IDs, dates and status change, and the dirty flags are cleared in
			// either case.
			if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				miOID = plID;
				moOwner.ID = moPersistCtx.UserID;
				moOwningGroup.ID = moPersistCtx.PrimaryGroupID;
				moCreator.ID = moPersistCtx.UserAuditID;
				moModifiedBy.ID = moPersistCtx.UserAuditID;
				mdtCreatedDate = ldtArg;
				mdtModifiedDate = ldtArg;
				meObjectStatus = ObjectStatus.eActive;
			}
			((IPersistData) this).ResetDirty();
		}
		/// <summary>
		/// Deletes only an active stamp, inside a transaction. The adaptor's access-check condition
		/// is built from the current user, their primary, OU and user groups, and the stamp-delete
		/// privilege level. It narrows the DELETE, so a row the user may not delete is not matched.
		/// When a row is removed, the stamp's tblExtLabelAce entries are removed too, the status
		/// becomes eDeleted and the transaction commits. When no row is removed, an error is raised
		/// through modErrorHandling.
		/// </summary>
		void IPersistData.Delete()
		{
			string lsSQL = String.Empty;
			if (meObjectStatus != ObjectStatus.eActive)
			{
				return;
			}
			moPersistCtx.BeginTrans();
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " DELETE FROM tblStamp WHERE StampID = " + miOID.ToString();
			IDB loDB = (IDB) moPersistCtx;
			CUserAccount loCurrentUser = loDB.Session.WhoAmI;
			CEntity loEntity = loDB.Schema.Entities.GetEntityByTypeCode(Convert.ToInt32(SchemaEntityTypeEnum.etStamp));
			CUserPrivilege loPrivilege = loEntity.UserPrivileges.GetPrivilegeByGroup(Convert.ToInt32(SecurityPrivilegeGroupTypeEnum.pgStampDelete));
			lsSQL = moPersistCtx.Adaptor().AccessCheckCondition(loCurrentUser.UserID, loCurrentUser.PrimaryGroup.ID, loCurrentUser.OUGroups.GetString(), loCurrentUser.UserGroups.GetString(), (int) loPrivilege.AccessLevel, Convert.ToInt32(AccessRequestTypeEnum.arTokenDelete), "tblStamp", "StampID", Convert.ToInt32(SchemaEntityTypeEnum.etStamp));
			// An empty condition adds no restriction, and the DELETE matches on StampID alone.
			if (lsSQL.Length != 0)
			{
				loQuery.SQL = loQuery.SQL + " AND (" + lsSQL + ")";
			}
			if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				loQuery.SQL = " DELETE FROM tblExtLabelAce WHERE EntityObjectID = " + miOID.ToString() + " AND BaseEntityTypeCode = " + Convert.ToInt32(SchemaEntityTypeEnum.etStamp).ToString();
				moPersistCtx.ExecuteNonQuery(loQuery);
				meObjectStatus = ObjectStatus.eDeleted;
			}
			else
			{
				moPersistCtx.EndTrans(TransactionEnum.eRollback);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_STAMP, "CStamp:IPersistData_Delete", Array.Empty<string>());
				return ;
			}
			moPersistCtx.EndTrans(TransactionEnum.eCommit);
		}
		/// <summary>
		/// Handles only a CLoadFromDataset argument; any other argument type leaves the object
		/// unchanged. The row must carry the stamp columns plus the joined OwnerIDName,
		/// CreatorIDName, OwningGroupIDName and ModifiedByUserIDName columns, and
		/// SecurityLabelIDName whenever SecurityLabelID is set.
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset loLoadArgument = (CLoadFromDataset) poArgument;
				DataRow lrsFields = loLoadArgument.Fields;
				miOID = Convert.ToInt32(lrsFields["StampID"]);
				msStampLabel = Convert.ToString( lrsFields["StampLabel"]);
				mbIsSystemDefined = Convert.ToBoolean(lrsFields["IsSystemDefined"]);
				mlEditMask = Convert.ToInt32(lrsFields["EditMask"]);
				miSDID = Convert.ToInt32(Convert.ToString( lrsFields["SDID"]));
				if (moOwner == null)
				{
					moOwner = new CSecurityObjectProxy();
				}
				moOwner.ID = Convert.ToInt32(lrsFields["OwnerID"]);
				moCreator.ID = Convert.ToInt32(lrsFields["CreatorId"]);
				moOwningGroup.ID = Convert.ToInt32(lrsFields["OwningGroupID"]);
				moModifiedBy.ID = Convert.ToInt32(lrsFields["ModifiedByUserID"]);
				moOwner.Name = Convert.ToString( lrsFields["OwnerIDName"]);
				moCreator.Name = Convert.ToString( lrsFields["CreatorIDName"]);
				moOwningGroup.Name = Convert.ToString( lrsFields["OwningGroupIDName"]);
				moModifiedBy.Name = Convert.ToString( lrsFields["ModifiedByUserIDName"]);
				// A DBNull label ID drops the proxy. Otherwise an existing proxy is reused and
				// only its ID and name are replaced.
				if (lrsFields["SecurityLabelID"] != DBNull.Value)
				{
					if (moSecurityLabel == null)
					{
						moSecurityLabel = new CEntityProxy();
						moSecurityLabel.EntityTypeCode = Convert.ToInt32(SchemaEntityTypeEnum.etSecurityLabel);
					}
					moSecurityLabel.EntityID = Convert.ToInt32(lrsFields["SecurityLabelID"]);
					moSecurityLabel.EntityIDName = Convert.ToString( lrsFields["SecurityLabelIDName"]);
				}
				else
				{
					moSecurityLabel = null;
				}
				mdtCreatedDate = Convert.ToDateTime(lrsFields["CreatedDate"]);
				mdtModifiedDate = Convert.ToDateTime(lrsFields["ModifiedDate"]);
				meStampType = (StampTypeEnum) (Convert.ToInt32(lrsFields["StampTypeMask"]));
				mbCacheInfo = loLoadArgument.Cache;
				msObjectSpaceID = loLoadArgument.ObjectSpaceID;
				// Setting eActive lets Delete run and lets the Image getter fetch the blob for the
				// loaded SDID.
				meObjectStatus = ObjectStatus.eActive;
			}
		}
		/// <summary>
		/// Writes changes only when the stamp is dirty and, if pbValidate is set, valid. A changed
		/// image is stored as a new tblSystemDirectory row, and SDID is repointed to it. The UPDATE
		/// always rewrites the modified date, modifier, IsSystemDefined, EditMask, SDID and stamp
		/// type, but rewrites StampLabel only after the label setter was used. The stamp-write access
		/// condition narrows the UPDATE. If no row matches, an error is raised.
		/// </summary>
		void IPersistData.Update(bool pbValidate)
		{
			string lsSQL = String.Empty;
			CPassThroughQuery loQuery = new CPassThroughQuery();
			string lsAccessCheckCondition = String.Empty;
			string lsNewKeyValue = String.Empty;
			if (((IPersistData) this).IsDirty == 0)
			{
				return;
			}
			if (pbValidate)
			{
				if (!((IPersistData) this).Validate())
				{
					return;
				}
			}
			DateTime ldtArg = modDateTime.UTCNow();
			if ((meEditFlag & StampObjEditFlags.efImageChanged) == StampObjEditFlags.efImageChanged)
			{
				CAutoValueGenerator loQueryIDGen = new CAutoValueGenerator();
				lsNewKeyValue = loQueryIDGen.GetNextID(moPersistCtx, Convert.ToInt32(BlobTypeEnum.eSystemDirectory));
				lsSQL = " INSERT INTO tblSystemDirectory (FileID,FileName,MimeType,CreatedDate,ModifiedDate) VALUES (";
				lsSQL = lsSQL + lsNewKeyValue;
				lsSQL = lsSQL + (",NULL" + "," + moPersistCtx.Adaptor().DBStringW(moImage.MimeType, false, 255) + "," + moPersistCtx.Adaptor().DBDateTime(ldtArg) + "," + moPersistCtx.Adaptor().DBDateTime(ldtArg) + ")");
				loQuery.SQL = lsSQL;
				moPersistCtx.ExecuteNonQuery(loQuery);
				miSDID = Convert.ToInt32(lsNewKeyValue);
				loQuery.SQL = "UPDATE tblSystemDirectory SET Data = ? WHERE FileID = " + lsNewKeyValue;
				moPersistCtx.SaveBlob(loQuery, moImage, BlobTypeEnum.eBlob);
			}
			loQuery = new CPassThroughQuery();
			lsSQL = " UPDATE tblStamp SET " + " ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ldtArg) + " ,ModifiedByUserID = " + moPersistCtx.UserAuditID.ToString() + ",IsSystemDefined = " + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined) + ",EditMask = " + mlEditMask.ToString() + ",SDID = " + miSDID.ToString() + ",StampTypeMask = " + ((int) meStampType).ToString();
			if ((meEditFlag & StampObjEditFlags.efLabelChanged) == StampObjEditFlags.efLabelChanged)
			{
				lsSQL = lsSQL + ",StampLabel = " + moPersistCtx.Adaptor().DBStringW(msStampLabel, false, 255);
			}
			lsSQL = lsSQL + " WHERE StampID = " + miOID.ToString();
			IDB loDB = (IDB) moPersistCtx;
			CUserAccount loCurrentUser = loDB.Session.WhoAmI;
			CEntity loEntity = loDB.Schema.Entities.GetEntityByTypeCode(Convert.ToInt32(SchemaEntityTypeEnum.etStamp));
			CUserPrivilege loPrivilege = loEntity.UserPrivileges.GetPrivilegeByGroup(Convert.ToInt32(SecurityPrivilegeGroupTypeEnum.pgStampWrite));
			lsAccessCheckCondition = moPersistCtx.Adaptor().AccessCheckCondition(loCurrentUser.UserID, loCurrentUser.PrimaryGroup.ID, loCurrentUser.OUGroups.GetString(), loCurrentUser.UserGroups.GetString(), (int) loPrivilege.AccessLevel, Convert.ToInt32(AccessRequestTypeEnum.arTokenWrite), "tblStamp", "StampID", Convert.ToInt32(SchemaEntityTypeEnum.etStamp));
			if (lsAccessCheckCondition.Length != 0)
			{
				lsSQL = lsSQL + " AND (" + lsAccessCheckCondition + ")";
			}
			loQuery.SQL = lsSQL;
			moPersistCtx.BeginTrans();
			// Only after the stamp row is updated are the annotation text, the ModifiedBy proxy
			// and the flags changed, and the transaction then commits.
			if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				if ((meEditFlag & StampObjEditFlags.efLabelChanged) == StampObjEditFlags.efLabelChanged)
				{
					// Annotations whose StampIDMask equals this stamp's ID get the new label as
					// their text, using the same 255-character limit as tblStamp.
					lsSQL = " UPDATE tblAnnotation SET AnnotatedText = " + moPersistCtx.Adaptor().DBStringW( msStampLabel, false, 255);
					lsSQL = lsSQL + " WHERE StampIDMask = " + miOID.ToString();
					loQuery.SQL = lsSQL;
					moPersistCtx.Execute(loQuery);
				}
				moModifiedBy.ID = moPersistCtx.UserAuditID;
				moModifiedBy.Name = moPersistCtx.UserName;
				mdtModifiedDate = ldtArg;
				((IPersistData) this).ResetDirty();
			}
			else
			{
				moPersistCtx.EndTrans(TransactionEnum.eRollback);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_MODIFY_STAMP, "CStamp:IPersistData_Update", Array.Empty<string>());
				return ;
			}
			moPersistCtx.EndTrans(TransactionEnum.eCommit);
		}
		/// <summary>
		/// Raises an error and returns false at the first failed check. An empty label always
		/// fails. An image must be present when it was reassigned or when the stamp is new, so a
		/// new stamp cannot pass without one. The label query runs only after the label setter was
		/// used and excludes this stamp's own ID. Example: renaming stamp 7 to a label held by
		/// stamp 3 finds a row and fails. A new stamp, with OID 0, is compared against every row.
		/// </summary>
		bool IPersistData.Validate()
		{
			
			if (String.IsNullOrEmpty(msStampLabel))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_LABEL_NOTSET, "CStamp:IPersistData_Validate", Array.Empty<string>());
				return false;
			}
			if ((meValidateFlag & StampObjValidateFlags.vfValidateImage) == StampObjValidateFlags.vfValidateImage || meObjectStatus == ObjectStatus.eUnknown)
			{
				if (moImage == null)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_IMAGE_NOTSET, "CStamp:IPersistData_Validate", Array.Empty<string>());
					return false;
				}
			}
			if ((meValidateFlag & StampObjValidateFlags.vfValidateLabel) == StampObjValidateFlags.vfValidateLabel)
			{
				CPassThroughQuery loQuery = new CPassThroughQuery();
				loQuery.SQL = " SELECT 1 FROM tblStamp WHERE StampLabel = " + moPersistCtx.Adaptor().DBStringW(msStampLabel, false, 255) + " AND StampID <> " + miOID.ToString();
				if (Convert.ToInt32(moPersistCtx.ExecuteScalar(loQuery, "0")) > 0)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_STAMP_LABEL, "CStamp:IPersistData_Validate", new string[]{msStampLabel});
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Releases only the image. A later Image read on a persisted stamp fetches the blob again.
		/// </summary>
		public void Dispose()
		{
			if (moImage != null)
			{
				moImage.Dispose();
				moImage = null;
			}
		}
		/// <summary>
		/// Combined with bitwise OR; efIsDirty accompanies every change.
		/// </summary>
		private enum StampObjEditFlags : int
		{
			efNoChange = 0,
			efIsDirty = 1,
			efLabelChanged = 2,
			efImageChanged = 4
		}
		/// <summary>
		/// Combined with bitwise OR; ResetDirty returns it to vfNotSet.
		/// </summary>
		private enum StampObjValidateFlags : int
		{
			vfNotSet = 0,
			vfValidateLabel = 1,
			vfValidateImage = 2
		}
	}
}
