/*
 * Represents one row of tblPrivileges, which links a privilege group to a secured entity, and
 * persists it through IPersistData. Load fills the link from a CLoadFromDataset or
 * CLoadFromReplica row. Insert writes a new row with pass-through SQL inside a transaction on the
 * persist context, and Delete removes the row by PrivilegeID. The two IDs can be set only while
 * the status is uninitialized, so once Load or Insert has run their setters ignore new values. A
 * link loaded from a replica keeps its own ID and creation date when inserted instead of drawing a
 * new ID.
 */
using System;
using dmsHelper;

namespace renvevex
{
	internal class CEntityPrivilegeLink : IPersistData
	{
		private enum PrivilegeObjValidateFlags
		{
			vfNotSet=0,
			vfValidateValue=1,
			vfValidateLabel=2
		}

		/// <summary>
		/// Bits of the edit state: efIsDirty drives IsDirty, and a replica load copies its EditMask
		/// straight into this field.
		/// </summary>
		private enum PrivilegeObjEditFlags
		{
			efNoChange     = 0,
			efIsDirty      = 1,
			etPrimaryGroupLinkChanged =2
		}


		private dmsHelper.IPersistContext	moPersistCtx  = null;  
		private bool						mbCacheInfo  = false;			
		/// <summary>
		/// Load and Insert set this to osLoaded and Delete sets it to osDeleted; the ID setters
		/// accept values only while it is osUninitialized.
		/// </summary>
		private ObjectStatus				meObjectStatus = 0;			
		private PrivilegeObjEditFlags		meEditFlag     = PrivilegeObjEditFlags.efNoChange;
		private PrivilegeObjValidateFlags	meValidateFlag = PrivilegeObjValidateFlags.vfNotSet;
		                                   
		private int							mlOID = 0;			
		private int							mlPrivilegeGroupID = 0;        
		private int							mlSecureEntityID	 = 0;		
		private DateTime					mtCreatedDate = DateTime.FromOADate(0);
		private DateTime					mtModifiedDate	 = DateTime.FromOADate(0);
		/// <summary>
		/// True after a replica load; it makes Insert reuse mlOID and mtCreatedDate, and both
		/// Insert and Delete clear it.
		/// </summary>
		private bool						mbIsReplica	   = false;

		private string						msObjectSpaceID   = string.Empty;

		public CEntityPrivilegeLink()
		{
			mlOID				=	0;      
			mlPrivilegeGroupID	=	0;
			mlSecureEntityID	=	0;    
			meObjectStatus		=	0;			
		}

		public int OID
		{
			get {return mlOID;}
		}

		public int PrivilegeGroupID
		{
			get { return mlPrivilegeGroupID; }
			// Ignored once the link is loaded; otherwise stores the value and sets the dirty bit.
			set 
			{ 
				if(meObjectStatus == ObjectStatus.osUninitialized)
				{
					mlPrivilegeGroupID = value; 
					meEditFlag |= PrivilegeObjEditFlags.efIsDirty; 
				}
			} 
		}
		
		public int SecureEntityID
		{
			get { return mlSecureEntityID; }
			set 
			{ 
				if(meObjectStatus == ObjectStatus.osUninitialized)
				{
					mlSecureEntityID = value; 
					meEditFlag |= PrivilegeObjEditFlags.efIsDirty; 
				}
			} 
		}

		#region IPersistData interface members
        string dmsHelper.IPersistData.ID
		{
			get{return mlOID.ToString();}
		}
		
        /// <summary>
        /// Returns -1 when the dirty bit is set and 0 otherwise.
        /// </summary>
        int dmsHelper.IPersistData.IsDirty
		{	
			get
			{
				if((meEditFlag & PrivilegeObjEditFlags.efIsDirty) == PrivilegeObjEditFlags.efIsDirty)
					return -1;
				else
					return 0;
			}
		}

        IPersistContext IPersistData.PersistContext
		{
			get{return moPersistCtx;}
			set{moPersistCtx = value;}
		}   

        ObjectStatus IPersistData.Status
		{
			get {return meObjectStatus;}
		}

        void IPersistData.ResetDirty()
		{
			meEditFlag = PrivilegeObjEditFlags.efNoChange;
		}
		
        /// <summary>
        /// Both paths read the same five columns, and Convert throws if an ID column holds DBNull.
        /// The dataset path also takes the cache flag and object space ID. The replica path instead
        /// takes the edit mask and marks the link as a replica. Any other argument type leaves the
        /// object unchanged.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset oLoadArgument = (CLoadFromDataset)poArgument;
                System.Data.DataRow rsPrivilege = oLoadArgument.Fields;

