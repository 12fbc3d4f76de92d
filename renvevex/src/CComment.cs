/*
 * Represents a comment attached to another stored entity and saves it as a row of tblComment
 * through a persistence context. A new comment starts NotCreated: the caller sets Comment, binds
 * it with BindToEntity, assigns PersistContext and calls Insert, after which the status is Loaded
 * and only the author may change the text. Edit flags record what changed so Update writes only
 * those columns, and the validate flag decides whether Validate must look the bound entity up in
 * the database.
 */
using dmsHelper;
using System;

namespace renvevex
{
	public class CComment : dmsHelper.IPersistData, IEntity
	{
		#region Constructor
		public CComment()
		{
			mlCommentID			= 0;
			mdtCreatedDate		= modDateTime.UTCNow();
			mdtModifiedDate		= modDateTime.UTCNow();
			// This default author is replaced by the context's audit user on Insert and by the
			// stored author on Load.
			moCommentBy			= new CSecurityObjectProxy();
			moCommentBy.ID		= 1;// admin 
			moCommentBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
			moCommentBy.Name	= null;
		
			meEditFlag			= CommentObjEditFlags.efNoChange;
			meObjectStatus		= ObjectStatus.NotCreated;
		}

		#endregion

		#region Properties
		public CEntityProxy Entity
		{
			get{return moEntity;}
		}

		public int OID
		{
			get {return mlCommentID;}
		}
		public DateTime CreatedDate
		{
			get {return mdtCreatedDate;}
		}
		public DateTime ModifiedDate
		{
			get {return mdtModifiedDate;}
		}
		public CSecurityObjectProxy CommentBy
		{
			get {return moCommentBy;}
		}
		public string Comment
		{
			set	
			{
				//Allow to update a comment if it has never been created or the current user is the comment owner.
				// Check if the current user is the owner
				if (meObjectStatus == ObjectStatus.NotCreated)
				{
					msComment	=  value;
					// Setting both flags makes IsDirty report a change and makes Update include
					// the Comment column.
					meEditFlag	|= CommentObjEditFlags.efIsDirty | CommentObjEditFlags.efCommentChanged;
				}
				else
				{
					// After creation the text changes only when the context's UserAuditID equals the
					// author's ID; otherwise the assignment is dropped without an error.
					// PersistContext must already be set for this test.
					if (moPersistCtx.UserAuditID == moCommentBy.ID)
					{
						msComment	= value;
						meEditFlag	|= CommentObjEditFlags.efIsDirty | CommentObjEditFlags.efCommentChanged;
					}
				}
			}
			get {return msComment;}
		}
		#endregion

		#region Methods

		public void BindToEntity(IEntity poEntity)
		{
			CLoadFromIEntity oLoadFromArgument= null;
			IPersistData oEntity = null;

			// Entity cannot be changed once the comment has been created
			if (meObjectStatus == ObjectStatus.NotCreated)
			{
				// A proxy gives no proof that its entity exists, so the validate flag asks
				// Validate to look it up.
				if (poEntity is CEntityProxy)
				{
					moEntity = (CEntityProxy)poEntity;
					meValidateFlag |= CommentObjValidateFlags.vfValidateEntity;
				}
				else
				{
					// Any other entity must also implement IPersistData or the cast throws. It
					// must already be stored: a NotCreated or Deleted entity raises 12297 and
					// leaves the comment unchanged.
					oEntity = (IPersistData)poEntity;
					if (oEntity.Status == ObjectStatus.NotCreated || oEntity.Status == ObjectStatus.Deleted)
					{
						// object is not in persistability state
						modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED,"CComment:BindToEntity");
						return;
					}
					if (moEntity == null)
						moEntity = new CEntityProxy();

					//Load using the function
					oLoadFromArgument = new CLoadFromIEntity();
					oLoadFromArgument.Entity = poEntity;

					((ISerializable)moEntity).Deserialize(oLoadFromArgument);

					// XOR alone would turn the flag on when it was clear, so it is applied only
					// when the flag is set, which clears it; an entity that is already persisted
					// needs no existence check.
					if ((meValidateFlag & CommentObjValidateFlags.vfValidateEntity) == CommentObjValidateFlags.vfValidateEntity)
						meValidateFlag ^= CommentObjValidateFlags.vfValidateEntity;
				}

				meEditFlag = meEditFlag | CommentObjEditFlags.efIsDirty | CommentObjEditFlags.efBoundObjChanged;
			}

			return;
		}
		#endregion
		#region Variubles
		private IPersistContext moPersistCtx;
		private bool mbCacheInfo	= false;
		private string msObjectSpaceID = string.Empty;
		private ObjectStatus meObjectStatus;
		/// <summary>
		/// Bit flags combined with | and tested with &amp;, so several changes can be pending at
		/// once; efNoChange clears them all.
		/// </summary>
		private enum CommentObjEditFlags 
		{
			efNoChange			= 0,
			efIsDirty			= 1,
			efBoundObjChanged	= 2,
			efCommentChanged	= 4,
			efVersionChanged	= 8
		
		
		}
		private enum CommentObjValidateFlags 
		{
			vfNotSet		= 0,
			vfValidateEntity= 1
		}

