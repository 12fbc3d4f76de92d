/*
 * Copies security-related tables from the master database into a data database through two
 * mrg.DbCatalog connections built by GetCatalog, one per side, each opened in its own catalog
 * transaction. ResyncEntity makes full copies: it clears the target table and imports every source
 * row. UpdateEntity makes incremental copies, using CreatedDate, ModifiedDate and replication-log
 * rows newer than the last synchronization time to insert, update and delete. Registered databases
 * keep that time in tblDBList on the master and in a database registry key, while unregistered
 * databases keep it only in the registry key. The other methods copy or drop a single secure
 * entity, its privileges or a privilege group.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Has no fields; every method builds its own catalogs and queries.
    /// </summary>
    internal class CDataDBCompact
    {
        /// <summary>
        /// Replaces every synchronized table in the data database with the master's rows, then
        /// stamps the sync time that was taken at the start of the call.
        /// </summary>
        public DateTime Resync(CDB poDataDB)
        {
            // Taken before copying, so master rows created during the copy are newer than the
            // stamp and the next incremental run picks them up.
            DateTime oSynchTime = modDateTime.UTCNow();

            IPersistContext oCompactionProcessDB = poDataDB.Session.MasterDB;

            renvevex.CPassThroughQuery oPassThroughQuery = new renvevex.CPassThroughQuery();

            mrg.DbCatalog loctrgLog = this.GetCatalog(poDataDB.Session.MasterDB.DBConnector, poDataDB.Session.Locale);
            mrg.DbCatalog loctrgDatabase = this.GetCatalog(poDataDB.DBConnector, poDataDB.Session.Locale);

            loctrgLog.BeginTransaction();
            loctrgDatabase.BeginTransaction();

            try
            {
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblUsers");
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblUserAudit");
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblGroups");
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblGroupMap");
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblGroupUserLink");
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblSecurityLabel");
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblSecurityLabelAce");
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblRoles");
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblRolePrivilegeLink");
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblUserRoleLink");
                this.ResyncEntity(loctrgLog, loctrgDatabase, "tblRetentionLabel");
            }
            catch
            {
                // A failed copy rolls back both catalog transactions before the error goes on.
                loctrgLog.RollbackTransaction();
                loctrgDatabase.RollbackTransaction();
                throw;
            }
            
            loctrgLog.EndTransaction();
            loctrgDatabase.EndTransaction();

            // This master transaction covers only the tblDBList update and registry write; the
            // table copies run in the separate catalog transactions.
            oCompactionProcessDB.BeginTrans();

            // Writes the sync time to this data database's tblDBList row, matched by connector
            // OID, in the master adaptor's date syntax.
            oPassThroughQuery.SQL = " UPDATE tblDBList"
                                    + " SET "
                                    + " LastSynchronizedOn = " + oCompactionProcessDB.Adaptor().DBDateTime(oSynchTime) + ""
                                    + " WHERE tblDBList.DBListID = " + System.Convert.ToString(poDataDB.DBConnector.OID) + "";

            try
            {
                oCompactionProcessDB.ExecuteNonQuery(oPassThroughQuery);

                //Updating the last sychronization on registry option
                CRegistry oRegistryDAL = new CRegistry();
                oRegistryDAL.SetDBRegistryValueForKey(poDataDB, DBRegKeysEnum.dbrkLastSynchronizedOn, modGeneral.EncodeDate(oSynchTime));

                oCompactionProcessDB.EndTrans(TransactionEnum.teCommit);
            }
            catch
            {
                // A failure in the stamp or registry write rolls back the tblDBList update and is
                // not rethrown; the copied tables stay as imported and the start time is still
                // returned.
                oCompactionProcessDB.EndTrans(TransactionEnum.teRollback);
            }
            return oSynchTime;
        }
        /// <summary>
        /// Incremental sync of a registered data database. If the select returns no row, nothing is
        /// copied or stamped, and the freshly taken time is still returned.
        /// </summary>
        public DateTime Compact(CDB poDataDB, bool pbCheckForChanges = true)
        {
            // Overwritten from the selected row before any use; the default never reaches
            // UpdateEntity.
            DateTime lastSynchTime = DateTime.FromOADate(0.0);
            DateTime createDate = DateTime.FromOADate(0.0);
            DateTime syncDateTime = modDateTime.UTCNow();

            IPersistContext oCompactionProcessDB = poDataDB.Session.MasterDB;

            oCompactionProcessDB.BeginTrans();

            renvevex.CPassThroughQuery oPassThroughQuery = new renvevex.CPassThroughQuery();

            // The EXISTS test is not filtered by entity type, so any replication log entry newer
            // than the last sync lets the pass run; without the check, the pass runs whenever the
            // database is flagged to synchronize.
            if (pbCheckForChanges)
                oPassThroughQuery.SQL = " SELECT tblDBList.LastSynchronizedOn,tblDBList.CreatedDate " +
                                        " FROM tblDBList " +
                                        " WHERE tblDBList.DBListID = " +
                                        poDataDB.DBConnector.OID.ToString() +
                                        " AND tblDBList.SynchronizeWithMasterDB = " + oCompactionProcessDB.Adaptor().DBBool(true) +
                                        " AND EXISTS (SELECT 1 FROM tblReplicationLog WHERE tblReplicationLog.LoggedOn > tblDBList.LastSynchronizedOn) ";
            else
                oPassThroughQuery.SQL = " SELECT tblDBList.LastSynchronizedOn,tblDBList.CreatedDate " +
                                        " FROM tblDBList " +
                                        " WHERE tblDBList.DBListID = " +
                                        poDataDB.DBConnector.OID.ToString() +
                                        " AND tblDBList.SynchronizeWithMasterDB = " + oCompactionProcessDB.Adaptor().DBBool(true);
            DataTable oDataTable = oCompactionProcessDB.Execute(oPassThroughQuery);

            if (oDataTable.Rows.Count > 0)
            {
                // LastSynchronizedOn becomes the lower bound ptDate for every UpdateEntity call
                // below.
                lastSynchTime = System.Convert.ToDateTime(oDataTable.Rows[0]["LastSynchronizedOn"]);
                createDate = System.Convert.ToDateTime(oDataTable.Rows[0]["CreatedDate"]);

                mrg.DbCatalog loctrgLog = this.GetCatalog(poDataDB.Session.MasterDB.DBConnector, poDataDB.Session.Locale);
                mrg.DbCatalog loctrgDatabase = this.GetCatalog(poDataDB.DBConnector, poDataDB.Session.Locale);

                //Since these operations occur outside a transaction we need to provide the native provider a transaction.
                loctrgLog.BeginTransaction();
                loctrgDatabase.BeginTransaction();

                // Each table is paired with its primary key and the entity type code that finds
                // its deletions in tblReplicationLog; privilege groups and privileges are not in
                // this list, unlike CompactUnregisteredDB.
                UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblUsers", "UserID", (int)SystemAttributeTypeCodeEnum.atUserGroup);
                UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblUserAudit", "AuditID", (int)SystemAttributeTypeCodeEnum.atUserAudit);
                UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblGroups", "GroupID", (int)SystemAttributeTypeCodeEnum.atGroup);
                UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblGroupMap", "GroupMapID", (int)SystemAttributeTypeCodeEnum.atGroupMap);
                UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblGroupUserLink", "GroupUserLinkID", (int)SystemAttributeTypeCodeEnum.atGroupUserLink);
                UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblSecurityLabel", "SecurityLabelID", (int)SystemAttributeTypeCodeEnum.atSecurityLabel);
                UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblSecurityLabelAce", "AceID", (int)SystemAttributeTypeCodeEnum.atSecurityLabelAce);
                UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblRoles", "RoleID", (int)SystemAttributeTypeCodeEnum.atRole);
                UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblRolePrivilegeLink", "RolePrivilegeLinkID", (int)SystemAttributeTypeCodeEnum.atRolePrivilegeLink);
                UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblUserRoleLink", "UserRoleLinkID", (int)SystemAttributeTypeCodeEnum.atUserRoleLink);
                // The existence check runs against the master connection only, not against the
                // data database.
                if (modDBSchemaHelper.TableExist("tblRetentionLabel", oCompactionProcessDB))
                    UpdateEntity(loctrgLog, loctrgDatabase, lastSynchTime, "tblRetentionLabel", "RetentionLabelID", (int)SystemAttributeTypeCodeEnum.atRetentionLabel);

                loctrgLog.EndTransaction();
                loctrgDatabase.EndTransaction();

                // Stamps the time taken before copying, so a master row created during this run
                // has a CreatedDate at or above the next run's bound.
                oPassThroughQuery.SQL = " UPDATE tblDBList"
                                        + " SET "
                                        + " LastSynchronizedOn = " + oCompactionProcessDB.Adaptor().DBDateTime(syncDateTime) + ""
                                        + " WHERE tblDBList.DBListID = " + System.Convert.ToString(poDataDB.DBConnector.OID) + "";

                oCompactionProcessDB.ExecuteNonQuery(oPassThroughQuery);

                //Updating the last sychronization on registry option
                CRegistry oRegistryDAL = new CRegistry();
                oRegistryDAL.SetDBRegistryValueForKey(poDataDB, DBRegKeysEnum.dbrkLastSynchronizedOn, modGeneral.EncodeDate(syncDateTime));
            }

            // Committed on both paths; when no row matched, the transaction held only the select.
            oCompactionProcessDB.EndTrans(TransactionEnum.teCommit);
            return syncDateTime;
        }

        /// <summary>
        /// Syncs a database that has no tblDBList row: the last sync time comes only from its
        /// registry key, and the table list also includes tblPrivilegeGroup and tblPrivileges.
        /// </summary>
        public DateTime CompactUnregisteredDB(CMasterDB poMasterDB, CUnregisteredDB poDataDB, bool pbResync = false)
        {
            DateTime syncDateTime = modDateTime.UTCNow();
            string[] arrTables;
            string[] arrPrimaryKeys;
            string[] arrEntityType;
            DateTime lastSynchTime;
            CRegistry oRegistryDAL = new CRegistry();

            // The table, key and entity type lists are matched by position and must keep the same
            // order and count; for example, index 9 is tblPrivilegeGroup with PrivilegeGroupID and
            // atPrivilegeGroup.
            string sTables = "tblUsers,tblUserAudit,tblGroups,tblGroupMap,tblGroupUserLink,tblSecurityLabel,tblSecurityLabelAce";
            sTables += ",tblRoles,tblUserRoleLink,tblPrivilegeGroup,tblPrivileges,tblRolePrivilegeLink,tblRetentionLabel";

            string sKeys = "UserID,AuditID,GroupID,GroupMapID,GroupUserLinkID,SecurityLabelID,AceID,RoleID,UserRoleLinkID,PrivilegeGroupID,PrivilegeID,RolePrivilegeLinkID,RetentionLabelID";

            string sETypes = ((int)SystemAttributeTypeCodeEnum.atUserGroup).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atUserAudit).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atGroup).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atGroupMap).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atGroupUserLink).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atSecurityLabel).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atSecurityLabelAce).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atRole).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atUserRoleLink).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atPrivilegeGroup).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atPrivilege).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atRolePrivilegeLink).ToString() + "," +
                                ((int)SystemAttributeTypeCodeEnum.atRetentionLabel).ToString();

            arrTables = sTables.Split(new char[] { ',' });
            arrPrimaryKeys = sKeys.Split(new char[] { ',' });
            arrEntityType = sETypes.Split(new char[] { ',' });

            int lLoop;
            // Array bounds, 0 to 12 for the thirteen tables.
            int lLoopTo = arrTables.GetLowerBound(0);
            int lLoopTo1 = arrTables.GetUpperBound(0);

            // When the key is absent, the default string given here is decoded instead.
            lastSynchTime = modGeneral.DecodeDate(oRegistryDAL.GetDBRegistryValueForKey(poDataDB, DBRegKeysEnum.dbrkLastSynchronizedOn, 0, "18991230T000000"));

            mrg.DbCatalog loctrgLog = this.GetCatalog(poMasterDB.DBConnector, poMasterDB.Session.Locale);
            // Both catalogs take the master session's locale.
            mrg.DbCatalog loctrgUnregdDatabase = this.GetCatalog(poDataDB.DBConnector, poMasterDB.Session.Locale);

            //Since these operations occur outside a transaction we need to provide the native provider a transaction.
            loctrgLog.BeginTransaction();
            loctrgUnregdDatabase.BeginTransaction();

            renvevex.CPassThroughQuery oPassThroughQuery = new renvevex.CPassThroughQuery();
            // The master serves as the pass-through context for the per-table count queries.
            dmsHelper.IPersistContext oCompactionProcessDB = poMasterDB;

            for (lLoop = lLoopTo; lLoop <= lLoopTo1; lLoop++)
            {
                // A full resync copies every listed table without the existence check the
                // incremental path makes.
                if (pbResync)
                    this.ResyncEntity(loctrgLog, loctrgUnregdDatabase, arrTables[lLoop]);
                else
                {
                    // A table missing from either database is skipped on the incremental path.
                    if (loctrgLog.Tables().Exist(arrTables[lLoop]) && loctrgUnregdDatabase.Tables().Exist(arrTables[lLoop]))
                    {
                        // Any master row created after the last sync turns the table into a full
                        // copy. For example, one new user sends tblUsers to ResyncEntity, while
                        // zero new rows sends it to UpdateEntity for updates and logged deletions.
                        oPassThroughQuery.SQL = " SELECT COUNT(*) " +
                                                " FROM " + arrTables[lLoop] +
                                                " WHERE CreatedDate > " + oCompactionProcessDB.Adaptor().DBDateTime(lastSynchTime);
                        if (System.Convert.ToInt32(oCompactionProcessDB.ExecuteScalar(oPassThroughQuery, "0")) > 0)
                            this.ResyncEntity(loctrgLog, loctrgUnregdDatabase, arrTables[lLoop]);
                        else
                            this.UpdateEntity(loctrgLog, loctrgUnregdDatabase, lastSynchTime, arrTables[lLoop], arrPrimaryKeys[lLoop], System.Convert.ToInt32(arrEntityType[lLoop]));
                    }
                }
            }

            loctrgLog.EndTransaction();
            loctrgUnregdDatabase.EndTransaction();

            //Updating the last sychronization on registry option
            oRegistryDAL.SetDBRegistryValueForKey(poDataDB, DBRegKeysEnum.dbrkLastSynchronizedOn, modGeneral.EncodeDate(syncDateTime));

            return syncDateTime;
        }

        /// <summary>
        /// Copies one secure entity's row and its privileges from the master into the data
        /// database; returns true at once when the data database is the master, compared by GUID.
        /// </summary>
        public bool SaveSecureEntityMetadata(CDB poDataDB, int plSecureEntityID)
        {
            if (poDataDB.GUID == poDataDB.Session.MasterDB.DBGUID)
                return true;

            bool bRetVal = true;
            mrg.DbConditionExpression oExpr;
            mrg.DbCondition cnd;

            mrg.DbCatalog loctrgLog = this.GetCatalog(poDataDB.Session.MasterDB.DBConnector, poDataDB.Session.Locale);
            mrg.DbCatalog loctrgUnregdDatabase = this.GetCatalog(poDataDB.DBConnector, poDataDB.Session.Locale);

            loctrgLog.BeginTransaction();
            loctrgUnregdDatabase.BeginTransaction();

            mrg.DbQuery oExportQuery = new mrg.DbQuery();
            oExportQuery.TableName = "tblSecureEntity";
            oExpr = new mrg.DbConditionExpression();
            // The tblSecureEntity row must match both the ID and this database's GUID; the
            // privileges query below filters by ID only.
            cnd = this.AddDbCondition("SecureEntityID", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, plSecureEntityID);
            oExpr.Conditions.Add(cnd);
            cnd = this.AddDbCondition("DBGUID", mrg.DataTypeGroupEnum.dtgString, mrg.DbConditionOperatorEnum.dcoEqual, poDataDB.GUID);
            oExpr.Conditions.Add(cnd);
            oExportQuery.Criteria = oExpr;
            mrg.DbDataSet opData = loctrgLog.ExportDataByQuery(oExportQuery);
            // No ClearData or delete precedes these imports, unlike ResyncEntity and
            // SyncCorePrivilegeGroupUpgradeDB.
            loctrgUnregdDatabase.ImportData("tblSecureEntity", opData);

            oExportQuery = new mrg.DbQuery();
            oExportQuery.TableName = "tblPrivileges";
            oExpr = new mrg.DbConditionExpression();
            cnd = this.AddDbCondition("SecureEntityID", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, plSecureEntityID);
            oExpr.Conditions.Add(cnd);
            oExportQuery.Criteria = oExpr;
            opData = loctrgLog.ExportDataByQuery(oExportQuery);
            loctrgUnregdDatabase.ImportData("tblPrivileges", opData);

            loctrgLog.EndTransaction();
            loctrgUnregdDatabase.EndTransaction();

            // bRetVal is never changed, so the result is always true.
            return bRetVal;
        }

        /// <summary>
        /// Replaces one privilege group and its privileges in the data database with the master's
        /// rows; the catalog locale comes from the current instance's LCID.
        /// </summary>
        public bool SyncCorePrivilegeGroupUpgradeDB(IDBConnector poMasterDB, IDBConnector poDataDB, PrivilegeGroupEnum pePrivilegeGroup)
        {
            bool bRetVal = true;
            mrg.DbConditionExpression oExpr;
            mrg.DbCondition cnd;
            string lsLocale = modErrorHandling.GetLocaleFromLCID(modErrorHandling.GetCurrentInstanceLCID());

            // The casts require both connectors to be CDBConnector instances; any other
            // IDBConnector implementation throws InvalidCastException.
            mrg.DbCatalog loctrgLog = this.GetCatalog((CDBConnector)poMasterDB, lsLocale);
            mrg.DbCatalog loctrgUnregdDatabase = this.GetCatalog((CDBConnector)poDataDB, lsLocale);

            loctrgLog.BeginTransaction();
            loctrgUnregdDatabase.BeginTransaction();

            mrg.DbQuery oExportQuery = new mrg.DbQuery();
            oExportQuery.TableName = "tblPrivilegeGroup";
            oExpr = new mrg.DbConditionExpression();
            cnd = this.AddDbCondition("PrivilegeGroupID", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, (int)pePrivilegeGroup);
            oExpr.Conditions.Add(cnd);
            oExportQuery.Criteria = oExpr;
            // The existing group row is deleted from the target before import so the master's row
            // replaces it; the group's privileges are cleared the same way before their import.
            loctrgUnregdDatabase.PassThroughQuery("DELETE FROM tblPrivilegeGroup WHERE tblPrivilegeGroup.PrivilegeGroupID = " + ((int)pePrivilegeGroup).ToString());
            mrg.DbDataSet opData = loctrgLog.ExportDataByQuery(oExportQuery);
            loctrgUnregdDatabase.ImportData("tblPrivilegeGroup", opData);

            loctrgUnregdDatabase.PassThroughQuery("DELETE FROM tblPrivileges WHERE tblPrivileges.PrivilegeGroupID = " + ((int)pePrivilegeGroup).ToString());

            oExportQuery = new mrg.DbQuery();
            oExportQuery.TableName = "tblPrivileges";
            oExpr = new mrg.DbConditionExpression();
            cnd = this.AddDbCondition("PrivilegeGroupID", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, (int)pePrivilegeGroup);
            oExpr.Conditions.Add(cnd);
            oExportQuery.Criteria = oExpr;
            opData = loctrgLog.ExportDataByQuery(oExportQuery);
            loctrgUnregdDatabase.ImportData("tblPrivileges", opData);

            loctrgLog.EndTransaction();
            loctrgUnregdDatabase.EndTransaction();

            return bRetVal;
        }

        /// <summary>
        /// Copies one secure entity's privileges, narrowed to a privilege group when
        /// plPrivilegeGroup is not 0. For example, entity 7 with group 0 exports all of entity 7's
        /// privileges, and with group 2 only those also in group 2. The target is not cleared
        /// first.
        /// </summary>
        public bool SyncCoreSEPrivilegesUpgradeDB(IDBConnector poMasterDB, IDBConnector poDataDB, Int32 plSecureEntityID, Int32 plPrivilegeGroup = 0)
        {
            bool bRetVal = true;
            mrg.DbConditionExpression oExpr;
            mrg.DbCondition cnd;
            string lsLocale = modErrorHandling.GetLocaleFromLCID(modErrorHandling.GetCurrentInstanceLCID());

            mrg.DbCatalog loctrgLog = this.GetCatalog((CDBConnector)poMasterDB, lsLocale);
            mrg.DbCatalog loctrgUnregdDatabase = this.GetCatalog((CDBConnector)poDataDB, lsLocale);

            loctrgLog.BeginTransaction();
            loctrgUnregdDatabase.BeginTransaction();
            
            mrg.DbQuery oExportQuery = new mrg.DbQuery();
            oExportQuery.TableName = "tblPrivileges";
            oExpr = new mrg.DbConditionExpression();
            cnd = this.AddDbCondition("SecureEntityID", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, plSecureEntityID);
            oExpr.Conditions.Add(cnd);
            if (plPrivilegeGroup != 0)
            {
                cnd = this.AddDbCondition("PrivilegeGroupID", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, plPrivilegeGroup);
                oExpr.Conditions.Add(cnd);
            }
            oExportQuery.Criteria = oExpr;
            mrg.DbDataSet opData = loctrgLog.ExportDataByQuery(oExportQuery);
            loctrgUnregdDatabase.ImportData("tblPrivileges", opData);
            loctrgLog.EndTransaction();
            loctrgUnregdDatabase.EndTransaction();

            return bRetVal;
        }
        /// <summary>
        /// Full copy of one named table without opening catalog transactions; always returns true.
        /// </summary>
        public bool ResyncUpgradeDBEntity(IDBConnector poMasterDB, IDBConnector poDataDB, string psEntitySchemName)
        {
            string lsLocale = modErrorHandling.GetLocaleFromLCID(modErrorHandling.GetCurrentInstanceLCID());

            mrg.DbCatalog loctrgLog = this.GetCatalog((CDBConnector)poMasterDB, lsLocale);
            mrg.DbCatalog loctrgUnregdDatabase = this.GetCatalog((CDBConnector)poDataDB, lsLocale);

            this.ResyncEntity(loctrgLog, loctrgUnregdDatabase, psEntitySchemName);
            return true;
        }

        /// <summary>
        /// Same two-step copy as SaveSecureEntityMetadata but on upgrade connectors; the
        /// tblSecureEntity filter uses an IN condition on DBGUID rather than this database's GUID.
        /// </summary>
        public bool SyncCoreSEMetadataUpgradeDB(IDBConnector poMasterDB, IDBConnector poDataDB, Int32 plSecureEntityID)
        {
            bool bRetVal = true;
            mrg.DbConditionExpression oExpr;
            mrg.DbCondition cnd;
            string lsLocale = modErrorHandling.GetLocaleFromLCID(modErrorHandling.GetCurrentInstanceLCID());

            mrg.DbCatalog loctrgLog = this.GetCatalog((CDBConnector)poMasterDB, lsLocale);
            mrg.DbCatalog loctrgUnregdDatabase = this.GetCatalog((CDBConnector)poDataDB, lsLocale);

            loctrgLog.BeginTransaction();
            loctrgUnregdDatabase.BeginTransaction();

            mrg.DbQuery oExportQuery = new mrg.DbQuery();
            oExportQuery.TableName = "tblSecureEntity";
            oExpr = new mrg.DbConditionExpression();
            cnd = this.AddDbCondition("SecureEntityID", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, plSecureEntityID);
            oExpr.Conditions.Add(cnd);
            cnd = this.AddDbCondition("DBGUID", mrg.DataTypeGroupEnum.dtgString, mrg.DbConditionOperatorEnum.dcoIn, "");
            oExpr.Conditions.Add(cnd);
            oExportQuery.Criteria = oExpr;
            mrg.DbDataSet opData = loctrgLog.ExportDataByQuery(oExportQuery);
            loctrgUnregdDatabase.ImportData("tblSecureEntity", opData);

            oExportQuery = new mrg.DbQuery();
            oExportQuery.TableName = "tblPrivileges";
            oExpr = new mrg.DbConditionExpression();
            cnd = this.AddDbCondition("SecureEntityID", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, plSecureEntityID);
            oExpr.Conditions.Add(cnd);
            oExportQuery.Criteria = oExpr;
            opData = loctrgLog.ExportDataByQuery(oExportQuery);
            loctrgUnregdDatabase.ImportData("tblPrivileges", opData);
            loctrgLog.EndTransaction();
            loctrgUnregdDatabase.EndTransaction();

            return bRetVal;
        }

        /// <summary>
        /// Removes a secure entity's data from this data database: first the role-privilege links
        /// of its privileges, then the privileges and the entity row. Returns true at once for the
        /// master and always returns true.
        /// </summary>
        public bool DropSecureEntityMetaData(CDB poDataDB, Int32 plSecureEntityID)
        {
            IPersistContext poConn;
            CPassThroughQuery poQuery = new CPassThroughQuery();

            if (poDataDB.GUID == poDataDB.Session.MasterDB.DBGUID)
                return true;

            poConn = poDataDB;
            poConn.BeginTrans();
            poQuery.SQL = "DELETE FROM tblRolePrivilegeLink WHERE PrivilegeID IN";
            poQuery.SQL = poQuery.SQL + " (SELECT tblPrivileges.PrivilegeID FROM tblPrivileges INNER JOIN tblSecureEntity";
            poQuery.SQL = poQuery.SQL + " ON (tblPrivileges.SecureEntityID = tblSecureEntity.SecureEntityID)";
            poQuery.SQL = poQuery.SQL + " WHERE tblSecureEntity.SecureEntityID = " + plSecureEntityID.ToString();
            poQuery.SQL = poQuery.SQL + " AND tblSecureEntity.DBGUID = " + poConn.Adaptor().DBStringW(poDataDB.GUID, false, 255) + ") ";
            // Privileges and the entity row are then deleted, and those two deletes match by
            // SecureEntityID alone, without the GUID check in the subquery.
            poConn.ExecuteNonQuery(poQuery);
            poQuery.SQL = "DELETE FROM tblPrivileges WHERE SecureEntityID = " + plSecureEntityID.ToString();
            poConn.ExecuteNonQuery(poQuery);
            poQuery.SQL = "DELETE FROM tblSecureEntity WHERE SecureEntityID = " + plSecureEntityID.ToString();
            poConn.ExecuteNonQuery(poQuery);
            poConn.EndTrans(TransactionEnum.teCommit);
            return true;
        }

        /// <summary>
        /// Builds a semicolon-separated key=value connection string from the connector and
        /// initialises a fresh catalog with it on every call. For example, an SQL Server connector
        /// with OS authentication yields dbtype=mssql and auth_mode=os; an unmapped type or mode
        /// leaves that value empty.
        /// </summary>
        private mrg.DbCatalog GetCatalog(CDBConnector poDBConnector, string psLocale = "en-US")
        {
            string sConnect = string.Empty;

            sConnect = "dbtype=" + this.GetDbType(poDBConnector.DBType);
            sConnect = sConnect + ";dblocation=" + poDBConnector.DBLocation;
            sConnect = sConnect + ";dbname=" + poDBConnector.DBName;
            sConnect = sConnect + ";username=" + poDBConnector.UserName;
            sConnect = sConnect + ";password=" + poDBConnector.Password;
            sConnect = sConnect + ";port=" + poDBConnector.Port;
            sConnect = sConnect + ";protocol=" + ((int)poDBConnector.NetworkProtocol).ToString();
            sConnect = sConnect + ";auth_mode=" + this.GetAuthenticationMode(poDBConnector.AuthenticationMode);
            sConnect = sConnect + ";langId=" + psLocale;

            mrg.DbCatalog orgCatalog = new mrg.DbCatalog();
            orgCatalog.Init(sConnect);

            return orgCatalog;
        }

        /// <summary>
        /// Clears the target table before importing, so no rows remain that the source no longer
        /// has.
        /// </summary>
        private void ResyncEntity(mrg.DbCatalog poSrcDB, mrg.DbCatalog poTrgDB, string psEntityName)
        {
            poTrgDB.ClearData(psEntityName);
            mrg.DbDataSet opData = poSrcDB.ExportData(psEntityName);
            poTrgDB.ImportData(psEntityName, opData);
        }

        /// <summary>
        /// Incremental sync of one table since ptDate. It finds rows the target already holds with
        /// CreatedDate after ptDate, copies newer source rows not among them, updates rows created
        /// before and modified since ptDate, and deletes rows logged as deleted.
        /// </summary>
        private void UpdateEntity(mrg.DbCatalog poSrcDB, mrg.DbCatalog poTrgDB, DateTime ptDate, string psEntityName, string psPrimaryKey, Int32 peEntityTypeCode)
        {
            string sKeys = string.Empty;
            string sLog = string.Empty;
            int vl_RecordCount = 0;
            mrg.DbDataSet rsKeys;
            mrg.DbQuery oQuery = new mrg.DbQuery();
            oQuery.ColumnSet = psPrimaryKey;
            oQuery.TableName = psEntityName;
            mrg.DbConditionExpression oExpr = new mrg.DbConditionExpression();
            mrg.DbCondition oCondition = this.AddDbCondition("CreatedDate", mrg.DataTypeGroupEnum.dtgDateTime, mrg.DbConditionOperatorEnum.dcoGreaterThanOrEqual, ptDate);
            oExpr.Conditions.Add(oCondition);
            oQuery.Criteria = oExpr;

            // The key query runs against the target, so it lists new rows the target already has
            // and prevents importing them twice. Dates are kept to the second, so a row created in
            // the bound's own second counts as new.
            rsKeys = poTrgDB.ExportDataByQuery(oQuery);
            vl_RecordCount = rsKeys.Rows.Count;
            // For example, 26 such rows trigger a full copy and skip the later steps; 25 or fewer
            // go into the NOT IN list.
            if (vl_RecordCount > 25)
            {
                //More than 25 records indicates that it would probably be faster to resync the table rather than 'or' 25 statements together.
                ResyncEntity(poSrcDB, poTrgDB, psEntityName);
            }
            else
            {
                if (vl_RecordCount > 0)
                {
                    foreach (mrg.DbDataRow vntRow in rsKeys.Rows)
                        sKeys = sKeys + "," + Convert.ToString(vntRow[psPrimaryKey]);
                    // Drops the leading comma: keys 4 and 9 build ",4,9", which becomes "4,9".
                    sKeys = sKeys.Substring(1);
                }

                //Export all New Records
                oQuery = new mrg.DbQuery();
                oQuery.TableName = psEntityName;
                oExpr = new mrg.DbConditionExpression();
                oCondition = this.AddDbCondition("CreatedDate", mrg.DataTypeGroupEnum.dtgDateTime, mrg.DbConditionOperatorEnum.dcoGreaterThanOrEqual, ptDate);
                oExpr.Conditions.Add(oCondition);
                // With no target keys, every newer source row is exported.
                if (sKeys.Length != 0)
                {
                    oCondition = this.AddDbCondition(psPrimaryKey, mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoNotIn, sKeys);
                    oExpr.Conditions.Add(oCondition);
                }
                oQuery.Criteria = oExpr;

                rsKeys = poSrcDB.ExportDataByQuery(oQuery);
                vl_RecordCount = rsKeys.Rows.Count;
                if (vl_RecordCount > 0)
                    poTrgDB.ImportData(psEntityName, rsKeys);

                //Export changed records
                oQuery = new mrg.DbQuery();
                oQuery.TableName = psEntityName;
                oExpr = new mrg.DbConditionExpression();
                // Rows created at or before ptDate and modified at or after it; newer rows were
                // handled by the insert step, and a ModifiedDate equal to ptDate is included.
                oCondition = this.AddDbCondition("CreatedDate", mrg.DataTypeGroupEnum.dtgDateTime, mrg.DbConditionOperatorEnum.dcoLessThanOrEqual, ptDate);
                oExpr.Conditions.Add(oCondition);
                oCondition = this.AddDbCondition("ModifiedDate", mrg.DataTypeGroupEnum.dtgDateTime, mrg.DbConditionOperatorEnum.dcoGreaterThanOrEqual, ptDate);
                oExpr.Conditions.Add(oCondition);
                oQuery.Criteria = oExpr;

                rsKeys = poSrcDB.ExportDataByQuery(oQuery);
                vl_RecordCount = rsKeys.Rows.Count;
                if (vl_RecordCount > 0)
                {
                    // Each row is written to the target by matching its primary key value.
                    foreach (mrg.DbDataRow vntRow in rsKeys.Rows)
                        poTrgDB.UpdateDataByAttribute(psEntityName, rsKeys, vntRow, psPrimaryKey, Convert.ToString(vntRow[psPrimaryKey]));
                }

                //Delete Deleted records
                oQuery = new mrg.DbQuery();
                // Deletions come from the source's tblReplicationLog, filtered by ReplicaID, event
                // type, this table's entity type code and LoggedOn at or after ptDate; each EntityID is
                // a primary key in the target table.
                oQuery.ColumnSet = "EntityID";
                oQuery.TableName = "tblReplicationLog";
                oExpr = new mrg.DbConditionExpression();
                oCondition = this.AddDbCondition("ReplicaID", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, 0);
                oExpr.Conditions.Add(oCondition);
                oCondition = this.AddDbCondition("LoggedOn", mrg.DataTypeGroupEnum.dtgDateTime, mrg.DbConditionOperatorEnum.dcoGreaterThanOrEqual, ptDate);
                oExpr.Conditions.Add(oCondition);
                oCondition = this.AddDbCondition("EventType", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, 3);
                oExpr.Conditions.Add(oCondition);
                oCondition = this.AddDbCondition("EntityTypeCode", mrg.DataTypeGroupEnum.dtgNumber, mrg.DbConditionOperatorEnum.dcoEqual, peEntityTypeCode);
                oExpr.Conditions.Add(oCondition);
                oQuery.Criteria = oExpr;

                rsKeys = poSrcDB.ExportDataByQuery(oQuery);
                vl_RecordCount = rsKeys.Rows.Count;
                if (vl_RecordCount > 0)
                {
                    foreach (mrg.DbDataRow vntRow in rsKeys.Rows)
                        sLog = sLog + "," + Convert.ToString(vntRow["EntityID"]);
                    sLog = sLog.TrimStart(new char[] { ',' });

                    // For example, EntityIDs 12 and 30 give DELETE FROM tblUsers WHERE UserID IN
                    // (12,30); this list has no size limit, unlike the 25-row rule.
                    poTrgDB.PassThroughQuery("DELETE FROM " + psEntityName + " WHERE " + psPrimaryKey + " IN (" + sLog + ")");
                }
            }
        }

        /// <summary>
        /// Every condition is literal-valued and takes the value as given; for dcoNotIn,
        /// UpdateEntity passes its comma-joined key list as one string.
        /// </summary>
        private mrg.DbCondition AddDbCondition(string psAttribute, mrg.DataTypeGroupEnum peAttributeType, mrg.DbConditionOperatorEnum peOperator, object pValue)
        {
            mrg.DbCondition oCondition = new mrg.DbCondition();
            oCondition.AttributeName = psAttribute;
            oCondition.Operator = peOperator;
            oCondition.AttributeDataType = peAttributeType;
            oCondition.ValueType = mrg.DbConditionValueTypeEnum.dcvLiteral;
            oCondition.Value = pValue;

            return oCondition;
        }

        /// <summary>
        /// Maps the three handled database types to the dbtype token of the connection string; any
        /// other value yields an empty string.
        /// </summary>
        private string GetDbType(DBTypeEnum peDBType)
        {
            string sDBType = string.Empty;
            switch (peDBType)
            {
                case DBTypeEnum.dbAccess:
                    sDBType = "msaccess";
                    break;
                case DBTypeEnum.dbMSSQL:
                    sDBType = "mssql";
                    break;
                case DBTypeEnum.dbMySQL:
                    sDBType = "mysql";
                    break;
            }

            return sDBType;
        }

        /// <summary>
        /// Maps OS and standard authentication to the auth_mode token; any other mode yields an
        /// empty string.
        /// </summary>
        private string GetAuthenticationMode(DBAuthenticationModeEnum peAuthenticationMode)
        {
            string sAuthMode = string.Empty;
            switch (peAuthenticationMode)
            {
                case DBAuthenticationModeEnum.auOS:
                    sAuthMode = "os";
                    break;
                case DBAuthenticationModeEnum.auStandard:
                    sAuthMode = "standard";
                    break;
            }

            return sAuthMode;
        }
    }
}
