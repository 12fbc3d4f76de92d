/*
 * Holds one file template's column values together with flag sets that record which properties
 * changed and which checks Validate must run. The property setters set those flags, Load fills the
 * fields from a dataset row and marks the object loaded, and the image is fetched from the
 * database only when it is first read. Insert only works on an object that was never loaded: it
 * takes a new ID, writes the row, then stores the image as a blob. Update writes the changed row
 * inside a transaction and adds the name and image only when their flags are set. After a write,
 * ResetDirty clears both flag sets.
 */
using dmsHelper;
using System;

namespace renvevex
{
    /// <summary>
    /// <img src="classCFileTemplate.gif"/>
    /// This class represents a FileTemplate object that holds a representation of a document used
    /// to create a new document in idms.
    /// </summary>
    public class CFileTemplate : IPersistData, IEntity, IDisposable
    {
        /// <summary>
        /// Combined with |=; efIsDirty drives IsDirty, while efNameChanged and efImageChanged
        /// decide whether Update also writes TemplateName and the image blob.
        /// </summary>
        [Flags()]
        enum FTObjEditFlags
        {
            efNoChange = 0x0000,
            efIsDirty = 0x0001,
            efNameChanged = 0x0002,
            efImageChanged = 0x0004
        };
        /// <summary>
        /// Picks the optional checks in Validate: the database lookup for a duplicate name and the
        /// test that an image is present.
        /// </summary>
        [Flags()]
        enum FTObjValidateFlags
        {
            vfNotSet = 0x0000,
            vfValidateName = 0x0001,
            vfValidateImage = 0x0002
        };

        #region Member Variables
        IPersistContext moPersistCtx;
        bool mbCacheInfo;
        string msObjectSpaceID = string.Empty;
        /// <summary>
        /// esNotLoaded until Load or a successful Insert, then esLoaded, and esDeleted after
        /// Delete; it decides whether Insert or Delete runs and whether Image may be fetched.
        /// </summary>
        ObjectStatus meObjectStatus;

        //Member variables of the CFileTemplate class
        private FTObjEditFlags meEditFlag;
        private FTObjValidateFlags meValidateFlag;
        private int mlOID;
        private string msTemplateName = string.Empty;
        private string msFileType = string.Empty;
        private string msMimeType = string.Empty;
        private int miListOrder;
        private int miClientEditMask;
        /// <summary>
        /// Both dates stay at the OLE Automation base date until Load or Insert sets them.
        /// </summary>
        private DateTime mtCreatedDate = DateTime.FromOADate(0);
        private DateTime mtModifiedDate = DateTime.FromOADate(0);
        /// <summary>
        /// Null until the Image setter runs or the getter fetches it; Dispose releases it.
        /// </summary>
        private CImage moImage;
        #endregion

        #region Constructor
        public CFileTemplate()
        {
            mlOID = 0;
            meObjectStatus = ObjectStatus.esNotLoaded;
        }
        #endregion

        #region Proprties

        public int OID
        {
            get { return mlOID; }
        }

        /// <summary>
        /// Setting the name also flags it for Update to write and for Validate to check for
        /// duplicates, even when the value is unchanged.
        /// </summary>
        public string TemplateName
        {
            get { return msTemplateName; }
            set
            {
                msTemplateName = value;
                meEditFlag |= FTObjEditFlags.efIsDirty | FTObjEditFlags.efNameChanged;
                meValidateFlag |= FTObjValidateFlags.vfValidateName;
            }
        }

        public int ListOrder
        {
            get { return miListOrder; }
            set
            {
                miListOrder = value;
                meEditFlag |= FTObjEditFlags.efIsDirty;
            }
        }

        public string FileType
        {
            get { return msFileType; }
            set
            {
                msFileType = value;
                meEditFlag |= FTObjEditFlags.efIsDirty;
            }
        }

        public int ClientEditMask
        {
            get { return miClientEditMask; }
        }