		CommentObjEditFlags		 meEditFlag;
		CommentObjValidateFlags  meValidateFlag; 

		private int			mlCommentID;
		private DateTime	mdtCreatedDate		=System.DateTime.FromOADate(0);
		private DateTime	mdtModifiedDate		=System.DateTime.FromOADate(0);
		private string		msComment			=string.Empty;

		private CSecurityObjectProxy	moCommentBy;
		
		int miMajorVersion;
		int miMinorVersion;
		private CEntityProxy moEntity = null;
		#endregion

		#region IEntity implementation
		int IEntity.EntityID
		{
			get {return mlCommentID;}
		}
		string IEntity.EntityIDName
		{
			get {return msComment;}
		}
		int IEntity.EntityTypeCode
		{
			// 17 is also the type code passed to GetNextID in Insert.
			get{return 17;}
		}
		string IEntity.EntityTypeName
		{
			get {return string.Empty;}
		}
		int IEntity.MajorVersion
		{
			get {return 0;}
		}
		int IEntity.MinorVersion
		{
			get {return 0;}
		}
		#endregion

		#region IPersistData implementation

		string IPersistData.ID
		{
			get {return mlCommentID.ToString();}
		}

		int IPersistData.IsDirty
		{
			// Returns -1 when efIsDirty is set and 0 otherwise, never 1.
			get{
				int liRetVal=0;
				if ((meEditFlag & CommentObjEditFlags.efIsDirty) == CommentObjEditFlags.efIsDirty)
					liRetVal = -1;
				else
					liRetVal =0;
			
				return liRetVal;
			}
		}

		IPersistContext IPersistData.PersistContext
		{
			get {return moPersistCtx;}
			set {moPersistCtx = value;}
		}
		ObjectStatus IPersistData.Status
		{
			get {return meObjectStatus;}
		}
		void IPersistData.Load(dmsHelper.IArguments poArgument)
		{
			// The argument must be a CLoadFromDataset whose Fields row holds the columns read
			// below; any other argument type throws InvalidCastException.
			CLoadFromDataset oLoadFromArgument = (CLoadFromDataset)poArgument; 

			System.Data.DataRow oRow = oLoadFromArgument.Fields;

			moEntity = new CEntityProxy();
			moEntity.EntityTypeCode = Convert.ToInt32(oRow["EntityTypeCode"]);
			moEntity.EntityTypeCodeName = Convert.ToString(oRow["EntityTypeCodeName"]);
			moEntity.EntityID = Convert.ToInt32(oRow["EntityObjectID"]);
			moEntity.EntityIDName = Convert.ToString(oRow["EntityObjectIDName"]);
			moEntity.MajorVersion = Convert.ToInt32(oRow["MajorVersion"]);
			moEntity.MinorVersion = Convert.ToInt32(oRow["MinorVersion"]);

			mlCommentID				= Convert.ToInt32(oRow["CommentID"]);
			mdtCreatedDate			= Convert.ToDateTime(oRow["CreatedDate"]);
			mdtModifiedDate			= Convert.ToDateTime(oRow["ModifiedDate"]);
			moCommentBy.ID			= Convert.ToInt32(oRow["CommentBy"]);
			moCommentBy.Name		= Convert.ToString(oRow["CommentByName"]);
			msComment				= Convert.ToString(oRow["Comment"]);
			miMajorVersion	= Convert.ToInt32(oRow["MajorVersion"]);
			miMinorVersion	= Convert.ToInt32(oRow["MinorVersion"]);

            ((IPersistData)this).ResetDirty();

			mbCacheInfo = oLoadFromArgument.Cache;
			msObjectSpaceID = oLoadFromArgument.ObjectSpaceID;

			// The edit flags were cleared just before this, so freshly read values are not
			// reported as changes; the validate flag is left as it was.
			meObjectStatus = ObjectStatus.Loaded;
		}
		void IPersistData.ResetDirty()
		{
			meEditFlag = CommentObjEditFlags.efNoChange;
		}

