/*
 * Defines the ftCreator field type as an adapter around a CFieldBase that holds all of its state.
 * The constructor fixes it as required, non-custom and without list data. Every public and
 * interface property reads or writes that base, and the group calls pass the adapter itself to it.
 * Load, ResetDirty, Validate, IsDirty and Status all go to the base, and the PersistContext setter
 * stores the context here and hands it to the base too.
 */
using dmsHelper;

namespace renvevex {
    ///<summary>CFieldCreator implements IField</summary>
    public class CFieldCreator : IField, dmsHelper.IPersistData, renvevex.IEntity {
        /// <summary>
        /// Set by the PersistContext setter at the same moment as the base's context, and returned
        /// by its getter.
        /// </summary>
        private dmsHelper.IPersistContext moPersistCtx = null;
        private string msObjectSpaceID = string.Empty;
        /// <summary>
        /// The sole holder of the field's settings. It is assigned only in the constructor, so it
        /// is never null after construction.
        /// </summary>
        private CFieldBase moFieldBase = null;

        public CFieldCreator() {
            moFieldBase = new CFieldBase();
            moFieldBase.FieldType = DBFieldTypeEnum.ftCreator;
            // There is no list data and only single selection, so unlike the bit-mask field this
            // type has no option list to load or delete.
            moFieldBase.HasListData = false;
            moFieldBase.AllowMultipleSelection = false;
            // IsRequired and IsCustomField have no public setters in this class, so these
            // constructor values are the only ones it assigns. The IField getters read them back
            // from the base.
            moFieldBase.IsRequired = true;
            moFieldBase.IsCustomField = false;
            moFieldBase.AutoGenerate = false;
            moFieldBase.LastGeneratedValue = string.Empty;
            moFieldBase.StepValue = -1;
        }

        public CFieldGroups FieldGroups {
            get {
                return moFieldBase.FieldGroups;
            }

        }

        /// <summary>
        /// This property is read-only here and comes straight from the base.
        /// </summary>
        public int AttributeOf {
            get {
                return moFieldBase.AttributeOf;
            }

        }

        public string Description {
            get {
                return (moFieldBase.Description);
            }

            set {
                moFieldBase.Description = value;
            }

        }

        public PublishStateEnum PublishState {
            get {
                return (moFieldBase.PublishState);
            }
        }

        public bool IsSearchable {
            get {
                return (moFieldBase.IsSearchable);
            }

            set {
                moFieldBase.IsSearchable = value;
            }

        }

        public bool IsEditable {
            get {
                return (moFieldBase.IsEditable);
            }

            set {
                moFieldBase.IsEditable = value;
            }

        }

        public bool IsRecommended {
            get {
                return (moFieldBase.IsRecommended);
            }
            set {
                moFieldBase.IsRecommended = value;
            }

        }

        public int FieldPosition {
            get {
                return (moFieldBase.FieldPosition);
            }

            // The value goes to the base as an int without being narrowed to short, unlike the
            // bit-mask and currency adapters.
            set {
                moFieldBase.FieldPosition = value;
            }

        }

        /// <summary>
        /// OID, IField.FieldID and IEntity.EntityID all return the base FieldID.
        /// </summary>
        public int OID {
            get {
                return moFieldBase.FieldID;
            }

        }
        public string FieldName {
            get {
                return moFieldBase.FieldName;
            }

            set {
                moFieldBase.FieldName = value;
            }

        }

        public DBFieldTypeEnum FieldType {
            get {
                return (moFieldBase.FieldType);
            }

        }

        public string SchemaName {
            get {
                return (moFieldBase.SchemaName);
            }
        }

        public int DisplayMask {
            get {
                return moFieldBase.DisplayMask;
            }

            set {
                moFieldBase.DisplayMask = value;
            }

        }

        public bool IsCustomField {
            get {
                return moFieldBase.IsCustomField;
            }

        }

        /// <summary>
        /// This is the base's EntityID. IEntity.EntityID further down returns FieldID instead, so
        /// the two properties can differ.
        /// </summary>
        public int EntityID {
            get {
                return (moFieldBase.EntityID);
            }

        }

        public bool IsIndexed {
            get {
                return (moFieldBase.IsIndexed);
            }

            set {
                moFieldBase.IsIndexed = value;
            }

        }
        /// <summary>
        /// The IField members give read-only access to the base. EntityName comes from the base
        /// EntityIDName, and flags such as IsUnique, IsVirtual, IsInherited, IsPrimaryKey and
        /// IsFulltextSearchEnabled appear only through this interface.
        /// </summary>
        string renvevex.IField.EntityName {
            get {
                return (moFieldBase.EntityIDName);
            }

        }

        CFieldGroups renvevex.IField.FieldGroups {
            get {
                return moFieldBase.FieldGroups;
            }

        }

        DBFieldTypeEnum renvevex.IField.FieldType {
            get {
                return (moFieldBase.FieldType);
            }

        }
        PublishStateEnum renvevex.IField.PublishState {
            get {
                return (moFieldBase.PublishState);
            }
        }

        int renvevex.IField.EntityID {
            get {
                return (moFieldBase.EntityID);
            }

        }

        string renvevex.IField.Description {
            get {
                return (moFieldBase.Description);
            }

        }

        bool renvevex.IField.IsIndexed {
            get {
                return (moFieldBase.IsIndexed);
            }

        }

        int renvevex.IField.AttributeOf {
            get {
                return moFieldBase.AttributeOf;
            }
        }

