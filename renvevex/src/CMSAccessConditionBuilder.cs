/*
 * Builds one SQL condition string from a tree of stored filter conditions. It acts as the tree's
 * visitor and assembles fragments on a string stack. ToStringHashCode copies its arguments into
 * fields, pushes a bottom marker and starts the walk. VisitEnter pushes an open marker for each
 * non-empty group, Visit pushes one predicate per leaf, and VisitLeave pops back to the marker and
 * joins the popped text with AND or OR inside parentheses. Visit picks a builder by field type;
 * each builder takes the value from the condition or the parameter set and formats it through the
 * persistence adaptor. Alias, context and stack are instance fields, so one instance builds one
 * clause at a time.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using dmsHelper;
using renvevex;
namespace renvevex
{
    /// <summary>
    /// Stateful visitor whose callbacks only make sense during a ToStringHashCode call, which
    /// resets the alias fields and reads the result off the stack afterwards. The stack order
    /// relies on Accept calling VisitEnter before a group's children and VisitLeave after them,
    /// with Visit called once per leaf in between.
    /// </summary>
    public class CMSAccessConditionBuilder : dmsHelper.IVisitor
    {
		#region private constants
		/// <summary>
		/// Week length used when stepping to week boundaries and when sizing the next-week,
		/// last-week, this-week and X-weeks ranges in the date builders.
		/// </summary>
		const int NUMBER_OF_DAYS_IN_WEEK = 7;
		const int BLOCK_SIZE = 50;
        /// <summary>
        /// Bottom-of-stack marker pushed before the walk. Finding it directly beneath the result
        /// proves the walk reduced to exactly one fragment, and VisitLeave also stops popping when
        /// it meets it.
        /// </summary>
        const string START_TOKEN = "$";
        /// <summary>
        /// Serves both as the group marker pushed by VisitEnter and as the opening text of every
        /// joined group. VisitLeave stops popping at any entry equal to it, so a leaf predicate
        /// that was exactly this string would be taken for a marker.
        /// </summary>
        const string OPEN_EXPRESSION = " (";
        /// <summary>
        /// Closing text appended by VisitLeave; its trailing space keeps a finished group from
        /// running straight into the next AND or OR.
        /// </summary>
        const string CLOSE_EXPRESSION = ") ";
        #endregion

        #region private variables
        /// <summary>
        /// Persistence context for the current call. Its adaptor turns strings, numbers, dates,
        /// times and booleans into SQL literals, and it is cast to IDB to reach the schema's entity
        /// list. It is cleared when ToStringHashCode finishes.
        /// </summary>
        private IPersistContext moPersistCtx;
        private IComposite moCriteria;
        /// <summary>
        /// Named parameter set. For user-defined condition values the condition's value is the key
        /// into this set, and a key that is missing is treated as a parameter with a null value.
        /// </summary>
        private CParameters moParameters;
        /// <summary>
        /// Entity whose attributes are searched by schema name to find each condition's field, and
        /// in column-to-column comparisons to find the right-hand column as well.
        /// </summary>
        private CEntity moPrimaryEntity;
        /// <summary>
        /// True when the alias argument was empty or numeric. Every leaf then resolves its field on
        /// the primary entity, and the alias is derived from the schema name of the entity that
        /// owns the field. One criteria tree can therefore refer to columns of several entities,
        /// each with its own prefix.
        /// </summary>
        private bool mbAlwaysSetAlias = false;
        /// <summary>
        /// Prefix written in front of every column as alias.[column]. It stays fixed for the whole
        /// call in literal-alias mode and is rebuilt per entity in counter mode.
        /// </summary>
        private string msAlias = string.Empty;
        /// <summary>
        /// Entity ID whose schema name is currently in the alias. Visit compares against it, so
        /// consecutive leaves on the same entity skip the schema lookup and keep the existing
        /// prefix.
        /// </summary>
        private int mlLastSetAliasID = 0;
        /// <summary>
        /// Counter text appended to derived aliases in counter mode. With an alias argument of 2
        /// and an owning entity whose schema name is Task, the prefix becomes Task2.
        /// </summary>
        private string msCtr = string.Empty;
        /// <summary>
        /// Holds markers and finished fragments during one walk. Push and Pop below are its only
        /// users, and every fragment a callback produces passes through it.
        /// </summary>
        private Stack<string> maStack;

        #endregion

        /// <summary>
        /// The stack is created once here and reused by every ToStringHashCode call made on this
        /// instance.
        /// </summary>
        public CMSAccessConditionBuilder()
        {
            maStack = new Stack<string>();
        }

        /// <summary>
        /// Every leaf predicate, group marker and finished group goes onto the shared stack through
        /// this wrapper.
        /// </summary>
        private void Push(string psValue)
        {
            maStack.Push(psValue);
         }

        /// <summary>
        /// Stack&lt;T&gt;.Pop throws InvalidOperationException on an empty stack. Every pop in
        /// VisitLeave and ToStringHashCode therefore depends on the markers being present beneath
        /// the fragments it expects.
        /// </summary>
        private string Pop()
        {
             return maStack.Pop();
        }

        /// <summary>
        /// Returns the finished condition, or an empty string when the criteria are null, when
        /// Accept reports false, or when the entry under the result is not the bottom marker. The
        /// arguments are copied into fields because the visitor callbacks receive only the node and
        /// must read context, parameters and entity from the instance.
        /// </summary>
        public string ToStringHashCode(IPersistContext poPersistCtx, IComposite poCriteria, CParameters poParameters, CEntity poPrimaryEntity, string psAlias)
        {
            string strResult = string.Empty;
            string strTopElement = string.Empty;

            // A null tree yields an empty string before any field is touched, so the previous
            // call's state stays in place.
            if (poCriteria == null)
            {
                return strResult;
            }
            this.moPersistCtx = poPersistCtx;
            this.moCriteria = poCriteria;
            this.moParameters = poParameters;
            this.moPrimaryEntity = poPrimaryEntity;
            double dParsedValue = 0;
            // Counter mode is chosen when the alias is null, empty or parses as a number under the
            // current culture. With NumberStyles.Number, text such as 2 or 1,000 parses and is
            // treated as a counter. A table alias such as d1 does not parse and is used literally.
            this.mbAlwaysSetAlias = (double.TryParse(psAlias, NumberStyles.Number, CultureInfo.CurrentCulture.NumberFormat, out dParsedValue) == true) || string.IsNullOrEmpty(psAlias);

            if (this.mbAlwaysSetAlias)
            {
                // Zeroing the last entity ID makes the first leaf rebuild the alias, as long as
                // that leaf's field has an entity ID other than zero.
                this.mlLastSetAliasID = 0;
                this.msAlias = string.Empty;
                // The numeric alias text is kept as the suffix for every derived alias, while the
                // alias itself starts empty until the first leaf fills it.
                this.msCtr = psAlias;
            }
            else
            {
                // In literal mode Visit never rebuilds the alias, because the rebuild is gated on
                // counter mode. The given alias prefixes every column, and the last ID stored here
                // is not consulted.
                this.mlLastSetAliasID = poPrimaryEntity.OID;
                this.msAlias = psAlias;
                this.msCtr = string.Empty;
            }

            // Marks the stack bottom so the check after the walk can tell whether exactly one
            // top-level fragment was produced.
            Push(START_TOKEN);

            // After a balanced walk the stack holds the bottom marker with the root group's text
            // on top. Take a root group with leaves a and b joined by AND. The marker, the open
            // marker, a and b are pushed in that order. VisitLeave pops b, a and the open marker
            // and pushes ( a AND b ). The two pops here then yield that text and the marker.
            if (poCriteria.Accept(this) == true)
            {
                //Get top element
                strResult = Pop();
                strTopElement = (maStack.Count > 0) ? Pop() : string.Empty;
                // Any other entry beneath the result means the walk did not reduce to one
                // fragment, and the popped text is replaced by an empty string.
                if (strTopElement != START_TOKEN)
                {
                    strResult = string.Empty;
                }
            }

            // References to the context, criteria and entity are dropped so the instance does not
            // hold them between calls. The parameter set and alias fields keep their values until
            // the next call overwrites them.
            this.moPersistCtx = null;
            this.moCriteria = null;
            this.moPrimaryEntity = null;

            return strResult;
        }

        #region IVisitor implementation
        /// <summary>
        /// Builds the predicate for one leaf and pushes it. It returns false only when the field
        /// cannot be found on the primary entity and the error call returns. Every other path
        /// pushes exactly one entry, possibly empty, and returns true.
        /// </summary>
        public bool Visit(ILeaf poLeaf)
        {
            IField moField = null;
            string msReturnClause = string.Empty;
            DBFieldTypeEnum moFieldType = DBFieldTypeEnum.ftUnknown;
            CEntity moEntity = null;


            // The cast assumes every leaf in the tree is a Condition; any other ILeaf type throws
            // InvalidCastException here.
            Condition moCondition = (Condition)poLeaf;

            // AttributeType is compared as an integer with the attribute member of
            // ConditionFieldEnum. When it matches, or in counter mode, the real field type comes
            // from the schema. Otherwise the same member is read directly as a DBFieldTypeEnum in
            // the else branch.
            if ((int)moCondition.AttributeType == (int)ConditionFieldEnum.dcfAttribute || this.mbAlwaysSetAlias == true)
            {
                moField = this.moPrimaryEntity.Attributes.GetAttributeBySchemaName(moCondition.AttributeName);
                if (moField == null)
                {
                    // An unknown schema name raises error 8302 with the name as detail, and no
                    // entry is pushed for this leaf.
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_UNREGISTERED_ATTRIBUTE, "CMSAccessConditionBuilder:IVisitor_Visit", moCondition.AttributeName);
                    return false;
                }
                // The schema's field type decides which builder runs below, unless the value names
                // another attribute.
                moFieldType = moField.FieldType;

            }
            else
            {
                // Without a schema lookup moField stays null, which is why the alias rebuild below
                // is restricted to counter mode.
                moFieldType = moCondition.AttributeType;
            }

            // Runs only in counter mode, and only when this leaf's field sits on a different
            // entity from the one last named. moField is non-null here, because counter mode
            // always takes the lookup branch above.
            if (this.mbAlwaysSetAlias && this.mlLastSetAliasID != moField.EntityID)
            {
                moEntity = ((IDB)moPersistCtx).Schema.Entities.Item(moField.EntityID.ToString());
                // Entities with a negative type code take their name from the helper's
                // virtual-entity mapping instead of the raw schema name. Zero and positive codes
                // use the schema name as stored.
                if (moEntity.EntityTypeCode < 0)
                {
                    this.msAlias = moddmsHelper.GetVirtualEntitySchemaName(moEntity.SchemaName);
                }
                else
                {
                    this.msAlias = moEntity.SchemaName;
                }
                // Appends the counter text. With schema name Task and counter 3 the prefix becomes
                // Task3; with an empty counter it stays Task.
                this.msAlias = this.msAlias + this.msCtr;
                // Remembering the entity lets the next leaf on the same entity reuse this prefix
                // without another schema lookup.
                this.mlLastSetAliasID = moField.EntityID;
            }


            // A value that names another attribute takes precedence over the field type, so every
            // column-to-column comparison goes through the same builder whatever the column's
            // type.
            if (moCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtAttribute)
            {
                msReturnClause = GetAttributeCondition(moCondition);
            }
            else if (moFieldType == DBFieldTypeEnum.ftLargeText)
            {
                // Large and small text share one builder. The flag switches equality and
                // inequality to LIKE and NOT LIKE and leaves IN without a clause for large text.
                msReturnClause = GetStringCondition(moCondition, true);
            }
            else if (moFieldType == DBFieldTypeEnum.ftSmallText)
            {
                msReturnClause = GetStringCondition(moCondition, false);
            }
            else if (moFieldType == DBFieldTypeEnum.ftCurrency)
            {
                msReturnClause = GetDecimalCondition(moCondition, false);
            }
            else if (moFieldType == DBFieldTypeEnum.ftDouble)
            {
                msReturnClause = GetDecimalCondition(moCondition, true);
            }
            else if (moFieldType == DBFieldTypeEnum.ftInteger ||
                   moFieldType == DBFieldTypeEnum.ftIdentity ||
                   moFieldType == DBFieldTypeEnum.ftLookup ||
                   moFieldType == DBFieldTypeEnum.ftOwner ||
                   moFieldType == DBFieldTypeEnum.ftCreator ||
                   moFieldType == DBFieldTypeEnum.ftEditor ||
                   moFieldType == DBFieldTypeEnum.ftEnumerator)
            {
                // Every integer-backed type, including identity, lookups, owner, creator, editor
                // and enumerators, is compared as a plain integer column with the same operator
                // set.
                msReturnClause = GetIntegerCondition(moCondition);
            }
            else if (moFieldType == DBFieldTypeEnum.ftDateTime)
            {
                // Date-time, date and time each have their own builder. They format bounds with
                // DBDateTime, mostly DBDate, or DBTime respectively, and they treat equality
                // differently.
                msReturnClause = GetDateTimeCondition(moCondition, false);
            }
            else if (moFieldType == DBFieldTypeEnum.ftDate)
            {
                msReturnClause = GetDateCondition(moCondition, false);
            }
            else if (moFieldType == DBFieldTypeEnum.ftTime)
            {
                msReturnClause = GetTimeCondition(moCondition, false);
            }
            else if (moFieldType == DBFieldTypeEnum.ftYesNo)
            {
                // Yes/no fields accept only equality and inequality; the builder parses text,
                // numbers and booleans into one boolean before formatting.
                msReturnClause = GetBooleanCondition(moCondition);
            }
            else if (moFieldType == DBFieldTypeEnum.ftPicklist)
            {
                msReturnClause = GetPickListCondition(moCondition);
            }
            else if (moFieldType == DBFieldTypeEnum.ftBitMask)
            {
                // Bitmask fields map null to zero and test single flags through a division
                // expression.
                msReturnClause = GetBitMaskCondition(moCondition);
            }

            // A field type that matches no branch leaves the clause empty. The empty string is
            // still pushed, so the stack keeps one entry per leaf.
            Push(msReturnClause);
            return true;
        }

        /// <summary>
        /// Pushes the group marker only when the group has child groups or conditions, and returns
        /// that as the continue flag. An empty group pushes nothing and leaves the stack unchanged.
        /// </summary>
        public bool VisitEnter(IComposite poComposite)
        {
            bool bContinue = false;

            ConditionExpression moConditionExpress = (ConditionExpression)poComposite;

            if (moConditionExpress.ConditionExpressions.Count > 0 || moConditionExpress.Conditions.Count > 0)
            {
                Push(OPEN_EXPRESSION);
                bContinue = true;
            }

            return bContinue;
        }

        /// <summary>
        /// Collapses one group. It pops fragments until it pops a marker, joins them in their
        /// original push order with the group's operator, and pushes the wrapped result. The marker
        /// itself is consumed and not pushed back.
        /// </summary>
        public bool VisitLeave(IComposite poComposite)
        {           
            string sResult = string.Empty;
            string sLogicalOp = string.Empty;
            string sCondition = string.Empty;
            ConditionExpression moConditionExpress = (ConditionExpression)poComposite;
            // Operators other than AND and OR leave the separator empty, so fragments would be
            // concatenated with nothing between them.
            if (moConditionExpress.LogicalOperator == LogicalOperatorEnum.dloAnd)
            {
                sLogicalOp = " AND ";
            }
            else if (moConditionExpress.LogicalOperator == LogicalOperatorEnum.dloOr)
            {
                sLogicalOp = " OR ";
            }

            // The loop ends on the first marker popped, whether a group marker or the bottom
            // marker, so it never pops below the bottom marker.
            sCondition = Pop();
            while(sCondition != OPEN_EXPRESSION && sCondition != START_TOKEN)
            {
                // While the result is still empty, the popped entry replaces it; an empty fragment
                // adds nothing, wherever it stands.
                if (string.IsNullOrEmpty(sResult))
                {
                    sResult = sCondition;
                }
                else if (!string.IsNullOrEmpty(sCondition))
                {
                    // Prepending restores push order. With a, b and c pushed under OR, the pops
                    // give c, then b OR c, then a OR b OR c.
                    sResult = sCondition + sLogicalOp + sResult;
                }
                sCondition = Pop();
            }

            // A group that produced no text pushes nothing, so the parent group sees no entry for
            // it.
            if(sResult.Length != 0)
            {
                // The wrapped result has the form  ( a AND b ) , with the marker's leading space
                // and the closing space around it, ready to be joined again by the parent group.
                sResult = OPEN_EXPRESSION + sResult + CLOSE_EXPRESSION;
                Push(sResult);
            }
            return true;
        }
        #endregion

        #region Private functions

        #region Get data type specific Where clause

        /// <summary>
        /// Builds a comparison between two columns for the six relational operators. The left side
        /// is always the condition's column under the current alias.
        /// </summary>
        private string GetAttributeCondition(Condition poCondition)
        {
            string sReturnValue = string.Empty;
            string sRHSidField = string.Empty;
            IDB moIDB = null;
            IField moValueField = null;
            string sTableName = string.Empty;

            // With no value set, the right-hand side is the condition's own column under the
            // current alias.
            if(poCondition.IsNullValue)
            {
                sRHSidField = msAlias + ".[" + poCondition.AttributeName + "] ";
            }
            else
            {
                // The value holds the schema name of the right-hand column. It is resolved on the
                // primary entity and qualified by its table name, not by the alias. With value
                // DueDate on an entity named Task, the right side is Task.[DueDate].
                moValueField = this.moPrimaryEntity.Attributes.GetAttributeBySchemaName((string)poCondition.Value);
                moIDB = (IDB)moPersistCtx;
                // Entities with a positive type code use their schema name directly; zero and
                // negative codes go through the virtual-entity helper.
                if (moIDB.Schema.Entities.Item(moValueField.EntityID.ToString()).EntityTypeCode > 0)
                {
                    sTableName = moIDB.Schema.Entities.Item(moValueField.EntityID.ToString()).SchemaName;
                }
                else
                {
                    sTableName = moddmsHelper.GetVirtualEntitySchemaName(moIDB.Schema.Entities.Item(moValueField.EntityID.ToString()).SchemaName);
                }
                sRHSidField = sTableName + ".[" + System.Convert.ToString(poCondition.Value) + "] ";
            }

            ConditionOperatorEnum lcOperator = poCondition.Operator;
            // The operator text is chosen from the six relational operators. For example,
            // greater-than on column Start gives alias.[Start] > Task.[DueDate].
            if (lcOperator == ConditionOperatorEnum.dcoEqualto)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] = " + sRHSidField;
            }
            else if (lcOperator == ConditionOperatorEnum.dconotequalto)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <> " + sRHSidField;
            }
            else if (lcOperator == ConditionOperatorEnum.dcoGreaterThan)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] > " + sRHSidField;
            }
            else if (lcOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sRHSidField;
            }
            else if (lcOperator == ConditionOperatorEnum.dcoLessThan)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] < " + sRHSidField;
            }
            else if (lcOperator == ConditionOperatorEnum.dcoLessThanEqualTo)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sRHSidField;
            }
            else
            {
                // Any other operator raises error 8303 with its readable name and the column. An
                // empty string is returned if the error call comes back.
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetAttributeCondition method",
                    this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
            }
            return sReturnValue;
        }

        /// <summary>
        /// Builds a predicate for a bitmask column. Null and not-null are written as the mask being
        /// zero or non-zero instead of SQL NULL tests.
        /// </summary>
        private string GetBitMaskCondition(Condition poCondition)
        {
            CParameter moParameter = null;
            string sValue = string.Empty;
            string sReturnValue = string.Empty;

            // Null and not-null operators need no value, so the lookup and validation are skipped
            // for them.
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull && poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
            {
                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
                {
                    // The condition's value is the parameter key. A missing key becomes a
                    // parameter with a null value, which validation then rejects for operators
                    // that need a value.
                    if (this.moParameters.Exist(System.Convert.ToString(poCondition.Value)))
                    {
                        moParameter = this.moParameters.Item(System.Convert.ToString(poCondition.Value));
                    }
                    else
                    {
                        moParameter = new CParameter();
                        moParameter.Value = null;
                    }
                    // Raises error 8304 when the parameter has no value and the operator is not
                    // one of the value-free operators listed in ValidateFieldValue.
                    this.ValidateFieldValue(poCondition, !(moParameter.IsNullValue));

                    if (moParameter.IsNullValue)
                    {
                        sValue = "0";
                    }
                    else
                    {
                        sValue = System.Convert.ToString(moParameter.Value);
                    }
                }
                else
                {
                    if (poCondition.IsNullValue)
                    {
                        sValue = "0";
                    }
                    else
                    {
                        sValue = System.Convert.ToString(poCondition.Value);
                    }
                }
            }

            // The operand for the clauses below comes from the value read above, reduced by
            // GetNumberList to a comma list of integers. Text such as 1, 4, x becomes 1,4, and a
            // null value becomes 0.
            if (string.IsNullOrEmpty(sValue))
            {
                sValue = "0";
            }
            else
            {
                sValue = GetNumberList(sValue);
            }

            ConditionOperatorEnum lcOperator = poCondition.Operator;
            if (lcOperator == ConditionOperatorEnum.dcoNull)
            {
                // Null is expressed as the mask being exactly zero, and not-null as any non-zero
                // mask.
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] = 0 ";
            }
            else if (lcOperator == ConditionOperatorEnum.dcoNotNull)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <> 0 ";
            }
            else if (lcOperator == ConditionOperatorEnum.dcoEqualto)
            {
                // Equality compares the whole mask with the operand, so all flags must match, not
                // just one of them.
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] = " + sValue;
            }
            else if (lcOperator == ConditionOperatorEnum.dconotequalto)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <> " + sValue;
            }
            else if (lcOperator == ConditionOperatorEnum.dcoContains)
            {
                // The text expresses integer division of the mask by the flag value followed by an
                // odd test. When the value is a single power of two, this checks whether that
                // flag's bit is set. Mask 13 divided by flag 4 gives 3, which is odd, so flag 4
                // counts as contained; flag 2 gives 6, which is even, so it does not.
                sReturnValue = "(" + this.msAlias + ".[" + poCondition.AttributeName + "]\\" + sValue + ") mod 2 = 1 ";
            }
            else if (lcOperator == ConditionOperatorEnum.dcoDoesNotContain)
            {
                // Same division test with an even result, so the clause holds when the flag's bit
                // is clear.
                sReturnValue = "(" + this.msAlias + ".[" + poCondition.AttributeName + "]\\" + sValue + ") mod 2 = 0 ";
            }
            else if (lcOperator == ConditionOperatorEnum.dcoIn)
            {
                // The filtered list goes inside IN, matching masks equal to one of the listed
                // whole values.
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IN (" + sValue + ")";
            }
            else
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetDecimalCondition method",
                    this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
            }
            return sReturnValue;
        }

        /// <summary>
        /// Builds a predicate for a picklist column. Values are compared in a pipe-delimited form.
        /// The tail of the method adds explicit NULL tests, so an empty string and a NULL column
        /// are handled together.
        /// </summary>
        private string GetPickListCondition(Condition poCondition)
        {
            CParameter moParameter = null;         
            string sValue = string.Empty;
            string sReturnValue = string.Empty;
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull && poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
            {
                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
                {
                    // Parameter lookup works as in the other builders: a missing key becomes a
                    // null parameter that validation rejects for value-bearing operators.
                    if (this.moParameters.Exist(System.Convert.ToString(poCondition.Value)))
                    {
                        moParameter = this.moParameters.Item(System.Convert.ToString(poCondition.Value));
                    }
                    else
                    {
                        moParameter = new CParameter();
                        moParameter.Value = null;
                    }
                    this.ValidateFieldValue(poCondition, !(moParameter.IsNullValue));
                     

                    if (moParameter.IsNullValue)
                    {
                        sValue = null;
                    }
                    else
                    {
                        sValue = System.Convert.ToString(moParameter.Value);
                        // Semicolons become pipes and the whole value is wrapped in pipes, so a;b
                        // turns into |a|b|. The clauses below compare against that form.
                        sValue = sValue.Replace(";", "|");
                        sValue = "|" + sValue + "|";
                    }
                }
                else
                {
                    if (poCondition.IsNullValue)
                    {
                        // A literal null becomes an empty string here, while a missing parameter
                        // above becomes null. The tail of the method treats both as empty through
                        // string.IsNullOrEmpty.
                        sValue = string.Empty;
                    }
                    else
                    {
                        sValue = System.Convert.ToString(poCondition.Value).Replace(";", "|");
                        // A literal value gets the same conversion as a parameter value, so a
                        // single item x is compared as |x|.
                        sValue = "|" + sValue + "|";
                    }
                }
            }

            ConditionOperatorEnum lcOperator = poCondition.Operator;
            if (lcOperator == ConditionOperatorEnum.dcoNull)
            {
                // Null means the column is either an empty string or NULL, so both are tested.
                // Not-null requires the column to be neither.
                sReturnValue = "(" + this.msAlias + ".[" + poCondition.AttributeName + "] = " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255) +
                    " OR " + this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL) ";
            }
            else if (lcOperator == ConditionOperatorEnum.dcoNotNull)
            {
                sReturnValue = "(" + this.msAlias + ".[" + poCondition.AttributeName + "] <> " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255) +
                    " AND " + this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL) ";
            }
            else if (lcOperator == ConditionOperatorEnum.dcoBeginsWith)
            {
                // Pattern operators add the wildcard to the piped value: begins-with on |a| uses
                // |a|%, and ends-with uses %|a|.
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] LIKE " + moPersistCtx.Adaptor().DBStringW(sValue + "%", false, 255);
            }
            else if (lcOperator == ConditionOperatorEnum.dcoDoesNotBeginWith)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW(sValue + "%", false, 255);
            }
            else if (lcOperator == ConditionOperatorEnum.dcoEndsWith)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue, false, 255);
            }
            else if (lcOperator == ConditionOperatorEnum.dcoDoesNotEndWith)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue, false, 255);
            }
            else if (lcOperator == ConditionOperatorEnum.dcoContains)
            {
                // With an empty value, contains becomes LIKE against an empty literal, which the
                // tail then widens with IS NULL.
                if (sValue.Length != 0)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue + "%", false, 255);
                }
                else
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] LIKE " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255);
                }
            }
            else if (lcOperator == ConditionOperatorEnum.dcoDoesNotContain)
            {
                if (sValue.Length != 0)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue + "%", false, 255);
                }
                else
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255);
                }
            }
            else if (lcOperator == ConditionOperatorEnum.dcoEqualto)
            {
                // Equality compares against the piped value literally, so |a|b| matches only a
                // column holding exactly that sequence.
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] = " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
            }
            else if (lcOperator == ConditionOperatorEnum.dconotequalto)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <> " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
            }
            else
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetPickListCondition method",
                    this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
            }

            ConditionOperatorEnum lcOperator2 = poCondition.Operator;
            // Positive operators with an empty value are widened with OR IS NULL, so a NULL column
            // matches the same way an empty one does.
            if ((lcOperator2 == ConditionOperatorEnum.dcoEqualto || lcOperator2 == ConditionOperatorEnum.dcoBeginsWith || lcOperator2 == ConditionOperatorEnum.dcoEndsWith || lcOperator2 == ConditionOperatorEnum.dcoContains))
            {
                if (string.IsNullOrEmpty(sValue))
                {
                    sReturnValue = "(" + sReturnValue + " OR " + this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL)";
                }
            }
            else if ((lcOperator2 == ConditionOperatorEnum.dconotequalto || lcOperator2 == ConditionOperatorEnum.dcoDoesNotBeginWith || lcOperator2 == ConditionOperatorEnum.dcoDoesNotEndWith || lcOperator2 == ConditionOperatorEnum.dcoDoesNotContain))
            {
                // Negative operators with an empty value also require IS NOT NULL. With a real
                // value they are widened with OR IS NULL, so a NULL column passes the negative
                // test. Not-equal to |a| gives (alias.[col] <> literal OR alias.[col] IS NULL).
                if (string.IsNullOrEmpty(sValue))
                {
                    sReturnValue = "(" + sReturnValue + " AND " + this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL)";
                }
                else
                {
                    sReturnValue = "(" + sReturnValue + " OR " + this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL)";
                }
            }
            return sReturnValue;
        }

        /// <summary>
        /// Builds a predicate for a text column. Pattern operators add % on one or both sides of
        /// the value before DBStringW turns it into a literal. The value's own characters are
        /// passed through unchanged, so any % or _ they contain also acts as a pattern character.
        /// </summary>
        private string GetStringCondition(Condition poCondition, bool pbIsLargeText)
        {
            CParameter moParameter = null;
            string sValue = string.Empty;
            string sReturnValue = string.Empty;
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull && poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
            {
                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
                {
                    // User-defined values are looked up by key. A missing key becomes a null
                    // parameter, which ValidateFieldValue rejects for operators that need a value,
                    // and which otherwise reads as an empty string.
                    if (this.moParameters.Exist(System.Convert.ToString(poCondition.Value)))
                    {                        
                        moParameter = this.moParameters.Item(System.Convert.ToString(poCondition.Value));
                    }
                    else
                    {
                        moParameter = new CParameter();
                        moParameter.Value = null;
                    }
                    this.ValidateFieldValue(poCondition, !(moParameter.IsNullValue));

                    if (moParameter.IsNullValue)
                    {
                        sValue = string.Empty;
                    }
                    else
                    {
                        sValue = System.Convert.ToString(moParameter.Value);
                    }
                }
                else
                {
                    // A literal null reads as an empty string, so begins-with, for example,
                    // matches against the pattern % alone.
                    if (poCondition.IsNullValue)
                    {
                        sValue = string.Empty;
                    }
                    else
                    {
                        sValue = System.Convert.ToString(poCondition.Value);
                    }
                }                
            }

            ConditionOperatorEnum lcOperator = poCondition.Operator;
            if (lcOperator == ConditionOperatorEnum.dcoNull)
            {
                // Null operators never read the value, since the lookup block above is skipped for
                // them.
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
            }
            else if (lcOperator == ConditionOperatorEnum.dcoNotNull)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
            }
            else if (lcOperator == ConditionOperatorEnum.dcoBeginsWith)
            {
                // Begins-with appends a wildcard. Value abc gives the pattern abc%, ends-with
                // gives %abc, and contains gives %abc%.
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] LIKE " + moPersistCtx.Adaptor().DBStringW(sValue + "%", false, 255);
            }
            else if (lcOperator == ConditionOperatorEnum.dcoDoesNotBeginWith)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW(sValue + "%", false, 255);
            }
            else if (lcOperator == ConditionOperatorEnum.dcoEndsWith)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue, false, 255);
            }
            else if (lcOperator == ConditionOperatorEnum.dcoDoesNotEndWith)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue, false, 255);
            }
            else if (lcOperator == ConditionOperatorEnum.dcoContains)
            {
                // An empty value makes contains compare LIKE against an empty literal rather than
                // a lone wildcard.
                if (sValue.Length != 0)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue + "%", false, 255);
                }
                else
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] LIKE " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255);
                }
            }
            else if (lcOperator == ConditionOperatorEnum.dcoDoesNotContain)
            {
                if (sValue.Length != 0)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + sValue + "%", false, 255);
                }
                else
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW(string.Empty, false, 255);
                }
            }
            else if (lcOperator == ConditionOperatorEnum.dcoEqualto)
            {
                // For large text, equality and inequality use LIKE and NOT LIKE with the bare
                // value instead of = and <>.
                if (pbIsLargeText)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] LIKE " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
                }
                else
                {
                    // Small text uses ordinary equality, so comparison rules such as case
                    // sensitivity are those of the column in the database.
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] = " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
                }
            }
            else if (lcOperator == ConditionOperatorEnum.dconotequalto)
            {
                if (pbIsLargeText)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
                }
                else
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <> " + moPersistCtx.Adaptor().DBStringW(sValue, false, 255);
                }
            }
            else if (lcOperator == ConditionOperatorEnum.dcoIn)
            {
                // The whole value becomes one literal inside the parentheses, so IN here matches a
                // single string. Large text with IN leaves the clause empty and raises no error.
                if (!pbIsLargeText)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IN (" + moPersistCtx.Adaptor().DBStringW(sValue, false, 255) + ")";
                }
            }
            else
            {
                // Operators outside the text set, such as the date periods, raise error 8303.
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetStringCondition method",
                    this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
            }
            return sReturnValue;
        }

        /// <summary>
        /// Builds a predicate for currency or double columns. The value is converted to decimal or
        /// double, rendered with the current culture's ToString and passed through DBNumber. The
        /// text NULL in sValue marks a missing value and switches to null-test clauses.
        /// </summary>
        private string GetDecimalCondition(Condition poCondition, bool pbIsDoubleValue)
        {
            CParameter moParameter = null;
            string sValue = string.Empty;
            string sReturnValue = string.Empty;

            // Null and not-null skip this block, so sValue stays empty for them rather than
            // becoming the NULL marker.
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull && poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
            {
                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
                {
                    if (this.moParameters.Exist(System.Convert.ToString(poCondition.Value)))
                    {
                        moParameter = this.moParameters.Item(System.Convert.ToString(poCondition.Value));
                    }
                    else
                    {
                        moParameter = new CParameter();
                        moParameter.Value = null;
                    }
                    this.ValidateFieldValue(poCondition, !(moParameter.IsNullValue));                    

                    if (moParameter.IsNullValue)
                    {
                        // A missing parameter turns into the NULL marker instead of a literal,
                        // which routes the operator into IS NULL or IS NOT NULL below.
                        sValue = "NULL";
                    }
                    else if (pbIsDoubleValue)
                    {
                        sValue = moPersistCtx.Adaptor().DBNumber(System.Convert.ToDouble(moParameter.Value).ToString());
                    }
                    else
                    {
                        sValue = moPersistCtx.Adaptor().DBNumber(System.Convert.ToDecimal(moParameter.Value).ToString());
                    }
                }
                else
                {
                    if (poCondition.IsNullValue)
                    {
                        sValue = "NULL";
                    }
                    else if (pbIsDoubleValue)
                    {
                        sValue = moPersistCtx.Adaptor().DBNumber(System.Convert.ToDouble(poCondition.Value).ToString());
                    }
                    else
                    {
                        sValue = moPersistCtx.Adaptor().DBNumber(System.Convert.ToDecimal(poCondition.Value).ToString());
                    }
                }
            }

            // Null and not-null operators reach this branch too, because their sValue is empty and
            // not the marker.
            if (sValue != "NULL")
            {
                ConditionOperatorEnum lcOperator = poCondition.Operator;
                if (lcOperator == ConditionOperatorEnum.dcoNull)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNotNull)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                }
                else if (lcOperator == ConditionOperatorEnum.dcoEqualto)
                {
                    // A real value gives a plain relational test, for example alias.[Amount] >=
                    // 10.5 for greater-or-equal.
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] = " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dconotequalto)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <> " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLessThan)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] < " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoGreaterThan)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] > " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLessThanEqualTo)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sValue;
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetDecimalCondition method",
                        this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
                }
            }
            else
            {
                ConditionOperatorEnum lcOperator = poCondition.Operator;
                // Without a value, the inclusive operators =, <= and >= mean IS NULL, and the
                // exclusive ones <>, > and < mean IS NOT NULL. Any other operator raises error
                // 8303.
                if ((lcOperator == ConditionOperatorEnum.dcoEqualto || lcOperator == ConditionOperatorEnum.dcoLessThanEqualTo || lcOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo))
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                }
                else if ((lcOperator == ConditionOperatorEnum.dconotequalto || lcOperator == ConditionOperatorEnum.dcoGreaterThan || lcOperator == ConditionOperatorEnum.dcoLessThan))
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetDecimalCondition method",
                        this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
                }
            }

            return sReturnValue;
        }

        /// <summary>
        /// Builds a predicate for integer-backed columns, adding IN and NOT IN for the list
        /// operators. The NULL marker works as in the decimal builder.
        /// </summary>
        private string GetIntegerCondition(Condition poCondition)
        {
            CParameter moParameter = null;
            string sValue = string.Empty;
            string sReturnValue = string.Empty;

            if (poCondition.Operator != ConditionOperatorEnum.dcoNull && poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
            {
                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
                {
                    if (this.moParameters.Exist(System.Convert.ToString(poCondition.Value)))
                    {
                        moParameter = this.moParameters.Item(System.Convert.ToString(poCondition.Value));
                    }
                    else
                    {
                        moParameter = new CParameter();
                        moParameter.Value = null;
                    }
                    this.ValidateFieldValue(poCondition, !(moParameter.IsNullValue));
                    

                    if (moParameter.IsNullValue)
                    {
                        // A missing parameter becomes the NULL marker, so the operator maps to a
                        // null test below.
                        sValue = "NULL";
                    }
                    else
                    {
                        // A parameter value is always converted to a single Int32, so list
                        // operators with a parameter get one number inside IN.
                        sValue = System.Convert.ToInt32(moParameter.Value).ToString();
                    }
                }
                else
                {
                    if (poCondition.IsNullValue)
                    {
                        // A literal null under IN becomes 0, giving IN (0), while every other
                        // operator gets the NULL marker.
                        sValue = (poCondition.Operator == ConditionOperatorEnum.dcoIn) ? "0" : "NULL";
                    }
                    else
                    {
                        // List operators run the value through GetNumberList, so 3, 5, x gives
                        // 3,5. Other operators convert it with Convert.ToInt32, which throws on
                        // text that is not a 32-bit integer.
                        sValue = (poCondition.Operator == ConditionOperatorEnum.dcoIn || poCondition.Operator == ConditionOperatorEnum.dcoDoesNotContain || poCondition.Operator == ConditionOperatorEnum.dcoContains) ? GetNumberList(System.Convert.ToString(poCondition.Value)) : System.Convert.ToInt32(poCondition.Value).ToString();
                    }
                }
            }

            if (sValue != "NULL")
            {
                ConditionOperatorEnum lcOperator = poCondition.Operator;
                if (lcOperator == ConditionOperatorEnum.dcoNull)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNotNull)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                }
                else if (lcOperator == ConditionOperatorEnum.dcoEqualto)
                {
                    // Single-value comparisons write the integer straight into the text, for
                    // example alias.[OwnerId] = 42.
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] = " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dconotequalto)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <> " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLessThan)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] < " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoGreaterThan)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] > " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLessThanEqualTo)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sValue;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoContains || lcOperator == ConditionOperatorEnum.dcoIn)
                {
                    // Contains and IN both produce IN with the filtered list, so value 3,5 gives
                    // alias.[col] IN (3,5).
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IN (" + sValue + ")";
                }
                else if (lcOperator == ConditionOperatorEnum.dcoDoesNotContain)
                {
                    // Does-not-contain produces NOT IN with the same filtered list.
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT IN  (" + sValue + ")";
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetIntegerCondition method",
                        this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
                }
            }
            else
            {
                ConditionOperatorEnum lcOperator = poCondition.Operator;
                // Without a value, the operators map to null tests as in the decimal builder: =,
                // <= and >= give IS NULL, and <>, > and < give IS NOT NULL.
                if ((lcOperator == ConditionOperatorEnum.dcoEqualto || lcOperator == ConditionOperatorEnum.dcoLessThanEqualTo || lcOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo))
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                }
                else if ((lcOperator == ConditionOperatorEnum.dconotequalto || lcOperator == ConditionOperatorEnum.dcoGreaterThan || lcOperator == ConditionOperatorEnum.dcoLessThan))
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetIntegerCondition method",
                        this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
                }
            }

            return sReturnValue;

        }

        /// <summary>
        /// Builds a predicate for date-time columns. Fixed and relative periods become BETWEEN
        /// ranges computed from the local clock, and full-day ranges run from midnight to 23:59:59.
        /// Comparisons against a given value parse it with DateTime.Parse under the current
        /// culture. sTemp carries either the count for the X operators or the date text.
        /// </summary>
        private string GetDateTimeCondition(Condition poCondition, bool pbConvertToUTC)
        {
            CParameter moParameter = null;
            string sTemp = string.Empty;
            // Both bounds start from the OLE automation zero date and are overwritten by every
            // branch that uses them.
            DateTime dtDateTimeLower = DateTime.FromOADate(0);
            DateTime dtDateTimeUpper = DateTime.FromOADate(0);
            string sLower = string.Empty;
            string sUpper = string.Empty;
            string sReturnValue = string.Empty;

            // Null and not-null skip the value, so fixed periods and null tests work even when the
            // condition carries no value.
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull && poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
            {
                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
                {
                    if (this.moParameters.Exist(System.Convert.ToString(poCondition.Value)))
                    {
                        moParameter = this.moParameters.Item(System.Convert.ToString(poCondition.Value));
                    }
                    else
                    {
                        moParameter = new CParameter();
                        moParameter.Value = null;
                    }
                    this.ValidateFieldValue(poCondition, !(moParameter.IsNullValue));
                    
                    if (moParameter.IsNullValue)
                    {
                        // A missing value becomes 0, which the X operators read as a count of
                        // zero.
                        sTemp = "0";
                    }
                    else
                    {
                        sTemp = System.Convert.ToString(moParameter.Value);
                    }

                }
                else
                {
                    if (poCondition.IsNullValue)
                    {
                        sTemp = "0";
                    }
                    else
                    {
                        // A literal value is kept as text here and only parsed by the branch that
                        // needs it, as a count or as a date.
                        sTemp = System.Convert.ToString(poCondition.Value);
                    }
                }
            }

            ConditionOperatorEnum lcOperator = poCondition.Operator; ;
            // Null tests are handled first because they need neither a value nor a computed range.
            if (lcOperator == ConditionOperatorEnum.dcoNotNull)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
            }
            else if (lcOperator == ConditionOperatorEnum.dcoNull)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
            }
            else
            {
                // Relative periods below are computed from DateTime.Now or DateTime.Today. The
                // same stored condition therefore yields different bounds on different days.
                if (lcOperator == ConditionOperatorEnum.dcoYesterday)
                {
                    dtDateTimeLower = DateTime.Now.Date.AddDays(-1);
                    // 60 * 60 * 24 - 1 is 86399 seconds, one day minus a second. The range ends at
                    // 23:59:59 of the same day and covers the whole day.
                    dtDateTimeUpper = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoToday)
                {
                    // Today runs from this midnight to 23:59:59 tonight.
                    dtDateTimeLower = DateTime.Now.Date;
                    dtDateTimeUpper = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoTomorrow)
                {
                    // Tomorrow starts at the next midnight and also spans 86399 seconds.
                    dtDateTimeLower = DateTime.Now.Date;
                    dtDateTimeLower = dtDateTimeLower.AddDays(1);
                    dtDateTimeUpper = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextSevenDays)
                {
                    // Next seven days starts tomorrow at midnight and ends seven days later minus
                    // a second. On day D the range is D+1 00:00:00 to D+7 23:59:59.
                    dtDateTimeLower = DateTime.Today;
                    dtDateTimeLower = dtDateTimeLower.AddDays(1);
                    dtDateTimeUpper = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastSevenDays)
                {
                    // Last seven days runs from midnight seven days back to the current moment, so
                    // it covers seven whole days plus today so far.
                    dtDateTimeUpper = DateTime.Now;
                    dtDateTimeLower = dtDateTimeUpper.Date.AddDays(-NUMBER_OF_DAYS_IN_WEEK);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextWeek)
                {
                    dtDateTimeLower = DateTime.Today;
                    // Moves to the start of next week using the culture's first day; DayOfWeek
                    // counts Sunday as 0. With Sunday as the first day and today a Wednesday (3),
                    // 7 - (3 - 0) adds 4 days and lands on next Sunday. The upper bound then adds
                    // 6 days and 86399 seconds, ending on Saturday at 23:59:59.
                    dtDateTimeLower = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK - (((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));
                    dtDateTimeUpper = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK - 1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastWeek)
                {
                    dtDateTimeUpper = DateTime.Today;
                    // 7 - (7 + DayOfWeek) reduces to -DayOfWeek. That steps back to the most
                    // recent Sunday, or stays on today if it is Sunday, without reading the
                    // culture. That Sunday's 23:59:59 is the upper bound, and midnight of the
                    // Monday six days earlier is the lower. On a Wednesday, last week is the
                    // Monday-to-Sunday span ending three days ago.
                    dtDateTimeUpper = dtDateTimeUpper.AddDays(NUMBER_OF_DAYS_IN_WEEK - (NUMBER_OF_DAYS_IN_WEEK + (int)DateTime.Today.DayOfWeek));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(60 * 60 * 24 - 1);
                    dtDateTimeLower = dtDateTimeUpper.Date.AddDays(-1 * (NUMBER_OF_DAYS_IN_WEEK - 1));
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoThisWeek)
                {
                    dtDateTimeLower = DateTime.Today;
                    // Steps back to the culture's first day of this week. With Sunday first and
                    // today a Wednesday, it moves back 3 days to Sunday, and the range ends on
                    // Saturday at 23:59:59.
                    dtDateTimeLower = dtDateTimeLower.AddDays(-1 * (((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));
                    dtDateTimeUpper = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK - 1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoThisMonth)
                {
                    // Months are anchored on day 1. Adding a month and taking off one second gives
                    // the last day at 23:59:59, whatever the month's length.
                    dtDateTimeLower = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddMonths(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastMonth)
                {
                    // AddMonths crosses year boundaries, so in January last month starts on the
                    // first day of December of the previous year.
                    dtDateTimeLower = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
                    dtDateTimeUpper = dtDateTimeLower.AddMonths(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextMonth)
                {
                    // Next month starts on day 1 of the following month; in December that is the
                    // first day of January of the next year.
                    dtDateTimeLower = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
                    dtDateTimeUpper = dtDateTimeLower.AddMonths(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoThisYear)
                {
                    // Year ranges run from midnight on the first day of the year to one second
                    // before the next year begins.
                    dtDateTimeLower = new DateTime(DateTime.Now.Year, 1, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddYears(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastYear)
                {
                    dtDateTimeLower = new DateTime(DateTime.Now.Year - 1, 1, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddYears(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextYear)
                {
                    dtDateTimeLower = new DateTime(DateTime.Now.Year + 1, 1, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddYears(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastXDays)
                {
                    dtDateTimeUpper = DateTime.Now;
                    // Convert.ToInt32 reads the count X. Last X days runs from midnight X days
                    // back to now, so X = 3 covers the three previous days plus today so far.
                    dtDateTimeLower = dtDateTimeUpper.Date.AddDays(-1 * System.Convert.ToInt32(sTemp));
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextXDays)
                {
                    dtDateTimeLower = DateTime.Today;
                    dtDateTimeLower = dtDateTimeLower.Date.AddDays(1);
                    // Next X days starts tomorrow at midnight and ends X days later minus one
                    // second. X = 3 on day D gives D+1 00:00:00 to D+3 23:59:59.
                    dtDateTimeUpper = dtDateTimeLower.AddDays(System.Convert.ToInt32(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastXWeeks)
                {
                    dtDateTimeUpper = DateTime.Today;
                    // The upper bound is the same as last week's: the most recent Sunday at
                    // 23:59:59. The lower bound steps back 7X - 1 days from that Sunday's
                    // midnight, so X = 2 covers the two Monday-to-Sunday weeks ending then.
                    dtDateTimeUpper = dtDateTimeUpper.AddDays(NUMBER_OF_DAYS_IN_WEEK - (NUMBER_OF_DAYS_IN_WEEK + (int)DateTime.Today.DayOfWeek));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(60 * 60 * 24 - 1);
                    dtDateTimeLower = dtDateTimeUpper.Date.AddDays(-NUMBER_OF_DAYS_IN_WEEK * int.Parse(sTemp) + 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextXWeeks)
                {
                    dtDateTimeLower = DateTime.Today;
                    // Next X weeks starts where next week starts and runs 7X days minus a second.
                    // With Sunday as the first day, X = 2 covers two Sunday-to-Saturday weeks.
                    // int.Parse throws on text that is not an integer.
                    dtDateTimeLower = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK - (((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));
                    dtDateTimeUpper = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastXMonths)
                {
                    // Last X months ends at the end of the previous month. With X = 3 the range
                    // starts on the first day of the month three months back and ends one second
                    // before the current month begins, so the current month is excluded.
                    dtDateTimeLower = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-int.Parse(sTemp));
                    dtDateTimeUpper = dtDateTimeLower.AddMonths(int.Parse(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextXMonths)
                {
                    // Next X months starts on the first day of next month and covers X whole
                    // months, so the current month is excluded here too.
                    dtDateTimeLower = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
                    dtDateTimeUpper = dtDateTimeLower.AddMonths(int.Parse(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastXYears)
                {
                    // Last X years covers the X whole calendar years before the current one. X = 2
                    // spans the two previous years and ends one second before the current year
                    // begins.
                    dtDateTimeLower = new DateTime((DateTime.Today.Year - (System.Convert.ToInt32(sTemp))), 1, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddYears(System.Convert.ToInt32(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextXYears)
                {
                    // Next X years starts at the beginning of next year and covers X whole years.
                    dtDateTimeLower = new DateTime(DateTime.Today.Year + 1, 1, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddYears(System.Convert.ToInt32(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastXHours)
                {
                    dtDateTimeUpper = DateTime.Now;
                    // Hour ranges use the exact current moment, not midnight. Last X hours spans
                    // from X hours ago to now.
                    dtDateTimeLower = dtDateTimeUpper.AddHours(-1 * System.Convert.ToInt32(sTemp)); ;
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextXHours)
                {
                    dtDateTimeLower = DateTime.Now;
                    // Next X hours spans from now to X hours ahead, both bounds carrying the
                    // current minutes and seconds.
                    dtDateTimeUpper = dtDateTimeLower.AddHours(System.Convert.ToInt32(sTemp));
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoBefore || lcOperator == ConditionOperatorEnum.dcoLessThan)
                {
                    // Before and less-than compare strictly against the parsed moment, which is
                    // midnight when the text has no time part, so that day itself is excluded.
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] < " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoAfter || lcOperator == ConditionOperatorEnum.dcoGreaterThan)
                {
                    // After and greater-than compare strictly too. For a date without a time, the
                    // day itself matches from one tick past midnight on.
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] > " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOn || lcOperator == ConditionOperatorEnum.dcoEqualto)
                {
                    // On and equal-to cover the 86399 seconds from the parsed moment. A date
                    // without a time gives that whole day, while a value with a time starts the
                    // range at that time.
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    dtDateTimeUpper = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBefore || lcOperator == ConditionOperatorEnum.dcoLessThanEqualTo)
                {
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    // For a date without a time, on or before moves the bound to 23:59:59 of that
                    // day, so rows later that same day still match.
                    dtDateTimeLower = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBeforeXDays)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddDays(-1 * System.Convert.ToInt32(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    dtDateTimeLower = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBeforeXWeeks)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = DateTime.Today.AddDays(-1 * NUMBER_OF_DAYS_IN_WEEK * int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    dtDateTimeLower = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBeforeXMonths)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddMonths(-1 * int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    dtDateTimeLower = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBeforeXYears)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddYears(-1 * int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    dtDateTimeLower = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBeforeXHours)
                {
                    dtDateTimeLower = DateTime.Now;
                    // On or before X hours compares with the moment exactly X hours before now.
                    dtDateTimeLower = dtDateTimeLower.AddHours(-1 * int.Parse(sTemp));
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfterXDays)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddDays(int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfterXWeeks)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfterXMonths)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddMonths(int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfterXYears)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddYears(int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfterXHours)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddHours(int.Parse(sTemp));
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfter || lcOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo)
                {
                    // On or after compares with >= against the parsed moment, so for a date
                    // without a time the whole day is included.
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dconotequalto)
                {
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    // Not-equal excludes the same full-day range that on and equal-to select,
                    // using NOT BETWEEN.
                    dtDateTimeUpper = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] NOT BETWEEN " + sLower + " AND " + sUpper;
                }
                else
                {
                    // Operators not handled here, such as begins-with, raise error 8303 and leave
                    // the clause empty.
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetDateTimeCondition method",
                    this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
                }
            }

            return sReturnValue;
        }

        /// <summary>
        /// Builds a predicate for date-only columns. Ranges are computed as in the date-time
        /// builder, but most bounds are formatted with DBDate. On, equal-to and not-equal compare
        /// against a single date with = and &lt;&gt; rather than a one-day range.
        /// </summary>
        private string GetDateCondition(Condition poCondition, bool pbConvertToUTC)
        {
            CParameter moParameter = null;
            string sTemp = string.Empty;
            DateTime dtDateTimeLower = DateTime.FromOADate(0);
            DateTime dtDateTimeUpper = DateTime.FromOADate(0);
            string sLower = string.Empty;
            string sUpper = string.Empty;
            string sReturnValue = string.Empty;

            // Value lookup and validation follow the same rules as in the date-time builder: a
            // missing value becomes 0 and the null tests skip it.
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull && poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
            {
                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
                {
                    if (this.moParameters.Exist(System.Convert.ToString(poCondition.Value)))
                    {
                        moParameter = this.moParameters.Item(System.Convert.ToString(poCondition.Value));
                    }
                    else
                    {
                        moParameter = new CParameter();
                        moParameter.Value = null;
                    }
                    this.ValidateFieldValue(poCondition, !(moParameter.IsNullValue));                    

                    if (moParameter.IsNullValue)
                    {
                        sTemp = "0";
                    }
                    else
                    {
                        sTemp = System.Convert.ToString(moParameter.Value);
                    }
                }
                else
                {
                    if (poCondition.IsNullValue)
                    {
                        sTemp = "0";
                    }
                    else
                    {
                        sTemp = System.Convert.ToString(poCondition.Value);
                    }
                }
            }

            ConditionOperatorEnum lcOperator = poCondition.Operator;
            if (lcOperator == ConditionOperatorEnum.dcoNotNull)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
            }
            else if (lcOperator == ConditionOperatorEnum.dcoNull)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
            }
            else
            {
                if (lcOperator == ConditionOperatorEnum.dcoYesterday)
                {
                    // Yesterday, today and tomorrow format their bounds with DBDateTime, unlike
                    // most other ranges in this builder.
                    dtDateTimeLower = DateTime.Now.Date.AddDays(-1);
                    dtDateTimeUpper = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoToday)
                {
                    dtDateTimeLower = DateTime.Now.Date;
                    dtDateTimeUpper = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoTomorrow)
                {
                    dtDateTimeLower = DateTime.Now.Date;
                    dtDateTimeLower = dtDateTimeLower.AddDays(1);
                    dtDateTimeUpper = dtDateTimeLower.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextSevenDays)
                {
                    dtDateTimeLower = DateTime.Today;
                    dtDateTimeLower = dtDateTimeLower.AddDays(1);
                    dtDateTimeUpper = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    // From next seven days on, bounds go through DBDate, so the adaptor decides
                    // how their time parts are written.
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastSevenDays)
                {
                    dtDateTimeUpper = DateTime.Now;
                    dtDateTimeLower = dtDateTimeUpper.Date.AddDays(-NUMBER_OF_DAYS_IN_WEEK);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);                    
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextWeek)
                {
                    dtDateTimeLower = DateTime.Today;
                    dtDateTimeLower = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK - (((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));
                    dtDateTimeUpper = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK - 1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(60 * 60 * 24 - 1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastWeek)
                {
                    dtDateTimeUpper = DateTime.Today;
                    dtDateTimeUpper = dtDateTimeUpper.AddDays(NUMBER_OF_DAYS_IN_WEEK - (NUMBER_OF_DAYS_IN_WEEK + (int)DateTime.Today.DayOfWeek));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(60 * 60 * 24 - 1);
                    dtDateTimeLower = dtDateTimeUpper.Date.AddDays(-1 * (NUMBER_OF_DAYS_IN_WEEK - 1));
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoThisWeek)
                {
                    dtDateTimeUpper = DateTime.Now;
                    // This week here is anchored on Monday regardless of culture. On a Wednesday
                    // (3) it moves back 2 days to Monday, and on a Sunday back 6 days, and the
                    // range runs seven days minus a second. The bounds keep the current time of
                    // day because they start from DateTime.Now.
                    dtDateTimeLower = dtDateTimeUpper.AddDays(-1 * (((int)DateTime.Now.DayOfWeek + NUMBER_OF_DAYS_IN_WEEK - 1) % NUMBER_OF_DAYS_IN_WEEK));
                    dtDateTimeUpper = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);                    
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoThisMonth)
                {
                    dtDateTimeUpper = DateTime.Now;
                    // Stepping back Day - 1 days from today reaches day 1 of the current month at
                    // midnight. The upper bound is one month later minus a
                    // second.
                    dtDateTimeLower = dtDateTimeUpper.Date.AddDays(1 - DateTime.Now.Day);
                    dtDateTimeUpper = dtDateTimeLower.AddMonths(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastMonth)
                {
                    // Last month, next month and the year ranges are computed as in the date-time
                    // builder and differ only in using DBDate.
                    dtDateTimeLower = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
                    dtDateTimeUpper = dtDateTimeLower.AddMonths(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextMonth)
                {
                    dtDateTimeLower = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
                    dtDateTimeUpper = dtDateTimeLower.AddMonths(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoThisYear)
                {
                    dtDateTimeLower = new DateTime(DateTime.Now.Year, 1, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddYears(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastYear)
                {
                    dtDateTimeLower = new DateTime(DateTime.Now.Year - 1, 1, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddYears(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextYear)
                {
                    dtDateTimeLower = new DateTime(DateTime.Now.Year + 1, 1, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddYears(1);
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastXDays)
                {
                    dtDateTimeUpper = DateTime.Now;
                    // Last X days passes the current moment as the upper bound, formatted with
                    // DBDate like the lower one.
                    dtDateTimeLower = dtDateTimeUpper.Date.AddDays(-1 * System.Convert.ToInt32(sTemp));
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextXDays)
                {
                    dtDateTimeLower = DateTime.Today;
                    dtDateTimeLower = dtDateTimeLower.Date.AddDays(1);                    
                    dtDateTimeUpper = dtDateTimeLower.AddDays(System.Convert.ToInt32(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastXWeeks)
                {
                    dtDateTimeUpper = DateTime.Today;
                    dtDateTimeUpper = dtDateTimeUpper.AddDays(NUMBER_OF_DAYS_IN_WEEK - (NUMBER_OF_DAYS_IN_WEEK + (int)DateTime.Today.DayOfWeek));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(60 * 60 * 24 - 1);
                    // Last X weeks uses the same Sunday-anchored upper bound and 7X - 1 day span
                    // as in the date-time builder.
                    dtDateTimeLower = dtDateTimeUpper.Date.AddDays(-NUMBER_OF_DAYS_IN_WEEK * int.Parse(sTemp) + 1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextXWeeks)
                {
                    dtDateTimeLower = DateTime.Today;
                    dtDateTimeLower = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK - (((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));
                    dtDateTimeUpper = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastXMonths)
                {
                    // Last X months excludes the current month, exactly as in the date-time
                    // builder.
                    dtDateTimeLower = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-int.Parse(sTemp));
                    dtDateTimeUpper = dtDateTimeLower.AddMonths(int.Parse(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextXMonths)
                {
                    dtDateTimeLower = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1);
                    dtDateTimeUpper = dtDateTimeLower.AddMonths(int.Parse(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastXYears)
                {
                    dtDateTimeLower = new DateTime((DateTime.Today.Year - (System.Convert.ToInt32(sTemp))), 1, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddYears(System.Convert.ToInt32(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextXYears)
                {
                    dtDateTimeLower = new DateTime(DateTime.Today.Year + 1, 1, 1);
                    dtDateTimeUpper = dtDateTimeLower.AddYears(System.Convert.ToInt32(sTemp));
                    dtDateTimeUpper = dtDateTimeUpper.AddSeconds(-1);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDate(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoBefore || lcOperator == ConditionOperatorEnum.dcoLessThan)
                {
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    // Before compares strictly against the date literal, so the given day itself
                    // is excluded.
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] < " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoAfter || lcOperator == ConditionOperatorEnum.dcoGreaterThan)
                {
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] > " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOn || lcOperator == ConditionOperatorEnum.dcoEqualto)
                {
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    // Equal-to and on compare the column with a single date literal, instead of
                    // the one-day range used for date-time columns.
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] = " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBefore || lcOperator == ConditionOperatorEnum.dcoLessThanEqualTo)
                {
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);                    
                    // On or before is a plain <= on the date literal, with no end-of-day
                    // adjustment.
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfter || lcOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo)
                {
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    // On or after is a plain >= on the date literal, so the given day is included.
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBeforeXDays)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddDays(-1 * int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBeforeXWeeks)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddDays(-1 * NUMBER_OF_DAYS_IN_WEEK * int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBeforeXMonths)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddMonths(-1 * int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrBeforeXYears)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddYears(-1 * int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfterXDays)
                {
                    dtDateTimeLower = DateTime.Today;
                    dtDateTimeLower = dtDateTimeLower.AddDays(System.Convert.ToInt32(sTemp));
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfterXWeeks)
                {
                    dtDateTimeLower = DateTime.Today;
                    dtDateTimeLower = dtDateTimeLower.AddDays(NUMBER_OF_DAYS_IN_WEEK * System.Convert.ToInt32(sTemp));
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfterXMonths)
                {
                    dtDateTimeLower = DateTime.Today;
                    dtDateTimeLower = dtDateTimeLower.AddMonths(System.Convert.ToInt32(sTemp));
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoOnOrAfterXYears)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeLower = dtDateTimeLower.AddYears(int.Parse(sTemp));
                    dtDateTimeLower = dtDateTimeLower.Date;
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sLower;
                }
                else if (lcOperator == ConditionOperatorEnum.dconotequalto)
                {
                    dtDateTimeLower = DateTime.Parse(sTemp);
                    sLower = moPersistCtx.Adaptor().DBDate(dtDateTimeLower);
                    // Not-equal is a plain <> against the date literal.
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <> " + sLower;
                }
                else
                {
                    // Operators not handled here raise error 8303, and the clause stays empty if
                    // the error call returns.
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetDateCondition method",
                    this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
                }
            }

            return sReturnValue;
        }

        /// <summary>
        /// Builds a predicate for time columns. The value is converted with Convert.ToDateTime and
        /// formatted by DBTime before the operator is examined. A missing value becomes the NULL
        /// marker, which switches to null tests as in the numeric builders.
        /// </summary>
        private string GetTimeCondition(Condition poCondition, bool pbConvertToUTC)
        {
            CParameter moParameter = null;
            string sTemp = string.Empty;
            DateTime dtDateTimeLower = DateTime.FromOADate(0);
            DateTime dtDateTimeUpper = DateTime.FromOADate(0);
            string sLower = string.Empty;
            string sUpper = string.Empty;
            string sReturnValue = string.Empty;

            if (poCondition.Operator != ConditionOperatorEnum.dcoNull && poCondition.Operator != ConditionOperatorEnum.dcoNotNull)
            {
                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
                {
                    if (this.moParameters.Exist(System.Convert.ToString(poCondition.Value)))
                    {
                        moParameter = this.moParameters.Item(System.Convert.ToString(poCondition.Value));
                    }
                    else
                    {
                        moParameter = new CParameter();
                        moParameter.Value = null;
                    }
                    this.ValidateFieldValue(poCondition, !(moParameter.IsNullValue));

                    if (moParameter.IsNullValue)
                    {
                        // A missing parameter becomes the NULL marker instead of a formatted time.
                        sTemp = "NULL";
                    }
                    else
                    {
                        // Convert.ToDateTime throws on text that cannot be read as a date or time
                        // in the current culture.
                        sTemp = (poCondition.Operator == ConditionOperatorEnum.dcoLastXHours || poCondition.Operator == ConditionOperatorEnum.dcoNextXHours) ? System.Convert.ToString(moParameter.Value) : moPersistCtx.Adaptor().DBTime(System.Convert.ToDateTime(moParameter.Value));
                    }
                }
                else
                {
                    if (poCondition.IsNullValue)
                    {
                        sTemp = "NULL";
                    }
                    else
                    {
                        sTemp = (poCondition.Operator == ConditionOperatorEnum.dcoLastXHours || poCondition.Operator == ConditionOperatorEnum.dcoNextXHours) ? System.Convert.ToString(poCondition.Value) : moPersistCtx.Adaptor().DBTime(System.Convert.ToDateTime(poCondition.Value));
                    }
                }
            }

            // Null and not-null reach this branch with an empty sTemp, so they are handled before
            // any comparison.
            if (sTemp != "NULL")
            {
                ConditionOperatorEnum lcOperator = poCondition.Operator;
                if (lcOperator == ConditionOperatorEnum.dcoNull)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNotNull)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                }
                else if (lcOperator == ConditionOperatorEnum.dcoEqualto || lcOperator == ConditionOperatorEnum.dcoOn)
                {
                    // Date-style operator names are accepted as aliases: on means =, before <,
                    // after >, on or before <= and on or after >=.
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] = " + sTemp;
                }
                else if (lcOperator == ConditionOperatorEnum.dconotequalto)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <> " + sTemp;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLessThan || lcOperator == ConditionOperatorEnum.dcoBefore)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] < " + sTemp;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoGreaterThan || lcOperator == ConditionOperatorEnum.dcoAfter)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] > " + sTemp;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLessThanEqualTo || lcOperator == ConditionOperatorEnum.dcoOnOrBefore)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] <= " + sTemp;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo || lcOperator == ConditionOperatorEnum.dcoOnOrAfter)
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] >= " + sTemp;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoLastXHours)
                {
                    dtDateTimeUpper = DateTime.Now;
                    dtDateTimeLower = dtDateTimeUpper.AddHours(-1 * System.Convert.ToInt32(sTemp)); 
                    sLower = moPersistCtx.Adaptor().DBTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else if (lcOperator == ConditionOperatorEnum.dcoNextXHours)
                {
                    dtDateTimeLower = DateTime.Now;
                    dtDateTimeUpper = dtDateTimeLower.AddHours(System.Convert.ToInt32(sTemp));
                    sLower = moPersistCtx.Adaptor().DBDateTime(dtDateTimeLower);
                    sUpper = moPersistCtx.Adaptor().DBDateTime(dtDateTimeUpper);
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + sLower + " AND " + sUpper;
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetTimeCondition method",
                        this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
                }
            }
            else
            {
                ConditionOperatorEnum lcOperator = poCondition.Operator;
                // Without a value, the operators map to null tests as in the numeric builders:
                // inclusive ones give IS NULL and exclusive ones IS NOT NULL.
                if ((lcOperator == ConditionOperatorEnum.dcoEqualto || lcOperator == ConditionOperatorEnum.dcoLessThanEqualTo || lcOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo))
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                }
                else if ((lcOperator == ConditionOperatorEnum.dconotequalto || lcOperator == ConditionOperatorEnum.dcoGreaterThan || lcOperator == ConditionOperatorEnum.dcoLessThan))
                {
                    sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetTimeCondition method",
                        this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
                }
            }

            return sReturnValue;
        }

        /// <summary>
        /// Builds an equality or inequality test for a yes/no column. The value may be text, a
        /// boolean, a number or a parameter key. Only = and &lt;&gt; are supported; every other
        /// operator raises error 8303.
        /// </summary>
        private string GetBooleanCondition(Condition poCondition)
        {
            CParameter moParameter = null;
            bool sValue = false;
            string sTemp = string.Empty;
            string sReturnValue = string.Empty;

            // Unlike the other builders, every operator reads and validates the value, because no
            // null-test operators are handled here.
            if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined)
            {
                if (this.moParameters.Exist(System.Convert.ToString(poCondition.Value)))
                {
                    moParameter = this.moParameters.Item(System.Convert.ToString(poCondition.Value));
                }
                else
                {
                    moParameter = new CParameter();
                    moParameter.Value = null;
                }
                this.ValidateFieldValue(poCondition, !(moParameter.IsNullValue));

                if (moParameter.IsNullValue)
                {
                    // A missing parameter is taken as false, so equality matches columns holding
                    // the false literal.
                    sValue = false;
                }
                else
                {
                    sTemp = System.Convert.ToString(moParameter.Value);
                    // Text is lower-cased and matched against yes and no first. Anything else must
                    // be true or false in any letter case, or an integer, where 0 means false and
                    // any other integer means true; 2 gives true. Other text throws from
                    // int.Parse.
                    sTemp = sTemp.ToLower();
                    if (sTemp == "yes")
                    {
                        sValue = true;
                    }
                    else if (sTemp == "no")
                    {
                        sValue = false;
                    }
                    else
                    {
                        // When bool.TryParse fails it writes false into sValue, and the int.Parse
                        // branch of the conditional then supplies the result.
                        sValue = bool.TryParse(sTemp, out sValue) ? sValue : System.Convert.ToBoolean(int.Parse(sTemp));
                    }
                }
            }
            else
            {
                // A literal string value goes through the same text rules as a parameter.
                // Non-string values are converted with Convert.ToBoolean, and null becomes false.
                if (poCondition.Value is string)
                {
                    sTemp = System.Convert.ToString(poCondition.Value);
                    sTemp = sTemp.ToLower();
                    if (sTemp == "yes")
                    {
                        sValue = true;
                    }
                    else if (sTemp == "no")
                    {
                        sValue = false;
                    }
                    else
                    {
                        sValue = bool.TryParse(sTemp, out sValue) ? sValue : System.Convert.ToBoolean(int.Parse(sTemp));
                    }
                }
                else
                {
                    if (poCondition.IsNullValue)
                    {
                        sValue = false;
                    }
                    else
                    {
                        sValue = System.Convert.ToBoolean(poCondition.Value);
                    }
                }
            }

            // The adaptor turns the parsed boolean into the SQL literal used by both operators
            // below.
            string bt = moPersistCtx.Adaptor().DBBool(sValue);

            ConditionOperatorEnum lcOperator = poCondition.Operator;
            if (lcOperator == ConditionOperatorEnum.dcoEqualto)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "] = " + bt;
            }
            else if (lcOperator == ConditionOperatorEnum.dconotequalto)
            {
                sReturnValue = this.msAlias + ".[" + poCondition.AttributeName + "]<> " + bt;
            }
            else
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "CMSAccessConditionBuilder:GetBooleanCondition method",
                    this.GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName);
            }
            return sReturnValue;
        }
        #endregion

        /// <summary>
        /// Reduces comma-separated text to integers for an IN list. Each part is trimmed and kept
        /// only if it parses as a long under the invariant culture, then written back in invariant
        /// form. So 3, -5, x, +7 gives 3,-5,7. Null, or text with no numbers, gives an empty
        /// string, and the result holds only digits, minus signs and commas.
        /// </summary>
        private string GetNumberList(string psValue)
        {
            List<string> aNumbers = new List<string>();
            foreach (string sPart in (psValue ?? string.Empty).Split(','))
            {
                long lNumber;
                // NumberStyles.Integer allows surrounding spaces and a leading sign but no
                // thousands separators or decimals, so 1,000 arrives as two parts and 2.5 is
                // dropped.
                if (long.TryParse(sPart.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lNumber))
                {
                    aNumbers.Add(lNumber.ToString(CultureInfo.InvariantCulture));
                }
            }
            return string.Join(",", aNumbers);
        }

        /// <summary>
        /// Raises error 8304 when a value is required but missing. Fixed periods, null and not-null
        /// need no value; every other operator needs one unless the skip flag is set. The return
        /// value is true on every path that returns.
        /// </summary>
        private bool ValidateFieldValue(Condition poCondition, bool pbIsValueSet, bool pbSkipEmptyValueCheck, ErrorModeEnum peErrorMode)
        {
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
                   pbSkipEmptyValueCheck == false &&
                   pbIsValueSet == false)
            {
                // The error names only this method; which condition failed is not part of the
                // message.
                modErrorHandling.RaiseError(modErrorNumbers.ERR_NO_VALUE_PROVIDED_FOR_PARAMETERIZED_FIELD, "CMSAccessConditionBuilder:ValidateFieldValue method");
            }
            return true;
        }
	
        private bool ValidateFieldValue(Condition poCondition, bool pbIsValueSet, bool pbSkipEmptyValueCheck)
        {
            // Overload that supplies ErrorModeEnum.ThrowException for the error mode.
            return ValidateFieldValue(poCondition, pbIsValueSet, pbSkipEmptyValueCheck, ErrorModeEnum.ThrowException);
        }

        private bool ValidateFieldValue(Condition poCondition, bool pbIsValueSet)
        {
            // Shorthand used by every builder, with the empty-value check always on.
            return ValidateFieldValue(poCondition, pbIsValueSet, false, ErrorModeEnum.ThrowException);
        }

        /// <summary>
        /// Maps an operator to the readable phrase passed into error 8303's message. Any operator
        /// without a branch yields an empty string.
        /// </summary>
        private string GetComparisonOperatorString(ConditionOperatorEnum peOperator)
        {
            string lsOperator = string.Empty;
            if (peOperator == ConditionOperatorEnum.dcoEqualto)
            {
                lsOperator = "equals";
            }

            else if (peOperator == ConditionOperatorEnum.dconotequalto)
            {
                lsOperator = "not equal to";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLessThan)
            {
                lsOperator = "less than";
            }
            else if (peOperator == ConditionOperatorEnum.dcoGreaterThan)
            {
                lsOperator = "greater than";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLessThanEqualTo)
            {
                lsOperator = "less than equal to";
            }
            else if (peOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo)
            {
                lsOperator = "greater than equal to";
            }
            else if (peOperator == ConditionOperatorEnum.dcoBeginsWith)
            {
                lsOperator = "begins with";
            }
            else if (peOperator == ConditionOperatorEnum.dcoEndsWith)
            {
                lsOperator = "ends with";
            }
            else if (peOperator == ConditionOperatorEnum.dcoContains)
            {
                lsOperator = "contains";
            }
            else if (peOperator == ConditionOperatorEnum.dcoDoesNotBeginWith)
            {
                lsOperator = "does not begin with";
            }
            else if (peOperator == ConditionOperatorEnum.dcoDoesNotEndWith)
            {
                lsOperator = "does not end with";
            }
            else if (peOperator == ConditionOperatorEnum.dcoDoesNotContain)
            {
                lsOperator = "does not contain";
            }
            else if (peOperator == ConditionOperatorEnum.dcoContainsSimilar)
            {
                lsOperator = "contains similar";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNull)
            {
                lsOperator = "null";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNotNull)
            {
                lsOperator = "not null";
            }
            else if (peOperator == ConditionOperatorEnum.dcoYesterday)
            {
                lsOperator = "yesterday";
            }
            else if (peOperator == ConditionOperatorEnum.dcoToday)
            {
                lsOperator = "today";
            }
            else if (peOperator == ConditionOperatorEnum.dcoTomorrow)
            {
                lsOperator = "tomorrow";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNextSevenDays)
            {
                lsOperator = "next seven days";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLastSevenDays)
            {
                lsOperator = "last seven days";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNextWeek)
            {
                lsOperator = "next week";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLastWeek)
            {
                lsOperator = "last week";
            }
            else if (peOperator == ConditionOperatorEnum.dcoThisWeek)
            {
                lsOperator = "this week";
            }
            else if (peOperator == ConditionOperatorEnum.dcoThisMonth)
            {
                lsOperator = "this month";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLastMonth)
            {
                lsOperator = "last month";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNextMonth)
            {
                lsOperator = "next month";
            }
            else if (peOperator == ConditionOperatorEnum.dcoThisYear)
            {
                lsOperator = "this year";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLastYear)
            {
                lsOperator = "last year";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNextYear)
            {
                lsOperator = "next year";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOn)
            {
                lsOperator = "on";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrBefore)
            {
                lsOperator = "on or before";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrAfter)
            {
                lsOperator = "on or after";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLastXHours)
            {
                lsOperator = "last X hours";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNextXHours)
            {
                lsOperator = "next X hours";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLastXDays)
            {
                lsOperator = "last X days";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNextXDays)
            {
                lsOperator = "next X days";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLastXWeeks)
            {
                lsOperator = "last X weeks";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNextXWeeks)
            {
                lsOperator = "next X weeks";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLastXMonths)
            {
                lsOperator = "last X months";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNextXMonths)
            {
                lsOperator = "next X months";
            }
            else if (peOperator == ConditionOperatorEnum.dcoLastXYears)
            {
                lsOperator = "last X years";
            }
            else if (peOperator == ConditionOperatorEnum.dcoNextXYears)
            {
                lsOperator = "next X years";
            }
            else if (peOperator == ConditionOperatorEnum.dcoBefore)
            {
                lsOperator = "before";
            }
            else if (peOperator == ConditionOperatorEnum.dcoAfter)
            {
                lsOperator = "after";
            }
            else if (peOperator == ConditionOperatorEnum.dcoIn)
            {
                lsOperator = "in";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrBeforeXDays)
            {
                lsOperator = "on or before X days";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrBeforeXWeeks)
            {
                lsOperator = "on or before X weeks";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrBeforeXMonths)
            {
                lsOperator = "on or before X months";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrBeforeXYears)
            {
                lsOperator = "on or before X years";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrBeforeXHours)
            {
                lsOperator = "on or before X hours";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrAfterXDays)
            {
                lsOperator = "on or after X days";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrAfterXWeeks)
            {
                lsOperator = "on or after X weeks";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrAfterXMonths)
            {
                lsOperator = "on or after X months";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrAfterXYears)
            {
                lsOperator = "on or after X years";
            }
            else if (peOperator == ConditionOperatorEnum.dcoOnOrAfterXHours)
            {
                lsOperator = "on or after X hours";
            }

            // The phrase is used only as message detail and never becomes part of SQL.
            return lsOperator;
        }
        #endregion
    }
}
