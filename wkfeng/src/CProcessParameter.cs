/*
 * Holds one workflow process parameter: its type, value, range and flag bits, which it loads from
 * a data row and writes back through a data handler. Deserialize takes a row (CLoadFromDataset),
 * fills every field and clears the dirty flag; a separate call with CLoadParentInfo only sets the
 * owning process ID. The Value setter checks each incoming value against the parameter's data type
 * and keeps the paValueSet bit in maAttributes in step with it. Serialize turns the value into a
 * string, then either adds a new stored row or updates the existing one. The
 * wkflib.IParameterValue members are read-only views onto the same fields.
 */
using System;
using System.Linq;
using System.Data;
using Renrato.Common;

namespace wkfeng
{
    public class CProcessParameter : WkfHelper.ISerializable, wkflib.IParameterValue
    {
        /// <summary>
        /// Stored at the end of a dataset load; Serialize uses it ahead of the provider passed in
        /// to that call.
        /// </summary>
        private WkfHelper.IWkfDataHandler moDataHandler;
        //from db
        private int mlProcessID;
        /// <summary>
        /// -1 means no stored instance row exists yet: Deserialize then reads the default value,
        /// and Serialize takes the Add path for any value of 0 or less.
        /// </summary>
        private int mlProcDataID;
        /// <summary>
        /// Decides which values the Value setter accepts, how Min and Max are normalised and how a
        /// loaded string is parsed, so it has to be set before any of these run.
        /// </summary>
        private EnumDataType meDatatype;
        private Object mvValue;
        /// <summary>
        /// Bit flags: paValueSet set means the parameter holds a value, and paRequired marks it as
        /// required; loading combines the template and instance flags.
        /// </summary>
        private int maAttributes;
        /// <summary>
        /// Meaning follows the data type: an OLE Automation date number for date and time types, a
        /// whole number for text, the plain number for numbers, and 0 for every other type.
        /// </summary>
        private double mdMin;
        private double mdMax;
        private String msName = String.Empty;
        private String msDisplayName = String.Empty;
        private String msDescription = String.Empty;
        private modEnumerator.CreatorTypeEnum meCreatorType;
        private ParameterTypeEnum meParameterType;
        private CExtAttributesCollection mcolExtendedAttribute;
        /// <summary>
        /// Raw text that is parsed into mcolExtendedAttribute only when ExtendedAttributes is first
        /// read.
        /// </summary>
        private String msExtendedAttributes = String.Empty;
        private String msRelevance = String.Empty;
        private String msLookupTypeCode = String.Empty;
        private String msListAttribute = String.Empty;
        //behaviour
        private wkfEditModeEnum meEditMode;
        /// <summary>
        /// Set by every pass through the Value setter and cleared by a load, or by Serialize when
        /// asked to.
        /// </summary>
        private bool mbIsDirty;

        ///Class initialize
        public CProcessParameter()
        {
            // -1 marks a parameter that has not been stored yet.
            this.mlProcDataID = -1;
            //default datatype text, default value, default attrib, default min max
            this.meDatatype = EnumDataType.dtText;
            this.mvValue = null;
            this.maAttributes = 0;
            this.mdMin = 0;
            this.mdMax = 0;

            this.meCreatorType = modEnumerator.CreatorTypeEnum.ctSystemDefined;
            this.meParameterType = ParameterTypeEnum.ptIn;
            // A new parameter can be edited; Deserialize replaces this mode with the one carried
            // by the load argument.
            this.meEditMode = wkfEditModeEnum.emNew;
        }

        //the gets

        public CExtAttributesCollection ExtendedAttributes
        {
            get
            {
                // Built once, using the edit mode of that moment; a later load that changes
                // msExtendedAttributes does not rebuild a collection that already exists.
                if (mcolExtendedAttribute == null)
                {
                    mcolExtendedAttribute = new CExtAttributesCollection();
                    mcolExtendedAttribute.Load(meEditMode, msExtendedAttributes);
                }
                return mcolExtendedAttribute;
            }
        }

