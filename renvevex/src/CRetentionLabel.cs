/*
 * Saves one retention label through the dmsHelper.IPersistData contract: it reads the label from a
 * DataRow and writes it back with SQL built by hand and run through a caller-supplied
 * IPersistContext. Property setters only change fields and OR bits into meEditFlag. Insert, Update
 * and Delete then open a transaction, save the attached disposal policy object first, write
 * tblRetentionLabel, add a replication-log entry unless the label came from a replica, and commit.
 * The label scope is never set directly; ResetLabelScope derives it from the policy's DBGUID and
 * EntityTypeCode. A PersistContext must be assigned before Validate, Insert, Update or Delete,
 * because each of them uses it.
 */
namespace renvevex
{
    using System;
    using System.Data;
    using dmsHelper;
    using Renrato.Dms.CalloutBase;

    /// <summary>
    /// Implements IPersistData (load, validate, insert, update, delete, dirty tracking) and IEntity
    /// (identity reported as mlOID, msName and type code 57). Callers change state only through the
    /// setters and the Set*IntervalType methods. The audit fields are filled only by Load or
    /// Insert.
    /// </summary>
    public class CRetentionLabel : dmsHelper.IPersistData, renvevex.IEntity
    {
        /// <summary>
        /// Database context supplied from outside through IPersistData.PersistContext. It is also
        /// handed to the disposal policy before every policy Insert, Update and Validate, so the
        /// policy's statements run on the same context and inside the transaction opened here.
        /// </summary>
        private dmsHelper.IPersistContext moPersistCtx;

        /// <summary>
        /// Status is osEmpty until the label is loaded or inserted. It becomes osActive after a
        /// dataset or replica load, Insert, Update or reactivation; osPublished after a publish
        /// load with IsPublished true; and osDeleted after Delete. Validate applies its expiry-date
        /// checks only while the status is osEmpty.
        /// </summary>
        private ObjectStatus meObjectStatus;
        private int mlOID;
        private string msObjectSpaceID = string.Empty;
        private string msName = string.Empty;
        private string msDescription = string.Empty;
        private DateTime mtCreatedDate = DateTime.FromOADate(0);
        private DateTime mtModifiedDate = DateTime.FromOADate(0);
        private DateTime mtPublishedDate = DateTime.FromOADate(0);
        /// <summary>
        /// Set only by the replica branch of Load. While it is true, the next Insert or Update
        /// keeps the ID and dates read from the replica row and skips the replication log, then
        /// clears the flag so later saves behave normally.
        /// </summary>
        private bool mbIsReplica;
        private bool mbIsSystemDefined;
        private bool mbMarkForDeletion;
        private int mlActivationCount;
        private CSecurityObjectProxy moModifiedBy;
        private CSecurityObjectProxy moCreator;
        private CSecurityObjectProxy moOwner;
        private CSecurityObjectProxy moOwningGroup;
        private CEntityProxy moSecurityLabel;
        private bool mbIsPublished;
        /// <summary>
        /// Disposal policy owned by this label. Load picks it from TriggerType, or a caller assigns
        /// it through DisposalPolicy, and it is always cast to IPersistData so it is loaded,
        /// validated and saved together with the label. Its DBGUID and EntityTypeCode drive
        /// ResetLabelScope, and its OID fills CalloutSubscriptionID or ScheduleID.
        /// </summary>
        private IDisposalPolicy moDisposalPolicy;
        /// <summary>
        /// Validity rule: activation based, date based or never expiring. Insert and Update read
        /// its expiry type, dates and activation limit directly, so it must be set before saving.
        /// </summary>
        private ILabelValidity moLabellValidity;
        private LabelScopeEnum meLabelScope;
        private int mlOldDisposalPolicyID = 0;
        private DisposalTypeEnum meOldDisposalPolicyType = DisposalTypeEnum.dtNotSet;
        private int mlNewDisposalPolicyID = 0;
        private DisposalTypeEnum meNewDisposalPolicyType = DisposalTypeEnum.dtNotSet;
        private int mlRetentionInterval;
        private CEnumValue moRetentionIntervalType;
        private int mlArchiveInterval;
        private CEnumValue moArchiveIntervalType;
        private int mlDeleteInterval;
        private CEnumValue moDeleteIntervalType;

        /// <summary>
        /// Bit set of pending edits, cleared only by ResetDirty. Its efIsDirty bit decides whether
        /// Insert and Update do anything, and its current value goes to the replication log as an
        /// int.
        /// </summary>
        private EditObjFlags meEditFlag;
        //Retention label edit rules
        [Flags()]
        private enum EditObjFlags
        {
            efNoChange = 0,
            efIsDirty = 1,
            efChangeLabelScope = 2,
            efLableValidityTypeChanged = 4,
            /// <summary>
            /// Value 5 is the efIsDirty bit plus the efLableValidityTypeChanged bit, so a test for
            /// it with &amp; succeeds whenever both bits are set, whichever setter set them. For
            /// example, assigning LabelValidity alone gives 1 | 4 = 5, which meets the
            /// efDisposalPolicyChange test in Update.
            /// </summary>
            efDisposalPolicyChange = (4 | 1)
        }

        //description flag values
        private const int ENTITYTYPE_UNSPECIFIED = 0;
        /// <summary>
        /// Compared with the disposal policy's EntityTypeCode in ResetLabelScope: -1 and -2 give
        /// entity-type scope, while 0 and -3 are tested there as literals.
        /// </summary>
        private const int ENTITYTYPE_DATAITEM = -1;
        private const int ENTITYTYPE_DOCTYPE = -2;
        private const int ENTITYTYPE_DEFERED = -3;

        /// <summary>
        /// Snapshot of the policy's trigger ID, trigger type, job metadata ID and disposal type,
        /// taken at the end of a dataset Load. Update compares it with the current policy to decide
        /// whether the old schedule or callout subscription row must be deleted.
        /// </summary>
        private CLoadUpdateDisposalPolicyObj moCurrentDisposalPolicy;

