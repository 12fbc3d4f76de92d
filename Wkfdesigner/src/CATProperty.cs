using System;
using WkfHelper;
using Renrato.Common;
using System.Data;

namespace Wkfdesigner
{
    /// <summary>   Active template property. </summary>
    ///
    /// <seealso cref="T:ISerializable"/>

    public class CATProperty : ISerializable 
    {
        public enum EnumCreatorType
        {
            ptCustom = 0,
            ptAppDefined = 1,
            ptSystemDefined = 2
        }

        #region Member Varibles
        private IWkfDataHandler moDataHandler;              // The data handler the property was loaded with
        private string msName = string.Empty;               // The name of the property
        private string msOldName = string.Empty;            // The name the property is stored under
        private string msDisplayName = string.Empty;        // The display name (caption) of the property
        private string msDescription = string.Empty;        // Property description
        private wkfDataTypeEnum meDataType;    // The data type of the property
        private object mvValue;                     // The value of the property
        private string msLookupType = string.Empty;         // The lookup type if required

        private bool mbRequired;                    // Flag to indicate input for the prameter is required
        private bool mbIsNull;                      // Flag to indicate if the current value is null

        private double mdMin;                       // Min value is not null
        private double mdMax;                       // Max value is not null

        private bool mbIsHidden;                    // Is the item hidden in the grid

        private string msTemplateNameID = string.Empty;         // Holds the unique name of the template the property belongs to

        private wkfEditModeEnum meEditMode;         // The edit mode
        private bool mbIsDirty;                     // Flag to indicate the property has changed
        #endregion

        #region Constructor/Destructor
        /// <summary>   Default constructor. </summary>

        internal CATProperty()
        {
            meDataType = wkfDataTypeEnum.dtText;
            mvValue = null;
            mbIsNull = true;
            meEditMode = wkfEditModeEnum.emNew;
        }

        #endregion

        #region Public Properties
        /// <summary>   Gets or sets the lookup type. </summary>
        ///
        /// <value> The type of the lookup. </value>

        public string LookupType
        {
            get { return msLookupType; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CATProperty:LookupType");
                    return;
                }

                msLookupType = value;
                mbIsDirty = true;
            }
        }
        /// <summary>   Gets or sets the name. </summary>
        ///
        /// <value> The name. </value>

