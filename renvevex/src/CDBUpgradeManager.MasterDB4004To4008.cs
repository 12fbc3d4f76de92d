using System;
using System.Data;
using System.Linq;
using dmsHelper;

namespace renvevex
{
    public partial class CDBUpgradeManager
    {
        #region For Version 4.00.06

        private string UpgradeMasterDBTo4008(CUnregisteredDB poDB)
        {
            string strMasterDBVersion = string.Empty;
            string strUpgradedMasterDBVersion = string.Empty;
            miProgressValue = 0;
            miMaxProgress += 100;
            ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
            if (Convert.ToInt32(poDB.MasterDBVersion) < SDK_MASTER_DB_VERSION_4007)
            {
                miProgressValue = 0;
                miMaxProgress += 100;
                ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                strUpgradedMasterDBVersion = UpgradeMasterDBTo4007(poDB);
                miProgressValue += 100;
                ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

            }
            else
            {
                strUpgradedMasterDBVersion = poDB.MasterDBVersion;
            }
            if (Convert.ToInt32(strUpgradedMasterDBVersion) == SDK_MASTER_DB_VERSION_4007)
            {
                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, string.Format("UpgradeMasterDB|Upgrading Master DB to {0} - START", SDK_MASTER_DB_VERSION_4008));
                IPersistContext oContext = poDB;
                oContext.BeginTrans();
                CPassThroughQuery oQuery = new CPassThroughQuery();
                if (!modDBSchemaHelper.FieldExist("tblAuditTrail", "EntityObjectMajorVersion", oContext))
                {
                    modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|APPEND FIELD : append 'EntityObjectMajorVersion' and 'EntityObjectMinorVersion' field to 'tblAuditTrail' Add the metadata as well");
                    CLoadEntityInfo oEntityInfo = new CLoadEntityInfo();
                    oEntityInfo.EntityID = 23;
                    oEntityInfo.EntityTypeCode = 12;
                    oEntityInfo.SchemaName = "tblAuditTrail";
                    oEntityInfo.FieldAlreadyPublished = false;
                    //append the columns to audit trail 
                    modDBSchemaHelper.AppendNumericField(oContext, oEntityInfo,
                     436, "EntityObjectMajorVersion", "Major Version",
                     "Major Version", DBFieldTypeEnum.ftInteger, 0,
                     modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable
                    | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable);
                    modDBSchemaHelper.AppendNumericField(oContext, oEntityInfo,
                     437, "EntityObjectMinorVersion", "Minor Version",
                     "Minor Version", DBFieldTypeEnum.ftInteger, 0,
                     modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable
                    | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable);

                    miProgressValue += 25;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|ALTER FIELD: alter the length of field 'ProcessName' in 'tblProcessLog' from 50 to 255");
                    CFieldInfoArg oFieldInfo = new CFieldInfoArg();
                    oFieldInfo.TableName = "tblProcessLog";
                    oFieldInfo.FieldName = "ProcessName";
                    oFieldInfo.FieldSize = 255;
                    oFieldInfo.FieldType = DBMainFieldTypeEnum.dftText;
                    oFieldInfo.Attributes = 0;
                    oContext.Adaptor().ExecuteStoredProcedure(oContext, (int)DBSPTypeEnums.ALTERFIELD, this, oFieldInfo);
                    modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|UPDATE : set the EntityObjectMajorVersion and EntityObjectMinorVersion to 0.");
                    oQuery.SQL = "UPDATE tblAuditTrail SET EntityObjectMajorVersion = 0,EntityObjectMinorVersion = 0";
                    oContext.ExecuteNonQuery(oQuery);
                    miProgressValue += 25;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                }
                else
                {
                    miProgressValue += 50;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                }
                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, string.Format("UpgradeMasterDB|UPDATE DB Version: {0}", SDK_MASTER_DB_VERSION_4008));
                UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4008.ToString());
                oContext.EndTrans();

