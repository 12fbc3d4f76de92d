/*
 * Saves and deletes annotations and stamps against the database assigned to DB. DB must be set
 * first: every public save or delete throws when it is null, and the setter caches the entity
 * metadata used in privilege checks. Saves branch on persist status. A new object needs the add
 * privilege and is inserted; any other needs modify and is updated. Annotation operations first
 * resolve the owning document through the annotation's image file. They refuse documents that are
 * on hold, inaccessible, in record state, marked for deletion or restricted by workflow. Successes
 * and most permission denials go to the audit trail.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CAnnotationManager 
    {
        #region word variables
        private CDB moDB;
        public CDB DB
        {
            get { return moDB; }
            // Assigning null returns early and leaves the previously cached metadata in place. A
            // non-null database refreshes the annotation and stamp entity metadata that the
            // privilege checks below rely on.
            set
            {
                moDB = value;
                if (moDB == null)
                {
                    return;
                }
                moAnnotationMetadata = moDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeEnum.etAnnotation);

                moStampMetadata = moDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeEnum.etStamp);
            }
        }
        private CEntity moAnnotationMetadata;
        private CEntity moStampMetadata;
        #endregion

        #region public function
        /// <summary>
        /// Stamps are checked only against stamp privileges; no document, hold or workflow check is
        /// made here. The return value is the persisted ID converted to an integer, or 0 on the
        /// denial paths.
        /// </summary>
        public int SaveStamp(CStamp poStamp)
        {
            if (poStamp == null)
            {
                throw new NullReferenceException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erObjectReference), "Stamp"));
            }
            if (moDB == null)
            {
                throw new NullReferenceException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erObjectReference), "DB"));
            }
            CAuthorizationManager oAuthMan = null;
            IPersistData oPersist = poStamp;
            oAuthMan = new CAuthorizationManager();
            // Status osNone marks an object that has never been persisted, so it takes the insert
            // path. Every other status is treated as an existing stamp and updated.
            if (oPersist.Status == ObjectStatus.osNone)
            {
                // A denied add raises 4155 without writing an audit event, while a denied modify
                // below is audited as permission denied before raising 4156.
                if ((oAuthMan.AllowAccessEx(moDB.Session.WhoAmI, moStampMetadata, PrivilegeGroupEnum.pAdd) == modCommonAuthorization.ActionResult.arFailed))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_STAMP, "CAnnotationManager:SaveStamp");

                    return 0;
                }
                // The persist context must be assigned before Insert. On the update path the
                // object is expected to already carry one.
                oPersist.PersistContext = moDB;
                oPersist.Insert();
                modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaStampCreated).ToString(), EventGroupEnum.egAdd, (int)EntityTypeEnum.etStamp, poStamp.OID, EventResultEnum.erSuccess, "");
            }
            else
            {
                if ((oAuthMan.AllowAccessEx(moDB.Session.WhoAmI, moStampMetadata, PrivilegeGroupEnum.pModify) == modCommonAuthorization.ActionResult.arFailed))
                {
                    modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaStampModified).ToString(), EventGroupEnum.egModify, (int)EntityTypeEnum.etStamp, poStamp.OID, EventResultEnum.erPermissionDenied, "");
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_STAMP, "CAnnotationManager:SaveStamp");

                    return 0;
                }
                oPersist.Update();
                modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaStampModified).ToString(), EventGroupEnum.egModify, (int)EntityTypeEnum.etStamp, poStamp.OID, EventResultEnum.erSuccess, "");
            }

            return Convert.ToInt32(oPersist.ID);       
        }

        /// <summary>
        /// Validation runs in a fixed order: document access and hold, document state, deletion
        /// mark, then the add or modify privilege, then workflow restriction. Each failure raises
        /// an error whose code depends on whether the annotation is new (osNone) or existing, and
        /// the method then returns 0. On success it returns the persisted ID as an integer.
        /// </summary>
        public int SaveAnnotation(CAnnotation poAnnotation)
        {
            if (poAnnotation == null)
            {
                throw new NullReferenceException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erObjectReference), "Annotation"));
            }
            if (moDB == null)
            {
                throw new NullReferenceException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erObjectReference), "DB"));
            }
            CEntityProxy oProxy = null;
            string sAuditNotes = String.Empty;
            CAuthorizationManager oAuthMan = null;
            IPersistData oPersist = poAnnotation;
            oAuthMan = new CAuthorizationManager();
            //Onhold is checked as document are shown only if onhold is false
            CPassThroughQuery oQuery = new CPassThroughQuery();
            IPersistContext oPersistContext = moDB;

            // Finds the document that owns the annotation's image file through its version row,
            // excluding documents on hold. The file ID is taken from DocImage.EntityID, so
            // DocImage must be set.
            oQuery.SQL = " SELECT tblDocument.DocumentID FROM tblDocument INNER JOIN tblDocVersions ON "
                        + "(tblDocVersions.DocumentID = tblDocument.DocumentID AND tblDocVersions.FileID = " + Convert.ToString(poAnnotation.DocImage.EntityID) + ")"
                        + " WHERE OnHold = " + oPersistContext.Adaptor().DBBool (false);
            // Adds the current user's view-access condition for documents, built from the user,
            // primary group, OU groups, user groups and the document entity's view access level.
            // An empty condition leaves the query unrestricted by access.
            string sDocumentAccessCondition = oPersistContext.Adaptor().AccessCheckCondition(moDB.Session.WhoAmI.UserID, moDB.Session.WhoAmI.PrimaryGroup.ID, moDB.Session.WhoAmI.OUGroups.GetString(), moDB.Session.WhoAmI.UserGroups.GetString(), Convert.ToInt32(moDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeEnum.etDocument).UserPrivileges.GetPrivilegeByGroup(PrivilegeGroupEnum.pView).AccessLevel), 4096, "tblDocument", "DocumentID", (int)EntityTypeEnum.etDocument);
            if (sDocumentAccessCondition.Length > 0)
            {
                oQuery.SQL = oQuery.SQL + " AND (" + sDocumentAccessCondition + ")";
            }
            // A result of 0 is treated as "no accessible document", covering missing rows, holds
            // and access denial alike. For example, a new annotation on a held document raises
            // 4192, and an existing one raises 4193.
            int lDocumentID = Convert.ToInt32(oPersistContext.ExecuteScalar(oQuery, "0"));
            //No Access
            if (lDocumentID == 0)
            {
                if (oPersist.Status == ObjectStatus.osNone)
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADDANNOTATION_TO_A_DOCUMENT, "CAnnotationManager:SaveAnnotation ");
                else
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFYANNOTATION_TO_A_DOCUMENT, "CAnnotationManager:SaveAnnotation ");
                return 0;
            }
            //Check the state of the document before the annotation is saved
            oQuery.SQL = " SELECT tblDocument.DocState FROM tblDocument INNER JOIN tblDocVersions ON "
            + "(tblDocVersions.DocumentID = tblDocument.DocumentID AND tblDocVersions.FileID = " + Convert.ToString(poAnnotation.DocImage.EntityID) + ")"
            + " WHERE OnHold = " + oPersistContext.Adaptor().DBBool(false);
            // Reads the document state with the same join and hold filter but without the access
            // condition, since access was already confirmed by the previous query.
            DocumentStateEnum DocState = (DocumentStateEnum)Convert.ToInt32(oPersistContext.ExecuteScalar(oQuery, "0"));
            if (DocState == DocumentStateEnum.csNone)
            {
                if (oPersist.Status == ObjectStatus.osNone)
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDANNOTATION_DOCUMENT_ONHOLD, "CAnnotationManager:SaveAnnotation ");
                else
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYANNOTATION_DOCUMENT_ONHOLD, "CAnnotationManager:SaveAnnotation ");
                return 0;
            }
            // Documents in record state refuse annotation changes (8557 for new, 8558 for
            // existing). Other states, including archived, continue.
            if (DocState != DocumentStateEnum.csArchived && DocState == DocumentStateEnum.csRecord)
            {
                if (oPersist.Status == ObjectStatus.osNone)
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDANNOTATION_DOCUMENT_RECORD, "CAnnotationManager:SaveAnnotation ");
                else
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYANNOTATION_DOCUMENT_RECORD, "CAnnotationManager:SaveAnnotation ");
                return 0;
            }

            oProxy = new CEntityProxy();
            oProxy.EntityID = lDocumentID;
            // Negative document IDs are loaded as generic objects and non-negative ones as
            // documents. The loaded entity is then used as an IDocument for the deletion and
            // workflow checks and supplies the version numbers written to the audit trail.
            oProxy.EntityTypeCode = (lDocumentID<0) ? (int)EntityTypeEnum.etObject : (int)EntityTypeEnum.etDocument;
            IDocument moDocument = (IDocument)oProxy.GetEntity(moDB);
            if (moDocument.IsMarkedForDeletion)
            {
                if (oPersist.Status == ObjectStatus.osNone)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ADDANNOTATION_DOCUMENT_MARKEDFORDELETION, "CAnnotationManager:SaveAnnotation ");
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFYANNOTATION_DOCUMENT_MARKEDFORDELETION, "CAnnotationManager:SaveAnnotation ");
                }
                return 0;
            }
            if (oPersist.Status == ObjectStatus.osNone)
            {
                // Privileges are checked against the annotation entity metadata cached by the DB
                // setter, even when the annotation is a stamp.
                if ((oAuthMan.AllowAccessEx(moDB.Session.WhoAmI, moAnnotationMetadata, PrivilegeGroupEnum.pAdd) == modCommonAuthorization.ActionResult.arFailed))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_ANNOTATION, "CAnnotationManager:SaveAnnotation");
                    return 0;
                }
                //We are adding new annotation and stamp so check if document is in the workflow
                if (moddmsHelper.RestrictDocumentActionWhenInWorkflow(moDB, moDocument))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_ANNOTATION_DOCUMENT_WHEN_IN_WORKFLOW, "CAnnotationManager:SaveAnnotation");
                    return 0;
                }

                oPersist.PersistContext = moDB;
                oPersist.Insert();
                // New stamp annotations are audited according to their "stamptype" property. A
                // trimmed value equal to RHStampType's integer text gets the aaStampDetailRDel
                // event. Any other value gets aaApplyStamp with the annotation text in the notes.
                // The property must exist, because Item is read without a check.
                if (poAnnotation.AnnotationType == AnnotationTypeEnum.atStamp)
                {
                    if (poAnnotation.Properties.Item("stamptype").Value.Trim() == ((int)StampTypeEnum.RHStampType).ToString())
                    {
                        modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaStampDetailRDel).ToString(), EventGroupEnum.egAdd, oProxy.EntityTypeCode, lDocumentID, EventResultEnum.erSuccess, "", oProxy.MajorVersion, oProxy.MinorVersion);
                    }

                    else
                    {
                        modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaApplyStamp).ToString(), EventGroupEnum.egAdd, oProxy.EntityTypeCode, lDocumentID, EventResultEnum.erSuccess, "Stamp Applied: " + poAnnotation.Text, oProxy.MajorVersion, oProxy.MinorVersion);
                    }

                }
                else
                {
                    // Notes follow the pattern "Annotation Type: <type>; Position: (<left>,<top>);
                    // Page: <page>". For example, left 10, top 20 on page 3 gives "Position:
                    // (10,20); Page: 3".
                    sAuditNotes = "Annotation Type: " + moddmsHelper.GetAnnotationTypeString(poAnnotation.AnnotationType, poAnnotation.Properties) + "; Position: (" + poAnnotation.Left.ToString() + "," + poAnnotation.Top.ToString() + "); Page: " + poAnnotation.PageNumber.ToString();
                    modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaAddAnnotation).ToString(), EventGroupEnum.egAdd, oProxy.EntityTypeCode, lDocumentID, EventResultEnum.erSuccess, sAuditNotes, oProxy.MajorVersion, oProxy.MinorVersion);
                }

            }
            else
            {
                // On the modify path a denial is audited against the document, with its version
                // numbers, as permission denied before error 4149 is raised.
                if ((oAuthMan.AllowAccessEx(moDB.Session.WhoAmI, moAnnotationMetadata, PrivilegeGroupEnum.pModify) == modCommonAuthorization.ActionResult.arFailed))
                {
                    modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaModifyAnnotation).ToString(), EventGroupEnum.egModify, oProxy.EntityTypeCode, lDocumentID, EventResultEnum.erPermissionDenied, "", oProxy.MajorVersion, oProxy.MinorVersion);
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_ANNOTATION, "CAnnotationManager:SaveAnnotation");
                    return 0;
                }
                //We are modifying annotation and stamp so check if document is in the workflow
                if (moddmsHelper.RestrictDocumentActionWhenInWorkflow(moDB, moDocument))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_ANNOTATION_DOCUMENT_WHEN_IN_WORKFLOW, "CAnnotationManager:SaveAnnotation");
                    return 0;
                }


                // Update reuses the persist context the existing annotation already holds; only
                // the insert path assigns moDB.
                oPersist.Update();
                sAuditNotes = "Annotation Type: " + moddmsHelper.GetAnnotationTypeString(poAnnotation.AnnotationType, poAnnotation.Properties) + "; Position: (" + poAnnotation.Left.ToString() + "," + poAnnotation.Top.ToString() + "); Page: " + poAnnotation.PageNumber.ToString();
                modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaModifyAnnotation).ToString(), EventGroupEnum.egModify, oProxy.EntityTypeCode, lDocumentID, EventResultEnum.erSuccess, sAuditNotes, oProxy.MajorVersion, oProxy.MinorVersion);
            }
            return Convert.ToInt32(oPersist.ID);
        }

        /// <summary>
        /// Accepts either a proxy, which is loaded from the database, or a CStamp. It checks the
        /// delete privilege before loading anything, so a denial is audited with the caller's
        /// EntityID. It returns true only when the object reports osDeleted after Delete. Otherwise
        /// it returns false with no success audit.
        /// </summary>
        public bool DeleteStamp(IEntity poStamp, string psReason)
        {
            if (poStamp == null)
            {
                throw new NullReferenceException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erObjectReference), "Stamp"));
            }
            if (moDB == null)
            {
                throw new NullReferenceException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erObjectReference), "DB"));
            }
            if (poStamp.EntityTypeCode != (int)EntityTypeEnum.etStamp)
            {
                throw new ArgumentException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erInvalidArgument)));
            }
            bool bRetVal = false;
            IPersistData oPersist = null;

            //Check to see if the user has the right to delete this stamp.
            CAuthorizationManager oAuthMan = new CAuthorizationManager();
            if ((oAuthMan.AllowAccessEx(moDB.Session.WhoAmI, moStampMetadata, PrivilegeGroupEnum.pDelete) == modCommonAuthorization.ActionResult.arFailed))
            {
                // Raise an AuditEvent
                modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaStampDelete).ToString(), EventGroupEnum.egDelete, (int)EntityTypeEnum.etStamp, poStamp.EntityID, EventResultEnum.erPermissionDenied, "");
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_STAMP, "CAnnotationManager:DeleteStamp");    // Permission denied. Raise an error.

                return bRetVal;
            }

            if (poStamp is CEntityProxy)
            {
                CEntityProxy oProxy = (CEntityProxy)poStamp;
                oPersist = (IPersistData)oProxy.GetEntity(moDB);
            }
            else if (poStamp is CStamp)
            {
                oPersist = (IPersistData)poStamp;
            }
            else
            {
                // Any other IEntity implementation with the stamp type code is rejected here.
                throw new ArgumentException(modErrorHandling.Sprintf(13.ToString())); // Invalid annotation type passed in
            }

            // The ID is read before Delete and converted to an integer for the success audit. The
            // caller's reason becomes that audit's notes.
            string sStampID = oPersist.ID;

            //perform the action
            oPersist.PersistContext = moDB;
            oPersist.Delete();

            if (oPersist.Status == ObjectStatus.osDeleted)
            {
                //Raise Audit Event for deletion of stamp
                modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaStampDelete).ToString(), EventGroupEnum.egDelete, (int)EntityTypeEnum.etStamp, Convert.ToInt32(sStampID), EventResultEnum.erSuccess, psReason);
                bRetVal = true;
            }

            return bRetVal;
        }
        //Remove annotation
        public bool DeleteAnnotation(IEntity poAnnotation)
        {
            if (poAnnotation == null)
            {
                throw new NullReferenceException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erObjectReference), "Annotation"));
            }
            if (moDB == null)
            {
                throw new NullReferenceException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erObjectReference), "DB"));
            }
            if (poAnnotation.EntityTypeCode != (int)EntityTypeEnum.etAnnotation)
            {
                throw new ArgumentException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erInvalidArgument)));
            }
            bool bRetVal = false;
            IPersistData oPersist = null;
            string sAuditNotes = String.Empty;
            if (poAnnotation is CEntityProxy)
            {
                oPersist = (IPersistData)((CEntityProxy)poAnnotation).GetEntity(moDB);
            }
            else if (poAnnotation is CAnnotation)
            {
                oPersist = (IPersistData)poAnnotation;
            }
            else
            {
                throw new ArgumentException(modErrorHandling.Sprintf(modErrorHandling.GetSystemErrorText((int)ErrorRegistrationEnum.erInvalidArgument)));
            }
            CAnnotation oAnnotation = (CAnnotation)oPersist;
            //retrieve DocumentID, 0 if the document is on hold
            CPassThroughQuery oQuery = new CPassThroughQuery();
            IPersistContext oPersistContext = moDB;
            oQuery.SQL = " SELECT tblDocument.DocumentID FROM tblDocument INNER JOIN tblDocVersions ON "
                + "(tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileID = " + Convert.ToString(oAnnotation.DocImage.EntityID) + ")"
                + " WHERE OnHold = " + oPersistContext.Adaptor().DBBool(false);
            // A result of 0 means no matching document that is off hold; error 8559 is raised.
            int lDocumentID = Convert.ToInt32(oPersistContext.ExecuteScalar(oQuery, "0"));
            //No Access as this Document has been put on hold              
            if (lDocumentID == 0)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETEANNOTATION_DOCUMENT_ONHOLD, "CAnnotationManager:DeleteAnnotation ");
                return bRetVal;
            }

            //Check to see if the user has the right to delete this annotation.
            CAuthorizationManager oAuthMan = new CAuthorizationManager();
            if ((oAuthMan.AllowAccessEx(moDB.Session.WhoAmI, moAnnotationMetadata, PrivilegeGroupEnum.pDelete) == modCommonAuthorization.ActionResult.arFailed))
            {
                // The proxy is loaded here only so the permission-denied audit can carry the
                // document's entity type and version numbers.
                CEntityProxy oProxy = new CEntityProxy();
                oProxy.EntityID = lDocumentID;
                oProxy.EntityTypeCode = lDocumentID < 0 ? (int)EntityTypeEnum.etObject : (int)EntityTypeEnum.etDocument;
                oProxy.GetEntity(moDB);
                sAuditNotes = "Annotation Type: " + moddmsHelper.GetAnnotationTypeString(oAnnotation.AnnotationType, oAnnotation.Properties) + "; Position: (" + oAnnotation.Left.ToString() + "," + oAnnotation.Top.ToString() + "); Page: " + oAnnotation.PageNumber.ToString();
                modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaDeleteAnnotation).ToString(), EventGroupEnum.egDelete, oProxy.EntityTypeCode, lDocumentID, EventResultEnum.erPermissionDenied, sAuditNotes, oProxy.MajorVersion, oProxy.MinorVersion);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_ANNOTATION, "CAnnotationManager:DeleteAnnotation");    // Permission denied. Raise an error.
                return bRetVal;
            }
            CDocumentManager oDocumentManager = new CDocumentManager();
            IDocument moDocument;
            oDocumentManager.DB = moDB;
            // The document is fetched through a document manager bound to the same database,
            // rather than through the proxy used for auditing.
            moDocument = oDocumentManager.RetriveDocument(lDocumentID);

            if (moDocument.IsMarkedForDeletion)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETEANNOTATION_DOCUMENT_MARKEDFORDELETION, "CAnnotationManager:DeleteAnnotation ");
                return bRetVal;
            }
            if (moddmsHelper.RestrictDocumentActionWhenInWorkflow(moDB, moDocument))
            {
                CEntityProxy oProxy = new CEntityProxy();
                oProxy.EntityID = lDocumentID;
                oProxy.EntityTypeCode = lDocumentID < 0 ? (int)EntityTypeEnum.etObject : (int)EntityTypeEnum.etDocument;
                oProxy.GetEntity(moDB);
                sAuditNotes = "Annotation Type: " + moddmsHelper.GetAnnotationTypeString(oAnnotation.AnnotationType, oAnnotation.Properties) + "; Position: (" + oAnnotation.Left.ToString() + "," + oAnnotation.Top.ToString() + "); Page: " + oAnnotation.PageNumber.ToString();
                modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaDeleteAnnotation).ToString(), EventGroupEnum.egDelete, oProxy.EntityTypeCode, lDocumentID, EventResultEnum.erPermissionDenied, sAuditNotes, oProxy.MajorVersion, oProxy.MinorVersion);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_ANNOTATION_DOCUMENT_WHEN_IN_WORKFLOW /*erRestrictDocumentAction*/, "CAnnotationManager:DeleteAnnotation");    // Workflow is doing some action. Raise an error.
                return bRetVal;
            }

            //Perform the action
            oPersist.PersistContext = moDB;
            oPersist.Delete();

            // Only a status of osDeleted counts as success; any other status returns false without
            // a success audit.
            if (oPersist.Status == ObjectStatus.osDeleted)
            {
                CEntityProxy oProxy = new CEntityProxy();
                oProxy.EntityID = lDocumentID;
                oProxy.EntityTypeCode = lDocumentID < 0 ? (int)EntityTypeEnum.etObject : (int)EntityTypeEnum.etDocument;
                oProxy.GetEntity(moDB);
                sAuditNotes = "Annotation Type: " + moddmsHelper.GetAnnotationTypeString(oAnnotation.AnnotationType, oAnnotation.Properties) + "; Position: (" + oAnnotation.Left.ToString() + "," + oAnnotation.Top.ToString() + "); Page: " + oAnnotation.PageNumber.ToString();
                modAuditTrail.AuditEvent(moDB, ((int)AuditActionsEnum.aaDeleteAnnotation).ToString(), EventGroupEnum.egDelete, oProxy.EntityTypeCode, lDocumentID, EventResultEnum.erSuccess, sAuditNotes, oProxy.MajorVersion, oProxy.MinorVersion);
                bRetVal = true;
            }

            return bRetVal;
        }
        /// <summary>
        /// Returns an independent annotation repository bound to DB and filtered by the caller's
        /// query, without reading the results here.
        /// </summary>
        public CAnnotations BulkRetriveAnnotation(IQuery poQuery)
        {
            CAnnotations oAnnotations = new CAnnotations();
            ((IObjectRepository)oAnnotations).Init(moDB, DependencyTypeEnum.dtIndependent, 0);
            ((IObjectRepository)oAnnotations).Filter = poQuery;

            return oAnnotations;
        }
        /// <summary>
        /// Filters annotations on tblAnnotation.AnnotationID and returns the first match, or null
        /// when none is found.
        /// </summary>
        public CAnnotation RetriveAnnotation(int plAnnotationID)
        {
            CAnnotations oAnnotations = null;
            CAnnotation oAnnotation = null;
            oAnnotations = new CAnnotations();
            ((IObjectRepository)oAnnotations).Init(moDB, DependencyTypeEnum.dtIndependent, 0);
            ((IObjectRepository)oAnnotations).Filter = (IQuery)moddmsHelper.QueryByIDEx((IDB)moDB, plAnnotationID.ToString(), "tblAnnotation", "AnnotationID");
            if (oAnnotations.Count > 0)
            {
                oAnnotation = oAnnotations.Item(0);
            }
            return oAnnotation;
        }

        public CStamps BulkRetriveStamps(IQuery poQuery)
        {
            CStamps oStamps = new CStamps();
            ((IObjectRepository)oStamps).Init(moDB, DependencyTypeEnum.dtIndependent, 0);
            ((IObjectRepository)oStamps).Filter = poQuery;

            return oStamps;
        }
        //get stamp retretive by parameter
        public CStamp RetriveStamp(int plStampID)
        {
            CStamps oStamps = null;
            CStamp oStamp = null;
            oStamps = new CStamps();
            ((IObjectRepository)oStamps).Init(moDB, DependencyTypeEnum.dtIndependent, 0);
            ((IObjectRepository)oStamps).Filter = (IQuery)moddmsHelper.QueryByIDEx((IDB)moDB, plStampID.ToString(), "tblStamp", "StampID");
            if (oStamps.Count > 0)
            {
                oStamp = oStamps.Item(0);
            }
            return oStamp;
        }
        #endregion
    }
}
