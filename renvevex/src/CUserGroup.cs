/*
 * Holds one user-to-group membership row, filled only from a dataset row's UserID, GroupID and
 * GroupIDName columns. The user account's group queries alias GroupName to GroupIDName so their
 * rows fit this shape.
 */
using System;
using dmsHelper;
using System.Data;

namespace renvevex
{
	public class CUserGroup : ISerializable
	{
		private int mlUserID;
		private int mlGroupID;

		public CUserGroup()
		{
		}

		public int UserID
		{
			get
			{
				return mlUserID;
			}
		}
		public int GroupID
		{
			get
			{
				return mlGroupID;
			}
		}
		
		public string GroupName
		{
			get
			{
				return msGroupName;
			}
		}

		#region ISerializable Members

		/// <summary>
		/// Other argument kinds are ignored and leave the fields unchanged.
		/// </summary>
		void ISerializable.Deserialize(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				DataRow loFields = ((CLoadFromDataset)poArgument).Fields;
				mlUserID = Convert.ToInt32(loFields["UserID"]);
				mlGroupID = Convert.ToInt32(loFields["GroupID"]);
				msGroupName = Convert.ToString(loFields["GroupIDName"]);
			}
		}

		string ISerializable.Serialize()
		{
			return String.Empty;
		}

		#endregion

		private string msGroupName = String.Empty;
	}
}
