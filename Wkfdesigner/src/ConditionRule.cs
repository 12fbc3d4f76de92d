/*
 * Two parser reduction rules turn tokens on the parser's data stack into workflow condition
 * objects. ConditionAttributeRule pops an attribute token, a dot token and an activity token,
 * resolves them against the workflow definition or the fixed "document" fields, and pushes a typed
 * ConditionAttribute. ConditionRule later pops a literal token, an operator token and that
 * ConditionAttribute, converts the literal by its subtype, checks its type against the attribute's
 * type, and pushes a Condition. ConditionAttributeRule.init must run before its Reduce, and its
 * pushed attribute must sit beneath the operator and literal when ConditionRule reduces. Type and
 * lookup failures are reported through RaiseError with numbered errors.
 */
using System;
using Renrato.Parser.Base;
using System.Globalization;
using WkfHelper;
using ParseObject = wkfeng.ParseObject;

namespace Wkfdesigner
{
	/// <summary>
	/// Reduction rule that combines a literal, an operator and a resolved attribute into one
	/// Condition.
	/// </summary>
	internal class ConditionRule : IRule
	{


		public void Reduce(IParser poParser, int plReductionID)
		{
			// Get the literal value and type from the first token on the stack.
			Condition coCondition = new Condition();
			// Stack order from the top is the literal, then the operator token, then the
			// ConditionAttribute pushed earlier by ConditionAttributeRule.
			ParseObject loParseObject = (ParseObject)(poParser.Data.Pop());
			// The subtype is upper-cased, so "date" and "Date" reach the same case; an unknown
			// subtype leaves Value and ValueDataType at their defaults.
			switch (loParseObject.TokenSubType.ToUpper())
			{
				case "STRING" :
					coCondition.Value = loParseObject.TokenValue;
					coCondition.ValueDataType = wkfDataTypeEnum.dtText;
					break;
				case "DATE" :
					// The token holds an OLE Automation date number parsed with the current
					// culture, so 1.5 becomes noon on 31 Dec 1899; DATE, TIME and DATETIME differ
					// only in the data type recorded.
					coCondition.Value = DateTime.FromOADate(Double.Parse(loParseObject.TokenValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture));
					coCondition.ValueDataType = wkfDataTypeEnum.dtDate;
					break;
				case "TIME" :
					coCondition.Value = DateTime.FromOADate(Double.Parse(loParseObject.TokenValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture));
					coCondition.ValueDataType = wkfDataTypeEnum.dtTime;
					break;
				case "DATETIME" :
					coCondition.Value = DateTime.FromOADate(Double.Parse(loParseObject.TokenValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture));
					coCondition.ValueDataType = wkfDataTypeEnum.dtDateTime;
					break;
				case "NUMERIC" :
					// Numeric literals use the invariant culture with thousands allowed, so
					// "1,234.5" parses as 1234.5 whatever the user's locale.
					coCondition.Value = Double.Parse(loParseObject.TokenValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
					coCondition.ValueDataType = wkfDataTypeEnum.dtNumber;
					break;
				case "BOOLEAN" :
					bool bValue = false;
					string sTokenValue = string.Empty;
					sTokenValue = loParseObject.TokenValue;
					// bool.TryParse accepts "true" or "false" in any case; other text goes to
					// Convert.ToBoolean, which throws for unparseable text.
					coCondition.Value = (bool.TryParse(sTokenValue, out bValue)) ? bValue : Convert.ToBoolean(sTokenValue);
					coCondition.ValueDataType = wkfDataTypeEnum.dtBoolean;
					break;
				// NULL and UNSPECIFIED set no data type; Validate skips the type check when Value
				// is null.
				case "NULL" :
					coCondition.Value = null;
					break;
				case "UNSPECIFIED" :
					coCondition.Value = null;
					break;
			}
			// Get the conditon to be evaluated.
			loParseObject = (ParseObject)(poParser.Data.Pop());
			// If the rule has more than one production id then 
			// get the connector other get the default connector which is "EQUALS" for the
			// condition.
			if (plReductionID == 7)
			{
				// Reduction 7 carries an explicit operator whose token subtype is used; every
				// other reduction still pops a token here but uses "EQUALS".
				coCondition.ComparisonOperator = loParseObject.TokenSubType;
			}
			else
			{
				coCondition.ComparisonOperator = "EQUALS";
			}
			// Get the condition attribute
			coCondition.ConditionAttribute = ((ConditionAttribute)poParser.Data.Pop());
			Validate(coCondition);
			poParser.Data.Push(coCondition);
		}

		/// <summary>
		/// Compares the literal's type with the attribute's type and raises error 8230 on a
		/// mismatch, naming the expected type, "Activity.Attribute" and the literal's type.
		/// </summary>
		private bool Validate(Condition poCondition)
		{
			// Check that the right or rhs is of the right type or not.
			// If it is a date constant then check that the attribute is date only.
			string sString = String.Empty;
			string sColString = String.Empty;
			bool bFlag = false;
			if (poCondition.Value != null)
			{
				// sColString is the literal's type label for the message; a DATETIME literal has
				// no case here and leaves it empty.
				switch (poCondition.ValueDataType)
				{
					case wkfDataTypeEnum.dtBoolean :
						sColString = "boolean";
						break;
					case wkfDataTypeEnum.dtDate :
						sColString = "date";
						break;
					case wkfDataTypeEnum.dtTime :
						sColString = "time";
						break;
					case wkfDataTypeEnum.dtNumber :
						sColString = "numeric";
						break;
					case wkfDataTypeEnum.dtText :
						sColString = "string";
						break;
				}
			}
			else
			{
				sColString = "NULL";
			}
			//switch case to match the type.
			if (poCondition.Value != null)
			{
				// Only these five attribute types set bFlag; e.g. a dtNumber attribute compared
				// with a STRING literal gives bFlag true and arguments "numeric", "Task.Amount",
				// "string".
				switch (poCondition.ConditionAttribute.AttributeDataType)
				{
					case wkfDataTypeEnum.dtBoolean :
						bFlag = (poCondition.ValueDataType != wkfDataTypeEnum.dtBoolean);
						sString = "boolean";
						break;
					case wkfDataTypeEnum.dtDate :
						bFlag = (poCondition.ValueDataType != wkfDataTypeEnum.dtDate);
						sString = "date";
						break;
					case wkfDataTypeEnum.dtTime :
						bFlag = (poCondition.ValueDataType != wkfDataTypeEnum.dtTime);
						sString = "time";
						break;
					case wkfDataTypeEnum.dtNumber :
						bFlag = (poCondition.ValueDataType != wkfDataTypeEnum.dtNumber);
						sString = "numeric";
						break;
					case wkfDataTypeEnum.dtText :
						bFlag = (poCondition.ValueDataType != wkfDataTypeEnum.dtText);
						sString = "string";
						break;
				}
			}
			if (bFlag)
			{
				Renrato.Common.modErrorHandling.RaiseError(8230, "ConditionRule: Validate Function", new string[]{sString, poCondition.ConditionAttribute.ActivityName + "." + poCondition.ConditionAttribute.AttributeName, sColString.ToLower()});
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Reduction rule that resolves "Activity.Attribute" to an activity id, data type, display name
	/// and schema name.
	/// </summary>
	internal class ConditionAttributeRule : IRule
	{

		/// <summary>
		/// Identifier passed to every ConditionAttribute created by Reduce.
		/// </summary>
		private string msID = String.Empty;
		private const string OWNER_TYPE = "OwnerType";
		private const string OWNER_ID = "OwnerId";
		private const string CREATOR_ID = "CreatorId";
		private const string MODIFIED_BY = "ModifiedBy";
		private const string MODIFIED_DATE = "ModifiedDate";
		private const string CREATED_DATE = "CreatedDate";
		private const string DOCUMENT_RECORDID = "RecordId";
		private const string DOCUMENT_STORAGEID = "StorageId";
		private const string DOCUMENT_FILESIZE = "FileSize";
		private const string DOCUMENT_FILENAME = "FileName";
		private const string DOCUMENT_NAME = "DocumentName";
		private CWkfDefinition moWkfDef;

		/// <summary>
		/// Holds the flag as "True" or "False" text and is read back with bool.TryParse in Reduce
		/// and Validate.
		/// </summary>
		private string msLocaleNeutralForm = String.Empty;

		/// <summary>
		/// Must be called before Reduce, since Reduce and Validate read moWkfDef, msID and the flag
		/// set here.
		/// </summary>
		public void init(CWkfDefinition poWkfDef, string psID, bool pbLocaleNeutralForm = false)
		{
			moWkfDef = null;
			moWkfDef = poWkfDef;
			this.msLocaleNeutralForm = pbLocaleNeutralForm.ToString();
			msID = psID;
		}

		public void Reduce(IParser poParser, int plReductionID)
		{
			ConditionAttribute coAttribute = new ConditionAttribute();
			coAttribute.init(moWkfDef, msID);
			ParseObject loParseObject = (ParseObject)(poParser.Data.Pop());
			bool bValue = false;
			bool bIgnored = false;
			// The flag was stored from bool.ToString, so it always parses and this yields the init
			// flag; true means the token is a schema name, false a display name.
			if (bool.TryParse(msLocaleNeutralForm, out bValue) ? bValue : bool.TryParse(msLocaleNeutralForm, out bIgnored))
			{
				coAttribute.AttributeSchemaName = loParseObject.TokenValue;
			}
			else
			{
				coAttribute.AttributeName = loParseObject.TokenValue;
			}
			// Pop the dot token.
			poParser.Data.Pop();
			// After the attribute token and the dot token, the next pop is the activity name
			// token.
			loParseObject = (ParseObject)(poParser.Data.Pop());
			coAttribute.ActivityName = loParseObject.TokenValue;
			Validate(coAttribute);
			poParser.Data.Push(coAttribute);
		}

		private bool Validate(ConditionAttribute poAttribute)
		{
			CActivity oActivity = null;
			//Find the Activity from the workflow Definition
			poAttribute.ActivityID = "";
			// "document" is matched case-insensitively and stands for the fixed document fields
			// rather than a defined activity.
			if ("document".ToLower() == poAttribute.ActivityName.ToLower())
			{
				poAttribute.ActivityID = "document";
			}
			else
			{
				// Activities are matched by display name ignoring case; the first match supplies
				// the GUID.
				foreach (var loActivity in moWkfDef.Activities)
				{
					oActivity = (CActivity) loActivity;
					if (oActivity.DisplayName.ToLower() == poAttribute.ActivityName.ToLower())
					{
						poAttribute.ActivityID = oActivity.GUID;
						break;
					}
				}
				oActivity = null;
			}
			// An empty id means no activity matched, reported as error 8231.
			if (poAttribute.ActivityID.Length == 0)
			{
				Renrato.Common.modErrorHandling.RaiseError(8231, "ConditionAttributeRule: ValidateParameter Function", new string[]{poAttribute.ActivityName});
				return false;
			}
			oActivity = moWkfDef.Activities.Item(poAttribute.ActivityID);
			// If the activity name is document then check for different fields
			// else just check for the parameters in the parameters collection

			bool bFoundFlag = false;
			if (poAttribute.ActivityID == "document")
			{
				// For the document, whichever name was supplied is copied into the other, so the
				// comparisons below can all use AttributeName.
				if (String.IsNullOrEmpty(poAttribute.AttributeName))
				{
					poAttribute.AttributeName = poAttribute.AttributeSchemaName;
				}
				if (String.IsNullOrEmpty(poAttribute.AttributeSchemaName))
				{
					poAttribute.AttributeSchemaName = poAttribute.AttributeName;
				}
				// Document fields have fixed types: ids, owner type and file size are numbers, the
				// two dates are dtDate, file and document names are text; any other name stays not
				// found.
				if (OWNER_TYPE.ToLower() == poAttribute.AttributeName.ToLower())
				{
					bFoundFlag = true;
					poAttribute.AttributeDataType = wkfDataTypeEnum.dtNumber;
				}
				else if (OWNER_ID.ToLower() == poAttribute.AttributeName.ToLower())
				{
					{
						bFoundFlag = true;
						poAttribute.AttributeDataType = wkfDataTypeEnum.dtNumber;
					}
				}
				else if (CREATOR_ID.ToLower() == poAttribute.AttributeName.ToLower())
				{
					bFoundFlag = true;
					poAttribute.AttributeDataType = wkfDataTypeEnum.dtNumber;
				}
				else if (MODIFIED_BY.ToLower() == poAttribute.AttributeName.ToLower())
				{
					{
						bFoundFlag = true;
						poAttribute.AttributeDataType = wkfDataTypeEnum.dtNumber;
					}
				}
				else if (MODIFIED_DATE.ToLower() == poAttribute.AttributeName.ToLower())
				{
					{
						bFoundFlag = true;
						poAttribute.AttributeDataType = wkfDataTypeEnum.dtDate;
					}
				}
				else if (CREATED_DATE.ToLower() == poAttribute.AttributeName.ToLower())
				{
					{
						bFoundFlag = true;
						poAttribute.AttributeDataType = wkfDataTypeEnum.dtDate;
					}
				}
				else if (DOCUMENT_RECORDID.ToLower() == poAttribute.AttributeName.ToLower())
				{
					{
						bFoundFlag = true;
						poAttribute.AttributeDataType = wkfDataTypeEnum.dtNumber;
					}
				}
				else if (DOCUMENT_STORAGEID.ToLower() == poAttribute.AttributeName.ToLower())
				{
					{
						bFoundFlag = true;
						poAttribute.AttributeDataType = wkfDataTypeEnum.dtNumber;
					}
				}
				else if (DOCUMENT_FILESIZE.ToLower() == poAttribute.AttributeName.ToLower())
				{
					{
						bFoundFlag = true;
						poAttribute.AttributeDataType = wkfDataTypeEnum.dtNumber;
					}
				}
				else if (DOCUMENT_FILENAME.ToLower() == poAttribute.AttributeName.ToLower())
				{
					{
						bFoundFlag = true;
						poAttribute.AttributeDataType = wkfDataTypeEnum.dtText;
					}
				}
				else if (DOCUMENT_NAME.ToLower() == poAttribute.AttributeName.ToLower())
				{
					bFoundFlag = true;
					poAttribute.AttributeDataType = wkfDataTypeEnum.dtText;
				}
			}
			else
			{
				// Loop through all parameters untill the matching parameter is found
				// if the parameter is found then set the bFoundFlag to true
				bool bValue = false;
				bool bIgnored = false;
				// In schema-name mode a parameter's Name is compared with the schema name with
				// spaces removed, so "Due Date" matches "DueDate", and the display name is filled
				// in.
				if (bool.TryParse(msLocaleNeutralForm, out bValue) ? bValue : bool.TryParse(msLocaleNeutralForm, out bIgnored))
				{
					foreach (CActivityParameter loParameter in oActivity.Parameters)
					{
						if (loParameter.Name.ToLower() == poAttribute.AttributeSchemaName.Replace(" ", "").ToLower())
						{
							bFoundFlag = true;
							poAttribute.AttributeDataType = loParameter.Datatype;
							poAttribute.AttributeName = loParameter.DisplayName;
							break;
						}
					}
				}
				else
				{
					// In display-name mode the parameter's display name is compared ignoring case,
					// and its Name fills the schema name.
					foreach (CActivityParameter loParameter in oActivity.Parameters)
					{
						if (loParameter.DisplayName.ToLower() == poAttribute.AttributeName.ToLower())
						{
							bFoundFlag = true;
							poAttribute.AttributeDataType = loParameter.Datatype;
							poAttribute.AttributeSchemaName = loParameter.Name;
							break;
						}
					}
				}
			}
			// No matching document field or parameter gives error 8232 with the attribute and
			// activity names.
			if (!bFoundFlag)
			{
				Renrato.Common.modErrorHandling.RaiseError(8232, "ConditionAttributeRule: ValidateParameter Function", new string[]{poAttribute.AttributeName, poAttribute.ActivityName});
				return false;
			}
			// Lookup-typed attributes are rejected with error 8233 even when found.
			if (poAttribute.AttributeDataType == wkfDataTypeEnum.dtLookup)
			{
				Renrato.Common.modErrorHandling.RaiseError(8233, "ConditionAttributeRule: ValidateParameter Function", new string[]{"lookup"});
				return false;
			}
			return true;
		}
	}
}
