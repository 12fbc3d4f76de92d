-- DMS master/data DB tables (MySQL dialect), as the SQL of renvevex reads and writes them.
-- Loaded into both renrato_dms_master and renrato_dms_data (the data DB keeps copies of the
-- security tables, CDataDBCompact). Keys come from tblKeyGen (CAutoValueGenerator), so no
-- AUTO_INCREMENT. Yes/no columns are TINYINT (the adaptor writes 1/0).

CREATE TABLE IF NOT EXISTS `tblAddress` (
  `AddressID` INT NOT NULL,
  `AddressNumber` INT NULL,
  `City` VARCHAR(255) NULL,
  `Country` VARCHAR(255) NULL,
  `CreatedDate` DATETIME NULL,
  `Line1` VARCHAR(255) NULL,
  `Line2` VARCHAR(255) NULL,
  `Line3` VARCHAR(255) NULL,
  `ModifiedDate` DATETIME NULL,
  `State` INT NULL,
  `UserID` INT NULL,
  `ZipCode` INT NULL,
  PRIMARY KEY (`AddressID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblAnnotation` (
  `AnnotationID` INT NOT NULL,
  `AnnotatedText` LONGTEXT NULL,
  `AnnotationType` INT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `DocVersionID` INT NULL,
  `ImageFileIDMask` INT NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `OwnerID` INT NULL,
  `OwningGroupID` INT NULL,
  `PageNumber` INT NULL,
  `Properties` LONGTEXT NULL,
  `SecurityLabelID` INT NULL,
  `StampIDMask` INT NULL,
  `X` INT NULL,
  `Y` INT NULL,
  `Zorder` INT NULL,
  PRIMARY KEY (`AnnotationID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblAuditEvent` (
  `EventID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `CustomEvent` TINYINT NULL,
  `DBMask` INT NULL,
  `DisplayName` VARCHAR(255) NULL,
  `EditMask` VARCHAR(255) NULL,
  `EntityID` INT NULL,
  `EventCode` INT NULL,
  `EventGroupMask` INT NULL,
  `IsAudited` TINYINT NULL,
  `ModifiedDate` DATETIME NULL,
  `SchemaName` VARCHAR(255) NULL,
  PRIMARY KEY (`EventID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblAuditTrail` (
  `AuditTrailID` INT NOT NULL,
  `AppName` VARCHAR(255) NULL,
  `AppType` INT NULL,
  `Comment` TEXT NULL,
  `DBMask` INT NULL,
  `EntityObjectID` INT NULL,
  `EntityObjectMajorVersion` INT NULL,
  `EntityObjectMinorVersion` INT NULL,
  `EntityTypeCode` INT NULL,
  `EventCodeMask` INT NULL,
  `EventDate` DATETIME NULL,
  `EventGroupType` INT NULL,
  `EventResult` INT NULL,
  `UserAuditID` INT NULL,
  PRIMARY KEY (`AuditTrailID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblCalloutSubscription` (
  `CalloutSubscriptionID` INT NOT NULL,
  `Assembly` VARCHAR(255) NULL,
  `AssemblyType` INT NULL,
  `CalloutEvent` INT NULL,
  `ClassID` VARCHAR(255) NULL,
  `CreatedDate` DATETIME NULL,
  `DBGuid` VARCHAR(255) NULL,
  `EntityObjectID` INT NULL,
  `EntityType` INT NULL,
  `EntityTypeCode` INT NULL,
  `ErrorMode` INT NULL,
  `FilterXML` LONGTEXT NULL,
  `IsActive` TINYINT NULL,
  `IsSystemDefined` TINYINT NULL,
  `JobMetadataID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `Name` VARCHAR(255) NULL,
  PRIMARY KEY (`CalloutSubscriptionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblClientCache` (
  `CacheItemID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `ItemID` VARCHAR(255) NULL,
  `ItemKey` VARCHAR(255) NULL,
  `ItemType` VARCHAR(255) NULL,
  `ItemValue` LONGTEXT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`CacheItemID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblComment` (
  `CommentID` INT NOT NULL,
  `BaseEntityTypeCode` INT NULL,
  `Comment` TEXT NULL,
  `CommentBy` INT NULL,
  `CreatedDate` DATETIME NULL,
  `EntityObjectID` INT NULL,
  `EntityObjectIDName` VARCHAR(255) NULL,
  `EntityTypeCode` INT NULL,
  `MajorVersion` INT NULL,
  `MinorVersion` INT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`CommentID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblDBList` (
  `DBListID` INT NOT NULL,
  `AuthenticationMode` INT NULL,
  `ConnectionType` INT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `DBAttributeMask` INT NULL,
  `DBGuid` VARCHAR(255) NULL,
  `DBLocation` VARCHAR(255) NULL,
  `DBName` VARCHAR(255) NULL,
  `DBPassword` VARCHAR(255) NULL,
  `DBServerPort` VARCHAR(255) NULL,
  `DBType` INT NULL,
  `DBUserName` VARCHAR(255) NULL,
  `DBVersion` VARCHAR(255) NULL,
  `Description` TEXT NULL,
  `DisplayName` VARCHAR(255) NULL,
  `IsAssociated` TINYINT NULL,
  `LastSynchronizedOn` DATETIME NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `OnHold` TINYINT NULL,
  `OwnerID` INT NULL,
  `OwningGroupID` INT NULL,
  `PromptForPassword` TINYINT NULL,
  `SecurityLabelID` INT NULL,
  `SynchronizeWithMasterDB` TINYINT NULL,
  PRIMARY KEY (`DBListID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblDirectory` (
  `DirectoryID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `Depth` INT NULL,
  `DirectoryName` VARCHAR(255) NULL,
  `DirectoryPath` VARCHAR(255) NULL,
  `DirectoryTypeMask` INT NULL,
  `FileStoreID` INT NULL,
  `IsActiveDirectory` TINYINT NULL,
  `IsReadOnly` TINYINT NULL,
  `IsUploaded` TINYINT NULL,
  `ModifiedDate` DATETIME NULL,
  `ParentDirectoryID` INT NULL,
  `RootDirectoryID` INT NULL,
  PRIMARY KEY (`DirectoryID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblDocVersions` (
  `FileID` INT NOT NULL,
  `CheckSum` TEXT NULL,
  `CreatedDate` DATETIME NULL,
  `DirectoryID` INT NULL,
  `DocLastExtractedDate` DATETIME NULL,
  `DocTextExtracted` TINYINT NULL,
  `DocumentID` INT NULL,
  `DocumentText` LONGTEXT NULL,
  `EncryptionID` INT NULL,
  `FileAttributes` INT NULL,
  `FileCreatedDate` DATETIME NULL,
  `FileDisplayMask` INT NULL,
  `FileMajorVersion` INT NULL,
  `FileMinorVersion` INT NULL,
  `FileModifiedDate` DATETIME NULL,
  `FileName` VARCHAR(255) NULL,
  `FileSource` INT NULL,
  `FileStoreID` INT NULL,
  `FileType` VARCHAR(255) NULL,
  `IndexDocument` TINYINT NULL,
  `ModifiedDate` DATETIME NULL,
  `PageCount` INT NULL,
  `SizeInBytes` BIGINT NULL,
  `VersionComment` TEXT NULL,
  `VersionCreatorID` INT NULL,
  PRIMARY KEY (`FileID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblDocument` (
  `DocumentID` INT NOT NULL,
  `CheckedOutFileName` VARCHAR(255) NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `DocState` INT NULL,
  `DocTypeCode` INT NULL,
  `DocumentTitle` VARCHAR(255) NULL,
  `DraftOf` INT NULL,
  `ExpiryDate` DATETIME NULL,
  `InheritedMask` INT NULL,
  `IsInWorkflow` TINYINT NULL,
  `IsVital` TINYINT NULL,
  `ListOrder` INT NULL,
  `LockedOn` DATETIME NULL,
  `LockHolderUserID` INT NULL,
  `MajorVersion` INT NULL,
  `MarkForDeletion` INT NULL,
  `MinorVersion` INT NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `OnHold` TINYINT NULL,
  `OwnerID` INT NULL,
  `OwningGroupID` INT NULL,
  `ParentDataEntityObjectID` INT NULL,
  `ParentDataEntityObjectIDName` VARCHAR(255) NULL,
  `ParentDataEntityTypeCode` INT NULL,
  `RecordSeriesID` INT NULL,
  `SecurityLabelID` INT NULL,
  `Title` VARCHAR(255) NULL,
  `VersionsLimit` INT NULL,
  PRIMARY KEY (`DocumentID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblEncryption` (
  `EncryptionID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `EncryptionName` VARCHAR(255) NULL,
  `EncryptionType` INT NULL,
  `IsDefault` TINYINT NULL,
  `KeyPhrase` TEXT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`EncryptionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblEntity` (
  `EntityID` INT NOT NULL,
  `Alias` VARCHAR(255) NULL,
  `AssociatedEntityLinkMask` INT NULL,
  `CollectionName` VARCHAR(255) NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `DBMask` INT NULL,
  `Description` TEXT NULL,
  `EntityName` VARCHAR(255) NULL,
  `EntityType` INT NULL,
  `EntityTypeCode` INT NULL,
  `InheritsFrom` INT NULL,
  `IsAudited` TINYINT NULL,
  `IsChildEntity` TINYINT NULL,
  `IsCustomEntity` TINYINT NULL,
  `IsHidden` TINYINT NULL,
  `IsIntersect` TINYINT NULL,
  `IsLookupEntity` TINYINT NULL,
  `IsPKPlatformGenerated` TINYINT NULL,
  `IsReplicated` TINYINT NULL,
  `IsSecureEntity` TINYINT NULL,
  `IsVirtual` TINYINT NULL,
  `LinkedTo` INT NULL,
  `LogicalName` VARCHAR(255) NULL,
  `ModifiedDate` DATETIME NULL,
  `PublishState` INT NULL,
  `RetentionLabelID` INT NULL,
  `SchemaName` VARCHAR(255) NULL,
  PRIMARY KEY (`EntityID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblEntityLink` (
  `EntityLinkID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `LinkFromBaseETC` INT NULL,
  `LinkFromEntityObjectID` INT NULL,
  `LinkFromEntityObjectIDName` VARCHAR(255) NULL,
  `LinkFromEntityTypeCode` INT NULL,
  `LinkFromMajorVersion` INT NULL,
  `LinkFromMinorVersion` INT NULL,
  `LinkName` VARCHAR(255) NULL,
  `LinkToBaseETC` INT NULL,
  `LinkToEntityObjectID` INT NULL,
  `LinkToEntityObjectIDName` VARCHAR(255) NULL,
  `LinkToEntityTypeCode` INT NULL,
  `LinkToMajorVersion` INT NULL,
  `LinkToMinorVersion` INT NULL,
  `ListOrder` INT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`EntityLinkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblEntityMap` (
  `EntityMapID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `EntityID` INT NULL,
  `InheritedEntityID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`EntityMapID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblEntityProcessLink` (
  `ProcessEntityLinkID` INT NOT NULL,
  `BaseEntityTypeCode` INT NULL,
  `CreatedDate` DATETIME NULL,
  `EntityObjectID` INT NULL,
  `EntityObjectIDName` VARCHAR(255) NULL,
  `EntityTypecode` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `ProcessID` INT NULL,
  PRIMARY KEY (`ProcessEntityLinkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblEntityReminderLink` (
  `EntityReminderLinkID` INT NOT NULL,
  `BaseEntityTypeCode` INT NULL,
  `CreatedDate` DATETIME NULL,
  `DBGUID` VARCHAR(255) NULL,
  `DisplayMask` INT NULL,
  `EntityID` INT NULL,
  `EntityTypeCode` INT NULL,
  `IsAcknowledeged` TINYINT NULL,
  `ListOrder` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `Note` TEXT NULL,
  `ReminderDate` DATETIME NULL,
  `ReminderID` INT NULL,
  `TemplateIDMask` INT NULL,
  `UserID` INT NULL,
  PRIMARY KEY (`EntityReminderLinkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblEntityTagLink` (
  `EntityTagLinkID` INT NOT NULL,
  `BaseEntityTypeCode` INT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `EntityObjectID` INT NULL,
  `EntityObjectIDName` VARCHAR(255) NULL,
  `EntityTypeCode` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `TagID` INT NULL,
  PRIMARY KEY (`EntityTagLinkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblExtLabelAce` (
  `ExtLabelAceID` INT NOT NULL,
  `AceAccessTypeMask` INT NULL,
  `BaseEntityTypeCode` INT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `EntityObjectID` INT NULL,
  `EntityObjectIDName` VARCHAR(255) NULL,
  `EntityTypeCode` INT NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `PermissionBitMask` INT NULL,
  `PrincipalID` INT NULL,
  `PrincipalIDName` VARCHAR(255) NULL,
  `PrincipalType` INT NULL,
  PRIMARY KEY (`ExtLabelAceID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblExtraJoinCondition` (
  `ExtraJoinConditionID` INT NOT NULL,
  `ConditionOperator` INT NULL,
  `CreatedDate` DATETIME NULL,
  `FieldListID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `RelationshipID` INT NULL,
  `Value` VARCHAR(255) NULL,
  PRIMARY KEY (`ExtraJoinConditionID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblFieldGroup` (
  `FieldGroupID` INT NOT NULL,
  `Createddate` DATETIME NULL,
  `EntityID` INT NULL,
  `GroupName` VARCHAR(255) NULL,
  `ListOrder` INT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`FieldGroupID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblFieldGroupLink` (
  `FieldGroupLinkID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `FieldGroupID` INT NULL,
  `FieldListID` INT NULL,
  `Modifieddate` DATETIME NULL,
  PRIMARY KEY (`FieldGroupLinkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblFieldList` (
  `FieldListID` INT NOT NULL,
  `AllowEditAutoGen` TINYINT NULL,
  `AllowMultipleSelection` TINYINT NULL,
  `AllowNull` TINYINT NULL,
  `AttributeOf` INT NULL,
  `AutoGenerate` TINYINT NULL,
  `AutoGenerateConst` TINYINT NULL,
  `BooleanBitMask` VARCHAR(255) NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `DefaultBoolValue` TINYINT NULL,
  `DefaultDblValue` DOUBLE NULL,
  `DefaultTextValue` TEXT NULL,
  `DefaultValue` TEXT NULL,
  `Description` TEXT NULL,
  `DisplayMask` INT NULL,
  `EntityID` INT NULL,
  `FieldDataType` INT NULL,
  `FieldName` VARCHAR(255) NULL,
  `FieldPosition` INT NULL,
  `FieldSize` INT NULL,
  `FieldTypeMask` INT NULL,
  `FTSEnabled` TINYINT NULL,
  `HasListData` TINYINT NULL,
  `IsCustomField` TINYINT NULL,
  `IsEditable` TINYINT NULL,
  `IsFTSEnabled` TINYINT NULL,
  `IsHidden` TINYINT NULL,
  `IsIndexed` TINYINT NULL,
  `IsPrimaryKey` TINYINT NULL,
  `IsPrimaryNameField` TINYINT NULL,
  `IsReadOnly` TINYINT NULL,
  `IsRecommended` TINYINT NULL,
  `IsValidForQuery` TINYINT NULL,
  `IsVirtual` TINYINT NULL,
  `LastGeneratedValue` VARCHAR(255) NULL,
  `MaxValue` VARCHAR(255) NULL,
  `MinValue` VARCHAR(255) NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `OwnerID` INT NULL,
  `OwningGroupID` INT NULL,
  `PrecisionValue` DOUBLE NULL,
  `PublishState` INT NULL,
  `ReferencedEntityTypeCode` INT NULL,
  `SchemaName` VARCHAR(255) NULL,
  `Scope` INT NULL,
  `SecurityLabelID` INT NULL,
  `StepValue` INT NULL,
  `Template` TEXT NULL,
  `UniqueValues` TINYINT NULL,
  PRIMARY KEY (`FieldListID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblFileHeader` (
  `FileHeaderKey` VARCHAR(255) NOT NULL,
  `FileHeaderValue` TEXT NULL,
  `UserID` INT NULL,
  PRIMARY KEY (`FileHeaderKey`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblFileStore` (
  `FileStoreID` INT NOT NULL,
  `AutoCreateDirectoryTypeMask` INT NULL,
  `CreatedDate` DATETIME NULL,
  `DeviceLabel` VARCHAR(255) NULL,
  `DeviceType` VARCHAR(255) NULL,
  `FileStoreGUID` VARCHAR(255) NULL,
  `FileStoreName` VARCHAR(255) NULL,
  `FileStorePath` VARCHAR(255) NULL,
  `FileStoreTypeMask` INT NULL,
  `IsActive` TINYINT NULL,
  `IsAssociated` TINYINT NULL,
  `IsReadOnly` TINYINT NULL,
  `IsUploaded` TINYINT NULL,
  `ModifiedDate` DATETIME NULL,
  `PropertyBagXML` LONGTEXT NULL,
  `Protocol` INT NULL,
  `StorageLimit` BIGINT NULL,
  PRIMARY KEY (`FileStoreID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblFileTemplates` (
  `FileTemplateID` INT NOT NULL,
  `ClientAttributeMask` INT NULL,
  `CreatedDate` DATETIME NULL,
  `Data` LONGBLOB NULL,
  `FileType` VARCHAR(50) NULL,
  `ListOrder` INT NULL,
  `MimeType` VARCHAR(255) NULL,
  `ModifiedDate` DATETIME NULL,
  `TemplateName` VARCHAR(255) NULL,
  PRIMARY KEY (`FileTemplateID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblFolder` (
  `FolderID` INT NOT NULL,
  `ContentSecurityLabelID` INT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `FolderAttributes` INT NULL,
  `FolderDisplayMask` INT NULL,
  `FolderName` VARCHAR(255) NULL,
  `FolderParentID` INT NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `OwnerID` INT NULL,
  `OwningGroupID` INT NULL,
  `SecurityLabelID` INT NULL,
  PRIMARY KEY (`FolderID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblFolderDocLink` (
  `FolderDocLinkID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `DocumentID` INT NULL,
  `FolderID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`FolderDocLinkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblFolderMap` (
  `FolderMapID` INT NOT NULL,
  `AncestorFolderID` INT NULL,
  `CreatedDate` DATETIME NULL,
  `FolderID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`FolderMapID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblGroupMap` (
  `GroupMapID` INT NOT NULL,
  `AncestorGroupID` INT NULL,
  `CreatedDate` DATETIME NULL,
  `GroupID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`GroupMapID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblGroupUserLink` (
  `GroupUserLinkID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `GroupID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `PrimaryGroupLink` TINYINT NULL,
  `UserID` INT NULL,
  PRIMARY KEY (`GroupUserLinkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblGroups` (
  `GroupID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `Deactivated` TINYINT NULL,
  `GroupDescription` TEXT NULL,
  `GroupName` VARCHAR(255) NULL,
  `GroupParentID` INT NULL,
  `IsHidden` TINYINT NULL,
  `IsSystemDefined` TINYINT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`GroupID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblJobMetadata` (
  `JobMetadataID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `Description` TEXT NULL,
  `DispatureID` VARCHAR(255) NULL,
  `DispatureMetadataXML` LONGTEXT NULL,
  `DisplayName` VARCHAR(255) NULL,
  `JobID` VARCHAR(255) NULL,
  `JobMetadataXML` LONGTEXT NULL,
  `JobTypeMask` INT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`JobMetadataID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblJobQueue` (
  `JobQueueID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorType` INT NULL,
  `DBGuid` VARCHAR(255) NULL,
  `EndDate` DATETIME NULL,
  `FailureCount` INT NULL,
  `JobMetadataID` INT NULL,
  `JobParameterXML` LONGTEXT NULL,
  `JobState` INT NULL,
  `JobStateName` VARCHAR(255) NULL,
  `JobStatus` INT NULL,
  `JobType` INT NULL,
  `LastErrorDetails` TEXT NULL,
  `ModifiedDate` DATETIME NULL,
  `ObjectEntityID` INT NULL,
  `ObjectEntityIDName` VARCHAR(255) NULL,
  `ObjectEntityTypeCode` INT NULL,
  `Priority` INT NULL,
  `RetentionLabelID` INT NULL,
  `ScheduleIDMask` INT NULL,
  `StartDate` DATETIME NULL,
  PRIMARY KEY (`JobQueueID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblKeyGen` (
  `KeyGenID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `EntityTypeCode` INT NULL,
  `Increment` INT NULL,
  `LastAllocatedKey` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `Offset` INT NULL,
  `Seed` INT NULL,
  PRIMARY KEY (`KeyGenID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblListData` (
  `ListDataID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `FieldListID` INT NULL,
  `ListLabel` VARCHAR(255) NULL,
  `ListValue` VARCHAR(255) NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`ListDataID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblLogonSession` (
  `TicketID` VARCHAR(255) NOT NULL,
  `ActivationCount` INT NULL,
  `AppName` VARCHAR(255) NULL,
  `AppType` INT NULL,
  `LastAccessedDateTime` DATETIME NULL,
  `LicenseType` INT NULL,
  `LogonDateTime` DATETIME NULL,
  `MachineName` VARCHAR(255) NULL,
  `SessionPointer` VARCHAR(255) NULL,
  `UserID` INT NULL,
  PRIMARY KEY (`TicketID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblPoliCat` (
  `PoliCatID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `ModifiedDate` DATETIME NULL,
  `PolicyName` VARCHAR(255) NULL,
  PRIMARY KEY (`PoliCatID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblPolicy` (
  `PolicyID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `MaxValue` INT NULL,
  `MinValue` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `PoliCatID` INT NULL,
  `PolicyDefaultValue` VARCHAR(255) NULL,
  `PolicyDescription` TEXT NULL,
  `PolicyText` TEXT NULL,
  `PolicyType` INT NULL,
  `PolicyValue` VARCHAR(255) NULL,
  PRIMARY KEY (`PolicyID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblPrivilegeGroup` (
  `PrivilegeGroupID` INT NOT NULL,
  `AllowedPrivilegeLevelMask` INT NULL,
  `CreatedDate` DATETIME NULL,
  `Description` TEXT NULL,
  `ModifiedDate` DATETIME NULL,
  `Name` VARCHAR(255) NULL,
  `PrivilegeAccessBitMask` INT NULL,
  PRIMARY KEY (`PrivilegeGroupID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblPrivileges` (
  `PrivilegeID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `ModifiedDate` DATETIME NULL,
  `PrivilegeGroupID` INT NULL,
  `SecureEntityID` INT NULL,
  PRIMARY KEY (`PrivilegeID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblProcessLog` (
  `ProcessID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatedOn` DATETIME NULL,
  `FinishedOn` DATETIME NULL,
  `ModifiedDate` DATETIME NULL,
  `Priority` INT NULL,
  `ProcessDefID` INT NULL,
  `ProcessName` VARCHAR(255) NULL,
  `ScheduledEndTime` DATETIME NULL,
  `ScheduledStartTime` DATETIME NULL,
  `ScheduledTimeout` DATETIME NULL,
  `StartedByUserID` INT NULL,
  `StartedOn` DATETIME NULL,
  PRIMARY KEY (`ProcessID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblQueries` (
  `QueryID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `DisplayPosition` INT NULL,
  `EntityTypeCode` INT NULL,
  `IsDefault` TINYINT NULL,
  `IsParameterized` TINYINT NULL,
  `IsSystemDefined` TINYINT NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `OwnerID` INT NULL,
  `OwningGroupID` INT NULL,
  `QueryName` VARCHAR(255) NULL,
  `QueryXML` LONGTEXT NULL,
  `SecurityLabelID` INT NULL,
  PRIMARY KEY (`QueryID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblRecordSeries` (
  `RecordSeriesID` INT NOT NULL,
  `ArchivedOn` DATETIME NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `EntityTypeCode` INT NULL,
  `IsInWorkflow` TINYINT NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `Name` VARCHAR(255) NULL,
  `OwnerID` INT NULL,
  `OwningGroupID` INT NULL,
  `RetentionLabelID` INT NULL,
  `SecurityLabelID` INT NULL,
  `Status` INT NULL,
  PRIMARY KEY (`RecordSeriesID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblRegistry` (
  `RegistryItemID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `ModifiedDate` DATETIME NULL,
  `RegistryKey` VARCHAR(255) NULL,
  `RegistryValue` TEXT NULL,
  `UserID` INT NULL,
  PRIMARY KEY (`RegistryItemID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblRelationship` (
  `RelationshipID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `DisplayName` VARCHAR(255) NULL,
  `ModifiedDate` DATETIME NULL,
  `ReferencedAttributeID` INT NULL,
  `ReferencedEntityID` INT NULL,
  `ReferencingAttributeID` INT NULL,
  `ReferencingEntityID` INT NULL,
  `RelationshipMask` INT NULL,
  `RelationshipName` VARCHAR(255) NULL,
  `RelationshipType` INT NULL,
  PRIMARY KEY (`RelationshipID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblReminder` (
  `ReminderID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `DisplayMask` INT NULL,
  `IsAcknowledeged` TINYINT NULL,
  `ModifiedDate` DATETIME NULL,
  `Note` TEXT NULL,
  `ReminderDate` DATETIME NULL,
  `TemplateIDMask` INT NULL,
  `UserID` INT NULL,
  PRIMARY KEY (`ReminderID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblReplicationLog` (
  `ReplicationID` INT NOT NULL,
  `EditMask` INT NULL,
  `EntityID` INT NULL,
  `EntityTypeCode` INT NULL,
  `EventType` INT NULL,
  `LoggedOn` DATETIME NULL,
  `ReplicaID` INT NULL,
  PRIMARY KEY (`ReplicationID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblReports` (
  `ReportID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `DisplayPosition` INT NULL,
  `EntityTypeCode` INT NULL,
  `IsDefault` TINYINT NULL,
  `IsParameterized` TINYINT NULL,
  `IsSystemDefined` TINYINT NULL,
  `LayoutXML` LONGTEXT NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `OwnerID` INT NULL,
  `OwningGroupID` INT NULL,
  `QueryXML` LONGTEXT NULL,
  `ReportName` VARCHAR(255) NULL,
  `ReportType` INT NULL,
  `SecurityLabelID` INT NULL,
  PRIMARY KEY (`ReportID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblRetentionLabel` (
  `RetentionLabelID` INT NOT NULL,
  `ActivationCount` INT NULL,
  `ActivationLimit` INT NULL,
  `ArchiveInterval` INT NULL,
  `ArchiveIntervalType` INT NULL,
  `CalloutSubscriptionID` INT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `DBGuid` VARCHAR(255) NULL,
  `DeleteInterval` INT NULL,
  `DeleteIntervalType` INT NULL,
  `Description` TEXT NULL,
  `DisplayName` VARCHAR(255) NULL,
  `EntityType` INT NULL,
  `EntityTypeCode` INT NULL,
  `EntityTypeCodeName` VARCHAR(255) NULL,
  `IsPublished` TINYINT NULL,
  `IsSystemDefined` TINYINT NULL,
  `JobMetadataID` INT NULL,
  `LabelActivationDate` DATETIME NULL,
  `LabelExpiryDate` DATETIME NULL,
  `LabelExpiryType` INT NULL,
  `LabelScope` INT NULL,
  `MarkForDeletion` INT NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `OwnerID` INT NULL,
  `OwningGroupID` INT NULL,
  `PublishedDate` DATETIME NULL,
  `RetentionInterval` INT NULL,
  `RetentionIntervalType` INT NULL,
  `ScheduleID` INT NULL,
  `SecurityLabelID` INT NULL,
  `TriggerType` INT NULL,
  PRIMARY KEY (`RetentionLabelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblRolePrivilegeLink` (
  `RolePrivilegeLinkID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `ModifiedDate` DATETIME NULL,
  `PrivilegeID` INT NULL,
  `PrivilegeLevel` INT NULL,
  `RoleID` INT NULL,
  PRIMARY KEY (`RolePrivilegeLinkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblRoles` (
  `RoleID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `IsSystemDefined` TINYINT NULL,
  `ModifiedDate` DATETIME NULL,
  `RoleDescription` TEXT NULL,
  `RoleName` VARCHAR(255) NULL,
  PRIMARY KEY (`RoleID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblSchedule` (
  `ScheduleID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `DaysOfOccurence` INT NULL,
  `IsActive` TINYINT NULL,
  `IsSystemDefined` TINYINT NULL,
  `JobMetadataID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `Name` VARCHAR(255) NULL,
  `OccurenceInterval` INT NULL,
  `RepetationDuration` INT NULL,
  `RepetationEndTime` DATETIME NULL,
  `RepetationInterval` INT NULL,
  `RepetationIntervalType` INT NULL,
  `RepetationStartTime` DATETIME NULL,
  `ScheduleEndDate` DATETIME NULL,
  `ScheduleExpires` TINYINT NULL,
  `ScheduleStartDate` DATETIME NULL,
  `ScheduleType` INT NULL,
  PRIMARY KEY (`ScheduleID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblSecureEntity` (
  `SecureEntityID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `DBGUID` VARCHAR(255) NULL,
  `EntityTypeCode` INT NULL,
  `EntityTypeCodeName` VARCHAR(255) NULL,
  `IsSystemDefined` TINYINT NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`SecureEntityID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblSecurityLabel` (
  `SecurityLabelID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `Deactivated` TINYINT NULL,
  `Description` TEXT NULL,
  `IsSystemDefined` TINYINT NULL,
  `LabelTypeMask` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `Name` VARCHAR(255) NULL,
  PRIMARY KEY (`SecurityLabelID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblSecurityLabelAce` (
  `AceID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `ModifiedDate` DATETIME NULL,
  `PermissionBitMask` INT NULL,
  `PrincipalID` INT NULL,
  `PrincipalIDName` VARCHAR(255) NULL,
  `PrincipalType` INT NULL,
  `SecurityLabelID` INT NULL,
  PRIMARY KEY (`AceID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblSpecialGroups` (
  `SpecialGroupID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `Description` TEXT NULL,
  `ModifiedDate` DATETIME NULL,
  `SpecialGroupName` VARCHAR(255) NULL,
  PRIMARY KEY (`SpecialGroupID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblStamp` (
  `StampID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `CreatorID` INT NULL,
  `EditMask` INT NULL,
  `IsSystemDefined` TINYINT NULL,
  `ModifiedByUserID` INT NULL,
  `ModifiedDate` DATETIME NULL,
  `OwnerID` INT NULL,
  `OwningGroupID` INT NULL,
  `SDID` INT NULL,
  `SecurityLabelID` INT NULL,
  `StampLabel` VARCHAR(255) NULL,
  `StampTypeMask` INT NULL,
  PRIMARY KEY (`StampID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblStringData` (
  `StringDataID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `DataLabel` VARCHAR(255) NULL,
  `DataValue` INT NULL,
  `Deleted` TINYINT NULL,
  `EntityTypeCode` INT NULL,
  `EnumTypeName` VARCHAR(255) NULL,
  `FieldSchemaName` VARCHAR(255) NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`StringDataID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblSystemDirectory` (
  `FileID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `Data` LONGBLOB NULL,
  `FileName` VARCHAR(255) NULL,
  `MimeType` VARCHAR(255) NULL,
  `ModifiedDate` DATETIME NULL,
  PRIMARY KEY (`FileID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblTag` (
  `TagID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `ModifiedDate` DATETIME NULL,
  `TagName` VARCHAR(255) NULL,
  PRIMARY KEY (`TagID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblUserAudit` (
  `AuditID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `IsActive` TINYINT NULL,
  `ModifiedDate` DATETIME NULL,
  `UserFullName` VARCHAR(255) NULL,
  `UserID` INT NULL,
  PRIMARY KEY (`AuditID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblUserRoleLink` (
  `UserRoleLinkID` INT NOT NULL,
  `CreatedDate` DATETIME NULL,
  `ModifiedDate` DATETIME NULL,
  `RoleID` INT NULL,
  `UserID` INT NULL,
  PRIMARY KEY (`UserRoleLinkID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `tblUsers` (
  `UserID` INT NOT NULL,
  `AccessTypeMask` INT NULL,
  `AuthenticationMode` INT NULL,
  `CannotChangePassword` TINYINT NULL,
  `CreatedDate` DATETIME NULL,
  `Deactivated` TINYINT NULL,
  `DomainUserSID` VARCHAR(255) NULL,
  `EncryptionType` INT NULL,
  `ExtendedData` LONGTEXT NULL,
  `Fax` VARCHAR(255) NULL,
  `FirstName` VARCHAR(255) NULL,
  `IsLocked` TINYINT NULL,
  `IsSystemDefined` TINYINT NULL,
  `LastName` VARCHAR(255) NULL,
  `LogonAttempts` INT NULL,
  `MobileNumber` VARCHAR(255) NULL,
  `ModifiedDate` DATETIME NULL,
  `MustChangePassword` TINYINT NULL,
  `PasswordLastModified` DATETIME NULL,
  `PasswordNeverExpires` TINYINT NULL,
  `PhoneNumber` VARCHAR(255) NULL,
  `PrimaryGroupID` INT NULL,
  `Title` VARCHAR(255) NULL,
  `UserEmailID` VARCHAR(255) NULL,
  `UserFullName` VARCHAR(255) NULL,
  `UserName` VARCHAR(255) NULL,
  `UserPassword` VARCHAR(255) NULL,
  `UserType` INT NULL,
  PRIMARY KEY (`UserID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
