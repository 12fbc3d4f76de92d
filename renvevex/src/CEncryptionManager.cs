/*
 * Finds the encryption definitions of one database: by ID, or as the list a query returns.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CEncryptionManager
    {
        private IDB moDB;

        public IDB DB
        {
            get { return moDB; }
            set { moDB = value; }
        }

        public CEncryptionList BulkRetriveEncryptionDetails(IQuery poQuery)
        {
            CEncryptionList loList = new CEncryptionList();
            ((IObjectRepository)loList).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
            ((IObjectRepository)loList).Filter = poQuery;
            return loList;
        }

        /// <summary>
        /// An unknown ID yields null rather than an error.
        /// </summary>
        public CEncryption RetriveEncryptionDetails(int plEncryptionID)
        {
            CEncryption loResult = null;
            CQuery loQuery = moddmsHelper.QueryByIDEx(moDB, plEncryptionID.ToString(), "tblEncryption", "EncryptionID");
            loQuery.MaxRows = -1;
            CEncryptionList loList = BulkRetriveEncryptionDetails(loQuery);
            if (loList.Count > 0)
            {
                loResult = loList.Item(0);
            }
            return loResult;
        }
    }
}
