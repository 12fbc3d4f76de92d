/*
 * Holds one task property: its definition and limits, a typed value, and a bit set of attributes
 * that also carries the value-set and mapping flags. Deserialize fills it from a template row
 * alone, or from a stored instance row layered over the template, parsing the stored text into the
 * declared data type. Serialize writes it back, adding it on first save and updating it
 * afterwards. The Value setter enforces read-only mode and the data type for values set in code,
 * and the explicit IPropertyValue members mostly forward to the public properties. A
 * CLoadParentInfo supplies the task ID that is sent on save.
 */
using System;
using System.Text.RegularExpressions;
using wkflib;
using WkfHelper;
using Renrato.Common;
namespace wkfeng
{
    public class CTaskProperty : ISerializable, IPropertyValue
    {
        /*-----------------------------------Data Members---------------------------------*/
        private string msName = string.Empty;

        private string msDisplayName = string.Empty;

        private string msDescription = string.Empty;

        private string msExtendedAttributes = string.Empty;

        private string msRelevance = string.Empty;

        private string msLookupTypeCode = string.Empty;

        private string msListAttribute = string.Empty;

        /// <summary>
        /// The value -1 means the property exists only as a template row with no stored instance
        /// yet. Deserialize and Serialize both branch on it.
        /// </summary>
        private int mlAIPopertyID;

        private DataTypeEnum meDatatype;

        /// <summary>
        /// Holds an int, double, DateTime, bool or string matching meDatatype, a string containing
        /// '%' kept as given, or null.
        /// </summary>
        private object mvValue;

        /// <summary>
        /// Bit set of AttributesEnum flags. The paValueSet, paIsMapped and paRequired bits are read
        /// and written through IsNullValue, IsMapped and Required.
        /// </summary>
        private int maAttributes;

        /// <summary>
        /// Limits are doubles for every data type, with dates and times held as OLE Automation
        /// dates.
        /// </summary>
        private double mdMin;

        private double mdMax;

        private modEnumerator.CreatorTypeEnum meCreatorType;

        private CExtAttributesCollection mcolExtendedAttribute;

        /// <summary>
        /// Stays -1 until a CLoadParentInfo supplies the owning task; it is passed to the data
        /// source on save.
        /// </summary>
        private int mlTaskID;

        /// <summary>
        /// Set by Deserialize from a dataset; Serialize uses it in preference to the provider it is
        /// given.
        /// </summary>
        private IWkfDataHandler moDataHandler;

        private wkfEditModeEnum meEditMode;

        /// <summary>
        /// Set by the Value setters, and cleared after loading and after a save that asks for it.
        /// </summary>
        private bool mbIsDirty;

        /*-----------------------------------Construction---------------------------------*/

       public CTaskProperty()
        {
            // A new property starts as text, unset, system-defined and in new mode, so its first
            // Serialize adds a row.
            mlAIPopertyID = -1;
            mlTaskID = -1;
            meDatatype = DataTypeEnum.dtText;
            mvValue = null;
            maAttributes = 0;
            mdMin = 0;
            mdMax = 0.0D;
            meCreatorType = modEnumerator.CreatorTypeEnum.ctSystemDefined;
            meEditMode = wkfEditModeEnum.emNew;
            mbIsDirty = false;
        }

        /*----------------------------Public Properties-----------------------------------*/

        /// <summary>
        /// Property ID
        /// </summary>
        public int ID 
            { get { return mlAIPopertyID; } }

	public CExtAttributesCollection ExtendedAttributesCollection
        {
            get
            {
                // Built once and cached, using the edit mode and attribute text current at that
                // moment. A later Deserialize that changes msExtendedAttributes does not rebuild
                // it.
                if( mcolExtendedAttribute == null)
                {
                mcolExtendedAttribute = new CExtAttributesCollection();
                mcolExtendedAttribute.Load(meEditMode, msExtendedAttributes);
                }
                return mcolExtendedAttribute;
            }
	}