        public int ID
        {
            get
            {
                return mlProcDataID;
            }
        }
        public String Name
        {
            get
            {
                return msName;
            }
        }
        public String DisplayName
        {
            get
            {
                return msDisplayName;
            }
        }
        public String Description
        {
            get
            {
                return msDescription;
            }
        }
        public EnumDataType Datatype
        {
            get
            {
                return meDatatype;
            }
        }
        public Object Value
        {
            set
            {
                // Parameters that are read-only, including any that Serialize has just added, are
                // routed to the read-only error.
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CProcessParameter: Value");
                }
                bool lbThrow = true;
                // we assume this is a variable reference - check if value is in form "[VARIABLENAME]"
                if (value is String && ((System.String)value).StartsWith("[") && ((System.String)value).EndsWith("]"))
                {
                    lbThrow = false;
                    this.mvValue = (System.String)value;
                }
                else
                {
                    // A null value clears the value-set flag; the XOR runs only when the bit is
                    // set, so it clears it and never turns it on.
                    if (value == null)
                    {
                        // reset the attributes to not include null value
                        if ((maAttributes & (int)modEnumerator.AttributesEnum.paValueSet) == (int)modEnumerator.AttributesEnum.paValueSet)
                        {
                            maAttributes ^= (int)modEnumerator.AttributesEnum.paValueSet;
                        }
                        mvValue = null;
                        lbThrow = false;
                    }
                    else if (value is short || value is int || value is float || value is double || value is decimal)
                    {
                        if (meDatatype == EnumDataType.dtNumber)
                        {
                            lbThrow = false;
                            mvValue =(double)Convert.ToDecimal(value);
                        }
                    }
                    else if (value is DateTime)
                    {
                        // Each of the three date types stores the DateTime unchanged; the time
                        // part is not cut from dtDate values.
                        if (meDatatype == EnumDataType.dtDate || meDatatype == EnumDataType.dtTime || meDatatype == EnumDataType.dtDateTime)
                        {
                            lbThrow = false;

                            if (meDatatype == EnumDataType.dtDate)
                            {
                                mvValue =(DateTime)value;
                            }
                            else if (meDatatype == EnumDataType.dtTime)
                            {
                                mvValue = (DateTime)value;
                            }
                            else
                            {
                                mvValue = (DateTime)value;
                            }
                        }
                    }
                    else if (value is String)
                    {
                        // Strings are accepted for text and lookup parameters only.
                        if (meDatatype == EnumDataType.dtText || meDatatype == EnumDataType.dtLookup)
                        {
                            lbThrow = false;
                            this.mvValue = (String)value;
                        }
                    }
                    else if (value is Boolean && meDatatype == EnumDataType.dtBoolean)
                    {
                        lbThrow = false;
                        Boolean bResult;
                        mvValue = Boolean.TryParse(value.ToString(), out bResult) ? bResult : Convert.ToBoolean(Convert.ToInt32(value));
                    }
                }

                String sDataType = String.Empty;
                // Every pairing the branches above did not match leaves lbThrow true, e.g. the
                // string "12" on a dtNumber parameter reports "String" against "numeric".
                if (lbThrow)
                {
                    // Cast by underlying value; a data type not listed below leaves sDataType
                    // empty in the error text.
                    switch ((wkfDataTypeEnum)this.meDatatype)
                    {
                        case wkfDataTypeEnum.dtBoolean:
                            sDataType = "boolean";
                            break;
                        case wkfDataTypeEnum.dtTime:
                            sDataType = "time";
                            break;
                        case wkfDataTypeEnum.dtDate:
                            sDataType = "date";
                            break;
                        case wkfDataTypeEnum.dtDateTime:
                            sDataType = "datetime";
                            break;
                        case wkfDataTypeEnum.dtLookup:
                            sDataType = "Lookup";
                            break;
                        case wkfDataTypeEnum.dtText:
                            sDataType = "text";
                            break;
                        case wkfDataTypeEnum.dtNumber:
                            sDataType = "numeric";
                            break;
                    }
                    modErrorHandling.RaiseError(modErrorNumbers.CP_ERR_TYPE_MISSMATCH, "CProcessParameter: Value", value.GetType().Name, sDataType);
                }
                else
                {
                    // A stored non-null value sets paValueSet, so IsNullValue then reads false; a
                    // stored null clears it.
                    this.IsNullValue = Object.Equals(this.mvValue, null);
                }

                // Marked dirty even when the new value equals the old one.
                mbIsDirty = true;
            }
            get
            {
                return mvValue;
            }
        }

        /// <summary>
        /// The reverse of the paValueSet bit: a new parameter with attributes 0 reads as null until
        /// a value is set.
        /// </summary>
        public bool IsNullValue
        {
            set
            {
                if (!value)
                {
                    maAttributes |= (int)modEnumerator.AttributesEnum.paValueSet;
                }
                else
                {
                    if ((maAttributes & (int)modEnumerator.AttributesEnum.paValueSet) == (int)modEnumerator.AttributesEnum.paValueSet)
                    {
                        maAttributes ^= (int)modEnumerator.AttributesEnum.paValueSet;
                    }
                }
            }
            get
            {
                return ((maAttributes & (int)modEnumerator.AttributesEnum.paValueSet) == 0 ? true : false);
            }
        }

