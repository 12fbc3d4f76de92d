/*
 * Stores DbParameter objects in one OrderedDictionary so they can be found by zero-based position
 * or by a string key that is lowercased on every add, lookup and remove, which makes keys
 * case-insensitive. The int and string overloads feed the generic Item<T> and Exist<T>. The class
 * is its own enumerator: GetEnumerator resets the shared miIndex and returns this, so MoveNext and
 * Current walk insertion order with a single cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;


namespace mrg
{
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]

    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(mrg.IbDbParameters))]
    [Guid("AB768B83-099C-4b16-9A8B-F70A039F0AB6")]
    [ComVisible(true)]
    public class DbParameters : IEnumerator, IEnumerable
    {
        private OrderedDictionary mcolParameters;
        int miIndex = -1;

        public DbParameters()
        {
            mcolParameters = new OrderedDictionary();
        }

        public void Add(DbParameter poParameter, string psKey)
        {
            // OrderedDictionary.Add throws ArgumentException for a duplicate key, including one
            // that differs only in case from a stored key.
            mcolParameters.Add(psKey.ToLower(), poParameter);
        }

        public bool Exist(int vntIndexKey)
        {
            return Exist<int>(vntIndexKey);
        }

        public bool Exist(string vntIndexKey)
        {
            // A null key makes GetType throw NullReferenceException inside Item<T>, which Exist<T>
            // catches and reports as false.
            return Exist<string>(vntIndexKey?.ToLower());
        }

        public DbParameter Item(int vntIndexKey)
        {
            return Item<int>(vntIndexKey);
        }

        public DbParameter Item(string vntIndexKey)
        {
            return Item<string>(vntIndexKey.ToString().ToLower());
        }

        public void Remove(string vntIndexKey)
        {
            mcolParameters.Remove(vntIndexKey.ToLower());
        }

        public void Remove(int vntIndexKey)
        {
            mcolParameters.RemoveAt(vntIndexKey);
        }

        public int Count
        {
            get
            {
                return mcolParameters.Count;
            }
        }

        public IEnumerator GetEnumerator()
        {
            ((IEnumerator)this).Reset();
            return this;
        }

        private bool Exist<T>(T vntIndexKey)
        {
            bool functionReturnValue = false;
            try
            {
                // A missing string key gives null and a bad position throws
                // ArgumentOutOfRangeException; both end as false.
                functionReturnValue = !(Item<T>(vntIndexKey) == null);
            }
            catch (System.IndexOutOfRangeException e)
            {
                functionReturnValue = false;
            }
            catch (System.ArgumentOutOfRangeException e)
            {
                functionReturnValue = false;
            }
            catch (System.NullReferenceException e)
            {
                functionReturnValue = false;
            }
            return functionReturnValue;
        }

        private DbParameter Item<T>(T vntIndexKey)
        {
            // Item<int>(2) reads the third entry by position, while Item<string>("2") looks up the
            // key "2".
            if ((vntIndexKey.GetType() == typeof(int)))
            {
                return (DbParameter)mcolParameters[Convert.ToInt32(vntIndexKey)];
            }
            else
            {
                return (DbParameter)mcolParameters[vntIndexKey.ToString()];
            }
        }
        public object Current
        {
            get
            {
                if (miIndex >= mcolParameters.Count)
                {
                    return null;
                }

                // Before the first MoveNext, miIndex is -1, so this index throws instead of
                // returning null.
                return (DbParameter)mcolParameters[miIndex];
            }
        }
        public bool MoveNext()
        {
            bool functionReturnValue = false;

            if (mcolParameters.Count > 0)
            {
                miIndex = miIndex + 1;
                // With two items the cursor goes to 0 (true), 1 (true) and 2 (false); an empty
                // collection stays at -1 and returns false.
                functionReturnValue = (miIndex < mcolParameters.Count);
            }
            return functionReturnValue;
        }
        public void Reset()
        {
            miIndex = -1;
        }
    }

}
