/*
 * Inner node of the condition tree that groups child expressions and leaf conditions under one
 * logical operator, And by default. Accept walks the tree depth-first for a visitor: it enters
 * this node, visits all child expressions before its own conditions, and then leaves.
 */
namespace wkfeng
{
    using WkfHelper;

    public class CConditionExpression : ICompositeNode
    {
        /// <summary>
        /// CConditionExpression
        /// </summary>
        private CConditions mcolConditions;
        private CConditionExpressionList mcolConditionExps;
        private LogicalOperatorEnum meLogicalOperator;

        public CConditionExpression()
        {
            this.mcolConditions = new CConditions();
            this.mcolConditionExps = new CConditionExpressionList();
            this.meLogicalOperator = LogicalOperatorEnum.dloAnd;
        }

        /// <summary>
        /// IConditions
        /// </summary>
        public CConditions Conditions
        {
            get
            {
                return this.mcolConditions;
            }
        }

        /// <summary>
        /// IConditionExpressions
        /// </summary>
        public CConditionExpressionList ConditionExpressions
        {
            get
            {
                return this.mcolConditionExps;
            }
        }

        public LogicalOperatorEnum LogicalOperator
        {
            get
            {
                return this.meLogicalOperator;
            }
            set
            {
                this.meLogicalOperator = value;
            }
        }

        /// <summary>
        /// A false from any child stops the walk: the remaining children are skipped, VisitLeave is
        /// not called, and false goes up to the parent, which stops in turn. If VisitEnter returns
        /// false, the children are skipped but vMoveNext stays true, so VisitLeave still runs and
        /// its result is returned.
        /// </summary>
        public bool Accept(IVisitor poVisitor)
        {
            bool vAccept = false;
            bool vMoveNext = true;
            if (poVisitor.VisitEnter(this))
            {
                foreach (CConditionExpression Conditionexp in this.mcolConditionExps)
                {
                    vMoveNext = Conditionexp.Accept(poVisitor);
                    if (!vMoveNext)
                    {
                        break;
                    }
                }
                if (vMoveNext)
                {
                    foreach (CCondition Condition in this.mcolConditions)
                    {
                        vMoveNext = Condition.Accept(poVisitor);
                        if (!vMoveNext)
                        {
                            break;
                        }
                    }
                }
            }
            if (vMoveNext)
            {
                vAccept = poVisitor.VisitLeave(this);
            }
            return vAccept;
        }
    }
}
