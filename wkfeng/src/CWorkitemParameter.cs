/*
 * Holds one task parameter: its value, data type, bounds and attribute bits, with checks on every
 * value assigned. Deserialize fills it either from task info (task id and index only) or from a
 * data row, turning the stored string value back into a .NET value and marking the object clean.
 * Serialize turns the value into a string and either adds a row, taking the returned ID and
 * switching to emEdit, or updates the existing row. Serialize reads from the handler saved by the
 * data-row branch of Deserialize, not from its own provider argument, so that load must happen
 * first.
 */
using System;
using Renrato.Common;
using WkfHelper;
using wkflib;
using wkfdp;

namespace wkfeng
{		
	///	<summary>
	///	Task Parameter Object
	///	</summary>
	public class CWorkitemParameter :  ISerializable, IParameterValue 
	{	
		#region constructor
		//private member-wise initialization
		public CWorkitemParameter()
		{
			// -1 marks a parameter with no stored row yet; Add in Serialize replaces it with the
			// new ID.
			mlTaskParamID   = -1;
			mlTaskID		= -1;
			meDatatype		= DataTypeEnum.dtText;
			mvValue			= null;
			maAttributes	= 0;
			mdMin			= 0;
			mdMax			= 0;
			meCreatorType	= modEnumerator.CreatorTypeEnum.ctSystemDefined;
			meParameterType	= ParameterTypeEnum.ptIn;
			meEditMode		= wkfEditModeEnum.emNew;	
			moDataHandler	= null;
		}
		#endregion

		#region members
		#region private members		
		private int                                 mlTaskParamID;
		private string								msName					= string.Empty;		//parameter name
		private string								msDisplayName			= string.Empty;		//description
		private DataTypeEnum						meDatatype;				//parameter data type
		private int                                 mlTaskID;
		private int                                 mlTaskIndex;
		private object                              mvValue;
		/// <summary>
		/// Bit flags: ctHasValue backs IsNullValue and ctMandatory backs Required; both are kept in
		/// this one int.
		/// </summary>
		private int                                 maAttributes;
		/// <summary>
		/// For date kinds these bounds hold OLE Automation date numbers; for text they hold whole
		/// numbers; for kinds without a case in the setters they are 0.
		/// </summary>
		private double                              mdMin;
		private double                              mdMax;			
		private string                              msExtendedAttributes    = string.Empty;
		private modEnumerator.CreatorTypeEnum       meCreatorType           = modEnumerator.CreatorTypeEnum.ctSystemDefined;
		private ParameterTypeEnum                   meParameterType         = ParameterTypeEnum.ptIn;
		private string								msRelevance				= string.Empty;
		private string								msLookupTypeCode		= string.Empty;
		private string								msListAttribute			= string.Empty;
		private wkfEditModeEnum                     meEditMode              = wkfEditModeEnum.emNew;
		/// <summary>
		/// Built on first read of ExtendedAttributesCollection from msExtendedAttributes; after
		/// that it is never rebuilt, even if a later Deserialize changes the string.
		/// </summary>
		private CExtAttributesCollection            mcolExtendedAttribute;
		private IWkfDataHandler                     moDataHandler;
		private bool                                mbIsDirty;
		#endregion
		#endregion
		
		#region Property implementations
		#region public
		/// <summary>
		/// Gets the ID.
		/// </summary>
		public int                                  ID
		{
			get { return mlTaskParamID; }
		}
		/// <summary>
		/// Gets the reference to the ExtendedAtrributesCollection object.
		/// </summary>
		public CExtAttributesCollection             ExtendedAttributesCollection
		{
			get 
			{
				// Loaded once with the edit mode current at first access.
				if (mcolExtendedAttribute == null)
				{
					mcolExtendedAttribute = new CExtAttributesCollection();
					mcolExtendedAttribute.Load(meEditMode, msExtendedAttributes);
				}
				return mcolExtendedAttribute;
			}
		}
		/// <summary>
		/// Gets the Name of the task parameter object
		/// </summary>
		public string Name          
		{
			get { return msName; }
		}
		/// <summary>
		/// Gets the display name of the task parameter object
		/// </summary>
		public string DisplayName   
		{
			get { return msDisplayName; }
		}
		/// <summary>
		/// Gets the data type of the task parameter.
		/// </summary>
		public EnumDataType Datatype
		{
			get { return (EnumDataType)meDatatype; }
		}
		/// <summary>
		/// Gets/sets the value of variable. 
		/// </summary>
		public object	Value 
		{
			get { return mvValue; }
			set
			{
				// Read-only parameters report a write error before any type check runs.
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError((int)(wkfErrors.WKF_E_WRITE_ERROR), "CWorkitemParameter: Value");
				}
					
