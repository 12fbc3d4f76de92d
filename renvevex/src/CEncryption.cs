/*
 * One encryption definition (tblEncryption): a name, the encryption type and the key phrase that
 * CImage hands to modEncryptDecryptDocument.PrepareCrypt. The key phrase is kept in the table in
 * the form EncryptDocumentPassword gives, and in memory as plain text.
 */
using System;
using System.Data;

using dmsHelper;

namespace renvevex
{
    public class CEncryption : IPersistData, IEntity
    {
        private IPersistContext moPersistCtx;
        private ObjectStatus meObjectStatus;

        private EncryptionObjEditFlags meEditFlag;
        private int miEncryptionID;
        private string msEncryptionName = string.Empty;
        private int miEncryptionType;
        private string msKeyPhrase = string.Empty;
        private bool mbIsDefault;

        [Flags()]
        private enum EncryptionObjEditFlags
        {
            efNoChange = 0,
            efIsDirty = 1,
            efNameChanged = 2
        }

        public CEncryption()
        {
            miEncryptionID = 0;
            meEditFlag = EncryptionObjEditFlags.efNoChange;
            meObjectStatus = ObjectStatus.osNew;
        }

        public int OID
        {
            get { return miEncryptionID; }
        }

        public string EncryptionName
        {
            get { return msEncryptionName; }
            set
            {
                msEncryptionName = value.Trim();
                meEditFlag |= EncryptionObjEditFlags.efIsDirty | EncryptionObjEditFlags.efNameChanged;
            }
        }

        public int EncryptionType
        {
            get { return miEncryptionType; }
            set
            {
                miEncryptionType = value;
                meEditFlag |= EncryptionObjEditFlags.efIsDirty;
            }
        }

        public string EncryptionKeyPhrase
        {
            get { return msKeyPhrase; }
            set
            {
                msKeyPhrase = value;
                meEditFlag |= EncryptionObjEditFlags.efIsDirty;
            }
        }

        public bool IsDefault
        {
            get { return mbIsDefault; }
            set
            {
                mbIsDefault = value;
                meEditFlag |= EncryptionObjEditFlags.efIsDirty;
            }
        }

        #region "IEntity"

        int IEntity.EntityID { get { return miEncryptionID; } }
        string IEntity.EntityIDName { get { return msEncryptionName; } }
        int IEntity.EntityTypeCode { get { return (int)EntityTypeCodeEnum.dmsEncryption; } }
        string IEntity.EntityTypeName { get { return string.Empty; } }
        int IEntity.MajorVersion { get { return 1; } }
        int IEntity.MinorVersion { get { return 0; } }

        #endregion

        #region "IPersist Object Interface"

        string IPersistData.ID
        {
            get { return miEncryptionID.ToString(); }
        }

