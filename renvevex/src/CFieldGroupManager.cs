/*
 * Coordinates field group persistence for callers. It holds the database context, loads groups
 * through CFieldGroups queries, saves or deletes them through their IPersistData members, and
 * writes an audit event after each add, modify or delete. The link helpers find a group by name
 * and entity, create and save it when it is missing, then add or remove the link row. DB must be
 * set before any other call, because every query and save uses it.
 */
using System;
using dmsHelper;

namespace renvevex
{
	public class CFieldGroupManager
	{
		
		//'Property to set and retieve the Database context for the Field Group manager class

		private CDB moDB;

		public CDB DB
		{
			get
			{
				return moDB;
			}
			set
			{
				moDB = value;
			}
		}

//'Method to delete a field group instance

		public bool Delete(IEntity poFieldGroup, string psReason)
		{
			// Accepts a CFieldGroup or a field-group proxy, and a proxy is first resolved to the
			// stored object; anything else throws. The ID is read before Delete, and true with an
			// audit event comes back only when the object reports it no longer exists.
			bool bReturn = false;
			dmsHelper.IPersistData oFieldGroup = null;
			
			if (poFieldGroup.EntityTypeCode != (int) DMSEntityTypeCodes.ENTITYTYPE_FIELDGROUP)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			//- if EntityProxy, get the CEntity from the database first
			if (poFieldGroup is CEntityProxy)
			{
				oFieldGroup = (dmsHelper.IPersistData) ((CEntityProxy) poFieldGroup).GetEntity(moDB);
			}
			else if (poFieldGroup is CFieldGroup)
			{
				oFieldGroup = (CFieldGroup) poFieldGroup;
			}
			else
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			
			//- get the ID
			string sID = oFieldGroup.ID;
			
			//- now Delete
			oFieldGroup.Delete();

			//- audit
			if (oFieldGroup.Status == ObjectStatus.OSTAT_NOT_EXIST)
			{
				modAuditTrail.AuditEvent(moDB, ((int) DMSEventCodes.EVENT_CODE_FIELDGROUP_DELETE).ToString(), EventGroupEnum.egDelete, (int) DMSEntityTypeCodes.ENTITYTYPE_FIELDGROUP, Convert.ToInt32(sID), EventResultEnum.erSuccess, psReason);
				bReturn = true;
			}

			return bReturn;
		}

//'Method to  save the Field Group

		public int Save(CFieldGroup poFieldGroup)
		{
			// New groups get the manager's context before Insert, since a new instance has none;
			// loaded groups are updated in place. A group in any other state is left alone. The
			// return value is the group's OID, which stays 0 for a group that was never inserted.
			dmsHelper.IPersistData oFieldGroup = poFieldGroup;
			if (oFieldGroup.Status == ObjectStatus.OSTAT_NEW)
			{
				oFieldGroup.PersistContext = moDB;
				oFieldGroup.Insert(true);
				modAuditTrail.AuditEvent(moDB, ((int) DMSEventCodes.EVENT_CODE_FIELDGROUP_ADD).ToString(), EventGroupEnum.egAdd, (int) DMSEntityTypeCodes.ENTITYTYPE_FIELDGROUP, poFieldGroup.OID, EventResultEnum.erSuccess);
			}
			else if (oFieldGroup.Status == ObjectStatus.OSTAT_LOADED)
			{
				oFieldGroup.Update(true);
				modAuditTrail.AuditEvent(moDB, ((int) DMSEventCodes.EVENT_CODE_FIELDGROUP_MODIFY).ToString(), EventGroupEnum.egModify, (int) DMSEntityTypeCodes.ENTITYTYPE_FIELDGROUP, poFieldGroup.OID, EventResultEnum.erSuccess);
			}
			
			return Convert.ToInt32(oFieldGroup.ID);
		}

