/*
 * Ordered string-to-string map whose enumerator yields only the values, in insertion order.
 * DefaultMember marks Item as the default member for late-bound callers.
 */
namespace wkfeng
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Reflection;

    [DefaultMember("Item")]
    public class CKeyValueCollection : IEnumerable
    {
        private OrderedDictionary moKeyIndex;

        public CKeyValueCollection()
        {
            moKeyIndex = new OrderedDictionary();
        }

        public void Add(string psKey, string psValue)
        {
            // Acts as an upsert: an existing key gets the new value in its original position
            // instead of raising a duplicate-key error.
            if (moKeyIndex.Contains(psKey))
            {
                moKeyIndex[psKey] = psValue;
                return;
            }
            moKeyIndex.Add(psKey, psValue);
        }

        public void Remove(int piIndexKey)
        {
            // Unlike Remove(string), this has no guard, so a position outside the list throws
            // ArgumentOutOfRangeException from OrderedDictionary.
            moKeyIndex.RemoveAt(piIndexKey);
        }

        public void Remove(string psIndexKey)
        {
            if (moKeyIndex.Contains(psIndexKey))
            {
                moKeyIndex.Remove(psIndexKey);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return moKeyIndex.Values.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return moKeyIndex.Count;
            }
        }

        public bool Exist(int piIndexKey)
        {
            // Probes the position by reading it; the dictionary throws for an out-of-range
            // position, and the catch turns that into false.
            try
            {
                string sTemp = (string)moKeyIndex[piIndexKey];
            }
            catch
            {
                return false;
            }
            return true;
        }

        public bool Exist(string psIndexKey)
        {
            return moKeyIndex.Contains(psIndexKey);
        }

        public string Item(int piIndexKey)
        {
            return (string)moKeyIndex[piIndexKey];
        }

        public string Item(string psIndexKey)
        {
            return (string)moKeyIndex[psIndexKey];
        }
    }
}
