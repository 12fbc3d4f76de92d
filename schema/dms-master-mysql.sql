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

-- The DB list as a secure entity (EntityTypeCode 35, named 'Database' as the 4017 upgrade names it)
-- with its entity privileges (add 36, view 37, modify 38, delete 39, put on hold 73, reset hold 74),
-- which CDBManager looks up through the entity's UserPrivileges; role 1 holds each at 70.
INSERT IGNORE INTO tblSecureEntity (SecureEntityID,EntityTypeCode,EntityTypeCodeName,DBGUID,IsSystemDefined,CreatedDate,ModifiedDate) VALUES
(1,35,'Database',NULL,1,NOW(),NOW());
INSERT IGNORE INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) VALUES
(901,36,1,NOW(),NOW()),(902,37,1,NOW(),NOW()),(903,38,1,NOW(),NOW()),(904,39,1,NOW(),NOW()),(905,73,1,NOW(),NOW()),(906,74,1,NOW(),NOW());
INSERT IGNORE INTO tblRolePrivilegeLink (RolePrivilegeLinkID,RoleID,PrivilegeID,PrivilegeLevel,CreatedDate,ModifiedDate) VALUES
(901,1,901,70,NOW(),NOW()),(902,1,902,70,NOW(),NOW()),(903,1,903,70,NOW(),NOW()),(904,1,904,70,NOW(),NOW()),(905,1,905,70,NOW(),NOW()),(906,1,906,70,NOW(),NOW());

