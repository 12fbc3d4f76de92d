/*
 * Builds the SQL text for attribute-list and document searches, and the WHERE fragments that limit
 * rows to those the current user may reach for one permission bit. Each GetAC* method returns a
 * boolean fragment tested against one entity row. A fragment combines a per-user restriction entry
 * and share entries in tblExtLabelAce with security label entries in tblSecurityLabelAce.
 * PrepareAttributeSQL and PrepareDocTypeSQL take a CQuery and get view placeholders, extending the
 * FROM text and select list through ProcessLinkedEntitiesEx when joins exist. They then add
 * criteria, ORDER BY, DISTINCT and TOP, and return the finished statement.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Data.SqlClient;

using dmsHelper;
using renvevex;
namespace renvevex
{
	internal partial class	CDBMSAccess : IDBAdaptor
	{
		//Return		: String
		//
		//Description	: This is a common fucntion to select the documents when the access is limited to the user and user groups. .

		private string GetACRestrictedOrganizationUnit(int plUserID, int plPrimaryGroupID, string psOUGroups, string psUserGroups, int plPermissionBitValue, 
			string psEntityName, string psPrimaryKey, int plEntityTypeCode)
		{
			// Returns a condition that holds when the user has no restriction entry for the row
			// and is let in by one of three paths. Either the row's owning group is in psOUGroups
			// and no label entry denies the bit, or a label entry grants the bit, or a share entry
			// grants it to the user or their groups. psOUGroups and psUserGroups are pasted into
			// IN lists, so each must be a non-empty comma-separated list of numbers for the SQL to
			// parse.
			string sResult;
			sResult = string.Empty;

			// Entries in tblExtLabelAce are matched on BaseEntityTypeCode, so the caller's type
			// code is replaced by the one GetBaseEntityTypeCode returns before it is written into
			// the SQL.
			plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

			// Restriction test: the row is excluded when tblExtLabelAce holds an entry for this
			// object and base type with PrincipalType 2, PrincipalID equal to the user,
			// AceAccessTypeMask 1 and the bit set. The bit test divides the mask by
			// plPermissionBitValue and takes the result mod 2. With mask 6 and bit value 2, 6 \ 2
			// = 3 and 3 mod 2 = 1, so the bit is set; with bit value 1, 6 mod 2 = 0, so it is not.
			// This isolates a single bit only when plPermissionBitValue is a power of two.
			sResult = " NOT EXISTS (SELECT 1 " 
				+ " FROM  tblExtLabelAce AS R2Me WHERE "
				+ "R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString()
				+ " AND R2Me.PrincipalID = " + plUserID.ToString() 
				+ "  AND R2Me.PrincipalType = 2"
				+ " AND R2Me.AceAccessTypeMask = 1"
				+ " AND (R2Me.PermissionBitMask\\"
				+ plPermissionBitValue.ToString() + ") mod 2 = 1)";

			// Owning-group path: the owning group is in psOUGroups, and the row either has no
			// security label or its label has no entry with the bit clear that matches the user.
			// An entry matches when PrincipalType is 4 and PrincipalID is 1 with the row owned by
			// the user, 2 with the row in the user's primary group, or 3 for anyone. It also
			// matches when PrincipalType is 2 with the user's ID, or 1 with one of psUserGroups.
			// One clearing entry for any matching principal blocks this path.
			sResult = sResult
				+ " AND (       (" + psEntityName + ".OwningGroupID IN (" + psOUGroups + ") AND "
				+ "            (" + psEntityName + ".SecurityLabelID IS NULL "								
				+ "              OR   NOT EXISTS (SELECT 1 "
				+ "                     FROM tblSecurityLabelAce "
				+ "                     WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 0 "
				+ " AND "
				+ "  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")" 
				+ "  OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)"
				+ " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ")" 
				+ " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                       OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "                     )"
				+ "           )"
				+ "       )";


			// The other two paths each admit the row whatever its owning group. The first is a
			// label entry with the bit set for a matching principal. The second is a share entry
			// with AceAccessTypeMask 0 and the bit set, with PrincipalType 2 for the user or 1 for
			// one of psUserGroups. A row with a NULL SecurityLabelID matches no label entry, so it
			// gets in only through the owning-group path or a share. The final parenthesis closes
			// the group opened above, so the restriction test applies to all three paths.
			sResult = sResult
				+ "   OR  EXISTS (SELECT 1 "
				+ "                FROM tblSecurityLabelAce "
				+ "                WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 1 "
				+ " AND "
				+ "  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")" 
				+ "  OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)"
				+ " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ")" 
				+ " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                  OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "               )"
				+ "   OR  EXISTS (SELECT 1 "
				+ "               FROM  tblExtLabelAce AS Share2Me "
				+ "               WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString() 
				+ "  AND Share2Me.AceAccessTypeMask = 0"
				+ " AND (Share2Me.PermissionBitMask\\" + plPermissionBitValue.ToString() + " mod 2) = 1"
				+ " AND "
				+ "  ((Share2Me.PrincipalID = " + plUserID.ToString() + " AND Share2Me.PrincipalType = 2)" 
				+ "                  OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = 1))"
				+ "               )"
				+ "      )";

			// The fragment has no WHERE keyword and no outer parentheses; its top level is NOT
			// EXISTS (...) AND (...).
			return sResult;

		}

		private string GetACOwningGroup(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue, 
			string psEntityName, string psPrimaryKey, int plEntityTypeCode)
		{
			// Returns "OwningGroupID = primary group OR (not restricted AND (label grant OR share
			// grant))". The owning-group test sits outside the parenthesised part, so rows in the
			// user's primary group pass without the restriction and label checks. The fragment has
			// a top-level OR, so it must be parenthesised before it is ANDed with other
			// conditions.
			string sResult;
			sResult = string.Empty;

			plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

			// With psEntityName "tblDocument" and primary group 7 this starts
			// "tblDocument.OwningGroupID = 7".
			sResult = psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString();

			// Same restriction test as the other builders: an entry with AceAccessTypeMask 1 for
			// this user and object, with the bit set, cancels the label and share grants that
			// follow.
			sResult = sResult	+ " OR (       NOT EXISTS (SELECT 1 " 
				+ "                   FROM  tblExtLabelAce AS R2Me "
				+ "                   WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString()
				+ " AND R2Me.PrincipalID = " + plUserID.ToString()
				+ "  AND R2Me.PrincipalType = 2"
				+ " AND R2Me.AceAccessTypeMask = 1"
				+ " AND (R2Me.PermissionBitMask\\"
				+ plPermissionBitValue.ToString() + ") mod 2 = 1)";

			// Grants: a label entry with the bit set for any principal that matches the user
			// (owner, primary owning group, everyone, the user, or one of psUserGroups), or a
			// share entry with AceAccessTypeMask 0 and the bit set for the user or one of their
			// groups. A row outside the primary group with no label and no share entry does not
			// pass.
			sResult = sResult			
				+ "      AND (      "
				+ "            EXISTS (SELECT 1 "
				+ "                    FROM tblSecurityLabelAce "
				+ "                    WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 1 "
				+ "  AND "
				+ "  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")" 
				+ "  OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)"
				+ " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ")" 
				+ " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                      OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "                    )" 
				+ "      OR   EXISTS  (SELECT 1 "
				+ "                     FROM  tblExtLabelAce AS Share2Me "
				+ "                     WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString() 
				+ "  AND Share2Me.AceAccessTypeMask = 0"
				+ " AND (Share2Me.PermissionBitMask\\" + plPermissionBitValue.ToString() + " mod 2) = 1"
				+ " AND "
				+ "  ((Share2Me.PrincipalID = " + plUserID.ToString() + " AND Share2Me.PrincipalType = 2)" 
				+ "                        OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = 1))"
				+ "                    )"
				+ "          )"
				+ "     )";

			return sResult;

		}

		private string GetACRestrictedOG(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue,
			string psEntityName, string psPrimaryKey, int plEntityTypeCode)
		{
			// Same shape as GetACRestrictedOrganizationUnit, except that the owning-group path
			// requires OwningGroupID to equal plPrimaryGroupID instead of falling in an OU group
			// list; the restriction test still covers every path.
			string sResult;
			sResult = string.Empty;

			plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

			sResult = " NOT EXISTS (SELECT 1 "
				+ " FROM  tblExtLabelAce AS R2Me WHERE "
				+ "R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString() 
				+ " AND R2Me.PrincipalID = " + plUserID.ToString()
				+ "  AND R2Me.PrincipalType = 2"
				+ " AND R2Me.AceAccessTypeMask = 1"
				+ " AND (R2Me.PermissionBitMask\\"
				+ plPermissionBitValue.ToString() + ") mod 2 = 1)";

			// Owning-group path: a primary group match plus no label entry that clears the bit for
			// a matching principal. Suppose label L has one entry with PrincipalType 1,
			// PrincipalID 5 and mask 0, and psUserGroups is "5,9". Then 0 \ bit mod 2 = 0, the NOT
			// EXISTS fails, and the row stays only if a later grant matches.
			sResult = sResult
				+ " AND (       (" + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + " AND "
				+ "            (" + psEntityName + ".SecurityLabelID IS NULL "
				+ "              OR   NOT EXISTS (SELECT 1 "
				+ "                     FROM tblSecurityLabelAce "
				+ "                     WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 0 "
				+ " AND "
				+ "  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")"
				+ "  OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)"
				+ " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ")"
				+ " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                       OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "                     )"				
				+ "           )"
				+ "       )";


			// Label or share grants, either of which admits the row whatever its owning group,
			// provided the restriction test above passed.
			sResult = sResult
				+ "   OR  EXISTS (SELECT 1 "
				+ "                FROM tblSecurityLabelAce "
				+ "                WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 1 "
				+ " AND "
				+ "  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")"
				+ "  OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)"
				+ " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ")"
				+ " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                  OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "               )"
				+ "   OR  EXISTS (SELECT 1 "
				+ "               FROM  tblExtLabelAce AS Share2Me "
				+ "               WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString() 
				+ "  AND Share2Me.AceAccessTypeMask = 0"
				+ " AND (Share2Me.PermissionBitMask\\" + plPermissionBitValue.ToString() + " mod 2) = 1"
				+ " AND "
				+ "  ((Share2Me.PrincipalID = " + plUserID.ToString() + " AND Share2Me.PrincipalType = 2)"
				+ "                  OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = 1))"
				+ "               )"
				+ "      )";

			return sResult;
		}

		private string GetACOwner(int plUserID, int plPrimaryGroupID,string psUserGroups, int plPermissionBitValue,
			string psEntityName, string psPrimaryKey, int plEntityTypeCode)
		{
			// Mirrors GetACOwningGroup with ownership in place of group membership. The row passes
			// when OwnerID equals plUserID; otherwise it passes only when no restriction entry
			// exists and a label or share entry grants the bit. Owners therefore skip the
			// restriction and label checks.
			string sResult;
			sResult = string.Empty;

			plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

			// For user 12 on tblDocument this starts "tblDocument.OwnerID = 12"; the top-level OR
			// that follows means the fragment must be parenthesised when combined with AND.
			sResult = psEntityName + ".OwnerID = " + plUserID.ToString();

			// This restriction test guards only the non-owner path inside the parentheses.
			sResult = sResult + " OR (       NOT EXISTS (SELECT 1 "
				+ "                   FROM  tblExtLabelAce AS R2Me "
				+ "                   WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString() 
				+ " AND R2Me.PrincipalID = " + plUserID.ToString()
				+ "  AND R2Me.PrincipalType = 2"
				+ " AND R2Me.AceAccessTypeMask = 1"
				+ " AND (R2Me.PermissionBitMask\\"
				+ plPermissionBitValue.ToString() + ") mod 2 = 1)";

			// Label grant for a matching principal, or a share entry with AceAccessTypeMask 0 and
			// the bit set for the user or one of psUserGroups.
			sResult = sResult
				+ "      AND ("
				+ "            EXISTS (SELECT 1 "
				+ "                    FROM tblSecurityLabelAce "
				+ "                    WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 1 "
				+ " AND "
				+ "  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")"
				+ "  OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)"
				+ " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ")"
				+ " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                      OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "                    )"
				+ "      OR   EXISTS  (SELECT 1 "
				+ "                     FROM  tblExtLabelAce AS Share2Me "
				+ "                     WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString()
				+ "  AND Share2Me.AceAccessTypeMask = 0"
				+ " AND (Share2Me.PermissionBitMask\\" + plPermissionBitValue.ToString() + " mod 2) = 1"
				+ " AND "
				+ "  ((Share2Me.PrincipalID = " + plUserID.ToString() + " AND Share2Me.PrincipalType = 2)"
				+ "                        OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = 1))"
				+ "                    )"
				+ "          )"
				+ "     )";

			return sResult;
		}

		private string GetACRestrictedOwner(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue,
			string psEntityName, string psPrimaryKey, int plEntityTypeCode)
		{
			string sResult;
			sResult = string.Empty;

			// Like GetACRestrictedOG, but the first path requires OwnerID = plUserID. Here
			// ownership alone is not enough, because the restriction test and the label denial
			// check still apply to the owner.
			plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

			sResult = " NOT EXISTS (SELECT 1 "
				+ " FROM  tblExtLabelAce AS R2Me WHERE "
				+ "R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString() 
				+ " AND R2Me.PrincipalID = " + plUserID.ToString()
				+ "  AND R2Me.PrincipalType = 2"
				+ " AND R2Me.AceAccessTypeMask = 1"
				+ " AND (R2Me.PermissionBitMask\\"
				+ plPermissionBitValue.ToString() + ") mod 2 = 1)";

			// Owner path: the user owns the row, and the row has no label or no clearing entry
			// that matches the user. A clearing entry with PrincipalType 4 and PrincipalID 1
			// always matches on this path, since OwnerID equals the user, so such an entry removes
			// the owner's way in.
			sResult = sResult
				+ " AND (       (" + psEntityName + ".OwnerID = " + plUserID.ToString() + " AND "
				+ "            (" + psEntityName + ".SecurityLabelID IS NULL "
				+ "              OR   NOT EXISTS (SELECT 1 "
				+ "                     FROM tblSecurityLabelAce "
				+ "                     WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 0 "
				+ " AND "
				+ "  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")"
				+ "  OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)"
				+ " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ")"
				+ " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                       OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "                     )"
				+ "           )"
				+ "       )";


			// Label or share grants that admit the row even when the user is not its owner.
			sResult = sResult
				+ "   OR  EXISTS (SELECT 1 "
				+ "                FROM tblSecurityLabelAce "
				+ "                WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 1 "
				+ " AND "
				+ "  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")"
				+ "  OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)"
				+ " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ")"
				+ " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                  OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "               )"
				+ "   OR  EXISTS (SELECT 1 "
				+ "                FROM  tblExtLabelAce AS Share2Me "
				+ "                WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString() 
				+ "  AND Share2Me.AceAccessTypeMask = 0"
				+ " AND (Share2Me.PermissionBitMask\\" + plPermissionBitValue.ToString() + " mod 2) = 1"
				+ " AND "
				+ "  ((Share2Me.PrincipalID = " + plUserID.ToString() + " AND Share2Me.PrincipalType = 2)"
				+ "                   OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = 1))"
				+ "               )"
				+ "      )";

			return sResult;
		}

		//Return		: String
		//
		//Description	: This is a common fucntion to select the documents when the access is limited to the user and user groups for share .

		private string GetACShare(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue,
			string psEntityName, string psPrimaryKey, int plEntityTypeCode)
		{
			string sResult;
			sResult = string.Empty;

			// Has no ownership or group path at all: the row passes only when no restriction entry
			// exists and a label entry or a share entry grants the bit. A row with a NULL
			// SecurityLabelID and no share entry never passes.
			plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

			// The restriction test is ANDed with the grants below, so a matching restriction entry
			// overrides any grant.
			sResult = " NOT EXISTS (SELECT 1 "
				+ " FROM  tblExtLabelAce AS R2Me WHERE "
				+ "R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString()
				+ " AND R2Me.PrincipalID = " + plUserID.ToString()
				+ "  AND R2Me.PrincipalType = 2"
				+ " AND R2Me.AceAccessTypeMask = 1"
				+ " AND (R2Me.PermissionBitMask\\"
				+ plPermissionBitValue.ToString() + ") mod 2 = 1)";

			// Grants: a label entry with the bit set for a matching principal, or a share entry
			// with AceAccessTypeMask 0 for the user or one of psUserGroups.
			sResult = sResult
				+ " AND (       EXISTS (SELECT 1 "
				+ "              FROM tblSecurityLabelAce "
				+ "              WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 1 "
				+ " AND "
				+ "  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")"
				+ "  OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)"
				+ " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ")"
				+ " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                 OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "              )" 
				+ " OR   EXISTS  (SELECT 1 "
				+ "                FROM  tblExtLabelAce AS Share2Me "
				+ "                WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString() 
				+ "  AND Share2Me.AceAccessTypeMask = 0"
				+ " AND (Share2Me.PermissionBitMask\\" + plPermissionBitValue.ToString() + " mod 2) = 1"
				+ " AND "
				+ "  ((Share2Me.PrincipalID = " + plUserID.ToString() + " AND Share2Me.PrincipalType = 2)"
				+ "                   OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = 1))"
				+ "               )"
				+ "     )";

			return sResult;

		}

		private string PrepareAttributeSQL(IPersistContext poDB, CQuery poQuery)
		{
			CFieldList loFieldList;
			IField loField;
			bool blnUniqueID;
			string lstrEntityBaseTable;
			string lstrWhereClause, lstrStrippedWhereClause;
			string lstrOrderByClause;
			string lstrSelect;
			string lstrEntityName;
			string lstrIdentifiedBy;
			string lstrStrippedOrderByClause;

			IDB loDB;
			CEntity loEntity;
			QueryView loQueryView;
			string lstrTempIdentifiedBy;
			// Resolves the entity, takes the select list and FROM text from GetViewPlaceHolders,
			// and lets ProcessLinkedEntitiesEx extend them for joins. It then adds criteria, ORDER
			// BY, DISTINCT and TOP. No access condition is added here; rows are filtered only by
			// the query criteria and the conditions produced for linked entities.
			loDB = (IDB)poDB;

			blnUniqueID = false;
			lstrStrippedWhereClause = string.Empty;
			lstrIdentifiedBy = string.Empty;

			lstrEntityName = poQuery.EntityName;
			// The entity resolved here supplies the attribute list used for sorting and, for the
			// full column set, the base table name.
			loEntity = loDB.Schema.Entities.GetEntityBySchemaName(lstrEntityName);

			loQueryView = GetViewPlaceHolders(loDB, loEntity, poQuery);

			// The chosen name prefixes the criteria and ORDER BY columns, so it must exist as a
			// table or alias in the FROM text that GetViewPlaceHolders supplies for the same
			// column set.
			if (poQuery.ColumnSet == ColumnSetEnum.csUnique || poQuery.ColumnSet == ColumnSetEnum.csCustom ||
				poQuery.ColumnSet == ColumnSetEnum.csCompact)
			{
				//select one record per fieldlist
				lstrEntityBaseTable = "FieldList_Ext";
			}
			else
			{
				//select all records in fieldlist associated with fieldlist
				lstrEntityBaseTable = loEntity.SchemaName;
			}

			lstrSelect = loQueryView.DERIVED_TABLE_SELECT;
			string vstrFieldListView;
			vstrFieldListView = loQueryView.DERIVED_TABLE_FROM;

			// ProcessLinkedEntitiesEx returns the extended FROM text and updates, by reference,
			// the select list, the extra join conditions in lstrStrippedWhereClause and
			// blnUniqueID, which later turns on DISTINCT.
			if (poQuery.Joins.Count > 0) //means has join clause, call processlinkedentities to deal with it
			{
				int iOpenBraces = 0;
				vstrFieldListView = ProcessLinkedEntitiesEx(loDB, loEntity, vstrFieldListView, poQuery.Parameters,
					poQuery.ColumnSet, "", poQuery.Joins, ref iOpenBraces, ref lstrStrippedWhereClause, ref lstrSelect, ref blnUniqueID);
				// An explicit AllowDuplicate request overrides what join processing set, so no
				// DISTINCT is emitted.
				if (poQuery.Distinct == DistinctEnum.AllowDuplicate)
				{
					blnUniqueID = false;
				}
			}

			CMSAccessConditionBuilder loCondBuilder;
			loCondBuilder = new CMSAccessConditionBuilder();
			// Criteria are rendered with lstrEntityBaseTable as the column prefix; an empty result
			// means the query has no criteria.
			lstrWhereClause = loCondBuilder.ToStringHashCode(poDB, poQuery.Criteria, poQuery.Parameters, loEntity, lstrEntityBaseTable);
			// Criteria "A" and join condition "B" give " WHERE A AND (B)". With no criteria the
			// result is " WHERE B", and with neither the clause stays empty, so no WHERE keyword
			// is written.
			if (lstrWhereClause.Length > 0)
			{
				lstrWhereClause = " WHERE " + lstrWhereClause;
				if (lstrStrippedWhereClause.Length > 0)
				{
					lstrWhereClause = lstrWhereClause + " AND (" + lstrStrippedWhereClause + ")";
				}
			}
			else
			{
				if (lstrStrippedWhereClause.Length > 0)
				{
					lstrWhereClause = " WHERE " + lstrStrippedWhereClause;
				}
			}

			lstrOrderByClause = string.Empty;

			// Count queries get no ORDER BY.
			if (poQuery.ColumnSet != ColumnSetEnum.csCount)
			{
				//Read through fieldlist collection, construct order by clause
				loFieldList = loEntity.Attributes;

				foreach (COrderExpression loOrderExpression in poQuery.OrderBy)
				{
					loField = loFieldList.GetAttributeBySchemaName(loOrderExpression.AttributeName);

					// A virtual attribute is sorted by the attribute named in its AttributeOf.
					if (loField.IsVirtual)
					{
						loField = loFieldList.Item(loField.AttributeOf.ToString());
					}

					// Every term is written with a leading comma; the first comma is stripped
					// after the loop.
					if (loOrderExpression.SortOrder == SortOrderEnum.soAscending)
					{
						lstrOrderByClause = lstrOrderByClause + ","
							+ lstrEntityBaseTable + "." + loField.SchemaName + " ASC";
					}
					else
					{
						lstrOrderByClause = lstrOrderByClause + ","
							+ lstrEntityBaseTable + "." + loField.SchemaName + " DESC";
					}
				}

				// Sorting by Name descending gives "FieldList_Ext.Name
				// DESC,FieldList_Ext.FieldListID ASC". The FieldListID term is appended whenever
				// any sort term exists, so rows with equal sort values keep a repeatable order.
				if (lstrOrderByClause.Length != 0)
				{
					//remove first comma 
					lstrOrderByClause = lstrOrderByClause.Substring(1);
					//add the object id into sort criteria to ensure stable identifier
					lstrOrderByClause = lstrOrderByClause + "," + lstrEntityBaseTable + ".FieldListID ASC";
					if (blnUniqueID)
					{
						//For distinct queries, order by must be on a column in the select list.
						//we need something that is equivalent to adding an additional order by
						//condition of fieldlsistid, because we cannot really add a fake column
						//to select list on an existing dist select
						lstrStrippedOrderByClause = string.Empty;
						// The example clause becomes ",FieldList_Ext.Name
						// ,FieldList_Ext.FieldListID " and is appended to the select list, so the
						// DISTINCT select contains every ORDER BY column.
						lstrStrippedOrderByClause = "," + lstrOrderByClause;
						lstrStrippedOrderByClause = lstrStrippedOrderByClause.Replace(" ASC", " ");
						lstrStrippedOrderByClause = lstrStrippedOrderByClause.Replace(" DESC", " ");
						lstrSelect = lstrSelect + lstrStrippedOrderByClause;
					}
					lstrOrderByClause = " ORDER BY " + lstrOrderByClause;
				}
			}

			if (blnUniqueID)
			{
				lstrIdentifiedBy = " DISTINCT ";
			}

			// MaxRows of -1 means no row limit; any other value becomes a TOP clause, for example
			// 50 gives " TOP 50 ".
			if (poQuery.MaxRows != -1)
			{
				lstrTempIdentifiedBy = " TOP " + poQuery.MaxRows.ToString() + " ";
			}
			else
			{
				// A null string concatenates as empty, and String.Replace with a null replacement
				// removes the %0 marker below.
				lstrTempIdentifiedBy = null;
			}

			string strSQL;
			// The pieces come out as SELECT, then DISTINCT, then TOP n, which is the order SQL
			// requires.
			strSQL = "SELECT " + lstrIdentifiedBy + lstrTempIdentifiedBy + lstrSelect
					+ " FROM " + vstrFieldListView + lstrWhereClause + lstrOrderByClause;
			if (poQuery.ColumnSet == ColumnSetEnum.csUnique || poQuery.ColumnSet == ColumnSetEnum.csCustom ||
				poQuery.ColumnSet == ColumnSetEnum.csCompact)
			{
				// For these column sets the view SQL from GetViewPlaceHolders gets the WHERE and
				// ORDER BY appended, and its %0 marker receives the TOP clause.
				lstrSelect = loQueryView.ENTITY_VIEW_SQL + lstrWhereClause + lstrOrderByClause;

				lstrSelect = lstrSelect.Replace("%0", lstrTempIdentifiedBy);
			}
			else
			{
				lstrSelect = strSQL;
			}

			return lstrSelect;
		}

		private string PrepareDocTypeSQL(IPersistContext poDB, CQuery poQuery)
		{
			CEntity loEntity;
			CFieldList loFieldList;
			IField loField;


			bool blnUniqueID;
			bool blnOrderBySpecified;
			string lstrStrippedWhereClause;
			string lstrLinkedWhereClause;
			string lstrEntityBaseTable;
			string lstrWhereClause;
			string lstrOrderByClause;
			string lstrSelect;
			string lstrEntityName;
			string lstrIdentifiedBy;
			string lstrStrippedOrderByClause;
			string lstrDerivedOrderByClause;
			string lstrTempIdentifiedBy;
			IDB loDB;
			QueryView loQueryView;


			// Adds the MarkForDeletion filter and the access condition for the user's view
			// permission. It keeps two ORDER BY lists: one on the real tables for the inner query,
			// one on vtblDocument for the outer query. For the unique, custom and compact column
			// sets, the inner statement is substituted into ENTITY_VIEW_SQL at DERIVED_TABLE_PH
			// and the outer order is appended.
			loDB = (IDB)poDB;

			blnUniqueID = false;
			lstrLinkedWhereClause = string.Empty;
			lstrDerivedOrderByClause = string.Empty;
			lstrIdentifiedBy = string.Empty;

			lstrEntityName = poQuery.EntityName;
			loEntity = loDB.Schema.Entities.GetEntityBySchemaName(lstrEntityName);

			loQueryView = GetViewPlaceHolders(loDB, loEntity, poQuery);

			// sMarkedForDeletion selects only documents whose MarkForDeletion is non-zero; every
			// other search mode selects only those where it is zero.
			if (poQuery.SearchMode == SearchModeEnum.sMarkedForDeletion)
			{
				lstrStrippedWhereClause = " tblDocument.MarkForDeletion <> 0 ";
			}
			else
			{
				lstrStrippedWhereClause = " tblDocument.MarkForDeletion = 0 ";
			}

			lstrSelect = loQueryView.DERIVED_TABLE_SELECT;

			string vstrDerivedTable;
			vstrDerivedTable = loQueryView.DERIVED_TABLE_FROM;

			// Join processing writes its conditions to lstrLinkedWhereClause, kept apart from the
			// deletion filter already held in lstrStrippedWhereClause.
			if (poQuery.Joins.Count > 0)
			{
				//means has join clause, call processlinkedentities to deal with it
				int iOpenBraces = 0;
				//recursively deal with all other entities.
				vstrDerivedTable = ProcessLinkedEntitiesEx(loDB, loEntity, vstrDerivedTable, poQuery.Parameters, poQuery.ColumnSet,
					"", poQuery.Joins, ref iOpenBraces, ref lstrLinkedWhereClause, ref lstrSelect, ref blnUniqueID);
				if (poQuery.Distinct == DistinctEnum.AllowDuplicate)
				{
					blnUniqueID = false;
				}
			}

			CMSAccessConditionBuilder loCondBuilder;
			loCondBuilder = new CMSAccessConditionBuilder();

			// Criteria are rendered with an empty table prefix, unlike PrepareAttributeSQL.
			lstrWhereClause = loCondBuilder.ToStringHashCode(poDB, poQuery.Criteria, poQuery.Parameters, loEntity, "");
			string strAccessCondition = string.Empty;

			CAuthorizationManager loAuthMan;
			loAuthMan = new CAuthorizationManager();

			CUserAccount loUser;
			loUser = loDB.Session.WhoAmI;
			// The permission value is the result of AllowAccessEx for the view privilege on this
			// entity, cast to int, and the group lists come from GetString. The fragment is built
			// against tblDocument keyed by DocumentID.
			strAccessCondition = AccessCheckCondition(loUser.UserID, loUser.PrimaryGroup.ID, loUser.OUGroups.GetString(),
				loUser.UserGroups.GetString(), (int)loAuthMan.AllowAccessEx(loDB.Session.WhoAmI, loEntity, PrivilegeGroupEnum.pView),
				2, "tblDocument", "DocumentID", loEntity.EntityTypeCode);

			// Criteria "C" and access fragment "P" give "C AND (P) AND (
			// tblDocument.MarkForDeletion = 0 )"; with no criteria the result is "(P) AND (
			// tblDocument.MarkForDeletion = 0 )".
			if (lstrWhereClause.Length != 0)
			{
				if (strAccessCondition.Length != 0)
				{
					lstrWhereClause = lstrWhereClause + " AND (" + strAccessCondition + ")";
				}
				if (lstrStrippedWhereClause.Length != 0)
				{
					lstrWhereClause = lstrWhereClause + " AND (" + lstrStrippedWhereClause + ")";
				}
			}
			else
			{
				if (strAccessCondition.Length != 0)
				{
					lstrWhereClause = "(" + strAccessCondition + ")";
					if (lstrStrippedWhereClause.Length != 0)
					{
						lstrWhereClause = lstrWhereClause + " AND (" + lstrStrippedWhereClause + ")";
					}
				}
				else if (lstrStrippedWhereClause.Length != 0)
				{
					lstrWhereClause = "(" + lstrStrippedWhereClause + ")";
				}

			}

			// Linked-entity conditions go last: " WHERE ... AND (L)", or " WHERE L" when nothing
			// else was built.
			if (lstrWhereClause.Length != 0)
			{
				lstrWhereClause = " WHERE " + lstrWhereClause;
				if (lstrLinkedWhereClause.Length > 0) {
					lstrWhereClause = lstrWhereClause + " AND (" + lstrLinkedWhereClause + ")";
				}
			}
			else if (lstrLinkedWhereClause.Length > 0)
			{
				lstrWhereClause = " WHERE " + lstrLinkedWhereClause;
			}

			lstrOrderByClause = string.Empty;

			if (poQuery.ColumnSet != ColumnSetEnum.csCount)
			{
				blnOrderBySpecified = false;
				loFieldList = loEntity.Attributes;

				foreach (COrderExpression loOrderExpression in poQuery.OrderBy)
				{
					loField = loFieldList.GetAttributeBySchemaName(loOrderExpression.AttributeName);

					if (loField.IsVirtual)
					{
						loField = loFieldList.Item(loField.AttributeOf.ToString());
					}

					// loEntity is reassigned to the entity that owns each sort field, so inherited
					// fields are prefixed with their own table; after this loop it no longer
					// refers to the queried entity.
					loEntity = loDB.Schema.Entities.Item(loField.EntityID.ToString());
					// supports inheritance
					if (loEntity.OID < 0)
					{
						// Entities with a negative OID take their table name from
						// GetVirtualEntitySchemaName instead of their schema name.
						lstrEntityBaseTable = moddmsHelper.GetVirtualEntitySchemaName(loEntity.SchemaName);
					}
					else
					{
						lstrEntityBaseTable = loEntity.SchemaName;
					}

					// Each field yields two terms in the same direction and position: one on its
					// real table for the inner query and one on vtblDocument for the outer query.
					if (loOrderExpression.SortOrder == SortOrderEnum.soAscending)
					{
						lstrOrderByClause = lstrOrderByClause + ","
							+ lstrEntityBaseTable + "." + loField.SchemaName + " ASC";
						lstrDerivedOrderByClause = lstrDerivedOrderByClause + ",vtblDocument." + loField.SchemaName + " ASC";
					}
					else
					{
						lstrOrderByClause = lstrOrderByClause + ","
							+ lstrEntityBaseTable + "." + loField.SchemaName + " DESC";
						lstrDerivedOrderByClause = lstrDerivedOrderByClause + ",vtblDocument." + loField.SchemaName + " DESC";
					}

					// The check ignores case, so sorting by DocumentID in any casing stops the
					// tiebreaker below from being added a second time.
					if (loField.SchemaName.ToLower() == "documentid")
					{
						blnOrderBySpecified = true;
					}

				}
				//got the order by fields

				//clean up
				if (lstrOrderByClause.Length > 0)
				{
					// Both lists grow together, so both are non-empty here and each loses its
					// leading comma.
					lstrDerivedOrderByClause = lstrDerivedOrderByClause.Substring(1);
					lstrOrderByClause = lstrOrderByClause.Substring(1);

					// When Title belongs to tblDocument, sorting by it ascending gives
					// "tblDocument.Title ASC,tblDocument.DocumentID ASC" and "vtblDocument.Title
					// ASC,vtblDocument.DocumentID ASC".
					if (!blnOrderBySpecified)
					{
						lstrOrderByClause = lstrOrderByClause + ",tblDocument.DocumentID ASC";
						lstrDerivedOrderByClause = lstrDerivedOrderByClause + ",vtblDocument.DocumentID ASC";
					}

					if (blnUniqueID)
					{
						//For distinct queries, order by must be on a column in the select list.
						//we need something that is equivalent to adding an additional order by
						//condition of doctypeid, because we cannot really add a fake column
						//to select list on an existing dist select
						lstrStrippedOrderByClause = string.Empty;
						// The table-side list, stripped of ASC and DESC, is appended to the select
						// list, for example ",tblDocument.Title ,tblDocument.DocumentID ", so
						// DISTINCT can sort by those columns.
						lstrStrippedOrderByClause = "," + lstrOrderByClause;
						lstrStrippedOrderByClause = lstrStrippedOrderByClause.Replace(" ASC", " ");
						lstrStrippedOrderByClause = lstrStrippedOrderByClause.Replace(" DESC", " ");
						lstrSelect = lstrSelect + lstrStrippedOrderByClause;
					}
					lstrOrderByClause = " ORDER BY " + lstrOrderByClause;
					lstrDerivedOrderByClause = " ORDER BY " + lstrDerivedOrderByClause;
				}
			}

			if (blnUniqueID)
			{
				lstrIdentifiedBy = " DISTINCT ";
			}

			// MaxRows of -1 means no row limit; any other value becomes " TOP n ".
			if (poQuery.MaxRows != -1)
			{
				lstrTempIdentifiedBy = " TOP " + poQuery.MaxRows.ToString() + " ";
			}
			else
			{
				lstrTempIdentifiedBy = string.Empty;
			}

			string strSQL;
			// Inner statement: SELECT, DISTINCT, TOP, the select list, the extended FROM, the
			// combined WHERE and the table-side ORDER BY.
			strSQL = "SELECT " + lstrIdentifiedBy + lstrTempIdentifiedBy
				+ lstrSelect + " FROM " + vstrDerivedTable + lstrWhereClause + lstrOrderByClause;

			if (poQuery.ColumnSet == ColumnSetEnum.csUnique || poQuery.ColumnSet == ColumnSetEnum.csCustom ||
				poQuery.ColumnSet == ColumnSetEnum.csCompact)
			{
				// The whole inner SELECT replaces the DERIVED_TABLE_PH marker in ENTITY_VIEW_SQL,
				// and the outer query is sorted by the vtblDocument terms. This is because an
				// ORDER BY inside a derived table does not fix the order of the outer result.
				lstrSelect = loQueryView.ENTITY_VIEW_SQL;
				lstrSelect = lstrSelect.Replace(loQueryView.DERIVED_TABLE_PH, strSQL);
				lstrSelect = lstrSelect + lstrDerivedOrderByClause;
			}
			else
			{
				// Other column sets return the inner statement directly, sorted by the table-side
				// terms.
				lstrSelect = strSQL;
			}

			return lstrSelect;
		}
	}

}
