/*
 * Generates MySQL statement text by joining strings. Six filter builders each return a boolean
 * fragment that tests one row of a caller-named table, found by its key column, against the
 * current user, primary group and group lists. They use tblSecurityLabelAce rows for the row's
 * SecurityLabelID and tblExtLabelAce rows for the row itself, and differ only in their ownership
 * test and in whether the ext-label exclusion also covers it. PrepareAttributeSQL and
 * PrepareDocTypeSQL turn a CQuery into one SELECT: view placeholders give the base select list and
 * FROM, linked entities add joins, extra conditions and possibly DISTINCT, and then WHERE, ORDER
 * BY and LIMIT are appended. PrepareDocTypeSQL also reads the identity from the session and passes
 * it to AccessCheckCondition.
 */
using System;
using System.Data;
using System.Linq;
using dmsHelper;

namespace renvevex
{
    internal partial class CDBMySQL : IDBAdaptor
    {
        #region DbAdaptor Methods
        
        #region SQL builder

        /// <summary>
        /// Gets a where filter for checking access control. 
        /// restricted organization unit check
        /// </summary>
        /// <param name="plUserID"></param>
        /// <param name="plPrimaryGroupID"></param>
        /// <param name="psOUGroups"></param>
        /// <param name="psUserGroups"></param>
        /// <param name="plPermissionBitValue"></param>
        /// <param name="psEntityName"></param>
        /// <param name="psPrimaryKey"></param>
        /// <param name="plEntityTypeCode"></param>
        /// <returns></returns>
        private string GetACRestrictedOrganizationUnit(int plUserID,
                                                       int plPrimaryGroupID,
                                                       string psOUGroups,
                                                       string psUserGroups,
                                                       int plPermissionBitValue,
                                                       string psEntityName,
                                                       string psPrimaryKey,
                                                       int plEntityTypeCode)
        {
            // Produces NOT EXISTS(inherit ACE) AND (OU branch OR label grant OR share). A row
            // passes when no atInherit tblExtLabelAce row gives this user all requested bits on
            // it, and at least one of three holds. First, its owning group is in psOUGroups and
            // its label, if any, has no matching ACE lacking all requested bits. Second, its label
            // has a matching ACE with all bits. Third, an atSpecific ext ACE gives the row to the
            // user or one of psUserGroups with all bits.
            string oBuilder = string.Empty;


            // The ext-label subqueries compare against BaseEntityTypeCode, so the given code is
            // replaced by the base code from GetBaseEntityTypeCode before it is written into both
            // tblExtLabelAce subqueries.
            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);
            
            //R2me extlabel ACE check
            oBuilder = " NOT EXISTS (SELECT 1 "
                          + " FROM  tblExtLabelAce AS R2Me "
                          + " WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                          + " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " "
                          + " AND R2Me.PrincipalID = " + plUserID + "  "
                          + " AND R2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " "
                          + " AND R2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atInherit + " "
                          + " AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ""
                          + ")";

