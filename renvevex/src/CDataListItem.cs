/*
 * Maps one row of a schema-driven table onto an object and writes it back with SQL built in the
 * class. Load takes a series of argument objects. A schema argument first records which physical
 * columns hold the system fields and builds a typed value for each custom column. A dataset
 * argument then fills those values from a DataRow, and the remaining argument types only change
 * hold, vital or status fields in memory. Insert and Update run auto-generation, then Validate,
 * then one INSERT or UPDATE in a transaction on the persist context. Delete either marks the row
 * for later removal or removes it and clears everything that points at it.
 */
using System;
using dmsHelper;

namespace renvevex
{
   /// <summary>
   /// The DefaultMemberAttribute makes Columns the default member, so late-bound callers that index
   /// the object directly reach the column list. Instances can be reused: IObjectContext.Reset
   /// returns one to the unsaved state with status 0 and OID 0 and keeps the schema-derived column
   /// set.
   /// </summary>
   [System.Reflection.DefaultMember("Columns")]
   public class CDataListItem : dmsHelper.IPersistData, IEntity, IObjectContext, IChangeTracker
   {
      /// <summary>
      /// Holds the physical column name of each system field for the current schema. LoadSchema
      /// fills it from field metadata, and every DataRow lookup and generated SQL statement in this
      /// class reads it, so LoadSchema must run before any load or save.
      /// </summary>
      private struct LookupString
      {
         public string PrimaryKey;
         public string PrimaryNameKey;
         public string CreatedDate;
         public string ModifiedDate;
         public string Owner;
         public string OwningGroup;
         public string Creator;
         public string Editor;
         public string SecurityLabel;
         public string RecordSeries;
         public string IsInWorkflow;
         public string IsVital;
         public string OnHold;
         public string DataListItemStatus;
         public string MarkForDeletion;
         public string ExpiryDate;
         /// <summary>
         /// Starts every name as an empty string rather than null. Each field has a defined value
         /// before LoadSchema assigns the ones its schema provides, and fields with no matching
         /// schema column keep that value.
         /// </summary>
         public static LookupString CreateInstance()
         {
            return new LookupString() {
               PrimaryKey = string.Empty,
               PrimaryNameKey = string.Empty,
               CreatedDate = string.Empty,
               ModifiedDate = string.Empty,
               Owner = string.Empty,
               OwningGroup = string.Empty,
               Creator = string.Empty,
               Editor = string.Empty,
               SecurityLabel = string.Empty,
               RecordSeries = string.Empty,
               IsInWorkflow = string.Empty,
               IsVital = string.Empty,
               OnHold = string.Empty,
               DataListItemStatus = string.Empty,
               MarkForDeletion = string.Empty,
               ExpiryDate = string.Empty
            };
         }
      } // End Of Structure Definations
      #region Enumerator Implementation
      /// <summary>
      /// Values held in Status.Value and in the status column: 1 for published, 4 for record and 6
      /// for archived. ChangeStatus, ReleaseDataItemOnHold, Insert and Validate compare or write
      /// these literal numbers rather than the enum members.
      /// </summary>
      [System.Flags] 
      public enum DataListStatusEnum
      {
         dsPublish = 1,
         dsRecord = 4,
         dsArchived = 6
      }
      [System.Flags] 
      private enum DataObjValidationCheck
      {
         vcNotSet = 0
      }
      /// <summary>
      /// Bit flags kept in meEditFlag. efIsDirty makes IsDirty report a change even when the edit
      /// monitor has none. efAutoGenValueSet stops SetAutoGenerateFV from running again until
      /// ResetDirty or Reset sets the flags back to efNoChange.
      /// </summary>
      [System.Flags] 
      private enum DataObjEditFlags
      {
         efNoChange = 0,
         efIsDirty = 1,
         efOwnerChanged = 2,
         efAutoGenValueSet = 4
      }
      #endregion

      #region Private Members

      /// <summary>
      /// Set through IPersistData.PersistContext and cast to CDB or IDB for schema, session and
      /// registry access. Insert, Update, Delete, Validate and the link properties all need it set
      /// first.
      /// </summary>
      private dmsHelper.IPersistContext moPersistCtx;

      /// <summary>
      /// Type code of the owning data list, copied from the entity in LoadSchema. It keys the
      /// schema lookups, the link queries and the parent columns matched in tblDocument.
      /// </summary>
      private int mlEntityTypeCode;

      /// <summary>
      /// . Default True
      /// </summary>
      private bool mbIsSecureEntity;

      private string msEntityTypeCodeName = string.Empty;

      /// <summary>
      /// Set in LoadSchema when the entity is linked for associated documents. When it is true,
      /// Delete removes or detaches child documents and Update copies a new display name into them.
      /// </summary>
      private bool mbIsDocAssociated;

      private int mlEntityID;

      /// <summary>
      /// Object status stored as a raw number. It is 0 after construction or Reset and 1 after a
      /// successful load or insert. It is 2 after a physical delete and 3 while the item is held, a
      /// record or archived. Delete ignores 0 and 2, Validate runs its state checks only when the
      /// value is not 0, and the link properties query only when it is 1.
      /// </summary>
      private dmsHelper.ObjectStatus meObjectStatus;

      /// <summary>
      /// . Default efNoChange.
      /// </summary>
      private CDataListItem.DataObjEditFlags meEditFlag;

      /// <summary>
      /// Passed to every column value through CLoadAttributeInitArgs in LoadSchema, so all columns
      /// report into this single monitor, and IsDirty and GetChangeLog read from it.
      /// </summary>
      private CEditMonitor moEditMonitor;

      /// <summary>
      /// Typed values for the custom, non-virtual fields only, keyed by schema name. It is rebuilt
      /// on every LoadSchema call and is null until the first one.
      /// </summary>
      private CFieldValueList moColumns;

      private int mlOID;

      private string msObjectSpaceID = string.Empty;

      private CDataListItem.LookupString mSysColumnLookup = CDataListItem.LookupString.CreateInstance();

      private CSecurityObjectProxy moCreator;

      private CSecurityObjectProxy moOwner;

      private CSecurityObjectProxy moOwningGroup;

      private CSecurityObjectProxy moModifiedBy;

      /// <summary>
      /// FromOADate(0) is the OLE Automation zero date. It serves as the "no value" marker for the
      /// created, modified and expiry dates, and ExpiryDateSet compares against it.
      /// </summary>
      private System.DateTime mtCreatedDate = System.DateTime.FromOADate(0d);

      private System.DateTime mtModifiedDate = System.DateTime.FromOADate(0d);

      private CEntityProxy moSecurityLabel;

      private CEntityProxy moRecordSeries;

      private CEntityLinkList moLinkedTo;
      /// <summary>
      /// Caches filled lazily by LinkedTo and LinkedFrom. InitializeVariables and Reset set them
      /// back to null so the next access queries again.
      /// </summary>
      private CEntityLinkList moLinkedFrom;

      private bool mbIsVital;

      /// <summary>
      /// . Default false
      /// </summary>
      private bool mbIsInWorkflow;
      private bool mbOnHold;

      private CEnumValue moStatus;

      private System.DateTime mtExpiryDate = System.DateTime.FromOADate(0d);

      /// <summary>
      /// Read from the mark-for-deletion column. Delete uses it to choose between marking the row
      /// and removing it, and Validate refuses to save a row that has it set.
      /// </summary>
      private bool mbIsMarkedForDeletion;
      #endregion

      #region Constructor and Destructor

      /// <summary>
      /// Creates the four principal proxies with fixed principal types and sets the status value to
      /// 1, the published value. meEditFlag keeps its default efNoChange. moColumns stays null, so
      /// LoadSchema must be called before the columns are used.
      /// </summary>
      public CDataListItem()
      {
         mbIsSecureEntity = true;
         this.moEditMonitor = new CEditMonitor();
         moCreator = new CSecurityObjectProxy();
         moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
         moOwner = new CSecurityObjectProxy();
         moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
         moOwningGroup = new CSecurityObjectProxy();
         moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
         moModifiedBy = new CSecurityObjectProxy();
         moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
         moStatus = new CEnumValue();
         moStatus.Value = 1;
         moStatus.Label = null;
         this.mlOID = 0;
         this.meObjectStatus = (dmsHelper.ObjectStatus)0;
         mtCreatedDate = System.DateTime.FromOADate(0d);
         mtModifiedDate = System.DateTime.FromOADate(0d);
      }

      /// <summary>
      /// Clears per-row state before LoadFromDataset fills it. It drops the cached links, clears
      /// the dirty flag and change log, sets the four principal IDs to 1, and returns the status
      /// and dates to their starting values. It writes through the existing proxy objects, so it
      /// relies on them being present.
      /// </summary>
      private void InitializeVariables()
      {
         moLinkedTo = null;
         moLinkedFrom = null;
         this.moEditMonitor.ResetDirtyFlag();
         this.moEditMonitor.ChangeLog.Clear();
         this.mlOID = 0;
         this.moCreator.ID = 1;
         this.moOwner.ID = 1;
         this.moOwningGroup.ID = 1;
         this.moModifiedBy.ID = 1;
         this.meObjectStatus = (dmsHelper.ObjectStatus)0;
         moStatus.Value = 1;
         moStatus.Label = null;
         mtCreatedDate = System.DateTime.FromOADate(0d);
         mtModifiedDate = System.DateTime.FromOADate(0d);
      }

      #endregion

      #region Public Properties

      /// <summary>
      /// Returns the live status object, whose Value is 1, 4 or 6 as set by loads and by the state
      /// handlers.
      /// </summary>
      public CEnumValue Status
      {
         get
         {
            return this.moStatus;
         }
      }

      /// <summary>
      /// . RO Default false
      /// </summary>
      public bool IsVital
      {
         get
         {
            return this.mbIsVital;
         }
      }

      /// <summary>
      /// . RO Default false
      /// </summary>
      public bool IsInWorkflow
      {
         get
         {
            return this.mbIsInWorkflow;
         }
      }

      /// <summary>
      /// . RO Default false
      /// </summary>
      public bool OnHold
      {
         get
         {
            return this.mbOnHold;
         }
      }

      /// <summary>
      /// .RO
      /// </summary>
      public System.DateTime CreatedDate
      {
         get
         {
            return this.mtCreatedDate;
         }
      }

