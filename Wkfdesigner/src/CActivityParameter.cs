/*
 * Holds one workflow activity parameter: its name, data type, value, bounds, mapping and
 * relevance, plus a flags word where bit 1 marks Required, bit 2 marks a present value and bit 4
 * marks a mapping. Deserialize fills it in one of three ways, chosen by the argument type: from a
 * stored dataset row, from an initial definition list item, or by taking only a parent activity
 * id. Serialize then writes it through the parameter-value data source, adding a row when new and
 * updating it when dirty. Value, Min and Max read their input according to the data type, so the
 * type has to be set before them.
 */
using System;
using WkfHelper;
using System.Resources;
using Renrato.Common;
using modEnumerator = wkfeng.modEnumerator;

namespace Wkfdesigner
{
	public class CActivityParameter : ISerializable
	{
		#region Private Variables
		// Processflow data handler variables
		IWkfDataHandler		moDataHandler;

		// CActivityParameter public members(Read only)
		int					mlID;
		
		wkfDataTypeEnum		meDataType;

		// CActivityParameter public member members(Read/Write)
		object				mvValue;
		/// <summary>
		/// Flag word: bit 1 is Required, bit 2 means a value is present (clear means IsNullValue),
		/// bit 4 is IsMapped; Add and Update receive the whole word unchanged.
		/// </summary>
		int					maAttributes;
		/// <summary>
		/// Bounds are kept as doubles for every type: OLE Automation date numbers for date and time
		/// types, a whole-number length for text, and 0 for the other types.
		/// </summary>
		double				mdMin;
		double				mdMax;

		modEnumerator.CreatorTypeEnum		mCreatorType;
		wkfParameterTypeEnum	mParameterType;

		// extended attributes
		CExtAttributesCollection mcolExtendedAttribute;

		// private variables
		int					mlActivityId;
		wkfEditModeEnum		meEditMode;
		/// <summary>
		/// Every setter sets this flag and ResetDirty clears it; Serialize updates an existing row
		/// only while it is set.
		/// </summary>
		bool				mbIsDirty;
													

		string				msName		 = string.Empty;
		string				msDisplayName= string.Empty;
		string				msDescription= string.Empty;
		string				msExtendedAttributes= string.Empty;
		string				mMapping	 = string.Empty;
		string				mRelevance     = string.Empty;
		string				msLookupTypeCode     = string.Empty;		
		string				msListAttribute     = string.Empty;		
		#endregion Private Variables

		#region Public Members(Read Only)
		public int ID
		{
			get {return mlID;}
		}

		public string LookupTypeCode
		{
			get {return msLookupTypeCode;}
		}

		public string ListAttribute
		{
			get {return msListAttribute;}
		}

		public string Name
		{
			get{return msName;}			
		}

		public string DisplayName
		{
			get{return msDisplayName;}			
		}

		public string Relevance
		{
			get {return mRelevance;}
			set 
			{
				// Each setter reports error 8192 when the edit mode is read-only, before it
				// changes anything.
				if(meEditMode==wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CActivityParameter: Relevance");
				}

				mRelevance = value;
				mbIsDirty = true;
			}
		}

		public string Mapping
		{
			get {return mMapping;}
			set 
			{
				if(meEditMode==wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CActivityParameter: Mapping");
				}

				mMapping = value;
				// Keeps bit 4 in step with the text: null or empty clears it, and any other text,
				// e.g. "A=B", sets it, so IsMapped becomes true.
				if(string.IsNullOrEmpty(value))
				{
					maAttributes &= ~4;
				}
				else
				{
					maAttributes |= 4;
				}
				mbIsDirty = true;
			}
		}

		public wkfDataTypeEnum	Datatype
		{
			get	{return meDataType;}
		}
		#endregion Public Member(Read Only)