        /// <summary>
        /// Write-only; ORs the given bits into the mask, so a mask of 0b0101 set with 0b0010
        /// becomes 0b0111.
        /// </summary>
        public int SetClientEditMaskBit
        {
            set
            {
                miClientEditMask |= value;
                meEditFlag |= FTObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// The AND keeps only the requested bits that are currently set, and the XOR clears just
        /// those: a mask of 0b0111 reset with 0b1010 gives liMask 0b0010 and a result of 0b0101.
        /// </summary>
        public int ResetClientEditMaskBit
        {
            set
            {
                int liMask = miClientEditMask & value;
                miClientEditMask ^= liMask;
                meEditFlag |= FTObjEditFlags.efIsDirty;
            }
        }

        public DateTime CreatedDate
        {
            get { return mtCreatedDate; }
        }

        public DateTime ModifiedDate
        {
            get { return mtModifiedDate; }
        }

        /// <summary>
        /// The blob is fetched only for an object that came from the database and only once; a new
        /// object returns null until an image is assigned, and the fetched value is read back from
        /// loTempVar and cast to CImage.
        /// </summary>
        public CImage Image
        {
            get
            {
                if ((moImage == null) && (meObjectStatus != ObjectStatus.esNotLoaded))
                {
                    CPassThroughQuery loQuery = new CPassThroughQuery();
                    moImage = new CImage();
                    loQuery.SQL = "SELECT Data FROM tblFileTemplates WHERE FileTemplateID = " + mlOID;

                    Object loTempVar = moImage;
                    moPersistCtx.RetriveBlob(loQuery, loTempVar, BlobTypeEnum.eBlobImage);
                    moImage = (CImage)loTempVar;
                }
                return moImage;
            }
            // The MIME type is copied from the image, so assigning null throws a
            // NullReferenceException.
            set
            {
                moImage = value;
                msMimeType = moImage.MimeType;
                meEditFlag |= FTObjEditFlags.efIsDirty | FTObjEditFlags.efImageChanged;
                meValidateFlag |= FTObjValidateFlags.vfValidateImage;
            }
        }

        #endregion

        #region Methods
        public void ResetClientEditMask()
        {
            miClientEditMask = 0;
            meEditFlag |= FTObjEditFlags.efIsDirty;
        }

        /// <summary>
        /// True when any of the given bits are set: a mask of 0b0101 tested with 0b0110 gives true.
        /// </summary>
        public bool IsClientEditMaskBitSet(int peClientEditMask)
        {
            return (miClientEditMask & peClientEditMask) != 0;
        }
        #endregion

        #region IEntity Members

        int IEntity.EntityID
        {
            get { return mlOID; }
        }

        string IEntity.EntityIDName
        {
            get { return msTemplateName; }
        }

        int IEntity.EntityTypeCode
        {
            get { return (int)NamedVolumeEnum.ecFileTemplate; }
        }

        string IEntity.EntityTypeName
        {
            get { return string.Empty; }
        }

        int IEntity.MajorVersion
        {
            get { return 0; }
        }

        int IEntity.MinorVersion
        {
            get { return 0; }
        }

        #endregion

        #region IPersistData Members

        string IPersistData.ID
        {
            get { return mlOID.ToString(); }
        }

        /// <summary>
        /// Returns -1 for dirty and 0 for clean, and Insert and Update compare it against 0.
        /// </summary>
        int IPersistData.IsDirty
        {
            get
            {
                return ((meEditFlag & FTObjEditFlags.efIsDirty) == FTObjEditFlags.efIsDirty) ? -1 : 0;
            }
        }

        /// <summary>
        /// Clearing both flag sets means the next Update or Insert returns early until a property
        /// is set again.
        /// </summary>
        void IPersistData.ResetDirty()
        {
            meEditFlag = FTObjEditFlags.efNoChange;
            meValidateFlag = FTObjValidateFlags.vfNotSet;
        }

        IPersistContext IPersistData.PersistContext
        {
            get { return moPersistCtx; }
            set { moPersistCtx = value; }
        }

        ObjectStatus IPersistData.Status
        {
            get { return meObjectStatus; }
        }

        /// <summary>
        /// Runs only for an object that was never loaded and has at least one property set;
        /// validation runs only when pbValidate is true.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            if (meObjectStatus != ObjectStatus.esNotLoaded) return;

            if (((IPersistData)this).IsDirty == 0) return;

            if ((pbValidate) && (!((IPersistData)this).Validate()))
                return;

            CAutoValueGenerator loID = new CAutoValueGenerator();

            // The ID is taken from the generator before the INSERT, so the row and the later blob
            // update can both use it.
            int iID = Convert.ToInt32(loID.GetNextID(moPersistCtx, (int)ItaObjectTypeEnum.ecFileTemplate));

            // One UTC timestamp is used for both CreatedDate and ModifiedDate, so a new row has
            // matching dates.
            DateTime ldTime = modDateTime.UTCNow();
            CPassThroughQuery loQuery = new CPassThroughQuery();


            string insert = " INSERT INTO tblFileTemplates (FileTemplateID," +
                "TemplateName," +
                "FileType," +
                "MimeType," +
                "ClientAttributeMask," +
                "ListOrder," +
                "CreatedDate," +
                "ModifiedDate" +
                ") VALUES (";
            insert = insert + iID.ToString();
            // Each text value goes through the context's adaptor, which formats it for the SQL
            // text together with the given length.
            insert = insert + "," + moPersistCtx.Adaptor().DBStringW(msTemplateName,false,255);
            insert = insert + "," + moPersistCtx.Adaptor().DBStringW(msFileType, false, 50);
            insert = insert + "," + moPersistCtx.Adaptor().DBStringW(msMimeType, false, 255);
            insert = insert + "," + miClientEditMask;
            insert = insert + "," + miListOrder.ToString();
            insert = insert + "," + moPersistCtx.Adaptor().DBDateTime(ldTime);
            insert = insert + "," + moPersistCtx.Adaptor().DBDateTime(ldTime);
            insert = insert + ")";

            loQuery.SQL = insert;

            // Only when a row was written does the object take on the new ID and dates, store the
            // image in a second statement and become esLoaded. ResetDirty runs either way, so
            // after a failed insert the flags are cleared as well.
            if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
            {
                mlOID = iID;
                mtCreatedDate = ldTime;
			  mtModifiedDate = ldTime;

                loQuery.SQL = "UPDATE tblFileTemplates SET Data = ? WHERE FileTemplateID = " + mlOID;
                moPersistCtx.SaveBlob(loQuery, moImage, BlobTypeEnum.eBlobImage);
                meObjectStatus = ObjectStatus.esLoaded;
            }
            ((IPersistData)this).ResetDirty();
        }

        /// <summary>
        /// Only a loaded object is deleted; the status becomes esDeleted only when a row was
        /// removed, and the transaction is committed in either case.
        /// </summary>
        void IPersistData.Delete()
        {
            if (meObjectStatus != ObjectStatus.esLoaded)
                return;
            moPersistCtx.BeginTrans();
            try
            {
                CPassThroughQuery loQuery = new CPassThroughQuery();
                loQuery.SQL = " DELETE FROM tblFileTemplates WHERE FileTemplateID = " + mlOID;
                if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
                    meObjectStatus = ObjectStatus.esDeleted;
            }
            finally
            {
                moPersistCtx.EndTrans(TransactionEnum.eCommit);
            }
        }

        /// <summary>
        /// Only a CLoadFromDataset argument is handled; any other argument leaves the object
        /// unchanged and still esNotLoaded. The image is left null here and fetched later by the
        /// Image getter.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                // Load from dataset
                CLoadFromDataset loData = (CLoadFromDataset)poArgument;

                System.Data.DataRow loRow = loData.Fields;
                mlOID = Convert.ToInt32(loRow["FileTemplateID"]);
                msTemplateName = loRow["TemplateName"] == null ? "" : loRow["TemplateName"].ToString();
                msFileType = loRow["FileType"] == null ? "" : loRow["FileType"].ToString();
                msMimeType = loRow["MimeType"] == null ? "" : loRow["MimeType"].ToString();
                miListOrder = Convert.ToInt32(loRow["ListOrder"]);
                miClientEditMask = Convert.ToInt32(loRow["ClientAttributeMask"]);
                mtCreatedDate = Convert.ToDateTime(loRow["CreatedDate"]);
                mtModifiedDate = Convert.ToDateTime(loRow["ModifiedDate"]);

                mbCacheInfo = loData.Cache;
                msObjectSpaceID = loData.ObjectSpaceID;
                //Image is not loaded here, will lazy load when needed
                meObjectStatus = ObjectStatus.esLoaded;
            }
        }

