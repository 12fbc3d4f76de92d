/*
 * Row helpers of the database upgrade steps: they append privilege groups, privileges, role
 * privilege links, secure entities and string data rows, each with the next ID, and return the new
 * IDs. The list forms take comma-separated values and append one row per item.
 */
using System;
using System.Collections.Generic;

using dmsHelper;

namespace renvevex
{
	internal static partial class modUpgradeHelper
	{
		/// <summary>ID generators of tblPrivileges, tblRolePrivilegeLink and tblSecureEntity, as their classes use them.</summary>
		private const int AUTOID_PRIVILEGE = 39;
		private const int AUTOID_ROLEPRIVILEGELINK = 41;
		private const int AUTOID_SECUREENTITY = 44;
		/// <summary>ID generator of tblStringData, as CMySQLSPManager uses it.</summary>
		private const int AUTOID_STRINGDATA = 13;

		/// <summary>
		/// Appends a privilege group after the highest existing ID (the groups are numbered in the
		/// order the upgrades add them) and returns its ID.
		/// </summary>
		internal static string AppendPrivilegeGroup(IPersistContext poPersistCtx, string psName, string psDescription, string psAllowedPrivilegeLevelMask, string psPrivilegeAccessBitMask, DateTime pdtNow)
		{
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT MAX(PrivilegeGroupID) FROM tblPrivilegeGroup";
			string lsID = (Convert.ToInt32(poPersistCtx.ExecuteScalar(loQuery, "0")) + 1).ToString();

			loQuery = new CPassThroughQuery();
			loQuery.SQL = " INSERT INTO tblPrivilegeGroup (PrivilegeGroupID,Name,Description,AllowedPrivilegeLevelMask,PrivilegeAccessBitMask,CreatedDate,ModifiedDate) VALUES (?,?,?,?,?,?,?)";
			loQuery.Parameters.Add(Convert.ToInt32(lsID));
			loQuery.Parameters.Add(psName);
			loQuery.Parameters.Add(psDescription);
			loQuery.Parameters.Add(Convert.ToInt32(psAllowedPrivilegeLevelMask));
			loQuery.Parameters.Add(Convert.ToInt32(psPrivilegeAccessBitMask));
			loQuery.Parameters.Add(pdtNow);
			loQuery.Parameters.Add(pdtNow);
			poPersistCtx.ExecuteNonQuery(loQuery);
			return lsID;
		}

		/// <summary>
		/// Appends one privilege per listed group for the secure entity ("NULL" for none) and
		/// returns the new privilege IDs, comma separated in the same order.
		/// </summary>
		internal static string AppendPrivileges(IPersistContext poPersistCtx, string psPrivilegeGroupIDs, string psSecureEntityID, DateTime pdtNow)
		{
			CAutoValueGenerator loGenerator = new CAutoValueGenerator();
			List<string> loIDs = new List<string>();
			foreach (string lsGroupID in psPrivilegeGroupIDs.Split(','))
			{
				string lsID = loGenerator.GetNextID(poPersistCtx, AUTOID_PRIVILEGE);
				CPassThroughQuery loQuery = new CPassThroughQuery();
				loQuery.SQL = " INSERT INTO tblPrivileges (PrivilegeID,PrivilegeGroupID,SecureEntityID,CreatedDate,ModifiedDate) VALUES (?,?,?,?,?)";
				loQuery.Parameters.Add(Convert.ToInt32(lsID));
				loQuery.Parameters.Add(Convert.ToInt32(lsGroupID.Trim()));
				loQuery.Parameters.Add(string.Compare(psSecureEntityID, "NULL", true) == 0 ? null : (object)Convert.ToInt32(psSecureEntityID));
				loQuery.Parameters.Add(pdtNow);
				loQuery.Parameters.Add(pdtNow);
				poPersistCtx.ExecuteNonQuery(loQuery);
				loIDs.Add(lsID);
			}
			return string.Join(",", loIDs);
		}

