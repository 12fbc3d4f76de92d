-- Workflow tables of the MySQL data provider (wkfmysql): the tables and columns its SQL reads
-- and writes, in their plainest form. Loaded by install.sh into the workflow database (renrato_wkf);
-- safe to load again.

CREATE TABLE IF NOT EXISTS tblAIPropertyData (
    `AIPropertyID` INT NOT NULL,
    `FKActivityInstanceID` INT NULL,
    `PropertyName` VARCHAR(255) NULL,
    `Value` LONGTEXT NULL,
    `DataType` INT NULL,
    `Attributes` INT NULL,
    `Min` DOUBLE NULL,
    `Max` DOUBLE NULL,
    `LookupTypeCode` VARCHAR(255) NULL,
    `ListAttribute` VARCHAR(255) NULL,
    `Relevance` VARCHAR(255) NULL,
    `FKProcInstanceID` INT NULL,
    PRIMARY KEY (`AIPropertyID`)
);

CREATE TABLE IF NOT EXISTS tblActivities (
    `ActivityID` INT NOT NULL,
    `FKProcDefinitionID` INT NULL,
    `ActivityName` VARCHAR(255) NULL,
    `Description` LONGTEXT NULL,
    `ActivityType` INT NULL,
    `StartTime` INT NULL,
    `StartTimeUnit` INT NULL,
    `Duration` INT NULL,
    `DurationUnit` INT NULL,
    `Timeout` INT NULL,
    `TimeoutUnit` INT NULL,
    `Priority` INT NULL,
    `Subject` VARCHAR(255) NULL,
    `Message` LONGTEXT NULL,
    `ActivityProcDefID` VARCHAR(255) NULL,
    `ActivityTypeMask` INT NULL,
    `ClassID` VARCHAR(255) NULL,
    PRIMARY KEY (`ActivityID`)
);

CREATE TABLE IF NOT EXISTS tblActivityInstance (
    `FKActivityID` INT NULL,
    `DisplayName` VARCHAR(255) NULL,
    `ActivityNote` LONGTEXT NULL,
    `ExtendedAttributes` LONGTEXT NULL,
    `FinishedOn` DATETIME NULL,
    `CreatedOn` DATETIME NULL,
    `StartedOn` DATETIME NULL,
    `ActivityInstanceID` INT NOT NULL,
    `State` INT NULL,
    `ScheduledStartTime` DATETIME NULL,
    `ScheduledEndTime` DATETIME NULL,
    `ScheduledTimeout` DATETIME NULL,
    `FKProcInstanceID` INT NULL,
    `ActivityType` INT NULL,
    `Min` VARCHAR(255) NULL,
    `Max` VARCHAR(255) NULL,
    `Threshold` VARCHAR(255) NULL,
    `ActivityInstanceIndex` VARCHAR(255) NULL,
    `ActivityHandlerType` INT NULL,
    `Trigger` INT NULL,
    `ResourceSet` LONGTEXT NULL,
    `FKPathInstanceID` INT NULL,
    `FKSplitInstanceID` INT NULL,
    `FKThreadInstanceID` VARCHAR(255) NULL,
    `FKActivityProcDefID` VARCHAR(255) NULL,
    `Priority` INT NULL,
    PRIMARY KEY (`ActivityInstanceID`)
);

CREATE TABLE IF NOT EXISTS tblActivityInstanceData (
    `AIParameterID` INT NOT NULL,
    `TextValue` LONGTEXT NULL,
    `NumericValue` DOUBLE NULL,
    `Attributes` INT NULL,
    `FKActivityInstanceID` INT NULL,
    `ParameterName` VARCHAR(255) NULL,
    `DataType` INT NULL,
    `Min` DOUBLE NULL,
    `Max` DOUBLE NULL,
    `ParameterType` INT NULL,
    `TaskIndex` INT NULL,
    `LookupTypeCode` VARCHAR(255) NULL,
    `ListAttribute` VARCHAR(255) NULL,
    `Relevance` VARCHAR(255) NULL,
    `FKProcInstanceID` INT NULL,
    PRIMARY KEY (`AIParameterID`)
);

