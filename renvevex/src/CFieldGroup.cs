/*
 * Holds one field group row from tblFieldGroup in memory and writes it back through the
 * persistence interface. Load fills the fields from a data row and marks the object loaded. Name
 * and BindToEntity set edit flags that Validate and Update read, and Insert, Update and Delete
 * send SQL through the shared persistence context. Each successful write calls ResetDirty, which
 * also drops the lazily built Fields list. LinkField adds a row to tblFieldGroupLink only after
 * the group itself is saved, because the row needs the group's OID. Status moves from new to
 * loaded on Load or Insert, and to not-exist on Delete.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
	public class CFieldGroup : IPersistData, IEntity
	{

		#region Flags Enumerations

		/// <summary>
		/// Bit flags combined with |=. efIsDirty is what IsDirty reports, efNameChanged triggers
		/// the uniqueness check in Validate, and efEntityChanged makes Entity return the bound
		/// entity instead of the loaded proxy.
		/// </summary>
		enum FGObjEditFlags : int
		{
			efNoChange = 0,
			efIsDirty = 0x1,
			efNameChanged = 0x2,
			efEntityChanged = 0x4
		}
		/// <summary>
		/// vcEntity is set when the bound entity is a proxy and cleared when it is a persisted
		/// CEntity; ResetDirty puts it back to vcNotSet.
		/// </summary>
		enum FGObjValidateFlags : int
		{
			vcNotSet = 0x0,
			vcEntity = 0x2
		}
		#endregion
		

		#region Property Variables
		
		string msObjectSpaceID = string.Empty;
		IPersistContext moPersistCtx = null;
		bool mbCacheInfo = false;
		/// <summary>
		/// Stays 0 until Load or Insert assigns the database ID, so a group that was never saved
		/// has OID 0.
		/// </summary>
		int miOID = 0;
		string msFieldGroupName = string.Empty;
		int miPosition = 0;
		ObjectStatus meObjectStatus = 0;
		FGObjEditFlags meEditFlag = 0;
		FGObjValidateFlags meValidateFlag = 0;
		/// <summary>
		/// Proxy built by Load from the EntityID columns, or set through the Entity setter; null
		/// when the loaded row has no EntityID.
		/// </summary>
		CEntityProxy moEntity = null;
		/// <summary>
		/// Entity passed to BindToEntity; Entity returns it only while efEntityChanged is set.
		/// </summary>
		IEntity moBindEntity = null;
		

		#endregion

//'Class constructor

		public CFieldGroup()
		{
			// A new instance starts new and clean; only Insert or Load turns it into a loaded
			// object, and BindToEntity acts only in the new state.
			miOID = 0;
			meEditFlag = FGObjEditFlags.efNoChange;
			meValidateFlag = FGObjValidateFlags.vcNotSet;
			meObjectStatus = ObjectStatus.OSTAT_NEW;
			
		}


		#region Public Properties

//'Property to retrieve the OID of the Field Group to which this Field instance belongs

		public int OID
		{
			get
			{
				return miOID;
			}
		}
		
//'Property to set or retrieve the Name of the Field Group to which this Field instance belongs

		public string Name
		{
			get
			{
				return msFieldGroupName;
			}
			set
			{
				msFieldGroupName = value;
				// Marking the name as changed makes the next Validate check that no other group of
				// the same entity already uses this name.
				meEditFlag |= FGObjEditFlags.efIsDirty | FGObjEditFlags.efNameChanged;
			}
		}

		public int Position
		{
			get
			{
				return miPosition;
			}
			set
			{
				// Setting Position marks the group dirty so that Update saves the new order.
				miPosition = value;
				meEditFlag |= FGObjEditFlags.efIsDirty;
			}
		}

		public CEntityProxy Entity
		{
			get
			{
				CEntityProxy retEntityProxy = null;
				
				// After BindToEntity the bound entity wins over moEntity until ResetDirty clears
				// the flag, so using the setter below in that time doesn't change what is
				// returned.
				if ((meEditFlag & FGObjEditFlags.efEntityChanged) == FGObjEditFlags.efEntityChanged)
				{
					//Entity has been re-bound since last load. Return the bound proxy
					if (moBindEntity is CEntityProxy)
					{
						retEntityProxy = (CEntityProxy) moBindEntity;
					}
					else
					{
						//- convert IEntity to Proxy
						CEntityProxy oProxy = new CEntityProxy();
						// A non-proxy entity is copied into a fresh proxy on every read, so
						// repeated reads return different proxy instances.
						CLoadFromIEntity oLoadArg = new CLoadFromIEntity();
						oLoadArg.Entity = moBindEntity;
						((ISerializable) oProxy).Deserialize((IArguments) oLoadArg);
						retEntityProxy = oProxy;
					}
				}
				else
				{
					retEntityProxy = moEntity;
				}
				return retEntityProxy;
			}
			set
			{
				moEntity = value;
			}
		}		

		private CFieldList mcolLinkedFields = null;

		public CFieldList Fields
		{
			get
			{
				int lLinkRelationshipID = 0;
				// The list is queried once per loaded instance and then cached; a new group
				// returns null, and LinkField, Load and ResetDirty clear the cache so the next
				// read queries again.
				if (mcolLinkedFields == null && meObjectStatus == ObjectStatus.OSTAT_LOADED)
				{
					CDB oDB = (CDB) moPersistCtx;
					CQuery oQuery = new CQuery();
					
					CEntity oLinkEntity = oDB.Schema.Entities.GetEntityByTypeCode((int) DMSEntityTypeCodes.ENTITYTYPE_FIELDLIST);
					CEntity oFieldGroupEntity = oDB.Schema.Entities.GetEntityByTypeCode((int) DMSEntityTypeCodes.ENTITYTYPE_FIELDGROUP);
					
					oQuery.EntityName = oLinkEntity.SchemaName;
					oQuery.MaxRows = -1;
					
					foreach (CRelationship oRel in oLinkEntity.Relationship)
					{
						if (oRel.RelatedEntityName == oFieldGroupEntity.Name || oRel.PrimaryEntityName == oFieldGroupEntity.Name)
						{
							lLinkRelationshipID = oRel.OID;
							break;
						}
					}
					// The relationship ID found on the field-list entity is looked up among the
					// field-group entity's relationships; when it isn't there, the query runs
					// without a join.
					CRelationship oRelation = oFieldGroupEntity.Relationship.Item(lLinkRelationshipID.ToString());
					if (oRelation != null)
					{
						CJoinExpression oJoin = moddmsHelper.CreateJoin(oRelation.PrimaryEntityName, oRelation.PrimaryEntityAttributeName, oRelation.RelatedEntityName, oRelation.RelatedEntityAttributeName);
						oJoin.Criteria = new ConditionExpression();
						oJoin.Criteria.Conditions.Add(moddmsHelper.AddCondition(oLinkEntity.Attributes.PrimaryKey.SchemaName, ConditionOperatorEnum.dcoEqualto, miOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));
						oQuery.Joins.Add(oJoin);
					}
					
					mcolLinkedFields = oDB.Schema.BulkRetriveAttribute(oQuery);
				}
				return mcolLinkedFields;
			}
		}
		#endregion

		#region Public Methods

//'Method to bind a non-persisted, instantiated object of type IEntity to the FieldGroup.
//'poEntity can be either a CEntityProxy instance or a CEntity or CApplication instance
//'If poEntity is a CEntity or CApplication instance, it should be in a persisted state (not in an unsaved state)

		public void BindToEntity(IEntity poEntity)
		{
			// Only a new group can be bound; for a loaded group the call does nothing. A CEntity
			// must already be saved, a proxy must carry the entity type code, and any other type
			// throws.
			if (meObjectStatus == ObjectStatus.OSTAT_NEW)
			{
				if (poEntity is CEntity)
				{
					IPersistData oEnt = (IPersistData) poEntity;
					if (oEnt.Status == ObjectStatus.OSTAT_NOT_EXIST || oEnt.Status == ObjectStatus.OSTAT_NEW)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED, "CFieldGroup:BindToEntity");
						return ;
					}
					moBindEntity = poEntity;

					//- clear the FG-Entity proxy flag
					if ((meValidateFlag & FGObjValidateFlags.vcEntity) == FGObjValidateFlags.vcEntity)
					{
						// XOR clears the bit here because the test above shows it is set.
						meValidateFlag ^= FGObjValidateFlags.vcEntity;
					}
					
				}
				else if (poEntity is CEntityProxy)
				{
					if (poEntity.EntityTypeCode == (int) DMSEntityTypeCodes.ENTITYTYPE_ENTITY)
					{
						moBindEntity = poEntity;

						//- set the FG-Entity proxy flag
						meValidateFlag |= FGObjValidateFlags.vcEntity;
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
				
				// efEntityChanged switches Entity over to the bound object, and efIsDirty lets a
				// later Update go ahead.
				meEditFlag |= FGObjEditFlags.efIsDirty | FGObjEditFlags.efEntityChanged;
				
			}
		}

//'Method to link an instace of Field with the Group
//'Inside this method, we will attempt at getting the persisted state of the link from the database
//'If no such link exists, then we need to persit the link information ourselves into the database
		public int LinkField(IEntity poEntity)
		{
			// Returns the link ID: the existing one when the field and group are already linked,
			// otherwise the newly generated one. The group must be saved first because the link
			// row needs its OID.
			int retVal = 0;
			if (meObjectStatus == ObjectStatus.OSTAT_NEW)
			{
				modErrorHandling.RaiseError(modErrorNumbers.PARENT_OBJECT_NOT_REGISTERED, "CFieldGroup:LinkField");
				return 0;	
			}
			if (poEntity.EntityTypeCode != (int) DMSEntityTypeCodes.ENTITYTYPE_FIELDLIST)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CPassThroughQuery oPTQ = new CPassThroughQuery();
			oPTQ.SQL = "SELECT FieldGroupLinkID FROM tblFieldGroupLink WHERE FieldListID = " + poEntity.EntityID.ToString() + " AND FieldGroupID = " + miOID.ToString();
			string sResult = moPersistCtx.ExecuteScalar(oPTQ, "");
			if (string.IsNullOrEmpty(sResult))
			{	
				// Field is not linked to FieldGroup, but we need to check if this FG instance 
				// is bound to an Entity
				if (poEntity is CEntityProxy)
				{
					// For a proxy field, its owning entity is read from tblFieldList. A result of
					// 0 means there is no such field, and a different entity means the field
					// belongs elsewhere; both stop before anything is inserted.
					oPTQ.SQL = "SELECT tblFieldList.EntityID FROM tblFieldList WHERE FieldListID = " + poEntity.EntityID.ToString();
					retVal = Convert.ToInt32(moPersistCtx.ExecuteScalar(oPTQ, 0.ToString()));
					if (retVal == 0)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST, "CFieldGroup:LinkField");
						return 0;
					}
					if (retVal != this.Entity.EntityID)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_GROUP_FIELD_FROM_ANOTHER_ENTITY, "CFieldGroup:LinkField", this.Entity.EntityIDName);
						return 0;
					}
				}
				else if (((IPersistData) poEntity).Status == ObjectStatus.OSTAT_NEW)
				{
					modErrorHandling.RaiseError(modErrorNumbers.CHILD_OBJECT_NOT_REGISTERED, "CFieldGroup:LinkField");
					return 0;
				}

				CAutoValueGenerator oGen = new CAutoValueGenerator();
				sResult = oGen.GetNextID(moPersistCtx, (int) DMSEntityTypeCodes.ENTITYTYPE_FIELDGROUPLINK);
				
				oPTQ.SQL = "INSERT INTO tblFieldGroupLink (FieldGroupLinkID,FieldListID,FieldGroupID,CreatedDate,Modifieddate) VALUES (";
				oPTQ.SQL = oPTQ.SQL + sResult + "," + poEntity.EntityID.ToString() + "," + miOID.ToString() + "," +  moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + "," + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ")";
				moPersistCtx.ExecuteNonQuery(oPTQ);
				// Drops the cached Fields list so the next read includes the new link.
				mcolLinkedFields = null;
			}
			// At this point sResult holds either the link ID that was found or the one just
			// generated.
			return Convert.ToInt32(sResult);
		}
		#endregion

		#region Entity Interface Implementation

		int IEntity.EntityID
		{
			get
			{
				return this.miOID;
			}
		}

		string IEntity.EntityIDName
		{
			get
			{
				return this.msFieldGroupName;
			}
		}
		
		int IEntity.EntityTypeCode
		{
			get
			{
				return 9;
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


		#region IPersistData interface implemenation

		string dmsHelper.IPersistData.ID
		{
			get
			{
				return this.miOID.ToString();
			}
		}

		int dmsHelper.IPersistData.IsDirty
		{
			get
			{
				// Reports -1 when dirty and 0 when clean; Update only tests for 0.
				if ((this.meEditFlag & FGObjEditFlags.efIsDirty) != FGObjEditFlags.efIsDirty)
				{
					return 0;
				}
				else
				{
					return -1;
				}
			}
		}

//' IPC interface implementation


		IPersistContext dmsHelper.IPersistData.PersistContext
		{
			get
			{
				return this.moPersistCtx;
			}
			set
			{
				this.moPersistCtx = value;
			}
		}

		ObjectStatus dmsHelper.IPersistData.Status
		{
			get
			{
				return this.meObjectStatus;
			}
		}



		/// <summary>
		/// Expects a CLoadFromDataset whose row has FieldGroupID, GroupName, ListOrder and
		/// EntityID, plus EntityIDName and EntityTypeCodeName when EntityID is set; any other
		/// argument type fails the cast.
		/// </summary>
		void dmsHelper.IPersistData.Load(IArguments poArgument)
		{
			System.Data.DataRow oRow = null;
			CLoadFromDataset oArguments = (CLoadFromDataset) poArgument;
			oRow = oArguments.Fields;
			this.miOID = Convert.ToInt32(oRow["FieldGroupID"]);
			this.msFieldGroupName = (oRow["GroupName"]).ToString();
			this.miPosition = Convert.ToInt32(oRow["ListOrder"]);
			if (oRow["EntityID"] != DBNull.Value)
			{
				// An existing proxy is reused and overwritten, which matters because CFieldGroups
				// enumeration reloads one instance row after row.
				if (this.moEntity == null)
				{
					this.moEntity = new CEntityProxy();
				}
				this.moEntity.EntityID = Convert.ToInt32(oRow["EntityID"]);
				this.moEntity.EntityIDName = (oRow["EntityIDName"]).ToString();
				this.moEntity.EntityTypeCode = (int) DMSEntityTypeCodes.ENTITYTYPE_ENTITY;
				this.moEntity.EntityTypeCodeName = (oRow["EntityTypeCodeName"]).ToString();
			}
			else
			{
				this.moEntity = null;
			}
			this.mcolLinkedFields = null;
			this.mbCacheInfo = oArguments.Cache;
			this.msObjectSpaceID = oArguments.ObjectSpaceID;
			// A load always ends clean: ResetDirty clears the edit and validate flags, so a
			// freshly loaded group never looks modified.
			this.meObjectStatus = ObjectStatus.OSTAT_LOADED;
			((IPersistData) this).ResetDirty();
		}

		void dmsHelper.IPersistData.ResetDirty()
		{
			this.mcolLinkedFields = null;
			this.meValidateFlag = FGObjValidateFlags.vcNotSet;
			this.meEditFlag = FGObjEditFlags.efNoChange;
		}

		void dmsHelper.IPersistData.Delete()
		{
			CPassThroughQuery oPTQ = new CPassThroughQuery();
			// Link rows are deleted first so none is left pointing at a removed group; the
			// not-exist status set below is what CFieldGroupManager.Delete checks before auditing.
			oPTQ.SQL = " DELETE FROM tblFieldGroupLink WHERE FieldGroupID = "  + miOID.ToString();
			this.moPersistCtx.ExecuteNonQuery(oPTQ);

			oPTQ.SQL = " DELETE FROM tblFieldGroup WHERE FieldGroupID = " + this.miOID.ToString();
			this.moPersistCtx.ExecuteNonQuery(oPTQ);
			this.meObjectStatus = ObjectStatus.OSTAT_NOT_EXIST;
		}

		void dmsHelper.IPersistData.Insert(bool pbValidate)
		{
			// With pbValidate set, a failed check returns without writing, leaving the group new
			// with OID 0.
			if (pbValidate && (!((IPersistData) this).Validate()))
			{
				return ;
			}
			string sResult = string.Empty;
			// Entity is read before writing, and its EntityID goes into the group's EntityID
			// column.
			CEntityProxy oProxy = this.Entity;
			CPassThroughQuery oPTQ = new CPassThroughQuery();
			
			CAutoValueGenerator oGen = new CAutoValueGenerator();
			// The ID comes from the value generator rather than the database, and it is copied to
			// miOID only after the insert has run.
			sResult = oGen.GetNextID(this.moPersistCtx, (int) DMSEntityTypeCodes.ENTITYTYPE_FIELDGROUP);

			oPTQ.SQL = " INSERT INTO tblFieldGroup (FieldGroupID,GroupName,ListOrder,EntityID,Createddate,ModifiedDate) VALUES (" + sResult + "," + this.moPersistCtx.Adaptor().DBStringW(this.msFieldGroupName, false, 0xff) +
				"," + this.moPersistCtx.Adaptor().DBStringW(this.miPosition.ToString(), false, 0xff);
			oPTQ.SQL = oPTQ.SQL + "," + oProxy.EntityID.ToString() + "," + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + "," + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ")";
			this.moPersistCtx.ExecuteNonQuery(oPTQ);
			this.miOID = Convert.ToInt32(sResult);
			this.meObjectStatus = ObjectStatus.OSTAT_LOADED;
			((IPersistData)this).ResetDirty();
		}

		void dmsHelper.IPersistData.Update(bool pbValidate)
		{
			// A clean group writes nothing. A Position change marks the group dirty, so it is
			// saved on its own as well.
			if ((((IPersistData) this).IsDirty) == 0)
			{
				return ;
			}
			if (pbValidate && (!((IPersistData) this).Validate()))
			{
				return ;
			}
			
			// Only the name, list order and modified date are written; Update never changes the
			// owning entity of a loaded group.
			string sSQL = " UPDATE tblFieldGroup SET ModifiedDate = " + this.moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",GroupName = " + this.moPersistCtx.Adaptor().DBStringW(this.msFieldGroupName, false, 0xff);
			sSQL = sSQL + ", ListOrder = " + this.miPosition.ToString();
			sSQL = sSQL + " WHERE FieldGroupID = " + this.miOID.ToString();
			
			CPassThroughQuery oPTQ = new CPassThroughQuery();
			oPTQ.SQL = sSQL;
			this.moPersistCtx.ExecuteNonQuery(oPTQ);
			((IPersistData) this).ResetDirty();
		}

		bool dmsHelper.IPersistData.Validate()
		{
			if (string.IsNullOrEmpty(msFieldGroupName))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_GROUPNAME_NOT_SET, "CFieldGroup:IPersistData_Validate");
				return false;
			}
			// Entity is the bound entity after BindToEntity, otherwise the loaded or set proxy.
			if (this.Entity == null)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_FIELDGROUP_NOT_BOUND_TO_ENTITY, "CFieldGroup:IPersistData_Validate");
				return false;
			}
			// The name check runs only after a name change. For a new group miOID is 0, so
			// FieldGroupID <> 0 covers every row: saving "Main" for entity 12 fails if any group
			// of entity 12 is already called "Main".
			if ((meEditFlag & FGObjEditFlags.efNameChanged) == FGObjEditFlags.efNameChanged)
			{
				CPassThroughQuery oPTQ = new CPassThroughQuery();

				oPTQ.SQL = " SELECT 1 FROM tblFieldGroup WHERE FieldGroupID <> " + miOID.ToString() + " AND GroupName = " + moPersistCtx.Adaptor().DBStringW(msFieldGroupName,false,255) + " AND EntityID = " + Entity.EntityID.ToString();
				if (Convert.ToInt32(moPersistCtx.ExecuteScalar(oPTQ, "0")) > 0)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_GROUPNAME, "CFieldGroup:IPersistData_Validate", msFieldGroupName);
					return false;
				}
			}
			return true;
		}
		#endregion
	}
}