        /// <summary>
        /// Does nothing unless a property was set since the last load or write; when pbValidate is
        /// true, a failed Validate stops the write.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            if (((IPersistData)this).IsDirty == 0) return;

            if ((pbValidate) && (!((IPersistData)this).Validate()))
                return;

            DateTime ldTime = modDateTime.UTCNow();
            CPassThroughQuery loQuery = new CPassThroughQuery();

            // ModifiedDate, FileType, MimeType and the mask are always written; TemplateName is
            // added only when efNameChanged is set, which skips the duplicate-name path for
            // unchanged names.
            string update = " UPDATE tblFileTemplates SET  " +
                "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ldTime) +
                ",FileType = " + moPersistCtx.Adaptor().DBStringW(msFileType, false, 255) +
                ",MimeType = " + moPersistCtx.Adaptor().DBStringW(msMimeType, false, 255) +
                ",ClientAttributeMask = " + miClientEditMask;
            if ((meEditFlag & FTObjEditFlags.efNameChanged) == FTObjEditFlags.efNameChanged)
            {
                update += ",TemplateName = " + moPersistCtx.Adaptor().DBStringW(msTemplateName, false, 255);
            }
            update += " WHERE FileTemplateID = " + mlOID;

            loQuery.SQL = update;
            // The row update and the image blob share one transaction, and the commit runs in any
            // case. Flags and ModifiedDate change only when a row was affected, so an update that
            // changes no rows leaves the object dirty.
            moPersistCtx.BeginTrans();
            try
            {
                if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
                {
                    if ((meEditFlag & FTObjEditFlags.efImageChanged) == FTObjEditFlags.efImageChanged)
                    {
                        loQuery.SQL = "UPDATE tblFileTemplates SET Data = ? WHERE FileTemplateID = " + mlOID;
                        moPersistCtx.SaveBlob(loQuery, moImage, BlobTypeEnum.eBlobImage);
                    }
                    mtModifiedDate = ldTime;
                    ((IPersistData)this).ResetDirty();
                }
            }
            finally
            {
                moPersistCtx.EndTrans(TransactionEnum.eCommit);
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which raises an error through
        /// modErrorHandling and returns false: name present, file type present, image present when
        /// one was assigned, then a unique name when the name changed.
        /// </summary>
        bool IPersistData.Validate()
        {
            if (string.IsNullOrEmpty(msTemplateName))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TEMPLATE_NAME_NOTSET, "CFileTemplate:IPersistData_Validate");
                return false;
            }
            if (string.IsNullOrEmpty(msFileType))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TEMPLATE_FILETYPE_NOTSET, "CFileTemplate:IPersistData_Validate");
                return false;
            }
            if (((meValidateFlag & FTObjValidateFlags.vfValidateImage) == FTObjValidateFlags.vfValidateImage) && (moImage == null))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_IMAGE_NOTSET, "CFileTemplate:IPersistData_Validate");
                return false;
            }
            if ((meValidateFlag & FTObjValidateFlags.vfValidateName) == FTObjValidateFlags.vfValidateName)
            {
                CPassThroughQuery loQuery = new CPassThroughQuery();
                // The object's own ID is excluded, so keeping its own name passes. For example,
                // renaming template 7 to a name held by template 9 finds a row, and a result above
                // 0 fails.
                loQuery.SQL = " SELECT 1 FROM tblFileTemplates WHERE TemplateName = " +
                    moPersistCtx.Adaptor().DBStringW(msTemplateName,false,255) + " AND FileTemplateID <> " +  mlOID;
                if (Convert.ToInt32(moPersistCtx.ExecuteScalar(loQuery, "0")) > 0)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_TEMPLATE_NAME, "CFileTemplate:IPersistData_Validate", msTemplateName);
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Releases the image and clears the field; after that, reading Image on a loaded object
        /// fetches the blob again.
        /// </summary>
        public void Dispose()
        {
            if (moImage != null)
            {
                moImage.Dispose();
                moImage = null;
            }
        }
    }
}