		void IPersistData.Update(bool pbValidate)
		{
            // check if valid
            if (pbValidate)
                if (!((IPersistData)this).Validate())
                    return;

            // ModifiedDate is always rewritten, so an Update with no other change still issues a
            // statement that sets this column.
            mdtModifiedDate = modDateTime.UTCNow();
			string lsSQL = " UPDATE tblComment SET ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(mdtModifiedDate);
				
			// Only flagged parts are added. After a text change alone the statement is UPDATE
			// tblComment SET ModifiedDate = <date>,Comment = <text> WHERE CommentID = 42.
			if ((meEditFlag & CommentObjEditFlags.efBoundObjChanged)== CommentObjEditFlags.efBoundObjChanged)
			{
				lsSQL	+= ",EntityTypeCode = " + moEntity.EntityTypeCode.ToString();
				lsSQL	+= ",EntityObjectID = " + moEntity.EntityID.ToString();
					
				// Major & Minor Version Controled.
				lsSQL	+= ",MajorVersion = " + moEntity.MajorVersion.ToString();
				lsSQL	+= ",MinorVersion = " + moEntity.MinorVersion.ToString();

			}
			if ((meEditFlag & CommentObjEditFlags.efCommentChanged) == CommentObjEditFlags.efCommentChanged)
			{
				// DBStringW formats the text for SQL and is called with the same arguments as in
				// Insert.
				lsSQL	+= ",Comment = "	 + moPersistCtx.Adaptor().DBStringW(msComment,true,255);
			}
			lsSQL	+= " WHERE CommentID = " + mlCommentID.ToString();

			CPassThroughQuery oPTQuery = new CPassThroughQuery();
			oPTQuery.SQL = lsSQL;
			
			moPersistCtx.ExecuteNonQuery(oPTQuery);
				
			// Always go back to the state of object's loaded
			meObjectStatus = ObjectStatus.Loaded;

			// Reset Edit flags
			((IPersistData)this).ResetDirty();
		}

		void IPersistData.Delete()
		{
			CPassThroughQuery oQuery = new CPassThroughQuery();
			oQuery.SQL = " DELETE FROM tblComment WHERE CommentID = " + mlCommentID.ToString();
			moPersistCtx.ExecuteNonQuery(oQuery);
				
			oQuery = null;
			// The edit flags are left as they are, but the Deleted status now makes BindToEntity
			// ignore further calls.
			meObjectStatus = ObjectStatus.Deleted;
		}

		void IPersistData.Insert(bool pbValidate)
		{
            // check if valid
            if (pbValidate)
                if (!((IPersistData)this).Validate())
                    return;

            // Set the Values
            moCommentBy.ID = moPersistCtx.UserAuditID;
			// The author comes from the context's audit ID, whatever the constructor or Load had
			// set. The name is kept on the object only, because the row stores just the ID.
			moCommentBy.Name = moPersistCtx.UserName;

			mdtCreatedDate	= modDateTime.UTCNow();
			mdtModifiedDate = modDateTime.UTCNow();

			// Get the next ID
			CAutoValueGenerator oGenerator = new CAutoValueGenerator();
			// The new ID is reserved before the insert. If ExecuteNonQuery throws, OID keeps its
			// old value, since it is assigned only afterwards.
			string lsNextID = oGenerator.GetNextID(moPersistCtx,17); 

			// The bound proxy is resolved to the actual entity, which requires the context to also
			// be an IDB. The row takes its type, ID, name and versions from that entity, not from
			// the proxy.
			IEntity oEntity = moEntity.GetEntity((IDB)moPersistCtx);

			string lsSQL = " INSERT INTO tblComment (CommentID,BaseEntityTypeCode,EntityTypeCode,EntityObjectID,EntityObjectIDName,CreatedDate,ModifiedDate,CommentBy,Comment,MajorVersion,MinorVersion) VALUES (";
			lsSQL += lsNextID + ",";
			lsSQL += moddmsHelper.GetBaseEntityTypeCode(oEntity.EntityTypeCode).ToString() + ",";
			lsSQL += oEntity.EntityTypeCode.ToString() + ",";
			lsSQL += oEntity.EntityID.ToString() + ",";
			lsSQL += moPersistCtx.Adaptor().DBStringW(oEntity.EntityIDName,false,255) + ",";
			lsSQL += moPersistCtx.Adaptor().DBDateTime(mdtCreatedDate) + ",";
			lsSQL += moPersistCtx.Adaptor().DBDateTime(mdtModifiedDate) + ",";
			lsSQL += moCommentBy.ID.ToString() + ",";
			lsSQL += moPersistCtx.Adaptor().DBStringW(msComment,true,255) + ",";
			lsSQL += oEntity.MajorVersion.ToString() + ",";
			lsSQL += oEntity.MinorVersion.ToString();
			lsSQL += ")";

			CPassThroughQuery oQuery = new CPassThroughQuery();
			oQuery.SQL = lsSQL;

			moPersistCtx.ExecuteNonQuery(oQuery);

			mlCommentID	= Convert.ToInt32(lsNextID);

			meObjectStatus = ObjectStatus.Loaded;
			((IPersistData)this).ResetDirty();
		}

		bool IPersistData.Validate()
		{
		if (moEntity == null)
		{
			modErrorHandling.RaiseError(modErrorNumbers.COMMENT_NOT_BOUND_TO_ANY_ENTITY,"CComment:Validate ");
			return false;
		}

			//Is the EntityID valid? if so...
		if ((meValidateFlag & CommentObjValidateFlags.vfValidateEntity) == CommentObjValidateFlags.vfValidateEntity)
		{
			// Only proxy-bound comments are looked up, by entity ID and type code, and a missing
			// entity fails with 8202; the comment text itself is not checked.
			if (! moddmsHelper.CheckIfEntityExists((IDB)moPersistCtx,moEntity.EntityID.ToString(),moEntity.EntityTypeCode))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST,"CComment:Validate ");
				return false;
			}
		}
			
		return true;
		}

	
		#endregion



	}
}