                mlOID = Convert.ToInt32(rsPrivilege["PrivilegeID"]);
                mlPrivilegeGroupID = Convert.ToInt32(rsPrivilege["PrivilegeGroupID"]);
                mlSecureEntityID = Convert.ToInt32(rsPrivilege["SecureEntityID"]);
                mtCreatedDate = Convert.ToDateTime(rsPrivilege["CreatedDate"]);
                mtModifiedDate = Convert.ToDateTime(rsPrivilege["ModifiedDate"]);
                mbCacheInfo = oLoadArgument.Cache;
                msObjectSpaceID = oLoadArgument.ObjectSpaceID;
                meObjectStatus = ObjectStatus.osLoaded;
                mbIsReplica = false;
            }
            else if (poArgument is CLoadFromReplica)
            {
                CLoadFromReplica oLoadArgument = (CLoadFromReplica)poArgument;
                System.Data.DataRow rsPrivilege = oLoadArgument.Fields;

                mlOID = Convert.ToInt32(rsPrivilege["PrivilegeID"]);
                mlPrivilegeGroupID = Convert.ToInt32(rsPrivilege["PrivilegeGroupID"]);
                mlSecureEntityID = Convert.ToInt32(rsPrivilege["SecureEntityID"]);
                mtCreatedDate = Convert.ToDateTime(rsPrivilege["CreatedDate"]);
                mtModifiedDate = Convert.ToDateTime(rsPrivilege["ModifiedDate"]);
                meEditFlag = (PrivilegeObjEditFlags)oLoadArgument.EditMask;
                meObjectStatus = ObjectStatus.osLoaded;
                mbIsReplica = true;
            }

        }

        /// <summary>
        /// Runs the DELETE inside a transaction and marks the link deleted only after EndTrans.
        /// </summary>
        void IPersistData.Delete()
		{

			moPersistCtx.BeginTrans();
			
			//initialize query
			CPassThroughQuery oPTQuery = new CPassThroughQuery();
			oPTQuery.SQL   = "DELETE FROM tblPrivileges WHERE PrivilegeID = " + mlOID.ToString();

			//Update the repository
			moPersistCtx.ExecuteNonQuery(oPTQuery);

			if (mbIsReplica) mbIsReplica = false;

			moPersistCtx.EndTrans();
			meObjectStatus = ObjectStatus.osDeleted;		
		}

        /// <summary>
        /// The transaction opens before validation so that a failed validation can roll it back;
        /// Validate here always returns true.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
		{
			CPassThroughQuery oPTQuery=null;
			moPersistCtx.BeginTrans();

			if (pbValidate)					
				if (((IPersistData)this).Validate()==false)
				{
					moPersistCtx.EndTrans(TransactionEnum.peRollback);
					return;
				}

			try
			{
			DateTime vDate = modDateTime.UTCNow();
 

            string privilegeID = String.Empty;
            DateTime tdNow      = DateTime.FromOADate(0);

			// A new link draws its ID from CAutoValueGenerator, while a replica reuses its loaded
			// ID and creation date.
			if (!mbIsReplica)
			{                
				CAutoValueGenerator oAutoID = new CAutoValueGenerator();
				privilegeID = oAutoID.GetNextID(moPersistCtx, 39);
				tdNow             = vDate;
			}
			else
			{
				privilegeID = mlOID.ToString();
				tdNow             = mtCreatedDate;                
			}

			//initialize query
			oPTQuery = new CPassThroughQuery();
           
			// IDs are written as numeric literals, and both date columns get the same value
			// formatted by the adaptor's DBDateTime for the database in use.
			oPTQuery.SQL   =	"INSERT INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) ";
			oPTQuery.SQL	+=	"VALUES (";
			oPTQuery.SQL	+=	privilegeID;
			oPTQuery.SQL	+=	"," + this.mlPrivilegeGroupID.ToString();
			oPTQuery.SQL	+=  "," + this.mlSecureEntityID.ToString();
			oPTQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(tdNow);
			oPTQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(tdNow);
			oPTQuery.SQL +=  ")";
            

			//Insert the repository
			moPersistCtx.ExecuteNonQuery(oPTQuery);
			// Only a non-replica adopts the generated ID and dates; clearing the replica flag
			// means a second Insert would draw a fresh ID.
			if (mbIsReplica==false)
			{
                mlOID = Convert.ToInt32(privilegeID);
				mtCreatedDate = tdNow;
				mtModifiedDate	  = tdNow;
			}
			else
				mbIsReplica = false;
			}
			catch
			{
				moPersistCtx.EndTrans(TransactionEnum.peRollback);
				throw;
			}

			// After commit, the link is clean and loaded, so the ID setters no longer take effect.
			moPersistCtx.EndTrans();
			((IPersistData)this).ResetDirty() ;
			meObjectStatus = ObjectStatus.osLoaded;
		}

        void IPersistData.Update(bool pbValidate)
		{
		}

        bool IPersistData.Validate()
		{
			return true;
		}
		#endregion IPersistData interface members				
    }
}
