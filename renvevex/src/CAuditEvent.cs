/*
 * Represents one audit event definition row of tblAuditEvent and saves it through the IPersistData
 * contract. Property setters record changes in a flag set. Load fills the fields from a dataset
 * row supplied by a list. Insert, Update and Delete build SQL text through the context's adaptor
 * and run it on moPersistCtx. Every saved event is mirrored as an AuditEventEnum element in
 * tblStringData, keyed by event code and labelled with the display name, and the three write
 * methods keep that label row in step. The persist context must be assigned before any write
 * method is called.
 */
using dmsHelper;
using System;
using System.Text.RegularExpressions;

namespace renvevex
{
    public class CAuditEvent : IPersistData, IEntity
    {
        #region Enums
        /// <summary>
        /// Bit flags that the setters combine with OR; efIsDirty drives IPersistData.IsDirty, and
        /// efDisplayName tells Update whether the label row must be rewritten.
        /// </summary>
        [Flags]
        private enum AuditObjEditFlags : int
        {
            efNoChange = 0,
            efIsDirty = 1,
            efDisplayName = 2,
            efSchemaName = 4
        }
        [Flags]
        private enum AuditObjValidateFlags : int
        {
            vfNotSet = 0
        }
        #endregion
        

        /// <summary>
        /// Context used for every query and transaction; it is set through
        /// IPersistData.PersistContext, either by the owning list or by a caller before saving.
        /// </summary>
        private IPersistContext moPersistCtx;
        private bool mbCacheInfo;
        private ObjectStatus meObjectStatus;
        /// <summary>
        /// Accumulated change flags; only ResetDirty clears them, and Insert and Update call it
        /// after a successful write.
        /// </summary>
        private AuditObjEditFlags meEditFlag;

        /// <summary>
        /// Database EventID; stays 0 until Insert succeeds or Load reads a row.
        /// </summary>
        private int miOID;
        /// <summary>
        /// Zero means no code has been assigned yet, in which case Insert draws one from the auto
        /// value generator.
        /// </summary>
        private int miEventCode;
        private string msObjectSpaceID = string.Empty;
        private string msName = string.Empty;
        private string msDisplayName = string.Empty;
        private bool mbIsAudited;
        private int miEntityID;
        /// <summary>
        /// Read from the DBMask column by Load; Insert does not use this field and writes 1 or 0
        /// according to the context type.
        /// </summary>
        private int miDBMask;
        private EventGroupEnum meEventGroup;
        private bool mbCustomEvent;
        private string msEditMask = string.Empty;

        #region Public Methods and Properties
        /// <summary>
        /// New events start as osNew and custom; only Load can make an event non-custom, which
        /// makes Delete refuse it.
        /// </summary>
        public CAuditEvent()
        {
            miEventCode = 0;
            miEntityID = 0;
            meObjectStatus = ObjectStatus.osNew;
            mbCustomEvent = true;
        }

        public int OID
        {
            get
            {
                return miOID;
            }
        }
        public string DisplayName
        {
            get
            {
                return msDisplayName;
            }
            set
            {
                msDisplayName = value;
                // Marks the object dirty and flags the display name, so Update also renames the
                // AuditEventEnum label.
                meEditFlag = meEditFlag | AuditObjEditFlags.efIsDirty | AuditObjEditFlags.efDisplayName;
            }
        }

        public string SchemaName
        {
            get
            {
                return msName;
            }
            set
            {
                // Trimmed on assignment, so leading or trailing spaces never reach Validate or the
                // SchemaName column; a null value throws here.
                msName = value.Trim();
                meEditFlag = meEditFlag | AuditObjEditFlags.efIsDirty | AuditObjEditFlags.efSchemaName;
            }
        }

        public string EditMask
        {
            get
            {
                return msEditMask;
            }
            set
            {
                msEditMask = value;
                meEditFlag = meEditFlag | AuditObjEditFlags.efIsDirty;
            }
        }

        public int EventCode
        {
            get
            {
                return miEventCode;
            }
        }

        public bool IsAudited
        {
            get
            {
                return mbIsAudited;
            }
            set
            {
                mbIsAudited = value;
                meEditFlag = meEditFlag | AuditObjEditFlags.efIsDirty;
            }
        }