		/// <summary>
		/// Gives the role the n-th listed level on the n-th listed privilege; returns the rows added.
		/// </summary>
		internal static int AppendRolePrivileges(IPersistContext poPersistCtx, string psPrivilegeIDs, string psRoleID, string psPrivilegeLevels, DateTime pdtNow)
		{
			CAutoValueGenerator loGenerator = new CAutoValueGenerator();
			string[] lsPrivileges = psPrivilegeIDs.Split(',');
			string[] lsLevels = psPrivilegeLevels.Split(',');
			int liCount = 0;
			for (int i = 0; i < lsPrivileges.Length && i < lsLevels.Length; i++)
			{
				CPassThroughQuery loQuery = new CPassThroughQuery();
				loQuery.SQL = " INSERT INTO tblRolePrivilegeLink (RolePrivilegeLinkID,PrivilegeID,RoleID,PrivilegeLevel,CreatedDate,ModifiedDate) VALUES (?,?,?,?,?,?)";
				loQuery.Parameters.Add(Convert.ToInt32(loGenerator.GetNextID(poPersistCtx, AUTOID_ROLEPRIVILEGELINK)));
				loQuery.Parameters.Add(Convert.ToInt32(lsPrivileges[i].Trim()));
				loQuery.Parameters.Add(Convert.ToInt32(psRoleID));
				loQuery.Parameters.Add(Convert.ToInt32(lsLevels[i].Trim()));
				loQuery.Parameters.Add(pdtNow);
				loQuery.Parameters.Add(pdtNow);
				liCount += poPersistCtx.ExecuteNonQuery(loQuery);
			}
			return liCount;
		}

		/// <summary>
		/// Appends a secure entity for the entity type code and returns its ID. An empty DB GUID is
		/// stored as NULL, the form core secure entities are looked up by (DBGUID IS NULL).
		/// </summary>
		internal static string AppendSecureEntity(IPersistContext poPersistCtx, string psEntityTypeCode, string psEntityTypeCodeName, string psDBGUID, bool pbIsSystemDefined, DateTime pdtNow)
		{
			string lsID = new CAutoValueGenerator().GetNextID(poPersistCtx, AUTOID_SECUREENTITY);
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " INSERT INTO tblSecureEntity (SecureEntityID,EntityTypeCode,EntityTypeCodeName,DBGUID,IsSystemDefined,CreatedDate,ModifiedDate) VALUES (?,?,?,?,?,?,?)";
			loQuery.Parameters.Add(Convert.ToInt32(lsID));
			loQuery.Parameters.Add(Convert.ToInt32(psEntityTypeCode));
			loQuery.Parameters.Add(psEntityTypeCodeName);
			loQuery.Parameters.Add(string.IsNullOrEmpty(psDBGUID) ? null : psDBGUID);
			loQuery.Parameters.Add(pbIsSystemDefined);
			loQuery.Parameters.Add(pdtNow);
			loQuery.Parameters.Add(pdtNow);
			poPersistCtx.ExecuteNonQuery(loQuery);
			return lsID;
		}

		/// <summary>
		/// Appends one string data row of the enumeration per listed value and label pair.
		/// </summary>
		internal static int AppendStringData(IPersistContext poPersistCtx, string psEnumTypeName, string psDataValues, string psDataLabels, DateTime pdtNow)
		{
			CAutoValueGenerator loGenerator = new CAutoValueGenerator();
			string[] lsValues = psDataValues.Split(',');
			string[] lsLabels = psDataLabels.Split(',');
			int liCount = 0;
			for (int i = 0; i < lsValues.Length && i < lsLabels.Length; i++)
			{
				CPassThroughQuery loQuery = new CPassThroughQuery();
				loQuery.SQL = " INSERT INTO tblStringData (StringDataID,EnumTypeName,DataValue,DataLabel,CreatedDate,ModifiedDate,Deleted) VALUES (?,?,?,?,?,?,?)";
				loQuery.Parameters.Add(Convert.ToInt32(loGenerator.GetNextID(poPersistCtx, AUTOID_STRINGDATA)));
				loQuery.Parameters.Add(psEnumTypeName);
				loQuery.Parameters.Add(Convert.ToInt32(lsValues[i].Trim()));
				loQuery.Parameters.Add(lsLabels[i].Trim());
				loQuery.Parameters.Add(pdtNow);
				loQuery.Parameters.Add(pdtNow);
				loQuery.Parameters.Add(false);
				liCount += poPersistCtx.ExecuteNonQuery(loQuery);
			}
			return liCount;
		}
	}
}