      /// <summary>
      /// .RO
      /// </summary>
      public System.DateTime ModifiedDate
      {
         get
         {
            return this.mtModifiedDate;
         }
      }

      /// <summary>
      /// .RO
      /// </summary>
      public CSecurityObjectProxy ModifiedBy
      {
         get
         {
            return this.moModifiedBy;
         }
      }

      /// <summary>
      /// .RO
      /// </summary>
      public CSecurityObjectProxy Owner
      {
         get
         {
            return this.moOwner;
         }
      }

      /// <summary>
      /// .RO
      /// </summary>
      public CSecurityObjectProxy Creator
      {
         get
         {
            return this.moCreator;
         }
      }

      /// <summary>
      /// .RO
      /// </summary>
      public CSecurityObjectProxy OwningGroup
      {
         get
         {
            return this.moOwningGroup;
         }
      }

      /// <summary>
      /// .RO
      /// </summary>
      public CEntityProxy SecurityLabel
      {
         get
         {
            return this.moSecurityLabel;
         }
      }

      /// <summary>
      /// True when the expiry date differs from the zero date. A freshly built item gives false,
      /// and a row loaded with an expiry date gives true. Delete uses it to choose between
      /// immediate removal and the recycle bin retention check.
      /// </summary>
      public bool ExpiryDateSet
      {
         get
         {
            bool ret = false;
            if (mtExpiryDate != System.DateTime.FromOADate(0d)) { ret = true; }
            return ret;
         }
      }

      /// <summary>
      /// The setter changes only the in-memory value. Insert and Update do not write this field.
      /// Delete writes today's date as the expiry only when ExpiryDateSet is false.
      /// </summary>
      public System.DateTime ExpiryDate
      {
         get
         {
            return mtExpiryDate;
         }
         set
         {
            mtExpiryDate = value;
         }
      }

      public bool IsMarkedForDeletion
      {
         get
         {
            return mbIsMarkedForDeletion;
         }
      }

      public bool HasAssociatedDocuments
      {
         get
         {
            return this.mbIsDocAssociated;
         }
      }

      /// <summary>
      /// .RO
      /// </summary>
      public CEntityProxy RecordSeries
      {
         get
         {
            return this.moRecordSeries;
         }
      }

      /// <summary>
      /// . Default 0
      /// </summary>
      public int OID
      {
         get
         {
            return this.mlOID;
         }
      }

      public CFieldValueList Columns
      {
         get
         {
            return this.moColumns;
         }
      }

      /// <summary>
      /// Asks CEntityLinkManager on first access and caches the result, but only while the object
      /// status is 1. For a new, deleted or restricted item it returns whatever is cached, which is
      /// null after a load or Reset.
      /// </summary>
      public CEntityLinkList LinkedTo
      {
         get
         {
            if (this.moLinkedTo == null && this.meObjectStatus == (dmsHelper.ObjectStatus)1)
            {
               CEntityLinkManager oLkMgr = new CEntityLinkManager();
               oLkMgr.DB = (IDB)this.moPersistCtx;
               this.moLinkedTo = oLkMgr.LinkedTo(this.mlEntityTypeCode, this.mlOID);
            }
            return this.moLinkedTo;
         }
      }

      /// <summary>
      /// Works the same way as LinkedTo, in the other link direction. Its cache is cleared by
      /// InitializeVariables and Reset but not by the explicit clear at the end of LoadFromDataset.
      /// </summary>
      public CEntityLinkList LinkedFrom
      {
         get
         {
            if (this.moLinkedFrom == null && this.meObjectStatus == (dmsHelper.ObjectStatus)1)
            {
               CEntityLinkManager oLkMgr = new CEntityLinkManager();
               oLkMgr.DB = (IDB)this.moPersistCtx;
               this.moLinkedFrom = oLkMgr.LinkedFrom(this.mlEntityTypeCode, this.mlOID);
            }
            return this.moLinkedFrom;
         }
      }

      /// <summary>
      /// Exposes the edit monitor's change log. LoadSchema, InitializeVariables and Reset clear it.
      /// ResetDirty only calls ResetDirtyFlag and does not clear the log itself.
      /// </summary>
      public CAttributeChangeList GetChangeLog
      {
         get
         {
            return this.moEditMonitor.ChangeLog;
         }
      }
      #endregion Public Properties

      #region Private Methods
      /// <summary>
      /// Clears the hold flag in memory only. An item whose status value is 4 or 6 keeps object
      /// status 3, so it stays locked against edits. Any other item returns to status 1; for
      /// example, a held item with Status.Value 1 ends with status 1.
      /// </summary>
      private void ReleaseDataItemOnHold(CLoadReleaseOnHoldArgs poArg)
      {
         this.mbOnHold = false;
         if (Convert.ToDouble(moStatus.Value) == 4.0 || Convert.ToDouble(moStatus.Value) == 6.0)
         {
            this.meObjectStatus = (dmsHelper.ObjectStatus)3;
            return;
         }
         this.meObjectStatus = (dmsHelper.ObjectStatus)1;
      }

      /// <summary>
      /// Marks the item held and sets object status 3. The record series proxy is dropped, so
      /// RecordSeries reads null until the next LoadFromDataset rebuilds it from the row.
      /// </summary>
      private void DataItemOnHoldDetails(CLoadPutOnHoldArgs poArg)
      {
         this.mbOnHold = true;
         this.moRecordSeries = null;
         this.meObjectStatus = (dmsHelper.ObjectStatus)3;
      }

      /// <summary>
      /// Clears the vital flag in memory and drops the record series proxy, as the hold handler
      /// does. Nothing is written to the database here.
      /// </summary>
      private void UnMarkAsVital(CLoadUnmarkAsVitalArgs poArg)
      {
         this.mbIsVital = false;
         this.moRecordSeries = null;
      }

      /// <summary>
      /// Sets the vital flag in memory. Delete checks this flag and raises error 8535 while it is
      /// set.
      /// </summary>
      private void MarkAsVital(CLoadMarkAsVitalArgs poArg)
      {
         this.mbIsVital = true;
         this.moRecordSeries = null;
      }

      /// <summary>
      /// Copies the new status value and label from the argument and sets object status 3, which
      /// locks the item like a held one.
      /// </summary>
      private void MarkAsRecord(CLoadMarkAsRecordArgs poArg)
      {
         this.moStatus.Value = poArg.State;
         this.moStatus.Label = poArg.StateLabel;
         this.meObjectStatus = (dmsHelper.ObjectStatus)3;
      }

      /// <summary>
      /// Copies the status value and label from the argument, as MarkAsRecord does, but sets object
      /// status 1 so the item can be edited and its links loaded again.
      /// </summary>
      private void RestoreDataItem(CLoadRestoreItemArgs poArg)
      {
         this.moStatus.Value = poArg.State;
         this.moStatus.Label = poArg.StateLabel;
         this.meObjectStatus = (dmsHelper.ObjectStatus)1;
      }

      /// <summary>
      /// Maps a document state onto the list status. Archived becomes 6 and record becomes 4, both
      /// with object status 3. Checked-in becomes 1 with object status 1. Any other state leaves
      /// the item unchanged.
      /// </summary>
      private void ChangeStatus(CLoadDocStateArgs poArg)
      {
         if (poArg.State == DocumentStateEnum.csArchived)
         {
            this.moStatus.Value = 6;
            this.moStatus.Label = poArg.DocStateLabel;
            this.meObjectStatus = (dmsHelper.ObjectStatus)3;
            return;
         }
         if (poArg.State == DocumentStateEnum.csRecord)
         {
            this.moStatus.Value = 4;
            this.moStatus.Label = poArg.DocStateLabel;
            this.meObjectStatus = (dmsHelper.ObjectStatus)3;
            return;
         }
         if (poArg.State == DocumentStateEnum.csCheckedIn)
         {
            this.moStatus.Value = 1;
            this.moStatus.Label = poArg.DocStateLabel;
            this.meObjectStatus = (dmsHelper.ObjectStatus)1;
         }
      }

