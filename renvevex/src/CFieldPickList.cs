/*
 * Defines a pick-list field that wraps a CFieldBase and forwards almost every property, interface
 * member and persistence call to it, so all field state lives in that one base object. Sorting is
 * stored as two bits in the base's FieldTypeMask: bit 1 marks the list unsorted and bit 2 marks
 * descending order. SortOrder, IsSorted and Options all read these bits. Options builds a
 * repository of tblListData rows for this field on first use and caches it; the rows are filtered
 * by FieldID and ordered by ListLabel according to those bits. Insert clears that cache, and
 * PersistContext must be assigned before Options or Delete run their queries.
 */
using System;
using System.Data.OleDb;
using dmsHelper;

namespace renvevex
{
    public class CFieldPicklist : IField, IPersistData, IEntity
    {
        /// <summary>
        /// Length used for both MaxValue and FieldSize of a new pick list.
        /// </summary>
        const int DEFAULT_PICKLIST_FIELD_SIZE = 255;
        /// <summary>
        /// This is a comparison value, not a bit: a list counts as sorted when the unsorted bit
        /// reads as this zero.
        /// </summary>
        const int SORT_LIST_MASK = 0;
        /// <summary>
        /// Bit in FieldTypeMask that marks the options as unsorted when set.
        /// </summary>
        const int UNSORT_LIST_MASK = 1;
        /// <summary>
        /// Bit in FieldTypeMask that orders sorted options by descending label when set; Options
        /// ignores it while the unsorted bit is set.
        /// </summary>
        const int DSC_SORT_MASK = 2;

        /// <summary>
        /// Context used for the queries in Options and Delete; assigning it through IPersistData
        /// also passes it on to moFieldBase.
        /// </summary>
        private IPersistContext moPersistCtx;
        bool mbCacheInfo;
        /// <summary>
        /// Cached option repository; it stays null until Options first builds it, and Insert resets
        /// it to null.
        /// </summary>
        IObjectRepository moOptions = null;
        /// <summary>
        /// Holds all field state; every property below reads or writes it.
        /// </summary>
        CFieldBase moFieldBase = null;
        string msObjectSpaceID = string.Empty;

        /// <summary>
        /// Sets pick-list defaults on the base: single selection, list data present, 255
        /// characters, no auto-generation and a step value of -1.
        /// </summary>
        public CFieldPicklist()
        {
            moFieldBase = new CFieldBase();
            moFieldBase.FieldType = DBFieldTypeEnum.ftPicklist;
            moFieldBase.HasListData = true;
            moFieldBase.AllowMultipleSelection = false;
            moFieldBase.MaxValue = DEFAULT_PICKLIST_FIELD_SIZE;
            moFieldBase.FieldSize = DEFAULT_PICKLIST_FIELD_SIZE;
            moFieldBase.AutoGenerate = false;
            moFieldBase.LastGeneratedValue = string.Empty;
            moFieldBase.StepValue = -1;
        }

        public CFieldGroups FieldGroups
        {
            get
            {
                return moFieldBase.FieldGroups;
            }
        }

        public string Description
        {
            set
            {
                moFieldBase.Description = value;
            }
            get
            {
                return moFieldBase.Description;
            }
        }

        public bool AllowMultiSelect
        {
            set
            {
                moFieldBase.AllowMultipleSelection = value;
            }
            get
            {
                return moFieldBase.AllowMultipleSelection;
            }
        }

        public bool IsRequired
        {
            set
            {
                moFieldBase.IsRequired = value;
            }
            get
            {
                return moFieldBase.IsRequired;
            }
        }

        /// <summary>
        /// Only the descending bit is consulted, so an unsorted list still reports a direction.
        /// Example: mask 3 reads as descending while IsSorted is false.
        /// </summary>
        public SortOrderEnum SortOrder
        {
            get
            {
                if ((moFieldBase.FieldTypeMask & DSC_SORT_MASK) != DSC_SORT_MASK)
                {
                    return SortOrderEnum.dsAscending;
                }
                return SortOrderEnum.dsDescending;
            }
            set
            {
                if (value == SortOrderEnum.dsAscending)
                {
                    // The bit is cleared with XOR only after checking that it is set, because XOR
                    // on a clear bit would set it instead.
                    if ((moFieldBase.FieldTypeMask & DSC_SORT_MASK) == DSC_SORT_MASK)
                    {
                        moFieldBase.FieldTypeMask ^= DSC_SORT_MASK;
                    }
                    return;
                }
                // Any value other than ascending sets the descending bit; the unsorted bit is left
                // as it is.
                moFieldBase.FieldTypeMask |= DSC_SORT_MASK;
            }
        }

