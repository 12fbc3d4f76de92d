/*
 * Turns a requested entity and column set into the SQL pieces a list query is built from.
 * GetViewPlaceHolders first picks a path by entity kind. Built-in and non-custom user-defined
 * entities use a table of fixed VIEW_* strings chosen by entity code. Custom user-defined entities
 * get a select and FROM spliced from their schema and key names. Document-type entities join their
 * own table onto the document and version tables. In every path the column set decides the
 * derived-table select (a count, an identity column list or an OID column), and whether
 * ENTITY_VIEW_SQL comes from a constant, GetCustomView, a stored procedure or a per-entity
 * builder.
 */
namespace renvevex
{
	using System;
	using System.Text;
	using System.Data;
	using System.Data.OleDb;
	using System.Xml.XPath;
	using System.Data.SqlClient;
	using System.Transactions;

	using dmsHelper;

    #region Class - CDBMSAccess
    internal partial class CDBMSAccess : dmsHelper.IDBAdaptor
    {
        
        /// <summary>
        /// Returns a QueryView with up to four fields set: DERIVED_TABLE_PH, DERIVED_TABLE_SELECT,
        /// DERIVED_TABLE_FROM and ENTITY_VIEW_SQL. Only the placeholder is set on every path. If
        /// the entity kind or entity code matches no branch, the other three keep whatever
        /// QueryView.CreateInstance gave them. In the fixed-code branches ENTITY_VIEW_SQL is filled
        /// only for csAll, csCompact and csCustom, while the user-defined and document-type
        /// branches fill it for every column set. poDB supplies the session and, in the
        /// attribute-metadata branch, is also cast to IPersistContext.
        /// </summary>
        private QueryView GetViewPlaceHolders(
            IDB poDB,
            CEntity poEntity,
            CQuery poQuery)
        {
            // A new instance on each call. On any path each field below is assigned at most once,
            // so nothing is merged with or reset from an earlier result.
            QueryView oRetVal = QueryView.CreateInstance();

            // Read once and tested over and over below. Each select chain matches csCount and
            // csIdentity explicitly. Its final else treats csAll, csCompact, csCustom and any
            // other value alike, so they all get the OID-style select.
            ColumnSetEnum ePhType = poQuery.ColumnSet;
  
            // Set before any branching, so even an entity that falls through every test returns
            // with this placeholder. The text is the same for every entity and column set.
            oRetVal.DERIVED_TABLE_PH = "%DERIVED_TABLE_OID";

            // Entity kinds whose SQL is fixed per entity code. A user-defined entity comes here
            // only when IsCustomEntity is false; a custom one fails this test and reaches the
            // schema-name branch further down. Both sides of the user-defined comparison are cast
            // to int, so the test is on the numeric enum value.
            if ( poEntity.EntityType == EntityTypeEnum.etDocumentEntity || 
                 poEntity.EntityType == EntityTypeEnum.etDocumentDraftEntity ||
                 ( poEntity.IsCustomEntity == false &&
                   (int) poEntity.EntityType == (int) EntityTypeEnum.etUdefEntity))
            {
                // EntityTypeCode is cast to EntityTypeCodeEnum and compared against one code per
                // else-if below. A code with no matching branch leaves SELECT, FROM and
                // ENTITY_VIEW_SQL as created.
                EntityTypeCodeEnum oEntityType = 
                    (EntityTypeCodeEnum) poEntity.EntityTypeCode;

                if (oEntityType == EntityTypeCodeEnum.eEntityMetaData)
                {
                    // Entity-metadata branch. A count request selects the literal COUNT(*) aliased
                    // ListCount, so the derived table yields a single column under that name.
                    // Identity requests get the VIEW_ENTITYMETADATA identity list, and every other
                    // column set gets its OID select.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        // Identity is the only column set here with its own column list; csAll and
                        // csCompact share the OID select at the else below.
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ENTITYMETADATA_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ENTITYMETADATA_ATTRIBUTE_OID;
                    }
                    
                    // The FROM is the same whatever the column set, so a count and a full listing
                    // of entity metadata read the same source.
                    oRetVal.DERIVED_TABLE_FROM = VIEW_ENTITYMETADATA_FROM;

                    // Only csAll, csCompact and csCustom set the view text. For csCount and
                    // csIdentity, ENTITY_VIEW_SQL stays as CreateInstance left it.
                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ENTITYMETADATA_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ENTITYMETADATA_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        // GetCustomView gets the DB and the whole query, not the entity, so the
                        // custom columns come from poQuery. Every csCustom case below makes this
                        // same call, with one exception: attribute metadata does not make it.
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }    
                }
                else if (oEntityType == EntityTypeCodeEnum.eAttributeMetaData)
                {
                    // Attribute-metadata branch. Its select and FROM follow the fixed pattern
                    // using the VIEW_ATTRIBUTEMETADATA constants, but its view text comes from a
                    // stored procedure rather than a constant.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_ATTRIBUTEMETADATA_FROM;

                    // csAll and csCompact both make the same stored-procedure call with the same
                    // arguments, so they get identical ENTITY_VIEW_SQL. csCustom, csCount and
                    // csIdentity skip the call and make no database round trip here, which leaves
                    // the view text unset.
                    if(ePhType == ColumnSetEnum.csAll || 
                        ePhType == ColumnSetEnum.csCompact)
                    {
                        // Arguments for the ctGetFieldListView call: EntityID 0, the calling
                        // user's ID and group string from the session, the super-admin flag, and
                        // RetriveAllRecords false. The same object also carries the result, since
                        // its SQL property is read after the call.
                        CFieldListViewArgs oArgs = new CFieldListViewArgs();
                        oArgs.EntityID              = 0;
                        oArgs.UserID                = poDB.Session.WhoAmI.UserID;
                        oArgs.UserGroups            = poDB.Session.WhoAmI.UserGroups.GetString();
                        // Passed through Convert.ToBoolean, so the session value does not have to
                        // be a bool already.
                        oArgs.IsInSuperAdminRole    = Convert.ToBoolean(
                                                        poDB.Session.WhoAmI.IsInSuperAdminRole);
                        oArgs.RetriveAllRecords     = false;
                        // Runs synchronously before oArgs.SQL is read. The explicit cast of poDB
                        // to IPersistContext throws InvalidCastException if the IDB passed in does
                        // not implement that interface. Any exception from the cast or the call
                        // leaves this method, and the partly filled QueryView is never returned.
                        ExecuteStoredProcedure((IPersistContext) poDB,(int) CDBMSAccess.CallType.ctGetFieldListView, this, oArgs);
                        // Whatever the procedure left in oArgs.SQL is copied as is, with no check
                        // of its value.
                        oRetVal.ENTITY_VIEW_SQL     = oArgs.SQL;
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eSecurityLabels)
                {
                    // Security-label branch. It uses the VIEW_SECURITYLABEL constants: the literal
                    // count, then an identity or OID select, a fixed FROM, and an all, compact or
                    // custom view.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SECURITYLABEL_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SECURITYLABEL_ATTRIBUTE_OID;
                    }
                    
                    // One FROM for every column set, as in the other fixed branches.
                    oRetVal.DERIVED_TABLE_FROM = VIEW_SECURITYLABEL_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SECURITYLABEL_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SECURITYLABEL_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eDocument)
                {
                    // Documents count differently from most codes. Instead of the literal COUNT(*)
                    // AS ListCount they use VIEW_DOC_ATTRIBUTE_COUNT, the same constant the draft
                    // and both document-type branches use, so all four count paths share one count
                    // expression.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;
                    }
                    
