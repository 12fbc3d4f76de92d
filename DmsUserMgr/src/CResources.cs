using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;

namespace DmsUserMgr
{
    /// <summary>
    /// This class holds the collection of <see cref="CResource"/> objects
    /// </summary>
    class CResources : IEnumerable
    {
        #region private data members

        private OrderedDictionary moResources = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes the new instances of <see cref="CResources"/> class
        /// </summary>
        public CResources()
        {
            moResources = new OrderedDictionary();
        }

        #endregion

        #region public methods 

        /// <summary>
        /// This property returns the <see cref="CResource"/> at the specified index
        /// </summary>
        public CResource this[int piIndexKey]
        {
            get
            {
                return (CResource)moResources[piIndexKey];
            }
        }

        /// <summary>
        /// This property returns the <see cref="CResource"/> at the specified key 
        /// </summary>
        public CResource this[string psIndexKey]
        {
            get
            {
                return (CResource)moResources[psIndexKey.ToLower().ToLower()];
            }
        }

        public bool GetExist(string pvIndexKey)
        {
            bool pbExist = false;

            if (moResources[pvIndexKey.ToLower()] != null)
            {
                pbExist = true;
            }
            return pbExist;
        }

        /// <summary>
        /// This property holds the number of <see cref="CResource"/> objects contained in <see cref="CResources"/> object
        /// </summary>
        public int Count
        {
            get
            {
                return moResources.Count;
            }
        }

        /// <summary>
        /// This method gets the enumerator for  <see cref="CResources"/> object collection
        /// </summary>
        /// <returns>This method returns the IEnumerator</returns>
        public IEnumerator GetEnumerator()
        {
            return moResources.Values.GetEnumerator();
        }

        /// <summary>
        /// This method adds the <see cref="CResource"/> object to the collection
        /// </summary>
        /// <param name="poResource">The <see cref="CResource"/> object to be added</param>
        public void Add(CResource poResource)
        {
            moResources.Add(poResource.ResourceID.ToLower().ToLower(), poResource);

        }

        /// <summary>
        /// This method removes the <see cref="CResource"/> object at the specified index from the collection
        /// </summary>
        /// <param name="piIndexKey">The index of the <see cref="CResource"/> object to be removed</param>
        public void Remove(int piIndexKey)	
        {
            moResources.RemoveAt(piIndexKey);
        }

        /// <summary>
        /// This method removes the <see cref="CResource"/> object with the specified key from the collection
        /// </summary>
        /// <param name="psIndexKey">The key of the <see cref="CResource"/> object to be removed</param>
        public void Remove(string psIndexKey)
        {
            moResources.Remove(psIndexKey.ToLower());
        }

        #endregion
    
    }
}
