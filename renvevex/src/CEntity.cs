/*
 * Holds one custom entity type, either a document type or a data stack, as a tblEntity row plus
 * its own table, and persists it through the IPersistData members Load, Insert, Update, Delete and
 * Validate. Setters record what changed as bits in meEditFlag. Insert validates the entity and
 * then, inside one transaction, creates the table, the tblEntity row and the standard system
 * fields. Update writes only when the dirty bit is set and uses the rename bits to carry name
 * changes into dependent records. Attributes, Relationship and UserPrivileges load lazily from
 * moPersistCtx and are dropped again when the entity is reloaded or its fields change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using dmsHelper;

namespace renvevex 
{
    /// <summary>
    /// Implements IPersistData for the load, insert, update and delete cycle, and IEntity so the
    /// object can be passed wherever an entity reference is expected. The IEntity members are
    /// explicit and report the generic etEntity type code, not this entity's own code.
    /// </summary>
    public class CEntity : IPersistData, IEntity
    {
        /// <summary>
        /// Column list, qualified with the vRelationship alias, that VIEW_RELATIONSHIP_EX selects
        /// from the derived table built from VIEW_RELATIONSHIP. Every name here must match an alias
        /// produced there, or the combined query fails. RF columns describe the referencing side of
        /// a relationship and RC columns the referenced side.
        /// </summary>
        private static readonly string VIEW_RELATIONSHIP_ATTRIBUTES =
                        "vRelationship.RelationshipID, vRelationship.RelationshipName, " +
                        "vRelationship.DisplayName, vRelationship.RFEntityID," +
                        "vRelationship.RFAttributeID, vRelationship.RCEntityID, " +
                        "vRelationship.RCAttributeID, vRelationship.RelationshipType, " +
                        "vRelationship.RelationshipMask, vRelationship.RFEntityName, " +
                        "vRelationship.RFEntitySchemaName, vRelationship.RFAttributeName, " +
                        "vRelationship.RFAttributeSchemaName, vRelationship.RCEntityName, " +
                        "vRelationship.RCEntitySchemaName, vRelationship.RCAttributeName," +
                        "vRelationship.RCAttributeSchemaName,vRelationship.RCAttributeEntitySchemaName," +
                        "vRelationship.RFAttributeEntitySchemaName,vRelationship.RFEntityCollectionName," +
                        "vRelationship.RCEntityCollectionName ";
        /// <summary>
        /// Inline SELECT over tblRelationship that resolves the referencing and referenced entity
        /// and field of each relationship to names and schema names. tblEntity is joined four times
        /// and tblFieldList twice. Besides RFEntity and RCEntity, the RFAttributeEntity and
        /// RCAttributeEntity aliases join each key field back to the entity that owns it, so the
        /// AttributeEntitySchemaName columns name the table that holds the field. Because every
        /// join is an inner join, a relationship whose field or entity row is missing drops out.
        /// </summary>
        private static readonly string VIEW_RELATIONSHIP =
                        " SELECT tblRelationship.RelationshipID, tblRelationship.RelationshipName, tblRelationship.DisplayName, " +
                        "tblRelationship.ReferencingEntityID AS RFEntityID,        RFAttribute.EntityID AS RFAttributeEntityID, " +
                        "tblRelationship.ReferencingAttributeID AS RFAttributeID, tblRelationship.ReferencedEntityID AS RCEntityID,        " +
                        "RCAttribute.EntityID AS RCAttributeEntityID, tblRelationship.ReferencedAttributeID AS RCAttributeID, " +
                        "tblRelationship.RelationshipType, tblRelationship.RelationshipMask,        RFEntity.EntityName AS RFEntityName, " +
                        "RFEntity.SchemaName AS RFEntitySchemaName, RFAttribute.FieldName AS RFAttributeName, " +
                        "RFAttribute.SchemaName AS RFAttributeSchemaName,        RCEntity.EntityName AS RCEntityName, " +
                        "RCEntity.SchemaName AS RCEntitySchemaName, RCAttribute.FieldName AS RCAttributeName, " +
                        "RCAttribute.SchemaName AS RCAttributeSchemaName,        RCAttributeEntity.SchemaName AS RCAttributeEntitySchemaName," +
                        "RFAttributeEntity.SchemaName AS RFAttributeEntitySchemaName,RFEntity.CollectionName AS RFEntityCollectionName," +
                        "RCEntity.CollectionName AS RCEntityCollectionName  " +
                        "FROM  tblEntity AS RFAttributeEntity        " +
                        "INNER JOIN (tblEntity AS RCAttributeEntity        " +
                        "INNER JOIN (tblFieldList AS RCAttribute        " +
                        "INNER JOIN (tblEntity AS RCEntity        " +
                        "INNER JOIN (tblEntity AS RFEntity        " +
                        "INNER JOIN (tblFieldList AS RFAttribute        " +
                        "INNER JOIN tblRelationship          " +
                        "ON RFAttribute.FieldListID = tblRelationship.ReferencingAttributeID)          " +
                        "ON RFEntity.EntityID = tblRelationship.ReferencingEntityID)          " +
                        "ON RCEntity.EntityID = tblRelationship.ReferencedEntityID)          " +
                        "ON RCAttribute.FieldListID = tblRelationship.ReferencedAttributeID)          " +
                        "ON RCAttributeEntity.EntityID = RCAttribute.EntityID)          " +
                        "ON RFAttributeEntity.EntityID = RFAttribute.EntityID ";
        /// <summary>
        /// Column list for the extra-join-condition side of VIEW_RELATIONSHIP_EX, qualified with
        /// the vExtraJoinCondition alias. It leaves out RelationshipID, which serves only as the
        /// join key.
        /// </summary>
        private static readonly string VIEW_EXTRAJOINCONDITION_ATTRIBUTES =
                        "vExtraJoinCondition.ExtraJoinConditionID," +
                        "vExtraJoinCondition.EJCAttributeID," +
                        "vExtraJoinCondition.ConditionOperator," +
                        "vExtraJoinCondition.Value," +
                        "vExtraJoinCondition.EJCAttributeSchemaName," +
                        "vExtraJoinCondition.EJCFieldName," +
                        "vExtraJoinCondition.EJCEntityID," + 
                        "vExtraJoinCondition.EJCEntityName," +
                        "vExtraJoinCondition.EJCEntitySchemaName";
        /// <summary>
        /// Inline SELECT that attaches to each tblExtraJoinCondition row the field it tests and the
        /// entity that owns that field. This gives an operator and a value that apply on top of a
        /// relationship's key join. The inner joins drop conditions whose field or entity row is
        /// missing.
        /// </summary>
        private static readonly string VIEW_EXTRAJOINCONDITION =
                        " SELECT tblExtraJoinCondition.ExtraJoinConditionID, tblExtraJoinCondition.RelationshipID, tblExtraJoinCondition.FieldListID AS EJCAttributeID, " +
                        "        tblExtraJoinCondition.ConditionOperator, tblExtraJoinCondition.Value, EJCAttribute.SchemaName AS EJCAttributeSchemaName,         " +
                        "        EJCAttribute.FieldName AS EJCFieldName, EJCEntity.EntityID AS EJCEntityID, EJCEntity.EntityName AS EJCEntityName,         " +
                        "        EJCEntity.SchemaName AS EJCEntitySchemaName  FROM   (tblExtraJoinCondition     INNER JOIN tblFieldList AS EJCAttribute           " +
                        "ON tblExtraJoinCondition.FieldListID = EJCAttribute.FieldListID)         INNER JOIN tblEntity AS EJCEntity           " +
                        "ON EJCAttribute.EntityID = EJCEntity.EntityID";
        /// <summary>
        /// Relationships combined with their extra join conditions. The LEFT JOIN keeps
        /// relationships that have no condition, with the condition columns NULL. A relationship
        /// with two conditions appears twice, once per condition. Callers append a WHERE clause
        /// directly after this text, which is why it ends without one.
        /// </summary>
        private static readonly string VIEW_RELATIONSHIP_EX =
                        "SELECT " + VIEW_RELATIONSHIP_ATTRIBUTES + "," + VIEW_EXTRAJOINCONDITION_ATTRIBUTES +
                        " FROM (" + VIEW_RELATIONSHIP + ") AS vRelationship LEFT JOIN (" + VIEW_EXTRAJOINCONDITION +
                        ") AS vExtraJoinCondition ON vRelationship.RelationshipID = vExtraJoinCondition.RelationshipID";

        /// <summary>
        /// Maximum length of EntityName that Validate accepts. A 26-character name is rejected with
        /// error 8379.
        /// </summary>
        private const int ENTITY_NAME_LIMIT = 25;

        /// <summary>
        /// Object-space identifier passed to the Attributes and Relationship lists when they are
        /// initialised. Load sets it from the load arguments.
        /// </summary>
        private string msObjectSpaceID = string.Empty;

        private enum EntityObjValidationCheck
        {
            vcNotSet = 0,
        }

        /// <summary>
        /// Bit flags that record what changed since the last load or save. Setters combine them
        /// with |=, and ResetDirty returns the value to efNoChange. IsDirty tests only efIsDirty.
        /// Validate and Update read efNameChanged, efLogicalNameSet and efAliasSet to decide which
        /// checks and rename steps to run.
        /// </summary>
        private enum EntityObjEditFlags
        {
            efNoChange = 0,
            efIsDirty = 1,
            efNameChanged = 2,
            efLogicalNameSet = 4,
            efIsAuditedChanged = 8,
            efAliasSet = 16, 
        }
        /// <summary>
        /// Database context that every query, stored procedure and child list in this class runs
        /// against. It is set through IPersistData.PersistContext. Where session or schema data is
        /// needed it is cast to IDB, CDB or CMasterDB, so it must be one of those when those
        /// members run.
        /// </summary>
        private IPersistContext moPersistCtx;
        /// <summary>
        /// Cache flag passed on to the Init call of the Attributes and Relationship lists. Only
        /// Load sets it.
        /// </summary>
        private bool mbCacheInfo;
        private EntityObjEditFlags meEditFlag;
        private int mlEntityID;
        private EntityTypeEnum meEntityType;
        private int mlEntityTypeCode;
        /// <summary>
        /// ID of the entity this one is linked to, or 0 when there is none. Insert writes 0 as
        /// NULL. Delete also removes every entity whose LinkedTo equals this entity's ID.
        /// </summary>
        private int mlLinkedTo;
        /// <summary>
        /// Parent entity ID written to the InheritsFrom column. Insert sets it to the document
        /// entity's ID for document types and to 0 for all other types.
        /// </summary>
        private int mlInheritFrom;
        private string msEntityName = string.Empty;
        /// <summary>
        /// Name held before the first rename of a loaded entity. Update uses it as the text to find
        /// when it renames audit picklist entries.
        /// </summary>
        private string msOldEntityName = string.Empty;
        private string msDescription = string.Empty;
        private string msSchemaName = string.Empty;
        private string msLogicalName = string.Empty;
        /// <summary>
        /// Logical name held before the first change on a loaded entity. Update uses it to find and
        /// replace the old schema name in tblAuditEvent.
        /// </summary>
        private string msOldLogicalName = string.Empty;
        private string msCollectionName = string.Empty;
        /// <summary>
        /// The constructor overrides this initializer and marks a new object UnPublished. Insert
        /// sets the state back to Published before it writes the row.
        /// </summary>
        private PublishStateEnum mePublishState = PublishStateEnum.Published;
        private string msAlias = string.Empty;
        /// <summary>
        /// Both dates start at OLE Automation date 0. The constructor then sets the modified date
        /// to the current UTC time, and Load or Insert sets the created date.
        /// </summary>
        private DateTime mtCreatedDate = System.DateTime.FromOADate(0);
        private DateTime mtModifiedDate = System.DateTime.FromOADate(0);
        /// <summary>
        /// Lazily loaded field list. Null means the list has not been loaded yet or has been
        /// invalidated, and the Attributes getter rebuilds it on the next access.
        /// </summary>
        private CFieldList moAttributes;
        /// <summary>
        /// Lazily loaded relationship list. The Relationship getter builds it only while this field
        /// is null, and only Load and Insert set it back to null.
        /// </summary>
        private CEntityRelationshipList moRelationship;
        /// <summary>
        /// Retention label reference. Load fills it from the RetentionLabelID column,
        /// BindToRetentionLabel sets it, and Insert and Update write its EntityID, or NULL when it
        /// is null.
        /// </summary>
        private CEntityProxy moRetentionLabel;
        private CSecurityObjectProxy moCreator;
        private bool mbIsAudited;
        private bool mbIsIntersect;
        private bool mbIsCustomEntity;
        private bool mbIsSecureEntity;
        private bool mbIsHidden;
        private bool mbIsChildEntity;
        private bool mbIsLookupEntity;
        private bool mbIsPKPlatformGenerated;
        private bool mbIsVirtual;
        /// <summary>
        /// Cached privileges of the current user for this entity's type. The UserPrivileges getter
        /// fills it on first access, and Load clears it.
        /// </summary>
        private CUserPrivileges mcolUserPrivileges;
        /// <summary>
        /// Bit set of AssociatedEntityLinkMaskEnum values. It can be changed bit by bit only while
        /// the object is new. IsLinked reads it, and Insert writes it to the
        /// AssociatedEntityLinkMask column.
        /// </summary>
        private int mlAssociatedEntityLinkMask;
        /// <summary>
        /// osNew until Insert or Load succeeds, osValid afterwards, and osInvalid after Delete.
        /// Many setters act only while the status is osNew.
        /// </summary>
        private ObjectStatus meObjectStatus; 
        /// <summary>
        /// Shared attribute cache taken from the load arguments. When it is present, Attributes
        /// reads from it, and SaveAttribute and DeleteAttribute remove this entity's entry so the
        /// next read sees the change.
        /// </summary>
        private CAttributeCache moAttributeCache;

        /// <summary>
        /// A new object is unsaved (osNew), with entity ID 0. It is custom and UnPublished, its
        /// keys are platform-generated, and it has no links. Its creator has user ID 0 until Insert
        /// fills in the saving user.
        /// </summary>
        public CEntity()
        {
            mlEntityID = 0;
            mePublishState = PublishStateEnum.UnPublished;
            mtModifiedDate = modDateTime.UTCNow();
            moCreator = new CSecurityObjectProxy();
            moCreator.ID = 0;
            moCreator.PrincipalType = SecurityPrincipalTypeEnum.User;
            meEditFlag = EntityObjEditFlags.efNoChange;
            meObjectStatus = ObjectStatus.osNew;
            mbIsPKPlatformGenerated = true;
            mbIsCustomEntity = true;
            mlAssociatedEntityLinkMask = 0;
            mlLinkedTo = 0;
            mlInheritFrom = 0;
        }

        public CEntityProxy RetentionLabel
        {
            get
            {
                return moRetentionLabel;
            }
        }

        public int AssociatedEntityLinkMask
        {
            get
            {
                return mlAssociatedEntityLinkMask;
            }
        }

        /// <summary>
        /// Write-only property that ORs a bit into the link mask. For example, a mask of 2 with a
        /// value of 4 gives 6; setting a bit that is already present leaves the mask unchanged. The
        /// assignment is ignored once the entity has been saved or loaded. Insert also replaces the
        /// whole mask for document and document-type entities.
        /// </summary>
        public AssociatedEntityLinkMaskEnum SetAssociatedEntityLinkBit
        {
            set
            {
                if (meObjectStatus == ObjectStatus.osNew)
                {
                    mlAssociatedEntityLinkMask |= (int)value;
                    meEditFlag |= EntityObjEditFlags.efIsDirty;
                }
            }
        }

        /// <summary>
        /// Clears only those bits of value that are currently set: e keeps the overlap and XOR
        /// removes it. Example: a mask of 6 (binary 110) and a value of 3 (binary 011) give e = 2,
        /// and 6 ^ 2 = 4. Bits in value that were not set stay off, whereas a plain XOR with value
        /// would switch them on.
        /// </summary>
        public AssociatedEntityLinkMaskEnum ResetAssociatedEntityLinkBit
        {
            set
            {
                int e = 0;
                if (meObjectStatus == ObjectStatus.osNew)
                {
                    e = mlAssociatedEntityLinkMask & (int)value;
                    mlAssociatedEntityLinkMask ^= e;
                    meEditFlag |= EntityObjEditFlags.efIsDirty;
                }
            }
        }

        public DateTime CreatedDate
        {
            get
            {
                return mtCreatedDate;
            }
        }

        /// <summary>
        /// Builds the current user's privilege list for this entity's type on first access and
        /// returns the cached list afterwards. Document types and their drafts use fixed type
        /// codes. Other entities use their own type code and, when custom, a fallback that lists
        /// every privilege at level 0 if no rows are found.
        /// </summary>
        public CUserPrivileges UserPrivileges
        {
            get
            {
                EntityTypeCodeEnum lvEntityTypeCode = 0;
                bool lbFallToDefault = false;
                // When moPersistCtx is null nothing is queried and null is returned. Load resets
                // the cache, so privileges are read again after a reload.
                if (mcolUserPrivileges == null && moPersistCtx != null)
                {
                    // The privilege query runs against the master database context from the
                    // session. The user IDs and the database GUID it filters on come from the
                    // current database.
                    IDB loCurDB = (IDB)moPersistCtx;
                    IPersistContext loMasterPCtx = loCurDB.Session.MasterDB;
                    CPassThroughQuery loQ = new CPassThroughQuery();
                    // Choose the secure-entity type code. Document types and their drafts map to
                    // fixed codes, take no fallback, and ignore mlEntityTypeCode. Every other
                    // entity uses its stored type code, with the fallback only when it is a custom
                    // entity.
                    if (meEntityType == EntityTypeEnum.etDocTypeEntity)
                    {
                        lvEntityTypeCode = EntityTypeCodeEnum.etDocType;
                        lbFallToDefault = false;
                    }
                    else if (meEntityType == EntityTypeEnum.etDocTypeDraftEntity)
                    {
                        lvEntityTypeCode = EntityTypeCodeEnum.etDocTypeDraft;
                        lbFallToDefault = false;
                    }
                    else
                    {
                        lvEntityTypeCode = (EntityTypeCodeEnum)mlEntityTypeCode;
                        lbFallToDefault = mbIsCustomEntity;
                    }

                    // With the fallback, privilege rows are restricted to secure entities
                    // registered for this database's GUID. Without it, every tblSecureEntity row
                    // with the type code counts, whatever the database.
                    if (lbFallToDefault)
                    {
                        // The inner query collects each role of the impersonated user and the
                        // privilege levels those roles grant. The RIGHT JOIN keeps every privilege
                        // of the secure entity, even one no role grants (level NULL), and MAX
                        // picks the highest level across roles. For example, two roles granting
                        // levels 1 and 3 on one privilege yield 3. The UserID column reports
                        // WhoAmI.UserID, not the impersonated ID.
                        loQ.SQL = "  SELECT " +
                                Convert.ToString(loCurDB.Session.WhoAmI.UserID) + " AS UserID," +
                                "tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID, MAX(tblUserRolePrivilege.PrivilegeLevel) AS PrivilegeAccessLevel  " +
                                "FROM (SELECT tblUsers.UserID, tblUserRoleLink.RoleID, tblRolePrivilegeLink.PrivilegeID, tblRolePrivilegeLink.PrivilegeLevel " +
                                "            FROM (tblUsers LEFT JOIN tblUserRoleLink ON tblUsers.UserID = tblUserRoleLink.UserID) LEFT JOIN tblRolePrivilegeLink ON tblUserRoleLink.RoleID = tblRolePrivilegeLink.RoleID " +
                                "            WHERE tblUsers.UserID = " + Convert.ToString(loCurDB.Session.WhoAmI.ImpersonateUserID) + ") AS tblUserRolePrivilege " +
                                "RIGHT JOIN tblPrivileges ON tblUserRolePrivilege.PrivilegeID = tblPrivileges.PrivilegeID  " +
                                "WHERE tblPrivileges.SecureEntityID IN (SELECT  SecureEntityID FROM tblSecureEntity WHERE EntityTypeCode = " + ((int)lvEntityTypeCode).ToString() + " AND tblSecureEntity.DBGUID = " +
                                loMasterPCtx.Adaptor().DBStringW(loCurDB.GUID, false, 255) + ")  GROUP BY tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID";
                    }
                    else
                    {
                        // The same query without the DBGUID filter. It is used for document types,
                        // document-type drafts and non-custom entities.
                        loQ.SQL = "  SELECT " +
                                Convert.ToString(loCurDB.Session.WhoAmI.UserID) + " AS UserID," +
                                "tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID, MAX(tblUserRolePrivilege.PrivilegeLevel) AS PrivilegeAccessLevel  " +
                                "FROM (SELECT tblUsers.UserID, tblUserRoleLink.RoleID, tblRolePrivilegeLink.PrivilegeID, tblRolePrivilegeLink.PrivilegeLevel " +
                                "            FROM (tblUsers LEFT JOIN tblUserRoleLink ON tblUsers.UserID = tblUserRoleLink.UserID) LEFT JOIN tblRolePrivilegeLink ON tblUserRoleLink.RoleID = tblRolePrivilegeLink.RoleID " +
                                "            WHERE tblUsers.UserID = " + Convert.ToString(loCurDB.Session.WhoAmI.ImpersonateUserID) + ") AS tblUserRolePrivilege " +
                                "RIGHT JOIN tblPrivileges ON tblUserRolePrivilege.PrivilegeID = tblPrivileges.PrivilegeID  " +
                                "WHERE tblPrivileges.SecureEntityID IN (SELECT  SecureEntityID FROM tblSecureEntity WHERE EntityTypeCode = " + ((int)lvEntityTypeCode).ToString() + ")  GROUP BY tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID";
                    }
                    // Init binds the list to the master context as a parent list. Assigning Filter
                    // hands it the query whose rows become the privileges.
                    mcolUserPrivileges = new CUserPrivileges();
                    IObjectRepository loObjLst = mcolUserPrivileges;
                    loObjLst.Init(loMasterPCtx, DependencyTypeEnum.dtParent, 0, true, "");
                    loObjLst.Filter = loQ;
                    // When a custom entity's type has no privilege rows at all, a second query
                    // lists that type's privileges with a fixed PrivilegeAccessLevel of 0. The
                    // list is then re-initialised against the current database context instead of
                    // the master one, and the new filter is assigned.
                    if (lbFallToDefault && mcolUserPrivileges.Count == 0)
                    {
                        loQ.SQL = " SELECT " + Convert.ToString(loCurDB.Session.WhoAmI.UserID) + " AS UserID, tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID, " +
                                    0.ToString() + " AS PrivilegeAccessLevel  " +
                                    "FROM (tblPrivileges INNER JOIN tblSecureEntity ON tblPrivileges.SecureEntityID =  tblSecureEntity.SecureEntityID)  " +
                                    "WHERE tblSecureEntity.EntityTypeCode = " + ((int)lvEntityTypeCode).ToString() + " AND tblSecureEntity.DBGUID = " +
                                    moPersistCtx.Adaptor().DBStringW(loCurDB.GUID, false, 255) + " GROUP BY tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID ";
                        loObjLst.Init((IPersistContext)loCurDB, DependencyTypeEnum.dtParent, 0, true, "");
                        loObjLst.Filter = loQ;
                    }
                }
                return mcolUserPrivileges;
            }
        }

        public bool IsVirtual
        {
            get
            {
                return mbIsVirtual;
            }
        }

        public int LinkedTo
        {
            get
            {
                return mlLinkedTo;
            }
        }

        #region " IEntity Members "

        int IEntity.EntityID
        {
            get
            {
                return mlEntityID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return msEntityName;
            }
        }

        /// <summary>
        /// Always returns the generic etEntity code. The entity's own type code is available
        /// through the public EntityTypeCode property.
        /// </summary>
        int IEntity.EntityTypeCode
        {
            get { return (int)DBEntityTypeCodeEnum.etEntity; }
        }

        string IEntity.EntityTypeName
        {
            get { return string.Empty; }
        }

        int IEntity.MajorVersion
        {
            get { return 0; }
        }

        int IEntity.MinorVersion
        {
            get { return 0; }
        }

        #endregion

        /// <summary>
        /// Same value as the entity ID, which stays 0 until Insert assigns one.
        /// </summary>
        public int OID
        {
            get
            {
                return mlEntityID;
            }
        }

        public string Name
        {
            get
            {
                return msEntityName;
            }
            set
            {
                // Only the first rename since the entity was loaded or last updated captures the
                // previous name, because the capture runs only while msOldEntityName is empty.
                // Update later uses that name to rename audit entries. The new value is trimmed,
                // so a null value fails at Trim.
                if (string.IsNullOrEmpty(msOldEntityName) && meObjectStatus == ObjectStatus.osValid)
                {
                    msOldEntityName = msEntityName;
                }
                msEntityName = value.Trim();
                meEditFlag |= EntityObjEditFlags.efIsDirty | EntityObjEditFlags.efNameChanged;
            }
        }

        public string Description
        {
            get
            {
                return msDescription;
            }
            set
            {
                msDescription = value;
                meEditFlag |= EntityObjEditFlags.efIsDirty;
            }
        }

        public EntityTypeEnum EntityType
        {
            get
            {
                return meEntityType;
            }
            set
            {
                // The type can be chosen only before the first save; on a loaded entity the
                // assignment is silently ignored. Draft, document and document-draft types are
                // rejected with an exception carrying message 13.
                if (meObjectStatus == ObjectStatus.osNew)
                {
                    if (value == EntityTypeEnum.etDataDraftEntity ||
                        value == EntityTypeEnum.etDocTypeDraftEntity ||
                        value == EntityTypeEnum.etDocumentEntity ||
                        value == EntityTypeEnum.etDocumentDraftEntity)
                    {
                        throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                    }
                    meEntityType = value;
                    meEditFlag |= EntityObjEditFlags.efIsDirty;
                }
            }
        }

        public string SchemaName
        {
            get
            {
                return msSchemaName;
            }
        }

        public string Alias
        {
            get
            {
                return msAlias;
            }
            set
            {
                // Trimmed and flagged with efAliasSet so that Validate checks it. An alias that is
                // empty after trimming fails Validate with error 8442.
                msAlias = value.Trim();
                meEditFlag |= EntityObjEditFlags.efIsDirty | EntityObjEditFlags.efAliasSet;
            }
        }

        public string LogicalName
        {
            get
            {
                return msLogicalName;
            }
            set
            {
                // As with Name, only the first change since the entity was loaded or last updated
                // keeps the old value for Update. The new value is trimmed and lowercased, so
                // "Sales Order" is stored as "sales order", and Insert later removes the space.
                if (string.IsNullOrEmpty(msOldLogicalName) && meObjectStatus == ObjectStatus.osValid)
                {
                    msOldLogicalName = msLogicalName;
                }
                msLogicalName = value.Trim().ToLower();
                meEditFlag |= EntityObjEditFlags.efIsDirty | EntityObjEditFlags.efLogicalNameSet;
            }
        }

        public string CollectionName
        {
            get
            {
                return msCollectionName;
            }
            set
            {
                msCollectionName = value.Trim();
                meEditFlag |= EntityObjEditFlags.efIsDirty;
            }
        }

        public PublishStateEnum PublishState
        {
            get
            {
                return mePublishState;
            }
        }

        public int EntityTypeCode
        {
            get
            {
                return mlEntityTypeCode;
            }
        }

        public DateTime ModifiedDate
        {
            get
            {
                return mtModifiedDate;
            }
        }

        public CSecurityObjectProxy Creator
        {
            get
            {
                return moCreator;
            }
        }

        public bool IsCustomEntity
        {
            get
            {
                return mbIsCustomEntity;
            }
        }

        public bool IsIntersect
        {
            get
            {
                return mbIsIntersect;
            }
            // IsIntersect, IsSecured and IsPKPlatformGenerated can be changed only while the
            // entity is new. Later assignments are ignored without error.
            set
            {
                if (meObjectStatus == ObjectStatus.osNew)
                {
                    mbIsIntersect = value;
                    meEditFlag |= EntityObjEditFlags.efIsDirty;
                }
            }
        }

        public bool IsAudited
        {
            get
            {
                return mbIsAudited;
            }
            set
            {
                // Sets efIsAuditedChanged as well as the dirty bit. Insert forces this property to
                // true for document types through this setter.
                mbIsAudited = value;
                meEditFlag |= EntityObjEditFlags.efIsDirty | EntityObjEditFlags.efIsAuditedChanged;
            }
        }

        public bool IsSecured
        {
            get
            {
                return mbIsSecureEntity;
            }
            set
            {
                if (meObjectStatus == ObjectStatus.osNew)
                {
                    mbIsSecureEntity = value;
                    meEditFlag |= EntityObjEditFlags.efIsDirty;
                }
            }
        }

        public bool IsHidden
        {
            get
            {
                return mbIsHidden;
            }
            set
            {
                mbIsHidden = value;
                meEditFlag |= EntityObjEditFlags.efIsDirty;
            }
        }

        public bool IsChildEntity
        {
            get
            {
                return mbIsChildEntity;
            }
        }

        public bool IsLookupEntity
        {
            get
            {
                return mbIsLookupEntity;
            }
        }

        public bool IsPKPlatformGenerated
        {
            get
            {
                return mbIsPKPlatformGenerated;
            }
            set
            {
                if (meObjectStatus == ObjectStatus.osNew)
                {
                    mbIsPKPlatformGenerated = value;
                    meEditFlag |= EntityObjEditFlags.efIsDirty;
                }
            }
        }

        public CFieldList Attributes
        {
            get
            {
                // The list is loaded once and kept until SaveAttribute, DeleteAttribute, Load or
                // Insert sets moAttributes back to null.
                if (moAttributes == null)
                {
                    // With a shared cache, the list comes from the cache, keyed by entity ID, and
                    // no query is built here.
                    if (moAttributeCache != null)
                    {
                        moAttributes = moAttributeCache.GetEntityAttributes((IDB)moPersistCtx, mlEntityID);
                    }
                    else 
                    {
                        // The view arguments carry the user, the user's groups and the super-admin
                        // flag. The vtAttributes stored procedure call is expected to leave the
                        // SQL text in loArgs.SQL, which is then run with no row limit (MaxRows
                        // -1).
                        CFieldListViewArgs loArgs = new CFieldListViewArgs();
                        IDB loCurDB = (IDB)moPersistCtx;
                        loArgs.EntityID = mlEntityID;
                        loArgs.UserID = loCurDB.Session.WhoAmI.UserID;
                        loArgs.UserGroups = loCurDB.Session.WhoAmI.UserGroups.GetString();
                        loArgs.IsInSuperAdminRole = loCurDB.Session.WhoAmI.IsInSuperAdminRole;
                        loArgs.RetriveAllRecords = true;
                        moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtAttributes, this, loArgs);
                        moAttributes = new CFieldList();
                        CPassThroughQuery loCQuery = new CPassThroughQuery();
                        loCQuery.SQL = loArgs.SQL;
                        loCQuery.MaxRows = -1;
                        IObjectRepository loObjLst = moAttributes;
                        // Init with dtChild and the entity ID ties the list to this entity.
                        // Assigning Filter supplies the query.
                        loObjLst.Init(moPersistCtx, DependencyTypeEnum.dtChild, mlEntityID, mbCacheInfo, msObjectSpaceID);
                        loObjLst.Filter = loCQuery; 
                    }
                }
                return moAttributes;
            }
        }

        public CEntityRelationshipList Relationship
        {
            get
            {
                // The list is built on first access and reset only by Load or Insert.
                // Relationships added elsewhere are therefore not visible to an already loaded
                // object until it is reloaded.
                if (moRelationship == null)
                {
                    string sWhere = "";
                    DBTypeEnum meDBType = DBTypeEnum.dbUnknown;
                    // Against the master database, relationships masked rmParentWhereReferencing
                    // are left out through sWhere. The context must be a CMasterDB or a CDB; any
                    // other type fails the cast.
                    if (moPersistCtx is CMasterDB)
                    {
                        sWhere = " AND vRelationship.RelationshipMask<>" + ((int)RelationshipMaskEnum.rmParentWhereReferencing).ToString() + " ";
                        meDBType = ((CMasterDB)moPersistCtx).DBConnector.DBType;
                    }
                    else
                    {
                        meDBType = ((CDB)moPersistCtx).DBConnector.DBType;
                    }
                    moRelationship = new CEntityRelationshipList();
                    CPassThroughQuery t = new CPassThroughQuery();
                    // Two forms of the same query. MSSQL uses table variables filled step by step,
                    // and other engines use nested derived tables built from the VIEW_ constants.
                    // Both forms return the same columns in the same order, so the list can read
                    // either.
                    if (meDBType != DBTypeEnum.dbMSSQL)
                    {
                        // First half: for each rmBothWays relationship where this entity is the
                        // referenced side (PERelationship), pair every other rmBothWays
                        // relationship that shares its referencing entity (RERelationship). That
                        // shared referencing entity is the intersect table. The PIE and RIE
                        // columns carry the intersect table, its key fields and each side's extra
                        // join condition. Example: if A and B are both referenced by intersect I,
                        // then for A there is one row whose related entity is B.
                        t.SQL = " (SELECT RERelationship.RelationshipID AS RelationshipID,PERelationship.DisplayName AS DisplayName,PERelationship.RCEntityID AS PrimaryEntityID, " +
                                    "         PERelationship.RCEntityName AS PrimaryEntityName,PERelationship.RCAttributeEntitySchemaName AS PrimaryEntitySchemaName, " +
                                    "         PERelationship.RCEntityCollectionName AS PrimaryEntityCollectionName,PERelationship.RCAttributeID AS PrimaryAttributeID, " +
                                    "         PERelationship.RCAttributeName AS PrimaryAttributeName,PERelationship.RCAttributeSchemaName AS PrimaryAttributeSchemaName, " +
                                    "         PERelationship.RFEntitySchemaName AS PIESchemaName,PERelationship.RFAttributeSchemaName AS ILHSAttributeSchemaName, " +
                                    "         RERelationship.RFEntitySchemaName AS RIESchemaName,RERelationship.RFAttributeSchemaName AS IRHSAttributeSchemaName, " +
                                    "         RERelationship.RCEntityID AS RelatedEntityID,RERelationship.RCEntityName AS RelatedEntityName,RERelationship.RCAttributeEntitySchemaName AS RelatedEntitySchemaName, " +
                                    "         RERelationship.RCEntityCollectionName AS RelatedEntityCollectionName, RERelationship.RCAttributeID AS RelatedAttributeID,RERelationship.RCAttributeName AS RelatedAttributeName, " +
                                    "         RERelationship.RCAttributeSchemaName AS RelatedAttributeSchemaName,PERelationship.RelationshipMask AS RelationshipMask,PERelationship.RelationshipType AS RelationshipType, " +
                                    "         PERelationship.EJCEntitySchemaName AS PIEEntitySchemaName,PERelationship.EJCAttributeSchemaName AS PIEAttributeSchemaName,PERelationship.ConditionOperator AS PIEConditionOp, " +
                                    "         PERelationship.Value AS PIEConditionValue,RERelationship.EJCEntitySchemaName AS RIEEntitySchemaName,RERelationship.EJCAttributeSchemaName AS RIEAttributeSchemaName, " +
                                    "         RERelationship.ConditionOperator AS RIEConditionOp,RERelationship.Value AS RIEConditionValue " +
                                    " FROM    (" + VIEW_RELATIONSHIP_EX + " WHERE vRelationship.RelationshipMask=" + ((int)RelationshipMaskEnum.rmBothWays).ToString() + " " + sWhere + " AND vRelationship.RCEntityID = " + mlEntityID.ToString() +
                                    ") AS PERelationship            " +
                                    "INNER JOIN (" +
                                    VIEW_RELATIONSHIP_EX + " WHERE   vRelationship.RelationshipMask=" + ((int)RelationshipMaskEnum.rmBothWays).ToString() +
                                    ") AS RERelationship            " +
                                    "ON (PERelationship.RFEntityID=RERelationship.RFEntityID)  WHERE   RERelationship.RelationshipID<>PERelationship.RelationshipID) ";
                        // Second half: relationships not marked rmBothWays in which this entity is
                        // either the referenced or the referencing side. Primary columns always
                        // come from the referenced side and Related columns from the referencing
                        // side. So when this entity is the referencing side, it appears as the
                        // related entity. Intersect columns are NULL and RIEConditionOp is 0.
                        // UNION ALL keeps duplicate rows from the two halves.
                        t.SQL += " UNION ALL " +
                                   " (SELECT PERelationship.RelationshipID AS RelationshipID,PERelationship.DisplayName AS DisplayName,PERelationship.RCEntityID AS PrimaryEntityID, " +
                                   "  PERelationship.RCEntityName AS PrimaryEntityName,PERelationship.RCAttributeEntitySchemaName AS PrimaryEntitySchemaName, " +
                                   "  PERelationship.RCEntityCollectionName AS PrimaryEntityCollectionName,PERelationship.RCAttributeID AS PrimaryAttributeID, " +
                                   "  PERelationship.RCAttributeName AS PrimaryAttributeName,PERelationship.RCAttributeSchemaName AS PrimaryAttributeSchemaName, " +
                                   "  NULL AS PIESchemaName,NULL AS ILHSAttributeSchemaName,NULL AS RIESchemaName,NULL AS IRHSAttributeSchemaName, " +
                                   "  PERelationship.RFEntityID AS RelatedEntityID,PERelationship.RFEntityName AS RelatedEntityName, " +
                                   "  PERelationship.RFAttributeEntitySchemaName AS RelatedEntitySchemaName,PERelationship.RFEntityCollectionName AS RelatedEntityCollectionName, " +
                                   "  PERelationship.RFAttributeID AS RelatedAttributeID,PERelationship.RFAttributeName AS RelatedAttributeName, " +
                                   "  PERelationship.RFAttributeSchemaName AS RelatedAttributeSchemaName,PERelationship.RelationshipMask AS RelationshipMask, " +
                                   "  PERelationship.RelationshipType AS RelationshipType,PERelationship.EJCEntitySchemaName AS PIEEntitySchemaName, " +
                                   "  PERelationship.EJCAttributeSchemaName AS PIEAttributeSchemaName,PERelationship.ConditionOperator AS PIEConditionOp, " +
                                   "  PERelationship.Value AS PIEConditionValue,NULL AS RIEEntitySchemaName,NULL AS RIEAttributeSchemaName, " +
                                   "  0 AS RIEConditionOp,NULL AS RIEConditionValue " +
                                   " FROM    (" + VIEW_RELATIONSHIP_EX + " WHERE  vRelationship.RelationshipMask<>" + ((int)RelationshipMaskEnum.rmBothWays).ToString() +
                                   "  " + sWhere + " AND (vRelationship.RCEntityID = " + mlEntityID.ToString() + " OR vRelationship.RFEntityID = " + mlEntityID.ToString() + ")) AS PERelationship)";
                    }
                    else
                    {
                        // @VarT1 materialises the same rows as VIEW_RELATIONSHIP, and @VarT2 the
                        // rows of VIEW_EXTRAJOINCONDITION. @VarT3 then holds the rmBothWays
                        // relationships, with their extra join conditions, where this entity is
                        // the referenced side, with sWhere applied like PERelationship in the
                        // other branch.
                        string sSQLT = "Declare @VarT1 TABLE( RelationshipID int, RelationshipName nvarchar(255), DisplayName nvarchar(255), RFEntityID int, " +
                                    "RFAttributeEntityID int, RFAttributeID int, RCEntityID int, RCAttributeEntityID int, RCAttributeID int, RelationshipType int, " +
                                    "RelationshipMask int, RFEntityName nvarchar(255), RFEntitySchemaName nvarchar(255), RFAttributeName nvarchar(255), RFAttributeSchemaName nvarchar(255), " +
                                    "RCEntityName nvarchar(255), RCEntitySchemaName nvarchar(255), RCAttributeName nvarchar(255), RCAttributeSchemaName nvarchar(255), RCAttributeEntitySchemaName nvarchar(255), " +
                                    "RFAttributeEntitySchemaName nvarchar(255), RFEntityCollectionName nvarchar(255), RCEntityCollectionName nvarchar(255) ); " +
                                    "INSERT INTO @VarT1 " +
                                    "SELECT tblRelationship.RelationshipID, tblRelationship.RelationshipName, tblRelationship.DisplayName,  " +
                                    "tblRelationship.ReferencingEntityID AS RFEntityID, RFAttribute.EntityID AS RFAttributeEntityID,  " +
                                    "tblRelationship.ReferencingAttributeID AS RFAttributeID, tblRelationship.ReferencedEntityID AS RCEntityID, " +
                                    "RCAttribute.EntityID AS RCAttributeEntityID, tblRelationship.ReferencedAttributeID AS RCAttributeID, tblRelationship.RelationshipType, " +
                                    "tblRelationship.RelationshipMask, RFEntity.EntityName AS RFEntityName,  " +
                                    "RFEntity.SchemaName AS RFEntitySchemaName, RFAttribute.FieldName AS RFAttributeName,  " +
                                    "RFAttribute.SchemaName AS RFAttributeSchemaName, RCEntity.EntityName AS RCEntityName, RCEntity.SchemaName AS RCEntitySchemaName,  " +
                                    "RCAttribute.FieldName AS RCAttributeName, RCAttribute.SchemaName AS RCAttributeSchemaName, RCAttributeEntity.SchemaName AS RCAttributeEntitySchemaName," +
                                    "RFAttributeEntity.SchemaName AS RFAttributeEntitySchemaName, RFEntity.CollectionName AS RFEntityCollectionName,RCEntity.CollectionName AS RCEntityCollectionName " +
                                    "FROM  tblEntity AS RFAttributeEntity INNER JOIN(tblEntity AS RCAttributeEntity INNER JOIN(tblFieldList AS RCAttribute INNER JOIN(tblEntity AS RCEntity " +
                                    "INNER JOIN(tblEntity AS RFEntity INNER JOIN(tblFieldList AS RFAttribute INNER JOIN tblRelationship ON RFAttribute.FieldListID = tblRelationship.ReferencingAttributeID) " +
                                    "ON RFEntity.EntityID = tblRelationship.ReferencingEntityID) ON RCEntity.EntityID = tblRelationship.ReferencedEntityID) ON RCAttribute.FieldListID = tblRelationship.ReferencedAttributeID) " +
                                    "ON RCAttributeEntity.EntityID = RCAttribute.EntityID) ON RFAttributeEntity.EntityID = RFAttribute.EntityID; " +
                                    "Declare @VarT2 TABLE( ExtraJoinConditionID int, RelationshipID int, EJCAttributeID int, ConditionOperator int, Value int, " +
                                    "EJCAttributeSchemaName nvarchar(255), EJCFieldName nvarchar(255), EJCEntityID int, EJCEntityName nvarchar(255), EJCEntitySchemaName nvarchar(255) ); " +
                                    "INSERT INTO @VarT2 " +
                                    "SELECT tblExtraJoinCondition.ExtraJoinConditionID, tblExtraJoinCondition.RelationshipID,  " +
                                    "tblExtraJoinCondition.FieldListID AS EJCAttributeID, tblExtraJoinCondition.ConditionOperator,  " +
                                    "tblExtraJoinCondition.Value, EJCAttribute.SchemaName AS EJCAttributeSchemaName,  " +
                                    "EJCAttribute.FieldName AS EJCFieldName,  " +
                                    "EJCEntity.EntityID AS EJCEntityID, EJCEntity.EntityName AS EJCEntityName,  " +
                                    "EJCEntity.SchemaName AS EJCEntitySchemaName " +
                                    "FROM (tblExtraJoinCondition INNER JOIN tblFieldList AS EJCAttribute ON tblExtraJoinCondition.FieldListID = EJCAttribute.FieldListID) " +
                                    "INNER JOIN tblEntity AS EJCEntity ON EJCAttribute.EntityID = EJCEntity.EntityID; " +
                                    "Declare @VarT3 TABLE( RelationshipID int, RelationshipName nvarchar(255), DisplayName nvarchar(255), RFEntityID int, RFAttributeID int, " +
                                    "RCEntityID int, RCAttributeID int, RelationshipType int, RelationshipMask int, RFEntityName nvarchar(255), RFEntitySchemaName nvarchar(255), " +
                                    "RFAttributeName nvarchar(255), RFAttributeSchemaName nvarchar(255), RCEntityName nvarchar(255), RCEntitySchemaName nvarchar(255), " +
                                    "RCAttributeName nvarchar(255), RCAttributeSchemaName nvarchar(255), RCAttributeEntitySchemaName nvarchar(255), RFAttributeEntitySchemaName  nvarchar(255), " +
                                    "RFEntityCollectionName nvarchar(255), RCEntityCollectionName nvarchar(255), ExtraJoinConditionID int, EJCAttributeID int, ConditionOperator int, " +
                                    "Value int, EJCAttributeSchemaName  nvarchar(255), EJCFieldName nvarchar(255), EJCEntityID int, EJCEntityName nvarchar(255), EJCEntitySchemaName nvarchar(255) ); " +
                                    "INSERT INTO @VarT3 SELECT vRelationship.RelationshipID, vRelationship.RelationshipName, vRelationship.DisplayName, " +
                                    "vRelationship.RFEntityID, vRelationship.RFAttributeID, vRelationship.RCEntityID, vRelationship.RCAttributeID, vRelationship.RelationshipType, vRelationship.RelationshipMask,  " +
                                    "vRelationship.RFEntityName, vRelationship.RFEntitySchemaName, vRelationship.RFAttributeName, vRelationship.RFAttributeSchemaName,  " +
                                    "vRelationship.RCEntityName, vRelationship.RCEntitySchemaName, vRelationship.RCAttributeName," +
                                    "vRelationship.RCAttributeSchemaName, vRelationship.RCAttributeEntitySchemaName,vRelationship.RFAttributeEntitySchemaName,vRelationship.RFEntityCollectionName, vRelationship.RCEntityCollectionName ," +
                                    "vExtraJoinCondition.ExtraJoinConditionID,vExtraJoinCondition.EJCAttributeID, " +
                                    "vExtraJoinCondition.ConditionOperator,vExtraJoinCondition.Value,vExtraJoinCondition.EJCAttributeSchemaName,vExtraJoinCondition.EJCFieldName, " +
                                    "vExtraJoinCondition.EJCEntityID,vExtraJoinCondition.EJCEntityName,vExtraJoinCondition.EJCEntitySchemaName " +
                                    "FROM @VarT1 AS vRelationship LEFT JOIN @VarT2 AS vExtraJoinCondition ON vRelationship.RelationshipID = vExtraJoinCondition.RelationshipID " +
                                    "WHERE vRelationship.RelationshipMask = " + ((int)RelationshipMaskEnum.rmBothWays).ToString() + " " + sWhere + "  AND vRelationship.RCEntityID = " + mlEntityID.ToString() + "; ";
                        // @VarT4 holds every rmBothWays relationship with its extra join
                        // conditions and no sWhere, matching RERelationship in the other branch.
                        // @VarT5 holds the non-rmBothWays relationships that touch this entity on
                        // either side, which feed the second half.
                        string sSQL = sSQLT + "Declare @VarT4 TABLE( RelationshipID int, RelationshipName nvarchar(255), DisplayName nvarchar(255), RFEntityID int, RFAttributeID int, " +
                                    "RCEntityID int, RCAttributeID int, RelationshipType int, RelationshipMask int, RFEntityName nvarchar(255), RFEntitySchemaName nvarchar(255), " +
                                    "RFAttributeName nvarchar(255), RFAttributeSchemaName nvarchar(255), RCEntityName nvarchar(255), RCEntitySchemaName nvarchar(255), " +
                                    "RCAttributeName nvarchar(255), RCAttributeSchemaName nvarchar(255), RCAttributeEntitySchemaName nvarchar(255), RFAttributeEntitySchemaName  nvarchar(255), " +
                                    "RFEntityCollectionName nvarchar(255), RCEntityCollectionName nvarchar(255), ExtraJoinConditionID int, EJCAttributeID int, ConditionOperator int, " +
                                    "Value int, EJCAttributeSchemaName  nvarchar(255), EJCFieldName nvarchar(255), EJCEntityID int, EJCEntityName nvarchar(255), EJCEntitySchemaName nvarchar(255) ); " +
                                    "INSERT INTO @VarT4 SELECT vRelationship.RelationshipID, vRelationship.RelationshipName, vRelationship.DisplayName, " +
                                    "vRelationship.RFEntityID, vRelationship.RFAttributeID, vRelationship.RCEntityID, vRelationship.RCAttributeID, vRelationship.RelationshipType, " + 
                                    " vRelationship.RelationshipMask, vRelationship.RFEntityName, vRelationship.RFEntitySchemaName, vRelationship.RFAttributeName,  " +
                                    "vRelationship.RFAttributeSchemaName, vRelationship.RCEntityName, vRelationship.RCEntitySchemaName, vRelationship.RCAttributeName, vRelationship.RCAttributeSchemaName," +
                                    "vRelationship.RCAttributeEntitySchemaName,vRelationship.RFAttributeEntitySchemaName, vRelationship.RFEntityCollectionName,vRelationship.RCEntityCollectionName , " +
                                    "vExtraJoinCondition.ExtraJoinConditionID,vExtraJoinCondition.EJCAttributeID,vExtraJoinCondition.ConditionOperator, vExtraJoinCondition.Value," +
                                    "vExtraJoinCondition.EJCAttributeSchemaName,vExtraJoinCondition.EJCFieldName, vExtraJoinCondition.EJCEntityID,vExtraJoinCondition.EJCEntityName,vExtraJoinCondition.EJCEntitySchemaName " +
                                    "FROM @VarT1 AS vRelationship LEFT JOIN @VarT2 AS vExtraJoinCondition  " +
                                    "ON vRelationship.RelationshipID = vExtraJoinCondition.RelationshipID WHERE vRelationship.RelationshipMask = " + ((int)RelationshipMaskEnum.rmBothWays).ToString() + "; " +
                                    "Declare @VarT5 TABLE( RelationshipID int, RelationshipName nvarchar(255), DisplayName nvarchar(255), RFEntityID int, RFAttributeID int, " +
                                    "RCEntityID int, RCAttributeID int, RelationshipType int, RelationshipMask int,  " +
                                    "RFEntityName nvarchar(255), RFEntitySchemaName nvarchar(255), RFAttributeName nvarchar(255), RFAttributeSchemaName nvarchar(255),  " +
                                    "RCEntityName nvarchar(255), RCEntitySchemaName nvarchar(255), RCAttributeName nvarchar(255), RCAttributeSchemaName nvarchar(255), RCAttributeEntitySchemaName nvarchar(255), " +
                                    "RFAttributeEntitySchemaName  nvarchar(255), RFEntityCollectionName nvarchar(255), RCEntityCollectionName nvarchar(255), ExtraJoinConditionID int, " +
                                    "EJCAttributeID int, ConditionOperator int, Value int, EJCAttributeSchemaName  nvarchar(255), EJCFieldName nvarchar(255), EJCEntityID int, EJCEntityName nvarchar(255), EJCEntitySchemaName nvarchar(255) ); " +
                                    "INSERT INTO @VarT5 SELECT vRelationship.RelationshipID, vRelationship.RelationshipName, vRelationship.DisplayName, " +
                                    "vRelationship.RFEntityID, vRelationship.RFAttributeID, vRelationship.RCEntityID, vRelationship.RCAttributeID, vRelationship.RelationshipType,  " +
                                    "vRelationship.RelationshipMask, vRelationship.RFEntityName, vRelationship.RFEntitySchemaName, vRelationship.RFAttributeName,  " +
                                    "vRelationship.RFAttributeSchemaName, vRelationship.RCEntityName, vRelationship.RCEntitySchemaName, vRelationship.RCAttributeName, vRelationship.RCAttributeSchemaName," +
                                    "vRelationship.RCAttributeEntitySchemaName,vRelationship.RFAttributeEntitySchemaName, vRelationship.RFEntityCollectionName,vRelationship.RCEntityCollectionName , " +
                                    "vExtraJoinCondition.ExtraJoinConditionID,vExtraJoinCondition.EJCAttributeID,vExtraJoinCondition.ConditionOperator, vExtraJoinCondition.Value," +
                                    "vExtraJoinCondition.EJCAttributeSchemaName,vExtraJoinCondition.EJCFieldName, vExtraJoinCondition.EJCEntityID,vExtraJoinCondition.EJCEntityName,vExtraJoinCondition.EJCEntitySchemaName " +
                                    " FROM @VarT1 AS vRelationship  " +
                                    "LEFT JOIN @VarT2 AS vExtraJoinCondition  ON vRelationship.RelationshipID = vExtraJoinCondition.RelationshipID  " +
                                    "WHERE vRelationship.RelationshipMask <> " + ((int)RelationshipMaskEnum.rmBothWays).ToString() + " " + sWhere + " " + "AND (vRelationship.RCEntityID = " + mlEntityID.ToString() + " OR vRelationship.RFEntityID = " + mlEntityID.ToString() + "); ";
                        // The final two SELECTs read the table variables. They must stay in the
                        // same batch as the declarations above, because table variables exist only
                        // for the batch that declares them.
                        t.SQL = sSQL + " (SELECT RERelationship.RelationshipID AS RelationshipID,PERelationship.DisplayName AS DisplayName,PERelationship.RCEntityID AS PrimaryEntityID, " +
                                   "         PERelationship.RCEntityName AS PrimaryEntityName,PERelationship.RCAttributeEntitySchemaName AS PrimaryEntitySchemaName, " +
                                   "         PERelationship.RCEntityCollectionName AS PrimaryEntityCollectionName,PERelationship.RCAttributeID AS PrimaryAttributeID, " +
                                   "         PERelationship.RCAttributeName AS PrimaryAttributeName,PERelationship.RCAttributeSchemaName AS PrimaryAttributeSchemaName, " +
                                   "         PERelationship.RFEntitySchemaName AS PIESchemaName,PERelationship.RFAttributeSchemaName AS ILHSAttributeSchemaName, " +
                                   "         RERelationship.RFEntitySchemaName AS RIESchemaName,RERelationship.RFAttributeSchemaName AS IRHSAttributeSchemaName, " +
                                   "         RERelationship.RCEntityID AS RelatedEntityID,RERelationship.RCEntityName AS RelatedEntityName,RERelationship.RCAttributeEntitySchemaName AS RelatedEntitySchemaName, " +
                                   "         RERelationship.RCEntityCollectionName AS RelatedEntityCollectionName, RERelationship.RCAttributeID AS RelatedAttributeID,RERelationship.RCAttributeName AS RelatedAttributeName, " +
                                   "         RERelationship.RCAttributeSchemaName AS RelatedAttributeSchemaName,PERelationship.RelationshipMask AS RelationshipMask,PERelationship.RelationshipType AS RelationshipType, " +
                                   "         PERelationship.EJCEntitySchemaName AS PIEEntitySchemaName,PERelationship.EJCAttributeSchemaName AS PIEAttributeSchemaName,PERelationship.ConditionOperator AS PIEConditionOp, " +
                                   "         PERelationship.Value AS PIEConditionValue,RERelationship.EJCEntitySchemaName AS RIEEntitySchemaName,RERelationship.EJCAttributeSchemaName AS RIEAttributeSchemaName, "+
                                   "         RERelationship.ConditionOperator AS RIEConditionOp,RERelationship.Value AS RIEConditionValue " +
                                   " FROM    @VarT3 AS PERelationship            " +
                                   "INNER JOIN @VarT4 AS RERelationship            " +
                                   "ON (PERelationship.RFEntityID=RERelationship.RFEntityID)  WHERE   RERelationship.RelationshipID<>PERelationship.RelationshipID) ";
                        t.SQL = t.SQL + " UNION ALL " +
                                   " (SELECT PERelationship.RelationshipID AS RelationshipID,PERelationship.DisplayName AS DisplayName,PERelationship.RCEntityID AS PrimaryEntityID, " +
                                   "  PERelationship.RCEntityName AS PrimaryEntityName,PERelationship.RCAttributeEntitySchemaName AS PrimaryEntitySchemaName, " +
                                   "  PERelationship.RCEntityCollectionName AS PrimaryEntityCollectionName,PERelationship.RCAttributeID AS PrimaryAttributeID, " +
                                   "  PERelationship.RCAttributeName AS PrimaryAttributeName,PERelationship.RCAttributeSchemaName AS PrimaryAttributeSchemaName, " +
                                   "  NULL AS PIESchemaName,NULL AS ILHSAttributeSchemaName,NULL AS RIESchemaName,NULL AS IRHSAttributeSchemaName, " +
                                   "  PERelationship.RFEntityID AS RelatedEntityID,PERelationship.RFEntityName AS RelatedEntityName, " +
                                   "  PERelationship.RFAttributeEntitySchemaName AS RelatedEntitySchemaName,PERelationship.RFEntityCollectionName AS RelatedEntityCollectionName, " +
                                   "  PERelationship.RFAttributeID AS RelatedAttributeID,PERelationship.RFAttributeName AS RelatedAttributeName, " +
                                   "  PERelationship.RFAttributeSchemaName AS RelatedAttributeSchemaName,PERelationship.RelationshipMask AS RelationshipMask, " +
                                   "  PERelationship.RelationshipType AS RelationshipType,PERelationship.EJCEntitySchemaName AS PIEEntitySchemaName, " +
                                   "  PERelationship.EJCAttributeSchemaName AS PIEAttributeSchemaName,PERelationship.ConditionOperator AS PIEConditionOp, " +
                                   "  PERelationship.Value AS PIEConditionValue,NULL AS RIEEntitySchemaName,NULL AS RIEAttributeSchemaName, " +
                                   "  0 AS RIEConditionOp,NULL AS RIEConditionValue " +
                                   " FROM @VarT5 AS PERelationship)";

                    }
                    // MaxRows -1 removes the row limit. Init binds the list to this entity as a
                    // child before the filter is assigned.
                    t.MaxRows = -1;
                    IObjectRepository loObjLst = moRelationship;
                    loObjLst.Init(moPersistCtx, DependencyTypeEnum.dtChild, mlEntityID, mbCacheInfo, msObjectSpaceID);
                    loObjLst.Filter = t;
                }
                return moRelationship;
            }
        }

        /// <summary>
        /// Accepts null to clear the label, an existing CEntityProxy, which is stored by reference,
        /// or a CRetentionLabel. A CRetentionLabel's data is copied into a proxy through
        /// Deserialize with a CLoadFromIEntity argument. The copy reuses the current proxy object
        /// when there is one, so a proxy passed in earlier is overwritten in place. Any other type
        /// raises an exception with message 13. The label reaches the database only on a later
        /// Insert or Update.
        /// </summary>
        public void BindToRetentionLabel(IEntity poRetentionLabel)
        {
            if (poRetentionLabel == null)
            {
                moRetentionLabel = null;
            }
            else if (poRetentionLabel is CEntityProxy)
            {
                moRetentionLabel = (CEntityProxy)poRetentionLabel;
            }
            else if (poRetentionLabel is CRetentionLabel)
            {
                if (moRetentionLabel == null)
                {
                    moRetentionLabel = new CEntityProxy();
                }
                ISerializable loSerial = moRetentionLabel;
                CLoadFromIEntity lpArgs = new CLoadFromIEntity();
                lpArgs.Entity = poRetentionLabel;
                loSerial.Deserialize(lpArgs);
            }
            else
            {
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }
            meEditFlag |= CEntity.EntityObjEditFlags.efIsDirty;
        }       

        /// <summary>
        /// Clears all link bits, but only on an entity that has not been saved or loaded yet.
        /// </summary>
        public void ResetAssociatedEntityLinkMask()
        {
            if (meObjectStatus == ObjectStatus.osNew)
            {
                mlAssociatedEntityLinkMask = 0;
                meEditFlag |= EntityObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// Returns true when any bit of the argument is set in the mask. For example, a combined
        /// argument of 3 against a mask of 2 returns true.
        /// </summary>
        public bool IsLinked(AssociatedEntityLinkMaskEnum peAssociatedEntityLink)
        {
            return ((mlAssociatedEntityLinkMask & (int)peAssociatedEntityLink) != 0);
        }

        /// <summary>
        /// Deletes one field of this entity, writes its audit events, and invalidates the loaded
        /// and cached field lists. Returns true once the field is gone.
        /// </summary>
        public bool DeleteAttribute(int plAttributeID, string psReason = "")
        {
            bool lbRetVal = false;
            IField loAttribute;
            IPersistData loPersist;
            string lsAuditID = string.Empty;

            // Fields can be removed only from a saved entity. For a new entity, error 12298 is
            // raised and, if RaiseError returns, false is returned.
            if (meObjectStatus == ObjectStatus.osNew)
            {
                modErrorHandling.RaiseError(modErrorNumbers.PARENT_OBJECT_NOT_REGISTERED, "CEntity:DeleteAttribute");
                return lbRetVal;
            }

            // Looks the field up by its ID as a string key, loading the Attributes list first if
            // needed. The ID is read before Delete so that the audit entry still names the field
            // after it is removed.
            loAttribute = Attributes.Item(plAttributeID.ToString());
            loPersist = (IPersistData)loAttribute;
            lsAuditID = loPersist.ID;

            loPersist.Delete();

            string leventContext = string.Empty;
            // Removing the field named exactly "Archive Date" also logs an entity-level
            // archival-configuration event. The wording says "Stack Type" for a data entity and
            // "Document Type" for any other type.
            if (loAttribute.FieldName == "Archive Date")
            {
                leventContext = (EntityType == EntityTypeEnum.etDataEntity ? "Action: Disable Archival; Stack Type: " + msEntityName : "Action: Disable Archival; Document Type: " + msEntityName);
                modAuditTrail.AuditEvent((IDB)moPersistCtx,Convert.ToString(((int)(DBAuditEventEnum.aeArchivalConfigurationModified))), EventGroupEnum.egModify, (int)DBAttributeTypeEnum.atEntity, mlEntityID, EventResultEnum.erSuccess, leventContext, 0, 0);
            }

            //Delete Attribute
            leventContext = (EntityType == EntityTypeEnum.etDataEntity ? "Field Name: " + loAttribute.FieldName + "; Stack Type: " + msEntityName : "Field Name: " + loAttribute.FieldName + "; Document Type: " + msEntityName);
            // A non-empty reason is appended after a space. Example: field Amount on data entity
            // Invoice with reason "obsolete" gives "Field Name: Amount; Stack Type: Invoice
            // obsolete".
            leventContext = string.IsNullOrEmpty(psReason) ? leventContext : leventContext + " " + psReason;
            modAuditTrail.AuditEvent((IDB)moPersistCtx,Convert.ToString(((int)(DBAuditEventEnum.aeDeleteAttribute))), EventGroupEnum.egDelete, (int)DBAttributeTypeEnum.atField, Convert.ToInt32(lsAuditID), EventResultEnum.erSuccess, leventContext, 0, 0);
            lbRetVal = true;
            // Drops the loaded list and the cache entry, so the next Attributes access no longer
            // returns the deleted field.
            moAttributes = null;
            if (moAttributeCache != null)
            {
                moAttributeCache.Remove(mlEntityID);
            }
            return lbRetVal;
        }

        /// <summary>
        /// Inserts a new field or updates an existing one on this entity, writes the matching audit
        /// event, and returns the field's ID as an integer.
        /// </summary>
        public int SaveAttribute(IField poAttribute)
        {
            int lbRetVal = 0;
            IPersistData loPersist;
            string leventContext = string.Empty;

            // Fields can be saved only on a saved entity. For a new entity, error 12298 is raised
            // and, if RaiseError returns, 0 is returned.
            if (meObjectStatus == ObjectStatus.osNew)
            {
                modErrorHandling.RaiseError(modErrorNumbers.PARENT_OBJECT_NOT_REGISTERED, "CEntity:SaveAttribute");
                return lbRetVal;
            }

            loPersist = (IPersistData)poAttribute;
            // A new field needs this entity's context, and a CLoadEntityInfo describing the owning
            // entity's ID, type code, schema, collection, security and audit settings, before its
            // own Insert runs with validation.
            if (loPersist.Status == ObjectStatus.osNew)
            {
                loPersist.PersistContext = moPersistCtx;
                CLoadEntityInfo loLoadEntityInfo = new CLoadEntityInfo();
                loLoadEntityInfo.EntityID = mlEntityID;
                loLoadEntityInfo.EntityTypeCode = mlEntityTypeCode;
                loLoadEntityInfo.EntityTypeCodeName = msEntityName;
                loLoadEntityInfo.SchemaName = msSchemaName;
                loLoadEntityInfo.CollectionName = msCollectionName;
                loLoadEntityInfo.IsSecure = mbIsSecureEntity;
                loLoadEntityInfo.IsAudited = mbIsAudited;
                loPersist.Load(loLoadEntityInfo);
                loPersist.Insert(true);

                // Adding a field named "Archive Date" also logs an enable-archival event against
                // the entity, the counterpart of the disable event in DeleteAttribute.
                if (poAttribute.FieldName == "Archive Date")
                {
                    leventContext = (EntityType == EntityTypeEnum.etDataEntity ? "Action: Enable Archival; Stack Type: " + msEntityName : "Action: Enable Archival; Document Type: " + msEntityName);
                    modAuditTrail.AuditEvent((IDB)moPersistCtx,Convert.ToString((int)DBAuditEventEnum.aeArchivalConfigurationModified), EventGroupEnum.egModify, (int)DBAttributeTypeEnum.atEntity, mlEntityID, EventResultEnum.erSuccess, leventContext, 0, 0);
                } 

                //AddAttribute
                leventContext = (EntityType == EntityTypeEnum.etDataEntity ? "Field Name: " + poAttribute.FieldName + "; Stack Type: " + msEntityName : "Field Name: " + poAttribute.FieldName + "; Document Type: " + msEntityName);
                // The ID is read after Insert, so the audit entry and the return value carry the
                // ID the field holds once it has been inserted.
                modAuditTrail.AuditEvent((IDB)moPersistCtx,Convert.ToString((int)DBAuditEventEnum.aeAddAttribute), EventGroupEnum.egAdd, (int)DBAttributeTypeEnum.atField, Convert.ToInt32(loPersist.ID), EventResultEnum.erSuccess, leventContext, 0, 0);   
            }
            else
            {
                // Existing fields are updated with validation and logged as a modification. There
                // is no Archive Date special case on this path.
                loPersist.Update(true);
                //ModifyAttribute
                leventContext = (EntityType == EntityTypeEnum.etDataEntity ? "Field Name: " + poAttribute.FieldName + "; Stack Type: " + msEntityName : "Field Name: " + poAttribute.FieldName + "; Document Type: " + msEntityName);
                modAuditTrail.AuditEvent((IDB)moPersistCtx,Convert.ToString((int)DBAuditEventEnum.aeModifyAttribute), EventGroupEnum.egModify, (int)DBAttributeTypeEnum.atField, Convert.ToInt32(loPersist.ID), EventResultEnum.erSuccess, leventContext, 0, 0);  
            }
            // Both paths invalidate the loaded list and this entity's cache entry, so the change
            // is visible on the next read of Attributes.
            lbRetVal = Convert.ToInt32(loPersist.ID);
            moAttributes = null;
            if (moAttributeCache != null)
            {
                moAttributeCache.Remove(mlEntityID);
            }
            return lbRetVal;
        }

        /// <summary>
        /// Registers the key field of a new document type, then runs the
        /// vtDocTypeRelationshipInsert and vtDocTypeRelationshipUpdate procedures with the same
        /// entity info. Insert calls it inside its open transaction.
        /// </summary>
        private void RegisterDocTypeEntityFieldAndRelationship(CLoadEntityInfo poLoadEntityInfo)
        {
            // Create Entity Key Attribute
            string lsFieldName = string.Empty;
            CFieldBase loAttribute = new CFieldBase();
            IPersistData loPriAttrPersist = (IPersistData)loAttribute;
            // The key field name is the schema name with every "tbl" removed, prefixed with PK:
            // tblInvoice gives PKInvoice. It matches the primary key column that Insert created in
            // the table.
            lsFieldName = poLoadEntityInfo.SchemaName.Replace("tbl", "");
            lsFieldName = "PK" + lsFieldName;
            loAttribute.FieldName = lsFieldName;
            loAttribute.SchemaName = lsFieldName;
            loAttribute.Description = lsFieldName;
            loAttribute.FieldType = DBFieldTypeEnum.ftIdentity;
            loAttribute.IsPrimaryKey = true;
            // Unlike the data-stack key, this key is not marked as the primary name key.
            loAttribute.IsPrimaryNameKey = false;
            loAttribute.EditMask = "#";
            loAttribute.LastGeneratedValue = string.Empty;
            loAttribute.StepValue = 1;
            loAttribute.IsCustomField = false;
            loAttribute.IsRequired = true;
            loAttribute.IsEditable = false;
            loAttribute.IsUnique = true;
            loAttribute.IsSearchable = false;
            loAttribute.AutoGenerate = true;

            loPriAttrPersist.PersistContext = moPersistCtx;
            loPriAttrPersist.Load(poLoadEntityInfo);
            // The key field is inserted without validation, before the two relationship procedures
            // run.
            loPriAttrPersist.Insert(false);
            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtDocTypeRelationshipInsert, this, poLoadEntityInfo);
            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtDocTypeRelationshipUpdate, this, poLoadEntityInfo);
        }

        /// <summary>
        /// Creates the draft companion of a new document type and its relationships. The draft name
        /// is written onto the CLoadEntityInfo the method receives, so the change stays visible in
        /// that object afterwards.
        /// </summary>
        private void RegisterDraftEntityAndRelationship(CLoadEntityInfo poLoadEntityInfo)
        {          
            // Create Draft Entity
            poLoadEntityInfo.DraftEntityTypeCodeName = poLoadEntityInfo.EntityTypeCodeName + " - Draft";
            // The draft entity is inserted from the info whose DraftEntityTypeCodeName was just
            // set to the name plus " - Draft", for example "Invoice - Draft".
            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtDocTypeDraftEntityInsert, this, poLoadEntityInfo);
            // The relationship procedures then run with derived info: the entity ID and type code
            // negated, the name plus "_draft", the schema name in square brackets, and the name
            // plus "drafts" as the collection. Example: ID 42, type code 1005, name Invoice and
            // schema tblInvoice give -42, -1005, Invoice_draft, [tblInvoice] and Invoicedrafts.
            CLoadEntityInfo loDerivedLoadEntityInfo = new CLoadEntityInfo();
            loDerivedLoadEntityInfo.EntityID = -1 * poLoadEntityInfo.EntityID;
            loDerivedLoadEntityInfo.EntityTypeCode = -1 * poLoadEntityInfo.EntityTypeCode;
            loDerivedLoadEntityInfo.EntityTypeCodeName = poLoadEntityInfo.EntityTypeCodeName + "_draft";
            loDerivedLoadEntityInfo.SchemaName = "[" + poLoadEntityInfo.SchemaName + "]";
            loDerivedLoadEntityInfo.CollectionName = poLoadEntityInfo.EntityTypeCodeName + "drafts";
            loDerivedLoadEntityInfo.FieldAlreadyPublished = poLoadEntityInfo.FieldAlreadyPublished;
            loDerivedLoadEntityInfo.IsSecure = poLoadEntityInfo.IsSecure;
            loDerivedLoadEntityInfo.IsAudited = poLoadEntityInfo.IsAudited;
            loDerivedLoadEntityInfo.AssociatedEntityLinkMask = poLoadEntityInfo.AssociatedEntityLinkMask;
            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtDocTypeRelationshipInsert, this, loDerivedLoadEntityInfo);
            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtDocTypeRelationshipUpdate, this, loDerivedLoadEntityInfo);
        }
        
        /// <summary>
        /// Creates the system fields of a new data stack in a fixed order and finishes with the
        /// vtDataRelationshipCreate procedure. Each field is loaded with the entity info and
        /// inserted without validation. Whether the principal and label fields are added depends
        /// on this object's mbIsSecureEntity, not on poLoadEntityInfo.IsSecure, though Insert sets
        /// both to the same value; the workflow and retention fields are added for every stack.
        /// </summary>
        private void RegisterDataEntityFieldAndRelationship(CLoadEntityInfo poLoadEntityInfo)
        {
            // Create Entity Key Attribute
            int llParentFieldListID = 0;
            string lsFieldName = string.Empty;
            CFieldBase loAttribute = new CFieldBase();
            IPersistData loPriAttrPersist = loAttribute;
            // Same PK naming as the document-type key, but this key is also marked as the primary
            // name key.
            lsFieldName = poLoadEntityInfo.SchemaName.Replace("tbl", "");
            lsFieldName = "PK" + lsFieldName;
            loAttribute.FieldName = lsFieldName;
            loAttribute.SchemaName = lsFieldName;
            loAttribute.Description = lsFieldName;
            loAttribute.FieldType = DBFieldTypeEnum.ftIdentity;
            loAttribute.IsCustomField = false;
            loAttribute.IsRequired = true;
            loAttribute.IsEditable = false;
            loAttribute.IsSearchable = false;
            loAttribute.IsUnique = true;
            loAttribute.IsPrimaryKey = true;
            loAttribute.IsPrimaryNameKey = true;
            loAttribute.IsEditable = false;
            loAttribute.AutoGenerate = true;
            loAttribute.EditMask = "#";
            loAttribute.LastGeneratedValue = string.Empty;
            loAttribute.StepValue = 1;
             
            loPriAttrPersist.PersistContext = moPersistCtx;
            loPriAttrPersist.Load(poLoadEntityInfo);
            loPriAttrPersist.Insert(false); 

            // Create Created Date Attribute
            CFieldBase loCreatedAttribute = new CFieldBase();
            IPersistData loCreatedAttrPersist = (IPersistData)loCreatedAttribute;
            // The created and modified dates are required, indexed and generated, with
            // DefaultValue "-1". The fmCreated or fmModified bit in the field type mask tells them
            // apart.
            loCreatedAttribute.FieldName = "Created date";
            loCreatedAttribute.SchemaName = "CreatedDate";
            loCreatedAttribute.Description = "CreatedDate";
            loCreatedAttribute.FieldType = DBFieldTypeEnum.ftDateTime;
            loCreatedAttribute.DefaultValue = "-1";
            loCreatedAttribute.FieldTypeMask = (ushort)DBFieldTypeMaskEnum.fmCreated;
            loCreatedAttribute.IsCustomField = false;
            loCreatedAttribute.IsRequired = true;
            loCreatedAttribute.IsEditable = false;
            loCreatedAttribute.IsSearchable = true;
            loCreatedAttribute.IsIndexed = true;
            loCreatedAttribute.IsRecommended = true;
            loCreatedAttribute.IsEditable = false;
            loCreatedAttribute.AutoGenerate = true;

            loCreatedAttrPersist.PersistContext = moPersistCtx;
            loCreatedAttrPersist.Load(poLoadEntityInfo);
            loCreatedAttrPersist.Insert(false);

            // Modified Date Attribute
            CFieldBase loModifiedAttribute = new CFieldBase();
            IPersistData loModifiedAttrPersist = (IPersistData)loModifiedAttribute;
            loModifiedAttribute.FieldName = "Modified date";
            loModifiedAttribute.SchemaName = "ModifiedDate";
            loModifiedAttribute.Description = "ModifiedDate";
            loModifiedAttribute.FieldType = DBFieldTypeEnum.ftDateTime;
            loModifiedAttribute.DefaultValue = "-1";
            loModifiedAttribute.FieldTypeMask = (ushort)DBFieldTypeMaskEnum.fmModified;
            loModifiedAttribute.IsCustomField = false;
            loModifiedAttribute.IsRequired = true;
            loModifiedAttribute.IsEditable = false;
            loModifiedAttribute.IsSearchable = true;
            loModifiedAttribute.IsIndexed = true;
            loModifiedAttribute.IsRecommended = true;
            loModifiedAttribute.IsEditable = false;
            loModifiedAttribute.AutoGenerate = true;

            loModifiedAttrPersist.PersistContext = moPersistCtx;
            loModifiedAttrPersist.Load(poLoadEntityInfo);
            loModifiedAttrPersist.Insert(false);

            // If Entity is secure, create User related privilege attribute...
            if (mbIsSecureEntity)
            {
                // Creator...
                CFieldBase loCreatorAttribute = new CFieldBase();
                // Each field that points to another record (creator, modifier, owner, owning
                // group, security label, record series, stack status) is followed by a virtual
                // small-text Name field of size 255. The Name field's AttributeOf is the parent's
                // ID, read right after the parent's Insert, so the parent must always be inserted
                // first.
                IPersistData loCreatorAttrPersist = (IPersistData)loCreatorAttribute;
                loCreatorAttribute.FieldName = "Creator";
                loCreatorAttribute.SchemaName = EntitySectionSchemaNames.CreatorIDSchemaName;
                loCreatorAttribute.Description = "CreatorID";
                loCreatorAttribute.FieldType = DBFieldTypeEnum.ftCreator;
                loCreatorAttribute.ReferencedEntityTypeCode = (int)DBEntityTypeCodeEnum.etUser;
                loCreatorAttribute.IsCustomField = false;
                loCreatorAttribute.IsRequired = true;
                loCreatorAttribute.IsEditable = false;
                loCreatorAttribute.IsSearchable = true;
                loCreatorAttribute.IsIndexed = true;
                loCreatorAttribute.IsRecommended = true;
                loCreatorAttribute.IsEditable = false;
                loCreatorAttribute.AutoGenerate = true;

                loCreatorAttrPersist.PersistContext = moPersistCtx;
                loCreatorAttrPersist.Load(poLoadEntityInfo);
                loCreatorAttrPersist.Insert(false);

                // llParentFieldListID carries the ID of the field just inserted into the
                // AttributeOf of the Name field that follows it.
                llParentFieldListID = Convert.ToInt32(loCreatorAttrPersist.ID);

                CFieldBase loCreatorNameAttribute = new CFieldBase();
                IPersistData loCreatorNamePersist = (IPersistData)loCreatorNameAttribute;
                loCreatorNameAttribute.FieldName = "CreatorIDName";
                loCreatorNameAttribute.SchemaName = EntitySectionSchemaNames.CreatorIDNameSchemaName;
                loCreatorNameAttribute.Description = "CreatorIDName";
                loCreatorNameAttribute.FieldType = DBFieldTypeEnum.ftSmallText;
                loCreatorNameAttribute.FieldSize = 255;
                loCreatorNameAttribute.MaxValue = 255;
                loCreatorNameAttribute.AttributeOf = llParentFieldListID;
                loCreatorNameAttribute.IsCustomField = false;
                loCreatorNameAttribute.IsVirtual = true;
                loCreatorNameAttribute.IsSearchable = false;
                loCreatorNameAttribute.IsEditable = false;

                loCreatorNamePersist.PersistContext = moPersistCtx;
                loCreatorNamePersist.Load(poLoadEntityInfo);
                loCreatorNamePersist.Insert(false);

                // Modifier...
                CFieldBase loModifierAttribute = new CFieldBase();
                IPersistData loModifierAttrPersist = (IPersistData)loModifierAttribute;
                loModifierAttribute.FieldName = "Last modified by";
                loModifierAttribute.SchemaName = EntitySectionSchemaNames.ModifiedByUserIDSchemaName;
                loModifierAttribute.Description = "ModifiedByUserID";
                loModifierAttribute.FieldType = DBFieldTypeEnum.ftEditor;
                loModifierAttribute.ReferencedEntityTypeCode = (int)DBEntityTypeCodeEnum.etUser;
                loModifierAttribute.IsCustomField = false;
                loModifierAttribute.IsRequired = true;
                loModifierAttribute.IsEditable = false;
                loModifierAttribute.IsSearchable = true;
                loModifierAttribute.IsIndexed = true;
                loModifierAttribute.IsRecommended = true;
                loModifierAttribute.IsEditable = false;
                loModifierAttribute.AutoGenerate = true;

                loModifierAttrPersist.PersistContext = moPersistCtx;
                loModifierAttrPersist.Load(poLoadEntityInfo);
                loModifierAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loModifierAttrPersist.ID);

                CFieldBase loModifierNameAttribute = new CFieldBase();
                IPersistData loModifierNamePersist = (IPersistData)loModifierNameAttribute;
                loModifierNameAttribute.FieldName = "ModifiedByUserIDName";
                loModifierNameAttribute.SchemaName = EntitySectionSchemaNames.ModifiedByUserIDNameSchemaName;
                loModifierNameAttribute.Description = "ModifiedByUserIDName";
                loModifierNameAttribute.FieldType = DBFieldTypeEnum.ftSmallText;
                loModifierNameAttribute.AttributeOf = llParentFieldListID;
                loModifierNameAttribute.FieldSize = 255;
                loModifierNameAttribute.MaxValue = 255;               
                loModifierNameAttribute.IsCustomField = false;
                loModifierNameAttribute.IsVirtual = true;
                loModifierNameAttribute.IsSearchable = false;
                loModifierNameAttribute.IsEditable = false;

                loModifierNamePersist.PersistContext = moPersistCtx;
                loModifierNamePersist.Load(poLoadEntityInfo);
                loModifierNamePersist.Insert(false);

                // Owner
                CFieldBase loOwnerAttribute = new CFieldBase();
                IPersistData loOwnerAttrPersist = (IPersistData)loOwnerAttribute;
                loOwnerAttribute.FieldName = "Owner";
                loOwnerAttribute.SchemaName = EntitySectionSchemaNames.OwnerIDSchemaName;
                loOwnerAttribute.Description = "OwnerID";
                loOwnerAttribute.FieldType = DBFieldTypeEnum.ftOwner;
                loOwnerAttribute.FieldTypeMask = (ushort)DBFieldTypeMaskEnum.fmOwner;
                loOwnerAttribute.ReferencedEntityTypeCode = 18;
                loOwnerAttribute.IsCustomField = false;
                loOwnerAttribute.IsRequired = true;
                loOwnerAttribute.IsEditable = false;
                loOwnerAttribute.IsSearchable = true;
                loOwnerAttribute.IsIndexed = true;
                loOwnerAttribute.IsRecommended = true;
                loOwnerAttribute.IsEditable = false;
                loOwnerAttribute.AutoGenerate = true;

                loOwnerAttrPersist.PersistContext = moPersistCtx;
                loOwnerAttrPersist.Load(poLoadEntityInfo);
                loOwnerAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loOwnerAttrPersist.ID);

                CFieldBase loOwnerNameAttribute = new CFieldBase();
                IPersistData loOwnerNamePersist = (IPersistData)loOwnerNameAttribute;
                loOwnerNameAttribute.FieldName = "OwnerIDName";
                loOwnerNameAttribute.SchemaName = EntitySectionSchemaNames.OwnerIDNameSchemaName;
                loOwnerNameAttribute.Description = "OwnerIDName";
                loOwnerNameAttribute.FieldType = DBFieldTypeEnum.ftSmallText;
                loOwnerNameAttribute.FieldSize = 255;
                loOwnerNameAttribute.MaxValue = 255;
                loOwnerNameAttribute.AttributeOf = llParentFieldListID;
                loOwnerNameAttribute.IsCustomField = false;
                loOwnerNameAttribute.IsVirtual = true;
                loOwnerNameAttribute.IsSearchable = false;
                loOwnerNameAttribute.IsEditable = false;

                loOwnerNamePersist.PersistContext = moPersistCtx;
                loOwnerNamePersist.Load(poLoadEntityInfo);
                loOwnerNamePersist.Insert(false);

                // Group...
                CFieldBase loGroupAttribute = new CFieldBase();
                IPersistData loGroupAttrPersist = (IPersistData)loGroupAttribute;
                loGroupAttribute.FieldName = "Owning Group";
                loGroupAttribute.SchemaName = EntitySectionSchemaNames.OwningGroupIDSchemaName;
                loGroupAttribute.Description = "OwningGroupID";
                loGroupAttribute.FieldType = DBFieldTypeEnum.ftOwner;
                loGroupAttribute.FieldTypeMask = (ushort)DBFieldTypeMaskEnum.fmGroup;
                loGroupAttribute.ReferencedEntityTypeCode = (int)DBEntityTypeCodeEnum.etGroup;
                loGroupAttribute.IsCustomField = false;
                loGroupAttribute.IsRequired = true;
                loGroupAttribute.IsEditable = false;
                loGroupAttribute.IsIndexed = true;
                loGroupAttribute.IsRecommended = true;
                loGroupAttribute.IsEditable = false;
                loGroupAttribute.AutoGenerate = true;

                loGroupAttrPersist.PersistContext = moPersistCtx;
                loGroupAttrPersist.Load(poLoadEntityInfo);
                loGroupAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loGroupAttrPersist.ID);

                CFieldBase loGroupNameAttribute = new CFieldBase();
                IPersistData loGroupNamePersist = (IPersistData)loGroupNameAttribute;
                loGroupNameAttribute.FieldName = "OwningGroupIDName";
                loGroupNameAttribute.SchemaName = EntitySectionSchemaNames.OwningGroupIDNameSchemaName;
                loGroupNameAttribute.Description = "OwningGroupIDName";
                loGroupNameAttribute.FieldType = DBFieldTypeEnum.ftSmallText;
                loGroupNameAttribute.FieldSize = 255;
                loGroupNameAttribute.MaxValue = 255;
                loGroupNameAttribute.AttributeOf = llParentFieldListID;
                loGroupNameAttribute.IsCustomField = false;
                loGroupNameAttribute.IsVirtual = true;
                loGroupNameAttribute.IsSearchable = false;
                loGroupNameAttribute.IsEditable = false;

                loGroupNamePersist.PersistContext = moPersistCtx;
                loGroupNamePersist.Load(poLoadEntityInfo);
                loGroupNamePersist.Insert(false);

                // Classification
                CFieldBase loSecurityLabelAttribute = new CFieldBase();
                // Security label and record series are passive lookups: optional, not editable,
                // indexed, with masks that combine fmLookup and fmPassive.
                IPersistData loSecurityLabelAttrPersist = (IPersistData)loSecurityLabelAttribute;
                loSecurityLabelAttribute.FieldName = "Security Label";
                loSecurityLabelAttribute.SchemaName = "SecurityLabelID";
                loSecurityLabelAttribute.Description = "SecurityLabelID";
                loSecurityLabelAttribute.FieldType = DBFieldTypeEnum.ftLookup;
                loSecurityLabelAttribute.FieldTypeMask = (ushort)DBFieldTypeMaskEnum.fmLookup | (ushort)DBFieldTypeMaskEnum.fmPassive;
                loSecurityLabelAttribute.ReferencedEntityTypeCode = (int)DBEntityTypeCodeEnum.etSecurityLabel;
                loSecurityLabelAttribute.IsCustomField = false;
                loSecurityLabelAttribute.IsRequired = false;
                loSecurityLabelAttribute.IsEditable = false;
                loSecurityLabelAttribute.IsSearchable = true;
                loSecurityLabelAttribute.IsIndexed = true;

                loSecurityLabelAttrPersist.PersistContext = moPersistCtx;
                loSecurityLabelAttrPersist.Load(poLoadEntityInfo);
                loSecurityLabelAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loSecurityLabelAttrPersist.ID);

                CFieldBase loSecurityLabelNameAttribute = new CFieldBase();
                IPersistData loSecurityLabelNamePersist = (IPersistData)loSecurityLabelNameAttribute;
                loSecurityLabelNameAttribute.FieldName = "SecurityLableIDName";
                loSecurityLabelNameAttribute.SchemaName = "SecurityLableIDName";
                loSecurityLabelNameAttribute.Description = "SecurityLableIDName";
                loSecurityLabelNameAttribute.FieldType = DBFieldTypeEnum.ftSmallText;
                loSecurityLabelNameAttribute.FieldSize = 255;
                loSecurityLabelNameAttribute.MaxValue = 255;
                loSecurityLabelNameAttribute.AttributeOf = llParentFieldListID;
                loSecurityLabelNameAttribute.IsCustomField = false;
                loSecurityLabelNameAttribute.IsVirtual = true;
                loSecurityLabelNameAttribute.IsSearchable = false;
                loSecurityLabelNameAttribute.IsEditable = false;

                loSecurityLabelNamePersist.PersistContext = moPersistCtx;
                loSecurityLabelNamePersist.Load(poLoadEntityInfo);
                loSecurityLabelNamePersist.Insert(false);
            }

            // The record fields (workflow, vital, hold, series, stack status, deletion, expiry) are
            // made for every stack: CDataListItem writes and reads them, secured or not.
            {
                // In Workflow
                CFieldBase loInWorkflowAttribute = new CFieldBase();
                // The yes/no flags In Workflow, Is Vital, On Hold and Mark For Deletion default to
                // 0, use the "Yes;No" label mask, are searchable but not indexed, and have no Name
                // companion.
                IPersistData loInWorkflowAttrPersist = (IPersistData)loInWorkflowAttribute;
                loInWorkflowAttribute.FieldName = "In Workflow";
                loInWorkflowAttribute.SchemaName = "IsInWorkflow";
                loInWorkflowAttribute.Description = "IsInWorkflow";
                loInWorkflowAttribute.FieldType = DBFieldTypeEnum.ftYesNo;
                loInWorkflowAttribute.DefaultValue = "0";
                loInWorkflowAttribute.BooleanBitMask = "Yes;No";
                loInWorkflowAttribute.IsCustomField = false;
                loInWorkflowAttribute.IsRequired = false;
                loInWorkflowAttribute.IsEditable = false;
                loInWorkflowAttribute.IsSearchable = true;
                loInWorkflowAttribute.IsIndexed = false;

                loInWorkflowAttrPersist.PersistContext = moPersistCtx;
                loInWorkflowAttrPersist.Load(poLoadEntityInfo);
                loInWorkflowAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loInWorkflowAttrPersist.ID);

                // Is Vital
                CFieldBase loIsVitalAttribute = new CFieldBase();
                IPersistData loIsVitalAttrPersist = (IPersistData)loIsVitalAttribute;
                loIsVitalAttribute.FieldName = "Is Vital";
                loIsVitalAttribute.SchemaName = "IsVital";
                loIsVitalAttribute.Description = "IsVital";
                loIsVitalAttribute.FieldType = DBFieldTypeEnum.ftYesNo;
                loIsVitalAttribute.DefaultValue = "0";
                loIsVitalAttribute.BooleanBitMask = "Yes;No";
                loIsVitalAttribute.IsCustomField = false;
                loIsVitalAttribute.IsRequired = false;
                loIsVitalAttribute.IsEditable = false;
                loIsVitalAttribute.IsSearchable = true;
                loIsVitalAttribute.IsIndexed = false;

                loIsVitalAttrPersist.PersistContext = moPersistCtx;
                loIsVitalAttrPersist.Load(poLoadEntityInfo);
                loIsVitalAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loIsVitalAttrPersist.ID);

                // On Hold
                CFieldBase loOnHoldAttribute = new CFieldBase();
                IPersistData loOnHoldAttrPersist = (IPersistData)loOnHoldAttribute;
                loOnHoldAttribute.FieldName = "On Hold";
                loOnHoldAttribute.SchemaName = "OnHold";
                loOnHoldAttribute.Description = "OnHold";
                loOnHoldAttribute.FieldType = DBFieldTypeEnum.ftYesNo;
                loOnHoldAttribute.DefaultValue = "0";
                loOnHoldAttribute.BooleanBitMask = "Yes;No";
                loOnHoldAttribute.IsCustomField = false;
                loOnHoldAttribute.IsRequired = false;
                loOnHoldAttribute.IsEditable = false;
                loOnHoldAttribute.IsSearchable = true;
                loOnHoldAttribute.IsIndexed = false;

                loOnHoldAttrPersist.PersistContext = moPersistCtx;
                loOnHoldAttrPersist.Load(poLoadEntityInfo);
                loOnHoldAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loOnHoldAttrPersist.ID);

                // Record Series
                CFieldBase loSeriesAttribute = new CFieldBase();
                IPersistData loSeriesAttrPersist = (IPersistData)loSeriesAttribute;
                loSeriesAttribute.FieldName = "Record Series";
                loSeriesAttribute.SchemaName = "RecordSeriesID";
                loSeriesAttribute.Description = "RecordSeriesID";
                loSeriesAttribute.FieldType = DBFieldTypeEnum.ftLookup;
                loSeriesAttribute.FieldTypeMask = (ushort)DBFieldTypeMaskEnum.fmLookup | (ushort)DBFieldTypeMaskEnum.fmPassive;
                loSeriesAttribute.ReferencedEntityTypeCode = (int)DBEntityTypeCodeEnum.etSeries;
                loSeriesAttribute.IsCustomField = false;
                loSeriesAttribute.IsRequired = false;
                loSeriesAttribute.IsEditable = false;
                loSeriesAttribute.IsSearchable = true;
                loSeriesAttribute.IsIndexed = true;

                loSeriesAttrPersist.PersistContext = moPersistCtx;
                loSeriesAttrPersist.Load(poLoadEntityInfo);
                loSeriesAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loSeriesAttrPersist.ID);

                CFieldBase loRecordSeriesNameAttribute = new CFieldBase();
                IPersistData loRecordSeriesNamePersist = (IPersistData)loRecordSeriesNameAttribute;
                loRecordSeriesNameAttribute.FieldName = "RecordSeriesIDName";
                loRecordSeriesNameAttribute.SchemaName = "RecordSeriesIDName";
                loRecordSeriesNameAttribute.Description = "RecordSeriesIDName";
                loRecordSeriesNameAttribute.FieldType = DBFieldTypeEnum.ftSmallText;
                loRecordSeriesNameAttribute.FieldSize = 255;
                loRecordSeriesNameAttribute.MaxValue = 255;
                loRecordSeriesNameAttribute.AttributeOf = llParentFieldListID;
                loRecordSeriesNameAttribute.IsCustomField = false;
                loRecordSeriesNameAttribute.IsVirtual = true;
                loRecordSeriesNameAttribute.IsSearchable = false;
                loRecordSeriesNameAttribute.IsEditable = false;

                loRecordSeriesNamePersist.PersistContext = moPersistCtx;
                loRecordSeriesNamePersist.Load(poLoadEntityInfo);
                loRecordSeriesNamePersist.Insert(false);

                // Draft State
                CFieldBase loDraftStateAttribute = new CFieldBase();
                // Stack Status is an enumerator with list data, single selection and the
                // StackStatusEnum edit mask. Its Name companion follows it like the reference
                // fields.
                IPersistData loDraftStateAttrPersist = (IPersistData)loDraftStateAttribute;
                loDraftStateAttribute.FieldName = "Stack Status";
                loDraftStateAttribute.SchemaName = "StackStatus";
                loDraftStateAttribute.Description = "StackStatus";
                loDraftStateAttribute.HasListData = true;
                loDraftStateAttribute.AllowMultipleSelection = false;
                loDraftStateAttribute.AutoGenerate = false;
                loDraftStateAttribute.LastGeneratedValue = string.Empty;
                loDraftStateAttribute.StepValue = -1;
                loDraftStateAttribute.FieldType = DBFieldTypeEnum.ftEnumerator;
                loDraftStateAttribute.EditMask = "StackStatusEnum";
                loDraftStateAttribute.IsCustomField = false;
                loDraftStateAttribute.IsRequired = false;
                loDraftStateAttribute.IsEditable = false;
                loDraftStateAttribute.IsSearchable = true;
                loDraftStateAttribute.IsIndexed = true;

                loDraftStateAttrPersist.PersistContext = moPersistCtx;
                loDraftStateAttrPersist.Load(poLoadEntityInfo);
                loDraftStateAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loDraftStateAttrPersist.ID);

                CFieldBase loDraftStateNameAttribute = new CFieldBase();
                IPersistData loDraftStateNamePersist = (IPersistData)loDraftStateNameAttribute;
                loDraftStateNameAttribute.FieldName = "StackStatusName";
                loDraftStateNameAttribute.SchemaName = "StackStatusName";
                loDraftStateNameAttribute.Description = "StackStatusName";
                loDraftStateNameAttribute.FieldType = DBFieldTypeEnum.ftSmallText;
                loDraftStateNameAttribute.FieldSize = 255;
                loDraftStateNameAttribute.MaxValue = 255;
                loDraftStateNameAttribute.AttributeOf = llParentFieldListID;
                loDraftStateNameAttribute.IsCustomField = false;
                loDraftStateNameAttribute.IsVirtual = true;
                loDraftStateNameAttribute.IsSearchable = false;
                loDraftStateNameAttribute.IsEditable = false;

                loDraftStateNamePersist.PersistContext = moPersistCtx;
                loDraftStateNamePersist.Load(poLoadEntityInfo);
                loDraftStateNamePersist.Insert(false);

                //MetaDataXML
                CFieldBase metadataXMLAttribute = new CFieldBase();
                // MetadataXML is a large-text field that is searchable but not indexed, and
                // optional.
                IPersistData metadataXMLAttrPersist = (IPersistData)metadataXMLAttribute;
                metadataXMLAttribute.FieldName = "MetadataXML";
                metadataXMLAttribute.SchemaName = "MetadataXML";
                metadataXMLAttribute.Description = "MetadataXML";
                metadataXMLAttribute.HasListData = false;
                metadataXMLAttribute.AllowMultipleSelection = false;
                metadataXMLAttribute.AutoGenerate = false;
                metadataXMLAttribute.LastGeneratedValue = string.Empty;
                metadataXMLAttribute.StepValue = -1;
                metadataXMLAttribute.FieldType = DBFieldTypeEnum.ftLargeText;
                metadataXMLAttribute.IsCustomField = false;
                metadataXMLAttribute.IsRequired = false;
                metadataXMLAttribute.IsEditable = false;
                metadataXMLAttribute.IsSearchable = true;
                metadataXMLAttribute.IsIndexed = false;

                metadataXMLAttrPersist.PersistContext = moPersistCtx;
                metadataXMLAttrPersist.Load(poLoadEntityInfo);
                metadataXMLAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(metadataXMLAttrPersist.ID);

                // Mark for deletion 
                CFieldBase loMarkDeletionAttribute = new CFieldBase();
                IPersistData loMarkDeletionAttrPersist = (IPersistData)loMarkDeletionAttribute;
                loMarkDeletionAttribute.FieldName = "Mark For Deletion";
                loMarkDeletionAttribute.SchemaName = "MarkForDeletion";
                loMarkDeletionAttribute.Description = "Mark For Deletion";
                loMarkDeletionAttribute.FieldType = DBFieldTypeEnum.ftYesNo;
                loMarkDeletionAttribute.DefaultValue = 0.ToString();
                loMarkDeletionAttribute.BooleanBitMask = "Yes;No";
                loMarkDeletionAttribute.IsCustomField = false;
                loMarkDeletionAttribute.IsRequired = false;
                loMarkDeletionAttribute.IsEditable = false;
                loMarkDeletionAttribute.IsSearchable = true;
                loMarkDeletionAttribute.IsIndexed = false;

                loMarkDeletionAttrPersist.PersistContext = moPersistCtx;
                loMarkDeletionAttrPersist.Load(poLoadEntityInfo);
                loMarkDeletionAttrPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loMarkDeletionAttrPersist.ID);
                
                // Expiry Date
                CFieldBase loExpiryDateAttribute = new CFieldBase();
                // The expiry date is an optional date field with an empty default. Its
                // FieldTypeMask comes from DBSearchDateTypeEnum.dstExpiryDate rather than from
                // DBFieldTypeMaskEnum.
                IPersistData loExpiryDateAttribPersist = (IPersistData)loExpiryDateAttribute;
                loExpiryDateAttribute.FieldName = "Expiry date";
                loExpiryDateAttribute.SchemaName = "ExpiryDate";
                loExpiryDateAttribute.Description = "ExpiryDate";
                loExpiryDateAttribute.FieldType = DBFieldTypeEnum.ftDate;
                loExpiryDateAttribute.DefaultValue = "";
                loExpiryDateAttribute.FieldTypeMask = (int)DBSearchDateTypeEnum.dstExpiryDate;
                loExpiryDateAttribute.IsCustomField = false;
                loExpiryDateAttribute.IsRequired = false;
                loExpiryDateAttribute.IsEditable = false;
                loExpiryDateAttribute.IsSearchable = true;
                loExpiryDateAttribute.IsIndexed = false;
                loExpiryDateAttribute.IsRecommended = false;
                loExpiryDateAttribute.AutoGenerate = false;

                loExpiryDateAttribPersist.PersistContext = moPersistCtx;
                loExpiryDateAttribPersist.Load(poLoadEntityInfo);
                loExpiryDateAttribPersist.Insert(false);

                llParentFieldListID = Convert.ToInt32(loExpiryDateAttribPersist.ID);
            }

            // Runs after all fields exist, for secure and non-secure stacks alike.
            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtDataRelationshipCreate, this, poLoadEntityInfo);
        }

        /// <summary>
        /// Derives a table name from the entity name and probes until an unused one is found.
        /// Spaces are removed, apostrophes and hyphens become underscores, and "tbl" is prefixed:
        /// "Client's Case-File" gives tblClient_sCase_File. All other characters pass through
        /// unchanged.
        /// </summary>
        private string GetSchemaName(IPersistContext poPersistCtx, string psEntityName)
        {
            string lsTableName = string.Empty;
            string lsTempTableName = psEntityName.Replace(" ", "");
            lsTempTableName = lsTempTableName.Replace("'", "_");
            lsTempTableName = lsTempTableName.Replace("-", "_");
            lsTempTableName = "tbl" + lsTempTableName;
            int llCounter = 1;
            CTableInfoArg loArgs = new CTableInfoArg();
            loArgs.TableName = lsTempTableName;
            // While vtTableInfo returns -1 for the candidate, the next candidate is the base name
            // plus a counter, so tblX, tblX1 and tblX2 are tried in turn. The result is whichever
            // name last stopped the loop.
            while (moPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, DBSchemaModViewEnum.vtTableInfo, this, loArgs) == -1)
            {
                lsTableName = lsTempTableName + llCounter.ToString();
                llCounter += 1;
                loArgs.TableName = lsTableName;
            }
            return loArgs.TableName;
        }

        #region " IPersistData Members "

        string IPersistData.ID
        {
            get
            {
                // Entity ID as text; "0" until Insert or Load sets it.
                return mlEntityID.ToString();
            }
        }

        /// <summary>
        /// Returns -1 when efIsDirty is set and 0 otherwise. Update returns early on 0.
        /// </summary>
        int IPersistData.IsDirty
        {
            get
            {
                if ((meEditFlag & EntityObjEditFlags.efIsDirty) != EntityObjEditFlags.efIsDirty)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }

        IPersistContext IPersistData.PersistContext
        {
            get
            {
                return moPersistCtx;
            }
            set
            {
                // Must be set before Insert, Update, Delete or any lazy list is used.
                moPersistCtx = value;
            }
        }

        ObjectStatus IPersistData.Status
        {
            get
            {
                return meObjectStatus;
            }
        }

        /// <summary>
        /// Fills the object from a CLoadDBEntitySchema row; any other argument type is ignored and
        /// leaves the object unchanged. After a load the object is osValid and clean, and its
        /// attribute, relationship and privilege caches are cleared so they reload from the new
        /// data.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLoadDBEntitySchema)
            {
                CLoadDBEntitySchema lpArgs = (CLoadDBEntitySchema)poArgument;
                System.Data.DataRow loFieldSet = lpArgs.Fields;
                mlEntityID = Convert.ToInt32(loFieldSet["EntityID"]);
                msEntityName = Convert.ToString(loFieldSet["EntityName"]);
                // A DBNull value is not null, but DBNull.ToString returns an empty string. So a
                // database NULL in Alias, Description, CollectionName or the name columns still
                // ends up as empty text.
                msAlias = loFieldSet["Alias"] == null ? "" : loFieldSet["Alias"].ToString();
                msDescription = loFieldSet["Description"] == null ? "" : loFieldSet["Description"].ToString();
                meEntityType = (EntityTypeEnum)Convert.ToInt32(loFieldSet["EntityType"]);
                msSchemaName = Convert.ToString(loFieldSet["SchemaName"]);
                msLogicalName = Convert.ToString(loFieldSet["LogicalName"]);
                msCollectionName = loFieldSet["CollectionName"] == null ? "" : loFieldSet["CollectionName"].ToString();
                mePublishState = (PublishStateEnum)Convert.ToInt32(loFieldSet["PublishState"]);
                mlEntityTypeCode = Convert.ToInt32(loFieldSet["EntityTypeCode"]);
                // LinkedTo and InheritsFrom map DBNull to 0. Insert writes a LinkedTo of 0 back as
                // NULL.
                if (loFieldSet["LinkedTo"] == DBNull.Value)
                {
                    mlLinkedTo = 0;
                }
                else 
                {
                    mlLinkedTo = Convert.ToInt32(loFieldSet["LinkedTo"]);
                }
                if (loFieldSet["InheritsFrom"] == DBNull.Value)
                {
                    mlInheritFrom = 0;
                }
                else 
                {
                    mlInheritFrom = Convert.ToInt32(loFieldSet["InheritsFrom"]);
                }
                moAttributes = null;
                moRelationship = null;
                // The retention label is touched only when the row has a RetentionLabelID column.
                // Without that column, any label already held is kept.
                if (loFieldSet.Table.Columns.Contains("RetentionLabelID"))
                {
                    if (loFieldSet["RetentionLabelID"] != DBNull.Value)
                    {
                        moRetentionLabel = new CEntityProxy();
                        moRetentionLabel.EntityTypeCode = (int)DBEntityTypeCodeEnum.etRetentionLabel;
                        moRetentionLabel.EntityID = Convert.ToInt32(loFieldSet["RetentionLabelID"]);
                        moRetentionLabel.EntityIDName = loFieldSet["RetentionLabelIDName"] == null ? "" : loFieldSet["RetentionLabelIDName"].ToString();
                    }
                    else 
                    {
                        moRetentionLabel = null;
                    }
                }                 
                // Dates, creator ID and flags are read without DBNull checks, so these columns
                // must hold values for Load to succeed.
                mtCreatedDate = Convert.ToDateTime(loFieldSet["CreatedDate"]);
                mtModifiedDate = Convert.ToDateTime(loFieldSet["ModifiedDate"]);
                moCreator.ID = Convert.ToInt32(loFieldSet["CreatorId"]);
                moCreator.Name = loFieldSet["CreatorIDName"] == null ? "" : loFieldSet["CreatorIDName"].ToString();
                moCreator.PrincipalType = SecurityPrincipalTypeEnum.User;
                mbIsIntersect = Convert.ToBoolean(loFieldSet["IsIntersect"]);
                mbIsCustomEntity = Convert.ToBoolean(loFieldSet["IsCustomEntity"]);
                mbIsSecureEntity = Convert.ToBoolean(loFieldSet["IsSecureEntity"]);
                mbIsHidden = Convert.ToBoolean(loFieldSet["IsHidden"]);
                mbIsChildEntity = Convert.ToBoolean(loFieldSet["IsChildEntity"]);
                mbIsLookupEntity = Convert.ToBoolean(loFieldSet["IsLookupEntity"]);
                mbIsPKPlatformGenerated = Convert.ToBoolean(loFieldSet["IsPKPlatformGenerated"]);
                mlAssociatedEntityLinkMask = Convert.ToInt32(loFieldSet["AssociatedEntityLinkMask"]);
                mbIsAudited = Convert.ToBoolean(loFieldSet["IsAudited"]);
                ((IPersistData)this).ResetDirty();
                // The line above clears edit bits left by earlier setter calls, so a freshly
                // loaded object reports IsDirty 0. Update then does nothing until a setter runs
                // again.
                meObjectStatus = ObjectStatus.osValid;
                moAttributeCache = lpArgs.AttributeCache;
                mcolUserPrivileges = null;
                mbCacheInfo = lpArgs.Cache;
                msObjectSpaceID = lpArgs.ObjectSpaceID;
            }
        }

        void IPersistData.ResetDirty()
        {
            meEditFlag = EntityObjEditFlags.efNoChange;
        }
        
        /// <summary>
        /// Removes the entity, its linked entities, their metadata rows and tables, and the fields
        /// in other entities that point at this type. Afterwards the object is invalid.
        /// </summary>
        void IPersistData.Delete()
        {
            CDB Rdb = null;
            // Only custom entities can be deleted. Otherwise error 8374 is raised with the entity
            // name and nothing is removed.
            if (!mbIsCustomEntity)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_SYSTEM_DEFINED_ENTITIES_CANNOT_BE_DELETED, "CEntity:IPersistData_Delete ", msEntityName);
                return;
            }
            CPassThroughQuery loQuery = new CPassThroughQuery();
            // First, every field whose ReferencedEntityTypeCode is this entity's type code is
            // removed through its owning entity's DeleteAttribute, so each removal is audited.
            // This step needs the context to be a CDB with its schema's entity list.
            loQuery.SQL = "SELECT tblFieldList.FieldListID,tblFieldList.SchemaName,tblEntity.EntityId,tblEntity.SchemaName FROM tblFieldList INNER JOIN tblEntity ON tblFieldList.EntityID = tblEntity.EntityID WHERE ReferencedEntityTypeCode = " + this.mlEntityTypeCode.ToString();
            System.Data.DataTable loTbl = this.moPersistCtx.Execute(loQuery);
            if (loTbl != null)
            {
                if (loTbl.Rows.Count > 0)
                {
                    //for each attribute found get the defination and delete it.
                    Rdb = ((CDB)this.moPersistCtx);
                    foreach (System.Data.DataRow rdr in loTbl.Rows)
                    {
                        Rdb.Schema.Entities.Item(Convert.ToString(rdr["EntityID"])).DeleteAttribute(Convert.ToInt32(rdr["FieldListID"]), "");
                    }
                }
            }
            // Then this entity and every entity whose LinkedTo is this entity's ID go through the
            // same clean-up, one row at a time.
            loQuery.SQL = "SELECT EntityID,EntityTypeCode,SchemaName,IsVirtual FROM tblEntity WHERE EntityID = " + this.mlEntityID.ToString() + " OR LinkedTo = " + this.mlEntityID.ToString();
            loTbl = this.moPersistCtx.Execute(loQuery);
            if (loTbl != null)
            {
                if (loTbl.Rows.Count > 0)
                {
                    CTableInfoArg loTblInfo = new CTableInfoArg();
                    foreach (System.Data.DataRow rdr in loTbl.Rows)
                    {
                        // Extra join conditions are deleted before the tblRelationship rows
                        // because the subquery finds them through tblRelationship. Deleting the
                        // relationships first would leave the conditions unreachable.
                        loQuery.SQL = "DELETE FROM  tblExtraJoinCondition WHERE RelationshipID IN (SELECT tblRelationship.RelationshipID FROM tblRelationship WHERE ReferencingEntityID = " +Convert.ToString(rdr["EntityID"])+" OR ReferencedEntityID = "+Convert.ToString(rdr["EntityID"])+ ")";
                        moPersistCtx.ExecuteNonQuery(loQuery);
                        loQuery.SQL = "DELETE FROM  tblEntityMap WHERE EntityID = " + Convert.ToString(rdr["EntityID"]);
                        moPersistCtx.ExecuteNonQuery(loQuery);
                        
                        loQuery.SQL = "DELETE FROM  tblRelationship WHERE ReferencingEntityID = " + Convert.ToString(rdr["EntityID"]) + " OR ReferencedEntityID = " + Convert.ToString(rdr["EntityID"]);
                        moPersistCtx.ExecuteNonQuery(loQuery);
                        // Label ACEs on the entity's fields and list data of its enumerator fields
                        // are removed before the tblFieldList rows, because both subqueries read
                        // tblFieldList.
                        loQuery.SQL = " DELETE FROM tblExtLabelAce WHERE EntityObjectID IN (SELECT FieldListID FROM tblFieldList WHERE EntityID = " + Convert.ToString(rdr["EntityID"]) + ") AND BaseEntityTypeCode = " + ((int)DBEntityTypeCodeEnum.etFieldList).ToString();
                        moPersistCtx.ExecuteNonQuery(loQuery);
                        loQuery.SQL = " DELETE FROM tblListData WHERE FieldListID IN (SELECT FieldListID FROM tblFieldList WHERE EntityID = " + Convert.ToString(rdr["EntityID"]) + " AND FieldDataType = " + ((int)DBFieldTypeEnum.ftEnumerator).ToString() + ")";
                        moPersistCtx.ExecuteNonQuery(loQuery);
                        loQuery.SQL = "DELETE FROM tblFieldList WHERE EntityID = " + Convert.ToString(rdr["EntityID"]);
                        moPersistCtx.ExecuteNonQuery(loQuery);

                        loQuery.SQL = "DELETE FROM  tblEntity WHERE EntityID = " + Convert.ToString(rdr["EntityID"]);
                        moPersistCtx.ExecuteNonQuery(loQuery);

                        // Audit-event enum labels are marked Deleted rather than removed. This
                        // must run before the tblAuditEvent delete, because the subquery reads
                        // those events' EventCode.
                        loQuery.SQL = " UPDATE tblStringData SET Deleted = " + moPersistCtx.Adaptor().DBBool(true) + " ,ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE EnumTypeName = " + moPersistCtx.Adaptor().DBStringW(modDBSchemaHelper.msAUDIT_EVENT_ENUM, false, 255) +
                        " AND DataValue IN (SELECT EventCode FROM tblAuditEvent WHERE EntityID = " + Convert.ToString(rdr["EntityID"])+")";
                        moPersistCtx.ExecuteNonQuery(loQuery);                      
                        loQuery.SQL = "DELETE FROM  tblAuditEvent WHERE EntityID = " + Convert.ToString(rdr["EntityID"]);
                        moPersistCtx.ExecuteNonQuery(loQuery);
                        
                        // References to this type in tblDocument are cleared, not deleted:
                        // DocTypeCode for a document type, and the parent-data-entity columns for
                        // a data entity. Both use the root entity's type code on every pass.
                        if (this.meEntityType == EntityTypeEnum.etDocTypeEntity)
                        {
                            loQuery.SQL = " UPDATE tblDocument SET DocTypeCode = NULL ,ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE DocTypeCode = " + this.mlEntityTypeCode.ToString();
                        }
                        else if (this.meEntityType == EntityTypeEnum.etDataEntity)
                        {
                            loQuery.SQL = " UPDATE tblDocument SET ParentDataEntityTypeCode = NULL,ParentDataEntityObjectID = NULL,ParentDataEntityObjectIDName = NULL ,ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE ParentDataEntityTypeCode = " + this.mlEntityTypeCode.ToString();
                        }
                        moPersistCtx.ExecuteNonQuery(loQuery);

                        // Entity links in either direction are deleted for data entities and
                        // document types.
                        if (this.meEntityType == EntityTypeEnum.etDataEntity)
                        {
                            loQuery.SQL = " DELETE FROM tblEntityLink WHERE LinkToEntityTypeCode = " + this.mlEntityTypeCode.ToString() + " OR LinkFromEntityTypeCode = " + this.mlEntityTypeCode.ToString();
                        }
                        else if (this.meEntityType == EntityTypeEnum.etDocTypeEntity)
                        {
                            loQuery.SQL = " DELETE FROM tblEntityLink WHERE LinkToEntityTypeCode = " + this.mlEntityTypeCode.ToString() + " OR LinkFromEntityTypeCode = " + this.mlEntityTypeCode.ToString();
                        }
                        moPersistCtx.ExecuteNonQuery(loQuery);

                        // The entity-type enum label is marked Deleted, using the type code of the
                        // row being processed rather than the root's.
                        loQuery.SQL = "UPDATE tblStringData SET Deleted = " + moPersistCtx.Adaptor().DBBool(true) + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE DataValue = " + Convert.ToString(rdr["EntityTypeCode"]) + " AND EnumTypeName = " + moPersistCtx.Adaptor().DBStringW(modDBSchemaHelper.msENTITY_TYPECODE_ENUM, false, 255);
                        moPersistCtx.ExecuteNonQuery(loQuery);

                        // The physical table is dropped, through vtDropEntity with the row's
                        // schema name, only for entities that are not virtual.
                        if (!Convert.ToBoolean(rdr["IsVirtual"]))
                        {
                            loTblInfo.TableName = rdr["SchemaName"]==null? "" : rdr["SchemaName"].ToString();
                            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtDropEntity, this, loTblInfo);
                        }
                    }
                }
            }
            
            ((IPersistData)this).ResetDirty();
            // Leaves the object clean and osInvalid.
            this.meObjectStatus = ObjectStatus.osInvalid;
        }

        /// <summary>
        /// Creates the entity inside one transaction opened on moPersistCtx: it validates, creates
        /// the table and the tblEntity row, registers key generation, system fields, relationships
        /// and audit events, and commits. Non-custom entities return before any transaction starts.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            if (!mbIsCustomEntity)
            {
                return;
            }
            int llParentEntityID = 0;
            DateTime loCurDate;
            CPassThroughQuery loQuery;
            CGetEntityIDArgs loEntityIDArgs;
            CEntityTypeArgs loArgs;
            CLoadEntityInfo loLoadEntityInfo;
            moPersistCtx.BeginTrans();
            try
            {
            // Document types are always audited. Going through the IsAudited setter also sets the
            // dirty and audit-changed bits.
            if (meEntityType == EntityTypeEnum.etDocTypeEntity)
            {
                this.IsAudited = true;
            }
            // Document and document-type entities get exactly the DataEntityDocLink bit, which
            // replaces any bits set earlier through SetAssociatedEntityLinkBit.
            if (this.meEntityType == EntityTypeEnum.etDocumentEntity || this.meEntityType == EntityTypeEnum.etDocTypeEntity)
            {
                this.mlAssociatedEntityLinkMask = (int)AssociatedEntityLinkMaskEnum.DataEntityDocLink;
            }
            // The schema name is derived here, so Validate, which may copy it into the alias, must
            // run after this step.
            msSchemaName = this.GetSchemaName(moPersistCtx, this.msEntityName);
            // Without an explicit logical name, the logical name is the schema name minus its
            // first three characters, lowercased: tblInvoice gives invoice. An explicit logical
            // name only loses its spaces: "sales order" becomes salesorder.
            if ((this.meEditFlag & EntityObjEditFlags.efLogicalNameSet) == 0)
            {
                msLogicalName = this.msSchemaName.Substring("tbl".Length).ToLower();
            }
            else 
            {
                msLogicalName = this.msLogicalName.Replace(" ", "").ToLower();
            }
            // A failed validation rolls back the transaction before anything has been created and
            // leaves the object osNew. Validate also supplies defaults: the alias from the schema
            // name and the collection name from the entity name. With pbValidate false, those stay
            // as the caller set them.
            if (pbValidate)
            {
                if (!((IPersistData)this).Validate())
                {
                    moPersistCtx.EndTrans(TransactionEnum.dbTransactionTypeRollBack);
                    return;
                }
            }
            loQuery = new CPassThroughQuery();
            //Create Table
            CCreateTableArgs loTableArgs = new CCreateTableArgs();
            // The table is created with only its integer primary key, named like the key field
            // registered later, for example PKInvoice for tblInvoice.
            loTableArgs.TableName = this.msSchemaName;
            //insert entityKey attributes
            string lsFieldName = msSchemaName.Replace("tbl", "");
            lsFieldName = "PK" + lsFieldName;
            loTableArgs.AddField(lsFieldName, DBMainFieldTypeEnum.dftInteger, -1, CreateFieldAttributeEnum.aPrimaryKey);
            
            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtCreateSchema, this, loTableArgs);
            //Get EntityID
            loEntityIDArgs = new CGetEntityIDArgs();
            // The new entity ID and type code come back in the argument objects passed to these
            // procedures.
            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtGetEntityID, this, loEntityIDArgs);
            //Set EntityType
            loArgs = new CEntityTypeArgs();
            loArgs.EntityType = this.meEntityType;
            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtGetEntityTypeCode, this, loArgs);
            
            if (meEntityType == EntityTypeEnum.etDataEntity)
            {
                llParentEntityID = 0;
            }
            else if (meEntityType == EntityTypeEnum.etDocTypeEntity)
            {
                // A document type inherits from the built-in document entity. Its ID is looked up
                // by type code, with 0 passed as the default value, and the type is always made
                // secure.
                loQuery.SQL = " SELECT EntityID FROM tblEntity WHERE EntityTypeCode = " + ((int)DBEntityTypeCodeEnum.etDocument).ToString();
                llParentEntityID = Convert.ToInt32(moPersistCtx.ExecuteScalar(loQuery, "0"));
                this.mbIsSecureEntity = true;
            }
            //Insert Into Entity Entity Masters
            this.mePublishState = PublishStateEnum.Published;
            loCurDate = modDateTime.UTCNow();
            // The values follow the column list order exactly, so a new column needs its value
            // appended at the same position. ModifiedDate takes the value set in the constructor,
            // while CreatedDate takes the current time.
            loQuery.SQL = " INSERT INTO tblEntity (EntityID,EntityName,Description,EntityType,SchemaName,Alias,LogicalName,CollectionName,IsIntersect,IsCustomEntity,ModifiedDate,CreatorID,IsSecureEntity," +
                      "IsAudited,IsHidden,IsPKPlatformGenerated,PublishState,EntityTypeCode,CreatedDate,IsVirtual,IsLookupEntity,IsChildEntity,IsReplicated,LinkedTo,InheritsFrom,DBMask,AssociatedEntityLinkMask,RetentionLabelID) VALUES (" +
                  loEntityIDArgs.EntityID.ToString() + "," + moPersistCtx.Adaptor().DBStringW(msEntityName, false, 255) + "," + moPersistCtx.Adaptor().DBStringW(msDescription, true, 255) + "," + ((int)meEntityType).ToString() + "," +
                  moPersistCtx.Adaptor().DBStringW(this.msSchemaName, false, 255) + "," + moPersistCtx.Adaptor().DBStringW(this.msAlias, false, 255) + "," + moPersistCtx.Adaptor().DBStringW(this.msLogicalName, false, 255) + "," +
                  moPersistCtx.Adaptor().DBStringW(this.msCollectionName, false, 255) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(this.mbIsIntersect) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(this.mbIsCustomEntity) + ",";
            loQuery.SQL = loQuery.SQL +  moPersistCtx.Adaptor().DBDateTime(this.ModifiedDate) + "," + moPersistCtx.UserID.ToString() + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(this.mbIsSecureEntity) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsAudited) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsHidden) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsPKPlatformGenerated) + ",";
            loQuery.SQL = loQuery.SQL + ((int)mePublishState).ToString() + "," + loArgs.EntityTypeCode.ToString() + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBDateTime(loCurDate) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsVirtual) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(false) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(false) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(false) + ",";
            // A LinkedTo of 0 and a missing retention label are written as NULL. InheritsFrom is
            // written only for document types, DBMask is always rsActive, and IsLookupEntity,
            // IsChildEntity and IsReplicated are always false.
            if (mlLinkedTo == 0)
            {
                loQuery.SQL += "NULL,";
            }
            else
            {
                loQuery.SQL = loQuery.SQL + mlLinkedTo.ToString() + ",";
            }
            if (meEntityType == EntityTypeEnum.etDocTypeEntity)
            {
                loQuery.SQL = loQuery.SQL + llParentEntityID.ToString();
            }
            else
            {
                loQuery.SQL += "NULL";
            }
            loQuery.SQL = loQuery.SQL +  "," + ((int)RecordStatusEnum.rsActive).ToString() + ",";
            loQuery.SQL = loQuery.SQL + Convert.ToString(mlAssociatedEntityLinkMask);
            if (moRetentionLabel == null)
            {
                loQuery.SQL += ",NULL";
            }
            else
            {
                loQuery.SQL = loQuery.SQL + "," + moRetentionLabel.EntityID.ToString();
            }
            loQuery.SQL += ")";
            // The entity map is registered only when the insert affected a row.
            if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
            {
                modDBSchemaHelper.RegisterEntityMap(moPersistCtx, loEntityIDArgs.EntityID, llParentEntityID);
            }
            // The in-memory state is updated before the field registration, because the
            // CLoadEntityInfo built next reads the new ID and type code.
            this.mlEntityID = loEntityIDArgs.EntityID;
            this.mlInheritFrom = llParentEntityID;
            this.mtCreatedDate = loCurDate;
            this.mlEntityTypeCode = loArgs.EntityTypeCode;
            this.moCreator.ID = moPersistCtx.UserID;
            this.moCreator.Name = moPersistCtx.UserName;
            this.moCreator.PrincipalType = SecurityPrincipalTypeEnum.User;
            loLoadEntityInfo = new CLoadEntityInfo();
            loLoadEntityInfo.EntityID = this.mlEntityID;
            loLoadEntityInfo.EntityTypeCode = this.mlEntityTypeCode;
            loLoadEntityInfo.EntityTypeCodeName = this.msEntityName;
            loLoadEntityInfo.SchemaName = this.msSchemaName;
            loLoadEntityInfo.CollectionName = this.msCollectionName;
            loLoadEntityInfo.FieldAlreadyPublished = false;
            loLoadEntityInfo.IsSecure = this.mbIsSecureEntity;
            loLoadEntityInfo.IsAudited = this.mbIsAudited;
            loLoadEntityInfo.AssociatedEntityLinkMask = this.mlAssociatedEntityLinkMask;
            // Data stacks get key generation when the platform generates keys, then the system
            // fields, then audit events when audited. Document types get their key field and draft
            // entity. Other entity types get only the table and the row.
            if (meEntityType == EntityTypeEnum.etDataEntity)
            {
                if (mbIsPKPlatformGenerated)
                {
                    modDBSchemaHelper.RegisterEntityKeyGen(moPersistCtx, this.mlEntityTypeCode);
                }
                RegisterDataEntityFieldAndRelationship(loLoadEntityInfo);
                if (mbIsAudited)
                {
                    modDBSchemaHelper.RegisterAuditEvents((IDB)moPersistCtx, mlEntityID, msLogicalName, msEntityName);
                }
            }
            else if (meEntityType == EntityTypeEnum.etDocTypeEntity)
            {
                RegisterDocTypeEntityFieldAndRelationship(loLoadEntityInfo);
                RegisterDraftEntityAndRelationship(loLoadEntityInfo);
            }
            // After the commit, both lists are cleared so they load the new fields, and the object
            // becomes osValid and clean.
            moPersistCtx.EndTrans(TransactionEnum.dbTransactionTypeCommit);
            }
            catch
            {
                moPersistCtx.EndTrans(TransactionEnum.dbTransactionTypeRollBack);
                throw;
            }
            moAttributes = null;
            moRelationship = null;
            ((IPersistData)this).ResetDirty();
            meObjectStatus = ObjectStatus.osValid;
        }

        /// <summary>
        /// Writes changed properties back to tblEntity and carries renames into dependent records.
        /// Returns at once when IsDirty is 0.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            if (((IPersistData)this).IsDirty == 0)
                return;
            // Validation here can also fill an empty collection name with the entity name before
            // it is written.
            if (pbValidate)
            {
                if (!((IPersistData)this).Validate())
                {
                    return;
                }
            }
            CPassThroughQuery loQuery = new CPassThroughQuery();
            System.DateTime loCURDate = modDateTime.UTCNow();
            // All the listed columns are written on every update, whatever changed. String values
            // go through DBStringW with a limit of 255.
            loQuery.SQL = " UPDATE tblEntity SET " +
                        " EntityName = " + moPersistCtx.Adaptor().DBStringW(msEntityName, false, 255) +
                        " ,Description = " + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255) +
                        " ,Alias = " + moPersistCtx.Adaptor().DBStringW(msAlias, false, 255) +
                        " ,LogicalName = " + moPersistCtx.Adaptor().DBStringW(msLogicalName, false, 255) +
                        " ,CollectionName = " + moPersistCtx.Adaptor().DBStringW(msCollectionName, false, 255) +
                        " ,ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(loCURDate);
            loQuery.SQL = loQuery.SQL + ",IsHidden = " + moPersistCtx.Adaptor().DBBool(this.mbIsHidden);
            loQuery.SQL = loQuery.SQL + ",IsChildEntity = " + moPersistCtx.Adaptor().DBBool(this.mbIsChildEntity);
            loQuery.SQL = loQuery.SQL + ",IsLookupEntity = " + moPersistCtx.Adaptor().DBBool(this.mbIsLookupEntity);
            if (moRetentionLabel == null)
            {
                loQuery.SQL += ",RetentionLabelID = NULL";
            }
            else 
            {
                loQuery.SQL = loQuery.SQL + ",RetentionLabelID = " + moRetentionLabel.EntityID.ToString();
            }
            loQuery.SQL = loQuery.SQL + " WHERE EntityID = " + this.mlEntityID.ToString();
            // The follow-up steps and the reset of edit bits happen only when a row was updated.
            // If no row was updated, the bits stay set and a later Update tries again.
            if (this.moPersistCtx.ExecuteNonQuery(loQuery) > 0)
            {
                this.mtModifiedDate = loCURDate;
                if (this.mbIsSecureEntity)
                {
                    // For a secure entity, a name change is copied to the master database's
                    // secure-entity entries with this type code and to the entity-type enum label
                    // in tblStringData.
                    if ((meEditFlag & EntityObjEditFlags.efNameChanged) == EntityObjEditFlags.efNameChanged)
                    {
                        IDB loCurDB = (IDB)this.moPersistCtx;
                        CSecurityManager loSecureMg = new CSecurityManager();
                        loSecureMg.MasterDB = loCurDB.Session.MasterDB;
                        foreach (CSecureEntity rdr in loSecureMg.SecureCustomEntities(loCurDB.GUID))
                        {
                            if (rdr.EntityTypeCode == mlEntityTypeCode)
                            {
                                rdr.EntityTypeCodeName = msEntityName;
                                loSecureMg.SaveSecureEntity(rdr);
                            }
                        }
                        loQuery.SQL = "UPDATE tblStringData SET DataLabel = " + moPersistCtx.Adaptor().DBStringW(this.msEntityName, false, 255) +
                            ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(mtModifiedDate) +
                            " WHERE EnumTypeName = " + moPersistCtx.Adaptor().DBStringW(modDBSchemaHelper.msENTITY_TYPECODE_ENUM, false, 255) + " AND DataValue = " +
                            this.mlEntityTypeCode.ToString();
                        this.moPersistCtx.ExecuteNonQuery(loQuery);
                    }
                }
                // For an audited data stack, vtUpdatePicklist replaces the old name with the new
                // one in tblAuditEvent.DisplayName and tblStringData.DataLabel. A logical name
                // change replaces the old logical name in tblAuditEvent.SchemaName. The old values
                // are the ones captured by the setters on the first change.
                if (meEntityType == EntityTypeEnum.etDataEntity)
                {
                    if (this.mbIsAudited)
                    {
                        CUpdatePicklistArg loArgs = new CUpdatePicklistArg();
                        loArgs.IsMultiPicklist = true;
                        if ((meEditFlag & EntityObjEditFlags.efNameChanged) == EntityObjEditFlags.efNameChanged)
                        {
                            loArgs.Find = msOldEntityName;
                            loArgs.ReplaceWith = msEntityName;
                            loArgs.AttributeName = "DisplayName";
                            loArgs.TableName = "tblAuditEvent";
                            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtUpdatePicklist, this, loArgs);
                            loArgs.AttributeName = "DataLabel";
                            loArgs.TableName = "tblStringData";
                            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtUpdatePicklist, this, loArgs);
                        }
                        if ((meEditFlag & EntityObjEditFlags.efLogicalNameSet) == EntityObjEditFlags.efLogicalNameSet)
                        {
                            loArgs.Find = msOldLogicalName;
                            loArgs.ReplaceWith = msLogicalName;
                            loArgs.AttributeName = "SchemaName";
                            loArgs.TableName = "tblAuditEvent";
                            moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, DBSchemaModViewEnum.vtUpdatePicklist, this, loArgs);
                        }
                    }
                }
                ((IPersistData)this).ResetDirty();
                msOldEntityName = string.Empty;
                msOldLogicalName = string.Empty;
            }
        }
        
        /// <summary>
        /// Checks the name and alias rules only for parts flagged as changed, then fills defaults.
        /// Raises an error and returns false at the first rule that fails.
        /// </summary>
        bool IPersistData.Validate()
        {
            if ((this.meEditFlag & EntityObjEditFlags.efNameChanged) == EntityObjEditFlags.efNameChanged)
            {
                // Name rules, checked in order: not empty (8372), at most ENTITY_NAME_LIMIT
                // characters (8379), none of the characters [ ` ! | . , # ] (8380), and no other
                // tblEntity row with the same name (8373).
                if (string.IsNullOrEmpty(this.msEntityName))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITYNAME_NOT_SET, "CEntity:IPersistData_Validate");
                    return false;
                }
                if (msEntityName.Length > ENTITY_NAME_LIMIT)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITYNAME_MAX_CHAR_LIMIT, "CEntity:IPersistData_Validate", ENTITY_NAME_LIMIT.ToString());
                    return false;
                }
                else
                {
                    // The brackets in this string are characters in the set too, so "Orders[1]"
                    // fails just like "Orders.Old".
                    char[] loCharArray = "[`!|.,#]".ToCharArray();
                    for (int llCounter = 0; llCounter < msEntityName.Length; llCounter++)
                    {
                        char c = msEntityName[llCounter];
                        if (Array.IndexOf(loCharArray, c) >= 0)
                        {
                            modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NAME_INVALID_CHARACTERS, "CEntity:IPersistData_Validate");
                            return false;
                        }
                    }
                }
                CPassThroughQuery loQuery = new CPassThroughQuery();
                // EntityID <> mlEntityID excludes this entity's own row. For a new entity the ID
                // is 0, so the name is compared with every existing entity.
                loQuery.SQL = " SELECT COUNT(*) FROM tblEntity WHERE EntityID <> " + mlEntityID.ToString() +
                           " AND EntityName = " + moPersistCtx.Adaptor().DBStringW(msEntityName, false, 255);
                if (Convert.ToInt32(moPersistCtx.ExecuteScalar(loQuery, "0")) > 0)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITYNAME_ALREADY_EXIST, "CEntity:IPersistData_Validate", msEntityName);
                    return false;
                }
            }
            // A set alias must not be empty (8442), must avoid the same characters (8443), and
            // must not be used by another entity. A duplicate alias reports error 8373 with the
            // entity name.
            if ((this.meEditFlag & EntityObjEditFlags.efAliasSet) == EntityObjEditFlags.efAliasSet)
            {
                if (string.IsNullOrEmpty(this.msAlias))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_ALIAS_NOT_SET, "CEntity:IPersistData_Validate");
                    return false;
                }
                else
                {
                    char[] loCharArray = "[`!|.,#]".ToCharArray();
                    for (int llCounter = 0; llCounter < msAlias.Length; llCounter++)
                    {
                        char c = msAlias[llCounter];
                        if (Array.IndexOf(loCharArray, c) >= 0)
                        {
                            modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_ALIAS_INVALID_CHARACTERS_OR_SPACE, "CEntity:IPersistData_Validate");
                            return false;
                        }
                    }
                }
                CPassThroughQuery loQuery = new CPassThroughQuery();
                loQuery.SQL = " SELECT COUNT(*) FROM tblEntity WHERE EntityID <> " + mlEntityID.ToString() +
                           " AND Alias = " + moPersistCtx.Adaptor().DBStringW(msAlias, false, 255);
                if (Convert.ToInt32(moPersistCtx.ExecuteScalar(loQuery, "0")) > 0)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITYNAME_ALREADY_EXIST, "CEntity:IPersistData_Validate", msEntityName);
                    return false;
                }
            }
            else if (this.meObjectStatus == ObjectStatus.osNew)
            {
                // A new entity without an explicit alias takes its schema name, for example
                // tblInvoice. A loaded entity keeps its alias.
                msAlias = msSchemaName;
            }
            // An empty collection name defaults to the entity name, for new and loaded entities
            // alike.
            if (string.IsNullOrEmpty(this.msCollectionName))
            {
                this.msCollectionName = msEntityName;
            }
            return true;
        }

        #endregion
    }
}