                miProgressValue += 50;
                ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                strMasterDBVersion = SDK_MASTER_DB_VERSION_4008.ToString();
                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, string.Format("UpgradeMasterDB|Upgrading Master DB to {0} - END", SDK_MASTER_DB_VERSION_4008));
            }
            else
            {
                UpdateMasterDBVersion(poDB, strUpgradedMasterDBVersion);
                miProgressValue += 100;
                ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                strMasterDBVersion = strUpgradedMasterDBVersion;
            }
            return strMasterDBVersion;
        }

        
        private string UpgradeMasterDBTo4007(CUnregisteredDB poDB)
        {
            CFieldInfoArg oFieldInfo = null;
            string strMasterDBVersion = string.Empty;
            DataTable oDataTable = null;
            DataTable poUserList = null;
            string strUpgradedMasterDBVersion = string.Empty;
            string strPrivilegeID = string.Empty;
            string strPrivilegeID1 = string.Empty;
            string StrPrivLevel = string.Empty;
            string strRolePrivilege = string.Empty;
            int lngSecureEntityID = 0;
            string strBinVal = string.Empty;

            if (Convert.ToInt32(poDB.MasterDBVersion) < SDK_MASTER_DB_VERSION_4006)
            {
                strUpgradedMasterDBVersion = UpgradeMasterDBTo4006(poDB);
            }
            else
            {
                strUpgradedMasterDBVersion = poDB.MasterDBVersion;
            }
            if (Convert.ToInt32(strUpgradedMasterDBVersion) == SDK_MASTER_DB_VERSION_4006)
            {
                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, string.Format("UpgradeMasterDB|Upgrading Master DB to {0} - START", SDK_MASTER_DB_VERSION_4007));
                IPersistContext oContext = poDB;
                oContext.BeginTrans();
                CPassThroughQuery oQuery = new CPassThroughQuery();

                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|UPDATE tblPrivilegeGroup SET AllowedPrivilegeLevelMask = 511 WHERE AllowedPrivilegeLevelMask = 127");
                oQuery.SQL = "UPDATE tblPrivilegeGroup SET AllowedPrivilegeLevelMask = 511 WHERE AllowedPrivilegeLevelMask = 127";
                oContext.ExecuteNonQuery(oQuery);

                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|UPDATE tblMessages SET SenderID = 0, SenderType = " + oContext.Adaptor().DBString("System", false, 255) + " WHERE SenderName = " + oContext.Adaptor().DBString("System", false, 255));
                oQuery.SQL = "UPDATE tblMessages SET SenderID = 0, SenderType = " + oContext.Adaptor().DBString("System", false, 255) + " WHERE SenderName = " + oContext.Adaptor().DBString("System", false, 255);
                oContext.ExecuteNonQuery(oQuery);

                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|UPDATE tblMessages SET SenderType = " + oContext.Adaptor().DBString("dms.User", false, 255) + " WHERE SenderType IS NULL ");
                oQuery.SQL = "UPDATE tblMessages SET SenderType = " + oContext.Adaptor().DBString("dms.User", false, 255) + " WHERE SenderType IS NULL ";
                oContext.ExecuteNonQuery(oQuery);


                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|SELECT MessageID,MessageToken FROM tblMessages WHERE SenderID IS NULL AND Direction =  0");
                oQuery.SQL = "SELECT MessageID,MessageToken FROM tblMessages WHERE SenderID IS NULL AND Direction =  0";
                poUserList = oContext.Execute(oQuery);
                if (poUserList != null)
                {
                    if (poUserList.Rows.Count > 0)
                    {
                        foreach (DataRow oMessageRow in poUserList.Rows)
                        {
                            oQuery.SQL = "SELECT SenderID FROM tblMessages WHERE MessageToken = " + oContext.Adaptor().DBString(Convert.ToString(oMessageRow["MessageToken"]), false, 255) + "  AND Direction =  1";
                            strPrivilegeID1 = oContext.ExecuteScalar(oQuery, "");
                            if (strPrivilegeID1.Length > 0)
                            {
                                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|UPDATE tblMessages SET SenderID = " + strPrivilegeID1 + " WHERE MessageID = " + Convert.ToInt32(oMessageRow["MessageID"]));
                                oQuery.SQL = "UPDATE tblMessages SET SenderID = " + strPrivilegeID1 + " WHERE MessageID = " + Convert.ToInt32(oMessageRow["MessageID"]);
                                oContext.ExecuteNonQuery(oQuery);
                            }
                            
                            
                        }
                    }
                }

            
                if (!modDBSchemaHelper.FieldExist("tblMsgReceipent", "DisplayMask", oContext))
                {
                    oFieldInfo = new CFieldInfoArg();
                    oFieldInfo.TableName = "tblMsgReceipent";
                    oFieldInfo.FieldName = "DisplayMask";
                    oFieldInfo.FieldType = DBMainFieldTypeEnum.dftInteger;
                    oFieldInfo.Attributes = 0;
                    oContext.Adaptor().ExecuteStoredProcedure(oContext, (int)DBSPTypeEnums.APPENDFIELDWITHTYPE, this, oFieldInfo);
                }

                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|UPDATE tblMsgReceipent SET DisplayMask = 0");
                oQuery.SQL = "UPDATE tblMsgReceipent SET DisplayMask = 0";
                oContext.ExecuteNonQuery(oQuery);


                if (!modDBSchemaHelper.FieldExist("tblWorkitems", "DisplayMask", oContext))
                {
                    oFieldInfo = new CFieldInfoArg();
                    oFieldInfo.TableName = "tblWorkitems";
                    oFieldInfo.FieldName = "DisplayMask";
                    oFieldInfo.FieldType = DBMainFieldTypeEnum.dftInteger;
                    oFieldInfo.Attributes = 0;
                    oContext.Adaptor().ExecuteStoredProcedure(oContext, (int)DBSPTypeEnums.APPENDFIELDWITHTYPE, this, oFieldInfo);
                }

                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|UPDATE tblWorkitems SET DisplayMask = 0");
                oQuery.SQL = "UPDATE tblWorkitems SET DisplayMask = 0";
                oContext.ExecuteNonQuery(oQuery);




                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|APPEND NEW (CORE) PRIVILEGE TO PRIVILEGE GROUP TABLE: 'ManageOwnedWorkflows','ManageAllWorkflows','CreateWorkflows','ModifyOwnedWorkflows','ModifyAllWorkflows','DeleteOwnedWorkflows','DeleteAllWorkflows','Route','ChangeEncryptionSettings','ChangePolicySettings','ManageAllWorkflows','ManageOwnedWorkflows'");
                strBinVal = modUpgradeHelper.AppendPrivilegeGroup(oContext, "ManageOwnedWorkflows", "Manage Owned Workflows", "1", "1", modDateTime.UTCNow());
                strBinVal = strBinVal + "," + modUpgradeHelper.AppendPrivilegeGroup(oContext, "ManageAllWorkflows", "Manage All Workflows", "1", "1", modDateTime.UTCNow());
                strBinVal = strBinVal + "," + modUpgradeHelper.AppendPrivilegeGroup(oContext, "CreateWorkflows", "Create Workflows", "1", "1", modDateTime.UTCNow());
                strBinVal = strBinVal + "," + modUpgradeHelper.AppendPrivilegeGroup(oContext, "ModifyOwnedWorkflows", "Modify Owned Workflows", "1", "1", modDateTime.UTCNow());
                strBinVal = strBinVal + "," + modUpgradeHelper.AppendPrivilegeGroup(oContext, "ModifyAllWorkflows", "Modify All Workflows", "1", "1", modDateTime.UTCNow());
                strBinVal = strBinVal + "," + modUpgradeHelper.AppendPrivilegeGroup(oContext, "DeleteOwnedWorkflows", "Delete Owned Workflows", "1", "1", modDateTime.UTCNow());
                strBinVal = strBinVal + "," + modUpgradeHelper.AppendPrivilegeGroup(oContext, "DeleteAllWorkflows", "Delete All Workflows", "1", "1", modDateTime.UTCNow());
                StrPrivLevel = modUpgradeHelper.AppendPrivilegeGroup(oContext, "Route", "Initiate workflow", "511", "65536", modDateTime.UTCNow());
                strBinVal = strBinVal + "," + modUpgradeHelper.AppendPrivilegeGroup(oContext, "ChangeEncryptionSettings", "Change Encryption Settings", "1", "1", modDateTime.UTCNow());
                strBinVal = strBinVal + "," + modUpgradeHelper.AppendPrivilegeGroup(oContext, "ChangePolicySettings", "Change Policy Settings", "1", "1", modDateTime.UTCNow());

                strBinVal = strBinVal + "," + modUpgradeHelper.AppendPrivilegeGroup(oContext, "MonitorAllWorkflows", "Monitor All Workflows", "1", "1", modDateTime.UTCNow());
                strBinVal = strBinVal + "," + modUpgradeHelper.AppendPrivilegeGroup(oContext, "MonitorOwnedWorkflows", "Monitor Owned Workflows", "1", "1", modDateTime.UTCNow());


                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|APPEND TO PRIVILEGE TABLE: 'ManageOwnedWorkflows','ManageAllWorkflows','CreateWorkflows','ModifyOwnedWorkflows','ModifyAllWorkflows','DeleteOwnedWorkflows','DeleteAllWorkflows','ChangeEncryptionSettings','ChangePolicySettings','ManageAllWorkflows','ManageOwnedWorkflows'");
                strPrivilegeID1 = modUpgradeHelper.AppendPrivileges(oContext, strBinVal, "NULL", modDateTime.UTCNow());


                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|APPEND TO ROLE PRIVILEGE TABLE: To Each Role set the 'ManageOwnedWorkflows','ManageAllWorkflows','CreateWorkflows','ModifyOwnedWorkflows','ModifyAllWorkflows','DeleteOwnedWorkflows','DeleteAllWorkflows','ChangeEncryptionSettings','ChangePolicySettings','ManageAllWorkflows','ManageOwnedWorkflows'");
                oQuery.SQL = " SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.IsSystemDefined FROM tblRoles ";
                oDataTable = oContext.Execute(oQuery);
                if (oDataTable != null)
                {
                    if (oDataTable.Rows.Count > 0)
                    {

                        foreach (DataRow oRow in oDataTable.Rows)
                        {

                            if (Convert.ToBoolean(oRow["IsSystemDefined"]))
                            {
                                switch (Convert.ToInt32(oRow["RoleID"]))
                                {
                                    case 1:
                                    //for Administrative Role
                                    case 2:
                                        //for Document Administrator Role
                                        strRolePrivilege = (70).ToString() + "," +
                                                        (70).ToString() + "," +
                                                        (70).ToString() + "," +
                                                        (70).ToString() + "," +
                                                            (70).ToString() + "," +
                                                            (70).ToString() + "," +
                                                            (70).ToString() + "," +
                                                            (70).ToString() + "," +
                                                            (70).ToString() + "," +
                                                            (70).ToString() + "," +
                                                            (70).ToString();
                                        break;
                                    case 5:
                                    //for User Administrator Role
                                    case 6:
                                    //for System Administrator Role
                                    case 7:
                                        //for Document Coordinator Role
                                        strRolePrivilege = (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString();
                                        break;
                                    //for Records Manager Role
                                    case 4:                                   
                                        strRolePrivilege = (70).ToString() + "," +
                                                             (70).ToString() + "," +
                                                             (70).ToString() + "," +
                                                             (70).ToString() + "," +
                                                             (70).ToString() + "," +
                                                             (70).ToString() + "," +
                                                             (70).ToString() + ","+
                                                             (0).ToString() + "," +
                                                             (0).ToString() + "," +
                                                             (0).ToString() + "," +
                                                             (70).ToString() ;
                                        break;
                                    //for Document Access Role 
                                    default:
                                        strRolePrivilege = (70).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (70).ToString() + "," +
                                                        (70).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (70).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (0).ToString() + "," +
                                                        (70).ToString();
                                        break;
                                }


                            }
                            else
                            {
                                strRolePrivilege = (70).ToString() + "," +
                                                    (0).ToString() + "," +
                                                    (70).ToString() + "," +
                                                    (70).ToString() + "," +
                                                    (0).ToString() + "," +
                                                    (70).ToString() + "," +
                                                    (0).ToString() + "," +
                                                    (0).ToString() + "," +
                                                    (0).ToString() + "," +
                                                    (0).ToString() + "," +
                                                    (70).ToString();
                            }
                            modUpgradeHelper.AppendRolePrivileges(oContext, strPrivilegeID1, Convert.ToString(oRow["RoleID"]), strRolePrivilege, modDateTime.UTCNow());
                        }
                    }
                }



                oQuery.SQL = " SELECT SecureEntityID FROM tblSecureEntity "
                            + " WHERE EntityTypeCode = " + (2).ToString()
                            + " OR EntityTypeCode = " + (-2).ToString()
                            + " OR (EntityTypeCode >= " + (1000).ToString()
                            + " AND EntityTypeCode < " + (2000).ToString()
                            + ")";
                poUserList = oContext.Execute(oQuery);
                if (poUserList != null)
                {
                    lngSecureEntityID = 0;
                    if (poUserList.Rows.Count > 0)
                    {
                        foreach (DataRow oRow in poUserList.Rows)
                        {
                            lngSecureEntityID = Convert.ToInt32(oRow["SecureEntityID"]);

                            strPrivilegeID1 = modUpgradeHelper.AppendPrivileges(oContext, StrPrivLevel, Convert.ToString(lngSecureEntityID), modDateTime.UTCNow());

                            if (oDataTable != null)
                            {
                                if (oDataTable.Rows.Count > 0)
                                {
                                    foreach (DataRow oRow1 in oDataTable.Rows)
                                    {
                                        switch (Convert.ToInt32(oRow1["RoleID"]))
                                        {
                                            case 1:
                                                //for Administrative Role
                                                strPrivilegeID = (70).ToString();
                                                break;
                                            case 2:
                                            //for Document Administrator Role
                                            case 5:
                                            //for User Administrator Role
                                            case 6:
                                            //for System Administrator Role
                                            case 7:
                                                //for Document Coordinator Role
                                                strPrivilegeID = (0).ToString();
                                                break;
                                            //for Records Manager Role
                                            case 3:
                                                strPrivilegeID = (30).ToString();
                                                break;
                                            //for Document Access Role
                                            default:
                                                strPrivilegeID = (60).ToString();
                                                break;
                                        }

                                        modUpgradeHelper.AppendRolePrivileges(oContext, strPrivilegeID1, Convert.ToString(oRow1["RoleID"]), strPrivilegeID, modDateTime.UTCNow());
                                    }
                                }
                            }
                        }
                    }
                }

                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, "UpgradeMasterDB|UPDATE 'tblReplicationLog' table for Data DB syncronization");
                modAuditTrail.UpdateReplicationLog(oContext, 
                                        (int)PrivilegeEntityTypeEnum.petReports, 
                                        (0).ToString(),
                                        (int)EnumReplicationOperation.erpooInsert,
                                        modDateTime.UTCNow(),0);



                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, string.Format("UpgradeMasterDB|UPDATE DB Version: {0}", SDK_MASTER_DB_VERSION_4007));
                UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4007.ToString());
                oContext.EndTrans();

                strMasterDBVersion = SDK_MASTER_DB_VERSION_4007.ToString();
                modGeneral.Log(LogHelper.LogType.INFORMATION, null, null, string.Format("UpgradeMasterDB|Upgrading Master DB to {0} - END", SDK_MASTER_DB_VERSION_4007));
            }
            else
            {
                UpdateMasterDBVersion(poDB, strUpgradedMasterDBVersion);
                strMasterDBVersion = strUpgradedMasterDBVersion;
            }
            return strMasterDBVersion;
        }

        private string UpgradeMasterDBTo4006(CUnregisteredDB poDB)
        {
            string strMasterDBVersion = string.Empty;
            IPersistContext oContext = null;
            DataTable oDataTable = null;
            DataTable poUserList = null;
            DateTime dtCurrentTime = DateTime.FromOADate(0);
            string strUpgradedMasterDBVersion = string.Empty;
            string strPrivilegeID = string.Empty;
            string strSecureEntityID = string.Empty;
            string strRolePrivilege = string.Empty;

            if (Convert.ToInt32(poDB.MasterDBVersion) < SDK_MASTER_DB_VERSION_4005)
            {
                strUpgradedMasterDBVersion = UpgradeMasterDBTo4005(poDB);
            }
            else
            {
                strUpgradedMasterDBVersion = poDB.MasterDBVersion;
            }
            if (Convert.ToInt32(strUpgradedMasterDBVersion) == SDK_MASTER_DB_VERSION_4005)
            {
                oContext = poDB;
                oContext.BeginTrans();
                CPassThroughQuery oQuery = new CPassThroughQuery();
                dtCurrentTime = modDateTime.UTCNow();

                strSecureEntityID = modUpgradeHelper.AppendSecureEntity(oContext, (-2).ToString(), "Draft", "", true, dtCurrentTime);


                strRolePrivilege = (36).ToString() + "," +
                    (37).ToString() + "," +
                    (38).ToString() + "," +
                    (39).ToString();

                strRolePrivilege = strRolePrivilege + "," +
                    (40).ToString() + "," +
                    (41).ToString() + "," +
                    (42).ToString();

                strRolePrivilege = strRolePrivilege + "," +
                    (43).ToString() + "," +
                    (44).ToString() + "," +
                    (45).ToString();

                strRolePrivilege = strRolePrivilege + "," +
                    (46).ToString() + "," +
                    (47).ToString() + "," +
                    (48).ToString();

                strRolePrivilege = strRolePrivilege + "," +
                    (49).ToString() + "," +
                    (50).ToString() + "," +
                    (53).ToString();

                strPrivilegeID = modUpgradeHelper.AppendPrivileges(oContext, strRolePrivilege, strSecureEntityID, dtCurrentTime);

                //Copy the privileges from Live documents to Draft :
                oQuery.SQL = " SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.IsSystemDefined FROM tblRoles ";
                oDataTable = oContext.Execute(oQuery);
                if (oDataTable != null)
                {
                    if (oDataTable.Rows.Count > 0)
                    {
                        foreach (DataRow oRow in oDataTable.Rows)
                        {
                            oQuery.SQL = " SELECT tblRoles.RoleID, tblPrivileges.PrivilegeGroupID,tblRolePrivilegeLink.PrivilegeLevel "
                                            + "  FROM (tblRoles INNER JOIN tblRolePrivilegeLink ON (tblRoles.RoleID = tblRolePrivilegeLink.RoleID)) INNER JOIN tblPrivileges ON (tblRolePrivilegeLink.PrivilegeID = tblPrivileges.PrivilegeID) "
                                            + " WHERE tblPrivileges.SecureEntityID = 1 AND tblRoles.RoleID = " + Convert.ToString(oRow["RoleID"])
                                            + " GROUP BY tblRoles.RoleID, tblPrivileges.PrivilegeGroupID, tblRolePrivilegeLink.PrivilegeLevel";
                            poUserList = oContext.Execute(oQuery);
                            if (poUserList != null)
                            {
                                if (poUserList.Rows.Count > 0)
                                {
                                    strRolePrivilege = string.Empty;
                                    foreach (DataRow oRow1 in poUserList.Rows)
                                    {
                                        strRolePrivilege = strRolePrivilege + "," + Convert.ToString(oRow1["PrivilegeLevel"]);
                                    }
                                    strRolePrivilege = strRolePrivilege.Substring(1);

                                }
                            }

                            modUpgradeHelper.AppendRolePrivileges(oContext, strPrivilegeID, Convert.ToString(oRow["RoleID"]), strRolePrivilege, modDateTime.UTCNow());
                        }
                    }
                }
                modAuditTrail.UpdateReplicationLog(oContext,
                                        (int)PrivilegeEntityTypeEnum.petReports,
                                        (0).ToString(),
                                        (int)EnumReplicationOperation.erpooInsert,
                                        modDateTime.UTCNow(), 0);



                UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4006.ToString());
                oContext.EndTrans();
                strMasterDBVersion = SDK_MASTER_DB_VERSION_4006.ToString();
            }
            else
            {
                UpdateMasterDBVersion(poDB, strUpgradedMasterDBVersion);
                strMasterDBVersion = strUpgradedMasterDBVersion;
            }
            return strMasterDBVersion;
        }
        

        #endregion

        #region For Version 4.00.04

        private string UpgradeMasterDBTo4005(CUnregisteredDB poDB)
        {
            CFieldInfoArg oFieldInfo = null;
            string strMasterDBVersion = string.Empty;
            DateTime dtCurrentTime = DateTime.FromOADate(0);
            string strUpgradedMasterDBVersion = string.Empty;
            if (Convert.ToInt32(poDB.MasterDBVersion) < SDK_MASTER_DB_VERSION_4004)
            {
                strUpgradedMasterDBVersion = UpgradeMasterDBTo4004(poDB);
            }
            else
            {
                strUpgradedMasterDBVersion = poDB.MasterDBVersion;
            }
            if (Convert.ToInt32(strUpgradedMasterDBVersion) == SDK_MASTER_DB_VERSION_4004)
            {
                IPersistContext oContext = poDB;
                oContext.BeginTrans();
                CPassThroughQuery oQuery = new CPassThroughQuery();
                dtCurrentTime = modDateTime.UTCNow();
                if (!modDBSchemaHelper.FieldExist("tblLogonSession", "SessionPointer", oContext))
                {
                    oFieldInfo = new CFieldInfoArg();
                    oFieldInfo.TableName = "tblLogonSession";
                    oFieldInfo.FieldName = "SessionPointer";
                    oFieldInfo.FieldType = DBMainFieldTypeEnum.dftText;
                    oFieldInfo.FieldSize = 32;
                    oFieldInfo.Attributes = 0;
                    oContext.Adaptor().ExecuteStoredProcedure(oContext, (int)DBSPTypeEnums.APPENDFIELDWITHTYPE, this, oFieldInfo);
                }
                if (!modDBSchemaHelper.FieldExist("tblLogonSession", "ActivationCount", oContext))
                {
                    oFieldInfo = new CFieldInfoArg();
                    oFieldInfo.TableName = "tblLogonSession";
                    oFieldInfo.FieldName = "ActivationCount";
                    oFieldInfo.FieldType = DBMainFieldTypeEnum.dftInteger;
                    oFieldInfo.Attributes = 0;
                    oContext.Adaptor().ExecuteStoredProcedure(oContext, (int)DBSPTypeEnums.APPENDFIELDWITHTYPE, this, oFieldInfo);
                }

                modUpgradeHelper.UpgradeMasterDB_4005(oContext);

                UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4005.ToString());
                oContext.EndTrans();
                strMasterDBVersion = SDK_MASTER_DB_VERSION_4005.ToString();
            }
            else
            {
                UpdateMasterDBVersion(poDB, strUpgradedMasterDBVersion);
                strMasterDBVersion = strUpgradedMasterDBVersion;
            }
            return strMasterDBVersion;
        }
        #endregion

        #region For Version 4.00.03

        private string UpgradeMasterDBTo4004(CUnregisteredDB poDB)
        {
            string strMasterDBVersion = string.Empty;
            DateTime dtCurrentTime = DateTime.FromOADate(0);
            string strUpgradedMasterDBVersion = string.Empty;
            if (Convert.ToInt32(poDB.MasterDBVersion) < SDK_MASTER_DB_VERSION_4003)
            {
                strUpgradedMasterDBVersion = UpgradeMasterDBTo4003(poDB);
            }
            else
            {
                strUpgradedMasterDBVersion = poDB.MasterDBVersion;
            }
            if (Convert.ToInt32(strUpgradedMasterDBVersion) == SDK_MASTER_DB_VERSION_4003)
            {
                IPersistContext oContext = poDB;
                oContext.BeginTrans();
                CPassThroughQuery oQuery = new CPassThroughQuery();
                dtCurrentTime = modDateTime.UTCNow();
                oQuery.SQL = " INSERT INTO tblPolicy (PolicyID,PolicyText,PolicyDescription,PoliCatID,PolicyType,PolicyDefaultValue,PolicyValue," + oContext.Adaptor().Box("MinValue") + "," + oContext.Adaptor().Box("MaxValue") + ",CreatedDate,ModifiedDate) VALUES (";
                oQuery.SQL = oQuery.SQL + "9," + oContext.Adaptor().DBStringW("Allow Remember Password and Auto Login", false, 255) + ","
                                        + oContext.Adaptor().DBStringW("Allow Remember Password and Auto Login", false, 255) + ",2,11,1,1,0,1,"
                                        + oContext.Adaptor().DBDateTime(dtCurrentTime) + ","
                                        + oContext.Adaptor().DBDateTime(dtCurrentTime) + ")";
                oContext.ExecuteNonQuery(oQuery);
                oQuery.SQL = " UPDATE tblKeyGen SET LastAllocatedKey = 9 WHERE EntityTypeCode = " + (int)EntityTypeEnum.Policy + " AND LastAllocatedKey = 8 ";
                oContext.ExecuteNonQuery(oQuery);

                oQuery.SQL = " UPDATE tblUsers SET UserPassword = ";
                oQuery.SQL = oQuery.SQL + oContext.Adaptor().DBStringW("<ENCRYPTED_SERVICE_USER_PASSWORD>", false, 255);
                oQuery.SQL = oQuery.SQL + ",ModifiedDate = " + oContext.Adaptor().DBDateTime(dtCurrentTime);
                oQuery.SQL = oQuery.SQL + " WHERE UserName = " + oContext.Adaptor().DBStringW("dmsservice", false, 255);
                oContext.ExecuteNonQuery(oQuery);
                modAuditTrail.UpdateReplicationLog(oContext, (int)EntityTypeEnum.User, (0).ToString(), (int)EnumReplicationOperation.erpooInit, dtCurrentTime, 0);

                UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4004.ToString());
                oContext.EndTrans();
                strMasterDBVersion = SDK_MASTER_DB_VERSION_4004.ToString();
            }
            else
            {
                UpdateMasterDBVersion(poDB, strUpgradedMasterDBVersion);
                strMasterDBVersion = strUpgradedMasterDBVersion;
            }
            return strMasterDBVersion;
        }
        #endregion
    }
}