        public int EntityID
        {
            get
            {
                return miEntityID;
            }
            set
            {
                miEntityID = value;
                meEditFlag = meEditFlag | AuditObjEditFlags.efIsDirty;
            }
        }
        public EventGroupEnum EventGroup
        {
            get
            {
                return meEventGroup;
            }
            set
            {
                meEventGroup = value;
                meEditFlag = meEditFlag | AuditObjEditFlags.efIsDirty;
            }
        }
        public bool CustomEvent
        {
            get
            {
                return mbCustomEvent;
            }
        }
        #endregion
        #region "IEntity"
        /// <summary>
        /// For IEntity, the entity ID is the database EventID and the ID name is the schema name,
        /// not the display name.
        /// </summary>
        int IEntity.EntityID
        {
            get
            {
                return miOID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return msName;
            }
        }

        /// <summary>
        /// Same type code 47 that Insert passes to GetNextID when it allocates a new EventID.
        /// </summary>
        int IEntity.EntityTypeCode
        {
            get
            {
                return 47;
            }
        }

        string IEntity.EntityTypeName
        {
            get
            {
                return string.Empty;
            }
        }

        int IEntity.MajorVersion
        {
            get
            {
                return 0;
            }
        }

        int IEntity.MinorVersion
        {
            get
            {
                return 0;
            }
        }

        #endregion

        #region "IPersistData"
        string IPersistData.ID
        {
            get
            {
                return miOID.ToString();
            }
        }
        /// <summary>
        /// Returns -1 when dirty and 0 when clean, the integer form used for true and false here.
        /// </summary>
        int IPersistData.IsDirty
        {
            get
            {
                if ((meEditFlag & AuditObjEditFlags.efIsDirty) == AuditObjEditFlags.efIsDirty)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        IPersistContext IPersistData.PersistContext
        {
            get
            {
                return moPersistCtx;
            }
            set
            {
                moPersistCtx = value;
            }
        }
        ObjectStatus IPersistData.Status
        {
            get
            {
                return meObjectStatus;
            }
        }
        /// <summary>
        /// Only a CLoadFromDataset argument is read; any other argument leaves the object
        /// unchanged. Integer and boolean columns other than EntityID must not hold DBNull, because
        /// Convert cannot turn DBNull into a number or a bool. EntityID maps DBNull to 0, mirroring
        /// Insert, which writes NULL for 0.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            CLoadFromDataset oCLoaddataset;

            if (poArgument is CLoadFromDataset)
            {
                oCLoaddataset = (CLoadFromDataset)(poArgument);

                System.Data.DataRow aData = oCLoaddataset.Fields;
                miOID = System.Convert.ToInt32(aData["EventID"]);
                miEventCode = System.Convert.ToInt32(aData["EventCode"]);
                msName = System.Convert.ToString(aData["SchemaName"]);
                msDisplayName = System.Convert.ToString(aData["DisplayName"]);
                mbIsAudited = System.Convert.ToBoolean(aData["IsAudited"]);
                if (aData["EntityID"] != System.DBNull.Value)
                {
                    miEntityID = System.Convert.ToInt32(aData["EntityID"]);
                }
                else
                {
                    miEntityID = 0;
                }
                miDBMask = System.Convert.ToInt32(aData["DBMask"]);
                // The stored mask is cast straight to EventGroupEnum with no range check.
                meEventGroup = (EventGroupEnum)Convert.ToInt32(aData["EventGroupMask"]);
                mbCustomEvent = System.Convert.ToBoolean(aData["CustomEvent"]);
                msEditMask = System.Convert.ToString(aData["EditMask"]);

                mbCacheInfo = oCLoaddataset.Cache;
                msObjectSpaceID = oCLoaddataset.ObjectSpaceID;
                // Loaded objects are marked clean, but meEditFlag is left as it was, so dirty
                // flags set before the load remain.
                meObjectStatus = ObjectStatus.osClean;

            }

        }
        void IPersistData.ResetDirty()
        {
            meEditFlag = AuditObjEditFlags.efNoChange;
        }
        /// <summary>
        /// Built-in events (CustomEvent false) raise error 8434 and stay in place. Otherwise the
        /// tblAuditEvent row is removed, and the matching AuditEventEnum label is marked Deleted
        /// with a fresh ModifiedDate rather than being removed.
        /// </summary>
        void IPersistData.Delete()
        {
            if (!mbCustomEvent)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_SYSTEM_DEFINED_EVENTS_CANNOT_BE_DELETE, "CAuditEvent:IPersistData_Delete");
                return;
            }

            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " DELETE FROM tblAuditEvent WHERE EventID = " + miOID.ToString();
            moPersistCtx.ExecuteNonQuery(oQuery);