            // First alternative: owning-group membership. psOUGroups and psUserGroups are pasted
            // into IN lists, so each must be a non-empty comma-separated list of numeric IDs; an
            // empty string yields IN (), which MySQL rejects. A NULL SecurityLabelID passes.
            // Otherwise the row fails this branch if any label ACE for a matching principal has
            // none of the requested bits. Example with plPermissionBitValue 6: a mask of 1 gives
            // 1&6 = 0 and blocks, while a mask of 2 gives 2, so it neither blocks here nor grants
            // below.
            oBuilder = oBuilder + " AND ( "
                           + "       (" + psEntityName + ".OwningGroupID IN (" + psOUGroups + ") "
                           + "       AND "
                           + "       (" + psEntityName + ".SecurityLabelID IS NULL "
                           + "         OR  "
                           + "         NOT EXISTS (SELECT 1  "
                           + " 					FROM tblSecurityLabelAce "
                           + " 					WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID "
                           + " 					AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = 0 "
                           + " 					AND "
                           + " 					("
                           + " 					     (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piEveryone + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwnerID = " + plUserID + ")"
                           + " 					      OR (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piAnonymousUser + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + ") "
                           + " 					       OR  (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piGroupAdmin + " AND  tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") "
                           + " 					       OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") "
                           + " 					       OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))"
                           + " 					)"
                           + " 					)"
                           + "           )"
                           + "       )";

            // These two alternatives do not depend on ownership. The first is a label ACE for a
            // matching principal holding every requested bit, tested as (mask & v) = v, so with v
            // = 6 a mask of 7 qualifies and a mask of 4 does not. The second is an atSpecific ext
            // ACE naming the user or one of psUserGroups with every bit. The label principal tests
            // match those above: piEveryone only when OwnerID is the user, piAnonymousUser always,
            // and piGroupAdmin only when OwningGroupID is the primary group, plus direct user and
            // group ACEs.
            oBuilder = oBuilder + "   OR  EXISTS (SELECT 1 "
               + "                FROM tblSecurityLabelAce "
               + "                WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID "
               + "                AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
               + "                AND "
               + "                ("
               + "                    (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piEveryone + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwnerID = " + plUserID + ")"
               + "                    OR (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piAnonymousUser + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + ") "
               + "                    OR  (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piGroupAdmin + " AND  tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") "
               + "                    OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") "
               + "                    OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))"
               + "                )"
               + "               )"
               //R2me extlabel ACE check
               + "   OR  EXISTS (SELECT 1 "
                         + "               FROM  tblExtLabelAce AS Share2Me "
                         + "               WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                         + "               AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + "  "
                         + "               AND Share2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atSpecific + " "
                         + "               AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
                         + "               AND "
                         + "               ("
                         + "                   (Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + ")"
                         + "                   OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + ")"
                         + "               )"
                         + "              )";

            // Closes the parenthesis opened by " AND ( ", so the three alternatives are ORed
            // inside it and the leading NOT EXISTS applies to all of them.
            oBuilder = oBuilder + "     )";

            return oBuilder;
        }

        /// <summary>
        /// Produces OwningGroupID = primary group OR (NOT EXISTS(inherit ACE) AND (label grant OR
        /// share)). Rows owned by the user's primary group pass outright, skipping the ext
        /// exclusion and the label deny test that GetACRestrictedOG applies. Any other row needs a
        /// label ACE or an atSpecific share that carries all requested bits. The top-level OR has
        /// no outer parentheses, so a caller must wrap the result before ANDing it with other
        /// conditions; otherwise the AND binds only to the second branch.
        /// </summary>
        private string GetACOwningGroup(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue, string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            string oBuilder = string.Empty;

            // Converted to the base type code because tblExtLabelAce rows are matched on
            // BaseEntityTypeCode.
            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

            //R2me extlabel ACE check
            oBuilder = psEntityName + ".OwningGroupID = " + plPrimaryGroupID;
            // Opens the branch for rows outside the primary group. Its NOT EXISTS requires that
            // the user has no atInherit ext ACE with all requested bits on the row. The
            // parenthesis opened here is closed by the final "     )" appended below.
            oBuilder = oBuilder + " OR (       NOT EXISTS (SELECT 1 "
                          + "                   FROM  tblExtLabelAce AS R2Me "
                          + "                   WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                          + "                   AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " "
                          + "                   AND R2Me.PrincipalID = " + plUserID + "  "
                          + "                   AND R2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " "
                          + "                   AND R2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atInherit + " "
                          + "                   AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ""
                          + "                 ) ";
            // A row with a NULL SecurityLabelID never satisfies this EXISTS, because comparing
            // NULL for equality is unknown, so such rows can only be reached through the share
            // check that follows.
            oBuilder = oBuilder
                    + "      AND ("
               + "            EXISTS (SELECT 1 "
               + "                    FROM tblSecurityLabelAce "
               + "                    WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID "
               + "                    AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
               + "                    AND "
               + "                    ("
               + "                        (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piEveryone + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwnerID = " + plUserID + ")"
               + "                       OR (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piAnonymousUser + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + ") "
               + "                       OR  (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piGroupAdmin + " AND  tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") "
               + "                       OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") "
               + "                       OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))"
               + "                    )"
               + "                   )";

            // Adds the share alternative and then two closing parentheses: the first ends the AND
            // ( group opened above and the second ends the OR ( group. Both subquery alternatives
            // therefore sit under the NOT EXISTS.
            oBuilder = oBuilder
                          + "      OR   EXISTS  (SELECT 1 "
                          + "                     FROM  tblExtLabelAce AS Share2Me "
                          + "                     WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                          + "                     AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + "  "
                          + "                     AND Share2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atSpecific + " "
                          + "                     AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
                          + "                     AND "
                          + "                     ("
                          + "                        (Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + ")"
                          + "                        OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + ")"
                          + "                    )"
                          + "                   )"
                          + "          )"
                          //R2me extlabel ACE check
                          + "     )";

            return oBuilder;
        }

        /// <summary>
        /// Gets a where filter for checking access control. 
        /// restricted owning group check
        /// </summary>
        /// <param name="plUserID"></param>
        /// <param name="plPrimaryGroupID"></param>
        /// <param name="psUserGroups"></param>
        /// <param name="plPermissionBitValue"></param>
        /// <param name="psEntityName"></param>
        /// <param name="psPrimaryKey"></param>
        /// <param name="plEntityTypeCode"></param>
        /// <returns></returns>
        private string GetACRestrictedOG(int plUserID,
                                               int plPrimaryGroupID,
                                               string psUserGroups,
                                               int plPermissionBitValue,
                                               string psEntityName,
                                               string psPrimaryKey,
                                               int plEntityTypeCode)
        {
            // Same shape as GetACRestrictedOrganizationUnit, except that the ownership alternative
            // requires OwningGroupID to equal plPrimaryGroupID instead of being in an OU list.
            // Every alternative, including that one, sits under the leading NOT EXISTS. So an
            // atInherit ext ACE for the user with all requested bits hides the row even from its
            // owning group, which is the difference from GetACOwningGroup.
            string oBuilder = string.Empty;


            // Base code, matched against tblExtLabelAce.BaseEntityTypeCode in both ext subqueries.
            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);
            
            //R2me extlabel ACE check
            oBuilder = " NOT EXISTS (SELECT 1 "
                          + " FROM  tblExtLabelAce AS R2Me "
                          + " WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                          + " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " "
                          + " AND R2Me.PrincipalID = " + plUserID + "  "
                          + " AND R2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " "
                          + " AND R2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atInherit + " "
                          + " AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ""
                          + ")";

            // Owning-group alternative: the primary group must own the row, and its label, when
            // set, must hold no ACE for a matching principal whose mask shares no bit with
            // plPermissionBitValue. With plPermissionBitValue 4, a group ACE of mask 3 (3&4 = 0)
            // removes the row from this branch even though the group owns it. A row with no label
            // passes this branch.
            oBuilder = oBuilder + " AND ( "
                           + "       (" + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + " "
                           + "       AND "
                           + "       (" + psEntityName + ".SecurityLabelID IS NULL "
                           + "         OR  "
                           + "         NOT EXISTS (SELECT 1  "
                           + " 					FROM tblSecurityLabelAce "
                           + " 					WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID "
                           + " 					AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = 0 "
                           + " 					AND "
                           + " 					("
                           + " 					     (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piEveryone + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwnerID = " + plUserID + ")"
                           + " 					     OR (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piAnonymousUser + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + ") "
                           + " 					     OR  (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piGroupAdmin + " AND  tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") "
                           + " 					     OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") "
                           + " 					     OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))"
                           + " 					)"
                           + " 					)"
                           + "           )"
                           + "       )";

            // Label grant and share alternatives, the same as in the other filters. Either one
            // admits the row whatever its owning group, as long as the NOT EXISTS at the top
            // holds.
            oBuilder = oBuilder + "   OR  EXISTS (SELECT 1 "
               + "                FROM tblSecurityLabelAce "
               + "                WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID "
               + "                AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
               + "                AND "
               + "                ("
               + "                    (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piEveryone + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwnerID = " + plUserID + ")"
               + "                    OR (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piAnonymousUser + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + ") "
               + "                    OR  (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piGroupAdmin + " AND  tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") "
               + "                    OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") "
               + "                    OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))"
               + "                )"
               + "               )"
               //R2me extlabel ACE check
               + "   OR  EXISTS (SELECT 1 "
                         + "               FROM  tblExtLabelAce AS Share2Me "
                         + "               WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                         + "               AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + "  "
                         + "               AND Share2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atSpecific + " "
                         + "               AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
                         + "               AND "
                         + "               ("
                         + "                   (Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + ")"
                         + "                   OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + ")"
                         + "               )"
                         + "              )";

            // Closes the AND ( group holding the three alternatives.
            oBuilder = oBuilder + "     )";

            return oBuilder;
        }


        /// <summary>
        /// Produces OwnerID = user OR (NOT EXISTS(inherit ACE) AND (label grant OR share)). The
        /// record owner always passes, regardless of labels or ext ACEs. For other rows the rules
        /// match GetACOwningGroup. The result has a bare top-level OR and needs parentheses when it
        /// is combined with AND. plPrimaryGroupID is only used in the piGroupAdmin label principal
        /// test.
        /// </summary>
        private string GetACOwner(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue, string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            string oBuilder = string.Empty;

            // Converted to the base code used by tblExtLabelAce rows.
            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

            //R2me extlabel ACE check
            oBuilder = psEntityName + ".OwnerID = " + plUserID;
            // The branch for non-owners begins here; its opening parenthesis is closed by the last
            // string appended before the return.
            oBuilder = oBuilder + " OR (       NOT EXISTS (SELECT 1 "
                                + "                   FROM  tblExtLabelAce AS R2Me "
                                + "                   WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                                + "                   AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " "
                                + "                   AND R2Me.PrincipalID = " + plUserID + "  "
                                + "                   AND R2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " "
                                + "                   AND R2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atInherit + " "
                                + "                   AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ""
                             + "                 ) ";
            // Label grant for non-owners: an ACE on the row's label, held by one of the listed
            // principals, that carries every requested bit. The principals are piAnonymousUser,
            // the group-admin principal when the owning group is the primary group, the user, or
            // one of psUserGroups.
            oBuilder = oBuilder
                    + "      AND ("
                          + "            EXISTS (SELECT 1 "
                          + "                    FROM tblSecurityLabelAce "
                          + "                    WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID "
                          + "                    AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
                          + "                    AND "
                          + "                    ("
                          + "                        (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piEveryone + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwnerID = " + plUserID + ")"
                          + "                       OR (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piAnonymousUser + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + ") "
                          + "                       OR  (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piGroupAdmin + " AND  tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") "
                          + "                       OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") "
                          + "                       OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))"
                          + "                    )"
                          + "                   )";

            // Share alternative for non-owners, followed by the parentheses that close the AND (
            // and OR ( groups in that order.
            oBuilder = oBuilder
                          + "      OR   EXISTS  (SELECT 1 "
                          + "                     FROM  tblExtLabelAce AS Share2Me "
                          + "                     WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                          + "                     AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + "  "
                          + "                     AND Share2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atSpecific + " "
                          + "                     AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
                          + "                     AND "
                          + "                     ("
                          + "                        (Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + ")"
                          + "                        OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + ")"
                          + "                    )"
                          + "                   )"
                          + "          )"
                          //R2me extlabel ACE check
                          + "     )";

            return oBuilder;
        }

        /// <summary>
        /// Gets a where filter for checking access control. 
        /// restricted owner check
        /// </summary>
        /// <param name="plUserID"></param>
        /// <param name="plPrimaryGroupID"></param>
        /// <param name="psUserGroups"></param>
        /// <param name="plPermissionBitValue"></param>
        /// <param name="psEntityName"></param>
        /// <param name="psPrimaryKey"></param>
        /// <param name="plEntityTypeCode"></param>
        /// <returns></returns>
        private string GetACRestrictedOwner(int plUserID,
                                               int plPrimaryGroupID,
                                               string psUserGroups,
                                               int plPermissionBitValue,
                                               string psEntityName,
                                               string psPrimaryKey,
                                               int plEntityTypeCode)
        {
            // Same shape as GetACRestrictedOG, with OwnerID = plUserID as the ownership
            // alternative. Even the owner is excluded when an atInherit ext ACE for the user
            // carries all requested bits. An owned row whose label has a matching ACE with none of
            // the requested bits fails the ownership branch, and must then qualify through a label
            // grant or a share.
            string oBuilder = string.Empty;


            // Base code for the BaseEntityTypeCode comparisons in the ext subqueries.
            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);
            //R2me extlabel ACE check
            oBuilder = " NOT EXISTS (SELECT 1 "
                          + " FROM  tblExtLabelAce AS R2Me "
                          + " WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                          + " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " "
                          + " AND R2Me.PrincipalID = " + plUserID + "  "
                          + " AND R2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " "
                          + " AND R2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atInherit + " "
                          + " AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ""
                          + ")";

            // Owner alternative. Inside the label subquery, the piEveryone test compares OwnerID
            // with the user again, so for an owned row an ACE for that principal lacking the
            // requested bits always blocks. Example with plPermissionBitValue 1: a piEveryone ACE
            // with mask 6 gives 6&1 = 0, so the owner fails this branch.
            oBuilder = oBuilder + " AND ( "
                           + "       (" + psEntityName + ".OwnerID = " + plUserID + " "
                           + "       AND "
                           + "       (" + psEntityName + ".SecurityLabelID IS NULL "
                           + "         OR  "
                           + "         NOT EXISTS (SELECT 1  "
                           + " 					FROM tblSecurityLabelAce "
                           + " 					WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID "
                           + " 					AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = 0 "
                           + " 					AND "
                           + " 					("
                           + " 					     (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piEveryone + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwnerID = " + plUserID + ")"
                           + " 					      OR (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piAnonymousUser + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + ") "
                           + " 					       OR  (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piGroupAdmin + " AND  tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") "
                           + " 					       OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") "
                           + " 					       OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))"
                           + " 					)"
                           + " 					)"
                           + "           )"
                           + "       )";

            // Label grant or share alternatives, each requiring all requested bits. They let
            // non-owners through, and they also admit an owner who was blocked by the label test
            // above.
            oBuilder = oBuilder + "   OR  EXISTS (SELECT 1 "
               + "                FROM tblSecurityLabelAce "
               + "                WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID "
               + "                AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
               + "                AND "
               + "                ("
               + "                    (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piEveryone + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwnerID = " + plUserID + ")"
               + "                    OR (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piAnonymousUser + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + ") "
               + "                    OR  (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piGroupAdmin + " AND  tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") "
               + "                    OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") "
               + "                    OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))"
               + "                )"
               + "               )"
               //R2me extlabel ACE check
               + "   OR  EXISTS (SELECT 1 "
                         + "               FROM  tblExtLabelAce AS Share2Me "
                         + "               WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                         + "               AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + "  "
                         + "               AND Share2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atSpecific + " "
                         + "               AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
                         + "               AND "
                         + "               ("
                         + "                   (Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + ")"
                         + "                   OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + ")"
                         + "               )"
                         + "              )";

            // Closes the group opened by " AND ( ", which keeps all three alternatives under the
            // leading NOT EXISTS.
            oBuilder = oBuilder + "     )";

            return oBuilder;
        }


        
        /// <summary>
        /// Gets a where filter for checking access control. Shared folder check.
        /// </summary>
        /// <param name="plUserID"></param>
        /// <param name="plPrimaryGroupID"></param>
        /// <param name="psUserGroups"></param>
        /// <param name="plPermissionBitValue"></param>
        /// <param name="psEntityName"></param>
        /// <param name="psPrimaryKey"></param>
        /// <param name="plEntityTypeCode"></param>
        /// <returns></returns>
        private string GetACShare(int plUserID,
                                               int plPrimaryGroupID,
                                               string psUserGroups,
                                               int plPermissionBitValue,
                                               string psEntityName,
                                               string psPrimaryKey,
                                               int plEntityTypeCode)
        {
            // Builds the narrowest filter, with no ownership alternative at all. A row passes only
            // when the user has no atInherit ext ACE with all requested bits on it, and either its
            // label grants all bits to a matching principal or an atSpecific ext ACE gives it to
            // the user or one of psUserGroups. Rows with a NULL SecurityLabelID can only pass
            // through the share check.
            string oBuilder = string.Empty;

            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);
            //R2me extlabel ACE check
            oBuilder = " NOT EXISTS (SELECT 1 "
                          + " FROM  tblExtLabelAce AS R2Me "
                          + " WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                          + " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " "
                          + " AND R2Me.PrincipalID = " + plUserID + "  "
                          + " AND R2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " "
                          + " AND R2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atInherit + " "
                          + " AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ""
                          + ")";

            // Label grant: the group-admin principal matches only when the row's owning group
            // equals plPrimaryGroupID, which is the only use of that parameter in this filter.
            oBuilder = oBuilder + " AND ( "
                           + "       EXISTS (SELECT 1 "
                           + "              FROM tblSecurityLabelAce "
                           + "              WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID "
                           + "              AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
                           + "              AND "
                           + "              ("
                           + "                  (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piEveryone + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwnerID = " + plUserID + ")"
                           + "                 OR (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piAnonymousUser + " AND tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + ") "
                           + "                  OR  (tblSecurityLabelAce.PrincipalID = " + (int)PrincipalIdEnum.piGroupAdmin + " AND  tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptSecurityRecordOwner + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") "
                           + "                 OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + " AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") "
                           + "                 OR (tblSecurityLabelAce.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))"
                           + "              )"
                           + "             )";

            // Share alternative: a single tblExtLabelAce row must carry every requested bit. Bits
            // spread across a user row and a group row do not add up, because each EXISTS tests
            // one row at a time.
            oBuilder = oBuilder
                        + " OR   EXISTS  (SELECT 1 "
                          + "                FROM  tblExtLabelAce AS Share2Me "
                          + "                WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " "
                          + "                AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + "  "
                          + "                AND Share2Me.AceAccessTypeMask = " + (int)AceAccessTypeMaskEnum.atSpecific + " "
                          + "                AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " "
                          + "                AND "
                          + "                ("
                          + "                   (Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptUser + ")"
                          + "                   OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + (int)PrincipalTypeEnum.ptGroup + ")"
                          + "               )"
                          + "              )";
            //R2me extlabel ACE check
            oBuilder = oBuilder + "    )";

            return oBuilder;
        }

        /// <summary>
        /// get attribute and lookup sql
        /// </summary>
        /// <param name="poDB"></param>
        /// <param name="poQuery"></param>
        /// <returns></returns>
        private string PrepareAttributeSQL(IPersistContext poDB, CQuery poQuery)
        {
            // Builds the SELECT for a CQuery on an attribute or lookup entity, with no
            // access-control filter. The entity is resolved by schema name and GetViewPlaceHolders
            // supplies the derived select list and FROM. Joins may extend the FROM and the field
            // list, add conditions in sWhereClause3 and turn on DISTINCT. Criteria become the
            // WHERE, order expressions become the ORDER BY with FieldListID as the last key, and
            // MaxRows becomes the LIMIT.
            CFieldList oFields = null;
            IField oField = null;
            bool bDistinct = false;
            string sSQLDist = string.Empty;
            string sLimit = string.Empty;
            string sSQL2 = string.Empty;
            string sWhereClause3 = string.Empty;

            // The cast throws InvalidCastException when poDB does not implement IDB.
            IDB oDBM = ((renvevex.IDB)(poDB));
            CEntity oEnt = oDBM.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);

            QueryView oView = GetViewPlaceHolders(oDBM, oEnt, poQuery);

            string sViewTableName = oEnt.SchemaName;

            // For these three column sets, criteria and sort keys are qualified with
            // FieldList_Ext, matching the view query returned for them at the end. Every other set
            // uses the entity's own schema name.
            if (poQuery.ColumnSet == renvevex.ColumnSetEnum.csAllColumns || poQuery.ColumnSet == renvevex.ColumnSetEnum.csCustom || poQuery.ColumnSet == renvevex.ColumnSetEnum.csCompact)
            {
                sViewTableName = "FieldList_Ext";
            }
            else
            {
                sViewTableName = oEnt.SchemaName;
            }


            string sFieldList = oView.DERIVED_TABLE_SELECT;
            string oFrom = oView.DERIVED_TABLE_FROM;

            if (poQuery.Joins.Count > 0)
            {
                int nAliasCounter = 0;

                // ProcessLinkedEntitiesEx receives the alias counter, extra where text, field list
                // and distinct flag by ref and updates them while it appends joins to the FROM.
                // The counter starts at 0 for each query.
                oFrom = ProcessLinkedEntitiesEx(oDBM, oEnt, oFrom, poQuery.Parameters, poQuery.ColumnSet, "", poQuery.Joins, ref nAliasCounter, ref sWhereClause3, ref sFieldList,ref bDistinct);

                // An explicit AllowDuplicate overrides a DISTINCT set by join processing. Without
                // joins, bDistinct stays false, so the query is never DISTINCT.
                if (poQuery.Distinct == DistinctEnum.AllowDuplicate)
                {
                    bDistinct = false;
                }
            }

            CMySQLConditionBuilder oBuilder = new CMySQLConditionBuilder();
            // Criteria are rendered with columns qualified by sViewTableName. When both criteria
            // and join conditions exist, they are ANDed with the join text in parentheses. Join
            // conditions alone form the WHERE by themselves, and with neither, oWhere stays empty
            // and no WHERE is emitted.
            string oWhere = oBuilder.ToStringHashCode((IPersistContext)oDBM, poQuery.Criteria, poQuery.Parameters, oEnt, sViewTableName);
            if (oWhere.Length != 0)
            {
                oWhere = " WHERE " + oWhere;
                if (sWhereClause3.Length > 0)
                {
                    oWhere = oWhere + " AND (" + sWhereClause3 + ")";
                }
            }
            else
            {
                if (sWhereClause3.Length > 0)
                {
                    oWhere = " WHERE " + sWhereClause3;
                }
            }

            string oSort = string.Empty;

            // A count query gets no ORDER BY, even when order expressions were given.
            if (poQuery.ColumnSet != ColumnSetEnum.csCount)
            {
                oFields = oEnt.Attributes;

                foreach (COrderExpression oExp in poQuery.OrderBy)
                {
                    oField = oFields.GetAttributeBySchemaName(oExp.AttributeName);

                    // A virtual attribute is replaced by the attribute that its AttributeOf value
                    // names, looked up through Item, so the ORDER BY refers to that attribute's
                    // column.
                    if (oField.IsVirtual == true)
                    {
                        oField = oFields.Item(oField.AttributeOf.ToString());
                    }

                    if (oExp.SortOrder == SortOrderEnum.soAscending)
                    {
                        // Each key gets a leading comma, and the first comma is stripped
                        // afterwards. Example: Title ascending then Size descending in
                        // FieldList_Ext give ",FieldList_Ext.Title ASC,FieldList_Ext.Size DESC".
                        oSort = oSort + "," + sViewTableName + "." + oField.SchemaName + " ASC";
                    }
                    else
                    {
                        oSort = oSort + "," + sViewTableName + "." + oField.SchemaName + " DESC";
                    }

                    oField = null;
                }

                // With no order expressions oSort is empty, so the ORDER BY, the FieldListID key
                // and the DISTINCT column additions are all left out.
                if (oSort.Length != 0)
                {
                    // Continuing the example, this gives "FieldList_Ext.Title
                    // ASC,FieldList_Ext.Size DESC,FieldList_Ext.FieldListID ASC". FieldListID is
                    // appended even when it is already a key, so rows that tie on the given keys
                    // still come out in a fixed order.
                    oSort = oSort.Substring(1);
                    //always sort by primary key as default
                    oSort = oSort + "," + sViewTableName + ".FieldListID ASC";

                    if (bDistinct == true)
                    {
                        
                        // With DISTINCT, the sort columns are also added to the select list with
                        // ASC and DESC removed, so every ORDER BY key is a selected column.
                        // sWhereClause3 is reused here as scratch space; its join conditions were
                        // already copied into oWhere, so this step must stay after the WHERE is
                        // built. In the example the list gains ",FieldList_Ext.Title
                        // ,FieldList_Ext.Size ,FieldList_Ext.FieldListID ".
                        sWhereClause3 = string.Empty;
                        sWhereClause3 = "," + oSort;
                        sWhereClause3 = sWhereClause3.Replace(" ASC", " ");
                        sWhereClause3 = sWhereClause3.Replace(" DESC", " ");
                        sFieldList += sWhereClause3;
                    }

                    oSort = " ORDER BY " + oSort;
                }
            }
            
            if (bDistinct == true)
            {
                sSQLDist = " DISTINCT ";
            }

            // A MaxRows of -1 means no limit; any other value, including 0, is written as LIMIT n.
            // A null sLimit adds nothing, because string concatenation treats null as empty.
            if (poQuery.MaxRows != -1)
            {
                sLimit = " LIMIT " + poQuery.MaxRows;
            }
            else
            {
                sLimit = null;
            }

            // Each part carries its own leading keyword and spacing, so empty parts drop out and
            // the clauses stay in SELECT, FROM, WHERE, ORDER BY, LIMIT order.
            string sSQL = "SELECT " + sSQLDist + sFieldList + " FROM " + oFrom + oWhere + oSort + sLimit;

            if (poQuery.ColumnSet == renvevex.ColumnSetEnum.csAllColumns || poQuery.ColumnSet == renvevex.ColumnSetEnum.csCustom || poQuery.ColumnSet == renvevex.ColumnSetEnum.csCompact)
            {
                // For these column sets the entity view SQL is followed directly by the same
                // WHERE, ORDER BY and LIMIT text, which is why those were qualified with
                // FieldList_Ext.
                sSQL2 = oView.ENTITY_VIEW_SQL + oWhere + oSort + sLimit;
            }
            else
            {
                sSQL2 = sSQL;
            }

            return sSQL2;
        }

        /// <summary>
        /// get documents sql
        /// </summary>
        /// <param name="poDB"></param>
        /// <param name="poQuery"></param>
        /// <returns></returns>
        private string PrepareDocTypeSQL(IPersistContext poDB, CQuery poQuery)
        {
            // Builds the SELECT for a document query. It follows the join, criteria, sort and
            // limit steps of PrepareAttributeSQL, and adds a view-permission access filter for the
            // session user on tblDocument.DocumentID plus a deletion-mark filter. Sort keys name
            // physical tables in the inner query and the vtblDocument alias in the outer one. For
            // the full, custom and compact column sets, the finished inner SELECT replaces the
            // view's derived-table placeholder and the outer ORDER BY is appended.
            CAuthorizationManager oMan = null;
            CEntity oSchemaEntity = null;
            CFieldList oFields = null;
            IField oField = null;
            
            
            bool bHasDoc = false;
            bool bDistinct = false;
           
            string sSQLDist = string.Empty;
            string sLimit = string.Empty;
            string sSQL2 = string.Empty;
            string oSortV = string.Empty;
            string oMarkWhere = string.Empty;
            string sWhereClause3 = string.Empty;

            IDB oDBM = ((renvevex.IDB)(poDB));
            CEntity oEnt = oDBM.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);

            QueryView oView = GetViewPlaceHolders(oDBM, oEnt, poQuery);

            // Marked-for-deletion searches select rows whose MarkForDeletion is non-zero; every
            // other search mode selects only unmarked rows.
            if (poQuery.SearchMode == SearchModeEnum.sMarkedForDeletion)
            {
                oMarkWhere = " tblDocument.MarkForDeletion <> 0 ";
            }
            else
            {
                oMarkWhere = " tblDocument.MarkForDeletion = 0 ";
            }


            string sFieldList = oView.DERIVED_TABLE_SELECT;
            string oFrom = oView.DERIVED_TABLE_FROM;

            if (poQuery.Joins.Count > 0)
            {
                int nAliasCounter = 0;

                // Join processing may grow the FROM, the select list and sWhereClause3 and may set
                // bDistinct, which AllowDuplicate then clears.
                oFrom = ProcessLinkedEntitiesEx(oDBM, oEnt, oFrom, poQuery.Parameters, poQuery.ColumnSet, "", poQuery.Joins, ref nAliasCounter, ref sWhereClause3, ref sFieldList, ref bDistinct);

                if (poQuery.Distinct == DistinctEnum.AllowDuplicate)
                {
                    bDistinct = false;
                }
            }

            CMySQLConditionBuilder oBuilder = new CMySQLConditionBuilder();
            // Criteria here are rendered with an empty table qualifier, unlike the attribute
            // query.
            string oWhere = oBuilder.ToStringHashCode((IPersistContext)oDBM, poQuery.Criteria, poQuery.Parameters, oEnt, "");
            string sAccessCheck = string.Empty;

            oMan = new CAuthorizationManager();

            // The filter is computed from the session identity: the user ID, the primary group ID,
            // and the OU and user group lists as strings. It also uses the permission bits that
            // AllowAccessEx returns for the view privilege on this entity, and applies them to
            // tblDocument keyed by DocumentID.
            sAccessCheck = AccessCheckCondition(oDBM.Session.WhoAmI.UserID,
                                                       oDBM.Session.WhoAmI.PrimaryGroup.ID,
                                                       oDBM.Session.WhoAmI.OUGroups.GetString(),
                                                       oDBM.Session.WhoAmI.UserGroups.GetString(),
                                                       (int)oMan.AllowAccessEx(oDBM.Session.WhoAmI, oEnt, PrivilegeGroupEnum.pView),
                                                       (int)PrincipalTypeEnum.ptUser,
                                                       "tblDocument",
                                                       "DocumentID",
                                                       oEnt.EntityTypeCode);
            
            // Criteria, access filter and mark filter are ANDed, with the access filter in
            // parentheses. The mark filter is added even when AccessCheckCondition returns an
            // empty string.
            if (oWhere.Length != 0)
            {
                if (sAccessCheck.Length != 0)
                {
                    oWhere = oWhere + " AND (" + sAccessCheck + ")";
                }
                if (oMarkWhere.Length != 0)
                {
                    oWhere = oWhere + " AND (" + oMarkWhere + ")";
                }
            }

            else
            {
                if (sAccessCheck.Length != 0)
                {
                    oWhere = "(" + sAccessCheck + ")";

                    if (oMarkWhere.Length != 0)
                    {
                        oWhere = oWhere + " AND (" + oMarkWhere + ")";
                    }
                }
                else if (oMarkWhere.Length != 0)
                {
                    oWhere = "(" + oMarkWhere + ")";
                }
            }

            // Join conditions from sWhereClause3 are ANDed on last; when there is no other
            // condition they form the WHERE by themselves.
            if (oWhere.Length != 0)
            {
               
                    oWhere = " WHERE " + oWhere;

                    if (sWhereClause3.Length > 0)
                    {
                        oWhere = oWhere + " AND (" + sWhereClause3 + ")";
                    }
            }
            else
            {

                if (sWhereClause3.Length > 0)
                {
                    oWhere = " WHERE " + sWhereClause3;
                }
            }

            string oSort = string.Empty;

            // Sort keys are built twice: oSort uses the physical table of each attribute's entity
            // for the inner query, and oSortV uses the same column on vtblDocument for the outer
            // view query.
            if (poQuery.ColumnSet != ColumnSetEnum.csCount)
            {
                bHasDoc = false;
                oFields = oEnt.Attributes;

                foreach (COrderExpression oExp in poQuery.OrderBy)
                {
                    oField = oFields.GetAttributeBySchemaName(oExp.AttributeName);

                    if (oField.IsVirtual == true)
                    {
                        oField = oFields.Item(oField.AttributeOf.ToString());
                    }

                    // The attribute's own entity decides the table prefix, so attributes of linked
                    // entities sort on their own table rather than tblDocument.
                    oSchemaEntity = oDBM.Schema.Entities.Item(oField.EntityID.ToString());


                    string sPhysicalTable = string.Empty;
                    // For such an entity, the table name is derived from its schema name by
                    // GetVirtualEntitySchemaName.
                    if (oSchemaEntity.EntityTypeCode < 0)
                    {
                        //virtual entity case.
                        sPhysicalTable = moddmsHelper.GetVirtualEntitySchemaName(oSchemaEntity.SchemaName);
                    }
                    else
                    {
                        sPhysicalTable = oSchemaEntity.SchemaName;
                    }
                    oSchemaEntity = null;

                    if (oExp.SortOrder == SortOrderEnum.soAscending)
                    {
                        oSort = oSort + "," + sPhysicalTable + "." + oField.SchemaName + " ASC";
                        oSortV = oSortV + ",vtblDocument." + oField.SchemaName + " ASC";
                    }
                    else
                    {
                        oSort = oSort + "," + sPhysicalTable + "." + oField.SchemaName + " DESC";
                        oSortV = oSortV + ",vtblDocument." + oField.SchemaName + " DESC";
                    }

                    // Case-insensitive check for a DocumentID key; when one is found, the default
                    // DocumentID key below is not added, so it is never listed twice.
                    if (oField.SchemaName.ToLower() == "documentid")
                    {
                        bHasDoc = true;
                    }

                    oField = null;
                }

                if (oSort.Length != 0)
                {
                    // Example: ordering by Title descending, where T is the physical table of
                    // Title's entity, gives "ORDER BY T.Title DESC,tblDocument.DocumentID ASC"
                    // inside and "ORDER BY vtblDocument.Title DESC,vtblDocument.DocumentID ASC"
                    // outside. Ordering by DocumentID alone adds no default key.
                    oSortV = oSortV.Substring(1);
                    oSort = oSort.Substring(1);
                    //always sort by documentid as default
                    if (bHasDoc == false)
                    {
                        oSort += ",tblDocument.DocumentID ASC";
                        oSortV += ",vtblDocument.DocumentID ASC";
                    }
                    oSort = " ORDER BY " + oSort;
                    oSortV = " ORDER BY " + oSortV;
                }
            }

            // DISTINCT only comes from join processing; unlike PrepareAttributeSQL, the sort
            // columns are not copied into the select list here.
            if (bDistinct == true)
            {
                sSQLDist = " DISTINCT ";
            }

            // A MaxRows of -1 leaves out the LIMIT, and the null string then adds nothing to the
            // statement.
            if (poQuery.MaxRows != -1)
            {
                sLimit = " LIMIT " + poQuery.MaxRows;
            }
            else
            {
                sLimit = null;
            }

            // The inner statement carries the access, mark, criteria and join conditions, the
            // physical-table ORDER BY and the LIMIT, so the LIMIT keeps the first rows in that
            // order.
            string sSQL = "SELECT " + sSQLDist + sFieldList + " FROM " + oFrom + oWhere + oSort + sLimit;

            if (poQuery.ColumnSet == renvevex.ColumnSetEnum.csAllColumns || poQuery.ColumnSet == renvevex.ColumnSetEnum.csCustom || poQuery.ColumnSet == renvevex.ColumnSetEnum.csCompact)
            {
                // Every occurrence of DERIVED_TABLE_PH in the view SQL is replaced by the inner
                // statement. The vtblDocument ORDER BY is then appended, because the row order of
                // a derived table is not guaranteed to carry over to the outer result. With no
                // order expressions, oSortV is empty and nothing is appended.
                sSQL2 = oView.ENTITY_VIEW_SQL;
                sSQL2 = sSQL2.Replace(oView.DERIVED_TABLE_PH, sSQL);
                sSQL2 += oSortV;
            }
            else
            {
                // Other column sets, including count, return the inner statement unchanged.
                sSQL2 = sSQL;
            }

            return sSQL2;
        }
        #endregion
        #endregion
    }
}
