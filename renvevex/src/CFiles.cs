/*
 * Exposes the result of a file query as a collection of CFile records. The DataTable is fetched
 * from the persistence context on the first use of Count, Exist, Item or enumeration, and kept
 * after that. Init must supply the context before then, and the query is set through Filter;
 * without a query nothing loads and the collection stays empty. Item builds a fresh CFile on each
 * call, while enumeration reloads one shared CFile from each row in turn.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Data;

using dmsHelper;

namespace renvevex
{
    [System.Reflection.DefaultMember("Item")]
    public class CFiles : IObjectRepository, IEnumerator, IEnumerable
    {
        IPersistContext moPersistCtx;
        DependencyTypeEnum meDependencyType;
        int mlReferenceID;
        bool mbCacheObject;
        IQuery moQuery;
        /// <summary>
        /// The single CFile handed out by enumeration; each MoveNext overwrites its state, so a
        /// reference kept from an earlier step shows the latest row.
        /// </summary>
        CFile moFile = new CFile();
        /// <summary>
        /// Load argument reused across MoveNext calls; Init sets its cache flag and object space
        /// ID, and each step sets its row.
        /// </summary>
        CLoadFromDataset moLoadArgument = new CLoadFromDataset();

        DataTable mrsFile;
        bool mbDatasetLoaded;
        /// <summary>
        /// Position of the next row to load during enumeration, or -1 once enumeration is over or
        /// when there are no rows.
        /// </summary>
        int miIndex;
        int mObjCount;
        string msObjectSpaceID = string.Empty;

        public CFiles()
        {
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
        }

        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsFile, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            return moddmsHelper.CheckIfObjectExists("FileID = %0", psIndexKey, mrsFile, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// Takes a zero-based row position, not a FileID. Example: with 3 rows, position 2 returns
        /// the last file and position 3 returns null.
        /// </summary>
        public CFile Item(int piIndexKey)
        {
            CFile loFile;
            DataRow drFile;
            CLoadFromDataset loArgument = new CLoadFromDataset();
            if (!mbDatasetLoaded)
            {
                Load();
            }

            if (mrsFile == null)
            {
                return null;
            }

            if (mrsFile.Rows.Count < (piIndexKey + 1))
            {
                return null;
            }

            drFile = mrsFile.Rows[piIndexKey];

            loFile = new CFile();
            loArgument.Cache = mbCacheObject;
            loArgument.ObjectSpaceID = msObjectSpaceID;
            loArgument.Fields = drFile;
            ((ISerializable)loFile).Deserialize(loArgument);
            return loFile;
        }

        /// <summary>
        /// Finds the first row whose FileID column matches the key through DataTable.Select;
        /// returns null when the table is empty or nothing matches.
        /// </summary>
        public CFile Item(string psIndexKey)
        {
            CFile loFile = null;
            DataRow[] lrgFiles;

            if (!mbDatasetLoaded)
            {
                Load();
            }
            if ((mrsFile != null) && (mrsFile.Rows.Count > 0))
            {
                lrgFiles = mrsFile.Select("FileID = '" + psIndexKey.Replace("'", "''") + "'");
                if ((lrgFiles != null) && (lrgFiles.Length > 0))
                {
                    CLoadFromDataset loArgument = new CLoadFromDataset();

                    loFile = new CFile();
                            loArgument.Cache = mbCacheObject;
                    loArgument.ObjectSpaceID = msObjectSpaceID;
                    loArgument.Fields = lrgFiles[0];
                    ((ISerializable)loFile).Deserialize(loArgument);
                }
            }
            return loFile;
        }

        public int Count
        {
            get
            {
                if (!mbDatasetLoaded)
                {
                    Load();
                }
                return mObjCount;
            }
        }

        #region private methods
        /// <summary>
        /// Runs the query only when a filter exists. The loaded flag stays false while no table is
        /// present, so every later access tries again; once a table has loaded, it is not fetched
        /// again.
        /// </summary>
        private bool Load()
        {
            if (moQuery != null)
            {
                mrsFile = moPersistCtx.Execute(moQuery);
            }

            if (mrsFile != null)
            {
                mObjCount = mrsFile.Rows.Count;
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

        #region IEnumerable members

        /// <summary>
        /// Returns this same object, so the collection supports only one enumeration at a time; a
        /// nested loop over it would move the shared position.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            ((IEnumerator)this).Reset();
            return this;
        }
        #endregion

        #region IObjectRepository Members
        IQuery IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            // Replacing the filter does not clear a dataset that has already loaded, so a new
            // filter only takes effect on a collection that has not loaded yet.
            set
            {
                if (moQuery != null)
                {
                    moQuery = null;
                }
                moQuery = value;
            }
        }


        /// <summary>
        /// Stores the context, dependency type, reference ID, cache flag and object space ID. It
        /// also copies the context and the cache settings into the shared CFile and the load
        /// argument that enumeration uses.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;

            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }
        #endregion

        #region IEnumerator Members

        object IEnumerator.Current
        {
            get
            {
                if (miIndex == -1)
                {
                    return null;
                }
                else
                {
                    return moFile;
                }
            }
        }

        /// <summary>
        /// Example with 2 rows after Reset: the first call loads row 0 and moves to 1, and the
        /// second loads row 1 and moves to 2. The third call finds 2 + 1 greater than the 2 rows,
        /// sets -1 and returns false.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (miIndex == -1)
            {
                return false;
            }
            if ((mrsFile != null) && (mrsFile.Rows.Count >= (miIndex + 1)))
            {
                CFile loFile = moFile;
                moLoadArgument.Fields = mrsFile.Rows[miIndex];
                ((ISerializable)loFile).Deserialize(moLoadArgument);
                miIndex += 1;
            }
            else
            {
                miIndex = -1;
            }

            if (miIndex == -1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Loads on demand, then starts at row 0, or at -1 when there are no rows, so that MoveNext
        /// returns false at once.
        /// </summary>
        void IEnumerator.Reset()
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            if ((mrsFile != null) && (mrsFile.Rows.Count > 0))
            {
                miIndex = 0;
            }
            else
            {
                miIndex = -1;
            }
        }
        #endregion
    }
}
