/*
 * Brings a master database forward one schema version at a time through 4001, 4002 and 4003, by
 * chaining private steps that each first call the previous step when the stored version is older.
 * Every step works on the same CUnregisteredDB, used as an IPersistContext. Each one opens a
 * transaction, adds privilege groups, privileges and role links through modUpgradeHelper, writes a
 * replication log entry, stores the new version with UpdateMasterDBVersion and commits. A step
 * does its work only when the version handed back by the earlier step equals the exact version it
 * expects; otherwise it writes that version back unchanged and returns it, so later steps skip as
 * well.
 */
using System;
using System.Data;
using System.Data.OleDb;
using dmsHelper;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;


namespace renvevex
{
    public partial class CDBUpgradeManager
    {
        /// <summary>
        /// Returns the version the database holds after this call, as a string. Example: a database
        /// at 4001 first runs UpgradeMasterDBTo4002, which returns "4002"; that equals
        /// SDK_MASTER_DB_VERSION_4002, so the 4003 work runs and "4003" is returned. A database
        /// already at 4003 skips both the chained call and the work, and has "4003" written back
        /// and returned.
        /// </summary>
        private string UpgradeMasterDBTo4003(CUnregisteredDB poDB)
        {
            string functionReturnValue = default;
            string iNewMasterDBVersion = string.Empty;

            DataTable adoRsTemp = null;
            long lSecureEntityID = 0;
            var lRolePrivilegeLinkID = default(string);
            string sPrivilegeGroupID = string.Empty;
            string lPrivilegeID = default(string);
            long lSecureEntityID2 = 0;

            // MasterDBVersion is a string that must convert to an integer, because Convert.ToInt32
            // throws on text that isn't numeric. Older databases are first raised by the chained
            // step, which itself calls further down as needed.
            if (Convert.ToInt32(poDB.MasterDBVersion) < SDK_MASTER_DB_VERSION_4002)
            {
                iNewMasterDBVersion = UpgradeMasterDBTo4002(poDB);
            }
            else
            {
                iNewMasterDBVersion = poDB.MasterDBVersion;
            }

            // Only a database sitting exactly at 4002 gets this step. Any other value, including a
            // version the chain could not raise, falls to the else branch.
            if (Convert.ToInt32(iNewMasterDBVersion) == SDK_MASTER_DB_VERSION_4002)
            {

                // poDB itself serves as the persistence context, so all queries and helper calls
                // below share one object. The transaction opened next is committed only after the
                // new version is written.
                IPersistContext adoCon = poDB;

                adoCon.BeginTrans();
                // Every privilege created in the loop below belongs to the group id returned here.
                sPrivilegeGroupID = renvevex.modUpgradeHelper.AppendPrivilegeGroup(adoCon, "Unlink", "Unlink", 127.ToString(), 32768.ToString(), modDateTime.UTCNow());

                var queryPassThrough = new CPassThroughQuery();

                // Reads every role link of the privileges in group 40, sorted by SecureEntityID so
                // that all rows for one secure entity arrive together. The loop relies on that
                // order to create exactly one new privilege per entity.
                queryPassThrough.SQL = " SELECT tblPrivileges.SecureEntityID,tblRolePrivilegeLink.RoleID,tblRolePrivilegeLink.PrivilegeLevel FROM tblPrivileges INNER JOIN tblRolePrivilegeLink ON (tblPrivileges.PrivilegeID = tblRolePrivilegeLink.PrivilegeID) WHERE tblPrivileges.PrivilegeGroupID = " + 40.ToString() + " ORDER BY tblPrivileges.SecureEntityID";
                adoRsTemp = adoCon.Execute(queryPassThrough);

                if (adoRsTemp is object)
                {
                    // Starting at 0 means the first row always creates a privilege unless its
                    // SecureEntityID is 0.
                    lSecureEntityID = 0L;

                    if (adoRsTemp.Rows.Count > 0)
                    {
                        foreach (DataRow oRowTemp in adoRsTemp.Rows)
                        {
                            // A change in SecureEntityID starts a new entity: one privilege in the
                            // new group is appended for it, and its id is reused for the rows that
                            // follow. Example: rows (10, role 3, 30), (10, role 4, 60), (12, role
                            // 3, 30) create a privilege for entity 10 with two role links, then
                            // one for entity 12 with one link, copying each role's level from
                            // group 40.
                            if (lSecureEntityID != Convert.ToDouble(oRowTemp["SecureEntityID"]))
                            {
                                lSecureEntityID = Convert.ToInt32(oRowTemp["SecureEntityID"]);
                                lPrivilegeID = renvevex.modUpgradeHelper.AppendPrivileges(adoCon, sPrivilegeGroupID, lSecureEntityID.ToString(), modDateTime.UTCNow());
                            }

                            renvevex.modUpgradeHelper.AppendRolePrivileges(adoCon, lPrivilegeID, Convert.ToString(oRowTemp["RoleID"]), Convert.ToString(oRowTemp["PrivilegeLevel"]), modDateTime.UTCNow());
                        }

                        // The replication log entry is written only when group 40 had at least one
                        // role link; with no rows nothing is copied and nothing is logged.
                        modAuditTrail.UpdateReplicationLog(adoCon, 41, 0.ToString(), 1, modDateTime.UTCNow(), 0);
                    }
                }

                // Looks up the secure entity whose EntityTypeCode is 35. A result of 0 is treated
                // as no entity, and then the whole block below is skipped.
                queryPassThrough.SQL = " SELECT SecureEntityID FROM tblSecureEntity WHERE EntityTypeCode = " + 35.ToString();
                lSecureEntityID2 = Convert.ToInt32(adoCon.ExecuteScalar(queryPassThrough, 0.ToString()));

                if (lSecureEntityID2 != 0)
                {
                    // Adds one privilege in group 36 for that entity, then gives every role a
                    // level on it.
                    lPrivilegeID = renvevex.modUpgradeHelper.AppendPrivileges(adoCon, 36.ToString(), lSecureEntityID2.ToString(), modDateTime.UTCNow());

                    queryPassThrough.SQL = " SELECT tblRoles.RoleID,tblRoles.IsSystemDefined FROM tblRoles ";
                    adoRsTemp = adoCon.Execute(queryPassThrough);

                    if (adoRsTemp is object && adoRsTemp.Rows.Count > 0)
                    {
                        foreach (DataRow oRowTemp in adoRsTemp.Rows)
                        {
                            // Levels by role: 3 gets 30, 4 gets 70, 5 and 6 get 0, and every other
                            // role gets 70. RoleID is compared as a double, so a stored 3 matches
                            // 3d exactly.
                            if (Convert.ToDouble(oRowTemp["RoleID"]) == 3d)
                            {
                                lRolePrivilegeLinkID = 30.ToString();
                            }
                            else if (Convert.ToDouble(oRowTemp["RoleID"]) == 4d)
                            {
                                lRolePrivilegeLinkID = 70.ToString();
                            }
                            else if (Convert.ToDouble(oRowTemp["RoleID"]) == 5d)
                            {
                                lRolePrivilegeLinkID = 0.ToString();
                            }
                            else if (Convert.ToDouble(oRowTemp["RoleID"]) == 6d)
                            {
                                lRolePrivilegeLinkID = 0.ToString();
                            }
                            else
                            {
                                lRolePrivilegeLinkID = 70.ToString();
                            }

                            renvevex.modUpgradeHelper.AppendRolePrivileges(adoCon, lPrivilegeID, Convert.ToString(oRowTemp["RoleID"]), lRolePrivilegeLinkID, modDateTime.UTCNow());
                        }

                        // Logged only when at least one role exists, after all role links for the
                        // new privilege are in place.
                        modAuditTrail.UpdateReplicationLog(adoCon, 41, 0.ToString(), 1, modDateTime.UTCNow(), 0);
                    }
                }

                // Removes policies 4 and 5, then sets the value of policies 6, 7, 3, 1 and 2 to 0,
                // one statement each. These statements run whether or not the earlier blocks found
                // rows.
                queryPassThrough.SQL = " DELETE FROM tblPolicy WHERE PolicyID = 4 OR PolicyID = 5 ";

                adoCon.ExecuteNonQuery(queryPassThrough);

                queryPassThrough.SQL = " UPDATE tblPolicy SET PolicyValue = 0 WHERE PolicyID = " + 6.ToString();

                adoCon.ExecuteNonQuery(queryPassThrough);

                queryPassThrough.SQL = " UPDATE tblPolicy SET PolicyValue = 0 WHERE PolicyID = " + 7.ToString();

                adoCon.ExecuteNonQuery(queryPassThrough);

                queryPassThrough.SQL = " UPDATE tblPolicy SET PolicyValue = 0 WHERE PolicyID = " + 3.ToString();

                adoCon.ExecuteNonQuery(queryPassThrough);

                queryPassThrough.SQL = " UPDATE tblPolicy SET PolicyValue = 0 WHERE PolicyID = " + 1.ToString();

                adoCon.ExecuteNonQuery(queryPassThrough);

                queryPassThrough.SQL = " UPDATE tblPolicy SET PolicyValue = 0 WHERE PolicyID = " + 2.ToString();

                adoCon.ExecuteNonQuery(queryPassThrough);

                // The version is written before the commit, so the new version and all changes
                // above are committed together, and the string returned matches what was stored.
                UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4003.ToString());
                adoCon.EndTrans(TransactionEnum.etSTCommit);
                functionReturnValue = SDK_MASTER_DB_VERSION_4003.ToString();
            }
            else
            {
                // Not at 4002 after the chain: nothing is changed here, and the version returned
                // by the chain is written back as is and passed up.
                UpdateMasterDBVersion(poDB, iNewMasterDBVersion);
                functionReturnValue = iNewMasterDBVersion;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Same pattern as the 4003 step, one level down. It calls UpgradeMasterDBTo4001 when the
        /// stored version is below 4001, and does its own work only when the result is exactly
        /// 4001.
        /// </summary>
        private string UpgradeMasterDBTo4002(CUnregisteredDB poDB)
        {
            string functionReturnValue = default;
            string iNewMasterDBVersion = string.Empty;

            DataTable adoRsTemp = null;
            string sSecureEntityID = string.Empty;
            var lPrivilegeGroupID = default(string);
            var lPrivilegeID = default(string);
            string lRolePrivilegeLinkID = string.Empty;

            if (Convert.ToInt32(poDB.MasterDBVersion) < SDK_MASTER_DB_VERSION_4001)
            {
                iNewMasterDBVersion = UpgradeMasterDBTo4001(poDB);
            }
            else
            {
                iNewMasterDBVersion = poDB.MasterDBVersion;
            }

            if (Convert.ToInt32(iNewMasterDBVersion) == SDK_MASTER_DB_VERSION_4001)
            {

                IPersistContext adoCon = poDB;

                adoCon.BeginTrans();
                var queryPassThrough = new CPassThroughQuery();

                // Finds the secure entity of type 55 that has no DBGUID. The id it returns is
                // pasted into the SQL below as text.
                queryPassThrough.SQL = " SELECT SecureEntityID FROM tblSecureEntity WHERE EntityTypeCode = " + 55.ToString() + " AND DBGUID IS NULL ";
                sSecureEntityID = adoCon.ExecuteScalar(queryPassThrough, 0.ToString());

                // The query yields 1 when group 37 already has a privilege on that entity. Only a
                // result of 0 leads to the inserts, so an existing privilege is not added a second
                // time.
                queryPassThrough.SQL = " SELECT 1 FROM tblPrivileges WHERE PrivilegeGroupID = " + 37.ToString() + " AND SecureEntityID = " + sSecureEntityID;

                if (Convert.ToInt32(adoCon.ExecuteScalar(queryPassThrough, "0")) == 0)
                {
                    lPrivilegeGroupID = 37.ToString();
                    lPrivilegeID = renvevex.modUpgradeHelper.AppendPrivileges(adoCon, lPrivilegeGroupID.ToString(), sSecureEntityID, modDateTime.UTCNow());

                    // Collects all privileges of the entity, including the one just added, sorted
                    // by PrivilegeGroupID, into comma-separated id lists. For example, ids 101,
                    // 102 and 103 give "101,102,103" once the leading comma is removed.
                    queryPassThrough.SQL = " SELECT PrivilegeID,PrivilegeGroupID FROM tblPrivileges WHERE SecureEntityID = " + sSecureEntityID + " ORDER BY PrivilegeGroupID ";
                    adoRsTemp = adoCon.Execute(queryPassThrough);

                    lPrivilegeGroupID = string.Empty;
                    lPrivilegeID = string.Empty;

                    if (adoRsTemp is object && adoRsTemp.Rows.Count > 0)
                    {
                        foreach (DataRow oRowTemp in adoRsTemp.Rows)
                        {
                            lPrivilegeGroupID = lPrivilegeGroupID + "," + Convert.ToString(oRowTemp["PrivilegeGroupID"]);
                            lPrivilegeID = lPrivilegeID + "," + Convert.ToString(oRowTemp["PrivilegeID"]);
                        }
                    }

                    // Substring(1) drops the leading comma each loop pass adds. It needs at least
                    // one row, since Substring(1) on an empty string throws
                    // ArgumentOutOfRangeException.
                    lPrivilegeGroupID = lPrivilegeGroupID.Substring(1);
                    lPrivilegeID = lPrivilegeID.Substring(1);

                    queryPassThrough.SQL = " SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.IsSystemDefined FROM tblRoles ";
                    adoRsTemp = adoCon.Execute(queryPassThrough);

                    if (adoRsTemp is object && adoRsTemp.Rows.Count > 0)
                    {
                        foreach (DataRow oRowTemp in adoRsTemp.Rows)
                        {
                            // Each role's levels are built as ten comma-separated values. Role 3
                            // gets 70 then nine 30s, role 4 gets 70 then nine 60s, role 5 gets 0,
                            // 60 and eight 0s, role 6 gets 0, 30 and eight 0s, and any other role
                            // gets ten 70s.
                            if (Convert.ToInt32(oRowTemp["RoleID"]) == 3)
                            {
                                lRolePrivilegeLinkID = 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 30.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 30.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 30.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 30.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 30.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 30.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 30.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 30.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 30.ToString();
                            }
                            else if (Convert.ToInt32(oRowTemp["RoleID"]) == 4)
                            {
                                lRolePrivilegeLinkID = 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 60.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 60.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 60.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 60.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 60.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 60.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 60.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 60.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 60.ToString();
                            }
                            else if (Convert.ToInt32(oRowTemp["RoleID"]) == 5)
                            {
                                lRolePrivilegeLinkID = 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 60.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                            }
                            else if (Convert.ToInt32(oRowTemp["RoleID"]) == 6)
                            {
                                lRolePrivilegeLinkID = 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 30.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 0.ToString();
                            }
                            else
                            {
                                lRolePrivilegeLinkID = 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 70.ToString();
                                lRolePrivilegeLinkID = lRolePrivilegeLinkID + "," + 70.ToString();
                            }

                            // For each role, the privilege id list and that role's level list are
                            // passed to AppendRolePrivileges together as comma-separated strings.
                            renvevex.modUpgradeHelper.AppendRolePrivileges(adoCon, lPrivilegeID, Convert.ToString(oRowTemp["RoleID"]), lRolePrivilegeLinkID, modDateTime.UTCNow());
                        }
                    }

                    // The replication entry sits inside the block, so it is logged only when a
                    // group 37 privilege was added.
                    modAuditTrail.UpdateReplicationLog(adoCon, 41, 0.ToString(), 1, modDateTime.UTCNow(), 0);
                }

                // Runs even when the group 37 privilege already existed, so a database at 4001
                // always leaves this step at 4002.
                UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4002.ToString());
                adoCon.EndTrans(TransactionEnum.etSTCommit);
                functionReturnValue = SDK_MASTER_DB_VERSION_4002.ToString();
            }
            else
            {
                UpdateMasterDBVersion(poDB, iNewMasterDBVersion);
                functionReturnValue = iNewMasterDBVersion;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Calls UpgradeMasterDBTo4000 for databases below 4000 and makes the 4001 changes only
        /// when the result is exactly 4000.
        /// </summary>
        private string UpgradeMasterDBTo4001(CUnregisteredDB poDB)
        {
            string functionReturnValue = default;
            string iNewMasterDBVersion = string.Empty;

            DataTable adoRsTemp = null;
            string sSecureEntityID = string.Empty;
            string lPrivilegeGroupID = string.Empty;
            var lPrivilegeID = default(string);
            string lRolePrivilegeLinkID = string.Empty;

            if (Convert.ToInt32(poDB.MasterDBVersion) < SDK_MASTER_DB_VERSION_4000)
            {
                iNewMasterDBVersion = UpgradeMasterDBTo4000(poDB);
            }
            else
            {
                iNewMasterDBVersion = poDB.MasterDBVersion;
            }

            if (Convert.ToInt32(iNewMasterDBVersion) == SDK_MASTER_DB_VERSION_4000)
            {

                IPersistContext adoCon = poDB;

                adoCon.BeginTrans();
                var queryPassThrough = new CPassThroughQuery();

                // Deletes two policies matched by their text. The text values are quoted through
                // the adaptor's DBStringW rather than concatenated raw into the SQL.
                queryPassThrough.SQL = " DELETE FROM tblPolicy WHERE PolicyText = " + adoCon.Adaptor().DBStringW("db Owner full control", false, 255) + " OR PolicyText = " + adoCon.Adaptor().DBStringW("record owner full control", false, 255);
                adoCon.ExecuteNonQuery(queryPassThrough);

                // Renames the ManageDBRegistration privilege group to ManageDB and stamps
                // ModifiedDate with the current UTC time. No row changes if that name is absent.
                queryPassThrough.SQL = " UPDATE tblPrivilegeGroup SET Name = " + adoCon.Adaptor().DBStringW("ManageDB", false, 255) + ",Description = " + adoCon.Adaptor().DBStringW("Manage DB", false, 255) + ",ModifiedDate = " + adoCon.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE Name = " + adoCon.Adaptor().DBStringW("ManageDBRegistration", false, 255);
                adoCon.ExecuteNonQuery(queryPassThrough);

                lPrivilegeGroupID = renvevex.modUpgradeHelper.AppendPrivilegeGroup(adoCon, "ManageAuditEvents", "Manage Audit Events", 1.ToString(), 1.ToString(), modDateTime.UTCNow());
                // The Manage Audit Events privilege gets the literal text NULL where other calls
                // pass a secure entity id.
                lPrivilegeID = renvevex.modUpgradeHelper.AppendPrivileges(adoCon, lPrivilegeGroupID, "NULL", modDateTime.UTCNow());

                queryPassThrough.SQL = " SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.IsSystemDefined FROM tblRoles ";
                adoRsTemp = adoCon.Execute(queryPassThrough);

                if (adoRsTemp is object && adoRsTemp.Rows.Count > 0)
                {
                    foreach (DataRow oRowTemp in adoRsTemp.Rows)
                    {
                        // Roles 3, 4, 5 and 6 get level 0 on the new privilege, and all other
                        // roles get 70.
                        if (Convert.ToInt32(oRowTemp["RoleID"]) == 3 || Convert.ToInt32(oRowTemp["RoleID"]) == 4 || Convert.ToInt32(oRowTemp["RoleID"]) == 5 || Convert.ToInt32(oRowTemp["RoleID"]) == 6)
                        {
                            renvevex.modUpgradeHelper.AppendRolePrivileges(adoCon, lPrivilegeID, Convert.ToString(oRowTemp["RoleID"]), 0.ToString(), modDateTime.UTCNow());
                        }
                        else
                        {
                            renvevex.modUpgradeHelper.AppendRolePrivileges(adoCon, lPrivilegeID, Convert.ToString(oRowTemp["RoleID"]), 70.ToString(), modDateTime.UTCNow());
                        }
                    }
                }

                // Creates a secure entity of type 55 named Saved Report; the 4002 step later looks
                // up type 55 entities again.
                sSecureEntityID = renvevex.modUpgradeHelper.AppendSecureEntity(adoCon, 55.ToString(), "Saved Report", "", true, modDateTime.UTCNow());

                // One call creates privileges for groups 36, 38, 39 and 40 to 45 on the new
                // entity, passed as a single comma-separated list. The 4002 step adds group 37 for
                // this entity type.
                lPrivilegeGroupID = 36.ToString() + "," + 38.ToString() + "," + 39.ToString();
                lPrivilegeGroupID = lPrivilegeGroupID + "," + 40.ToString() + "," + 41.ToString() + "," + 42.ToString() + "," + 43.ToString() + "," + 44.ToString() + "," + 45.ToString();

                lPrivilegeID = renvevex.modUpgradeHelper.AppendPrivileges(adoCon, lPrivilegeGroupID, sSecureEntityID, modDateTime.UTCNow());

                queryPassThrough.SQL = " SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.IsSystemDefined FROM tblRoles ";
                adoRsTemp = adoCon.Execute(queryPassThrough);

                if (adoRsTemp is object && adoRsTemp.Rows.Count > 0)
                {
                    foreach (DataRow oRowTemp in adoRsTemp.Rows)
                    {
                        // Uses the same per-role levels as the 4002 step, written as one
                        // concatenation: role 3 gets 70 then 30s, and role 4 gets 70 then 60s.
                        // Roles 5 and 6 start with 0, followed by 60 or 30 and then 0s, and other
                        // roles get all 70s. The integers after the first string become text
                        // through string concatenation.
                        if (Convert.ToDouble(oRowTemp["RoleID"]) == 3d)
                        {
                            lRolePrivilegeLinkID = 70.ToString() + "," + 30 + "," + 30 + "," + 30 + "," + 30 + "," + 30 + "," + 30 + "," + 30 + "," + 30 + "," + 30;
                        }
                        else if (Convert.ToDouble(oRowTemp["RoleID"]) == 4d)
                        {
                            lRolePrivilegeLinkID = 70.ToString() + "," + 60 + "," + 60 + "," + 60 + "," + 60 + "," + 60 + "," + 60 + "," + 60 + "," + 60 + "," + 60;
                        }
                        else if (Convert.ToDouble(oRowTemp["RoleID"]) == 5d)
                        {
                            lRolePrivilegeLinkID = 0.ToString() + "," + 60 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0;
                        }
                        else if (Convert.ToDouble(oRowTemp["RoleID"]) == 6d)
                        {
                            lRolePrivilegeLinkID = 0.ToString() + "," + 30 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0;
                        }
                        else
                        {
                            lRolePrivilegeLinkID = 70.ToString() + "," + 70 + "," + 70 + "," + 70 + "," + 70 + "," + 70 + "," + 70 + "," + 70 + "," + 70 + "," + 70;
                        }

                        renvevex.modUpgradeHelper.AppendRolePrivileges(adoCon, lPrivilegeID, Convert.ToString(oRowTemp["RoleID"]), lRolePrivilegeLinkID, modDateTime.UTCNow());
                    }
                }

                // After the role links, the helper adds this step's master database attributes.
                // The replication log entry is then written in every case, unlike in the later
                // steps.
                renvevex.modUpgradeHelper.AddNewMasterDBattributes_4001(adoCon);
                modAuditTrail.UpdateReplicationLog(adoCon, 41, 0.ToString(), 1, modDateTime.UTCNow(), 0);
                // The version is stored before the commit, so everything from this step is
                // committed together.
                UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4001.ToString());
                adoCon.EndTrans(TransactionEnum.etSTCommit);
                functionReturnValue = SDK_MASTER_DB_VERSION_4001.ToString();
            }
            else
            {
                UpdateMasterDBVersion(poDB, iNewMasterDBVersion);
                functionReturnValue = iNewMasterDBVersion;
            }

            return functionReturnValue;
        }
    }
}
