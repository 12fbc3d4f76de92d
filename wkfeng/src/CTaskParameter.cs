/*
 * Represents one typed parameter value of a task: it is loaded from a data row, checked on
 * assignment and written back by one of two paths. Deserialize with a dataset argument fills every
 * field, decodes the stored value by data type, and marks the object new when the row has no
 * parameter ID; a parent-info argument only sets the task ID. The Value setter accepts a value
 * only if its runtime type fits the declared data type, and it marks the object dirty. Save writes
 * through a given parameter-value source for an activity instance and returns the ID. Serialize
 * writes through the task-parameter source of the handler stored at load time.
 */
using System;
using wkflib;
using WkfHelper;
using Renrato.Common;

namespace wkfeng
{
    public class CTaskParameter : WkfHelper.ISerializable, wkflib.IParameterValue
    {
        /// <summary>
        /// Captured by the dataset load and used by Serialize, so an object must be loaded from a
        /// row before it can be serialized.
        /// </summary>
        private WkfHelper.IWkfDataHandler moDataHandler = null;
        private string msName = string.Empty;
        private wkfEditModeEnum meEditMode = wkfEditModeEnum.emNotSet;
        private bool mbIsDirty = false;
        /// <summary>
        /// Parent task ID that Serialize writes; it is set only by a parent-info argument.
        /// </summary>
        private int mlTaskID = 0;
        /// <summary>
        /// -1 means the parameter has no stored row yet, so Save and Serialize insert rather than
        /// update.
        /// </summary>
        private int mlTaskParamID = -1;
        /// <summary>
        /// Cast to wkfDataTypeEnum and EnumDataType in switches, so those enums must share its
        /// numeric values.
        /// </summary>
        private DataTypeEnum meDatatype = DataTypeEnum.dtText;
        private object mvValue = null;
        /// <summary>
        /// Bit flags: 1 means required and 2 means the value is not null. For example, 3 is a
        /// required parameter that holds a value.
        /// </summary>
        private int maAttributes = 0;
        /// <summary>
        /// Min and Max hold an OLE Automation date for the date and time types, the bound itself
        /// for numbers, a whole number for text, and 0 for anything else.
        /// </summary>
        private double mdMin = 0d;
        private double mdMax = 0d;
        private modEnumerator.CreatorTypeEnum meCreatorType = modEnumerator.CreatorTypeEnum.ctSystemDefined;
        private ParameterTypeEnum meParameterType = ParameterTypeEnum.ptIn;
        private string msDisplayName = string.Empty;
        private int mlTaskIndex = -1;
        private CExtAttributesCollection mcolExtendedAttribute = null;
        /// <summary>
        /// Raw extended-attribute text from the row, parsed only when ExtendedAttributesCollection
        /// is first read.
        /// </summary>
        private string msExtendedAttributes = string.Empty;
        private string msRelevance = string.Empty;
        private string msLookupTypeCode = string.Empty;
        private string msListAttribute = string.Empty;
        #region "constructor"
        public CTaskParameter()
        {

        }
        #endregion  constructor

        #region "Private Methods"
        private void ResetDirty()
        {
            mbIsDirty = false;
        }
        #endregion "Private Methods"

