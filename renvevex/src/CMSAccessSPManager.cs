using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Reflection;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Holds no fields, so an instance carries no state between calls; every method gets its
    /// persistence context and its arguments as parameters, and nothing here caches IDs, table
    /// names or results.
    /// </summary>
    public class CMSAccessSPManager {
        /// <summary>
        /// Returns -1 when a bool-returning operation reports true and 0 when it reports false; the
        /// operations for inactive users, entity privileges, full-text search and primary-name data
        /// return an int that is passed back unchanged. poSender is not read. If poArguments is not
        /// an instance of the class a case casts to, the cast throws InvalidCastException before
        /// any SQL runs, so callers must pair each procedure number with its own argument class.
        /// </summary>
        public int ExecuteStoredProcedure(IPersistContext poPersistCtx, int plStoredProcedureID, object poSender, IArguments poArguments) {
            int lReturn;
            lReturn = 0;
            switch (plStoredProcedureID) {
                case (int)StoredProceduresEnum.spFieldListView: {
                        // FieldListView never queries the database; success here only means the
                        // SQL text was placed in the argument's SQL property.
                        lReturn = ((FieldListView(poPersistCtx, (CFieldListViewArgs)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spDeleteInactiveUsers: {
                        // The return value is the number of session rows deleted, as reported by
                        // ExecuteNonQuery, so 0 here means nothing matched rather than failure.
                        lReturn = DeleteInactiveUsers(poPersistCtx, (CDeleteInactiveUserArg)(object)poArguments);
                        break;
                    }

                case (int)StoredProceduresEnum.spCheckoutDocument: {
                        // CheckOutDocument reports true only when its UPDATE touched at least one
                        // row, so an unknown DocumentID yields 0.
                        lReturn = ((CheckOutDocument(poPersistCtx, (CCheckoutDocumentArgs)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spUpdateDocVersionInfo: {
                        // The version-info procedure number is served by the check-in routine,
                        // which also stamps old version rows and bumps the version counters.
                        lReturn = ((CheckInDocument(poPersistCtx, (CCheckinDocumentArgs)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spGetNewEntityTypeCode: {
                        // The new type code is handed back in the argument object's
                        // EntityTypeCode; the -1 only confirms the call.
                        lReturn = ((GetNewEntityTypeCode(poPersistCtx, (CEntityTypeArgs)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spGetNewEntityID: {
                        // The new ID comes back in the argument object's EntityID; the method
                        // always returns true, so this case always yields -1.
                        lReturn = ((GetNewEntityID(poPersistCtx, (CGetEntityIDArgs)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spCreateTable: {
                        // CreateTable has no try/catch, so a failing statement propagates to the
                        // caller instead of producing 0.
                        lReturn = ((CreateTable(poPersistCtx, (CCreateTableArgs)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spMapDocFields: {
                        // The three mapping procedures and the two relationship procedures share
                        // the CLoadEntityInfo argument class, each reading a different subset of
                        // its properties.
                        lReturn = ((MapDocumentFields(poPersistCtx, (CLoadEntityInfo)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spMapVirtualDraftEntities: {
                        lReturn = ((MapVirtualDraftEntities(poPersistCtx, (CLoadEntityInfo)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spMapVirtualDocTypeEntities: {
                        lReturn = ((MapVirtualDocTypeEntities(poPersistCtx, (CLoadEntityInfo)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spPublishDocTypeSystemRelationship: {
                        lReturn = ((PublishDocTypeSystemRelationship(poPersistCtx, (CLoadEntityInfo)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spPublishDataEntitySystemRelationship: {
                        lReturn = ((PublishDataEntitySystemRelationship(poPersistCtx, (CLoadEntityInfo)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spFindAndReplaceValue: {
                        // The find-and-replace procedure is handled by
                        // FindAndReplaceAttributeValue with a CUpdatePicklistArg, which chooses
                        // between exact-value and substring replacement.
                        lReturn = ((FindAndReplaceAttributeValue(poPersistCtx, (CUpdatePicklistArg)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spDropTable: {
                        // DropTable, DropField, DropIndex, CreateIndex, CreateField, AlterField
                        // and TableExist catch every exception and return false, which surfaces
                        // here as 0 with no error detail.
                        lReturn = ((DropTable(poPersistCtx, (CTableInfoArg)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spDropField: {
                        lReturn = ((DropField(poPersistCtx, (CFieldInfoArg)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spDropIndex: {
                        lReturn = ((DropIndex(poPersistCtx, (CEntityIndexArg)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spCreateIndex: {
                        lReturn = ((CreateIndex(poPersistCtx, (CEntityIndexArg)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spCreateField: {
                        lReturn = ((CreateField(poPersistCtx, (CFieldInfoArg)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spTableExist: {
                        // -1 means the probe query returned a table, 0 means it returned null or
                        // threw.
                        lReturn = ((TableExist(poPersistCtx, (CTableInfoArg)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spInsertEntityPrivileges: {
                        // Returns how many privilege rows were inserted, so 0 can mean that none
                        // of the listed privilege groups exist.
                        lReturn = InsertEntityPrivileges(poPersistCtx, (CInsertEntityPrivilegesArgs)(object)poArguments);
                        break;
                    }

                case (int)StoredProceduresEnum.spEnableFullTextSearch: {
                        // Both full-text cases pass the arguments on without a cast, because the
                        // called methods accept IArguments.
                        lReturn = EnableFullTextSearch(poPersistCtx, poArguments);
                        break;
                    }

                case (int)StoredProceduresEnum.spDisableFullTextSearch: {
                        lReturn = DisableFullTextSearch(poPersistCtx, poArguments);
                        break;
                    }

                case (int)StoredProceduresEnum.spUpdatePrimaryNameData: {
                        // UpdatePrimaryNameData returns 1 whether or not any row was updated.
                        lReturn = UpdatePrimaryNameData(poPersistCtx, (CUpdatePrimaryNameFieldArgs)(object)poArguments);
                        break;
                    }

                case (int)StoredProceduresEnum.spFindAndReplacePathseperator: {
                        // Path separator replacement always reports success, even when the file
                        // store has no directories.
                        lReturn = ((UpdatePathSeperator(poPersistCtx, (CUpdatePathSeperatorArg)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spAlterField: {
                        // AlterField shares the type mapping and flag handling of CreateField but
                        // emits ALTER COLUMN instead of ADD COLUMN.
                        lReturn = ((AlterField(poPersistCtx, (CFieldInfoArg)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spUnPublishDocument: {
                        // UnPublishDocument, PublishDraft and CreateDraftOfDocument all take
                        // CLoadObjectInfo; CreateDraftOfDocument also writes the new draft's ID
                        // and type code back into it.
                        lReturn = ((UnPublishDocument(poPersistCtx, (CLoadObjectInfo)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spPublishDraft: {
                        // PublishDraft returns false, giving 0, when the argument's type code is
                        // not a draft code; it then does no database work.
                        lReturn = ((PublishDraft(poPersistCtx, (CLoadObjectInfo)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spCreateDraftOfDocument: {
                        lReturn = ((CreateDraftOfDocument(poPersistCtx, (CLoadObjectInfo)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                case (int)StoredProceduresEnum.spInheritObjectLinks: {
                        // Copies tag and folder links from one object to another; it always
                        // reports success.
                        lReturn = ((InheritObjectLinks(poPersistCtx, (CLoadInhertitObjectInfo)(object)poArguments)) ? -1 : 0);
                        break;
                    }

                default: {
                        // An unknown procedure number is reported through modErrorHandling with
                        // SP_NOT_SUPPORTED and the number as text; if RaiseError returns instead
                        // of throwing, the method returns the initial 0.
                        modErrorHandling.RaiseError(modErrorNumbers.SP_NOT_SUPPORTED, "CMSAccessSPManager" + ":" + "ExecuteStoredProcedure Function", new string[] { plStoredProcedureID.ToString() });
                        break;
                    }
            }

            return lReturn;
        }

        private int EnableFullTextSearch(IPersistContext poPersistCtx, IArguments poArguments) {
            return 1;
        }

        private int DisableFullTextSearch(IPersistContext poPersistCtx, IArguments poArguments) {
            return 1;
        }

        /// <summary>
        /// Grants a secure entity one tblPrivileges row for each privilege group named in the WHERE
        /// chain below, inside a single transaction. It reads the groups first, then takes a fresh
        /// privilege ID from CAutoValueGenerator for each row and inserts it with the entity's
        /// SecurityEntityID. It returns the number of inserts executed, 0 when the SELECT returns
        /// null or no rows; groups absent from tblPrivilegeGroup are skipped, and calling it twice
        /// for one entity inserts a second full set.
        /// </summary>
        private int InsertEntityPrivileges(IPersistContext poPersistCtx, CInsertEntityPrivilegesArgs poArguments) {
            int iReturn = 0;
            // Starts at the OLE Automation zero date and is overwritten with the current UTC time
            // only when there is at least one row to insert, so this placeholder never reaches the
            // database.
            DateTime lNow = DateTime.FromOADate(0);
            string lPrivilegeId = string.Empty;
            CPassThroughQuery loSQLCommand;
            DataTable loTable;
            // The transaction opens before the SELECT so the ID generation and all inserts belong
            // to it; EndTrans(ttApply) at the end is reached only if no step throws, since nothing
            // here catches exceptions.
            poPersistCtx.BeginTrans();
            loSQLCommand = new CPassThroughQuery();
            // The WHERE clause is a chain of PrivilegeGroupID equality tests: the first has no OR
            // so the clause is valid, and each following line adds one OR test for one group.
            // Granting a further group means appending one more line of the same form; the enum
            // values are cast to int so they appear as plain numbers.
            loSQLCommand.SQL = " SELECT PrivilegeGroupID,Name FROM tblPrivilegeGroup WHERE ";
            loSQLCommand.SQL = loSQLCommand.SQL + " PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgAddDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgModifyDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgDeletesDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgExportDoctype).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgCreateNewDocVirtFolderDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewHistoryDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewPropertiesDocVirtFolderDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgModifyDocPropDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgModifyDraftDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewDocVirtFolderDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgDownloadFileDocVirtfolderDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewDraftDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgCreateDraftDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgDeleteDraftDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewVirtFolderDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgModifyVirtFolderDocType).ToString();
            loSQLCommand.SQL = loSQLCommand.SQL + " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewDraftVirtFolderDocType).ToString();
            // A null result is treated the same as an empty one: no rows are inserted and the
            // transaction is still applied.
            loTable = poPersistCtx.Execute(loSQLCommand);
            if (!((loTable == null))) {
                if (loTable.Rows.Count > 0) {
                    // Use one common creation time for all entities.
                    lNow = modDateTime.UTCNow();
                   // One generator serves all rows; each GetNextID call yields the next privilege
                   // ID through the same context and therefore inside the open transaction.
                   var loCAutoValueGenerator = new CAutoValueGenerator();
                    foreach (DataRow dr in loTable.Rows) {
                        // The ID comes back as text and is concatenated unquoted into the VALUES
                        // list, so it must be a numeric string.
                        lPrivilegeId = loCAutoValueGenerator.GetNextID(poPersistCtx, (int)EntityTypeEnum.etPrivilege);
                        loSQLCommand.SQL = " INSERT INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) VALUES (";
                        loSQLCommand.SQL = loSQLCommand.SQL + lPrivilegeId;
                        // The group ID is copied as text from the row just read, so the inserted
                        // value matches the stored one digit for digit.
                        loSQLCommand.SQL = loSQLCommand.SQL + "," + System.Convert.ToString(dr["PrivilegeGroupID"]);
                        loSQLCommand.SQL = loSQLCommand.SQL + "," + poArguments.SecurityEntityID.ToString();
                        // CreatedDate and ModifiedDate both get the shared lNow, formatted by the
                        // adaptor's DBDateTime into the literal form the database expects.
                        loSQLCommand.SQL = loSQLCommand.SQL + "," + poPersistCtx.Adaptor().DBDateTime(lNow);
                        loSQLCommand.SQL = loSQLCommand.SQL + "," + poPersistCtx.Adaptor().DBDateTime(lNow);
                        loSQLCommand.SQL = loSQLCommand.SQL + ")";
                        poPersistCtx.ExecuteNonQuery(loSQLCommand);
                        // Counts statements executed rather than rows reported by ExecuteNonQuery,
                        // so the result equals the number of groups found.
                        iReturn++;
                    }
                }
            }

            poPersistCtx.EndTrans(TransactionEnum.ttApply);
            return iReturn;
        }

        /// <summary>
        /// Deletes tblLogonSession rows whose LastAccessedDateTime lies more than a given number of
        /// minutes in the past; DATEDIFF with "n" measures minutes against NOW(). When
        /// per-application timeouts are supplied, each entry with a positive value contributes its
        /// own test, and the global miTimeoutLimit is used only when no entry produced one. The
        /// result is the row count from ExecuteNonQuery.
        /// </summary>
        private int DeleteInactiveUsers(IPersistContext poPersistCtx, CDeleteInactiveUserArg poArguments) {
            var loSQLCommand = new CPassThroughQuery();
            loSQLCommand.SQL = " DELETE FROM tblLogonSession WHERE ";
            string lsCondition = string.Empty;
            // InactivityTimeouts must not be null, because Count is read before any check; an
            // empty dictionary simply falls through to the global limit.
            if (poArguments.InactivityTimeouts.Count > 0) {
                string lsDelimiter = string.Empty;
                // Example: {Web: 30, Desktop: 0, Api: 60} yields one test for Web with 30 minutes
                // and one for Api with 60, joined by OR; Desktop is skipped, so once any app has a
                // positive timeout, sessions of skipped apps are not deleted by this call.
                foreach (KeyValuePair<string, int> loEntry in poArguments.InactivityTimeouts) {
                    if (loEntry.Value > 0) {
                        lsCondition += lsDelimiter;
                        // The delimiter is empty for the first test and " OR " afterwards, so the
                        // conditions form one flat OR list behind the WHERE written above.
                        lsCondition = lsCondition + " ( DATEDIFF(\"n\", LastAccessedDateTime, NOW()) > " + poPersistCtx.Adaptor().DBNumber(loEntry.Value.ToString());
                        // AppName is matched by prefix: the key plus % makes "Web" also match an
                        // app named "WebAdmin", so overlapping keys can select the same session
                        // and the smaller timeout then decides.
                        lsCondition = lsCondition + " AND [AppName] LIKE " + poPersistCtx.Adaptor().DBStringW(loEntry.Key + "%", false, 255) + ")";
                        lsDelimiter = " OR ";
                    }
                }
            }

            // Fallback when no per-application test was built: every session older than
            // miTimeoutLimit minutes is deleted, whatever its application.
            if (string.IsNullOrEmpty(lsCondition)) {
                loSQLCommand.SQL = loSQLCommand.SQL + " DATEDIFF(\"n\", LastAccessedDateTime, NOW()) > " + poPersistCtx.Adaptor().DBNumber(poArguments.miTimeoutLimit.ToString());
            }

            // Exactly one of the two forms follows WHERE, either the fallback above or the OR
            // list, because the fallback is added only when lsCondition is empty and appending an
            // empty string changes nothing.
            loSQLCommand.SQL += lsCondition;
            return poPersistCtx.ExecuteNonQuery(loSQLCommand);
        }

        /// <summary>
        /// Copies the current value of one column of an entity's table into the cached name columns
        /// that other tables keep for that entity's records. It finds the entity's primary-key
        /// column in tblFieldList, then runs six UPDATE ... INNER JOIN statements that copy
        /// TableSchemaName.ColumnSchemaName into the IDName columns of tblDocument, tblEntityLink
        /// (both ends), tblExtLabelAce, tblEntityProcessLink and tblComment, matching rows by base
        /// type code and object ID. It returns 1 in every case and runs without a transaction, so
        /// each UPDATE stands on its own.
        /// </summary>
        private int UpdatePrimaryNameData(IPersistContext poPersistCtx, CUpdatePrimaryNameFieldArgs poArguments) {
            EntityTypeCodeEnum lETC = EntityTypeCodeEnum.etcNotSet;
            DateTime lModifiedDate = new DateTime();
            // One timestamp is taken up front so all six updates stamp the same ModifiedDate.
            lModifiedDate = modDateTime.UTCNow();
            // Codes at or above etcDocType belong to document types, whose records are referenced
            // elsewhere under the base code etcDocument; lower codes are used unchanged. Example:
            // a data entity code below etcDocType is kept, while any doc type code collapses to
            // etcDocument.
            if ((poArguments.EntityTypeCode >= (int)EntityTypeCodeEnum.etcDocType)) {
                lETC = EntityTypeCodeEnum.etcDocument;
            }
            else {
                lETC = (EntityTypeCodeEnum)(poArguments.EntityTypeCode);
            }

            var loSQLCommand = new CPassThroughQuery();
            // Looks up the primary-key column by EntityID; the default "" comes back when no field
            // is flagged, and the method then skips every update and still returns 1.
            loSQLCommand.SQL = "SELECT SchemaName FROM tblFieldList WHERE IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND EntityID = " + poArguments.EntityID.ToString();
            string lPrimaryKeyAttrib = poPersistCtx.ExecuteScalar(loSQLCommand, "");
            if ((lPrimaryKeyAttrib.Length != 0)) {
                // The join is written before SET, the UPDATE-with-JOIN form of this SQL dialect;
                // the ON clause pairs the base type code with the entity table's primary key, so
                // only rows pointing at records of this entity change.
                loSQLCommand.SQL = " UPDATE tblDocument INNER JOIN " + poArguments.TableSchemaName;
                loSQLCommand.SQL += " ON (tblDocument.ParentDataEntityTypeCode = " + ((int)lETC).ToString();
                loSQLCommand.SQL += " AND tblDocument.ParentDataEntityObjectID = ";
                // ModifiedDate is set in the same statement so the name change shows up as a
                // modification of the referencing row.
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + lPrimaryKeyAttrib + ") SET tblDocument.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lModifiedDate);
                loSQLCommand.SQL += " ,tblDocument.ParentDataEntityObjectIDName = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                // tblEntityLink stores a link's two ends in separate column sets, so the same copy
                // runs once for the LinkTo columns and once for the LinkFrom columns; a link with
                // both ends in this entity is updated by both statements.
                loSQLCommand.SQL = " UPDATE tblEntityLink INNER JOIN " + poArguments.TableSchemaName;
                loSQLCommand.SQL += " ON (tblEntityLink.LinkToBaseETC = " + ((int)lETC).ToString() + " AND tblEntityLink.LinkToEntityObjectID = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + lPrimaryKeyAttrib + ") SET tblEntityLink.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lModifiedDate);
                loSQLCommand.SQL += " ,tblEntityLink.LinkToEntityObjectIDName = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                loSQLCommand.SQL = " UPDATE tblEntityLink INNER JOIN " + poArguments.TableSchemaName;
                loSQLCommand.SQL += " ON (tblEntityLink.LinkFromBaseETC = " + ((int)lETC).ToString() + " AND tblEntityLink.LinkFromEntityObjectID = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + lPrimaryKeyAttrib + ") SET tblEntityLink.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lModifiedDate);
                loSQLCommand.SQL += " ,tblEntityLink.LinkFromEntityObjectIDName = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                // From here on the type code is concatenated as an int without ToString; string
                // concatenation produces the same digits.
                loSQLCommand.SQL = " UPDATE tblExtLabelAce INNER JOIN " + poArguments.TableSchemaName;
                loSQLCommand.SQL += " ON (tblExtLabelAce.BaseEntityTypeCode = " + ((int)lETC) + " AND tblExtLabelAce.EntityObjectID = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + lPrimaryKeyAttrib + ") SET tblExtLabelAce.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lModifiedDate);
                loSQLCommand.SQL += " ,tblExtLabelAce.EntityObjectIDName = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                loSQLCommand.SQL = " UPDATE tblEntityProcessLink INNER JOIN " + poArguments.TableSchemaName;
                loSQLCommand.SQL += " ON (tblEntityProcessLink.BaseEntityTypeCode = " + ((int)lETC) + " AND tblEntityProcessLink.EntityObjectID = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + lPrimaryKeyAttrib + ") SET tblEntityProcessLink.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lModifiedDate);
                loSQLCommand.SQL += " ,tblEntityProcessLink.EntityObjectIDName = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                loSQLCommand.SQL = " UPDATE tblComment INNER JOIN " + poArguments.TableSchemaName;
                loSQLCommand.SQL += " ON (tblComment.BaseEntityTypeCode = " + ((int)lETC) + " AND tblComment.EntityObjectID = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + lPrimaryKeyAttrib + ") SET tblComment.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lModifiedDate);
                loSQLCommand.SQL += " ,tblComment.EntityObjectIDName = ";
                loSQLCommand.SQL += poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;

                poPersistCtx.ExecuteNonQuery(loSQLCommand);
            }

            return 1;
        }

        /// <summary>
        /// Builds, but does not run, the SELECT that lists field definitions, and stores it in
        /// poArguments.SQL; the return value is always true. EntityID 0 lists fields of every
        /// entity, while a non-zero ID lists that entity's own and inheritable fields.
        /// IsInSuperAdminRole reports full access, while other users get CanViewData, CanEnterData
        /// and CanModifyData computed from security-label entries. All four variants start with a
        /// %0 marker after SELECT that is removed only when RetriveAllRecords is set.
        /// </summary>
        private bool FieldListView(IPersistContext poPersistCtx, CFieldListViewArgs poArguments) {
            string lSQL = string.Empty;

            // No Entity is given so return all the fields
            if (poArguments.EntityID == 0) {
                // Super-admin variant for all entities: no permission subqueries are needed
                // because the three Can* columns are the literal -1, the form true takes in these
                // queries.
                if (poArguments.IsInSuperAdminRole) {
                    // tblEntity is an INNER JOIN, so a field whose EntityID has no tblEntity row
                    // is left out; the referenced entity and the security label are LEFT JOINs, so
                    // their name columns come back NULL when absent. The four user name columns
                    // are always NULL in this text.
                    lSQL = " SELECT %0 FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName," +
                           "FieldList_Ext.Description,FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull," +
                           "FieldList_Ext.DefaultValue, FieldList_Ext.[MinValue],FieldList_Ext.[MaxValue],FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection, " +
                           "FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,FieldList_Ext.IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask, " +
                           "FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                           "tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,tblSecurityLabel.Name AS SecurityLabelIDName, " +
                           "-1 AS CanViewData, -1 AS CanEnterData,-1 AS CanModifyData,0 AS IsInherited " +
                           " FROM (((tblFieldList AS FieldList_Ext INNER JOIN tblEntity ON tblEntity.EntityID = FieldList_Ext.EntityID) " +
                           "    LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = FieldList_Ext.ReferencedEntityTypeCode) " +
                           "    LEFT JOIN tblSecurityLabel ON FieldList_Ext.SecurityLabelID=tblSecurityLabel.SecurityLabelID) ";
                }
                else {
                    // Non-admin variant for all entities. The inner FieldList_Ext query turns each
                    // field's system ACE into R_* bits and its share ACE into S_* bits; the outer
                    // LEFT JOIN turns the label ACEs granted to the user, the user's groups or
                    // everyone into A_* bits, taking the Max per label so any granting entry sets
                    // the bit. The *_Ext columns replace missing values with 0 before the Can*
                    // expressions combine them.
                    lSQL = " SELECT %0 FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName," +
                           "FieldList_Ext.Description,FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull," +
                           "FieldList_Ext.DefaultValue,           FieldList_Ext.[MinValue],FieldList_Ext.[MaxValue],FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection, " +
                           "FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,FieldList_Ext.IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask, " +
                           "FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                           "FieldList_Ext.EntityIDName,FieldList_Ext.EntityTypeCode,FieldList_Ext.ReferencedEntityTypeCodeName,SecurityLabelACE_Bits.SecurityLabelIDName, " +
                           "iif(S_Add IS NULL,0,S_Add) AS S_Add_Ext, IIf(S_View Is Null,0,S_View) AS S_View_Ext, iif(S_Modify IS NULL,0,S_Modify) AS S_Modify_Ext, iif(A_Add IS NULL,0,A_Add) AS A_Add_Ext, iif(A_View IS NULL,0,A_View) AS A_View_Ext, iif(A_Modify IS NULL,0,A_Modify) AS A_Modify_Ext, " +
                           "(((NOT R_Add) OR (NOT S_Add_Ext)) AND (S_Add_Ext OR A_Add_Ext)) AS CanEnterData, " +
                           "(((NOT R_View) OR (NOT S_View_Ext)) AND (S_View_Ext OR A_View_Ext)) AS CanViewData, " +
                           "(((NOT R_Modify) OR (NOT S_Modify_Ext)) AND (S_Modify_Ext OR A_Modify_Ext)) AS CanModifyData,0 AS IsInherited " +
                           " FROM (SELECT tblFieldList.FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName,tblFieldList.FieldName," +
                           "tblFieldList.Description,tblFieldList.FieldDataType,tblFieldList.ReferencedEntityTypeCode,tblFieldList.FieldPosition,tblFieldList.HasListData,tblFieldList.AllowNull," +
                           "tblFieldList.DefaultValue,           tblFieldList.[MinValue],tblFieldList.[MaxValue],tblFieldList.FieldSize,tblFieldList.UniqueValues,tblFieldList.AutoGenerate,tblFieldList.Template,tblFieldList.LastGeneratedValue,tblFieldList.StepValue,tblFieldList.AutoGenerateConst,tblFieldList.PrecisionValue,tblFieldList.AllowMultipleSelection, " +
                           "tblFieldList.IsRecommended,tblFieldList.IsValidForQuery,tblFieldList.DisplayMask,tblFieldList.PublishState,tblFieldList.AttributeOf,tblFieldList.IsPrimaryNameField,tblFieldList.IsPrimaryKey,tblFieldList.IsCustomField,tblFieldList.FTSEnabled,tblFieldList.IsVirtual,tblFieldList.FieldTypeMask, " +
                           "tblFieldList.IsIndexed,tblFieldList.CreatedDate,tblFieldList.ModifiedDate,tblFieldList.IsEditable,tblFieldList.BooleanBitMask,tblFieldList.SecurityLabelID,tblFieldList.CreatorID,tblFieldList.OwnerID,tblFieldList.OwningGroupID,tblFieldList.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                           "tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName, " +
                           "iif(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apAdd).ToString() + " Mod 2)) AS R_Add, " +
                           "iif(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apView).ToString() + " Mod 2)) AS R_View, " +
                           "iif(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apModify).ToString() + " Mod 2)) AS R_Modify, " +
                           "iif(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apAdd).ToString() + " Mod 2)) AS S_Add, " +
                           "iif(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apView).ToString() + " Mod 2)) AS S_View, " +
                           "iif(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apModify).ToString() + " Mod 2)) AS S_Modify   " +
                           "   FROM (((tblFieldList INNER JOIN tblEntity ON tblEntity.EntityID = tblFieldList.EntityID) " +
                           "    LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = tblFieldList.ReferencedEntityTypeCode) " +
                           "    LEFT JOIN tblExtLabelAce ON (tblFieldList.FieldListID = tblExtLabelAce.EntityObjectID AND " +
                           " tblExtLabelAce.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcField).ToString() + "  AND tblExtLabelAce.AceAccessTypeMask = " + ((int)SecurityACETypeEnum.secSystem).ToString() + ")) " +
                           "    LEFT JOIN tblExtLabelAce AS ShareLabel ON (tblFieldList.FieldListID = ShareLabel.EntityObjectID AND " +
                           " ShareLabel.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcField).ToString() + "  AND ShareLabel.AceAccessTypeMask = " + ((int)SecurityACETypeEnum.secShare).ToString() + ")) AS FieldList_Ext " +
                           "    LEFT JOIN (SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName, " +
                           "Max(tblSecurityLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apAdd).ToString() + " Mod 2) AS A_Add," +
                           "Max(tblSecurityLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apView).ToString() + " Mod 2) AS A_View, " +
                           "Max(tblSecurityLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apModify).ToString() + " Mod 2) AS A_Modify" +
                           "            FROM (tblSecurityLabel INNER JOIN tblSecurityLabelAce ON tblSecurityLabel.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID)" +
                           "                 INNER JOIN tblFieldList ON tblFieldList.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID" +
                           "            WHERE (((tblSecurityLabelAce.PrincipalID)=:UserID) AND ((tblSecurityLabelAce.PrincipalType)=" + ((int)ACEPrincipalTypeEnum.aceUser).ToString() + "))" +
                           "             OR (((tblSecurityLabelAce.PrincipalID) In (:GroupID)) AND ((tblSecurityLabelAce.PrincipalType)=" + ((int)ACEPrincipalTypeEnum.aceGroup).ToString() + "))" +
                           "             OR (((tblSecurityLabelAce.PrincipalID)=" + ((int)ACEPrincipalTypeEnum.aceEveryOneGroupID).ToString() + ") AND ((tblSecurityLabelAce.PrincipalType)=" + ((int)ACEPrincipalTypeEnum.aceEveryOne).ToString() + "))" +
                           "            GROUP BY tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name) AS SecurityLabelACE_Bits " +
                           "             ON FieldList_Ext.SecurityLabelID=SecurityLabelACE_Bits.SecurityLabelID ";
                    // The query text uses :UserID and :GroupID markers that are filled by plain
                    // string replacement, not by parameters; UserID is an integer, so its decimal
                    // text is inserted. The label subquery then matches entries for this user, for
                    // any of the listed groups, and for the everyone principal.
                    lSQL = lSQL.Replace(":UserID", poArguments.UserID.ToString());
                    // A null or empty UserGroups becomes 0, so the IN list is never empty;
                    // otherwise GroupIdList keeps only the integer parts, for example "12, x, 7"
                    // becomes "12,7".
                    lSQL = lSQL.Replace(":GroupID", (string.IsNullOrEmpty(poArguments.UserGroups) ? 0.ToString() : GroupIdList(poArguments.UserGroups)));
                }
            }
            else {
                // For one entity, the WHERE clause keeps fields whose EntityID is listed in
                // tblEntityMap as inherited by the requested entity, and among them the entity's
                // own fields plus other entities' fields whose Scope is isInheritable. An entity's
                // own fields therefore appear only if tblEntityMap maps the entity to itself.
                if (poArguments.IsInSuperAdminRole) {
                    // IsPrimaryKey is reported only for fields belonging to the entity or to its
                    // negated ID, the form draft entities use; other fields show 0 there and -1 in
                    // IsInherited. Example: EntityID 42 makes :EntityID 42 and :NEntityID -42, so
                    // a field of entity -42 still counts as own.
                    lSQL = " SELECT %0 FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName," +
                           "FieldList_Ext.Description,FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull," +
                           "FieldList_Ext.DefaultValue, FieldList_Ext.[MinValue],FieldList_Ext.[MaxValue],FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection, " +
                           "FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,IIF(FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID,FieldList_Ext.IsPrimaryKey,0) AS IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask, " +
                           "FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                           "tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,tblSecurityLabel.Name AS SecurityLabelIDName, " +
                           "-1 AS CanViewData, -1 AS CanEnterData,-1 AS CanModifyData,IIF(FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID,0,-1) AS IsInherited " +
                           " FROM (((tblFieldList AS FieldList_Ext INNER JOIN tblEntity ON tblEntity.EntityID = FieldList_Ext.EntityID) " +
                           "    LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = FieldList_Ext.ReferencedEntityTypeCode) " +
                           "    LEFT JOIN tblSecurityLabel ON FieldList_Ext.SecurityLabelID=tblSecurityLabel.SecurityLabelID) " +
                           " WHERE FieldList_Ext.EntityID IN ( SELECT InheritedEntityID " +
                           "                     FROM tblEntityMap " +
                           "                     WHERE tblEntityMap.EntityID = :EntityID)  " +
                           " AND (FieldList_Ext.EntityID = :EntityID OR (FieldList_Ext.EntityID <> :EntityID AND FieldList_Ext.Scope = " + ((int)InheritedScopeEnum.isInheritable).ToString() + " )) ";

                    // The marker names do not contain one another (:NEntityID does not contain
                    // ":EntityID"), so the two replacements give the same result in either order.
                    lSQL = lSQL.Replace(":EntityID", poArguments.EntityID.ToString());
                    lSQL = lSQL.Replace(":NEntityID", (-1 * poArguments.EntityID).ToString());
                }
                else {
                    // Non-admin variant for one entity: the entity and scope filter sits inside
                    // the FieldList_Ext subquery. Each permission bit is read as mask\flag Mod 2,
                    // an integer division followed by the remainder; with an illustrative mask 6
                    // and flag 2, 6\2 is 3 and 3 Mod 2 is 1, so the bit is set, while flag 1 gives
                    // 6 Mod 2 = 0. S_* defaults to 1 only when the field has neither a security
                    // label nor a share entry.
                    lSQL = " SELECT %0 FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName," +
                           "FieldList_Ext.Description,FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull," +
                           "FieldList_Ext.DefaultValue,           FieldList_Ext.[MinValue],FieldList_Ext.[MaxValue],FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection, " +
                           "FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,IIF(FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID,FieldList_Ext.IsPrimaryKey,0) AS IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask, " +
                           "FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                           "FieldList_Ext.EntityIDName,FieldList_Ext.EntityTypeCode,FieldList_Ext.ReferencedEntityTypeCodeName,SecurityLabelACE_Bits.SecurityLabelIDName, " +
                           "iif(S_Add IS NULL,0,S_Add) AS S_Add_Ext, IIf(S_View Is Null,0,S_View) AS S_View_Ext, iif(S_Modify IS NULL,0,S_Modify) AS S_Modify_Ext, iif(A_Add IS NULL,0,A_Add) AS A_Add_Ext, iif(A_View IS NULL,0,A_View) AS A_View_Ext, iif(A_Modify IS NULL,0,A_Modify) AS A_Modify_Ext, " +
                           "(((NOT R_Add) OR (NOT S_Add_Ext)) AND (S_Add_Ext OR A_Add_Ext)) AS CanEnterData, " +
                           "(((NOT R_View) OR (NOT S_View_Ext)) AND (S_View_Ext OR A_View_Ext)) AS CanViewData, " +
                           "(((NOT R_Modify) OR (NOT S_Modify_Ext)) AND (S_Modify_Ext OR A_Modify_Ext)) AS CanModifyData,IIF(FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID,0,-1) AS IsInherited " +
                           " FROM (SELECT tblFieldList.FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName,tblFieldList.FieldName," +
                           "tblFieldList.Description,tblFieldList.FieldDataType,tblFieldList.ReferencedEntityTypeCode,tblFieldList.FieldPosition,tblFieldList.HasListData,tblFieldList.AllowNull," +
                           "tblFieldList.DefaultValue,           tblFieldList.[MinValue],tblFieldList.[MaxValue],tblFieldList.FieldSize,tblFieldList.UniqueValues,tblFieldList.AutoGenerate,tblFieldList.Template,tblFieldList.LastGeneratedValue,tblFieldList.StepValue,tblFieldList.AutoGenerateConst,tblFieldList.PrecisionValue,tblFieldList.AllowMultipleSelection, " +
                           "tblFieldList.IsRecommended,tblFieldList.IsValidForQuery,tblFieldList.DisplayMask,tblFieldList.PublishState,tblFieldList.AttributeOf,tblFieldList.IsPrimaryNameField,tblFieldList.IsPrimaryKey,tblFieldList.IsCustomField,tblFieldList.FTSEnabled,tblFieldList.IsVirtual,tblFieldList.FieldTypeMask, " +
                           "tblFieldList.IsIndexed,tblFieldList.CreatedDate,tblFieldList.ModifiedDate,tblFieldList.IsEditable,tblFieldList.BooleanBitMask,tblFieldList.SecurityLabelID,tblFieldList.CreatorID,tblFieldList.OwnerID,tblFieldList.OwningGroupID,tblFieldList.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, " +
                           "tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName, " +
                           "iif(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apAdd).ToString() + " Mod 2)) AS R_Add, " +
                           "iif(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apView).ToString() + " Mod 2)) AS R_View, " +
                           "iif(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apModify).ToString() + " Mod 2)) AS R_Modify, " +
                           "iif(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apAdd).ToString() + " Mod 2)) AS S_Add, " +
                           "iif(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apView).ToString() + " Mod 2)) AS S_View, " +
                           "iif(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apModify).ToString() + " Mod 2)) AS S_Modify   " +
                           "FROM (((tblFieldList INNER JOIN tblEntity ON tblEntity.EntityID = tblFieldList.EntityID) " +
                           "    LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = tblFieldList.ReferencedEntityTypeCode) " +
                           "    LEFT JOIN tblExtLabelAce ON (tblFieldList.FieldListID = tblExtLabelAce.EntityObjectID AND " +
                           " tblExtLabelAce.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcField).ToString() + "  AND tblExtLabelAce.AceAccessTypeMask = " + ((int)SecurityACETypeEnum.secSystem).ToString() + ")) " +
                           "    LEFT JOIN tblExtLabelAce AS ShareLabel ON (tblFieldList.FieldListID = ShareLabel.EntityObjectID AND " +
                           " ShareLabel.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcField).ToString() + " AND ShareLabel.AceAccessTypeMask = " + ((int)SecurityACETypeEnum.secShare).ToString() + ") " +
                           "      WHERE tblFieldList.EntityID IN ( SELECT InheritedEntityID " +
                           "                     FROM tblEntityMap " +
                           "                     WHERE tblEntityMap.EntityID = :EntityID)  " +
                           " AND (tblFieldList.EntityID = :EntityID OR (tblFieldList.EntityID <> :EntityID AND tblFieldList.Scope = " + ((int)InheritedScopeEnum.isInheritable).ToString() + " ))  ) AS FieldList_Ext " +
                           "     LEFT JOIN (SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName, " +
                           "Max(tblSecurityLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apAdd).ToString() + " Mod 2) AS A_Add," +
                           "Max(tblSecurityLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apView).ToString() + " Mod 2) AS A_View, " +
                           "Max(tblSecurityLabelAce.PermissionBitMask\\" + ((int)AccessPermissionBitMaskEnum.apModify).ToString() + " Mod 2) AS A_Modify" +
                           "            FROM (tblSecurityLabel INNER JOIN tblSecurityLabelAce ON tblSecurityLabel.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID)" +
                           "                 INNER JOIN tblFieldList ON tblFieldList.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID" +
                           "            WHERE (((tblSecurityLabelAce.PrincipalID)=:UserID) AND ((tblSecurityLabelAce.PrincipalType)=" + ((int)ACEPrincipalTypeEnum.aceUser).ToString() + "))" +
                           "             OR (((tblSecurityLabelAce.PrincipalID) In (:GroupID)) AND ((tblSecurityLabelAce.PrincipalType)=" + ((int)ACEPrincipalTypeEnum.aceGroup).ToString() + "))" +
                           "             OR (((tblSecurityLabelAce.PrincipalID)=" + ((int)ACEPrincipalTypeEnum.aceEveryOneGroupID).ToString() + ") AND ((tblSecurityLabelAce.PrincipalType)=" + ((int)ACEPrincipalTypeEnum.aceEveryOne).ToString() + "))" +
                           "             AND (tblFieldList.EntityID IN ( SELECT InheritedEntityID " +
                           "                                                 FROM tblEntityMap " +
                           "                                                 WHERE tblEntityMap.EntityID = :EntityID))" +
                           "            GROUP BY tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name) AS SecurityLabelACE_Bits " +
                           "             ON FieldList_Ext.SecurityLabelID=SecurityLabelACE_Bits.SecurityLabelID ";
                    // All four markers are replaced here because this variant uses both the entity
                    // markers and the principal markers.
                    lSQL = lSQL.Replace(":EntityID", poArguments.EntityID.ToString());
                    lSQL = lSQL.Replace(":NEntityID", (-1*poArguments.EntityID).ToString());
                    lSQL = lSQL.Replace(":UserID", poArguments.UserID.ToString());
                    // This branch reads UserGroups.Length, so UserGroups must not be null here,
                    // whereas the all-entities branch accepts null; an empty string still becomes
                    // 0.
                    lSQL = lSQL.Replace(":GroupID", (poArguments.UserGroups.Length == 0 ? 0.ToString() : GroupIdList(poArguments.UserGroups)));
                }

            }

            // Removing the marker leaves the SELECT with no row limit; when the flag is off the %0
            // stays in poArguments.SQL and whoever runs the text must substitute it.
            if (poArguments.RetriveAllRecords) {
                lSQL = lSQL.Replace("%0", "");
            }

            // The caller receives the finished text through the argument object; nothing has been
            // executed.
            poArguments.SQL = lSQL;
            return true;
        }

        /// <summary>
        /// Normalises a comma-separated list of group IDs to plain integers for the IN clause. Each
        /// part is trimmed and parsed with NumberStyles.Integer and the invariant culture, so a
        /// leading sign is accepted and digits are re-emitted in canonical form; parts that do not
        /// parse are dropped. Example: " 12, abc, 007 ,-3" gives "12,7,-3", and ", ,x" gives "0".
        /// </summary>
        private static string GroupIdList(string psUserGroups) {
            var loIds = new List<string>();
            foreach (string lsPart in psUserGroups.Split(',')) {
                if (long.TryParse(lsPart.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long lId)) {
                    loIds.Add(lId.ToString(CultureInfo.InvariantCulture));
                }
            }

            // Returns "0" instead of an empty string so the IN list built from it always has at
            // least one value.
            return loIds.Count == 0 ? 0.ToString() : string.Join(",", loIds);
        }

        /// <summary>
        /// Rewrites the DirectoryPath of every tblDirectory row of one file store, replacing each
        /// occurrence of Find with ReplaceWith; for example Find "\" and ReplaceWith "/" turn
        /// "root\docs" into "root/docs". All rows are read first, then each is updated by
        /// DirectoryID in its own statement without a transaction. It returns true in every case,
        /// including when no directory matched.
        /// </summary>
        private bool UpdatePathSeperator(IPersistContext poPersistCtx, CUpdatePathSeperatorArg poArguments) {
            DataTable loTable;
            var loSQLCommand = new CPassThroughQuery();
            loSQLCommand.SQL = "SELECT [DirectoryPath],[DirectoryID] FROM [tblDirectory] WHERE FileStoreID = " + poArguments.FileStoreID.ToString();
            loTable = poPersistCtx.Execute(loSQLCommand);
            if (!((loTable == null))) {
                if (loTable.Rows.Count > 0) {
                    foreach (DataRow dr in loTable.Rows) {
                        // String.Replace throws for a null or empty Find, and a null ReplaceWith
                        // removes the matches; the new path goes through DBStringW while
                        // DirectoryID is inserted as raw text from the row.
                        loSQLCommand.SQL = "UPDATE [tblDirectory] SET [DirectoryPath] = " + poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["DirectoryPath"]).Replace(poArguments.Find, poArguments.ReplaceWith), false, 255) + " WHERE [DirectoryID] = " + System.Convert.ToString(dr["DirectoryID"]);
                        poPersistCtx.ExecuteNonQuery(loSQLCommand);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces a value in one column of one table. For a single-value list it issues one
        /// UPDATE for rows whose value equals Find, setting ReplaceWith, or NULL when ReplaceWith
        /// is null or empty. For a multi-select list it loads every value containing Find, replaces
        /// each occurrence inside it and writes the result back to rows holding that exact old
        /// value. It always returns true; TableName and AttributeName are placed into the SQL as
        /// given.
        /// </summary>
        private bool FindAndReplaceAttributeValue(IPersistContext poPersistCtx, CUpdatePicklistArg poArguments) {
            DataTable loTable;
            var loSQLCommand = new CPassThroughQuery();
            if (!poArguments.IsMultiPicklist) {
                // An empty replacement clears the value to NULL rather than storing an empty
                // string; this applies only to the single-value branch.
                if (string.IsNullOrEmpty(poArguments.ReplaceWith)) {
                    loSQLCommand.SQL = "UPDATE " + poArguments.TableName + " SET " + poArguments.AttributeName + " = NULL WHERE " + poArguments.AttributeName + " = " + poPersistCtx.Adaptor().DBStringW(poArguments.Find, false, 255);
                }
                else {
                    loSQLCommand.SQL = "UPDATE " + poArguments.TableName + " SET " + poArguments.AttributeName + " = " + poPersistCtx.Adaptor().DBStringW(poArguments.ReplaceWith, false, 255) + "  WHERE " + poArguments.AttributeName + " = " + poPersistCtx.Adaptor().DBStringW(poArguments.Find, false, 255);
                }

                poPersistCtx.ExecuteNonQuery(loSQLCommand);
            }
            else {
                // LIKE with % on both sides selects values that contain Find anywhere; the
                // replacement below then edits every occurrence within each selected value.
                loSQLCommand.SQL = "SELECT " + poArguments.AttributeName + " FROM " + poArguments.TableName + " WHERE " + poArguments.AttributeName + " LIKE " + poPersistCtx.Adaptor().DBStringW("%" + poArguments.Find + "%", false, 255);
                loTable = poPersistCtx.Execute(loSQLCommand);
                if (!((loTable == null))) {
                    if (loTable.Rows.Count > 0) {
                        foreach (DataRow dr in loTable.Rows) {
                            // Example: Find "Red", ReplaceWith "Blue" and value "Red,Green" become
                            // "Blue,Green". Rows sharing one old value are all changed by the
                            // first UPDATE, so later duplicates in the loop match nothing and are
                            // not replaced twice; an empty ReplaceWith here deletes the substring
                            // instead of setting NULL.
                            loSQLCommand.SQL = "UPDATE " + poArguments.TableName + " SET " + poArguments.AttributeName + " = " + poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr[poArguments.AttributeName]).Replace(poArguments.Find, poArguments.ReplaceWith), false, 255) + " WHERE " + poArguments.AttributeName + " = " + poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr[poArguments.AttributeName]), false, 255);
                            poPersistCtx.ExecuteNonQuery(loSQLCommand);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Probes for a table by selecting from it with the always-false condition 1=2, so no rows
        /// are read but the statement fails if the table is missing. A null result from Execute or
        /// any exception counts as absent; all exceptions are swallowed, so errors other than a
        /// missing table also yield false.
        /// </summary>
        private bool TableExist(IPersistContext poPersistCtx, CTableInfoArg poArguments) {
            bool lIsTableExist = false;
            var loSQLCommand = new CPassThroughQuery();
            loSQLCommand.SQL = "SELECT * FROM " + poArguments.TableName + " WHERE 1=2 ";
            try {
                bool bLexpresion;
                if (poPersistCtx.Execute(loSQLCommand) == null) 
                    bLexpresion = false;
                 else 
                    bLexpresion = true;
                lIsTableExist = bLexpresion;
            }
            catch {
                lIsTableExist = false;
            }

            return lIsTableExist;
        }

        /// <summary>
        /// Returns true once DROP TABLE executes without throwing and false for any exception, so
        /// the caller cannot tell a missing table from another failure.
        /// </summary>
        private bool DropTable(IPersistContext poPersistCtx, CTableInfoArg poArguments) {
            bool lReturn = false;
            try {
                var loSQLCommand = new CPassThroughQuery();
                loSQLCommand.SQL = "DROP TABLE " + poArguments.TableName;
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                lReturn = true;
            }
            catch {
                lReturn = false;
            }

            return lReturn;
        }

        /// <summary>
        /// Removes a column, first dropping the index named idx_&lt;FieldName&gt; when the field's
        /// attribute flags include dmsIndexed, the same name CreateField, AlterField and
        /// CreateTable give the index they create. If dropping the index throws, the column is left
        /// in place and the method returns false.
        /// </summary>
        private bool DropField(IPersistContext poPersistCtx, CFieldInfoArg poArguments) {
            bool lReturn = false;
            try {
                var loSQLCommand = new CPassThroughQuery();
                if ((poArguments.Attributes & (int)eFieldAttribute.dmsIndexed) == (int)eFieldAttribute.dmsIndexed) {
                    // The index name is written unbracketed, so it must be a plain identifier,
                    // while the column drop below brackets both names.
                    loSQLCommand.SQL = " DROP INDEX idx_" + poArguments.FieldName + " ON " + poArguments.TableName;
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }

                loSQLCommand.SQL = "ALTER TABLE [" + poArguments.TableName + "] DROP COLUMN [" + poArguments.FieldName + "]";
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                lReturn = true;
            }
            catch {
                lReturn = false;
            }

            return lReturn;
        }

        /// <summary>
        /// Drops either the table's primary key or a named index. IsPrimaryKey is text:
        /// bool.TryParse accepts "True" or "false" in any case, and anything else is parsed as an
        /// int where non-zero means true. Example: "-1" and "1" give true, "0" gives false, and
        /// "yes" makes int.Parse throw, which the catch turns into false.
        /// </summary>
        private bool DropIndex(IPersistContext poPersistCtx, CEntityIndexArg poArguments) {
            bool lReturn = false;
            try {
                var loSQLCommand = new CPassThroughQuery();
                if ((bool.TryParse(poArguments.IsPrimaryKey, out var result) ? result : Convert.ToBoolean(int.Parse(poArguments.IsPrimaryKey)))) {
                    // The primary key is dropped through ALTER TABLE without naming it, so
                    // IndexName is ignored in this branch.
                    loSQLCommand.SQL = " ALTER TABLE [" + poArguments.EntityName + "] DROP PRIMARY KEY ";
                }
                else {
                    loSQLCommand.SQL = " DROP INDEX [" + poArguments.IndexName + "] ON " + poArguments.EntityName;
                }

                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                lReturn = true;
            }
            catch {
                lReturn = false;
            }

            return lReturn;
        }

        /// <summary>
        /// Creates a one-column index or primary key, ascending unless SortDescending is set.
        /// Example: IndexName ix_title, EntityName docs, FieldName Title, unique, ascending gives "
        /// CREATE  UNIQUE  INDEX [ix_title] ON docs ([Title] ASC)". A primary key becomes ALTER
        /// TABLE ... ADD CONSTRAINT [name] PRIMARY KEY followed by the same column list. Any
        /// exception returns false.
        /// </summary>
        private bool CreateIndex(IPersistContext poPersistCtx, CEntityIndexArg poArguments) {
            bool lReturn = false;
            try {
                var loSQLCommand = new CPassThroughQuery();
                if ((bool.TryParse(poArguments.IsPrimaryKey, out var result) ? result : Convert.ToBoolean(int.Parse(poArguments.IsPrimaryKey)))) {
                    loSQLCommand.SQL = " ALTER TABLE [" + poArguments.EntityName + "]";
                    loSQLCommand.SQL = loSQLCommand.SQL + " ADD CONSTRAINT [" + poArguments.IndexName + "] PRIMARY KEY ";
                }
                else {
                    loSQLCommand.SQL = " CREATE ";
                    // IsUnique is parsed the same way as IsPrimaryKey, reusing the out variable,
                    // and only when no primary key is requested; for a primary key its value is
                    // never read.
                    if ((bool.TryParse(poArguments.IsUnique, out result) ? result : Convert.ToBoolean(int.Parse(poArguments.IsUnique)))) {
                        loSQLCommand.SQL = loSQLCommand.SQL + " UNIQUE ";
                    }

                    loSQLCommand.SQL = loSQLCommand.SQL + " INDEX [" + poArguments.IndexName + "] ON " + poArguments.EntityName;
                }

                // The sort suffix is appended in both branches, so the column list closes the
                // ALTER TABLE constraint as well as the CREATE INDEX.
                if (!(poArguments.SortDescending)) {
                    loSQLCommand.SQL = loSQLCommand.SQL + " ([" + poArguments.FieldName + "] ASC)";
                }
                else {
                    loSQLCommand.SQL = loSQLCommand.SQL + " ([" + poArguments.FieldName + "] DESC)";
                }

                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                lReturn = true;
            }
            catch {
                lReturn = false;
            }

            return lReturn;
        }

        /// <summary>
        /// Changes a column's type and flags with ALTER COLUMN, then optionally adds an index. The
        /// type keyword comes from FieldType, and a type not listed adds no keyword. Attribute bits
        /// append NOT NULL and a primary-key constraint named idx_&lt;FieldName&gt;. Any exception
        /// returns false.
        /// </summary>
        private bool AlterField(IPersistContext poPersistCtx, CFieldInfoArg poArguments) {
            bool lReturn = false;
            try {
                string lsSQLAlter;
                lsSQLAlter = "ALTER TABLE [" + poArguments.TableName + "]";
                lsSQLAlter = lsSQLAlter + " ALTER COLUMN [" + poArguments.FieldName + "]";
                if (poArguments.FieldType == DBMainFieldTypeEnum.dftAutoNumber) {
                    lsSQLAlter += " AUTOINCREMENT ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftMemo) {
                    lsSQLAlter += " MEMO ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftText) {
                    // A text field of size 0 maps to TEXT and any other size to VARCHAR(size);
                    // CreateTable instead uses -1 as the marker for TEXT. Example: size 80 gives
                    // VARCHAR(80).
                    if (poArguments.FieldSize == 0) {
                        lsSQLAlter += " TEXT ";
                    }
                    else {
                        lsSQLAlter = lsSQLAlter + " VARCHAR(" + poArguments.FieldSize.ToString() + ") ";
                    }
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftInteger) {
                    lsSQLAlter += " INTEGER ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftCurrency) {
                    lsSQLAlter += " MONEY ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftDouble) {
                    lsSQLAlter += " DOUBLE ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftTime || poArguments.FieldType == DBMainFieldTypeEnum.dftDate || poArguments.FieldType == DBMainFieldTypeEnum.dftDateTime) {
                    lsSQLAlter += " DATETIME ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftYesNo) {
                    lsSQLAlter += " BIT ";
                }

                // Each flag is tested by masking and comparing with the flag itself, so it applies
                // only when all of its bits are present in Attributes.
                if ((poArguments.Attributes & (int)eFieldAttribute.dmsNOTNULL) == (int)eFieldAttribute.dmsNOTNULL) {
                    lsSQLAlter += " NOT NULL ";
                }

                if ((poArguments.Attributes & (int)eFieldAttribute.dmsPrimaryKey) == (int)eFieldAttribute.dmsPrimaryKey) {
                    lsSQLAlter = lsSQLAlter + " CONSTRAINT idx_" + poArguments.FieldName + " PRIMARY KEY ";
                }

                var loSQLCommand = new CPassThroughQuery();
                loSQLCommand.SQL = lsSQLAlter;
                // The column change runs first and no transaction is open; if the CREATE INDEX
                // below throws, the altered column remains and the method still returns false.
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                if ((poArguments.Attributes & (int)eFieldAttribute.dmsIndexed) == (int)eFieldAttribute.dmsIndexed) {
                    // The index is named idx_<FieldName>, the convention DropField relies on when
                    // it removes the index.
                    lsSQLAlter = " CREATE INDEX idx_" + poArguments.FieldName + " ON " + poArguments.TableName + "(" + poArguments.FieldName + ")";
                    loSQLCommand.SQL = lsSQLAlter;
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }

                lReturn = true;
            }
            catch {
                lReturn = false;
            }

            return lReturn;
        }

        /// <summary>
        /// Adds a column with ADD COLUMN using the same type mapping, NOT NULL and primary-key
        /// handling as AlterField, then creates idx_&lt;FieldName&gt; if dmsIndexed is set.
        /// Example: FieldName Amount, dftDouble with dmsNOTNULL on table t gives "ALTER TABLE [t]
        /// ADD COLUMN [Amount] DOUBLE  NOT NULL ". Exceptions return false, and a column already
        /// added stays when only the index step fails.
        /// </summary>
        private bool CreateField(IPersistContext poPersistCtx, CFieldInfoArg poArguments) {
            bool lReturn = false;
            try {
                string lsSQLAlter;
                lsSQLAlter = "ALTER TABLE [" + poArguments.TableName + "]";
                lsSQLAlter = lsSQLAlter + " ADD COLUMN [" + poArguments.FieldName + "]";
                if (poArguments.FieldType == DBMainFieldTypeEnum.dftAutoNumber) {
                    lsSQLAlter += " AUTOINCREMENT ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftMemo) {
                    lsSQLAlter += " MEMO ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftText) {
                    // Size 0 selects TEXT, any other size VARCHAR(size), matching AlterField.
                    if (poArguments.FieldSize == 0) {
                        lsSQLAlter += " TEXT ";
                    }
                    else {
                        lsSQLAlter = lsSQLAlter + " VARCHAR(" + poArguments.FieldSize.ToString() + ") ";
                    }
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftInteger) {
                    lsSQLAlter += " INTEGER ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftCurrency) {
                    lsSQLAlter += " MONEY ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftDouble) {
                    lsSQLAlter += " DOUBLE ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftTime || poArguments.FieldType == DBMainFieldTypeEnum.dftDate || poArguments.FieldType == DBMainFieldTypeEnum.dftDateTime) {
                    lsSQLAlter += " DATETIME ";
                }
                else if (poArguments.FieldType == DBMainFieldTypeEnum.dftYesNo) {
                    lsSQLAlter += " BIT ";
                }

                if ((poArguments.Attributes & (int)eFieldAttribute.dmsNOTNULL) == (int)eFieldAttribute.dmsNOTNULL) {
                    lsSQLAlter += " NOT NULL ";
                }

                // The primary-key constraint also carries the idx_<FieldName> name.
                if ((poArguments.Attributes & (int)eFieldAttribute.dmsPrimaryKey) == (int)eFieldAttribute.dmsPrimaryKey) {
                    lsSQLAlter = lsSQLAlter + " CONSTRAINT idx_" + poArguments.FieldName + " PRIMARY KEY ";
                }

                var loSQLCommand = new CPassThroughQuery();
                loSQLCommand.SQL = lsSQLAlter;
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                if ((poArguments.Attributes & (int)eFieldAttribute.dmsIndexed) == (int)eFieldAttribute.dmsIndexed) {
                    lsSQLAlter = " CREATE INDEX idx_" + poArguments.FieldName + " ON " + poArguments.TableName + "(" + poArguments.FieldName + ")";
                    loSQLCommand.SQL = lsSQLAlter;
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }

                lReturn = true;
            }
            catch {
                lReturn = false;
            }

            return lReturn;
        }

        /// <summary>
        /// Copies an object's tag links and folder links onto another object inside one
        /// transaction. Tag links are read by the source's base type code and ID and reinserted
        /// with new IDs, the target's base and full type codes, the target ID, the source row's
        /// name and tag, the current user audit ID as creator and one shared timestamp. Folder
        /// links are read by DocumentID alone and reinserted for the target ID. Existing links of
        /// the target are not checked, so repeating the call inserts the same links again.
        /// </summary>
        private bool InheritObjectLinks(IPersistContext poPersistCtx, CLoadInhertitObjectInfo poArguments) {
            string lsAutoId = string.Empty;
            var loSQLCommand = new CPassThroughQuery();
            // Formatted once so every inserted row carries the same CreatedDate and ModifiedDate.
            string lsCurDateTime = poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());
            var loCAutoValueGenerator = new CAutoValueGenerator();
            // Base codes go into BaseEntityTypeCode, while the unmodified CopyToEntityTypecode is
            // stored in EntityTypeCode of each new tag link.
            int lCopyFromETC = moddmsHelper.GetBaseEntityTypeCode(poArguments.CopyFromEntityTypecode);
            int lCopyToETC = moddmsHelper.GetBaseEntityTypeCode(poArguments.CopyToEntityTypecode);
            poPersistCtx.BeginTrans();
            DataTable oTable;
            loSQLCommand.SQL = "SELECT EntityObjectIDName,TagID FROM tblEntityTagLink WHERE tblEntityTagLink.BaseEntityTypeCode = " + System.Convert.ToString(lCopyFromETC) + " AND tblEntityTagLink.EntityObjectID = " + System.Convert.ToString(poArguments.CopyFromEntityID);
            oTable = poPersistCtx.Execute(loSQLCommand);
            if (!((oTable == null))) {
                if (oTable.Rows.Count > 0) {
                    foreach (DataRow dr in oTable.Rows) {
                        lsAutoId = loCAutoValueGenerator.GetNextID(poPersistCtx, (int)EntityTypeEnum.etEntityTagLink);
                        loSQLCommand.SQL = " INSERT INTO tblEntityTagLink (EntityTagLinkID,BaseEntityTypeCode,EntityTypeCode,EntityObjectID,EntityObjectIDName,TagID,CreatorID,CreatedDate,ModifiedDate) VALUES (";
                        // EntityObjectIDName is copied from the source link, so the new row
                        // carries the source object's cached name rather than one looked up for
                        // the target.
                        loSQLCommand.SQL = loSQLCommand.SQL + lsAutoId + "," + System.Convert.ToString(lCopyToETC) + "," + System.Convert.ToString(poArguments.CopyToEntityTypecode) + "," + System.Convert.ToString(poArguments.CopyToEntityID) + "," + poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["EntityObjectIDName"]), false, 255) + "," + System.Convert.ToString(dr["TagID"]) + "," + System.Convert.ToString(poPersistCtx.UserAuditID) + "," + lsCurDateTime + "," + lsCurDateTime + ")";
                        poPersistCtx.ExecuteNonQuery(loSQLCommand);
                    }
                }
            }

            // tblFolderDocLink has no type column, so CopyFromEntityID is treated as a document ID
            // whatever the source type is.
            loSQLCommand.SQL = "SELECT FolderID FROM tblFolderDocLink WHERE tblFolderDocLink.DocumentID = " + System.Convert.ToString(poArguments.CopyFromEntityID);
            oTable = poPersistCtx.Execute(loSQLCommand);
            if (!((oTable == null))) {
                if (oTable.Rows.Count > 0) {
                    foreach (DataRow dr in oTable.Rows) {
                        // Each folder link gets its own ID from the same generator, within the
                        // open transaction.
                        lsAutoId = loCAutoValueGenerator.GetNextID(poPersistCtx, (int)EntityTypeEnum.etFolderDocLink);
                        loSQLCommand.SQL = " INSERT INTO tblFolderDocLink (FolderDocLinkID,DocumentID,FolderID,CreatedDate,ModifiedDate) VALUES (";
                        loSQLCommand.SQL = loSQLCommand.SQL + lsAutoId + "," + System.Convert.ToString(poArguments.CopyToEntityID) + "," + System.Convert.ToString(dr["FolderID"]) + "," + lsCurDateTime + "," + lsCurDateTime + ")";
                        poPersistCtx.ExecuteNonQuery(loSQLCommand);
                    }
                }
            }

            poPersistCtx.EndTrans(TransactionEnum.ttApply);
            return true;
        }

        /// <summary>
        /// Creates a draft of a published document and reports it back through poArguments. The
        /// draft's tblDocument row is an INSERT ... SELECT copy of the original with a negative ID
        /// and DraftOf pointing at the original. If the document has a doc type, its row in the
        /// doc-type table is copied under the same negative ID. Finally EntityID becomes the draft
        /// ID and EntityTypeCode the draft type code, all within one transaction.
        /// </summary>
        private bool CreateDraftOfDocument(IPersistContext poPersistCtx, CLoadObjectInfo poArguments) {
            string lsDraftID = string.Empty;
            string lsCols = string.Empty;
            string lsValues = string.Empty;
            string lsTable = string.Empty;
            string lsPKAttrib = string.Empty;
            string lsCurDateTime = poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());
            var loSQLCommand = new CPassThroughQuery();
            poPersistCtx.BeginTrans();
            // Prefers the plain negation of the document ID as the draft ID. Example: for document
            // 57 the query looks for DocumentID -57; when none exists ExecuteScalar returns the
            // default "0" and the draft becomes -57, otherwise a new document ID such as 301 is
            // drawn and the draft becomes -301.
            loSQLCommand.SQL = "SELECT DocumentID FROM tblDocument WHERE DocumentID = " + (-1 * poArguments.EntityID).ToString();
            if (poPersistCtx.ExecuteScalar(loSQLCommand, "0") == "0") {
                lsDraftID = (-1 * poArguments.EntityID).ToString();
            }
            else {
                var loCAutoValueGenerator = new CAutoValueGenerator();
                // The generated ID is made negative by prefixing "-" to its text, so GetNextID
                // must return a positive number for the result to parse later.
                lsDraftID = "-" + loCAutoValueGenerator.GetNextID(poPersistCtx, (int)EntityTypeEnum.etDocument);
            }

            loSQLCommand.SQL = " INSERT INTO tblDocument (DocumentID,DocTypeCode,ParentDataEntityTypeCode,ParentDataEntityObjectID,ParentDataEntityObjectIDName,DraftOf,DocumentTitle,ListOrder,CreatorID,OwnerID,OwningGroupID,DocState,MajorVersion,MinorVersion,CreatedDate,ModifiedDate,ModifiedByUserID,VersionsLimit,LockedOn,IsInWorkflow,ExpiryDate,OnHold,IsVital,MarkForDeletion) ";
            // The copy overrides ListOrder with 0, creator, owner and owning group with the
            // current context, DocState with published, LockedOn with NULL, IsInWorkflow with
            // false and both dates with now; title, parent fields, version numbers and the
            // remaining flags are taken from the original row.
            loSQLCommand.SQL = loSQLCommand.SQL + " SELECT " + lsDraftID + ",DocTypeCode,ParentDataEntityTypeCode,ParentDataEntityObjectID,ParentDataEntityObjectIDName," + poArguments.EntityID.ToString() + ",DocumentTitle,0," + poPersistCtx.UserAuditID.ToString() + "," + poPersistCtx.UserID.ToString() + "," + poPersistCtx.PrimaryGroupID.ToString() + "," + ((int)BaseObjectStateEnum.bsPublished).ToString() + ",MajorVersion,MinorVersion," + lsCurDateTime + "," + lsCurDateTime + ",ModifiedByUserID,VersionsLimit,NULL," + poPersistCtx.Adaptor().DBBool(false) + ",ExpiryDate,OnHold,IsVital,MarkForDeletion ";
            loSQLCommand.SQL = loSQLCommand.SQL + " FROM tblDocument WHERE DocumentID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            // Reads the doc type from the draft row just inserted, which holds the original's
            // value; an empty result means no doc-type table row is copied.
            loSQLCommand.SQL = "SELECT DocTypeCode FROM tblDocument WHERE DocumentID = " + lsDraftID;
            string lsDocTypeCode = poPersistCtx.ExecuteScalar(loSQLCommand, "");
            if ((lsDocTypeCode.Length != 0)) {
                // Lists the non-virtual fields of the entity carrying this type code and builds a
                // column list and a value list in the same order, putting the draft ID in place of
                // the primary-key column. Example: fields ID (key), Title and Amount of table inv
                // with draft -57 and document 57 give "INSERT INTO inv (ID,Title,Amount) SELECT
                // -57,Title,Amount FROM inv WHERE ID = 57".
                loSQLCommand.SQL = "SELECT tblEntity.SchemaName AS EntityName,tblFieldList.SchemaName,IsPrimaryKey FROM tblFieldList INNER JOIN tblEntity ON (tblEntity.EntityID = tblFieldList.EntityID AND tblFieldList.IsVirtual = 0) WHERE tblEntity.EntityTypeCode = " + lsDocTypeCode;
                DataTable oTable = poPersistCtx.Execute(loSQLCommand);
                if (!((oTable == null))) {
                    if (oTable.Rows.Count > 0) {
                        foreach (DataRow dr in oTable.Rows) {
                            lsCols = lsCols + "," + System.Convert.ToString(dr["SchemaName"]);
                            // lsTable is overwritten on each row; the value is stable only because
                            // every row comes from the one entity holding this type code.
                            lsTable = System.Convert.ToString(dr["EntityName"]);
                            if (!System.Convert.ToBoolean(dr["IsPrimaryKey"])) {
                                lsValues = lsValues + "," + System.Convert.ToString(dr["SchemaName"]);
                            }
                            else {
                                lsPKAttrib = System.Convert.ToString(dr["SchemaName"]);
                                lsValues = lsValues + "," + lsDraftID;
                            }
                        }

                        // Strips the leading comma that the loop adds before every item.
                        lsValues = lsValues.Substring(1);
                        lsCols = lsCols.Substring(1);
                    }
                }

                loSQLCommand.SQL = " INSERT INTO " + lsTable + " (" + lsCols + ") SELECT " + lsValues + " FROM " + lsTable + " WHERE " + lsPKAttrib + " = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
            }

            // The draft ID text is negative, so Convert.ToInt32 yields the negative draft ID that
            // later publish and unpublish calls expect.
            poArguments.EntityID = System.Convert.ToInt32(lsDraftID);
            if (string.IsNullOrEmpty(lsDocTypeCode)) {
                poArguments.EntityTypeCode = (int)EntityTypeCodeEnum.etcDocumentDraft;
            }
            else {
                // The draft type code is the doc type code with "-" prefixed, for example 1005
                // becomes -1005; without a doc type the generic etcDocumentDraft code is used.
                poArguments.EntityTypeCode = System.Convert.ToInt32("-" + lsDocTypeCode);
            }

            poPersistCtx.EndTrans(TransactionEnum.ttApply);
            return true;
        }

        /// <summary>
        /// Publishes a draft and moves everything attached to it onto the published ID, in one
        /// transaction. With no DraftOf value, the draft becomes a new document by negating its ID
        /// in tblDocument, tblDocVersions, its doc-type table and tblExtLabelAce. With DraftOf set,
        /// the draft is merged into the original: version rows are settled, the original row takes
        /// the draft's metadata, the doc-type rows are swapped, the original's tag and folder links
        /// are deleted and the draft's tblDocument row is removed. Both paths then repoint
        /// comments, tags, entity links, folder links, process links and audit trail.
        /// </summary>
        private bool PublishDraft(IPersistContext poPersistCtx, CLoadObjectInfo poArguments) {
            DataTable oTable = null;
            string lsETC = string.Empty;
            string lsDocTypeCode = string.Empty;
            string lsTable = string.Empty;
            string lsDraftTable = string.Empty;
            string lsPKAttrib = string.Empty;
            string lsDraftPKAttrib = string.Empty;
            string lsCurDateTime = poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());
            // Only draft type codes are accepted; anything else returns false before a transaction
            // is opened or a row is touched.
            if ((moddmsHelper.GetBaseEntityTypeCode(poArguments.EntityTypeCode) != (int)EntityTypeCodeEnum.etcDocumentDraft)) {
                return false;
            }

            poPersistCtx.BeginTrans();
            var loSQLCommand = new CPassThroughQuery();
            loSQLCommand.SQL = " SELECT DraftOf FROM tblDocument WHERE tblDocument.DocumentID = " + poArguments.EntityID.ToString();
            // An empty DraftOf selects the first path below; otherwise it holds the original
            // document's ID as text.
            string lsDraftOf = poPersistCtx.ExecuteScalar(loSQLCommand, "");
            loSQLCommand.SQL = " SELECT DocTypeCode FROM tblDocument WHERE tblDocument.DocumentID = " + poArguments.EntityID.ToString();
            lsDocTypeCode = poPersistCtx.ExecuteScalar(loSQLCommand, "");
            if ((lsDocTypeCode.Length != 0)) {
                // The draft's own doc-type table and primary-key column, needed by both paths to
                // move the draft's data row.
                loSQLCommand.SQL = " SELECT SchemaName FROM tblEntity WHERE tblEntity.EntityTypeCode = " + lsDocTypeCode;
                lsDraftTable = poPersistCtx.ExecuteScalar(loSQLCommand, "");
                loSQLCommand.SQL = " SELECT tblFieldList.SchemaName FROM tblEntity INNER JOIN tblFieldList ON (tblEntity.EntityID = tblFieldList.EntityID) WHERE tblEntity.EntityTypeCode = " + lsDocTypeCode + " AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
                lsDraftPKAttrib = poPersistCtx.ExecuteScalar(loSQLCommand, "");
            }

            if (string.IsNullOrEmpty(lsDraftOf)) {
                // Example: draft -57 with no DraftOf becomes document 57, since -1 times -57 is
                // 57; from here on lsDraftOf holds the published ID in both paths.
                lsDraftOf = (-1 * poArguments.EntityID).ToString();
                // The version numbers come from the arguments, not from the draft row.
                loSQLCommand.SQL = " UPDATE tblDocument SET DocumentID = " + lsDraftOf + ",MajorVersion = " + poArguments.MajorVersion.ToString() + ",MinorVersion = " + poArguments.MinorVersion.ToString() + ",ModifiedDate = " + lsCurDateTime + " WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                loSQLCommand.SQL = " UPDATE tblDocVersions SET DocumentID = " + lsDraftOf + ",ModifiedDate = " + lsCurDateTime + " WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                if ((lsDraftTable.Length != 0)) {
                    loSQLCommand.SQL = "UPDATE " + poPersistCtx.Adaptor().Box(lsDraftTable) + " SET " + lsDraftPKAttrib + " = " + lsDraftOf + " WHERE " + lsDraftPKAttrib + " = " + poArguments.EntityID.ToString();
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }

                // Security-label entries of the draft move under the document base code, and the
                // negated argument type code restores the doc type, for example -1005 becomes
                // 1005.
                loSQLCommand.SQL = "UPDATE tblExtLabelAce SET BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",EntityObjectID = " + lsDraftOf + ",ModifiedDate = " + lsCurDateTime + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
            }
            else {
                // The original's doc type is read separately because its table and key column may
                // differ from the draft's.
                loSQLCommand.SQL = " SELECT DocTypeCode FROM tblDocument WHERE tblDocument.DocumentID = " + lsDraftOf;
                lsETC = poPersistCtx.ExecuteScalar(loSQLCommand, "");
                if ((lsETC.Length != 0)) {
                    loSQLCommand.SQL = " SELECT SchemaName FROM tblEntity WHERE tblEntity.EntityTypeCode = " + lsETC;
                    lsTable = poPersistCtx.ExecuteScalar(loSQLCommand, "");
                    loSQLCommand.SQL = " SELECT tblFieldList.SchemaName FROM tblEntity INNER JOIN tblFieldList ON (tblEntity.EntityID = tblFieldList.EntityID) WHERE tblEntity.EntityTypeCode = " + lsETC + " AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
                    lsPKAttrib = poPersistCtx.ExecuteScalar(loSQLCommand, "");
                }

                // Rows of the original with FileMajorVersion -1 are its current version. When the
                // current version is retained they are stamped with the original's present version
                // numbers, otherwise deleted; this happens before the draft's rows are moved over,
                // so the draft's own -1 rows are not touched.
                if (poArguments.RetailCurrentVersion) {
                    loSQLCommand.SQL = " SELECT MajorVersion,MinorVersion FROM tblDocument WHERE DocumentID = " + lsDraftOf;
                    oTable = poPersistCtx.Execute(loSQLCommand);
                    if (!((oTable == null))) {
                        if (oTable.Rows.Count > 0) {
                            foreach (DataRow dr in oTable.Rows) {
                                loSQLCommand.SQL = " UPDATE tblDocVersions SET FileMajorVersion = " + System.Convert.ToString(dr["MajorVersion"]) + ",FileMinorVersion = " + System.Convert.ToString(dr["MinorVersion"]) + ",ModifiedDate = " + lsCurDateTime + " WHERE DocumentID = " + lsDraftOf + " AND FileMajorVersion = -1";
                                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                            }
                        }
                    }
                }
                else {
                    loSQLCommand.SQL = " DELETE FROM tblDocVersions WHERE DocumentID = " + lsDraftOf + " AND FileMajorVersion = -1";
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }

                // Moves all of the draft's version rows to the published ID after the original's
                // current rows have been settled.
                loSQLCommand.SQL = " UPDATE tblDocVersions SET DocumentID = " + lsDraftOf + ",ModifiedDate = " + lsCurDateTime + " WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                loSQLCommand.SQL = " SELECT DocTypeCode,ParentDataEntityTypeCode,ParentDataEntityObjectID,ParentDataEntityObjectIDName,DocumentTitle,ExpiryDate FROM tblDocument WHERE DocumentID = " + poArguments.EntityID.ToString();
                oTable = poPersistCtx.Execute(loSQLCommand);
                if (!((oTable == null))) {
                    if (oTable.Rows.Count > 0) {
                        foreach (DataRow dr in oTable.Rows) {
                            // Each column is written as NULL when the draft holds DBNull, because
                            // Convert.ToString of DBNull gives an empty string that would leave
                            // "SET DocTypeCode = " without a value.
                            if (!System.Convert.IsDBNull(dr["DocTypeCode"])) {
                                loSQLCommand.SQL = " UPDATE tblDocument SET DocTypeCode = " + System.Convert.ToString(dr["DocTypeCode"]);
                            }
                            else {
                                loSQLCommand.SQL = " UPDATE tblDocument SET DocTypeCode = NULL";
                            }

                            if (!System.Convert.IsDBNull(dr["ParentDataEntityTypeCode"])) {
                                loSQLCommand.SQL = loSQLCommand.SQL + ",ParentDataEntityTypeCode = " + System.Convert.ToString(dr["ParentDataEntityTypeCode"]);
                            }
                            else {
                                loSQLCommand.SQL = loSQLCommand.SQL + ",ParentDataEntityTypeCode = NULL";
                            }

                            if (!System.Convert.IsDBNull(dr["ParentDataEntityObjectID"])) {
                                loSQLCommand.SQL = loSQLCommand.SQL + ",ParentDataEntityObjectID = " + System.Convert.ToString(dr["ParentDataEntityObjectID"]);
                            }
                            else {
                                loSQLCommand.SQL = loSQLCommand.SQL + ",ParentDataEntityObjectID = NULL";
                            }

                            if (!System.Convert.IsDBNull(dr["ParentDataEntityObjectIDName"])) {
                                loSQLCommand.SQL = loSQLCommand.SQL + ",ParentDataEntityObjectIDName = " + poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["ParentDataEntityObjectIDName"]), false, 255);
                            }
                            else {
                                loSQLCommand.SQL = loSQLCommand.SQL + ",ParentDataEntityObjectIDName = NULL";
                            }

                            if (!System.Convert.IsDBNull(dr["DocumentTitle"])) {
                                loSQLCommand.SQL = loSQLCommand.SQL + ",DocumentTitle = " + poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["DocumentTitle"]), false, 255);
                            }
                            else {
                                loSQLCommand.SQL = loSQLCommand.SQL + ",DocumentTitle = NULL";
                            }

                            if (!System.Convert.IsDBNull(dr["ExpiryDate"])) {
                                // ExpiryDate is formatted with the adaptor's DBDate, while the
                                // other dates in this class use DBDateTime.
                                loSQLCommand.SQL = loSQLCommand.SQL + ",ExpiryDate = " + poPersistCtx.Adaptor().DBDate(System.Convert.ToDateTime(dr["ExpiryDate"]));
                            }
                            else {
                                loSQLCommand.SQL = loSQLCommand.SQL + ",ExpiryDate = NULL";
                            }

                            // Completes the original row: published state, checkout file name and
                            // lock holder cleared, versions from the arguments and the current
                            // UserID as modifier.
                            loSQLCommand.SQL = loSQLCommand.SQL + ",DocState = " + ((int)BaseObjectStateEnum.bsPublished).ToString() + ",CheckedOutFileName = NULL,LockHolderUserID = NULL,MajorVersion = " + poArguments.MajorVersion.ToString() + ",MinorVersion = " + poArguments.MinorVersion.ToString() + ",ModifiedDate = " + lsCurDateTime + ",ModifiedByUserID = " + poPersistCtx.UserID.ToString() + ",LockedOn = NULL " + " WHERE DocumentID = " + lsDraftOf;
                            poPersistCtx.ExecuteNonQuery(loSQLCommand);
                        }
                    }
                }

                if ((lsTable.Length != 0)) {
                    // The original's data row is deleted before the draft's row takes its key,
                    // since both would otherwise need the same primary-key value.
                    loSQLCommand.SQL = "DELETE FROM " + poPersistCtx.Adaptor().Box(lsTable) + " WHERE " + lsPKAttrib + " = " + lsDraftOf;
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }

                if ((lsDraftTable.Length != 0)) {
                    loSQLCommand.SQL = "UPDATE " + poPersistCtx.Adaptor().Box(lsDraftTable) + " SET " + lsDraftPKAttrib + " = " + lsDraftOf + " WHERE " + lsDraftPKAttrib + " = " + poArguments.EntityID.ToString();
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }

                // The original's tags and folder links are removed here so that, after the shared
                // updates below move the draft's links, the published document carries only the
                // draft's set.
                loSQLCommand.SQL = "DELETE FROM tblEntityTagLink WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND EntityObjectID = " + lsDraftOf;
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                loSQLCommand.SQL = "DELETE FROM tblFolderDocLink WHERE DocumentID = " + lsDraftOf;
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
                // The draft's tblDocument row goes last in this path; its related rows are
                // repointed below by EntityID, which still holds the draft ID.
                loSQLCommand.SQL = "DELETE FROM tblDocument WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
            }

            // Shared by both paths: these statements select rows still tagged with the draft base
            // code and draft ID and rewrite them to the document base code, the positive type code
            // and the published ID.
            loSQLCommand.SQL = "UPDATE tblComment SET BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",EntityObjectID = " + lsDraftOf + ",ModifiedDate = " + lsCurDateTime + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblEntityTagLink SET BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",EntityObjectID = " + lsDraftOf + ",ModifiedDate = " + lsCurDateTime + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblEntityLink SET LinkFromBaseETC = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ",LinkFromEntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",LinkFromEntityObjectID = " + lsDraftOf + ",ModifiedDate = " + lsCurDateTime + " WHERE LinkFromBaseETC = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + " AND LinkFromEntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblEntityLink SET LinkToBaseETC = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ",LinkToEntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",LinkToEntityObjectID = " + lsDraftOf + ",ModifiedDate = " + lsCurDateTime + " WHERE LinkToBaseETC = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + " AND LinkToEntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            // Folder links match on DocumentID only, since the table has no type columns.
            loSQLCommand.SQL = "UPDATE tblFolderDocLink SET DocumentID = " + lsDraftOf + ",ModifiedDate = " + lsCurDateTime + " WHERE DocumentID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblEntityProcessLink SET BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",EntityObjectID = " + lsDraftOf + ",ModifiedDate = " + lsCurDateTime + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            // The audit trail receives the base document code as EntityTypeCode, not the specific
            // doc type, unlike the other tables.
            loSQLCommand.SQL = "UPDATE tblAuditTrail SET EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ",EntityObjectID = " + lsDraftOf + " WHERE EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            poPersistCtx.EndTrans(TransactionEnum.ttApply);
            return true;
        }

        /// <summary>
        /// Turns a published document back into a draft by negating its ID and type code across the
        /// document tables, in one transaction. Only base document type codes are accepted,
        /// otherwise false is returned before anything runs. Example: document 57 of type 1005
        /// becomes -57 of type -1005 in tblDocument, tblDocVersions, its doc-type table and the
        /// comment, tag, link, folder, label and process tables. The negated ID must not already be
        /// in use, as nothing here checks it.
        /// </summary>
        private bool UnPublishDocument(IPersistContext poPersistCtx, CLoadObjectInfo poArguments) {
            string lsDocTypeCode = string.Empty;
            string lsTable = string.Empty;
            string lsPKAttrib = string.Empty;
            DateTime lNow = modDateTime.UTCNow();
            if ((moddmsHelper.GetBaseEntityTypeCode(poArguments.EntityTypeCode) != (int)EntityTypeCodeEnum.etcDocument)) {
                return false;
            }

            poPersistCtx.BeginTrans();
            var loSQLCommand = new CPassThroughQuery();
            loSQLCommand.SQL = " SELECT DocTypeCode FROM tblDocument WHERE tblDocument.DocumentID = " + poArguments.EntityID.ToString();
            // The doc type is read before the tblDocument row is renumbered, because afterwards no
            // row has the positive ID.
            lsDocTypeCode = poPersistCtx.ExecuteScalar(loSQLCommand, "");
            if ((lsDocTypeCode.Length != 0)) {
                loSQLCommand.SQL = " SELECT SchemaName FROM tblEntity WHERE tblEntity.EntityTypeCode = " + lsDocTypeCode;
                lsTable = poPersistCtx.ExecuteScalar(loSQLCommand, "");
                loSQLCommand.SQL = " SELECT tblFieldList.SchemaName FROM tblEntity INNER JOIN tblFieldList ON (tblEntity.EntityID = tblFieldList.EntityID) WHERE tblEntity.EntityTypeCode = " + lsDocTypeCode + " AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
                lsPKAttrib = poPersistCtx.ExecuteScalar(loSQLCommand, "");
            }

            loSQLCommand.SQL = "UPDATE tblDocument SET DocumentID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lNow) + " WHERE DocumentID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblDocVersions SET DocumentID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lNow) + " WHERE DocumentID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            if ((lsTable.Length != 0)) {
                // Box is applied to the table name only; the key column name is used as stored in
                // tblFieldList.
                loSQLCommand.SQL = "UPDATE " + poPersistCtx.Adaptor().Box(lsTable) + " SET " + lsPKAttrib + " = " + (-1 * poArguments.EntityID).ToString() + " WHERE " + lsPKAttrib + " = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
            }

            // Each related table is matched by the document base code and the positive ID and
            // rewritten to the draft base code, the negated type code and the negative ID, the
            // mirror of PublishDraft's shared updates.
            loSQLCommand.SQL = "UPDATE tblComment SET BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",EntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lNow) + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblEntityTagLink SET BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",EntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lNow) + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblEntityLink SET LinkFromBaseETC = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + ",LinkFromEntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",LinkFromEntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lNow) + " WHERE LinkFromBaseETC = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND LinkFromEntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblEntityLink SET LinkToBaseETC = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + ",LinkToEntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",LinkToEntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lNow) + " WHERE LinkToBaseETC = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND LinkToEntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblFolderDocLink SET DocumentID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lNow) + " WHERE DocumentID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblExtLabelAce SET BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",EntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lNow) + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            loSQLCommand.SQL = "UPDATE tblEntityProcessLink SET BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString() + ",EntityTypeCode = " + (-1 * poArguments.EntityTypeCode).ToString() + ",EntityObjectID = " + (-1 * poArguments.EntityID).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(lNow) + " WHERE BaseEntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            poPersistCtx.EndTrans(TransactionEnum.ttApply);
            return true;
        }

        /// <summary>
        /// Registers a virtual draft entity for an existing entity, without a transaction. It
        /// inserts a tblEntity row whose ID and type code are the source's with a "-" prefix. In
        /// tblEntityMap it gives that row the inheritance list of the etcDocumentDraft entity plus
        /// a map to the source entity. It then adds a tblStringData row so the negative code has an
        /// EntityTypeCodeEnum label, and always returns true.
        /// </summary>
        private bool MapVirtualDraftEntities(IPersistContext poPersistCtx, CLoadEntityInfo poArguments) {
            EntityTypeEnum lEntityType = EntityTypeEnum.etDataEntity;
            string lsAutoId = string.Empty;
            var loSQLCommand = new CPassThroughQuery();
            // Negation by text prefix: EntityID 42 yields "-42", the ID that
            // PublishDocTypeSystemRelationship later treats as a draft by its sign.
            string lsEntityNewID = "-" + poArguments.EntityID.ToString();
            string lsEntityNewTC = "-" + poArguments.EntityTypeCode.ToString();
            string lsCollName = poArguments.DraftEntityTypeCodeName;
            // The logical name is the draft name lowercased with spaces removed and hyphens turned
            // into underscores. Example: "Purchase Order-Draft" becomes "purchaseorder_draft".
            string lsSchemaName = lsCollName.Replace(" ", "").ToLower();
            lsSchemaName = lsSchemaName.Replace("-", "_").ToLower();
            // Drafts of doc types and drafts of data entities get different entity type values in
            // tblEntity.
            if ((moddmsHelper.GetBaseEntityTypeCode(poArguments.EntityTypeCode) == (int)EntityTypeCodeEnum.etcDocument)) {
                lEntityType = EntityTypeEnum.etDocTypeDraftEntity;
            }
            else {
                lEntityType = EntityTypeEnum.etDataDraftEntity;
            }

            var loSB = new StringBuilder();
            // Each Append below supplies the next column in this list, 27 in all, so the two must
            // stay in the same order when a column is added or removed.
            loSB.Append(" INSERT INTO tblEntity (EntityID,EntityName,Description,EntityType,SchemaName,Alias,LogicalName,CollectionName,IsIntersect,IsCustomEntity,ModifiedDate,CreatorID,IsSecureEntity,IsAudited,IsHidden,IsPKPlatformGenerated,PublishState,EntityTypeCode,CreatedDate,IsVirtual,IsLookupEntity,IsChildEntity,IsReplicated,LinkedTo,InheritsFrom,DBMask,AssociatedEntityLinkMask) VALUES (");
            loSB.Append(lsEntityNewID + "," + poPersistCtx.Adaptor().DBStringW(lsCollName, false, 255) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBStringW(lsCollName, false, 255) + ",");
            loSB.Append(((int)lEntityType).ToString() + ",");
            // SchemaName and Alias both hold the source's SchemaName wrapped in brackets, so the
            // draft entity names the same table as its source.
            loSB.Append(poPersistCtx.Adaptor().DBStringW("[" + poArguments.SchemaName + "]", false, 255) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBStringW("[" + poArguments.SchemaName + "]", false, 255) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBStringW(lsSchemaName, false, 255) + ",");
            // CollectionName is the source's type code name followed by "drafts".
            loSB.Append(poPersistCtx.Adaptor().DBStringW(poArguments.EntityTypeCodeName + "drafts", false, 255) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
            loSB.Append(poPersistCtx.UserID.ToString() + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
            loSB.Append(lsEntityNewTC + ",");
            loSB.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            loSB.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            // LinkedTo holds the source EntityID; InheritsFrom, DBMask and
            // AssociatedEntityLinkMask follow as fixed literals.
            loSB.Append(poArguments.EntityID.ToString() + ",");
            loSB.Append("-1,");
            loSB.Append("0,");
            loSB.Append("1)");
            loSQLCommand.SQL = loSB.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            // Finds every entity that the etcDocumentDraft entity inherits from; each one is
            // inherited by the new draft entity as well.
            loSB = new StringBuilder("SELECT tblEntityMap.InheritedEntityID FROM tblEntityMap INNER JOIN tblEntity ON (tblEntityMap.EntityID = tblEntity.EntityID) WHERE tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString());
            loSQLCommand.SQL = loSB.ToString();
            DataTable oTable = poPersistCtx.Execute(loSQLCommand);
            var loCAutoValueGenerator = new CAutoValueGenerator();
            // Execute must return a table here, since Rows is read without a null check.
            if (oTable.Rows.Count > 0) {
                foreach (DataRow dr in oTable.Rows) {
                    lsAutoId = loCAutoValueGenerator.GetNextID(poPersistCtx, (int)EntityTypeEnum.etEntityMap);
                    loSB = new StringBuilder("INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (");
                    loSB.Append(lsAutoId);
                    loSB.Append("," + lsEntityNewID);
                    loSB.Append("," + System.Convert.ToString(dr["InheritedEntityID"]));
                    loSB.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                    loSB.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                    loSB.Append(")");
                    loSQLCommand.SQL = loSB.ToString();
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }

                // The extra map row to the source entity is inserted only when the template list
                // was non-empty, so with no template rows the draft entity has no tblEntityMap
                // rows at all.
                lsAutoId = loCAutoValueGenerator.GetNextID(poPersistCtx, (int)EntityTypeEnum.etEntityMap);
                loSB = new StringBuilder("INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (");
                loSB.Append(lsAutoId);
                loSB.Append("," + lsEntityNewID);
                loSB.Append("," + poArguments.EntityID.ToString());
                loSB.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                loSB.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                loSB.Append(")");
                loSQLCommand.SQL = loSB.ToString();
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
            }

            // Registers the negative type code under EnumTypeName "EntityTypeCodeEnum" with the
            // draft name as its label and Deleted false.
            lsAutoId = loCAutoValueGenerator.GetNextID(poPersistCtx, (int)EntityTypeEnum.etStringData);
            loSB = new StringBuilder("INSERT INTO tblStringData (StringDataID,EnumTypeName,DataValue,DataLabel,CreatedDate,ModifiedDate,Deleted) VALUES (");
            loSB.Append(lsAutoId);
            loSB.Append("," + poPersistCtx.Adaptor().DBStringW("EntityTypeCodeEnum", false, 255));
            loSB.Append("," + lsEntityNewTC);
            loSB.Append("," + poPersistCtx.Adaptor().DBStringW(lsCollName, false, 255));
            loSB.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
            loSB.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
            loSB.Append("," + poPersistCtx.Adaptor().DBBool(false));
            loSB.Append(")");
            loSQLCommand.SQL = loSB.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            return true;
        }

        /// <summary>
        /// Creates, for one doc type, virtual copies of the process-link, tag-link and folder-link
        /// entities. Each non-virtual base entity with one of those three codes gets a new
        /// tblEntity row and a tblEntityMap row to the base. The new row has a fresh EntityID and
        /// data-entity type code, a name built from the doc type name, and most flags copied from
        /// the base row. It also sets IsVirtual true, LinkedTo to the doc type and InheritsFrom to
        /// the base entity. No transaction is used, and it always returns true.
        /// </summary>
        private bool MapVirtualDocTypeEntities(IPersistContext poPersistCtx, CLoadEntityInfo poArguments) {
            var loSB = new StringBuilder();
            string lsAutoId = string.Empty;
            string newEntityName = string.Empty;
            var loSQLCommand = new CPassThroughQuery();
            loSQLCommand.SQL = " SELECT * FROM tblEntity " + " WHERE (EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcProcess).ToString() + " OR EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcEntityTagLink).ToString() + " OR EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcFolder).ToString() + ") AND IsVirtual = " + poPersistCtx.Adaptor().DBBool(false);
            DataTable oTable = poPersistCtx.Execute(loSQLCommand);
            // Rows is read without a null check, so Execute must return a table.
            if (oTable.Rows.Count > 0) {
                var loCAutoValueGenerator = new CAutoValueGenerator();
                // Both argument objects are reused on every pass; each call overwrites the ID and
                // code they hold.
                var loCGetEntityIDArgs = new CGetEntityIDArgs();
                // Get a new Entity ID
                var loCEntityTypeArgs = new CEntityTypeArgs();
                loCEntityTypeArgs.EntityType = EntityTypeEnum.etDataEntity;
                foreach (DataRow dr in oTable.Rows) {
                    // The new ID is MAX(EntityID)+1 and the new code is computed from current
                    // maxima; because the row is inserted before the next pass asks again,
                    // consecutive rows get increasing values. Example: with a maximum EntityID of
                    // 120 the first copy gets 121 and the second 122.
                    GetNewEntityID(poPersistCtx, loCGetEntityIDArgs);
                    GetNewEntityTypeCode(poPersistCtx, loCEntityTypeArgs);
                    // Casting the boxed column value straight to the enum is an unboxing, so it
                    // works only when the column is read as the enum's underlying integer type.
                    var lEntityTypeCode = (EntityTypeCodeEnum)dr["EntityTypeCode"];
                    switch (lEntityTypeCode) {
                        case EntityTypeCodeEnum.etcProcess: {
                                // Example: type code name Invoice gives InvoiceProcessLink,
                                // InvoiceTagLink and FolderInvoiceLink.
                                newEntityName = poArguments.EntityTypeCodeName + "ProcessLink";
                                break;
                            }

                        case EntityTypeCodeEnum.etcEntityTagLink: {
                                newEntityName = poArguments.EntityTypeCodeName + "TagLink";
                                break;
                            }

                        case EntityTypeCodeEnum.etcFolder: {
                                newEntityName = "Folder" + poArguments.EntityTypeCodeName + "Link";
                                break;
                            }
                    }

                    // The column list is the same as the insert in MapVirtualDraftEntities; each
                    // Append supplies the next value in order.
                    loSB = new StringBuilder(" INSERT INTO tblEntity (EntityID,EntityName,Description,EntityType,SchemaName,Alias,LogicalName,CollectionName,IsIntersect,IsCustomEntity,ModifiedDate,CreatorID,IsSecureEntity,IsAudited,IsHidden,IsPKPlatformGenerated,PublishState,EntityTypeCode,CreatedDate,IsVirtual,IsLookupEntity,IsChildEntity,IsReplicated,LinkedTo,InheritsFrom,DBMask,AssociatedEntityLinkMask) VALUES (");
                    loSB.Append(loCGetEntityIDArgs.EntityID.ToString() + "," + poPersistCtx.Adaptor().DBStringW(newEntityName, false, 255) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["Description"]) ?? "", false, 255) + ",");
                    loSB.Append(((int)EntityTypeEnum.etDataEntity).ToString() + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["SchemaName"]) ?? "", false, 255) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["Alias"]) ?? "", false, 255) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["LogicalName"]) ?? "", false, 255) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["CollectionName"]) ?? "", false, 255) + ",");
                    // The boolean flags are read with Convert.ToBoolean, which throws for DBNull,
                    // so these columns must be filled in the base row.
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsIntersect"])) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsCustomEntity"])) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
                    loSB.Append(poPersistCtx.UserID.ToString() + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsSecureEntity"])) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsAudited"])) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsHidden"])) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsPKPlatformGenerated"])) + ",");
                    // PublishState is copied as a boolean through DBBool.
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["PublishState"])) + ",");
                    loSB.Append(loCEntityTypeArgs.EntityTypeCode.ToString() + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsLookupEntity"])) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsChildEntity"])) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsReplicated"])) + ",");
                    // LinkedTo and InheritsFrom are the two columns
                    // PublishDocTypeSystemRelationship searches on to find these virtual entities
                    // again.
                    loSB.Append(poArguments.EntityID.ToString() + ",");
                    loSB.Append(System.Convert.ToString(dr["EntityID"]) + ",");
                    loSB.Append("0,");
                    loSB.Append("0)");
                    loSQLCommand.SQL = loSB.ToString();
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                    // Each virtual entity inherits from its base entity through one tblEntityMap
                    // row.
                    lsAutoId = loCAutoValueGenerator.GetNextID(poPersistCtx, (int)EntityTypeEnum.etEntityMap);
                    loSB = new StringBuilder("INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (");
                    loSB.Append(lsAutoId);
                    loSB.Append("," + loCGetEntityIDArgs.EntityID.ToString());
                    loSB.Append("," + System.Convert.ToString(dr["EntityID"]));
                    loSB.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                    loSB.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                    loSB.Append(")");
                    loSQLCommand.SQL = loSB.ToString();
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }
            }

            return true;
        }

        /// <summary>
        /// Registers the standard relationships of a doc type, or of its draft when EntityID is
        /// negative, through modDBSchemaHelper, in one transaction. oFAllTable holds the fields of
        /// the entity and of every entity it inherits from. Each block reads one system entity's
        /// key field, finds the matching field by ReferencedEntityTypeCode or SchemaName, and calls
        /// AddRelationship, passing the returned ID to AddExtraRelationshipConition where a filter
        /// is needed. Most lookups index row 0 unchecked, so missing system entities or fields end
        /// the call with IndexOutOfRangeException.
        /// </summary>
        private bool PublishDocTypeSystemRelationship(IPersistContext poPersistCtx, CLoadEntityInfo poArguments) {
            string lsRelId = string.Empty;
            int iChildCount = 0;
            DataRow[] aRows;
            var loSQLCommand = new CPassThroughQuery();
            poPersistCtx.BeginTrans();
            // For a draft entity mapped by MapVirtualDraftEntities this includes the source
            // entity's fields, through the map row to the source; the primary-key lookups below
            // therefore search under the positive ID.
            loSQLCommand.SQL = " SELECT FieldListID,ReferencedEntityTypeCode,tblFieldList.EntityID,IsPrimaryKey,tblFieldList.SchemaName FROM tblFieldList WHERE tblFieldList.EntityID = " + poArguments.EntityID.ToString() + " OR tblFieldList.EntityID IN (SELECT InheritedEntityID FROM tblEntityMap WHERE tblEntityMap.EntityID = " + poArguments.EntityID.ToString() + ")";
            DataTable oFAllTable = poPersistCtx.Execute(loSQLCommand);
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcStorageLocation).ToString() + " AND tblEntity.IsVirtual = 0)";
            DataTable oFIDTable = poPersistCtx.Execute(loSQLCommand);
            // Rel with Storage Location
            iChildCount = 1;
            // The field whose ReferencedEntityTypeCode equals the storage-location code is the
            // referencing side; the system entity's key is the referenced side. In most
            // AddRelationship calls the first entity and field pair is the side holding the
            // reference and the second is the key it points to.
            aRows = oFAllTable.Select(" ReferencedEntityTypeCode = " + System.Convert.ToString(oFIDTable.Rows[0]["EntityTypeCode"]));
            // The storage-location, encryption and security-label names use the lowercased
            // CollectionName, while the file-store name below uses EntityTypeCodeName as given.
            modDBSchemaHelper.AddRelationship(poPersistCtx, "storagelocation_document_" + poArguments.CollectionName.ToLower(), "Storage Location (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, iChildCount);
            // Rel with Encryption Type
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcEncryption).ToString() + " AND tblEntity.IsVirtual = 0)";
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            aRows = oFAllTable.Select(" ReferencedEntityTypeCode = " + System.Convert.ToString(oFIDTable.Rows[0]["EntityTypeCode"]));
            modDBSchemaHelper.AddRelationship(poPersistCtx, "encryption_document_" + poArguments.CollectionName.ToLower(), "Encryption Type (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, iChildCount);
            // Rel with FileStore 
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcFileStore).ToString() + " AND tblEntity.IsVirtual = 0)";
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            aRows = oFAllTable.Select(" ReferencedEntityTypeCode = " + System.Convert.ToString(oFIDTable.Rows[0]["EntityTypeCode"]));
            modDBSchemaHelper.AddRelationship(poPersistCtx, "Filestore_document_" + poArguments.EntityTypeCodeName, "FileStore (" + poArguments.EntityTypeCodeName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, iChildCount);
            // Rel with Audit Events
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcAuditTrail).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityTypeCode", false, 255);
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            // The audit trail's EntityObjectID field is the referencing side of the audit
            // relationship, so the doc type's key is the second pair here.
            DataRow[] aRows1 = oFIDTable.Select("SchemaName = 'EntityObjectID'");
            // For a draft the key field is looked up under the positive entity ID.
            if (poArguments.EntityID < 0) {
                aRows = oFAllTable.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            }
            else {
                aRows = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            }

            // Relationships after this point receive whatever iChildCount was last assigned;
            // blocks that do not set it reuse the previous value.
            iChildCount = 0;
            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_AuditEvents", "Audit Events (" + poArguments.EntityTypeCodeName + ")", System.Convert.ToInt32(aRows1[0]["EntityID"]), System.Convert.ToInt32(aRows1[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount).ToString();
            aRows1 = oFIDTable.Select("SchemaName = 'EntityTypeCode'");
            // The extra condition limits the audit join to events whose EntityTypeCode equals this
            // doc type's code.
            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
            // Relationship with Security Label               
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcSecurityLabel).ToString() + " AND tblEntity.IsVirtual = 0)";
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            // The null check guards only the table; iChildCount is still set when the table is
            // empty.
            if ((oFIDTable != null)) {
                iChildCount = (int)PolicySpecifierObjectEnum.etcShareAndDocVirtFolder;
                if ((oFIDTable.Rows.Count > 0)) {
                    aRows = oFAllTable.Select(" ReferencedEntityTypeCode = " + System.Convert.ToString(oFIDTable.Rows[0]["EntityTypeCode"]));
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "securitylabel_" + poArguments.CollectionName.ToLower(), "Security Label (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, iChildCount);
                }
            }

            // Relationship with Record Series               
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcRecordSeries).ToString() + " AND tblEntity.IsVirtual = 0)";
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            if ((oFIDTable != null)) {
                iChildCount = (int)PolicySpecifierObjectEnum.etcShareAndDocVirtFolder;
                if ((oFIDTable.Rows.Count > 0)) {
                    aRows = oFAllTable.Select(" ReferencedEntityTypeCode = " + System.Convert.ToString(oFIDTable.Rows[0]["EntityTypeCode"]));
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "recordseries_" + poArguments.CollectionName.ToLower(), "Record Series (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, iChildCount);
                }
            }

            // Lock Holder
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcUser).ToString() + " AND tblEntity.IsVirtual = 0)";
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            if ((oFIDTable != null)) {
                iChildCount = (int)PolicySpecifierObjectEnum.etcShareAndDocVirtFolder;
                if ((oFIDTable.Rows.Count > 0)) {
                    // The lock holder is found by the fixed SchemaName LockHolderUserID rather
                    // than by reference code, so the doc type must carry a field with that name.
                    aRows1 = oFAllTable.Select(" SchemaName = 'LockHolderUserID'");
                    modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_lockholder_users", poArguments.EntityTypeCodeName + " Lock Holder", poArguments.EntityID, System.Convert.ToInt32(aRows1[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
                }
            }

            // Version Creator
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcAuditUser).ToString() + " AND tblEntity.IsVirtual = 0)";
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            if ((oFIDTable != null)) {
                iChildCount = (int)PolicySpecifierObjectEnum.etcShareAndDocVirtFolder;
                if ((oFIDTable.Rows.Count > 0)) {
                    aRows1 = oFAllTable.Select(" SchemaName = 'VersionCreatorID'");
                    lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_version_creator", "Current Version Creator (" + poArguments.EntityTypeCodeName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows1[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount).ToString();
                    aRows1 = oFAllTable.Select(" SchemaName = 'FileMajorVersion'");
                    // FileMajorVersion -1 marks the current version rows, the same marker
                    // CheckInDocument and PublishDraft use, so the version creator relationship
                    // joins only the current version.
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, -1);
                }
            }

            // Relationship with Document
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocVersion).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("DocumentID", false, 255);
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            if (poArguments.EntityID < 0) {
                aRows = oFAllTable.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            }
            else {
                aRows = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            }

            iChildCount = (int)PolicySpecifierObjectEnum.etcNone;
            // Versions form a parent-child relationship in which the version table's DocumentID
            // refers to the doc type's key.
            modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_version", poArguments.EntityTypeCodeName + "  Versions", System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount);
            // Relationship with Version File
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcAnnotation).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("DocVersionID", false, 255);
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            // Annotations are added only when an annotation entity with a DocVersionID field
            // exists; the doc type side uses its FileID field and the iChildCount set for
            // versions.
            if ((oFIDTable.Rows.Count > 0)) {
                aRows1 = oFAllTable.Select(" SchemaName = 'FileID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_Annotations", poArguments.EntityTypeCodeName + "  (Annotations) ", System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows1[0]["FieldListID"]), RelationshipTypeEnum.rtNotset, iChildCount);
            }

            // Comments are related only when the AssociatedEntityLinkMask argument has the
            // aelSTRelationship bit; the extra condition restricts comments to the document base
            // code.
            if (((poArguments.AssociatedEntityLinkMask & (int)eAssociatedEntityLinkType.aelSTRelationship) == (int)eAssociatedEntityLinkType.aelSTRelationship)) {
                // Relationship with Comments
                loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcComment).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("BaseEntityTypeCode", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255);
                oFIDTable = poPersistCtx.Execute(loSQLCommand);
                aRows1 = oFIDTable.Select("SchemaName = 'EntityObjectID'");
                if (poArguments.EntityID < 0) {
                    aRows = oFAllTable.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                }
                else {
                    aRows = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                }

                iChildCount = (int)PolicySpecifierObjectEnum.etcNone;
                lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_comments", "Comments (" + poArguments.EntityTypeCodeName + ")", System.Convert.ToInt32(aRows1[0]["EntityID"]), System.Convert.ToInt32(aRows1[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                aRows1 = oFIDTable.Select("SchemaName = 'BaseEntityTypeCode'");
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
            }

            // Relationship with Document Virtual Folder link
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcFolder).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("DocumentID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("FolderID", false, 255);
            DataTable oDocFVFLTable = poPersistCtx.Execute(loSQLCommand);
            aRows1 = oDocFVFLTable.Select("SchemaName = 'DocumentID'");
            // Finds the virtual folder-link entity that MapVirtualDocTypeEntities created for this
            // doc type by matching InheritsFrom with the base folder-link entity and LinkedTo with
            // EntityID; the default "0" is used when none exists.
            loSQLCommand.SQL = " SELECT EntityID FROM " + " tblEntity WHERE tblEntity.InheritsFrom = " + System.Convert.ToString(aRows1[0]["EntityID"]) + " AND " + " tblEntity.LinkedTo = " + poArguments.EntityID.ToString();
            string lsEntityId = poPersistCtx.ExecuteScalar(loSQLCommand, (0).ToString());
            if (poArguments.EntityID < 0) {
                aRows = oFAllTable.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            }
            else {
                aRows = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            }

            // This value is kept for the folder, tag and workflow relationships that follow.
            iChildCount = (int)PolicySpecifierObjectEnum.etcDocVirtFolder;
            modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_virtualfolders", "Folders", System.Convert.ToInt32(lsEntityId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
            // Relationship with Virtual Folder
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcVirtualFolder).ToString() + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            aRows1 = oDocFVFLTable.Select("SchemaName = 'FolderID'");
            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, "virtualfolder_document_" + poArguments.EntityTypeCodeName, poArguments.EntityTypeCodeName, System.Convert.ToInt32(lsEntityId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount).ToString();
            // The shared folder-link table is split by the sign of DocumentID: drafts join on rows
            // with DocumentID < 0 and published documents on rows with DocumentID > 0.
            if (poArguments.EntityID < 0) {
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(oDocFVFLTable.Select("SchemaName = 'DocumentID'")[0]["FieldListID"]), ConditionOperatorEnum.dcoLessThan, 0);
            }
            else {
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(oDocFVFLTable.Select("SchemaName = 'DocumentID'")[0]["FieldListID"]), ConditionOperatorEnum.dcoGreaterThan, 0);
            }

            // Relationship with Entity Tags
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcEntityTagLink).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("TagID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("BaseEntityTypeCode", false, 255);
            DataTable oETLTable = poPersistCtx.Execute(loSQLCommand);
            aRows1 = oETLTable.Select("SchemaName = 'EntityObjectID'");
            // The tag-link entity is located the same way as the folder-link entity, through
            // InheritsFrom and LinkedTo.
            loSQLCommand.SQL = " SELECT EntityID FROM " + " tblEntity WHERE tblEntity.InheritsFrom = " + System.Convert.ToString(aRows1[0]["EntityID"]) + " AND " + " tblEntity.LinkedTo = " + poArguments.EntityID.ToString();
            lsEntityId = poPersistCtx.ExecuteScalar(loSQLCommand, (0).ToString());
            if (poArguments.EntityID < 0) {
                aRows = oFAllTable.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            }
            else {
                aRows = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            }

            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_tags", poArguments.EntityTypeCodeName + " Tags", System.Convert.ToInt32(lsEntityId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount).ToString();
            aRows1 = oETLTable.Select("SchemaName = 'BaseEntityTypeCode'");
            // Only tag links whose BaseEntityTypeCode is the document base code take part in this
            // relationship.
            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcTag).ToString() + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            aRows1 = oETLTable.Select("SchemaName = 'TagID'");
            // The tag relationship points from the virtual tag-link entity's TagID field to the
            // tag entity's key.
            modDBSchemaHelper.AddRelationship(poPersistCtx, "tag_document_" + poArguments.EntityTypeCodeName, "Tagged " + poArguments.EntityTypeCodeName, System.Convert.ToInt32(lsEntityId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
            // Relationship with Workflow Process Link
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcProcess).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("ProcessID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("BaseEntityTypecode", false, 255);
            DataTable oWPLTable = poPersistCtx.Execute(loSQLCommand);
            aRows1 = oWPLTable.Select("SchemaName = 'EntityObjectID'");
            // Same lookup for the virtual workflow process-link entity.
            loSQLCommand.SQL = " SELECT EntityID FROM " + " tblEntity WHERE tblEntity.InheritsFrom = " + System.Convert.ToString(aRows1[0]["EntityID"]) + " AND " + " tblEntity.LinkedTo = " + poArguments.EntityID.ToString();
            lsEntityId = poPersistCtx.ExecuteScalar(loSQLCommand, (0).ToString());
            if (poArguments.EntityID < 0) {
                aRows = oFAllTable.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            }
            else {
                aRows = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            }

            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_workflow_process", "Process log (" + poArguments.EntityTypeCodeName + ")", System.Convert.ToInt32(lsEntityId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount).ToString();
            // The field is selected as "BaseEntityTypecode", the spelling used in the query above.
            aRows1 = oWPLTable.Select("SchemaName = 'BaseEntityTypecode'");
            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcWorkflow).ToString() + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            aRows1 = oWPLTable.Select("SchemaName = 'ProcessID'");
            modDBSchemaHelper.AddRelationship(poPersistCtx, "workflow_document_" + poArguments.EntityTypeCodeName, poArguments.EntityTypeCodeName + " (process log)", System.Convert.ToInt32(lsEntityId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
            // Relationship with its parent - only if parent is DataEntity or DocType
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,EntityName,tblFieldList.SchemaName,tblEntity.AssociatedEntityLinkMask FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityType = " + ((int)EntityTypeEnum.etDataEntity).ToString() + " AND tblEntity.IsVirtual = 0 AND IsCustomEntity = " + poPersistCtx.Adaptor().DBBool(true) + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            if ((oFIDTable.Rows.Count > 0)) {
                foreach (DataRow dr in oFIDTable.Rows) {
                    if (((System.Convert.ToInt32(dr["AssociatedEntityLinkMask"]) & (int)eAssociatedEntityLinkType.aelPCRelationship) == (int)eAssociatedEntityLinkType.aelPCRelationship)) {
                        if (poArguments.EntityID < 0) {
                            aRows = oFAllTable.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                        }
                        else {
                            aRows = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                        }

                        iChildCount = 1;
                        // The doc type's key and the parent's key are passed as the two sides, and
                        // the extra condition requires the document's ParentDataEntityTypeCode to
                        // equal the parent's type code.
                        lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_Parent_" + System.Convert.ToString(dr["EntityName"]), "Associated " + poArguments.EntityTypeCodeName + " " + System.Convert.ToString(dr["EntityName"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(dr["EntityID"]), System.Convert.ToInt32(dr["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                        aRows = oFAllTable.Select(" SchemaName = 'ParentDataEntityTypeCode'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, System.Convert.ToInt32(dr["EntityTypeCode"]));
                    }
                }
            }

            // Relationship with User   
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcAuditUser).ToString() + " AND tblEntity.IsVirtual = 0)";
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            if ((oFIDTable != null)) {
                iChildCount = (int)PolicySpecifierObjectEnum.etcShareAndDocVirtFolder;
                if ((oFIDTable.Rows.Count > 0)) {
                    // Creator and last-modifier both point at the audit user entity's key through
                    // the fields CreatorID and ModifiedByUserID.
                    aRows = oFAllTable.Select("SchemaName = 'CreatorID'");
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "user_creator_" + poArguments.CollectionName, "Creator (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
                    aRows = oFAllTable.Select("SchemaName = 'ModifiedByUserID'");
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "user_modifiedby_" + poArguments.CollectionName, "Last Modified By User (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
                }
            }

            // Relationship with Owner   
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcUser).ToString() + " AND tblEntity.IsVirtual = 0)";
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            if ((oFIDTable != null)) {
                if ((oFIDTable.Rows.Count > 0)) {
                    iChildCount = (int)PolicySpecifierObjectEnum.etcShareAndDocVirtFolder;
                    aRows = oFAllTable.Select("SchemaName = 'OwnerID'");
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "user_owner_" + poArguments.CollectionName, "Owner (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
                    // Sharing goes through the virtual-attribute entity: its EntityObjectID refers
                    // to the document and its PrincipalID to a user, with conditions on
                    // BaseEntityTypeCode and PrincipalType separating documents and users.
                    loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcVirtualAttribute).ToString() + " AND tblEntity.IsVirtual = 0)";
                    DataTable oSTDocUserTable = poPersistCtx.Execute(loSQLCommand);
                    if ((oSTDocUserTable.Rows.Count > 0)) {
                        aRows = oSTDocUserTable.Select("SchemaName = 'EntityObjectID'");
                        if (poArguments.EntityID < 0) {
                            aRows1 = oFAllTable.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                        }
                        else {
                            aRows1 = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                        }

                        lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_users", "Shared " + poArguments.EntityTypeCodeName + " (Users)", System.Convert.ToInt32(aRows[0]["EntityID"]), System.Convert.ToInt32(aRows[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows1[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                        aRows = oSTDocUserTable.Select("SchemaName = 'BaseEntityTypeCode'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
                        aRows = oSTDocUserTable.Select("SchemaName = 'PrincipalID'");
                        lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, "user_share_" + poArguments.CollectionName, "User (Shared " + poArguments.CollectionName + ")", System.Convert.ToInt32(aRows[0]["EntityID"]), System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                        aRows = oSTDocUserTable.Select("SchemaName = 'PrincipalType'");
                        // PrincipalType equal to aceUser keeps group entries out of the user
                        // relationship.
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)ACEPrincipalTypeEnum.aceUser);
                    }
                }
            }

            // Relationship with User Group    
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcGroup).ToString() + " AND tblEntity.IsVirtual = 0)";
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            if ((oFIDTable != null)) {
                if ((oFIDTable.Rows.Count > 0)) {
                    aRows1 = oFAllTable.Select("SchemaName = 'OwningGroupID'");
                    loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcVirtualAttribute).ToString() + " AND tblEntity.IsVirtual = 0)";
                    // Group sharing uses the same virtual-attribute fields, with PrincipalType
                    // aceGroup.
                    DataTable oSTDocGroupTable = poPersistCtx.Execute(loSQLCommand);
                    if (oSTDocGroupTable.Rows.Count > 0) {
                        iChildCount = (int)PolicySpecifierObjectEnum.etcShareAndDocVirtFolder;
                        aRows = oSTDocGroupTable.Select("SchemaName = 'EntityObjectID'");
                        if (poArguments.EntityID < 0) {
                            aRows1 = oFAllTable.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                        }
                        else {
                            aRows1 = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                        }

                        lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_groups", "Shared " + poArguments.EntityTypeCodeName + " (Groups)", System.Convert.ToInt32(aRows[0]["EntityID"]), System.Convert.ToInt32(aRows[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows1[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                        aRows = oSTDocGroupTable.Select("SchemaName = 'BaseEntityTypeCode'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
                        aRows = oSTDocGroupTable.Select("SchemaName = 'PrincipalID'");
                        lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, "group_share_" + poArguments.CollectionName, "Group (Shared " + poArguments.CollectionName + ")", System.Convert.ToInt32(aRows[0]["EntityID"]), System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                        aRows = oSTDocGroupTable.Select("SchemaName = 'PrincipalType'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)ACEPrincipalTypeEnum.aceGroup);
                    }
                }
            }

            // Relationship with Link     
            iChildCount = (int)PolicySpecifierObjectEnum.etcNone;
            // Entity links are related twice, once through the LinkTo columns and once through the
            // LinkFrom columns, each filtered on its base code equalling the document base code.
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcEntityLink).ToString() + " AND tblEntity.IsVirtual = 0)";
            oFIDTable = poPersistCtx.Execute(loSQLCommand);
            if ((oFIDTable != null)) {
                if (poArguments.EntityID < 0) {
                    aRows = oFAllTable.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                }
                else {
                    aRows = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                }

                if ((oFIDTable.Rows.Count > 0)) {
                    aRows1 = oFIDTable.Select("SchemaName = 'LinkToEntityObjectID'");
                    lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_to_links", "Link To " + poArguments.CollectionName, System.Convert.ToInt32(aRows1[0]["EntityID"]), System.Convert.ToInt32(aRows1[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount).ToString();
                    aRows1 = oFIDTable.Select("SchemaName = 'LinkToBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
                    aRows1 = oFIDTable.Select("SchemaName = 'LinkFromEntityObjectID'");
                    lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_from_links", "Link From " + poArguments.CollectionName, System.Convert.ToInt32(aRows1[0]["EntityID"]), System.Convert.ToInt32(aRows1[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount).ToString();
                    aRows1 = oFIDTable.Select("SchemaName = 'LinkFromBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows1[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
                }
            }

            // Only drafts get a relationship to the document entity, through their DraftOf field.
            if (poArguments.EntityID < 0) {
                // Relationship with its Object
                loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND tblFieldList.IsPrimaryKey = " + ((int)IntStateBoolEnum.istTrue).ToString() + ")";
                oFIDTable = poPersistCtx.Execute(loSQLCommand);
                if ((oFIDTable != null)) {
                    aRows = oFAllTable.Select(" SchemaName = 'DraftOf'");
                    if ((oFIDTable.Rows.Count > 0)) {
                        modDBSchemaHelper.AddRelationship(poPersistCtx, "document_" + poArguments.CollectionName.ToLower(), "Document " + poArguments.CollectionName, poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oFIDTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
                    }
                }
            }

            // All relationships commit together; an exception before this line leaves without
            // EndTrans.
            poPersistCtx.EndTrans(TransactionEnum.ttApply);
            return true;
        }

        /// <summary>
        /// Registers the standard relationships of a data entity, in one transaction. oFAllTable
        /// holds only the entity's own fields, so its key is found with IsPrimaryKey = 1 and no ID
        /// arithmetic. Parent relationships to doc types and drafts depend on the aelPCRelationship
        /// bit. Security label, users, owners and groups depend on IsSecure, and the audit trail on
        /// IsAudited. Record series and entity links are always attempted.
        /// </summary>
        private bool PublishDataEntitySystemRelationship(IPersistContext poPersistCtx, CLoadEntityInfo poArguments) {
            DataTable oFIDTable;
            DataTable oSTTable = null;
            DataTable oFAllTable;
            string lsRelId = string.Empty;
            string lsParentEntityId = string.Empty;
            string lsParentFieldId = string.Empty;
            int iChildCount = 0;
            DataRow[] aRows;
            DataRow[] aRows1;
            var loSQLCommand = new CPassThroughQuery();
            poPersistCtx.BeginTrans();
            loSQLCommand.SQL = " SELECT FieldListID,ReferencedEntityTypeCode,tblFieldList.EntityID AS EntityID,tblFieldList.SchemaName ,IsPrimaryKey FROM tblFieldList WHERE tblFieldList.EntityID = " + poArguments.EntityID.ToString();
            oFAllTable = poPersistCtx.Execute(loSQLCommand);
            // aRows holds the entity's key field and is used as the child side of every parent
            // relationship below.
            aRows = oFAllTable.Select(" IsPrimaryKey = 1");
            // Relationship with its Object if its not data entity or member
            if (((poArguments.AssociatedEntityLinkMask & (int)eAssociatedEntityLinkType.aelPCRelationship) == (int)eAssociatedEntityLinkType.aelPCRelationship)) {
                // Get the parent fields
                // Parent ETC
                loSQLCommand.SQL = " SELECT tblFieldList.FieldListID  " + " FROM tblEntity AS tblEntityBase0  " + " INNER JOIN tblFieldList ON  (tblFieldList.EntityID = tblEntityBase0.EntityID AND tblEntityBase0.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ") WHERE tblEntityBase0.IsVirtual = 0 " + " AND tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("ParentDataEntityTypeCode", false, 255);
                // lsParentFieldId holds the FieldListID of the document's ParentDataEntityTypeCode
                // field and lsParentEntityId that of ParentDataEntityObjectID; both default to "0"
                // when missing.
                lsParentFieldId = poPersistCtx.ExecuteScalar(loSQLCommand, (0).ToString());
                // Parent EOID
                loSQLCommand.SQL = " SELECT tblFieldList.FieldListID  " + " FROM tblEntity AS tblEntityBase0  " + " INNER JOIN tblFieldList ON  (tblFieldList.EntityID = tblEntityBase0.EntityID AND tblEntityBase0.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ") WHERE tblEntityBase0.IsVirtual = 0 " + " AND tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("ParentDataEntityObjectID", false, 255);
                lsParentEntityId = poPersistCtx.ExecuteScalar(loSQLCommand, (0).ToString());
                // Lists key fields of non-virtual doc type and draft entities; IsPrimaryKey = -1
                // matches fields whose flag is stored as -1, the form true takes in these queries.
                loSQLCommand.SQL = " SELECT tblFieldList.*, tblEntityBase0.EntityType,tblEntityBase0.EntityTypeCode,tblEntityBase0.EntityName AS EntityTypeCodeName,tblEntityBase0.EntityID AS BaseEntityID,tblEntityBase0.CollectionName " + " FROM tblEntity AS tblEntityBase0  " + " INNER JOIN tblFieldList ON  (tblFieldList.EntityID = tblEntityBase0.EntityID AND tblFieldList.IsPrimaryKey = -1) " + " WHERE tblEntityBase0.IsVirtual = 0 AND (tblEntityBase0.EntityType = " + ((int)EntityTypeEnum.etDocType).ToString() + " OR tblEntityBase0.EntityType = " + ((int)EntityTypeEnum.etDraftEntity).ToString() + ")";
                oSTTable = poPersistCtx.Execute(loSQLCommand);
                if ((oSTTable.Rows.Count > 0)) {
                    iChildCount = 1;
                    foreach (DataRow dr in oSTTable.Rows) {
                        // The base document entity gets the name Document_Parent_..., while each
                        // other doc type uses its own EntityTypeCodeName as prefix.
                        if (System.Convert.ToInt32(dr["EntityTypeCode"]) == (int)EntityTypeCodeEnum.etcDocument) {
                            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, "Document_Parent_" + poArguments.EntityTypeCodeName, "Associated Document " + poArguments.EntityTypeCodeName, System.Convert.ToInt32(dr["EntityID"]), System.Convert.ToInt32(lsParentEntityId), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                        }

                        else {
                            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, System.Convert.ToString(dr["EntityTypeCodeName"]) + "_document_Parent_" + poArguments.EntityTypeCodeName, "Associated " + System.Convert.ToString(dr["EntityTypeCodeName"]) + " " + poArguments.EntityTypeCodeName, System.Convert.ToInt32(dr["EntityID"]), System.Convert.ToInt32(lsParentEntityId), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                        }

                        // Published documents match when ParentDataEntityTypeCode equals this
                        // entity's code.
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(lsParentFieldId), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
                        if (System.Convert.ToInt32(dr["EntityTypeCode"]) == (int)EntityTypeCodeEnum.etcDocument) {
                            // Each doc type also gets a draft relationship on the negated entity
                            // ID, built by prefixing "-" to the ID text, and the condition below
                            // uses the negated type code. Example: doc type entity 30 and data
                            // entity code 210 give a draft relationship from entity -30 with
                            // ParentDataEntityTypeCode = -210.
                            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, "Draft_Parent_" + poArguments.EntityTypeCodeName, "Associated Draft " + poArguments.EntityTypeCodeName, System.Convert.ToInt32("-" + System.Convert.ToString(dr["EntityID"])), System.Convert.ToInt32(lsParentEntityId), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                        }
                        else {
                            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, System.Convert.ToString(dr["EntityTypeCodeName"]) + "_draft_document_Parent_" + poArguments.EntityTypeCodeName, "Associated " + System.Convert.ToString(dr["EntityTypeCodeName"]) + " Draft " + poArguments.EntityTypeCodeName, System.Convert.ToInt32("-" + System.Convert.ToString(dr["EntityID"])), System.Convert.ToInt32(lsParentEntityId), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                        }

                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(lsParentFieldId), ConditionOperatorEnum.dcoEqualto, System.Convert.ToInt32("-" + poArguments.EntityTypeCode.ToString()));
                    }
                }
            }

            // Relationship with Security Label
            if (poArguments.IsSecure) {
                // The security-label relationship uses the field referencing the label's type
                // code, as in the doc type version.
                loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcSecurityLabel).ToString() + " AND tblEntity.IsVirtual = 0)";
                oSTTable = poPersistCtx.Execute(loSQLCommand);
                if ((oSTTable != null) && (oSTTable.Rows.Count > 0)) {
                    iChildCount = 1;
                    aRows = oFAllTable.Select(" ReferencedEntityTypeCode = " + System.Convert.ToString(oSTTable.Rows[0]["EntityTypeCode"]));
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "securitylabel_" + poArguments.CollectionName, "Security Label (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oSTTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oSTTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, iChildCount);
                }
            }

            // Relationship with Record Series
            {
                // Record series is attempted for every data entity; the null and empty checks skip
                // it when no record-series entity exists.
                loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcRecordSeries).ToString() + " AND tblEntity.IsVirtual = 0)";
                oSTTable = poPersistCtx.Execute(loSQLCommand);
                if ((oSTTable != null) && (oSTTable.Rows.Count > 0)) {
                    iChildCount = 1;
                    aRows = oFAllTable.Select(" ReferencedEntityTypeCode = " + System.Convert.ToString(oSTTable.Rows[0]["EntityTypeCode"]));
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "recordseries_" + poArguments.CollectionName, "Record Series (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oSTTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oSTTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, iChildCount);
                }
            }

            if (poArguments.IsAudited) {
                // Relationship with Audit Trail
                iChildCount = (int)PolicySpecifierObjectEnum.etcNone;
                loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcAuditTrail).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityTypeCode", false, 255);
                oSTTable = poPersistCtx.Execute(loSQLCommand);
                DataRow[] oRows = oSTTable.Select("SchemaName = 'EntityObjectID'");
                // The audit relationship passes the entity ID taken from the key row, which for
                // this table equals poArguments.EntityID.
                aRows = oFAllTable.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_AuditEvents", "Audit Events (" + poArguments.EntityTypeCodeName + ")", System.Convert.ToInt32(oRows[0]["EntityID"]), System.Convert.ToInt32(oRows[0]["FieldListID"]), System.Convert.ToInt32(aRows[0]["EntityID"]), System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount).ToString();
                oRows = oSTTable.Select("SchemaName = 'EntityTypeCode'");
                // The condition limits the audit join to events recorded under this entity's type
                // code.
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(oRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
            }

            if (poArguments.IsSecure) {
                // Relationship with User
                loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcAuditUser).ToString() + " AND tblEntity.IsVirtual = 0)";
                oSTTable = poPersistCtx.Execute(loSQLCommand);
                if ((oSTTable != null)) {
                    iChildCount = (int)PolicySpecifierObjectEnum.etcShareAndDocVirtFolder;
                    if ((oSTTable.Rows.Count > 0)) {
                        aRows = oFAllTable.Select("SchemaName = 'CreatorID'");
                        modDBSchemaHelper.AddRelationship(poPersistCtx, "user_creator_" + poArguments.CollectionName, "Creator (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oSTTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oSTTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
                        aRows = oFAllTable.Select("SchemaName = 'ModifiedByUserID'");
                        modDBSchemaHelper.AddRelationship(poPersistCtx, "user_modifiedby_" + poArguments.CollectionName, "Last Modified By User (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oSTTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oSTTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
                    }
                }

                // Relationship with Owner
                loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcUser).ToString() + " AND tblEntity.IsVirtual = 0)";
                oSTTable = poPersistCtx.Execute(loSQLCommand);
                if ((oSTTable != null)) {
                    iChildCount = (int)PolicySpecifierObjectEnum.etcShareAndDocVirtFolder;
                    if ((oSTTable.Rows.Count > 0)) {
                        aRows = oFAllTable.Select("SchemaName = 'OwnerID'");
                        modDBSchemaHelper.AddRelationship(poPersistCtx, "user_owner_" + poArguments.CollectionName, "Owner (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oSTTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oSTTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
                        loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcVirtualAttribute).ToString() + " AND tblEntity.IsVirtual = 0)";
                        oFIDTable = poPersistCtx.Execute(loSQLCommand);
                        if ((oFIDTable.Rows.Count > 0)) {
                            aRows = oFIDTable.Select("SchemaName = 'EntityObjectID'");
                            // Unlike the doc type version, the share condition here uses the
                            // entity's own type code, not the document base code.
                            aRows1 = oFAllTable.Select("IsPrimaryKey = 1");
                            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_users", "Shared " + poArguments.EntityTypeCodeName + " (Users)", System.Convert.ToInt32(aRows[0]["EntityID"]), System.Convert.ToInt32(aRows[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows1[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                            aRows = oFIDTable.Select("SchemaName = 'BaseEntityTypeCode'");
                            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
                            aRows = oFIDTable.Select("SchemaName = 'PrincipalID'");
                            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, "user_share_" + poArguments.CollectionName, "User (Shared " + poArguments.CollectionName + ")", System.Convert.ToInt32(aRows[0]["EntityID"]), System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oSTTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oSTTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                            aRows = oFIDTable.Select("SchemaName = 'PrincipalType'");
                            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)ACEPrincipalTypeEnum.aceUser);
                        }
                    }
                }

                // Relationship with Group
                loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcGroup).ToString() + " AND tblEntity.IsVirtual = 0)";
                oSTTable = poPersistCtx.Execute(loSQLCommand);
                if ((oSTTable != null)) {
                    iChildCount = (int)PolicySpecifierObjectEnum.etcShareAndDocVirtFolder;
                    if ((oSTTable.Rows.Count > 0)) {
                        aRows = oFAllTable.Select("SchemaName = 'OwningGroupID'");
                        // Data entities also get an owning-group relationship through
                        // OwningGroupID.
                        modDBSchemaHelper.AddRelationship(poPersistCtx, "group_owner_" + poArguments.CollectionName, "Owning Group (" + poArguments.CollectionName + ")", poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oSTTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oSTTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount);
                        loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcVirtualAttribute).ToString() + " AND tblEntity.IsVirtual = 0)";
                        oFIDTable = poPersistCtx.Execute(loSQLCommand);
                        if ((oFIDTable.Rows.Count > 0)) {
                            aRows = oFIDTable.Select("SchemaName = 'EntityObjectID'");
                            aRows1 = oFAllTable.Select("IsPrimaryKey = 1");
                            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_groups", "Shared " + poArguments.EntityTypeCodeName + " (Groups)", System.Convert.ToInt32(aRows[0]["EntityID"]), System.Convert.ToInt32(aRows[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows1[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                            aRows = oFIDTable.Select("SchemaName = 'BaseEntityTypeCode'");
                            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
                            aRows = oFIDTable.Select("SchemaName = 'PrincipalID'");
                            lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, "group_share_" + poArguments.CollectionName, "Group (Shared " + poArguments.CollectionName + ")", System.Convert.ToInt32(aRows[0]["EntityID"]), System.Convert.ToInt32(aRows[0]["FieldListID"]), System.Convert.ToInt32(oSTTable.Rows[0]["EntityID"]), System.Convert.ToInt32(oSTTable.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, iChildCount).ToString();
                            aRows = oFIDTable.Select("SchemaName = 'PrincipalType'");
                            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(aRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)ACEPrincipalTypeEnum.aceGroup);
                        }
                    }
                }
            }

            // Relationship with Link 
            iChildCount = (int)PolicySpecifierObjectEnum.etcNone;
            // Link relationships filter LinkToBaseETC and LinkFromBaseETC on this entity's type
            // code.
            loSQLCommand.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM " + " tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcEntityLink).ToString() + " AND tblEntity.IsVirtual = 0)";
            oSTTable = poPersistCtx.Execute(loSQLCommand);
            if ((oSTTable != null)) {
                aRows = oFAllTable.Select("IsPrimaryKey = 1");
                if ((oSTTable.Rows.Count > 0)) {
                    DataRow[] oRows = oSTTable.Select("SchemaName = 'LinkToEntityObjectID'");
                    lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_to_links", "Link To " + poArguments.CollectionName, System.Convert.ToInt32(oRows[0]["EntityID"]), System.Convert.ToInt32(oRows[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount).ToString();
                    oRows = oSTTable.Select("SchemaName = 'LinkToBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(oRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
                    oRows = oSTTable.Select("SchemaName = 'LinkFromEntityObjectID'");
                    lsRelId = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_from_links", "Link From " + poArguments.CollectionName, System.Convert.ToInt32(oRows[0]["EntityID"]), System.Convert.ToInt32(oRows[0]["FieldListID"]), poArguments.EntityID, System.Convert.ToInt32(aRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, iChildCount).ToString();
                    oRows = oSTTable.Select("SchemaName = 'LinkFromBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, System.Convert.ToInt32(lsRelId), System.Convert.ToInt32(oRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
                }
            }

            poPersistCtx.EndTrans(TransactionEnum.ttApply);
            return true;
        }

        /// <summary>
        /// Copies every field definition of the base document entity into tblFieldList for
        /// poArguments.EntityID, marking each copy virtual and placing it at position 0, in one
        /// transaction. Nullable columns are written as NULL when empty, numbers go through
        /// DBNumber, text through DBStringW and flags through DBBool. AttributeOf is remapped to
        /// the copy of the referenced field inside the target entity; it always returns true.
        /// </summary>
        private bool MapDocumentFields(IPersistContext poPersistCtx, CLoadEntityInfo poArguments) {
            var loSB = new StringBuilder();
            var loSQLCommand = new CPassThroughQuery();
            poPersistCtx.BeginTrans();
            loSQLCommand.SQL = " SELECT * FROM tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ")";
            DataTable oTable = poPersistCtx.Execute(loSQLCommand);
            // Rows is read without a null check, so Execute must return a table; an empty result
            // copies nothing but still commits.
            if (oTable.Rows.Count > 0) {
                foreach (DataRow dr in oTable.Rows) {
                    loSB = new StringBuilder("INSERT INTO tblFieldList (EntityID,SchemaName,FieldName,FieldDataType,FieldPosition,HasListData,AllowNull,DefaultTextValue,DefaultDblValue,DefaultBoolValue,[MinValue],[MaxValue],FieldSize,UniqueValues,AutoGenerate,Template,LastGeneratedValue,StepValue,AllowEditAutoGen,AutoGenerateConst,AllowMultipleSelection,IsRecommended,IsHidden,IsValidForQuery,DisplayMask,PublishState,ReferencedEntityTypeCode,AttributeOf,IsPrimaryNameField,IsPrimaryKey,IsReadOnly,IsCustomField,IsFTSEnabled,IsVirtual) VALUES (");
                    // FieldDataType, HasListData and AllowNull are copied as raw text, and
                    // FieldPosition is the literal 0.
                    loSB.Append(poArguments.EntityID.ToString() + "," + poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["SchemaName"]), false, 255) + "," + poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["FieldName"]), false, 255) + "," + System.Convert.ToString(dr["FieldDataType"]) + ",0," + System.Convert.ToString(dr["HasListData"]) + "," + System.Convert.ToString(dr["AllowNull"]) + ",");
                    if (System.Convert.IsDBNull(dr["DefaultTextValue"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["DefaultTextValue"]), false, 255) + ",");
                    }

                    if (System.Convert.IsDBNull(dr["DefaultDblValue"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(poPersistCtx.Adaptor().DBNumber(System.Convert.ToString(dr["DefaultDblValue"])) + ",");
                    }

                    // DefaultBoolValue and the other boolean columns go through Convert.ToBoolean,
                    // which throws for DBNull, so they must be non-null in the source rows.
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["DefaultBoolValue"])) + ",");
                    if (System.Convert.IsDBNull(dr["MinValue"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(poPersistCtx.Adaptor().DBNumber(System.Convert.ToString(dr["MinValue"])) + ",");
                    }

                    if (System.Convert.IsDBNull(dr["MaxValue"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(poPersistCtx.Adaptor().DBNumber(System.Convert.ToString(dr["MaxValue"])) + ",");
                    }

                    if (System.Convert.IsDBNull(dr["FieldSize"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(poPersistCtx.Adaptor().DBNumber(System.Convert.ToString(dr["FieldSize"])) + ",");
                    }

                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["UniqueValues"])) + "," + poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["AutoGenerate"])) + ",");
                    if (System.Convert.IsDBNull(dr["Template"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["Template"]), false, 255) + ",");
                    }

                    if (System.Convert.IsDBNull(dr["LastGeneratedValue"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(poPersistCtx.Adaptor().DBStringW(System.Convert.ToString(dr["LastGeneratedValue"]), false, 255) + ",");
                    }

                    if (System.Convert.IsDBNull(dr["StepValue"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(poPersistCtx.Adaptor().DBNumber(System.Convert.ToString(dr["StepValue"])) + ",");
                    }

                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["AllowEditAutoGen"])) + ",");
                    if (System.Convert.IsDBNull(dr["AutoGenerateConst"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(poPersistCtx.Adaptor().DBNumber(System.Convert.ToString(dr["AutoGenerateConst"])) + ",");
                    }

                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["AllowMultipleSelection"])) + "," + poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsRecommended"])) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsHidden"])) + "," + poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsValidForQuery"])) + ",");
                    if (System.Convert.IsDBNull(dr["DisplayMask"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(System.Convert.ToString(dr["DisplayMask"]) + ",");
                    }

                    if (System.Convert.IsDBNull(dr["PublishState"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(System.Convert.ToString(dr["PublishState"]) + ",");
                    }

                    if (System.Convert.IsDBNull(dr["ReferencedEntityTypeCode"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        loSB.Append(System.Convert.ToString(dr["ReferencedEntityTypeCode"]) + ",");
                    }

                    if (System.Convert.IsDBNull(dr["AttributeOf"])) {
                        loSB.Append("NULL,");
                    }
                    else {
                        // Looks up the SchemaName of the field that AttributeOf points to, then
                        // the field with that SchemaName already in the target entity; if it has
                        // not been copied yet in this loop the default "NULL" is written, so the
                        // remap depends on row order.
                        loSQLCommand.SQL = " SELECT FieldListID FROM tblFieldList WHERE SchemaName IN (SELECT tblFieldList.SchemaName FROM tblFieldList INNER JOIN tblFieldList AS AFL ON tblFieldList.FieldListID = AFL.AttributeOf WHERE  AFL.AttributeOf = " + System.Convert.ToString(dr["AttributeOf"]) + ") AND EntityID = " + poArguments.EntityID.ToString();
                        loSB.Append(poPersistCtx.ExecuteScalar(loSQLCommand, "NULL") + ",");
                    }

                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsPrimaryNameField"])) + "," + poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsPrimaryKey"])) + ",");
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsReadonly"])) + "," + poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsCustomField"])) + ",");
                    // The final value sets IsVirtual to true for every copied field.
                    loSB.Append(poPersistCtx.Adaptor().DBBool(System.Convert.ToBoolean(dr["IsFTSEnabled"])) + "," + poPersistCtx.Adaptor().DBBool(true));
                    loSB.Append(")");
                    loSQLCommand.SQL = loSB.ToString();
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }
            }

            bool lReturn = true;
            poPersistCtx.EndTrans(TransactionEnum.ttApply);
            return lReturn;
        }

        /// <summary>
        /// Builds a CREATE TABLE statement from the argument's field list and runs it in a
        /// transaction, then adds an index named idx_&lt;FieldName&gt; for each field flagged
        /// dmsIndexed. Column names pass through Box, while constraint and index names use the raw
        /// name. Example: a dftText field Title of length 100 with dmsNOTNULL gives Box(Title)
        /// followed by VARCHAR(100) and NOT NULL. It always returns true; failures propagate as
        /// exceptions.
        /// </summary>
        private bool CreateTable(IPersistContext poPersistCtx, CCreateTableArgs poArguments) {
            string lsDelimiter = string.Empty;
            var loSB = new StringBuilder();
            loSB.Append(" CREATE TABLE " + poArguments.TableName);
            // With FieldCount 0 no parenthesised list is written and the statement is just CREATE
            // TABLE with the name.
            if ((poArguments.FieldCount > 0)) {
                loSB.Append("(");
                lsDelimiter = string.Empty;
                for (int I = 0, loopTo = poArguments.FieldCount - 1; I <= loopTo; I++) {
                    loSB.Append(lsDelimiter + poPersistCtx.Adaptor().Box(poArguments.FieldName(I)));
                    if (poArguments.FieldType(I) == DBMainFieldTypeEnum.dftAutoNumber) {
                        loSB.Append(" AUTOINCREMENT ");
                    }
                    else if (poArguments.FieldType(I) == DBMainFieldTypeEnum.dftMemo) {
                        loSB.Append(" MEMO ");
                    }
                    else if (poArguments.FieldType(I) == DBMainFieldTypeEnum.dftText) {
                        // Length -1 selects TEXT; any other length, including 0, becomes
                        // VARCHAR(length).
                        if (poArguments.FieldLength(I) == -1) {
                            loSB.Append(" TEXT ");
                        }
                        else {
                            loSB.Append(" VARCHAR(" + poArguments.FieldLength(I).ToString() + ") ");
                        }
                    }
                    else if (poArguments.FieldType(I) == DBMainFieldTypeEnum.dftInteger) {
                        loSB.Append(" INTEGER ");
                    }
                    else if (poArguments.FieldType(I) == DBMainFieldTypeEnum.dftCurrency) {
                        loSB.Append(" MONEY ");
                    }
                    else if (poArguments.FieldType(I) == DBMainFieldTypeEnum.dftDouble) {
                        loSB.Append(" DOUBLE ");
                    }
                    else if (poArguments.FieldType(I) == DBMainFieldTypeEnum.dftTime || poArguments.FieldType(I) == DBMainFieldTypeEnum.dftDate || poArguments.FieldType(I) == DBMainFieldTypeEnum.dftDateTime) {
                        loSB.Append(" DATETIME ");
                    }
                    else if (poArguments.FieldType(I) == DBMainFieldTypeEnum.dftYesNo) {
                        loSB.Append(" BIT ");
                    }

                    if ((poArguments.FieldAttributes(I) & (int)eFieldAttribute.dmsNOTNULL) == (int)eFieldAttribute.dmsNOTNULL) {
                        loSB.Append(" NOT NULL ");
                    }

                    if ((poArguments.FieldAttributes(I) & (int)eFieldAttribute.dmsPrimaryKey) == (int)eFieldAttribute.dmsPrimaryKey) {
                        loSB.Append(" CONSTRAINT idx_" + poArguments.FieldName(I) + " PRIMARY KEY ");
                    }

                    // The comma is set after the first column so it precedes every later one.
                    lsDelimiter = ",";
                }

                loSB.Append(") ");
            }

            var loSQLCommand = new CPassThroughQuery();
            // The transaction opens only after the text is built, so nothing is begun if building
            // throws.
            poPersistCtx.BeginTrans();
            loSQLCommand.SQL = loSB.ToString();
            poPersistCtx.ExecuteNonQuery(loSQLCommand);
            // Indexes are created after the table, in field order, inside the same transaction.
            for (int I = 0, loopTo1 = poArguments.FieldCount - 1; I <= loopTo1; I++) {
                if ((poArguments.FieldAttributes(I) & (int)eFieldAttribute.dmsIndexed) == (int)eFieldAttribute.dmsIndexed) {
                    loSB = new StringBuilder(" CREATE INDEX idx_" + poArguments.FieldName(I) + " ON " + poArguments.TableName + "(" + poArguments.FieldName(I) + ")");
                    loSQLCommand.SQL = loSB.ToString();
                    poPersistCtx.ExecuteNonQuery(loSQLCommand);
                }
            }

            bool lReturn = true;
            poPersistCtx.EndTrans(TransactionEnum.ttApply);
            return lReturn;
        }

        /// <summary>
        /// Proposes the next entity ID as the current maximum plus one; when ExecuteScalar falls
        /// back to its default "0" the result is 1. The value is not reserved, so a caller must
        /// insert its row before asking again, as MapVirtualDocTypeEntities does; negative draft
        /// IDs never raise the maximum while a positive ID exists. Example: maximum 120 gives 121.
        /// </summary>
        private bool GetNewEntityID(IPersistContext poPersistCtx, CGetEntityIDArgs poArguments) {
            var loSQLCommand = new CPassThroughQuery();
            loSQLCommand.SQL = " SELECT MAX(EntityID) FROM tblEntity";
            poArguments.EntityID = System.Convert.ToInt32(poPersistCtx.ExecuteScalar(loSQLCommand, (0).ToString()));
            poArguments.EntityID++;
            return true;
        }

        /// <summary>
        /// Proposes the next entity type code for an entity type. It takes the largest tblEntity
        /// code of that type at or above etcDataEntity, then the largest value registered in
        /// tblStringData for EntityTypeCodeEnum in the type's range. It keeps the larger and adds
        /// one; when both are 0 it starts at the range's first code instead. Example: tblEntity
        /// maximum 215 and tblStringData maximum 220 give 221. The value is not reserved.
        /// </summary>
        private bool GetNewEntityTypeCode(IPersistContext poPersistCtx, CEntityTypeArgs poArguments) {
            int lMaxVal;
            var loSQLCommand = new CPassThroughQuery();
            loSQLCommand.SQL = " SELECT MAX(EntityTypeCode) FROM tblEntity" + " WHERE EntityType = " + System.Convert.ToString((int)poArguments.EntityType) + " AND EntityTypeCode >= " + System.Convert.ToString((int)EntityTypeCodeEnum.etcDataEntity);
            poArguments.EntityTypeCode = System.Convert.ToInt32(poPersistCtx.ExecuteScalar(loSQLCommand, "0"));
            // The tblStringData range for data entities runs from etcDataEntity up to but
            // excluding etcDocType; for doc types it is etcDocType and above.
            if (((int)poArguments.EntityType == (int)EntityTypeEnum.etDataEntity)) {
                loSQLCommand.SQL = " SELECT MAX(DataValue) FROM tblStringData" + " WHERE EnumTypeName = 'EntityTypeCodeEnum' AND " + " DataValue >= " + System.Convert.ToString((int)EntityTypeCodeEnum.etcDataEntity) + " AND DataValue < " + System.Convert.ToString((int)EntityTypeCodeEnum.etcDocType);
            }
            else if (poArguments.EntityType == EntityTypeEnum.etDocTypeEntity) {
                loSQLCommand.SQL = " SELECT MAX(DataValue) FROM tblStringData" + " WHERE EnumTypeName = 'EntityTypeCodeEnum' AND " + " DataValue >= " + System.Convert.ToString((int)EntityTypeCodeEnum.etcDocType);
            }

            // For any other entity type neither branch above changes the SQL, so the tblEntity
            // query runs again and lMaxVal equals the code already read.
            lMaxVal = System.Convert.ToInt32(poPersistCtx.ExecuteScalar(loSQLCommand, "0"));
            if ((poArguments.EntityTypeCode < lMaxVal)) {
                poArguments.EntityTypeCode = lMaxVal;
            }

            // A result of 0 means no code exists yet; the first code is then the range start
            // itself rather than start plus one, and any other entity type keeps 0.
            if ((poArguments.EntityTypeCode == 0)) {
                if (((int)poArguments.EntityType == (int)EntityTypeEnum.etDataEntity)) {
                    poArguments.EntityTypeCode = (int)EntityTypeCodeEnum.etcDataEntity;
                }
                else if (poArguments.EntityType == EntityTypeEnum.etDocTypeEntity) {
                    poArguments.EntityTypeCode = (int)EntityTypeCodeEnum.etcDocType;
                }
            }
            else {
                poArguments.EntityTypeCode++;
            }

            return true;
        }

        /// <summary>
        /// Checks a document in, inside one transaction. With CreateNewVersion, the document's
        /// current version rows (FileMajorVersion -1) other than CurrentVersionID are stamped with
        /// the version numbers the document had before this check-in, and their extracted text is
        /// cleared. The document row is then set to published and unlocked, modified by the user
        /// audit ID at LastCheckedInDate. Returns true when the document UPDATE touched a row.
        /// </summary>
        private bool CheckInDocument(IPersistContext poPersistCtx, CCheckinDocumentArgs poArguments) {
            int iMajorVersion = 0;
            int iMinorVersion = 0;
            poPersistCtx.BeginTrans();
            var loSQLCommand = new CPassThroughQuery();
            if (poArguments.CreateNewVersion) {
                loSQLCommand.SQL = " SELECT MajorVersion FROM tblDocument WHERE DocumentID = " + poArguments.DocumentID.ToString();
                // Both numbers are read before the increment below, so the stamped rows keep the
                // old version. Example: a document at 2.3 stamps them 2.3 and becomes 3.0, or 2.4
                // when IncrementMinorVersion is set.
                iMajorVersion = System.Convert.ToInt32(poPersistCtx.ExecuteScalar(loSQLCommand, "0"));
                loSQLCommand.SQL = " SELECT MinorVersion FROM tblDocument WHERE DocumentID = " + poArguments.DocumentID.ToString();
                iMinorVersion = System.Convert.ToInt32(poPersistCtx.ExecuteScalar(loSQLCommand, "0"));
                // FileID <> CurrentVersionID leaves the row for CurrentVersionID at
                // FileMajorVersion -1, the marker the other methods treat as the current version.
                loSQLCommand.SQL = " UPDATE tblDocVersions SET " + " ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " " + " ,DocumentText = NULL " + " ,DocLastExtractedDate = NULL " + " ,DocTextExtracted = " + poPersistCtx.Adaptor().DBBool(false) + "" + " ,FileMajorVersion = " + iMajorVersion.ToString() + "" + " ,FileMinorVersion = " + iMinorVersion.ToString() + "" + " WHERE FileMajorVersion = -1 AND DocumentID = " + poArguments.DocumentID.ToString() + " AND FileID <> " + poArguments.CurrentVersionID.ToString();
                poPersistCtx.ExecuteNonQuery(loSQLCommand);
            }

            // CheckedOutFileName is written through DBStringW with an empty string, whereas
            // CheckOutDocument writes NULL.
            loSQLCommand.SQL = " UPDATE tblDocument SET " + " ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(poArguments.LastCheckedInDate) + "" + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString() + "" + ",DocState = " + ((int)BaseObjectStateEnum.bsPublished).ToString() + "" + ",[CheckedOutFileName] = " + poPersistCtx.Adaptor().DBStringW("", false, 255) + "" + ",LockHolderUserID = NULL ";
            if (poArguments.CreateNewVersion) {
                // A major increment resets MinorVersion to 0; without CreateNewVersion neither
                // counter changes.
                if (!poArguments.IncrementMinorVersion) {
                    loSQLCommand.SQL = loSQLCommand.SQL + ",MajorVersion = MajorVersion + 1 ";
                    loSQLCommand.SQL = loSQLCommand.SQL + ",MinorVersion = 0";
                }
                else {
                    loSQLCommand.SQL = loSQLCommand.SQL + ",MinorVersion = MinorVersion + 1 ";
                }
            }

            loSQLCommand.SQL = loSQLCommand.SQL + " WHERE DocumentID = " + poArguments.DocumentID.ToString();
            // EndTrans(ttApply) runs even when no row was updated; the caller learns of that only
            // from the false result.
            bool lReturn = poPersistCtx.ExecuteNonQuery(loSQLCommand) != 0;
            poPersistCtx.EndTrans(TransactionEnum.ttApply);
            return lReturn;
        }

        /// <summary>
        /// Marks a document checked out by the context's UserID in a single UPDATE without a
        /// transaction. LockedOn and ModifiedDate both get the argument's LockedOn, and
        /// CheckedOutFileName is cleared. The WHERE clause tests only DocumentID, so an existing
        /// lock is overwritten rather than refused. Returns true when a row was updated.
        /// </summary>
        private bool CheckOutDocument(IPersistContext poPersistCtx, CCheckoutDocumentArgs poArguments) {
            var loSQLCommand = new CPassThroughQuery();
            loSQLCommand.SQL = " UPDATE tblDocument SET" + " DocState = " + ((int)BaseObjectStateEnum.bsCheckOut).ToString() + "" + ",[CheckedOutFileName] = NULL" + ",LockHolderUserID = " + poPersistCtx.UserID.ToString() + "" + ",LockedOn =" + poPersistCtx.Adaptor().DBDateTime(poArguments.LockedOn) + "" + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(poArguments.LockedOn) + " WHERE DocumentID = " + poArguments.DocumentID.ToString();
            return poPersistCtx.ExecuteNonQuery(loSQLCommand) != 0;
        }
    }
}