		public CFieldGroup AddFieldGroupLink(string psFieldGroup, IField poField)
		{
			// Finds or creates the group, then links the field. The OID test keeps LinkField from
			// running on a group that is still unsaved, since LinkField refuses new groups.
			CFieldGroup oFieldGroup = RetriveByName(psFieldGroup, poField.EntityID);

			//- if not found, create a new one
			if (oFieldGroup == null)
			{
				oFieldGroup = new CFieldGroup();
				oFieldGroup.Name = psFieldGroup;
				oFieldGroup.Entity = (CEntityProxy) moddmsHelper.RetriveEntityProxy(moDB, poField.EntityID.ToString(), (int) DMSEntityTypeCodes.ENTITYTYPE_ENTITY);
				Save(oFieldGroup);
				
			}
 
			if (oFieldGroup.OID > 0)
			{
				oFieldGroup.LinkField((IEntity) poField);
			}

			return oFieldGroup;
		}

		public bool RemoveFieldGroupLink(string psFieldGroup, IField poField)
		{
			// Always returns true; a missing group simply means there is no link to delete.
			CFieldGroup oFieldGroup = RetriveByName(psFieldGroup, poField.EntityID);

			//- if not found, nothing to remove
			if (oFieldGroup == null)
			{
				return true;
			}

			CPassThroughQuery oQuery = new CPassThroughQuery();
			oQuery.SQL = "DELETE FROM tblFieldGroupLink WHERE FieldListID = " + poField.EntityID.ToString() + " AND FieldGroupID = " + oFieldGroup.OID;
			((IPersistContext) moDB).ExecuteNonQuery(oQuery);

			return true;
		}

//'Method to return a collection of field group instances

		public CFieldGroups BulkRetrive(dmsHelper.IQuery poQuery)
		{
			// The query is only stored here; it runs on the first Count, Item, Exist or
			// enumeration of the returned collection.
			CFieldGroups colFieldGroups = new CFieldGroups();
			((IObjectRepository) colFieldGroups).Init(this.moDB, DependencyTypeEnum.dptoNone, 0, true, string.Empty);
			((IObjectRepository) colFieldGroups).Filter = poQuery;
			return colFieldGroups;
		}

		public CFieldGroup Retrive(int plFieldGroupID)
		{
			CFieldGroup oRetVal = null;
			CFieldGroups colFieldGroups = new CFieldGroups();
			((IObjectRepository) colFieldGroups).Init(moDB, DependencyTypeEnum.dptoNone, 0, true, string.Empty);
			CFieldGroups colFieldGroups2 = colFieldGroups;
			CQuery oQuery = moddmsHelper.QueryByIDEx(moDB, plFieldGroupID.ToString(), "tblFieldGroup", "FieldGroupID");
			((IObjectRepository) colFieldGroups2).Filter = oQuery;
			// Count runs the query; the first row, if any, becomes the result, otherwise null.
			if (colFieldGroups.Count > 0)
			{
				oRetVal = colFieldGroups.Item(0);
			}
			return oRetVal;
		}

		public CFieldGroup RetriveByName(string psFieldGroupName, int plEntityID)
		{
			CFieldGroup oRetVal = null;
			IPersistContext oDB = moDB;
			CFieldGroups colFieldGroups = new CFieldGroups();
			((IObjectRepository) colFieldGroups).Init(oDB, DependencyTypeEnum.dptoNone, 0, true, string.Empty);
			CFieldGroups colFieldGroups2 = colFieldGroups;
			CQuery oQuery = new CQuery();
			oQuery.EntityName = "tblFieldGroup";
			oQuery.MaxRows = -1;
			oQuery.Criteria = new ConditionExpression();
			// Name and entity must both match; Validate keeps names unique per entity, and only
			// the first match is returned.
			oQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("GroupName", ConditionOperatorEnum.dcoEqualto, psFieldGroupName, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftSmallText));
			oQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("EntityID", ConditionOperatorEnum.dcoEqualto, plEntityID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
			((IObjectRepository) colFieldGroups2).Filter = oQuery;
			if (colFieldGroups.Count > 0)
			{
				oRetVal = colFieldGroups.Item(0);
			}
			return oRetVal;
		}

	}
}