        #region "Properties"
        public int ID
        {
            get
            {
                return mlTaskParamID;
            }
        }
        public CExtAttributesCollection ExtendedAttributesCollection
        {
            get
            {
                // Built once on first access, with the edit mode current at that moment, and then
                // reused.
                if (mcolExtendedAttribute == null)
                {
                    mcolExtendedAttribute = new CExtAttributesCollection();
                    mcolExtendedAttribute.Load(meEditMode, msExtendedAttributes);
                }
                return mcolExtendedAttribute;
            }
        }
        public string Name
        {
            get
            {
                return msName;
            }
        }
        public string DisplayName
        {
            get
            {
                return msDisplayName;
            }
        }
        public EnumDataType Datatype
        {
            get
            {
                return (EnumDataType)meDatatype;
            }
        }
        public int TaskIndex
        {
            get
            {
                return mlTaskIndex;
            }
        }
        public string LookupTypeCode
        {
            get
            {
                return msLookupTypeCode;
            }
        }
        public string ListAttribute
        {
            get
            {
                return msListAttribute;
            }
        }
        public object Value
        {
            get { return mvValue; }
            set
            {
                // A read-only object raises error 8192 before any type check.
                if (this.meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTaskParameter: Value");
                }
                bool isError = true;
                // Null is accepted for every data type and clears the not-null bit.
                if (value == null)
                {
                    this.IsNullValue = true;
                    mvValue = null;
                    isError = false;
                }
                else if (value is short || value is int || value is float || value is double || value is decimal)
                {
                    // Only these five numeric types can match; others, such as long or byte, fall
                    // through to the error below. A match on a parameter that is not numeric also
                    // ends in the error.
                    if (meDatatype == DataTypeEnum.dtNumber)
                    {
                        isError = false;
                        // Passing through decimal turns 0.1f into exactly 0.1 instead of the
                        // float's wider double value. The value is then held as a double, whereas
                        // a load holds numbers as decimal.
                        mvValue = (double)Convert.ToDecimal(value);
                    }
                }
                else if (value is DateTime)
                {
                    // Date, time and date-time parameters all keep the DateTime unchanged; no part
                    // is stripped for date-only or time-only types.
                    if (this.meDatatype == DataTypeEnum.dtDate || this.meDatatype == DataTypeEnum.dtTime || this.meDatatype == DataTypeEnum.dtDateTime)
                    {
                        isError = false;
                        if (this.meDatatype == DataTypeEnum.dtDate)
                        {
                            mvValue = (DateTime)value;
                        }
                        else if (this.meDatatype == DataTypeEnum.dtTime)
                        {
                            mvValue = (DateTime)value;
                        }
                        else
                        {
                            mvValue = (DateTime)value;
                        }
                    }
                }
                else if (value is string)
                {
                    // Lookup values are stored as plain text, the same as text values.
                    if (this.meDatatype == DataTypeEnum.dtText || this.meDatatype == DataTypeEnum.dtLookup)
                    {
                        isError = false;
                        mvValue = (string)value;
                    }
                }
                else if (value is Boolean && this.meDatatype == DataTypeEnum.dtBoolean)
                {
                    isError = false;
                    Boolean temp;
                    if (Boolean.TryParse(value.ToString(), out temp))
                    {
                        this.mvValue = temp;
                    }
                    else
                    {
                        this.mvValue = Convert.ToBoolean(int.Parse(value.ToString()));
                    }
                }
                string sActDataType = string.Empty;
                if (isError)
                {
                    // The error names the value's runtime type and the expected type; assigning
                    // the string "5" to a numeric parameter reports String against numeric. The
                    // value cannot be null here, since null never sets the error, and a data type
                    // outside this list leaves the expected name empty.
                    switch ((wkfDataTypeEnum)this.meDatatype)
                    {
                        case wkfDataTypeEnum.dtBoolean:
                            sActDataType = "boolean";
                            break;
                        case wkfDataTypeEnum.dtTime:
                            sActDataType = "time";
                            break;
                        case wkfDataTypeEnum.dtDate:
                            sActDataType = "date";
                            break;
                        case wkfDataTypeEnum.dtDateTime:
                            sActDataType = "datetime";
                            break;
                        case wkfDataTypeEnum.dtLookup:
                            sActDataType = "Lookup";
                            break;
                        case wkfDataTypeEnum.dtText:
                            sActDataType = "text";
                            break;
                        case wkfDataTypeEnum.dtNumber:
                            sActDataType = "numeric";
                            break;
                    }
                    modErrorHandling.RaiseError(modErrorNumbers.CP_ERR_TYPE_MISSMATCH, "CTaskParameter: Value", value.GetType().Name, sActDataType);
                }
                else
                {
                    // The not-null bit follows what was stored, so a successful non-null
                    // assignment sets bit 2.
                    this.IsNullValue = Equals(this.mvValue, null) ? true : false;
                }
                // Every assignment that reaches this point marks the parameter for Save.
                this.mbIsDirty = true;
            }
        }
        public bool IsNullValue
        {
            get
            {
                // True when bit 2 is clear, so a default attribute value of 0 reads as null.
                return ((this.maAttributes & (int)modEnumerator.AttributesEnum.paValueSet) == 0);
            }
            set
            {
                if (value == false)
                {
                    this.maAttributes = this.maAttributes | (int)modEnumerator.AttributesEnum.paValueSet;
                }
                else if ((this.maAttributes & (int)modEnumerator.AttributesEnum.paValueSet) == (int)modEnumerator.AttributesEnum.paValueSet)
                {
                    // The XOR runs only when the bit is set, so it clears the bit and never sets
                    // it; for example, 3 becomes 1.
                    this.maAttributes = this.maAttributes ^ (int)modEnumerator.AttributesEnum.paValueSet;
                }
            }
        }
        public bool Required
        {
            get
            {
                // Bit 1 of the attributes; the Value setter does not check it.
                return ((this.maAttributes & (int)modEnumerator.AttributesEnum.paRequired) > 0);
            }
        }
        public double Min
        {
            get
            {
                return mdMin;
            }
            set
            {
                // The conversion depends on the current data type, so meDatatype must be set
                // before Min is assigned, as Deserialize does.
                switch ((wkfDataTypeEnum)this.meDatatype)
                {
                    case wkfDataTypeEnum.dtTime:
                    case wkfDataTypeEnum.dtDateTime:
                        // The round trip through DateTime requires a valid OLE Automation date,
                        // because FromOADate throws for values outside that range.
                        this.mdMin = DateTime.FromOADate(value).ToOADate();
                        break;
                    case wkfDataTypeEnum.dtDate:
                        this.mdMin = DateTime.FromOADate(value).ToOADate();
                        break;
                    case wkfDataTypeEnum.dtNumber:
                        this.mdMin = value;
                        break;
                    case wkfDataTypeEnum.dtText:
                        // Convert.ToInt32 rounds to the nearest whole number with halves going to
                        // even: 2.5 becomes 2 and 3.7 becomes 4.
                        this.mdMin = Convert.ToInt32(value);
                        break;
                    default:
                        // Boolean, lookup and any other data type set the bound to 0.
                        this.mdMin = 0;
                        break;
                }
            }
        }
        public double Max
        {
            get
            {
                return mdMax;
            }
            set
            {
                // Same conversion rules as Min, applied to the upper bound.
                switch ((wkfDataTypeEnum)this.meDatatype)
                {
                    case wkfDataTypeEnum.dtTime:
                    case wkfDataTypeEnum.dtDateTime:
                        this.mdMax = DateTime.FromOADate(value).ToOADate();
                        break;
                    case wkfDataTypeEnum.dtDate:
                        this.mdMax = DateTime.FromOADate(value).ToOADate();
                        break;
                    case wkfDataTypeEnum.dtNumber:
                        this.mdMax = value;
                        break;
                    case wkfDataTypeEnum.dtText:
                        this.mdMax = Convert.ToInt32(value);
                        break;
                    default:
                        this.mdMax = 0;
                        break;
                }
            }
        }
        public EnumParameterType ParameterType
        {
            get
            {
                return (EnumParameterType)meParameterType;
            }
        }
        public EnumCreatorType CreatorType
        {
            get
            {
                return (EnumCreatorType)meCreatorType;
            }
        }
        public string Relevance
        {
            get
            {
                return msRelevance;
            }
        }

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
                return mbIsDirty;
            }
        }
        #endregion "Properties"

        #region "Methods exposed to Backstage Projects"
        public int Save(IParameterValueDP voParameterValueDP, int vActivityInstanceID)
        {
            // A clean parameter returns its current ID without writing; that ID is -1 for a
            // parameter never stored.
            if (!IsDirty)
            {
                return mlTaskParamID;
            }
            else
            {
                int retVal = -1;
                string paramValue = string.Empty;
                // The value is flattened to text as in Serialize: null gives an empty string, and
                // text is kept as it is.
                if (this.mvValue == null)
                {
                    paramValue = "";
                }
                else if (this.mvValue is string)
                {
                    paramValue = (string)this.mvValue;
                }
                else if (this.mvValue is DateTime)
                {
                    // Dates are written as OLE Automation numbers in current-culture text; noon on
                    // 1 January 1900 becomes 2.5.
                    paramValue = Convert.ToDecimal(((DateTime)this.mvValue).ToOADate()).ToString();
                }
                else
                {
                    // Numbers and bools go through decimal, so true is written as 1 and the double
                    // 2.5 as 2.5.
                    paramValue = (Convert.ToDecimal(this.mvValue)).ToString();
                }
                if (this.meEditMode == wkfEditModeEnum.emNew)
                {
                    // The data source receives the fields by position, so this order must match
                    // what it reads. The returned value becomes the parameter's ID.
                    this.mlTaskParamID = voParameterValueDP.Add(new object[]{ vActivityInstanceID, 
                                                                            this.msName, 
                                                                            paramValue, 
                                                                            this.meDatatype, 
                                                                            this.maAttributes, 
                                                                            this.mdMin, 
                                                                            this.mdMax,
                                                                            this.meParameterType,
                                                                            this.msLookupTypeCode,
                                                                            this.msListAttribute,
                                                                            this.msRelevance});
                    retVal = this.mlTaskParamID;    //return new id
                }
                else
                {
                    // An update counts only when the source reports success; otherwise the result
                    // stays -1 and the object stays dirty.
                    if (voParameterValueDP.Update(mlTaskParamID, new object[]{vActivityInstanceID, 
                                                                            this.msName, 
                                                                            paramValue, 
                                                                            this.meDatatype, 
                                                                            this.maAttributes, 
                                                                            this.mdMin, 
                                                                            this.mdMax,
                                                                            this.meParameterType,
                                                                            this.msLookupTypeCode,
                                                                            this.msListAttribute,
                                                                            this.msRelevance}))
                    {
                        retVal = this.mlTaskParamID;    //return existing id
                    }
                }
                //Set the EditMode and isDirty flag
                if (retVal > 0)
                {
                    // Only a positive ID moves a new parameter into edit mode, so the next Save
                    // updates the row instead of inserting it again.
                    this.meEditMode = wkfEditModeEnum.emEdit;
                    this.mbIsDirty = false;
                }

                return retVal;
            }
        }
        #endregion "Methods exposed to Backstage Projects"

        #region "wkflib.IParameterValue Interface Impelementation"

        /// <summary>
        /// Implements the IParameterValue CreatorType
        /// </summary>
        wkflib.EnumCreatorType wkflib.IParameterValue.CreatorType
        {
            get { return (wkflib.EnumCreatorType)CreatorType; }
        }

        /// <summary>
        /// Implements the IParameterValue Datatype
        /// </summary>
        wkflib.EnumDataType wkflib.IParameterValue.DataType
        {
            get { return (wkflib.EnumDataType)Datatype; }
        }

        /// <summary>
        /// Implements the IParameterValue DisplayName
        /// </summary>
        string wkflib.IParameterValue.DisplayName
        {
            get { return DisplayName; }
        }

        /// <summary>
        /// Implements the IParameterValue ExtendedAttributes
        /// </summary>
        public wkflib.IExtAttributesCollection ExtendedAttributes
        {
            // Exposes the collection that is built lazily, parsing the raw text on first use.
            get { return ExtendedAttributesCollection; }
        }

        /// <summary>
        /// Implements the IParameterValue IsNull
        /// </summary>
        public bool IsNull
        {
            // Null here means bit 2 of the attributes is clear.
            get { return IsNullValue; }
        }

        /// <summary>
        /// Implements the IParameterValue ListAttribute
        /// </summary>
        public string ListAttributes
        {
            get { return ListAttribute; }
        }

        /// <summary>
        /// Implements the IParameterValue LookupType
        /// </summary>
        public string LookupType
        {
            get { return LookupTypeCode; }
        }

        /// <summary>
        /// Implements the IParameterValue Max
        /// </summary>
        double wkflib.IParameterValue.Max
        {
            get { return Max; }
        }

        /// <summary>
        /// Implements the IParameterValue Min
        /// </summary>
        double wkflib.IParameterValue.Min
        {
            get { return Min; }
        }

        /// <summary>
        /// Implements the IParameterValue Name
        /// </summary>
        string wkflib.IParameterValue.Name
        {
            get { return Name; }
        }

        /// <summary>
        /// Implements the IParameterValue ParameterType
        /// </summary>
        wkflib.EnumParameterType wkflib.IParameterValue.ParameterType
        {
            get { return (wkflib.EnumParameterType)ParameterType; }
        }

        /// <summary>
        /// Implements the IParameterValue Relevance
        /// </summary>
        string wkflib.IParameterValue.Relevance
        {
            get { return Relevance; }
        }

        /// <summary>
        /// Implements the IParameterValue Required
        /// </summary>
        bool wkflib.IParameterValue.Required
        {
            get { return Required; }
        }

        /// <summary>
        /// Implements the IParameterValue State
        /// </summary>
        public wkflib.EnumObjectState State
        {
            // The edit mode also serves as the object state reported through the interface.
            get { return (wkflib.EnumObjectState)EditMode; }
        }

        /// <summary>
        /// Implements the IParameterValue Value
        /// </summary>
        object wkflib.IParameterValue.Value
        {
            get
            {
                return Value;
            }
            set
            {
                // Assignments through the interface pass the same read-only guard and type checks
                // as the public setter.
                Value = value;
            }
        }
        #endregion

        #region "ISerializable Interface Impelementation"
        bool WkfHelper.ISerializable.IsDirty
        {
            get
            {
                return mbIsDirty;
            }
        }

        void WkfHelper.ISerializable.Deserialize(WkfHelper.IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
        {
            CLoadFromDataset oData = null;
            CLoadParentInfo oLoadParent = null;
            string psValue = string.Empty;
            WkfHelper.IListItem oItem = null;

            if (poArgument is CLoadParentInfo)
            {
                oLoadParent = (CLoadParentInfo)poArgument;
                // Only the parent task ID changes and the rest of the state is kept, so a
                // collection can point each child at its task before Serialize.
                mlTaskID = Convert.ToInt32(oLoadParent.Parent);
                oLoadParent = null;
            }
            else if (poArgument is CLoadFromDataset)
            {
                // The ID is reset first, so a row without AIParameterID is treated as a template
                // row.
                this.mlTaskParamID = -1;
                oData = (CLoadFromDataset)poArgument;
                oItem = oData.ListItem;

                if (oItem.GetValue("AIParameterID") == null)
                {
                    this.mlTaskParamID = -1;
                }
                else
                {
                    // The unboxing cast needs the column to hold an Int32.
                    this.mlTaskParamID = (Int32)oItem.GetValue("AIParameterID");
                }
                this.msName = (oItem.GetValue("ParameterName"))?.ToString()??"";
                this.msDisplayName = (oItem.GetValue("DisplayName"))?.ToString()??"";

                if (oItem.GetValue("TaskIndex") != null)
                {
                    // A missing TaskIndex leaves the previous index in place, which is -1 for a
                    // new object.
                    this.mlTaskIndex = (Int32)oItem.GetValue("TaskIndex");
                }
                // DataType and TemplateAttributes must be present Int32 values. The data type is
                // set here, before Min and Max, because their setters depend on it.
                this.meDatatype = (DataTypeEnum)(Int32)oItem.GetValue("DataType");
                this.maAttributes = (Int32)oItem.GetValue("TemplateAttributes");
                if (this.mlTaskParamID != -1)
                {
                    //we must get the attributes from the actual value of the task param
                    //it can only set to unrequired
                    this.maAttributes = this.maAttributes | (Int32)oItem.GetValue("Attributes");
                }

                //get the value froom the act task 
                //value most have the same data type as mvValue
                if (!this.IsNullValue)
                {
                    // A value is read only when bit 2 says one exists; otherwise nothing is read.
                    if (this.mlTaskParamID == -1)
                    {
                        // Template rows carry their default in TemplateValue, whatever the data
                        // type.
                        psValue = (oItem.GetValue("TemplateValue"))?.ToString()??"";
                    }
                    else
                    {
                        switch ((EnumDataType)this.meDatatype)
                        {
                            case EnumDataType.dtText:
                            case EnumDataType.dtLookup:
                                // Text and lookup values come from the text column; every other
                                // type comes from the numeric column.
                                psValue = (oItem.GetValue("TextValue"))?.ToString()??"";
                                break;
                            default:
                                if (oItem.GetValue("NumericValue") == null)
                                {
                                    psValue = "";
                                    // A stored row with no numeric value is marked null by
                                    // clearing bit 2, even if the attributes said otherwise; 3
                                    // becomes 1.
                                    if ((this.maAttributes & (int)modEnumerator.AttributesEnum.paValueSet) == (int)modEnumerator.AttributesEnum.paValueSet)
                                    {
                                        this.maAttributes = this.maAttributes ^ (int)modEnumerator.AttributesEnum.paValueSet;
                                    }
                                }
                                else
                                {
                                    // The number is written with the current culture and parsed
                                    // back below with that same culture.
                                    psValue = ((double)Convert.ToDecimal(oItem.GetValue("NumericValue"))).ToString();
                                }
                                break;
                        }
                    }
                    // Empty text leaves mvValue unchanged, so a blank template value loads no
                    // value.
                    if (psValue.Length > 0)
                    {
                        switch ((EnumDataType)this.meDatatype)
                        {
                            case EnumDataType.dtBoolean:
                                Boolean temp;
                                if (Boolean.TryParse(psValue, out temp))
                                {
                                    this.mvValue = temp;
                                }
                                else
                                {
                                    // Text that is neither true nor false must be an integer, and
                                    // any nonzero number gives true, so "1" loads as true.
                                    this.mvValue = Convert.ToBoolean(int.Parse(psValue));
                                }
                                break;
                            case EnumDataType.dtDate:
                            case EnumDataType.dtTime:
                            case EnumDataType.dtDateTime:
                                // Dates come from OLE Automation numbers; for example, 2.5 gives
                                // noon on 1 January 1900.
                                this.mvValue = DateTime.FromOADate((double)Convert.ToDecimal(psValue));
                                break;
                            case EnumDataType.dtNumber:
                                // Numbers load as decimal, while the Value setter stores them as
                                // double.
                                this.mvValue = decimal.Parse(psValue);                                
                                break;
                            default:
                                this.mvValue = psValue;
                                break;
                        }
                    }
                }
                // Bounds keep their fractional part before the setters convert them, so a
                // date-time bound of 45000.75 stays 45000.75. A null column gives 0.
                this.Min = Convert.ToDouble(oItem.GetValue("Min"));
                this.Max = Convert.ToDouble(oItem.GetValue("Max"));
                this.msExtendedAttributes = (oItem.GetValue("ExtendedAttributes"))?.ToString()??"";
                // CreatorType and ParameterType must be present Int32 values.
                this.meCreatorType = (modEnumerator.CreatorTypeEnum)(Int32)oItem.GetValue("CreatorType");

                this.msLookupTypeCode = (oItem.GetValue("LookupTypeCode"))?.ToString()??"";
                this.msListAttribute = (oItem.GetValue("ListAttribute"))?.ToString()??"";
                this.msRelevance = (oItem.GetValue("Relevance"))?.ToString()??"";
                this.meParameterType = (ParameterTypeEnum)(Int32)oItem.GetValue("ParameterType");

                // A row without a stored ID becomes new, so the next Save or Serialize inserts it.
                // A stored row takes its edit mode from the argument.
                if (mlTaskParamID != -1)
                    this.meEditMode = oData.EditMode;
                else
                    this.meEditMode = wkfEditModeEnum.emNew;

                oData = null;
                this.moDataHandler = poProvider;
                // Loading leaves the object clean, so Save skips it until Value is assigned.
                this.ResetDirty();
            }
        }

        void WkfHelper.ISerializable.Serialize(WkfHelper.IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            string psValue = string.Empty;

            // Unlike Save, this writes whether or not the object is dirty, and it uses the same
            // text form for the value.
            if (this.mvValue == null)
            {
                psValue = "";
            }
            else if (this.mvValue is string)
            {
                psValue = (string)this.mvValue;
            }
            else if (this.mvValue is DateTime)
            {
                psValue = Convert.ToDecimal(((DateTime)this.mvValue).ToOADate()).ToString();
            }
            else
            {
                psValue = (Convert.ToDecimal(this.mvValue)).ToString();
            }

            // The data source comes from the handler stored at load time, or from the provider
            // passed in when none was stored.
            WkfHelper.ITaskParamsDP oDataProvider = (WkfHelper.ITaskParamsDP)(moDataHandler ?? poProvider).GetDataSource(DataSourceEnum.edsTaskParams);
            if (this.meEditMode == wkfEditModeEnum.emNew)
            {
                // The fields are positional as in Save, with the task ID first and a 0 placed
                // before the lookup type code.
                this.mlTaskParamID = oDataProvider.Add(
                    new object[]{this.mlTaskID, 
                                this.msName, 
                                psValue, 
                                this.meDatatype, 
                                this.maAttributes, 
                                this.mdMin, 
                                this.mdMax,
                                this.meParameterType,
                                0,                                  //SrcLookup Not supported in backstage projects
                                this.msLookupTypeCode,
                                this.msListAttribute,  
                                this.msRelevance});
                if (this.mlTaskParamID > 0)
                {
                    this.meEditMode = wkfEditModeEnum.emEdit;
                }
            }
            else
            {
                oDataProvider.Update(
                    this.mlTaskParamID, 
                    new object[]{this.mlTaskID, 
                                this.msName, 
                                psValue, 
                                this.meDatatype, 
                                this.maAttributes, 
                                this.mdMin, 
                                this.mdMax,
                                this.meParameterType,
                                0,                                  //SrcLookup Not supported in backstage projects
                                this.msLookupTypeCode,
                                this.msListAttribute,
                                this.msRelevance});
            }
            // The object becomes clean only when the flag is set; a successful insert moves it
            // into edit mode.
            if (pbResetDirtyFlag)
                this.ResetDirty();
        }
        #endregion
    }
}
