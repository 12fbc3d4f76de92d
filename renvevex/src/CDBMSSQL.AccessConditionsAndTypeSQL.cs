/*
 * Builds SQL Server WHERE-clause fragments and complete SELECT statements that filter
 * document-management records by the current user's access rights. Five access-condition builders
 * share one set of parts: a per-user deny check on tblExtLabelAce, a security-label grant check on
 * tblSecurityLabelAce, and an explicit-share grant check. They differ only in what they combine
 * with those parts: ownership, owning group or organisation-unit groups. PrepareAttributeSQL and
 * PrepareDocTypeSQL both begin with the view placeholders from GetViewPlaceHolders and optional
 * linked-entity joins. They then add criteria, extra filters, sort columns, DISTINCT and TOP, and
 * nest or append the result in the entity view SQL for the default, custom and compact column
 * sets. PrepareDocTypeSQL also adds the caller's access condition and a MarkForDeletion filter.
 */
using System;
using System.Text;
using System.Data;

using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// <para>Provides SQL Server specific <see cref="IDB"/> services.</para>
    /// <para>For more details about the providing services please refer to the <see cref="dmsHelper.IDBAdaptor"/></para>
    /// </summary>
    /// <remarks>
    ///  <para>IDMS currently supports Oracle and SQL Server Databsases</para>
    /// </remarks>
    /// <stereotype>Service</stereotype>
    internal partial class CDBMSSQL : IDBAdaptor
    {
        /// <summary>
        /// Returns a boolean SQL fragment that the caller places inside its own WHERE clause. The
        /// fragment has the form NOT EXISTS(deny for this user) AND (OU-group branch OR label grant
        /// OR share grant), so a matching deny entry always excludes the row. psEntityName and
        /// psPrimaryKey are inserted as raw identifiers. psOUGroups and psUserGroups are inserted
        /// verbatim inside IN (...), so each must be a comma-separated list of numeric IDs; an
        /// empty string would produce IN (), which SQL Server rejects.
        /// </summary>
        private String GetACRestrictedOrganizationUnit(int plUserID, int plPrimaryGroupID, string psOUGroups,
            string psUserGroups, int plPermissionBitValue,
            string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            String sSQL = String.Empty;

            // The entity type code is normalised here before any text is built. Every
            // BaseEntityTypeCode comparison below therefore uses the result of
            // GetBaseEntityTypeCode rather than the caller's raw value.
            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

            // Deny part: the row is excluded when tblExtLabelAce holds a Deny entry for this exact
            // user on this object. That entry must cover every requested bit. With
            // plPermissionBitValue 6, a deny mask of 7 gives 7&6=6 and excludes the row, while a
            // deny mask of 4 gives 4 and does not. Group-level deny entries are not consulted
            // here.
            sSQL = " NOT EXISTS (SELECT 1 " +
                            "FROM  tblExtLabelAce AS R2Me " +
                            "WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                            "AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                            "AND R2Me.PrincipalID = " + plUserID + " " +
                            "AND R2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + " " +
                            "AND R2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Deny) + " " +
                            "AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ")";

            // First branch: the row's OwningGroupID is in psOUGroups, and either it has no
            // security label or no label entry that applies to this user lacks the requested bits.
            // The test (mask & p) = 0 means the entry grants none of the bits. With p=4, an
            // applicable entry whose mask is 3 gives 3&4=0 and blocks this branch. The five
            // principal patterns are the same ones used in the grant check below.
            sSQL = sSQL + " AND (" +
                        "(" + psEntityName + ".OwningGroupID IN (" + psOUGroups + ") AND " +
                        "(" + psEntityName + ".SecurityLabelID IS NULL " +
                        "  OR " +
                        "  NOT EXISTS (SELECT 1 " +
                        "                FROM tblSecurityLabelAce " +
                        "                WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID " +
                        "                AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = 0 " +
                        "                AND " +
                        "                ((tblSecurityLabelAce.PrincipalID = 1 " +
                        "                  AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                        "                   OR " +
                        "                (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) " +
                        "                   OR " +
                        "                 (tblSecurityLabelAce.PrincipalID = 2 AND " +
                        "                  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") " +
                        "                   OR " +
                        "                (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                        "                  OR " +
                        "                (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")) " +
                        ")) " +
                        ") " +
                        ") ";

            // Second and third branches, ORed with the first. A label entry grants access when
            // (mask & p) = p, so all requested bits must be present: with p=6, a mask of 4 gives 4
            // and does not grant. A share grants when tblExtLabelAce has an Allow entry for this
            // object and base type with all bits, addressed to the user as a principal or to one
            // of psUserGroups as a group. The final parenthesis closes the group opened by " AND
            // (".
            sSQL = sSQL + "   OR " +
                        " EXISTS (SELECT 1 " +
                        "           FROM tblSecurityLabelAce " +
                        "           WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID " +
                        "           AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "           AND " +
                        "           ((tblSecurityLabelAce.PrincipalID = 1 " +
                        "            AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                        "              OR " +
                        "             (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) " +
                        "              OR " +
                        "             (tblSecurityLabelAce.PrincipalID = 2 AND " +
                        "             tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") " +
                        "              OR " +
                        "             (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                        "             OR " +
                        "             (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")) " +
                        "          " +
                        "          ) " +
                        "       )" +
                        "   OR " +
                        " EXISTS (SELECT 1 " +
                        "           FROM  tblExtLabelAce AS Share2Me " +
                        "           WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                        "           AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                        "           AND Share2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Allow) + " " +
                        "           AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "           AND " +
                        "            ((Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + ") " +
                        "               OR " +
                        "              (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.seGroup) + ")) " +
                        "           )" +
                        "  )";

            // The fragment has no leading WHERE or AND. Callers must join it with their own
            // connective and wrap it in parentheses, because it contains top-level OR terms.
            return sSQL;
        }

        /// <summary>
        /// Builds a fragment of the form OwningGroupID = primary group OR (no deny AND (label grant
        /// OR share grant)). Unlike the restricted variant, a row owned by the user's primary group
        /// matches through the first term alone. For such rows neither the deny entries nor the
        /// security label are evaluated.
        /// </summary>
        private String GetACOwningGroup(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue,
            string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            String sSQL = String.Empty;

            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);


            // This equality is the left side of a top-level OR. A row whose OwningGroupID equals
            // plPrimaryGroupID is returned whatever the later terms yield.
            sSQL = psEntityName + ".OwningGroupID = " + plPrimaryGroupID + "";

            // Opens the outer parenthesis of the alternative path. The deny check sits inside it,
            // so it restricts only rows that do not already match on owning group.
            sSQL = sSQL + " OR (" +
                        "    NOT EXISTS (SELECT 1 " +
                        "                  FROM  tblExtLabelAce AS R2Me " +
                        "                  WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                        "                  AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                        "                  AND R2Me.PrincipalID = " + plUserID + " " +
                        "                  AND R2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + " " +
                        "                  AND R2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Deny) + " " +
                        "                  AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ")"
                        ;

            // Label grant: some entry on the row's security label must carry every requested bit
            // and apply to this user through one of the five principal patterns. A row with a NULL
            // SecurityLabelID finds no entry here, so it can only pass through the share check
            // that follows.
            sSQL = sSQL + "     AND (" +
                        "           EXISTS (SELECT 1 " +
                        "                   FROM tblSecurityLabelAce " +
                        "                   WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID " +
                        "                   AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "                   AND " +
                        "                   ((tblSecurityLabelAce.PrincipalID = 1 " +
                        "                       AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                        "                      OR " +
                        "                    (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) " +
                        "                      OR " +
                        "                    (tblSecurityLabelAce.PrincipalID = 2 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") " +
                        "                      OR " +
                        "                    (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                        "                     OR " +
                        "                    (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))) " +
                        "                   )"
                        ;

            // Share grant, ORed with the label grant inside the parenthesis opened by "AND (". The
            // last two closing parentheses end that group and the outer "OR (" group, in that
            // order, so the clause stays balanced for the caller.
            sSQL = sSQL + "     OR  " +
                        "       EXISTS  (SELECT 1 " +
                        "                     FROM  tblExtLabelAce AS Share2Me " +
                        "                     WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                        "                     AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                        "                     AND Share2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Allow) + " " +
                        "                     AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "                     AND " +
                        "                       ((Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + ") " +
                        "                           OR " +
                        "                        (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.seGroup) + ")) " +
                        "                    )" +
                        "          )" +
                        "     )";

            return sSQL;
        }

        /// <summary>
        /// Same structure as GetACRestrictedOrganizationUnit, except that the first branch tests
        /// equality with plPrimaryGroupID instead of membership in an OU group list. The deny check
        /// applies to every branch, including rows owned by the primary group.
        /// </summary>
        private String GetACRestrictedOG(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue,
            string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            String sSQL = String.Empty;

            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);


            sSQL = " NOT EXISTS (SELECT 1 " +
                            "FROM  tblExtLabelAce AS R2Me " +
                            "WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                            "AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                            "AND R2Me.PrincipalID = " + plUserID + " " +
                            "AND R2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + " " +
                            "AND R2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Deny) + " " +
                            "AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ")"
                        ;

            // Primary-group branch: the row passes when its owning group is the user's primary
            // group and the label either is NULL or has no applicable entry that lacks all of the
            // requested bits. For example, with p=2 and an applicable entry whose mask is 5, 5&2=0
            // blocks this branch, although the label or share grants below can still admit the
            // row.
            sSQL = sSQL + " AND (" +
                        "(" + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + " AND " +
                        "(" + psEntityName + ".SecurityLabelID IS NULL " +
                        "  OR " +
                        "  NOT EXISTS (SELECT 1 " +
                        "                FROM tblSecurityLabelAce " +
                        "                WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID " +
                        "                AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = 0 " +
                        "                AND " +
                        "                ((tblSecurityLabelAce.PrincipalID = 1 " +
                        "                  AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                        "                   OR " +
                        "                (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) " +
                        "                   OR " +
                        "                 (tblSecurityLabelAce.PrincipalID = 2 AND " +
                        "                  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") " +
                        "                   OR " +
                        "                (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                        "                  OR " +
                        "                (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")) " +
                        ")) " +
                        ") " +
                        ") ";

            // Label and share grants, identical to those in the other builders. Both require every
            // requested bit. The trailing parenthesis closes the " AND (" group opened in the
            // previous step.
            sSQL = sSQL + "   OR " +
                        " EXISTS (SELECT 1 " +
                        "           FROM tblSecurityLabelAce " +
                        "           WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID " +
                        "           AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "           AND " +
                        "           ((tblSecurityLabelAce.PrincipalID = 1 " +
                        "            AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                        "              OR " +
                        "             (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) " +
                        "              OR " +
                        "             (tblSecurityLabelAce.PrincipalID = 2 AND " +
                        "             tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") " +
                        "              OR " +
                        "             (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                        "             OR " +
                        "             (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")) " +
                        "          " +
                        "          ) " +
                        "       )" +
                        "   OR " +
                        " EXISTS (SELECT 1 " +
                        "           FROM  tblExtLabelAce AS Share2Me " +
                        "           WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                        "           AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                        "           AND Share2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Allow) + " " +
                        "           AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "           AND " +
                        "            ((Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + ") " +
                        "               OR " +
                        "              (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.seGroup) + ")) " +
                        "           )" +
                        "  )";

            return sSQL;
        }

        /// <summary>
        /// Builds OwnerID = user OR (no deny AND (label grant OR share grant)). Rows the user owns
        /// are returned without checking deny entries or labels. Every other row must pass the deny
        /// check and at least one grant.
        /// </summary>
        private String GetACOwner(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue,
            string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            String sSQL = String.Empty;

            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);


            // Top-level OR term: ownership alone satisfies the fragment. The caller must therefore
            // keep the whole fragment in parentheses when ANDing it with other conditions.
            sSQL = psEntityName + ".OwnerID = " + plUserID + "";

            // The deny check applies only to rows not owned by the user, because it sits inside
            // the parenthesised alternative.
            sSQL = sSQL + " OR (" +
                        "    NOT EXISTS (SELECT 1 " +
                        "                  FROM  tblExtLabelAce AS R2Me " +
                        "                  WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                        "                  AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                        "                  AND R2Me.PrincipalID = " + plUserID + " " +
                        "                  AND R2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + " " +
                        "                  AND R2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Deny) + " " +
                        "                  AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ")"
                        ;

            // Label grant for non-owned rows. The PrincipalID 1 pattern also tests OwnerID against
            // the user; on this path that term cannot be true, because owned rows have already
            // matched the first term.
            sSQL = sSQL + "     AND (" +
                        "           EXISTS (SELECT 1 " +
                        "                   FROM tblSecurityLabelAce " +
                        "                   WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID " +
                        "                   AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "                   AND " +
                        "                   ((tblSecurityLabelAce.PrincipalID = 1 " +
                        "                       AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                        "                      OR " +
                        "                    (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) " +
                        "                      OR " +
                        "                    (tblSecurityLabelAce.PrincipalID = 2 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") " +
                        "                      OR " +
                        "                    (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                        "                     OR " +
                        "                    (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))) " +
                        "                   )"
                        ;

            // Share grant, followed by the two parentheses that close the "AND (" group and the
            // "OR (" group.
            sSQL = sSQL + "     OR  " +
                        "       EXISTS  (SELECT 1 " +
                        "                     FROM  tblExtLabelAce AS Share2Me " +
                        "                     WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                        "                     AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                        "                     AND Share2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Allow) + " " +
                        "                     AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "                     AND " +
                        "                       ((Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + ") " +
                        "                           OR " +
                        "                        (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.seGroup) + ")) " +
                        "                    )" +
                        "          )" +
                        "     )";

            return sSQL;
        }

        /// <summary>
        /// Restricted-owner variant. Ownership no longer bypasses the deny check, and an owned row
        /// must also pass its security label, unless the label is NULL or no applicable entry lacks
        /// the requested bits. The label and share grants remain as alternatives.
        /// </summary>
        private String GetACRestrictedOwner(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue,
            string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            String sSQL = String.Empty;

            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);


            sSQL = " NOT EXISTS (SELECT 1 " +
                            "FROM  tblExtLabelAce AS R2Me " +
                            "WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                            "AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                            "AND R2Me.PrincipalID = " + plUserID + " " +
                            "AND R2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + " " +
                            "AND R2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Deny) + " " +
                            "AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ")"
                        ;

            // Owner branch: OwnerID equals the user and the label does not hold an applicable
            // entry with none of the requested bits. The label-absent case, SecurityLabelID IS
            // NULL, admits the row outright on this branch.
            sSQL = sSQL + " AND (" +
                        "(" + psEntityName + ".OwnerID = " + plUserID + " AND " +
                        "(" + psEntityName + ".SecurityLabelID IS NULL " +
                        "  OR " +
                        "  NOT EXISTS (SELECT 1 " +
                        "                FROM tblSecurityLabelAce " +
                        "                WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID " +
                        "                AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = 0 " +
                        "                AND " +
                        "                ((tblSecurityLabelAce.PrincipalID = 1 " +
                        "                  AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                        "                   OR " +
                        "                (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) " +
                        "                   OR " +
                        "                 (tblSecurityLabelAce.PrincipalID = 2 AND " +
                        "                  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") " +
                        "                   OR " +
                        "                (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                        "                  OR " +
                        "                (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")) " +
                        ")) " +
                        ") " +
                        ") ";

            // The same label-grant and share-grant alternatives as the other restricted builders.
            // Both need every requested bit, and both are evaluated only after the deny check has
            // passed.
            sSQL = sSQL + "   OR " +
                        " EXISTS (SELECT 1 " +
                        "           FROM tblSecurityLabelAce " +
                        "           WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID " +
                        "           AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "           AND " +
                        "           ((tblSecurityLabelAce.PrincipalID = 1 " +
                        "            AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                        "              OR " +
                        "             (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) " +
                        "              OR " +
                        "             (tblSecurityLabelAce.PrincipalID = 2 AND " +
                        "             tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") " +
                        "              OR " +
                        "             (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                        "             OR " +
                        "             (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")) " +
                        "          " +
                        "          ) " +
                        "       )" +
                        "   OR " +
                        " EXISTS (SELECT 1 " +
                        "           FROM  tblExtLabelAce AS Share2Me " +
                        "           WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                        "           AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                        "           AND Share2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Allow) + " " +
                        "           AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "           AND " +
                        "            ((Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + ") " +
                        "               OR " +
                        "              (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.seGroup) + ")) " +
                        "           )" +
                        "  )";

            return sSQL;
        }

        /// <summary>
        /// Narrowest builder: no ownership or group branch at all. A row is visible only when there
        /// is no deny entry for the user and either its security label or an explicit share grants
        /// every requested bit.
        /// </summary>
        private String GetACShare(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue,
            string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            String sSQL = String.Empty;

            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);


            // Deny check on the exact user principal, ANDed with everything that follows. A row
            // with a matching deny entry is excluded even if a share grants it.
            sSQL = " NOT EXISTS (SELECT 1 " +
                            "FROM  tblExtLabelAce AS R2Me " +
                            "WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                            "AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                            "AND R2Me.PrincipalID = " + plUserID + " " +
                            "AND R2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + " " +
                            "AND R2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Deny) + " " +
                            "AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ")"
                        ;

            // Label grant. A row with a NULL SecurityLabelID matches no entry here and depends on
            // the share check alone.
            sSQL = sSQL + " AND (" +
                        "       EXISTS (SELECT 1 " +
                        "               FROM tblSecurityLabelAce " +
                        "               WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID " +
                        "               AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "               AND " +
                        "               ((tblSecurityLabelAce.PrincipalID = 1 " +
                        "                   AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                        "                  OR " +
                        "                (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) " +
                        "                  OR " +
                        "                (tblSecurityLabelAce.PrincipalID = 2 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ") " +
                        "                  OR " +
                        "                (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                        "                 OR " +
                        "                (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))) " +
                        "              )"
                        ;

            // Share grant, either directly to the user or to any group in psUserGroups. The
            // closing parenthesis ends the " AND (" group begun above.
            sSQL = sSQL + " OR  " +
                        "  EXISTS  (SELECT 1 " +
                        "                FROM  tblExtLabelAce AS Share2Me " +
                        "                WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " " +
                        "                AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + " " +
                        "                AND Share2Me.AceAccessTypeMask = " + ((int)DMSConstants.AceAccess.Allow) + " " +
                        "                AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " " +
                        "                AND " +
                        "                  ((Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.sePrincipal) + ") " +
                        "                   OR " +
                        "                   (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + ((int)DMSConstants.SecTypes.seGroup) + ")) " +
                        "               )" +
                        "     )";

            // As with the other builders, the fragment has no WHERE keyword and contains top-level
            // OR, so the caller must parenthesise it.
            return sSQL;
        }


        /// <summary>
        /// Constructs an SQL statement that can be used to query attributes from the database. If other than csCount is
        /// selected as the column terminology, it will dynamically calculate which tables / views need to be joined by
        /// using the parameters passed in poQuery.
        /// </summary>
        /// <param name="poDB">Database context.</param>
        /// <param name="poQuery">
        ///     <para>Search criteria to be used.</para>
        ///     <para>Structure must contain the following data.</para>
        ///     <para>EntityName, IsIterative, MaxRows, SearchMode, Criteria, OrderBy, Distinct, and ColumnSet</para>
        /// </param>
        private string PrepareAttributeSQL(dmsHelper.IPersistContext poDB, CQuery poQuery)
        {
            // The column list is later extended with ORDER BY columns when DISTINCT is used, so it
            // is built up in this variable rather than read straight from the view.
            string sFieldList = string.Empty;
            string sDistinct = string.Empty;
            string sTop = string.Empty;

            CFieldList oFields = null;
            IField oField = null;

            // Set through the ref argument of ProcessLinkedEntitiesEx when joins are present. When
            // true, the SELECT uses DISTINCT and the sort columns are added to the select list.
            bool bUseSubQuery = false;

            string sDupCheck = string.Empty;
            string sCondition = string.Empty;
            string sOrder = string.Empty;
            string sOrder2 = string.Empty;
            string sBaseTableName = string.Empty;
            string sFilter = string.Empty;
            string sFrom = string.Empty;

            // Holds the statement that is returned. For the default, custom and compact column
            // sets it comes from the entity view SQL; for any other column set it is sSQL.
            string sOTF = string.Empty;  //on-the-fly view sql
            string sSQL = string.Empty;

            IDB oDB = (IDB)poDB;
            // The entity is looked up by poQuery.EntityName. Its Attributes supply the sort
            // fields, and its SchemaName becomes the sort-column prefix for column sets other than
            // default, custom and compact.
            CEntity oEntity = oDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);

            QueryView oView;

            // Supplies the parts used below: DERIVED_TABLE_SELECT, DERIVED_TABLE_FROM and
            // ENTITY_VIEW_SQL, which contains a %0 marker that is replaced with the TOP clause.
            oView = GetViewPlaceHolders(oDB, oEntity, poQuery);

            // Chooses the table prefix for ORDER BY columns and passes it to the condition
            // builder. The three view-based column sets use FieldList_Ext, and every other set,
            // csCount included, uses the entity's own schema name.
            if (poQuery.ColumnSet == ColumnSetEnum.csDefault ||
                poQuery.ColumnSet == ColumnSetEnum.csCustom ||
                poQuery.ColumnSet == ColumnSetEnum.csCompact
                )
                sBaseTableName = "FieldList_Ext";
            else
                sBaseTableName = oEntity.SchemaName;

            // These initial select and FROM texts can grow: ProcessLinkedEntitiesEx may append
            // joined tables to sFrom and columns to sFieldList through its ref parameters.
            sFieldList = oView.DERIVED_TABLE_SELECT;
            sFrom = oView.DERIVED_TABLE_FROM;

            //------------------------ if there are any last minute attributes to select -------------
            if (poQuery.Joins.Count > 0)
            {
                int intGTTableNo = 0;
                // Joins linked entities into sFrom, returning the new FROM text. Through ref
                // arguments it may also add columns, produce an extra filter in sFilter and
                // request DISTINCT by setting bUseSubQuery. intGTTableNo starts at 0 for each
                // call.
                sFrom = ProcessLinkedEntitiesEx(oDB, oEntity, sFrom, poQuery.Parameters, poQuery.ColumnSet, "", poQuery.Joins, ref intGTTableNo, ref sFilter, ref sFieldList, ref bUseSubQuery);

                // An explicit AllowDuplicate request overrides any DISTINCT requested by the join
                // processing, so duplicate rows from one-to-many joins are kept.
                if (poQuery.Distinct == DistinctEnum.AllowDuplicate)
                    bUseSubQuery = false;

            }
            //------------------------ if there are any last minute attributes to select -------------

            //---------------------- putting together the WHERE clause ----------------------
            CMSSqlConditionBuilder oConditionBuilder;

            oConditionBuilder = new CMSSqlConditionBuilder();
            // Turns poQuery.Criteria and its Parameters into condition text, prefixing columns
            // with sBaseTableName. An empty result means no criteria, and that case is handled by
            // the branch below.
            sCondition = oConditionBuilder.ToStringHashCode((dmsHelper.IPersistContext)oDB, poQuery.Criteria, poQuery.Parameters, oEntity, sBaseTableName);

            // Builds the WHERE clause from two sources. With criteria "A=1" and filter "B=2" it
            // gives " WHERE A=1 AND (B=2)"; with only the filter, " WHERE B=2"; with neither, no
            // WHERE keyword at all.
            if (sCondition.Length != 0)
            {
                sCondition = " WHERE " + sCondition;

                if (sFilter.Length > 0)
                    sCondition = sCondition + " AND (" + sFilter + ")";
            }
            else
            {
                // Without criteria, the join filter becomes the whole WHERE clause,
                // unparenthesised.
                if (sFilter.Length > 0)
                    sCondition = " WHERE " + sFilter;

            }

            //-------------------------- putting together the ORDER BY clause -------------
            sOrder = string.Empty;

            // csCount queries skip sorting entirely, so no ORDER BY is added and OrderBy entries
            // are ignored.
            if (poQuery.ColumnSet != ColumnSetEnum.csCount)
            {
                oFields = oEntity.Attributes;

                foreach (COrderExpression oSortExpr in poQuery.OrderBy)
                {
                    // Each sort attribute is resolved by schema name on the queried entity. Every
                    // column is then prefixed with sBaseTableName, whichever table actually holds
                    // it.
                    oField = oFields.GetAttributeBySchemaName(oSortExpr.AttributeName);

                    // A virtual attribute is replaced by the attribute its AttributeOf names,
                    // looked up by that value as a string. The real column is what gets sorted.
                    if (oField.IsVirtual)
                        oField = oFields.Item(oField.AttributeOf.ToString());

                    // Anything other than otAsc sorts descending. Each term is prefixed with a
                    // comma that is trimmed after the loop.
                    if (oSortExpr.SortOrder == OrderTypeEnum.otAsc)
                        sOrder = sOrder + "," + sBaseTableName + "." + oField.SchemaName + " ASC";
                    else
                        sOrder = sOrder + "," + sBaseTableName + "." + oField.SchemaName + " DESC";
                }

                if (sOrder != string.Empty)
                {
                    // Drops the leading comma. With two sort fields the text goes from ",T.A
                    // ASC,T.B DESC" to "T.A ASC,T.B DESC".
                    sOrder = sOrder.Substring(1);

                    // SQL Server requires ORDER BY columns to appear in the select list of a
                    // SELECT DISTINCT, so the sort columns are appended to sFieldList when
                    // DISTINCT will be used.
                    if (bUseSubQuery)
                    {
                        sDupCheck = string.Empty;

                        // Removes the direction words to leave column names. "T.A ASC,T.B DESC"
                        // becomes ",T.A ,T.B " and is appended to the field list.
                        sDupCheck = "," + sOrder;
                        sDupCheck = sDupCheck.Replace(" ASC", " ");
                        sDupCheck = sDupCheck.Replace(" DESC", " ");
                        sFieldList += sDupCheck;
                    }

                    // For view-based column sets the ORDER BY is appended to ENTITY_VIEW_SQL;
                    // otherwise it ends sSQL. MaxRows -1 yields " TOP 100 PERCENT ", so a TOP
                    // clause is always present; with MaxRows 50 the clause is " TOP 50 ".
                    sOrder = " ORDER BY " + sOrder;
                }
            }

            //---------- if subquery (distinct select) is to be used -----------
            if (bUseSubQuery)
                sDistinct = " DISTINCT ";

            //----------- if less rows are needed ----------
            if (poQuery.MaxRows != -1)
                sTop = " TOP " + poQuery.MaxRows + " ";
            else
                sTop = " TOP 100 PERCENT ";

            //----------- putting it all together ---------
            sSQL = "SELECT " + sDistinct + sTop + sFieldList + " FROM " + sFrom + sCondition + sOrder;

            // For the view-based column sets the returned text discards sSQL. Instead it uses the
            // entity view text with the same WHERE and ORDER BY appended. The derived select and
            // FROM, including any join columns and tables, reach the output only through whatever
            // the view text itself holds.
            if (poQuery.ColumnSet == ColumnSetEnum.csDefault ||
               poQuery.ColumnSet == ColumnSetEnum.csCustom ||
               poQuery.ColumnSet == ColumnSetEnum.csCompact
                )
            {
                // The condition and ordering are appended after the view text, so ENTITY_VIEW_SQL
                // must end at a point where a WHERE clause is valid.
                sOTF = oView.ENTITY_VIEW_SQL + sCondition + sOrder;
                // Every occurrence of %0 in the view text receives the TOP clause, for example "
                // TOP 100 PERCENT " when MaxRows is -1.
                sOTF = sOTF.Replace("%0", sTop);
            }
            else
                sOTF = sSQL;

            //--------- returning the result -------
            return sOTF;
        }


        ////--- dms : query : doctype : Start
        private string PrepareDocTypeSQL(dmsHelper.IPersistContext poDB, CQuery poQuery)
        {
            // Used only to compute the permission bit value for viewing this entity type. That
            // value is passed into the access condition.
            CAuthorizationManager oAuthz = null;

            CEntity oRefEntity = null;

            string sFieldList = string.Empty;
            CFieldList oFields = null;
            IField oField = null;

            bool bUseSubQuery = false;

            string sDistinct = string.Empty;
            string sTop = string.Empty;

            string sDupCheck = string.Empty;
            string sCondition = string.Empty;
            string sOrder = string.Empty;
            string sOrder2 = string.Empty;
            string sRefTableName = string.Empty;
            string sFilter = string.Empty;
            string sFrom = string.Empty;

            string sArchiveCondition = string.Empty;

            string sOTF = string.Empty;  //on-the-fly view sql
            string sSQL = string.Empty;

            IDB oDB = (IDB)poDB;
            // The queried entity supplies the EntityTypeCode for the access check and the
            // attributes used for sorting.
            CEntity oEntity = oDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);

            QueryView oView;

            // Unlike PrepareAttributeSQL, this method later nests the whole generated SELECT
            // inside ENTITY_VIEW_SQL at DERIVED_TABLE_PH, instead of appending conditions after
            // the view.
            oView = GetViewPlaceHolders(oDB, oEntity, poQuery);

            // Only sMarkedForDeletion selects rows whose MarkForDeletion is non-zero; every other
            // search mode selects rows where it is 0. The condition names tblDocument directly, so
            // the FROM text must expose that table.
            if (poQuery.SearchMode == SearchModeEnum.sMarkedForDeletion)
                sArchiveCondition = " tblDocument.MarkForDeletion <> 0 ";
            else
                sArchiveCondition = " tblDocument.MarkForDeletion = 0 ";

            // Starting select list and FROM text for the generated SELECT. Joins, DISTINCT sort
            // columns and TOP are added to these before the SELECT is assembled.
            sFieldList = oView.DERIVED_TABLE_SELECT;
            sFrom = oView.DERIVED_TABLE_FROM;

            if (poQuery.Joins.Count > 0)
            {
                int intGTTableNo = 0;
                // Same join expansion as in PrepareAttributeSQL: it may extend sFrom and
                // sFieldList, fill sFilter and request DISTINCT.
                sFrom = ProcessLinkedEntitiesEx(oDB, oEntity, sFrom, poQuery.Parameters, poQuery.ColumnSet, "", poQuery.Joins, ref intGTTableNo, ref sFilter, ref sFieldList, ref bUseSubQuery);

                // AllowDuplicate disables the DISTINCT that the joins may have requested.
                if (poQuery.Distinct == DistinctEnum.AllowDuplicate)
                    bUseSubQuery = false;

            }

            CMSSqlConditionBuilder oConditionBuilder;

            oConditionBuilder = new CMSSqlConditionBuilder();
            // Passes an empty table prefix, unlike PrepareAttributeSQL, so the condition builder
            // decides how columns are qualified.
            sCondition = oConditionBuilder.ToStringHashCode((dmsHelper.IPersistContext)oDB, poQuery.Criteria, poQuery.Parameters, oEntity, "");

            string sAC = string.Empty;
            oAuthz = new CAuthorizationManager();
            // The session user supplies every identity value for the access check: user ID,
            // primary group, OU groups, user groups and the view permission bits.
            CUserAccount oCurrentUser = oDB.Session.WhoAmI;

            // The access fragment is built for tblDocument keyed by DocumentID. The permission
            // value is the result of AllowAccessEx for the pView privilege, cast to int, and
            // becomes the bit mask that each deny, label and share test compares against.
            sAC = AccessCheckCondition(oCurrentUser.UserID,
                                oCurrentUser.PrimaryGroup.ID,
                                oCurrentUser.OUGroups.GetString(),
                                oCurrentUser.UserGroups.GetString(),
                                (int)oAuthz.AllowAccessEx(oDB.Session.WhoAmI, oEntity, PrivilegeGroupEnum.pView),
                                (int)DMSConstants.SecTypes.sePrincipal,
                                "tblDocument", "DocumentID", oEntity.EntityTypeCode);
            // Criteria and access check are joined with AND, each kept in parentheses so the OR
            // terms inside the access fragment stay grouped. The archive condition follows the
            // access fragment.
            if (sCondition.Length != 0)
            {
                if (sAC.Length != 0)
                {
                    // Produces "criteria AND (access)". For example, "X=1" becomes "X=1 AND
                    // (<access>) AND ( tblDocument.MarkForDeletion = 0 )".
                    sCondition = sCondition + " AND (" + sAC + ")";
                }
                if (sArchiveCondition.Length != 0)
                {
                    sCondition = sCondition + " AND (" + sArchiveCondition + ")";
                }
            }
            else
            {
                // Without criteria, the access fragment starts the condition, again in
                // parentheses, and the archive condition follows it.
                if (sAC.Length != 0)
                {
                    // Wrapping in parentheses keeps the top-level ORs from GetACOwner or
                    // GetACOwningGroup from binding to the later AND terms.
                    sCondition = "(" + sAC + ")";
                    if (sArchiveCondition.Length != 0)
                    {
                        sCondition = sCondition + " AND (" + sArchiveCondition + ")";
                    }
                }
                else if (sArchiveCondition.Length != 0)
                {
                    sCondition = "(" + sArchiveCondition + ")";
                }
            }

            // Adds WHERE and appends the join filter as in PrepareAttributeSQL. When only the
            // filter exists, it forms the whole WHERE clause.
            if (sCondition.Length != 0)
            {
                sCondition = " WHERE " + sCondition;

                if (sFilter.Length > 0)
                    sCondition = sCondition + " AND (" + sFilter + ")";
            }
            else
            {
                if (sFilter.Length > 0)
                    sCondition = " WHERE " + sFilter;

            }

            sOrder = string.Empty;

            // Sorting is skipped for csCount. Otherwise two identical ORDER BY lists are built:
            // one for the inner SELECT and one, sOrder2, appended after the enclosing view.
            if (poQuery.ColumnSet != ColumnSetEnum.csCount)
            {
                oFields = oEntity.Attributes;

                foreach (COrderExpression oSortExpr in poQuery.OrderBy)
                {
                    // Sort attributes come from the queried entity's attribute list. The
                    // sort-column prefix, however, comes from the entity that owns the field, not
                    // from a fixed base table.
                    oField = oFields.GetAttributeBySchemaName(oSortExpr.AttributeName);

                    // A virtual attribute is replaced by the attribute named by its AttributeOf
                    // before its owning entity is looked up.
                    if (oField.IsVirtual)
                        oField = oFields.Item(oField.AttributeOf.ToString());

                    //'#4541 For sorting that considers aggregate function
                    oRefEntity = oDB.Schema.Entities.Item(oField.EntityID.ToString());
                    // A negative EntityTypeCode marks an entity whose table name comes from
                    // GetVirtualEntitySchemaName. Zero and positive codes use SchemaName as it
                    // stands.
                    if (oRefEntity.EntityTypeCode < 0)
                    {
                        // The converted name becomes the prefix for this sort column in both the
                        // inner and the outer ORDER BY.
                        sRefTableName = moddmsHelper.GetVirtualEntitySchemaName(oRefEntity.SchemaName);
                    }
                    else
                    {
                        sRefTableName = oRefEntity.SchemaName;
                    }
                    // The reference is cleared so each loop pass looks up the owning entity afresh
                    // from the field's EntityID.
                    oRefEntity = null;

                    // Both lists receive the same term. Each carries a leading comma that is
                    // trimmed once the loop ends.
                    if (oSortExpr.SortOrder == OrderTypeEnum.otAsc)
                    {
                        sOrder = sOrder + "," + sRefTableName + "." + oField.SchemaName + " ASC";
                        sOrder2 = sOrder2 + "," + sRefTableName + "." + oField.SchemaName + " ASC";
                    }
                    else
                    {
                        sOrder = sOrder + "," + sRefTableName + "." + oField.SchemaName + " DESC";
                        sOrder2 = sOrder2 + "," + sRefTableName + "." + oField.SchemaName + " DESC";
                    }
                }


                if (sOrder != string.Empty)
                {
                    // Removes the leading comma from the inner list; ",T.A ASC" becomes "T.A ASC".
                    sOrder = sOrder.Substring(1);

                    // sOrder2 is trimmed the same way. It is non-empty exactly when sOrder is,
                    // because both lists receive the same terms.
                    sOrder2 = sOrder2.Substring(1);

                    // With DISTINCT, the sort columns without ASC or DESC are appended to the
                    // inner select list, as SQL Server requires for SELECT DISTINCT with ORDER BY.
                    if (bUseSubQuery)
                    {
                        sDupCheck = string.Empty;

                        sDupCheck = "," + sOrder;
                        sDupCheck = sDupCheck.Replace(" ASC", " ");
                        sDupCheck = sDupCheck.Replace(" DESC", " ");
                        sFieldList += sDupCheck;
                    }

                    // Both lists gain ORDER BY here. sOrder ends the inner SELECT; sOrder2 ends
                    // the statement after it is nested. A TOP clause is always present, 100
                    // PERCENT when MaxRows is -1, which SQL Server requires for an ORDER BY inside
                    // a nested SELECT.
                    sOrder = " ORDER BY " + sOrder;
                    sOrder2 = " ORDER BY " + sOrder2;
                }
            }

            //---------- if subquery (distinct select) is to be used -----------
            if (bUseSubQuery)
                sDistinct = " DISTINCT ";

            //----------- if less rows are needed ----------
            if (poQuery.MaxRows != -1)
                sTop = " TOP " + poQuery.MaxRows + " ";
            else
                sTop = " TOP 100 PERCENT ";

            //----------- putting it all together ---------
            sSQL = "SELECT " + sDistinct + sTop + sFieldList + " FROM " + sFrom + sCondition + sOrder;

            // Only the three view-based column sets nest sSQL in the entity view. Every other
            // column set, csCount included, returns sSQL unchanged, with its own ORDER BY if any.
            if (poQuery.ColumnSet == ColumnSetEnum.csDefault ||
               poQuery.ColumnSet == ColumnSetEnum.csCustom ||
               poQuery.ColumnSet == ColumnSetEnum.csCompact
                )
            {
                // Starts from the view template, which must contain DERIVED_TABLE_PH for the
                // generated SELECT to appear in the output.
                sOTF = oView.ENTITY_VIEW_SQL;
                // Every occurrence of the placeholder is replaced with the complete generated
                // SELECT, including its WHERE, TOP and ORDER BY. Access filtering therefore
                // happens inside the nested query.
                sOTF = sOTF.Replace(oView.DERIVED_TABLE_PH, sSQL);
                // Appends the outer ORDER BY. This is an empty string when there were no sort
                // expressions, so the view text is then returned without a trailing ORDER BY.
                sOTF = sOTF + sOrder2;
            }
            else
                sOTF = sSQL;

            //--------- returning the result -------
            return sOTF;
        }
        //--- dms : query : doctype : End
    }
}
