/*
 * A lazy, read-only collection of CPrivilege rows produced by running an IQuery against a persist
 * context. Init and Filter must be set first; the query runs on the first call to Count, Exist,
 * Item, GetEnumerator or Reset, and the DataTable is then kept for the life of the object. The
 * collection is its own enumerator and reuses one CPrivilege for every row, while Item returns a
 * new CPrivilege on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using dmsHelper;

namespace renvevex
{
    [System.Reflection.DefaultMember("Item")]
    public class CPrivileges : IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        #region private members

        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery;

        /// <summary>
        /// Shared row object: each MoveNext overwrites its fields, so a reference kept from an
        /// earlier iteration shows the latest row.
        /// </summary>
        private CPrivilege moPrivilage;
        private CLoadFromDataset moLoadArgument;
        private int mObjCount;
        private bool mbDatasetLoaded;
        /// <summary>
        /// Zero-based index of the next row to read; -1 means the enumeration is empty or finished.
        /// </summary>
        private int miIndex;
        
        private DataTable mrsPrivilege;

        #endregion

        public CPrivileges()
        {
            moLoadArgument = new CLoadFromDataset();
            moPrivilage = new CPrivilege();
            mObjCount = 0;
            mbDatasetLoaded = false;
            // GetEnumerator and Reset set the index to 0 or -1 before any iteration.
            miIndex = 0;
        }
        #region IEnumerable Interface - For .NET Enumumerator

        private string msObjectSpaceID = string.Empty;

        /// <summary>
        /// Use foreach(Object o in CObjects)
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            ((System.Collections.IEnumerator)this).Reset();
            return this;
        }
        #endregion


        #region IEnumerator Interface - For Team Enumerator

        object System.Collections.IEnumerator.Current
        {
            get
            {
                // Before the first MoveNext this still returns the shared object, which holds
                // whatever row was last deserialized.
                if (miIndex == -1)
                {
                    return null;
                }
                else
                {
                    return moPrivilage;
                }
            }
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            if (miIndex == -1)
                return false;

            // The row at miIndex exists when Count >= miIndex + 1. With 3 rows, indexes 0, 1 and 2
            // are read; at 3 the test fails, the index becomes -1 and MoveNext returns false.
            if (mrsPrivilege != null && mrsPrivilege.Rows.Count >= miIndex + 1)
            {
                CPrivilege loCurrent = moPrivilage;
                moLoadArgument.Fields = mrsPrivilege.Rows[miIndex];
                ((ISerializable)loCurrent).Deserialize(moLoadArgument);
                miIndex++;
            }
            else
            {
                miIndex = -1;
            }

            if (miIndex == -1)
                return false;
            return true;
        }

        void System.Collections.IEnumerator.Reset()
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            // An empty or missing table sets -1, so the first MoveNext returns false at once.
            miIndex = (mrsPrivilege != null && mrsPrivilege.Rows.Count  > 0) ? 0 : -1;
        }

        #endregion

        #region IObjectRepository Interface

        IQuery IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            set
            {
                // Setting a new filter does not clear the loaded flag, so the query must be set
                // before the first access for it to be run.
                if (moQuery != null)
                    moQuery = null;
                moQuery = value;
            }
        }

        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            this.msObjectSpaceID = psObjectSpaceID;

            // These settings serve the shared enumeration argument; Item builds its own argument
            // with the same settings.
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
        }

        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            // The integer overload checks by key through the helper; the string overload matches
            // on "PrivilegeID = key".
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsPrivilege, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            return moddmsHelper.CheckIfObjectExists("PrivilegeID = %0", psIndexKey, mrsPrivilege, ErrorModeEnum.IgnoreAndContinue);
        }

        public CPrivilege Item(int piIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            if (mrsPrivilege == null)
            {
                return null;
            }

            // The integer key is a zero-based row position, not a PrivilegeID: with 2 rows, key 1
            // returns the second row and key 2 returns null.
            if (mrsPrivilege.Rows.Count < piIndexKey + 1)
            {
                return null;
            }
            DataRow lrsFields = mrsPrivilege.Rows[piIndexKey];

            CLoadFromDataset loArgument = new CLoadFromDataset();
            CPrivilege loCurrent = new CPrivilege();

            loArgument.Cache = mbCacheObject;
            loArgument.ObjectSpaceID = msObjectSpaceID;

            loArgument.Fields = lrsFields;
            ((ISerializable)loCurrent).Deserialize(loArgument);

            return loCurrent;
        }

        public CPrivilege Item(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            ISerializable loCurrent = null;

            if ((mrsPrivilege != null) && (mrsPrivilege.Rows.Count> 0))
            {
                // The key is quoted into a DataTable.Select expression and converted to PrivilegeID's
                // type; the first matching row is used, and no match or an empty table returns
                // null.
                DataRow[] lrsRow = mrsPrivilege.Select("PrivilegeID = '" + psIndexKey.Replace("'", "''") + "'");
                if ((lrsRow != null) && (lrsRow.Length > 0))
                {
                    //----------Code for lrsRow------------//
                    CLoadFromDataset loArgument = new CLoadFromDataset();
                    loCurrent = new CPrivilege();

                    loArgument.Cache = mbCacheObject;
                    loArgument.ObjectSpaceID = this.msObjectSpaceID;

                    loArgument.Fields = lrsRow[0];
                    loCurrent.Deserialize(loArgument);
                    //--------------------------------------//
                }
            }
            return (CPrivilege)loCurrent;
        }

        public int Count
        {
            get
            {
                if (!mbDatasetLoaded)
                {
                    Load();
                }
                // Row count after loading; 0 when no query is set or the query returned no table.
                return mObjCount;
            }
        }

        #endregion

        #region Helpers

        private bool Load()
        {
            // Without a query the table stays null and the loaded flag stays false, so every later
            // access retries Load; the method always returns true.
            if (moQuery != null)
            {
                mrsPrivilege = moPersistCtx.Execute(moQuery);
            }

            if (mrsPrivilege != null)
            {
                mObjCount = mrsPrivilege.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;
        }
        #endregion
    }
}
