/*
 * Caches a user's privilege collections per base entity type code, building each one on first
 * request with SQL against the master database. GetUserEntityPrivileges looks up the lower-cased
 * base code and, on a miss, chooses the custom-entity or system-entity builder by the code's
 * range; both builders store their result before returning, so later calls hit the cache. The
 * queries fold the impersonated user's roles into the highest level granted for each privilege.
 * Remove drops one entry and Reset empties the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using dmsHelper;

namespace renvevex
{
    internal class CPrivilegeCache : ICacheItem
    {
        /// <summary>
        /// Keys are entity type codes as lower-cased decimal text; values are CUserPrivileges
        /// collections.
        /// </summary>
        private OrderedDictionary moCache;
        private string msKey = String.Empty;

        public CPrivilegeCache()
        {
            moCache = new OrderedDictionary();
        }

        public void Remove(int plEntityTypeCode)
        {
            // The key is built from the code as given, with no base-code conversion, so callers
            // must pass the base code to drop an entry the builders added.
            moCache.Remove(plEntityTypeCode.ToString().ToLower());
        }

        public void Reset()
        {
            // Removing from the front until the count reaches zero empties the dictionary one
            // entry at a time.
            while (moCache.Count > 0)
            {
                moCache.RemoveAt(0);
            }
        }

        public CUserPrivileges GetUserEntityPrivileges(IDB poDB, int plEntityTypeCode)
        {
            CUserPrivileges loUserPrivilege = null;
            try
            {
                // The lookup uses the base code of the requested type, so derived types share the
                // base type's entry; a missing key or any lookup error is treated as a cache miss.
                loUserPrivilege = (CUserPrivileges)moCache[moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode).ToString().ToLower()];
            }
            catch
            {
                loUserPrivilege = null;
            }

            if (loUserPrivilege == null)
            {
                EntityTypeCodeEnum leEntityType = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

                // Codes from gecClass up to but not including gecTable are custom types whose
                // privileges are scoped by the database GUID; all other codes use the system
                // query.
                if (leEntityType >= EntityTypeCodeEnum.gecClass && leEntityType < EntityTypeCodeEnum.gecTable)
                {
                    loUserPrivilege = GetCustomEntityPrivilege(poDB, (int)leEntityType);
                }
                else
                {
                    loUserPrivilege = GetSystemEntityPrivilege(poDB, (int)leEntityType);
                }
            }
            return loUserPrivilege;
        }

        private CUserPrivileges GetSystemEntityPrivilege(IDB poDB, int plEntityTypeCode)
        {
            // Privileges are always queried from the session's master database, not from poDB
            // itself.
            IPersistContext loPersistContext = poDB.Session.MasterDB;

            CPassThroughQuery lpoSQLQuery = new CPassThroughQuery();

            // The inner query joins the impersonated user to their roles and each role's privilege
            // links; the RIGHT JOIN keeps every privilege of the entity type even when no role
            // grants it (level NULL), and MAX takes the highest level across roles, so levels 2
            // and 4 from two roles give 4. The UserID column reports the session user although
            // rows are filtered by the impersonated user.
            lpoSQLQuery.SQL = "  SELECT " + Convert.ToString(poDB.Session.WhoAmI.UserID) + " AS UserID,"
                            + "tblPrivileges.PrivilegeID, "
                            + "tblPrivileges.PrivilegeGroupID, "
                            + "MAX(tblUserRolePrivilege.PrivilegeLevel) AS PrivilegeAccessLevel "
                            + " FROM "
                            + "(SELECT tblUsers.UserID, "
                            + "tblUserRoleLink.RoleID, "
                            + "tblRolePrivilegeLink.PrivilegeID, "
                            + "tblRolePrivilegeLink.PrivilegeLevel "
                            + "            FROM (tblUsers LEFT JOIN tblUserRoleLink ON tblUsers.UserID = tblUserRoleLink.UserID) LEFT JOIN tblRolePrivilegeLink ON tblUserRoleLink.RoleID = tblRolePrivilegeLink.RoleID "
                            + "            WHERE tblUsers.UserID = " + Convert.ToString(poDB.Session.WhoAmI.ImpersonateUserID)
                            + ") AS tblUserRolePrivilege "
                            + "RIGHT JOIN tblPrivileges ON tblUserRolePrivilege.PrivilegeID = tblPrivileges.PrivilegeID "
                            + " WHERE tblPrivileges.SecureEntityID IN "
                            + "(SELECT  SecureEntityID "
                            + "FROM tblSecureEntity "
                            + "WHERE EntityTypeCode = " + plEntityTypeCode.ToString() + ") "
                            + " GROUP BY tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID";

            CUserPrivileges poUserPrivileges = new CUserPrivileges();
            ((IObjectRepository)poUserPrivileges).Init(loPersistContext, DependencyTypeEnum.dtValEx, 0, true, "");
            ((IObjectRepository)poUserPrivileges).Filter = lpoSQLQuery;

            // Reached only on a miss for this key; OrderedDictionary.Add throws if the key is
            // already present.
            moCache.Add(plEntityTypeCode.ToString().ToLower(), poUserPrivileges);
            return poUserPrivileges;
        }

        private CUserPrivileges GetCustomEntityPrivilege(IDB poDB, int plEntityTypeCode)
        {
            IPersistContext loPersistContext = poDB.Session.MasterDB;

            CPassThroughQuery lpoSQLQuery = new CPassThroughQuery();
            
            // Same shape as the system query, with the secure entities also limited to this
            // database's GUID, which the adaptor's DBStringW formats as a string literal.
            lpoSQLQuery.SQL = "  SELECT " + Convert.ToString(poDB.Session.WhoAmI.UserID) + " AS UserID,"
                            + "tblPrivileges.PrivilegeID, "
                            + "tblPrivileges.PrivilegeGroupID, "
                            + "MAX(tblUserRolePrivilege.PrivilegeLevel) AS PrivilegeAccessLevel "
                            + " FROM "
                            + "(SELECT tblUsers.UserID, "
                            + "tblUserRoleLink.RoleID, "
                            + "tblRolePrivilegeLink.PrivilegeID, "
                            + "tblRolePrivilegeLink.PrivilegeLevel "
                            + "            FROM (tblUsers LEFT JOIN tblUserRoleLink ON tblUsers.UserID = tblUserRoleLink.UserID) LEFT JOIN tblRolePrivilegeLink ON tblUserRoleLink.RoleID = tblRolePrivilegeLink.RoleID "
                            + "            WHERE tblUsers.UserID = " + Convert.ToString(poDB.Session.WhoAmI.ImpersonateUserID)
                            + ") AS tblUserRolePrivilege "
                            + "RIGHT JOIN tblPrivileges ON tblUserRolePrivilege.PrivilegeID = tblPrivileges.PrivilegeID "
                            + " WHERE tblPrivileges.SecureEntityID IN "
                            + "(SELECT  SecureEntityID "
                            + "FROM tblSecureEntity "
                            + "WHERE EntityTypeCode = " + plEntityTypeCode.ToString() + " "
                            + "AND tblSecureEntity.DBGUID = " + loPersistContext.Adaptor().DBStringW(poDB.GUID, false, 255) + ") "
                            + " GROUP BY tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID";

                CUserPrivileges poUserPrivileges = new CUserPrivileges();
                ((IObjectRepository)poUserPrivileges).Init(loPersistContext, DependencyTypeEnum.dtValEx, 0, true, "");
                ((IObjectRepository)poUserPrivileges).Filter = lpoSQLQuery;
                //If no class permissions are defined in the master db, get privileges from the db itself.
                if (poUserPrivileges.Count == 0)
                {
                    loPersistContext = (IPersistContext)poDB;
                    // The fallback gives every privilege of the type the fixed plView level; an
                    // enum's GetHashCode is its integer value.
                    lpoSQLQuery.SQL = " SELECT " + Convert.ToString(poDB.Session.WhoAmI.UserID) + " AS UserID, "
                                    + "tblPrivileges.PrivilegeID, "
                                    + "tblPrivileges.PrivilegeGroupID, "
                                    + PermissionLevelEnum.plView.GetHashCode().ToString() + " AS PrivilegeAccessLevel "
                                    + " FROM "
                                    + "(tblPrivileges INNER JOIN tblSecureEntity ON tblPrivileges.SecureEntityID = "
                                    + " tblSecureEntity.SecureEntityID) "
                                    + " WHERE tblSecureEntity.EntityTypeCode = " + plEntityTypeCode.ToString()
                                    + " AND tblSecureEntity.DBGUID = " + loPersistContext.Adaptor().DBStringW(poDB.GUID, false, 255)
                                    + " GROUP BY tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID ";

                    ((IObjectRepository)poUserPrivileges).Init(loPersistContext, DependencyTypeEnum.dtValEx, 0, true, "");
                    ((IObjectRepository)poUserPrivileges).Filter = lpoSQLQuery;
                }
                moCache.Add(plEntityTypeCode.ToString().ToLower(), poUserPrivileges);
                return poUserPrivileges;
        }


        #region Implementation of the ICacheItem interface

        /// <summary>
        /// The key is only stored for the cache interface; the lookups above do not use it.
        /// </summary>
        string ICacheItem.Key
        {
            get
            {
                return msKey;
            }
            set
            {
                msKey = value;
            }
        }
        #endregion
    }

}
