/*
 * Represents one activity property whose value is checked against its data type. Its flags share
 * one bit field: 0x1 required, 0x2 value present, 0x4 mapped, 0x8 hidden. Deserialize fills it
 * either from a stored row or from an initial list item. In both cases the value goes through the
 * Value, Min and Max setters, so type conversion and flag upkeep apply there too. Each public
 * setter raises error 8192 in read-only mode and marks the object dirty. Serialize writes the
 * value as text: it inserts the row while the property is new and keeps the returned ID, or
 * updates the row when the property is dirty.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using WkfHelper;
using Renrato.Common;
using modEnumerator = wkfeng.modEnumerator;


namespace Wkfdesigner
{
    public class CActivityProperty : ISerializable
    {
        //property stuff
        #region properties
        // property: ID //	Get only
        public int ID
        {
            // Holds the new-object marker until the first Serialize inserts the row and stores the
            // ID the data source returns.
            get {return mlID; }
        }//end property ID (Get)

        // property: LookupTypeCode (string)	Get only
        public string LookupTypeCode
        {
            get {return msLookupTypeCode; }
        }//end property LookupTypeCode (Get)
        // property: ListAttribute (string)	Get only
        public string ListAttribute
        {
            get {return msListAttribute; }
        }//end property ListAttribute (Get)

        // property: Name (String)	Get only
        public string Name
        {
            get {return msName; }
        }//end property Name (Get)

        // property: DisplayName (String)		Get only
        public string DisplayName
        {
            get {return msDisplayName; }
        }//end property DisplayName (Get)
        public string Relevance
        {
            get
            {
                return mRelevance;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CActivityProperty: Relevance");
                }
                mRelevance = value;
                this.mbIsDirty = true;
            }//end set Relevance
        }//end property mRelevance
        // property: Mapping (String)
        public string Mapping
        {
            get
            {
                return mMapping;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {

                    modErrorHandling.RaiseError(8192, "CActivityProperty: Mapping");

                }
                mMapping = value;
                // Keeps the mapped bit 0x4 in step with the text. For example, "%Qty%" sets the
                // bit, and "" or null clears it.
                if (string.IsNullOrEmpty(value))
                    maAttributes &= ~0x4;
                else
                    maAttributes |= 0x4;
                this.mbIsDirty = true;
            }//end set Mapping
        }//end property mMapping


        // property: Datatype (wkfDataTypeEnum)		Get only
        public wkfDataTypeEnum Datatype
        {
            get {return meDataType; }
        }//end property Datatype (Get)

        // property: Description (String)
        //Get only
        public string Description
        {
            get {return msDescription; }
        }//end property Description (Get)

        //Value
        #region  Value (Variant)
        public object Value
        {
            get { return mvValue; }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                    modErrorHandling.RaiseError(8192, "CActivityProperty: Value");
                bool boIsError = true;
                // Any string containing '%' is treated as a mapping. It goes into Mapping, the
                // value-present bit is set, and mvValue is not assigned; the Mapping setter raises
                // the dirty flag before the early return.
                if ((value is string) && ((string)value).IndexOf('%') >= 0)
                {
                    boIsError = false;
                    this.Mapping = (string)value;
                    this.IsNullValue = false;
                    return;
                }
                else if (value == null)
                {
                    // Null clears the value-present bit through IsNullValue, and mvValue is
                    // emptied as well.
                    this.IsNullValue = true;
                    mvValue = null;
                    boIsError = false;
                }
                else if (value is System.Int16 || value is System.Int32)
                {
                    // Short and int are accepted only for the integer and number kinds. For any
                    // other kind, boIsError stays true.
                    if (meDataType == wkfDataTypeEnum.dtInteger)
                    {
                        boIsError = false;
                        mvValue = Convert.ToInt32(value);

                    }
                    else if (meDataType == wkfDataTypeEnum.dtNumber)
                    {
                        boIsError = false;
                        mvValue = Convert.ToDouble(value);
                    }

                }
                else if (value is System.Single ||
                    value is System.Double ||
                    value is System.Decimal)
                {
                    // Fractional inputs are accepted for integer properties too. Convert.ToInt32
                    // rounds to the nearest integer, taking the even one on halves, so 2.5 gives 2
                    // and 3.5 gives 4.
                    if (meDataType == wkfDataTypeEnum.dtNumber)
                    {
                        boIsError = false;
                        mvValue = Convert.ToDouble(value);

                    }
                    else if (meDataType == wkfDataTypeEnum.dtInteger)
                    {
                        boIsError = false;
                        mvValue = Convert.ToInt32(value);

                    }

                }
                else if (value is System.DateTime)
                {
                    // All three date kinds store the DateTime exactly as given, without trimming
                    // its date or time part.
                    if (meDataType == wkfDataTypeEnum.dtDate ||
                        meDataType == wkfDataTypeEnum.dtTime ||
                        meDataType == wkfDataTypeEnum.dtDateTime)
                    {
                        boIsError = false;
                        if (meDataType == wkfDataTypeEnum.dtDate)
                        {
                            mvValue = (DateTime)value;
                        }
                        else if (meDataType == wkfDataTypeEnum.dtTime)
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
                    if (meDataType == wkfDataTypeEnum.dtText ||
                        meDataType == wkfDataTypeEnum.dtLookup)
                    {
                        boIsError = false;
                        // A non-empty, all-whitespace string such as "  " counts as null and is
                        // stored as "". An empty string "" is stored as a present, non-null value.
                        if (string.IsNullOrEmpty((string)value) == false &&
                            ((string)value).Trim().Length == 0)
                        {
                            this.IsNullValue = true;
                            mvValue = "";
                        }
                        else
                        {
                            mvValue = (string)value;
                        }
                    }

                }
                else if (value is bool &&
                    meDataType == wkfDataTypeEnum.dtBoolean)
                {
                    boIsError = false;
                    mvValue = (bool)value;

                }
                string sDataType = string.Empty;
                if (boIsError)
                {
                    // This switch only builds the type name for the error message. value cannot be
                    // null here, because the null branch clears boIsError.
                    switch (meDataType)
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
                            sDataType = "double";
                            break;
                        case wkfDataTypeEnum.dtInteger:
                            sDataType = "integer";
                            break;

                    }
                    modErrorHandling.RaiseError(8206, "CActivityProperty: Value Property", value.GetType().Name, sDataType);

                }
                else
                {
                    // we haven't had an error man datatype, so ok set null status
                    this.IsNullValue = object.Equals(mvValue, null) || (value is string && ((string)value).Length > 0 && ((string)value).Trim().Length == 0);

                }

                //fire off update
                this.mbIsDirty = true;
            }

        }
        #endregion

        // property: IsMapped (Boolean)
        public bool IsMapped
        {
            get { return (maAttributes & 0x4) != 0; }
        }

        // property: IsNullValue (Boolean) 

        public bool IsNullValue
        {
            // A set 0x2 bit means a value is present, so a cleared bit reads as null.
            get { return (maAttributes & 0x2) == 0; }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CActivityProperty: IsNullValue");

                }
                // Setting false only marks the value as present. Setting true clears the bit and
                // discards mvValue, but only if the bit was set.
                if (!value)
                {
                    maAttributes |= 0x2;

                }
                else if ((maAttributes & 0x2) == 0x2)
                {
                    maAttributes ^= 0x2;

                    mvValue = null;

                }
                //fire off update
                this.mbIsDirty = true;
            }

        }//end set IsNullValue

        // property: Required (Boolean)
        #region  Required (Boolean)

        public bool Required
        {
            get { return (maAttributes & 0x1) != 0; }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CActivityProperty: Required");

                }
                // The XOR runs only while the bit is set, so it always clears the bit, and
                // repeating either assignment leaves the bit unchanged.
                if (value)
                {
                    maAttributes |= 0x1;

                }
                else if ((maAttributes & 0x1) == 0x1)
                {
                    maAttributes ^= 0x1;

                }
                //fire off update
                this.mbIsDirty = true;
            }

        }
        #endregion

        // property: IsHidden (Boolean)
        #region  IsHidden (Boolean)
        public bool IsHidden
        {
            get { return (maAttributes & 0x8) != 0; }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CActivityProperty: IsHidden");

                }
                // Same pattern as Required, applied to bit 0x8.
                if (value)
                {
                    maAttributes |= 0x8;

                }
                else if ((maAttributes & 0x8) == 0x8)
                {
                    maAttributes ^= 0x8;

                }

                //fire off update
                this.mbIsDirty = true;
            }

        }
        #endregion

        // property: Min (Double)
        #region  Min (Double)
        public double Min
        {
            get { return mdMin; }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CActivityProperty: Min");

                }
                // Date and time kinds make a round trip through an OLE Automation date. That round
                // trip throws ArgumentException for values outside the format's range and
                // otherwise rounds to whole milliseconds. Text and integer kinds are rounded to an
                // int, so 10.5 gives 10, and any other kind stores 0.
                switch (meDataType)
                {
                case wkfDataTypeEnum.dtDate:
                case wkfDataTypeEnum.dtDateTime:
                        mdMin = DateTime.FromOADate(value).ToOADate();
                        break;
                case wkfDataTypeEnum.dtTime:
                        mdMin = DateTime.FromOADate(value).ToOADate();
                        break;
                case wkfDataTypeEnum.dtNumber:
                        mdMin = value;
                        break;
                case wkfDataTypeEnum.dtText:
                case wkfDataTypeEnum.dtInteger:
                        mdMin = Convert.ToInt32(value);
                        break;
                default:
                        mdMin = 0;
                        break;
                }
                //fire off update
                this.mbIsDirty = true;
            }

        }
        #endregion

        // property: Max (Double)
        #region  Max (Double)
        public double Max
        {
            get { return mdMax; }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CActivityProperty: Max");

                }
                // Uses the same conversions as Min. Max is not compared with Min.
                switch (meDataType)
                {
                case wkfDataTypeEnum.dtDate:
                case wkfDataTypeEnum.dtDateTime:
                        mdMax = DateTime.FromOADate(value).ToOADate();
                        break;
                case wkfDataTypeEnum.dtTime:
                        mdMax = DateTime.FromOADate(value).ToOADate();
                        break;
                case wkfDataTypeEnum.dtNumber:
                        mdMax = value;
                        break;
                case wkfDataTypeEnum.dtText:
                case wkfDataTypeEnum.dtInteger:
                        mdMax = Convert.ToInt32(value);
                        break;
                default:
                        mdMax = 0;
                        break;
                }
                //fire off update
                this.mbIsDirty = true;
            }

        }
        #endregion

        // property: EditMode (Integer)		Get only
        public wkfEditModeEnum EditMode
        {
            get { return meEditMode; }
        }
        public bool IsDirty
        {
            get
            {
                // Gives the same answer as the ISerializable view below.
                return ((ISerializable)this).IsDirty;
            }
        }
        bool ISerializable.IsDirty
        {
            get
            {
                // The property's own flag decides first. When that flag is clear, an
                // extended-attribute collection, if one exists, supplies the answer.
                bool boDirty = mbIsDirty;
                if (boDirty == false && mcolExtendedAttribute != null)
                {
                    boDirty = mcolExtendedAttribute.IsDirty;
                }
                return boDirty;
            }
        }


        #endregion properties



        // property variables
        private string msName = string.Empty;
        private string msDisplayName = string.Empty;
        private string msDescription = string.Empty;
        /// <summary>
        /// Raw extended-attribute text read at load time. Serialize writes it back unchanged unless
        /// mcolExtendedAttribute has been set.
        /// </summary>
        private string msExtendedAttributes = string.Empty;
        private string mMapping = string.Empty;
        private string mRelevance = string.Empty;
        private string msLookupTypeCode = string.Empty;
        private string msListAttribute = string.Empty;



        private IWkfDataHandler moDataHandler;
        private int mlID;
        private wkfDataTypeEnum meDataType;
        /// <summary>
        /// Typed value chosen by the Value setter: an int, double, DateTime, string or bool, or
        /// null.
        /// </summary>
        private object mvValue;
        /// <summary>
        /// This number is written as the attributes column by Serialize, so every flag change is
        /// persisted through it.
        /// </summary>
        private int maAttributes;
        /// <summary>
        /// Dates and times are held here as OLE Automation dates, so one double field covers every
        /// data type.
        /// </summary>
        private double mdMin;
        private double mdMax;

        private modEnumerator.CreatorTypeEnum meCreatorType;
        /// <summary>
        /// Both load paths set this to null. When it is non-null, its dirty state counts toward
        /// IsDirty, and Serialize saves it and writes its string.
        /// </summary>
        private CExtAttributesCollection mcolExtendedAttribute;

        /// <summary>
        /// The owning activity. It is -1 for initial-list items until a CLoadParentInfo argument
        /// supplies the real ID.
        /// </summary>
        private int mlActivityId;
        /// <summary>
        /// Stays emNew until the first Serialize inserts the row and switches it to emEdit.
        /// </summary>
        private wkfEditModeEnum meEditMode;

        private bool mbIsDirty;


        public CActivityProperty()
        {
            // Starts as a new, clean, system-defined text property, so its first Serialize inserts
            // it.
            this.mlID = modgeneral.NEW_OBJECT_ID;
            meDataType = wkfDataTypeEnum.dtText;
            mvValue = null;
            this.meCreatorType = modEnumerator.CreatorTypeEnum.ptSystemDefined;
            this.meEditMode = wkfEditModeEnum.emNew;
            this.mbIsDirty = false;
        }
        private void ResetDirty()
        {
            mbIsDirty = false;
        }
        //xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx
        //Methods that satisfy the requirements of hte ISerializable interface
        //xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx
        #region  ISerializable


        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            CLoadFromDataset oFromDataset;
            CLoadParentInfo oParentInfoArg;
            IListItem oListItm = null;
            IListItem oListItmInitlist = null;

            // CLoadParentInfo only updates the owning activity and returns, leaving every other
            // field as it was.
            if (poArgument is CLoadParentInfo)
            {
                oParentInfoArg = (CLoadParentInfo)poArgument;
                mlActivityId = Convert.ToInt32(oParentInfoArg.Parent);
                oParentInfoArg = null;
                return;

            }
            else if (poArgument is CLoadFromDataset)
            {
                oFromDataset = (CLoadFromDataset)poArgument;
                oListItm = oFromDataset.ListItem;
                // The direct casts unbox column values, so ID, DataType, Attributes, CreatorType
                // and FKActivityID must hold boxed ints. Text columns map null to "".
                mlID = (int)oListItm.GetValue("ActivityPropertyID");
                msName = oListItm.GetValue("PropertyName")?.ToString() ?? "";
                msDisplayName = oListItm.GetValue("DisplayName")?.ToString() ?? "";
                meDataType = (wkfDataTypeEnum)(int)oListItm.GetValue("DataType");
                msDescription = oListItm.GetValue("PropertyDescription")?.ToString() ?? "";
                // Attributes are loaded before the value so that IsNullValue below reads the
                // stored value-present bit.
                maAttributes = (int)oListItm.GetValue("Attributes");


                if (IsNullValue)
                {
                    // Null goes through the setter. With the bit already clear, only mvValue is
                    // emptied.
                    Value = null;
                }
                else if (Regex.IsMatch((string)oListItm.GetValue("Value") ?? "", "%.*%") || ((string)oListItm.GetValue("Value") ?? "").EndsWith("%"))

                {   //value is a mapped property
                    // A stored value holding two '%' anywhere, such as "%Qty%", or ending in '%',
                    // takes the setter's mapping path. Bit 0x4 is set and mvValue is not assigned.
                    // The Mapping column read further down then replaces the mapping text.
                    Value = oListItm.GetValue("Value")?.ToString() ?? "";
                }
                else if (meDataType == wkfDataTypeEnum.dtText || meDataType == wkfDataTypeEnum.dtLookup)

                {
                    Value = oListItm.GetValue("Value")?.ToString() ?? "";
                }
                else if (meDataType == wkfDataTypeEnum.dtDate ||
                    meDataType == wkfDataTypeEnum.dtDateTime ||
                    meDataType == wkfDataTypeEnum.dtTime)
                {
                    // Convert.ToDateTime yields DateTime.MinValue for a null column.
                    Value = Convert.ToDateTime(oListItm.GetValue("Value"));
                }
                else if (meDataType == wkfDataTypeEnum.dtBoolean)
                {
                    bool b;
                    // "True" or "false" parse directly. Any other text must be an integer: 0 gives
                    // false and any other number gives true, so "1" gives true, while non-numeric
                    // text makes int.Parse throw FormatException.
                    if (bool.TryParse(oListItm.GetValue("Value").ToString(), out b))
                        Value = b;
                    else
                        Value = Convert.ToBoolean(int.Parse(oListItm.GetValue("Value").ToString()));
                }
                else if (meDataType == wkfDataTypeEnum.dtNumber)
                {
                    Value = Convert.ToDouble(oListItm.GetValue("Value"));
                }
                else
                {
                    // The integer kind lands here. It is read as a double, and the setter rounds
                    // it back to an int, so 7 gives 7.
                    Value = Convert.ToDouble(oListItm.GetValue("Value"));
                }

                Min = Convert.ToDouble(oListItm.GetValue("Min"));
                Max = Convert.ToDouble(oListItm.GetValue("Max"));

                meCreatorType = (modEnumerator.CreatorTypeEnum)(int)oListItm.GetValue("CreatorType");
                msExtendedAttributes = oListItm.GetValue("ExtendedAttributes")?.ToString() ?? "";
                mMapping = oListItm.GetValue("Mapping")?.ToString() ?? "";
                mRelevance = oListItm.GetValue("Relevance")?.ToString() ?? "";
                msLookupTypeCode = oListItm.GetValue("LookupTypeCode")?.ToString() ?? "";
                msListAttribute = oListItm.GetValue("ListAttribute")?.ToString() ?? "";
                mlActivityId = (int)oListItm.GetValue("FKActivityID");


                mcolExtendedAttribute = null;
                // The edit mode is adopted only after Value, Min and Max have run through their
                // setters. Those setters therefore run under the previous mode, which is emNew for
                // a fresh object. ResetDirty then clears the dirty flag they raised.
                this.meEditMode = oFromDataset.EditMode;
                oFromDataset = null;
                moDataHandler = poProvider;
                this.ResetDirty();

            }
            else if (poArgument is CLoadInitListItemArg)
            {
                // Builds a new, unsaved property from an initial list item. Its ID becomes the
                // new-object marker, so Serialize will insert it.
                oListItmInitlist = ((CLoadInitListItemArg)poArgument).ListItem;
                mlID = modgeneral.NEW_OBJECT_ID;
                msName = oListItmInitlist.GetValue("name")?.ToString() ?? "";
                msDisplayName = oListItmInitlist.GetValue("displayname")?.ToString() ?? "";
                msDescription = oListItmInitlist.GetValue("description")?.ToString() ?? "";
                // Type names are matched case-insensitively, so "YesNo" becomes dtBoolean. An
                // unlisted name leaves meDataType as it was, and only lookup takes a lookup type
                // code.
                switch (((string)oListItmInitlist.GetValue("datatype")).ToLower())
                {
                    case "text":
                    case "smalltext":
                    case "largetext":
                        meDataType = wkfDataTypeEnum.dtText;
                        msLookupTypeCode = "";
                        break;
                    case "integer":
                        meDataType = wkfDataTypeEnum.dtInteger;
                        msLookupTypeCode = "";
                        break;
                    case "number":
                        meDataType = wkfDataTypeEnum.dtNumber;
                        msLookupTypeCode = "";
                        break;
                    case "boolean":
                    case "yesno":
                        meDataType = wkfDataTypeEnum.dtBoolean;
                        msLookupTypeCode = "";
                        break;
                    case "date":
                        meDataType = wkfDataTypeEnum.dtDate;
                        msLookupTypeCode = "";
                        break;
                    case "time":
                        meDataType = wkfDataTypeEnum.dtTime;
                        msLookupTypeCode = "";
                        break;
                    case "datetime":
                        meDataType = wkfDataTypeEnum.dtDateTime;
                        msLookupTypeCode = "";
                        break;
                    case "lookup":
                        meDataType = wkfDataTypeEnum.dtLookup;
                        msLookupTypeCode = (string)oListItmInitlist.GetValue("lookuptype");
                        break;
                }


                // Attributes are rebuilt from scratch. Only hidden (0x8) and required (0x1) come
                // from the item, each when its text is exactly "1"; the value-present and mapped
                // bits start clear.
                maAttributes = 0;
                if ((string)oListItmInitlist.GetValue("ishidden") == "1")
                    maAttributes |= 0x8;
                if ((string)oListItmInitlist.GetValue("required") == "1")
                    maAttributes |= 0x1;
                if ((string)oListItmInitlist.GetValue("isnull") == "1")
                {
                    Value = null;
                }
                else if ((maAttributes & 0x4) == 0x4)
                {   //value is a mapped property
                    Value = oListItmInitlist.GetValue("Value")?.ToString() ?? "";
                }
                else if (meDataType == wkfDataTypeEnum.dtText || meDataType == wkfDataTypeEnum.dtLookup)
                {
                    Value = oListItmInitlist.GetValue("Value")?.ToString() ?? "";
                }
                else if (meDataType == wkfDataTypeEnum.dtDate ||
                    meDataType == wkfDataTypeEnum.dtDateTime ||
                    meDataType == wkfDataTypeEnum.dtTime)
                {
                    Value = Convert.ToDateTime(oListItmInitlist.GetValue("Value"));
                }
                else if (meDataType == wkfDataTypeEnum.dtBoolean)
                {
                    bool b;
                    if (bool.TryParse(oListItmInitlist.GetValue("Value").ToString(), out b))
                        Value = b;
                    else
                        Value = Convert.ToBoolean(int.Parse(oListItmInitlist.GetValue("Value").ToString()));
                }
                else if (meDataType == wkfDataTypeEnum.dtNumber)
                {
                    Value = Convert.ToDouble(oListItmInitlist.GetValue("Value"));
                }
                else
                {
                    double d = 0;
                    // Kinds not handled above, integer among them, try a parse in the current
                    // culture. Parsable text goes in as a double, which the setter rounds for
                    // integers. Other text goes in as a string: "%Qty%" becomes a mapping, and
                    // plain text is rejected by the setter with error 8206.
                    if (double.TryParse((string)oListItmInitlist.GetValue("Value"), NumberStyles.Number, CultureInfo.CurrentCulture.NumberFormat, out d))
                    {
                        Value = Convert.ToDouble(oListItmInitlist.GetValue("Value"));
                    }
                    else
                    {
                        Value = oListItmInitlist.GetValue("Value")?.ToString() ?? "";
                    }
                }

                // Lower-case keys are used here, and a null value converts to 0.
                Min = Convert.ToDouble(oListItmInitlist.GetValue("min"));
                Max = Convert.ToDouble(oListItmInitlist.GetValue("max"));

                // List items get fixed defaults. Clearing mMapping here also drops any mapping
                // text the Value setter stored, but bit 0x4 stays set.
                meCreatorType = modEnumerator.CreatorTypeEnum.ptSystemDefined;
                msExtendedAttributes = "";
                mMapping = "";
                mRelevance = "";
                msListAttribute = "";
                mlActivityId = -1;

                mcolExtendedAttribute = null;
                // Always emNew with a clean flag, so the first Serialize inserts the property.
                this.meEditMode = wkfEditModeEnum.emNew;
                this.ResetDirty();

            }
        }
        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            string sNewCode = string.Empty;
            string sNewValue;
            // The value is written as text. Null becomes "", and numbers and dates are formatted
            // by ToString in the current culture, so 1.5 may be written as "1,5".
            if (mvValue == null)
            {
                sNewValue = "";
            }
            else
            {
                sNewValue = mvValue.ToString();
            }

            // A loaded extended-attribute collection is saved and supplies the text. Otherwise the
            // text read at load time is written back unchanged.
            if (mcolExtendedAttribute != null)
            {
                sNewCode = mcolExtendedAttribute.GetString();
                mcolExtendedAttribute.Save();
            }
            else
            {
                sNewCode = msExtendedAttributes;
            }

            IPropertyValueDP oDataProvider;
            oDataProvider = (IPropertyValueDP)poProvider.GetDataSource(DataSourceEnum.dsActivityProperties);
            if (this.meEditMode == wkfEditModeEnum.emNew)
            {
                // A new property is inserted and takes the ID the data source returns. It then
                // switches to emEdit so that later saves update the row instead.
                mlID = oDataProvider.Add(mlActivityId, msName, msDisplayName,
                    msDescription, meDataType,
                    sNewValue, maAttributes, mdMin, mdMax, sNewCode, mMapping, mRelevance, msLookupTypeCode, msListAttribute, (int)meCreatorType);
                this.meEditMode = wkfEditModeEnum.emEdit;

            }
            else if (mbIsDirty == true)
            {
                // An existing row is written only when the property's own flag is set. A dirty
                // extended-attribute collection alone is saved above, but it sends no Update.
                oDataProvider.Update(mlID, mlActivityId, msName, msDisplayName,
                    msDescription, meDataType,
                    sNewValue, maAttributes, mdMin, mdMax, sNewCode, mMapping, mRelevance, msLookupTypeCode, msListAttribute, (int)meCreatorType);

            }
            oDataProvider = null;
            // The dirty flag stays set when pbResetDirtyFlag is false, even after a successful
            // write.
            if (pbResetDirtyFlag)
            {
                this.ResetDirty();
            }
        }


        #endregion ISerializable
    }//end CActivityProperty
}//end namespace
