/*
 * Upgrades a legacy data database one schema version at a time, from 3700 up to 3805, and keeps
 * the version records in the data database and the master database in step. Each
 * UpgradeDataDBTo38xx method first calls the step below it when the stored version is older than
 * that step's input. It then applies its own changes only if the version it got back equals its
 * input version, inside a BeginTrans/EndTrans pair on the data database. Steps 3803 to 3805 also
 * sync privilege data with the master database and set a master version of 4001 to 4003, but only
 * when the data database's GUID differs from the master's. The version string reached is returned
 * up the chain, and small helpers map enum values to strings and write a connector to a config
 * location.
 */
using System;
using System.Collections.Generic;
using System.Data;
using dmsHelper;
using System.IO.Compression;





using FluentFTP;
using Newtonsoft.Json;

namespace renvevex
{
	/// <summary>
	///Upgrade Legacy database to newer version regarding schema changes and master/data db unification for migrator installation and version upgrades.
	/// </summary>
	public partial class CDBUpgradeManager
	{	

           
          
               #region Constants	
        /// <summary>
        /// Master-schema versions written under the MasterDBVersion registry key of a data database
        /// that is separate from the master: 4001 by the 3803 step, 4002 by the 3804 step and 4003
        /// by the 3805 step.
        /// </summary>
        const int SDK_MASTER_DB_VERSION_4003 = 4003;
        const int SDK_MASTER_DB_VERSION_4002 = 4002;
        const int SDK_MASTER_DB_VERSION_4001 = 4001;

        #region Data Constants
        /// <summary>
        /// Data-schema versions, one per upgrade step; each UpgradeDataDBTo38xx method takes a
        /// database at the version just below its target and leaves it at that target.
        /// </summary>
        const int SDK_DATA_DB_VERSION_3805 = 3805;
        const int SDK_DATA_DB_VERSION_3804 = 3804;
        const int SDK_DATA_DB_VERSION_3803 = 3803;
        const int SDK_DATA_DB_VERSION_3802 = 3802;
        const int SDK_DATA_DB_VERSION_3801 = 3801;
        const int SDK_DATA_DB_VERSION_3800 = 3800;
        const int SDK_DATA_DB_VERSION_3700 = 3700;
        #endregion

		#endregion
		#region Private Members

		/// <summary>
		/// Used as both CreatedDate and ModifiedDate of the rows inserted by the 3801 and 3802
		/// steps, in place of the current UTC time; being readonly, it can be set only by an
		/// initializer or a constructor.
		/// </summary>
		private readonly DateTime DEFAULT_DATE;
      
		#endregion

        /// <summary>
        /// Top of the chain, returning the version string the database ends at. For a database at
        /// 3802: this method sees 3802 &lt; 3804 and calls 3804, which calls 3803. The 3803 step
        /// finds 3802 not below 3802, runs its changes and returns "3803". The 3804 step then
        /// matches 3803 and returns "3804", and this method matches 3804 and returns "3805". A
        /// database below 3700 comes back unchanged, for example "3600" at every level.
        /// </summary>
        private string UpgradeDataDBTo3805(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string localUpgradeDataDBTo3805 = string.Empty;

            string sNewDBversion = string.Empty;

          
            int i;
            string sSecureEntites;
           

            // Convert.ToInt32 parses the stored version string, so a non-numeric value throws
            // FormatException here before any step runs.
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3804)
            {

                sNewDBversion = this.UpgradeDataDBTo3804(poDB, poSessionCtx);


            }
            else
            {
                // At 3804 or above no lower step runs, and the stored value is compared as it is
                // below.
                sNewDBversion = poDB.DBVersion;

            }


