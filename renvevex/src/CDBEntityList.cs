/*
 * Lists entity definitions from tblEntity as a collection of CEntity objects and looks single
 * entities up by type code, ID, name, schema name or any column. Init binds the persist context
 * and fetches or creates the session's attribute and privilege caches. Separate cache keys are
 * used for a CMasterDB context and for any other. These caches go into the schema load arguments
 * used by enumeration and GetEntityByKey. The first access runs Load, which falls back to built-in
 * SQL when no Filter was given. Enumeration reuses one CEntity reloaded row by row, while lookups
 * build a new CEntity on each call.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using dmsHelper;

namespace renvevex
{
    [DefaultMember("Item")]
    public class CDBEntityList : IEntityIterator, IEnumerable, IEnumerator, IObjectRepository
    {
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery;
        /// <summary>
        /// The shared instance that MoveNext reloads for each row and that Current and CurrentItem
        /// return.
        /// </summary>
        private CEntity moDBEntity;
        private CLoadDBEntitySchema moLoadArgument;
        /// <summary>
        /// Session-wide caches found or created in Init. Each stays null if no cache existed and
        /// the session's Add did not return a positive result.
        /// </summary>
        private CPrivilegeCache moPrivilegeCache;
        private CAttributeCache moAttributeCache;
        private int mObjCount;
        /// <summary>
        /// True once a query has returned a table; while it is false, each public member calls Load
        /// again.
        /// </summary>
        private bool mbDatasetLoaded;
        private int miIndex;
        private DataTable mrsDBEntityList;
        private string msObjectSpaceID;

        public CDBEntityList()
        {
            this.msObjectSpaceID = string.Empty;
            this.moLoadArgument = new CLoadDBEntitySchema();
            this.moDBEntity = new CEntity();
            this.mObjCount = 0;
            this.mbDatasetLoaded = false;
            this.miIndex = 0;
        }

        public CEntity GetEntityByTypeCode(int plEntityTypeCode)
        {
            // The type code is turned into text and then inserted unquoted into a numeric
            // comparison by GetEntityByKey.
            return this.GetEntityByKey("entitytypecode", plEntityTypeCode.ToString());
        }

        public CEntity GetEntityBySchemaName(string psSchemaName)
        {
            return this.GetEntityByKey("entityschemaname", psSchemaName);
        }

        public CEntity GetEntityByName(string psName)
        {
            return this.GetEntityByKey("entityname", psName);
        }

        /// <summary>
        /// Loads the table if needed, selects the rows whose column equals psValue and loads a new
        /// CEntity from the first match. Returns null for no match, an empty table or a table that
        /// never loaded.
        /// </summary>
        public CEntity GetEntityByKey(string psKey, string psValue)
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            IPersistData piEntity = null;
            if (this.mrsDBEntityList != null && this.mrsDBEntityList.Rows.Count > 0)
            {
                DataRow[] dataRowArray = null;
                // Doubles single quotes for string literals in DataTable.Select, so the value A'B
                // becomes 'A''B'. The type code and ID branches insert psValue unquoted.
                string sQuotedValue = psValue == null ? null : psValue.Replace("'", "''");
                // Key names match case-insensitively, so EntityName and entityname take the same
                // branch. The entityschemaname key reads the SchemaName column. Any other key is
                // used directly as a column name and compared as a quoted string.
                if (psKey.ToLower() == "entitytypecode")
                    dataRowArray = this.mrsDBEntityList.Select("EntityTypeCode = " + psValue);
                else if (psKey.ToLower() == "entityid")
                    dataRowArray = this.mrsDBEntityList.Select("EntityId = " + psValue);
                else if (psKey.ToLower() == "entityname")
                    dataRowArray = this.mrsDBEntityList.Select("EntityName = '" + sQuotedValue + "'");
                else if (psKey.ToLower() == "entityschemaname")
                    dataRowArray = this.mrsDBEntityList.Select("SchemaName = '" + sQuotedValue + "'");
                else
                    dataRowArray = this.mrsDBEntityList.Select(psKey + " = '" + sQuotedValue + "'");
                if (dataRowArray != null && dataRowArray.Length != 0)
                {
                    // Builds a fresh load argument and CEntity on each call and passes along the
                    // privilege and attribute caches obtained in Init.
                    CLoadDBEntitySchema oLoadArgument = new CLoadDBEntitySchema();
                    piEntity = (IPersistData)new CEntity();
                    piEntity.PersistContext = this.moPersistCtx;
                    oLoadArgument.Cache = this.mbCacheObject;
                    oLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
                    oLoadArgument.PersistContext = this.moPersistCtx;
                    oLoadArgument.PrivilegeCache = this.moPrivilegeCache;
                    oLoadArgument.AttributeCache = this.moAttributeCache;
                    oLoadArgument.Fields = dataRowArray[0];
                    piEntity.Load((IArguments)oLoadArgument);
                }
            }
            return (CEntity)piEntity;
        }

        public bool Exist(int piIndexKey)
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            return moddmsHelper.CheckIfObjectExists(piIndexKey, this.mrsDBEntityList, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            // String keys are checked against EntityId through the helper's %0 template;
            // GetEntityByKey is the way to match other columns.
            return moddmsHelper.CheckIfObjectExists("EntityId = %0", psIndexKey, this.mrsDBEntityList, ErrorModeEnum.IgnoreAndContinue);
        }

        public CEntity Item(int piIndexKey)
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            if (this.mrsDBEntityList == null)
                return null;
            // Indexes are zero-based; an index equal to or above the row count returns null.
            if (piIndexKey >= this.mrsDBEntityList.Rows.Count)
                return null;
            DataRow piArgument = this.mrsDBEntityList.Rows[piIndexKey];
            CLoadDBEntitySchema oLoadArgument = new CLoadDBEntitySchema();
            CEntity oEntity = new CEntity();
            ((IPersistData)oEntity).PersistContext = this.moPersistCtx;
            oLoadArgument.Cache = this.mbCacheObject;
            oLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
            oLoadArgument.Fields = piArgument;
            ((IPersistData)oEntity).Load((IArguments)oLoadArgument);
            return oEntity;
        }

        public CEntity Item(string psIndexKey)
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            IPersistData piEntity = null;
            if (this.mrsDBEntityList != null && this.mrsDBEntityList.Rows.Count > 0)
            {
                // Selects by EntityId with the key quoted, so Select converts psIndexKey to the
                // type of that column. Only the first match is loaded.
                DataRow[] dataRowArray = this.mrsDBEntityList.Select("EntityId = '" + psIndexKey.Replace("'", "''") + "'");
                if (dataRowArray != null && dataRowArray.Length != 0)
                {
                    CLoadDBEntitySchema oLoadArgument = new CLoadDBEntitySchema();
                    piEntity = (IPersistData)new CEntity();
                    piEntity.PersistContext = this.moPersistCtx;
                    oLoadArgument.Cache = this.mbCacheObject;
                    oLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
                    oLoadArgument.Fields = dataRowArray[0];
                    piEntity.Load((IArguments)oLoadArgument);
                }
            }
            return (CEntity)piEntity;
        }

        /// <summary>
        /// Drops any earlier table, builds a default query when no Filter is set, then executes it
        /// through the persist context. It always returns true; callers read mbDatasetLoaded and
        /// mObjCount.
        /// </summary>
        private bool Load()
        {
            CPassThroughQuery oPassThroughQuery = null;
            if (this.mrsDBEntityList != null)
                this.mrsDBEntityList = null;
            if (this.moQuery == null)
            {
                oPassThroughQuery = new CPassThroughQuery();
                // The default SQL selects tblEntity rows by DBMask, using one pair of values for a
                // CMasterDB context and another for any other. The two NULL columns add
                // CreatorIDName and RetentionLabelIDName fields to every row.
                if (this.moPersistCtx is CMasterDB)
                    oPassThroughQuery.SQL = " SELECT *,NULL AS CreatorIDName,NULL AS RetentionLabelIDName FROM tblEntity WHERE DBMask = " + 1.ToString() + " OR DBMask = " + 2.ToString();
                else
                    oPassThroughQuery.SQL = " SELECT *,NULL AS CreatorIDName,NULL AS RetentionLabelIDName FROM tblEntity WHERE DBMask = " + 0.ToString() + " OR DBMask = " + 2.ToString();
                // The default is kept as the Filter, so later loads and the Filter getter reuse
                // it.
                this.moQuery = (IQuery)oPassThroughQuery;
            }
            // Needs moPersistCtx from Init. A null result leaves the list unloaded with a count of
            // 0, so the next access queries again.
            this.mrsDBEntityList = this.moPersistCtx.Execute(this.moQuery);
            if (this.mrsDBEntityList != null)
            {
                this.mObjCount = this.mrsDBEntityList.Rows.Count;
                this.mbDatasetLoaded = true;
            }
            else
            {
                this.mbDatasetLoaded = false;
                this.mObjCount = 0;
            }
            return true;
        }

        public int Count
        {
            get
            {
                if (!this.mbDatasetLoaded)
                    this.Load();
                return this.mObjCount;
            }
        }

        public IEnumerator GetEnumerator()
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            ((IEnumerator)this).Reset();
            return (IEnumerator)this;
        }

        object IEnumerator.Current
        {
            get
            {
                if (this.miIndex == -1)
                    return null;
                return (object)this.moDBEntity;
            }
        }

        bool IEnumerator.MoveNext()
        {
            if (this.miIndex == -1)
                return false;
            // Loads row miIndex into the shared CEntity and advances. With 2 rows, Reset sets 0
            // and two calls load rows 0 and 1, leaving 2. The third call finds 2 < 3, sets -1 and
            // returns false.
            if (this.mrsDBEntityList != null && this.mrsDBEntityList.Rows.Count >= this.miIndex + 1)
            {
                CEntity moDbEntity = this.moDBEntity;
                this.moLoadArgument.Fields = this.mrsDBEntityList.Rows[this.miIndex];
                ((IPersistData)moDbEntity).Load((IArguments)this.moLoadArgument);
                ++this.miIndex;
            }
            else
                this.miIndex = -1;
            if (this.miIndex == -1)
                return false;
            return true;
        }

        void IEnumerator.Reset()
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            // A missing or empty table starts at -1, so enumeration ends before the first row.
            this.miIndex = this.mrsDBEntityList == null || this.mrsDBEntityList.Rows.Count <= 0 ? -1 : 0;
        }

        IQuery IObjectRepository.Filter
        {
            get
            {
                return this.moQuery;
            }
            set
            {
                if (this.moQuery != null)
                    this.moQuery = null;
                this.moQuery = value;
            }
        }

        /// <summary>
        /// Must precede any loading member. The explicit cast to IDB, used to reach the Session
        /// cache, throws if the context does not implement IDB.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            ICacheItem oCacheItem = null;
            string key1 = string.Empty;
            string key2 = string.Empty;
            this.moPersistCtx = poPersistContext;
            IDB oDB = (IDB)(object)this.moPersistCtx;
            ICache Session = oDB.Session;
            // Master and other contexts keep separate keys, so every entity list on the same kind
            // of context in one session shares a single attribute cache and a single privilege
            // cache.
            if ((object)oDB is CMasterDB)
            {
                key1 = "MDB_ATTRIBUTE_CACHE";
                key2 = "MDB_PRIVILEGE_CACHE";
            }
            else
            {
                key1 = "DDB_ATTRIBUTE_CACHE";
                key2 = "DDB_PRIVILEGE_CACHE";
            }
            // Reuses the session's cache when the key exists. Otherwise it creates a cache, adds
            // it, and keeps it only when Add returns a positive result; if not, the field keeps
            // its current value.
            if (Session.Exist(key1))
                this.moAttributeCache = (CAttributeCache)(object)Session.GetCacheItem(key1);
            else
            {
                oCacheItem = (ICacheItem)new CAttributeCache();
                oCacheItem.Key = key1;
                if (Session.Add(oCacheItem) > 0)
                    this.moAttributeCache = (CAttributeCache)(object)oCacheItem;
                oCacheItem = null;
            }
            if (Session.Exist(key2))
                this.moPrivilegeCache = (CPrivilegeCache)(object)Session.GetCacheItem(key2);
            else
            {
                oCacheItem = (ICacheItem)new CPrivilegeCache();
                oCacheItem.Key = key2;
                if (Session.Add(oCacheItem) > 0)
                    this.moPrivilegeCache = (CPrivilegeCache)(object)oCacheItem;
                oCacheItem = null;
            }
            ((IPersistData)this.moDBEntity).PersistContext = this.moPersistCtx;
            this.meDependencyType = peDependencyType;
            this.mlReferenceID = piReferenceID;
            this.mbCacheObject = pbCacheObject;
            this.msObjectSpaceID = psObjectSpaceID;
            this.moLoadArgument.Cache = this.mbCacheObject;
            this.moLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
            this.moLoadArgument.PersistContext = this.moPersistCtx;
            this.moLoadArgument.PrivilegeCache = this.moPrivilegeCache;
            this.moLoadArgument.AttributeCache = this.moAttributeCache;
        }

        int IEntityIterator.Count
        {
            get
            {
                return this.Count;
            }
        }

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)this.moDBEntity;
        }

        bool IEntityIterator.IsDone()
        {
            if (this.miIndex == -1)
                return true;
            return false;
        }

        /// <summary>
        /// Also loads the first row, so CurrentItem and IsDone are valid right away.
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
            if (piSkipCount <= 0 || this.miIndex == -1)
                return;
            // miIndex is already one past the current row: from row 0 (miIndex 1), Skip(3) sets 3
            // and MoveNext loads row 3.
            this.miIndex = this.miIndex + piSkipCount - 1;
            ((IEnumerator)this).MoveNext();
        }
    }
}