        int renvevex.IField.DisplayMask {
            get {
                return moFieldBase.DisplayMask;
            }
        }

        int renvevex.IField.FieldID {
            get {
                return moFieldBase.FieldID;
            }
        }

        string renvevex.IField.FieldName {
            get {
                return moFieldBase.FieldName;
            }
        }
        int renvevex.IField.FieldPosition {
            get {
                return moFieldBase.FieldPosition;
            }
        }

        bool renvevex.IField.IsFulltextSearchEnabled {
            get {
                return (moFieldBase.IsFulltextSearchEnabled);
            }

        }

        bool renvevex.IField.IsEditable {
            get {
                return (moFieldBase.IsEditable);
            }

        }

        bool renvevex.IField.IsInherited {
            get {
                return (moFieldBase.IsInherited);
            }

        }

        bool renvevex.IField.IsPrimaryKey {
            get {
                return (moFieldBase.IsPrimaryKey);
            }

        }

        bool renvevex.IField.IsPrimaryNameKey {
            get {
                return (moFieldBase.IsPrimaryNameKey);
            }

        }

        bool renvevex.IField.CanModifyData {
            get {
                return (moFieldBase.CanModifyData);
            }

        }

        bool renvevex.IField.CanEnterData {
            get {
                return (moFieldBase.CanEnterData);
            }

        }

        bool renvevex.IField.CanViewData {
            get {
                return (moFieldBase.CanViewData);
            }

        }

        bool renvevex.IField.IsRecommended {
            get {
                return (moFieldBase.IsRecommended);
            }

        }

        bool renvevex.IField.IsRequired {
            get {
                return (moFieldBase.IsRequired);
            }

        }

        bool renvevex.IField.IsCustomField {
            get {
                return (moFieldBase.IsCustomField);
            }

        }

        bool renvevex.IField.IsUnique {
            get {
                return (moFieldBase.IsUnique);
            }

        }

        bool renvevex.IField.IsSearchable {
            get {
                return (moFieldBase.IsSearchable);
            }

        }
        bool renvevex.IField.IsVirtual {
            get {
                return (moFieldBase.IsVirtual);
            }
        }

        CEntityProxy renvevex.IField.SecurityLabel {
            get {
                return moFieldBase.SecurityLabel;
            }
        }

        string renvevex.IField.SchemaName {
            get {
                return (moFieldBase.SchemaName);
            }
        }

        /// <summary>
        /// Passes this adapter as the member object along with the group name, and returns whatever
        /// the base gives back.
        /// </summary>
        CFieldGroup renvevex.IField.AddToFieldGroup(string psGroupName) {
            return (moFieldBase.AddToFieldGroup(psGroupName, this));
        }

        bool renvevex.IField.RemoveFromFieldGroup(string psGroupName) {
            return (moFieldBase.RemoveFromGroup(psGroupName, this));
        }

        /// <summary>
        /// Through IEntity the field presents its own FieldID and FieldName as its identity, not
        /// the base's EntityID.
        /// </summary>
        int renvevex.IEntity.EntityID {
            get {
                return (moFieldBase.FieldID);
            }

        }

        string renvevex.IEntity.EntityIDName {
            get {
                return (moFieldBase.FieldName);
            }

        }

        /// <summary>
        /// The field reports itself as an attribute entity, with an empty type name and a fixed
        /// version of 0.0.
        /// </summary>
        int renvevex.IEntity.EntityTypeCode {
            get {
                return ((int) EntityTypeEnum.dmAttribute);
            }

        }

        string renvevex.IEntity.EntityTypeName {
            get {
                return (string.Empty);
            }

        }

        int renvevex.IEntity.MajorVersion {
            get {
                return (0);
            }

        }

        int renvevex.IEntity.MinorVersion {
            get {
                return (0);
            }

        }

        /// <summary>
        /// FieldID as decimal text; for example, 7 gives "7".
        /// </summary>
        string dmsHelper.IPersistData.ID {
            get {
                return (moFieldBase.FieldID.ToString());
            }

        }

        /// <summary>
        /// Dirty state comes only from the base, because this class keeps no settings of its own
        /// that could change.
        /// </summary>
        int dmsHelper.IPersistData.IsDirty {
            get {
                return ((IPersistData) moFieldBase).IsDirty;
            }

        }
        /// <summary>
        /// The setter forwards the context to the base, so the base holds the same context that the
        /// getter returns.
        /// </summary>
        IPersistContext IPersistData.PersistContext {
            get {
                return moPersistCtx;
            }

            set {
                moPersistCtx = value;
                ((IPersistData) moFieldBase).PersistContext = value;
            }

        }

        ObjectStatus IPersistData.Status {
            get {
                return (((IPersistData) moFieldBase).Status);
            }

        }

        void IPersistData.Delete() {
        }

        void IPersistData.Insert(bool pbValidate) {
        }

        /// <summary>
        /// Loads through the base. The creator adds no settings of its own, so nothing is unpacked
        /// afterwards.
        /// </summary>
        void IPersistData.Load(IArguments poArgument) {
            ((IPersistData) moFieldBase).Load(poArgument);
        }

        void IPersistData.ResetDirty() {
            ((IPersistData) moFieldBase).ResetDirty();
        }

        void IPersistData.Update(bool pbValidate) {
        }

        /// <summary>
        /// Validation belongs entirely to the base; the creator adds no range or default checks.
        /// </summary>
        bool IPersistData.Validate() {
            return ((IPersistData) moFieldBase).Validate();
        }
    }

    }