        public bool Required
        {
            get
            {
                // The paRequired bit; on load it can come from the template or from the instance
                // flags.
                return (maAttributes & (int)modEnumerator.AttributesEnum.paRequired) == 0 ? false : true;
            }
        }

        public Double Min
        {
            set
            {
                // Normalised by the current data type: the date types round-trip through
                // DateTime.FromOADate, which throws for numbers outside its range and rounds to
                // the millisecond; text rounds to a whole number with banker's rounding (2.5 gives
                // 2, 3.6 gives 4); lookup and boolean become 0.
                switch (meDatatype)
                {
                    case EnumDataType.dtTime:
                        mdMin = DateTime.FromOADate(value).ToOADate();
                        break;
                    case EnumDataType.dtDateTime:
                        mdMin = DateTime.FromOADate(value).ToOADate();
                        break;
                    case EnumDataType.dtDate:
                        mdMin = DateTime.FromOADate(value).ToOADate();
                        break;
                    case EnumDataType.dtNumber:
                        mdMin = value;
                        break;
                    case EnumDataType.dtText:
                        mdMin = Convert.ToInt32(value);
                        break;
                    default:
                        mdMin = 0;
                        break;
                }
            }
            get
            {
                return mdMin;
            }
        }

        public Double Max
        {
            set
            {
                // Same normalisation as Min, again driven by the data type current when the setter
                // runs.
                switch (meDatatype)
                {
                    case EnumDataType.dtTime:
                        mdMax = DateTime.FromOADate(value).ToOADate();
                        break;
                    case EnumDataType.dtDateTime:
                        mdMax = DateTime.FromOADate(value).ToOADate();
                        break;
                    case EnumDataType.dtDate:
                        mdMax = DateTime.FromOADate(value).ToOADate();
                        break;
                    case EnumDataType.dtNumber:
                        mdMax = value;
                        break;
                    case EnumDataType.dtText:
                        mdMax = Convert.ToInt32(value);
                        break;
                    default:
                        mdMax = 0;
                        break;
                }
            }
            get
            {
                return mdMax;
            }
        }

        public String LookupTypeCode
        {
            get
            {
                return msLookupTypeCode;
            }
        }
        public String ListAttribute
        {
            get
            {
                return msListAttribute;
            }
        }

        public String Relevance
        {
            get
            {
                return msRelevance;
            }
        }
        public EnumParameterType ParameterType
        {
            get
            {
                // The internal enum is cast to the public one by underlying value; both must keep
                // matching numbers.
                return (EnumParameterType)meParameterType;
            }
        }

        public EnumCreatorType CreatorType
        {
            set
            {
                this.meCreatorType = (modEnumerator.CreatorTypeEnum)value;
            }
            get
            {
                return (EnumCreatorType)meCreatorType;
            }
        }

        // a property of a ISerializable
        public wkfEditModeEnum EditMode
        {
            get
            {
                return meEditMode;
            }
        }

        public bool IsDirty
        {
            get
            {
                // Goes through the explicit interface member, which returns mbIsDirty.
                return ((WkfHelper.ISerializable)this).IsDirty;
            }

        }

        private void ResetDirty()
        {
            mbIsDirty = false;
        }

        #region IParameterValue Members

        /// <summary>
        /// The members of this region either forward to the public properties or cast internal
        /// enums to wkflib enums by underlying value.
        /// </summary>
        wkflib.EnumCreatorType wkflib.IParameterValue.CreatorType
        {
            get
            {
                return (wkflib.EnumCreatorType)this.meCreatorType;
            }
        }

        wkflib.EnumDataType wkflib.IParameterValue.DataType
        {
            get
            {
                return (wkflib.EnumDataType)this.meDatatype;
            }
        }

        string wkflib.IParameterValue.DisplayName
        {
            get
            {
                return this.msDisplayName;
            }
        }

        wkflib.IExtAttributesCollection wkflib.IParameterValue.ExtendedAttributes
        {
            get
            {
                return this.ExtendedAttributes;
            }
        }

        bool wkflib.IParameterValue.IsNull
        {
            get
            {
                return this.IsNullValue;
            }
        }

        string wkflib.IParameterValue.ListAttributes
        {
            get
            {
                return this.ListAttribute;
            }
        }

        string wkflib.IParameterValue.LookupType
        {
            get
            {
                return this.msLookupTypeCode;
            }
        }

        double wkflib.IParameterValue.Max
        {
            get
            {
                return this.Max;
            }
        }

        double wkflib.IParameterValue.Min
        {
            get
            {
                return this.Min;
            }
        }

