/*
 * Holds one row of a user's role assignment as read-only values: user ID, role ID and role name.
 * Deserialize fills it only from a CLoadFromDataset row; any other argument leaves the defaults of
 * 0, 0 and an empty name. Serialize returns an empty string.
 */
using System;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// This class represents a collection of the roles of user has been assigned to
    /// CUserRoles can be used to serialize these values
    /// </summary>
    public class CUserRole : ISerializable
    {

        #region Constructors

        public CUserRole()
        {
        }

        #endregion

        #region Public Interface

        public int UserID
        {
            get
            {
                return this.mlUserID;
            }
        }

        public int RoleID
        {
            get
            {
                return this.mlRoleID;
            }
        }


        public string RoleName
        {
            get
            {
                return this.msRoleName;
            }
        }

        #endregion

        #region Private

        private int mlUserID;
        private int mlRoleID;
        private string msRoleName = string.Empty;

        #endregion

        #region ISerializable Members

        void ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset loLoadArg = (CLoadFromDataset)poArgument;
                System.Data.DataRow loFields = loLoadArg.Fields;

                // The row must have UserID, RoleID and RoleIDName columns. The role name comes
                // from RoleIDName.
                this.mlUserID = Convert.ToInt32(loFields["UserID"]);
                this.mlRoleID = Convert.ToInt32(loFields["RoleID"]);
                this.msRoleName = Convert.ToString(loFields["RoleIDName"]);

                return;
            }

        }

        string ISerializable.Serialize()
        {
            return (string.Empty);
        }

        #endregion



    } //end of CUserRole


}
