/*
 * Represents a boolean filter tree built by the parser and evaluates it against GlobalParameters.
 * ConditionExpressionRule folds each reduced Condition into a ConditionExpression on the parse
 * stack. A lone condition becomes a new node, and a following AND/OR condition joins that node if
 * its operator matches; otherwise the node is wrapped as a child of a new node carrying the new
 * operator. Evaluate recurses through child expressions first and leaf conditions second,
 * combining every result with the node's operator.
 */
namespace wkfeng
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    public class ConditionExpression
    {
        #region Private Member Variables
        /// <summary>
        /// Leaf conditions keyed by generated GUID strings; OrderedDictionary keeps insertion
        /// order, so Values are evaluated in the order they were added.
        /// </summary>
        private OrderedDictionary mcolConditions;
        /// <summary>
        /// Nested child expressions, also keyed by GUID, evaluated before the leaf conditions.
        /// </summary>
        private OrderedDictionary mcolConditionExps;
        #endregion

        #region Properties
        public OrderedDictionary Conditions
        {
            get
            {
                return mcolConditions;
            }
        }

        public OrderedDictionary ConditionExpressions
        {
            get
            {
                return mcolConditionExps;
            }
        }

        /// <summary>
        /// The rule sets "AND" or "OR" here; Evaluate compares "OR" case-insensitively but "NOT"
        /// case-sensitively.
        /// </summary>
        private string msLogicalOperator = string.Empty; 
        public string LogicalOperator
        {
            get
            {
                return msLogicalOperator;
            }
            set
            {
                msLogicalOperator = value;
            }
        }

        #endregion

        #region Constructor
        public ConditionExpression() : base()
        {
            mcolConditions = new System.Collections.Specialized.OrderedDictionary();
            mcolConditionExps = new System.Collections.Specialized.OrderedDictionary();

            msLogicalOperator = "";
        }
        #endregion

        #region public Methods
        public bool Evaluate(GlobalParameters poGlobalParameters)
        {
            bool lbCurrentResult = false;
            string lsItemOperator = string.Empty;
            string lsLogicalOperator = string.Empty;
            bool lbResult;

            lbCurrentResult = true;
            // NOT combines its items with AND, and the final result is negated afterwards.
            if (msLogicalOperator == "NOT")
            {
                lsLogicalOperator = "And";
            }
            else
            {
                lsLogicalOperator = msLogicalOperator;
            }

            // The seed is the identity of the operator: true for AND or an empty operator, false
            // for OR. A node with no items therefore yields true under AND and false under OR. For
            // OR over false then true: false||false gives false, then true||false gives true.
            lbResult = (lsLogicalOperator.ToUpper() != "OR");
            foreach (ConditionExpression loChildCondExp in mcolConditionExps.Values)
            {
                lbCurrentResult = loChildCondExp.Evaluate(poGlobalParameters);

                if (lsLogicalOperator.ToUpper() == "OR")
                {
                    lbResult = (lbCurrentResult || lbResult);
                }
                else
                {
                    lbResult = (lbCurrentResult && lbResult);
                }
            }

            foreach (Condition loCond in mcolConditions.Values)
            {
                // lsItemOperator stays empty, so the condition's result text is parsed as a bool,
                // falling back to an integer where nonzero is true ("1" gives true, "0" false); on
                // that path the condition is evaluated a second time.
                lbCurrentResult = (bool.TryParse((lsItemOperator + loCond.Evaluate(poGlobalParameters)), out lbCurrentResult) ? lbCurrentResult : Convert.ToBoolean(int.Parse((lsItemOperator + loCond.Evaluate(poGlobalParameters)))));

                if (lsLogicalOperator.ToUpper() == "OR")
                {
                    lbResult = (lbCurrentResult || lbResult);
                }
                else
                {
                    lbResult = (lbCurrentResult && lbResult);
                }
            }

            // For NOT over true and false, the AND gives false and negation returns true.
            if (msLogicalOperator == "NOT")
            {
                lbResult = !lbResult;
            }

            return lbResult;
        }
        #endregion
    }

    public class ConditionExpressionRule : Renrato.Parser.Base.IRule
    {
        #region IRule Implementation
        void Renrato.Parser.Base.IRule.Reduce(Renrato.Parser.Base.IParser poParser, int plReductionID)
        {
            ConditionExpression loConRootExp = null;
            ConditionExpression loCondChildExp = null;
            Condition loCond = null;
            string lsLogicalOperator = string.Empty;
            string lsGuid = string.Empty;

            switch (plReductionID)
            {
                // Any reduction other than reFilterExpression1 wraps the Condition on top of the
                // stack into a new single-condition node with no operator.
                default:
                    loConRootExp = new ConditionExpression();

                    loCond = (Condition)poParser.Data.Pop();

                    loConRootExp.Conditions.Add(System.Guid.NewGuid().ToString(), loCond);
                    poParser.Data.Push(loConRootExp);
                    break;
                case (int)ReductionEnum.reFilterExpression1:
                    // For reFilterExpression1 the stack holds, from the top down: the right-hand
                    // Condition, the operator token and the left-hand ConditionExpression.
                    loCond = (Condition)poParser.Data.Pop();
                    
                    // The operator token's subtype is matched in upper case; any other subtype
                    // leaves lsLogicalOperator empty.
                    switch (((ParseObject)poParser.Data.Pop()).TokenSubType.ToUpper())
                    {
                        case "OR":
                            lsLogicalOperator = "OR";
                            break;
                        case "AND":
                            lsLogicalOperator = "AND";
                            break;
                    }
                    
                    loConRootExp = (ConditionExpression)poParser.Data.Pop();
                    // The first operator joined to a fresh node sets its operator, so "a AND b"
                    // yields one AND node holding two conditions.
                    if (string.IsNullOrEmpty(loConRootExp.LogicalOperator))
                    {
                        loConRootExp.LogicalOperator = lsLogicalOperator;

                        lsGuid = System.Guid.NewGuid().ToString();
                        loConRootExp.Conditions.Add(lsGuid, loCond);
                        poParser.Data.Push(loConRootExp);
                    }
                    else if (loConRootExp.LogicalOperator == lsLogicalOperator)
                    {
                        lsGuid = System.Guid.NewGuid().ToString();
                        loConRootExp.Conditions.Add(lsGuid, loCond);
                        poParser.Data.Push(loConRootExp);
                    }
                    else
                    {
                        // An operator change nests the left side: for "a AND b OR c", the AND node
                        // becomes a child of a new OR node holding c, giving (a AND b) OR c.
                        // Folding is strictly left to right, with no precedence of AND over OR.
                        loCondChildExp = loConRootExp;
                        loConRootExp = new ConditionExpression();
                        loConRootExp.LogicalOperator = lsLogicalOperator;

                        lsGuid = System.Guid.NewGuid().ToString();
                        loConRootExp.Conditions.Add(lsGuid, loCond);

                        lsGuid = System.Guid.NewGuid().ToString();
                        loConRootExp.ConditionExpressions.Add(lsGuid, loCondChildExp);
                        poParser.Data.Push(loConRootExp);
                    }
                    
                    break;
            }
        }
        #endregion
    }
}
