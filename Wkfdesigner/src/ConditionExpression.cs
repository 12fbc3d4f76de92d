/*
 * Represents a tree of conditions joined by one logical operator, where each node holds nested
 * expressions and leaf Condition objects in insertion order. ToStringHashCode renders the tree
 * recursively, Remove prunes conditions tied to an activity at every level, and Register and
 * Unregister walk nested expressions before leaf conditions.
 */
using System;
using System.Text;
using System.Collections.Specialized;
namespace Wkfdesigner
{
	// A condition expression can contain either
	// a collection of conditions, or a collection of condition
	// expressions but not both.
	// The logical operator can be
	// And, Or or Not
	internal class ConditionExpression
	{
		#region Member Variables
		/// <summary>
		/// Compared exactly against "NOT"; any other value, such as And or Or, is written between
		/// items as given.
		/// </summary>
		private string msLogicalOperator = string.Empty;
		private OrderedDictionary mcolConditions;
		private OrderedDictionary mcolConditionExps;
		#endregion
		#region Properties
		public OrderedDictionary Conditions => mcolConditions;

		public OrderedDictionary ConditionExpressions => mcolConditionExps;

		public string LogicalOperator
		{
			get { return msLogicalOperator; }
			set { msLogicalOperator = value; }
		}
		#endregion
		#region Constructor
		/// <summary>
		/// Both collections are created here, so the properties never return null for a newly built
		/// expression.
		/// </summary>
		public ConditionExpression()
		{
			mcolConditions = new OrderedDictionary();
			mcolConditionExps = new OrderedDictionary();
			msLogicalOperator = "";
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Nested expressions are pruned first; conditions are then scanned from the end so
		/// RemoveAt does not shift entries still to be checked. Each condition needs a
		/// ConditionAttribute, since its ActivityID is read without a null check.
		/// </summary>
		public void Remove(string msActivity)
		{
			foreach (ConditionExpression loConditionExp in mcolConditionExps.Values)
			{
				loConditionExp.Remove(msActivity);
			}
			int llIndex;
			int llCount;
			llCount = mcolConditions.Count;
			for (llIndex = llCount; llIndex >= 1; llIndex += -1)
			{
				if (((Condition)mcolConditions[llIndex - 1]).ConditionAttribute.ActivityID == msActivity)
					mcolConditions.RemoveAt(llIndex - 1);
			}
		}
		public string ToStringHashCode(bool pbForDisplay = true)
		{
			string sRetVal = string.Empty;
			string sLogOp = string.Empty;

			sRetVal = "";
			// NOT joins its items with And and then wraps the whole result, so conditions a and b
			// give NOT (a And b).
			if (msLogicalOperator == "NOT")
				sLogOp = "And";
			else
				sLogOp = msLogicalOperator;

			StringBuilder loExpressionSB = new StringBuilder();
			foreach (ConditionExpression loConditionExp in mcolConditionExps.Values)
			{
				// Each item gets a leading space and is separated by the operator, so Or with
				// conditions a and b yields " a Or b".
				if (loExpressionSB.ToString().Length != 0)
					loExpressionSB.Append(" " + sLogOp);

				loExpressionSB.Append(" " + loConditionExp.ToStringHashCode(pbForDisplay));
			}

			StringBuilder loConditionsSB = new StringBuilder();
			foreach (Condition loCondition in mcolConditions.Values)
			{
				if (loConditionsSB.ToString().Length != 0)
					loConditionsSB.Append(" " + sLogOp);

				loConditionsSB.Append(" " + loCondition.ToStringHashCode(pbForDisplay));
			}

			// Nested expressions come before leaf conditions; when both exist they are joined once
			// more, giving " E Or  c1" with a double space because the condition text already
			// starts with one.
			if ((loExpressionSB.ToString().Length != 0) && (loConditionsSB.ToString().Length != 0))
				sRetVal = loExpressionSB.ToString() + " " + sLogOp + " " + loConditionsSB.ToString();
			else
				sRetVal = loExpressionSB.ToString() + loConditionsSB.ToString();

			// Trim removes the leading space only in the NOT case; other results keep it.
			if (msLogicalOperator == "NOT")
				sRetVal = "NOT (" + sRetVal.Trim() + ")";

			return sRetVal;
		}
		/// <summary>
		/// Walks nested expressions depth-first before this node's own conditions; Unregister uses
		/// the same order.
		/// </summary>
		public void Register()
		{
			foreach (ConditionExpression loConditionExp in mcolConditionExps.Values)
				loConditionExp.Register();

			foreach (Condition loCondition in mcolConditions.Values)
				loCondition.Register();
		}
		public void Unregister()
		{
			foreach (ConditionExpression loConditionExp in mcolConditionExps.Values)
				loConditionExp.Unregister();

			foreach (Condition loCondition in mcolConditions.Values)
				loCondition.Unregister();
		}
		#endregion
	}
}