-- docP: documents (2), drafts (-2) and folders (3) as secure entities with their object privileges
-- (add .. set type 36-50, unlink 53, hold .. unmark record 73-79), which the document, folder, tag and
-- annotation managers read through the entity's UserPrivileges; role 1 holds each at 70.
INSERT IGNORE INTO tblSecureEntity (SecureEntityID,EntityTypeCode,EntityTypeCodeName,DBGUID,IsSystemDefined,CreatedDate,ModifiedDate) VALUES
(2,2,'Document',NULL,1,NOW(),NOW()),
(3,-2,'Draft',NULL,1,NOW(),NOW()),
(4,3,'Folder',NULL,1,NOW(),NOW());
INSERT IGNORE INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) VALUES
(911,36,2,NOW(),NOW()),(912,37,2,NOW(),NOW()),(913,38,2,NOW(),NOW()),(914,39,2,NOW(),NOW()),(915,40,2,NOW(),NOW()),(916,41,2,NOW(),NOW()),(917,42,2,NOW(),NOW()),(918,43,2,NOW(),NOW()),(919,44,2,NOW(),NOW()),(920,45,2,NOW(),NOW()),(921,46,2,NOW(),NOW()),(922,47,2,NOW(),NOW()),(923,48,2,NOW(),NOW()),(924,49,2,NOW(),NOW()),(925,50,2,NOW(),NOW()),(926,53,2,NOW(),NOW()),(927,73,2,NOW(),NOW()),(928,74,2,NOW(),NOW()),(929,75,2,NOW(),NOW()),(930,76,2,NOW(),NOW()),(931,77,2,NOW(),NOW()),(932,78,2,NOW(),NOW()),(933,79,2,NOW(),NOW()),(941,36,3,NOW(),NOW()),(942,37,3,NOW(),NOW()),(943,38,3,NOW(),NOW()),(944,39,3,NOW(),NOW()),(945,40,3,NOW(),NOW()),(946,41,3,NOW(),NOW()),(947,42,3,NOW(),NOW()),(948,43,3,NOW(),NOW()),(949,44,3,NOW(),NOW()),(950,45,3,NOW(),NOW()),(951,46,3,NOW(),NOW()),(952,47,3,NOW(),NOW()),(953,48,3,NOW(),NOW()),(954,49,3,NOW(),NOW()),(955,50,3,NOW(),NOW()),(956,53,3,NOW(),NOW()),(957,73,3,NOW(),NOW()),(958,74,3,NOW(),NOW()),(959,75,3,NOW(),NOW()),(960,76,3,NOW(),NOW()),(961,77,3,NOW(),NOW()),(962,78,3,NOW(),NOW()),(963,79,3,NOW(),NOW()),(971,36,4,NOW(),NOW()),(972,37,4,NOW(),NOW()),(973,38,4,NOW(),NOW()),(974,39,4,NOW(),NOW()),(975,40,4,NOW(),NOW()),(976,41,4,NOW(),NOW()),(977,42,4,NOW(),NOW()),(978,43,4,NOW(),NOW()),(979,44,4,NOW(),NOW()),(980,45,4,NOW(),NOW()),(981,46,4,NOW(),NOW()),(982,47,4,NOW(),NOW()),(983,48,4,NOW(),NOW()),(984,49,4,NOW(),NOW()),(985,50,4,NOW(),NOW()),(986,53,4,NOW(),NOW()),(987,73,4,NOW(),NOW()),(988,74,4,NOW(),NOW()),(989,75,4,NOW(),NOW()),(990,76,4,NOW(),NOW()),(991,77,4,NOW(),NOW()),(992,78,4,NOW(),NOW()),(993,79,4,NOW(),NOW());
INSERT IGNORE INTO tblRolePrivilegeLink (RolePrivilegeLinkID,RoleID,PrivilegeID,PrivilegeLevel,CreatedDate,ModifiedDate) VALUES
(911,1,911,70,NOW(),NOW()),(912,1,912,70,NOW(),NOW()),(913,1,913,70,NOW(),NOW()),(914,1,914,70,NOW(),NOW()),(915,1,915,70,NOW(),NOW()),(916,1,916,70,NOW(),NOW()),(917,1,917,70,NOW(),NOW()),(918,1,918,70,NOW(),NOW()),(919,1,919,70,NOW(),NOW()),(920,1,920,70,NOW(),NOW()),(921,1,921,70,NOW(),NOW()),(922,1,922,70,NOW(),NOW()),(923,1,923,70,NOW(),NOW()),(924,1,924,70,NOW(),NOW()),(925,1,925,70,NOW(),NOW()),(926,1,926,70,NOW(),NOW()),(927,1,927,70,NOW(),NOW()),(928,1,928,70,NOW(),NOW()),(929,1,929,70,NOW(),NOW()),(930,1,930,70,NOW(),NOW()),(931,1,931,70,NOW(),NOW()),(932,1,932,70,NOW(),NOW()),(933,1,933,70,NOW(),NOW()),(941,1,941,70,NOW(),NOW()),(942,1,942,70,NOW(),NOW()),(943,1,943,70,NOW(),NOW()),(944,1,944,70,NOW(),NOW()),(945,1,945,70,NOW(),NOW()),(946,1,946,70,NOW(),NOW()),(947,1,947,70,NOW(),NOW()),(948,1,948,70,NOW(),NOW()),(949,1,949,70,NOW(),NOW()),(950,1,950,70,NOW(),NOW()),(951,1,951,70,NOW(),NOW()),(952,1,952,70,NOW(),NOW()),(953,1,953,70,NOW(),NOW()),(954,1,954,70,NOW(),NOW()),(955,1,955,70,NOW(),NOW()),(956,1,956,70,NOW(),NOW()),(957,1,957,70,NOW(),NOW()),(958,1,958,70,NOW(),NOW()),(959,1,959,70,NOW(),NOW()),(960,1,960,70,NOW(),NOW()),(961,1,961,70,NOW(),NOW()),(962,1,962,70,NOW(),NOW()),(963,1,963,70,NOW(),NOW()),(971,1,971,70,NOW(),NOW()),(972,1,972,70,NOW(),NOW()),(973,1,973,70,NOW(),NOW()),(974,1,974,70,NOW(),NOW()),(975,1,975,70,NOW(),NOW()),(976,1,976,70,NOW(),NOW()),(977,1,977,70,NOW(),NOW()),(978,1,978,70,NOW(),NOW()),(979,1,979,70,NOW(),NOW()),(980,1,980,70,NOW(),NOW()),(981,1,981,70,NOW(),NOW()),(982,1,982,70,NOW(),NOW()),(983,1,983,70,NOW(),NOW()),(984,1,984,70,NOW(),NOW()),(985,1,985,70,NOW(),NOW()),(986,1,986,70,NOW(),NOW()),(987,1,987,70,NOW(),NOW()),(988,1,988,70,NOW(),NOW()),(989,1,989,70,NOW(),NOW()),(990,1,990,70,NOW(),NOW()),(991,1,991,70,NOW(),NOW()),(992,1,992,70,NOW(),NOW()),(993,1,993,70,NOW(),NOW());