            oQuery.SQL = "UPDATE tblStringData SET Deleted = " + moPersistCtx.Adaptor().DBBool(true) + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE DataValue = " + miEventCode.ToString() + " AND EnumTypeName = " + moPersistCtx.Adaptor().DBStringW("AuditEventEnum", false, 255);
            moPersistCtx.ExecuteNonQuery(oQuery);

            // Status becomes osDeleted without checking affected row counts; callers may read this
            // status to decide whether the delete happened.
            meObjectStatus = ObjectStatus.osDeleted;

        }
        /// <summary>
        /// Runs inside a transaction opened here. EndTrans closes it on every return path,
        /// including a failed validation.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            moPersistCtx.BeginTrans();
            if (pbValidate)
            {
                if (!((IPersistData)this).Validate())
                {
                    moPersistCtx.EndTrans();
                    return;
                }
            }
            CAutoValueGenerator oAutoGen = new CAutoValueGenerator();
            // The EventID is allocated before the event code, both from the same generator and
            // context; miOID takes the new ID only after the insert affects a row.
            string sNewID = oAutoGen.GetNextID(moPersistCtx, 47);
            if (miEventCode == 0)
            {
                // Only a zero code is replaced, so an explicit non-zero event code is kept; the
                // custom flag is passed to GetNextEventCode.
                miEventCode = System.Convert.ToInt32(oAutoGen.GetNextEventCode(moPersistCtx, mbCustomEvent));
            }

            CPassThroughQuery oQuery = new CPassThroughQuery();
            System.DateTime dDate = modDateTime.UTCNow();
            oQuery.SQL = " INSERT INTO tblAuditEvent (EventID,SchemaName,EventGroupMask,EntityID,IsAudited,DBMask,EventCode,DisplayName,EditMask,CustomEvent,CreatedDate,ModifiedDate) VALUES (";
            oQuery.SQL += sNewID;
            oQuery.SQL = oQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
            oQuery.SQL = oQuery.SQL + "," + ((int)meEventGroup).ToString();
            // An EntityID of 0 is stored as NULL, which Load turns back into 0.
            if (miEntityID == 0)
            {
                oQuery.SQL += ",NULL";
            }
            else
            {
                oQuery.SQL = oQuery.SQL + "," + miEntityID.ToString();

            }
            oQuery.SQL = oQuery.SQL + "," + moPersistCtx.Adaptor().DBBool(mbIsAudited);

            // DBMask is 1 when saving through a CMasterDB context and 0 for any other context.
            if (moPersistCtx is CMasterDB)
            {
                oQuery.SQL = oQuery.SQL + "," + 1.ToString();
            }
            else
            {
                oQuery.SQL = oQuery.SQL + "," + 0.ToString();
            }

