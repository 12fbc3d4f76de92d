/*
 * Presents the rows a query returns as a list of records that can be counted, looked up by
 * position or key, walked and written out as XML. IObjectRepository.Init must run and Filter must
 * be set before any read, because every read loads the rows lazily through Load, which runs the
 * query against that context. Walking reuses one shared record that MoveNext refills from each
 * row, while Item builds a fresh record per call. The list is its own enumerator, so all walks
 * share one position.
 */
using System.Data;
using System.IO;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Makes Item the default member for callers that use default-member access.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CDataList : IEntityIterator, System.Collections.IEnumerator, IObjectRepository, IXMLSerializer, System.Collections.IEnumerable
    {
		private IPersistContext moPersistCtx = null;
		private DependencyTypeEnum meDependencyType;
		private int miReferenceID;
		private string msObjectSpaceID = string.Empty;
		private bool mbCacheObject;
		private IQuery moQuery = null;
		private IPersistData moDataItem = null;
		private int miDataListTypeCode;
		private CDataManager moDataMgr;
		private CLoadFromDataset moLoadArgument;
		/// <summary>
		/// Index of the next row MoveNext will load, or -1 once the rows are used up or there are
		/// none.
		/// </summary>
		private int miIndex;
		private DataTable mrsDataList = null;
        private string msPrimaryKey = string.Empty;
		private int miObjCount;
		/// <summary>
		/// Stays false until Load gets a table back, so a null result makes the next read run the
		/// query again.
		/// </summary>
		bool mbDatasetLoaded;

		public CDataList()
		{
			moLoadArgument = new CLoadFromDataset();
			moDataMgr = new CDataManager();
			miObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}

        #region Public functions ----------------------------

        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsDataList, ErrorModeEnum.IgnoreAndContinue);
        }


        public bool Exist(string  psIndexKey)
        {
            if (!mbDatasetLoaded) 
                Load();
            return moddmsHelper.CheckIfObjectExists(msPrimaryKey + " = %0", psIndexKey , mrsDataList, ErrorModeEnum.IgnoreAndContinue);
        }


        /// <summary>
        /// The position is zero-based, and a position at or past the row count returns null. Each
        /// call builds a new record that is separate from the one enumeration shares.
        /// </summary>
        public CDataListItem Item(int piIndexKey)
        {
            DataRow rsDataListRow = null;
            if (!mbDatasetLoaded)
                Load();
            if (mrsDataList == null)
                return null;
            else if (mrsDataList.Rows.Count < piIndexKey + 1)
                return null;
            else
            {

                rsDataListRow = mrsDataList.Rows[piIndexKey];
                CLoadFromDataset oLoadArgument = new CLoadFromDataset();
                CDataListItem oDataItem = moDataMgr.CreateDataListItem(miDataListTypeCode);
			    ((IPersistData)oDataItem).PersistContext = moPersistCtx ;
			    oLoadArgument.Cache = mbCacheObject;
			    oLoadArgument.ObjectSpaceID = msObjectSpaceID;
			    oLoadArgument.Fields = rsDataListRow;
			    ((IPersistData)oDataItem).Load(oLoadArgument);
                return oDataItem;
            }
        }

        public CDataListItem Item(string psIndexKey)
        {

            DataRow[] oDataRowCol = null;
            if (!mbDatasetLoaded)
                Load();
            IPersistData oDataItem=null;
            if (mrsDataList != null && mrsDataList.Rows.Count > 0)
            {
                // The key goes into the filter expression as a quoted literal. Only the first matching row is
                // used, and no match returns null.
                oDataRowCol = mrsDataList.Select(msPrimaryKey + " = '" + psIndexKey.Replace("'", "''") + "'");
                if (oDataRowCol != null && oDataRowCol.Length > 0)
                {
                    CLoadFromDataset oLoadArgument = new CLoadFromDataset();
                    oDataItem = moDataMgr.CreateDataListItem(miDataListTypeCode);
                	oDataItem.PersistContext = moPersistCtx ;
			        oLoadArgument.Cache = mbCacheObject;
			        oLoadArgument.ObjectSpaceID = msObjectSpaceID;
			        oLoadArgument.Fields = oDataRowCol[0];
			        oDataItem.Load(oLoadArgument);
                }
            }
            return (CDataListItem)oDataItem;
        }

	
        public int Count
        {
            get
            {
                if (!mbDatasetLoaded)
                    Load();
                // Row count captured at the last Load, or 0 when the query returned nothing.
                return miObjCount;
            }
        }

		#endregion
		
		#region IEnumerable methods -------------------------
		
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded)
                Load();
            // The index starts at row 0. Because this same object is returned, two loops over one
            // list move the same position.
            System.Collections.IEnumerator oEnumerator = this;
			oEnumerator.Reset();
			return this;
        }

		/// <summary>
		/// On the first call, finds the entity from the query: by type code for a pass-through
		/// query, otherwise by schema name. From it, records the item type, the primary key column
		/// and the shared record. Every call runs the query again and replaces the table.
		/// </summary>
		private bool Load()
		{
			CQuery oQuery = null;
			CDB oPersistDB = null;
			CEntity oEntity = null;
			if (mrsDataList != null)
			{
				mrsDataList = null;
			}

			if (moDataItem == null)
			{
				oPersistDB = (CDB)moPersistCtx;
				if (moQuery is CPassThroughQuery)
				{
					oEntity = oPersistDB.Schema.Entities.GetEntityByTypeCode(moQuery.EntityTypeCode);
				}
				else
				{
					oQuery = (CQuery)moQuery;
					oEntity = oPersistDB.Schema.Entities.GetEntityBySchemaName(oQuery.EntityName);
					oQuery = null;
				}
				miDataListTypeCode = oEntity.EntityTypeCode;
				moDataItem = moDataMgr.CreateDataListItem(miDataListTypeCode);
                msPrimaryKey = oEntity.Attributes.PrimaryKey.SchemaName;
                oEntity = null;
				oPersistDB = null;
				moDataItem.PersistContext = moPersistCtx;
			}
            mrsDataList = moPersistCtx.Execute(moQuery);
			if (mrsDataList != null)
			{
				miObjCount = mrsDataList.Rows.Count;
				mbDatasetLoaded = true;
			}
			else
			{
				mbDatasetLoaded = false;
				miObjCount = 0;
			}
            return true;
        }

        #endregion

        #region IObjectRepository interface members ----------
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            meDependencyType = peDependencyType;
            miReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
            moDataMgr.DB = (CDB)moPersistCtx;
        }
        #endregion
        
        #region IObjectContainer interface members -----------------------------
        #region Properties
		IQuery IObjectRepository.Filter
		{
			get { return moQuery;}
			// The new query is used the next time Load runs.
			set
			{
				if (moQuery != null) moQuery = null;
				moQuery = value;
				mbDatasetLoaded = false;
				moDataItem = null;
			}
		}
	
        int IEntityIterator.Count
        {
            get { return this.Count;}
        }
        #endregion

	    #region Methods ------------

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity) moDataItem;
        }


        bool IEntityIterator.IsDone()
        {
            if (miIndex == -1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Unlike the IEnumerator reset, this also loads the first row, so CurrentItem is usable
        /// straight away.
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

    

        /// <summary>
        /// After a load, miIndex already points one past the loaded row, so adding n - 1 and
        /// loading lands n rows ahead. From row 0, Skip(2) loads row 2. Counts of zero or less do
        /// nothing.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex += (piSkipCount - 1);
                ((System.Collections.IEnumerator)this).MoveNext();
            }
        }
	
        #endregion
	    #endregion


        #region IEnumerator interface members ----------------------------
        object System.Collections.IEnumerator.Current
        {
            // Returns the shared record, so a kept reference changes to later rows as MoveNext
            // runs.
            get { return (object)((miIndex == -1) ? null : moDataItem); }
        }


        /// <summary>
        /// Loads row miIndex into the shared record and advances. When no row is left it sets -1,
        /// and every later call returns false until Reset.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            if (miIndex == -1)
                return false;

            if (mrsDataList != null && mrsDataList.Rows.Count >= miIndex + 1)
            {
                IPersistData loRow = moDataItem;
                moLoadArgument.Fields = mrsDataList.Rows[miIndex];
                loRow.Load(moLoadArgument);
                miIndex = miIndex + 1;
            }
            else
                miIndex = -1;

            if (miIndex == -1)
                return false;
            else
                return true;
        }

        /// <summary>
        /// An empty or missing table sets -1, so the end is reported at once.
        /// </summary>
        void System.Collections.IEnumerator.Reset()
        {
            if (!mbDatasetLoaded)
                Load();
            if (mrsDataList != null && mrsDataList.Rows.Count > 0)
                miIndex = 0;
            else
                miIndex = -1;
        }
        #endregion

        #region IXMLSerializer interface members ----------------------------
        /// <summary>
        /// The counterpart of Serialize: the rows of the XML become the list's rows, so Count, Item
        /// and walking read them without running the filter again. The filter must still be set,
        /// because it names the entity whose records the rows are. An empty string gives no rows.
        /// </summary>
        void IXMLSerializer.Deserialize(string psXML)
        {
            if (moDataItem == null)
            {
                CDB oPersistDB = (CDB)moPersistCtx;
                CEntity oEntity = (moQuery is CPassThroughQuery) ? oPersistDB.Schema.Entities.GetEntityByTypeCode(moQuery.EntityTypeCode) : oPersistDB.Schema.Entities.GetEntityBySchemaName(((CQuery)moQuery).EntityName);
                miDataListTypeCode = oEntity.EntityTypeCode;
                moDataItem = moDataMgr.CreateDataListItem(miDataListTypeCode);
                msPrimaryKey = oEntity.Attributes.PrimaryKey.SchemaName;
                moDataItem.PersistContext = moPersistCtx;
            }
            DataSet loSet = new DataSet();
            if (!string.IsNullOrEmpty(psXML))
            {
                using (StringReader oReader = new StringReader(psXML))
                {
                    loSet.ReadXml(oReader);
                }
            }
            mrsDataList = loSet.Tables.Count > 0 ? loSet.Tables[0] : new DataTable();
            miObjCount = mrsDataList.Rows.Count;
            mbDatasetLoaded = true;
            miIndex = miObjCount > 0 ? 0 : -1;
        }

        /// <summary>
        /// Writes the table with DataTable.WriteXml and reads the stream back as text. An empty
        /// string means there are no rows.
        /// </summary>
        string IXMLSerializer.Serialize()
        {
            if (!mbDatasetLoaded)
                Load();
            string msDataTable = string.Empty;
            if (mrsDataList != null && mrsDataList.Rows.Count > 0)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    mrsDataList.WriteXml(stream);
                    stream.Position = 0;
                    using (StreamReader oReader = new StreamReader(stream))
                    {
                        msDataTable = oReader.ReadToEnd();
                        stream.Flush();
                    }
               }
            }
            return msDataTable;
        }
       
        #endregion
    }
}
