/*
 * Upgrades a data database from the 3811 schema version to 3812, calling UpgradeDataDBTo3811 first
 * when the stored version is lower, so each step builds on the one before it. All schema work goes
 * through the database's IPersistContext inside one transaction. A DbCatalog session is used here
 * only to build two column statements; the modDBSchemaHelper calls add tables, field metadata,
 * relationships, key generation and audit events. Most helper calls return a field or entity ID
 * that later calls consume, so the order of calls within each block matters. Progress goes to
 * ShowProgress through the shared miProgressValue and miMaxProgress counters, and the version is
 * stored just before the commit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;


using dmsHelper;

using sdkb = Renrato.Sdk.Base;

namespace renvevex
{
    using static modDBSchemaHelper;

	public partial class CDBUpgradeManager
	{
        #region UpgradeDataDBTo3812
        /// <summary>
        /// Returns the version the database ends up at: the text of the 3812 constant after a
        /// committed upgrade, or whatever version the chained call left when it is not the 3811
        /// one. poSessionCtx is passed to the earlier upgrade and to UpdateDataDBVersion, and it
        /// supplies MasterDB for the resync near the end. A failure inside the transaction is
        /// rolled back and rethrown, so a caller never receives a version for a half-applied
        /// upgrade.
        /// </summary>
        private string UpgradeDataDBTo3812(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            // Both outcome branches assign this before the return. On the failure path the method
            // throws instead of returning, so callers never see this initial value.
            string lsDBVersion = string.Empty;

            // Shared by the document type query and the custom stack query. The second Execute
            // replaces the first result, and by then the first one has been fully read by its
            // loop.
            DataTable loResult = null;

            // execute previous upgrade 1st
            string lsPreviousDBVersion = string.Empty;

            // Receives the ID returned for the RetentionLabelID identity field. The tblEntity and
            // tblRecordSeries relationships later pass it as the primary field of the retention
            // label side. Only the create branch of tblRetentionLabel assigns it, so it is still 0
            // when that table already existed.
            int liTableID = 0;
            // Scratch slot holding the ID returned by the most recent lookup or enumerator append.
            // Each following Name field and relationship reads it, so it must be consumed before
            // the next append replaces it.
            int liStaticFieldId = 0;
            // Entity ID returned by SaveCoreSysEntityMetadata for retention labels. It is the
            // parent of the label's own relationships and the child of the tblEntity and record
            // series relationships. It is only assigned when tblRetentionLabel is created in this
            // run and otherwise stays 0.
            int liEntityID = 0;
            // Entity ID returned when tblRecordSeries is registered. It is the parent of the
            // record series relationships and audit events, and the child of the document,
            // document type and stack relationships. It stays 0 when tblRecordSeries already
            // existed.
            int liRecordSeriesEntityID = 0;
            // Holds the ID returned for the RecordSeriesID identity field. Every relationship that
            // has record series as its child passes this value as the child's primary field.
            int liQueryListMasterID = 0;
            // Receives the ID that AddRelationship returns for the audit event and workflow
            // relationships. That ID is handed straight to AddExtraRelationshipConition as the
            // relationship to add a condition to.
            int loNewFieldID = 0;
            // Starts unset and is only given a value inside the custom stack loop, where the same
            // eleven flags are combined on every pass.
            AuditEventFlag loAuditFlags = AuditEventFlag.aeNotset;
            //---------------

            miProgressValue = 0;
            // miProgressValue restarts at zero for this step, but miMaxProgress is added to rather
            // than replaced. Any total already held on the instance therefore stays in the
            // denominator, and this step contributes 100 units to it.
            miMaxProgress += 100;
            // Reports the widened maximum before any version check, so listeners see it before the
            // chained upgrade or any schema work begins.
            ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
            //**************************************************************

            //check if the data db is on 3811, if not upgrade first to that version
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3811)
            {
                // Chains to the previous step when the stored version is below the 3811 constant.
                // The value that step returns, not poDB.DBVersion, decides below whether this
                // upgrade runs. Convert.ToInt32 throws on a non-numeric version string, and that
                // happens before any transaction is opened.
                lsPreviousDBVersion = UpgradeDataDBTo3811(poDB, poSessionCtx);
            }
            else
            {
                // The stored version is already at or past the 3811 constant, so it is taken as
                // is. Any value other than the 3811 one falls through to the closing else branch
                // and is only written back.
                lsPreviousDBVersion = poDB.DBVersion;
            }

            // Only a database exactly at the 3811 version is upgraded. This equality is the only
            // guard against running the steps below twice, because several of them, such as the
            // two tblStringData changes and the custom stack loop, check for nothing themselves.
            if (Convert.ToInt32(lsPreviousDBVersion) == SDK_DATA_DB_VERSION_3811)
            {
                // The START and END log lines bracket the whole transaction. END is only written
                // after the commit, so a START without an END in the debug log marks a run that
                // threw.
                modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3812));

                // The database object itself serves as its persistence context. Every query and
                // helper call below goes through this one object, which is what keeps them in the
                // same transaction. The cast throws InvalidCastException before the try if poDB
                // does not implement the interface.
                IPersistContext loPersist = (IPersistContext)poDB;

                // Everything from BeginTrans to the commit sits inside this try, so an exception
                // from any helper, raw query, the string data update or the resync reaches the
                // rollback in the catch.
                try
                {
                    // Opened before the first column change so that the column changes, new
                    // tables, metadata rows and the version update commit or roll back together.
                    loPersist.BeginTrans();

                    // One query object is reused for every raw statement in the method. Each use
                    // assigns SQL just before executing, so no statement text carries over from
                    // one step to the next.
                    CPassThroughQuery qry = new CPassThroughQuery();

                    #region connection string
                    //----------------------
                    string lsConnectionString = string.Empty;

                    // Builds a semicolon-separated key=value string from the connector settings
                    // for the DbCatalog below. GetDbType turns the connector's database type into
                    // the string used for the dbtype key.
                    lsConnectionString = "dbtype=" + GetDbType(poDB.DBConnector.DBType);
                    lsConnectionString += ";dblocation=" + poDB.DBConnector.DBLocation;
                    lsConnectionString += ";dbname=" + poDB.DBConnector.DBName;
                    lsConnectionString += ";username=" + poDB.DBConnector.UserName;
                    lsConnectionString += ";password=" + poDB.DBConnector.Password;
                    lsConnectionString += ";port=" + poDB.DBConnector.Port;
                    // NetworkProtocol is written as its underlying integer value, not as its enum
                    // name.
                    lsConnectionString += ";protocol=" + (Int32)poDB.DBConnector.NetworkProtocol;
                    // The authentication mode goes through GetAuthenticationMode rather than a
                    // cast, unlike the protocol above.
                    lsConnectionString += ";auth_mode=" + GetAuthenticationMode(poDB.DBConnector.AuthenticationMode);
                    // The language entry is a fixed value and is not taken from the connector or
                    // the session.
                    lsConnectionString += ";langId=" + "en-US";
                    //----------------------
                    #endregion

                    mrg.DbCatalog loDBCatalog = new mrg.DbCatalog();

                    // The catalog is used here only to obtain a SQL builder for the two
                    // tblStringData changes. The statements it produces are run through loPersist,
                    // not through the catalog's session, so they belong to the upgrade
                    // transaction.
                    loDBCatalog.Init(lsConnectionString);

                    // MySQL takes ModifyColumnSql while every other database type goes through
                    // AlterColumnSql. Both receive the same table name and column spec, so only
                    // the form of the generated statement differs.
                    if (poDB.DBConnector.DBType == DBTypeEnum.dbMySQL)
                    {
                        // The spec is split over two literals only in the source. Concatenated, it
                        // is one comma-separated string that starts with an empty entry followed
                        // by the column name. DataLabel below uses the same spec with only the
                        // name changed.
                        qry.SQL = loDBCatalog.Session.DbSqlBuilder().ModifyColumnSql("tblStringData", ",EnumTypeName,0,0,1,0,0,0,0,0,"
                                           + "1");
                    }
                    else
                    {
                        // Every non-MySQL type, including any type not otherwise named, lands
                        // here.
                        qry.SQL = loDBCatalog.Session.DbSqlBuilder().AlterColumnSql("tblStringData", ",EnumTypeName,0,0,1,0,0,0,0,0,"
                                           + "1");
                    }
                    // Runs the EnumTypeName change inside the transaction. If the column is absent
                    // or the generated statement is rejected, the exception reaches the catch and
                    // nothing after this point is applied.
                    loPersist.ExecuteNonQuery(qry);
                    //------

                    if (poDB.DBConnector.DBType == DBTypeEnum.dbMySQL)
                    {
                        // The database type test is made again for DataLabel rather than reused.
                        // The query object is overwritten, so the EnumTypeName statement that
                        // already ran is not repeated.
                        qry.SQL = loDBCatalog.Session.DbSqlBuilder().ModifyColumnSql("tblStringData", ",DataLabel,0,0,1,0,0,0,0,0,"
                                           + "1");
                    }
                    else
                    {
                        // Same spec as for EnumTypeName apart from the column name, so both
                        // tblStringData columns end up declared alike.
                        qry.SQL = loDBCatalog.Session.DbSqlBuilder().AlterColumnSql("tblStringData", ",DataLabel,0,0,1,0,0,0,0,0,"
                                           + "1");
                    }

                    // Unlike the table and field blocks that follow, these two column changes run
                    // without any existence check on every upgrade from the 3811 version.
                    loPersist.ExecuteNonQuery(qry);

                    //RetentionLabels
                    modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|CREATE: tblRetentionLabel");
                    // This table check guards the whole retention label block. If
                    // tblRetentionLabel exists, no metadata, fields or relationships are added,
                    // and liEntityID and liTableID keep their 0.
                    if (!modDBSchemaHelper.TableExist("tblRetentionLabel", loPersist))
                    {
                        // Creates the physical table with RetentionLabelID as its key column. The
                        // metadata rows that describe it are written by the calls that follow, so
                        // the table has to exist before them.
                        modDBSchemaHelper.CreateNewTable(loPersist, "tblRetentionLabel", "RetentionLabelID");

                        // Registers the entity and returns the ID that every later call in this
                        // block needs, as do the tblEntity and record series relationships. The
                        // last argument, 57, is also set as EntityTypeCode below and is passed as
                        // the target of every RetentionLabelID lookup. The integer just before the
                        // two trailing numbers is 1 here and 0 for record series.
                        liEntityID = modDBSchemaHelper.SaveCoreSysEntityMetadata(loPersist,
                                                                                 "RetentionLabel",
                                                                                 "Retention Label",
                                                                                 EntityTypeEnum.etDataEntity,
                                                                                 "tblRetentionLabel",
                                                                                 "tblRetentionLabel",
                                                                                 "retentionlabel",
                                                                                 "RetentionLabels",
                                                                                 "0",
                                                                                 false,
                                                                                 true,
                                                                                 false,
                                                                                 false,
                                                                                 1,
                                                                                 0,
                                                                                 57);

                        // One descriptor is passed to every append in this block, so all of them
                        // target the same entity ID, type code and table.
                        CLoadEntityInfo loLoadEntityInfo = new CLoadEntityInfo();
                        // Taken from the registration above rather than fixed, because the entity
                        // ID is only known once SaveCoreSysEntityMetadata has returned.
                        loLoadEntityInfo.EntityID = liEntityID;
                        loLoadEntityInfo.EntityTypeCode = 57;
                        loLoadEntityInfo.SchemaName = "tblRetentionLabel";
                        // Set only for the identity append. RetentionLabelID was already named as
                        // the key column when CreateNewTable ran, and the flag is cleared right
                        // after that one call.
                        loLoadEntityInfo.FieldAlreadyPublished = true;

                        // Returns the key field's ID into liTableID. The relationships that point
                        // at retention labels later pass it as the child's primary field. This is
                        // the only append in the table that carries the primary key, unique and
                        // auto-generate flags together.
                        liTableID = modDBSchemaHelper.AppendAutoGenIntegerField(loPersist,
                                                                                loLoadEntityInfo,
                                                                                0,
                                                                                "RetentionLabelID",
                                                                                "RetentionLabelID",
                                                                                "RetentionLabelID",
                                                                                DBFieldTypeEnum.ftIdentity,
                                                                                0,
                                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amUniqueValues | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsPrimaryKey | AttributeMetadataFlag.amIsIndexed,
                                                                                null,
                                                                                1,
                                                                                0,
                                                                                0,
                                                                                0
                                                                        );

                        // The remaining fields were not named to CreateNewTable, so every append
                        // after this runs with the flag cleared. The same switch happens in the
                        // record series block.
                        loLoadEntityInfo.FieldAlreadyPublished = false;

                        // DisplayName is the only field in this table flagged as the primary name
                        // field, and it is searchable, editable and recommended. Its size of 255
                        // matches most small text fields here.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "DisplayName",
                                                                "DisplayName",
                                                                "DisplayName",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsPrimaryNameField | AttributeMetadataFlag.amIsEditable,
                                                                255);

                        // Description shares DisplayName's type and size but carries neither the
                        // recommended nor the primary name flag, so it is searchable and editable
                        // only.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "Description",
                                                                "Description",
                                                                "Description",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsEditable,
                                                                255);

                        // DBGuid is sized 32 rather than 255, and the two trailing string
                        // arguments repeat "0" and "32" in the same pattern the enumerator name
                        // fields use with "0" and "255".
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "DBGuid",
                                                                "DBGuid",
                                                                "DBGuid",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsEditable,
                                                                32,
                                                                "0",
                                                                "32");

                        //EntityType
                        liStaticFieldId = modDBSchemaHelper.AppendEnumeratorField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "EntityType",
                                                                "Entity Type",
                                                                "EntityType",
                                                                DBFieldTypeEnum.ftEnumerator,
                                                                0,
                                                                AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                                "EntityTypeEnum");

                        // Virtual name field bound to the EntityType enumerator through
                        // liStaticFieldId in the fifteenth argument, with 0 after it. It has to
                        // follow that enumerator before anything reassigns the variable.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "EntityTypeName",
                                                                "ReportTypeName",
                                                                "ReportTypeName",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsVirtual,
                                                                255,
                                                                "0",
                                                                "255",
                                                                null,
                                                                0,
                                                                liStaticFieldId,
                                                                0);

                        // EntityTypeCode is a required, editable integer of size 4. No default or
                        // range is passed for it here.
                        modDBSchemaHelper.AppendNumericField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "EntityTypeCode",
                                                                "EntityTypeCode",
                                                                "EntityTypeCode",
                                                                DBFieldTypeEnum.ftInteger,
                                                                0,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsEditable,
                                                                4);

                        // Unlike the other Name fields in this table, this one carries
                        // amDerivedFromLookupField instead of amIsVirtual and ends at the size
                        // pair, so no field ID binds it to a preceding append.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "EntityTypeCodeName",
                                                                "EntityTypeCodeName",
                                                                "EntityTypeCodeName",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amDerivedFromLookupField | AttributeMetadataFlag.amIsSearchable,
                                                                255,
                                                                "0",
                                                                "255");

                        //IsSystemDefined
                        modDBSchemaHelper.AppendYesNoField(loPersist,
                                                  loLoadEntityInfo,
                                                  0,
                                                  "IsSystemDefined",
                                                  "IsSystemDefined",
                                                  "IsSystemDefined",
                                                  DBFieldTypeEnum.ftYesNo,
                                                  0,
                                                  AttributeMetadataFlag.amIsSearchable,
                                                  "FALSE",
                                                  "Yes;No",
                                                  0);

                        // CreatedDate and ModifiedDate pass 1 and 2 in the slot where most fields
                        // pass 0, and both end with "-1". The record series table repeats the same
                        // pair with the same values.
                        modDBSchemaHelper.AppendDateField(loPersist,
                                                              loLoadEntityInfo,
                                                              0,
                                                              "CreatedDate",
                                                              "CreatedDate",
                                                              "CreatedDate",
                                                              DBFieldTypeEnum.ftDateTime,
                                                              1,
                                                              AttributeMetadataFlag.amIsSortable | AttributeMetadataFlag.amAllowGrouping | AttributeMetadataFlag.amIsSearchable,
                                                               null,
                                                              null,
                                                              "-1");

                        // The schema name is ModifiedDate while the display and description
                        // arguments read Modified date.
                        modDBSchemaHelper.AppendDateField(loPersist,
                                                              loLoadEntityInfo,
                                                              0,
                                                              "ModifiedDate",
                                                              "Modified date",
                                                              "Modified date",
                                                              DBFieldTypeEnum.ftDateTime,
                                                              2,
                                                              AttributeMetadataFlag.amIsSortable | AttributeMetadataFlag.amAllowGrouping | AttributeMetadataFlag.amIsSearchable,
                                                               null,
                                                              null,
                                                              "-1");

                        // Creator lookup targeting 46. The returned ID feeds both CreatorIDName
                        // and the user_creator relationship, so those two calls must stay directly
                        // after it. ModifiedByUserID later targets the same 46.
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "CreatorID",
                                                                "Creator",
                                                                "Creator",
                                                                DBFieldTypeEnum.ftCreator,
                                                                0,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                46);

                        // Virtual name bound to the creator lookup through liStaticFieldId. The
                        // user and group name fields pass null where the enumerator name fields
                        // pass the "0" and "255" pair.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "CreatorIDName",
                                                               "CreatorIDName",
                                                               "CreatorIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               null,
                                                               null,
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                       );

                        // Progress rises by one after the creator, owner, owning group,
                        // modified-by, security label, job metadata and callout subscription
                        // steps, which makes 7. The closing += 3 then brings this branch to 10,
                        // the same amount the skip branch adds.
                        miProgressValue++;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // Follows the argument order that the workflow relationship labels further
                        // down: this entity as parent, the creator field as the new field, then 48
                        // and 411 as child entity and child primary field, rtSystem as the type
                        // and 4 as the design mode.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "user_creator_retentionlabels",
                                                          "Creator (RetentionLabels)",
                                                          liEntityID,
                                                          liStaticFieldId,
                                                          48,
                                                          411,
                                                          RelationshipTypeEnum.rtSystem,
                                                          4);

                        // OwnerID follows the same three steps as CreatorID: a lookup, a virtual
                        // name bound to the returned ID, then a system relationship with this
                        // entity as parent. The number after the field type runs 0, 1, 2 across
                        // Creator, Owner and Owning Group, and Owner targets 18.
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "OwnerID",
                                                                "Owner",
                                                                "Owner",
                                                                DBFieldTypeEnum.ftOwner,
                                                                1,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                18);

                        // Must come before the owning group append, which replaces liStaticFieldId
                        // with its own field ID.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "OwnerIDName",
                                                               "OwnerIDName",
                                                               "OwnerIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               null,
                                                               null,
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        // Second of the seven single progress steps in this branch.
                        miProgressValue++;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // Reads liStaticFieldId, which still holds the OwnerID field ID at this
                        // point. This relationship passes 31 and 411 as the child pair.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "user_owner_retentionlabels",
                                                          "Owner (RetentionLabels)",
                                                          liEntityID,
                                                          liStaticFieldId,
                                                          31,
                                                          411,
                                                          RelationshipTypeEnum.rtSystem,
                                                          4);

                        // Owning group uses ftOwner like OwnerID. Only the position argument,
                        // label and lookup target 31 differ.
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "OwningGroupID",
                                                                "Owning Group",
                                                                "Owning Group",
                                                                DBFieldTypeEnum.ftOwner,
                                                                2,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                31);

                        // Bound to the owning group field ID returned just above. The relationship
                        // that follows reads the same value.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "OwningGroupIDName",
                                                               "OwningGroupIDName",
                                                               "OwningGroupIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               null,
                                                               null,
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                       );

                        // Third progress step of the branch.
                        miProgressValue++;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // The owning group relationship passes 29 and 601 as the child pair, where
                        // the user relationships pass 48/411 and 31/411. Type and design mode are
                        // the same as theirs.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "group_owner_retentionlabels",
                                                          "Owning Group (RetentionLabels)",
                                                          liEntityID,
                                                          liStaticFieldId,
                                                          29,
                                                          601,
                                                          RelationshipTypeEnum.rtSystem,
                                                          4);

                        //+ ModifiedByUserID
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                            loLoadEntityInfo,
                                            0,
                                            "ModifiedByUserID",
                                            "Last modified by",
                                            "Last modified by",
                                            DBFieldTypeEnum.ftEditor,
                                            0,
                                            AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                            46);
                        // ModifiedByUserID is typed ftEditor but otherwise mirrors CreatorID, with
                        // the same flags and the same 46 target. Its relationship below reuses the
                        // 48/411 pair under a different relationship name.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                       loLoadEntityInfo,
                                                       0,
                                                       "ModifiedByUserIDName",
                                                       "ModifiedByUserIDName",
                                                       "ModifiedByUserIDName",
                                                       DBFieldTypeEnum.ftSmallText,
                                                       0,
                                                       AttributeMetadataFlag.amIsVirtual,
                                                       255,
                                                       null,
                                                       null,
                                                       null,
                                                       0,
                                                       liStaticFieldId
                                               );

                        // Fourth progress step. The enumerators and plain fields that follow add
                        // no progress until the security label relationship.
                        miProgressValue++;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        //create new relationship
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "user_modifiedby_retentionlabels",
                                                          "Last Modified By User (RetentionLabels)",
                                                          liEntityID,
                                                          liStaticFieldId,
                                                          48,
                                                          411,
                                                          RelationshipTypeEnum.rtSystem,
                                                          4);

                        //TriggerType
                        liStaticFieldId = modDBSchemaHelper.AppendEnumeratorField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "TriggerType",
                                                                "Trigger Type",
                                                                "TriggerType",
                                                                DBFieldTypeEnum.ftEnumerator,
                                                                0,
                                                                AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                                "TriggerTypeEnum");

                        // Bound to the TriggerType enumerator through liStaticFieldId. Each
                        // enumerator below is followed directly by its Name field, and the
                        // enumerator's last argument names its enum type as a string.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "TriggerTypeName",
                                                                "TriggerTypeName",
                                                                "TriggerTypeName",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsVirtual,
                                                                255,
                                                                "0",
                                                                "255",
                                                                null,
                                                                0,
                                                                liStaticFieldId
                                                                );

                        //LabelScope
                        liStaticFieldId = modDBSchemaHelper.AppendEnumeratorField(loPersist,
                                                        loLoadEntityInfo,
                                                        0,
                                                        "LabelScope",
                                                        "LabelScope",
                                                        "LabelScope",
                                                        DBFieldTypeEnum.ftEnumerator,
                                                        0,
                                                        AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                        "LabelScopeEnum");

                        // LabelScopeName reads the enumerator ID returned just above. Enumerators
                        // get only this virtual name field and no relationship.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "LabelScopeName",
                                                                "LabelScopeName",
                                                                "LabelScopeName",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsVirtual,
                                                                255,
                                                                "0",
                                                                "255",
                                                                null,
                                                                0,
                                                                liStaticFieldId
                                                                );

                        // LabelExpiryType is backed by ExpiryTypeEnum, while the three interval
                        // type fields later all use IntervalTypeEnum.
                        liStaticFieldId = modDBSchemaHelper.AppendEnumeratorField(loPersist,
                                                        loLoadEntityInfo,
                                                        0,
                                                        "LabelExpiryType",
                                                        "LabelExpiryType",
                                                        "LabelExpiryType",
                                                        DBFieldTypeEnum.ftEnumerator,
                                                        0,
                                                        AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                        "ExpiryTypeEnum");

                        // Bound to the LabelExpiryType enumerator. Like every Name field after an
                        // enumerator here, it passes "0" and "255" as the trailing size pair.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "LabelExpiryTypeName",
                                                                "LabelExpiryTypeName",
                                                                "LabelExpiryTypeName",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsVirtual,
                                                                255,
                                                                "0",
                                                                "255",
                                                                null,
                                                                0,
                                                                liStaticFieldId
                                                                );

                        // The activation and expiry dates use ftDate, while CreatedDate,
                        // ModifiedDate and PublishedDate use ftDateTime. These pass "" as the last
                        // argument where the two audit dates pass "-1".
                        modDBSchemaHelper.AppendDateField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "LabelActivationDate",
                                                                "LabelActivationDate",
                                                                "LabelActivationDate",
                                                                DBFieldTypeEnum.ftDate,
                                                                0,
                                                                AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                                 null,
                                                                 null,
                                                                 "");

                        // Declared exactly like LabelActivationDate apart from the name.
                        modDBSchemaHelper.AppendDateField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "LabelExpiryDate",
                                                                "LabelExpiryDate",
                                                                "LabelExpiryDate",
                                                                DBFieldTypeEnum.ftDate,
                                                                0,
                                                                AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                                null,
                                                                null,
                                                                "");

                        // ActivationLimit and ActivationCount are both required, editable integers
                        // of size 4. Neither gets a default here.
                        modDBSchemaHelper.AppendNumericField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "ActivationLimit",
                                                                "ActivationLimit",
                                                                "ActivationLimit",
                                                                DBFieldTypeEnum.ftInteger,
                                                                0,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsEditable,
                                                                4);

                        // Declared exactly like ActivationLimit. The two are separate columns, so
                        // nothing here ties the count to the limit.
                        modDBSchemaHelper.AppendNumericField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "ActivationCount",
                                                                "ActivationCount",
                                                                "ActivationCount",
                                                                DBFieldTypeEnum.ftInteger,
                                                                0,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsEditable,
                                                                4);

                        // IsPublished uses the yes/no pattern repeated throughout the method:
                        // "FALSE" as the default, "Yes;No" as the choice text and 0 as the last
                        // argument.
                        modDBSchemaHelper.AppendYesNoField(loPersist,
                                                               loLoadEntityInfo,
                                                                0,
                                                                "IsPublished",
                                                                "IsPublished",
                                                                "IsPublished",
                                                                DBFieldTypeEnum.ftYesNo,
                                                                0,
                                                                AttributeMetadataFlag.amIsSearchable,
                                                                "FALSE",
                                                                "Yes;No",
                                                                0);

                        // PublishedDate is a date and time field with "" as its last argument,
                        // like the two label dates rather than the audit dates.
                        modDBSchemaHelper.AppendDateField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "PublishedDate",
                                                               "PublishedDate",
                                                               "PublishedDate",
                                                               DBFieldTypeEnum.ftDateTime,
                                                               0,
                                                               AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                                null,
                                                                null,
                                                                "");

                        // This table's MarkForDeletion repeats the IsPublished pattern. Documents
                        // and stacks later receive a field of the same name with Mark For Deletion
                        // as the label.
                        modDBSchemaHelper.AppendYesNoField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "MarkForDeletion",
                                                               "MarkForDeletion",
                                                               "MarkForDeletion",
                                                               DBFieldTypeEnum.ftYesNo,
                                                               0,
                                                               AttributeMetadataFlag.amIsSearchable,
                                                               "FALSE",
                                                               "Yes;No",
                                                               0);

                        //RetentionInterval
                        modDBSchemaHelper.AppendNumericField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "RetentionInterval",
                                                                "RetentionInterval",
                                                                "RetentionInterval",
                                                                DBFieldTypeEnum.ftInteger,
                                                                0,
                                                                AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsEditable,
                                                                4);

                        // Each interval is stored as a number plus an IntervalTypeEnum enumerator.
                        // The retention, archive and delete pairs are declared identically apart
                        // from their names.
                        liStaticFieldId = modDBSchemaHelper.AppendEnumeratorField(loPersist,
                                                        loLoadEntityInfo,
                                                        0,
                                                        "RetentionIntervalType",
                                                        "RetentionIntervalType",
                                                        "RetentionIntervalType",
                                                        DBFieldTypeEnum.ftEnumerator,
                                                        0,
                                                        AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                        "IntervalTypeEnum");

                        // Bound to the retention interval enumerator. It must precede the
                        // ArchiveInterval appends, which replace liStaticFieldId.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "RetentionIntervalTypeName",
                                                                "RetentionIntervalTypeName",
                                                                "RetentionIntervalTypeName",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsVirtual,
                                                                255,
                                                                "0",
                                                                "255",
                                                                null,
                                                                0,
                                                                liStaticFieldId
                                                                );

                        // Archive interval amount, declared exactly like RetentionInterval.
                        modDBSchemaHelper.AppendNumericField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "ArchiveInterval",
                                                                "ArchiveInterval",
                                                                "ArchiveInterval",
                                                                DBFieldTypeEnum.ftInteger,
                                                                0,
                                                                AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsEditable,
                                                                4);

                        // Returns the ID that the archive interval name field below binds to.
                        liStaticFieldId = modDBSchemaHelper.AppendEnumeratorField(loPersist,
                                                        loLoadEntityInfo,
                                                        0,
                                                        "ArchiveIntervalType",
                                                        "ArchiveIntervalType",
                                                        "ArchiveIntervalType",
                                                        DBFieldTypeEnum.ftEnumerator,
                                                        0,
                                                        AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                        "IntervalTypeEnum");

                        // Bound to ArchiveIntervalType through the ID returned just above.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "ArchiveIntervalTypeName",
                                                                "ArchiveIntervalTypeName",
                                                                "ArchiveIntervalTypeName",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsVirtual,
                                                                255,
                                                                "0",
                                                                "255",
                                                                null,
                                                                0,
                                                                liStaticFieldId
                                                                );

                        // Delete interval amount, the third number of the interval pairs.
                        modDBSchemaHelper.AppendNumericField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "DeleteInterval",
                                                                "DeleteInterval",
                                                                "DeleteInterval",
                                                                DBFieldTypeEnum.ftInteger,
                                                                0,
                                                                AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsEditable,
                                                                4);

                        // The last enumerator of this table. Its ID is read only by the Name field
                        // that follows.
                        liStaticFieldId = modDBSchemaHelper.AppendEnumeratorField(loPersist,
                                                        loLoadEntityInfo,
                                                        0,
                                                        "DeleteIntervalType",
                                                        "DeleteIntervalType",
                                                        "DeleteIntervalType",
                                                        DBFieldTypeEnum.ftEnumerator,
                                                        0,
                                                        AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                        "IntervalTypeEnum");

                        // Last of the interval name fields. After this call liStaticFieldId is
                        // free to be replaced by the security label lookup.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "DeleteIntervalTypeName",
                                                                "DeleteIntervalTypeName",
                                                                "DeleteIntervalTypeName",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsVirtual,
                                                                255,
                                                                "0",
                                                                "255",
                                                                null,
                                                                0,
                                                                liStaticFieldId);

                        //SecurityLabel
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "SecurityLabelID",
                                                                "Security Label",
                                                                "Security Label",
                                                                DBFieldTypeEnum.ftLookup,
                                                                6,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                30);

                        // Bound to the security label lookup, which targets 30 and passes 6 in the
                        // slot after the field type. The record series table declares the same
                        // SecurityLableIDName field, so both tables expose it under the same name.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "SecurityLableIDName",
                                                               "SecurityLableIDName",
                                                               "SecurityLableIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               null,
                                                               null,
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        // Fifth progress step, taken before the security label relationship.
                        miProgressValue++;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // The security label relationship differs from the user ones: it is
                        // rtRestrictedLinked with design mode 1, and 42 and 715 form the child
                        // pair. The record series table repeats it unchanged.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "securitylabel_retentionlabels",
                                                          "Security Label (RetentionLabels)",
                                                          liEntityID,
                                                          liStaticFieldId,
                                                          42,
                                                          715,
                                                          RelationshipTypeEnum.rtRestrictedLinked,
                                                          1);

                        // JobMetadataID does not enforce the lookup,
                        // the record might be xsdk or app
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                               loLoadEntityInfo,
                               0,
                               "JobMetadataID",
                               "JobMetadataID",
                               "JobMetadataID",
                               DBFieldTypeEnum.ftLookup,
                               0,
                               AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                               58);
                        //**

                        miProgressValue++;
                        // Reports the job metadata step. That lookup, which targets 58, gets
                        // neither a name field nor a relationship.
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        //CalloutSubscriptionID
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "CalloutSubscriptionID",
                                                                "CalloutSubscriptionID",
                                                                "CalloutSubscriptionID",
                                                                DBFieldTypeEnum.ftLookup,
                                                                0,
                                                                AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                59);

                        // Callout subscription, and the schedule below, each get a virtual name
                        // field but no relationship. Only the security label and the four user and
                        // group lookups in this table are linked.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "CalloutSubscriptionIDName",
                                                               "CalloutSubscriptionIDName",
                                                               "CalloutSubscriptionIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               "0",
                                                               "255",
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        // Seventh single progress step of the branch.
                        miProgressValue++;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        //ScheduleID
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "ScheduleID",
                                                                "ScheduleID",
                                                                "ScheduleID",
                                                                DBFieldTypeEnum.ftLookup,
                                                                0,
                                                                AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                60);

                        // ScheduleIDName is bound to the schedule lookup, which targets 60. After
                        // this call liStaticFieldId is not read again until the next block assigns
                        // it anew.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "ScheduleIDName",
                                                               "ScheduleIDName",
                                                               "ScheduleIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               "0",
                                                               "255",
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        // 7 single steps plus 3 make 10, matching the += 10 of the skip branch, so
                        // progress ends at the same point whichever branch ran.
                        miProgressValue = miProgressValue + 3;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    }
                    else
                    {
                        // Skip branch, reached when tblRetentionLabel already exists. It adds in
                        // one step the same 10 units the create branch adds piecemeal.
                        miProgressValue = miProgressValue + 10;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    }

                    //---------------------
                    // tblEntity new field RetentionLabelID
                    modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|ADD: New field 'RetentionLabelID' To tblEntity table");
                    // Guarded by this field check alone, independently of whether
                    // tblRetentionLabel was just created. If the table existed but this field did
                    // not, the relationship below receives liEntityID and liTableID as 0.
                    if (!modDBSchemaHelper.FieldExist("tblEntity", "RetentionLabelID", loPersist))
                    {
                        CLoadEntityInfo loLoadEntityInfo = new CLoadEntityInfo();
                        // tblEntity's own metadata uses 27 for both entity ID and type code, and
                        // the relationship below passes the same 27 as its parent entity.
                        loLoadEntityInfo.EntityID = 27;
                        loLoadEntityInfo.EntityTypeCode = 27;
                        loLoadEntityInfo.SchemaName = "tblEntity";
                        // The field is a new column, so it is appended with the flag cleared, like
                        // every non-key field in this method.
                        loLoadEntityInfo.FieldAlreadyPublished = false;

                        // Points at 57, the retention label type code. It returns the field ID
                        // used by both the name field and the relationship.
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                    loLoadEntityInfo,
                                                                    0,
                                                                    "RetentionLabelID",
                                                                    "RetentionLabelID",
                                                                    "RetentionLabelID",
                                                                    DBFieldTypeEnum.ftLookup,
                                                                    0,
                                                                    AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                    57);

                        // Virtual name for the new tblEntity lookup, bound through the ID returned
                        // just above.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "RetentionLabelIDName",
                                                               "RetentionLabelIDName",
                                                               "RetentionLabelIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               "0",
                                                               "255",
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        // Parent is tblEntity (27) with the new lookup as its field, and the
                        // retention label entity with its key field is the child. Design mode 0
                        // differs from the 4 used by the label's own user relationships.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                              "retentionlabel_entities",
                                                              "RetentionLabel (Entities)",
                                                              27,
                                                              liStaticFieldId,
                                                              liEntityID,
                                                              liTableID,
                                                              RelationshipTypeEnum.rtSystem,
                                                              0);
                    }

                    //add tblRecordSeries
                    miProgressValue = miProgressValue + 10;
                    // This += 10 is counted whether or not the tblEntity field was added, because
                    // that block reports no progress of its own.
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    // The log line is written before the existence check, so it appears even when
                    // tblRecordSeries is left alone.
                    modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|ADD: New RecordSeries Table");
                    // Guards the whole record series block. When the table exists,
                    // liRecordSeriesEntityID and liQueryListMasterID stay 0, and the document,
                    // document type and stack relationships later read them anyway.
                    if (!modDBSchemaHelper.TableExist("tblRecordSeries", loPersist))
                    {
                        // Creates the physical table with RecordSeriesID as its key column, before
                        // any of its metadata is written.
                        modDBSchemaHelper.CreateNewTable(loPersist, "tblRecordSeries", "RecordSeriesID");

                        // Registers record series with 62 as the final argument. The same 62 is
                        // later used as EntityTypeCode, as the target of every RecordSeriesID
                        // lookup, as the compare value of two relationship conditions and in
                        // RegisterEntityKeyGen.
                        liRecordSeriesEntityID = modDBSchemaHelper.SaveCoreSysEntityMetadata(loPersist,
                                                                                 "RecordSeries",
                                                                                 "Record Series",
                                                                                 EntityTypeEnum.etDataEntity,
                                                                                 "tblRecordSeries",
                                                                                 "tblRecordSeries",
                                                                                 "recordseries",
                                                                                 "RecordSeries",
                                                                                 "0",
                                                                                 false,
                                                                                 true,
                                                                                 false,
                                                                                 false,
                                                                                 0,
                                                                                 0,
                                                                                 62);

                        // Descriptor shared by every append of the record series table, built the
                        // same way as the retention label one.
                        CLoadEntityInfo loLoadEntityInfo = new CLoadEntityInfo();
                        loLoadEntityInfo.EntityID = liRecordSeriesEntityID;
                        // Must match the 62 registered above. The lookups in documents and stacks
                        // and the two conditions compare against this same code.
                        loLoadEntityInfo.EntityTypeCode = 62;
                        loLoadEntityInfo.SchemaName = "tblRecordSeries";
                        // As with retention labels, the flag is set only for the key column that
                        // CreateNewTable already created, and cleared right after that call.
                        loLoadEntityInfo.FieldAlreadyPublished = true;

                        // Returns the key field ID into liQueryListMasterID. Every relationship
                        // that has record series as its child passes that ID as the child's
                        // primary field.
                        liQueryListMasterID = modDBSchemaHelper.AppendAutoGenIntegerField(loPersist,
                                                                                loLoadEntityInfo,
                                                                                0,
                                                                                "RecordSeriesID",
                                                                                "RecordSeriesID",
                                                                                "RecordSeriesID",
                                                                                DBFieldTypeEnum.ftIdentity,
                                                                                0,
                                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amUniqueValues | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsPrimaryKey | AttributeMetadataFlag.amIsIndexed,
                                                                                null,
                                                                                1,
                                                                                0,
                                                                                0,
                                                                                0
                                                                        );

                        // Every append after the key field adds a new column, so the flag is
                        // cleared before the first of them.
                        loLoadEntityInfo.FieldAlreadyPublished = false;

                        // Name is this table's primary name field, where retention labels used
                        // DisplayName. Flags and size match DisplayName.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "Name",
                                                                "Name",
                                                                "Name",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsPrimaryNameField | AttributeMetadataFlag.amIsEditable,
                                                                255);

                        // Declared exactly like the retention label table's EntityTypeCode:
                        // required, editable, integer, size 4.
                        modDBSchemaHelper.AppendNumericField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "EntityTypeCode",
                                                                "EntityTypeCode",
                                                                "EntityTypeCode",
                                                                DBFieldTypeEnum.ftInteger,
                                                                0,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsEditable,
                                                                4);

                        //EntityTypeCodeName
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                        loLoadEntityInfo,
                                                        0,
                                                        "EntityTypeCodeName",
                                                        "EntityTypeCodeName",
                                                        "EntityTypeCodeName",
                                                        DBFieldTypeEnum.ftSmallText,
                                                        0,
                                                        AttributeMetadataFlag.amDerivedFromLookupField | AttributeMetadataFlag.amIsSearchable,
                                                        255,
                                                        "0",
                                                        "255");

                        //------
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                        loLoadEntityInfo,
                                                                        0,
                                                                        "RetentionLabelID",
                                                                        "RetentionLabelID",
                                                                        "RetentionLabelID",
                                                                        DBFieldTypeEnum.ftLookup,
                                                                        0,
                                                                        AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                        57);

                        // Bound to the RetentionLabelID lookup appended just above, which targets
                        // 57.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "RetentionLabelIDName",
                                                               "RetentionLabelIDName",
                                                               "RetentionLabelIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               "0",
                                                               "255",
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        // Record series reports progress in steps of 2, 2, 2, then 1, 1, 1, 1,
                        // which together make the same 10 as the skip branch.
                        miProgressValue = miProgressValue + 2;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // Links record series to retention labels through liEntityID and
                        // liTableID. If tblRetentionLabel existed before this run, both are still
                        // 0 when this call runs.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                              "retentionlabel_recordseries",
                                                              "RetentionLabel (RecordSeries)",
                                                              liRecordSeriesEntityID,
                                                              liStaticFieldId,
                                                              liEntityID,
                                                              liTableID,
                                                              RelationshipTypeEnum.rtSystem,
                                                              0);

                        //Status
                        liStaticFieldId = modDBSchemaHelper.AppendEnumeratorField(loPersist,
                                                        loLoadEntityInfo,
                                                        0,
                                                        "Status",
                                                        "Status",
                                                        "Status",
                                                        DBFieldTypeEnum.ftEnumerator,
                                                        0,
                                                        AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                        "RecordSeriesStatusEnum");

                        // StatusName binds to the Status enumerator backed by
                        // RecordSeriesStatusEnum.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "StatusName",
                                                                "StatusName",
                                                                "StatusName",
                                                                DBFieldTypeEnum.ftSmallText,
                                                                0,
                                                                AttributeMetadataFlag.amIsVirtual,
                                                                255,
                                                                "0",
                                                                "255",
                                                                null,
                                                                0,
                                                                liStaticFieldId
                                                                );

                        //- CreatedDate
                        modDBSchemaHelper.AppendDateField(loPersist,
                                                            loLoadEntityInfo,
                                                            0,
                                                            "CreatedDate",
                                                            "CreatedDate",
                                                            "CreatedDate",
                                                            DBFieldTypeEnum.ftDateTime,
                                                            1,
                                                            AttributeMetadataFlag.amIsSortable | AttributeMetadataFlag.amAllowGrouping | AttributeMetadataFlag.amIsSearchable,
                                                            null,
                                                            null,
                                                            "-1");

                        //- ModifiedDate
                        modDBSchemaHelper.AppendDateField(loPersist,
                                                            loLoadEntityInfo,
                                                            0,
                                                            "ModifiedDate",
                                                            "Modified date",
                                                            "Modified date",
                                                            DBFieldTypeEnum.ftDateTime,
                                                            2,
                                                            AttributeMetadataFlag.amIsSortable | AttributeMetadataFlag.amAllowGrouping | AttributeMetadataFlag.amIsSearchable,
                                                            null,
                                                            null,
                                                            "-1");

                        //ArchivedOn
                        modDBSchemaHelper.AppendDateField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "ArchivedOn",
                                                                "ArchivedOn",
                                                                "ArchivedOn",
                                                                DBFieldTypeEnum.ftDateTime,
                                                                0,
                                                                AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                                null,
                                                                null,
                                                                "");

                        // The user and group lookups repeat the retention label set exactly, with
                        // liRecordSeriesEntityID as the parent in each relationship. Only the
                        // relationship names and display labels change.
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "CreatorID",
                                                                "Creator",
                                                                "Creator",
                                                                DBFieldTypeEnum.ftCreator,
                                                                0,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                46);

                        // Must come directly after the creator lookup, because the relationship
                        // that follows reads the same liStaticFieldId.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "CreatorIDName",
                                                               "CreatorIDName",
                                                               "CreatorIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               null,
                                                               null,
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                       );

                        // Second block of two progress units, taken before the creator
                        // relationship.
                        miProgressValue = miProgressValue + 2;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // Same 48/411 child pair, type and design mode as the retention label
                        // creator relationship.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "user_creator_recordseries",
                                                          "Creator (RecordSeries)",
                                                          liRecordSeriesEntityID,
                                                          liStaticFieldId,
                                                          48,
                                                          411,
                                                          RelationshipTypeEnum.rtSystem,
                                                          4);

                        // Owner lookup targeting 18 with position 1, identical to the retention
                        // label version.
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "OwnerID",
                                                                "Owner",
                                                                "Owner",
                                                                DBFieldTypeEnum.ftOwner,
                                                                1,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                18);

                        // Bound to the OwnerID field ID. It must precede the owning group lookup,
                        // which replaces liStaticFieldId.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "OwnerIDName",
                                                               "OwnerIDName",
                                                               "OwnerIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               null,
                                                               null,
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        // The owner relationship comes without a preceding progress step, unlike
                        // in the retention label block. The step counts differ between the two
                        // tables, but each branch still totals 10.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "user_owner_recordseries",
                                                          "Owner (RecordSeries)",
                                                          liRecordSeriesEntityID,
                                                          liStaticFieldId,
                                                          31,
                                                          411,
                                                          RelationshipTypeEnum.rtSystem,
                                                          4);

                        // Owning group lookup with position 2 and target 31, as in the retention
                        // label table.
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "OwningGroupID",
                                                                "Owning Group",
                                                                "Owning Group",
                                                                DBFieldTypeEnum.ftOwner,
                                                                2,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                31);

                        // Bound to the owning group field ID, which the relationship after the
                        // next progress step also reads.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "OwningGroupIDName",
                                                               "OwningGroupIDName",
                                                               "OwningGroupIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               null,
                                                               null,
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        // Third block of two progress units in this branch.
                        miProgressValue = miProgressValue + 2;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // Same 29/601 child pair as the retention label owning group relationship.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "group_owner_recordseries",
                                                          "Owning Group(RecordSeries)",
                                                          liRecordSeriesEntityID,
                                                          liStaticFieldId,
                                                          29,
                                                          601,
                                                          RelationshipTypeEnum.rtSystem,
                                                          4);

                        //+ ModifiedByUserID
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "ModifiedByUserID",
                                                                "Last modified by",
                                                                "Last modified by",
                                                                DBFieldTypeEnum.ftEditor,
                                                                0,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                46);

                        // Bound to the ModifiedByUserID lookup, which the relationship below also
                        // reads.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "ModifiedByUserIDName",
                                                               "ModifiedByUserIDName",
                                                               "ModifiedByUserIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               null,
                                                               null,
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        //create new relationship
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "user_modifiedby_recordseries",
                                                          "Last Modified By User (RecordSeries)",
                                                          liRecordSeriesEntityID,
                                                          liStaticFieldId,
                                                          48,
                                                          411,
                                                          RelationshipTypeEnum.rtSystem,
                                                          4);

                        //security label
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                                                loLoadEntityInfo,
                                                                0,
                                                                "SecurityLabelID",
                                                                "Security Label",
                                                                "Security Label",
                                                                DBFieldTypeEnum.ftLookup,
                                                                6,
                                                                AttributeMetadataFlag.amRequired | AttributeMetadataFlag.amAutoGenerate | AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                30);

                        // Same virtual name field as in the retention label table, bound to the
                        // security label lookup just above.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "SecurityLableIDName",
                                                               "SecurityLableIDName",
                                                               "SecurityLableIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               null,
                                                               null,
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        // Identical in type, design mode and child pair to the retention label
                        // security label relationship.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "securitylabel_recordseries",
                                                          "Security Label(RecordSeries)",
                                                          liRecordSeriesEntityID,
                                                          liStaticFieldId,
                                                          42,
                                                          715,
                                                          RelationshipTypeEnum.rtRestrictedLinked,
                                                          1);

                        // + IsInWorkflow
                        modDBSchemaHelper.AppendYesNoField(loPersist,
                                                               loLoadEntityInfo,
                                                                0,
                                                                "IsInWorkflow",
                                                                "IsInWorkflow",
                                                                "IsInWorkflow",
                                                                DBFieldTypeEnum.ftYesNo,
                                                                0,
                                                                AttributeMetadataFlag.amIsSearchable,
                                                                "FALSE",
                                                                "Yes;No",
                                                                0);

                        // First of the four single progress steps that finish this branch's 10
                        // units.
                        miProgressValue++;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // Returns the new relationship's ID for the condition call below. Here
                        // record series is the child: the parent is 23 with field 342, and
                        // liQueryListMasterID is the child's primary field, following the argument
                        // order labelled on the workflow relationship further down.
                        loNewFieldID = modDBSchemaHelper.AddRelationship(loPersist,
                                                            "recordseries_AuditEvents",
                                                            "Audit Events (RecordSeries)",
                                                            23,
                                                            342,
                                                            liRecordSeriesEntityID,
                                                            liQueryListMasterID,
                                                            RelationshipTypeEnum.rtSystem,
                                                            0);

                        // Adds an equal-to condition that compares field 340 with 62, the record
                        // series type code. The workflow relationship below gets the same kind of
                        // condition on field 306.
                        modDBSchemaHelper.AddExtraRelationshipConition(loPersist,
                                                                      loNewFieldID,
                                                                      340,
                                                                      ConditionOperatorEnum.dcoEqualto,
                                                                      62);

                        //relationship for the workflow
                        loNewFieldID = modDBSchemaHelper.AddRelationship(loPersist,
                                                                            "recordseries_workflow_process",
                                                                            "Process log (RecordSeries)",
                                                                            21,                                              //parent entity id
                                                                            304,                                             //new field id
                                                                            liRecordSeriesEntityID,                          //child entity id
                                                                            liQueryListMasterID,                             //child entity primary field
                                                                            RelationshipTypeEnum.rtSystem,                   //relatioship type
                                                                            0);                                              //design mode

                        //the condition
                        modDBSchemaHelper.AddExtraRelationshipConition(loPersist,
                                                                      loNewFieldID,                                    //the relationship id
                                                                      306,                                             //the field id from the parent entity to where the condition will be applied
                                                                      ConditionOperatorEnum.dcoEqualto,
                                                                      62                                               //compare value (entity type code)
                                                                      );

                        // Reported after both conditional relationships are in place.
                        miProgressValue++;
                        // The process relationship that follows passes no record series ID at all.
                        // Only its name and display label tie it to record series.
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        //relationship for the process
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                          "process_workflow_recordseries",
                                                          "RecordSeries (process log)",
                                                           21,        //parent entity
                                                           302,       //new field id
                                                           20,        //child entity
                                                           285,       //child entity primary field
                                                           RelationshipTypeEnum.rtSystem,
                                                           2);


                        // Registers key generation by type code 62 rather than by
                        // liRecordSeriesEntityID. It runs after all record series relationships
                        // exist.
                        modDBSchemaHelper.RegisterEntityKeyGen(loPersist, 62);

                        // Sixth progress unit of the branch.
                        miProgressValue++;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // Eleven audit events follow: add, modify and delete in their own groups,
                        // and eight in egWorkflow.
                        modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|register audit events");
                        // Every record series event is registered against liRecordSeriesEntityID
                        // and passes false as its last argument.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_add",
                                                                  "Add Record Series",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_add,
                                                                  EventGroupEnum.egAdd,
                                                                  false);
                        // The modify event is the only one in egModify.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_modify",
                                                                  "Modify Record Series",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_modify,
                                                                  EventGroupEnum.egModify,
                                                                  false);
                        // The delete event is the only record series event in egDelete.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_delete",
                                                                  "Delete Record Series",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_delete,
                                                                  EventGroupEnum.egDelete,
                                                                  false);
                        // First of the eight workflow events, all grouped as egWorkflow.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_route",
                                                                  "Route Record Series",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_route,
                                                                  EventGroupEnum.egWorkflow,
                                                                  false);
                        // Approval request, followed by rejected, approved and the approval
                        // response.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_approval_request",
                                                                  "Record Series Approval Request",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_approval_request,
                                                                  EventGroupEnum.egWorkflow,
                                                                  false);
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_rejected",
                                                                  "Record Series Rejected",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_rejected,
                                                                  EventGroupEnum.egWorkflow,
                                                                  false);
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_approved",
                                                                  "Record Series Approved",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_approved,
                                                                  EventGroupEnum.egWorkflow,
                                                                  false);
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_approval_response",
                                                                  "Record Series Approval Response",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_approval_response,
                                                                  EventGroupEnum.egWorkflow,
                                                                  false);
                        // The three review events close the list, each registered the same way as
                        // the approval events.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_review_request",
                                                                  "Record Series Review Request",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_review_request,
                                                                  EventGroupEnum.egWorkflow,
                                                                  false);
                        // The display text for the review acknowledge event is Record Series
                        // Reviewed.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_review_acknowledge",
                                                                  "Record Series Reviewed",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_review_acknowledge,
                                                                  EventGroupEnum.egWorkflow,
                                                                  false);
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "recordseries_review_response",
                                                                  "Record Series Review Response",
                                                                  liRecordSeriesEntityID,
                                                                  AuditEventEnum.recordseries_review_response,
                                                                  EventGroupEnum.egWorkflow,
                                                                  false);

                        // Last progress unit of the create branch, bringing it to 10.
                        miProgressValue++;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    }
                    else
                    {
                        // Skip branch used when tblRecordSeries exists. It adds the same 10 units
                        // in one step.
                        miProgressValue = miProgressValue + 10;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    }

                    #region on 14.5.6808.4009
                    // Logged unconditionally, although the string data update only runs for a
                    // database whose GUID differs from its master GUID.
                    modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|modUpgradeHelper.UpdateStringDataTo4009");
                    // Compares this database's GUID with its MasterDBGuid. When they are equal,
                    // both UpdateStringDataTo4009 and the resync near the end are skipped.
                    if (poDB.DBGUID != poDB.MasterDBGuid)
                    {
                        // Called with loPersist, so its changes share the upgrade transaction and
                        // are rolled back with it.
                        modUpgradeHelper.UpdateStringDataTo4009(loPersist);
                    }
                    #endregion

                    // Counted whether or not the string data update ran.
                    miProgressValue = miProgressValue + 10;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    // Only IsVital is checked below. Its presence is taken to mean that every
                    // change in the tblDocument block, including the document type relationships
                    // and the eleven document audit events, is already in place.
                    modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|ADD: New field RecordSeriesID,IsVital,MetadataXML,InheritedMask,MarkForDeletion To tblEntity table");
                    //Document
                    //------
                    //======
                    if (!modDBSchemaHelper.FieldExist("tblDocument", "IsVital", loPersist))
                    {
                        CLoadEntityInfo loLoadEntityInfo = new CLoadEntityInfo();
                        // Documents use entity ID 1 with type code 2. The relationship and audit
                        // event calls in this block pass 1 as the entity.
                        loLoadEntityInfo.EntityID = 1;
                        loLoadEntityInfo.EntityTypeCode = 2;
                        loLoadEntityInfo.SchemaName = "tblDocument";
                        // All fields of this block are new columns, so the flag is false from the
                        // start.
                        loLoadEntityInfo.FieldAlreadyPublished = false;

                        // The document RecordSeriesID lookup targets 62. None of the later appends
                        // in this block assign liStaticFieldId, so this field ID stays in the
                        // variable through the document type loop.
                        liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                        loLoadEntityInfo,
                        0,
                        "RecordSeriesID",
                        "Record Series",
                        "Record Series",
                        DBFieldTypeEnum.ftLookup,
                        0,
                        AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                        62);

                        // Virtual name bound to the document RecordSeriesID lookup.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                               loLoadEntityInfo,
                                                               0,
                                                               "RecordSeriesIDName",
                                                               "RecordSeriesIDName",
                                                               "RecordSeriesIDName",
                                                               DBFieldTypeEnum.ftSmallText,
                                                               0,
                                                               AttributeMetadataFlag.amIsVirtual,
                                                               255,
                                                               "0",
                                                               "255",
                                                               null,
                                                               0,
                                                               liStaticFieldId
                                                               );

                        // First of the six progress steps of this block, which add 1, 1, 1, 1, 1
                        // and 5 for a total of 10.
                        miProgressValue++;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // Documents (1) are the parent and record series the child, with
                        // liQueryListMasterID as its primary field. This is rtSystem with design
                        // mode 0, unlike the restricted linked relationships given to document
                        // types and stacks.
                        modDBSchemaHelper.AddRelationship(loPersist,
                                                             "recordseries_documents",
                                                             "Record Series (Documents)",
                                                             1,
                                                             liStaticFieldId,
                                                             liRecordSeriesEntityID,
                                                             liQueryListMasterID,
                                                             RelationshipTypeEnum.rtSystem,
                                                             0);

                        // Adding IsVital is what marks this block as done on later runs, because
                        // it is the field checked above.
                        modDBSchemaHelper.AppendYesNoField(loPersist,
                                                                 loLoadEntityInfo,
                                                                 0,
                                                                 "IsVital",
                                                                 "Is Vital",
                                                                 "Is Vital",
                                                                 DBFieldTypeEnum.ftYesNo,
                                                                 0,
                                                                 AttributeMetadataFlag.amIsSearchable,
                                                                 "FALSE",
                                                                 "Yes;No",
                                                                 0);

                        // MetadataXML is large text with -1 passed as the size, where small text
                        // fields pass 255.
                        modDBSchemaHelper.AppendStringField(loPersist,
                                                              loLoadEntityInfo,
                                                              0,
                                                              "MetadataXML",
                                                              "MetadataXML",
                                                              "MetadataXML",
                                                              DBFieldTypeEnum.ftLargeText,
                                                              0,
                                                              AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsEditable,
                                                              -1);

                        //Inherite Access Mask
                        modDBSchemaHelper.AppendNumericField(loPersist,
                                                              loLoadEntityInfo,
                                                              0,
                                                              "InheritedMask",
                                                              "InheritedMask",
                                                              "InheritedMask",
                                                              DBFieldTypeEnum.ftInteger,
                                                              0,
                                                              AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsEditable,
                                         4);

                        //MarkForDeletion
                        modDBSchemaHelper.AppendYesNoField(loPersist,
                                                                 loLoadEntityInfo,
                                                                 0,
                                                                 "MarkForDeletion",
                                                                 "Mark For Deletion",
                                                                 "Mark For Deletion",
                                                                 DBFieldTypeEnum.ftYesNo,
                                                                 0,
                                                                 AttributeMetadataFlag.amIsSearchable,
                                                                 "FALSE",
                                                                 "Yes;No",
                                                                 0);

                        //update tblDocument IsVital=false
                        miProgressValue++;
                        // Progress is reported before the UPDATE that fills the new columns.
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // The log names only IsVital, but the UPDATE below also sets InheritedMask
                        // and MarkForDeletion.
                        modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|UPDATE tblDocument SET IsVital");
                        // Fills the new columns on every existing row, since the statement has no
                        // WHERE clause, so existing documents hold false and 0 rather than
                        // whatever the new columns would otherwise contain. DBBool renders false
                        // in the boolean form of the current adaptor.
                        qry.SQL = "UPDATE tblDocument SET IsVital = " + loPersist.Adaptor().DBBool(false) +
                                        ",InheritedMask = 0" +
                                        ",MarkForDeletion = " + loPersist.Adaptor().DBBool(false);

                        // Runs inside the transaction. On a large tblDocument this single
                        // statement touches every row before the commit.
                        loPersist.ExecuteNonQuery(qry);

                        //additional audit events
                        miProgressValue++;
                        // Progress is reported before the audit events.
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // The eleven document events registered next pair one-to-one with the
                        // eleven AuditEventFlag values combined for custom stacks later, from
                        // deletefromarchive to delete_record.
                        modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|add new audit events");
                        // Registered against entity 1, the document entity ID used throughout this
                        // block, in the delete group.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_deletefromarchive",
                                                                  "Delete Document From Archive",
                                                                  1,
                                                                  AuditEventEnum.document_deletefromarchive,
                                                                  EventGroupEnum.egDelete,
                                                                  false);

                        // Mark and unmark as vital sit in egOthers, like the record, archive and
                        // hold events.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_markasvital",
                                                                  "Mark Document As Vital",
                                                                  1,
                                                                  AuditEventEnum.document_markasvital,
                                                                  EventGroupEnum.egOthers,
                                                                  false);

                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_unmarkasvital",
                                                                  "Unmark Document As Vital",
                                                                  1,
                                                                  AuditEventEnum.document_unmarkasvital,
                                                                  EventGroupEnum.egOthers,
                                                                  false);

                        // Mark and unmark as record follow the vital pair in the same egOthers
                        // group.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_markasrecord",
                                                                  "Mark Document As Record",
                                                                  1,
                                                                  AuditEventEnum.document_markasrecord,
                                                                  EventGroupEnum.egOthers,
                                                                  false);

                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_unmarkasrecord",
                                                                  "Unmark Document As Record",
                                                                  1,
                                                                  AuditEventEnum.document_unmarkasrecord,
                                                                  EventGroupEnum.egOthers,
                                                                  false);

                        // The only event in this method registered with true as its last argument.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_archive",
                                                                  "Archive Document",
                                                                  1,
                                                                  AuditEventEnum.document_archive,
                                                                  EventGroupEnum.egOthers,
                                                                  true);

                        // Put on hold and reset on hold form the next egOthers pair.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_putonhold",
                                                                  "Document Put On Hold",
                                                                  1,
                                                                  AuditEventEnum.document_putonhold,
                                                                  EventGroupEnum.egOthers,
                                                                  false);

                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_resetonhold",
                                                                  "Reset Document Put On Hold",
                                                                  1,
                                                                  AuditEventEnum.document_resetonhold,
                                                                  EventGroupEnum.egOthers,
                                                                  false);

                        // Adding to a record series is grouped as egAdd, and its counterpart below
                        // as egDelete.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_addtorecordseries",
                                                                  "Add Document To Record Series",
                                                                  1,
                                                                  AuditEventEnum.document_addtorecordseries,
                                                                  EventGroupEnum.egAdd,
                                                                  false);

                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_deletefromrecordseries",
                                                                  "Delete Document From Record Series",
                                                                  1,
                                                                  AuditEventEnum.document_deletefromrecordseries,
                                                                  EventGroupEnum.egDelete,
                                                                  false);

                        // Third egDelete event of the document set, after delete from archive and
                        // delete from record series.
                        modDBSchemaHelper.SaveSystemAuditEvent(loPersist,
                                                                  "document_delete_record",
                                                                  "Delete Document Marked As Record",
                                                                  1,
                                                                  AuditEventEnum.document_delete_record,
                                                                  EventGroupEnum.egDelete,
                                                                  false);

                        // Progress is reported after the audit events.
                        miProgressValue++;
                        // The document type relationships added next reuse the field ID still held
                        // in liStaticFieldId.
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        //add additional relationship for the doctypes
                        modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|add 'recordseries' relationship to all doctypes");
                        // Selects every entity whose EntityType is 1 so that each document type
                        // gets its own record series relationship. The number is appended to the
                        // SQL as a literal.
                        qry.SQL = "SELECT EntityID,CollectionName FROM tblEntity WHERE EntityType = " + 1;
                        // Runs inside the transaction, so it sees the tblEntity state as changed
                        // earlier in this upgrade.
                        loResult = loPersist.Execute(qry);
                        //new relationship added here
                        miProgressValue++;
                        // Reported before the loop, so progress advances even when no document
                        // type exists.
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                        // A null or empty result skips the loop without error, and the block still
                        // adds 5 more units afterwards.
                        if (loResult != null && loResult.Rows.Count > 0)
                        {
                            // One relationship per returned row. A DBNull in EntityID makes
                            // Convert.ToInt32 throw, which rolls back the whole upgrade.
                            for (int liCount = 0; liCount < loResult.Rows.Count; liCount++)
                            {

                                // The name is recordseries_ plus the lower-cased CollectionName,
                                // and the display name keeps the original casing. The field passed
                                // is liStaticFieldId, which still holds the ID returned for
                                // tblDocument's RecordSeriesID lookup, and the relationship is
                                // rtRestrictedLinked with design mode 1.
                                modDBSchemaHelper.AddRelationship(loPersist,
                                                                      "recordseries_" + Convert.ToString(loResult.Rows[liCount]["CollectionName"]).ToLower(),
                                                                      "Record Series (" + Convert.ToString(loResult.Rows[liCount]["CollectionName"]) + ")",
                                                                      Convert.ToInt32(loResult.Rows[liCount]["EntityID"]),
                                                                      liStaticFieldId,
                                                                      liRecordSeriesEntityID,
                                                                      liQueryListMasterID,
                                                                      RelationshipTypeEnum.rtRestrictedLinked,
                                                                      1);//14.5.6808.4009

                            }

                        }

                        // Closing five units bring the document block to 10, matching the skip
                        // branch.
                        miProgressValue = miProgressValue + 5;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    }
                    else
                    {
                        // Skip branch used when tblDocument already has IsVital. It adds the same
                        // 10 units.
                        miProgressValue = miProgressValue + 10;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    }

                    #region for all custom stack entities
                    // Unlike the document block, the stack work that follows runs without any
                    // field existence check.
                    modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|INSERT: New fields " +
                                                    "RecordSeriesID,StackStatus,IsInWorkflow, IsVital, OnHold." +
                                                    "MetadataXML in all the defined stack");
                    // Custom stacks are the rows with EntityType 0 and IsCustomEntity true. The
                    // boolean is rendered through the adaptor so the comparison matches the
                    // backend's boolean form.
                    qry.SQL = "SELECT EntityID,EntityName,SchemaName,LogicalName,CollectionName,EntityTypeCode " +
                                "FROM tblEntity WHERE EntityType = " + 0 + " AND IsCustomEntity = " + loPersist.Adaptor().DBBool(true);
                    // Runs inside the transaction, after the retention label and record series
                    // entities have been added to tblEntity, so it sees those rows too.
                    loResult = loPersist.Execute(qry);

                    // Added before the loop, so these 10 are counted even when no stack exists.
                    // After a returned result the closing step adds 10 more, or 20 when Execute
                    // returns null.
                    miProgressValue = miProgressValue + 10;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);


                    // Null and empty results are treated differently for progress. An empty table
                    // still passes this check and takes the +10 after the inner check, while a
                    // null result takes the +20 of the else branch.
                    if (loResult != null)
                    {
                        // With zero rows the loop is skipped and only the closing progress step
                        // runs.
                        if (loResult.Rows.Count > 0)
                        {
                            // Each stack is processed with no check that its fields already exist.
                            // The version test at the top is what keeps this loop from running
                            // twice on the same database.
                            for (int liCounter = 0; liCounter < loResult.Rows.Count; liCounter++)
                            {
                                //add the additional field for the entity
                                //RecordSeriesID
                                CLoadEntityInfo loLoadEntityInfo = new CLoadEntityInfo();
                                // The descriptor is rebuilt for each row from the query's columns,
                                // so each append targets that stack's own table. A DBNull in
                                // EntityID or EntityTypeCode makes Convert.ToInt32 throw and rolls
                                // back the whole upgrade.
                                loLoadEntityInfo.EntityID = Convert.ToInt32(loResult.Rows[liCounter]["EntityID"]);
                                loLoadEntityInfo.EntityTypeCode = Convert.ToInt32(loResult.Rows[liCounter]["EntityTypeCode"]);
                                // The same SchemaName also names the table in the UPDATE at the
                                // end of the iteration.
                                loLoadEntityInfo.SchemaName = Convert.ToString(loResult.Rows[liCounter]["SchemaName"]);
                                // Every stack field is a new column, so the flag is always false
                                // here.
                                loLoadEntityInfo.FieldAlreadyPublished = false;

                                // The same RecordSeriesID lookup as for documents, targeting 62.
                                // The returned ID serves this stack's name field and relationship
                                // only and is replaced by StackStatus later in the iteration.
                                liStaticFieldId = modDBSchemaHelper.AppendLookupField(loPersist,
                                loLoadEntityInfo,
                                                                0,
                                                                "RecordSeriesID",
                                                                "Record Series",
                                                                "Record Series",
                                                                DBFieldTypeEnum.ftLookup,
                                                                0,
                                                                AttributeMetadataFlag.amIsSearchable | AttributeMetadataFlag.amIsIndexed,
                                                                62);

                                // Bound to this stack's RecordSeriesID field, not to the document
                                // one used in the document type loop.
                                modDBSchemaHelper.AppendStringField(loPersist,
                                                                       loLoadEntityInfo,
                                                                       0,
                                                                       "RecordSeriesIDName",
                                                                       "RecordSeriesIDName",
                                                                       "RecordSeriesIDName",
                                                                       DBFieldTypeEnum.ftSmallText,
                                                                       0,
                                                                       AttributeMetadataFlag.amIsVirtual,
                                                                       255,
                                                                       "0",
                                                                       "255",
                                                                       null,
                                                                       0,
                                                                       liStaticFieldId
                                                                       );

                                // Named the same way as the document type relationships,
                                // recordseries_ plus the lower-cased collection name, with this
                                // stack as parent and record series as child. rtRestrictedLinked
                                // and design mode 1 also match the document type relationships.
                                modDBSchemaHelper.AddRelationship(loPersist,
                                                                      "recordseries_" + Convert.ToString(loResult.Rows[liCounter]["CollectionName"]).ToLower(),
                                                                      "Record Series (" + Convert.ToString(loResult.Rows[liCounter]["CollectionName"]) + ")",
                                                                       Convert.ToInt32(loResult.Rows[liCounter]["EntityID"]),
                                                                       liStaticFieldId,
                                                                       liRecordSeriesEntityID,
                                                                       liQueryListMasterID,
                                                                       RelationshipTypeEnum.rtRestrictedLinked,
                                                                       1); //14.5.6808.4009

                                //IsVital
                                modDBSchemaHelper.AppendYesNoField(loPersist,
                                                                        loLoadEntityInfo,
                                                                         0,
                                                                         "IsVital",
                                                                         "Is Vital",
                                                                         "Is Vital",
                                                                         DBFieldTypeEnum.ftYesNo,
                                                                         0,
                                                                         AttributeMetadataFlag.amIsSearchable,
                                                                         "FALSE",
                                                                         "Yes;No",
                                                                         0);

                                //OnHold
                                modDBSchemaHelper.AppendYesNoField(loPersist,
                                                            loLoadEntityInfo,
                                                            0,
                                                            "OnHold",
                                                            "On Hold",
                                                            "On Hold",
                                                            DBFieldTypeEnum.ftYesNo,
                                                             0,
                                                            AttributeMetadataFlag.amIsSearchable,
                                                            "FALSE",
                                                            "Yes;No",
                                                            0);

                                //MarkForDeletion
                                modDBSchemaHelper.AppendYesNoField(loPersist,
                                loLoadEntityInfo,
                                0,
                                "MarkForDeletion",
                                "Mark For Deletion",
                                "Mark For Deletion",
                                DBFieldTypeEnum.ftYesNo,
                                 0,
                                AttributeMetadataFlag.amIsSearchable,
                                "FALSE",
                                "Yes;No",
                                0);

                                //IsInWorkflow
                                modDBSchemaHelper.AppendYesNoField(loPersist,
                                loLoadEntityInfo,
                                0,
                                "IsInWorkflow",
                                "In Workflow",
                                "In Workflow",
                                DBFieldTypeEnum.ftYesNo,
                                 0,
                                AttributeMetadataFlag.amIsSearchable,
                                "FALSE",
                                "Yes;No",
                               0);

                                //--------------
                                //metadataxml
                                //--------------
                                modDBSchemaHelper.AppendStringField(loPersist,
                                                                    loLoadEntityInfo,
                                                                    0,
                                                                    "MetadataXML",
                                                                    "MetadataXML",
                                                                    "MetadataXML",
                                                                    DBFieldTypeEnum.ftLargeText,
                                                                    0,
                                                                    AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsEditable,
                                                                    -1);

                                // stackstatus
                                liStaticFieldId = modDBSchemaHelper.AppendEnumeratorField(loPersist,
                                                                        loLoadEntityInfo,
                                                                        0,
                                                                        "StackStatus",
                                                                        "Stack Status",
                                                                        "Stack Status",
                                                                        DBFieldTypeEnum.ftEnumerator,
                                                                        0,
                                                                        AttributeMetadataFlag.amIsRecommended | AttributeMetadataFlag.amIsSearchable,
                                                                        "StackStatusEnum");

                                // StackStatusName binds to the StackStatus enumerator appended
                                // just above and is the last append of the iteration.
                                modDBSchemaHelper.AppendStringField(loPersist,
                                                                        loLoadEntityInfo,
                                                                        0,
                                                                        "StackStatusName",
                                                                        "StackStatusName",
                                                                        "StackStatusName",
                                                                        DBFieldTypeEnum.ftSmallText,
                                                                        0,
                                                                        AttributeMetadataFlag.amIsVirtual,
                                                                        255,
                                                                        "0",
                                                                        "255",
                                                                        null,
                                                                        0,
                                                                        liStaticFieldId
                                                                        );

                                // Updates every row of the stack's table, since there is no WHERE
                                // clause: StackStatus becomes 1 and the four yes/no fields become
                                // false. The statement needs all five columns appended earlier in
                                // this iteration to exist.
                                qry.SQL = "UPDATE " + Convert.ToString(loResult.Rows[liCounter]["SchemaName"]) +
                                        " SET StackStatus = " + 1 +
                                        ",IsVital = " + loPersist.Adaptor().DBBool(false) +
                                        ",IsInWorkflow = " + loPersist.Adaptor().DBBool(false) +
                                        ",OnHold = " + loPersist.Adaptor().DBBool(false) +
                                        ",MarkForDeletion = " + loPersist.Adaptor().DBBool(false);

                                // Runs once per stack inside the transaction. If it fails for one
                                // stack, the changes to every stack processed before it are rolled
                                // back as well.
                                loPersist.ExecuteNonQuery(qry);

                                // EntityName is used here only for the log line.
                                // RegisterAuditEventsEx below reads EntityName and LogicalName
                                // from the row itself.
                                string lsEvent = Convert.ToString(loResult.Rows[liCounter]["EntityName"]);
                                modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|add new audit events for: " + lsEvent);

                                // The same eleven flags are combined with bitwise OR on every
                                // pass. They correspond one-to-one to the document audit events
                                // registered earlier, from deletefromarchive to delete_record.
                                loAuditFlags = AuditEventFlag.aedeletefromarchive
                                             | AuditEventFlag.aemarkasvital
                                             | AuditEventFlag.aeunmarkasvital
                                             | AuditEventFlag.aemarkasrecord
                                             | AuditEventFlag.aeunmarkasrecord
                                             | AuditEventFlag.aearchive
                                             | AuditEventFlag.aeputonhold
                                             | AuditEventFlag.aeresetonhold
                                             | AuditEventFlag.aeaddtorecordseries
                                             | AuditEventFlag.aedeletefromrecordseries
                                             | AuditEventFlag.aedeleterecord;

                                // Registers the events selected by the flags for this stack,
                                // passing its entity ID, logical name and entity name from the
                                // query row.
                                modDBSchemaHelper.RegisterAuditEventsEx(loPersist,
                                                                        Convert.ToInt32(loResult.Rows[liCounter]["EntityID"]),
                                                                        Convert.ToString(loResult.Rows[liCounter]["LogicalName"]),
                                                                        Convert.ToString(loResult.Rows[liCounter]["EntityName"]),
                                                                        loAuditFlags
                                                                        );

                            }

                        }

                        // Counted once after the loop, however many stacks were processed.
                        miProgressValue = miProgressValue + 10;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    }
                    else
                    {
                        // Null result branch. It adds both the 10 for the loop and the 10 that the
                        // non-null path adds after its inner check.
                        miProgressValue = miProgressValue + 20;
                        ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
                    }
                    #endregion
                    //set max values for SchemaName

                    qry.SQL = "UPDATE tblFieldList SET FieldDataType = " + (int)DBFieldTypeEnum.ftSmallText + "," +
                        loPersist.Adaptor().Box("MaxValue") + " = 255,FieldSize = 255,Template = NULL WHERE EntityID = " + 45 + " AND SchemaName = " +
                        loPersist.Adaptor().DBStringW("SchemaName", false, 255);

                    // Updates the tblFieldList row for entity 45 whose SchemaName column holds the
                    // text SchemaName, making it small text with MaxValue and FieldSize of 255 and
                    // no Template. MaxValue is passed through the adaptor's Box before it goes
                    // into the SET list, and the compare value comes from DBStringW with a 255
                    // limit.
                    loPersist.ExecuteNonQuery(qry);
                    //---

                    miProgressValue++;
                    // Single progress unit for the tblFieldList update.
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    // The log line is written even when the resync below is skipped.
                    modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|resysnc all master db tables");
                    // The same master check as for the string data update. A database whose GUID
                    // matches MasterDBGuid skips Resync.
                    if (poDB.DBGUID != poDB.MasterDBGuid)
                    {
                        // Resyncs from the session's MasterDB while the transaction is still open.
                        // If it throws, the catch rolls back all of the schema changes above.
                        poDB.Resync(poSessionCtx.MasterDB);
                    }

                    // Ten units for the resync step, counted whether or not it ran.
                    miProgressValue = miProgressValue + 10;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    // Logged before the version update, so the log shows an attempt even if that
                    // call throws.
                    modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, "UpgradeMasterDB|UPDATE DB Version: " + SDK_DATA_DB_VERSION_3812);
                    // The version is written before the commit. Any earlier failure leaves the
                    // stored version at the 3811 one, so the check at the top lets this step run
                    // again.
                    UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3812.ToString());

                    // Commits everything since BeginTrans. The catch also covers a failing commit
                    // and then issues a rollback.
                    loPersist.EndTrans(dmsHelper.TransactionEnum.commitTransaction);

                    // Final ten units, reported only after a successful commit.
                    miProgressValue = miProgressValue + 10;
                    ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);

                    // Set only after the commit succeeds, so the method returns the new version
                    // only for a committed upgrade.
                    lsDBVersion = SDK_DATA_DB_VERSION_3812.ToString();

                    // Written only on success and pairs with the START line logged before the
                    // transaction.
                    modGeneral.Log(LogHelper.LogType.logDEBUG, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3812));
                }
                catch (Exception ex)
                {
                    // Called before the rollback. The exception is then rethrown with throw ex,
                    // which in .NET starts a new stack trace at this method.
                    sdkb.SDKException.PreserveStackTrace(ex);

                    // Rolls back everything since BeginTrans, including the tblStringData changes
                    // and any version update already made in this run.
                    loPersist.EndTrans(dmsHelper.TransactionEnum.rollbackTransaction);
                    // Propagates the original exception after the rollback, so the caller never
                    // gets a version string from a failed run.
                    throw ex;
                }

            }
            else
            {
                // Reached when the version left by the chained upgrade is anything other than the
                // 3811 one, for example a database already past it. That version is written back
                // unchanged and returned.
                UpdateDataDBVersion(poSessionCtx, poDB, lsPreviousDBVersion);
                // Returns the version as it was found or as the earlier step left it, with no
                // schema work done here.
                lsDBVersion = lsPreviousDBVersion;

                // Adds the full 100 units reserved at the start in one step, so this upgrade's
                // share of the progress total is complete when no work was done.
                miProgressValue = miProgressValue + 100;
                ShowProgress(UpgradeProgress, this, miProgressValue, miMaxProgress);
            }
            //**************************************************************



            return lsDBVersion;

        }
        #endregion
    }
}