        int IPersistData.IsDirty
        {
            get
            {
                if ((meEditFlag & EncryptionObjEditFlags.efIsDirty) == EncryptionObjEditFlags.efIsDirty)
                {
                    return -1;
                }
                return 0;
            }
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

        void IPersistData.Load(IArguments poArgument)
        {
            CLoadFromDataset loArg = (CLoadFromDataset)poArgument;
            DataRow loRow = loArg.Fields;

            miEncryptionID = Convert.ToInt32(loRow["EncryptionID"]);
            msEncryptionName = loRow["EncryptionName"]?.ToString() ?? "";
            miEncryptionType = Convert.ToInt32(loRow["EncryptionType"]);
            msKeyPhrase = modEncryptDecryptDocument.DecryptDocumentPassword(loRow["KeyPhrase"]?.ToString() ?? "");
            mbIsDefault = Convert.ToBoolean(loRow["IsDefault"]);

            meObjectStatus = ObjectStatus.osLoaded;
            ((IPersistData)this).ResetDirty();
        }

        void IPersistData.ResetDirty()
        {
            meEditFlag = EncryptionObjEditFlags.efNoChange;
        }

        void IPersistData.Delete()
        {
            CPassThroughQuery loCmd = new CPassThroughQuery();
            loCmd.SQL = " DELETE FROM tblEncryption WHERE EncryptionID = ?";
            loCmd.Parameters.Add(miEncryptionID);
            moPersistCtx.ExecuteNonQuery(loCmd);
            meObjectStatus = ObjectStatus.osDeleted;
        }

        void IPersistData.Insert(bool pbValidate)
        {
            if (pbValidate == true)
            {
                if (((IPersistData)this).Validate() == false)
                {
                    return;
                }
            }

            CAutoValueGenerator loFactory = new CAutoValueGenerator();
            string lsKey = loFactory.GetNextID(moPersistCtx, (int)EntityTypeCodeEnum.dmsEncryption);
            DateTime currentDateTime = modDateTime.UTCNow();

            CPassThroughQuery loCmd = new CPassThroughQuery();
            loCmd.SQL = " INSERT INTO tblEncryption (EncryptionID,EncryptionName,EncryptionType,KeyPhrase,IsDefault,CreatedDate,ModifiedDate) VALUES (?,?,?,?,?,?,?)";
            loCmd.Parameters.Add(Convert.ToInt32(lsKey));
            loCmd.Parameters.Add(msEncryptionName);
            loCmd.Parameters.Add(miEncryptionType);
            loCmd.Parameters.Add(modEncryptDecryptDocument.EncryptDocumentPassword(msKeyPhrase));
            loCmd.Parameters.Add(mbIsDefault);
            loCmd.Parameters.Add(currentDateTime);
            loCmd.Parameters.Add(currentDateTime);
            moPersistCtx.ExecuteNonQuery(loCmd);

            miEncryptionID = Convert.ToInt32(lsKey);
            meObjectStatus = ObjectStatus.osLoaded;
            ((IPersistData)this).ResetDirty();
        }

        void IPersistData.Update(bool pbValidate)
        {
            if (((IPersistData)this).IsDirty == 0)
            {
                return;
            }

            if (pbValidate == true)
            {
                if (((IPersistData)this).Validate() == false)
                {
                    return;
                }
            }

            CPassThroughQuery loCmd = new CPassThroughQuery();
            loCmd.SQL = " UPDATE tblEncryption SET ModifiedDate = ?, EncryptionName = ?, EncryptionType = ?, KeyPhrase = ?, IsDefault = ? WHERE EncryptionID = ?";
            loCmd.Parameters.Add(modDateTime.UTCNow());
            loCmd.Parameters.Add(msEncryptionName);
            loCmd.Parameters.Add(miEncryptionType);
            loCmd.Parameters.Add(modEncryptDecryptDocument.EncryptDocumentPassword(msKeyPhrase));
            loCmd.Parameters.Add(mbIsDefault);
            loCmd.Parameters.Add(miEncryptionID);
            moPersistCtx.ExecuteNonQuery(loCmd);
            ((IPersistData)this).ResetDirty();
        }

        /// <summary>
        /// A definition needs a name that no other definition uses.
        /// </summary>
        bool IPersistData.Validate()
        {
            if (string.IsNullOrEmpty(msEncryptionName))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENCRYPTION_NAME_NOTSET, "CEncryption:IPersistData_Validate");
                return false;
            }

            if ((meEditFlag & EncryptionObjEditFlags.efNameChanged) == EncryptionObjEditFlags.efNameChanged)
            {
                CPassThroughQuery loCmd = new CPassThroughQuery();
                loCmd.SQL = " SELECT EncryptionID FROM tblEncryption WHERE EncryptionName = ? AND EncryptionID <> ?";
                loCmd.Parameters.Add(msEncryptionName);
                loCmd.Parameters.Add(miEncryptionID);
                if (Convert.ToInt32(moPersistCtx.ExecuteScalar(loCmd, "0")) != 0)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_ENCRYPTION_NAME, "CEncryption:IPersistData_Validate", msEncryptionName);
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
