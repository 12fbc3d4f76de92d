/*
 * The encryption definitions a query returns (tblEncryption rows), loaded on first use; Item
 * builds a CEncryption for each call and the enumerator reloads one shared instance per row.
 */
using System;
using dmsHelper;
using System.Data;

namespace renvevex
{
    [System.Reflection.DefaultMember("Item")]
    public class CEncryptionList : IEntityIterator, IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery;
        private IPersistData moEncryption;
        private CLoadFromDataset moLoadArgument;

        private int mObjCount;
        private bool mbDatasetLoaded;

        private int miIndex;

        private string msObjectSpaceID = string.Empty;

        private DataTable mrsEncryptions;

        public bool Exist(int piIndexKey)
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }

            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsEncryptions, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }

            return moddmsHelper.CheckIfObjectExists("EncryptionID = %0", psIndexKey, mrsEncryptions, ErrorModeEnum.IgnoreAndContinue);
        }

        public CEncryption Item(int piIndexKey)
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }

            if (mrsEncryptions == null)
            {
                return null;
            }

            if (mrsEncryptions.Rows.Count < piIndexKey + 1)
            {
                return null;
            }

            DataRow loRow = mrsEncryptions.Rows[piIndexKey];

            CLoadFromDataset loArg;
            CEncryption loObj;

            loArg = new CLoadFromDataset();
            loObj = new CEncryption();
            ((IPersistData)loObj).PersistContext = moPersistCtx;

            loArg.Cache = mbCacheObject;
            loArg.ObjectSpaceID = msObjectSpaceID;
            loArg.Fields = loRow;

            ((IPersistData)loObj).Load(loArg);

            return loObj;
        }

        public CEncryption Item(string psIndexKey)
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }

            IPersistData loObj = null;

            if (mrsEncryptions != null)
            {
                if (mrsEncryptions.Rows.Count > 0)
                {
                    DataRow[] rows = mrsEncryptions.Select("EncryptionID = '" + psIndexKey.Replace("'", "''") + "'");
                    if (rows != null && rows.Length > 0)
                    {
                        CLoadFromDataset loArg;

                        loArg = new CLoadFromDataset();
                        loObj = new CEncryption();
                        loObj.PersistContext = moPersistCtx;

                        loArg.Cache = mbCacheObject;
                        loArg.ObjectSpaceID = msObjectSpaceID;
                        loArg.Fields = rows[0];

                        loObj.Load(loArg);
                    }
                }
            }

            return (CEncryption)loObj;
        }

        public int Count
        {
            get
            {
                if (mbDatasetLoaded == false)
                {
                    Load();
                }

                return mObjCount;
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }

            System.Collections.IEnumerator enumerator = this;
            enumerator.Reset();

            return this;
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                if (miIndex == -1)
                {
                    return null;
                }
                return moEncryption;
            }
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            if (miIndex == -1)
            {
                return false;
            }
            if (mrsEncryptions != null && mrsEncryptions.Rows.Count >= miIndex + 1)
            {
                IPersistData loObj = moEncryption;
                moLoadArgument.Fields = mrsEncryptions.Rows[miIndex];
                loObj.Load(moLoadArgument);
                miIndex++;
            }
            else
            {
                miIndex = -1;
            }

            if (miIndex == -1)
            {
                return false;
            }

            return true;
        }

        void System.Collections.IEnumerator.Reset()
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }

            if (mrsEncryptions != null && mrsEncryptions.Rows.Count > 0)
            {
                miIndex = 0;
            }
            else
            {
                miIndex = -1;
            }
        }

        private bool Load()
        {
            if (moQuery != null)
            {
                mrsEncryptions = moPersistCtx.Execute(moQuery);
            }

            if (mrsEncryptions != null)
            {
                mObjCount = mrsEncryptions.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;
        }

        #region "IObjectRepository"

        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType,
           int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            moEncryption.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;

            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }

        IQuery IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            set
            {
                if (moQuery != null)
                {
                    moQuery = null;
                }
                moQuery = value;
            }
        }
        #endregion

        public CEncryptionList()
        {
            moLoadArgument = new CLoadFromDataset();
            moEncryption = new CEncryption();
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
        }

        #region "IEntityIterator imple needed by workflow"

        int IEntityIterator.Count
        {
            get { return this.Count; }
        }

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moEncryption;
        }

        bool IEntityIterator.IsDone()
        {
            if (miIndex == -1)
                return true;
            else
                return false;
        }

        void IEntityIterator.Reset()
        {
            ((System.Collections.IEnumerator)this).Reset();
            ((System.Collections.IEnumerator)this).MoveNext();
        }

        void IEntityIterator.GetNext()
        {
            ((System.Collections.IEnumerator)this).MoveNext();
        }

        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex += piSkipCount - 1;

                ((System.Collections.IEnumerator)this).MoveNext();
            }
        }

        #endregion
    }
}