        public bool IsSorted
        {
            get
            {
                bool lbResult = false;
                // Example: mask 2 gives 2 & 1 = 0, so the list is sorted (descending); mask 1 or 3
                // gives 1, so it is unsorted.
                if ((moFieldBase.FieldTypeMask & UNSORT_LIST_MASK) == SORT_LIST_MASK)
                {
                    lbResult = true;
                }
                return lbResult;
            }
            set
            {
                if (value)
                {
                    // Same guard as in SortOrder: XOR would turn a clear bit on.
                    if ((moFieldBase.FieldTypeMask & UNSORT_LIST_MASK) == UNSORT_LIST_MASK)
                    {
                        moFieldBase.FieldTypeMask ^= UNSORT_LIST_MASK;
                    }
                }
                else
                {
                    moFieldBase.FieldTypeMask |= UNSORT_LIST_MASK;
                }
            }
        }

        public string DefaultValue
        {
            set
            {
                // Collapses doubled semicolons in a single left-to-right pass, so "a;;b" becomes
                // "a;b" but "a;;;b" becomes "a;;b". The value must not be null, since Replace is
                // called on it.
                moFieldBase.DefaultValue = value.Replace(";;", ";");
            }
            get
            {
                return moFieldBase.DefaultValue;
            }
        }

        public bool IsDefaultValueSet
        {
            get
            {
                return moFieldBase.DefaultValueSet;
            }
        }

        public bool CanModifyData
        {
            get
            {
                return moFieldBase.CanModifyData;
            }
        }

        public bool CanEnterData
        {
            get
            {
                return moFieldBase.CanEnterData;
            }
        }

        public bool CanViewData
        {
            get
            {
                return moFieldBase.CanViewData;
            }
        }

        public CEntityProxy SecurityLabel
        {
            get
            {
                return moFieldBase.SecurityLabel;
            }
        }

        public int AttributeOf
        {
            get
            {
                return moFieldBase.AttributeOf;
            }
        }

        public bool IsPrimaryNameKey
        {
            get
            {
                return moFieldBase.IsPrimaryNameKey;
            }
            set
            {
                moFieldBase.IsPrimaryNameKey = value;
            }
        }

        public PublishStateEnum PublishState
        {
            get
            {
                return moFieldBase.PublishState;
            }
        }

        public bool IsSearchable
        {
            get
            {
                return moFieldBase.IsSearchable;
            }
            set
            {
                moFieldBase.IsSearchable = value;
            }
        }

        public bool IsEditable
        {
            get
            {
                return moFieldBase.IsEditable;
            }
            set
            {
                moFieldBase.IsEditable = value;
            }
        }

        public bool IsRecommended
        {
            set
            {
                moFieldBase.IsRecommended = value;
            }
            get
            {
                return moFieldBase.IsRecommended;
            }
        }

        public int FieldPosition
        {
            get
            {
                return moFieldBase.FieldPosition;
            }
            set
            {
                moFieldBase.FieldPosition = value;
            }
        }

        /// <summary>
        /// Returns the field's own FieldID from the base, not the owning entity's ID that EntityID
        /// returns.
        /// </summary>
        public int OID
        {
            get
            {
                return moFieldBase.FieldID;
            }
        }

        public string FieldName
        {
            get
            {
                return moFieldBase.FieldName;
            }
            set
            {
                moFieldBase.FieldName = value;
            }
        }

        public DBFieldTypeEnum FieldType
        {
            get
            {
                return moFieldBase.FieldType;
            }
        }

        public string SchemaName
        {
            get
            {
                return moFieldBase.SchemaName;
            }
        }

        public bool IsCustomField
        {
            get
            {
                return moFieldBase.IsCustomField;
            }
        }

        /// <summary>
        /// ID of the entity the field belongs to; IEntity.EntityID below returns the field's own ID
        /// instead.
        /// </summary>
        public int EntityID
        {
            get
            {
                return moFieldBase.EntityID;
            }
        }

        public int DisplayMask
        {
            get
            {
                return moFieldBase.DisplayMask;
            }
            set
            {
                moFieldBase.DisplayMask = value;
            }
        }

        public bool IsIndexed
        {
            get
            {
                return moFieldBase.IsIndexed;
            }
            set
            {
                moFieldBase.IsIndexed = value;
            }
        }

