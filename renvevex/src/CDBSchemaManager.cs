/*
 * Manages one database's schema: document and stack type entities, their attributes, relationships
 * and enum list elements. Entity saves and deletes check the pManageDBSchema privilege and write
 * audit entries. They also keep the EntityTypeCodeEnum list and the master DB's secure entity
 * records in step, and drop the cached entity list so the next read of Entities reloads it.
 * Lookups build a fresh repository, bind it to the DB, then set a query as its filter.
 * RefreshArchiveEntityList separately maintains a client cache string of entities that carry an
 * Archive Date attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using dmsHelper;

namespace renvevex
{
    public class CDBSchemaManager
    {
        /// <summary>
        /// Cache key for the entity list. SaveEntity and DeleteEntity remove it so a changed schema
        /// is reloaded on the next read.
        /// </summary>
        const string ENTITYLIST_CACHE_KEY = "SMGR_ENTITYLIST";
        IDB moDB;
        CGenericCache moCache;

        public IDB DB
        {
            // Setting DB also fetches that database's cache, which Entities, SaveEntity and
            // DeleteEntity use. DB must therefore be set before any of them runs.
            set { moDB = value;  moCache = moddmsHelper.GetDBCache(moDB);}
            get { return moDB; }
        }

        public CDBEntityList Entities
        {
            // Loads the full entity list on a cache miss: a new list is bound to the DB and stored
            // under the key. The cached item is returned either way.
            get {
                string sKey = ENTITYLIST_CACHE_KEY;
                if (moCache.Exist(sKey) == false) {
                    CDBEntityList oDataObject = new CDBEntityList();
                    ((IObjectRepository)oDataObject).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
                    moCache.Add(oDataObject, sKey);
                    oDataObject = null;
                }
                return (CDBEntityList)moCache.Item(sKey);
            }
            
        }

        /// <summary>
        /// Deletes a document or stack type entity and reports whether its status reached
        /// statusDelete. After a denial, false is returned once RaiseError returns. Error 4132 is
        /// used for document types and 4217 for every other entity type.
        /// </summary>
        public bool DeleteEntity(CEntity poEntity, string psReason)
        {
            bool bReturn=false;
            
            IPersistData oPersitData = (IPersistData)poEntity;

            CAuthorizationManager oSecurityManager = new CAuthorizationManager();
            if (oSecurityManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageDBSchema) == PrivilegeEnum.NoPermission)
            {
                modAuditTrail.AuditEvent(moDB, 5051.ToString(), EventGroupEnum.egDelete, 27, poEntity.OID, EventResultEnum.erPermissionDenied, "");
                if (poEntity.EntityType == EntityTypeEnum.etDocTypeEntity)
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_DOCTYPE_ENTITY, "CDBSchemaManager:DeleteEntity");
                else
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_STACKTYPE_ENTITY, "CDBSchemaManager:DeleteEntity");

                return bReturn;
            }

            // The ID is read before Delete, and this saved value is what the success audit
            // records.
            string sOIDBeforeDeletion = oPersitData.ID;
            oPersitData.PersistContext = (IPersistContext)moDB;
            oPersitData.Delete();

            // For a secured entity, the secure entity record is looked up in the master DB by this
            // DB's GUID and type code. It is then deleted there, and its metadata is dropped from
            // this database. Nothing happens if no record is found.
            if (poEntity.IsSecured == true)
            {
                CSecurityManager oSecMgr = new CSecurityManager();
                oSecMgr.MasterDB = moDB.Session.MasterDB;

                CSecureEntity oSecureEntity = oSecMgr.RetriveSecureEntityByTypecode(moDB.GUID, poEntity.EntityTypeCode);
                if (oSecureEntity != null)
                {
                    oSecMgr.DeleteSecureEntity(oSecureEntity, "");
                    CDataDBCompact oDataDBManager = new CDataDBCompact();
                    oDataDBManager.DropSecureEntityMetaData((CDB)moDB, oSecureEntity.OID);
                }
            }

            // The status shows whether the deletion succeeded
            if (oPersitData.Status == ObjectStatus.statusDelete)
            {
                modAuditTrail.AuditEvent(moDB, 5051.ToString(), EventGroupEnum.egDelete, 27, Convert.ToInt32(sOIDBeforeDeletion), EventResultEnum.erSuccess, psReason);
                bReturn = true;
            }

            // The cached list and the entity's cached fields are dropped whether or not the delete
            // succeeded, since a new entity can take the freed ID.
            moCache.Remove(ENTITYLIST_CACHE_KEY);
            string sAttributeCacheKey = moDB is CMasterDB ? "MDB_ATTRIBUTE_CACHE" : "DDB_ATTRIBUTE_CACHE";
            if (moDB.Session.Exist(sAttributeCacheKey))
                ((CAttributeCache)moDB.Session.GetCacheItem(sAttributeCacheKey)).Remove(Convert.ToInt32(sOIDBeforeDeletion));
            return bReturn;
        }

        /// <summary>
        /// Inserts a new entity or updates an existing one, choosing by its persist status. Returns
        /// the ID as an int, or 0 when the save is refused.
        /// </summary>
        public int SaveEntity(CEntity poEntity)
        {
            IPersistData oPersistData = (IPersistData)poEntity;
            oPersistData.PersistContext = (IPersistContext)moDB;
            
            CAuthorizationManager oSecurityManager = new CAuthorizationManager();
            // Without the privilege, a new entity only raises 4133 for document types or 4218
            // otherwise, with no audit. An existing entity is audited as denied and raises 4134 or
            // 4219.
            if (oSecurityManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageDBSchema) == PrivilegeEnum.NoPermission)
            {
                if (oPersistData.Status == ObjectStatus.statusNew)
                {
                    if (poEntity.EntityType == EntityTypeEnum.etDocTypeEntity)
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_DOCTYPE_ENTITY, "CDBSchemaManager:SaveEntity");
                    else
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_STACKTYPE_ENTITY, "CDBSchemaManager:SaveEntity");
                }
                else
                {
                    modAuditTrail.AuditEvent(moDB, 5050.ToString(), EventGroupEnum.egModify, 27, poEntity.OID, EventResultEnum.erPermissionDenied, "");
                    if (poEntity.EntityType == EntityTypeEnum.etDocTypeEntity)
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_DOCTYPE_ENTITY, "CDBSchemaManager:SaveEntity");
                    else
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_STACKTYPE_ENTITY, "CDBSchemaManager:SaveEntity");
                }

                return 0;
            }
            // When the connector's attribute mask equals 4, saves are refused in the same pattern
            // with errors 8611 to 8614. Again, only updates are audited.
            if (((CDB)moDB).DBConnector.DBAttributeMask == 4)
            {
                if (oPersistData.Status == ObjectStatus.statusNew)
                {
                    if (poEntity.EntityType == EntityTypeEnum.etDocTypeEntity)
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADD_DOCTYPE_ARCHIVE_DB, "CDBSchemaManager:SaveEntity");
                    else
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADD_STACKTYPE_ARCHIVE_DB, "CDBSchemaManager:SaveEntity");
                }
                else
                {
                    modAuditTrail.AuditEvent(moDB, 5050.ToString(), EventGroupEnum.egModify, 27, poEntity.OID, EventResultEnum.erPermissionDenied, "");
                    if (poEntity.EntityType == EntityTypeEnum.etDocTypeEntity)
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_DOCTYPE_ARCHIVE_DB, "CDBSchemaManager:SaveEntity");
                    else
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_STACKTYPE_ARCHIVE_DB, "CDBSchemaManager:SaveEntity");
                }

                return 0;
            }

            if (oPersistData.Status == ObjectStatus.statusNew)
            {
                oPersistData.PersistContext = (IPersistContext)moDB;
                oPersistData.Insert(true);

                // Each new entity's type code is also registered through SaveEnumElement as an
                // element of the EntityTypeCodeEnum list, labelled with the entity name.
                CElement oEntityTypeCode = new CElement();
                oEntityTypeCode.EnumTypeName = "EntityTypeCodeEnum";
                oEntityTypeCode.Value = poEntity.EntityTypeCode;
                oEntityTypeCode.Label = poEntity.Name;

                SaveEnumElement(oEntityTypeCode);


                modAuditTrail.AuditEvent(moDB, 5049.ToString(), EventGroupEnum.egAdd, 27, poEntity.OID, EventResultEnum.erSuccess, "");

                // A secure entity record and its metadata are created only when the status reads
                // statusNoChange after the insert, and only for secured stack types. DeleteEntity,
                // by contrast, removes a record for any secured type.
                if (oPersistData.Status == ObjectStatus.statusNoChange)
                {
                    if (poEntity.IsSecured == true && poEntity.EntityType == EntityTypeEnum.etStackTypeEntity)
                    {
                        CSecureEntity oSecureEntity = new CSecureEntity();
                        oSecureEntity.DBGUID = moDB.GUID;
                        oSecureEntity.EntityTypeCode = poEntity.EntityTypeCode;
                        oSecureEntity.EntityTypeCodeName = poEntity.Name;

                        CSecurityManager oSecMgr = new CSecurityManager();
                        oSecMgr.MasterDB = moDB.Session.MasterDB;
                        oSecMgr.SaveSecureEntity(oSecureEntity);

                        CDataDBCompact oDataDBManager = new CDataDBCompact();
                        oDataDBManager.SaveSecureEntityMetadata((CDB)moDB, oSecureEntity.OID);
                    }
                }
            }
            else
            {
                oPersistData.Update(true);
                // The update audit names the entity: a stack type named Orders gives "Stack Type:
                // Orders". Every non-stack type is labelled Document Type.
                string sNewName = poEntity.EntityType == EntityTypeEnum.etStackTypeEntity ? ("Stack Type: " + poEntity.Name) : ("Document Type: " + poEntity.Name);
                modAuditTrail.AuditEvent(moDB, 5050.ToString(), EventGroupEnum.egModify, 27, poEntity.OID, EventResultEnum.erSuccess, sNewName);
            }

            // Reached only after an insert or update, so a refused save leaves the cached list in
            // place.
            moCache.Remove(ENTITYLIST_CACHE_KEY);
            return Convert.ToInt32(oPersistData.ID);
        }

        /// <summary>
        /// Deletes a relationship and reports whether it reached statusDelete. An object already
        /// marked statusDelete returns true without another Delete call.
        /// </summary>
        public bool DeleteRelationship(CRelationship poRelationship)
        {
            IPersistData oPersistData = (IPersistData)poRelationship;
            if (oPersistData.Status == ObjectStatus.statusDelete)
                return true;

            oPersistData.PersistContext = (IPersistContext)moDB;
            oPersistData.Delete();

            return (oPersistData.Status == ObjectStatus.statusDelete);
        }

        /// <summary>
        /// Inserts or updates according to the persist status and returns the resulting ID as an
        /// int.
        /// </summary>
        public int SaveRelationship(CRelationship poRelationship)
        {
            IPersistData oPersistData = (IPersistData)poRelationship;
            oPersistData.PersistContext = (IPersistContext)moDB;

            if (oPersistData.Status == ObjectStatus.statusNew)
                oPersistData.Insert(true);
            else
                oPersistData.Update(true);

            return Convert.ToInt32(oPersistData.ID);
        }

        /// <summary>
        /// Loads one entity by matching tblEntity.EntityID, using a new list rather than the cached
        /// Entities. Returns null when no row matches.
        /// </summary>
        public CEntity RetriveEntity(int plEntityID)
        {
            CEntity oNewEntity = null;

            CDBEntityList oEntityList = new CDBEntityList();
            ((IObjectRepository)oEntityList).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");

            CQuery oQry = moddmsHelper.QueryByIDEx(moDB, plEntityID.ToString(), "tblEntity", "EntityID");
            oQry.MaxRows = -1;
            ((IObjectRepository)oEntityList).Filter = (IQuery)oQry;

            if (oEntityList.Count > 0)
                oNewEntity = oEntityList.Item(0);

            return oNewEntity;
        }

        /// <summary>
        /// Returns a new, uncached entity list; the caller's query decides which rows it holds.
        /// </summary>
        public CDBEntityList BulkRetriveEntity(IQuery poQuery)
        {
            CDBEntityList oEntityList = new CDBEntityList();
            ((IObjectRepository)oEntityList).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
            ((IObjectRepository)oEntityList).Filter = poQuery;

            return oEntityList;
        }

        /// <summary>
        /// Same lookup pattern as RetriveEntity, matching tblFieldList.FieldListID. Returns null
        /// when no attribute has that ID.
        /// </summary>
        public IField RetriveAttribute(int plAttributeID)
        {
            IField oNewAttribute = null;

            CFieldList oFieldList = new CFieldList();
            ((IObjectRepository)oFieldList).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");

            CQuery oQry = moddmsHelper.QueryByIDEx(moDB, plAttributeID.ToString(), "tblFieldList", "FieldListID");
            oQry.MaxRows = -1;
            ((IObjectRepository)oFieldList).Filter = (IQuery)oQry;

            if (oFieldList.Count > 0)
                oNewAttribute = oFieldList.Item(0);

            return oNewAttribute;
        }

        public CFieldList BulkRetriveAttribute(IQuery poQuery)
        {
            CFieldList oFieldList = new CFieldList();
            ((IObjectRepository)oFieldList).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
            ((IObjectRepository)oFieldList).Filter = poQuery;

            return oFieldList;
        }

        /// <summary>
        /// Lists one enum type's elements from tblStringData, excluding rows whose Deleted flag is
        /// set. false.ToString() supplies the text "False" as the constant compared with the yes/no
        /// column.
        /// </summary>
        public CEnum BulkRetriveEnumElements(string psEnumTypeName)
        {
            CEnum oElementList = new CEnum();
            ((IObjectRepository)oElementList).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");

            CQuery oQuery = new CQuery();

            oQuery.MaxRows = -1;

            oQuery.EntityName = "tblStringData";
            oQuery.Criteria = new ConditionExpression();
            oQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("EnumTypeName", ConditionOperatorEnum.dcoEqualto, psEnumTypeName, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftSmallText));

            oQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("Deleted", ConditionOperatorEnum.dcoEqualto,
                                                false.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftYesNo));

            ((IObjectRepository)oElementList).Filter = (IQuery)oQuery;
            return oElementList;
        }
        /// <summary>
        /// Looks up one element by StringDataID. Unlike BulkRetriveEnumElements, no Deleted
        /// condition is added, so a flagged element is still returned. Returns null when Exist(0)
        /// reports no first item.
        /// </summary>
        public CElement RetriveEnumElement(int plElementID)
        {
            CElement oNewElement = null;

            CEnum oElementList = new CEnum();
            ((IObjectRepository)oElementList).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");

            CQuery oQuery = new CQuery();

            oQuery.MaxRows = -1;

            oQuery.EntityName = "tblStringData";
            oQuery.Criteria = new ConditionExpression();
            oQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("StringDataID", ConditionOperatorEnum.dcoEqualto, plElementID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));

            ((IObjectRepository)oElementList).Filter = (IQuery)oQuery;

            if (oElementList.Exist(0))
                oNewElement = oElementList.Item(0);

            return oNewElement;
        }

        /// <summary>
        /// A new element is bound to this DB and then inserted. An existing element is updated
        /// through whatever persist context it already carries, since none is assigned here.
        /// </summary>
        public int SaveEnumElement(CElement poElement)
        {
            IPersistData oPersistData = (IPersistData)poElement;

            if (oPersistData.Status == ObjectStatus.statusNew)
            {
                oPersistData.PersistContext = (IPersistContext)moDB;
                oPersistData.Insert(true);
            }
            else
                oPersistData.Update(true);

            return Convert.ToInt32(oPersistData.ID);
        }

        /// <summary>
        /// Keeps the "ArchivalEntities" client cache item, with ItemID 0, in step with one entity.
        /// Its value is a '|'-separated list of records of the form
        /// typecode;schema;name;attributeschema. For example, code 12, schema DT_INV, name Invoice
        /// and attribute schema F_7 give "12;DT_INV;Invoice;F_7". An entity counts as archivable
        /// when it has a custom attribute named exactly "Archive Date", and the first such
        /// attribute is used.
        /// </summary>
        public void RefreshArchiveEntityList(CEntity poEntity)
        {
            bool bArchiveable = false;
            int nEntityType = poEntity.EntityTypeCode;
            string sEntitySchemaName = poEntity.SchemaName;
            string sEntityName = poEntity.Name;
            string sArchiveAttrSchemaName = string.Empty;
            string sArchiveAttrFullName = string.Empty;

            foreach (IField oField in poEntity.Attributes)
            {
                if (oField.IsCustomField && (oField.FieldName == "Archive Date"))
                {
                    bArchiveable = true;
                    sArchiveAttrSchemaName = oField.SchemaName;
                    sArchiveAttrFullName = string.Format("{0};{1};{2};{3}", nEntityType, sEntitySchemaName, sEntityName, sArchiveAttrSchemaName);
                    break;
                }
            }


            //update the client cache
            string sClientCache = string.Empty;

            ConditionExpression oExp = new ConditionExpression();
            Condition oCond = null;

            oCond = new Condition();
            oCond.AttributeName = "ItemKey";
            oCond.Operator = ConditionOperatorEnum.dcoEqualto;
            oCond.Value = "ArchivalEntities";
            oExp.Conditions.Add(oCond);

            oCond = new Condition();
            oCond.AttributeName = "ItemID";
            oCond.Operator = ConditionOperatorEnum.dcoEqualto;
            oCond.Value = "0";
            oExp.Conditions.Add(oCond);

            CQuery oQuery = new CQuery();
            oQuery.EntityName = "tblClientCache";
            oQuery.MaxRows = -1;
            oQuery.ColumnSet = ColumnSetEnum.csAll;
            oQuery.Criteria = oExp;

            CClientCacheManager oCacheMgr = new  CClientCacheManager();
            oCacheMgr.DB = moDB;

            CCacheItem oCacheItem = null;
            CCacheItems oCacheItems =  oCacheMgr.BulkRetrive( oQuery);

            // The first matching cache item is reused. If none exists, a new one is created with
            // an empty value.
            if (oCacheItems.Count > 0)
            {
                oCacheItem = oCacheItems.Item(0);
                sClientCache = oCacheItem.ItemValue;
            }
            else
            {
                oCacheItem = new CCacheItem();
                oCacheItem.ItemKey = "ArchivalEntities";
                oCacheItem.ItemID = "0";
            }

            // If the entity is archivable and not yet listed, its record is appended, with a '|'
            // separator unless the list is empty. Presence is tested by comparing each record's
            // schema field with the schema name.
            if (bArchiveable && !sClientCache.Split('|').Any(s => IsArchiveRecordFor(s, sEntitySchemaName)))
            {
                if (sClientCache.Length == 0)
                    sClientCache = sArchiveAttrFullName;
                else
                    sClientCache = sClientCache + "|" + sArchiveAttrFullName;
            }
            else if (!bArchiveable && sClientCache.Split('|').Any(s => IsArchiveRecordFor(s, sEntitySchemaName)))
            {
                // If the entity is no longer archivable but is listed, the list is rebuilt from
                // every record whose schema field differs from its schema name and rejoined with '|'. In
                // every other case, the value stays as it was.
                string[] sEntities = sClientCache.Split(new char[] { '|' });
                sClientCache = string.Empty;
                for (int i = 0; i < sEntities.Length; i++)
                {
                    if (!IsArchiveRecordFor(sEntities[i], sEntitySchemaName))
                    {
                        if (sClientCache.Length == 0)
                            sClientCache = sEntities[i];
                        else
                            sClientCache = sClientCache + "|" + sEntities[i];
                    }
                }
            }

            // The item is saved on every call, so a missing cache item is created even when its
            // value stays empty.
            oCacheItem.ItemValue = sClientCache;
            oCacheMgr.Save(oCacheItem);
        }

        private static bool IsArchiveRecordFor(string psRecord, string psSchemaName)
        {
            string[] sParts = psRecord.Split(';');
            return sParts.Length > 1 && sParts[1] == psSchemaName;
        }
    }
}
