/*
 * Keeps the connection settings of one database in a keyed property bag, together with edit and
 * validation flags that every setter raises. IPersistData.Load fills the object either from a
 * location-file reader or from a tblDBList row, and then clears the dirty state. Insert and Update
 * first rebuild the relative location and then take one of two paths. With a location-file writer
 * as context they only hand the object to the writer. Otherwise they mount the target database,
 * write a tblDBList row and record registry values inside that database. Validate is optional
 * before saving and checks required fields, the connection, duplicates and master-catalogue
 * ownership.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Connection settings are held in moProperties under the KEY_ constants, while identity, audit
    /// and ownership data sit in plain fields. Most setters OR bits into meEditFlag and
    /// meValidateFlag, and Insert, Update, Validate and the ConnectionString getter branch on those
    /// bits.
    /// </summary>
    public class CDBConnector : IPersistData, IEntity, IDBConnector
    {
        const string KEY_DBNAME = "DBNAME";
        const string KEY_PASSWORD = "PASSWORD";
        const string KEY_USERNAME = "USERNAME";
        const string KEY_RELATIVEDBLOCATION = "RELATIVEDBLOCATION";
        const string KEY_DBLOCATION = "DBLOCATION";
        const string KEY_DBTYPEMASK = "DBTYPEMASK";
        const string KEY_NETWORKPROTOCOLMASK = "NETWORKTYPEMASK";
        const string KEY_PORT = "PORT";
        const string KEY_AUTHENTICATIONMODE = "AUTHENTICATIONMODE";
        const string KEY_INTERACTIVELOGIN = "INTERACTIVELOGIN";
        const string KEY_ISASSOCIATED = "ISASSOCIATED";

        /// <summary>
        /// Set from outside through IPersistData.PersistContext. Insert, Update, Delete, Validate
        /// and SetRelativePath branch on whether it is a CLocationDXSWriter; every other context is
        /// cast to CMasterDB, and a context of any other type makes that cast throw.
        /// </summary>
        IPersistContext moPersistCtx;
        ObjectStatus meObjectStatus;
        /// <summary>
        /// Bit set of pending changes. Update reads efDBContextChanged and efDBAttributeChanged,
        /// IsDirty reads efIsDirty, and ResetDirty clears all bits at once.
        /// </summary>
        DBListEditFlags meEditFlag;
        /// <summary>
        /// Validate does its checks only when vcValidateDB is set. The name, credential, location,
        /// type, port, protocol, login, association and authentication setters set that bit, and so
        /// do ResetUserName and ResetPassword.
        /// </summary>
        DBListValidationCheck meValidateFlag;

        /// <summary>
        /// Stays 0 until a row is loaded or inserted. A load from the location file or an insert
        /// through a location-file writer sets it to -4017 ((-1) * 4017).
        /// </summary>
        int mlOID = 0;
        int mlDBAttributeMask = 0;
        CSecurityObjectProxy moCreator;
        CSecurityObjectProxy moModifiedBy;
        CSecurityObjectProxy moOwner;
        CSecurityObjectProxy moOwningGroup;
        CEntityProxy moSecurityLabel;
        DateTime mtCreatedDate = DateTime.FromOADate(0);
        DateTime mtModifiedDate = DateTime.FromOADate(0);
        bool mbOnHold = false;

        string msObjectSpaceID = string.Empty;

        string msDisplayName = string.Empty;
        string msDescription = string.Empty;
        string msDBGUID = string.Empty;
        string msDBVersion = string.Empty;
        /// <summary>
        /// Cached result of the ConnectionString getter. ResetDirty clears it, so the next read
        /// builds it again.
        /// </summary>
        string msConnectionStr = string.Empty;

        /// <summary>
        /// Direct handles to the bag's username and password entries. IsUserNameSet, IsPasswordSet,
        /// ResetUserName and ResetPassword work through them without a key lookup.
        /// </summary>
        CProperty moUserNameProp;
        CProperty moPasswordProp;
        CPropertyBag moProperties;


        /// <summary>
        /// Single-bit flags meant to be combined with |. For example, setting DBLocation yields
        /// efIsDirty | efDBContextChanged | efDBLocationChanged = 1 + 4 + 16 = 21.
        /// </summary>
        enum DBListEditFlags
        {
            efNoChange = 0,
            efIsDirty = (1 << 0),
            efOwnerChanged = (1 << 1),
            efDBContextChanged = (1 << 2),
            efDBAttributeChanged = (1 << 3),
            efDBLocationChanged = (1 << 4)
        }

        enum DBListValidationCheck
        {
            vcNotSet = 0,
            vcValidateDB = (1 << 0)
        }


        /// <summary>
        /// Creator and owner must exist before InitVariables runs, because InitVariables writes
        /// their ID and PrincipalType. OwningGroup, ModifiedBy and SecurityLabel stay null until a
        /// load or an insert fills them.
        /// </summary>
        public CDBConnector()
        {
            moProperties = new CPropertyBag();

            moCreator = new CSecurityObjectProxy();
            moCreator.ID = 1; // DMS_ADMINISTRATOR_USER_ID
            moCreator.PrincipalType = SecurityPrincipalTypeEnum.User;

            moOwner = new CSecurityObjectProxy();
            moOwner.ID = 1; // DMS_ADMINISTRATOR_USER_ID
            moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;

            InitVariables();
        }


        /// <summary>
        /// Writes a default for every key so that the typed getters always find a parseable value.
        /// A fresh connector therefore reports Port "0", InteractiveLogin false and IsAssociated
        /// false. LoadFromLocationDXS also calls this to clear values left from earlier use.
        /// </summary>
        private void InitVariables()
        {
            moProperties.SetValue(KEY_DBNAME, "", PropertyBagValueTypesEnum.clsPBString);
            moProperties.SetValue(KEY_PASSWORD, "", PropertyBagValueTypesEnum.clsPBEncryptedString);
            moProperties.SetValue(KEY_USERNAME, "", PropertyBagValueTypesEnum.clsPBString);
            moProperties.SetValue(KEY_DBLOCATION, "", PropertyBagValueTypesEnum.clsPBString);
            moProperties.SetValue(KEY_DBTYPEMASK, (-1).ToString(), PropertyBagValueTypesEnum.clsPBString);
            moProperties.SetValue(KEY_NETWORKPROTOCOLMASK, (0).ToString(), PropertyBagValueTypesEnum.clsPBString);
            moProperties.SetValue(KEY_PORT, "0", PropertyBagValueTypesEnum.clsPBString);
            moProperties.SetValue(KEY_AUTHENTICATIONMODE, (2).ToString(), PropertyBagValueTypesEnum.clsPBString);
            moProperties.SetValue(KEY_INTERACTIVELOGIN, "0", PropertyBagValueTypesEnum.clsPBString);
            moProperties.SetValue(KEY_ISASSOCIATED, "0", PropertyBagValueTypesEnum.clsPBString);
            moProperties.SetValue(KEY_RELATIVEDBLOCATION, "", PropertyBagValueTypesEnum.clsPBString);

            // The handles are read after the SetValue calls above, so they refer to the entries
            // those calls just wrote. Marking both as null makes an unset username or password
            // distinguishable from an empty one.
            moUserNameProp = moProperties.Item(KEY_USERNAME);
            moPasswordProp = moProperties.Item(KEY_PASSWORD);

            moUserNameProp.IsNullValue = true;
            moPasswordProp.IsNullValue = true;

            if (moCreator == null)
                moCreator = new CSecurityObjectProxy();
            if (moOwner == null)
                moOwner = new CSecurityObjectProxy();

            moCreator.ID = 1; // DMS_ADMINISTRATOR_USER_ID
            moCreator.PrincipalType = SecurityPrincipalTypeEnum.User;

            moOwner.ID = 1; // DMS_ADMINISTRATOR_USER_ID
            moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;

            msConnectionStr = string.Empty;
            msDescription = string.Empty;
            msDBGUID = string.Empty;

            mlOID = 0;
            mlDBAttributeMask = 0;
            mbOnHold = false;
        }

        #region IEntity, IPersistData Interface implementation

        string dmsHelper.IPersistData.ID
        {
            get
            {
                return mlOID.ToString();
            }
        }

        /// <summary>
        /// Follows the boolean convention where true is -1. Any set efIsDirty bit gives -1; for
        /// example, meEditFlag = 5 (dirty plus context changed) gives -1, and 0 gives 0.
        /// </summary>
        int dmsHelper.IPersistData.IsDirty
        {
            get
            {
                int lbDirty = 0;

                if ((meEditFlag & DBListEditFlags.efIsDirty) == DBListEditFlags.efIsDirty)
                    lbDirty = -1;
                else
                    lbDirty = 0;

                return lbDirty;
            }
        }

        IPersistContext dmsHelper.IPersistData.PersistContext
        {
            get { return moPersistCtx; }
            set { moPersistCtx = value; }
        }

        int IEntity.EntityID
        {
            get
            {
                return mlOID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return msDisplayName;
            }
        }

        /// <summary>
        /// The same type code 35 is used by Delete when it removes label entries and by Insert when
        /// it asks CAutoValueGenerator for the next ID.
        /// </summary>
        int IEntity.EntityTypeCode
        {
            get
            {
                return 35;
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
                return 0; // not applicable for Persist Data Type.
            }
        }

        int IEntity.MinorVersion
        {
            get
            {
                return 0;  // not applicable for Persist Data Type.
            }
        }

        /// <summary>
        /// Object status
        /// </summary>
        /// <remarks></remarks>
        ObjectStatus IPersistData.Status
        {
            get
            {
                return meObjectStatus;
            }
        }

        /// <summary>
        /// Clears every edit bit and the cached connection string. Update therefore calls it only
        /// after it has finished checking efDBContextChanged and efDBAttributeChanged.
        /// </summary>
        void IPersistData.ResetDirty()
        {
            meEditFlag = DBListEditFlags.efNoChange; // 0
            msConnectionStr = string.Empty;
        }

        /// <summary>
        /// Picks the source by the runtime type of the argument. The put-on-hold and release types
        /// only flip mbOnHold and the status in memory; they write nothing. An argument of any
        /// other type is ignored without error.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLocationDXSReader)
            {
                LoadFromLocationDXS((CLocationDXSReader)poArgument);
            }
            else if (poArgument is CLoadFromDataset)
            {
                LoadFromDataset((CLoadFromDataset)poArgument);
            }
            else if (poArgument is CLoadPutOnHoldArgs)
            {
                mbOnHold = true;
                meObjectStatus = ObjectStatus.OnHold;
            }
            else if (poArgument is CLoadReleaseOnHoldArgs)
            {
                mbOnHold = false;
                meObjectStatus = ObjectStatus.Active;
            }
        }

        /// <summary>
        /// When the context is a location-file writer, this returns at once and nothing is removed.
        /// </summary>
        void IPersistData.Delete()
        {
            if (moPersistCtx is CLocationDXSWriter)
            {
                return;
            }

            CPassThroughQuery moPassThroughQuery = new CPassThroughQuery();
            moPassThroughQuery.SQL = "DELETE FROM tblDBList WHERE DBListID = " + mlOID;

            // The label, role-link, privilege and secure-entity rows are removed only when the
            // tblDBList delete reports at least one affected row. If it reports none, nothing else
            // is touched and the status is not changed.
            if (moPersistCtx.ExecuteNonQuery(moPassThroughQuery) > 0)
            {
                moPassThroughQuery.SQL = " DELETE FROM tblExtLabelAce WHERE EntityObjectID = " + mlOID + " AND BaseEntityTypeCode = " + 35;
                moPersistCtx.ExecuteNonQuery(moPassThroughQuery);

                // The role links must go first. Both this statement and the next find their rows
                // through tblSecureEntity by DBGUID, so deleting tblSecureEntity earlier would
                // leave those subqueries matching nothing.
                moPassThroughQuery.SQL = " DELETE FROM tblRolePrivilegeLink " +
                                          "WHERE PrivilegeID IN (SELECT PrivilegeID FROM tblPrivileges " +
                                                                "INNER JOIN tblSecureEntity ON (tblPrivileges.SecureEntityID = tblSecureEntity.SecureEntityID " +
                                                                                                "AND tblSecureEntity.DBGUID = " + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 255) + "))";
                moPersistCtx.ExecuteNonQuery(moPassThroughQuery);

                moPassThroughQuery.SQL = " DELETE FROM tblPrivileges WHERE SecureEntityID IN (SELECT SecureEntityID FROM tblSecureEntity WHERE tblSecureEntity.DBGUID = " + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 255) + ")";
                moPersistCtx.ExecuteNonQuery(moPassThroughQuery);

                moPassThroughQuery.SQL = " DELETE FROM tblSecureEntity WHERE tblSecureEntity.DBGUID = " + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 255);
                moPersistCtx.ExecuteNonQuery(moPassThroughQuery);

                meObjectStatus = ObjectStatus.Deleted;
            }
        }

        /// <summary>
        /// With pbValidate true, a failed Validate returns before anything is written. Otherwise
        /// one of two paths runs. For a location-file writer the object is saved to the file and
        /// given ID -4017. For a master catalogue the target is mounted, a new tblDBList row is
        /// inserted, the target's registry values are written, and the target is unmounted.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            if (pbValidate == true)
            {
                if (Validate() == false)
                {
                    return;
                }
            }

            DateTime ldModificationDate = DateTime.FromOADate(0);

            //Make sure the relative path is set correctly (in case the attributes are
            //set before the locations are set and the modified flag is removed).
            SetRelativePath();

            //Save the database to the location.dxs file if the connector is being persisted in a location.dxs
            if (moPersistCtx is CLocationDXSWriter)
            {
                ((CLocationDXSWriter)moPersistCtx).Save(this);
                // Same fixed ID that LoadFromLocationDXS assigns, so objects saved to and read
                // from the location file agree.
                mlOID = (-1) * Int32.Parse("4017");
                meObjectStatus = ObjectStatus.Active;
                ((IPersistData)this).ResetDirty();
                return;
            }

            // The target database is mounted through this connector so that its own registry can
            // be read here and written after the insert.
            CUnregisteredDB moDb = new CUnregisteredDB();
            moDb.Mount(this);

            CRegistry moRegistry = new CRegistry();
            // Reuses the GUID already stored in the target's registry. When none is stored, a new
            // GUID with its hyphens removed is used instead.
            msDBGUID = moRegistry.GetDBRegistryValueForKey(moDb, DBRegKeysEnum.dbrkDBGuid, 0, modGeneral.GetGUID().Replace("-", ""));
            string lsSynchronizeWithMasterDB = moRegistry.GetDBRegistryValueForKey(moDb, DBRegKeysEnum.dbrkSynchronizeWithMasterDB, 0, "-1");
            // Accepts "True"/"False" or a number. The default "-1" fails bool.TryParse, goes
            // through int.Parse to -1, and Convert.ToBoolean(-1) gives true.
            bool blSynchronizeWithMasterDB = bool.TryParse(lsSynchronizeWithMasterDB, out blSynchronizeWithMasterDB) ? blSynchronizeWithMasterDB : Convert.ToBoolean(int.Parse(lsSynchronizeWithMasterDB));

            if (blSynchronizeWithMasterDB == true)
            {
                // When synchronising, the value that Compact returns becomes LastSynchronizedOn.
                // Otherwise the current UTC time is used.
                ldModificationDate = moDb.Compact((CMasterDB)moPersistCtx);
            }
            else
            {
                ldModificationDate = modDateTime.UTCNow();
            }

            CPassThroughQuery moPassThroughQuery = new CPassThroughQuery();
            CAutoValueGenerator moIdGen = new CAutoValueGenerator();
            // The ID is reserved before the INSERT is built. mlOID takes this value only if the
            // INSERT reports an affected row.
            string lsNewOID = moIdGen.GetNextID(moPersistCtx, 35);
            var currentTime = modDateTime.UTCNow();

            // Values are appended by position after this point, so each value must stay in the
            // same order as this column list. Adding a column means adding its value at the
            // matching place.
            moPassThroughQuery.SQL = " INSERT INTO tblDBList "
             + "(DBListID,DisplayName,DBName,DBLocation, DBType,ConnectionType,DBUserName, DBPassword,DBServerPort,Description,CreatorID,OwnerID,OwningGroupID,PromptForPassword,DBGuid,AuthenticationMode,DBVersion,SecurityLabelID,SynchronizeWithMasterDB,LastSynchronizedOn,CreatedDate,ModifiedDate,ModifiedByUserID,DBAttributeMask,IsAssociated,OnHold) "
             + "VALUES (" + lsNewOID
             + "," + moPersistCtx.Adaptor().DBStringW(msDisplayName, false, 255)
             + "," + moPersistCtx.Adaptor().DBStringW(DBName, false, 255)
             + "," + moPersistCtx.Adaptor().DBStringW(RelativeDBLocation, false, 255)
             + "," + ((int)DBType).ToString()
             + "," + ((int)NetworkProtocol).ToString();

            // With interactive login on, both credential columns are written as NULL whatever is
            // held in memory. The password is always stored in the encrypted form produced by
            // EncryptDocumentPassword.
            if (InteractiveLogin == false)
            {
                if (IsUserNameSet == true)
                {
                    moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(UserName, false, 255);
                }
                else
                {
                    moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + "NULL";
                }

                if (IsPasswordSet == true)
                {
                    moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(modEncryptDecryptDocument.EncryptDocumentPassword(Password), false, 255);
                }
                else
                {
                    moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + "NULL";
                }
            }
            else
            {
                moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + "NULL" + "," + "NULL";
            }

            // A fresh connector holds Port "0", whose length is 1, so "0" is written. Only an
            // empty port after trimming becomes NULL.
            if (Port.Length != 0)
            {
                moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(Port, false, 255);
            }
            else
            {
                moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + "NULL";
            }

            if (msDescription.Length != 0)
            {
                moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255);
            }
            else
            {
                moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + "NULL";
            }

            moPassThroughQuery.SQL = moPassThroughQuery.SQL
            + "," + moPersistCtx.UserAuditID.ToString()
            + "," + moPersistCtx.UserID.ToString()
            + "," + moPersistCtx.PrimaryGroupID.ToString()
            + "," + moPersistCtx.Adaptor().DBBool(InteractiveLogin)
            + "," + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 255)
            + "," + ((int)AuthenticationMode).ToString();

            // SecurityLabelID is always inserted as NULL. DBVersion comes from the mounted
            // database, not from msDBVersion.
            moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + moDb.DBVersion + "," + "NULL" + "," + moPersistCtx.Adaptor().DBBool(blSynchronizeWithMasterDB) + "," + moPersistCtx.Adaptor().DBDateTime(ldModificationDate);

            moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(currentTime);
            moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(currentTime);
            moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + (moPersistCtx.UserAuditID);
            moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + mlDBAttributeMask;
            moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBBool(IsAssociated);
            moPassThroughQuery.SQL = moPassThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBBool(mbOnHold);

            moPassThroughQuery.SQL = moPassThroughQuery.SQL + ")";

            // Registry values and the owner, creator and group proxies are updated only when the
            // row was inserted. The unmount, status change and ResetDirty below run in either
            // case.
            if (moPersistCtx.ExecuteNonQuery(moPassThroughQuery) > 0)
            {
                mlOID = Convert.ToInt32(lsNewOID);

                // Each value is written into the mounted target database through its
                // IPersistContext interface. The target then records its own GUID, the master's
                // GUID, the sync flag as -1 or 0, the last sync date and the attribute mask.
                moRegistry = new CRegistry();
                IPersistContext ctx;
                var mPersist = (CMasterDB)moPersistCtx;
                ctx = moDb;
                moRegistry.SetDBRegistryValueForKey(ctx, DBRegKeysEnum.dbrkDBGuid, msDBGUID, 0);
                moDb = (CUnregisteredDB)ctx;

                ctx = moDb;
                moRegistry.SetDBRegistryValueForKey(ctx, DBRegKeysEnum.dbrkMasterDBGuid, mPersist.DBGUID, 0);
                moDb = (CUnregisteredDB)ctx;

                ctx = moDb;
                moRegistry.SetDBRegistryValueForKey(ctx, DBRegKeysEnum.dbrkSynchronizeWithMasterDB, (blSynchronizeWithMasterDB ? -1 : 0).ToString(), 0);
                moDb = (CUnregisteredDB)ctx;

                ctx = moDb;
                moRegistry.SetDBRegistryValueForKey(ctx, DBRegKeysEnum.dbrkLastSynchronizedOn, modGeneral.EncodeDate(ldModificationDate), 0);
                moDb = (CUnregisteredDB)ctx;

                ctx = moDb;
                moRegistry.SetDBRegistryValueForKey(ctx, DBRegKeysEnum.dbrkDBAttributeMask, mlDBAttributeMask.ToString(), 0);
                moDb = (CUnregisteredDB)ctx;

                // New proxies replace the constructor defaults. Owner and creator take the session
                // user, and the owning group takes the session's primary group.
                moCreator = new CSecurityObjectProxy();
                moCreator.ID = moPersistCtx.UserID;
                moCreator.Name = moPersistCtx.UserName;
                moCreator.PrincipalType = SecurityPrincipalTypeEnum.User;

                moOwner = new CSecurityObjectProxy();
                moOwner.ID = moPersistCtx.UserID;
                moOwner.Name = moPersistCtx.UserName;
                moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;

                moOwningGroup = new CSecurityObjectProxy();
                moOwningGroup.ID = moPersistCtx.PrimaryGroupID;
                moOwningGroup.Name = moPersistCtx.PrimaryGroupName;
                moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;

                mtCreatedDate = currentTime;
                mtModifiedDate = currentTime;
            }


            moDb.Unmount();

            meObjectStatus = ObjectStatus.Active;
            ((IPersistData)this).ResetDirty();
        }

        /// <summary>
        /// DisplayName, Description, IsAssociated, DBAttributeMask and the modifier are always
        /// written. The connection columns are written only when a context setter raised
        /// efDBContextChanged. The attribute mask is copied into the target's registry only when
        /// efDBAttributeChanged is set. A location-file writer context skips the database entirely.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            if (pbValidate == true)
            {
                if (Validate() == false)
                {
                    return;
                }
            }

            //Make sure the relative path is set correctly (in case the attributes are
            //set before the locations are set and the modified flag is removed).
            SetRelativePath();

            //Save the database to the location.dxs file if the connector is being persisted in a location.dxs
            if (moPersistCtx is CLocationDXSWriter)
            {
                ((CLocationDXSWriter)moPersistCtx).Save(this);
                return;
            }

            // The target is mounted before the SQL is built, because the DBGuid column takes the
            // GUID read from the mounted database rather than msDBGUID.
            CUnregisteredDB mDb = new CUnregisteredDB();
            mDb.Mount(this);
            CPassThroughQuery moPassThroughQuery = new CPassThroughQuery();
            var mtModified = modDateTime.UTCNow();

            moPassThroughQuery.SQL = " UPDATE tblDBList SET " +
                                         " ModifiedByUserID = " + moPersistCtx.UserAuditID.ToString() +
                                        " ,ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(mtModified) +
                                        " ,DisplayName = " + moPersistCtx.Adaptor().DBStringW(msDisplayName, false, 255) +
                                        " ,Description = " + moPersistCtx.Adaptor().DBStringW(msDescription, false, 255) +
                                        " ,IsAssociated = " + moPersistCtx.Adaptor().DBBool(IsAssociated) +
                                        " ,DBAttributeMask = " + mlDBAttributeMask.ToString();


            if ((meEditFlag & DBListEditFlags.efDBContextChanged) == DBListEditFlags.efDBContextChanged)
            {
                moPassThroughQuery.SQL = moPassThroughQuery.SQL +
                ",DBName = " + moPersistCtx.Adaptor().DBStringW(DBName, false, 255) +
                ",DBLocation = " + moPersistCtx.Adaptor().DBStringW(RelativeDBLocation, false, 255) +
                ",DBType = " + ((int)DBType).ToString() +
                ",ConnectionType = " + ((int)NetworkProtocol).ToString() +
                ",PromptForPassword = " + moPersistCtx.Adaptor().DBBool(InteractiveLogin) +
                ",DBGuid =  " + moPersistCtx.Adaptor().DBStringW(mDb.DBGUID, false, 255) +
                ",AuthenticationMode = " + ((int)AuthenticationMode).ToString();


                if (InteractiveLogin == false)
                {
                    if (IsUserNameSet == true)
                    {
                        moPassThroughQuery.SQL = moPassThroughQuery.SQL + ",DBUserName = " + moPersistCtx.Adaptor().DBStringW(UserName, false, 255);
                    }
                    else
                    {
                        moPassThroughQuery.SQL = moPassThroughQuery.SQL + ",DBUserName = NULL";
                    }

                    if (IsPasswordSet == true)
                    {
                        moPassThroughQuery.SQL = moPassThroughQuery.SQL + ",DBPassword = " + moPersistCtx.Adaptor().DBStringW(modEncryptDecryptDocument.EncryptDocumentPassword(Password), false, 255);
                    }
                    else
                    {
                        moPassThroughQuery.SQL = moPassThroughQuery.SQL + ",DBPassword = NULL";
                    }

                }
                else
                {
                    moPassThroughQuery.SQL = moPassThroughQuery.SQL + ",DBUserName = NULL,DBPassword = NULL";
                }

                if (Port.Length > 0)
                {
                    moPassThroughQuery.SQL = moPassThroughQuery.SQL + ",DBServerPort = " + moPersistCtx.Adaptor().DBStringW(Port, false, 255);
                }
                else
                {
                    moPassThroughQuery.SQL = moPassThroughQuery.SQL + ",DBServerPort = NULL";
                }
            }


            moPassThroughQuery.SQL = moPassThroughQuery.SQL + " WHERE DBListID = " + mlOID;

            moPersistCtx.ExecuteNonQuery(moPassThroughQuery);

            // This is checked before ResetDirty, since ResetDirty clears the bit.
            if ((meEditFlag & DBListEditFlags.efDBAttributeChanged) == DBListEditFlags.efDBAttributeChanged)
            {
                CRegistry moRegistry = new CRegistry();
                IPersistContext ctx = mDb;
                moRegistry.SetDBRegistryValueForKey(ctx, DBRegKeysEnum.dbrkDBAttributeMask, mlDBAttributeMask.ToString(), 0);
                mDb = (CUnregisteredDB)ctx;
            }

            ((IPersistData)this).ResetDirty();
            // The modified date is kept in memory after ResetDirty; the UPDATE above already wrote
            // the same value.
            mtModifiedDate = mtModified;

            mDb.Unmount();
        }

        #endregion

        #region Public Methods and Properties

        public int OID
        {
            get
            {
                return mlOID;
            }
        }

        public bool OnHold
        {
            get
            {
                return mbOnHold;
            }
        }

        /// <summary>
        /// Database attribute mask.
        /// </summary>
        /// <remarks></remarks>
        public int DBAttributeMask
        {
            get
            {
                return mlDBAttributeMask;
            }
        }

        /// <summary>
        /// Write-only. ORs the given bits into the mask; for example, a mask of 0b0001 with value
        /// 0b0100 becomes 0b0101. Setting a bit that is already set leaves the mask unchanged but
        /// still marks it changed.
        /// </summary>
        public DBAttributeMaskEnum SetDBAttributeBit
        {
            set
            {
                mlDBAttributeMask = mlDBAttributeMask | (int)value;

                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBAttributeChanged;
            }
        }

        /// <summary>
        /// Reset the database attribute bit
        /// </summary>
        /// <remarks></remarks>
        public DBAttributeMaskEnum ResetDBAttributeBit
        {
            set
            {
                // Masking first means XOR only flips bits that are already on. For example, mask
                // 0b1011 with value 0b0010 gives 0b0010, which XOR turns into 0b1001. A value of
                // 0b0100 gives 0, and the mask stays unchanged.
                int liBitValue = mlDBAttributeMask & (int)value;
                mlDBAttributeMask = mlDBAttributeMask ^ liBitValue; // ^ = XOR operator.

                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBAttributeChanged;
            }
        }

        /// <summary>
        /// Stored trimmed. A null value makes Trim throw.
        /// </summary>
        public string DBName
        {
            set
            {
                moProperties.SetValue(KEY_DBNAME, value.Trim(), PropertyBagValueTypesEnum.clsPBString);
                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
                meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
            }
            get
            {
                return moProperties.GetValue(KEY_DBNAME); // this will work, because KEY_DBNAME is constant!!
            }
        }

        public string UserName
        {
            get
            {
                // Leading and trailing NUL characters are removed both on read and on write, so
                // NUL padding from the source never reaches the connection string or the database.
                return (moProperties.GetValue(KEY_USERNAME)).Trim('\0');
            }
            set
            {
                moProperties.SetValue(KEY_USERNAME, value.Trim('\0'), PropertyBagValueTypesEnum.clsPBString);
                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
                meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
            }
        }

        public string Password
        {
            get
            {
                return (moProperties.GetValue(KEY_PASSWORD)).Trim('\0');
            }
            set
            {
                // Kept in the bag as an encrypted-string entry. Insert and Update encrypt it
                // separately with EncryptDocumentPassword before writing it.
                moProperties.SetValue(KEY_PASSWORD, value.Trim('\0'), PropertyBagValueTypesEnum.clsPBEncryptedString);
                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
                meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
            }
        }

        /// <summary>
        /// Set if password was specified.
        /// </summary>
        /// <value>true,false</value>
        /// <remarks></remarks>
        public bool IsPasswordSet
        {
            get
            {
                return moPasswordProp.IsValueSet;
            }
        }

        /// <summary>
        /// Set if UserName was specified.
        /// </summary>
        /// <value>true,false</value>
        /// <remarks></remarks>
        public bool IsUserNameSet
        {
            get
            {
                return moUserNameProp.IsValueSet;
            }
        }

        public string RelativeDBLocation
        {
            get
            {
                return moProperties.GetValue(KEY_RELATIVEDBLOCATION);
            }
        }

        /// <summary>
        /// The setter also overwrites RELATIVEDBLOCATION with the same value. Code that wants a
        /// separate relative path must set that key after assigning DBLocation, as both load
        /// methods do, or call SetRelativePath.
        /// </summary>
        public string DBLocation
        {
            get
            {
                return moProperties.GetValue(KEY_DBLOCATION);
            }
            set
            {
                moProperties.SetValue(KEY_DBLOCATION, value, PropertyBagValueTypesEnum.clsPBString);
                moProperties.SetValue(KEY_RELATIVEDBLOCATION, value, PropertyBagValueTypesEnum.clsPBString);

                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged | DBListEditFlags.efDBLocationChanged;
                meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
            }
        }

        public DBTypeEnum DBType
        {
            get
            {
                DBTypeEnum enumRet = DBTypeEnum.dbUnknown;

                string result = moProperties.GetValue(KEY_DBTYPEMASK);

                double nOut = 0;

                // Any text that does not parse as a number, such as an empty string, gives
                // dbUnknown. Validate rejects dbUnknown with error 8300. A numeric string such as
                // "3" is cast directly to the enum.
                if (double.TryParse(result, NumberStyles.Number, CultureInfo.CurrentCulture.NumberFormat, out nOut))
                {
                    enumRet = (DBTypeEnum)Convert.ToInt32(moProperties.GetValue(KEY_DBTYPEMASK));
                }
                else
                {
                    enumRet = DBTypeEnum.dbUnknown;
                }

                return enumRet;
            }
            set
            {
                moProperties.SetValue(KEY_DBTYPEMASK, ((int)value).ToString(), PropertyBagValueTypesEnum.clsPBString);
                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
                meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
            }
        }

        public NetworkProtocolEnum NetworkProtocol
        {
            get
            {
                return (NetworkProtocolEnum)Convert.ToInt32(moProperties.GetValue(KEY_NETWORKPROTOCOLMASK));
            }
            set
            {
                moProperties.SetValue(KEY_NETWORKPROTOCOLMASK, ((int)value).ToString(), PropertyBagValueTypesEnum.clsPBString);
                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
                meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
            }
        }

        public string Port
        {
            get
            {
                return moProperties.GetValue(KEY_PORT);
            }
            set
            {
                moProperties.SetValue(KEY_PORT, value.Trim(), PropertyBagValueTypesEnum.clsPBString);
                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
                meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
            }
        }

        /// <summary>
        /// Only the exact text "1" reads as true. "0", "-1", "true" and empty text all read as
        /// false, and the setter writes only "0" or "1".
        /// </summary>
        public bool InteractiveLogin
        {
            get
            {
                string lsValue;
                bool lbBoolValue = false;

                lsValue = moProperties.GetValue(KEY_INTERACTIVELOGIN).Trim();

                if (lsValue.Length == 0)
                    return false;

                if (lsValue == "1")
                    return true;
                else
                    return lbBoolValue;
            }
            set
            {
                if (value == false)
                {
                    moProperties.SetValue(KEY_INTERACTIVELOGIN, "0", PropertyBagValueTypesEnum.clsPBString);
                }
                else
                {
                    moProperties.SetValue(KEY_INTERACTIVELOGIN, "1", PropertyBagValueTypesEnum.clsPBString);
                }
                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
                meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
            }
        }

        /// <summary>
        /// Written as "-1" or "0". On reading, "True" or "False" are parsed as booleans; otherwise
        /// Int32.Parse is used and any non-zero number means true, so "-1" gives true and "0" gives
        /// false.
        /// </summary>
        public bool IsAssociated
        {
            get
            {
                Boolean lb = false;
                var s = moProperties.GetValue(KEY_ISASSOCIATED);
                if (!Boolean.TryParse(s, out lb))
                    return Convert.ToBoolean(Int32.Parse(s));
                else
                    return lb;
            }
            set
            {
                moProperties.SetValue(KEY_ISASSOCIATED, (value == true ? -1 : 0).ToString(), PropertyBagValueTypesEnum.clsPBString);
                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
                meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
            }
        }

        public DBAuthenticationModeEnum AuthenticationMode
        {
            get
            {
                // Int32.Parse throws if the stored text is not an integer; the default written by
                // InitVariables is "2".
                return (DBAuthenticationModeEnum)Int32.Parse(moProperties.GetValue(KEY_AUTHENTICATIONMODE));
            }
            set
            {
                moProperties.SetValue(KEY_AUTHENTICATIONMODE, ((int)value).ToString(), PropertyBagValueTypesEnum.clsPBString);

                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
                meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
            }
        }

        public string DisplayName
        {
            set
            {
                msDisplayName = value.Trim();

                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty;
            }
            get
            {
                return msDisplayName;
            }
        }

        public string Description
        {
            set
            {
                // A null value becomes an empty string. Insert writes an empty description as
                // NULL, but Update writes it as an empty string.
                msDescription = value == null ? string.Empty : value.Trim();

                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty;
            }
            get
            {
                return msDescription;
            }
        }

        public string DBGUID
        {
            get
            {
                return msDBGUID;
            }
        }

        public CSecurityObjectProxy Creator
        {
            get
            {
                return moCreator;
            }
        }

        public CSecurityObjectProxy ModifiedBy
        {
            get
            {
                return moModifiedBy;
            }
        }

        public CSecurityObjectProxy Owner
        {
            get
            {
                return moOwner;
            }
            set
            {
                moOwner = value;

                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efOwnerChanged;
            }
        }

        public CSecurityObjectProxy OwningGroup
        {
            get
            {
                return moOwningGroup;
            }
        }

        public CEntityProxy SecurityLabel
        {
            get
            {
                return moSecurityLabel;
            }
        }

        public string DBVersion
        {
            get
            {
                return msDBVersion;
            }
            set
            {
                msDBVersion = value;
                meEditFlag = meEditFlag | DBListEditFlags.efIsDirty;
            }
        }


        /// <summary>
        /// Rebuilt whenever the cache is empty or efIsDirty is set, so reads after any setter get a
        /// fresh string until ResetDirty. The builder is chosen by DBType.
        /// </summary>
        string IDBConnector.ConnectionString
        {
            get
            {
                IConnectionStringAdaptor moCStrAdaptor = null;

                if (string.IsNullOrEmpty(msConnectionStr) || ((IPersistData)this).IsDirty == -1)
                {
                    CAdaptorFactory moAdaptorFactory = new CAdaptorFactory();

                    moCStrAdaptor = moAdaptorFactory.GetConnectionStringAdaptor(DBType);

                    msConnectionStr = moCStrAdaptor.GetConnectionString(this);

                }
                return msConnectionStr;
            }
        }

        CSecurityObjectProxy IDBConnector.Creator
        {
            get { return Creator; }
        }

        int IDBConnector.DBID
        {
            get { return OID; }
        }

        /// <summary>
        /// Unlike Description, this setter stores the value as given, without trimming or null
        /// handling, and raises no edit flag.
        /// </summary>
        string IDBConnector.DBDescription
        {
            get { return msDescription; }
            set { msDescription = value; }
        }

        string IDBConnector.DBName
        {
            get { return DBName; }
        }

        DBTypeEnum IDBConnector.DBType
        {
            get { return DBType; }
            set { DBType = value; }
        }

        string IDBConnector.DBVersion
        {
            get { return DBVersion; }
        }

        string IDBConnector.DisplayName
        {
            get { return DisplayName; }
            set { DisplayName = value; }
        }

        string IDBConnector.GUID
        {
            get { return DBGUID; }
        }

        bool IDBConnector.InteractiveLogin
        {
            get { return InteractiveLogin; }
            set { InteractiveLogin = value; }
        }

        CSecurityObjectProxy IDBConnector.Owner
        {
            get { return Owner; }
            set { Owner = value; }
        }

        CSecurityObjectProxy IDBConnector.OwningGroup
        {
            get { return OwningGroup; }
        }

        CPropertyBag IDBConnector.Properties
        {
            get { return moProperties; }
        }

        /// <summary>
        /// Attempt a database connection.
        /// </summary>
        /// <returns></returns>
        bool IDBConnector.TestConnection()
        {
            // The provider factory is chosen by DBType, and a connection is opened and closed at
            // once with this connector's connection string. Any exception is reported through
            // RaiseError with code 61443 and the exception message, and the method returns false.
            System.Data.Common.DbConnection loDbConnection = null;
            try
            {
                loDbConnection = Renrato.Common.AdoFactoryManager.GetFactory(modGeneral.GetFactoryName(DBType)).CreateConnection();
                loDbConnection.ConnectionString = ((IDBConnector)this).ConnectionString;
                loDbConnection.Open();
                loDbConnection.Close();
                return true;
            }
            catch (Exception loErr)
            {
                modErrorHandling.RaiseError(modErrorNumbers.SYS_ERR_FAILED_TO_CONNECT_TO_DATASOURCE, "CDBConnector:TestConnection", loDbConnection == null ? string.Empty : loDbConnection.Database, loErr.Message);
                return false;
            }
        }

        /// <summary>
        /// Clears every attribute bit in one step and marks the mask as changed, so the next Update
        /// also writes 0 into the target's registry.
        /// </summary>
        public void ResetDBAttributeMask()
        {
            mlDBAttributeMask = 0;
            meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBAttributeChanged;
        }

        /// <summary>
        /// True if any bit of the argument is set in the mask. For example, mask 0b0100 tested with
        /// 0b0110 gives true.
        /// </summary>
        public bool GetDBAttribute(DBAttributeMaskEnum peDBAttribute)
        {
            if ((mlDBAttributeMask & (int)peDBAttribute) != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Reset the password.
        /// </summary>
        public void ResetPassword()
        {
            // Only marks the entry as null; the stored text is left alone. Insert and Update write
            // NULL for the password whenever IsPasswordSet reports false.
            moPasswordProp.IsNullValue = true;
            meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
            meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
        }

        /// <summary>
        /// Reset the username.
        /// </summary>
        public void ResetUserName()
        {
            moUserNameProp.IsNullValue = true;
            meEditFlag = meEditFlag | DBListEditFlags.efIsDirty | DBListEditFlags.efDBContextChanged;
            meValidateFlag = meValidateFlag | DBListValidationCheck.vcValidateDB;
        }


        /// <summary>
        /// Validate that database connection.
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // Raises an error and returns false at the first failing check. It returns true
            // without any checks when vcValidateDB is not set. Under a master catalogue it also
            // rejects a target that is already listed, and one that belongs to another master.
            CMasterDB moMasterDB = null;
            CUnregisteredDB moUnregDB = null;
            CPassThroughQuery moPTQuery = null;
            CLocationDXSWriter moLocWriter = null;

            if ((meValidateFlag & DBListValidationCheck.vcValidateDB) == DBListValidationCheck.vcValidateDB)
            {
                // Required fields are checked in order: name (8298), location (8299), then type
                // (8300). A connection test follows.
                if (string.IsNullOrEmpty(DBName))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DBNAME_NOT_SET, "CDBConnector:Validate ");
                    return false;
                }

                if (string.IsNullOrEmpty(DBLocation))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DBLOCATION_NOT_SET, "CDBConnector:Validate ");
                    return false;
                }

                if (DBType == DBTypeEnum.dbUnknown)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DBTYPE_NOT_SET, "CDBConnector:Validate ");
                    return false;
                }

                ((IDBConnector)this).TestConnection();

                if (moPersistCtx != null)
                {
                    if (moPersistCtx is CMasterDB)
                    {
                        // An associated database must have a relative location containing ".\",
                        // and "..\" also contains it. For "c:\data\x", IndexOf gives -1, -1 + 1 =
                        // 0, and error 8449 is raised. For ".\x", IndexOf gives 0, 0 + 1 = 1, and
                        // the check passes.
                        if ((IsAssociated == true) && ((RelativeDBLocation.IndexOf(".\\") + 1) == 0))
                        {
                            modErrorHandling.RaiseError(modErrorNumbers.ERR_DATADB_CONNECTOR_ASSOCIATION_ERROR, "CDBConnector:Validate ");
                            return false;
                        }

                        moUnregDB = new CUnregisteredDB();

                        moUnregDB.Mount(this);

                        // The duplicate check runs only for objects not yet created. An existing
                        // row updating itself would otherwise find its own GUID.
                        if (meObjectStatus == ObjectStatus.NotCreated)
                        {
                            moPTQuery = new CPassThroughQuery();
                            moPTQuery.SQL = " SELECT DBListID FROM tblDBList WHERE DBGuid = " + moPersistCtx.Adaptor().DBStringW(moUnregDB.DBGUID, false, 255);

                            // ExecuteScalar is given the default "0", so "no row" converts to 0.
                            // Any non-zero DBListID means another entry already uses this
                            // database's GUID, and error 8441 is raised.
                            if (Convert.ToInt32(moPersistCtx.ExecuteScalar(moPTQuery, (0).ToString())) != 0)
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.ERR_DBALREADY_REGISTERED, "CDBConnector:Validate ", DBName);
                                moUnregDB.Unmount();
                                return false;
                            }
                        }

                        moMasterDB = (CMasterDB)moPersistCtx;
                        // A target that has no master GUID recorded passes. One that records a
                        // different master's GUID fails with 8301.
                        if (moUnregDB.MasterDBGuid.Length > 0)
                        {
                            if (moUnregDB.MasterDBGuid != moMasterDB.DBGUID)
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.ERR_DBREGISTERED_WITH_ANOTHER_MASTERDB, "CDBConnector:Validate ", DBName);
                                moUnregDB.Unmount();
                                return false;
                            }
                        }
                        // Unmount on the success path; the failing checks above unmount before
                        // returning.
                        moUnregDB.Unmount();
                    }
                    else
                    {
                        if ((IsAssociated == true) && ((RelativeDBLocation.IndexOf(".\\") + 1) == 0))
                        {
                            modErrorHandling.RaiseError(modErrorNumbers.ERR_MAINDB_CONNECTOR_ASSOCIATION_ERROR, "CDBConnector:Validate ");
                            return false;
                        }

                        // Any context that is not a CMasterDB is treated as a location-file writer
                        // here, and the cast throws for other types.
                        moLocWriter = (CLocationDXSWriter)moPersistCtx;
                        moMasterDB = new CMasterDB();
                        // The target is mounted as a master database with a session built from the
                        // writer's config folder, then unmounted. Nothing from the mount is kept.
                        moMasterDB.Mount(this, moddmsHelper.NullSession(moddmsHelper.GetServiceTicket(moLocWriter.ConfigFolder, this)));
                        moMasterDB.Unmount();
                    }
                }
            }

            return true;
        }

        #endregion Public Methods and Properties

        #region Private Methods and Properties


        /// <summary>
        /// The setters used below raise edit and validation flags; ResetDirty at the end clears the
        /// edit flags. InitVariables runs first so that values from an earlier load do not survive.
        /// </summary>
        private void LoadFromLocationDXS(CLocationDXSReader poArgument)
        {
            string lsLocation = string.Empty;

            InitVariables();

            // Same fixed negative ID that Insert assigns when saving to the location file.
            mlOID = (-1) * Convert.ToInt32("4017");

            UserName = poArgument.DBUserName;
            Password = poArgument.DBPassword;
            NetworkProtocol = poArgument.NetworkProtocol;
            Port = poArgument.Port;
            DBType = poArgument.DBType;
            DBName = poArgument.DBName;
            DisplayName = poArgument.DisplayName;
            Description = poArgument.Description;
            DBVersion = poArgument.DBVersion;
            AuthenticationMode = poArgument.AuthenticationMode;
            mlDBAttributeMask = poArgument.Attributes;
            IsAssociated = poArgument.IsAssociated;

            if (poArgument.IsAssociated == true)
            {
                // "..\" must be replaced before ".\", because every "..\" contains ".\". With root
                // "c:\root\", the location "..\db1" becomes "c:\root\db1". In the other order it
                // would become ".c:\root\db1". Both markers map to the same RootFolder here.
                lsLocation = poArgument.DBLocation.Replace("..\\", poArgument.RootFolder.ToLower());
                lsLocation = lsLocation.Replace(".\\", poArgument.RootFolder.ToLower());
                DBLocation = modGeneral.StripBackSlashFromRight(lsLocation);
                // Restores the original relative text that the DBLocation setter has just
                // overwritten with the absolute path.
                moProperties.SetValue(KEY_RELATIVEDBLOCATION, poArgument.DBLocation, PropertyBagValueTypesEnum.clsPBString);
            }
            else
            {
                DBLocation = poArgument.DBLocation;
            }

            // Connectors read from the location file carry no owner, creator, group, modifier or
            // label, so these stay null.
            moCreator = null;
            moOwner = null;
            moOwningGroup = null;
            moModifiedBy = null;
            moSecurityLabel = null;

            InteractiveLogin = false;

            ((IPersistData)this).ResetDirty();
            meObjectStatus = ObjectStatus.Active;
        }

        /// <summary>
        /// Reads one tblDBList row through the public setters, then clears the dirty state and
        /// marks the object Active. Fields whose columns are NULL keep their current values where
        /// noted. The persist context must already be a CMasterDB when the row is associated,
        /// because that context resolves the relative location.
        /// </summary>
        private void LoadFromDataset(CLoadFromDataset poArgument)
        {
            DataRow moDataRow = poArgument.Fields;


            // For the text columns below, a DBNull value is not a C# null, so "??" does not apply.
            // Convert.ToString turns DBNull into an empty string.
            mlOID = Convert.ToInt32(moDataRow["DBListID"]);
            //Checking for DBNULL and Empty.
            Description = Convert.ToString(moDataRow["Description"] ?? string.Empty);
            DisplayName = Convert.ToString(moDataRow["DisplayName"] ?? string.Empty);
            DBVersion = Convert.ToString(moDataRow["DBVersion"] ?? string.Empty);

            msDBGUID = Convert.ToString(moDataRow["DBGuid"] ?? string.Empty);
            IsAssociated = Convert.ToBoolean(moDataRow["IsAssociated"]);

            // A NULL AuthenticationMode column maps to auNone.
            if ((moDataRow["AuthenticationMode"]) == DBNull.Value)
            {
                AuthenticationMode = DBAuthenticationModeEnum.auNone;
            }
            else
            {
                AuthenticationMode = (DBAuthenticationModeEnum)Convert.ToInt32(moDataRow["AuthenticationMode"]);
            }

            InteractiveLogin = Convert.ToBoolean(moDataRow["PromptForPassword"]);

            // With interactive login on, stored credentials are ignored and both entries are
            // marked null. The stored password is decrypted with DecryptDocumentPassword before it
            // is placed in the bag.
            if (InteractiveLogin == false)
            {
                if ((moDataRow["DBUserName"]) != DBNull.Value)
                {
                    UserName = Convert.ToString(moDataRow["DBUserName"]);
                }
                else
                {
                    ResetUserName();
                }

                if ((moDataRow["DBPassword"]) != DBNull.Value)
                {
                    Password = modEncryptDecryptDocument.DecryptDocumentPassword(Convert.ToString(moDataRow["DBPassword"]));
                }
                else
                {
                    ResetPassword();
                }
            }
            else
            {
                ResetUserName();
                ResetPassword();
            }

            // When DBServerPort is NULL, Port is not assigned and keeps whatever it held before.
            // On a fresh connector that is "0".
            if ((moDataRow["DBServerPort"]) != DBNull.Value)
            {
                Port = Convert.ToString(moDataRow["DBServerPort"] ?? string.Empty);
            }

            DBType = (DBTypeEnum)Convert.ToInt32(moDataRow["DBType"]);

            // Here "..\" expands to the session's config folder and ".\" to the master's root data
            // folder. "..\" is replaced first for the same reason as in LoadFromLocationDXS. Each
            // assignment goes through the DBLocation setter, which also overwrites
            // RELATIVEDBLOCATION.
            if (IsAssociated == true)
            {
                CMasterDB moMasterDB = (CMasterDB)moPersistCtx;
                DBLocation = Convert.ToString(moDataRow["DBLocation"] ?? string.Empty);

                DBLocation = DBLocation.Replace("..\\", moMasterDB.Session.ConfigFolder.ToLower());
                DBLocation = DBLocation.Replace(@".\", moMasterDB.RootDataFolder.ToLower());

                // Puts back the raw column text as the relative location after the setter calls
                // above have overwritten it.
                moProperties.SetValue(KEY_RELATIVEDBLOCATION, Convert.ToString(moDataRow["DBLocation"]), PropertyBagValueTypesEnum.clsPBString);
            }
            else
            {
                DBLocation = Convert.ToString(moDataRow["DBLocation"] ?? string.Empty);
            }


            DBName = Convert.ToString(moDataRow["DBName"]);

            if ((moDataRow["ConnectionType"]) != DBNull.Value)
            {
                NetworkProtocol = (NetworkProtocolEnum)Convert.ToInt32(moDataRow["ConnectionType"]);
            }
            else
            {
                NetworkProtocol = NetworkProtocolEnum.npDefault;
            }

            // Proxies that already exist are reused and have their fields overwritten. Missing
            // ones are created first so the assignments below never dereference null.
            if (moOwner == null)
            {
                moOwner = new CSecurityObjectProxy();
            }

            if (moOwningGroup == null)
            {
                moOwningGroup = new CSecurityObjectProxy();
            }

            if (moCreator == null)
            {
                moCreator = new CSecurityObjectProxy();
            }

            if (moModifiedBy == null)
            {
                moModifiedBy = new CSecurityObjectProxy();
            }

            moCreator.ID = Convert.ToInt32(moDataRow["CreatorId"]);
            moCreator.Name = Convert.ToString(moDataRow["CreatorIDName"] ?? string.Empty);
            moCreator.PrincipalType = SecurityPrincipalTypeEnum.User;

            // The modifier is typed AuditUser, unlike the creator and owner, which are User.
            moModifiedBy.ID = Convert.ToInt32(moDataRow["ModifiedByUserID"]);
            moModifiedBy.Name = Convert.ToString(moDataRow["ModifiedByUserIDName"] ?? string.Empty);
            moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

            moOwner.ID = Convert.ToInt32(moDataRow["OwnerID"]);
            moOwner.Name = Convert.ToString(moDataRow["OwnerIDName"] ?? string.Empty);
            moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;

            moOwningGroup.ID = Convert.ToInt32(moDataRow["OwningGroupID"]);
            moOwningGroup.Name = Convert.ToString(moDataRow["OwningGroupIDName"]) ?? string.Empty;
            moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;

            // The label proxy gets type code 30 only when it is first created. A NULL label column
            // drops any label from earlier loads.
            if ((moDataRow["SecurityLabelID"]) != DBNull.Value)
            {
                if (moSecurityLabel == null)
                {
                    moSecurityLabel = new CEntityProxy();
                    moSecurityLabel.EntityTypeCode = 30;
                }
                moSecurityLabel.EntityID = Convert.ToInt32(moDataRow["SecurityLabelID"]);
                moSecurityLabel.EntityIDName = Convert.ToString(moDataRow["SecurityLabelIDName"] ?? string.Empty);
            }
            else
            {
                moSecurityLabel = null;
            }

            // These Convert calls throw if the CreatedDate, ModifiedDate, DBAttributeMask or
            // OnHold column is DBNull; unlike the optional columns above, they have no null check.
            mtCreatedDate = Convert.ToDateTime(moDataRow["CreatedDate"]);
            mtModifiedDate = Convert.ToDateTime(moDataRow["ModifiedDate"]);
            mlDBAttributeMask = Convert.ToInt32(moDataRow["DBAttributeMask"]);
            mbOnHold = Convert.ToBoolean(moDataRow["OnHold"]);

            ((IPersistData)this).ResetDirty();
            meObjectStatus = ObjectStatus.Active;
        }

        /// <summary>
        /// Builds the relative location stored under RELATIVEDBLOCATION from the absolute
        /// DBLocation, which itself is left unchanged. This reverses the folder expansion done by
        /// the two load methods.
        /// </summary>
        private void SetRelativePath()
        {
            string lsAbsolutePath = string.Empty;
            CLocationDXSWriter moLocWriter = null;
            CMasterDB moMasterDB = null;

            // Runs only for associated databases whose adaptor reports dbUseRelativePath. In every
            // other case RELATIVEDBLOCATION keeps its current value, which after a DBLocation
            // assignment is the absolute path.
            if ((IsAssociated == true)
                && (new CAdaptorFactory().GetDBAdaptor(this).DBAttributes(DBAttributeEnum.dbUseRelativePath) == true))
            {
                // The trailing backslash is removed before the folder prefixes are replaced.
                lsAbsolutePath = modGeneral.StripBackSlashFromRight(DBLocation);

                if (moPersistCtx is CLocationDXSWriter)
                {

                    moLocWriter = (CLocationDXSWriter)moPersistCtx;
                    // The result is lowercased as a whole, so the stored relative path is always
                    // lowercase. For example, with config folder "C:\Cfg\", the location
                    // "C:\Cfg\DB1" becomes ".\db1".
                    lsAbsolutePath = lsAbsolutePath.ToLower().Replace(moLocWriter.ConfigFolder.ToLower(), @".\");
                    moLocWriter = null;
                }
                else
                {
                    moMasterDB = (CMasterDB)moPersistCtx;
                    // The root data folder is replaced before the config folder. For example, with
                    // root "c:\root\data\" and config "c:\root\cfg\", "c:\root\data\db1" becomes
                    // ".\db1", while a path under the config folder becomes "..\" plus the rest.
                    lsAbsolutePath = lsAbsolutePath.ToLower().Replace(moMasterDB.RootDataFolder.ToLower(), @".\");
                    lsAbsolutePath = lsAbsolutePath.ToLower().Replace(moMasterDB.Session.ConfigFolder.ToLower(), @"..\");
                    moMasterDB = null;
                }

                moProperties.SetValue(KEY_RELATIVEDBLOCATION, lsAbsolutePath, PropertyBagValueTypesEnum.clsPBString);
            }
        }

        #endregion Private Methods and Properties
    }
}
