/*
 * Produces one MySQL SELECT string for a CQuery. The entity's view placeholders supply the
 * starting select list and FROM text. Joins then extend both through ProcessLinkedEntitiesEx. The
 * WHERE text is assembled from the query criteria, an access-check condition, a deletion-mark
 * filter and the linked-entity condition, in that order. Sorting is built twice: once against the
 * entity's own columns for the inner select, and once against the "v"-prefixed view alias for the
 * outer query. For full column sets, the finished select is substituted into the entity view
 * template.
 */
using dmsHelper;

namespace renvevex
{
    internal partial class CDBMySQL : dmsHelper.IDBAdaptor
    {
        /// <summary>
        /// Returns either the bare select or the view template with the select in place of its
        /// placeholder. It reads the session user and schema through the IDB cast of poDB.
        /// </summary>
        private string PrepareSQLEx(dmsHelper.IPersistContext poDB, CQuery poQuery)
        {
            CAuthorizationManager authorizationManager = null;
            CFieldList fields = null;
            IField field = null;
            bool useDistinct = false;
            bool hasPrimaryKeyOrder = false;
            string primaryKeyName = string.Empty;
            string accessCondition = string.Empty;
            string distinctClause = string.Empty;
            string limitClause = string.Empty;
            string linkedCondition = string.Empty;
            string viewOrderClause = string.Empty;
            string orderColumn = string.Empty;
            string viewSql = string.Empty;
            IDB idb = (IDB)poDB;
            CEntity entity = idb.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);
            // The views object carries the derived-table select and FROM pieces, the placeholder
            // token and the view SQL template used at the end.
            QueryView views = GetViewPlaceHolders(idb, entity, poQuery);
            string deletionFilter = "";
            // Only type codes from 1000 up to 1999 get a deletion filter; 1500 gets one, 2000 does
            // not. Marked-for-deletion searches keep only rows with a nonzero mark; every other
            // search mode keeps only rows with a zero mark.
            if (entity.EntityTypeCode >= 1000 && entity.EntityTypeCode < 2000)
            {
                if (poQuery.SearchMode == SearchModeEnum.sMarkedForDeletion)
                {
                    deletionFilter = Box(entity.SchemaName) + ".MarkForDeletion <> 0 ";
                }
                else
                {
                    deletionFilter = Box(entity.SchemaName) + ".MarkForDeletion = 0 ";
                }
            }

            string selectClause = views.DERIVED_TABLE_SELECT;
            string fromClause = views.DERIVED_TABLE_FROM;
            string whereClause;
            string orderClause;
            string sql;
            // The DBMask condition is added only when the query has joins and the entity type code
            // is 27. CMasterDB sessions accept masks 1 or 2, all others 0 or 2. When fromClause is
            // empty, the condition is written without parentheses.
            if (poQuery.Joins.Count != 0)
            {
                if (entity.EntityTypeCode == 27)
                {
                    if (idb is CMasterDB)
                    {
                        if (fromClause.Length != 0)
                        {
                            fromClause = fromClause + " AND (" + entity.SchemaName + ".DBMask = 1 OR " + entity.SchemaName + ".DBMask = 2)";
                        }
                        else
                        {
                            fromClause = entity.SchemaName + ".DBMask = 1 OR " + entity.SchemaName + ".DBMask = 2";
                        }
                    }
                    else if (fromClause.Length != 0)
                    {
                        fromClause = fromClause + " AND (" + entity.SchemaName + ".DBMask = 0 OR " + entity.SchemaName + ".DBMask = 2)";
                    }
                    else
                    {
                        fromClause = entity.SchemaName + ".DBMask = 0 OR " + entity.SchemaName + ".DBMask = 2";
                    }
                }

                int linkCount = 0;
                // Returns the extended FROM text and, by reference, updates linkCount,
                // linkedCondition, selectClause and useDistinct. An AllowDuplicate setting then
                // overrides any DISTINCT the joins asked for.
                fromClause = ProcessLinkedEntitiesEx(idb, entity, fromClause, poQuery.Parameters, poQuery.ColumnSet, "", poQuery.Joins, ref linkCount, ref linkedCondition, ref selectClause, ref useDistinct);
                if (poQuery.Distinct == DistinctEnum.AllowDuplicate)
                {
                    useDistinct = false;
                }
            }

            CMySQLConditionBuilder conditionBuilder = new CMySQLConditionBuilder();
            whereClause = conditionBuilder.ToStringHashCode((IPersistContext)idb, poQuery.Criteria, poQuery.Parameters, entity, poQuery.EntityName);
            // Secured entities other than type 28 get a row-level condition. It is built from the
            // user's ID, primary group, OU groups, user groups and the view access level that
            // AllowAccessEx returns.
            if (entity.IsSecured && entity.EntityTypeCode != 28)
            {
                accessCondition = string.Empty;
                authorizationManager = new CAuthorizationManager();
                CUserAccount user = idb.Session.WhoAmI;
                accessCondition = AccessCheckCondition(user.UserID, user.PrimaryGroup.ID, user.OUGroups.GetString(), user.UserGroups.GetString(), (int)authorizationManager.AllowAccessEx(idb.Session.WhoAmI, entity, PrivilegeGroupEnum.pView), 2, entity.SchemaName, entity.Attributes.PrimaryKey.SchemaName, entity.EntityTypeCode);
            }

            // Pieces are chained as criteria AND (access) AND (deletion). A piece that has nothing
            // before it stands alone in parentheses. For example, criteria "A", no access
            // condition and deletion filter "D" give "A AND (D)".
            if (whereClause.Length != 0)
            {
                if (accessCondition.Length != 0)
                {
                    whereClause = whereClause + " AND (" + accessCondition + ")";
                }
            }
            else if (accessCondition.Length != 0)
            {
                whereClause = "(" + accessCondition + ")";
            }

