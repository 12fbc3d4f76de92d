/*
 * Assembles one SQL SELECT string for a CQuery without running it. The queried entity's view
 * placeholders supply the starting select list and FROM text. Joins then extend the FROM text,
 * possibly adding columns and a duplicate-rows flag. The search criteria, the per-user access rule
 * and the deletion-mark filter are ANDed into one WHERE clause. Two parallel ORDER BY lists are
 * built, one for the inner query and one for the wrapping view. For view, custom and compact
 * column sets, the inner query is substituted into the entity view SQL; otherwise it is returned
 * as is.
 */
using dmsHelper;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace renvevex
{
    internal partial class CDBMSAccess : IDBAdaptor
    {
        /// <summary>
        /// Returns SQL text only; every identifier and value is concatenated directly into the
        /// string, and nothing here touches the database.
        /// </summary>
        private string PrepareSQLEx(IPersistContext poDB, CQuery poQuery)
        {
            CFieldList loEntityAtts = null;
            IField loEntityAtt = null;
            bool lbHasDuplicateColumns = false;
            bool lbPKIncluded = false;
            string lsPK = string.Empty;
            string lsOrderBySQL = string.Empty;
            string lsDerivedOrderBySQL = string.Empty;
            string lsDistinctSQL = string.Empty;
            string lsTopSQL = string.Empty;
            string lsQuery = string.Empty;

            string lsOrderByOZ = string.Empty;
            string lsNotViewDataAccessConstraint = string.Empty;

            IDB loDB = (IDB)poDB;
            string lsDataAccessConstraint = string.Empty;
            CEntity loEntity = loDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);
            // Supplies the derived-table select list and FROM text, the entity view SQL, and the
            // placeholder token that is replaced near the end.
            QueryView loQueryView = GetViewPlaceHolders(loDB, loEntity, poQuery);
            string lsAccountConstraint = "";

                // The bounds are inclusive of 1000 and exclusive of 2000, so a type code of 1500
                // gets a deletion filter and 2000 does not.
                if (loEntity.EntityTypeCode >= 1000 && loEntity.EntityTypeCode < 2000)
                {
                    // Only the marked-for-deletion search mode selects rows with a non-zero mark;
                    // every other search mode keeps only unmarked rows.
                    if (poQuery.SearchMode == SearchModeEnum.sMarkedForDeletion)
                    {
                        lsAccountConstraint = Box(loEntity.SchemaName) + ".MarkForDeletion <> 0 ";
                    }
                    else
                    {
                        lsAccountConstraint = Box(loEntity.SchemaName) + ".MarkForDeletion = 0 ";
                    }
                }

            #region
            string lsDerivedTableSelect = loQueryView.DERIVED_TABLE_SELECT;
            string lsDerivedTableFrom = loQueryView.DERIVED_TABLE_FROM;


            // The DBMask filter and the linked-entity processing run only when the query has
            // joins; without joins the FROM text stays exactly as the view placeholders gave it.
            if (poQuery.Joins.Count > 0)
            {
                if (loEntity.EntityTypeCode == (int)EntityTypeEnum.dEntity)
                {
                    // A CMasterDB accepts PriviZo rows and any other database accepts Dalrono
                    // rows; rows masked Both pass in either case.
                    if (loDB is CMasterDB)
                    {
                        // When FROM text already exists, the mask test is appended after AND
                        // inside parentheses, so its OR cannot bind to the earlier text. When the
                        // text is empty, the bare OR expression becomes the whole FROM text.
                        if (lsDerivedTableFrom.Length > 0)
                        {
                            lsDerivedTableFrom = lsDerivedTableFrom + " AND (" + loEntity.SchemaName + ".DBMask = " + ((int)DBMaskValue.PriviZo).ToString()
                                + " OR " + loEntity.SchemaName + ".DBMask = " + ((int)DBMaskValue.Both).ToString() + ")";
                        }
                        else
                        {
                            lsDerivedTableFrom = loEntity.SchemaName + ".DBMask = " + ((int)DBMaskValue.PriviZo).ToString()
                                + " OR " + loEntity.SchemaName + ".DBMask = " + ((int)DBMaskValue.Both).ToString();
                        }
                    }
                    else
                    {
                        if (lsDerivedTableFrom.Length > 0)
                        {
                            lsDerivedTableFrom = lsDerivedTableFrom + " AND (" + loEntity.SchemaName + ".DBMask = " + ((int)DBMaskValue.Dalrono).ToString()
                                + " OR " + loEntity.SchemaName + ".DBMask = " + ((int)DBMaskValue.Both).ToString() + ")";
                        }
                        else
                        {
                            lsDerivedTableFrom = loEntity.SchemaName + ".DBMask = " + ((int)DBMaskValue.Dalrono).ToString()
                                + " OR " + loEntity.SchemaName + ".DBMask = " + ((int)DBMaskValue.Both).ToString();
                        }
                    }
                }

                // The link counter starts at zero and is passed by ref, together with the select
                // list, lsOrderByOZ and the duplicate flag, so ProcessLinkedEntitiesEx may update
                // all of them while it extends the FROM text.
                int liLinkCount = 0;
                lsDerivedTableFrom = ProcessLinkedEntitiesEx(loDB, loEntity, lsDerivedTableFrom, poQuery.Parameters, poQuery.ColumnSet, "",
                                                poQuery.Joins, ref liLinkCount, ref lsOrderByOZ, ref lsDerivedTableSelect, ref lbHasDuplicateColumns);

                // With AllowDuplicate the flag is cleared, so no DISTINCT is emitted and the ORDER
                // BY columns are not appended to the select list.
                if (poQuery.Distinct == DistinctEnum.AllowDuplicate)
                {
                    lbHasDuplicateColumns = false;
                }
            }


            #endregion


            CMSAccessConditionBuilder loConditionBuilder = new CMSAccessConditionBuilder();
            string lsCondition = loConditionBuilder.ToStringHashCode((IPersistContext)loDB, poQuery.Criteria, poQuery.Parameters, loEntity, poQuery.EntityName);


            // Secured entities other than relationships get a row-level access condition. It is
            // built from the session user's ID, primary group, OU and user-group strings, and the
            // view privilege level returned by AllowAccessEx.
            if (loEntity.IsSecured && loEntity.EntityTypeCode != (int)EntityTypeEnum.dRelationship)
            {
                lsDataAccessConstraint = string.Empty;
                CAuthorizationManager loAuthMgr = new CAuthorizationManager();
                CUserAccount loUserAccount = loDB.Session.WhoAmI;
                lsDataAccessConstraint = AccessCheckCondition(
                    loUserAccount.UserID, loUserAccount.PrimaryGroup.ID,
                    loUserAccount.OUGroups.GetString(), loUserAccount.UserGroups.GetString(),
                    (int)loAuthMgr.AllowAccessEx(loDB.Session.WhoAmI, loEntity, PrivilegeGroupEnum.pView), (int)TargetEnum.tItems, loEntity.SchemaName,
                    loEntity.Attributes.PrimaryKey.SchemaName, loEntity.EntityTypeCode);
            }

            // Each following block ANDs a parenthesised piece onto the condition, or uses the
            // piece alone when the condition is still empty. For example, criteria "A=1", access
            // "X" and deletion "M=0" give "A=1 AND (X) AND (M=0)".
            if (lsCondition.Length > 0)
            {
                if (lsDataAccessConstraint.Length > 0)
                {
                    lsCondition = lsCondition + " AND (" + lsDataAccessConstraint + ")";
                }
            }
            else if (lsDataAccessConstraint.Length > 0)
            {
                lsCondition = "(" + lsDataAccessConstraint + ")";
            }

            if (lsCondition.Length > 0)
            {
                if (lsAccountConstraint.Length > 0)
                {
                    lsCondition += " AND (" + lsAccountConstraint + ")";
                }
            }
            else if (lsAccountConstraint.Length > 0)
            {
                lsCondition = "(" + lsAccountConstraint + ")";
            }

            if (lsCondition.Length > 0)
            {
                if (lsNotViewDataAccessConstraint.Length > 0)
                {
                    lsCondition += " AND (" + lsNotViewDataAccessConstraint + ")";
                }
            }
            else if (lsNotViewDataAccessConstraint.Length > 0)
            {
                lsCondition = "(" + lsNotViewDataAccessConstraint + ")";
            }

            // WHERE is prefixed once, after all pieces are merged. If lsOrderByOZ is the only
            // piece, it follows WHERE without parentheses.
            if (lsCondition.Length > 0)
            {
                lsCondition = " WHERE " + lsCondition;

                if (lsOrderByOZ.Length > 0)
                {
                    lsCondition = lsCondition + " AND (" + lsOrderByOZ + ")";
                }
            }
            else if (lsOrderByOZ.Length > 0)
            {
                lsCondition = " WHERE " + lsOrderByOZ;
            }

            // Count queries get no ordering, so both ORDER BY strings stay empty.
            if (poQuery.ColumnSet != ColumnSetEnum.csCount)
            {
                #region "--- Create lsOrderBySQL conditions ---"
                lbPKIncluded = false;
                loEntityAtts = loEntity.Attributes;
                lsPK = loEntityAtts.PrimaryKey.SchemaName;

                string lsColumnName = null;
                foreach (COrderExpression loOrder in poQuery.OrderBy)
                {
                    loEntityAtt = loEntityAtts.GetAttributeBySchemaName(loOrder.AttributeName);

                    // A virtual attribute is sorted through the attribute it belongs to, looked up
                    // by the string form of AttributeOf.
                    if (loEntityAtt.IsVirtual)
                    {
                        loEntityAtt = loEntityAtts.Item(loEntityAtt.AttributeOf.ToString());
                    }

                    // lsColumnName feeds only the outer ORDER BY. Custom column sets use the query
                    // column's ColumnID. Version entities rename modifieddate and createddate,
                    // matched case-insensitively. All other cases use the schema name.
                    if (poQuery.ColumnSet == ColumnSetEnum.csCustom)
                    {
                        lsColumnName = poQuery.Columns.Item(loEntityAtt.SchemaName).ColumnID;
                    }
                    else if (loEntity.EntityTypeCode == (int)EntityTypeEnum.dVersion)
                    {
                        if (string.Compare(loEntityAtt.SchemaName, "modifieddate", true) == 0)
                        {
                            lsColumnName = "VersionModifiedDate";
                        }
                        else if (string.Compare(loEntityAtt.SchemaName, "createddate", true) == 0)
                        {
                            lsColumnName = "VersionCreatedDate";
                        }
                        else
                        {
                            lsColumnName = loEntityAtt.SchemaName;
                        }
                    }
                    else
                    {
                        lsColumnName = loEntityAtt.SchemaName;
                    }

                    // The inner list qualifies each column by its owning entity's schema name,
                    // found via EntityID. The outer list uses "v" plus the query entity name. Each
                    // entry starts with a comma that is stripped later.
                    if (loOrder.SortOrder == SortOrderEnum.OrderASC)
                    {
                        lsOrderBySQL = lsOrderBySQL + "," + loDB.Schema.Entities.Item(loEntityAtt.EntityID.ToString()).SchemaName +
                            "." + loEntityAtt.SchemaName + " ASC";
                        lsDerivedOrderBySQL = lsDerivedOrderBySQL + ",v" + poQuery.EntityName + "." + lsColumnName + " ASC";
                    }
                    else
                    {
                        lsOrderBySQL = lsOrderBySQL + "," + loDB.Schema.Entities.Item(loEntityAtt.EntityID.ToString()).SchemaName +
                            "." + loEntityAtt.SchemaName + " DESC";
                        lsDerivedOrderBySQL = lsDerivedOrderBySQL + ",v" + poQuery.EntityName + "." + lsColumnName + " DESC";
                    }

                    // Records whether the primary key is already a sort column, so it is not
                    // appended twice.
                    if (string.Compare(loEntityAtt.SchemaName, lsPK, true) == 0)
                    {
                        lbPKIncluded = true;
                    }
                }

                if (string.IsNullOrEmpty(lsOrderBySQL) == false)
                {
                    //Remove first comma
                    lsOrderBySQL = lsOrderBySQL.Substring(1);
                    lsDerivedOrderBySQL = lsDerivedOrderBySQL.Substring(1);


                    // Because the primary key is unique, sorting by it last gives rows that tie on
                    // the requested columns a single order. For example, Name DESC on entity Doc
                    // with key DocID yields "Doc.Name DESC,Doc.DocID  ASC" and "vDoc.Name
                    // DESC,vDoc.DocID  ASC".
                    if (lbPKIncluded == false)
                    {
                        lsOrderBySQL = lsOrderBySQL + "," + poQuery.EntityName + "." + lsPK + "  ASC";
                        lsDerivedOrderBySQL = lsDerivedOrderBySQL + ",v" + poQuery.EntityName + "." + lsPK + "  ASC";
                    }

                    string lsOrderByColumns;

                    // Under SELECT DISTINCT, SQL Server requires ORDER BY columns to appear in the
                    // select list. The sort columns are therefore appended with the ASC and DESC
                    // text removed; the example above adds ",Doc.Name ,Doc.DocID  ".
                    if (lbHasDuplicateColumns == true)
                    {
                        lsOrderByColumns = string.Empty;
                        lsOrderByColumns = "," + lsOrderBySQL;
                        lsOrderByColumns = lsOrderByColumns.Replace(" ASC", " ");
                        lsOrderByColumns = lsOrderByColumns.Replace(" DESC", " ");
                        lsDerivedTableSelect = lsDerivedTableSelect + lsOrderByColumns;
                    }

                    lsOrderBySQL = " ORDER BY " + lsOrderBySQL;
                    lsDerivedOrderBySQL = " ORDER BY " + lsDerivedOrderBySQL;

                }
                #endregion
            }

            if (lbHasDuplicateColumns == true)
            {
                lsDistinctSQL = " DISTINCT ";
            }

            // A MaxRows of -1 means no limit; any other value becomes TOP n, so 50 gives " TOP 50
            // ".
            if (poQuery.MaxRows != -1)
            {
                lsTopSQL = " TOP " + poQuery.MaxRows.ToString() + " ";
            }
            else
            {
                lsTopSQL = "";
            }

            string lsDerivedQuery;
            // DISTINCT is placed before TOP, as T-SQL requires. The inner ORDER BY still decides
            // which rows TOP keeps.
            lsDerivedQuery = "SELECT " + lsDistinctSQL + lsTopSQL + lsDerivedTableSelect + " FROM " +
                lsDerivedTableFrom + lsCondition + lsOrderBySQL;

            // The inner query replaces the placeholder inside the entity view SQL. The outer ORDER
            // BY on the v-prefixed columns is appended because the ordering of a derived table
            // does not carry over to the query that wraps it.
            if (poQuery.ColumnSet == ColumnSetEnum.csView || poQuery.ColumnSet == ColumnSetEnum.csCustom || poQuery.ColumnSet == ColumnSetEnum.csCompact)
            {
                lsQuery = loQueryView.ENTITY_VIEW_SQL;

                lsQuery = lsQuery.Replace(loQueryView.DERIVED_TABLE_PH, lsDerivedQuery);
                lsQuery = lsQuery + lsDerivedOrderBySQL;
            }
            else
            {
                // Every other column set, including count, returns the inner query unwrapped.
                lsQuery = lsDerivedQuery;
            }

            return lsQuery;
        }

    }
}