        public string Name
        {
            get { return msName; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CATProperty:Name");
                    return;
                }

                msName = value.Trim();
                mbIsDirty = true;
            }
        }
        /// <summary>   Gets or sets the flag to indicate the property can be hidden from the ActiveTemplate Properties Dialog. </summary>
        ///
        /// <value> The flag indicating whether to hide the property from the ActiveTemplate Properties Dialog. </value>

        public bool IsHidden
        {
            get { return mbIsHidden; }

            set
            {
                mbIsHidden = value;
                mbIsDirty = true;
            }
        }
        /// <summary>   Gets or sets the display name. </summary>
        ///
        /// <value> The display name. </value>

        public string DisplayName
        {
            get { return msDisplayName; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CATProperty:DisplayName");
                    return;
                }

                msDisplayName = value.Trim();
                mbIsDirty = true;
            }
        }

        /// <summary>   Gets or sets the data type. </summary>
        ///
        /// <value> The data type. </value>

        public wkfDataTypeEnum Datatype
        {
            get { return meDataType; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CATProperty:Datatype");
                    return;
                }

                meDataType = value;
                mbIsDirty = true;
            }
        }

        /// <summary>   Gets or sets the description. </summary>
        ///
        /// <value> The description. </value>

        public string Description
        {
            get { return msDescription; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CATProperty:Description");
                    return;
                }

                msDescription = value;
                mbIsDirty = true;
            }
        }

        /// <summary>   Gets or sets the value. </summary>
        ///
        /// <value> The value. </value>

        public object Value
        {
            get { return mvValue; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CATProperty:Value");
                    return;
                }

                mvValue = value;

                if (mvValue == null)
                {
                    mbIsNull = true;
                }
                else
                {
                    mbIsNull = false;
                }

                mbIsDirty = true;
            }
        }

        /// <summary>   Gets or sets the flag indicating if the value is null. </summary>
        ///
        /// <value> true if value is null, false if not. </value>

        public bool IsNullValue
        {
            get { return mbIsNull; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CATProperty:IsNullValue");
                    return;
                }


                mbIsNull = value;

                if (mbIsNull)
                {
                    mvValue = null;
                }

                mbIsDirty = true;
            }
        }

        /// <summary>   Gets or sets the flag indicating if a value is required. </summary>
        ///
        /// <value> true if required, false if not. </value>

        public bool Required
        {
            get { return mbRequired; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CATProperty:Required");
                    return;
                }


                mbRequired = value;

                mbIsDirty = true;
            }
        }

        /// <summary>   Gets or sets the current minimum permitted value. </summary>
        ///
        /// <value> The minimum value. </value>

        public double Min
        {
            get { return mdMin; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CATProperty:Min");
                    return;
                }


                mdMin = value;

                mbIsDirty = true;
            }
        }

        /// <summary>   Gets or sets the current maximum permitted value. </summary>
        ///
        /// <value> The maximum value. </value>

        public double Max
        {
            get { return mdMax; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CATProperty:Max");
                    return;
                }


                mdMax = value;

                mbIsDirty = true;
            }
        }

        /// <summary>   Gets the edit mode of the property object. </summary>
        ///
        /// <value> The edit mode. </value>

        public wkfEditModeEnum EditMode
        {
            get
            {
                return meEditMode;
            }
        }

        /// <summary>   Gets a value indicating whether this object is dirty. </summary>
        ///
        /// <value> true if this object is dirty, false if not. </value>

        public bool IsDirty
        {
            get { return ((ISerializable)this).IsDirty; }
        }

        /// <summary>   Gets a value indicating whether this object is dirty. </summary>
        ///
        /// <value> true if this object is dirty, false if not. </value>

        bool ISerializable.IsDirty
        {
            get { return mbIsDirty; }
        }



        #endregion

        #region Member Functions
        /// <summary>   Resets the dirty flag. </summary>

        public void ResetDirty()
        {
            mbIsDirty = false;
        }

        /// <summary>   Validates this object. </summary>
        ///
        /// <returns>   true if it succeeds, false if it fails. </returns>

        private bool Validate()
        {

            bool bStatus = false;
            string sMsg = string.Empty;

            // A value that is not set is not checked against the datatype
            if (mvValue == null)
            {
                bStatus = false;
            }

            // Check for the correct datatype
            if ((mvValue is Int16) || (mvValue is Int32))
            {
                if (meDataType != wkfDataTypeEnum.dtInteger)
                {
                    bStatus = true;
                }
            }

            // Check for the correct datatype
            if ((mvValue is float) || (mvValue is double) || (mvValue is decimal))
            {
                if (meDataType != wkfDataTypeEnum.dtNumber)
                {
                    bStatus = true;
                }
            }

            // Check for the correct datatype
            if (mvValue is DateTime)
            {
                if ((meDataType != wkfDataTypeEnum.dtDate) && (meDataType != wkfDataTypeEnum.dtTime) && (meDataType != wkfDataTypeEnum.dtDateTime))
                {
                    bStatus = true;
                }
            }

            // Check for the correct datatype
            if (mvValue is string)
            {
                if ((meDataType != wkfDataTypeEnum.dtText) && (meDataType != wkfDataTypeEnum.dtLookup))
                {
                    bStatus = true;
                }
                // If the value is a blank string then set the property to null
                else if (!string.IsNullOrEmpty((string)mvValue) && ((string)mvValue).Trim().Length == 0)
                {
                    mbIsNull = true;
                    mvValue = string.Empty;
                }
                else
                {
                    mvValue = (string)mvValue;
                }

            }

            // Check for the correct datatype
            if (mvValue is bool)
            {
                if (meDataType != wkfDataTypeEnum.dtBoolean)
                {
                    bStatus = true;
                }
            }

            // check the value is if the correct type
            if (bStatus)
            {
                switch (meDataType)
                {
                    case wkfDataTypeEnum.dtBoolean:
                        sMsg = "boolean";
                        break;
                    case wkfDataTypeEnum.dtTime:
                        sMsg = "time";
                        break;
                    case wkfDataTypeEnum.dtDate:
                        sMsg = "date";
                        break;
                    case wkfDataTypeEnum.dtLookup:
                        sMsg = "Lookup";
                        break;
                    case wkfDataTypeEnum.dtText:
                        sMsg = "text";
                        break;
                    case wkfDataTypeEnum.dtNumber:
                        sMsg = "double";
                        break;
                    case wkfDataTypeEnum.dtInteger:
                        sMsg = "integer";
                        break;
                }

                // Invalid datatype value in the property
                modErrorHandling.RaiseError(8206,
                    "CATProperty:Validate", mvValue.GetType().Name, sMsg);

                return false;
            }

            // Check that a lookup is specified if required
            if (meDataType == wkfDataTypeEnum.dtLookup)
            {
                if (string.IsNullOrEmpty(msLookupType))
                {
                    modErrorHandling.RaiseError(8207,
                        "CATProperty:Validate");
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Public Methods Interface ISerilizable

        /// <summary>   Executes the deserialize action. </summary>
        ///
        /// <param name="poProvider">   The po provider. </param>
        /// <param name="poArgument">   The po argument. </param>

        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {

            CLoadFromDataset loLoadFromDataset = null;
            CLoadParentInfo loLoadParentInfo = null;
            IListItem listItem = null;

            // Check for load from parent info first
            if (poArgument is CLoadParentInfo)
            {
                loLoadParentInfo = (CLoadParentInfo)poArgument;
                msTemplateNameID = loLoadParentInfo.Parent;
                loLoadParentInfo = null;
            }
            // Load from the list item of the data set
            else if (poArgument is CLoadFromDataset)
            {
                loLoadFromDataset = (CLoadFromDataset) poArgument;
                listItem = loLoadFromDataset.ListItem ;
                
                msName = listItem.GetValue("name")?.ToString() ?? "";
                msOldName = msName;
                msDisplayName = listItem.GetValue("displayname")?.ToString() ?? "";
                msDescription = listItem.GetValue("description")?.ToString() ?? "";

                Boolean bValue;
                mbIsHidden = Boolean.TryParse(listItem.GetValue("IsHidden").ToString() , out bValue) ? bValue : Convert.ToBoolean(Int32.Parse(listItem.GetValue("IsHidden").ToString()));
                
                string sValue = ((string)listItem.GetValue("datatype")).ToLower();

                // If the DataType from the dialog is a Lookup then extract the Lookup Type
                switch (sValue)
                {
                    case "text":
                    case "smalltext":
                    case "largetext":
                        meDataType = wkfDataTypeEnum.dtText;
                        msLookupType = "";
                        break;
                    case "integer":
                        meDataType = wkfDataTypeEnum.dtInteger;
                        msLookupType = "";
                        break;
                    case "number":
                        meDataType = wkfDataTypeEnum.dtNumber;
                        msLookupType = "";
                        break;
                    case "boolean":
                    case "yesno":
                        meDataType = wkfDataTypeEnum.dtBoolean;
                        msLookupType = "";
                        break;
                    case "date":
                        meDataType = wkfDataTypeEnum.dtDate;
                        msLookupType = "";
                        break;
                    case "time":
                        meDataType = wkfDataTypeEnum.dtTime;
                        msLookupType = "";
                        break;
                    case "datetime":
                        meDataType = wkfDataTypeEnum.dtDateTime;
                        msLookupType = "";
                        break;
                    case "lookup":
                        meDataType = wkfDataTypeEnum.dtLookup;
                        msLookupType = (string)listItem.GetValue("lookuptype");
                        break;
                 }

                Boolean bValue2;
                mbRequired = Boolean.TryParse(listItem.GetValue("required").ToString(), out bValue2) ? bValue2 : Convert.ToBoolean(Int32.Parse(listItem.GetValue("required").ToString()));

                Boolean bValue3;
                mbIsNull = Boolean.TryParse(listItem.GetValue("isnull").ToString(), out bValue3) ? bValue3 : Convert.ToBoolean(Int32.Parse(listItem.GetValue("isnull").ToString()));


                if (!mbIsNull)
                {
                    if (meDataType == wkfDataTypeEnum.dtText || meDataType == wkfDataTypeEnum.dtLookup)
                    {
                        mvValue = listItem.GetValue("value")?.ToString() ?? "";
                    }
                    else if (meDataType == wkfDataTypeEnum.dtDate || meDataType == wkfDataTypeEnum.dtDateTime || meDataType == wkfDataTypeEnum.dtTime)
                    {
                        mvValue = Convert.ToDateTime(listItem.GetValue("value"));
                    }
                    else if (meDataType == wkfDataTypeEnum.dtBoolean)
                    {
                        Boolean bValueX;
                        mvValue = Boolean.TryParse(listItem.GetValue("value").ToString(), out bValueX) ? bValueX : Convert.ToBoolean(Int32.Parse(listItem.GetValue("value").ToString()));
                    }
                    else
                    {
                        mvValue = sValue == "integer" ? (object)Convert.ToInt32(listItem.GetValue("value")) : Convert.ToDouble(listItem.GetValue("value"));
                    }
                }
                else
                {
                    mvValue = null;
                }

                mdMin = Convert.ToDouble(listItem.GetValue("min"));
                mdMax = Convert.ToDouble(listItem.GetValue("max"));              
                meEditMode = loLoadFromDataset.EditMode;

                loLoadFromDataset = null;

                moDataHandler = poProvider;

                ResetDirty();
            }
        }

        /// <summary>   Serialize this object which include all the dirty properties. </summary>
        ///
        /// <param name="poProvider">       The provider. </param>
        /// <param name="pbResetDirtyFlag"> true to reset dirty flag. </param>

        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            string sValue = string.Empty;
            string sDataType = string.Empty;

            if (mvValue == null)
            {
                sValue = "";
            }
            else
            {
                sValue = Convert.ToString(mvValue);
                
            }

            if (string.IsNullOrEmpty(sValue))
            {
                mbIsNull = true;
            }

            switch (meDataType)
            {
                case wkfDataTypeEnum.dtInteger:
                    sDataType = "integer";
                    break;
                case wkfDataTypeEnum.dtNumber:
                    sDataType = "number";
                    break;
                case wkfDataTypeEnum.dtBoolean:
                    sDataType = "boolean";
                    break;
                case wkfDataTypeEnum.dtLookup:
                    sDataType = "lookup";
                    break;
                case wkfDataTypeEnum.dtDateTime:
                    sDataType = "datetime";
                    mdMin = DateTime.FromOADate(mdMin).ToOADate();
                    mdMax = DateTime.FromOADate(mdMax).ToOADate();
                    break;
                case wkfDataTypeEnum.dtDate:
                    sDataType = "date";
                    mdMin = DateTime.FromOADate(mdMin).ToOADate();
                    mdMax = DateTime.FromOADate(mdMax).ToOADate();
                    break;
                case wkfDataTypeEnum.dtTime:
                    sDataType = "time";
                    mdMin = DateTime.FromOADate(mdMin).ToOADate();
                    mdMax = DateTime.FromOADate(mdMax).ToOADate();
                    break;
                case wkfDataTypeEnum.dtText:
                    sDataType = "text";
                    mdMin = Convert.ToInt32(mdMin);
                    mdMax = Convert.ToInt32(mdMax);
                    break;
            }

            IATPropertiesDP oTemplatePropertyDataSource = (IATPropertiesDP)poProvider.GetDataSource(DataSourceEnum.dsActiveTemplateProperties);

            if (Validate())
            {
                if (meEditMode == wkfEditModeEnum.emNew)
                {
                    oTemplatePropertyDataSource.Add(new object[] { msTemplateNameID,  msName, msDisplayName, msDescription,
                                                              sDataType, mbRequired,  mbIsNull, 
                                                               sValue,  mdMin, mdMax,
                                                              msLookupType, mbIsHidden});

                    meEditMode = wkfEditModeEnum.emEdit;
                }
                else
                {
                    // Now add the properties to the dataset
                    oTemplatePropertyDataSource.Update(msOldName, new object[] {msTemplateNameID,  msName, msDisplayName, 
                                                              msDescription,
                                                              sDataType, mbRequired,  mbIsNull, 
                                                              sValue,  mdMin, mdMax,
                                                              msLookupType, mbIsHidden});
                }
                msOldName = msName;
                // Reset the dirty flag
                if (pbResetDirtyFlag)
                {
                    ResetDirty();
                }

            }

        }

        #endregion


    }

}
