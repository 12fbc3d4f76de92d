-- Seed rows of the DMS master DB (renrato_dms_master), after dms-tables-mysql.sql and
-- seed-common-mysql.sql. Idempotent (INSERT IGNORE).

-- tblRegistry: the version CAppSettings.CheckSecurityDBVersion / CMasterDB.CheckDBVersion demand
-- (MasterDBVersion, exactly 4017) and the master's GUID (key AssociateGUID = DBRegKeysEnum.dbrkDBGuid),
-- which every data DB names as its MasterDBGUID.
INSERT IGNORE INTO tblRegistry (RegistryItemID,RegistryKey,RegistryValue,UserID,CreatedDate,ModifiedDate) VALUES
(1,'MasterDBVersion','4017',0,NOW(),NOW()),
(2,'AssociateGUID','5F15D76B-DBCE-4A0A-9FCB-4A9542853FAF',0,NOW(),NOW());

-- Policies (PolicyEnum IDs, PolicyCategoryEnum categories). PolicyType is the DBFieldTypeEnum of
-- the value (4 integer, 10 yes/no). Values: no password age/length/attempt limits, application
-- authentication (UserAuthenticationModeEnum.uaApplication = 0), inactivity timeout 30 minutes.
-- Policy 9 as the 4003 master upgrade inserts it.
INSERT IGNORE INTO tblPoliCat (PoliCatID,PolicyName,CreatedDate,ModifiedDate) VALUES
(1,'Password',NOW(),NOW()),
(2,'Security',NOW(),NOW());
INSERT IGNORE INTO tblPolicy (PolicyID,PoliCatID,PolicyText,PolicyDescription,PolicyType,PolicyDefaultValue,PolicyValue,`MinValue`,`MaxValue`,CreatedDate,ModifiedDate) VALUES
(1,1,'Maximum password age','Days until a password expires (0: never)',4,'0','0',0,999,NOW(),NOW()),
(2,1,'Minimum password length','Minimum number of characters (0: no limit)',4,'0','0',0,255,NOW(),NOW()),
(3,2,'Maximum logon attempts','Failed logons before the account is locked (0: no limit)',4,'0','0',0,999,NOW(),NOW()),
(6,2,'Allow normal licence as view only','Yes/no',10,'0','0',NULL,NULL,NOW(),NOW()),
(7,2,'Authentication mode','0 application, 1 active directory, 2 mixed',4,'0','0',0,2,NOW(),NOW()),
(8,2,'Inactivity timeout','Minutes of inactivity before a session expires',4,'30','30',0,9999,NOW(),NOW()),
(9,2,'Allow Remember Password and Auto Login','Allow Remember Password and Auto Login',11,'1','1',0,1,NOW(),NOW()),
(10,1,'Password requires a number','Yes/no',10,'0','0',NULL,NULL,NOW(),NOW()),
(11,1,'Password requires an upper-case letter','Yes/no',10,'0','0',NULL,NULL,NOW(),NOW()),
(12,1,'Password requires a symbol','Yes/no',10,'0','0',NULL,NULL,NOW(),NOW()),
(13,1,'Password requires a letter','Yes/no',10,'0','0',NULL,NULL,NOW(),NOW()),
(14,1,'Maximum password length','Maximum number of characters (0: no limit)',4,'0','0',0,255,NOW(),NOW());

-- The registered data DB (CDBConnector reads these columns; DBType 2 = DBTypeEnum.dbMySQL, the
-- connection string is built from DBLocation/DBServerPort/DBName/DBUserName/DBPassword).
-- The host and the credentials are settings: install.sh writes DBLocation, DBUserName and DBPassword
-- (in the form modEncryptDecryptDocument.EncryptDocumentPassword gives) from DMS_DB_HOST,
-- DMS_DB_USER and DMS_DB_PASSWORD. DBGuid is the data DB's AssociateGUID.
INSERT IGNORE INTO tblDBList (DBListID,DisplayName,DBName,DBLocation,DBType,ConnectionType,DBUserName,DBPassword,DBServerPort,Description,CreatorID,OwnerID,OwningGroupID,PromptForPassword,DBGuid,AuthenticationMode,DBVersion,SecurityLabelID,SynchronizeWithMasterDB,LastSynchronizedOn,CreatedDate,ModifiedDate,ModifiedByUserID,DBAttributeMask,IsAssociated,OnHold) VALUES
(1,'renrato_dms_data','renrato_dms_data','127.0.0.1',2,0,'renrato',NULL,'3306','DMS data DB',1,1,1,0,'717AE0D1-B140-4AB8-98F4-623C3822406A',0,'3820',NULL,1,NOW(),NOW(),NOW(),1,0,0,0);
