/*
 * Keeps the options of one bit-mask attribute as rows of a data table and turns rows into COption
 * objects on request. Init must run first, because it supplies the persist context and the
 * reference ID. The Filter query runs lazily in Load, the first time a lookup, count or
 * enumeration needs rows. Lookups go by label, by list value or by row position, and the mlKey
 * switch decides whether a string key matches ListValue or ListDataID. SaveOption clears the
 * loaded flag, so the next read runs the query again.
 */
using System;
using System.Collections;
using System.Reflection;
using dmsHelper;
using Renrato.Dms.CalloutBase;

namespace renvevex
{
    /// <summary>
    /// The enumerator and the entity iterator share one cursor and one reused COption, so only one
    /// walk over the rows can be in progress at a time.
    /// </summary>
    [DefaultMember("Item")]
    public class CBitMaskOptions : IEnumerator, IObjectRepository, IEnumerable, IEntityIterator
    {
        /// <summary>
        /// Values for mlKey: with OID a string key matches ListDataID, and with LIST_VALUE it
        /// matches ListValue.
        /// </summary>
        private const int OID = 0;
        private const int LIST_VALUE = 1;
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private string msObjectSpaceID = string.Empty;
        private IQuery moQuery;
        /// <summary>
        /// MoveNext reloads this one COption from each row, so Current and CurrentItem return the
        /// same instance at every step.
        /// </summary>
        private IPersistData moOption;
        private CLoadFromDataset moLoadArgument;
        private int mObjCount;
        private bool mbDatasetLoaded;
        private System.Data.DataTable mrsOptions;
        /// <summary>
        /// Zero-based index of the next row MoveNext will load; Reset sets it to 0, and -1 means
        /// there are no rows or the walk has ended.
        /// </summary>
        private int miIndex;
        private int mlKey;

        public CBitMaskOptions()
        {
            moLoadArgument = new CLoadFromDataset();
            moOption = new COption();
            mlReferenceID = 0;
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
            mlKey = 0;
        }

        /// <summary>
        /// Returns the label of the first row whose ListValue equals plValue, for example 8 for bit
        /// 3. It returns an empty string when no rows are loaded, and it throws when rows exist but
        /// none has that value.
        /// </summary>
        public string GetLabel(int plValue)
        {
            if (!mbDatasetLoaded)
                Load();

            string sValue = string.Empty;
            if (mrsOptions != null)
            {
                if (mrsOptions.Rows.Count > 0)
                {
                    System.Data.DataRow[] dtRows = mrsOptions.Select("ListValue = " + plValue.ToString());
                    if (dtRows.Length > 0)
                    {
                        sValue = Convert.ToString(dtRows[0]["ListLabel"]);
                    }
                    else
                        throw new Exception(9.ToString());

                }
            }
            return sValue;
        }

        /// <summary>
        /// Reverse of GetLabel: returns the ListValue for a label. It returns 0 when nothing is
        /// loaded and throws when rows exist but the label is absent.
        /// </summary>
        public int GetValue(string psLabel)
        {
            if (!mbDatasetLoaded)
                Load();
            int lValue = 0;
            if (mrsOptions != null)
            {
                if (mrsOptions.Rows.Count > 0)
                {
                    // Single quotes are doubled so that a label containing an apostrophe stays
                    // inside the quoted filter literal; a null label is matched as empty.
                    System.Data.DataRow[] dtRows = mrsOptions.Select("ListLabel = '" + (psLabel ?? string.Empty).Replace("'", "''") + "'");
                    if (dtRows.Length > 0)
                    {
                        lValue = Convert.ToInt32(dtRows[0]["ListValue"]);
                    }
                    else
                        throw new Exception(9.ToString());
                }
            }
            return lValue;
        }

        /// <summary>
        /// Looks for an option at bit position plBit by matching ListValue against 2 to that power,
        /// so plBit 3 looks for 8. It returns false rather than throwing when there is no match.
        /// </summary>
        public bool IsBitMasked(int plBit)
        {
            bool lValue = false;
            if (!mbDatasetLoaded)
                Load();

            if (mrsOptions != null)
            {
                if (mrsOptions.Rows.Count > 0)
                {
                    lValue = mrsOptions.Select("ListValue = " + ((int)(System.Math.Pow(2, plBit))).ToString()).Length > 0;
                }
            }
            return lValue;
        }

        public bool IsInList(string psLabel)
        {
            if (!mbDatasetLoaded)
                Load();
            bool lValue = false;
            if (mrsOptions != null)
            {
                if (mrsOptions.Rows.Count > 0)
                {
                    System.Data.DataRow[] dtRows = mrsOptions.Select("ListLabel = '" + (psLabel ?? string.Empty).Replace("'", "''") + "'");
                    lValue = dtRows.Length > 0;
                }
            }
            return lValue;
        }

        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsOptions, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// SetOption sets mlKey to LIST_VALUE before calling this, so the key is matched against
        /// ListValue; otherwise it is matched against ListDataID.
        /// </summary>
        public bool Exist(string psIndexKey)
        {
            bool lValue = false;
            if (!mbDatasetLoaded)
                Load();

            if (mlKey == LIST_VALUE)
                lValue = moddmsHelper.CheckIfObjectExists("ListValue = %0", psIndexKey, mrsOptions, ErrorModeEnum.IgnoreAndContinue);
            else
                lValue = moddmsHelper.CheckIfObjectExists("ListDataID = %0", psIndexKey, mrsOptions, ErrorModeEnum.IgnoreAndContinue);

            return lValue;

        }