CREATE TABLE IF NOT EXISTS tblActivityParamBag (
    `FKActivityID` INT NULL,
    `ActivityParameterID` INT NOT NULL,
    `ParameterName` VARCHAR(255) NULL,
    `DisplayName` VARCHAR(255) NULL,
    `Value` LONGTEXT NULL,
    `DataType` INT NULL,
    `Attributes` INT NULL,
    `Min` DOUBLE NULL,
    `Max` DOUBLE NULL,
    `ParameterType` INT NULL,
    `ExtendedAttributes` LONGTEXT NULL,
    `CreatorType` INT NULL,
    `Mapping` VARCHAR(255) NULL,
    `relevance` VARCHAR(255) NULL,
    `LookupTypeCode` VARCHAR(255) NULL,
    `ListAttribute` VARCHAR(255) NULL,
    PRIMARY KEY (`ActivityParameterID`)
);

CREATE TABLE IF NOT EXISTS tblActivityPropertyBag (
    `ActivityPropertyID` INT NOT NULL,
    `FKActivityID` INT NULL,
    `PropertyName` VARCHAR(255) NULL,
    `DisplayName` VARCHAR(255) NULL,
    `PropertyDescription` LONGTEXT NULL,
    `Value` LONGTEXT NULL,
    `DataType` INT NULL,
    `Attributes` INT NULL,
    `Min` DOUBLE NULL,
    `Max` DOUBLE NULL,
    `ExtendedAttributes` LONGTEXT NULL,
    `CreatorType` INT NULL,
    `Mapping` VARCHAR(255) NULL,
    `relevance` VARCHAR(255) NULL,
    `LookupTypeCode` VARCHAR(255) NULL,
    `ListAttribute` VARCHAR(255) NULL,
    PRIMARY KEY (`ActivityPropertyID`)
);

CREATE TABLE IF NOT EXISTS tblAttachments (
    `AttachmentID` INT NOT NULL,
    `FKMessageID` INT NULL,
    `AttachmentNumber` INT NULL,
    `MimeType` VARCHAR(255) NULL,
    `FileName` VARCHAR(255) NULL,
    `Body` LONGTEXT NULL,
    PRIMARY KEY (`AttachmentID`)
);

CREATE TABLE IF NOT EXISTS tblClientCache (
    `CacheItemID` INT NOT NULL,
    `ItemType` VARCHAR(255) NULL,
    `ItemID` VARCHAR(255) NULL,
    `ItemKey` VARCHAR(255) NULL,
    `ItemValue` LONGTEXT NULL,
    `CreatedDate` DATETIME NULL,
    `ModifiedDate` DATETIME NULL,
    PRIMARY KEY (`CacheItemID`)
);

CREATE TABLE IF NOT EXISTS tblKeyGen (
    `LastAllocatedKey` INT NULL,
    `EntityTypeCode` INT NOT NULL,
    PRIMARY KEY (`EntityTypeCode`)
);

CREATE TABLE IF NOT EXISTS tblMessages (
    `MessageID` INT NOT NULL,
    `Subject` VARCHAR(255) NULL,
    `Message` LONGTEXT NULL,
    `SenderID` VARCHAR(255) NULL,
    `SenderType` VARCHAR(255) NULL,
    `SenderName` VARCHAR(255) NULL,
    `SenderEmailID` VARCHAR(255) NULL,
    `MessageType` INT NULL,
    `MessageToken` VARCHAR(255) NULL,
    `MessageDate` DATETIME NULL,
    `HasAttachments` INT NULL,
    `Direction` INT NULL,
    `Priority` INT NULL,
    `State` INT NULL,
    PRIMARY KEY (`MessageID`)
);

CREATE TABLE IF NOT EXISTS tblMsgReceipent (
    `PartyID` INT NOT NULL,
    `RecepientID` VARCHAR(255) NULL,
    `RecepientType` VARCHAR(255) NULL,
    `RecepientName` VARCHAR(255) NULL,
    `RecepientEmailID` VARCHAR(255) NULL,
    `FKMessageID` INT NULL,
    `DisplayMask` INT NULL,
    PRIMARY KEY (`PartyID`)
);

