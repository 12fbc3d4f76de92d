/*
 * Holds one privilege granted to a user and exposes it read-only: Deserialize fills the privilege
 * ID, group ID and access level from a dataset row, and any other argument type leaves every field
 * at its default.
 */
using System;
using System.Data;

namespace renvevex
{

	public class CUserPrivilege : dmsHelper.ISerializable
	{
		private int mlUserID;
		private int mlPrivilegeID;
		private int mlPrivilegeGroupID;
		private PrivilegeLevelEnum meAccessLevel;

		public int UserID
		{
			get
			{
				return this.mlUserID;
			}
		}

		public int PrivilegeID
		{
			get
			{
				return this.mlPrivilegeID;
			}
		}

		public int PrivilegeGroupID
		{
			get
			{
				return this.mlPrivilegeGroupID;
			}
		}

		public PrivilegeLevelEnum AccessLevel
		{
			get
			{
				return this.meAccessLevel;
			}
		}

		void dmsHelper.ISerializable.Deserialize(dmsHelper.IArguments poArgument)
		{
			CLoadFromDataset cLoadFromDataset = null;
			DataRow fields = null;
			if (poArgument is CLoadFromDataset)
			{
				cLoadFromDataset = (poArgument as CLoadFromDataset);
				fields = cLoadFromDataset.Fields;
				// The user ID comes from the load argument's persist context, not from the row, so
				// the row needs no user column.
				this.mlUserID = cLoadFromDataset.PersistContext.UserID;
				this.mlPrivilegeID = Convert.ToInt32(fields["PrivilegeID"]);
				this.mlPrivilegeGroupID = Convert.ToInt32(fields["PrivilegeGroupID"]);
				// A database null in the access-level column maps to plNone instead of reaching
				// Convert.ToInt32.
				if (fields["PrivilegeAccessLevel"] != DBNull.Value)
				{
					this.meAccessLevel = (PrivilegeLevelEnum)Convert.ToInt32(fields["PrivilegeAccessLevel"]);
				}
				else
				{
					this.meAccessLevel = PrivilegeLevelEnum.plNone;
				}
			}
		}

		string dmsHelper.ISerializable.Serialize()
		{
			return string.Empty;
		}
	}
}
