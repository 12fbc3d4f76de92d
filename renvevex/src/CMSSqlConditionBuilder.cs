/*
 * Turns a tree of condition expressions into the text of an SQL WHERE condition by acting as the
 * visitor for that tree. ToStringHashCode stores the persistence context, parameters and primary
 * entity in fields, picks the alias mode, pushes a bottom marker onto a string stack and lets the
 * root's Accept drive VisitEnter, Visit and VisitLeave. VisitEnter pushes an opening marker for
 * each composite with children. Visit pushes one predicate per leaf, built by a helper chosen from
 * the field type. VisitLeave pops back to the marker and joins what it popped with AND or OR
 * inside parentheses, and the one fragment left above the bottom marker is the result. Because all
 * of this lives in instance fields, calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using dmsHelper;

namespace renvevex {
    /// <summary>
    /// visitor to build the Where Clause of the sql query
    /// </summary>
	internal class CMSSqlConditionBuilder : IVisitor
	{
        /// <summary>
        /// NUMBER_OF_DAYS_IN_WEEK constant signifies the number of days in a week
        /// </summary>
        private const int NUMBER_OF_DAYS_IN_WEEK = 7;
        /// <summary>
        /// BLOCK_SIZE constant signifies the number of items in the IN clause
        /// </summary>
        private const int BLOCK_SIZE = 50;
        /// <summary>
        /// STAR_TOKEN signifies the start of the subexpression marker
        /// </summary>
        private const string START_TOKEN = "$";  
        /// <summary>
        /// OPEN_EXPRESSION signifies the start of the sqlserver query block
        /// </summary>
        private const string OPEN_EXPRESSION = " (";
        /// <summary>
        /// CLOSE_EXPRESSION signifies the visitor subexpression processing is over
        /// </summary>
        private const string CLOSE_EXPRESSION = ") ";
        /// <summary>
        /// moPersistCtx holds the reference to the persistence context
        /// </summary>
        private IPersistContext moPersistCtx;
        /// <summary>
        /// moCriteria holds the reference to the criteria obtained using bloom
        /// </summary>
        private IComposite moCriteria;
        /// <summary>
        /// moParameters holds the list of parameters used in the regdocs
        /// </summary>
        private CParameters moParameters;
        /// <summary>
        /// moPrimaryEntity holds the cached primary entity used in the regdoc
        /// </summary>
        private CEntity moPrimaryEntity;
        /// <summary>
        /// mbAlwaysSetAlias determines whether to use aliases or not
        /// </summary>
        private bool mbAlwaysSetAlias = false;
        /// <summary>
        /// mlLastSetAliasID specifies what entity was last processed
        /// </summary>
        private int mlLastSetAliasID;
        /// <summary>
        /// maStack holds the reference to the stack of items in while traversing the tree
        /// </summary>
        private Stack<string> maStack;

        /// <summary>
        /// Push pushes the string pValue to the Stack
        /// </summary>
        /// <param name="psValue">the string value to be pushed on the stack</param>
        private void Push(string psValue) {
            // The stack holds only two kinds of entries: the markers START_TOKEN and
            // OPEN_EXPRESSION, and finished SQL fragments pushed by Visit and VisitLeave.
            maStack.Push(psValue);
        }

        /// <summary>
        /// Pops returns and removes the top of the stack string
        /// </summary>
        /// <returns>the string popped off the stack</returns>
        private string Pop() {
            // Stack<T>.Pop throws InvalidOperationException on an empty stack. VisitLeave can pop
            // freely because START_TOKEN always lies below a run's entries, and ToStringHashCode
            // checks Count before its second pop.
            return maStack.Pop();
        }
        /// <summary>
        /// ToStringHashCode converts the tree to the sql where clause
        /// </summary>
        /// <param name="poPersistCtx">persistence context</param>
        /// <param name="poCriteria">the root of the tree</param>
        /// <param name="poParameters">parameters corresponding to the regdocs</param>
        /// <param name="poPrimaryEntity">the cached primary entity</param>
        /// <param name="psAlias">prefix between the entity name and the attribute name</param>
        /// <returns>sql statement modeling the tree shape</returns>
        public string ToStringHashCode(
            IPersistContext poPersistCtx,
            IComposite poCriteria,
            CParameters poParameters,
            CEntity poPrimaryEntity,
            string psAlias) {
            string Result = string.Empty;            
            string TranslatedCriteria = string.Empty;

            // A null tree skips everything, and Result stays empty, so a missing criteria tree
            // yields an empty condition rather than an error.
            if (poCriteria != null) {
                // The arguments are copied into fields because the visitor callbacks receive only
                // a tree node, and every helper that builds a predicate reads these fields.
                moPersistCtx = poPersistCtx;
                moCriteria = poCriteria;
                moParameters = poParameters;
                moPrimaryEntity = poPrimaryEntity;

                //set the AlwaysSetAlias flag based on the type of 
                //concatenation to use.
                double test = 0d;

                // Alias mode: mbAlwaysSetAlias is true when psAlias is null, empty, or parses as a
                // number in the current culture. For example, psAlias "3" gives true, and "3" is
                // later appended to each entity's schema name. psAlias "T" gives false, and every
                // column is written as T.[Name].
                mbAlwaysSetAlias
                = double.TryParse(
                    psAlias,
                    NumberStyles.Number,
                    CultureInfo.CurrentCulture.NumberFormat,
                    out test)
                    || string.IsNullOrEmpty(psAlias);

                if (mbAlwaysSetAlias) {
                    // Resetting the last entity ID to 0 makes Visit compute msAlias for the first
                    // leaf whose field has a nonzero EntityID. Without the reset, an ID kept from
                    // a previous run could match that field's entity, and msAlias would stay at
                    // the empty value set below.
                    mlLastSetAliasID = 0;
                    //msAlias signifies the database
                    msAlias = string.Empty;
                    //msCtr is an obsolete condition used by the rowset, query to uniquely reference
                    //aliases as a result set
                    msCtr = psAlias;
                }
                else {
                    // In fixed-alias mode Visit never changes msAlias, because its entity check
                    // runs only when mbAlwaysSetAlias is set. poPrimaryEntity must be non-null
                    // here, since its OID is read.
                    mlLastSetAliasID = poPrimaryEntity.OID;
                    msAlias = psAlias;
                    msCtr = string.Empty;
                }

                // START_TOKEN marks the bottom of this run's entries. VisitLeave can stop there,
                // and the check below can tell whether the traversal collapsed to a single
                // fragment.
                Push(START_TOKEN);

                // Accept drives the traversal through the three visitor methods. If it returns
                // false, everything pushed is ignored and the result is an empty string.
                if (poCriteria.Accept(this)) {
                    // Trace for a root AND node holding leaves A and B: the stack runs $, " (", A,
                    // B, and VisitLeave turns it into $, " (A AND B) ". This pop takes the
                    // fragment, and the entry below must be $ for it to be kept. When no leaf
                    // produced text, VisitLeave pushes nothing, this pop takes $ itself, Temp is
                    // empty, and the result is empty.
                    TranslatedCriteria = Pop();
                    String Temp = (maStack.Count > 0) ? Pop() : string.Empty;
                    // Any other entry below the fragment means the stack did not collapse to one
                    // fragment over the marker, so the whole result is dropped rather than
                    // returning part of a condition.
                    if (Temp != START_TOKEN)
                        TranslatedCriteria = string.Empty;
                }
                else {
                    TranslatedCriteria = string.Empty;
                }
                Result = TranslatedCriteria;

                // The object references are released after each run. msAlias, msCtr and
                // moParameters keep their values until the next call assigns them again.
                moPersistCtx = null;
                moCriteria = null;
                moPrimaryEntity = null;
            }
            return Result;
        }
        /// <summary>
        /// msCtr is obsolete, used by RowSets to maintain unique aliases when they consist of
        /// full result sets
        /// </summary>
        private string msAlias = string.Empty;
        /// <summary>
        /// msCtr holds psAlias in numeric-alias mode, and Visit appends it to each entity schema
        /// name. For example, psAlias "2" and an entity named Docs give the alias Docs2. In
        /// fixed-alias mode it is empty.
        /// </summary>
        private string msCtr = string.Empty;
        /// <summary>
        /// constructor, initializes the stack variable
        /// </summary>
        public CMSSqlConditionBuilder() {            
            // One stack is created per instance and reused by every call to ToStringHashCode on
            // that instance.
            maStack = new Stack<string>();
        }
        /// <summary>
        /// Visit handles the Leaf elements
        /// </summary>
        /// <param name="poLeaf">the leaf element</param>
        /// <returns>always true</returns>
        public bool Visit(ILeaf poLeaf) {
            // Visit turns one leaf into one SQL predicate and pushes it, even when the predicate
            // is empty. VisitLeave drops empty entries later, so a leaf whose field type matches
            // no branch below leaves no trace in the result.
            IField oField = null;
            string lsCondition = string.Empty;
            DBFieldTypeEnum leFieldType = DBFieldTypeEnum.ftUnknown;
            IDB oIDB = null;
            CEntity oEntity = null;

            //Typecast ILeaf to Condition
            Condition oCondition = (Condition) poLeaf;

            // The field definition is looked up on the primary entity when the condition carries
            // no attribute type (value 0), or when alias mode needs the field's owning entity. A
            // name that is not found raises idmsERR_ATTRIBUTE_INVALID, and Visit returns false
            // without pushing anything.
            if ((int) oCondition.AttributeType == 0
                || mbAlwaysSetAlias) {
                oField = moPrimaryEntity.Attributes.GetAttributeBySchemaName(oCondition.AttributeName);
                if (oField == null) {
                    modErrorHandling.RaiseError(
                        ErrorCodes.idmsERR_ATTRIBUTE_INVALID,
                        "CMSSqlConditionBuilder:IVisitor_Visit",
                        new String[] { oCondition.AttributeName }
                        );
                    return false;
                }
                // The type from the attribute definition wins over any type stored on the
                // condition whenever the lookup ran.
                leFieldType = oField.FieldType;
            }
            else {
                // Otherwise the type stored on the condition is used and oField stays null. The
                // large-text branch below looks the field up again for that reason.
                leFieldType = oCondition.AttributeType;
            }

            // oField is non-null whenever this test reaches EntityID, because mbAlwaysSetAlias
            // forces the lookup above. The alias is recomputed only when the field's entity
            // differs from the last one used, so consecutive leaves on the same entity reuse
            // msAlias.
            if (mbAlwaysSetAlias && mlLastSetAliasID != oField.EntityID) {
                //if it's a different entity change the alias and the last set alias ID                
                oIDB = (IDB) moPersistCtx;                
                // The persistence context is cast to IDB to reach the schema, and the owning
                // entity is fetched by its ID rendered as a string.
                oEntity = oIDB.Schema.Entities.Item(oField.EntityID.ToString());

                // A negative EntityTypeCode selects the name returned by
                // GetVirtualEntitySchemaName instead of the entity's own SchemaName.
                if (oEntity.EntityTypeCode < 0) {
                    msAlias = moddmsHelper.GetVirtualEntitySchemaName(oEntity.SchemaName);
                }
                else {
                    msAlias = oEntity.SchemaName;
                }

                //attach alias counter for rowsets
                msAlias += msCtr;

                mlLastSetAliasID = oField.EntityID;
            }

            //Based on the type of attribute, call the appropriate method

            //if the value type is that of an attribute
            if (oCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtAttribute) {
                // Conditions whose value is another attribute compare two columns and bypass the
                // per-type helpers, so the field type found above plays no part on this path.
                lsCondition = GetAttributeCondition(oCondition);
            }
            else {   //if the value type is user defined, literal, or result type

                // Every other value kind is dispatched on the field type. Large text is the only
                // type with two routes: a full-text search when the field has full-text search
                // enabled, and LIKE-based string matching otherwise.
                if (leFieldType == DBFieldTypeEnum.ftLargeText) {
                    // The lookup is repeated because oField is null when the type came from the
                    // condition itself. IsFulltextSearchEnabled is read straight away, so the
                    // attribute has to exist on the primary entity.
                    oField = moPrimaryEntity.Attributes.GetAttributeBySchemaName(oCondition.AttributeName);
                    if (oField.IsFulltextSearchEnabled) {
                        oIDB = (IDB)moPersistCtx;
                        
                        // For a user-defined value, Value holds a parameter name. When that name
                        // exists in moParameters, the parameter's value becomes the search text;
                        // otherwise the condition's own value is used.
                        string AttributeValue = Convert.ToString(oCondition.Value);
                        CParameter oFullTextParameter = null;
                        if (oCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined
                            && moParameters.Exist(AttributeValue)) {
                            oFullTextParameter = moParameters.Item(AttributeValue);
                            AttributeValue = Convert.ToString(oFullTextParameter.Value);
                        }

                        // The pass-through query reads the full-text index keywords of
                        // tblDocVersions in the named database and uses string_agg to join every
                        // keyword that contains the search text with " OR ". Single quotes in the
                        // text are doubled before it is embedded. For example, the text form might
                        // yield "form OR forms OR format", which GetFullTextSearchCondition then
                        // passes to CONTAINS.
                        CPassThroughQuery poQuery = new CPassThroughQuery();
                        poQuery.SQL = "SELECT string_agg(display_term, ' OR ') FROM sys.dm_fts_index_keywords(DB_ID('" + oIDB.DBName + "'), object_id('tblDocVersions')) WHERE display_term LIKE '%" + AttributeValue.Replace("'", "''") + "%'";
                        // The context is opened just for this scalar lookup and closed again
                        // before the predicate is built.
                        moPersistCtx.Open();

                        string oValue = moPersistCtx.ExecuteScalar(poQuery, AttributeValue);

                        // The keyword list is written back to wherever the value came from, the
                        // parameter or the condition, because GetFullTextSearchCondition reads the
                        // value again from there. The original value is kept so it can be put
                        // back.
                        object oOriginalValue = (oFullTextParameter != null) ? oFullTextParameter.Value : oCondition.Value;
                        if (oFullTextParameter != null) {
                            oFullTextParameter.Value = oValue;
                        }
                        else {
                            oCondition.Value = oValue;
                        }
                        moPersistCtx.Close();

                        // The finally block restores the original value even if building the
                        // predicate fails. The parameter collection and the condition tree
                        // therefore look unchanged after this run and can be translated again.
                        try {
                            lsCondition = GetFullTextSearchCondition(oCondition);
                        }
                        finally {
                            if (oFullTextParameter != null) {
                                oFullTextParameter.Value = oOriginalValue;
                            }
                            else {
                                oCondition.Value = oOriginalValue;
                            }
                        }
                    }
                    else {
                        // Large text without full-text search goes to GetStringCondition with
                        // pbIsLargeText set. That helper uses LIKE for equals and NOT LIKE for
                        // not-equal, and produces nothing for IN.
                        lsCondition = GetStringCondition(oCondition, true);
                    }
                    oField = null;                    
                }
                else if (leFieldType == DBFieldTypeEnum.ftSmallText) {
                    // Small text uses the plain = and <> forms and is the only text route that
                    // supports IN.
                    lsCondition = GetStringCondition(oCondition, false);
                }
                else if (leFieldType == DBFieldTypeEnum.ftCurrency) {
                    lsCondition = GetDecimalCondition(oCondition, false);
                }
                else if (leFieldType == DBFieldTypeEnum.ftDouble) {
                    lsCondition = GetDecimalCondition(oCondition, true);
                }
                else if (leFieldType == DBFieldTypeEnum.ftInteger
                    || leFieldType == DBFieldTypeEnum.ftIdentity
                    || leFieldType == DBFieldTypeEnum.ftLookup
                    || leFieldType == DBFieldTypeEnum.ftOwner
                    || leFieldType == DBFieldTypeEnum.ftCreator
                    || leFieldType == DBFieldTypeEnum.ftEditor
                    || leFieldType == DBFieldTypeEnum.ftEnumerator) {
                    // All integer-like types, including identity, lookup, owner, creator, editor
                    // and enumerator, are compared as whole numbers. Lists for IN, contains and
                    // does-not-contain are parsed by ToIntegerList.
                    lsCondition = GetIntegerCondition(oCondition);
                }
                else if (leFieldType == DBFieldTypeEnum.ftDateTime) {
                    // The three date and time routes read values differently. GetDateTimeCondition
                    // expects OLE Automation date numbers, GetDateCondition parses strings with
                    // DateTime.Parse, and GetTimeCondition formats single values through DBTime.
                    lsCondition = GetDateTimeCondition(oCondition, false);
                }
                else if (leFieldType == DBFieldTypeEnum.ftDate) {
                    lsCondition = GetDateCondition(oCondition, false);
                }
                else if (leFieldType == DBFieldTypeEnum.ftTime) {
                    lsCondition = GetTimeCondition(oCondition, false);
                }
                else if (leFieldType == DBFieldTypeEnum.ftYesNo) {
                    // Yes/no fields accept only equals and not-equal. Any other operator raises
                    // the invalid-operator error inside GetBooleanCondition.
                    lsCondition = GetBooleanCondition(oCondition);
                }
                else if (leFieldType == DBFieldTypeEnum.ftPicklist) {
                    // Picklist values are matched as |-delimited text. Bitmask fields, handled
                    // next, are matched with bitwise AND.
                    lsCondition = GetPickListCondition(oCondition);
                }
                else if (leFieldType == DBFieldTypeEnum.ftBitMask) {
                    lsCondition = GetBitMaskCondition(oCondition);
                }
            }

            // The predicate is pushed even when it is empty, and VisitLeave skips empty entries,
            // so they never leave a stray AND or OR.
            Push(lsCondition);
            return true;
        }
        /// <summary>
        /// VisitEnter is called on entering a new composite node
        /// </summary>
        /// <param name="poComposite">composite node</param>
        /// <returns>true if there are sub terms</returns>
        public bool VisitEnter(IComposite poComposite) {
            // Only a composite that has nested expressions or conditions pushes OPEN_EXPRESSION
            // and returns true. An empty composite leaves the stack as it was and returns false.
            bool lbResult = false;

            ConditionExpression oConditionExpression = (ConditionExpression) poComposite;
            if (Convert.ToDouble(oConditionExpression.ConditionExpressions.Count) > 0
                 || oConditionExpression.Conditions.Count > 0) {
                // OPEN_EXPRESSION doubles as the stack marker that VisitLeave pops back to. Every
                // fragment pushed after it, up to this node's VisitLeave, belongs to this
                // composite.
                Push(OPEN_EXPRESSION);
                lbResult = true;
            }
            return lbResult;


        }
        /// <summary>
        /// VisitLeave is called when exiting a composite node
        /// </summary>
        /// <param name="poComposite">composite node</param>
        /// <returns>always true</returns>
        public bool VisitLeave(IComposite poComposite) {

            // VisitLeave folds the entries above this composite's marker into one parenthesised
            // fragment, using the node's logical operator as the separator.
            string lsValue = string.Empty;
            string lsAnd = string.Empty;

            ConditionExpression oConditionExpression = (ConditionExpression) poComposite;

            
            // The separator comes from this node's own operator, so nested composites can mix AND
            // and OR, each level in its own parentheses. Example: an AND node holding leaf A and
            // an OR node of B and C gives " (A AND  (B OR C) ) ".
            if (oConditionExpression.LogicalOperator == LogicalOperatorEnum.dloAnd) {
                lsAnd = " AND ";
            }
            else if (oConditionExpression.LogicalOperator == LogicalOperatorEnum.dloOr) {
                lsAnd = " OR ";
            }
            // Entries are popped in reverse order, so each one is prepended. For entries A, B and
            // C the loop builds C, then "B AND C", then "A AND B AND C", which keeps the original
            // left-to-right order. Empty entries are skipped, so an empty predicate never leaves a
            // dangling operator.
            string lsState = Pop();
            // The loop ends at the first marker it pops. It also stops at START_TOKEN, so it
            // cannot run past the bottom of the run. In that case START_TOKEN itself is consumed,
            // and ToStringHashCode then finds no marker below the result and discards it.
            while (lsState != OPEN_EXPRESSION && lsState != START_TOKEN) {
                if (string.IsNullOrEmpty(lsValue)) {
                    lsValue = lsState;
                }
                else if (!string.IsNullOrEmpty(lsState)) {
                    lsValue = lsState + lsAnd + lsValue;
                } 
                lsState = Pop();
            } 
            
            // When every child produced an empty predicate, nothing is pushed and the consumed
            // marker is simply gone, so the parent sees no entry at all for this composite.
            if (lsValue.Length > 0) {
                lsValue = OPEN_EXPRESSION + lsValue + CLOSE_EXPRESSION;
                Push(lsValue);
            }

            return true;

        }
        /// <summary>
        /// method to append field condition
        /// </summary>
        /// <param name="poCondition">type casted ILeaf element</param>
        /// <returns>a string that contains the condition</returns>
        private string GetAttributeCondition(Condition poCondition) {
            // Builds a column-to-column comparison in which the condition's value is the schema
            // name of a second attribute on the primary entity. Example: msAlias T, AttributeName
            // Price, Value Amount owned by entity Orders, and operator greater-than give
            // "T.[Price] > Orders.[Amount] ". Only the six plain comparison operators are
            // accepted.
            string lsCondition = string.Empty;
            string lsAttributeValue = string.Empty;
            IDB oIDB = null;
            IField oField = null;
            string lsEntityName = string.Empty;
            

            // With no value set, the right-hand side is the same column under msAlias, so the
            // column is compared with itself.
            if (poCondition.IsNullValue) {
                lsAttributeValue = msAlias + ".[" + poCondition.AttributeName + "] ";
            }
            else {
                // The second attribute is resolved on the primary entity, and its owning entity is
                // fetched from the schema by EntityID. Its prefix is that entity's schema name, or
                // the virtual-entity name for a negative type code. msCtr is not appended, unlike
                // the left side, which uses msAlias.
                oField = moPrimaryEntity.Attributes.GetAttributeBySchemaName(Convert.ToString(poCondition.Value));

                oIDB = (IDB) moPersistCtx;

                if (oIDB.Schema.Entities.Item(oField.EntityID.ToString()).EntityTypeCode < 0) {
                    lsEntityName = moddmsHelper.GetVirtualEntitySchemaName(oIDB.Schema.Entities.Item(oField.EntityID.ToString()).SchemaName);
                }
                else {
                    lsEntityName = oIDB.Schema.Entities.Item(oField.EntityID.ToString()).SchemaName;
                }

                lsAttributeValue = lsEntityName + ".[" + Convert.ToString(poCondition.Value) + "] ";
            }

            ConditionOperatorEnum operatorEnum = poCondition.Operator;
            if (operatorEnum == ConditionOperatorEnum.dcoEqualto) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] = " + lsAttributeValue;
            }
            else if (operatorEnum == ConditionOperatorEnum.dconotequalto) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <> " + lsAttributeValue;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoGreaterThan) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] > " + lsAttributeValue;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoGreaterThanEqualTo) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsAttributeValue;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLessThan) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] < " + lsAttributeValue;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLessThanEqualTo) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsAttributeValue;
            }
            else {
                // Any other operator raises idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE with the
                // operator's English words and the attribute name. If RaiseError returns, the
                // empty predicate is returned, and VisitLeave drops it.
                modErrorHandling.RaiseError(
                   ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                   "CMSSqlConditionBuilder:GetAttributeCondition method",
                   new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                   );
            }
            return lsCondition;
        }  
        /// <summary>
        /// method that builds out the expression to check user rights as stored in a bitmask type field
        /// </summary>
        /// <param name="poCondition">the leaf element, a condition with operator "in", "not in", and valueType of attribute</param>
        /// <returns>string containing the condition appended based on the user rights</returns>
        private string GetBitMaskCondition(Condition poCondition) {
            // Resolves the comparison value once, then picks the SQL form from the operator. Null
            // and not-null test the column against 0, not SQL NULL, so a bitmask with no bits set
            // counts as null.
            CParameter oParameter = null;
            string lsNumericValue = string.Empty;
            string lsCondition = string.Empty;

            //If the operator is null or not null then there is no need to get the value
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull
                && poCondition.Operator != ConditionOperatorEnum.dcoNotNull) {

                // For a user-defined value, Value names a parameter. An unknown name gets a fresh
                // parameter with a null value, which ValidateFieldValue reports as a missing
                // value, because none of the bitmask operators is exempt from that check.
                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined) {
                    //Get the parameter
                    if (moParameters.Exist(Convert.ToString(poCondition.Value))) {
                        oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
                    }
                    else {
                        oParameter = new CParameter();
                        oParameter.Value = null;
                    }
                    // Validation runs before the value is read. If RaiseError returns, a null
                    // parameter still becomes 0 below.
                    ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

                    if (oParameter.IsNullValue) {
                        lsNumericValue = "0";
                    }
                    else {
                        // ToIntegerList reparses each comma-separated item as a long, so " 4, 8"
                        // becomes "4,8", and a non-numeric item throws from long.Parse before any
                        // SQL is built.
                        lsNumericValue = ToIntegerList(Convert.ToString(oParameter.Value));
                    }
                }
                else {
                    if (poCondition.IsNullValue) {
                        lsNumericValue = "0";
                    }
                    else {
                        lsNumericValue = ToIntegerList(Convert.ToString(poCondition.Value));
                    }
                }
            }

            ConditionOperatorEnum operatorEnum = poCondition.Operator;
            if (operatorEnum == ConditionOperatorEnum.dcoNull) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] = 0 ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNotNull) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <> 0 ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoEqualto) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] = " + lsNumericValue;
            }
            else if (operatorEnum == ConditionOperatorEnum.dconotequalto) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <> " + lsNumericValue;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoContains) {
                // Contains requires every bit of the value to be set: value 6 matches a column of
                // 7 (7 & 6 = 6) but not 2 (2 & 6 = 2). Does-not-contain, next, requires none of
                // them: a column of 1 gives 1 & 6 = 0 and matches.
                lsCondition = "(" + msAlias + ".[" + poCondition.AttributeName + "] & " + lsNumericValue + ") = " + lsNumericValue;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoDoesNotContain) {
                lsCondition = "(" + msAlias + ".[" + poCondition.AttributeName + "] & " + lsNumericValue + ") = 0 ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoIn) {
                // IN takes the whole integer list, so "1,2,4" matches columns holding exactly one
                // of those values, not columns combining their bits.
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IN (" + lsNumericValue + ")";
            }
            else {
                modErrorHandling.RaiseError(
                                    ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                                    "CMSSqlConditionBuilder:GetNumericCondition method",
                                    new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                                    );
            }

            return lsCondition;

        }
        /// <summary>
        /// method that builds out the condition for a pick list type field
        /// </summary>
        /// <param name="poCondition">the leaf element, a condition with string operator and valueType user-defined or literal</param>
        /// <returns>string containing the condition appended</returns>
        private string GetPickListCondition(Condition poCondition) {
            // Picklist text stores selections between | delimiters, so a ;-separated input is
            // rewritten to that form before matching. Example: "A;B" becomes "|A|B|", and contains
            // then passes the pattern %|A|B|% to DBStringW, which matches only rows holding A and
            // B next to each other in that order.
            CParameter oParameter = null;
            string lsNumericValue = string.Empty;
            string lsCondition = string.Empty;

            //If the operator is null or not null then there is no need to get the value
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull
                && poCondition.Operator != ConditionOperatorEnum.dcoNotNull) {

                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined) {
                    //Get the parameter
                    if (moParameters.Exist(Convert.ToString(poCondition.Value))) {
                        oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
                    }
                    else {
                        oParameter = new CParameter();
                        oParameter.Value = null;
                    }
                    // A missing parameter or one with a null value still goes through validation.
                    // If RaiseError returns, the value stays empty, and that switches the
                    // NULL-handling pass at the end.
                    ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);
                    if (oParameter.IsNullValue) {
                        lsNumericValue = string.Empty;
                    }
                    else {
                        lsNumericValue = Convert.ToString(oParameter.Value);
                        lsNumericValue = lsNumericValue.Replace(";", "|");
                        lsNumericValue = "|" + lsNumericValue + "|";
                    }
                }
                else {
                    if (poCondition.IsNullValue) {
                        lsNumericValue = string.Empty;
                    }
                    else {
                        lsNumericValue = Convert.ToString(poCondition.Value).Replace(";", "|");
                        lsNumericValue = "|" + lsNumericValue + "|";
                    }
                }
            }
            ConditionOperatorEnum operatorEnum = poCondition.Operator;
            if (operatorEnum == ConditionOperatorEnum.dcoNull) {
                // Null treats an empty string and SQL NULL alike. Not-null requires the column to
                // be both different from the empty string and non-NULL.
                lsCondition 
                    = "(" + msAlias + ".[" + poCondition.AttributeName 
                    + "] = " + moPersistCtx.Adaptor().DBStringW("", false, (int)MaximumStringLengths.mlMAX_SMALLTEXT_SIZE) 
                    + " OR " + msAlias + ".[" + poCondition.AttributeName + "] IS NULL) ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNotNull) {
                lsCondition 
                    = "(" + msAlias + ".[" 
                    + poCondition.AttributeName + "] <> " 
                    + moPersistCtx.Adaptor().DBStringW("", false, (int)MaximumStringLengths.mlMAX_SMALLTEXT_SIZE)
                    + " AND " + msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL) ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoBeginsWith) {
                // Begins-with and ends-with add a single % to one side of the delimited value
                // before DBStringW formats it. For example, |A| becomes |A|% for begins-with.
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] LIKE " 
                    + moPersistCtx.Adaptor().DBStringW(lsNumericValue + "%", false, (int)MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoDoesNotBeginWith) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " 
                    + moPersistCtx.Adaptor().DBStringW(lsNumericValue + "%", false, (int)MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoEndsWith) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] LIKE " 
                    + moPersistCtx.Adaptor().DBStringW("%" + lsNumericValue, false, (int)MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoDoesNotEndWith) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + lsNumericValue, false, (int)MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoContains) {
                // With an empty value, contains compares against the adaptor's rendering of an
                // empty string rather than %%, which in SQL would match every non-NULL row. The
                // pass below then adds OR IS NULL.
                if (lsNumericValue.Length != 0) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName 
                        + "] LIKE " + moPersistCtx.Adaptor().DBStringW("%" + lsNumericValue + "%", false, (int)MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
                else {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] LIKE " 
                        + moPersistCtx.Adaptor().DBStringW("", false, (int)MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoDoesNotContain) {
                if (lsNumericValue.Length != 0) {
                    lsCondition = msAlias 
                        + ".[" + poCondition.AttributeName + "] NOT LIKE " 
                        + moPersistCtx.Adaptor().DBStringW("%" + lsNumericValue + "%", false, (int)MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
                else {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " 
                        + moPersistCtx.Adaptor().DBStringW("", false, (int)MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoEqualto) {
                // Equals compares the whole delimited string. "A;B" therefore matches only a
                // column holding exactly |A|B|, in that order.
                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] = " + moPersistCtx.Adaptor().DBStringW(lsNumericValue, false, 
                    (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
            }
            else if (operatorEnum == ConditionOperatorEnum.dconotequalto) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] <> " + moPersistCtx.Adaptor().DBStringW(lsNumericValue, 
                    false, (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
            }
            else {
                modErrorHandling.RaiseError(
                       ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                       "CMSSqlConditionBuilder:GetStringCondition method",
                       new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                       );
            }

            // The second pass adjusts NULL handling after the predicate is built. Positive
            // operators with an empty value also accept NULL columns, and negative operators with
            // an empty value also require a non-NULL column. Negative operators with a real value
            // also accept NULL columns, so a row with no selection counts as not matching |A|.
            // Null, not-null and other operators pass through unchanged.
            switch (poCondition.Operator) {
                case ConditionOperatorEnum.dcoEqualto:
                case ConditionOperatorEnum.dcoBeginsWith:
                case ConditionOperatorEnum.dcoEndsWith:
                case ConditionOperatorEnum.dcoContains:
                    if (string.IsNullOrEmpty(lsNumericValue)) {
                        lsCondition = "(" + lsCondition + " OR " + msAlias + ".[" + poCondition.AttributeName + "] IS NULL)";
                    }
                    break;
                case ConditionOperatorEnum.dconotequalto:
                case ConditionOperatorEnum.dcoDoesNotBeginWith:
                case ConditionOperatorEnum.dcoDoesNotEndWith:
                case ConditionOperatorEnum.dcoDoesNotContain:
                    if (string.IsNullOrEmpty(lsNumericValue)) {
                        lsCondition = "(" + lsCondition + " AND " + msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL)";
                    }
                    else {
                        lsCondition = "(" + lsCondition + " OR " + msAlias + ".[" + poCondition.AttributeName + "] IS NULL)";
                    }
                    break;
            }

            return lsCondition;
        } 
        /// <summary>
        /// method that builds out the condition for a string type field
        /// </summary>
        /// <param name="poCondition">the leaf element, a condition with string operator and valueType user-defined or literal</param>
        /// <param name="pbIsLargeText">flag that determines whether the value is stored as a large text field or not</param>
        /// <returns>string containing the condition appended</returns>
        private string GetStringCondition(Condition poCondition, bool pbIsLargeText) {
            // Builds predicates for text fields. Null and not-null skip reading the value. Every
            // other operator reads it from the named parameter or the literal, and a null value
            // becomes an empty string.
            CParameter oParameter = null;
            string lsStringValue = string.Empty;
            string lsCondition = string.Empty;
            //If the operator is null or not null then there is no need to get the value
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull
                && poCondition.Operator != ConditionOperatorEnum.dcoNotNull) {

                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined) {
                    //Get the parameter
                    if (moParameters.Exist(Convert.ToString(poCondition.Value))) {
                        oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
                    }
                    else {
                        oParameter = new CParameter();
                        oParameter.Value = null;
                    }
                    // An unknown parameter name becomes a null parameter, so this raises the
                    // missing-value error for every operator except null and not-null, which never
                    // reach this point.
                    ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);
                    if (oParameter.IsNullValue) {
                        lsStringValue = string.Empty;
                    }
                    else {
                        lsStringValue = Convert.ToString(oParameter.Value);
                    }
                }
                else {
                    if (poCondition.IsNullValue) {
                        lsStringValue = string.Empty;
                    }
                    else {
                        lsStringValue = Convert.ToString(poCondition.Value);
                    }
                }
            }

            ConditionOperatorEnum operatorEnum = poCondition.Operator;
            if (operatorEnum == ConditionOperatorEnum.dcoNull) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNotNull) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoBeginsWith) {
                // Begins, ends and contains build LIKE patterns by adding % to the value before
                // DBStringW formats it. Example: begins-with on abc passes abc% to the adaptor.
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] LIKE " 
                    + moPersistCtx.Adaptor().DBStringW(lsStringValue + "%", false, (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoDoesNotBeginWith) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " 
                    + moPersistCtx.Adaptor().DBStringW(lsStringValue + "%", false, (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoEndsWith) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] LIKE " 
                    + moPersistCtx.Adaptor().DBStringW("%" + lsStringValue, false, (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoDoesNotEndWith) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " 
                    + moPersistCtx.Adaptor().DBStringW("%" + lsStringValue, false, (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoContains) {
                // An empty value uses the empty string as the pattern rather than %%, which in SQL
                // would be true for every non-NULL row and turn contains into a no-op.
                if (lsStringValue.Length != 0) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName 
                        + "] LIKE " + moPersistCtx.Adaptor().DBStringW("%" + lsStringValue + "%", false, 
                        (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
                else {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] LIKE " 
                        + moPersistCtx.Adaptor().DBStringW("", false, (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoDoesNotContain) {
                if (lsStringValue.Length != 0) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName 
                        + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW("%" + lsStringValue + "%", false, 
                        (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
                else {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] NOT LIKE " 
                        + moPersistCtx.Adaptor().DBStringW("", false, (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoEqualto) {
                // With pbIsLargeText set, equals and not-equal use LIKE and NOT LIKE with no %
                // added, so the value must match the whole text. Small text uses = and <>.
                if (pbIsLargeText) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] LIKE " 
                        + moPersistCtx.Adaptor().DBStringW(lsStringValue, false, (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
                else {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] = " 
                        + moPersistCtx.Adaptor().DBStringW(lsStringValue, false, (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
            }
            else if (operatorEnum == ConditionOperatorEnum.dconotequalto) {
                if (pbIsLargeText) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName 
                        + "] NOT LIKE " + moPersistCtx.Adaptor().DBStringW(lsStringValue, false, 
                        (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
                else {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName 
                        + "] <> " + moPersistCtx.Adaptor().DBStringW(lsStringValue, false, 
                        (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE);
                }
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoIn) {
                // IN is produced only for small text. For large text lsCondition stays empty and
                // no error is raised, so VisitLeave drops the predicate and the condition has no
                // effect on the query.
                if (!pbIsLargeText) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName 
                        + "] IN (" + moPersistCtx.Adaptor().DBStringW(lsStringValue, false, 
                        (int) MaximumStringLengths.mlMAX_SMALLTEXT_SIZE) + ")";
                }
            }
            else {
                modErrorHandling.RaiseError(
                  ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                  "CMSSqlConditionBuilder:GetStringCondition method",
                  new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                );
            }

            return lsCondition;
        }
        /// <summary>
        /// method that builds out the full-text search condition for a large text field
        /// </summary>
        /// <param name="poCondition">the leaf element, a condition with string operator and valueType user-defined or literal</param>
        /// <returns>string containing the condition appended</returns>
        private string GetFullTextSearchCondition(Condition poCondition) {
            // Builds CONTAINS predicates for full-text fields. The value read here is the one
            // Visit put in place just before the call, which is the result of the keyword query.
            CParameter oParameter = null;
            string lsStringValue = string.Empty;
            string lsCondition = string.Empty;

            //If the operator is null or not null then there is no need to get the value
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull
                && poCondition.Operator != ConditionOperatorEnum.dcoNotNull) {

                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined) {
                    //Get the parameter
                    if (moParameters.Exist(Convert.ToString(poCondition.Value))) {
                        oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
                    }
                    else {
                        oParameter = new CParameter();
                        oParameter.Value = null;
                    }
                    ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);
                    if (oParameter.IsNullValue) {
                        lsStringValue = string.Empty;
                    }
                    else {
                        lsStringValue = Convert.ToString(oParameter.Value);
                    }
                }
                else {
                    if (poCondition.IsNullValue) {
                        lsStringValue = string.Empty;
                    }
                    else {
                        lsStringValue = Convert.ToString(poCondition.Value);
                    }
                }
            }

            ConditionOperatorEnum operatorEnum = poCondition.Operator;
            if (operatorEnum == ConditionOperatorEnum.dcoNull) {
                // Null and not-null use plain IS NULL tests with the msAlias prefix, while the
                // CONTAINS forms below write the column name without any alias.
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNotNull) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
            }          
            else if (operatorEnum == ConditionOperatorEnum.dcoContains) {
                // Two or more terms separated by " OR " are passed to CONTAINS as a boolean
                // expression, and a single term is wrapped in double quotes so it is searched as
                // one phrase. Example: "form OR forms" gives CONTAINS ([Body], 'form OR forms'),
                // while form alone gives CONTAINS ([Body], ' "form" '). Single quotes are doubled
                // in both forms.
                if (lsStringValue.Split(new string[] { " OR " }, StringSplitOptions.RemoveEmptyEntries).Length >= 2) {
                    lsCondition = " CONTAINS ([" + poCondition.AttributeName + "], '" + lsStringValue.Replace("'", "''") + "') ";
                }
                else {
                    lsCondition = " CONTAINS ([" + poCondition.AttributeName + "], ' \"" + lsStringValue.Replace("'", "''") + "\" ') ";
                }
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoDoesNotContain) {
                // Does-not-contain mirrors contains with NOT in front, so a row matches only when
                // none of the listed keywords is found in the column.
                if (lsStringValue.Split(new string[] { " OR " }, StringSplitOptions.RemoveEmptyEntries).Length >= 2) {
                    lsCondition = " NOT CONTAINS ([" + poCondition.AttributeName + "], '" + lsStringValue.Replace("'", "''") + "') ";
                }
                else {
                    lsCondition = " NOT CONTAINS ([" + poCondition.AttributeName + "], ' \"" + lsStringValue.Replace("'", "''") + "\" ') ";
                }
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoContainsSimilar) {
                    // Contains-similar asks CONTAINS for the inflectional forms of the value, such
                    // as plurals or other tenses, instead of the exact word.
                    lsCondition = " CONTAINS ([" + poCondition.AttributeName + "], ' FORMSOF(INFLECTIONAL, \"" + lsStringValue.Replace("'", "''") + "\") ') ";
            }
            else {
                modErrorHandling.RaiseError(
                  ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                  "CMSSqlConditionBuilder:GetFullTextSearchCondition method",
                  new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                );
            }

            return lsCondition;
        }
        /// <summary>
        /// method that builds out the condition for a decimal type field
        /// </summary>
        /// <param name="poCondition">the leaf element, a condition with decimal operator and valueType user-defined or literal</param>
        /// <param name="pbIsDoubleValue">flag that determines whether the value is stored as a double field or a currency field</param>
        /// <returns>string containing the condition appended</returns>
        private string GetDecimalCondition(Condition poCondition, bool pbIsDoubleValue) {
            // Builds predicates for currency and double fields. A missing value is represented by
            // the text NULL, and that marker sends control to the second branch, where comparisons
            // become IS NULL or IS NOT NULL.
            CParameter oParameter = null;
            string lsCurrencyValue = string.Empty;
            string lsCondition = string.Empty;

            //If the operator is null or not null then there is no need to get the value
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull
                && poCondition.Operator != ConditionOperatorEnum.dcoNotNull) {
                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined) {
                    //Get the parameter
                    if (moParameters.Exist(Convert.ToString(poCondition.Value))) {
                        oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
                    }
                    else {
                        oParameter = new CParameter();
                        oParameter.Value = null;
                    }
                    // Validation raises the missing-value error for an unknown or null parameter.
                    // If RaiseError returns, the NULL marker is still set below.
                    ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);
                    if (oParameter.IsNullValue) {
                        lsCurrencyValue = "NULL";
                    }
                    else if (pbIsDoubleValue) {
                        lsCurrencyValue = moPersistCtx.Adaptor().DBNumber(Convert.ToDouble(oParameter.Value).ToString());
                    }
                    else {
                        lsCurrencyValue = moPersistCtx.Adaptor().DBNumber(Convert.ToDecimal(oParameter.Value).ToString());
                    }
                }
                else if (poCondition.IsNullValue) {
                    lsCurrencyValue = "NULL";
                }
                else if (pbIsDoubleValue) {
                    lsCurrencyValue = moPersistCtx.Adaptor().DBNumber(Convert.ToDouble(poCondition.Value).ToString());
                }
                else {
                    lsCurrencyValue = moPersistCtx.Adaptor().DBNumber(Convert.ToDecimal(poCondition.Value).ToString());
                }
            }

            // For null and not-null no value is read, so lsCurrencyValue stays empty and this
            // branch emits IS NULL or IS NOT NULL.
            if (lsCurrencyValue != "NULL") {
                ConditionOperatorEnum operatorEnum = poCondition.Operator;
                if (operatorEnum == ConditionOperatorEnum.dcoNull) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoNotNull) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoEqualto) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] = " + lsCurrencyValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dconotequalto) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <> " + lsCurrencyValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoLessThan) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] < " + lsCurrencyValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoGreaterThan) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] > " + lsCurrencyValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoLessThanEqualTo) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsCurrencyValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoGreaterThanEqualTo) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsCurrencyValue;
                }
                else {
                    modErrorHandling.RaiseError(
                           ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                           "CMSSqlConditionBuilder:GetDecimalCondition method",
                           new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName });
                }
            }
            else {
                // With no value, operators that include equality become IS NULL, and strict or
                // not-equal comparisons become IS NOT NULL. Example: Price >= with a null
                // parameter gives "T.[Price] IS NULL ". Every other operator raises the
                // invalid-operator error.
                switch (poCondition.Operator) {
                    case ConditionOperatorEnum.dcoEqualto:
                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                        lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                        break;
                    case ConditionOperatorEnum.dconotequalto:
                    case ConditionOperatorEnum.dcoGreaterThan:
                    case ConditionOperatorEnum.dcoLessThan:
                        lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                        break;
                    default:
                        modErrorHandling.RaiseError(
                        ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                       "CMSSqlConditionBuilder:GetDecimalCondition method",
                       new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                       );
                        break;
                }
            }

            return lsCondition;
        } 
        /// <summary>
        /// method that builds out the condition for an integer type field
        /// </summary>
        /// <param name="poCondition">the leaf element, a condition with numeric operator and valueType user-defined or result</param>
        /// <returns>string containing the condition appended</returns>
        private string GetIntegerCondition(Condition poCondition) {
            // Builds predicates for whole-number fields. A value is either a single integer or,
            // for list operators, a comma-separated list. The text NULL marks a missing value, the
            // same way as in GetDecimalCondition.
            CParameter oParameter = null;
            string lsNumericValue = string.Empty;
            string lsCondition = string.Empty;

            //If the operator is null or not null then there is no need to get the value
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull
                && poCondition.Operator != ConditionOperatorEnum.dcoNotNull) {

                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined) {
                    //Get the parameter
                    if (moParameters.Exist(Convert.ToString(poCondition.Value))) {
                        oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
                    }
                    else {
                        oParameter = new CParameter();
                        oParameter.Value = null;
                    }
                    ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);

                    if (oParameter.IsNullValue) {
                        lsNumericValue = "NULL";
                    }
                    else {
                        // In, contains and does-not-contain take a comma-separated list through
                        // ToIntegerList. Every other operator needs a single value that
                        // Convert.ToInt32 accepts, so "3,4" with equals throws FormatException,
                        // while a double such as 3.6 is rounded to 4.
                        lsNumericValue = (poCondition.Operator == ConditionOperatorEnum.dcoIn
                            || poCondition.Operator == ConditionOperatorEnum.dcoDoesNotContain
                            || poCondition.Operator == ConditionOperatorEnum.dcoContains)
                            ? ToIntegerList(Convert.ToString(oParameter.Value))
                            : Convert.ToInt32(oParameter.Value).ToString();
                    }
                }
                else if (poCondition.IsNullValue) {
                    // A literal null with IN becomes 0, giving IN (0). For other operators it
                    // becomes the NULL marker handled in the else branch.
                    lsNumericValue 
                        = (poCondition.Operator == ConditionOperatorEnum.dcoIn)
                        ? "0"
                        : "NULL";
                }
                else {
                    lsNumericValue = (poCondition.Operator == ConditionOperatorEnum.dcoIn
                        || poCondition.Operator == ConditionOperatorEnum.dcoDoesNotContain
                        || poCondition.Operator == ConditionOperatorEnum.dcoContains)
                        ? ToIntegerList(Convert.ToString(poCondition.Value))
                        : Convert.ToInt32(poCondition.Value).ToString();
                }
            }

            if (lsNumericValue != "NULL") {
                ConditionOperatorEnum operatorEnum = poCondition.Operator;
                if (operatorEnum == ConditionOperatorEnum.dcoNull) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoNotNull) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoEqualto) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] = " + lsNumericValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dconotequalto) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <> " + lsNumericValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoLessThan) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] < " + lsNumericValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoGreaterThan) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] > " + lsNumericValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoLessThanEqualTo) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsNumericValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoGreaterThanEqualTo) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsNumericValue;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoContains
                    || operatorEnum == ConditionOperatorEnum.dcoIn) {
                    // Contains and in both emit IN, and does-not-contain emits NOT IN. Example:
                    // the value "3, 7" with contains gives "T.[Id] IN (3,7)".
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IN (" + lsNumericValue + ")";
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoDoesNotContain) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] NOT IN  (" + lsNumericValue + ")";
                }

                else {
                    modErrorHandling.RaiseError(
                                        ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                                        "CMSSqlConditionBuilder:GetIntegerCondition method",
                                        new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                                        );
                }
            }
            else {
                // Same NULL mapping as for decimals. A user-defined null parameter with IN,
                // contains or does-not-contain also arrives here, because it was turned into NULL
                // above, and it falls to the default error.
                switch (poCondition.Operator) {
                    case ConditionOperatorEnum.dcoEqualto:
                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                        lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                        break;
                    case ConditionOperatorEnum.dconotequalto:
                    case ConditionOperatorEnum.dcoGreaterThan:
                    case ConditionOperatorEnum.dcoLessThan:
                        lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                        break;
                    default:
                        modErrorHandling.RaiseError(
                        ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                              "CMSSqlConditionBuilder:GetIntegerCondition method",
                              new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                              );
                        break;
                }
            }
            return lsCondition;
        }
        /// <summary>
        /// parses a comma separated list of whole numbers and writes it back as a sql list
        /// </summary>
        /// <param name="psValue">comma separated list of whole numbers</param>
        /// <returns>the list of numbers, separated by commas</returns>
        private static string ToIntegerList(string psValue) {
            // A null input is treated as empty. An empty or blank item fails long.Parse with
            // FormatException, so "1,,2" throws. AllowLeadingSign lets "-5" through but rejects
            // thousands separators and decimal points. Items outside the long range throw
            // OverflowException.
            string[] laItems = (psValue ?? string.Empty).Split(',');
            for (int i = 0; i < laItems.Length; i++) {
                laItems[i] = long.Parse(laItems[i].Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture)
                    .ToString(CultureInfo.InvariantCulture);
            }
            // Each item is written back from its parsed long with InvariantCulture. Example: " 1,
            // -2 ,03" becomes "1,-2,3".
            return string.Join(",", laItems);
        }
        /// <summary>
        /// method that builds out the condition for a datetime field
        /// </summary>
        /// <param name="poCondition">the leaf element, a condition with dates operator and valueType user-defined, or result</param>
        /// <param name="pbConvertToUTC">flag that determines whether data was originally stored as UTC time</param>
        /// <returns>string containing the condition appended</returns>
        private string GetDateTimeCondition(Condition poCondition, bool pbConvertToUTC) {
            CParameter oParameter = null;
            string lsDateTime = string.Empty;
            DateTime StartRange = DateTime.FromOADate(0);
            DateTime EndRange = DateTime.FromOADate(0);
            string lsDateTime1 = string.Empty;
            string lsDateTime2 = string.Empty;
            string lsCondition = string.Empty;

            //If the operator is null or not null then there is no need to get the value
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull
                && poCondition.Operator != ConditionOperatorEnum.dcoNotNull) {

                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined) {
                    //Get the parameter
                    if (moParameters.Exist(Convert.ToString(poCondition.Value))) {
                        oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
                    }
                    else {
                        oParameter = new CParameter();
                        oParameter.Value = null;
                    }
                    ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);
                    if (oParameter.IsNullValue) {
                        // A missing value becomes "0". For the X operators that is a count of
                        // zero, and for absolute comparisons FromOADate(0) is the base of the OLE
                        // date scale.
                        lsDateTime = "0";
                    }
                    else {
                        lsDateTime = (!(oParameter.Value is DateTime)) ? Convert.ToString(oParameter.Value) : Convert.ToString(((DateTime) oParameter.Value).ToOADate());
                    }
                }
                else {
                    if (poCondition.IsNullValue) {
                        lsDateTime = "0";
                    }
                    else {
                        lsDateTime = !(poCondition.Value is DateTime) ? Convert.ToString(poCondition.Value) : Convert.ToString(((DateTime) poCondition.Value).ToOADate());
                    }
                }
            }

            ConditionOperatorEnum operatorEnum = poCondition.Operator;
            if (operatorEnum == ConditionOperatorEnum.dcoNotNull) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNull) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoYesterday) {
                //current_day - 1 - 00:00:00.000 to previous_day - 1 - 23:59:59.999

                StartRange = DateTime.Now;
                // Yesterday starts at today's midnight minus one day, and the end lies
                // SecondsInDay minus one seconds later. BETWEEN includes both bounds, so each
                // window in this method ends one second before the next window would start rather
                // than at it.
                StartRange = StartRange.Date;
                StartRange = StartRange.AddDays(-1);

                EndRange = StartRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoToday) {
                // Today uses the same window as yesterday, anchored at today's midnight.
                StartRange = DateTime.Now.Date;            

                EndRange = StartRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoTomorrow) {
                //current_day + 1 - 00:00:00.000 to next_day + 1 - 00:00:00

                StartRange = DateTime.Now;
                StartRange = StartRange.Date;
                // Tomorrow uses the same window as yesterday, anchored at midnight one day ahead.
                StartRange = StartRange.AddDays(1);

                EndRange = StartRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextSevenDays) {
                //current_day - 00:00:00.000 to current_day + 7 - 23:59:59.999

                StartRange = DateTime.Today;
                // The window starts at tomorrow's midnight, not today's. Example: on day 10 it
                // runs from day 11 00:00 to day 17 23:59:59, which is day 18 00:00 minus one
                // second.
                StartRange = StartRange.AddDays(1);

                EndRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastSevenDays) {
                //current_day - 7 - 00:00:00.000 to current_day

                EndRange = DateTime.Now;
                // Ends at the current moment rather than at the end of today, and starts at
                // midnight seven days back. At 15:30 on day 10, the window runs from day 3 00:00
                // to day 10 15:30.
                StartRange = EndRange.Date;
                StartRange = StartRange.AddDays(-NUMBER_OF_DAYS_IN_WEEK);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextWeek) {
                //next week start_day (next Sunday) - 00:00:00.000 to next_week + 6 (next Saturday) - 23:59:59.999

                StartRange = DateTime.Today;
                // (DayOfWeek − FirstDayOfWeek + 7) % 7 counts the days since the culture's week
                // start. Example: with Monday (1) as first day and Wednesday (3) as today, that
                // gives 2, and AddDays(7 − 2) lands on next Monday. The end is six days later plus
                // SecondsInDay − 1 seconds, so the window closes on Sunday.
                StartRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK 
                    - (((int) DateTime.Today.DayOfWeek - (int) CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));

                EndRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK - 1);
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastWeek) {
                //last week start_day (last Sunday) - 00:00:00.000 to next_week + 6 (last Saturday) - 23:59:59.999

                EndRange = DateTime.Today;
                // This calculation ignores the culture and uses DayOfWeek with Sunday as 0. On a
                // Wednesday (3), AddDays(−1 − 3) gives the previous Saturday, extended to the end
                // of that day. The start is that date minus six days, the Sunday before it.
                EndRange = EndRange.AddDays(-1 - (int) DateTime.Today.DayOfWeek);
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                StartRange = EndRange.Date;
                StartRange = StartRange.AddDays(-NUMBER_OF_DAYS_IN_WEEK + 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoThisWeek) {
                //this week start_day (this Sunday) - 00:00:00.000 to this week + 6 (this Saturday) - 23:59:59.999

                StartRange = DateTime.Today;
                // Steps back by the same culture-based day count as next week, landing on the
                // start of the current week. With Monday as first day and Wednesday as today, it
                // moves back 2 days to Monday. The end is six days later at end of day.
                StartRange = StartRange.AddDays(-1 * (((int) DateTime.Today.DayOfWeek 
                    - (int) CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));

                EndRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK - 1);
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoThisMonth) {
                StartRange = DateTime.Today;
                // The start is rebuilt from year, month and MonthLimit.FirstDay. The end is one
                // month later minus one second, so the last day of any month length is covered.
                StartRange = new DateTime(StartRange.Year, DateTime.Today.Month, MonthLimit.FirstDay);

                EndRange = StartRange.AddMonths(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastMonth) {
                StartRange = DateTime.Today;
                // AddMonths runs before the day is replaced, so a start on day 31 clamps into a
                // shorter previous month instead of building an invalid date. The day is then set
                // to MonthLimit.FirstDay.
                StartRange = StartRange.AddMonths(-1);
                StartRange = new DateTime(StartRange.Year, StartRange.Month, MonthLimit.FirstDay);

                EndRange = StartRange.AddMonths(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextMonth) {
                StartRange = DateTime.Today;
                // The start is the first day of the current month moved one month ahead. AddMonths
                // also carries the year over at year end.
                StartRange = new DateTime(StartRange.Year, StartRange.Month, MonthLimit.FirstDay).AddMonths(1);

                EndRange = StartRange.AddMonths(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoThisYear) {
                StartRange = DateTime.Now;
                // The year window runs from YearLimit's first month and day of the current year to
                // one year later minus one second.
                StartRange = new DateTime(StartRange.Year, YearLimit.FirstMonth, YearLimit.FirstDay);

                EndRange = StartRange.AddYears(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastYear) {
                StartRange = DateTime.Now;
                // Last year and next year use the same window shifted by one year in each
                // direction.
                StartRange = new DateTime(StartRange.Year - 1, YearLimit.FirstMonth, YearLimit.FirstDay);

                EndRange = StartRange.AddYears(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextYear) {
                StartRange = DateTime.Now;
                StartRange = new DateTime(StartRange.Year + 1, YearLimit.FirstMonth, YearLimit.FirstDay);

                EndRange = StartRange.AddYears(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastXDays) {
                EndRange = DateTime.Now;
                StartRange = EndRange.Date;
                // X is read from the value with Convert.ToInt32. Example: X = 3 at any time on day
                // 10 gives a window from day 7 00:00 to now, so today counts in full up to the
                // current moment.
                StartRange = StartRange.AddDays(-1 * Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextXDays) {
                //current_day+1 - 00:00:00.000 to current_day+X - 23:59:59.999


                StartRange = DateTime.Today;  //time is set to 00:00:00.000
                StartRange = StartRange.Date; //time is set to 00:00:00.000

                // Example: X = 3 on day 10 gives day 11 00:00 to day 13 23:59:59, so today is
                // never included.
                StartRange = StartRange.AddDays(1);
                EndRange = StartRange.AddDays(Convert.ToInt32(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " 
                    + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastXWeeks) {
                EndRange = DateTime.Today;
                // Moves back to the most recent Sunday (today if it is Sunday) with DayOfWeek and
                // extends it to the end of that day. The start is X weeks earlier plus one day.
                // Example: X = 2 on a Wednesday, day 17, gives the end Sunday day 14 and the start
                // day 1, a Monday.
                EndRange = EndRange.AddDays(-1 * (int) DateTime.Today.DayOfWeek);
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                StartRange = EndRange.Date;
                StartRange = StartRange.AddDays(-NUMBER_OF_DAYS_IN_WEEK * Int32.Parse(lsDateTime) + 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextXWeeks) {
                StartRange = DateTime.Today;
                // Starts on the first day of next week by the culture's week start and spans
                // exactly X weeks. X = 2 from a Monday start ends on the Sunday thirteen days
                // later at 23:59:59.
                StartRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK 
                    - (((int) DateTime.Today.DayOfWeek 
                    - (int) CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));

                EndRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK * Int32.Parse(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastXMonths) {
                StartRange = DateTime.Today;
                // The start is the first day of the month X months back. The end is X months later
                // minus one second, so the current month is excluded. Example: X = 2 in month 5
                // gives month 3 day one through the last second of month 4.
                StartRange = StartRange.AddMonths(-Int32.Parse(lsDateTime));
                StartRange = new DateTime(StartRange.Year, StartRange.Month, MonthLimit.FirstDay);

                EndRange = StartRange.AddMonths(Int32.Parse(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextXMonths) {
                StartRange = DateTime.Today;
                // Starts at the first day of next month and spans X whole months, leaving the rest
                // of the current month out.
                StartRange = new DateTime(StartRange.Year, StartRange.Month, MonthLimit.FirstDay).AddMonths(1);

                EndRange = StartRange.AddMonths(Int32.Parse(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastXYears) {
                StartRange = DateTime.Today;
                // The start is YearLimit's first month and day of the year X years back, and the
                // window spans X years. It ends one second before that same point in the current
                // year, so the current year is excluded.
                StartRange = new DateTime(StartRange.Year - Convert.ToInt32(lsDateTime), YearLimit.FirstMonth, YearLimit.FirstDay);

                EndRange = StartRange.AddYears(Convert.ToInt32(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextXYears) {
                StartRange = DateTime.Today;
                // Starts at the beginning of next year as YearLimit defines it and spans X years,
                // so the rest of the current year is left out.
                StartRange = new DateTime(StartRange.Year + 1, YearLimit.FirstMonth, YearLimit.FirstDay);

                EndRange = StartRange.AddYears(Convert.ToInt32(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastXHours) {
                EndRange = DateTime.Now;
                // A sliding window measured from the current moment. X = 6 covers exactly the six
                // hours before now, with no rounding to whole hours.
                StartRange = EndRange.AddHours(-1 * Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextXHours) {
                StartRange = DateTime.Now;
                EndRange = StartRange.AddHours(Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName 
                    + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoBefore
                    || operatorEnum == ConditionOperatorEnum.dcoLessThan) {
                // Before and less-than compare with the exact moment from the OLE date number,
                // time of day included.
                EndRange = DateTime.FromOADate(Convert.ToDouble(lsDateTime));
                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] < " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoAfter
                    || operatorEnum == ConditionOperatorEnum.dcoGreaterThan) {
                StartRange = DateTime.FromOADate(Convert.ToDouble(lsDateTime));
                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] > " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOn
                    || operatorEnum == ConditionOperatorEnum.dcoEqualto) {
                // Equals matches a day-long window that starts at the given moment. A value whose
                // fraction is .25 starts at 06:00 of that day and ends SecondsInDay minus one
                // seconds later.
                StartRange = DateTime.FromOADate(Convert.ToDouble(lsDateTime));
                EndRange = StartRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;    //leave it this way
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBefore
                    || operatorEnum == ConditionOperatorEnum.dcoLessThanEqualTo) {
                StartRange = DateTime.FromOADate(Convert.ToDouble(lsDateTime));
                // The bound is moved to the end of the given day, so every time on that day still
                // counts as on or before it.
                EndRange = StartRange.AddSeconds(SecondsLimit.SecondsInDay - 1);
                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBeforeXDays) {
                EndRange = DateTime.Today;
                // The bound is the end of the day X days before today. With X = 0 it is the end of
                // today.
                EndRange = EndRange.AddDays(-1 * Convert.ToInt32(lsDateTime));
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);
                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBeforeXWeeks) {
                EndRange = DateTime.Today;
                EndRange = EndRange.AddDays(-NUMBER_OF_DAYS_IN_WEEK * Int32.Parse(lsDateTime));
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBeforeXMonths) {
                EndRange = DateTime.Now;
                // The month and year variants start from the current time rather than midnight,
                // and then add SecondsInDay minus one seconds to the shifted moment.
                EndRange = EndRange.AddMonths(-1 * Convert.ToInt32(lsDateTime));
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBeforeXYears) {
                EndRange = DateTime.Now;
                EndRange = EndRange.AddYears(-1 * Convert.ToInt32(lsDateTime));
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBeforeXHours) {
                EndRange = DateTime.Now;
                EndRange = EndRange.AddHours(-1 * Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime1;

            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfterXDays) {
                EndRange = DateTime.Now;
                EndRange = EndRange.AddDays(Convert.ToInt32(lsDateTime));
                // .Date truncates to midnight, so with X = 2 at 15:00 on day 10 the bound is day
                // 12 00:00, and that whole day counts.
                EndRange = EndRange.Date;

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfterXWeeks) {
                EndRange = DateTime.Now;
                EndRange = EndRange.AddDays(NUMBER_OF_DAYS_IN_WEEK * Int32.Parse(lsDateTime));
                EndRange = EndRange.Date;

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfterXMonths) {
                EndRange = DateTime.Now;
                EndRange = EndRange.AddMonths(Convert.ToInt32(lsDateTime));
                EndRange = EndRange.Date;

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfterXYears) {
                EndRange = DateTime.Now;
                EndRange = EndRange.AddYears(Convert.ToInt32(lsDateTime));
                EndRange = EndRange.Date;

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfterXHours) {
                EndRange = DateTime.Now;
                EndRange = EndRange.AddHours(Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfter
                    || operatorEnum == ConditionOperatorEnum.dcoGreaterThanEqualTo) {
                // On-or-after compares with >= against the exact moment, so a time-of-day fraction
                // in the value is honoured.
                StartRange = DateTime.FromOADate(Convert.ToDouble(lsDateTime));
                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dconotequalto) {
                // Not-equal excludes the same day-long window that equals matches, starting at the
                // given moment.
                StartRange = DateTime.FromOADate(Convert.ToDouble(lsDateTime));
                EndRange = StartRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] NOT BETWEEN " + lsDateTime1 + " AND " + lsDateTime2; //leave it this way
            }
            else {
                modErrorHandling.RaiseError(
                   ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                   "CMSSqlConditionBuilder:GetDateTimeCondition method",
                   new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                   );
            }

            return lsCondition;
        }
        /// <summary>
        /// method that builds out the condition for a date type field
        /// </summary>
        /// <param name="poCondition">the leaf element, a condition with date operator and valueType user-defined or result</param>
        /// <param name="pbConvertToUTC">flag that determines whether data was originally stored as UTC time</param>
        /// <returns>string containing the condition appended</returns>
        private string GetDateCondition(Condition poCondition, bool pbConvertToUTC) {
            // Supports the same operators as GetDateTimeCondition, but absolute values are parsed
            // with DateTime.Parse under the current culture, and most bounds go through DBDate.
            // The on-or-before and on-or-after X variants still format through DBDateTime.
            CParameter oParameter = null;
            string lsDateTime = string.Empty;
            DateTime StartRange = DateTime.FromOADate(0);
            DateTime EndRange = DateTime.FromOADate(0);
            string lsDateTime1 = string.Empty;
            string lsDateTime2 = string.Empty;
            string lsCondition = string.Empty;

            //If the operator is null or not null then there is no need to get the value
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull
                && poCondition.Operator != ConditionOperatorEnum.dcoNotNull) {

                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined) {
                    //Get the parameter
                    if (moParameters.Exist(Convert.ToString(poCondition.Value))) {
                        oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
                    }
                    else {
                        oParameter = new CParameter();
                        oParameter.Value = null;
                    }
                    ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);
                    if (oParameter.IsNullValue) {
                        lsDateTime = "0";
                    }
                    else {
                        // The value is kept as text. A DateTime value is converted with
                        // Convert.ToString under the current culture and parsed back later with
                        // DateTime.Parse.
                        lsDateTime = Convert.ToString(oParameter.Value);
                    }
                }
                else {
                    if (poCondition.IsNullValue) {
                        lsDateTime = "0";
                    }
                    else {
                        lsDateTime = Convert.ToString(poCondition.Value);
                    } 
                }
            }

            ConditionOperatorEnum operatorEnum = poCondition.Operator;
            if (operatorEnum == ConditionOperatorEnum.dcoNotNull) { 
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNull) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoYesterday) {
                //current_day - 1 - 00:00:00.000 to previous_day - 1 - 23:59:59.999

                StartRange = DateTime.Now;
                StartRange = StartRange.Date;
                StartRange = StartRange.AddDays(-1);

                EndRange = StartRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoToday) {

                StartRange = DateTime.Now.Date;
                EndRange = StartRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoTomorrow) {
                //current_day + 1 - 00:00:00.000 to next_day + 1 - 00:00:00

                StartRange = DateTime.Now;
                StartRange = StartRange.Date;
                StartRange = StartRange.AddDays(1);

                EndRange = StartRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextSevenDays) {
                //current_day - 00:00:00.000 to current_day + 7 - 23:59:59.999

                StartRange = DateTime.Today;
                StartRange = StartRange.AddDays(1);

                EndRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                EndRange = EndRange.AddSeconds(-1);

                // From next seven days on, the bounds are formatted with DBDate instead of
                // DBDateTime, while the window arithmetic stays as in GetDateTimeCondition.
                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastSevenDays) {
                //current_day - 7 - 00:00:00.000 to current_day

                EndRange = DateTime.Now;
                StartRange = EndRange.Date;
                StartRange = StartRange.AddDays(-NUMBER_OF_DAYS_IN_WEEK);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextWeek) {
                //next week start_day (next Sunday) - 00:00:00.000 to next_week + 6 (next Saturday) - 23:59:59.999

                StartRange = DateTime.Today;
                StartRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK 
                    - (((int) DateTime.Today.DayOfWeek 
                    - (int) CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));

                EndRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK - 1);
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastWeek) {
                //last week (last Monday) - 00:00:00.000 to the day before this week's Monday (last Sunday) - 23:59:59.999

                EndRange = DateTime.Today;
                // (DayOfWeek + 6) % 7 counts the days since Monday, whatever the culture. On a
                // Wednesday (3) that is 2, so AddDays(−1 − 2) lands on the previous Sunday, and
                // the start six days earlier is the Monday before it.
                EndRange = EndRange.AddDays(-1 - (((int) DateTime.Today.DayOfWeek + NUMBER_OF_DAYS_IN_WEEK - 1) % NUMBER_OF_DAYS_IN_WEEK));
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                StartRange = EndRange.Date;
                StartRange = StartRange.AddDays(-NUMBER_OF_DAYS_IN_WEEK + 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoThisWeek) {
                //this week firstday (Monday) to this week + 6 (Sunday) - 23:59:59.999

                StartRange = DateTime.Now;
                // Moves back to this week's Monday with the same Monday-based count and keeps the
                // current time of day. The end is seven days later minus one second.
                StartRange = StartRange.AddDays(-1 * (((int) DateTime.Now.DayOfWeek + NUMBER_OF_DAYS_IN_WEEK - 1) % NUMBER_OF_DAYS_IN_WEEK));

                EndRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoThisMonth) {
                StartRange = DateTime.Now;
                // AddDays(1 − Day) moves to the first of the month: on day 17 it subtracts 16.
                StartRange = StartRange.Date.AddDays(1 - DateTime.Now.Day);
                EndRange = StartRange.AddMonths(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastMonth) {
                StartRange = DateTime.Today;
                StartRange = StartRange.AddMonths(-1);
                StartRange = new DateTime(StartRange.Year, StartRange.Month, MonthLimit.FirstDay);

                EndRange = StartRange.AddMonths(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextMonth) {
                StartRange = DateTime.Today;
                StartRange = new DateTime(StartRange.Year, StartRange.Month, MonthLimit.FirstDay).AddMonths(1);

                EndRange = StartRange.AddMonths(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoThisYear) {
                StartRange = DateTime.Now;
                StartRange = new DateTime(StartRange.Year, YearLimit.FirstMonth, YearLimit.FirstDay);

                
                EndRange = StartRange.AddYears(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastYear) {
                StartRange = DateTime.Now;
                StartRange = new DateTime(StartRange.Year - 1, YearLimit.FirstMonth, YearLimit.FirstDay);

                EndRange = StartRange.AddYears(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextYear) {
                StartRange = DateTime.Now;
                StartRange = new DateTime(StartRange.Year + 1, YearLimit.FirstMonth, YearLimit.FirstDay);

                EndRange = StartRange.AddYears(1);
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastXDays) {
                EndRange = DateTime.Now;
                StartRange = EndRange.Date;
                StartRange = StartRange.AddDays(-1 * Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextXDays) {
                //current_day+1 - 00:00:00.000 to current_day+X - 23:59:59.999

                StartRange = DateTime.Today;
                StartRange = StartRange.Date;

                StartRange = StartRange.AddDays(1);
                EndRange = StartRange.AddDays(Convert.ToInt32(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastXWeeks) {

                EndRange = DateTime.Today;
                EndRange = EndRange.AddDays(-1 * (int) DateTime.Today.DayOfWeek);
                EndRange = EndRange.AddSeconds(SecondsLimit.SecondsInDay - 1);

                StartRange = EndRange.Date;
                StartRange = StartRange.AddDays(-NUMBER_OF_DAYS_IN_WEEK * Int32.Parse(lsDateTime) + 1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2; // leave this way
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextXWeeks) {
                StartRange = DateTime.Today;
                StartRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK - (((int) DateTime.Today.DayOfWeek 
                    - (int) CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + NUMBER_OF_DAYS_IN_WEEK) % NUMBER_OF_DAYS_IN_WEEK));

                EndRange = StartRange.AddDays(NUMBER_OF_DAYS_IN_WEEK * Int32.Parse(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastXMonths) {
                StartRange = DateTime.Today;
                StartRange = StartRange.AddMonths(-Int32.Parse(lsDateTime));
                StartRange = new DateTime(StartRange.Year, StartRange.Month, MonthLimit.FirstDay);

                EndRange = StartRange.AddMonths(Int32.Parse(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextXMonths) {
                StartRange = DateTime.Today;
                StartRange = new DateTime(StartRange.Year, StartRange.Month, MonthLimit.FirstDay).AddMonths(1);

                EndRange = StartRange.AddMonths(Int32.Parse(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoLastXYears) {
                StartRange = DateTime.Today;
                StartRange = new DateTime(StartRange.Year - Convert.ToInt32(lsDateTime), YearLimit.FirstMonth, YearLimit.FirstDay);

                EndRange = StartRange.AddYears(Convert.ToInt32(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoNextXYears) {
                StartRange = DateTime.Today;
                StartRange = new DateTime(StartRange.Year + 1, YearLimit.FirstMonth, YearLimit.FirstDay);

                EndRange = StartRange.AddYears(Convert.ToInt32(lsDateTime));
                EndRange = EndRange.AddSeconds(-1);

                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoBefore
                    || operatorEnum == ConditionOperatorEnum.dcoLessThan) {
                // DateTime.Parse follows the current culture, so the same text can give different
                // dates under different cultures and throws FormatException when it is not a date.
                EndRange = DateTime.Parse(lsDateTime);
                lsDateTime1 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] < " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBeforeXDays) {
                EndRange = DateTime.Now;
                // The on-or-before X variants here shift from the current moment and keep its
                // time, unlike GetDateTimeCondition, which extends to the end of the day.
                EndRange = EndRange.AddDays(-1 * Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBeforeXWeeks) {
                EndRange = DateTime.Now;
                EndRange = EndRange.AddDays(-NUMBER_OF_DAYS_IN_WEEK * Int32.Parse(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBeforeXMonths) {
                EndRange = DateTime.Now;
                EndRange = EndRange.AddMonths(-1 * Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBeforeXYears) {
                EndRange = DateTime.Now;
                EndRange = EndRange.AddYears(-1 * Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfterXDays) {
                EndRange = DateTime.Today;
                // The on-or-after X variants start from today's midnight, so X = 0 gives a bound
                // at the start of today.
                EndRange = EndRange.AddDays(Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfterXWeeks) {
                EndRange = DateTime.Today;
                EndRange = EndRange.AddDays(NUMBER_OF_DAYS_IN_WEEK * Int32.Parse(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfterXMonths) {
                EndRange = DateTime.Today;
                EndRange = EndRange.AddMonths(Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfterXYears) {
                EndRange = DateTime.Today;
                EndRange = EndRange.AddYears(Convert.ToInt32(lsDateTime));

                lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(EndRange);
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoAfter
                    || operatorEnum == ConditionOperatorEnum.dcoGreaterThan) {
                StartRange = DateTime.Parse(lsDateTime);
                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] > " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOn
                    || operatorEnum == ConditionOperatorEnum.dcoEqualto) {
                EndRange = DateTime.Parse(lsDateTime);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                // Equals compares the column with the formatted date using =, rather than a
                // day-long BETWEEN window.
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] = " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrBefore
                    || operatorEnum == ConditionOperatorEnum.dcoLessThanEqualTo) {
                EndRange = DateTime.Parse(lsDateTime);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime2;
            }
            else if (operatorEnum == ConditionOperatorEnum.dcoOnOrAfter
                    || operatorEnum == ConditionOperatorEnum.dcoGreaterThanEqualTo) {
                StartRange = DateTime.Parse(lsDateTime);
                lsDateTime1 = moPersistCtx.Adaptor().DBDate(StartRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime1;
            }
            else if (operatorEnum == ConditionOperatorEnum.dconotequalto) {
                EndRange = DateTime.Parse(lsDateTime);
                lsDateTime2 = moPersistCtx.Adaptor().DBDate(EndRange);

                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <> " + lsDateTime2;
            }
            else {
                modErrorHandling.RaiseError(
                 ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                 "CMSSqlConditionBuilder:GetDateCondition method",
                 new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                 );
            }

            return lsCondition;
        } 
        /// <summary>
        /// method that builds out the condition for a time type field
        /// </summary>
        /// <param name="poCondition">the leaf element, a condition with time operator and valueType user-defined or result</param>
        /// <param name="pbConvertToUTC">flag that determines whether data was originally stored as UTC time</param>
        /// <returns>string containing the condition appended</returns>
        private string GetTimeCondition(Condition poCondition, bool pbConvertToUTC) {
            // Builds predicates for time fields. Single values are formatted through DBTime, and
            // the text NULL marks a missing value, as in the numeric helpers.
            CParameter oParameter = null;
            string lsDateTime = string.Empty;
            DateTime StartRange = DateTime.FromOADate(0);
            DateTime EndRange = DateTime.FromOADate(0);
            string lsDateTime1 = string.Empty;
            string lsDateTime2 = string.Empty;
            string lsCondition = string.Empty;

            //If the operator is null or not null then there is no need to get the value
            if (poCondition.Operator != ConditionOperatorEnum.dcoNull
                && poCondition.Operator != ConditionOperatorEnum.dcoNotNull) {

                if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined) {
                    //Get the parameter
                    if (moParameters.Exist(Convert.ToString(poCondition.Value))) {
                        oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
                    }
                    else {
                        oParameter = new CParameter();
                        oParameter.Value = null;
                    }
                    ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);
                    if (oParameter.IsNullValue) {
                        lsDateTime = "NULL";
                    }
                    else {
                        // For last and next X hours the value is an hour count kept as plain text.
                        // Every other operator converts it with Convert.ToDateTime and formats it
                        // with DBTime.
                        lsDateTime = (poCondition.Operator == ConditionOperatorEnum.dcoLastXHours || poCondition.Operator == ConditionOperatorEnum.dcoNextXHours) ? Convert.ToString(oParameter.Value) : moPersistCtx.Adaptor().DBTime(Convert.ToDateTime(oParameter.Value));
                    }
                }
                else if (poCondition.IsNullValue) {
                    lsDateTime = "NULL";
                }
                else {
                    lsDateTime = (poCondition.Operator == ConditionOperatorEnum.dcoLastXHours || poCondition.Operator == ConditionOperatorEnum.dcoNextXHours) ? Convert.ToString(poCondition.Value) : moPersistCtx.Adaptor().DBTime(Convert.ToDateTime(poCondition.Value));
                }
            }

            // For null and not-null no value is read, so the marker test passes and the first two
            // branches emit IS NULL or IS NOT NULL.
            if (lsDateTime != "NULL") {
                ConditionOperatorEnum operatorEnum = poCondition.Operator;
                if (operatorEnum == ConditionOperatorEnum.dcoNull) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoNotNull) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoEqualto
                    || operatorEnum == ConditionOperatorEnum.dcoOn) {

                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] = " + lsDateTime;
                }
                else if (operatorEnum == ConditionOperatorEnum.dconotequalto) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <> " + lsDateTime;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoLessThan
                    || operatorEnum == ConditionOperatorEnum.dcoBefore) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] < " + lsDateTime;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoGreaterThan
                    || operatorEnum == ConditionOperatorEnum.dcoAfter) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] > " + lsDateTime;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoLessThanEqualTo
                    || operatorEnum == ConditionOperatorEnum.dcoOnOrBefore) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] <= " + lsDateTime;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoGreaterThanEqualTo
                    || operatorEnum == ConditionOperatorEnum.dcoOnOrAfter) {
                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] >= " + lsDateTime;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoLastXHours) {
                    // The window spans X hours back from now, and its bounds are formatted with
                    // DBTime.
                    EndRange = DateTime.Now;
                    StartRange = EndRange.AddHours(-1 * Convert.ToInt32(lsDateTime));

                    lsDateTime1 = moPersistCtx.Adaptor().DBTime(StartRange);
                    lsDateTime2 = moPersistCtx.Adaptor().DBTime(EndRange);

                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
                }
                else if (operatorEnum == ConditionOperatorEnum.dcoNextXHours) {
                    // The window spans X hours forward from now, and its bounds are formatted with
                    // DBDateTime.
                    StartRange = DateTime.Now;
                    EndRange = StartRange.AddHours(Convert.ToInt32(lsDateTime));

                    lsDateTime1 = moPersistCtx.Adaptor().DBDateTime(StartRange);
                    lsDateTime2 = moPersistCtx.Adaptor().DBDateTime(EndRange);

                    lsCondition = msAlias + ".[" + poCondition.AttributeName + "] BETWEEN " + lsDateTime1 + " AND " + lsDateTime2;
                }
                else {
                    modErrorHandling.RaiseError(
                        ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                        "CMSSqlConditionBuilder:GetTimeCondition method",
                        new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                        );
                }
            }
            else {
                // With no value, operators that include equality become IS NULL, and strict or
                // not-equal comparisons become IS NOT NULL, matching the numeric helpers.
                switch (poCondition.Operator) {
                    case ConditionOperatorEnum.dcoEqualto:
                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                        lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NULL ";
                        break;
                    case ConditionOperatorEnum.dconotequalto:
                    case ConditionOperatorEnum.dcoGreaterThan:
                    case ConditionOperatorEnum.dcoLessThan:
                        lsCondition = msAlias + ".[" + poCondition.AttributeName + "] IS NOT NULL ";
                        break;
                    default:
                        modErrorHandling.RaiseError(
                           ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                           "CMSSqlConditionBuilder:GetTimeCondition method",
                           new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                           );
                        break;
                }
            }

            return lsCondition;
        }
        /// <summary>
        /// method that builds out the condition for a boolean type field
        /// </summary>
        /// <param name="poCondition">the leaf element, a condition with boolean operators valueType user-defined, literal, or result</param>
        /// <returns>string containing the condition appended</returns>
        private string GetBooleanCondition(Condition poCondition) {
            // Turns the value into a bool and compares the column with the adaptor's rendering of
            // it. There is no null or not-null operator here, so the value is always resolved
            // first.
            CParameter oParameter = null;
            Boolean lbBool = false;
            string lsBoolean = string.Empty;
            string lsCondition = string.Empty;
            if (poCondition.ValueType == ConditionFieldValueTypeEnum.dcfvtUserDefined) {
                if (moParameters.Exist(Convert.ToString(poCondition.Value))) {
                    oParameter = moParameters.Item(Convert.ToString(poCondition.Value));
                }
                else {
                    oParameter = new CParameter();
                    oParameter.Value = null;
                }
                // Equals and not-equal are not exempt in ValidateFieldValue, so an unknown or null
                // parameter raises the missing-value error. If RaiseError returns, the value falls
                // back to false.
                ValidateFieldValue(poCondition, !oParameter.IsNullValue, false);
                if (oParameter.IsNullValue) {
                    lbBool = false;
                }
                else {
                    lsBoolean = Convert.ToString(oParameter.Value);
                    lsBoolean = lsBoolean.ToLower();
                    if (lsBoolean == "yes") {
                        lbBool = true;
                    }
                    else if (lsBoolean == "no") {
                        lbBool = false;
                    }
                    else {
                        // Text is read as yes or no ignoring case, then as true or false, then as
                        // an integer where any nonzero number is true. For example "Yes", "TRUE"
                        // and "2" give true, "0" gives false, and "maybe" throws FormatException
                        // from int.Parse.
                        lbBool =
                            bool.TryParse(lsBoolean, out lbBool)
                            ? lbBool
                            : Convert.ToBoolean(int.Parse(lsBoolean));
                    }
                }
            }
            else {
                // A string literal is checked before IsNullValue, so string values always go
                // through the text rules above.
                if (poCondition.Value is string) {
                    lsBoolean = Convert.ToString(poCondition.Value);
                    lsBoolean = lsBoolean.ToLower();
                    if (lsBoolean == "yes") {
                        lbBool = true;
                    }
                    else if (lsBoolean == "no") {
                        lbBool = false;
                    }
                    else {
                        lbBool =
                            bool.TryParse(lsBoolean, out lbBool)
                            ? lbBool
                            : Convert.ToBoolean(int.Parse(lsBoolean));
                    }
                }
                else if (poCondition.IsNullValue) {
                    lbBool = false;
                }
                else {
                    // Non-string literals go through Convert.ToBoolean, so a number such as 1
                    // gives true.
                    lbBool = Convert.ToBoolean(poCondition.Value);
                }
            }

            // The SQL literal comes from the adaptor's DBBool, not from the raw value.
            string lsBool = moPersistCtx.Adaptor().DBBool(lbBool);

            ConditionOperatorEnum operatorEnum = poCondition.Operator;
            if (operatorEnum == ConditionOperatorEnum.dcoEqualto) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "] = " + lsBool;
            }
            else if (operatorEnum == ConditionOperatorEnum.dconotequalto) {
                lsCondition = msAlias + ".[" + poCondition.AttributeName + "]<> " + lsBool;
            }
            else {
                modErrorHandling.RaiseError(
                    ErrorCodes.idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE,
                    "CMSSqlConditionBuilder:GetBooleanCondition method",
                    new String[] { GetComparisonOperatorString(poCondition.Operator), poCondition.AttributeName }
                    );
            }

            return lsCondition;
        }
        /// <summary>
        /// method that validates the field value
        /// </summary>
        /// <param name="poCondition">handle to the condition in the tree</param>
        /// <param name="pbIsValueSet">status of the value null = false not null = true</param>
        /// <param name="pbSkipEmptyValueCheck">8.0 SP2 change - optimization to skip empty value check of data</param>
        /// <param name="peErrorMode">the error mode to raise</param>
        /// <returns>always true</returns>
        private bool ValidateFieldValue(Condition poCondition, Boolean pbIsValueSet, bool pbSkipEmptyValueCheck, ErrorModeEnum peErrorMode) {
            //pbSkipEmptyValueCheck is used since there was a breaking change for having optional parameters null, 
            //To achieve better performance skipEmptyValueCheck was implemented in 8.1 SP2

            if (poCondition.Operator != ConditionOperatorEnum.dcoYesterday
                && poCondition.Operator != ConditionOperatorEnum.dcoToday
                && poCondition.Operator != ConditionOperatorEnum.dcoTomorrow
                && poCondition.Operator != ConditionOperatorEnum.dcoNextSevenDays
                && poCondition.Operator != ConditionOperatorEnum.dcoLastSevenDays
                && poCondition.Operator != ConditionOperatorEnum.dcoNextWeek
                && poCondition.Operator != ConditionOperatorEnum.dcoLastWeek
                && poCondition.Operator != ConditionOperatorEnum.dcoThisWeek
                && poCondition.Operator != ConditionOperatorEnum.dcoThisMonth
                && poCondition.Operator != ConditionOperatorEnum.dcoLastMonth
                && poCondition.Operator != ConditionOperatorEnum.dcoNextMonth
                && poCondition.Operator != ConditionOperatorEnum.dcoThisYear
                && poCondition.Operator != ConditionOperatorEnum.dcoLastYear
                && poCondition.Operator != ConditionOperatorEnum.dcoNextYear
                && poCondition.Operator != ConditionOperatorEnum.dcoNull
                && poCondition.Operator != ConditionOperatorEnum.dcoNotNull
                && !pbSkipEmptyValueCheck
                && !pbIsValueSet) {

                // Raises the error only when all of these hold: the operator is not one of the
                // sixteen that need no value, the empty-value check is not skipped, and the value
                // is not set. The sixteen are the fourteen fixed periods from yesterday to next
                // year, plus null and not-null. Every call in this builder passes false for the
                // skip flag, so only the operator and the value decide.
                modErrorHandling.RaiseError(
                    ErrorCodes.idmsERR_COMPARISON_VALUE_NOT_SET,
                    "CMSSqlConditionBuilder:ValidateFieldValue method"
                    );
            }
            // Returns true whether or not an error was raised.
            return true;
        }
        /// <summary>
        /// method that validates the field value
        /// </summary>
        /// <param name="poCondition">handle to the condition in the tree</param>
        /// <param name="pbIsValueSet">status of the value null = false not null = true</param>
        /// <param name="pbSkipEmptyValueCheck">8.0 SP2 change - optimization to skip empty value check of data</param>
        /// <returns>always true</returns>
        private bool ValidateFieldValue(Condition poCondition, Boolean pbIsValueSet, bool pbSkipEmptyValueCheck) {
            // Forwards to the full overload with ThrowException as the error mode.
            return ValidateFieldValue(poCondition, pbIsValueSet, pbSkipEmptyValueCheck, ErrorModeEnum.ThrowException);
        }
        /// <summary>
        /// method that validates the field value
        /// </summary>
        /// <param name="poCondition">handle to the condition in the tree</param>
        /// <param name="pbIsValueSet">status of the value null = false not null = true</param>
        /// <returns>always true</returns>
        private bool ValidateFieldValue(Condition poCondition, Boolean pbIsValueSet) {
            // Forwards with the empty-value check enabled and ThrowException as the error mode.
            return ValidateFieldValue(poCondition, pbIsValueSet, false, ErrorModeEnum.ThrowException);
        }
        /// <summary>
        /// method to get the string representation of the operator
        /// </summary>
        /// <param name="poOperator">operator whose status to obtain</param>
        /// <returns>string corrseponding to the operator</returns>

        private string GetComparisonOperatorString(ConditionOperatorEnum poOperator) {
            // Gives the English words used in the invalid-operator error messages. An operator
            // missing from this chain gives an empty string.
            string lsResult = string.Empty;
            if (poOperator == ConditionOperatorEnum.dcoEqualto) {
                lsResult = "equals";
            }
            else if (poOperator == ConditionOperatorEnum.dconotequalto) {
                lsResult = "not equal to";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLessThan) {
                lsResult = "less than";
            }
            else if (poOperator == ConditionOperatorEnum.dcoGreaterThan) {
                lsResult = "greater than";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLessThanEqualTo) {
                lsResult = "less than equal to";
            }
            else if (poOperator == ConditionOperatorEnum.dcoGreaterThanEqualTo) {
                lsResult = "greater than equal to";
            }
            else if (poOperator == ConditionOperatorEnum.dcoBeginsWith) {
                lsResult = "begins with";
            }
            else if (poOperator == ConditionOperatorEnum.dcoEndsWith) {
                lsResult = "ends with";
            }
            else if (poOperator == ConditionOperatorEnum.dcoContains) {
                lsResult = "contains";
            }
            else if (poOperator == ConditionOperatorEnum.dcoDoesNotBeginWith) {
                lsResult = "does not begin with";
            }
            else if (poOperator == ConditionOperatorEnum.dcoDoesNotEndWith) {
                lsResult = "does not end with";
            }
            else if (poOperator == ConditionOperatorEnum.dcoDoesNotContain) {
                lsResult = "does not contain";
            }
            else if (poOperator == ConditionOperatorEnum.dcoContainsSimilar) {
                lsResult = "contains similar";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNull) {
                lsResult = "null";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNotNull) {
                lsResult = "not null";
            }
            else if (poOperator == ConditionOperatorEnum.dcoYesterday) {
                lsResult = "yesterday";
            }
            else if (poOperator == ConditionOperatorEnum.dcoToday) {
                lsResult = "today";
            }
            else if (poOperator == ConditionOperatorEnum.dcoTomorrow) {
                lsResult = "tomorrow";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNextSevenDays) {
                lsResult = "next seven days";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLastSevenDays) {
                lsResult = "last seven days";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNextWeek) {
                lsResult = "next week";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLastWeek) {
                lsResult = "last week";
            }
            else if (poOperator == ConditionOperatorEnum.dcoThisWeek) {
                lsResult = "this week";
            }
            else if (poOperator == ConditionOperatorEnum.dcoThisMonth) {
                lsResult = "this month";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLastMonth) {
                lsResult = "last month";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNextMonth) {
                lsResult = "next month";
            }
            else if (poOperator == ConditionOperatorEnum.dcoThisYear) {
                lsResult = "this year";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLastYear) {
                lsResult = "last year";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNextYear) {
                lsResult = "next year";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOn) {
                lsResult = "on";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrBefore) {
                lsResult = "on or before";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrAfter) {
                lsResult = "on or after";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLastXHours) {
                lsResult = "last X hours";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNextXHours) {
                lsResult = "next X hours";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLastXDays) {
                lsResult = "last X days";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNextXDays) {
                lsResult = "next X days";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLastXWeeks) {
                lsResult = "last X weeks";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNextXWeeks) {
                lsResult = "next X weeks";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLastXMonths) {
                lsResult = "last X months";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNextXMonths) {
                lsResult = "next X months";
            }
            else if (poOperator == ConditionOperatorEnum.dcoLastXYears) {
                lsResult = "last X years";
            }
            else if (poOperator == ConditionOperatorEnum.dcoNextXYears) {
                lsResult = "next X years";
            }
            else if (poOperator == ConditionOperatorEnum.dcoBefore) {
                lsResult = "before";
            }
            else if (poOperator == ConditionOperatorEnum.dcoAfter) {
                lsResult = "after";
            }
            else if (poOperator == ConditionOperatorEnum.dcoIn) {
                lsResult = "in";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrBeforeXDays) {
                lsResult = "on or before X days";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrBeforeXWeeks) {
                lsResult = "on or before X weeks";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrBeforeXMonths) {
                lsResult = "on or before X months";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrBeforeXYears) {
                lsResult = "on or before X years";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrBeforeXHours) {
                lsResult = "on or before X hours";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrAfterXDays) {
                lsResult = "on or after X days";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrAfterXWeeks) {
                lsResult = "on or after X weeks";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrAfterXMonths) {
                lsResult = "on or after X months";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrAfterXYears) {
                lsResult = "on or after X years";
            }
            else if (poOperator == ConditionOperatorEnum.dcoOnOrAfterXHours) {
                lsResult = "on or after X hours";
            }
            else {
                lsResult = string.Empty;
            }
            // In this builder the words only feed error text and never appear in the generated
            // SQL.
            return lsResult;

        }
    }
}