        /// <summary>
        /// Builds a new COption from the row at zero-based position piIndexKey. With 3 rows, index
        /// 2 is the last valid position and 3 returns null.
        /// </summary>
        public COption Item(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            if (mrsOptions == null)
                return null;
            if (mrsOptions.Rows.Count < piIndexKey + 1)
                return null;

            System.Data.DataRow dtRows = mrsOptions.Rows[piIndexKey];
            CLoadFromDataset poOptionLoadArgs = new CLoadFromDataset();
            COption poOption = new COption();
            ((IPersistData)poOption).PersistContext = moPersistCtx;
            poOptionLoadArgs.Cache = mbCacheObject;
            poOptionLoadArgs.ObjectSpaceID = msObjectSpaceID;
            poOptionLoadArgs.Fields = dtRows;
            ((IPersistData)poOption).Load(poOptionLoadArgs);
            return poOption;
        }

        /// <summary>
        /// Builds a new COption from the first row whose ListValue or ListDataID, as chosen by
        /// mlKey, equals the key. The key is quoted into the filter and converted to the
        /// column's type. It returns null when nothing matches.
        /// </summary>
        public COption Item(string psIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            IPersistData poOption = null;
            if (mrsOptions != null)
            {
                if (mrsOptions.Rows.Count > 0)
                {
                    System.Data.DataRow[] dtRows = null;
                    if (mlKey == LIST_VALUE)
                        dtRows = mrsOptions.Select("ListValue = '" + psIndexKey.Replace("'", "''") + "'");
                    else
                        dtRows = mrsOptions.Select("ListDataID = '" + psIndexKey.Replace("'", "''") + "'");
                    if (dtRows != null)
                        if (dtRows.Length > 0)
                        {
                            CLoadFromDataset poOptionLoadArgs = new CLoadFromDataset();
                            poOption = new COption();
                            poOption.PersistContext = moPersistCtx;
                            poOptionLoadArgs.Cache = mbCacheObject;
                            poOptionLoadArgs.ObjectSpaceID = msObjectSpaceID;
                            poOptionLoadArgs.Fields = dtRows[0];
                            poOption.Load(poOptionLoadArgs);

                        }
                }
            }
            return (COption)poOption;
        }

        /// <summary>
        /// Loads on first use and then reports the row count; the count is 0 when the query
        /// returned no table.
        /// </summary>
        public int Count
        {
            get
            {
                if (!mbDatasetLoaded)
                    Load();
                return mObjCount;
            }
        }

        /// <summary>
        /// Rewinds the shared cursor and returns this object itself as the enumerator.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded)
                Load();
            ((IEnumerator)this).Reset();
            return this;
        }

        /// <summary>
        /// Deletes the option whose ListValue is plListValue through poDB, so that value must
        /// exist. mlKey is set to LIST_VALUE only for the lookup and then restored to OID. Returns
        /// true when the option's status becomes osToBeDeleted.
        /// </summary>
        public bool RemoveOption(CDB poDB, int plListValue)
        {
            mlKey = LIST_VALUE;
            COption poOption = this.Item(plListValue.ToString());
            ((IPersistData)poOption).PersistContext = (IPersistContext)poDB;
            ((IPersistData)poOption).Delete();
            mlKey = OID;
            return (((IPersistData)poOption).Status == ObjectStatus.osToBeDeleted);
        }

        /// <summary>
        /// Inserts or updates the option according to its status and returns its ID as an int. It
        /// then clears the loaded state, so the next lookup runs the query again and sees the
        /// change.
        /// </summary>
        public int SaveOption(CDB poDB, COption poOption)
        {
            int lvalue = 0;
            IPersistData oPersistData = poOption;
            oPersistData.PersistContext = (IPersistContext)poDB;

            if (Validate(poOption))
            {
                if (oPersistData.Status == ObjectStatus.osToBeInserted)
                    oPersistData.Insert(true);
                else
                    oPersistData.Update(true);
                lvalue = Convert.ToInt32(oPersistData.ID);
                oPersistData = null;
            }
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
            return lvalue;
        }

