/*
 * Maps numeric stored-procedure IDs onto MySQL routines that build SQL text by concatenation and
 * run it through the IPersistContext passed to each call. ExecuteStoredProcedure casts the ID to
 * StoredProceduresEnum and casts the untyped IArguments to the class each routine expects. It then
 * turns bool results into -1 or 0, while int results pass through unchanged. The class keeps no
 * state, and routines that must act as a unit bracket their statements with BeginTrans and
 * EndTrans. Several routines return data by writing into the argument object. The document
 * routines move rows between published and draft form by flipping the sign of IDs and type codes.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of contexts; everything a routine needs
    /// comes in through its context and argument parameters.
    /// </summary>
    internal class CMySQLSPManager
    {

        /// <summary>
        /// Entry point for every routine below. The argument object must be of the exact class that
        /// the chosen case casts to, or the cast throws InvalidCastException before any SQL runs.
        /// Bool routines report true as -1 and false as 0. DeleteInactiveUsers,
        /// InsertEntityPrivileges, the two full-text routines and UpdatePrimaryNameData return
        /// their own int unchanged, so for those a success can read as 1 or as a row count rather
        /// than -1.
        /// </summary>
        public int ExecuteStoredProcedure(IPersistContext poPersistCtx, int plStoredProcedureID, object poSender, IArguments poArguments )
        {
            // Starts at 0, which is what the caller gets back from the default case if RaiseError
            // returns instead of throwing.
            int execProcedure = 0;
            // Casting an int to an enum never fails in C#, so an ID with no matching member is not
            // rejected here; it falls through to the default case.
            StoredProceduresEnum storedProcedure = (StoredProceduresEnum)plStoredProcedureID;
            switch (storedProcedure)
            {
                case StoredProceduresEnum.spFieldListView:
                    // FieldListView only builds SQL into the argument object and always reports
                    // true, so this case yields -1 whenever the cast succeeds.
                    execProcedure = FieldListView(poPersistCtx, (CFieldListViewArgs)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spDeleteInactiveUsers:
                    // Passes ExecuteNonQuery's result straight through, so 0 here means no session
                    // row matched, not that the call failed.
                    execProcedure = DeleteInactiveUsers(poPersistCtx, (CDeleteInactiveUserArg)poArguments);
                    break;

                case StoredProceduresEnum.spCheckoutDocument:
                    // CheckOutDocument reports true only when its UPDATE touched at least one row,
                    // so an unknown DocumentID comes back as 0.
                    execProcedure = CheckOutDocument(poPersistCtx, (CCheckoutDocumentArgs)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spUpdateDocVersionInfo:
                    // Check-in is reached through the version-info ID; the routine updates both
                    // tblDocVersions and tblDocument.
                    execProcedure = CheckInDocument(poPersistCtx, (CCheckinDocumentArgs)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spGetNewEntityTypeCode:
                    // The computed code is written into the CEntityTypeArgs object; the -1 only
                    // signals that the routine finished.
                    execProcedure = GetNewEntityTypeCode(poPersistCtx, (CEntityTypeArgs)poArguments) ? -1 : 0;
                    break;
                case StoredProceduresEnum.spGetNewEntityID:
                    // As in the type-code case, the new ID comes back through
                    // CGetEntityIDArgs.EntityID rather than through this return value.
                    execProcedure = GetNewEntityID(poPersistCtx, (CGetEntityIDArgs)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spCreateTable:
                    // CreateTable has no catch, so any exception from the context reaches the
                    // caller instead of becoming 0.
                    execProcedure = CreateTable(poPersistCtx, (CCreateTableArgs)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spMapDocFields:
                    // This case and the next three all take CLoadEntityInfo; each routine reads a
                    // different subset of its properties.
                    execProcedure = MapDocumentFields(poPersistCtx, (CLoadEntityInfo)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spMapVirtualDraftEntities:
                    // MapVirtualDraftEntities runs its inserts without opening a transaction of
                    // its own.
                    execProcedure = MapVirtualDraftEntities(poPersistCtx, (CLoadEntityInfo)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spMapVirtualDocTypeEntities:
                    execProcedure = MapVirtualDocTypeEntities(poPersistCtx, (CLoadEntityInfo)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spPublishDocTypeSystemRelationship:
                    // Both Publish...SystemRelationship routines register relationships through
                    // modDBSchemaHelper inside their own transaction and report true when they
                    // finish.
                    execProcedure = PublishDocTypeSystemRelationship(poPersistCtx, (CLoadEntityInfo)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spPublishDataEntitySystemRelationship:
                    execProcedure = PublishDataEntitySystemRelationship(poPersistCtx, (CLoadEntityInfo)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spFindAndReplaceValue:
                    // FindAndReplaceAttributeValue always reports true once its UPDATE has run.
                    execProcedure = FindAndReplaceAttributeValue(poPersistCtx, (CUpdatePicklistArg)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spDropTable:
                    // DropTable, DropField, DropIndex and CreateIndex catch every exception and
                    // report it as false, so 0 from these cases can stand for any database error.
                    execProcedure = DropTable(poPersistCtx, (CTableInfoArg)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spDropField:
                    execProcedure = DropField(poPersistCtx, (CFieldInfoArg)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spDropIndex:
                    execProcedure = DropIndex(poPersistCtx, (CEntityIndexArg)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spCreateIndex:
                    // CreateIndex also returns false, with no SQL run, when its flag text cannot
                    // be parsed.
                    execProcedure = CreateIndex(poPersistCtx, (CEntityIndexArg)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spCreateField:
                    // CreateField and AlterField also catch everything, so a failure in a second
                    // statement still comes back as 0.
                    execProcedure = CreateField(poPersistCtx, (CFieldInfoArg)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spTableExist:
                    // TableExist follows the same -1/0 rule, so -1 means the table was found and 0
                    // means it is absent or the lookup failed.
                    execProcedure = TableExist(poPersistCtx, (CTableInfoArg)poArguments) ? -1 : 0;
                    break;

                case StoredProceduresEnum.spInsertEntityPrivileges:
                    // Returns how many privilege rows were inserted, from 0 up to one per
                    // privilege group listed in the routine.
                    execProcedure = InsertEntityPrivileges(poPersistCtx, (CInsertEntityPrivilegesArgs)poArguments);
                    break;

                case StoredProceduresEnum.spEnableFullTextSearch:
                    // The full-text routines return 1 or 0 as ints, so success here is 1, unlike
                    // the -1 of the bool cases.
                    execProcedure = EnableFullTextSearch(poPersistCtx , (CLoadFTSCatalogInfo)poArguments);
                    break;
                case StoredProceduresEnum.spDisableFullTextSearch :
                    execProcedure = DisableFullTextSearch(poPersistCtx , (CLoadFTSCatalogInfo)poArguments);
                    break;

                case StoredProceduresEnum.spUpdatePrimaryNameData:
                    // UpdatePrimaryNameData returns 1 whenever it completes, even when no
                    // primary-key column was found and nothing was updated.
                    execProcedure = UpdatePrimaryNameData(poPersistCtx, (CUpdatePrimaryNameFieldArgs)poArguments);
                    break;

                case StoredProceduresEnum.spFindAndReplacePathseperator:
                    // UpdatePathSeperator always reports true once its single UPDATE has run.
                    execProcedure = UpdatePathSeperator(poPersistCtx, (CUpdatePathSeperatorArg)poArguments) ? -1 : 0;
                    break;
                case StoredProceduresEnum.spAlterField:
                    // AlterField takes the same CFieldInfoArg as CreateField and DropField; all
                    // three read TableName and FieldName.
                    execProcedure = AlterField(poPersistCtx, (CFieldInfoArg)poArguments) ? -1 : 0;
                    break;
                case StoredProceduresEnum.spUnPublishDocument:
                    // The three document-state cases share CLoadObjectInfo; CreateDraftOfDocument
                    // also writes the draft's ID and type code back into it.
                    execProcedure = UnPublishDocument(poPersistCtx, (CLoadObjectInfo)poArguments) ? -1 : 0;
                    break;
                case StoredProceduresEnum.spPublishDraft:
                    // PublishDraft returns false, so this case gives 0, when the argument's base
                    // type is not etcDocumentDraft.
                    execProcedure = PublishDraft(poPersistCtx, (CLoadObjectInfo)poArguments) ? -1 : 0;
                    break;
                case StoredProceduresEnum.spCreateDraftOfDocument:
                    execProcedure = CreateDraftOfDocument(poPersistCtx, (CLoadObjectInfo)poArguments) ? -1 : 0;
                    break;
                case StoredProceduresEnum.spInheritObjectLinks:
                    // InheritObjectLinks copies tag and folder links and reports true when it
                    // completes.
                    execProcedure = InheritObjectLinks(poPersistCtx, (CLoadInhertitObjectInfo)poArguments) ? -1 : 0;
                    break;
                default:
                    // Unrecognised IDs are reported through modErrorHandling, with the numeric ID
                    // passed as the message argument.
                    modErrorHandling.RaiseError(modErrorNumbers.SP_NOT_SUPPORTED, "CMySQLSPManager:ExecuteStoredProcedure Function", new String[]{plStoredProcedureID.ToString()});
                    break;

            }
            return execProcedure;
        }

        /// <summary>
        /// Adds a FULLTEXT index on TableName.ColumnName only when IsFTSEnabledForDB finds none for
        /// that column. Calling it when an index already exists changes nothing and still returns
        /// 1. It returns 0 only if EnableDisableFTSOnMySQL reports false.
        /// </summary>
        private int EnableFullTextSearch(IPersistContext poPersistCtx , CLoadFTSCatalogInfo poArguments)
        {
            poPersistCtx.BeginTrans();
            if (!IsFTSEnabledForDB(poPersistCtx, poArguments.TableName, poArguments.ColumnName))
            {
                if (!EnableDisableFTSOnMySQL(poPersistCtx, poArguments.TableName, poArguments.ColumnName, true))
                    return 0;
            }
            poPersistCtx.EndTrans();
            return 1;
        }

        /// <summary>
        /// Mirrors EnableFullTextSearch: the index is dropped only when one is found, so an absent
        /// index counts as success and returns 1.
        /// </summary>
        private int DisableFullTextSearch(IPersistContext poPersistCtx , CLoadFTSCatalogInfo poArguments)
        {
            poPersistCtx.BeginTrans();
            if (IsFTSEnabledForDB(poPersistCtx, poArguments.TableName, poArguments.ColumnName))
            {
                if (!EnableDisableFTSOnMySQL(poPersistCtx, poArguments.TableName, poArguments.ColumnName, false))
                    return 0;
            }
            poPersistCtx.EndTrans();
            return 1;
        }

        /// <summary>
        /// Gives a security entity one tblPrivileges row for each privilege group the lookup
        /// returns, all inside one transaction. Only the groups named in the WHERE clause are
        /// considered, and any that are missing from tblPrivilegeGroup are skipped. Example: if all
        /// eighteen listed groups exist, eighteen rows are inserted, each with a fresh PrivilegeID,
        /// and the method returns 18. No check is made for rows already present for
        /// SecurityEntityID, so a second call adds a second set.
        /// </summary>
        private int InsertEntityPrivileges(IPersistContext poPersistCtx, CInsertEntityPrivilegesArgs poArguments)
        {
            int execProcedure = 0;
            // OLE date zero is only a starting value; it is replaced by the current UTC time
            // before any row uses it.
            DateTime myDate = DateTime.FromOADate(0);
            string sPrivilegesID = string.Empty;
            poPersistCtx.BeginTrans();

            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The OR chain writes each group ID as an integer literal taken from
            // PrivilegeGroupEnum; to give new entities another privilege group, add another OR
            // term here.
            oQuery.SQL = " SELECT PrivilegeGroupID,Name FROM tblPrivilegeGroup WHERE ";
            oQuery.SQL += " PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewFiles).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgAddNewFiles).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgModifyFiles).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgDeleteFiles).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewRecords).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgAddNewRecords).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgModifyRecords).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgDeleteRecords).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgEnterDataPermission).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgLockPermission).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgTransferLockPermission).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgAnnotatePermission).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgDeleteAnnotationPermission).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgVoidAnnotationPermission).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewAnnotationPermission).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgModifyAnnotationPermission).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgSavePermission).ToString();
            oQuery.SQL += " OR PrivilegeGroupID = " + ((int)PrivilegeGroupEnum.pgViewSensitiveInfoPermission).ToString();
            // A null table or zero rows skips the insert loop; the transaction is still ended and
            // the method returns 0.
            DataTable odt = poPersistCtx.Execute(oQuery);

            if ((odt != null) && (odt.Rows.Count > 0))
            {
                // Captured once, so every inserted row carries the same CreatedDate and
                // ModifiedDate.
                myDate = modDateTime.UTCNow();
                CAutoValueGenerator oAutoValGen = new CAutoValueGenerator();
                foreach (DataRow dr in odt.Rows)
                {
                    // A new ID is drawn for each row, keyed by the etcPrivileges type code, so
                    // every inserted row gets its own PrivilegeID.
                    sPrivilegesID = oAutoValGen.GetNextID(poPersistCtx, (int)EntityTypeCodeEnum.etcPrivileges);
                    oQuery.SQL = " INSERT INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) VALUES (";
                    oQuery.SQL += sPrivilegesID;
                    oQuery.SQL += "," + Convert.ToString(dr["PrivilegeGroupID"]);
                    oQuery.SQL += "," + poArguments.SecurityEntityID.ToString();
                    oQuery.SQL += "," + poPersistCtx.Adaptor().DBDateTime(myDate);
                    oQuery.SQL += "," + poPersistCtx.Adaptor().DBDateTime(myDate);
                    oQuery.SQL += ")";
                    // The query object is reused; its SQL is overwritten for each row, and the
                    // count below rises once per executed insert.
                    poPersistCtx.ExecuteNonQuery(oQuery);
                    execProcedure += 1;
                }
            }
            poPersistCtx.EndTrans();
            return execProcedure;
        }
        /// <summary>
        /// Deletes tblLogonSession rows that have been idle longer than a timeout and returns
        /// ExecuteNonQuery's result. Each InactivityTimeouts pair with a positive minute value adds
        /// a clause for sessions whose AppName starts with the pair's key, and the clauses are
        /// joined with OR. Example: pairs (Web, 30) and (Desk, 0) give one clause, which deletes
        /// Web sessions idle over 30 minutes and leaves Desk sessions alone. When no clause is
        /// produced, miTimeoutLimit applies to every session whatever its AppName.
        /// </summary>
        private int DeleteInactiveUsers(IPersistContext poPersistCtx, CDeleteInactiveUserArg poArguments)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();

            oQuery.SQL = " DELETE FROM tblLogonSession WHERE ";
            string sQueryLastPart = string.Empty;
            // An empty collection skips the loop entirely and ends in the fallback below.
            if (poArguments.InactivityTimeouts.Count > 0)
            {
                // Empty for the first clause and set to OR afterwards, so the WHERE text never
                // starts with a stray OR.
                string sQueryPartSeparator = string.Empty;

                foreach (var item in poArguments.InactivityTimeouts)
                {
                    // A pair with zero or negative minutes adds no clause, so its sessions are
                    // kept, unless every pair is skipped; then the fallback below covers them too.
                    if (item.Value > 0)
                    {
                        sQueryLastPart += sQueryPartSeparator;
                        // MySQL computes the cutoff as NOW() minus the given minutes, so the
                        // database clock, not the application clock, decides what counts as idle.
                        sQueryLastPart += @" ( LastAccessedDateTime < DATE_SUB(NOW(),INTERVAL " + poPersistCtx.Adaptor().DBNumber(item.Value.ToString()) + " MINUTE) ";
                        // The trailing % turns the key into a prefix match on AppName.
                        sQueryLastPart += @" AND `AppName` LIKE " + poPersistCtx.Adaptor().DBStringW(item.Key + "%", false, 255) + @")";
                        sQueryPartSeparator = " OR ";
                    }
                }
            }
            // Fallback for an empty collection or one with no positive values. With miTimeoutLimit
            // 0 the condition becomes LastAccessedDateTime < NOW(), which matches every session
            // last accessed before the current moment.
            if (string.IsNullOrEmpty(sQueryLastPart))
            {
                sQueryLastPart = @" LastAccessedDateTime < DATE_SUB(NOW(),INTERVAL " + poPersistCtx.Adaptor().DBNumber(poArguments.miTimeoutLimit.ToString()) + " MINUTE) ";
            }

            oQuery.SQL += sQueryLastPart;
            // ExecuteStoredProcedure hands this value to its caller unchanged.
            return poPersistCtx.ExecuteNonQuery(oQuery);
        }
        /// <summary>
        /// Refreshes the cached display names that other tables keep for the records of one entity
        /// table. For each of five tables it joins the rows that point at a record of
        /// TableSchemaName, using base type code and object ID against that table's primary-key
        /// column. It then copies ColumnSchemaName into the matching ...IDName column and stamps
        /// ModifiedDate with one shared UTC time. It opens no transaction of its own.
        /// </summary>
        private int UpdatePrimaryNameData(IPersistContext poPersistCtx, CUpdatePrimaryNameFieldArgs poArguments)
        {
            EntityTypeCodeEnum enmEntityTypeCode = default(EntityTypeCodeEnum);
            DateTime myDate = modDateTime.UTCNow();
            // Type codes of 2000 or more are folded to etcDocument before being used as the join's
            // base code; smaller codes are cast unchanged. Example: 2005 joins on etcDocument,
            // while 150 joins on 150.
            if (poArguments.EntityTypeCode >= 2000)
                enmEntityTypeCode = EntityTypeCodeEnum.etcDocument;
            else
                enmEntityTypeCode = (EntityTypeCodeEnum)(poArguments.EntityTypeCode);


            CPassThroughQuery oQuery = new CPassThroughQuery();
            // Finds the key column by EntityID, not by TableSchemaName, so EntityID and
            // TableSchemaName must describe the same entity for the joins below to line up.
            oQuery.SQL = "SELECT SchemaName FROM tblFieldList WHERE IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND EntityID = " + poArguments.EntityID.ToString();
            string sSchemaName = poPersistCtx.ExecuteScalar(oQuery, "");
            // An empty result, meaning no field of the entity is flagged as primary key, skips all
            // five updates.
            if (sSchemaName.Length > 0)
            {
                //Update tblDocument
                oQuery.SQL = " UPDATE tblDocument INNER JOIN " + poArguments.TableSchemaName + " ON (tblDocument.ParentDataEntityTypeCode = " + ((int)enmEntityTypeCode).ToString() + " AND tblDocument.ParentDataEntityObjectID = " + poArguments.TableSchemaName + "." + sSchemaName;
                oQuery.SQL += ") SET tblDocument.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " ,tblDocument.ParentDataEntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(oQuery);

                //Update tblEntityLink
                oQuery.SQL = " UPDATE tblEntityLink INNER JOIN " + poArguments.TableSchemaName + " ON (tblEntityLink.LinkToBaseETC = " + ((int)enmEntityTypeCode).ToString() + " AND tblEntityLink.LinkToEntityObjectID = " + poArguments.TableSchemaName + "." + sSchemaName;
                oQuery.SQL += ") SET tblEntityLink.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " ,tblEntityLink.LinkToEntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(oQuery);

                oQuery.SQL = " UPDATE tblEntityLink INNER JOIN " + poArguments.TableSchemaName + " ON (tblEntityLink.LinkFromBaseETC = " + ((int)enmEntityTypeCode).ToString() + " AND tblEntityLink.LinkFromEntityObjectID = " + poArguments.TableSchemaName + "." + sSchemaName;
                oQuery.SQL += ") SET tblEntityLink.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " ,tblEntityLink.LinkFromEntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(oQuery);

                //Update tblExtLabelAce
                oQuery.SQL = " UPDATE tblExtLabelAce INNER JOIN " + poArguments.TableSchemaName + " ON (tblExtLabelAce.BaseEntityTypeCode = " + ((int)enmEntityTypeCode).ToString() + " AND tblExtLabelAce.EntityObjectID = " + poArguments.TableSchemaName + "." + sSchemaName;
                oQuery.SQL += ") SET tblExtLabelAce.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " ,tblExtLabelAce.EntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(oQuery);

                //Update tblEntityProcessLink
                oQuery.SQL = " UPDATE tblEntityProcessLink INNER JOIN " + poArguments.TableSchemaName + " ON (tblEntityProcessLink.BaseEntityTypeCode = " + ((int)enmEntityTypeCode).ToString() + " AND tblEntityProcessLink.EntityObjectID = " + poArguments.TableSchemaName + "." + sSchemaName;
                oQuery.SQL += ") SET tblEntityProcessLink.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " ,tblEntityProcessLink.EntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(oQuery);

                //Update tblComment
                oQuery.SQL = " UPDATE tblComment INNER JOIN " + poArguments.TableSchemaName + " ON (tblComment.BaseEntityTypeCode = " + ((int)enmEntityTypeCode).ToString() + " AND tblComment.EntityObjectID = " + poArguments.TableSchemaName + "." + sSchemaName;
                oQuery.SQL += ") SET tblComment.ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " ,tblComment.EntityObjectIDName = " + poArguments.TableSchemaName + "." + poArguments.ColumnSchemaName;
                poPersistCtx.ExecuteNonQuery(oQuery);
            }

            return 1;
        }
        /// <summary>
        /// Builds, but does not run, a field-list query and stores it in poArguments.SQL; it always
        /// returns true. EntityID 0 lists the fields of every entity. A nonzero EntityID lists the
        /// entity's own fields plus the globally scoped fields of the entities it maps to in
        /// tblEntityMap. Super admins get 1 in each permission column; other users get permissions
        /// derived from label and share entries. Placeholders such as :UserID are filled in by
        /// plain text substitution after the string is assembled.
        /// </summary>
        private bool FieldListView(IPersistContext poPersistCtx, CFieldListViewArgs poArguments)
        {
            string sQuery = string.Empty;
            // 0 selects the all-entities form, which has no EntityID restriction and reports
            // IsInherited as 0 for every row.
            if (poArguments.EntityID == 0)
            {
                if (poArguments.IsInSuperAdminRole == true)
                {
                    // Super-admin form: the three permission columns are constant 1 and the
                    // owner-name columns are NULL placeholders, so no ACE tables are joined.
                    sQuery = @" SELECT FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName,FieldList_Ext.Description,FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull,FieldList_Ext.DefaultValue, 
 FieldList_Ext.`MinValue`,FieldList_Ext.`MaxValue`,FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection, 
 FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,FieldList_Ext.IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask, 
 FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, 
 tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,tblSecurityLabel.Name AS SecurityLabelIDName, 
 1 AS CanViewData, 1 AS CanEnterData,1 AS CanModifyData,0 AS IsInherited  FROM (((tblFieldList AS FieldList_Ext INNER JOIN tblEntity ON tblEntity.EntityID = FieldList_Ext.EntityID) 
 LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = FieldList_Ext.ReferencedEntityTypeCode) 
 LEFT JOIN tblSecurityLabel ON FieldList_Ext.SecurityLabelID=tblSecurityLabel.SecurityLabelID) ";
                }
                else
                {
                    // Each permission bit combines three values: R from the access-label entry, S
                    // from the share entry (1 when the field has neither a label nor a share row),
                    // and A from the user's label ACE rows. The expression (~R | ~S) & (S | A)
                    // keeps the bit's own value, so a granted View reads 2 and a granted Modify
                    // reads 4. Example for Add: R 0 and S 1 give all ones & 1 = 1, granted; R 1
                    // and S 1 give ~1 & 1 = 0, denied; R 1, S 0 and A 1 give all ones & 1 = 1,
                    // granted.
                    sQuery = @" SELECT FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName,FieldList_Ext.Description,FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull,FieldList_Ext.DefaultValue,   
FieldList_Ext.`MinValue`,FieldList_Ext.`MaxValue`,FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection,        
FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,FieldList_Ext.IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask,             
FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName,             
FieldList_Ext.EntityIDName,FieldList_Ext.EntityTypeCode,FieldList_Ext.ReferencedEntityTypeCodeName,SecurityLabelACE_Bits.SecurityLabelIDName,             
(((~R_Add) | (~IFNULL(S_Add,0))) & (IFNULL(S_Add,0) | IFNULL(A_Add,0))) AS CanEnterData,             
(((~R_View) | (~IFNULL(S_View,0))) & (IFNULL(S_View,0) | IFNULL(A_View,0))) AS CanViewData,             
(((~R_Modify) | (~IFNULL(S_Modify,0))) & (IFNULL(S_Modify,0) | IFNULL(A_Modify,0))) AS CanModifyData,0 AS IsInherited  FROM (SELECT tblFieldList.FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName,tblFieldList.FieldName,tblFieldList.Description,tblFieldList.FieldDataType,tblFieldList.ReferencedEntityTypeCode,tblFieldList.FieldPosition,tblFieldList.HasListData,tblFieldList.AllowNull,tblFieldList.DefaultValue,             
tblFieldList.`MinValue`,tblFieldList.`MaxValue`,tblFieldList.FieldSize,tblFieldList.UniqueValues,tblFieldList.AutoGenerate,tblFieldList.Template,tblFieldList.LastGeneratedValue,tblFieldList.StepValue,tblFieldList.AutoGenerateConst,tblFieldList.PrecisionValue,tblFieldList.AllowMultipleSelection,             
tblFieldList.IsRecommended,tblFieldList.IsValidForQuery,tblFieldList.DisplayMask,tblFieldList.PublishState,tblFieldList.AttributeOf,tblFieldList.IsPrimaryNameField,tblFieldList.IsPrimaryKey,tblFieldList.IsCustomField,tblFieldList.FTSEnabled,tblFieldList.IsVirtual,tblFieldList.FieldTypeMask,             
tblFieldList.IsIndexed,tblFieldList.CreatedDate,tblFieldList.ModifiedDate,tblFieldList.IsEditable,tblFieldList.BooleanBitMask,tblFieldList.SecurityLabelID,tblFieldList.CreatorID,tblFieldList.OwnerID,tblFieldList.OwningGroupID,tblFieldList.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName,             
tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,             
IF(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask & 1 )) AS R_Add,             
IF(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask & 2 )) AS R_View,             
IF(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask & 4 )) AS R_Modify,             
IF(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask & 1 )) AS S_Add,             
IF(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask & 2 )) AS S_View,             
IF(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask & 4 )) AS S_Modify        
FROM (((tblFieldList INNER JOIN tblEntity ON tblEntity.EntityID = tblFieldList.EntityID) 
    LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = tblFieldList.ReferencedEntityTypeCode) 
    LEFT JOIN tblExtLabelAce ON (tblFieldList.FieldListID = tblExtLabelAce.EntityObjectID AND  tblExtLabelAce.EntityTypeCode = " + ((int)SecurityEntityBaseEntityTypeCodeEnum.etcFieldList).ToString() + @"  AND tblExtLabelAce.AceAccessTypeMask = " + ((int)SecurityEntityAceAccessTypeEnum.aatAccessLabel).ToString() + "))";
                    // The second join reads the share entry for the same field, told apart from
                    // the access-label entry by AceAccessTypeMask. For each label, the
                    // SecurityLabelACE_Bits subquery takes the highest Add, View and Modify bit
                    // over the ACE rows that match the user, the user's groups, or principal 3 of
                    // type 4.
                    sQuery += @"    LEFT JOIN tblExtLabelAce AS ShareLabel ON (tblFieldList.FieldListID = ShareLabel.EntityObjectID AND  ShareLabel.EntityTypeCode = " + ((int)SecurityEntityBaseEntityTypeCodeEnum.etcFieldList).ToString() + @"  AND ShareLabel.AceAccessTypeMask = " + ((int)SecurityEntityAceAccessTypeEnum.aatACEPermissionBits).ToString() + @")) AS FieldList_Ext 
    LEFT JOIN (SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName, Max(tblSecurityLabelAce.PermissionBitMask & 1) AS A_Add,Max(tblSecurityLabelAce.PermissionBitMask & 2) AS A_View, Max(tblSecurityLabelAce.PermissionBitMask & 4) AS A_Modify            
            FROM (tblSecurityLabel INNER JOIN tblSecurityLabelAce ON tblSecurityLabel.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID)                 
            INNER JOIN tblFieldList ON tblFieldList.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID            
            WHERE (((tblSecurityLabelAce.PrincipalID)=:UserID) AND ((tblSecurityLabelAce.PrincipalType)=2)) 
            OR (((tblSecurityLabelAce.PrincipalID) In (:GroupID)) AND ((tblSecurityLabelAce.PrincipalType)=1)) 
            OR (((tblSecurityLabelAce.PrincipalID)=3) AND ((tblSecurityLabelAce.PrincipalType)=4))            
            GROUP BY tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name) AS SecurityLabelACE_Bits 
            ON FieldList_Ext.SecurityLabelID=SecurityLabelACE_Bits.SecurityLabelID ";

                    // :UserID is replaced with the text of the numeric ID; this form has no entity
                    // placeholders.
                    sQuery = sQuery.Replace(":UserID", poArguments.UserID.ToString());
                    // With no groups, :GroupID becomes 0 so the IN list is still well-formed SQL.
                    if (string.IsNullOrEmpty(poArguments.UserGroups))
                    {
                        sQuery = sQuery.Replace(":GroupID", 0.ToString());
                    }
                    else
                    {
                        // Group IDs go through ToNumericIdList, so only tokens that parse as whole
                        // numbers reach the IN list.
                        sQuery = sQuery.Replace(":GroupID", ToNumericIdList(poArguments.UserGroups));
                    }
                }

            }
            else
            {
                // Per-entity forms: rows must have an EntityID listed as InheritedEntityID for
                // this entity in tblEntityMap, so even the entity's own fields appear only if it
                // maps to itself there. Fields of other mapped entities appear only when their
                // Scope is global.
                if (poArguments.IsInSuperAdminRole == true)
                {
                    // IsPrimaryKey is kept only for fields stored under the entity's ID or its
                    // negated ID. Inherited fields report 0 there and 1 in IsInherited, so an
                    // inheriting entity never shows a parent's key as its own.
                    sQuery = @" SELECT FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName,FieldList_Ext.Description,FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull,FieldList_Ext.DefaultValue, 
 FieldList_Ext.`MinValue`,FieldList_Ext.`MaxValue`,FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection, 
 FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,IF(FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID,FieldList_Ext.IsPrimaryKey,0) AS IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask, 
 FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName, 
 tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,tblSecurityLabel.Name AS SecurityLabelIDName, 
 1 AS CanViewData, 1 AS CanEnterData,1 AS CanModifyData,IF(FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID,0,1) AS IsInherited  FROM (((tblFieldList AS FieldList_Ext 
 INNER JOIN tblEntity ON tblEntity.EntityID = FieldList_Ext.EntityID) 
 LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = FieldList_Ext.ReferencedEntityTypeCode) 
 LEFT JOIN tblSecurityLabel ON FieldList_Ext.SecurityLabelID=tblSecurityLabel.SecurityLabelID) 
 WHERE FieldList_Ext.EntityID IN ( SELECT InheritedEntityID
                     FROM tblEntityMap
                     WHERE tblEntityMap.EntityID = :EntityID) 
 AND (FieldList_Ext.EntityID = :EntityID OR (FieldList_Ext.EntityID <> :EntityID AND FieldList_Ext.Scope = " + ((int)FieldScopeEnum.fseGlobal).ToString() + " ))";
                    // Replacing :EntityID first leaves :NEntityID intact, because in that token
                    // the colon is followed by N. Example: EntityID 42 puts 42 and -42 into the
                    // text.
                    sQuery = sQuery.Replace(":EntityID", poArguments.EntityID.ToString());
                    // The negated ID lets fields stored under -EntityID count as the entity's own
                    // in the IsPrimaryKey and IsInherited columns.
                    sQuery = sQuery.Replace(":NEntityID", ((-1) * (poArguments.EntityID)).ToString());
                }
                else
                {
                    // Non-admin per-entity form: the entity filter sits inside the FieldList_Ext
                    // derived table, so permission bits are computed only for the rows that pass
                    // it.
                    sQuery = @" SELECT FieldList_Ext.FieldListID,FieldList_Ext.EntityID,FieldList_Ext.SchemaName,FieldList_Ext.FieldName,FieldList_Ext.Description,FieldList_Ext.FieldDataType,FieldList_Ext.ReferencedEntityTypeCode,FieldList_Ext.FieldPosition,FieldList_Ext.HasListData,FieldList_Ext.AllowNull,FieldList_Ext.DefaultValue,          
FieldList_Ext.`MinValue`,FieldList_Ext.`MaxValue`,FieldList_Ext.FieldSize,FieldList_Ext.UniqueValues,FieldList_Ext.AutoGenerate,FieldList_Ext.Template,FieldList_Ext.LastGeneratedValue,FieldList_Ext.StepValue,FieldList_Ext.AutoGenerateConst,FieldList_Ext.PrecisionValue,FieldList_Ext.AllowMultipleSelection,          
FieldList_Ext.IsRecommended,FieldList_Ext.IsValidForQuery,FieldList_Ext.DisplayMask,FieldList_Ext.PublishState,FieldList_Ext.AttributeOf,FieldList_Ext.IsPrimaryNameField,IF(FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID,FieldList_Ext.IsPrimaryKey,0) AS IsPrimaryKey,FieldList_Ext.IsCustomField,FieldList_Ext.FTSEnabled,FieldList_Ext.IsVirtual,FieldList_Ext.FieldTypeMask,          
FieldList_Ext.IsIndexed,FieldList_Ext.CreatedDate,FieldList_Ext.ModifiedDate,FieldList_Ext.IsEditable,FieldList_Ext.BooleanBitMask,FieldList_Ext.SecurityLabelID,FieldList_Ext.CreatorID,FieldList_Ext.OwnerID,FieldList_Ext.OwningGroupID,FieldList_Ext.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName,          
FieldList_Ext.EntityIDName,FieldList_Ext.EntityTypeCode,FieldList_Ext.ReferencedEntityTypeCodeName,SecurityLabelACE_Bits.SecurityLabelIDName,          
(((~R_Add) | (~IFNULL(S_Add,0))) & (IFNULL(S_Add,0) | IFNULL(A_Add,0))) AS CanEnterData,          
(((~R_View) | (~IFNULL(S_View,0))) & (IFNULL(S_View,0) | IFNULL(A_View,0))) AS CanViewData,          
(((~R_Modify) | (~IFNULL(S_Modify,0))) & (IFNULL(S_Modify,0) | IFNULL(A_Modify,0))) AS CanModifyData,IF(FieldList_Ext.EntityID = :EntityID OR FieldList_Ext.EntityID = :NEntityID,0,1) AS IsInherited  FROM (SELECT tblFieldList.FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName,tblFieldList.FieldName,tblFieldList.Description,tblFieldList.FieldDataType,tblFieldList.ReferencedEntityTypeCode,tblFieldList.FieldPosition,tblFieldList.HasListData,tblFieldList.AllowNull,tblFieldList.DefaultValue,          
tblFieldList.`MinValue`,tblFieldList.`MaxValue`,tblFieldList.FieldSize,tblFieldList.UniqueValues,tblFieldList.AutoGenerate,tblFieldList.Template,tblFieldList.LastGeneratedValue,tblFieldList.StepValue,tblFieldList.AutoGenerateConst,tblFieldList.PrecisionValue,tblFieldList.AllowMultipleSelection,          
tblFieldList.IsRecommended,tblFieldList.IsValidForQuery,tblFieldList.DisplayMask,tblFieldList.PublishState,tblFieldList.AttributeOf,tblFieldList.IsPrimaryNameField,tblFieldList.IsPrimaryKey,tblFieldList.IsCustomField,tblFieldList.FTSEnabled,tblFieldList.IsVirtual,tblFieldList.FieldTypeMask,          
tblFieldList.IsIndexed,tblFieldList.CreatedDate,tblFieldList.ModifiedDate,tblFieldList.IsEditable,tblFieldList.BooleanBitMask,tblFieldList.SecurityLabelID,tblFieldList.CreatorID,tblFieldList.OwnerID,tblFieldList.OwningGroupID,tblFieldList.ModifiedByUserID,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName,          
tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,           
IF(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask & 1 )) AS R_Add,           
IF(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask & 2 )) AS R_View,           
IF(tblExtLabelAce.PermissionBitMask IS NULL,0,(tblExtLabelAce.PermissionBitMask & 4 )) AS R_Modify,           
IF(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask & 1 )) AS S_Add,           
IF(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask & 2 )) AS S_View,           
IF(SecurityLabelID IS NULL AND ShareLabel.PermissionBitMask IS NULL,1,(ShareLabel.PermissionBitMask & 4 )) AS S_Modify       
FROM (((tblFieldList INNER JOIN tblEntity ON tblEntity.EntityID = tblFieldList.EntityID) 
    LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = tblFieldList.ReferencedEntityTypeCode) 
    LEFT JOIN tblExtLabelAce ON (tblFieldList.FieldListID = tblExtLabelAce.EntityObjectID AND  tblExtLabelAce.EntityTypeCode = " + ((int)SecurityEntityBaseEntityTypeCodeEnum.etcFieldList).ToString() + @"  AND tblExtLabelAce.AceAccessTypeMask = " + ((int)SecurityEntityAceAccessTypeEnum.aatAccessLabel).ToString() + "))";
                    sQuery += @"    LEFT JOIN tblExtLabelAce AS ShareLabel ON (tblFieldList.FieldListID = ShareLabel.EntityObjectID AND  ShareLabel.EntityTypeCode = " + ((int)SecurityEntityBaseEntityTypeCodeEnum.etcFieldList).ToString() + @" AND ShareLabel.AceAccessTypeMask = " + ((int)SecurityEntityAceAccessTypeEnum.aatACEPermissionBits).ToString() + ")";
                    // Applies the same inheritance and global-scope filter as the super-admin
                    // form, but to tblFieldList inside the derived table before its alias is
                    // closed.
                    sQuery += @"      WHERE tblFieldList.EntityID IN ( SELECT InheritedEntityID
                     FROM tblEntityMap
                     WHERE tblEntityMap.EntityID = :EntityID) 
 AND (tblFieldList.EntityID = :EntityID OR (tblFieldList.EntityID <> :EntityID AND tblFieldList.Scope = " + ((int)FieldScopeEnum.fseGlobal).ToString() + @" ))  ) AS FieldList_Ext 
    LEFT JOIN (SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName, Max(tblSecurityLabelAce.PermissionBitMask & 1) AS A_Add,Max(tblSecurityLabelAce.PermissionBitMask & 2) AS A_View, Max(tblSecurityLabelAce.PermissionBitMask & 4) AS A_Modify            
            FROM (tblSecurityLabel INNER JOIN tblSecurityLabelAce ON tblSecurityLabel.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID)                 
                INNER JOIN tblFieldList ON tblFieldList.SecurityLabelID=tblSecurityLabelAce.SecurityLabelID            
            WHERE (((tblSecurityLabelAce.PrincipalID)=:UserID) AND ((tblSecurityLabelAce.PrincipalType)=2)) 
            OR (((tblSecurityLabelAce.PrincipalID) In (:GroupID)) AND ((tblSecurityLabelAce.PrincipalType)=1)) 
            OR (((tblSecurityLabelAce.PrincipalID)=3) AND ((tblSecurityLabelAce.PrincipalType)=4))
            AND (tblFieldList.EntityID = :EntityID OR tblFieldList.EntityID IN ( SELECT InheritsFrom
                                                FROM tblEntity
                                                WHERE tblEntity.EntityID = :EntityID))
            GROUP BY tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name) AS SecurityLabelACE_Bits 
            ON FieldList_Ext.SecurityLabelID=SecurityLabelACE_Bits.SecurityLabelID ";

                    // All four placeholders are filled in here; the order does not matter because
                    // :NEntityID does not contain the text :EntityID.
                    sQuery = sQuery.Replace(":EntityID", poArguments.EntityID.ToString());
                    sQuery = sQuery.Replace(":NEntityID", ((-1) * (poArguments.EntityID)).ToString());
                    sQuery = sQuery.Replace(":UserID", poArguments.UserID.ToString());
                    if (string.IsNullOrEmpty(poArguments.UserGroups))
                    {
                        sQuery = sQuery.Replace(":GroupID", 0.ToString());
                    }
                    else
                    {
                        sQuery = sQuery.Replace(":GroupID", ToNumericIdList(poArguments.UserGroups));
                    }
                }
            }
            // The caller runs the query itself; this method sends nothing to the database.
            poArguments.SQL = sQuery;
            return true;
        }
        /// <summary>
        /// Turns a comma-separated group list into a list of whole numbers for an SQL IN clause.
        /// Each token is trimmed of spaces and single quotes, kept only if long.TryParse accepts
        /// it, and then rewritten from the parsed value. Example: the input '12', 7 ,abc gives
        /// 12,7; a list with no numeric token gives 0.
        /// </summary>
        private static string ToNumericIdList(string psValues)
        {
            System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();
            foreach (string part in psValues.Split(','))
            {
                long id;
                // Trimming before and after removing quotes lets tokens with spaces inside or
                // outside the quotes parse. A leading sign is accepted, so -5 is kept.
                if (long.TryParse(part.Trim().Trim('\'').Trim(), out id))
                    ids.Add(id.ToString());
            }
            // Falling back to 0 keeps the IN list non-empty when every token was dropped.
            return ids.Count > 0 ? string.Join(",", ids) : 0.ToString();
        }
        /// <summary>
        /// Replaces every occurrence of Find with ReplaceWith inside DirectoryPath, for all
        /// tblDirectory rows of one FileStoreID, using MySQL REPLACE, which matches
        /// case-sensitively. Rows in other file stores are untouched. It always returns true;
        /// exceptions from the context reach the caller.
        /// </summary>
        private bool UpdatePathSeperator(IPersistContext poPersistCtx, CUpdatePathSeperatorArg poArguments)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = "UPDATE `tblDirectory` SET `DirectoryPath` = REPLACE(`DirectoryPath`," + poPersistCtx.Adaptor().DBStringW(poArguments.Find, false, 255) + "," + poPersistCtx.Adaptor().DBStringW(poArguments.ReplaceWith, false, 255) + ") WHERE FileStoreID = " + poArguments.FileStoreID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            return true;
        }
        /// <summary>
        /// Replaces a picklist value in one attribute column of TableName. Single-value picklists
        /// match the whole column value exactly, and an empty ReplaceWith clears the match to NULL.
        /// Multi-select picklists are edited by substring REPLACE on rows whose value contains Find
        /// anywhere, so every occurrence inside a longer stored value changes too. Example: Find
        /// Blue with ReplaceWith Navy turns Red,Blue into Red,Navy. Always returns true.
        /// </summary>
        private bool FindAndReplaceAttributeValue(IPersistContext poPersistCtx, CUpdatePicklistArg poArguments)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            if (poArguments.IsMultiPicklist == false)
            {
                // Only the single-value branch turns an empty replacement into NULL; the
                // multi-select branch would REPLACE with an empty string and keep the rest of the
                // value.
                if (poArguments.ReplaceWith.Length == 0)

                {
                    oQuery.SQL = "UPDATE " + poArguments.TableName + " SET " + poArguments.AttributeName + " = NULL WHERE " + poArguments.AttributeName + " = " + poPersistCtx.Adaptor().DBStringW(poArguments.Find, false, 255);
                }
                else
                {
                    oQuery.SQL = "UPDATE " + poArguments.TableName + " SET " + poArguments.AttributeName + " = " + poPersistCtx.Adaptor().DBStringW(poArguments.ReplaceWith, false, 255) + "  WHERE " + poArguments.AttributeName + " = " + poPersistCtx.Adaptor().DBStringW(poArguments.Find, false, 255);
                }
                poPersistCtx.ExecuteNonQuery(oQuery);
            }
            else
            {
                // The %Find% LIKE filter limits the update to rows that contain the text; a % or _
                // inside Find acts as a wildcard in that filter but as plain text in REPLACE.
                oQuery.SQL = "UPDATE " + poArguments.TableName + " SET " + poArguments.AttributeName + " = REPLACE(" + poArguments.AttributeName + "," + poPersistCtx.Adaptor().DBStringW(poArguments.Find, false, 255) + "," + poPersistCtx.Adaptor().DBStringW(poArguments.ReplaceWith, false, 255) + ") WHERE " + poArguments.AttributeName + " LIKE " + poPersistCtx.Adaptor().DBStringW("%" + poArguments.Find + "%", false, 255);
                poPersistCtx.ExecuteNonQuery(oQuery);
            }
            return true;
        }
        /// <summary>
        /// Asks MySQL for tables matching TableName through SHOW TABLES LIKE and reports whether
        /// the first cell returned is non-empty. Any exception is reported as false, so callers see
        /// absence and failure as the same result.
        /// </summary>
        private bool TableExist(IPersistContext poPersistCtx, CTableInfoArg poArguments)
        {
            bool tableExists = false;
            CPassThroughQuery oQuery = new CPassThroughQuery();

            // LIKE is a pattern match, so an underscore in TableName matches any single character
            // in that position.
            oQuery.SQL = "SHOW TABLES LIKE " + poPersistCtx.Adaptor().DBStringW(poArguments.TableName, false, 255);

            try
            {
                tableExists = poPersistCtx.ExecuteScalar(oQuery, "").Length > 0;
            }
            catch
            {
                tableExists = false;
            }
            return tableExists;
        }
        /// <summary>
        /// Runs DROP TABLE for TableName and maps any exception to false, so every kind of failure
        /// returns false with no detail.
        /// </summary>
        private bool DropTable(IPersistContext poPersistCtx, CTableInfoArg poArguments)
        {
            bool success = false;
            CPassThroughQuery oQuery = new CPassThroughQuery();

            oQuery.SQL = "DROP TABLE " + poArguments.TableName;

            try
            {
                poPersistCtx.ExecuteNonQuery(oQuery);
                success = true;
            }
            catch
            {
                success = false;
            }
            return success;
        }
        /// <summary>
        /// Removes one column; the table and column names are wrapped in backticks, so reserved
        /// words are accepted as names. Any exception becomes false.
        /// </summary>
        private bool DropField(IPersistContext poPersistCtx, CFieldInfoArg poArguments)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();

            oQuery.SQL = "ALTER TABLE `" + poArguments.TableName + "` DROP COLUMN `" + poArguments.FieldName + "`";

            try
            {
                poPersistCtx.ExecuteNonQuery(oQuery);
            }

            catch
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Drops either the table's primary key or a named index. IsPrimaryKey arrives as text:
        /// true or false in any letter case, or otherwise an integer where nonzero means true.
        /// Example: 1 or True drops the primary key and ignores IndexName; 0 runs DROP INDEX on
        /// IndexName. Text that is neither, such as an empty string, throws in int.Parse, is
        /// caught, and returns false before any SQL runs.
        /// </summary>
        private bool DropIndex(IPersistContext poPersistCtx, CEntityIndexArg poArguments)
        {
            try
            {
                CPassThroughQuery oQuery = new CPassThroughQuery();
                bool isPrimaryFlag = false;
                if (bool.TryParse(poArguments.IsPrimaryKey, out isPrimaryFlag) == true ? isPrimaryFlag : Convert.ToBoolean(int.Parse(poArguments.IsPrimaryKey)))
                {
                    oQuery.SQL = " ALTER TABLE `" + poArguments.EntityName + "` DROP PRIMARY KEY ";
                }
                else
                {
                    oQuery.SQL = " DROP INDEX `" + poArguments.IndexName + "` ON `" + poArguments.EntityName + "`";
                }
                poPersistCtx.ExecuteNonQuery(oQuery);
            }

            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a primary key, or a plain or unique index, on a single column, then appends the
        /// one-column list with its sort direction to whichever statement was built. IsPrimaryKey
        /// and IsUnique are parsed the same way as in DropIndex, and unparseable text returns false
        /// before any SQL runs. Example: IsPrimaryKey 0, IsUnique 1 and SortDescending true give
        /// CREATE UNIQUE INDEX on EntityName with the column in DESC order.
        /// </summary>
        private bool CreateIndex(IPersistContext poPersistCtx, CEntityIndexArg poArguments)
        {
            try
            {
                CPassThroughQuery oQuery = new CPassThroughQuery();
                bool isPrimaryFlag = false;
                if (bool.TryParse(poArguments.IsPrimaryKey, out isPrimaryFlag) == true ? isPrimaryFlag : Convert.ToBoolean(int.Parse(poArguments.IsPrimaryKey)))
                {
                    oQuery.SQL = " ALTER TABLE `" + poArguments.EntityName + "` ADD CONSTRAINT PRIMARY KEY `" + poArguments.FieldName + "`";
                }
                else
                {
                    oQuery.SQL = " CREATE ";
                    bool isUniqueFlag = false;
                    // IsUnique is parsed only on the non-primary path, so its text does not matter
                    // when a primary key is requested.
                    if (bool.TryParse(poArguments.IsUnique, out isUniqueFlag) == true ? isUniqueFlag : Convert.ToBoolean(int.Parse(poArguments.IsUnique)))
                        oQuery.SQL += " UNIQUE ";
                    oQuery.SQL += " INDEX `" + poArguments.IndexName + "` ON " + poArguments.EntityName;
                }


                // The column list is added after both branches, so the primary-key statement also
                // ends with the column and ASC or DESC.
                if (poArguments.SortDescending == false)
                {
                    oQuery.SQL += " (`" + poArguments.FieldName + "` ASC)";
                }
                else

                {
                    oQuery.SQL += " (`" + poArguments.FieldName + "` DESC)";
                }

                poPersistCtx.ExecuteNonQuery(oQuery);
            }

            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Changes an existing column's definition through ALTER TABLE ... MODIFY COLUMN, using the
        /// same type mapping and attribute handling as CreateField. Field types outside the listed
        /// ones add no type text. If the efaIndexField bit is set, a separate CREATE INDEX named
        /// idx_ plus the field name follows. Any exception becomes false. The statements run one
        /// after another with no transaction here, so a failure in CREATE INDEX returns false after
        /// the column change has already run.
        /// </summary>
        private bool AlterField(IPersistContext poPersistCtx, CFieldInfoArg poArguments)
        {
            try
            {
                string fieldProperties = "ALTER TABLE `" + poArguments.TableName + "`";
                fieldProperties += " MODIFY COLUMN `" + poArguments.FieldName + "`";
                if (poArguments.FieldType == DBMainFieldTypeEnum.dftAutoNumber)
                {

                    // The AutoNumber branch appends AUTO_INCREMENT and nothing else from the type
                    // mapping; the NOT NULL and key checks below still apply to it.
                    fieldProperties += " AUTO_INCREMENT ";

                }
                else
                {
                    if (poArguments.FieldType == DBMainFieldTypeEnum.dftMemo)
                    {

                        fieldProperties += " LONGTEXT ";

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftText)
                    {

                        // A FieldSize of 0 means no size was given and falls back to VARCHAR(255).
                        // Example: FieldSize 80 gives VARCHAR(80).
                        if (poArguments.FieldSize == 0)
                        {

                            fieldProperties += " VARCHAR(255) ";

                        }
                        else
                        {

                            fieldProperties += " VARCHAR(" + poArguments.FieldSize.ToString() + ") ";

                        }

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftInteger)
                    {

                        fieldProperties += " INTEGER ";

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftCurrency)
                    {

                        fieldProperties += " DECIMAL(19,4) ";

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftDouble)
                    {

                        fieldProperties += " DOUBLE ";

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftTime || poArguments.FieldType == DBMainFieldTypeEnum.dftDate || poArguments.FieldType == DBMainFieldTypeEnum.dftDateTime)
                    {

                        fieldProperties += " DATETIME ";

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftYesNo)
                    {

                        // Yes/No columns carry NULL DEFAULT 0 in their own text, which is why the
                        // NOT NULL check below leaves them out.
                        fieldProperties += " TINYINT(1) NULL DEFAULT 0  ";

                    }
                }

                // A bitmask test, so other bits in Attributes do not affect it. Example:
                // Attributes with both efaNotNull and efaIndexField set add NOT NULL here and an
                // index afterwards.
                if (poArguments.FieldType != DBMainFieldTypeEnum.dftYesNo && (poArguments.Attributes & ((int)EntityFieldAttributeEnum.efaNotNull)) == (int)EntityFieldAttributeEnum.efaNotNull)
                {

                    fieldProperties += " NOT NULL ";

                }
                if ((poArguments.Attributes & ((int)EntityFieldAttributeEnum.efaKeyField)) == (int)EntityFieldAttributeEnum.efaKeyField)
                {
                    // The key constraint is named idx_ plus the field name, the same name the
                    // index step below would use.
                    fieldProperties += " CONSTRAINT idx_" + poArguments.FieldName + " PRIMARY KEY ";
                }
                CPassThroughQuery oQuery = new CPassThroughQuery();
                oQuery.SQL = fieldProperties;
                poPersistCtx.ExecuteNonQuery(oQuery);
                // Runs only after the column statement has succeeded; if it throws, the catch
                // turns the whole call into false.
                if ((poArguments.Attributes & ((int)EntityFieldAttributeEnum.efaIndexField)) == (int)EntityFieldAttributeEnum.efaIndexField)
                {

                    fieldProperties = " CREATE INDEX idx_" + poArguments.FieldName + " ON " + poArguments.TableName + "(" + poArguments.FieldName + ")";
                    oQuery.SQL = fieldProperties;
                    poPersistCtx.ExecuteNonQuery(oQuery);
                }

            }
            catch
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// Adds a column through ALTER TABLE ... ADD COLUMN with the same type mapping as
        /// AlterField. That mapping differs from CreateTable: integers become INTEGER rather than
        /// INT(10), doubles become DOUBLE rather than FLOAT(53), and AutoNumber gets no INT type.
        /// The two methods build identical type text, so keep them in step when changing it. Any
        /// exception becomes false.
        /// </summary>
        private bool CreateField(IPersistContext poPersistCtx, CFieldInfoArg poArguments)
        {
            try
            {

                string fieldProperties = "ALTER TABLE `" + poArguments.TableName + "`";
                fieldProperties += " ADD COLUMN `" + poArguments.FieldName + "`";

                if (poArguments.FieldType == DBMainFieldTypeEnum.dftAutoNumber)
                {

                    fieldProperties += " AUTO_INCREMENT ";

                }
                else
                {
                    if (poArguments.FieldType == DBMainFieldTypeEnum.dftMemo)
                    {

                        fieldProperties += " LONGTEXT ";

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftText)
                    {

                        // Same 255 fallback as AlterField when FieldSize is 0.
                        if (poArguments.FieldSize == 0)
                        {

                            fieldProperties += " VARCHAR(255) ";

                        }
                        else
                        {

                            fieldProperties += " VARCHAR(" + poArguments.FieldSize.ToString() + ") ";

                        }

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftInteger)
                    {

                        fieldProperties += " INTEGER ";

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftCurrency)
                    {

                        fieldProperties += " DECIMAL(19,4) ";

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftDouble)
                    {

                        fieldProperties += " DOUBLE ";

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftTime || poArguments.FieldType == DBMainFieldTypeEnum.dftDate || poArguments.FieldType == DBMainFieldTypeEnum.dftDateTime)
                    {

                        fieldProperties += " DATETIME ";

                    }
                    else if (poArguments.FieldType == DBMainFieldTypeEnum.dftYesNo)
                    {

                        // As in AlterField, the Yes/No text includes NULL DEFAULT 0, and the NOT
                        // NULL check below skips this type.
                        fieldProperties += " TINYINT(1) NULL DEFAULT 0  ";

                    }
                }

                if (poArguments.FieldType != DBMainFieldTypeEnum.dftYesNo && (poArguments.Attributes & ((int)EntityFieldAttributeEnum.efaNotNull)) == (int)EntityFieldAttributeEnum.efaNotNull)
                {

                    fieldProperties += " NOT NULL ";

                }
                // A key-field bit adds an inline constraint named idx_ plus the field name to the
                // ADD COLUMN statement.
                if ((poArguments.Attributes & ((int)EntityFieldAttributeEnum.efaKeyField)) == (int)EntityFieldAttributeEnum.efaKeyField)
                {
                    fieldProperties += " CONSTRAINT idx_" + poArguments.FieldName + " PRIMARY KEY ";
                }
                CPassThroughQuery oQuery = new CPassThroughQuery();
                oQuery.SQL = fieldProperties;
                poPersistCtx.ExecuteNonQuery(oQuery);
                // The index is created in a second statement; if the column was added and the
                // index fails, the result is false while the new column remains.
                if ((poArguments.Attributes & ((int)EntityFieldAttributeEnum.efaIndexField)) == (int)EntityFieldAttributeEnum.efaIndexField)
                {

                    fieldProperties = " CREATE INDEX idx_" + poArguments.FieldName + " ON " + poArguments.TableName + "(" + poArguments.FieldName + ")";
                    oQuery.SQL = fieldProperties;
                    poPersistCtx.ExecuteNonQuery(oQuery);
                }

            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Copies a source object's tag links and folder memberships onto a target object within
        /// one transaction and returns true when done. Tag links are rewritten with the target's
        /// base type code, full type code and object ID. They keep the source's TagID and
        /// EntityObjectIDName and record the current audit user as creator. Folder links are found
        /// by DocumentID alone. Existing links on the target are not checked, so calling this twice
        /// leaves two copies of each link.
        /// </summary>
        private bool InheritObjectLinks(IPersistContext poPersistCtx, CLoadInhertitObjectInfo poArguments)
        {
            string existingLinkID = string.Empty;
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // Formatted once, so every inserted row gets the same CreatedDate and ModifiedDate
            // text.
            string currentDate = poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());
            CAutoValueGenerator oValueGen = new CAutoValueGenerator();

            // moddmsHelper.GetBaseEntityTypeCode supplies both base codes: the source's selects
            // the rows to copy, and the target's is written into the copies.
            int baseEntityTypeFrom = moddmsHelper.GetBaseEntityTypeCode(poArguments.CopyFromEntityTypecode);

            int baseEntityTypeTo = moddmsHelper.GetBaseEntityTypeCode(poArguments.CopyToEntityTypecode);
            poPersistCtx.BeginTrans();

            //tblEntityTagLink       

            oQuery.SQL = "SELECT EntityObjectIDName,TagID FROM tblEntityTagLink WHERE tblEntityTagLink.BaseEntityTypeCode = " + baseEntityTypeFrom.ToString() + " AND tblEntityTagLink.EntityObjectID = " + poArguments.CopyFromEntityID.ToString();
            DataTable odt = poPersistCtx.Execute(oQuery);

            if ((odt != null) && (odt.Rows.Count > 0))
            {
                foreach (DataRow dr in odt.Rows)
                {
                    // Each copied row takes a fresh ID from the generator before its INSERT is
                    // built.
                    existingLinkID = oValueGen.GetNextID(poPersistCtx, 21);
                    oQuery.SQL = " INSERT INTO tblEntityTagLink (EntityTagLinkID,BaseEntityTypeCode,EntityTypeCode,EntityObjectID,EntityObjectIDName,TagID,CreatorID,CreatedDate,ModifiedDate) VALUES (";
                    oQuery.SQL += existingLinkID + "," + baseEntityTypeTo.ToString() + "," + poArguments.CopyToEntityTypecode.ToString() + "," + poArguments.CopyToEntityID.ToString();
                    // EntityObjectIDName is copied from the source row, so the target's tag links
                    // show the source's cached name.
                    oQuery.SQL += "," + poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["EntityObjectIDName"]), false, 255) + "," + Convert.ToString(dr["TagID"]) + "," + poPersistCtx.UserAuditID.ToString() + "," + currentDate + "," + currentDate + ")";
                    poPersistCtx.ExecuteNonQuery(oQuery);
                }
            }

            //tblFolderDocLink
            oQuery.SQL = "SELECT FolderID FROM tblFolderDocLink WHERE tblFolderDocLink.DocumentID = " + poArguments.CopyFromEntityID.ToString();
            // Only FolderID is read; the copy takes the target's ID as DocumentID and new
            // timestamps.
            odt = poPersistCtx.Execute(oQuery);
            if ((odt != null) && (odt.Rows.Count > 0))
            {
                foreach (DataRow dr in odt.Rows)
                {
                    existingLinkID = oValueGen.GetNextID(poPersistCtx, 14);
                    oQuery.SQL = " INSERT INTO tblFolderDocLink (FolderDocLinkID,DocumentID,FolderID,CreatedDate,ModifiedDate) VALUES (";
                    oQuery.SQL += existingLinkID + "," + poArguments.CopyToEntityID.ToString() + "," + Convert.ToString(dr["FolderID"]) + "," + currentDate + "," + currentDate + ")";
                    poPersistCtx.ExecuteNonQuery(oQuery);
                }
            }
            poPersistCtx.EndTrans();
            return true;
        }
        /// <summary>
        /// Makes a draft copy of a published document inside one transaction. It creates a new
        /// tblDocument row with a negative ID whose DraftOf points at the original, plus a copy of
        /// the original's row in its document-type table. On return, poArguments.EntityID holds the
        /// draft ID and EntityTypeCode holds the negated type code, which PublishDraft expects
        /// later. Example: document 57 of type 2003, with no existing row -57, yields EntityID -57
        /// and EntityTypeCode -2003.
        /// </summary>
        private bool CreateDraftOfDocument(IPersistContext poPersistCtx, CLoadObjectInfo poArguments)
        {
            string draftID = string.Empty;
            string sColumns = string.Empty;
            string sValues = string.Empty;
            string sTableName = string.Empty;
            string sPrimaryKey = string.Empty;
            CPassThroughQuery oQuery = new CPassThroughQuery();
            string currentDate = poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());

            poPersistCtx.BeginTrans();

            //tblDocument
            oQuery.SQL = "SELECT DocumentID FROM tblDocument WHERE DocumentID = " + ((-1) * (poArguments.EntityID)).ToString();
            // The preferred draft ID is the negated original ID; the scalar call's "0" fallback is
            // taken to mean that no row holds that ID.
            if (poPersistCtx.ExecuteScalar(oQuery, "0") == "0")
            {
                draftID = ((-1) * (poArguments.EntityID)).ToString();
            }
            else
            {
                // When -EntityID is already taken, a generated ID with a minus sign in front is
                // used instead. Example: generator value 903 gives -903.
                CAutoValueGenerator oValueGen = new CAutoValueGenerator();
                draftID = "-" + oValueGen.GetNextID(poPersistCtx, 2);
            }
            oQuery.SQL = " INSERT INTO tblDocument (DocumentID,DocTypeCode,ParentDataEntityTypeCode,ParentDataEntityObjectID,ParentDataEntityObjectIDName,DraftOf,DocumentTitle,ListOrder,CreatorID,OwnerID,OwningGroupID,DocState,MajorVersion,MinorVersion,CreatedDate,ModifiedDate,ModifiedByUserID,VersionsLimit,LockedOn,IsInWorkflow,ExpiryDate,OnHold,IsVital,MarkForDeletion) ";
            // Copies title, parent link, versions and flags from the original. Ownership is reset
            // to the current user and primary group, ListOrder to 0, DocState to published,
            // LockedOn to NULL and IsInWorkflow to false. DraftOf stores the original ID.
            oQuery.SQL += " SELECT " + draftID + ",DocTypeCode,ParentDataEntityTypeCode,ParentDataEntityObjectID,ParentDataEntityObjectIDName," + poArguments.EntityID.ToString() + ",DocumentTitle,0," + poPersistCtx.UserAuditID.ToString() + "," + poPersistCtx.UserID.ToString() + "," + poPersistCtx.PrimaryGroupID.ToString() + "," + ((int)DocumentStateEnum.dsPublished).ToString() + ",MajorVersion,MinorVersion," + currentDate + "," + currentDate + ",ModifiedByUserID,VersionsLimit,NULL," + poPersistCtx.Adaptor().DBBool(false) + ",ExpiryDate,OnHold,IsVital,MarkForDeletion ";
            oQuery.SQL += " FROM tblDocument WHERE DocumentID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            // Reads the type code back from the inserted draft row, so a missing source row leaves
            // sDocTypeCode empty and skips the type-table copy.
            oQuery.SQL = "SELECT DocTypeCode FROM tblDocument WHERE DocumentID = " + draftID;
            string sDocTypeCode = poPersistCtx.ExecuteScalar(oQuery, "");
            if (sDocTypeCode.Length > 0)
            {
                // Lists the non-virtual fields of the entity registered for this document type;
                // their SchemaName values become the column list and, except for the key, the
                // SELECT list.
                oQuery.SQL = "SELECT tblEntity.SchemaName AS EntityName,tblFieldList.SchemaName,IsPrimaryKey FROM tblFieldList INNER JOIN tblEntity ON (tblEntity.EntityID = tblFieldList.EntityID AND tblFieldList.IsVirtual = 0) WHERE tblEntity.EntityTypeCode = " + sDocTypeCode;
                DataTable odt = poPersistCtx.Execute(oQuery);
                if ((odt != null) && (odt.Rows.Count > 0))
                {
                    foreach (DataRow dr in odt.Rows)
                    {
                        sColumns += "," + Convert.ToString(dr["SchemaName"]);
                        // The table name is taken from each row in turn, and the last one read is
                        // used.
                        sTableName = Convert.ToString(dr["EntityName"]);
                        if (!Convert.ToBoolean(dr["IsPrimaryKey"]))
                        {
                            sValues += "," + Convert.ToString(dr["SchemaName"]);
                        }
                        else
                        {
                            sPrimaryKey = Convert.ToString(dr["SchemaName"]);
                            // The key column receives the draft ID as a literal, so the copied
                            // type-table row is keyed to the draft while every other column keeps
                            // the original's value.
                            sValues += "," + draftID;
                        }
                    }
                    // Removes the leading comma that each loop pass prepends.
                    sValues = sValues.Substring(1);
                    sColumns = sColumns.Substring(1);
                }
                oQuery.SQL = " INSERT INTO " + sTableName + " (" + sColumns + ") SELECT " + sValues;
                oQuery.SQL += " FROM " + sTableName + " WHERE " + sPrimaryKey + " = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(oQuery);
            }
            // Convert.ToInt32 accepts the leading minus sign, so the draft ID goes back to the
            // caller as a negative int.
            poArguments.EntityID = Convert.ToInt32(draftID);

            // Without a document type the draft gets the plain etcDocumentDraft code; otherwise
            // the type code is negated by putting a minus sign in front of its text.
            if (String.IsNullOrEmpty(sDocTypeCode))
                poArguments.EntityTypeCode = (int)EntityTypeCodeEnum.etcDocumentDraft;
            else
                poArguments.EntityTypeCode = Convert.ToInt32(("-") + sDocTypeCode);
            poPersistCtx.EndTrans();
            return true;
        }
        /// <summary>
        /// Turns a draft back into a published document in one transaction. A draft with no DraftOf
        /// value was never published, so its rows just get the sign of their ID flipped. A draft of
        /// an existing document is merged into that document: version rows, metadata and the
        /// type-table row move to the existing ID, and the draft's tblDocument row is deleted. In
        /// both cases dependent rows then move from the draft base code to etcDocument. Returns
        /// false without touching the database unless the base type is etcDocumentDraft.
        /// </summary>
        private bool PublishDraft(IPersistContext poPersistCtx, CLoadObjectInfo poArguments)
        {
            string draftID = string.Empty;
            string sDocTypeCode = string.Empty;
            string sDocTypeTableName = string.Empty;
            string sPrimaryKey = string.Empty;
            string sDraftDocTypeCode = string.Empty;
            string sDraftDocTypeTableName = string.Empty;
            string sDraftPrimaryKey = string.Empty;
            CPassThroughQuery oQuery = new CPassThroughQuery();
            string currentDate = poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());

            if (moddmsHelper.GetBaseEntityTypeCode(poArguments.EntityTypeCode) != ((int)EntityTypeCodeEnum.etcDocumentDraft))
                return false;

            poPersistCtx.BeginTrans();
            oQuery.SQL = " SELECT DraftOf FROM tblDocument WHERE tblDocument.DocumentID = " + poArguments.EntityID.ToString();
            // draftID first holds DraftOf, the ID of the document this draft was made from; in
            // both branches it ends up as the ID that everything is moved to.
            draftID = poPersistCtx.ExecuteScalar(oQuery, "");

            oQuery.SQL = " SELECT DocTypeCode FROM tblDocument WHERE tblDocument.DocumentID = " + poArguments.EntityID.ToString();
            // The draft's type code, table name and key column are read before any ID changes,
            // because later statements need them.
            sDocTypeCode = poPersistCtx.ExecuteScalar(oQuery, "");
            if (sDocTypeCode.Length > 0)
            {
                oQuery.SQL = " SELECT SchemaName FROM tblEntity WHERE tblEntity.EntityTypeCode = " + sDocTypeCode;
                sDocTypeTableName = poPersistCtx.ExecuteScalar(oQuery, "");
                oQuery.SQL = " SELECT tblFieldList.SchemaName FROM tblEntity INNER JOIN tblFieldList ON (tblEntity.EntityID = tblFieldList.EntityID) WHERE tblEntity.EntityTypeCode = " + sDocTypeCode + " AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
                sPrimaryKey = poPersistCtx.ExecuteScalar(oQuery, "");
            }

            // An empty result selects the never-published path.
            if (String.IsNullOrEmpty(draftID))
            {
                //publishing a new draft
                draftID = ((-1) * (poArguments.EntityID)).ToString();

                // The published ID is the draft ID with its sign flipped; the version numbers from
                // the arguments are written at the same time. Example: draft -57 becomes 57.
                oQuery.SQL = " UPDATE tblDocument SET DocumentID = " + draftID + ",MajorVersion = " + poArguments.MajorVersion.ToString() + ",MinorVersion = " + poArguments.MinorVersion.ToString() + ",ModifiedDate = " + currentDate + " WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(oQuery);

                // Version rows follow the document to its new ID so they stay attached to it.
                oQuery.SQL = " UPDATE tblDocVersions SET DocumentID = " + draftID + ",ModifiedDate = " + currentDate + " WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(oQuery);

                if (sDocTypeTableName.Length > 0)
                {
                    // The type-table row is re-keyed only when the document type has a registered
                    // table; Box applies the adaptor's quoting to the table name.
                    oQuery.SQL = "UPDATE " + poPersistCtx.Adaptor().Box(sDocTypeTableName) + " SET " + sPrimaryKey + " = " + draftID + " WHERE " + sPrimaryKey + " = " + poArguments.EntityID.ToString();
                    poPersistCtx.ExecuteNonQuery(oQuery);
                }

                //tblExtLabelAce
                oQuery.SQL = "UPDATE tblExtLabelAce SET BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + ",EntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",EntityObjectID = " + draftID + ",ModifiedDate = " + currentDate + " WHERE BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(oQuery);


            }
            else
            {
                // publishing an existing document entity
                oQuery.SQL = " SELECT DocTypeCode FROM tblDocument WHERE tblDocument.DocumentID = " + draftID;
                // The target document's own type code may differ from the draft's, so its table
                // and key are looked up separately for the delete below.
                sDraftDocTypeCode = poPersistCtx.ExecuteScalar(oQuery, "");
                if (sDraftDocTypeCode.Length > 0)
                {
                    oQuery.SQL = " SELECT SchemaName FROM tblEntity WHERE tblEntity.EntityTypeCode = " + sDraftDocTypeCode;
                    sDraftDocTypeTableName = poPersistCtx.ExecuteScalar(oQuery, "");
                    oQuery.SQL = " SELECT tblFieldList.SchemaName FROM tblEntity INNER JOIN tblFieldList ON (tblEntity.EntityID = tblFieldList.EntityID) WHERE tblEntity.EntityTypeCode = " + sDraftDocTypeCode + " AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
                    sDraftPrimaryKey = poPersistCtx.ExecuteScalar(oQuery, "");
                }
                // RetailCurrentVersion decides what happens to the target's current files, the
                // tblDocVersions rows whose FileMajorVersion is -1. When it is set, they are
                // stamped with the target's present MajorVersion and MinorVersion and kept as
                // history; otherwise they are deleted.
                if (poArguments.RetailCurrentVersion)
                {
                    oQuery.SQL = " SELECT MajorVersion,MinorVersion FROM tblDocument WHERE DocumentID = " + draftID;
                    DataTable odtVersions = poPersistCtx.Execute(oQuery);
                    if ((odtVersions != null) && (odtVersions.Rows.Count > 0))
                    {
                        foreach (DataRow dr in odtVersions.Rows)
                        {

                            // Each returned version pair stamps the same set of rows, so with one
                            // tblDocument row per ID this is a single update.
                            oQuery.SQL = " UPDATE tblDocVersions SET FileMajorVersion = " + Convert.ToString(dr["MajorVersion"]) + ",FileMinorVersion = " + Convert.ToString(dr["MinorVersion"]) + ",ModifiedDate = " + currentDate + " WHERE DocumentID = " + draftID + " AND FileMajorVersion = -1";
                            poPersistCtx.ExecuteNonQuery(oQuery);
                        }
                    }
                }
                else
                {
                    oQuery.SQL = " DELETE FROM tblDocVersions WHERE DocumentID = " + draftID + " AND FileMajorVersion = -1";
                    poPersistCtx.ExecuteNonQuery(oQuery);
                }

                // Must come after the step above: once the draft's version rows carry the target
                // ID, the -1 filter would also match them and stamp or delete the draft's files.
                oQuery.SQL = " UPDATE tblDocVersions SET DocumentID = " + draftID + ",ModifiedDate = " + currentDate + " WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(oQuery);

                oQuery.SQL = " SELECT DocTypeCode,ParentDataEntityTypeCode,ParentDataEntityObjectID,ParentDataEntityObjectIDName,DocumentTitle,ExpiryDate FROM tblDocument WHERE DocumentID = " + poArguments.EntityID.ToString();
                // Only these six columns are carried from the draft to the target; other target
                // columns keep their values, apart from the state, lock, version and modification
                // fields set below.
                DataTable odt = poPersistCtx.Execute(oQuery);
                if ((odt != null) && (odt.Rows.Count > 0))
                {
                    foreach (DataRow dr in odt.Rows)
                    {
                        // Each column is tested for DBNull, so a NULL in the draft becomes NULL in
                        // the target rather than an empty literal.
                        if (dr["DocTypeCode"] != DBNull.Value)
                            oQuery.SQL = " UPDATE tblDocument SET DocTypeCode = " + Convert.ToString(dr["DocTypeCode"]);
                        else
                            oQuery.SQL = " UPDATE tblDocument SET DocTypeCode = NULL";
                        if (dr["ParentDataEntityTypeCode"] != DBNull.Value)
                            oQuery.SQL += ",ParentDataEntityTypeCode = " + Convert.ToString(dr["ParentDataEntityTypeCode"]);
                        else
                            oQuery.SQL += ",ParentDataEntityTypeCode = NULL";
                        if (dr["ParentDataEntityObjectID"] != DBNull.Value)
                            oQuery.SQL += ",ParentDataEntityObjectID = " + Convert.ToString(dr["ParentDataEntityObjectID"]);
                        else
                            oQuery.SQL += ",ParentDataEntityObjectID = NULL";
                        if (dr["ParentDataEntityObjectIDName"] != DBNull.Value)
                            oQuery.SQL += ",ParentDataEntityObjectIDName = " + poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["ParentDataEntityObjectIDName"]), false, 255);
                        else
                            oQuery.SQL += ",ParentDataEntityObjectIDName = NULL";
                        if (dr["DocumentTitle"] != DBNull.Value)
                            oQuery.SQL += ",DocumentTitle = " + poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["DocumentTitle"]), false, 255);
                        else
                            oQuery.SQL += ",DocumentTitle = NULL";
                        if (dr["ExpiryDate"] != DBNull.Value)
                            oQuery.SQL += ",ExpiryDate = " + poPersistCtx.Adaptor().DBDate(Convert.ToDateTime(dr["ExpiryDate"]));
                        else
                            oQuery.SQL += ",ExpiryDate = NULL";
                        // Publishing also releases any checkout: CheckedOutFileName,
                        // LockHolderUserID and LockedOn are cleared and DocState becomes
                        // published.
                        oQuery.SQL += ",DocState = " + ((int)DocumentStateEnum.dsPublished).ToString() + ",CheckedOutFileName = NULL,LockHolderUserID = NULL,MajorVersion = " + poArguments.MajorVersion.ToString() + ",MinorVersion = " + poArguments.MinorVersion.ToString() + ",ModifiedDate = " + currentDate + ",ModifiedByUserID = " + poPersistCtx.UserID.ToString() + ",LockedOn = NULL ";
                        oQuery.SQL += " WHERE DocumentID = " + draftID;

                        poPersistCtx.ExecuteNonQuery(oQuery);
                    }

                }

                // The target's old type-table row is deleted before the draft's row takes its key
                // value; otherwise two rows would share that key.
                if (sDraftDocTypeTableName.Length > 0)
                {
                    oQuery.SQL = "DELETE FROM " + poPersistCtx.Adaptor().Box(sDraftDocTypeTableName) + " WHERE " + sDraftPrimaryKey + " = " + draftID + "";
                    poPersistCtx.ExecuteNonQuery(oQuery);
                }
                if (sDocTypeTableName.Length > 0)
                {
                    oQuery.SQL = "UPDATE " + poPersistCtx.Adaptor().Box(sDocTypeTableName) + " SET " + sPrimaryKey + " = " + draftID + " WHERE " + sPrimaryKey + " = " + poArguments.EntityID.ToString();
                    poPersistCtx.ExecuteNonQuery(oQuery);

                }

                // The target's own tag and folder links are deleted so that only the draft's
                // links, moved below, remain.
                oQuery.SQL = "DELETE FROM tblEntityTagLink WHERE BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + " AND EntityObjectID = " + draftID;
                poPersistCtx.ExecuteNonQuery(oQuery);


                oQuery.SQL = "DELETE FROM tblFolderDocLink WHERE DocumentID = " + draftID;
                poPersistCtx.ExecuteNonQuery(oQuery);

                // The draft's tblDocument row goes last; its version and type-table rows already
                // carry the target ID.
                oQuery.SQL = "DELETE FROM tblDocument WHERE DocumentID = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(oQuery);
            }
            // move Dependencies for CORE ENTITIES

            //tblComment
            oQuery.SQL = "UPDATE tblComment SET BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + ",EntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",EntityObjectID = " + draftID + ",ModifiedDate = " + currentDate + " WHERE BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);
            //tblEntityTagLink
            oQuery.SQL = "UPDATE tblEntityTagLink SET BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + ",EntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",EntityObjectID = " + draftID + ",ModifiedDate = " + currentDate + " WHERE BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);
            //tblEntityLink
            oQuery.SQL = "UPDATE tblEntityLink SET LinkFromBaseETC = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + ",LinkFromEntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",LinkFromEntityObjectID = " + draftID + ",ModifiedDate = " + currentDate + " WHERE LinkFromBaseETC = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + " AND LinkFromEntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);
            oQuery.SQL = "UPDATE tblEntityLink SET LinkToBaseETC = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + ",LinkToEntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",LinkToEntityObjectID = " + draftID + ",ModifiedDate = " + currentDate + " WHERE LinkToBaseETC = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + " AND LinkToEntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            //tblFolderDocLink
            oQuery.SQL = "UPDATE tblFolderDocLink SET DocumentID = " + draftID + ",ModifiedDate = " + currentDate + " WHERE DocumentID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            //tblEntityProcessLink
            oQuery.SQL = "UPDATE tblEntityProcessLink SET BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + ",EntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",EntityObjectID = " + draftID + ",ModifiedDate = " + currentDate + " WHERE BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            //tblAuditTrail
            oQuery.SQL = "UPDATE tblAuditTrail SET EntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + ",EntityObjectID = " + draftID + " WHERE EntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);
            poPersistCtx.EndTrans();
            return true;
        }

        /// <summary>
        /// Reverses publication in one transaction. The document's tblDocument, tblDocVersions and
        /// type-table rows get their ID negated. Comments, tags, entity links, folder links, label
        /// entries and process links move to the etcDocumentDraft base code with negated type codes
        /// and object IDs. Example: document 57 of type 2003 becomes -57, and its comments carry
        /// type code -2003. Returns false without any SQL unless the base type is etcDocument.
        /// PublishDraft's path for a draft with no DraftOf flips these IDs and codes back.
        /// </summary>
        private bool UnPublishDocument(IPersistContext poPersistCtx, CLoadObjectInfo poArguments)
        {
            string sDocTypeCode = string.Empty;
            string sTableName = string.Empty;
            string sPrimaryKey = string.Empty;
            // One timestamp is taken so every moved row gets the same ModifiedDate.
            DateTime myDate = modDateTime.UTCNow();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            if (moddmsHelper.GetBaseEntityTypeCode(poArguments.EntityTypeCode) != ((int)EntityTypeCodeEnum.etcDocument))
                return false;
            poPersistCtx.BeginTrans();

            oQuery.SQL = " SELECT DocTypeCode FROM tblDocument WHERE tblDocument.DocumentID = " + poArguments.EntityID.ToString();
            sDocTypeCode = poPersistCtx.ExecuteScalar(oQuery, "");
            // Without a type code the table name stays empty, so the type-table step below is
            // skipped.
            if (sDocTypeCode.Length > 0)
            {
                oQuery.SQL = " SELECT SchemaName FROM tblEntity WHERE tblEntity.EntityTypeCode = " + sDocTypeCode;
                sTableName = poPersistCtx.ExecuteScalar(oQuery, "");
                oQuery.SQL = " SELECT tblFieldList.SchemaName FROM tblEntity INNER JOIN tblFieldList ON (tblEntity.EntityID = tblFieldList.EntityID) WHERE tblEntity.EntityTypeCode = " + sDocTypeCode + " AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
                sPrimaryKey = poPersistCtx.ExecuteScalar(oQuery, "");
            }

            oQuery.SQL = "UPDATE tblDocument SET DocumentID = " + ((-1) * (poArguments.EntityID)).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " WHERE DocumentID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            oQuery.SQL = "UPDATE tblDocVersions SET DocumentID = " + ((-1) * (poArguments.EntityID)).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " WHERE DocumentID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            if (sTableName.Length > 0)
            {
                // Box quotes the table name through the adaptor; the key column name is inserted
                // exactly as read from tblFieldList.
                oQuery.SQL = "UPDATE " + poPersistCtx.Adaptor().Box(sTableName) + " SET " + sPrimaryKey + " = " + ((-1) * (poArguments.EntityID)).ToString() + " WHERE " + sPrimaryKey + " = " + poArguments.EntityID.ToString();
                poPersistCtx.ExecuteNonQuery(oQuery);
            }

            //move Dependencies
            //tblComment
            oQuery.SQL = "UPDATE tblComment SET BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + ",EntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",EntityObjectID = " + ((-1) * (poArguments.EntityID)).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " WHERE BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            //tblEntityTagLink        
            oQuery.SQL = "UPDATE tblEntityTagLink SET BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + ",EntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",EntityObjectID = " + ((-1) * (poArguments.EntityID)).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " WHERE BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);


            //tblEntityLink
            oQuery.SQL = "UPDATE tblEntityLink SET LinkFromBaseETC = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + ",LinkFromEntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",LinkFromEntityObjectID = " + ((-1) * (poArguments.EntityID)).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " WHERE LinkFromBaseETC = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + " AND LinkFromEntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);
            oQuery.SQL = "UPDATE tblEntityLink SET LinkToBaseETC = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + ",LinkToEntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",LinkToEntityObjectID = " + ((-1) * (poArguments.EntityID)).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " WHERE LinkToBaseETC = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + " AND LinkToEntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            //tblFolderDocLink
            oQuery.SQL = "UPDATE tblFolderDocLink SET DocumentID = " + ((-1) * (poArguments.EntityID)).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " WHERE DocumentID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            //tblExtLabelAce
            oQuery.SQL = "UPDATE tblExtLabelAce SET BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + ",EntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",EntityObjectID = " + ((-1) * (poArguments.EntityID)).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " WHERE BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            //tblEntityProcessLink
            oQuery.SQL = "UPDATE tblEntityProcessLink SET BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocumentDraft)).ToString() + ",EntityTypeCode = " + ((-1) * (poArguments.EntityTypeCode)).ToString() + ",EntityObjectID = " + ((-1) * (poArguments.EntityID)).ToString() + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(myDate) + " WHERE BaseEntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcDocument)).ToString() + " AND EntityObjectID = " + poArguments.EntityID.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);
            poPersistCtx.EndTrans();
            return true;
        }
        /// <summary>
        /// Registers a draft entity beside an existing entity. It writes a tblEntity row with the
        /// negated EntityID and EntityTypeCode, tblEntityMap rows, and a tblStringData label for
        /// the negated type code. Document-based entities become etDocTypeDraftEntity and all
        /// others etDataDraftEntity. It opens no transaction and returns true when it completes.
        /// Example: EntityID 42 with type code 2003 produces entity -42 with type code -2003 and
        /// LinkedTo 42.
        /// </summary>
        private bool MapVirtualDraftEntities(IPersistContext poPersistCtx, CLoadEntityInfo poArguments)
        {
            EntityTypeEnum enmEntityType = EntityTypeEnum.etDataEntity;
            string entityMapID = string.Empty;
            CPassThroughQuery oQuery = new CPassThroughQuery();
            string id = "-" + poArguments.EntityID.ToString();
            string entityTypeCode = "-" + poArguments.EntityTypeCode.ToString();
            string draftEntityTypeCodeName = poArguments.DraftEntityTypeCodeName;
            // Removes spaces, lower-cases the name and turns hyphens into underscores. Example:
            // Sales-Order Draft becomes sales_orderdraft. This value goes into LogicalName, while
            // CollectionName receives the raw name followed by drafts.
            string draftEntityCollection = draftEntityTypeCodeName.Replace(" ", "").ToLower();
            draftEntityCollection = draftEntityCollection.Replace("-", "_").ToLower();

            if (moddmsHelper.GetBaseEntityTypeCode(poArguments.EntityTypeCode) == ((int)EntityTypeCodeEnum.etcDocument))
                enmEntityType = EntityTypeEnum.etDocTypeDraftEntity;
            else
                enmEntityType = EntityTypeEnum.etDataDraftEntity;

            // enter master entity as a normal view
            System.Text.StringBuilder sqlinsertEntity = new System.Text.StringBuilder();
            sqlinsertEntity.Append(" INSERT INTO tblEntity (EntityID,EntityName,Description,EntityType,SchemaName,Alias,LogicalName,CollectionName,IsIntersect,IsCustomEntity,ModifiedDate,CreatorID,IsSecureEntity,IsAudited,IsHidden,IsPKPlatformGenerated,PublishState,EntityTypeCode,CreatedDate,IsVirtual,IsLookupEntity,IsChildEntity,IsReplicated,LinkedTo,InheritsFrom,DBMask,AssociatedEntityLinkMask) VALUES (");
            sqlinsertEntity.Append(id + "," + poPersistCtx.Adaptor().DBStringW(draftEntityTypeCodeName, false, 255) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBStringW(draftEntityTypeCodeName, false, 255) + ",");
            sqlinsertEntity.Append(((int)enmEntityType).ToString() + ",");
            // SchemaName and Alias both receive the schema name wrapped in square brackets.
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBStringW(("[" + poArguments.SchemaName + "]"), false, 255) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBStringW(("[" + poArguments.SchemaName + "]"), false, 255) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBStringW(draftEntityCollection, false, 255) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBStringW(draftEntityTypeCodeName + "drafts", false, 255) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
            sqlinsertEntity.Append(poPersistCtx.UserID.ToString() + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
            sqlinsertEntity.Append(entityTypeCode + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(true) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(false) + ",");
            // LinkedTo points back at the positive entity this draft belongs to; InheritsFrom,
            // DBMask and AssociatedEntityLinkMask are fixed literals.
            sqlinsertEntity.Append(poArguments.EntityID.ToString() + ",");
            sqlinsertEntity.Append("-1,"); //InheritsFrom
            sqlinsertEntity.Append("0,"); //DBMask
            sqlinsertEntity.Append("1)"); //AssociatedEntityLinkMask
            oQuery.SQL = sqlinsertEntity.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);


            // Copies the inheritance list of the etcDocumentDraft template entity, whatever kind
            // of draft is being made.
            sqlinsertEntity = new System.Text.StringBuilder("SELECT tblEntityMap.InheritedEntityID FROM tblEntityMap INNER JOIN tblEntity ON (tblEntityMap.EntityID = tblEntity.EntityID) WHERE tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocumentDraft).ToString());
            oQuery.SQL = sqlinsertEntity.ToString();
            DataTable odt = poPersistCtx.Execute(oQuery);
            CAutoValueGenerator oValueGen = new CAutoValueGenerator();

            // If the template has no map rows, neither its rows nor the map row to the source
            // entity are added.
            if (odt.Rows.Count > 0)
            {
                foreach (DataRow dr in odt.Rows)
                {
                    entityMapID = oValueGen.GetNextID(poPersistCtx, 51);
                    sqlinsertEntity = new System.Text.StringBuilder("INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (");
                    sqlinsertEntity.Append(entityMapID);
                    sqlinsertEntity.Append("," + id);
                    sqlinsertEntity.Append("," + Convert.ToString(dr["InheritedEntityID"]));
                    sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                    sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                    sqlinsertEntity.Append(")");
                    oQuery.SQL = sqlinsertEntity.ToString();
                    poPersistCtx.ExecuteNonQuery(oQuery);
                }

                // After the template's entries, one more map row links the draft to the source
                // entity, so the draft inherits the source's fields as well.
                entityMapID = oValueGen.GetNextID(poPersistCtx, 51);
                sqlinsertEntity = new System.Text.StringBuilder("INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (");
                sqlinsertEntity.Append(entityMapID);
                sqlinsertEntity.Append("," + id);
                sqlinsertEntity.Append("," + poArguments.EntityID.ToString());
                sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                sqlinsertEntity.Append(")");
                oQuery.SQL = sqlinsertEntity.ToString();
                poPersistCtx.ExecuteNonQuery(oQuery);
            }

            // Labels the negated type code under EnumTypeName EntityTypeCodeEnum, with DataLabel
            // set to the raw draft name.
            string stringDataID = oValueGen.GetNextID(poPersistCtx, 13);
            sqlinsertEntity = new System.Text.StringBuilder("INSERT INTO tblStringData (StringDataID,EnumTypeName,DataValue,DataLabel,CreatedDate,ModifiedDate,Deleted) VALUES (");
            sqlinsertEntity.Append(stringDataID);
            sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBStringW("EntityTypeCodeEnum", false, 255));
            sqlinsertEntity.Append("," + entityTypeCode);
            sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBStringW(draftEntityTypeCodeName, false, 255));
            sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
            sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
            sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBBool(false));
            sqlinsertEntity.Append(")");
            oQuery.SQL = sqlinsertEntity.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            return true;
        }

        /// <summary>
        /// Creates one virtual linking entity for each system entity that the query returns from
        /// the process-log, document-tag, document-folder and entity-link type codes, each tied to
        /// the document type in poArguments. Each new tblEntity row copies most flags and names
        /// from its template row and gets a new EntityID and data-entity type code. It is LinkedTo
        /// the document type, InheritsFrom the template, and mapped to the template in
        /// tblEntityMap. PublishDocTypeSystemRelationship later finds these entities by that
        /// InheritsFrom and LinkedTo pair. No transaction is opened here.
        /// </summary>
        private bool MapVirtualDocTypeEntities(IPersistContext poPersistCtx, CLoadEntityInfo poArguments)
        {
            System.Text.StringBuilder sqlinsertEntity = new System.Text.StringBuilder();
            string sKeyFieldListID = string.Empty;
            string entityMapID = string.Empty;
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT * FROM tblEntity  WHERE (EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcProcessLog).ToString() + " OR EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocTag).ToString() + " OR EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocFolder).ToString() + ") OR EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcEntityLink).ToString() + " AND IsVirtual = " + poPersistCtx.Adaptor().DBBool(false);
            DataTable odt = poPersistCtx.Execute(oQuery);
            if (odt.Rows.Count > 0)
            {
                CAutoValueGenerator oValueGenerator = new CAutoValueGenerator();
                // The two argument objects are reused on every pass; the calls below overwrite
                // their EntityID and EntityTypeCode.
                CGetEntityIDArgs oGetExistingEntityIDArgs = new CGetEntityIDArgs();
                CEntityTypeArgs oGetNewEntityTypeCodeArgs = new CEntityTypeArgs();
                oGetNewEntityTypeCodeArgs.EntityType = EntityTypeEnum.etDataEntity;
                foreach (DataRow dr in odt.Rows)
                {
                    // Both helpers read current maximums, so each tblEntity insert must run before
                    // the next pass asks again, or the same ID and code would be handed out twice.
                    GetNewEntityID(poPersistCtx, oGetExistingEntityIDArgs);
                    GetNewEntityTypeCode(poPersistCtx, oGetNewEntityTypeCodeArgs);
                    EntityTypeCodeEnum entityTypecode = (EntityTypeCodeEnum)dr["EntityTypeCode"];
                    if (entityTypecode == EntityTypeCodeEnum.etcEntityLink)
                    {
                        // EntityName follows a fixed pattern for each template type. Example:
                        // EntityTypeCodeName Invoice gives EntityInvoiceLink, InvoiceProcessLink,
                        // InvoiceTagLink or FolderInvoiceLink.
                        sKeyFieldListID = "Entity" + poArguments.EntityTypeCodeName + "Link";
                    }
                    else if (entityTypecode == EntityTypeCodeEnum.etcProcessLog)
                    {
                        sKeyFieldListID = poArguments.EntityTypeCodeName + "ProcessLink";
                    }
                    else if (entityTypecode == EntityTypeCodeEnum.etcDocTag)
                    {
                        sKeyFieldListID = poArguments.EntityTypeCodeName + "TagLink";
                    }
                    else if (entityTypecode == EntityTypeCodeEnum.etcDocFolder)
                    {
                        sKeyFieldListID = "Folder" + poArguments.EntityTypeCodeName + "Link";
                    }

                    sqlinsertEntity = new System.Text.StringBuilder(" INSERT INTO tblEntity (EntityID,EntityName,Description,EntityType,SchemaName,Alias,LogicalName,CollectionName,IsIntersect,IsCustomEntity,ModifiedDate,CreatorID,IsSecureEntity,IsAudited,IsHidden,IsPKPlatformGenerated,PublishState,EntityTypeCode,CreatedDate,IsVirtual,IsLookupEntity,IsChildEntity,IsReplicated,LinkedTo,InheritsFrom,DBMask,AssociatedEntityLinkMask) VALUES (");
                    sqlinsertEntity.Append(oGetExistingEntityIDArgs.EntityID.ToString() + "," + poPersistCtx.Adaptor().DBStringW(sKeyFieldListID, false, 255) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["Description"]) ?? "", false, 255) + ",");
                    sqlinsertEntity.Append(((int)EntityTypeEnum.etDataEntity).ToString() + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["SchemaName"]) ?? "", false, 255) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["Alias"]) ?? "", false, 255) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["LogicalName"]) ?? "", false, 255) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["CollectionName"]) ?? "", false, 255) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsIntersect"])) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsCustomEntity"])) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
                    sqlinsertEntity.Append(poPersistCtx.UserID.ToString() + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsSecureEntity"])) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsAudited"])) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsHidden"])) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsPKPlatformGenerated"])) + ",");
                    // PublishState goes through Convert.ToBoolean, so any nonzero template value
                    // is written as true.
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["PublishState"])) + ",");
                    sqlinsertEntity.Append(oGetNewEntityTypeCodeArgs.EntityTypeCode.ToString() + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(true) + ",");//IsVirtual
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsLookupEntity"])) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsChildEntity"])) + ",");
                    sqlinsertEntity.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsReplicated"])) + ",");
                    // LinkedTo and InheritsFrom tie the new entity to the document type and to its
                    // template; lookups in the relationship routine depend on this pair.
                    sqlinsertEntity.Append(poArguments.EntityID.ToString() + ",");//LinkedTo
                    sqlinsertEntity.Append(Convert.ToString(dr["EntityID"]) + ",");//InheritsFrom
                    sqlinsertEntity.Append("0,");//DBMask
                    sqlinsertEntity.Append("0)");//AssociatedEntityLinkMask

                    oQuery.SQL = sqlinsertEntity.ToString();
                    poPersistCtx.ExecuteNonQuery(oQuery);

                    entityMapID = oValueGenerator.GetNextID(poPersistCtx, 51);
                    sqlinsertEntity = new System.Text.StringBuilder("INSERT INTO tblEntityMap (EntityMapID,EntityID,InheritedEntityID,CreatedDate,ModifiedDate) VALUES (");
                    sqlinsertEntity.Append(entityMapID);
                    sqlinsertEntity.Append("," + oGetExistingEntityIDArgs.EntityID.ToString());
                    sqlinsertEntity.Append("," + Convert.ToString(dr["EntityID"]));
                    sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                    sqlinsertEntity.Append("," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()));
                    sqlinsertEntity.Append(")");

                    oQuery.SQL = sqlinsertEntity.ToString();
                    poPersistCtx.ExecuteNonQuery(oQuery);

                }
            }

            return true;
        }

        /// <summary>
        /// Registers the system relationships of a document type through
        /// modDBSchemaHelper.AddRelationship, all in one transaction. Each section looks up the key
        /// field of a system entity, finds the document-type field that refers to it, and adds a
        /// relationship. Some sections then add a condition through AddExtraRelationshipConition,
        /// such as BaseEntityTypeCode equal to etcDocument, so the link only matches document rows.
        /// Sections guarded by a row-count check are skipped when the system entity is absent; the
        /// others read row 0 directly.
        /// </summary>
        private bool PublishDocTypeSystemRelationship(IPersistContext poPersistCtx, CLoadEntityInfo poArguments)
        {

            string relationshipID = string.Empty;
            CPassThroughQuery oQuery = new CPassThroughQuery();
            DataRow[] odrDataRows;
            int newSortOrder = 1;

            poPersistCtx.BeginTrans();
            // get all doctype fields
            oQuery.SQL = " SELECT FieldListID,ReferencedEntityTypeCode,tblFieldList.EntityID,IsPrimaryKey,tblFieldList.SchemaName FROM tblFieldList WHERE tblFieldList.EntityID = " + poArguments.EntityID.ToString() + " OR tblFieldList.EntityID IN (SELECT InheritedEntityID FROM tblEntityMap WHERE tblEntityMap.EntityID = " + poArguments.EntityID.ToString() + ")";
            DataTable podtDocTypeField = poPersistCtx.Execute(oQuery);


            // Storage Location
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)DataEntityEnum.dtcStorageLocation).ToString() + " AND tblEntity.IsVirtual = 0)";
            DataTable podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            // DataTable.Select finds the document-type field whose ReferencedEntityTypeCode equals
            // the storage-location entity's type code; that field becomes the relationship's
            // source.
            odrDataRows = podtDocTypeField.Select(" ReferencedEntityTypeCode = " + Convert.ToString(podtADEntityTypeFields.Rows[0]["EntityTypeCode"]));
            modDBSchemaHelper.AddRelationship(poPersistCtx, "storagelocation_document_" + poArguments.CollectionName.ToLower(), "Storage Location (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, newSortOrder);

            //  Encryption Type
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)DataEntityEnum.dtcEncryptionType).ToString() + " AND tblEntity.IsVirtual = 0)";
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            // Same lookup for the encryption-type entity, using the lower-cased CollectionName in
            // the relationship name.
            odrDataRows = podtDocTypeField.Select(" ReferencedEntityTypeCode = " + Convert.ToString(podtADEntityTypeFields.Rows[0]["EntityTypeCode"]));
            modDBSchemaHelper.AddRelationship(poPersistCtx, "encryption_document_" + poArguments.CollectionName.ToLower(), "Encryption Type (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, newSortOrder);

            //FileStore
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)DataEntityEnum.dtcFileStoreLink).ToString() + " AND tblEntity.IsVirtual = 0)";
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            // The FileStore section builds its relationship name from EntityTypeCodeName, where
            // the two sections above use the lower-cased CollectionName.
            newSortOrder = 1;
            odrDataRows = podtDocTypeField.Select(" ReferencedEntityTypeCode = " + Convert.ToString(podtADEntityTypeFields.Rows[0]["EntityTypeCode"]));
            modDBSchemaHelper.AddRelationship(poPersistCtx, "Filestore_document_" + poArguments.EntityTypeCodeName, "FileStore (" + poArguments.EntityTypeCodeName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, newSortOrder);

            //Audit EVents
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcTransactionAudit).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityTypeCode", false, 255);
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            DataRow[] odr = podtADEntityTypeFields.Select("SchemaName = 'EntityObjectID'");
            // A negative EntityID marks a draft type; its key field is looked up under the
            // positive ID, because the draft entity gets its fields from the positive entity
            // through tblEntityMap. Example: -42 searches the fields of entity 42.
            if (poArguments.EntityID < 0)
                odrDataRows = podtDocTypeField.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            else
                odrDataRows = podtDocTypeField.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            newSortOrder = 0;
            // Audit events run from the audit entity's EntityObjectID field to the type's key, and
            // the extra condition limits them to rows whose EntityTypeCode equals this type's
            // code.
            relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_AuditEvents", "Audit Events (" + poArguments.EntityTypeCodeName + ")", Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder).ToString();
            odr = podtADEntityTypeFields.Select("SchemaName = 'EntityTypeCode'");
            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);

            //SecurityLabel
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)DataEntityEnum.dtcSecurityLabel).ToString() + " AND tblEntity.IsVirtual = 0)";
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            newSortOrder = 1;
            if ((podtADEntityTypeFields != null) && (podtADEntityTypeFields.Rows.Count > 0))
            {
                // Added only when a non-virtual security-label entity exists; the type's field
                // that references it is the source.
                odrDataRows = podtDocTypeField.Select(" ReferencedEntityTypeCode = " + Convert.ToString(podtADEntityTypeFields.Rows[0]["EntityTypeCode"]));
                modDBSchemaHelper.AddRelationship(poPersistCtx, "securitylabel_" + poArguments.CollectionName.ToLower(), "Security Label (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, newSortOrder);
            }

            //recordseries
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)DataEntityEnum.dtcRecordSeries).ToString() + " AND tblEntity.IsVirtual = 0)";
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            newSortOrder = 4;
            if ((podtADEntityTypeFields != null) && (podtADEntityTypeFields.Rows.Count > 0))
            {
                odrDataRows = podtDocTypeField.Select(" ReferencedEntityTypeCode = " + Convert.ToString(podtADEntityTypeFields.Rows[0]["EntityTypeCode"]));
                modDBSchemaHelper.AddRelationship(poPersistCtx, "recordseries_" + poArguments.CollectionName.ToLower(), "Record Series (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, newSortOrder);
            }

            // tblUser LockHolderChild
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcUser)).ToString() + " AND tblEntity.IsVirtual = 0)";
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            newSortOrder = 4;
            if ((podtADEntityTypeFields != null) && (podtADEntityTypeFields.Rows.Count > 0))
            {
                // The lock-holder link starts from the type's LockHolderUserID field and points at
                // the user entity's key.
                odrDataRows = podtDocTypeField.Select(" SchemaName = 'LockHolderUserID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_lockholder_users", poArguments.EntityTypeCodeName + " Lock Holder", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);
            }

            //Current version info to users
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)(EntityTypeCodeEnum.etcSystemAudit)).ToString() + " AND tblEntity.IsVirtual = 0)";
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            newSortOrder = 4;
            if ((podtADEntityTypeFields != null) && (podtADEntityTypeFields.Rows.Count > 0))
            {
                odrDataRows = podtDocTypeField.Select(" SchemaName = 'VersionCreatorID'");
                relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_version_creator", "Current Version Creator (" + poArguments.EntityTypeCodeName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder).ToString();
                odrDataRows = podtDocTypeField.Select(" SchemaName = 'FileMajorVersion'");
                // The condition FileMajorVersion = -1 restricts the version-creator link to
                // current-version rows.
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odrDataRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, -1);
            }

            //VERSION HISTORY        
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocVersion).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("DocumentID", false, 255);
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            newSortOrder = 0;
            if (poArguments.EntityID < 0)
                odrDataRows = podtDocTypeField.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            else
                odrDataRows = podtDocTypeField.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            // A parent-child relationship from the version entity's DocumentID field to the type's
            // key field.
            modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_version", poArguments.EntityTypeCodeName + "  Versions", Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder);

            //ANNOTATIONS for FILES  
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocVersionAnnotation).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("DocVersionID", false, 255);
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            if (podtADEntityTypeFields.Rows.Count > 0)
            {
                odrDataRows = podtDocTypeField.Select(" SchemaName = 'FileID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_Annotations", poArguments.EntityTypeCodeName + "  (Annotations) ", Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);
            }

            //Comment
            if ((poArguments.AssociatedEntityLinkMask & ((int)EntityLinkMaskTypeEnum.elmtComment)) == ((int)EntityLinkMaskTypeEnum.elmtComment))
            {
                // Added only when the elmtComment bit is set in AssociatedEntityLinkMask; the
                // condition below limits comments to document rows.
                oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcComment).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("BaseEntityTypeCode", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255);
                podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
                odrDataRows = podtADEntityTypeFields.Select("SchemaName = 'EntityObjectID'");
                if (poArguments.EntityID < 0)
                    odr = podtDocTypeField.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                else
                    odr = podtDocTypeField.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                newSortOrder = 0;
                relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_comments", "Comments (" + poArguments.EntityTypeCodeName + ")", Convert.ToInt32(odrDataRows[0]["EntityID"]), Convert.ToInt32(odrDataRows[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odr[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                odrDataRows = podtADEntityTypeFields.Select("SchemaName = 'BaseEntityTypeCode'");
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odrDataRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
            }

            //DocFolder
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocFolder).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("DocumentID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("FolderID", false, 255);
            DataTable podtADEntityTypeFields1 = poPersistCtx.Execute(oQuery);
            newSortOrder = 2;
            odrDataRows = podtADEntityTypeFields1.Select("SchemaName = 'DocumentID'");
            // Finds the virtual folder-link entity that MapVirtualDocTypeEntities created for this
            // type, matched by InheritsFrom and LinkedTo. When there is none, the "0" fallback
            // makes entity 0 the relationship's source.
            oQuery.SQL = " SELECT EntityID FROM  tblEntity WHERE tblEntity.InheritsFrom = " + Convert.ToString(podtADEntityTypeFields1.Rows[0]["EntityID"]) + " AND  tblEntity.LinkedTo = " + poArguments.EntityID.ToString();
            string sFolderVirEntityID = poPersistCtx.ExecuteScalar(oQuery, 0.ToString());
            if (poArguments.EntityID < 0)
                odrDataRows = podtDocTypeField.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            else
                odrDataRows = podtDocTypeField.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            // Relationship from the virtual entity's DocumentID field to the type's key.
            modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_virtualfolders", "Folders", Convert.ToInt32(sFolderVirEntityID), Convert.ToInt32(podtADEntityTypeFields1.Select("SchemaName = 'DocumentID'")[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);

            //DocFolder.id-Folder.ID
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)DataEntityEnum.dtcFolder).ToString() + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            odr = podtADEntityTypeFields1.Select("SchemaName = 'FolderID'");
            // The second folder relationship runs from the virtual entity's FolderID field to the
            // folder entity's key.
            relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "virtualfolder_document_" + poArguments.EntityTypeCodeName, poArguments.EntityTypeCodeName, Convert.ToInt32(sFolderVirEntityID), Convert.ToInt32(odr[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder).ToString();
            // The extra condition on the type's key field keeps only negative keys for a draft
            // type and only positive keys otherwise, so drafts and published documents each see
            // their own folder links.
            if (poArguments.EntityID < 0)
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odrDataRows[0]["FieldListID"]), ConditionOperatorEnum.dcoLessThan, 0);
            else
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odrDataRows[0]["FieldListID"]), ConditionOperatorEnum.dcoGreaterThan, 0);

            //DocTags
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocTag).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("TagID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("BaseEntityTypeCode", false, 255);
            podtADEntityTypeFields1 = poPersistCtx.Execute(oQuery);
            odrDataRows = podtADEntityTypeFields1.Select("SchemaName = 'EntityObjectID'");
            // Same InheritsFrom and LinkedTo lookup, this time for the virtual tag-link entity;
            // the variable keeps its folder-based name.
            oQuery.SQL = " SELECT EntityID FROM  tblEntity WHERE tblEntity.InheritsFrom = " + Convert.ToString(odrDataRows[0]["EntityID"]) + " AND  tblEntity.LinkedTo = " + poArguments.EntityID.ToString();
            sFolderVirEntityID = poPersistCtx.ExecuteScalar(oQuery, "0");
            if (poArguments.EntityID < 0)
                odrDataRows = podtDocTypeField.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            else
                odrDataRows = podtDocTypeField.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_tags", poArguments.EntityTypeCodeName + " Tags", Convert.ToInt32(sFolderVirEntityID), Convert.ToInt32(podtADEntityTypeFields1.Select("SchemaName = 'EntityObjectID'")[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder).ToString();
            odrDataRows = podtADEntityTypeFields1.Select("SchemaName = 'BaseEntityTypeCode'");
            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odrDataRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);

            //virtual tag - tag key link
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcTag).ToString() + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            odrDataRows = podtADEntityTypeFields1.Select("SchemaName = 'TagID'");
            // Links the virtual tag entity's TagID field to the tag entity's key.
            modDBSchemaHelper.AddRelationship(poPersistCtx, "tag_document_" + poArguments.EntityTypeCodeName, "Tagged " + poArguments.EntityTypeCodeName, Convert.ToInt32(sFolderVirEntityID), Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);

            //Workflow
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcProcessLog).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("ProcessID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("BaseEntityTypecode", false, 255);
            podtADEntityTypeFields1 = poPersistCtx.Execute(oQuery);
            odr = podtADEntityTypeFields1.Select("SchemaName = 'EntityObjectID'");
            oQuery.SQL = " SELECT EntityID FROM  tblEntity WHERE tblEntity.InheritsFrom = " + Convert.ToString(odr[0]["EntityID"]) + " AND  tblEntity.LinkedTo = " + poArguments.EntityID.ToString();
            // Same virtual-entity lookup for the process-log link entity, again with a "0"
            // fallback.
            sFolderVirEntityID = poPersistCtx.ExecuteScalar(oQuery, "0");
            if (poArguments.EntityID < 0)
                odrDataRows = podtDocTypeField.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
            else
                odrDataRows = podtDocTypeField.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
            relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_workflow_process", "Process log (" + poArguments.EntityTypeCodeName + ")", Convert.ToInt32(sFolderVirEntityID), Convert.ToInt32(odr[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder).ToString();
            odrDataRows = podtADEntityTypeFields1.Select("SchemaName = 'BaseEntityTypecode'");
            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odrDataRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);

            //virtual proccess - log key link
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcWorkflowProcess).ToString() + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            odrDataRows = podtADEntityTypeFields1.Select("SchemaName = 'ProcessID'");
            // Links the virtual process entity's ProcessID field to the workflow-process entity's
            // key.
            modDBSchemaHelper.AddRelationship(poPersistCtx, "workflow_document_" + poArguments.EntityTypeCodeName, poArguments.EntityTypeCodeName + " (process log)", Convert.ToInt32(sFolderVirEntityID), Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);

            //entitylinks
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,EntityName,tblFieldList.SchemaName,tblEntity.AssociatedEntityLinkMask FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityType = " + ((int)EntityTypeEnum.etDataEntity).ToString() + " AND tblEntity.IsVirtual = 0 AND IsCustomEntity = " + poPersistCtx.Adaptor().DBBool(true) + ") WHERE tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true);
            podtADEntityTypeFields1 = poPersistCtx.Execute(oQuery);
            if (podtADEntityTypeFields1.Rows.Count > 0)
            {
                foreach (DataRow dr in podtADEntityTypeFields1.Rows)
                {
                    // Only custom data entities with the elmtTransactionTrigger bit get an
                    // associated-entity relationship, with the condition that
                    // ParentDataEntityTypeCode equals that entity's type code.
                    if ((Convert.ToInt32(dr["AssociatedEntityLinkMask"]) & ((int)EntityLinkMaskTypeEnum.elmtTransactionTrigger)) == ((int)EntityLinkMaskTypeEnum.elmtTransactionTrigger))
                    {
                        if (poArguments.EntityID < 0)
                            odrDataRows = podtDocTypeField.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                        else
                            odrDataRows = podtDocTypeField.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                        newSortOrder = 1;
                        relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_document_Parent_" + Convert.ToString(dr["EntityName"]), "Associated " + poArguments.EntityTypeCodeName + " " + Convert.ToString(dr["EntityName"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(dr["EntityID"]), Convert.ToInt32(dr["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                        odrDataRows = podtDocTypeField.Select(" SchemaName = 'ParentDataEntityTypeCode'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odrDataRows[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, Convert.ToInt32(dr["EntityTypeCode"]));
                    }
                }
            }

            //User
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcSystemAudit).ToString() + " AND tblEntity.IsVirtual = 0)";
            // Creator and last-modifier links point at the etcSystemAudit entity's key, while the
            // owner link below points at etcUser.
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            newSortOrder = 4;
            if ((podtADEntityTypeFields != null) && (podtADEntityTypeFields.Rows.Count > 0))
            {
                odrDataRows = podtDocTypeField.Select("SchemaName = 'CreatorID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, "user_creator_" + poArguments.CollectionName, "Creator (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);
                odrDataRows = podtDocTypeField.Select("SchemaName = 'ModifiedByUserID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, "user_modifiedby_" + poArguments.CollectionName, "Last Modified By User (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);
            }

            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcUser).ToString() + " AND tblEntity.IsVirtual = 0)";
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            if ((podtADEntityTypeFields != null) && (podtADEntityTypeFields.Rows.Count > 0))
            {
                odrDataRows = podtDocTypeField.Select("SchemaName = 'OwnerID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, "user_owner_" + poArguments.CollectionName, "Owner (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);
                // User shares go through the etcExtAce entity: one link from its EntityObjectID to
                // the type's key, limited to document rows, and one from PrincipalID to the user
                // key, limited to PrincipalType stUser.
                oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcExtAce).ToString() + " AND tblEntity.IsVirtual = 0)";
                podtADEntityTypeFields1 = poPersistCtx.Execute(oQuery);
                if (podtADEntityTypeFields1.Rows.Count > 0)
                {
                    odr = podtADEntityTypeFields1.Select("SchemaName = 'EntityObjectID'");
                    if (poArguments.EntityID < 0)
                        odrDataRows = podtDocTypeField.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                    else
                        odrDataRows = podtDocTypeField.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                    newSortOrder = 4;
                    relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_users", "Shared " + poArguments.EntityTypeCodeName + " (Users)", Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                    odr = podtADEntityTypeFields1.Select("SchemaName = 'BaseEntityTypeCode'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
                    odr = podtADEntityTypeFields1.Select("SchemaName = 'PrincipalID'");
                    relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "user_share_" + poArguments.CollectionName, "User (Shared " + poArguments.CollectionName + ")", Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                    odr = podtADEntityTypeFields1.Select("SchemaName = 'PrincipalType'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)SecurityEntityPrincipalTypeEnum.stUser);

                }
            }

            //User Group ng
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcGroup).ToString() + " AND tblEntity.IsVirtual = 0)";
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            if ((podtADEntityTypeFields != null) && (podtADEntityTypeFields.Rows.Count > 0))
            {
                odrDataRows = podtDocTypeField.Select("SchemaName = 'OwningGroupID'");
                modDBSchemaHelper.AddRelationship(poPersistCtx, "group_owner_" + poArguments.CollectionName, "Owning Group (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);
                // Group shares mirror the user shares, using the group key and PrincipalType
                // stGroup.
                oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcExtAce).ToString() + " AND tblEntity.IsVirtual = 0)";
                podtADEntityTypeFields1 = poPersistCtx.Execute(oQuery);
                if (podtADEntityTypeFields1.Rows.Count > 0)
                {
                    odr = podtADEntityTypeFields1.Select("SchemaName = 'EntityObjectID'");
                    if (poArguments.EntityID < 0)
                        odrDataRows = podtDocTypeField.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                    else
                        odrDataRows = podtDocTypeField.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                    newSortOrder = 4;
                    relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_groups", "Shared " + poArguments.EntityTypeCodeName + " (Groups)", Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                    odr = podtADEntityTypeFields1.Select("SchemaName = 'BaseEntityTypeCode'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
                    odr = podtADEntityTypeFields1.Select("SchemaName = 'PrincipalID'");
                    relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "group_share_" + poArguments.CollectionName, "Group (Shared " + poArguments.CollectionName + ")", Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                    odr = podtADEntityTypeFields1.Select("SchemaName = 'PrincipalType'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)SecurityEntityPrincipalTypeEnum.stGroup);
                }
            }

            //entitylinks
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcEntityLink).ToString() + " AND tblEntity.IsVirtual = 0)";
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            // A null table skips the section; an empty one still selects the key rows but adds
            // nothing.
            if (podtADEntityTypeFields != null)
            {
                if (poArguments.EntityID < 0)
                    odrDataRows = podtDocTypeField.Select(" EntityID = " + (-1 * poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1");
                else
                    odrDataRows = podtDocTypeField.Select(" EntityID = " + poArguments.EntityID.ToString() + " AND IsPrimaryKey = 1");
                newSortOrder = 0;
                if (podtADEntityTypeFields.Rows.Count > 0)
                {
                    odr = podtADEntityTypeFields.Select("SchemaName = 'LinkToEntityObjectID'");
                    // Two entity-link relationships are added, one for each end, each conditioned
                    // on its base-type column equal to etcDocument.
                    relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_to_links", "Link To " + poArguments.CollectionName, Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder).ToString();
                    odr = podtADEntityTypeFields.Select("SchemaName = 'LinkToBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);

                    odr = podtADEntityTypeFields.Select("SchemaName = 'LinkFromEntityObjectID'");
                    relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_from_links", "Link From " + poArguments.CollectionName, Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder).ToString();
                    odr = podtADEntityTypeFields.Select("SchemaName = 'LinkFromBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)EntityTypeCodeEnum.etcDocument);
                }
            }

            //-- Draft Of--
            if (poArguments.EntityID < 0)
            {
                // Draft types also get a link from their DraftOf field to the key of the
                // etcDocument entity.
                oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + " AND tblFieldList.IsPrimaryKey = 1)";
                podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
                if (podtADEntityTypeFields != null)
                {
                    odrDataRows = podtDocTypeField.Select(" SchemaName = 'DraftOf'");
                    newSortOrder = 0;
                    if (podtADEntityTypeFields.Rows.Count > 0)
                    {
                        modDBSchemaHelper.AddRelationship(poPersistCtx, "document_" + poArguments.CollectionName.ToLower(), "Document " + poArguments.CollectionName, poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);
                    }
                }
            }

            poPersistCtx.EndTrans();
            return true;
        }

        /// <summary>
        /// Registers the system relationships of a data entity in one transaction, driven by flags
        /// on CLoadEntityInfo. The elmtTransactionTrigger bit adds parent links from every
        /// document-type base entity and from its draft twin. IsSecure adds the security-label,
        /// creator, owner, group and share links, and IsAudited adds audit events. Record-series
        /// and entity-link relationships are always attempted. Unlike the document-type version,
        /// only the entity's own fields are searched, and conditions compare against this entity's
        /// EntityTypeCode.
        /// </summary>
        private bool PublishDataEntitySystemRelationship(IPersistContext poPersistCtx, CLoadEntityInfo poArguments)
        {
            DataTable podtDocTypeField;
            DataTable podtADEntityTypeFields;
            DataTable odt = null;
            DataTable odtBaseEntities;

            DataRow[] odrDataRows;

            string relationshipID = string.Empty;
            string sDocSchemaName = string.Empty;
            string sDocPrimaryKeyFieldListID = string.Empty;

            CPassThroughQuery oQuery = new CPassThroughQuery();

            poPersistCtx.BeginTrans();

            // get all doctype fields
            oQuery.SQL = " SELECT FieldListID,ReferencedEntityTypeCode,tblFieldList.EntityID AS EntityID,tblFieldList.SchemaName ,IsPrimaryKey FROM tblFieldList WHERE tblFieldList.EntityID = " + poArguments.EntityID.ToString();
            podtDocTypeField = poPersistCtx.Execute(oQuery);
            // The entity's key rows; the trigger section uses this result, and later sections
            // select again as needed.
            odrDataRows = podtDocTypeField.Select(" IsPrimaryKey = 1");

            int newSortOrder;
            if ((poArguments.AssociatedEntityLinkMask & ((int)EntityLinkMaskTypeEnum.elmtTransactionTrigger)) == ((int)EntityLinkMaskTypeEnum.elmtTransactionTrigger))
            {

                // find base entity type code and primary key for doc
                oQuery.SQL = " SELECT tblFieldList.FieldListID  FROM tblEntity AS tblEntityBase0  INNER JOIN tblFieldList ON  (tblFieldList.EntityID = tblEntityBase0.EntityID AND tblEntityBase0.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ") WHERE tblEntityBase0.IsVirtual = 0 AND tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("ParentDataEntityTypeCode", false, 255);

                // sDocSchemaName receives the FieldListID of the document entity's
                // ParentDataEntityTypeCode field, and sDocPrimaryKeyFieldListID that of
                // ParentDataEntityObjectID; when a field is absent the "0" fallback gives field 0.
                sDocSchemaName = poPersistCtx.ExecuteScalar(oQuery, "0");
                oQuery.SQL = " SELECT tblFieldList.FieldListID  FROM tblEntity AS tblEntityBase0  INNER JOIN tblFieldList ON  (tblFieldList.EntityID = tblEntityBase0.EntityID AND tblEntityBase0.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ") WHERE tblEntityBase0.IsVirtual = 0 AND tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("ParentDataEntityObjectID", false, 255);

                sDocPrimaryKeyFieldListID = poPersistCtx.ExecuteScalar(oQuery, "0");
                // Base entities are the non-virtual ones whose EntityType is etDocTypeEntity or 1,
                // each joined to its key field.
                oQuery.SQL = " SELECT tblFieldList.*, tblEntityBase0.EntityType,tblEntityBase0.EntityTypeCode,tblEntityBase0.EntityName AS EntityTypeCodeName,tblEntityBase0.EntityID AS BaseEntityID,tblEntityBase0.CollectionName  FROM tblEntity AS tblEntityBase0  INNER JOIN tblFieldList ON  (tblFieldList.EntityID = tblEntityBase0.EntityID AND tblFieldList.IsPrimaryKey = 1) WHERE tblEntityBase0.IsVirtual = 0 AND (tblEntityBase0.EntityType = " + ((int)EntityTypeEnum.etDocTypeEntity).ToString() + " OR tblEntityBase0.EntityType = 1)";
                odtBaseEntities = poPersistCtx.Execute(oQuery);
                newSortOrder = 1;
                if (odtBaseEntities.Rows.Count > 0)
                {
                    foreach (DataRow dr2 in odtBaseEntities.Rows)
                    {
                        if (Convert.ToInt32(dr2["EntityTypeCode"]) == ((int)EntityTypeCodeEnum.etcDocument))
                        {
                            // The relationship runs from the base entity's
                            // ParentDataEntityObjectID field to this entity's key.
                            relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "Document_Parent_" + poArguments.EntityTypeCodeName, "Associated Document " + poArguments.EntityTypeCodeName, Convert.ToInt32(dr2["EntityID"]), Convert.ToInt32(sDocPrimaryKeyFieldListID), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                        }
                        else
                        {
                            relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, Convert.ToString(dr2["EntityTypeCodeName"]) + "_document_Parent_" + poArguments.EntityTypeCodeName, "Associated " + Convert.ToString(dr2["EntityTypeCodeName"]) + " " + poArguments.EntityTypeCodeName, Convert.ToInt32(dr2["EntityID"]), Convert.ToInt32(sDocPrimaryKeyFieldListID), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                        }
                        // The condition requires ParentDataEntityTypeCode to equal this entity's
                        // type code, so only documents parented by this entity match.
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(sDocSchemaName), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);

                        int newDraftSortOrder = 1;
                        if (Convert.ToInt32(dr2["EntityTypeCode"]) == ((int)EntityTypeCodeEnum.etcDocument))
                        {
                            // The draft twin uses the negated base EntityID and, below, a
                            // condition on the negated type code. Example: base entity 12 and type
                            // code 150 give source entity -12 and condition -150.
                            relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "Draft_Parent_" + poArguments.EntityTypeCodeName, "Associated Draft " + poArguments.EntityTypeCodeName, Convert.ToInt32("-" + Convert.ToString(dr2["EntityID"])), Convert.ToInt32(sDocPrimaryKeyFieldListID), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newDraftSortOrder).ToString();
                        }
                        else
                        {
                            relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, Convert.ToString(dr2["EntityTypeCodeName"]) + "_draft_document_Parent_" + poArguments.EntityTypeCodeName, "Associated " + Convert.ToString(dr2["EntityTypeCodeName"]) + " Draft " + poArguments.EntityTypeCodeName, Convert.ToInt32("-" + Convert.ToString(dr2["EntityID"])), Convert.ToInt32(sDocPrimaryKeyFieldListID), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newDraftSortOrder).ToString();

                        }
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(sDocSchemaName), ConditionOperatorEnum.dcoEqualto, Convert.ToInt32("-" + poArguments.EntityTypeCode.ToString()));

                    }
                }
            }

            // IsSecure is checked twice: here for the label link, and again further down for the
            // user and group links.
            if (poArguments.IsSecure)
            {
                // document type security label
                oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)DataEntityEnum.dtcSecurityLabel).ToString() + " AND tblEntity.IsVirtual = 0)";
                podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
                newSortOrder = 1;
                if ((podtADEntityTypeFields != null) && (podtADEntityTypeFields.Rows.Count > 0))
                {
                    odrDataRows = podtDocTypeField.Select(" ReferencedEntityTypeCode = " + Convert.ToString(podtADEntityTypeFields.Rows[0]["EntityTypeCode"]));
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "securitylabel_" + poArguments.CollectionName, "Security Label (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, newSortOrder);
                }
            }

            //RecordSeries
            newSortOrder = 1;
            {
                // Record series are attempted for every data entity; the braces only scope the
                // block.
                oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)DataEntityEnum.dtcRecordSeries).ToString() + " AND tblEntity.IsVirtual = 0)";
                podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
                if ((podtADEntityTypeFields != null) && (podtADEntityTypeFields.Rows.Count > 0))
                {
                    odrDataRows = podtDocTypeField.Select(" ReferencedEntityTypeCode = " + Convert.ToString(podtADEntityTypeFields.Rows[0]["EntityTypeCode"]));
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "recordseries_" + poArguments.CollectionName, "Record Series (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtRestrictedLinked, newSortOrder);
                }
            }

            //Audit
            if (poArguments.IsAudited)
            {
                newSortOrder = 0;
                oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcTransactionAudit).ToString() + ") WHERE tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityObjectID", false, 255) + " OR tblFieldList.SchemaName = " + poPersistCtx.Adaptor().DBStringW("EntityTypeCode", false, 255);
                podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
                DataRow[] odr = podtADEntityTypeFields.Select("SchemaName = 'EntityObjectID'");
                // The entity's own ID is used directly here, without the sign handling of the
                // document-type version.
                odrDataRows = podtDocTypeField.Select(" EntityID = " + (poArguments.EntityID).ToString() + " AND IsPrimaryKey = 1 ");
                relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_AuditEvents", "Audit Events (" + poArguments.EntityTypeCodeName + ")", Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), Convert.ToInt32(odrDataRows[0]["EntityID"]), Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder).ToString();
                odr = podtADEntityTypeFields.Select("SchemaName = 'EntityTypeCode'");
                // Audit rows match only when their EntityTypeCode equals this entity's code.
                modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
            }

            if (poArguments.IsSecure)
            {
                //User
                oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcSystemAudit).ToString() + " AND tblEntity.IsVirtual = 0)";
                podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
                if (podtADEntityTypeFields != null)
                {
                    newSortOrder = 4;
                    if (podtADEntityTypeFields.Rows.Count > 0)
                    {
                        odrDataRows = podtDocTypeField.Select("SchemaName = 'CreatorID'");
                        // Creator and last-modifier links point at the etcSystemAudit key, as in
                        // the document-type version.
                        modDBSchemaHelper.AddRelationship(poPersistCtx, "user_creator_" + poArguments.CollectionName, "Creator (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);
                        odrDataRows = podtDocTypeField.Select("SchemaName = 'ModifiedByUserID'");
                        modDBSchemaHelper.AddRelationship(poPersistCtx, "user_modifiedby_" + poArguments.CollectionName, "Last Modified By User (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);
                    }
                }

                oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcUser).ToString() + " AND tblEntity.IsVirtual = 0)";
                podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
                if (podtADEntityTypeFields != null)
                {
                    newSortOrder = 4;
                    if (podtADEntityTypeFields.Rows.Count > 0)
                    {
                        odrDataRows = podtDocTypeField.Select("SchemaName = 'OwnerID'");
                        modDBSchemaHelper.AddRelationship(poPersistCtx, "user_owner_" + poArguments.CollectionName, "Owner (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);

                        oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcExtAce).ToString() + " AND tblEntity.IsVirtual = 0)";
                        odt = poPersistCtx.Execute(oQuery);
                        if (odt.Rows.Count > 0)
                        {
                            DataRow[] odr = odt.Select("SchemaName = 'EntityObjectID'");
                            // The key row is selected again because the owner lookup above
                            // overwrote odrDataRows.
                            odrDataRows = podtDocTypeField.Select("IsPrimaryKey = 1");
                            relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_users", "Shared " + poArguments.EntityTypeCodeName + " (Users)", Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                            odr = odt.Select("SchemaName = 'BaseEntityTypeCode'");
                            // Share conditions use this entity's EntityTypeCode instead of
                            // etcDocument.
                            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
                            odr = odt.Select("SchemaName = 'PrincipalID'");
                            relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "user_share_" + poArguments.CollectionName, "User (Shared " + poArguments.CollectionName + ")", Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                            odr = odt.Select("SchemaName = 'PrincipalType'");
                            modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)SecurityEntityPrincipalTypeEnum.stUser);

                        }
                    }
                }

                //User Group ng
                oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblFieldList.IsPrimaryKey = " + poPersistCtx.Adaptor().DBBool(true) + " AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcGroup).ToString() + " AND tblEntity.IsVirtual = 0)";
                podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
                if ((podtADEntityTypeFields != null) && (podtADEntityTypeFields.Rows.Count > 0))
                {
                    newSortOrder = 4;
                    odrDataRows = podtDocTypeField.Select("SchemaName = 'OwningGroupID'");
                    // The owning-group link starts from the entity's OwningGroupID field.
                    modDBSchemaHelper.AddRelationship(poPersistCtx, "group_owner_" + poArguments.CollectionName, "Owning Group (" + poArguments.CollectionName + ")", poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder);
                    oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcExtAce).ToString() + " AND tblEntity.IsVirtual = 0)";
                    odt = poPersistCtx.Execute(oQuery);
                    if (odt.Rows.Count > 0)
                    {
                        DataRow[] odr = odt.Select("SchemaName = 'EntityObjectID'");
                        odrDataRows = podtDocTypeField.Select("IsPrimaryKey = 1");
                        relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_share_groups", "Shared " + poArguments.EntityTypeCodeName + " (Groups)", Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                        odr = odt.Select("SchemaName = 'BaseEntityTypeCode'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
                        odr = odt.Select("SchemaName = 'PrincipalID'");
                        relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, "group_share_" + poArguments.CollectionName, "Group (Shared " + poArguments.CollectionName + ")", Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["EntityID"]), Convert.ToInt32(podtADEntityTypeFields.Rows[0]["FieldListID"]), RelationshipTypeEnum.rtParentChild, newSortOrder).ToString();
                        odr = odt.Select("SchemaName = 'PrincipalType'");
                        modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, (int)SecurityEntityPrincipalTypeEnum.stGroup);
                    }
                }
            }

            //entitylinks
            oQuery.SQL = " SELECT FieldListID,tblFieldList.EntityID,EntityTypeCode,tblFieldList.SchemaName FROM  tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcEntityLink).ToString() + " AND tblEntity.IsVirtual = 0)";
            podtADEntityTypeFields = poPersistCtx.Execute(oQuery);
            if (podtADEntityTypeFields != null)
            {
                newSortOrder = 0;
                odrDataRows = podtDocTypeField.Select("IsPrimaryKey = 1");
                if (podtADEntityTypeFields.Rows.Count > 0)
                {
                    DataRow[] odr = podtADEntityTypeFields.Select("SchemaName = 'LinkToEntityObjectID'");
                    // Entity links for data entities are conditioned on this entity's type code in
                    // LinkToBaseETC and LinkFromBaseETC.
                    relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_to_links", "Link To " + poArguments.CollectionName, Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder).ToString();
                    odr = podtADEntityTypeFields.Select("SchemaName = 'LinkToBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
                    odr = podtADEntityTypeFields.Select("SchemaName = 'LinkFromEntityObjectID'");
                    relationshipID = modDBSchemaHelper.AddRelationship(poPersistCtx, poArguments.EntityTypeCodeName + "_from_links", "Link From " + poArguments.CollectionName, Convert.ToInt32(odr[0]["EntityID"]), Convert.ToInt32(odr[0]["FieldListID"]), poArguments.EntityID, Convert.ToInt32(odrDataRows[0]["FieldListID"]), RelationshipTypeEnum.rtSystem, newSortOrder).ToString();
                    odr = podtADEntityTypeFields.Select("SchemaName = 'LinkFromBaseETC'");
                    modDBSchemaHelper.AddExtraRelationshipConition(poPersistCtx, Convert.ToInt32(relationshipID), Convert.ToInt32(odr[0]["FieldListID"]), ConditionOperatorEnum.dcoEqualto, poArguments.EntityTypeCode);
                }
            }
            poPersistCtx.EndTrans();
            return true;
        }
        /// <summary>
        /// Copies every field definition of the etcDocument entity into the target entity as a
        /// virtual field, in one transaction. Values are carried over column by column, NULLs stay
        /// NULL, FieldPosition is reset to 0 and IsVirtual is always true. AttributeOf, which
        /// points at another field, is remapped by SchemaName to the target's copy of that field.
        /// Returns true.
        /// </summary>
        private bool MapDocumentFields(IPersistContext poPersistCtx, CLoadEntityInfo poArguments)
        {
            System.Text.StringBuilder sqlinsertFields = new System.Text.StringBuilder();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            poPersistCtx.BeginTrans();

            // Fetches all columns of the field rows and their entity; only the tblFieldList values
            // named in the INSERT are used.
            oQuery.SQL = " SELECT * FROM tblFieldList INNER JOIN tblEntity ON (tblFieldList.EntityID = tblEntity.EntityID AND tblEntity.EntityTypeCode = " + ((int)EntityTypeCodeEnum.etcDocument).ToString() + ")";
            DataTable odt = poPersistCtx.Execute(oQuery);
            if (odt.Rows.Count > 0)
            {
                foreach (DataRow dr in odt.Rows)
                {
                    sqlinsertFields = new System.Text.StringBuilder("INSERT INTO tblFieldList (EntityID,SchemaName,FieldName,FieldDataType,FieldPosition,HasListData,AllowNull,DefaultTextValue,DefaultDblValue,DefaultBoolValue,`MinValue`,`MaxValue`,FieldSize,UniqueValues,AutoGenerate,Template,LastGeneratedValue,StepValue,AllowEditAutoGen,AutoGenerateConst,AllowMultipleSelection,IsRecommended,IsHidden,IsValidForQuery,DisplayMask,PublishState,ReferencedEntityTypeCode,AttributeOf,IsPrimaryNameField,IsPrimaryKey,IsReadOnly,IsCustomField,IsFTSEnabled,IsVirtual) VALUES (");
                    sqlinsertFields.Append(poArguments.EntityID.ToString() + ",");
                    sqlinsertFields.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["SchemaName"]), false, 255) + ",");
                    sqlinsertFields.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["FieldName"]), false, 255) + ",");
                    sqlinsertFields.Append(Convert.ToString(dr["FieldDataType"]) + ",");
                    // FieldPosition is written as 0 for every copied field.
                    sqlinsertFields.Append("0," + Convert.ToString(dr["HasListData"]) + ",");
                    sqlinsertFields.Append(Convert.ToString(dr["AllowNull"]) + ",");
                    // Each nullable column is tested for DBNull first, so the copy stores NULL
                    // instead of an empty or zero literal.
                    if (dr["DefaultTextValue"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["DefaultTextValue"]), false, 255) + ",");
                    if (dr["DefaultDblValue"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(dr["DefaultDblValue"])) + ",");
                    // Boolean columns go through Convert.ToBoolean and the adaptor's DBBool, so
                    // any nonzero source value is written as true.
                    sqlinsertFields.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["DefaultBoolValue"])) + ",");
                    if (dr["MinValue"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(dr["MinValue"])) + ",");
                    if (dr["MaxValue"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(dr["MaxValue"])) + ",");
                    if (dr["FieldSize"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(dr["FieldSize"])) + ",");

                    sqlinsertFields.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["UniqueValues"])) + "," + poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["AutoGenerate"])) + ",");
                    if (dr["Template"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["Template"]), false, 255) + ",");
                    if (dr["LastGeneratedValue"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(poPersistCtx.Adaptor().DBStringW(Convert.ToString(dr["LastGeneratedValue"]), false, 255) + ",");
                    if (dr["StepValue"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(dr["StepValue"])) + ",");
                    sqlinsertFields.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["AllowEditAutoGen"])) + ",");
                    if (dr["AutoGenerateConst"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(poPersistCtx.Adaptor().DBNumber(Convert.ToString(dr["AutoGenerateConst"])) + ",");
                    sqlinsertFields.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["AllowMultipleSelection"])) + "," + poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsRecommended"])) + ",");
                    sqlinsertFields.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsHidden"])) + "," + poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsValidForQuery"])) + ",");
                    if (dr["DisplayMask"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(Convert.ToString(dr["DisplayMask"]) + ",");
                    if (dr["PublishState"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(Convert.ToString(dr["PublishState"]) + ",");
                    if (dr["ReferencedEntityTypeCode"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                        sqlinsertFields.Append(Convert.ToString(dr["ReferencedEntityTypeCode"]) + ",");
                    if (dr["AttributeOf"] == System.DBNull.Value)
                        sqlinsertFields.Append("NULL,");
                    else
                    {
                        // Finds, in the target entity, the field whose SchemaName matches that of
                        // the field AttributeOf points at. That copy must already exist, so a
                        // field is remapped only if its referenced field came earlier in the
                        // result order; otherwise the "NULL" fallback text is written.
                        oQuery.SQL = " SELECT FieldListID FROM tblFieldList WHERE SchemaName IN (SELECT tblFieldList.SchemaName FROM tblFieldList INNER JOIN tblFieldList AS AFL ON tblFieldList.FieldListID = AFL.AttributeOf WHERE  AFL.AttributeOf = " + Convert.ToString(dr["AttributeOf"]) + ") AND EntityID = " + poArguments.EntityID.ToString();
                        sqlinsertFields.Append(poPersistCtx.ExecuteScalar(oQuery, "NULL") + ",");
                    }
                    sqlinsertFields.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsPrimaryNameField"])) + "," + poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsPrimaryKey"])) + ",");
                    sqlinsertFields.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsReadonly"])) + "," + poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsCustomField"])) + ",");
                    // The final literal true sets IsVirtual on every copy.
                    sqlinsertFields.Append(poPersistCtx.Adaptor().DBBool(Convert.ToBoolean(dr["IsFTSEnabled"])) + "," + poPersistCtx.Adaptor().DBBool(true));
                    sqlinsertFields.Append(")");
                    oQuery.SQL = sqlinsertFields.ToString();
                    poPersistCtx.ExecuteNonQuery(oQuery);
                }
            }

            bool success = true;
            poPersistCtx.EndTrans();
            return success;
        }

        /// <summary>
        /// Builds and runs CREATE TABLE for the columns in CCreateTableArgs, then a CREATE INDEX
        /// for each column with the efaIndexField bit, inside one transaction. Column names go
        /// through the adaptor's Box, and the table is MyISAM with the utf8 character set. Its type
        /// mapping differs from CreateField: INT(10) for integer and AutoNumber, FLOAT(53) for
        /// double, and Yes/No without a NULL keyword. Example: ID (AutoNumber, key) and Name (text,
        /// length 0) become INT(10) AUTO_INCREMENT PRIMARY KEY and VARCHAR(255).
        /// </summary>
        private bool CreateTable(IPersistContext poPersistCtx, CCreateTableArgs poArguments)
        {
            string Delimiter = string.Empty;
            System.Text.StringBuilder sqlCreateTable = new System.Text.StringBuilder();

            sqlCreateTable.Append(" CREATE TABLE " + poArguments.TableName);
            // With FieldCount 0, neither the column list nor the engine clause is added, so the
            // statement is just CREATE TABLE and the name.
            if (poArguments.FieldCount > 0)
            {
                sqlCreateTable.Append("(");
                // Delimiter is empty before the first column and a comma after it.
                Delimiter = string.Empty;
                // Indexes run from 0 to FieldCount - 1 through the FieldName, FieldType,
                // FieldLength and FieldAttributes accessors.
                for (int i = 0; i <= (poArguments.FieldCount - 1); i++)
                {
                    sqlCreateTable.Append(Delimiter + poPersistCtx.Adaptor().Box(poArguments.FieldName(i)));
                    if (poArguments.FieldType(i) == DBMainFieldTypeEnum.dftAutoNumber)
                    {
                        sqlCreateTable.Append(" INT(10) AUTO_INCREMENT ");
                    }
                    else
                    {
                        if (poArguments.FieldType(i) == DBMainFieldTypeEnum.dftMemo)
                        {

                            sqlCreateTable.Append(" LONGTEXT ");

                        }
                        else if (poArguments.FieldType(i) == DBMainFieldTypeEnum.dftText)
                        {

                            // A FieldLength of 0 falls back to VARCHAR(255).
                            if (poArguments.FieldLength(i) == 0)
                            {

                                sqlCreateTable.Append(" VARCHAR(255) ");

                            }
                            else
                            {

                                sqlCreateTable.Append(" VARCHAR(" + poArguments.FieldLength(i).ToString() + ") ");

                            }

                        }
                        else if (poArguments.FieldType(i) == DBMainFieldTypeEnum.dftInteger)
                        {

                            sqlCreateTable.Append(" INT(10) ");

                        }
                        else if (poArguments.FieldType(i) == DBMainFieldTypeEnum.dftCurrency)
                        {

                            sqlCreateTable.Append(" DECIMAL(19,4) ");

                        }
                        else if (poArguments.FieldType(i) == DBMainFieldTypeEnum.dftDouble)
                        {

                            sqlCreateTable.Append(" FLOAT(53) ");

                        }
                        else if (poArguments.FieldType(i) == DBMainFieldTypeEnum.dftTime || poArguments.FieldType(i) == DBMainFieldTypeEnum.dftDate || poArguments.FieldType(i) == DBMainFieldTypeEnum.dftDateTime)
                        {

                            sqlCreateTable.Append(" DATETIME ");

                        }
                        else if (poArguments.FieldType(i) == DBMainFieldTypeEnum.dftYesNo)
                        {

                            sqlCreateTable.Append(" TINYINT(1) DEFAULT 0  ");

                        }
                    }

                    // NOT NULL is skipped for Yes/No columns, which carry DEFAULT 0 instead.
                    if (poArguments.FieldType(i) != DBMainFieldTypeEnum.dftYesNo && (poArguments.FieldAttributes(i) & ((int)EntityFieldAttributeEnum.efaNotNull)) == (int)EntityFieldAttributeEnum.efaNotNull)
                    {

                        sqlCreateTable.Append(" NOT NULL ");

                    }
                    if ((poArguments.FieldAttributes(i) & ((int)EntityFieldAttributeEnum.efaKeyField)) == (int)EntityFieldAttributeEnum.efaKeyField)
                    {
                        sqlCreateTable.Append(" PRIMARY KEY ");
                    }


                    Delimiter = ",";
                }
                // The engine and character-set clause closes the column list and is added only
                // when there are columns.
                sqlCreateTable.Append(") ENGINE = MyISAM CHARACTER SET 'utf8' COLLATE 'utf8_general_ci' ");

            }

            CPassThroughQuery oQuery = new CPassThroughQuery();
            poPersistCtx.BeginTrans();
            oQuery.SQL = sqlCreateTable.ToString();
            poPersistCtx.ExecuteNonQuery(oQuery);

            // Indexes are created only after the table exists, inside the same transaction
            // bracket; each is named idx_ plus the field name.
            for (int i = 0; i <= (poArguments.FieldCount - 1); i++)
            {
                if ((poArguments.FieldAttributes(i) & ((int)EntityFieldAttributeEnum.efaIndexField)) == (int)EntityFieldAttributeEnum.efaIndexField)
                {

                    sqlCreateTable = new System.Text.StringBuilder(" CREATE INDEX idx_" + poArguments.FieldName(i) + " ON " + poArguments.TableName + "(" + poArguments.FieldName(i) + ")");
                    oQuery.SQL = sqlCreateTable.ToString();
                    poPersistCtx.ExecuteNonQuery(oQuery);
                }
            }
            // Always true here; a failure surfaces only as an exception from the context.
            bool success = true;
            poPersistCtx.EndTrans();
            return success;
        }

        /// <summary>
        /// Writes MAX(EntityID) plus one into poArguments.EntityID. Nothing is reserved, so two
        /// calls made before an insert return the same value. When the scalar call falls back to
        /// "0", the result is 1.
        /// </summary>
        private bool GetNewEntityID(IPersistContext poPersistCtx, CGetEntityIDArgs poArguments)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT MAX(EntityID) FROM tblEntity";
            poArguments.EntityID = Convert.ToInt32(poPersistCtx.ExecuteScalar(oQuery, 0.ToString()));
            poArguments.EntityID += 1;

            return true;
        }

        /// <summary>
        /// Picks the next free type code for the EntityType in poArguments and writes it to
        /// EntityTypeCode. It takes the larger of two values: the highest code already in tblEntity
        /// for that type at or above etcMinEntityTypeCode, and the highest EntityTypeCodeEnum
        /// DataValue in tblStringData within the type's range. It then adds one; when both are 0,
        /// the range's minimum is used instead. Example: tblEntity maximum 150 and tblStringData
        /// maximum 152 give 153. As with GetNewEntityID, nothing is reserved.
        /// </summary>
        private bool GetNewEntityTypeCode(IPersistContext poPersistCtx, CEntityTypeArgs poArguments)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT MAX(EntityTypeCode) FROM tblEntity WHERE EntityType = " + ((int)poArguments.EntityType).ToString() + " AND EntityTypeCode >= " + (int)EntityTypeCodeEnum.etcMinEntityTypeCode;
            poArguments.EntityTypeCode = Convert.ToInt32(poPersistCtx.ExecuteScalar(oQuery, "0"));

            if ((int)poArguments.EntityType == (int)EntityTypeEnum.etDataEntity)
            {
                // Data-entity codes are searched from etcMinEntityTypeCode up to but not including
                // etcMinDocTypeEntityTypeCode; document types search from
                // etcMinDocTypeEntityTypeCode upward.
                oQuery.SQL = " SELECT MAX(DataValue) FROM tblStringData WHERE EnumTypeName = 'EntityTypeCodeEnum' AND  DataValue >= " + (int)EntityTypeCodeEnum.etcMinEntityTypeCode + " AND DataValue < " + (int)EntityTypeCodeEnum.etcMinDocTypeEntityTypeCode;
            }
            else if (poArguments.EntityType == EntityTypeEnum.etDocTypeEntity)
            {
                oQuery.SQL = " SELECT MAX(DataValue) FROM tblStringData WHERE EnumTypeName = 'EntityTypeCodeEnum' AND  DataValue >= " + (int)EntityTypeCodeEnum.etcMinDocTypeEntityTypeCode;
            }
            // For any EntityType other than the two handled, oQuery.SQL still holds the tblEntity
            // query, so Id repeats the first result.
            int Id = Convert.ToInt32(poPersistCtx.ExecuteScalar(oQuery, "0"));

            if (poArguments.EntityTypeCode < Id)
            {
                poArguments.EntityTypeCode = Id;
            }

            // Zero means neither table had a code in range, so the range's starting code is used
            // as it is, without adding one; other EntityType values stay 0.
            if (poArguments.EntityTypeCode == 0)
            {
                if ((int)poArguments.EntityType == (int)EntityTypeEnum.etDataEntity)
                {
                    poArguments.EntityTypeCode = (int)EntityTypeCodeEnum.etcMinEntityTypeCode;
                }
                else if (poArguments.EntityType == EntityTypeEnum.etDocTypeEntity)
                {
                    poArguments.EntityTypeCode = (int)EntityTypeCodeEnum.etcMinDocTypeEntityTypeCode;
                }
            }
            else
            {
                poArguments.EntityTypeCode = poArguments.EntityTypeCode + 1;
            }
            return true;
        }

        /// <summary>
        /// Checks a document back in, in one transaction. With CreateNewVersion, the
        /// current-version rows other than CurrentVersionID are stamped with the document's present
        /// version and their extracted text is cleared; then tblDocument's version is raised. The
        /// document always becomes published with its lock and checkout name cleared. Example: a
        /// document at 2.3 with IncrementMinorVersion false stamps the old rows 2.3 and moves to
        /// 3.0; with it true, the document moves to 2.4. Returns true when the tblDocument update
        /// touched a row.
        /// </summary>
        private bool CheckInDocument(IPersistContext poPersistCtx, CCheckinDocumentArgs poArguments)
        {
            int majorVersion = 0;
            int minorVersion = 0;

            poPersistCtx.BeginTrans();
            CPassThroughQuery oQuery = new CPassThroughQuery();

            if (poArguments.CreateNewVersion == true)
            {

                // Major and minor are read before any update, so the stamp carries the version
                // being replaced.
                oQuery.SQL = " SELECT MajorVersion FROM tblDocument WHERE DocumentID = " + poArguments.DocumentID.ToString();
                majorVersion = Convert.ToInt32(poPersistCtx.ExecuteScalar(oQuery, "0"));

                oQuery.SQL = " SELECT MinorVersion FROM tblDocument WHERE DocumentID = " + poArguments.DocumentID.ToString();
                minorVersion = Convert.ToInt32(poPersistCtx.ExecuteScalar(oQuery, "0"));

                // The row whose FileID is CurrentVersionID is left untouched, while the other -1
                // rows become history; the text-extraction fields are reset on the stamped rows.
                oQuery.SQL = " UPDATE tblDocVersions SET "
                + " ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                + " ,DocumentText = NULL "
                + " ,DocLastExtractedDate = NULL "
                + " ,DocTextExtracted = " + poPersistCtx.Adaptor().DBBool(false)
                + ",FileMajorVersion = " + majorVersion + ",FileMinorVersion = " + minorVersion
                + " WHERE FileMajorVersion = -1 AND DocumentID = " + poArguments.DocumentID.ToString() + " AND FileID <> " + poArguments.CurrentVersionID.ToString();
                poPersistCtx.ExecuteNonQuery(oQuery);
            }

            // ModifiedDate comes from LastCheckedInDate in the arguments, not from the clock, and
            // ModifiedByUserID comes from UserAuditID.
            oQuery.SQL = " UPDATE tblDocument SET "
            + " ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(poArguments.LastCheckedInDate)
            + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
            + ",DocState = " + ((int)DocumentStateEnum.dsPublished).ToString()
            + ",`CheckedOutFileName` = " + poPersistCtx.Adaptor().DBStringW("", false, 255)
            + ",LockHolderUserID = NULL ";

            if (poArguments.CreateNewVersion == true)
            {
                // A major bump resets minor to 0; a minor bump leaves major unchanged.
                if (poArguments.IncrementMinorVersion == false)
                {
                    oQuery.SQL += ",MajorVersion = MajorVersion + 1 ";
                    oQuery.SQL += ",MinorVersion = 0";
                }
                else
                {
                    oQuery.SQL += ",MinorVersion = MinorVersion + 1 ";
                }
            }
            oQuery.SQL += " WHERE DocumentID = " + poArguments.DocumentID.ToString();

            // Zero affected rows, as for an unknown DocumentID, gives false; EndTrans is still
            // called.
            bool success = poPersistCtx.ExecuteNonQuery(oQuery) != 0;
            poPersistCtx.EndTrans();

            return success;
        }
        /// <summary>
        /// Marks a document as checked out to the context's UserID, sets LockedOn and ModifiedDate
        /// from the arguments, and clears CheckedOutFileName. The UPDATE has no condition on the
        /// current state or lock holder, so it also succeeds on a document that is already checked
        /// out and replaces the holder. Returns true when a row was updated.
        /// </summary>
        private bool CheckOutDocument(IPersistContext poPersistCtx, CCheckoutDocumentArgs poArguments)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " UPDATE tblDocument SET DocState = " + ((int)DocumentStateEnum.dsCheckedOut).ToString() + ",`CheckedOutFileName` = NULL,LockHolderUserID = " + poPersistCtx.UserID.ToString() + ",LockedOn =" + poPersistCtx.Adaptor().DBDateTime(poArguments.LockedOn) + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(poArguments.LockedOn) + " WHERE DocumentID = " + poArguments.DocumentID.ToString();
            return poPersistCtx.ExecuteNonQuery(oQuery) != 0;
        }

        /// <summary>
        /// Reports whether SHOW INDEX finds a FULLTEXT index on the column. Any such index counts,
        /// whatever its name, while EnableDisableFTSOnMySQL adds and drops only the index named FT_
        /// plus the column. An empty scalar result means none was found.
        /// </summary>
        private bool IsFTSEnabledForDB(IPersistContext poPersistCtx, string psTableName, string psColumnName)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SHOW INDEX FROM `" + psTableName + "` WHERE Column_name = " + poPersistCtx.Adaptor().DBStringW(psColumnName, false, 255) + " AND Index_type = 'FULLTEXT'";
            string nScalar = poPersistCtx.ExecuteScalar(oQuery, "");
            return nScalar.Length > 0;
        }

        /// <summary>
        /// Adds the FULLTEXT index named FT_ plus the column name when pbEnable is true, and drops
        /// it when false. Returns true once the statement has run; any exception from the context
        /// reaches the caller.
        /// </summary>
        private bool EnableDisableFTSOnMySQL(IPersistContext poPersistCtx, string psTableName, string psColumnName, bool pbEnable)
        {
            CPassThroughQuery oQuery = new CPassThroughQuery();
            if (pbEnable)
            {
                oQuery.SQL = " ALTER TABLE `" + psTableName + "` ADD FULLTEXT " + "`FT_" + psColumnName + "` (`" + psColumnName + "`) ";
            }
            else
            {
                oQuery.SQL = " ALTER TABLE `" + psTableName + "` DROP INDEX " + "`FT_" + psColumnName + "` ";
            }
            poPersistCtx.ExecuteNonQuery(oQuery);
            return true;
        }
    }
}
