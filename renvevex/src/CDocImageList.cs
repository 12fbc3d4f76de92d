/*
 * Presents the rows returned by one stored query as a lazily loaded set of CDocImage objects that
 * callers can count, look up and walk. Each public entry point runs Load on first use, and Load
 * executes the Filter query through the context given to Init, so Init and Filter must be set
 * before any access. Item builds a new CDocImage for each call. Enumeration instead reloads one
 * shared instance from each row in turn. miIndex holds the next row to read, and -1 marks the end.
 */
using System.Collections;
using System.Data;
using System.Reflection;
using dmsHelper;

namespace renvevex;

[DefaultMember("Item")]
public class CDocImageList : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
{
    private IPersistContext moPersistCtx;

    private DependencyTypeEnum meDependencyType;

    private int mlReferenceID;

    private bool mbCacheObject;

    private IQuery moQuery;

    private IPersistData moDocImage;

    private CLoadFromDataset moLoadArgument;

    private DataTable mrsDocImage;

    private int miIndex;

    private int mObjCount;

    private bool mbDatasetLoaded;

    private string msObjectSpaceID = string.Empty;

    public CDocImageList()
    {
        moLoadArgument = new CLoadFromDataset();
        moDocImage = new CDocImage();
        mObjCount = 0;
        mbDatasetLoaded = false;
        // GetEnumerator and both Reset methods overwrite this starting value before any rows are
        // walked.
        miIndex = 0;
    }

    public bool Exist(int piIndexKey)
    {
        // A null query result leaves mbDatasetLoaded false, so every later call runs the query
        // again.
        if (!mbDatasetLoaded)
        {
            Load();
        }
        return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsDocImage, ErrorModeEnum.IgnoreAndContinue);
    }

    public bool Exist(string psIndexKey)
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }
        return moddmsHelper.CheckIfObjectExists("FileID = %0", psIndexKey, mrsDocImage, ErrorModeEnum.IgnoreAndContinue);
    }

    public CDocImage Item(int piIndexKey)
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }

        if (mrsDocImage == null)
        {
            return null;
        }

        // Positions are zero-based: with 3 rows, index 2 passes this check (3 < 3 is false), while
        // index 3 returns null.
        if (mrsDocImage.Rows.Count < piIndexKey + 1)
        {
            return null;
        }

        DataRow fieldValues = mrsDocImage.Rows[piIndexKey];
        CLoadFromDataset cLoadFromDataset = new CLoadFromDataset();
        CDocImage obj = new CDocImage();
        ((IPersistData)obj).PersistContext = moPersistCtx;
        cLoadFromDataset.Cache = mbCacheObject;
        cLoadFromDataset.ObjectSpaceID = msObjectSpaceID;
        cLoadFromDataset.Fields = fieldValues;
        ((IPersistData)obj).Load(cLoadFromDataset);
        return obj;
    }

    public CDocImage Item(string psIndexKey)
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }

        IPersistData obj = null;
        if (mrsDocImage != null && mrsDocImage.Rows.Count > 0)
        {
            // Only the first matching row is used, and when nothing matches the method returns
            // null.
            DataRow[] array = mrsDocImage.Select("FileID = '" + psIndexKey.Replace("'", "''") + "'");
            if (array != null && array.Length != 0)
            {
                CLoadFromDataset cLoadFromDataset = new CLoadFromDataset();
                obj = new CDocImage();
                obj.PersistContext = moPersistCtx;
                cLoadFromDataset.Cache = mbCacheObject;
                cLoadFromDataset.ObjectSpaceID = msObjectSpaceID;
                cLoadFromDataset.Fields = array[0];
                obj.Load(cLoadFromDataset);
            }
        }
        return (CDocImage)obj;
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

    public IEnumerator GetEnumerator()
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }
        ((IEnumerator)this).Reset();
        return this;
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

    void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
    {
        // The cache flag and object space ID are copied into moLoadArgument, which enumeration
        // reuses for every row, while Item copies them into its own argument object.
        moPersistCtx = poPersistContext;
        moDocImage.PersistContext = moPersistCtx;
        meDependencyType = peDependencyType;
        mlReferenceID = piReferenceID;
        mbCacheObject = pbCacheObject;
        msObjectSpaceID = psObjectSpaceID;
        moLoadArgument.Cache = mbCacheObject;
        moLoadArgument.ObjectSpaceID = msObjectSpaceID;
    }

    private bool Load()
    {
        // Clearing the table first means a failed or null Execute never leaves rows from an
        // earlier run in place.
        mrsDocImage = null;
        mrsDocImage = moPersistCtx.Execute(moQuery);
        if (mrsDocImage != null)
        {
            mObjCount = mrsDocImage.Rows.Count;
            mbDatasetLoaded = true;
            return true;
        }
        mbDatasetLoaded = false;
        mObjCount = 0;
        return true;
    }

    object IEnumerator.Current
    {
        get
        {
            if (miIndex == -1)
            {
                return null;
            }
            // The same moDocImage object is returned every time, so a caller holding it sees its
            // fields change on the next MoveNext.
            return moDocImage;
        }
    }

    bool IEnumerator.MoveNext()
    {
        if (miIndex == -1)
        {
            return false;
        }
        // After a successful load, miIndex points one past the current row. With 2 rows, Reset
        // sets 0, then the first call loads row 0 and sets 1. The second loads row 1 and sets 2.
        // The third fails the check (2 >= 3 is false), sets -1 and returns false.
        if (mrsDocImage != null && mrsDocImage.Rows.Count >= miIndex + 1)
        {
            IPersistData persistData = moDocImage;
            moLoadArgument.Fields = mrsDocImage.Rows[miIndex];
            persistData.Load(moLoadArgument);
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

    void IEnumerator.Reset()
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }
        // An empty or missing table marks the walk as already finished.
        miIndex = ((mrsDocImage != null && mrsDocImage.Rows.Count > 0) ? 0 : -1);
    }

    int IEntityIterator.Count => Count;

    IEntity IEntityIterator.CurrentItem()
    {
        return (IEntity)moDocImage;
    }

    bool IEntityIterator.IsDone()
    {
        if (miIndex == -1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike IEnumerator.Reset, this also loads the first row, so CurrentItem is ready at once.
    /// </summary>
    void IEntityIterator.Reset()
    {
        ((IEnumerator)this).Reset();
        ((IEnumerator)this).MoveNext();
    }

    void IEntityIterator.GetNext()
    {
        ((IEnumerator)this).MoveNext();
    }

    void IEntityIterator.Skip(int piSkipCount)
    {
        if (piSkipCount > 0 && miIndex != -1)
        {
            // Because miIndex already points past the current row, adding count minus 1 and moving
            // once lands count rows ahead. From row 0 (miIndex 1), Skip(2) sets 2 and loads row 2.
            // Counts of zero or less do nothing.
            miIndex += piSkipCount - 1;
            ((IEnumerator)this).MoveNext();
        }
    }
}