        /// <summary>
        /// Creates an empty label in status osEmpty with no policy, no validity and no context. The
        /// four security proxies and the three interval-type values are allocated here so Load can
        /// write their members without creating them.
        /// </summary>
        public CRetentionLabel() : base()
        {
            this.mlOID = 0;
            this.moModifiedBy = new CSecurityObjectProxy();
            this.moCreator = new CSecurityObjectProxy();
            this.moOwner = new CSecurityObjectProxy();
            this.moOwningGroup = new CSecurityObjectProxy();
            this.meLabelScope = LabelScopeEnum.lsUnspecified;
            this.mtPublishedDate = DateTime.FromOADate(0);
            this.mbIsSystemDefined = false;
            this.mbMarkForDeletion = false;
            this.mlActivationCount = 0;
            this.moDisposalPolicy = null;
            this.moLabellValidity = null;
            moPersistCtx = null;

            mlOldDisposalPolicyID = 0;
            meOldDisposalPolicyType = DisposalTypeEnum.dtNotSet;

            mlNewDisposalPolicyID = 0;
            meNewDisposalPolicyType = DisposalTypeEnum.dtNotSet;

            // Each interval type starts at Value 0 with a null Label. Only a dataset Load fills in
            // the Label text; the Set*IntervalType methods change Value alone.
            moRetentionIntervalType = new CEnumValue();
            moRetentionIntervalType.Value = 0;
            moRetentionIntervalType.Label = null;

            moArchiveIntervalType = new CEnumValue();
            moArchiveIntervalType.Value = 0;
            moArchiveIntervalType.Label = null;

            moDeleteIntervalType = new CEnumValue();
            moDeleteIntervalType.Value = 0;
            moDeleteIntervalType.Label = null;
            meEditFlag = EditObjFlags.efNoChange;
            meObjectStatus = ObjectStatus.osEmpty;

            moCurrentDisposalPolicy = null;
        }

        public int OID
        {
            get
            {
                return mlOID;
            }
        }

        /// <summary>
        /// The Name, Description, IsSystemDefined and three interval setters all store the value
        /// and OR efIsDirty into meEditFlag. Nothing reaches the database until Insert or Update.
        /// </summary>
        public string Name
        {
            get
            {
                return msName;
            }
            set
            {
                msName = value;
                meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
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
                meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
            }
        }

        /// <summary>
        /// Read-only. The getter reruns ResetLabelScope while the efChangeLabelScope bit is set.
        /// Assigning DisposalPolicy sets that bit, and it stays set until ResetDirty clears the
        /// flags, so the scope is recomputed on every read until then.
        /// </summary>
        public renvevex.LabelScopeEnum LabelScope
        {
            get
            {
                if ((meEditFlag & EditObjFlags.efChangeLabelScope) == EditObjFlags.efChangeLabelScope)
                {
                    ResetLabelScope();
                }

                return meLabelScope;
            }
        }

        public bool IsSystemDefined
        {
            get
            {
                return mbIsSystemDefined;
            }
            set
            {
                mbIsSystemDefined = value;
                meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
            }
        }

        public bool IsPublished
        {
            get
            {
                return mbIsPublished;
            }
        }

        public renvevex.IDisposalPolicy DisposalPolicy
        {
            get
            {
                return moDisposalPolicy;
            }
            set
            {
                moDisposalPolicy = value;
                // Assigning a policy sets bits 1, 2 and 4 (value 7). That makes LabelScope
                // recompute, and it satisfies the efDisposalPolicyChange test that runs the
                // old-trigger cleanup check in Update.
                meEditFlag = meEditFlag | EditObjFlags.efIsDirty | EditObjFlags.efDisposalPolicyChange | EditObjFlags.efChangeLabelScope;
            }
        }

        public renvevex.ILabelValidity LabelValidity
        {
            get
            {
                return moLabellValidity;
            }
            set
            {
                moLabellValidity = value;
                // Besides efIsDirty, this sets efLableValidityTypeChanged (value 4), which
                // Validate consults when checking a date-based expiry.
                meEditFlag = meEditFlag | EditObjFlags.efIsDirty | EditObjFlags.efLableValidityTypeChanged;
            }
        }

        public bool MarkForDeletion
        {
            get
            {
                return mbMarkForDeletion;
            }
        }

        public int ActivationCount
        {
            get
            {
                return mlActivationCount;
            }
        }

        public System.DateTime CreatedDate
        {
            get
            {
                return mtCreatedDate;
            }
        }

        public System.DateTime ModifiedDate
        {
            get
            {
                return mtModifiedDate;
            }
        }

        public System.DateTime PublishedDate
        {
            get
            {
                return mtPublishedDate;
            }
        }

        public CSecurityObjectProxy ModifiedBy
        {
            get
            {
                return moModifiedBy;
            }
        }

        public CSecurityObjectProxy Creator
        {
            get
            {
                return moCreator;
            }
        }

        public CSecurityObjectProxy Owner
        {
            get
            {
                return moOwner;
            }
        }

        public CSecurityObjectProxy OwningGroup
        {
            get
            {
                return moOwningGroup;
            }
        }

        public CEntityProxy SecurityLabel
        {
            get
            {
                return moSecurityLabel;
            }
        }

        public int RetentionInterval
        {
            get
            {
                return mlRetentionInterval;
            }
            set
            {
                mlRetentionInterval = value;
                meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
            }
        }

        public CEnumValue RetentionIntervalType
        {
            get
            {
                return moRetentionIntervalType;
            }
        }

        public int ArchiveInterval
        {
            get
            {
                return mlArchiveInterval;
            }
            set
            {
                mlArchiveInterval = value;
                meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
            }
        }

        public CEnumValue ArchiveIntervalType
        {
            get
            {
                return moArchiveIntervalType;
            }
        }

        public int DeleteInterval
        {
            get
            {
                return mlDeleteInterval;
            }
            set
            {
                mlDeleteInterval = value;
                meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
            }
        }

        public CEnumValue DeleteIntervalType
        {
            get
            {
                return moDeleteIntervalType;
            }
        }

        /// <summary>
        /// Sets only the numeric Value of the held CEnumValue and marks the label dirty. The Label
        /// text loaded earlier stays unchanged, and Insert and Update write only the Value. The
        /// Archive and Delete variants below work the same way.
        /// </summary>
        public void SetRetentionIntervalType(IntervalTypeEnum eRetentionIntervalType)
        {
            moRetentionIntervalType.Value = (int)eRetentionIntervalType;
            meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
        }

        public void SetArchiveIntervalType(IntervalTypeEnum eArchiveIntervalType)
        {
            moArchiveIntervalType.Value = (int)eArchiveIntervalType;
            meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
        }

        public void SetDeleteIntervalType(IntervalTypeEnum eDeleteIntervalType)
        {
            moDeleteIntervalType.Value = (int)eDeleteIntervalType;
            meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
        }