            oQuery.SQL = oQuery.SQL + "," + miEventCode.ToString();
            oQuery.SQL = oQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(msDisplayName, false, 255);
            oQuery.SQL = oQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(msEditMask, false, 255);
            oQuery.SQL = oQuery.SQL + "," + moPersistCtx.Adaptor().DBBool(mbCustomEvent);
            // CreatedDate and ModifiedDate get the same UTC timestamp.
            oQuery.SQL = oQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(dDate);
            oQuery.SQL = oQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(dDate);
            oQuery.SQL = oQuery.SQL + ")";
            // The follow-up work runs only when the insert affected at least one row; otherwise
            // the object stays osNew with its flags intact.
            if (moPersistCtx.ExecuteNonQuery(oQuery) > 0)
            {
                ((IPersistData)this).ResetDirty();
                miOID = System.Convert.ToInt32(sNewID);
                meObjectStatus = ObjectStatus.osClean;

                // Registers the event code as an AuditEventEnum element labelled with the display
                // name; this is the row that Update renames and Delete marks deleted.
                CElement oEnumElement = new CElement();
                oEnumElement.EnumTypeName = "AuditEventEnum";
                oEnumElement.Label = msDisplayName;
                oEnumElement.Value = miEventCode;

                // An IDB context saves the element through CDBSchemaManager; any other context
                // inserts the element directly, with validation.
                if (moPersistCtx is IDB)
                {
                    CDBSchemaManager oDBSchemaManager = new CDBSchemaManager();
                    oDBSchemaManager.DB = (IDB)moPersistCtx;
                    oDBSchemaManager.SaveEnumElement(oEnumElement);
                }
                else
                {
                    ((IPersistData)oEnumElement).PersistContext = moPersistCtx;
                    ((IPersistData)oEnumElement).Insert(true);
                }

            }
            moPersistCtx.EndTrans();
        }
        /// <summary>
        /// Rewrites every editable column in one statement, whatever flags are set. EventCode,
        /// CustomEvent, DBMask and CreatedDate never change after insert. Like Insert, the work is
        /// bracketed by BeginTrans and EndTrans.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            moPersistCtx.BeginTrans();
            if (pbValidate)
            {
                if (!((IPersistData)this).Validate())
                {
                    moPersistCtx.EndTrans();
                    return;
                }
            }
            CPassThroughQuery oQuery = new CPassThroughQuery();
            System.DateTime dDate = modDateTime.UTCNow();
            oQuery.SQL = " UPDATE tblAuditEvent SET ";
            oQuery.SQL = oQuery.SQL + " ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(dDate);
            oQuery.SQL = oQuery.SQL + ",SchemaName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
            oQuery.SQL = oQuery.SQL + ",EventGroupMask = " + ((int)meEventGroup).ToString();
            oQuery.SQL = oQuery.SQL + ",EntityID = " + (miEntityID == 0 ? "NULL" : miEntityID.ToString());
            oQuery.SQL = oQuery.SQL + ",IsAudited = " + moPersistCtx.Adaptor().DBBool(mbIsAudited);
            oQuery.SQL = oQuery.SQL + ",DisplayName = " + moPersistCtx.Adaptor().DBStringW(msDisplayName, false, 255);
            oQuery.SQL = oQuery.SQL + ",EditMask = " + moPersistCtx.Adaptor().DBStringW(msEditMask, false, 255);
            oQuery.SQL = oQuery.SQL + " WHERE EventID = " + miOID.ToString();
            if (moPersistCtx.ExecuteNonQuery(oQuery) > 0)
            {
                // Read before ResetDirty, because ResetDirty clears efDisplayName and the label
                // update would otherwise never run.
                bool bDisplayNameChanged = (meEditFlag & AuditObjEditFlags.efDisplayName) == AuditObjEditFlags.efDisplayName;
                ((IPersistData)this).ResetDirty();
                meObjectStatus = ObjectStatus.osClean;

                if (bDisplayNameChanged)
                {
                    // Keeps the AuditEventEnum label in tblStringData equal to the new display
                    // name, matched by event code.
                    oQuery.SQL = " UPDATE tblStringData SET DataLabel = " + moPersistCtx.Adaptor().DBStringW(msDisplayName, false, 255);
                    oQuery.SQL = oQuery.SQL + " WHERE  EnumTypeName = " + moPersistCtx.Adaptor().DBStringW("AuditEventEnum", false, 255);
                    oQuery.SQL = oQuery.SQL + " AND DataValue = " + miEventCode.ToString();
                    moPersistCtx.ExecuteNonQuery(oQuery);
                }

            }
            moPersistCtx.EndTrans();
        }
        /// <summary>
        /// An empty schema name fails with error 8435. A name containing a space, slash, double
        /// quote, period, asterisk, colon, less-than, greater-than or pipe anywhere fails with
        /// error 8436. For example, Doc.Open fails because of the period, while DocOpen passes.
        /// </summary>
        bool IPersistData.Validate()
        {
            if (string.IsNullOrEmpty(msName))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_SCHEMA_NAME_NOTSET, "CAuditEvent:IPersistData_Validate");
                return false;
            }

            if (Regex.IsMatch(msName, ".*[ \\/\".*:.<>|].*"))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_SCHEMA_NAME_CONTAINS_INVALID_CHARACTERS, "CAuditEvent:IPersistData_Validate");
                return false;
            }
            return true;
        }
        #endregion
    }
}