            if (whereClause.Length != 0)
            {
                if (deletionFilter.Length != 0)
                {
                    whereClause = whereClause + " AND (" + deletionFilter + ")";
                }
            }
            else if (deletionFilter.Length != 0)
            {
                whereClause = "(" + deletionFilter + ")";
            }

            // The WHERE keyword is added once. The linked condition is parenthesized only when
            // other conditions come before it.
            if (whereClause.Length != 0)
            {
                whereClause = " WHERE " + whereClause;
                if (linkedCondition.Length > 0)
                {
                    whereClause = whereClause + " AND (" + linkedCondition + ")";
                }
            }
            else if (linkedCondition.Length > 0)
            {
                whereClause = " WHERE " + linkedCondition;
            }

            orderClause = string.Empty;
            // Count queries never get an ORDER BY.
            if (poQuery.ColumnSet != ColumnSetEnum.csCount)
            {
                hasPrimaryKeyOrder = false;
                primaryKeyName = entity.Attributes.PrimaryKey.SchemaName;
                fields = entity.Attributes;
                foreach (COrderExpression orderExpression in poQuery.OrderBy)
                {
                    // orderClause refers to EntityName.field inside the inner select.
                    // viewOrderClause refers to the same column under the "v" + EntityName alias
                    // of the outer query.
                    field = fields.GetAttributeBySchemaName(orderExpression.AttributeName);
                    // For a virtual attribute, the outer sort keeps the virtual name while field
                    // switches to the attribute named by AttributeOf, so the inner sort uses that
                    // underlying column.
                    if (field.IsVirtual)
                    {
                        orderColumn = orderExpression.AttributeName;
                        field = fields.Item(field.AttributeOf.ToString());
                    }
                    else
                    {
                        orderColumn = "v" + poQuery.EntityName + "." + orderExpression.AttributeName;
                    }

                    // Custom column sets sort the outer query by the column's ColumnID. Type 6
                    // entities map modifieddate and createddate, compared case-insensitively, to
                    // the version date columns.
                    if (poQuery.ColumnSet == ColumnSetEnum.csCustom)
                    {
                        orderColumn = "v" + poQuery.EntityName + "." + poQuery.Columns.Item(field.SchemaName).ColumnID;
                    }
                    else if (entity.EntityTypeCode == 6)
                    {
                        if (string.Compare(field.SchemaName, "modifieddate", true) == 0)
                        {
                            orderColumn = "v" + poQuery.EntityName + ".VersionModifiedDate";
                        }
                        else if (string.Compare(field.SchemaName, "createddate", true) == 0)
                        {
                            orderColumn = "v" + poQuery.EntityName + ".VersionCreatedDate";
                        }
                    }

                    if (orderExpression.SortOrder == SortOrderEnum.soAscending)
                    {
                        orderClause = orderClause + "," + poQuery.EntityName + "." + field.SchemaName + " ASC";
                        viewOrderClause = viewOrderClause + "," + orderColumn + " ASC";
                    }
                    else
                    {
                        orderClause = orderClause + "," + poQuery.EntityName + "." + field.SchemaName + " DESC";
                        viewOrderClause = viewOrderClause + "," + orderColumn + " DESC";
                    }

                    // Case-insensitive, so "DocID" and "docid" both count as already sorting by
                    // the primary key.
                    if (field.SchemaName.ToLower() == primaryKeyName.ToLower())
                    {
                        hasPrimaryKeyOrder = true;
                    }
                }

                // Drops the leading comma, then adds an ascending primary-key sort unless one is
                // present. OrderBy Name descending on entity Doc with key DocID gives " ORDER BY
                // Doc.Name DESC,Doc.DocID  ASC" inside and " ORDER BY vDoc.Name DESC,vDoc.DocID
                // ASC" outside.
                if (orderClause.Length != 0)
                {
                    viewOrderClause = viewOrderClause.Substring(1);
                    orderClause = orderClause.Substring(1);
                    if (!hasPrimaryKeyOrder)
                    {
                        orderClause = orderClause + "," + poQuery.EntityName + "." + primaryKeyName + "  ASC";
                        viewOrderClause = viewOrderClause + ",v" + poQuery.EntityName + "." + primaryKeyName + "  ASC";
                    }

                    orderClause = " ORDER BY " + orderClause;
                    viewOrderClause = " ORDER BY " + viewOrderClause;
                }
            }

            if (useDistinct)
            {
                distinctClause = " DISTINCT ";
            }

            // -1 means no limit; MaxRows 50 gives " LIMIT 50". A null limitClause adds nothing
            // when concatenated.
            if (poQuery.MaxRows != -1)
            {
                limitClause = " LIMIT " + poQuery.MaxRows.ToString();
            }
            else
            {
                limitClause = null;
            }

            sql = "SELECT " + distinctClause + selectClause + " FROM " + fromClause + whereClause + orderClause + limitClause;
            // Only csAll, csCustom and csCompact are wrapped in the view. The inner select, with
            // its own ORDER BY and LIMIT, replaces DERIVED_TABLE_PH, and the outer ORDER BY
            // follows the template. Other column sets, such as csCount, return the bare select.
            if (poQuery.ColumnSet == ColumnSetEnum.csAll || poQuery.ColumnSet == ColumnSetEnum.csCustom || poQuery.ColumnSet == ColumnSetEnum.csCompact)
            {
                viewSql = views.ENTITY_VIEW_SQL;
                viewSql = viewSql.Replace(views.DERIVED_TABLE_PH, sql);
                viewSql += viewOrderClause;
            }
            else
            {
                viewSql = sql;
            }

            return viewSql;
        }
    }
}
