	/*
	 * Fills a QueryView with the SQL fragments that a list query needs for one entity and one
	 * column set: a derived-table select list, a derived-table source and the entity view text,
	 * plus a fixed placeholder token. The entity's EntityType chooses among three paths. Built-in
	 * kinds are dispatched on EntityTypeCode to fixed text constants. User-defined entities get a
	 * select list and source built from their schema and key names. Document-type entities and
	 * their drafts are joined against the document and version tables. The view text comes from a
	 * constant, from GetCustomView, GetDataListView or GetDocTypeView, or, for attribute metadata,
	 * from a stored-procedure run that takes the session user's identity.
	 */
	using System.Data;
	using System.Data.SqlClient;

	using dmsHelper;
	namespace renvevex
	{
		internal partial class CDBMSSQL: IDBAdaptor 
		{
			/// <summary>
			/// Builds a new QueryView on every call and reads poQuery only for its ColumnSet and to
			/// pass it to GetCustomView. poDB supplies the session identity for attribute metadata
			/// and is passed through to the view builders. The branch is chosen by
			/// poEntity.EntityType first and then, for built-in kinds, by EntityTypeCode. A type or
			/// code that matches no branch raises no error; the object comes back with only the
			/// placeholder token set.
			/// </summary>
			private QueryView GetViewPlaceHolders(IDB poDB, CEntity poEntity, CQuery poQuery) {					
				// Holds the stored-procedure arguments. It stays null except on the
				// attribute-metadata path with csAll or csCompact, which is the only place it is
				// created.
				CFieldListViewArgs loArgs = null;
				// Any field that a path below leaves unassigned keeps whatever value
				// CreateInstance gave it. For example, the built-in kinds never assign
				// ENTITY_VIEW_SQL for csCount or csIdentity.
				QueryView loReturn = QueryView.CreateInstance();

				// Just place holders
				ColumnSetEnum columnSet = poQuery.ColumnSet ;
				// This is assigned before any branching, so it is present on every returned
				// object, including objects where no entity branch matched.
				loReturn.DERIVED_TABLE_PH = "%DERIVED_TABLE_OID" ;

				// System Entities
				if(poEntity.EntityType == EntityTypeEnum.etDocumentEntity || poEntity.EntityType == EntityTypeEnum.etDocumentDraftEntity || 
					(poEntity.IsCustomEntity == false && poEntity.EntityType == EntityTypeEnum.etCustomEntity)) {
					// Three cases land in this block and are told apart only by EntityTypeCode:
					// documents, document drafts, and etCustomEntity entities whose IsCustomEntity
					// is false. An etCustomEntity with IsCustomEntity true skips this block and
					// reaches the custom-entity branch further down. The cast takes the integer
					// code as it is. A value that equals none of the codes tested below falls
					// through the whole chain without assigning a select list, source or view.
					EntityTypeCodeEnum voSysEntityCode = (EntityTypeCodeEnum) poEntity.EntityTypeCode ;
					// Entity metadata shows the pattern that every built-in kind below repeats.
					// The select list is a row count for csCount, identity columns for csIdentity,
					// and the OID constant for every other set, including csAll, csCompact and
					// csCustom. The source is always the kind's FROM constant. View text is
					// assigned only for csAll, csCompact and csCustom.
					if(voSysEntityCode == EntityTypeCodeEnum.idmsEntityMetadata) {						
						// Example: csCount produces the select " COUNT(*) AS ListCount " over
						// VIEW_ENTITYMETADATA_FROM and assigns no view text, so the result has a
						// single column named ListCount.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ENTITYMETADATA_ATTRIBUTE_IDENTITY;
						} else {
							// This else also catches any ColumnSetEnum value that is not tested by
							// name, and such a value selects the OID constant.
							loReturn.DERIVED_TABLE_SELECT = VIEW_ENTITYMETADATA_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_ENTITYMETADATA_FROM; 
						// csAll and csCompact share the same OID select list and source, so for
						// these two sets only the view text differs.
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ENTITYMETADATA_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ENTITYMETADATA_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							// The custom view is built from poDB and poQuery alone; the entity is
							// not passed. Every built-in kind makes this same call for csCustom.
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsAttributeMetadata) {
						//Query from Stored Procedure
						if(columnSet == ColumnSetEnum.csCount) {
							// Attribute metadata uses the same count, identity and OID choice as
							// the other kinds. Only its view text is produced differently.
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_OID;
						}
						// The source is still a constant here; only the view text comes from the
						// procedure run below.
						loReturn.DERIVED_TABLE_FROM = VIEW_ATTRIBUTEMETADATA_FROM; 
						// Only csAll and csCompact produce view text for attribute metadata, and
						// both build identical arguments, because the column set is not among
						// them. csCustom assigns no ENTITY_VIEW_SQL on this path, unlike every
						// other built-in kind.
						if(columnSet == ColumnSetEnum.csAll || columnSet == ColumnSetEnum.csCompact) {
							// A new argument object is created for each call, so its SQL property
							// starts as the constructor leaves it and carries nothing over from
							// earlier calls.
							loArgs = new CFieldListViewArgs();
							// EntityID is fixed at 0 on this path rather than taken from poEntity.
							loArgs.EntityID = 0;
							// The caller's user ID, group list (flattened to one string by
							// GetString) and super-admin flag come from the session. The procedure
							// therefore receives who is asking, and its output can differ from
							// user to user for the same query.
							loArgs.UserID = poDB.Session.WhoAmI.UserID;
							loArgs.UserGroups = poDB.Session.WhoAmI.UserGroups.GetString();
							loArgs.IsInSuperAdminRole = poDB.Session.WhoAmI.IsInSuperAdminRole;
							// RetriveAllRecords is passed as false on every call from this method.
							loArgs.RetriveAllRecords = false;

							// Runs procedure index 22 through poDB cast to IPersistContext, with
							// this adaptor as the third argument. The explicit cast throws
							// InvalidCastException if poDB does not implement that interface.
							this.ExecuteStoredProcedure((IPersistContext)poDB, 22, this, loArgs);
							// The view text is read back from loArgs.SQL after the call returns,
							// so the run above must fill that property. The two lines cannot swap
							// order.
							loReturn.ENTITY_VIEW_SQL = loArgs.SQL;
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsSecurityLabel) {
						// Security labels follow the standard pattern with the VIEW_SECURITYLABEL
						// constants, including the literal count.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SECURITYLABEL_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SECURITYLABEL_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_SECURITYLABEL_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SECURITYLABEL_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SECURITYLABEL_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsDocumentDraft) {
						// Drafts differ from most kinds in the count case: they use
						// VIEW_DOC_ATTRIBUTE_COUNT instead of the literal count expression. They
						// also share all three select constants with documents.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;
						}
						// This source constant is the only difference from the document branch
						// below. The view text uses the shared VIEW_DOC_ALL and VIEW_DOC_COMPACT,
						// so editing either one changes both documents and drafts, and the
						// document-type branches too for the select constants.
						loReturn.DERIVED_TABLE_FROM = VIEW_DOC_DRAFT_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_DOC_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_DOC_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsDocument) {
						// Documents take the same VIEW_DOC select constants as drafts, count
						// included, and read from VIEW_DOC_FROM.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_DOC_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_DOC_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_DOC_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsFile) {
						// From files down to the end of this chain, every kind uses the literal
						// count expression again; only the constant family changes from branch to
						// branch.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_FILE_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_FILE_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_FILE_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_FILE_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_FILE_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsRolePrivilegeLink) {
						// Any kind added to this chain needs five constants of its own family
						// (IDENTITY, OID, FROM, ALL, COMPACT) plus the GetCustomView call. A kind
						// without them cannot produce all column sets.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_ROLEPRIVILEGELINK_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ROLEPRIVILEGELINK_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ROLEPRIVILEGELINK_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsAnnotation) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ANNOTATION_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ANNOTATION_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_ANNOTATION_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ANNOTATION_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ANNOTATION_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsAnnotationTag) {
						// Constant family names do not always follow the enum name: annotation
						// tags use the VIEW_TAG constants. The family has to be looked up in its
						// branch, not inferred from the code's name.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_TAG_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_TAG_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_TAG_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_TAG_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_TAG_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsFolder) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_FOLDER_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_FOLDER_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_FOLDER_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_FOLDER_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_FOLDER_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsComment) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							// Comments use the plural VIEW_COMMENTS family.
							loReturn.DERIVED_TABLE_SELECT = VIEW_COMMENTS_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_COMMENTS_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_COMMENTS_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_COMMENTS_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_COMMENTS_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsFilestore) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_FILESTORE_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_FILESTORE_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_FILESTORE_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_FILESTORE_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_FILESTORE_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsDirectory) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_DIRECTORY_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_DIRECTORY_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_DIRECTORY_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_DIRECTORY_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_DIRECTORY_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsAuditTrail) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_AUDITTRAIL_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_AUDITTRAIL_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_AUDITTRAIL_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_AUDITTRAIL_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_AUDITTRAIL_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsAuditEvent) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_AUDITEVENT_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_AUDITEVENT_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_AUDITEVENT_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_AUDITEVENT_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_AUDITEVENT_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsEncryptionVault) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ENCRYPTION_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ENCRYPTION_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_ENCRYPTION_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ENCRYPTION_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ENCRYPTION_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsProcessLog) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_PROCESSLOG_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_PROCESSLOG_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_PROCESSLOG_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_PROCESSLOG_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_PROCESSLOG_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsListData) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_LISTDATA_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_LISTDATA_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_LISTDATA_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_LISTDATA_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_LISTDATA_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsFieldGroup) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_FIELDGROUP_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_FIELDGROUP_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_FIELDGROUP_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_FIELDGROUP_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_FIELDGROUP_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsStamp) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_STAMP_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_STAMP_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_STAMP_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_STAMP_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_STAMP_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsFileTemplate) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_FILETEMPLATE_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_FILETEMPLATE_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_FILETEMPLATE_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_FILETEMPLATE_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_FILETEMPLATE_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsSavedReport) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SAVEDREPORT_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SAVEDREPORT_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_SAVEDREPORT_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SAVEDREPORT_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SAVEDREPORT_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsSavedQuery) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SAVEDQUERY_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SAVEDQUERY_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_SAVEDQUERY_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SAVEDQUERY_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SAVEDQUERY_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsUserAudit) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_USERAUDIT_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_USERAUDIT_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_USERAUDIT_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_USERAUDIT_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_USERAUDIT_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsUser) {
						// Users, groups and roles each have their own branch and constants. A
						// change made to one of them's select or view text does not carry over to
						// the others.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_USER_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_USER_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_USER_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_USER_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_USER_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsGroup) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_GROUP_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_GROUP_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_GROUP_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_GROUP_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_GROUP_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsSecureEntityProperty) {
						// The secure-entity-property code uses the VIEW_SP_GROUP family, which is
						// not named after the code.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SP_GROUP_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SP_GROUP_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_SP_GROUP_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SP_GROUP_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SP_GROUP_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsRole) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ROLE_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ROLE_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_ROLE_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ROLE_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ROLE_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsRetentionLabel) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_RETENTIONLABEL_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_RETENTIONLABEL_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_RETENTIONLABEL_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_RETENTIONLABEL_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_RETENTIONLABEL_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsCalloutSubscription) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_CALLOUTSUBSCRIPTION_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_CALLOUTSUBSCRIPTION_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_CALLOUTSUBSCRIPTION_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsSchedule) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SCHEDULE_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SCHEDULE_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_SCHEDULE_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SCHEDULE_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SCHEDULE_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsJobMetadata) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_JOBMETADATA_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_JOBMETADATA_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_JOBMETADATA_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_JOBMETADATA_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_JOBMETADATA_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsJobQueue) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_JOBQUEUE_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_JOBQUEUE_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_JOBQUEUE_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_JOBQUEUE_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_JOBQUEUE_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsRecordSeries) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_RECORDSERIES_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_RECORDSERIES_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_RECORDSERIES_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_RECORDSERIES_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_RECORDSERIES_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsStringData) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_STRINGDATA_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_STRINGDATA_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_STRINGDATA_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_STRINGDATA_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_STRINGDATA_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsCacheUser) {
						// The cache-user code uses the VIEW_CLIENTCACHE family.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_CLIENTCACHE_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_CLIENTCACHE_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_CLIENTCACHE_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_CLIENTCACHE_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_CLIENTCACHE_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsReminder) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_REMINDER_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_REMINDER_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_REMINDER_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_REMINDER_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_REMINDER_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsEntityReminder) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ENTITYREMINDER_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ENTITYREMINDER_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_ENTITYREMINDER_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ENTITYREMINDER_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ENTITYREMINDER_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsDBList) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_DBLIST_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_DBLIST_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_DBLIST_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_DBLIST_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_DBLIST_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsRegistry) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_REGISTRY_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_REGISTRY_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_REGISTRY_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_REGISTRY_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_REGISTRY_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsSecureEntity) {
						// Secure entities, listed here, are separate from secure entity
						// properties, which use VIEW_SP_GROUP further up.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SECUREENTITY_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_SECUREENTITY_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_SECUREENTITY_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SECUREENTITY_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_SECUREENTITY_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					}  else if(voSysEntityCode == EntityTypeCodeEnum.idmsEntityLink) {
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ENTITYLINK_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_ENTITYLINK_ATTRIBUTE_OID;
						}						
						loReturn.DERIVED_TABLE_FROM = VIEW_ENTITYLINK_FROM; 
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ENTITYLINK_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_ENTITYLINK_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} else if(voSysEntityCode == EntityTypeCodeEnum.idmsPolicy) {
						// Policy is the last tested code. A code not listed anywhere in this chain
						// leaves the select list, source and view unassigned, with no exception.
						if(columnSet == ColumnSetEnum.csCount) {
							loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount " ;
						} else if(columnSet == ColumnSetEnum.csIdentity) {
							loReturn.DERIVED_TABLE_SELECT = VIEW_POLICY_ATTRIBUTE_IDENTITY;
						} else {
							loReturn.DERIVED_TABLE_SELECT = VIEW_POLICY_ATTRIBUTE_OID;
						}
						loReturn.DERIVED_TABLE_FROM = VIEW_POLICY_FROM;
						if(columnSet == ColumnSetEnum.csAll) {
							loReturn.ENTITY_VIEW_SQL = VIEW_POLICY_ALL;
						} else if(columnSet == ColumnSetEnum.csCompact) {
							loReturn.ENTITY_VIEW_SQL = VIEW_POLICY_COMPACT;
						} else if (columnSet == ColumnSetEnum.csCustom) {
							loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
						}
					} 
				} else if(poEntity.EntityType == EntityTypeEnum.etCustomEntity) {
					// This branch is reached only for etCustomEntity with IsCustomEntity true,
					// because the false case was taken by the first block. The select list and
					// source are built from the entity's SchemaName and attribute key names
					// instead of constants, and those names go into the SQL unquoted, so each must
					// be a valid identifier exactly as written.
					if(columnSet == ColumnSetEnum.csCount) {
						loReturn.DERIVED_TABLE_SELECT = " COUNT(*) AS ListCount";
					} else if(columnSet == ColumnSetEnum.csIdentity) {
						// The identity columns are built by hand. Example: SchemaName tblInvoice,
						// primary key InvoiceID, name key InvoiceName and type code 1005 give "
						// tblInvoice.InvoiceID AS EntityObjectID,tblInvoice.InvoiceName AS
						// EntityObjectIDName,1005 AS EntityTypeCode,NULL AS EntityTypeCodeName,0
						// AS MajorVersion,0 AS MinorVersion". The type code is written as a number
						// literal, and the version columns are always zero.
						loReturn.DERIVED_TABLE_SELECT = " " + poEntity.SchemaName + "." + poEntity.Attributes.PrimaryKey.SchemaName + " AS EntityObjectID," +
							poEntity.SchemaName + "." + poEntity.Attributes.PrimaryNameKey.SchemaName + " AS EntityObjectIDName," +
							poEntity.EntityTypeCode.ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion" ;
					} else {
						// Every set other than count and identity, including csAll, csCompact and
						// csCustom, selects only the primary key aliased OID, for example "
						// tblInvoice.InvoiceID AS OID ".
						loReturn.DERIVED_TABLE_SELECT = " " + poEntity.SchemaName + "." + poEntity.Attributes.PrimaryKey.SchemaName + " AS OID ";
					}

					// The source is the table named by SchemaName, the same name that qualifies
					// the columns above. Both must stay the same string, or the qualified columns
					// will not resolve.
					loReturn.DERIVED_TABLE_FROM = poEntity.SchemaName ;					

					if(columnSet == ColumnSetEnum.csCustom) {
						loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
					} else {
						// Unlike the built-in kinds, this path requests view text for csCount and
						// csIdentity as well. GetDataListView receives the column set and decides
						// what each set returns.
						loReturn.ENTITY_VIEW_SQL = this.GetDataListView(poDB, poEntity, columnSet);
					}
				} else if(poEntity.EntityType == EntityTypeEnum.etDocTypeEntity) {
					// Document-type entities reuse the VIEW_DOC select constants, so their select
					// lists match plain documents. Only the source and the view text are specific
					// to the type.
					if(columnSet == ColumnSetEnum.csCount) {
						loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
					} else if(columnSet == ColumnSetEnum.csIdentity) {
						loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
					} else {
						loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;
					}					

					// Joins documents to their version rows and then to the type's own table on
					// its primary key. Example: with SchemaName tblContract and primary key
					// ContractID, the type join reads "INNER JOIN tblContract ON
					// (tblContract.ContractID = tblDocument.DocumentID AND tblDocument.DocumentID
					// > 0)". Only documents with a positive DocumentID and version rows whose
					// FileMajorVersion is -1 take part.
					loReturn.DERIVED_TABLE_FROM = "(( tblDocument INNER JOIN tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocument.DocumentID > 0 AND tblDocVersions.FileMajorVersion = -1) ) INNER JOIN " +
						poEntity.SchemaName + " ON (" + poEntity.SchemaName + "." + poEntity.Attributes.PrimaryKey.SchemaName + " = tblDocument.DocumentID AND tblDocument.DocumentID > 0))";

					if(columnSet == ColumnSetEnum.csCustom) {
						loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
					} else {
						// GetDocTypeView receives the column set, so it also decides the view text
						// for count and identity.
						loReturn.ENTITY_VIEW_SQL = this.GetDocTypeView(poDB, poEntity, columnSet);
					}
				} else if(poEntity.EntityType == EntityTypeEnum.etDocTypeDraftEntity) {
					// Drafts of document types take the same VIEW_DOC select constants as document
					// types and plain documents.
					if(columnSet == ColumnSetEnum.csCount) {
						loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_COUNT;
					} else if(columnSet == ColumnSetEnum.csIdentity) {
						loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_IDENTITY;
					} else {
						loReturn.DERIVED_TABLE_SELECT = VIEW_DOC_ATTRIBUTE_OID;
					}

					// This mirrors the document-type source with the sign reversed: DocumentID < 0
					// appears in both join conditions. Any DocumentID is therefore reachable
					// through at most one of the two branches, and zero through neither. The type
					// table name passes through moddmsHelper.GetVirtualEntitySchemaName twice with
					// the same input, once for the join target and once for its column qualifier.
					loReturn.DERIVED_TABLE_FROM = "(( tblDocument INNER JOIN tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocument.DocumentID < 0 AND tblDocVersions.FileMajorVersion = -1) ) INNER JOIN " +
						moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName) + " ON (" + moddmsHelper.GetVirtualEntitySchemaName(poEntity.SchemaName) + "." + poEntity.Attributes.PrimaryKey.SchemaName + " = tblDocument.DocumentID AND tblDocument.DocumentID < 0))";

					if(columnSet == ColumnSetEnum.csCustom) {
						loReturn.ENTITY_VIEW_SQL = this.GetCustomView(poDB, poQuery);
					} else {
						// The view text is built from the original poEntity, not from the name
						// returned by GetVirtualEntitySchemaName, so any draft-specific table
						// naming happens only in the source above.
						loReturn.ENTITY_VIEW_SQL = this.GetDocTypeView(poDB, poEntity, columnSet);
					}
				}

				// An EntityType other than the five tested here (document, document draft, custom,
				// document type and document type draft) returns the object with only
				// DERIVED_TABLE_PH assigned.
				return loReturn;
			}
		}
	}