        /// <summary>
        /// Returns the cached repository if there is one. It builds a new one only when none is
        /// cached and the base status is not Undefined, so a field still Undefined gets null. The
        /// new repository is initialised with the field's FieldID, the cache flag and the object
        /// space ID, and the query is set as its Filter.
        /// </summary>
        public CListOptions Options()
        {
            CQuery loQuery = null;

            if (moOptions == null && ((IPersistData)this).Status != ObjectStatus.Undefined)
            {
                loQuery = new CQuery();

                // Passes -1 as MaxRows for the option query.
                loQuery.MaxRows = -1;
                loQuery.EntityName = "tblListData";

                loQuery.Criteria = new ConditionExpression();
                // Matches list rows whose FieldListID equals this field's FieldID, compared as an
                // identity value.
                loQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("FieldListID", ConditionOperatorEnum.dcoEqualto, moFieldBase.FieldID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));

                // No ordering is added when the unsorted bit is set, which leaves row order to the
                // data source.
                if ((moFieldBase.FieldTypeMask & UNSORT_LIST_MASK) == SORT_LIST_MASK)
                {
                    // Compares against zero, so a clear descending bit means ascending. Example:
                    // mask 0 sorts ascending by ListLabel and mask 2 sorts descending.
                    if ((moFieldBase.FieldTypeMask & DSC_SORT_MASK) == SORT_LIST_MASK)
                    {
                        loQuery.OrderBy.Add(moddmsHelper.AddSort("ListLabel", SortOrderEnum.dsAscending));
                    }
                    else
                    {
                        loQuery.OrderBy.Add(moddmsHelper.AddSort("ListLabel", SortOrderEnum.dsDescending));
                    }
                }

                moOptions = new CListOptions();
                moOptions.Init(moPersistCtx, DependencyTypeEnum.dtList, moFieldBase.FieldID, mbCacheInfo, msObjectSpaceID);
                moOptions.Filter = loQuery;
            }
            return (CListOptions)moOptions;
        }

        public void ResetDefaultValue()
        {
            moFieldBase.ResetDefaultValue();
        }

        /// <summary>
        /// Returns the base's EntityIDName, the name that goes with EntityID, whereas
        /// IEntity.EntityIDName returns the field name.
        /// </summary>
        public string EntityName
        {
            get
            {
                return moFieldBase.EntityIDName;
            }
        }

        #region IEntity Members
        /// <summary>
        /// Under IEntity the pick list identifies itself as a field, so its ID and name are the
        /// field's own rather than those of the owning entity.
        /// </summary>
        int IEntity.EntityID
        {
            get
            {
                return moFieldBase.FieldID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return moFieldBase.FieldName;
            }
        }

        int IEntity.EntityTypeCode
        {
            get
            {
                return (int)EntityTypeEnum.etField;
            }
        }

        /// <summary>
        /// Field entities carry no type name and report version 0.0.
        /// </summary>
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
        #endregion

        #region IField Members

        DBFieldTypeEnum IField.FieldType
        {
            get
            {
                return moFieldBase.FieldType;
            }
        }

        PublishStateEnum IField.PublishState
        {
            get
            {
                return moFieldBase.PublishState;
            }
        }

        int IField.EntityID
        {
            get
            {
                return moFieldBase.EntityID;
            }
        }

        CFieldGroups IField.FieldGroups
        {
            get
            {
                return moFieldBase.FieldGroups;
            }
        }

        string IField.Description
        {
            get
            {
                return moFieldBase.Description;
            }
        }

        bool IField.IsIndexed
        {
            get
            {
                return moFieldBase.IsIndexed;
            }
        }

        int IField.AttributeOf
        {
            get
            {
                return moFieldBase.AttributeOf;
            }
        }

        int IField.DisplayMask
        {
            get
            {
                return moFieldBase.DisplayMask;
            }
        }

        int IField.FieldID
        {
            get
            {
                return moFieldBase.FieldID;
            }
        }

        string IField.FieldName
        {
            get
            {
                return moFieldBase.FieldName;
            }
        }

        int IField.FieldPosition
        {
            get
            {
                return moFieldBase.FieldPosition;
            }
        }

        bool IField.IsFulltextSearchEnabled
        {
            get
            {
                return moFieldBase.IsFulltextSearchEnabled;
            }
        }

        bool IField.IsEditable
        {
            get
            {
                return moFieldBase.IsEditable;
            }
        }

        bool IField.IsInherited
        {
            get
            {
                return moFieldBase.IsInherited;
            }
        }

