/*
 * Keeps one document row from tblDocument in memory and writes it back with SQL built in code.
 * Property setters log each edit to the edit monitor's change log and raise bits in an edit-flag
 * set. Update and Insert read those bits to pick columns, run inside one transaction on the shared
 * persist context, and clear the flags after commit. Load does two jobs by argument type: it fills
 * the object from a data row, or it applies a state change (checkout, lock, hold, vital, record,
 * publish) that only adjusts fields in memory and passes some arguments on to the attached image.
 * Drafts carry a negated ID. Delete moves a document and its drafts to the recycle bin, or removes
 * them and their dependent rows; links, versions, comments and tags are queried lazily on first
 * read.
 */
namespace renvevex
{
    using System;
    using System.Data;
    using dmsHelper;

    /// <summary>
    /// Driven by the persistence layer through IPersistData. The persist context must be assigned
    /// before any database method or lazy property runs, because each of them casts it to IDB or
    /// CDB and calls it directly.
    /// </summary>
    internal class CDocObject : IPersistData
    {
        /// <summary>
        /// Versions leaves out any tblDocVersions row whose FileMajorVersion equals this value.
        /// </summary>
        private const int kRecordMajorVersion = -1;
        /// <summary>
        /// Maximum length passed to DBStringW whenever the title or an entity name is written into
        /// SQL.
        /// </summary>
        private const int kFieldLength = 255;
        /// <summary>
        /// IsDirty reports an int rather than a bool; Update compares against BOOLEAN_FALSE, so any
        /// nonzero value counts as dirty.
        /// </summary>
        private const int BOOLEAN_FALSE = 0;
        private const int BOOLEAN_TRUE = -1;

        /// <summary>
        /// One context is shared by every query, by the attached image and by the lazy collection
        /// loaders, so they all run on the same connection and transaction.
        /// </summary>
        private IPersistContext moPersistCtx;
        /// <summary>
        /// Status decides what is allowed: CurrentVersion and IsDraft only change while osNew, lazy
        /// collections load only when osSaved, and Delete returns at once when osDeleted.
        /// </summary>
        private ObjectStatus meObjectStatus;
        /// <summary>
        /// Bit set of DocObjEditFlags. efIsDirty drives IsDirty; the other bits tell Update which
        /// optional columns to write. ResetDirty sets it back to efNoChange.
        /// </summary>
        private DocObjEditFlags meEditFlag;
        /// <summary>
        /// The vcDataEntity bit is set when the data entity is held as a caller's CEntityProxy and
        /// cleared when it is cleared or copied from a list item.
        /// </summary>
        private DocObjValidationCheck meValidateFlag;
        private CEditMonitor moEditMonitor;
        private CDocImage moDocImage;
        /// <summary>
        /// Negative for drafts: Insert prefixes "-" to a draft's new ID, LoadFromDataset derives
        /// mbIsDraft from the sign, and ChangeDocState flips the sign when a document is
        /// unpublished or published.
        /// </summary>
        private int mlOID;
        private int mlPosition;
        private CEntityLinkList moLinkedTo;
        private CEntityLinkList moLinkedFrom;
        private CEnumValue moDocTypeCode;
        private CEntityProxy moDataEntity;
        private CSecurityObjectProxy moModifiedBy;
        private CSecurityObjectProxy moCreator;
        private CSecurityObjectProxy moOwner;
        private CSecurityObjectProxy moOwningGroup;
        private IEntity moDraftOf;
        private bool mbIsDraft;
        private CEnumValue moDocState;
        private CSecurityObjectProxy moLockHolder;
        private int mlMajorVersion;
        private int mlMinorVersion;
        private int mlVersionLimit;
        private CDocImageList moVersions;
        private bool mbIsInWorkflow;
        private CComments mcolComments;
        private CTags mcolTags;
        private bool mbIsMarkedForDeletion;
        private bool mbOnHold;
        private bool mbIsVital;
        private int mlInheritedMask;
        private CEntityProxy moSecurityLabel;
        private CEntityProxy moRecordSeries;
        private string msObjectSpaceID = string.Empty;
        private string msDocumentTitle = string.Empty;
        /// <summary>
        /// DateTime.FromOADate(0) serves as the "not set" value for these dates; ExpiryDateSet
        /// compares against it and Delete relies on that test.
        /// </summary>
        private DateTime mtCreatedDate = DateTime.FromOADate(0);
        private DateTime mtModifiedDate = DateTime.FromOADate(0);
        private DateTime mtLastLockedOn = DateTime.FromOADate(0);
        private DateTime mdExpiryDate = DateTime.FromOADate(0);

        /// <summary>
        /// The proxies and enum holders are created first because InitializeDocBaseTags writes into
        /// them; calling it before they exist would fail on null references.
        /// </summary>
        public CDocObject()
        {
            this.moCreator = new CSecurityObjectProxy();
            this.moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            this.moOwner = new CSecurityObjectProxy();
            this.moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
            this.moModifiedBy = new CSecurityObjectProxy();
            this.moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            this.moOwningGroup = new CSecurityObjectProxy();
            this.moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
            this.moDocTypeCode = new CEnumValue();
            this.moDocState = new CEnumValue();
            this.moEditMonitor = new CEditMonitor();
            this.InitializeDocBaseTags();
        }

        public int InheritedMask
        {
            get { return this.mlInheritedMask; }
        }

        /// <summary>
        /// Setters log through ChangeLog on this monitor, so replacing it sends later change
        /// entries to the new monitor.
        /// </summary>
        public CEditMonitor EditMonitor
        {
            get { return this.moEditMonitor; }

            set { this.moEditMonitor = value; }
        }

        public int OID
        {
            get { return this.mlOID; }
        }

        public bool IsInWorkflow
        {
            get { return this.mbIsInWorkflow; }
        }

        public string DocumentTitle
        {
            get { return this.msDocumentTitle; }

            set
            {
                // The comparison ignores case, so changing "Report" to "report" counts as no
                // change: it is neither logged nor flagged, and the stored casing stays as it was.
                if (string.Compare(this.msDocumentTitle, value, true) == 0)
                {
                    return;
                }

                // The old value is logged before the field is overwritten, so the log holds both
                // old and new titles.
                this.moEditMonitor.ChangeLog.LogChange("DocumentTitle", DBFieldTypeEnum.ftSmallText, this.msDocumentTitle, value);

                this.msDocumentTitle = value;
                // efDocumentTitleChanged makes Update write the title column and also refresh the
                // title copies held in the tag, link, process-link, label and comment tables.
                this.meEditFlag = this.meEditFlag | DocObjEditFlags.efIsDirty | DocObjEditFlags.efDocumentTitleChanged;
            }
        }

        /// <summary>
        /// Has no equality check: assigning the same position still logs a change and marks the
        /// object dirty, and every Update writes ListOrder anyway.
        /// </summary>
        public int Position
        {
            get { return this.mlPosition; }

            set
            {
                this.moEditMonitor.ChangeLog.LogChange("ListOrder", DBFieldTypeEnum.ftInteger, this.mlPosition, value);
                this.mlPosition = value;
                this.meEditFlag |= DocObjEditFlags.efIsDirty;
            }
        }

        public IEntity RecordSeries
        {
            get { return this.moRecordSeries; }
        }

        public IEntity SecurityLabel
        {
            get { return this.moSecurityLabel; }
        }

