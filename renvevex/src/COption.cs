/*
 * Holds one picklist option, made of a stored integer ListValue and a label shown to users, along
 * with the field it belongs to, and saves it to the tblListData table through an IPersistContext.
 * Setters and BindToAttribute record pending changes in two bit-flag fields. The edit flags drive
 * IsDirty and the spreading of a changed label, and the validate flags choose which checks
 * Validate runs. Insert and Update skip clean objects, can validate first, send SQL built with the
 * adaptor's formatting helpers, and then clear the flags through ResetDirty. When Update saves a
 * changed label, UpdateAttributeInstanceValue replaces the old label inside stored document values
 * through a stored procedure. The persist context must be assigned before any persisting or
 * validating call.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class COption : IPersistData, IEntity
    {
        #region Private
        /// <summary>
        /// Assigned only through IPersistData.PersistContext. It supplies ID generation, SQL
        /// execution and value formatting to Insert, Update, Delete, Validate and
        /// UpdateAttributeInstanceValue, so it must be set before any of them runs.
        /// </summary>
        private IPersistContext moPersistCtx;
        private bool mbCacheInfo;
        /// <summary>
        /// Lifecycle state. It stays osUnInitialized until Insert or Load sets osInitialized, and
        /// Delete sets osDeleted. Insert, the ListValue setter and BindToAttribute act only while
        /// it is uninitialized, and Delete acts only when it is initialized.
        /// </summary>
        private ObjectStatus meObjectStatus;
        /// <summary>
        /// efIsDirty makes IsDirty report yes, efLabelChanged makes Update push the label change
        /// into stored documents, and efFieldChanged makes ListOptionOf wrap a bound field object
        /// in a proxy. ResetDirty puts it back to efNoChange.
        /// </summary>
        private ListOptionEditFlags meEditFlag;
        /// <summary>
        /// Selects the checks that Validate runs. vfValidateLabel comes from the ListLabel setter
        /// and vfValidateValue from the ListValue setter. BindToAttribute sets vfVerifyField for a
        /// proxy and clears it for a loaded field object.
        /// </summary>
        private ListOptionValidateFlags meValidateFlag;
        private string msObjectSpaceID = string.Empty;
        /// <summary>
        /// Label held before the first ListLabel assignment since the last reset. UpdateAttributeInstanceValue uses it
        /// as the text to search for in stored values. ResetDirty and Load empty it.
        /// </summary>
        private string msOldListLabel = string.Empty;
        private string msListLabel = string.Empty;
        /// <summary>
        /// Owning field: a CFieldPicklist, a CFieldEnumerator or a CEntityProxy. Load creates a
        /// proxy when none is bound. Its EntityID is written as FieldListID and scopes the
        /// duplicate checks.
        /// </summary>
        private IEntity moField;
        /// <summary>
        /// ListDataID of the stored row. It is 0 until a successful Insert or a Load sets it.
        /// </summary>
        private int miOID;
        private int miListValue;
        /// <summary>
        /// Each member is a distinct bit, so the values combine with | and are tested with &amp;.
        /// efNoChange and vfNotSet are zero and mean that no bit is set.
        /// </summary>
        [Flags()]
        private enum ListOptionEditFlags
        {
            efNoChange = 0,
            efIsDirty = 1,
            efLabelChanged = 2,
            efFieldChanged = 4
        }
        [Flags()]
        private enum ListOptionValidateFlags
        {
            vfNotSet = 0,
            vfValidateLabel = 1,
            vfVerifyField = 2,
            vfValidateValue = 4
        }
        #endregion
        #region Construction
        /// <summary>
        /// A new option has OID 0 and is uninitialized, which is the only state in which
        /// BindToAttribute, the ListValue setter and Insert take effect.
        /// </summary>
        public COption()
        {
            miOID = 0;
            meObjectStatus = ObjectStatus.osUnInitialized;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Attaches the owning field, and only while the option is uninitialized. A loaded field
        /// object must not be unsaved or deleted, otherwise the error is raised and the method
        /// returns without binding. A proxy is accepted only when its type code is etPickListField.
        /// Anything else throws, and that includes null, because null matches none of the type
        /// tests.
        /// </summary>
        public void BindToAttribute(IEntity poAttribute)
        {
            if (meObjectStatus != ObjectStatus.osUnInitialized)
                return;
            if (poAttribute is CFieldPicklist)
            {
                var loFld = (IPersistData)poAttribute;
                if (loFld.Status == ObjectStatus.osUnInitialized || loFld.Status == ObjectStatus.osDeleted)
                {
                    // 12297;COption:BindToAttribute;Cannot bind to attribute. It is deleted or unsaved.
                    modErrorHandling.RaiseError(agcCO.mERRPickListOptionDeleteOrUnsaved, "COption:BindToAttribute");
                    return;
                }
                moField = poAttribute;
                // The XOR clears vfVerifyField only because the test proves the bit is set.
                // Without the test, the XOR would set the bit instead.
                if ((meValidateFlag & ListOptionValidateFlags.vfVerifyField) == ListOptionValidateFlags.vfVerifyField)
                    meValidateFlag = meValidateFlag ^ ListOptionValidateFlags.vfVerifyField;
            }
            else if (poAttribute is CFieldEnumerator)
            {
                var loFld = (IPersistData)poAttribute;
                if (loFld.Status == ObjectStatus.osUnInitialized || loFld.Status == ObjectStatus.osDeleted)
                {
                    modErrorHandling.RaiseError(agcCO.mERRPickListOptionDeleteOrUnsaved, "COption:BindToAttribute");
                    return;
                }
                moField = poAttribute;
                if ((meValidateFlag & ListOptionValidateFlags.vfVerifyField) == ListOptionValidateFlags.vfVerifyField)
                    meValidateFlag = meValidateFlag ^ ListOptionValidateFlags.vfVerifyField;
            }
            else if (poAttribute is CEntityProxy && poAttribute.EntityTypeCode == (int)CEntityTypes.etPickListField)
            {
                moField = poAttribute;
                meValidateFlag |= ListOptionValidateFlags.vfVerifyField;
            }
            else
            {
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }

            // Both bits are needed: efIsDirty lets Insert or Update proceed, and efFieldChanged
            // makes ListOptionOf build a proxy from a bound object that is not a proxy.
            meEditFlag = meEditFlag | ListOptionEditFlags.efIsDirty | ListOptionEditFlags.efFieldChanged;
        }
        #endregion
        #region Accessors

        /// <summary>Gets the field to which this list option belongs.</summary>
        /// <value>The associated field.</value>
        /// <remarks >
        /// Use CEntityProxy here to prevent Multiply Instantiation.
        /// </remarks>
        public CEntityProxy ListOptionOf
        {
            // When efFieldChanged is set, the result is moField if it is already a proxy, or else
            // a new proxy filled from moField. Otherwise moField is cast directly, which works
            // after Load because Load always leaves a proxy there.
            get
            {
                CEntityProxy loField = null;
                if ((meEditFlag & ListOptionEditFlags.efFieldChanged) == ListOptionEditFlags.efFieldChanged)
                {
                    if (moField == null)
                        loField = null;
                    if (moField is CEntityProxy)
                        loField = (CEntityProxy)moField;
                    else
                    {
                        // A new proxy is built from the field object on every read, so two reads
                        // return different proxy instances, and moField itself is left unchanged.
                        loField = new CEntityProxy();
                        var loArg = new CLoadFromIEntity();
                        loArg.Entity = moField;
                        ((ISerializable)loField).Deserialize(loArg);
                    }
                }
                else
                    loField = (CEntityProxy)moField;
                return loField;
            }
        }
        /// <summary>Gets the option ID.</summary>
        /// <value>A unique integer identifier associated with this instance of COption.</value>
        public int OID
        {
            get
            {
                return miOID;
            }
        }

        /// <summary>Gets or sets the value of the list item that is displayed to the user.</summary>
        /// <value>A string value displayed for the list item.</value>
        /// <remarks>Maximum 255 chars.</remarks>
        public string ListLabel
        {
            get
            {
                return msListLabel;
            }
            set
            {
                // The label held before the first pending change is saved so that Update can find
                // stored values that still hold it. Assigning the same text again still marks the
                // option dirty and flags the label as changed.
                if ((meEditFlag & ListOptionEditFlags.efLabelChanged) != ListOptionEditFlags.efLabelChanged)
                    msOldListLabel = msListLabel;
                msListLabel = value;
                meEditFlag = meEditFlag | ListOptionEditFlags.efIsDirty | ListOptionEditFlags.efLabelChanged;
                meValidateFlag |= ListOptionValidateFlags.vfValidateLabel;
            }
        }

        /// <summary>Gets or sets the value of the list item that is saved in the database.</summary>
        /// <value>An integer value saved in the database for the list item.</value>
        public int ListValue
        {
            get
            {
                return miListValue;
            }
            set
            {
                // The setter is ignored once the option is inserted or loaded. Update writes only
                // the label and the modification date, and the uniqueness check on the value runs
                // only before insert.
                if (meObjectStatus == ObjectStatus.osUnInitialized)
                {
                    miListValue = value;
                    meEditFlag |= ListOptionEditFlags.efIsDirty;
                    meValidateFlag |= ListOptionValidateFlags.vfValidateValue;
                }
            }
        }

        #endregion
        #region IEntity Methods

        /// <summary>
        /// Gets a unique identifier of this metadata object.
        /// </summary>
        /// <value>
        /// A value of 0 indicates the object has not been saved to the database.
        /// </value>
        int IEntity.EntityID
        {
            get
            {
                // Returns 0 until the option has been saved or loaded.
                return this.miOID;
            }
        }

        /// <summary>
        /// Gets the entity name.
        /// </summary>
        /// <value>The list label of the option.</value>
        string IEntity.EntityIDName
        {
            get
            {
                // Returns the current label, which can differ from the stored one while a change
                // is pending.
                return msListLabel;
            }
        }
        /// <summary>
        /// Gets the entity code.
        /// </summary>
        /// <value>The type code.</value>
        int IEntity.EntityTypeCode
        {
            get
            {
                return (int)CEntityTypes.etPickListOption;
            }
        }

        /// <summary>
        /// Gets the entity version name.
        /// </summary>
        /// <value>An empty string.</value>
        string IEntity.EntityTypeName
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Gets the major version number of this instance.
        /// </summary>
        /// <value>0.</value>
        int IEntity.MajorVersion
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets the minor version.
        /// </summary>
        /// <value>0.</value>
        int IEntity.MinorVersion
        {
            get
            {
                return 0;
            }
        }
        #endregion
        #region IPersistData Methods
        string IPersistData.ID
        {
            get
            {
                // Gives the OID as text, for example "0" before the option is saved.
                return miOID.ToString();
            }
        }
        int IPersistData.IsDirty
        {
            get
            {
                // Only the efIsDirty bit counts. efLabelChanged or efFieldChanged alone would
                // still report the option as not dirty.
                if ((meEditFlag & ListOptionEditFlags.efIsDirty) != ListOptionEditFlags.efIsDirty)
                    return (int)IsDirty.idNo;
                return (int)IsDirty.idYes;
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
        /// Clears all pending-change state. Insert and Update call it last, after the label has
        /// been pushed into documents, because that step still needs msOldListLabel.
        /// </summary>
        void IPersistData.ResetDirty()
        {
            meEditFlag = ListOptionEditFlags.efNoChange;
            meValidateFlag = ListOptionValidateFlags.vfNotSet;
            msOldListLabel = string.Empty;
        }
        /// <summary>
        /// Runs only for an uninitialized, dirty option. When pbValidate is true and Validate
        /// fails, it returns quietly, because Validate has already raised the error. It gets the
        /// next ID for the etPickListOption type and then inserts the row, with the created and
        /// modified dates set to the same UTC time.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            if (meObjectStatus != ObjectStatus.osUnInitialized)
                return;
            if (((IPersistData)this).IsDirty == (int)IsDirty.idNo)
                return;
            if (pbValidate)
            {
                if (((IPersistData)this).Validate() == false)
                    return;
            }
            var loGen = new CAutoValueGenerator();
            string lsNextID = loGen.GetNextID(moPersistCtx, (int)CEntityTypes.etPickListOption);

            DateTime ltCurrentTime = modDateTime.UTCNow();
            var loSQL = new CPassThroughQuery();
            string lsSQL = " INSERT INTO tblListData (ListDataID,FieldListID,ListValue,ListLabel,CreatedDate,ModifiedDate) VALUES (";
            lsSQL = lsSQL + lsNextID + "," + moField.EntityID.ToString();
            lsSQL = lsSQL + "," + miListValue.ToString();
            // The label goes through the adaptor's string formatter with a length of 255, which
            // matches the 255-character limit stated for ListLabel.
            lsSQL = lsSQL + "," + moPersistCtx.Adaptor().DBStringW(msListLabel, false, 255);
            lsSQL = lsSQL + "," + moPersistCtx.Adaptor().DBDateTime(ltCurrentTime);
            lsSQL = lsSQL + "," + moPersistCtx.Adaptor().DBDateTime(ltCurrentTime);
            lsSQL = lsSQL + ")";
            loSQL.SQL = lsSQL;
            // The generated ID is adopted only when the insert reports at least one affected row.
            if (moPersistCtx.ExecuteNonQuery(loSQL) > 0)
                miOID = System.Convert.ToInt32(lsNextID);
            meObjectStatus = ObjectStatus.osInitialized;
            ((IPersistData)this).ResetDirty();
        }
        /// <summary>
        /// Runs only for an initialized option. It removes the row by ListDataID and marks the
        /// option osDeleted, so a second call does nothing. Stored document values that hold the
        /// label are not changed here.
        /// </summary>
        void IPersistData.Delete()
        {
            if (meObjectStatus != ObjectStatus.osInitialized)
                return;
            var loSQL = new CPassThroughQuery();
            loSQL.SQL = " DELETE FROM tblListData WHERE ListDataID = " + miOID.ToString();
            moPersistCtx.ExecuteNonQuery(loSQL);
            meObjectStatus = ObjectStatus.osDeleted;
        }
        /// <summary>
        /// Handles only CLoadFromDataset, and any other argument type leaves the object unchanged.
        /// It reads the ListDataID, FieldListID, FieldListIDName, ListLabel and ListValue columns
        /// from the row and fills the field proxy with the etPickListField type code.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                var loArg = (CLoadFromDataset)poArgument;
                var loFields = loArg.Fields;
                msOldListLabel = string.Empty;
                miOID = System.Convert.ToInt32(loFields["ListDataID"]);
                if (moField == null)
                    moField = new CEntityProxy();
                ((CEntityProxy)moField).EntityTypeCode = (int)CEntityTypes.etPickListField;
                ((CEntityProxy)moField).EntityID = System.Convert.ToInt32(loFields["FieldListID"]);
                ((CEntityProxy)moField).EntityIDName = loFields["FieldListIDName"]?.ToString() ?? "";
                // A null or DBNull label becomes an empty string, because DBNull.ToString returns
                // empty and the null case falls back to "".
                msListLabel = loFields["ListLabel"]?.ToString() ?? "";
                miListValue = System.Convert.ToInt32(loFields["ListValue"]);
                mbCacheInfo = loArg.Cache;
                msObjectSpaceID = loArg.ObjectSpaceID;
                
                meObjectStatus = ObjectStatus.osInitialized; ;
            }
        }
        /// <summary>
        /// Runs only for an initialized option. It skips a clean option, and when pbValidate is true it stops if
        /// validation fails. It writes only ModifiedDate and ListLabel, found by ListDataID, then
        /// clears the pending state.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            if (meObjectStatus != ObjectStatus.osInitialized)
                return;
            if (((IPersistData)this).IsDirty == (int)IsDirty.idNo)
                return;
            if (pbValidate)
            {
                if (((IPersistData)this).Validate() == false)
                    return;
            }
            var loSQL = new CPassThroughQuery();
            string lsSQL = " UPDATE tblListData SET  ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " ,ListLabel = " + moPersistCtx.Adaptor().DBStringW(msListLabel, false, 255) + " WHERE ListDataID = " + miOID.ToString();
            loSQL.SQL = lsSQL;
            moPersistCtx.Execute(loSQL);
            // Runs only when the label was set since the last reset. It must come before
            // ResetDirty, which empties msOldListLabel.
            if ((meEditFlag & ListOptionEditFlags.efLabelChanged) == ListOptionEditFlags.efLabelChanged)
                UpdateAttributeInstanceValue();
            ((IPersistData)this).ResetDirty();
        }
        /// <summary>
        /// Requires a bound field with a nonzero EntityID and a label that is not empty. The
        /// uniqueness check on the value runs only for a new option whose value was set. The label
        /// checks run only when the label was set. Each failure raises its error and returns false,
        /// and passing every check returns true.
        /// </summary>
        bool IPersistData.Validate()
        {
            CFieldPicklist loField = null;
            if (moField.EntityID == 0)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_OPTION_NOT_BOUND, "COption:IPersistData_Validate");
                return false;
            }
            if (string.IsNullOrEmpty(msListLabel))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_OPTION_LABEL_NOTSET, "COption:IPersistData_Validate");
                return false;
            }
            var loSQL = new CPassThroughQuery();
            // Counts the rows of the same field that have the same ListValue. Any count above zero
            // rejects the option, so two options of one field never share a stored number when
            // inserted with validation.
            if ((meValidateFlag & ListOptionValidateFlags.vfValidateValue) == ListOptionValidateFlags.vfValidateValue && meObjectStatus == ObjectStatus.osUnInitialized)
            {
                loSQL.SQL = " SELECT COUNT(*) FROM tblListData WHERE FieldListID = " + moField.EntityID.ToString() + " AND ListValue = " + miListValue.ToString();
                if (System.Convert.ToInt32(moPersistCtx.ExecuteScalar(loSQL, "0")) > 0)
                {
                    // The field is loaded here only to put its FieldName in the error, next to the
                    // duplicate value.
                    loField = (CFieldPicklist)ListOptionOf.GetEntity((IDB)moPersistCtx);
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_LIST_VALUE, "COption:IPersistData_Validate", miListValue.ToString(), loField.FieldName);
                    return false;
                }
            }

            if ((meValidateFlag & ListOptionValidateFlags.vfValidateLabel) == ListOptionValidateFlags.vfValidateLabel)
            {
                // Matches any label that contains ';' or '|'. For example, "Red|Blue" is rejected.
                // The '|' character is what UpdateAttributeInstanceValue wraps around labels when
                // it searches stored values.
                if (System.Text.RegularExpressions.Regex.IsMatch(msListLabel, ".*[;|].*"))
                {
                    // Invalid list label.
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_OPTION_LABEL_CONTAINS_INVALID_CHARACTERS, "COption:IPersistData_Validate", msListLabel);
                    return false;
                }

                // ListDataID <> miOID leaves out this option's own row, so saving an unchanged
                // label again does not count as a duplicate. For a new option, miOID is 0.
                loSQL.SQL = " SELECT COUNT(*) FROM tblListData WHERE ListDataID <> " + miOID.ToString() + " AND FieldListID = " + moField.EntityID.ToString() + " AND ListLabel = " + moPersistCtx.Adaptor().DBStringW(msListLabel, false, 255);
                if (System.Convert.ToInt32(moPersistCtx.ExecuteScalar(loSQL, "0")) > 0)
                {
                    loField = (CFieldPicklist)ListOptionOf.GetEntity((IDB)moPersistCtx);
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_LIST_LABEL, "COption:IPersistData_Validate", msListLabel, loField.FieldName);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Loads the picklist field, takes its schema name as the attribute, looks up a table name
        /// in the CDB schema by the field's EntityID, and runs apReplaceOptionInInstance with a
        /// CUpdatePicklistArg. The persist context must be a CDB for the cast to work.
        /// </summary>
        private void UpdateAttributeInstanceValue()
        {
            var loPersistence = (CDB)moPersistCtx;
            var loArg = new CUpdatePicklistArg();
            var loField = (CFieldPicklist)ListOptionOf.GetEntity((IDB)moPersistCtx);
            loArg.AttributeName = loField.SchemaName;
            loArg.TableName = loPersistence.Schema.Entities.Item(loField.EntityID.ToString()).SchemaName;
            // For an empty label, "|old|" is replaced with nothing as a single-select value, and
            // for multi-select fields a second call also searches "|old". Validate rejects empty
            // labels, so this branch runs only when Update is called with pbValidate false.
            if (string.IsNullOrEmpty(msListLabel))
            {
                loArg.ReplaceWith = "";
                loArg.Find = "|" + msOldListLabel + "|";
                loArg.IsMultiPicklist = false;
                moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, (int)CHelper.DBSupplementalStoredProcedures.apReplaceOptionInInstance, this, loArg);
                if (loField.AllowMultiSelect == true)
                {
                    loArg.Find = "|" + msOldListLabel;
                    loArg.IsMultiPicklist = loField.AllowMultiSelect;
                    moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, (int)CHelper.DBSupplementalStoredProcedures.apReplaceOptionInInstance, this, loArg);
                }
            }
            else
            {
                // Renaming "Red" to "Crimson" searches for "|Red|" and replaces it with
                // "|Crimson|". The multi-select flag is taken from the field.
                loArg.Find = "|" + msOldListLabel + "|";
                loArg.ReplaceWith = "|" + msListLabel + "|";
                loArg.IsMultiPicklist = loField.AllowMultiSelect;
                moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, (int)CHelper.DBSupplementalStoredProcedures.apReplaceOptionInInstance, this, loArg);
            }
        }
        #endregion
    }
}
