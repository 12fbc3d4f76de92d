/*
 * Carries out tag operations against a CDB: merging one tag into another, linking and unlinking
 * entities, looking tags up, deleting them and saving them. The DB property must be set before any
 * call, since every method reads it. Privileged steps ask CAuthorizationManager first; on denial
 * they raise an error and return false, 0 or null rather than throwing. Outcomes are written to
 * the audit trail, and link changes also raise "documenttagadd" or "documenttagremove" events
 * through modEventSink. Lookups go through a CTags collection filtered by ID or name, and saving
 * hands off to the tag's own Insert or Update.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CTagManager
    {
        /// <summary>
        /// Shared by every method and passed to CTags and CTag as their persist context.
        /// </summary>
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

        /// <summary>
        /// Requires pMergeTag; a denial is audited and returns false. After that, an unknown source
        /// or destination name returns false with no audit entry. The source tag's row in tblTag is
        /// left in place; only its links are moved.
        /// </summary>
        public bool MergeTags(string psSrcTag, string psDestTag)
        {
            CAuthorizationManager loAuthMgr = new CAuthorizationManager();

            if (loAuthMgr.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pMergeTag) == AccessRightsEnum.earDenyAccess)
            {
                modAuditTrail.AuditEvent(moDB, ((int)AuditEventEx.auditMergeTag).ToString(), EventGroupEnum.egOthers, 0, 0, EventResultEnum.erPermissionDenied, "");
                modErrorHandling.RaiseError((int)DMSEM.general_119, "CTagManager:MergeTags");
                return false;
            }

            IPersistData loSrcTag, loDestTag;
            CPassThroughQuery loCmd;

            loSrcTag = RetriveByName(psSrcTag);
            if (loSrcTag == null)
            {
                return false;
            }

            loDestTag = RetriveByName(psDestTag);
            if (loDestTag == null)
            {
                return false;
            }

            loCmd = new CPassThroughQuery();

            // First deletes source links for entities that already carry the destination tag,
            // matched on object ID and type code, so the later update does not give one entity two
            // links to the same tag. Example: document 5 tagged "a" and "b"; merging "a" into "b"
            // deletes 5's "a" link, then re-points the remaining "a" links to "b".
            loCmd.SQL = "DELETE FROM tblEntityTagLink WHERE EntityTagLinkID IN (SELECT ETL" +
                        ".EntityTagLinkID FROM  (SELECT tblEntityTagLink.EntityTagLinkID FROM tblEntityTagLink INNER JOIN tblEntityTagLink AS tblEntityTagLink_Dest " +
                        "ON (tblEntityTagLink.EntityObjectID = tblEntityTagLink_Dest.EntityObjectID AND tblEntityTagLink.EntityTypeCode = tblEntityTagLink_Dest.EntityTypeCode " +
                        "AND tblEntityTagLink.TagID = " + loSrcTag.ID + " AND tblEntityTagLink_Dest.TagID = " + loDestTag.ID + ")) AS ETL)";
            // When both names resolve to the same tag, the self-join would match every link of
            // that tag with itself, so the delete is skipped. The update below then just rewrites
            // TagID to its own value.
            if (loSrcTag.ID != loDestTag.ID)
                ((IPersistContext)moDB).ExecuteNonQuery(loCmd);

            loCmd.SQL = "UPDATE tblEntityTagLink SET TagID = " + loDestTag.ID + " WHERE TagID = " + loSrcTag.ID;
            ((IPersistContext)moDB).ExecuteNonQuery(loCmd);

            modAuditTrail.AuditEvent(moDB, ((int)AuditEventEx.auditMergeTag).ToString(), EventGroupEnum.egOthers, 0, 0, EventResultEnum.erSuccess, psSrcTag + "->" + psDestTag);

            return true;
        }

        /// <summary>
        /// Returns the tag when the link is added and also when the link already exists. Returns
        /// null after raising an error if the entity cannot be resolved, object-level access is
        /// refused, or a document is held by its workflow.
        /// </summary>
        public CTag AddEntityTagLink(string psTag, IEntity poEntity)
        {
            CTag loTag = null;
            IEntity loEntity = null;
            string lsKey = string.Empty;
            CPassThroughQuery loCmd;

            loCmd = new CPassThroughQuery();

            // A proxy is resolved to the real entity through the database. The resolved entity
            // supplies the ID, type code and name stored in the link, while the caller's object is
            // used for the base type, the schema lookup, the access check and the audit.
            if (poEntity is CEntityProxy)
            {
                loEntity = ((CEntityProxy)poEntity).GetEntity(moDB);
            }
            else
            {
                loEntity = poEntity;
            }

            if (loEntity == null)
            {
                modErrorHandling.RaiseError((int)DMSEM.tag_2, "CTagManager:AddEntityTagLink Function");
                return null;
            }

            // The duplicate check keys on the base entity type code, while the inserted row also
            // stores the concrete EntityTypeCode.
            EntityTypeCodeEnum lBaseEntityTypeCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode);

            CEntity loEntityDef = moDB.Schema.Entities.GetEntityByTypeCode(poEntity.EntityTypeCode);

            var loAuthMgr = new CAuthorizationManager();
            int lResult = loAuthMgr.EnforceObjectLevelAccess(moDB, poEntity, PrivilegeGroupEnum.pTag, PermissionEnum.pTag);
            // Zero means allowed. A result of 1 raises tag_11, and any other nonzero value raises
            // tag_14 naming the entity definition; both cases audit a denied tag event with the
            // entity's version.
            if (lResult != 0)
            {
                if (lResult == 1)
                    modErrorHandling.RaiseError((int)DMSEM.tag_11, "CTagManager:AddEntityTagLink ");
                else
                    modErrorHandling.RaiseError((int)DMSEM.tag_14, "CTagManager:AddEntityTagLink ", "Tag", loEntityDef.Name);

                modAuditTrail.AuditEvent(moDB, ((int)AuditEventEx.auditTagEntity).ToString(), EventGroupEnum.egModify,
                    (int)lBaseEntityTypeCode, poEntity.EntityID, EventResultEnum.erPermissionDenied, "",
                    poEntity.MajorVersion, poEntity.MinorVersion);
                return null;
            }

            IDocument loDocument = loEntity as IDocument;
            // Documents that RestrictDocumentActionWhenInWorkflow reports as restricted cannot be
            // tagged; entities that are not documents skip this check.
            if (loDocument != null && moddmsHelper.RestrictDocumentActionWhenInWorkflow(moDB, loDocument))
            {
                modErrorHandling.RaiseError((int)DMSEM.tag_17, "CTagManager:AddEntityTagLink ", "Tag", loEntityDef.Name);
                return null;
            }

            loTag = RetriveByName(psTag);

            // An unknown name creates the tag through Save, which checks pAddTag and validates the
            // name against existing tags.
            if (loTag == null)
            {
                loTag = new CTag();
                loTag.TagName = psTag;
                Save(loTag);
            }

            loCmd.SQL = "SELECT COUNT(*) FROM tblEntityTagLink WHERE BaseEntityTypeCode = " + (int)lBaseEntityTypeCode + " AND EntityObjectID = " + loEntity.EntityID + " AND TagID = " + loTag.OID;

            int count = Convert.ToInt32(((IPersistContext)moDB).ExecuteScalar(loCmd, "0"));
            // An existing link for this base type, object and tag makes the call return the tag
            // with no insert, audit or event.
            if (count >= 1)
            {
                return loTag;
            }

            CAutoValueGenerator loFactory = new CAutoValueGenerator();

            // Link rows draw keys from their own tTagEntityLink sequence, separate from tag IDs.
            lsKey = loFactory.GetNextID(moDB, (int)EntityTypeCodeEnum.tTagEntityLink);

            loCmd.SQL = "INSERT INTO tblEntityTagLink (EntityTagLinkID,BaseEntityTypeCode,EntityTypeCode,EntityObjectID,TagID,CreatorID,EntityObjectIDName,CreatedDate,ModifiedDate) VALUES (";
            loCmd.SQL += lsKey + "," + ((int)lBaseEntityTypeCode).ToString() + "," + loEntity.EntityTypeCode + "," + loEntity.EntityID + "," + loTag.OID + ",";
            // CreatorID is the context's UserAuditID, and EntityObjectIDName keeps a copy of the
            // entity's name at the moment of linking.
            loCmd.SQL += ((IPersistContext)moDB).UserAuditID + "," + ((IPersistContext)moDB).Adaptor().DBStringW(loEntity.EntityIDName) + "," + ((IPersistContext)moDB).Adaptor().DBDateTime(modDateTime.UTCNow()) + "," + ((IPersistContext)moDB).Adaptor().DBDateTime(modDateTime.UTCNow()) + ")";

            ((IPersistContext)moDB).ExecuteNonQuery(loCmd);

            modAuditTrail.AuditEvent(moDB, ((int)AuditEventEx.auditTagEntity).ToString(), EventGroupEnum.egModify, (int)lBaseEntityTypeCode, poEntity.EntityID, EventResultEnum.erSuccess,
                psTag, poEntity.MajorVersion, poEntity.MinorVersion);

            // All event attributes are strings, and a null display name or tag name becomes an
            // empty string.
            var eventAttrs = new System.Collections.Generic.Dictionary<string, string>
            {
                {"dbid", $"{moDB.DBID}"},
                {"dbname", moDB.DisplayName ?? "" },
                {"entitytypecode", $"{loEntity.EntityTypeCode}"},
                {"entityid", $"{loEntity.EntityID}" },
                {"tagid", $"{loTag.OID}"},
                {"tagname", loTag.TagName ?? "" }
            };
            modEventSink.RegisterEvent(moDB.Session, "documenttagadd", eventAttrs);

            return loTag;
        }

        /// <summary>
        /// Returns true when the tag name is unknown, since there is no link to remove. Returns
        /// false only when a document's workflow restriction blocks the change.
        /// </summary>
        public bool RemoveEntityTagLink(string psTag, IEntity poEntity)
        {
            CTag loTag;
            CPassThroughQuery loCmd;
            IDocument loDocument;
            loTag = RetriveByName(psTag);

            if (loTag == null)
            {
                return true;
            }

            loDocument = ((poEntity is CEntityProxy) ? ((CEntityProxy)poEntity).GetEntity(moDB) : poEntity) as IDocument;
            if (loDocument != null && moddmsHelper.RestrictDocumentActionWhenInWorkflow(moDB, loDocument))
            {
                modErrorHandling.RaiseError((int)DMSEM.tag_24, "CTagManager:RemoveEntityTagLink ", "Tag");
                return false;
            }

            loCmd = new CPassThroughQuery();

            EntityTypeCodeEnum lBaseEntityTypeCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode);

            // Matches on the caller's entity ID and base type code, so the link is removed
            // whatever concrete type was stored. The audit entry and event are produced even if no
            // row matched.
            loCmd.SQL = "DELETE FROM tblEntityTagLink WHERE EntityObjectID = " + poEntity.EntityID + " AND BaseEntityTypeCode = " + ((int)lBaseEntityTypeCode) + " AND TagID = " + loTag.OID;
            ((IPersistContext)moDB).ExecuteNonQuery(loCmd);

            modAuditTrail.AuditEvent(moDB, ((int)AuditEventEx.auditUntagEntity).ToString(), EventGroupEnum.egModify, (int)lBaseEntityTypeCode, poEntity.EntityID, EventResultEnum.erSuccess,
                psTag, poEntity.MajorVersion, poEntity.MinorVersion);

            var eventAttrs = new System.Collections.Generic.Dictionary<string, string>
            {
                {"dbid", $"{moDB.DBID}"},
                {"dbname", moDB.DisplayName ?? "" },
                {"entitytypecode", $"{poEntity.EntityTypeCode}"},
                {"entityid", $"{poEntity.EntityID}" },
                {"tagid", $"{loTag.OID}"},
                {"tagname", loTag.TagName ?? "" }
            };
            modEventSink.RegisterEvent(moDB.Session, "documenttagremove", eventAttrs);

            return true;
        }

        /// <summary>
        /// Returns a lazily loaded collection; the query runs on first access to Count, Item, Exist
        /// or enumeration, not here.
        /// </summary>
        public CTags BulkRetrive(IQuery poQuery)
        {
            CTags loTags = new CTags();
            ((IObjectRepository)loTags).Init(moDB, DependencyTypeEnum.dptNone, 0, true, "");
            ((IObjectRepository)loTags).Filter = poQuery;
            return loTags;
        }

        /// <summary>
        /// Returns the first tag with that ID, or null when none exists.
        /// </summary>
        public CTag Retrive(int plTagID)
        {
            CTag loTag = null;
            CTags loTags = new CTags();
            ((IObjectRepository)loTags).Init(moDB, DependencyTypeEnum.dptNone, 0, true, "");
            ((IObjectRepository)loTags).Filter = moddmsHelper.QueryByIDEx(moDB, plTagID.ToString(), "tblTag", "TagID");
            if (loTags.Count > 0)
                loTag = loTags.Item(0);

            return loTag;
        }

        /// <summary>
        /// Trims the name before comparing, matching how TagName stores it; a null name throws.
        /// Returns the first match or null.
        /// </summary>
        public CTag RetriveByName(string psTagName)
        {
            CTag loTag = null;
            CTags loTags = new CTags();
            ((IObjectRepository)loTags).Init(moDB, DependencyTypeEnum.dptNone, 0, true, "");
            var loCrit = new CQuery();

            loCrit.EntityName = "tblTag";
            loCrit.MaxRows = -1; 
            
            loCrit.Criteria = new ConditionExpression();
            loCrit.Criteria.Conditions.Add(moddmsHelper.AddCondition("TagName", ConditionOperatorEnum.dcoEqualto, psTagName.Trim(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftSmallText));
            ((IObjectRepository)loTags).Filter = loCrit;
            if (loTags.Count > 0)
                loTag = loTags.Item(0);

            return loTag;
        }

        /// <summary>
        /// Requires pDeleteTag; a denial is audited and returns false. Throws a type-mismatch
        /// exception for a non-tag type code, or for an IEntity that is neither a proxy nor a CTag.
        /// </summary>
        public bool Delete(IEntity poTag, string psReason)
        {
            CAuthorizationManager loAuthMgr;

            bool functionReturnValue = false;
            IPersistData loTagObject = null;

            loAuthMgr = new CAuthorizationManager();
            if (loAuthMgr.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pDeleteTag) == AccessRightsEnum.earDenyAccess)
            {
                modAuditTrail.AuditEvent(moDB, ((int)AuditEventEx.auditDeleteTag).ToString(), EventGroupEnum.egDelete, (int)EntityTypeCodeEnum.tTag, poTag.EntityID, EventResultEnum.erPermissionDenied);
                modErrorHandling.RaiseError((int)DMSEM.general_117, "CTagManager:Delete");
                return functionReturnValue;
            }

            if (poTag.EntityTypeCode != (int)EntityTypeCodeEnum.tTag)
            {
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }

            if (poTag is CEntityProxy)
            {
                loTagObject = (IPersistData)((CEntityProxy)poTag).GetEntity(moDB);
            }
            else if (poTag is CTag)
            {
                loTagObject = (IPersistData)poTag;
            }
            else
            {
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }

            // The ID is captured before Delete so the audit entry records which tag was removed.
            // Success is judged only by the tag reporting osDeleted.
            string lsTagID = loTagObject.ID;
            loTagObject.Delete();

            if (loTagObject.Status == ObjectStatus.osDeleted)
            {
                modAuditTrail.AuditEvent(moDB, ((int)AuditEventEx.auditDeleteTag).ToString(), EventGroupEnum.egDelete, (int)EntityTypeCodeEnum.tTag, Convert.ToInt32(lsTagID), EventResultEnum.erSuccess, psReason);
                functionReturnValue = true;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Branches on status: new tags need pAddTag and loaded tags need pModifyTag. Tags in any
        /// other status, such as osDeleted, are neither checked nor written, and their ID is simply
        /// returned. Returns 0 on denial, or when a failed validation leaves a new tag's ID at 0.
        /// </summary>
        public int Save(CTag poTag)
        {
            IPersistData loTagObject = poTag;
            CAuthorizationManager loAuthMgr = new CAuthorizationManager();

            if (loTagObject.Status == ObjectStatus.osNew)
            {
                if (loAuthMgr.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pAddTag) == AccessRightsEnum.earDenyAccess)
                {
                    modErrorHandling.RaiseError((int)DMSEM.general_118, "CTagManager:Save");
                    return 0;
                }

                // Only new tags get the context here; loaded tags already carry the one given by
                // the collection that built them.
                loTagObject.PersistContext = moDB;
                loTagObject.Insert(true);
                modAuditTrail.AuditEvent(moDB, ((int)AuditEventEx.auditAddTag).ToString(), EventGroupEnum.egAdd, (int)EntityTypeCodeEnum.tTag, poTag.OID, EventResultEnum.erSuccess);
            }
            else if (loTagObject.Status == ObjectStatus.osLoaded)
            {
                if (loAuthMgr.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pModifyTag) == AccessRightsEnum.earDenyAccess)
                {
                    modAuditTrail.AuditEvent(moDB, ((int)AuditEventEx.auditModifyTag).ToString(), EventGroupEnum.egModify, (int)EntityTypeCodeEnum.tTag, poTag.OID, EventResultEnum.erPermissionDenied);
                    modErrorHandling.RaiseError((int)DMSEM.general_120, "CTagManager:Save");
                    return 0;
                }

                loTagObject.Update(true);
                modAuditTrail.AuditEvent(moDB, ((int)AuditEventEx.auditModifyTag).ToString(), EventGroupEnum.egModify, (int)EntityTypeCodeEnum.tTag, poTag.OID, EventResultEnum.erSuccess);
            }

            return Convert.ToInt32(loTagObject.ID);
        }
    }
}