-- admQ: the master DB's audit events (DBMask 1, as CAuditEvent writes through a CMasterDB and
-- CMasterDB.IsEventAudited asks for), the user/group/role events of CUserManager (CSecurityManager uses
-- 2015 for role privileges); none audited until configured (CAuditManager.SaveAuditEvent). Their labels
-- are the AuditEventEnum rows the audit trail view joins on.
INSERT IGNORE INTO tblAuditEvent (EventID,SchemaName,EventGroupMask,EntityID,IsAudited,DBMask,EventCode,DisplayName,EditMask,CustomEvent,CreatedDate,ModifiedDate) VALUES
(1,'group_add',1,34,0,1,2003,'Group added',0,0,NOW(),NOW()),
(2,'group_modify',2,34,0,1,2004,'Group modified',0,0,NOW(),NOW()),
(3,'group_deactivate',4,34,0,1,2005,'Group deactivated',0,0,NOW(),NOW()),
(4,'user_add',1,9,0,1,2006,'User added',0,0,NOW(),NOW()),
(5,'user_modify',2,9,0,1,2007,'User modified',0,0,NOW(),NOW()),
(6,'user_deactivate',4,9,0,1,2008,'User deactivated',0,0,NOW(),NOW()),
(7,'user_changepassword',2,9,0,1,2009,'Password changed',0,0,NOW(),NOW()),
(8,'role_add',1,40,0,1,2014,'Role added',0,0,NOW(),NOW()),
(9,'role_modify',2,40,0,1,2015,'Role modified',0,0,NOW(),NOW()),
(10,'role_delete',4,40,0,1,2016,'Role deleted',0,0,NOW(),NOW()),
(11,'user_setpassword',16,9,0,1,2017,'Password set',0,0,NOW(),NOW());
INSERT IGNORE INTO tblStringData (StringDataID,EnumTypeName,DataValue,DataLabel,Deleted,CreatedDate,ModifiedDate) VALUES
(201,'AuditEventEnum',2003,'Group added',0,NOW(),NOW()),
(202,'AuditEventEnum',2004,'Group modified',0,NOW(),NOW()),
(203,'AuditEventEnum',2005,'Group deactivated',0,NOW(),NOW()),
(204,'AuditEventEnum',2006,'User added',0,NOW(),NOW()),
(205,'AuditEventEnum',2007,'User modified',0,NOW(),NOW()),
(206,'AuditEventEnum',2008,'User deactivated',0,NOW(),NOW()),
(207,'AuditEventEnum',2009,'Password changed',0,NOW(),NOW()),
(208,'AuditEventEnum',2014,'Role added',0,NOW(),NOW()),
(209,'AuditEventEnum',2015,'Role modified',0,NOW(),NOW()),
(210,'AuditEventEnum',2016,'Role deleted',0,NOW(),NOW()),
(211,'AuditEventEnum',2017,'Password set',0,NOW(),NOW());
-- recR: record series as a secure core entity (CRecordSeries.Update/Delete read the user's level of privilege
-- group 38/39 on entity type code 62 before they write); role 1 at plOrganization.
INSERT IGNORE INTO tblSecureEntity (SecureEntityID,EntityTypeCode,EntityTypeCodeName,DBGUID,IsSystemDefined,CreatedDate,ModifiedDate) VALUES
(62,62,'Record Series',NULL,1,NOW(),NOW());
INSERT IGNORE INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) VALUES
(995,36,62,NOW(),NOW()),(996,37,62,NOW(),NOW()),(997,38,62,NOW(),NOW()),(998,39,62,NOW(),NOW());
INSERT IGNORE INTO tblRolePrivilegeLink (RolePrivilegeLinkID,RoleID,PrivilegeID,PrivilegeLevel,CreatedDate,ModifiedDate) VALUES
(995,1,995,70,NOW(),NOW()),(996,1,996,70,NOW(),NOW()),(997,1,997,70,NOW(),NOW()),(998,1,998,70,NOW(),NOW());
-- recR: saved queries (11) and reports (55) as secure core entities (CQueryListItem and the report list items
-- read the user's level of privilege group 38/39 on their type code before they update or delete); role 1 at
-- plOrganization.
INSERT IGNORE INTO tblSecureEntity (SecureEntityID,EntityTypeCode,EntityTypeCodeName,DBGUID,IsSystemDefined,CreatedDate,ModifiedDate) VALUES
(11,11,'Saved Query',NULL,1,NOW(),NOW()),(55,55,'Report',NULL,1,NOW(),NOW());
INSERT IGNORE INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) VALUES
(811,36,11,NOW(),NOW()),(812,37,11,NOW(),NOW()),(813,38,11,NOW(),NOW()),(814,39,11,NOW(),NOW()),
(855,36,55,NOW(),NOW()),(856,37,55,NOW(),NOW()),(857,38,55,NOW(),NOW()),(858,39,55,NOW(),NOW());
INSERT IGNORE INTO tblRolePrivilegeLink (RolePrivilegeLinkID,RoleID,PrivilegeID,PrivilegeLevel,CreatedDate,ModifiedDate) VALUES
(811,1,811,70,NOW(),NOW()),(812,1,812,70,NOW(),NOW()),(813,1,813,70,NOW(),NOW()),(814,1,814,70,NOW(),NOW()),
(855,1,855,70,NOW(),NOW()),(856,1,856,70,NOW(),NOW()),(857,1,857,70,NOW(),NOW()),(858,1,858,70,NOW(),NOW());
-- stamps (174) as a secure core entity (CStamp.Update/Delete read the user's level of privilege group 38/39 on
-- the stamp entity before they write; CAnnotationManager checks add, modify and delete on it); role 1 at plOrganization.
INSERT IGNORE INTO tblSecureEntity (SecureEntityID,EntityTypeCode,EntityTypeCodeName,DBGUID,IsSystemDefined,CreatedDate,ModifiedDate) VALUES
(174,174,'Stamp',NULL,1,NOW(),NOW());
INSERT IGNORE INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) VALUES
(871,36,174,NOW(),NOW()),(872,37,174,NOW(),NOW()),(873,38,174,NOW(),NOW()),(874,39,174,NOW(),NOW());
INSERT IGNORE INTO tblRolePrivilegeLink (RolePrivilegeLinkID,RoleID,PrivilegeID,PrivilegeLevel,CreatedDate,ModifiedDate) VALUES
(871,1,871,70,NOW(),NOW()),(872,1,872,70,NOW(),NOW()),(873,1,873,70,NOW(),NOW()),(874,1,874,70,NOW(),NOW());
-- document types and their drafts as secure entities. CEntity.UserPrivileges reads every document type's
-- privileges from the secure entity of code etDocType (2000) and every document type draft's from etDocTypeDraft (125),
-- with the same object privileges as documents (36-50, 53, 73-79); role 1 holds each at 70.
INSERT IGNORE INTO tblSecureEntity (SecureEntityID,EntityTypeCode,EntityTypeCodeName,DBGUID,IsSystemDefined,CreatedDate,ModifiedDate) VALUES
(5,2000,'Document Type',NULL,1,NOW(),NOW()),
(6,125,'Document Type - Draft',NULL,1,NOW(),NOW());
INSERT IGNORE INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) VALUES
(701,36,5,NOW(),NOW()),(702,37,5,NOW(),NOW()),(703,38,5,NOW(),NOW()),(704,39,5,NOW(),NOW()),(705,40,5,NOW(),NOW()),(706,41,5,NOW(),NOW()),(707,42,5,NOW(),NOW()),(708,43,5,NOW(),NOW()),(709,44,5,NOW(),NOW()),(710,45,5,NOW(),NOW()),(711,46,5,NOW(),NOW()),(712,47,5,NOW(),NOW()),(713,48,5,NOW(),NOW()),(714,49,5,NOW(),NOW()),(715,50,5,NOW(),NOW()),(716,53,5,NOW(),NOW()),(717,73,5,NOW(),NOW()),(718,74,5,NOW(),NOW()),(719,75,5,NOW(),NOW()),(720,76,5,NOW(),NOW()),(721,77,5,NOW(),NOW()),(722,78,5,NOW(),NOW()),(723,79,5,NOW(),NOW()),(731,36,6,NOW(),NOW()),(732,37,6,NOW(),NOW()),(733,38,6,NOW(),NOW()),(734,39,6,NOW(),NOW()),(735,40,6,NOW(),NOW()),(736,41,6,NOW(),NOW()),(737,42,6,NOW(),NOW()),(738,43,6,NOW(),NOW()),(739,44,6,NOW(),NOW()),(740,45,6,NOW(),NOW()),(741,46,6,NOW(),NOW()),(742,47,6,NOW(),NOW()),(743,48,6,NOW(),NOW()),(744,49,6,NOW(),NOW()),(745,50,6,NOW(),NOW()),(746,53,6,NOW(),NOW()),(747,73,6,NOW(),NOW()),(748,74,6,NOW(),NOW()),(749,75,6,NOW(),NOW()),(750,76,6,NOW(),NOW()),(751,77,6,NOW(),NOW()),(752,78,6,NOW(),NOW()),(753,79,6,NOW(),NOW());
INSERT IGNORE INTO tblRolePrivilegeLink (RolePrivilegeLinkID,RoleID,PrivilegeID,PrivilegeLevel,CreatedDate,ModifiedDate) VALUES
(701,1,701,70,NOW(),NOW()),(702,1,702,70,NOW(),NOW()),(703,1,703,70,NOW(),NOW()),(704,1,704,70,NOW(),NOW()),(705,1,705,70,NOW(),NOW()),(706,1,706,70,NOW(),NOW()),(707,1,707,70,NOW(),NOW()),(708,1,708,70,NOW(),NOW()),(709,1,709,70,NOW(),NOW()),(710,1,710,70,NOW(),NOW()),(711,1,711,70,NOW(),NOW()),(712,1,712,70,NOW(),NOW()),(713,1,713,70,NOW(),NOW()),(714,1,714,70,NOW(),NOW()),(715,1,715,70,NOW(),NOW()),(716,1,716,70,NOW(),NOW()),(717,1,717,70,NOW(),NOW()),(718,1,718,70,NOW(),NOW()),(719,1,719,70,NOW(),NOW()),(720,1,720,70,NOW(),NOW()),(721,1,721,70,NOW(),NOW()),(722,1,722,70,NOW(),NOW()),(723,1,723,70,NOW(),NOW()),(731,1,731,70,NOW(),NOW()),(732,1,732,70,NOW(),NOW()),(733,1,733,70,NOW(),NOW()),(734,1,734,70,NOW(),NOW()),(735,1,735,70,NOW(),NOW()),(736,1,736,70,NOW(),NOW()),(737,1,737,70,NOW(),NOW()),(738,1,738,70,NOW(),NOW()),(739,1,739,70,NOW(),NOW()),(740,1,740,70,NOW(),NOW()),(741,1,741,70,NOW(),NOW()),(742,1,742,70,NOW(),NOW()),(743,1,743,70,NOW(),NOW()),(744,1,744,70,NOW(),NOW()),(745,1,745,70,NOW(),NOW()),(746,1,746,70,NOW(),NOW()),(747,1,747,70,NOW(),NOW()),(748,1,748,70,NOW(),NOW()),(749,1,749,70,NOW(),NOW()),(750,1,750,70,NOW(),NOW()),(751,1,751,70,NOW(),NOW()),(752,1,752,70,NOW(),NOW()),(753,1,753,70,NOW(),NOW());
