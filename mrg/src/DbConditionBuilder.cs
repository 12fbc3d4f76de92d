/*
 * Turns a tree of condition expressions and leaf conditions into a SQL criteria string by walking
 * it as a visitor over a string stack. ToStringHashCode seeds the stack with a start marker and
 * starts the walk. VisitEnter pushes an opening marker for each expression, Visit pushes one
 * encoded clause per leaf, and VisitLeave pops back to that marker, joins the popped clauses with
 * AND or OR and pushes the bracketed result. The stack, alias, parameters and SQL builder are
 * instance state, so one builder serves one build at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using renvevex;
using dmsHelper;

namespace mrg
{
    /// <summary>
    /// Summary description for DbConditionBuilder.
    /// </summary>
    internal class DbConditionBuilder : IVisitor
    {
        private const int BLOCK_SIZE = 50;
        /// <summary>
        /// Bottom marker of the stack. VisitLeave also stops popping at it, and ToStringHashCode
        /// expects it directly under the final result.
        /// </summary>
        const string START_TOKEN = "$";
        const string OPEN_EXPRESSION = " (";
        const string CLOSE_EXPRESSION = ") ";

        private string msAlias = string.Empty;

        private DbGenericEncoder moEncoder;
        private IComposite moCriteria;
        private DbParameters moParameters;
        private Stack<string> maStack;

        private IDbSqlBuilder moSqlBuilder;

        private void Push(string psValue)
        {
            maStack.Push(psValue);
        }

        private string Pop()
        {
            return maStack.Pop();
        }

        /// <summary>
		/// Generate SQL string for the current Composite Criteria.
		/// </summary>
		/// <param name="poSqlBuilder"></param>
		/// <param name="poCriteria"></param>
		/// <param name="poParameters"></param>
		/// <param name="psAlias"></param>
		/// <returns></returns>
		public string ToStringHashCode(IDbSqlBuilder poSqlBuilder, IComposite poCriteria, DbParameters poParameters, string psAlias)
        {
            string lsSQLText = string.Empty;

            if (poCriteria == null)
                return "";

            moCriteria = poCriteria;
            moParameters = poParameters;
            moSqlBuilder = poSqlBuilder;

            // Clears anything an earlier call left on the shared stack, for example after a Visit
            // threw part way through.
            if (maStack != null)
				maStack.Clear();

			msAlias = psAlias;

			Push(START_TOKEN);

			if (poCriteria.Accept(this))
			{
				// Example: one expression with leaves A and B under AND leaves the stack as $ then
				// " (A AND B) ". The first Pop returns the bracketed text, and the second must be
				// the start marker; otherwise the result is discarded.
				lsSQLText = Pop();
				// Only the start marker on top means every expression was empty, such as a root
				// with no leaves, so the result is an empty string.
				if (lsSQLText == START_TOKEN)
					lsSQLText = "";
				else if (Pop() != START_TOKEN)
					lsSQLText = "";
            }

            string lsToStringHashCode = lsSQLText;
			// The criteria reference is held only for the duration of the call.
			moCriteria = null;
            return lsToStringHashCode;
        }

		/// <summary>
		/// Constructor
		/// </summary>
		public DbConditionBuilder()
        {
            maStack = new Stack<string>();
            moEncoder = new DbGenericEncoder();
        }

		/// <summary>
		/// For IVisitor interface implementation
		/// </summary>
		/// <param name="poLeaf"></param>
		/// <returns></returns>
		public bool Visit(ILeaf poLeaf)
        {
            string lsValue = string.Empty;
            DbCondition loCondition = (DbCondition)poLeaf;

			// User-defined values come from the parameter keyed by the attribute name, not from
			// Value. A parameter marked null becomes the literal NULL.
			if (loCondition.ValueType == DbConditionValueTypeEnum.dcvtUserDefined)
			{
				if (moParameters.Item(loCondition.AttributeName).IsNullValue)
					lsValue = "NULL";
				else
					lsValue = moParameters.Item(loCondition.AttributeName).Value;
			}
			else
			{
				// The null operator ignores Value entirely.
				if (loCondition.Operator == DbConditionOperatorEnum.dcoNull)
					lsValue = "NULL";
				else
					lsValue = (loCondition.Value == null ? "" : loCondition.Value.ToString());
			}

			// The comparison is case-insensitive, so a constant string such as "null" also skips
			// encoding and reaches the SQL builder unchanged.
			if (string.Compare(lsValue, "NULL", true) != 0)
			{
				DataTypeGroupEnum leDataTypeGroup = loCondition.AttributeDataType;
				
				if (leDataTypeGroup == DataTypeGroupEnum.dtInteger ||
					leDataTypeGroup == DataTypeGroupEnum.dtUnsignedInteger)
				{
					// IN and NOT IN values pass through unparsed. Every other operator needs a
					// single integer here.
					if (loCondition.Operator != DbConditionOperatorEnum.dcoIn &&
						loCondition.Operator != DbConditionOperatorEnum.dcoNotIn)
					{
						// NumberStyles.Integer allows surrounding spaces and a leading sign, so "
						// -0012 " becomes "-12". An empty or non-numeric value throws
						// FormatException.
						lsValue = decimal.Parse(lsValue, System.Globalization.NumberStyles.Integer).ToString();
					}
				}
				else if (leDataTypeGroup == DataTypeGroupEnum.dtVarChar ||
					leDataTypeGroup == DataTypeGroupEnum.dtCharBLOB)
				{
				}
				else if (leDataTypeGroup == DataTypeGroupEnum.dtBoolean)
				{
					// Example: "True" parses directly, "2" fails TryParse and becomes true through
					// int.Parse, and "yes" throws FormatException.
					bool lbBool;

                        // Boolean requires special handling, because TryParse expects "true" to be true boolean.
                        bool success = bool.TryParse(lsValue, out lbBool);

                        // However, since we are getting numbers from database, the above would fail.
                        // In such case, we can simply use the fact that any non-zero number is boolean true.
                        if (success == false)
                                lbBool = Convert.ToBoolean(int.Parse(lsValue));
					
					lsValue = moEncoder.EncodeBoolean(lbBool);
				}
				else if (leDataTypeGroup == DataTypeGroupEnum.dtDate ||
					leDataTypeGroup == DataTypeGroupEnum.dtDateTime ||
					leDataTypeGroup == DataTypeGroupEnum.dtTime)
				{
					// DateTime.Parse uses the current culture, so the accepted text depends on the
					// machine's settings.
					DateTime ldtDate = DateTime.Parse(lsValue);
					lsValue = moEncoder.EncodeDate(ldtDate);
				}
				else if (leDataTypeGroup == DataTypeGroupEnum.dtCurrency)
				{
					// Currency style accepts the current culture's symbol and thousands separators
					// before the encoder formats the number.
					decimal ldDecimal = decimal.Parse(lsValue, System.Globalization.NumberStyles.Currency);
					lsValue = moEncoder.EncodeCurrency(ldDecimal);
				}
				else if (leDataTypeGroup == DataTypeGroupEnum.dtDecimal)
				{
					// Decimal text is handed to the encoder as a string, without parsing here.
					lsValue = moEncoder.EncodeDecimal(lsValue);
				}
				else if (leDataTypeGroup == DataTypeGroupEnum.dtDouble)
				{
					lsValue = moEncoder.EncodeDouble(double.Parse(lsValue));
				}
				else if (leDataTypeGroup == DataTypeGroupEnum.dtSingle)
				{
					lsValue = moEncoder.EncodeSingle(float.Parse(lsValue));
				}
			}

			// The SQL builder forms the clause from the alias, the attribute name, the type and
			// operator as integers, and the already encoded value.
			var lsCondition = moSqlBuilder.CriteriaClause(msAlias,
															loCondition.AttributeName,
															(int)loCondition.AttributeDataType,
															(int)loCondition.Operator,
															lsValue);
			
			Push(lsCondition);

			// Always true, so the walk goes on to the remaining leaves.
			return true;
        }

		/// <summary>
		/// For IVisitor interface implementation.
		/// </summary>
		/// <param name="poComposite"></param>
		/// <returns></returns>
		public bool VisitEnter(IComposite poComposite)
        {
            // The cast throws if the composite is not a DbConditionExpression. Its result is
            // discarded.
            _ = (DbConditionExpression)poComposite;
            Push(OPEN_EXPRESSION);

            return true;
        }

		/// <summary>
		/// For IVisitor interface implementation.
		/// </summary>
		/// <param name="poComposite"></param>
		/// <returns></returns>
		public bool VisitLeave(IComposite poComposite)
        {
            string lsComposite = string.Empty;
			string lsOperator = string.Empty;

			DbConditionExpression loCondExp = (DbConditionExpression)poComposite;
			// Any other operator value leaves the separator empty, so clauses are joined with
			// nothing between them.
			if (loCondExp.LogicalOperator == DbLogicalOperatorEnum.dloAnd)
				lsOperator = " AND ";
			else if (loCondExp.LogicalOperator == DbLogicalOperatorEnum.dloOr)
				lsOperator = " OR ";

			// Pops come in reverse push order, so each popped clause is prepended, which restores
			// the original order. For A then B under OR, B is popped first and the result is "A OR
			// B".
			string lsCondition = Pop();
			while (lsCondition != OPEN_EXPRESSION && lsCondition != START_TOKEN)
			{
				if (string.IsNullOrEmpty(lsComposite))
					lsComposite = lsCondition;
				else
					lsComposite = lsCondition + lsOperator + lsComposite;

				lsCondition = Pop();
			}
			
			// An expression with no clauses pushes nothing, so it vanishes from its parent. The
			// loop has already popped its opening marker.
			if (!string.IsNullOrEmpty(lsComposite))
			{
				lsComposite = OPEN_EXPRESSION + lsComposite + CLOSE_EXPRESSION;
				Push(lsComposite);
			}
			
			return true;
		}
	}
}
