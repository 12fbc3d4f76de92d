/*
 * Keeps an ordered, case-insensitive set of master-to-detail column pairings. Add builds one key
 * per pair and returns the existing pairing when that key is already present, so callers can add
 * the same pair repeatedly. String lookups must use the same combined key form, while integer
 * lookups follow insertion order.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;


namespace renvevex
{
    public class CColumnMap 
    {
        private string msMasterColumn=string.Empty;
        private string msDetailColumn=string.Empty;


        public string MasterColumn
        {
            get
            {
                return msMasterColumn;
            }
            set
            {
                // Stored trimmed; a null value throws on Trim.
                msMasterColumn = value.Trim();
            }
        }
        public string DetailColumn
        {
            get
            {
                return msDetailColumn;
            }
            set
            {
                msDetailColumn = value.Trim();
            }
        }
    }

    /// <summary>
    /// Marks Item as the default member for late-bound callers.
    /// </summary>
    [DefaultMemberAttribute("Item")]
    public class CColumnMapList : System.Collections.IEnumerable
    {
        private System.Collections.Specialized.OrderedDictionary mcolColumnMap;

        #region Constructor/Destructor
        public CColumnMapList()
        {
            this.mcolColumnMap = new OrderedDictionary(); 

        }

        #endregion
        #region Methods

        public CColumnMap Add(string psMasterColumn, string psDetailColumn)
        {
            // The key is built from the untrimmed arguments: Add("CustID", "CustomerID") gives
            // custid_customerid, and a later Add("CUSTID", "customerid") finds that key and
            // returns the first object.
            string lsColumnMapKey = (psMasterColumn + "_" + psDetailColumn).ToLower();

            if (this.mcolColumnMap.Contains(lsColumnMapKey.ToLower()) == false)
            {
                //Create a New Object
                CColumnMap oColumnMap = new CColumnMap();
                oColumnMap.MasterColumn = psMasterColumn;
                oColumnMap.DetailColumn = psDetailColumn;

                this.mcolColumnMap.Add(lsColumnMapKey.ToLower(),oColumnMap);
            }
            return (CColumnMap)this.mcolColumnMap[lsColumnMapKey.ToLower()];
        }

        public bool Exist( int piIndexKey)
        {
            return (piIndexKey >= 0) && (piIndexKey < this.mcolColumnMap.Count);
        }

        public bool Exist( string psIndexKey)
        {
            // Lowercasing lets any casing of master_detail find the entry.
            return (this.mcolColumnMap.Contains(psIndexKey.ToLower()));
        }

        public CColumnMap Item( int piIndexKey)
        {
            // An index out of range throws from OrderedDictionary, so call Exist(int) first.
            return this.mcolColumnMap[piIndexKey] as CColumnMap;
        }

        public CColumnMap Item( string psIndexKey)
        {
            // Returns null when the key is absent.
            return this.mcolColumnMap[psIndexKey.ToLower()] as CColumnMap;
        }

        public int Count
        {
            get
            {
                return this.mcolColumnMap.Count;
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates the CColumnMap values, not the keys, in insertion order.
            return this.mcolColumnMap.Values.GetEnumerator();
        }

        public void Remove( int piIndexKey)
        {
            // Indexes at or beyond Count are ignored, while negative indexes reach RemoveAt, which
            // throws.
            if (piIndexKey < this.mcolColumnMap.Count)
            {
                this.mcolColumnMap.RemoveAt(piIndexKey);
            }
        }


        public void Remove(string psIndexKey)
        {
            if (this.mcolColumnMap.Contains(psIndexKey.ToLower()))
            {
                this.mcolColumnMap.Remove(psIndexKey.ToLower());
            }

        }
        #endregion
    }
}