CREATE TABLE IF NOT EXISTS tblPIReleventData (
    `PIReleventDataID` INT NOT NULL,
    `FKProcInstanceID` INT NULL,
    `ParameterName` VARCHAR(255) NULL,
    `TextValue` LONGTEXT NULL,
    `DataType` INT NULL,
    `Attributes` INT NULL,
    `Min` DOUBLE NULL,
    `Max` DOUBLE NULL,
    `ParameterType` INT NULL,
    `NumericValue` DOUBLE NULL,
    `EntityID` INT NULL,
    `EntityType` INT NULL,
    `TaskIndex` INT NULL,
    `ResourceID` VARCHAR(255) NULL,
    `ResourceType` VARCHAR(255) NULL,
    `ResourceName` VARCHAR(255) NULL,
    `LookupTypeCode` VARCHAR(255) NULL,
    `ListAttribute` VARCHAR(255) NULL,
    `Relevance` VARCHAR(255) NULL,
    PRIMARY KEY (`PIReleventDataID`)
);

CREATE TABLE IF NOT EXISTS tblProcInstanceData (
    `ParameterName` VARCHAR(255) NULL,
    `TextValue` LONGTEXT NULL,
    `DataType` INT NULL,
    `Attributes` INT NULL,
    `Min` DOUBLE NULL,
    `Max` DOUBLE NULL,
    `ParameterType` INT NULL,
    `NumericValue` DOUBLE NULL,
    `FKProcInstanceID` INT NULL,
    `ProcInstanceDataID` INT NOT NULL,
    `LookupTypeCode` VARCHAR(255) NULL,
    `ListAttribute` VARCHAR(255) NULL,
    `Relevance` VARCHAR(255) NULL,
    PRIMARY KEY (`ProcInstanceDataID`)
);

CREATE TABLE IF NOT EXISTS tblProcPathInstance (
    `State` INT NULL,
    `FKSplitInstanceID` INT NULL,
    `PathID` INT NOT NULL,
    `FKProcInstanceID` INT NULL,
    PRIMARY KEY (`PathID`)
);

CREATE TABLE IF NOT EXISTS tblProcSplitInstance (
    `SplitInstanceID` INT NOT NULL,
    `ParentID` INT NULL,
    `FKThreadInstanceID` VARCHAR(255) NULL,
    `FKPathInstanceID` INT NULL,
    `FKProcInstanceID` INT NULL,
    `State` INT NULL,
    `SplitType` INT NULL,
    PRIMARY KEY (`SplitInstanceID`)
);

CREATE TABLE IF NOT EXISTS tblProcThreadInstance (
    `ThreadID` VARCHAR(255) NOT NULL,
    `FKProcInstanceID` INT NULL,
    `State` INT NULL,
    PRIMARY KEY (`ThreadID`)
);

CREATE TABLE IF NOT EXISTS tblProcessDef (
    `ProcessDefID` INT NOT NULL,
    `ProcDefName` VARCHAR(255) NULL,
    `ProcdefDescription` LONGTEXT NULL,
    `AccessLevel` INT NULL,
    `CreatedDate` DATETIME NULL,
    `ModifiedDate` DATETIME NULL,
    `CreatorName` VARCHAR(255) NULL,
    `CreatorID` VARCHAR(255) NULL,
    `CreatorType` VARCHAR(255) NULL,
    `Priority` INT NULL,
    `State` INT NULL,
    `ProcDefTypeMask` INT NULL,
    `Trigger` INT NULL,
    `ProcModifiedByUserName` VARCHAR(255) NULL,
    `ProcModifiedByUserID` VARCHAR(255) NULL,
    `Duration` INT NULL,
    `DurationUnit` INT NULL,
    `ExcludeNonWorkingHours` INT NULL,
    `ACLID` INT NULL,
    `MajorVersion` INT NULL,
    `MinorVersion` INT NULL,
    `Layout` LONGTEXT NULL,
    `ProcModifiedByUserType` VARCHAR(255) NULL,
    `Timeout` INT NULL,
    `TimeoutUnit` INT NULL,
    PRIMARY KEY (`ProcessDefID`)
);

