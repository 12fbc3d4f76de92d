/*
 * Represents one named, ordered link between two records and persists it to tblEntityLink. Each
 * end is held as a CEntityProxy, filled either from a live entity through SetLinkFromEntity and
 * SetLinkToEntity or from a dataset row through Load. Setters OR bits into meEditFlag.
 * meObjectStatus moves from Unset to Valid after a successful Insert or Load, and to Deleted after
 * Delete removes a row; once it leaves Unset, the two ends are frozen and Validate stops checking
 * them. Insert, Update and Delete each run inside a transaction of the persist context, which must
 * be assigned first.
 */
using System;
using System.Data;

/// <summary>
/// description : business entity: CEntityLink for object version/iteration association
/// </summary>
namespace renvevex
{
    using dmsHelper;

    /// <summary>
    /// Implements IEntity so a link can be passed where an entity is expected, and IPersistData so
    /// managers can insert, update, load and delete it through one interface.
    /// </summary>
    public class CEntityLink : IPersistData, IEntity
    {
        /// <summary>
        /// Database context used by every persistence call; null until PersistContext is set, and
        /// Insert, Update, Delete and Validate all dereference it.
        /// </summary>
        private IPersistContext moPersistCtx;
        /// <summary>
        /// Lifecycle state: Unset for a new link, Valid after Load or a successful Insert, and
        /// Deleted after Delete removes a row. Update never changes it.
        /// </summary>
        private ObjectStatus meObjectStatus;
        /// <summary>
        /// Bit flags combined with |, so a rename sets efIsDirty and efNameChanage together;
        /// ResetDirty clears all bits at once.
        /// </summary>
        private enum EditObjFlags
        {
            efNoChange = 0, // 0 is default
            efIsDirty = 1,
            efNameChanage = 2
        }

        private EditObjFlags meEditFlag;
        /// <summary>
        /// Database key EntityLinkID; 0 until Insert assigns the generated ID or Load reads it, and
        /// reset to 0 when Delete removes the row.
        /// </summary>
        private int mlOID;
        private string msObjectSpaceID = string.Empty; 
        /// <summary>
        /// Proxies for the two ends; created on first need by the setters or Load and reused
        /// afterwards, so a later load overwrites the same instance.
        /// </summary>
        private CEntityProxy moLinkFrom;
        private CEntityProxy moLinkTo;

        private string msName = string.Empty;
        /// <summary>
        /// Position among sibling links; stored as given, with no range check.
        /// </summary>
        private int mlListOrder;

        /// <summary>
        /// Starts as an unsaved link with key 0, so Validate checks both ends and
        /// CEntityLinkManager.SaveEntityLink routes it to Insert.
        /// </summary>
        public CEntityLink()
        {
            this.mlOID = 0;
            this.meObjectStatus = ObjectStatus.Unset;
        }

        public int OID
        {
            get { return this.mlOID; }
        }

        public string Name
        {
            get { return this.msName; }
            set
            {
                this.msName = value;
                // The name change gets its own bit next to the general dirty bit; IsDirty reports
                // only efIsDirty.
                this.meEditFlag |= EditObjFlags.efIsDirty | EditObjFlags.efNameChanage;
            }
        }
        public int ListOrder
        {
            get { return this.mlListOrder; }
            set
            {
                this.mlListOrder = value;
                this.meEditFlag |= EditObjFlags.efIsDirty;
            }
        }

        /// <summary>
        /// Returns the proxy, not the entity passed to a setter, so it exposes only the identity
        /// fields held by the proxy; null until that end is set or loaded.
        /// </summary>
        public IEntity LinkFrom
        {
            get
            {
                return this.moLinkFrom;
            }
        }
        public IEntity LinkTo
        {
            get
            {
                return this.moLinkTo;
            }
        }

