/*
 * Wraps the result table of a folder query as a collection that loads on first use and can be
 * counted, looked up by row position or FolderID, and walked either with foreach or with the
 * IEntityIterator calls. Init must run first to supply the persistence context and load options,
 * and Filter then sets the query. The first member that needs rows calls Load, which runs the
 * query once and caches the table. Enumeration reloads one shared folder object from each row in
 * turn, while Item builds a new folder on every call, so a folder taken from Current changes as
 * iteration moves on.
 */
namespace renvevex
{
    using dmsHelper;
    using System;
    using System.Collections;
    using System.Data;
    using System.Reflection;

    [DefaultMember("Item")]
    public class CVirtualFolders : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
    {
        private IPersistContext moPersistCtx;
        /// <summary>
        /// Position of the next row that MoveNext will load, or -1 once there are no more rows or
        /// the table is empty. It starts at 0, as Reset, which GetEnumerator and
        /// IEntityIterator.Reset both call, sets it.
        /// </summary>
        private int miIndex = 0;
        /// <summary>
        /// Cached row count, written only by Load.
        /// </summary>
        private int mObjCount = 0;
        /// <summary>
        /// One load argument shared by every MoveNext call; Init sets its cache and object space
        /// once, and each step overwrites its Fields with the current row.
        /// </summary>
        private CLoadFromDataset moLoadArgument = new CLoadFromDataset();
        private bool mbDatasetLoaded = false;
        private bool mbCacheObject;
        private DependencyTypeEnum meDependencyType;
        private IQuery moQuery;
        /// <summary>
        /// The single folder that Current and CurrentItem return; MoveNext reloads it in place for
        /// every row.
        /// </summary>
        private IPersistData moFolder = new CVirtualFolder();
        private int mlReferenceID;
        /// <summary>
        /// Query result table; it stays null until Load runs with a query set.
        /// </summary>
        private DataTable mrsFolders;
        private string msObjectSpaceID = string.Empty;

        /// <summary>
        /// Treats the key as a row index in the loaded table and asks the helper whether it exists,
        /// with errors ignored.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            if (!this.mbDatasetLoaded)
            {
                this.Load();
            }
            return moddmsHelper.CheckIfObjectExists(piIndexKey, this.mrsFolders, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (!this.mbDatasetLoaded)
            {
                this.Load();
            }
            // Matches the key against the FolderID column, with the key substituted for the %0
            // placeholder.
            return moddmsHelper.CheckIfObjectExists("FolderID = %0", psIndexKey, this.mrsFolders, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// Runs the query whenever one is set, so each call refreshes the table. With no query and
        /// no table, the collection stays marked as unloaded, and the next member that needs data
        /// tries again. The method returns true in every case.
        /// </summary>
        private bool Load()
        {
            if (this.moQuery != null)
            {
                this.mrsFolders = this.moPersistCtx.Execute(this.moQuery);
            }
            if (this.mrsFolders != null)
            {
                this.mObjCount = this.mrsFolders.Rows.Count;
                this.mbDatasetLoaded = true;
            }
            else
            {
                this.mbDatasetLoaded = false;
                this.mObjCount = 0;
            }
            return true;
        }

        /// <summary>
        /// Copies the context into the shared folder and the shared load argument as well, so
        /// MoveNext can load rows without setting them again.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            this.moPersistCtx = poPersistContext;
            this.moFolder.PersistContext = poPersistContext;
            this.meDependencyType = peDependencyType;
            this.mlReferenceID = piReferenceID;
            this.mbCacheObject = pbCacheObject;
            this.msObjectSpaceID = psObjectSpaceID;
            this.moLoadArgument.Cache = this.mbCacheObject;
            this.moLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
        }

        /// <summary>
        /// Returns the shared folder, which holds whatever row MoveNext loaded last, or null once
        /// iteration has finished.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                if (this.miIndex == -1)
                {
                    return null;
                }
                return this.moFolder;
            }
        }

