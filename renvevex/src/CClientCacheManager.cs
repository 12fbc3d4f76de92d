/*
 * Saves, deletes and fetches client cache items through the database object held in DB, which is
 * also cast to IPersistContext, so it must implement that interface. Retrieval goes through a
 * CCacheItems repository set up with a strong dependency, caching on and an empty object space ID.
 */
using System;
using dmsHelper;
using System.Data;
using System.Text;

namespace renvevex
{
    public class CClientCacheManager
    {

        private IDB moDB;
        public IDB DB
        {
            get
            {
                return moDB;
            }
            set
            {
                moDB = value;
            }
        }
        public int Save(CCacheItem poCacheItem)
        {
            IPersistData obCCacheItem = null;

            obCCacheItem = (IPersistData)poCacheItem;
            // Only new items get the context before Insert; modified items update through the
            // context they already carry, and any other status saves nothing but still returns the
            // ID.
            if (obCCacheItem.Status == ObjectStatus.osNew)
            {
                obCCacheItem.PersistContext = (IPersistContext)moDB;
                obCCacheItem.Insert(true);
            }
            else if (obCCacheItem.Status == ObjectStatus.osModified)
            {
                obCCacheItem.Update(true);
            }
            return Convert.ToInt32(obCCacheItem.ID);
        }
        public bool Delete(IEntity poCacheItem)
        {
            IPersistData obCCacheItem = null;
            // Any other entity type code is rejected before the item is resolved.
            if (poCacheItem.EntityTypeCode != 48)
            {
                //Item is not valid interface cache item
                throw (new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH)));
            }
            if (poCacheItem is CEntityProxy)
            {
                // A proxy is resolved into the full entity through the database before it is
                // deleted.
                obCCacheItem = (IPersistData)((CEntityProxy)poCacheItem).GetEntity(moDB);
            }
            else if (poCacheItem is CCacheItem)
            {
                obCCacheItem = (IPersistData)poCacheItem;
            }
            else
            {
                throw (new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH)));//Item is not valid interface cache item
            }
            obCCacheItem.Delete();
            // True only when Delete has moved the item to the deleted status.
            if (obCCacheItem.Status == ObjectStatus.osDeleted)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public CCacheItem Retrive(Int32 plCacheItemID)
        {
            CCacheItem loCacheItem = null;
            CCacheItems loCacheItems = new CCacheItems();
            ((IObjectRepository)loCacheItems).Init((IPersistContext)moDB, DependencyTypeEnum.dtStrong, 0, true, "");
            ((IObjectRepository)loCacheItems).Filter = (IQuery)moddmsHelper.QueryByIDEx(moDB, Convert.ToString(plCacheItemID), "tblClientCache", "CacheItemID");
            // When no rows are counted the result stays null; otherwise the item at position 0 is
            // returned.
            if (loCacheItems.Count > 0)
            {
                loCacheItem = loCacheItems.Item(0);
            }
            return loCacheItem;
        }
        public CCacheItems BulkRetrive(IQuery poQuery)
        {
            CCacheItems loCacheItems = new CCacheItems();
            ((IObjectRepository)loCacheItems).Init((IPersistContext)moDB, DependencyTypeEnum.dtStrong, 0, true, "");
            ((IObjectRepository)loCacheItems).Filter = poQuery;
            return loCacheItems;
        }
    }
}