        string wkflib.IParameterValue.Name
        {
            get
            {
                return this.msName;
            }
        }

        wkflib.EnumParameterType wkflib.IParameterValue.ParameterType
        {
            get
            {
                return (wkflib.EnumParameterType)this.meParameterType;
            }
        }

        string wkflib.IParameterValue.Relevance
        {
            get
            {
                return this.msRelevance;
            }
        }

        bool wkflib.IParameterValue.Required
        {
            get
            {
                return this.Required;
            }
        }

        wkflib.EnumObjectState wkflib.IParameterValue.State
        {
            get
            {
                // The edit mode is reported as the object state, cast by underlying value.
                return (wkflib.EnumObjectState)this.meEditMode;
            }
        }

        object wkflib.IParameterValue.Value
        {
            get
            {
                return this.Value;
            }
            set
            {
                // Writes go through the public setter, so the type check and the flag updates
                // still apply.
                this.Value = value;
            }
        }

        #endregion

        #region ISerializable Members
        bool WkfHelper.ISerializable.IsDirty
        {
            get
            {
                return this.mbIsDirty;
            }
        }

        /// <summary>
        /// Argument types other than the two handled below leave the object unchanged.
        /// </summary>
        void WkfHelper.ISerializable.Deserialize(WkfHelper.IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
        {
            if (poArgument is CLoadParentInfo)
            {
                CLoadParentInfo loargParentInfo = (CLoadParentInfo)poArgument;
                // Only the owning process ID changes; the collection sends this to each parameter
                // just before it serializes them.
                mlProcessID = Convert.ToInt32(loargParentInfo.Parent);
            }
            else if (poArgument is CLoadFromDataset)
            {
                mlProcDataID = -1;
                CLoadFromDataset loLoad = (CLoadFromDataset)poArgument;
                WkfHelper.IListItem oItem = loLoad.ListItem;
                // A row without an instance data ID is a template-only row, and its default value
                // is used further down.
                if (oItem.GetValue("ProcInstanceDataID") == null)
                {
                    mlProcDataID = -1;
                }
                else
                {
                    mlProcDataID = (Int32)oItem.GetValue("ProcInstanceDataID");
                }
                msName = (String)oItem.GetValue("ParameterName");
                msDisplayName = oItem.GetValue("DisplayName")?.ToString() ?? "";
                // Must be set before the value is parsed and before Min and Max are assigned
                // further down, since both depend on it.
                meDatatype = (EnumDataType)(Int32)oItem.GetValue("DataType");
                if (oItem.GetValue("ProcInstanceID") == null)
                {
                    mlProcessID = -1;
                }
                else
                {
                    mlProcessID = (Int32)oItem.GetValue("ProcInstanceID");
                }
                // Template flags are combined with instance flags, e.g. template 2 and instance 1
                // give 3.
                maAttributes = (Int32)oItem.GetValue("TemplateAttributes");
                if (oItem.GetValue("Attributes") != null)
                {
                    maAttributes |= (Int32)oItem.GetValue("Attributes");
                }

                // A value is read only when the combined flags have paValueSet; otherwise mvValue
                // keeps its current content.
                if (!(this.IsNullValue))
                {
                    String tmpValue = String.Empty;
                    // With no instance row, the template's default value is used.
                    if (mlProcDataID == -1)
                    {
                        tmpValue = oItem.GetValue("defaultValue")?.ToString() ?? "";
                    }
                    else
                    {
                        switch (meDatatype)
                        {
                            case EnumDataType.dtText:
                                tmpValue = oItem.GetValue("TextValue")?.ToString() ?? "";
                                break;
                            case EnumDataType.dtLookup:
                                tmpValue = oItem.GetValue("TextValue")?.ToString() ?? "";
                                break;
                            default:
                                // Non-text types keep their value in NumericValue; a missing one
                                // clears paValueSet so the parameter reads as null.
                                if (oItem.GetValue("NumericValue") != null)
                                {
                                    tmpValue = Convert.ToString(oItem.GetValue("NumericValue"));
                                }
                                else
                                {
                                    tmpValue = "";
                                    if ((maAttributes & (int)modEnumerator.AttributesEnum.paValueSet) == (int)modEnumerator.AttributesEnum.paValueSet)
                                    {
                                        maAttributes ^= (int)modEnumerator.AttributesEnum.paValueSet;
                                    }
                                }
                                break;
                        }
                    }
                    // An empty string leaves mvValue untouched, so an empty text value is not
                    // stored as "".
                    if (tmpValue.Length != 0)
                    {
                        switch (meDatatype)
                        {
                            case EnumDataType.dtBoolean:
                                Boolean bResult;
                                // "True" or "false" parse directly; "1" fails TryParse and goes
                                // through Int32.Parse, giving true, and "0" gives false.
                                mvValue = Boolean.TryParse(tmpValue, out bResult) ? bResult : Convert.ToBoolean(Int32.Parse(tmpValue));
                                break;
                            case EnumDataType.dtDate:
                                // The stored string is an OLE Automation date number, e.g.
                                // "45000.5" is noon of that day.
                                mvValue = DateTime.FromOADate((Double)Convert.ToDecimal(tmpValue));
                                break;
                            case EnumDataType.dtTime:
                                mvValue = DateTime.FromOADate((Double)Convert.ToDecimal(tmpValue));
                                break;
                            case EnumDataType.dtDateTime:
                                mvValue = DateTime.FromOADate((Double)Convert.ToDecimal(tmpValue));
                                break;
                            case EnumDataType.dtNumber:
                                // A loaded number is kept as decimal, while the Value setter
                                // stores double; Serialize passes either through
                                // Convert.ToDecimal.
                                mvValue = Decimal.Parse(tmpValue);
                                break;
                            default: //case EnumDataType.dtLookup: case EnumDataType.dtText:
                                mvValue = tmpValue;
                                break;
                        }
                    }
                }

                // Assigned through the setters, so they are normalised by the data type set above;
                // Convert.ToDecimal turns a null column into 0.
                Min = (Double)Convert.ToDecimal(oItem.GetValue("Min"));
                Max = (Double)Convert.ToDecimal(oItem.GetValue("Max"));

                meCreatorType = (modEnumerator.CreatorTypeEnum)(Int32)oItem.GetValue("CreatorType");
                msExtendedAttributes = oItem.GetValue("ExtendedAttributes")?.ToString() ?? "";
                meParameterType = (ParameterTypeEnum)(Int32)oItem.GetValue("ParameterType");
                msLookupTypeCode = oItem.GetValue("LookupTypeCode")?.ToString() ?? "";
                msListAttribute = oItem.GetValue("ListAttribute")?.ToString() ?? "";
                msRelevance = oItem.GetValue("Relevance")?.ToString() ?? "";
                // The load argument decides whether the Value setter will accept changes
                // afterwards.
                meEditMode = loLoad.EditMode;

                loLoad = null;
                // Kept so that a later Serialize can work without the provider passed to it.
                moDataHandler = poProvider;
                // A fresh load is not a pending change.
                ResetDirty();
            }
        }

        void WkfHelper.ISerializable.Serialize(WkfHelper.IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            // The value is always stored as a string, in a form that Deserialize parses back by
            // data type.
            String lsValue = String.Empty;
            //Datetime and other non-string datatypes are converted to string
            if (mvValue == null)
            {
                lsValue = String.Empty;
            }
            else if (mvValue is String)
            {
                lsValue = (String)mvValue;
            }
            else if (mvValue is DateTime)
            {
                // A DateTime is written as its OLE Automation date number, the same form that
                // Deserialize reads back.
                lsValue = (Convert.ToDecimal(((DateTime)mvValue).ToOADate())).ToString();
            }
            else
            {
                // Numbers and booleans pass through Convert.ToDecimal: 5.0 gives "5" and true
                // gives "1", which the boolean parse in Deserialize reads back as true.
                lsValue = (Convert.ToDecimal(mvValue)).ToString();
            }

            // The handler kept from loading is preferred; the provider is used only if no handler
            // was stored.
            WkfHelper.IProcInstanceParamsDP oDP = (WkfHelper.IProcInstanceParamsDP)(moDataHandler ?? poProvider).GetDataSource(WkfHelper.DataSourceEnum.wkfProcInstParams);

            // Add returns the new row ID, and the parameter then becomes read-only, so later Value
            // assignments raise the read-only error.
            if (meEditMode == wkfEditModeEnum.emNew || mlProcDataID <= 0)
            {
                mlProcDataID = oDP.Add(mlProcessID, msName, lsValue, meDatatype,
                    maAttributes, mdMin, mdMax, meParameterType, msLookupTypeCode, msListAttribute, msRelevance);
                meEditMode = wkfEditModeEnum.emReadOnly;
            }
            else
            {
                // Writes every field to the existing row identified by mlProcDataID.
                oDP.Update(mlProcDataID, mlProcessID, msName, lsValue, meDatatype,
                    maAttributes, mdMin, mdMax, meParameterType, msLookupTypeCode, msListAttribute, msRelevance);
            }

            // The dirty flag is left set unless the caller asks for a reset.
            if (pbResetDirtyFlag)
            {
                ResetDirty();
            }
        }
        #endregion
    }

}
