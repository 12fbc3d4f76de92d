/*
 * Turns a tree of join expressions into one nested INNER JOIN FROM clause for the Access database,
 * one link at a time, and recurses into each join's child joins. For each join it resolves the
 * schema relationship and decides which side is the current entity. It joins either directly or
 * through an intersect table, and for document entities it may also join document and version
 * tables. Join criteria go either into the ON clause or into an extended criteria string, and
 * custom column sets collect key columns into an extended OID list. A shared counter passed by
 * reference makes the table aliases unique across the whole recursion.
 */

using System.Text;
using dmsHelper;

namespace renvevex
{
	internal partial class CDBMSAccess : IDBAdaptor
	{
	        /// <summary>
	        /// Returns the FROM clause grown by every join in poJoins and, through recursion, by
	        /// every nested join under them. The ref parameters act as state shared with the caller
	        /// and with recursive calls: plCtr supplies alias suffixes and keeps counting across
	        /// them, psExtendedCriteria and psExtendedOIDs only grow, and pbDistinct is only ever
	        /// set to true. If poJoins has no items the incoming clause is returned unchanged. A
	        /// null poJoins, or a relation lookup that yields null, makes the first member access
	        /// throw NullReferenceException.
	        /// </summary>
	        private string ProcessLinkedEntitiesEx(IDB poDB, CEntity poEntity, string psFromClause, CParameters poParameters,
                    ColumnSetEnum peColumnset, string psEntityAlias, CJoinExpressions poJoins,
                    ref int plCtr, ref string psExtendedCriteria, ref string psExtendedOIDs, ref bool pbDistinct)
            {
                // These locals are declared once and overwritten on each pass of the loop, so each
                // branch must set every value it reads rather than relying on an earlier join.
                string lsIntersectAlias = string.Empty;
                string lsIntersectName = string.Empty;
                string lsFrom = string.Empty;
                string lsCondition = string.Empty;
                string lsPrimaryEntityName = string.Empty;
                string lsPrimaryEntityAlias = string.Empty;
                int liPrimaryEntityID = 0;
                string lsRelatedEntityName = string.Empty;
                string lsRelatedEntityAlias = string.Empty;
                int liRelatedEntityID = 0;
            
                // Holds the entity on the far side of the current join, looked up by ID. It is
                // also the entity handed to the recursive call, so the child joins of a join are
                // resolved against that far-side entity.
                CEntity entityObject = null;
                string lsTableName = "";
                // Base type code of entityObject, used to choose the document join shapes;
                // entityObject.EntityTypeCode keeps the exact code.
                EntityTypeCodeEnum entityCode = default(EntityTypeCodeEnum);
                // Set when a document entity must be joined through the document and version
                // tables. When it is set, the join criteria are also moved out of the ON clause
                // into the extended criteria.
                bool isMD = false;
            
                // Per-join results that are merged into psExtendedCriteria and psExtendedOIDs
                // after the branch logic; both are reset at the top of every pass.
                string lsJoinClause = "";
                string lsJoinOIDs = "";
            
                // The builder starts as the incoming FROM clause, and each join replaces it with a
                // new builder whose text wraps the previous clause in parentheses. This builds the
                // left-nested shape Access needs when a query has more than one join.
                StringBuilder loFromBuilder = new StringBuilder(psFromClause);
            
                foreach (CJoinExpression loJoin in poJoins)
                {
                    // Resolves the schema relation that matches this join's attribute pair. The
                    // result supplies the schema names, join attributes, intersect table and
                    // optional fixed conditions used below.
                    IRelationalView relationView = poEntity.Relationship.GetRelationByAttribute(loJoin.PrimaryEntityName, loJoin.PrimaryAttributeName, loJoin.RelatedEntityName, loJoin.RelatedAttributeName, loJoin.PrimaryIntermediateAttributeName);
            
                    // Reset for each join so that a criteria string or OID column from the
                    // previous sibling is never merged a second time.
                    lsJoinClause = "";
                    lsJoinOIDs = "";
                    isMD = false;
            
                    // A case-insensitive name match means the current entity is the primary side
                    // and the join walks to the related entity. Otherwise the current entity is
                    // the related side and the join walks back to the primary entity.
                    if (poEntity.Name.ToLower() == loJoin.PrimaryEntityName.ToLower())
                    {
                        liRelatedEntityID = relationView.RelatedEntityID;
                        lsRelatedEntityName = relationView.RelatedEntitySchemaName;
                        // The alias appends the shared counter to the schema name, so with plCtr 3
                        // a related table "B" is aliased "B3". This keeps repeated joins to the
                        // same table distinct.
                        lsRelatedEntityAlias = relationView.RelatedEntitySchemaName + plCtr;
                        // The entity collection is indexed by the numeric ID converted to a
                        // string.
                        entityObject = poDB.Schema.Entities.Item(liRelatedEntityID + "");
                        entityCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(entityObject.EntityTypeCode);
                        // A negative type code marks a virtual entity. Its physical table name
                        // comes from GetVirtualEntitySchemaName, and it is compared later with the
                        // relation's schema name to detect document entities that need the extra
                        // joins.
                        if (entityObject.EntityTypeCode < 0)
                        {
                            lsTableName = moddmsHelper.GetVirtualEntitySchemaName(entityObject.SchemaName);
                        }
                        else
                        {
                            lsTableName = entityObject.SchemaName;
                        }
                        // Only custom column sets with columns chosen on this join return the far
                        // entity's key. It is named after the join ID, so join "J1" gives a column
                        // "J1OID".
                        if (peColumnset == ColumnSetEnum.csCustom && loJoin.Columns.Count > 0)
                        {
                            lsJoinOIDs = lsRelatedEntityAlias + "." + entityObject.Attributes.PrimaryKey.SchemaName + " AS " + loJoin.JoinID + "OID";
                        }
                        
                        // Per the code, a negative entity ID means the primary side is virtual,
                        // and its schema name is mapped to the virtual table name before the name
                        // comparisons below.
                        liPrimaryEntityID = relationView.PrimaryEntityID;
                        lsPrimaryEntityName = poEntity.SchemaName;
                        if (liPrimaryEntityID < 0)
                        {
                            lsPrimaryEntityName = moddmsHelper.GetVirtualEntitySchemaName(lsPrimaryEntityName);
                        }
                        
                        // With no alias from the caller the relation's schema name is used
                        // unchanged. Only nested calls pass an alias, so at the top level the
                        // primary table is expected to be aliased by its own name in psFromClause.
                        if (string.IsNullOrEmpty(psEntityAlias))
                        {
                            lsPrimaryEntityAlias = relationView.PrimaryEntitySchemaName;
                        }
                        else
                        {
                            lsPrimaryEntityAlias = psEntityAlias;
                        }
                        
                        // Default join target: the related table under its counter alias. The
                        // document branches may replace it with a larger join group.
                        lsFrom = lsRelatedEntityName + " AS " + lsRelatedEntityAlias;
                        // Direct relation: the related table joins straight to the primary table
                        // with no intersect table in between.
                        if (relationView.IsIntersected == false)
                        {
                            // Document and invalid-document entities, including derived types
                            // whose base code is one of these, go through the extra checks and may
                            // need the document tables.
                            if (entityCode == EntityTypeCodeEnum.etDocument || entityCode == EntityTypeCodeEnum.etInvalidDocument)
                            {
                                // When the entity's physical table differs from the relation's
                                // schema name, the document and version joins are required.
                                if (lsTableName.ToLower() != lsRelatedEntityName.ToLower())
                                {
                                    isMD = true;
                                }
                                if (!isMD)
                                {
                                    if (relationView.HasPrimaryToRelatedCondition)
                                    {
                                        // A fixed join condition on a column that belongs to
                                        // neither joined table also forces the extended document
                                        // joins. Those joins are meant to bring that column into
                                        // scope.
                                        if (relationView.PICEntitySchemaName.ToLower() != lsRelatedEntityName.ToLower() &&
                                            relationView.PICEntitySchemaName.ToLower() != lsPrimaryEntityName.ToLower())
                                        {
                                            isMD = true;
                                        }
                                    }
                                }
                                if (!isMD)
                                {
                                    // Criteria that span several tables, as judged by
                                    // CQueryAnalyser for this entity, also force the extended
                                    // document joins. Null criteria leave isMD unchanged.
                                    if (loJoin.Criteria != null)
                                    {
                                        CQueryAnalyser queryAnalyser = new CQueryAnalyser();
                                        isMD = queryAnalyser.HasMultiTableCriteria(loJoin.Criteria, entityObject);
                                    }
                                }
                                if (isMD)
                                {
                                    // Four shapes follow. An exact document type joins the version
                                    // table directly on DocumentID. A derived document type
                                    // reaches it through tblDocument on its primary key. The
                                    // invalid-document shapes are the same but keep negative
                                    // DocumentIDs where the document shapes keep positive ones.
                                    // Every shape filters the version table with FileMajorVersion
                                    // = -1.
                                    if (entityCode == EntityTypeCodeEnum.etDocument)
                                    {
                                        if (entityObject.EntityTypeCode == (int)EntityTypeCodeEnum.etDocument)
                                        {
                                            lsFrom = lsRelatedEntityName + " AS " + lsRelatedEntityAlias + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (" + lsRelatedEntityAlias + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1 AND " + lsRelatedEntityAlias + ".DocumentID > 0) ";
                                        }
                                        else
                                        {
                                            lsFrom = "((" + lsRelatedEntityName + " AS " + lsRelatedEntityAlias + " INNER JOIN tblDocument AS tblDocument" + plCtr + " ON (" + lsRelatedEntityAlias + "." + entityObject.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1))";
                                        }
                                    }
                                    else if (entityObject.EntityTypeCode == (int)EntityTypeCodeEnum.etInvalidDocument)
                                    {
                                        lsFrom = lsRelatedEntityName + " AS " + lsRelatedEntityAlias + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (" + lsRelatedEntityAlias + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1 AND " + lsRelatedEntityAlias + ".DocumentID < 0) ";
                                    }
                                    else
                                    {
                                        lsFrom = "((" + lsRelatedEntityName + " AS " + lsRelatedEntityAlias + " INNER JOIN tblDocument AS tblDocument" + plCtr + " ON (" + lsRelatedEntityAlias + "." + entityObject.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1))";
                                    }
                                }
                                // The target is wrapped in its own parentheses so that a
                                // multi-table document group can stand as one join operand. The ON
                                // clause compares the primary alias with the related counter
                                // alias, which equals RelatedEntitySchemaName plus plCtr.
                                loFromBuilder = new StringBuilder("(" + loFromBuilder.ToString() + " INNER JOIN (" + lsFrom + ")");
                                loFromBuilder.Append(" ON (" + lsPrimaryEntityAlias + "." + relationView.PrimaryAttributeSchemaName + " = " + relationView.RelatedEntitySchemaName + plCtr + "." + relationView.RelatedAttributeSchemaName);
                                // An optional fixed condition from the relation is appended to the
                                // ON clause. The column is qualified by whichever table the
                                // relation names as its owner, and the operator and the raw value
                                // are appended verbatim.
                                if (relationView.HasPrimaryToRelatedCondition)
                                {
                                    if (relationView.PICEntitySchemaName.ToLower() == lsRelatedEntityName.ToLower())
                                    {
                                        loFromBuilder.Append(" AND " + relationView.RelatedEntitySchemaName + plCtr + "." + relationView.PICAttributeSchemaName);
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsPrimaryEntityAlias + "." + relationView.PICAttributeSchemaName);
                                    }
                                    loFromBuilder.Append(moddmsHelper.ConditionOperatorToString(relationView.PIConditionOp));
                                    loFromBuilder.Append(relationView.PIConditionValue);
                                }
            
                                CMSAccessConditionBuilder loWhereClauseBuilder = new CMSAccessConditionBuilder();
                                // In this branch the condition builder receives the counter as a
                                // string, not an alias. In the plain branch the related alias is
                                // passed instead.
                                lsCondition = loWhereClauseBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, entityObject, plCtr + "");
                                // With the extended document joins the criteria are not put in the
                                // ON clause but returned through lsJoinClause, and they end up in
                                // psExtendedCriteria. Otherwise they are ANDed into the ON clause,
                                // or skipped when empty.
                                if (isMD)
                                {
                                    loFromBuilder.Append("))");
                                    lsJoinClause = lsCondition;
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(lsCondition))
                                    {
                                        loFromBuilder.Append("))");
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsCondition + "))");
                                    }
                                }
                            }
                            else
                            {
                                // Plain direct join for non-document entities, for example "(A
                                // INNER JOIN B AS B1 ON (A.x = B1.y))" with plCtr 1.
                                loFromBuilder = new StringBuilder("(" + loFromBuilder.ToString() + " INNER JOIN " + lsFrom);
                                loFromBuilder.Append(" ON (" + lsPrimaryEntityAlias + "." + relationView.PrimaryAttributeSchemaName + " = " + lsRelatedEntityAlias + "." + relationView.RelatedAttributeSchemaName);
                                if (relationView.HasPrimaryToRelatedCondition)
                                {
                                    if (relationView.PICEntitySchemaName.ToLower() == lsRelatedEntityName.ToLower())
                                    {
                                        loFromBuilder.Append(" AND " + lsRelatedEntityAlias + "." + relationView.PICAttributeSchemaName);
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsPrimaryEntityAlias + "." + relationView.PICAttributeSchemaName);
                                    }
                                    loFromBuilder.Append(moddmsHelper.ConditionOperatorToString(relationView.PIConditionOp));
                                    loFromBuilder.Append(relationView.PIConditionValue);
                                }
                                CMSAccessConditionBuilder loWhereClauseBuilder = new CMSAccessConditionBuilder();
                                // Here the criteria builder gets the related alias, so the
                                // criteria columns are qualified with that alias.
                                lsCondition = loWhereClauseBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, entityObject, lsRelatedEntityAlias);
                                if (string.IsNullOrEmpty(lsCondition))
                                {
                                    loFromBuilder.Append("))");
                                }
                                else
                                {
                                    loFromBuilder.Append(" AND " + lsCondition + "))");
                                }
                            }
                        }
                        else
                        {
                            // Intersected relations move the counter forward before naming the
                            // intersect alias. So with plCtr 2 the intersect table and the related
                            // table that follows both use suffix 3.
                            plCtr = plCtr + 1;
                            lsIntersectName = relationView.IntersectEntitySchemName;
                            lsIntersectAlias = relationView.IntersectEntitySchemName + plCtr;
                            // First hop: the primary table joins the intersect table on the
                            // primary attribute and the intersect's primary-side attribute. This
                            // join is closed at once, before the related table is added.
                            loFromBuilder = new StringBuilder("(" + loFromBuilder.ToString() + " INNER JOIN " + lsIntersectName + " AS " + lsIntersectAlias);
                            loFromBuilder.Append(" ON (" + lsPrimaryEntityAlias + "." + relationView.PrimaryAttributeSchemaName + " = " + lsIntersectAlias + "." + relationView.PIAttributeSchemaName);
                            
                            // The primary-to-intersect condition goes on the intersect alias when
                            // the intersect table owns the column, and on the primary alias
                            // otherwise.
                            if (relationView.HasPrimaryToIntersectCondition == true)
                            {
                                if (relationView.PICEntitySchemaName.ToLower() == lsIntersectName.ToLower())
                                {
                                    loFromBuilder.Append(" AND " + lsIntersectAlias + "." + relationView.PICAttributeSchemaName);
                                }
                                else
                                {
                                    loFromBuilder.Append(" AND " + lsPrimaryEntityAlias + "." + relationView.PICAttributeSchemaName);
                                }
                                loFromBuilder.Append(moddmsHelper.ConditionOperatorToString(relationView.PIConditionOp));
                                loFromBuilder.Append(relationView.PIConditionValue);
                            }
                            loFromBuilder.Append("))");

                            // Second hop for document entities, with the same three tests used for
                            // direct relations to decide on isMD. Here the related-to-intersect
                            // condition is the one checked, and its owner is compared with the
                            // intersect alias including the counter suffix.
                            if (entityCode == EntityTypeCodeEnum.etDocument || entityCode == EntityTypeCodeEnum.etInvalidDocument)
                            {
                                if (lsTableName.ToLower() != lsRelatedEntityName.ToLower())
                                {
                                    isMD = true;
                                }
                                if (!isMD)
                                {
                                    if (relationView.HasRelatedToIntersectCondition)
                                    {
                                        if (relationView.RICEntitySchemaName.ToLower() != lsRelatedEntityName.ToLower() &&
                                            relationView.RICEntitySchemaName.ToLower() != lsIntersectAlias.ToLower())
                                        {
                                            isMD = true;
                                        }
                                    }
                                }
                                if (!isMD)
                                {
                                    if (loJoin.Criteria != null)
                                    {
                                        CQueryAnalyser queryAnalyser = new CQueryAnalyser();
                                        isMD = queryAnalyser.HasMultiTableCriteria(loJoin.Criteria, entityObject);
                                    }
                                }
                                // Same four document shapes as the direct case, but each is
                                // wrapped in parentheses here and aliased by schema name plus
                                // counter. When isMD is false the related table is joined alone
                                // under that alias.
                                if (isMD)
                                {
                                    if (entityCode == EntityTypeCodeEnum.etDocument)
                                    {
                                        if (entityObject.EntityTypeCode == (int)EntityTypeCodeEnum.etDocument)
                                        {
                                            lsFrom = "(" + lsRelatedEntityName + " AS " + lsRelatedEntityName + plCtr + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (" + lsRelatedEntityName + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1 AND " + lsRelatedEntityName + plCtr + ".DocumentID > 0)) ";
                                        }
                                        else
                                        {
                                            lsFrom = "((" + lsRelatedEntityName + " AS " + lsRelatedEntityName + plCtr + " INNER JOIN tblDocument AS tblDocument" + plCtr + " ON (" + lsRelatedEntityName + plCtr + "." + entityObject.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1))";
                                        }
                                    }
                                    else if (entityObject.EntityTypeCode == (int)EntityTypeCodeEnum.etInvalidDocument)
                                    {
                                        lsFrom = "(" + lsRelatedEntityName + " AS " + lsRelatedEntityName + plCtr + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (" + lsRelatedEntityName + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1 AND " + lsRelatedEntityName + plCtr + ".DocumentID < 0)) ";
                                    }
                                    else
                                    {
                                        lsFrom = "((" + lsRelatedEntityName + " AS " + lsRelatedEntityName + plCtr + " INNER JOIN tblDocument AS tblDocument" + plCtr + " ON (" + lsRelatedEntityName + plCtr + "." + entityObject.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1))";
                                    }
                                }
                                else
                                {
                                    lsFrom = lsRelatedEntityName + " AS " + lsRelatedEntityName + plCtr;
                                }
                                // The related side joins the intersect alias on the intersect's
                                // related-side attribute, with an optional related-to-intersect
                                // condition.
                                loFromBuilder = new StringBuilder("(" + loFromBuilder.ToString() + " INNER JOIN " + lsFrom);
                                loFromBuilder.Append(" ON (" + lsIntersectAlias + "." + relationView.RIAttributeSchemaName + " = " + relationView.RelatedEntitySchemaName + plCtr + "." + relationView.RelatedAttributeSchemaName);
                                if (relationView.HasRelatedToIntersectCondition)
                                {
                                    if (relationView.RICEntitySchemaName.ToLower() == lsRelatedEntityName.ToLower())
                                    {
                                        loFromBuilder.Append(" AND " + lsRelatedEntityName + plCtr + "." + relationView.RICAttributeSchemaName);
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsIntersectAlias + "." + relationView.RICAttributeSchemaName);
                                    }
                                    loFromBuilder.Append(moddmsHelper.ConditionOperatorToString(relationView.RIConditionOp));
                                    loFromBuilder.Append(relationView.RIConditionValue);
                                }
                                CMSAccessConditionBuilder loWhereClauseBuilder = new CMSAccessConditionBuilder();
                                // As in the direct case, the counter string goes to the builder
                                // when the document path is taken. With isMD the criteria are
                                // deferred to the extended criteria rather than put in the ON
                                // clause.
                                lsCondition = loWhereClauseBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, entityObject, plCtr + "");
                                if (isMD == true)
                                {
                                    loFromBuilder.Append("))");
                                    lsJoinClause = lsCondition;
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(lsCondition))
                                    {
                                        loFromBuilder.Append("))");
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsCondition + "))");
                                    }
                                }
                            }
                            else
                            {
                                // Non-document second hop: the related table joins under its
                                // counter alias, and the criteria are qualified by that alias and
                                // ANDed into the ON clause.
                                loFromBuilder = new StringBuilder("(" + loFromBuilder.ToString() + " INNER JOIN " + lsRelatedEntityName + " AS " + lsRelatedEntityAlias);
                                loFromBuilder.Append(" ON (" + lsIntersectAlias + "." + relationView.RIAttributeSchemaName + " = " + lsRelatedEntityAlias + "." + relationView.RelatedAttributeSchemaName);
                                if (relationView.HasRelatedToIntersectCondition)
                                {
                                    if (relationView.RICEntitySchemaName.ToLower() == lsIntersectName.ToLower())
                                    {
                                        loFromBuilder.Append(" AND " + lsIntersectAlias + "." + relationView.RICAttributeSchemaName);
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsRelatedEntityAlias + "." + relationView.RICAttributeSchemaName);
                                    }
                                    loFromBuilder.Append(moddmsHelper.ConditionOperatorToString(relationView.RIConditionOp));
                                    loFromBuilder.Append(relationView.RIConditionValue);
                                }
                                CMSAccessConditionBuilder loWhereClauseBuilder = new CMSAccessConditionBuilder();
                                lsCondition = loWhereClauseBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, entityObject, lsRelatedEntityAlias);
                                if (string.IsNullOrEmpty(lsCondition))
                                {
                                    loFromBuilder.Append("))");
                                }
                                else
                                {
                                    loFromBuilder.Append(" AND " + lsCondition + "))");
                                }
                            }
                        }
                        // Only joins walked from the primary side set the distinct flag. The
                        // reverse direction leaves pbDistinct as it was.
                        pbDistinct = true;
                    }
                    else
                    {
                        // Reverse direction: the current entity is the related side, so the
                        // primary entity is looked up and joined, and the current entity keeps the
                        // caller's alias or the relation's related schema name.
                        liPrimaryEntityID = relationView.PrimaryEntityID;
                        lsPrimaryEntityName = relationView.PrimaryEntitySchemaName;
                        lsPrimaryEntityAlias = relationView.PrimaryEntitySchemaName + plCtr;
                        entityObject = poDB.Schema.Entities.Item(liPrimaryEntityID + "");
                        entityCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(entityObject.EntityTypeCode);
                        if (entityObject.EntityTypeCode < 0)
                        {
                            lsTableName = moddmsHelper.GetVirtualEntitySchemaName(entityObject.SchemaName);
                        }
                        else
                        {
                            lsTableName = entityObject.SchemaName;
                        }
                        if (peColumnset == ColumnSetEnum.csCustom && loJoin.Columns.Count > 0)
                        {
                            // Same OID rule as the forward direction, but the key comes from the
                            // primary entity under its counter alias.
                            lsJoinOIDs = lsPrimaryEntityAlias + "." + entityObject.Attributes.PrimaryKey.SchemaName + " AS " + loJoin.JoinID + "OID";
                        }
                            
                        // A negative related ID maps the current entity's schema name to its
                        // virtual table name before the name comparisons below.
                        liRelatedEntityID = relationView.RelatedEntityID;
                        lsRelatedEntityName = poEntity.SchemaName;
                        if (liRelatedEntityID < 0)
                        {
                            lsRelatedEntityName = moddmsHelper.GetVirtualEntitySchemaName(lsRelatedEntityName);
                        }
                        
                        if (string.IsNullOrEmpty(psEntityAlias))
                        {
                            lsRelatedEntityAlias = relationView.RelatedEntitySchemaName;
                        }
                        else
                        {
                            lsRelatedEntityAlias = psEntityAlias;
                        }

                        // Default target for the reverse direction: the primary table under its
                        // counter alias.
                        lsFrom = lsPrimaryEntityName + " AS " + lsPrimaryEntityAlias;
                        if (relationView.IsIntersected == false)
                        {
                            if (entityCode == EntityTypeCodeEnum.etDocument || entityCode == EntityTypeCodeEnum.etInvalidDocument)
                            {
                                // The same three isMD tests as the forward direction, applied to
                                // the primary entity's physical table.
                                if (lsTableName.ToLower() != lsPrimaryEntityName.ToLower())
                                {
                                    isMD = true;
                                }
                                if (!isMD)
                                {
                                    if (relationView.HasPrimaryToRelatedCondition)
                                    {
                                        if (relationView.PICEntitySchemaName.ToLower() != lsRelatedEntityName.ToLower() &&
                                            relationView.PICEntitySchemaName.ToLower() != lsPrimaryEntityName.ToLower())
                                        {
                                            isMD = true;
                                        }
                                    }
                                }
                                if (!isMD)
                                {
                                    if (loJoin.Criteria != null)
                                    {
                                        CQueryAnalyser queryAnalyser = new CQueryAnalyser();
                                        isMD = queryAnalyser.HasMultiTableCriteria(loJoin.Criteria, entityObject);
                                    }
                                }
                                if (isMD)
                                {
                                    // The four document shapes are built around the primary table
                                    // and its counter alias, which qualifies the DocumentID and
                                    // key columns in their inner ON clauses.
                                    if (entityCode == EntityTypeCodeEnum.etDocument)
                                    {
                                        if (entityObject.EntityTypeCode == (int)EntityTypeCodeEnum.etDocument)
                                        {
                                            lsFrom = lsPrimaryEntityName + " AS " + lsPrimaryEntityAlias + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (" + lsPrimaryEntityAlias + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1 AND " + lsPrimaryEntityAlias + ".DocumentID > 0) ";
                                        }
                                        else
                                        {
                                            lsFrom = "((" + lsPrimaryEntityName + " AS " + lsPrimaryEntityAlias + " INNER JOIN tblDocument AS tblDocument" + plCtr + " ON (" + lsPrimaryEntityAlias + "." + entityObject.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1))";
                                        }
                                    }
                                    else if (entityObject.EntityTypeCode == (int)EntityTypeCodeEnum.etInvalidDocument)
                                    {
                                        lsFrom = lsPrimaryEntityName + " AS " + lsPrimaryEntityAlias + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (" + lsPrimaryEntityAlias + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1 AND " + lsPrimaryEntityAlias + ".DocumentID < 0) ";
                                    }
                                    else
                                    {
                                        lsFrom = "((" + lsPrimaryEntityName + " AS " + lsPrimaryEntityAlias + " INNER JOIN tblDocument AS tblDocument" + plCtr + " ON (" + lsPrimaryEntityAlias + "." + entityObject.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1))";
                                    }
                                }
                                // The joined group is parenthesised, and the ON clause compares
                                // the current entity's attribute with the primary counter alias,
                                // which equals PrimaryEntitySchemaName plus plCtr.
                                loFromBuilder = new StringBuilder("(" + loFromBuilder.ToString() + " INNER JOIN (" + lsFrom + ")");
                                loFromBuilder.Append(" ON (" + lsRelatedEntityAlias + "." + relationView.RelatedAttributeSchemaName + " = " + relationView.PrimaryEntitySchemaName + plCtr + "." + relationView.PrimaryAttributeSchemaName);
                                if (relationView.HasPrimaryToRelatedCondition)
                                {
                                    // The fixed condition is qualified with the primary counter
                                    // alias when the primary table owns the column, and with the
                                    // current entity's alias otherwise.
                                    if (relationView.PICEntitySchemaName.ToLower() == lsPrimaryEntityName.ToLower())
                                    {
                                        loFromBuilder.Append(" AND " + relationView.PrimaryEntitySchemaName + plCtr + "." + relationView.PICAttributeSchemaName);
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsRelatedEntityAlias + "." + relationView.PICAttributeSchemaName);
                                    }
                                    loFromBuilder.Append(moddmsHelper.ConditionOperatorToString(relationView.PIConditionOp));
                                    loFromBuilder.Append(relationView.PIConditionValue);
                                }
            
                                CMSAccessConditionBuilder loWhereClauseBuilder = new CMSAccessConditionBuilder();
                                lsCondition = loWhereClauseBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, entityObject, plCtr + "");
                                // Same split as before: deferred to the extended criteria on the
                                // document path, and otherwise ANDed into the ON clause when not
                                // empty.
                                if (isMD)
                                {
                                    loFromBuilder.Append("))");
                                    lsJoinClause = lsCondition;
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(lsCondition))
                                    {
                                        loFromBuilder.Append("))");
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsCondition + "))");
                                    }
                                }
                            }
                            else
                            {
                                // Plain reverse join for non-document entities. The criteria
                                // builder below gets the primary alias, so criteria columns refer
                                // to the newly joined primary table.
                                loFromBuilder = new StringBuilder("(" + loFromBuilder.ToString() + " INNER JOIN " + lsFrom);
                                loFromBuilder.Append(" ON (" + lsPrimaryEntityAlias + "." + relationView.PrimaryAttributeSchemaName + " = " + lsRelatedEntityAlias + "." + relationView.RelatedAttributeSchemaName);
                                if (relationView.HasPrimaryToRelatedCondition)
                                {
                                    if (relationView.PICEntitySchemaName.ToLower() == lsRelatedEntityName.ToLower())
                                    {
                                        loFromBuilder.Append(" AND " + lsRelatedEntityAlias + "." + relationView.PICAttributeSchemaName);
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsPrimaryEntityAlias + "." + relationView.PICAttributeSchemaName);
                                    }
                                    loFromBuilder.Append(moddmsHelper.ConditionOperatorToString(relationView.PIConditionOp));
                                    loFromBuilder.Append(relationView.PIConditionValue);
                                }
                                CMSAccessConditionBuilder loWhereClauseBuilder = new CMSAccessConditionBuilder();
                                lsCondition = loWhereClauseBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, entityObject, lsPrimaryEntityAlias);
                                if (string.IsNullOrEmpty(lsCondition))
                                {
                                    loFromBuilder.Append("))");
                                }
                                else
                                {
                                    loFromBuilder.Append(" AND " + lsCondition + "))");
                                }
                            }
                        }
                        else
                        {
                            // Reverse intersected path: after the counter moves forward, the first
                            // hop runs from the current entity to the intersect table on the
                            // related-side attributes.
                            plCtr = plCtr + 1;
                            lsIntersectName = relationView.IntersectEntitySchemName;
                            lsIntersectAlias = relationView.IntersectEntitySchemName + plCtr;
                            loFromBuilder = new StringBuilder("(" + loFromBuilder.ToString() + " INNER JOIN " + lsIntersectName + " AS " + lsIntersectAlias);
                            loFromBuilder.Append(" ON (" + lsRelatedEntityAlias + "." + relationView.RelatedAttributeSchemaName + " = " + lsIntersectAlias + "." + relationView.RIAttributeSchemaName);
                            if (relationView.HasRelatedToIntersectCondition)
                            {
                                if (relationView.RICEntitySchemaName.ToLower() == lsIntersectName.ToLower())
                                {
                                    loFromBuilder.Append(" AND " + lsIntersectAlias + "." + relationView.RICAttributeSchemaName);
                                }
                                else
                                {
                                    loFromBuilder.Append(" AND " + lsRelatedEntityAlias + "." + relationView.RICAttributeSchemaName);
                                }
                                loFromBuilder.Append(moddmsHelper.ConditionOperatorToString(relationView.RIConditionOp));
                                loFromBuilder.Append(relationView.RIConditionValue);
                            }
                            // The intersect join is closed before the primary table is added, so
                            // the primary side can be a nested document group.
                            loFromBuilder.Append("))");

                            if (entityCode == EntityTypeCodeEnum.etDocument || entityCode == EntityTypeCodeEnum.etInvalidDocument)
                            {
                                // The isMD tests are repeated for the primary entity. The
                                // primary-to-intersect condition owner is compared with the
                                // related name and with the intersect alias including its suffix.
                                if (lsTableName.ToLower() != lsPrimaryEntityName.ToLower())
                                {
                                    isMD = true;
                                }
                                if (!isMD)
                                {
                                    if (relationView.HasPrimaryToIntersectCondition)
                                    {
                                        if (relationView.PICEntitySchemaName.ToLower() != lsRelatedEntityName.ToLower() &&
                                            relationView.PICEntitySchemaName.ToLower() != lsIntersectAlias.ToLower())
                                        {
                                            isMD = true;
                                        }
                                    }
                                }
                                if (!isMD)
                                {
                                    if (loJoin.Criteria != null)
                                    {
                                        CQueryAnalyser queryAnalyser = new CQueryAnalyser();
                                        isMD = queryAnalyser.HasMultiTableCriteria(loJoin.Criteria, entityObject);
                                    }
                                }
                                // Same four document shapes as the forward intersect path, built
                                // on the primary table aliased by schema name plus counter. When
                                // isMD is false the primary table is joined alone under that
                                // alias.
                                if (isMD)
                                {
                                    if (entityCode == EntityTypeCodeEnum.etDocument)
                                    {
                                        if (entityObject.EntityTypeCode == (int)EntityTypeCodeEnum.etDocument)
                                        {
                                            lsFrom = "(" + lsPrimaryEntityName + " AS " + lsPrimaryEntityName + plCtr + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (" + lsPrimaryEntityName + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1 AND " + lsPrimaryEntityName + plCtr + ".DocumentID > 0)) ";
                                        }
                                        else
                                        {
                                            lsFrom = "((" + lsPrimaryEntityName + " AS " + lsPrimaryEntityName + plCtr + " INNER JOIN tblDocument AS tblDocument" + plCtr + " ON (" + lsPrimaryEntityName + plCtr + "." + entityObject.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID > 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1))";
                                        }
                                    }
                                    else if (entityObject.EntityTypeCode == (int)EntityTypeCodeEnum.etInvalidDocument)
                                    {
                                        lsFrom = "(" + lsPrimaryEntityName + " AS " + lsPrimaryEntityName + plCtr + " INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (" + lsPrimaryEntityName + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1 AND " + lsPrimaryEntityName + plCtr + ".DocumentID < 0)) ";
                                    }
                                    else
                                    {
                                        lsFrom = "((" + lsPrimaryEntityName + " AS " + lsPrimaryEntityName + plCtr + " INNER JOIN tblDocument AS tblDocument" + plCtr + " ON (" + lsPrimaryEntityName + plCtr + "." + entityObject.Attributes.PrimaryKey.SchemaName + " = tblDocument" + plCtr + ".DocumentID AND tblDocument" + plCtr + ".DocumentID < 0)) INNER JOIN tblDocVersions AS tblDocVersions" + plCtr + " ON (tblDocument" + plCtr + ".DocumentID = tblDocVersions" + plCtr + ".DocumentID AND tblDocVersions" + plCtr + ".FileMajorVersion = -1))";
                                    }
                                }
                                else
                                {
                                    lsFrom = lsPrimaryEntityName + " AS " + lsPrimaryEntityName + plCtr;
                                }
                                // Second hop: the primary table group joins the intersect alias on
                                // the intersect's primary-side attribute.
                                loFromBuilder = new StringBuilder("(" + loFromBuilder.ToString() + " INNER JOIN " + lsFrom);
                                loFromBuilder.Append(" ON (" + lsIntersectAlias + "." + relationView.PIAttributeSchemaName + " = " + relationView.PrimaryEntitySchemaName + plCtr + "." + relationView.PrimaryAttributeSchemaName);
                                // When the primary table owns the fixed condition column it is
                                // qualified with the primary counter alias; otherwise the
                                // intersect alias is used with the attribute name given in the
                                // next branch.
                                if (relationView.HasPrimaryToIntersectCondition)
                                {
                                    if (relationView.PICEntitySchemaName.ToLower() == lsPrimaryEntityName.ToLower())
                                    {
                                        loFromBuilder.Append(" AND " + lsPrimaryEntityName + plCtr + "." + relationView.PICAttributeSchemaName);
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsIntersectAlias + "." + relationView.PICAttributeSchemaName);
                                    }
                                    loFromBuilder.Append(moddmsHelper.ConditionOperatorToString(relationView.PIConditionOp));
                                    loFromBuilder.Append(relationView.PIConditionValue);
                                }
                                CMSAccessConditionBuilder loWhereClauseBuilder = new CMSAccessConditionBuilder();
                                // The counter string goes to the criteria builder on this path as
                                // well, and with isMD the criteria are deferred into lsJoinClause.
                                lsCondition = loWhereClauseBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, entityObject, plCtr + "");
                                if (isMD == true)
                                {
                                    loFromBuilder.Append("))");
                                    lsJoinClause = lsCondition;
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(lsCondition))
                                    {
                                        loFromBuilder.Append("))");
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsCondition + "))");
                                    }
                                }
                            }
                            else
                            {
                                // Non-document second hop: the primary table joins under its
                                // counter alias on the intersect's primary-side attribute, with
                                // criteria qualified by that alias.
                                loFromBuilder = new StringBuilder("(" + loFromBuilder.ToString() + " INNER JOIN " + lsPrimaryEntityName + " AS " + lsPrimaryEntityAlias);
                                loFromBuilder.Append(" ON (" + lsIntersectAlias + "." + relationView.PIAttributeSchemaName + " = " + lsPrimaryEntityAlias + "." + relationView.PrimaryAttributeSchemaName);
                                if (relationView.HasPrimaryToIntersectCondition)
                                {
                                    if (relationView.PICEntitySchemaName.ToLower() == lsIntersectName.ToLower())
                                    {
                                        loFromBuilder.Append(" AND " + lsIntersectAlias + "." + relationView.PICAttributeSchemaName);
                                    }
                                    else
                                    {
                                        loFromBuilder.Append(" AND " + lsPrimaryEntityAlias + "." + relationView.PICAttributeSchemaName);
                                    }
                                    loFromBuilder.Append(moddmsHelper.ConditionOperatorToString(relationView.PIConditionOp));
                                    loFromBuilder.Append(relationView.PIConditionValue);
                                }
                                CMSAccessConditionBuilder loWhereClauseBuilder = new CMSAccessConditionBuilder();
                                lsCondition = loWhereClauseBuilder.ToStringHashCode((IPersistContext)poDB, loJoin.Criteria, poParameters, entityObject, lsPrimaryEntityAlias);
                                if (string.IsNullOrEmpty(lsCondition))
                                {
                                    loFromBuilder.Append("))");
                                }
                                else
                                {
                                    loFromBuilder.Append(" AND " + lsCondition + "))");
                                }
                            }
                        }
                    }
                    // Saves the grown clause so the recursive call below wraps this join rather
                    // than the clause this call started with.
                    psFromClause = loFromBuilder.ToString();
                    //Extended Criteria
                    if (string.IsNullOrEmpty(psExtendedCriteria))
                    {
                        psExtendedCriteria = lsJoinClause;
                    }
                    else
                    {
                        if (lsJoinClause.Length > 0)
                        {
                            psExtendedCriteria = psExtendedCriteria + " AND (" + lsJoinClause + ")";
                        }
                    }
            
                    //Extended OIDs
                    if (string.IsNullOrEmpty(psExtendedOIDs))
                    {
                        psExtendedOIDs = lsJoinOIDs;
                    }
                    else
                    {
                        if (lsJoinOIDs.Length > 0)
                        {
                            psExtendedOIDs = psExtendedOIDs + "," + lsJoinOIDs;
                        }
                    }
                    // Recurses into this join's child joins, starting from the far-side entity. In
                    // the forward direction the alias passed is the related counter alias. In the
                    // reverse direction it is the current entity's alias, so grandchildren are
                    // joined against that alias. The counter and the accumulators keep flowing
                    // through the ref parameters.
                    psFromClause = ProcessLinkedEntitiesEx(poDB, entityObject, psFromClause, poParameters, peColumnset, lsRelatedEntityAlias, loJoin.Joins, ref plCtr, ref psExtendedCriteria, ref psExtendedOIDs, ref pbDistinct);
                    loFromBuilder = new StringBuilder(psFromClause);
                    // Moving the counter forward after the recursion gives the next sibling join a
                    // suffix not used by this join or by any of its descendants.
                    plCtr = plCtr + 1;
                }
                // The result is the incoming clause wrapped once for every join at every depth.
                // The extended criteria, OIDs and distinct flag have already been passed back
                // through the ref parameters.
                return psFromClause;
            }
    }
}