        /// <summary>
        /// Property Name
        /// </summary>
        public string Name 
            {get { return msName; } }

        /// <summary>
        /// Property Display Name
        /// </summary>
        public string DisplayName 
            { get { return msDisplayName; } }

        /// <summary>
        /// Data type of the Property
        /// </summary>
        public EnumDataType Datatype
            {get {return (EnumDataType)meDatatype ; }}

        /// <summary>
        /// Data Description
        /// </summary>
        public string Description
            { get { return msDescription; } }

        /// <summary>
        /// GET/SET: Property Value
        /// </summary>
        public object Value
        {
            get { return mvValue; }
            set {
                // A read-only property reports the error through RaiseError before any conversion
                // is attempted.
                if(meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTaskProperty: Value");
                }
                bool lbThrow = true;
                // A string containing '%' is stored as given with no type check and returns at
                // once, leaving the dirty flag and the value-set flag unchanged. Every other value
                // passes through IsMapped = false and the checks below.
                if(value is string) {
                    if( ((string)value).IndexOf('%')>= 0)
                    {
                        lbThrow = false;
                        mvValue = value.ToString();
                        return;
                    }
                    else IsMapped = false;
                }
                else
                 IsMapped = false;

                string lsdatatype = string.Empty;

                // Null is accepted for every data type and marks the value unset.
                if(value == null)
                {
                    IsNullValue =true;
                    mvValue =null;
                    lbThrow =false;
                }
                else if((value is Int16) || (value is Int32))
                {
                    // Short and int values are stored as Int32 for integer properties and as
                    // double for number properties. For any other data type lbThrow stays true and
                    // the mismatch error is raised.
                    if(meDatatype == DataTypeEnum.dtInteger)
                    {
                        lbThrow =false;
                        mvValue = Convert.ToInt32(value);
                    }
                    else if(meDatatype == DataTypeEnum.dtNumber)
                    {
                        lbThrow =false;
                        mvValue = Convert.ToDouble(value);
                    }
                }
                else if((value is float) || (value is double) || (value is decimal))
                {
                    // Floating values pass through decimal before becoming double, so 0.1f is
                    // stored as 0.1 rather than 0.100000001490116. For integer properties
                    // Convert.ToInt32 rounds to the nearest even integer, so 2.5 becomes 2 and 3.5
                    // becomes 4.
                    if(meDatatype == DataTypeEnum.dtNumber)
                    {
                        lbThrow = false;
                        mvValue = (double)Convert.ToDecimal(value);
                    }
                    else if(meDatatype == DataTypeEnum.dtInteger)
                    { 
                        lbThrow = false;
                        mvValue = Convert.ToInt32(value);
                    }
                }
                else if(value is DateTime)
                {
                    // A DateTime is stored unchanged for all three date and time types.
                    if(meDatatype == DataTypeEnum.dtDate ||
                       meDatatype == DataTypeEnum.dtTime ||
                       meDatatype == DataTypeEnum.dtDateTime)
                        {
                        lbThrow = false;
                        if(meDatatype == DataTypeEnum.dtDate)
                        {
                            mvValue = (DateTime)value;
                        }
                        else if(meDatatype == DataTypeEnum.dtTime)
                        {
                            mvValue = (DateTime)value;
                        }
                        else {
                            mvValue = (DateTime)value;
                        }
                        }
                }
                else if(value is string)
                {
                    // Strings without '%' are accepted only by text and lookup properties. For
                    // example, "12" assigned to an integer property raises the mismatch error
                    // rather than being parsed.
                    if((meDatatype == DataTypeEnum.dtText) || (meDatatype == DataTypeEnum.dtLookup))
                    {
                        lbThrow = false;
                        mvValue = (string)value;
                    }
                }
                else if ((value is bool) && (meDatatype == DataTypeEnum.dtBoolean))
                {
                    lbThrow = false;
                    bool lbvalue = false;
                    mvValue = bool.TryParse(value.ToString(), out lbvalue) ? lbvalue : Convert.ToBoolean(int.Parse(value.ToString()));
                }
                lsdatatype = string.Empty;
                // Names the declared type for the error message, so assigning "abc" to an integer
                // property reports String against integer. Values of unlisted CLR types, such as
                // long, also leave lbThrow true and reach this error.
                if(lbThrow)
                {
                    switch((wkfDataTypeEnum)meDatatype)
                    {
                        case wkfDataTypeEnum.dtBoolean:
                            lsdatatype = "boolean";
                            break;

                        case wkfDataTypeEnum.dtTime:
                            lsdatatype = "time";
                            break;

                        case wkfDataTypeEnum.dtDate:
                            lsdatatype = "date";
                            break;
     
                        case wkfDataTypeEnum.dtDateTime:
                            lsdatatype = "datetime";
                            break;

                        case wkfDataTypeEnum.dtLookup:
                            lsdatatype = "Lookup";
                            break;

                        case wkfDataTypeEnum.dtText:
                            lsdatatype = "text";
                            break;

                        case wkfDataTypeEnum.dtInteger:
                             lsdatatype = "integer";
                            break;

                        case wkfDataTypeEnum.dtNumber:
                            lsdatatype = "float";
                            break;
                    }
                    modErrorHandling.RaiseError(modErrorNumbers.CP_ERR_TYPE_MISSMATCH, "CTaskProperty: Value", value.GetType().Name,lsdatatype);
                }

                else
                {
                    // After a successful assignment the value-set flag follows whether the stored
                    // value is null.
                    IsNullValue = Object.Equals(mvValue, null);
                }
                mbIsDirty = true;
            }
        }

