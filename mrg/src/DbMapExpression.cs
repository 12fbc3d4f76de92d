/*
 * Evaluates a tree of mapping expressions against one data row to produce a value of a requested
 * data type group. GetValue picks a typed evaluator from the target group. Each evaluator first
 * folds the results of nested expressions, which are evaluated recursively through their own
 * GetValue with a matching group. It then folds this node's variables, which are either constants
 * or column values read from the row. The single operator field drives the fold at this node:
 * arithmetic for numbers and dates, logic for booleans, and concatenation or a regular-expression
 * search for text. Nested nodes carry their own operators, so one tree can mix them.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;

namespace mrg
{
	/// <summary>
	/// DbMapExpression contains the information for how to resolve target column values from
	/// source column values by using mapping expression.  Expressions contain one or more
	/// Variables, which can either be a column value or a constant.  The expressions operators
	/// are used together with the variables to get the values that will be returned in the
	/// GetValue method.
	/// </summary>
	public class DbMapExpression
	{
		/// <summary>
		/// Operands read after the nested expressions; a column variable holds a DbColumn in Value
		/// whose ColumnName indexes the row, and a constant variable holds the raw value itself.
		/// </summary>
		private DbMapVariables mcolVariables;
		/// <summary>
		/// Child expressions, each evaluated in insertion order before any variable and folded in
		/// as one operand.
		/// </summary>
		private DbMapExpressions mcolMapExps;
		/// <summary>
		/// Only oAdd, oSubtract and oMultiply affect the numeric and date folds; oAnd, oOr, oXOr
		/// and oNot affect the boolean fold; oXOr and oRegx change the text result.
		/// </summary>
		private DbExpressionOperatorEnum meExpressionOperator;

		public enum DbExpressionOperatorEnum
		{
			oNotSet = 0,
			oAdd = 1,
			oSubtract = 2,
			oMultiply = 3,
			oAnd = 6, oOr = 7, oXOr = 8, oNot = 9,
			oRegx = 10
		}

		public DbMapVariables Variables
		{
			get { return mcolVariables; }
		}

		public DbMapExpressions MapExpressions
		{
			get { return mcolMapExps; }
		}

		public DbExpressionOperatorEnum ExpressionOperator
		{
			get { return meExpressionOperator; }
			set { meExpressionOperator = value; }
		}

		public DbMapExpression()
		{
			mcolVariables = new DbMapVariables();
			mcolMapExps = new DbMapExpressions();
			// The default oAdd sums numbers and concatenates text, but under the boolean fold it
			// falls into the default case and yields false.
			meExpressionOperator = DbExpressionOperatorEnum.oAdd;
		}

		/// <summary>
		/// Resolves the value determined by the expressions and variables and returns the result.
		/// </summary>
		/// <param name="poDataRow">The data row to get the column values from.</param>
		/// <param name="peDataTypeGroup">The data type group to return the result in.</param>
		/// <returns></returns>
		public object GetValue(DbDataRow poDataRow, DataTypeGroupEnum peDataTypeGroup)
		{
			bool lbResult;
			decimal ldecCurrency;
			DateTime ldtmDate;
			decimal ldecDecimal;
			double ldblDouble;
			int liInteger;
			float lflSingle;
			object loResult = null;
			string lsResult;
			DbBlob lodbResult = null;

			// Each branch returns a value boxed in the CLR type of its group; any group not listed
			// here, such as dtUnknown, yields null.
			if (peDataTypeGroup == DataTypeGroupEnum.dtBoolean)
			{
				lbResult = GetBooleanValue(poDataRow);
				return lbResult;
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtVarChar)
			{
				if (meExpressionOperator == DbExpressionOperatorEnum.oRegx)
				{
					// With oRegx the result is the first regex match found in the second variable
					// instead of a concatenation.
					lsResult = GetSearchString(poDataRow: poDataRow);
				}
				else
				{
					lsResult = GetStringValue(poDataRow);
				}
				return lsResult;
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtCharBLOB)
			{
				// Character BLOB targets get the same text as dtVarChar, wrapped in the text field
				// of a new DbBlob.
				lodbResult = new DbBlob();
				if (meExpressionOperator == DbExpressionOperatorEnum.oRegx)
				{
					lodbResult.text = GetSearchString(poDataRow: poDataRow);
				}
				else
				{
					lodbResult.text = GetStringValue(poDataRow);
				}
				loResult = lodbResult;
				lodbResult = null;

				return loResult;
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtCurrency)
			{
				ldecCurrency = GetCurrencyValue(poDataRow);
				return ldecCurrency;
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtDate)
			{
				ldtmDate = GetDateValue(poDataRow);
				// Date targets drop the time part of the folded value.
				return ldtmDate.Date;
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtDateTime)
			{
				ldtmDate = GetDateValue(poDataRow);
				return ldtmDate;
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtTime)
			{
				ldtmDate = GetDateValue(poDataRow);
				// Time targets keep only the time of day, placed on OA day zero; a fold of
				// 45000.75 becomes OA 0.75, which is 18:00 on that day.
				return DateTime.FromOADate(0).Date + ldtmDate.TimeOfDay;
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtDecimal)
			{
				// GetDecimalValue returns a boxed decimal, so this cast unboxes it.
				ldecDecimal = (decimal) GetDecimalValue(poDataRow);
				return ldecDecimal;
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtDouble)
			{
				ldblDouble = GetDoubleValue(poDataRow);
				return ldblDouble;
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtSingle)
			{
				lflSingle = GetSingleValue(poDataRow);
				return lflSingle;
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtInteger ||
					 peDataTypeGroup == DataTypeGroupEnum.dtUnsignedInteger)
			{
				// Unsigned integer targets share the signed 32-bit path.
				liInteger = GetIntegerValue(poDataRow);
				return liInteger;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Folds nested expressions, then variables, into one boolean. liIndex counts operands
		/// across both loops, so only the very first operand seeds lbInt. oAnd stops at the first
		/// false and oOr at the first true. oXOr toggles on each later true, so true, true, true
		/// gives true. oNot leaves the negation of the last operand read. Any other operator,
		/// including the default oAdd, returns false at once. With no operands the result is false.
		/// </summary>
		private bool GetBooleanValue(DbDataRow poDataRow)
		{
			bool lbResult = false;
			bool lbInt = false;
			DbColumn loMapColumn = null;
			bool lbHasBreak = false;
			int liIndex = 0;

			foreach (DbMapExpression loMapExp in mcolMapExps)
			{
				lbResult = Convert.ToBoolean(loMapExp.GetValue(poDataRow,
						   DataTypeGroupEnum.dtBoolean));
				// The first operand seeds the accumulator, so for oAnd and oOr the step below
				// combines it with itself and changes nothing.
				if (liIndex == 0)
				{
					lbInt = lbResult;
				}
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAnd:
						lbInt &= lbResult;
						if (lbInt == false)
						{
							lbHasBreak = true;
						}
						break;
					case DbExpressionOperatorEnum.oOr:
						lbInt |= lbResult;
						if (lbInt == true)
						{
							lbHasBreak = true;
						}
						break;
					case DbExpressionOperatorEnum.oXOr:
						// Skipping index 0 keeps the seed from being XORed with itself, which
						// would always give false.
						if (liIndex > 0)
						{
							lbInt ^= lbResult;
						}
						break;
					case DbExpressionOperatorEnum.oNot:
						lbInt = !lbResult;
						break;
					default:
						lbInt = false;
						lbHasBreak = true;
						break;
				}
				if (lbHasBreak)
				{
					break;
				}
				liIndex++;
			}

			// A short circuit in the nested-expression loop skips the variables entirely.
			if (!lbHasBreak)
			{
				foreach (DbMapVariable loVariable in mcolVariables)
				{
					if (loVariable.VariableType == DbMapVariable.MapVariableTypeEnum.mtColumnValue)
					{
						loMapColumn = (DbColumn) loVariable.Value;
						// A null column reads as false.
						lbResult = false;
						if (!poDataRow.Isnullvalue(loMapColumn.ColumnName))
						{
							lbResult = Convert.ToBoolean(poDataRow[loMapColumn.ColumnName]);
						}
						loMapColumn = null;
					}
					else
					{
						lbResult = Convert.ToBoolean(loVariable.Value);
					}
					// liIndex is still zero here only when there were no nested expressions, so
					// the first variable seeds the result.
					if (liIndex == 0)
					{
						lbInt = lbResult;
					}
					switch (meExpressionOperator)
					{
						case DbExpressionOperatorEnum.oAnd:
							lbInt &= lbResult;
							if (lbInt == false)
							{
								lbHasBreak = true;
							}
							break;
						case DbExpressionOperatorEnum.oOr:
							lbInt |= lbResult;
							if (lbInt == true)
							{
								lbHasBreak = true;
							}
							break;
						case DbExpressionOperatorEnum.oXOr:
							if (liIndex > 0)
							{
								lbInt ^= lbResult;
							}
							break;
						case DbExpressionOperatorEnum.oNot:
							lbInt = !lbResult;
							break;
						default:
							lbInt = false;
							lbHasBreak = true;
							break;
					}
					if (lbHasBreak)
					{
						break;
					}
					liIndex++;
				}
			}

			return lbInt;
		}

		/// <summary>
		/// Sesarches for value based on a regual expression.
		/// </summary>
		/// <param name="poDataRow"></param>
		/// <returns></returns>
		private string GetSearchString(DbDataRow poDataRow)
		{
			string lsResult = String.Empty;
			DbColumn loMapColumn = null;
			string lsResultString = String.Empty;
			// Needs at least two variables: the first one's value, as text, is the pattern, and
			// the second is the text searched; fewer than two makes the collection indexer throw.
			// A null pattern becomes empty, which matches the empty string, so the result is
			// empty. Nested expressions are not used here.
			string lsRegexFilter = mcolVariables.Item(0).Value == null ? "" : mcolVariables.Item(0).Value.ToString();
			DbMapVariable loVariable = mcolVariables.Item(1);

			if (loVariable.VariableType == DbMapVariable.MapVariableTypeEnum.mtColumnValue)
			{
				loMapColumn = (DbColumn)loVariable.Value;
				// A null row value leaves the searched text empty; a DbBlob value contributes its
				// text field instead of Convert.ToString of the object.
				if (poDataRow[loMapColumn.ColumnName] != null)
				{
					if (poDataRow.HasBlob)
					{
						if (poDataRow[loMapColumn.ColumnName] is DbBlob)
						{
							lsResult = ((DbBlob)poDataRow[loMapColumn.ColumnName]).text;
						}
						else
						{
							lsResult = Convert.ToString(poDataRow[loMapColumn.ColumnName]);
						}
					}
					else
					{
						lsResult = Convert.ToString(poDataRow[loMapColumn.ColumnName]);
					}
				}
			}
			else
			{
				lsResult = Convert.ToString(loVariable.Value);
			}

			// A pattern that is not valid regex syntax makes the Regex constructor throw
			// ArgumentException. Only the first match is kept: pattern \d+ on "ab12cd34" gives
			// "12", and no match gives an empty string.
			Regex loRegx = new Regex(lsRegexFilter);
			Match loMatch = loRegx.Match(lsResult);
			if (loMatch.Success)
			{
				lsResultString = loMatch.Value;
			}
			else
			{
				lsResultString = "";
			}

			return lsResultString;
		}

		/// <summary>
		/// Concatenates the results of nested expressions, each evaluated as dtVarChar, then the
		/// variables in order; null column values add nothing.
		/// </summary>
		private string GetStringValue(DbDataRow poDataRow)
		{
			DbBlob loBlobValue = null;
			DbColumn loMapColumn = null;
			StringBuilder loResult = new StringBuilder();

			foreach (DbMapExpression loMapExp in mcolMapExps)
			{
				loResult.Append(Convert.ToString(loMapExp.GetValue(poDataRow,
								DataTypeGroupEnum.dtVarChar)));
			}

			foreach (DbMapVariable loVariable in mcolVariables)
			{
				if (loVariable.VariableType == DbMapVariable.MapVariableTypeEnum.mtColumnValue)
				{
					loMapColumn = (DbColumn) loVariable.Value;
					if (poDataRow[loMapColumn.ColumnName] != null)
					{
						if (poDataRow.HasBlob)
						{
							if (poDataRow[loMapColumn.ColumnName] is DbBlob)
							{
								loBlobValue = (DbBlob)poDataRow[loMapColumn.ColumnName];
								loResult.Append(loBlobValue.text);
							}
							else
							{
								loResult.Append(Convert.ToString(
									poDataRow[loMapColumn.ColumnName]));
							}
						}
						else
						{
							loResult.Append(Convert.ToString(poDataRow[loMapColumn.ColumnName]));
						}
					}
					loMapColumn = null;
				}
				else
				{
					loResult.Append(Convert.ToString(loVariable.Value)); // MapVariableTypeEnum.mtConstantValue
				}
				// Under oXOr the loop stops after the first variable that leaves the text
				// non-empty, giving the first non-empty value: variables "", "x", "y" give "x".
				// Text from nested expressions also counts, so in that case only the first
				// variable is appended.
				if (meExpressionOperator == DbExpressionOperatorEnum.oXOr &&
					loResult.ToString().Length > 0)
				{
					break;
				}
			}

			return loResult.ToString();
		}

		/// <summary>
		/// The seed is the identity of the operator: 1 for oMultiply, 0 otherwise. Operators other
		/// than add, subtract and multiply leave the seed unchanged, so they return 0. Because
		/// subtraction also starts from 0, every operand is subtracted: operands 10 and 3 under
		/// oSubtract give -13.
		/// </summary>
		private decimal GetCurrencyValue(DbDataRow poDataRow)
		{
			decimal lcurResult = (meExpressionOperator == DbExpressionOperatorEnum.oMultiply) ? (decimal) 1 : (decimal) 0;
			decimal lcurOperand = (decimal) 0;
			DbColumn loMapColumn = null;

			foreach (DbMapExpression loMapExp in mcolMapExps)
			{
				lcurOperand = Convert.ToDecimal(loMapExp.GetValue(poDataRow,
							  DataTypeGroupEnum.dtCurrency));
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						lcurResult += lcurOperand;
						break;
					case DbExpressionOperatorEnum.oSubtract:
						lcurResult -= lcurOperand;
						break;
					case DbExpressionOperatorEnum.oMultiply:
						lcurResult *= lcurOperand;
						break;
				}
			}

			foreach (DbMapVariable loVariable in mcolVariables)
			{
				if (loVariable.VariableType == DbMapVariable.MapVariableTypeEnum.mtColumnValue)
				{
					loMapColumn = (DbColumn) loVariable.Value;
					// A null column counts as zero, which under oMultiply makes the whole product
					// zero.
					lcurOperand = (decimal) 0;
					if (!poDataRow.Isnullvalue(loMapColumn.ColumnName))
					{
						lcurOperand = Convert.ToDecimal(poDataRow[loMapColumn.ColumnName]);
					}
					loMapColumn = null;
				}
				else
				{
					lcurOperand = Convert.ToDecimal(loVariable.Value); //MapVariableTypeEnum.mtConstantValue
				}
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						lcurResult += lcurOperand;
						break;
					case DbExpressionOperatorEnum.oSubtract:
						lcurResult -= lcurOperand;
						break;
					case DbExpressionOperatorEnum.oMultiply:
						lcurResult *= lcurOperand;
						break;
				}
			}

			return lcurResult;
		}

		/// <summary>
		/// Same fold as GetCurrencyValue, but operands stay objects and are converted at each step;
		/// the object return type boxes the decimal for GetValue.
		/// </summary>
		private object GetDecimalValue(DbDataRow poDataRow)
		{
			decimal ldecResult = (meExpressionOperator == DbExpressionOperatorEnum.oMultiply) ? 1m : 0m;
			object loOperand = null;
			DbColumn loMapColumn = null;

			foreach (DbMapExpression loMapExp in mcolMapExps)
			{
				loOperand = loMapExp.GetValue(poDataRow, DataTypeGroupEnum.dtDecimal);
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						ldecResult = ldecResult + Convert.ToDecimal(loOperand);
						break;
					case DbExpressionOperatorEnum.oSubtract:
						ldecResult = ldecResult - Convert.ToDecimal(loOperand);
						break;
					case DbExpressionOperatorEnum.oMultiply:
						ldecResult = ldecResult * Convert.ToDecimal(loOperand);
						break;
				}
			}

			foreach (DbMapVariable loVariable in mcolVariables)
			{
				if (loVariable.VariableType == DbMapVariable.MapVariableTypeEnum.mtColumnValue)
				{
					loMapColumn = (DbColumn) loVariable.Value;
					// A null column leaves the operand null, and Convert.ToDecimal of null gives
					// 0.
					loOperand = null;
					if (!poDataRow.Isnullvalue(loMapColumn.ColumnName))
					{
						loOperand = poDataRow[loMapColumn.ColumnName];
					}
					loMapColumn = null;
				}
				else
				{
					loOperand = loVariable.Value; // MapVariableTypeEnum.mtConstantValue
				}
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						ldecResult = ldecResult + Convert.ToDecimal(loOperand);
						break;
					case DbExpressionOperatorEnum.oSubtract:
						ldecResult = ldecResult - Convert.ToDecimal(loOperand);
						break;
					case DbExpressionOperatorEnum.oMultiply:
						ldecResult = ldecResult * Convert.ToDecimal(loOperand);
						break;
				}
			}

			return ldecResult;
		}

		/// <summary>
		/// Same fold in double precision; null columns count as 0.0.
		/// </summary>
		private double GetDoubleValue(DbDataRow poDataRow)
		{
			double ldblResult = (meExpressionOperator == DbExpressionOperatorEnum.oMultiply) ? 1.0 : 0.0;
			double ldblOperand = 0.0;
			DbColumn loMapColumn = null;

			foreach (DbMapExpression loMapExp in mcolMapExps)
			{
				ldblOperand = Convert.ToDouble(loMapExp.GetValue(poDataRow,
							  DataTypeGroupEnum.dtDouble));
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						ldblResult += ldblOperand;
						break;
					case DbExpressionOperatorEnum.oSubtract:
						ldblResult -= ldblOperand;
						break;
					case DbExpressionOperatorEnum.oMultiply:
						ldblResult *= ldblOperand;
						break;
				}
			}

			foreach (DbMapVariable loVariable in mcolVariables)
			{
				if (loVariable.VariableType == DbMapVariable.MapVariableTypeEnum.mtColumnValue)
				{
					loMapColumn = (DbColumn) loVariable.Value;
					ldblOperand = 0.0;
					if (!poDataRow.Isnullvalue(loMapColumn.ColumnName))
					{
						ldblOperand = Convert.ToDouble(poDataRow[loMapColumn.ColumnName]);
					}
					loMapColumn = null;
				}
				else
				{
					ldblOperand = Convert.ToDouble(loVariable.Value); // MapVariableTypeEnum.mtConstantValue
				}
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						ldblResult += ldblOperand;
						break;
					case DbExpressionOperatorEnum.oSubtract:
						ldblResult -= ldblOperand;
						break;
					case DbExpressionOperatorEnum.oMultiply:
						ldblResult *= ldblOperand;
						break;
				}
			}

			return ldblResult;
		}

		/// <summary>
		/// Same fold in 32-bit integers. Convert.ToInt32 rounds fractional inputs to the nearest
		/// even integer, so 2.5 gives 2 and 3.5 gives 4, and it throws OverflowException for values
		/// outside the Int32 range.
		/// </summary>
		private int GetIntegerValue(DbDataRow poDataRow)
		{
			int liResult = (meExpressionOperator == DbExpressionOperatorEnum.oMultiply) ? 1 : 0;
			int liOperand = 0;
			DbColumn loMapColumn = null;

			foreach (DbMapExpression loMapExp in mcolMapExps)
			{
				liOperand = Convert.ToInt32(loMapExp.GetValue(poDataRow,
							DataTypeGroupEnum.dtInteger));
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						liResult += liOperand;
						break;
					case DbExpressionOperatorEnum.oSubtract:
						liResult -= liOperand;
						break;
					case DbExpressionOperatorEnum.oMultiply:
						liResult *= liOperand;
						break;
				}
			}

			foreach (DbMapVariable loVariable in mcolVariables)
			{
				if (loVariable.VariableType == DbMapVariable.MapVariableTypeEnum.mtColumnValue)
				{
					loMapColumn = (DbColumn) loVariable.Value;
					liOperand = 0;
					if (!poDataRow.Isnullvalue(loMapColumn.ColumnName))
					{
						liOperand = Convert.ToInt32(poDataRow[loMapColumn.ColumnName]);
					}
					loMapColumn = null;
				}
				else
				{
					liOperand = Convert.ToInt32(loVariable.Value); // MapVariableTypeEnum.mtConstantValue
				}
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						liResult += liOperand;
						break;
					case DbExpressionOperatorEnum.oSubtract:
						liResult -= liOperand;
						break;
					case DbExpressionOperatorEnum.oMultiply:
						liResult *= liOperand;
						break;
				}
			}

			return liResult;
		}

		/// <summary>
		/// Same fold in single precision; nested expressions are also evaluated as dtSingle.
		/// </summary>
		private float GetSingleValue(DbDataRow poDataRow)
		{
			float lflResult = (meExpressionOperator == DbExpressionOperatorEnum.oMultiply) ? 1.0F : 0.0F;
			float lflOperand = 0.0F;
			DbColumn loMapColumn = null;

			foreach (DbMapExpression loMapExp in mcolMapExps)
			{
				lflOperand = Convert.ToSingle(loMapExp.GetValue(poDataRow,
							 DataTypeGroupEnum.dtSingle));
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						lflResult += lflOperand;
						break;
					case DbExpressionOperatorEnum.oSubtract:
						lflResult -= lflOperand;
						break;
					case DbExpressionOperatorEnum.oMultiply:
						lflResult *= lflOperand;
						break;
				}
			}

			foreach (DbMapVariable loVariable in mcolVariables)
			{
				if (loVariable.VariableType == DbMapVariable.MapVariableTypeEnum.mtColumnValue)
				{
					loMapColumn = (DbColumn) loVariable.Value;
					lflOperand = 0.0F;
					if (!poDataRow.Isnullvalue(loMapColumn.ColumnName))
					{
						lflOperand = Convert.ToSingle(poDataRow[loMapColumn.ColumnName]);
					}
					loMapColumn = null;
				}
				else
				{
					lflOperand = Convert.ToSingle(loVariable.Value); // MapVariableTypeEnum.mtConstantValue
				}
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						lflResult += lflOperand;
						break;
					case DbExpressionOperatorEnum.oSubtract:
						lflResult -= lflOperand;
						break;
					case DbExpressionOperatorEnum.oMultiply:
						lflResult *= lflOperand;
						break;
				}
			}

			return lflResult;
		}

		/// <summary>
		/// Folds dates as OLE Automation day counts, where the integer part is days and the
		/// fraction is time of day. Unlike the numeric folds, the seed is always 0, so oMultiply
		/// always gives OA day zero. A column at OA 45000.25 plus a constant 1.5 gives 45001.75,
		/// which is one day and twelve hours later.
		/// </summary>
		private DateTime GetDateValue(DbDataRow poDataRow)
		{
			double lldbResult = 0.0;
			double lldbOperand = 0.0;
			DbColumn loMapColumn = null;

			foreach (DbMapExpression loMapExp in mcolMapExps)
			{
				lldbOperand = ToOADateDouble(loMapExp.GetValue(poDataRow,
							  DataTypeGroupEnum.dtDateTime));
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						lldbResult += lldbOperand;
						break;
					case DbExpressionOperatorEnum.oSubtract:
						lldbResult -= lldbOperand;
						break;
					case DbExpressionOperatorEnum.oMultiply:
						lldbResult *= lldbOperand;
						break;
				}
			}

			foreach (DbMapVariable loVariable in mcolVariables)
			{
				if (loVariable.VariableType == DbMapVariable.MapVariableTypeEnum.mtColumnValue)
				{
					loMapColumn = (DbColumn) loVariable.Value;
					lldbOperand = 0.0;
					if (!poDataRow.Isnullvalue(loMapColumn.ColumnName))
					{
						lldbOperand = ToOADateDouble(poDataRow[loMapColumn.ColumnName]);
					}
					loMapColumn = null;
				}
				else
				{
					lldbOperand = Convert.ToDouble(loVariable.Value); // MapVariableTypeEnum.mtConstantValue
				}
				switch (meExpressionOperator)
				{
					case DbExpressionOperatorEnum.oAdd:
						lldbResult += lldbOperand;
						break;
					case DbExpressionOperatorEnum.oSubtract:
						lldbResult -= lldbOperand;
						break;
					case DbExpressionOperatorEnum.oMultiply:
						lldbResult *= lldbOperand;
						break;
				}
			}

			// FromOADate throws ArgumentException when the total falls outside the OA date range.
			return DateTime.FromOADate(lldbResult);
		}

		private static double ToOADateDouble(object poValue)
		{
			if (poValue is DateTime)
			{
				return ((DateTime) poValue).ToOADate();
			}
			return Convert.ToDouble(poValue);
		}
	}
}