            // Only an exact 3804 gets the 3805 changes. Any other value, whether from a database
            // left below 3700 or one already at 3805 or higher, falls to the else branch, which
            // writes that same value back.
            if (Convert.ToInt32(sNewDBversion) == SDK_DATA_DB_VERSION_3804)
            {

                IPersistContext oIPC = poDB;

                // Every change in this step, and the data-database version row written by
                // UpdateDataDBVersion, is issued on this context before EndTrans.
                oIPC.BeginTrans();

                CPassThroughQuery oQry = new CPassThroughQuery();
           
                IPersistContext oIPCursor = oIPC;

               

                oQry.SQL = "SELECT EntityID FROM tblEntity WHERE EntityTypeCode = " +
                            ((int)SystemEntitySubTypeEnum.setReport).ToString();
                i = Convert.ToInt32(oIPCursor.ExecuteScalar(oQry, "0"));

                // i must hold the report entity's ID for these four calls; it is overwritten with
                // the query entity's ID before the query events below are saved.
                modDBSchemaHelper.SaveSystemAuditEvent(oIPC, "report_assign", "Assign Report", i, AuditEventEnum.report_assign, EventGroupEnum.egOthers, false);
                modDBSchemaHelper.SaveSystemAuditEvent(oIPC, "report_share", "Share Report", i, AuditEventEnum.report_share, EventGroupEnum.egOthers, false);
                modDBSchemaHelper.SaveSystemAuditEvent(oIPC, "report_restrict", "Restrict Access To Report", i, AuditEventEnum.report_restrict, EventGroupEnum.egOthers, false);
                modDBSchemaHelper.SaveSystemAuditEvent(oIPC, "report_setsecuritylabel", "Change Security Label Of Report", i, AuditEventEnum.report_setsecuritylabel, EventGroupEnum.egOthers, false);


                oQry.SQL = "SELECT EntityID FROM tblEntity WHERE EntityTypeCode = " +
                           ((int)SystemEntitySubTypeEnum.setQuery).ToString();
                i = Convert.ToInt32(oIPCursor.ExecuteScalar(oQry, "0"));

              

                modDBSchemaHelper.SaveSystemAuditEvent(oIPC, "query_assign", "Assign Query", i, AuditEventEnum.query_assign, EventGroupEnum.egOthers, false);
                modDBSchemaHelper.SaveSystemAuditEvent(oIPC, "query_share", "Share Query", i, AuditEventEnum.query_share, EventGroupEnum.egOthers, false);
                modDBSchemaHelper.SaveSystemAuditEvent(oIPC, "query_restrict", "Restrict Access To Query", i, AuditEventEnum.query_restrict, EventGroupEnum.egOthers, false);
                modDBSchemaHelper.SaveSystemAuditEvent(oIPC, "query_setsecuritylabel", "Change Security Label Of Query", i, AuditEventEnum.query_setsecuritylabel, EventGroupEnum.egOthers, false);


                // Registers the four report audit values under AuditEventEnum. The value list and
                // the label list each hold four comma-joined items in the same order, so
                // report_assign sits beside Assign Report and report_setsecuritylabel beside
                // Change Security Label Of Report; an added entry needs a matching position in
                // both strings.
                modUpgradeHelper.AppendStringData(oIPCursor, "AuditEventEnum", (int)AuditEventEnum.report_assign + ","
                                                            + (int)AuditEventEnum.report_share + ","
                                                            + (int)AuditEventEnum.report_restrict + "," + (int)AuditEventEnum.report_setsecuritylabel,
                                                              "Assign Report,Share Report,Restrict Access To Report,Change Security Label Of Report",
                                                              modDateTime.UTCNow());

                // Same registration for the four query events, in the same value-then-label order
                // and stamped with the current UTC time.
                modUpgradeHelper.AppendStringData(oIPCursor, "AuditEventEnum", (int)AuditEventEnum.query_assign + ","
                                                            + (int)AuditEventEnum.query_share + ","
                                                            + (int)AuditEventEnum.query_restrict + "," + (int)AuditEventEnum.query_setsecuritylabel,
                                                              "Assign Query,Share Query,Restrict Access To Query,Change Security Label Of Query",
                                                              modDateTime.UTCNow());

                //Link Entity EntitySubTypeCode To User Entity TypeCode = 46 For CommentedBy With Entity = 15
                oQry.SQL = "UPDATE tblFieldList SET ReferencedEntityTypeCode = " + (int)SystemEntityTypeEnum.stetUser + " " +
                            "WHERE EntityID = 15 AND SchemaName = 'CommentedBy'";
                oIPC.ExecuteNonQuery(oQry);

                //Set ListOrder for Documents
                oQry.SQL = "UPDATE tblDocument SET ListOrder = 0 WHERE ListOrder IS NULL";
                // Only null ListOrder values become 0; existing orders are left as they are.
                oIPC.ExecuteNonQuery(oQry);

                 
                    //Delete Document versions link record . who's document does not exists
                    oQry.SQL = "DELETE FROM tblDocVersions WHERE DocumentID IS NULL";
                    oIPC.ExecuteNonQuery(oQry);
                    // Master-side work runs only when this data database is not the master itself,
                    // that is, when its GUID differs from MasterDBGuid.
                    if (poDB.DBGUID != poDB.MasterDBGuid)
                    {


                            CDataDBCompact compactOpr = new CDataDBCompact();
                            // Syncs the pUnlink privilege group, with the master connector passed
                            // first and this database's connector second.
                            compactOpr.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector,
                                                                     poDB.DBConnector,
                                                                     PrivilegeGroupEnum.pUnlink);

                            // Switches reads to the master database, so the FieldList secure
                            // entity is looked up there and not in the data database.
                            IPersistContext oIPCcursor = poSessionCtx.MasterDB;

                            oQry.SQL = "SELECT tblSecureEntity.SecureEntityID FROM tblSecureEntity WHERE tblSecureEntity.EntityTypeCode = " + (int)SystemEntityTypeEnum.stetFieldList;

                            // The scalar is parsed to int and back to a string, then parsed again
                            // below; a value of 0 skips the privilege sync for spListFieldList.
                            sSecureEntites = Convert.ToInt32(oIPCcursor.ExecuteScalar(oQry, "0")).ToString();

                            if (Convert.ToInt32(sSecureEntites) != 0)
                            {
                                compactOpr.SyncCoreSEPrivilegesUpgradeDB(poSessionCtx.MasterDB.DBConnector,
                                                                     poDB.DBConnector,
                                                                     Convert.ToInt32(sSecureEntites),
                                                                     (int)StandardPrivilegeEnum.spListFieldList);
                            }
                            // Master version 4003 is recorded in this data database's registry
                            // after the privilege syncs, still inside the open transaction.
                            UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4003.ToString());
                    }
             

