/*
 * Builds a case-insensitive table of every parameter of a process definition, keyed by
 * "activityname.parametername" in lower case, and then overlays the values stored for one process
 * instance. Load runs two passes inside a data-handler session. First it walks the process's
 * activities and creates a GlobalParameter for each activity parameter, parsing its default text
 * by data type. Then it reads the instance's stored values and overwrites Value, Attributes and
 * WorkItemID on the matching definitions. A second dictionary maps "activityname.displayname" to
 * the schema parameter name, so callers can translate a display name before a lookup.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using WkfHelper;
using System.Collections.Generic;

namespace wkfeng
{
	public class GlobalParameters : IEnumerable
	{
		private OrderedDictionary mColParameter;
		private OrderedDictionary mParameterNameMapping;
		private int mlWkfDefID;
		private int mlWkfInstanceID;

		public bool Exist(int piIndexKey)
		{
			return (piIndexKey < mColParameter.Count);
		}

		/// <summary>
		/// Lower-cases the key to match how Load stored it, so "Approve.Amount" and
		/// "approve.amount" find the same entry.
		/// </summary>
		public bool Exist(string psIndexKey)
		{
			return mColParameter.Contains(psIndexKey.ToLower());
		}

		public GlobalParameter Item(int piIndexKey)
		{
			return (GlobalParameter)mColParameter[piIndexKey];
		}

		public GlobalParameter Item(string psIndexKey)
		{
			return (GlobalParameter)mColParameter[psIndexKey.ToLower()];
		}

		public string GetParameterSchemaName(string psIndexKey)
		{
			// A missing key gives an empty string, since the dictionary returns null and
			// Convert.ToString turns null into "".
			return Convert.ToString(mParameterNameMapping[psIndexKey.ToLower()]);
		}

		public int Count
		{
			get
			{
				return mColParameter.Count;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mColParameter.Values.GetEnumerator();
		}
		public GlobalParameters()
		{
			mColParameter = new OrderedDictionary();
			mParameterNameMapping = new OrderedDictionary();
			this.mlWkfInstanceID = -1;
			mlWkfDefID = -1;
		}

		public bool Load(IWkfDataHandler poDataHandler, int plProcDefID, int plProcInstanceID)
		{
			IParameterValueDP oParamValueDP = (IParameterValueDP)poDataHandler.GetDataSource(DataSourceEnum.dtActivityParameterDefinitions);
			IActivitiesDP oActivitiesDP = (IActivitiesDP)poDataHandler.GetDataSource(DataSourceEnum.dtActivitys);
			IParameterValueDP oParameterValueDP = (IParameterValueDP)poDataHandler.GetDataSource(DataSourceEnum.dtWorkitemParameterValues);
			IListIterator oList;
			IListIterator oParameterList;
			IListItem oItem;
			IListItem oParameterItem;
			GlobalParameter oParameter;
			string sParameterName;
			string sValue;

			// The finally block calls EndSession(true) even when a parse or cast throws; the
			// exception still propagates out of Load.
			poDataHandler.StartSession();
			try
			{

			oList = oActivitiesDP.GetActivitiesForProcess(plProcDefID);
			oList.Reset();
			while (oList.GetNext() == true)
			{
				oItem = oList.CurrentItem();
				oParameterList = oParamValueDP.GetParameterForEntity((int)oItem.GetValue("ActivityID"));

				if (oParameterList != null)
				{
					oParameterList.Reset();
					while (oParameterList.GetNext() == true)
					{
						oParameterItem = oParameterList.CurrentItem();

						oParameter = new GlobalParameter();
						oParameter.ParameterName = (string)oParameterItem.GetValue("ParameterName");
						oParameter.DisplayName = (string)oParameterItem.GetValue("DisplayName");
						oParameter.ParameterType = (ParameterTypeEnum)(int)oParameterItem.GetValue("ParameterType");

						// The data type is stored as an int and read through wkfDataTypeEnum, then
						// switched on as EnumDataType by the same number.
						oParameter.Datatype = (wkfDataTypeEnum)(int)oParameterItem.GetValue("DataType");
						oParameter.EntityID = oItem.GetValue("ActivityID").ToString();
						oParameter.EntityType = (int)EnumEntityType.etActivity;
						oParameter.ListAttribute = oParameterItem.GetValue("ListAttribute")?.ToString() ?? "";
						oParameter.LookupTypeCode = oParameterItem.GetValue("LookupTypeCode")?.ToString() ?? "";
						oParameter.Max = Convert.ToInt32(oParameterItem.GetValue("Max"));
						oParameter.Min = Convert.ToInt32(oParameterItem.GetValue("Min"));
						oParameter.Relevance = oParameterItem.GetValue("Relevance")?.ToString() ?? "";
						sValue = oParameterItem.GetValue("Value")?.ToString() ?? "";

						if (string.IsNullOrEmpty(sValue))
						{
							oParameter.Value = null;
						}
						else
						switch ((EnumDataType)oParameter.Datatype)
						{
							case EnumDataType.dtBoolean:
								bool isBool = false;
								// Accepts "true" or "false" first, then any integer, with non-zero
								// meaning true: "1" gives true and "0" gives false; any other text
								// throws FormatException.
								oParameter.Value = (bool.TryParse(sValue, out isBool) == true ? isBool :  Convert.ToBoolean(int.Parse(sValue)));
								break;
							case EnumDataType.dtDate:
							case EnumDataType.dtTime:
							case EnumDataType.dtDateTime:
								// The text is read as an OLE Automation date number, so "2.5"
								// becomes noon on 1 January 1900.
								oParameter.Value = DateTime.FromOADate((double)Convert.ToDecimal(sValue));
								break;
							case EnumDataType.dtNumber:
								// decimal.Parse uses the current culture's number format.
								oParameter.Value = decimal.Parse(sValue);
								break;
							default:
								oParameter.Value = sValue;
								break;
						}
						
						sParameterName = string.Format("{0}.{1}", Convert.ToString(oItem.GetValue("ActivityName")),
							oParameter.ParameterName);

						// Load does not clear either dictionary, and Add throws on a repeated key.
						// Two parameters whose activity and name lower-case to the same text, or a
						// second Load with the same rows, therefore raise ArgumentException.
						mColParameter.Add(sParameterName.ToLower(), oParameter);

						// The mapping keeps ParameterName in its stored case, letting
						// GetParameterSchemaName turn a display-name key into the schema name.
						mParameterNameMapping.Add(
							string.Format("{0}.{1}",
							Convert.ToString(oItem.GetValue("ActivityName")),
							oParameter.DisplayName).ToLower(),
							oParameter.ParameterName);
					}
				}
			}

			// Second pass: reads the stored values for the instance and matches them back to
			// definitions through the same lower-cased activity.parameter key.
			oParameterList = oParameterValueDP.GetParameterForEntity(plProcInstanceID);

			if (oParameterList.Count() > 0)
			{
				oParameterList.Reset();
				while (oParameterList.GetNext() == true)
				{
					oItem = oParameterList.CurrentItem();
					GlobalParameter  oGlobalParam = null;

					try
					{
						string parameterName = string.Format("{0}.{1}", Convert.ToString(oItem.GetValue("ActivityName")),
								Convert.ToString(oItem.GetValue("ParameterName"))).ToLower();
						// An unknown key gives null from the dictionary, and any exception also
						// yields null, so rows without a definition are skipped.
						oGlobalParam = (GlobalParameter)mColParameter[parameterName];
					}
					catch
					{
						oGlobalParam = null;
					}
					string sTemp = string.Empty;
					
					if (oGlobalParam != null)
					{
						oGlobalParam.Attributes = (int)oItem.GetValue("Attributes");
						oGlobalParam.WorkItemID = (int)oItem.GetValue("EntityID");

						// Text and lookup values live in TextValue; every other type, including
						// dates and booleans, is read from NumericValue and parsed below in the
						// same way as the defaults.
						switch ((EnumDataType)oGlobalParam.Datatype)
						{
							case EnumDataType.dtText:
							case EnumDataType.dtLookup:
								sTemp = oItem.GetValue("TextValue")?.ToString() ?? "";
								break;
							default:
								sTemp = oItem.GetValue("NumericValue")?.ToString() ?? "";
								break;
						}

						if (sTemp.Length == 0)
						{
							// An empty stored value clears any default set in the first pass.
							oGlobalParam.Value = null;
						}
						else
						switch ((EnumDataType)oGlobalParam.Datatype)
						{
							case EnumDataType.dtBoolean:
								bool isBool = false;
								oGlobalParam.Value = (bool.TryParse(sTemp, out isBool) == true ? isBool :  Convert.ToBoolean(int.Parse(sTemp)));
								break;
							case EnumDataType.dtDate:
							case EnumDataType.dtTime:
							case EnumDataType.dtDateTime:
								oGlobalParam.Value = DateTime.FromOADate((double)Convert.ToDecimal(sTemp));
								break;
							case EnumDataType.dtNumber:
								oGlobalParam.Value = decimal.Parse(sTemp);
								break;
							default:
								oGlobalParam.Value = sTemp;
								break;
						}
					}

				}
			}
			
			}
			finally
			{
				poDataHandler.EndSession(true);
			}

			return true;
		}
	}
}