        bool IField.IsPrimaryKey
        {
            get
            {
                return moFieldBase.IsPrimaryKey;
            }
        }

        bool IField.IsPrimaryNameKey
        {
            get
            {
                return moFieldBase.IsPrimaryNameKey;
            }
        }

        bool IField.CanModifyData
        {
            get { return moFieldBase.CanModifyData; }
        }

        bool IField.CanEnterData
        {
            get { return moFieldBase.CanEnterData; }
        }

        bool IField.CanViewData
        {
            get { return moFieldBase.CanViewData; }
        }

        CEntityProxy IField.SecurityLabel
        {
            get { return moFieldBase.SecurityLabel; }
        }

        bool IField.IsRecommended
        {
            get
            {
                return moFieldBase.IsRecommended;
            }
        }

        bool IField.IsRequired
        {
            get
            {
                return moFieldBase.IsRequired;
            }
        }

        bool IField.IsCustomField
        {
            get
            {
                return moFieldBase.IsCustomField;
            }
        }

        bool IField.IsUnique
        {
            get
            {
                return moFieldBase.IsUnique;
            }
        }

        bool IField.IsSearchable
        {
            get
            {
                return moFieldBase.IsSearchable;
            }
        }

        bool IField.IsVirtual
        {
            get
            {
                return moFieldBase.IsVirtual;
            }
        }

        string IField.SchemaName
        {
            get
            {
                return moFieldBase.SchemaName;
            }
        }

        /// <summary>
        /// Passes this wrapper, not moFieldBase, so the group holds the pick-list object.
        /// </summary>
        CFieldGroup IField.AddToFieldGroup(string psGroupName)
        {
            return moFieldBase.AddToFieldGroup(psGroupName, this);
        }

        bool IField.RemoveFromFieldGroup(string psGroupName)
        {
            return moFieldBase.RemoveFromGroup(psGroupName, this);
        }

        string IField.EntityName
        {
            get { return moFieldBase.EntityIDName; }
        }
        #endregion

        #region IPersistData Members

        /// <summary>
        /// Returns FieldID as a decimal string.
        /// </summary>
        string IPersistData.ID
        {
            get
            {
                return moFieldBase.FieldID.ToString();
            }
        }

        int IPersistData.IsDirty
        {
            get { return ((IPersistData)moFieldBase).IsDirty; }
        }

        /// <summary>
        /// The setter pushes the same context into moFieldBase, so base persistence and the option
        /// and delete queries all run against one context.
        /// </summary>
        IPersistContext IPersistData.PersistContext
        {
            get { return moPersistCtx; }
            set
            {
                moPersistCtx = value;
                ((IPersistData)moFieldBase).PersistContext = moPersistCtx;
            }
        }

        ObjectStatus IPersistData.Status
        {
            get
            {
                return ((IPersistData)moFieldBase).Status;
            }
        }

        /// <summary>
        /// Removes every tblListData row for this field, then deletes the field record through the
        /// base; FieldID is read before the base Delete runs.
        /// </summary>
        void IPersistData.Delete()
        {
            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = "DELETE FROM tblListData" + 
                " WHERE FieldListID = " + moFieldBase.FieldID.ToString();
            moPersistCtx.ExecuteNonQuery(loQuery);
            ((IPersistData)moFieldBase).Delete();
        }

        /// <summary>
        /// Validation runs once here, and the base is then told not to validate again. A failed
        /// validation returns without inserting and without clearing the cache.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            if (pbValidate)
            {
                if (!((IPersistData)this).Validate())
                {
                    return;
                }
            }

            ((IPersistData)moFieldBase).Insert(false);
            // Drops the cached options so the next Options call rebuilds its query from the
            // FieldID held after the insert.
            moOptions = null;
        }

        /// <summary>
        /// Loading replaces only base state; an options cache that was already built stays as it
        /// was.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            ((IPersistData)moFieldBase).Load(poArgument);
        }

        void IPersistData.ResetDirty()
        {
            ((IPersistData)moFieldBase).ResetDirty();
        }

        /// <summary>
        /// Follows the same validate-once pattern as Insert, but keeps the option cache.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            if (pbValidate)
            {
                if (!((IPersistData)this).Validate())
                {
                    return;
                }
            }
            ((IPersistData)moFieldBase).Update(false);
        }

        bool IPersistData.Validate()
        {
            return ((IPersistData)moFieldBase).Validate();
        }
        #endregion
    }
}