CREATE TABLE IF NOT EXISTS tblProcessInstance (
    `ProcInstanceID` INT NOT NULL,
    `FinishedOn` DATETIME NULL,
    `CreatedOn` DATETIME NULL,
    `StartedOn` DATETIME NULL,
    `ScheduledStartTime` DATETIME NULL,
    `ScheduledEndTime` DATETIME NULL,
    `ScheduledTimeout` DATETIME NULL,
    `State` INT NULL,
    `Priority` INT NULL,
    `Note` LONGTEXT NULL,
    `ProcInstanceName` VARCHAR(255) NULL,
    `CreatorID` VARCHAR(255) NULL,
    `CreatorType` VARCHAR(255) NULL,
    `CreatorName` VARCHAR(255) NULL,
    `GUID` VARCHAR(255) NULL,
    `TreeID` VARCHAR(255) NULL,
    `FKProcDefID` INT NULL,
    `FKParentProcInstanceID` INT NULL,
    PRIMARY KEY (`ProcInstanceID`)
);

CREATE TABLE IF NOT EXISTS tblProcessParams (
    `ParameterID` INT NOT NULL,
    `FKProcDefID` INT NULL,
    `ParameterName` VARCHAR(255) NULL,
    `DisplayName` VARCHAR(255) NULL,
    `DataType` INT NULL,
    `DefaultValue` LONGTEXT NULL,
    `Attributes` INT NULL,
    `ParameterType` INT NULL,
    `Min` DOUBLE NULL,
    `Max` DOUBLE NULL,
    `CreatorType` INT NULL,
    `ExtendedAttributes` LONGTEXT NULL,
    `Relevance` VARCHAR(255) NULL,
    `LookupTypeCode` VARCHAR(255) NULL,
    `ListAttribute` VARCHAR(255) NULL,
    PRIMARY KEY (`ParameterID`)
);

CREATE TABLE IF NOT EXISTS tblSwitches (
    `FKProcDefinitionID` INT NULL,
    `SwitchID` INT NOT NULL,
    `SwitchType` INT NULL,
    `DisplayName` VARCHAR(255) NULL,
    `SwitchProcDefID` VARCHAR(255) NULL,
    PRIMARY KEY (`SwitchID`)
);

CREATE TABLE IF NOT EXISTS tblTransitions (
    `FKProcDefinitionID` INT NULL,
    `FKFromNodeID` INT NULL,
    `FromNodeType` INT NULL,
    `TransitionID` INT NOT NULL,
    `TransitionProcDefID` VARCHAR(255) NULL,
    `FKToNodeID` INT NULL,
    `ToNodeType` INT NULL,
    `TransitionCondition` LONGTEXT NULL,
    PRIMARY KEY (`TransitionID`)
);

CREATE TABLE IF NOT EXISTS tblWorkitems (
    `WorkitemID` INT NOT NULL,
    `ResourceID` VARCHAR(255) NULL,
    `ResourceType` VARCHAR(255) NULL,
    `ResourceName` VARCHAR(255) NULL,
    `Subject` VARCHAR(255) NULL,
    `Note` LONGTEXT NULL,
    `State` INT NULL,
    `FKActivityInstanceID` INT NULL,
    `WorkitemActivityInstanceType` INT NULL,
    `FKProcInstanceID` INT NULL,
    `AcknowledgedOn` DATETIME NULL,
    `FinishedOn` DATETIME NULL,
    `CreatedOn` DATETIME NULL,
    `StartedOn` DATETIME NULL,
    `TaskIndex` INT NULL,
    `Priority` INT NULL,
    `ScheduledStartTime` DATETIME NULL,
    `ScheduledEndTime` DATETIME NULL,
    `ScheduledTimeout` DATETIME NULL,
    `DisplayMask` INT NULL,
    PRIMARY KEY (`WorkitemID`)
);

-- Key generator rows (GetNextID): one per object type code the providers use, negative codes of the
-- workflow objects (-DataSourceEnum value) and 48 for the client cache.
INSERT IGNORE INTO tblKeyGen (EntityTypeCode, LastAllocatedKey) VALUES
    (-1, 0), (-2, 0), (-6, 0), (-7, 0), (-8, 0), (-9, 0), (-10, 0), (-11, 0), (-14, 0), (-15, 0), (-16, 0),
    (-18, 0), (-19, 0), (-20, 0), (-21, 0), (-22, 0), (-23, 0), (-24, 0), (-25, 0), (48, 0);