        /// <summary>
        /// Hands the trigger snapshot taken at Load, Insert or Update to the policy's own Load, so the policy
        /// receives the previous trigger details before Update saves it. The same object is then
        /// stored back. Update calls this before validating and saving the policy.
        /// </summary>
        private void UpdateDisposalPolicyObject()
        {
            CLoadUpdateDisposalPolicyObj loDisposalPolicyArgs = moCurrentDisposalPolicy;
            ((IPersistData) (this.moDisposalPolicy)).Load(loDisposalPolicyArgs);
            moCurrentDisposalPolicy = loDisposalPolicyArgs;
        }

        private void TakeDisposalPolicySnapshot()
        {
            moCurrentDisposalPolicy = new CLoadUpdateDisposalPolicyObj();
            moCurrentDisposalPolicy.TriggerID = moDisposalPolicy.Trigger.OID;
            moCurrentDisposalPolicy.TriggerType = (int)moDisposalPolicy.Trigger.TriggerType;
            moCurrentDisposalPolicy.JobMetadataID = moDisposalPolicy.JobMetadata.OID;
            moCurrentDisposalPolicy.DisposalPolicyType = moDisposalPolicy.DisposalType;
        }

        /// <summary>
        /// Derives meLabelScope from the policy and does nothing when no policy is set. Examples:
        /// an empty DBGUID with code 0 gives lsGlobal. A non-empty DBGUID with code 0 gives lsDB;
        /// with -1 or -2 it gives lsEntityType; with any other code, such as 15, it gives lsEntity.
        /// </summary>
        private void ResetLabelScope()
        {
            if (moDisposalPolicy == null)
            {
                return;
            }

            // The empty-DBGUID cases are checked first; code -3 with no DBGUID leaves the scope
            // unspecified.
            if (string.IsNullOrEmpty(moDisposalPolicy.DBGUID) && moDisposalPolicy.EntityTypeCode == -3)
            {
                //doctype and dataitem are null and defered
                meLabelScope = LabelScopeEnum.lsUnspecified;
            }
            else if (string.IsNullOrEmpty(moDisposalPolicy.DBGUID) && moDisposalPolicy.EntityTypeCode == 0)
            {
                //doctype and dataitem are null and set to global
                meLabelScope = LabelScopeEnum.lsGlobal;
            }
            else if (moDisposalPolicy.DBGUID.Length > 0 && moDisposalPolicy.EntityTypeCode == 0)
            {
                //doctype and dataitem are null and set to the specific defined database
                meLabelScope = LabelScopeEnum.lsDB;
            }
            else if (moDisposalPolicy.DBGUID.Length > 0 && (moDisposalPolicy.EntityTypeCode == ENTITYTYPE_DATAITEM || moDisposalPolicy.EntityTypeCode == ENTITYTYPE_DOCTYPE))
            {
                meLabelScope = LabelScopeEnum.lsEntityType;
            }
            else if (moDisposalPolicy.DBGUID.Length > 0)
            {
                // A database GUID with any entity type code not matched above scopes the label to
                // a single entity.
                meLabelScope = LabelScopeEnum.lsEntity;
            }
            else
            {
                meLabelScope = LabelScopeEnum.lsUnspecified;
            }
        }


        #region IEntity Interface Implementation
        /// <summary>
        /// Report the label's OID and name. The type code is fixed at 57, the type name at an empty
        /// string, and both versions at 0.
        /// </summary>
        int IEntity.EntityID
        {
            get
            {
                return mlOID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return (msName);
            }
        }

        int IEntity.EntityTypeCode
        {
            get
            {
                // The same code 57 that GetNextID and UpdateReplicationLog receive in Insert,
                // Update and Delete.
                return 57;
            }
        }

        string IEntity.EntityTypeName
        {
            get
            {
                return string.Empty;
            }
        }

        int IEntity.MajorVersion
        {
            get
            {
                return 0;
            }
        }

        int IEntity.MinorVersion
        {
            get
            {
                return 0;
            }
        }
        #endregion IEntity Interface Implementation

        #region IPersistData Interface Implementation
        /// <summary>
        /// OID as text; it is "0" until Load or Insert sets mlOID.
        /// </summary>
        string IPersistData.ID
        {
            get
            {
                return mlOID.ToString();
            }
        }

        /// <summary>
        /// Combines two dirty sources into one int: -1 when this label's efIsDirty bit is set, OR'd
        /// with the policy's own IsDirty value. Any non-zero result means something needs saving.
        /// Example: a clean label (0) with a policy returning -1 gives -1; with no policy, only the
        /// label's bit counts.
        /// </summary>
        int dmsHelper.IPersistData.IsDirty
        {
            get
            {
                int liRet = 0;
                if (moDisposalPolicy != null)
                {
                    liRet = ((IPersistData)moDisposalPolicy).IsDirty;
                }
                return ((((int)meEditFlag & (int)EditObjFlags.efIsDirty) == (int)EditObjFlags.efIsDirty) ? -1 : 0) | liRet;
            }
        }

        ObjectStatus dmsHelper.IPersistData.Status
        {
            get
            {
                return meObjectStatus;
            }
        }

        IPersistContext dmsHelper.IPersistData.PersistContext
        {
            get
            {
                return moPersistCtx;
            }
            set
            {
                moPersistCtx = value;
            }
        }

        /// <summary>
        /// Clears the policy's dirty state first, then sets meEditFlag back to efNoChange. This
        /// drops every bit, including efChangeLabelScope and efDisposalPolicyChange. Insert and
        /// Update call it after committing.
        /// </summary>
        void dmsHelper.IPersistData.ResetDirty()
        {
            if (moDisposalPolicy != null)
            {
                ((IPersistData)moDisposalPolicy).ResetDirty();
            }
            meEditFlag = EditObjFlags.efNoChange;
        }