      /// <summary>
      /// Fills the item from one DataRow whose columns are named by mSysColumnLookup and by each
      /// column's SchemaName. LoadSchema must therefore have run for the same entity first. The
      /// method ends with the dirty flags cleared and status 1.
      /// </summary>
      private void LoadFromDataset(CLoadFromDataset poArgument)
      {
         InitializeVariables();
         System.Data.DataRow row = poArgument.Fields;

         // The primary key column must hold a value, because Convert.ToInt32 throws
         // InvalidCastException on DBNull. The same applies to the principal ID, status and flag
         // columns below.
         this.mlOID = Convert.ToInt32(row[this.mSysColumnLookup.PrimaryKey]);

         // For an unsecured entity the principal and label proxies become null, so Owner, Creator,
         // OwningGroup, ModifiedBy and SecurityLabel read null afterwards.
         if (mbIsSecureEntity == false)
         {
            moOwner = null;
            moOwningGroup = null;
            moCreator = null;
            moModifiedBy = null;
            moSecurityLabel = null;
         }
         else
         {
            // An earlier load of an unsecured entity may have nulled the proxies, so they are
            // recreated before their fields are written.
            if (moOwner == null) { moOwner = new CSecurityObjectProxy(); }
            if (moOwningGroup == null) { moOwningGroup = new CSecurityObjectProxy(); }
            if (moCreator == null) { moCreator = new CSecurityObjectProxy(); }
            if (moModifiedBy == null) { moModifiedBy = new CSecurityObjectProxy(); }
            moCreator.ID = Convert.ToInt32(row[this.mSysColumnLookup.Creator]);
            // Each principal name comes from a companion column named after the ID column plus
            // "Name". The DataRow indexer returns DBNull rather than null, and DBNull.ToString()
            // gives an empty string, so a null name becomes empty. A companion column missing from
            // the table throws instead.
            moCreator.Name = Convert.ToString((row[this.mSysColumnLookup.Creator + "Name"] == null ? null : (object)(row[this.mSysColumnLookup.Creator + "Name"].ToString())) ?? "");
            moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

            moOwner.ID = Convert.ToInt32(row[this.mSysColumnLookup.Owner]);
            moOwner.Name = Convert.ToString((row[this.mSysColumnLookup.Owner + "Name"] == null ? null : (object)(row[this.mSysColumnLookup.Owner + "Name"].ToString())) ?? "");
            moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;

            moOwningGroup.ID = Convert.ToInt32(row[this.mSysColumnLookup.OwningGroup]);
            moOwningGroup.Name = Convert.ToString((row[this.mSysColumnLookup.OwningGroup + "Name"] == null ? null : (object)(row[this.mSysColumnLookup.OwningGroup + "Name"].ToString())) ?? "");
            moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;

            moModifiedBy.ID = Convert.ToInt32(row[this.mSysColumnLookup.Editor]);
            moModifiedBy.Name = Convert.ToString((row[this.mSysColumnLookup.Editor + "Name"] == null ? null : (object)(row[this.mSysColumnLookup.Editor + "Name"].ToString())) ?? "");
            moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

            // The label proxy is created once with type code 30, the code LoadSchema matches for
            // the label column, and is reused on later loads. A null label column drops the proxy.
            if (row["SecurityLabelID"] != DBNull.Value)
            {
               if (this.moSecurityLabel == null)
               {
                  this.moSecurityLabel = new CEntityProxy();
                  this.moSecurityLabel.EntityTypeCode = 30;
               }
               this.moSecurityLabel.EntityID = Convert.ToInt32(row[this.mSysColumnLookup.SecurityLabel]);
               this.moSecurityLabel.EntityIDName = Convert.ToString((row[this.mSysColumnLookup.SecurityLabel + "Name"] == null ? null : (object)(row[this.mSysColumnLookup.SecurityLabel + "Name"].ToString())) ?? "");
            }
            else
            {
               this.moSecurityLabel = null;
            }
         }

         // Follows the same pattern as the label, with type code 62 matching the record series
         // column. This branch runs for secured and unsecured entities alike.
         if (row["RecordSeriesID"] != DBNull.Value)
         {
            if (moRecordSeries == null)
            {
               moRecordSeries = new CEntityProxy();
               moRecordSeries.EntityTypeCode = 62;
            }
            moRecordSeries.EntityID = Convert.ToInt32(row[this.mSysColumnLookup.RecordSeries]);
            moRecordSeries.EntityIDName = Convert.ToString((row[this.mSysColumnLookup.RecordSeries + "Name"] == null ? null : (object)(row[this.mSysColumnLookup.RecordSeries + "Name"].ToString())) ?? "");
         }
         else
         {
            moRecordSeries = null;
         }

         this.mtCreatedDate = Convert.ToDateTime(row[this.mSysColumnLookup.CreatedDate]);
         this.mtModifiedDate = Convert.ToDateTime(row[this.mSysColumnLookup.ModifiedDate]);
         moStatus.Value = Convert.ToInt32(row[this.mSysColumnLookup.DataListItemStatus]);
         moStatus.Label = Convert.ToString((row[this.mSysColumnLookup.DataListItemStatus + "Name"] == null ? null : (object)(row[this.mSysColumnLookup.DataListItemStatus + "Name"].ToString())) ?? "");
         this.mbIsInWorkflow = Convert.ToBoolean(row[this.mSysColumnLookup.IsInWorkflow]);
         this.mbIsVital = Convert.ToBoolean(row[this.mSysColumnLookup.IsVital]);
         this.mbOnHold = Convert.ToBoolean(row[this.mSysColumnLookup.OnHold]);
         // The expiry date is assigned only when the column holds a value. Otherwise the field
         // keeps the value it already had.
         if (row[this.mSysColumnLookup.ExpiryDate] != DBNull.Value)
         {
            this.mtExpiryDate = Convert.ToDateTime(row[this.mSysColumnLookup.ExpiryDate]);
         }
         this.mbIsMarkedForDeletion = Convert.ToBoolean(row[this.mSysColumnLookup.MarkForDeletion]);

         // One argument object is reused for every column, and only its Value is replaced before
         // each Deserialize call.
         CLoadAttributeArgs oInitArgs = new CLoadAttributeArgs();
         foreach (IFieldValue oAttr in this.moColumns)
         {
            dmsHelper.ISerializable oSerializable = (dmsHelper.ISerializable)oAttr;
            // A lookup column becomes a CEntityProxy built from the ID column and its "Name"
            // companion, and a null ID passes null. Every other type passes the raw column value,
            // with DBNull turned into null.
            if (oAttr.FieldType == DBFieldTypeEnum.ftLookup)
            {
               if (row[oAttr.SchemaName] == DBNull.Value)
               {
                  oInitArgs.Value = null;
                  oSerializable.Deserialize((dmsHelper.IArguments)oInitArgs);
               }
               else
               {
                  CEntityProxy proxy = new CEntityProxy();
                  proxy.EntityID = System.Convert.ToInt32(row[oAttr.SchemaName]);
                  proxy.EntityIDName = Convert.ToString((row[oAttr.SchemaName + "Name"] == null ? null : (object)(row[oAttr.SchemaName + "Name"].ToString())) ?? "");
                  oInitArgs.Value = (object)proxy;
                  oSerializable.Deserialize((dmsHelper.IArguments)oInitArgs);
               }
            }
            else
            {
               oInitArgs.Value = row[oAttr.SchemaName] == DBNull.Value ? (object)null : row[oAttr.SchemaName];
               oSerializable.Deserialize((dmsHelper.IArguments)oInitArgs);
            }
         }

         // The final ResetDirty clears the edit flags and the monitor's dirty flag after the
         // Deserialize calls, so the freshly loaded values are not reported as changes by IsDirty.
         moLinkedTo = null;
         ((dmsHelper.IPersistData)this).ResetDirty();
         meObjectStatus = (dmsHelper.ObjectStatus)1;
      }

