/*
 * Maps one row of tblRolePrivilegeLink, which grants a role a privilege at a given level, to an
 * object that can load, validate, insert, update and delete itself through the persist context.
 * Status becomes osPersistent after a load, insert or update, and osDeleted after a delete. The
 * dirty flag set by the setters decides whether Update writes anything. Rows loaded from a replica
 * keep their own ID and dates on the next write, after which the object behaves like a local one.
 */
using System;
using System.Data;

using dmsHelper;

namespace renvevex
{
	/// <summary>
	/// A link between a role and a privilege with its privilege level.
	/// </summary> 
	public class CRolePrivilege :IPersistData, IEntity
	{
		/// <exclude/>
		[System.Flags]
		private enum ObjEditFlags : int
		{
			efNoChange = 0x0,
			efIsDirty = 0x1
		}
		
		private IPersistContext moPersistCtx;
		private bool mbCacheInfo;
		private ObjectStatus meObjectStatus;
		/// <summary>
		/// Only efIsDirty is tested; a replica load can also set it from the source's edit mask.
		/// </summary>
		private ObjEditFlags meEditFlag;
		
		
		
		/* Properties */
		private int mlOID;
		private int mlPrivilegeID;
		private int mlRoleID;
		private PrivilegeLevelEnum mePrivilegeLevel;
		/// <summary>
		/// The OLE Automation zero date serves as the unset value until a load or insert fills it.
		/// </summary>
		private DateTime mtCreatedDate = DateTime.FromOADate(0.0);
		private DateTime mtModifiedDate = DateTime.FromOADate(0.0);
		/// <summary>
		/// True from a CLoadFromReplica load until the next Insert, Update or Delete; while it is
		/// set, writes reuse the loaded ID and dates.
		/// </summary>
		private bool mbIsReplica = false;
		private string msObjectSpaceID = string.Empty;
		
