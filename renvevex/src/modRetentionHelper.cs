/*
 * Cascades retention states (on hold, vital, record, archived) from a data list item to the
 * documents filed under it, and applies those states to single documents. Each DataListItem method
 * selects the item's child rows from tblDocument by parent type code and parent ID. It builds a
 * document proxy for each row, sets or clears one bit of that row's InheritedMask, and passes the
 * proxy and new mask to the matching per-document method. Each per-document method runs an UPDATE
 * whose WHERE clause requires the prior state, so a zero row count means nothing changed. Only on
 * a nonzero count does it update drafts (where it does so) and reload an in-memory IDocument, and
 * the DataListItem caller writes an audit event.
 */
using System;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Stateless set of static helpers; every method takes the persistence context explicitly and
    /// keeps nothing between calls.
    /// </summary>
    internal static class modRetentionHelper
    {
        #region Retention

        #region Constants
        /// <summary>
        /// Bit flags stored in the InheritedMask column, one distinct bit each (1, 2, 4, 8), so
        /// several can be set on one document at once. The DataListItem methods set a flag when
        /// they cascade a state from the parent. The matching release or unmark method clears the
        /// flag and only acts on documents whose flag is set. A state applied to a document
        /// directly, without the flag, therefore survives a release on the parent.
        /// </summary>
        public const int ONHOLD_BYPARENT = 1;
        public const int ISVITAL_BYPARENT = 2;
        public const int ARCHIVE_BYPARENT = 4;
        public const int RECORD_BYPARENT = 8;
        #endregion

        /// <summary>
        /// Takes documents that the parent data list item put on hold off hold again. Only rows
        /// currently on hold whose InheritedMask carries ONHOLD_BYPARENT are released; documents
        /// held for other reasons keep their hold. Returns true whether or not any row was
        /// released.
        /// </summary>
        internal static bool ReleaseDataListItemDocumentsPutOnHold(dmsHelper.IPersistContext poPersistCtx, IEntity poDataListItem)
        {
            int liInheritedMask;
            int liOnHoldBit;
            CPassThroughQuery lpQuery;
            System.Data.DataTable lrDocs;
            CEntityProxy lpDocProxy;

            liInheritedMask = 0;
            liOnHoldBit = 0;
            lpQuery = new CPassThroughQuery();
            // Selects only child documents of this item that are currently on hold; DocumentID > 0
            // excludes rows with zero or negative IDs. The boolean literal is rendered by the
            // context's adaptor so it matches the database's own boolean form.
            lpQuery.SQL = "SELECT DocumentID,InheritedMask,MajorVersion,MinorVersion FROM tblDocument WHERE ParentDataEntityTypeCode = "
                        + poDataListItem.EntityTypeCode.ToString()
                        + " AND ParentDataEntityObjectID = " + poDataListItem.EntityID.ToString()
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(true) + " AND DocumentID > 0";
            lrDocs = poPersistCtx.Execute((dmsHelper.IQuery)lpQuery);
            // A null result or an empty table means there is nothing to release; the method still
            // falls through to return true.
            if ((lrDocs != null) && (lrDocs.Rows.Count > 0))
            {
                foreach (System.Data.DataRow loDataRow in lrDocs.Rows)
                {
                    lpDocProxy = new CEntityProxy();
                    // Every row is treated as an image document, so the proxy carries the document
                    // module's type code, the row's ID and its version pair for the update and the
                    // audit entry.
                    lpDocProxy.EntityTypeCode = (int)CDIMAGECTL.MODULE_IMAGE_DOCU;
                    lpDocProxy.EntityID = Convert.ToInt32(loDataRow["DocumentID"]);
                    lpDocProxy.MajorVersion = Convert.ToInt32(loDataRow["MajorVersion"]);
                    lpDocProxy.MinorVersion = Convert.ToInt32(loDataRow["MinorVersion"]);
                    liInheritedMask = Convert.ToInt32(loDataRow["InheritedMask"]);
                    if ((liInheritedMask & ONHOLD_BYPARENT) == ONHOLD_BYPARENT)
                    {
                        // The bit test above guarantees the bit is set, so XOR clears exactly that
                        // bit. Example: mask 9 (ONHOLD 1 plus RECORD 8) gives bit 1 and 9 ^ 1 = 8,
                        // so the record flag is kept.
                        liOnHoldBit = liInheritedMask & ONHOLD_BYPARENT;
                        liInheritedMask = liInheritedMask ^ liOnHoldBit;
                        // The audit event is written only when the guarded update actually changed
                        // a row; a document already released elsewhere yields false and is skipped
                        // without an audit entry.
                        if (ReleaseDocumentPutOnHold(poPersistCtx, lpDocProxy, liInheritedMask))
                        {
                            modAuditTrail.AuditEvent((IDB)poPersistCtx, ((int)CDIMAGECTL.MII_IDOCUMENT_RELEASEONHOLD).ToString(), EventGroupEnum.egOthers, (int)CDIMAGECTL.MODULE_IMAGE_DOCU, lpDocProxy.EntityID,
                                                    EventResultEnum.erSuccess, "released parent stack put on hold",lpDocProxy.MajorVersion, lpDocProxy.MinorVersion);
                        }
                    }
                }
            }
            // The result does not report how many documents changed or whether any update failed.
            return true;
        }

        /// <summary>
        /// Puts every child document of the data list item that is not yet on hold on hold, and
        /// marks it as held by the parent so the matching release can later find it. Returns true
        /// regardless of how many rows were affected.
        /// </summary>
        internal static bool DataListItemDocumentsPutOnHold(dmsHelper.IPersistContext poPersistCtx, IEntity poDataListItem)
        {
            int liInheritedMask;
            CPassThroughQuery lpQuery;
            System.Data.DataTable lrDocs;
            CEntityProxy lpDocProxy;

            liInheritedMask = 0;
            lpQuery = new CPassThroughQuery();
            // Only documents not yet on hold are picked, so documents already held directly are
            // left alone and keep their InheritedMask unchanged.
            lpQuery.SQL = "SELECT DocumentID,InheritedMask,MajorVersion,MinorVersion FROM tblDocument WHERE ParentDataEntityTypeCode = "
                        + poDataListItem.EntityTypeCode.ToString()
                        + " AND ParentDataEntityObjectID = " + poDataListItem.EntityID.ToString()
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false) + " AND DocumentID > 0";
            lrDocs = poPersistCtx.Execute((dmsHelper.IQuery)lpQuery);
            if ((lrDocs != null) && (lrDocs.Rows.Count > 0))
            {
                // once found...inherit the stack putonholdbyparent attributes
                foreach (System.Data.DataRow loDataRow in lrDocs.Rows)
                {
                    lpDocProxy = new CEntityProxy();
                    lpDocProxy.EntityTypeCode = (int)CDIMAGECTL.MODULE_IMAGE_DOCU;
                    lpDocProxy.EntityID = Convert.ToInt32(loDataRow["DocumentID"]);
                    lpDocProxy.MajorVersion = Convert.ToInt32(loDataRow["MajorVersion"]);
                    lpDocProxy.MinorVersion = Convert.ToInt32(loDataRow["MinorVersion"]);
                    liInheritedMask = Convert.ToInt32(loDataRow["InheritedMask"]);
                    // OR adds the flag while keeping any others. Example: mask 8 | 1 = 9; if the
                    // bit were already present the mask would stay the same.
                    liInheritedMask |= ONHOLD_BYPARENT;
                    // DocumentPutOnHold clears RecordSeriesID and sets OnHold on the document and
                    // its drafts; the audit event follows only if the main row changed.
                    if (DocumentPutOnHold(poPersistCtx, lpDocProxy, liInheritedMask))
                        {
                            modAuditTrail.AuditEvent((IDB)poPersistCtx, ((int)CDIMAGECTL.MII_IDOCUMENT_PUTONHOLD).ToString(), EventGroupEnum.egOthers, (int)CDIMAGECTL.MODULE_IMAGE_DOCU, lpDocProxy.EntityID,
                                                     EventResultEnum.erSuccess, "parent stack item put on hold", lpDocProxy.MajorVersion, lpDocProxy.MinorVersion);
                        }
                }
            }
            return true;
        }

        /// <summary>
        /// Clears the vital mark from child documents that got it from this data list item.
        /// Documents on hold are excluded, and so are vital documents whose InheritedMask lacks
        /// ISVITAL_BYPARENT. Returns true in every case.
        /// </summary>
        internal static bool DataListItemDocumentsUnmarkAsVital(dmsHelper.IPersistContext poPersistCtx, IEntity poDataListItem)
        {
            int liInheritedMask;
            int liIsVitalBit;
            CPassThroughQuery lpQuery;
            System.Data.DataTable lrDocs;
            CEntityProxy lpDocProxy;

            liInheritedMask = 0;
            liIsVitalBit = 0;
            lpQuery = new CPassThroughQuery();
            // Restricts the selection to child rows that are vital and not on hold, the same two
            // conditions UnmarkDocumentAsVital requires in its own update.
            lpQuery.SQL = "SELECT DocumentID,InheritedMask,MajorVersion,MinorVersion FROM tblDocument WHERE ParentDataEntityTypeCode = "
                        + poDataListItem.EntityTypeCode.ToString()
                        + " AND ParentDataEntityObjectID = " + poDataListItem.EntityID.ToString()
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND IsVital = " + poPersistCtx.Adaptor().DBBool(true)
                        + " AND DocumentID > 0";
            lrDocs = poPersistCtx.Execute((dmsHelper.IQuery)lpQuery);
            if ((lrDocs != null) && (lrDocs.Rows.Count > 0))
            {
                foreach (System.Data.DataRow loDataRow in lrDocs.Rows)
                {
                    lpDocProxy = new CEntityProxy();
                    lpDocProxy.EntityTypeCode = (int)CDIMAGECTL.MODULE_IMAGE_DOCU;
                    lpDocProxy.EntityID = Convert.ToInt32(loDataRow["DocumentID"]);
                    lpDocProxy.MajorVersion = Convert.ToInt32(loDataRow["MajorVersion"]);
                    lpDocProxy.MinorVersion = Convert.ToInt32(loDataRow["MinorVersion"]);
                    liInheritedMask = Convert.ToInt32(loDataRow["InheritedMask"]);
                    // Only a vital mark inherited from the parent is removed; one set directly on
                    // the document has no ISVITAL_BYPARENT bit and stays.
                    if ((liInheritedMask & ISVITAL_BYPARENT) == ISVITAL_BYPARENT)
                    {
                        liIsVitalBit = liInheritedMask & ISVITAL_BYPARENT;
                        // Example: mask 6 (VITAL 2 plus ARCHIVE 4) gives bit 2 and 6 ^ 2 = 4,
                        // which is then written to the document and its drafts.
                        liInheritedMask = liInheritedMask ^ liIsVitalBit;
                        if (UnmarkDocumentAsVital(poPersistCtx, lpDocProxy, liInheritedMask))
                        {
                            modAuditTrail.AuditEvent((IDB)poPersistCtx, ((int)CDIMAGECTL.MII_IDOCUMENT_UNMARKASVITAL).ToString(), EventGroupEnum.egOthers, (int)CDIMAGECTL.MODULE_IMAGE_DOCU, lpDocProxy.EntityID,
                                                    EventResultEnum.erSuccess, "unmark parent stack as vital",lpDocProxy.MajorVersion, lpDocProxy.MinorVersion);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Marks every child document that is neither on hold nor vital as vital, and flags it as
        /// vital by parent in InheritedMask. Returns true regardless of the outcome.
        /// </summary>
        internal static bool DataListItemDocumentsMarkAsVital(dmsHelper.IPersistContext poPersistCtx, IEntity poDataListItem)
        {
            int liInheritedMask;
            CPassThroughQuery lpQuery;
            System.Data.DataTable lrDocs;
            CEntityProxy lpDocProxy;

            liInheritedMask = 0;
            lpQuery = new CPassThroughQuery();
            // Documents already vital are skipped, so their InheritedMask never gains the parent
            // flag and a later parent unmark leaves them vital.
            lpQuery.SQL = "SELECT DocumentID,InheritedMask,MajorVersion,MinorVersion FROM tblDocument WHERE ParentDataEntityTypeCode = "
                        + poDataListItem.EntityTypeCode.ToString()
                        + " AND ParentDataEntityObjectID = " + poDataListItem.EntityID.ToString()
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND IsVital = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND DocumentID > 0";
            lrDocs = poPersistCtx.Execute((dmsHelper.IQuery)lpQuery);
            if ((lrDocs != null) && (lrDocs.Rows.Count > 0))
            {
                foreach (System.Data.DataRow loDataRow in lrDocs.Rows)
                {
                    lpDocProxy = new CEntityProxy();
                    lpDocProxy.EntityTypeCode = (int)CDIMAGECTL.MODULE_IMAGE_DOCU;
                    lpDocProxy.EntityID = Convert.ToInt32(loDataRow["DocumentID"]);
                    lpDocProxy.MajorVersion = Convert.ToInt32(loDataRow["MajorVersion"]);
                    lpDocProxy.MinorVersion = Convert.ToInt32(loDataRow["MinorVersion"]);
                    liInheritedMask = Convert.ToInt32(loDataRow["InheritedMask"]);
                    // Example: mask 0 becomes 2 and mask 8 becomes 10. MarkDocumentAsVital also
                    // sets RecordSeriesID to NULL on the document and its drafts.
                    liInheritedMask |= ISVITAL_BYPARENT;
                    if (MarkDocumentAsVital(poPersistCtx, lpDocProxy, liInheritedMask))
                    {
                        modAuditTrail.AuditEvent((IDB)poPersistCtx, ((int)CDIMAGECTL.MII_IDOCUMENT_MARKASVITAL).ToString(), EventGroupEnum.egOthers, (int)CDIMAGECTL.MODULE_IMAGE_DOCU, lpDocProxy.EntityID,
                                                 EventResultEnum.erSuccess, "parent stack item marked as vital", lpDocProxy.MajorVersion, lpDocProxy.MinorVersion);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns child documents in the record state that got that state from this data list item
        /// to the current state. Rows on hold or without RECORD_BYPARENT in InheritedMask are not
        /// touched. Returns true in every case.
        /// </summary>
        internal static bool DataListItemDocumentsUnmarkAsRecord(dmsHelper.IPersistContext poPersistCtx, IEntity poDataListItem)
        {
            int liInheritedMask;
            int liRecordBit;
            CPassThroughQuery lpQuery;
            System.Data.DataTable lrDocs;
            CEntityProxy lpDocProxy;

            liInheritedMask = 0;
            liRecordBit = 0;
            lpQuery = new CPassThroughQuery();
            // DocState is compared against the record state's numeric value; the same value is
            // required by the update in UnmarkDocumentAsRecord.
            lpQuery.SQL = "SELECT DocumentID,InheritedMask,MajorVersion,MinorVersion FROM tblDocument WHERE ParentDataEntityTypeCode = "
                        + poDataListItem.EntityTypeCode.ToString()
                        + " AND ParentDataEntityObjectID = " + poDataListItem.EntityID.ToString()
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND DocState = " + ((int)DocumentStateEnum.csRecord).ToString()
                        + " AND DocumentID > 0";
            lrDocs = poPersistCtx.Execute((dmsHelper.IQuery)lpQuery);
            if ((lrDocs != null) && (lrDocs.Rows.Count > 0))
            {
                foreach (System.Data.DataRow loDataRow in lrDocs.Rows)
                {
                    lpDocProxy = new CEntityProxy();
                    lpDocProxy.EntityTypeCode = (int)CDIMAGECTL.MODULE_IMAGE_DOCU;
                    lpDocProxy.EntityID = Convert.ToInt32(loDataRow["DocumentID"]);
                    lpDocProxy.MajorVersion = Convert.ToInt32(loDataRow["MajorVersion"]);
                    lpDocProxy.MinorVersion = Convert.ToInt32(loDataRow["MinorVersion"]);
                    liInheritedMask = Convert.ToInt32(loDataRow["InheritedMask"]);
                    // Only rows whose record state was cascaded from the parent qualify; records
                    // marked directly keep their state.
                    if ((liInheritedMask & RECORD_BYPARENT) == RECORD_BYPARENT)
                    {
                        liRecordBit = liInheritedMask & RECORD_BYPARENT;
                        // Example: mask 10 (VITAL 2 plus RECORD 8) gives bit 8 and 10 ^ 8 = 2.
                        // UnmarkDocumentAsRecord may then also drop the vital bit if the document
                        // has a record series.
                        liInheritedMask = liInheritedMask ^ liRecordBit;
                        // No status label is passed, so the default empty label goes to the reload
                        // arguments.
                        if (UnmarkDocumentAsRecord(poPersistCtx, lpDocProxy, liInheritedMask))
                        {
                            modAuditTrail.AuditEvent((IDB)poPersistCtx, ((int)CDIMAGECTL.MII_IDOCUMENT_UNMARKASRECORD).ToString(), EventGroupEnum.egOthers, (int)CDIMAGECTL.MODULE_IMAGE_DOCU, lpDocProxy.EntityID,
                                                    EventResultEnum.erSuccess, "unmark parent stack as record",lpDocProxy.MajorVersion, lpDocProxy.MinorVersion);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Moves child documents in the current state, not on hold, to the record state and flags
        /// them as record by parent. Returns true whatever the number of rows changed.
        /// </summary>
        internal static bool DataListItemDocumentsMarkAsRecord(dmsHelper.IPersistContext poPersistCtx, IEntity poDataListItem)
        {
            int liInheritedMask;
            CPassThroughQuery lpQuery;
            System.Data.DataTable lrDocs;
            CEntityProxy lpDocProxy;

            liInheritedMask = 0;
            lpQuery = new CPassThroughQuery();
            // Only documents in the current state are picked, which matches the DocState guard in
            // MarkDocumentAsRecord's update.
            lpQuery.SQL = "SELECT DocumentID,InheritedMask,MajorVersion,MinorVersion FROM tblDocument WHERE ParentDataEntityTypeCode = "
                        + poDataListItem.EntityTypeCode.ToString()
                        + " AND ParentDataEntityObjectID = " + poDataListItem.EntityID.ToString()
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND DocState = " + ((int)DocumentStateEnum.csCurrent).ToString()
                        + " AND DocumentID > 0";
            lrDocs = poPersistCtx.Execute((dmsHelper.IQuery)lpQuery);
            if ((lrDocs != null) && (lrDocs.Rows.Count > 0))
            {
                foreach (System.Data.DataRow loDataRow in lrDocs.Rows)
                {
                    lpDocProxy = new CEntityProxy();
                    lpDocProxy.EntityTypeCode = (int)CDIMAGECTL.MODULE_IMAGE_DOCU;
                    lpDocProxy.EntityID = Convert.ToInt32(loDataRow["DocumentID"]);
                    lpDocProxy.MajorVersion = Convert.ToInt32(loDataRow["MajorVersion"]);
                    lpDocProxy.MinorVersion = Convert.ToInt32(loDataRow["MinorVersion"]);
                    liInheritedMask = Convert.ToInt32(loDataRow["InheritedMask"]);
                    // Example: mask 2 | 8 = 10, so an inherited vital flag is kept next to the new
                    // record flag.
                    liInheritedMask |= RECORD_BYPARENT;
                    // The empty default status label is used for the reload of the in-memory
                    // document.
                    if (MarkDocumentAsRecord(poPersistCtx, lpDocProxy, liInheritedMask))
                    {
                        modAuditTrail.AuditEvent((IDB)poPersistCtx, ((int)CDIMAGECTL.MII_IDOCUMENT_MARKASRECORD).ToString(), EventGroupEnum.egOthers, (int)CDIMAGECTL.MODULE_IMAGE_DOCU, lpDocProxy.EntityID,
                                                 EventResultEnum.erSuccess, "parent stack item marked as record", lpDocProxy.MajorVersion, lpDocProxy.MinorVersion);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Archives child documents that are current or record, not on hold and not vital, and
        /// flags them as archived by parent. No matching un-archive cascade exists here. Returns
        /// true regardless.
        /// </summary>
        internal static bool DataListItemDocumentsMarkAsArchive(dmsHelper.IPersistContext poPersistCtx, IEntity poDataListItem)
        {
            int liInheritedMask;
            CPassThroughQuery lpQuery;
            System.Data.DataTable lrDocs;
            CEntityProxy lpDocProxy;

            liInheritedMask = 0;
            lpQuery = new CPassThroughQuery();
            // This filter mirrors MarkDocumentAsArchive's guard except for MarkForDeletion. A
            // child marked for deletion is still selected here, but its update changes no row, so
            // it gets no audit entry.
            lpQuery.SQL = "SELECT DocumentID,InheritedMask,MajorVersion,MinorVersion FROM tblDocument WHERE ParentDataEntityTypeCode = "
                        + poDataListItem.EntityTypeCode.ToString()
                        + " AND ParentDataEntityObjectID = " + poDataListItem.EntityID.ToString()
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND (DocState = " + ((int)DocumentStateEnum.csCurrent).ToString() + " OR DocState = " + ((int)DocumentStateEnum.csRecord).ToString() + ")"
                        + " AND IsVital = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND DocumentID > 0";
            lrDocs = poPersistCtx.Execute((dmsHelper.IQuery)lpQuery);
            if ((lrDocs != null) && (lrDocs.Rows.Count > 0))
            {
                foreach (System.Data.DataRow loDataRow in lrDocs.Rows)
                {
                    lpDocProxy = new CEntityProxy();
                    lpDocProxy.EntityTypeCode = (int)CDIMAGECTL.MODULE_IMAGE_DOCU;
                    lpDocProxy.EntityID = Convert.ToInt32(loDataRow["DocumentID"]);
                    lpDocProxy.MajorVersion = Convert.ToInt32(loDataRow["MajorVersion"]);
                    lpDocProxy.MinorVersion = Convert.ToInt32(loDataRow["MinorVersion"]);
                    liInheritedMask = Convert.ToInt32(loDataRow["InheritedMask"]);
                    // Example: mask 8 | 4 = 12; the record flag stays alongside the archive flag
                    // even though DocState changes to archived.
                    liInheritedMask |= ARCHIVE_BYPARENT;
                    if (MarkDocumentAsArchive(poPersistCtx, lpDocProxy, liInheritedMask))
                    {
                        modAuditTrail.AuditEvent((IDB)poPersistCtx, ((int)CDIMAGECTL.MII_IDOCUMENT_MARKASARCHIVE).ToString(), EventGroupEnum.egOthers, (int)CDIMAGECTL.MODULE_IMAGE_DOCU, lpDocProxy.EntityID,
                                                 EventResultEnum.erSuccess, "parent stack item archived", lpDocProxy.MajorVersion, lpDocProxy.MinorVersion);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Takes one document off hold and writes the given InheritedMask, then does the same for
        /// its drafts. Returns true only if the main document row changed. The WHERE clause
        /// requires OnHold to be true, so a document not on hold, or a missing ID, yields false
        /// with nothing written.
        /// </summary>
        internal static bool ReleaseDocumentPutOnHold(dmsHelper.IPersistContext poPersistCtx, IEntity poDocument, int plInheritedMask)
        {
            // flag is used to indicate that we were actually able to do anything....
            // thought this would help in some other area (did not)...but I have left this here
            // to play it safe....!
            bool lsResult = false;
            CPassThroughQuery lpQuery;
            CDB lpDB;

            lpQuery = new CPassThroughQuery();
            lpDB = (CDB)(poPersistCtx);

            // The modified date uses UTC through modDateTime.UTCNow, and the modifying user comes
            // from the context's UserAuditID, as in every update in this class.
            lpQuery.SQL = " UPDATE tblDocument SET OnHold = " + poPersistCtx.Adaptor().DBBool(false)
                        + ",InheritedMask = " + plInheritedMask.ToString()
                        + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                        + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                        + " WHERE DocumentID = " + poDocument.EntityID.ToString() + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(true);
            // The draft update and the reload run only after the main row changed, so drafts never
            // leave hold while their document stays held.
            if (poPersistCtx.ExecuteNonQuery(lpQuery) > 0)
            {
                // fix the draft as well...so it remains with us as though it hasn't changed
                lpQuery.SQL = " UPDATE tblDocument SET OnHold = " + poPersistCtx.Adaptor().DBBool(false)
                            + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                            + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                            + " WHERE DraftOf = " + poDocument.EntityID.ToString() + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(true);
                // Draft rows are matched by DraftOf and must still be on hold. Only OnHold and the
                // modified columns change; drafts keep their own InheritedMask. Its row count is
                // ignored, so a document without drafts still succeeds.
                poPersistCtx.ExecuteNonQuery(lpQuery);

                // A bare proxy such as the one the DataListItem methods build is not an IDocument
                // and gets no reload; only a loaded document object refreshes its in-memory
                // attributes.
                if (poDocument is IDocument)
                {
                    // need to reload our document attributes
                    dmsHelper.IPersistData lpDocData;

                    lpDocData = ((dmsHelper.IPersistData)(poDocument));
                    CLoadReleaseOnHoldArgs lpArgs = new CLoadReleaseOnHoldArgs();
                    lpDocData.Load(lpArgs);
                }
                lsResult = true;
            }
            return lsResult;
        }

        /// <summary>
        /// Puts one document on hold and writes the given InheritedMask. It also clears
        /// RecordSeriesID, then applies the same values to drafts. Returns true only if the main
        /// row changed; a document already on hold yields false.
        /// </summary>
        internal static bool DocumentPutOnHold(dmsHelper.IPersistContext poPersistCtx, IEntity poDocument, int plInheritedMask)
        {
            // flag is used to indicate that we were actually able to do anything....
            // thought this would help in some other area (did not)...but I have left this here
            // to play it safe....!
            bool lsResult = false;
            CPassThroughQuery lpQuery;
            CDB lpDB;

            lpQuery = new CPassThroughQuery();
            lpDB = (CDB)(poPersistCtx);

            // Holding a document also sets RecordSeriesID to NULL, so a later release does not
            // restore the series link.
            lpQuery.SQL = " UPDATE tblDocument SET RecordSeriesID = NULL"
                        + ",InheritedMask = " + plInheritedMask.ToString()
                        + ",OnHold = " + poPersistCtx.Adaptor().DBBool(true)
                        + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                        + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                        + " WHERE DocumentID = " + poDocument.EntityID.ToString() + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false);
            // The guard OnHold = false makes the call idempotent: a second call changes nothing
            // and returns false.
            if (poPersistCtx.ExecuteNonQuery(lpQuery) > 0)
            {
                // fix the draft as well...so it remains with us as though it hasn't changed
                lpQuery.SQL = " UPDATE tblDocument SET RecordSeriesID = NULL"
                            + ",InheritedMask = " + plInheritedMask.ToString()
                            + ",OnHold = " + poPersistCtx.Adaptor().DBBool(true)
                            + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                            + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                            + " WHERE DraftOf = " + poDocument.EntityID.ToString() + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false);
                // Drafts get the same mask, the same hold and a cleared RecordSeriesID, but only
                // drafts not yet on hold are updated; the row count is not checked.
                poPersistCtx.ExecuteNonQuery(lpQuery);

                if (poDocument is IDocument)
                {
                    // need to reload our document attributes
                    dmsHelper.IPersistData lpDocData;

                    lpDocData = ((dmsHelper.IPersistData)(poDocument));
                    // The reload uses the put-on-hold argument type, which differs from the one
                    // used on release, so the document refreshes only what this change affects.
                    CLoadPutOnHoldArgs lpArgs = new CLoadPutOnHoldArgs();
                    lpDocData.Load(lpArgs);
                }
                lsResult = true;
            }
            return lsResult;
        }

        /// <summary>
        /// Returns one record-state document that is not on hold to the current state and clears
        /// any checkout file name and lock holder. Its drafts are not updated. If the document has
        /// a record series, the series is removed and the document is made vital. Returns true only
        /// when the row changed.
        /// </summary>
        internal static bool UnmarkDocumentAsRecord(dmsHelper.IPersistContext poPersistCtx, IEntity poDocument, int plInheritedMask, string psStatusLabel = "")
        {
            bool lsResult = false;
            CPassThroughQuery lpQuery;
            dmsHelper.IPersistData lpDocData = null;
            CDB lpDB;
            bool lsWasVital = false;
            int liVitalBit;

            lpQuery = new CPassThroughQuery();
            lpDB = (CDB)(poPersistCtx);

            // test for record
            lpQuery.SQL = " SELECT 1 FROM tblDocument WHERE DocumentID = " + poDocument.EntityID.ToString() + " AND RecordSeriesID IS NOT NULL ";
            // ExecuteScalar returns the default "0" when no row matches, so "1" means the document
            // exists and has a non-null RecordSeriesID.
            if (poPersistCtx.ExecuteScalar(lpQuery, "0") == "1")
            {
                lsWasVital = true;
                // Masking and then XOR clears the vital-by-parent bit whether or not it was set.
                // Example: mask 10 gives bit 2 and 10 ^ 2 = 8, while mask 8 gives bit 0 and 8
                // stays 8. The document becomes vital in its own right, not by parent.
                liVitalBit = (plInheritedMask & ISVITAL_BYPARENT);
                plInheritedMask = plInheritedMask ^ liVitalBit;
                // In this branch the document leaves the record state, loses its series link and
                // becomes vital in one statement. The DocState and OnHold guards keep a document
                // that is not a record, or is on hold, unchanged.
                lpQuery.SQL = " UPDATE tblDocument SET RecordSeriesID = NULL,InheritedMask = " + plInheritedMask.ToString()
                            + ",DocState = " + ((int)DocumentStateEnum.csCurrent).ToString() + ",IsVital = " + poPersistCtx.Adaptor().DBBool(true)
                            + ",CheckedOutFileName = NULL,LockHolderUserID = NULL,ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                            + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                            + "  WHERE DocumentID = " + poDocument.EntityID.ToString()
                            + " AND DocState = " + ((int)DocumentStateEnum.csRecord).ToString()
                            + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false);
            }
            else
            {
                // Without a series link, only the state, the mask and the checkout columns change,
                // and IsVital keeps whatever value it had.
                lsWasVital = false;
                lpQuery.SQL = " UPDATE tblDocument SET InheritedMask = " + plInheritedMask.ToString()
                            + ",DocState = " + ((int)DocumentStateEnum.csCurrent).ToString()
                            + ",CheckedOutFileName = NULL,LockHolderUserID = NULL,ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                            + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                            + "  WHERE DocumentID = " + poDocument.EntityID.ToString()
                            + " AND DocState = " + ((int)DocumentStateEnum.csRecord).ToString()
                            + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false);
            }
            // With no changed row nothing is reloaded, and false is returned even though the
            // series check above already ran.
            if (poPersistCtx.ExecuteNonQuery(lpQuery) > 0)
            {
                if (poDocument is IDocument)
                {
                    // need to reload our document attributes
                    lpDocData = ((dmsHelper.IPersistData)(poDocument));
                    CLoadRestoreItemArgs lpArgs = new CLoadRestoreItemArgs();
                    // The restore arguments carry the new state and the caller's label, which is
                    // empty unless one was passed.
                    lpArgs.State = (int)(DocumentStateEnum.csCurrent);
                    lpArgs.StateLabel = psStatusLabel;
                    lpDocData.Load(lpArgs);
                    // The flag is true only when the series branch ran. A second load with the
                    // vital arguments then picks up the IsVital change made in the same update.
                    if( lsWasVital )
                    {
                        CLoadMarkAsVitalArgs lpVitalArgs = new CLoadMarkAsVitalArgs();
                        lpDocData.Load(lpVitalArgs);
                    }
                }
                lsResult = true;
            }
            return lsResult;
        }

        /// <summary>
        /// Removes the vital mark from one document that is vital and not on hold, and writes the
        /// given InheritedMask to it and to all its drafts. Returns true only if the main row
        /// changed.
        /// </summary>
        internal static bool UnmarkDocumentAsVital(dmsHelper.IPersistContext poPersistCtx, IEntity poDocument, int plInheritedMask)
        {
            // flag is used to indicate that we were actually able to do anything....
            // thought this would help in some other area (did not)...but I have left this here
            // to play it safe....!
            bool lsResult = false;
            CPassThroughQuery lpQuery;
            CDB lpDB;

            lpQuery = new CPassThroughQuery();
            lpDB = (CDB)(poPersistCtx);

            // Both OnHold = false and IsVital = true must hold, so a held document cannot be
            // unmarked and a document that is not vital yields false.
            lpQuery.SQL = " UPDATE tblDocument SET InheritedMask = " + plInheritedMask.ToString()
                        + ",IsVital = " + poPersistCtx.Adaptor().DBBool(false)
                        + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                        + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                        + " WHERE DocumentID = " + poDocument.EntityID.ToString()
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND IsVital = " + poPersistCtx.Adaptor().DBBool(true);
            if (poPersistCtx.ExecuteNonQuery(lpQuery) > 0)
            {
                // fix the draft as well...so it remains with us as though it hasn't changed
                lpQuery.SQL = " UPDATE tblDocument SET InheritedMask = " + plInheritedMask.ToString()
                             + ",IsVital = " + poPersistCtx.Adaptor().DBBool(false)
                             + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                             + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                             + " WHERE DraftOf = " + poDocument.EntityID.ToString();
                // Unlike the main update, the draft update has no state guard, so every draft of
                // the document gets the mask and IsVital false.
                poPersistCtx.ExecuteNonQuery(lpQuery);

                if (poDocument is IDocument)
                {
                    // need to reload our document attributes
                    dmsHelper.IPersistData lpDocData;

                    lpDocData = ((dmsHelper.IPersistData)(poDocument));
                    CLoadUnmarkAsVitalArgs lpArgs = new CLoadUnmarkAsVitalArgs();
                    lpDocData.Load(lpArgs);
                }
                lsResult = true;
            }
            return lsResult;
        }

        /// <summary>
        /// Marks one document that is neither on hold nor vital as vital, clears its
        /// RecordSeriesID, and writes the given InheritedMask. The same values then go to all its
        /// drafts. Returns true only if the main row changed.
        /// </summary>
        internal static bool MarkDocumentAsVital(dmsHelper.IPersistContext poPersistCtx, IEntity poDocument, int plInheritedMask)
        {
            // flag is used to indicate that we were actually able to do anything....
            // thought this would help in some other area (did not)...but I have left this here
            // to play it safe....!
            bool lsResult = false;
            CPassThroughQuery lpQuery;
            CDB lpDB;

            lpQuery = new CPassThroughQuery();
            lpDB = (CDB)(poPersistCtx);

            // Marking vital also drops the record series link; unmarking vital later does not
            // restore it.
            lpQuery.SQL = " UPDATE tblDocument SET RecordSeriesID = NULL"
                        + ",InheritedMask = " + plInheritedMask.ToString()
                        + ",IsVital = " + poPersistCtx.Adaptor().DBBool(true)
                        + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                        + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                        + " WHERE DocumentID = " + poDocument.EntityID.ToString()
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND IsVital = " + poPersistCtx.Adaptor().DBBool(false);
            if (poPersistCtx.ExecuteNonQuery(lpQuery) > 0)
            {
                // fix the draft as well...so it remains with us as though it hasn't changed
                lpQuery.SQL = " UPDATE tblDocument SET RecordSeriesID = NULL"
                            + ",InheritedMask = " + plInheritedMask.ToString()
                            + ",IsVital = " + poPersistCtx.Adaptor().DBBool(true)
                            + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                            + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                            + " WHERE DraftOf = " + poDocument.EntityID.ToString();
                // Draft rows are matched only by DraftOf with no state guard, and the row count is
                // not checked.
                poPersistCtx.ExecuteNonQuery(lpQuery);

                if (poDocument is IDocument)
                {
                    // need to reload our document attributes
                    dmsHelper.IPersistData lpDocData;

                    lpDocData = ((dmsHelper.IPersistData)(poDocument));
                    CLoadMarkAsVitalArgs lpArgs = new CLoadMarkAsVitalArgs();
                    lpDocData.Load(lpArgs);
                }
                lsResult = true;
            }
            return lsResult;
        }

        /// <summary>
        /// Moves one document that is in the current state and not on hold to the record state and
        /// writes the given InheritedMask. Its drafts also get the record state, and an in-memory
        /// document is reloaded with the optional status label. Returns true only if the main row
        /// changed.
        /// </summary>
        internal static bool MarkDocumentAsRecord(dmsHelper.IPersistContext poPersistCtx, IEntity poDocument, int plInheritedMask, string psStatusLabel = "")
        {
            // flag is used to indicate that we were actually able to do anything....
            // thought this would help in some other area (did not)...but I have left this here
            // to play it safe....!
            bool lsResult = false;
            CPassThroughQuery lpQuery;
            CDB lpDB;

            lpQuery = new CPassThroughQuery();
            lpDB = (CDB)(poPersistCtx);

            // The DocState guard means a document already in the record state, or archived,
            // returns false and stays unchanged.
            lpQuery.SQL = " UPDATE tblDocument SET DocState = " + ((int)DocumentStateEnum.csRecord).ToString()
                        + ",InheritedMask = " + plInheritedMask.ToString()
                        + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                        + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                        + " WHERE DocumentID = " + poDocument.EntityID.ToString()
                        + " AND DocState = " + ((int)DocumentStateEnum.csCurrent).ToString()
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false);
            if (poPersistCtx.ExecuteNonQuery(lpQuery) > 0)
            {
                // fix the draft as well...so it remains with us as though it hasn't changed
                lpQuery.SQL = " UPDATE tblDocument SET DocState = " + ((int)DocumentStateEnum.csRecord).ToString()
                             + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                             + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                             + " WHERE DraftOf = " + poDocument.EntityID.ToString();
                // Drafts get only the new DocState and modified columns; their InheritedMask is
                // left as it was.
                poPersistCtx.ExecuteNonQuery(lpQuery);

                if (poDocument is IDocument)
                {
                    // need to reload our document attributes
                    dmsHelper.IPersistData lpDocData;

                    lpDocData = ((dmsHelper.IPersistData)(poDocument));
                    CLoadMarkAsRecordArgs lpArgs = new CLoadMarkAsRecordArgs();
                    // The state passed to Load matches the value just written, so the in-memory
                    // document agrees with the row without re-reading DocState.
                    lpArgs.State = (int)(DocumentStateEnum.csRecord);
                    lpArgs.StateLabel = psStatusLabel;
                    lpDocData.Load(lpArgs);
                }
                lsResult = true;
            }
            return lsResult;
        }

        /// <summary>
        /// Archives one document that is current or record, not on hold, not vital and not marked
        /// for deletion. It writes the given mask and clears the checkout file name and lock
        /// holder. Drafts are not updated. Returns true only when the guarded update changed the
        /// row.
        /// </summary>
        internal static bool MarkDocumentAsArchive(dmsHelper.IPersistContext poPersistCtx, IEntity poDocument, int plInheritedMask, string psStatusLabel = "")
        {
            // flag is used to indicate that we were actually able to do anything....
            // thought this would help in some other area (did not)...but I have left this here
            // to play it safe....!
            bool lsResult = false;
            CPassThroughQuery lpQuery;
            CDB lpDB;

            lpQuery = new CPassThroughQuery();
            lpDB = (CDB)(poPersistCtx);

            // Every guard must hold at once; failing any one of them (held, vital, marked for
            // deletion, or already archived) leaves the row untouched and returns false.
            lpQuery.SQL = " UPDATE tblDocument SET DocState = " + ((int)DocumentStateEnum.csArchived).ToString()
                        + ",InheritedMask = " + plInheritedMask.ToString()
                        + ",CheckedOutFileName = NULL,LockHolderUserID = NULL,ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow())
                        + ",ModifiedByUserID = " + poPersistCtx.UserAuditID.ToString()
                        + " WHERE DocumentID = " + poDocument.EntityID.ToString()
                        + " AND (DocState = " + ((int)DocumentStateEnum.csCurrent).ToString() + " OR DocState = " + ((int)DocumentStateEnum.csRecord).ToString() + ")"
                        + " AND OnHold = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND IsVital = " + poPersistCtx.Adaptor().DBBool(false)
                        + " AND MarkForDeletion = " + poPersistCtx.Adaptor().DBBool(false);
            if (poPersistCtx.ExecuteNonQuery(lpQuery) > 0)
            {
                if (poDocument is IDocument)
                {
                    // need to reload our document attributes
                    dmsHelper.IPersistData lpDocData;

                    lpDocData = ((dmsHelper.IPersistData)(poDocument));
                    CLoadDocStateArgs lpArgs = new CLoadDocStateArgs();
                    // This argument type takes the enum value directly and names its label
                    // DocStateLabel, unlike the int State and StateLabel used by the record and
                    // restore arguments.
                    lpArgs.State = DocumentStateEnum.csArchived;
                    lpArgs.DocStateLabel = psStatusLabel;
                    lpDocData.Load(lpArgs);
                }
                lsResult = true;
            }
            return lsResult;
        }

        #endregion Retention
    }
}
