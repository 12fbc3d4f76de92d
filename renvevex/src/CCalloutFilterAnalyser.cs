/*
 * Evaluates an attribute-change filter tree against an entity's change log as a visitor: leaves
 * are compared with logged changes, and composite nodes combine their parts with AND or OR.
 * EvalAttributeChangeExp loads the change log and switches property-change mode on, then clears
 * all state once the tree has been accepted. When a node is entered, its result is stored under
 * its nesting depth; leaving the node reads the result back and steps the depth down. Outside
 * property-change mode the visit methods return false, except that leaves return true in
 * query-condition mode.
 */
using System;
using dmsHelper;
namespace renvevex
{
internal class CCalloutFilterAnalyser : IVisitor
	{
		
		private enum ActiveMode
		{
			amNotset = 0,
			amAnalysePropertyChange = 1,
			amAnalyseQueryCondition = 2
		}
		
		private ActiveMode meActiveMode;
		
		private CAttributeChangeList moObjChangeList;
		private int mlNodeLevel;
		private CKeyValueList mcolPropertyChangeOutCome;

		public CCalloutFilterAnalyser() : base() {
			meActiveMode = ActiveMode.amNotset;
		}

		public bool EvalAttributeChangeExp(IComposite poExpression, IChangeTracker poChangeTracker) {
			bool EvalAttributeChangeExpRet = default;
			moObjChangeList = poChangeTracker.GetChangeLog;
			meActiveMode = ActiveMode.amAnalysePropertyChange;
			mlNodeLevel = 0;
			mcolPropertyChangeOutCome = new CKeyValueList();
			EvalAttributeChangeExpRet = poExpression.Accept(this);
			mcolPropertyChangeOutCome = null;
			meActiveMode = ActiveMode.amNotset;
			moObjChangeList = null;
			return EvalAttributeChangeExpRet;
		}

		private bool AnalysePropertyChange(CAttributeChange poAttributeChange) {
			bool retAttributeChangeMatch = false;
			CAttributeChange objAttributeChange = null;
			bool lbTmp = false;

			// A leaf matches only if its attribute appears in the change log, and a null from or
			// to value in the filter matches any value. Example: a filter of status null→closed
			// matches a logged open→closed change; a filter of draft→closed does not.
			if (moObjChangeList.Exist(poAttributeChange.AttributeName)) {
				objAttributeChange = moObjChangeList.Item(poAttributeChange.AttributeName);
				if (!poAttributeChange.IsFromValueNull) {
					lbTmp = object.Equals(objAttributeChange.FromValue, poAttributeChange.FromValue);
				} else {
					lbTmp = true;
				}
				if (lbTmp) {
					if (poAttributeChange.IsToValueNull) {
						retAttributeChangeMatch = true;
					} else if (object.Equals(objAttributeChange.ToValue, poAttributeChange.ToValue)) {
						retAttributeChangeMatch = true;
					}
				}
			}
			return retAttributeChangeMatch;
		}

		private bool PropertyChangeEnterNode(IComposite poComposite) {
			bool retBool = false;
			bool lbTmp = false;
			mlNodeLevel += 1;
			var loCompos = (CAttributeChangeExpression)poComposite;

			// AND looks for the first false and OR for the first true, and the loop stops at the
			// first leaf that gives that deciding value. Example: OR over the leaves false and
			// true stops at the second, with lbTmp true.
			if (loCompos.LogicalOperator == LogicalOperatorEnum.dloAnd) {
				retBool = false;
				lbTmp = true;
			}
			if (loCompos.LogicalOperator == LogicalOperatorEnum.dloOr) {
				retBool = true;
			}
			foreach (ILeaf oLeaf in loCompos.Attributes) {
				lbTmp = oLeaf.Accept(this);
				if (lbTmp == retBool) {
					break;
				}
			}
			// Child expressions are visited only when the leaves have not decided the result. The
			// last value reached is stored under the current depth, and the method returns true
			// whatever the outcome.
			if (lbTmp != retBool)
				foreach (IComposite loChild in loCompos.AttributeChangeExpressions) {
					lbTmp = loChild.Accept(this);
					if (lbTmp == retBool) {
						break;
					}
				}
			mcolPropertyChangeOutCome.SetValue(mlNodeLevel.ToString(), lbTmp.ToString());
			return true;
		}

		private bool PropertyChangeLeaveNode(IComposite poComposite) {
			bool retBool = false;
			// Reads the stored outcome for this depth, defaulting to "False". A value that is not
			// a bool string is parsed as an integer, so "1" gives true and a non-numeric string
			// throws.
			var s = mcolPropertyChangeOutCome.GetValue(mlNodeLevel.ToString(), false.ToString());
			retBool = bool.TryParse(s, out retBool) ? retBool : Convert.ToBoolean(int.Parse(s));
			mlNodeLevel -= 1;
			return retBool;
		}

		public bool Visit(ILeaf poLeaf) {
			bool VisitRet = default;
			switch (meActiveMode) {
				case ActiveMode.amAnalysePropertyChange:
					VisitRet = AnalysePropertyChange((CAttributeChange)poLeaf);
					break;
				case ActiveMode.amAnalyseQueryCondition:
					VisitRet = true;
					break;
			}
			return VisitRet;
		}
		public bool VisitEnter(IComposite poComposite) {
			bool VisitEnterRet = default;
			if (meActiveMode == ActiveMode.amAnalysePropertyChange) {
				VisitEnterRet = PropertyChangeEnterNode(poComposite);
			}
			return VisitEnterRet;
		}
		public bool VisitLeave(IComposite poComposite) {
			bool VisitLeaveRet = default;
			if (meActiveMode == ActiveMode.amAnalysePropertyChange) {
				VisitLeaveRet = PropertyChangeLeaveNode(poComposite);
			}
			return VisitLeaveRet;
		}
	}

}