		public CRolePrivilege()
		{
			mePrivilegeLevel = PrivilegeLevelEnum.plNone;
			mlPrivilegeID = 0;
			mlRoleID = 0;
		}
		public int OID
		{
			get { return mlOID; }
		}
		public int PrivilegeID
		{
			get { return mlPrivilegeID; }
			set
			{
				// The key fields are fixed once the row exists: outside osNew the assignment is
				// silently dropped and the dirty flag stays unchanged.
				if (meObjectStatus == ObjectStatus.osNew)
				{
					mlPrivilegeID = value;
					meEditFlag |= ObjEditFlags.efIsDirty;
				}
			}
		}
		public int RoleID
		{
			get { return mlRoleID; }
			set
			{
				if (meObjectStatus == ObjectStatus.osNew)
				{
					mlRoleID = value;
					meEditFlag |= ObjEditFlags.efIsDirty;
				}
			}
		}
		public PrivilegeLevelEnum PrivilegeLevel
		{
			get { return mePrivilegeLevel; }
			set
			{
				mePrivilegeLevel = value;
				meEditFlag |= ObjEditFlags.efIsDirty;
			}
		}
		int IEntity.EntityID
		{
			get { return mlOID; }
		}
		string IEntity.EntityIDName
		{
			get { return string.Empty; }
		}
		int IEntity.EntityTypeCode
		{
			// This is the same type code that Insert passes to GetNextID when it allocates a new
			// ID.
			get { return 41; }
		}
		string IEntity.EntityTypeName
		{
			get { return string.Empty; }
		}
		int IEntity.MajorVersion
		{
			get { return 0; }
		}
		int IEntity.MinorVersion
		{
			get { return 0; }
		}
		string IPersistData.ID
		{
			get { return mlOID.ToString(); }
		}
		int IPersistData.IsDirty
		{
			get
			{ 
				// Returns -1 for dirty and 0 for clean, so callers compare the result with 0
				// instead of treating it as a bool.
				if ((meEditFlag & ObjEditFlags.efIsDirty) != ObjEditFlags.efIsDirty)
				{
					return 0; 
				}
				return -1;
			}
		}
		IPersistContext IPersistData.PersistContext
		{
			get { return moPersistCtx; }
			set { moPersistCtx = value; }
		}
		ObjectStatus IPersistData.Status
		{
			get { return meObjectStatus; }
		}
		/// <summary>
		/// Both branches need all six columns present and non-null, because Convert throws on
		/// DBNull. An argument of any other type leaves the object unchanged.
		/// </summary>
		void IPersistData.Load(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				DataRow oRow = ((CLoadFromDataset) poArgument).Fields;
				mlOID = Convert.ToInt32(oRow["RolePrivilegeLinkID"]);
				mlPrivilegeID = Convert.ToInt32(oRow["PrivilegeID"]);
				mlRoleID = Convert.ToInt32(oRow["RoleID"]);
				mePrivilegeLevel = (PrivilegeLevelEnum) Convert.ToInt32(oRow["PrivilegeLevel"]);
				mtCreatedDate = Convert.ToDateTime(oRow["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(oRow["ModifiedDate"]);
				mbCacheInfo = ((CLoadFromDataset) poArgument).Cache;
				msObjectSpaceID = ((CLoadFromDataset) poArgument).ObjectSpaceID;
				meObjectStatus = ObjectStatus.osPersistent;
				mbIsReplica = false;
				return;
			}
			if (poArgument is CLoadFromReplica)
			{
				DataRow oRow = ((CLoadFromReplica) poArgument).Fields;
				mlOID = Convert.ToInt32(oRow["RolePrivilegeLinkID"]);
				mlPrivilegeID = Convert.ToInt32(oRow["PrivilegeID"]);
				mlRoleID = Convert.ToInt32(oRow["RoleID"]);
				mePrivilegeLevel = (PrivilegeLevelEnum) Convert.ToInt32(oRow["PrivilegeLevel"]);
				mtCreatedDate = Convert.ToDateTime(oRow["CreatedDate"]);
				mtModifiedDate = Convert.ToDateTime(oRow["ModifiedDate"]);
				// The replica's edit mask is copied as-is, so a replica that arrives dirty can be
				// written by Update without any setter call.
				meEditFlag = (ObjEditFlags) ((CLoadFromReplica) poArgument).EditMask;
				meObjectStatus = ObjectStatus.osPersistent;
				mbIsReplica = true;
				return;
			}
		}
		void IPersistData.ResetDirty()
		{
			meEditFlag = ObjEditFlags.efNoChange;
		}
		void IPersistData.Delete()
		{
			CPassThroughQuery oQuery;
			oQuery = new CPassThroughQuery();
			moPersistCtx.BeginTrans();
			try
			{
			oQuery.SQL = "DELETE FROM tblRolePrivilegeLink WHERE RolePrivilegeLinkID = " + mlOID;
			moPersistCtx.ExecuteNonQuery(oQuery);
			if (mbIsReplica)
			{
				mbIsReplica = false; 
			}
			}
			finally
			{
				moPersistCtx.EndTrans();
			}
			meObjectStatus = ObjectStatus.osDeleted;
		}
		void IPersistData.Insert(bool pbValidate)
		{
			string sID;
			DateTime tCreationDate;
			CPassThroughQuery oQuery;
			
			sID = string.Empty;
			tCreationDate = DateTime.FromOADate(0.0);
			
			// Validation runs before BeginTrans, so a rejected object returns without opening a
			// transaction.
			if (pbValidate && ((IPersistData) this).Validate() == false)
			{
				return;
			}
			moPersistCtx.BeginTrans();
			try
			{
			oQuery = new CPassThroughQuery();
			if (!mbIsReplica)
			{
				CAutoValueGenerator oAutoNum = new CAutoValueGenerator();
				// New rows get a generated ID and the current UTC time; replicas keep their loaded
				// OID and creation date.
				sID = oAutoNum.GetNextID(moPersistCtx, 41);
				
				tCreationDate = modDateTime.UTCNow();
			}
			else
			{
				sID = mlOID.ToString();
				tCreationDate = mtCreatedDate;
			}
			oQuery.SQL = "INSERT INTO tblRolePrivilegeLink (RolePrivilegeLinkID,PrivilegeID,RoleID,PrivilegeLevel,CreatedDate,ModifiedDate) VALUES (";
			oQuery.SQL += sID;
			oQuery.SQL = oQuery.SQL + "," + mlPrivilegeID;
			oQuery.SQL = oQuery.SQL + "," + mlRoleID;
			oQuery.SQL = oQuery.SQL + "," + ((int) mePrivilegeLevel);
			// The creation time fills both CreatedDate and ModifiedDate, so a new row starts with
			// equal dates.
			oQuery.SQL = oQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(tCreationDate) + "," + moPersistCtx.Adaptor().DBDateTime(tCreationDate);
			oQuery.SQL += ")";
			
			moPersistCtx.ExecuteNonQuery(oQuery);
			if (!mbIsReplica)
			{
				mlOID = Convert.ToInt32(sID); 
				mtCreatedDate = tCreationDate;
				mtModifiedDate = tCreationDate;
			}
			else
			{
				mbIsReplica = false; 
			}
			}
			finally
			{
				moPersistCtx.EndTrans();
			}
			((IPersistData) this).ResetDirty();
			meObjectStatus = ObjectStatus.osPersistent;
		}
		void IPersistData.Update(bool pbValidate)
		{
			DateTime tModifiedDate;
			CPassThroughQuery oQuery;
			
			tModifiedDate = DateTime.FromOADate(0.0);
			
			// A clean object returns at once, so calling Update on a loaded object that was never
			// edited issues no SQL.
			if (((IPersistData) this).IsDirty == 0)
				return ;
			
			if (pbValidate && ((IPersistData) this).Validate() == false)
				return ;
			
			oQuery = new CPassThroughQuery();
			if (!mbIsReplica)
			{
				tModifiedDate = modDateTime.UTCNow();
			}
			else
			{
				tModifiedDate = mtModifiedDate;
			}
			
			// Only ModifiedDate and PrivilegeLevel are written, so RoleID and PrivilegeID never
			// change here. Unlike Insert and Delete, no transaction is begun.
			oQuery.SQL = "UPDATE tblRolePrivilegeLink SET ";
			oQuery.SQL = oQuery.SQL + "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(tModifiedDate);
			oQuery.SQL = oQuery.SQL + ",PrivilegeLevel = " + ((int) mePrivilegeLevel);
			oQuery.SQL = oQuery.SQL + " WHERE RolePrivilegeLinkID = " + mlOID;
			moPersistCtx.ExecuteNonQuery(oQuery);
			if (!mbIsReplica)
			{
				mtModifiedDate = tModifiedDate; 
			}
			else
			{
				mbIsReplica = false; 
			}
			
			((IPersistData) this).ResetDirty();
			meObjectStatus = ObjectStatus.osPersistent;
		}
		bool IPersistData.Validate()
		{
			int iCount;
			CPassThroughQuery oQuery;
			
			iCount = 0;
			oQuery = new CPassThroughQuery();
			
			// Key checks apply only to new objects. Both IDs must be nonzero, and the pair must
			// not already exist; any nonzero link ID returned by the lookup counts as a duplicate.
			if (meObjectStatus == ObjectStatus.osNew)
			{
				if (mlPrivilegeID == 0)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_PRIVILEGE_NOTSET, "CRolePrivilege:IPersistData_Validate"); 
					return false;
				}
				if (mlRoleID == 0)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ROLE_NOTSET, "CRolePrivilege:IPersistData_Validate"); 
					return false;
				}
				oQuery.SQL = " SELECT RolePrivilegeLinkID FROM tblRolePrivilegeLink WHERE PrivilegeID =  " + 
					mlPrivilegeID + " AND RoleID = " + 
					mlRoleID;
				iCount = Convert.ToInt32(moPersistCtx.ExecuteScalar(oQuery, 0.ToString()));
				if (iCount != 0)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_ROLEPRIVILEGE, "CRolePrivilege:IPersistData_Validate"); 
					return false;
				}
			}
			
			oQuery.SQL = " SELECT AllowedPrivilegeLevelMask FROM tblPrivilegeGroup INNER JOIN tblPrivileges " + 
				"ON (tblPrivilegeGroup.PrivilegeGroupID = tblPrivileges.PrivilegeGroupID) " + 
				"WHERE tblPrivileges.PrivilegeID =  " + mlPrivilegeID;
			// A zero result means the privilege has no group mask or allows no level, and it fails
			// with 8419 whatever the level is.
			iCount = Convert.ToInt32(moPersistCtx.ExecuteScalar(oQuery, 0.ToString()));
			if (iCount == 0)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_PRIVILEGE_DOESNOT_EXIST, "CRolePrivilege:IPersistData_Validate"); 
				return false;
			}
			
			// The level's bit must be in the allowed mask unless the level is plNone. With mask 5
			// (binary 101), a level whose bit mask is 2 gives 5 & 2 = 0 and fails with 8420, while
			// one whose bit mask is 4 passes.
			if ((iCount & modSecurity.GetPrivilegeLevelBitMask(mePrivilegeLevel)) ==0 && mePrivilegeLevel != PrivilegeLevelEnum.plNone)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_PRIVILEGE_LEVEL, "CRolePrivilege:IPersistData_Validate"); 
				return false;
			}
			
			return true;
		}
	}
}