                    // An inline join rather than a constant. Each document is paired with its
                    // version rows, keeping only rows where DocumentID is greater than 0 and
                    // FileMajorVersion equals -1. A DocumentID of 5 passes, -5 is handled by the
                    // draft branch, and 0 matches neither. Because these filters sit in the ON
                    // clause of an inner join, a document with no qualifying version row is not
                    // listed.
                    oRetVal.DERIVED_TABLE_FROM = "( tblDocument INNER JOIN tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocument.DocumentID > 0 AND tblDocVersions.FileMajorVersion = -1) )";

                    // VIEW_DOC_ALL and VIEW_DOC_COMPACT are reused unchanged by the draft branch,
                    // so document and draft listings differ only in their FROM filter.
                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_DOC_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_DOC_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eDocumentDraft)
                {
                    // Drafts use the document select constants for every column set, including the
                    // count, so a draft count has the same shape as a document count.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;
                    }
                    
                    // The document join with the sign flipped: only a DocumentID below 0
                    // qualifies, so documents and drafts split the non-zero IDs between them. A
                    // row with DocumentID -12 and FileMajorVersion -1 is listed here and never in
                    // the document branch.
                    oRetVal.DERIVED_TABLE_FROM = "( tblDocument INNER JOIN tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocument.DocumentID < 0 AND tblDocVersions.FileMajorVersion = -1) )";

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_DOC_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_DOC_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eFile)
                {
                    // File branch: the literal count, VIEW_FILE identity and OID selects,
                    // VIEW_FILE_FROM, and the all or compact constant or the custom view. From
                    // here down every fixed code follows this shape exactly, changing only the
                    // constant prefix.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_FILE_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_FILE_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_FILE_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_FILE_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_FILE_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eRolePrivilegeLink)
                {
                    // Role-privilege links. For csIdentity the result is SELECT =
                    // VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_IDENTITY and FROM =
                    // VIEW_ROLEPRIVILEGELINK_FROM, with no view text assigned.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_ROLEPRIVILEGELINK_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ROLEPRIVILEGELINK_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ROLEPRIVILEGELINK_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eAnnotation)
                {
                    // Annotations. For csCompact the first chain falls to its else and picks
                    // VIEW_ANNOTATION_ATTRIBUTE_OID, and the second chain picks
                    // VIEW_ANNOTATION_COMPACT.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ANNOTATION_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ANNOTATION_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_ANNOTATION_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ANNOTATION_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ANNOTATION_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eTag)
                {
                    // Tags. A csCount request yields " COUNT(*) AS ListCount " over VIEW_TAG_FROM;
                    // the literal has its own leading and trailing space.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_TAG_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_TAG_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_TAG_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_TAG_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_TAG_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eFolder)
                {
                    // Folders. csCustom gets VIEW_FOLDER_ATTRIBUTE_OID as its select, the same as
                    // csAll, while its view text comes from GetCustomView instead of a VIEW_FOLDER
                    // constant.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_FOLDER_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_FOLDER_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_FOLDER_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_FOLDER_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_FOLDER_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eComments)
                {
                    // Comments. The count literal here is the same text as in every other
                    // non-document branch, so count results can be read under the ListCount name
                    // whatever the code.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_COMMENTS_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_COMMENTS_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_COMMENTS_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_COMMENTS_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_COMMENTS_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eFileStore)
                {
                    // File stores. Each of the three select choices and the FROM use the
                    // VIEW_FILESTORE prefix; csAll gets VIEW_FILESTORE_ALL as its view text.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_FILESTORE_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_FILESTORE_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_FILESTORE_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_FILESTORE_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_FILESTORE_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eDirectory)
                {
                    // Directories. The select is decided by the first chain and the view text by
                    // the second, independently, so any new column set value would get the OID
                    // select and no view text.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_DIRECTORY_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_DIRECTORY_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_DIRECTORY_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_DIRECTORY_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_DIRECTORY_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }
                }
                else if (oEntityType == EntityTypeCodeEnum.eAuditTrail)
                {
                    // Audit trail. csAll yields VIEW_AUDITTRAIL_ATTRIBUTE_OID over
                    // VIEW_AUDITTRAIL_FROM with VIEW_AUDITTRAIL_ALL as the view text.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_AUDITTRAIL_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_AUDITTRAIL_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_AUDITTRAIL_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_AUDITTRAIL_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_AUDITTRAIL_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eAuditEvent)
                {
                    // Audit events. These follow the same selection as the audit trail but use
                    // their own VIEW_AUDITEVENT constants, so the two lists never share a FROM.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_AUDITEVENT_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_AUDITEVENT_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_AUDITEVENT_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_AUDITEVENT_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_AUDITEVENT_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eEncryption)
                {
                    // Encryption records. For csIdentity only SELECT and FROM are assigned, from
                    // VIEW_ENCRYPTION_ATTRIBUTE_IDENTITY and VIEW_ENCRYPTION_FROM.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ENCRYPTION_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ENCRYPTION_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_ENCRYPTION_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ENCRYPTION_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ENCRYPTION_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eProcessLog)
                {
                    // Process log. For csCompact the result is SELECT =
                    // VIEW_PROCESSLOG_ATTRIBUTE_OID, FROM = VIEW_PROCESSLOG_FROM and view text
                    // VIEW_PROCESSLOG_COMPACT.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_PROCESSLOG_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_PROCESSLOG_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_PROCESSLOG_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_PROCESSLOG_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_PROCESSLOG_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eListData)
                {
                    // List data. The count is the shared literal and the other selects use the
                    // VIEW_LISTDATA constants; adding a column set here means extending both
                    // chains.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_LISTDATA_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_LISTDATA_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_LISTDATA_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_LISTDATA_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_LISTDATA_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eFieldGroup)
                {
                    // Field groups. csCustom pairs VIEW_FIELDGROUP_ATTRIBUTE_OID with the
                    // GetCustomView text, so the derived table still keys on OID while the custom
                    // columns come from the query.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_FIELDGROUP_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_FIELDGROUP_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_FIELDGROUP_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_FIELDGROUP_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_FIELDGROUP_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eStamp)
                {
                    // Stamps. The FROM assignment comes after the select chain and before the view
                    // chain, so VIEW_STAMP_FROM is set for every column set, count included.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_STAMP_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_STAMP_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_STAMP_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_STAMP_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_STAMP_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eFileTemplate)
                {
                    // File templates. Every column set uses the VIEW_FILETEMPLATE prefix; csAll
                    // and csCompact differ only in which view constant they pick.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_FILETEMPLATE_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_FILETEMPLATE_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_FILETEMPLATE_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_FILETEMPLATE_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_FILETEMPLATE_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eSavedReport)
                {
                    // Saved reports. For csCount the derived table counts rows from
                    // VIEW_SAVEDREPORT_FROM, and ENTITY_VIEW_SQL is not assigned.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SAVEDREPORT_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SAVEDREPORT_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_SAVEDREPORT_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SAVEDREPORT_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SAVEDREPORT_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eSavedQuery)
                {
                    // Saved queries. These use their own VIEW_SAVEDQUERY constants, separate from
                    // saved reports, although the branch logic is identical.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SAVEDQUERY_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SAVEDQUERY_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_SAVEDQUERY_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SAVEDQUERY_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SAVEDQUERY_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eUserAudit)
                {
                    // User audit records. csIdentity selects VIEW_USERAUDIT_ATTRIBUTE_IDENTITY;
                    // every other non-count set selects VIEW_USERAUDIT_ATTRIBUTE_OID.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_USERAUDIT_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_USERAUDIT_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_USERAUDIT_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_USERAUDIT_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_USERAUDIT_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eUser)
                {
                    // Users. For csAll the QueryView ends with VIEW_USER_ATTRIBUTE_OID,
                    // VIEW_USER_FROM and VIEW_USER_ALL.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_USER_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_USER_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_USER_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_USER_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_USER_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eGroup)
                {
                    // Groups. The VIEW_GROUP constants are distinct from the VIEW_SP_GROUP ones
                    // used by the next branch.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_GROUP_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_GROUP_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_GROUP_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_GROUP_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_GROUP_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.ePasswordSpecificGroups)
                {
                    // Password-specific groups, whose constants carry the VIEW_SP_GROUP prefix
                    // rather than a name spelled after the entity code.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SP_GROUP_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SP_GROUP_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_SP_GROUP_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SP_GROUP_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SP_GROUP_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eRoles)
                {
                    // Roles, built from the VIEW_ROLE constants. This code is separate from
                    // role-privilege links, which use their own constants above.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ROLE_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ROLE_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_ROLE_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ROLE_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ROLE_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eRetentionLabels)
                {
                    // Retention labels. csCompact yields VIEW_RETENTIONLABEL_ATTRIBUTE_OID over
                    // VIEW_RETENTIONLABEL_FROM with VIEW_RETENTIONLABEL_COMPACT as the view text.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_RETENTIONLABEL_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_RETENTIONLABEL_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_RETENTIONLABEL_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_RETENTIONLABEL_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_RETENTIONLABEL_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eCallOutSubscription)
                {
                    // Call-out subscriptions. csCustom leaves its columns to GetCustomView; all
                    // other selections use the VIEW_CALLOUTSUBSCRIPTION constants.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_CALLOUTSUBSCRIPTION_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_CALLOUTSUBSCRIPTION_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_CALLOUTSUBSCRIPTION_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eSchedule)
                {
                    // Schedules. For csIdentity, SELECT comes from
                    // VIEW_SCHEDULE_ATTRIBUTE_IDENTITY and ENTITY_VIEW_SQL stays unassigned.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SCHEDULE_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SCHEDULE_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_SCHEDULE_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SCHEDULE_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SCHEDULE_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eJobMetaData)
                {
                    // Job metadata, built from the VIEW_JOBMETADATA constants. The job queue below
                    // has its own set and never shares this FROM.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_JOBMETADATA_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_JOBMETADATA_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_JOBMETADATA_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_JOBMETADATA_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_JOBMETADATA_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eJobQueue)
                {
                    // Job queue. For csAll: VIEW_JOBQUEUE_ATTRIBUTE_OID, VIEW_JOBQUEUE_FROM and
                    // VIEW_JOBQUEUE_ALL.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_JOBQUEUE_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_JOBQUEUE_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_JOBQUEUE_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_JOBQUEUE_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_JOBQUEUE_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eRecordSeries)
                {
                    // Record series. For csCount only the shared count literal and
                    // VIEW_RECORDSERIES_FROM are set.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_RECORDSERIES_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_RECORDSERIES_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_RECORDSERIES_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_RECORDSERIES_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_RECORDSERIES_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eStringData)
                {
                    // String data. Every column set except csCount selects from a VIEW_STRINGDATA
                    // constant; count uses the shared literal.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_STRINGDATA_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_STRINGDATA_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_STRINGDATA_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_STRINGDATA_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_STRINGDATA_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eClientCache)
                {
                    // Client cache. csCompact and csAll share the OID select, so only their view
                    // text tells them apart.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_CLIENTCACHE_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_CLIENTCACHE_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_CLIENTCACHE_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_CLIENTCACHE_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_CLIENTCACHE_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eReminder)
                {
                    // Reminders. These use the VIEW_REMINDER constants, kept apart from entity
                    // reminders in the next branch.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_REMINDER_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_REMINDER_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_REMINDER_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_REMINDER_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_REMINDER_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eEntityReminder)
                {
                    // Entity reminders. csCustom gets VIEW_ENTITYREMINDER_ATTRIBUTE_OID plus the
                    // GetCustomView text.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ENTITYREMINDER_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ENTITYREMINDER_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_ENTITYREMINDER_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ENTITYREMINDER_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ENTITYREMINDER_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eDBList)
                {
                    // DB lists. For csIdentity the select is VIEW_DBLIST_ATTRIBUTE_IDENTITY and
                    // the FROM is VIEW_DBLIST_FROM.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_DBLIST_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_DBLIST_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_DBLIST_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_DBLIST_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_DBLIST_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eRegistry)
                {
                    // Registry. The view chain has no else, so only the three named column sets
                    // assign VIEW_REGISTRY view text or the custom view.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_REGISTRY_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_REGISTRY_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_REGISTRY_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_REGISTRY_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_REGISTRY_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eSecureEntity)
                {
                    // Secure entities. For csAll: VIEW_SECUREENTITY_ATTRIBUTE_OID,
                    // VIEW_SECUREENTITY_FROM and VIEW_SECUREENTITY_ALL.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SECUREENTITY_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_SECUREENTITY_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_SECUREENTITY_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SECUREENTITY_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_SECUREENTITY_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.eEntityLink)
                {
                    // Entity links. These follow the fixed pattern with the VIEW_ENTITYLINK
                    // constants; csCount uses the shared literal.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ENTITYLINK_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_ENTITYLINK_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_ENTITYLINK_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ENTITYLINK_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_ENTITYLINK_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
                else if (oEntityType == EntityTypeCodeEnum.ePolicy)
                {
                    // Policies, the last fixed code. A code matched by neither this test nor any
                    // earlier one leaves the QueryView with only its placeholder set.
                    if(ePhType == ColumnSetEnum.csCount)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    }
                    else if(ePhType == ColumnSetEnum.csIdentity)
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_POLICY_ATTRIBUTE_IDENTITY;
                    }
                    else
                    {
                        oRetVal.DERIVED_TABLE_SELECT = VIEW_POLICY_ATTRIBUTE_OID;
                    }
                    
                    oRetVal.DERIVED_TABLE_FROM = VIEW_POLICY_FROM;

                    if (ePhType == ColumnSetEnum.csAll)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_POLICY_ALL;                                
                    }
                    else if (ePhType == ColumnSetEnum.csCompact)
                    {
                        oRetVal.ENTITY_VIEW_SQL = VIEW_POLICY_COMPACT;                 
                    }
                    else if (ePhType == ColumnSetEnum.csCustom)
                    {
                        oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);                    
                    }                
                }
            }
            else if( poEntity.EntityType == EntityTypeEnum.etUdefEntity)
            {
                // Reached only by custom user-defined entities, since non-custom ones took the
                // first branch. Nothing here comes from VIEW_* constants: the select and FROM are
                // spliced from the entity's SchemaName and the SchemaNames of its primary-key and
                // primary-name-key attributes, and the count is the shared literal.
                if(ePhType == ColumnSetEnum.csCount)
                {
                    oRetVal.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                }
                else if(ePhType == ColumnSetEnum.csIdentity)
                {
                    // Builds six aliased columns. Example: SchemaName tblX, primary key ID, name
                    // key Name, and an EntityTypeCode whose text is 7 give " tblX.ID AS
                    // EntityObjectID,tblX.Name AS EntityObjectIDName,7 AS EntityTypeCode,'' AS
                    // EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion". The type-code name
                    // is always an empty string literal and both versions are the literal 0. The
                    // empty "" concatenation adds nothing.
                    oRetVal.DERIVED_TABLE_SELECT = " " + 
                                                    poEntity.SchemaName + "."   +
                                                    poEntity.Attributes.PrimaryKey.SchemaName + 
                                                    " AS EntityObjectID," + 
                                                    poEntity.SchemaName + "."   +
                                                    poEntity.Attributes.PrimaryNameKey.SchemaName + 
                                                    " AS EntityObjectIDName," +
                                                    poEntity.EntityTypeCode.ToString()+ ""+
							                        " AS EntityTypeCode,''"+
							                        " AS EntityTypeCodeName,0"+
							                        " AS MajorVersion,0"+
							                        " AS MinorVersion";
                }
                else
                {
                    // For csAll, csCompact and csCustom the derived table returns only the primary
                    // key, aliased OID. With schema tblX and key ID this is " tblX.ID AS OID ".
                    oRetVal.DERIVED_TABLE_SELECT = " " + 
                                                    poEntity.SchemaName + "."   +
                                                    poEntity.Attributes.PrimaryKey.SchemaName + 
                                                    " AS OID ";
                }
                    
                // The bare schema name is the whole FROM clause, with no join or row filter.
                oRetVal.DERIVED_TABLE_FROM = poEntity.SchemaName;

                // Unlike the fixed-code branches, every non-custom column set, csCount and
                // csIdentity included, gets view text from GetDataListView, which is passed the
                // column set.
                if(ePhType == ColumnSetEnum.csCustom)
                {
                    oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else
                {
                    oRetVal.ENTITY_VIEW_SQL = GetDataListView(poDB, poEntity,ePhType);
                }
            }
            else if(poEntity.EntityType == EntityTypeEnum.etDocTypeEntity)
            {
                // Document-type entities use the document select constants, so their counts and
                // identities have the same shape as plain documents. The difference is a FROM that
                // adds the type's own table.
                if(ePhType == ColumnSetEnum.csCount)
                {
                    oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
                }
                else if(ePhType == ColumnSetEnum.csIdentity)
                {
                    oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
                }
                else
                {
                    oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;
                }
                    
                // Example with SchemaName tblT and primary key DocID: "(( tblDocument INNER JOIN
                // tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND
                // tblDocument.DocumentID > 0 AND tblDocVersions.FileMajorVersion = -1) ) INNER
                // JOIN tblT ON (tblT.DocID = tblDocument.DocumentID AND tblDocument.DocumentID >
                // 0))". The parentheses balance across the pieces, so editing one fragment needs
                // the matching close adjusted. Rows with no row in the type table are dropped by
                // the inner join.
                oRetVal.DERIVED_TABLE_FROM = "((" +
                                             " tblDocument INNER JOIN tblDocVersions ON "   +
                                             "(tblDocument.DocumentID = tblDocVersions.DocumentID AND "   +
                                             "tblDocument.DocumentID > 0 AND tblDocVersions.FileMajorVersion = -1) )" +
                                             " INNER JOIN " +
                                             poEntity.SchemaName +
                                             " ON " +
                                             "("+poEntity.SchemaName+"." +
                                             poEntity.Attributes.PrimaryKey.SchemaName +
                                             " = tblDocument.DocumentID"+" AND tblDocument.DocumentID > 0))";

               // csCustom still goes to GetCustomView. All other column sets, count and identity
               // included, get GetDocTypeView's text for this entity.
               if(ePhType == ColumnSetEnum.csCustom)
               {
                    oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
               }
               else
               {
                   oRetVal.ENTITY_VIEW_SQL = GetDocTypeView(poDB, poEntity,ePhType);
               }
            }
            else if(poEntity.EntityType == EntityTypeEnum.etDocTypeDraftEntity)
            {
                // Draft document-type entities also use the document select constants, so a draft
                // type counts with VIEW_DOC_ATTRIBUTE_COUNT like every other document path.
                if(ePhType == ColumnSetEnum.csCount)
                {
                    oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
                }
                else if(ePhType == ColumnSetEnum.csIdentity)
                {
                    oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
                }
                else
                {
                    oRetVal.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;
                }
                    
                // Same shape as the document-type join, but with DocumentID < 0 in both ON
                // clauses, and the joined table named by
                // moddmsHelper.GetVirtualEntitySchemaName(SchemaName) rather than SchemaName
                // itself. The helper is called twice with the same input: once for the table name
                // and once to qualify the key column.
                oRetVal.DERIVED_TABLE_FROM = "(("+
                    " tblDocument INNER JOIN tblDocVersions ON "   +
                    "(tblDocument.DocumentID = tblDocVersions.DocumentID AND "   +
                    "tblDocument.DocumentID < 0 AND tblDocVersions.FileMajorVersion = -1) )"+
                    " INNER JOIN " +
                    moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName) +
                    " ON " +
                    "("+ moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName)+"." +
                    poEntity.Attributes.PrimaryKey.SchemaName+
                    " = tblDocument.DocumentID"+" AND tblDocument.DocumentID < 0))";

                // The choice matches the non-draft type: the custom view for csCustom,
                // GetDocTypeView for everything else.
                if(ePhType == ColumnSetEnum.csCustom)
                {
                    oRetVal.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else
                {
                    // GetDocTypeView receives the same poEntity and column set as in the non-draft
                    // branch, so the only draft-specific part of this path is the FROM built
                    // above.
                    oRetVal.ENTITY_VIEW_SQL = GetDocTypeView(poDB, 
                                                             poEntity,
                                                             ePhType);
                }
            }
            
            // The caller gets whatever fields the chosen path set. An EntityType outside the
            // handled kinds returns with only DERIVED_TABLE_PH assigned.
            return oRetVal;
        }
    }
    #endregion
}
