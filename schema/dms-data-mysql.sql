-- Seed rows of the DMS data DB (renrato_dms_data), after dms-tables-mysql.sql and
-- seed-common-mysql.sql. Idempotent (INSERT IGNORE).

-- tblRegistry keys as CRegistry.GetDBKeyString names them: Version (CDB.CheckDBVersion demands
-- 3820), the DB's own GUID (AssociateGUID, = tblDBList.DBGuid in the master) and its master's
-- GUID (MasterDBGUID; a mismatch mounts the DB read-only), owner/owning group, and the feature
-- switches CDB.CacheDBRegistryInfo reads (1/0).
INSERT IGNORE INTO tblRegistry (RegistryItemID,RegistryKey,RegistryValue,UserID,CreatedDate,ModifiedDate) VALUES
(1,'Version','3820',0,NOW(),NOW()),
(2,'AssociateGUID','717AE0D1-B140-4AB8-98F4-623C3822406A',0,NOW(),NOW()),
(3,'MasterDBGUID','5F15D76B-DBCE-4A0A-9FCB-4A9542853FAF',0,NOW(),NOW()),
(4,'DQDOwnerID','1',0,NOW(),NOW()),
(5,'DQDOwningGroupID','1',0,NOW(),NOW()),
(6,'AuditEventsEnabled','0',0,NOW(),NOW()),
(7,'DocumentCheckInOutEnabled','1',0,NOW(),NOW()),
(8,'DocumentVersioningEnabled','1',0,NOW(),NOW()),
(9,'CreateNewVersionOnCheckIn','1',0,NOW(),NOW()),
(10,'DocumentEncryption','0',0,NOW(),NOW()),
(11,'EnableAutomaticDocumentEncryption','0',0,NOW(),NOW()),
(12,'FulltextSearchEnabled','0',0,NOW(),NOW()),
(13,'ExtractDocTextonCheckIn','0',0,NOW(),NOW()),
(14,'ExpiryDateEnabled','0',0,NOW(),NOW()),
(15,'RecycleBinEnabled','0',0,NOW(),NOW()),
(16,'SynchronizeWithMasterDB','1',0,NOW(),NOW());