        /// <summary>
        /// Fills the object from one of four argument kinds, chosen by runtime type: a full dataset
        /// row, a replica row, publish arguments or reactivate arguments. Any other argument type
        /// changes nothing.
        /// </summary>
        void dmsHelper.IPersistData.Load(dmsHelper.IArguments poArgument)
        {
            ExpiryTypeEnum eExpiryType = ExpiryTypeEnum.leNotset;
            DisposalTypeEnum eTriggerType = DisposalTypeEnum.dtNotSet;

            // Every column read below must exist in the row. Text columns holding NULL arrive as
            // DBNull.Value, which Convert.ToString turns into an empty string. Numeric, boolean
            // and date columns must be non-NULL, because Convert throws InvalidCastException on
            // DBNull.
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset loDataSetArgs = (CLoadFromDataset)poArgument;
                DataRow drow_Renamed = loDataSetArgs.Fields;

                mlOID = Convert.ToInt32(drow_Renamed["RetentionLabelID"]);
                msName = Convert.ToString(drow_Renamed["DisplayName"] == null ? "" : drow_Renamed["DisplayName"]);
                msDescription = Convert.ToString(drow_Renamed["Description"] == null ? "" : drow_Renamed["Description"]);
                mbIsSystemDefined = Convert.ToBoolean(drow_Renamed["IsSystemDefined"]);
                mtCreatedDate = Convert.ToDateTime(drow_Renamed["CreatedDate"]);
                mtModifiedDate = Convert.ToDateTime(drow_Renamed["ModifiedDate"]);

                // The scope is taken as stored, not recomputed; it stays as the database has it
                // until DisposalPolicy is assigned or a save runs.
                meLabelScope = (LabelScopeEnum)Convert.ToInt32(drow_Renamed["LabelScope"]);

                eExpiryType = (ExpiryTypeEnum)Convert.ToInt32(drow_Renamed["LabelExpiryType"]);
                mlRetentionInterval = Convert.ToInt32(drow_Renamed["RetentionInterval"]);
                moRetentionIntervalType.Value = Convert.ToInt32(drow_Renamed["RetentionIntervalType"]);
                moRetentionIntervalType.Label = Convert.ToString(drow_Renamed["RetentionIntervalTypeName"] == null ? "" : drow_Renamed["RetentionIntervalTypeName"]);
                mlArchiveInterval = Convert.ToInt32(drow_Renamed["ArchiveInterval"]);
                moArchiveIntervalType.Value = Convert.ToInt32(drow_Renamed["ArchiveIntervalType"]);
                moArchiveIntervalType.Label = Convert.ToString(drow_Renamed["ArchiveIntervalTypeName"] == null ? "" : drow_Renamed["ArchiveIntervalTypeName"]);
                mlDeleteInterval = Convert.ToInt32(drow_Renamed["DeleteInterval"]);
                moDeleteIntervalType.Value = Convert.ToInt32(drow_Renamed["DeleteIntervalType"]);
                moDeleteIntervalType.Label = Convert.ToString(drow_Renamed["DeleteIntervalTypeName"] == null ? "" : drow_Renamed["DeleteIntervalTypeName"]);

                // LabelExpiryType picks the validity class. Activation based reads the activation
                // date and limit, date based reads the activation and expiry dates, and
                // never-expires reads only the activation date. Any other value leaves
                // moLabellValidity as it was before the call.
                if (eExpiryType == ExpiryTypeEnum.leActivationBased)
                {
                    CLabelValidityActivationBased loLabelValidity = new CLabelValidityActivationBased();
                    loLabelValidity.ActivationDate = Convert.ToDateTime(drow_Renamed["LabelActivationDate"]);
                    loLabelValidity.ActivationLimit = Convert.ToInt32(drow_Renamed["ActivationLimit"]);
                    moLabellValidity = loLabelValidity;
                }
                else if (eExpiryType == ExpiryTypeEnum.leDateBased)
                {
                    CLabelValidityDateBased loLabelValidity = new CLabelValidityDateBased();
                    loLabelValidity.ActivationDate = Convert.ToDateTime(drow_Renamed["LabelActivationDate"]);
                    loLabelValidity.ExpiryDate = Convert.ToDateTime(drow_Renamed["LabelExpiryDate"]);
                    moLabellValidity = loLabelValidity;
                }
                else if (eExpiryType == ExpiryTypeEnum.leNeverExpires)
                {
                    CLabelValidityNeverExpires loLabelValidity = new CLabelValidityNeverExpires();
                    loLabelValidity.ActivationDate = Convert.ToDateTime(drow_Renamed["LabelActivationDate"]);
                    moLabellValidity = loLabelValidity;
                }

                // These fields have no setters. Only Load and Delete change them; a publish load
                // also changes IsPublished.
                mbIsPublished = Convert.ToBoolean(drow_Renamed["IsPublished"]);
                mtPublishedDate = Convert.ToDateTime(drow_Renamed["PublishedDate"]);
                mbMarkForDeletion = Convert.ToBoolean(drow_Renamed["MarkForDeletion"]);
                mlActivationCount = Convert.ToInt32(drow_Renamed["ActivationCount"]);

                // The four proxies are filled in place with fixed principal types: owner as User,
                // owning group as Group, creator and modifier as AuditUser. Insert assigns the
                // same types for a new label.
                moOwner.ID = Convert.ToInt32(drow_Renamed["OwnerID"]);
                moOwner.Name = Convert.ToString(drow_Renamed["OwnerIDName"] == null ? "" : drow_Renamed["OwnerIDName"]);
                moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;

                moOwningGroup.ID = Convert.ToInt32(drow_Renamed["OwningGroupID"]);
                moOwningGroup.Name = Convert.ToString(drow_Renamed["OwningGroupIDName"] == null ? "" : drow_Renamed["OwningGroupIDName"]);
                moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;

                moCreator.ID = Convert.ToInt32(drow_Renamed["CreatorId"]);
                moCreator.Name = Convert.ToString(drow_Renamed["CreatorIDName"] == null ? "" : drow_Renamed["CreatorIDName"]);
                moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

                moModifiedBy.ID = Convert.ToInt32(drow_Renamed["ModifiedByUserID"]);
                moModifiedBy.Name = Convert.ToString(drow_Renamed["ModifiedByUserIDName"] == null ? "" : drow_Renamed["ModifiedByUserIDName"]);
                moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

                // A NULL SecurityLabelID clears the proxy. Otherwise the proxy is created once
                // with entity type code 30 and reused on later loads, with only its ID and name
                // refreshed. Insert writes this column as NULL, and Update leaves it untouched.
                if (drow_Renamed["SecurityLabelID"] != DBNull.Value)
                {
                    if (moSecurityLabel == null)
                    {
                        moSecurityLabel = new CEntityProxy();
                        moSecurityLabel.EntityTypeCode = 30;
                    }
                    moSecurityLabel.EntityID = Convert.ToInt32(drow_Renamed["SecurityLabelID"]);
                    moSecurityLabel.EntityIDName = Convert.ToString(drow_Renamed["SecurityLabelIDName"] == null ? "" : drow_Renamed["SecurityLabelIDName"]);
                }
                else
                {
                    moSecurityLabel = null;
                }

                // TriggerType chooses the policy class: callout based, schedule based or
                // predefined. Any other value keeps the previous moDisposalPolicy. The policy then
                // loads itself from the same dataset arguments.
                eTriggerType = (DisposalTypeEnum)Convert.ToInt32(drow_Renamed["TriggerType"]);
                if (eTriggerType == DisposalTypeEnum.dtCalloutBasedDisposal)
                {
                    moDisposalPolicy = new CRLCalloutBasedDisposal();
                }
                else if (eTriggerType == DisposalTypeEnum.dtScheduleBasedDisposal)
                {
                    moDisposalPolicy = new CRLScheduleBasedDisposal();
                }
                else if (eTriggerType == DisposalTypeEnum.dtPredifenedDisposal)
                {
                    moDisposalPolicy = new CRLPerdefinedDisposal();
                }

                ((IPersistData)moDisposalPolicy).Load((dmsHelper.IArguments)loDataSetArgs);
                // Records the freshly loaded trigger and job metadata IDs so Update can later tell
                // whether the disposal type or trigger has changed.
                TakeDisposalPolicySnapshot();

                // A dataset load is never treated as a replica, so the next save writes its own
                // dates and a replication-log entry.
                meObjectStatus = ObjectStatus.osActive;
                mbIsReplica = false;
            }
            else if (poArgument is CLoadFromReplica)
            {
                // A replica load reads only the ID, name, description and two dates; other fields
                // keep their current values. The edit mask from the arguments becomes meEditFlag,
                // so Insert or Update will not return early when its efIsDirty bit is set.
                CLoadFromReplica loReplicaArgs = (CLoadFromReplica)poArgument;
                DataRow drow_Renamed = loReplicaArgs.Fields;

                mlOID = Convert.ToInt32(drow_Renamed["RetentionLabelID"]);
                msName = Convert.ToString(drow_Renamed["Name"] == null ? "" : drow_Renamed["Name"]);
                msDescription = Convert.ToString(drow_Renamed["Description"] == null ? "" : drow_Renamed["Description"]);
                mtCreatedDate = Convert.ToDateTime(drow_Renamed["CreatedDate"]);
                mtModifiedDate = Convert.ToDateTime(drow_Renamed["ModifiedDate"]);

                meEditFlag = (EditObjFlags)loReplicaArgs.EditMask;

                meObjectStatus = ObjectStatus.osActive;
                mbIsReplica = true;
            }
            else if (poArgument is CLoadPublishArgs)
            {
                //publish archive and retention object
                CLoadPublishArgs loPublishArgs = (CLoadPublishArgs)poArgument;

                // Changes only in-memory state: the published flag and status, with the same
                // arguments forwarded to the policy when one exists. Nothing is written to the
                // database, and PublishedDate is not touched.
                mbIsPublished = loPublishArgs.IsPublished;
                if (loPublishArgs.IsPublished)
                {
                    meObjectStatus = ObjectStatus.osPublished;
                }
                else
                {
                    meObjectStatus = ObjectStatus.osActive;
                }

                if (moDisposalPolicy != null)
                {
                    ((IPersistData)moDisposalPolicy).Load((dmsHelper.IArguments)loPublishArgs);
                }
            }
            else if (poArgument is CLoadReactivateArgs)
            {
                //reactivate publish retenton archive object
                meObjectStatus = ObjectStatus.osActive;
                // Marking the label dirty lets the following Update run instead of returning at
                // its IsDirty check.
                meEditFlag = meEditFlag | EditObjFlags.efIsDirty;
            }
        }


