/*
 * Runs the schema upgrades of the master database and of the data database. Each upgrade runs
 * inside one transaction opened on the database through its persistence interface. The master
 * upgrade copies groups, users and their memberships into new tables. It keeps maps from old IDs
 * to new ones so that membership rows can be pointed at the new records. The data upgrades form a
 * chain in which each step first calls the step below it when the database is older, then applies
 * its own changes, writes its version and commits. The data steps share the miProgressValue and
 * miMaxProgress fields, which drive the progress event as the chain runs.
 */
using System;
using System.IO;
using Renrato.Dms.CalloutBase;
using Renrato.Sdk.Base;

using dmsHelper;

namespace renvevex
{
    public partial class CDBUpgradeManager
    {
        /// <summary>
        /// Returns an empty string when MasterDBVersion is below SDK_MASTER_DB_VERSION_3900. When
        /// the version equals it, the method migrates the data and returns the new version string.
        /// For any higher version it writes that version back unchanged and returns it.
        /// Convert.ToInt32 on the stored version throws if the text is not numeric.
        /// </summary>
        private string UpgradeMasterDBTo4000(CUnregisteredDB poDB)
        {
            string strDBVersion = string.Empty;
            System.Data.DataTable tbl = null;

            string strGroupID = string.Empty;
            string strUserID = string.Empty;
            string strID = string.Empty;
            string strOldMasterDBVersion = string.Empty;

            // this is to prevent upgrading of unrelated databses
            if (Convert.ToInt32(poDB.MasterDBVersion) < SDK_MASTER_DB_VERSION_3900)
            {
                return strDBVersion;
            }

            // The version is kept as read so the else branch can write it back and return it
            // unchanged.
            strOldMasterDBVersion = poDB.MasterDBVersion;
            if (Convert.ToInt32(strOldMasterDBVersion) == SDK_MASTER_DB_VERSION_3900)
            {
                // All inserts, ID allocations and the version update below run between BeginTrans
                // and the commit at the end of this branch.
                dmsHelper.IPersistContext poPersist = poDB as dmsHelper.IPersistContext;
                try
                {
                poPersist.BeginTrans();

                // One generator serves every table here; GetNextID is asked for a fresh ID for
                // each inserted row, with the naming scheme telling it which sequence to use.
                CAutoValueGenerator poAutoVal = new CAutoValueGenerator();
                CPassThroughQuery pPassThroughQuery = new CPassThroughQuery();

                // Migrate non-system Groups
                pPassThroughQuery.SQL = " SELECT Groups.GroupID, Groups.GroupName, Groups.GroupDescription, Groups.Deleted, Groups.SystemGroup" +
                                        " FROM Groups" +
                                        " WHERE Groups.GroupType = " + poPersist.Adaptor().DBBool(false);

                // Only groups whose GroupType matches the adaptor's false value are read; any
                // other group gets no row in tblGroups and no entry in the ID map.
                tbl = (poPersist.Execute(pPassThroughQuery) as System.Data.DataTable);
                // Maps each old Groups.GroupID to the new tblGroups ID, so membership rows written
                // later can be pointed at the new group.
                CKeyValueList GroupsInsertedIDList = new CKeyValueList();
                string strGroupDescription = string.Empty;
                if ((tbl != null) && (tbl.Rows.Count > 0))
                {
                    foreach (System.Data.DataRow r in tbl.Rows)
                    {
                        strID = poAutoVal.GetNextID(poPersist, (int)NamingScheme.nsGroups);

                        pPassThroughQuery.SQL = " INSERT INTO tblGroups " +
                            " (GroupID, GroupName, GroupDescription, Deactivated, IsSystemDefined, IsHidden, CreatedDate, ModifiedDate " +
                            " ) VALUES (";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + strID;
                        // Every value is put straight into the SQL text, so the order of the
                        // appended values must match the column list above one for one.
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBStringW(Convert.ToString(r["GroupName"]), false, 255);
                        strGroupDescription = Convert.ToString(r["GroupDescription"]) ?? "";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBStringW(strGroupDescription, false, 255);
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(Convert.ToBoolean(r["Deleted"]));
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(Convert.ToBoolean(r["SystemGroup"]));
                        // IsHidden is always written as false, and both CreatedDate and
                        // ModifiedDate take the current UTC time.
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(false);
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBDateTime(modDateTime.UTCNow());
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBDateTime(modDateTime.UTCNow());
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + ")";

                        poPersist.ExecuteNonQuery(pPassThroughQuery);

                        // The map entry is recorded only after the insert has run, so a failing
                        // insert leaves no mapping behind.
                        GroupsInsertedIDList.SetValue(Convert.ToString(r["GroupID"]), strID);
                    }
                }

                // Migrate non-system Users
                pPassThroughQuery.SQL = " SELECT UserID, UserName, UserFullName, UserPassword, UserEmailID, Disabled, Deleted, MustChangePassword," +
                                        " CannotChangePassword, PasswordNeverExpires, SystemUser, PasswordLastModified, LogonAttempts, EncryptionType, UserLicenseType, ExtendedData, UserFullName" +
                                        " FROM Users" +
                                        " WHERE SystemUser = " + poPersist.Adaptor().DBBool(false);

                // Only users flagged as non-system are migrated; system users get no new row and
                // no entry in either map below.
                tbl = (poPersist.Execute(pPassThroughQuery) as System.Data.DataTable);

                // UsersInsertedIDList maps old UserID to new ID, and defaultGroupLinkAddedList
                // records, per new user ID, whether that user already has a link to the groupUsers
                // group ("1") or not yet ("0").
                CKeyValueList UsersInsertedIDList = new CKeyValueList();
                CKeyValueList defaultGroupLinkAddedList = new CKeyValueList();
                if ((tbl != null) && (tbl.Rows.Count > 0))
                {
                    foreach (System.Data.DataRow r in tbl.Rows)
                    {
                        strID = poAutoVal.GetNextID(poPersist, (int)NamingScheme.nsUsers);

                        pPassThroughQuery.SQL = " INSERT INTO tblUsers " +
                            " ( UserID, PrimaryGroupID, UserName, UserFullName, UserPassword, UserEmailID, PhoneNumber, Fax, MobileNumber, IsLocked, Deactivated, " +
                            " MustChangePassword, CannotChangePassword, PasswordNeverExpires, IsSystemDefined, PasswordLastModified, LogonAttempts, EncryptionType, AccessTypeMask, " +
                            " ExtendedData, Title, FirstName, LastName, UserType, CreatedDate, ModifiedDate " +
                            " ) VALUES (";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + strID;
                        // Every migrated user gets groupUsers as PrimaryGroupID, whatever groups
                        // they belonged to before.
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + ((int)GroupIDEnum.groupUsers).ToString();
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBStringW(Convert.ToString(r["UserName"]), false, 255);
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBStringW(Convert.ToString(r["UserFullName"]), false, 255);
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBStringW(Convert.ToString(r["UserPassword"]), false, 255);
                        strUserID = Convert.ToString(r["UserEmailID"]) ?? "";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBStringW(strUserID, false, 255);
                        // PhoneNumber, Fax and MobileNumber have no source column and are written
                        // as SQL NULL.
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + ",NULL";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + ",NULL";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + ",NULL";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(Convert.ToBoolean(r["Disabled"]));
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(Convert.ToBoolean(r["Deleted"]));
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(Convert.ToBoolean(r["MustChangePassword"]));
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(Convert.ToBoolean(r["CannotChangePassword"]));
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(Convert.ToBoolean(r["PasswordNeverExpires"]));
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(Convert.ToBoolean(r["SystemUser"]));
                        // A DBNull in PasswordLastModified makes Convert.ToDateTime throw, which
                        // stops the migration before commit.
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBDateTime(Convert.ToDateTime(r["PasswordLastModified"]));
                        // LogonAttempts, EncryptionType and UserLicenseType go in as raw numeric
                        // text without adaptor quoting; the license type fills the AccessTypeMask
                        // column.
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + (Convert.ToString(r["LogonAttempts"]));
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + (Convert.ToString(r["EncryptionType"]));
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + (Convert.ToString(r["UserLicenseType"]));
                        strUserID = Convert.ToString(r["ExtendedData"]) ?? "";
                        // The old ExtendedData is written into ExtendedData, with the
                        // adaptor's second argument set to true instead of false. Title is NULL,
                        // FirstName repeats UserFullName, LastName is NULL, and UserType is always
                        // utBasic.
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBStringW(strUserID, true, 255);
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + ",NULL";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBStringW(Convert.ToString(r["UserFullName"]), false, 255);
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + ",NULL";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + ((int)UserTypeEnum.utBasic).ToString();
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBDateTime(modDateTime.UTCNow());
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBDateTime(modDateTime.UTCNow());
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + ")";

                        poPersist.ExecuteNonQuery(pPassThroughQuery);

                        UsersInsertedIDList.SetValue(Convert.ToString(r["UserID"]), strID);
                        // Every new user starts at "0" (no groupUsers link yet). The membership
                        // pass may change this to "1", and the final loop adds a link for any user
                        // still at "0".
                        defaultGroupLinkAddedList.SetValue((strID), "0");
                    }
                }

                // Migrate group links of non-system Users
                pPassThroughQuery.SQL = " SELECT GroupUserLinkID,GroupID,GroupUserLink.UserID" +
                                        " FROM GroupUserLink INNER JOIN Users ON (Users.UserID = GroupUserLink.UserID ) " +
                                        " WHERE Users.SystemUser = " + poPersist.Adaptor().DBBool(false);

                // The join limits this pass to memberships of non-system users, the same users
                // that were migrated above.
                tbl = (poPersist.Execute(pPassThroughQuery) as System.Data.DataTable);

                if ((tbl != null) && (tbl.Rows.Count > 0))
                {
                    foreach (System.Data.DataRow r in tbl.Rows)
                    {
                        strID = poAutoVal.GetNextID(poPersist, (int)NamingScheme.nsGroupUserLink);
                        strGroupID = Convert.ToString(r["GroupID"]);
                        strUserID = Convert.ToString(r["UserID"]);

                        // GetValue falls back to its second argument, so an old ID missing from a
                        // map is written unchanged. For example, old user 12 mapped to new 1005
                        // becomes 1005, while a group that was not migrated keeps its old ID.
                        strGroupID = GroupsInsertedIDList.GetValue(strGroupID, strGroupID);
                        strUserID = UsersInsertedIDList.GetValue(strUserID, strUserID);

                        pPassThroughQuery.SQL = " INSERT INTO tblGroupUserLink " +
                        " (GroupUserLinkID,GroupID,UserID,PrimaryGroupLink,CreatedDate,ModifiedDate) VALUES (";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + strID;
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + (strGroupID);
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + (strUserID);
                        // The check runs on the ID after mapping. A membership in groupUsers is
                        // marked as the primary link, and the user is flagged "1" so the final
                        // loop skips them. Convert.ToInt32 throws if the group ID text is not
                        // numeric.
                        if (Convert.ToInt32(strGroupID) == (int)GroupIDEnum.groupUsers)
                        {
                            pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(true);
                            // This is keyed by the mapped user ID, the same key the user pass
                            // wrote with "0".
                            defaultGroupLinkAddedList.SetValue(strUserID, "1");
                        }
                        else
                        {
                            pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(false);
                        }
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBDateTime(modDateTime.UTCNow());
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBDateTime(modDateTime.UTCNow());
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + ")";

                        poPersist.ExecuteNonQuery(pPassThroughQuery);
                    }
                }

                // Add default group links for users in Users group who do not have an entry already
                foreach (string UserInsertedID in UsersInsertedIDList)
                {
                    // Each string taken from the user map is looked up here. Only an entry still
                    // at "0" gets a new primary link to groupUsers. The default of "1" means an ID
                    // that was never recorded here is skipped.
                    if (defaultGroupLinkAddedList.GetValue(UserInsertedID, "1") == "0")
                    {
                        strID = poAutoVal.GetNextID(poPersist, (int)NamingScheme.nsGroupUserLink);

                        pPassThroughQuery.SQL = " INSERT INTO tblGroupUserLink " +
                        " (GroupUserLinkID,GroupID,UserID,PrimaryGroupLink,CreatedDate,ModifiedDate) VALUES (";
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + strID;
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + ((int)GroupIDEnum.groupUsers).ToString();
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + UserInsertedID;
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBBool(true);
                        defaultGroupLinkAddedList.SetValue(UserInsertedID, "1");
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBDateTime(modDateTime.UTCNow());
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + "," + poPersist.Adaptor().DBDateTime(modDateTime.UTCNow());
                        pPassThroughQuery.SQL = pPassThroughQuery.SQL + ")";

                        poPersist.ExecuteNonQuery(pPassThroughQuery);
                    }
                }

                // The new master version is written before the commit, inside the same open
                // transaction as the migrated rows.
                UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4000.ToString());
                poPersist.EndTrans(TransactionEnum.teCommit);
                strDBVersion = SDK_MASTER_DB_VERSION_4000.ToString();
                }
                catch (Exception e1)
                {
                    SDKException.PreserveStackTrace(e1);
                    poPersist.EndTrans(dmsHelper.TransactionEnum.teRollback);
                    throw;
                }
            }
            else
            {
                // Versions above the 3900 constant take no migration step; the stored version is
                // written back as it is.
                UpdateMasterDBVersion(poDB, strOldMasterDBVersion);
                strDBVersion = strOldMasterDBVersion;
            }