		#region Public Members(Read/Write)
		public object Value
		{
			get {return mvValue;}
			set
			{
				if(meEditMode==wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CActivityParameter: Value");
				}

				// A value is accepted only when its runtime type fits meDataType; any accepted
				// value clears the flag. Int16, Int32, Single, Double and Decimal are all stored
				// as double, e.g. an Int32 5 on a dtNumber parameter is stored as 5.0.
				bool	blnError = true;

				if(value == null)
				{
					IsNullValue = true;
					mvValue = null;
					blnError = false;
				}
				else if(value is System.Int16 | value is System.Int32 | value is System.Single | value is System.Double | value is System.Decimal)
				{
					if(meDataType == WkfHelper.wkfDataTypeEnum.dtNumber)
					{
						blnError = false;
						mvValue = Convert.ToDouble(value);
					}
				}
				else if(value is System.DateTime)
				{
					// A DateTime fits any of the three date kinds, and each branch stores it
					// unchanged.
					if(meDataType == WkfHelper.wkfDataTypeEnum.dtDate | meDataType == WkfHelper.wkfDataTypeEnum.dtTime | meDataType == WkfHelper.wkfDataTypeEnum.dtDateTime)
					{
						blnError = false;
						if(meDataType == WkfHelper.wkfDataTypeEnum.dtDate)
						{
							mvValue = (DateTime)value;
						}
						else if(meDataType == WkfHelper.wkfDataTypeEnum.dtTime)
						{
							mvValue = (DateTime)value;
						}
						else
						{
							mvValue = (DateTime)value;
						}
					}
				}
				if(value is string)
				{
					if(meDataType == WkfHelper.wkfDataTypeEnum.dtText | meDataType == WkfHelper.wkfDataTypeEnum.dtLookup)
					{
						blnError = false;
						if(!string.IsNullOrEmpty((string)value) && ((string)value).Trim().Length == 0)
						{
							// Setting IsNullValue to true can null mvValue when bit 2 was set,
							// which is why "" is assigned after it.
							this.IsNullValue = true;
							mvValue = "";
						}
						else
						{
							mvValue = (string)value;
						}
					}
				}
				else if(value is bool)
				{
					if(meDataType == wkfDataTypeEnum.dtBoolean)
					{
						blnError = false;
						mvValue = (bool)value;
					}
				}

				// On a type mismatch the error carries the runtime type name and a word for the
				// expected type, e.g. "String" and "numeric" when text is given to a dtNumber
				// parameter.
				if(blnError)
				{
					string			lsMessageParameters;
					string			lsDataType = string.Empty;

					lsMessageParameters = "CActivityParameter: Value Property";
					switch (meDataType)
					{
						case wkfDataTypeEnum.dtBoolean:
							lsDataType = "boolean";
							break;
						case wkfDataTypeEnum.dtTime :
							lsDataType = "time";
							break;
						case wkfDataTypeEnum.dtDate :
							lsDataType = "date";
							break;
						case wkfDataTypeEnum.dtDateTime :
							lsDataType = "datetime";
							break;
						case wkfDataTypeEnum.dtLookup :
							lsDataType = "Lookup";
							break;
						case wkfDataTypeEnum.dtText:
							lsDataType = "text";
							break;
						case wkfDataTypeEnum.dtNumber:
							lsDataType = "numeric";
							break;
					}
					modErrorHandling.RaiseError(8206, lsMessageParameters, value.GetType().Name, lsDataType);

				}
				else
				{
					// Bit 2 is recomputed from the stored result: a null value or a blank string
					// of length one or more leaves the parameter null, and anything else marks it
					// present.
					IsNullValue = object.Equals(mvValue ,null) || (value is string && ((string)value).Length > 0 && ((string)value).Trim().Length == 0);
				}
				mbIsDirty = true;
			}
		}

		public bool IsMapped
		{
			get {return ((maAttributes & 4) != 0);}
		}

		public bool  IsNullValue
		{
			// The sense is inverted: true while bit 2 is clear. Setting false sets the bit.
			// Setting true clears it and drops the value only when the bit was set, so an
			// already-null parameter keeps whatever mvValue holds.
			get {return ((maAttributes & 2) == 0);}
			set
			{
				if(meEditMode==wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CActivityParameter: IsNullValue");
				}

				if(value == false) 
				{
					maAttributes |= 2;
				}
				else if((maAttributes & 2) == 2)
				{
					maAttributes ^= 2;
					mvValue = null;
				}
				mbIsDirty = true;
			}
		}

		public bool Required
		{
			get {return ((maAttributes & 1) != 0);}
			set
			{
				if(meEditMode==wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CActivityParameter: Required");
				}

				// Bit 1 is XORed off only when it is set, so the XOR acts as a clear and never
				// turns the flag on.
				if(value)
				{
					maAttributes |= 1;
				}
				else if((maAttributes & 1) == 1)
				{
					maAttributes = maAttributes ^ 1;
				}
				mbIsDirty = true;
			}
		}