        /// <summary>
        /// Labels bit plBit, whose list value is 2^plBit (plBit 2 gives 4). An existing option with
        /// that value is relabelled. Otherwise a new option is bound to the attribute schema
        /// definition given by the reference ID from Init. Without a reference ID it raises error
        /// 12298 and returns null.
        /// </summary>
        public COption SetOption(CDB poDB, string psLabel, int plBit)
        {
            COption poOption = null;
            COption poOptionTemp = null;
            if (mlReferenceID == 0)
            {
                modErrorHandling.RaiseError(modErrorNumbers.PARENT_OBJECT_NOT_REGISTERED, "CBitMaskOptions:SetOption");
                return poOption;
            }

            // Exist and Item both read mlKey, so it must stay LIST_VALUE for both calls and return
            // to OID before the save.
            mlKey = LIST_VALUE;
            if (this.Exist(((int)System.Math.Pow(2, plBit)).ToString()))
            {
                poOptionTemp = this.Item(((int)System.Math.Pow(2, plBit)).ToString());
                poOptionTemp.ListLabel = psLabel;
            }
            else
            {
                poOptionTemp = new COption();
                CEntityProxy poRefProxy = new CEntityProxy();
                poRefProxy.EntityTypeCode = (int)DMSEntityTypeCodes.enAttributeSchemaDef;
                poRefProxy.EntityID = mlReferenceID;
                poOptionTemp.BindToAttribute(poRefProxy);
                poOptionTemp.ListLabel = psLabel;
                poOptionTemp.ListValue = (int)System.Math.Pow(2, plBit);
            }
            mlKey = OID;
            this.SaveOption(poDB, poOptionTemp);
            return poOptionTemp;
        }

        /// <summary>
        /// Runs the filter query when one is set; with no filter, the previous table is kept. The
        /// data counts as loaded only when a table exists, so a null result makes every later call
        /// try again.
        /// </summary>
        private bool Load()
        {
            if (moQuery != null)
                mrsOptions = moPersistCtx.Execute(moQuery);

            if (mrsOptions != null)
            {
                mObjCount = mrsOptions.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;
        }

        #region IEnumerator Members

        object IEnumerator.Current
        {
            get
            {
                if (miIndex == -1)
                    return null;
                return moOption;
            }
        }

        /// <summary>
        /// Loads the row at miIndex into the shared moOption and advances the index. Past the last
        /// row the index becomes -1 and stays there until Reset. With 2 rows, the calls after a
        /// Reset return true, true, false.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (miIndex == -1)
                return false;
            if ((mrsOptions != null) && (mrsOptions.Rows.Count >= miIndex + 1))
            {
                IPersistData poOption = moOption;
                moLoadArgument.Fields = mrsOptions.Rows[miIndex];
                poOption.Load(moLoadArgument);
                miIndex = miIndex + 1;
            }
            else
                miIndex = -1;

            if (miIndex == -1)
                return false;
            return true;
        }

        /// <summary>
        /// Only positions the cursor at row 0, or at -1 when there is no table or it is empty;
        /// MoveNext is what loads a row.
        /// </summary>
        void IEnumerator.Reset()
        {
            if (!mbDatasetLoaded)
                Load();
            if (mrsOptions != null)
            {

                if (mrsOptions.Rows.Count == 0)
                    miIndex = -1;
                else
                    miIndex = 0;
            }
            else
                miIndex = -1;
        }

        #endregion

        #region IObjectRepository Members

        IQuery IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            // Replacing the query does not clear the loaded flag. A new filter therefore runs only
            // if nothing has been loaded yet, or after SaveOption.
            set
            {
                if (moQuery != null)
                    moQuery = null;
                moQuery = value;
            }
        }

        /// <summary>
        /// Load and every created option use this context. The cache and object-space settings go
        /// into the shared load argument used by MoveNext.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            this.moPersistCtx = poPersistContext;
            moOption.PersistContext = moPersistCtx;
            this.meDependencyType = peDependencyType;
            this.mlReferenceID = piReferenceID;
            this.mbCacheObject = pbCacheObject;
            this.msObjectSpaceID = psObjectSpaceID;
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
            moOption.PersistContext = poPersistContext;
        }

        #endregion

        #region IEntityIterator Members

        int IEntityIterator.Count
        {
            get
            {
                return this.Count;
            }
        }

        /// <summary>
        /// Also loads the first row, so CurrentItem is valid right after this call when rows exist.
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

        /// <summary>
        /// miIndex already points past the current row, so adding piSkipCount - 1 and then calling
        /// MoveNext lands on the target row. From row 0 (miIndex 1), Skip(2) sets the index to 2
        /// and loads row 2.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex = miIndex + piSkipCount - 1;
                ((IEnumerator)this).MoveNext();
            }
        }

        /// <summary>
        /// The last row itself still reports false; this becomes true only after MoveNext runs past
        /// it.
        /// </summary>
        bool IEntityIterator.IsDone()
        {
            if (miIndex == -1)
                return true;
            return false;
        }

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moOption;
        }

        #endregion

        /// <summary>
        /// Raises error 8220 when ListValue is odd, such as 3 or 5, except for 1, the value of bit 0.
        /// The return value is true on every path that reaches the end.
        /// </summary>
        private bool Validate(COption poOption)
        {
            if (poOption.ListValue != 1 && poOption.ListValue % 2 != 0)
                modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_BITMASK_OPTION_VALUE, "CBitMaskOptions:Validate");
            return true;
        }
    }
}