            return strDBVersion;
        }

        /// <summary>
        /// This is the top of the data database chain. A database older than
        /// SDK_DATA_DB_VERSION_3819 is first brought up through the lower steps, so a 3816 database
        /// runs 3817, 3818, 3819 and 3820 in that order. Report scripts whose names start with the
        /// 3820 version number are then run, and the version is committed. The method returns the
        /// version the database ends at.
        /// </summary>
        private string UpgradeDataDBTo3820(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string strDBVersion = string.Empty;
            string strPreviousDBVersion = string.Empty;

            // Initialise progress bar
            miProgressValue = 0;
            // Each step in the chain resets miProgressValue to 0 and adds 100 to miMaxProgress
            // before calling the step below. The inner steps then reset and add to the same
            // fields. After a four-step chain the maximum has grown by 400, while the value keeps
            // what the inner steps added and this step adds on top of it.
            miMaxProgress += 100;
            ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

            // The lower step does its own upgrading, or passes its version through, and returns
            // the version the database is now at.
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3819)
            {
                strPreviousDBVersion = UpgradeDataDBTo3819(poDB, poSessionCtx);
            }
            else
            {
                strPreviousDBVersion = poDB.DBVersion;
            }

            // Only a database at exactly 3819 is changed here. A database already at 3820 or
            // above, or a lower step returning something other than 3819, takes the else branch.
            if (Convert.ToInt32(strPreviousDBVersion) == SDK_DATA_DB_VERSION_3819)
            {
                modGeneral.Log(LogHelper.LogType.ltSDK, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3820));