        /// <summary>
        /// Sets the source end. It works only while the link is unsaved; afterwards the call
        /// returns silently, since Update writes only name and order. A CEntityProxy argument is
        /// stored by reference, so later changes to it show through. Any other entity must
        /// implement IPersistData and already be saved, and is read into this link's own proxy.
        /// </summary>
        public void SetLinkFromEntity(IEntity poLinkFrom)
        {
            if (this.meObjectStatus != ObjectStatus.Unset) // cannot be changed after save object.
                return;

            if (poLinkFrom is CEntityProxy)
            {
                this.moLinkFrom = (CEntityProxy)poLinkFrom;
            }
            else if (poLinkFrom != null)
            {
                IPersistData loObj;
                CLoadFromIEntity loArguments;
                // The cast throws InvalidCastException when the entity does not implement
                // IPersistData.
                loObj = (IPersistData)poLinkFrom;
                // An unsaved or deleted entity is refused; if RaiseError returns, the end stays as
                // it was and the dirty bit is not set.
                if (loObj.Status == ObjectStatus.Unset || loObj.Status == ObjectStatus.Deleted)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED, "CEntityLink:SetLinkFromEntity", new string[0]);
                    return;
                }

                // An existing proxy is reused, so a second call replaces its contents rather than
                // the reference.
                if (this.moLinkFrom == null)
                {
                    this.moLinkFrom = new CEntityProxy();
                }
                loArguments = new CLoadFromIEntity();
                loArguments.Entity = poLinkFrom;
                ((ISerializable)this.moLinkFrom).Deserialize(loArguments);
            }
            else
            {
                // A null end is an error, not a way to clear the link.
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }
            this.meEditFlag |= EditObjFlags.efIsDirty;
            return;
        }

        /// <summary>
        /// Target-end counterpart of SetLinkFromEntity: the same status rules and error codes
        /// apply, and only the reported method name differs.
        /// </summary>
        public void SetLinkToEntity(IEntity poLinkTo)
        {
            if (this.meObjectStatus != ObjectStatus.Unset) // cannot be changed after save object.
                return;

            if (poLinkTo is CEntityProxy)
            {
                this.moLinkTo = (CEntityProxy)poLinkTo;
            }
            else if (poLinkTo != null)
            {
                IPersistData loObj;
                CLoadFromIEntity loArguments;
                loObj = (IPersistData)poLinkTo;
                if (loObj.Status == ObjectStatus.Unset || loObj.Status == ObjectStatus.Deleted)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED, "CEntityLink:SetLinkToEntity", new string[0]);
                    return;
                }

                if (this.moLinkTo == null)
                {
                    this.moLinkTo = new CEntityProxy();
                }
                loArguments = new CLoadFromIEntity();
                loArguments.Entity = poLinkTo;
                ((ISerializable)this.moLinkTo).Deserialize(loArguments);
            }
            else
            {
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }

            this.meEditFlag |= EditObjFlags.efIsDirty;
            return;
        }

        #region "Interface IEntity"

        int IEntity.EntityID
        {
            get { return this.mlOID; }
        }
        string IEntity.EntityIDName
        {
            get { return string.Empty; }
        }
        /// <summary>
        /// Fixed type code 16 identifies a link; CEntityLinkManager.RemoveEntityLink checks for it,
        /// and Insert asks the ID generator for the same code.
        /// </summary>
        int IEntity.EntityTypeCode
        {
            get { return 16; }
        }
        string IEntity.EntityTypeName
        {
            get { return string.Empty; }
        }
        /// <summary>
        /// A link carries no version of its own, so both version numbers are 0.
        /// </summary>
        int IEntity.MajorVersion
        {
            get { return 0; }
        }
        int IEntity.MinorVersion
        {
            get { return 0; }
        }

        #endregion

        #region "Interface IPersistData"

        string IPersistData.ID
        {
            get { return this.mlOID.ToString(); }
        }
        /// <summary>
        /// Returns -1 when the efIsDirty bit is set and 0 otherwise; efNameChanage alone would not
        /// count, but the Name setter always sets both bits.
        /// </summary>
        int IPersistData.IsDirty
        {
            get
            {
                if ((this.meEditFlag & EditObjFlags.efIsDirty) == EditObjFlags.efIsDirty)
                    return (-1); // TRUE
                else
                    return (0); // FALSE
            }
        }
        IPersistContext IPersistData.PersistContext
        {
            get
            {
                return this.moPersistCtx;
            }
            set
            {
                this.moPersistCtx = value;
            }
        }
        ObjectStatus IPersistData.Status
        {
            get { return this.meObjectStatus; }
        }

        /// <summary>
        /// Clears every edit bit, efNameChanage included; called after a successful Insert or
        /// Update.
        /// </summary>
        void IPersistData.ResetDirty()
        {
            this.meEditFlag = EditObjFlags.efNoChange;
            return;
        }



        /// <summary>
        /// Fills the link from the DataRow in a CLoadFromDataset; any other argument type leaves
        /// the object untouched. The row must carry the joined type-name columns, such as those
        /// LinkedTo and LinkedFrom select, or the DataRow column lookup throws ArgumentException.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset loArguments;
                DataRow loRs;

                loArguments = (CLoadFromDataset)poArgument;

                loRs = loArguments.Fields;

                this.mlOID = Convert.ToInt32(loRs["EntityLinkID"]);
                // A NULL name becomes an empty string, because DBNull.ToString returns an empty
                // string.
                this.msName = loRs["LinkName"]?.ToString() ?? "";
                if (loRs["ListOrder"] != DBNull.Value)
                    this.mlListOrder = Convert.ToInt32(loRs["ListOrder"]);
                else	// Access database can contain NULLS
                    this.mlListOrder = 0;
                if (this.moLinkTo == null)
                    this.moLinkTo = new CEntityProxy();

                // The numeric end columns have no NULL handling; Convert.ToInt32 throws
                // InvalidCastException on DBNull, so they must hold values.
                this.moLinkTo.EntityID = Convert.ToInt32(loRs["LinkToEntityObjectID"]);
                this.moLinkTo.EntityIDName = loRs["LinkToEntityObjectIDName"]?.ToString() ?? "";
                this.moLinkTo.EntityTypeCode = Convert.ToInt32(loRs["LinkToEntityTypeCode"]);
                this.moLinkTo.EntityTypeCodeName = loRs["LinkToEntityTypeCodeName"]?.ToString() ?? "";
                this.moLinkTo.MajorVersion = Convert.ToInt32(loRs["LinkToMajorVersion"]);
                this.moLinkTo.MinorVersion = Convert.ToInt32(loRs["LinkToMinorVersion"]);

                if (this.moLinkFrom == null)
                    this.moLinkFrom = new CEntityProxy();

                this.moLinkFrom.EntityID = Convert.ToInt32(loRs["LinkFromEntityObjectID"]);
                this.moLinkFrom.EntityIDName = loRs["LinkFromEntityObjectIDName"]?.ToString() ?? "";
                this.moLinkFrom.EntityTypeCode = Convert.ToInt32(loRs["LinkFromEntityTypeCode"]);
                this.moLinkFrom.EntityTypeCodeName = loRs["LinkFromEntityTypeCodeName"]?.ToString() ?? "";
                this.moLinkFrom.MajorVersion = Convert.ToInt32(loRs["LinkFromMajorVersion"]);
                this.moLinkFrom.MinorVersion = Convert.ToInt32(loRs["LinkFromMinorVersion"]);

                // Marking Valid freezes both ends and turns Validate into a pass; the edit flags
                // are left as they were.
                this.meObjectStatus = ObjectStatus.Valid;
            }
            return;
        }


        /// <summary>
        /// Deletes the row by key inside a transaction that is always committed. Status becomes
        /// Deleted and the key 0 only when a row was affected, so RemoveEntityLink reports false
        /// when no row matched.
        /// </summary>
        void IPersistData.Delete()
        {
            CPassThroughQuery loObject = new CPassThroughQuery();

            loObject.SQL = "DELETE FROM tblEntityLink WHERE EntityLinkID = " + mlOID.ToString();

            moPersistCtx.BeginTrans();

            if (moPersistCtx.ExecuteNonQuery(loObject) > 0)
            {
                this.meObjectStatus = ObjectStatus.Deleted;
                this.mlOID = 0;
            }
            moPersistCtx.EndTrans(TransactionEnum.Commit);
            return;
        }

        /// <summary>
        /// Writes a new row. Validation runs inside the same transaction as the insert; a failed
        /// check rolls back and returns with the link still Unset. When pbValidate is false, both
        /// proxies must already be set, since they are dereferenced without a check.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            CAutoValueGenerator loAV = new CAutoValueGenerator();

            string lsNextID;
            DateTime ldDate;
            int liLinkToEntityTypeCode;
            int liLinkFromEntityTypeCode;
            CPassThroughQuery loObject;
            moPersistCtx.BeginTrans();
            try
            {
            if (!(pbValidate ? ((IPersistData)this).Validate() : true))
            {
                moPersistCtx.EndTrans(TransactionEnum.Rollback);
                return;
            }


            // Base type codes are stored next to the exact codes, so LinkedTo and LinkedFrom match
            // every type that shares a base.
            liLinkToEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(moLinkTo.EntityTypeCode);
            liLinkFromEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(moLinkFrom.EntityTypeCode);

            ldDate = modDateTime.UTCNow();
            // The key is drawn before the insert; if no row is affected, mlOID stays 0 and the
            // transaction still commits.
            lsNextID = loAV.GetNextID(moPersistCtx, 16);


            loObject = new CPassThroughQuery();

            loObject.SQL = " INSERT INTO tblEntityLink (";
            loObject.SQL += "EntityLinkID";
            loObject.SQL += ",LinkName";
            loObject.SQL += ",LinkToEntityTypeCode";
            loObject.SQL += ",LinkToEntityObjectID";
            loObject.SQL += ",LinkToEntityObjectIDName";
            loObject.SQL += ",LinkToBaseETC";
            loObject.SQL += ",LinkToMajorVersion";
            loObject.SQL += ",LinkToMinorVersion";
            loObject.SQL += ",ListOrder";
            loObject.SQL += ",LinkFromEntityTypeCode";
            loObject.SQL += ",LinkFromEntityObjectID";
            loObject.SQL += ",LinkFromEntityObjectIDName";
            loObject.SQL += ",LinkFromBaseETC";
            loObject.SQL += ",LinkFromMajorVersion";
            loObject.SQL += ",LinkFromMinorVersion";
            loObject.SQL += ",CreatedDate";
            loObject.SQL += ",ModifiedDate";
            loObject.SQL += ") VALUES (";
            loObject.SQL += lsNextID;
            // Text values go through the adaptor's DBStringW, while numbers are appended directly
            // as their decimal text.
            loObject.SQL += "," + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
            loObject.SQL += "," + moLinkTo.EntityTypeCode;			// Codes Enum.	To Entity Type Code
            loObject.SQL += "," + moLinkTo.EntityID;					// ID			To Entity ID
            loObject.SQL += "," + moPersistCtx.Adaptor().DBStringW(moLinkTo.EntityIDName, false, 255);			// User Friendly ID	To UserFriendly ID
            loObject.SQL += "," + liLinkToEntityTypeCode;			// Reporting Enum	To Reporting Type Code
            loObject.SQL += "," + moLinkTo.MajorVersion;
            loObject.SQL += "," + moLinkTo.MinorVersion;
            loObject.SQL += "," + mlListOrder;
            loObject.SQL += "," + moLinkFrom.EntityTypeCode;			// Codes Enum.	From Entity Type Code
            loObject.SQL += "," + moLinkFrom.EntityID;				// ID			From Entity ID
            loObject.SQL += "," + moPersistCtx.Adaptor().DBStringW(moLinkFrom.EntityIDName, false, 255);	// User Friendly ID	From UserFriendly ID
            loObject.SQL += "," + liLinkFromEntityTypeCode;			// Reporting Enum	From Reporting Type Code
            loObject.SQL += "," + moLinkFrom.MajorVersion;
            loObject.SQL += "," + moLinkFrom.MinorVersion;
            // CreatedDate and ModifiedDate get the same UTC time on insert.
            loObject.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ldDate);
            loObject.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ldDate);
            loObject.SQL += ")";

            if (moPersistCtx.ExecuteNonQuery(loObject) > 0)
            {
                // Example: lsNextID 42 gives OID 42, status Valid and cleared flags; from then on
                // SaveEntityLink routes saves to Update.
                this.mlOID = Convert.ToInt32(lsNextID);
                this.meObjectStatus = ObjectStatus.Valid;
                ((IPersistData)this).ResetDirty();
            }
            }
            catch
            {
                moPersistCtx.EndTrans(TransactionEnum.Rollback);
                throw;
            }

            moPersistCtx.EndTrans(TransactionEnum.Commit);
            return;
        }


        /// <summary>
        /// Rewrites only ModifiedDate, ListOrder and LinkName; the ends are never updated, which is
        /// why the setters refuse changes after a save. Validate always passes unless the link is
        /// still Unset. Flags are cleared only when the key matched a row, so an update that hits
        /// no row leaves the link dirty.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {

            DateTime ldDate;
            CPassThroughQuery loObject;

            moPersistCtx.BeginTrans();
            try
            {
            if (!(pbValidate ? ((IPersistData)this).Validate() : true))
            {
                moPersistCtx.EndTrans(TransactionEnum.Rollback);
                return;
            }
            ldDate = modDateTime.UTCNow();

            loObject = new CPassThroughQuery();

            loObject.SQL = " UPDATE tblEntityLink SET ";
            loObject.SQL += "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ldDate);
            loObject.SQL += ",ListOrder = " + mlListOrder;
            loObject.SQL += ",LinkName = " + moPersistCtx.Adaptor().DBStringW(msName, false, 255);
            loObject.SQL += " WHERE EntityLinkID = " + mlOID.ToString();

            if (moPersistCtx.ExecuteNonQuery(loObject) > 0)
            {
                ((IPersistData)this).ResetDirty();
            }
            }
            catch
            {
                moPersistCtx.EndTrans(TransactionEnum.Rollback);
                throw;
            }

            moPersistCtx.EndTrans(TransactionEnum.Commit);
            return;
        }


        /// <summary>
        /// Checks the target end first, then the source end: each must be set and must exist in the
        /// database. The first failure raises its own error code and returns false. The persist
        /// context is cast to IDB, so it must implement both interfaces.
        /// </summary>
        bool IPersistData.Validate()
        {
            // Only unsaved objects are validated.
            if (this.meObjectStatus != ObjectStatus.Unset)
                return (true);

            // Link To Entity is valid ?
            if (this.moLinkTo == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_LINKTO_ENTITY_NOTSET, "CEntityLink:IPersistData_Validate", new string[] { });
                return (false);
            }
            if (!moddmsHelper.CheckIfEntityExists((IDB)moPersistCtx, this.moLinkTo.EntityID.ToString(), this.moLinkTo.EntityTypeCode))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_LINKTO_ENTITY_DOES_NOT_EXIST, "CEntityLink:IPersistData_Validate", new string[] { });
                return (false);
            }

            // Link From Entity is valid ?
            if (this.moLinkFrom == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_LINKFROM_ENTITY_NOTSET, "CEntityLink:IPersistData_Validate", new string[] { });
                return false;
            }
            if (!moddmsHelper.CheckIfEntityExists((IDB)moPersistCtx, this.moLinkFrom.EntityID.ToString(), this.moLinkFrom.EntityTypeCode))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_LINKFROM_ENTITY_DOES_NOT_EXIST, "CEntityLink:IPersistData_Validate", new string[] { });
                return false;
            }

            return true;
        }

        #endregion

    }


}