        /// <summary>
        /// Loads row miIndex into the shared folder and then advances. With 3 rows and an index of
        /// 0 after Reset, the first three calls load rows 0, 1 and 2 and return true, leaving the
        /// index at 3. The fourth call finds 3 &lt; 4, sets -1 and returns false. MoveNext does not
        /// call Load itself; it relies on Reset having loaded the table.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (this.miIndex == -1)
            {
                return false;
            }
            if ((this.mrsFolders != null) && (this.mrsFolders.Rows.Count >= (this.miIndex + 1)))
            {
                this.moLoadArgument.Fields = this.mrsFolders.Rows[this.miIndex];
                this.moFolder.Load(this.moLoadArgument);
                this.miIndex++;
            }
            else
            {
                this.miIndex = -1;
            }
            if (this.miIndex == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the table if needed, then starts at row 0, or at -1 when there are no rows, so
        /// that the first MoveNext returns false.
        /// </summary>
        void IEnumerator.Reset()
        {
            if (!this.mbDatasetLoaded)
            {
                this.Load();
            }
            if ((this.mrsFolders != null) && (this.mrsFolders.Rows.Count > 0))
            {
                this.miIndex = 0;
            }
            else
            {
                this.miIndex = -1;
            }
        }

        /// <summary>
        /// The key is a zero-based row position, not a FolderID. A position past the end returns
        /// null. The folder is built separately, so enumeration does not change it.
        /// </summary>
        public CVirtualFolder Item(int piIndexKey)
        {
            if (!this.mbDatasetLoaded)
            {
                this.Load();
            }
            if (this.mrsFolders == null)
            {
                return null;
            }
            if (this.mrsFolders.Rows.Count < (piIndexKey + 1))
            {
                return null;
            }
            DataRow fields = this.mrsFolders.Rows[piIndexKey];
            CLoadFromDataset parguments = new CLoadFromDataset();
            CVirtualFolder folder = new CVirtualFolder();
            ((IPersistData) folder).PersistContext = this.moPersistCtx;
            parguments.Cache = this.mbCacheObject;
            parguments.ObjectSpaceID = this.msObjectSpaceID;
            parguments.Fields = fields;
            ((IPersistData) folder).Load(parguments);
            return folder;
        }

        public CVirtualFolder Item(string psIndexKey)
        {
            if (!this.mbDatasetLoaded)
            {
                this.Load();
            }
            IPersistData data = null;
            if ((this.mrsFolders != null) && (this.mrsFolders.Rows.Count > 0))
            {
                // The key is quoted into a DataTable filter expression, so "12" is converted
                // and compared as FolderID = 12. Only the first matching row is used, and
                // null is returned when nothing matches.
                DataRow[] rowArray = this.mrsFolders.Select("FolderID = '" + psIndexKey.Replace("'", "''") + "'");
                if ((rowArray != null) && (rowArray.Length != 0))
                {
                    CLoadFromDataset parguments = new CLoadFromDataset();
                    data = new CVirtualFolder();
                    data.PersistContext = this.moPersistCtx;
                    parguments.Cache = this.mbCacheObject;
                    parguments.ObjectSpaceID = this.msObjectSpaceID;
                    parguments.Fields = rowArray[0];
                    data.Load(parguments);
                }
            }
            return (CVirtualFolder)data;
        }

        int IEntityIterator.Count
        {
            get
            {
                return this.Count;
            }
        }

        public int Count
        {
            get
            {
                if (!this.mbDatasetLoaded)
                {
                    this.Load();
                }
                return this.mObjCount;
            }
        }

        /// <summary>
        /// Returns the shared folder whether or not IsDone is true.
        /// </summary>
        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity) this.moFolder;
        }

        bool IEntityIterator.IsDone()
        {
            return (this.miIndex == -1);
        }

        /// <summary>
        /// Also loads the first row, so CurrentItem is valid straight away, whereas the IEnumerator
        /// form needs a MoveNext first.
        /// </summary>
        void IEntityIterator.Reset()
        {
            ((IEnumerator) this).Reset();
            ((IEnumerator) this).MoveNext();
        }

        void IEntityIterator.GetNext()
        {
            ((IEnumerator) this).MoveNext();
        }

        /// <summary>
        /// Because miIndex already points past the current row, adding count - 1 and loading one
        /// row moves the current item forward by the count. With the current item at row 0 (index
        /// 1), Skip(3) sets the index to 3 and loads row 3. Skip(1) acts like GetNext, and zero or
        /// negative counts do nothing.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && this.miIndex != -1)
            {
                this.miIndex += piSkipCount - 1;
                ((IEnumerator) this).MoveNext();
            }
        }

        /// <summary>
        /// Returns the collection itself as the enumerator, so all loops over one instance share
        /// the same position.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (!this.mbDatasetLoaded)
            {
                this.Load();
            }
            ((IEnumerator) this).Reset();
            return this;
        }

        /// <summary>
        /// Setting a query does not clear the loaded flag; the new query runs only when Load next
        /// runs, which happens only while no table is loaded.
        /// </summary>
        IQuery IObjectRepository.Filter
        {
            get
            {
                return this.moQuery;
            }
            set
            {
                if (this.moQuery != null)
                {
                    this.moQuery = null;
                }
                this.moQuery = value;
            }
        }
    }
}
