/*
 * Chooses the SQL fragments for listing the records of one entity and stores them on a new
 * QueryView: a select list for a derived table, the tables that table reads from, and a column
 * view for the outer query. Two inputs drive the choice: the entity's type (built-in, user-defined
 * data list, document type or document-type draft) and the query's ColumnSet (count, identity,
 * all, compact or custom). Built-in entities map their type code to fixed per-type constants,
 * except attribute metadata, which gets its view from a stored procedure. User-defined entities
 * build SQL from their own schema and key names and pass the column view to GetDataListView or
 * GetDocTypeView. A custom column set always goes to GetCustomView with the query.
 */
using Renrato.Sdk.Base;
using Renrato.Dms.CalloutBase;
using dmsHelper;

namespace renvevex
{
    internal partial class CDBMySQL : dmsHelper.IDBAdaptor
    {
        /// <summary>
        /// Returns a QueryView whose DERIVED_TABLE_SELECT, DERIVED_TABLE_FROM and ENTITY_VIEW_SQL
        /// depend on the entity and the column set, plus a fixed placeholder. poEntity and poQuery
        /// are dereferenced on every path, so both must be non-null. poDB is used directly only in
        /// the attribute-metadata branch; elsewhere it is passed to the view helpers. The method
        /// has no side effects beyond that stored procedure call and whatever the helpers do.
        /// </summary>
        private QueryView GetViewPlaceHolders(IDB poDB, CEntity poEntity, CQuery poQuery)
        {
            // Used only in the attribute-metadata branch. The method fills it in, hands it to
            // ExecuteStoredProcedure, then reads its SQL property back.
            CFieldListViewArgs oFieldListArgs = null;

            // Every branch writes into this one instance. Any field a branch does not assign keeps
            // the value CreateInstance gave it.
            QueryView oQueryView = QueryView.CreateInstance();
            // Only the two document-type branches set this, just before each uses it twice in its
            // join text.
            string sPrimaryKeySchemaName = string.Empty;
            // Read once so every comparison below tests the same value. In the built-in branches,
            // csAll, csCompact and csCustom share the OID select, and only the view assignment
            // tells them apart.
            ColumnSetEnum oColumnSet = poQuery.ColumnSet;

            // Set before any branch runs. An entity that matches no branch therefore still comes
            // back with this token, which the method passes on unchanged.
            oQueryView.DERIVED_TABLE_PH = "%DERIVED_TABLE_OID";

            //###########################################################
            //
            //           Get the Query based on Entity Type
            //
            //###########################################################
            if (poEntity.EntityType == EntityTypeEnum.etDocumentEntity || poEntity.EntityType == EntityTypeEnum.etDocumentDraftEntity || (poEntity.IsCustomEntity == false && poEntity.EntityType == EntityTypeEnum.etStandard))
            {
                // Reached for document entities, document drafts and standard entities whose
                // IsCustomEntity is false. A standard entity with IsCustomEntity true fails this
                // test and goes to the later etStandard branch, so the order of the two tests
                // decides a standard entity's path. Inside this branch only the cast type code
                // matters: it is compared against one enum value per block, the first match wins,
                // and a code with no block leaves select, from and view unassigned.
                dmsHelper.EntityTypeCodeEnum oEntityTypeCode = (dmsHelper.EntityTypeCodeEnum)poEntity.EntityTypeCode;

                // Entity metadata shows the pattern nearly every built-in block repeats. First
                // comes a select chosen by column set, then a FROM that ignores the column set,
                // then a view for all, compact or custom.
                if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcEntityMetaData)
                {
                    // csCount produces a single ListCount column, csIdentity uses the type's
                    // identity constant, and every other set (all, compact, custom) falls into the
                    // else and gets the OID constant.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ENTITYMETADATA_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ENTITYMETADATA_ATTRIBUTE_OID;
                    // The FROM does not depend on the column set, so a count reads the same tables
                    // as a full listing of the same type.
                    oQueryView.DERIVED_TABLE_FROM = VIEW_ENTITYMETADATA_FROM;

                    // ENTITY_VIEW_SQL is assigned only for all, compact and custom, and csCount
                    // and csIdentity leave it unassigned. Custom goes to GetCustomView with poDB
                    // and the whole query, without poEntity, so the custom view is built from the
                    // query alone.
                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ENTITYMETADATA_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ENTITYMETADATA_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcAttributeMetaData)
                {
                    // Attribute metadata keeps the same three-way select with its own constants.
                    // Its view, however, is produced at run time by a stored procedure instead of
                    // coming from a constant.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_OID;
                    // As in the other blocks, the FROM is set for every column set, including
                    // count and identity.
                    oQueryView.DERIVED_TABLE_FROM = VIEW_ATTRIBUTEMETADATA_FROM;

                    // Only all and compact build a view here, and both get the same SQL because
                    // nothing in the argument object carries the column set. In this block
                    // csCustom, like count and identity, leaves ENTITY_VIEW_SQL unassigned, which
                    // differs from every other built-in block.
                    if (oColumnSet == ColumnSetEnum.csAll || oColumnSet == ColumnSetEnum.csCompact)
                    {
                        // A new argument object is created on each pass, so no values from an
                        // earlier call are carried over.
                        oFieldListArgs = new CFieldListViewArgs();
                        // EntityID is passed as a fixed 0 instead of poEntity's ID.
                        oFieldListArgs.EntityID = 0;
                        // The session user's ID, groups and super-admin flag are copied in so the
                        // procedure receives who is asking. If poDB.Session or WhoAmI is null,
                        // these reads throw NullReferenceException.
                        oFieldListArgs.UserID = poDB.Session.WhoAmI.UserID;
                        // The user's groups are flattened to one string by GetString before being
                        // passed.
                        oFieldListArgs.UserGroups = poDB.Session.WhoAmI.UserGroups.GetString();
                        oFieldListArgs.IsInSuperAdminRole = poDB.Session.WhoAmI.IsInSuperAdminRole;
                        // RetriveAllRecords is set to false explicitly for this call.
                        oFieldListArgs.RetriveAllRecords = false;
                        // poDB is cast to IPersistContext, so an IDB that does not implement that
                        // interface throws InvalidCastException here. The adaptor passes itself as
                        // the third argument, and this call must finish before SQL is read on the
                        // next line.
                        ExecuteStoredProcedure((dmsHelper.IPersistContext)poDB, StoredProcedureType.spCreateFieldListView, this, oFieldListArgs);
                        // SQL is read only after the procedure has run. Reading it earlier would
                        // return whatever a freshly constructed argument object holds.
                        oQueryView.ENTITY_VIEW_SQL = oFieldListArgs.SQL;
                    }
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcSecurityLabel)
                {
                    // Security labels follow the constant-driven pattern: a literal ListCount
                    // count, then VIEW_SECURITYLABEL_ identity or OID selects and matching all or
                    // compact views.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SECURITYLABEL_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SECURITYLABEL_ATTRIBUTE_OID;
                    // All column sets of this type share VIEW_SECURITYLABEL_FROM.
                    oQueryView.DERIVED_TABLE_FROM = VIEW_SECURITYLABEL_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SECURITYLABEL_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SECURITYLABEL_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcDocument_Draft)
                {
                    // Document drafts count with VIEW_DOC_ATTRIBUTE_COUNT instead of the literal
                    // COUNT(*) text. They share that constant with documents and with both
                    // user-defined document-type branches at the end.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;
                    // Drafts share every select and view constant with documents, so this FROM
                    // constant is the only thing that separates the two listings.
                    oQueryView.DERIVED_TABLE_FROM = VIEW_DOC_DRAFT_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_DOC_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_DOC_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcDocument)
                {
                    // Documents use the same VIEW_DOC_ATTRIBUTE_ constants as drafts. The two
                    // document-type branches below use them too, so editing one of these constants
                    // changes four listing paths at once.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;
                    // VIEW_DOC_FROM is the only assignment that differs from the draft block
                    // above.
                    oQueryView.DERIVED_TABLE_FROM = VIEW_DOC_FROM;

                    // VIEW_DOC_ALL and VIEW_DOC_COMPACT are also used by the draft block, so a
                    // change to either affects both lists.
                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_DOC_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_DOC_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcFile)
                {
                    // Files return to the literal ListCount count, with VIEW_FILE_ identity, OID,
                    // FROM, all and compact constants. Every block from here on has this shape and
                    // differs only in its constant prefix.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_FILE_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_FILE_ATTRIBUTE_OID;
                    // The FROM is set even for csCount, because the count select needs tables to
                    // count over.
                    oQueryView.DERIVED_TABLE_FROM = VIEW_FILE_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_FILE_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_FILE_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcRolePrivilegeLink)
                {
                    // Role-privilege links use the VIEW_ROLEPRIVILEGELINK_ constants. A type code
                    // added to the enum needs a block like this in the chain, or it returns with
                    // only the placeholder set.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_ROLEPRIVILEGELINK_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ROLEPRIVILEGELINK_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ROLEPRIVILEGELINK_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcAnnotation)
                {
                    // Annotations share the literal count text with the other non-document types.
                    // Counts therefore differ between these types only through their FROM
                    // constant.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ANNOTATION_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ANNOTATION_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_ANNOTATION_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ANNOTATION_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ANNOTATION_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcTag)
                {
                    // Tags use the identity select only when csIdentity is asked for. Any other
                    // set except count, custom included, selects the OID columns.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_TAG_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_TAG_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_TAG_FROM;

                    // For tags, as in every block with constant views, csAll and csCompact pick
                    // different constants while csCustom ignores the VIEW_TAG_ view constants
                    // entirely.
                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_TAG_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_TAG_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcFolder)
                {
                    // Folders use the VIEW_FOLDER_ constants. Within a block the select, FROM and
                    // view assignments are independent of each other, so their order does not
                    // matter.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_FOLDER_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_FOLDER_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_FOLDER_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_FOLDER_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_FOLDER_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcComments)
                {
                    // Comments use the VIEW_COMMENTS_ constants with a literal ListCount count.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_COMMENTS_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_COMMENTS_ATTRIBUTE_OID;
                    // Comment listings read from VIEW_COMMENTS_FROM for every column set.
                    oQueryView.DERIVED_TABLE_FROM = VIEW_COMMENTS_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_COMMENTS_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_COMMENTS_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcFilestore)
                {
                    // Filestores use the VIEW_FILESTORE_ constants. The else-if chain means this
                    // block runs only when no earlier type code matched.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_FILESTORE_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_FILESTORE_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_FILESTORE_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_FILESTORE_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_FILESTORE_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcDirectory)
                {
                    // Directories use the VIEW_DIRECTORY_ constants and the same count, identity
                    // or OID split.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_DIRECTORY_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_DIRECTORY_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_DIRECTORY_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_DIRECTORY_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_DIRECTORY_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcAuditTrail)
                {
                    // Audit trail records use the VIEW_AUDITTRAIL_ constants, kept separate from
                    // the audit event constants in the next block.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_AUDITTRAIL_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_AUDITTRAIL_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_AUDITTRAIL_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_AUDITTRAIL_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_AUDITTRAIL_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcAuditEvent)
                {
                    // Audit events are a separate type code from audit trail, with their own
                    // VIEW_AUDITEVENT_ select, FROM and view constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_AUDITEVENT_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_AUDITEVENT_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_AUDITEVENT_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_AUDITEVENT_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_AUDITEVENT_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcEncryption)
                {
                    // Encryption records use the VIEW_ENCRYPTION_ constants. As everywhere in this
                    // chain, count and identity requests assign no column view.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ENCRYPTION_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ENCRYPTION_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_ENCRYPTION_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ENCRYPTION_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ENCRYPTION_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcProcessLog)
                {
                    // Process log records use the VIEW_PROCESSLOG_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_PROCESSLOG_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_PROCESSLOG_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_PROCESSLOG_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_PROCESSLOG_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_PROCESSLOG_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcListData)
                {
                    // List data uses the VIEW_LISTDATA_ constants. This is the built-in type code,
                    // separate from the user-defined data lists handled in the etStandard branch
                    // further down.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_LISTDATA_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_LISTDATA_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_LISTDATA_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_LISTDATA_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_LISTDATA_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcFieldGroup)
                {
                    // Field groups use the VIEW_FIELDGROUP_ constants with the standard three-way
                    // select.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_FIELDGROUP_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_FIELDGROUP_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_FIELDGROUP_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_FIELDGROUP_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_FIELDGROUP_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcStamp)
                {
                    // Stamps use the VIEW_STAMP_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_STAMP_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_STAMP_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_STAMP_FROM;

                    // csCompact picks VIEW_STAMP_COMPACT. A column set outside the three tested
                    // values would leave the view unassigned here, as in every block.
                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_STAMP_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_STAMP_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcFileTemplate)
                {
                    // File templates use the VIEW_FILETEMPLATE_ constants, kept apart from the
                    // plain file constants above.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_FILETEMPLATE_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_FILETEMPLATE_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_FILETEMPLATE_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_FILETEMPLATE_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_FILETEMPLATE_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcSavedReport)
                {
                    // Saved reports use the VIEW_SAVEDREPORT_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SAVEDREPORT_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SAVEDREPORT_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_SAVEDREPORT_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SAVEDREPORT_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SAVEDREPORT_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcSavedQuery)
                {
                    // Saved queries use the VIEW_SAVEDQUERY_ constants, with the literal ListCount
                    // count shared with the other non-document types.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SAVEDQUERY_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SAVEDQUERY_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_SAVEDQUERY_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SAVEDQUERY_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SAVEDQUERY_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcUserAudit)
                {
                    // User audit records use the VIEW_USERAUDIT_ constants, apart from both audit
                    // trail and audit event.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_USERAUDIT_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_USERAUDIT_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_USERAUDIT_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_USERAUDIT_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_USERAUDIT_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcUser)
                {
                    // Users use the VIEW_USER_ constants for identity, OID, FROM and the two fixed
                    // views.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_USER_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_USER_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_USER_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_USER_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_USER_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcGroup)
                {
                    // Groups use the VIEW_GROUP_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_GROUP_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_GROUP_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_GROUP_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_GROUP_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_GROUP_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcSpGroup)
                {
                    // tcSpGroup uses constants named VIEW_SP_GROUP_, with an underscore that the
                    // VIEW_GROUP_ set above does not have. Take care not to mix the two sets up
                    // when editing.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SP_GROUP_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SP_GROUP_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_SP_GROUP_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SP_GROUP_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SP_GROUP_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcRole)
                {
                    // Roles use the VIEW_ROLE_ constants, separate from the role-privilege link
                    // constants earlier in the chain.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ROLE_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ROLE_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_ROLE_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ROLE_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ROLE_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcRetentionLabel)
                {
                    // Retention labels use the VIEW_RETENTIONLABEL_ constants, separate from the
                    // security label set.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_RETENTIONLABEL_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_RETENTIONLABEL_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_RETENTIONLABEL_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_RETENTIONLABEL_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_RETENTIONLABEL_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcCalloutSubscription)
                {
                    // Callout subscriptions use the VIEW_CALLOUTSUBSCRIPTION_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_CALLOUTSUBSCRIPTION_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_CALLOUTSUBSCRIPTION_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_CALLOUTSUBSCRIPTION_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcSchedule)
                {
                    // Schedules use the VIEW_SCHEDULE_ constants with the usual select split.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SCHEDULE_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SCHEDULE_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_SCHEDULE_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SCHEDULE_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SCHEDULE_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcJobMetaData)
                {
                    // Job metadata uses the VIEW_JOBMETADATA_ constants. The next block handles
                    // the job queue with its own set.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_JOBMETADATA_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_JOBMETADATA_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_JOBMETADATA_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_JOBMETADATA_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_JOBMETADATA_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcJobQueue)
                {
                    // Job queue entries use the VIEW_JOBQUEUE_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_JOBQUEUE_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_JOBQUEUE_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_JOBQUEUE_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_JOBQUEUE_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_JOBQUEUE_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcRecordSeries)
                {
                    // Record series use the VIEW_RECORDSERIES_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_RECORDSERIES_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_RECORDSERIES_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_RECORDSERIES_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_RECORDSERIES_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_RECORDSERIES_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcStringData)
                {
                    // String data uses the VIEW_STRINGDATA_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_STRINGDATA_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_STRINGDATA_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_STRINGDATA_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_STRINGDATA_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_STRINGDATA_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcClientCache)
                {
                    // Client cache entries use the VIEW_CLIENTCACHE_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_CLIENTCACHE_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_CLIENTCACHE_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_CLIENTCACHE_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_CLIENTCACHE_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_CLIENTCACHE_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcReminder)
                {
                    // Reminders use the VIEW_REMINDER_ constants. The entity reminder type in the
                    // next block is a different code with different constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_REMINDER_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_REMINDER_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_REMINDER_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_REMINDER_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_REMINDER_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcEntityReminder)
                {
                    // Entity reminders use their own VIEW_ENTITYREMINDER_ constants, not those of
                    // tcReminder.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ENTITYREMINDER_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ENTITYREMINDER_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_ENTITYREMINDER_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ENTITYREMINDER_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ENTITYREMINDER_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcDbList)
                {
                    // tcDbList uses the VIEW_DBLIST_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_DBLIST_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_DBLIST_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_DBLIST_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_DBLIST_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_DBLIST_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcRegistry)
                {
                    // Registry entries use the VIEW_REGISTRY_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_REGISTRY_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_REGISTRY_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_REGISTRY_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_REGISTRY_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_REGISTRY_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcSecureEntity)
                {
                    // Secure entities use the VIEW_SECUREENTITY_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SECUREENTITY_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_SECUREENTITY_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_SECUREENTITY_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SECUREENTITY_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_SECUREENTITY_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcEntityLink)
                {
                    // Entity links use the VIEW_ENTITYLINK_ constants.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ENTITYLINK_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_ENTITYLINK_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_ENTITYLINK_FROM;

                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ENTITYLINK_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_ENTITYLINK_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
                else if (oEntityTypeCode == dmsHelper.EntityTypeCodeEnum.tcPolicy)
                {
                    // Policies are the last type code in the chain. A code that reaches past this
                    // block without a match gets no select, FROM or view from this method.
                    if (oColumnSet == ColumnSetEnum.csCount)
                        oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount ";
                    else if (oColumnSet == ColumnSetEnum.csIdentity)
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_POLICY_ATTRIBUTE_IDENTITY;
                    else
                        oQueryView.DERIVED_TABLE_SELECT = VIEW_POLICY_ATTRIBUTE_OID;
                    oQueryView.DERIVED_TABLE_FROM = VIEW_POLICY_FROM;

                    // Policy views follow the same all, compact or custom rule as every other
                    // constant-driven block.
                    if (oColumnSet == ColumnSetEnum.csAll)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_POLICY_ALL;
                    else if (oColumnSet == ColumnSetEnum.csCompact)
                        oQueryView.ENTITY_VIEW_SQL = VIEW_POLICY_COMPACT;
                    else if (oColumnSet == ColumnSetEnum.csCustom)
                        oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                }
            }
            else if (poEntity.EntityType == EntityTypeEnum.etStandard)
            {
                // User-defined data lists have no constants, so the select is built from the
                // entity's own schema names; the count text has no trailing space but yields the
                // same ListCount column. For example, table tblInvoice with key InvoiceID, name
                // key InvoiceNo and code 1050 gives the identity select " tblInvoice.InvoiceID AS
                // EntityObjectID,tblInvoice.InvoiceNo AS EntityObjectIDName,1050 AS
                // EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion".
                // Identity needs both PrimaryKey and PrimaryNameKey to be non-null, while the OID
                // form needs only PrimaryKey.
                if (oColumnSet == ColumnSetEnum.csCount)
                    oQueryView.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount";
                else if (oColumnSet == ColumnSetEnum.csIdentity)
                    oQueryView.DERIVED_TABLE_SELECT = " " + poEntity.SchemaName + "." + poEntity.Attributes.PrimaryKey.SchemaName + " AS EntityObjectID," + poEntity.SchemaName + "." + poEntity.Attributes.PrimaryNameKey.SchemaName + " AS EntityObjectIDName," + poEntity.EntityTypeCode.ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
                else
                    oQueryView.DERIVED_TABLE_SELECT = " " + poEntity.SchemaName + "." + poEntity.Attributes.PrimaryKey.SchemaName + " AS OID ";
                // The FROM is just the entity's table name with no joins, so every column named in
                // the select must come from that one table.
                oQueryView.DERIVED_TABLE_FROM = poEntity.SchemaName;
                // Unlike the built-in blocks, this branch assigns ENTITY_VIEW_SQL for every column
                // set. Custom goes to GetCustomView, and count, identity, all and compact all go
                // to GetDataListView, which receives the column set.
                if (oColumnSet == ColumnSetEnum.csCustom)
                    oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                else
                    oQueryView.ENTITY_VIEW_SQL = GetDataListView(poDB, poEntity, oColumnSet);
            }
            else if (poEntity.EntityType == EntityTypeEnum.etDocTypeEntity)
            {
                // The primary key name is read once and used in both join conditions below. A null
                // PrimaryKey throws here, before any SQL is built.
                sPrimaryKeySchemaName = poEntity.Attributes.PrimaryKey.SchemaName;

                // User-defined document types reuse the built-in VIEW_DOC_ATTRIBUTE_ select
                // constants, so their count, identity and OID select text matches that of plain
                // document listings.
                if (oColumnSet == ColumnSetEnum.csCount)
                    oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
                else if (oColumnSet == ColumnSetEnum.csIdentity)
                    oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
                else
                    oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;

                // The inner joins keep only rows found in all three tables, limited to
                // tblDocVersions rows with FileMajorVersion -1 and to positive DocumentIDs. For
                // table tblContract and key DocID the text is "((tblContract INNER JOIN
                // tblDocVersions ON (tblContract.DocID = tblDocVersions.DocumentID AND
                // tblDocVersions.FileMajorVersion = -1)) INNER JOIN tblDocument ON
                // (tblContract.DocID = tblDocument.DocumentID AND tblDocument.DocumentID > 0))".
                oQueryView.DERIVED_TABLE_FROM = "((" + poEntity.SchemaName + " INNER JOIN tblDocVersions ON (" + poEntity.SchemaName + "." + sPrimaryKeySchemaName + " = tblDocVersions.DocumentID" + " AND tblDocVersions.FileMajorVersion = -1))" + " INNER JOIN tblDocument ON (" + poEntity.SchemaName + "." + sPrimaryKeySchemaName + " = tblDocument.DocumentID" + " AND tblDocument.DocumentID > 0))";

                // Every non-custom column set, count and identity included, gets a view from
                // GetDocTypeView with the column set. Custom goes to GetCustomView, as in the
                // other branches.
                if (oColumnSet == ColumnSetEnum.csCustom)
                    oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                else
                    oQueryView.ENTITY_VIEW_SQL = GetDocTypeView(poDB, poEntity, oColumnSet);
            }
            else if (poEntity.EntityType == EntityTypeEnum.etDocTypeDraftEntity)
            {
                // Drafts of a document type use the same key name and select constants as the
                // published type. Only the table name and the sign test on DocumentID differ.
                sPrimaryKeySchemaName = poEntity.Attributes.PrimaryKey.SchemaName;

                // The select choice is identical to the document-type branch above, so count,
                // identity and OID text is the same for drafts and published records.
                if (oColumnSet == ColumnSetEnum.csCount)
                    oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
                else if (oColumnSet == ColumnSetEnum.csIdentity)
                    oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
                else
                    oQueryView.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;

                // The table name is passed through moddmsHelper.GetVirtualEntitySchemaName, called
                // three times with the same argument. The tblDocument condition keeps only
                // negative DocumentIDs, the mirror of the > 0 test above, so a DocumentID of 0
                // meets neither test and appears in neither listing. In every other respect the
                // string is built exactly as in the document-type branch.
                oQueryView.DERIVED_TABLE_FROM = "((" + moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName) + " INNER JOIN tblDocVersions ON (" + moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName) + "." + sPrimaryKeySchemaName + " = tblDocVersions.DocumentID" + " AND tblDocVersions.FileMajorVersion = -1))" + " INNER JOIN tblDocument ON (" + moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName) + "." + sPrimaryKeySchemaName + " = tblDocument.DocumentID" + " AND tblDocument.DocumentID < 0))";

                // GetDocTypeView receives the original poEntity, not the virtual schema name. It
                // therefore gets the same arguments for drafts as for the published type with the
                // same column set.
                if (oColumnSet == ColumnSetEnum.csCustom)
                    oQueryView.ENTITY_VIEW_SQL = GetCustomView(poDB, poQuery);
                else
                    oQueryView.ENTITY_VIEW_SQL = GetDocTypeView(poDB, poEntity, oColumnSet);
            }
            // The view is returned even when nothing matched. Any other EntityType, or a built-in
            // type code missing from the chain, yields an instance on which this method set only
            // DERIVED_TABLE_PH.
            return oQueryView;
        }
    }
}
