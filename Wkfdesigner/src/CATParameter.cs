/*
 * Holds one workflow template parameter: its name, display name, data type, direction, default
 * value, range and lookup type. Deserialize fills the fields from a loaded list item, or takes
 * just the parent template id, and then clears the dirty flag. Property setters raise an error in
 * read-only mode and otherwise mark the object dirty. Serialize turns the type and direction into
 * text, normalizes min and max, and validates the default against the data type. It then adds a
 * row for a new parameter or updates the row found by its previous name, and switches the
 * parameter into edit mode after the first add.
 */
using System;
using Renrato.Common;
using WkfHelper;
namespace Wkfdesigner
{
	public class CATParameter : ISerializable
	{
		#region Member Variables
		/// <summary>
		/// Set only in Deserialize; Serialize works with the provider passed to it.
		/// </summary>
		private IWkfDataHandler moDataHandler;
		private string msName = string.Empty;
		/// <summary>
		/// Name the row was last loaded or saved under; Update looks the row up by it, so a renamed
		/// parameter still finds its stored row.
		/// </summary>
		private string msOldName = string.Empty;
		private string msDisplayName = string.Empty;
		private wkfDataTypeEnum meDataType;
		private wkfParameterTypeEnum meParameterType;
		private string msDescription = string.Empty;
		/// <summary>
		/// Default value; the Defaultvalue and IsNullValue setters keep it in step with mbIsNull,
		/// so a null value means the null flag is set.
		/// </summary>
		private object mvValue;
		private bool mbRequired;
		private bool mbIsNull;
		/// <summary>
		/// Range bounds kept as doubles; Serialize treats them as OLE Automation dates for date and
		/// time types and rounds them to whole numbers for text.
		/// </summary>
		private double mdMin;
		private double mdMax;
		private string msLookupType = string.Empty;
		/// <summary>
		/// Id of the owning template, taken from a CLoadParentInfo argument and written as the
		/// first column of every saved row.
		/// </summary>
		private string msTemplateNameID = string.Empty;
		/// <summary>
		/// Starts as emNew and becomes emEdit after the first successful add; loaded parameters
		/// take their mode from the load argument, and emReadOnly blocks every setter.
		/// </summary>
		private wkfEditModeEnum meEditMode;
		private bool mbIsDirty;
		#endregion
		#region Properties
		public string LookupType
		{
			get { return msLookupType; }
			set
			{
				// Every setter here follows the same pattern: in read-only mode it raises error
				// 8192 and leaves the field unchanged; otherwise it stores the value and marks the
				// parameter dirty.
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:LookupType");
				}
				else
				{
					msLookupType = value;
					mbIsDirty = true;
				}
			}
		}
		public string Name
		{
			get { return msName; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:Name");
				}
				else
				{
					// Trim drops surrounding blanks and throws on a null value, so Name cannot be
					// set to null.
					msName = value.Trim();
					mbIsDirty = true;
				}
			}
		}
		public string DisplayName
		{
			get { return msDisplayName; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:DisplayName");
				}
				else
				{
					msDisplayName = value.Trim();
					mbIsDirty = true;
				}
			}
		}
		public wkfDataTypeEnum Datatype
		{
			get { return meDataType; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:Datatype");
				}
				else
				{
					meDataType = value;
					mbIsDirty = true;
				}
			}
		}
		public wkfParameterTypeEnum ParameterType
		{
			get { return meParameterType; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:ParameterType");
				}
				else
				{
					meParameterType = value;
					mbIsDirty = true;
				}
			}
		}
		public string Description
		{
			get { return msDescription; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:Description");
				}
				else
				{
					msDescription = value;
					mbIsDirty = true;
				}
			}
		}
		public object Defaultvalue
		{
			get { return mvValue; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:Defaultvalue");
				}
				else
				{
					// Null sets the null flag and any other value clears it, so 0 or an empty
					// string count as not null at this point.
					mvValue = value;
					if (mvValue == null)
						mbIsNull = true;
					else
						mbIsNull = false;

					mbIsDirty = true;
				}
			}
		}

		public bool IsNullValue
		{
			get { return mbIsNull; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:IsNullValue");
				}
				else
				{
					// Setting true throws away the stored value; setting false leaves mvValue as
					// it is, which may still be null.
					mbIsNull = value;
					if (mbIsNull)
						mvValue = null;

					mbIsDirty = true;
				}
			}
		}
		public bool Required
		{
			get { return mbRequired; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:Required");
				}
				else
				{
					mbRequired = value;
					mbIsDirty = true;
				}
			}
		}
		public double Min
		{
			get { return mdMin; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:Min");
				}
				else
				{
					mdMin = value;
					mbIsDirty = true;
				}
			}
		}
		public double Max
		{
			get { return mdMax; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192, "CATParameter:Max");
				}
				else
				{
					mdMax = value;
					mbIsDirty = true;
				}
			}
		}
		public wkfEditModeEnum EditMode => meEditMode;

		/// <summary>
		/// Forwards to the explicit interface member, so both routes read the same flag.
		/// </summary>
		public bool IsDirty => ((ISerializable)this).IsDirty;

		bool ISerializable.IsDirty => mbIsDirty;

	
		#endregion
		#region Constructor
		/// <summary>
		/// A fresh parameter is an in-direction text parameter with a null default in emNew mode,
		/// so its first Serialize adds a row; it is not dirty until a setter runs.
		/// </summary>
		public CATParameter()
		{
			meDataType = wkfDataTypeEnum.dtText;
			meParameterType = wkfParameterTypeEnum.ptIn;
			mvValue = null;
			mbIsNull = true;
			meEditMode = wkfEditModeEnum.emNew;
		}
		#endregion
		#region Public Methods
		public void ResetDirty()
		{
			mbIsDirty = false;
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Checks that the default value's runtime type fits meDataType and that a lookup parameter
		/// names a lookup type, raising an error and returning false otherwise. Types not listed,
		/// such as long or byte, pass unchecked. Example: the int 5 with dtNumber passes, but with
		/// dtText it reports Int32 against "text".
		/// </summary>
		private bool Validate()
		
		{
			var datatypeString = string.Empty;
			// check if variable type is set correctly
			var bad = false;
			// A null default fits every data type.
			if (mvValue is null)
				bad = false;
			else if (mvValue is short || mvValue is int || mvValue is float || mvValue is double || mvValue is decimal)
			{
				if (meDataType != wkfDataTypeEnum.dtNumber)
					bad = true;
			}
			else if (mvValue is DateTime)
			{
				if (meDataType != wkfDataTypeEnum.dtDate && meDataType != wkfDataTypeEnum.dtTime && meDataType != wkfDataTypeEnum.dtDateTime)
					bad = true;
			}
			else if (mvValue is string)
			{
				if (meDataType != wkfDataTypeEnum.dtText && meDataType != wkfDataTypeEnum.dtLookup)
					bad = true;
				else
				{
					// A string of blanks only, such as "   ", becomes an empty string flagged as
					// null; an empty string fails the first test and is kept as it is.
					if (!string.IsNullOrEmpty((string)mvValue) && ((string)mvValue).Trim().Length == 0)
                    {
						mbIsNull = true;
						mvValue = string.Empty;
                    }
                    else
                    {
						mvValue = (string)mvValue;
                    }
				}
			}
			else if (mvValue is bool)
			{
				if (meDataType != wkfDataTypeEnum.dtBoolean)
					bad = true;
			}

			if (bad)
			{
				
				// Picks the type word for the error message; dtDateTime has no case, so its
				// message gets an empty word.
				switch (meDataType)
				{
					case wkfDataTypeEnum.dtBoolean:
						datatypeString = "boolean";
						break;
					case wkfDataTypeEnum.dtTime:
						datatypeString = "time";
						break;
					case wkfDataTypeEnum.dtDate:
						datatypeString = "date";
						break;
					case wkfDataTypeEnum.dtLookup:
						datatypeString = "Lookup";
						break;
					case wkfDataTypeEnum.dtText:
						datatypeString = "text";
						break;
					case wkfDataTypeEnum.dtNumber:
						datatypeString = "numeric";
						break;
				}
				modErrorHandling.RaiseError(8206, "CATParameter:Validate", mvValue.GetType().Name, datatypeString);
				return false;
			}
			// A lookup parameter must name its lookup type, whatever its default.
			if (((meDataType == wkfDataTypeEnum.dtLookup) && (string.IsNullOrEmpty(msLookupType))))
			{
				modErrorHandling.RaiseError(8207, "CATParameter:Validate");
				return false;
			}
			return true;
		}

		#endregion

		#region ISerializeable
		/// <summary>
		/// A CLoadParentInfo argument records only the parent template id, and a CLoadFromDataset
		/// argument fills every other field from its list item. Any other argument leaves the
		/// object untouched.
		/// </summary>
		public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			CLoadFromDataset loados = null;
			CLoadParentInfo loapi = null;
			IListItem loListItem = null;

			if (poArgument is CLoadParentInfo)
			{
				loapi = (CLoadParentInfo)poArgument;
				msTemplateNameID = loapi.Parent;
				loapi = null;
			}
			else if (poArgument is CLoadFromDataset)
			{
				loados = (CLoadFromDataset)poArgument;
				loListItem = loados.ListItem;
				msName = (loListItem.GetValue("name") != null) ? loListItem.GetValue("name").ToString() : "";
				msOldName = msName;
				msDisplayName = (loListItem.GetValue("displayname") != null) ? loListItem.GetValue("displayname").ToString() : "";
				msDescription = (loListItem.GetValue("description") != null) ? loListItem.GetValue("description").ToString() : "";
				// Several stored spellings map to one type: text, smalltext and largetext give
				// dtText; number and integer give dtNumber; boolean and yesno give dtBoolean. Only
				// lookup reads lookuptype, and an unknown spelling leaves the type and lookup type
				// unchanged.
				switch (((string)loListItem.GetValue("datatype")).ToLower())
				{
					case "text":
					case "smalltext":
					case "largetext":
						meDataType = wkfDataTypeEnum.dtText;
						msLookupType = "";
						break;
					case "number":
					case "integer":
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
						msLookupType = (string)loListItem.GetValue("lookuptype");
						break;
				}
				// parametertype ='in' | 'out' | 'inout'
				switch (((string)loListItem.GetValue("parametertype")).ToLower())
				{
					case "in":
						meParameterType = wkfParameterTypeEnum.ptIn;
						break;
					case "out":
						meParameterType = wkfParameterTypeEnum.ptOut;
						break;
					case "inout":
						meParameterType = wkfParameterTypeEnum.ptInOut;
						break;
				}
				bool bVal;
				// Takes either true/false text or an integer: "True" parses directly, "1" fails
				// TryParse and becomes true through Int32.Parse and Convert.ToBoolean, and "0"
				// becomes false; other text makes Int32.Parse throw.
				mbRequired = bool.TryParse(loListItem.GetValue("required").ToString(), out bVal) ? bVal : Convert.ToBoolean(Int32.Parse(loListItem.GetValue("required").ToString()));
				bool bVal2;
				mbIsNull = bool.TryParse(loListItem.GetValue("isnull").ToString(), out bVal2) ? bVal2 : Convert.ToBoolean(Int32.Parse(loListItem.GetValue("isnull").ToString()));
				// The default is converted by the data type read above, so the datatype switch has
				// to run first.
				if (!mbIsNull)
				{
					if (meDataType == wkfDataTypeEnum.dtText || meDataType == wkfDataTypeEnum.dtLookup)
					{
						mvValue = (loListItem.GetValue("defaultvalue") != null) ? loListItem.GetValue("defaultvalue").ToString() : "";
					}
					else if ((meDataType == wkfDataTypeEnum.dtDate) || (meDataType == wkfDataTypeEnum.dtDateTime) || (meDataType == wkfDataTypeEnum.dtTime))
					{
						mvValue = Convert.ToDateTime(loListItem.GetValue("defaultvalue"));
					}
					else if (meDataType == wkfDataTypeEnum.dtBoolean)
					{
						bool bVal3;
						mvValue = bool.TryParse(loListItem.GetValue("defaultvalue").ToString(), out bVal3) ? bVal3 : Convert.ToBoolean(Int32.Parse(loListItem.GetValue("defaultvalue").ToString()));
					}
					else
					{
						// Numbers, and any type not matched above, are stored as double.
						mvValue = Convert.ToDouble(loListItem.GetValue("defaultvalue"));
					}
				}
				else
				{
					mvValue = null;
				}
				mdMin = Convert.ToDouble(loListItem.GetValue("min"));
				mdMax = Convert.ToDouble(loListItem.GetValue("max"));
				meEditMode = loados.EditMode;
				loados = null;

				moDataHandler = poProvider;
				// Fields were set directly rather than through the setters, and clearing the flag
				// marks the loaded state as unchanged.
				ResetDirty();
			}
		}
		/// <summary>
		/// Turns the fields into the column values of one row and writes them through the
		/// parameters data source: it adds the row when new and otherwise updates by the previous
		/// name. Nothing is written when Validate fails, and the flag decides whether the dirty
		/// state is cleared after a write.
		/// </summary>
		public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			string vlDefaultvalue = string.Empty;
			string vlDatatype = string.Empty;
			string vlParametertype = string.Empty;

			// The default is stored as text; for example the double 2.5 becomes "2.5" in the
			// current culture.
			if (mvValue == null)
				vlDefaultvalue = "";
			else
				vlDefaultvalue = Convert.ToString(mvValue);

			// An empty text default turns the null flag on; nothing in this method turns it off.
			if (string.IsNullOrEmpty(vlDefaultvalue))
				mbIsNull = true;

			// For date and time types the FromOADate/ToOADate round trip rounds the bounds to the
			// millisecond and throws outside the OLE Automation date range. Text bounds round to
			// whole numbers with banker's rounding, so 3.5 gives 4 and 2.5 gives 2. The next
			// switch repeats this, which changes nothing further.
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


			// Lowercase type word for the datatype column; every word written here is one
			// Deserialize reads back.
			switch (meDataType)
			{
				case wkfDataTypeEnum.dtNumber:
					vlDatatype = "number";
					break;
				case wkfDataTypeEnum.dtBoolean:
					vlDatatype = "boolean";
					break;
				case wkfDataTypeEnum.dtLookup:
					vlDatatype = "lookup";
					break;
				case wkfDataTypeEnum.dtDateTime:
					vlDatatype = "datetime";
					mdMin = DateTime.FromOADate(mdMin).ToOADate();
					mdMax = DateTime.FromOADate(mdMax).ToOADate();
					break;
				case wkfDataTypeEnum.dtDate:
					vlDatatype = "date";
					mdMin = DateTime.FromOADate(mdMin).ToOADate();
					mdMax = DateTime.FromOADate(mdMax).ToOADate();
					break;
				case wkfDataTypeEnum.dtTime:
					vlDatatype = "time";
					mdMin = DateTime.FromOADate(mdMin).ToOADate();
					mdMax = DateTime.FromOADate(mdMax).ToOADate();
					break;
				case wkfDataTypeEnum.dtText:
					vlDatatype = "text";
					mdMin = Convert.ToInt32(mdMin);
					mdMax = Convert.ToInt32(mdMax);
					break;
			}


			switch (meParameterType)
			{
				case wkfParameterTypeEnum.ptIn:
					vlParametertype = "in";
					break;
				case wkfParameterTypeEnum.ptOut:
					vlParametertype = "out";
					break;
				case wkfParameterTypeEnum.ptInOut:
					vlParametertype = "inout";
					break;
			}

			// The parameters source is fetched and cast before validation, so this runs even when
			// nothing is written.
			var loATXML = (IATParametersDP)poProvider.GetDataSource(DataSourceEnum.dseATParameters);
			if (Validate())
			{
				// A new parameter is added once and then put in edit mode, so later calls update
				// the same row instead of adding another.
				if (meEditMode == wkfEditModeEnum.emNew) // New Item
				{

					// Create List item xmltemplateparameter nodes.
					loATXML.Add(new object[] {
						msTemplateNameID, msName, msDisplayName, msDescription, vlDatatype,
						vlParametertype, mbRequired, mbIsNull, vlDefaultvalue, mdMin, mdMax, msLookupType
					});

					// In Edit Mode
					meEditMode = wkfEditModeEnum.emEdit;
				}
				else // Edit Item
				{
					// Finds the row by the name it was loaded or last saved under, so a rename
					// since then still reaches it.
					loATXML.Update(msOldName, new object[] {
						msTemplateNameID, msName, msDisplayName, msDescription, vlDatatype,
						vlParametertype, mbRequired, mbIsNull, vlDefaultvalue, mdMin, mdMax, msLookupType
					});
				}
				// Old name is synced only after a write, so the next update points at the stored
				// row.
				msOldName = msName;

				// With false the parameter stays dirty even though its row was written.
				if (pbResetDirtyFlag)
					ResetDirty();
			}
		}
		#endregion

	}
}