		public double Min
		{
			get {return mdMin;}
			set
			{
				if(meEditMode==wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CActivityParameter: Min");
				}

				// Date kinds pass the number through FromOADate and back, which throws
				// ArgumentException for numbers outside the OLE Automation date range. Text rounds
				// with Convert.ToInt32, e.g. 10.6 becomes 11 and 2.5 becomes 2. Boolean and lookup
				// types force 0.
				switch(meDataType)
				{
					case wkfDataTypeEnum.dtDate :
					case wkfDataTypeEnum.dtDateTime :
						mdMin = DateTime.FromOADate(value).ToOADate();
						break;
					case wkfDataTypeEnum.dtTime :
						mdMin = DateTime.FromOADate(value).ToOADate();
						break;
					case wkfDataTypeEnum.dtNumber :
						mdMin = value;
						break;
					case wkfDataTypeEnum.dtText :
						// Leave this, allow setting for variable length text
						mdMin = Convert.ToInt32(value);
						break;
					default :
						mdMin = 0;
						break;
				}
				mbIsDirty = true;
			}
		}

		public double Max
		{
			get {return mdMax;}
			set 
			{
				if(meEditMode==wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CActivityParameter: Max");
				}

				// Follows the same per-type rules as Min.
				switch(meDataType)
				{
					case wkfDataTypeEnum.dtDate :
					case wkfDataTypeEnum.dtDateTime :
						mdMax = DateTime.FromOADate(value).ToOADate();
						break;
					case wkfDataTypeEnum.dtTime :
						mdMax = DateTime.FromOADate(value).ToOADate();
						break;
					case wkfDataTypeEnum.dtNumber :
						mdMax = value;
						break;
					case wkfDataTypeEnum.dtText :
						// Leave this, allow setting for variable length text
						mdMax = Convert.ToInt32(value);
						break;
					default :
						mdMax = 0;
						break;
				}
				mbIsDirty = true;
			}
		}

		public wkfParameterTypeEnum	ParameterType
		{
			get {return mParameterType;}
		}
		public wkfEditModeEnum EditMode
		{
			get{return meEditMode;}
		}

		public bool IsDirty
		{
			get 
			{
				return (((ISerializable)this).IsDirty);
			}
	  
		}
		bool WkfHelper.ISerializable.IsDirty
		{
			get 
			{
				// Dirty when the local flag is set or, failing that, when the extended-attribute
				// collection (if any) reports dirty; the public IsDirty forwards here.
				bool loRetVal=mbIsDirty;
				if(!loRetVal && mcolExtendedAttribute != null) 
				{
					loRetVal = mcolExtendedAttribute.IsDirty;
				}
				return loRetVal;
			}
	  
		}
		#endregion Public Member(Read/Write)

		/// <summary>
		/// Starts as a new, system-defined text in-parameter with no value; the id stays
		/// NEW_OBJECT_ID until Serialize gets one back from Add.
		/// </summary>
		public CActivityParameter()
		{
			mlID = modgeneral.NEW_OBJECT_ID;
			meDataType = wkfDataTypeEnum.dtText;
			mvValue = null;
			mCreatorType = modEnumerator.CreatorTypeEnum.ptSystemDefined;
			mParameterType = wkfParameterTypeEnum.ptIn;
			meEditMode = wkfEditModeEnum.emNew;
			mbIsDirty=false;
		}

		#region Private Procedures/Funtions


		/// <summary>
		/// Besides clearing the local flag, calls Save on the extended-attribute collection when
		/// one exists.
		/// </summary>
		private void ResetDirty()
		{
			mbIsDirty = false;

			if (mcolExtendedAttribute != null)
				mcolExtendedAttribute.Save();
		}
		#endregion Private Procedures/Funtions

		#region ISerializable Members

		public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			CLoadFromDataset	loArg = null;
			CLoadParentInfo     loParent = null;
			IListItem		loItem;
			IListItem		loItem1;
			
