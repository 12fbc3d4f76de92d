using System;
using System.Collections.Generic;
using System.Text;
using WkfHelper;

using System.Data;
using Renrato.Common;
using modEnumerator = wkfeng.modEnumerator;


namespace Wkfdesigner
{
    /// <summary>   Process wide accessible parameters. </summary>
    ///
    /// <seealso cref="T:ISerializable"/>

    public class CParameter : ISerializable
    {
        #region Member Varibles
        private IWkfDataHandler moDataHandler;                  // The data handler the parameter was loaded with
        private int mlID;                                       // The identifier of the parameter
        private wkfDataTypeEnum meDataType;                     // The data type of the parameter
        private object mvValue;                                 // The default value of the parameter
        private int maAttributes;                               // Attribute flags (1 = required, 2 = has a value)
        private double mdMin;                                   // Min value
        private double mdMax;                                   // Max value
        private modEnumerator.CreatorTypeEnum meCreatorType;    // Who created the parameter
        private wkfParameterTypeEnum meParameterType;           // The type of the parameter
        private CExtAttributesCollection mcolExtendedAttribute; // The extended attributes
        private int mlWkfDefID;                                 // The process definition the parameter belongs to
        private wkfEditModeEnum meEditMode;                     // The edit mode
        private bool mbIsDirty;                                 // Flag to indicate the parameter has changed
        private string msName = string.Empty;                   // The name used to identify the parameter
        private string msDisplayName = string.Empty;            // The display name (caption) of the parameter
        private string msExtendedAttributes = string.Empty;     // Field that hold the extended attributes
        private string mRelevance = string.Empty;               // Field that holds the relevence string.
        private string msLookupTypeCode = string.Empty;         // Lookup Data Domain Type
        private string msListAttribute = string.Empty;          // List Attribute
        #endregion

        #region Constructor/Destructor

        /// <summary>   Default constructor. </summary>

        public CParameter()
        {
            mlID = modgeneral.NEW_OBJECT_ID;
            meDataType = wkfDataTypeEnum.dtText;
            mvValue = null;
            meCreatorType = modEnumerator.CreatorTypeEnum.ptSystemDefined;
            meParameterType = wkfParameterTypeEnum.ptIn;
            meEditMode = wkfEditModeEnum.emNew;
            mbIsDirty = false;
        }

        #endregion

        #region Public Properties

        /// <summary>   Gets the identifier of the parameter. </summary>
        ///
        /// <value> The identifier of the parameter. </value>

        public int ID
        {
            get { return mlID; }
        }

        /// <summary>   Gets or sets the lookup type code. </summary>
        ///
        /// <value> The lookup type code. </value>

        public string LookupTypeCode
        {
            get { return msLookupTypeCode; }

            set
            {
                msLookupTypeCode = value.Trim();
                mbIsDirty = true;
            }
        }
        /// <summary>   Gets or sets the list attribute. </summary>
        ///
        /// <value> The list attribute. </value>

