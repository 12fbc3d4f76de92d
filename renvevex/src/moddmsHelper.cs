/*
 * Collects static helpers that the server's managers call. Query builders produce query objects,
 * conditions, joins, sorts and columns that callers hand to the query and persistence layers. A
 * dispatcher on entity type code picks the manager that loads an item by id. Ticket helpers
 * encrypt a key=value text that names the config folder and config file, and later decrypt it to
 * rebuild a session. An inactivity sweep combines a global policy timeout with per-application
 * timeouts read from an XML file and then runs a stored procedure. Entity type codes drive most
 * branching: codes at or above dmsDocType are typed documents, their negatives are drafts, and
 * codes from dmsDataList up to dmsDocType are custom data lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// All members are static and internal, and the class holds no fields. Anything cached lives in
    /// the session cache objects that callers pass in.
    /// </summary>
    internal static class moddmsHelper
    {
        /// <summary>
        /// Decides whether a licensed feature is enabled. A licensee name that contains one fixed
        /// phrase always gets false. Otherwise the Ultimate edition always gets true. Any other
        /// edition gets true only when the extended-info value for psFeatureKey is exactly "1".
        /// </summary>
        internal static bool IsArchivalRelatedFeatureAvailableInKey(string psFeatureKey, string psRootFolder)
        {
            bool _result = false;
            CAppSettings _cfg = null;
            _cfg = new CAppSettings();

            // The folder is set before RegInfo is read below, so the licence checks use that
            // folder's registration data. A null or empty root keeps the settings' own default
            // folder.
            if(!String.IsNullOrEmpty(psRootFolder))
            {
                _cfg.ConfigFolder = psRootFolder;
            }

            // Both sides are upper-case and Contains matches anywhere in the licensee text, so
            // case and surrounding words do not matter. This check is made before the edition
            // test, so even an Ultimate licence with this holder gets false.
            if (_cfg.RegInfo.LicenceTo.ToUpper().Contains("EXAMPLE CIVIL AGENCY"))
            {
                _result = false;
            }
            else
            {
                // Ultimate grants every feature key without consulting the extended info.
                if (_cfg.RegInfo.EditionType == (int)LicenseEditionEnum.Ultimate)
                {
                    _result = true;
                }
                else if (_cfg.RegInfo.ExtendedInfo(psFeatureKey) == "1")
                {
                    // The comparison is an exact string match, so values such as "true", " 1" or
                    // "01" leave the result false.
                    _result = true;
                }
            }

            return _result;
        }
        
        /// <summary>
        /// Builds a query with no criteria, so it matches every row of the entity registered under
        /// the type code. Only the entity name and row limit are set; the search mode and column
        /// set keep the query's defaults. MaxRows = -1 is the row-limit value every query builder
        /// in this class uses.
        /// </summary>
        internal static CQuery UnconditionalQuery(IDB poDB, int plEntityTypeCode) 
        {
            CQuery _query = new CQuery();
            _query.EntityName = poDB.Schema.Entities.GetEntityByTypeCode(plEntityTypeCode).SchemaName;
            _query.MaxRows = -1;
            return _query;
        }

        /// <summary>
        /// Builds a one-condition lookup by primary key for callers that already know the entity
        /// and key schema names, so no schema lookup is needed. The id stays a string constant
        /// tagged ftIdentity, and the query layer converts it. Example: ("17", "tblTag", "TagID",
        /// sPublished) gives one condition TagID = 17 on tblTag with the published search mode.
        /// </summary>
        internal static CQuery QueryByIDEx(IDB poDB, string psEntityID, string psEntitySchemaName, string psPrimaryKeySchemaName, SearchModeEnum peSearchMode) 
        {
            CQuery _query = new CQuery();
            _query.MaxRows = -1;

            _query.EntityName = psEntitySchemaName;
            _query.SearchMode = peSearchMode;
            _query.Criteria = new ConditionExpression();

            _query.Criteria.Conditions.Add(AddCondition(psPrimaryKeySchemaName, ConditionOperatorEnum.dcoEqualto, psEntityID, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));
            return _query;
        }

        /// <summary>
        /// Same lookup as above, fixed to the published search mode.
        /// </summary>
        internal static CQuery QueryByIDEx(IDB poDB, string psEntityID, string psEntitySchemaName, string psPrimaryKeySchemaName) 
        {
            return QueryByIDEx(poDB, psEntityID, psEntitySchemaName, psPrimaryKeySchemaName, SearchModeEnum.sPublished);
        }

        /// <summary>
        /// Same result as QueryByIDEx, but it resolves the entity's schema name and primary-key
        /// column from the type code through the database schema. Example: a type code whose entity
        /// has primary key DocumentID and id "42" yields the single condition DocumentID = 42.
        /// </summary>
        internal static CQuery QueryByID(IDB poDB, string psEntityID, int plEntityTypeCode, SearchModeEnum peSearchMode)
        {
            CQuery _query = new CQuery();
            CEntity _eEntity = default(CEntity);
            _query.MaxRows = -1;

            _eEntity = poDB.Schema.Entities.GetEntityByTypeCode(plEntityTypeCode);
            _query.EntityName = _eEntity.SchemaName;
            _query.SearchMode = peSearchMode;

            _query.Criteria = new ConditionExpression();

            _query.Criteria.Conditions.Add(AddCondition(_eEntity.Attributes.PrimaryKey.SchemaName, ConditionOperatorEnum.dcoEqualto, psEntityID, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));

            return _query;
        }
        /// <summary>
        /// Same lookup as above, fixed to the published search mode.
        /// </summary>
        internal static CQuery QueryByID(IDB poDB, string psEntityID, int plEntityTypeCode) 
        {
            return QueryByID(poDB, psEntityID, plEntityTypeCode, SearchModeEnum.sPublished);
        }
        /// <summary>
        /// Parses the id with Convert.ToInt32, which throws FormatException on non-numeric text and
        /// gives 0 for null. It then asks a user manager bound to the master database for the
        /// group, role, user or special group. Any other principal type returns null without a
        /// database call.
        /// </summary>
        internal static ISecurityPrincipal RetrivePrincipal(CMasterDB poMasterDB, string psPrincipalID, SecurityPrincipalTypeEnum pePrincipalType)
        {	
            ISecurityPrincipal _oPrincipal = null;
            CUserManager _oUserManager = null;
            _oUserManager = new CUserManager();
            _oUserManager.MasterDB = poMasterDB;

            if (pePrincipalType == SecurityPrincipalTypeEnum.Group)
            {
                _oPrincipal = _oUserManager.RetriveGroup(Convert.ToInt32(psPrincipalID));
            }
            else if (pePrincipalType == SecurityPrincipalTypeEnum.Role)
            {
				_oPrincipal = _oUserManager.RetriveRole(Convert.ToInt32(psPrincipalID));
            }
            else if (pePrincipalType == SecurityPrincipalTypeEnum.User)
            {
                _oPrincipal = _oUserManager.RetriveUser(Convert.ToInt32(psPrincipalID));
            }
            else if (pePrincipalType == SecurityPrincipalTypeEnum.SpecialGroup)
            {
                _oPrincipal = _oUserManager.RetriveSpecialGroup(Convert.ToInt32(psPrincipalID));
            }
            else
            {
            }

            return _oPrincipal;
        }

        /// <summary>
        /// Loads a lightweight copy of one item. The query asks only for identity columns
        /// (csIdentity) and the first item of the result iterator is returned. If nothing matches,
        /// the result is null. No search mode is set, so the query's default applies.
        /// </summary>
        internal static IEntity RetriveEntityProxy(IDB poDB, string psEntityID, int plEntityTypeCode)
        {
            IEntity _result = null;
            IEntityIterator _entityIterator = null;
            CQueryManager _qryMgr = null;


            CEntity _eEntity = default(CEntity);
            _eEntity = poDB.Schema.Entities.GetEntityByTypeCode(plEntityTypeCode);

            CQuery _query = new CQuery();
            // Limiting the column set to identity columns is what makes this a proxy rather than a
            // full load like RetriveEntity.
            _query.ColumnSet = ColumnSetEnum.csIdentity;
            _query.EntityName = _eEntity.SchemaName;
            _query.MaxRows = -1;

            _query.Criteria = new ConditionExpression();
            _query.Criteria.Conditions.Add(AddCondition(_eEntity.Attributes.PrimaryKey.SchemaName, ConditionOperatorEnum.dcoEqualto, psEntityID, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));


            _qryMgr = new CQueryManager();
            // The query manager needs a concrete CDB. If poDB is not a CDB, this cast throws
            // InvalidCastException.
            _qryMgr.DB = (CDB)poDB;
            _entityIterator = (IEntityIterator)_qryMgr.ExecuteQuery(_query);

            if (_entityIterator.Count > 0)
            {

                // Reset moves the iterator to its first item before CurrentItem reads it. With
                // several matches, only the first is returned.
                _entityIterator.Reset();
                _result = _entityIterator.CurrentItem();
            }

            return _result;
        }
        /// <summary>
        /// Tests whether an item exists by running a raw scalar SQL statement instead of the query
        /// layer. Documents, whether typed or draft, are checked in tblDocument with a deletion
        /// filter and, for a specific doc type, a DocTypeCode filter. Custom data lists get the
        /// deletion filter on their own table. Every other entity only matches on the primary key.
        /// </summary>
        internal static bool CheckIfEntityExists(IDB poDB, string psEntityID, int plEntityTypeCode, SearchModeEnum peSearchMode)
        {
            string psSearchCriteria = String.Empty;
            string psDocTypeCriteria = String.Empty;
            EntityTypeCodeEnum _peEntityTypeCode;
            CEntity _eEntity = default(CEntity);
            int _lBaseEntityTypeCode;
            string _psPrimaryKeySchemaName;
            long _lEntityID;

            // The parsed number, not the raw string, is concatenated into the SQL below. An id
            // that is not numeric returns false without any query.
            if (!long.TryParse(psEntityID, out _lEntityID))
            {
                return false;
            }

            _eEntity = poDB.Schema.Entities.GetEntityByTypeCode(plEntityTypeCode);
            // Collapses every typed-document code to dmsDocument and every draft code to
            // -dmsDocument, so the branch below covers all document kinds.
            _lBaseEntityTypeCode = GetBaseEntityTypeCode(_eEntity.EntityTypeCode);
            _psPrimaryKeySchemaName = _eEntity.Attributes.PrimaryKey.SchemaName;

            CPassThroughQuery _query = new CPassThroughQuery();
            // The test uses the base code, but the DocTypeCode filter needs the entity's real
            // code, which is recovered next.
            if (_lBaseEntityTypeCode == (int)EntityTypeCodeEnum.dmsDocument || _lBaseEntityTypeCode == -(int)EntityTypeCodeEnum.dmsDocument)
            {
                if (_lBaseEntityTypeCode == -(int)EntityTypeCodeEnum.dmsDocument)
                {
                    // Draft codes are negative, so the code is negated to get the positive doc
                    // type code stored in DocTypeCode. Example: a draft entity with code
                    // -(dmsDocType+3) filters on DocTypeCode = dmsDocType+3.
                    _peEntityTypeCode = (EntityTypeCodeEnum)(-1 * (_eEntity.EntityTypeCode));
                }
                else
                {
                    _peEntityTypeCode = (EntityTypeCodeEnum)(_eEntity.EntityTypeCode);
                }

                // sMarkedForDeletion looks for flagged rows. Every other search mode, published
                // included, looks for rows that are not flagged.
                psSearchCriteria = (peSearchMode == SearchModeEnum.sMarkedForDeletion) ? " AND MarkForDeletion <> 0 " : " AND MarkForDeletion = 0 ";
                
                // The generic document code and its negative add no doc type filter, so any
                // document with the id counts.
                if(_peEntityTypeCode != EntityTypeCodeEnum.dmsDocument)
                {
                    psDocTypeCriteria = " AND DocTypeCode = " + (int)_peEntityTypeCode;
                }
                // Example: id 42 for a typed document in published mode gives "SELECT DocumentID
                // AS OID FROM tblDocument WHERE DocumentID = 42 AND MarkForDeletion = 0  AND
                // DocTypeCode = <code>".
                _query.SQL = "SELECT DocumentID AS OID FROM tblDocument WHERE DocumentID = " + _lEntityID + psSearchCriteria + psDocTypeCriteria;
            }
            else if(_lBaseEntityTypeCode >= (int)EntityTypeCodeEnum.dmsDataList && _lBaseEntityTypeCode < (int)EntityTypeCodeEnum.dmsDocType)
            {
                // This is the custom data-list band, from dmsDataList inclusive up to dmsDocType
                // exclusive, the same range IsCustomDataList tests.
                psSearchCriteria = (peSearchMode == SearchModeEnum.sMarkedForDeletion) ? " AND MarkForDeletion <> 0 " : " AND MarkForDeletion = 0 ";
                // GetVirtualEntitySchemaName removes the square brackets around a schema name, so
                // "[Invoices]" is queried as table Invoices.
                _query.SQL = "SELECT " + _psPrimaryKeySchemaName + " AS OID FROM " + GetVirtualEntitySchemaName(_eEntity.SchemaName) + " WHERE " + _psPrimaryKeySchemaName + " = " + _lEntityID + psSearchCriteria;
            }
            else
            {
                // Entities outside the document and data-list ranges get no deletion filter, so
                // peSearchMode has no effect for them.
                _query.SQL = "SELECT " + _psPrimaryKeySchemaName + " AS OID FROM " + GetVirtualEntitySchemaName(_eEntity.SchemaName) + " WHERE " + _psPrimaryKeySchemaName + " = " + _lEntityID;
            }
            // The statement returns the matching id as OID, or the fallback argument "0" passed
            // in, and any non-zero value counts as found. The scalar is converted to int before
            // the test, and an id of 0 always reports false.
            return (Convert.ToInt32(((IPersistContext)poDB).ExecuteScalar(_query, (0).ToString())) != 0);
        }
        
        /// <summary>
        /// Same existence check as above, fixed to the published search mode.
        /// </summary>
        internal static bool CheckIfEntityExists(IDB poDB, string psEntityID, int plEntityTypeCode)
        {
           return CheckIfEntityExists(poDB, psEntityID, plEntityTypeCode, SearchModeEnum.sPublished);
        }
        
        /// <summary>
        /// Dispatches on the base type code to the manager that owns that kind of item and loads it
        /// by id. Each case creates a fresh manager and binds it to the database: through DB with a
        /// CDB cast, or through MasterDB with a CMasterDB cast, depending on which database holds
        /// that kind of item. The wrong database object makes that cast throw. Ids go through
        /// Convert.ToInt32, so they must be numeric and fit in an int. Codes with no case and
        /// outside the data-list band return null.
        /// </summary>
        internal static IEntity RetriveEntity(IDB poDB, string psEntityID, int plEntityTypeCode)
        {
            IEntity _result = null;
            int _baseEntityTypeCode;
            
            // The base code folds typed and draft document codes into one case. The original
            // plEntityTypeCode is still passed on inside that case and in the data-list branch.
            _baseEntityTypeCode = GetBaseEntityTypeCode(plEntityTypeCode);

            switch (_baseEntityTypeCode)
            {
                case (int)EntityTypeCodeEnum.dmsAnnotation:
                    CAnnotationManager _oAnnotationMgr = null;
                    _oAnnotationMgr = new CAnnotationManager();
                    _oAnnotationMgr.DB = (CDB)poDB;
                    // This case and the ones below that cast to CDB expect a data database object.
                    _result = _oAnnotationMgr.RetriveAnnotation(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsVirtualFolder:
                    CVirtualFolderManager _oVirtualFolderMgr = null;
                    _oVirtualFolderMgr = new CVirtualFolderManager();
                    _oVirtualFolderMgr.DB = (CDB)poDB;
                    _result = _oVirtualFolderMgr.Retrive(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsDocVersion:
                    CDocumentManager _oDocumentMgr = null;
                    _oDocumentMgr = new CDocumentManager();
                    _oDocumentMgr.DB = (CDB)poDB;
                    _result = _oDocumentMgr.RetriveDocVersion(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsDocument:
                case -(int)EntityTypeCodeEnum.dmsDocument:
                    // _oDocumentMgr was declared in the dmsDocVersion case. The cases of a switch
                    // share one scope, so it is reused here without a new declaration.
                    _oDocumentMgr = new CDocumentManager();
                    _oDocumentMgr.DB = (CDB)poDB;
                    // The generic document code and its negative load a plain document. A specific
                    // typed or draft code passes the original code so the typed loader knows which
                    // doc type to read. Example: code dmsDocType+2 has base dmsDocument, so
                    // RetriveTypedDocument(dmsDocType+2, id) is called. Its draft -(dmsDocType+2)
                    // takes the same call with the negative code.
                    if (plEntityTypeCode == (int)EntityTypeCodeEnum.dmsDocument || plEntityTypeCode == -(int)EntityTypeCodeEnum.dmsDocument)
                    {
                        _result = _oDocumentMgr.RetriveDocument(Convert.ToInt32(psEntityID));
                    }
                    else
                    {
                        _result = _oDocumentMgr.RetriveTypedDocument(plEntityTypeCode, Convert.ToInt32(psEntityID));
                    }
                    break;
                case (int)EntityTypeCodeEnum.dmsFileStore:
                    CFileStoreManager _oFileStoreMgr = null;
                    _oFileStoreMgr = new CFileStoreManager();
                    _oFileStoreMgr.DB = (CDB)poDB;
                    _result = _oFileStoreMgr.RetriveFileStore(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsEncryption:
                    CEncryptionManager _oEncryptionMgr = null;
                    _oEncryptionMgr = new CEncryptionManager();
                    _oEncryptionMgr.DB = (CDB)poDB;
                    _result = _oEncryptionMgr.RetriveEncryptionDetails(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsReport:
                    CReportManager _oReportMgr = null;
                    _oReportMgr = new CReportManager();
                    _oReportMgr.DB =(CDB)poDB;
                    _result = _oReportMgr.RetriveReport(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsQuery:
                    CQueryManager _oQryMgr = null;
                    _oQryMgr = new CQueryManager();
                    _oQryMgr.DB = (CDB)poDB;
                    _result = _oQryMgr.RetriveQuery(Convert.ToInt32(psEntityID));
                    break;
                // Stamps are loaded by the annotation manager, but through its stamp loader rather
                // than RetriveAnnotation.
                case (int)EntityTypeCodeEnum.dmsStamp:
                    CAnnotationManager _stampMgr = new CAnnotationManager();
                    _stampMgr.DB = (CDB)poDB;
                    _result = _stampMgr.RetriveStamp(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsAttribute:
                    CDBSchemaManager _oSchemaMgr = null;
                    _oSchemaMgr = new CDBSchemaManager();
                    // The schema manager takes the IDB as it is, with no cast, so any database
                    // object works here.
                    _oSchemaMgr.DB = poDB;
                    _result = (IEntity)_oSchemaMgr.RetriveAttribute(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsEntity:
                    _oSchemaMgr = new CDBSchemaManager();
                    _oSchemaMgr.DB = poDB;
                    _result = _oSchemaMgr.RetriveEntity(Convert.ToInt32(psEntityID));
                    break;		
                case (int)EntityTypeCodeEnum.dmsTag:
                    CTagManager _TagMgr = null;
                    _TagMgr = new CTagManager();
                    _TagMgr.DB = (CDB)poDB;
                    _result = _TagMgr.Retrive(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsComment:
                    CCommentManager _CommentMgr = null;
                    _CommentMgr = new CCommentManager();
                    _CommentMgr.DB = (CDB)poDB;
                    _result = _CommentMgr.Retrive(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsSecureEntity:
                    CSecurityManager _SecurityMgr = null;
                    _SecurityMgr = new CSecurityManager();
                    // Secure entities, security labels and their entries, and role privileges are
                    // read from the master database, so poDB must be a CMasterDB for these cases.
                    _SecurityMgr.MasterDB = (CMasterDB)poDB;
                    _result = _SecurityMgr.RetriveSecureEntity(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsSecurityLabel:
                    _SecurityMgr = new CSecurityManager();
                    _SecurityMgr.MasterDB = (CMasterDB)poDB;
                    _result = _SecurityMgr.RetriveSecurityLabel(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsSecurityLabelACE:
                    _SecurityMgr = new CSecurityManager();
                    _SecurityMgr.MasterDB = (CMasterDB)poDB;
                    _result = _SecurityMgr.RetriveSecurityLabelAce(Convert.ToInt32(psEntityID));
                    break;
                // Access-list entries are different: the manager takes the master database from
                // poDB's session, and poDB itself is passed to the load. This case therefore works
                // with a data database object.
                case (int)EntityTypeCodeEnum.dmsSecurityAcl:
                    _SecurityMgr = new CSecurityManager();
                    _SecurityMgr.MasterDB = poDB.Session.MasterDB;
                    _result = _SecurityMgr.RetriveEntityAccessAce(poDB, Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsPrivilege:
                    _SecurityMgr = new CSecurityManager();
                    _SecurityMgr.MasterDB = (CMasterDB)poDB;
                    _result = _SecurityMgr.RetriveRolePrivilege(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsDatabase:
                    CDBManager _oDBMgr = null;
                    _oDBMgr = new CDBManager();
                    _oDBMgr.MasterDB = (CMasterDB)poDB;
                    _result = _oDBMgr.Retrive(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsEntityLink:
                    CEntityLinkManager _entityLinkMgr = default(CEntityLinkManager);
                    _entityLinkMgr = new CEntityLinkManager();
                    // Entity links, audit items and client cache entries bind the IDB directly,
                    // with no cast.
                    _entityLinkMgr.DB = poDB;
                    _result = _entityLinkMgr.RetriveEntityLink(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsAuditEvent:
                    CAuditManager _AuditMgr = default(CAuditManager);
                    _AuditMgr = new CAuditManager();
                    _AuditMgr.DB = poDB;
                    _result = _AuditMgr.RetriveAuditEvent(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsAuditRecord:
                    _AuditMgr = new CAuditManager();
                    _AuditMgr.DB = poDB;
                    _result = _AuditMgr.RetriveAuditRecord(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsClientCache:
                    CClientCacheManager _clientCacheMgr = null;
                    _clientCacheMgr = new CClientCacheManager();
                    _clientCacheMgr.DB = poDB;
                    _result = _clientCacheMgr.Retrive(Convert.ToInt32(psEntityID));
                    break;			
                case (int)EntityTypeCodeEnum.dmsReminder:
                    CCalendarManager _CalendarMgr = null;
                    _CalendarMgr = new CCalendarManager();
                    // Reminders and reminder links come from the master database through the
                    // calendar manager.
                    _CalendarMgr.MasterDB = (CMasterDB)poDB;
                    _result = _CalendarMgr.RetriveReminder(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsReminderEntityLink:
                    _CalendarMgr = new CCalendarManager();
                    _CalendarMgr.MasterDB = (CMasterDB)poDB;
                    _result = _CalendarMgr.RetriveReminderEnityLink(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsWorkflowHistory:
                    CWorkflowLogManager _oWorkflowLog = null;
                    _oWorkflowLog = new CWorkflowLogManager();
                    _oWorkflowLog.DB = (CDB)poDB;
                    _result = _oWorkflowLog.RetriveWorkflowInstanceLog(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsFileTemplate:
                    CTemplateManager _oTemplateMgr = null;
                    _oTemplateMgr = new CTemplateManager();
                    // The template manager has no database property set; the master database is
                    // passed as the first argument instead.
                    _result = _oTemplateMgr.RetriveFileTemplate((CMasterDB)poDB, Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsGroup:
                    // Groups, roles, users and special groups use the same user-manager calls as
                    // RetrivePrincipal, keyed here by entity type code instead of principal type.
                    CUserManager _oUserManager = new CUserManager();
                    _oUserManager.MasterDB = (CMasterDB)poDB;
                    _result = _oUserManager.RetriveGroup(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsRole:
                    _oUserManager = new CUserManager();
                    _oUserManager.MasterDB = (CMasterDB)poDB;
                    _result = _oUserManager.RetriveRole(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsUser:
                    _oUserManager = new CUserManager();
                    _oUserManager.MasterDB = (CMasterDB)poDB;
                    _result = _oUserManager.RetriveUser(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsSpecialGroup:
                    _oUserManager = new CUserManager();
                    _oUserManager.MasterDB = (CMasterDB)poDB;
                    _result = _oUserManager.RetriveSpecialGroup(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsRetentionLabel:
                    CRetentionManager _oRetentionMgr = null;
                    _oRetentionMgr = new CRetentionManager();
                    _oRetentionMgr.MasterDB = (CMasterDB)poDB;
                    _result = _oRetentionMgr.RetriveRetentionLabel(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsJobMetadata:
                    // Job metadata, schedules and jobs all use the scheduler object bound to the
                    // master database.
                    CSchedular _oSchedularMgr = new CSchedular();
                    _oSchedularMgr.MasterDB = (CMasterDB)poDB;
                    _result = _oSchedularMgr.RetriveJobMetadata(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsSchedule:
                    _result = new CSchedular() { MasterDB = (CMasterDB)poDB }.RetriveSchedule(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsJob:
                    _result = new CSchedular() { MasterDB = (CMasterDB)poDB }.RetriveJob(Convert.ToInt32(psEntityID));
                    break;
                case (int)EntityTypeCodeEnum.dmsRecordSeries:
                    // Record series are read from the data database.
                    CRecordSeriesManager _oRecordSeriesMgr = new CRecordSeriesManager();
                    _oRecordSeriesMgr.DB = (CDB)poDB;
                    _result = _oRecordSeriesMgr.RetriveRecordSeries(Convert.ToInt32(psEntityID));
                    break;
                default:
                    // A code in the custom data-list band passes the full type code so the data
                    // manager knows which list to read. Any other unhandled code leaves the result
                    // null.
                    if (_baseEntityTypeCode >= (int)EntityTypeCodeEnum.dmsDataList && _baseEntityTypeCode < (int)EntityTypeCodeEnum.dmsDocType)
                    {
                        CDataManager _dataMgr = null;
                        _dataMgr = new CDataManager();
                        _dataMgr.DB = (CDB)poDB;
                        _result = _dataMgr.RetriveDataListItem(plEntityTypeCode, Convert.ToInt32(psEntityID));
                    }
                    else
                    {
                        _result = null;
                    }
                    break;
            }
			return _result;
		}
		
        /// <summary>
        /// Builds a join descriptor that links PrimaryEntityName.PrimaryAttributeName to
        /// RelatedEntityName.RelatedAttributeName. The names are stored as given, with no check
        /// against the schema.
        /// </summary>
        internal static CJoinExpression CreateJoin(string psPrimaryEntity, string psPrimaryEntityAttribute, string psRelatedEntity, string psRelatedEntityAttribute)
        {
            return new CJoinExpression()
            {
                PrimaryEntityName = psPrimaryEntity,
                PrimaryAttributeName = psPrimaryEntityAttribute,
                RelatedEntityName = psRelatedEntity,
                RelatedAttributeName = psRelatedEntityAttribute
            };
        }
		
        /// <summary>
        /// Builds a sort on one attribute. dsNotset leaves the sort order that a new
        /// COrderExpression already holds, instead of writing the unset value.
        /// </summary>
        internal static COrderExpression AddSort(string psAttribute, SortOrderEnum peSortOrder)
        {
            COrderExpression _order = null;
            _order = new COrderExpression();
            _order.AttributeName = psAttribute;
            if (peSortOrder != SortOrderEnum.dsNotset)
            {
                _order.SortOrder = peSortOrder;
            }
            return _order;
        }
		
        /// <summary>
        /// This is the one place that builds query conditions. The shorter overloads below fill in
        /// dcfvtConstant and ftUnknown, leaving type resolution to the query layer. The value
        /// always stays a string, whatever the attribute type.
        /// </summary>
        internal static Condition AddCondition(string psAttribute, ConditionOperatorEnum peOperator, string pValue, ConditionFieldValueTypeEnum peValueType, DBFieldTypeEnum peAttributeType)
        {
            return new Condition()
            {
                AttributeName = psAttribute,
                Operator = peOperator,
                AttributeType = peAttributeType,
                Value = pValue,
                ValueType = peValueType
            };
        }
		
        /// <summary>
        /// Sets the attribute type to ftUnknown and keeps the caller's value type.
        /// </summary>
        internal static Condition AddCondition(string psAttribute, ConditionOperatorEnum peOperator, string pValue, ConditionFieldValueTypeEnum peValueType)
        {
            return AddCondition(psAttribute, peOperator, pValue, peValueType, DBFieldTypeEnum.ftUnknown);
        }
		
        /// <summary>
        /// Treats the value as a constant of unknown attribute type, the most common case.
        /// </summary>
        internal static Condition AddCondition(string psAttribute, ConditionOperatorEnum peOperator, string pValue)
        {
            return AddCondition(psAttribute, peOperator, pValue, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftUnknown);
        }
        
        /// <summary>
        /// Copies a field value according to the source's value type, casting both sides to the
        /// matching concrete class. Source and target must be the same kind, or the cast throws
        /// InvalidCastException. Value types with no case, such as vtNotset, copy nothing and raise
        /// no error.
        /// </summary>
        internal static void CopyValue(IFieldValue poSourceColumn, IFieldValue poTargetColumn)
        {
            FieldValueTypeEnum _valueType;
            _valueType = poSourceColumn.FieldValueType;

            switch (_valueType)
            {
                case FieldValueTypeEnum.vtString:
                    CStringValue _stringTgt;
                    _stringTgt = (CStringValue)poTargetColumn;
                    // CopyStringValue takes its target by ref, so the cast result is held in a
                    // local to pass it. The object written to is the same one the caller passed
                    // in.
                    CopyStringValue((CStringValue)poSourceColumn, ref _stringTgt);
                    poTargetColumn = _stringTgt;
                    break;
                case FieldValueTypeEnum.vtInteger:
                    CopyIntegerValue((CIntegerValue)poSourceColumn, (CIntegerValue)poTargetColumn);
                    break;
                case FieldValueTypeEnum.vtCurrency:
                    CopyCurrencyValue((CCurrencyValue)poSourceColumn, ((CCurrencyValue)poTargetColumn));
                    break;
                case FieldValueTypeEnum.vtDouble:
                    CopyDoubleValue((CDoubleValue)poSourceColumn, (CDoubleValue)poTargetColumn);
                    break;
                case FieldValueTypeEnum.vtDate:
                    CopyDateValue((CDateValue)poSourceColumn, (CDateValue)poTargetColumn);
                    break;
                case FieldValueTypeEnum.vtTime:
                    CopyTimeValue((CTimeValue)poSourceColumn, (CTimeValue)poTargetColumn);
                    break;
                case FieldValueTypeEnum.vtDateTime:
                    CopyDateTimeValue((CDateTimeValue)poSourceColumn, (CDateTimeValue)poTargetColumn);
                    break;
                case FieldValueTypeEnum.vtBool:
                    CopyBoolValue((CYesNoValue)poSourceColumn, ((CYesNoValue)poTargetColumn));
                    break;
                case FieldValueTypeEnum.vtLookup:
                    CopyLookupValue((CLookupValue)poSourceColumn, ((CLookupValue)poTargetColumn));
                    break;
                case FieldValueTypeEnum.vtPicklist:
                    CopyPicklistValue((CPickListValue)poSourceColumn, (CPickListValue)poTargetColumn);
                    break;
            }
        }
        
        /// <summary>
        /// Each copier below assigns only Value and leaves all other state of the target as it was.
        /// The string copier alone takes its target by ref.
        /// </summary>
        internal static void CopyStringValue(CStringValue poSourceColumn, ref CStringValue poTargetColumn)
        {
            poTargetColumn.Value = poSourceColumn.Value;
        }
        
        internal static void CopyIntegerValue(CIntegerValue poSourceColumn, CIntegerValue poTargetColumn)
        {
            poTargetColumn.Value = poSourceColumn.Value;
        }
        
        internal static void CopyCurrencyValue(CCurrencyValue poSourceColumn, CCurrencyValue poTargetColumn)
        {
            poTargetColumn.Value = poSourceColumn.Value;
        }
        
        internal static void CopyDoubleValue(CDoubleValue poSourceColumn, CDoubleValue poTargetColumn)
        {
            poTargetColumn.Value = poSourceColumn.Value;
        }
        
        internal static void CopyDateValue(CDateValue poSourceColumn, CDateValue poTargetColumn)
        {
            poTargetColumn.Value = poSourceColumn.Value;
        }
        
        internal static void CopyTimeValue(CTimeValue poSourceColumn, CTimeValue poTargetColumn)
        {
            poTargetColumn.Value = poSourceColumn.Value;
        }
        
        internal static void CopyDateTimeValue(CDateTimeValue poSourceColumn, CDateTimeValue poTargetColumn)
        {
            poTargetColumn.Value = poSourceColumn.Value;
        }
        
        internal static void CopyBoolValue(CYesNoValue poSourceColumn, CYesNoValue poTargetColumn)
        {
            poTargetColumn.Value = poSourceColumn.Value;
        }
        
        internal static void CopyLookupValue(CLookupValue poSourceColumn, CLookupValue poTargetColumn)
        {
            poTargetColumn.Value = poSourceColumn.Value;
        }
        
        internal static void CopyPicklistValue(CPickListValue poSourceColumn, CPickListValue poTargetColumn)
        {
            poTargetColumn.Value = poSourceColumn.Value;
        }
        
        /// <summary>
        /// Rebuilds a session from a service ticket without a login. First the ticket object is
        /// deserialized from the ticket string. The same string is then decrypted and split into
        /// key=value pairs to find the config folder. Finally the session is deserialized from the
        /// ticket plus app settings pointed at that folder. GetServiceTicket produces the matching
        /// ticket format.
        /// </summary>
        internal static CSessionContext NullSession(string psServiceTicket)
        {
            CLoadTicketArgs _loadTicketArgs = new CLoadTicketArgs();
            _loadTicketArgs.ServiceTicket = psServiceTicket;

            ISerializable _ticket = new CTicket();
            // The ticket is deserialized before the session because the session's load arguments
            // carry it (set below).
            _ticket.Deserialize(_loadTicketArgs);

            CSessionContext _session = new CSessionContext();
            CLoadSessionArgs _loadSessionArgs = new CLoadSessionArgs();
            _loadSessionArgs.AppSettings = new CAppSettings();

            CKeyValueList _list = new CKeyValueList();
            // GetServiceTicket encrypts with this same EncryptDecrypt call, key and IV, and the
            // same call here gives the plain text back. Pairs are split on "|" and "=". Example:
            // "configfolder=C:\cfg|configfile=C:\cfg\multi-user.gdx" yields configfolder = C:\cfg.
            _list.Load(modSecurity.EncryptDecrypt(psServiceTicket, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER"), "|", "=");

            // The folder is set on the app settings before they are handed to the session
            // deserializer below. Changing the ticket key name "configfolder" here or in
            // GetServiceTicket alone would leave this empty.
            _loadSessionArgs.AppSettings.ConfigFolder = _list.GetValue("configfolder");

            _loadSessionArgs.Ticket = (CTicket)_ticket;
            ((ISerializable)_session).Deserialize(_loadSessionArgs);

            return _session;
        }

        /// <summary>
        /// Collapses typed-document codes. Any code at or above dmsDocType becomes dmsDocument, and
        /// any code at or below -dmsDocType becomes -dmsDocument. All other codes are returned
        /// unchanged. Example: dmsDocType+5 gives dmsDocument, -(dmsDocType+5) gives -dmsDocument,
        /// and dmsTag stays dmsTag.
        /// </summary>
        internal static int GetBaseEntityTypeCode(int plEntityTypeCode)
        {
            int _result = 0;
            if (plEntityTypeCode >= (int)EntityTypeCodeEnum.dmsDocType)
            {
                _result = (int)EntityTypeCodeEnum.dmsDocument;
            }
            else if(plEntityTypeCode <= -(int)EntityTypeCodeEnum.dmsDocType)
            {
                  _result = -(int)EntityTypeCodeEnum.dmsDocument;
            }
            else
            {
                _result = plEntityTypeCode;
            }

            return _result;
        }
        
        /// <summary>
        /// Trims the name and, when it then starts with "[", drops that first character and the
        /// last character. Null or empty input is returned as it is. Examples: " [tblX] " gives
        /// "tblX", "tblX" gives "tblX", and "[" gives "".
        /// </summary>
        internal static string GetVirtualEntitySchemaName(string psEntitySchemaName)
        {
            if (string.IsNullOrEmpty(psEntitySchemaName))
            {
                return psEntitySchemaName;
            }
            string _result = string.Empty;
            _result = psEntitySchemaName.Trim();
            if (_result.Substring(0, 1) == "[")
            {
                _result = _result.Substring(1);
                // A lone "[" leaves nothing after the first Substring, so this returns the empty
                // string; Substring(0, -1) would otherwise throw.
                if (_result.Length == 0)
                {
                    return _result;
                }
                else
                {
                    return _result.Substring(0, _result.Length - 1);
                }
                
            }
            else
            {
                return _result;
            }
        }
		
        /// <summary>
        /// Reads the multi-user config file path from the registry value stored for the given
        /// config folder. An empty result is reported through modErrorHandling.RaiseError with
        /// DMS_SDK_ERR_NO_KEY_FOUND_IN_REGISTRY.
        /// </summary>
        internal static string GetMultiuserConfigFile(string psConfigFolderPath)
        {
            string _psMULTIUSERConfigFilePath = string.Empty;

            CRegistry _oRegistry = new CRegistry();

            _psMULTIUSERConfigFilePath = _oRegistry.GetValueForKey(RegKeysEnum.drkMultiuserConfigFilePath, psConfigFolderPath);


            if(string.IsNullOrEmpty(_psMULTIUSERConfigFilePath))
            {
                modErrorHandling.RaiseError((int)DMSSDKErrors.DMS_SDK_ERR_NO_KEY_FOUND_IN_REGISTRY, "GetMultiuserConfigFile");
                return _psMULTIUSERConfigFilePath;
            }

            return _psMULTIUSERConfigFilePath;
        }

        /// <summary>
        /// Builds the plain-text ticket "configfolder=&lt;folder&gt;|configfile=&lt;path&gt;" and
        /// returns it encrypted. When the folder has no multi-user.gdx, a connection file is
        /// written from the connector to a new temp file and that path goes in the ticket.
        /// Otherwise the existing file's path is used. NullSession reverses this.
        /// </summary>
        internal static string GetServiceTicket(string psConfigFolder, CDBConnector poDBConnector)
        {
            string psPlainTextTicket = "configfolder=" + psConfigFolder + "|";

            // IgnoreAndContinue makes the existence check return a result instead of raising when
            // the file is missing.
            if(!basFileManagement.CheckIfFileExists(psConfigFolder + "\\multi-user.gdx", FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue))
            {
                // The empty path makes SaveConfiFile create a temp file. A null connector makes it
                // return "", so the ticket would end with "configfile=".
                psPlainTextTicket += "configfile=" + SaveConfiFile("", poDBConnector);
            }
            else
            {
                psPlainTextTicket += "configfile=" + psConfigFolder + "\\multi-user.gdx";
            }

            // The key and IV must match those in NullSession. Changing either one stops tickets
            // made with the old values from decrypting there.
            return modSecurity.EncryptDecrypt(psPlainTextTicket, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER");
        }
        
        /// <summary>
        /// Writes the connector's settings as newline-separated key=value lines and stores them
        /// through EncryptLocationDQS. A null connector returns "" and writes nothing. An empty
        /// path writes to a new temp file; otherwise any existing file at that path is deleted
        /// first and then written. Returns the path that was written.
        /// </summary>
        internal static string SaveConfiFile(string psFilePath, CDBConnector poDBConnector)
        {
            string _psTempFile = string.Empty;
            string _psMsg = string.Empty;
            string _psCr = string.Empty;

            if (poDBConnector == null)
            {
                return _psTempFile;
            }

            // Enum settings are written as their integer values, so reading them back depends on
            // those enum numbers staying the same.
            _psMsg +=  "dbtype="            + (int)poDBConnector.DBType                                             + Environment.NewLine;
            _psMsg +=  "dbusername="        + poDBConnector.UserName                                                + Environment.NewLine;
            // The password gets its own EncryptDocumentPassword step before the whole text is
            // encrypted again when written.
            _psMsg +=  "dbpassword="        + modEncryptDecryptDocument.EncryptDocumentPassword(poDBConnector.Password)          + Environment.NewLine;
            _psMsg +=  "protocol="          + (int)poDBConnector.NetworkProtocol                                    + Environment.NewLine;

            _psMsg +=  "port="              + poDBConnector.Port                                                    + Environment.NewLine;
            _psMsg +=  "dblocation="        + poDBConnector.RelativeDBLocation                                      + Environment.NewLine;
            _psMsg +=  "dbname="            + poDBConnector.DBName                                                  + Environment.NewLine;
            _psMsg +=  "auth_mode="         + (int)poDBConnector.AuthenticationMode                                 + Environment.NewLine;

            _psMsg +=  "dbversion="         + poDBConnector.DBVersion                                               + Environment.NewLine;
            _psMsg +=  "dbattributes="      + poDBConnector.DBAttributeMask.ToString()                              + Environment.NewLine;
            // True is written as -1 and false as 0. This last line has no trailing newline.
            _psMsg +=  "isassociated="      + (poDBConnector.IsAssociated ? -1 : 0);

            if (String.IsNullOrEmpty(psFilePath))
            {
                _psTempFile = basFileManagement.CreateTempFile();
            }
            else
            {
                // The old file is removed before EncryptLocationDQS writes to the same path.
                if (basFileManagement.CheckIfFileExists(psFilePath, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue))
                {
                    basFileManagement.DeleteFileW(psFilePath, FileAttribute.Normal);
                }

                _psTempFile = psFilePath;
            }

            basRegEncrypt.EncryptLocationDQS(_psMsg, _psTempFile);

            return _psTempFile;
        }
        
        /// <summary>
        /// Returns whatever the query's own Prepare reports for this database.
        /// </summary>
        internal static bool PrepareQuery(IDB poDB, CQuery poQuery)
        {
            return poQuery.Prepare(poDB);
        }
		
        /// <summary>
        /// Returns one CGenericCache per session and database kind: master databases use key
        /// MASTER_DB_CACHE, all others DATA_DB_CACHE. The first call on a session creates the cache
        /// and registers it. Later calls on the same session get the same instance back, so data
        /// put in it persists for that session.
        /// </summary>
        internal static CGenericCache GetDBCache(IDB poDB)
        {
            CGenericCache _theCache = null;

            string _psCacheKey = String.Empty;
            ICacheItem _oCacheItem = null;
            
            if(poDB is CMasterDB)
            {
                _psCacheKey = "MASTER_DB_CACHE";
            }
            else
            {
                _psCacheKey = "DATA_DB_CACHE";
            }

            ICache _oCurrentSession = poDB.Session;

            if (_oCurrentSession.Exist(_psCacheKey))
            {
                _theCache = (CGenericCache)_oCurrentSession.GetCacheItem(_psCacheKey);
            }
            else
            {
                _theCache = new CGenericCache();

                _oCacheItem = (ICacheItem)_theCache;
                // The key is set before Add because the session finds items by this same key
                // through Exist and GetCacheItem above.
                _oCacheItem.Key = _psCacheKey;
                _oCurrentSession.Add(_oCacheItem);
            }

            return _theCache;
        }

        /// <summary>
        /// Runs the inactivity sweep. It reads the global InactivityTimeout policy in minutes and
        /// the per-application timeouts from the config folder. It raises an error when more than
        /// 35 applications are configured. When neither the global timeout nor any application
        /// timeout is positive, it returns 0 without calling the database. Otherwise
        /// RMSPDeleteInactiveUser runs with both settings, and its result is logged and returned.
        /// </summary>
        internal static int DisconnectInActiveUsers(object poSender, CPolicyManagementService poPolicyMgrSrv, CMasterDB poMasterDB, ErrorModeEnum peErrorMode)
        {
            modGeneral.Log(LogHelper.LogType.overview, null, null, "BEGIN");

            // The policy value is converted with Convert.ToInt32, so a non-numeric policy value
            // throws FormatException here.
            int _iTimeoutMinutes = Convert.ToInt32(poPolicyMgrSrv.PolicyValue(PolicyEnum.pInactivityTimeout));

            modGeneral.Log(LogHelper.LogType.verbose, null, null, string.Format("User={0}|InactivityTimeout={1}", new string[] { poMasterDB.Session.WhoAmI.UserName, _iTimeoutMinutes.ToString() }));

            CDeleteInactiveUserArg _deleteInactiveUserArg = default(CDeleteInactiveUserArg);
            _deleteInactiveUserArg = new CDeleteInactiveUserArg();
            _deleteInactiveUserArg.miTimeoutLimit = _iTimeoutMinutes;
            // Reading the file can itself raise errors: empty file, missing appname, a timeout
            // under 5 minutes, or a fatal parse error. Those errors leave this method before
            // anything is logged or run.
            _deleteInactiveUserArg.InactivityTimeouts = ReadInactivityTimeOutConfig(poMasterDB.Session.ConfigFolder);

            modGeneral.Log(LogHelper.LogType.verbose, null, null, string.Format("User={0}|AppSpecificInactivityTimeout={1}", poMasterDB.Session.WhoAmI.UserName, _deleteInactiveUserArg.InactivityTimeouts.Count));

            // Up to 35 entries pass. At 36 the error code is logged first and then raised through
            // RaiseError.
            if (_deleteInactiveUserArg.InactivityTimeouts.Count > 35)
            {
                modGeneral.Log(LogHelper.LogType.verbose, null, null,
                    string.Format("User={0}|Error={1}-ERR_MORE_THAN_35_APPS_CONFIGURED_FOR_INACTIVITY_TIMEOUT"
                    , poMasterDB.Session.WhoAmI.UserName
                    ,((int)DMSSDKErrors.DMS_SDK_ERR_MORE_THAN_35_APPS_CONFIGURED_FOR_INACTIVITY_TIMEOUT).ToString()));

                modErrorHandling.RaiseError((int)DMSSDKErrors.DMS_SDK_ERR_MORE_THAN_35_APPS_CONFIGURED_FOR_INACTIVITY_TIMEOUT, "DisconnectInActiveUsers");
            }

            // Only a positive application timeout counts. An application listed with 0 is still
            // passed to the stored procedure, but on its own it does not trigger the sweep.
            bool _timoutSettingFoundForApps = false;
            foreach (KeyValuePair<string, int> _appTimeout in _deleteInactiveUserArg.InactivityTimeouts)
            {
                if (_appTimeout.Value > 0)
                {
                    _timoutSettingFoundForApps = true;
                    break;
                }
            }

            // Examples: global 0 with apps {A:0} returns 0 without a call. Global 0 with {A:10},
            // or global 30 with no file, runs the procedure.
            if(_timoutSettingFoundForApps == false && _iTimeoutMinutes <= 0)
            {
                return 0;
            }

            int plResult = ((IPersistContext)poMasterDB).Adaptor().ExecuteStoredProcedure(poMasterDB, (int)DMSSPEnum.RMSPDeleteInactiveUser, poSender, _deleteInactiveUserArg);

            modGeneral.Log(LogHelper.LogType.verbose, null, null, string.Format("User={0}|DisconnectInActiveUsers-Result={1}", poMasterDB.Session.WhoAmI.UserName, plResult.ToString()));
            modGeneral.Log(LogHelper.LogType.overview, null, null, "END");

            return plResult;
        }
        
        /// <summary>
        /// Same sweep as above, with ErrorModeEnum.ThrowException passed.
        /// </summary>
        internal static int DisconnectInActiveUsers(object poSender, CPolicyManagementService poPolicyMgrSrv, CMasterDB poMasterDB)
        {
            return DisconnectInActiveUsers(poSender, poPolicyMgrSrv, poMasterDB, ErrorModeEnum.ThrowException);
        }

        /// <summary>
        /// Sweeps for a single application with an explicit timeout. A timeout of zero or less
        /// returns 0 without a database call. Otherwise the procedure receives this application
        /// name and limit as its only per-application timeout.
        /// </summary>
        internal static int DisconnectInActiveUsers(object poSender, string psAppName, int piTimeOutMinutes, CMasterDB poMasterDB, ErrorModeEnum peErrorMode)
        {
            if(piTimeOutMinutes <= 0)
            {
                return 0;
            }


            CDeleteInactiveUserArg _deleteInactiveUserArg = default(CDeleteInactiveUserArg);
            _deleteInactiveUserArg = new CDeleteInactiveUserArg();
            _deleteInactiveUserArg.miTimeoutLimit = piTimeOutMinutes;
            _deleteInactiveUserArg.msAppName = psAppName;
            _deleteInactiveUserArg.InactivityTimeouts = new Dictionary<string, int> { { psAppName, piTimeOutMinutes } };

            return ((IPersistContext)poMasterDB).Adaptor().ExecuteStoredProcedure(poMasterDB, (int)DMSSPEnum.RMSPDeleteInactiveUser, poSender, _deleteInactiveUserArg);
        }

        /// <summary>
        /// Parses &lt;config folder&gt;\inactivity-timeouts.config. Every element named
        /// inactivitytimeout (in any case) that has attributes adds appname -&gt; timeoutminutes to
        /// the dictionary. A missing file gives an empty dictionary. A file with no content raises
        /// DMS_SDK_ERR_INACTIVITY_TIMEOUT_CONFIG_FILE_HAS_NO_CONTENTS. An example element:
        /// &lt;inactivitytimeout appname="Scanner" timeoutminutes="15"/&gt;.
        /// </summary>
        internal static Dictionary<string, int> ReadInactivityTimeOutConfig(string psConfigFolder)
        {
            Dictionary<string, int> _inactivitieTimeouts = new Dictionary<string, int>();

            // The path is joined with a backslash, so psConfigFolder is expected without a
            // trailing separator; one would give a doubled separator.
            string _psInactivityTimeoutFile = string.Format("{0}\\inactivity-timeouts.config", psConfigFolder);

            if (System.IO.File.Exists(_psInactivityTimeoutFile) == false)
            {
                return _inactivitieTimeouts;
            }
            
            string _fileContents = System.IO.File.ReadAllText(_psInactivityTimeoutFile);
            if (_fileContents.Length == 0)
            {
                modErrorHandling.RaiseError((int)DMSSDKErrors.DMS_SDK_ERR_INACTIVITY_TIMEOUT_CONFIG_FILE_HAS_NO_CONTENTS, "ReadInactivityTimeOutConfig");
            }

            XmlTextReader _xmlReader = null;

            try
            {
                _xmlReader = new XmlTextReader(_psInactivityTimeoutFile);
                // With XmlResolver null, the reader does not load external resources, such as a
                // DTD, that the file refers to.
                _xmlReader.XmlResolver = null;

                while (_xmlReader.Read())
                {
                    // Elements with the right name but no attributes are skipped entirely and add
                    // nothing.
                    if(_xmlReader.NodeType == XmlNodeType.Element && _xmlReader.Name.ToLower() == "inactivitytimeout" && _xmlReader.HasAttributes)
                    {
                        string _appName = string.Empty;
                        int _appSpecificInactivityTimeout = 0;

                        // Attribute names are matched in any case and unknown attributes are
                        // ignored. A missing timeoutminutes leaves 0. Non-numeric minutes make
                        // Convert.ToInt32 throw, and the general catch below reports that as
                        // DMS_SDK_ERR_FATAL_EXCEPTION.
                        while(_xmlReader.MoveToNextAttribute())
                        {
                            switch(_xmlReader.Name.ToLower())
                            {
                                case "appname":
                                    _appName = _xmlReader.Value;
                                    break;
                                case "timeoutminutes":
                                    _appSpecificInactivityTimeout = Convert.ToInt32(_xmlReader.Value);
                                    break;
                            }
                        }

                        if(string.IsNullOrEmpty(_appName))
                        {
                            modErrorHandling.RaiseError((int)DMSSDKErrors.DMS_SDK_ERR_APPNAME_FOR_INACTIVITY_TIMEOUT_CONFIG_NOT_FOUND, "ReadInactivityTimeOutConfig");
                        }
                        else if(_appSpecificInactivityTimeout > 0 && _appSpecificInactivityTimeout < 5)
                        {
                            modErrorHandling.RaiseError((int)DMSSDKErrors.DMS_SDK_ERR_APP_SPECIFIC_INACTIVITY_TIMEOUT_IS_LESS_THAN_5_MINUTES, "ReadInactivityTimeOutConfig");
                        }

                        // Dictionary.Add throws ArgumentException on a repeated appname, which the
                        // general catch reports as fatal. The default comparer is case-sensitive,
                        // so "App" and "app" are two separate entries.
                        _inactivitieTimeouts.Add(_appName, _appSpecificInactivityTimeout);
                    }
                }
            }
            catch (idmsException)
            {
                // An idmsException passes on unchanged with its original error code. Every other
                // exception type goes to the catch below.
                throw;
            }
            catch (Exception)
            {
                // Any other failure, such as malformed XML, a non-numeric value or a repeated key,
                // becomes DMS_SDK_ERR_FATAL_EXCEPTION, and its original details are not passed on.
                modErrorHandling.RaiseError((int)DMSSDKErrors.DMS_SDK_ERR_FATAL_EXCEPTION, "ReadInactivityTimeOutConfig");
            }
            finally
            {
                // The reader is closed on every path, including after an error is raised inside
                // the loop.
                if (_xmlReader != null)
                {
                    _xmlReader.Close();
                }
            }

            return _inactivitieTimeouts;
        }

        #region Session Cache
        /// <summary>
        /// Only the key "ccalloutmanager" (in any case) is handled; any other key returns null. The
        /// first request builds a callout manager on the session's master database, refreshes it,
        /// adds it to the cache and reads it back by that key. Later requests return the cached
        /// one. poSessionCache must be a CSessionContext for the cast on the creating path.
        /// </summary>
        internal static ICacheItem GetFromSessionCache(ICache poSessionCache, string psKey)
        {
            ICacheItem _item = null;

            CSessionContext _sessionCache = null;

            if (psKey.ToLower() == "ccalloutmanager")
            {
                if (poSessionCache.Exist("ccalloutmanager"))
                {
                    _item = poSessionCache.GetCacheItem("ccalloutmanager");
                }
                else
                {
                    CCalloutManager _calloutMgr = null;
                    _calloutMgr = new CCalloutManager();

                    _sessionCache = (CSessionContext)poSessionCache;
                    _calloutMgr.MasterDB = _sessionCache.MasterDB;
                    // Refresh runs before the manager is cached, so the first caller never gets an
                    // unrefreshed manager.
                    _calloutMgr.Refresh();
                    poSessionCache.Add((ICacheItem)_calloutMgr);
                    _item = poSessionCache.GetCacheItem("ccalloutmanager");
                }
            }
            return _item;
        }
        #endregion

        #region Core entity Helper methods

        /// <summary>
        /// Maps a storage field type to a new, empty field object of the matching class. Types with
        /// no branch, such as ftUnknown, return null, so callers must check for null.
        /// </summary>
        internal static IField CreateNewField(DBFieldTypeEnum peFieldType)
        {
            IField _newField = null;
            if (peFieldType == DBFieldTypeEnum.ftInteger)
            {
                _newField = new CFieldInteger();
            }
            else if (peFieldType == DBFieldTypeEnum.ftCurrency)
            {
                _newField = new CFieldCurrency();
            }
            else if (peFieldType == DBFieldTypeEnum.ftDouble)
            {
                _newField = new CFieldDouble();
            }
            else if (peFieldType == DBFieldTypeEnum.ftDate)
            {
                _newField = new CFieldDate();
            }
            else if (peFieldType == DBFieldTypeEnum.ftTime)
            {
                _newField = new CFieldTime();
            }
            else if (peFieldType == DBFieldTypeEnum.ftDateTime)
            {
                _newField = new CFieldDateTime();
            }
            else if (peFieldType == DBFieldTypeEnum.ftYesNo)
            {
                _newField = new CFieldYesNo();
            }
            else if (peFieldType == DBFieldTypeEnum.ftSmallText)
            {
                _newField = new CFieldSmallText();
            }
            else if (peFieldType == DBFieldTypeEnum.ftLargeText)
            {
                _newField = new CFieldLargeText();
            }
            else if (peFieldType == DBFieldTypeEnum.ftPicklist)
            {
                _newField = new CFieldPicklist() as IField;
            }
            else if (peFieldType == DBFieldTypeEnum.ftBitMask)
            {
                _newField = new CFieldBitMask() as IField;
            }
            else if (peFieldType == DBFieldTypeEnum.ftIdentity)
            {
                _newField = new CFieldIdentity() as IField;
            }
            else if (peFieldType == DBFieldTypeEnum.ftLookup)
            {
                _newField = new CFieldLookup();
            }
            else if (peFieldType == DBFieldTypeEnum.ftOwner)
            {
                _newField = new CFieldOwner();
            }
            else if (peFieldType == DBFieldTypeEnum.ftCreator)
            {
                _newField = new CFieldCreator();
            }
            else if (peFieldType == DBFieldTypeEnum.ftEditor)
            {
                _newField = new CFieldEditor();
            }
            else if (peFieldType == DBFieldTypeEnum.ftEnumerator)
            {
                _newField = new CFieldEnumerator();
            }

            return _newField;
        }
		
        /// <summary>
        /// Builds a query column descriptor. Alias, position and column id default to "", 0 and ""
        /// when left out.
        /// </summary>
        internal static CColumn AddQueryColumn(string psColumnName, FieldValueTypeEnum peColumnValueType, string psEntityName,
                                                    String psAlias = "", int plPosition = 0, string psColumnID = "")
        {
            return new CColumn()
            {
                ColumnName = psColumnName,
                DataType = peColumnValueType,
                EntityName = psEntityName,
                Alias = psAlias,
                Position = plPosition,
                ColumnID = psColumnID
            };
        }
		
        /// <summary>
        /// Maps a storage field type to the value type a query column returns. Every integer-backed
        /// kind (lookup, owner, creator, editor, identity, enumerator, bitmask) becomes vtInteger,
        /// and both text sizes become vtString. Unlisted types return vtNotset. The mapping must
        /// stay in step with the value types that CopyValue handles.
        /// </summary>
        internal static FieldValueTypeEnum GetQueryColumnValueDataType(DBFieldTypeEnum peFieldDataType)
        {
            FieldValueTypeEnum _peColumnValueType = FieldValueTypeEnum.vtNotset;

            switch (peFieldDataType)
            {
                case DBFieldTypeEnum.ftInteger:
                case DBFieldTypeEnum.ftLookup:
                case DBFieldTypeEnum.ftCreator:
                case DBFieldTypeEnum.ftOwner:
                case DBFieldTypeEnum.ftEditor:
                case DBFieldTypeEnum.ftIdentity:
                case DBFieldTypeEnum.ftEnumerator:
                case DBFieldTypeEnum.ftBitMask:
                    _peColumnValueType = FieldValueTypeEnum.vtInteger;
                    break;
                case DBFieldTypeEnum.ftCurrency:
                    _peColumnValueType = FieldValueTypeEnum.vtCurrency;
                    break;
                case DBFieldTypeEnum.ftDouble:
                    _peColumnValueType = FieldValueTypeEnum.vtDouble;
                    break;
                case DBFieldTypeEnum.ftDate:
                    _peColumnValueType = FieldValueTypeEnum.vtDate;
                    break;
                case DBFieldTypeEnum.ftTime:
                    _peColumnValueType = FieldValueTypeEnum.vtTime;
                    break;
                case DBFieldTypeEnum.ftDateTime:
                    _peColumnValueType = FieldValueTypeEnum.vtDateTime;
                    break;
                case DBFieldTypeEnum.ftYesNo:
                    _peColumnValueType = FieldValueTypeEnum.vtBool;
                    break;
                case DBFieldTypeEnum.ftPicklist:
                    _peColumnValueType = FieldValueTypeEnum.vtPicklist;
                    break;
                case DBFieldTypeEnum.ftSmallText:
                case DBFieldTypeEnum.ftLargeText:
                    _peColumnValueType = FieldValueTypeEnum.vtString;
                    break;
            }

            return _peColumnValueType;
        }

        /// <summary>
        /// Maps a callout event name, matched in any case, to the callout event enum. Unrecognised
        /// names give Unknown, and a null name throws NullReferenceException at ToLower. The short
        /// form "changedocstate" maps to the enum's ChangeDocumentState members. Example:
        /// "AfterDelete" gives AfterDelete.
        /// </summary>
        internal static Renrato.Dms.CalloutBase.CalloutEventTypeEnum GetCalloutTypeFromString(string psCalloutType)
        {
            Renrato.Dms.CalloutBase.CalloutEventTypeEnum _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.Unknown;
            switch (psCalloutType.ToLower())
            {
                case "beforecreate":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.BeforeCreate;
                    break;
                case "beforeassign":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.BeforeAssign;
                    break;
                case "beforeupdate":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.BeforeUpdate;
                    break;
                case "beforedelete":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.BeforeDelete;
                    break;
                case "beforesettype":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.BeforeSetType;
                    break;
                case "beforelink":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.BeforeLink;
                    break;
                case "beforeunlink":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.BeforeUnlink;
                    break;
                case "beforechangedocstate":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.BeforeChangeDocumentState;
                    break;
                case "beforeaddrelateddoclink":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.BeforeAddRelatedDocLink;
                    break;
                case "beforeremoverelateddoclink":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.BeforeRemoveRelatedDocLink;
                    break;
                case "aftercreate":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.AfterCreate;
                    break;
                case "afterassign":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.AfterAssign;
                    break;
                case "afterupdate":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.AfterUpdate;
                    break;
                case "afterdelete":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.AfterDelete;
                    break;
                case "aftersettype":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.AfterSetType;
                    break;
                case "afterlink":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.AfterLink;
                    break;
                case "afterunlink":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.AfterUnlink;
                    break;
                case "afterchangedocstate":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.AfterChangeDocumentState;
                    break;
                case "afteraddrelateddoclink":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.AfterAddRelatedDocLink;
                    break;
                case "afterremoverelateddoclink":
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.AfterRemoveRelatedDocLink;
                    break;
                default:
                    _calloutEvent = Renrato.Dms.CalloutBase.CalloutEventTypeEnum.Unknown;
                    break;
            }
            return _calloutEvent;
        }
        /// <summary>
        /// Uses the same band as CheckIfEntityExists, RetriveEntity and GetEntityTypeFromETC:
        /// dmsDataList inclusive up to dmsDocType exclusive.
        /// </summary>
        internal static bool IsCustomDataList(int plEntityTypeCode)
        {
            return (plEntityTypeCode >= (int)EntityTypeCodeEnum.dmsDataList  && plEntityTypeCode < (int)EntityTypeCodeEnum.dmsDocType);
        }

        /// <summary>
        /// Maps an entity type code to the callout entity type. The tests run in order: exact codes
        /// first, then the data-list band, then typed documents at or above dmsDocType, then drafts
        /// at or below -dmsDocType. -dmsDocument and every draft code give DraftDocumentFile, and
        /// plain dmsDocument gives UntypedDocumentFile. Codes with no match give Unknown.
        /// </summary>
        internal static Renrato.Dms.CalloutBase.CalloutEntityTypeEnum GetEntityTypeFromETC(int plEntityTypeCode)
        {
            Renrato.Dms.CalloutBase.CalloutEntityTypeEnum _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.Unknown;

            EntityTypeCodeEnum _typeCode = (EntityTypeCodeEnum)plEntityTypeCode;
            if (_typeCode == EntityTypeCodeEnum.dmsDocument)
            {
                _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.UntypedDocumentFile;
            }
            else if (plEntityTypeCode == -(int)EntityTypeCodeEnum.dmsDocument)
            {
                _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.DraftDocumentFile;
            }
            else if (_typeCode == EntityTypeCodeEnum.dmsVirtualFolder)
            {
                _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.Folder;
            }
            else if (_typeCode == EntityTypeCodeEnum.dmsTag)
            {
                _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.Tag;
            }
            else if (_typeCode == EntityTypeCodeEnum.dmsAnnotation)
            {
                _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.Annotation;
            }
            else if (_typeCode == EntityTypeCodeEnum.dmsSecurityLabel)
            {
                _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.SecurityLabel;
            }
            else if (plEntityTypeCode >= (int)EntityTypeCodeEnum.dmsDataList && plEntityTypeCode < (int)EntityTypeCodeEnum.dmsDocType)
            {
                _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.DataList;
            }
            else if (plEntityTypeCode >= (int)EntityTypeCodeEnum.dmsDocType)
            {
                _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.TypedDocumentFile;
            }
            else if (plEntityTypeCode <= -(int)EntityTypeCodeEnum.dmsDocType)
            {
                _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.DraftDocumentFile;
            }
            else
            {
                _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.Unknown;
            }

            return _entityType;
        }
        /// <summary>
        /// Maps an entity type name, matched in any case, to the callout entity type. "stack" and
        /// "datalist" are the same, and so are "archivestack" and "archivedatalist". "document"
        /// gives the general DocumentFile, which is separate from the typed, untyped and draft
        /// kinds. A null name throws at ToLower.
        /// </summary>
        internal static Renrato.Dms.CalloutBase.CalloutEntityTypeEnum GetEntityTypeFromString(string psEntityType)
        {
            Renrato.Dms.CalloutBase.CalloutEntityTypeEnum _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.Unknown;

            switch (psEntityType.ToLower())
            {
                case "document":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.DocumentFile;
                    break;
                case "stack":
                case "datalist":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.DataList;
                    break;
                case "folder":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.Folder;
                    break;
                case "tag":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.Tag;
                    break;
                case "annotation":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.Annotation;
                    break;
                case "securitylabel":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.SecurityLabel;
                    break;
                case "archivestack":
                case "archivedatalist":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.ArchiveDataList;
                    break;
                case "archivedocument":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.ArchiveDocumentFile;
                    break;
                case "draftdocument":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.DraftDocumentFile;
                    break;
                case "typeddocument":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.TypedDocumentFile;
                    break;
                case "untypeddocument":
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.UntypedDocumentFile;
                    break;		
                default:
                    _entityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.Unknown;
                    break;
            }

            return _entityType;
        }

        /// <summary>
        /// Returns true when at least one row matches the filter. psFilter is a template that
        /// Sprintf fills with psIndexKey before DataTable.Select runs it. A null or empty table
        /// returns false before any filtering. A filter expression that Select cannot parse or
        /// evaluate throws from Select.
        /// </summary>
        internal static bool CheckIfObjectExists(string psFilter, string psIndexKey, DataTable poRS, ErrorModeEnum peErrorMode)
        {
            if (poRS == null)
            {
                return false;
            }

            if (poRS.Rows.Count == 0)
            {
                return false;
            }
             
            DataRow[] _rsResults = poRS.Select(modErrorHandling.Sprintf(psFilter, new string[]{ psIndexKey }));
            
            if (_rsResults == null || _rsResults.Length == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when a row exists at zero-based position piIndex, meaning Count is at least
        /// piIndex + 1. Example: with 3 rows, index 2 gives true and index 3 gives false. A
        /// negative index gives true whenever the table has rows.
        /// </summary>
        internal static bool CheckIfObjectExists(int piIndex, DataTable poRS, ErrorModeEnum peErrorMode)
        {
            if (poRS == null)
            {
                return false;
            }

            if (poRS.Rows.Count == 0)
            {
                return false;
            }

            if(poRS.Rows.Count < piIndex + 1)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same filter check as above, with IgnoreAndContinue passed.
        /// </summary>
        internal static bool CheckIfObjectExists(string psFilter, string psIndexKey, DataTable poRS)
        {
            return CheckIfObjectExists(psFilter, psIndexKey, poRS, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// Same index check as above, with IgnoreAndContinue passed.
        /// </summary>
        internal static bool CheckIfObjectExists(int piIndexKey, DataTable poRS)
        {
            return CheckIfObjectExists(piIndexKey, poRS, ErrorModeEnum.IgnoreAndContinue);
        }
        /// <summary>
        /// Maps a licence type to an access type. Full-access licences, add-on included, give
        /// atFullAccess. The view-only kinds and the unset value 0 give atViewOnly. Any other
        /// licence type gives atDefault.
        /// </summary>
        internal static AccessTypeEnum GetAllocatedAccessType(LicenseTypeEnum peAllotedLicenseType)
        {
            AccessTypeEnum _peAllocatedAccessType = AccessTypeEnum.atDefault;
            if (peAllotedLicenseType == LicenseTypeEnum.ltAddonFullaccess || peAllotedLicenseType == LicenseTypeEnum.ltFullaccess)
            {
                _peAllocatedAccessType = AccessTypeEnum.atFullAccess;
            }
            else if (peAllotedLicenseType == LicenseTypeEnum.ltAddOnViewOnly || peAllotedLicenseType == LicenseTypeEnum.ltNormalAsViewOnly || peAllotedLicenseType == LicenseTypeEnum.ltViewOnly || peAllotedLicenseType == (LicenseTypeEnum)0)
            {
                _peAllocatedAccessType = AccessTypeEnum.atViewOnly;
            }

            return _peAllocatedAccessType;
        }
        /// <summary>
        /// Returns the SQL infix text for a condition operator, with spaces on both sides so it can
        /// go between operands. Contains gives LIKE and does-not-contain gives NOT LIKE, without
        /// adding wildcards. Begins/ends-with, their negatives and unlisted operators give an empty
        /// string.
        /// </summary>
        internal static string ConditionOperatorToString(ConditionOperatorEnum peConditionOperator)
        {
            string _psOperatorSyn = String.Empty;
            if (peConditionOperator == ConditionOperatorEnum.dcoEqualto)
            {
                _psOperatorSyn = " = ";
            }
            else if (peConditionOperator == ConditionOperatorEnum.dconotequalto)
            {
                _psOperatorSyn = " <> ";
            }
            else if (peConditionOperator == ConditionOperatorEnum.dcoLessThan)
            {
                _psOperatorSyn = " < ";
            }
            else if (peConditionOperator == ConditionOperatorEnum.dcoGreaterThan)
            {
                _psOperatorSyn = " > ";
            }
            else if (peConditionOperator == ConditionOperatorEnum.dcoLessThanEqualTo)
            {
                _psOperatorSyn = " <= ";
            }
            else if (peConditionOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo)
            {
                _psOperatorSyn = " >= ";
            }
            else if (peConditionOperator == ConditionOperatorEnum.dcoBeginsWith || peConditionOperator == ConditionOperatorEnum.dcoEndsWith)
            {
            }
            else if (peConditionOperator == ConditionOperatorEnum.dcoContains)
            {
                _psOperatorSyn = " LIKE ";
            }
            else if (peConditionOperator == ConditionOperatorEnum.dcoDoesNotBeginWith || peConditionOperator == ConditionOperatorEnum.dcoDoesNotEndWith)
            {
            }
            else if (peConditionOperator == ConditionOperatorEnum.dcoDoesNotContain)
            {
                _psOperatorSyn = " NOT LIKE ";
            }
            else if (peConditionOperator == ConditionOperatorEnum.dcoIn)
            {
                _psOperatorSyn = " IN ";
            }

            return _psOperatorSyn;
        }
        /// <summary>
        /// Builds a document image list over tblDocVersions for every version whose DocumentID is
        /// in psDraftVersions. The whole comma list, for example "10,11", is one string constant
        /// used with the IN operator. The list is initialised and given the query as its filter; no
        /// load call is made here.
        /// </summary>
        internal static CDocImageList DraftAndPublishedVersions(IPersistContext poPersistCtx, string psDraftVersions)
        {
            CQuery _query = new CQuery();

            _query.EntityName = "tblDocVersions";
            _query.ColumnSet = ColumnSetEnum.csAll;
            _query.MaxRows = -1;

            _query.Criteria = new ConditionExpression();
            _query.Criteria.Conditions.Add(AddCondition("DocumentID", ConditionOperatorEnum.dcoIn, psDraftVersions, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));

            CDocImageList _docImgMgr = new CDocImageList();
            ((IObjectRepository)_docImgMgr).Init(poPersistCtx, DependencyTypeEnum.dmtDefaultList, 0, true, "");
            ((IObjectRepository)_docImgMgr).Filter = (IQuery)_query;

            return _docImgMgr;
        }

        /// <summary>
        /// Takes two parallel comma lists, where the id at each position belongs with the entity
        /// type code at the same position. For each pair it deletes that row from the entity's
        /// table by primary key, one statement per pair. Pairs with code "0" or a non-numeric id
        /// are skipped. The method always returns true. Example: ids "5,6" with codes "0,1234"
        /// deletes only row 6 from the entity with code 1234.
        /// </summary>
        internal static bool DeleteFromDocTypeTables(IPersistContext poPersistCtx, string psID, string psEntityTypeCode)
        {
            IDB _poDB = (IDB)poPersistCtx;

            // Split keeps empty entries, so "5,,6" gives three positions and the empty one fails
            // TryParse and is skipped. A code list shorter than the id list makes the index below
            // throw IndexOutOfRangeException.
            string[] _psOIDArray = psID.Split(new char[] { ',' });
            string[] _psETCArray = psEntityTypeCode.Split(new char[] { ',' });

            CPassThroughQuery _query = new CPassThroughQuery();

            int _lLBound = _psOIDArray.GetLowerBound(0);
            int _lUBound = _psOIDArray.GetUpperBound(0);

            CEntity _eEntity = null;
            long _lOID;
            for (int _index = _lLBound; _index <= _lUBound; _index++)
            {
                if (_psETCArray[_index] != "0" && long.TryParse(_psOIDArray[_index], out _lOID))
                {
                    // The code is converted with Convert.ToInt32, so a non-numeric code that is
                    // not "0" throws FormatException here, and earlier pairs are already deleted.
                    _eEntity = _poDB.Schema.Entities.GetEntityByTypeCode(Convert.ToInt32(_psETCArray[_index]));
                    _query.SQL = " DELETE FROM  " + _eEntity.SchemaName + " WHERE " + _eEntity.Attributes.PrimaryKey.SchemaName + " = " + _lOID;
                    poPersistCtx.ExecuteNonQuery(_query);
                }
            }

            return true;
        }
        /// <summary>
        /// Builds a document image list of one document's versions, leaving out rows whose
        /// FileMajorVersion is -1. plOID is a string and goes into the condition as it is.
        /// </summary>
        internal static CDocImageList GetDocVersions(CDB poDB, string plOID)
        {
            CQuery _query = new CQuery();

            
            _query.EntityName = "tblDocVersions";
            _query.ColumnSet = ColumnSetEnum.csAll;
            _query.MaxRows = -1;

            _query.Criteria = new ConditionExpression();
            _query.Criteria.Conditions.Add(AddCondition("DocumentID", ConditionOperatorEnum.dcoEqualto, plOID, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
            _query.Criteria.Conditions.Add(AddCondition("FileMajorVersion", ConditionOperatorEnum.dconotequalto, "-1", ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));

            CDocImageList _docImgMgr = default(CDocImageList);
            _docImgMgr = new CDocImageList();
            ((IObjectRepository)_docImgMgr).Init((IPersistContext)poDB, DependencyTypeEnum.dmtDefaultList, 0, true, "");
            ((IObjectRepository)_docImgMgr).Filter = (IQuery)_query;

            return _docImgMgr;
        }
        /// <summary>
        /// Returns the display name for an annotation type. A stamp whose "stamptype" property,
        /// once trimmed, equals the number of StampTypeEnum.Signature is reported as "Signature"
        /// instead of "Stamp". poProperties is read only for stamps. Unlisted types give "Unknown".
        /// </summary>
        internal static string GetAnnotationTypeString(AnnotationTypeEnum peAnnotationType, CPropertyBag poProperties)
        {
            string _psAnnotationType = string.Empty;

            if (peAnnotationType == AnnotationTypeEnum.atBookmark)
            {
                _psAnnotationType = "Bookmark";
            }
            else if (peAnnotationType == AnnotationTypeEnum.atEllipse)
            {
                _psAnnotationType = "Ellipse";
            }
            else if (peAnnotationType == AnnotationTypeEnum.atHighlight)
            {
                _psAnnotationType = "Highlight";
            }
            else if (peAnnotationType == AnnotationTypeEnum.atLine)
            {
                _psAnnotationType = "Line";
            }
            else if (peAnnotationType == AnnotationTypeEnum.atNotes)
            {
                _psAnnotationType = "Notes";
            }
            else if (peAnnotationType == AnnotationTypeEnum.atRectangle)
            {
                _psAnnotationType = "Rectangle";
            }
            else if (peAnnotationType == AnnotationTypeEnum.atRedact)
            {
                _psAnnotationType = "Redact";
            }
            else if (peAnnotationType == AnnotationTypeEnum.atWaterMark)
            {
                _psAnnotationType = "WaterMark";
            }
            else if (peAnnotationType == AnnotationTypeEnum.atStamp)
            {
                _psAnnotationType = "Stamp";
                if (poProperties.Exist("stamptype"))
                {
                    if (poProperties.Item("stamptype").Value.Trim() == ((int)StampTypeEnum.Signature).ToString())
                    {
                        _psAnnotationType = "Signature";
                    }
                }
            }
            else if (peAnnotationType == AnnotationTypeEnum.atText)
            {
                _psAnnotationType = "Text";
            }
            else
            {
                _psAnnotationType = "Unknown";
            }

            return _psAnnotationType;
        }
        /// <summary>
        /// Inserts one job metadata row and returns its id. A new row takes the next id from the
        /// auto value generator for dmsJobMetadata, while a replica reuses the id it is given.
        /// CreatedDate and ModifiedDate are both set to ptCreatedDate. Every string goes through
        /// the adaptor's DBStringW with 255 as the length argument, and the boolean argument is
        /// true only for the two XML columns.
        /// </summary>
        internal static string InsertJobMetadata(IPersistContext poPersistCtx, string psJobName, int plJobTypeMask, string psJobDescription, string psJobID, string psJobXML, string psJobDispatcherID, string psJobDispatcherXML, DateTime ptCreatedDate, bool pbIsReplica = false, string plJobMetadataReplicaID = "")
        {
            string _psJobMetadataID = string.Empty;

            if (pbIsReplica == false)
            {
                CAutoValueGenerator _autoValGenerator = new CAutoValueGenerator();
                _psJobMetadataID = _autoValGenerator.GetNextID(poPersistCtx, (int)EntityTypeCodeEnum.dmsJobMetadata);
            }
            else
            {
                _psJobMetadataID = plJobMetadataReplicaID;
            }

            DateTime _dtCurrDate = ptCreatedDate;

            CPassThroughQuery _querySP = new CPassThroughQuery();

            _querySP.SQL = "INSERT INTO tblJobMetadata (JobMetadataID,JobTypeMask,DisplayName,Description,JobID,DispatureID,DispatureMetadataXML,JobMetadataXML,CreatedDate,ModifiedDate) VALUES (";
            // The id is written without quotes, so it must be numeric text. A replica call
            // therefore has to supply plJobMetadataReplicaID, or the statement has an empty first
            // value.
            _querySP.SQL += _psJobMetadataID;
            _querySP.SQL += "," + plJobTypeMask.ToString();
            _querySP.SQL += "," + poPersistCtx.Adaptor().DBStringW(psJobName, false, 255);
            _querySP.SQL += "," + poPersistCtx.Adaptor().DBStringW(psJobDescription, false, 255);
            _querySP.SQL += "," + poPersistCtx.Adaptor().DBStringW(psJobID, false, 255);
            _querySP.SQL += "," + poPersistCtx.Adaptor().DBStringW(psJobDispatcherID, false, 255);
            // The VALUES list must stay in the same order as the column list above: the dispatcher
            // XML goes to DispatureMetadataXML and the job XML to JobMetadataXML.
            _querySP.SQL += "," + poPersistCtx.Adaptor().DBStringW(psJobDispatcherXML, true, 255);
            _querySP.SQL += "," + poPersistCtx.Adaptor().DBStringW(psJobXML, true, 255);
            _querySP.SQL += "," + poPersistCtx.Adaptor().DBDateTime(_dtCurrDate);
            _querySP.SQL += "," + poPersistCtx.Adaptor().DBDateTime(_dtCurrDate);
            _querySP.SQL += ")";

            poPersistCtx.ExecuteNonQuery(_querySP);

            return _psJobMetadataID;
        }
        /// <summary>
        /// Rewrites ModifiedDate and every descriptive column of one job metadata row. CreatedDate
        /// and JobTypeMask are left as they are. It returns true even when no row has that id.
        /// </summary>
        internal static bool UpdateJobMetadata(IPersistContext poPersistCtx, int plJobMetadataID, string psJobName, string psJobDescription, string psJobID, string psJobXML, string psJobDispatcherID, string psJobDispatcherXML, DateTime ptModifiedDate)
        {

            CPassThroughQuery _querySP = new CPassThroughQuery();

            _querySP.SQL = "UPDATE tblJobMetadata SET ";
            _querySP.SQL += "ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(ptModifiedDate);
            _querySP.SQL += ",DisplayName = " + poPersistCtx.Adaptor().DBStringW(psJobName, false, 255);
            _querySP.SQL += ",Description = " + poPersistCtx.Adaptor().DBStringW(psJobDescription, false, 255);
            _querySP.SQL += ",JobID = " + poPersistCtx.Adaptor().DBStringW(psJobID, false, 255);
            _querySP.SQL += ",DispatureID = " + poPersistCtx.Adaptor().DBStringW(psJobDispatcherID, false, 255);
            _querySP.SQL += ",DispatureMetadataXML = " + poPersistCtx.Adaptor().DBStringW(psJobDispatcherXML, true, 255);
            _querySP.SQL += ",JobMetadataXML = " + poPersistCtx.Adaptor().DBStringW(psJobXML, true, 255);
            _querySP.SQL += " WHERE JobMetadataID = " + plJobMetadataID.ToString();

            poPersistCtx.ExecuteNonQuery(_querySP);

            return true;
        }
        /// <summary>
        /// Reads callout filter XML of the form &lt;calloutfilter
        /// type="attributechange"&gt;child&lt;/calloutfilter&gt; and returns a
        /// CAttributeChangeExpression built from the first child's outer XML. Null or blank input,
        /// a different root or any other type value returns null. Malformed XML makes LoadXml throw
        /// XmlException. A root without a type attribute throws NullReferenceException.
        /// </summary>
        internal static ICalloutEventFilter CalloutFilterClassFactory(string psCalloutMetadataXML)
        {
            if (String.IsNullOrEmpty(psCalloutMetadataXML) || psCalloutMetadataXML.Trim().Length == 0)
            {
                return null;
            }

            string _psCalloutXMLInfo = string.Empty;


            IXMLSerializer _serilaizer = null;
            XmlDocument _xmlDom = new XmlDocument();
            _xmlDom.LoadXml(psCalloutMetadataXML);

            XmlNode _oNode = _xmlDom.SelectSingleNode("/calloutfilter");
            if (_oNode != null)
            {
                if (_oNode.Attributes.GetNamedItem("type").InnerText == "attributechange")
                {
                    _serilaizer = new CAttributeChangeExpression();
                    _serilaizer.Deserialize(_oNode.ChildNodes.Item(0).OuterXml);
                }
            }

            return (ICalloutEventFilter)_serilaizer;
        }

        /// <summary>
        /// Builds the XML form that CalloutFilterClassFactory reads back: the filter's MetadataXML
        /// wrapped in a calloutfilter element. The type is attributechange for
        /// CAttributeChangeExpression and querycondition for anything else. A null filter or empty
        /// metadata gives "". The factory rebuilds only attributechange, so a querycondition filter
        /// read back gives null.
        /// </summary>
        internal static string DeserializeCalloutFilterXML(ICalloutEventFilter poCalloutEventFilter)
        {
            if (poCalloutEventFilter == null)
            {
                return string.Empty;
            }

            string _psCalloutXML = string.Empty;
            string _psCalloutFilterType = string.Empty;
            string _psCalloutMetadataXml = poCalloutEventFilter.MetadataXML;

            if (string.IsNullOrEmpty(_psCalloutMetadataXml))
            {
                return _psCalloutXML;
            }

            if (poCalloutEventFilter is CAttributeChangeExpression)
            {
                _psCalloutFilterType = "attributechange";
            }
            else
            {
                _psCalloutFilterType = "querycondition";
            }

            _psCalloutXML = "<calloutfilter type=\"" 
                                + _psCalloutFilterType + "\">" + _psCalloutMetadataXml + "</calloutfilter>";

            return _psCalloutXML;
        }

        /// <summary>
        /// Picks a dispatcher by exact, case-sensitive id. Any other id, null included, falls back
        /// to CDispatureGeneral, so this never returns null.
        /// </summary>
        internal static IDispature CreateDispatureObject(string psDispatureID)
        {
        
            IDispature _dispatureObject = null;
            switch (psDispatureID)
            {
                case "RS_DISPATURE":
                    _dispatureObject = new CDispatureRecordSeries();
                    break;
                case "WORKFLOW_DISPATURE":
                    _dispatureObject = new CDispatureWorkflow();
                    break;
                default:
                    _dispatureObject = new CDispatureGeneral();
                    break;
            }
            return _dispatureObject;
        }

        /// <summary>
        /// Only the exact class id "renvevex.CCalloutQueueJobs" creates a system handler; any other
        /// id, in any case, gives null.
        /// </summary>
        internal static Renrato.Dms.CalloutBase.ISDKCallout CreateSystemDefinedCalloutHandlers(string psClassID)
        {
            Renrato.Dms.CalloutBase.ISDKCallout _result = null;
            if (psClassID == "renvevex.CCalloutQueueJobs")
            {
                _result = new CCalloutQueueJobs();
            }
            return _result;
        }
        #endregion

        #region SDK - Client Cache

        /// <summary>
        /// Reads one client cache value by ItemKey and returns the first match's ItemValue, or
        /// pDefaultValue when nothing matches. The condition is built directly rather than through
        /// AddCondition, so its value type and attribute type keep the Condition defaults. If
        /// several rows share the key, the first item returned wins.
        /// </summary>
        internal static string GetClientCacheValue(IDB poDB, string pTemplateKey, string pDefaultValue = "")
        {
            string _result = pDefaultValue;

            CQuery _query = new CQuery();

            _query.EntityName = "tblClientCache";
            _query.Criteria = new ConditionExpression();
            Condition _criteria = new Condition();
            _criteria.AttributeName = "ItemKey";
            _criteria.Operator = ConditionOperatorEnum.dcoEqualto;
            _criteria.Value = pTemplateKey;

            _query.Criteria.Conditions.Add(_criteria);

            CClientCacheManager _clientCache = new CClientCacheManager();
            _clientCache.DB = poDB;

            CCacheItems _result_items = _clientCache.BulkRetrive(_query);

            if(_result_items.Count > 0)
            {
                _result = _result_items.Item(0).ItemValue;
            }

            return _result;
        }
        #endregion

        /// <summary>
        /// Returns true when a document action should be blocked. A document that is not in a
        /// workflow is never restricted. One in a workflow is restricted when the current user's
        /// Works_Execution privilege has level plNone. Example: a document in a workflow and a user
        /// with plNone gives true.
        /// </summary>
        internal static bool RestrictDocumentActionWhenInWorkflow(CDB poDB, IDocument poDoc)
        {
            bool _result = false;

            if(poDoc.IsInWorkflow == true)
            {
                CUserPrivilege _priv = poDB.Session.WhoAmI.SystemPrivileges.GetPrivilegeByGroup((int)DefaultPrivilegeEnum.Works_Execution);
                _result = (_priv.AccessLevel == PrivilegeLevelEnum.plNone);
            }

            return _result;
        }
    }
}