				bool bReject = true;

				// Null is accepted for every data type and clears the has-value bit.
				if (value == null)
				{
					bReject = false;
					IsNullValue = true;
					mvValue = null;
				}


				else if (value is Int16 || value is Int32 || value is float || value is double || value is decimal)
				{
					if (meDatatype == DataTypeEnum.dtNumber)
					{
						bReject = false;
						mvValue = (double)Convert.ToDecimal(value);
					}
				}
				else if (value is System.DateTime)
				{
					// All three date kinds store the DateTime unchanged; no date or time part is
					// stripped.
					if (meDatatype == DataTypeEnum.dtDate || meDatatype == DataTypeEnum.dtTime || meDatatype == DataTypeEnum.dtDateTime)
					{
						bReject = false;
						if (meDatatype == DataTypeEnum.dtDate)
						{
							mvValue = ((DateTime)value);
						}
						else if (meDatatype == DataTypeEnum.dtTime)
						{
							mvValue = ((DateTime)value);
						}
						else
						{
							mvValue = ((DateTime)value);
						}
					}
				}
				else if (value is string)
				{
					// Strings are accepted for both text and lookup parameters.
					if (meDatatype == DataTypeEnum.dtText || meDatatype == DataTypeEnum.dtLookup)
					{
						bReject = false;
						mvValue = (string)value;
					}
				}
				else if (value is bool)
				{
					if (meDatatype == DataTypeEnum.dtBoolean)
					{
						bReject = false;
						mvValue = (bool)value;
					}
				}
				string sExpectedType = string.Empty;
				// A rejected value is never null here, because null clears bReject above, so
				// value.GetType() is safe to call for the message.
				if (bReject)
				{
					// The stored DataTypeEnum is read as wkfDataTypeEnum by its numeric value to
					// pick the expected type name for the error.
					switch ((wkfDataTypeEnum)meDatatype)
					{
						case wkfDataTypeEnum.dtBoolean: 
							sExpectedType = "boolean";
							break;
						case wkfDataTypeEnum.dtTime: 
							sExpectedType = "time";
							break;
						case wkfDataTypeEnum.dtDate:
							sExpectedType = "date";
							break;
						case wkfDataTypeEnum.dtDateTime:
							sExpectedType = "datetime";
							break;
						case wkfDataTypeEnum.dtLookup:
							sExpectedType = "Lookup";
							break;
						case wkfDataTypeEnum.dtText:
							sExpectedType = "text";
							break;
						case wkfDataTypeEnum.dtNumber:
							sExpectedType = "numeric";
							break;
						default:
							break;
					}
					modErrorHandling.RaiseError((int)(wkfErrors.WKF_E_INVALIDPARAMALUE), "CWorkitemParameter: Value", value.GetType().Name, sExpectedType);
				}
				else
				{
					// After an accepted non-null value this yields false, which sets the has-value
					// bit. A rejected value leaves mvValue as it was.
					IsNullValue = object.Equals(mvValue, null);
				}
				mbIsDirty = true;
			}
		}	
		/// <summary>
		/// Gets/sets whether parameter value is NULL
		/// </summary>
		public bool IsNullValue			
		{
			// Null means the ctHasValue bit is clear, regardless of what mvValue holds.
			get { return (maAttributes & (int)modEnumerator.ParamAttributes.ctHasValue) == 0; }
			set 
			{
				// False sets the bit. True clears it only when it is set, because XOR on a clear
				// bit would set it instead.
				if (!value)
				{
					maAttributes |= (int)modEnumerator.ParamAttributes.ctHasValue;
				}
				else if ((maAttributes & (int)modEnumerator.ParamAttributes.ctHasValue) == (int)modEnumerator.ParamAttributes.ctHasValue)
				{
					maAttributes ^= (int)modEnumerator.ParamAttributes.ctHasValue;
				}
			}
		}	
		/// <summary>
		/// Gets whether this parameter is mandatory or not.
		/// </summary>
		public bool Required			
		{
			// Mandatory comes from the ctMandatory bit, which only Deserialize sets.
			get { return (maAttributes & (int)modEnumerator.ParamAttributes.ctMandatory) != 0; }
		}	
		/// <summary>
		/// Gets/sets the minimum value the parameter can hold.
		/// </summary>
		public double Min           
		{
			get { return mdMin; }
			set
			{
				// The setter depends on meDatatype, so the data type must be set before Min. Date
				// kinds round-trip through DateTime, and FromOADate throws ArgumentException
				// outside its range. Text rounds to nearest even, so 2.5 becomes 2 and 3.5 becomes
				// 4. Other kinds get 0.
				switch ((wkfDataTypeEnum)meDatatype)
				{
					case wkfDataTypeEnum.dtTime: 
					case wkfDataTypeEnum.dtDateTime:
						mdMin = (DateTime.FromOADate(value)).ToOADate();
						break;
					case wkfDataTypeEnum.dtDate:
						mdMin = (DateTime.FromOADate(value)).ToOADate();
						break;
					case wkfDataTypeEnum.dtNumber:
						mdMin = value;
						break;
					case wkfDataTypeEnum.dtText:
						mdMin = Convert.ToInt32(value);
						break;
					default:
						//parameter values do not have any bounds
						mdMin = 0;
						break;
				}
			}
		}					  
		/// <summary>
		/// Gets/sets the maximum value the parameter can hold.
		/// </summary>
		public double Max           
		{
			get { return mdMax; }
			set
			{
				// Same per-type rules as Min, including the dependence on meDatatype being set
				// first.
				switch ((wkfDataTypeEnum)meDatatype)
				{	
					case wkfDataTypeEnum.dtDate:
						mdMax = (DateTime.FromOADate(value)).ToOADate();
						break;
					case wkfDataTypeEnum.dtTime: 
					case wkfDataTypeEnum.dtDateTime:
						mdMax = (DateTime.FromOADate(value)).ToOADate();
						break;
					case wkfDataTypeEnum.dtNumber:
						mdMax = value;
						break;
					case wkfDataTypeEnum.dtText:
						mdMax = Convert.ToInt32(value);
						break;
					default:
						//parameter values do not have any bounds
						mdMax = 0;
						break;
				}
			}
		}		
		/// <summary>
		/// Gets the lookup type code
		/// </summary>
		public string		LookupTypeCode
		{
			get { return msLookupTypeCode; }
		}
		/// <summary>
		/// Gets the list attributes.
		/// </summary>
		public string       ListAttribute 
		{
			get { return msListAttribute; }
		}
		/// <summary>
		/// Gets the relevance of the lookup code
		/// </summary>
		public string       Relevance
		{
			get { return msRelevance; }
		}
		/// <summary>
		/// Gets the direction the parameter moves in.
		/// Whether it is IN, OUT or INOUT
		/// </summary>
		public EnumParameterType	ParameterType
		{
			get { return (EnumParameterType)meParameterType; }
		}
		/// <summary>
		/// Gets the creator type.
		/// </summary>
		public EnumCreatorType		CreatorType
		{
			get { return (EnumCreatorType)meCreatorType; }
		}
		/// <summary>
		/// Determines whether this object is dirty or not.
		/// </summary>
		public bool IsDirty
		{
			// Reads the same flag as the explicit ISerializable.IsDirty.
			get { return ((ISerializable)this).IsDirty; }
		}
		/// <summary>
		/// Gets the edit mode of this object.
		/// </summary>
		public wkfEditModeEnum EditMode 
		{
			get { return meEditMode; }
		}
		#endregion