        public string ListAttribute
        {
            get { return msListAttribute; }

            set
            {
                msListAttribute = value;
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
                msName = value.Trim();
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
                msDisplayName = value.Trim();
                mbIsDirty = true;
            }
        }
        public string Relevance
        {
            get { return mRelevance; }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CActivityParameter: Relevance");
                }
                mRelevance = value;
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
                meDataType = value;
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
                        "CActivityParameter: Value");
                }

                mvValue = value;
                mbIsDirty = true;
            }
        }

        /// <summary>   Gets or sets the flag indicating if the value is null. </summary>
        ///
        /// <value> true if value is null, false if not. </value>

        public bool IsNullValue
        {
            get { return ((maAttributes & 2)==0); }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CActivityParameter: IsNullValue");
                }

                if (!value)
                {
                    maAttributes |= 2;
                }
                else if ((maAttributes & 2) == 2)
                {
                    maAttributes ^= 2;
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
            get { return ((maAttributes & 1)!=0); }

            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CActivityParameter: Required");
                }

                if (value)
                {
                    maAttributes |= 1;
                }
                else if ((maAttributes & 1) == 1)
                {
                    maAttributes ^= 1;
                }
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
                        "CActivityParameter: Min");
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
                        "CActivityParameter: Max");
                }

                mdMax = value;
                mbIsDirty = true;
            }
        }

        /// <summary>   Gets or sets the type of the parameter. </summary>
        ///
        /// <value> The type of the parameter. </value>

        public wkfParameterTypeEnum ParameterType
        {
            get { return meParameterType; }

            set
            {
                meParameterType = value;
                mbIsDirty = true;
            }
        }

        /// <summary>   Gets the edit mode of the parameter object. </summary>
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
            get { return ISerializable_IsDirty; }
        }

        /// <summary>   Gets a value indicating whether this object is dirty. </summary>
        ///
        /// <value> true if this object is dirty, false if not. </value>
 
        private bool ISerializable_IsDirty
        {
            get
            {
                bool bDirty = mbIsDirty;

                if (!bDirty)  
                {
                    if (mcolExtendedAttribute != null)
                    {
                        bDirty = mcolExtendedAttribute.IsDirty;
                    }
                }
                return bDirty;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>   Resets the dirty. </summary>


        private void ResetDirty()
        {
            mbIsDirty = false;

            if (mcolExtendedAttribute != null)
            {
                mcolExtendedAttribute.Save();
            }
        }

        #endregion

        #region Public Methods Interface ISerilizable

        /// <summary>   Executes the deserialize action. </summary>
        ///
        /// <param name="poProvider">   The po provider. </param>
        /// <param name="poArgument">   The po argument. </param>

        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument )    
        {
            CLoadFromDataset loLoadFromDataset = null;
            IListItem listItem = null;

            mlWkfDefID = 0;
            // Check for load from parent info first
            if (poArgument is CLoadParentInfo)
            {
                int.TryParse(((CLoadParentInfo)poArgument).Parent, out mlWkfDefID);
            }
            // Load from the list item of the data set
            else if (poArgument is CLoadFromDataset)
            {
                loLoadFromDataset = (CLoadFromDataset)poArgument;
                listItem = loLoadFromDataset.ListItem;

                mlID = (int) listItem.GetValue("ParameterID");

                msName = listItem.GetValue("ParameterName")?.ToString() ?? "";
                msDisplayName = listItem.GetValue("DisplayName")?.ToString() ?? "";

                meDataType = (wkfDataTypeEnum) listItem.GetValue("DataType");
                maAttributes = (int) listItem.GetValue("Attributes");

                if (listItem.GetValue("DefaultValue") == null || Object.Equals(listItem.GetValue("DefaultValue"), null))
                {
                    Value = null;
                }
                else if (meDataType == wkfDataTypeEnum.dtText || meDataType == wkfDataTypeEnum.dtLookup)
                {
                    Value = (String) listItem.GetValue("DefaultValue");
                }
                else if (meDataType == wkfDataTypeEnum.dtDateTime || meDataType == wkfDataTypeEnum.dtDate ||
                         meDataType == wkfDataTypeEnum.dtTime)
                {
                    Value = DateTime.FromOADate(Convert.ToDouble(listItem.GetValue("DefaultValue")));
                }
                else if (meDataType == wkfDataTypeEnum.dtNumber)
                {
                    Value = Convert.ToDouble(listItem.GetValue("DefaultValue"));
                }
                else if (meDataType == wkfDataTypeEnum.dtBoolean)
                {
                    Boolean bValue;
                    Value = Boolean.TryParse(listItem.GetValue("DefaultValue").ToString() , out bValue) ? bValue : Convert.ToBoolean(Int32.Parse(listItem.GetValue("DefaultValue").ToString()));
                }

                Min = (Double)listItem.GetValue("Min");
                Max = (Double)listItem.GetValue("Max");
                meCreatorType = (modEnumerator.CreatorTypeEnum)listItem.GetValue("CreatorType");
                meParameterType = (wkfParameterTypeEnum)listItem.GetValue("ParameterType");

                msExtendedAttributes = listItem.GetValue("ExtendedAttributes")?.ToString() ?? "";
                mRelevance = listItem.GetValue("Relevance")?.ToString() ?? "";

                // Lookup Data Data
                msLookupTypeCode = listItem.GetValue("LookupTypeCode")?.ToString() ?? "";

                // List Attribute
                msListAttribute = listItem.GetValue("ListAttribute")?.ToString() ?? "";

                mlWkfDefID = (int)listItem.GetValue("FKProcDefID");
                mcolExtendedAttribute = null;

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
            string sExt = string.Empty;
            string sValue = string.Empty;

            if (mvValue == null)
            {
                sValue = "";
            }
            else
            {
                sValue = (mvValue is DateTime) ? ((DateTime)mvValue).ToOADate().ToString() : Convert.ToString(mvValue);

            }

            if (string.IsNullOrEmpty(sValue))
            {
                IsNullValue = true;
            }

            switch (meDataType)
            {
                case wkfDataTypeEnum.dtDate:
                    mdMin = DateTime.FromOADate(mdMin).ToOADate();
                    mdMax = DateTime.FromOADate(mdMax).ToOADate();
                    break;
                case wkfDataTypeEnum.dtTime:
                    mdMin = DateTime.FromOADate(mdMin).ToOADate();
                    mdMax = DateTime.FromOADate(mdMax).ToOADate();
                    break;
                case wkfDataTypeEnum.dtText:
                    mdMin = Convert.ToInt32(mdMin);
                    mdMax = Convert.ToInt32(mdMax);
                    break;
            }


            if (mcolExtendedAttribute != null)
            {
                sExt = mcolExtendedAttribute.GetString();
                mcolExtendedAttribute.Save();
            }
            else
            {
                sExt = msExtendedAttributes;
            }

            IProcessParamsDP parameterDataSource = (IProcessParamsDP)poProvider.GetDataSource(DataSourceEnum.dsProcessParameters);

            if (meEditMode == wkfEditModeEnum.emNew )
            {
                mlID = parameterDataSource.Add(new object[] { mlWkfDefID, msName, msDisplayName,
                                            meDataType, sValue, maAttributes,  meParameterType,
                                            mdMin, mdMax, meCreatorType,
                                            sExt, mRelevance, msLookupTypeCode, msListAttribute });
            
                meEditMode = wkfEditModeEnum.emEdit;
            }
            else if (mbIsDirty)
            {
                parameterDataSource.Update(mlID, new object[] { mlWkfDefID, msName, msDisplayName,
                                            meDataType, sValue, maAttributes,  meParameterType,
                                            mdMin, mdMax, meCreatorType,
                                            sExt, mRelevance, msLookupTypeCode, msListAttribute});

            }

            parameterDataSource = null;

            if ( pbResetDirtyFlag)
            {
                ResetDirty();
            }
        }

        #endregion

    }

}
