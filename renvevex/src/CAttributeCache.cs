/*
 * Caches attribute field lists per entity ID and defines a simple entity and attribute name pair.
 * On a miss, GetEntityAttributes runs a stored procedure that builds the selecting SQL from the
 * entity and the current user. It wraps that SQL in a child field list and stores the list under
 * the ID's text and the user's rights. Later calls with the same rights reuse that list until
 * Remove or Reset.
 */
using System;
using dmsHelper;
using System.Collections.Specialized;

namespace renvevex
{
    #region CACHE CLASSES
    internal class CAttributeCache : ICacheItem
    {
        #region Private Variales
        /// <summary>
        /// Keys are the decimal text of the entity ID, for example 42 becomes "42". Values are
        /// OrderedDictionary instances of CFieldList, keyed by the user, groups and super-admin flag.
        /// </summary>
        private OrderedDictionary moCache; //(Of String, Idms.CFieldList)
        private string msKey = String.Empty;
        #endregion

        #region Public Methods
        public CAttributeCache()
        {
            moCache = new OrderedDictionary();
        }

        /// <summary>
        /// Removing an ID that is not cached does nothing, since OrderedDictionary.Remove ignores
        /// missing keys.
        /// </summary>
        public void Remove(int plEntityID)
        {
            //defect# 79536
            moCache.Remove(plEntityID.ToString().ToLower());
        }

        public void Reset()
        {
            moCache.Clear();
        }

        /// <summary>
        /// A missing key reads as null from OrderedDictionary, which sends the call to
        /// GetAttributes. A cached list is returned only to callers with the same user, groups
        /// and super-admin flag it was built for.
        /// </summary>
        public CFieldList GetEntityAttributes(IDB poDB, int plEntityID)
        {
            CFieldList oFields = null;

            //defect# 79536
            OrderedDictionary oByUser = (OrderedDictionary)moCache[plEntityID.ToString().ToLower()];
            if (oByUser != null)
            {
                oFields = (CFieldList)oByUser[UserContextKey(poDB)];
            }
            if (oFields == null)
            {
                oFields = GetAttributes(poDB, plEntityID);
            }

            return oFields;
        }
        #endregion

        #region Private functions
        private CFieldList GetAttributes(IDB poDB, int plEntityID)
        {

            // The stored procedure fills oArgs.SQL using the entity, user, groups and super-admin
            // flag. That SQL becomes the field list's filter, and MaxRows -1 removes the row
            // limit.
            CFieldListViewArgs oArgs = new CFieldListViewArgs();
            oArgs.EntityID = plEntityID;
            oArgs.UserID = poDB.Session.WhoAmI.UserID;
            oArgs.UserGroups = poDB.Session.WhoAmI.UserGroups.GetString();
            oArgs.IsInSuperAdminRole = poDB.Session.WhoAmI.IsInSuperAdminRole;
            oArgs.RetriveAllRecords = true;
            ((IPersistContext)poDB).Adaptor().ExecuteStoredProcedure((IPersistContext)poDB, modSPInitEnterpriseSearch.spGetEntityAttributes, this, oArgs);

            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = oArgs.SQL;
            oQuery.MaxRows = -1;    // Fetch all records


            // Get field list
            CFieldList oFields = new CFieldList();
            ((IObjectRepository)oFields).Init((IPersistContext)poDB, DependencyTypeEnum.dtChild, plEntityID);
            ((IObjectRepository)oFields).Filter = oQuery;


            // Add throws on a duplicate key. It is reached only after a cache miss for this ID and user.
            OrderedDictionary oByUser = (OrderedDictionary)moCache[plEntityID.ToString().ToLower()];
            if (oByUser == null)
            {
                oByUser = new OrderedDictionary();
                moCache.Add(plEntityID.ToString().ToLower(), oByUser);
            }
            oByUser.Add(UserContextKey(poDB), oFields);

            return oFields;
        }

        private static string UserContextKey(IDB poDB)
        {
            return poDB.Session.WhoAmI.UserID.ToString() + "|" +
                poDB.Session.WhoAmI.UserGroups.GetString() + "|" +
                poDB.Session.WhoAmI.IsInSuperAdminRole.ToString();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// The key identifies this cache object as a whole and is unrelated to the per-entity keys
        /// in the dictionary.
        /// </summary>
        public string Key
        {
            get { return msKey; }
            set { msKey = value; }
        }

        #endregion

    }

    #endregion

    #region public classes

    public class CFilterAttribute
    {
        #region Private Variables
        private string msEntityName = String.Empty;
        private string msAttributeName = String.Empty;
        #endregion

        #region Public Properties
        public string EntityName
        {
            get { return msEntityName; }
            set { msEntityName = value; }
        }
        public string AttributeName
        {
            get { return msAttributeName; }
            set { msAttributeName = value; }
        }

        #endregion
    }
    #endregion
}
