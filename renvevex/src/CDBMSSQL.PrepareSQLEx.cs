/*
 * Builds one SQL Server SELECT statement for a query against a schema entity. The view
 * placeholders supply the starting select list and FROM text, and join processing can extend both,
 * add a join condition and ask for DISTINCT. Criteria, access security, the deletion-flag filter
 * and the join condition are then joined with AND into one WHERE clause. ORDER BY and TOP are
 * added next. For full, custom and compact column sets, the finished SELECT is placed into the
 * entity's view SQL in place of its placeholder.
 */
using dmsHelper;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Data.SqlTypes;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace renvevex
{
    partial class CDBMSSQL : IDBAdaptor
    {
        #region methods
        /// <summary>
        /// Returns the complete SQL text. It is the view SQL with the inner SELECT inserted for
        /// csAll, csCustom and csCompact, and the bare SELECT for any other column set.
        /// </summary>
        private string PrepareSQLEx(IPersistContext poDB, CQuery poQuery)
        {
            CFieldList attrs = null;
            IField attr = null;
            bool lbDistinct = false;
            string lsSQL = String.Empty;
            string lsCondition = String.Empty;
            string lsSecurityContribution = String.Empty;
            string lsOrderContribution = String.Empty;
            string lsTempOrderContribution = String.Empty;
            string lsDistinct = String.Empty;
            string lsDerivedTableSelect = String.Empty;
            string lsTopSQL = String.Empty;
            string lsOrderByColumns = String.Empty;
            string lsExtendedCriteria = String.Empty;
            string lsReturn = String.Empty;
            // The cast needs poDB to implement IDB; any other context throws InvalidCastException
            // here.
            IDB loDB = (IDB)poDB;

            CEntity loQueriedEntity = loDB.Schema.Entities.GetEntityBySchemaName(poQuery.EntityName);
            // loView provides the derived select list, the FROM text, the entity view SQL and the
            // placeholder token that the inner SELECT replaces at the end.
            QueryView loView = GetViewPlaceHolders(loDB, loQueriedEntity, poQuery);
            string viewCondition = "";
            string deletionConditionQueryType = "";
            // Only entity type codes from 1000 to 1999 get a MarkForDeletion filter; for example
            // 1500 is filtered, while 999 and 2000 are not.
            if ((loQueriedEntity.EntityTypeCode >= 1000) && (loQueriedEntity.EntityTypeCode < 2000))
            {
                #region views
                // The marked-for-deletion search mode keeps rows whose flag is nonzero; every
                // other search mode keeps only rows whose flag is 0.
                if (poQuery.SearchMode == SearchModeEnum.sMarkedForDeletion)
                {
                    deletionConditionQueryType = Box(loQueriedEntity.SchemaName) + ".MarkForDeletion <> 0 ";
                }
                else
                {
                    deletionConditionQueryType = Box(loQueriedEntity.SchemaName) + ".MarkForDeletion = 0 ";
                }
                #endregion
            }
            else
            {
                viewCondition = "";
            }
            // From here lsDerivedTableSelect holds the select column list and lsSQL the FROM text;
            // join processing below may extend both.
            lsDerivedTableSelect = loView.DERIVED_TABLE_SELECT;
            lsSQL = loView.DERIVED_TABLE_FROM;
            if (poQuery.Joins.Count != 0)
            {
                // For entity type 27 with joins, a DBMask restriction is appended to the FROM
                // text: a CMasterDB accepts masks 1 or 2, any other database accepts 0 or 2.
                if(loQueriedEntity.EntityTypeCode == 27)
                {
                    if (loDB is CMasterDB)
                    {
                        if(lsSQL.Length != 0)
                        {
                            lsSQL = lsSQL + " AND (" + loQueriedEntity.SchemaName + ".DBMask = " + 1 + " OR " + loQueriedEntity.SchemaName + ".DBMask = " + 2 + ")";
                        }
                        else
                        {
                            lsSQL = loQueriedEntity.SchemaName + ".DBMask = " + 1 + " OR " + loQueriedEntity.SchemaName + ".DBMask = " + 2 ;
                        }
                    }
                    else 
                    {
                        if (lsSQL.Length != 0)
                        {
                            lsSQL = lsSQL + " AND (" + loQueriedEntity.SchemaName + ".DBMask = " + 0 + " OR " + loQueriedEntity.SchemaName + ".DBMask = " + 2 + ")";
                        }
                        else
                        {
                            lsSQL = loQueriedEntity.SchemaName + ".DBMask = " + 0 + " OR " + loQueriedEntity.SchemaName + ".DBMask = " + 2;
                        }
                    }
                }

                // The counter i, the join condition lsExtendedCriteria, the select list
                // lsDerivedTableSelect and the distinct flag are all passed by ref, so
                // ProcessLinkedEntitiesEx can update each of them.
                int i = 0;
                lsSQL = ProcessLinkedEntitiesEx(loDB,
                                                loQueriedEntity,
                                                lsSQL,
                                                poQuery.Parameters,
                                                poQuery.ColumnSet,
                                                "",
                                                poQuery.Joins,
                                                ref i,
                                                ref lsExtendedCriteria,
                                                ref lsDerivedTableSelect,
                                                ref lbDistinct);

                // AllowDuplicate cancels any DISTINCT the joins asked for; because this check sits
                // inside the joins branch, a query without joins never uses DISTINCT.
                if (poQuery.Distinct == DistinctEnum.AllowDuplicate)
                {
                    lbDistinct = false;
                }
            }            
            CMSSqlConditionBuilder loCondBuilder = new CMSSqlConditionBuilder();
            
            // Turns the query criteria and parameters into condition text for the queried entity;
            // the result may be empty.
            lsCondition = loCondBuilder.ToStringHashCode((IPersistContext)loDB, poQuery.Criteria, poQuery.Parameters, loQueriedEntity, poQuery.EntityName);
 
            // Secured entities, except type 28, get an access-check condition built from the
            // current user's ID, primary group, OU groups and user groups, together with the view
            // access level that AllowAccessEx returns.
            if ((loQueriedEntity.IsSecured) && (loQueriedEntity.EntityTypeCode != 28))
            {
                CAuthorizationManager loAuthManager = new CAuthorizationManager();
                CUserAccount loUserAccount = loDB.Session.WhoAmI;
                lsSecurityContribution = AccessCheckCondition(loUserAccount.UserID, loUserAccount.PrimaryGroup.ID, loUserAccount.OUGroups.GetString(), loUserAccount.UserGroups.GetString(), (int)loAuthManager.AllowAccessEx(loDB.Session.WhoAmI, loQueriedEntity, PrivilegeGroupEnum.pView), 2, loQueriedEntity.SchemaName, loQueriedEntity.Attributes.PrimaryKey.SchemaName, loQueriedEntity.EntityTypeCode);
            }
            // This block and the two below follow one pattern: a new part is wrapped in
            // parentheses and, if lsCondition already has text, appended with AND. For example,
            // criteria "A=1" plus security "S" give "A=1 AND (S)".
            if (lsCondition.Length != 0)
            {
                if (lsSecurityContribution.Length != 0)
                {
                    lsCondition = lsCondition + " AND (" + lsSecurityContribution + ")";
                }
            }
            else
            {
                if (lsSecurityContribution.Length != 0)
                {
                    lsCondition = "(" + lsSecurityContribution + ")";
                }
            }

            if (lsCondition.Length != 0)
            {
                if (viewCondition.Length != 0)
                {
                    lsCondition = lsCondition + " AND (" + viewCondition + ")";
                }
            }
            else
            {
                if (viewCondition.Length != 0)
                {
                    lsCondition = "(" + viewCondition + ")";
                }
            }

            #region special conditions for deletion in views
            if (lsCondition.Length != 0)
            {
                if (deletionConditionQueryType.Length != 0)
                {
                    lsCondition = lsCondition + " AND (" + deletionConditionQueryType + ")";
                }
            }
            else
            {
                if (deletionConditionQueryType.Length != 0)
                {
                    lsCondition = "(" + deletionConditionQueryType + ")";
                }
            }
            #endregion
            // WHERE is added only when some condition exists; the join condition always goes last,
            // giving " WHERE A=1 AND (J)", or " WHERE J" when it is the only condition.
            if (lsCondition.Length != 0)
            {
                lsCondition = " WHERE " + lsCondition;
                if (lsExtendedCriteria.Length > 0)
                {
                    lsCondition = lsCondition + " AND (" + lsExtendedCriteria + ")";
                }
            }
            else
            {
                if (lsExtendedCriteria.Length > 0)
                {
                    lsCondition = " WHERE " + lsExtendedCriteria;
                }
            }
            lsOrderContribution = String.Empty;
            // Count queries get no ORDER BY at all.
            if (poQuery.ColumnSet != ColumnSetEnum.csCount)
            {
                attrs = loQueriedEntity.Attributes;
                foreach (COrderExpression i in poQuery.OrderBy)
                {
                    attr = attrs.GetAttributeBySchemaName(i.AttributeName);
                    // A virtual attribute is replaced by the attribute it points to through
                    // AttributeOf, so the sort runs on a real column.
                    if (attr.IsVirtual)
                    {
                        attr = attrs.Item(attr.AttributeOf.ToString());
                    }
                    if (i.SortOrder == SortOrderEnum.asAscending)
                    {
                        // Two equal copies are built: lsOrderContribution sorts the inner SELECT,
                        // and lsTempOrderContribution is appended after the view SQL when the
                        // SELECT is wrapped.
                        lsTempOrderContribution = lsTempOrderContribution + "," + poQuery.EntityName + "." + attr.SchemaName + " ASC";
                        lsOrderContribution = lsOrderContribution + "," + poQuery.EntityName + "." + attr.SchemaName + " ASC";
                    }
                    else
                    {
                        lsTempOrderContribution = lsTempOrderContribution + "," + poQuery.EntityName + "." + attr.SchemaName + " DESC";
                        lsOrderContribution = lsOrderContribution + "," + poQuery.EntityName + "." + attr.SchemaName + " DESC";
                    }
                }
                if (lsOrderContribution.Length != 0)
                {
                    lsTempOrderContribution = lsTempOrderContribution.Substring(1); // Removing leading ','
                    lsOrderContribution = lsOrderContribution.Substring(1);
                    if (lbDistinct)
                    {
                        #region distinct support
                        lsOrderByColumns = string.Empty;
                        // With two sort columns, "X.A ASC,X.B DESC" becomes ",X.A ,X.B ", which is
                        // appended to the select list.
                        lsOrderByColumns = "," + lsOrderContribution;
                        lsOrderByColumns = lsOrderByColumns.Replace(" ASC", " ");
                        lsOrderByColumns = lsOrderByColumns.Replace(" DESC", " ");
                        lsDerivedTableSelect = lsDerivedTableSelect + lsOrderByColumns; //with DISTINCT, SQL Server requires the ORDER BY columns to be part of the select list
                        #endregion
                    }
                    lsOrderContribution = " ORDER BY " + lsOrderContribution;
                    lsTempOrderContribution = " ORDER BY " + lsTempOrderContribution;

                }
            }
            if (lbDistinct)
            {
                lsDistinct = " DISTINCT ";
            }
            // MaxRows -1 means no row limit. TOP 100 PERCENT keeps the syntax uniform and lets
            // ORDER BY appear inside the derived table, where SQL Server otherwise rejects it; for
            // example, MaxRows 50 gives " TOP 50 ".
            if (poQuery.MaxRows != -1)
            {
                lsTopSQL = " TOP " + poQuery.MaxRows + " ";
            }
            else
            {
                lsTopSQL = " TOP 100 PERCENT ";
            }

            // The parts are joined in fixed order: SELECT, DISTINCT, TOP, columns, FROM, WHERE,
            // ORDER BY. Each condition part supplies its own leading space.
            lsReturn = "SELECT " + lsDistinct + lsTopSQL + lsDerivedTableSelect + " FROM " + lsSQL + lsCondition + lsOrderContribution;
            if (poQuery.ColumnSet == ColumnSetEnum.csAll || poQuery.ColumnSet == ColumnSetEnum.csCustom || poQuery.ColumnSet == ColumnSetEnum.csCompact)
            {
                lsSQL = loView.ENTITY_VIEW_SQL;
                // Sorting inside a derived table does not fix the order of the outer result, so
                // the same ORDER BY is applied again after the view SQL.
                lsSQL = lsSQL.Replace(loView.DERIVED_TABLE_PH, lsReturn);
                lsSQL = lsSQL + lsTempOrderContribution;
            }
            else
            {
                // Other column sets, such as csCount, return the SELECT without the view SQL
                // around it.
                lsSQL = lsReturn;
            }
            return lsSQL;
        }

        #endregion
    }
}
