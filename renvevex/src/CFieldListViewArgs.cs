/*
 * Carries the inputs for loading a user's field list view, such as the user, the user's groups,
 * the super admin flag, the entity, an SQL text and a flag for retrieving all records. It
 * implements IArguments so it can be passed wherever load arguments are taken, and it only holds
 * values without checking them.
 */
using System;
using dmsHelper;
namespace renvevex
{
	/// <summary>
	/// Arguments for loading the field list view.
	/// </summary>
	internal class CFieldListViewArgs : IArguments
	{
		//declaring member variables
		int miUserID;
		string msUserGroups = String.Empty;
		bool mbIsInSuperAdminRole;
		int miEntityID;
		string msSQL = String.Empty;
        /// <summary>
        /// Starts as true in the constructor, so callers must set it to false to limit the records.
        /// </summary>
        private bool mbRetriveAllRecords;

        #region Properties
        public int UserID
        {

            get { return miUserID; }
            set { miUserID = value; }

        }
        public string UserGroups
        {

            get { return msUserGroups; }
            set { msUserGroups = value; }

        }
        public bool IsInSuperAdminRole
        {

            get { return mbIsInSuperAdminRole; }
            set { mbIsInSuperAdminRole = value; }

        }
        public int EntityID
        {

            get { return miEntityID; }
            set { miEntityID = value; }

        }
        public string SQL
        {

            get { return msSQL; }
            set { msSQL = value; }

        }

        public bool RetriveAllRecords
        {
            get { return mbRetriveAllRecords; }
            set { mbRetriveAllRecords = value; }
        }

        #endregion
        public CFieldListViewArgs()
        {
            // The entity starts at 0 until a caller sets one; the user ID and super admin flag
            // keep their type defaults, and both strings start empty rather than null.
            miEntityID = 0;
            mbRetriveAllRecords = true;
        }
    }

}