        /// <summary>
        /// Only efIsDirty is raised. Update's SQL has no DocTypeCode column, so the type code
        /// reaches the database only through Insert.
        /// </summary>
        public CEnumValue DocumentTypeCode
        {
            get { return this.moDocTypeCode; }

            set
            {
                this.moDocTypeCode = value;
                this.meEditFlag |= DocObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// Assignment is ignored once the object has been saved; on a new object it binds the file
        /// image that Insert later inserts.
        /// </summary>
        public CDocImage CurrentVersion
        {
            get { return this.moDocImage; }

            set
            {
                if (this.meObjectStatus == ObjectStatus.osNew)
                {
                    this.moDocImage = value;
                    // With no title yet, the file name without its extension becomes the title,
                    // e.g. "Budget.xlsx" gives "Budget". The DocumentTitle setter is used, so the
                    // change is logged and flagged. The value must carry a File.
                    if (string.IsNullOrEmpty(this.msDocumentTitle))
                    {
                        this.DocumentTitle = basFileManagement.ExtractFileNameWithoutExt(value.File.FileName);
                    }

                    this.meEditFlag = this.meEditFlag | DocObjEditFlags.efIsDirty | DocObjEditFlags.efBindToFile;
                }
            }
        }

        /// <summary>
        /// Only a new object can change this. Insert uses it to negate the generated ID and to
        /// decide which version number to increment.
        /// </summary>
        public bool IsDraft
        {
            get { return this.mbIsDraft; }

            set
            {
                if (this.meObjectStatus == ObjectStatus.osNew)
                {
                    this.mbIsDraft = value;
                    this.meEditFlag |= DocObjEditFlags.efIsDirty;
                }
            }
        }

        /// <summary>
        /// A null value is ignored, so the draft link cannot be cleared through this setter. A
        /// value must have the document base entity type, otherwise error string 13 is thrown.
        /// </summary>
        public IEntity DraftOf
        {
            get { return this.moDraftOf; }

            set
            {
                if (value == null)
                {
                    return;
                }

                if (moddmsHelper.GetBaseEntityTypeCode(value.EntityTypeCode) != (int)EntityTypeCodeEnum.etcDocument)
                {
                    throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }

                this.moDraftOf = value;
                this.meEditFlag = this.meEditFlag | DocObjEditFlags.efIsDirty | DocObjEditFlags.efDraftOf;
            }
        }

        /// <summary>
        /// Loaded once, on first read, from the link manager and cached after that. A new or
        /// unsaved object returns null because nothing is queried.
        /// </summary>
        public CEntityLinkList LinkedTo
        {
            get
            {
                if (this.moLinkedTo == null && this.meObjectStatus == ObjectStatus.osSaved)
                {
                    CEntityLinkManager loManager = new CEntityLinkManager();
                    // The manager gets the persist context itself as its database, so the query
                    // runs on the document's connection.
                    loManager.DB = (IDB)this.moPersistCtx;
                    this.moLinkedTo = loManager.LinkedTo((int)EntityTypeCodeEnum.etcDocument, this.mlOID);
                    loManager = null;
                }

                return this.moLinkedTo;
            }
        }

        /// <summary>
        /// Mirrors LinkedTo for links pointing at this document: loaded on first read while saved,
        /// cached afterwards.
        /// </summary>
        public CEntityLinkList LinkedFrom
        {
            get
            {
                if (this.moLinkedFrom == null && this.meObjectStatus == ObjectStatus.osSaved)
                {
                    CEntityLinkManager loManager = new CEntityLinkManager();
                    loManager.DB = (IDB)this.moPersistCtx;
                    this.moLinkedFrom = loManager.LinkedFrom((int)EntityTypeCodeEnum.etcDocument, this.mlOID);
                }

                return this.moLinkedFrom;
            }
        }

        /// <summary>
        /// Accepts null, a CEntityProxy or a CDataListItem. Any change raises efDataEntityChanged,
        /// which makes Update rewrite the three ParentDataEntity columns.
        /// </summary>
        public IEntity DataEntity
        {
            get { return this.moDataEntity; }

            set
            {
                // Clearing raises the change flag so Update writes NULL into all three parent
                // columns.
                if (value == null)
                {
                    this.moDataEntity = null;
                    this.meEditFlag = this.meEditFlag | DocObjEditFlags.efIsDirty | DocObjEditFlags.efDataEntityChanged;
                    // The bit is cleared with XOR only when it is set; XOR on an unset bit would
                    // switch it on instead.
                    if ((this.meValidateFlag & DocObjValidationCheck.vcDataEntity) == DocObjValidationCheck.vcDataEntity)
                    {
                        this.meValidateFlag ^= DocObjValidationCheck.vcDataEntity;
                    }

                    return;
                }

                // Only type codes 1000 to 1999 are accepted, e.g. 1500 passes while 999 and 2000
                // throw error string 13.
                if (value.EntityTypeCode < 1000 || value.EntityTypeCode >= 2000)
                {
                    throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }

                // The caller's proxy is stored as is, not copied, so later changes to that proxy
                // show through this document.
                if (value is CEntityProxy)
                {
                    this.moDataEntity = (CEntityProxy)value;
                    this.meValidateFlag |= DocObjValidationCheck.vcDataEntity;
                }
                else if (value is CDataListItem)
                {
                    // A list item is copied into a proxy through Deserialize; the proxy already
                    // held is reused when there is one, otherwise a new one is created.
                    if (this.moDataEntity == null)
                    {
                        this.moDataEntity = new CEntityProxy();
                    }

                    ((ISerializable)this.moDataEntity).Deserialize(new CLoadFromIEntity { Entity = value });
                    if ((this.meValidateFlag & DocObjValidationCheck.vcDataEntity) == DocObjValidationCheck.vcDataEntity)
                    {
                        this.meValidateFlag ^= DocObjValidationCheck.vcDataEntity;
                    }
                }
                else
                {
                    throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                }

                this.meEditFlag = this.meEditFlag | DocObjEditFlags.efIsDirty | DocObjEditFlags.efDataEntityChanged;
            }
        }

        public DateTime CreatedDate
        {
            get { return this.mtCreatedDate; }
        }

        public DateTime ModifiedDate
        {
            get { return this.mtModifiedDate; }
        }

        /// <summary>
        /// True when the expiry date differs from the OA-zero default. Delete treats an unset date
        /// as "no time in the bin yet".
        /// </summary>
        public bool ExpiryDateSet
        {
            get
            {
                bool flExpiryDateSet = false;
                if (this.mdExpiryDate != DateTime.FromOADate(0))
                {
                    flExpiryDateSet = true;
                }

                return flExpiryDateSet;
            }
        }

        /// <summary>
        /// The setter assigns only the field: no change-log entry and no edit flag are raised here.
        /// </summary>
        public DateTime ExpiryDate
        {
            get { return this.mdExpiryDate; }

            set { this.mdExpiryDate = value; }
        }

        public bool IsMarkedForDeletion
        {
            get { return this.mbIsMarkedForDeletion; }
        }

        public bool OnHold
        {
            get { return this.mbOnHold; }
        }

        public bool IsVital
        {
            get { return this.mbIsVital; }
        }

        public CSecurityObjectProxy ModifiedBy
        {
            get { return this.moModifiedBy; }
        }

        public CSecurityObjectProxy Creator
        {
            get { return this.moCreator; }
        }

        public CSecurityObjectProxy Owner
        {
            get { return this.moOwner; }
        }

        public CSecurityObjectProxy OwningGroup
        {
            get { return this.moOwningGroup; }
        }

        public CEnumValue DocumentState
        {
            get { return this.moDocState; }
        }

        public CSecurityObjectProxy LockHolder
        {
            get { return this.moLockHolder; }
        }

        public DateTime LastLockedOn
        {
            get { return this.mtLastLockedOn; }
        }

        public int MajorVersion
        {
            get { return this.mlMajorVersion; }
        }

        public int MinorVersion
        {
            get { return this.mlMinorVersion; }
        }

        /// <summary>
        /// Loaded on first read and cached. Unlike the other lazy collections it does not check
        /// status, so a new object queries with ID 0.
        /// </summary>
        public CDocImageList Versions
        {
            get
            {
                if (this.moVersions == null)
                {
                    CDocumentManager loManager = new CDocumentManager();
                    loManager.DB = (CDB)this.moPersistCtx;
                    CQuery loQuery = new CQuery();
                    loQuery.EntityName = "tblDocVersions";
                    loQuery.ColumnSet = ColumnSetEnum.csAll;
                    loQuery.MaxRows = -1;
                    loQuery.Criteria = new ConditionExpression();
                    // The two conditions select this document's version rows while leaving out
                    // those whose FileMajorVersion equals kRecordMajorVersion.
                    loQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("DocumentID", ConditionOperatorEnum.dcoEqualto, this.mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
                    loQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("FileMajorVersion", ConditionOperatorEnum.dconotequalto, kRecordMajorVersion.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
                    this.moVersions = loManager.BulkRetriveDocVersions(loQuery);
                }

                return this.moVersions;
            }
        }

        public int VersionLimit
        {
            get { return this.mlVersionLimit; }

            set
            {
                this.moEditMonitor.ChangeLog.LogChange("VersionLimit", DBFieldTypeEnum.ftInteger, this.mlVersionLimit, value);
                this.mlVersionLimit = value;
                this.meEditFlag = this.meEditFlag | DocObjEditFlags.efIsDirty | DocObjEditFlags.efVersionLimitChanged;
            }
        }

        /// <summary>
        /// Loaded on first read while saved; the query matches comment rows by the etcDocument type
        /// code and this OID.
        /// </summary>
        public CComments Comments
        {
            get
            {
                if (this.mcolComments == null && this.meObjectStatus == ObjectStatus.osSaved)
                {
                    CCommentManager loManager = new CCommentManager();
                    loManager.DB = (CDB)this.moPersistCtx;
                    CQuery loQuery = new CQuery();
                    loQuery.EntityName = "tblComment";
                    loQuery.ColumnSet = ColumnSetEnum.csAll;
                    loQuery.MaxRows = -1;
                    loQuery.Criteria = new ConditionExpression();
                    loQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("EntityTypeCode", ConditionOperatorEnum.dcoEqualto, ((int)EntityTypeCodeEnum.etcDocument).ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
                    loQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("EntityObjectID", ConditionOperatorEnum.dcoEqualto, this.mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
                    this.mcolComments = loManager.BulkRetrive(loQuery);
                }

                return this.mcolComments;
            }
        }

        /// <summary>
        /// Loaded on first read while saved. The tag entity is joined to the document entity, the
        /// draft or the published one as mbIsDraft says, and filtered on the document's primary key
        /// equal to this OID.
        /// </summary>
        public CTags Tags
        {
            get
            {
                if (this.mcolTags == null && this.meObjectStatus == ObjectStatus.osSaved)
                {
                    CTagManager loManager = new CTagManager();
                    loManager.DB = (CDB)this.moPersistCtx;
                    CDB lpDB = (CDB)this.moPersistCtx;
                    CQuery loQuery = new CQuery();
                    // Drafts are stored under a separate entity type, so the join target follows
                    // the draft flag, e.g. OID -57 joins against the draft document entity.
                    EntityTypeCodeEnum lnEntityID = this.mbIsDraft ? EntityTypeCodeEnum.etcDraftDocument : EntityTypeCodeEnum.etcDocument;
                    CEntity loDocEntity = lpDB.Schema.Entities.GetEntityByTypeCode((int)lnEntityID);
                    CEntity loTagEntity = lpDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.etcDocBaseTag);
                    loQuery.EntityName = loTagEntity.SchemaName;
                    loQuery.ColumnSet = ColumnSetEnum.csAll;
                    loQuery.MaxRows = -1;
                    // Both sides of the join use the primary-key field names read from the schema,
                    // so the table and column names come from metadata rather than from literals.
                    CJoinExpression loJoin = moddmsHelper.CreateJoin(loTagEntity.Name, loTagEntity.Attributes.PrimaryKey.FieldName, loDocEntity.Name, loDocEntity.Attributes.PrimaryKey.FieldName);
                    loJoin.Criteria = new ConditionExpression();
                    loJoin.Criteria.Conditions.Add(moddmsHelper.AddCondition(loDocEntity.Attributes.PrimaryKey.SchemaName, ConditionOperatorEnum.dcoEqualto, this.mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));
                    loQuery.Joins.Add(loJoin);
                    this.mcolTags = loManager.BulkRetrive(loQuery);
                }

                return this.mcolTags;
            }
        }

        /// <summary>
        /// The ID is the OID as text, so drafts report a leading minus, e.g. "-57".
        /// </summary>
        string IPersistData.ID
        {
            get { return this.mlOID.ToString(); }
        }

        /// <summary>
        /// Returns BOOLEAN_TRUE (-1) when efIsDirty is set and BOOLEAN_FALSE (0) otherwise; the
        /// other flag bits do not count.
        /// </summary>
        int IPersistData.IsDirty
        {
            get
            {
                if ((this.meEditFlag & DocObjEditFlags.efIsDirty) != DocObjEditFlags.efIsDirty)
                {
                    return BOOLEAN_FALSE;
                }
                else
                {
                    return BOOLEAN_TRUE;
                }
            }
        }

        /// <summary>
        /// Passing the context on to the current image keeps both objects on one transaction. An
        /// image assigned later through CurrentVersion is not given the context by that setter.
        /// </summary>
        IPersistContext IPersistData.PersistContext
        {
            get { return this.moPersistCtx; }

            set
            {
                this.moPersistCtx = value;
                if (this.moDocImage != null)
                {
                    ((IPersistData)this.moDocImage).PersistContext = value;
                }
            }
        }

        ObjectStatus IPersistData.Status
        {
            get { return this.meObjectStatus; }
        }

        /// <summary>
        /// Picks the handler by the argument's runtime type; the first match wins and returns. An
        /// argument of any other type does nothing.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                this.LoadFromDataset(poArgument as CLoadFromDataset);
                return;
            }

            if (poArgument is CCheckoutDocumentArgs)
            {
                this.LoadCheckoutDetails(poArgument as CCheckoutDocumentArgs);
                return;
            }

            if (poArgument is CCancelCheckoutArgs)
            {
                this.LoadCancelCheckoutDetails(poArgument as CCancelCheckoutArgs);
                return;
            }

            if (poArgument is CLoadLockDocArgs)
            {
                this.LoadLockDetails(poArgument as CLoadLockDocArgs);
                return;
            }

            if (poArgument is CUnlockDocumentArgs)
            {
                this.LoadUnlockDetails(poArgument as CUnlockDocumentArgs);
                return;
            }

            if (poArgument is CLoadDocStateArgs)
            {
                this.ChangeDocState(poArgument as CLoadDocStateArgs);
                return;
            }

            if (poArgument is CLoadPutOnHoldArgs)
            {
                this.DocumentOnHoldDetails(poArgument as CLoadPutOnHoldArgs);
                return;
            }

            if (poArgument is CLoadReleaseOnHoldArgs)
            {
                this.ReleaseDocOnHold(poArgument as CLoadReleaseOnHoldArgs);
                return;
            }

            if (poArgument is CLoadMarkAsVitalArgs)
            {
                this.MarkAsVital(poArgument as CLoadMarkAsVitalArgs);
                return;
            }

            if (poArgument is CLoadUnmarkAsVitalArgs)
            {
                this.UnMarkAsVital((CLoadUnmarkAsVitalArgs)poArgument);
                return;
            }

            if (poArgument is CLoadMarkAsRecordArgs)
            {
                this.MarkAsRecord(poArgument as CLoadMarkAsRecordArgs);
                return;
            }

            if (poArgument is CLoadRestoreItemArgs)
            {
                this.RestoreDocument((CLoadRestoreItemArgs)poArgument);
            }
        }

        /// <summary>
        /// Clears every edit bit at once; entries already written to the edit monitor's change log
        /// stay there.
        /// </summary>
        void IPersistData.ResetDirty()
        {
            this.meEditFlag = DocObjEditFlags.efNoChange;
        }

        /// <summary>
        /// Writes changed fields of a saved document and, when the title changed, refreshes the
        /// copies of the title in related tables. It runs the document's own SQL, the image update
        /// and the title propagation in one transaction.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            // Validation runs before the transaction opens, so a locked, held or bin-marked
            // document is rejected first.
            if (pbValidate)
            {
                ((IPersistData)this).Validate();
            }

            IPersistData loDocImage = null;
            string lsAuditKey = string.Empty;
            EntityTypeCodeEnum lnEntityID = 0;
            int lnDocType = 0;
            // A negative OID selects the draft entity and negates the type code, e.g. type 1050 on
            // draft -57 gives -1050. That value goes to the access check and to the EntityTypeCode
            // columns rewritten below.
            if (this.mlOID < 0)
            {
                lnEntityID = EntityTypeCodeEnum.etcDraftDocument;
                lnDocType = -1 * this.moDocTypeCode.Value;
            }
            else
            {
                lnEntityID = EntityTypeCodeEnum.etcDocument;
                lnDocType = this.moDocTypeCode.Value;
            }

            // Everything from here to EndTrans shares one transaction on the persist context.
            this.moPersistCtx.BeginTrans();
            // The same timestamp is written to the row and later stored in mtModifiedDate, so
            // memory matches the database.
            DateTime ldNow = modDateTime.UTCNow();
            // ModifiedDate, ModifiedByUserID and ListOrder are always set; the other columns are
            // appended only when their edit bits are present.
            string lsSQL = " UPDATE tblDocument " + " SET " + "ModifiedDate = " + this.moPersistCtx.Adaptor().DBDateTime(ldNow) + "," + "ModifiedByUserID = " + this.moPersistCtx.UserAuditID.ToString() + "," + "ListOrder = " + this.mlPosition.ToString();

            if ((this.meEditFlag & DocObjEditFlags.efDataEntityChanged) == DocObjEditFlags.efDataEntityChanged)
            {
                if (this.moDataEntity == null)
                {
                    lsSQL += " ,ParentDataEntityTypeCode = NULL";
                    lsSQL += " ,ParentDataEntityObjectID = NULL";
                    lsSQL += " ,ParentDataEntityObjectIDName = NULL";
                }
                else
                {
                    lsSQL += " ,ParentDataEntityTypeCode = " + this.moDataEntity.EntityTypeCode.ToString();
                    lsSQL += " ,ParentDataEntityObjectID = " + this.moDataEntity.EntityID.ToString();
                    lsSQL += " ,ParentDataEntityObjectIDName = " + this.moPersistCtx.Adaptor().DBStringW(this.moDataEntity.EntityIDName, false, kFieldLength);
                }
            }

            if ((this.meEditFlag & DocObjEditFlags.efDocumentTitleChanged) == DocObjEditFlags.efDocumentTitleChanged)
            {
                lsSQL += " ,DocumentTitle = " + this.moPersistCtx.Adaptor().DBStringW(this.msDocumentTitle, false, kFieldLength);
            }

            if ((this.meEditFlag & DocObjEditFlags.efVersionLimitChanged) == DocObjEditFlags.efVersionLimitChanged)
            {
                lsSQL += " ,VersionsLimit = " + this.mlVersionLimit.ToString();
            }

            if ((this.meEditFlag & DocObjEditFlags.efExpiryDateChanged) == DocObjEditFlags.efExpiryDateChanged)
            {
                lsSQL += " ,ExpiryDate = " + this.moPersistCtx.Adaptor().DBDateTime(this.mdExpiryDate);
            }

            // The row matches only when it is checked in or checked out, not on hold and not
            // marked for deletion. A row failing any of these updates nothing and reaches the
            // zero-row branch.
            lsSQL += " WHERE DocumentID = " + this.mlOID.ToString();
            lsSQL += " AND (DocState = " + ((int)DocumentStateEnum.csCheckedIn).ToString() + " OR DocState = " + ((int)DocumentStateEnum.csCheckedOut).ToString() + ")";
            lsSQL += " AND OnHold = " + this.moPersistCtx.Adaptor().DBBool(false);
            lsSQL += " AND MarkForDeletion = " + this.moPersistCtx.Adaptor().DBBool(false);
            IDB lpDB = (IDB)this.moPersistCtx;
            CUserAccount loAccount = lpDB.Session.WhoAmI;
            CAuthorizationManager loAuthMgr = new CAuthorizationManager();
            // A permission filter is added only when the user's combined edit-and-modify privilege
            // is at organisation level. At any other level lsAuditKey stays empty and the
            // statement runs without an extra filter.
            if (loAuthMgr.AllowAccess(loAccount, PrivilegeGroupEnum.pCombineEditMetadataAndModifyPermissions) == PrivilegeLevelEnum.plOrganization)
            {
                // AccessCheckCondition builds a SQL predicate from the user, the primary group,
                // the OU and user group lists, and the access level of the entity's
                // modify-and-delete privilege. It is applied to tblDocument.DocumentID for this
                // document type.
                lsAuditKey = this.moPersistCtx.Adaptor().AccessCheckCondition(loAccount.UserID, loAccount.PrimaryGroup.ID, loAccount.OUGroups.GetString(), loAccount.UserGroups.GetString(), (int)lpDB.Schema.Entities.GetEntityByTypeCode((int)lnEntityID).UserPrivileges.GetPrivilegeByGroup((int)PrivilegeGroupEnum.pModifyAndDelete).AccessLevel, (int)AccessTypeEnum.Update, "tblDocument", "DocumentID", lnDocType);
            }

            if (lsAuditKey.Length != 0)
            {
                lsSQL += " AND (" + lsAuditKey + ")";
            }

            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = lsSQL;

            // No row updated: the error is chosen from the in-memory state, tested in order on
            // hold, marked for deletion, archived, and otherwise a general error.
            if (this.moPersistCtx.ExecuteNonQuery(loQuery) == 0)
            {
                if (this.mbOnHold)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_EDITMETADATA_DOCUMENT_ONHOLD, "CDocObject:IPersistData_Update");
                }
                else if (this.mbIsMarkedForDeletion)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_EDITMETADATA_DOCUMENT_MARKEDFORDELETION, "CDocObject:IPersistData_Update");
                }
                else if (this.moDocState.Value == (int)DocumentStateEnum.csArchived)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_EDITMETADATA_ARCHIVE_DOCUMENT, "CDocObject:IPersistData_Update");
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_EDITMETADATA_DOCUMENT, "CDocObject:IPersistData_Update");
                }

                return;
            }

            // In-memory audit fields are stamped only after the row really changed.
            this.mtModifiedDate = ldNow;
            this.moModifiedBy.ID = this.moPersistCtx.UserAuditID;
            this.moModifiedBy.Name = this.moPersistCtx.UserName;
            // The attached image is written in the same transaction, and only when it reports
            // itself dirty. An image must be attached.
            loDocImage = this.moDocImage;
            if (loDocImage.IsDirty != BOOLEAN_FALSE)
            {
                loDocImage.Update(true);
            }

            // Title and type code are copied into tag links, both directions of entity links,
            // process links, label ACEs and comments, so lists that show them stay in step. Entity
            // links are matched by the etcDocument base code, the others by lnEntityID.
            if ((this.meEditFlag & DocObjEditFlags.efDocumentTitleChanged) == DocObjEditFlags.efDocumentTitleChanged)
            {
                loQuery.SQL = " UPDATE tblEntityTagLink" + " SET " + "EntityObjectIDName = " + this.moPersistCtx.Adaptor().DBStringW(this.msDocumentTitle, false, kFieldLength) + " ," + "EntityTypeCode = " + lnDocType.ToString() + " WHERE BaseEntityTypeCode = " + ((int)lnEntityID).ToString() + " AND EntityObjectID = " + this.mlOID.ToString();
                this.moPersistCtx.ExecuteNonQuery(loQuery);
                loQuery.SQL = " UPDATE tblEntityLink " + " SET " + "ModifiedDate = " + this.moPersistCtx.Adaptor().DBDateTime(ldNow) + " ," + "LinkToEntityObjectIDName = " + this.moPersistCtx.Adaptor().DBStringW(this.msDocumentTitle, false, kFieldLength) + " ," + "LinkToEntityTypeCode = " + lnDocType.ToString() + " WHERE LinkToBaseETC = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND LinkToEntityObjectID = " + this.mlOID.ToString();
                this.moPersistCtx.ExecuteNonQuery(loQuery);
                loQuery.SQL = " UPDATE tblEntityLink " + " SET " + "ModifiedDate = " + this.moPersistCtx.Adaptor().DBDateTime(ldNow) + " ," + "LinkFromEntityObjectIDName = " + this.moPersistCtx.Adaptor().DBStringW(this.msDocumentTitle, false, kFieldLength) + " ," + "LinkFromEntityTypeCode = " + lnDocType.ToString() + " WHERE LinkFromBaseETC = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND LinkFromEntityObjectID = " + this.mlOID.ToString();
                this.moPersistCtx.ExecuteNonQuery(loQuery);
                loQuery.SQL = " UPDATE tblEntityProcessLink" + " SET " + "EntityObjectIDName = " + this.moPersistCtx.Adaptor().DBStringW(this.msDocumentTitle, false, kFieldLength) + " ," + "EntityTypeCode = " + lnDocType.ToString() + " WHERE BaseEntityTypeCode = " + ((int)lnEntityID).ToString() + " AND EntityObjectID = " + this.mlOID.ToString();
                this.moPersistCtx.ExecuteNonQuery(loQuery);
                loQuery.SQL = " UPDATE tblExtLabelAce" + " SET " + "EntityObjectIDName = " + this.moPersistCtx.Adaptor().DBStringW(this.msDocumentTitle, false, kFieldLength) + " ," + "EntityTypeCode = " + lnDocType.ToString() + " WHERE BaseEntityTypeCode = " + ((int)lnEntityID).ToString() + " AND EntityObjectID = " + this.mlOID.ToString();
                this.moPersistCtx.ExecuteNonQuery(loQuery);
                loQuery.SQL = " UPDATE tblComment" + " SET " + "EntityObjectIDName = " + this.moPersistCtx.Adaptor().DBStringW(this.msDocumentTitle, false, kFieldLength) + " WHERE EntityTypeCode = " + ((int)lnEntityID).ToString() + " AND EntityObjectID = " + this.mlOID.ToString();
                this.moPersistCtx.ExecuteNonQuery(loQuery);
            }

            // Commit comes first; then the flags are cleared and the object is marked saved. A
            // failure before this point leaves the flags set, so the edits can be retried.
            this.moPersistCtx.EndTrans(TransactionEnum.traCommit);
            ((IPersistData)this).ResetDirty();
            this.meObjectStatus = ObjectStatus.osSaved;
        }

        /// <summary>
        /// Either marks the document and its drafts for deletion, or, when they are already in the
        /// bin and their time is up, removes them together with dependent rows, images and
        /// references from other entities. A document on hold or marked vital is refused before any
        /// transaction starts.
        /// </summary>
        void IPersistData.Delete()
        {
            // A second Delete on an object already removed returns at once.
            if (this.meObjectStatus == ObjectStatus.osDeleted)
            {
                return;
            }

            bool flDeleteImmediate = false;
            string lsAuditKey = string.Empty;
            if (this.mbOnHold)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_DOCUMENT_ONHOLD, "CDocObject:IPersistData_Delete ");
                return;
            }

            if (this.mbIsVital)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_VITAL_DOCUMENT, "CDocObject:IPersistData_Delete ");
                return;
            }

            CPassThroughQuery loQuery = new CPassThroughQuery();
            this.moPersistCtx.BeginTrans();
            // Draft rows point to their document through DraftOf. Their IDs and types are appended
            // to parallel lists, e.g. document 42 of type 1050 with drafts -57 and -58 gives
            // "42,-57,-58" and "1050,1050,0", where 0 stands in for a draft with a NULL type.
            loQuery.SQL = " SELECT DocumentID,DocTypeCode FROM tblDocument WHERE DraftOf = " + this.mlOID.ToString();
            DataTable loDraftTable = this.moPersistCtx.Execute(loQuery);
            string lsDocIDs = this.mlOID.ToString();
            string lsDocTypes = this.moDocTypeCode.Value.ToString();
            if (loDraftTable != null && loDraftTable.Rows.Count > 0)
            {
                foreach (DataRow loDraftRow in loDraftTable.Rows)
                {
                    lsDocIDs += "," + Convert.ToString(loDraftRow["DocumentID"]);
                    if (loDraftRow["DocTypeCode"] != DBNull.Value)
                    {
                        lsDocTypes += "," + Convert.ToString(loDraftRow["DocTypeCode"]);
                    }
                    else
                    {
                        lsDocTypes += ",0";
                    }
                }
            }

            CDB lpDB = (CDB)this.moPersistCtx;
            // Not yet marked means mark only. Marked with no expiry date means delete now. Marked
            // with an expiry date and the recycle bin both licensed and enabled means the
            // retention setting decides. Marked with the bin unavailable means delete now.
            if (this.mbIsMarkedForDeletion)
            {
                if (!this.ExpiryDateSet)
                {
                    flDeleteImmediate = true;
                }
                else if (moddmsHelper.IsArchivalRelatedFeatureAvailableInKey("rcyclbn", lpDB.Session.ConfigFolder) && lpDB.IsFeatureEnabled(FeatureTypeEnum.RecycleBin))
                {
                    string lsDBRemoveFromRecycleBinAfterDays = lpDB.Registry.GetDBRegistryKey
                    (
                        DBRegKeysEnum.dbrkDBRemoveFromRecycleBinAfterDays
                    );

                    // An empty retention setting or "0" means items do not wait in the bin and are
                    // deleted now.
                    if (string.IsNullOrEmpty(lsDBRemoveFromRecycleBinAfterDays) || lsDBRemoveFromRecycleBinAfterDays == "0")
                    {
                        flDeleteImmediate = true;
                    }
                    else
                    {
                        // The registry value is parsed as an int; a non-numeric value makes
                        // Convert.ToInt32 throw a FormatException.
                        int lnRemoveFromRecycleBinAfterDays = Convert.ToInt32(lsDBRemoveFromRecycleBinAfterDays);
                        // Whole days from the expiry date to today are compared with the retention
                        // period. Example: with 30 days, an item marked 19 days ago returns
                        // unchanged, while one marked 30 days ago is deleted.
                        if (DateTime.Today.Subtract(this.mdExpiryDate.Date).TotalDays >= lnRemoveFromRecycleBinAfterDays)
                        {
                            flDeleteImmediate = true;
                        }
                        else
                        {
                            this.moPersistCtx.EndTrans(TransactionEnum.traCommit);
                            return;
                        }
                    }
                }
                else
                {
                    flDeleteImmediate = true;
                }
            }

            // Soft delete sets MarkForDeletion on the document and its drafts. The expiry date is
            // set to today only if it is empty, so it records when the item entered the bin and
            // the retention check above counts from it.
            if (!flDeleteImmediate)
            {
                loQuery.SQL = " UPDATE tblDocument " + " SET " + "MarkForDeletion = " + this.moPersistCtx.Adaptor().DBBool(true);
                if (!this.ExpiryDateSet)
                {
                    loQuery.SQL = loQuery.SQL + ", ExpiryDate = " + this.moPersistCtx.Adaptor().DBDate(DateTime.Today);
                }

                // Rows on hold are skipped even when their IDs are listed.
                loQuery.SQL = loQuery.SQL + " WHERE DocumentID IN (" + lsDocIDs + ") AND OnHold = " + this.moPersistCtx.Adaptor().DBBool(false);
                IDB lpIDB = (IDB)this.moPersistCtx;
                CUserAccount loAccount = lpIDB.Session.WhoAmI;
                // Drafts are checked against the draft entity's mark-for-deletion privilege with
                // the negated type code; published documents use the document entity and the plain
                // code.
                if (this.IsDraft)
                {
                    lsAuditKey = this.moPersistCtx.Adaptor().AccessCheckCondition(loAccount.UserID, loAccount.PrimaryGroup.ID, loAccount.OUGroups.GetString(), loAccount.UserGroups.GetString(), (int)lpIDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.etcDraftDocument).UserPrivileges.GetPrivilegeByGroup((int)PrivilegeGroupEnum.pMarkForDeletion).AccessLevel, (int)AccessTypeEnum.Delete, "tblDocument", "DocumentID", -1 * this.moDocTypeCode.Value);
                }
                else
                {
                    lsAuditKey = this.moPersistCtx.Adaptor().AccessCheckCondition(loAccount.UserID, loAccount.PrimaryGroup.ID, loAccount.OUGroups.GetString(), loAccount.UserGroups.GetString(), (int)lpIDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.etcDocument).UserPrivileges.GetPrivilegeByGroup((int)PrivilegeGroupEnum.pMarkForDeletion).AccessLevel, (int)AccessTypeEnum.Delete, "tblDocument", "DocumentID", this.moDocTypeCode.Value);
                }

                if (lsAuditKey.Length != 0)
                {
                    loQuery.SQL = loQuery.SQL + " AND (" + lsAuditKey + ")";
                }

                // Any row marked counts as success. With none, a permission-denied event is
                // audited for this document and its version before the error is raised.
                if (this.moPersistCtx.ExecuteNonQuery(loQuery) > 0)
                {
                    this.mbIsMarkedForDeletion = true;
                }
                else
                {
                    modAuditTrail.AuditEvent((CDB)this.moPersistCtx, 5152.ToString(), EventGroupEnum.egDelete, (int)EntityTypeCodeEnum.etcDocument, this.mlOID, EventResultEnum.erPermissionDenied, string.Empty, this.mlMajorVersion, this.mlMinorVersion);
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_DOCUMENT, "CDocObject:IPersistData_Delete");
                }
            }
            else
            {
                // Hard delete: version lists are read before any row is removed, and the images
                // themselves are deleted after the dependent rows.
                IDB lpIDB = (IDB)this.moPersistCtx;
                CDocImageList loDocVersions = moddmsHelper.GetDocVersions((CDB)this.moPersistCtx, this.mlOID.ToString());
                loDocVersions.Exist(0);
                CDocImageList loDraftAndPublishedVersions = moddmsHelper.DraftAndPublishedVersions(this.moPersistCtx, lsDocIDs);
                loDraftAndPublishedVersions.Exist(0);

                // Deletes the document and all its drafts that are not on hold, filtered by the
                // same mark-for-deletion access predicate as the soft delete.
                loQuery.SQL = " DELETE FROM tblDocument" + " WHERE DocumentID IN (" + lsDocIDs + ") AND OnHold = " + this.moPersistCtx.Adaptor().DBBool(false);

                CUserAccount loAccount = lpIDB.Session.WhoAmI;
                if (this.IsDraft)
                {
                    lsAuditKey = this.moPersistCtx.Adaptor().AccessCheckCondition(loAccount.UserID, loAccount.PrimaryGroup.ID, loAccount.OUGroups.GetString(), loAccount.UserGroups.GetString(), (int)lpIDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.etcDraftDocument).UserPrivileges.GetPrivilegeByGroup((int)PrivilegeGroupEnum.pMarkForDeletion).AccessLevel, (int)AccessTypeEnum.Delete, "tblDocument", "DocumentID", -1 * this.moDocTypeCode.Value);
                }
                else
                {
                    lsAuditKey = this.moPersistCtx.Adaptor().AccessCheckCondition(loAccount.UserID, loAccount.PrimaryGroup.ID, loAccount.OUGroups.GetString(), loAccount.UserGroups.GetString(), (int)lpIDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.etcDocument).UserPrivileges.GetPrivilegeByGroup((int)PrivilegeGroupEnum.pMarkForDeletion).AccessLevel, (int)AccessTypeEnum.Delete, "tblDocument", "DocumentID", this.moDocTypeCode.Value);
                }

                if (lsAuditKey.Length != 0)
                {
                    loQuery.SQL = loQuery.SQL + " AND (" + lsAuditKey + ")";
                }

                // Dependent rows are removed only when the main delete hit at least one row:
                // type-specific tables, comments, tag links, entity links, folder links, label
                // ACEs and process links. Each is cleared first for this ID under etcDocument,
                // then for every listed ID under etcDraftDocument.
                if (this.moPersistCtx.ExecuteNonQuery(loQuery) > 0)
                {
                    moddmsHelper.DeleteFromDocTypeTables(this.moPersistCtx, lsDocIDs, lsDocTypes);
                    loQuery.SQL = " DELETE FROM tblComment" + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND EntityObjectID = " + this.mlOID.ToString();
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    loQuery.SQL = " DELETE FROM tblComment" + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDraftDocument).ToString() + " AND EntityObjectID IN (" + lsDocIDs + ")";
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    loQuery.SQL = " DELETE FROM tblEntityTagLink" + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND EntityObjectID = " + this.mlOID.ToString();
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    loQuery.SQL = " DELETE FROM tblEntityTagLink" + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDraftDocument).ToString() + " AND EntityObjectID IN (" + lsDocIDs + ")";
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    loQuery.SQL = " DELETE FROM tblEntityLink" + " WHERE (LinkToBaseETC = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND LinkToEntityObjectID = " + this.mlOID.ToString() + ")" + " OR (LinkFromBaseETC = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND LinkFromEntityObjectID = " + this.mlOID.ToString() + ")";
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    loQuery.SQL = " DELETE FROM tblEntityLink" + " WHERE (LinkToBaseETC = " + ((int)EntityTypeCodeEnum.etcDraftDocument).ToString() + " AND LinkToEntityObjectID IN (" + lsDocIDs + "))" + " OR (LinkFromBaseETC = " + ((int)EntityTypeCodeEnum.etcDraftDocument).ToString() + " AND LinkFromEntityObjectID IN (" + lsDocIDs + "))";
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    loQuery.SQL = " DELETE FROM tblFolderDocLink" + " WHERE DocumentID IN (" + lsDocIDs + ")";
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    loQuery.SQL = " DELETE FROM tblExtLabelAce" + " WHERE EntityObjectID = " + this.mlOID.ToString() + " AND BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString();
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    loQuery.SQL = " DELETE FROM tblExtLabelAce" + " WHERE EntityObjectID IN (" + lsDocIDs + ")" + " AND BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDraftDocument).ToString();
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    loQuery.SQL = " DELETE FROM tblEntityProcessLink" + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND EntityObjectID = " + this.mlOID.ToString();
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    loQuery.SQL = " DELETE FROM tblEntityProcessLink" + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDraftDocument).ToString() + " AND EntityObjectID IN (" + lsDocIDs + ")";
                    this.moPersistCtx.ExecuteNonQuery(loQuery);
                    // Images go in this order: stored versions, then the current image, then the
                    // draft and published versions of all listed IDs.
                    foreach (CDocImage loDocVersion in loDocVersions)
                    {
                        ((IPersistData)loDocVersion).Delete();
                    }

                    ((IPersistData)this.moDocImage).Delete();

                    foreach (CDocImage loDocImage in loDraftAndPublishedVersions)
                    {
                        ((IPersistData)loDocImage).Delete();
                    }

                    // Finds fields in other entities that reference this document type, using the
                    // negated code for drafts, so their values that equal this OID can be set to
                    // NULL.
                    if (this.mbIsDraft)
                    {
                        loQuery.SQL = "SELECT tblFieldList.SchemaName AS FieldSchemaName, tblEntity.SchemaName AS EntitySchemaName," + "tblEntity.EntityType " + "FROM tblEntity INNER JOIN tblFieldList ON " + "tblEntity.EntityID = tblFieldList.EntityID WHERE tblFieldList.ReferencedEntityTypeCode = -" + this.moDocTypeCode.Value.ToString();
                    }
                    else
                    {
                        loQuery.SQL = "SELECT tblFieldList.SchemaName AS FieldSchemaName, tblEntity.SchemaName AS EntitySchemaName," + "tblEntity.EntityType " + "FROM tblEntity INNER JOIN tblFieldList ON " + "tblEntity.EntityID = tblFieldList.EntityID WHERE tblFieldList.ReferencedEntityTypeCode = " + this.moDocTypeCode.Value.ToString();
                    }

                    loDraftTable = this.moPersistCtx.Execute(loQuery);
                    if (loDraftTable != null && loDraftTable.Rows.Count > 0)
                    {
                        foreach (DataRow loDraftRow in loDraftTable.Rows)
                        {
                            // Non-versioned entities also get ModifiedDate stamped; versioned ones
                            // have only the reference cleared.
                            if (Convert.ToInt32(loDraftRow["EntityType"]) == (int)EntityTypeEnum.NonVersioned)
                            {
                                loQuery.SQL = " UPDATE " + Convert.ToString(loDraftRow["EntitySchemaName"]) + " SET " + Convert.ToString(loDraftRow["FieldSchemaName"]) + " = NULL" + ",ModifiedDate=" + this.moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE " + Convert.ToString(loDraftRow["FieldSchemaName"]) + " = " + this.mlOID.ToString();
                            }
                            else if (Convert.ToInt32(loDraftRow["EntityType"]) == (int)EntityTypeEnum.Versioned)
                            {
                                loQuery.SQL = " UPDATE " + Convert.ToString(loDraftRow["EntitySchemaName"]) + " SET " + Convert.ToString(loDraftRow["FieldSchemaName"]) + " = NULL" + " WHERE " + Convert.ToString(loDraftRow["FieldSchemaName"]) + " = " + this.mlOID.ToString();
                            }

                            this.moPersistCtx.ExecuteNonQuery(loQuery);
                        }
                    }
                }
                else
                {
                    // Nothing deleted: the error is raised and status stays unchanged.
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_DOCUMENT, "CDocObject:IPersistData_Delete");
                    return;
                }

                // Only a hard delete sets osDeleted; a soft delete leaves status as it was and
                // only sets mbIsMarkedForDeletion.
                this.meObjectStatus = ObjectStatus.osDeleted;
            }

            this.moPersistCtx.EndTrans(TransactionEnum.traCommit);
        }

        /// <summary>
        /// Inserts a new document row with a generated ID and then inserts the attached image in
        /// the same transaction. Unlike Update, the transaction opens before validation.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            string lsSQL = string.Empty;
            this.moPersistCtx.BeginTrans();
            CDB lpDB = (CDB)this.moPersistCtx;
            if (pbValidate)
            {
                ((IPersistData)this).Validate();
            }

            DateTime ldNow = modDateTime.UTCNow();
            CAutoValueGenerator loAVGenerator = new CAutoValueGenerator();
            // Drafts draw from the same ID sequence as documents and are negated, e.g. "1207"
            // becomes "-1207".
            string lsOID = loAVGenerator.GetNextID(this.moPersistCtx, (int)EntityTypeCodeEnum.etcDocument);
            if (this.mbIsDraft)
            {
                lsOID = "-" + lsOID;
            }

            System.Text.StringBuilder lsb = new System.Text.StringBuilder();
            IDBAdaptor loAdaptor = this.moPersistCtx.Adaptor();
            // Twenty-eight columns in a fixed order; each Append below must supply its value in
            // that order, or values land in the wrong columns.
            lsSQL = " INSERT INTO tblDocument" + " (" + "DocumentID" + "," + "DocTypeCode" + "," + "ParentDataEntityTypeCode" + "," + "ParentDataEntityObjectID" + "," + "ParentDataEntityObjectIDName" + "," + "DocumentTitle" + "," + "ListOrder" + ", " + "SecurityLabelID" + "," + "CreatorID" + "," + "OwnerID" + "," + "OwningGroupID" + "," + "DocState" + "," + "CheckedOutFileName" + "," + "LockHolderUserID" + "," + "MajorVersion" + "," + "MinorVersion" + "," + "CreatedDate" + "," + "ModifiedDate" + "," + "ModifiedByUserID" + "," + "VersionsLimit" + "," + "LockedOn" + "," + "OnHold" + "," + "DraftOf" + "," + "IsInWorkflow" + "," + "IsVital" + "," + "MarkForDeletion" + "," + "RecordSeriesID" + "," + "InheritedMask" + ")" + " VALUES (";

            lsb.Append(lsSQL);
            lsb.Append(lsOID + ",");
            // The generic document type is stored as NULL; LoadFromDataset maps a NULL DocTypeCode
            // back to etcDocument, so the value round-trips.
            if (this.moDocTypeCode.Value == (int)EntityTypeCodeEnum.etcDocument)
            {
                lsb.Append("NULL, ");
            }
            else
            {
                lsb.Append(this.moDocTypeCode.Value.ToString() + ", ");
            }

            if (this.moDataEntity == null)
            {
                lsb.Append("NULL,NULL,NULL,");
            }
            else
            {
                lsb.Append(this.moDataEntity.EntityTypeCode.ToString() + ", ");
                lsb.Append(this.moDataEntity.EntityID.ToString() + ", ");
                lsb.Append(loAdaptor.DBStringW(this.moDataEntity.EntityIDName, false, kFieldLength) + ", ");
            }

            lsb.Append(loAdaptor.DBStringW(this.msDocumentTitle, false, kFieldLength) + ", ");
            lsb.Append(this.mlPosition.ToString() + ",");
            // A new document always starts without a security label.
            lsb.Append("NULL,"); // SecurityLabelID
            // Creator is the audit user, owner is the login user and the owning group is the
            // user's primary group; the same values are copied to memory after a successful
            // insert.
            lsb.Append(this.moPersistCtx.UserAuditID.ToString() + ",");
            lsb.Append(this.moPersistCtx.UserID.ToString() + ",");
            lsb.Append(this.moPersistCtx.PrimaryGroupID.ToString() + ",");
            lsb.Append(this.moDocState.Value.ToString() + ",");
            lsb.Append("NULL,NULL,"); // CheckOutFileName,LockHolderUserID
            // A fresh published document becomes version 1.0 and a fresh draft 0.1, because only
            // one of the two counters is incremented.
            if (!this.mbIsDraft)
            {
                this.mlMajorVersion++;
            }

            lsb.Append(this.mlMajorVersion.ToString() + ",");
            if (this.mbIsDraft)
            {
                this.mlMinorVersion++;
            }

            lsb.Append(this.mlMinorVersion.ToString() + ",");
            lsb.Append(loAdaptor.DBDateTime(ldNow) + ",");
            lsb.Append(loAdaptor.DBDateTime(ldNow) + ",");
            lsb.Append(this.moPersistCtx.UserAuditID.ToString() + ",");
            // Fixed defaults: VersionsLimit -1, LockedOn NULL, OnHold false, DraftOf NULL,
            // IsInWorkflow false, then IsVital false, MarkForDeletion false, RecordSeriesID NULL
            // and InheritedMask 0.
            lsb.Append("-1,NULL," + loAdaptor.DBBool(false) + ",NULL," + loAdaptor.DBBool(false) + ",");
            lsb.Append(loAdaptor.DBBool(false) + "," + loAdaptor.DBBool(false) + ",NULL,0");
            lsb.Append(")");

            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = lsb.ToString();
            // On success the object takes its ownership and audit fields and its new OID before
            // the image is inserted, so the image is inserted after mlOID holds the new ID.
            if (this.moPersistCtx.ExecuteNonQuery(loQuery) > 0)
            {
                this.mtCreatedDate = ldNow;
                this.mtModifiedDate = ldNow;
                this.moCreator.ID = this.moPersistCtx.UserAuditID;
                this.moCreator.Name = this.moPersistCtx.UserName;
                this.moOwner.ID = this.moPersistCtx.UserID;
                this.moOwner.Name = this.moPersistCtx.UserName;
                this.moOwningGroup.ID = this.moPersistCtx.PrimaryGroupID;
                this.moOwningGroup.Name = this.moPersistCtx.PrimaryGroupName;
                this.moModifiedBy.ID = this.moPersistCtx.UserAuditID;
                this.moModifiedBy.Name = this.moPersistCtx.UserName;
                this.mlOID = Convert.ToInt32(lsOID);
                ((IPersistData)this.moDocImage).Insert(true);
            }

            // The object ends as saved with clear flags, and a later Update will address the row
            // by its new OID.
            this.moPersistCtx.EndTrans(TransactionEnum.traCommit);
            ((IPersistData)this).ResetDirty();
            this.meObjectStatus = ObjectStatus.osSaved;
        }

        /// <summary>
        /// A new object needs an attached image. A saved one must not be locked, on hold or marked
        /// for deletion. A null or empty title passes, but a title of blanks such as "   " fails.
        /// </summary>
        bool IPersistData.Validate()
        {
            bool flValidate = false;
            if (this.meObjectStatus == ObjectStatus.osNew)
            {
                if (this.moDocImage == null)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DOCUMENT_NOT_ATTACTED_TO_A_DOCIAMGE, "CDocObject:IPersistData_Validate");
                    return flValidate;
                }
            }
            else
            {
                if (this.moDocState.Value == (int)DocumentStateEnum.csLocked)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_LOCKED_DOCUMENT, "CDocObject:IPersistData_Validate ");
                    return flValidate;
                }

                if (this.mbOnHold)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_DOCUMENT_ONHOLD, "CDocObject:IPersistData_Validate ");
                    return flValidate;
                }

                if (this.mbIsMarkedForDeletion)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_DOCUMENT_MARKEDFORDELETION, "CDocObject:IPersistData_Validate ");
                    return flValidate;
                }
            }

            if (!string.IsNullOrEmpty(this.msDocumentTitle))
            {
                if (this.msDocumentTitle.Trim().Length == 0)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DOCUMENT_NAME_NOTSET, "CDocObject:IPersistData_Validate ");
                    return flValidate;
                }
            }

            flValidate = true;

            return flValidate;
        }

        /// <summary>
        /// Puts the fields back to new-object defaults and drops cached links, versions, comments
        /// and tags so they are queried again. Draft, hold, vital, draft-of, data entity, label and
        /// record series are left for LoadFromDataset to overwrite.
        /// </summary>
        private void InitializeDocBaseTags()
        {
            this.meValidateFlag = DocObjValidationCheck.vcNotSet;
            this.meEditFlag = DocObjEditFlags.efNoChange;
            this.meObjectStatus = ObjectStatus.osNew;
            this.mlOID = 0;
            this.msDocumentTitle = string.Empty;
            this.mlPosition = 0;
            this.moDocTypeCode.Value = (int)EntityTypeCodeEnum.etcDocument;
            this.moDocTypeCode.Label = null;
            this.mtCreatedDate = DateTime.FromOADate(0);
            this.mtModifiedDate = DateTime.FromOADate(0);
            this.mdExpiryDate = DateTime.FromOADate(0);
            this.mbIsMarkedForDeletion = false;
            this.moModifiedBy.ID = (int)SecurityIDsEnum.siRootAuditUser;
            this.moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            this.moModifiedBy.Name = null;
            this.moCreator.ID = (int)SecurityIDsEnum.siRootAuditUser;
            this.moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            this.moCreator.Name = null;
            this.moOwner.ID = (int)SecurityIDsEnum.siRootAuditUser;
            this.moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
            this.moOwner.Name = null;
            this.moOwningGroup.ID = (int)SecurityIDsEnum.siRootGroup;
            this.moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
            this.moOwningGroup.Name = null;
            this.moDocState.Value = (int)DocumentStateEnum.csCheckedIn;
            this.moDocState.Label = null;
            this.moLockHolder = null;
            this.mtLastLockedOn = DateTime.FromOADate(0);
            this.mlMajorVersion = 0;
            this.mlMinorVersion = 0;
            this.mlVersionLimit = 0;
            this.mbIsInWorkflow = false;
            this.mcolTags = null;
            this.mcolComments = null;
            this.moLinkedTo = null;
            this.moLinkedFrom = null;
            this.moVersions = null;
        }

        /// <summary>
        /// Rebuilds the object from one joined row: the base columns plus the *Name columns for
        /// types, users, groups, state, label and series. A missing column makes the DataRow
        /// indexer throw an ArgumentException.
        /// </summary>
        private void LoadFromDataset(CLoadFromDataset poArgument)
        {
            CEntityProxy loEntity = null;
            this.InitializeDocBaseTags();
            DataRow loRow = poArgument.Fields;
            this.mlOID = Convert.ToInt32(loRow["DocumentID"]);
            this.msDocumentTitle = Convert.ToString(loRow["DocumentTitle"]);
            if (loRow["ListOrder"] != DBNull.Value)
            {
                this.mlPosition = Convert.ToInt32(loRow["ListOrder"]);
            }
            else
            {
                this.mlPosition = 0;
            }

            if (loRow["DocTypeCode"] != DBNull.Value)
            {
                this.moDocTypeCode.Value = Convert.ToInt32(loRow["DocTypeCode"]);
                // DBNull.ToString() returns an empty string, so a NULL name column gives an empty
                // label rather than null.
                this.moDocTypeCode.Label = loRow["DocTypeCodeName"]?.ToString() ?? "";
            }
            else
            {
                this.moDocTypeCode.Value = (int)EntityTypeCodeEnum.etcDocument;
                this.moDocTypeCode.Label = null;
            }

            // The draft-of proxy is always typed as a plain document, whatever the published
            // document's own type code is.
            if (loRow["DraftOf"] != DBNull.Value)
            {
                if (this.moDraftOf != null)
                {
                    this.moDraftOf = null;
                }

                loEntity = new CEntityProxy();
                loEntity.EntityID = Convert.ToInt32(loRow["DraftOf"]);
                loEntity.EntityIDName = loRow["DraftOfName"]?.ToString() ?? "";
                loEntity.EntityTypeCode = (int)EntityTypeCodeEnum.etcDocument;
                loEntity.EntityTypeCodeName = "";
                this.moDraftOf = loEntity;
                loEntity = null;
            }
            else
            {
                this.moDraftOf = null;
            }

            if (loRow["ParentDataEntityTypeCode"] != DBNull.Value)
            {
                if (this.moDataEntity == null)
                {
                    this.moDataEntity = new CEntityProxy();
                }

                this.moDataEntity.EntityID = Convert.ToInt32(loRow["ParentDataEntityObjectID"]);
                this.moDataEntity.EntityIDName = loRow["ParentDataEntityObjectIDName"]?.ToString() ?? "";
                this.moDataEntity.EntityTypeCode = Convert.ToInt32(loRow["ParentDataEntityTypeCode"]);
                this.moDataEntity.EntityTypeCodeName = loRow["ParentDataEntityTypeCodeName"]?.ToString() ?? "";
            }
            else
            {
                this.moDataEntity = null;
            }

            // Created and modified dates must be non-null; Convert.ToDateTime on DBNull throws an
            // InvalidCastException.
            this.mtCreatedDate = Convert.ToDateTime(loRow["CreatedDate"]);
            this.mtModifiedDate = Convert.ToDateTime(loRow["ModifiedDate"]);
            // When ModifiedByUserID is NULL, the root audit user set by InitializeDocBaseTags
            // stays in place.
            if (loRow["ModifiedByUserID"] != DBNull.Value)
            {
                this.moModifiedBy.ID = Convert.ToInt32(loRow["ModifiedByUserID"]);
                this.moModifiedBy.Name = loRow["ModifiedByUserIDName"]?.ToString() ?? "";
                this.moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            }

            this.moCreator.ID = Convert.ToInt32(loRow["CreatorId"]);
            this.moCreator.Name = loRow["CreatorIDName"]?.ToString() ?? "";
            this.moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            this.moOwner.ID = Convert.ToInt32(loRow["OwnerID"]);
            this.moOwner.Name = loRow["OwnerIDName"]?.ToString() ?? "";
            this.moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
            this.moOwningGroup.ID = Convert.ToInt32(loRow["OwningGroupID"]);
            this.moOwningGroup.Name = loRow["OwningGroupIDName"]?.ToString() ?? "";
            this.moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
            // The existing image is reused; it gets the context before Load, so it can read its
            // own columns from the same argument.
            if (this.moDocImage == null)
            {
                this.moDocImage = new CDocImage();
            }

            CDocImage loDocImg = this.moDocImage;
            ((IPersistData)loDocImg).PersistContext = this.moPersistCtx;
            ((IPersistData)loDocImg).Load(poArgument);
            this.moDocState.Value = Convert.ToInt32(loRow["DocState"]);
            this.moDocState.Label = loRow["DocStateName"]?.ToString() ?? "";
            // Lock holder and lock time come only from a non-null LockHolderUserID; otherwise both
            // are cleared.
            if (loRow["LockHolderUserID"] != DBNull.Value)
            {
                CSecurityObjectProxy loLockHolder = new CSecurityObjectProxy();
                loLockHolder.ID = Convert.ToInt32(loRow["LockHolderUserID"]);
                loLockHolder.Name = loRow["LockHolderUserIDName"]?.ToString() ?? "";
                loLockHolder.PrincipalType = SecurityPrincipalTypeEnum.User;
                this.moLockHolder = loLockHolder;
                this.mtLastLockedOn = Convert.ToDateTime(loRow["LockedOn"]);
            }
            else
            {
                this.moLockHolder = null;
                this.mtLastLockedOn = DateTime.FromOADate(0);
            }

            this.mlMajorVersion = Convert.ToInt32(loRow["MajorVersion"]);
            this.mlMinorVersion = Convert.ToInt32(loRow["MinorVersion"]);
            this.mlVersionLimit = Convert.ToInt32(loRow["VersionsLimit"]);
            // Flag columns go through Convert.ToBoolean, so any nonzero numeric value counts as
            // true.
            this.mbIsInWorkflow = Convert.ToBoolean(loRow["IsInWorkflow"]);
            if (loRow["ExpiryDate"] != DBNull.Value)
            {
                this.mdExpiryDate = Convert.ToDateTime(loRow["ExpiryDate"]);
            }
            else
            {
                this.mdExpiryDate = DateTime.FromOADate(0.0);
            }

            this.mbIsMarkedForDeletion = Convert.ToBoolean(loRow["MarkForDeletion"]);
            this.mbOnHold = Convert.ToBoolean(loRow["OnHold"]);
            this.mbIsVital = Convert.ToBoolean(loRow["IsVital"]);
            if (loRow["SecurityLabelID"] != DBNull.Value)
            {
                if (this.moSecurityLabel == null)
                {
                    this.moSecurityLabel = new CEntityProxy();
                }

                this.moSecurityLabel.EntityID = Convert.ToInt32(loRow["SecurityLabelID"]);
                this.moSecurityLabel.EntityIDName = loRow["SecurityLabelIDName"]?.ToString() ?? "";
                this.moSecurityLabel.EntityTypeCode = (int)EntityTypeCodeEnum.etcSecurityLabel;
                this.moSecurityLabel.EntityTypeCodeName = null;
            }
            else
            {
                this.moSecurityLabel = null;
            }

            if (loRow["RecordSeriesID"] != DBNull.Value)
            {
                if (this.moRecordSeries == null)
                {
                    this.moRecordSeries = new CEntityProxy();
                }

                this.moRecordSeries.EntityID = Convert.ToInt32(loRow["RecordSeriesID"]);
                this.moRecordSeries.EntityIDName = loRow["RecordSeriesIDName"]?.ToString() ?? "";
                this.moRecordSeries.EntityTypeCode = (int)EntityTypeCodeEnum.etcArchiveSeries;
                this.moRecordSeries.EntityTypeCodeName = null;
            }
            else
            {
                this.moRecordSeries = null;
            }

            // Draft status comes from the ID sign, matching the negative IDs that Insert gives
            // drafts.
            this.mbIsDraft = this.mlOID < 0;
            ((IPersistData)this).ResetDirty();
            this.meObjectStatus = ObjectStatus.osSaved;
        }

        /// <summary>
        /// The current user becomes the lock holder and the state turns to checked out with the
        /// lock time from the arguments; the image receives the same arguments. Status is not
        /// changed.
        /// </summary>
        private void LoadCheckoutDetails(CCheckoutDocumentArgs poArg)
        {
            this.moLockHolder = new CSecurityObjectProxy();
            ((ISerializable)this.moLockHolder).Deserialize(new CLoadPrincipalByAttribute { ID = this.moPersistCtx.UserID, Name = this.moPersistCtx.UserName, PrincipalType = SecurityPrincipalTypeEnum.User });
            this.moDocState.Value = (int)DocumentStateEnum.csCheckedOut;
            this.moDocState.Label = poArg.DocStateLabel;
            this.mtLastLockedOn = poArg.LockedOn;
            ((IPersistData)this.moDocImage).Load(poArg);
        }

        /// <summary>
        /// Clears the vital flag and also drops the cached record series.
        /// </summary>
        private void UnMarkAsVital(CLoadUnmarkAsVitalArgs poArg)
        {
            this.mbIsVital = false;
            this.moRecordSeries = null;
        }

        private void MarkAsVital(CLoadMarkAsVitalArgs poArg)
        {
            this.mbIsVital = true;
            this.moRecordSeries = null;
        }

        /// <summary>
        /// State and label come from the arguments, and the object turns read-only.
        /// </summary>
        private void MarkAsRecord(CLoadMarkAsRecordArgs poArg)
        {
            this.moDocState.Value = poArg.State;
            this.moDocState.Label = poArg.StateLabel;
            this.meObjectStatus = ObjectStatus.osReadOnly;
        }

        /// <summary>
        /// State and label come from the arguments, and the object becomes editable again as saved.
        /// </summary>
        private void RestoreDocument(CLoadRestoreItemArgs poArg)
        {
            this.moDocState.Value = poArg.State;
            this.moDocState.Label = poArg.StateLabel;
            this.meObjectStatus = ObjectStatus.osSaved;
        }

        /// <summary>
        /// The hold is lifted, but status returns to saved only for states other than record,
        /// archived and locked; e.g. a locked document released from hold stays read-only.
        /// </summary>
        private void ReleaseDocOnHold(CLoadReleaseOnHoldArgs poArg)
        {
            this.mbOnHold = false;
            if (this.moDocState.Value == (int)DocumentStateEnum.csRecord ||
                this.moDocState.Value == (int)DocumentStateEnum.csArchived ||
                this.moDocState.Value == (int)DocumentStateEnum.csLocked)
            {
                this.meObjectStatus = ObjectStatus.osReadOnly;
            }
            else
            {
                this.meObjectStatus = ObjectStatus.osSaved;
            }
        }

        /// <summary>
        /// A held document turns read-only and loses its cached record series.
        /// </summary>
        private void DocumentOnHoldDetails(CLoadPutOnHoldArgs poArg)
        {
            this.mbOnHold = true;
            this.moRecordSeries = null;
            this.meObjectStatus = ObjectStatus.osReadOnly;
        }

        /// <summary>
        /// Returns the document to checked in with no lock holder and saved status, then passes the
        /// same arguments to the image through an IArguments variable.
        /// </summary>
        private void LoadUnlockDetails(CUnlockDocumentArgs poArg)
        {
            this.moDocState.Value = (int)DocumentStateEnum.csCheckedIn;
            this.moDocState.Label = poArg.DocStateLabel;
            this.meObjectStatus = ObjectStatus.osSaved;
            this.moLockHolder = null;
            CDocImage loDocImage = this.moDocImage;
            IArguments loLocArg = poArg;
            ((IPersistData)loDocImage).Load(loLocArg);
            poArg = (CUnlockDocumentArgs)loLocArg;
        }

        /// <summary>
        /// Archived and record states make the object read-only. Unpublishing from under review
        /// turns it into a draft with a negated OID (42 becomes -42) and status osDeleted. Checking
        /// in a draft that is not being unpublished publishes it back (-42 becomes 42, saved). Any
        /// other combination changes nothing.
        /// </summary>
        private void ChangeDocState(CLoadDocStateArgs poArg)
        {
            if (poArg.State == DocumentStateEnum.csArchived)
            {
                this.moDocState.Value = (int)DocumentStateEnum.csArchived;
                this.moDocState.Label = poArg.DocStateLabel;
                this.meObjectStatus = ObjectStatus.osReadOnly;
            }
            else if (poArg.State == DocumentStateEnum.csRecord)
            {
                this.moDocState.Value = (int)DocumentStateEnum.csRecord;
                this.moDocState.Label = poArg.DocStateLabel;
                this.meObjectStatus = ObjectStatus.osReadOnly;
            }
            else if (poArg.State == DocumentStateEnum.csUnderReview && poArg.Unpublish)
            {
                this.moDocState.Value = (int)DocumentStateEnum.csDraft;
                this.moDocState.Label = poArg.DocStateLabel;
                this.mlOID = -1 * this.mlOID;
                this.mbIsDraft = true;
                this.meObjectStatus = ObjectStatus.osDeleted;
            }
            else if (poArg.State == DocumentStateEnum.csCheckedIn)
            {
                if (poArg.Unpublish == false && this.IsDraft == true)
                {
                    this.moDocState.Value = (int)DocumentStateEnum.csCheckedIn;
                    this.moDocState.Label = poArg.DocStateLabel;
                    this.mlOID = -1 * this.mlOID;
                    this.mbIsDraft = false;
                    this.meObjectStatus = ObjectStatus.osSaved;
                }
            }
        }

        /// <summary>
        /// The current user becomes the lock holder, the state turns to locked and the object
        /// read-only; the image receives the same arguments.
        /// </summary>
        private void LoadLockDetails(CLoadLockDocArgs poArg)
        {
            this.moLockHolder = new CSecurityObjectProxy();
            ((ISerializable)this.moLockHolder).Deserialize(new CLoadPrincipalByAttribute { ID = this.moPersistCtx.UserID, Name = this.moPersistCtx.UserName, PrincipalType = SecurityPrincipalTypeEnum.User });
            this.moDocState.Value = (int)DocumentStateEnum.csLocked;
            this.moDocState.Label = poArg.DocStateLabel;
            this.meObjectStatus = ObjectStatus.osReadOnly;
            ((IPersistData)this.moDocImage).Load(poArg);
        }

        /// <summary>
        /// Clears the lock holder and returns the state to checked in, passing the arguments to the
        /// image. Status is not changed.
        /// </summary>
        private void LoadCancelCheckoutDetails(CCancelCheckoutArgs poArg)
        {
            this.moLockHolder = null;
            this.moDocState.Value = (int)DocumentStateEnum.csCheckedIn;
            this.moDocState.Label = poArg.DocStateLabel;
            ((IPersistData)this.moDocImage).Load(poArg);
        }

        /// <summary>
        /// Each value is a distinct power of two so edits combine; e.g. a title edit leaves 1 | 4 =
        /// 5, and ResetDirty returns the set to 0.
        /// </summary>
        [Flags]
        private enum DocObjEditFlags
        {
            efNoChange = 0,
            efIsDirty = 1,
            efBindToFile = 2,
            efDocumentTitleChanged = 4,
            efStorageFolderChanged = 8,
            efDocTypeChanged = 16,
            efEncryptionTypeChanged = 32,
            efDataEntityChanged = 64,
            efOwnerChanged = 128,
            efVersionLimitChanged = 256,
            efExpiryDateChanged = 512,
            efDraftOf = 1024,
        }

        /// <summary>
        /// Used as bits through &amp; and ^ although not marked [Flags]; the values 1 and 2 do not
        /// overlap.
        /// </summary>
        private enum DocObjValidationCheck
        {
            vcNotSet = 0,
            vcDataEntity = 1,
            vcDocType = 2,
        }
    }
}
