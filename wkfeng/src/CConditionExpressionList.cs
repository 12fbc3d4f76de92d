/*
 * Ordered collection of child condition expressions that CConditionExpression uses for its nested
 * groups. Entries sit in an OrderedDictionary, so they can be reached by position or by key, and
 * enumeration returns the expressions in insertion order.
 */
namespace wkfeng
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using WkfHelper;

    public class CConditionExpressionList : IEnumerable
    {
        /// <summary>
        /// CConditionExpressionList
        /// </summary>
        private OrderedDictionary mcolConditionExpression;
        public CConditionExpressionList()
        {
            mcolConditionExpression = new OrderedDictionary();
        }

        public void Add(CConditionExpression poConditionExp)
        {
            // Each entry gets a fresh GUID string as its key, so adding the same expression twice
            // makes two entries and keys never collide.
            mcolConditionExpression.Add(Guid.NewGuid().ToString(), poConditionExp);
        }

        public bool Exist(int piIndexKey)
        {
            // True when the position is below Count.
            return (piIndexKey < mcolConditionExpression.Count);
        }
        public bool Exist(string psIndexKey)
        {
            return mcolConditionExpression.Contains(psIndexKey);
        }
        public CConditionExpression Item(int piIndexKey)
        {
            return (CConditionExpression)mcolConditionExpression[piIndexKey];
        }
        public CConditionExpression Item(string psIndexKey)
        {
            return (CConditionExpression)mcolConditionExpression[psIndexKey];
        }
        public int Count
        {
            get
            {
                return mcolConditionExpression.Count;
            }
        }
        public IEnumerator GetEnumerator()
        {
            return mcolConditionExpression.Values.GetEnumerator();
        }

        /// <summary>
        /// Out-of-range positions and unknown keys are ignored here rather than passed to the
        /// dictionary, which throws for a bad position.
        /// </summary>
        internal void Remove(int piIndexKey)
        {
            if (piIndexKey < mcolConditionExpression.Count)
            {
                mcolConditionExpression.RemoveAt(piIndexKey);
            }
        }
        internal void Remove(string psIndexKey)
        {
            if (mcolConditionExpression.Contains(psIndexKey))
            {
                mcolConditionExpression.Remove(psIndexKey);
            }
        }
    }
}
