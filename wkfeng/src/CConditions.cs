/*
 * Ordered collection of leaf conditions for a CConditionExpression, built the same way as
 * CConditionExpressionList. It is an OrderedDictionary reached by position or key, and its
 * enumerator yields the conditions in insertion order.
 */
namespace wkfeng
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using WkfHelper;

    public class CConditions : IEnumerable
    {
        private OrderedDictionary mcolCondition;

        public CConditions()
        {
            mcolCondition = new OrderedDictionary();
        }

        public void Add(CCondition poCondition)
        {
            // Keys are new GUID strings, so every call adds a separate entry, even for a condition
            // that is already stored.
            mcolCondition.Add(Guid.NewGuid().ToString(), poCondition);
        }

        public bool Exist(int piIndexKey)
        {
            return (piIndexKey < mcolCondition.Count);
        }
        public bool Exist(string psIndexKey)
        {
            return mcolCondition.Contains(psIndexKey);
        }
        public CCondition Item(int piIndexKey)
        {
            return (CCondition)mcolCondition[piIndexKey];
        }
        public CCondition Item(string psIndexKey)
        {
            return (CCondition)mcolCondition[psIndexKey];
        }
        public int Count
        {
            get
            {
                return mcolCondition.Count;
            }
        }
        /// <summary>
        /// Does nothing when the position is not below Count or the key is absent.
        /// </summary>
        internal void Remove(int piIndexKey)
        {
            if (piIndexKey < mcolCondition.Count)
            {
                mcolCondition.RemoveAt(piIndexKey);
            }
        }
        internal void Remove(string psIndexKey)
        {
            if (mcolCondition.Contains(psIndexKey))
            {
                mcolCondition.Remove(psIndexKey);
            }
        }
        public IEnumerator GetEnumerator()
        {
            return mcolCondition.Values.GetEnumerator();
        }
    }
}
