/*
 * Keeps COrderExpression terms in insertion order inside an OrderedDictionary, so callers can read
 * them by position or by key and enumerate them in the order they were added. Each term is stored
 * under a newly generated GUID string, and the enumerator walks the stored values rather than the
 * keys.
 */
namespace wkfeng
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    public class COrderExpressionList : System.Collections.IEnumerable
    {
        private OrderedDictionary mcolOrderExpression;

        public void Add(COrderExpression poOrderExp)
        {
            // A fresh GUID key on every call means the same term can be added twice, and the order
            // follows the order of the calls.
            mcolOrderExpression.Add(System.Guid.NewGuid().ToString(), poOrderExp);
        }

        public bool Exist(int piIndexKey)
        {
            if (piIndexKey < mcolOrderExpression.Count)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Exist(string psIndexKey)
        {
            if (mcolOrderExpression.Contains(psIndexKey))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public COrderExpression Item(int piIndexKey)
        {
            // Position lookup uses the OrderedDictionary index, so an index past the end throws
            // rather than returning null.
            return (COrderExpression)(mcolOrderExpression[piIndexKey]);
        }

        public COrderExpression Item(string psIndexKey)
        {
            return (COrderExpression)(mcolOrderExpression[psIndexKey]);
        }

        public int Count
        {
            get
            {
                return mcolOrderExpression.Count;
            }
        }

        internal void Remove(int piIndexKey)
        {
            // The bound check makes an index at or past Count a silent no-op.
            if (piIndexKey < mcolOrderExpression.Count)
            {
                mcolOrderExpression.RemoveAt(piIndexKey);
            }
        }

        internal void Remove(string psIndexKey)
        {
            if (mcolOrderExpression.Contains(psIndexKey))
            {
                mcolOrderExpression.Remove(psIndexKey);
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return mcolOrderExpression.Values.GetEnumerator();
        }

        public COrderExpressionList() : base()
        {
            mcolOrderExpression = new OrderedDictionary();
        }
    }
}
