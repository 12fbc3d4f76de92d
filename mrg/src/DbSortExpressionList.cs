/*
 * Keeps DbSortExpression entries in insertion order in one OrderedDictionary, using the same
 * lookup and self-enumeration scheme as DbParameters. The int and string overloads go through
 * Item<T> and Exist<T>, and GetEnumerator resets the shared miIndex and returns this. Each Add
 * stores the entry under a freshly generated GUID string, so entries never collide. Add does not
 * return that key, so callers have to rely on the order of addition.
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
    [ComDefaultInterface(typeof(mrg.IbDbSortExpressionList))]
    [Guid("C5787DBE-A880-4a4c-94B5-565D295C2070")]
    [ComVisible(true)]
    public class DbSortExpressionList : IEnumerator, IEnumerable
    {
        private OrderedDictionary mcolOrderExpression;
        int miIndex = -1;

        public DbSortExpressionList()
        {
            mcolOrderExpression = new OrderedDictionary();
        }

        public void Add(DbSortExpression poOrderExp)
        {
            // A new GUID per call means adding the same object twice gives two entries.
            mcolOrderExpression.Add(Guid.NewGuid().ToString(), poOrderExp);
        }

        public bool Exist(int vntIndexKey)
        {
            return Exist<int>(vntIndexKey);
        }

        public bool Exist(string vntIndexKey)
        {
            // String keys are used as given, with no lowercasing; a null key ends as false through
            // the caught NullReferenceException.
            return Exist<string>(vntIndexKey);
        }

        public DbSortExpression Item(int vntIndexKey)
        {
            return Item<int>(vntIndexKey);
        }

        public DbSortExpression Item(string vntIndexKey)
        {
            // A null key throws NullReferenceException here, and an unknown key returns null.
            return Item<string>(vntIndexKey);
        }

        public int Count
        {
            get
            {
                return mcolOrderExpression.Count;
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

        private DbSortExpression Item<T>(T vntIndexKey)
        {
            if ((vntIndexKey.GetType() == typeof(int)))
            {
                // Convert.ToInt32 turns the generic value into an int so that the positional
                // indexer, not the keyed one, is used.
                return (DbSortExpression)mcolOrderExpression[Convert.ToInt32(vntIndexKey)];
            }
            else
            {
                return (DbSortExpression)mcolOrderExpression[vntIndexKey.ToString()];
            }
        }
        public object Current
        {
            get
            {
                if (miIndex >= mcolOrderExpression.Count)
                {
                    return null;
                }

                return (DbSortExpression)mcolOrderExpression[miIndex];
            }
        }

        public bool MoveNext()
        {
            bool functionReturnValue = false;

            if (mcolOrderExpression.Count > 0)
            {
                miIndex = miIndex + 1;
                // Once the cursor passes Count, every further call returns false; Reset through
                // GetEnumerator is needed before walking again.
                functionReturnValue = (miIndex < mcolOrderExpression.Count);
            }
            return functionReturnValue;
        }
        public void Reset()
        {
            miIndex = -1;
        }
    }
}