                dmsHelper.IPersistContext poPersist = poDB as dmsHelper.IPersistContext;
                try
                {
                    poPersist.BeginTrans();

                    CPassThroughQuery pPassThroughQuery = new CPassThroughQuery();

                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeDataDB|Update Reports");
                    // Update Reports
                    string strDir = poSessionCtx.ConfigFolder + "\\Reports";
                    // Only files whose names start with the 3820 version number and end in .esql,
                    // in the Reports folder itself, are picked up. A missing folder makes GetFiles
                    // throw, which rolls back this step.
                    string[] files = Directory.GetFiles(strDir, string.Format("{0}*.esql", SDK_DATA_DB_VERSION_3820),
                                                        SearchOption.TopDirectoryOnly);

                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null, string.Format("UpgradeDataDB|Update Reports|Found {0} files in {1} folder", files.Length, strDir));
                    if (files.Length > 0)
                    {
                        foreach (string strEsqlFile in files)
                        {
                            modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeDataDB|Update Reports|Reading " + strEsqlFile);

                            // Read individual base64 encoded esql file
                            string strQuery = string.Empty;
                            // Each file holds base64 text, which is decoded to bytes and read as
                            // UTF-8 to give the SQL. Content that is not valid base64 throws
                            // FormatException and causes a rollback.
                            byte[] baQuery = Convert.FromBase64String(File.ReadAllText(strEsqlFile));
                            strQuery = System.Text.Encoding.UTF8.GetString(baQuery);

                            // Run SQLs
                            pPassThroughQuery.SQL = strQuery;
                            // The whole text of one file runs as a single pass-through statement.
                            int iRowsAffected = poPersist.ExecuteNonQuery(pPassThroughQuery);

                            // No. of Files = No. of Queries
                            modGeneral.Log(LogHelper.LogType.ltSDK, null, null, string.Format("UpgradeDataDB|Update Reports|Executed Query {0}|RowsAffected={1}", strEsqlFile, iRowsAffected));

                            // Each file adds 10 to progress, so many files can push the value past
                            // this step's 100.
                            miProgressValue += 10;
                            ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                        }
                    }

                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeDataDB|UPDATE DB Version: " + SDK_DATA_DB_VERSION_3820);
                    // The version is written while the transaction is still open, ahead of the
                    // commit on the next line.
                    UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3820.ToString());

                    poPersist.EndTrans(TransactionEnum.teCommit);

                    miProgressValue += 30;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    strDBVersion = SDK_DATA_DB_VERSION_3820.ToString();
                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null,
                        string.Format("UpgradeDataDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3820));
                }
                catch (Exception e1)
                {
                    SDKException.PreserveStackTrace(e1);
                    // The rollback undoes the scripts and the version write made in this step;
                    // steps already committed lower in the chain stay committed. The exception is
                    // then rethrown to the caller.
                    poPersist.EndTrans(dmsHelper.TransactionEnum.teRollback);
                    throw;
                }
            }
            else
            {
                // No change is made here: the version reached so far is written back, and the
                // step's full 100 progress units are added at once.
                UpdateDataDBVersion(poSessionCtx, poDB, strPreviousDBVersion);
                strDBVersion = strPreviousDBVersion;

                miProgressValue += 100;
                ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
            }

            return strDBVersion;
        }

        /// <summary>
        /// Follows the same pattern as the 3820 step, one level lower. It first brings the database
        /// to 3818 if it is older, then runs the 3819 .esql scripts in the Reports folder and sets the
        /// version to 3819.
        /// </summary>
        private string UpgradeDataDBTo3819(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string strDBVersion = string.Empty;
            string strPreviousDBVersion = string.Empty;

            // Initialise progress bar
            miProgressValue = 0;
            miMaxProgress += 100;
            ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3818)
            {
                strPreviousDBVersion = UpgradeDataDBTo3818(poDB, poSessionCtx);
            }
            else
            {
                strPreviousDBVersion = poDB.DBVersion;
            }

            if (Convert.ToInt32(strPreviousDBVersion) == SDK_DATA_DB_VERSION_3818)
            {
                modGeneral.Log(LogHelper.LogType.ltSDK, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3819));

                dmsHelper.IPersistContext poPersist = poDB as dmsHelper.IPersistContext;
                try
                {
                    poPersist.BeginTrans();

                    CPassThroughQuery pPassThroughQuery = new CPassThroughQuery();

                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeDataDB|Update Reports");
                    // Update Reports
                    string strDir = poSessionCtx.ConfigFolder + "\\Reports";
                    // Only files whose names start with the 3819 version number and end in .esql,
                    // in the Reports folder itself, are picked up.
                    string[] files = Directory.GetFiles(strDir, string.Format("{0}*.esql", SDK_DATA_DB_VERSION_3819),
                                                        SearchOption.TopDirectoryOnly);

                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null, string.Format("UpgradeDataDB|Update Reports|Found {0} files in {1} folder", files.Length, strDir));
                    if (files.Length > 0)
                    {
                        // The existing report row is deleted only when at least one script file is
                        // found; with no files this step changes nothing but the version.
                        pPassThroughQuery.SQL = " DELETE FROM tblReports WHERE ReportID = 8 ";
                        poPersist.ExecuteNonQuery(pPassThroughQuery);
                    }
                    foreach (string strEsqlFile in files)
                    {
                        modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeDataDB|Update Reports|Reading " + strEsqlFile);

                        // Read individual base64 encoded esql file
                        string strQuery = string.Empty;
                        // Same decoding as in the 3820 step: base64 text, then UTF-8 bytes, giving
                        // one SQL statement per file.
                        byte[] baQuery = Convert.FromBase64String(File.ReadAllText(strEsqlFile));
                        strQuery = System.Text.Encoding.UTF8.GetString(baQuery);

                        // Run SQLs
                        pPassThroughQuery.SQL = strQuery;
                        int iRowsAffected = poPersist.ExecuteNonQuery(pPassThroughQuery);

                        // No. of Files = No. of Queries
                        modGeneral.Log(LogHelper.LogType.ltSDK, null, null, string.Format("UpgradeDataDB|Update Reports|Executed Query {0}|RowsAffected={1}", strEsqlFile, iRowsAffected));

                        miProgressValue += 10;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    }

                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeDataDB|UPDATE DB Version: " + SDK_DATA_DB_VERSION_3819);
                    UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3819.ToString());

                    poPersist.EndTrans(TransactionEnum.teCommit);

                    miProgressValue += 30;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    strDBVersion = SDK_DATA_DB_VERSION_3819.ToString();
                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null,
                        string.Format("UpgradeDataDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3819));
                }
                catch (Exception e1)
                {
                    SDKException.PreserveStackTrace(e1);
                    poPersist.EndTrans(dmsHelper.TransactionEnum.teRollback);
                    throw;
                }
            }
            else
            {
                // Reached when the version is not exactly 3818; that version is written back and
                // returned without any change.
                UpdateDataDBVersion(poSessionCtx, poDB, strPreviousDBVersion);
                strDBVersion = strPreviousDBVersion;

                miProgressValue += 100;
                ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
            }

            return strDBVersion;
        }

        /// <summary>
        /// Upgrades a 3817 data database to 3818, calling the 3817 step first for anything older.
        /// It registers two new system audit events, adds their IDs and names to the AuditEventEnum
        /// string data, and registers both events for every custom structured entity. The version
        /// is then set to 3818.
        /// </summary>
        private string UpgradeDataDBTo3818(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string strDBVersion = string.Empty;
            string strPreviousDBVersion = string.Empty;
            System.Data.DataTable tbl = null;
            // eFlag is built as a bit set, so several audit events can be requested in a single
            // RegisterAuditEventsEx call.
            modDBSchemaHelper.AuditEventFlag eFlag = modDBSchemaHelper.AuditEventFlag.aeNotset;

            // Initialise progress bar
            miProgressValue = 0;
            miMaxProgress += 100;

            ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3817)
            {
                strPreviousDBVersion = UpgradeDataDBTo3817(poDB, poSessionCtx);
            }
            else
            {
                strPreviousDBVersion = poDB.DBVersion;
            }

            if (Convert.ToInt32(strPreviousDBVersion) == SDK_DATA_DB_VERSION_3817)
            {
                modGeneral.Log(LogHelper.LogType.ltSDK, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3818));

                dmsHelper.IPersistContext poPersist = poDB as dmsHelper.IPersistContext;
                try
                {
                    poPersist.BeginTrans();

                    CPassThroughQuery pPassThroughQuery = new CPassThroughQuery();

                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeMasterDB|add new audit events");

                    // Register the new system audit events
                    modDBSchemaHelper.SaveSystemAuditEvent(poPersist, "document_setarchivedate", "Set Document Archive Date", 1,
                         AuditEventEnum.document_setarchivedate, EventGroupEnum.egModify, true);
                    modDBSchemaHelper.SaveSystemAuditEvent(poPersist, "document_expired", "Document Expired", 1,
                         AuditEventEnum.document_expired, EventGroupEnum.egOthers, true);

                    // The IDs and names are passed as two comma-separated lists in the same order,
                    // so the first ID goes with "Set Document Archive Date" and the second with
                    // "Document Expired".
                    modUpgradeHelper.AppendStringData(poPersist, "AuditEventEnum",
                        ((int)AuditEventEnum.document_setarchivedate).ToString() + "," + ((int)AuditEventEnum.document_expired).ToString(),
                        "Set Document Archive Date,Document Expired", modDateTime.UTCNow());

                    miProgressValue += 30;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    // Retrieve Custom Document Entities
                    pPassThroughQuery.SQL = "SELECT EntityID,EntityName,SchemaName,LogicalName,CollectionName,EntityTypeCode FROM tblEntity " +
                                "WHERE EntityType = " + ((int)EntityTypeEnum.etStructured) + " AND IsCustomEntity = " + poPersist.Adaptor().DBBool(true);
                    // Only entities that are both of type etStructured and marked as custom are
                    // read; with none found, the loop is skipped and only the system events above
                    // are added.
                    tbl = (poPersist.Execute(pPassThroughQuery) as System.Data.DataTable);

                    miProgressValue += 10;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    //Update Audit Events for each Entity
                    if ((tbl != null) && (tbl.Rows.Count > 0))
                    {
                        foreach (System.Data.DataRow r in tbl.Rows)
                        {
                            string strEntityName = Convert.ToString(r["EntityName"]);
                            modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeMasterDB|add new audit events for: " + strEntityName);

                            // Both flags are combined with OR, so each entity gets the
                            // archive-date event and the expired event in one call.
                            eFlag = modDBSchemaHelper.AuditEventFlag.aeSetArchiveDate | modDBSchemaHelper.AuditEventFlag.aeExpired;

                            // The entity's numeric ID, logical name and entity name are passed to
                            // the registration call. Convert.ToInt32 throws on a DBNull EntityID,
                            // which rolls back the step.
                            modDBSchemaHelper.RegisterAuditEventsEx(poPersist, Convert.ToInt32(r["EntityID"]), Convert.ToString(r["LogicalName"]),
                                Convert.ToString(r["EntityName"]), eFlag);
                        }
                    }

                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeMasterDB|UPDATE DB Version: " + SDK_DATA_DB_VERSION_3818);
                    UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3818.ToString());

                    poPersist.EndTrans(TransactionEnum.teCommit);

                    miProgressValue += 60;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    strDBVersion = SDK_DATA_DB_VERSION_3818.ToString();
                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null,
                        string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3818));
                }
                catch (Exception e1)
                {
                    SDKException.PreserveStackTrace(e1);
                    poPersist.EndTrans(dmsHelper.TransactionEnum.teRollback);
                    throw;
                }
            }
            else
            {
                // Any version other than exactly 3817 is passed through unchanged.
                UpdateDataDBVersion(poSessionCtx, poDB, strPreviousDBVersion);
                strDBVersion = strPreviousDBVersion;

                miProgressValue += 100;
                ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
            }

            return strDBVersion;
        }

        /// <summary>
        /// The lowest step shown in the chain, bringing the database from 3816 to 3817. It looks
        /// for system-defined security labels whose names start with "Archive". Their IDs are
        /// stored as the database registry defaults for archived documents and for archived
        /// non-document entities, and then the version is set to 3817.
        /// </summary>
        private string UpgradeDataDBTo3817(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string strDBVersion = string.Empty;
            string strPreviousDBVersion = string.Empty;
            System.Data.DataTable tbl = null;

            // Initialise progress bar
            miProgressValue = 0;
            miMaxProgress += 100;

            ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3816)
            {
                strPreviousDBVersion = UpgradeDataDBTo3816(poDB, poSessionCtx);
            }
            else
            {
                strPreviousDBVersion = poDB.DBVersion;
            }

            if (Convert.ToInt32(strPreviousDBVersion) == SDK_DATA_DB_VERSION_3816)
            {
                modGeneral.Log(LogHelper.LogType.ltSDK, null, null, string.Format("UpgradeDataDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3817));

                dmsHelper.IPersistContext poPersist = poDB as dmsHelper.IPersistContext;
                try
                {
                    poPersist.BeginTrans();

                    CPassThroughQuery pPassThroughQuery = new CPassThroughQuery();

                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeDataDB|3817|set default archive security label");

                    miProgressValue += 30;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    // Find archive system security labels
                    pPassThroughQuery.SQL = " SELECT * FROM tblSecurityLabel WHERE IsSystemDefined <> 0 AND Name LIKE 'Archive%' ";
                    // IsSystemDefined <> 0 treats any non-zero value as true, and LIKE 'Archive%'
                    // matches names that begin with Archive.
                    tbl = (poPersist.Execute(pPassThroughQuery) as System.Data.DataTable);

                    miProgressValue += 30;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    // With no matching labels, neither registry key is written, and the step still
                    // sets the version to 3817.
                    if ((tbl != null) && (tbl.Rows.Count > 0))
                    {
                        foreach (System.Data.DataRow r in tbl.Rows)
                        {
                            int iLabelTypeMask = Convert.ToInt32(r["LabelTypeMask"]);
                            string strName = Convert.ToString(r["Name"]);
                            int iSLIDToSave = Convert.ToInt32(r["SecurityLabelID"]);
                            // LabelTypeMask must equal a type exactly. A mask that combines
                            // sltDocument with other bits matches neither branch, and no registry
                            // value is written for that label.
                            if (iLabelTypeMask == (int)SecurityLabelType.sltDocument)
                            {
                                modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeDataDB|3817|" + strName + "|ArchiveDocumentSecurityLabel");
                                CRegistry oReg = new CRegistry();
                                // If several labels of the same type match, each later row writes
                                // the same registry key again with its own ID.
                                oReg.SetDBRegistryValueForKey(poPersist, dmsHelper.DBRegKeysEnum.dbrkArchiveDocumentSecurityLabelID, iSLIDToSave.ToString(), 0);
                            }
                            else if (iLabelTypeMask == (int)SecurityLabelType.sltEntity)
                            {
                                CRegistry oReg = new CRegistry();
                                oReg.SetDBRegistryValueForKey(poPersist, dmsHelper.DBRegKeysEnum.dbrkArchiveNonDocumentSecurityLabelID, iSLIDToSave.ToString(), 0);
                                modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeDataDB|3817|" + strName + "|ArchiveNonDocumentSecurityLabel");
                            }

                            miProgressValue += 10;
                            ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                        }
                    }

                    // These fixed additions plus 10 per label row make up this step's progress;
                    // with more than two labels the value goes past the step's 100.
                    miProgressValue += 10;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null, "UpgradeDataDB|3817|UPDATE DB Version");

                    UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3817.ToString());

                    poPersist.EndTrans(TransactionEnum.teCommit);

                    miProgressValue += 10;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    strDBVersion = SDK_DATA_DB_VERSION_3817.ToString();
                    modGeneral.Log(LogHelper.LogType.ltSDK, null, null,
                        string.Format("UpgradeDataDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3817));
                }
                catch (Exception e1)
                {
                    SDKException.PreserveStackTrace(e1);
                    poPersist.EndTrans(dmsHelper.TransactionEnum.teRollback);
                    throw;
                }
            }
            else
            {
                // Reached when the version is not exactly 3816; that version is written back and
                // returned without any change.
                UpdateDataDBVersion(poSessionCtx, poDB, strPreviousDBVersion);
                strDBVersion = strPreviousDBVersion;

                miProgressValue += 100;
                ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
            }

            return strDBVersion;
        }
    }
}
