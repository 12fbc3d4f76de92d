/*
 * Holds one privilege read from a data row: its ID, a composed name, a group ID and description,
 * and a bit mask of allowed privilege levels. Fields are filled only by Deserialize from a
 * CLoadFromDataset argument; any other argument leaves the object unchanged, and Serialize returns
 * an empty string.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CPrivilege : ISerializable
    {
        private int mlOID;
        private string msName;
        private int mlGroupID;
        private string msGroupName;
        private int meAllowedPrivilegeLevel;
        
        public CPrivilege()
        {
            mlOID = 0;
            msName = string.Empty;
            msGroupName = string.Empty;
        }

        #region public members

        public int OID
        {
            get { return mlOID; }
        }

        public string Name
        {
            get { return msName; }
        }

        public int GroupID
        {
            get { return mlGroupID; }
        }

        public string GroupName
        {
            get { return msGroupName; }
        }


        /// <summary>
        /// The stored mask is ANDed with the level's bit mask and must equal the level's own enum
        /// value, so the result is true only when exactly that level's bits survive the mask.
        /// </summary>
        public bool AllowedPrivilegeLevel(PrivilegeLevelEnum pePrivilage)
        {
            return (meAllowedPrivilegeLevel & modSecurity.GetPrivilegeLevelBitMask(pePrivilage)) == (int)pePrivilage;
        }



        #endregion


        # region ISerializable Interface

        void ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                System.Data.DataRow lrsFields = ((CLoadFromDataset)poArgument).Fields;
                mlOID = Convert.ToInt32(lrsFields["PrivilegeID"]);
                // Name joins the group and entity type names as "GroupName-EntityTypeCodeName",
                // while GroupName (next lines) is taken from the Description column.
                msName = Convert.ToString(lrsFields["GroupName"]) + "-" + Convert.ToString(lrsFields["EntityTypeCodeName"]);
                mlGroupID = Convert.ToInt32(lrsFields["PrivilegeGroupID"]);
                msGroupName = Convert.ToString(lrsFields["Description"]);
                meAllowedPrivilegeLevel = Convert.ToInt32(lrsFields["AllowedPrivilegeLevelMask"]);
            }
        }

        string ISerializable.Serialize()
        {
            return String.Empty;
        }

        #endregion

    }
}