			// Parent info only records the activity id; the property collection sends it to each
			// item before serializing it.
			if(poArgument is CLoadParentInfo)
			{
				loParent = (CLoadParentInfo)poArgument	;
				mlActivityId = Convert.ToInt32(loParent.Parent) ;
				loParent = null;
				return;
			}
			if(poArgument is CLoadFromDataset)
			{
				#region CLoadFromDataset
				CLoadFromDataset	loArgument;
				loArgument = (CLoadFromDataset) poArgument;
				loItem = loArgument.ListItem;
				// DataType and Attributes are read before Value, Min and Max because those setters
				// dispatch on the type and IsNullValue reads bit 2. The edit mode is taken from
				// the argument only afterwards, so a read-only load can still fill values, and
				// ResetDirty then clears the dirtiness the setters caused.
				mlID = (int)loItem.GetValue("ActivityParameterID");
				msName	= System.Convert.ToString(loItem.GetValue("ParameterName"));
				msDisplayName= System.Convert.ToString(loItem.GetValue("DisplayName"));
				meDataType = (wkfDataTypeEnum)(Int32)loItem.GetValue("DataType");
				maAttributes = (Int32)loItem.GetValue("Attributes");
				
				// Retrieve Object from variant value stored in dataset
				if(IsNullValue)
				{
					Value = null;
				}
					// then it must be a string
				else if(meDataType == wkfDataTypeEnum.dtText | meDataType == wkfDataTypeEnum.dtLookup)
				{
					Value = System.Convert.ToString(loItem.GetValue("Value"));
				}
					// get the object from code
				else if(meDataType == wkfDataTypeEnum.dtDate | meDataType == wkfDataTypeEnum.dtDateTime | meDataType == wkfDataTypeEnum.dtTime)
				{
					Value = System.Convert.ToDateTime(loItem.GetValue("Value"));
				}
					// BOOLEAN
				else if (meDataType == wkfDataTypeEnum.dtBoolean)
				{
					bool lbOut = false;
					if (!bool.TryParse(loItem.GetValue("Value").ToString(), out lbOut))
					{
						// Check if parsed value to int if not parsed as bool
						// Since bool.TryParse() only understands 'True' and 'False' and NOT '-1' and '0'.
						Value = System.Convert.ToBoolean(int.Parse(loItem.GetValue("Value").ToString()));
					}
					else
						Value = lbOut;
				}
					// else it's a number
				else
				{
					Value = System.Convert.ToDouble(loItem.GetValue("Value"));
				}

				// These are direct unboxing casts, so the stored Min and Max must be boxed
				// doubles; any other boxed type throws InvalidCastException.
				Min = (double)loItem.GetValue("Min");
				Max = (double)loItem.GetValue("Max");
				mCreatorType = (modEnumerator.CreatorTypeEnum)(Int32)loItem.GetValue("CreatorType");
				mParameterType = (wkfParameterTypeEnum)(Int32)loItem.GetValue("ParameterType");
				msExtendedAttributes = System.Convert.ToString(loItem.GetValue("ExtendedAttributes"));
				// Assigning the field rather than the property keeps bit 4 exactly as stored in
				// Attributes.
				mMapping = System.Convert.ToString(loItem.GetValue("Mapping"));
				mRelevance = System.Convert.ToString(loItem.GetValue("Relevance"));
				msLookupTypeCode = System.Convert.ToString(loItem.GetValue("LookupTypeCode"));
				msListAttribute = System.Convert.ToString(loItem.GetValue("ListAttribute"));
				mlActivityId = (int)loItem.GetValue("FKActivityID");
				mcolExtendedAttribute = null;
				meEditMode = loArgument.EditMode;
				loArg = null;
				this.moDataHandler = poProvider;
				ResetDirty();
				#endregion CLoadFromDataset
				return ;
			}