                // Writes 3805 to the data database's registry and to its tblDBList row in the
                // master before EndTrans is called.
                UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3805.ToString());

                oIPC.EndTrans();
                localUpgradeDataDBTo3805 = SDK_DATA_DB_VERSION_3805.ToString();


            }
            else
            {
                // Passes the lower or higher version straight through, rewriting the same value in
                // both version records.
                UpdateDataDBVersion(poSessionCtx, poDB, sNewDBversion);
                localUpgradeDataDBTo3805 = sNewDBversion;
            }

            return localUpgradeDataDBTo3805;
        }
        /// <summary>
        /// Brings a 3803 database to 3804 by running the picklist stored procedure over every
        /// multi-select list field, after first running the lower steps when needed.
        /// </summary>
        private string UpgradeDataDBTo3804(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string localUpgradeDataDBTo3804 = string.Empty;

            string sNewDBversion = string.Empty;


            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3803)
            {
                sNewDBversion = this.UpgradeDataDBTo3803(poDB, poSessionCtx);
            }
            else
            {
                sNewDBversion = poDB.DBVersion;
            }

            if (Convert.ToInt32(sNewDBversion) == SDK_DATA_DB_VERSION_3803)
            {

                IPersistContext oIPC = poDB;

                oIPC.BeginTrans();

                CPassThroughQuery oQry = new CPassThroughQuery();
                // Finds every field that has list data and allows multiple selection, together
                // with its column name (asn) and its entity's table name (esn).
                oQry.SQL = "SELECT tblFieldList.FieldListID,tblFieldList.SchemaName AS asn,tblFieldList.EntityID,tblEntity.SchemaName AS esn FROM tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID) " +
                            "WHERE tblFieldList.HasListData = " + oIPC.Adaptor().DBBool(true) + " AND tblFieldList.AllowMultipleSelection = " + oIPC.Adaptor().DBBool(true);
                DataTable odtMultivaluePicklist = oIPC.Execute(oQry);

                if (odtMultivaluePicklist != null && odtMultivaluePicklist.Rows.Count > 0)
                {
                    // One argument object serves every row: Find, ReplaceWith and IsMultiPicklist
                    // stay fixed at ",", "|" and true, and only the column and table names are
                    // reset for each row.
                    CUpdatePicklistArg oCol = new CUpdatePicklistArg();
                    oCol.Find = ",";
                    oCol.ReplaceWith = "|";
                    oCol.IsMultiPicklist = true;
                    foreach (DataRow oDR in odtMultivaluePicklist.Rows)
                    {

                        oCol.AttributeName = Convert.ToString(oDR["asn"]);
                        oCol.TableName = Convert.ToString(oDR["esn"]);
                        // Runs the UpdatePickListAttribute stored procedure for one table column;
                        // a null or empty result table skips the loop entirely.
                        oIPC.Adaptor().ExecuteStoredProcedure(oIPC, (int)StoredProcedureEnum.UpdatePickListAttribute, this, oCol);
                   
                    }
                }


                // Master version 4002 is set only for a data database separate from the master; no
                // privilege sync happens in this step.
                if (poDB.DBGUID != poDB.MasterDBGuid)
                {
                    this.UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4002.ToString());
                }
                UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3804.ToString());

                oIPC.EndTrans();
                localUpgradeDataDBTo3804 = SDK_DATA_DB_VERSION_3804.ToString();


            }
            else
            {
                UpdateDataDBVersion(poSessionCtx, poDB, sNewDBversion);
                localUpgradeDataDBTo3804 = sNewDBversion;
            }

            return localUpgradeDataDBTo3804;
        }
		/// <summary>
		/// Brings a 3802 database to 3803 with registry cleanup, null-date backfill, field-list and
		/// relationship fixes and the _3803 helpers. For a separate data database it also adds the
		/// 4001 master attributes and runs the master-side syncs.
		/// </summary>
		private string UpgradeDataDBTo3803(CUnregisteredDB poDB, CSessionContext poSessionCtx)
		{
			string localUpgradeDataDBTo3803 = string.Empty;
			
			string sNewDBversion = string.Empty;
			string sFieldID = string.Empty;

			// Same guard as the other steps: only a version below 3802 recurses into the lower
			// steps.
			if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3802)
			{
				sNewDBversion = this.UpgradeDataDBTo3802(poDB, poSessionCtx);
			}
			else
			{
				sNewDBversion = poDB.DBVersion;
			}

			if (Convert.ToInt32(sNewDBversion) == SDK_DATA_DB_VERSION_3802)
			{

				IPersistContext oIPC = poDB;

				oIPC.BeginTrans();

				CPassThroughQuery oQry = new CPassThroughQuery();
                
				// Deletes three registry keys in one statement, built by appending OR clauses to
				// the same SQL string.
				oQry.SQL = "DELETE FROM tblRegistry WHERE RegistryKey = " + oIPC.Adaptor().DBStringW("RegisteredAndSecure", false, 255);
				oQry.SQL = oQry.SQL + "OR RegistryKey = " + oIPC.Adaptor().DBStringW("2800Upgradedate", false, 255);
				oQry.SQL = oQry.SQL + "OR RegistryKey = " + oIPC.Adaptor().DBStringW("SystemFolder", false, 255);
				oIPC.ExecuteNonQuery(oQry);

				// Backfills only null CreatedDate values with the current UTC time; ModifiedDate
				// gets the same treatment next, with its own UTCNow call.
				oQry.SQL = "UPDATE tblListData SET CreatedDate = " + oIPC.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE CreatedDate IS NULL";
				oIPC.ExecuteNonQuery(oQry);

				oQry.SQL = "UPDATE tblListData SET ModifiedDate = " + oIPC.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE ModifiedDate IS NULL";
				oIPC.ExecuteNonQuery(oQry);


				oQry.SQL = "UPDATE tblFieldList SET FieldDataType = " + ((int)DBMainFieldTypeEnum.dftText).ToString() + " WHERE SchemaName = " + oIPC.Adaptor().DBStringW("FileType", false, 255) + " AND EntityID = 5";
				oIPC.ExecuteNonQuery(oQry);

				// Update ModifedByUserIDName fieldlistID
				oQry.SQL = "UPDATE tblFieldList SET AttributeOf = FieldListID - 1 " +
							"WHERE SchemaName = " + oIPC.Adaptor().DBStringW("ModifiedByUserIdName", false, 255) + " AND AttributeOf IS NULL ";
				// Each matching row points AttributeOf at the row numbered one below its own, so
				// FieldListID 120 gets AttributeOf 119; rows that already have an AttributeOf are
				// left alone.
				oIPC.ExecuteNonQuery(oQry);


				// Looks up the AnnotationType field, whose ID replaces the fixed 830 in
				// AnnotationTypeName rows that still point at 830.
				oQry.SQL = "SELECT FieldListID FROM tblFieldList WHERE SchemaName = " + oIPC.Adaptor().DBStringW("AnnotationType", false, 255);
				sFieldID = oIPC.ExecuteScalar(oQry, "0");

				// A result of 0 skips the relink, so those rows keep 830.
				if (Convert.ToInt32(sFieldID) != 0)
				{
					oQry.SQL = "UPDATE tblFieldList SET AttributeOf = " + sFieldID + " " +
								"WHERE SchemaName = " + oIPC.Adaptor().DBStringW("AnnotationTypeName", false, 255) + " AND AttributeOf = 830 ";
					oIPC.ExecuteNonQuery(oQry);
				}

				//Delete Document versions link record . who's document does not exists
				oQry.SQL = "DELETE FROM  tblDocVersions WHERE DocumentID IS NULL ";
				oIPC.ExecuteNonQuery(oQry);

				//Hide DMSConnector
				oQry.SQL = "UPDATE tblEntity SET IsHidden = " + oIPC.Adaptor().DBBool(true) + " WHERE EntityTypeCode = " + (int)SystemEntitySubTypeEnum.setDBAssignedEntityType + " OR EntityTypeCode = " + (int)SystemEntitySubTypeEnum.setApplicationDevelopmentEntityType;
				oIPC.ExecuteNonQuery(oQry);

				oQry.SQL = "UPDATE tblEntity SET IsVirtual = " + oIPC.Adaptor().DBBool(false) + " WHERE EntityTypeCode = " + (int)SystemEntitySubTypeEnum.setEmail + " OR EntityTypeCode = " + (int)SystemEntitySubTypeEnum.setPerson;
				oIPC.ExecuteNonQuery(oQry);

				// These helpers all run on the same context oIPC, between BeginTrans and EndTrans,
				// in the order shown.
				modUpgradeHelper.UpgradeACETable_3803(oIPC);

				modUpgradeHelper.AddUserAuditTableMetaData_3803(oIPC);

				modUpgradeHelper.AddNewReportEntity_3803(oIPC);
				modUpgradeHelper.AddNewEntityRelationship_3803(oIPC);

				oQry.SQL = "UPDATE tblRelationship SET ReferencingAttributeID = 101,DisplayName = " + oIPC.Adaptor().DBStringW("Storage (Document Versions)", false, 255) + " WHERE RelationshipName = " + oIPC.Adaptor().DBStringW("filestore_versions", false, 255);
				oIPC.ExecuteNonQuery(oQry);


				// LIKE 'securitylabel_%' reaches every relationship whose name starts with that
				// prefix, including the per-document-type ones added by the 3801 step, and sets
				// their mask to 4. In LIKE the underscore also matches any single character.
				oQry.SQL = "UPDATE tblRelationship SET RelationshipMask = 4 WHERE RelationshipName LIKE " + oIPC.Adaptor().DBStringW("securitylabel_%", false, 255);
				oIPC.ExecuteNonQuery(oQry);
				modUpgradeHelper.AddMissingRelationshipToDocType_3803(oIPC);
				modUpgradeHelper.AddMissingRelationshipToDataList_3803(oIPC);

				if (poDB.DBGUID != poDB.MasterDBGuid)
				{
					//add master data
					modUpgradeHelper.AddNewMasterDBattributes_4001(oIPC);
					// Master version 4001 is recorded right after the 4001 attributes are added,
					// before the privilege and metadata syncs.
					UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4001.ToString());

					CDataDBCompact compactOpr = new CDataDBCompact();
					// Syncs the pManageAuditEvents privilege group, master connector first and
					// data connector second, as in the 3805 step.
					compactOpr.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector,
															 poDB.DBConnector,
															 PrivilegeGroupEnum.pManageAuditEvents
															 );

					IPersistContext oIPCcursor = poSessionCtx.MasterDB;

					// Reads the report secure entity with a null DBGUID from the master database;
					// the parsed scalar goes straight into SyncCoreSEMetadataUpgradeDB.
					oQry.SQL = "SELECT SecureEntityID FROM tblSecureEntity WHERE EntityTypeCode = " + (int)SystemEntitySubTypeEnum.setReport + " AND DBGUID IS NULL";
					compactOpr.SyncCoreSEMetadataUpgradeDB(poSessionCtx.MasterDB.DBConnector,
															 poDB.DBConnector,
															 Convert.ToInt32(oIPCcursor.ExecuteScalar(oQry, "0")));
				}
					UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3803.ToString());

				oIPC.EndTrans();

					
				localUpgradeDataDBTo3803 = SDK_DATA_DB_VERSION_3803.ToString();

			}
			else
			{
				UpdateDataDBVersion(poSessionCtx, poDB, sNewDBversion);
				localUpgradeDataDBTo3803 = sNewDBversion;
			}

			return localUpgradeDataDBTo3803;
		}

		/// <summary>
		/// Brings a 3801 database to 3802: adds the BaseEntityTypeCode field row, moves
		/// tblFieldGroupLink's CreateDate values to CreatedDate, and sets the check-in/out registry
		/// value.
		/// </summary>
		private string UpgradeDataDBTo3802(CUnregisteredDB poDB, CSessionContext poSessionCtx)
		{
			string localUpgradeDataDBTo3802 = string.Empty;
			
			string sNewDBversion = string.Empty;

			if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3801)
			{

				sNewDBversion = this.UpgradeDataDBTo3801(poDB, poSessionCtx);


			}
			else
			{
				sNewDBversion = poDB.DBVersion;

			}


			if (Convert.ToInt32(sNewDBversion) == SDK_DATA_DB_VERSION_3801)
			{

				IPersistContext oIPC = poDB;

				CPassThroughQuery oQry = new CPassThroughQuery();
				oIPC.BeginTrans();

                

                #region Add security label attribute to base entity

					// Inserts a field-list row with the fixed FieldListID 383 under entity 15. The
					// values on the next line follow this column list one by one, so any column
					// added here needs its value at the same position. The MinValue and MaxValue
					// names go through Box.
					oQry.SQL =  "INSERT INTO tblFieldList (FieldListID,EntityID,SchemaName,FieldName,Description,FieldDataType,ReferencedEntityTypeCode,FieldPosition,HasListData,AllowNull,DefaultValue," + oIPC.Adaptor().Box("MinValue") + "," + oIPC.Adaptor().Box("MaxValue") + ",FieldSize,UniqueValues,AutoGenerate,Template,LastGeneratedValue,StepValue,AutoGenerateConst,PrecisionValue,AllowMultipleSelection,IsRecommended,IsValidForQuery,DisplayMask,PublishState,AttributeOf,IsPrimaryNameField,IsPrimaryKey,IsCustomField,FTSEnabled,IsVirtual,FieldTypeMask,IsIndexed,CreatedDate,ModifiedDate,IsEditable,BooleanBitMask,SecurityLabelID,CreatorID,OwnerID,OwningGroupID,ModifiedByUserID,Scope) VALUES (";
					oQry.SQL = oQry.SQL + "383,15," + oIPC.Adaptor().DBStringW("BaseEntityTypeCode", false, 255) + "," + oIPC.Adaptor().DBStringW("BaseEntityTypeCode", false, 255) + "," + oIPC.Adaptor().DBStringW("BaseEntityTypeCode", false, 255) + ",4,NULL,0,0,0,NULL,NULL,NULL,NULL,0,0,NULL,NULL,NULL,NULL,NULL,0," + oIPC.Adaptor().DBBool(true) + ",0,0,1,NULL,0,0,0,0,0,0,0," + oIPC.Adaptor().DBDateTime(DEFAULT_DATE) + "," + oIPC.Adaptor().DBDateTime(DEFAULT_DATE) + "," + oIPC.Adaptor().DBBool(true) + ",NULL,NULL,1,1,1,1,0)";
					oIPC.ExecuteNonQuery(oQry);
		
				#endregion

				#region Alter tblFieldGroupLink
				// Moves CreateDate to CreatedDate in three steps that must stay in order: add the
				// new column, copy the old values into it, then remove the old column; removing
				// first would lose the dates.
				CFieldInfoArg oFieldInfoArg = new CFieldInfoArg();
				oFieldInfoArg.TableName = "tblFieldGroupLink";
				oFieldInfoArg.FieldName = "CreatedDate";
				oFieldInfoArg.FieldType = DBMainFieldTypeEnum.dftDateTime;
				oFieldInfoArg.Attributes = 0;
				oIPC.Adaptor().ExecuteStoredProcedure(oIPC, (int)StoredProcedureEnum.AddField, this, oFieldInfoArg);

				oQry.SQL = "UPDATE tblFieldGroupLink " +
							"SET CreatedDate = CreateDate";
				oIPC.ExecuteNonQuery(oQry);

				// The same argument object is reused, with FieldName changed so that the
				// RemoveField call targets the old column.
				oFieldInfoArg.TableName = "tblFieldGroupLink";
				oFieldInfoArg.FieldName = "CreateDate";
				oFieldInfoArg.FieldType = DBMainFieldTypeEnum.dftDateTime;
				oFieldInfoArg.Attributes = 0;
				oIPC.Adaptor().ExecuteStoredProcedure(oIPC, (int)StoredProcedureEnum.RemoveField, this, oFieldInfoArg);
				#endregion

				#region Enable checkinout
				// Sets DocumentCheckInOutEnabled to the string "-1"; the 3801 step issues the same
				// update.
				oQry.SQL = "UPDATE tblRegistry " +
							"SET RegistryValue = " + oIPC.Adaptor().DBStringW("-1", false, 255) + " " +
							"WHERE RegistryKey = " + oIPC.Adaptor().DBStringW("DocumentCheckInOutEnabled", false, 255);
				oIPC.ExecuteNonQuery(oQry);
				#endregion

				UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3802.ToString());

				oIPC.EndTrans();

				localUpgradeDataDBTo3802 = SDK_DATA_DB_VERSION_3802.ToString();


			}
			else
			{
				UpdateDataDBVersion(poSessionCtx, poDB, sNewDBversion);
				localUpgradeDataDBTo3802 = sNewDBversion;
			}

			return localUpgradeDataDBTo3802;
		}
		/// <summary>
		/// Brings a 3800 database to 3801. It adds the Currency field-type string, adjusts several
		/// field-list, role and privilege-group rows, and creates security-label relationships for
		/// fixed system entities and for every document type.
		/// </summary>
		private string UpgradeDataDBTo3801(CUnregisteredDB poDB, CSessionContext poSessionCtx)
		{
			string localUpgradeDataDBTo3801 = string.Empty;
			
			string sKey = string.Empty;
			string sNewDBversion = string.Empty;
			
			if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3800)
			{

				sNewDBversion = this.Upgrade3700DataDB(poDB, poSessionCtx);


			}
			else
			{
				sNewDBversion = poDB.DBVersion;

			}


			// Needs exactly 3800, which Upgrade3700DataDB returns for any database from 3700 up.
			if (Convert.ToInt32(sNewDBversion) == SDK_DATA_DB_VERSION_3800)
			{

				IPersistContext oIPC = poDB;

				oIPC.BeginTrans();

				CAutoValueGenerator oGenerator = new CAutoValueGenerator();

				// Takes the next StringDataID from the generator before the insert, so the new
				// tblStringData row uses it as its key.
				sKey = oGenerator.GetNextID(oIPC, (int)StringTableEnum.etStringData);


				CPassThroughQuery oQry = new CPassThroughQuery();
				

                #region Currency FieldType string
				// Adds Currency as a FieldTypeEnum entry whose value is the integer of
				// dftCurrency, with DEFAULT_DATE for both dates and Deleted false.
				oQry.SQL = " INSERT INTO tblStringData (StringDataID,EnumTypeName,DataValue,DataLabel,CreatedDate,ModifiedDate,Deleted) VALUES (";
				oQry.SQL = oQry.SQL + sKey;
				oQry.SQL = oQry.SQL + "," + oIPC.Adaptor().DBStringW("FieldTypeEnum", false, 255);
				oQry.SQL = oQry.SQL + "," + ((int)DBMainFieldTypeEnum.dftCurrency).ToString();
				oQry.SQL = oQry.SQL + "," + oIPC.Adaptor().DBStringW("Currency", false, 255);
				oQry.SQL = oQry.SQL + "," + oIPC.Adaptor().DBDateTime(DEFAULT_DATE);
				oQry.SQL = oQry.SQL + "," + oIPC.Adaptor().DBDateTime(DEFAULT_DATE);
				oQry.SQL = oQry.SQL + "," + oIPC.Adaptor().DBBool(false);
				oQry.SQL = oQry.SQL + ")";
				oIPC.ExecuteNonQuery(oQry);
		
		        #endregion

				#region Reset Document Text FTSEnable = 0
				oQry.SQL = "UPDATE tblFieldList SET FTSEnabled = " + oIPC.Adaptor().DBBool(false) + " WHERE tblFieldList.EntityID = 5 AND tblFieldList.SchemaName = " + oIPC.Adaptor().DBStringW("DocumentText", false, 255);
				oIPC.ExecuteNonQuery(oQry);
				#endregion

				#region Increase Length of VF Name
				oQry.SQL = "UPDATE tblFieldList SET FieldSize  = 255 WHERE tblFieldList.EntityID = 2 AND tblFieldList.SchemaName = " + oIPC.Adaptor().DBStringW("FolderName", false, 255);
				oIPC.ExecuteNonQuery(oQry);
				#endregion

				#region Increase Length of Document ParentDataEntityObjectIDName
				oQry.SQL = "UPDATE tblFieldList SET FieldSize  = 255 WHERE tblFieldList.EntityID = 1 AND tblFieldList.SchemaName = " + oIPC.Adaptor().DBStringW("ParentDataEntityObjectIDName", false, 255);
				oIPC.ExecuteNonQuery(oQry);
				#endregion

				#region Remove unwanted User Role Delete Privilege
				// Only roles 3 and 4 drop to read level for privilege 16; other roles keep their
				// level.
				oQry.SQL = "UPDATE tblRolePrivilegeLink SET PrivilegeLevel = " + ((int)DBParmCrudRuleEnum.mpRead).ToString() + "  WHERE PrivilegeID = 16 AND (RoleID = 3 OR RoleID = 4)";
				oIPC.ExecuteNonQuery(oQry);

				oQry.SQL = "UPDATE tblPrivilegeGroup SET Name = " + oIPC.Adaptor().DBStringW("Manage DB", false, 255) + ",Description = " + oIPC.Adaptor().DBStringW("Manage DB", false, 255) + " WHERE PrivilegeGroupID = 18";
				oIPC.ExecuteNonQuery(oQry);
				#endregion

                #region Security Label criteria link

				// Each AddRelationship call links one entity to the security label through the
				// SecurityLabelID field, as restricted-linked with the child-can-delete mask. The
				// fourth argument is a fixed number (1, 2 or 28) for some calls and an enum value
				// for others.
				modDBSchemaHelper.AddRelationship(oIPC, "securitylabel_documents", "Security Label (Documents)", 1, (int)SchemaManagementEntityTypeEnum.setDocument, (int)SchemaManagementEntityTypeEnum.setSecurityLabel,
				                                 (int)SchemaManagementFieldListEnum.SecurityLabelID, RelationshipTypeEnum.rtRestrictedLinked,(int)RelationshipMaskEnum.cmChildCanDelete);
		
				modDBSchemaHelper.AddRelationship(oIPC, "securitylabel_virtualfolders", "Security Label (VirtualFolders)", 2, (int)SchemaManagementEntityTypeEnum.setVirtualFolder, (int)SchemaManagementEntityTypeEnum.setSecurityLabel,
				                                 (int)SchemaManagementFieldListEnum.SecurityLabelID, RelationshipTypeEnum.rtRestrictedLinked,(int)RelationshipMaskEnum.cmChildCanDelete);

				modDBSchemaHelper.AddRelationship(oIPC, "securitylabel_annotations", "Security Label (Annotations)", (int)SystemEntityTypeEnum.stetAnnotation, (int)SchemaManagementEntityTypeEnum.setAnnotation, (int)SchemaManagementEntityTypeEnum.setSecurityLabel,
				                                 (int)SchemaManagementFieldListEnum.SecurityLabelID, RelationshipTypeEnum.rtRestrictedLinked,(int)RelationshipMaskEnum.cmChildCanDelete);

				modDBSchemaHelper.AddRelationship(oIPC, "securitylabel_queries", "Security Label (Queries)", (int)SystemEntityTypeEnum.stetQuery, (int)SchemaManagementEntityTypeEnum.setQuery, (int)SchemaManagementEntityTypeEnum.setSecurityLabel,
				                                 (int)SchemaManagementFieldListEnum.SecurityLabelID, RelationshipTypeEnum.rtRestrictedLinked,(int)RelationshipMaskEnum.cmChildCanDelete);

				modDBSchemaHelper.AddRelationship(oIPC, "securitylabel_stamps", "Security Label (Stamps)", (int)SystemEntityTypeEnum.stetStamp, (int)SchemaManagementEntityTypeEnum.setStampObject, (int)SchemaManagementEntityTypeEnum.setSecurityLabel,
				                                 (int)SchemaManagementFieldListEnum.SecurityLabelID, RelationshipTypeEnum.rtRestrictedLinked,(int)RelationshipMaskEnum.cmChildCanDelete);

				modDBSchemaHelper.AddRelationship(oIPC, "securitylabel_attribute_metadata", "Security Label (Attribute Metadata)", 28, (int)SchemaManagementEntityTypeEnum.setField, (int)SchemaManagementEntityTypeEnum.setSecurityLabel,
				                                 (int)SchemaManagementFieldListEnum.SecurityLabelID, RelationshipTypeEnum.rtRestrictedLinked,(int)RelationshipMaskEnum.cmChildCanDelete);

				modDBSchemaHelper.AddRelationship(oIPC, "securitylabel_attribute_dblist", "Security Label (DBList)", (int)SystemEntityTypeEnum.stetFlexList, (int)SchemaManagementEntityTypeEnum.setFlexListField, (int)SchemaManagementEntityTypeEnum.setSecurityLabel,
				                                 (int)SchemaManagementFieldListEnum.SecurityLabelID, RelationshipTypeEnum.rtRestrictedLinked,(int)RelationshipMaskEnum.cmChildCanDelete);


                   // Uses the same number 2 as the VirtualFolders link but a different source
                   // type. Its name starts with "contentsecuritylabel_", so the 3803 step's LIKE
                   // 'securitylabel_%' does not reach it.
                   modDBSchemaHelper.AddRelationship(oIPC, "contentsecuritylabel_virtualfolders", "Content Security Label (VirtualFolders))", 2, (int)SchemaManagementEntityTypeEnum.setContentSecurityLabel, (int)SchemaManagementEntityTypeEnum.setSecurityLabel,
				                                 (int)SchemaManagementFieldListEnum.SecurityLabelID, RelationshipTypeEnum.rtRestrictedLinked,(int)RelationshipMaskEnum.cmChildCanDelete);


				// Every document-type entity gets its own relationship named from its
				// CollectionName: "Invoices" gives "securitylabel_invoices" with display text
				// "Security Label (Invoices)" and that entity's EntityID.
				oQry.SQL = "SELECT EntityID,CollectionName FROM tblEntity WHERE EntityType = " + ((int)SchemaEntityTypeEnum.setDocumentType).ToString();
				DataTable oTable = oIPC.Execute(oQry);

				if (oTable != null && oTable.Rows.Count > 0)
				{
					foreach (DataRow oDR in oTable.Rows)
					{
						modDBSchemaHelper.AddRelationship(oIPC, "securitylabel_" + Convert.ToString(oDR["CollectionName"]).ToLower(), "Security Label (" + Convert.ToString(oDR["CollectionName"]) + ")", Convert.ToInt32(oDR["EntityID"]), (int)SchemaManagementEntityTypeEnum.setDocument, (int)SchemaManagementEntityTypeEnum.setSecurityLabel,
				                                 (int)SchemaManagementFieldListEnum.SecurityLabelID, RelationshipTypeEnum.rtRestrictedLinked,(int)RelationshipMaskEnum.cmChildCanDelete);
					}
				}
				#endregion

				#region Enable checkinout
				// Same check-in/out update as the 3802 step, so a database passing through both
				// steps has the same value written twice.
				oQry.SQL = "UPDATE tblRegistry " +
							"SET RegistryValue = " + oIPC.Adaptor().DBStringW("-1", false, 255) + " " +
							"WHERE RegistryKey = " +oIPC.Adaptor().DBStringW("DocumentCheckInOutEnabled", false, 255);
				oIPC.ExecuteNonQuery(oQry);
				#endregion

				UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3801.ToString());


				oIPC.EndTrans();

				localUpgradeDataDBTo3801 = SDK_DATA_DB_VERSION_3801.ToString();

			}
			else
			{
				UpdateDataDBVersion(poSessionCtx, poDB, sNewDBversion);
				localUpgradeDataDBTo3801 = sNewDBversion;
			}
			
			
			return localUpgradeDataDBTo3801;
			
		}

		
		
	

		/// <summary>
		/// Floor of the chain: a database below 3700 is returned unchanged, and any other database
		/// is reported as 3800 after its registration flag is read.
		/// </summary>
		private string Upgrade3700DataDB(CUnregisteredDB poDB, CSessionContext poSessionCtx)
		{
			// The version reached is returned, for the caller to parse: a DB older than 3700 stays
			// at its own version.
			if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3700)
			{
			
				return poDB.DBVersion;
			}

			IPersistContext oIPC = poDB;

			oIPC.BeginTrans();

			CPassThroughQuery oQry = new CPassThroughQuery();

            #region Find Upgrade Type
			oQry.SQL = "SELECT RegistryValue FROM Registry "; 
			oQry.SQL = oQry.SQL + " WHERE RegistryKey = " + oIPC.Adaptor().DBStringW("RegisteredAndSecured", false, 255);
			string sValue = oIPC.ExecuteScalar(oQry, "0");

			bool bSecure;

            // Accepts either a boolean string or an integer. "True" parses directly, while "1"
            // fails bool.TryParse, so Int32.Parse gives 1 and Convert.ToBoolean gives true, and
            // "0" gives false. Any other text makes Int32.Parse throw FormatException.
            if (!bool.TryParse(sValue, out bSecure))
			{
				bSecure = Convert.ToBoolean(Int32.Parse(sValue));
			}
            #endregion

			oIPC.EndTrans();

			// Returns 3800 for any version at or above 3700; UpgradeDataDBTo3801 calls this method
			// only for versions below 3800.
			return SDK_DATA_DB_VERSION_3800.ToString();	
		}


	
		/// <summary>
		/// Writes psDBVersion to two places: the Version key of the data database's tblRegistry and
		/// the DBVersion of its tblDBList row in the master database, matched by the data
		/// connector's OID. Returns psDBVersion as given.
		/// </summary>
		private string UpdateDataDBVersion(CSessionContext poSessionCtx, CUnregisteredDB poDB, string psDBVersion)
		{
			
			int lDataDBConnectorOID = poDB.DBConnector.OID;
			string sDataDBConnectorGuid = poDB.DBGUID;

			CPassThroughQuery oQry = new CPassThroughQuery();
			
			IPersistContext oIPC = poDB;


			oQry.SQL = "UPDATE tblRegistry ";
			oQry.SQL = oQry.SQL + "SET RegistryValue = " + oIPC.Adaptor().DBStringW(psDBVersion, false, 255);
			oQry.SQL = oQry.SQL + ",ModifiedDate = " + oIPC.Adaptor().DBDateTime(modDateTime.UTCNow());
			oQry.SQL = oQry.SQL + "  WHERE RegistryKey = " + oIPC.Adaptor().DBStringW("Version", false, 255);

			oIPC.ExecuteNonQuery(oQry);

			// The same query object is reused for the master update by reassigning SQL, after oIPC
			// is pointed at poSessionCtx.MasterDB.
			oIPC = null;

			oIPC = poSessionCtx.MasterDB;

			oQry.SQL = "UPDATE tblDBList ";
			oQry.SQL = oQry.SQL + "SET DBVersion = " + oIPC.Adaptor().DBStringW(psDBVersion, false, 255);
			oQry.SQL = oQry.SQL + ",ModifiedDate = " + oIPC.Adaptor().DBDateTime(modDateTime.UTCNow());
			oQry.SQL = oQry.SQL + "  WHERE DBListID = " + lDataDBConnectorOID;

			oIPC.ExecuteNonQuery(oQry);
			

			return psDBVersion;
		}

		/// <summary>
		/// Mounts a CLocationDXSWriter on the config folder value after passing it through
		/// modSecurity.EncryptDecrypt with two fixed string arguments. It then saves the data
		/// connector there and returns an empty string.
		/// </summary>
		private string UpdateConfigFileMasterDBVersion(string psConfigFolder, CDBConnector poDataDBConnector)
		{

			CLocationDXSWriter oOFD = new CLocationDXSWriter();

			oOFD.Mount(modSecurity.EncryptDecrypt(psConfigFolder, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER"));

			oOFD.Save(poDataDBConnector);

			return string.Empty;
		}
		
		/// <summary>
		/// Updates only the MasterDBVersion key in the data database's own tblRegistry, through
		/// poDB, and leaves the master database untouched. Callers invoke it only when DBGUID
		/// differs from MasterDBGuid.
		/// </summary>
		private string UpdateMasterDBVersion(CUnregisteredDB poDB, string psDBVersion)
		{
			
			int lDataDBConnectorOID = poDB.DBConnector.OID;
			string sDataDBConnectorGuid = poDB.DBGUID;

			CPassThroughQuery oQry = new CPassThroughQuery();
			
			IPersistContext oIPC = poDB;


			oQry.SQL = "UPDATE tblRegistry ";
			oQry.SQL = oQry.SQL + "SET RegistryValue = " + oIPC.Adaptor().DBStringW(psDBVersion, false, 255);
			oQry.SQL = oQry.SQL + ",ModifiedDate = " + oIPC.Adaptor().DBDateTime(modDateTime.UTCNow());
			oQry.SQL = oQry.SQL + "  WHERE RegistryKey = " + oIPC.Adaptor().DBStringW("MasterDBVersion", false, 255);

			oIPC.ExecuteNonQuery(oQry);

			return psDBVersion;
		}

		/// <summary>
		/// Maps Access, MSSQL and MySQL to "msaccess", "mssql" and "mysql"; any other value falls
		/// through the switch and returns an empty string.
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
		/// Maps OS and standard authentication to "os" and "standard"; any other mode returns an
		/// empty string.
		/// </summary>
		private string GetAuthenticationMode(DBAuthenticationModeEnum peAuthenticationMode)
		{
			string sAuthenticationMode = string.Empty;

			switch (peAuthenticationMode)
			{
				case DBAuthenticationModeEnum.auOS:
					sAuthenticationMode = "os";
					break;
				case DBAuthenticationModeEnum.auStandard:
                    sAuthenticationMode = "standard";
					break;
			}

			return sAuthenticationMode;
		}
	}


	
    /// <summary>
    /// Delete UserInactivity Address Book Item arguments
    /// </summary>
    public class CDeleteInactiveUserArg : IArguments
    {
        //System Timeout Limit
        public int miTimeoutLimit { get; set; }
        public string msAppName { get; set; }
        /// <summary>
        /// Carries int timeouts keyed by string, alongside the single miTimeoutLimit and msAppName.
        /// </summary>
        public Dictionary<string, int> InactivityTimeouts { get; set; }
    }
}