      /// <summary>
      /// Reads the entity's field list once and splits it. Non-custom fields are system columns,
      /// and their schema names are recorded in mSysColumnLookup by field type and mask. Each
      /// custom, non-virtual field gets a new typed value object, started with the field metadata
      /// and the shared edit monitor, and is added to a fresh moColumns. Virtual fields, and custom
      /// types without a case, get no column. The method always returns true.
      /// </summary>
      private bool LoadSchema(CLoadEntitySchema poArgument)
      {
         this.moEditMonitor.ChangeLog.Clear();
         this.mlEntityID = poArgument.Entity.OID;
         this.mlEntityTypeCode = poArgument.Entity.EntityTypeCode;
         this.msEntityTypeCodeName = poArgument.Entity.Name;
         this.mbIsSecureEntity = poArgument.Entity.IsSecured;
         this.mbIsDocAssociated = poArgument.Entity.IsLinked(AssociatedEntityLinkMaskEnum.lmAssociatedDocument);
         moColumns = new CFieldValueList();
         CLoadAttributeInitArgs oInitArg = new CLoadAttributeInitArgs();
         oInitArg.EditMonitor = this.moEditMonitor;

         foreach (IField oAttr in poArgument.Entity.Attributes)
         {
            if (!oAttr.IsCustomField)
            {
               switch (oAttr.FieldType)
               {
                  // Among system date fields only the expiry-date mask is recorded. Among
                  // date-time fields only the created and modified masks are recorded.
                  case DBFieldTypeEnum.ftDate:
                     if (((CFieldDate)oAttr).DateTimeTypeMask == DateTimeTypeMaskEnum.dmExpiryDate)
                     {
                        this.mSysColumnLookup.ExpiryDate = oAttr.SchemaName;
                     }
                     break;
                  case DBFieldTypeEnum.ftDateTime:
                  {
                     CFieldDateTime dtfAttr = (CFieldDateTime)oAttr;
                     if (dtfAttr.DateTimeTypeMask == DateTimeTypeMaskEnum.dmCreatedDate)
                     {
                        this.mSysColumnLookup.CreatedDate = oAttr.SchemaName;
                     }
                     else
                     {
                        if (dtfAttr.DateTimeTypeMask == DateTimeTypeMaskEnum.dmModifiedDate)
                        {
                           this.mSysColumnLookup.ModifiedDate = oAttr.SchemaName;
                        }
                     }
                  }
                     break;
                  // System lookups are told apart by the referenced type code: 30 is stored as the
                  // security label column and 62 as the record series column. These are the same
                  // codes given to those proxies in LoadFromDataset.
                  case DBFieldTypeEnum.ftLookup:
   		            CFieldLookup llf = (CFieldLookup)oAttr;
   		            
                     if (llf.ReferencedEntityTypeCode == 30) { this.mSysColumnLookup.SecurityLabel = oAttr.SchemaName; }
                     else if (llf.ReferencedEntityTypeCode == 62) { this.mSysColumnLookup.RecordSeries = oAttr.SchemaName; }
                     break;
                  // The identity field supplies the primary key. If it is also the primary name
                  // key, both names are equal and EntityIDName falls back to the OID.
                  case DBFieldTypeEnum.ftIdentity:
                     if (oAttr.IsPrimaryKey) { this.mSysColumnLookup.PrimaryKey = oAttr.SchemaName; }
                     if (oAttr.IsPrimaryNameKey) { this.mSysColumnLookup.PrimaryNameKey = oAttr.SchemaName; }
                     break;
                  // Any owner field whose mask is not lmOwningGroup is taken as the owner column.
                  case DBFieldTypeEnum.ftOwner:

                     if (((CFieldOwner)oAttr).OwnerTypeMask == OwnerTypeMaskEnum.lmOwningGroup)
                     {
                        this.mSysColumnLookup.OwningGroup = oAttr.SchemaName;
                     }
                     else
                     {
                        this.mSysColumnLookup.Owner = oAttr.SchemaName;
                     }
                     break;

                  case DBFieldTypeEnum.ftCreator:

                     this.mSysColumnLookup.Creator = oAttr.SchemaName;
                     break;

                  case DBFieldTypeEnum.ftEditor:

                     this.mSysColumnLookup.Editor = oAttr.SchemaName;
                     break;

                  case DBFieldTypeEnum.ftEnumerator:
                     this.mSysColumnLookup.DataListItemStatus = oAttr.SchemaName;
                     break;

                  // System yes/no fields are matched by lower-cased schema name, so "IsVital",
                  // "isvital" and "ISVITAL" all map to IsVital. A name other than the four listed
                  // is ignored.
                  case DBFieldTypeEnum.ftYesNo:

                     if (oAttr.SchemaName.ToLower() == "isvital") { this.mSysColumnLookup.IsVital = oAttr.SchemaName; }
                     else if (oAttr.SchemaName.ToLower() == "onhold") { this.mSysColumnLookup.OnHold = oAttr.SchemaName; }
                     else if (oAttr.SchemaName.ToLower() == "isinworkflow") { this.mSysColumnLookup.IsInWorkflow = oAttr.SchemaName; }
                     else if (oAttr.SchemaName.ToLower() == "markfordeletion") { this.mSysColumnLookup.MarkForDeletion = oAttr.SchemaName; }
                     break;
               }
            }
            else
            {
               if (!oAttr.IsVirtual)
               {
                   // The same init argument object goes to every value, with only
                   // AttributeMetadata replaced for each field.
                   oInitArg.AttributeMetadata = oAttr;
                  switch (oAttr.FieldType)
                  {
                     case DBFieldTypeEnum.ftInteger:
                        dmsHelper.ISerializable intVal = (dmsHelper.ISerializable)new CIntegerValue();
                        intVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)intVal, oAttr.SchemaName);
                        // Integer and text custom fields can also set the primary name key. When
                        // several fields qualify, including the identity field, the one that comes
                        // last in the field list wins.
                        if (oAttr.IsPrimaryNameKey) { this.mSysColumnLookup.PrimaryNameKey = oAttr.SchemaName; }
                        break;
                     case DBFieldTypeEnum.ftCurrency:
                        dmsHelper.ISerializable curVal = (dmsHelper.ISerializable)new CCurrencyValue();
                        curVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)curVal, oAttr.SchemaName);
                        break;
                     case DBFieldTypeEnum.ftDouble:
                        dmsHelper.ISerializable dbVal = (dmsHelper.ISerializable)new CDoubleValue();
                        dbVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)dbVal, oAttr.SchemaName);
                        break;
                     case DBFieldTypeEnum.ftDate:
                        dmsHelper.ISerializable dtVal = (dmsHelper.ISerializable)new CDateValue();
                        dtVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)dtVal, oAttr.SchemaName);
                        break;
                     case DBFieldTypeEnum.ftTime:
                        dmsHelper.ISerializable tmVal = (dmsHelper.ISerializable)new CTimeValue();
                        tmVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)tmVal, oAttr.SchemaName);
                        break;
                     case DBFieldTypeEnum.ftDateTime:
                        CFieldDateTime dtTmFd = (CFieldDateTime)oAttr;
                        dmsHelper.ISerializable dtTmVal = (dmsHelper.ISerializable)new CDateTimeValue();
                        dtTmVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)dtTmVal, oAttr.SchemaName);
                        break;
                     case DBFieldTypeEnum.ftYesNo:
                        dmsHelper.ISerializable ynVal = (dmsHelper.ISerializable)new CYesNoValue();
                        ynVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)ynVal, oAttr.SchemaName);
                        break;
                     case DBFieldTypeEnum.ftLookup:
                        CFieldLookup llF = (CFieldLookup)oAttr;
                        dmsHelper.ISerializable llVal = (dmsHelper.ISerializable)new CLookupValue();
                        llVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)llVal, oAttr.SchemaName);
                        break;
                     case DBFieldTypeEnum.ftPicklist:
                        dmsHelper.ISerializable plVal = (dmsHelper.ISerializable)new CPickListValue();
                        plVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)plVal, oAttr.SchemaName);
                        break;
                     case DBFieldTypeEnum.ftBitMask:
                        dmsHelper.ISerializable bmVal = (dmsHelper.ISerializable)new CBitMaskValue();
                        bmVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)bmVal, oAttr.SchemaName);
                        break;
                     case DBFieldTypeEnum.ftSmallText:
                     case DBFieldTypeEnum.ftLargeText:
                        dmsHelper.ISerializable stVal = (dmsHelper.ISerializable)new CStringValue();
                        stVal.Deserialize((dmsHelper.IArguments)oInitArg);
                        this.moColumns.AddColumn((IFieldValue)stVal, oAttr.SchemaName);
                        if (oAttr.IsPrimaryNameKey) { this.mSysColumnLookup.PrimaryNameKey = oAttr.SchemaName; }
                        break;
                  }
               }
            }
         }
         return true;
      }
      #endregion Private Methods

      #region Interface Implementation

      #region IEntity Implementation
      int IEntity.EntityID
      {
         get
         {
            return this.mlOID;
         }
      }

      /// <summary>
      /// Returns the primary name column's text when a separate name column was found, and
      /// otherwise the OID as text. For example, OID 42 with no separate name column gives "42".
      /// </summary>
      string IEntity.EntityIDName
      {
         get
         {
            string sRet = string.Empty;
            if (mSysColumnLookup.PrimaryNameKey != mSysColumnLookup.PrimaryKey)
            { 
               sRet = moColumns[mSysColumnLookup.PrimaryNameKey].ToString;
            }
            else
            {
               sRet = mlOID.ToString();
            }
            return sRet;
         }
      }

      int IEntity.EntityTypeCode
      {
         get
         {
            return this.mlEntityTypeCode;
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
      #endregion IEntity Implementation

      #region PersistData Implementation
      string dmsHelper.IPersistData.ID
      {
         get
         {
           return this.mlOID.ToString();
         }
      }

      /// <summary>
      /// Returns -1 for dirty and 0 for clean. The local efIsDirty flag takes priority, and
      /// otherwise the edit monitor decides. SetAutoGenerateFV sets efIsDirty, so after an Insert
      /// or Update that failed validation the item still reports dirty.
      /// </summary>
      int dmsHelper.IPersistData.IsDirty
      {
         get
         {
          int iRet = 0;
          if ((meEditFlag & CDataListItem.DataObjEditFlags.efIsDirty) == CDataListItem.DataObjEditFlags.efIsDirty)
          {
              iRet = -1;
          }
          else
          {
              iRet = ((moEditMonitor.IsDirty)?-1:0);
          }
          return iRet;
         }
      }

      dmsHelper.IPersistContext dmsHelper.IPersistData.PersistContext
      {
         get
         {
            return this.moPersistCtx;
         }
         set
         {
            this.moPersistCtx = value;
         }
      }

      dmsHelper.ObjectStatus dmsHelper.IPersistData.Status
      {
         get
         {
            return this.meObjectStatus;
         }
      }
      #endregion PersistData Implementation

      #region PersistData IF Implementation

      /// <summary>
      /// Deletes in two stages. The first call on an unmarked row only marks it and stamps an
      /// expiry date. A later call on a marked row removes it for good, unless the recycle bin
      /// retention has not yet run out. Held and vital items raise an error, and items with status
      /// 0 or 2 are ignored. The work runs inside one transaction on the persist context.
      /// </summary>
      void dmsHelper.IPersistData.Delete()
      {
         int lRecordsAffected = 0;
         int lDelCount = 0;
         bool bForceDelete = false;

         if (meObjectStatus == (dmsHelper.ObjectStatus)2 || meObjectStatus == (dmsHelper.ObjectStatus)0) { return; }
         if (mbOnHold) { modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_DATALISTITEM_ONHOLD, "CDocObject:IPersistData_Delete ", new string[] { msEntityTypeCodeName }); return; }
         if (mbIsVital) { modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_DATALISTITEM_ISVITAL, "CDocObject:IPersistData_Delete ", new string[] { msEntityTypeCodeName }); return; }
         // This one query object is reused for every SQL statement below, with only its SQL text
         // replaced.
         CPassThroughQuery oQuery = new CPassThroughQuery();
         moPersistCtx.BeginTrans();

         CQueryManager oQM = new CQueryManager();
         oQM.DB = (CDB)moPersistCtx;
         CEntity oRelEntity = oQM.DB.Schema.Entities.GetEntityByTypeCode(this.mlEntityTypeCode);

         // Before we delete check if the item is linked to some other entity which should stop deletion

         foreach (CRelationship oRel in oRelEntity.Relationship)
         {
            // Only restricted links where this entity is the primary side can block deletion. A
            // one-row identity query joined to the related entity is run, and any match raises
            // error 8222 naming that entity.
            if (oRel.RelationshipType == RelationshipTypeEnum.rtRestrictedLinked && oRel.PrimaryEntityID == oRelEntity.OID)
            {
               CQuery oQueryLinked = new CQuery();
               oQueryLinked.EntityName = oRelEntity.SchemaName;
               oQueryLinked.ColumnSet = ColumnSetEnum.csIdentity;
               oQueryLinked.MaxRows = 1;
               CJoinExpression oJoin = moddmsHelper.CreateJoin(oRel.PrimaryEntityName, oRel.PrimaryEntityAttributeName, oRel.RelatedEntityName, oRel.RelatedEntityAttributeName);
               oJoin.Criteria = new ConditionExpression();
               IRelationalView oRelView = (IRelationalView)oRel;
               oJoin.Criteria.Conditions.Add(moddmsHelper.AddCondition(oRelView.RelatedAttributeSchemaName, ConditionOperatorEnum.dcoEqualto, mlOID.ToString()));
               oQueryLinked.Joins.Add(oJoin);
               if (Convert.ToInt32(oQM.ExecuteScalarQuery(oQueryLinked)) > 0) { moPersistCtx.EndTrans((dmsHelper.TransactionEnum)0); modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_REFERENCED_IN_A_CHILD_ENTITY, "CDataListItem:Delete", new string[] { oRel.RelatedEntityName }); return; }
            }
         }

         CDB oDB = (CDB)moPersistCtx;
         // bForceDelete can become true only for a row that is already marked. An unmarked row
         // always takes the marking branch below.
         if (mbIsMarkedForDeletion)
         {
            // A marked row with no expiry date is removed at once.
            if (!ExpiryDateSet) //if Expiry Date is not set then delete now.
            {
               bForceDelete = true;
            }
            else
            {

               // With the recycle bin feature available and enabled, the registry retention period
               // decides. An empty value or "0" means removal at once. Otherwise the days since
               // the expiry date are compared with it: an expiry ten days ago with a retention of
               // 30 gives 10 < 30, so the method returns and the row stays. A non-numeric value
               // makes Convert.ToInt32 throw.
               if (moddmsHelper.IsArchivalRelatedFeatureAvailableInKey("rcyclbn", oDB.Session.ConfigFolder) && oDB.IsFeatureEnabled(FeatureTypeEnum.RecycleBin))
               {
                  //Get Retention Period for Recycle Bin
                  string retentionPeriod = oDB.Registry.GetDBRegistryKey(DBRegKeysEnum.dbrkDBRemoveFromRecycleBinAfterDays);
                  if ((string.IsNullOrEmpty(retentionPeriod)) || (retentionPeriod == "0"))
                  {
                     bForceDelete = true;
                  }
                  else
                  {
                     int iRetentionPeriod = Convert.ToInt32(retentionPeriod);
                     DateTime todayDate = DateTime.Today;
                     double DaysPassed = (todayDate - this.mtExpiryDate.Date).TotalDays;
                     if (DaysPassed >= iRetentionPeriod)
                     {
                        bForceDelete = true;
                     }
                     else
                     {
                        //Do nothing: Don't delete data list record. Because retention period is not expired.
                        moPersistCtx.EndTrans((dmsHelper.TransactionEnum)0);
                        return;
                     }
                  }
               }
               else
               {
                  // Without the recycle bin feature a marked row with an expiry date is also
                  // removed at once.
                  bForceDelete = true;
               }
            }
         }  //mbIsMarkedForDeletion condition ends

         if (bForceDelete)
         {
            // Physical removal by primary key. The key column name is boxed by the adaptor and the
            // OID is appended as a number.
            oQuery.SQL = "DELETE FROM " + oRelEntity.SchemaName + " WHERE " + moPersistCtx.Adaptor().Box(this.mSysColumnLookup.PrimaryKey) + " = " + mlOID.ToString();
            lRecordsAffected = moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
         }
         else
         {
            // Only mark for deletion.  When Expiry Date passes, archival process will physically delete, whenever scheduled.
            dmsHelper.IDBAdaptor oAdapt = moPersistCtx.Adaptor();
            // The marking update stamps the modified date, the editor for secured entities and the
            // mark flag. It also writes today's date as the expiry when none is set, which starts
            // the retention count used on the next call.
            System.Text.StringBuilder msbUpdate = new System.Text.StringBuilder();
            System.DateTime dtNow = modDateTime.UTCNow();
            int lUserAuditID = moPersistCtx.UserAuditID;

            msbUpdate.Append(mSysColumnLookup.ModifiedDate + " = " + oAdapt.DBDateTime(dtNow));

            if (mbIsSecureEntity)
            {
               msbUpdate.Append("," + mSysColumnLookup.Editor + "=" + lUserAuditID.ToString());
            }
            //Mark it for deletion
            msbUpdate.Append("," + mSysColumnLookup.MarkForDeletion + " = " + oAdapt.DBBool(true));

            if (!(ExpiryDateSet))
            {
               //Today as expiry date.
               msbUpdate.Append("," + mSysColumnLookup.ExpiryDate + " = " + oAdapt.DBDateTime(DateTime.Today));
            }
            oQuery.SQL = " UPDATE " + oRelEntity.SchemaName + " SET " + msbUpdate.ToString() + " WHERE " + oAdapt.Box(mSysColumnLookup.PrimaryKey) + " = " + mlOID.ToString();

            // For a secured entity the adaptor's access-check condition for the current user,
            // primary group, OU groups and user groups is added to the WHERE clause. A row the
            // user may not delete then matches nothing, and lRecordsAffected stays 0.
            if (oRelEntity.IsSecured)
            {
               string sAccChk = string.Empty;
               sAccChk = oAdapt.AccessCheckCondition(((IDB)moPersistCtx).Session.WhoAmI.UserID, ((IDB)moPersistCtx).Session.WhoAmI.PrimaryGroup.ID, ((IDB)moPersistCtx).Session.WhoAmI.OUGroups.GetString(), ((IDB)moPersistCtx).Session.WhoAmI.UserGroups.GetString(), Convert.ToInt32(oRelEntity.UserPrivileges.GetPrivilegeByGroup(39).AccessLevel), 8, oRelEntity.SchemaName, mSysColumnLookup.PrimaryKey, oRelEntity.EntityTypeCode);
               if (sAccChk.Length > 0) { oQuery.SQL = oQuery.SQL + " AND (" + sAccChk + ")"; }
            }

            lRecordsAffected = moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
            // The in-memory mark is set only after the update reports an affected row.
            if (lRecordsAffected > 0) { mbIsMarkedForDeletion = true; }
         }

         // Document cleanup runs whenever a row was affected, after a marking as well as after a
         // removal.
         if (lRecordsAffected > 0)
         {
            if (mbIsDocAssociated)
            {
               CAuthorizationManager authMgr = new CAuthorizationManager();
               CDocumentManager oDocumentManager = new CDocumentManager();
               oDocumentManager.DB = (CDB)moPersistCtx;
               CQuery oDocQuery = new CQuery();

               oDocQuery.ColumnSet = ColumnSetEnum.csCompact;
               oDocQuery.EntityName = "tblDocument";
               oDocQuery.Criteria = new ConditionExpression();
               oDocQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityTypeCode", ConditionOperatorEnum.dcoEqualto, mlEntityTypeCode.ToString()));
               oDocQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityObjectID", ConditionOperatorEnum.dcoEqualto, mlOID.ToString()));

               // In the first pass over child documents, a document is deleted only when the
               // access check returns 0 and it is not vital. When this item has a record series,
               // only documents in that same series qualify, and the rest are left for the second
               // pass.
               foreach (CDocument Document in oDocumentManager.BulkRetriveDocument(oDocQuery))
               {
                  lDelCount = authMgr.EnforceObjectLevelAccess((IDB)moPersistCtx, Document, PrivilegeGroupEnum.pDelete, PermissionEnum.pDelete);
                  if (moRecordSeries == null)
                  {
                     if (lDelCount == 0 && !Document.IsVital)
                     {
                        oDocumentManager.DeleteDocument(Document);
                     }
                  }
                  else
                  {
                     // retain vital records
                     if (Document.RecordSeries != null && (lDelCount == 0 && !Document.IsVital && Document.RecordSeries.EntityID == moRecordSeries.EntityID))
                     {
                        oDocumentManager.DeleteDocument(Document);
                     }
                  }
               }

               // The second pass reads the remaining children again and deletes every one that the
               // access check clears and that is not vital, whatever its series.
               oDocQuery = new CQuery();
               oDocQuery.ColumnSet = ColumnSetEnum.csCompact;
               oDocQuery.EntityName = "[tblDocument]";
               oDocQuery.Criteria = new ConditionExpression();
               oDocQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityTypeCode", ConditionOperatorEnum.dcoEqualto, mlEntityTypeCode.ToString()));
               oDocQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityObjectID", ConditionOperatorEnum.dcoEqualto, mlOID.ToString()));
               // delete all other records
               foreach (CDocument Document in oDocumentManager.BulkRetriveDocument(oDocQuery))
               {
                  lDelCount = authMgr.EnforceObjectLevelAccess((IDB)moPersistCtx, Document, PrivilegeGroupEnum.pDelete, PermissionEnum.pDelete);
                  if (lDelCount == 0 && !Document.IsVital)
                  {
                     oDocumentManager.DeleteDocument(Document);
                  }
               }

               // Only on removal: documents still linked after both passes, such as vital ones,
               // first lose this item's record series where it matches and are then detached from
               // this item as parent.
               if (bForceDelete)
               {
                  // Update vital records which matches the series only 
                  if (moRecordSeries != null)
                  {
                     oQuery.SQL = "UPDATE tblDocument SET RecordSeriesID=NULL,ModifiedDate=" + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE ParentDataEntityTypeCode = " + mlEntityTypeCode.ToString() +
                     " AND ParentDataEntityObjectID = " + mlOID.ToString() + " AND RecordSeriesID = " + moRecordSeries.EntityID.ToString();

                     moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
                  }

                  oQuery.SQL = "UPDATE tblDocument SET ParentDataEntityTypeCode=NULL,ParentDataEntityObjectID=NULL,ParentDataEntityObjectIDName=NULL,ModifiedDate=" + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE ParentDataEntityTypeCode = " + mlEntityTypeCode.ToString() +
                     " AND ParentDataEntityObjectID = " + mlOID.ToString();

                  moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
               }
            }  //mbIsDocAssociated condition ends

            if (bForceDelete)
            {
               // Finds every lookup field in any entity that references this item's type code, so
               // the references to this row can be cleared.
               oQuery.SQL = "SELECT tblFieldList.SchemaName AS FieldSchemaName, tblEntity.SchemaName AS EntitySchemaName,tblEntity.EntityType FROM tblEntity INNER JOIN tblFieldList " +
               "ON tblEntity.EntityID = tblFieldList.EntityID WHERE tblFieldList.ReferencedEntityTypeCode = " + mlEntityTypeCode.ToString();
               System.Data.DataTable rel = moPersistCtx.Execute((dmsHelper.IQuery)oQuery);

               if ((rel != null) && (rel.Rows.Count > 0))
               {
                  foreach (System.Data.DataRow relRow in rel.Rows)
                  {
                     // When the referencing entity's EntityType is 0 the update also stamps
                     // ModifiedDate; otherwise only the lookup column is set to NULL.
                     if (Convert.ToInt32(relRow["EntityType"]) == 0)
                     {
                        oQuery.SQL = " UPDATE " + Convert.ToString(relRow["EntitySchemaName"]) + " SET " + Convert.ToString(relRow["FieldSchemaName"]) + " = NULL,ModifiedDate=" + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE " + Convert.ToString(relRow["FieldSchemaName"]) + " = " + mlOID.ToString();
                     }
                     else
                     {
                        oQuery.SQL = " UPDATE " + Convert.ToString(relRow["EntitySchemaName"]) + " SET " + Convert.ToString(relRow["FieldSchemaName"]) + " = NULL WHERE " + Convert.ToString(relRow["FieldSchemaName"]) + " = " + mlOID.ToString();

                     }
                     moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
                  }
               }
               // Remove the references from linking tables.
               oQuery.SQL = "DELETE FROM tblEntityLink WHERE (LinkToEntityTypeCode = " + mlEntityTypeCode.ToString() +
               " AND LinkToEntityObjectID = " + mlOID.ToString() + ") OR (LinkFromEntityTypeCode = " + mlEntityTypeCode.ToString() +
               " AND LinkFromEntityObjectID = " + mlOID.ToString() + ")";

               // Link rows in both directions are removed. Label entries for secured entities and
               // process links are removed next.
               moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
               if (oRelEntity.IsSecured)
               {
                  oQuery.SQL = " DELETE FROM tblExtLabelAce WHERE EntityTypeCode = " + mlEntityTypeCode.ToString() +
                  " AND EntityObjectID = " + mlOID.ToString();

                  moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
               }

               oQuery.SQL = " DELETE FROM tblEntityProcessLink WHERE EntityTypeCode = " + mlEntityTypeCode.ToString() + " AND EntityObjectID = " + mlOID.ToString();
               moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);

               // Status 2 makes any later Delete call on this object return at once.
               meObjectStatus = (dmsHelper.ObjectStatus)2;
            }

         }

         // The transaction is ended with TransactionEnum value 0 on every path that reaches this
         // line.
         moPersistCtx.EndTrans((dmsHelper.TransactionEnum)0);
      }

      void dmsHelper.IPersistData.Insert(bool pbValidate)
      {
         string sVal = string.Empty;
         moPersistCtx.BeginTrans();
         SetAutoGenerateFV(true);

         // A failed validation ends the transaction and returns without inserting.
         // SetAutoGenerateFV has already run, so generated values stay on the columns.
         if (pbValidate && !((dmsHelper.IPersistData)this).Validate()) { moPersistCtx.EndTrans((dmsHelper.TransactionEnum)0); return; }

         CEntity oEntity = ((CDB)moPersistCtx).Schema.Entities.GetEntityByTypeCode(mlEntityTypeCode);
         dmsHelper.IDBAdaptor oAdapt = moPersistCtx.Adaptor();
         System.DateTime dtNow = modDateTime.UTCNow();
         System.Text.StringBuilder msbCol = new System.Text.StringBuilder();
         System.Text.StringBuilder msbVal = new System.Text.StringBuilder();

         CAutoValueGenerator oAutoGenerator1 = new CAutoValueGenerator();
         // The new key is taken from the generator before the INSERT, but mlOID is updated only
         // after the INSERT reports a row.
         string sOid = oAutoGenerator1.GetNextID(moPersistCtx, mlEntityTypeCode);

         msbCol.Append(mSysColumnLookup.PrimaryKey);
         msbVal.Append(sOid);

         // A secured entity records the context user as creator, owner and editor, the user's
         // primary group as owning group, and a null label. Unsecured entities leave these columns
         // out.
         if (mbIsSecureEntity == true)
         {
            msbCol.Append("," + mSysColumnLookup.Creator); msbVal.Append("," + moPersistCtx.UserAuditID.ToString());
            msbCol.Append("," + mSysColumnLookup.Owner); msbVal.Append("," + moPersistCtx.UserID.ToString());
            msbCol.Append("," + mSysColumnLookup.Editor); msbVal.Append("," + moPersistCtx.UserAuditID.ToString());
            msbCol.Append("," + mSysColumnLookup.OwningGroup); msbVal.Append("," + moPersistCtx.PrimaryGroupID.ToString());
            msbCol.Append("," + mSysColumnLookup.SecurityLabel); msbVal.Append(",NULL");
         }

         msbCol.Append("," + mSysColumnLookup.CreatedDate); msbVal.Append("," + oAdapt.DBDateTime(dtNow));
         msbCol.Append("," + mSysColumnLookup.ModifiedDate); msbVal.Append("," + oAdapt.DBDateTime(dtNow));
         // A new row always starts with no record series, all four flags false and status 1, the
         // published value.
         msbCol.Append("," + mSysColumnLookup.RecordSeries); msbVal.Append(",NULL");

         // Append the Status (Publish State) - Default Checked in
         msbCol.Append("," + mSysColumnLookup.IsInWorkflow); msbVal.Append("," + oAdapt.DBBool(false));
         msbCol.Append("," + mSysColumnLookup.IsVital); msbVal.Append("," + oAdapt.DBBool(false));
         msbCol.Append("," + mSysColumnLookup.OnHold); msbVal.Append("," + oAdapt.DBBool(false));
         msbCol.Append("," + mSysColumnLookup.MarkForDeletion); msbVal.Append("," + oAdapt.DBBool(false));
         msbCol.Append("," + mSysColumnLookup.DataListItemStatus); msbVal.Append("," + 1.ToString());

         // Each custom column is rendered by field type, and its metadata is looked up by FieldID.
         // A null bit mask becomes 0, and other null values become NULL. Yes/no and large-text
         // values are always rendered.
         foreach (IFieldValue oFld in this.moColumns)
         {
            IField oFldMetadata = oEntity.Attributes.Item(oFld.FieldID.ToString());
            switch (oFldMetadata.FieldType)
            {
               case DBFieldTypeEnum.ftBitMask:
                  sVal = (oFld.IsNullValue ? "0" : oFld.ToString);
                  break;
               case DBFieldTypeEnum.ftInteger:
                  sVal = (oFld.IsNullValue ? "NULL" : oFld.ToString);
                  break;
               case DBFieldTypeEnum.ftDouble:
               case DBFieldTypeEnum.ftCurrency:
                  sVal = (oFld.IsNullValue ? "NULL" : oAdapt.DBNumber(oFld.ToString));
                  break;
               case DBFieldTypeEnum.ftDate:
                  sVal = (oFld.IsNullValue ? "NULL" : oAdapt.DBDate(((CDateValue)oFld).Value));
                  break;
               case DBFieldTypeEnum.ftTime:
                  sVal = (oFld.IsNullValue ? "NULL" : oAdapt.DBTime(((CTimeValue)oFld).Value));
                  break;
               case DBFieldTypeEnum.ftDateTime:
                  CFieldDateTime dtF = (CFieldDateTime)oFldMetadata;
                  if (dtF.DateTimeTypeMask != DateTimeTypeMaskEnum.dmCreatedDate && dtF.DateTimeTypeMask != DateTimeTypeMaskEnum.dmModifiedDate)
                  {
                     sVal = (oFld.IsNullValue ? "NULL" : oAdapt.DBDateTime(((CDateTimeValue)oFld).Value));
                  }
                  break;
               case DBFieldTypeEnum.ftYesNo:
                  sVal = oAdapt.DBBool(((CYesNoValue)oFld).Value);
                  break;
               case DBFieldTypeEnum.ftLookup:
                  sVal = (oFld.IsNullValue ? "NULL" : System.Convert.ToString(((CLookupValue)oFld).Value.EntityID));
                  break;
               case DBFieldTypeEnum.ftPicklist:
                  if (oFld.IsNullValue) { sVal = "NULL"; }
                  else
                  {
                     // Picklist items are stored with "|" around and between them, so "Red;Blue"
                     // becomes "|Red|Blue|" before DBStringW renders it.
                     sVal = oAdapt.DBStringW("|" + oFld.ToString.Replace(";", "|") + "|");
                  }
                  break;
               case DBFieldTypeEnum.ftSmallText:
                  sVal = (oFld.IsNullValue ? "NULL" : oAdapt.DBStringW(oFld.ToString));
                  break;
               case DBFieldTypeEnum.ftLargeText:
                  sVal = oAdapt.DBStringW(oFld.ToString, true);
                  break;
            }
            // Custom column names are boxed by the adaptor, while the system column names above
            // are used as they stand.
            msbCol.Append("," + oAdapt.Box(oFldMetadata.SchemaName));
            msbVal.Append("," + sVal); ;
         }

         CPassThroughQuery oQuery = new CPassThroughQuery();
         oQuery.SQL = " INSERT INTO " + oEntity.SchemaName + " (" + msbCol.ToString() + ") VALUES (" + msbVal.ToString() + ")";

         if (moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery) > 0)
         {
            // In-memory state changes only after the INSERT reports an affected row. Otherwise the
            // object keeps OID 0 and its old status.
            this.mlOID = Convert.ToInt32(sOid);
            if (mbIsSecureEntity)
            {
               if (moOwner == null) { moOwner = new CSecurityObjectProxy(); }
               if (moOwningGroup == null) { moOwningGroup = new CSecurityObjectProxy(); }
               if (moCreator == null) { moCreator = new CSecurityObjectProxy(); }
               if (moModifiedBy == null) { moModifiedBy = new CSecurityObjectProxy(); }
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
            }

            mtCreatedDate = dtNow;
            mtModifiedDate = dtNow;
            this.meObjectStatus = (dmsHelper.ObjectStatus)1;
            ((dmsHelper.IPersistData)this).ResetDirty();
         }
         moPersistCtx.EndTrans((dmsHelper.TransactionEnum)0);
      }

      /// <summary>
      /// Dispatches on the runtime type of the argument. The first matching check handles it, and
      /// any other type is ignored. Only the schema and dataset cases read data; the rest change
      /// hold, vital or status fields in memory.
      /// </summary>
      void dmsHelper.IPersistData.Load(dmsHelper.IArguments poArgument)
      {
         if (poArgument is CLoadEntitySchema)
         {
            this.LoadSchema((CLoadEntitySchema)poArgument);
            return;
         }
         if (poArgument is CLoadFromDataset)
         {
            this.LoadFromDataset((CLoadFromDataset)poArgument);
            return;
         }
         if (poArgument is CLoadPutOnHoldArgs)
         {
            this.DataItemOnHoldDetails((CLoadPutOnHoldArgs)poArgument);
            return;
         }
         if (poArgument is CLoadDocStateArgs)
         {
            this.ChangeStatus((CLoadDocStateArgs)poArgument);
            return;
         }
         if (poArgument is CLoadReleaseOnHoldArgs)
         {
            this.ReleaseDataItemOnHold((CLoadReleaseOnHoldArgs)poArgument);
            return;
         }
         if (poArgument is CLoadMarkAsVitalArgs)
         {
            this.MarkAsVital((CLoadMarkAsVitalArgs)poArgument);
            return;
         }
         if (poArgument is CLoadUnmarkAsVitalArgs)
         {
            this.UnMarkAsVital((CLoadUnmarkAsVitalArgs)poArgument);
            return;
         }
         if (poArgument is CLoadMarkAsRecordArgs)
         {
            this.MarkAsRecord((CLoadMarkAsRecordArgs)poArgument);
            return;
         }
         if (poArgument is CLoadRestoreItemArgs)
         {
            this.RestoreDataItem((CLoadRestoreItemArgs)poArgument);
            return;
         }
      }

      /// <summary>
      /// Clears all local edit flags, including efAutoGenValueSet so the next save generates values
      /// again, and clears the monitor's dirty flag.
      /// </summary>
      void dmsHelper.IPersistData.ResetDirty()
      {
         this.meEditFlag = CDataListItem.DataObjEditFlags.efNoChange;
         this.moEditMonitor.ResetDirtyFlag();
      }

      /// <summary>
      /// Writes the modified date, the editor for secured entities, and each custom column that is
      /// required or has a set value, all in one transaction. When the primary name column was
      /// written, the new display name is then copied into every table that stores it next to this
      /// item's type code and ID.
      /// </summary>
      void dmsHelper.IPersistData.Update(bool pbValidate)
      {
         string sVal = string.Empty;
         string sAcc = string.Empty;
         bool bRebuildIndex = false;
         moPersistCtx.BeginTrans();
         SetAutoGenerateFV(false);

         if (pbValidate && !((dmsHelper.IPersistData)this).Validate()) { moPersistCtx.EndTrans((dmsHelper.TransactionEnum)0); return; }

         CDB DB = (CDB)moPersistCtx;
         CEntity oEntity = DB.Schema.Entities.GetEntityByTypeCode(mlEntityTypeCode);
         dmsHelper.IDBAdaptor oAdapt = moPersistCtx.Adaptor();
         System.Text.StringBuilder msbCol = new System.Text.StringBuilder();
         System.DateTime dtNow = modDateTime.UTCNow();
         int lUserAuditID = moPersistCtx.UserAuditID;
         msbCol.Append(mSysColumnLookup.ModifiedDate + " = " + oAdapt.DBDateTime(dtNow));

         if (mbIsSecureEntity)
         {
            msbCol.Append("," + mSysColumnLookup.Editor + "=" + lUserAuditID.ToString());
         }

         foreach (IFieldValue oFld in this.moColumns)
         {
            IField oFldMetadata = oEntity.Attributes.Item(oFld.FieldID.ToString());
            // Columns that are neither required nor set are left out of the SET list, so their
            // stored values are kept.
            if (oFldMetadata.IsRequired || oFld.IsValueSet)
            {
               switch (oFldMetadata.FieldType)
               {
                  case DBFieldTypeEnum.ftBitMask:
                     sVal = (oFld.IsNullValue ? "0" : oFld.ToString);
                     break;
                  case DBFieldTypeEnum.ftInteger:
                     sVal = (oFld.IsNullValue ? "NULL" : oFld.ToString);
                     break;

                  case DBFieldTypeEnum.ftDouble:
                  case DBFieldTypeEnum.ftCurrency:
                     sVal = (oFld.IsNullValue ? "NULL" : oAdapt.DBNumber(oFld.ToString));
                     break;
                  case DBFieldTypeEnum.ftDate:
                     sVal = (oFld.IsNullValue ? "NULL" : oAdapt.DBDate(((CDateValue)oFld).Value));
                     break;
                  case DBFieldTypeEnum.ftTime:
                     sVal = (oFld.IsNullValue ? "NULL" : oAdapt.DBTime(((CTimeValue)oFld).Value));
                     break;
                  case DBFieldTypeEnum.ftDateTime:
                     CFieldDateTime dtF = (CFieldDateTime)oFldMetadata;
                     if (dtF.DateTimeTypeMask != DateTimeTypeMaskEnum.dmCreatedDate && dtF.DateTimeTypeMask != DateTimeTypeMaskEnum.dmModifiedDate)
                     {
                        sVal = (oFld.IsNullValue ? "NULL" : oAdapt.DBDateTime(((CDateTimeValue)oFld).Value));
                     }
                     break;
                  case DBFieldTypeEnum.ftYesNo:
                     sVal = oAdapt.DBBool(((CYesNoValue)oFld).Value);
                     break;
                  case DBFieldTypeEnum.ftLookup:
                     sVal = (oFld.IsNullValue ? "NULL" : System.Convert.ToString(((CLookupValue)oFld).Value.EntityID));
                     break;
                  case DBFieldTypeEnum.ftPicklist:
                     if (oFld.IsNullValue) { sVal = "NULL"; }
                     else
                     {
                        sVal = oAdapt.DBStringW("|" + oFld.ToString.Replace(";", "|") + "|");
                     }
                     break;
                  case DBFieldTypeEnum.ftSmallText:
                     if (oFld.IsNullValue) { sVal = "NULL"; }
                     else { sVal = oAdapt.DBStringW(oFld.ToString); }
                     // A small-text primary name column that is written here triggers the name
                     // copy after the update.
                     if (mSysColumnLookup.PrimaryNameKey == oFld.SchemaName) { bRebuildIndex = true; }
                     break;
                  case DBFieldTypeEnum.ftLargeText:
                     sVal = oAdapt.DBStringW(oFld.ToString, true);
                     break;
               }
               msbCol.Append("," + oAdapt.Box(oFldMetadata.SchemaName) + " = " + sVal);
            }
         }

         CPassThroughQuery oQuery = new CPassThroughQuery();
         oQuery.SQL = " UPDATE " + oEntity.SchemaName + " SET " + msbCol.ToString() + " WHERE " + oAdapt.Box(mSysColumnLookup.PrimaryKey) + " = " + mlOID.ToString();

         // For a secured entity the WHERE clause gets the adaptor's access check. A row the user
         // may not edit is then not updated, and zero affected rows raises error 4180. For an
         // unsecured entity zero rows raises nothing.
         if (oEntity.IsSecured)
         {
            sAcc = oAdapt.AccessCheckCondition(DB.Session.WhoAmI.UserID, DB.Session.WhoAmI.PrimaryGroup.ID, DB.Session.WhoAmI.OUGroups.GetString(), DB.Session.WhoAmI.UserGroups.GetString(), Convert.ToInt32(oEntity.UserPrivileges.GetPrivilegeByGroup(38).AccessLevel), 4, oEntity.SchemaName, mSysColumnLookup.PrimaryKey, oEntity.EntityTypeCode);
            if (sAcc.Length > 0) { oQuery.SQL = oQuery.SQL + " AND (" + sAcc + ")"; }
         }
         if (moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery) <= 0)
         {
            if (oEntity.IsSecured) { moPersistCtx.EndTrans((dmsHelper.TransactionEnum)0); modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_MODIFY_DATALIST, "CDataListItem:IPersistData_Update", new string[] { oEntity.Name }); return; }
         }
         else
         {
            // The editor, modified date and dirty flags change only after the update reports an
            // affected row.
            if (mbIsSecureEntity)
            {
               if (moModifiedBy == null) { moModifiedBy = new CSecurityObjectProxy(); }
               moModifiedBy.ID = lUserAuditID;
               moModifiedBy.Name = moPersistCtx.UserName;
               moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            }
            mtModifiedDate = dtNow;
            ((dmsHelper.IPersistData)this).ResetDirty();
         }
         // The new name is rendered once, as NULL or as a DBStringW string, and written into
         // tblDocument (only when documents are associated), both directions of tblEntityLink,
         // tblExtLabelAce for secured entities and tblEntityProcessLink.
         if (bRebuildIndex)
         {
            IFieldValue oPrimaryName = this.moColumns[mSysColumnLookup.PrimaryNameKey];
            sVal = oPrimaryName.IsNullValue ? "NULL" : oAdapt.DBStringW(oPrimaryName.ToString);

            if (mbIsDocAssociated)
            {
               // tblDocument
               oQuery.SQL = " UPDATE tblDocument SET ModifiedDate = " + oAdapt.DBDateTime(dtNow) + " ,ParentDataEntityObjectIDName = " + sVal + " WHERE ParentDataEntityTypeCode = " + mlEntityTypeCode.ToString() + " AND ParentDataEntityObjectID = " + mlOID.ToString();
               moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
            }
            // tblEntityLink
            oQuery.SQL = " UPDATE tblEntityLink SET ModifiedDate = " + oAdapt.DBDateTime(dtNow) + " ,LinkToEntityObjectIDName = " + sVal + " WHERE LinkToEntityTypeCode = " + mlEntityTypeCode.ToString() + " AND LinkToEntityObjectID = " + mlOID.ToString();
            moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
            oQuery.SQL = " UPDATE tblEntityLink SET ModifiedDate = " + oAdapt.DBDateTime(dtNow) + " ,LinkFromEntityObjectIDName = " + sVal + " WHERE LinkFromEntityTypeCode = " + mlEntityTypeCode.ToString() + " AND LinkFromEntityObjectID = " + mlOID.ToString();
            moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
            // tblExtLabelAce
            if (oEntity.IsSecured)
            {
               oQuery.SQL = " UPDATE tblExtLabelAce SET ModifiedDate = " + oAdapt.DBDateTime(dtNow) + " ,EntityObjectIDName = " + sVal + " WHERE EntityTypeCode = " + mlEntityTypeCode.ToString() + " AND EntityObjectID = " + mlOID.ToString();
               moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
            }
            // tblEntityProcessLink
            oQuery.SQL = " UPDATE tblEntityProcessLink SET ModifiedDate = " + oAdapt.DBDateTime(dtNow) + " ,EntityObjectIDName = " + sVal + " WHERE EntityTypeCode = " + mlEntityTypeCode.ToString() + " AND EntityObjectID = " + mlOID.ToString();
            moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
            moPersistCtx.ExecuteNonQuery((dmsHelper.IQuery)oQuery);
         }
         moPersistCtx.EndTrans((dmsHelper.TransactionEnum)0);
      }

      /// <summary>
      /// Checks the item's state, then each column, then uniqueness. A saved item (status not 0)
      /// that is a record, archived, held or marked for deletion raises an error and fails. Each
      /// required or set column goes through CColumnValueValidator. Unique columns that are set and
      /// not null are joined into one criteria string and checked with a single query.
      /// </summary>
      bool dmsHelper.IPersistData.Validate()
      {
         bool bUnique = false;
         string sVal = string.Empty;
         System.Text.StringBuilder msbUniqueCriteria = new System.Text.StringBuilder();
         System.Text.StringBuilder msbField = new System.Text.StringBuilder();

         #region Object State Check
         if (this.meObjectStatus != (dmsHelper.ObjectStatus)0)
         {
            if (Convert.ToDouble(moStatus.Value) == 4.0) { modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_RECORD_DATALISTITEM, "CDocObject:IPersistData_Validate ", new string[] { msEntityTypeCodeName }); return false; }
            if (Convert.ToDouble(moStatus.Value) == 6.0) { modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_ARCHIVED_DATALISTITEM, "CDocObject:IPersistData_Validate ", new string[] { msEntityTypeCodeName }); return false; }
            if (mbOnHold) { modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_DATALISTITEM_ONHOLD, "CDocObject:IPersistData_Validate ", new string[] { msEntityTypeCodeName }); return false; }
            if (mbIsMarkedForDeletion) { modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MODIFY_DATALISTITEM_MARKEDFORDELETION, "CDocObject:IPersistData_Validate ", new string[] { msEntityTypeCodeName }); return false; }
         }
         #endregion

         CColumnValueValidator oValidator = new CColumnValueValidator();
         CEntity oEntity = ((CDB)moPersistCtx).Schema.Entities.GetEntityByTypeCode(mlEntityTypeCode);
         dmsHelper.IDBAdaptor oAdapt = moPersistCtx.Adaptor();

         System.Text.StringBuilder msReleaseRef = new System.Text.StringBuilder();

         // Validate once again before writing to Database
         foreach (IFieldValue oFld in this.moColumns)
         {
            IField oFldMetadata = oEntity.Attributes.Item(oFld.FieldID.ToString());
            if (oFldMetadata.IsRequired || oFld.IsValueSet)
            {
               oValidator.Validate(moPersistCtx, oFldMetadata, oFld);
               // Only set, non-null values of unique fields enter the duplicate check, so an empty
               // unique field never clashes.
               if (oFldMetadata.IsUnique && !oFld.IsNullValue && oFld.IsValueSet)
               {
                  switch (oFldMetadata.FieldType)
                  {
                     case DBFieldTypeEnum.ftInteger:
                     case DBFieldTypeEnum.ftBitMask:
                        sVal = oFld.ToString;
                        break;
                     case DBFieldTypeEnum.ftDouble:
                     case DBFieldTypeEnum.ftCurrency:
                        sVal = oAdapt.DBNumber(oFld.ToString);
                        break;
                     case DBFieldTypeEnum.ftDate:
                        sVal = oAdapt.DBDate(((CDateValue)oFld).Value);
                        break;
                     case DBFieldTypeEnum.ftTime:
                        sVal = oAdapt.DBTime(((CTimeValue)oFld).Value);
                        break;
                     case DBFieldTypeEnum.ftDateTime:
                        CFieldDateTime dtF = (CFieldDateTime)oFldMetadata;
                        if (dtF.DateTimeTypeMask != DateTimeTypeMaskEnum.dmCreatedDate && dtF.DateTimeTypeMask != DateTimeTypeMaskEnum.dmModifiedDate)
                        {
                           sVal = oAdapt.DBDateTime(((CDateTimeValue)oFld).Value);
                        }
                        break;
                     case DBFieldTypeEnum.ftYesNo:
                        sVal = oAdapt.DBBool(((CYesNoValue)oFld).Value);
                        break;
                     case DBFieldTypeEnum.ftLookup:
                        sVal = System.Convert.ToString(((CLookupValue)oFld).Value.EntityID);
                        break;
                     case DBFieldTypeEnum.ftPicklist:
                        if (oFld.IsNullValue) { sVal = "NULL"; }
                        else
                        {
                           sVal = oAdapt.DBStringW("|" + oFld.ToString.Replace(";", "|") + "|");
                        }
                        break;
                     case DBFieldTypeEnum.ftSmallText:
                     case DBFieldTypeEnum.ftLargeText:
                        sVal = oAdapt.DBStringW(oFld.ToString);
                        break;
                  }
                  // The criteria are joined with OR. For unique columns Code and Title set to 7
                  // and "A", the criteria become Box(Code) = 7 OR Box(Title) = DBStringW("A"), and
                  // msbField holds both field names joined by a comma. A clash on any one of them
                  // fails the whole check.
                  if (!bUnique)
                  {
                     msbUniqueCriteria.Append(oAdapt.Box(oFldMetadata.SchemaName) + " = " + sVal);
                     bUnique = true;
                     msbField = new System.Text.StringBuilder(oFldMetadata.FieldName);
                  }
                  else
                  {
                     msbUniqueCriteria.Append(" OR " + oAdapt.Box(oFldMetadata.SchemaName) + " = " + sVal);
                     msbField.Append("," + oFldMetadata.FieldName);
                  }
               }
            }
         }

         if (bUnique)
         {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // For a loaded item the query returns 1 only if this row exists and some other row
            // matches. For a new item mlOID is 0, so any matching row counts.
            if (this.meObjectStatus == (dmsHelper.ObjectStatus)1)
            {
               oQuery.SQL = " SELECT 1 FROM " + oEntity.SchemaName + " WHERE " + oAdapt.Box(mSysColumnLookup.PrimaryKey) + " = " + mlOID.ToString();
               oQuery.SQL = oQuery.SQL + " AND EXISTS (SELECT 1 FROM " + oEntity.SchemaName + " WHERE " + oAdapt.Box(mSysColumnLookup.PrimaryKey) + " <> " + mlOID.ToString() + " AND (" + msbUniqueCriteria.ToString() + "))";
            }
            else
            {
               oQuery.SQL = " SELECT 1 FROM " + oEntity.SchemaName + " WHERE " + oAdapt.Box(mSysColumnLookup.PrimaryKey) + " <> " + mlOID.ToString() + " AND (" + msbUniqueCriteria.ToString() + ")";
            }

            if (Convert.ToInt32(moPersistCtx.ExecuteScalar((dmsHelper.IQuery)oQuery, "0")) == 1)
            {
               // A comma in msbField means several unique fields were checked, which raises 8252
               // with the list. A single field raises 8470.
               if (msbField.ToString().IndexOf(',') >= 0) { modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_FIELD_VALUE_PROVIDED, "CDataListItem:Validate ", new string[] { msbField.ToString() }); }
               else
               {
                  modErrorHandling.RaiseError(modErrorNumbers.ERR_FIELD_CONTAINS_DUPLICATE_VALUE, "CDataListItem:Validate ", new string[] { msbField.ToString() });
               }
               return false;
            }
         }
         return true;          // Validation check succeeded
      }

      #endregion

      /// <summary>
      /// Returns the object to the unsaved state for reuse: status 0, OID 0, no label or series,
      /// fresh principal proxies, zero dates, no cached links and every column value reset.
      /// moColumns, mSysColumnLookup and the entity type code are kept, so LoadSchema need not run
      /// again. The hold, vital, workflow and deletion flags and the expiry date are left as they
      /// are.
      /// </summary>
      void IObjectContext.Reset()
      {
         this.meEditFlag = CDataListItem.DataObjEditFlags.efNoChange;
         this.moEditMonitor.ResetDirtyFlag();
         this.moEditMonitor.ChangeLog.Clear();

         this.meObjectStatus = (dmsHelper.ObjectStatus)0;
         this.mlOID = 0;
         this.moSecurityLabel = null;
         this.moRecordSeries = null;

         moCreator = null;
         moCreator = new CSecurityObjectProxy();
         moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
         moOwner = null;
         moOwner = new CSecurityObjectProxy();
         moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;
         moOwningGroup = null;
         moOwningGroup = new CSecurityObjectProxy();
         moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
         moModifiedBy = null;
         moModifiedBy = new CSecurityObjectProxy();
         moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

         mtCreatedDate = System.DateTime.FromOADate(0d);
         mtModifiedDate = System.DateTime.FromOADate(0d);
         moLinkedTo = null;
         moLinkedFrom = null;

         // Every column value is cast to IObjectContext, so a value type without that interface
         // throws here.
         foreach (object oFld in this.moColumns)
         {
            ((IObjectContext)oFld).Reset();
         }
      }
      #endregion

      private void SetAutoGenerateFV(bool pbInsert)
      {
         if ((this.meEditFlag & CDataListItem.DataObjEditFlags.efAutoGenValueSet) == CDataListItem.DataObjEditFlags.efAutoGenValueSet) { return; }
         CAutoValueGenerator oAutoGenerator = new CAutoValueGenerator();
         CColumnValueValidator oValidator = new CColumnValueValidator();
         CEntity oEntity = ((CDB)moPersistCtx).Schema.Entities.GetEntityByTypeCode(mlEntityTypeCode);

         foreach (IFieldValue oFV in this.moColumns)
         {
            IField oFd = oEntity.Attributes.Item(oFV.FieldID.ToString());
            switch (oFd.FieldType)
            {
               case DBFieldTypeEnum.ftInteger:
                  CFieldInteger oIntF = (CFieldInteger)oFd;
                  CIntegerValue oIntFV = (CIntegerValue)oFV;
                  if (oIntF.AutoGenerate == true && (pbInsert == true && !oIntFV.IsValueSet || oIntFV.IsNullValue && oIntF.IsRequired))
                  {
                     do
                     {
                        oIntFV.Value = System.Convert.ToInt32(oAutoGenerator.GetNextAutoGenValue(moPersistCtx, oFd));
                        if (oIntF.IsUnique == true)
                        {
                           if (oValidator.AreValueUnique(moPersistCtx, oEntity.SchemaName, oIntF.SchemaName + "=" + oIntFV.Value.ToString()) == false) { }
                           else { break; }
                        } else { break; }
                     }
                     while (true);
                  }
                  break;
               case DBFieldTypeEnum.ftSmallText:
                  CFieldSmallText oStrF = (CFieldSmallText)oFd;
                  CStringValue oStrFV = (CStringValue)oFV;
                  if (oStrF.AutoGenerate == true)
                  {
                     if (pbInsert == true && !oStrFV.IsValueSet || oStrFV.IsNullValue && oFd.IsRequired)
                     {
                        // The string loop tests uniqueness in its while condition and renders the
                        // candidate with DBStringW. The integer loop tests inside the body and
                        // breaks once the value is unique.
                        do
                        {
                           oStrFV.Value = oAutoGenerator.GetNextAutoGenValue(moPersistCtx, oFd);
                        }
                        while (oStrF.IsUnique == true && oValidator.AreValueUnique(moPersistCtx, oEntity.SchemaName, oStrF.SchemaName + "=" + moPersistCtx.Adaptor().DBStringW(oStrFV.Value)) == false);
                     }
                  }
                  break;
            }
         }
         this.meEditFlag = this.meEditFlag | CDataListItem.DataObjEditFlags.efIsDirty | CDataListItem.DataObjEditFlags.efAutoGenValueSet;
      }
   }
}