		#region interface overrides

		/// <summary>
		/// The explicit IParameterValue members forward to the public properties, casting enums
		/// between the namespaces by numeric value.
		/// </summary>
		wkflib.EnumCreatorType IParameterValue.CreatorType
		{
			get { return (wkflib.EnumCreatorType)this.CreatorType; }
		}

		wkflib.EnumDataType IParameterValue.DataType
		{
			get { return (wkflib.EnumDataType)this.Datatype; }
		}

		string IParameterValue.DisplayName
		{
			get { return this.DisplayName; }
		}

		IExtAttributesCollection IParameterValue.ExtendedAttributes
		{
			get { return this.ExtendedAttributesCollection; }
		}

		bool IParameterValue.IsNull
		{
			get { return this.IsNullValue; }
		}

		string IParameterValue.ListAttributes
		{
			get { return this.ListAttribute; }
		}

		string IParameterValue.LookupType
		{
			get { return this.LookupTypeCode; }
		}

		double IParameterValue.Max
		{
			get { return this.Max; }
		}

		double IParameterValue.Min
		{
			get { return this.Min; }
		}

		string IParameterValue.Name
		{
			get { return this.Name; }
		}

		wkflib.EnumParameterType IParameterValue.ParameterType
		{
			get { return (wkflib.EnumParameterType)this.ParameterType; }
		}

		string IParameterValue.Relevance
		{
			get { return this.Relevance; }
		}

		bool IParameterValue.Required
		{
			get { return this.Required; }
		}