        /// <summary>
        /// GET/SET: Is property value is Null
        /// </summary>
        public bool IsNullValue
        {
            get
            {
                // The value counts as null when the paValueSet bit is clear.
                return (maAttributes & (int)modEnumerator.AttributesEnum.paValueSet) == 0;
            }
            set
            {
                if (!value)
                {
                    maAttributes |= (int)modEnumerator.AttributesEnum.paValueSet;
                }
                else
                {
                    // Clears the bit only if it is set, because XOR alone would turn a clear bit
                    // on.
                    if ((maAttributes & (int)modEnumerator.AttributesEnum.paValueSet) == (int)modEnumerator.AttributesEnum.paValueSet)
                        maAttributes ^= (int)modEnumerator.AttributesEnum.paValueSet;
                }
            }
        }

        /// <summary>
        /// GET/SET: Property value is mapped to a group variable at the time of 
        /// property creation
        /// </summary>
        public bool IsMapped 
        {
            get { return((maAttributes & (int)modEnumerator.AttributesEnum.paIsMapped) != 0); } 
            set
            {
                if (!value)
                {
                    maAttributes |= (int)modEnumerator.AttributesEnum.paIsMapped;
                }
                else
                {
                    if ((maAttributes & (int)modEnumerator.AttributesEnum.paIsMapped) == (int)modEnumerator.AttributesEnum.paIsMapped)
                    maAttributes ^= (int)modEnumerator.AttributesEnum.paIsMapped;
                }
            }
        }


        /// <summary>
        /// Does this property value requires a value
        /// </summary>
        public bool Required
            { get {return (maAttributes & (int)modEnumerator.AttributesEnum.paRequired) != 0; } }

        /// <summary>
        /// GET/SET: Min Limit
        /// </summary>
        public double Min
        {
            get
            {
                return mdMin;
            }
            set
            {
                // Normalises the limit by data type. Date and time limits are round-tripped
                // through an OLE Automation date, which throws ArgumentException outside its
                // range. Text and integer limits are rounded with Convert.ToInt32, so 3.7 becomes
                // 4; number limits are kept as given; every other type gets 0. Because this reads
                // Datatype, meDatatype must be set first.
                switch(Datatype)
                {
                    case EnumDataType.dtTime:
                    case EnumDataType.dtDateTime:
                        mdMin = DateTime.FromOADate(value).ToOADate();
                        break;
                    case EnumDataType.dtDate:
                        mdMin = DateTime.FromOADate(value).ToOADate();
                        break;
                    case EnumDataType.dtText:
                    case EnumDataType.dtInteger:
                        mdMin = Convert.ToInt32(value);
                        break;

                    case EnumDataType.dtNumber:
                        mdMin = value;
                        break;
                    default:
                        mdMin = 0;
                        break;
                }
                
            }
        }

