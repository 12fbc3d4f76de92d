/*
 * Builds the text of a MySQL WHERE clause by acting as a visitor over a tree of
 * ConditionExpression groups and Condition leaves. ToStringHashCode sets the shared alias state
 * and pushes a bottom marker on a string stack, then lets the criteria tree call VisitEnter, Visit
 * and VisitLeave in depth-first order. Visit turns each leaf into one predicate, using a builder
 * chosen by the field's database type. VisitLeave pops a group's predicates and pushes them back
 * as one bracketed AND or OR join. Values come from the condition itself or, for user-defined
 * values, from a named CParameter, and relative period operators read the local clock at build
 * time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using dmsHelper;

namespace renvevex
{
	/// <summary>
	/// Keeps all per-build state in fields. ToStringHashCode overwrites the context, parameters,
	/// primary entity and alias fields on every call, and every visitor callback shares the one
	/// stack, so an instance can serve only one build at a time.
	/// </summary>
	internal class CMySQLConditionBuilder : IVisitor
	{
		/// <summary>
		/// Used for the seven-day spans, and for stepping back from the last day of a week to its
		/// first day.
		/// </summary>
		private const int NUMBER_OF_DAYS_IN_WEEK = 7;
		private const int BLOCK_SIZE = 50;
		/// <summary>
		/// Bottom marker pushed before the walk starts; ToStringHashCode checks that it sits
		/// directly under the result, which confirms the stack came back balanced.
		/// </summary>
		private const string START_TOKEN = "$";
		/// <summary>
		/// Pushed by VisitEnter to mark where a group's children begin, and reused as the opening
		/// text when VisitLeave wraps the joined children.
		/// </summary>
		private const string OPEN_EXPRESSION = " (";
		private const string CLOSE_EXPRESSION = ") ";

		/// <summary>
		/// Cast to IDB for schema lookups, and asked for its Adaptor() whenever a literal, number,
		/// date, time or boolean must be written in database form.
		/// </summary>
		IPersistContext moPersistCtx;
		IComposite moCriteria;
		/// <summary>
		/// Named values, looked up by the name held in a condition's Value when its value type is
		/// user-defined.
		/// </summary>
		CParameters moParameters;
		/// <summary>
		/// Table alias written before every column name. It stays fixed for the whole build when a
		/// non-numeric alias is given; otherwise Visit rebuilds it for each entity.
		/// </summary>
		string msAlias = string.Empty;
		/// <summary>
		/// Numeric suffix appended to entity schema names when aliases are derived per entity;
		/// empty when a fixed alias is used.
		/// </summary>
		string msCtr = string.Empty;
		/// <summary>
		/// Entity whose attributes resolve condition attribute names to fields, field types and
		/// owning entity IDs.
		/// </summary>
		CEntity moPrimaryEntity;
		/// <summary>
		/// True when the caller's alias is empty or numeric, meaning each leaf takes its alias from
		/// the entity that owns its field.
		/// </summary>
		bool mbAlwaysSetAlias;
		/// <summary>
		/// ID of the entity msAlias was last built for, so Visit can skip the schema lookup while
		/// consecutive leaves stay on one entity.
		/// </summary>
		int mlLastSetAliasID;


		/// <summary>
		/// Work stack of partial SQL: markers from ToStringHashCode and VisitEnter, interleaved
		/// with predicates from Visit and joined groups from VisitLeave.
		/// </summary>
		Stack<string> maStack;

		public CMySQLConditionBuilder()
		{
			maStack = new Stack<string>();
		}

		private void Push(string psValue)
		{
			maStack.Push(psValue);
		}

		private string Pop()
		{
			return maStack.Pop();
		}

		/*This function is used to get string form from IComposite Hash Code for UpdateWhereIn */
		public string ToStringHashCode(
			IPersistContext poPersistCtx,
			IComposite poCriteria,
			CParameters poParameters,
			CEntity poPrimaryEntity,
			string psAlias)
		{
			string sRetVal = string.Empty;
			string sCriteria = string.Empty;
			// A null criteria tree returns an empty string before any field is assigned, so the
			// builder's earlier state is left as it was.
			if (poCriteria == null)
				return sRetVal;

			// Every Visit call and every condition builder reads these fields during the walk
			// below, so they must be set before Accept runs.
			moPersistCtx = poPersistCtx;
			moCriteria = poCriteria;
			moParameters = poParameters;
			moPrimaryEntity = poPrimaryEntity;

			double dAlias = 0;
			// An alias that parses as a number in the current culture, or no alias at all, turns
			// on per-entity aliasing. For example "2" makes a field of an entity with schema name
			// Doc appear as Doc2.`Field`, while "d" writes every column as d.`Field`.
			mbAlwaysSetAlias = double.TryParse(psAlias, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture.NumberFormat, out dAlias) || string.IsNullOrEmpty(psAlias);

			if (mbAlwaysSetAlias)
			{
				// Zero makes Visit compute an alias for the first leaf whose field belongs to an
				// entity with a nonzero ID; msAlias stays empty until then.
				mlLastSetAliasID = 0;
				msAlias = string.Empty;
				msCtr = psAlias;
			}
			else
			{
				// With a fixed alias, Visit never consults the last-entity ID, because its alias
				// check runs only when mbAlwaysSetAlias is set.
				mlLastSetAliasID = poPrimaryEntity.OID;
				msAlias = psAlias;
				msCtr = string.Empty;
			}

			// Everything the walk pushes ends up above this marker; a balanced walk leaves exactly
			// one joined string over it.
			Push(START_TOKEN);
			// Accept drives the VisitEnter, Visit and VisitLeave callbacks. When it reports
			// failure, for example after an unknown attribute in Visit, the result stays empty.
			if (poCriteria.Accept(this))
			{
				// The top entry is the outermost group's joined text. The entry below it must be
				// the bottom marker; otherwise the stack was not balanced and the result is
				// discarded as empty.
				sCriteria = Pop();
				if (((maStack.Count > 0) ? Pop() : string.Empty) != START_TOKEN)
				{
					sCriteria = string.Empty;
				}
			}

			sRetVal = sCriteria;
			return sRetVal;
		}

		#region IVisitor Members

		/// <summary>
		/// Turns one Condition leaf into a predicate string and pushes it for the enclosing
		/// VisitLeave to join. The field type decides which builder runs, but an attribute-valued
		/// condition comes before any type check. A type that matches no branch pushes an empty
		/// string. Returns false only when the attribute cannot be found on the primary entity,
		/// after raising error 8302 with its name.
		/// </summary>
		public bool Visit(ILeaf poLeaf)
		{
			#region DECLARE_VARIABLES
			IField oField = null;
			string sCondition = string.Empty;
			DBFieldTypeEnum meDBFieldType = DBFieldTypeEnum.ftUnknown;
			CEntity oEntity = null;
			#endregion
			// Leaves in this tree are expected to be Condition objects; for any other ILeaf the
			// cast throws InvalidCastException.
			Condition oCondition = (Condition)poLeaf;

			#region GET_FIELD_TYPE
			// In per-entity alias mode the field is always resolved from the schema, because the
			// alias step below needs its EntityID. Otherwise a nonzero AttributeType on the
			// condition is used as is and no lookup happens.
			if (oCondition.AttributeType == 0 || mbAlwaysSetAlias)
			{
				// The lookup is by schema name on the primary entity's attributes, and the found
				// field also supplies the EntityID used for aliasing.
				oField = moPrimaryEntity.Attributes.GetAttributeBySchemaName(oCondition.AttributeName);
				if (oField == null)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_UNREGISTERED_ATTRIBUTE, "CMySQLConditionBuilder:IVisitor_Visit", oCondition.AttributeName);
					return false;
				}
				meDBFieldType = oField.FieldType;
			}
			else
			{
				// This branch runs only in fixed-alias mode, so the type comes from the condition
				// itself and msAlias keeps the caller's alias.
				meDBFieldType = oCondition.AttributeType;
			}
			#endregion

			//If Position of Entity is changed , then the string should be appended first with alias of the entity and the the object id, other wise the sql statement will be invalid.
			// Value Type is dcfvtAttribute then it should directly reflect in the where clause.
			if (mbAlwaysSetAlias && mlLastSetAliasID != oField.EntityID)
			{
				oEntity = ((IDB)moPersistCtx).Schema.Entities.Item(oField.EntityID.ToString());
				// Entities with a negative type code get their alias base from
				// GetVirtualEntitySchemaName; all others use their schema name unchanged.
				if (oEntity.EntityTypeCode < 0)
					msAlias = moddmsHelper.GetVirtualEntitySchemaName(oEntity.SchemaName);
				else
					msAlias = oEntity.SchemaName;
				// The caller's numeric suffix is appended: suffix "2" with schema name Doc gives
				// Doc2, and an empty suffix leaves the plain schema name.
				msAlias = msAlias + msCtr;
				mlLastSetAliasID = oField.EntityID;
			}

			#region VALIDATE_ATTRIBUTE

			#region COMPARE_ATTRIBUTE_VALUE
			// A condition whose value names another attribute is compared column to column
			// whatever the field type, so this check must stay ahead of the type branches.
			if (oCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtAttribute)
			{
				sCondition = GetAttributeCondition(oCondition);
			}
			#endregion
			#region LARGE_TEXT
			else if (meDBFieldType == DBFieldTypeEnum.ftLargeText)
			{
				// The field is fetched again from the primary entity because, in fixed-alias mode
				// with a nonzero AttributeType, no lookup was done above and oField is still null.
				oField = moPrimaryEntity.Attributes.GetAttributeBySchemaName(oCondition.AttributeName);
				// Fields with full-text search enabled go to the MATCH builder; all others use the
				// LIKE-based string builder in large-text mode.
				if (oField.IsFulltextSearchEnabled)
					sCondition = GetFullTextSearchCondition(oCondition);
				else
					sCondition = GetStringCondition(oCondition, true);
			}
			#endregion
			#region SMALL_TEXT
			else if (meDBFieldType == DBFieldTypeEnum.ftSmallText)
			{
				sCondition = GetStringCondition(oCondition, false);
			}
			#endregion
			#region CURRENCY
			else if (meDBFieldType == DBFieldTypeEnum.ftCurrency)
			{
				// Currency values go through decimal and double values through double before
				// formatting; that conversion is the only difference between these two branches.
				sCondition = GetDecimalCondition(oCondition, false);
			}
			#endregion
			#region DOUBLE
			else if (meDBFieldType == DBFieldTypeEnum.ftDouble)
			{
				sCondition = GetDecimalCondition(oCondition, true);
			}
			#endregion
			#region INTEGER
			else if (meDBFieldType == DBFieldTypeEnum.ftInteger ||
				meDBFieldType == DBFieldTypeEnum.ftIdentity ||
				meDBFieldType == DBFieldTypeEnum.ftLookup ||
				meDBFieldType == DBFieldTypeEnum.ftOwner ||
				meDBFieldType == DBFieldTypeEnum.ftCreator ||
				meDBFieldType == DBFieldTypeEnum.ftEditor ||
				meDBFieldType == DBFieldTypeEnum.ftEnumerator)
			{
				// Identity, lookup, owner, creator, editor and enumerator fields hold whole
				// numbers, and all share the integer builder, including its IN-list handling.
				sCondition = GetIntegerCondition(oCondition);
			}
			#endregion
			#region DATE_TIME
			else if (meDBFieldType == DBFieldTypeEnum.ftDateTime)
			{
				// Date-time fields are compared as full timestamps, so the whole-day operators
				// expand to a window that ends at 23:59:59.
				sCondition = GetDateTimeCondition(oCondition, false);
			}
			#endregion
			#region DATE
			else if (meDBFieldType == DBFieldTypeEnum.ftDate)
			{
				// Date fields format their bounds with DBDate and compare absolute values against
				// the day itself rather than a window.
				sCondition = GetDateCondition(oCondition, false);
			}
			#endregion
			#region TIME
			else if (meDBFieldType == DBFieldTypeEnum.ftTime)
			{
				sCondition = GetTimeCondition(oCondition, false);
			}
			#endregion
			#region BOOLEAN
			else if (meDBFieldType == DBFieldTypeEnum.ftYesNo)
			{
				// Yes/no fields accept yes, no, true, false or integer text as well as typed
				// values.
				sCondition = GetBooleanCondition(oCondition);
			}
			#endregion
			#region PICK_LIST
			else if (meDBFieldType == DBFieldTypeEnum.ftPicklist)
			{
				// Pick lists are matched as pipe-delimited text rather than as numbers.
				sCondition = GetPickListCondition(oCondition);
			}
			#endregion
			#region BITMASK
			else if (meDBFieldType == DBFieldTypeEnum.ftBitMask)
			{
				sCondition = GetBitMaskCondition(oCondition);
			}
			#endregion
			#endregion

			// An empty string is pushed when no branch matched, so each leaf still leaves exactly
			// one stack entry for VisitLeave to pop.
			Push(sCondition);
			return true;
		}

		/// <summary>
		/// Pushes the group marker only for a group that has child conditions or child groups, and
		/// returns true exactly when it did. An empty group therefore contributes neither a marker
		/// nor any text.
		/// </summary>
		public bool VisitEnter(IComposite poComposite)
		{
			bool bIsOperatorActive = false;
			ConditionExpression oCondExp = (ConditionExpression)poComposite;

			// Both child lists are counted because a group may hold only nested groups, only leaf
			// conditions, or both.
			if (oCondExp.ConditionExpressions.Count > 0 || oCondExp.Conditions.Count > 0)
			{
				Push(OPEN_EXPRESSION);
				bIsOperatorActive = true;
			}

			return bIsOperatorActive;
		}

		/// <summary>
		/// Pops every entry pushed since this group's marker, joins them with the group's logical
		/// operator, and pushes the bracketed result back as a single entry for the parent group.
		/// </summary>
		public bool VisitLeave(IComposite poComposite)
		{
			string sConditionJoin = string.Empty;
			string sConditionLogicalOperator = string.Empty;
			#region DECLARE_VARIABLES
			ConditionExpression oCondExp = (ConditionExpression)poComposite;
			#endregion

			#region DETERMINE_CONDITION_LOGICAL_EXPRESSION
			// One operator applies to all children of a group, so mixing AND and OR needs nested
			// groups.
			if (oCondExp.LogicalOperator == LogicalOperatorEnum.dloAnd)
			{
				sConditionLogicalOperator = " AND ";
			}
			else if (oCondExp.LogicalOperator == LogicalOperatorEnum.dloOr)
			{
				sConditionLogicalOperator = " OR ";
			}
			#endregion

			#region JOIN_CONDITIONS
			// Entries come off in reverse order, so each popped string is placed in front of the
			// text built so far. With children A, B and C pushed in that order, the pops give C,
			// then B AND C, then A AND B AND C.
			string s = Pop();
			// The loop ends once it has popped a marker, either this group's own or the bottom
			// one, and the marker is discarded rather than joined.
			while (s != OPEN_EXPRESSION && s != START_TOKEN)
			{
				if (string.IsNullOrEmpty(sConditionJoin))
				{
					sConditionJoin = s;
				}
				else if (!string.IsNullOrEmpty(s))
				{
					sConditionJoin = s + sConditionLogicalOperator + sConditionJoin;
				}

				s = Pop();
			}
			#endregion

			#region JOIN_TO_PARENT
			// A group whose children all produced empty text pushes nothing, so its parent sees no
			// entry for it.
			if (sConditionJoin.Length > 0)
			{
				// Wrapping as " (A AND B) " keeps the group's precedence when the parent joins it
				// with a different operator.
				sConditionJoin = OPEN_EXPRESSION + sConditionJoin + CLOSE_EXPRESSION;
				Push(sConditionJoin);
			}
			#endregion

			return true;
		}
		#endregion

		/// <summary>
		/// This method compares an attribute with another attribute.
		/// </summary>
		/// <param name="poCondition">The condition for which a string is to be returned.</param>
		/// <returns>string containing the condition.</returns>
		private string GetAttributeCondition(Condition poCondition)
		{
			string sCondition = string.Empty;
			string sValue = string.Empty;
			IDB oDB = null;
			IField oField = null;
			string sEntityAlias = string.Empty;

			// Without a value, the right-hand side is this same column under the current alias.
			if (poCondition.IsNullValue)
			{
				sValue = msAlias + ".`" + poCondition.AttributeName + "` ";
			}
			else
			{
				// Otherwise Value holds the schema name of the other attribute, looked up on the
				// primary entity. Its owning entity's schema name, or the virtual schema name for
				// a negative type code, becomes that column's alias.
				oField = moPrimaryEntity.Attributes.GetAttributeBySchemaName(Convert.ToString(poCondition.Value));
				oDB = (IDB)moPersistCtx;
				if (oDB.Schema.Entities.Item(oField.EntityID.ToString()).EntityTypeCode < 0)
					sEntityAlias = moddmsHelper.GetVirtualEntitySchemaName(oDB.Schema.Entities.Item(oField.EntityID.ToString()).SchemaName);
				else
					sEntityAlias = oDB.Schema.Entities.Item(oField.EntityID.ToString()).SchemaName;
				sValue = sEntityAlias + ".`" + Convert.ToString(poCondition.Value) + "` ";
			}

			// Only the six plain comparisons are mapped; any other operator raises error 8303 and
			// leaves the result empty.
			switch (poCondition.Operator)
			{
				case ConditionOperatorEnum.dcoEqualto:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` = " + sValue;
					break;
				case ConditionOperatorEnum.dconotequalto:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <> " + sValue;
					break;
				case ConditionOperatorEnum.dcoGreaterThan:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` > " + sValue;
					break;
				case ConditionOperatorEnum.dcoGreaterThanEqualTo:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sValue;
					break;
				case ConditionOperatorEnum.dcoLessThan:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` < " + sValue;
					break;
				case ConditionOperatorEnum.dcoLessThanEqualTo:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sValue;
					break;
				default:
					// Operator is not supported for an attribute comparison, which should never happen.
					modErrorHandling.RaiseError(
						modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
						"CMySQLConditionBuilder:GetAttributeCondition method",
						GetComparisonOperatorString(poCondition.Operator),
						poCondition.AttributeName
					);
					break;
			}

			return sCondition;
		}

		/// <summary>
		/// Builds a predicate for a bit mask column, where zero stands for no bits set. The value
		/// is a number or comma list taken from a parameter or the condition. It passes through
		/// GetSafeNumberList and is spliced into the SQL without quotes.
		/// </summary>
		private string GetBitMaskCondition(Condition poCondition)
		{
			CParameter oParameter = null;
			string sValue = string.Empty;
			string sCondition = string.Empty;

			// Null and NotNull compare the column against zero and never read the value, so they
			// skip value and parameter resolution.
			if (poCondition.Operator != ConditionOperatorEnum.dcoNull &&
				poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
			{
				if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
				{
					// For user-defined values, the condition's Value is the parameter name. An
					// unknown name yields a new CParameter with a null Value, so the IsNullValue
					// checks below always have an object to test.
					if (moParameters.Exist(Convert.ToString(poCondition.Value)))
					{
						oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
					}
					else
					{
						oParameter = new CParameter();
						oParameter.Value = null;
					}
					// Raises error 8304 when the parameter has no value, unless the operator is
					// one that needs none; see ValidateFieldValue.
					ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

					if (oParameter.IsNullValue)
					{
						// A missing value becomes the empty mask 0.
						sValue = "0";
					}
					else
					{
						sValue = Convert.ToString(oParameter.Value);
					}
				}
				else if (poCondition.IsNullValue)
				{
					sValue = "0";
				}
				else
				{
					sValue = Convert.ToString(poCondition.Value);
				}
				// Strips anything that is not a whole number, so "4, 8,x" becomes "4,8", and only
				// digits, minus signs and commas reach the unquoted SQL.
				sValue = GetSafeNumberList(sValue);
			}

			switch (poCondition.Operator)
			{
				case ConditionOperatorEnum.dcoNull:
					// A zero mask counts as empty, not SQL NULL. Because NULL = 0 and NULL <> 0
					// both yield NULL, a NULL column matches neither of these two operators.
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` = 0 ";
					break;
				case ConditionOperatorEnum.dcoNotNull:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <> 0 ";
					break;
				case ConditionOperatorEnum.dcoEqualto:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` = " + sValue;
					break;
				case ConditionOperatorEnum.dconotequalto:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <> " + sValue;
					break;
				case ConditionOperatorEnum.dcoContains:
					// Matches rows whose mask has every bit of the value set. A column of 13
					// (binary 1101) with value 5 (0101) gives 13 & 5 = 5, so the row matches;
					// value 2 gives 0, so it does not.
					sCondition = "(" + msAlias + ".`" + poCondition.AttributeName + "` & " + sValue + ") = " + sValue;
					break;
				case ConditionOperatorEnum.dcoDoesNotContain:
					// Matches rows that share no bit with the value: 13 & 2 = 0 matches, while 13
					// & 4 = 4 does not.
					sCondition = "(" + msAlias + ".`" + poCondition.AttributeName + "` & " + sValue + ") = 0 ";
					break;
				case ConditionOperatorEnum.dcoIn:
					// IN compares the whole mask with each listed number rather than testing
					// individual bits.
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` IN (" + sValue + ")";
					break;
				default:
					// Operator is not supported for the bit mask condition, which should never happen.
					modErrorHandling.RaiseError(
						modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
						"CMySQLConditionBuilder:GetNumericCondition method",
						GetComparisonOperatorString(poCondition.Operator),
						poCondition.AttributeName
					);
					break;
			}

			return sCondition;
		}

		/// <summary>
		/// Keeps only the whole numbers of a comma separated list.
		/// </summary>
		/// <param name="psValue">The list of numbers.</param>
		/// <returns>string containing the numbers separated by commas.</returns>
		private string GetSafeNumberList(string psValue)
		{
			List<string> aNumbers = new List<string>();
			long lNumber = 0;

			// Null or empty input returns an empty string straight away.
			if (string.IsNullOrEmpty(psValue))
				return string.Empty;

			foreach (string sItem in psValue.Split(','))
			{
				// Each comma-separated item is trimmed and parsed as a 64-bit integer with the
				// invariant culture. Items that fail, such as "x", "1.5" or a number beyond the
				// long range, are dropped without error. Kept items are rewritten in plain form,
				// so " +007" becomes "7".
				if (long.TryParse(sItem.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lNumber))
					aNumbers.Add(lNumber.ToString(CultureInfo.InvariantCulture));
			}

			// Kept numbers are joined with bare commas; if none survive, the result is an empty
			// string.
			return string.Join(",", aNumbers);
		}

		/// <summary>
		/// Builds a predicate for a pick list column by matching text framed with pipes. A value
		/// written with semicolons is turned into pipe-separated text, each operator then applies
		/// LIKE, NOT LIKE, = or &lt;&gt;, and a second pass adds NULL handling that depends on the
		/// operator and on whether a value was given.
		/// </summary>
		private string GetPickListCondition(Condition poCondition)
		{
			CParameter oParameter = null;
			string sValue = string.Empty;
			string sCondition = string.Empty;

			if (poCondition.Operator != ConditionOperatorEnum.dcoNull &&
				poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
			{
				if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
				{
					if (moParameters.Exist(Convert.ToString(poCondition.Value)))
					{
						oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
					}
					else
					{
						oParameter = new CParameter();
						oParameter.Value = null;
					}
					ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

					if (oParameter.IsNullValue)
					{
						// An unset parameter leaves the value empty, which the second switch below
						// turns into an empty-or-NULL test.
						sValue = string.Empty;
					}
					else
					{
						sValue = Convert.ToString(oParameter.Value);
						// Semicolons between choices become pipes and the whole value is framed by
						// pipes, so "red;blue" becomes "|red|blue|" and Contains searches for
						// %|red|blue|%.
						sValue = sValue.Replace(";", "|");
						sValue = "|" + sValue + "|";
					}
				}
				else if (poCondition.IsNullValue)
				{
					sValue = string.Empty;
				}
				else
				{
					sValue = Convert.ToString(poCondition.Value).Replace(";", "|");
					sValue = "|" + sValue + "|";
				}
			}

			switch (poCondition.Operator)
			{
				case ConditionOperatorEnum.dcoNull:
					// For pick lists both an empty string and NULL count as no selection, so Null
					// accepts either and NotNull rejects both.
					sCondition = "(" + msAlias + ".`" + poCondition.AttributeName + "` = " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255) + " OR " + msAlias + ".`" + poCondition.AttributeName + "` IS NULL) ";
					break;
				case ConditionOperatorEnum.dcoNotNull:
					sCondition = "(" + msAlias + ".`" + poCondition.AttributeName + "` <> " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255) + " AND " + msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL) ";
					break;
				case ConditionOperatorEnum.dcoBeginsWith:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` LIKE " + moPersistCtx.Adaptor().DBStringW(sValue + "%", false, 255);
					break;
				case ConditionOperatorEnum.dcoDoesNotBeginWith:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW(sValue + "%", false, 255);
					break;
				case ConditionOperatorEnum.dcoEndsWith:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue, false, 255);
					break;
				case ConditionOperatorEnum.dcoDoesNotEndWith:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue, false, 255);
					break;
				case ConditionOperatorEnum.dcoContains:
					// With an empty value the pattern is the empty string, which LIKE matches only
					// against empty text, instead of %% which would match every non-NULL row.
					if (sValue.Length > 0)
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue + "%", false, 255);
					else
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` LIKE " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255);

					break;
				case ConditionOperatorEnum.dcoDoesNotContain:
					if (sValue.Length > 0)
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue + "%", false, 255);
					else
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255);
					break;
				case ConditionOperatorEnum.dcoEqualto:
					// Equality compares the framed text exactly, so "red;blue" matches only a
					// column holding |red|blue| in that order.
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` = " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
					break;
				case ConditionOperatorEnum.dconotequalto:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <> " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
					break;
				default:
					// Operator is not supported for the pick list condition, which should never happen.
					modErrorHandling.RaiseError(
						modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
						"CMySQLConditionBuilder:GetStringCondition method",
						GetComparisonOperatorString(poCondition.Operator),
						poCondition.AttributeName
					);
					break;
			}

			// Adjusts for SQL NULL after the main predicate is built. LIKE, =, NOT LIKE and <> all
			// yield NULL on a NULL column, so without these additions such rows would never match.
			switch (poCondition.Operator)
			{
				case ConditionOperatorEnum.dcoEqualto:
				case ConditionOperatorEnum.dcoBeginsWith:
				case ConditionOperatorEnum.dcoEndsWith:
				case ConditionOperatorEnum.dcoContains:
					// Positive operators with an empty value also accept NULL, so searching for
					// nothing finds rows with an empty or missing selection.
					if (string.IsNullOrEmpty(sValue))
					{
						sCondition = "(" + sCondition + " OR " + msAlias + ".`" + poCondition.AttributeName + "` IS NULL)";
					}
					break;
				case ConditionOperatorEnum.dconotequalto:
				case ConditionOperatorEnum.dcoDoesNotBeginWith:
				case ConditionOperatorEnum.dcoDoesNotEndWith:
				case ConditionOperatorEnum.dcoDoesNotContain:
					// Negative operators with an empty value exclude NULL as well as empty text.
					// With a real value they add NULL rows back, so a row with no selection counts
					// as not containing the value.
					if (string.IsNullOrEmpty(sValue))
					{
						sCondition = "(" + sCondition + " AND " + msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL)";
					}
					else
					{
						sCondition = "(" + sCondition + " OR " + msAlias + ".`" + poCondition.AttributeName + "` IS NULL)";
					}
					break;
			}
			return sCondition;
		}

		/// <summary>
		/// Builds a predicate for a short or long text column using LIKE patterns and comparisons.
		/// Null and NotNull need no value; every other operator formats its value through the
		/// adaptor's DBStringW. For large text, equality and inequality use LIKE and NOT LIKE, and
		/// IN yields an empty predicate.
		/// </summary>
		private string GetStringCondition(Condition poCondition, bool pbIsLargeText)
		{
			CParameter oParameter = null;
			string sCondition = string.Empty;
			string sValue = string.Empty;

			if (poCondition.Operator != ConditionOperatorEnum.dcoNull &&
				poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
			{
				if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
				{
					if (moParameters.Exist(Convert.ToString(poCondition.Value)))
					{
						oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
					}
					else
					{
						// A name with no matching parameter yields a new CParameter whose Value is
						// null, so the IsNullValue test below always has an object to work on.
						oParameter = new CParameter();
						oParameter.Value = null;
					}
					ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

					if (oParameter.IsNullValue)
					{
						sValue = string.Empty;
					}
					else
					{
						// The parameter value goes through Convert.ToString, so a number or date
						// parameter is searched as its current-culture text.
						sValue = Convert.ToString(oParameter.Value);
					}
				}
				else if (poCondition.IsNullValue)
				{
					sValue = string.Empty;
				}
				else
				{
					sValue = Convert.ToString(poCondition.Value);
				}
			}

			switch (poCondition.Operator)
			{
				case ConditionOperatorEnum.dcoNull:
					// For text, Null and NotNull test only SQL NULL; unlike in the pick list
					// builder, an empty string counts as a value here.
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NULL ";
					break;
				case ConditionOperatorEnum.dcoNotNull:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL ";
					break;
				case ConditionOperatorEnum.dcoBeginsWith:
					// Begins-with appends % to the value, so "inv" gives the pattern inv%; the
					// negative form keeps rows that do not start with it.
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` LIKE " + moPersistCtx.Adaptor().DBStringW(sValue + "%", false, 255);
					break;
				case ConditionOperatorEnum.dcoDoesNotBeginWith:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW(sValue + "%", false, 255);
					break;
				case ConditionOperatorEnum.dcoEndsWith:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue, false, 255);
					break;
				case ConditionOperatorEnum.dcoDoesNotEndWith:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue, false, 255);
					break;
				case ConditionOperatorEnum.dcoContains:
					// Contains puts % on both sides of the value. An empty value uses the empty
					// pattern instead, which matches only empty text rather than every row.
					if (sValue.Length > 0)
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue + "%", false, 255);
					else
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` LIKE " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255);
					break;
				case ConditionOperatorEnum.dcoDoesNotContain:
					if (sValue.Length > 0)
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue + "%", false, 255);
					else
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255);
					break;
				case ConditionOperatorEnum.dcoEqualto:
					if (pbIsLargeText)
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` LIKE " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
					else
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` = " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
					break;
				case ConditionOperatorEnum.dconotequalto:
					if (pbIsLargeText)
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
					else
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` <> " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
					break;
				case ConditionOperatorEnum.dcoIn:
					// IN places one formatted value inside the brackets. The whole value goes
					// through a single DBStringW call, so the list holds one literal and commas in
					// the value are not split.
					if (!pbIsLargeText)
					{
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IN (" + moPersistCtx.Adaptor().DBStringW(sValue, false, 255) + ")";
					}
					break;
				default:
					// Operator is not supported for the string condition, which should never happen.
					modErrorHandling.RaiseError(
						modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
						"CMySQLConditionBuilder:GetStringCondition method",
						GetComparisonOperatorString(poCondition.Operator),
						poCondition.AttributeName
					);
					break;
			}

			return sCondition;
		}

		/// <summary>
		/// Builds a predicate for a large text field with full-text search enabled. Contains uses
		/// MySQL MATCH ... AGAINST in boolean mode, DoesNotContain uses NOT LIKE, Null and NotNull
		/// test for NULL, and every other operator raises error 8303.
		/// </summary>
		private string GetFullTextSearchCondition(Condition poCondition)
		{
			CParameter oParameter = null;
			string sCondition = string.Empty;
			string sValue = string.Empty;

			if (poCondition.Operator != ConditionOperatorEnum.dcoNull &&
				poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
			{
				if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
				{
					if (moParameters.Exist(Convert.ToString(poCondition.Value)))
					{
						oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
					}
					else
					{
						oParameter = new CParameter();
						oParameter.Value = null;
					}
					ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

					if (oParameter.IsNullValue)
					{
						sValue = string.Empty;
					}
					else
					{
						sValue = Convert.ToString(oParameter.Value);
					}
				}
				else if (poCondition.IsNullValue)
				{
					sValue = string.Empty;
				}
				else
				{
					sValue = Convert.ToString(poCondition.Value);
				}
			}

			switch (poCondition.Operator)
			{
				case ConditionOperatorEnum.dcoNull:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NULL ";
					break;
				case ConditionOperatorEnum.dcoNotNull:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL ";
					break;
				case ConditionOperatorEnum.dcoContains:
					// A space after the first character marks a multi-word value. In boolean mode
					// without operators the words are matched independently, so the added LIKE
					// '%value%' keeps only rows that hold the whole phrase. "annual report" gets
					// both tests, "annual" gets MATCH alone, and a leading space by itself does
					// not count because IndexOf must be above zero.
					if (sValue.IndexOf(' ') > 0)
					{
						sCondition = " (MATCH(`" + poCondition.AttributeName + "`) AGAINST(" + moPersistCtx.Adaptor().DBStringW(sValue, false, 255) + " IN BOOLEAN MODE)) AND (`" + poCondition.AttributeName + "` LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue + "%", false, 255) + " )";
					}
					else
					{
						sCondition = " MATCH(`" + poCondition.AttributeName + "`) AGAINST(" + moPersistCtx.Adaptor().DBStringW(sValue, false, 255) + " IN BOOLEAN MODE) ";
					}
					break;
				case ConditionOperatorEnum.dcoDoesNotContain:
					// DoesNotContain tests the whole value as a NOT LIKE substring. An empty value
					// gives the empty pattern, which excludes only empty text.
					if (sValue.Length > 0)
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue + "%", false, 255);
					else
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT LIKE " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255);
					break;
				default:
					// Operator is not supported for the full text condition, which should never happen.
					modErrorHandling.RaiseError(
						modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
						"CMySQLConditionBuilder:GetFullTextSearchCondition method",
						GetComparisonOperatorString(poCondition.Operator),
						poCondition.AttributeName
					);
					break;
			}

			return sCondition;
		}

		/// <summary>
		/// Builds a numeric comparison for currency and double columns. The value is converted to
		/// decimal or double according to pbIsDoubleValue, printed with ToString and formatted by
		/// DBNumber. A missing value becomes the marker text NULL, which switches the predicate to
		/// IS NULL or IS NOT NULL.
		/// </summary>
		private string GetDecimalCondition(Condition poCondition, bool pbIsDoubleValue)
		{
			CParameter oParameter = null;
			string sCondition = string.Empty;
			string sValue = string.Empty;

			if (poCondition.Operator != ConditionOperatorEnum.dcoNull &&
				poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
			{
				if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
				{
					if (moParameters.Exist(Convert.ToString(poCondition.Value)))
					{
						oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
					}
					else
					{
						oParameter = new CParameter();
						oParameter.Value = null;
					}
					ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

					if (oParameter.IsNullValue)
					{
						// The text NULL only flags that the value is absent; it is tested below
						// and never written into the SQL as a literal.
						sValue = "NULL";
					}
					else
					{
						if (pbIsDoubleValue)
						{
							// Converting to double or decimal first means text that is not a
							// number throws FormatException before DBNumber sees it.
							sValue = moPersistCtx.Adaptor().DBNumber(Convert.ToDouble(oParameter.Value).ToString());
						}
						else
						{
							sValue = moPersistCtx.Adaptor().DBNumber(Convert.ToDecimal(oParameter.Value).ToString());
						}
					}
				}
				else if (poCondition.IsNullValue)
				{
					sValue = "NULL";
				}
				else
				{
					if (pbIsDoubleValue)
					{
						sValue = moPersistCtx.Adaptor().DBNumber(Convert.ToDouble(poCondition.Value).ToString());
					}
					else
					{
						sValue = moPersistCtx.Adaptor().DBNumber(Convert.ToDecimal(poCondition.Value).ToString());
					}
				}
			}

			// Null and NotNull leave sValue empty rather than NULL, which is why they are handled
			// in this first switch.
			if (sValue != "NULL")
			{
				switch (poCondition.Operator)
				{
					case ConditionOperatorEnum.dcoNull:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NULL ";
						break;
					case ConditionOperatorEnum.dcoNotNull:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL ";
						break;
					case ConditionOperatorEnum.dcoEqualto:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` = " + sValue;
						break;
					case ConditionOperatorEnum.dconotequalto:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` <> " + sValue;
						break;
					case ConditionOperatorEnum.dcoLessThan:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` < " + sValue;
						break;
					case ConditionOperatorEnum.dcoGreaterThan:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` > " + sValue;
						break;
					case ConditionOperatorEnum.dcoLessThanEqualTo:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sValue;
						break;
					case ConditionOperatorEnum.dcoGreaterThanEqualTo:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sValue;
						break;
					default:
						// Operator is not supported for the decimal condition, which should never happen.
						modErrorHandling.RaiseError(
							modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
							"CMySQLConditionBuilder:GetDecimalCondition method",
							GetComparisonOperatorString(poCondition.Operator),
							poCondition.AttributeName
						);
						break;
				}
			}
			else //value is Null
			{
				switch (poCondition.Operator)
				{
					// With no value, =, <= and >= become IS NULL, while <>, > and < become IS NOT
					// NULL; so "amount equals nothing" finds rows with no amount.
					case ConditionOperatorEnum.dcoEqualto:
					case ConditionOperatorEnum.dcoLessThanEqualTo:
					case ConditionOperatorEnum.dcoGreaterThanEqualTo:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NULL ";
						break;
					case ConditionOperatorEnum.dconotequalto:
					case ConditionOperatorEnum.dcoGreaterThan:
					case ConditionOperatorEnum.dcoLessThan:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL ";
						break;
					default:
						// Operator is not supported for the decimal condition, which should never happen.
						modErrorHandling.RaiseError(
							modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
							"CMySQLConditionBuilder:GetDecimalCondition method",
							GetComparisonOperatorString(poCondition.Operator),
							poCondition.AttributeName
						);
						break;
				}
			}
			return sCondition;
		}

		/// <summary>
		/// This method will generate integer condition.
		/// </summary>
		/// <param name="poCondition">The condition for which a string is to be returned.</param>
		/// <returns>string containing the condition.</returns>
		private string GetIntegerCondition(Condition poCondition)
		{
			CParameter oParameter = null;
			string sCondition = string.Empty;
			string sValue = string.Empty;

			// Null and NotNull skip value resolution and leave sValue empty, which sends them to
			// the first switch below.
			if (poCondition.Operator != ConditionOperatorEnum.dcoNull &&
				poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
			{
				if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
				{
					if (moParameters.Exist(Convert.ToString(poCondition.Value)))
					{
						oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
					}
					else
					{
						oParameter = new CParameter();
						oParameter.Value = null;
					}
					ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

					if (oParameter.IsNullValue)
					{
						sValue = "NULL";
					}
					else
					{
						// Parameter values are always converted as a single 32-bit integer,
						// whatever the operator.
						sValue = Convert.ToInt32(oParameter.Value).ToString();
					}

				}
				else if (poCondition.IsNullValue)
				{
					// An absent literal value with IN becomes the list (0). Every other operator
					// gets the NULL flag and the IS NULL or IS NOT NULL mapping further down.
					if (poCondition.Operator == ConditionOperatorEnum.dcoIn)
						sValue = "0";
					else
						sValue = "NULL";
				}
				else
				{
					// List operators take a comma-separated value filtered through
					// GetSafeNumberList. Single-value operators use Convert.ToInt32, which throws
					// for text that is not a 32-bit integer.
					if (poCondition.Operator == ConditionOperatorEnum.dcoIn ||
						poCondition.Operator == ConditionOperatorEnum.dcoDoesNotContain ||
						poCondition.Operator == ConditionOperatorEnum.dcoContains)
					{
						sValue = GetSafeNumberList(Convert.ToString(poCondition.Value));
					}
					else
					{
						// Convert.ToInt32 rounds a fractional double to the nearest even integer,
						// so 2.5 becomes 2 and 3.5 becomes 4.
						sValue = Convert.ToInt32(poCondition.Value).ToString();
					}
				}
			}

			if (sValue != "NULL")
			{
				switch (poCondition.Operator)
				{
					case ConditionOperatorEnum.dcoNull:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NULL ";
						break;
					case ConditionOperatorEnum.dcoNotNull:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL ";
						break;
					case ConditionOperatorEnum.dcoEqualto:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` = " + sValue;
						break;
					case ConditionOperatorEnum.dconotequalto:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` <> " + sValue;
						break;
					case ConditionOperatorEnum.dcoLessThan:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` < " + sValue;
						break;
					case ConditionOperatorEnum.dcoGreaterThan:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` > " + sValue;
						break;
					case ConditionOperatorEnum.dcoLessThanEqualTo:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sValue;
						break;
					case ConditionOperatorEnum.dcoGreaterThanEqualTo:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sValue;
						break;
					case ConditionOperatorEnum.dcoContains:
					// Contains is treated the same as IN here: "3,7" gives IN (3,7), matching rows
					// whose value is 3 or 7.
					case ConditionOperatorEnum.dcoIn:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IN (" + sValue + ")";
						break;
					case ConditionOperatorEnum.dcoDoesNotContain:
						// DoesNotContain becomes NOT IN with the same list. A NULL column is
						// neither in nor not in the list, so such rows do not match.
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT IN  (" + sValue + ")";
						break;
					default:
						// Operator is not supported for the integer condition, which should never happen.
						modErrorHandling.RaiseError(
							modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
							"CMySQLConditionBuilder:GetIntegerCondition method",
							GetComparisonOperatorString(poCondition.Operator),
							poCondition.AttributeName
						);
						break;
				}
			}
			else //value is Null
			{
				switch (poCondition.Operator)
				{
					// This is the same NULL mapping as in the decimal builder: equality-like
					// operators test IS NULL, and strict or inequality operators test IS NOT NULL.
					case ConditionOperatorEnum.dcoEqualto:
					case ConditionOperatorEnum.dcoLessThanEqualTo:
					case ConditionOperatorEnum.dcoGreaterThanEqualTo:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NULL ";
						break;
					case ConditionOperatorEnum.dconotequalto:
					case ConditionOperatorEnum.dcoGreaterThan:
					case ConditionOperatorEnum.dcoLessThan:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL ";
						break;
					default:
						// Operator is not supported for the integer condition, which should never happen.
						modErrorHandling.RaiseError(
							modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
							"CMySQLConditionBuilder:GetIntegerCondition method",
							GetComparisonOperatorString(poCondition.Operator),
							poCondition.AttributeName
						);
						break;
				}
			}
			return sCondition;
		}

		/// <summary>
		/// This method produces conditions with DateTime.
		/// </summary>
		/// <param name="poCondition">The condition for which a string is to be returned.</param>
		/// <param name="pbConvertToUTC"></param>
		/// <returns>string containing it.</returns>
		private string GetDateTimeCondition(Condition poCondition, bool pbConvertToUTC)
		{
			CParameter oParameter = null;
			string sValue = string.Empty;
			DateTime dtFrom = DateTime.FromOADate(0);
			DateTime dtTo = DateTime.FromOADate(0);
			string sFrom = string.Empty;
			string sTo = string.Empty;
			string sCondition = string.Empty;

			// Relative operators such as Today or ThisMonth ignore sValue and read the local clock
			// through DateTime.Now or DateTime.Today. Absolute operators parse sValue with
			// DateTime.Parse in the current culture, and the X-count operators convert it to an
			// integer count.
			if (poCondition.Operator != ConditionOperatorEnum.dcoNull &&
				poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
			{
				if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
				{
					if (moParameters.Exist(Convert.ToString(poCondition.Value)))
					{
						oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
					}
					else
					{
						oParameter = new CParameter();
						oParameter.Value = null;
					}
					ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

					if (oParameter.IsNullValue)
					{
						// An unset parameter or absent literal becomes "0", so the count-based
						// operators that convert sValue see a count of zero.
						sValue = "0";
					}
					else
					{
						sValue = Convert.ToString(oParameter.Value);
					}
				}
				else if (poCondition.IsNullValue)
				{
					sValue = "0";
				}
				else
				{
					sValue = Convert.ToString(poCondition.Value);
				}
			}

			switch (poCondition.Operator)
			{
				case ConditionOperatorEnum.dcoNotNull:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL ";
					break;
				case ConditionOperatorEnum.dcoNull:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NULL ";
					break;

				/* Yesterday */
				case ConditionOperatorEnum.dcoYesterday:
					// Each fixed-day range runs from midnight to 86399 seconds later, the last
					// whole second of that day, so BETWEEN covers the full day inclusively.
					// Yesterday at 14:00 is inside the range; today at 00:00 is not.
					dtFrom = DateTime.Now.Date;
					dtFrom = dtFrom.AddDays(-1);
					dtTo = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* today */
				case ConditionOperatorEnum.dcoToday:
					dtFrom = DateTime.Now.Date;
					dtTo = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Tomorrow */
				case ConditionOperatorEnum.dcoTomorrow:
					dtFrom = DateTime.Now.Date;
					dtFrom = dtFrom.AddDays(1);
					dtTo = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;
				/* Next Seven Days*/
				case ConditionOperatorEnum.dcoNextSevenDays:
					// Starts tomorrow at midnight and ends one second before midnight seven days
					// later, so today is excluded. Run on a Monday, it covers Tuesday 00:00:00 to
					// the following Monday 23:59:59.
					dtFrom = DateTime.Today;
					dtFrom = dtFrom.AddDays(1);
					dtTo = dtFrom.AddDays(CMySQLConditionBuilder.NUMBER_OF_DAYS_IN_WEEK);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;
				/* Last Seven Days*/
				case ConditionOperatorEnum.dcoLastSevenDays:
					// Runs from midnight seven days ago up to the current moment. On the 10th at
					// 14:00 it covers the 3rd 00:00 to the 10th 14:00: seven previous days plus
					// today so far.
					dtTo = DateTime.Now;
					dtFrom = dtTo.Date;
					dtFrom = dtFrom.AddDays(-CMySQLConditionBuilder.NUMBER_OF_DAYS_IN_WEEK);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Next week */
				case ConditionOperatorEnum.dcoNextWeek:
					dtFrom = DateTime.Today;
					// The offset counts the days to the next start of week in the current culture.
					// With Sunday first and today a Wednesday, 7 - (3 - 0) = 4 lands on the coming
					// Sunday; with Monday first, 7 - (3 - 1) = 5 lands on the coming Monday. The
					// range then extends six days plus 86399 seconds.
					dtFrom = dtFrom.AddDays(NUMBER_OF_DAYS_IN_WEEK - (((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));
					dtTo = dtFrom.AddDays(6);
					dtTo = dtTo.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Last week */
				case ConditionOperatorEnum.dcoLastWeek:
					dtFrom = DateTime.Today;
					// Last week ends on the most recent Sunday at 23:59:59, found by stepping back
					// DayOfWeek days, and starts six days earlier. On a Wednesday it covers the
					// Monday to Sunday just before. Unlike NextWeek and ThisWeek, this ignores the
					// culture's first day of the week.
					dtTo = dtFrom.AddDays(-1 * (int)DateTime.Today.DayOfWeek);
					dtTo = dtTo.AddSeconds(86399);
					dtFrom = dtTo.Date;
					dtFrom = dtFrom.AddDays(-NUMBER_OF_DAYS_IN_WEEK + 1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* This week */
				case ConditionOperatorEnum.dcoThisWeek:
					dtFrom = DateTime.Today;
					// This week starts on the culture's first day on or before today. With Sunday
					// first and today a Wednesday it steps back 3 days, then runs six days plus
					// 86399 seconds to Saturday 23:59:59.
					dtFrom = dtFrom.AddDays(-1 * (((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));
					dtTo = dtFrom.AddDays(6);
					dtTo = dtTo.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* This month */
				case ConditionOperatorEnum.dcoThisMonth:
					// Month ranges start at 00:00 on the 1st and end one second before the next
					// month begins, so months of any length are covered without knowing their day
					// count.
					dtFrom = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
					dtTo = dtFrom.AddMonths(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Last month */
				case ConditionOperatorEnum.dcoLastMonth:
					dtFrom = DateTime.Today;
					// Stepping back one month before taking the 1st keeps January correct: it
					// moves to December of the previous year.
					dtFrom = dtFrom.AddMonths(-1);
					dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, 1);
					dtTo = dtFrom.AddMonths(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Next month */
				case ConditionOperatorEnum.dcoNextMonth:
					// Adding one month to the 1st of this month gives the 1st of next month;
					// starting from the 1st avoids clamping, such as the 31st landing in a shorter
					// month.
					dtFrom = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
					dtTo = dtFrom.AddMonths(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* This year */
				case ConditionOperatorEnum.dcoThisYear:
					// Year ranges run from 1 January 00:00 to one second before the next 1
					// January.
					dtFrom = new DateTime(DateTime.Now.Year, 1, 1);
					dtTo = dtFrom.AddYears(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Last year */
				case ConditionOperatorEnum.dcoLastYear:
					dtFrom = new DateTime(DateTime.Now.Year - 1, 1, 1);
					dtTo = dtFrom.AddYears(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Next year */
				case ConditionOperatorEnum.dcoNextYear:
					dtFrom = new DateTime(DateTime.Now.Year + 1, 1, 1);
					dtTo = dtFrom.AddYears(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Total Hours */
				case ConditionOperatorEnum.dcoLastXHours:
					// Spans from X hours before now up to now. With X = 6 at 14:30, it covers
					// 08:30 to 14:30.
					dtTo = DateTime.Now;
					dtFrom = dtTo.AddHours(-1 * Convert.ToInt32(sValue));
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				// Spans from now to X hours ahead. A negative X would put the end before the
				// start, and BETWEEN then matches nothing.
				case ConditionOperatorEnum.dcoNextXHours:
					dtFrom = DateTime.Now;
					dtTo = dtFrom.AddHours(Convert.ToInt32(sValue));
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;
				
				/* Total Days */
				case ConditionOperatorEnum.dcoLastXDays:
					// Starts at midnight X days back and ends now. With X = 3 at 14:00 on the
					// 10th, it covers the 7th 00:00 to the 10th 14:00.
					dtTo = DateTime.Now;
					dtFrom = dtTo.Date;
					dtFrom = dtFrom.AddDays(-1 * Convert.ToInt32(sValue));
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				case ConditionOperatorEnum.dcoNextXDays:
					dtFrom = DateTime.Today;
					dtFrom = dtFrom.Date;
					dtFrom = dtFrom.AddDays(1); // default today to be excluded
					// Holds X whole days after today. With X = 3 on the 10th, it runs from the
					// 11th 00:00:00 to the 13th 23:59:59.
					dtTo = dtFrom.AddDays(Convert.ToInt32(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;
				/* Total Weeks */
				case ConditionOperatorEnum.dcoLastXWeeks:
					dtFrom = DateTime.Today;
					// Ends on the same Sunday 23:59:59 as LastWeek and reaches back 7X - 1 days to
					// a Monday. On Wednesday the 24th, with the previous Sunday the 21st and X =
					// 2, it covers Monday the 8th to Sunday the 21st.
					dtTo = dtFrom.AddDays(-1 * (int)DateTime.Today.DayOfWeek);
					dtTo = dtTo.AddSeconds(86399);
					dtFrom = dtTo.Date;
					dtFrom = dtFrom.AddDays(-NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue) + 1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				case ConditionOperatorEnum.dcoNextXWeeks:
					dtFrom = DateTime.Today;
					// Begins at the same culture-based week start as NextWeek and runs 7X days
					// less one second, so X = 2 covers the two full weeks after the current one.
					dtFrom = dtFrom.AddDays(NUMBER_OF_DAYS_IN_WEEK - (((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));
					dtTo = dtFrom.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;
				/* Total Month */
				case ConditionOperatorEnum.dcoLastXMonths:
					dtFrom = DateTime.Today;
					// Covers the X whole months before the current one. Run in month M with X = 3,
					// it spans the 1st of M-3 at 00:00 to the last second of M-1, leaving the
					// current month out.
					dtFrom = dtFrom.AddMonths(-int.Parse(sValue));
					dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, 1);
					// Adding the same X months back to the 1st of the start month lands on the 1st
					// of the current month, and the one-second step back ends the range just
					// before it.
					dtTo = dtFrom.AddMonths(int.Parse(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				case ConditionOperatorEnum.dcoNextXMonths:
					// Starts on the 1st of next month, so the current month is excluded. In month
					// M with X = 2, it ends one second before the 1st of M+3.
					dtFrom = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
					dtTo = dtFrom.AddMonths(int.Parse(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;
				/* Total Year */
				case ConditionOperatorEnum.dcoLastXYears:
					dtFrom = DateTime.Today;
					// Spans whole calendar years before this one. In year Y with X = 2, it covers
					// 1 January of Y-2 to 31 December of Y-1 at 23:59:59.
					dtFrom = new DateTime((dtFrom.Year - Convert.ToInt32(sValue)), 1, 1);
					dtTo = dtFrom.AddYears(Convert.ToInt32(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				case ConditionOperatorEnum.dcoNextXYears:
					dtFrom = DateTime.Today;
					// Starts on 1 January of next year and covers X whole years from there.
					dtFrom = new DateTime((dtFrom.Year + 1), 1, 1);
					dtTo = dtFrom.AddYears(Convert.ToInt32(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Before */
				case ConditionOperatorEnum.dcoBefore:
				case ConditionOperatorEnum.dcoLessThan:
					// Before and less-than are strict and compare against the parsed value as is,
					// so a date-only value means before that day's midnight.
					dtFrom = DateTime.Parse(sValue);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` < " + sFrom;
					break;

				/* After */
				case ConditionOperatorEnum.dcoAfter:
				case ConditionOperatorEnum.dcoGreaterThan:
					// After and greater-than are strict against the parsed moment. With a
					// date-only value, later times on that same day still match because they come
					// after 00:00.
					dtFrom = DateTime.Parse(sValue);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` > " + sFrom;
					break;

				/* On */
				case ConditionOperatorEnum.dcoOn:
				case ConditionOperatorEnum.dcoEqualto:
					// On and equals match the 24-hour window that starts at the parsed moment. A
					// date-only value covers that whole day; a value with a time starts the window
					// at that time.
					dtFrom = DateTime.Parse(sValue);
					dtTo = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* On or Before */
				case ConditionOperatorEnum.dcoOnOrBefore:
				case ConditionOperatorEnum.dcoLessThanEqualTo:
					dtFrom = DateTime.Parse(sValue);
					// Adds 86399 seconds so every time during the given day is included; a
					// date-only value becomes that day at 23:59:59.
					dtFrom = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXDays:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddDays(-1 * Convert.ToInt32(sValue));
					dtFrom = dtFrom.Date;
					dtFrom = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXWeeks:
					dtFrom = DateTime.Now;
					dtFrom = DateTime.Today;
					dtFrom = dtFrom.AddDays(-NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue));
					dtFrom = dtFrom.Date;
					dtFrom = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXMonths:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddMonths(-1 * Convert.ToInt32(sValue));
					dtFrom = dtFrom.Date;
					dtFrom = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXYears:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddYears(-1 * int.Parse(sValue));
					dtFrom = dtFrom.Date;
					dtFrom = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXHours:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddHours(-1 * Convert.ToInt32(sValue));
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXDays:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddDays(Convert.ToInt32(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXWeeks:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXMonths:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddMonths(int.Parse(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXYears:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddYears(int.Parse(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXHours:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddHours(Convert.ToInt32(sValue));
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;

				/* On or After */
				case ConditionOperatorEnum.dcoOnOrAfter:
				case ConditionOperatorEnum.dcoGreaterThanEqualTo:
					// On or after keeps the parsed moment, so a date-only value includes the whole
					// of that day from midnight.
					dtFrom = DateTime.Parse(sValue);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;

				/* Not Equal to */
				case ConditionOperatorEnum.dconotequalto:
					// Not equal excludes the same 24-hour window that On matches, using NOT
					// BETWEEN; a NULL column fails this test as well.
					dtFrom = DateTime.Parse(sValue);
					dtTo = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` NOT BETWEEN " + sFrom + " AND " + sTo;
					break;
				default:
					// Operator is not supported for the Date condition, which should never happen.
					modErrorHandling.RaiseError(
						modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
						"CMySQLConditionBuilder:GetDateTimeCondition method",
						GetComparisonOperatorString(poCondition.Operator),
						poCondition.AttributeName
					);
					break;
			}

			return sCondition;
		}

		/// <summary>
		/// This method returns the condition with DATE.
		/// </summary>
		/// <param name="poCondition">The condition for which a string is to be returned.</param>
		/// <param name="pbConvertToUTC"></param>
		/// <returns>string containing the condition with DATE.</returns>
		private string GetDateCondition(Condition poCondition, bool pbConvertToUTC)
		{
			CParameter oParameter = null;
			string sValue = string.Empty;
			DateTime dtFrom = DateTime.FromOADate(0);
			DateTime dtTo = DateTime.FromOADate(0);
			string sFrom = string.Empty;
			string sTo = string.Empty;
			string sCondition = string.Empty;

			// Follows the date-time builder's value resolution, but formats range bounds with the
			// adaptor's DBDate, and its absolute operators compare against the parsed day itself
			// rather than a 24-hour window.
			if (poCondition.Operator != ConditionOperatorEnum.dcoNull &&
				poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
			{
				if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
				{
					if (moParameters.Exist(Convert.ToString(poCondition.Value)))
					{
						oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
					}
					else
					{
						oParameter = new CParameter();
						oParameter.Value = null;
					}
					ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

					if (oParameter.IsNullValue)
					{
						sValue = "0";
					}
					else
					{
						sValue = Convert.ToString(oParameter.Value);
					}
				}
				else if (poCondition.IsNullValue)
				{
					sValue = "0";
				}
				else
				{
					sValue = Convert.ToString(poCondition.Value);
				}
			}

			switch (poCondition.Operator)
			{
				case ConditionOperatorEnum.dcoNotNull:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL ";
					break;
				case ConditionOperatorEnum.dcoNull:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NULL ";
					break;
				/* Yesterday */
				case ConditionOperatorEnum.dcoYesterday:
					dtFrom = DateTime.Now.Date;
					dtFrom = dtFrom.AddDays(-1);
					dtTo = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* today */
				case ConditionOperatorEnum.dcoToday:
					dtFrom = DateTime.Now.Date;
					dtTo = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Tomorrow */
				case ConditionOperatorEnum.dcoTomorrow:
					dtFrom = DateTime.Now.Date;
					dtFrom = dtFrom.AddDays(1);
					dtTo = dtFrom.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;
				/* Next Seven Days*/
				case ConditionOperatorEnum.dcoNextSevenDays:
					dtFrom = DateTime.Today;
					dtFrom = dtFrom.AddDays(1);
					dtTo = dtFrom.AddDays(NUMBER_OF_DAYS_IN_WEEK);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;
				/* Last Seven Days*/
				case ConditionOperatorEnum.dcoLastSevenDays:
					dtTo = DateTime.Now;
					dtFrom = dtTo.Date;
					dtFrom = dtFrom.AddDays(-NUMBER_OF_DAYS_IN_WEEK);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Next week */
				case ConditionOperatorEnum.dcoNextWeek:
					dtFrom = DateTime.Today;
					dtFrom = dtFrom.AddDays(NUMBER_OF_DAYS_IN_WEEK - (((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));
					dtTo = dtFrom.AddDays(6);
					dtTo = dtTo.AddSeconds(86399);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Last week */
				case ConditionOperatorEnum.dcoLastWeek:
					dtFrom = DateTime.Today;
					dtTo = dtFrom.AddDays(-1 * (int)DateTime.Today.DayOfWeek);
					dtTo = dtTo.AddSeconds(86399);
					dtFrom = dtTo.Date;
					dtFrom = dtFrom.AddDays(-NUMBER_OF_DAYS_IN_WEEK + 1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* This week */
				case ConditionOperatorEnum.dcoThisWeek:
					dtFrom = DateTime.Now;
					// Here the week starts on Monday whatever the culture: on a Wednesday it moves
					// back 2 days to Monday, on a Sunday back 6 days, and the end is seven days
					// later less one second. The start keeps the current time of day because it is built from
					// DateTime.Now.
					dtFrom = dtFrom.AddDays(-1 * (((int)DateTime.Now.DayOfWeek + NUMBER_OF_DAYS_IN_WEEK - 1) % NUMBER_OF_DAYS_IN_WEEK));
					dtTo = dtFrom.AddDays(NUMBER_OF_DAYS_IN_WEEK);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* This month */
				case ConditionOperatorEnum.dcoThisMonth:
					dtFrom = DateTime.Now;
					// Stepping back Day - 1 days from today reaches the 1st of this month at
					// midnight. The end is one second before midnight on the 1st of next month.
					dtFrom = dtFrom.Date.AddDays(1 - DateTime.Now.Day);
					dtTo = dtFrom.AddMonths(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Last month */
				case ConditionOperatorEnum.dcoLastMonth:
					dtFrom = DateTime.Today;
					dtFrom = dtFrom.AddMonths(-1);
					dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, 1);
					dtTo = dtFrom.AddMonths(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Next month */
				case ConditionOperatorEnum.dcoNextMonth:
					dtFrom = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
					dtTo = dtFrom.AddMonths(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* This year */
				case ConditionOperatorEnum.dcoThisYear:
					dtFrom = new DateTime(DateTime.Now.Year, 1, 1);
					dtTo = dtFrom.AddYears(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Last year */
				case ConditionOperatorEnum.dcoLastYear:
					dtFrom = new DateTime(DateTime.Now.Year - 1, 1, 1);
					dtTo = dtFrom.AddYears(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Next year */
				case ConditionOperatorEnum.dcoNextYear:
					dtFrom = new DateTime(DateTime.Now.Year + 1, 1, 1);
					dtTo = dtFrom.AddYears(1);
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Total Days */
				case ConditionOperatorEnum.dcoLastXDays:
					dtTo = DateTime.Now;
					dtFrom = dtTo.Date;
					dtFrom = dtFrom.AddDays(-1 * Convert.ToInt32(sValue));
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				case ConditionOperatorEnum.dcoNextXDays:
					dtFrom = DateTime.Today;
					dtFrom = dtFrom.Date;
					dtFrom = dtFrom.AddDays(1); // default today to be exluded
					dtTo = dtFrom.AddDays(Convert.ToInt32(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Total Weeks */
				case ConditionOperatorEnum.dcoLastXWeeks:
					dtFrom = DateTime.Today;
					dtTo = dtFrom.AddDays(-1 * (int)DateTime.Today.DayOfWeek);
					dtTo = dtTo.AddSeconds(86399);
					dtFrom = dtTo.Date;
					dtFrom = dtFrom.AddDays(-NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue) + 1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				case ConditionOperatorEnum.dcoNextXWeeks:
					dtFrom = DateTime.Today;
					dtFrom = dtFrom.AddDays(NUMBER_OF_DAYS_IN_WEEK - (((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));
					dtTo = dtFrom.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Total Month */
				case ConditionOperatorEnum.dcoLastXMonths:
					dtFrom = DateTime.Today;
					dtFrom = dtFrom.AddMonths(-int.Parse(sValue));
					dtFrom = new DateTime(dtFrom.Year, dtFrom.Month, 1);
					dtTo = dtFrom.AddMonths(int.Parse(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				case ConditionOperatorEnum.dcoNextXMonths:
					dtFrom = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
					dtTo = dtFrom.AddMonths(int.Parse(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Total Year */
				case ConditionOperatorEnum.dcoLastXYears:
					dtFrom = DateTime.Today;
					dtFrom = new DateTime((dtFrom.Year - Convert.ToInt32(sValue)), 1, 1);
					dtTo = dtFrom.AddYears(Convert.ToInt32(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				case ConditionOperatorEnum.dcoNextXYears:
					dtFrom = DateTime.Today;
					dtFrom = new DateTime((dtFrom.Year + 1), 1, 1);
					dtTo = dtFrom.AddYears(Convert.ToInt32(sValue));
					dtTo = dtTo.AddSeconds(-1);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sTo = moPersistCtx.Adaptor().DBDate(dtTo);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
					break;

				/* Before */
				case ConditionOperatorEnum.dcoBefore:
				case ConditionOperatorEnum.dcoLessThan:
					dtFrom = DateTime.Parse(sValue);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` < " + sFrom;
					break;

				case ConditionOperatorEnum.dcoOnOrBeforeXDays:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddDays(-1 * Convert.ToInt32(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXWeeks:
					dtFrom = DateTime.Now;
					dtFrom = DateTime.Today;
					dtFrom = dtFrom.AddDays(-NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXMonths:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddMonths(-1 * Convert.ToInt32(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXYears:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddYears(-1 * int.Parse(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;

				case ConditionOperatorEnum.dcoOnOrAfterXDays:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddDays(Convert.ToInt32(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXWeeks:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXMonths:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddMonths(Convert.ToInt32(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXYears:
					dtFrom = DateTime.Now;
					dtFrom = dtFrom.AddYears(int.Parse(sValue));
					dtFrom = dtFrom.Date;
					sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;

				/* After */
				case ConditionOperatorEnum.dcoAfter:
				case ConditionOperatorEnum.dcoGreaterThan:
					dtFrom = DateTime.Parse(sValue);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` > " + sFrom;
					break;

				/* On */
				case ConditionOperatorEnum.dcoOn:
				case ConditionOperatorEnum.dcoEqualto:
					// Equality compares the column with the parsed value as formatted by DBDate,
					// not with a 24-hour window as the date-time builder does.
					dtFrom = DateTime.Parse(sValue);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` = " + sFrom;
					break;

				/* On or Before */
				case ConditionOperatorEnum.dcoOnOrBefore:
				case ConditionOperatorEnum.dcoLessThanEqualTo:
					// On or before is a plain <= against the formatted day; no 86399-second
					// padding is added here, unlike in the date-time builder.
					dtFrom = DateTime.Parse(sValue);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sFrom;
					break;

				/* On or After */
				case ConditionOperatorEnum.dcoOnOrAfter:
				case ConditionOperatorEnum.dcoGreaterThanEqualTo:
					dtFrom = DateTime.Parse(sValue);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sFrom;
					break;

				/* Not Equal to */
				case ConditionOperatorEnum.dconotequalto:
					dtFrom = DateTime.Parse(sValue);
					sFrom = moPersistCtx.Adaptor().DBDate(dtFrom);
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` <> " + sFrom;
					break;

				default:
					// Operator is not supported for the Date condition, which should never happen.
					modErrorHandling.RaiseError(
						modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
						"CMySQLConditionBuilder:GetDateCondition method",
						GetComparisonOperatorString(poCondition.Operator),
						poCondition.AttributeName
					);
					break;
			}

			return sCondition;
		}

		/// <summary>
		/// This method produces a condition for Time.
		/// </summary>
		/// <param name="poCondition">The condition for which a string is to be returned.</param>
		/// <param name="pbConvertToUTC"></param>
		/// <returns>string containing the condition for Time.</returns>
		private string GetTimeCondition(Condition poCondition, bool pbConvertToUTC)
		{
			CParameter oParameter = null;
			string sValue = string.Empty;
			DateTime dtFrom = DateTime.FromOADate(0);
			DateTime dtTo = DateTime.FromOADate(0);
			string sFrom = string.Empty;
			string sTo = string.Empty;
			string sCondition = string.Empty;

			// Compares time-of-day columns. Values other than the X-hours count are converted
			// with Convert.ToDateTime and formatted by the adaptor's DBTime, and an absent literal value switches to the same
			// IS NULL mapping used for numbers.
			if (poCondition.Operator != ConditionOperatorEnum.dcoNull &&
				poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
			{
				if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
				{
					if (moParameters.Exist(Convert.ToString(poCondition.Value)))
					{
						oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
					}
					else
					{
						oParameter = new CParameter();
						oParameter.Value = null;
					}
					ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

					if (oParameter.IsNullValue)
					{
						sValue = "0";
					}
					else
					{
						sValue = (poCondition.Operator == ConditionOperatorEnum.dcoLastXHours || poCondition.Operator == ConditionOperatorEnum.dcoNextXHours) ? Convert.ToString(oParameter.Value) : moPersistCtx.Adaptor().DBTime(Convert.ToDateTime(oParameter.Value));
					}
				}
				else if (poCondition.IsNullValue)
				{
					sValue = "NULL";
				}
				else
				{
					sValue = (poCondition.Operator == ConditionOperatorEnum.dcoLastXHours || poCondition.Operator == ConditionOperatorEnum.dcoNextXHours) ? Convert.ToString(poCondition.Value) : moPersistCtx.Adaptor().DBTime(Convert.ToDateTime(poCondition.Value));
				}
			}

			if (sValue != "NULL")
			{
				switch (poCondition.Operator)
				{
					case ConditionOperatorEnum.dcoNull:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NULL ";
						break;
					case ConditionOperatorEnum.dcoNotNull:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL ";
						break;
					case ConditionOperatorEnum.dcoEqualto:
					// For time values, On, Before, After, OnOrBefore and OnOrAfter are aliases of
					// the plain comparison operators.
					case ConditionOperatorEnum.dcoOn:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` = " + sValue;
						break;
					case ConditionOperatorEnum.dconotequalto:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` <> " + sValue;
						break;
					case ConditionOperatorEnum.dcoLessThan:
					case ConditionOperatorEnum.dcoBefore:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` < " + sValue;
						break;
					case ConditionOperatorEnum.dcoGreaterThan:
					case ConditionOperatorEnum.dcoAfter:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` > " + sValue;
						break;
					case ConditionOperatorEnum.dcoLessThanEqualTo:
					case ConditionOperatorEnum.dcoOnOrBefore:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` <= " + sValue;
						break;
					case ConditionOperatorEnum.dcoGreaterThanEqualTo:
					case ConditionOperatorEnum.dcoOnOrAfter:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` >= " + sValue;
						break;
					case ConditionOperatorEnum.dcoLastXHours:
						dtTo = DateTime.Now;
						dtFrom = dtTo.AddHours(-1 * Convert.ToInt32(sValue));
						sFrom = moPersistCtx.Adaptor().DBTime(dtFrom);
						sTo = moPersistCtx.Adaptor().DBTime(dtTo);
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
						break;

					case ConditionOperatorEnum.dcoNextXHours:
						dtFrom = DateTime.Now;
						dtTo = dtFrom.AddHours(Convert.ToInt32(sValue));
						sFrom = moPersistCtx.Adaptor().DBDateTime(dtFrom);
						sTo = moPersistCtx.Adaptor().DBDateTime(dtTo);
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` BETWEEN " + sFrom + " AND " + sTo;
						break;

					default:
						// Operator is not supported for the Time condition, which should never happen.
						modErrorHandling.RaiseError(
							modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
							"CMySQLConditionBuilder:GetTimeCondition method",
							GetComparisonOperatorString(poCondition.Operator),
							poCondition.AttributeName
						);
						break;
				}
			}
			else
			{
				switch (poCondition.Operator)
				{
					// With an absent value, equality-like operators test IS NULL, and inequality
					// or strict operators test IS NOT NULL.
					case ConditionOperatorEnum.dcoEqualto:
					case ConditionOperatorEnum.dcoLessThanEqualTo:
					case ConditionOperatorEnum.dcoGreaterThanEqualTo:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NULL ";
						break;
					case ConditionOperatorEnum.dconotequalto:
					case ConditionOperatorEnum.dcoGreaterThan:
					case ConditionOperatorEnum.dcoLessThan:
						sCondition = msAlias + ".`" + poCondition.AttributeName + "` IS NOT NULL ";
						break;
					default:
						// Operator is not supported for the Time condition, which should never happen.
						modErrorHandling.RaiseError(
							modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
							"CMySQLConditionBuilder:GetTimeCondition method",
							GetComparisonOperatorString(poCondition.Operator),
							poCondition.AttributeName
						);
						break;
				}
			}

			return sCondition;
		}

		/// <summary>
		/// This method returns the condition with Yes/No Y/N enumerations.
		/// </summary>
		/// <param name="poCondition">The condition for which a string is to be returned.</param>
		/// <returns>string containing the condition with Yes/No Y/N enumerations.</returns>
		private string GetBooleanCondition(Condition poCondition)
		{
			CParameter oParameter = null;
			bool bValue = false;
			string sValue = string.Empty;
			string sCondition = string.Empty;

			// Resolves the value to a bool before any SQL is written. Only Equalto and NotEqualto
			// produce a predicate, written through the adaptor's DBBool; Null and NotNull get no
			// special case here and reach the default branch.
			if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
			{
				if (moParameters.Exist(Convert.ToString(poCondition.Value)))
				{
					oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
				}
				else
				{
					oParameter = new CParameter();
					oParameter.Value = null;
				}
				ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

				if (oParameter.IsNullValue)
				{
					// An unset parameter counts as false, so Equalto then matches rows stored as
					// false.
					bValue = false;
				}
				else
				{
					sValue = Convert.ToString(oParameter.Value);
					// Text is compared in lower case: "Yes" and "YES" give true, and "no" gives
					// false. "True" or "false" go through bool.TryParse. Anything else must be an
					// integer, where zero is false and any other number is true, so "2" means
					// true; text that is none of these makes int.Parse throw FormatException.
					sValue = sValue.ToLower();
					if (sValue == "yes")
					{
						bValue = true;
					}
					else if (sValue == "no")
					{
						bValue = false;
					}
					else
					{
						if (!bool.TryParse(sValue, out bValue))
							bValue = Convert.ToBoolean(int.Parse(sValue));
					}
				}
			}
			else if (poCondition.Value is string)
			{
				// Literal string values follow the same order as parameter values: yes or no
				// first, then a boolean, then an integer.
				sValue = Convert.ToString(poCondition.Value);
				sValue = sValue.ToLower();
				if (sValue == "yes")
				{
					bValue = true;
				}
				else if (sValue == "no")
				{
					bValue = false;
				}
				else
				{
					if (!bool.TryParse(sValue, out bValue))
						bValue = Convert.ToBoolean(int.Parse(sValue));
				}
			}
			/* The value may come as Null instead of true or false when it was not set in code,
			 * so NULL values are treated as false. */
			else if (poCondition.IsNullValue)
			{
				bValue = false;
			}
			else
			{
				// Non-string values, such as a stored bool or number, go through
				// Convert.ToBoolean, where any nonzero number is true.
				bValue = Convert.ToBoolean(poCondition.Value);
			}

			string sBoolValue = moPersistCtx.Adaptor().DBBool(bValue);
			switch (poCondition.Operator)
			{
				case ConditionOperatorEnum.dcoEqualto:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "` = " + sBoolValue;
					break;
				case ConditionOperatorEnum.dconotequalto:
					sCondition = msAlias + ".`" + poCondition.AttributeName + "`<> " + sBoolValue;
					break;
				default:
					// Operator is not supported for the Boolean condition, which should never happen.
					modErrorHandling.RaiseError(
						modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID,
						"CMySQLConditionBuilder:GetBooleanCondition method",
						GetComparisonOperatorString(poCondition.Operator),
						poCondition.AttributeName
					);
					break;
			}

			return sCondition;
		}

		/// <summary>
		/// Raises error 8304 when a condition needs a value but none is set; pbSkipEmptyValueCheck
		/// turns the check off entirely. The method always returns true, so the return value
		/// carries no information.
		/// </summary>
		private bool ValidateFieldValue(Condition poCondition, bool pbIsValueSet, bool pbSkipEmptyValueCheck, ErrorModeEnum peErrorMode)
		{
			// The exempt operators are those whose range or test is fixed by the clock or by NULL.
			// X-count operators such as LastXDays are not exempt because they read their count
			// from the value.
			if (poCondition.Operator != ConditionOperatorEnum.dcoYesterday &&
				poCondition.Operator != ConditionOperatorEnum.dcoToday &&
				poCondition.Operator != ConditionOperatorEnum.dcoTomorrow &&
				poCondition.Operator != ConditionOperatorEnum.dcoNextSevenDays &&
				poCondition.Operator != ConditionOperatorEnum.dcoLastSevenDays &&
				poCondition.Operator != ConditionOperatorEnum.dcoNextWeek &&
				poCondition.Operator != ConditionOperatorEnum.dcoLastWeek &&
				poCondition.Operator != ConditionOperatorEnum.dcoThisWeek &&
				poCondition.Operator != ConditionOperatorEnum.dcoThisMonth &&
				poCondition.Operator != ConditionOperatorEnum.dcoLastMonth &&
				poCondition.Operator != ConditionOperatorEnum.dcoNextMonth &&
				poCondition.Operator != ConditionOperatorEnum.dcoThisYear &&
				poCondition.Operator != ConditionOperatorEnum.dcoLastYear &&
				poCondition.Operator != ConditionOperatorEnum.dcoNextYear &&
				poCondition.Operator != ConditionOperatorEnum.dcoNull &&
				poCondition.Operator != ConditionOperatorEnum.dcoNotNull &&
				!pbSkipEmptyValueCheck && !pbIsValueSet)
			{
				modErrorHandling.RaiseError(
					modErrorNumbers.ERR_NO_VALUE_PROVIDED_FOR_PARAMETERIZED_FIELD,
					"CMySQLConditionBuilder:ValidateFieldValue method"
				);
			}

			return true;
		}

		/// <summary>
		/// Overload that fixes the error mode to ThrowException and is the one every builder in
		/// this class calls.
		/// </summary>
		private bool ValidateFieldValue(Condition poCondition, bool pbIsValueSet, bool pbSkipEmptyValueCheck)
		{
			return ValidateFieldValue(poCondition, pbIsValueSet, pbSkipEmptyValueCheck, ErrorModeEnum.ThrowException);
		}

		/// <summary>
		/// Shorter overload that keeps the empty-value check on and uses ThrowException as the
		/// error mode.
		/// </summary>
		private bool ValidateFieldValue(Condition poCondition, bool pbIsValueSet)
		{
			return ValidateFieldValue(poCondition, pbIsValueSet, false, ErrorModeEnum.ThrowException);
		}

		/// <summary>
		/// Maps an operator to the English phrase placed in error 8303 messages; an operator with
		/// no case here yields an empty phrase.
		/// </summary>
		private string GetComparisonOperatorString(ConditionOperatorEnum peOperator)
		{
			string sOperatorString = string.Empty;

			switch (peOperator)
			{
				case ConditionOperatorEnum.dcoEqualto:
					sOperatorString = "equals";
					break;
				case ConditionOperatorEnum.dconotequalto:
					sOperatorString = "not equal to";
					break;
				case ConditionOperatorEnum.dcoLessThan:
					sOperatorString = "less than";
					break;
				case ConditionOperatorEnum.dcoGreaterThan:
					sOperatorString = "greater than";
					break;
				case ConditionOperatorEnum.dcoLessThanEqualTo:
					sOperatorString = "less than equal to";
					break;
				case ConditionOperatorEnum.dcoGreaterThanEqualTo:
					sOperatorString = "greater than equal to";
					break;
				case ConditionOperatorEnum.dcoBeginsWith:
					sOperatorString = "begins with";
					break;
				case ConditionOperatorEnum.dcoEndsWith:
					sOperatorString = "ends with";
					break;
				case ConditionOperatorEnum.dcoContains:
					sOperatorString = "contains";
					break;
				case ConditionOperatorEnum.dcoDoesNotBeginWith:
					sOperatorString = "does not begin with";
					break;
				case ConditionOperatorEnum.dcoDoesNotEndWith:
					sOperatorString = "does not end with";
					break;
				case ConditionOperatorEnum.dcoDoesNotContain:
					sOperatorString = "does not contain";
					break;
				case ConditionOperatorEnum.dcoContainsSimilar:
					sOperatorString = "contains similar";
					break;
				case ConditionOperatorEnum.dcoNull:
					sOperatorString = "null";
					break;
				case ConditionOperatorEnum.dcoNotNull:
					sOperatorString = "not null";
					break;
				case ConditionOperatorEnum.dcoYesterday:
					sOperatorString = "yesterday";
					break;
				case ConditionOperatorEnum.dcoToday:
					sOperatorString = "today";
					break;
				case ConditionOperatorEnum.dcoTomorrow:
					sOperatorString = "tomorrow";
					break;
				case ConditionOperatorEnum.dcoNextSevenDays:
					sOperatorString = "next seven days";
					break;
				case ConditionOperatorEnum.dcoLastSevenDays:
					sOperatorString = "last seven days";
					break;
				case ConditionOperatorEnum.dcoNextWeek:
					sOperatorString = "next week";
					break;
				case ConditionOperatorEnum.dcoLastWeek:
					sOperatorString = "last week";
					break;
				case ConditionOperatorEnum.dcoThisWeek:
					sOperatorString = "this week";
					break;
				case ConditionOperatorEnum.dcoThisMonth:
					sOperatorString = "this month";
					break;
				case ConditionOperatorEnum.dcoLastMonth:
					sOperatorString = "last month";
					break;
				case ConditionOperatorEnum.dcoNextMonth:
					sOperatorString = "next month";
					break;
				case ConditionOperatorEnum.dcoThisYear:
					sOperatorString = "this year";
					break;
				case ConditionOperatorEnum.dcoLastYear:
					sOperatorString = "last year";
					break;
				case ConditionOperatorEnum.dcoNextYear:
					sOperatorString = "next year";
					break;
				case ConditionOperatorEnum.dcoOn:
					sOperatorString = "on";
					break;
				case ConditionOperatorEnum.dcoOnOrBefore:
					sOperatorString = "on or before";
					break;
				case ConditionOperatorEnum.dcoOnOrAfter:
					sOperatorString = "on or after";
					break;
				case ConditionOperatorEnum.dcoLastXHours:
					sOperatorString = "last X hours";
					break;
				case ConditionOperatorEnum.dcoNextXHours:
					sOperatorString = "next X hours";
					break;				
				case ConditionOperatorEnum.dcoLastXDays:
					sOperatorString = "last X days";
					break;
				case ConditionOperatorEnum.dcoNextXDays:
					sOperatorString = "next X days";
					break;
				case ConditionOperatorEnum.dcoLastXWeeks:
					sOperatorString = "last X weeks";
					break;
				case ConditionOperatorEnum.dcoNextXWeeks:
					sOperatorString = "next X weeks";
					break;
				case ConditionOperatorEnum.dcoLastXMonths:
					sOperatorString = "last X months";
					break;
				case ConditionOperatorEnum.dcoNextXMonths:
					sOperatorString = "next X months";
					break;
				case ConditionOperatorEnum.dcoLastXYears:
					sOperatorString = "last X years";
					break;
				case ConditionOperatorEnum.dcoNextXYears:
					sOperatorString = "next X years";
					break;
				case ConditionOperatorEnum.dcoBefore:
					sOperatorString = "before";
					break;
				case ConditionOperatorEnum.dcoAfter:
					sOperatorString = "after";
					break;
				case ConditionOperatorEnum.dcoIn:
					sOperatorString = "in";
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXDays:
					sOperatorString = "on or before X days";
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXWeeks:
					sOperatorString = "on or before X weeks";
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXMonths:
					sOperatorString = "on or before X months";
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXYears:
					sOperatorString = "on or before X years";
					break;
				case ConditionOperatorEnum.dcoOnOrBeforeXHours:
					sOperatorString = "on or before X hours";
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXDays:
					sOperatorString = "on or after X days";
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXWeeks:
					sOperatorString = "on or after X weeks";
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXMonths:
					sOperatorString = "on or after X months";
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXYears:
					sOperatorString = "on or after X years";
					break;
				case ConditionOperatorEnum.dcoOnOrAfterXHours:
					sOperatorString = "on or after X hours";
					break;
			}

			return sOperatorString;
		}

	}


}
