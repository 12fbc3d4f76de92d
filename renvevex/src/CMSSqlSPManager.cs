/*
 * Runs database work for numbered requests. ExecuteStoredProcedure casts the number to
 * StoredProceduresEnum, casts the argument object to the class that request expects and calls one
 * private method. That method builds SQL text by concatenation and runs it through
 * IPersistContext, using its Adaptor() to format dates, booleans, numbers and strings. Boolean
 * results reach the caller as -1 for true and 0 for false; a few handlers return row counts or 1
 * instead. Drafts live under negated IDs and type codes: document 57 of type 1005 has draft -57 of
 * type -1005, and publishing or unpublishing moves rows between the two forms.
 */
using System;
using System.Data;
using System.Globalization;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Keeps no per-call state: every method receives the persistence context and argument object
    /// it needs, and the only fields are the fixed relationship attribute values declared at the
    /// end. One instance can therefore serve any number of requests in sequence, and methods do not
    /// depend on having been called in a particular order.
    /// </summary>
    internal class CMSSqlSPManager
    {
        /// <summary>
        /// Dispatches one request. The int is cast to StoredProceduresEnum without range checking,
        /// so an undefined number simply falls to the default case. The argument object is cast to
        /// the concrete class each handler expects, and a mismatched object throws
        /// InvalidCastException before any SQL runs. lReturn starts at 0 and is only replaced by a
        /// handler's result, so 0 is also what comes back if the error call in the default case
        /// returns normally.
        /// </summary>
        public int ExecuteStoredProcedure(IPersistContext poPersistCtx, int plStoredProcedureID, object poSender, IArguments poArguments)
        {
            int lReturn;

            lReturn = 0;
            // The switch compares the enum value only; any unlisted number, including zero or a
            // negative one, reaches the default branch.
            switch ((StoredProceduresEnum) (plStoredProcedureID))
            {
                case (StoredProceduresEnum.spFieldListView):
                    // Convert.ToInt32 receives the already chosen int, so a true result yields -1
                    // and false yields 0. FieldListView has no path that returns false, so this
                    // request always returns -1 and leaves the built SQL in the argument's SQL
                    // property.
                    lReturn = FieldListView(poPersistCtx, (CFieldListViewArgs)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spDeleteInactiveUsers):
                    // This handler's int is passed through unchanged: it is the number of session
                    // rows the DELETE removed, for example 3 when three idle sessions matched, and
                    // 0 when none did.
                    lReturn = DeleteInactiveUsers(poPersistCtx, (CDeleteInactiveUserArg)(poArguments));
                    break;
                case (StoredProceduresEnum.spCheckoutDocument):
                    lReturn = CheckOutDocument(poPersistCtx, (CCheckoutDocumentArgs)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spUpdateDocVersionInfo):
                    // The version-info update request maps to check-in; -1 means the tblDocument
                    // update touched at least one row, and 0 means no document had that ID.
                    lReturn = CheckInDocument(poPersistCtx, (CCheckinDocumentArgs)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spGetNewEntityTypeCode):
                    // GetNewEntityTypeCode and GetNewEntityID only compute the next value and
                    // write it into the argument object, and neither has a false path, so these
                    // two requests return -1 and the caller reads the value back from its own
                    // arguments.
                    lReturn = GetNewEntityTypeCode(poPersistCtx, (CEntityTypeArgs)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spGetNewEntityID):
                    lReturn = GetNewEntityID(poPersistCtx, (CGetEntityIDArgs)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spCreateTable):
                    // CreateTable has no catch block, so a failing statement throws out of the
                    // dispatcher instead of being turned into 0.
                    lReturn = CreateTable(poPersistCtx, (CCreateTableArgs)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spMapDocFields):
                    // MapDocumentFields, the two virtual-entity mappers and the two relationship
                    // publishers all take a CLoadEntityInfo, so one argument class carries entity
                    // ID, type code, names and masks for every one of them.
                    lReturn = MapDocumentFields(poPersistCtx, (CLoadEntityInfo)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spMapVirtualDraftEntities):
                    lReturn = MapVirtualDraftEntities(poPersistCtx, (CLoadEntityInfo)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spMapVirtualDocTypeEntities):
                    lReturn = MapVirtualDocTypeEntities(poPersistCtx, (CLoadEntityInfo)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spPublishDocTypeSystemRelationship):
                    // Both relationship publishers have no catch block either; a missing row or a
                    // failing helper call propagates as an exception rather than 0.
                    lReturn = PublishDocTypeSystemRelationship(poPersistCtx, (CLoadEntityInfo)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spPublishDataEntitySystemRelationship):
                    lReturn = PublishDataEntitySystemRelationship(poPersistCtx, (CLoadEntityInfo)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spFindAndReplaceValue):
                    lReturn = FindAndReplaceAttributeValue(poPersistCtx, (CUpdatePicklistArg)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spDropTable):
                    // The drop, create-field, create-index and alter handlers catch every
                    // exception and return false, so a failed DDL statement reaches the caller as
                    // 0 and the exception itself is lost.
                    lReturn = DropTable(poPersistCtx, (CTableInfoArg)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spDropField):
                    lReturn = DropField(poPersistCtx, (CFieldInfoArg)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spDropIndex):
                    lReturn = DropIndex(poPersistCtx, (CEntityIndexArg)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spCreateIndex):
                    lReturn = CreateIndex(poPersistCtx, (CEntityIndexArg)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spCreateField):
                    lReturn = CreateField(poPersistCtx, (CFieldInfoArg)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spTableExist):
                    // TableExist is the one boolean handler where false is an ordinary answer: -1
                    // means the probe query ran, and 0 means it failed, which covers a missing
                    // table as well as any other error.
                    lReturn = TableExist(poPersistCtx, (CTableInfoArg)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spInsertEntityPrivileges):
                    // Returns the number of privilege rows inserted instead of -1: with every
                    // listed group present this is 18, and with none of them present it is 0.
                    lReturn = InsertEntityPrivileges(poPersistCtx, (CInsertEntityPrivilegesArgs)(poArguments));
                    break;
                case (StoredProceduresEnum.spEnableFullTextSearch):
                    // The full-text handlers return 1 on success and 0 only when a step reports
                    // failure; when the server has no full-text component they still return 1
                    // without changing anything.
                    lReturn = EnableFullTextSearch(poPersistCtx, (CLoadFTSCatalogInfo)(poArguments));
                    break;
                case (StoredProceduresEnum.spDisableFullTextSearch):
                    lReturn = DisableFullTextSearch(poPersistCtx, (CLoadFTSCatalogInfo)(poArguments));
                    break;
                case (StoredProceduresEnum.spUpdatePrimaryNameData):
                    // UpdatePrimaryNameData returns 1 whenever it finishes, including when the
                    // entity has no primary key field and nothing is updated.
                    lReturn = UpdatePrimaryNameData(poPersistCtx, (CUpdatePrimaryNameFieldArgs)(poArguments));
                    break;
                case (StoredProceduresEnum.spFindAndReplacePathseperator):
                    // UpdatePathSeperator reports true whenever its single statement runs, so -1
                    // here says nothing about how many directory rows changed.
                    lReturn = UpdatePathSeperator(poPersistCtx, (CUpdatePathSeperatorArg)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spAlterField):
                    lReturn = AlterField(poPersistCtx, (CFieldInfoArg)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spUnPublishDocument):
                    // Unpublish, publish-draft and create-draft share CLoadObjectInfo;
                    // CreateDraftOfDocument also writes the new draft's ID and type code back into
                    // that object, so the caller's instance describes the draft afterwards.
                    lReturn = UnPublishDocument(poPersistCtx, (CLoadObjectInfo)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spPublishDraft):
                    // PublishDraft returns false, and so 0, without opening a transaction when the
                    // argument's type code does not reduce to the draft base code.
                    lReturn = PublishDraft(poPersistCtx, (CLoadObjectInfo)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spCreateDraftOfDocument):
                    lReturn = CreateDraftOfDocument(poPersistCtx, (CLoadObjectInfo)(poArguments))?-1:0;
                    break;
                case (StoredProceduresEnum.spInheritObjectLinks):
                    // InheritObjectLinks returns -1 only when both the tag link and folder link
                    // copies were committed, and 0 when any statement threw.
                    lReturn = InheritObjectLinks(poPersistCtx, (CLoadInhertitObjectInfo)(poArguments))?-1:0;
                    break;
                default:
                    // A request number with no case is reported through modErrorHandling with
                    // error number 61442 and the number's text as the only message argument.
                    modErrorHandling.RaiseError(modErrorNumbers.SP_NOT_SUPPORTED, "CMSSqlSPManager:ExecuteStoredProcedure Function", new String[] {plStoredProcedureID.ToString()});
                    break;
            }
            return lReturn;
        }

        /// <summary>
        /// Turns on full-text search for one table column in a fixed order: enable full text for
        /// the database if it is off, create the catalog and register table and column, activate
        /// the table, then start change tracking. Each step builds on the one before, since a table
        /// must be registered in a catalog before it can be activated and tracking works on an
        /// active table. When the server reports no full-text installation, only the empty
        /// transaction is committed and the method still returns 1.
        /// </summary>
        private int EnableFullTextSearch(IPersistContext poPersistCtx, CLoadFTSCatalogInfo poArguments)
        {
            // The transaction is opened before the installation check, so it is committed on the
            // not-installed path too, with nothing in it.
            poPersistCtx.BeginTrans();

            if (IsFTSInstalledOnServer(poPersistCtx) == true)
            {
                // The && short-circuits, so EnableDisableFTSForDB runs only when IsFTSEnabledForDB
                // reports full text is off for the named database; a database already enabled goes
                // straight on to catalog creation.
                if (IsFTSEnabledForDB(poPersistCtx, poArguments.DBName) == false && EnableDisableFTSForDB(poPersistCtx, true) == false)
                    return 0;

                // CreateFTSCatalog does nothing when a catalog of that name already exists, so a
                // repeated call for the same catalog skips table and column registration and
                // continues with activation.
                if ((CreateFTSCatalog(poPersistCtx, poArguments.CatalogName, poArguments.TableName, poArguments.ColumnName) == false))
                    return 0;

                if ((ActivateDeactivateFTSCatalog(poPersistCtx, poArguments.TableName, true) == false))
                    return 0;

                // Tracking starts last, so background index updates begin only after the table has
                // been activated in the same run.
                if ((SetFTSTracking(poPersistCtx, poArguments.TableName, FTSTrackingActionEnum.ftaStart) == false))
                    return 0;
            }

            poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            return 1;
        }

        /// <summary>
        /// Reverses the last two steps of EnableFullTextSearch: background updates and change
        /// tracking are stopped before the table is deactivated. The catalog, its table and column
        /// registration and the database-level setting are left in place, so a later enable finds
        /// the catalog and goes straight to activation. Helper results are not checked, so the
        /// method returns 1 unless a statement throws.
        /// </summary>
        private int DisableFullTextSearch(IPersistContext poPersistCtx, CLoadFTSCatalogInfo poArguments)
        {
            int functionReturnValue = 0;
            poPersistCtx.BeginTrans();

            if ((IsFTSInstalledOnServer(poPersistCtx) == true))
            {
                SetFTSTracking(poPersistCtx, poArguments.TableName, FTSTrackingActionEnum.ftaStop);
                ActivateDeactivateFTSCatalog(poPersistCtx, poArguments.TableName, false);
            }

            poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            functionReturnValue = 1;

            return functionReturnValue;
        }

        /// <summary>
        /// Grants a security entity one privilege row for each of a fixed set of privilege groups.
        /// It first reads which of those groups exist in tblPrivilegeGroup, then inserts a
        /// tblPrivileges row per existing group with a freshly generated ID. All inserts run inside
        /// one transaction committed at the end. The return value counts inserted rows, so groups
        /// absent from the table are skipped without error and only lower the count.
        /// </summary>
        private int InsertEntityPrivileges(IPersistContext poPersistCtx, CInsertEntityPrivilegesArgs poArguments)
        {
            int functionReturnValue = 0;
            // Placeholder only: it is replaced by the current UTC time before the first insert,
            // and no row is ever written with this value.
            DateTime lDate = DateTime.FromOADate(0);
            string lActualPrivID = string.Empty;

            poPersistCtx.BeginTrans();
            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            // The WHERE clause is an OR chain of 18 fixed group IDs. Adding or removing a line
            // here changes which privilege rows every new security entity receives; an ID that has
            // no row in tblPrivilegeGroup produces no privilege and no error.
            lpoQuery.SQL = " SELECT PrivilegeGroupID,Name FROM tblPrivilegeGroup WHERE ";
            lpoQuery.SQL = lpoQuery.SQL + " PrivilegeGroupID = " + 36.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 37.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 38.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 39.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 40.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 41.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 42.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 43.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 44.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 53.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 61.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 73.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 74.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 75.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 76.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 77.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 78.ToString();
            lpoQuery.SQL = lpoQuery.SQL + " OR PrivilegeGroupID = " + 79.ToString();

            // A null or empty result skips the loop, and the method then commits the empty
            // transaction and returns 0.
            DataTable lpoResultSet = poPersistCtx.Execute((IQuery) (lpoQuery));
            if (lpoResultSet != null && lpoResultSet.Rows.Count > 0)
            {
                // Taken once for the whole batch, so every inserted row gets identical CreatedDate
                // and ModifiedDate values.
                lDate = modDateTime.UTCNow();
                CAutoValueGenerator lpoAuto = new CAutoValueGenerator();
                foreach (DataRow lRow in lpoResultSet.Rows)
                {
                    // A new ID is drawn for each row through CAutoValueGenerator with the
                    // privilege ID entity code; the returned text is spliced into the VALUES list
                    // unquoted, so it has to be a plain number.
                    lActualPrivID = lpoAuto.GetNextID(poPersistCtx, (short) (EntityTypeCodeEnum.dePrivilegeID));

                    lpoQuery.SQL = " INSERT INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) VALUES (";
                    lpoQuery.SQL = lpoQuery.SQL + lActualPrivID;
                    // Only PrivilegeGroupID comes from the selected row; SecurityEntityID is the
                    // same argument value for every inserted privilege.
                    lpoQuery.SQL = lpoQuery.SQL + "," + Convert.ToString(lRow["PrivilegeGroupID"]);
                    lpoQuery.SQL = lpoQuery.SQL + "," + poArguments.SecurityEntityID.ToString();
                    lpoQuery.SQL = lpoQuery.SQL + "," + poPersistCtx.Adaptor().DBDateTime(lDate);
                    lpoQuery.SQL = lpoQuery.SQL + "," + poPersistCtx.Adaptor().DBDateTime(lDate);
                    lpoQuery.SQL = lpoQuery.SQL + ")";
                    // The query object is reused and its SQL overwritten each time; iterating is
                    // unaffected because the selected rows were already loaded into the in-memory
                    // DataTable.
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                    functionReturnValue = functionReturnValue + 1;
                }
            }

            // Commit happens once, after all rows, so either every privilege of this call is
            // stored or, if an insert throws, none is committed here.
            poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            return functionReturnValue;
        }

        /// <summary>
        /// Deletes logon sessions that have been idle too long, using either per-application limits
        /// or one global limit. Each entry in InactivityTimeouts pairs an application name prefix
        /// with a limit in minutes; entries with a positive limit become one bracketed condition
        /// each, joined by OR. Only when no entry qualifies does the method fall back to
        /// miTimeoutLimit for every session. No transaction is used, and the result is the row
        /// count reported by ExecuteNonQuery.
        /// </summary>
        private int DeleteInactiveUsers(IPersistContext poPersistCtx, CDeleteInactiveUserArg poArguments)
        {
            int functionReturnValue = 0;

            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            // The statement ends with an open WHERE; exactly one of the two branches below must
            // append a condition for the SQL to be complete.
            lpoQuery.SQL = " DELETE FROM tblLogonSession WHERE ";

            string filter = string.Empty;
            // InactivityTimeouts is read without a null check, so it must be an existing
            // collection, possibly empty; an empty one goes straight to the global limit.
            if(poArguments.InactivityTimeouts.Count > 0)
            {
                string queryPart = string.Empty;
                foreach (var item in poArguments.InactivityTimeouts)
                {
                    // Entries with a zero or negative limit are skipped rather than meaning delete
                    // at once; for example Web=30 and Sync=0 produce only the Web condition, and
                    // Sync sessions are not deleted at all in that call.
                    if(item.Value > 0)
                    {
                        // queryPart is empty for the first kept entry and " OR " afterwards, so
                        // the separator only ever appears between conditions and never before the
                        // first.
                        filter = filter + queryPart;
                        // DATEDIFF with the n datepart counts whole minutes between the last
                        // access and the server's current time; the test is a strict greater-than,
                        // so a session idle exactly 30 minutes survives a limit of 30.
                        filter = filter + " ( DATEDIFF(\"n\", LastAccessedDateTime, GetDate()) > " + poPersistCtx.Adaptor().DBNumber(item.Value.ToString());
                        // The key gets a trailing % before formatting, so a key Web matches Web,
                        // WebApi and any other application name that starts with Web.
                        filter = filter + " AND [AppName] LIKE " + poPersistCtx.Adaptor().DBStringW(item.Key + "%", false, 255) + ")";
                        queryPart = " OR ";
                    }
                    
                }
            }

            // Example: an empty list, or one whose limits are all 0, yields DELETE ... WHERE
            // DATEDIFF(...) > miTimeoutLimit and removes idle sessions of every application alike.
            if(string.IsNullOrEmpty(filter))
                lpoQuery.SQL = lpoQuery.SQL + " DATEDIFF(\"n\", LastAccessedDateTime, GetDate()) > " + poPersistCtx.Adaptor().DBNumber(poArguments.miTimeoutLimit.ToString());

            // Appending filter after the fallback adds nothing in that case, because the fallback
            // is only taken when filter is empty.
            lpoQuery.SQL = lpoQuery.SQL + filter;
            // The count comes straight from ExecuteNonQuery, so it is the number of sessions
            // removed by this single statement.
            functionReturnValue = poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            return functionReturnValue;
        }

        /// <summary>
        /// Copies the current display value of one column of an entity's table into the cached name
        /// columns that other tables keep for that entity's records. It resolves the entity's
        /// primary key column, then runs six UPDATE ... FROM ... INNER JOIN statements, each
        /// matching rows by a base type code and object ID against that key, and stamps them all
        /// with one shared ModifiedDate. Each statement runs on its own without a transaction, and
        /// the method returns 1 whether or not anything was updated.
        /// </summary>
        private int UpdatePrimaryNameData(IPersistContext poPersistCtx, CUpdatePrimaryNameFieldArgs poArguments)
        {
            int functionReturnValue = 0;

            EntityTypeCodeEnum lBaseEntityTypeCode = (EntityTypeCodeEnum)0;
            // Taken once, so every table updated in this call receives the same ModifiedDate.
            DateTime ldtUTCNow = modDateTime.UTCNow();

            // Type codes at or above deArbitraryCode are treated as document types and collapse
            // onto the document base code, because the referencing tables store the base code;
            // smaller codes are used unchanged. For example deArbitraryCode + 5 matches rows
            // tagged with deDocumentBaseEntityTypeCode, while a code below deArbitraryCode matches
            // rows tagged with that very code.
            if (poArguments.EntityTypeCode >= (int) (EntityTypeCodeEnum.deArbitraryCode))
            {
                lBaseEntityTypeCode = EntityTypeCodeEnum.deDocumentBaseEntityTypeCode;
            }
            else
            {
                lBaseEntityTypeCode = (EntityTypeCodeEnum)poArguments.EntityTypeCode;
            }

            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            // The primary key column name is needed as the join target; the boolean literal comes
            // from the adaptor so it matches the database's own form of true.
            lpoQuery.SQL = "SELECT SchemaName FROM tblFieldList WHERE IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND EntityID = " + poArguments.EntityID.ToString();
            string lsPrimaryKeyField = poPersistCtx.ExecuteScalar((IQuery)(lpoQuery), "");
            // With an empty string as the fallback, an entity without a primary key row in
            // tblFieldList skips every update below, yet the method still returns 1.
            if (lsPrimaryKeyField.Length != 0)
            {
                //update tblDocument
                lpoQuery.SQL =
                    " UPDATE tblDocument " +
                    " SET tblDocument.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(ldtUTCNow) +
                    " ,tblDocument.ParentDataEntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName +
                    " FROM tblDocument AS d INNER JOIN " + poArguments.TableSchemaName + " " +
                    " ON (d.ParentDataEntityTypeCode = " + (int) (lBaseEntityTypeCode) + " AND d.ParentDataEntityObjectID = " + poArguments.TableSchemaName + "." + lsPrimaryKeyField + ")";
                // TableSchemaName and ColumnSchemaName are concatenated directly into the SET and
                // ON clauses, so they must be valid identifiers in this database; the join limits
                // the update to documents whose parent is a record of this table.
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));


                //update tblEntityLink for link to
                lpoQuery.SQL =
                    " UPDATE tblEntityLink " +
                    " SET tblEntityLink.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(ldtUTCNow) +
                    " ,tblEntityLink.LinkToEntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName +
                    " FROM tblEntityLink AS e INNER JOIN " + poArguments.TableSchemaName + " " +
                    " ON (e.LinkToBaseETC = " + (int) (lBaseEntityTypeCode) + " AND e.LinkToEntityObjectID = " + poArguments.TableSchemaName + "." + lsPrimaryKeyField + ")";
                // This statement touches only the target side of each link, matched on
                // LinkToBaseETC and LinkToEntityObjectID; the next one handles the source side
                // separately, because a record can sit on either end of a link.
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));


                //update tblEntityLink for link from
                lpoQuery.SQL =
                    " UPDATE tblEntityLink " +
                    " SET tblEntityLink.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(ldtUTCNow) +
                    " ,tblEntityLink.LinkFromEntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName +
                    " FROM tblEntityLink AS e INNER JOIN " + poArguments.TableSchemaName + " " +
                    " ON (e.LinkFromBaseETC = " + (int) (lBaseEntityTypeCode) + " AND e.LinkFromEntityObjectID = " + poArguments.TableSchemaName + "." + lsPrimaryKeyField + ")";
                // Source-side names are refreshed independently, so a link between two records of
                // the same table gets both of its cached names updated by the two statements.
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));


                //update security tblExtLabelAce
                lpoQuery.SQL =
                    " UPDATE tblExtLabelAce " +
                    " SET tblExtLabelAce.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(ldtUTCNow) +
                    " ,tblExtLabelAce.EntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName +
                    " FROM tblExtLabelAce AS e INNER JOIN " + poArguments.TableSchemaName + " " +
                    " ON (e.BaseEntityTypeCode = " + (int) (lBaseEntityTypeCode) + " AND e.EntityObjectID = " + poArguments.TableSchemaName + "." + lsPrimaryKeyField + ")";
                // Label ACE rows, process links and comments all use the same BaseEntityTypeCode
                // plus EntityObjectID pair, so the same join shape serves each of them.
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                //update tblEntityProcessLink
                   
                lpoQuery.SQL =
                    " UPDATE tblEntityProcessLink " +
                    " SET tblEntityProcessLink.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(ldtUTCNow) +
                    " ,tblEntityProcessLink.EntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName +
                    " FROM tblEntityProcessLink AS e " +
                    " INNER JOIN " + poArguments.TableSchemaName + " " +
                    " ON (e.BaseEntityTypeCode = " + (int) (lBaseEntityTypeCode) + " AND e.EntityObjectID = " + poArguments.TableSchemaName + "." + lsPrimaryKeyField + ") ";

                // Process links are matched on the same pair of columns and stamped with the same
                // timestamp as the tables before.
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                //update tblComment

                lpoQuery.SQL =
                    " UPDATE tblComment " +
                    " SET tblComment.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(ldtUTCNow) +
                    " ,tblComment.EntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName +
                    " FROM tblComment AS c INNER JOIN " + poArguments.TableSchemaName + " " +
                    " ON (c.BaseEntityTypeCode = " + (int) (lBaseEntityTypeCode) + " AND c.EntityObjectID = " + poArguments.TableSchemaName + "." + lsPrimaryKeyField + ") ";
                // Running the tables one at a time means a failure partway leaves the earlier
                // tables updated and the later ones unchanged.
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

            }

            functionReturnValue = 1;
            return functionReturnValue;
        }

        /// <summary>
        /// Builds, but does not run, the SELECT used to list field definitions and hands it back in
        /// poArguments.SQL. Entity ID 0 lists the fields of every entity; a non-zero ID lists that
        /// entity's own fields plus inherited fields from tblEntityMap whose Scope is bottom-up.
        /// Super-admins get all three permission flags as constant 1; everyone else gets them
        /// computed from the field's ACE rows and the label ACEs of their user ID, groups and
        /// everyone. Placeholders such as :UserID are filled by plain text replacement before
        /// returning.
        /// </summary>
        private bool FieldListView(IPersistContext poPersistCtx, CFieldListViewArgs poArguments)
        {
            string lsSQL = string.Empty;

            // Entity ID 0 adds no WHERE clause at all, so every field row of every entity is
            // listed.
            if (poArguments.EntityID == 0)
            {
                // The super-admin form needs no ACE joins: it joins only the owning entity, the
                // referenced entity and the label name, and reports every field as not inherited.
                if (poArguments.IsInSuperAdminRole)
                {
                    lsSQL = " SELECT %0 FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName,FieldList_Ext.[Description],FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull,FieldList_Ext.DefaultValue, " +
                    "    FieldList_Ext.[MinValue],FieldList_Ext.[MaxValue],FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection, " +
                    "    FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,FieldList_Ext.IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask, " +
                    "    FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                    "    tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,tblSecurityLabel.Name AS SecurityLabelIDName, " +
                    "    1 AS CanViewData, 1 AS CanEnterData,1 AS CanModifyData,0 AS IsInherited " +
                    " FROM (((tblFieldList AS FieldList_Ext INNER JOIN tblEntity ON tblEntity.EntityID = FieldList_Ext.EntityID)" +
                    "    LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = FieldList_Ext.ReferencedEntityTypeCode)" +
                    "    LEFT JOIN tblSecurityLabel ON FieldList_Ext.SecurityLabelID=tblSecurityLabel.SecurityLabelID) ";
                }
                else
                {
                    // Non-admin permission for each of add, view and modify is ((~R) | (~S)) & (S
                    // | A): R is the bit from the field's add-type tblExtLabelAce row, S the bit
                    // from its sharing-type row (1 when the field has neither label nor sharing
                    // row), and A the highest bit granted by label ACEs to the user, groups or
                    // everyone. Example: no label and no ACE rows gives R=0, S=1, so (-1 | -2) &
                    // (1 | 0) = 1. A field with an R bit and a label but no sharing row gives S=0,
                    // so the result is just A.
                    lsSQL = " SELECT %0 FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName,FieldList_Ext.[Description],FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull,FieldList_Ext.DefaultValue, " +
                    "       FieldList_Ext.[MinValue],FieldList_Ext.[MaxValue],FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection, " +
                    "       FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,FieldList_Ext.IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask, " +
                    "       FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                    "       FieldList_Ext.EntityIDName,FieldList_Ext.EntityTypeCode,FieldList_Ext.ReferencedEntityTypeCodeName,SecurityLabelACE_Bits.SecurityLabelIDName, " +
                    "       (((~R_Add) | (~ISNULL(S_Add,0))) & (ISNULL(S_Add,0) | ISNULL(A_Add,0))) AS CanEnterData, " +
                    "       (((~R_View) | (~ISNULL(S_View,0))) & (ISNULL(S_View,0) | ISNULL(A_View,0))) AS CanViewData, " +
                    "       (((~R_Modify) | (~ISNULL(S_Modify,0))) & (ISNULL(S_Modify,0) | ISNULL(A_Modify,0))) AS CanModifyData,0 AS IsInherited " +
                    " FROM (SELECT tblFieldList.FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName,tblFieldList.FieldName,tblFieldList.[Description],tblFieldList.FieldDataType,tblFieldList.ReferencedEntityTypeCode,tblFieldList.FieldPosition,tblFieldList.HasListData,tblFieldList.AllowNull,tblFieldList.DefaultValue, " +
                    "       tblFieldList.[MinValue],tblFieldList.[MaxValue],tblFieldList.FieldSize,tblFieldList.UniqueValues,tblFieldList.AutoGenerate,tblFieldList.Template,tblFieldList.LastGeneratedValue,tblFieldList.StepValue,tblFieldList.AutoGenerateConst,tblFieldList.PrecisionValue,tblFieldList.AllowMultipleSelection, " +
                    "       tblFieldList.IsRecommended,tblFieldList.IsValidForQuery,tblFieldList.DisplayMask,tblFieldList.PublishState,tblFieldList.AttributeOf,tblFieldList.IsPrimaryNameField,tblFieldList.IsPrimaryKey,tblFieldList.IsCustomField,tblFieldList.FTSEnabled,tblFieldList.IsVirtual,tblFieldList.FieldTypeMask, " +
                    "       tblFieldList.IsIndexed,tblFieldList.CreatedDate,tblFieldList.ModifiedDate,tblFieldList.IsEditable,tblFieldList.BooleanBitMask,tblFieldList.SecurityLabelID,tblFieldList.CreatorID,tblFieldList.OwnerID,tblFieldList.OwningGroupID,tblFieldList.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                    "       tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,  " +
                    "       CASE WHEN tblExtLabelAce.PermissionBitMask IS NULL THEN 0 ELSE (tblExtLabelAce.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_Add) + " ) END AS R_Add,  " +
                    "       CASE WHEN tblExtLabelAce.PermissionBitMask IS NULL THEN 0 ELSE (tblExtLabelAce.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_View) + " ) END AS R_View,  " +
                    "       CASE WHEN tblExtLabelAce.PermissionBitMask IS NULL THEN 0 ELSE (tblExtLabelAce.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_Modify) + " ) END AS R_Modify,  " +
                    "       CASE WHEN (SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL) THEN 1 ELSE (ShareLabel.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_Add) + " ) END AS S_Add,  " +
                    "       CASE WHEN (SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL) THEN 1 ELSE (ShareLabel.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_View) + " ) END AS S_View,  " +
                    "       CASE WHEN (SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL) THEN 1 ELSE (ShareLabel.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_Modify) + " ) END AS S_Modify   " +
                    "  FROM (((tblFieldList INNER JOIN tblEntity ON tblEntity.EntityID = tblFieldList.EntityID)" +
                    "     LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = tblFieldList.ReferencedEntityTypeCode)" +
                    "     LEFT JOIN tblExtLabelAce ON (tblFieldList.FieldListID = tblExtLabelAce.EntityObjectID AND " +
                    " tblExtLabelAce.EntityTypeCode = " +  (int) (EntityTypeCodeEnum.deFieldID) + "  AND tblExtLabelAce.AceAccessTypeMask = " +  (int) (AceAccessTypeMaskEnum.deACEATMask_Add) + ")) " ;             
                    // The label subquery groups by label and takes MAX of each masked bit, so a
                    // single granting row among the user's, any group's or everyone's ACEs is
                    // enough to set A for that label.
                    lsSQL = lsSQL + "    LEFT JOIN tblExtLabelAce AS ShareLabel ON (tblFieldList.FieldListID = ShareLabel.EntityObjectID AND " +
                    " ShareLabel.EntityTypeCode = " +  (int) (EntityTypeCodeEnum.deFieldID) + "  AND ShareLabel.AceAccessTypeMask = " +  (int) (AceAccessTypeMaskEnum.deACEATMask_Sharing) + "))" +
                    " AS FieldList_Ext     LEFT JOIN   " +
                    " (SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName, " +
                    " Max(tblSecurityLabelAce.PermissionBitMask & 1) AS A_Add,Max(tblSecurityLabelAce.PermissionBitMask & 2) AS A_View, " +
                    " Max(tblSecurityLabelAce.PermissionBitMask & 4) AS A_Modify" +
                    "        FROM (tblSecurityLabel INNER JOIN tblSecurityLabelAce ON tblSecurityLabel.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID) " +
                    "            INNER JOIN tblFieldList ON tblFieldList.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID" +
                    "       WHERE (((tblSecurityLabelAce.PrincipalID)=:UserID) AND ((tblSecurityLabelAce.PrincipalType)=" + 2 + "))" +
                    "        OR (((tblSecurityLabelAce.PrincipalID) In (:GroupID)) AND ((tblSecurityLabelAce.PrincipalType)=" + 1 + "))" +
                    "        OR (((tblSecurityLabelAce.PrincipalID)=" + ((int)ACEPrincipalsEnum.deEveryone) + ") AND ((tblSecurityLabelAce.PrincipalType)=" + 4 + "))" +
                    "       GROUP BY tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name) " +
                    " AS SecurityLabelACE_Bits " +
                    " ON FieldList_Ext.SecurityLabelID=SecurityLabelACE_Bits.SecurityLabelID ";

                    // Replace substitutes every occurrence, so the user's ID reaches the label
                    // subquery; its ToString text is inserted unquoted.
                    lsSQL = lsSQL.Replace(":UserID", poArguments.UserID.ToString());
                    // An empty or null group list becomes 0 so that the IN (...) list stays valid
                    // SQL; otherwise ToNumericIdList rewrites it so only parsed integers reach the
                    // SQL, and a non-numeric entry throws FormatException out of the method.
                    if (string.IsNullOrEmpty(poArguments.UserGroups))
                    {
                        lsSQL = lsSQL.Replace(":GroupID", "0");
                    }
                    else
                    {
                        lsSQL = lsSQL.Replace(":GroupID", ToNumericIdList(poArguments.UserGroups));
                    }
                }
            }
            else
            {
                if (poArguments.IsInSuperAdminRole)
                {
                    // For a specific entity, IsPrimaryKey and IsInherited depend on whether a
                    // field belongs to the entity itself or to its negated ID, the form draft
                    // entities use. Example: EntityID 120 substitutes 120 for :EntityID and -120
                    // for :NEntityID, so fields of entity 120 or -120 keep their key flag and
                    // report IsInherited 0, while fields from other mapped entities report key 0
                    // and IsInherited 1.
                    lsSQL = " SELECT %0 FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName,FieldList_Ext.[Description],FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull,FieldList_Ext.DefaultValue, "  +
                    "    FieldList_Ext.[MinValue],FieldList_Ext.[MaxValue],FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection, " +
                    "    FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,CASE WHEN (FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID) THEN FieldList_Ext.IsPrimaryKey ELSE 0 END AS IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask, " +
                    "    FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                    "    tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,tblSecurityLabel.Name AS SecurityLabelIDName, " +
                    "    1 AS CanViewData, 1 AS CanEnterData,1 AS CanModifyData,CASE WHEN (FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID) THEN 0 ELSE 1 END AS IsInherited " +
                    " FROM (((tblFieldList AS FieldList_Ext INNER JOIN tblEntity ON tblEntity.EntityID = FieldList_Ext.EntityID)" +
                    "    LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = FieldList_Ext.ReferencedEntityTypeCode)" +
                    "    LEFT JOIN tblSecurityLabel ON FieldList_Ext.SecurityLabelID=tblSecurityLabel.SecurityLabelID) " +
                    " WHERE FieldList_Ext.EntityID IN ( SELECT InheritedEntityID " +
                    "                    FROM tblEntityMap" +
                    "                    WHERE tblEntityMap.EntityID = :EntityID) " +
                    " AND (FieldList_Ext.EntityID = :EntityID OR (FieldList_Ext.EntityID <> :EntityID AND FieldList_Ext.Scope = " + (int) (FieldScopeTypeEnum.deScopeBottomUp) + " ))";

                    // The placeholders do not overlap, because :NEntityID has N right after the
                    // colon, so replacing :EntityID first cannot corrupt :NEntityID.
                    lsSQL = lsSQL.Replace(":EntityID", poArguments.EntityID.ToString());
                    lsSQL = lsSQL.Replace(":NEntityID", (-1 * poArguments.EntityID).ToString());
                }
                else
                {
                    // The non-admin specific-entity form applies the inheritance filter inside the
                    // inner subquery, before the ACE columns are computed, and narrows the label
                    // subquery to fields of this entity or of the entity named in its InheritsFrom
                    // column.
                    lsSQL = " SELECT %0 FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName,FieldList_Ext.[Description],FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull,FieldList_Ext.DefaultValue, " +
                    "       FieldList_Ext.[MinValue],FieldList_Ext.[MaxValue],FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection, " +
                    "       FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,CASE WHEN (FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID) THEN FieldList_Ext.IsPrimaryKey ELSE 0 END AS IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask, " +
                    "       FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                    "       FieldList_Ext.EntityIDName,FieldList_Ext.EntityTypeCode,FieldList_Ext.ReferencedEntityTypeCodeName,SecurityLabelACE_Bits.SecurityLabelIDName, " +
                    "       (((~R_Add) | (~ISNULL(S_Add,0))) & (ISNULL(S_Add,0) | ISNULL(A_Add,0))) AS CanEnterData, " +
                    "       (((~R_View) | (~ISNULL(S_View,0))) & (ISNULL(S_View,0) | ISNULL(A_View,0))) AS CanViewData, " +
                    "       (((~R_Modify) | (~ISNULL(S_Modify,0))) & (ISNULL(S_Modify,0) | ISNULL(A_Modify,0))) AS CanModifyData,CASE WHEN (FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID) THEN 0 ELSE 1 END AS IsInherited " +
                    " FROM (SELECT tblFieldList.FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName,tblFieldList.FieldName,tblFieldList.[Description],tblFieldList.FieldDataType,tblFieldList.ReferencedEntityTypeCode,tblFieldList.FieldPosition,tblFieldList.HasListData,tblFieldList.AllowNull,tblFieldList.DefaultValue, " +
                    "       tblFieldList.[MinValue],tblFieldList.[MaxValue],tblFieldList.FieldSize,tblFieldList.UniqueValues,tblFieldList.AutoGenerate,tblFieldList.Template,tblFieldList.LastGeneratedValue,tblFieldList.StepValue,tblFieldList.AutoGenerateConst,tblFieldList.PrecisionValue,tblFieldList.AllowMultipleSelection, " +
                    "       tblFieldList.IsRecommended,tblFieldList.IsValidForQuery,tblFieldList.DisplayMask,tblFieldList.PublishState,tblFieldList.AttributeOf,tblFieldList.IsPrimaryNameField,tblFieldList.IsPrimaryKey,tblFieldList.IsCustomField,tblFieldList.FTSEnabled,tblFieldList.IsVirtual,tblFieldList.FieldTypeMask, " +
                    "       tblFieldList.IsIndexed,tblFieldList.CreatedDate,tblFieldList.ModifiedDate,tblFieldList.IsEditable,tblFieldList.BooleanBitMask,tblFieldList.SecurityLabelID,tblFieldList.CreatorID,tblFieldList.OwnerID,tblFieldList.OwningGroupID,tblFieldList.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                    "       tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,  " +
                    "       CASE WHEN tblExtLabelAce.PermissionBitMask IS NULL THEN 0 ELSE (tblExtLabelAce.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_Add) + " ) END AS R_Add,  " +
                    "       CASE WHEN tblExtLabelAce.PermissionBitMask IS NULL THEN 0 ELSE (tblExtLabelAce.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_View) + " ) END AS R_View,  " +
                    "       CASE WHEN tblExtLabelAce.PermissionBitMask IS NULL THEN 0 ELSE (tblExtLabelAce.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_Modify) + " ) END AS R_Modify,  " +
                    "       CASE WHEN (SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL) THEN 1 ELSE (ShareLabel.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_Add) + " ) END AS S_Add,  " +
                    "       CASE WHEN (SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL) THEN 1 ELSE (ShareLabel.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_View) + " ) END AS S_View,  " +
                    "       CASE WHEN (SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL) THEN 1 ELSE (ShareLabel.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_Modify) + " ) END AS S_Modify   " +
                    "  FROM (((tblFieldList INNER JOIN tblEntity ON tblEntity.EntityID = tblFieldList.EntityID)" +
                    "     LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = tblFieldList.ReferencedEntityTypeCode)" +
                    "     LEFT JOIN tblExtLabelAce ON (tblFieldList.FieldListID = tblExtLabelAce.EntityObjectID AND  " +
                    " tblExtLabelAce.EntityTypeCode = " + (int) (EntityTypeCodeEnum.deFieldID) + "  AND tblExtLabelAce.AceAccessTypeMask = " + (int) (AceAccessTypeMaskEnum.deACEATMask_Add) + "))" +
                    "     LEFT JOIN tblExtLabelAce AS ShareLabel ON (tblFieldList.FieldListID = ShareLabel.EntityObjectID AND  " +
                    " ShareLabel.EntityTypeCode = " + (int) (EntityTypeCodeEnum.deFieldID) + " AND ShareLabel.AceAccessTypeMask = " + (int) (AceAccessTypeMaskEnum.deACEATMask_Sharing) + ") " +
                    "      WHERE tblFieldList.EntityID IN ( SELECT InheritedEntityID " +
                    "                    FROM tblEntityMap " +
                    "                    WHERE tblEntityMap.EntityID = :EntityID) " +
                    " AND (tblFieldList.EntityID = :EntityID OR (tblFieldList.EntityID <> :EntityID AND tblFieldList.Scope = " + (int) (FieldScopeTypeEnum.deScopeBottomUp) + " ))  ) " +
                    " AS FieldList_Ext    " +
                    " LEFT JOIN  " +
                    " (SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName, " +
                    " Max(tblSecurityLabelAce.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_Add) + ") AS A_Add," +
                    " Max(tblSecurityLabelAce.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_View) + ") AS A_View, " +
                    " Max(tblSecurityLabelAce.PermissionBitMask & " + (int) (AceAccessTypeMaskEnum.deACEATMask_Modify) + ") AS A_Modify" +
                    "        FROM (tblSecurityLabel INNER JOIN tblSecurityLabelAce ON tblSecurityLabel.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID) " +
                    "            INNER JOIN tblFieldList ON tblFieldList.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID" +
                    "       WHERE (((tblSecurityLabelAce.PrincipalID)=:UserID) AND ((tblSecurityLabelAce.PrincipalType)=" + (int) (ACEPrincipalTypeEnum.deUser) + "))" +
                    "        OR (((tblSecurityLabelAce.PrincipalID) In (:GroupID)) AND ((tblSecurityLabelAce.PrincipalType)=" + (int) (ACEPrincipalTypeEnum.deGroup) + "))" +
                    "        OR (((tblSecurityLabelAce.PrincipalID)=" + (int) (ACEPrincipalsEnum.deEveryone) + ") AND ((tblSecurityLabelAce.PrincipalType)=" + (int) ACEPrincipalTypeEnum.deEveryone + "))" +
                    "        AND (tblFieldList.EntityID = :EntityID OR tblFieldList.EntityID IN ( SELECT InheritsFrom " +
                    "                                                FROM tblEntity" +
                    "                                                WHERE tblEntity.EntityID = :EntityID))" +
                    "       GROUP BY tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name) " +
                    " AS SecurityLabelACE_Bits " +
                    " ON FieldList_Ext.SecurityLabelID=SecurityLabelACE_Bits.SecurityLabelID ";

                    // All four placeholders are filled here; as above, :EntityID and :NEntityID
                    // are independent and :GroupID is handled next.
                    lsSQL = lsSQL.Replace(":EntityID", poArguments.EntityID.ToString());
                    lsSQL = lsSQL.Replace(":NEntityID", (-1 * poArguments.EntityID).ToString());
                    lsSQL = lsSQL.Replace(":UserID", poArguments.UserID.ToString());
                    // Unlike the entity-0 branch, this test reads Length directly, so UserGroups
                    // must be non-null here; an empty string again becomes 0.
                    if (poArguments.UserGroups.Length == 0)
                    {
                        lsSQL = lsSQL.Replace(":GroupID", "0");
                    }
                    else
                    {
                        lsSQL = lsSQL.Replace(":GroupID", ToNumericIdList(poArguments.UserGroups));
                    }
                }
            }

            // Without RetriveAllRecords the %0 marker stays in the text right after SELECT, left
            // for whatever consumes poArguments.SQL; with it the marker is simply removed.
            if (poArguments.RetriveAllRecords)
            {
                lsSQL = lsSQL.Replace("%0", "");
            }

            // The built text is the method's real result; nothing is executed here, so a malformed
            // query only surfaces when the caller runs poArguments.SQL.
            poArguments.SQL = lsSQL;


            return true;
        }

        /// <summary>
        /// Rewrites every occurrence of Find with ReplaceWith inside DirectoryPath for the
        /// directories of one file store. REPLACE works on the whole path string, so Find '\' with
        /// ReplaceWith '/' turns 'a\b\c' into 'a/b/c'. Directories of other file stores are
        /// untouched, no transaction is used, and the method returns true whenever the statement
        /// does not throw.
        /// </summary>
        private bool UpdatePathSeperator(IPersistContext poPersistCtx,CUpdatePathSeperatorArg poArguments)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            // Both strings are formatted as wide string literals by the adaptor, and FileStoreID
            // is inserted as its plain text.
            lpoQuery.SQL = "UPDATE [tblDirectory] SET [DirectoryPath] = REPLACE([DirectoryPath]," +
                            poPersistCtx.Adaptor().DBStringW(poArguments.Find, false, 255) +
                            "," + poPersistCtx.Adaptor().DBStringW(poArguments.ReplaceWith, false, 255) +
                            ") WHERE FileStoreID = " + poArguments.FileStoreID.ToString();
            poPersistCtx.ExecuteNonQuery((IQuery)(lpoQuery));

            return true;
        }

        /// <summary>
        /// Replaces a stored value in one attribute column of a table. Table and column names go
        /// through the adaptor's Box before being concatenated. Single-value picklists match the
        /// whole stored value; multi-value picklists substitute the found text inside every value
        /// that contains it. Each branch runs one UPDATE without a transaction and returns true
        /// unless it throws.
        /// </summary>
        private bool FindAndReplaceAttributeValue(IPersistContext poPersistCtx, CUpdatePicklistArg poArguments)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery() ;
            string lsTableName = poPersistCtx.Adaptor().Box(poArguments.TableName);
            string lsAttributeName = poPersistCtx.Adaptor().Box(poArguments.AttributeName);
            if (poArguments.IsMultiPicklist == false)
            {
                // An empty or null ReplaceWith clears matching cells to NULL instead of writing an
                // empty string; this rule applies only in the single-value branch.
                if (string.IsNullOrEmpty(poArguments.ReplaceWith))
                {
                    lpoQuery.SQL = "UPDATE " + lsTableName + " SET " + lsAttributeName + " = NULL" +
                                   " WHERE " + lsAttributeName + " = " + poPersistCtx.Adaptor().DBStringW(poArguments.Find, false, 255);
                }
                else
                {
                    // Only cells exactly equal to Find change; a cell holding Find as part of a
                    // longer value is left as it is.
                    lpoQuery.SQL = "UPDATE " + lsTableName + " SET " + lsAttributeName + " = " + poPersistCtx.Adaptor().DBStringW(poArguments.ReplaceWith, false, 255) +
                                    "  WHERE " + lsAttributeName + " = " + poPersistCtx.Adaptor().DBStringW(poArguments.Find, false, 255);
                }
                poPersistCtx.ExecuteNonQuery((IQuery)(lpoQuery));
            }
            else
            {
                // Here REPLACE works on substrings: a stored 'Red;Blue' with Find 'Blue' and
                // ReplaceWith 'Green' becomes 'Red;Green'. The LIKE '%Find%' filter limits the
                // rewrite to rows containing the text, and an empty ReplaceWith removes the text
                // instead of nulling the cell.
                lpoQuery.SQL = "UPDATE " + lsTableName  + " SET " + lsAttributeName  + " = REPLACE(" +
                                    lsAttributeName + "," + poPersistCtx.Adaptor().DBStringW(poArguments.Find, false, 255) + "," +
                                    poPersistCtx.Adaptor().DBStringW(poArguments.ReplaceWith, false, 255) +
                                    ") WHERE " + lsAttributeName + " LIKE " +
                                     poPersistCtx.Adaptor().DBStringW("%" + poArguments.Find + "%", false, 255);
                poPersistCtx.ExecuteNonQuery((IQuery)(lpoQuery));
            }

            return true;
        }

        /// <summary>
        /// Probes for a table by selecting from it with a condition that is never true, so no rows
        /// are read but the statement fails if the table cannot be resolved. Any exception,
        /// whatever its cause, is reported as false, and a non-null result as true.
        /// </summary>
        private bool TableExist(IPersistContext poPersistCtx, CTableInfoArg poArguments)
        {
            bool functionReturnValue = false;

            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            // TableName is concatenated without boxing, so names that need brackets must already
            // carry them.
            lpoQuery.SQL = "SELECT * FROM " + poArguments.TableName + " WHERE 1=2 ";
            try
            {
                functionReturnValue = poPersistCtx.Execute((IQuery)lpoQuery) != null ;
            }
            catch
            {
                functionReturnValue = false;
            }


            return functionReturnValue;
        }

        /// <summary>
        /// Drops the named table as given, without boxing; any failure, including a table that does
        /// not exist, returns false instead of throwing.
        /// </summary>
        private bool DropTable(IPersistContext poPersistCtx, CTableInfoArg poArguments)
        {
            try
            {
                CPassThroughQuery lpoQuery = new CPassThroughQuery();
                lpoQuery.SQL = "DROP TABLE " + poArguments.TableName;
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            }
            catch
            {
                // ignore
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes a column in the order SQL Server requires: first the idx_ index created for
        /// indexed fields, then any default constraint, then the column itself, because a column
        /// with a dependent index or default constraint cannot be dropped. The steps are not in a
        /// transaction, so a failure after the index drop leaves the index gone and the column
        /// still present; any failure returns false.
        /// </summary>
        private bool DropField(IPersistContext poPersistCtx, CFieldInfoArg poArguments)
        {
            try
            {
                CPassThroughQuery lpoQuery = new CPassThroughQuery();

                if ((poArguments.Attributes & (int) (DBFieldAttributesEnum.dfaIndexed)) == (int) (DBFieldAttributesEnum.dfaIndexed))
                {
                    // The index name follows the idx_FieldName convention used by CreateField,
                    // AlterField and CreateTable, so only indexes created through those methods
                    // are found under this name.
                    lpoQuery.SQL = " DROP INDEX [" + poArguments.TableName + "].[idx_" + poArguments.FieldName + "] ";
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                }

                // The default constraint's generated name is not known in advance, so it is looked
                // up in the catalog views by joining the column's default_object_id to
                // sys.default_constraints.
                lpoQuery.SQL = "SELECT c.name FROM sys.all_columns a INNER JOIN sys.Tables b ON a.object_id = b.object_id INNER JOIN sys.default_constraints c ON a.default_object_id = c.object_id WHERE b.name=" + poPersistCtx.Adaptor().DBStringW(poArguments.TableName, false, 255) +
                                   " AND a.name = " + poPersistCtx.Adaptor().DBStringW(poArguments.FieldName, false, 255);
                // An empty result after Trim means the column has no default and the constraint
                // step is skipped.
                string lsDefaultValueConstraintName = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "").Trim();
                if (lsDefaultValueConstraintName.Length != 0)
                {
                    // The constraint name is used exactly as the catalog returned it, without
                    // brackets.
                    lpoQuery.SQL = "ALTER TABLE [" + poArguments.TableName + "] DROP CONSTRAINT " + lsDefaultValueConstraintName;
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                }

                // The column is dropped last, once nothing that depends on it remains.
                lpoQuery.SQL = "ALTER TABLE [" + poArguments.TableName + "] DROP COLUMN [" + poArguments.FieldName + "]";
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            }
            catch
            {
                //ignore
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops an index, or the table's primary key when the index backs it. IsPrimaryKey is
        /// text: 'true' or 'false' in any letter case is parsed as a boolean, otherwise the text is
        /// parsed as an integer and any non-zero value counts as true. Example: '1' or 'True' picks
        /// the primary-key path, '0' the DROP INDEX path, and text such as 'yes' throws inside the
        /// try and returns false.
        /// </summary>
        private bool DropIndex(IPersistContext poPersistCtx, CEntityIndexArg poArguments)
        {
            try
            {
                CPassThroughQuery lpoQuery = new CPassThroughQuery();
                var lbParResult = false;

                //if index is used for primary key of table then dont use drop index query, use alter query instead
                string lIsPKValue = poArguments.IsPrimaryKey;
                if ((Boolean.TryParse(lIsPKValue, out lbParResult) ? lbParResult : Convert.ToBoolean(Int32.Parse(lIsPKValue))) == true)
                {
                    lpoQuery.SQL = " ALTER TABLE [" + poArguments.EntityName + "] DROP PRIMARY KEY ";
                }
                else
                {
                    // The index is addressed as [table].[index], with both names bracketed.
                    lpoQuery.SQL = " DROP INDEX [" + poArguments.EntityName + "].[" + poArguments.IndexName + "] ";
                }

                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            }
            catch
            {
                // ignore
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a single-column index. A primary-key flag turns it into ADD CONSTRAINT ...
        /// PRIMARY KEY on the table; otherwise it is CREATE INDEX, made UNIQUE when IsUnique parses
        /// as true, with both flags read the same way as in DropIndex. Column and direction are
        /// appended identically in both branches, so a descending key PK_T on column Id yields
        /// ALTER TABLE [T] ADD CONSTRAINT [PK_T] PRIMARY KEY ([Id] DESC).
        /// </summary>
        private bool CreateIndex(IPersistContext poPersistCtx, CEntityIndexArg poArguments)
        {
            try
            {
                CPassThroughQuery lpoQuery = new CPassThroughQuery();
                var lbParResult = false;

                string lIsPKValue = poArguments.IsPrimaryKey;
                if ((Boolean.TryParse(lIsPKValue, out lbParResult) ? lbParResult : Convert.ToBoolean(Int32.Parse(lIsPKValue))) == true)
                {
                    lpoQuery.SQL = " ALTER TABLE [" + poArguments.EntityName + "]";
                    lpoQuery.SQL = lpoQuery.SQL + " ADD CONSTRAINT [" + poArguments.IndexName + "] PRIMARY KEY ";
                }
                else
                {
                    lpoQuery.SQL = " CREATE ";
                    // Resetting is only for readability; TryParse assigns its out value on every
                    // call anyway.
                    lbParResult = false;
                    string lIsUniqueValue = poArguments.IsUnique;
                    if ((Boolean.TryParse(lIsUniqueValue, out lbParResult) ? lbParResult : Convert.ToBoolean(Int32.Parse(lIsUniqueValue))) == true)
                        lpoQuery.SQL = lpoQuery.SQL + " UNIQUE ";

                    // EntityName is not bracketed in this branch, while the primary-key branch
                    // brackets it, so names that need brackets must carry them here.
                    lpoQuery.SQL = lpoQuery.SQL + " INDEX [" + poArguments.IndexName + "] ON " + poArguments.EntityName;
                }

                // Only a single column can be given, so composite indexes cannot be created
                // through this method.
                if (poArguments.SortDescending == false)
                {
                    lpoQuery.SQL = lpoQuery.SQL + " ([" + poArguments.FieldName + "] ASC)";
                }
                else
                {
                    lpoQuery.SQL = lpoQuery.SQL + " ([" + poArguments.FieldName + "] DESC)";
                }

                // One statement is run; any failure returns false and nothing partial is left
                // behind by this method.
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            }
            catch
            {
                // ignore
                return false;
            }

            return true;
        }

        /// <summary>
        /// Changes a column's type and flags with ALTER COLUMN, using the same type mapping as
        /// CreateField and CreateTable, then adds the idx_ index when the indexed bit is set. Text
        /// with size 0 becomes NVARCHAR(255); date, time and date-time all become DATETIME; yes/no
        /// becomes BIT DEFAULT(0). A type outside the listed ones adds no type text at all. Any
        /// failure returns false, and since there is no transaction the column change stays if only
        /// the index step fails.
        /// </summary>
        private bool AlterField(IPersistContext poPersistCtx, CFieldInfoArg poArguments)
        {
            try
            {
                string lpSQL = "";
                lpSQL = "ALTER TABLE [" + poArguments.TableName + "]";
                lpSQL = lpSQL + " ALTER COLUMN [" + poArguments.FieldName + "]";

                if (poArguments.FieldType == DBMainFieldTypeEnum.dftAutoNumber)
                {
                    lpSQL = lpSQL + " AUTOINCREMENT ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftMemo)
                {
                    lpSQL = lpSQL + " NTEXT ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftText)
                {
                    // A size of 0 means no size was given, so 255 characters is used; any other
                    // value is written as the NVARCHAR length.
                    if (poArguments.FieldSize == 0)
                    {
                        lpSQL = lpSQL + " NVARCHAR(255) ";
                    }
                    else
                    {
                        lpSQL = lpSQL + " NVARCHAR(" + poArguments.FieldSize.ToString() + ") ";
                    }
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftInteger)
                {
                    lpSQL = lpSQL + " INTEGER ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftCurrency)
                {
                    lpSQL = lpSQL + " MONEY ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftDouble)
                {
                    lpSQL = lpSQL + " FLOAT ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftTime || poArguments.FieldType == DBMainFieldTypeEnum.dftDate || poArguments.FieldType == DBMainFieldTypeEnum.dftDateTime)
                {
                    lpSQL = lpSQL + " DATETIME ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftYesNo)
                {
                    lpSQL = lpSQL + " BIT DEFAULT(0) ";
                }

                // Yes/no columns never get NOT NULL here even when the bit is set; every other
                // type gets it when the not-null bit is present. Example: a text field of size 0
                // with the not-null bit produces ALTER TABLE [T] ALTER COLUMN [F] NVARCHAR(255)
                // NOT NULL.
                if (poArguments.FieldType != DBMainFieldTypeEnum.dftYesNo && (poArguments.Attributes & (int)(DBFieldAttributesEnum.dfaNotNull)) == (int)(DBFieldAttributesEnum.dfaNotNull))
                {
                    lpSQL = lpSQL + " NOT NULL ";
                }

                // The key constraint is named idx_ plus the field name, the same name DropField
                // later tries as an index name.
                if ((poArguments.Attributes & (int) (DBFieldAttributesEnum.dfaPrimaryKey)) == (int) (DBFieldAttributesEnum.dfaPrimaryKey))
                {
                    lpSQL = lpSQL + " CONSTRAINT idx_" + poArguments.FieldName + " PRIMARY KEY ";
                }

                CPassThroughQuery lpoQuery = new CPassThroughQuery();
                lpoQuery.SQL = lpSQL;

                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                if ((poArguments.Attributes & (int) (DBFieldAttributesEnum.dfaIndexed)) == (int) (DBFieldAttributesEnum.dfaIndexed))
                {
                    // Names in the index statement are not bracketed, so field and table names
                    // must be valid bare identifiers.
                    lpSQL = " CREATE INDEX idx_" + poArguments.FieldName + " ON " + poArguments.TableName + "(" + poArguments.FieldName + ")";
                    lpoQuery.SQL = lpSQL;
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                }
            }
            catch
            {
                // ignore
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds a column with ALTER TABLE ... ADD, building the type, not-null and primary-key
        /// clauses exactly as AlterField does, then creating idx_FieldName when the indexed bit is
        /// set. Example: an integer field Amount with the indexed bit on table Orders runs ALTER
        /// TABLE [Orders] ADD [Amount] INTEGER, then CREATE INDEX idx_Amount ON Orders(Amount). The
        /// two statements are separate, so a failed index leaves the column added while the method
        /// returns false.
        /// </summary>
        private bool CreateField(IPersistContext poPersistCtx, CFieldInfoArg poArguments)
        {
            try
            {
                string lpSQL = "";
                lpSQL = "ALTER TABLE [" + poArguments.TableName + "]";
                lpSQL = lpSQL + " ADD [" + poArguments.FieldName + "]";

                if (poArguments.FieldType == DBMainFieldTypeEnum.dftAutoNumber)
                {
                    lpSQL = lpSQL + " AUTOINCREMENT ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftMemo)
                {
                    lpSQL = lpSQL + " NTEXT ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftText)
                {
                    if (poArguments.FieldSize == 0)
                    {
                        lpSQL = lpSQL + " NVARCHAR(255) ";
                    }
                    else
                    {
                        lpSQL = lpSQL + " NVARCHAR(" + poArguments.FieldSize.ToString() + ") ";
                    }
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftInteger)
                {
                    lpSQL = lpSQL + " INTEGER ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftCurrency)
                {
                    lpSQL = lpSQL + " MONEY ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftDouble)
                {
                    lpSQL = lpSQL + " FLOAT ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftTime || poArguments.FieldType == DBMainFieldTypeEnum.dftDate || poArguments.FieldType == DBMainFieldTypeEnum.dftDateTime)
                {
                    lpSQL = lpSQL + " DATETIME ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftYesNo)
                {
                    lpSQL = lpSQL + " BIT DEFAULT(0) ";
                }

                // The type mapping exists as separate copies in CreateField, AlterField and
                // CreateTable, so a change to one has to be repeated in the others to keep created
                // and altered columns alike.
                if (poArguments.FieldType != DBMainFieldTypeEnum.dftYesNo && (poArguments.Attributes & (int)(DBFieldAttributesEnum.dfaNotNull)) == (int)(DBFieldAttributesEnum.dfaNotNull))
                {
                    lpSQL = lpSQL + " NOT NULL ";
                }

                if ((poArguments.Attributes & (int) (DBFieldAttributesEnum.dfaPrimaryKey)) == (int) (DBFieldAttributesEnum.dfaPrimaryKey))
                {
                    lpSQL = lpSQL + " CONSTRAINT idx_" + poArguments.FieldName + " PRIMARY KEY ";
                }

                CPassThroughQuery lpoQuery = new CPassThroughQuery();
                lpoQuery.SQL = lpSQL;

                // The column must exist before its index can be created, which fixes the order of
                // the two statements.
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                if ((poArguments.Attributes & (int) (DBFieldAttributesEnum.dfaIndexed)) == (int) (DBFieldAttributesEnum.dfaIndexed))
                {
                    lpSQL = " CREATE INDEX idx_" + poArguments.FieldName + " ON " + poArguments.TableName + "(" + poArguments.FieldName + ")";

                    lpoQuery.SQL = lpSQL;

                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                }
            }
            catch
            {
                // ignore
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the tag links and folder links of one object onto another inside one transaction.
        /// Tag links are read by the source's base type code and object ID and re-inserted under
        /// the target's base code, full type code and object ID, keeping the tag and the cached
        /// object name; folder links are read and written by document ID alone. Every copied row
        /// gets a new generated ID and the same timestamp, and tag links get the audit user as
        /// creator. Any exception returns false.
        /// </summary>
        private bool InheritObjectLinks(IPersistContext poPersistCtx, CLoadInhertitObjectInfo poArguments)
        {
            try
            {
                string lsNewRecordID = string.Empty;
                CPassThroughQuery lpoQuery = new CPassThroughQuery();

                // The timestamp is formatted once into SQL literal text and reused in every insert
                // of this call.
                string lsUTCNow = poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());
                CAutoValueGenerator loAuto = new CAutoValueGenerator();

                // Tag links are stored against base type codes, so both the source and the target
                // codes are reduced with GetBaseEntityTypeCode before use.
                EntityTypeCodeEnum lNumBaseEntityTypecode = (EntityTypeCodeEnum) (moddmsHelper.GetBaseEntityTypeCode(poArguments.CopyFromEntityTypecode));
                EntityTypeCodeEnum lNumBaseEntityToypeCode = (EntityTypeCodeEnum) (moddmsHelper.GetBaseEntityTypeCode(poArguments.CopyToEntityTypecode));

                // The transaction starts only after the setup above, so nothing opened by this
                // method precedes the first query.
                poPersistCtx.BeginTrans();

                // add object tag links
                lpoQuery.SQL = "SELECT EntityObjectIDName,TagID FROM tblEntityTagLink WHERE tblEntityTagLink.BaseEntityTypeCode = " + (int) (lNumBaseEntityTypecode) + " AND tblEntityTagLink.EntityObjectID = " + poArguments.CopyFromEntityID;
                DataTable lpoResultSet = poPersistCtx.Execute((IQuery) (lpoQuery));
                // A null or empty result simply means the source has no tag links, and the copy
                // moves on to folder links.
                if (lpoResultSet != null && lpoResultSet.Rows.Count > 0)
                {
                    foreach (DataRow lRow in lpoResultSet.Rows)
                    {
                        // Tag link IDs come from the tag link sequence, one per copied row.
                        lsNewRecordID = loAuto.GetNextID(poPersistCtx, (short) (EntityTypeCodeEnum.deEntityTagLink));

                        lpoQuery.SQL = " INSERT INTO tblEntityTagLink (EntityTagLinkID,BaseEntityTypeCode,EntityTypeCode,EntityObjectID,EntityObjectIDName,TagID,CreatorID,CreatedDate,ModifiedDate) VALUES (";
                        lpoQuery.SQL = lpoQuery.SQL + lsNewRecordID + ",";
                        lpoQuery.SQL = lpoQuery.SQL + (int) (lNumBaseEntityToypeCode) + ",";
                        lpoQuery.SQL = lpoQuery.SQL + poArguments.CopyToEntityTypecode + ",";
                        lpoQuery.SQL = lpoQuery.SQL + poArguments.CopyToEntityID + ",";
                        // EntityObjectIDName is copied from the source link, so the target's tag
                        // link shows the source object's cached name until UpdatePrimaryNameData
                        // or another writer refreshes it.
                        lpoQuery.SQL = lpoQuery.SQL + poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["EntityObjectIDName"]), false, 255) + ",";
                        lpoQuery.SQL = lpoQuery.SQL + Convert.ToString(lRow["TagID"]) + ",";
                        lpoQuery.SQL = lpoQuery.SQL + poPersistCtx.UserAuditID + ",";
                        lpoQuery.SQL = lpoQuery.SQL + lsUTCNow + ",";
                        lpoQuery.SQL = lpoQuery.SQL + lsUTCNow + ")";

                        poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                    }
                }

                // add object folder links
                lpoQuery.SQL = "SELECT FolderID FROM tblFolderDocLink WHERE tblFolderDocLink.DocumentID = " + poArguments.CopyFromEntityID;
                // Folder links have no type columns, so this copy matches on DocumentID only,
                // whatever kind of object the source is.
                lpoResultSet = poPersistCtx.Execute((IQuery) (lpoQuery));
                if (lpoResultSet != null && lpoResultSet.Rows.Count > 0)
                {
                    foreach (DataRow lRow in lpoResultSet.Rows)
                    {
                        // Folder link IDs come from their own generator sequence, separate from
                        // the tag link IDs drawn above.
                        lsNewRecordID = loAuto.GetNextID(poPersistCtx, (short) (EntityTypeCodeEnum.deFolderDocLink));

                        lpoQuery.SQL = " INSERT INTO tblFolderDocLink (FolderDocLinkID,DocumentID,FolderID,CreatedDate,ModifiedDate) VALUES (";
                        lpoQuery.SQL = lpoQuery.SQL + lsNewRecordID + ",";
                        lpoQuery.SQL = lpoQuery.SQL + poArguments.CopyToEntityID + ",";
                        lpoQuery.SQL = lpoQuery.SQL + Convert.ToString(lRow["FolderID"]) + ",";
                        lpoQuery.SQL = lpoQuery.SQL + lsUTCNow + ",";
                        lpoQuery.SQL = lpoQuery.SQL + lsUTCNow + ")";

                        poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                    }
                }

                // Both copies commit together, so the target gets either all copied links or, when
                // a statement throws, none committed by this call.
                poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            }
				
            catch
            {
                poPersistCtx.EndTrans(TransactionEnum.tcTransRollback);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes a draft copy of a document. The draft's ID is the negated document ID when that is
        /// free, otherwise a new negative ID. The tblDocument row is copied with DraftOf set to the
        /// source document, ownership taken from the current context and lock state reset, and then
        /// the document type's own table row is copied with its key replaced by the draft ID. On
        /// success the argument object is rewritten to describe the draft, and any exception
        /// returns false.
        /// </summary>
        private bool CreateDraftOfDocument(IPersistContext poPersistCtx, CLoadObjectInfo poArguments)
        {
            try
            {
                string lUIDNewIDCopyTo = string.Empty;
                string lDocTypeCode = string.Empty;

                string lsInsertField = string.Empty;
                string lsSelectField = string.Empty;
                string lsTableName = string.Empty;
                string lsPKFieldName = string.Empty;

                CPassThroughQuery lpoQuery = new CPassThroughQuery();

                // The timestamp is formatted once and used for both CreatedDate and ModifiedDate
                // of the new document row.
                string lsUTCNow = poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());

                poPersistCtx.BeginTrans() ;

                lpoQuery.SQL = "SELECT DocumentID FROM tblDocument WHERE DocumentID = " + (-1 * poArguments.EntityID).ToString();
                // A result equal to the fallback text 0 is taken to mean the negated ID is free.
                // Example: document 57 gets draft -57; if -57 already exists and the generator
                // yields 901, the draft becomes -901.
                if (poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "0") == "0")
                {
                    lUIDNewIDCopyTo = (-1 * poArguments.EntityID).ToString();
                }
                else
                {
                    CAutoValueGenerator loAuto = new CAutoValueGenerator();
                    // The minus sign is prefixed as text to the generated ID, so the generator's
                    // output must be a plain positive number for the later conversion to succeed.
                    lUIDNewIDCopyTo = "-" + loAuto.GetNextID(poPersistCtx, (short) (EntityTypeCodeEnum.deDocument));
                }

                lpoQuery.SQL = " INSERT INTO tblDocument (DocumentID,DocTypeCode,ParentDataEntityTypeCode,ParentDataEntityObjectID,ParentDataEntityObjectIDName,DraftOf,DocumentTitle,ListOrder,CreatorID,OwnerID,OwningGroupID,DocState,MajorVersion,MinorVersion,CreatedDate,ModifiedDate,ModifiedByUserID,VersionsLimit,LockedOn,IsInWorkflow,ExpiryDate,OnHold,IsVital,MarkForDeletion) " +
                    " SELECT " + lUIDNewIDCopyTo + ",DocTypeCode,ParentDataEntityTypeCode,ParentDataEntityObjectID,ParentDataEntityObjectIDName," + poArguments.EntityID.ToString() + ",DocumentTitle,0," + poPersistCtx.UserAuditID.ToString() + "," + poPersistCtx.UserID.ToString() + "," + poPersistCtx.PrimaryGroupID.ToString() + "," + (int) (DocumentStateEnum.deUnlocked) + ",MajorVersion,MinorVersion," + lsUTCNow + "," + lsUTCNow + ",ModifiedByUserID,VersionsLimit,NULL," + poPersistCtx.Adaptor().DBBool(false) + ",ExpiryDate,OnHold,IsVital,MarkForDeletion " +
                    " FROM tblDocument WHERE DocumentID = " + poArguments.EntityID.ToString();
                // The copied row keeps title, parent, version, expiry and retention flags from the
                // source, but gets ListOrder 0, the current user as creator and owner, the
                // context's primary group, unlocked state, no LockedOn and IsInWorkflow false,
                // with DraftOf pointing back to the source ID.
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "SELECT DocTypeCode FROM tblDocument WHERE DocumentID = " + lUIDNewIDCopyTo;
                lDocTypeCode = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");
                if (lDocTypeCode.Length != 0)
                {
                    // Only non-virtual fields of the entity whose type code equals the document's
                    // DocTypeCode are real columns of that type's table, so only they take part in
                    // the copy.
                    lpoQuery.SQL = "SELECT tblEntity.SchemaName AS EntityName,tblFieldList.SchemaName,IsPrimaryKey FROM tblFieldList INNER JOIN tblEntity ON (tblEntity.EntityID = tblFieldList.EntityID AND tblFieldList.IsVirtual = 0) WHERE tblEntity.EntityTypeCode = " + (lDocTypeCode);
                    DataTable lpoResultSet = poPersistCtx.Execute((IQuery) (lpoQuery));
                    if (lpoResultSet != null && lpoResultSet.Rows.Count > 0)
                    {
                        foreach (DataRow lRow in lpoResultSet.Rows)
                        {
                            // The insert list names every column, while the select list repeats
                            // each column except the key, for which the draft ID is inserted as a
                            // literal. Example: columns ID (key), Title and Amount give INSERT
                            // INTO T (ID,Title,Amount) SELECT -57,Title,Amount FROM T WHERE ID =
                            // 57.
                            lsInsertField = lsInsertField + "," + Convert.ToString(lRow["SchemaName"]);

                            // Every row belongs to the same entity, so the table name ends up as
                            // that entity's schema name whichever row comes last.
                            lsTableName = Convert.ToString(lRow["EntityName"]);
                            if (Convert.ToBoolean(lRow["IsPrimaryKey"]) == false)
                            {
                                lsSelectField = lsSelectField + "," + Convert.ToString(lRow["SchemaName"]);
                            }
                            else
                            {
                                lsPKFieldName = Convert.ToString(lRow["SchemaName"]);
                                lsSelectField = lsSelectField + "," + lUIDNewIDCopyTo;
                            }
                        }

                        // Each list was built with a leading comma, which Substring(1) removes;
                        // this only runs when at least one field row was found.
                        lsSelectField = lsSelectField.Substring(1);
                        lsInsertField = lsInsertField.Substring(1);
                    }

                    lpoQuery.SQL = " INSERT INTO " + lsTableName + " (" + lsInsertField + ") SELECT " + lsSelectField  + " FROM " + lsTableName + " WHERE " + lsPKFieldName + " = " + poArguments.EntityID.ToString();
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                }

                // The written-back ID is the draft's, for example -57, so the caller's argument
                // object now addresses the new draft.
                poArguments.EntityID = Convert.ToInt32(lUIDNewIDCopyTo);

                if (String.IsNullOrEmpty(lDocTypeCode))
                {
                    // Without a type table the draft is tagged with the draft base code; otherwise
                    // the type code is the document type code negated as text, for example 1005
                    // becomes -1005.
                    poArguments.EntityTypeCode = (int) (EntityTypeCodeEnum.deNoneBaseEntityTypeCode);
                }
                else
                {
                    poArguments.EntityTypeCode = Convert.ToInt32("-" + lDocTypeCode);
                }

                // Document row and type-table row commit together, so a draft never exists here
                // with only one of them.
                poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            }

            catch
            {
                poPersistCtx.EndTrans(TransactionEnum.tcTransRollback);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Publishes a draft. The argument must describe a draft, so its type code must reduce to
        /// the draft base code. A draft without a DraftOf value is a new document and is promoted
        /// in place by negating its ID, for example -57 to 57. A draft made from a published
        /// document overwrites that document's data and versions, and the draft row is deleted. In
        /// both cases comments, tags, links, folder links, process links and audit entries are then
        /// moved from the draft to the published ID and base code, all in one transaction.
        /// </summary>
        private bool PublishDraft(IPersistContext poPersistCtx, CLoadObjectInfo poArguments)
        {
            try
            {
                DataTable lpoResultSet = null;

                string lsDocTypeCodeCopyFrom = string.Empty;
                string lsOriginalDocumentTable = string.Empty;
                string lsPKFieldOfOriginalDocumentTable = string.Empty;
                string lsDocumentTable = string.Empty;
                string lsPKFieldOfDocumentTable = string.Empty;

                string lsUTCNow = poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());

                // The check happens before the transaction starts, so a non-draft argument returns
                // false with nothing opened or changed.
                if (moddmsHelper.GetBaseEntityTypeCode(poArguments.EntityTypeCode) != (int) EntityTypeCodeEnum.deNoneBaseEntityTypeCode)
                {
                    return false;
                }

                poPersistCtx.BeginTrans();

                CPassThroughQuery lpoQuery = new CPassThroughQuery();
                lpoQuery.SQL = " SELECT DraftOf FROM tblDocument WHERE tblDocument.DocumentID = " + poArguments.EntityID.ToString();
                // DraftOf holds the ID of the document the draft was made from; an empty result
                // selects the in-place promotion below, and any other value becomes the ID
                // everything is moved onto.
                string lUIDDraftID = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");

                lpoQuery.SQL = " SELECT DocTypeCode FROM tblDocument WHERE tblDocument.DocumentID = " + poArguments.EntityID.ToString();
                string lsDocTypeCode = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");
                // The draft's type table and key column are resolved up front because both
                // branches re-key the draft's row in that table.
                if (lsDocTypeCode.Length != 0)
                {
                    lpoQuery.SQL = " SELECT SchemaName FROM tblEntity WHERE tblEntity.EntityTypeCode = " + lsDocTypeCode;
                    lsDocumentTable = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");

                    lpoQuery.SQL = " SELECT tblFieldList.SchemaName FROM tblEntity INNER JOIN tblFieldList ON (tblEntity.EntityID = tblFieldList.EntityID) WHERE tblEntity.EntityTypeCode = " + lsDocTypeCode + " AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
                    lsPKFieldOfDocumentTable = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");
                }

                if (String.IsNullOrEmpty(lUIDDraftID))
                {
                    // EntityID is the draft's negative ID, so negating it gives the published ID:
                    // -57 becomes 57. From here on lUIDDraftID holds the target ID, not the
                    // draft's.
                    lUIDDraftID = (-1 * poArguments.EntityID).ToString();

                    lpoQuery.SQL = " UPDATE tblDocument " + " SET DocumentID = " + lUIDDraftID + ",MajorVersion = " + poArguments.MajorVersion.ToString() +
                        ",MinorVersion = " + poArguments.MinorVersion.ToString() + ",ModifiedDate = " + lsUTCNow +
                        " WHERE DocumentID = " + poArguments.EntityID.ToString();
                    // The document row keeps its data and changes only its key, version and
                    // modified date, with the major and minor numbers taken from the arguments.
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                    lpoQuery.SQL = " UPDATE tblDocVersions " + " SET DocumentID = " + lUIDDraftID + ",ModifiedDate = " + lsUTCNow +
                        " WHERE DocumentID = " + poArguments.EntityID.ToString();
                    // Version rows follow the document to the positive ID so they stay attached to
                    // it.
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                    //update document  table
                    if (lsDocumentTable.Length != 0)
                    {
                        // The type-table row is re-keyed in place; when the document has no type
                        // table this step is skipped.
                        lpoQuery.SQL = "UPDATE " + poPersistCtx.Adaptor().Box(lsDocumentTable) + " SET " + lsPKFieldOfDocumentTable +
                            " = " + lUIDDraftID + " WHERE " + lsPKFieldOfDocumentTable + " = " + poArguments.EntityID.ToString();
                        poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                    }

                    //update tblExtLabelAce
                    lpoQuery.SQL = "UPDATE tblExtLabelAce SET BaseEntityTypeCode = " + (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode + ",EntityTypeCode = " +
                        (-1 * poArguments.EntityTypeCode).ToString() + ",EntityObjectID = " + lUIDDraftID + ",ModifiedDate = " + lsUTCNow +
                        " WHERE BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deNoneBaseEntityTypeCode)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                    // Label ACEs move from the draft base code to the document base code, and the
                    // type code is negated back, for example -1005 to 1005.
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                }
                else
                {
                    lpoQuery.SQL = " SELECT DocTypeCode FROM tblDocument WHERE tblDocument.DocumentID = " + lUIDDraftID;
                    // The published document's type table and key column are looked up from its
                    // own DocTypeCode, which need not match the draft's; its row there is deleted
                    // further down.
                    lsDocTypeCodeCopyFrom = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");

                    if (lsDocTypeCodeCopyFrom.Length != 0)
                    {
                        lpoQuery.SQL = " SELECT SchemaName FROM tblEntity WHERE tblEntity.EntityTypeCode = " + lsDocTypeCodeCopyFrom;
                        lsOriginalDocumentTable = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");

                        lpoQuery.SQL = " SELECT tblFieldList.SchemaName FROM tblEntity INNER JOIN tblFieldList ON (tblEntity.EntityID = tblFieldList.EntityID) WHERE tblEntity.EntityTypeCode = " + lsDocTypeCodeCopyFrom + " AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
                        lsPKFieldOfOriginalDocumentTable = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");
                    }

                    //update shadow file path
                    if (poArguments.RetailCurrentVersion == true)
                    {
                        // Rows with FileMajorVersion -1 are the unnumbered file rows that
                        // CheckInDocument stamps with real version numbers. When the current
                        // version is retained, the published document's such rows receive its
                        // present major and minor numbers and so remain as history; otherwise they
                        // are deleted.
                        lpoQuery.SQL = " SELECT MajorVersion,MinorVersion FROM tblDocument WHERE DocumentID = " + lUIDDraftID;
                        lpoResultSet = poPersistCtx.Execute((IQuery) (lpoQuery));
                        if (lpoResultSet != null && lpoResultSet.Rows.Count > 0)
                        {
                            foreach (DataRow lRow in lpoResultSet.Rows)
                            {
                                lpoQuery.SQL = " UPDATE tblDocVersions " + " SET FileMajorVersion = " + Convert.ToString(lRow["MajorVersion"]) +
                                    ",FileMinorVersion = " + Convert.ToString(lRow["MinorVersion"]) + ",ModifiedDate = " + lsUTCNow + " WHERE DocumentID = " + lUIDDraftID + " AND FileMajorVersion = -1";
                                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                            }
                        }
                    }
                    else
                    {
                        // Without retention the published document's unnumbered file rows are
                        // removed, so the draft's rows moved next become its only current files.
                        lpoQuery.SQL = " DELETE FROM tblDocVersions WHERE DocumentID = " + lUIDDraftID + " AND FileMajorVersion = -1";
                        poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                    }

                    // This runs after the published document's -1 rows were stamped or deleted, so
                    // the draft's own -1 rows arrive afterwards and become the current file rows
                    // without being renumbered.
                    lpoQuery.SQL = " UPDATE tblDocVersions " + " SET DocumentID = " + lUIDDraftID + ",ModifiedDate = " + lsUTCNow +
                        " WHERE DocumentID = " + poArguments.EntityID.ToString();
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                    // The draft's descriptive columns are read and written onto the published row;
                    // each nullable value is copied either as NULL or as a formatted literal, so
                    // an empty draft field clears the published field.
                    lpoQuery.SQL = " SELECT DocTypeCode,ParentDataEntityTypeCode,ParentDataEntityObjectID,ParentDataEntityObjectIDName,DocumentTitle,ExpiryDate FROM tblDocument WHERE DocumentID = " + poArguments.EntityID.ToString();
                    lpoResultSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                    if (lpoResultSet != null && lpoResultSet.Rows.Count > 0)
                    {
                        foreach (DataRow lRow in lpoResultSet.Rows)
                        {
                            // Each column starts or extends the same SET list, so DocTypeCode must
                            // be the first one handled and the others follow with a leading comma.
                            if ((Convert.IsDBNull(lRow["DocTypeCode"]) == false))
                            {
                                lpoQuery.SQL = " UPDATE tblDocument SET DocTypeCode = " + Convert.ToString(lRow["DocTypeCode"]);

                            }
                            else
                            {
                                lpoQuery.SQL = " UPDATE tblDocument SET DocTypeCode = NULL";
                            }
                            if ((Convert.IsDBNull(lRow["ParentDataEntityTypeCode"]) == false))
                            {
                                lpoQuery.SQL = lpoQuery.SQL + ",ParentDataEntityTypeCode = " + Convert.ToString(lRow["ParentDataEntityTypeCode"]);

                            }
                            else
                            {
                                lpoQuery.SQL = lpoQuery.SQL + ",ParentDataEntityTypeCode = NULL";
                            }
                            if ((Convert.IsDBNull(lRow["ParentDataEntityObjectID"]) == false))
                            {
                                lpoQuery.SQL = lpoQuery.SQL + ",ParentDataEntityObjectID = " + Convert.ToString(lRow["ParentDataEntityObjectID"]);
                            }
                            else
                            {
                                lpoQuery.SQL = lpoQuery.SQL + ",ParentDataEntityObjectID = NULL";
                            }
                            if ((Convert.IsDBNull(lRow["ParentDataEntityObjectIDName"]) == false))
                            {
                                lpoQuery.SQL = lpoQuery.SQL + ",ParentDataEntityObjectIDName = " + poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["ParentDataEntityObjectIDName"]), false, 255);
                            }
                            else
                            {
                                lpoQuery.SQL = lpoQuery.SQL + ",ParentDataEntityObjectIDName = NULL";
                            }
                            if ((Convert.IsDBNull(lRow["DocumentTitle"]) == false))
                            {
                                lpoQuery.SQL = lpoQuery.SQL + ",DocumentTitle = " + poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["DocumentTitle"]), false, 255);
                            }
                            else
                            {
                                lpoQuery.SQL = lpoQuery.SQL + ",DocumentTitle = NULL";
                            }
                            if ((Convert.IsDBNull(lRow["ExpiryDate"]) == false))
                            {
                                lpoQuery.SQL = lpoQuery.SQL + ",ExpiryDate = " + poPersistCtx.Adaptor().DBDate(Convert.ToDateTime(lRow["ExpiryDate"]));
                            }
                            else
                            {
                                lpoQuery.SQL = lpoQuery.SQL + ",ExpiryDate = NULL";
                            }


                            // The published document ends unlocked, with no checked-out file name,
                            // lock holder or lock time, the version numbers from the arguments and
                            // the current context user as last modifier.
                            lpoQuery.SQL = lpoQuery.SQL + ",DocState = " + (int) DocumentStateEnum.deUnlocked + ",CheckedOutFileName = NULL,LockHolderUserID = NULL,MajorVersion = " + poArguments.MajorVersion.ToString() + ",MinorVersion = " + poArguments.MinorVersion.ToString() +
                                (",ModifiedDate = " + lsUTCNow) + ",ModifiedByUserID = " + poPersistCtx.UserID.ToString() + ",LockedOn = NULL " +
                                " WHERE DocumentID = " + lUIDDraftID;
                            poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                        }
                    }

                    if (lsOriginalDocumentTable.Length != 0)
                    {
                        // The published document's row in its old type table is deleted before the
                        // draft's row is re-keyed, so the draft's row can take that ID without
                        // colliding when both types share a table.
                        lpoQuery.SQL = "DELETE FROM " + poPersistCtx.Adaptor().Box(lsOriginalDocumentTable) + " WHERE " + lsPKFieldOfOriginalDocumentTable + " = " + lUIDDraftID;

                        poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                    }

                    if (lsDocumentTable.Length != 0)
                    {
                        // The draft's type-table row now takes the published ID, so the type data
                        // follows the draft's values.
                        lpoQuery.SQL = "UPDATE " + poPersistCtx.Adaptor().Box(lsDocumentTable) + " SET " + lsPKFieldOfDocumentTable + " = " + lUIDDraftID +
                            " WHERE " + lsPKFieldOfDocumentTable + " = " + poArguments.EntityID.ToString();

                        poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                    }

                    // The published document's tag and folder links are removed here because the
                    // draft's own links are moved onto the same ID by the shared updates below and
                    // replace them.
                    lpoQuery.SQL = "DELETE FROM tblEntityTagLink WHERE BaseEntityTypeCode = " + (int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode) + " AND EntityObjectID = " + lUIDDraftID;
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                    lpoQuery.SQL = "DELETE FROM tblFolderDocLink WHERE DocumentID = " + lUIDDraftID;
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                    // The draft's document row goes last in this branch, after its values and
                    // versions have been taken.
                    lpoQuery.SQL = "DELETE FROM tblDocument WHERE DocumentID = " + poArguments.EntityID.ToString();
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                }

                // These updates run for both branches: any row still tied to the draft base code
                // and draft ID moves to the document base code and the published ID, with the type
                // code negated back, for example -1005 to 1005.
                lpoQuery.SQL = "UPDATE tblComment SET BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",EntityObjectID = " + lUIDDraftID +
                    ",ModifiedDate = " + lsUTCNow + " WHERE BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deNoneBaseEntityTypeCode)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "UPDATE tblEntityTagLink SET BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",EntityObjectID = " + lUIDDraftID +
                    ",ModifiedDate = " + lsUTCNow + " WHERE BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deNoneBaseEntityTypeCode)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                // Links are moved from both ends separately, because the draft can be either the
                // source or the target of a link.
                lpoQuery.SQL = "UPDATE tblEntityLink SET LinkFromBaseETC = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + ",LinkFromEntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",LinkFromEntityObjectID = " + lUIDDraftID +
                    ",ModifiedDate = " + lsUTCNow + " WHERE LinkFromBaseETC = " + ((int) (EntityTypeCodeEnum.deNoneBaseEntityTypeCode)).ToString() + " AND LinkFromEntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "UPDATE tblEntityLink SET LinkToBaseETC = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + ",LinkToEntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",LinkToEntityObjectID = " + lUIDDraftID +
                    ",ModifiedDate = " + lsUTCNow + " WHERE LinkToBaseETC = " + ((int) (EntityTypeCodeEnum.deNoneBaseEntityTypeCode)).ToString() + " AND LinkToEntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                // Folder links carry only a document ID, so just that column moves.
                lpoQuery.SQL = "UPDATE tblFolderDocLink SET DocumentID = " + lUIDDraftID + ",ModifiedDate = " + lsUTCNow + " WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "UPDATE tblEntityProcessLink SET BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",EntityObjectID = " + lUIDDraftID +
                    ",ModifiedDate = " + lsUTCNow + " WHERE BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deNoneBaseEntityTypeCode)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                // The audit trail has a single type column, so the base code itself is written
                // there and no full type code is set.
                lpoQuery.SQL = "UPDATE tblAuditTrail SET EntityTypeCode = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + ",EntityObjectID = " + lUIDDraftID +
                    " WHERE EntityTypeCode = " + ((int) (EntityTypeCodeEnum.deNoneBaseEntityTypeCode)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                // Everything from the document row to the audit trail commits together.
                poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            }

            catch
            {
                poPersistCtx.EndTrans(TransactionEnum.tcTransRollback);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns a published document back into a draft, the reverse mapping of PublishDraft: the
        /// document row, its versions, its type-table row and every comment, tag, link, folder
        /// link, label ACE and process link move from ID n under the document base code to ID -n
        /// under the draft base code, with the type code negated. Example: document 57 of type 1005
        /// becomes -57 of type -1005. The argument must carry a document type code, otherwise false
        /// is returned before any transaction; any exception also returns false.
        /// </summary>
        private bool UnPublishDocument(IPersistContext poPersistCtx, CLoadObjectInfo poArguments)
        {
            try
            {
                string lsDocTypeCode = string.Empty;
                string lsDocumentTable = string.Empty;
                string lsPKFieldOfDocumentTable = string.Empty;

                // One timestamp is used for every ModifiedDate set in this call.
                DateTime lDate = modDateTime.UTCNow();

                if (moddmsHelper.GetBaseEntityTypeCode(poArguments.EntityTypeCode) != (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)
                {
                    return false;
                }

                poPersistCtx.BeginTrans() ;

                CPassThroughQuery lpoQuery = new CPassThroughQuery();
                lpoQuery.SQL = " SELECT DocTypeCode FROM tblDocument WHERE tblDocument.DocumentID = " + poArguments.EntityID.ToString();
                lsDocTypeCode = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");
                // An empty DocTypeCode leaves the table name empty, and the re-keying of the
                // type-table row is skipped.
                if (lsDocTypeCode.Length != 0)
                {
                    lpoQuery.SQL = " SELECT SchemaName FROM tblEntity WHERE tblEntity.EntityTypeCode = " + lsDocTypeCode;
                    lsDocumentTable = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");

                    lpoQuery.SQL = " SELECT tblFieldList.SchemaName FROM tblEntity INNER JOIN " 
                    +"tblFieldList ON (tblEntity.EntityID = tblFieldList.EntityID) WHERE tblEntity.EntityTypeCode = " + lsDocTypeCode + " AND " +
                     "tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
                    lsPKFieldOfDocumentTable = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "");
                }

                // Each update matches the old positive ID in its own table, so their order among
                // themselves does not matter; all of them commit together at the end.
                lpoQuery.SQL = "UPDATE tblDocument SET DocumentID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lDate) + " WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "UPDATE tblDocVersions SET DocumentID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lDate) + " WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                //update document  table
                if (lsDocumentTable.Length != 0)
                {
                    lpoQuery.SQL = "UPDATE " + poPersistCtx.Adaptor().Box(lsDocumentTable) + " SET " + lsPKFieldOfDocumentTable +
                     " = " + (-1 * poArguments.EntityID).ToString()  + " WHERE " + lsPKFieldOfDocumentTable + " = " + poArguments.EntityID.ToString();
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                }

                // Only rows under the document base code move, so rows of another kind of object
                // that happen to share the numeric ID stay where they are.
                lpoQuery.SQL = "UPDATE tblComment SET BaseEntityTypeCode = " + (int) EntityTypeCodeEnum.deNoneBaseEntityTypeCode + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",EntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lDate) + " WHERE BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "UPDATE tblEntityTagLink SET BaseEntityTypeCode = " + ((int) EntityTypeCodeEnum.deNoneBaseEntityTypeCode) + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",EntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lDate) + " WHERE BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "UPDATE tblEntityLink SET LinkFromBaseETC = " + ((int) EntityTypeCodeEnum.deNoneBaseEntityTypeCode) + ",LinkFromEntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",LinkFromEntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lDate) + " WHERE LinkFromBaseETC = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + " AND LinkFromEntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "UPDATE tblEntityLink SET LinkToBaseETC = " + ((int) EntityTypeCodeEnum.deNoneBaseEntityTypeCode) + ",LinkToEntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",LinkToEntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lDate) + " WHERE LinkToBaseETC = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + " AND LinkToEntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "UPDATE tblFolderDocLink SET DocumentID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lDate) + " WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "UPDATE tblExtLabelAce SET BaseEntityTypeCode = " + (int) EntityTypeCodeEnum.deNoneBaseEntityTypeCode + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",EntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lDate) + " WHERE BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                lpoQuery.SQL = "UPDATE tblEntityProcessLink SET BaseEntityTypeCode = " + ((int) EntityTypeCodeEnum.deNoneBaseEntityTypeCode) + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode) + ",EntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lDate) + " WHERE BaseEntityTypeCode = " + ((int) (EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                // One commit covers every table, so a document is never left half moved by a
                // successful call.
                poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            }

            catch
            {
                poPersistCtx.EndTrans(TransactionEnum.tcTransRollback);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Registers the virtual draft entity that sits beside an entity. It inserts a tblEntity
        /// row whose ID and type code are the negated ones, whose schema name is the bracketed
        /// SchemaName and whose LinkedTo is the entity being drafted. It then maps the new entity
        /// through tblEntityMap to everything the draft base entity inherits plus the drafted
        /// entity itself, and lists the negated type code in tblStringData under
        /// EntityTypeCodeEnum. No transaction is opened here; any exception returns false.
        /// </summary>
        private bool MapVirtualDraftEntities(IPersistContext poPersistCtx, CLoadEntityInfo poArguments)
        {
            try
            {
                dmsHelper.EntityTypeEnum leEntityType = dmsHelper.EntityTypeEnum.etDataEntity;
                CPassThroughQuery lpoQuery = new CPassThroughQuery();
                String lsRecordID = String.Empty;
                // ID and type code are negated as text by prefixing a minus sign, so entity 120 of
                // type 1005 gives -120 and -1005.
                String lsDraftID = "-" + poArguments.EntityID.ToString();
                String lsDraftTypeCode = "-" + poArguments.EntityTypeCode.ToString();
                String lsDraftTypeCodeDisplayName = poArguments.DraftEntityTypeCodeName;

                // The logical name is the display name lower-cased with spaces removed and hyphens
                // turned into underscores: 'Sales Contract-EU' becomes 'salescontract_eu'.
                String lsDraftEntityTypeCodeName = lsDraftTypeCodeDisplayName.Replace(" ", "").ToLower();
                lsDraftEntityTypeCodeName = lsDraftEntityTypeCodeName.Replace("-", "_").ToLower();

                // Document-type entities get the doc-type draft kind; every other base code is
                // treated as a data entity draft.
                if (moddmsHelper.GetBaseEntityTypeCode(poArguments.EntityTypeCode) == (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)
                {
                    leEntityType = dmsHelper.EntityTypeEnum.etDocTypeDraftEntity;
                }
                else
                {
                    leEntityType = dmsHelper.EntityTypeEnum.etDataDraftEntity;
                }

                System.Text.StringBuilder sb = new System.Text.StringBuilder() ;
                // Values are positional and must follow the column list exactly. The draft entity
                // is recorded as secure, audited, platform-keyed, published and virtual, not
                // custom, hidden, lookup, child or replicated, with LinkedTo set to the drafted
                // entity and fixed literals for the last three columns.
                sb.Append(" INSERT INTO tblEntity (EntityID,EntityName,Description,EntityType,SchemaName,Alias,LogicalName,CollectionName,IsIntersect,IsCustomEntity,ModifiedDate,CreatorID,IsSecureEntity,IsAudited,IsHidden,IsPKPlatformGenerated,PublishState,EntityTypeCode,CreatedDate,IsVirtual,IsLookupEntity,IsChildEntity,IsReplicated,LinkedTo,InheritsFrom,DBMask,AssociatedEntityLinkMask) VALUES (");
               sb.Append(lsDraftID + "," + poPersistCtx.Adaptor().DBStringW(lsDraftTypeCodeDisplayName, false,255) + ",");
                sb.Append(poPersistCtx.Adaptor().DBStringW(lsDraftTypeCodeDisplayName, false, 255) + ",");
                sb.Append((int) (leEntityType) + ",");
                sb.Append(poPersistCtx.Adaptor().DBStringW("[" + poArguments.SchemaName + "]", false, 255) + ",");
                sb.Append(poPersistCtx.Adaptor().DBStringW("[" + poArguments.SchemaName + "]", false, 255) + ",");
                sb.Append(poPersistCtx.Adaptor().DBStringW(lsDraftEntityTypeCodeName, false, 255) + ",");
                // The collection name is the display name with drafts appended directly, without a
                // space: 'Invoice' gives 'Invoicedrafts'.
                sb.Append(poPersistCtx.Adaptor().DBStringW(lsDraftTypeCodeDisplayName + "drafts", false, 255) + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
                sb.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
                sb.Append(poPersistCtx.UserID.ToString() + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
                sb.Append(lsDraftTypeCode + ",");
                sb.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
                sb.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
                sb.Append(poArguments.EntityID.ToString() + ",");
                sb.Append("-1" + ",");
                sb.Append("0" + ",");
                sb.Append("1" + ")");
                lpoQuery.SQL = sb.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                // The source rows are the inherited entities mapped to the entity whose type code
                // is the draft base code, so every draft entity inherits the same base draft
                // fields.
                sb = new System.Text.StringBuilder("SELECT tblEntityMap.InheritedEntityID FROM tblEntityMap INNER JOIN tblEntity ON (tblEntityMap.EntityID = tblEntity.EntityID) WHERE tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deNoneBaseEntityTypeCode);
                lpoQuery.SQL = sb.ToString();

                CAutoValueGenerator loAuto = new CAutoValueGenerator();
                DataTable lpoResultSet = poPersistCtx.Execute((IQuery) (lpoQuery));
                // The final map row to the drafted entity is written only inside this block, so if
                // the draft base entity has no map rows, the draft is not mapped to the drafted
                // entity either.
                if (lpoResultSet.Rows.Count > 0)
                {
                    foreach (DataRow lRow in lpoResultSet.Rows)
                    {
                        // Each map row takes a new ID from the entity map sequence.
                        lsRecordID = loAuto.GetNextID(poPersistCtx, (short) (EntityTypeCodeEnum.deEntityMapID));

                        sb = new System.Text.StringBuilder("INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (");
                        sb.Append(lsRecordID);
                        sb.Append("," + lsDraftID);
                        sb.Append("," + Convert.ToString(lRow["InheritedEntityID"]));
                        sb.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) );
                        sb.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) );
                        sb.Append(")");

                        lpoQuery.SQL = sb.ToString();
                        poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                    }

                    // This extra row maps the draft to the drafted entity, which is how the draft
                    // inherits that entity's fields and how PublishDocTypeSystemRelationship finds
                    // the key field for a negative entity ID.
                    lsRecordID = loAuto.GetNextID(poPersistCtx, (short) (EntityTypeCodeEnum.deEntityMapID));

                    sb = new System.Text.StringBuilder("INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (");
                    sb.Append(lsRecordID);
                    sb.Append("," + lsDraftID);
                    sb.Append("," + poArguments.EntityID.ToString());
                    sb.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) );
                    sb.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) );
                    sb.Append(")");

                    lpoQuery.SQL = sb.ToString();
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                }

                // document type string data
                lsRecordID = loAuto.GetNextID(poPersistCtx, (short) (EntityTypeCodeEnum.deStringData));
                // The negated type code is registered as an EntityTypeCodeEnum value with the
                // display name as its label and Deleted false.
                sb = new System.Text.StringBuilder("INSERT INTO tblStringData (StringDataID,EnumTypeName,DataValue,DataLabel,CreatedDate,ModifiedDate,Deleted) VALUES (");
                sb.Append(lsRecordID);
                sb.Append("," + poPersistCtx.Adaptor().DBStringW("EntityTypeCodeEnum", false, 255));
                sb.Append("," + lsDraftTypeCode);
                sb.Append("," + poPersistCtx.Adaptor().DBStringW(lsDraftTypeCodeDisplayName, false, 255));
                sb.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) );
                sb.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) );
                sb.Append("," + poPersistCtx.Adaptor().DBBool(false));
                sb.Append(")");
                lpoQuery.SQL = sb.ToString();
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            }

            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates one virtual link entity per system link template for a document type. Each
        /// template row is copied into a new tblEntity row with a fresh entity ID and type code, a
        /// name built from EntityTypeCodeName, IsVirtual true, LinkedTo set to this entity and
        /// InheritsFrom set to the template, and is then mapped to the template through
        /// tblEntityMap. PublishDocTypeSystemRelationship later finds these rows by InheritsFrom
        /// and LinkedTo. No transaction is used; any exception returns false.
        /// </summary>
        private bool MapVirtualDocTypeEntities(IPersistContext poPersistCtx, CLoadEntityInfo poArguments)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder() ;
                String lsTableName = String.Empty;
                String lsRecordID = String.Empty;
                CPassThroughQuery lpoQuery = new CPassThroughQuery();

                lpoQuery.SQL = " SELECT * FROM tblEntity " + " WHERE (EntityTypeCode = " + (int) (EntityTypeCodeEnum.deWorkflowProcessType) + " OR EntityTypeCode = " + (int) (EntityTypeCodeEnum.deEntityTagLink) + " OR EntityTypeCode = " + (int) (EntityTypeCodeEnum.deFolderDocLink) + ") OR EntityTypeCode = " + (int) (EntityTypeCodeEnum.deDataEntityLinkTypeCode) + " AND IsVirtual = " + poPersistCtx.Adaptor().DBBool(false);

                DataTable lpoResultSet = poPersistCtx.Execute((IQuery) (lpoQuery));
                if (lpoResultSet.Rows.Count > 0)
                {
                    CAutoValueGenerator loAuto = new CAutoValueGenerator();
                    // Both argument objects are reused across iterations; each helper call
                    // overwrites the value they carry.
                    CGetEntityIDArgs lArgsEntityID = new CGetEntityIDArgs();
                    CEntityTypeArgs lArgsEntityTypeCode = new CEntityTypeArgs();
                    lArgsEntityTypeCode.EntityType = EntityTypeEnum.etDataEntity;

                    foreach (DataRow lRow in lpoResultSet.Rows)
                    {
                        // Both helpers compute MAX plus one from tblEntity, and the insert below
                        // adds the new row before the next iteration, so each template gets a
                        // distinct ID and code. Calling them once outside the loop would give
                        // every row the same values.
                        GetNewEntityID(poPersistCtx, lArgsEntityID);
                        GetNewEntityTypeCode(poPersistCtx, lArgsEntityTypeCode);

                        EntityTypeCodeEnum lNumEntityTypeCode = (EntityTypeCodeEnum) (lRow["EntityTypeCode"]);
                        if (lNumEntityTypeCode == EntityTypeCodeEnum.deDataEntityLinkTypeCode)
                        {
                            // Names follow fixed patterns; with EntityTypeCodeName 'Invoice' the
                            // four templates give 'EntityInvoiceLink', 'InvoiceProcessLink',
                            // 'InvoiceTagLink' and 'FolderInvoiceLink'.
                            lsTableName = "Entity" + poArguments.EntityTypeCodeName + "Link";

                        }
                        else if (lNumEntityTypeCode == EntityTypeCodeEnum.deWorkflowProcessType)
                        {
                            lsTableName = poArguments.EntityTypeCodeName + "ProcessLink";

                        }
                        else if (lNumEntityTypeCode == EntityTypeCodeEnum.deEntityTagLink)
                        {
                            lsTableName = poArguments.EntityTypeCodeName + "TagLink";

                        }
                        else if (lNumEntityTypeCode == EntityTypeCodeEnum.deFolderDocLink)
                        {
                            lsTableName = "Folder" + poArguments.EntityTypeCodeName + "Link";
                        }

                        sb =new System.Text.StringBuilder(" INSERT INTO tblEntity (EntityID,EntityName,[Description],EntityType,SchemaName,Alias,LogicalName,CollectionName,IsIntersect,IsCustomEntity,ModifiedDate,CreatorID,IsSecureEntity,IsAudited,IsHidden,IsPKPlatformGenerated,PublishState,EntityTypeCode,CreatedDate,IsVirtual,IsLookupEntity,IsChildEntity,IsReplicated,LinkedTo,InheritsFrom,DBMask,AssociatedEntityLinkMask) VALUES (");
                       // Only entity ID, name, type code, creator, dates, IsVirtual and the link
                       // columns are new; descriptive and flag columns are taken from the template
                       // row.
                       sb.Append(lArgsEntityID.EntityID.ToString() + "," + poPersistCtx.Adaptor().DBStringW(lsTableName, false, 255) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["Description"]) ?? "", false, 255) + ",");
                       sb.Append(0 + ",");
                       sb.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["SchemaName"]) ?? "", false, 255) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["Alias"]) ?? "", false, 255) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["LogicalName"]) ?? "", false, 255) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["CollectionName"]) ?? "", false, 255) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsIntersect"])) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsCustomEntity"])) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
                       sb.Append(poPersistCtx.UserID.ToString() + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsSecureEntity"])) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsAudited"])) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsHidden"])) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsPKPlatformGenerated"])) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["PublishState"])) + ",");
                       sb.Append(lArgsEntityTypeCode.EntityTypeCode.ToString() + ",");
                       sb.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsLookupEntity"])) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsChildEntity"])) + ",");
                       sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsReplicated"])) + ",");
                       // LinkedTo names the document type and InheritsFrom the template, the pair
                       // later used to find this virtual entity again.
                       sb.Append(poArguments.EntityID.ToString() + ",");
                       sb.Append(Convert.ToString(lRow["EntityID"]) + ",");
                       sb.Append("0" + ",");
                       sb.Append("0" + ")");
                        lpoQuery.SQL = sb.ToString();
                        poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                        // The map row makes the new virtual entity inherit the template's fields.
                        lsRecordID = loAuto.GetNextID(poPersistCtx, (short) (EntityTypeCodeEnum.deEntityMapID));

                        sb = new System.Text.StringBuilder("INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (");
                        sb.Append(lsRecordID);
                        sb.Append("," + lArgsEntityID.EntityID.ToString());
                        sb.Append("," + Convert.ToString(lRow["EntityID"]));
                        sb.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) );
                        sb.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) );
                        sb.Append(")");

                        lpoQuery.SQL = sb.ToString();
                        poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                    }
                }
            }
				
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Registers the system relationships of a document type entity through
        /// modDBSchemaHelper.AddRelationship and AddExtraRelationshipConition, all in one
        /// transaction. It loads the entity's own and inherited fields once, then for each system
        /// target reads the target's key field and pairs it with the matching source field: outward
        /// references such as storage location, encryption, file store, label, series and users,
        /// and inward ones where child tables such as audit events, versions, comments, folder
        /// links, tags and process logs point at the document. Extra conditions narrow shared child
        /// tables to this document type.
        /// </summary>
        private bool PublishDocTypeSystemRelationship(IPersistContext poPersistCtx, CLoadEntityInfo poArguments)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            String lsRelationshipID = String.Empty;
            DataRow[] lRow = null;

            poPersistCtx.BeginTrans() ;

            int liRelationshipAttributes = 1;

            // Inherited fields come through tblEntityMap, so for a draft entity the set also holds
            // the fields of the entity it drafts.
            string lsSQL = " SELECT FieldListID,ReferencedEntityTypeCode,tblFieldList.EntityID,IsPrimaryKey,tblFieldList.SchemaName FROM tblFieldList WHERE tblFieldList.EntityID = " +
              poArguments.EntityID.ToString() + " OR tblFieldList.EntityID IN (SELECT InheritedEntityID FROM tblEntityMap WHERE tblEntityMap.EntityID = " +
              poArguments.EntityID.ToString() + ")";
            lpoQuery.SQL = lsSQL;
            DataTable lSourceFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));
            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                           + " AND tblEntity.EntityTypeCode = " + 4 + " AND tblEntity.IsVirtual = 0)";
            DataTable lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            // Picks the source field whose ReferencedEntityTypeCode equals the target's type code;
            // the first match is used, and a missing target or field throws at the [0] index.
            lRow = lSourceFieldSet.Select(" ReferencedEntityTypeCode = " + Convert.ToString(lDestinationFieldSet.Rows[0]["EntityTypeCode"]));
            // The relationship name uses the lower-cased CollectionName, while the label keeps its
            // original case.
            modDBSchemaHelper.AddRelationship(poPersistCtx, "storagelocation_document_" + poArguments.CollectionName.ToLower(), "Storage Location (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, liRelationshipAttributes);
            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                           + " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deDocumentsCategoryEntityTypeCode + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            lRow = lSourceFieldSet.Select(" ReferencedEntityTypeCode = " + Convert.ToString(lDestinationFieldSet.Rows[0]["EntityTypeCode"]));
            modDBSchemaHelper.AddRelationship(poPersistCtx, "encryption_document_" + poArguments.CollectionName.ToLower(), "Encryption Type (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, liRelationshipAttributes);

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                           + " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deFilestoreEntityTypeCode + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            lRow = lSourceFieldSet.Select(" ReferencedEntityTypeCode = " + Convert.ToString(lDestinationFieldSet.Rows[0]["EntityTypeCode"]));
            // The file store relationship is named after EntityTypeCodeName instead of the
            // collection name, unlike the two before it.
            modDBSchemaHelper.AddRelationship(poPersistCtx, "Filestore_document_" + poArguments.EntityTypeCodeName, "FileStore (" + poArguments.EntityTypeCodeName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, liRelationshipAttributes);

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deEntityBaseEntityTypeCode + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " +
                           poPersistCtx.Adaptor().DBStringW("EntityTypeCode", false, 255);

            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            // The query returned two key fields of the audit table; each is picked out by
            // SchemaName, EntityObjectID for the relationship and EntityTypeCode for its extra
            // condition.
            DataRow[] lDestinationFieldRow = lDestinationFieldSet.Select("SchemaName = 'EntityObjectID'");

            // Source primary key rows are looked up under the positive ID: for draft -120 the key
            // field sits on entity 120, reached through the draft's map row.
            if (poArguments.EntityID < 0)
            {
                lRow = lSourceFieldSet.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            }
            else
            {
                lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            }

            int lPrimaryPopResource = 0;
            // Inward relationship: the audit table's EntityObjectID is the from side and the
            // document key the to side, with attribute value 0.
            lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_AuditEvents", "Audit Events (" + poArguments.EntityTypeCodeName + ")", Convert.ToInt32(lDestinationFieldRow[0]["EntityID"]),
                Convert.ToInt32(lDestinationFieldRow[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, lPrimaryPopResource).ToString();
            lDestinationFieldRow = lDestinationFieldSet.Select("SchemaName = 'EntityTypeCode'");
            // The condition limits the relationship to audit rows whose EntityTypeCode equals this
            // entity's type code, so one audit table can serve every type.
            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lDestinationFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                           + " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deSecurityLabelEntityTypeCode + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            // From here most targets are guarded by a row count, so a database without that target
            // skips the relationship instead of throwing.
            if ((lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0))
            {
                lRow = lSourceFieldSet.Select(" ReferencedEntityTypeCode = " + Convert.ToString(lDestinationFieldSet.Rows[0]["EntityTypeCode"]));
                modDBSchemaHelper.AddRelationship(poPersistCtx, "securitylabel_" + poArguments.CollectionName.ToLower(), "Security Label (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, liNum4);
            }

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                           + " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deRecordSeriesEntityTypeCode + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            if ((lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0))
            {
                lRow = lSourceFieldSet.Select(" ReferencedEntityTypeCode = " + Convert.ToString(lDestinationFieldSet.Rows[0]["EntityTypeCode"]));
                modDBSchemaHelper.AddRelationship(poPersistCtx, "recordseries_" + poArguments.CollectionName.ToLower(), "Record Series (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, liNum4);
            }

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                           + " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deUserBaseEntityTypeCode + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            if ((lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0))
            {
                // Lock holder and the user relationships below pick their source fields by fixed
                // column names rather than by referenced type code.
                lRow = lSourceFieldSet.Select(" SchemaName = 'LockHolderUserID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_lockholder_users", poArguments.EntityTypeCodeName + " Lock Holder", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum4);
            }

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                           + " AND tblEntity.EntityTypeCode = " + 46 + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            if ((lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0))
            {
                lRow = lSourceFieldSet.Select(" SchemaName = 'VersionCreatorID'");
                lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_version_creator", "Current Version Creator (" + poArguments.EntityTypeCodeName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum4).ToString();
                lRow = lSourceFieldSet.Select(" SchemaName = 'FileMajorVersion'");
                // The extra condition requires FileMajorVersion to be -1, so the creator
                // relationship follows only the unnumbered current file row.
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, -1);
            }

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deDocumentVersionEntityTypeCode + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("DocumentID", false, 255);

            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            if (poArguments.EntityID < 0)
            {
                lRow = lSourceFieldSet.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            }
            else
            {
                lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            }

            // Versions point at the document: the version table's DocumentID is the from side and
            // the document key the to side.
            modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_version", poArguments.EntityTypeCodeName + "  Versions", Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum0);

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblEntity.EntityTypeCode = " + (int) (EntityTypeCodeEnum.deAnnotationEntityTypeCode) + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("DocVersionID", false, 255);

            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            // Annotations are optional; when present, their DocVersionID field is related to the
            // document's FileID field.
            if (lDestinationFieldSet.Rows.Count > 0)
            {
                lRow = lSourceFieldSet.Select(" SchemaName = 'FileID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_Annotations", poArguments.EntityTypeCodeName + "  (Annotations) ", Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum0);
            }

            // Comments are related only when the entity's AssociatedEntityLinkMask has the
            // comments bit, and the relationship is filtered to comment rows tagged with the
            // document base code.
            if ((poArguments.AssociatedEntityLinkMask & (int) (AssociatedEntityLinksMaskEnum.deAELT_Comments)) == (int) (AssociatedEntityLinksMaskEnum.deAELT_Comments))
            {
                lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                               " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID " +
                               " AND tblEntity.EntityTypeCode = " + (int) (EntityTypeCodeEnum.deCommentsEntityTypeCode) + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("BaseEntityTypeCode", false, 255) + " OR tblFieldList.SchemaName = " +
                               poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255);
                lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));
                lDestinationFieldRow = lDestinationFieldSet.Select("SchemaName = 'EntityObjectID'");

                if (poArguments.EntityID < 0)
                {
                    lRow = lSourceFieldSet.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                }
                else
                {
                    lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                }

                lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_comments", "Comments (" + poArguments.EntityTypeCodeName + ")", Convert.ToInt32(lDestinationFieldRow[0]["EntityID"]),
                    Convert.ToInt32(lDestinationFieldRow[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum0).ToString();
                lDestinationFieldRow = lDestinationFieldSet.Select("SchemaName = 'BaseEntityTypeCode'");
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lDestinationFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode);
            }

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID " +
                           " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deFolderDocLink + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("DocumentID", false, 255) +
                          " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("FolderID", false, 255);

            DataTable lCollectionSet = poPersistCtx.Execute((IQuery) (lpoQuery));
            DataRow[] lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'DocumentID'");
            // Finds the virtual folder-link entity made for this type by
            // MapVirtualDocTypeEntities: InheritsFrom is the folder link template and LinkedTo is
            // this entity. With no such row the fallback 0 is used as the entity ID.
            lpoQuery.SQL = " SELECT EntityID FROM " + " tblEntity WHERE tblEntity.InheritsFrom = " + Convert.ToString(lCollectionFieldRow[0]["EntityID"]) + " AND " +
                " tblEntity.LinkedTo = " + poArguments.EntityID.ToString();
            string lsEntityID = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), 0.ToString());

            if (poArguments.EntityID < 0)
            {
                lRow = lSourceFieldSet.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            }
            else
            {
                lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            }

            modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_virtualfolders", "Folders", Convert.ToInt32(lsEntityID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum2);

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID " +
                           " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deFolderBaseEntityTypeCode + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));
            lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'FolderID'");
            lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "virtualfolder_document_" + poArguments.EntityTypeCodeName, poArguments.EntityTypeCodeName, Convert.ToInt32(lsEntityID),
                Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum2).ToString();

            // Draft folder links carry negative document IDs and published ones positive IDs, so a
            // condition on the document key splits the shared link table: less than 0 for a draft
            // entity, greater than 0 otherwise. lRow still holds the key row chosen just before.
            if (poArguments.EntityID < 0)
            {
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lRow[0]["FieldListID"]), ConditionOperatorEnum.dcoLessThan, 0);
            }
            else
            {
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lRow[0]["FieldListID"]), ConditionOperatorEnum.dcoGreaterThan, 0);
            }

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID " +
                           " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deEntityTagLink + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " +
                           poPersistCtx.Adaptor().DBStringW("TagID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("BaseEntityTypeCode", false, 255);

            lCollectionSet = poPersistCtx.Execute((IQuery) (lpoQuery));
            lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'EntityObjectID'");
            lpoQuery.SQL = " SELECT EntityID FROM " + " tblEntity WHERE tblEntity.InheritsFrom = " + Convert.ToString(lCollectionFieldRow[0]["EntityID"]) + " AND " +
                " tblEntity.LinkedTo = " + poArguments.EntityID.ToString();
            // Same lookup as for folders, now for the virtual tag-link entity of this type.
            lsEntityID = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), 0.ToString());

            if (poArguments.EntityID < 0)
            {
                lRow = lSourceFieldSet.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            }
            else
            {
                lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            }

            lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_tags", poArguments.EntityTypeCodeName + " Tags", Convert.ToInt32(lsEntityID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum2).ToString();
            lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'BaseEntityTypeCode'");
            // Tag rows are shared across kinds of objects, so the relationship is limited to those
            // whose BaseEntityTypeCode is the document base code.
            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode);

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID " +
                           " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deCategoryBaseEntityTypeCode + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'TagID'");
            // The second tag relationship runs from the tag link's TagID to the key of the
            // category base entity, so tags can be resolved from a document's tag links.
            modDBSchemaHelper.AddRelationship(poPersistCtx, "tag_document_" + poArguments.EntityTypeCodeName, "Tagged " + poArguments.EntityTypeCodeName, Convert.ToInt32(lsEntityID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]),
                Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum2);

            // relationship for document with workflow process
            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID " +
                           " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deWorkflowProcessType + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " +
                           poPersistCtx.Adaptor().DBStringW("ProcessID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("BaseEntityTypecode", false, 255);
            // The schema name is spelled BaseEntityTypecode both in this query and in the Select
            // below; DataTable.Select matches it case-insensitively unless the table's
            // CaseSensitive is set.
            lCollectionSet = poPersistCtx.Execute((IQuery) (lpoQuery));
            lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'EntityObjectID'");
            lpoQuery.SQL = " SELECT EntityID FROM " + " tblEntity WHERE tblEntity.InheritsFrom = " + Convert.ToString(lCollectionFieldRow[0]["EntityID"]) + " AND " +
                " tblEntity.LinkedTo = " + poArguments.EntityID.ToString();
            lsEntityID = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), 0.ToString());

            if (poArguments.EntityID < 0)
            {
                lRow = lSourceFieldSet.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            }
            else
            {
                lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            }

            lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_workflow_process", "Process log (" + poArguments.EntityTypeCodeName + ")", Convert.ToInt32(lsEntityID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum2).ToString();
            lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'BaseEntityTypecode'");
            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode);

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID " +
                           " AND tblEntity.EntityTypeCode = " + 23 + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));
            lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'ProcessID'");
            modDBSchemaHelper.AddRelationship(poPersistCtx, "workflow_document_" + poArguments.EntityTypeCodeName, poArguments.EntityTypeCodeName + " (process log)", Convert.ToInt32(lsEntityID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]),
                Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum2);

            // relationships for custom data entities associated with the document
            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,EntityName,tblFieldList.SchemaName,tblEntity.AssociatedEntityLinkMask FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityType = " + (int) EntityTypeEnum.etDataEntity +
                           " AND tblEntity.IsVirtual = 0 AND IsCustomEntity = " + poPersistCtx.Adaptor().DBBool(true) + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            if (lDestinationFieldSet.Rows.Count > 0)
            {
                // Each custom data entity whose AssociatedEntityLinkMask has bit value 2 set gets
                // a parent-child relationship from this document type to it, limited to documents
                // whose ParentDataEntityTypeCode equals that entity's type code.
                foreach (DataRow lEntityRow in lDestinationFieldSet.Rows)
                {
                    if ((Convert.ToInt32(lEntityRow["AssociatedEntityLinkMask"]) & 2) == 2)
                    {
                        if (poArguments.EntityID < 0)
                        {
                            lRow = lSourceFieldSet.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                        }
                        else
                        {
                            lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                        }

                        lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_Parent_" + Convert.ToString(lEntityRow["EntityName"]), "Associated " + poArguments.EntityTypeCodeName + " " + Convert.ToString(lEntityRow["EntityName"]), poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]),
                            Convert.ToInt32(lEntityRow["EntityID"]), Convert.ToInt32(lEntityRow["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum1).ToString();
                        lRow = lSourceFieldSet.Select(" SchemaName = 'ParentDataEntityTypeCode'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, Convert.ToInt32(lEntityRow["EntityTypeCode"]));
                    }
                }
            }

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                           + " AND tblEntity.EntityTypeCode = " + 46 + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            if ((lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0))
            {
                lRow = lSourceFieldSet.Select("SchemaName = 'CreatorID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, "user_creator_" + poArguments.CollectionName, "Creator (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum4);
                lRow = lSourceFieldSet.Select("SchemaName = 'ModifiedByUserID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, "user_modifiedby_" + poArguments.CollectionName, "Last Modified By User (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum4);
            }

            // Owner is related to the user base entity; the share relationships below are added
            // only when that user target exists.
            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                           + " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deUserBaseEntityTypeCode + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            if ((lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0))
            {
                lRow = lSourceFieldSet.Select("SchemaName = 'OwnerID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, "user_owner_" + poArguments.CollectionName, "Owner (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum4);

                lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " +
                               " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                               " tblEntity.EntityTypeCode = " + 45 + " AND tblEntity.IsVirtual = 0)";
                lCollectionSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                if (lCollectionSet.Rows.Count > 0)
                {
                    lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'EntityObjectID'");

                    if (poArguments.EntityID < 0)
                    {
                        lRow = lSourceFieldSet.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                    }
                    else
                    {
                        lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                    }

                    // Sharing needs two relationships: share rows to the document, limited to the
                    // document base code, and share rows to the principal, limited to user
                    // principals.
                    lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_users", "Shared " + poArguments.EntityTypeCodeName + " (Users)", Convert.ToInt32(lCollectionFieldRow[0]["EntityID"]), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]),
                        poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum4).ToString();
                    lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'BaseEntityTypeCode'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode);

                    lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'PrincipalID'");
                    lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "user_share_" + poArguments.CollectionName, "User (Shared " + poArguments.CollectionName + ")", Convert.ToInt32(lCollectionFieldRow[0]["EntityID"]), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]),
                        Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum4).ToString();
                    lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'PrincipalType'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) ACEPrincipalTypeEnum.deUser);
                }
            }

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                           + " AND tblEntity.EntityTypeCode = " + 31 + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            if ((lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0))
            {
                lRow = lSourceFieldSet.Select("SchemaName = 'OwningGroupID'");
                // Owning group and group sharing repeat the user pattern, with the principal type
                // condition set to group.
                modDBSchemaHelper.AddRelationship(poPersistCtx, "group_owner_" + poArguments.CollectionName, "Owning Group (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum4);

                lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " +
                               " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                               " tblEntity.EntityTypeCode = " + 45 + " AND tblEntity.IsVirtual = 0)";
                lCollectionSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                if (lCollectionSet.Rows.Count > 0)
                {
                    lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'EntityObjectID'");

                    if (poArguments.EntityID < 0)
                    {
                        lRow = lSourceFieldSet.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                    }
                    else
                    {
                        lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                    }

                    lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_groups", "Shared " + poArguments.EntityTypeCodeName + " (Groups)", Convert.ToInt32(lCollectionFieldRow[0]["EntityID"]), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]),
                        poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum4).ToString();
                    lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'BaseEntityTypeCode'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode);

                    lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'PrincipalID'");
                    lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "group_share_" + poArguments.CollectionName, "Group (Shared " + poArguments.CollectionName + ")", Convert.ToInt32(lCollectionFieldRow[0]["EntityID"]), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]),
                        Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum4).ToString();
                    lCollectionFieldRow = lCollectionSet.Select("SchemaName = 'PrincipalType'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lCollectionFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) ACEPrincipalTypeEnum.deGroup);
                }
            }

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deDataEntityLinkTypeCode + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            // Links are stored from both ends, so two relationships are added, one on the LinkTo
            // columns and one on the LinkFrom columns, each limited to the document base code.
            if (lDestinationFieldSet != null)
            {
                if (poArguments.EntityID < 0)
                {
                    lRow = lSourceFieldSet.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                }
                else
                {
                    lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                }

                if (lDestinationFieldSet.Rows.Count > 0)
                {
                    lDestinationFieldRow = lDestinationFieldSet.Select("SchemaName = 'LinkToEntityObjectID'");
                    lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_to_links", "Link To " + poArguments.CollectionName, Convert.ToInt32(lDestinationFieldRow[0]["EntityID"]), Convert.ToInt32(lDestinationFieldRow[0]["FieldListID"]),
                        poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum0).ToString();
                    lDestinationFieldRow = lDestinationFieldSet.Select("SchemaName = 'LinkToBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lDestinationFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode);

                    lDestinationFieldRow = lDestinationFieldSet.Select("SchemaName = 'LinkFromEntityObjectID'");
                    lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_from_links", "Link From " + poArguments.CollectionName, Convert.ToInt32(lDestinationFieldRow[0]["EntityID"]), Convert.ToInt32(lDestinationFieldRow[0]["FieldListID"]),
                        poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum0).ToString();
                    lDestinationFieldRow = lDestinationFieldSet.Select("SchemaName = 'LinkFromBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lDestinationFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode);
                }
            }

            // relationship of a draft with its published document
            if (poArguments.EntityID < 0)
            {
                // Only draft entities, with negative IDs, get a relationship from their DraftOf
                // field to the document base entity's key.
                lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " +
                               " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                               " tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode + " AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + ")";
                lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                if (lDestinationFieldSet != null)
                {
                    lRow = lSourceFieldSet.Select(" SchemaName = 'DraftOf'");
                    if (lDestinationFieldSet.Rows.Count > 0)
                    {
                        modDBSchemaHelper.AddRelationship(poPersistCtx, "document_" + poArguments.CollectionName.ToLower(), "Document " + poArguments.CollectionName, poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum0);
                    }
                }
            }

            // The commit is reached only after every relationship call returned; an exception
            // earlier leaves the method before this point.
            poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            return true;
        }

        /// <summary>
        /// Registers the system relationships of a data entity, using only the entity's own fields
        /// and one transaction. When bit 2 of AssociatedEntityLinkMask is set, every non-virtual
        /// entity of the two selected entity types is related to this entity as parent, once in its
        /// published form and once in its negated draft form. Security label, record series and
        /// user and group sharing are added only for secure entities, audit events only for audited
        /// ones, and entity links always.
        /// </summary>
        private bool PublishDataEntitySystemRelationship(IPersistContext poPersistCtx, CLoadEntityInfo poArguments)
        {
            DataTable lShareFieldSet = null;
            DataTable lBaseEntitySet = null;
            DataTable lDestinationFieldSet = null;
            string lsRelationshipID = string.Empty;
            string lsParentTypeCodeFieldID = string.Empty;
            string lsParentObjectIDFieldID = string.Empty;

            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            poPersistCtx.BeginTrans();

            lpoQuery.SQL = " SELECT FieldListID,ReferencedEntityTypeCode,tblFieldList.EntityID AS EntityID,tblFieldList.SchemaName ,IsPrimaryKey FROM tblFieldList WHERE tblFieldList.EntityID = " + poArguments.EntityID.ToString();
            DataTable lSourceFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));
            // The primary key row is chosen once here and reused by the parent relationships;
            // later blocks overwrite lRow with their own selections.
            DataRow[] lRow = lSourceFieldSet.Select(" IsPrimaryKey = 1");

            if ((poArguments.AssociatedEntityLinkMask & 2) == 2)
            {
                lpoQuery.SQL = " SELECT tblFieldList.FieldListID  FROM tblEntity AS tblEntityBase0  INNER JOIN tblFieldList ON  (tblFieldList.EntityID = tblEntityBase0.EntityID AND tblEntityBase0.EntityTypeCode = " + (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode +
                               ") WHERE tblEntityBase0.IsVirtual = 0 AND tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("ParentDataEntityTypeCode", false, 255);
                // Both field IDs come from the document base entity and serve as the child side of
                // every parent relationship in the loop: ParentDataEntityObjectID carries the link
                // and ParentDataEntityTypeCode filters it.
                lsParentTypeCodeFieldID = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), 0.ToString());

                lpoQuery.SQL = " SELECT tblFieldList.FieldListID  FROM tblEntity AS tblEntityBase0  INNER JOIN tblFieldList ON  (tblFieldList.EntityID = tblEntityBase0.EntityID AND tblEntityBase0.EntityTypeCode = " + (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode +
                               ") WHERE tblEntityBase0.IsVirtual = 0 AND tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("ParentDataEntityObjectID", false, 255);
                lsParentObjectIDFieldID = poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), 0.ToString());

                lpoQuery.SQL = " SELECT tblFieldList.*, tblEntityBase0.EntityType,tblEntityBase0.EntityTypeCode,tblEntityBase0.EntityName AS EntityTypeCodeName,tblEntityBase0.EntityID AS BaseEntityID,tblEntityBase0.CollectionName " +
                               " FROM tblEntity AS tblEntityBase0  INNER JOIN tblFieldList ON  (tblFieldList.EntityID = tblEntityBase0.EntityID AND tblFieldList.IsPrimaryKey = 1) " +
                               "WHERE tblEntityBase0.IsVirtual = 0 AND (tblEntityBase0.EntityType = " + 2 + " OR tblEntityBase0.EntityType = " + 1 + ")";
                lBaseEntitySet = poPersistCtx.Execute((IQuery) (lpoQuery));

                if (lBaseEntitySet.Rows.Count > 0)
                {
                    foreach (DataRow lEntityRow in lBaseEntitySet.Rows)
                    {
                        // The document base entity gets Document_ and Draft_ names; every other
                        // entity's name is built from its own EntityName.
                        if (Convert.ToInt32(lEntityRow["EntityTypeCode"]) == (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)
                        {
                            lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "Document_Parent_" + poArguments.EntityTypeCodeName, "Associated Document " + poArguments.EntityTypeCodeName, Convert.ToInt32(lEntityRow["EntityID"]), Convert.ToInt32(lsParentObjectIDFieldID),
                                poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum1).ToString();
                        }
                        else
                        {
                            lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, Convert.ToString(lEntityRow["EntityTypeCodeName"]) + "_document_Parent_" + poArguments.EntityTypeCodeName, "Associated " + Convert.ToString(lEntityRow["EntityTypeCodeName"]) + " " + poArguments.EntityTypeCodeName, Convert.ToInt32(lEntityRow["EntityID"]), Convert.ToInt32(lsParentObjectIDFieldID),
                                poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum1).ToString();
                        }
                        // The condition requires ParentDataEntityTypeCode to equal this data
                        // entity's type code, so each relationship only follows rows parented by
                        // this type.
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lsParentTypeCodeFieldID), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);

                        if (Convert.ToInt32(lEntityRow["EntityTypeCode"]) == (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode)
                        {
                            // The draft form uses the negated entity ID, built by prefixing a
                            // minus sign to its text, and its condition negates the type code the
                            // same way: 2001 becomes -2001.
                            lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "Draft_Parent_" + poArguments.EntityTypeCodeName, "Associated Draft " + poArguments.EntityTypeCodeName, Convert.ToInt32("-" + Convert.ToString(lEntityRow["EntityID"])), Convert.ToInt32(lsParentObjectIDFieldID),
                                poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum1).ToString();
                        }
                        else
                        {
                            lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, Convert.ToString(lEntityRow["EntityTypeCodeName"]) + "_draft_document_Parent_" + poArguments.EntityTypeCodeName, "Associated " + Convert.ToString(lEntityRow["EntityTypeCodeName"]) + " Draft " + poArguments.EntityTypeCodeName, Convert.ToInt32("-" + Convert.ToString(lEntityRow["EntityID"])), Convert.ToInt32(lsParentObjectIDFieldID),
                                poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum1).ToString();
                        }
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lsParentTypeCodeFieldID), ConditionOperatorEnum.dcoEqualto, Convert.ToInt32("-" + poArguments.EntityTypeCode.ToString()));
                    }
                }
            }

            // IsSecure is checked separately for the label and the user and group block; the two
            // checks guard independent relationships. The record series is related for every stack.
            if (poArguments.IsSecure)
            {
                lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                               " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                               " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                               + " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deSecurityLabelEntityTypeCode + " AND tblEntity.IsVirtual = 0)";
                lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                if (lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0)
                {
                    lRow = lSourceFieldSet.Select(" ReferencedEntityTypeCode = " + Convert.ToString(lDestinationFieldSet.Rows[0]["EntityTypeCode"]));
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "securitylabel_" + poArguments.CollectionName, "Security Label (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, liNum1);
                }
            }

            {
                lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                               " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                               " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                               + " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deRecordSeriesEntityTypeCode + " AND tblEntity.IsVirtual = 0)";
                lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                if (lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0)
                {
                    lRow = lSourceFieldSet.Select(" ReferencedEntityTypeCode = " + Convert.ToString(lDestinationFieldSet.Rows[0]["EntityTypeCode"]));
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "recordseries_" + poArguments.CollectionName, "Record Series (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, liNum1);
                }
            }

            if (poArguments.IsAudited)
            {
                lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " +
                               " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                               " tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deEntityBaseEntityTypeCode + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " +
                               poPersistCtx.Adaptor().DBStringW("EntityTypeCode", false, 255);
                lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                DataRow[] lDestinationFieldRow = lDestinationFieldSet.Select("SchemaName = 'EntityObjectID'");
                lRow = lSourceFieldSet.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1 ");
                // Both ends take their entity from rows; lRow[0]["EntityID"] equals
                // poArguments.EntityID because the source set holds only this entity's fields.
                lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_AuditEvents", "Audit Events (" + poArguments.EntityTypeCodeName + ")", Convert.ToInt32(lDestinationFieldRow[0]["EntityID"]), Convert.ToInt32(lDestinationFieldRow[0]["FieldListID"]),
                    Convert.ToInt32(lRow[0]["EntityID"]), Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum0).ToString();
                lDestinationFieldRow = lDestinationFieldSet.Select("SchemaName = 'EntityTypeCode'");
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lDestinationFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
            }

            if (poArguments.IsSecure)
            {
                lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                               " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                               " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                               + " AND tblEntity.EntityTypeCode = " + 46 + " AND tblEntity.IsVirtual = 0)";
                lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                if (lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0)
                {
                    lRow = lSourceFieldSet.Select("SchemaName = 'CreatorID'");
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "user_creator_" + poArguments.CollectionName, "Creator (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum4);
                    lRow = lSourceFieldSet.Select("SchemaName = 'ModifiedByUserID'");
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "user_modifiedby_" + poArguments.CollectionName, "Last Modified By User (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum4);
                }

                lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                               " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                               " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                               + " AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deUserBaseEntityTypeCode + " AND tblEntity.IsVirtual = 0)";
                lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                if (lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0)
                {
                    lRow = lSourceFieldSet.Select("SchemaName = 'OwnerID'");
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "user_owner_" + poArguments.CollectionName, "Owner (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum4);

                    lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " +
                                   " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                                   " tblEntity.EntityTypeCode = " + 45 + " AND tblEntity.IsVirtual = 0)";
                    lShareFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                    if (lShareFieldSet.Rows.Count > 0)
                    {
                        DataRow[] lShareFieldRow = lShareFieldSet.Select("SchemaName = 'EntityObjectID'");
                        lRow = lSourceFieldSet.Select("IsPrimaryKey = 1");
                        lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_users", "Shared " + poArguments.EntityTypeCodeName + " (Users)", Convert.ToInt32(lShareFieldRow[0]["EntityID"]), Convert.ToInt32(lShareFieldRow[0]["FieldListID"]),
                            poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum4).ToString();
                        lShareFieldRow = lShareFieldSet.Select("SchemaName = 'BaseEntityTypeCode'");
                        // The data-entity share relationship is limited by this entity's own type
                        // code, not the document base code used for document types.
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lShareFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);

                        lShareFieldRow = lShareFieldSet.Select("SchemaName = 'PrincipalID'");
                        lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "user_share_" + poArguments.CollectionName, "User (Shared " + poArguments.CollectionName + ")", Convert.ToInt32(lShareFieldRow[0]["EntityID"]), Convert.ToInt32(lShareFieldRow[0]["FieldListID"]),
                            Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum4).ToString();
                        lShareFieldRow = lShareFieldSet.Select("SchemaName = 'PrincipalType'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lShareFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) ACEPrincipalTypeEnum.deUser);
                    }
                }

                lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " +
                               " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                               " tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true)
                               + " AND tblEntity.EntityTypeCode = " + 31 + " AND tblEntity.IsVirtual = 0)";
                lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                if (lDestinationFieldSet != null && lDestinationFieldSet.Rows.Count > 0)
                {
                    lRow = lSourceFieldSet.Select("SchemaName = 'OwningGroupID'");
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "group_owner_" + poArguments.CollectionName, "Owning Group (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum4);

                    lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " +
                                   " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                                   " tblEntity.EntityTypeCode = " + 45 + " AND tblEntity.IsVirtual = 0)";
                    lShareFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

                    if (lShareFieldSet.Rows.Count > 0)
                    {
                        DataRow[] lShareFieldRow = lShareFieldSet.Select("SchemaName = 'EntityObjectID'");
                        lRow = lSourceFieldSet.Select("IsPrimaryKey = 1");
                        lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_groups", "Shared " + poArguments.EntityTypeCodeName + " (Groups)", Convert.ToInt32(lShareFieldRow[0]["EntityID"]), Convert.ToInt32(lShareFieldRow[0]["FieldListID"]),
                            poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum4).ToString();
                        lShareFieldRow = lShareFieldSet.Select("SchemaName = 'BaseEntityTypeCode'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lShareFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);

                        lShareFieldRow = lShareFieldSet.Select("SchemaName = 'PrincipalID'");
                        lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "group_share_" + poArguments.CollectionName, "Group (Shared " + poArguments.CollectionName + ")", Convert.ToInt32(lShareFieldRow[0]["EntityID"]), Convert.ToInt32(lShareFieldRow[0]["FieldListID"]),
                            Convert.ToInt32(lDestinationFieldSet.Rows[0]["EntityID"]), Convert.ToInt32(lDestinationFieldSet.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, liNum4).ToString();
                        lShareFieldRow = lShareFieldSet.Select("SchemaName = 'PrincipalType'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lShareFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int) ACEPrincipalTypeEnum.deGroup);
                    }
                }
            }

            lpoQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " +
                           " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND " +
                           " tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deDataEntityLinkTypeCode + " AND tblEntity.IsVirtual = 0)";
            lDestinationFieldSet = poPersistCtx.Execute((IQuery) (lpoQuery));

            if (lDestinationFieldSet != null)
            {
                lRow = lSourceFieldSet.Select("IsPrimaryKey = 1");
                if (lDestinationFieldSet.Rows.Count > 0)
                {
                    DataRow[] lLinkFieldRow = lDestinationFieldSet.Select("SchemaName = 'LinkToEntityObjectID'");
                    lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_to_links", "Link To " + poArguments.CollectionName, Convert.ToInt32(lLinkFieldRow[0]["EntityID"]), Convert.ToInt32(lLinkFieldRow[0]["FieldListID"]),
                        poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum0).ToString();
                    lLinkFieldRow = lDestinationFieldSet.Select("SchemaName = 'LinkToBaseETC'");
                    // The link conditions likewise use this entity's type code for LinkToBaseETC
                    // and LinkFromBaseETC.
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lLinkFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);

                    lLinkFieldRow = lDestinationFieldSet.Select("SchemaName = 'LinkFromEntityObjectID'");
                    lsRelationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_from_links", "Link From " + poArguments.CollectionName, Convert.ToInt32(lLinkFieldRow[0]["EntityID"]), Convert.ToInt32(lLinkFieldRow[0]["FieldListID"]),
                        poArguments.EntityID, Convert.ToInt32(lRow[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, liNum0).ToString();
                    lLinkFieldRow = lDestinationFieldSet.Select("SchemaName = 'LinkFromBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(lsRelationshipID), Convert.ToInt32(lLinkFieldRow[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
                }
            }

            // As in the document-type version, the commit is reached only after every relationship
            // call returned.
            poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            return true;
        }

        /// <summary>
        /// Copies each field definition of the document base entity into tblFieldList under
        /// poArguments.EntityID as a virtual field. One INSERT is built per source row and run
        /// inside a single transaction committed at the end; NULL source values become the literal
        /// NULL, booleans go through DBBool and text through DBStringW.
        /// </summary>
        private bool MapDocumentFields(IPersistContext poPersistCtx, CLoadEntityInfo poArguments)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            poPersistCtx.BeginTrans();

            lpoQuery.SQL = " SELECT * FROM tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + (int) EntityTypeCodeEnum.deDocumentBaseEntityTypeCode + ")";
            DataTable lpoResultSet = poPersistCtx.Execute((IQuery) (lpoQuery));
            if (lpoResultSet.Rows.Count > 0)
            {
                foreach (DataRow lRow in lpoResultSet.Rows)
                {
                    sb = new System.Text.StringBuilder("INSERT INTO tblFieldList (EntityID,SchemaName,FieldName,FieldDataType,FieldPosition,HasListData,AllowNull,DefaultTextValue,DefaultDblValue,DefaultBoolValue,[MinValue],[MaxValue],FieldSize,UniqueValues,AutoGenerate,Template,LastGeneratedValue,StepValue,AllowEditAutoGen,AutoGenerateConst,AllowMultipleSelection,IsRecommended,IsHidden,IsValidForQuery,DisplayMask,PublishState,ReferencedEntityTypeCode,AttributeOf,IsPrimaryNameField,IsPrimaryKey,IsReadOnly,IsCustomField,IsFTSEnabled,IsVirtual) VALUES (");
                    sb.Append(poArguments.EntityID.ToString() + "," + poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["SchemaName"]), false, 255) + "," + poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["FieldName"]), false, 255) + "," +
                        Convert.ToString(lRow["FieldDataType"]) + ",0," + Convert.ToString(lRow["HasListData"]) + "," + Convert.ToString(lRow["AllowNull"]) + ",");

                    // Nullable columns are tested with Convert.IsDBNull so that a missing value is
                    // written as NULL rather than an empty string or zero.
                    if (Convert.IsDBNull(lRow["DefaultTextValue"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["DefaultTextValue"]), false, 255) + ",");
                    }

                    if (Convert.IsDBNull(lRow["DefaultDblValue"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(lRow["DefaultDblValue"])) + ",");
                    }

                    // Columns read with Convert.ToBoolean are not null-checked; Convert.ToBoolean
                    // throws InvalidCastException on DBNull, so those source columns must hold
                    // values.
                    sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["DefaultBoolValue"])) + ",");

                    if (Convert.IsDBNull(lRow["MinValue"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(lRow["MinValue"])) + ",");
                    }

                    if (Convert.IsDBNull(lRow["MaxValue"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(lRow["MaxValue"])) + ",");
                    }

                    if (Convert.IsDBNull(lRow["FieldSize"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(lRow["FieldSize"])) + ",");
                    }

                    sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["UniqueValues"])) + "," + poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["AutoGenerate"])) + ",");

                    if (Convert.IsDBNull(lRow["Template"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["Template"]), false, 255) + ",");
                    }

                    if (Convert.IsDBNull(lRow["LastGeneratedValue"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(lRow["LastGeneratedValue"]), false, 255) + ",");
                    }

                    if (Convert.IsDBNull(lRow["StepValue"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(lRow["StepValue"])) + ",");
                    }

                    sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["AllowEditAutoGen"])) + ",");

                    if (Convert.IsDBNull(lRow["AutoGenerateConst"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(lRow["AutoGenerateConst"])) + ",");
                    }

                    sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["AllowMultipleSelection"])) + "," + poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsRecommended"])) + ",");
                    sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsHidden"])) + "," + poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsValidForQuery"])) + ",");

                    if (Convert.IsDBNull(lRow["DisplayMask"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(Convert.ToString(lRow["DisplayMask"]) + ",");
                    }

                    if (Convert.IsDBNull(lRow["PublishState"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(Convert.ToString(lRow["PublishState"]) + ",");
                    }

                    if (Convert.IsDBNull(lRow["ReferencedEntityTypeCode"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        sb.Append(Convert.ToString(lRow["ReferencedEntityTypeCode"]) + ",");
                    }

                    if (Convert.IsDBNull(lRow["AttributeOf"]))
                    {
                        sb.Append("NULL,");
                    }
                    else
                    {
                        lpoQuery.SQL = " SELECT FieldListID FROM tblFieldList WHERE SchemaName IN (SELECT tblFieldList.SchemaName FROM tblFieldList INNER JOIN tblFieldList AS AFL ON tblFieldList.FieldListID = AFL.AttributeOf WHERE  AFL.AttributeOf = " +
                            Convert.ToString(lRow["AttributeOf"]) + ") AND EntityID = " + poArguments.EntityID.ToString();
                        sb.Append(poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "NULL") + ",");
                    }

                    sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsPrimaryNameField"])) + "," + poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsPrimaryKey"])) + ",");
                    sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsReadonly"])) + "," + poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsCustomField"])) + ",");
                    sb.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(lRow["IsFTSEnabled"])) + "," + poPersistCtx.Adaptor().DBBool(true));
                    sb.Append(")");

                    lpoQuery.SQL = sb.ToString();
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                }
            }

            // All inserted field rows commit together.
            poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            return true;
        }

        /// <summary>
        /// Creates a table and its single-column indexes. The column list is built before the
        /// transaction starts, each column getting a boxed name, a type from the same mapping as
        /// CreateField, NOT NULL when that bit is set and an inline idx_ primary key constraint
        /// when that bit is set. After CREATE TABLE runs, an idx_ index is created for every field
        /// with the indexed bit, and everything commits together. With FieldCount 0 the statement
        /// has no column list.
        /// </summary>
        private bool CreateTable(IPersistContext poPersistCtx, CCreateTableArgs poArguments)
        {
            string lsSeparator = string.Empty;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(" CREATE TABLE " + poArguments.TableName);

            // Example: fields ID (integer, not null, key) and Title (text, size 0) build CREATE
            // TABLE T(<ID> INTEGER NOT NULL CONSTRAINT idx_ID PRIMARY KEY ,<Title> NVARCHAR(255)
            // ), with the names in the adaptor's boxed form.
            if (poArguments.FieldCount > 0)
            {
                sb.Append("(");
                lsSeparator = string.Empty;
                for (int liIndex = 0; liIndex <= poArguments.FieldCount - 1; liIndex++)
                {
                    sb.Append(lsSeparator + poPersistCtx.Adaptor().Box(poArguments.FieldName(liIndex)));

                    if (poArguments.FieldType(liIndex) == DBMainFieldTypeEnum.dftAutoNumber)
                    {
                        sb.Append(" AUTOINCREMENT ");
                    }
                    else if (poArguments.FieldType(liIndex) == DBMainFieldTypeEnum.dftMemo)
                    {
                        sb.Append(" NTEXT ");
                    }
                    else if (poArguments.FieldType(liIndex) == DBMainFieldTypeEnum.dftText)
                    {
                        if (poArguments.FieldLength(liIndex) == 0)
                        {
                            sb.Append(" NVARCHAR(255) ");
                        }
                        else
                        {
                            sb.Append(" NVARCHAR(" + poArguments.FieldLength(liIndex).ToString() + ") ");
                        }
                    }
                    else if (poArguments.FieldType(liIndex) == DBMainFieldTypeEnum.dftInteger)
                    {
                        sb.Append(" INTEGER ");
                    }
                    else if (poArguments.FieldType(liIndex) == DBMainFieldTypeEnum.dftCurrency)
                    {
                        sb.Append(" MONEY ");
                    }
                    else if (poArguments.FieldType(liIndex) == DBMainFieldTypeEnum.dftDouble)
                    {
                        sb.Append(" FLOAT ");
                    }
                    else if (poArguments.FieldType(liIndex) == DBMainFieldTypeEnum.dftTime || poArguments.FieldType(liIndex) == DBMainFieldTypeEnum.dftDate || poArguments.FieldType(liIndex) == DBMainFieldTypeEnum.dftDateTime)
                    {
                        sb.Append(" DATETIME ");
                    }
                    else if (poArguments.FieldType(liIndex) == DBMainFieldTypeEnum.dftYesNo)
                    {
                        sb.Append(" BIT DEFAULT(0) ");
                    }

                    // Unlike CreateField and AlterField, a yes/no column here still gets NOT NULL
                    // when the bit is set.
                    if ((poArguments.FieldAttributes(liIndex) & (int) (DBFieldAttributesEnum.dfaNotNull)) == (int) (DBFieldAttributesEnum.dfaNotNull))
                    {
                        sb.Append(" NOT NULL ");
                    }

                    if ((poArguments.FieldAttributes(liIndex) & (int) (DBFieldAttributesEnum.dfaPrimaryKey)) == (int) (DBFieldAttributesEnum.dfaPrimaryKey))
                    {
                        sb.Append(" CONSTRAINT idx_" + poArguments.FieldName(liIndex) + " PRIMARY KEY ");
                    }

                    // The separator becomes a comma after the first column, so commas fall only
                    // between column definitions.
                    lsSeparator = ",";
                }
                sb.Append(") ");
            }

            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            poPersistCtx.BeginTrans();

            lpoQuery.SQL = sb.ToString();
            poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

            // Indexes are created after the table exists, in field order, inside the same
            // transaction as CREATE TABLE.
            for (int liIndex = 0; liIndex <= poArguments.FieldCount - 1; liIndex++)
            {
                if ((poArguments.FieldAttributes(liIndex) & (int) (DBFieldAttributesEnum.dfaIndexed)) == (int) (DBFieldAttributesEnum.dfaIndexed))
                {
                    sb = new System.Text.StringBuilder(" CREATE INDEX idx_" + poArguments.FieldName(liIndex) + " ON " + poArguments.TableName + "(" + poArguments.FieldName(liIndex) + ")");
                    lpoQuery.SQL = sb.ToString();
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                }
            }

            poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            return true;
        }

        /// <summary>
        /// Proposes the next entity ID as the highest existing EntityID plus one and writes it into
        /// the arguments. Nothing is reserved: two calls without an insert in between return the
        /// same value, so the caller must insert its row before asking again. Negative draft IDs do
        /// not affect the result while any positive ID exists.
        /// </summary>
        private bool GetNewEntityID(IPersistContext poPersistCtx, CGetEntityIDArgs poArguments)
        {
            CPassThroughQuery lpoQuery;

            //Get the highest EntityID from tblEntity
            lpoQuery = new CPassThroughQuery();
            lpoQuery.SQL = " SELECT MAX(EntityID) FROM tblEntity";

            // ExecuteScalar is given 0 as the fallback text, so when that fallback is used the
            // first ID handed out is 1.
            poArguments.EntityID = Convert.ToInt32(poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), 0.ToString()));
            poArguments.EntityID = poArguments.EntityID + 1;
            return true;
        }

        /// <summary>
        /// Proposes the next entity type code for an entity type. It takes the largest code already
        /// used in tblEntity for that type at or above deBaseEntityTypeCodeCount and, for type 0 or
        /// doc-type entities, also the largest code registered in tblStringData within that type's
        /// range, then adds one to the larger. If both are 0 the first code of the range is
        /// returned without adding one. Example: tblEntity max 1003 and tblStringData max 1005 give
        /// 1006.
        /// </summary>
        private bool GetNewEntityTypeCode(IPersistContext poPersistCtx, CEntityTypeArgs poArguments)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            lpoQuery.SQL = " SELECT MAX(EntityTypeCode) FROM tblEntity WHERE EntityType = " + (int) (poArguments.EntityType) + " AND EntityTypeCode >= " + (int) (EntityTypeCodeEnum.deBaseEntityTypeCodeCount);

            poArguments.EntityTypeCode = Convert.ToInt32(poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "0"));

            // Type 0 codes live in [deBaseEntityTypeCodeCount, deArbitraryCode) and doc-type codes
            // at deArbitraryCode and above; for any other type the SQL stays the tblEntity query,
            // so the second read repeats the first and cannot raise the value.
            if (poArguments.EntityType == 0)
            {
                lpoQuery.SQL = " SELECT MAX(DataValue) FROM tblStringData WHERE EnumTypeName = 'EntityTypeCodeEnum' AND " +
                                " DataValue >= " + (int) (EntityTypeCodeEnum.deBaseEntityTypeCodeCount) + " AND DataValue < " + (int) (EntityTypeCodeEnum.deArbitraryCode);
            }
            else if (poArguments.EntityType == EntityTypeEnum.etDocTypeEntity)
            {
                lpoQuery.SQL = " SELECT MAX(DataValue) FROM tblStringData WHERE EnumTypeName = 'EntityTypeCodeEnum' AND " +
                                " DataValue >= " + (int) (EntityTypeCodeEnum.deArbitraryCode);
            }

            int lITemp = Convert.ToInt32(poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "0"));
            if (poArguments.EntityTypeCode < lITemp)
            {
                poArguments.EntityTypeCode = lITemp;
            }
            // A zero result means no code is in use yet, so the range start itself is returned;
            // for a type other than these two the result stays 0.
            if (poArguments.EntityTypeCode == 0)
            {
                if (poArguments.EntityType == 0)
                {
                    poArguments.EntityTypeCode = (int) (EntityTypeCodeEnum.deBaseEntityTypeCodeCount);
                }
                else if (poArguments.EntityType == EntityTypeEnum.etDocTypeEntity)
                {
                    poArguments.EntityTypeCode = (int) (EntityTypeCodeEnum.deArbitraryCode);
                }
            }
            else
            {
                poArguments.EntityTypeCode = poArguments.EntityTypeCode + 1;
            }
            return true;
        }

        /// <summary>
        /// Checks a document in within one transaction. When a new version is requested it reads
        /// the current major and minor numbers, stamps the document's -1 version rows other than
        /// CurrentVersionID with them and clears their extracted text, then raises the document's
        /// version. In every case the document is unlocked, its lock holder cleared and its
        /// modified date and user set. Returns true when the document update touched a row; the
        /// transaction commits either way.
        /// </summary>
        private bool CheckInDocument(IPersistContext poPersistCtx, CCheckinDocumentArgs poArguments)
        {
            int lNewMajorVersion = 0;
            int lNewMinorVersion = 0;

            poPersistCtx.BeginTrans() ;

            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            if (poArguments.CreateNewVersion)
            {
                // The two numbers are read before the update below raises them, so the stamped
                // rows get the version being superseded. Example: a document at 2.3 stamps its
                // older -1 rows as 2.3 and then becomes 2.4, or 3.0 for a major increment.
                lpoQuery.SQL = " SELECT MajorVersion FROM tblDocument WHERE DocumentID = " + poArguments.DocumentID.ToString();
                lNewMajorVersion = Convert.ToInt32(poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "0"));
                lpoQuery.SQL = " SELECT MinorVersion FROM tblDocument WHERE DocumentID = " + poArguments.DocumentID.ToString();
                lNewMinorVersion = Convert.ToInt32(poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "0"));
                lpoQuery.SQL = " UPDATE tblDocVersions " + " SET  ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) +
                    " ,DocumentText = NULL " + " ,DocLastExtractedDate = NULL " + " ,DocTextExtracted = " + poPersistCtx.Adaptor().DBBool(false) +
                    ",FileMajorVersion = " + (lNewMajorVersion).ToString() + ",FileMinorVersion = " + (lNewMinorVersion).ToString() +
                    " WHERE FileMajorVersion = -1 AND DocumentID = " + poArguments.DocumentID.ToString() +
                    " AND FileID <> " + poArguments.CurrentVersionID.ToString();
                // FileID <> CurrentVersionID keeps the just checked-in file row at -1, so it stays
                // the current unnumbered file while the older ones become history; clearing their
                // text makes them eligible for extraction again.
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            }

            // ModifiedDate comes from the argument, not the clock, and the modifier is the audit
            // user; CheckedOutFileName is set to an empty string rather than NULL.
            lpoQuery.SQL = " UPDATE tblDocument " + " SET  ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(poArguments.LastCheckedInDate) +
                 ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString() +
                 ",DocState = " + (int) (DocumentStateEnum.deUnlocked) +
                 ",[CheckedOutFileName] = " + poPersistCtx.Adaptor().DBStringW("", false, 255)
                + ",LockHolderUserID = NULL ";
            if (poArguments.CreateNewVersion)
            {
                // A major increment resets the minor number to 0; a minor increment leaves the
                // major number as it is. Without CreateNewVersion neither number changes.
                if (poArguments.IncrementMinorVersion == false)
                {
                    lpoQuery.SQL = lpoQuery.SQL + ",MajorVersion = MajorVersion + 1 ";

                    lpoQuery.SQL = lpoQuery.SQL + ",MinorVersion = 0";
                }
                else
                {
                    lpoQuery.SQL = lpoQuery.SQL + ",MinorVersion = MinorVersion + 1 ";
                }
            }
            lpoQuery.SQL = lpoQuery.SQL + " WHERE DocumentID = " + poArguments.DocumentID.ToString();
            // A return of 0 rows means no document had that ID; the result is captured before the
            // commit and returned after it.
            bool lbReturn = poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery)) != 0;

            poPersistCtx.EndTrans(TransactionEnum.tcTransCommit);
            return lbReturn;
        }

        /// <summary>
        /// Checks a document out by making it read-only with the context user as lock holder and
        /// the given time as both LockedOn and ModifiedDate, clearing CheckedOutFileName. The WHERE
        /// clause matches on DocumentID only, so the current state and holder are overwritten
        /// whatever they were. No transaction is opened; true means a row was updated.
        /// </summary>
        private bool CheckOutDocument(IPersistContext poPersistCtx, CCheckoutDocumentArgs poArguments)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            lpoQuery.SQL = " UPDATE tblDocument " + " SET DocState = " + (int) (DocumentStateEnum.deReadOnly) + ",[CheckedOutFileName] = NULL,LockHolderUserID = " + poPersistCtx.UserID.ToString() +
                 ",LockedOn =" + poPersistCtx.Adaptor().DBDateTime(poArguments.LockedOn) + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(poArguments.LockedOn) + " WHERE DocumentID = " + poArguments.DocumentID.ToString();

            return poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery)) != 0;
        }

        /// <summary>
        /// FULLTEXTSERVICEPROPERTY('IsFulltextInstalled') returns 1 when the full-text component is
        /// installed; any non-zero value counts as installed and the fallback 0 as not installed.
        /// </summary>
        private bool IsFTSInstalledOnServer(IPersistContext poPersistCtx)
        {
            bool lbReturn = false;
            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            lpoQuery.SQL = " SELECT fulltextserviceproperty('IsFulltextInstalled') AS IsInstalled ";
            if (Convert.ToInt32(poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "0")) != 0)
            {
                lbReturn = true;
            }

            return lbReturn;
        }

        /// <summary>
        /// DATABASEPROPERTY with 'IsFulltextEnabled' reports whether full text is on for the named
        /// database; the name is embedded as a literal with single quotes doubled by
        /// EscapeSqlLiteral.
        /// </summary>
        private bool IsFTSEnabledForDB(IPersistContext poPersistCtx, string psDatabaseName)
        {
            bool lbReturn = false;
            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            lpoQuery.SQL = " SELECT DATABASEPROPERTY('" + EscapeSqlLiteral(psDatabaseName) + "', 'IsFulltextEnabled') AS IsEnabled ";
            if (Convert.ToInt32(poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), "0")) != 0)
            {
                lbReturn = true;
            }

            return lbReturn;
        }

        /// <summary>
        /// sp_fulltext_database acts on the connection's current database, so the database name
        /// checked by IsFTSEnabledForDB needs to be that same database. There is no false path;
        /// failures arrive as exceptions.
        /// </summary>
        private bool EnableDisableFTSForDB(IPersistContext poPersistCtx, bool pbStatus)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            if (pbStatus == true)
            {
                lpoQuery.SQL = " EXEC sp_fulltext_database 'enable' ";
            }
            else
            {
                lpoQuery.SQL = " EXEC sp_fulltext_database 'disable' ";
            }

            poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            return true;
        }

        /// <summary>
        /// Lists catalogs with sp_help_fulltext_catalogs and compares each Name with the requested
        /// one ignoring case, stopping at the first match, so 'Docs' and 'DOCS' count as the same
        /// catalog. A null or empty listing means no catalog exists.
        /// </summary>
        private bool FTSCatalogExists(IPersistContext poPersistCtx, string psCatalogName)
        {
            bool lbReturn = false;
            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            lpoQuery.SQL = " EXEC sp_help_fulltext_catalogs ";
            DataTable lpData = poPersistCtx.Execute((IQuery) (lpoQuery));
            if (lpData != null && lpData.Rows.Count > 0)
            {
                foreach (DataRow lRow in lpData.Rows)
                {
                    if ((String.Compare(Convert.ToString(lRow["Name"]) ?? "", psCatalogName, true) == 0))
                    {
                        lbReturn = true;
                        break;
                    }
                }
            }

            return lbReturn;
        }

        /// <summary>
        /// Creates the catalog, registers the table in it keyed by the unique index 'PK_' plus the
        /// table name, and adds the column, all only when the catalog does not yet exist. Example:
        /// table Docs and catalog Cat give sp_fulltext_table 'Docs', 'create', 'Cat', 'PK_Docs', so
        /// that index must exist under exactly that name. Every name has its single quotes doubled
        /// before being embedded.
        /// </summary>
        private bool CreateFTSCatalog(IPersistContext poPersistCtx, string psCatalogName, string psTableName, string psColumnName)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            if (FTSCatalogExists(poPersistCtx, psCatalogName) == false)
            {
                lpoQuery.SQL = " EXEC sp_fulltext_catalog '" + EscapeSqlLiteral(psCatalogName) + "', 'create' ";
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                lpoQuery.SQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'create', '" + EscapeSqlLiteral(psCatalogName) + "', 'PK_" + EscapeSqlLiteral(psTableName) + "' ";
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                lpoQuery.SQL = " EXEC sp_fulltext_column '" + EscapeSqlLiteral(psTableName) + "', '" + EscapeSqlLiteral(psColumnName) + "', 'add' ";
                poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            }
            return true;
        }

        /// <summary>
        /// Activation and deactivation take only the table name, since a table belongs to a single
        /// catalog; failures arrive as exceptions.
        /// </summary>
        private bool ActivateDeactivateFTSCatalog(IPersistContext poPersistCtx, string psTableName, bool pbStatus)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            if (pbStatus == true)
            {
                lpoQuery.SQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'activate' ";
            }
            else
            {
                lpoQuery.SQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'deactivate' ";
            }

            poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            return true;
        }

        /// <summary>
        /// Starts, rebuilds or stops population of a catalog. The statement omits EXEC, which T-SQL
        /// allows when a procedure call is the first statement of its batch.
        /// </summary>
        private bool PopulateFTSCatalog(IPersistContext poPersistCtx, string psCatalogName, FTSPoputateActionEnum peAction)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            switch (peAction)
            {
                case FTSPoputateActionEnum.fpaStartFull:
                    lpoQuery.SQL = " sp_fulltext_catalog '" + EscapeSqlLiteral(psCatalogName) + "', 'start_full' ";
                    break;
                case FTSPoputateActionEnum.fpaStartIncremental:
                    lpoQuery.SQL = " sp_fulltext_catalog '" + EscapeSqlLiteral(psCatalogName) + "', 'start_incremental' ";
                    break;
                case FTSPoputateActionEnum.fpaRebuild:
                    lpoQuery.SQL = " sp_fulltext_catalog '" + EscapeSqlLiteral(psCatalogName) + "', 'Rebuild' ";
                    break;
                case FTSPoputateActionEnum.fpaStop:
                    lpoQuery.SQL = " sp_fulltext_catalog '" + EscapeSqlLiteral(psCatalogName) + "', 'stop' ";
                    break;
            }

            poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
            return true;
        }

        /// <summary>
        /// Reads the catalog's populatestatus and casts the integer straight to
        /// FTSPopulateStatusEnum; a value outside the declared members is still cast, without a
        /// check.
        /// </summary>
        private FTSPopulateStatusEnum GetFTSPopulateStatus(IPersistContext poPersistCtx, string psCatalogName)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            lpoQuery.SQL = " SELECT fulltextcatalogproperty('" + EscapeSqlLiteral(psCatalogName) + "', 'populatestatus') AS Status ";
            return (FTSPopulateStatusEnum) (Convert.ToInt32(poPersistCtx.ExecuteScalar((IQuery) (lpoQuery), 0.ToString())));
        }

        /// <summary>
        /// Start turns on change tracking before background index updates, and stop turns the
        /// updates off before tracking, so updates never run while tracking is off. ftaNone matches
        /// neither case and issues nothing.
        /// </summary>
        private bool SetFTSTracking(IPersistContext poPersistCtx, string psTableName, FTSTrackingActionEnum peTrackingAction)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();

            switch (peTrackingAction)
            {
                case FTSTrackingActionEnum.ftaStart:
                    lpoQuery.SQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'start_change_tracking' ";
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                    lpoQuery.SQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'start_background_updateindex' ";
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                    break;
                case FTSTrackingActionEnum.ftaStop:
                    lpoQuery.SQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'stop_background_updateindex' ";
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));

                    lpoQuery.SQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'stop_change_tracking' ";
                    poPersistCtx.ExecuteNonQuery((IQuery) (lpoQuery));
                    break;
            }

            return true;
        }

        /// <summary>
        /// Prepares text for a single-quoted SQL literal by doubling every single quote; null
        /// becomes an empty string. Example: O'Brien becomes O''Brien.
        /// </summary>
        private static string EscapeSqlLiteral(string psValue)
        {
            return (psValue ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Normalizes a comma-separated ID list by parsing each trimmed part as a 64-bit integer
        /// with invariant culture and joining the results with commas. Example: ' 5, 12,+7' becomes
        /// '5,12,7'. An empty part, as in '5,,7', or a non-numeric one throws FormatException, and
        /// a value beyond Int64 throws OverflowException.
        /// </summary>
        private static string ToNumericIdList(string psIds)
        {
            string[] lsParts = psIds.Split(',');
            for (int liIndex = 0; liIndex < lsParts.Length; liIndex++)
            {
                lsParts[liIndex] = Int64.Parse(lsParts[liIndex].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            return string.Join(",", lsParts);
        }

        /// <summary>
        /// Relationship attribute values passed as the last argument of AddRelationship; liNum0
        /// relies on the default 0. None is reassigned, so they act as constants.
        /// </summary>
        private int liNum0;
        private int liNum1 = 1;
        private int liNum2 = 2;
        private int liNum4 = 4;

        /// <summary>
        /// Members are numbered 0 to 9 by declaration order, and the status integer read from the
        /// server is cast onto them, so inserting or reordering members changes how every status
        /// maps.
        /// </summary>
        private enum FTSPopulateStatusEnum
        {
            fpsIdle = 0,
            fpsFullpopulationinprogress,
            fpsPaused,
            fpsThrottled,
            fpsRecovering,
            fpsShutdown,
            fpsIncrementalpopulationinprogress,
            fpsBuildingIndex,
            fpsDiskfullPaused,
            fpsChangetracking
        }

        /// <summary>
        /// Selects the sp_fulltext_catalog action in PopulateFTSCatalog; the four non-zero members
        /// each map to one action string.
        /// </summary>
        private enum FTSPoputateActionEnum
        {
            fpaNone = 0,
            fpaStartFull,
            fpaStartIncremental,
            fpaRebuild,
            fpaStop
        }

        /// <summary>
        /// ftaNone is the zero value and is ignored by SetFTSTracking; only ftaStart and ftaStop
        /// issue statements.
        /// </summary>
        private enum FTSTrackingActionEnum
        {
            ftaNone = 0,
            ftaStart,
            ftaStop
        }
    }
}
