/*
 * Carries out folder operations against the database given through DB: it links and unlinks
 * documents, inserts, updates and deletes folders, and builds folder collections for the root
 * folders, for one ID or for any query. Each write first asks CAuthorizationManager for the needed
 * privilege; when refused, it raises a numbered error and returns a failure value. It then writes
 * and records an audit event, and the link operations also register a named event that carries
 * database and folder details. DB must be set before any call, because its setter also loads the
 * folder entity metadata that Save and Delete use for their privilege checks.
 */
namespace renvevex
{
    using dmsHelper;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class CVirtualFolderManager
    {
        private CDB moDB;
        /// <summary>
        /// Schema entity for type code 3, the folder type code also checked in
        /// AddFolderDocumentLink and Delete.
        /// </summary>
        private CEntity moEntityMetadata;

        /// <summary>
        /// Checks run in a fixed order: document type, set-folder permission on the document, the
        /// workflow restriction, then unlink permission on the folder. Only then is the link row
        /// deleted, the change audited and the event registered. Each refusal raises an error and
        /// returns false.
        /// </summary>
        public bool RemoveFolderDocumentLink(IEntity poDocument, IEntity poVirtualFolder)
        {
            bool lbRemoved = false;
            // Maps a derived entity type to its base type, so any subtype of document or workspace
            // passes this check.
            EntityTypeCodeEnum baseEntityTypeCode = (EntityTypeCodeEnum) moddmsHelper.GetBaseEntityTypeCode(poDocument.EntityTypeCode);
            if ((baseEntityTypeCode != EntityTypeCodeEnum.dcEntTypeDocument) && (baseEntityTypeCode != EntityTypeCodeEnum.dcEntTypeWorkspace))
            {
                return false;
            }
            CAuthorizationManager manager = new CAuthorizationManager();
            int accessResult = manager.EnforceObjectLevelAccess(this.moDB, poDocument, PrivilegeGroupEnum.pSetfolder, PermissionEnum.pSetfolder);
            // A result of 0 means allowed. A result of 1 raises one error code, and any other
            // nonzero value raises an error that names the Set Folder action and the document's
            // entity type.
            if (accessResult != 0)
            {
                if (accessResult == 1)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_SETFOLDER_DOCUMENT, "CVirtualFolderManager:RemoveFolderDocumentLink ", new string[0]);
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED, "CVirtualFolderManager:RemoveFolderDocumentLink ", new string[] { "Set Folder", this.moDB.Schema.Entities.GetEntityByTypeCode(poDocument.EntityTypeCode).Name });
                }
                return lbRemoved;
            }
            IDocument document = (IDocument) ((poDocument is CEntityProxy) ? ((CEntityProxy) poDocument).GetEntity(this.moDB) : poDocument);
            if (moddmsHelper.RestrictDocumentActionWhenInWorkflow(this.moDB, document))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_REMOVE_DOCUMENT_FROM_FOLDER_WHEN_IN_WORKFLOW, "CVirtualFolderManager:RemoveFolderDocumentLink ", new string[] { "Set Folder", this.moDB.Schema.Entities.GetEntityByTypeCode(poDocument.EntityTypeCode).Name });
                return lbRemoved;
            }
            accessResult = manager.EnforceObjectLevelAccess(this.moDB, poVirtualFolder, PrivilegeGroupEnum.pUnlink, PermissionEnum.pUnlink);
            if (accessResult != 0)
            {
                if (accessResult == 1)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_UNLINK_FOLDER, "CVirtualFolderManager:RemoveFolderDocumentLink ", new string[0]);
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_UNLINK_FOLDER, "CVirtualFolderManager:RemoveFolderDocumentLink ", new string[0]);
                }
                return lbRemoved;
            }
            CPassThroughQuery query = new CPassThroughQuery();
            IPersistContext moDB = this.moDB;
            // Removes every link row for this document and folder pair. When no row matches, the
            // method still audits, registers the event and returns true.
            query.SQL = "DELETE FROM tblFolderDocLink WHERE DocumentID = " + poDocument.EntityID.ToString() + " AND FolderID = " + poVirtualFolder.EntityID.ToString();
            moDB.ExecuteNonQuery(query);
            modAuditTrail.AuditEvent(this.moDB, ((ushort) 0x13FA).ToString(), EventGroupEnum.egModify, (int) baseEntityTypeCode, poDocument.EntityID, EventResultEnum.erSuccess, poVirtualFolder.EntityIDName, poDocument.MajorVersion, poDocument.MinorVersion);
            // Event payload; a null database or folder name is sent as an empty string.
            Dictionary<string, string> details = new Dictionary<string, string>
            {
                { 
                    "dbid",
                    $"{this.moDB.DBID}"
                },
                { 
                    "dbname",
                    this.moDB.DisplayName ?? ""
                },
                { 
                    "entitytypecode",
                    $"{poDocument.EntityTypeCode}"
                },
                { 
                    "entityid",
                    $"{poDocument.EntityID}"
                },
                { 
                    "folderid",
                    $"{poVirtualFolder.EntityID}"
                },
                { 
                    "foldername",
                    poVirtualFolder.EntityIDName ?? ""
                }
            };
            modEventSink.RegisterEvent(this.moDB.Session, "documentfolderremove", details);
            return true;
        }

        /// <summary>
        /// Returns the new link's key, or 0 whenever a check refuses or the insert affects no rows.
        /// Unlike removal, a wrong entity type throws instead of returning a failure value.
        /// </summary>
        public int AddFolderDocumentLink(IEntity poDocument, IEntity poVirtualFolder)
        {
            int liFolderDocLinkID = 0;
            string bstrValue = string.Empty;
            liFolderDocLinkID = 0;
            CPassThroughQuery query = new CPassThroughQuery();
            IPersistContext moDB = this.moDB;
            EntityTypeCodeEnum eEntTypeCode = (EntityTypeCodeEnum) moddmsHelper.GetBaseEntityTypeCode(poDocument.EntityTypeCode);
            if ((poVirtualFolder.EntityTypeCode != 3) || ((eEntTypeCode != EntityTypeCodeEnum.dcEntTypeDocument) && (eEntTypeCode != EntityTypeCodeEnum.dcEntTypeWorkspace)))
            {
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH, new string[0]));
            }
            // Resolves a proxy to the full folder, which is needed for its attributes, security
            // label and name.
            IEntity entity = (poVirtualFolder is CEntityProxy) ? ((CEntityProxy) poVirtualFolder).GetEntity(this.moDB) : poVirtualFolder;
            if (entity == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_FOLDER_DOES_NOT_EXIST, "CVirtualFolderManager:AddFolderDocumentLink Function", new string[0]);
                return liFolderDocLinkID;
            }
            CVirtualFolder folder = (CVirtualFolder) entity;
            string entityIDName = entity.EntityIDName;
            // The document is resolved here only to confirm that it exists; the later checks and
            // the insert use poDocument itself.
            if (poDocument is CEntityProxy)
            {
                entity = moddmsHelper.RetriveEntityProxy(this.moDB, poDocument.EntityID.ToString(), poDocument.EntityTypeCode);
            }
            else
            {
                entity = poDocument;
            }
            if (entity == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_DOCUMENT_DOES_NOT_EXIST, "CVirtualFolderManager:AddFolderDocumentLink Function", new string[0]);
                return liFolderDocLinkID;
            }
            CAuthorizationManager manager = new CAuthorizationManager();
            int accessResult = manager.EnforceObjectLevelAccess(this.moDB, poDocument, PrivilegeGroupEnum.pSetfolder, PermissionEnum.pSetfolder);
            if (accessResult != 0)
            {
                if (accessResult == 1)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_SETFOLDER_DOCUMENT, "CVirtualFolderManager:AddFolderDocumentLink ", new string[0]);
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED, "CVirtualFolderManager:AddFolderDocumentLink ", new string[] { "Set Folder", this.moDB.Schema.Entities.GetEntityByTypeCode(poDocument.EntityTypeCode).Name });
                }
                return liFolderDocLinkID;
            }
            IDocument document = (IDocument) ((poDocument is CEntityProxy) ? ((CEntityProxy) poDocument).GetEntity(this.moDB) : poDocument);
            // A document marked for deletion is refused with the same error code as a document
            // blocked by workflow.
            if (document.IsMarkedForDeletion)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_DOCUMENT_TO_FOLDER_WHEN_IN_WORKFLOW, "CVirtualFolderManager:AddFolderDocumentLink ", new string[] { "Set Folder", this.moDB.Schema.Entities.GetEntityByTypeCode(poDocument.EntityTypeCode).Name });
                return liFolderDocLinkID;
            }
            if (moddmsHelper.RestrictDocumentActionWhenInWorkflow(this.moDB, document))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_DOCUMENT_TO_FOLDER_WHEN_IN_WORKFLOW, "CVirtualFolderManager:AddFolderDocumentLink ", new string[] { "Set Folder", this.moDB.Schema.Entities.GetEntityByTypeCode(poDocument.EntityTypeCode).Name });
                return liFolderDocLinkID;
            }
            accessResult = manager.EnforceObjectLevelAccess(this.moDB, poVirtualFolder, PrivilegeGroupEnum.pLink, PermissionEnum.pLink);
            if (accessResult != 0)
            {
                if (accessResult == 1)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_LINK_FOLDER, "CVirtualFolderManager:RemoveFolderEntityLink ", new string[0]);
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_LINK_FOLDER, "CVirtualFolderManager:RemoveFolderEntityLink ", new string[0]);
                }
                return liFolderDocLinkID;
            }
            bool lbOverrideSecurity = false;
            // When the folder overrides the security of newly linked items, the document takes the
            // folder's content security label ID, or SQL NULL if the folder has none.
            if (folder.IsAttributeSet(VirtualFolderAttributeEnum.vaOverrideSecurityOfNewLinkedEntity))
            {
                lbOverrideSecurity = true;
                bstrValue = (folder.ContentSecurityLabel == null) ? "NULL" : folder.ContentSecurityLabel.EntityID.ToString();
            }
            CAutoValueGenerator generator = new CAutoValueGenerator();
            // The generated key becomes both FolderDocLinkID and the method's return value.
            string lsFolderDocLinkID = generator.GetNextID(moDB, 14);
            // Created and modified dates get the same UTC instant, formatted by the database
            // adaptor.
            DateTime now = modDateTime.UTCNow();
            query.SQL = "INSERT INTO tblFolderDocLink (FolderDocLinkID,DocumentID,FolderID,CreatedDate,ModifiedDate) VALUES (" + lsFolderDocLinkID + "," + poDocument.EntityID.ToString() + "," + poVirtualFolder.EntityID.ToString() + "," + moDB.Adaptor().DBDateTime(now) + "," + moDB.Adaptor().DBDateTime(now) + ")";
            // The label update, the audit and the event happen only when the insert affected at
            // least one row.
            if (moDB.ExecuteNonQuery(query) > 0)
            {
                if (lbOverrideSecurity)
                {
                    query.SQL = "UPDATE tblDocument SET SecurityLabelID = " + bstrValue + " WHERE DocumentID = " + poDocument.EntityID.ToString();
                    moDB.ExecuteNonQuery(query);
                }
                modAuditTrail.AuditEvent(this.moDB, ((ushort) 0x13C9).ToString(), EventGroupEnum.egModify, (int) eEntTypeCode, poDocument.EntityID, EventResultEnum.erSuccess, entityIDName, poDocument.MajorVersion, poDocument.MinorVersion);
                liFolderDocLinkID = Convert.ToInt32(lsFolderDocLinkID);
                Dictionary<string, string> details = new Dictionary<string, string>
                {
                    { 
                        "dbid",
                        $"{this.moDB.DBID}"
                    },
                    { 
                        "dbname",
                        this.moDB.DisplayName ?? ""
                    },
                    { 
                        "entitytypecode",
                        $"{poDocument.EntityTypeCode}"
                    },
                    { 
                        "entityid",
                        $"{poDocument.EntityID}"
                    },
                    { 
                        "folderid",
                        $"{poVirtualFolder.EntityID}"
                    },
                    { 
                        "foldername",
                        entityIDName ?? ""
                    }
                };
                modEventSink.RegisterEvent(this.moDB.Session, "documentfolderadd", details);
            }
            return liFolderDocLinkID;
        }

        /// <summary>
        /// Returns the folder ID as an integer, or 0 when refused. A folder whose status is neither
        /// new nor modified is not written, but its ID is still returned.
        /// </summary>
        public int Save(CVirtualFolder poVirtualFolder)
        {
            CAuthorizationManager manager = new CAuthorizationManager();
            IPersistData data = poVirtualFolder;
            // Adding or changing a folder under a parent owned by another user needs the privilege
            // to add subfolders to non-owned folders. The parent is loaded again through Retrive
            // to read its owner.
            if (((poVirtualFolder.Parent != null) && (this.Retrive(poVirtualFolder.Parent.EntityID).Owner.ID != this.moDB.Session.WhoAmI.UserID)) && ((int) manager.AllowAccess(this.moDB.Session.WhoAmI, PrivilegeGroupEnum.pAddSubFolderToNonOwnedFolders) == 0))
            {
                // A refused modification is audited as denied before the error; a refused new
                // folder raises the same error without an audit.
                if (data.Status == ObjectStatus.dcObjectModified)
                {
                    modAuditTrail.AuditEvent(this.moDB, ((ushort) 0x13CF).ToString(), EventGroupEnum.egAdd, 3, poVirtualFolder.OID, EventResultEnum.erPermissionDenied, "", 0, 0);
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_SUB_FOLDER, "CVirtualFolderManager:Save", new string[0]);
                    return 0;
                }
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_SUB_FOLDER, "CVirtualFolderManager:Save", new string[0]);
                return 0;
            }
            if (data.Status == ObjectStatus.dcObjectNew)
            {
                if ((int) manager.AllowAccessEx(this.moDB.Session.WhoAmI, this.moEntityMetadata, PrivilegeGroupEnum.pAdd) == 0)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_FOLDER, "CVirtualFolderManager:Save", new string[0]);
                    return 0;
                }
                // The context is set only for an insert; the update path relies on the context the
                // folder already carries.
                data.PersistContext = this.moDB;
                data.Insert(true);
                modAuditTrail.AuditEvent(this.moDB, ((ushort) 0x13CF).ToString(), EventGroupEnum.egAdd, 3, poVirtualFolder.OID, EventResultEnum.erSuccess, "", 0, 0);
            }
            else if (data.Status == ObjectStatus.dcObjectModified)
            {
                if ((int) manager.AllowAccessEx(this.moDB.Session.WhoAmI, this.moEntityMetadata, PrivilegeGroupEnum.pModify) == 0)
                {
                    modAuditTrail.AuditEvent(this.moDB, ((ushort) 0x13D0).ToString(), EventGroupEnum.egModify, 3, poVirtualFolder.OID, EventResultEnum.erPermissionDenied, "", 0, 0);
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_FOLDER, "CVirtualFolderManager:Save", new string[0]);
                    return 0;
                }
                data.Update(true);
                modAuditTrail.AuditEvent(this.moDB, ((ushort) 0x13D0).ToString(), EventGroupEnum.egModify, 3, poVirtualFolder.OID, EventResultEnum.erSuccess, "", 0, 0);
            }
            return Convert.ToInt32(data.ID);
        }

        /// <summary>
        /// The delete privilege is checked before the type, so a denial is audited even when the
        /// entity is not a folder.
        /// </summary>
        public bool Delete(IEntity poVirtualFolder, string psReason)
        {
            IPersistData data;
            bool lbDeleted = false;
            CAuthorizationManager manager = new CAuthorizationManager();
            if ((int) manager.AllowAccessEx(this.moDB.Session.WhoAmI, this.moEntityMetadata, PrivilegeGroupEnum.pDelete) == 0)
            {
                modAuditTrail.AuditEvent(this.moDB, ((ushort) 0x13D1).ToString(), EventGroupEnum.egDelete, 3, poVirtualFolder.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_FOLDER, "CVirtualFolderManager:Delete", new string[0]);
                return lbDeleted;
            }
            if (poVirtualFolder.EntityTypeCode != 3)
            {
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH, new string[0]));
            }
            // Accepts either a proxy, which is resolved to the full folder, or a CVirtualFolder;
            // anything else throws.
            if (poVirtualFolder is CEntityProxy)
            {
                data = (IPersistData) ((CEntityProxy) poVirtualFolder).GetEntity(this.moDB);
            }
            else
            {
                if (!(poVirtualFolder is CVirtualFolder))
                {
                    throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH, new string[0]));
                }
                data = (IPersistData) poVirtualFolder;
            }
            // The ID is read before Delete runs so that the audit can still record it afterwards.
            string id = data.ID;
            data.PersistContext = this.moDB;
            data.Delete();
            // Success is judged by the status after Delete, and only then is the reason written to
            // the audit trail.
            if (data.Status == ObjectStatus.dcObjectDeleted)
            {
                modAuditTrail.AuditEvent(this.moDB, ((ushort) 0x13D1).ToString(), EventGroupEnum.egDelete, 3, Convert.ToInt32(id), EventResultEnum.erSuccess, psReason, 0, 0);
                lbDeleted = true;
            }
            return lbDeleted;
        }

        public CDB DB
        {
            get
            {
                return this.moDB;
            }
            // Setting a non-null database also caches the folder metadata that the privilege
            // checks need.
            set
            {
                this.moDB = value;
                if (this.moDB != null)
                {
                    this.moEntityMetadata = this.moDB.Schema.Entities.GetEntityByTypeCode(3);
                }
            }
        }

        /// <summary>
        /// The returned collection runs its query only when it is first counted, indexed or
        /// enumerated.
        /// </summary>
        public CVirtualFolders RootFolders()
        {
            CVirtualFolders folders = new CVirtualFolders();
            CQuery query = new CQuery
            {
                EntityName = "tblFolder",
                MaxRows = -1,
                Criteria = new ConditionExpression()
            };
            // Selects folders whose FolderParentID is null, meaning top-level folders.
            query.Criteria.Conditions.Add(moddmsHelper.AddCondition("FolderParentID", ConditionOperatorEnum.dcoNull, "0", ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
            ((IObjectRepository) folders).Init(this.moDB, DependencyTypeEnum.dcDependencyTypeNone, 0, true, "");
            ((IObjectRepository) folders).Filter = query;
            return folders;
        }

        /// <summary>
        /// Reading Count runs the query by ID; the first row becomes the result, and null is
        /// returned when no folder has that ID.
        /// </summary>
        public CVirtualFolder Retrive(int plFolderID)
        {
            CVirtualFolder folder = null;
            CVirtualFolders folders = new CVirtualFolders();
            ((IObjectRepository) folders).Init(this.moDB, DependencyTypeEnum.dcDependencyTypeNone, 0, true, "");
            CQuery query = moddmsHelper.QueryByIDEx(this.moDB, plFolderID.ToString(), "tblFolder", "FolderID");
            query.MaxRows = -1;
            ((IObjectRepository) folders).Filter = query;
            if (folders.Count > 0)
            {
                folder = folders.Item(0);
            }
            return folder;
        }

        /// <summary>
        /// The caller's query is stored unexecuted and runs on first access to the collection.
        /// </summary>
        public CVirtualFolders BulkRetrive(IQuery poQuery)
        {
            CVirtualFolders folders = new CVirtualFolders();
            ((IObjectRepository) folders).Init(this.moDB, DependencyTypeEnum.dcDependencyTypeNone, 0, true, "");
            ((IObjectRepository) folders).Filter = poQuery;
            return folders;
        }
    }
}