        /// <summary>
        /// Soft delete inside one transaction. It deactivates the policy's trigger row, sets
        /// MarkForDeletion and ModifiedDate on the label row, logs action code 3 and commits. The
        /// label row itself is kept.
        /// </summary>
        void dmsHelper.IPersistData.Delete()
        {
            // System-defined labels are refused with error 8508 before any transaction starts.
            if (mbIsSystemDefined)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_SYSTEM_DEFINED_RETENTION_LABEL, "CRetentionLabel:IPersistData_Delete");
                return;
            }

            renvevex.CPassThroughQuery loQuery = new renvevex.CPassThroughQuery();

            moPersistCtx.BeginTrans();
            // Callout-based policies keep their trigger in tblCalloutSubscription, and all others
            // in tblSchedule. The row keyed by the policy OID is set inactive, not removed.
            if (moDisposalPolicy.DisposalType == DisposalTypeEnum.dtCalloutBasedDisposal)
            {
                loQuery.SQL = "UPDATE tblCalloutSubscription SET IsActive = " +
                              moPersistCtx.Adaptor().DBBool(false) +
                              " WHERE CalloutSubscriptionID = " +
                              moDisposalPolicy.OID.ToString();
            }
            else
            {
                loQuery.SQL = "UPDATE tblSchedule SET IsActive = " +
                              moPersistCtx.Adaptor().DBBool(false) +
                              " WHERE ScheduleID = " +
                              moDisposalPolicy.OID.ToString();
            }
            moPersistCtx.ExecuteNonQuery(loQuery);

            loQuery.SQL = "UPDATE tblRetentionLabel SET MarkForDeletion = " +
                          moPersistCtx.Adaptor().DBBool(true) +
                          ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) +
                          " WHERE RetentionLabelID = " +
                          mlOID.ToString();
            moPersistCtx.ExecuteNonQuery(loQuery);

            // The in-memory flag follows the database update, so MarkForDeletion reads true
            // without a reload.
            mbMarkForDeletion = true;

            // Generate replica info.
            if(mbIsReplica)
            {
                // A replica delete logs nothing and clears the replica flag. A local delete
                // records action code 3 with the current UTC time.
                mbIsReplica = false;
            }
            else
            {
                
                modAuditTrail.UpdateReplicationLog(moPersistCtx, 57, mlOID.ToString(), 3, modDateTime.UTCNow(),(int)meEditFlag);
            }

            // Status becomes osDeleted only after the commit call returns.
            moPersistCtx.EndTrans(TransactionEnum.teCommitTrans);
            meObjectStatus = ObjectStatus.osDeleted;
        }

        /// <summary>
        /// Saves a new label. It returns at once when IsDirty is exactly 0, recomputes the scope
        /// and optionally validates. Then, in one transaction, it inserts the policy, allocates or
        /// reuses the label ID, writes the row and logs it. Afterwards the audit proxies are filled
        /// from the context and all dirty flags are cleared.
        /// </summary>
        void dmsHelper.IPersistData.Insert(bool pbValidate)
        {
            string sNewID = string.Empty;
            DateTime tuCreatedDate = DateTime.FromOADate(0);

            if (((IPersistData)this).IsDirty == 0/*false*/)
            {
                return;
            }

            // The scope must be recomputed before validation and the INSERT, so the stored
            // LabelScope matches any policy assigned since the last load.
            ResetLabelScope();
            // A failed validation returns before BeginTrans, so no transaction is left open and
            // the object stays dirty.
            if (pbValidate && ((IPersistData)this).Validate()==false)
            {
                return;
            }

            renvevex.CPassThroughQuery loQuery = new renvevex.CPassThroughQuery();
            moPersistCtx.BeginTrans();

            // Insert Disposal policy object
            IPersistData policy = (IPersistData)moDisposalPolicy;
            // The policy is inserted first, with its own validation off because Validate above
            // already checked it when pbValidate was true. The label row needs the policy's OID
            // and JobMetadata OID.
            policy.PersistContext = moPersistCtx;
            policy.Insert(false);

            //get from autovalue
            if (mbIsReplica == false)
            {
                //normal insert,generate new ID and creation dates normally
                CAutoValueGenerator loAuto = new CAutoValueGenerator();
                // A normal insert takes the next ID for type code 57 from CAutoValueGenerator and
                // stamps the current UTC time. A replica insert keeps the OID and CreatedDate read
                // from the replica row.
                sNewID = loAuto.GetNextID(moPersistCtx, 57);
                tuCreatedDate = modDateTime.UTCNow();
            }
            else
            {
                //insert from replica, use the OID value set when loaded from replica stream.
                sNewID = mlOID.ToString();
                tuCreatedDate = mtCreatedDate; //created date is also taken from replica stream.

            }
            // Values are appended in exactly the order of this column list, 34 in all. Adding or
            // moving a column means changing both places together.
            loQuery.SQL = "INSERT INTO tblRetentionLabel (RetentionLabelID,DisplayName,Description,DBGUID,EntityType,EntityTypeCode,EntityTypeCodeName,IsSystemDefined,CreatorID,OwnerID,OwningGroupID,ModifiedByUserID,CreatedDate,ModifiedDate,TriggerType,LabelScope,LabelExpiryType,LabelActivationDate,LabelExpiryDate,ActivationLimit,ActivationCount,IsPublished,PublishedDate,MarkForDeletion,JobMetadataID,CalloutSubscriptionID,ScheduleID,RetentionInterval,RetentionIntervalType,ArchiveInterval,ArchiveIntervalType,DeleteInterval,DeleteIntervalType,SecurityLabelID) VALUES (";
            loQuery.SQL = loQuery.SQL + sNewID;
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(moDisposalPolicy.DBGUID, false, 255);
            loQuery.SQL = loQuery.SQL + "," + ((int)moDisposalPolicy.EntityType).ToString();
            loQuery.SQL = loQuery.SQL + "," + moDisposalPolicy.EntityTypeCode.ToString();
            // EntityTypeCodeName is always written as NULL.
            loQuery.SQL = loQuery.SQL + ",NULL";
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined);
            // CreatorID and ModifiedByUserID take the audit user ID, OwnerID takes the plain user
            // ID, and OwningGroupID takes the primary group ID, all from the context.
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.UserAuditID.ToString();
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.UserID.ToString();
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.PrimaryGroupID.ToString();
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.UserAuditID.ToString();
            // The same timestamp fills both CreatedDate and ModifiedDate, so a new row starts with
            // the two equal.
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(tuCreatedDate);
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(tuCreatedDate);
            loQuery.SQL = loQuery.SQL + "," + ((int)moDisposalPolicy.DisposalType).ToString();
            loQuery.SQL = loQuery.SQL + "," + ((int)meLabelScope).ToString(); ;
            // The validity object must be set here. Its expiry type, both dates and activation
            // limit are written for every expiry type.
            loQuery.SQL = loQuery.SQL + "," + ((int)moLabellValidity.LabelExpiryType).ToString();
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBDate(moLabellValidity.ActivationDate);
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBDate(moLabellValidity.ExpiryDate);
            loQuery.SQL = loQuery.SQL + "," + moLabellValidity.ActivationLimit.ToString();
            loQuery.SQL = loQuery.SQL + "," + mlActivationCount.ToString();
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBBool(mbIsPublished);
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBDate(mtPublishedDate);
            loQuery.SQL = loQuery.SQL + "," + moPersistCtx.Adaptor().DBBool(mbMarkForDeletion);
            loQuery.SQL = loQuery.SQL + "," + moDisposalPolicy.JobMetadata.OID.ToString();

            // Exactly one of CalloutSubscriptionID and ScheduleID receives the policy OID, and the
            // other gets NULL. Callout-based policies use the first column and every other type
            // the second. Update and Delete use the same split.
            if (moDisposalPolicy.DisposalType == DisposalTypeEnum.dtCalloutBasedDisposal)
            {
                loQuery.SQL = loQuery.SQL + "," + moDisposalPolicy.OID.ToString();
                loQuery.SQL = loQuery.SQL + ",NULL";
            }
            else
            {
                loQuery.SQL = loQuery.SQL + ",NULL";
                loQuery.SQL = loQuery.SQL + "," + moDisposalPolicy.OID.ToString();
            }

            loQuery.SQL = loQuery.SQL + "," + mlRetentionInterval.ToString();
            loQuery.SQL = loQuery.SQL + "," + moRetentionIntervalType.Value.ToString();
            loQuery.SQL = loQuery.SQL + "," + mlArchiveInterval.ToString();
            loQuery.SQL = loQuery.SQL + "," + moArchiveIntervalType.Value.ToString();
            loQuery.SQL = loQuery.SQL + "," + mlDeleteInterval.ToString();
            loQuery.SQL = loQuery.SQL + "," + moDeleteIntervalType.Value.ToString();
            // The final NULL is SecurityLabelID.
            loQuery.SQL = loQuery.SQL + ",NULL";

            loQuery.SQL = loQuery.SQL + ")";

            moPersistCtx.ExecuteNonQuery(loQuery);

            if (mbIsReplica == false)
            {
                //normal insert
                //get new ID and the created dates from the AutoValue generator
                mlOID = Convert.ToInt32(sNewID);
                mtCreatedDate = tuCreatedDate;
                mtModifiedDate = tuCreatedDate;

                // The constructor normally creates these proxies; these checks only recreate any
                // that are null before they are filled from the context.
                if (moOwner == null)
                    moOwner = new CSecurityObjectProxy();
                if (moOwningGroup == null)
                    moOwningGroup = new CSecurityObjectProxy();
                if (moCreator == null)
                    moCreator = new CSecurityObjectProxy();
                if (moModifiedBy == null)
                    moModifiedBy = new CSecurityObjectProxy();

                moOwner.ID = moPersistCtx.UserID;
                moOwner.Name = moPersistCtx.UserName;
                moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;

                moCreator.ID = moPersistCtx.UserAuditID;
                moCreator.Name = moPersistCtx.UserName;
                moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

                moModifiedBy.ID = moPersistCtx.UserAuditID;
                moModifiedBy.Name = moPersistCtx.UserName;
                moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

                moOwningGroup.ID = moPersistCtx.PrimaryGroupID;
                moOwningGroup.Name = moPersistCtx.PrimaryGroupName;
                moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;

                // Action code 1 marks an insert in the replication log. The edit flags are passed
                // before ResetDirty below clears them.
                modAuditTrail.UpdateReplicationLog(moPersistCtx, 57, mlOID.ToString(), 1, tuCreatedDate,(int)meEditFlag);
            }
            else
            {
                //duplicate or version copy
                mbIsReplica = false;
            }
            moPersistCtx.EndTrans(TransactionEnum.teCommitTrans);
            TakeDisposalPolicySnapshot();

            ((IPersistData)this).ResetDirty();
            meObjectStatus = ObjectStatus.osActive;
        }

        /// <summary>
        /// Saves changes to an existing label. It returns when nothing is dirty; otherwise, in one
        /// transaction, it recomputes the scope, refreshes the policy with the Load snapshot and
        /// optionally validates, aborting on failure. It then saves the policy, rewrites the label
        /// row, removes a replaced trigger row when needed, logs the change and commits.
        /// </summary>
        void dmsHelper.IPersistData.Update(bool pbValidate)
        {
            DateTime tuDateModified = DateTime.FromOADate(0);
            if (((IPersistData)this).IsDirty == 0/*false*/)
            {
                return;
            }

            // Unlike in Insert, the transaction opens before validation, so the failure path below
            // must abort it explicitly.
            moPersistCtx.BeginTrans();

            ResetLabelScope();
            // Must run after ResetLabelScope and before the policy is validated and saved, so the
            // policy receives the trigger snapshot from the last Load.
            UpdateDisposalPolicyObject();

            if (pbValidate && ((IPersistData)this).Validate()==false)
            {
                moPersistCtx.EndTrans(TransactionEnum.teAbortTrans);
                return;
            }

            // A replica update keeps the ModifiedDate read from the replica row; a local update
            // uses the current UTC time.
            if (mbIsReplica == false)
            {
                tuDateModified = modDateTime.UTCNow();
            }
            else
            {
                tuDateModified = mtModifiedDate;
            }

            IPersistData policy = (IPersistData)moDisposalPolicy;
            policy.PersistContext = moPersistCtx;
            // The policy is saved before the label row, with its own validation off, so the OID
            // and JobMetadata OID used below are current.
            policy.Update(false);

            renvevex.CPassThroughQuery loQuery = new CPassThroughQuery();
            // Rewrites the row keyed by mlOID. CreatedDate, CreatorID, OwnerID, OwningGroupID,
            // ActivationCount, the publish and deletion columns and SecurityLabelID are left as
            // they are.
            loQuery.SQL = "UPDATE tblRetentionLabel SET ";
            loQuery.SQL = loQuery.SQL + "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(tuDateModified);
            loQuery.SQL = loQuery.SQL + ",ModifiedByUserID = " + moPersistCtx.UserAuditID.ToString();
            loQuery.SQL = loQuery.SQL + ",DisplayName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
            loQuery.SQL = loQuery.SQL + ",Description = " + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);
            loQuery.SQL = loQuery.SQL + ",DBGUID = " + moPersistCtx.Adaptor().DBStringW(moDisposalPolicy.DBGUID, false, 32);
            loQuery.SQL = loQuery.SQL + ",EntityType = " + ((int)moDisposalPolicy.EntityType).ToString();
            loQuery.SQL = loQuery.SQL + ",EntityTypeCode = " + moDisposalPolicy.EntityTypeCode.ToString();
            loQuery.SQL = loQuery.SQL + ",EntityTypeCodeName = NULL";
            loQuery.SQL = loQuery.SQL + ",IsSystemDefined = " + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined);
            loQuery.SQL = loQuery.SQL + ",TriggerType = " + ((int)moDisposalPolicy.DisposalType).ToString();
            loQuery.SQL = loQuery.SQL + ",LabelScope = " + ((int)meLabelScope).ToString(); ;
            loQuery.SQL = loQuery.SQL + ",LabelExpiryType = " + ((int)moLabellValidity.LabelExpiryType).ToString();
            loQuery.SQL = loQuery.SQL + ",LabelActivationDate = " + moPersistCtx.Adaptor().DBDate(moLabellValidity.ActivationDate);
            loQuery.SQL = loQuery.SQL + ",LabelExpiryDate = " + moPersistCtx.Adaptor().DBDate(moLabellValidity.ExpiryDate);
            loQuery.SQL = loQuery.SQL + ",ActivationLimit = " + moLabellValidity.ActivationLimit.ToString();

            loQuery.SQL = loQuery.SQL + ",JobMetadataID = " + moDisposalPolicy.JobMetadata.OID.ToString();
            loQuery.SQL = loQuery.SQL + ",RetentionInterval = " + mlRetentionInterval.ToString();
            loQuery.SQL = loQuery.SQL + ",RetentionIntervalType = " + moRetentionIntervalType.Value.ToString();
            loQuery.SQL = loQuery.SQL + ",ArchiveInterval = " + mlArchiveInterval.ToString();
            loQuery.SQL = loQuery.SQL + ",ArchiveIntervalType = " + moArchiveIntervalType.Value.ToString();
            loQuery.SQL = loQuery.SQL + ",DeleteInterval = " + mlDeleteInterval.ToString();
            loQuery.SQL = loQuery.SQL + ",DeleteIntervalType = " + moDeleteIntervalType.Value.ToString();

            if (moDisposalPolicy.DisposalType == DisposalTypeEnum.dtCalloutBasedDisposal)
            {
                loQuery.SQL = loQuery.SQL + ",CalloutSubscriptionID = " + moDisposalPolicy.OID.ToString();
                loQuery.SQL = loQuery.SQL + ",ScheduleID = NULL";
            }
            else
            {
                loQuery.SQL = loQuery.SQL + ",CalloutSubscriptionID = NULL";
                loQuery.SQL = loQuery.SQL + ",ScheduleID = " + moDisposalPolicy.OID.ToString();
            }

            loQuery.SQL = loQuery.SQL + " WHERE RetentionLabelID = " + mlOID.ToString();
            moPersistCtx.ExecuteNonQuery(loQuery);

            // Cleanup of the previous trigger runs only when three things hold: both
            // efDisposalPolicyChange bits (1 and 4) are set, the disposal type differs from the
            // one recorded at Load, and the trigger ID or trigger type differs too.
            if ((meEditFlag & EditObjFlags.efDisposalPolicyChange) == EditObjFlags.efDisposalPolicyChange)
            {
                if (moCurrentDisposalPolicy.DisposalPolicyType != moDisposalPolicy.DisposalType)
                {
                    if (moCurrentDisposalPolicy.TriggerID != moDisposalPolicy.Trigger.OID || moCurrentDisposalPolicy.TriggerType != (int)moDisposalPolicy.Trigger.TriggerType)
                    {
                        // Snapshot trigger type 2 removes the old tblSchedule row, and type 1
                        // removes the old tblCalloutSubscription row. Example: a label loaded with
                        // a schedule trigger (type 2, ID 40) and switched to a callout policy
                        // issues DELETE FROM tblSchedule WHERE ScheduleID = 40.
                        if (moCurrentDisposalPolicy.TriggerType == 2) //scheduler based objects
                        {
                            loQuery.SQL = "DELETE FROM tblSchedule WHERE ScheduleID = " + moCurrentDisposalPolicy.TriggerID.ToString();
                        }
                        else if (moCurrentDisposalPolicy.TriggerType == 1)
                        {
                            loQuery.SQL = "DELETE FROM tblCalloutSubscription WHERE CalloutSubscriptionID = " + moCurrentDisposalPolicy.TriggerID.ToString();
                        }

                        
                        //perform delete query
                        moPersistCtx.ExecuteNonQuery(loQuery);

                    }
                }
            }

            // A local update stamps ModifiedDate and ModifiedBy from the context and logs action
            // code 2. A replica update does neither and clears the replica flag.
            if (mbIsReplica == false)
            {
                //normal update
                mtModifiedDate = tuDateModified;

                moModifiedBy.ID = moPersistCtx.UserAuditID;
                moModifiedBy.Name = moPersistCtx.UserName;
                moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

                modAuditTrail.UpdateReplicationLog(moPersistCtx, 57, mlOID.ToString(), 2, tuDateModified,(int)meEditFlag);
            }
            else
            {
                //replication update
                mbIsReplica = false;
            }
            // ResetDirty runs after the commit and also clears the policy's dirty state and the
            // scope and policy-change bits.
            moPersistCtx.EndTrans(TransactionEnum.teCommitTrans);
            TakeDisposalPolicySnapshot();

            ((IPersistData)this).ResetDirty();
            meObjectStatus = ObjectStatus.osActive;
        }
        /// <summary>
        /// Checks run in order and stop at the first failure, each raising its own error number: a
        /// non-empty name, a unique name, a policy that is present and valid, then the rules for
        /// the validity type. The name query and the policy check both use moPersistCtx, so the
        /// context must be set.
        /// </summary>
        bool dmsHelper.IPersistData.Validate()
        {
            if (msName == null || msName == "")
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_RL_NAME_NOTSET, "CRetentionLabel:IPersistData_Validate");
                return false;
            }

            renvevex.CPassThroughQuery loQuery = new renvevex.CPassThroughQuery();
            // The uniqueness check ignores this label's own row and labels already marked for
            // deletion. A new label (OID 0) is compared with every live label whose ID is not 0.
            loQuery.SQL = "SELECT 1 FROM tblRetentionLabel WHERE RetentionLabelID <> " + mlOID.ToString() + " AND DisplayName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255) + " AND MarkForDeletion = " + moPersistCtx.Adaptor().DBBool(false);
            // A name clash makes the query return 1; any count above zero raises 8509 with the
            // name that clashed.
            int liCount = Convert.ToInt32(moPersistCtx.ExecuteScalar(loQuery, "0"));
            if (liCount >0)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_RL, "CRetentionLabel:IPersistData_Validate", msName);
                return false;
            }

            // A missing policy raises 8522. Otherwise the policy gets the context and validates
            // itself; if it fails, this returns false without raising an error here.
            if (moDisposalPolicy == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_DISPOSALPOLICY_NOTSET, "CRetentionLabel:IPersistData_Validate");
                return false;
            }
            IPersistData policy = (IPersistData)moDisposalPolicy;
            policy.PersistContext = moPersistCtx;
            if (policy.Validate() == false)
            {
                return false;
            }

            IChangeTracker loRecord = null;
            // Date-based validity needs activation strictly before expiry, so equal dates fail
            // with 8528. The validity object must also implement IChangeTracker for the cast
            // below.
            if (moLabellValidity.LabelExpiryType == ExpiryTypeEnum.leDateBased)
            {                
                if (moLabellValidity.ActivationDate >= moLabellValidity.ExpiryDate)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACTIVATIONDATE_CANNOT_BE_LESSTHAN_EXPIRYDATE, "CRetentionLabel:IPersistData_Validate");
                    return false;
                }

                loRecord = (IChangeTracker)moLabellValidity;

                // The remaining expiry checks apply only to labels not yet loaded or inserted
                // (status osEmpty). The expiry date must appear in the validity object's change
                // log (8529), and it must not be earlier than the local DateTime.Now (8514).
                if (this.meObjectStatus == ObjectStatus.osEmpty)
                {
                    if (!loRecord.GetChangeLog.Exist("LabelExpiryDate"))
                    {
                        if (this.meObjectStatus == ObjectStatus.osEmpty || (this.meEditFlag & EditObjFlags.efLableValidityTypeChanged) == EditObjFlags.efLableValidityTypeChanged)
                        {
                            modErrorHandling.RaiseError(modErrorNumbers.ERR_EXPIRYDATE_NOTSET, "CRetentionLabel:IPersistData_Validate");
                            return false;
                        }
                    }

                    if (loRecord.GetChangeLog.Exist("LabelExpiryDate"))
                    {
                        if (moLabellValidity.ExpiryDate < DateTime.Now)
                        {
                            modErrorHandling.RaiseError(modErrorNumbers.ERR_EXPIRYDATE_CANNOT_BE_LESSTHAN_TODAYS_DATE, "CRetentionLabel:IPersistData_Validate");
                            return false;
                        }
                    }
                }
            }
            else if (moLabellValidity.LabelExpiryType == ExpiryTypeEnum.leActivationBased)
            {
                // Activation-based validity needs a limit of at least 1; 0 or a negative value
                // raises 8515. Never-expiring validity has no extra checks.
                if (moLabellValidity.ActivationLimit <= 0)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_LABEL_ACTIVATION_LIMIT, "CRetentionLabel:IPersistData_Validate");
                    return false;
                }
            }
            return true;
        }
        #endregion IPersistData Interface Implementation
    }

}