			if(poArgument is CLoadInitListItemArg)
			{
				#region CLoadInitListItemArg
				CLoadInitListItemArg loArgument;
				loArgument = (CLoadInitListItemArg) poArgument ;
				loItem1 = loArgument.ListItem ;
				mlID = modgeneral.NEW_OBJECT_ID;
				msName	= System.Convert.ToString(loItem1.GetValue("name"));
				msDisplayName= System.Convert.ToString(loItem1.GetValue("displayname"));
				// Type names are matched in lower case. An unknown name leaves the previous
				// meDataType, which is text on a fresh object, and only lookup keeps a lookup type
				// code.
				switch (System.Convert.ToString(loItem1.GetValue("datatype")).ToLower())
				{
					case "text":
					case "smalltext":
					case "largetext":
						meDataType = wkfDataTypeEnum.dtText;
						msLookupTypeCode = "";
						break;
					case "number":
					case "interger":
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
						msLookupTypeCode = System.Convert.ToString(loItem1.GetValue("lookuptype"));
						break;
				}

				// An unknown parameter type leaves the previous value, which is ptIn on a fresh
				// object.
				switch (System.Convert.ToString(loItem1.GetValue("parametertype")).ToLower())
				{
					case "in":
						mParameterType = wkfParameterTypeEnum.ptIn;
						break;
					case "out":
						mParameterType  = wkfParameterTypeEnum.ptOut;
						break;
					case "inout":
						mParameterType = wkfParameterTypeEnum.ptInOut;
						break;
				}
				// Flags start from zero and bit 1 comes from "required" equal to "1". The Value
				// setter below then sets or clears bit 2, and bit 4 stays clear because the
				// mapping is emptied.
				maAttributes = 0;
				if(System.Convert.ToString(loItem1.GetValue("required")) == "1")
				{
					maAttributes |= 1;
				}
				if(System.Convert.ToString(loItem1.GetValue("isnull"))== "1")
				{
					Value= null;
				}
					// then it must be a string
				else if(meDataType == wkfDataTypeEnum.dtText | meDataType == wkfDataTypeEnum.dtLookup)
				{
					Value= System.Convert.ToString(loItem1.GetValue("defaultvalue"));
				}
					// get the object from code
				else if(meDataType == wkfDataTypeEnum.dtDate | meDataType == wkfDataTypeEnum.dtDateTime | meDataType == wkfDataTypeEnum.dtTime)
				{
					Value = System.Convert.ToDateTime(loItem1.GetValue("defaultvalue"));
				}
					// BOOLEAN
				else if (meDataType == wkfDataTypeEnum.dtBoolean)
				{
					bool lbOut = false;
					if (!bool.TryParse(loItem1.GetValue("defaultvalue").ToString(), out lbOut))
					{
						// Check if parsed value to int if not parsed as bool
						// Since bool.TryParse() only understands 'True' and 'False' and NOT '-1' and '0'.
						Value = System.Convert.ToBoolean(int.Parse(loItem1.GetValue("defaultvalue").ToString()));
					}
					else
						Value = lbOut;
				}
					// else it's a number
				else
				{
					Value= System.Convert.ToDouble(loItem1.GetValue("defaultvalue"));
				}
				Min = System.Convert.ToDouble(loItem1.GetValue("min"));
				Max = System.Convert.ToDouble(loItem1.GetValue("max"));
				mCreatorType = modEnumerator.CreatorTypeEnum.ptSystemDefined;

				msExtendedAttributes = "";
				mMapping = "";
				mRelevance = "";
				msListAttribute = "";
				// The -1 stands until parent info assigns the real activity id.
				mlActivityId = -1;
				mcolExtendedAttribute = null;
				// emNew makes the next Serialize add a row instead of updating one.
				meEditMode = wkfEditModeEnum.emNew;
				ResetDirty();
				// this's new object
				#endregion CLoadInitListItemArg
			}
			return ;
		}

		public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			// A null value is written as "", and any other value goes through Convert.ToString.
			// Extended attributes come from the collection (which is then saved) when one exists,
			// otherwise from the string loaded with the row.
			string lsExt=string.Empty;
			string lsValue =string.Empty;
			// Retrieve the variant value 
			if(mvValue == null)
			{
                lsValue = "";
			}
			else
			{
				lsValue= Convert.ToString(mvValue);
			}

			// Retrieve the string of extended attributes
			if (mcolExtendedAttribute != null) 
			{
				lsExt = mcolExtendedAttribute.GetString();
				mcolExtendedAttribute.Save();
			}
			else
			{
				lsExt = msExtendedAttributes;
			}

			IParameterValueDP loDP = (IParameterValueDP)poProvider.GetDataSource(DataSourceEnum.dsParameterValue);
			// A new parameter is added, takes the id Add returns, and switches to emEdit so later
			// calls update it. An existing one is updated only while the local flag is set.
			if(meEditMode==wkfEditModeEnum.emNew)
			{
				mlID = loDP.Add(mlActivityId,msName,lsValue,meDataType,maAttributes,mdMin,mdMax,mParameterType,lsExt,mMapping,mRelevance,msLookupTypeCode,msListAttribute,msDisplayName,modEnumerator.CreatorTypeEnum.ptSystemDefined);
				meEditMode = wkfEditModeEnum.emEdit;
			}
			else if(mbIsDirty)
			{
				loDP.Update(mlID,mlActivityId,msName,lsValue,meDataType,maAttributes,mdMin,mdMax,mParameterType,lsExt,mMapping,mRelevance,msLookupTypeCode,msListAttribute,msDisplayName,modEnumerator.CreatorTypeEnum.ptSystemDefined);
			}
			loDP=null;
			// Dirtiness is cleared only when the caller asks.
			if (pbResetDirtyFlag) 
			{
				ResetDirty();
			}
		}
		#endregion
	}
}