		EnumObjectState IParameterValue.State
		{
			// The edit mode is reported as an object state by its numeric value.
			get { return (EnumObjectState)this.EditMode; }
		}

		object IParameterValue.Value
		{
			get
			{
				return this.Value;
			}
			set
			{
				// Writes through the interface get the same type checks as the public Value
				// setter.
				this.Value = value;
			}
		}

		#endregion
		#endregion

		#region private
		private void ResetDirty()
		{
			mbIsDirty = false;
		}
		#endregion


		#region Interface method implementations
		/// <summary>
		/// Interface property implementation of ISerializable.
		/// Used to determine whether this object is dirty or not.
		/// </summary>
		bool WkfHelper.ISerializable.IsDirty
		{
			get { return mbIsDirty; }
		}
		/// <summary>
		/// Interface method implementation of ISerializable.
		/// Deserializes information from different sources based on 
		/// the argument passed in.
		/// </summary>
		void ISerializable.Deserialize(IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
		{
			// Task info sets only the task id and index; the dirty flag, data handler and edit
			// mode are left alone.
			if (poArgument is CLoadTaskInfoArg)
			{
				CLoadTaskInfoArg oArg = (CLoadTaskInfoArg)poArgument;

				mlTaskID    = oArg.TaskID;
				mlTaskIndex = oArg.TaskIndex;
			}
			else if (poArgument is CLoadFromDataset)
			{
				mlTaskParamID = -1;

				CLoadFromDataset oArg = (CLoadFromDataset)poArgument;
				IListItem loListItem = oArg.ListItem;
				// A missing AIParameterID means a template-only row. -1 makes the code below use
				// the template value and emNew, so Serialize will Add it.
				if (loListItem.GetValue("AIParameterID") == null) 
				{
					mlTaskParamID = -1;
				}
				else
				{
					// Direct unboxing needs a boxed Int32; any other boxed type throws
					// InvalidCastException.
					mlTaskParamID = (int)(loListItem.GetValue("AIParameterID"));
				}

				msName			= (loListItem.GetValue("ParameterName") == null) ? string.Empty : loListItem.GetValue("ParameterName").ToString();
				msDisplayName	= (loListItem.GetValue("DisplayName") == null) ? string.Empty : loListItem.GetValue("DisplayName").ToString();
				
				// These fields are unboxed directly, so a null DataType or TemplateAttributes
				// throws NullReferenceException.
				meDatatype		= (DataTypeEnum)(int)(loListItem.GetValue("DataType"));
				maAttributes	= (int)(loListItem.GetValue("TemplateAttributes"));

				if (mlTaskParamID != -1)
				{
					// Instance attribute bits are ORed onto the template bits, so a bit set in the
					// template stays set.
					maAttributes |= (int)(loListItem.GetValue("Attributes"));				
				}

				// The value is read only when the combined attributes carry the has-value bit;
				// otherwise mvValue keeps what it had, which is null on a new object.
				if (!IsNullValue)
				{
					// initial value
					string sVal = string.Empty;

					// first, get initial val as a string, then convert to appropriate type 
					if (mlTaskParamID == -1)
					{
						sVal = (loListItem.GetValue("TemplateValue") == null) ? string.Empty : loListItem.GetValue("TemplateValue").ToString();
					}
					else
					{
						// Stored instances keep text and lookup values in TextValue and every
						// other kind in NumericValue.
						if ((EnumDataType)meDatatype == EnumDataType.dtText || (EnumDataType)meDatatype == EnumDataType.dtLookup)
						{
							sVal = (loListItem.GetValue("TextValue") == null) ? string.Empty : loListItem.GetValue("TextValue").ToString();
						}
						else
						{
							if (loListItem.GetValue("NumericValue") != null)
							{
								// decimal.ToString and double.Parse below both use the current
								// culture, so the round trip stays consistent.
								sVal = Convert.ToDecimal(loListItem.GetValue("NumericValue")).ToString();
							}
							else
							{
								sVal = string.Empty;
								// toggle IsNullValue flag to show that this is a NULL valued parameter
								if ((maAttributes & (int)modEnumerator.ParamAttributes.ctHasValue) == (int)modEnumerator.ParamAttributes.ctHasValue)
								{
									// A missing numeric value clears the has-value bit, so
									// IsNullValue reports true even though the attributes said a
									// value exists.
									maAttributes ^= (int)modEnumerator.ParamAttributes.ctHasValue;
								}
							}
						}
					}
					// convert returned default/initial (creation-time) value to .NET
					if (sVal.Length != 0)
					{
						switch ((EnumDataType)meDatatype)
						{
							case EnumDataType.dtBoolean:
							{
								bool bResult;
								// Accepts "true" or "false", otherwise an integer: "1" becomes
								// true, "0" becomes false, and non-numeric text throws
								// FormatException.
								mvValue = bool.TryParse(sVal, out bResult) ? bResult : Convert.ToBoolean(int.Parse(sVal));
								break;
							}
							case EnumDataType.dtTime:
							case EnumDataType.dtDateTime:
							case EnumDataType.dtDate:
							{
								// Dates are stored as OLE Automation numbers, e.g. "1.5" becomes
								// noon on 31 December 1899.
								mvValue = DateTime.FromOADate((double)Convert.ToDecimal(sVal));
								break;
							}
							case EnumDataType.dtNumber:
							{
								mvValue = double.Parse(sVal);
								break;
							}
							default:
							{
								// Text and lookup values keep the string as read.
								mvValue = sVal;
								break;
							}
						}
					}
				}

				// Assigned through the setters after meDatatype, so the type rules apply.
				// Convert.ToDecimal returns 0 for a null object, so missing bounds become 0.
				Min				= (double)Convert.ToDecimal(loListItem.GetValue("Min"));
				Max				= (double)Convert.ToDecimal(loListItem.GetValue("Max"));
				
				msExtendedAttributes = (loListItem.GetValue("ExtendedAttributes") == null) ? string.Empty : loListItem.GetValue("ExtendedAttributes").ToString();

				meCreatorType	= (modEnumerator.CreatorTypeEnum)(int)(loListItem.GetValue("CreatorType"));
				msLookupTypeCode= (loListItem.GetValue("LookupTypeCode") == null) ? string.Empty : loListItem.GetValue("LookupTypeCode").ToString();
				msListAttribute	= (loListItem.GetValue("ListAttribute") == null) ? string.Empty : loListItem.GetValue("ListAttribute").ToString();
				msRelevance	= (loListItem.GetValue("Relevance") == null) ? string.Empty : loListItem.GetValue("Relevance").ToString();					
				meParameterType = (ParameterTypeEnum)(int)(loListItem.GetValue("ParameterType"));

				// Only rows that already exist take the caller's edit mode; template rows stay
				// emNew so they get added.
				if (mlTaskParamID != -1)
				{
					meEditMode = oArg.EditMode;
				}
				else
				{
					meEditMode = wkfEditModeEnum.emNew;
				}

				oArg = null;
				moDataHandler	= poProvider;

				// A freshly loaded parameter counts as clean.
				ResetDirty();
			}
		}
		/// <summary>
		/// Interface method implementation of ISerializable.
		/// </summary>
		void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			// The value is stored as a string. DateTime becomes its OLE Automation number, e.g.
			// noon on 31 December 1899 gives "1.5". Numbers and booleans go through decimal, so
			// true gives "1", which the boolean parsing in Deserialize reads back.
			string sVal = string.Empty;

			if (mvValue == null)
			{
				sVal = string.Empty;
			}
			else if (mvValue is System.String) 
			{
				sVal = (string)mvValue;
			}
			else if (mvValue is System.DateTime)
			{
				sVal = Convert.ToDecimal(((DateTime)mvValue).ToOADate()).ToString();
			}
			else
			{
				sVal = Convert.ToDecimal(mvValue).ToString();
			}

			// Uses the handler saved by Deserialize; without a prior data-row load this field is
			// still null from the constructor.
			ITaskParamsDP TaskParamDP = (ITaskParamsDP)moDataHandler.GetDataSource(DataSourceEnum.wkfDSE_TaskParams);
			//adding a new variable
			if (meEditMode == wkfEditModeEnum.emNew)
			{
                // The returned ID replaces -1, and emEdit makes the next Serialize update this
                // same row instead of adding another.
                mlTaskParamID = TaskParamDP.Add (mlTaskID,
					msName,
					sVal,
					meDatatype,
					maAttributes,
					mdMin,
					mdMax,
					meParameterType, 
					mlTaskIndex,
					msLookupTypeCode, 
					msListAttribute, 
					msRelevance);
				meEditMode = wkfEditModeEnum.emEdit;
			}
				//saving the task parameter
			else
			{
				TaskParamDP.Update (mlTaskParamID,
					mlTaskID,
					msName,
					sVal,
					meDatatype,
					maAttributes,
					mdMin,
					mdMax,
					meParameterType,
					mlTaskIndex,
					msLookupTypeCode,
					msListAttribute, 
					msRelevance);
			}
            // When the caller passes false, the object stays dirty after saving.
            if (pbResetDirtyFlag)
            {
                ResetDirty();
            }
		}
		#endregion
		
	}
}
