/*
 * Holds the retention label rows returned by a query and hands them out as CRetentionLabel
 * objects, by row position, by RetentionLabelID, or by enumeration. Init must be called first to
 * supply the persist context and load settings, then Filter to supply the query. Nothing is read
 * from the database until the first Exist, Item, Count, GetEnumerator or Reset call triggers Load.
 * Each Item call builds a new label object. Both enumeration interfaces reload one shared label
 * object from the current row, so a reference kept during enumeration shows whichever row was
 * loaded last.
 */
namespace renvevex;

using dmsHelper;

/// <summary>
/// Collection class for Retention Labels 
/// </summary>
[System.Reflection.DefaultMember("Item")]
public class CRetentionLabels : IEntityIterator, IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
{
	
	private IPersistContext moPersistCtx;
	private DependencyTypeEnum meDependencyType;
	private int mlReferenceID;
	private bool mbCacheObject;
	private IQuery moQuery;
	/// <summary>
	/// The single label object reused by enumeration: each MoveNext loads the next row into it, and
	/// Current and CurrentItem both return it.
	/// </summary>
	private IPersistData moRetentionLabel;
	/// <summary>
	/// Load arguments shared with enumeration; Init copies the cache and object-space settings into
	/// it, and MoveNext only swaps in the row.
	/// </summary>
	private CLoadFromDataset moLoadArgument;
	private int mObjCount;
    private bool mbDatasetLoaded;
    /// <summary>
    /// Next row to load during enumeration, or -1 once the rows are exhausted or empty; because
    /// MoveNext loads first and increments after, it is one past the row held in the shared label.
    /// </summary>
    private int miIndex;

    private System.Data.DataTable mrsRetentionLabels;
	private string msObjectSpaceID = string.Empty;

    public bool Exist(int piIndexKey)
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }

        return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsRetentionLabels, ErrorModeEnum.IgnoreAndContinue);
    }

    public bool Exist(string psIndexKey)
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }

        return moddmsHelper.CheckIfObjectExists("RetentionLabelID = %0", psIndexKey, mrsRetentionLabels, ErrorModeEnum.IgnoreAndContinue);
    }

    public CRetentionLabel Item(int piIndexKey)
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }

        if (mrsRetentionLabels == null)
        {
            return null;
        }

        // Row positions are zero-based: with 3 rows, index 2 passes, while index 3 gives 3 < 4 and
        // returns null.
        if (mrsRetentionLabels.Rows.Count < piIndexKey + 1)
        {
            return null;
        }

        var foDataRow = mrsRetentionLabels.Rows[piIndexKey];
        var loLoadArgs = new CLoadFromDataset();
        var loRetentionLabel = new CRetentionLabel();
        ((IPersistData)loRetentionLabel).PersistContext = moPersistCtx;
        loLoadArgs.Cache = mbCacheObject;
        loLoadArgs.ObjectSpaceID = msObjectSpaceID;
        loLoadArgs.Fields = foDataRow;
        ((IPersistData)loRetentionLabel).Load(loLoadArgs);
        return loRetentionLabel;
    }

    public CRetentionLabel Item(string psIndexKey)
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }

        IPersistData loRetentionLabel = null;
        if (mrsRetentionLabels != null && mrsRetentionLabels.Rows.Count > 0)
        {
            // Only the first matching row is used; when nothing matches, null is returned.
            var foDataRows = mrsRetentionLabels.Select(@"RetentionLabelID = '" + psIndexKey.Replace("'", "''") + "'");
            if (foDataRows != null && foDataRows.Length > 0)
            {
                var loLoadArgs = new CLoadFromDataset();
                loRetentionLabel = new CRetentionLabel();
                loRetentionLabel.PersistContext = moPersistCtx;
                loLoadArgs.Cache = mbCacheObject;
                loLoadArgs.ObjectSpaceID = msObjectSpaceID;
                loLoadArgs.Fields = foDataRows[0];
                loRetentionLabel.Load(loLoadArgs);
            }
        }

        return (CRetentionLabel)loRetentionLabel;
    }

    /// <summary>
    /// Gets a count of the number of objects 
    /// </summary>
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


    public System.Collections.IEnumerator GetEnumerator()
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }

        ((System.Collections.IEnumerator)this).Reset();
        return this;
    }

    public CRetentionLabels()
    {
        CLoadFromDataset self = new CLoadFromDataset();
        moLoadArgument = self;
        CRetentionLabel self2 = new CRetentionLabel();
        moRetentionLabel = self2;
        mObjCount = 0;
        mbDatasetLoaded = false;
        miIndex = 0;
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

            // Rows already loaded are kept, because Load runs again only while no dataset is
            // loaded, so the new query takes effect only if none has been loaded yet.
            moQuery = value;
        }
    }

    void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
    {
        moPersistCtx = poPersistContext;
        moRetentionLabel.PersistContext = moPersistCtx;
        meDependencyType = peDependencyType;
        mlReferenceID = piReferenceID;
        mbCacheObject = pbCacheObject;
        msObjectSpaceID = psObjectSpaceID;
        moLoadArgument.Cache = mbCacheObject;
        moLoadArgument.ObjectSpaceID = msObjectSpaceID;
    }

    private bool Load()
    {
        // Without a filter the table stays as it was, so a repository that never received a query
        // stays unloaded, reports Count 0, and retries Load on every access.
        if (moQuery != null)
        {
            mrsRetentionLabels = moPersistCtx.Execute(moQuery);
        }

        if (mrsRetentionLabels != null)
        {
            mObjCount = mrsRetentionLabels.Rows.Count;
            mbDatasetLoaded = true;
        }
        else
        {
            mbDatasetLoaded = false;
            mObjCount = 0;
        }

        return true;
    }

    object System.Collections.IEnumerator.Current
    {
        get
        {
            if (miIndex == -1)
            {
                return null;
            }
            return moRetentionLabel;
        }
        
    }

    bool System.Collections.IEnumerator.MoveNext()
    {
        if (miIndex == -1)
        {
            return false;
        }

        // The row at miIndex is loaded into the shared label before the index advances, so the
        // call after the last row sets -1 and returns false.
        if (mrsRetentionLabels is object && mrsRetentionLabels.Rows.Count >= miIndex + 1)
        {
            IPersistData loRetentionLabel = moRetentionLabel;
            moLoadArgument.Fields = mrsRetentionLabels.Rows[miIndex];
            loRetentionLabel.Load(moLoadArgument);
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

        return true;
    }

    void System.Collections.IEnumerator.Reset()
    {
        if (!mbDatasetLoaded)
        {
            Load();
        }

        if (mrsRetentionLabels != null && mrsRetentionLabels.Rows.Count > 0)
        {
            miIndex = 0;
        }
        else
        {
            miIndex = -1;
        }
    }

    int IEntityIterator.Count => Count;

    IEntity IEntityIterator.CurrentItem()
    {
        return (IEntity)moRetentionLabel;
    }

    bool IEntityIterator.IsDone()
    {
        var result = false;
        if (miIndex == -1)
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Positions the iterator on the first row at once: Reset sets the index to 0 and MoveNext
    /// loads row 0, leaving the index at 1, so CurrentItem is valid straight after.
    /// </summary>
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
            // Worked example: on row 0 with the index at 1, Skip(2) sets the index to 2 and
            // MoveNext loads row 2; a count of 0 or less does nothing.
            miIndex = miIndex + piSkipCount - 1;
            ((System.Collections.IEnumerator)this).MoveNext();
        }
    }
}