        /// <summary>
        /// GET/SET: Max Limit
        /// </summary>
        public double Max
        {
            get
            {
                return mdMax;
            }
            set 
            {
                // Uses the same normalisation as Min; for an integer property a Max of 9.5 is
                // stored as 10.
                switch(Datatype)
                {
                    case EnumDataType.dtTime:
                   case EnumDataType.dtDateTime:
                        mdMax = DateTime.FromOADate(value).ToOADate();
                        break;
                    case EnumDataType.dtDate:
                        mdMax = DateTime.FromOADate(value).ToOADate();
                        break;
                    case EnumDataType.dtText:
                    case EnumDataType.dtInteger:
                        mdMax = Convert.ToInt32(value);
                        break;

                    case EnumDataType.dtNumber:
                        mdMax = value;
                        break;
                    default:
                        mdMax = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Property value lookup type code
        /// </summary>
        public string LookupTypeCode
            { get {return msLookupTypeCode; }}

        public string ListAttribute 
            { get { return msListAttribute; } }

        public string Relevance
            { get { return msRelevance;} }
        /// <summary>
        /// Property Creator Type
        /// </summary>
        public EnumCreatorType CreatorType
            {get {return (EnumCreatorType )meCreatorType ;} }

        /// <summary>
        /// Edit Mode of the Attribute Object
        /// </summary>
        public wkfEditModeEnum EditMode
            {get {return meEditMode ;} }

        public bool IsDirty
            {get {return ((ISerializable)this).IsDirty ;}}

        private void ResetDirty()
        {
            mbIsDirty = false;
        }

        #region "IPropertyValue Implementations"
        wkflib.EnumCreatorType IPropertyValue.CreatorType
        {
            get
            {
                return (wkflib.EnumCreatorType)(0);
            }
        }

        /// <summary>
        /// Converts the data type by its numeric value.
        /// </summary>
        wkflib.EnumDataType IPropertyValue.DataType
        {
            get
            {
                return (wkflib.EnumDataType)Datatype;
            }
        }

        string IPropertyValue.Description
        {
            get
            {
                return Description;
            }
        }

        string IPropertyValue.DisplayName
        {
            get
            {
                return DisplayName;
            }
        }

        IExtAttributesCollection IPropertyValue.ExtendedAttributes
        {
            get
            {
                return ExtendedAttributesCollection;
            }
        }

        bool IPropertyValue.IsNull
        {
            get
            {
                return IsNullValue;
            }
        }

        string IPropertyValue.ListAttributes
        {
            get
            {
                return ListAttribute;
            }
        }

        string IPropertyValue.LookupType
        {
            get
            {
                return LookupTypeCode;
            }
        }

        double IPropertyValue.Max
        {
            get
            {
                return Max;
            }
        }

        double IPropertyValue.Min
        {
            get
            {
                return Min;
            }
        }

        string IPropertyValue.Name
        {
            get
            {
                return Name;
            }
        }

        string IPropertyValue.Relevance
        {
            get
            {
                return Relevance;
            }
        }

        bool IPropertyValue.Required
        {
            get
            {
                return Required;
            }
        }

        EnumObjectState IPropertyValue.State
        {
            get
            {
                // Converts the edit mode to the object state by its numeric value.
                return (EnumObjectState)EditMode;
            }
        }

        object IPropertyValue.Value
        {
            get
            {
                return Value;
            }
            set
            {
                // Checks read-only itself and then forwards to Value, so the same type rules
                // apply. It marks the property dirty even when Value took the early '%' return.
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTaskProperty: IPropertyValue_Value");
                }
                this.Value = value;
                mbIsDirty = true;
            }
        }
        #endregion 

        #region "ISerializable Implementations"
        bool ISerializable.IsDirty
        {
            get
            {
               return mbIsDirty ;
            }

        }

        void ISerializable.Deserialize(IWkfDataHandler poProvider,
                                        IArgument poArgument)
        {
            // A parent argument only records the task ID, which the collection supplies just
            // before saving, and leaves everything else alone.
            if(poArgument is CLoadParentInfo)
            {
           	    CLoadParentInfo poParentInfo = (CLoadParentInfo) poArgument;
                mlTaskID = Convert.ToInt32( poParentInfo.Parent);        
            }
            else if(poArgument is CLoadFromDataset)
            {
                // Row values are copied into fields, so the caller can reuse the argument object
                // for the next row.
                mlAIPopertyID = -1;
      	        CLoadFromDataset poDataSet = (CLoadFromDataset) poArgument;
                IListItem oListItem = poDataSet.ListItem;
                // A missing instance ID marks a template-only row. The (int) casts here and below
                // need the row to hold boxed int values.
                if(oListItem.GetValue("AIPropertyID") == null)
                   mlAIPopertyID =-1;
                else
                mlAIPopertyID = (int)oListItem.GetValue("AIPropertyID");

                msName = oListItem.GetValue("PropertyName")?.ToString() ?? "";
                msDisplayName = oListItem.GetValue("DisplayName")?.ToString() ?? "";
                msDescription = oListItem.GetValue("PropertyDescription")?.ToString() ?? "";
                meDatatype = (DataTypeEnum)oListItem.GetValue("DataType");
                // Template attributes form the base, and a stored instance ORs its own bits on
                // top. It can therefore set flags but cannot clear template ones.
                maAttributes = (int)oListItem.GetValue("TemplateAttributes");
                if(mlAIPopertyID != -1)
                    maAttributes |= (int)oListItem.GetValue("Attributes");
                // A mapped, template-only property keeps its template value as raw text without
                // parsing it.
                if ((IsMapped) && (mlAIPopertyID == -1))
                {
                    mvValue = oListItem.GetValue("TemplateValue")?.ToString() ?? "";              
                }
                else if (!IsNullValue)
                {
                    // Reached only when paValueSet is on in the merged attributes; otherwise
                    // mvValue stays null.
                    string s = string.Empty;
                    EnumDataType leDataType;
                    // Template-only rows take TemplateValue. Stored rows take Value, with text and
                    // lookup values used as written.
                    if (mlAIPopertyID == -1)
                    {
                        s = oListItem.GetValue("TemplateValue")?.ToString() ?? "";
                    }
                    else
                    {
                        leDataType =(EnumDataType)meDatatype;
                        if((leDataType == EnumDataType.dtText)
                            || (leDataType == EnumDataType.dtLookup)) 
                        {
                            s = oListItem.GetValue("Value")?.ToString() ?? "";
                        }
                        else if(oListItem.GetValue("Value") != null)
                        {
                            s =(string)oListItem.GetValue("Value");
                            // A mapped value of one to three digits followed by a percent sign,
                            // such as "75%", is kept as that string. Emptying s then skips
                            // parsing.
                            if(IsMapped && Regex.IsMatch(s, @"^\d{1,3}%$"))
                            {
                                mvValue = s;
                                s ="";
                            }
                       else
                           s = oListItem.GetValue("Value").ToString();
                        }
                        else 
                        {
                            // A stored row with no Value clears paValueSet, so the property reads
                            // as null even if the template set that flag.
                            s = "";
                            if((maAttributes & (int)modEnumerator.AttributesEnum.paValueSet) == (int)modEnumerator.AttributesEnum.paValueSet)
                                maAttributes ^= (int)modEnumerator.AttributesEnum.paValueSet;
                        }
                    }
                    // Parses the text by data type: "12.5" for a number becomes 12.5 via decimal,
                    // and "true" or "1" for a boolean gives true. A date that DateTime.TryParse
                    // cannot read with the current culture leaves mvValue as it was.
                    if(s.Length > 0)
                    {
                        leDataType = (EnumDataType)meDatatype;
                        switch(leDataType)
                        {
                            case EnumDataType.dtBoolean:
                                bool lbvalue = false; 
                                mvValue = bool.TryParse(s, out lbvalue) ? lbvalue : Convert.ToBoolean(int.Parse(s));
                                break;
                            case EnumDataType.dtDate:
                            case EnumDataType.dtTime:
                            case EnumDataType.dtDateTime:
                            DateTime dt;
                            if(DateTime.TryParse(s, null,System.Globalization.DateTimeStyles.None, out dt))
                                mvValue=dt;
                                break;
                            case EnumDataType.dtInteger:
                                mvValue = Convert.ToInt32(s);
                                break;
                            case EnumDataType.dtNumber:
                                mvValue = (double)decimal.Parse(s);
                                break;
                            default:
                                mvValue =s;
                                break;
                        }
                    }
                    else if (mvValue == null)
                        IsNullValue = true;
                }
            Min = Convert.ToDouble(oListItem.GetValue("Min"));
            Max = Convert.ToDouble(oListItem.GetValue("Max"));
            msExtendedAttributes = oListItem.GetValue("ExtendedAttributes")?.ToString() ?? "";
            meCreatorType = (modEnumerator.CreatorTypeEnum)oListItem.GetValue("CreatorType");
            msLookupTypeCode = oListItem.GetValue("LookupTypeCode")?.ToString() ?? "";
            msListAttribute = oListItem.GetValue("ListAttribute")?.ToString() ?? "";
            msRelevance = oListItem.GetValue("Relevance")?.ToString() ?? "";
            // Stored rows keep the caller's edit mode, while template-only rows become new so that
            // the next Serialize adds them.
            if(mlAIPopertyID != -1)
                meEditMode = poDataSet.EditMode;
            else meEditMode = wkfEditModeEnum.emNew;
            moDataHandler = poProvider;
            // Loading does not count as a change, so the dirty flag is cleared last.
            ResetDirty();
            }
        }

        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            string  lsValue = string.Empty;
            // Every value is saved as text: null as an empty string, strings as they are, and
            // anything else by ToString, which follows the current culture for doubles and dates.
            if(mvValue == null)
                lsValue="";
            else if (mvValue is string)
                lsValue = (string)mvValue; 
            else lsValue =mvValue.ToString();

            // Prefers the handler captured at load time and falls back to the provider passed in.
            ITaskPropertyDP oDP = (ITaskPropertyDP)(moDataHandler ?? poProvider).GetDataSource(DataSourceEnum.dsTaskProperties);
            // Saves whether or not the property is dirty. A new property is added and takes the
            // returned ID, but only an ID above zero switches it to edit mode. A non-positive
            // result leaves it new, so it is added again on the next save.
            if(meEditMode == wkfEditModeEnum.emNew)
            {
               mlAIPopertyID= oDP.Add(mlTaskID, msName, lsValue,
                meDatatype, maAttributes, mdMin, mdMax, msLookupTypeCode, msListAttribute,msRelevance); 
                if(mlAIPopertyID > 0)
                    meEditMode = wkfEditModeEnum.emEdit;
            }
            else
            {
                oDP.Update(mlAIPopertyID, mlTaskID, msName, lsValue,
                      meDatatype, maAttributes, mdMin, mdMax, msLookupTypeCode, msListAttribute,msRelevance);
            }
            // The caller decides whether a save clears the dirty flag.
            if(pbResetDirtyFlag) ResetDirty();
        }
    #endregion

    }
}
